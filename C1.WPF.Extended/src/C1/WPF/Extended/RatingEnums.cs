namespace C1.WPF.Extended
{
    /// <summary>
    /// Specifies how rating items are selected.
    /// </summary>
    public enum RatingMode
    {
        /// <summary>
        /// Continuous is the first member and so the default rating mode.
        /// </summary>
        Continuous,
        Single
    }

    /// <summary>
    /// Specifies the precision of a rating value.
    /// </summary>
    public enum RatingPrecision
    {
        /// <summary>
        /// Item is the first member and so the default rating precision.
        /// </summary>
        Item,
        Half,
        Precise
    }
}

namespace C1.WPF.Extended
{
    /// <summary>
    /// Specifies how properties are sorted.
    /// </summary>
    public enum PropertySort
    {
        /// <summary>
        /// NoSort is the first member and so the default sorting.
        /// </summary>
        NoSort,
        Alphabetical,
        Categorized,
        CategorizedAlphabetical,
        CategorizedCustom,
        Custom
    }
}

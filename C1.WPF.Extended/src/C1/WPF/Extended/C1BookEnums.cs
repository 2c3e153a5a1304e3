namespace C1.WPF.Extended
{
    /// <summary>
    /// Specifies whether the page template is applied.
    /// </summary>
    public enum ApplyPageTemplate
    {
        /// <summary>
        /// True is the first member, so a default ApplyPageTemplate value means the template is
        /// applied.
        /// </summary>
        True,
        False
    }

    /// <summary>
    /// Specifies the action performed on a page fold.
    /// </summary>
    public enum PageFoldAction
    {
        /// <summary>
        /// TurnPageOnClick is the first member and so the default action for a page fold.
        /// </summary>
        TurnPageOnClick,
        TurnPageOnDoubleClick,
        None
    }

    /// <summary>
    /// Specifies when the page fold is shown.
    /// </summary>
    public enum PageFoldVisibility
    {
        /// <summary>
        /// OnMouseOver is the first member and so the default fold visibility.
        /// </summary>
        OnMouseOver,
        Never,
        Always
    }

    /// <summary>
    /// Specifies how many pages are shown.
    /// </summary>
    public enum PageMode
    {
        /// <summary>
        /// OnePage is the first member and so the default page mode.
        /// </summary>
        OnePage,
        TwoPage
    }
}

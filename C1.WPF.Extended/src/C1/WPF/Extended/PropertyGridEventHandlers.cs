namespace C1.WPF.Extended
{
    /// <summary>
    /// Handles a change of the category container.
    /// </summary>
    public delegate void CategoryContainerChangedEventHandler(object sender, CategoryContainerChangedEventArgs e);

    /// <summary>
    /// Handles a property box that is about to change.
    /// </summary>
    public delegate void ChangingPropertyBoxEventHandler(object sender, ChangingPropertyBoxEventArgs e);

    /// <summary>
    /// Handles a change of a property box.
    /// </summary>
    public delegate void PropertyBoxChangedEventHandler(object sender, PropertyBoxChangedEventArgs e);
}

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Marks a row that is bound to a data item.
    /// </summary>
    public interface IBoundRow
    {
    }
}

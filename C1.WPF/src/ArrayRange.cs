/// <summary>
/// Ties an array to the integer range it occupies from start; three items at 5 cover 5 to 7.
/// </summary>
internal sealed class ArrayRange<TItem> : ValueRange<int>
{
    private readonly TItem[] items;

    internal ArrayRange(int start, TItem[] items) : base(start, start + items.Length - 1)
    {
        this.items = items;
    }

    public TItem[] Items
    {
        get { return items; }
    }
}

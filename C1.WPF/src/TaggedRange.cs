/// <summary>
/// A value range that also carries a tag of any type, set at construction and read back alongside
/// the bounds.
/// </summary>
internal sealed class TaggedRange<TValue, TTag> : ValueRange<TValue> where TValue : System.IComparable<TValue>, System.IConvertible
{
    private readonly TTag tag;

    internal TaggedRange(TValue lowerBound, TValue upperBound, TTag tag) : base(lowerBound, upperBound)
    {
        this.tag = tag;
    }

    public TTag Tag
    {
        get { return tag; }
    }
}

/*
 * Immutable result of ScrollManager's hit tests: the zone a coordinate falls in, the row or column
 * index there, and whether that item is in view.
 */
using C1.WPF.DataGrid;

internal struct RelativeLocation
{
    private int index;
    private RelativePositionType positionType;
    private bool isInView;

    public int Index
    {
        get
        {
            return index;
        }
    }

    public RelativePositionType PositionType
    {
        get
        {
            return positionType;
        }
    }

    public bool IsInView
    {
        get
        {
            return isInView;
        }
    }

    /// <summary>
    /// Index defaults to -1, meaning none, and IsInView defaults to true.
    /// </summary>
    public RelativeLocation(RelativePositionType positionType)
    {
        index = -1;
        this.positionType = positionType;
        isInView = true;
    }

    public RelativeLocation(RelativePositionType positionType, int index)
    {
        this.index = index;
        this.positionType = positionType;
        isInView = true;
    }

    public RelativeLocation(RelativePositionType positionType, int index, bool isInView)
    {
        this.index = index;
        this.positionType = positionType;
        this.isInView = isInView;
    }

    public override string ToString()
    {
        // The index is printed only when it is zero or more.
        return PositionType.ToString() + ((Index >= 0) ? $" Index {Index}" : "");
    }
}

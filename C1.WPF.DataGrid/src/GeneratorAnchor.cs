using System.Windows.Controls.Primitives;

/// <summary>
/// State of the scroll area
/// </summary>
internal struct GeneratorAnchor
{
    private int rowIndex;
    /// <summary>
    /// ScrollManager starts both indexes at -1 and clamps them through ClampedAnchor before use.
    /// </summary>
    private int columnIndex;
    private double rowOffset;
    private double columnOffset;
    /// <summary>
    /// Forward makes the anchored row the first one laid out, with RowOffset subtracted from its
    /// start. Backward makes it the last one, with RowOffset added to its end.
    /// </summary>
    private GeneratorDirection rowDirection;
    private GeneratorDirection columnDirection;

    /// <summary>
    /// Row index
    /// </summary>
    public int RowIndex
    {
        get
        {
            return rowIndex;
        }
        set
        {
            rowIndex = value;
        }
    }

    /// <summary>
    /// Column index
    /// </summary>
    public int ColumnIndex
    {
        get
        {
            return columnIndex;
        }
        set
        {
            columnIndex = value;
        }
    }

    /// <summary>
    /// Row offset
    /// </summary>
    public double RowOffset
    {
        get
        {
            return rowOffset;
        }
        set
        {
            rowOffset = value;
        }
    }

    /// <summary>
    /// Column offset
    /// </summary>
    public double ColumnOffset
    {
        get
        {
            return columnOffset;
        }
        set
        {
            columnOffset = value;
        }
    }

    /// <summary>
    /// The scrolling direction of rows
    /// </summary>
    public GeneratorDirection RowDirection
    {
        get
        {
            return rowDirection;
        }
        set
        {
            rowDirection = value;
        }
    }

    /// <summary>
    /// The scrolling direction of columns
    /// </summary>
    public GeneratorDirection ColumnDirection
    {
        get
        {
            return columnDirection;
        }
        set
        {
            columnDirection = value;
        }
    }
}

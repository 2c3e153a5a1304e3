using C1.Chart;

/// <exclude/>
/// <remarks>Small internal cache model for data label anchor point, label point and text</remarks>
internal class LabelItem
{
    public _Point AnchorPoint { get; set; }
    public _Point LabelPoint { get; set; }
    /// <summary>
    /// Null means the label is hidden and will not be drawn.
    /// </summary>
    public _Rect? LabelBounds { get; set; }
    public string Text { get; set; }
    public DataPoint SourcePoint { get; set; }
    public object Tag { get; set; }
    public LabelOverlapping Overlapping { get; set; }

    public LabelItem() { }
}

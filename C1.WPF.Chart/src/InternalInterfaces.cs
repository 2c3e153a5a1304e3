/*
 * Declares internal contracts that chart parts implement. They cover series kinds with extra
 * settings, extended chart, legend and pie interfaces, and small helpers for value lookup, point
 * filtering, data binding and offset ranges. Two internal enums sit alongside them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using C1.Chart;

[EditorBrowsable(EditorBrowsableState.Never)]
internal interface IBreakEvenSeries : ISeries, IStyleProvider
{
    double FixedCost { get; }
    double VariableCost { get; }
    double SalesPrice { get; }
}

/// <summary>
/// This is a flags enum: PrimaryAndSecondary is Primary | Secondary (1 | 2 = 3). Tertiary and Extra
/// are separate bits that combine the same way.
/// </summary>
[Flags]
internal enum ElementFlags
{
    None = 0,
    Primary = 1,
    Secondary = 2,
    PrimaryAndSecondary = 3,
    Tertiary = 4,
    Extra = 8,
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal interface IBoxPlotSeries : ISeries, IStyleProvider
{
    bool ShowMeanLine { get; set; }
    QuartileCalculation QuartileCalculation { get; set; }
    double GapWidth { get; set; }
    double GroupWidth { get; set; }
    bool ShowMeanMarks { get; set; }
    bool ShowInnerPoints { get; set; }
    bool ShowOutliers { get; set; }
    List<object> UpdateXItems(List<object> items);
    int GetGroupCount();
    List<BoxPlotStatistics> GetBoxItems();
}

internal interface IValueLookup
{
    object GetValue(string name);
}

internal interface IExtendedChart : IChart, IChartBase, IStyleProvider, IPalette, IBrushConverter
{
    double[] TransformValues(double[] values, AxisType axisType, ISeries series);
    bool IsStacked { get; }
    double Spacing { get; }
    ISeries[] GetVisibleSeries();
    object DataSource { get; }
    bool IsReversed { get; }
    bool ContainsSeries(ISeries series);
}

internal interface IScrollableLegend : ILegend, IStyleProvider
{
    LegendScrollBars ScrollBars { get; }
    /// <summary>
    /// Receives the area to lay out in, the total and visible item counts, and the scroll bar size.
    /// </summary>
    void LayoutScrollBars(_Rect bounds, int itemCount, int visibleCount, int scrollBarSize);
    void UpdateScrollBars();
    int ScrollOffset { get; set; }
    _Size ContentSize { get; }
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal interface IPieTreeProvider : IPieChart, IChartBase, IStyleProvider, IPalette, IBrushConverter
{
    TreeItem GetTreeItem(int index);
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal interface IPieChartExtended : IPieChart, IChartBase, IStyleProvider, IPalette, IBrushConverter
{
    bool HasSlices { get; }
    double SliceOffset { get; }
    object DataSource { get; }
    void Prepare(RenderContext context);
    double[] ApplyValues(double[] values);
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal interface IPieDataSource : IPieChart, IChartBase, IStyleProvider, IPalette, IBrushConverter
{
    double[] GetValues(int dimension);
    string GetLabel(int index);
    int PointCount { get; }
}

internal interface IDataPointFilter
{
    bool Matches(DataPoint point);
}

internal interface IChartTypeProvider
{
    ChartType GetChartType(int index);
}

internal interface IOffsetRange
{
    double MinOffset { get; set; }
    double MaxOffset { get; set; }
}

internal interface IDataBinder
{
    void BindItems(IList<Node> items);
    /// <summary>
    /// The offset defaults to 0 when it is omitted.
    /// </summary>
    void SetOffset(double offset = 0d);
}

internal interface IDataRangeProvider
{
    Node FirstItem { get; }
    Node LastItem { get; }
    int Index { get; set; }
}

/// <summary>
/// None is 0, so it is the value of an uninitialized AnnotationPart.
/// </summary>
internal enum AnnotationPart
{
    None = 0,
    Content = 1,
    Border = 2,
}

/*
 * Declares the public option enums a chart uses for animation, axes, chart types, error bars,
 * fits, funnels and histograms. It also declares an interface for objects that supply a list of
 * axes. Every member has an explicit number, so those values, not declaration order, define each
 * member.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.Chart
{
    public enum AnimationDirection
    {
        X = 0,
        Y = 1,
        XY = 2,
    }

    /// <summary>
    /// This is a flags enum whose values combine bitwise. Axes is AxesLoad | AxesUpdate (4 + 8 =
    /// 12), and All is all four single flags (1 + 2 + 4 + 8 = 15).
    /// </summary>
    [System.Flags]
    public enum AnimationSettings
    {
        None = 0,
        Load = 1,
        Update = 2,
        AxesLoad = 4,
        AxesUpdate = 8,
        Axes = 12,
        All = 15,
    }

    public enum AnimationState
    {
        Load = 0,
        Update = 1,
        Delete = 2,
    }

    public enum AnimationType
    {
        All = 0,
        Series = 1,
        Points = 2,
    }

    public enum AxisGroupSeparator
    {
        None = 0,
        Vertical = 1,
        Horizontal = 2,
        Grid = 3,
    }

    public enum AxisLabelAlignment
    {
        Center = 0,
        Left = 1,
        Right = 2,
        Top = 3,
        Bottom = 4,
    }

    public enum AxisType
    {
        X = 0,
        Y = 1,
    }

    /// <summary>
    /// None has the highest value rather than 0, so a default-initialized ChartElement is PlotArea.
    /// </summary>
    public enum ChartElement
    {
        PlotArea = 0,
        AxisX = 1,
        AxisY = 2,
        ChartArea = 3,
        Legend = 4,
        Header = 5,
        Footer = 6,
        Series = 7,
        SeriesSymbol = 8,
        DataLabel = 9,
        None = 10,
    }

    public enum ChartSelectionMode
    {
        None = 0,
        Series = 1,
        Point = 2,
    }

    public enum ChartType
    {
        Column = 0,
        Bar = 1,
        Line = 2,
        Scatter = 3,
        LineSymbols = 4,
        Area = 5,
        Spline = 6,
        SplineSymbols = 7,
        SplineArea = 8,
        Bubble = 9,
        Candlestick = 10,
        HighLowOpenClose = 11,
        Funnel = 12,
        Histogram = 13,
        RangedHistogram = 14,
        Step = 15,
        StepSymbols = 16,
        StepArea = 17,
    }

    public enum ContentOptions
    {
        None = 0,
        Trim = 1,
        WordWrap = 2,
    }

    public enum DataType
    {
        Number = 0,
        Date = 1,
    }

    public enum DatetimeAxisGroupType
    {
        None = 0,
        Year = 1,
        Quarter = 2,
        Month = 3,
        Day = 4,
        Hour = 5,
    }

    public enum Easing
    {
        Linear = 0,
        Swing = 1,
        ExpIn = 2,
        ExpOut = 3,
        ExpInOut = 4,
        BackIn = 5,
        BackOut = 6,
        BackInOut = 7,
        BounceIn = 8,
        BounceOut = 9,
        BounceInOut = 10,
        CircleIn = 11,
        CircleOut = 12,
        CircleInOut = 13,
        CubicIn = 14,
        CubicOut = 15,
        CubicInOut = 16,
        ElasticIn = 17,
        ElasticOut = 18,
        ElasticInOut = 19,
    }

    public enum ElementSizeType
    {
        Percentage = 0,
        Absolute = 1,
    }

    public enum ErrorAmount
    {
        FixedValue = 0,
        Percentage = 1,
        StandardDeviation = 2,
        StandardError = 3,
        Custom = 4,
    }

    public enum ErrorBarDirection
    {
        Both = 0,
        Minus = 1,
        Plus = 2,
    }

    public enum ErrorBarEndStyle
    {
        Cap = 0,
        NoCap = 1,
    }

    public enum ErrorValueType
    {
        Minus = 0,
        Plus = 1,
    }

    public enum FitType
    {
        Linear = 0,
        Polynom = 1,
        Exponent = 2,
        Logarithmic = 3,
        Power = 4,
        Fourier = 5,
        MinX = 6,
        MinY = 7,
        MaxX = 8,
        MaxY = 9,
        AverageX = 10,
        AverageY = 11,
    }

    public enum FunnelChartType
    {
        Default = 0,
        Rectangle = 1,
    }

    /// <summary>
    /// The combined appearance has the value 0, so default(HistogramAppearance) is
    /// HistogramAndFrequencyPolygon even though it is declared last.
    /// </summary>
    public enum HistogramAppearance
    {
        Histogram = 1,
        FrequencyPolygon = 2,
        HistogramAndFrequencyPolygon = 0,
    }

    public enum HistogramBinning
    {
        Automatic = 0,
        BinWidth = 1,
        NumberOfBins = 2,
    }

    /// <summary>
    /// EditorBrowsable hides this from editor completion lists, but the interface stays public.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IAxesProvider
    {
        List<IAxis> GetAxes();
    }
}

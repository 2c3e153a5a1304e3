using C1.Chart;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using C1.WPF.Chart;

namespace C1.WPF.Chart
{
    /// <summary>
    /// This class is being used to calculate and draw waterfall series data.
    /// <para>A waterfall chart is also known as a Flying Bricks Chart or Mario Chart due to the apparance of the chart body.
    /// Waterfall series represent a continuous sequence of values, each putting negative or positive values on cumulative data.</para>
    /// <para>The first or the last bar usually represent the start or end values and are drawn from zero. The rest of the sections
    /// in the chart are floating ones which makes the chart look waterfall like.</para>
    /// </summary>
    public class Waterfall : Series, IWaterfall, IStyleProvider, ISeries
    {
        /// <summary>
        /// One helper per series holds the waterfall calculation; it is created in the constructor
        /// and never replaced, so it is never null.
        /// </summary>
        private WaterfallHelper _calculator;

        /// <summary>
        /// Itializes a new instance of the Waterfall class.
        /// </summary>
        public Waterfall()
        {
            // The helper takes this series, so it reads the current property values (Start,
            // RelativeData, totals and so on) rather than copies made here.
            _calculator = new WaterfallHelper(this);
        }

        /// <summary>
        /// Identifies the ConnectorLines dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorLinesProperty = DependencyProperty.Register(
            "ConnectorLines", typeof(bool), typeof(Waterfall), new PropertyMetadata(false, Series.OnPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the waterfall series data points should be connected with a line.
        /// </summary>
        public bool ConnectorLines
        {
            get { return (bool)GetValue(ConnectorLinesProperty); }
            set { SetValue(ConnectorLinesProperty, value); }
        }

        /// <summary>
        /// Identifies the IntermediateTotalLabels dependency property.
        /// </summary>
        public static readonly DependencyProperty IntermediateTotalLabelsProperty = DependencyProperty.Register(
            "IntermediateTotalLabels", typeof(object), typeof(Waterfall), new PropertyMetadata(null, Series.OnPropertyChanged));

        /// <summary>
        /// Gets or sets collection of the lables for intermediate total bars. Values of those labels aren't associated with the chart Item Source and are just usual labels.
        /// The order of labels in this collection must match the order of the custom values in the Data Source Collection unless IntermediateTotalPositions is being used.
        /// </summary>
        public object IntermediateTotalLabels
        {
            get { return GetValue(IntermediateTotalLabelsProperty); }
            set { SetValue(IntermediateTotalLabelsProperty, value); }
        }

        /// <summary>
        /// Identifies the IntermediateTotalPositions dependency property.
        /// </summary>
        public static readonly DependencyProperty IntermediateTotalPositionsProperty = DependencyProperty.Register(
            "IntermediateTotalPositions", typeof(IList<int>), typeof(Waterfall), new PropertyMetadata(null, OnPropertyChanged));

        /// <summary>
        /// Gets or sets the position for intermediate components. If you need a total in the middle of the chart i.e. between points, you can set this property. 
        /// The total will be counted since the last set total or the beginning of the chart.
        /// </summary>
        public IList<int> IntermediateTotalPositions
        {
            // Each position is a bar index; the intermediate total there sums the changes since
            // the previous total or the chart start.
            get { return (IList<int>)GetValue(IntermediateTotalPositionsProperty); }
            set { SetValue(IntermediateTotalPositionsProperty, value); }
        }
        /// <summary>
        /// Identifier for the <see cref="RelativeData"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RelativeDataProperty = DependencyProperty.Register(
            "RelativeData", typeof(bool), typeof(Waterfall), new PropertyMetadata(true, OnPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the data values are relative.
        /// When the property is set to False, the values that appear in the item source collection will be calculated as absolute values of changes.
        /// Thus positive numbers will make the part of waterfall raise and negative numbers will make the part descend.
        /// If the RelativeData property is set to True, then the data values in the Item Source collection will be the real values.
        /// Please note that when this property is set to False, the actual points on the waterfall will be presented as differences, and therefore Tooltips and labels will represent differences as well.
        /// </summary>
        public bool RelativeData
        {
            get { return (bool)GetValue(RelativeDataProperty); }
            set { SetValue(RelativeDataProperty, value); }
        }

        /// <summary>
        /// Identifier for the <see cref="ShowIntermediateTotal"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowIntermediateTotalProperty = DependencyProperty.Register(
            "ShowIntermediateTotal", typeof(bool), typeof(Waterfall), new PropertyMetadata(false, OnPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating whether and intermediate total should be shown in the waterfall.
        /// </summary>
        public bool ShowIntermediateTotal
        {
            get { return (bool)GetValue(ShowIntermediateTotalProperty); }
            set { SetValue(ShowIntermediateTotalProperty, value); }
        }

        /// <summary>
        /// Identifier for the <see cref="ShowTotal"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowTotalProperty = DependencyProperty.Register(
            "ShowTotal", typeof(bool), typeof(Waterfall), new PropertyMetadata(false, OnPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating whether to show the total data.
        /// </summary>
        public bool ShowTotal
        {
            get { return (bool)GetValue(ShowTotalProperty); }
            set { SetValue(ShowTotalProperty, value); }
        }

        /// <summary>
        /// Identifier for the <see cref="Start"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartProperty = DependencyProperty.Register(
            "Start", typeof(double?), typeof(Waterfall), new PropertyMetadata(null, OnPropertyChanged));

        /// <summary>
        /// Gets or sets the start point for the waterfall. Please note that this property denotes the value to start from, not an index.
        /// </summary>
        public double? Start
        {
            get { return (double?)GetValue(StartProperty); }
            set { SetValue(StartProperty, value); }
        }

        /// <summary>
        /// Identifier for the <see cref="StartLabel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartLabelProperty = DependencyProperty.Register(
            "StartLabel", typeof(string), typeof(Waterfall), new PropertyMetadata("Start", OnPropertyChanged));

        /// <summary>
        /// Gets or sets a value that represents the label for the start total.
        /// </summary>
        public string StartLabel
        {
            get { return (string)GetValue(StartLabelProperty); }
            set { SetValue(StartLabelProperty, value); }
        }

        /// <summary>
        /// Identifier for the <see cref="TotalLabel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TotalLabelProperty = DependencyProperty.Register(
            "TotalLabel", typeof(string), typeof(Waterfall), new PropertyMetadata("Total", OnPropertyChanged));

        /// <summary>
        /// Gets or sets a value that presents the label for automatically calcualted total.
        /// </summary>
        public string TotalLabel
        {
            get { return (string)GetValue(TotalLabelProperty); }
            set { SetValue(TotalLabelProperty, value); }
        }

        #region Styles

        /// <summary>
        /// Identifies the StartStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty StartStyleProperty = DependencyProperty.Register(
            "StartStyle", typeof(ChartStyle), typeof(Waterfall), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the TotalStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty TotalStyleProperty = DependencyProperty.Register(
            "TotalStyle", typeof(ChartStyle), typeof(Waterfall), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the FallingStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty FallingStyleProperty = DependencyProperty.Register(
            "FallingStyle", typeof(ChartStyle), typeof(Waterfall), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the RisingStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty RisingStyleProperty = DependencyProperty.Register(
           "RisingStyle", typeof(ChartStyle), typeof(Waterfall), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the IntermediateTotalStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty IntermediateTotalStyleProperty = DependencyProperty.Register(
            "IntermediateTotalStyle", typeof(ChartStyle), typeof(Waterfall), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ConnectorLineStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorLineStyleProperty = DependencyProperty.Register(
            "ConnectorLineStyle", typeof(ChartStyle), typeof(Waterfall), new PropertyMetadata(null));


        /// <summary>
        /// A style applied to the starter bar.
        /// </summary>
        public ChartStyle StartStyle
        {
            get { return (ChartStyle)GetValue(StartStyleProperty); }
            set { SetValue(StartStyleProperty, value); }
        }

        /// <summary>
        /// A style applied to the total bar.
        /// </summary>
        public ChartStyle TotalStyle
        {
            get { return (ChartStyle)GetValue(TotalStyleProperty); }
            set { SetValue(TotalStyleProperty, value); }
        }

        /// <summary>
        /// A style applied to the falling parts of the waterfall.
        /// </summary>
        public ChartStyle FallingStyle
        {
            get { return (ChartStyle)GetValue(FallingStyleProperty); }
            set { SetValue(FallingStyleProperty, value); }
        }

        /// <summary>
        /// A style applied to the rising parts of the waterfall.
        /// </summary>
        public ChartStyle RisingStyle
        {
            get { return (ChartStyle)GetValue(RisingStyleProperty); }
            set { SetValue(RisingStyleProperty, value); }
        }

        /// <summary>
        /// A style applied to the intermediate total components.
        /// </summary>
        public ChartStyle IntermediateTotalStyle
        {
            get { return (ChartStyle)GetValue(IntermediateTotalStyleProperty); }
            set { SetValue(IntermediateTotalStyleProperty, value); }
        }

        /// <summary>
        /// A style appiled to the connector lines.
        /// </summary>
        public ChartStyle ConnectorLineStyle
        {
            get { return (ChartStyle)GetValue(ConnectorLineStyleProperty); }
            set { SetValue(ConnectorLineStyleProperty, value); }
        }
        #endregion Styles

        /// <summary>
        /// Gets double values by given dimension.
        /// </summary>
        /// <param name="dim">The value dimension(0 - Y value, 1 - size, 2 - High, 3 - Low).</param>
        /// <returns>An array of raw values.</returns>
        public override double[] GetValues(int dim)
        {
            // The base values are raw item-source values; the helper turns them into the waterfall
            // layout, so callers never see the unprocessed series through this override.
            var vals = base.GetValues(dim);
            // Every dimension goes through the helper, not only Y, so the result length may differ
            // from the item count once start, total or intermediate-total bars are added.
            return _calculator.GetValues(vals, dim);
        }

        #region ISeries

        #region overridables

        ChartType? ISeries.ChartType
        {
            // Waterfall always reports itself as a column chart, whatever is assigned.
            get { return ChartType.Column; }
            // Setting the chart type is ignored on purpose, so a waterfall cannot be switched to
            // another chart type through ISeries.
            set { }
        }

        int ISeries.GetLegendItemLength()
        {
            // Legend entries come from the helper, so their count follows the computed bars rather
            // than the raw item count.
            return _calculator.GetItemsLength();
        }

        string ISeries.GetLegendItemName(int index)
        {
            return _calculator.GetLegendItemName(index);
        }

        /// <summary>
        /// Gets the Legend style.
        /// </summary>
        /// <param name="index">The index of legend item.</param>
        _Style ISeries.GetLegendItemStyle(int index)
        {
            return _calculator.GetLegendItemStyle(index);
        }

        /// <summary>
        /// Returns the style with given name.
        /// </summary>
        /// <param name="name">Name of the style.</param>
        protected override _Style GetStyle(string name = null)
        {
            // The names here must match the style names the helper asks for; an unknown name falls
            // through to the base series style.
            switch (name)
            {
                case "Start":
                    // A missing bar style returns null rather than a default, so the caller
                    // decides the fallback look.
                    return StartStyle != null ? StartStyle.ToStyle() : null;
                case "Total":
                    return TotalStyle != null ? TotalStyle.ToStyle() : null;
                case "IntermediateTotal":
                    return IntermediateTotalStyle != null ? IntermediateTotalStyle.ToStyle() : null;
                case "Rising":
                    return RisingStyle != null ? RisingStyle.ToStyle() : null;
                case "Falling":
                    return FallingStyle != null ? FallingStyle.ToStyle() : null;
                case "ConnectorLine":
                    return ConnectorLineStyle != null ? ConnectorLineStyle.ToStyle() : null;
            }
            // Names not handled above, including null, go to the base series.
            return base.GetStyle(name);
        }

        /// <summary>
        /// Apply style to the Waterfall.
        /// </summary>
        /// <param name="style">The style which will be applied to waterfall by its name</param>
        /// <param name="name">The style name.</param>
        protected override void SetStyle(_Style style, string name)
        {
            // A null style clears the matching property instead of storing an empty ChartStyle.
            var chartStyle = style != null ? new ChartStyle(style) : null;
            // Each known name sets only its own property and returns, so the base series style is
            // left unchanged for these names.
            switch (name)
            {
                case "Start":
                    StartStyle = chartStyle;
                    return;
                case "Total":
                    TotalStyle = chartStyle;
                    return;
                case "IntermediateTotal":
                    IntermediateTotalStyle = chartStyle;
                    return;
                case "Rising":
                    RisingStyle = chartStyle;
                    return;
                case "Falling":
                    FallingStyle = chartStyle;
                    return;
                case "ConnectorLine":
                    ConnectorLineStyle = chartStyle;
                    return;
            }
            // Only names outside the waterfall set reach the base series.
            base.SetStyle(style, name);
        }

        #endregion

        void IWaterfall.UpdateXItems(List<object> items)
        {
            // The helper adds its own start, total and intermediate-total entries to the list it
            // is given.
            _calculator.UpdateXItems(items);
        }

        double[] IWaterfall.GetYValues()
        {
            // Y values come from the helper, so they already include the computed start and total
            // bars.
            return _calculator.GetYvalues();
        }

        /// <summary>
        /// The index is in the helper's computed bar list, not in the raw item source.
        /// </summary>
        bool IWaterfall.IsIntermediateTotal(int idx)
        {
            return _calculator.IsIntermediateTotal(idx);
        }

        #endregion
    }
}

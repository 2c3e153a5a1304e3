using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using C1.WPF.Chart;
using C1.WPF.Chart.Interaction;
using C1.Chart;
using C1.Chart.Finance;
using System.Windows.Markup;

namespace C1.WPF.Chart
{
    /// <summary>
    /// Displays rich, interactive charts that can be bound to either Collections or Schemas.
    /// </summary>
    [ContentProperty("Series")]
    [System.ComponentModel.LicenseProvider]
    [TemplatePart(Name = CanvasPartName, Type = typeof(RenderCanvas))]
    [TemplatePart(Name = LayersPartName, Type = typeof(Canvas))]
    public class C1FlexChart : FlexChartBase, IChart, IChartBase, IStyleProvider, IPalette, IBrushConverter, ISupportCustomRenderEngine, IHitTester, IExtendedChart
    {
        ChartRenderer chartRenderer;
        RenderCanvas canvas;
        Canvas layersCanvas;
        internal const string CanvasPartName = "canvas";
        internal const string LayersPartName = "Layers";


        private Axis axisX = new Axis { AxisType = AxisType.X, Position = Position.Bottom };
        private Axis axisY = new Axis { AxisType = AxisType.Y, Position = Position.Left, AxisLine = false, MajorGrid = true, MajorTickMarks = TickMark.None };
        private DataLabel dataLabel;
        private IList<ISeries> seriesCache;
        private ObservableCollection<Series> seriesCollection = new ObservableCollection<Series>();
        private ObservableCollection<C1.WPF.Chart.Interaction.IBehavior> behaviors = new ObservableCollection<Interaction.IBehavior>();
        private ObservableCollection<IChartLayer> layers = new ObservableCollection<IChartLayer>();
        private List<IBehavior> attachedBehaviors = new List<IBehavior>();
        private List<IChartLayer> attachedLayers = new List<IChartLayer>();
        private ObservableCollection<PlotArea> plotAreas = new ObservableCollection<PlotArea>();

        /// <summary>
        /// Identifies the <see cref="ChartType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChartTypeProperty = DependencyProperty.Register(
            "ChartType", typeof(ChartType), typeof(C1FlexChart), new PropertyMetadata(ChartType.Column, new PropertyChangedCallback(PropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="Stacking"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StackingProperty = DependencyProperty.Register(
            "Stacking", typeof(Stacking), typeof(C1FlexChart), new PropertyMetadata(Stacking.None, new PropertyChangedCallback(PropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="Rotated"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RotatedProperty = DependencyProperty.Register(
            "Rotated", typeof(bool), typeof(C1FlexChart), new PropertyMetadata(false, new PropertyChangedCallback(PropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="RenderMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderModeProperty = DependencyProperty.Register(
            "RenderMode", typeof(RenderMode), typeof(C1FlexChart), new PropertyMetadata(WPF.Chart.RenderMode.Default, new PropertyChangedCallback(PropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="BindingX"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BindingXProperty = DependencyProperty.Register(
            "BindingX", typeof(string), typeof(C1FlexChart), new PropertyMetadata(string.Empty, new PropertyChangedCallback(PropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="PlotMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlotMarginProperty = DependencyProperty.Register(
            "PlotMargin", typeof(Thickness), typeof(C1FlexChart), new PropertyMetadata(new Thickness(double.NaN, double.NaN, double.NaN, double.NaN), new PropertyChangedCallback(PropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="Options"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OptionsProperty = DependencyProperty.Register(
            "Options", typeof(ChartOptions), typeof(C1FlexChart), new PropertyMetadata(null, new PropertyChangedCallback(OptionsChanged)));

        /// <summary>
        /// Identifies the SelectedSeries dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedSeriesProperty =
            DependencyProperty.Register("SelectedSeries", typeof(Series), typeof(C1FlexChart),
            new PropertyMetadata(null, OnSelectionChanged));

        /// <summary>
        /// Identifies the <see cref="AxesOnTop"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AxesOnTopProperty =
            DependencyProperty.Register("AxesOnTop", typeof(bool), typeof(C1FlexChart),
            new PropertyMetadata(false, new PropertyChangedCallback(FlexChartBase.PropertyChanged)));

        EventHandler<SeriesEventArgs> seriesVisibilityChanged;


        /// <summary>
        /// Gets the chart's X axis.
        /// </summary>
        public Axis AxisX
        {
            get
            {
                return axisX;
            }
            set
            {
                // A null value is replaced with a new default axis, so AxisX is never null. The
                // old axis's scrollbar is removed first so the layers canvas never holds
                // scrollbars of detached axes.
                if (axisX != value)
                {
                    RemoveScrollbar(axisX.Scrollbar);

                    axisX = value;
                    if (axisX == null)
                    {
                        axisX = new Axis { Position = Position.Bottom };
                    }

                    // The axis type is forced to X regardless of how the assigned axis was
                    // configured.
                    axisX.AxisType = AxisType.X;
                    axisX.Chart = this;

                    AddScrollbar(axisX.Scrollbar);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets the chart's Y axis.
        /// </summary>
        public Axis AxisY
        {
            get
            {
                return axisY;
            }
            set
            {
                // A null value is replaced with a new default axis, so AxisY is never null, and
                // its type is forced to Y below.
                if (axisY != value)
                {
                    RemoveScrollbar(axisY.Scrollbar);
                    
                    axisY = value;
                    if (axisY == null)
                    {
                        axisY = new Axis { Position = Position.Left };
                    }

                    axisY.AxisType = AxisType.Y;
                    axisY.Chart = this;

                    AddScrollbar(axisY.Scrollbar);
                    Invalidate();
                }
            }
        }

        EventHandler<RenderDataLabelEventArgs> labelRendering;
        EventHandler<RenderDataLabelEventArgs> labelRendered;
        ChartAnimator animator;
        DispatcherTimer animationTimer;

        static C1FlexChart()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(C1FlexChart), new System.Windows.FrameworkPropertyMetadata(typeof(C1FlexChart)));            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexChart"/> class.
        /// </summary>
        public C1FlexChart()
        {
            axisX.Chart = axisY.Chart = this;
            Axis ax = axisX, ay = axisY;
            // The axes are given the initial chart type because the ChartType setter, which
            // normally keeps them in sync, does not run for the default value.
            ax.ChartType = ay.ChartType = ChartType;
            seriesCollection.CollectionChanged += OnSeriesCollectionChanged;
            behaviors.CollectionChanged += OnBehaviorsCollectionChanged;
            layers.CollectionChanged += OnImagesCollectionChanged;
            plotAreas.CollectionChanged += OnPlotAreasCollectionChanged;

            dataLabel = new DataLabel();
            dataLabel.cx = this;
            // Setting Options runs OptionsChanged, which attaches the options to this chart.
            Options = new ChartOptions();
            // The renderer is created before the animator and before OnApplyTemplate, which hands
            // it to the canvas.
            chartRenderer = CreateChartRenderer();

            animator = new ChartAnimator(this);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            canvas = GetTemplateChild(CanvasPartName) as RenderCanvas;
            // A template without the render canvas part cannot work, so it fails at once.
            if (canvas != null)
            {
                canvas.cx = this;
                canvas.hy = chartRenderer;
            }
            else
            {
                throw new Exception("Can't find render canvas");
            }

            // Layers and scrollbars added before the template was applied were not placed, because
            // the layers canvas did not exist yet; they are placed here. The Contains checks keep
            // a re-applied template from adding a child twice.
            layersCanvas = GetTemplateChild(LayersPartName) as Canvas;
            if (layersCanvas != null)
            {
                foreach (IChartLayer il in Layers)
                {
                    // Annotation layers are not placed in the layers canvas, neither here nor in
                    // the collection-change handler.
                    if (!(il is C1.Chart.Annotation.IAnnotationLayer))
                    {
                        Control c = il as Control;
                        if (!layersCanvas.Children.Contains(c))
                        {
                            layersCanvas.Children.Add(c);
                        }
                    }
                }

                AddScrollbar(axisX.Scrollbar);
                AddScrollbar(axisY.Scrollbar);

                foreach(Series s in Series) {
                    if (s.AxisX != null && s.AxisX.Scrollbar != null) AddScrollbar(s.AxisX.Scrollbar);
                    if (s.AxisY != null && s.AxisY.Scrollbar != null) AddScrollbar(s.AxisY.Scrollbar);
                }
            }
        }

        internal void AddScrollbar(C1AxisScrollbar a)
        {
            // Does nothing before the template is applied or when the scrollbar is already placed;
            // the orientation follows the type of the axis it scrolls.
            if (a != null && layersCanvas != null && !layersCanvas.Children.Contains(a)) {
                if(a.ScrolledAxis != null) {
                    a.Orientation = a.ScrolledAxis.AxisType == AxisType.X ? Orientation.Horizontal : Orientation.Vertical;
                }
                layersCanvas.Children.Add(a);
            }
        }

        internal void RemoveScrollbar(C1AxisScrollbar a)
        {
            if (a != null && layersCanvas != null && layersCanvas.Children.Contains(a)) {
                layersCanvas.Children.Remove(a);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="C1.WPF.Chart.ChartType"/> value that determines how the series are displayed.
        /// </summary>
        public ChartType ChartType
        {
            get { return (ChartType)GetValue(ChartTypeProperty); }
            set
            {
                // The axes learn the new type before the dependency property changes, so the
                // PropertyChanged callback sees axes that already match. Values set through
                // bindings or styles skip this setter and leave the axes with their earlier type.
                Axis ax = axisX, ay = axisY;
                ax.ChartType = ay.ChartType = value;
                SetValue(ChartTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether and how values are stacked in the chart.
        /// </summary>
        public Stacking Stacking
        {
            get { return (Stacking)GetValue(StackingProperty); }
            set { SetValue(StackingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a Boolean value that indicates whether the chart will be rotated 90 degrees during rendering.
        /// </summary>
        public bool Rotated
        {
            get { return (bool)GetValue(RotatedProperty); }
            set { SetValue(RotatedProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the <see cref="C1FlexChart"/> is rendered using the WPF Rendering or DirectX rendering.
        /// </summary>
        public RenderMode RenderMode
        {
            get { return (RenderMode)GetValue(RenderModeProperty); }
            set { SetValue(RenderModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the name of a property in the <see cref="ItemsSource"/> array (or 
        /// database columns in bound mode) that should be used to retrieve the X values for the chart series.
        /// </summary>
        /// <remarks>
        /// Often the <see cref="BindingX"/> contains string values that act as labels for the data points.
        /// </remarks>
        public string BindingX
        {
            get { return (string)GetValue(BindingXProperty); }
            set { SetValue(BindingXProperty, value); }
        }

        /// <summary>
        /// Gets or sets the margin that separates the plot area from the area inside the control.
        /// </summary>
        public Thickness PlotMargin
        {
            get { return (Thickness)GetValue(PlotMarginProperty); }
            set { SetValue(PlotMarginProperty, value); }
        }

        /// <summary>
        /// Gets series-specific options when using the <see cref="ChartType"/> with series options.
        /// </summary>
        public ChartOptions Options
        {
            get { return (ChartOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        /// <summary>
        /// Gets list that contains <see cref="Series"/> objects that define the data that is plotted on the chart.
        /// </summary>
        public ObservableCollection<Series> Series
        {
            get { return seriesCollection; }
        }

        /// <summary>
        /// Gets list of <see cref="IBehavior"/> objects that are applied to the chart.
        /// </summary>
        public ObservableCollection<IBehavior> Behaviors
        {
            get { return behaviors; }
        }

        /// <summary>
        /// Gets list of <see cref="IChartLayer"/> objects displayed over the chart.
        /// </summary>
        public ObservableCollection<IChartLayer> Layers
        {
            get { return layers; }
        }

        /// <summary>
        /// Gets a list of rectangular areas that are used to create area charts for fixed rectangular area of the plot.
        /// </summary>
        public ObservableCollection<PlotArea> PlotAreas
        {
            get { return plotAreas; }
        }

        /// <summary>
        /// Gets or sets series that is selected currently.
        /// </summary>
        public Series SelectedSeries
        {
            get { return (Series)GetValue(SelectedSeriesProperty); }
            set { SetValue(SelectedSeriesProperty, value); }
        }

        /// <summary>
        /// Gets settings for labels that should be displayed for individual data points.
        /// </summary>
        public DataLabel DataLabel
        {
            get { return dataLabel; }
            set
            {
                // A null label is allowed and stored as is; only a non-null label is attached to
                // this chart.
                if (dataLabel != value)
                {
                    dataLabel = value;
                    if (dataLabel != null)
                    {
                        dataLabel.cx = this;
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="Rect"/> that represents the chart's plot region.
        /// </summary>
        /// <value>Rectangle describing the size and position of the plot inside of the chart's control.</value>
        public Rect PlotRect
        {
            get
            {
                var p = chartRenderer.PlotRect;
                return new Rect(
                    p.Left,
                    p.Top,
                    p.Width,
                    p.Height
                );
            }
        }

        /// <summary>
        /// Gets or sets a value that defines whether to raise the axes when Mouse hover the
        /// chart.
        /// </summary>
        public bool AxesOnTop
        {
            get { return (bool)GetValue(AxesOnTopProperty); }
            set { SetValue(AxesOnTopProperty, value); }
        }

        /// <summary>
        /// Occurs after the visibility of a <see cref="Series"/> has been toggled.
        /// </summary>
        public event EventHandler<SeriesEventArgs> SeriesVisibilityChanged
        {
            // Handlers are added and removed under a lock on this instance; raising the event does
            // not take the lock.
            add { lock (this) { seriesVisibilityChanged += value; } }
            remove { lock (this) { seriesVisibilityChanged -= value; } }
        }

        /// <summary>
        /// Returns information about chart elements in given screen coordinates.
        /// </summary>
        /// <param name="pt">The test point coordinates are relative to the control.</param>
        public override HitTestInfo HitTest(Point pt)
        {
            return HitTest(pt, true);
        }

        /// <summary>
        /// Returns information about chart elements in given screen coordinates.
        /// </summary>
        /// <param name="pt">The test point coordinates are relative to the control.</param>
        /// <param name="testLines">If chart is line type we can test whether the test point is on the line. Check <see cref="HitTestInfo.Distance"/>.</param>
        public HitTestInfo HitTest(Point pt, bool testLines) => chartRenderer.HitTest(new _Point(pt.X, pt.Y), testLines, true);

        /// <summary>
        /// Tests whether the point is within a tooltip area.
        /// Returns an object describing the chart element at that point.
        /// </summary>
        /// <param name="pt">Point in screen coordinates to test.</param>
        protected override HitTestInfo HitTestTooltip(Point pt) => chartRenderer.HitTest(new _Point(pt.X, pt.Y), false, false);

        /// <summary>
        /// Converts a point from screen coordinates to data coordinates.
        /// </summary>
        /// <param name="point">Point in screen coordinates that is relative to the chart.</param>
        /// <param name="usePlotArea">Whether screen point is relative to the <see cref="PlotArea"/> if plot areas are used.</param>
        /// <returns>The point in data coordinates.</returns>
        public Point PointToData(Point point, bool usePlotArea = false)
        {
            var p = chartRenderer.PointToData(point.X, point.Y, usePlotArea);
            return new Point(p.X, p.Y);
        }

        /// <summary>
        /// Converts a point from data coordinates to screen coordinates.
        /// </summary>
        /// <param name="pt">Point in data coordinates to convert to screen coordinates.</param>
        /// <returns>Point in screen coordinates.</returns>
        public Point DataToPoint(Point pt)
        {
            return new Point(AxisX.Convert(pt.X), AxisY.Convert(pt.Y));
        }

        IAxis IChart.AxisX
        {
            get { return axisX; }
        }

        IAxis IChart.AxisY
        {
            get { return axisY; }
        }

        IDataLabel IChart.DataLabel
        {
            get { return dataLabel; }
        }

        internal ChartRenderer Renderer
        {
            get { return chartRenderer; }
        }

        bool IChart.IsRotated()
        {
            // A Bar chart is a column chart drawn sideways, so Rotated inverts its meaning for
            // Bar: Bar with Rotated false is drawn rotated, and Bar with Rotated true is drawn
            // upright.
            return ChartType == ChartType.Bar ? !Rotated : Rotated;
        }

        List<IAxis> IChart.GetAxes()
        {
            List<IAxis> ret = new List<IAxis>();

            ret.Add(axisX);
            ret.Add(axisY);

            // The main axes come first, then each series' own axes once each, each attached to
            // this chart on the way; axes from an IAxesProvider are appended without the duplicate
            // check.
            int cnt = Series.Count;
            for (int i = 0; i < cnt; i++)
            {
                Series s = Series[i];
                Axis xis = s.AxisX;
                if (xis != null && !ret.Contains(xis))
                {
                    ret.Add(xis);
                    xis.Chart = this;
                }

                Axis yis = s.AxisY;
                if (yis != null && !ret.Contains(yis))
                {
                    ret.Add(yis);
                    yis.Chart = this;
                }

                IAxesProvider p = s as IAxesProvider;
                if (p != null)
                {
                    List<IAxis> axis = p.GetAxes();
                    if (axis != null)
                    {
                        ret.AddRange(axis);
                    }
                }
            }

            return ret;
        }

        _Rect IChart.GetPlotRect()
        {
            return chartRenderer.PlotRect;
        }

        _Margin IChart.GetPlotMargin()
        {
            return new _Margin
            {
                Bottom = PlotMargin.Bottom,
                Left = PlotMargin.Left,
                Right = PlotMargin.Right,
                Top = PlotMargin.Top
            };
        }

        List<object> IChart.GetXItems()
        {
            List<object> me = null;
            Series assosiated = null;
            // The first series that uses the main axes, either explicitly or by leaving both axes
            // null, supplies the X items when the chart itself has no X binding.
            foreach (var series in Series) {
                if (series.AxisX == AxisX && series.AxisY == AxisY) {
                    assosiated = series;
                    break;
                }
                if (series.AxisX == null && series.AxisY == null) {
                    assosiated = series;
                    break;
                }
            }
            var src = assosiated != null && assosiated.lk != null ? assosiated.lk.lw : ItemsSource;
            // When that series holds data in lk with entries in lx, the names of the first group
            // become the X items and the bindings below are not consulted.
            if(assosiated != null && assosiated.lk != null && assosiated.lk.lx.Any()) return assosiated.lk.lx[0].Select(x => (object)x.Name).ToList();
            
            string binding = BindingX;
            if (string.IsNullOrEmpty(binding) && assosiated != null)
                binding = assosiated.BindingX;

            if (src != null && !string.IsNullOrEmpty(binding))
            {
                me = new List<object>();
                // The values are read from src, which is the series' source when it has one and
                // otherwise the chart's own ItemsSource.
                System.Collections.IEnumerable p = src as System.Collections.IEnumerable;
                if (p != null)
                {
                    foreach (object o in p)
                    {
                        object val = DataUtils.GetValue(o, binding);
                        // Int32, float and decimal values become double so that numeric X values
                        // share one type; other types, strings included, are kept as they are.
                        if (val is Int32 || val is float || val is decimal) val = Convert.ToDouble(val);
                        me.Add(val);
                    }
                }
                // Only the first waterfall and the first box-plot series adjust the X items; the
                // box plot may return a different list, which then replaces the original.
                var waterfall = Series.Where(series => series is IWaterfall).FirstOrDefault() as IWaterfall;
                if (waterfall != null)
                    waterfall.UpdateXItems(me);

                var boxPlot = Series.Where(series => series is IBoxPlotSeries).FirstOrDefault() as IBoxPlotSeries;
                if (boxPlot != null)
                    me = boxPlot.UpdateXItems(me);
            }
            // Null means no X items: no usable source, or no binding on either the chart or the
            // associated series.
            return me;
        }

        /// <summary>Gets the tooltip content for the specified chart element.</summary>
        /// <param name="hti"><see cref="C1.Chart.HitTestInfo"/> indicating the chart element for which the content should be constructed.</param>
        /// <param name="template">Template string that defines the elements' format.</param>
        /// <returns>As string value.</returns>
        protected override string GetContent(HitTestInfo hti, string template)
        {
            var series = hti.Series as Series;
            // A series' own tooltip template overrides the template passed in.
            if (series != null && !string.IsNullOrEmpty(series.Tooltip)) {
                template = series.Tooltip;
            }
            // A series with its own chart type is described by that type, otherwise by the chart's
            // type.
            ChartType chartType = hti.Series == null || !hti.Series.ChartType.HasValue ? ChartType : hti.Series.ChartType.Value;
            return chartRenderer.GetContent(hti, this.Binding, template, chartType);
        }

        object IChart.GetOption(string a)
        {
            switch (a)
            {
                case "ClusterSize":
                    // These defaults apply only when Options is null: a 70% cluster size, bubbles
                    // from 5 to 30, and a funnel neck width of 0.2 with height 0. The histogram
                    // options return null instead, and unknown keys also return null.
                    if (Options == null) return new ElementSize { SizeType = ElementSizeType.Percentage, Value = 70 };
                    return Options.ClusterSize;
                case "InterpolateNulls":
                    return Options != null ? Options.InterpolateNulls : false;
                case "BubbleMinSize":
                    return Options != null ? Options.BubbleMinSize : 5;
                case "BubbleMaxSize":
                    return Options != null ? Options.BubbleMaxSize : 30;
                case "FunnelNeckWidth":
                    return Options != null ? Options.FunnelNeckWidth : 0.2;
                case "FunnelNeckHeight":
                    return Options != null ? Options.FunnelNeckHeight : 0;
                case "FunnelType":
                    return Options != null ? (C1.Chart.FunnelChartType)Options.FunnelType : default(C1.Chart.FunnelChartType);
                case "AxesOnTop":
                    return AxesOnTop;
                case "HistogramCumulativeMode":
                    return Options?.HistogramCumulativeMode;
                case "HistogramBinWidth":
                    return Options?.HistogramBinWidth;
                case "HistogramNormalCurve":
                    return Options?.HistogramNormalCurve;
                case "HistogramAppearance":
                    return Options?.HistogramAppearance;
            }
            return null;
        }

        IList<ISeries> IChart.Series
        {
            get
            {
                // The cache is a snapshot of the series collection, rebuilt lazily and discarded
                // on every collection change; it therefore never reflects additions made through
                // the returned list.
                if (seriesCache == null)
                {
                    seriesCache = new List<ISeries>(seriesCollection);
                }
                return seriesCache;
            }
            set
            {
                // Setting replaces the whole collection; items that are not Series are dropped
                // silently, and a null value leaves the chart with no series.
                seriesCollection.Clear();
                if (value != null)
                {
                    foreach (ISeries o in value)
                    {
                        Series s = o as Series;
                        if (s != null)
                        {
                            seriesCollection.Add(s);
                        }
                    }
                }
            }
        }

        ISeries IChart.SelectedSeries
        {
            get
            {
                return SelectedSeries;
            }
        }

        ISeries IChart.CreateSeries()
        {
            return new Series();
        }

        void IChart.OnRenderingData(IRenderEngine a)
        {

        }

        IList<IPlotArea> IChart.GetPlotAreas()
        {
            return plotAreas.ToList<IPlotArea>();
        }

        internal virtual ChartRenderer CreateChartRenderer()
        {
            return new ChartRenderer(this);
        }

        internal override Canvas RenderCanvas
        {
            get
            {
                return canvas;
            }
        }

        /// <summary>
        /// OnOptionsChanged
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        protected static void OptionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            C1FlexChart c1chart = (C1FlexChart)obj;
            if (c1chart.Options != null)
            {
                c1chart.Options.cx = c1chart;
            }
            c1chart.Invalidate();
        }

        void ToggleSeriesVisibility(Point a)
        {
            int index = legend.HitTest(a.X, a.Y);
            // A funnel chart always toggles the first series, wherever on the legend the click
            // lands.
            index = ChartType == ChartType.Funnel && index >= 0 ? 0 : index;
            if (index >= 0 && index < Series.Count)
            {
                Series s = Series[index];
                // Only Visible and Legend alternate; a series in any other visibility state is
                // left alone.
                if (s.Visibility == SeriesVisibility.Visible)
                {
                    s.Visibility = SeriesVisibility.Legend;
                }
                else
                {
                    if (s.Visibility == SeriesVisibility.Legend)
                        s.Visibility = SeriesVisibility.Visible;
                }
            }
        }

        void UpdateSelection(Point a)
        {
            // Line distance is tested only in series mode.
            HitTestInfo hti = HitTest(a, SelectionMode == ChartSelectionMode.Series);
            // Selection-changed notifications are held back only when the selection is actually
            // going to change, and resumed at the end so that subscribers get one notification.
            bool oldSelected = SelectedSeries != hti.Series ||
                ((SelectionMode == ChartSelectionMode.Point && SelectedIndex != hti.PointIndex));
            if (oldSelected)
            {
                SuspendSelectionChanged();
            }
            if (SelectionMode == ChartSelectionMode.Series)
            {
                if (hti.Series != null)
                {
                    if (hti.ChartElement == ChartElement.Legend)
                    {
                        SelectedSeries = (Series)hti.Series;
                        SelectedIndex = -1;
                    }
                    else if (hti.Distance < 2)
                    {
                        SelectedSeries = (Series)hti.Series;
                        SelectedIndex = -1;
                    }
                    else
                    {
                        SelectedSeries = null;
                        SelectedIndex = -1;
                    }
                }
                else
                {
                    SelectedSeries = null;
                    SelectedIndex = -1;
                }
            }
            else if (SelectionMode == ChartSelectionMode.Point)
            {
                // In point mode a point must be hit (index zero or above) within 2 units;
                // otherwise both series and index are cleared.
                if (hti.PointIndex >= 0 && hti.Distance < 2)
                {
                    SelectedSeries = (Series)hti.Series;
                    SelectedIndex = hti.PointIndex;
                }
                else
                {
                    SelectedSeries = null;
                    SelectedIndex = -1;
                }
            }
            if (oldSelected) {
                ResumeSelectionChanged();
            }
        }

        /// <summary>
        /// OnItemsSourceChanged
        /// </summary>
        /// <param name="oldValue"></param>
        protected override void OnItemsSourceChanged(object oldValue)
        {
            if (Series != null)
            {
                foreach (Series s in Series)
                {
                    // Every series refreshes its data when the chart's source changes, including
                    // series that have their own source.
                    s.lj();
                }
            }
        }

        /// <summary>
        /// OnMouseDown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Legend toggling, group label expansion and selection all run on the same click, in
            // that order.
            if (LegendToggle)
            {
                Point pt = e.GetPosition(this);
                ToggleSeriesVisibility(pt);
            }
            // Series-specific axes are collected as well, so grouped labels on secondary axes
            // respond to clicks too; an axis shared by several series is tested once per
            // appearance.
            List<IAxis> axes = new List<IAxis>() { AxisX, AxisY };
            // This flag is set once and never cleared, so after the first axis changes, every
            // later axis whose labels are hit also has its level written back.
            bool updated = false;
            foreach (Series s in Series) {
                if(s.AxisX != null) axes.Add(s.AxisX);
                if(s.AxisY != null) axes.Add(s.AxisY);
            }
            foreach (IAxis axis in axes)
            {
                Point pt = e.GetPosition(this);
                Axis an = axis as Axis;
                // The hit index is zero-based, while group levels count from one, hence the
                // increment below.
                int index = an.ok.HitTest(pt.X, pt.Y);
                if (index >= 0)
                {
                    int level = index + 1;
                    // GroupVisibilityLevel keeps its sign as a direction flag: positive means
                    // labels up to that level are expanded, negative mirrors it; clicking a deeper
                    // level widens to that level, clicking the current edge collapses one step,
                    // and a zero level is left unchanged. Example: lvl 2, click index 2 (level 3)
                    // gives 3; click index 1 (level 2) gives 1.
                    int lvl = an.GroupVisibilityLevel;
                    if (lvl > 0)
                    {
                        if (level > lvl)
                        {
                            lvl = level;
                        }
                        else if (level == lvl)
                        {
                            lvl--;
                        }
                        updated = true;
                    }
                    else if (lvl < 0)
                    {
                        if (level < -lvl)
                        {
                            lvl = -level;
                        }
                        else if (level == -lvl)
                        {
                            lvl--;
                        }
                        updated = true;
                    }
                    if (updated)
                    {
                        an.GroupVisibilityLevel = lvl;
                    }
                }
            }
            if (SelectionMode != ChartSelectionMode.None)
            {
                Point pt = e.GetPosition(this);
                UpdateSelection(pt);
            }
        }

        /// <summary>
        /// Invalidates this instance.
        /// </summary>
        public override void Invalidate()
        {
            // While an update is suspended (_updating above zero) or before the template supplies
            // the canvas, invalidation is dropped entirely.
            if (_updating == 0 && canvas != null)
            {
                if (animator.HasAnimation || animator.AnimatesAxes)
                {
                    // A MinProgress of 1 means no animation is running, so a new one starts only
                    // from rest; while one is in progress, invalidation falls through and simply
                    // redraws the current frame. The design surface never animates.
                    if (animator.MinProgress == 1 && !IsDesignMode)
                    {
                        // StartAnimation calls Invalidate again after resetting the animator; that
                        // call reaches the redraw path only because the reset moves MinProgress
                        // away from 1, otherwise it would recurse.
                        StartAnimation();
                        return;
                    }
                }
                canvas.hz = true;
                canvas.InvalidateArrange();
            }
        }

        internal void RaiseSeriesVisibilityChanged(Series s)
        {
            if (seriesVisibilityChanged != null)
            {
                seriesVisibilityChanged(this, new SeriesEventArgs(s));
            }
        }

        /// <summary>
        /// Occurs before rendering the data label.
        /// </summary>
        /// <remarks>
        /// Adding the <see cref="LabelRendering"/> event handler enables you to reposition the label or change its contents. 
        /// You can also return Cancel=True to prevent the label from being displayed at all for this data-point.
        /// </remarks>
        /// <example>
        /// <para>
        /// This example illustrates how to change both contents and style of each data label.
        /// Connect the <see cref="LabelRendering"/> event to the event handler function 
        /// (named, in this case, <c>myChart_LabelRendering()</c> ).
        /// </para>
        /// <para>
        /// In the event handler set the Text property of the e argument to change the label's contents.
        /// </para>
        /// <code lang="VB">
        ///  Private Sub MyChart_LabelRendering(sender As Object, e As C1.Chart.RenderDataLabelEventArgs) Handles MyChart.LabelRendering
        ///     e.Text = "Changed text"
        ///  End Sub
        /// </code>
        /// <code lang="cs">
        ///  private void MyChart_LabelRendering(object sender, C1.Chart.RenderDataLabelEventArgs e)
        ///  {
        ///      e.Text = "Changed text";
        ///  }
        /// </code>
        /// </example>
        public event EventHandler<RenderDataLabelEventArgs> LabelRendering
        {
            add { lock (this) { labelRendering += value; } }
            remove { lock (this) { labelRendering -= value; } }
        }


        /// <summary>
        /// Occurs after rendering the data label.
        /// </summary>
        /// <remarks>
        /// Adding the <c>LabelRendered</c> event handler enables you to access the data label's 
        ///  properties after it has been rendered. You can also change the label's contents.
        ///  You can't cancel label's rendering in this event handler.
        /// </remarks>
        /// <example>
        /// <para>
        /// This example illustrates how to change both contents and style of each data label.
        /// Connect the <c>LabelRendered</c> event to the event handler function 
        /// (named, in this case, <c>MyChart_LabelRendered()</c> ).
        /// </para>
        /// <para>
        /// In the event handler set the Text property of the e argument to change the label's contents.
        /// </para>
        /// <code lang="VB">
        ///  Private Sub MyChart_LabelRendered(sender As Object, e As C1.Chart.RenderDataLabelEventArgs) Handles MyChart.LabelRendered
        ///     e.Text = "Changed text"
        ///  End Sub
        /// </code>
        /// <code lang="cs">
        ///  private void MyChart_LabelRendered(object sender, C1.Chart.RenderDataLabelEventArgs e)
        ///  {
        ///      e.Text = "Changed text";
        ///  }
        /// </code>
        /// </example>
        public event EventHandler<RenderDataLabelEventArgs> LabelRendered
        {
            add { lock (this) { labelRendered += value; } }
            remove { lock (this) { labelRendered -= value; } }
        }

        bool IChart.OnLabelRendering(IRenderEngine a, ref string b, ISeries c, int d, ref double e, ref double f)
        {
            // Without handlers the label is drawn unchanged; with handlers the text and position
            // they set are written back, and Cancel suppresses the label.
            if (labelRendering != null)
            {
                RenderDataLabelEventArgs arg = new RenderDataLabelEventArgs(a, b, c, d, new Point(e, f));
                labelRendering(this, arg);
                b = arg.Text;
                e = arg.Point.X;
                f = arg.Point.Y;
                return !arg.Cancel;
            }
            return true;
        }

        void IChart.OnLabelRendered(IRenderEngine a, string b, ISeries c, int d, double e, double f)
        {
            if (labelRendered != null)
            {
                labelRendered(this, new RenderDataLabelEventArgs(a, b, c, d, new Point(e, f)));
            }
        }

        private void OnBehaviorsCollectionChanged(object a, NotifyCollectionChangedEventArgs b)
        {
            // Behaviors are attached when added and detached when removed. For a Reset, which
            // gives no OldItems, the attached behaviors no longer in the collection are detached.
            if (b.Action == NotifyCollectionChangedAction.Add)
            {
                if (b.NewItems != null)
                {
                    foreach (object ni in b.NewItems)
                    {
                        C1.WPF.Chart.Interaction.IBehavior behavior = ni as C1.WPF.Chart.Interaction.IBehavior;
                        if (behavior != null)
                        {
                            behavior.Chart = this;
                            behavior.OnAttach();
                            attachedBehaviors.Add(behavior);
                        }
                    }
                }
            }
            else if (b.Action == NotifyCollectionChangedAction.Remove || b.Action == NotifyCollectionChangedAction.Reset)
            {
                System.Collections.IList old = b.OldItems ?? attachedBehaviors.Where(x => !behaviors.Contains(x)).ToList();
                if (old != null)
                {
                    foreach (object oi in old)
                    {
                        C1.WPF.Chart.Interaction.IBehavior behavior = oi as C1.WPF.Chart.Interaction.IBehavior;
                        if (behavior != null)
                        {
                            behavior.Chart = null;
                            behavior.OnDetach();
                            attachedBehaviors.Remove(behavior);
                        }
                    }
                }
            }
        }

        private void OnImagesCollectionChanged(object a, NotifyCollectionChangedEventArgs b)
        {
            if (b.Action == NotifyCollectionChangedAction.Add)
            {
                if (b.NewItems != null)
                {
                    foreach (object ni in b.NewItems)
                    {
                        IChartLayer image = ni as IChartLayer;
                        if (image != null)
                        {
                            image.Chart = this;
                            attachedLayers.Add(image);
                            // For a Reset, which gives no OldItems, the layers added here that are
                            // no longer in the collection are the ones released.
                            if (layersCanvas != null && !(image is C1.Chart.Annotation.IAnnotationLayer))
                            {
                                layersCanvas.Children.Add(ni as Control);
                            }
                        }
                    }
                }
            }
            else if (b.Action == NotifyCollectionChangedAction.Remove || b.Action == NotifyCollectionChangedAction.Reset)
            {
                System.Collections.IList old = b.OldItems ?? attachedLayers.Where(x => !layers.Contains(x)).ToList();
                if (old != null)
                {
                    foreach (object oi in old)
                    {
                        IChartLayer image = oi as IChartLayer;
                        if (image != null)
                        {
                            image.Chart = null;
                            attachedLayers.Remove(image);
                            if (layersCanvas != null && !(image is C1.Chart.Annotation.IAnnotationLayer))
                            {
                                layersCanvas.Children.Remove(oi as Control);
                            }
                        }
                    }
                }
            }
        }

        void ISupportCustomRenderEngine.Attach(ICustomRenderEngine a)
        {
            throw new NotSupportedException();
        }

        void ISupportCustomRenderEngine.Render(IRenderEngine a, int b, int c)
        {
            chartRenderer.RenderChart(this, a, b, c);
        }

        void ISupportCustomRenderEngine.Detach()
        {
            throw new NotSupportedException();
        }

        void IHitTester.Add(_Rect a, int b, int c, double d, double e)
        {
            // Each hit area is tagged with its series and point index, so a hit test can report
            // which data point it belongs to.
            chartRenderer.HitTester.Add(new RectArea(a)
            {
                Tag = new DataPoint(b, c, d, e)
            }, b);
        }

        internal override HeaderFooterLayout CreateRenderer()
        {
            // The same renderer draws the header, footer and the chart itself.
            return chartRenderer;
        }

        /// <summary>
        /// Gets the options of IAnimationChart Load animation.
        /// It is container of animation options before refresh. 
        /// </summary>
        /// <remarks>
        /// Check <see cref="AnimationLoadOptions"/> for more details.
        /// </remarks>
        public AnimationLoadOptions AnimationLoad
        {
            get
            {
                return animator.LoadOptions;
            }
        }

        /// <summary>
        /// Gets the animation options for update animation
        /// It is container for animation options after refresh.         
        /// </summary>
        /// <remarks>
        /// See <see cref="AnimationOptions"/> for more details.
        /// </remarks>
        public AnimationOptions AnimationUpdate
        {
            get
            {
                return animator.UpdateOptions;
            }
        }

        /// <summary>
        /// Gets or sets the settings of the animation.
        /// </summary>
        /// <value>
        /// Mix of load and update animation settings.
        /// </value>
        /// <remarks>
        /// When set, it overrides all other animation settings.
        /// </remarks>
        public AnimationSettings AnimationSettings
        {
            get
            {
                return animator.Settings;
            }
            set
            {
                animator.Settings = value;
            }
        }

        /// <summary>
        /// Fires every time an item on the axis is transformed when animation happens.
        /// </summary>
        /// <remarks>
        /// You can change the transformed values in event handler.
        /// </remarks>
        /// <example>
        /// <para>
        /// </para>
        /// <code lang="VB">
        ///    Private Sub chart_AnimationTransform(sender As Object, e As AnimationTransformEventArgs) 
        ///       If (e.Series = Ser1) Then
        ///         e.V = e.V * 1.2
        ///         closingTransforms = closingTransforms + 1
        ///         Return
        ///       End If
        ///         If (e.Series = Ser2) Then
        ///           e.V = e.V / 2
        ///           closingTransforms = closingTransforms + 1
        ///           Return
        ///         End If
        ///       End Sub
        /// </code>
        /// <code lang="cs">
        ///    private void chart_AnimationTransform(object sender, AnimationTransformEventArgs e) {
        ///       if (e.Series == Ser1) {
        ///         e.V = e.V * 1.2;
        ///         closingTransforms++;
        ///         return;
        ///       }
        ///       if (e.Series == Ser2) {
        ///         e.V = e.V / 2.0;
        ///         closingTransforms++;
        ///         return;
        ///       }
        ///     }
        /// </code>
        ///  Check <see cref="C1.Chart.AnimationTransformEventArgs"/> for more details.
        /// </example>
        public event EventHandler<AnimationTransformEventArgs> AnimationTransform
        {
            // Handlers are held by the animator and are not synchronized.
            add { animator.Transforming += value; }
            remove { animator.Transforming -= value; }
        }

        bool IExtendedChart.IsStacked
        {
            // Reports the animation as in progress whenever MinProgress has not reached 1.
            get { return animator.MinProgress != 1; }
        }

        double IExtendedChart.Spacing
        {
            get { return animator.MinProgress; }
        }

        double[] IExtendedChart.TransformValues(double[] data, AxisType ax, ISeries s)
        {
            return animator.Animate(data, ax, s);
        }

        ISeries[] IExtendedChart.GetVisibleSeries()
        {
            return animator.GetSeries();
        }

        bool IExtendedChart.ContainsSeries(ISeries series)
        {
            return animator.IsVisible(series);
        }

        object IExtendedChart.DataSource
        {
            get { return ItemsSource; }
        }

        bool IExtendedChart.IsReversed
        {
            get { return animator.AnimatesAxes; }
        }

        void StartAnimation()
        {
            //Close the tooltip content to be ready for the upcoming animation
            if (ToolTip != null)
                ToolTip.IsOpen = false;

            // The timer is created once and reused; the handler is attached only at creation, so
            // repeated starts never stack Tick handlers.
            if (animationTimer == null)
            {
                animationTimer = new DispatcherTimer();
                animationTimer.Tick += new EventHandler(OnAnimationTick);
            }
            animator.Reset();
            Invalidate();
            // The interval is re-read on every start so a changed frame interval takes effect on
            // the next animation.
            animationTimer.Interval = TimeSpan.FromMilliseconds(AnimationOptions.FrameInterval);
            animationTimer.Start();
        }

        void RefreshAnimatedSeries()
        {
            animator.RefreshSeries();
        }

        /// <summary>
        /// Shows tooltip only if the animation is finished. Otherwise, closed it.
        /// </summary>
        protected override bool CanShowTooltip
        {
            get
            {
                // Tooltips are suppressed while any animation is in progress, since hit positions
                // move each frame.
                return base.CanShowTooltip && animator.MinProgress == 1;
            }
        }

        void OnAnimationTick(object sender, EventArgs e)
        {
            // Advance returns false once all animation has finished; the timer stops and the
            // animated series are refreshed before the final frame is drawn.
            if (!animator.Advance())
            {
                animationTimer.Stop();
                RefreshAnimatedSeries();
            }
            // Redraws directly instead of calling Invalidate, which would restart the animation
            // when progress reaches 1.
            InvalidateCanvas();
        }

        /// <summary>
        /// Redraws without touching the animator, for use while an animation is in progress.
        /// </summary>
        void InvalidateCanvas()
        {
            if (canvas != null)
            {
                canvas.hz = true;
                canvas.InvalidateArrange();
            }
        }

        void OnSeriesCollectionChanged(object a, NotifyCollectionChangedEventArgs b)
        {
            int cnt = Series.Count;
            for (int i = 0; i < cnt; i++)
            {
                ((ISeries)Series[i]).Chart = this;
            }
            // Drops the snapshot exposed through IChart.Series so the next read sees the current
            // collection.
            seriesCache = null;
            Invalidate();
        }

        private void OnPlotAreasCollectionChanged(object p1, NotifyCollectionChangedEventArgs p2)
        {
            Invalidate();
        }
    }
}

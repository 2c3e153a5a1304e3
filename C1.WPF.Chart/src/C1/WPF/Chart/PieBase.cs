/*
 * Draws one or more pies from the items in ItemsSource. Binding holds either one value path or a
 * comma-separated list of paths. Bind turns each path into a double[] group in _valuesList, the
 * first group also becomes _values, and slice names are read through BindingName for the first
 * group only. Invalidate is the central refresh step: it rebinds when _dataChanged is set and
 * marks the PieCanvas dirty, or, once a finished animation meets changed data, starts a
 * DispatcherTimer-driven update animation instead. A ChartRenderer2 created in the constructor
 * draws and hit-tests the pie, calling back through the IPieChart, IPieChartExtended and
 * IPieDataSource members for values, labels, animation progress and the slice and label rendering
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using C1.Chart;
using C1.WPF.DX;
using System.Windows.Threading;

namespace C1.WPF.Chart
{
    /// <summary>
    /// FlexPie chart.
    /// </summary>
    [TemplatePart(Name = C1FlexPie.CanvasPartName, Type = typeof(PieCanvas))]
    [System.ComponentModel.LicenseProvider()]
    public class C1FlexPie : FlexChartBase, IPieChart, IPieChartExtended, IPieDataSource
    {
        #region Ctor
        /// <summary>
        /// Assigned in OnApplyTemplate. While it is null, Invalidate does nothing, so nothing is
        /// drawn or bound before the template is applied.
        /// </summary>
        private PieCanvas _renderCanvas;
        /// <summary>
        /// OnApplyTemplate throws when the template has no PieCanvas under this part name.
        /// </summary>
        internal const string CanvasPartName = "canvas";
        /// <summary>
        /// Created once in the constructor. The same instance is handed to the canvas and returned
        /// from CreateRenderer, so layout, drawing and hit testing all work on one renderer.
        /// </summary>
        private ChartRenderer2 _rd;
        private PieDataLabel _dataLabel;
        /// <summary>
        /// Watches ItemsSource for changes. It is created on the first source change and re-pointed
        /// at each later source.
        /// </summary>
        private DataSourceWatcher _wrId;
        /// <summary>
        /// Created lazily by StartUpdateAnimation. Whether it is enabled tells Invalidate if an
        /// update animation is already running.
        /// </summary>
        private DispatcherTimer _updateAnimationTimer;
        private PieAnimator _animation;
        /// <summary>
        /// Number of value groups built by the last Bind. It is exposed as
        /// IPieDataSource.PointCount and used to split tooltip templates.
        /// </summary>
        private int _numOfGroup;
        /// <summary>
        /// One values array per group, in Binding order. An entry is null when CreateValues had no
        /// enumerable source or an empty path.
        /// </summary>
        private List<double[]> _valuesList = new List<double[]>();
        /// <summary>
        /// Binding path of each group, filled only in the comma-separated mode. GetLabel uses these
        /// as group labels when Titles is null.
        /// </summary>
        private List<string> _namesList = new List<string>();

        static C1FlexPie()
        {
            // Redirects the default style key to this type, so the theme style that supplies the
            // "canvas" part is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1FlexPie), new FrameworkPropertyMetadata(typeof(C1FlexPie)));
        }


        /// <summary>
        /// Create a new FlexPie instance.
        /// </summary>
        public C1FlexPie()
        {
            // The renderer is created before the data label and animator. The call goes through an
            // overridable factory, so an override runs before any derived-class constructor body.
            _rd = CreateChartRenderer();
            _dataLabel = new PieDataLabel();
            // The label keeps a back-reference to this pie; the DataLabel setter re-establishes it
            // for replacement labels.
            _dataLabel.Pie = this;
            _animation = new PieAnimator(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the name of property to use as a slice name of the pie.
        /// </summary>
        public string BindingName
        {
            get { return (string)GetValue(BindingNameProperty); }
            set { SetValue(BindingNameProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="BindingName"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BindingNameProperty =
            DependencyProperty.Register("BindingName",
                typeof(string),
                typeof(C1FlexPie),
                new PropertyMetadata("", DataPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating whether to reverse pie slice order.
        /// </summary>
        public bool Reversed
        {
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="Reversed"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty =
            DependencyProperty.Register("Reversed",
                typeof(bool),
                typeof(C1FlexPie),
                new PropertyMetadata(false, PropertyChanged));

        /// <summary>
        /// Gets or sets the distance from slices to the center of the <see cref="C1FlexPie"/>.
        /// </summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="Offset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset",
                typeof(double),
                typeof(C1FlexPie),
                new PropertyMetadata(0.0, PropertyChanged));

        /// <summary>
        /// Gets or sets the distance from the inner border of the <see cref="C1FlexPie"/> to the text labels.
        /// </summary>
        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="InnerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InnerRadiusProperty =
            DependencyProperty.Register("InnerRadius",
                typeof(double),
                typeof(C1FlexPie),
                new PropertyMetadata(0.0, PropertyChanged));

        /// <summary>
        /// Gets or sets the starting angle of the pie's first slice.
        /// </summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="StartAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle",
                typeof(double),
                typeof(C1FlexPie),
                new PropertyMetadata(0.0, PropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the offset percentage of the selected slice.
        /// </summary>
        /// <remarks>
        /// The selected slice won't be offset if the <see cref="SelectionMode"/> property is None.
        /// </remarks>
        public double SelectedItemOffset
        {
            get { return (double)GetValue(SelectedItemOffsetProperty); }
            set { SetValue(SelectedItemOffsetProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="SelectedItemOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemOffsetProperty =
            DependencyProperty.Register("SelectedItemOffset",
                typeof(double),
                typeof(C1FlexPie),
                new PropertyMetadata(0.0, PropertyChanged));

        /// <summary>
        /// Gets or sets a value that indicates the position of the selected slice.
        /// </summary>
        public C1.Chart.Position SelectedItemPosition
        {
            get { return (C1.Chart.Position)GetValue(SelectedItemPositionProperty); }
            set { SetValue(SelectedItemPositionProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="SelectedItemPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemPositionProperty =
            DependencyProperty.Register("SelectedItemPosition",
                typeof(C1.Chart.Position),
                typeof(C1FlexPie),
                new PropertyMetadata(C1.Chart.Position.Auto, PropertyChanged));

        public PieDataLabel DataLabel
        {
            get
            {
                return _dataLabel;
            }
            set
            {
                // Assigning the same instance again does nothing. A new label is attached to this
                // pie and triggers a redraw, and null is accepted without attaching anything.
                if (_dataLabel != value)
                {
                    _dataLabel = value;
                    if (_dataLabel != null)
                    {
                        _dataLabel.Pie = this;
                    }
                    Invalidate();
                }
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Get information about the <see cref="C1FlexPie"/> object at the specified point.
        /// </summary>
        /// <param name="pt">The point to check, in device-independent units (1/96th inch per unit).</param>
        /// <returns>A <see cref="HitTestInfo"/> containing information about where the tested point is.</returns>
        public override HitTestInfo HitTest(Point pt)
        {
            // Converts the WPF point to the chart's own point type and lets the renderer decide
            // which slice, if any, lies under it.
            return _rd.HitTest(new C1.Chart._Point(pt.X, pt.Y));
        }
        #endregion

        #region Private methods
        private void HitTestSelection(Point a)
        {
            HitTestInfo hti = HitTest(a);
            // Only the Point selection mode reacts. A hit on a slice (PointIndex >= 0) closer than
            // 2 units selects it, and anything else clears the selection to -1. In other modes
            // SelectedIndex is left unchanged.
            if(SelectionMode == ChartSelectionMode.Point)
            {
                if (hti.PointIndex >= 0 && hti.Distance < 2.0)
                {
                    SelectedIndex = hti.PointIndex;
                }
                else
                {
                    SelectedIndex = -1;
                }
            }
        }
        #endregion

        #region IPieChart Members

        IPieDataLabel IPieChart.DataLabel
        {
            get
            {
                return _dataLabel;
            }
        }

        #endregion

        #region Override
        internal override Canvas RenderCanvas
        {
            get
            {
                return _renderCanvas;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The canvas receives this pie and the shared renderer before the first Invalidate, so
            // its first draw already has both. A missing part is treated as fatal.
            _renderCanvas = GetTemplateChild(CanvasPartName) as PieCanvas;
            if (_renderCanvas != null)
            {
                _renderCanvas.Pie = this;
                _renderCanvas.Renderer = _rd;
                Invalidate();
            }
            else
            {
                throw new Exception("Can't find render canvas");
            }
        }

        public override void Invalidate()
        {
            // Skipped while the base class's _updating counter is nonzero or before the template
            // is applied. A pending data change stays flagged in _dataChanged until a later call
            // gets through.
            if (this._updating == 0 && this._renderCanvas != null)
            {
                // An update animation starts only when an animation is configured, the previous
                // one has reached progress 1.0, data has changed, no update timer is running and
                // the control is not in design mode. StartUpdateAnimation calls Invalidate itself,
                // so this call returns right away.
                if (_animation.HasAnimation && _animation.OverallProgress == 1.0 && _dataChanged)
                {
                    if (_updateAnimationTimer == null || !_updateAnimationTimer.IsEnabled)
                    {
                        if (!IsDesignMode)
                        {
                            StartUpdateAnimation();
                            return;
                        }
                    }
                }
                // Rebinds only after a data change, then clears the flag so later redraws, such as
                // animation frames, reuse the arrays already built.
                if(_dataChanged)
                {
                    Bind();
                    _dataChanged = false;
                }
                // Flags the canvas for redrawing and requests a new arrange pass; the drawing
                // itself is left to the canvas.
                _renderCanvas.IsDirty = true;
                _renderCanvas.InvalidateArrange();
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// Values of the first group, returned by IPieChart.GetValues. Bind resets it, and
        /// CreateValues also clears it when there is nothing to bind.
        /// </summary>
        private double[] _values = null;
        /// <summary>
        /// Slice names read through BindingName. CreateValues sets or clears it as a side effect.
        /// </summary>
        private string[] _names = null;
        private string[] _titles;

        protected override void OnItemsSourceChanged(object oldValue)
        {
            // The existing watcher is reused: it is disposed and given the new source, and keeps
            // the handler that was subscribed when it was created.
            if (_wrId != null)
            {
                _wrId.Dispose();
                _wrId.DataSource = ItemsSource;
            }
            else
            {
                // First source assignment: creates the watcher and subscribes, so later changes
                // inside the source mark the data as changed.
                _wrId = new DataSourceWatcher(ItemsSource);
                _wrId.PropertyChanged += new EventHandler(OnItemsSourceChanged);
            }
            base.OnItemsSourceChanged(oldValue);
        }

        private void OnItemsSourceChanged(object sender, EventArgs e)
        {
            // Every change the watcher reports flags a rebind. The next Invalidate then performs
            // it or starts an update animation.
            _dataChanged = true;
            Invalidate();
        }

        /// <summary>
        /// Gets or sets the titles of the pie groups.
        /// </summary>
        public string[] Titles
        {
            get
            {
                return _titles;
            }
            set
            {
                // Compares references. A new array with the same contents still redraws, while
                // changing elements of the current array does not.
                if (_titles != value)
                {
                    _titles = value;
                    Invalidate();
                }
            }
        }

        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Legend entries take priority: a click on one selects that index and skips the slice
            // hit test.
            if (SelectionMode == ChartSelectionMode.Point)
            {
                Point pt = e.GetPosition(this);
                int idx = legend.HitTest(pt.X, pt.Y);
                if (idx > -1)
                {
                    SelectedIndex = idx;
                    return;
                }
                HitTestSelection(pt);
            }
        }

        protected virtual void Bind()
        {
            // Clears all previous results before rebuilding. For example, Binding "Sales,Cost,"
            // splits into "Sales", "Cost" and "". The empty part is skipped, so there are two
            // groups, _namesList is {"Sales","Cost"}, and only the Sales group reads names through
            // BindingName.
            _names = null;
            _values = null;
            _valuesList.Clear();
            _namesList.Clear();
            _numOfGroup = 0;
            string bindValue = this.Binding;
            if (bindValue != null && bindValue.IndexOf(',') >= 0)
            {
                string[] bindValues = bindValue.Split(',');
                for (int i = 0; i < bindValues.Length; i++)
                {
                    if (!string.IsNullOrEmpty(bindValues[i]))
                    {
                        _numOfGroup++;
                        _valuesList.Add(CreateValues(bindValues[i], _valuesList.Count == 0 ? BindingName : null));
                        _namesList.Add(bindValues[i]);
                    }
                }
                // _values takes the first group only when that group is not null.
                if (_valuesList.Count > 0 && _valuesList[0] != null)
                {
                    _values = _valuesList[0];
                }
            }
            else
            {
                // With no comma, the whole Binding is one group, even when it is null or empty, so
                // _numOfGroup is 1 and the single entry can be null.
                _values = CreateValues(bindValue, BindingName);
                _valuesList.Add(_values);
                _numOfGroup = 1;
            }
        }

        private double[] CreateValues(string binding, string name)
        {
            double[] values = null;
            IEnumerable list = ItemsSource as IEnumerable;
            if (list != null && !string.IsNullOrEmpty(binding))
            {
                List<double> vs = new List<double>();
                List<string> ns = null;
                foreach (var dataObj in list)
                {
                    if (dataObj != null)
                    {
                        double val = DataUtils.ToDouble((DataUtils.GetValue(dataObj, binding)));
                        vs.Add(val);
                        if (!string.IsNullOrEmpty(name))
                        {
                            if (ns == null)
                                ns = new List<string>();
                            var item = DataUtils.GetValue(dataObj, name);
                            ns.Add(item != null ? item.ToString() : "");
                        }
                    }
                }
                values = vs.ToArray();
                if (ns != null)
                {
                    // Sets the shared _names field directly, so it is overwritten only by a call
                    // that collected names.
                    _names = ns.ToArray();
                }
            }
            else
            {
                // With no enumerable source or an empty path, the shared fields are cleared too,
                // and the method returns null.
                _names = null;
                _values = null;
            }
            return values;
        }

        double[] IPieChart.GetValues()
        {
            return _values;
        }

        string[] IPieChart.GetNames()
        {
            return _names;
        }

        string[] IPieChart.GetLegendLabels()
        {
            // When LegendItemFormat handlers are attached, each name is passed to them together
            // with the data item at the same index, and whatever Text the handlers leave becomes
            // the label. Otherwise the raw names are returned, which may be null.
            if (HasLegendItemFormatHandlers && _names != null)
            {
                string[] mappedNames = new string[_names.Length];
                for (int i = 0; i < _names.Length; i++)
                {
                    LegendItemFormatEventArgs e = new LegendItemFormatEventArgs(((IPieChart)this).GetItem(i));
                    e.Text = _names[i];
                    RaiseLegendItemFormat(e);
                    mappedNames[i] = e.Text;
                }
                return mappedNames;
            }
            return _names;
        }

        object IPieChart.GetItem(int i)
        {
            object dataObj = null;
            // An IList is indexed directly after a bounds check. Any other enumerable is walked
            // until the i-th item. For example, i = 2 over a two-item sequence ends the loop and
            // returns null, as does a missing source.
            IList dataObjs = ItemsSource as IList;
            if (dataObjs != null)
            {
                if (i >= 0 && i < dataObjs.Count)
                {
                    dataObj = dataObjs[i];
                }
            }
            else
            {
                IEnumerable dataObjs1 = ItemsSource as IEnumerable;
                if (dataObjs1 != null)
                {
                    int j = 0;
                    foreach (var dataObj1 in dataObjs1)
                    {
                        if (j == i)
                        {
                            dataObj = dataObj1;
                            break;
                        }
                        j++;
                    }
                }
            }
            return dataObj;
        }

        double IPieChart.GetSum()
        {
            // Delegates the total to the renderer's GetOriginalSum, passing null.
            return _rd.GetOriginalSum(null);
        }

        internal virtual ChartRenderer2 CreateChartRenderer()
        {
            // Called from the constructor, so an override cannot rely on fields that a derived
            // constructor sets.
            return new ChartRenderer2(this);
        }

        #endregion

        #region Event
        private EventHandler<RenderSliceEventArgs> _sliceRendering;
        private EventHandler<RenderSliceEventArgs> _sliceRendered;
    
        /// <summary>
        /// Event fires when a slice of the pie is about to render.
        /// </summary>
        /// <remarks>Handling the event allows to customize or cancel the rendering of the slice.</remarks>
        public event EventHandler<RenderSliceEventArgs> SliceRendering
        {
            add
            {
                // Lock-free accessor: it combines the handler into a snapshot and swaps it in with
                // CompareExchange, retrying when another thread changed the field in between, so
                // concurrent add and remove do not lose handlers. The other three events below use
                // the same loop.
                EventHandler<RenderSliceEventArgs> handler = _sliceRendering;
                EventHandler<RenderSliceEventArgs> prev;
                do
                {
                    prev = handler;
                    EventHandler<RenderSliceEventArgs> newEvent = (EventHandler<RenderSliceEventArgs>)Delegate.Combine(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _sliceRendering, newEvent, prev);
                }
                while (handler != prev);
            }
            remove
            {
                EventHandler<RenderSliceEventArgs> handler = _sliceRendering;
                EventHandler<RenderSliceEventArgs> prev;
                do
                {
                    prev = handler;
                    EventHandler<RenderSliceEventArgs> newEvent = (EventHandler<RenderSliceEventArgs>)Delegate.Remove(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _sliceRendering, newEvent, prev);
                }
                while (handler != prev);
            }
        }

        /// <summary>
        /// Event fires when a slice of the pie has been rendered.
        /// </summary>
        /// <remarks>Handling the event allows to draw additional elements over the slice.</remarks>
        public event EventHandler<RenderSliceEventArgs> SliceRendered
        {
            add
            {
                EventHandler<RenderSliceEventArgs> handler = _sliceRendered;
                EventHandler<RenderSliceEventArgs> prev;
                do
                {
                    prev = handler;
                    EventHandler<RenderSliceEventArgs> newEvent = (EventHandler<RenderSliceEventArgs>)Delegate.Combine(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _sliceRendered, newEvent, prev);
                }
                while (handler != prev);
            }
            remove
            {
                EventHandler<RenderSliceEventArgs> handler = _sliceRendered;
                EventHandler<RenderSliceEventArgs> prev;
                do
                {
                    prev = handler;
                    EventHandler<RenderSliceEventArgs> newEvent = (EventHandler<RenderSliceEventArgs>)Delegate.Remove(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _sliceRendered, newEvent, prev);
                }
                while (handler != prev);
            }
        }

        bool IPieChart.OnSliceRendering(IRenderEngine engine, double centerX, double centerY, int index, double radius, double innerRadius, double angle, double sweep)
        {
            // Returns whether the slice should be drawn. With no handlers it is always drawn, and
            // a handler that sets Cancel suppresses it.
            if (_sliceRendering != null)
            {
                RenderSliceEventArgs e = new RenderSliceEventArgs(engine, centerX, centerY, index, radius, innerRadius, angle, sweep);
                _sliceRendering.Invoke(this, e);
                return !e.Cancel;
            }
            return true;
        }

        private EventHandler<RenderPieDataLabelEventArgs> _labelRendering;
        private EventHandler<RenderPieDataLabelEventArgs> _labelRendered;

        /// <summary>
        /// Event fires when the data label is about to render.
        /// </summary>
        /// <remarks>Handling the event allows alter label value before rendering or cancel rendering.</remarks>
        public event EventHandler<RenderPieDataLabelEventArgs> LabelRendering
        {
            add
            {
                EventHandler<RenderPieDataLabelEventArgs> handler = _labelRendering;
                EventHandler<RenderPieDataLabelEventArgs> prev;
                do
                {
                    prev = handler;
                    EventHandler<RenderPieDataLabelEventArgs> newEvent = (EventHandler<RenderPieDataLabelEventArgs>)Delegate.Combine(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _labelRendering, newEvent, prev);
                }
                while (handler != prev);
            }
            remove
            {
                EventHandler<RenderPieDataLabelEventArgs> handler = _labelRendering;
                EventHandler<RenderPieDataLabelEventArgs> prev;
                do
                {
                    prev = handler;
                    EventHandler<RenderPieDataLabelEventArgs> newEvent = (EventHandler<RenderPieDataLabelEventArgs>)Delegate.Remove(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _labelRendering, newEvent, prev);
                }
                while (handler != prev);
            }
        }

        /// <summary>
        /// Event fires when the data label has been rendered.
        /// </summary>
        /// <remarks>Handling the event allows alter rendering visual elements or create a new ones.</remarks>
        public event EventHandler<RenderPieDataLabelEventArgs> LabelRendered
        {
            add
            {
                EventHandler<RenderPieDataLabelEventArgs> handler = _labelRendered;
                EventHandler<RenderPieDataLabelEventArgs> prev;
                do
                {
                    prev = handler;
                    EventHandler<RenderPieDataLabelEventArgs> newEvent = (EventHandler<RenderPieDataLabelEventArgs>)Delegate.Combine(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _labelRendered, newEvent, prev);
                }
                while (handler != prev);
            }
            remove
            {
                EventHandler<RenderPieDataLabelEventArgs> handler = _labelRendered;
                EventHandler<RenderPieDataLabelEventArgs> prev;
                do
                {
                    prev = handler;
                    EventHandler<RenderPieDataLabelEventArgs> newEvent = (EventHandler<RenderPieDataLabelEventArgs>)Delegate.Remove(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _labelRendered, newEvent, prev);
                }
                while (handler != prev);
            }
        }

        bool IPieChart.OnLabelRendering(IRenderEngine engine, ref string text, double sliceX, double sliceY, int index, double centerX, double centerY, double radius, double innerRadius)
        {
            if (_labelRendering != null)
            {
                // Handlers may rewrite the label through e.Text, which is copied back into the ref
                // parameter. The geometry arguments are narrowed to float.
                RenderPieDataLabelEventArgs e = new RenderPieDataLabelEventArgs(engine, text, (float)sliceX, (float)sliceY, index, (float)centerX, (float)centerY, (float)radius, (float)innerRadius);
                _labelRendering.Invoke(this, e);                
                // The text is copied back even when the label is cancelled; the caller decides
                // what to do with it.
                text = e.Text;
                return !e.Cancel;
            }
            return true;
        }

        void IPieChart.OnLabelRendered(IRenderEngine engine, string label, double sliceX, double sliceY, int index, double centerX, double centerY, double radius, double innerRadius)
        {
            if (_labelRendered != null)
            {
                // The rendered event carries the final label text and has no cancel path, because
                // drawing has already happened.
                _labelRendered.Invoke(this, new RenderPieDataLabelEventArgs(engine, label, (float)sliceX, (float)sliceY, index, (float)centerX, (float)centerY, (float)radius, (float)innerRadius));
            }
        }

        void IPieChart.OnSliceRendered(IRenderEngine engine, double centerX, double centerY, int index, double radius, double innerRadius, double angle, double sweep)
        {
            if (_sliceRendered != null)
            {
                _sliceRendered.Invoke(this, new RenderSliceEventArgs(engine, centerX, centerY, index, radius, innerRadius, angle, sweep));
            }
        }
        #endregion

        #region Renderer

        internal override HeaderFooterLayout CreateRenderer()
        {
            // Returns the same renderer the constructor created, so header and footer layout and
            // the pie share one object.
            return _rd;
        }

        #endregion

        #region After Render String Modifier
        /// <summary>
        /// Gets the content to display from the hit testing information.
        /// </summary>
        /// <param name="hti">Hit test information.</param>
        /// <param name="template">Template of string that will be displayed in tooltip.</param>
        /// <returns>The content string.</returns>
        protected override string GetContent(HitTestInfo hti, string template)
        {
            // With several groups, a comma-separated template with exactly one part per group is
            // narrowed to the part for the hit's group. For example, with two groups the template
            // "A {y},B {y}" gives "B {y}" for GroupIndex 1. When the count differs, the whole
            // template is used.
            if (_numOfGroup > 1 && !string.IsNullOrEmpty(template))
            {
                string[] templates = template.Split(',');
                if (templates.Length == _numOfGroup)
                {
                    template = templates[hti.GroupIndex];
                }
            }
            return base.GetContent(hti, template);
        }
        #endregion

        #region Animation
        /// <summary>
        /// Gets the options of the load animation.
        /// </summary>
        public PieAnimationOptions AnimationLoad
        {
            get
            {
                return _animation.Options;
            }
        }

        /// <summary>
        /// Gets the options of the update animation.
        /// </summary>
        public AnimationOptions AnimationUpdate
        {
            get
            {
                return _animation.UpdateOptions;
            }
        }

        /// <summary>
        /// Gets or sets the animation settings.
        /// </summary>
        public AnimationSettings AnimationSettings
        {
            get
            {
                return _animation.Settings;
            }
            set
            {
                _animation.Settings = value;
            }
        }

        bool IPieChartExtended.IsAnimating
        {
            get
            {
                // Any progress other than exactly 1.0 counts as animating.
                return !(_animation.OverallProgress == 1.0);
            }
        }

        double IPieChartExtended.AnimationProgress
        {
            get
            {
                return _animation.OverallProgress;
            }
        }

        object IPieChartExtended.DataSource
        {
            get
            {
                return ItemsSource;
            }
        }

        void IPieChartExtended.Prepare(RenderContext context)
        {
            // Lets the animator apply the load animation for the current render context.
            _animation.ApplyLoadAnimation(context);
        }

        double[] IPieChartExtended.ApplyValues(double[] values)
        {
            // During an animation the renderer draws the interpolated values returned here instead
            // of the bound ones.
            return _animation.InterpolateValues(values);
        }

        private void StartUpdateAnimation()
        {
            // Tooltips are closed because CanShowTooltip stays false until the animation finishes.
            if (ToolTip != null)
            {
                ToolTip.IsOpen = false;
            }
            // The timer is created once, wired to OnUpdateAnimationTick, and reused for later
            // updates.
            if (_updateAnimationTimer == null)
            {
                _updateAnimationTimer = new DispatcherTimer();
                _updateAnimationTimer.Tick += new EventHandler(OnUpdateAnimationTick);
            }
            // Resets the animator and draws the first frame before starting the timer, which then
            // ticks every AnimationOptions.FrameInterval milliseconds.
            _animation.Reset();
            Invalidate();
            _updateAnimationTimer.Interval = TimeSpan.FromMilliseconds(AnimationOptions.FrameInterval);
            _updateAnimationTimer.Start();
        }

        private void LoadAnimatedValues()
        {
            _animation.LoadValues();
        }

        private void OnUpdateAnimationTick(object sender, EventArgs e)
        {
            // Advances one frame per tick. When Advance returns false the timer stops and the
            // final values are loaded, and the pie is redrawn on every tick, including the last
            // one.
            if (!_animation.Advance())
            {
                _updateAnimationTimer.Stop();
                LoadAnimatedValues();
            }
            Invalidate();
        }

        protected override bool CanShowTooltip
        {
            get
            {
                // Suppresses tooltips until the running animation reaches progress 1.0.
                return base.CanShowTooltip && _animation.OverallProgress == 1.0;
            }
        }
        #endregion

        #region IPieDataSource Members
        double[] IPieDataSource.GetValues(int index)
        {
            // An index past the group count returns null. A negative index reaches the List
            // indexer, which throws.
            if (index >= _valuesList.Count)
            {
                return null;
            }
            return _valuesList[index];
        }

        int IPieDataSource.PointCount
        {
            get
            {
                // Counts groups, that is separate pies, not slices.
                return _numOfGroup;
            }
        }

        string IPieDataSource.GetLabel(int index)
        {
            // When Titles is set it replaces the binding paths entirely. An index beyond Titles
            // returns null rather than falling back to _namesList.
            if (Titles != null)
            {
                if (index >= Titles.Length)
                {
                    return null;
                }
                return Titles[index];
            }
            if (index >= _namesList.Count)
            {
                return null;
            }
            return _namesList[index];
        }
        #endregion
    }
    /// <summary>
    /// Provides data for the <see cref="C1FlexPie.SliceRendering"/> and <see cref="C1FlexPie.SliceRendered"/> events.
    /// </summary>
    public class RenderSliceEventArgs : BaseRenderEventArgs
    {
        /// <summary>
        /// Get the index of the <see cref="C1FlexPie"/>'s slice which is rendering/rendered.
        /// </summary>
        public int Index
        {
            get;
            private set;
        }
        /// <summary>
        /// Get the x coordinate of the center of the <see cref="C1FlexPie"/>.
        /// </summary>
        public double CenterX
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the y coordinate of the center of the <see cref="C1FlexPie"/>.
        /// </summary>
        public double CenterY
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the radius of the <see cref="C1FlexPie"/>.
        /// </summary>
        public double Radius
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the inner radius of the <see cref="C1FlexPie"/>.
        /// </summary>
        public double InnerRadius
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the start angle of the rendering/rendered slice.
        /// </summary>
        public double Angle
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the sweep angle of the rendering/rendered slice.
        /// </summary>
        public double Sweep
        {
            get;
            private set;
        }

        /// <summary>
        /// All geometry is fixed here. The private setters keep the values read-only for event
        /// handlers.
        /// </summary>
        internal RenderSliceEventArgs(IRenderEngine engine, double centerX, double centerY, int index, double radius, double innerRadius, double angle, double sweep) : base(engine)
        {
            Index = index;
            CenterX = centerX;
            CenterY = centerY;
            Radius = radius;
            InnerRadius = innerRadius;
            Angle = angle;
            Sweep = sweep;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1FlexPie.LabelRendering"/> and <see cref="C1FlexPie.LabelRendered"/> events.
    /// </summary>
    public class RenderPieDataLabelEventArgs : RenderSliceEventArgs
    {
        /// <summary>
        /// Get or set the text of the label which is rendering/rendered.
        /// </summary>
        public string Text
        {
            // The setter is public so LabelRendering handlers can replace the label;
            // OnLabelRendering reads the value back.
            get;
            set;
        }

        /// <summary>
        /// The pie center and radii fill the base members of those names, and the slice's two
        /// values fill Angle and Sweep.
        /// </summary>
        internal RenderPieDataLabelEventArgs(IRenderEngine engine, string text, float sliceX, float sliceY, int index, float centerX, float centerY, float radius, float innerRadius) : base(engine, centerX, centerY, index, radius, innerRadius, sliceX, sliceY)
        {
            Text = text;
        }
    }
}

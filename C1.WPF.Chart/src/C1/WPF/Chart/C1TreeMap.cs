namespace C1.WPF.Chart
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using C1.Chart;

    /// <summary>
    /// Represents a C1TreeMap control that displays hierarchial data in a tree view.
    /// </summary>
    [TemplatePart(Name = @"canvas", Type = typeof(RenderCanvas))]
    [LicenseProviderAttribute()]
    public class C1TreeMap : FlexChartBase, ITreeMap
    {
        /// <summary>
        /// Identifies the <see cref="BindingName"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BindingNameProperty = 
            DependencyProperty.Register("BindingName", typeof(string), typeof(C1TreeMap),
                new PropertyMetadata(string.Empty, FlexChartBase.DataPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="ChartType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChartTypeProperty =
            DependencyProperty.Register("ChartType", typeof(TreeMapType), typeof(C1TreeMap),
                new PropertyMetadata(TreeMapType.Squarified, FlexChartBase.PropertyChanged));
        /// <summary>
        /// Identifies the <see cref="ChildItemsPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildItemsPathProperty =
            DependencyProperty.Register("ChildItemsPath", typeof(string), typeof(C1TreeMap),
                new PropertyMetadata(null, FlexChartBase.DataPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="MaxDepth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDepthProperty = 
            DependencyProperty.Register("MaxDepth", typeof(int), typeof(C1TreeMap), 
                new PropertyMetadata(0, MaxDepthPropertyChanged));
        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(C1TreeMap), 
                new PropertyMetadata(null, FlexChartBase.OnSelectionChanged));

        /// <summary>
        /// Must match the part name in TemplatePart and in the control template, or OnApplyTemplate
        /// throws.
        /// </summary>
        internal const string CanvasPartName = "canvas";
        private RenderCanvasBase _canvas;
        private TreeMapRenderer _treemap;
        private DataLabel _dataLabel;        
        private DataSourceWatcher _view;

        static C1TreeMap()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1TreeMap),
                 new FrameworkPropertyMetadata(typeof(C1TreeMap)));
        }

        /// <summary>
        /// Creates a new instance of the <see cref="C1TreeMap"/> class.
        /// </summary>
        public C1TreeMap()
        {
            // Made in the constructor rather than lazily, because HitTest, CreateRenderer and the
            // template code all use it without a null check.
            _treemap = new TreeMapRenderer(this);
            _dataLabel = new DataLabel();
            // The default label gets a back-reference to this chart, and so does any label set
            // later through DataLabel.
            _dataLabel._chart = this;
        }

        /// <summary>
        /// Gets or sets the name of the field in a data source that contains an Y value for each data point.
        /// </summary>
        public string BindingName
        {
            get { return (string)GetValue(BindingNameProperty); }
            set { SetValue(BindingNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the C1TreeMap instance is a normal map or a squarified tree map.
        /// </summary>
        public TreeMapType ChartType
        {
            get { return (TreeMapType)GetValue(ChartTypeProperty); }
            set { SetValue(ChartTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the field name that contains child items for a hierarchical data source.
        /// </summary>
        public string ChildItemsPath
        {
            get { return (string)GetValue(ChildItemsPathProperty); }
            set { SetValue(ChildItemsPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the max depth of the hierarchical data source 
        /// that displayed on the chart.
        /// </summary>
        public int MaxDepth
        {
            get { return (int)GetValue(MaxDepthProperty); }
            set { SetValue(MaxDepthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        public object SelectedItem
        {
            get { return (object)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        ///  Gets or sets a <see cref="DataLabel"/> object that specifies
        /// how to display point labels.
        /// </summary>
        public DataLabel DataLabel
        {
            get
            {
                return _dataLabel;
            }
            set
            {
                if (_dataLabel != value)
                {
                    _dataLabel = value;
                    // A null label is allowed; only a label that is not null gets the
                    // back-reference.
                    if (_dataLabel != null)
                    {
                        _dataLabel._chart = this;
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Firstly occurs before the node is rendered and allows you to modify its appearance.
        /// </summary>
        public event EventHandler<RenderNodeEventArgs> NodeRendering;

        /// <summary>
        /// Firstly occurs after the node is rendered.
        /// </summary>
        public event EventHandler<RenderNodeEventArgs> NodeRendered;

        /// <summary>
        /// Gets information about the chart element at the specified point.
        /// </summary>
        /// <param name="pt">Mouse coordinates.</param>
        /// <returns>An HitTestInfo holding the test results.</returns>
        public override HitTestInfo HitTest(Point pt)
        {
            return _treemap.HitTest(new _Point(pt.X, pt.Y));
        }

        IDataLabel ITreeMap.DataLabel
        {
            get
            {
                return _dataLabel;
            }
        }

        IEnumerable ITreeMap.Items
        {
            get
            {
                return this.ItemsSource as IEnumerable;
            }
        }

        bool ITreeMap.OnLabelRendering(IRenderEngine engine, ref string content, object item, _Point position)
        {
            // Always returns true, which lets every label render unchanged.
            return true;
        }

        void ITreeMap.OnLabelRendered(IRenderEngine engine, string content, object item,  _Point position)
        {
        }

        string[] ITreeMap.GetLegendLabels()
        {
            // Builds the labels through the format event only when handlers are attached, so the
            // common case does not allocate event arguments per item. The returned array has one
            // entry per TreeMapItem, in the same order.
            if (HasLegendItemFormatHandlers)
            {
                List<TreeMapItem> items = _treemap.TreeMapItems;
                string[] ret = new string[items.Count];
                for(int i = 0; i < items.Count; i++)
                {
                    LegendItemFormatEventArgs args = new LegendItemFormatEventArgs(items[i].Index);
                    args.Text = items[i].Label;
                    RaiseLegendItemFormat(args);
                    ret[i] = args.Text;
                }
                return ret;
            }
            else
            {
                return _treemap.GetLegendLabels();
            }
        }

        internal override Canvas RenderCanvas
        {
            get
            {
                return _canvas as Canvas;
            }
        }

        /// <summary>
        /// Called when the control template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _canvas = GetTemplateChild(C1TreeMap.CanvasPartName) as RenderCanvasBase;
            if (_canvas != null)
            {
                // The canvas draws through the renderer, so it has to be linked before the first
                // Invalidate or nothing is drawn.
                _canvas._engine = _treemap;
                Invalidate();
            }
            else
            {
                // The control cannot draw without this template part, so a template that lacks it
                // fails here and not later at render time.
                throw new Exception("Can't find render canvas");
            }
        }

        /// <summary>
        /// Invalidate the chart.
        /// </summary>
        public override void Invalidate()
        {
            // Does nothing while an update batch is open or before the template is applied;
            // OnApplyTemplate calls Invalidate again once the canvas exists.
            if (_updating != 0 || _canvas == null) return;

            if (_dataChanged)
            {
                _dataChanged = false;
            }

            // Tells the canvas to rebuild its content on the next arrange pass, which
            // InvalidateArrange then schedules.
            _canvas._autoUpdate = true;
            _canvas.InvalidateArrange();
        }

        /// <summary>
        /// Called after the itemssource collection has been changed.
        /// </summary>
        /// <param name="oldValue">Old collection value</param>
        protected override void OnItemsSourceChanged(object oldValue)
        {
            // The single watcher is reused: its old subscription is disposed, then it is pointed
            // at the new source, so the CollectionChanged handler is attached only once.
            if (_view != null)
            {
                _view.Dispose();
                _view.Source = ItemsSource;
            }
            else
            {
                _view = new DataSourceWatcher(ItemsSource);
                _view.CollectionChanged += new EventHandler(OnViewCollectionChanged);
            }

            base.OnItemsSourceChanged(oldValue);
        }

        private void OnViewCollectionChanged(object sender, EventArgs e)
        {
            // Marks the data as changed so the next redraw picks up items that were added or
            // removed.
            _dataChanged = true;
            this.Invalidate();
        }

        /// <summary>
        /// Derived classes must implement to provide tooltip text.
        /// </summary>
        /// <param name="hti">Instance of the <see cref="HitTestInfo"/> class.</param>
        /// <param name="template">Template string.</param>
        /// <returns>Content of tooltip.</returns>
        protected override string GetContent(HitTestInfo hti, string template)
        {
            return _treemap.GetContent(hti, template);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Only point selection is handled here; drill-down is wired separately through
            // MaxDepth.
            if (SelectionMode == ChartSelectionMode.Point)
            {
                Point p = e.GetPosition(this);
                HitTestTreeMap(p);
            }
        }

        private void HitTestTreeMap(Point p)
        {
            HitTestInfo hti = this.HitTest(p);
            // A click on empty space, or further than 2 from any item, clears the selection.
            if (hti.Item != null && hti.Distance < 2d)
            {
                this.SelectedItem = hti.Item;
            }
            else
            {
                this.SelectedItem = null;
            }
        }

        protected static void MaxDepthPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            C1TreeMap c = obj as C1TreeMap;
            if (c != null)
            {
                // Convert.ToBoolean turns any MaxDepth other than 0, including a negative one,
                // into true, so every such depth turns click drill-down on and 0 turns it off. The
                // handler is removed first so it is never attached twice.
                if (Convert.ToBoolean(e.NewValue))
                {
                    c.MouseDown -= c.OnMouseDownTreeMap;
                    c.MouseDown += c.OnMouseDownTreeMap;
                }
                else
                {
                    c.MouseDown -= c.OnMouseDownTreeMap;
                }
            }
            // The base handler still runs, so the chart redraws for every depth change.
            PropertyChanged(obj, e);
        }

        private void OnMouseDownTreeMap(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                var hitTestInfo = HitTest(e.GetPosition(this));
                if (hitTestInfo.Distance < 2)
                {
                    // The search always starts from the top level, so an item deep in the tree can
                    // be drilled into from any current view.
                    var item = TreeItemHitTestHelper(TopLevelItems, hitTestInfo.Item);
                    if (item != null && item.Items.Any())
                    {
                        List<TreeItem> items = new List<TreeItem>();
                        // With MaxDepth below 2 the chart shows the children of the clicked node.
                        // Otherwise it shows the node itself as the single root, so its nested
                        // levels stay visible up to MaxDepth.
                        if (MaxDepth < 2 && item.Items != null && item.Items.Any())
                        {
                            items.AddRange(item.Items);
                        }
                        else
                        {
                            items.Add(item);
                        }
                        CurrentItems = items;
                    }
                }
            }

            else if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Null means the whole tree is on show, so there is no level above to go to.
                if (CurrentItems == null)
                {
                    return;
                }
                TreeItem firstItem = CurrentItems.FirstOrDefault();
                if (firstItem != null && firstItem.ParentItem != null)
                {
                    List<TreeItem> items = new List<TreeItem>();
                    if (MaxDepth < 2)
                    {
                        // When there is no grandparent the list is set to null, which the code
                        // uses to mean the full view.
                        if (firstItem.ParentItem.ParentItem != null && firstItem.ParentItem.ParentItem.Items.Any())
                        {
                            items.AddRange(firstItem.ParentItem.ParentItem.Items);
                        }
                        else
                        {
                            items = null;
                        }
                    }
                    else
                    {
                        // In nested mode the single root is replaced by its parent, so each right
                        // click moves up one level.
                        items.Add(firstItem.ParentItem);
                    }
                    CurrentItems = items;

                    return;
                }
                // The current items have no parent, so the view goes back to the whole tree.
                CurrentItems = null;
            }
        }

        /// <summary>
        /// Same search as in C1Sunburst: it checks the whole list at one level before going down
        /// into children, and returns the first match by reference or null.
        /// </summary>
        private TreeItem TreeItemHitTestHelper(List<TreeItem> items, object item)
        {
            Func<TreeItem, bool> func = (i => i.OriginalItem == item || i.OriginalFlatItems == item);

            TreeItem found = null;

            found = items.Where(func).FirstOrDefault();

            if (found == null)
            {
                foreach (var i in items)
                {
                    found = TreeItemHitTestHelper(i.Items, item);
                    if (found != null)
                    {
                        break;
                    }
                }
            }

            return found;
        }

        void ITreeMap.OnNodeRendering(IRenderEngine engine, object item, double x, double y, double w, double h, int depth, bool isTitle)
        {
            if (NodeRendering != null)
            {
                // Event arguments are created only when a handler is attached, which saves
                // allocations for each node on every render.
                NodeRendering(this, new RenderNodeEventArgs(engine, item, x, y, w, h, depth, isTitle));
            }
        }

        void ITreeMap.OnNodeRendered(IRenderEngine engine, object item, double x, double y, double w, double h, int depth, bool isTitle)
        {
            if (NodeRendered != null)
            {
                NodeRendered(this, new RenderNodeEventArgs(engine, item, x, y, w, h, depth, isTitle));
            }
        }

        internal List<TreeItem> TopLevelItems
        {
            get
            {
                return _treemap.TopLevelItems;
            }
        }

        internal List<TreeItem> CurrentItems
        {
            get
            {
                return _treemap.CurrentItems;
            }

            set
            {
                _treemap.CurrentItems = value;
                Invalidate();
            }
        }

        internal override HeaderFooterLayout CreateRenderer()
        {
            return _treemap;
        }
    }
}

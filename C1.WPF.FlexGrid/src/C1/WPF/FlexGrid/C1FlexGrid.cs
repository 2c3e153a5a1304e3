using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Represents a flexible grid for displaying, editing and analyzing data in tabular form.
    /// </summary>
    [LicenseProvider]
    [TemplatePart(Name = RootPart, Type = typeof(Grid))]
    [TemplatePart(Name = HorizontalScrollBarPart, Type = typeof(ScrollBar))]
    [TemplatePart(Name = VerticalScrollBarPart, Type = typeof(ScrollBar))]
    public partial class C1FlexGrid : System.Windows.Controls.Control, IPrintFactory
    {
        private AutomationPeer automationPeer;
        internal CellType currentCellType;
        private XmlLanguage cachedLanguage;
        private Rectangle marqueeRectangle;
        private Line dropLineStart;
        private Line dropLineEnd;
        private const double LineThickness = .5;
        private FrameworkElement bottomRightCell;
        private Canvas overlayCanvas;
        private GridPanel columnHeaderPanel, rowHeaderPanel, cellPanel, topLeftPanel;
        private ICollectionView collectionView;
        private FlexGridInteractionHandler mouseHandler;
        private SelectionManager rowStore;
        internal CellEditController editController;
        private ICellFactory cellFactory;
        private IMergeManager mergeManager;
        internal Dictionary<string, BoundPropertyInfo> boundColumns;
        private Type dataItemType;
        private bool isLayoutSuspended, isColumnsChanging, isRowsChanging;
        internal bool isEditingEnabled;
        private CellStyle errorStyle;
        private CultureInfo cachedCulture;
        private NewRowSynchronizer cellHelper;
        private GridKeyboardHandler renderHelper;
        private PropertyInfo aggregateProperty;
        private const int DefaultHeaderSize = 22, DefaultCellSize = 90;
        private ResourceDictionary theme;
        private bool hasFrozenCells;
        private EventHandler<CustomAggregateEventArgs> customAggregateHandler;
        private bool isDragging, isResizing, isSelecting;
        private EventHandler groupCollapsedHandler, groupExpandedHandler, selectionChangedHandler;
        private MouseButtonEventHandler mouseDownHandler, mouseUpHandler;
        private EventHandler<AutoGeneratingColumnEventArgs> autoGeneratingColumnHandler;
        private EventHandler columnWidthChangedHandler;
        private EventHandler rowHeightChangedHandler;
        private EventHandler<CellRangeEventArgs> cellRangeSelectedHandler, cellRangeChangedHandler, cellRangeMergedHandler,
            cellRangeFormattedHandler, cellRangeDraggedHandler, cellRangeResizedHandler, cellRangeSortedHandler,
            cellRangeHoveredHandler, cellRangeEnteredHandler, cellRangeLeftHandler, cellRangeCopiedHandler,
            cellRangePastedHandler, cellRangeClearedHandler, cellRangeFilteredHandler, cellRangeMeasuredHandler,
            cellRangeRenderedHandler, cellRangeEditedHandler;
        private EventHandler loadingHandler, layoutChangedHandler;
        private EventHandler<CellRangeEventArgs> cellRangeChangingHandler, cellRangeValidatingHandler;
        private EventHandler<CellEditEventArgs> beginningEditHandler, cellEditStartedHandler, cellEditEndingHandler,
            rowEditEndingHandler, cellEditEndedHandler, cellEditValidatingHandler;
        private DataTemplate rowDetailsTemplate;
        private DataGridRowDetailsVisibilityMode rowDetailsVisibility;
        private Brush cellBackgroundBrush, headerBackgroundBrush, footerBackgroundBrush, frozenBackgroundBrush,
            selectionBrush, selectionBorderBrush, hoverBrush, focusBrush, gridLineBrush, dragIndicatorBrush,
            alternateRowBrush, newRowBrush;
        private GridLinesVisibility gridLinesMode;
        private AllowMerging allowMergingMode;
        private Brush outlineBrush;
        private bool isSyncingScroll, isAutoSizing;
        private int pendingScrollRow;
        private Thickness cellPadding;
        private ScaleMode printScaleMode;
        private string printDocumentName;
        private ScrollBar horizontalScrollBar;
        private ScrollBar verticalScrollBar;
        internal const string HorizontalScrollBarPart = "_sbH";
        internal const string VerticalScrollBarPart = "_sbV";
        private Grid _root;
        private GridPanel columnFooterPanel, bottomLeftPanel;
        internal const string RootPart = "_root";

        internal int mouseOverRowIndex = -1;
        internal int mouseOverColumnIndex = -1;
        internal IValueConverter columnValueConverter = new ColumnValueConverter();
        private List<INotifyCollectionChanged> collectionChangeSources = new List<INotifyCollectionChanged>();

        /// <summary>
        /// Returns the automation peer for this control.
        /// </summary>
        /// <returns>The <see cref="AutomationPeer"/> that implements UI automation for the grid.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The peer is created once and cached. If the loader returns null, the base peer is
            // returned instead, and loading is tried again on the next call.
            if (this.automationPeer == null)
            {
                this.automationPeer = AutomationPeerLoader.CreateAutomationPeer(this, typeof(C1FlexGrid));
            }
            if (this.automationPeer != null)
            {
                return this.automationPeer;
            }
            return base.OnCreateAutomationPeer();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexGrid"/> class.
        /// </summary>
        public C1FlexGrid()
        {
            DefaultStyleKey = typeof(C1FlexGrid);
            FocusVisualStyle = null;
            // Validation runs unless the calling assembly matches one of the listed names and key
            // token, or a check has already been done. Any failure reading the assembly name
            // leaves validate true.
            bool validate = true;
            try
            {
                string fullName = Assembly.GetCallingAssembly().FullName;
                string lowerName = fullName.ToLower();
                if ((lowerName.StartsWith("c1.wpf.olap") || lowerName.StartsWith("c1.wpf.flexsheet") || lowerName.StartsWith("c1.wpf.ganttview"))
                    && fullName.EndsWith("PublicKeyToken=2aa4ec5576d6c3ce"))
                {
                    validate = false;
                    isLicenseChecked = true;
                }
                else if (isLicenseChecked)
                {
                    validate = false;
                }
            }
            catch
            {
            }
            if (validate)
            {
                // The type object is locked so instances created concurrently validate one at a
                // time.
                lock (typeof(C1FlexGrid))
                {
                    C1.Util.Licensing.ProviderInfoWPF.Validate(typeof(C1FlexGrid), this, true, true);
                }
            }
            // The panels are built in the constructor, not in OnApplyTemplate, so properties such
            // as Rows and Columns work before a template is applied.
            CreateChildPanels();
        }

        /// <summary>
        /// Builds the visual tree for the control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            CachedBackgroundBrush = Background;
            CachedForegroundBrush = Foreground;
            // A re-applied template would otherwise find the panels still parented to the old
            // root. A WPF element can have only one parent, so they are detached before the new
            // root is built.
            if (_root != null)
            {
                RemoveTemplateParts();
            }
            _root = GetTemplateChild(RootPart) as Grid;
            ArrangeParts();
            // The default row height follows the font size. At FontSize 12 this is (int)(12*1.6+4)
            // = 23, truncated. It is applied to body rows and header rows alike.
            int rowSize = (int)(FontSize * 1.6 + 4d);
            Rows.DefaultSize = rowSize;
            ColumnHeaders.Rows.DefaultSize = rowSize;
            // These subscriptions are added on every template application and are not removed in
            // RemoveTemplateParts.
            cellPanel.LayoutUpdated += UpdateFrozenLines;
            // SizeChanged is hooked only while the control is loaded, so an unloaded grid receives
            // no resize callbacks.
            Loaded += AttachSizeChangedHandler;
            Unloaded += DetachSizeChangedHandler;
            verticalScrollBar = GetTemplateChild(VerticalScrollBarPart) as ScrollBar;
            horizontalScrollBar = GetTemplateChild(HorizontalScrollBarPart) as ScrollBar;
            AttachScrollBarHandlers();
            Invalidate();
        }

        private void RemoveTemplateParts()
        {
            Extensions.RemoveFromParent(topLeftPanel);
            Extensions.RemoveFromParent(columnHeaderPanel);
            Extensions.RemoveFromParent(rowHeaderPanel);
            Extensions.RemoveFromParent(cellPanel);
            Extensions.RemoveFromParent(overlayCanvas);
            Extensions.RemoveFromParent(bottomRightCell);
            Extensions.RemoveFromParent(columnFooterPanel);
            Extensions.RemoveFromParent(bottomLeftPanel);
        }

        private void AttachSizeChangedHandler(object sender, RoutedEventArgs e)
        {
            SizeChanged += HandleSizeChanged;
        }

        private void DetachSizeChangedHandler(object sender, RoutedEventArgs e)
        {
            SizeChanged -= HandleSizeChanged;
        }

        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A resize moves cells under an open editor, so the edit is committed. Resizes that
            // happen while the editor is still loading are ignored, because committing then would
            // end the edit at once.
            if (ActiveEditor != null && !editController.IsLoadingEditor)
            {
                FinishEditing();
            }
        }

        private void CreateChildPanels()
        {
            mouseHandler = new FlexGridInteractionHandler(this);
            rowStore = new SelectionManager(this);
            editController = new CellEditController(this);
            mergeManager = new MergeManager();
            cellHelper = new NewRowSynchronizer(this);
            renderHelper = new GridKeyboardHandler(this);

            cellPanel = new GridPanel(this, CellType.Cell, DefaultHeaderSize, DefaultCellSize);
            columnHeaderPanel = new GridPanel(this, CellType.ColumnHeader, DefaultHeaderSize, DefaultCellSize);
            // The panels share collections. Column headers and footers use the body's columns, and
            // row headers use the body's rows. Corner panels combine header rows and columns.
            // Resizing or reordering in one is therefore seen by all. Panels built before others
            // must not replace these shared collections.
            columnHeaderPanel.Columns = cellPanel.Columns;
            rowHeaderPanel = new GridPanel(this, CellType.RowHeader, DefaultHeaderSize, 30);
            rowHeaderPanel.Rows = cellPanel.Rows;
            topLeftPanel = new GridPanel(this, CellType.TopLeft, DefaultHeaderSize, 30);
            topLeftPanel.Rows = columnHeaderPanel.Rows;
            topLeftPanel.Columns = rowHeaderPanel.Columns;
            columnFooterPanel = new GridPanel(this, CellType.ColumnFooter, DefaultHeaderSize, DefaultCellSize);
            columnFooterPanel.Columns = cellPanel.Columns;
            bottomLeftPanel = new GridPanel(this, CellType.BottomLeft, DefaultHeaderSize, 30);
            bottomLeftPanel.Rows = columnFooterPanel.Rows;
            bottomLeftPanel.Columns = rowHeaderPanel.Columns;

            ICellFactory factory = GetCellFactory();
            // The bottom-right corner is a single cell with no range.
            bottomRightCell = factory.CreateCell(this, CellType.BottomRight, CellRange.Empty);

            // Each header starts with one row or column so headers are visible before any data is
            // bound.
            columnHeaderPanel.Rows.Add(new Row());
            rowHeaderPanel.Columns.Add(new Column());

            overlayCanvas = new Canvas();
            // An empty clip geometry is set here; its bounds are expected to be set later for the
            // overlay.
            overlayCanvas.Clip = new RectangleGeometry();

            // The marquee ignores hit testing so mouse input passes through to the cells below it.
            marqueeRectangle = new Rectangle();
            marqueeRectangle.IsHitTestVisible = false;
            marqueeRectangle.StrokeThickness = 2;
            marqueeRectangle.Visibility = Visibility.Collapsed;
            overlayCanvas.Children.Add(marqueeRectangle);

            dropLineStart = new Line();
            dropLineStart.Visibility = Visibility.Collapsed;
            dropLineStart.StrokeThickness = LineThickness;
            overlayCanvas.Children.Add(dropLineStart);

            dropLineEnd = new Line();
            dropLineEnd.Visibility = Visibility.Collapsed;
            dropLineEnd.StrokeThickness = LineThickness;
            overlayCanvas.Children.Add(dropLineEnd);

            errorStyle = new CellStyle();
            errorStyle.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 220, 0, 12));
            errorStyle.BorderThickness = new Thickness(1);
            errorStyle.CornerRadius = new CornerRadius(2);

            // Body row changes are routed to the items-source change handler.
            Rows.CollectionChanged += OnItemsSourceCollectionChanged;
            LayoutUpdated += OnColorsChanged;
        }

        /// <summary>
        /// Gets or sets the mouse over  mode.
        /// </summary>
        public GridMouseOverMode MouseOverMode
        {
            get { return (GridMouseOverMode)GetValue(MouseOverModeProperty); }
            set { SetValue(MouseOverModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the mouse over brush.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        ///Gets and sets a custom theme that should be applied to the control's template.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ResourceDictionary Theme
        {
            get { return theme; }
            set { theme = value; }
        }


        /// <summary>
        /// Gets the <see cref="ICollectionView"/> object that manages the data in the grid.
        /// </summary>
        public ICollectionView CollectionView
        {
            get { return collectionView; }
        }

        /// <summary>
        /// Gets the type representing the objects bound to the grid. This is typically the type of the first item
        /// in the <see cref="CollectionView"/>.
        /// </summary>
        public Type ItemType
        {
            get
            {
                return dataItemType;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid should automatically complete cell values while
        /// the user is typing them based on the entries in the same column.
        /// </summary>
        public bool AutoComplete
        {
            get { return (bool)GetValue(AutoCompleteProperty); }
            set { SetValue(AutoCompleteProperty, value); }
        }

        /// <summary>
        /// Gets a <see cref="RowCollection"/> that represents the rows in the body of the grid.
        /// </summary>
        public RowCollection Rows
        {
            get { return cellPanel.Rows; }
        }

        /// <summary>
        /// Gets or sets the number of frozen header rows to the grid.
        /// </summary>
        public int FrozenRows
        {
            get { return Rows.Frozen; }
            set
            {
                // This flag is updated from the requested value before clamping.
                HasFrozenCells = FrozenColumns > 0 || value > 0;
                // The frozen count is clamped so at least one row can still scroll. With 10 rows,
                // a request for 10 or more stores 9. Negative values store 0. On an empty
                // collection the value is stored as given, floored at 0.
                if (Rows.Count != 0 && value >= Rows.Count)
                {
                    Rows.Frozen = Rows.Count - 1;
                }
                else
                {
                    Rows.Frozen = Math.Max(0, value);
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="ColumnCollection"/> that represents the columns in the grid.
        /// </summary>
        public ColumnCollection Columns
        {
            get { return cellPanel.Columns; }
        }

        /// <summary>
        /// Gets or sets the number of frozen header columns to the grid.
        /// </summary>
        public int FrozenColumns
        {
            get { return Columns.Frozen; }
            set
            {
                HasFrozenCells = value > 0 || FrozenRows > 0;
                // This mirrors FrozenRows: with 4 columns, a request for 4 or more stores 3. With
                // no columns the value is stored as given, floored at 0.
                if (Columns.Count != 0 && value >= Columns.Count)
                {
                    Columns.Frozen = Columns.Count - 1;
                }
                else
                {
                    Columns.Frozen = Math.Max(0, value);
                }
            }
        }

        internal bool HasFrozenCells {
            get {
                return hasFrozenCells;
            }
            set {
                hasFrozenCells = value;
            }
        }

        /// <summary>
        /// Gets a <see cref="RowCollection"/>that represents the rows in the column footers of the grid.
        /// </summary>
        public RowCollection ColumnFooterRows
        {
            get { return columnFooterPanel.Rows; }
        }

        /// <summary>
        /// Gets the <see cref="GridPanel"/> that represents the cells in the body of the grid.
        /// </summary>
        public GridPanel Cells
        {
            get { return cellPanel; }
        }

        /// <summary>
        /// Gets the <see cref="GridPanel"/> that represents the cells in the column headers of the grid.
        /// </summary>
        public GridPanel ColumnHeaders
        {
            get { return columnHeaderPanel; }
        }

        /// <summary>
        /// Gets the <see cref="GridPanel"/> that represents the cells in the column footers of the grid.
        /// </summary>
        public GridPanel ColumnFooters
        {
            get { return columnFooterPanel; }
        }

        /// <summary>
        /// Gets the <see cref="GridPanel"/> that represents the cells in the row headers of the grid.
        /// </summary>
        public GridPanel RowHeaders
        {
            get { return rowHeaderPanel; }
        }

        /// <summary>
        /// Gets the <see cref="GridPanel"/> that represents the header cells in the top-left corner of the grid.
        /// </summary>
        public GridPanel TopLeftCells
        {
            get { return topLeftPanel; }
        }

        /// <summary>
        /// Gets the <see cref="GridPanel"/> that represents the cells in the footer row under the row headers.
        /// </summary>
        public GridPanel BottomLeftCells
        {
            get { return bottomLeftPanel; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether resizing of rows and columns is allowed.
        /// </summary>
        public AllowResizing AllowResizing
        {
            get { return (AllowResizing)GetValue(AllowResizingProperty); }
            set { SetValue(AllowResizingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can drag rows and/or columns using drag and drop operations.
        /// </summary>
        public AllowDragging AllowDragging
        {
            get { return (AllowDragging)GetValue(AllowDraggingProperty); }
            set { SetValue(AllowDraggingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can scroll most rows or columns and still keep some
        /// rows and columns header frozen (i.e. visible at all times).
        /// </summary>
        public AllowFreezing AllowFreezing
        {
            get { return (AllowFreezing)GetValue(AllowFreezingProperty); }
            set { SetValue(AllowFreezingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid should support cell merging, and, if so,
        /// in which direction (horizontal, vertical, or both).
        /// </summary>
        public AllowMerging AllowMerging
        {
            get { return (AllowMerging)GetValue(AllowMergingProperty); }
            set { SetValue(AllowMergingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can sort grid columns by clicking on the column header.
        /// </summary>
        public bool AllowSorting
        {
            get { return (bool)GetValue(AllowSortingProperty); }
            set { SetValue(AllowSortingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether column headers should show sort indicators.
        /// </summary>
        public bool ShowSort
        {
            get { return (bool)GetValue(ShowSortProperty); }
            set { SetValue(ShowSortProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used to paint the background of the row that allows the user to add new items.
        /// </summary>
        public Brush NewRowBackground
        {
            get { return (Brush)GetValue(NewRowBackgroundProperty); }
            set { SetValue(NewRowBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates brush of drag and drop indicator.
        /// </summary>
        public Brush DragDropIndicatorBrush
        {
            get { return (Brush)GetValue(DragDropIndicatorBrushProperty); }
            set { SetValue(DragDropIndicatorBrushProperty, value); }
        }
        /// <summary>
        /// Gets or sets an <see cref="C1IconTemplate"/> that defines <see cref="System.Windows.Input.Cursor" /> and <see cref="Brush"/> for the sort ascending icon drawing.
        /// </summary>
        public C1IconTemplate SortAscendingIconTemplate
        {
            get { return (C1IconTemplate)GetValue(SortAscendingIconTemplateProperty); }
            set { SetValue(SortAscendingIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets an <see cref="C1IconTemplate"/> that defines <see cref="System.Windows.Input.Cursor" /> and <see cref="Brush"/> for the sort descending icon drawing.
        /// </summary>
        public C1IconTemplate SortDescendingIconTemplate
        {
            get { return (C1IconTemplate)GetValue(SortDescendingIconTemplateProperty); }
            set { SetValue(SortDescendingIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets an <see cref="C1IconTemplate"/> that defines <see cref="System.Windows.Input.Cursor" /> and <see cref="Brush"/> for the expanded-above icon drawing.
        /// </summary>
        public C1IconTemplate ExpandedAboveIconTemplate
        {
            get { return (C1IconTemplate)GetValue(ExpandedAboveIconTemplateProperty); }
            set { SetValue(ExpandedAboveIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets an <see cref="C1IconTemplate"/> that defines <see cref="System.Windows.Input.Cursor" /> and <see cref="Brush"/> for the expanded-below icon drawing.
        /// </summary>
        public C1IconTemplate ExpandedBelowIconTemplate
        {
            get { return (C1IconTemplate)GetValue(ExpandedBelowIconTemplateProperty); }
            set { SetValue(ExpandedBelowIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets an <see cref="C1IconTemplate"/> that defines <see cref="System.Windows.Input.Cursor" /> and <see cref="Brush"/> for the collapsed icon drawing.
        /// </summary>
        public C1IconTemplate CollapsedIconTemplate
        {
            get { return (C1IconTemplate)GetValue(CollapsedIconTemplateProperty); }
            set { SetValue(CollapsedIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets an <see cref="C1IconTemplate"/> that defines <see cref="System.Windows.Input.Cursor" /> and <see cref="Brush"/> for the new row icon drawing.
        /// </summary>
        public C1IconTemplate NewRowIconTemplate
        {
            get { return (C1IconTemplate)GetValue(NewRowIconTemplateProperty); }
            set { SetValue(NewRowIconTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets an action to perform when the user presses the Enter key.
        /// </summary>
        public KeyAction KeyActionEnter
        {
            get { return (KeyAction)GetValue(KeyActionEnterProperty); }
            set { SetValue(KeyActionEnterProperty, value); }
        }

        /// <summary>
        /// Gets or sets an action to perform when the user presses the Tab key.
        /// </summary>
        public KeyAction KeyActionTab
        {
            get { return (KeyAction)GetValue(KeyActionTabProperty); }
            set { SetValue(KeyActionTabProperty, value); }
        }

        /// <summary>
        /// Gets or sets how grid contents are formatted to the clipboard when the
        /// user hits Ctrl+C.
        /// </summary>
        public ClipboardCopyMode ClipboardCopyMode
        {
            get { return (ClipboardCopyMode)GetValue(ClipboardCopyModeProperty); }
            set { SetValue(ClipboardCopyModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets how clipboard contents are pasted into the grid when the
        /// user hits Ctrl+V.
        /// </summary>
        public ClipboardCopyMode ClipboardPasteMode
        {

            get { return (ClipboardCopyMode)GetValue(ClipboardPasteModeProperty); }
            set { SetValue(ClipboardPasteModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the grid is read-only or accepts editing.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show a rectangle around selected cells ("marquee selection").
        /// </summary>
        public bool ShowMarquee
        {
            get { return (bool)GetValue(ShowMarqueeProperty); }
            set { SetValue(ShowMarqueeProperty, value); }
        }

        /// <summary>
        /// Gets the <see cref="Rectangle"/> object used to indicate selected cells (when ShowMarquee is set to True).
        /// </summary>
        public Rectangle Marquee
        {
            get { return marqueeRectangle; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether row headers that are part of outlined groups can be collapsed
        /// to hide subordinate cells.
        /// </summary>
        public bool ShowOutlineBar
        {
            get { return (bool)GetValue(ShowOutlineBarProperty); }
            set { SetValue(ShowOutlineBarProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid should display an error indicator for cells
        /// that don't contain valid data.
        /// </summary>
        public bool ShowErrors
        {
            get { return (bool)GetValue(ShowErrorsProperty); }
            set { SetValue(ShowErrorsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style to display around cells that contain data that is not valid.
        /// </summary>
        public CellStyle ErrorStyle
        {
            get { return errorStyle; }
            set { errorStyle = value; }
        }

        /// <summary>
        /// Collapses all groups in the grid whose outline level is equal to or higher than the supplied level.
        /// </summary>
        /// <param name="level">The outline level to collapse.</param>
        public void CollapseGroupsToLevel(int level)
        {
            // Nothing is collapsed if the pending edit cannot be committed. Notifications are
            // deferred so the loop triggers one layout update, not one per group. Group rows below
            // the level are expanded, not left as they were.
            if (FinishEditing())
            {
                using (Rows.DeferNotifications())
                {
                    foreach (Row row in Rows)
                    {
                        var groupRow = row as GroupRow;
                        if (groupRow != null)
                        {
                            groupRow.IsCollapsed = groupRow.Level >= level;
                        }
                    }
                }
                // Setting the position to itself makes the grid clamp and apply it again after
                // rows collapse and the content shrinks.
                ScrollPosition = ScrollPosition;
            }
        }

        /// <summary>
        /// Selects all cells.
        /// </summary>
        public void SelectAll()
        {
            // An empty grid selects nothing, so no range ending at -1 is ever passed.
            if (Rows.Count > 0 && Columns.Count > 0)
            {
                Select(0, 0, Rows.Count - 1, Columns.Count - 1, false);
            }
        }

        /// <summary>
        /// Selects a cell.
        /// If necessary, scrolls the grid to bring the new selection into view.
        /// </summary>
        /// <param name="row">Index of the row that contains the cell.</param>
        /// <param name="col">Index of the column that contains the cell.</param>
        public void Select(int row, int col)
        {
            rowStore.SetSelectionRange(row, col, row, col, true);
        }

        /// <summary>
        /// Selects a range of cells.
        /// If necessary, scrolls the grid to bring the new selection into view.
        /// </summary>
        /// <param name="rng">Cell range to select.</param>
        /// <param name="scrollIntoView">Determine whether to scroll to the cell after selecting it.</param>
        public void Select(CellRange rng, bool scrollIntoView)
        {
            rowStore.SetSelectionRange(rng.Row, rng.Column, rng.Row2, rng.Column2, scrollIntoView);
        }

        /// <summary>
        /// Selects a cell.
        /// If necessary, scrolls the grid to bring the new selection into view.
        /// </summary>
        /// <param name="row">Index of the row that contains the cell.</param>
        /// <param name="col">Index of the column that contains the cell.</param>
        /// <param name="scrollIntoView">Determine whether to scroll to the cell after selecting it.</param>
        public void Select(int row, int col, bool scrollIntoView)
        {
            rowStore.SetSelectionRange(row, col, row, col, scrollIntoView);
        }

        /// <summary>
        /// Selects a range of cells.
        /// </summary>
        /// <param name="row">Index of the row that starts the range.</param>
        /// <param name="col">Index of the column that starts the range.</param>
        /// <param name="row2">Index of the row that ends the range.</param>
        /// <param name="col2">Index of the column that ends the range.</param>
        /// <param name="scrollIntoView">Determine whether to scroll to the cell after selecting it.</param>
        public void Select(int row, int col, int row2, int col2, bool scrollIntoView)
        {
            rowStore.SetSelectionRange(row, col, row2, col2, scrollIntoView);
        }

        /// <summary>
        /// Gets or sets the currently selected cells.
        /// </summary>
        public CellRange Selection
        {
            get { return rowStore.SelectionRange; }
            set { rowStore.SelectionRange = value; }
        }

        /// <summary>
        /// Gets a <see cref="SelectedState"/> value that indicates how many cells in
        /// a range are currently selected.
        /// </summary>
        /// <param name="rng">Range of cells to inspect.</param>
        /// <returns>A <see cref="SelectedState"/> that indicates that either all, some, or none of the cells in the range are selected.</returns>
        public SelectedState GetSelectedState(CellRange rng)
        {
            return rowStore.GetSelectedState(rng);
        }

        /// <summary>
        /// Gets or sets whether the grid should always try to keep the current cell visible
        /// when it changes due to a sort, filter operation, or other programmatic operation.
        /// </summary>
        public bool KeepCurrentVisible
        {
            get { return (bool)GetValue(KeepCurrentVisibleProperty); }
            set { SetValue(KeepCurrentVisibleProperty, value); }
        }

        /// <summary>
        /// Gets the type of the cell highlight based on <see cref="MouseOverMode"/> and <see cref="SelectionMode"/> properties.
        /// </summary>
        /// <value>
        /// The type of the  cell highlight.
        /// </value>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GridMouseOverMode ActualMouseOverMode
        {
            get
            {
                var mouseOverMode = MouseOverMode;
                // Selection mode is translated into the unit the current SelectionMode selects, so
                // hovering highlights what a click would select.
                if (mouseOverMode == GridMouseOverMode.Selection)
                {
                    switch (SelectionMode)
                    {
                        case SelectionMode.Cell:
                        case SelectionMode.CellRange:
                            return GridMouseOverMode.Cell;
                        case SelectionMode.Row:
                        case SelectionMode.RowRange:
                        case SelectionMode.ListBox:
                            return GridMouseOverMode.Row;
                        case SelectionMode.Column:
                        case SelectionMode.ColumnRange:
                            return GridMouseOverMode.Column;
                        default:
                            return GridMouseOverMode.None;
                    }
                }

                return mouseOverMode;
            }
        }

        /// <summary>
        /// This builds the hover range for the mode, then widens it to any merged cells in the
        /// panel of the given cell type. Column and Row modes span all body rows or columns. For
        /// example, hovering row 3 in Row mode on a 5-column grid gives (3,0,3,4) before merging.
        /// Mode None throws, so callers must filter it out first. The BottomRight type falls
        /// through unmerged.
        /// </summary>
        internal CellRange GetMouseOverRange(GridMouseOverMode gridMouseOverMode, CellType cellType, int mouseOverRow, int mouseOverColumn)
        {
            CellRange cellRange;
            switch (gridMouseOverMode)
            {
                case GridMouseOverMode.Cell:
                    cellRange = new CellRange(mouseOverRow, mouseOverColumn);
                    break;
                case GridMouseOverMode.Column:
                    cellRange = new CellRange(0, mouseOverColumn, Rows.Count - 1, mouseOverColumn);
                    break;
                case GridMouseOverMode.Row:
                    cellRange = new CellRange(mouseOverRow, 0, mouseOverRow, Columns.Count - 1);
                    break;
                default:
                    throw new InvalidOperationException();
            }
            switch (cellType)
            {
                case CellType.Cell:
                    return GetMergedCellRange(cellPanel, cellRange);
                case CellType.TopLeft:
                    return GetMergedCellRange(topLeftPanel, cellRange);
                case CellType.ColumnHeader:
                    return GetMergedCellRange(columnHeaderPanel, cellRange);
                case CellType.RowHeader:
                    return GetMergedCellRange(rowHeaderPanel, cellRange);
                case CellType.ColumnFooter:
                    return GetMergedCellRange(columnFooterPanel, cellRange);
                case CellType.BottomLeft:
                    return GetMergedCellRange(bottomLeftPanel, cellRange);
            }
            return cellRange;
        }

        private void ClearMouseOverRange(GridMouseOverMode gridMouseOverMode)
        {
            // The previous hover position and panel are read before the fields are reset, so the
            // old range can still be repainted after the reset.
            var topRow = mouseOverRowIndex;
            var leftColumn = mouseOverColumnIndex;
            var cellType = currentCellType;
            mouseOverRowIndex = mouseOverColumnIndex = -1;

            // -1 in both indices means nothing was hovered, so there is nothing to repaint.
            if (topRow != -1 || leftColumn != -1)
            {
                InvalidateRange(GetMouseOverRange(gridMouseOverMode, cellType, topRow, leftColumn));
            }
        }
        internal void UpdateMouseOver(int mouseOverRow, int mouseOverColumn, CellType cellType)
        {
            // With mode None nothing is cleared or recorded, so a highlight left from an earlier
            // mode stays painted until some other refresh.
            var gridMouseOverMode = ActualMouseOverMode;
            if (gridMouseOverMode != GridMouseOverMode.None)
            {
                // The old highlight is always cleared first. When the new position is (-1,-1), the
                // grid ends with no hover state.
                ClearMouseOverRange(gridMouseOverMode);

                if (mouseOverRow != -1 || mouseOverColumn != -1)
                {
                    mouseOverRowIndex = mouseOverRow;
                    mouseOverColumnIndex = mouseOverColumn;
                    currentCellType = cellType;

                    InvalidateRange(GetMouseOverRange(gridMouseOverMode, cellType, mouseOverRow, mouseOverColumn));
                }
            }

        }

        internal void InvalidateRange(CellRange rng)
        {
            // An empty range means the whole body. With zero rows or columns the range becomes
            // (0,0,-1,-1), which the frozen branch passes on unchanged.
            if (rng == CellRange.Empty)
            {
                rng = new CellRange(0, 0, Rows.Count - 1, Columns.Count - 1);
            }

            int rowsFrozen = FrozenRows;
            int colsFrozen = FrozenColumns;

            // A range starting at or before the frozen count touches the frozen area, so the
            // header and cell panels are refreshed with the full range instead of being clipped to
            // each panel's view range. Clipping could leave frozen cells, which stay on screen
            // while scrolling, unrefreshed. The && binds tighter than ||, so each frozen count is
            // tested against its own start index.
            if (rowsFrozen > 0 && rng.Row <= rowsFrozen || colsFrozen > 0 && rng.Column <= colsFrozen)
            {
                // range is in a frozen row or column:
                // we have to refresh many of the panels
                if (rowHeaderPanel != null)
                {
                    // row headers use grid row/col indices
                    var rngRH = new CellRange(rng.Row, rng.Column, rng.Row2, rng.Column2);
                    // Row headers are indexed by grid row but have only their own few columns.
                    // When the range runs past those columns, all row-header columns are refreshed
                    // instead. For example, a body range over columns 2..5 with one header column
                    // becomes header column 0.
                    if (rngRH.Column + rngRH.ColumnCount > rowHeaderPanel.Columns.Count)
                    {
                        // column range doesn't match row headers, use the whole range
                        rngRH.Column = 0;
                        rngRH.Column2 = rowHeaderPanel.Columns.Count - 1;
                    }
                    rowHeaderPanel.RefreshCellEditors(rngRH);
                }
                if (columnHeaderPanel != null)
                {
                    // column headers use grid row/col indices
                    var rngCH = new CellRange(rng.Row, rng.Column, rng.Row2, rng.Column2);
                    // The same rule for column headers: when the row span exceeds the header rows,
                    // every header row is refreshed.
                    if (rngCH.Row + rngCH.RowCount > columnHeaderPanel.Rows.Count)
                    {
                        // row range doesn't match column headers, use the whole range
                        rngCH.Row = 0;
                        rngCH.Row2 = columnHeaderPanel.Rows.Count - 1;
                    }
                    columnHeaderPanel.RefreshCellEditors(rngCH);
                }

                // call panel method to invalidate ranges in that panel
                if (cellPanel != null)
                {
                    cellPanel.RefreshCellEditors(rng);
                }
            }

            else
            {
                // invalidate on each panel (intersecting the range with the panel range)
                if (topLeftPanel != null)
                {
                    // Outside frozen areas each panel is refreshed only where the range meets its
                    // visible range. Invalid intersections are skipped, so panels not showing the
                    // range are left alone. Footer panels are not refreshed in either branch.
                    var intRng = rng.Intersection(topLeftPanel.ViewRange);
                    if (intRng.IsValid)
                    {
                        topLeftPanel.RefreshCellEditors(intRng);
                    }
                }
                if (rowHeaderPanel != null)
                {
                    var intRng = rng.Intersection(rowHeaderPanel.ViewRange);
                    if (intRng.IsValid)
                    {
                        rowHeaderPanel.RefreshCellEditors(intRng);
                    }
                }
                if (columnHeaderPanel != null)
                {
                    var intRng = rng.Intersection(columnHeaderPanel.ViewRange);
                    if (intRng.IsValid)
                    {
                        columnHeaderPanel.RefreshCellEditors(intRng);
                    }
                }
                if (cellPanel != null)
                {
                    var intRng = rng.Intersection(cellPanel.ViewRange);
                    if (intRng.IsValid)
                    {
                        cellPanel.RefreshCellEditors(intRng);
                    }
                }
            }
        }

        /// <summary>
        /// Performs a hit test on this grid in reaction to an event (such as RightTapped or DoubleTapped) and returns a
        /// <see cref="HitTestInfo"/> object that contains information about the part of
        /// the grid that was hit.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> that describes the event.</param>
        /// <returns>A <see cref="HitTestInfo"/> object that contains information about the point that was hit.</returns>
        public HitTestInfo HitTest(System.Windows.RoutedEventArgs e)
        {
            return new HitTestInfo(this, e);
        }

        /// <summary>
        /// Performs a hit test on this grid at a given point.
        /// </summary>
        /// <param name="point">Point to inspect.</param>
        /// <returns>A <see cref="HitTestInfo"/> object that contains information about the point that was hit.</returns>
        public HitTestInfo HitTest(Point point)
        {
            return new HitTestInfo(this, point);
        }

        /// <summary>
        /// Gets an aggregate for a range of cells.
        /// </summary>
        /// <param name="aggregate"><see cref="Aggregate"/> to calculate.</param>
        /// <param name="rng">Range of cells to aggregate.</param>
        /// <returns>The value of the selected aggregate.</returns>
        public virtual decimal GetAggregate(Aggregate aggregate, CellRange rng)
        {
            // calculate the aggregate
            return AggregateCalculator.ComputeAggregate(this, aggregate, rng);
        }

        /// <summary>
        /// Occurs when the control calculates an aggregate, allowing reporting custom aggregate types.
        /// </summary>
        public event EventHandler<CustomAggregateEventArgs> CustomAggregate
        {
            add
            {
                // This add and remove use a lock-free compare-and-swap loop. If another thread
                // replaces the delegate between the read and the swap, CompareExchange returns the
                // newer value and the loop retries with it. This keeps concurrent subscriptions
                // from being lost.
                EventHandler<CustomAggregateEventArgs> oldHandler = customAggregateHandler;
                EventHandler<CustomAggregateEventArgs> currentHandler;
                do
                {
                    currentHandler = oldHandler;
                    EventHandler<CustomAggregateEventArgs> newHandler = (EventHandler<CustomAggregateEventArgs>)Delegate.Combine(currentHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<EventHandler<CustomAggregateEventArgs>>(ref customAggregateHandler, newHandler, currentHandler);
                } while (oldHandler != currentHandler);
            }
            remove
            {
                EventHandler<CustomAggregateEventArgs> oldHandler = customAggregateHandler;
                EventHandler<CustomAggregateEventArgs> currentHandler;
                do
                {
                    currentHandler = oldHandler;
                    EventHandler<CustomAggregateEventArgs> newHandler = (EventHandler<CustomAggregateEventArgs>)Delegate.Remove(currentHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange<EventHandler<CustomAggregateEventArgs>>(ref customAggregateHandler, newHandler, currentHandler);
                } while (oldHandler != currentHandler);
            }
        }

        /// <summary>
        /// Raises the <see cref="CustomAggregate"/> event.
        /// </summary>
        /// <param name="e">The event data associated with the event.</param>
        protected internal virtual void OnCustomAggregate(CustomAggregateEventArgs e)
        {
            // The field is read twice, so a handler removed on another thread between the check
            // and the call could leave a null delegate to be invoked.
            if (customAggregateHandler != null)
            {
                customAggregateHandler(this, e);
            }
        }

        /// <summary>
        /// Indicates whether a row and a column cell should be included when calculating total aggregates.
        /// </summary>
        /// <param name="row">Row to inspect.</param>
        /// <param name="col">Column to inspect.</param>
        /// <returns>True if the cells in the given row and column are included in the total aggregates.</returns>
        public virtual bool IncludeInAggregate(Row row, Column col)
        {
            // By default only rows in cell mode count toward totals. The column is not consulted
            // here.
            return row.IsCellMode;
        }

        /// <summary>
        /// Clears the cached group aggregates of a column (or of all columns when the column is null).
        /// </summary>
        internal void ResetColumnAggregates(Column col, bool selectedColumns)
        {
            // Body group-row caches are cleared only when the aggregation is not over the
            // selection and no aggregate property is set. Header and footer caches are always
            // cleared.
            if (!selectedColumns && aggregateProperty == null)
            {
                // update cells in group rows (if not summarizing selection)
                ResetPanelAggregates(Cells, col);
            }

            // and always update headers and footers
            ResetPanelAggregates(ColumnHeaders, col);
            ResetPanelAggregates(ColumnFooters, col);
        }

        /// <summary>
        /// Clears the cached group aggregates of a column (or of all columns when the column is null) in a panel.
        /// </summary>
        internal void ResetPanelAggregates(GridPanel panel, Column col)
        {
            // loop panel rows updating cells in GroupRows when appropriate
            var rng = col == null
                ? new CellRange(0, 0, 0, Columns.Count - 1)
                : new CellRange(0, col.Index, 0, col.Index);
            if (rng.IsValid)
            {
                for (int r = 0; r < panel.Rows.Count; r++)
                {
                    var row = panel.Rows[r] as GroupRow;
                    if (row != null)
                    {
                        for (int c = rng.LeftColumn; c <= rng.RightColumn; c++)
                        {
                            // This reuses the col parameter as the loop variable. After the loop
                            // it no longer holds the caller's column.
                            col = Columns[c];
                            if (col.GroupAggregate != Aggregate.None)
                            {
                                // invalidate selected grouped cells
                                row[col] = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if and how grid lines are displayed.
        /// </summary>
        public GridLinesVisibility GridLinesVisibility
        {
            get { return (GridLinesVisibility)GetValue(GridLinesVisibilityProperty); }
            set { SetValue(GridLinesVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets range of cells visible (or partially visible) in the cell panel.
        /// </summary>
        public CellRange ViewRange
        {
            get
            {
                return cellPanel.ViewRange;
            }
        }

        /// <summary>
        /// Auto-sizes a range of columns to fit their content.
        /// </summary>
        /// <param name="startCol">Index of first column to resize.</param>
        /// <param name="endCol">Index of last column to resize.</param>
        /// <param name="extra">Extra space to add to each column.</param>
        public void AutoSizeColumns(int startCol, int endCol, double extra)
        {
            // This overload measures only the cells in view and includes star-sized columns.
            AutoSizeColumnRange(ColumnHeaders, Cells, startCol, endCol, extra, false, false);
        }

        /// <summary>
        /// Auto-sizes a range of columns to fit their content.
        /// </summary>
        /// <param name="startCol">Index of first column to resize.</param>
        /// <param name="endCol">Index of last column to resize.</param>
        /// <param name="extra">Extra space to add to each column.</param>
        /// <param name="allCells">
        /// Whether to include all cells (true) or just the ones in
        /// the current view range (false).
        /// </param>
        /// <param name="skipStars">
        /// Whether to skip star-sized columns when calculating column size (true),
        /// or include them as if they were normal size columns.
        /// </param>
        public void AutoSizeColumns(int startCol, int endCol, double extra, bool allCells, bool skipStars)
        {
            AutoSizeColumnRange(ColumnHeaders, Cells, startCol, endCol, extra, allCells, skipStars);
        }
    }
}

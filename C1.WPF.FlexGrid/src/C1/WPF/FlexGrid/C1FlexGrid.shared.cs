using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.FlexGrid
{
    partial class C1FlexGrid
    {
        #region Fields

        private static bool isLicenseChecked = false;
        private static IValueConverter defaultGroupHeaderConverter = new GroupHeaderConverter();
        internal static Point ZeroOffset = new Point(0d, 0d);

        #endregion Fields

        #region Static fields (dependency properties)

        /// <summary>
        /// DependencyProperty as the backing store for DragDropIndicatorBrush.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty DragDropIndicatorBrushProperty =
            DependencyProperty.Register( 
                nameof(DragDropIndicatorBrush), typeof(Brush), typeof(C1FlexGrid), 
                new PropertyMetadata(
                    new SolidColorBrush(Color.FromArgb(128, 255, 215, 140))));

        /// <summary>
        /// DependencyProperty as the backing store for SortAscendingIconTemplate.
        /// </summary>
        public static readonly DependencyProperty SortAscendingIconTemplateProperty =
            DependencyProperty.Register(nameof(SortAscendingIconTemplate), typeof(C1IconTemplate), typeof(C1FlexGrid), 
                new PropertyMetadata(C1IconTemplate.TriangleNorth));

        /// <summary>
        /// DependencyProperty as the backing store for SortDescendingIconTemplate.
        /// </summary>
        public static readonly DependencyProperty SortDescendingIconTemplateProperty =
            DependencyProperty.Register(nameof(SortDescendingIconTemplate), typeof(C1IconTemplate), typeof(C1FlexGrid), 
                new PropertyMetadata(C1IconTemplate.TriangleSouth));

        /// <summary>
        /// DependencyProperty as the backing store for ExpandedAboveIconTemplate.
        /// </summary>
        public static readonly DependencyProperty ExpandedAboveIconTemplateProperty =
            DependencyProperty.Register(nameof(ExpandedAboveIconTemplate), typeof(C1IconTemplate), typeof(C1FlexGrid), 
                new PropertyMetadata(C1IconTemplate.TriangleNorthEast));

        /// <summary>
        /// DependencyProperty as the backing store for ExpandedBelowIconTemplate.
        /// </summary>
        public static readonly DependencyProperty ExpandedBelowIconTemplateProperty =
            DependencyProperty.Register(nameof(ExpandedBelowIconTemplate), typeof(C1IconTemplate), typeof(C1FlexGrid), 
                new PropertyMetadata(C1IconTemplate.TriangleSouthEast));

        /// <summary>
        /// DependencyProperty as the backing store for the collapsed group icon template.
        /// </summary>
        public static readonly DependencyProperty CollapsedIconTemplateProperty =
            DependencyProperty.Register("GroupCollapsedIconTemplate", typeof(C1IconTemplate), typeof(C1FlexGrid), 
                new PropertyMetadata(C1IconTemplate.TriangleEast));

        /// <summary>
        /// DependencyProperty as the backing store for NewRowIconTemplate.
        /// </summary>
        public static readonly DependencyProperty NewRowIconTemplateProperty =
            DependencyProperty.Register(
                nameof(NewRowIconTemplate), typeof(C1IconTemplate), typeof(C1FlexGrid), 
                new PropertyMetadata(C1IconTemplate.Asterisk));

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(C1FlexGrid),
                new PropertyMetadata(null, OnAutoGenerateColumnsChanged));

        /// <summary>
        /// Identifies the <see cref="ChildItemsPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildItemsPathProperty =
            DependencyProperty.Register(nameof(ChildItemsPath), typeof(string), typeof(C1FlexGrid),
                new PropertyMetadata(null, OnAutoGenerateColumnsChanged));

        /// <summary>
        /// Identifies the <see cref="AutoGenerateColumns"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateColumnsProperty =
            DependencyProperty.Register(nameof(AutoGenerateColumns), typeof(bool), typeof(C1FlexGrid),
                new PropertyMetadata(true, OnAutoGenerateColumnsChanged));

        /// <summary>
        /// Identifies the <see cref="AllowAddNew"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowAddNewProperty =
            DependencyProperty.Register(nameof(AllowAddNew), typeof(bool), typeof(C1FlexGrid),
                new PropertyMetadata(false, OnAllowAddNewChanged));

        /// <summary>
        /// Identifies the <see cref="NewRowPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NewRowPositionProperty =
            DependencyProperty.Register(nameof(NewRowPosition), typeof(NewRowPosition), typeof(C1FlexGrid),
                new PropertyMetadata(NewRowPosition.Bottom, OnAllowAddNewChanged));

        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(C1FlexGrid),
                new PropertyMetadata(null, OnSelectedItemPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="SelectedItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(C1FlexGrid),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="SelectedIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(C1FlexGrid),
                new PropertyMetadata(-1, OnSelectedIndexPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsSynchronizedWithCurrentItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSynchronizedWithCurrentItemProperty =
            DependencyProperty.Register(nameof(IsSynchronizedWithCurrentItem), typeof(bool), typeof(C1FlexGrid),
                new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="SelectionMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register(nameof(SelectionMode), typeof(SelectionMode), typeof(C1FlexGrid),
                new PropertyMetadata(SelectionMode.CellRange, OnSelectionModeChanged));

        /// <summary>
        /// Identifies the <see cref="GroupRowPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupRowPositionProperty =
            DependencyProperty.Register(nameof(GroupRowPosition), typeof(GroupRowPosition), typeof(C1FlexGrid),
                new PropertyMetadata(GroupRowPosition.AboveData, OnGroupRowPositionChanged));

        /// <summary>
        /// Identifies the <see cref="TreeIndent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TreeIndentProperty =
            DependencyProperty.Register(nameof(TreeIndent), typeof(double), typeof(C1FlexGrid),
                new PropertyMetadata(14d, OnTreeIndentChanged));

        /// <summary>
        /// DependencyProperty as the backing store for VerticalScrollBarVisibility.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(C1FlexGrid),
                new PropertyMetadata(ScrollBarVisibility.Auto, OnVerticalScrollBarVisibilityChanged));

        /// <summary>
        /// DependencyProperty as the backing store for HorizontalScrollBarVisibility.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            DependencyProperty.Register(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(C1FlexGrid),
                new PropertyMetadata(ScrollBarVisibility.Auto, OnHorizontalScrollBarVisibilityChanged));

        /// <summary>
        /// DependencyProperty as the backing store for HeadersVisibility.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty HeadersVisibilityProperty =
            DependencyProperty.Register(nameof(HeadersVisibility), typeof(HeadersVisibility), typeof(C1FlexGrid),
                new PropertyMetadata(HeadersVisibility.All, OnHeadersVisibilityChanged));

        /// <summary>
        /// Identifies the <see cref="AreRowGroupHeadersFrozen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AreRowGroupHeadersFrozenProperty =
            DependencyProperty.Register(nameof(AreRowGroupHeadersFrozen), typeof(bool), typeof(C1FlexGrid),
                new PropertyMetadata(true, OnHeadersVisibilityChanged));

        /// <summary>
        /// Identifies the <see cref="MinColumnWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinColumnWidthProperty =
            DependencyProperty.Register(nameof(MinColumnWidth), typeof(double), typeof(C1FlexGrid),
                new PropertyMetadata(OnMinColumnWidthChanged));

        /// <summary>
        /// Identifies the <see cref="MaxColumnWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxColumnWidthProperty =
            DependencyProperty.Register(nameof(MaxColumnWidth), typeof(double), typeof(C1FlexGrid),
                new PropertyMetadata(OnMaxColumnWidthChanged));

        /// <summary>
        /// Identifies the <see cref="MinRowHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinRowHeightProperty =
            DependencyProperty.Register(nameof(MinRowHeight), typeof(double), typeof(C1FlexGrid),
                new PropertyMetadata(OnMinRowHeightChanged));

        /// <summary>
        /// Identifies the <see cref="MaxRowHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxRowHeightProperty =
            DependencyProperty.Register(nameof(MaxRowHeight), typeof(double), typeof(C1FlexGrid),
                new PropertyMetadata(OnMaxRowHeightChanged));

        /// <summary>
        /// Identifies the <see cref="RowDetailsTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RowDetailsTemplateProperty =
            DependencyProperty.Register(nameof(RowDetailsTemplate), typeof(DataTemplate), typeof(C1FlexGrid),
                new PropertyMetadata(null, OnRowDetailsTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="RowDetailsVisibilityMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RowDetailsVisibilityModeProperty =
            DependencyProperty.Register(nameof(RowDetailsVisibilityMode), typeof(DataGridRowDetailsVisibilityMode), typeof(C1FlexGrid),
                new PropertyMetadata(DataGridRowDetailsVisibilityMode.Collapsed, OnRowDetailsVisibilityModeChanged));

        /// <summary>
        /// Identifies the <see cref="AreRowDetailsFrozen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AreRowDetailsFrozenProperty =
            DependencyProperty.Register(nameof(AreRowDetailsFrozen), typeof(bool), typeof(C1FlexGrid),
                new PropertyMetadata(true, OnAreRowDetailsFrozenChanged));

        /// <summary>
        /// Gets or sets a value indicates how grid cells are merged together.
        /// </summary>
        public static readonly DependencyProperty AllowMergingProperty =
            RegisterInvalidatingProperty(
                nameof(AllowMerging), typeof(AllowMerging), true, AllowMerging.None);

        /// <summary>
        /// Gets or sets a value indicates whether column headers can be used to sort rows.
        /// </summary>
        public static readonly DependencyProperty AllowSortingProperty =
            RegisterInvalidatingProperty(
                nameof(AllowSorting), typeof(bool), false, true);

        /// <summary>
        /// Gets or sets a value indicates whether to display sort arrows on column header indicating the sort direction.
        /// </summary>
        public static readonly DependencyProperty ShowSortProperty =
            RegisterInvalidatingProperty(
                nameof(ShowSort), typeof(bool), true, true);

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> used to paint the background of the new row.
        /// </summary>
        public static readonly DependencyProperty NewRowBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(NewRowBackground), typeof(Brush), true);

        /// <summary>
        /// Identifies the <see cref="DeferScrolling"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DeferScrollingProperty =
            RegisterInvalidatingProperty(
                nameof(DeferScrolling), typeof(DeferScrolling), false, DeferScrolling.None);

        /// <summary>
        /// Determines how the grid resizes rows and columns in response to user actions.
        /// </summary>
        public static readonly DependencyProperty AllowResizingProperty =
            RegisterInvalidatingProperty(
                nameof(AllowResizing), typeof(AllowResizing), false, AllowResizing.Columns);

        /// <summary>
        /// Gets or sets a value that indicates whether and how the user can reorder the columns in the C1FlexGrid control.     
        /// </summary>
        public static readonly DependencyProperty AllowDraggingProperty =
            RegisterInvalidatingProperty(
                nameof(AllowDragging), typeof(AllowDragging), false, AllowDragging.Columns);

        /// <summary>
        /// Gets or sets a value that indicates whether the Columns of grid can be frozen.     
        /// </summary>
        public static readonly DependencyProperty AllowFreezingProperty =
            RegisterInvalidatingProperty(
                nameof(AllowFreezing), typeof(AllowFreezing), false, AllowFreezing.Both);

        /// <summary>
        /// Gets or sets a value that determines what happens when the user presses 
        /// the ENTER key while editing. 
        /// </summary>
        public static readonly DependencyProperty KeyActionEnterProperty =
            RegisterInvalidatingProperty(
                nameof(KeyActionEnter), typeof(KeyAction), false, KeyAction.Default);

        /// <summary>
        /// Determines what happens when the user presses the TAB key while editing the grid.
        /// </summary>
        public static readonly DependencyProperty KeyActionTabProperty =
            RegisterInvalidatingProperty(
                nameof(KeyActionTab), typeof(KeyAction), false, KeyAction.Default);

        /// <summary>
        /// Determines how the grid will behave when the user presses control+C/control+X.
        /// </summary>
        public static readonly DependencyProperty ClipboardCopyModeProperty =
            RegisterInvalidatingProperty(
                nameof(ClipboardCopyMode), typeof(ClipboardCopyMode), false, ClipboardCopyMode.IncludeColumnHeaders);

        /// <summary>
        /// Determines how the grid will behave when the user pastes text onto it.
        /// </summary>
        public static readonly DependencyProperty ClipboardPasteModeProperty =
            RegisterInvalidatingProperty(
                nameof(ClipboardPasteMode), typeof(ClipboardCopyMode), false, ClipboardCopyMode.None);

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(IsReadOnly), typeof(bool), false);

        /// <summary>
        /// Identifies the <see cref="ShowMarquee"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowMarqueeProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(ShowMarquee), typeof(bool), true);

        /// <summary>
        /// Identifies the <see cref="KeepCurrentVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty KeepCurrentVisibleProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(KeepCurrentVisible), typeof(bool), false);

        /// <summary>
        /// Gets or sets the visibility of grid lines in the control. 
        /// </summary>
        public static readonly DependencyProperty GridLinesVisibilityProperty =
            RegisterInvalidatingProperty(
                nameof(GridLinesVisibility), typeof(GridLinesVisibility), true, GridLinesVisibility.Vertical);

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> used to paint the background of cells.
        /// </summary>
        public static readonly DependencyProperty RowBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(RowBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> used to paint the background of rows with odd indices.
        /// </summary>
        public static readonly DependencyProperty AlternatingRowBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(AlternatingRowBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the color of the lines the separate cells.
        /// </summary>
        public static readonly DependencyProperty GridLinesBrushProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(GridLinesBrush), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the color of the lines that indicate the row/column splits in the grid.
        /// </summary>
        public static readonly DependencyProperty FrozenLinesBrushProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(FrozenLinesBrush), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the color of the lines the separate cells in the headers.
        /// </summary>
        public static readonly DependencyProperty HeaderGridLinesBrushProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(HeaderGridLinesBrush), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the font weight used in the headers.
        /// </summary>
        public static readonly DependencyProperty HeaderFontWeightProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(HeaderFontWeight), typeof(FontWeight?), true);

        /// <summary>
        /// Gets or sets the ColumnHeaders background in the grid.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(ColumnHeaderBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the header text color.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderForegroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(ColumnHeaderForeground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the RowHeaders background in the grid.
        /// </summary>
        public static readonly DependencyProperty RowHeaderBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(RowHeaderBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the header text color.
        /// </summary>
        public static readonly DependencyProperty RowHeaderForegroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(RowHeaderForeground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the header background to use for selected headers.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderSelectedBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(ColumnHeaderSelectedBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the header background to use for selected headers.
        /// </summary>
        public static readonly DependencyProperty RowHeaderSelectedBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(RowHeaderSelectedBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the background color of the top left cell of the grid which is separated from the fixed column and row headers.
        /// </summary>
        public static readonly DependencyProperty TopLeftCellBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(TopLeftCellBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the background color for group rows.
        /// </summary>
        public static readonly DependencyProperty GroupRowBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(GroupRowBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the foreground color for group rows.
        /// </summary>
        public static readonly DependencyProperty GroupRowForegroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(GroupRowForeground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the background color to use for the cell with the focus.
        /// </summary>
        public static readonly DependencyProperty CursorBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(CursorBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the foreground color to use for the cell with the focus.
        /// </summary>
        public static readonly DependencyProperty CursorForegroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(CursorForeground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the background color to use for selected cells.
        /// </summary>
        public static readonly DependencyProperty SelectionBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(SelectionBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the foreground color to use for selected cells.
        /// </summary>
        public static readonly DependencyProperty SelectionForegroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(SelectionForeground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the color to use when drawing a cell in edit mode.
        /// </summary>
        public static readonly DependencyProperty EditorBackgroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(EditorBackground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the color to use when drawing a cell editor in edit mode.
        /// </summary>
        public static readonly DependencyProperty EditorForegroundProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(EditorForeground), typeof(Brush), true);

        /// <summary>
        /// Gets or sets the color of the marquee (dashed rectangle) that indicates the selected cells
        /// </summary>
        public static readonly DependencyProperty MarqueeColorProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(MarqueeColor), typeof(Brush), true);

        /// <summary>
        /// Get or sets a IValueConverter object that converts value and generates strings that will be displayed in GroupHeaders.
        /// </summary>
        public static readonly DependencyProperty GroupHeaderConverterProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(GroupHeaderConverter), typeof(IValueConverter), true);

        /// <summary>
        /// Gets or sets the value that indicates whether the grid maintains an outline (the Excel2007 style) next to the scroll bar.
        /// </summary>
        public static readonly DependencyProperty ShowOutlineBarProperty =
            RegisterInvalidatingProperty(
                nameof(ShowOutlineBar), typeof(bool), true, false);

        ///<summary>
        ///Gets or sets a value showing whether Errors are shown on cells or not.
        /// </summary>
        public static readonly DependencyProperty ShowErrorsProperty =
            RegisterInvalidatingProperty(
                nameof(ShowErrors), typeof(bool), true, true);

        /// <summary>
        /// Gets or sets the mode of auto completion.
        /// </summary>
        public static readonly DependencyProperty AutoCompleteProperty =
            RegisterInvalidatingProperty(
                nameof(AutoComplete), typeof(bool), false, false);

        /// <summary>
        /// Gets or sets how cells under the mouse are highlighted.
        /// </summary>
        public static readonly DependencyProperty MouseOverModeProperty =
            RegisterInvalidatingProperty(
                nameof(MouseOverMode), typeof(GridMouseOverMode), true, GridMouseOverMode.Selection);

        /// <summary>
        /// Gets or sets the mouse hover brush.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            RegisterInvalidatingPropertyWithoutDefault(
                nameof(MouseOverBrush), typeof(Brush), true);

        /// <summary>
        /// DependencyProperty as the backing store for ActiveFilterIconTemplate.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ActiveFilterIconTemplateProperty =
            DependencyProperty.Register(nameof(ActiveFilterIconTemplate), typeof(C1IconTemplate), typeof(C1FlexGrid), null);

        /// <summary>
        /// DependencyProperty as the backing store for InactiveFilterIconTemplate.
        /// </summary>
        public static readonly DependencyProperty InactiveFilterIconTemplateProperty =
            DependencyProperty.Register(nameof(InactiveFilterIconTemplate), typeof(C1IconTemplate), typeof(C1FlexGrid), 
                new PropertyMetadata(C1IconTemplate.TriangleSouth));

        /// <summary>
        /// DependencyProperty as the backing store for BottomRightCellBackground.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty BottomRightCellBackgroundProperty =
            DependencyProperty.Register(nameof(BottomRightCellBackground), typeof(Brush), typeof(C1FlexGrid),
                new PropertyMetadata(null, OnBottomRightCellBackgroundChanged));

        #endregion Static fields (dependency properties)

        #region RowHeaders/ColumnHeaders visibility

        private void SetScrollBarVisibility(ScrollBar sb, ScrollBarVisibility v)
        {
            if (sb != null)
            {
                // Auto and Visible are handled the same here: the bar stays enabled and shown, and
                // whether it has any range is left to UpdateScrollBars. Disabled keeps the bar on
                // screen but inert, while Hidden both disables and collapses it, so the cell area
                // takes back its space.
                switch (v)
                {
                    case ScrollBarVisibility.Auto:
                        sb.IsEnabled = true;
                        sb.Visibility = Visibility.Visible;
                        break;
                    case ScrollBarVisibility.Disabled:
                        sb.IsEnabled = false;
                        sb.Visibility = Visibility.Visible;
                        break;
                    case ScrollBarVisibility.Hidden:
                        sb.IsEnabled = false;
                        sb.Visibility = Visibility.Collapsed;
                        break;
                    case ScrollBarVisibility.Visible:
                        sb.IsEnabled = true;
                        sb.Visibility = Visibility.Visible;
                        break;
                }
                // Arrange again because a collapsed or restored bar changes the space left for the
                // panels.
                InvalidateArrange();
            }
        }

        private void ArrangeParts()
        {
            // _root is null until the template is applied; until then there is no grid to place
            // the parts in.
            if (_root != null)
            {
                // Grid cells follow this layout: row 0 holds the headers, row 1 the scrollable
                // cells, and row 2 the footers. Column 0 is the row-header strip and column 1 is
                // the data. The bottom-right cell sits at row 3, column 2, outside that 3x2 block.
                PlaceInGrid(topLeftPanel, 0, 0);
                PlaceInGrid(columnHeaderPanel, 0, 1);
                PlaceInGrid(rowHeaderPanel, 1, 0);
                PlaceInGrid(bottomRightCell, 3, 2);
                PlaceInGrid(columnFooterPanel, 2, 1);
                PlaceInGrid(bottomLeftPanel, 2, 0);
                PlaceInGrid(cellPanel, 1, 1);
                // The overlay is placed last and spans all three rows and both columns, so it is
                // drawn over every panel. The frozen lines and the marquee are drawn on it in the
                // same coordinates as the whole header-plus-cells area.
                PlaceInGrid(overlayCanvas, 0, 0);
                overlayCanvas.SetValue(Grid.RowSpanProperty, 3);
                overlayCanvas.SetValue(Grid.ColumnSpanProperty, 2);
            }
        }

        private void PlaceInGrid(FrameworkElement element, int row, int column)
        {
            element.SetValue(Grid.RowProperty, row);
            element.SetValue(Grid.ColumnProperty, column);
            // Adds the element only while it has no parent, so ArrangeParts can be called again
            // without adding it twice. An element that already has another parent is only given a
            // new row and column here; it is not moved.
            if (element.Parent == null)
            {
                _root.Children.Add(element);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> value used to paint the background of the empty cell at the bottom-right corner of a <see cref="C1FlexGrid"/> control.
        /// </summary>
        public Brush BottomRightCellBackground
        {
            get { return (Brush)GetValue(BottomRightCellBackgroundProperty);}
            set { SetValue(BottomRightCellBackgroundProperty, value);}
        }

        private static void OnBottomRightCellBackgroundChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            ((C1FlexGrid)dp).RecreateBottomRightCell();
        }

        /// <summary>
        /// The corner cell is rebuilt instead of restyled, so the factory builds it again with the
        /// new background. The order matters: remove it from the grid, dispose of it, create the
        /// new one, then place it.
        /// </summary>
        private void RecreateBottomRightCell()
        {
            if (_root != null)
            {
                var factory = GetCellFactory();
                _root.Children.Remove(bottomRightCell);
                factory.DisposeCell(this, CellType.BottomRight, bottomRightCell);
                this.bottomRightCell = factory.CreateCell(this, CellType.BottomRight, CellRange.Empty);
                PlaceInGrid(bottomRightCell, 3, 2);
            }
        }

        #endregion RowHeaders/ColumnHeaders visibility

        #region Handling layout

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The footer panel is collapsed unless it has at least one row and one column, so an
            // empty footer takes up no height.
            columnFooterPanel.Visibility = columnFooterPanel.Rows.Count > 0 && columnFooterPanel.Columns.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

            // arrange
            var sz = base.ArrangeOverride(finalSize);

            // fix scroll position
            if (_root != null)
            {
                UpdateHeadersVisibility();
                // Leaves room for the tree or group indent: one TreeIndent per group level, plus
                // one. For example, with MaxGroupLevel 1 and TreeIndent 14, the offset is (1 + 1)
                // * 14 = 28.
                cellPanel.HorizontalOffset = (Rows.MaxGroupLevel + 1) * TreeIndent;
                foreach (GridPanel gp in new GridPanel[] { columnHeaderPanel, rowHeaderPanel, cellPanel, topLeftPanel, columnFooterPanel, bottomLeftPanel })
                    gp.InvalidateArrange();
                _root.InvalidateArrange();
                // The scroll bars are updated before the position is clamped below, so their
                // Maximum values reflect the new size.
                UpdateScrollBars(false);

                if (horizontalScrollBar != null && verticalScrollBar != null)
                {
                    // keep position if possible
                    Point pos = ScrollPosition;
                    // ScrollPosition is zero or negative; it is the negated scroll offset. If
                    // content shrank so the old offset is now past the end, the offset is pulled
                    // back to the new Maximum. For example, with pos.X = -500 and Maximum = 300,
                    // pos.X becomes -300.
                    if (-pos.X > horizontalScrollBar.Maximum)
                        pos.X = -horizontalScrollBar.Maximum;
                    if (-pos.Y > verticalScrollBar.Maximum)
                        pos.Y = -verticalScrollBar.Maximum;

                    // set position again
                    if (pos != ScrollPosition)
                    {
                        ScrollPosition = pos;
                    }
                }
            }

            // done
            return sz;
        }

        /// <summary>
        /// Keeps the overlay's clip the same size as the overlay, then draws the frozen-column and
        /// frozen-row lines offset by whichever headers are visible.
        /// </summary>
        private void UpdateFrozenLines(object sender, EventArgs e)
        {
            (overlayCanvas.Clip as RectangleGeometry).Rect = new Rect(0d, 0d, overlayCanvas.ActualWidth, overlayCanvas.ActualHeight);
            double leftOff = RowHeaders.Visibility == Visibility.Visible ? RowHeaders.ActualWidth : 0d;
            double topOff = ColumnHeaders.Visibility == Visibility.Visible ? ColumnHeaders.ActualHeight : 0d;
            // The vertical frozen-column line is shown only when there are no row details.
            if (Columns.Frozen > 0 && CachedRowDetailsTemplate == null)
            {
                double x = Columns.GetFrozenSize() + leftOff;
                dropLineStart.X1 = dropLineStart.X2 = x;
                // Line lengths are capped at 60000 so that a very large cell panel does not
                // produce an oversized line.
                dropLineStart.Y2 = Math.Min(60000d, Cells.ActualHeight + topOff);
                dropLineStart.Stroke = FrozenLinesBrush;
                dropLineStart.Visibility = Visibility.Visible;
            }
            else
            {
                dropLineStart.Visibility = Visibility.Collapsed;
            }
            if (Rows.Frozen > 0)
            {
                double y = Rows.GetFrozenSize() + topOff;
                dropLineEnd.Y1 = dropLineEnd.Y2 = y;
                dropLineEnd.X2 = Math.Min(60000d, Cells.ActualWidth + leftOff);
                dropLineEnd.Stroke = FrozenLinesBrush;
                dropLineEnd.Visibility = Visibility.Visible;
            }
            else
            {
                dropLineEnd.Visibility = Visibility.Collapsed;
            }
            // The marquee shares the overlay, so it is refreshed in the same pass.
            UpdateMarquee();
        }

        /// <summary>
        /// Draws the dashed marquee around the selection, widened to take in the full extent of any
        /// merged cells it touches. It is collapsed when the selection is out of bounds, when the
        /// grid is empty, or when the rectangle or the viewport has no area.
        /// </summary>
        internal void UpdateMarquee()
        {
            if (ShowMarquee && IsRangeInBounds(Selection) && Rows.Count > 0 && Columns.Count > 0)
            {
                Rect r = new Rect();
                double leftOff = 0d;
                double topOff = 0d;
                leftOff = RowHeaders.Visibility == Visibility.Visible ? RowHeaders.ActualWidth : 0d;
                topOff = ColumnHeaders.Visibility == Visibility.Visible ? ColumnHeaders.ActualHeight : 0d;
                CellRange cr = rowStore.GetUnifiedMergedRange(Selection, true);
                r = GetRangeRect(cr);
                Size vp = overlayCanvas.RenderSize;
                if (IsRangeInBounds(cr) && r.Width > 0 && r.Height > 0 && vp.Width > 0 && vp.Height > 0)
                {
                    double leftView = leftOff;
                    double topView = topOff;
                    double thick = marqueeRectangle.StrokeThickness;
                    // The rectangle grows by the stroke thickness and shifts by half of it, plus
                    // 0.5, so the stroke falls outside the cells instead of covering their edges.
                    // For example, with thick = 2 and a cell at (10, 20) of size 50x20, the result
                    // is (8.5, 18.5) with size 52x22, before the header offsets are added.
                    r = new Rect(leftView + r.X - thick / 2 - 0.5, topView + r.Y - thick / 2 - 0.5, r.Width + thick, r.Height + thick);
                    marqueeRectangle.SetValue(Canvas.LeftProperty, r.X);
                    marqueeRectangle.SetValue(Canvas.TopProperty, r.Y);                 
                    // Size is clipped to what remains of the viewport past the left and top edges,
                    // and never goes below 0.
                    marqueeRectangle.Width = Math.Min(r.Width, Math.Max(0, vp.Width - r.X));
                    marqueeRectangle.Height = Math.Min(r.Height, Math.Max(0, vp.Height - r.Y));
                    marqueeRectangle.Stroke = MarqueeColor;
                    marqueeRectangle.Visibility = Visibility.Visible;
                }
                else
                {
                    marqueeRectangle.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                marqueeRectangle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Each cell of the range is grown to its merged range, so the bounds cover whole merged
        /// blocks. The loop goes over the original range's cells, even though cr is being widened
        /// inside it.
        /// </summary>
        internal Rect GetRangeRect(CellRange cr)
        {
            foreach (CellRange a in cr.Cells)
            {
                var mc = GetMergedCellRange(cellPanel, a);
                cr = cr.Union(mc);
            }
            return cellPanel.GetCellBounds(cr, true, true);
        }

        #endregion

        #region Handling data and color changes

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Aggregates are reset only when the source is cleared; other collection changes leave
            // them as they are.
            if (ItemsSource == null)
            {
                ResetColumnAggregates(null, false);
            }
        }

        /// <summary>
        /// A change to the foreground or background against the cached brushes calls for a full
        /// invalidate. Otherwise a new measure pass is requested only when the grid has rows,
        /// columns and size but its cell cache is empty, so the cells get built.
        /// </summary>
        private void OnColorsChanged(object sender, EventArgs e)
        {
            if (this.Foreground != CachedForegroundBrush || this.Background != CachedBackgroundBrush)
            {
                this.Invalidate();
            }
            else
            {
                if (ViewRange.IsValid && Rows.Count > 0 && Columns.Count > 0 && Cells.IsCellCacheEmpty() && Rows.GetTotalSize() > 0 && Columns.GetTotalSize() > 0)
                {
                    InvalidateMeasure();
                }
            }
        }

        #endregion

        #region Automation

        /// <summary>
        /// Loads the automation peer types by reflection from a separate assembly. Its name is
        /// built from this assembly's full name, with the simple name replaced, so the version,
        /// culture and key token must match. If that assembly is absent, no peer is created.
        /// </summary>
        internal static class AutomationPeerLoader
        {
            private static Assembly loadedAssembly = null;
            private static bool assemblyLoadAttempted = false;
            private static readonly string AutomationNamespace = "C1.WPF.Automation";
            private static readonly string AssemblyPrefix = "C1.WPF.Automation";

            public static AutomationPeer CreateAutomationPeer(object owner, Type ownerType)
            {
                AutomationPeer peer = null;

                var parts = ownerType.Assembly.FullName.Split(',');
                parts[0] = $"{AssemblyPrefix}{".4.6.2"}";

                if (!assemblyLoadAttempted)
                {
                    // The flag is set before the load, so a failed load is tried only once per
                    // process. Every later call returns null because loadedAssembly stays null.
                    assemblyLoadAttempted = true;

                    string name = string.Join(", ", parts);
                    try
                    {
                        loadedAssembly = Assembly.Load(name);
                    }
                    catch
                    {
                        return peer;
                    }
                }

                if (loadedAssembly == null)
                    return null;

                // Peer types are found by convention: the namespace plus the owner type's name
                // plus "AutomationPeer". A missing type, or a constructor that throws, gives null.
                var typeName = $"{AutomationNamespace}.{ownerType.Name}AutomationPeer";
                var type = loadedAssembly.GetType(typeName);
                if (type == null)
                    return peer;
                
                try
                {
                    peer = Activator.CreateInstance(type, owner) as AutomationPeer;
                }
                catch { }

                return peer;
            }

            /// <summary>
            /// Same as the overload above, but the peer is named by autoPeerTypeName instead of the
            /// owner's type name. Both overloads share one load attempt.
            /// </summary>
            public static AutomationPeer CreateAutomationPeer(object owner, Type ownerType, string autoPeerTypeName)
            {
                AutomationPeer peer = null;

                var parts = ownerType.Assembly.FullName.Split(',');
                parts[0] = $"{AssemblyPrefix}{".4.6.2"}";

                if (!assemblyLoadAttempted)
                {
                    assemblyLoadAttempted = true;

                    string name = string.Join(", ", parts);
                    try
                    {
                        loadedAssembly = Assembly.Load(name);
                    }
                    catch
                    {
                        return peer;
                    }
                }

                if (loadedAssembly == null)
                    return null;

                var typeName = $"{AutomationNamespace}.{autoPeerTypeName}AutomationPeer";
                var type = loadedAssembly.GetType(typeName);
                if (type == null)
                    return peer;

                try
                {
                    peer = Activator.CreateInstance(type, owner) as AutomationPeer;
                }
                catch { }

                return peer;
            }
        }

        #endregion Automation

        #region Clipboard

        /// <summary>
        /// Holds the target range of a paste. A row or column counts only if it lies within the
        /// range, ends included, and is visible, so hidden rows and columns are skipped.
        /// </summary>
        private sealed class ClipboardPasteContext
        {
            public CellRange Range;

            internal bool IsRowInRange(Row row)
            {
                return row.Index >= Range.TopRow && row.Index <= Range.BottomRow && row.Visible;
            }

            internal bool IsColumnInRange(Column column)
            {
                return column.Index >= Range.LeftColumn && column.Index <= Range.RightColumn && column.Visible;
            }
        }

        #endregion Clipboard
    }
}

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using C1.Util;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Manage a collection of cell UIElement.
    /// </summary>
    public class GridPanel : Panel
    {
        AutomationPeer _automationPeer;
        /// <summary>
        /// Creates the automation peer for this panel.
        /// </summary>
        /// <returns>AutomationPeer object</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_automationPeer == null)
            {
                // The loader may return null, in which case the base peer is used; a null result
                // is retried on the next call because the field stays null.
                _automationPeer = C1FlexGrid.AutomationPeerLoader.CreateAutomationPeer(this, typeof (GridPanel), "C1FlexGridPanel");
            }
            return _automationPeer ?? base.OnCreateAutomationPeer();
        }

        /// <summary>
        /// Cells are keyed by their merged range, so one element covers a whole merged block and
        /// the map never holds two elements for the same range.
        /// </summary>
        C1FlexGrid _grid;
        RowCollection _rows;
        ColumnCollection _cols;
        CellRange _visibileRange;
        CellType _cellType;
        bool _bUpdatingCell;
        Point _scrollOffset;
        CellElementMap _cells;

        /// <summary>
        /// Flags: the values combine bitwise, and All is the union of the three single targets.
        /// </summary>
        [Flags]
        internal enum InvalidateTarget
        {
            Cells = 1,
            Frozen = 2,
            SortSymbols = 4,
            All = (Cells | Frozen | SortSymbols)
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridPanel"/> class.
        /// </summary>
        /// <param name="grid">The grid object.</param>
        /// <param name="cellType">Type of the cell.</param>
        /// <param name="nRows">The n rows.</param>
        /// <param name="nCols">The n cols.</param>
        internal GridPanel(C1FlexGrid grid, CellType cellType, int nRows, int nCols)
            : base()
        {
            // The cell map and the empty visible range must exist before the collections are
            // created, because their change handlers invalidate cells and recompute the view
            // range.
            _grid = grid;
            _cellType = cellType;
            _cells = new CellElementMap();
            _visibileRange = CellRange.Empty;

            _rows = new RowCollection(this, nRows);
            _rows.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
            _cols = new ColumnCollection(this, nCols);
            _cols.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(GridPanel_IsEnabledChanged);

            // overrides FlexGridCell default alignment
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            VerticalAlignment = System.Windows.VerticalAlignment.Top;
        }

        void GridPanel_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Re-runs layout so cells pick up the new enabled state.
            UpdateLayout();
        }

        #region Object model

        /// <summary>
        /// Gets the <see cref="C1FlexGrid"/> that owns the panel.
        /// </summary>
        public C1FlexGrid Grid
        {
            get { return _grid; }
        }
        /// <summary>
        /// Gets or sets the collection of <see cref="Row"/> objects in the panel.
        /// </summary>
        public RowCollection Rows
        {
            get { return _rows; }
            set
            {
                // Unhook the old collection before swapping so its later changes no longer
                // invalidate this panel.
                if(_rows != null)
                    _rows.CollectionChanged -= Items_CollectionChanged;
                _rows = value;
                if (_rows != null)
                    _rows.CollectionChanged += Items_CollectionChanged;
                // Every cached element is keyed by indexes into the old collection, so all of them
                // are dropped and rebuilt on the next arrange.
                _cells.Clear();
                Children.Clear();
            }
        }
        /// <summary>
        /// Gets or sets the collection of <see cref="Column"/> objects in the panel.
        /// </summary>
        public ColumnCollection Columns
        {
            get { return _cols; }
            set
            {
                if (_cols != null)
                    _cols.CollectionChanged -= Items_CollectionChanged;
                // Same rules as the Rows setter: unhook the old collection, hook the new one, then
                // drop all cached cells, which are keyed by old indexes.
                _cols = value;
                if (_cols != null)
                    _cols.CollectionChanged += Items_CollectionChanged;

                _cells.Clear();
                Children.Clear();
            }
        }
        /// <summary>
        /// Gets the <see cref="CellType"/> of the panel.
        /// </summary>
        public CellType CellType
        {
            get { return _cellType; }
        }
        #endregion

        #region Layout
        /// <summary>
        /// The collection's Layout result is the total extent that MeasureOverride and
        /// ArrangeOverride report.
        /// </summary>
        double calcHeight()
        {
            return _rows.Layout();
        }
        double calcWidth()
        {
            return _cols.Layout();
        }

        /// <summary>
        /// Determines whether a point on a panel portion lies within the bounds of the grid.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        /// <returns><see cref="HitTestInfo"/> object that indicates the row, column and row/columns span of the point passed.</returns>
        public HitTestInfo HitTest(RoutedEventArgs e)
        {
            return new HitTestInfo(this, e);
        }

        /// <summary>
        /// Calculates the ideal width of a column based on its content.
        /// </summary>
        /// <param name="col">The column index.</param>
        /// <param name="extra">An extra amount to add to the calculated width.</param>
        /// <param name="allCells">Whether to measure all cells (including those that are not rendered).</param>
        /// <returns>The calculated column width.</returns>
        public double AutoSizeColumn(int col, double extra, bool allCells)
        {
            // Starts at -1 so that, when no cell is measured (no visible rows or no cached cells),
            // Math.Ceiling returns -1.
            double max = -1;
           
            // measure all cells in this column, using a dummy cell
            if (allCells)
            {
                // The view range is widened to the whole grid so cells created for measuring are
                // built as if visible; UpdateViewRange at the end restores the real range.
                _visibileRange = new CellRange(0, 0, Rows.Count - 1, Columns.Count - 1);
                if (_grid.CachedAllowMerging != AllowMerging.None)
                {// take merged ranges into account when merging is enabled
                    for (int r = 0; r < Rows.Count; r++)
                    {
                        double h = Rows[r].ActualHeight;
                        // Rows with zero height are hidden and do not count toward the width.
                        if (h > 0)
                        {
                            CellRange merged = _grid.GetMergedCellRange(this, new CellRange(r, col));
                            double height = h;
                            if (merged.RowSpan > 1)
                            {
                                // A merged cell is measured at the height of all rows it spans, so
                                // wrapping text is laid out as it would be on screen.
                                height = 0;
                                for (int row = merged.Row; row <= merged.Row2; row++)
                                {
                                    height += Rows[row].ActualHeight;
                                }
                            }
                            var s = MeasureCell(r, col, double.PositiveInfinity, height);
                            // The width of a merged cell is split evenly across its columns; e.g.
                            // 300 over a span of 3 counts as 100 plus extra for this column.
                            max = Math.Max(max, s.Width / merged.ColumnSpan + extra);
                        }
                    }
                }
                else
                {
                    // Fast path: plain TextBlocks estimate the widest text, and only that one row
                    // is measured with a real cell.
                    if ((_grid.CellFactory is ICustomCellRender) && !(_grid.CellFactory as ICustomCellRender).RequireMeasureByLayout())
                    {
                        Column column = _grid.Columns[col];
                        int maxLength = 0;
                        int ix = -1;
                        TextBlock tb = new TextBlock();
                        // The TextBlock must be in the visual tree so it measures with the
                        // inherited font settings.
                        _grid.Cells.Children.Add(tb);
                        for (int i = 0; i < Rows.Count; i++)
                        {
                            if (Rows[i].ActualHeight > 0)
                            {
                                string s = Rows[i].GetDataFormatted(column);
                                // Texts more than 25 characters shorter than the longest seen so
                                // far are skipped without measuring; e.g. with a maximum of 40, a
                                // 14-character text is skipped while a 15-character one is still
                                // measured.
                                if (s.Length + 25 >= maxLength)
                                {
                                    maxLength = Math.Max(maxLength, s.Length);
                                    tb.Text = s;                                    
                                    tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                                    Size desired = tb.DesiredSize;
                                    if (desired.Width > max)
                                    {
                                        desired = tb.DesiredSize;
                                        max = desired.Width;
                                        ix = i;
                                    }
                                }
                            }
                        }
                        _grid.Cells.Children.Remove(tb);
                        if (ix > -1)
                        {
                            // The winning row is measured with a real cell, so padding and
                            // templates are included; extra is added only here.
                            Size desired = MeasureCell(ix, col, double.PositiveInfinity, Rows[ix].ActualHeight);
                            max = desired.Width + extra;
                        }
                    }
                    else
                    {
                        double calculatedWidth = 0;
                        for (int i = 0; i < Rows.Count; i++)
                        {
                            double h = Rows[i].ActualHeight;
                            if (h > 0)
                            {
                                var desired = MeasureCell(i, col, double.PositiveInfinity, h);
                                calculatedWidth = desired.Width + extra;
                                if (calculatedWidth > max)
                                {
                                    max = calculatedWidth;
                                }
                            }
                        }                        
                    }                    
                }
                UpdateViewRange();
            }
            else
            {
                // Without allCells only the elements currently created (the visible ones) are
                // measured.
                foreach (var r in _cells.Keys)
                {
                    if (r.Column == col)
                    {
                        FrameworkElement fe = _cells[r];
                        if (fe != null)
                        {
                            // The element's MaxHeight is passed as the available height.
                            var avail = MeasureChild(fe, new Size(double.PositiveInfinity, fe.MaxHeight));
                            max = Math.Max(max, avail.Width / r.ColumnSpan + extra);
                        }
                    }
                }
            }
            return Math.Ceiling(max);
        }

        /// <summary>
        /// Calculates the ideal height of a row based on its content.
        /// </summary>
        /// <param name="row">The row index.</param>
        /// <param name="extra">An extra amount to add to the calculated height.</param>
        /// <param name="allCells">Whether to measure all cells (including those that are not rendered).</param>
        /// <returns>The calculated row height.</returns>
        public double AutoSizeRow(int row, double extra, bool allCells)
        {
            // Starts at -1 so the result is -1 when nothing is measured.
            double max = -1;
            // measure all cells in this row, using a dummy cell
            if (allCells)
            {
                for (int c = 0; c < Columns.Count; c++)
                {
                    double w = Columns[c].ActualWidth;
                    if (w > 0)
                    {
                        CellRange merged = _grid.GetMergedCellRange(this, new CellRange(row, c));
                        double width = w;
                        // A merged cell is measured at the summed width of its columns, so
                        // wrapping matches the on-screen width.
                        if (merged.ColumnSpan > 1)
                        {
                            width = 0;
                            for (int col = merged.Column; col <= merged.Column2; col++)
                            {
                                width += Columns[col].ActualWidth;
                            }
                        }
                        // An element already created for the merged range is reused instead of
                        // building a temporary cell.
                        var e = _cells.ContainsKey(merged) ? _cells[merged] : null;
                        var desired = e != null ? MeasureChild(e, new Size(width, double.PositiveInfinity)) : MeasureCell(row, c, width, double.PositiveInfinity);
                        // The height is split evenly across the rows the merged range spans.
                        max = Math.Max(max, desired.Height / merged.RowSpan + extra);
                    }
                }
            }
            else
            {
                foreach (var r in _cells.Keys)
                {
                    if (r.Row == row)
                    {
                            FrameworkElement fe = _cells[r];
                            double width = fe.MaxWidth;
                            // With wrapping on, the column's actual width is used so the text
                            // wraps as displayed; otherwise the element's MaxWidth is used.
                            if ((Columns[r.Column].HeaderTextWrapping ?? false) || (Columns[r.Column].TextWrapping ?? false))
                                width = Columns[r.Column].ActualWidth;

                            if (fe != null)
                            {                                
                                var avail = MeasureChild(fe, new Size(width, double.PositiveInfinity));
                                max = Math.Max(max, avail.Height / r.RowSpan + extra);
                            }
                    }
                }
            }
            return Math.Ceiling(max);
        }

        /// <summary>
        /// Gets the rectangle of a cell.
        /// </summary>
        /// <param name="rng">The rng.</param>
        /// <returns>The the rectangle regarding to the row and column passed in.</returns>
        public Rect GetCellRect(CellRange rng)
        {
            return GetCellBounds(rng, false, true);
        }
        /// <summary>
        /// Gets the rectangle of a cell.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="col">The col.</param>
        /// <returns>The the rectangle regarding to the row and column passed in.</returns>
        public Rect GetCellRect(int row, int col)
        {
            return GetCellBounds(row, col, false, true);
        }
        /// <summary>
        /// Gets the cell element.
        /// </summary>
        /// <param name="rng">The cell range.</param>
        /// <returns>The cell element in the range passed.</returns>
        public System.Windows.FrameworkElement GetCellElement(CellRange rng)
        {
            System.Windows.FrameworkElement fe = null;
            _cells.TryGetValue(rng, out fe);
            return fe;
        }
        #endregion

        #region cell[] indexers
        /// <summary>
        /// Gets or sets the <see cref="object"/> value regarding to the <see cref="Row"/> and <see cref="Column"/> passed
        /// </summary>
        /// <value>The raw data in the cell.</value>
        public object this[int row, Column col]
        {
            get { return _rows[row][col]; }
            set
            {
                _rows[row][col] = value;
                if (this.CellType != CellType.Cell)
                    Invalidate(new CellRange(row, col.Index));
            }
        }
        /// <summary>
        /// Gets or sets the <see cref="object"/> value regarding to the index of <see cref="Row"/> and <see cref="Column"/> passed
        /// </summary>
        /// <value>The raw data in the cell.</value>
        public object this[int row, int col]
        {
            get { return this[row, Columns[col]]; }
            set { this[row, Columns[col]] = value; }
        }
        /// <summary>
        /// Gets or sets the <see cref="object"/> value regarding to the index of <see cref="Row"/> and the column name passed
        /// </summary>
        /// <value>The raw data in the cell.</value>
        public object this[int row, string colName]
        {
            get { return this[row, Columns[colName]]; }
            set { this[row, Columns[colName]] = value; }
        }
        /// <summary>
        /// Gets the <see cref="object"/> value after formatting regarding to the index of <see cref="Row"/> and <see cref="Column"/> passed
        /// </summary>
        /// <returns>The data after formatting in the cell.</returns>
        public object GetDataFormatted(int row, int col)
        {
            return Rows[row].GetDataFormatted(Columns[col]);
        }
        internal object GetUnboundData(int row, int col)
        {
            return Rows[row].GetCellUnboundValue(Columns[col]);
        }
        internal object GetFormattedData(int row, Column col)
        {
            return Rows[row].GetDataFormatted(col);
        }

        /// <summary>
        /// Gets an object value regarding to the index of <see cref="Row"/> and <see cref="Column"/> passed
        /// </summary>
        public object GetDataRaw(int row, int col)
        {
            return Rows[row].GetDataRaw(Columns[col]);
        }
        #endregion

        #region cell management

        /// <summary>
        /// Notifies the grid that all cells have changed in value.
        /// </summary>
        public void Invalidate()
        {
            Invalidate(CellRange.Empty);
        }
        /// <summary>
        /// Notifies the grid that some cells have changed in value.
        /// </summary>
        public void Invalidate(CellRange rng)
        {
            InvalidateCells(rng, InvalidateTarget.All);
        }

        internal void InvalidateCells(CellRange rng, InvalidateTarget options)
        {
            // Set by RefreshCellEditors so state updates to cells do not recreate the cells being
            // updated.
            if (_bUpdatingCell)
                return;

            // SortSymbols alone means only the cells that show sort symbols are recreated.
            bool bRefresh = options == InvalidateTarget.SortSymbols;
            // With the Frozen bit set, cells are recreated even in rows that have no data index
            // and are not group rows.
            bool bNonMerged = (options & InvalidateTarget.Frozen) == InvalidateTarget.Frozen;

            // A range with only a row or only a column is widened to the full width or height;
            // e.g. row 5 with column -1 becomes row 5, columns 0 to Count-1.
            if (rng.Row > -1 || rng.Column > -1)
            {
                if (rng.Row < 0)
                {
                    rng.Row = 0;
                    rng.Row2 = Rows.Count - 1;
                }
                if (rng.Column < 0)
                {
                    rng.Column = 0;
                    rng.Column2 = Columns.Count - 1;
                }
            }

            {   // optimization: ignore updates on non-visible cells
                // A fully invalid range (Invalidate()) means everything and skips this check.
                if (rng.IsValid)
                {
                    if (!ViewRange.Intersects(rng) && !_cols.IsFrozen(rng.LeftColumn) && !_rows.IsFrozen(rng.TopRow))
                        return;
                }
            }
            // Keys are collected first and removed afterwards, because DisposeCell changes the map
            // being enumerated.
            List<CellRange> cells = new List<CellRange>();
            int prevRow = -1;
            bool cellInRow = false;
            ICellFactory cellFactory = _grid.GetCellFactory();
            var cf = cellFactory as CellFactory;
            foreach (var k in _cells.Keys)
            {
                bool isRow = (cf != null && cf.IsSortSymbolRow(_grid, k));
                if (bRefresh && !isRow)
                    continue;
                if (!bNonMerged)
                {
                    if (prevRow != k.Row)
                    {
                        prevRow = k.Row;
                        // Only evaluated when the row changes, which assumes keys for the same row
                        // are enumerated together.
                        cellInRow = Rows[k.Row].DataIndex != -1 || Rows[k.Row] is GroupRow;
                    }
                    if (!cellInRow && !(bRefresh && isRow))
                        continue;
                }

                // Invalid keys and an invalid range always match, so Invalidate() with no range
                // disposes every cached cell.
                if (!k.IsValid || !rng.IsValid || k.Intersects(rng))
                {
                    cells.Add(k);
                }
            }

            for (int i = 0; i < cells.Count; i++)
                DisposeCell(cells[i], cellFactory);

            // if no cells to update, invalidate the panel anyway
            if (cells.Count == 0)
            {
                InvalidateArrange();
                UpdateViewRange();
            }
        }

        internal bool IsCellCacheEmpty()
        {
            return _cells.Count == 0;
        }

        /// <summary>
        /// Builds a throwaway cell, measures it inside the panel so styles and inheritance apply,
        /// then removes it and hands it back to the factory.
        /// </summary>
        Size MeasureCell(int row, int col, double width, double height)
        {
            ICellFactory cellFactory = _grid.GetCellFactory();
            FrameworkElement cell = cellFactory.CreateCell(_grid, this.CellType, new CellRange(row, col));
            Children.Add(cell);
            cell.UpdateLayout();
            cell.Measure(new Size(width, height));
            Size desired = cell.DesiredSize;
            Children.Remove(cell);
            cellFactory.DisposeCell(_grid, this.CellType, cell);
            return desired;
        }

        internal Point ScrollOffset
        {
            get { return _scrollOffset; }
            set
            {
                // Negative left offsets may occur when the grid tries to keep
                // the cell focus visible during horizontal scrolling.
                if (value.X > 0)
                    value.X = 0;
                if (value.Y > 0)
                    value.Y = 0;

                // Arrange and view-range work runs only when the offset really changes.
                if (value != _scrollOffset)
                {
                    _scrollOffset = value;
                    InvalidateArrange();
                    UpdateViewRange();
                }
            }
        }

        internal bool UpdateViewRange()
        {
            CellRange rng = _visibileRange; // save current visible range

            _visibileRange = ComputeViewRange(ScrollOffset);
            if (_visibileRange != rng)
            {
                InvalidateArrange();
                // Returns true only when the visible range changed, after scheduling a re-arrange.
                return true;
            }
            return false;
        }

        internal CellRange ViewRange
        {
            get
            {
                return _visibileRange;
            }
        }

        internal CellRange ComputeViewRange(Point offset)
        {
            // DesiredSize is used as the viewport, so this depends on the last measure pass.
            var size = DesiredSize;
            double w = _cols.GetFrozenSize();
            double h = _rows.GetFrozenSize();

            CellRange rng = new CellRange(_rows.Frozen, _cols.Frozen);
            // Frozen rows and columns are always shown; scrolling picks the rows below them. E.g.
            // with 40 px frozen and offset.Y = -100, the first scrolled row is the one at 140.
            if (h < size.Height)
            {
                rng.Row = _rows.GetItemAt(h - offset.Y);
                // The last row is capped at Count-1 when the viewport reaches past the content.
                rng.Row2 = Math.Min(_rows.GetItemAt(size.Height - offset.Y - 1), _rows.Count - 1);
            }
            if (w < size.Width)
            {
                rng.Column = _cols.GetItemAt(w - offset.X);
                rng.Column2 = Math.Min(_cols.GetItemAt(size.Width - offset.X - 1), _cols.Count - 1);
            }
            return rng;
        }

        internal Rect GetCellBounds(CellRange rng, bool adjustClipMargin, bool adjustWidthLimit)
        {
            if (rng.IsValid && Rows[rng.TopRow] is DetailRow && _grid.CachedAreRowDetailsFrozen)
            {
                // Frozen row details span the full width but are clipped to the visible width of
                // the horizontal scroll area.
                Rect r1 = GetCellBounds(rng.TopRow, rng.LeftColumn, true, adjustWidthLimit);
                Rect r2 = GetCellBounds(rng.BottomRow, rng.RightColumn, true, adjustWidthLimit);
                r1.Union(r2);

                r1.Width = Math.Min(r1.Width, _grid.HorizontalScrollBarPart2.ViewportSize);
                return r1;
            }
            else
            {
                Rect r = GetCellBounds(rng.TopRow, rng.LeftColumn, adjustClipMargin, adjustWidthLimit);
                if (!rng.IsSingleCell)
                {
                    Rect r2 = GetCellBounds(rng.BottomRow, rng.RightColumn, adjustClipMargin, adjustWidthLimit);
                    r.Union(r2);
                }
                return r;
            }
        }

        internal Rect GetCellBounds(int row, int col, bool adjustClipMargin, bool adjustWidthLimit)
        {
            // Negative indexes are clamped to 0; indexes past the end give Rect.Empty.
            if (col < 0)
                col = 0;
            if (row < 0)
                row = 0;
            if (row >= Rows.Count || col >= Columns.Count)
                return Rect.Empty;

            Row r = Rows[row];
            if (r is DetailRow)
            {
                // find DetailRow's height using the current detail element as cell is virtualized.
                int lastCol = 0;
                FrameworkElement f = GetCellElement(new CellRange(row, lastCol, row, _grid.Columns.Count - 1));
                // A height of -1 means the detail height is unknown; it is taken from the
                // element's measured height.
                if (f != null && r.Height == -1)
                {
                    if (!f.IsLoaded)
                    {
                        // An element that is not loaded yet cannot measure correctly, so measuring
                        // is deferred to its Loaded event.
                        f.Loaded += F_Loaded;
                    } 
                    else 
                    {
                        // The explicit Height set by arrange is cleared so the element reports its
                        // natural height.
                        f.ClearValue(FrameworkElement.HeightProperty);
                        f.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                        if (f.DesiredSize.Height > r.Height)
                            r.Height = f.DesiredSize.Height;
                    }
                }

            }

            // Frozen cells ignore the scroll offset so they stay in place.
            double x = this.Columns.IsFrozen(col) ? 0 : ScrollOffset.X;
            double y = this.Rows.IsFrozen(row) ? 0 : ScrollOffset.Y;

            // Group rows in the cell panel also ignore horizontal scrolling, so their header stays
            // visible.
            if (adjustWidthLimit && this.CellType == CellType.Cell && r.IsGroupLayout)
                x = 0;

            Rect rc = new Rect(
                _cols.GetItemPosition(col) + x,
                _rows.GetItemPosition(row) + y,
                _cols.GetItemSize(col),
                _rows.GetItemSize(row)
                );

            if (adjustClipMargin)
            {
                // A scrolled cell partly under frozen rows is cut at the frozen edge; e.g. Y=20,
                // height 30, with 40 px frozen gives Y=40, height 10. Height never drops below 0.
                if (!this.Rows.IsFrozen(row))
                {
                    double fr = this.Rows.GetFrozenSize();
                    if (rc.Y < fr)
                    {
                        double b = rc.Bottom;
                        rc.Y = fr;
                        rc.Height = Math.Max(0, b - rc.Y);
                    }
                }

                if (!this.Columns.IsFrozen(col))
                {
                    double fr = this.Columns.GetFrozenSize();
                    if (rc.X < fr)
                    {
                        double r2 = rc.Right;
                        rc.X = fr;
                        rc.Width = Math.Max(0, r2 - rc.X);
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Puts the editor in place of the cell element of the range being edited.
        /// </summary>
        internal void ShowCellEditor(FrameworkElement editor, CellRange rng)
        {
            RefreshCell(editor, rng);
        }

        void F_Loaded(object sender, RoutedEventArgs e)
        {
            var f = sender as FrameworkElement;
            // Unhooked first so the handler runs once per element.
            f.Loaded -= F_Loaded;
            var g = new CellRange(f);
            // Resets the height to -1 so the next bounds call measures the now-loaded detail
            // element.
            Rows[g.Row].Height = -1;
            InvalidateArrange();
        }

        internal double HorizontalOffset
        {
            get { return _cols.HorizontalOffset; }
            set { _cols.HorizontalOffset = value; }
        }

        internal void RefreshCell(System.Windows.FrameworkElement fe, CellRange rng)
        {
            // The range is widened to its merged range, which is the key under which cells are
            // cached.
            rng = _grid.GetMergedCellRange(this, rng);
            DisposeCell(rng, _grid.GetCellFactory());
            SetCellElement(fe, rng);
            UpdateLayout();
        }
        #endregion

        #region callbacks
        void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateMeasure();
            // Any change other than Add refreshes everything, as does adding a single item before
            // the last visible one. Otherwise only cells from the new index onward are refreshed.
            if ((e.Action != NotifyCollectionChangedAction.Add)
                || (e.NewItems != null && e.NewItems.Count == 1 && (e.NewItems[0] is Row) &&
                e.NewStartingIndex < ViewRange.Row2) || (
                (e.NewItems[0] is Column) && e.NewStartingIndex < ViewRange.Column2))
                Invalidate();
            else
            {
                Invalidate(new CellRange(e.NewStartingIndex, -1));
            }
            UpdateViewRange();
        }
        #endregion

        #region overrides

        /// <summary>
        /// Provides the behavior for the Measure pass of layout.
        /// </summary>
        /// <param name="availableSize">The available size that this object can give to child objects.</param>
        /// <returns>
        /// The size that this object determines it needs during layout, based on its calculations of the allocated sizes for child objects.
        /// </returns>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            double h = calcHeight();

            return new Size(calcWidth(), h);
        }

        /// <summary>
        /// Provides the behavior for the Arrange pass of layout. 
        /// Classes can override this method to define their own Arrange pass behavior.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            // The view range must be current before choosing which cells to keep or create.
            UpdateViewRange();

            HashSet<CellRange> mergedRng = new HashSet<CellRange>();

            foreach (int row in Rows.GetIndexes(_visibileRange.TopRow, _visibileRange.BottomRow))
            {
                // Group rows always start at column 0 so their content stays anchored to the left.
                int col0 = Rows[row].IsGroupLayout ? 0 : _visibileRange.LeftColumn;
                foreach (int col in Columns.GetIndexes(col0, _visibileRange.RightColumn))
                {
                    // mergedRng will only record the highest level ranges.
                    CellRange cr = _grid.GetMergedCellRange(this, new CellRange(row, col));
                    mergedRng.Add(cr);
                }
            }

            // A Border active editor is kept alive even when it scrolls out of view, so editing
            // state is not lost.
            if (_grid != null && _grid.ActiveEditor != null && _grid.ActiveEditor is Border)
            {
                CellRange editor = _grid.EditorRange;
                if (this.CellType == CellType.Cell)
                    mergedRng.Add(editor);
            }

            // Cells outside the needed set are collected first and then disposed, since disposing
            // changes the map.
            List<CellRange> cellList = new List<CellRange>();
            foreach (CellRange key in _cells.Keys)
            {
                if (!mergedRng.Contains(key))
                {
                    cellList.Add(key);
                }
            }

            ICellFactory cf = _grid.GetCellFactory();

            for (int i = 0; i < cellList.Count; i++)
                DisposeCell(cellList[i], cf);

            var mouseOverMode = _grid.ActualMouseOverMode;
            foreach (CellRange key in mergedRng)
            {
                if (!_cells.ContainsKey(key))
                {
                    FrameworkElement fe = cf.CreateCell(_grid, _cellType, key);
                    // Mouse-over handlers are attached only when a mouse-over mode is active;
                    // DisposeCell always detaches them.
                    if (mouseOverMode != GridMouseOverMode.None)
                    {
                        fe.MouseEnter += new MouseEventHandler(Cell_MouseEnter);
                        fe.MouseLeave += new MouseEventHandler(Cell_MouseLeave);
                    }
                    SetCellElement(fe, key);
                }
            }

            int rowCount = this.Rows.Count;
            int colCount = this.Columns.Count;

            foreach (KeyValuePair<CellRange, FrameworkElement> kvp in _cells)
            {
                CellRange key = kvp.Key;
                FrameworkElement c = kvp.Value;
                // Elements whose range lies outside the current row or column count are hidden,
                // not positioned.
                if (key.Row < 0 || key.Row >= rowCount || key.Column < 0 || key.Column >= colCount)
                {
                    c.Visibility = Visibility.Collapsed;
                    continue;
                }

                Rect rc = GetCellRect(key);
                bool hasFrozen = (this.Rows.Frozen > 0 || this.Columns.Frozen > 0);

                if (hasFrozen)
                {
                    // The clip is reset on each arrange so a cell that leaves the frozen edge does
                    // not keep a stale clip.
                    c.Clip = null;

                    if (!Columns.IsFrozen(key.Column) || !this.Rows.IsFrozen(key.Row))
                    {
                        Rect rcClip = new Rect(0, 0, rc.Width, rc.Height);
                        if (!this.Columns.IsFrozen(key.Column))
                        {
                            double l = this.Columns.GetFrozenSize();
                            if (l > 0)
                                if (rc.X < l)
                                {
                                    // Clips the part of a scrolled cell lying under frozen
                                    // columns; e.g. X=10 with 50 px frozen hides the first 40 px.
                                    rcClip.X = l - rc.X;
                                }
                        }
                        if (!this.Rows.IsFrozen(key.Row))
                        {
                            double t = this.Rows.GetFrozenSize();
                            if (t > 0)
                                if (rc.Y < t)
                                {
                                    rcClip.Y = t - rc.Y;
                                }
                        }
                        if (rcClip.X > 0 || rcClip.Y > 0)
                        {
                            c.Clip = new System.Windows.Media.RectangleGeometry() { Rect = rcClip };
                        }
                    }
                }

                // The size is set explicitly so the element fills the whole cell rectangle,
                // including a merged span.
                c.Width = rc.Width;
                c.Height = rc.Height;
                c.Measure(new Size(rc.Width, rc.Height));
                c.Arrange(rc);
            }

            return new System.Windows.Size(calcWidth(), calcHeight());
        }

        /// <summary>
        /// Clears any explicit size temporarily so the element reports its natural size, then
        /// restores it.
        /// </summary>
        static Size MeasureChild(FrameworkElement fe, Size available)
        {
            double width = fe.Width;
            double height = fe.Height;
            fe.Width = double.NaN;
            fe.Height = double.NaN;
            fe.Measure(available);
            Size desired = fe.DesiredSize;
            fe.Width = width;
            fe.Height = height;
            return desired;
        }

        void SetCellElement(FrameworkElement fe, CellRange rng)
        {
            fe.SetValue(System.Windows.Controls.Grid.RowProperty, rng.TopRow);
            fe.SetValue(System.Windows.Controls.Grid.ColumnProperty, rng.LeftColumn);
            // Math.Abs keeps the span positive even if the range is stored with its corners
            // reversed.
            fe.SetValue(System.Windows.Controls.Grid.RowSpanProperty, Math.Abs(rng.RowSpan));
            fe.SetValue(System.Windows.Controls.Grid.ColumnSpanProperty, Math.Abs(rng.ColumnSpan));
            Children.Add(fe);
            _cells[rng] = fe;
        }

        /// <summary>
        /// Missing ranges are ignored. The element is detached from events, the map and Children
        /// before the factory gets it back, so the factory may reuse it.
        /// </summary>
        void DisposeCell(CellRange rng, ICellFactory cellFactory)
        {
            FrameworkElement fe;
            if (_cells.TryGetValue(rng, out fe))
            {
                fe.MouseEnter -= new MouseEventHandler(Cell_MouseEnter);
                fe.MouseLeave -= new MouseEventHandler(Cell_MouseLeave);
                _cells.Remove(rng);
                Children.Remove(fe);
                cellFactory.DisposeCell(_grid, _cellType, fe);
            }
        }

        void Cell_MouseLeave(object sender, MouseEventArgs e)
        {
            // -1,-1 clears the mouse-over state.
            _grid.UpdateMouseOver(-1, -1, CellType);
        }

        void Cell_MouseEnter(object sender, MouseEventArgs e)
        {
            CellRange rng = new CellRange(sender as FrameworkElement);
            _grid.UpdateMouseOver(rng.Row, rng.Column, CellType);
        }

        internal void RefreshCellEditors(CellRange keyRange)
        {
            try
            {
                // Blocks InvalidateCells during the update; the finally block clears the flag even
                // on return or exception.
                _bUpdatingCell = true;
                CellFactory cf = _grid.GetCellFactory() as CellFactory;
                if (cf == null)
                    return;
                foreach (var c in _cells)
                {
                    CellRange rng = c.Key;
                    if (rng.Intersects(keyRange))
                    {
                        Border b = c.Value as Border;
                        // The cell being edited is skipped so its editor is not restyled.
                        if (b != null && _grid.EditorRange != rng)
                        {
                            cf.ApplyCellState(_grid, _cellType, rng, b, false);
                        }
                    }
                }
            }
            finally
            {
                _bUpdatingCell = false;
            }
        }

        #endregion
    }
}

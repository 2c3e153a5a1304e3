/*
 * Measures and arranges the grid's virtualized rows and their details presenters inside a panel
 * clipped to its own size, using a GridContext that must be assigned before layout does any work.
 * MeasureOverride generates rows outward from the shared generator anchor, measuring row and
 * details presenters, adding or removing them as children and rebuilding RowRange. It repeats a
 * pass whenever CanAdvanceHorizontally or CanAdvanceVertically realigns the anchor because the
 * content does not fill the space. ArrangeOverride then recomputes merged cell ranges and star
 * column widths, stores column and row offsets into the row and column managers, and places and
 * clips each child at those offsets. The measure pass writes RowsInfo.AvailableSize and the
 * arrange pass writes RowsInfo.ArrangedSize, and the helper methods read these values back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace C1.WPF.DataGrid
{
    /// <summary>Represents a panel used to show rows in virtualized state.</summary>
    public class DataGridRowsPanel : RecyclingPanel
    {
        /// <summary>
        /// Cached peer, created on the first request and reused after that.
        /// </summary>
        private AutomationPeer _automationPeer;
        /// <summary>
        /// Shared layout state assigned through Context. While it is null, MeasureOverride returns
        /// an empty size and ArrangeOverride returns finalSize unchanged; DataGrid and the range
        /// properties would throw.
        /// </summary>
        private GridContext _context;

        /// <summary>Initializes a new instance of the panel.</summary>
        public DataGridRowsPanel()
        {
            // Only subscribes SizeChanged, so the clip rectangle follows every size change from
            // the start.
            DataGridRowsPanel_Loaded();
        }

        /// <summary>Returns automation peers.</summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The factory is asked again on each call until it returns a peer; a null result falls
            // back to the base peer without being cached.
            if (_automationPeer == null)
                _automationPeer = C1DataGrid.AutomationPeerFactory.CreateAutomationPeer(this, typeof(DataGridRowsPanel), "DataGridRowsPanel");
            return _automationPeer ?? base.OnCreateAutomationPeer();
        }

        private void DataGridRowsPanel_Loaded()
        {
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Set by the owning grid code; every layout member reads grid, model, anchor and viewport
        /// state through it.
        /// </summary>
        internal GridContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        /// <summary>Gets a reference to <see cref="C1DataGrid"/> associated with this panel.</summary>
        public C1DataGrid DataGrid
        {
            get { return Context.Grid; }
        }

        /// <summary>
        /// Rows realized by the last measure pass. MeasureOverride clears and refills it, and
        /// ArrangeOverride iterates it in sorted order.
        /// </summary>
        internal KeyRangeIndex<DataGridRow> RowRange
        {
            get { return Context.Viewport.RowRange; }
        }

        /// <summary>
        /// Start point of generation: row and column index, pixel offset and direction.
        /// CanAdvanceHorizontally and CanAdvanceVertically can replace it during a measure pass.
        /// </summary>
        private GeneratorAnchor Anchor
        {
            get { return Context.RowsInfo.Anchor; }
        }

        private KeyRangeIndex<DataGridColumn> ColumnRange
        {
            get { return Context.Viewport.ColumnRange; }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size panelSize = e.NewSize;
            // Clipping to the new size keeps rows scrolled partly past the edges from drawing
            // outside the panel.
            Clip = new RectangleGeometry() { Rect = new Rect(0, 0, panelSize.Width, panelSize.Height) };
        }

        /// <summary>Invalidates measure for all rows and details presenters.</summary>
        public void InvalidateRowsMeasure()
        {
            // Row presenters pass the invalidation on to their cells, and details presenters
            // re-measure themselves. Any other child type is skipped.
            foreach (UIElement child in Children)
            {
                DataGridRowPresenter rowPresenter = child as DataGridRowPresenter;
                if (rowPresenter != null)
                {
                    rowPresenter.InvalidateCellsMeasure();
                    continue;
                }
                DataGridDetailsPresenter detailsPresenter = child as DataGridDetailsPresenter;
                if (detailsPresenter != null)
                {
                    detailsPresenter.InvalidateMeasure();
                    continue;
                }
            }
        }

        internal void InvalidateCellsForColumn(ColumnView column)
        {
            // Only row presenters take part, and only the cells of the given column are
            // invalidated for measure.
            foreach (UIElement child in Children)
            {
                DataGridRowPresenter rowPresenter = child as DataGridRowPresenter;
                if (rowPresenter != null)
                {
                    rowPresenter.InvalidateCellsMeasure(column);
                }
            }
        }

        internal void RefreshCellsForColumn(ColumnView column)
        {
            // Unlike InvalidateCellsForColumn, this asks the given column's cells only for a new
            // arrange, not a new measure.
            foreach (UIElement child in Children)
            {
                DataGridRowPresenter rowPresenter = child as DataGridRowPresenter;
                if (rowPresenter != null)
                {
                    rowPresenter.InvalidateCellsArrange(column);
                }
            }
        }

        #region Measure and Arrange passes

        /// <summary>
        /// Main function that performs layout and invalidates indexes.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (Context == null)
                return new Size();

            // Stored so that CanAdvanceHorizontally, CanAdvanceVertically and ArrangeColumnOffsets
            // read the constraint of this pass.
            Context.RowsInfo.AvailableSize = availableSize;

            GeneratorAnchor state;
            double maxWidth, totalHeight;
            int topIndex, bottomIndex;
            int frozenColumnCount, firstColumn, lastColumn;
            bool thereAreDetails;
            KeyRangeIndex<DataGridRow> visualRows;
            var children = Children;
            double mostExpectedWidth;

            // Each iteration is one full generation pass. The pass repeats only when
            // DefineTopPositionWithoutMeasureRows is true and the content falls short in width or
            // height; in that case the CanAdvance method has already moved the anchor.
            do
            {
                // Re-read on every iteration because the previous iteration may have realigned the
                // anchor.
                state = Anchor;

                // Starts at the anchor's row offset. For example, an offset of -12 means the first
                // row begins 12 pixels above the top, so the height count starts at -12.
                totalHeight = state.RowOffset;
                maxWidth = 0;

                // With a finite height, children outside the rows that fit are dropped before
                // generating. With infinite height nothing is trimmed here.
                if (!double.IsInfinity(availableSize.Height))
                {
                    int gTopRowIndex, gBottomRowIndex;

                    Context.RowsInfo.TryGetTopAndBottomRowsIndexes(availableSize.Height, out gTopRowIndex, out gBottomRowIndex);

                    InvokeMeasurementInvalidation(gTopRowIndex, gBottomRowIndex, false);
                }

                // The previous pass's bounds are saved before Clear, so rows entering the view can
                // be detected further down.
                topIndex = RowRange.MinKey;
                bottomIndex = RowRange.MaxKey;

                RowRange.Clear();

                double width = availableSize.Width;
                // Details are measured at the total column width, or at CellsPanelHorizontalOffset
                // when that sum is infinite.
                double measureWidth = Context.RowsInfo.SumColumnWidths;

                if (double.IsInfinity(measureWidth))
                    measureWidth = Context.RowsInfo.CellsPanelHorizontalOffset;

                frozenColumnCount = Context.Model.FrozenColumnCount;
                firstColumn = ColumnRange.MinKey;
                lastColumn = ColumnRange.MaxKey;
                thereAreDetails = Context.Grid.RowDetailsTemplate != null;
                visualRows = RowRange;

                foreach (DataGridRowManager target in Context.RowsGenerationRanges(state.RowIndex, state.RowDirection))
                {
                    // With zero height the loop ends before any row is added, so RowRange stays
                    // empty and the desired height is 0.
                    if (availableSize.Height == 0)
                        break;

                    visualRows.Add(target.Row);

                    bool rowDetailsVisibilityIsVisible = target.Row.ActualDetailsVisibility == Visibility.Visible;

                    // Row and details order depends on the direction, so heights add up in the
                    // same order in which they are stacked on screen.
                    foreach (var gType in DetailsOrRow(target, state.RowDirection))
                    {
                        if (gType == RowPart.Details)
                        {
                            if (rowDetailsVisibilityIsVisible && thereAreDetails)
                            {
                                // Creates the presenter if needed, adds it once, and measures it
                                // with unlimited height. Its desired height becomes
                                // MeasuredDetailsHeight.
                                DataGridDetailsPresenter presenter = target.GetOrCreateDetailsPresenter(true);

                                if (!children.Contains(presenter))
                                    children.Add(presenter);

                                presenter.Measure(new Size(measureWidth, target.InfiniteHeight));

                                target.MeasuredDetailsHeight = presenter.DesiredSize.Height;
                            }
                            else
                            {
                                // Details that are hidden or have no template lose their existing
                                // presenter, if there is one. DetailsHeight is still added below.
                                DataGridDetailsPresenter presenter = target.GetOrCreateDetailsPresenter(false);

                                if (presenter != null && children.Contains(presenter))
                                    children.Remove(presenter);
                            }

                            totalHeight += target.DetailsHeight;
                        }
                        else
                        {
                            DataGridRowPresenter rowPresenter = target.GetOrCreateRowPresenter(true);

                            // MinHeight is copied from the manager before the measure, so the
                            // desired height respects it.
                            rowPresenter.MinHeight = target.MinHeight;

                            rowPresenter.Measure(new Size(width, target.ResolvedHeight));

                            maxWidth = Math.Max(maxWidth, rowPresenter.DesiredSize.Width);

                            if (rowPresenter.CellsPanel != null)
                            {
                                int startColumn = target.ContainerIndex;

                                // The recorded index and height are updated when the row grew or
                                // the stored column index is frozen or inside the visible column
                                // range. For example, with ExplicitHeight 20 and a desired height
                                // of 24, both are updated whatever the column is.
                                if (rowPresenter.DesiredSize.Height > target.ExplicitHeight ||
                                    startColumn < frozenColumnCount ||
                                    startColumn >= firstColumn && startColumn <= lastColumn)
                                {
                                    target.ContainerIndex = rowPresenter.CellsPanel.ContainerIndex;
                                    target.ExplicitHeight = rowPresenter.DesiredSize.Height;
                                }
                            }
                            else
                            {
                                // A row without a cells panel has no container column, so -1 is
                                // stored together with its desired height.
                                target.ContainerIndex = -1;
                                target.ExplicitHeight = rowPresenter.DesiredSize.Height;
                            }

                            totalHeight += target.RowHeight;
                        }
                    }
                    if (target != null)
                    {
                        // A row outside the previous pass's bounds has just entered the view, so
                        // its mouse-over state is refreshed.
                        if (target.Row.Index < topIndex || target.Row.Index > bottomIndex)
                        {
                            target.UpdateMouseOver();
                        }
                    }

                    // Generation stops as soon as the stacked height reaches the available height.
                    if (totalHeight >= availableSize.Height)
                        break;
                }

            } while (Context.DefineTopPositionWithoutMeasureRows() && (
                    !CanAdvanceHorizontally(maxWidth) ||
                    !CanAdvanceVertically(totalHeight)));


            // This final trim uses the new range and also measures selected row presenters to zero
            // size. Selected presenters are never removed here.
            InvokeMeasurementInvalidation(RowRange.MinKey, RowRange.MaxKey, true);

            if (Context.RowsHeaderPanel != null)
                Context.RowsHeaderPanel.InvalidateMeasure();

            // The desired width is the horizontal offset plus indent plus frozen width, clamped to
            // 0..available. The height is clamped the same way; for example, a totalHeight of 530
            // against 500 available yields 500.
            mostExpectedWidth = Context.RowsInfo.CellsPanelHorizontalOffset + Context.GetIndent() + Context.GetFrozenWidth(false);

            return new Size(Math.Min(Math.Max(0, mostExpectedWidth), availableSize.Width), Math.Min(Math.Max(0, totalHeight), availableSize.Height));
        }

        private enum RowPart { Row, Details };

        /// <summary>
        /// Top-frozen rows and forward generation of rows whose details have not changed put the
        /// row before its details. Otherwise details come first, so when stacking upward the
        /// details end up below their row.
        /// </summary>
        private IEnumerable<RowPart> DetailsOrRow(DataGridRowManager target, GeneratorDirection direction)
        {
            if (target.Row.IsTopFrozen || (direction == GeneratorDirection.Forward && !target.Row.IsDetailsChanged))
            {
                yield return RowPart.Row;
                yield return RowPart.Details;
            }
            else
            {
                yield return RowPart.Details;
                yield return RowPart.Row;
            }
        }

        #region CorrectAfterMeasureByForce
        /// <summary>
        /// Computes the top y of a row and stores it in RowsHeaderWidth. Top-frozen rows stack down
        /// from 0 in top, and bottom-frozen rows stack up from ArrangedSize.Height in bottom. Other
        /// rows stack from sumHeight, which ArrangeRowOffsets seeds with the anchor offset.
        /// Example: forward, top 30, sumHeight 40 gives y = 70.
        /// </summary>
        private void PositiveNear(ref double top, ref double bottom, ref double sumHeight, DataGridRowManager target)
        {
            if (target.Row.IsTopFrozen)
            {
                target.RowsHeaderWidth = top;
                top += target.RowHeight;
            }
            else if (target.Row.IsBottomFrozen)
            {
                target.RowsHeaderWidth = Context.RowsInfo.ArrangedSize.Height - bottom - target.RowHeight;
                bottom += target.RowHeight;
            }
            else if (Anchor.RowDirection == GeneratorDirection.Forward)
            {
                target.RowsHeaderWidth = top + sumHeight;
                sumHeight += target.RowHeight;
            }
            else
            {
                // Backward rows stack upward from the smaller of the two viewport values. For
                // example, with top 0, a minimum of 400, sumHeight 0 and a row height of 25, y =
                // 375.
                double minVPosition = Math.Min(
                    Context.RowsInfo.VerticalViewport, 
                    Context.RowsInfo.CellsPanelVerticalViewportOffset);

                target.RowsHeaderWidth = top + minVPosition - sumHeight - target.RowHeight;

                sumHeight += target.RowHeight;
            }
        }

        /// <summary>
        /// Same stacking rules as PositiveNear, applied to the details height, with the top y
        /// stored in measuredHeight, which ArrangeOverride uses as the details position.
        /// </summary>
        private void PositiveDetailsNear(ref double top, ref double bottom, ref double sumHeight, DataGridRowManager target)
        {
            if (target.Row.IsTopFrozen)
            {
                target.measuredHeight = top;
                top += target.DetailsHeight;
            }
            else if (target.Row.IsBottomFrozen)
            {
                target.measuredHeight = Context.RowsInfo.ArrangedSize.Height - bottom - target.DetailsHeight;
                bottom += target.DetailsHeight;
            }
            else if (Anchor.RowDirection == GeneratorDirection.Forward)
            {
                target.measuredHeight = top + sumHeight;
                sumHeight += target.DetailsHeight;
            }
            else
            {
                double minVPosition = Math.Min(
                    Context.RowsInfo.VerticalViewport, 
                    Context.RowsInfo.CellsPanelVerticalViewportOffset);

                target.measuredHeight = top + minVPosition - sumHeight - target.DetailsHeight;
                sumHeight += target.DetailsHeight;
            }
        }

        /// <summary>
        /// Removes row and details children outside top..bottom unless IsChangedBeforeGenerated
        /// holds, and always removes those whose row is not visible. Unselected row presenters with
        /// no RowContainer are removed as well.
        /// </summary>
        private void InvokeMeasurementInvalidation(int top, int bottom, bool removeMeasurableChildrenToo)
        {
            UIElementCollection children = Children;

            // Iterates over a copy because children are removed during the loop.
            foreach (UIElement child in new List<UIElement>(children.GetTypedUIElementCollectionWrapper()))
            {
                if (child is DataGridRowPresenter)
                {
                    DataGridRowPresenter row = (DataGridRowPresenter)child;

                    if (!row.IsSelected)
                    {
                        if (row.RowContainer == null)
                        {
                            RemoveChild(row);
                        }
                        else
                        {
                            DataGridRow target = row.RowContainer.Row;
                            int index = target.Index;

                            // && binds tighter than ||, so a row that is not visible is removed
                            // whatever its index.
                            if ((index < top || index > bottom) && !target.IsChangedBeforeGenerated(index)
                                || !target.IsVisibleRow(false))
                            {
                                RemoveChild(row);
                            }
                        }
                    }
                    else if (removeMeasurableChildrenToo)
                    {
                        row.Measure(new Size(0, 0));
                    }
                }
                else if (child is DataGridDetailsPresenter)
                {
                    DataGridDetailsPresenter details = (DataGridDetailsPresenter)child;

                    DataGridRow target = details.RowContext.Row;
                    int index = target.Index;

                    if (details != null)
                    {
                        if ((index < top || index > bottom) && !target.IsChangedBeforeGenerated(index)
                            || !target.IsVisibleRow(false))
                        {
                            children.Remove(details);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the rows fill the available width or the anchor already sits at its
        /// start. Otherwise it realigns the column anchor and returns false, which makes
        /// MeasureOverride run another pass.
        /// </summary>
        internal bool CanAdvanceHorizontally(double maxWidth)
        {
            if (maxWidth < Context.RowsInfo.AvailableSize.Width)
            {
                GeneratorAnchor state = Anchor;

                if (state.ColumnDirection == GeneratorDirection.Forward)
                {
                    if (state.ColumnIndex > Context.Model.FrozenColumnCount ||
                        state.ColumnOffset < 0)
                    {
                        // Example: available 800, maxWidth 700 and offset -150 give dX = -50, so
                        // the same column is kept, shifted by -50. With offset -50, dX is 50, and
                        // the anchor moves to the last column, generating backward.
                        double dX = Context.RowsInfo.AvailableSize.Width - maxWidth +
                            state.ColumnOffset;

                        if (dX < 0)
                        {
                            Context.RowsInfo.AlignColumnStates(state.ColumnIndex, dX, GeneratorDirection.Forward);
                        }
                        else
                        {
                            Context.RowsInfo.AlignColumnStates(
                                Context.Model.Columns.Count - 1, 0, GeneratorDirection.Backward);
                        }

                        return false;
                    }
                }
                else if (state.ColumnDirection == GeneratorDirection.Backward)
                {
                    if (state.ColumnIndex < Context.Model.Columns.Count - 1 ||
                        state.ColumnOffset < 0)
                    {
                        // A backward anchor that falls short is reset to column 0, generating
                        // forward with no offset.
                        Context.RowsInfo.AlignColumnStates(0, 0, GeneratorDirection.Forward);

                        return false;
                    }
                }
            }

            return true;
        }

        internal bool CanAdvanceVertically(double totalHeight)
        {
            // Like CanAdvanceHorizontally, but for rows. When the height falls short, a forward
            // anchor moves to the last row, generating backward, and a backward anchor moves to
            // row 0, generating forward. Then it returns false.
            if (totalHeight < Context.RowsInfo.AvailableSize.Height)
            {
                GeneratorAnchor state = Anchor;
                if (state.RowDirection == GeneratorDirection.Forward)
                {
                    if (state.RowIndex > Context.Model.FrozenTopRowsCount ||
                        state.RowOffset < 0)
                    {
                        Context.RowsInfo.AlignRowStates(
                            Context.Model.Rows.Count - 1, 0, GeneratorDirection.Backward);

                        return false;
                    }
                }
                else if (state.RowDirection == GeneratorDirection.Backward)
                {
                    // The bottom-frozen rows are excluded, so a backward anchor already on the
                    // last non-frozen row counts as being at its start.
                    if (state.RowIndex < Context.Model.Rows.Count - 1 - Context.Model.FrozenBottomRowsCount ||
                        state.RowOffset < 0)
                    {
                        Context.RowsInfo.AlignRowStates(0, 0, GeneratorDirection.Forward);

                        return false;
                    }
                }                
            }
            return true;
        }

        #endregion

        /// <summary>Arranges rows, details and merged cells.</summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Context == null)
                return finalSize;

            // Read by PositiveNear and PositiveDetailsNear to place bottom-frozen rows, and by the
            // offset loops to know when to stop.
            Context.RowsInfo.ArrangedSize = finalSize;

            C1DataGrid dataGrid = Context.Grid;

            // First pass: each realized cell presenter's pending merged range is reset to its own
            // single cell.
            foreach (var row in RowRange.Sorted)
            {
                foreach (var column in ColumnRange.Sorted)
                {
                    if (row.HasCellPresenter(column))
                    {
                        var presenter = dataGrid[row, column].Presenter;

                        if (presenter != null)
                        {
                            presenter._newMergedRange = new DataGridCellsRange(presenter.Cell);
                        }
                    }
                }
            }

            var mergingCells = dataGrid._mergingCells;
            if (mergingCells != null)
            {
                // Handlers reach the realized ranges through the viewport on the event args. The
                // viewport is cleared after the call.
                DataGridMergingCellsEventArgs e = new DataGridMergingCellsEventArgs();
                e.viewport = Context.Viewport;
                mergingCells(dataGrid, e);
                e.viewport = null;
            }

            // Second pass: the pending range is committed only when it differs from the current
            // one, then cleared.
            foreach (var row in RowRange.Sorted)
            {
                foreach (var column in ColumnRange.Sorted)
                {
                    if (row.HasCellPresenter(column))
                    {
                        var presenter = dataGrid[row, column].Presenter;

                        if (presenter != null)
                        {
                            if (presenter._newMergedRange != presenter.MergedRange)
                            {
                                presenter.MergedRange = presenter._newMergedRange;
                            }
                            presenter._newMergedRange = null;
                        }
                    }
                }
            }

            // Widths must be resolved before the column offsets are computed from them.
            // ArrangeRowOffsets sets the frozen heights that the clipping below reads.
            ResolveColumnWidths();
            ArrangeColumnOffsets();
            ArrangeRowOffsets();
            
            Context.InvalidatePanelVisible();

            // The sum is capped at finalSize.Width, so no row is arranged wider than the panel.
            double availableWidth = Context.GetIndent() +
                Context.RowsInfo.FrozenLeftWidth +
                Context.RowsInfo.FrozenRightWidth +
                Context.Model.VerticalFreezingSeparatorWidth +
                Context.RowsInfo.CellsPanelHorizontalOffset;

            availableWidth = Math.Min(finalSize.Width, availableWidth);

            // y1 and y2 bound the scrolling band between the frozen top and frozen bottom areas,
            // and they are passed to the clipping.
            double y1 = Context.RowsInfo.FrozenTopHeight;
            double y2 = finalSize.Height - Context.RowsInfo.FrozenBottomHeight;

            foreach (UIElement element in Children)
            {
                DataGridRowPresenter row = element as DataGridRowPresenter;
                if (row is DataGridRowPresenter)
                {
                    DataGridRowManager curInfo = row.RowContainer;
                    if (curInfo != null)
                    {
                        int index = curInfo.PageCount;
                        // The z-index is RowRange.MinKey minus the manager's PageCount.
                        Panel.SetZIndex(row, RowRange.MinKey - index);

                        var height = curInfo.RowHeight;

                        row.InvalidateCellsArrange();
                        // The y position is the value PositiveNear stored in RowsHeaderWidth.
                        row.Arrange(new Rect(0, curInfo.RowsHeaderWidth, availableWidth, height));

                        // For unchanged rows, the clip height is at least the tallest cell
                        // presenter, so cells taller than the row are not cut off. Changed rows
                        // get no clip.
                        if (!curInfo.Row.IsChangedBeforeGenerated(index))
                        {
                            if (row._elementCells != null)
                            {
                                foreach (var o in row._elementCells.Children)
                                {
                                    if (o is DataGridCellPresenter)
                                    {
                                        height = Math.Max(height, ((DataGridCellPresenter)o).ActualHeight);
                                    }
                                }
                            }

                            ClipPresenterHorizontally(row, availableWidth, height, y1, y2, curInfo.RowsHeaderWidth);
                        }
                        else
                        {
                            row.Clip = null;
                        }
                    }
                    continue;
                }
                DataGridDetailsPresenter detailsPresenter = element as DataGridDetailsPresenter;
                if (detailsPresenter is DataGridDetailsPresenter)
                {
                    DataGridRowManager info = detailsPresenter.RowContext;
                    if (info != null)
                    {
                        double height = info.DetailsHeight;

                        if (!info.Row.IsDetailsChanged)
                        {
                            ClipPresenterHorizontally(detailsPresenter, availableWidth, height, y1, y2, info.measuredHeight);
                        }
                        else
                        {
                            detailsPresenter.Clip = null;
                        }

                        double indent = Context.GetIndent();

                        // Details are shifted right by the indent, and their width is kept at or
                        // above 0. Their y position is the value PositiveDetailsNear stored in
                        // measuredHeight.
                        detailsPresenter.Arrange(new Rect(indent, info.measuredHeight, Math.Max(0, availableWidth - indent), height));
                    }
                }
            }
            return finalSize;
        }

        internal void ArrangeRowOffsets()
        {
            // Sets the vertical scroll offset from the anchor, then stores each generated row's
            // and details' y position and the frozen heights.
            GeneratorAnchor state = Anchor;

            int topRowIndex = state.RowIndex;
            double containerOffset = state.RowOffset;

            if (state.RowDirection == GeneratorDirection.Forward)
            {
                // Example: if GetDataHeight returns 250 and the offset is -5, VerticalOffset is
                // 255.
                Context.RowsInfo.VerticalOffset = Context.RowsInfo.GetDataHeight(topRowIndex) - containerOffset;
            }
            else
            {
                // In the backward direction the value is measured through the anchor row minus the
                // viewport, and it is kept at or above 0.
                Context.RowsInfo.VerticalOffset = Math.Max(0, Context.RowsInfo.GetDataHeight(topRowIndex + 1) - Context.RowsInfo.VerticalViewport + containerOffset);
            }

            double frozenTopHeight = 0;
            double frozenBottomHeight = 0;

            double gTop = containerOffset;

            double maxHeight = containerOffset;

            // Uses the same generation order as MeasureOverride, so the positions match the
            // measured heights. It stops once the accumulated height reaches the arranged height.
            foreach (DataGridRowManager target in Context.RowsGenerationRanges(state.RowIndex, state.RowDirection))
            {
                foreach (var gType in DetailsOrRow(target, state.RowDirection))
                {
                    if (gType == RowPart.Details)
                    {
                        PositiveDetailsNear(ref frozenTopHeight, ref frozenBottomHeight, ref gTop, target);

                        maxHeight += target.DetailsHeight;
                    }
                    else
                    {
                        PositiveNear(ref frozenTopHeight, ref frozenBottomHeight, ref gTop, target);

                        maxHeight += target.RowHeight;
                    }
                }

                target.Row.ActualHeight = target.GetTotalHeight();
                target.Row.ActualHeightWithoutDetails = target.RowHeight;

                if (maxHeight >= Context.RowsInfo.ArrangedSize.Height)
                    break;
            }

            // Stored for the clipping band in ArrangeOverride.
            Context.RowsInfo.FrozenTopHeight = frozenTopHeight;
            Context.RowsInfo.FrozenBottomHeight = frozenBottomHeight;
        }

        /// <summary>
        /// Stores the x position of each generated column in ResizeWidth and updates the frozen
        /// widths and ColumnEndOffset.
        /// </summary>
        internal void ArrangeColumnOffsets()
        {
            GeneratorAnchor state = Anchor;

            double hOffset = state.ColumnOffset;

            var model = Context.Model;
            double indent = Context.GetIndent();

            // With a backward anchor at offset 0, a first column too wide to fit is shifted left.
            // Example: available 500, width 400, indent 20 and frozen 150 give 570 > 500, so
            // hOffset = -70.
            if (state.ColumnDirection == GeneratorDirection.Backward &&
                state.ColumnOffset == 0)
            {
                var firstColumn = 
                    model.Columns.GetVisibleColumnsFromIndex(state.ColumnIndex, state.ColumnDirection).FirstOrDefault();

                if (firstColumn != null)
                {
                    ColumnView columnInfo = firstColumn.View;

                    if (columnInfo.Width + indent + Context.GetFrozenWidth(false) > Context.RowsInfo.AvailableSize.Width)
                    {
                        hOffset = Context.RowsInfo.AvailableSize.Width - (columnInfo.Width + indent + Context.GetFrozenWidth(false));
                    }
                }
            }

            double frozenLeftWidth = 0;
            // Running total used only to stop the loop once the arranged width is covered.
            double frozenRightWidth = hOffset + model.VerticalFreezingSeparatorWidth;
            double maxRightWidth;

            if (state.ColumnDirection == GeneratorDirection.Forward) // from left to right
            {
                maxRightWidth = hOffset;
            }
            else // from right to left
            {
                // Backward placement starts at the right edge of the visible cells, or at the end
                // of the visible area when that start lies beyond the available width.
                double visualStartOffset = Context.RowsInfo.CellsPanelHorizontalOffset + Context.GetFrozenWidth(false);
                double visualEndOffset = Context.RowsInfo.AvailableSize.Width - indent;
                maxRightWidth = visualStartOffset < Context.RowsInfo.AvailableSize.Width 
                    ? Math.Max(0, visualStartOffset) 
                    : visualEndOffset - hOffset;
            }

            foreach (ColumnView target in Context.ColumnsGenerationRanges(state.ColumnIndex, state.ColumnDirection))
            {
                if (target.Column.IsFrozen)
                {
                    // Frozen columns stack from 0 in frozenLeftWidth.
                    target.ResizeWidth = frozenLeftWidth;

                    frozenLeftWidth += target.Width;

                    frozenRightWidth += target.Width;
                }
                else if (state.ColumnDirection == GeneratorDirection.Forward)
                {
                    // Forward columns are placed after the frozen area and the separator, followed
                    // by the running width.
                    target.ResizeWidth = frozenLeftWidth +
                        model.VerticalFreezingSeparatorWidth + maxRightWidth;

                    maxRightWidth += target.Width;

                    frozenRightWidth += target.Width;
                }
                else // from right to left
                {
                    // Backward columns subtract their width first, so each column's left edge is
                    // stored.
                    maxRightWidth -= target.Width;

                    target.ResizeWidth = maxRightWidth;

                    frozenRightWidth += target.Width;
                }

                if (frozenRightWidth >= Context.RowsInfo.ArrangedSize.Width)
                    break;
            }

            Context.RowsInfo.FrozenLeftWidth = frozenLeftWidth;
            Context.RowsInfo.FrozenRightWidth = 0;

            if (ColumnRange.MinKey >= 0)
            {
                // Runs only when ColumnRange.MinKey is not negative. The rounded total width of
                // the visible columns is compared with the viewport, and ColumnEndOffset is 0 when
                // the columns do not reach it.
                if (Math.Round(GetColumnsWidthSum(ColumnRange.MinKey, ColumnRange.MaxKey, false), 0) >= Math.Round(Context.RowsInfo.Viewport, 0))
                {
                    int index = state.ColumnIndex;
                    double ind = hOffset;

                    if (state.ColumnDirection == GeneratorDirection.Forward)
                    {
                        Context.RowsInfo.ColumnEndOffset = Context.RowsInfo.GetVisibleWidth(index) - ind;
                    }
                    else
                    {
                        Context.RowsInfo.ColumnEndOffset = Context.RowsInfo.GetVisibleWidth(index + 1) - 
                            Context.RowsInfo.Viewport + ind;
                    }
                }
                else
                {
                    Context.RowsInfo.ColumnEndOffset = 0;
                }
            }
        }

        /// <summary>
        /// Gives star and auto-star columns the width left over after the frozen and fixed columns.
        /// Example: viewport 600 with a fixed width of 200 leaves 400 for stars 3 and 1. The 3-star
        /// column gets round(400*3/4) = 300, and the 1-star column then gets round(100*1/1) = 100.
        /// </summary>
        internal void ResolveColumnWidths()
        {
            double availableWidth = Context.RowsInfo.ViewportWidth - Context.Model.VerticalFreezingSeparatorWidth;
            List<ColumnView> starColumns = new List<ColumnView>();

            double classicStarSum = 0;
            foreach (DataGridColumn col in EnumerateVisibleColumns(ColumnRange.MinKey, ColumnRange.MaxKey, true))
            {
                ColumnView colInfo = col.View;

                if (colInfo.Length.Type == DataGridUnitType.Star ||
                    colInfo.Length.Type == DataGridUnitType.AutoStar)
                {
                    classicStarSum += colInfo.Length.Value;
                    starColumns.Add(colInfo);
                }
                else
                {
                    availableWidth -= colInfo.Width;
                }
            }

            // Columns are handled in descending order of EffectiveWidth times star value, and each
            // one reduces the remaining width and star sum for the next.
            foreach (var column in starColumns.OrderByDescending(v => v.EffectiveWidth * v.Length.Value))
            {
                double newWidth = column.EffectiveWidth;

                // When no width is left, the column keeps EffectiveWidth. Otherwise it never drops
                // below EffectiveWidth, and an auto-star column never drops below AutoWidth.
                if (availableWidth > 0)
                {
                    double calcWidth = Math.Round(availableWidth * column.Length.Value / classicStarSum, 0);

                    newWidth = Math.Max(newWidth, 
                        column.Length.Type == DataGridUnitType.AutoStar && calcWidth < column.AutoWidth 
                            ? column.AutoWidth 
                            : calcWidth);
                }

                column.Width = newWidth;

                availableWidth -= column.Width;
                classicStarSum -= column.Length.Value;
            }
        }

        /// <summary>
        /// If backToFrozen is set, visible frozen columns come first. Then come the visible columns
        /// from first to last, a range that is skipped when either bound is -1. Hidden columns are
        /// never yielded.
        /// </summary>
        internal IEnumerable<DataGridColumn> EnumerateVisibleColumns(int first, int last, bool backToFrozen)
        {
            if (backToFrozen)
            {
                for (int i = 0; i < Context.Model.FrozenColumnCount; i++)
                {
                    DataGridColumn column = Context.Model.Columns._columnsReadonly[i];

                    if (column.Visibility != Visibility.Visible)
                        continue;

                    yield return column;
                }
            }

            if (first != -1 && last != -1)
            {
                for (int i = first; i <= last; i++)
                {
                    DataGridColumn column = Context.Model.Columns._columnsReadonly[i];

                    if (column.Visibility != Visibility.Visible)
                        continue;

                    yield return column;
                }
            }
        }

        /// <summary>
        /// Adds View.Width over the same columns that EnumerateVisibleColumns yields, so an empty
        /// range gives 0.
        /// </summary>
        private double GetColumnsWidthSum(int first, int last, bool backToFrozen)
        {
            double result = 0.0;

            foreach (DataGridColumn column in 
                EnumerateVisibleColumns(first, last, backToFrozen))
            {
                result += column.View.Width;
            }

            return result;
        }
        #endregion
    }
}

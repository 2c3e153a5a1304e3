using System;
using System.Windows.Controls;

namespace C1.WPF.FlexGrid
{
    public partial class C1FlexGrid : Control, IPrintFactory
    {
        /// <summary>
        /// Occurs when a column is generated automatically.
        /// </summary>
        public event EventHandler<AutoGeneratingColumnEventArgs> AutoGeneratingColumn
        {
            // AutoGeneratingColumn is backed by autoGeneratingColumnHandler, which is the field
            // OnAutoGeneratingColumn reads.
            add { autoGeneratingColumnHandler += value; }
            remove { autoGeneratingColumnHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="AutoGeneratingColumn"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>

        protected virtual void OnAutoGeneratingColumn(AutoGeneratingColumnEventArgs e)
        {
            // A derived class that overrides this method without calling the base version stops
            // all subscribers from being notified.
            if (autoGeneratingColumnHandler != null)
            {
                autoGeneratingColumnHandler(this, e);
            }
        }

        #region ScrollPositionChanging Event
        /// <summary>
        /// Subscribers to ScrollPositionChanging are stored in columnWidthChangedHandler, and
        /// OnScrollPositionChanging invokes that same field, so the accessors and the raiser must
        /// always name the same field.
        /// </summary>
        public event EventHandler ScrollPositionChanging
        {
            // Adding the same handler twice stores it twice, so it runs twice per raise, and each
            // remove takes away one copy.
            add { columnWidthChangedHandler += value; }
            remove { columnWidthChangedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="ScrollPositionChanging"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected virtual void OnScrollPositionChanging(EventArgs e)
        {
            // With no subscribers the field is null and raising the event does nothing; the
            // arguments are not inspected.
            if (columnWidthChangedHandler != null)
            {
                columnWidthChangedHandler(this, e);
            }
        }
        #endregion

        #region ScrollPositionChanged Event
        /// <summary>
        /// ScrollPositionChanged is backed by rowHeightChangedHandler, which is the field
        /// OnScrollPositionChanged reads.
        /// </summary>
        public event EventHandler ScrollPositionChanged
        {
            add { rowHeightChangedHandler += value; }
            remove { rowHeightChangedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="ScrollPositionChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected virtual void OnScrollPositionChanged(EventArgs e)
        {
            if (rowHeightChangedHandler != null)
            {
                rowHeightChangedHandler(this, e);
            }
        }
        #endregion

        #region ScrollingDeferred Event

        /// <summary>
        /// Occurs when scrolling is deferred.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> ScrollingDeferred
        {
            // ScrollingDeferred is backed by cellRangeSelectedHandler, which is the field
            // OnScrollingDeferred reads.
            add { cellRangeSelectedHandler += value; }
            remove { cellRangeSelectedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="ScrollingDeferred"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected virtual void OnScrollingDeferred(CellRangeEventArgs e)
        {
            if (cellRangeSelectedHandler != null)
            {
                cellRangeSelectedHandler(this, e);
            }
        }
        #endregion

        #region SelectionChanging Event

        /// <summary>
        /// Occurs when the value of the selection property is changing.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> SelectionChanging
        {
            // SelectionChanging is backed by cellRangeChangedHandler, which is the field
            // OnSelectionChanging reads.
            add { cellRangeChangedHandler += value; }
            remove { cellRangeChangedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="SelectionChanging"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnSelectionChanging(CellRangeEventArgs e)
        {
            if (cellRangeChangedHandler != null)
            {
                // Handlers run synchronously in the order they were added, and an exception thrown
                // by one stops the rest and reaches the caller of this method.
                cellRangeChangedHandler(this, e);
            }
        }
        #endregion

        #region SelectionChanged Event

        /// <summary>
        /// Occurs when the selection is changed.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> SelectionChanged
        {
            // SelectionChanged is backed by cellRangeMergedHandler, which is the field
            // OnSelectionChanged reads.
            add { cellRangeMergedHandler += value; }
            remove { cellRangeMergedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="SelectionChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnSelectionChanged(CellRangeEventArgs e)
        {
            if (cellRangeMergedHandler != null)
            {
                cellRangeMergedHandler(this, e);
            }
        }

        #endregion

        #region SortingColumn Event
        /// <summary>
        /// Occurs before the control sorts a column.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> SortingColumn
        {
            // SortingColumn is backed by cellRangeFormattedHandler, which is the field
            // OnSortingColumn reads.
            add { cellRangeFormattedHandler += value; }
            remove { cellRangeFormattedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="SortingColumn"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnSortingColumn(CellRangeEventArgs e)
        {
            if (cellRangeFormattedHandler != null)
            {
                // Every handler receives the same arguments instance, so a value one handler sets
                // on it is visible to later handlers and to the code that raised the event.
                cellRangeFormattedHandler(this, e);
            }
        }
        #endregion

        #region SortedColumn Event
        /// <summary>
        ///  Occurs in response to users sorting a column.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> SortedColumn
        {
            // SortedColumn is backed by cellRangeDraggedHandler, which is the field OnSortedColumn
            // reads.
            add { cellRangeDraggedHandler += value; }
            remove { cellRangeDraggedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="SortedColumn"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnSortedColumn(CellRangeEventArgs e)
        {
            if (cellRangeDraggedHandler != null)
            {
                cellRangeDraggedHandler(this, e);
            }
        }
        #endregion

        #region ResizingColumn Event
        /// <summary>
        /// Occurs while the user is resizing a column.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> ResizingColumn
        {
            // ResizingColumn is backed by cellRangeResizedHandler, which is the field
            // OnResizingColumn reads.
            add { cellRangeResizedHandler += value; }
            remove { cellRangeResizedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="ResizingColumn"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnResizingColumn(CellRangeEventArgs e)
        {
            if (cellRangeResizedHandler != null)
            {
                cellRangeResizedHandler(this, e);
            }
        }
        #endregion

        #region ResizingRow Event
        /// <summary>
        /// Occurs while the user is resizing a row, just before it is resized.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> ResizingRow
        {
            // ResizingRow is backed by cellRangeSortedHandler, which is the field OnResizingRow
            // reads.
            add { cellRangeSortedHandler += value; }
            remove { cellRangeSortedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="ResizingRow"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnResizingRow(CellRangeEventArgs e)
        {
            if (cellRangeSortedHandler != null)
            {
                cellRangeSortedHandler(this, e);
            }
        }
        #endregion

        #region ResizedColumn Event
        /// <summary>
        /// Occurs after a column has been resized.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> ResizedColumn
        {
            // ResizedColumn is backed by cellRangeHoveredHandler, which is the field
            // OnResizedColumn reads.
            add { cellRangeHoveredHandler += value; }
            remove { cellRangeHoveredHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="ResizedColumn"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnResizedColumn(CellRangeEventArgs e)
        {
            if (cellRangeHoveredHandler != null)
            {
                cellRangeHoveredHandler(this, e);
            }
        }
        #endregion

        #region ResizedRow Event

        /// <summary>
        /// Occurs after a row has been resized.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> ResizedRow
        {
            // ResizedRow is backed by cellRangeEnteredHandler, which is the field OnResizedRow
            // reads.
            add { cellRangeEnteredHandler += value; }
            remove { cellRangeEnteredHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="ResizedRow"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnResizedRow(CellRangeEventArgs e)
        {
            if (cellRangeEnteredHandler != null)
            {
                cellRangeEnteredHandler(this, e);
            }
        }
        #endregion

        #region DraggingFrozenColumn Event

        /// <summary>
        ///  Occurs while a column splitter used to freeze the column is dragged to a new location.
        /// </summary>

        public event EventHandler<CellRangeEventArgs> DraggingFrozenColumn
        {
            // DraggingFrozenColumn is backed by cellRangeLeftHandler, which is the field
            // OnDraggingFrozenColumn reads.
            add { cellRangeLeftHandler += value; }
            remove { cellRangeLeftHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="DraggingFrozenColumn"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnDraggingFrozenColumn(CellRangeEventArgs e)
        {
            if (cellRangeLeftHandler != null)
            {
                cellRangeLeftHandler(this, e);
            }
        }

        #endregion

        #region DraggingFrozenRow Event
        /// <summary>
        ///  Occurs while a row splitter used to freeze the rows is dragged to a new location.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> DraggingFrozenRow
        {
            // DraggingFrozenRow is backed by cellRangeCopiedHandler, which is the field
            // OnDraggingFrozenRow reads.
            add { cellRangeCopiedHandler += value; }
            remove { cellRangeCopiedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="DraggingFrozenRow"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnDraggingFrozenRow(CellRangeEventArgs e)
        {
            if (cellRangeCopiedHandler != null)
            {
                cellRangeCopiedHandler(this, e);
            }
        }
        #endregion

        #region DraggedFrozenColumn Event
        /// <summary>
        /// Occurs after a column splitter used to freeze the column is dragged to a new location.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> DraggedFrozenColumn
        {
            // DraggedFrozenColumn is backed by cellRangePastedHandler, which is the field
            // OnDraggedFrozenColumn reads.
            add { cellRangePastedHandler += value; }
            remove { cellRangePastedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="DraggedFrozenColumn"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnDraggedFrozenColumn(CellRangeEventArgs e)
        {
            if (cellRangePastedHandler != null)
            {
                cellRangePastedHandler(this, e);
            }
        }

        #endregion

        #region DraggedFrozenRow Event
        /// <summary>
        ///  Occurs after a row splitter used to freeze the row is dragged to a new location.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> DraggedFrozenRow
        {
            // DraggedFrozenRow is backed by cellRangeClearedHandler, which is the field
            // OnDraggedFrozenRow reads.
            add { cellRangeClearedHandler += value; }
            remove { cellRangeClearedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="DraggedFrozenRow"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnDraggedFrozenRow(CellRangeEventArgs e)
        {
            if (cellRangeClearedHandler != null)
            {
                cellRangeClearedHandler(this, e);
            }
        }
        #endregion

        #region DraggedColumn Event

        /// <summary>
        /// Occurs after the user finishes dragging (moving) a column.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> DraggedColumn
        {
            // DraggedColumn is backed by cellRangeFilteredHandler, which is the field
            // OnDraggedColumn reads.
            add { cellRangeFilteredHandler += value; }
            remove { cellRangeFilteredHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="DraggedColumn"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnDraggedColumn(CellRangeEventArgs e)
        {
            if (cellRangeFilteredHandler != null)
            {
                cellRangeFilteredHandler(this, e);
            }
        }
        #endregion

        #region DraggedRow Event

        /// <summary>
        /// Occurs after the user drags (reorders) a row.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> DraggedRow
        {
            // DraggedRow is backed by cellRangeMeasuredHandler, which is the field OnDraggedRow
            // reads.
            add { cellRangeMeasuredHandler += value; }
            remove { cellRangeMeasuredHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="DraggedRow"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnDraggedRow(CellRangeEventArgs e)
        {
            if (cellRangeMeasuredHandler != null)
            {
                cellRangeMeasuredHandler(this, e);
            }
        }
        #endregion

        #region DraggingColumns Event

        /// <summary>
        /// Occurs while the user is dragging (reordering) a column.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> DraggingColumn
        {
            // DraggingColumn is backed by cellRangeRenderedHandler, which is the field
            // OnDraggingColumn reads.
            add { cellRangeRenderedHandler += value; }
            remove { cellRangeRenderedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="DraggingColumn"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnDraggingColumn(CellRangeEventArgs e)
        {
            if (cellRangeRenderedHandler != null)
            {
                cellRangeRenderedHandler(this, e);
            }
        }
        #endregion

        #region DraggingRows Event

        /// <summary>
        /// Occurs while the user is dragging (reordering) a row.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> DraggingRow
        {
            // DraggingRow is backed by cellRangeEditedHandler, which is the field OnDraggingRow
            // reads.
            add { cellRangeEditedHandler += value; }
            remove { cellRangeEditedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="DraggingRow"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnDraggingRow(CellRangeEventArgs e)
        {
            if (cellRangeEditedHandler != null)
            {
                cellRangeEditedHandler(this, e);
            }
        }
        #endregion

        #region LoadingRows

        /// <summary>
        /// Occurs when the Rows are being loaded.
        /// </summary>
        public event EventHandler LoadingRows
        {
            // LoadingRows is backed by loadingHandler, which is the field OnLoadingRows reads.
            add { loadingHandler += value; }
            remove { loadingHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="LoadingRows"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnLoadingRows(EventArgs e)
        {
            if (loadingHandler != null)
            {
                loadingHandler(this, e);
            }
        }
        #endregion

        #region LoadedRows

        /// <summary>
        /// Occurs after the rows are loaded.
        /// </summary>
        public event EventHandler LoadedRows
        {
            // LoadedRows is backed by layoutChangedHandler, which is the field OnLoadedRows reads.
            add { layoutChangedHandler += value; }
            remove { layoutChangedHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="LoadedRows"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnLoadedRows(EventArgs e)
        {
            if (layoutChangedHandler != null)
            {
                layoutChangedHandler(this, e);
            }
        }
        #endregion

        #region GroupCollapsedChanging Event

        /// <summary>
        ///  Occurs before a row group is collapsed or expanded.
        /// </summary>
        public event EventHandler<CellRangeEventArgs> GroupCollapsedChanging
        {
            // GroupCollapsedChanging is backed by cellRangeChangingHandler, which is the field
            // OnGroupCollapsedChanging reads.
            add { cellRangeChangingHandler += value; }
            remove { cellRangeChangingHandler -= value; }
        }
        /// <summary>
        /// Raises the <see cref="GroupCollapsedChanging"/> event.
        /// </summary>
        /// <param name="e">
        /// Instance containing the event data.
        /// </param>
        protected internal virtual void OnGroupCollapsedChanging(CellRangeEventArgs e)
        {
            if (cellRangeChangingHandler != null)
            {
                cellRangeChangingHandler(this, e);
            }
        }
        #endregion
    }
}

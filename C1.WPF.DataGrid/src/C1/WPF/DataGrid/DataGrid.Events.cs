using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Provides data for the event raised when rows are added.
    /// </summary>
    public class DataGridRowsAddedEventArgs : EventArgs
    {
        internal DataGridRowsAddedEventArgs(DataGridRow[] addedRows)
        {
            // The array is kept as passed, not copied, so handlers see the same instance the grid
            // built.
            AddedRows = addedRows;
        }

        /// <summary>
        /// Gets the rows that were added.
        /// </summary>
        public DataGridRow[] AddedRows { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised when a column is generated automatically.
    /// </summary>
    public class DataGridAutoGeneratingColumnEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor takes a bound column, but Column is settable to any DataGridColumn, so a
        /// handler may swap in a column of another kind.
        /// </summary>
        internal DataGridAutoGeneratingColumnEventArgs(PropertyInfo property, DataGridBoundColumn column)
        {
            Property = property;
            Column = column;
        }

        /// <summary>
        /// Gets or sets whether the column generation is cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets or sets the generated column.
        /// </summary>
        public DataGridColumn Column { get; set; }

        /// <summary>
        /// Gets the property the column is generated for.
        /// </summary>
        public PropertyInfo Property { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised after editing began.
    /// </summary>
    public class DataGridBeganEditEventArgs : EventArgs
    {
        internal DataGridBeganEditEventArgs(DataGridRow row, DataGridColumn column)
        {
            // EditingElement is not set here; it stays null until the grid assigns it through the
            // internal setter.
            Column = column;
            Row = row;
        }

        /// <summary>
        /// Gets the edited column.
        /// </summary>
        public DataGridColumn Column { get; private set; }

        /// <summary>
        /// Gets the edited row.
        /// </summary>
        public DataGridRow Row { get; private set; }

        /// <summary>
        /// Gets the element used for editing.
        /// </summary>
        public FrameworkElement EditingElement { get; internal set; }
    }

    /// <summary>
    /// Provides data for the event raised before editing begins.
    /// </summary>
    public class DataGridBeginningEditEventArgs : EventArgs
    {
        internal DataGridBeginningEditEventArgs(DataGridRow row, DataGridColumn column)
        {
            Column = column;
            Row = row;
        }

        /// <summary>
        /// Gets or sets whether editing is cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the column to edit.
        /// </summary>
        public DataGridColumn Column { get; private set; }

        /// <summary>
        /// Gets the row to edit.
        /// </summary>
        public DataGridRow Row { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised before a new row is begun.
    /// </summary>
    public class DataGridBeginningNewRowEventArgs : EventArgs
    {
        internal DataGridBeginningNewRowEventArgs(DataGridNewRow newRow)
        {
            NewRow = newRow;
        }

        /// <summary>
        /// Gets or sets whether the new row is cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the new row.
        /// </summary>
        public DataGridNewRow NewRow { get; private set; }

        /// <summary>
        /// Gets or sets the data item of the new row.
        /// </summary>
        public object Item
        {
            // Item reads and writes straight through to the new row's DataItem, so a handler that
            // assigns it replaces the data item the new row will hold; NewRow must not be null.
            get { return NewRow.DataItem; }
            set { NewRow.DataItem = value; }
        }
    }

    /// <summary>
    /// Provides data for cell events.
    /// </summary>
    public class DataGridCellEventArgs : EventArgs
    {
        internal DataGridCellEventArgs(DataGridCell cell)
        {
            Cell = cell;
        }

        /// <summary>
        /// Gets the cell.
        /// </summary>
        public DataGridCell Cell { get; private set; }
    }

    /// <summary>
    /// Provides data for column events.
    /// </summary>
    public class DataGridColumnEventArgs : EventArgs
    {
        internal DataGridColumnEventArgs(DataGridColumn column)
        {
            Column = column;
        }

        /// <summary>
        /// Gets the column.
        /// </summary>
        public DataGridColumn Column { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised before a column is reordered.
    /// </summary>
    public class DataGridColumnReorderingEventArgs : EventArgs
    {
        /// <summary>
        /// TargetColumnIndex starts at zero, not at the column's current index, until the grid or a
        /// handler sets it.
        /// </summary>
        internal DataGridColumnReorderingEventArgs(DataGridColumn column)
        {
            Column = column;
        }

        /// <summary>
        /// Gets or sets whether reordering is cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the column being reordered.
        /// </summary>
        public DataGridColumn Column { get; private set; }

        /// <summary>
        /// Gets or sets the target index of the column.
        /// </summary>
        public int TargetColumnIndex { get; set; }
    }

    /// <summary>
    /// Provides data for column events that carry a value.
    /// </summary>
    public class DataGridColumnValueEventArgs<T> : DataGridColumnEventArgs
    {
        /// <summary>
        /// Value has an internal setter here; only the editable subclass below exposes a public
        /// setter.
        /// </summary>
        internal DataGridColumnValueEventArgs(DataGridColumn column, T value)
            : base(column)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public T Value { get; internal set; }
    }

    /// <summary>
    /// Provides data for column events that carry an editable value.
    /// </summary>
    public class DataGridColumnEditableValueEventArgs<T> : DataGridColumnValueEventArgs<T>
    {
        /// <summary>
        /// Unlike the other event data types, this constructor is public, so application code can
        /// create it too.
        /// </summary>
        public DataGridColumnEditableValueEventArgs(DataGridColumn column, T value)
            : base(column, value)
        {
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public new T Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }
    }

    /// <summary>
    /// Provides data for the event raised when a row is created.
    /// </summary>
    public class DataGridCreatingRowEventArgs : EventArgs
    {
        internal DataGridCreatingRowEventArgs(DataGridRow row, DataGridRowType type, object dataItem)
        {
            Row = row;
            Type = type;
            DataItem = dataItem;
        }

        /// <summary>
        /// Gets the row type.
        /// </summary>
        public DataGridRowType Type { get; private set; }

        /// <summary>
        /// Gets or sets the row.
        /// </summary>
        public DataGridRow Row { get; set; }

        /// <summary>
        /// Gets the data item of the row.
        /// </summary>
        public object DataItem { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised after rows were deleted.
    /// </summary>
    public class DataGridRowsDeletedEventArgs : EventArgs
    {
        internal DataGridRowsDeletedEventArgs(DataGridRow[] deletedRows)
        {
            DeletedRows = deletedRows;
        }

        /// <summary>
        /// Gets the deleted rows.
        /// </summary>
        public DataGridRow[] DeletedRows { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised before rows are deleted.
    /// </summary>
    public class DataGridDeletingRowsEventArgs : EventArgs
    {
        /// <summary>
        /// The rows are passed before deletion; setting Cancel lets a handler keep them.
        /// </summary>
        internal DataGridDeletingRowsEventArgs(DataGridRow[] deletedRows)
        {
            DeletedRows = deletedRows;
        }

        /// <summary>
        /// Gets or sets whether deleting is cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the rows to delete.
        /// </summary>
        public DataGridRow[] DeletedRows { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised before a row is edited.
    /// </summary>
    public class DataGridEditingRowEventArgs : DataGridRowEventArgs
    {
        internal DataGridEditingRowEventArgs(DataGridRow row)
            : base(row)
        {
        }

        /// <summary>
        /// Gets or sets whether editing is cancelled.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Provides data for the event raised before editing ends.
    /// </summary>
    public class DataGridEndingEditEventArgs : EventArgs
    {
        /// <summary>
        /// Ending the edit can be vetoed through Cancel; EditingElement stays null until the grid
        /// sets it.
        /// </summary>
        internal DataGridEndingEditEventArgs(DataGridRow row, DataGridColumn column)
        {
            Column = column;
            Row = row;
        }

        /// <summary>
        /// Gets or sets whether ending the edit is cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the edited column.
        /// </summary>
        public DataGridColumn Column { get; private set; }

        /// <summary>
        /// Gets the edited row.
        /// </summary>
        public DataGridRow Row { get; private set; }

        /// <summary>
        /// Gets the element used for editing.
        /// </summary>
        public FrameworkElement EditingElement { get; internal set; }
    }

    /// <summary>
    /// Provides data for the event raised before a new row is ended.
    /// </summary>
    public class DataGridEndingNewRowEventArgs : EventArgs
    {
        internal DataGridEndingNewRowEventArgs(DataGridNewRow newRow)
        {
            NewRow = newRow;
        }

        /// <summary>
        /// Gets or sets whether ending the new row is cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the new row.
        /// </summary>
        public DataGridNewRow NewRow { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised after filtering changed.
    /// </summary>
    public class DataGridFilterChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Old and new column sets are both kept, so a handler can compare the filter before and
        /// after the change.
        /// </summary>
        internal DataGridFilterChangedEventArgs(DataGridColumnValue<DataGridFilterState>[] newFilteredColumns, DataGridColumnValue<DataGridFilterState>[] oldFilteredColumns)
        {
            NewFilteredColumns = newFilteredColumns;
            OldFilteredColumns = oldFilteredColumns;
        }

        /// <summary>
        /// Gets the previously filtered columns.
        /// </summary>
        public DataGridColumnValue<DataGridFilterState>[] OldFilteredColumns { get; private set; }

        /// <summary>
        /// Gets the currently filtered columns.
        /// </summary>
        public DataGridColumnValue<DataGridFilterState>[] NewFilteredColumns { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised before filtering changes.
    /// </summary>
    public class DataGridFilterChangingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Cancellation comes from CancelEventArgs, unlike most types here, which declare their own
        /// Cancel.
        /// </summary>
        internal DataGridFilterChangingEventArgs(DataGridColumnValue<DataGridFilterState>[] changingColumns)
        {
            ChangingColumns = changingColumns;
        }

        /// <summary>
        /// Gets the columns whose filter changes.
        /// </summary>
        public DataGridColumnValue<DataGridFilterState>[] ChangingColumns { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised when a filter is loaded.
    /// </summary>
    public class DataGridFilterLoadingEventArgs : EventArgs
    {
        /// <summary>
        /// Filter is settable, so a handler may replace the filter that is about to load.
        /// </summary>
        internal DataGridFilterLoadingEventArgs(IDataGridFilter filter)
        {
            Filter = filter;
        }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        public IDataGridFilter Filter { get; set; }
    }

    /// <summary>
    /// Provides data for the event raised when a cell value is requested.
    /// </summary>
    public class DataGridGettingCellValueEventArgs : DataGridRowEventArgs
    {
        /// <summary>
        /// Value starts null; a handler supplies the cell value by setting it.
        /// </summary>
        internal DataGridGettingCellValueEventArgs(DataGridRow row)
            : base(row)
        {
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public object Value { get; set; }
    }

    /// <summary>
    /// Provides data for the event raised after grouping changed.
    /// </summary>
    public class DataGridGroupChangedEventArgs : EventArgs
    {
        internal DataGridGroupChangedEventArgs(DataGridColumnValue<DataGridSortDirection>[] newGroupedColumns, DataGridColumnValue<DataGridSortDirection>[] oldGroupedColumns)
        {
            NewGroupedColumns = newGroupedColumns;
            OldGroupedColumns = oldGroupedColumns;
        }

        /// <summary>
        /// Gets the previously grouped columns.
        /// </summary>
        public DataGridColumnValue<DataGridSortDirection>[] OldGroupedColumns { get; private set; }

        /// <summary>
        /// Gets the currently grouped columns.
        /// </summary>
        public DataGridColumnValue<DataGridSortDirection>[] NewGroupedColumns { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised before grouping changes.
    /// </summary>
    public class DataGridGroupChangingEventArgs : CancelEventArgs
    {
        internal DataGridGroupChangingEventArgs(DataGridColumnValue<DataGridSortDirection>[] changingColumns)
        {
            ChangingColumns = changingColumns;
        }

        /// <summary>
        /// Gets the columns whose grouping changes.
        /// </summary>
        public DataGridColumnValue<DataGridSortDirection>[] ChangingColumns { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised when cells are merged.
    /// </summary>
    public class DataGridMergingCellsEventArgs : EventArgs
    {
        /// <summary>
        /// The grid must set this viewport before Merge is called; Merge dereferences it with no
        /// null check.
        /// </summary>
        internal DataGridViewport viewport;

        /// <summary>
        /// Merges the cells of the specified range.
        /// </summary>
        public void Merge(DataGridCellsRange range)
        {
            // An invalid range is rejected up front, before any presenter is touched.
            if (!range.IsValid)
            {
                throw new ArgumentException("The specified range is not valid.");
            }
            int firstColumn, firstRow, lastColumn, lastRow;
            // Only the visible part of the range is processed; if none of it is on screen nothing
            // is merged and no error is raised.
            if (!viewport.TryGetVisibleCells(range, out firstColumn, out firstRow, out lastColumn, out lastRow))
            {
                return;
            }
            // Both loops include their last index, so a range spanning columns 2 to 3 and rows 5
            // to 7 visits 2 x 3 = 6 cells.
            for (int column = firstColumn; column <= lastColumn; column++)
            {
                for (int row = firstRow; row <= lastRow; row++)
                {
                    // Cells with no presenter are skipped; each merged cell stores the whole
                    // range, not just its own position.
                    DataGridCellPresenter presenter = viewport.Owner.Cells[viewport.Rows[row], viewport.Columns[column]].Presenter;
                    if (presenter != null)
                    {
                        presenter.MergedRange = range;
                    }
                }
            }
        }

        internal DataGridMergingCellsEventArgs()
        {
        }
    }

    /// <summary>
    /// Provides data for row details events.
    /// </summary>
    public class DataGridRowDetailsEventArgs : EventArgs
    {
        internal DataGridRowDetailsEventArgs(DataGridRow row, FrameworkElement detailsElement)
        {
            DetailsElement = detailsElement;
            Row = row;
        }

        /// <summary>
        /// Gets the details element.
        /// </summary>
        public FrameworkElement DetailsElement { get; private set; }

        /// <summary>
        /// Gets the row.
        /// </summary>
        public DataGridRow Row { get; private set; }
    }

    /// <summary>
    /// Provides data for row events.
    /// </summary>
    public class DataGridRowEventArgs : EventArgs
    {
        internal DataGridRowEventArgs(DataGridRow row)
        {
            Row = row;
        }

        /// <summary>
        /// Gets the row.
        /// </summary>
        public DataGridRow Row { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised when the selection changed.
    /// </summary>
    public class DataGridSelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both collections are built from the same model and flag, so added and removed ranges are
        /// interpreted alike.
        /// </summary>
        internal DataGridSelectionChangedEventArgs(DataGridModel model, List<DataGridCellsRange> addedRanges, List<DataGridCellsRange> removedRanges, bool flag)
        {
            AddedRanges = new DataGridCellsRangeCollection(model, addedRanges, flag);
            RemovedRanges = new DataGridCellsRangeCollection(model, removedRanges, flag);
        }

        /// <summary>
        /// Gets the added ranges.
        /// </summary>
        public DataGridCellsRangeCollection AddedRanges { get; private set; }

        /// <summary>
        /// Gets the removed ranges.
        /// </summary>
        public DataGridCellsRangeCollection RemovedRanges { get; private set; }
    }

    /// <summary>
    /// Provides data for selection drag events.
    /// </summary>
    public class DataGridSelectionDragEventArgs : EventArgs
    {
        /// <summary>
        /// Position queries are delegated to the wrapped drag data, which is kept for the life of
        /// this object.
        /// </summary>
        private C1DragEventArgs _dragArgs;

        internal DataGridSelectionDragEventArgs(C1DragEventArgs dragArgs)
        {
            _dragArgs = dragArgs;
        }

        /// <summary>
        /// Gets the position relative to the specified element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return _dragArgs.GetPosition(relativeTo);
        }
    }

    /// <summary>
    /// Provides data for the event raised when a selection drag starts.
    /// </summary>
    public class DataGridSelectionDragStartedEventArgs : DataGridSelectionDragEventArgs
    {
        internal DataGridSelectionDragStartedEventArgs(C1DragEventArgs dragArgs)
            : base(dragArgs)
        {
        }

        /// <summary>
        /// Gets or sets whether the drag is cancelled.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Provides data for the event raised when a cell value is set.
    /// </summary>
    public class DataGridSettingCellValueEventArgs : DataGridRowEventArgs
    {
        /// <summary>
        /// Value is read-only here: handlers see the value being set but cannot change it.
        /// </summary>
        internal DataGridSettingCellValueEventArgs(DataGridRow row, object value)
            : base(row)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public object Value { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised after sorting changed.
    /// </summary>
    public class DataGridSortChangedEventArgs : EventArgs
    {
        internal DataGridSortChangedEventArgs(DataGridColumnValue<DataGridSortDirection>[] newSortedColumns, DataGridColumnValue<DataGridSortDirection>[] oldSortedColumns)
        {
            NewSortedColumns = newSortedColumns;
            OldSortedColumns = oldSortedColumns;
        }

        /// <summary>
        /// Gets the previously sorted columns.
        /// </summary>
        public DataGridColumnValue<DataGridSortDirection>[] OldSortedColumns { get; private set; }

        /// <summary>
        /// Gets the currently sorted columns.
        /// </summary>
        public DataGridColumnValue<DataGridSortDirection>[] NewSortedColumns { get; private set; }
    }

    /// <summary>
    /// Provides data for the event raised before sorting changes.
    /// </summary>
    public class DataGridSortChangingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Like the filter and group variants, this derives from CancelEventArgs, so Cancel comes
        /// from the base class.
        /// </summary>
        internal DataGridSortChangingEventArgs(DataGridColumnValue<DataGridSortDirection>[] changingColumns)
        {
            ChangingColumns = changingColumns;
        }

        /// <summary>
        /// Gets the columns whose sorting changes.
        /// </summary>
        public DataGridColumnValue<DataGridSortDirection>[] ChangingColumns { get; private set; }
    }
}

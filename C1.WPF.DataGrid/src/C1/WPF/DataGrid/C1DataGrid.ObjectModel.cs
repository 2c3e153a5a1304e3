/*
 * Exposes the grid's public object model by forwarding to two internal objects, the DataGridModel
 * held in Model and the GridContext held in View. Events keep their subscribers in private
 * delegate fields. Data-facing members such as rows, columns, cells, selection, grouping,
 * filtering and sorting read from Model, while hit-testing and editing calls go to View. Some
 * members check for a missing Model or View and return null or false, but others read through them
 * directly and so need them to be set first. The editing overloads narrow down to a few View
 * calls, with the parameterless forms passing default arguments to the fuller ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents a C1DataGrid control.
    /// </summary>
    [LicenseProvider]
    [TemplatePart(Name = "HorizontalScrollBar", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "VerticalScrollBar", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "RowsHeader", Type = typeof(DataGridRowsHeaderPanel))]
    [TemplatePart(Name = "ColumnsHeader", Type = typeof(DataGridColumnsHeaderPanel))]
    [TemplatePart(Name = "Body", Type = typeof(DataGridRowsPanel))]
    [TemplatePart(Name = "Root", Type = typeof(Grid))]
    [TemplatePart(Name = "Grouping", Type = typeof(DataGridGroupingPresenter))]
    [TemplatePart(Name = "TopLeftCorner", Type = typeof(Button))]
    [TemplatePart(Name = "Popup", Type = typeof(Popup))]

#region VisualStateManager

    [TemplateVisualState(Name = "Loading", GroupName = "LoadingStates")]
    [TemplateVisualState(Name = "Ready", GroupName = "LoadingStates")]

    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
#endregion
    [StyleTypedProperty(Property = nameof(RowStyle), StyleTargetType = typeof(DataGridRowPresenter))]
    [StyleTypedProperty(Property = nameof(NewRowStyle), StyleTargetType = typeof(DataGridNewRowPresenter))]
    [StyleTypedProperty(Property = nameof(RowHeaderStyle), StyleTargetType = typeof(DataGridRowHeaderPresenter))]
    [StyleTypedProperty(Property = nameof(NewRowHeaderStyle), StyleTargetType = typeof(DataGridNewRowHeaderPresenter))]
    [StyleTypedProperty(Property = nameof(FocusStyle), StyleTargetType = typeof(DataGridFocusPresenter))]
    [StyleTypedProperty(Property = nameof(CellStyle), StyleTargetType = typeof(DataGridCellPresenter))]
    [StyleTypedProperty(Property = nameof(ColumnHeaderStyle), StyleTargetType = typeof(DataGridColumnHeaderPresenter))]
    [StyleTypedProperty(Property = nameof(GroupColumnHeaderStyle), StyleTargetType = typeof(DataGridGroupColumnHeaderPresenter))]
    [StyleTypedProperty(Property = nameof(DragSourceColumnStyle), StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = nameof(DropIndicatorStyle), StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = nameof(DragOverColumnStyle), StyleTargetType = typeof(ContentControl))]
    [StyleTypedProperty(Property = nameof(FilterStyle), StyleTargetType = typeof(DataGridFilter))]
    [StyleTypedProperty(Property = nameof(LoadingIndicatorStyle), StyleTargetType = typeof(C1ProgressIndicator))]
    [StyleTypedProperty(Property = nameof(GroupRowStyle), StyleTargetType = typeof(DataGridGroupRowPresenter))]
    [StyleTypedProperty(Property = nameof(GroupRowHeaderStyle), StyleTargetType = typeof(DataGridRowHeaderPresenter))]
    [StyleTypedProperty(Property = nameof(VerticalFreezingSeparatorStyle), StyleTargetType = typeof(DataGridVerticalFreezingSeparatorPresenter))]
    [StyleTypedProperty(Property = nameof(ScrollBarStyle), StyleTargetType = typeof(ScrollBar))]
    [StyleTypedProperty(Property = nameof(GroupingPanelStyle), StyleTargetType = typeof(DataGridGroupingPresenter))]
    [StyleTypedProperty(Property = nameof(RowDetailButtonStyle), StyleTargetType = typeof(ToggleButton))]
    public partial class C1DataGrid : Control, ISupportInitialize, INotifyPropertyChanged
    {
        #region events

        // Each event below uses explicit add and remove accessors that combine or remove handlers
        // on a private delegate field; removing a handler that was never added leaves the field
        // unchanged.
        public event EventHandler<DataGridRowEventArgs> CanceledNewRow
        {
            add { canceledNewRowHandler += value; }
            remove { canceledNewRowHandler -= value; }
        }

        public event EventHandler<DataGridDeletingRowsEventArgs> DeletingRows
        {
            add { deletingRowsHandler += value; }
            remove { deletingRowsHandler -= value; }
        }

        public event EventHandler<DataGridRowsAddedEventArgs> RowsAdded
        {
            add { rowsAddedHandler += value; }
            remove { rowsAddedHandler -= value; }
        }

        public event EventHandler<DataGridRowsDeletedEventArgs> RowsDeleted
        {
            add { rowsDeletedHandler += value; }
            remove { rowsDeletedHandler -= value; }
        }

        public event EventHandler<C1DragStartedEventArgs> ColumnHeaderDragStarted
        {
            add { columnHeaderDragStartedHandler += value; }
            remove { columnHeaderDragStartedHandler -= value; }
        }

        public event EventHandler<C1DragDeltaEventArgs> ColumnHeaderDragDelta
        {
            add { columnHeaderDragDeltaHandler += value; }
            remove { columnHeaderDragDeltaHandler -= value; }
        }

        public event EventHandler<C1DragCompletedEventArgs> ColumnHeaderDragCompleted
        {
            add { columnHeaderDragCompletedHandler += value; }
            remove { columnHeaderDragCompletedHandler -= value; }
        }

        public event EventHandler<DataGridColumnReorderingEventArgs> ColumnReordering
        {
            add { columnReorderingHandler += value; }
            remove { columnReorderingHandler -= value; }
        }

        public event EventHandler<DataGridColumnEventArgs> ColumnReordered
        {
            add { columnFrozenHandler += value; }
            remove { columnFrozenHandler -= value; }
        }

        public event EventHandler<DataGridColumnEventArgs> ColumnResizing
        {
            add { columnResizingHandler += value; }
            remove { columnResizingHandler -= value; }
        }

        public event EventHandler<DataGridColumnEventArgs> ColumnResized
        {
            add { columnResizedHandler += value; }
            remove { columnResizedHandler -= value; }
        }

        public event EventHandler<DataGridRowEventArgs> RowDetailsVisibilityChanged
        {
            add { rowDetailsVisibilityChangedHandler += value; }
            remove { rowDetailsVisibilityChangedHandler -= value; }
        }

        public event EventHandler<DataGridRowEventArgs> RowResizing
        {
            add { rowResizingHandler += value; }
            remove { rowResizingHandler -= value; }
        }

        public event EventHandler<DataGridRowEventArgs> RowResized
        {
            add { rowHeaderHandler += value; }
            remove { rowHeaderHandler -= value; }
        }

        public event EventHandler<DataGridColumnEditableValueEventArgs<IDataGridFilter>> FilterLoading
        {
            add { editableValueFilterHandler += value; }
            remove { editableValueFilterHandler -= value; }
        }

        public event EventHandler<DataGridColumnValueEventArgs<IDataGridFilter>> FilterOpened
        {
            add { columnValueFilterHandler += value; }
            remove { columnValueFilterHandler -= value; }
        }
        #endregion

        #region properties
        // Returns null in three cases: there is no model, there is no data connection, or the data
        // source is not an ICollectionView, because the as cast then yields null.
        public ICollectionView DataSourceView
        {
            get
            {
                if (Model == null || Model.DataConnection == null)
                    return null;

                return Model.DataConnection.DataSource as ICollectionView;
            }
        }

        // Plain wrappers over the gridState and gridModel fields; the editing methods below check
        // View for null before using it, so an unset View makes them return false.
        internal GridContext View
        {
            get { return gridState; }
            set { gridState = value; }
        }

        internal DataGridModel Model
        {
            get { return gridModel; }
            set { gridModel = value; }
        }

        // Combines the flags of both properties before testing for Left, so either property
        // containing Left is enough to make this true.
        internal bool HasFreezing
        {
            get
            {
                return (ShowVerticalFreezingSeparator | CanUserFreezeColumns).HasFlag(DataGridColumnFreezing.Left);
            }
        }

        // The getter hands out the stored list itself and the setter replaces it, so changes made
        // through the returned list act on the grid's own ranges.
        public List<DataGridCellsRange> MergedRanges
        {
            get { return cellsRanges; }
            set { cellsRanges = value; }
        }

        // Reads Model without a null check, so Model must be assigned before columns are accessed.
        public DataGridColumnCollection Columns
        {
            get
            {
                return Model.Columns;
            }
        }

        public bool Focused
        {
            get { return isColumnSizing; }
            private set { isColumnSizing = value; }
        }

        // Goes through GetCell, so index lookup is resolved entirely by Model.GetCell.
        public DataGridCell this[int rowIndex, int columnIndex]
        {
            get { return GetCell(rowIndex, columnIndex); }
        }

        // Returns null instead of throwing when the row, the column or the model is missing.
        public DataGridCell this[DataGridRow row, DataGridColumn column]
        {
            get
            {
                if (row == null || column == null || Model == null)
                    return null;

                return Model.GetCell(row, column);
            }
        }

        // Yields null when there is no model; TopRows and BottomRows below read through this value
        // without a check, so they need Model to be set.
        public DataGridRowCollection Rows
        {
            get
            {

                if (Model != null)
                    return Model.Rows;

                return null;
            }
        }

        public Collection<DataGridRow> TopRows
        {
            get
            {
                return Rows.TopRows;
            }
        }

        public Collection<DataGridRow> BottomRows
        {
            get
            {
                return Rows.BottomRows;
            }
        }

        // Without a model, the getter returns null and the setter does nothing, so assigning a
        // cell before the model exists is silently dropped.
        public DataGridCell CurrentCell
        {
            get
            {
                if (Model != null)
                    return Model.FocusAndEditingManager.CurrentCell;

                return null;
            }
            set
            {
                if (Model != null)
                    Model.SetCurrentCell(value);
            }
        }

        // Builds a new array on each read by keeping only selected rows of type Item and taking
        // their bound items; for example, a selection of two item rows and one row of another type
        // gives an array of two items.
        public object[] SelectedItems
        {
            get
            {
                return Selection.SelectedRows.Where(row => row.Type == DataGridRowType.Item)
                    .Select(row => row.Item)
                    .ToArray();
            }
        }

        // This and the grouped, filtered and sorted column lists read straight from the model's
        // managers, so all of them need Model to be set.
        public DataGridSelection Selection
        {
            get
            {


                return Model.SelectionManager.Selection;
            }
        }

        public DataGridColumn[] GroupedColumns
        {
            get
            {

                return Model.GroupManager.GroupedColumns;
            }
        }

        public DataGridColumn[] FilteredColumns
        {
            get
            {

                return Model.FilterManager.FilteredColumns;
            }
        }

        public DataGridColumn[] SortedColumns
        {
            get
            {

                return Model.SortManager.SortedColumns;
            }
        }
        #endregion

        #region methods
        // These hit-testing helpers forward to View without checking it, so View must be assigned
        // before they are called.
        public DataGridCell GetCellFromFrameworkElement(FrameworkElement element)
        {
            return View.GetCellFromFrameworkElement(element);
        }

        public DataGridCell GetCellFromPoint(Point point)
        {
            return View.GetCellFromPoint(point, true);
        }
        public DataGridCell GetCell(int rowIndex, int columnIndex)
        {
            return Model.GetCell(rowIndex, columnIndex);
        }

        public DataGridDetailsPresenter GetDetailFromPoint(Point point)
        {
            return View.GetDetailFromPoint(point);
        }

        // The cast picks the RoutedEventArgs overload, because a bare null would match both the
        // DataGridCell and RoutedEventArgs overloads and would not compile.
        public bool BeginEdit()
        {
            return BeginEdit((RoutedEventArgs)null);
        }

        // Each BeginEdit overload short-circuits to false when View is null, so the view is never
        // touched in that case.
        public bool BeginEdit(int rowIndex, int columnIndex)
        {
            return View != null && View.BeginEdit(rowIndex, columnIndex);
        }

        public bool BeginEdit(DataGridCell cell)
        {
            return View != null && View.BeginEdit(cell);
        }

        public bool BeginEdit(RoutedEventArgs editingEventArgs)
        {
            return View != null && View.BeginEdit(editingEventArgs);
        }

        // CancelEdit discards changes and leaves editing mode. The parameterless EndEdit commits
        // changes and also leaves editing mode.
        public bool CancelEdit()
        {
            return EndEdit(false, true);
        }

        public bool EndEdit()
        {
            return EndEdit(true, true);
        }

        public bool EndEdit(bool commitChanges)
        {
            return this.EndEdit(commitChanges, true);
        }

        // All EndEdit and CancelEdit forms end here; passing false for exitEditingMode is the only
        // way to keep the editor open after committing or discarding.
        public bool EndEdit(bool commitChanges, bool exitEditingMode)
        {
            return View != null && View.EndEdit(commitChanges, exitEditingMode);
        }

        // Unlike the cell-level editing methods, this reads View without a null check, so View
        // must be assigned first.
        public bool EndEditRow(bool commitChanges)
        {
            return View.EndEditRow(commitChanges);
        }

        /// <summary>
        /// Begins a special edit mode that is referenced to as an add-new mode.
        /// </summary>
        /// <returns>True if the operation succeeds, false if it doesn't.</returns>
        public bool BeginNewRow()
        {
            // The conditions run in order, so the add-new mode is only requested when a view
            // exists and it allows users to add rows; otherwise the method returns false without
            // calling BeginNewRow.
            return View != null && View.CanUserAddRows && View.BeginNewRow();
        }
        #endregion
    }
}

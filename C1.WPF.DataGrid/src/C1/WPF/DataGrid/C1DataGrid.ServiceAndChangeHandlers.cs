///Provides a Windows Presentation Foundation (WPF) grid control that enables users to edit, sort, filter and group relational data using a Microsoft Excel? style style user interface.
namespace C1.WPF.DataGrid
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    
    /// <summary>
    /// DataGrid control.
    /// </summary>  
    public partial class C1DataGrid : Control, ISupportInitialize, INotifyPropertyChanged
    {
        #region IDataGridService
        /// <summary>
        /// Commits or cancels changes to the new row and add it to the rows collection.
        /// </summary>
        /// <param name="commitChanges"><B>true</B> to commit changes; otherwise, <B>false</B>.</param>
        /// <returns>true - success commit/cancel, false otherwise</returns>
        public bool EndNewRow(bool commitChanges)
        {
            // Returns false without touching the view until it exists and reports itself
            // initialized, so callers cannot end a new row before the grid has been laid out.
            return (View != null && View.IsInittialized) && View.EndNewRow(commitChanges);
        }

        /// <summary>
        /// Removes the row.
        /// </summary>
        /// <param name="rowIndex">Index of the row to remove.</param>
        /// <returns><B>true</B> if the removal succeded otherwise <B>false</B>.</returns>
        public bool RemoveRow(int rowIndex)
        {
            // The single index is wrapped in a one-element array so that single and multiple
            // removals go through the same view call. The result is false while the view is
            // missing or not initialized.
            return (View != null && View.IsInittialized) && View.RemoveRows(new int[] { rowIndex });
        }

        /// <summary>
        /// Removes the rows.
        /// </summary>
        /// <param name="removedRows">Array of rows to remove.</param>
        /// <returns><B>true</B>if the removal succeded otherwise <B>false</B>.</returns>
        public bool RemoveRows(DataGridRow[] removedRows)
        {
            // Rows are removed only once the view is initialized. Before that the call returns
            // false and nothing is removed.
            return (View != null && View.IsInittialized) && View.RemoveRows(removedRows);
        }

        /// <summary>
        /// Removes the rows.
        /// </summary>
        /// <param name="rowIndexes">The row indexes to remove.</param>
        /// <returns><B>true</B> if the removal succeded otherwise <B>false</B>.</returns>
        public bool RemoveRows(int[] rowIndexes)
        {
            // Same guard as the other removal overloads: false while the view is missing or
            // uninitialized.
            return (View != null && View.IsInittialized) && View.RemoveRows(rowIndexes);
        }

        /// <summary>
        /// Gets the Viewport coordinates of the DataGrid.
        /// </summary>
        public DataGridViewport Viewport
        {
            // Stays null until the view is initialized, so callers must check for null before
            // reading viewport coordinates.
            get
            {
                if (View != null && View.IsInittialized)
                    return View.Viewport;
                return null;
            }
        }

        /// <summary>
        /// Scrolls the specified item or column into view.
        /// </summary>
        /// <param name="item">The item to scroll into view.</param>
        /// <param name="column">The column to scroll into view.</param>        
        public void ScrollIntoView(object item, DataGridColumn column)
        {
            // Scrolling requests are silently dropped while there is no view. These overloads
            // check only that the view exists, not that it is initialized.
            if (View != null)
                View.ScrollIntoView(item, column);
        }

        /// <summary>
        /// Automatically scroll current cell into view
        /// </summary>
        public void ScrollIntoView()
        {
            if (View != null)
                View.ScrollIntoView();
        }

        /// <summary>
        /// Scrolls the specified row or cell into view
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        public void ScrollIntoView(int rowIndex, int columnIndex)
        {
            if (View != null)
                View.ScrollIntoView(rowIndex, columnIndex);
        }

        /// <summary>
        /// Scrolls the specified element into view
        /// </summary>
        /// <param name="element"></param>
        public void ScrollIntoView(FrameworkElement element)
        {
            if (View != null)
                View.ScrollIntoView(element);
        }

        /// <summary>
        /// Moves the requested selection up one page.
        /// </summary>
        /// <param name="changeSelection">if set to <c>true</c> the selection is changed.</param>
        /// <returns></returns>
        public bool PageUp(bool changeSelection)
        {
            // False when there is no view; otherwise the view decides whether the page move
            // succeeded.
            return View != null && View.PageUp(changeSelection);
        }

        /// <summary>
        /// Moves the requested selection down one page.
        /// </summary>
        /// <param name="changeSelection">if set to <c>true</c> the selection is changed.</param>
        /// <returns></returns>
        public bool PageDown(bool changeSelection)
        {
            return View != null && View.PageDown(changeSelection);
        }

        /// <summary>
        /// Reloads the DataGrid.
        /// </summary>
        /// <param name="createColumns">specifies whether the grid should recreate the columns (if set to <c>true</c>) or try to keep them (if set to <c>false</c>).</param>
        /// <returns></returns>
        public bool Reload(bool createColumns)
        {
            // Reloading does nothing when there is no model.
            if (Model != null)
                Model.Reload(createColumns);

            // Always returns true, whether or not a model was there to reload.
            return true;
        }

        /// <summary>
        /// Recycles and refreshes the presenter views. It will recover the portion of
        /// the presenters towards the DataGrid's viewport.
        /// </summary>
        /// <param name="recycle">Specify whether the presenter views should be totally recycled (when the DataGrid's control is then forced to reuse and redistribute all presenter views), 
        /// or just refreshed and arranged back to the correct position.</param>
        /// <param name="refreshRows">Specify whether the rows should be refreshed. It will force their column presenters
        /// to regenerate all columns required in the associated DataGrid's viewport.</param>
        /// <param name="refreshCells">Specify whether the cells should be refreshed. it will force cell presenters to re-elaborate their visual states.</param>
        /// <param name="refreshColumnHeaders">Specify whether the column headers should be refreshed.</param>
        /// <param name="refreshRowHeaders">Specify whether the row headers should be refreshed.</param>
        public void Refresh(bool recycle = false, bool refreshRows = true, bool refreshCells = true, bool refreshColumnHeaders = true, bool refreshRowHeaders = true)
        {
            if (View != null)
                View.Refresh(recycle, refreshRows, refreshCells, refreshColumnHeaders, refreshRowHeaders);
        }

        /// <summary>
        /// Moves the column.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="targetDisplayIndex">Index of the targetdisplay.</param>
        public void MoveColumn(DataGridColumn column, int targetDisplayIndex)
        {
            if (Model != null)
                Model.MoveColumn(column, targetDisplayIndex);
        }

        /// <summary>
        /// Sorts the rows by the specified column with the specified sort direction.
        /// </summary>
        /// <param name="column">The column to sort by.</param>
        /// <param name="direction">The direction of the sort, see <see cref="DataGridSortDirection"/>.</param>
        public void SortBy(DataGridColumn column, DataGridSortDirection direction)
        {
            // The column and direction are packed into a single structured value so that every
            // sort overload reaches the model in the same form.
            Model.SortBy(new DataGridColumnValue<DataGridSortDirection>(new KeyValuePair<DataGridColumn, DataGridSortDirection>(column, direction)));
        }

        /// <summary>
        /// Overloaded method to allow to preserve the sorting priority of the columns while we're sorting one.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="preservePreviousSorting">if set to <c>true</c> the sorting priority of the column is preserved.</param>
        public void SortBy(DataGridColumn column, DataGridSortDirection direction, bool preservePreviousSorting)
        {
            Model.SortBy(column, direction, preservePreviousSorting);
        }

        /// <summary>
        /// Sorts the rows by the specified column(s).
        /// Sort direction is set to <see cref="DataGridSortDirection.Ascending"/>.
        /// </summary>
        /// <param name="columns">The columns to sort by.</param>
        public void SortBy(params DataGridColumn[] columns)
        {
            List<DataGridColumnValue<DataGridSortDirection>> columnsAndDirections = new List<DataGridColumnValue<DataGridSortDirection>>();
            // A null params array is treated as empty, so an empty array of sort descriptions is
            // passed to the model rather than null.
            foreach (DataGridColumn column in columns ?? new DataGridColumn[0])
            {
                // This overload always sorts ascending. Use the pair or structured overloads to
                // choose a direction per column.
                columnsAndDirections.Add(new DataGridColumnValue<DataGridSortDirection>(column, DataGridSortDirection.Ascending));
            }
            Model.SortBy(columnsAndDirections.ToArray());
        }

        /// <summary>
        /// Sorts the rows by the specified pairs of columns and sort directions.
        /// </summary>
        /// <param name="columns">The columns with their sort directions.</param>
        public void SortBy(params KeyValuePair<DataGridColumn, DataGridSortDirection>[] columns)
        {
            // Sorting is skipped when there is no model. The pairs are converted one-to-one, in
            // order, so the order of the arguments is the sort priority.
            if (Model != null)
                Model.SortBy(columns.Select(kvp => new DataGridColumnValue<DataGridSortDirection>(kvp)).ToArray());
        }

        /// <summary>
        /// Sorts the rows by the specified structures of columns and sort directions.
        /// </summary>
        /// <param name="columns">The columns with sort directions.</param>
        public void SortBy(params DataGridColumnValue<DataGridSortDirection>[] columns)
        {
            if (Model != null)
                Model.SortBy(columns);
        }

        #region FilterBy

        /// <summary>
        /// Filters the rows by introducing a new DataFilter over the specified column.
        /// This method is designed to be used in order to provide a filtering when the UI changes, like setting the filter in the DataGridColumnFilter's combobox.
        /// </summary>
        /// <param name="column">The column to filter by with a unique filter state</param>
        /// <param name="filterState">the filter state in which the column has is on the end of the operation</param>
        public void FilterBy(DataGridColumn column, DataGridFilterState filterState)
        {
            // The column and its filter state are wrapped in one structured value before being
            // handed to the model.
            Model.FilterBy(new DataGridColumnValue<DataGridFilterState>(column, filterState));
        }


        /// <summary>
        /// Overloaded method which allows the developer to preserve previous filters.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="filterState">The filter state.</param>
        /// <param name="preservePreviousFilters">if set to <c>true</c> the previous filters are preserved.</param>
        public void FilterBy(DataGridColumn column, DataGridFilterState filterState, bool preservePreviousFilters)
        {
            Model.FilterBy(column, filterState, preservePreviousFilters);
        }

        /// <summary>
        /// Filters the rows by introducing a new DataFilter over the pair of specified column and
        /// sortstate of the filter, which is used in case FilterBy is called again.
        /// This method is designed to be used in order to provide a filtering when the UI changes, like setting the filter in the DataGridColumnFilter's combobox.
        /// </summary>
        /// <param name="columns">The Pair of KeyValuePairs representing the column to be filtered on and it's filter state</param>
        public void FilterBy(params KeyValuePair<DataGridColumn, DataGridFilterState>[] columns)
        {
            // Each pair becomes one structured value, in the same order as the arguments.
            Model.FilterBy(columns.Select(kvp => new DataGridColumnValue<DataGridFilterState>(kvp)).ToArray());
        }

        /// <summary>
        /// Filters the rows by introducing a new DataFilter over the structures of columns and sortstate of the filter.
        /// This method is designed to be used in order to provide a filtering when the UI changes, like setting the filter in the DataGridColumnFilter's combobox.
        /// </summary>
        /// <param name="columns">The columns with the filter state.</param>
        public void FilterBy(params DataGridColumnValue<DataGridFilterState>[] columns)
        {
            Model.FilterBy(columns);
        }

        /// <summary>
        /// Refreshes the filter.
        /// </summary>
        public void RefreshFilter()
        {
            Model.RefreshFilter();
        }

        #endregion

        #region Group
        /// <summary>
        /// Groups by the specified column with the specified sort direction.
        /// On the contrast with the <see cref="SortBy(DataGridColumn, DataGridSortDirection)"/> method,
        /// when the GroupBy column is requested again it will reverse its sort direction. To preserve the sort direction
        /// use the structured overloads <see cref="GroupBy(DataGridColumnValue{DataGridSortDirection}[])"/> method. 
        /// </summary>
        /// <param name="column">The column to group by.</param>
        /// <param name="direction">The direction of the sort, see <see cref="DataGridSortDirection"/>. This value will be used to sort the groups.</param>
        public void GroupBy(DataGridColumn column, DataGridSortDirection direction)
        {
            // Unlike SortBy, asking again for the same column reverses its group sort direction,
            // as described above.
            Model.GroupBy(new DataGridColumnValue<DataGridSortDirection>(column, direction));
        }

        /// <summary>
        ///  Overloaded method which allows the developer to preserve other columns grouping.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="preserveOtherColumnsGrouping">if set to <c>true</c> [preserve other columns grouping].</param>
        public void GroupBy(DataGridColumn column, DataGridSortDirection direction, bool preserveOtherColumnsGrouping)
        {
            // The single column is wrapped in a one-element array so it can use the model overload
            // that takes the preserve flag.
            Model.GroupBy(new DataGridColumnValue<DataGridSortDirection>[] { new DataGridColumnValue<DataGridSortDirection>(column, direction) }, preserveOtherColumnsGrouping);
        }

        /// <summary>
        /// Groups the rows by the specified column(s).
        /// Group sort direction of the selected columns is set to <see cref="DataGridSortDirection.Ascending"/>.
        /// On the contrast with the <see cref="SortBy(DataGridColumn, DataGridSortDirection)"/> method,
        /// when the GroupBy column is requested again it will reverse its sort direction. To preserve the sort direction
        /// use the structured overload <see cref="GroupBy(DataGridColumnValue{DataGridSortDirection}[])"/> method.
        /// </summary>
        /// <param name="columns">The columns to group by.</param>
        public void GroupBy(params DataGridColumn[] columns)
        {
            var valuedColumns = new List<DataGridColumnValue<DataGridSortDirection>>();
            // A null params array becomes an empty list, and every listed column is grouped
            // ascending.
            foreach (var col in columns ?? new DataGridColumn[0])
            {
                valuedColumns.Add(new DataGridColumnValue<DataGridSortDirection>(col, DataGridSortDirection.Ascending));
            }
            Model.GroupBy(valuedColumns.ToArray());
        }

        /// <summary>
        /// Overloaded method which accepts KeyValuePairs instead of a column structure.
        /// </summary>
        /// <param name="columns"></param>
        public void GroupBy(params KeyValuePair<DataGridColumn, DataGridSortDirection>[] columns)
        {
            // Pairs are converted in argument order, so the first pair is the outermost grouping
            // level.
            Model.GroupBy(columns.Select(kvp => new DataGridColumnValue<DataGridSortDirection>(kvp)).ToArray());
        }

        /// <summary>
        /// Groups the rows by with the specified column(s) and sort direction(s).
        /// </summary>
        /// <param name="columns">The columns to group by with their direction(s).</param>
        public void GroupBy(params DataGridColumnValue<DataGridSortDirection>[] columns)
        {
            Model.GroupBy(columns);
        }
        #endregion

        #region FocusChanged events
        private void OnGridGotFocus(object sender, RoutedEventArgs e)
        {
            // The flag is set before the view reacts, so the view's focus handling already sees
            // the grid as focused.
            Focused = true; 

            if (View != null && View.IsInittialized)
                 View.HandleOnFocus();
        }
 
        private void OnGridLostFocus(object sender, RoutedEventArgs e)
        {
            var focused = PlatformIndependent.C1GetLogicalFocusedElement(this);
            // The flag is cleared before the view handles the lost focus.
            Focused = false;

            if (View != null && View.IsInittialized)
                View.HandleOnLostFocus();
        }


        /// <summary>
        /// Forwards the request even when the view is not yet initialized. EnsureView is expected
        /// to cope with that state.
        /// </summary>
        internal void UpdateView(bool setVisible = false)
        {
            if (View != null)
                View.EnsureView(setVisible);
        }

        /// <summary>
        /// True when either the view reports focus inside itself or the control itself has focus.
        /// Without a view, only the control's own focus counts.
        /// </summary>
        internal bool HasFocusWithin()
        {
            if (View != null)
            {
                if (View.IsTheViewFocused())
                    return true;
                return IsFocused;
            }

            return IsFocused;
        }

        /// <summary>
        /// Text input is handled separately from key presses, so typed characters reach the grid
        /// even when no key handler consumed them.
        /// </summary>
        private void SubscribeInputEvents()
        {
            KeyDown += DataGridPreviewKeyDown;
            TextInput += DataGridTextInput;
        }

        #endregion

        #region Invalidate methods

        /// <summary>
        /// Moving group rows changes where rows sit, so every presenter is fully recycled instead
        /// of merely rearranged.
        /// </summary>
        private void OnGroupRowPositionChanged(DataGridGroupRowPosition position)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(true, true, true, true, true);
        }
        #endregion

        #endregion

        #region Constraints

        /// <summary>
        /// Row header width and column header height both feed the root grid's first column and
        /// row, so any change to them rebuilds both definitions.
        /// </summary>
        private void OnRowHeaderWidthChanged(double d)
        {
            UpdateHeaderDefinitions();
        }

        private void OnColumnHeaderHeightChanged(double d)
        {
            UpdateHeaderDefinitions();
        }

        #endregion

        private void OnHeadersVisibilityChanged(DataGridHeadersVisibility value)
        {
            UpdateHeaderDefinitions();
        }

        private void UpdateHeaderDefinitions()
        {
            // Column 0 of the root template grid holds the row headers and row 0 holds the column
            // headers. A hidden header kind collapses its track to zero. For example, with
            // HeadersVisibility set to Column only, column 0 gets width 0 and row 0 gets
            // ColumnHeaderHeight.
            if (_elementRoot != null)
            {
                // The count checks guard against a template that defines no tracks, in which case
                // indexing [0] would throw.
                if (_elementRoot.ColumnDefinitions.Count > 0)
                    _elementRoot.ColumnDefinitions[0].Width = new GridLength((HeadersVisibility & DataGridHeadersVisibility.Row) == DataGridHeadersVisibility.Row ? RowHeaderWidth : 0);

                if (_elementRoot.RowDefinitions.Count > 0)
                    _elementRoot.RowDefinitions[0].Height = new GridLength((HeadersVisibility & DataGridHeadersVisibility.Column) == DataGridHeadersVisibility.Column ? ColumnHeaderHeight : 0);
            }
        }

        private void OnAutoGenerateColumnsChanged(bool dirty)
        {
            if (Model != null)
                Model.AutoGenerateColumns();
        }

        private void OnIsReadOnlyChanged(bool allowAdd)
        {
            // When the grid becomes read-only, any open edit must be closed. The code first tries
            // to commit, and if the commit is refused it cancels, so no edit survives the switch.
            if (IsReadOnly)
                if (!EndEdit(true, true))
                    EndEdit(false, true);

            // Whether the new row may appear depends on IsReadOnly, so the new-row manager
            // re-evaluates it after every change.
            if (Model != null)
                Model.NewRowManager.EnsureNewRow();
        }

        private void NotifyItemsSourceChanged(System.Collections.IEnumerable items)
        {
            // Passes the current ItemsSource property rather than the callback argument, so the
            // model always receives the value now in effect.
            Model.OnItemsSourceChanged(ItemsSource);
        }

        private void OnNewRowVisibilityChanged(DataGridNewRowVisibility e)
        {
            if (Model != null)
                Model.NewRowManager.EnsureNewRow();
        }

        private void OnVerticalScrollBarVisibilityChanged(ScrollBarVisibility visibility)
        {
            if (View != null && View.IsInittialized)
                View.UpdateVerticalScrollBar();
        }

        private void OnHorizontalScrollBarVisibilityChanged(ScrollBarVisibility visibility)
        {
            if (View != null && View.IsInittialized)
                View.UpdateHorizontalScrollBar();
        }

        private void OnSelectionModeChanged(DataGridSelectionMode e)
        {
            // The selection object keeps its own copy of the mode, and it has to be updated
            // whenever the property changes.
            if (Model != null)
                Model.SelectionManager.Selection.Mode = SelectionMode;
        }

        private void OnSelectedIndexChanged(int index)
        {
            SelectRowByIndex(SelectedIndex);
        }

        internal void SelectRowByIndex(int index)
        {
            // Index-based selection applies only in row-selection modes and not while the grid
            // itself is updating selection. Without the isUpdating guard, writing SelectedIndex
            // from inside the grid would re-enter selection.
            if (Model != null && !isUpdating && DataGridSelectionModeExtension.IsRowSelectionMode(SelectionMode))
            {
                // An out-of-range index other than -1 is ignored and leaves the current selection
                // as it is. A value of -1 clears the selection.
                if (index >= 0 && index < Model.Rows.Count)
                {
                    // No row is selected while there are no columns.
                    if (Model.Columns.Count > 0)
                        Model.SelectionManager.Select(Model.Rows[index], false, false);
                }
                else if (index == -1)
                    Model.SelectionManager.Clear();
            }
        }

        private void OnSelectedItemChanged(object item)
        {
            SelectRowByItem();
        }

        internal bool SelectRowByItem()
        {
            if (Model != null && !isUpdating)
            {
                if (SelectedItem != null)
                {
                    // Rows are looked up by data item. An item that is not in the rows collection
                    // yields null, and the method then returns false with the selection unchanged.
                    var row = Model.Rows[SelectedItem];
                    if (row != null)
                    {
                        Model.SelectionManager.Select(row, false, false);
                        return true;
                    }
                }
                else
                    Model.SelectionManager.Clear();
            }

            return false;
        }

        private void OnSelectedItemsChanged(IList<object> items)
        {
        }

        private void OnCurrentColumnChanged(DataGridColumn column)
        {
            SyncCurrentColumn();
        }

        private void SyncCurrentColumn()
        {
            // During initialization the values set in markup are not pushed to the model, because
            // it may not yet reflect the final columns.
            if (Model != null && !isInitializing)
            {
                // A null CurrentColumn clears the model's current column instead of being passed
                // through as a value.
                if (CurrentColumn == null)
                    Model.ClearCurrentColumn(true);
                else
                    Model.SetCurrentColumn(CurrentColumn, true);
            }
        }

        private void OnCurrentRowChanged(DataGridRow row)
        {
            SyncCurrentRow();
        }

        private void SyncCurrentRow()
        {
            // Same rule as for the current column: nothing is synced while initializing, and a
            // null row clears the current row.
            if (Model != null && !isInitializing)
            {
                if (CurrentRow == null)
                    Model.ClearCurrentRow(true);
                else
                    Model.SetCurrentRow(CurrentRow, true);
            }
        }

        private void OnRowHeightChanged(DataGridLength height)
        {
            // Only absolute and auto heights reach the model. Any other kind of length is replaced
            // by a length built from its numeric value alone. Assigning RowHeight re-enters this
            // handler, and that second pass forwards the normalized value.
            if (!RowHeight.IsAbsolute && !RowHeight.IsAuto)
                RowHeight = new DataGridLength(RowHeight.Value);
            else if (Model != null)
                Model.UpdateRowHeight(height);
        }

        private void OnGroupRowHeightChanged(DataGridLength height)
        {
            if (!RowHeight.IsAbsolute && !RowHeight.IsAuto)
                GroupRowHeight = new DataGridLength(GroupRowHeight.Value);
            else if (Model != null)
                Model.UpdateGroupRowHeight(height);
        }

        private void OnMinRowHeightChanged(double height)
        {
            // Infinite, NaN and negative minimums are coerced to 0, for example -5 becomes 0. The
            // reassignment re-enters the handler, and the valid value is then pushed to the model.
            if (double.IsInfinity(MinRowHeight) || double.IsNaN(MinRowHeight) || MinRowHeight < 0)
                MinRowHeight = 0;
            else if (Model != null)
                Model.UpdateMinRowHeight();
        }

        private void OnMaxRowHeightChanged(double height)
        {
            // NaN and negative maximums are coerced to positive infinity, meaning no limit. Unlike
            // the minimum, infinity is itself a valid maximum.
            if (double.IsNaN(MaxRowHeight) || MaxRowHeight < 0)
                MaxRowHeight = double.PositiveInfinity;
            else if (Model != null)
                Model.UpdateMaxRowHeight();
        }

        private void OnMinColumnWidthChanged(double width)
        {
            // Infinite, NaN and negative minimum column widths are coerced to 0.
            if (double.IsInfinity(MinColumnWidth) || double.IsNaN(MinColumnWidth) || MinColumnWidth < 0)
                MinColumnWidth = 0;
            if (Model != null)
                Model.UpdateMinColumnWidth(width);
        }

        private void OnMaxColumnWidthChanged(double width)
        {
            // NaN and negative maximum widths become positive infinity, which means unbounded.
            if (double.IsNaN(MaxColumnWidth) || MaxColumnWidth < 0)
                MaxColumnWidth = double.PositiveInfinity;
            if (Model != null)
                Model.UpdateMaxColumnWidth(width);
        }

        private void OnShowFluidMouseOverChanged(bool show)
        {
            if (ShowFluidMouseOver)
            {
                // Before the control is loaded, the subscriptions are deferred to the Loaded
                // handler, because the edit and mouse hooks need a loaded visual tree.
                if (!_isLoaded)
                {
                    Loaded += OnGridLoaded;
                }
                else
                {
                    this.MouseMove += OnGridMouseOver;
                    BeganEdit += OnBeganEdit;
                    CancelingEdit += OnEndingEdit;
                    CommittingEdit += OnCommittingEdit;
                }
            }
            else
            {
                // Removing a handler that was never added is a no-op for C# events, so turning the
                // option off is harmless even if it was never on.
                this.MouseMove -= OnGridMouseOver;
                BeganEdit -= OnBeganEdit;
                CancelingEdit -= OnEndingEdit;
                CommittingEdit -= OnCommittingEdit;
            }
        }

        #region OnStylePropertyChanged events
        
        #region UpdateRows
        private void OnUpdateRowsFlagChanged(bool dirty)
        {
            // Alternation counts decide the alternating row backgrounds, so they are recomputed
            // when this flag changes.
            if (View != null && View.IsInittialized)
                View.RefreshAlternationCounts();
        }
        #endregion

        #region Background brushes
        private void OnRowBackgroundChanged(Brush brush)
        {
            // The scroll bar corners take their colors from the row, header and selection brushes,
            // so each of these brush changes refreshes them.
            if (View != null && View.IsInittialized)
                View.RefreshScrollBarsBackground();
        }
        private void OnAlternatingRowBackgroundChanged(Brush brush)
        {
            if (View != null && View.IsInittialized)
                View.RefreshScrollBarsBackground();
        }
        private void OnColumnHeaderBackgroundChanged(Brush brush)
        {
            if (View != null && View.IsInittialized)
                View.RefreshScrollBarsBackground();
        }
        private void OnRowHeaderBackgroundChanged(Brush brush)
        {
            if (View != null && View.IsInittialized)
                View.RefreshScrollBarsBackground();
        }
        private void OnSelectionBackgroundChanged(Brush brush)
        {
            if (View != null && View.IsInittialized)
                View.RefreshScrollBarsBackground();
        }
        private void OnMouseOverBackgroundChanged(Brush brush)
        {
            if (View != null && View.IsInittialized)
                View.RefreshScrollBarsBackground();
        }
        #endregion

        
        #region LeadingColumnWidth

        private void OnLeadingColumnWidthChanged(DataGridLength width)
        {
            // Same normalization as RowHeight: a length that is neither auto nor absolute is
            // reassigned, and the valid value then refreshes the row header sizes.
            if (!LeadingColumnWidth.IsAuto && !LeadingColumnWidth.IsAbsolute)
                LeadingColumnWidth = width;
            else if (View != null && View.IsInittialized)
                View.RefreshRowHeadersSize();
        }
        #endregion

        #region FrozenColumnsWidth
        private void OnFrozenColumnsWidthChanged(double width)
        {
            // The width of the frozen columns affects how the row header area is sized, so the row
            // headers are resized.
            if (View != null && View.IsInittialized)
                View.RefreshRowHeadersSize();
        }
        #endregion

        #region GridLinesVisibility

        internal bool AreVerticalGridLinesVisible
        {
            get { return isRowSizing; }
            private set { isRowSizing = value; }
        }

        internal bool AreHorizontalGridLinesVisible
        {
            get { return isSelectionDragging; }
            private set { isSelectionDragging = value; }
        }

        private void OnGridLinesVisibilityChanged(DataGridGridLinesVisibility visibility)
        {
            var v = GridLinesVisibility;
            // GridLinesVisibility is a flags value. For example, All or a combination that
            // includes both Vertical and Horizontal sets both booleans, and None clears both.
            AreVerticalGridLinesVisible = (v & DataGridGridLinesVisibility.Vertical) == DataGridGridLinesVisibility.Vertical;
            AreHorizontalGridLinesVisible = (v & DataGridGridLinesVisibility.Horizontal) == DataGridGridLinesVisibility.Horizontal;
            
            if (View != null && View.IsInittialized)
                View.RefreshGridLines();
        }
        
        internal Brush ActualHorizontalGridLinesBrush
        {
            get { return separatorBrush; }
            private set { separatorBrush = value; }
        }

        /// <summary>
        /// Occurs when the horizontal grid line brush is changed.
        /// </summary>
        /// <param name="brush">The brush.</param>
        private void OnHorizontalGridLinesBrushChanged(Brush brush)
        {
            // The effective brush is cached before the view refresh reads it.
            ActualHorizontalGridLinesBrush = HorizontalGridLinesBrush;

            if (View != null && View.IsInittialized)
                View.RefreshGridLines();
        }

        internal Brush ActualVerticalGridLinesBrush
        {
            get { return gridLineBrush; }
            private set { gridLineBrush = value; }
        }

        /// <summary>
        /// Occurs when the vertical grid line brush changes.
        /// </summary>
        /// <param name="brush">The brush.</param>
        private void OnVerticalGridLinesBrushChanged(Brush brush)
        {
            // The effective brush is updated first so that the grid line refresh draws with the
            // new value.
            ActualVerticalGridLinesBrush = VerticalGridLinesBrush;
            if (View != null && View.IsInittialized)
                View.RefreshGridLines();
        }


        #endregion

        private void OnCellSpacingChanged(double spacing)
        {
            // Cell spacing changes every presenter's layout, so a full recycle is needed.
            if (View != null && View.IsInittialized)
                View.Refresh(true, true, true, true, true);
        }

        #region Permission properties

        private void OnCanUserReorderColumnsChanged(bool canReorder)
        {
            // Reordering affects header presenters, so the view is fully recycled before the model
            // updates the columns' flags.
            if (View != null && View.IsInittialized)
                View.Refresh(true, true, true, true, true);
            if (Model != null)
                Model.UpdateCanUserReorderColumns();
        }

        private void OnCanUserResizeColumnsChanged(bool canResize)
        {
            if (Model != null)
                Model.UpdateCanUserResizeColumns();
        }

        private void OnCanUserResizeRowsChanged(bool canResize)
        {
            if (Model != null)
                Model.UpdateCanUserResizeRows();
        }

        private void OnCanUserFilterChanged(bool value)
        {
            if (Model != null)
                Model.UpdateCanUserFilter();
        }

        private void OnGroupingFlagChanged(bool value)
        {

        }

        private void OnCanUserAddRowsChanged(bool value)
        {
            // Adding rows is controlled by this flag, IsReadOnly, the new-row visibility and the
            // new-row position, and each of those changes re-checks the new row.
            if (Model != null)
                Model.NewRowManager.EnsureNewRow();
        }

        private void OnNewRowPositionChanged(bool value)
        {
            if (Model != null)
                Model.NewRowManager.EnsureNewRow();
        }

        private void OnShowGroupingPanelChanged(bool value)
        {
            UpdateActualShowGroupingPanel();
        }

        private void OnGroupingPanelFlagChanged(bool value)
        {
            UpdateActualShowGroupingPanel();
        }

        private void OnColumnWidthChanged(DataGridLength value)
        {
            if (Model != null)
                Model.UpdateColumnWidth(value);
        }

        private void UpdateActualShowGroupingPanel()
        {
            // The grouping panel is shown when either CanUserGroup or ShowGroupingPanel is true.
            // It is hidden only when both are false.
            SetValue(ActualShowGroupingPanelProperty, CanUserGroup || ShowGroupingPanel);
        }

        internal bool ActualShowGroupingPanel
        {
            get { return (bool)GetValue(ActualShowGroupingPanelProperty); }
            set { SetValue(ActualShowGroupingPanelProperty, value); }
        }
        #endregion

        #region Freezing

        private void OnFrozenColumnsChanged(DataGridColumnFreezing value)
        {
            // Both the frozen column count and the freezing mode feed the same recalculation.
            if (View != null && View.IsInittialized)
                View.RecalculateFrozenColumns();
        }

        private void OnFreezingModeChanged(DataGridColumnFreezing value)
        {
            if (View != null && View.IsInittialized)
                View.RecalculateFrozenColumns();
        }

        private void OnShowCellsChanged(bool value)
        {
        }
        #endregion

        #region Styles callbacks

        #region CellStyle
        private void OnCellStyleChanged(System.Windows.Style style)
        {
            // Style changes only need the presenters refreshed and rearranged, not recycled, so
            // recycle is false here unlike layout-affecting changes.
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region RowStyle
        private void OnRowStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region NewRowStyle
        private void OnNewRowStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region GroupRowStyle
        private void OnGroupRowStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region GroupRowHeaderStyle
        private void OnGroupRowHeaderStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region ColumnHeaderStyle
        private void OnColumnHeaderStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region GroupColumnHeaderStyle
        private void OnGroupColumnHeaderStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region RowHeaderStyle
        private void OnRowHeaderStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region FocusStyle
        private void OnFocusStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region NewRowHeaderStyle
        private void OnNewRowHeaderStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region DragSourceColumnStyle
        private void OnDragSourceColumnStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region DropIndicatorStyle
        private void OnDropIndicatorStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region DragOverColumnStyle
        private void OnDragOverColumnStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region FilterStyle
        private void OnFilterStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion

        #region LoadingIndicatorStyle
        private void OnLoadingIndicatorStyleChanged(System.Windows.Style style)
        {
            if (View != null && View.IsInittialized)
                View.Refresh(false, true, true, true, true);
        }
        #endregion
        #endregion

        #endregion

        #region Allowed operations

        /// <summary>
        /// Gets whether the rows can be filtered.
        /// </summary>
        public bool IsFilteringRowsAllowed
        {
            // With no model or no data connection, filtering is reported as allowed. Otherwise the
            // connection decides.
            get { return Model == null || Model.DataConnection == null || Model.DataConnection.AllowFilter; }
        }

        /// <summary>
        /// Gets whether the rows can be sorted.
        /// </summary>
        public bool IsSortingRowsAllowed
        {
            // Sorting defaults to allowed when there is no connection to ask.
            get { return Model == null || Model.DataConnection == null || Model.DataConnection.AllowSort; }
        }

        /// <summary>
        /// Gets whether the rows can be grouped.
        /// </summary>
        public bool IsGroupingRowsAllowed
        {
            // Grouping defaults to allowed when there is no connection to ask.
            get { return Model == null || Model.DataConnection == null || Model.DataConnection.AllowGroup; }
        }

        /// <summary>
        /// Gets whether the row details can be toggled.
        /// </summary>
        public bool IsDetailsTogglingAllowed
        {
            // Details can only be toggled when there is a template to show them.
            get { return RowDetailsTemplate != null; }
        }

        /// <summary>
        /// Gets whether new rows can be added.
        /// </summary>
        public bool IsAddingNewRowsAllowed
        {
            get
            {
                // Adding requires editing to be allowed, and that already includes not read-only
                // and CanUserEditRows. The connection must also permit adding.
                if (IsEditingRowsAllowed)
                {
                    if (Model == null || Model.DataConnection == null || Model.DataConnection.AllowAdd)
                        return !IsReadOnly;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets whether rows can be removed.
        /// </summary>
        public bool IsRemovingRowsAllowed
        {
            // Removal ignores CanUserEditRows and depends only on the connection and IsReadOnly.
            get { return (Model == null || Model.DataConnection == null || Model.DataConnection.AllowRemove) && !IsReadOnly; }
        }

        /// <summary>
        /// Gets whether rows can be edited.
        /// </summary>
        public bool IsEditingRowsAllowed
        {
            // All three conditions must hold. A missing model or connection counts as permission
            // for the connection part.
            get { return (Model == null || Model.DataConnection == null || Model.DataConnection.AllowEdit) && !IsReadOnly && CanUserEditRows; }
        }

        #endregion

        #region Event raisers

        internal virtual void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            // The handler is copied to a local first, so a subscriber detaching between the null
            // check and the call cannot cause a null invocation.
            var handler = autoGeneratingColumnHandler;
            if (handler != null)
                handler(this, e);
        }

        internal void OnAutoGeneratedColumns(EventArgs e)
        {
            var handler = loadedHandler;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    // In the designer, exceptions from the handler are swallowed so the design
                    // surface keeps rendering. At run time they are rethrown wrapped in an
                    // InvalidOperationException, with the original kept as the inner exception.
                    if (!DesignerProperties.GetIsInDesignMode(this))
                        throw new InvalidOperationException("An exception has occurred in the Auto-Generated columns event handler", ex);
                }
            }
        }

        internal virtual void OnCreatingRow(DataGridCreatingRowEventArgs e)
        {
            var handler = creatingRowHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnLoadingRow(DataGridRowEventArgs e)
        {
            var handler = rowPreparedHandler;
            if (handler != null)
                handler(this, e);
        }

        internal void OnUnloadingRow(DataGridRowEventArgs e)
        {
            var handler = rowUnpreparedHandler;
            if (handler != null)
                handler(this, e);
        }

        internal void OnCellPrepared(DataGridCellEventArgs e)
        {
            var handler = cellPreparedHandler;
            if (handler != null)
                handler(this, e);
        }

        internal void OnRowUnloaded(DataGridRowEventArgs e)
        {
            var handler = rowLoadedHandler;
            if (handler != null)
                handler(this, e);
        }

        internal void OnColumnReordered(DataGridColumnEventArgs e)
        {
            var handler = columnAttachedHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnRowDetailsShown(DataGridRowEventArgs e)
        {
            var handler = rowDetailsHiddenHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnRowDetailsHidden(DataGridRowEventArgs e)
        {
            var handler = pendingRowHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnCellEditing(DataGridCellEventArgs e)
        {
            var handler = cellExitedHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnRowEditEnding(DataGridRowEventArgs e)
        {
            var handler = rowExitedHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnColumnDisplayIndexChanged(DataGridColumnEventArgs e)
        {
            var handler = columnResizedHandler2;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            var handler = beginningEditHandler;
            if (handler != null)
                handler(this, e);
        }

        internal void OnBeganEdit(DataGridBeganEditEventArgs e)
        {
            var handler = beganEditHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnEndingEdit(DataGridEndingEditEventArgs e)
        {
            var handler = endingEditHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnCellEditEnded(DataGridCellEventArgs e)
        {
            var handler = cellEditStartedHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnRowEditEnded(DataGridEndingEditEventArgs e)
        {
            var handler = cancelingEditHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnEditingRowPrepared(DataGridEditingRowEventArgs e)
        {
            var handler = beginningRowEditHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnEditingRowUnprepared(DataGridEditingRowEventArgs e)
        {
            var handler = committingRowEditHandler;
            if (handler != null)
                handler(this, e);
        }

        internal virtual void OnRowEditingChanged(DataGridRowEventArgs e)
        {
            var handler = committedRowEditHandler;
            if (handler != null)
                handler(this, e);
        }

        #endregion
    }
}

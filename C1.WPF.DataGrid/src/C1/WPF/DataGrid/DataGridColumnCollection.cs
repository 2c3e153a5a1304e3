using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents the collection of columns of the grid.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface")]
    public class DataGridColumnCollection : Collection<DataGridColumn>, INotifyCollectionChanged
    {
        /// <summary>
        /// Wiring to the grid's model; MoveColumnToDisplayIndex reads the display order through
        /// Models.Columns and raises the layout change on Models.DataGrid.
        /// </summary>
        private DataGridModel _models;
        /// <summary>
        /// Columns sorted by DisplayIndex, rebuilt lazily by DisplayOrderColumns whenever
        /// _requiresDisplayIndexCacheUpdate is set.
        /// </summary>
        private DataGridColumn[] _displayIndexCacheArray;
        private bool _requiresDisplayIndexCacheUpdate = true;

        internal DataGridColumnCollection(DataGridModel models)
        {
            _models = models;
        }

        private DataGridModel Models
        {
            get
            {
                return _models;
            }
        }

        /// <summary>
        /// Gets a column by its position in the collection
        /// </summary>
        public DataGridColumn this[int columnIndex]
        {
            get
            {
                return base[columnIndex];
            }
        }

        /// <summary>
        /// Gets the first column with the specified name
        /// </summary>
        public DataGridColumn this[string columnName]
        {
            get
            {
                return this.FirstOrDefault(column => column.Name == columnName);
            }
        }

        /// <summary>
        /// Runs before the column is in the list, so ColumnAdding handlers see the collection
        /// without it.
        /// </summary>
        private void InsertColumnInternal(DataGridColumn item)
        {
            item.VisibilityChanged += OnColumnVisibilityChanged;
            if (ColumnAdding != null)
            {
                ColumnAdding(this, new DataGridColumnEventArgs(item));
            }
        }

        /// <summary>
        /// Runs after the column is in the list; the display index must be assigned before the
        /// cache is dropped and Add is raised, because the Add notification carries that index.
        /// </summary>
        private void OnColumnInserted(DataGridColumn item)
        {
            UpdateColumnDisplayIndex(item);
            InvalidateColumnsCache();

            if (ColumnAdded != null)
            {
                ColumnAdded(this, new DataGridColumnEventArgs(item));
            }
            FireCollectionChanged(NotifyCollectionChangedAction.Add, item, item.DisplayIndex);
        }

        /// <summary>
        /// Raised while the column is still in the collection.
        /// </summary>
        private void OnColumnRemoving(DataGridColumn column)
        {
            if (ColumnRemoving != null)
            {
                ColumnRemoving(this, new DataGridColumnEventArgs(column));
            }
        }

        /// <summary>
        /// Closes the display index gap left by the removed column and unhooks the visibility
        /// handler added on insert.
        /// </summary>
        private void OnColumnRemoved(DataGridColumn item)
        {
            RemoveColumnDisplayIndex(item);
            item.VisibilityChanged -= OnColumnVisibilityChanged;
            if (ColumnRemoved != null)
            {
                ColumnRemoved(this, new DataGridColumnEventArgs(item));
            }
            FireCollectionChanged(NotifyCollectionChangedAction.Remove, item, item.DisplayIndex);
        }

        internal event EventHandler<DataGridColumnEventArgs> ColumnAdding;
        internal event EventHandler<DataGridColumnEventArgs> ColumnAdded;
        internal event EventHandler<DataGridColumnEventArgs> ColumnRemoving;
        internal event EventHandler<DataGridColumnEventArgs> ColumnRemoved;
        internal event EventHandler<DataGridColumnEventArgs> ColumnDisplayIndexChanged;
        internal event EventHandler<DataGridColumnEventArgs> ColumnVisibilityChanged;

        /// <summary>
        /// Removes all columns from the DataGridColumns collection.
        /// </summary>
        protected override void ClearItems()
        {
            // Removes from the end one column at a time, so every column raises ColumnRemoving,
            // ColumnRemoved and a Remove notification; no single Reset notification is raised.
            for (int i = Count - 1; i >= 0; i--)
            {
                DataGridColumn item = this[i];
                Remove(item);
            }
        }

        /// <summary>
        /// Calls the base RemoveItem directly, but raises the same removing and removed
        /// notifications as RemoveItem does.
        /// </summary>
        internal void RemoveAutoGeneratedColumns()
        {
            // Walks backward so removing at i does not shift the columns still to be checked.
            for (int i = Count - 1; i >= 0; i--)
            {
                var column = this[i];
                if (column.IsAutoGenerated)
                {
                    OnColumnRemoving(column);
                    base.RemoveItem(i);
                    OnColumnRemoved(column);
                }
            }
        }

        /// <summary>
        /// A new column always goes last in display order, whatever its position in the list. For
        /// example, with existing display indexes 0, 1 and 4 it gets 5.
        /// </summary>
        private void UpdateColumnDisplayIndex(DataGridColumn item)
        {
            int index = -1;
            foreach (DataGridColumn column in this)
            {
                if (column != item)
                {
                    // Reads the field rather than the property, which could reorder or recompute.
                    index = Math.Max(index, column._displayIndex);
                }
            }
            item._displayIndex = index + 1;
            InvalidateColumnsCache();
        }

        /// <summary>
        /// Every other column at or after the removed index moves one place left. For example,
        /// removing index 1 from 0, 1, 2 leaves 0 and 1.
        /// </summary>
        private void RemoveColumnDisplayIndex(DataGridColumn item)
        {
            int index = item._displayIndex;
            foreach (DataGridColumn column in this)
            {
                if (column != item && column._displayIndex >= index)
                {
                    column._displayIndex--;
                }
            }
            InvalidateColumnsCache();
        }

        /// <summary>
        /// The target is a position in display order, so it is mapped to the display index of the
        /// column now shown there. Every column between the old and new positions shifts by one
        /// toward the gap.
        /// </summary>
        internal void MoveColumnToDisplayIndex(DataGridColumn item, int toColumnDisplayIndex)
        {
            DataGridColumn[] displayIndexes = Models.Columns.DisplayOrderColumns;

            // The bound is the count of all columns, hidden ones included, despite the message
            // text.
            if (toColumnDisplayIndex >= displayIndexes.Length || toColumnDisplayIndex < 0)
            {
                throw new ArgumentException("Parameter toColumnDisplayIndex must be between 0 and VisibleColumns.Count.");
            }

            int fromDisplayIndex = item._displayIndex;
            int toDisplayIndex = displayIndexes[toColumnDisplayIndex]._displayIndex;

            foreach (DataGridColumn column in this)
            {
                int displayIndex = column._displayIndex;
                if (column != item)
                {
                    // Moving right: the columns in (from, to] shift left. For example, moving 1 to
                    // 3 in 0..4 gives 2 to 1 and 3 to 2, and the moved column takes 3.
                    if (fromDisplayIndex < toDisplayIndex)
                    {
                        if (displayIndex > fromDisplayIndex && displayIndex <= toDisplayIndex)
                        {
                            column._displayIndex--;
                        }
                    }
                    else
                    {
                        // Moving left: the columns in [to, from) shift right.
                        if (displayIndex >= toDisplayIndex && displayIndex < fromDisplayIndex)
                        {
                            column._displayIndex++;
                        }
                    }
                }
            }
            // Set last so the loop above compares against the column's old index.
            item._displayIndex = toDisplayIndex;
            InvalidateColumnsCache();
            OnColumnDisplayIndexInvalidated(item);
            Models.DataGrid.OnColumnLayoutChanged(new DataGridColumnEventArgs(item));
        }

        private void OnColumnVisibilityChanged(object sender, PropertyChangedEventArgs<Visibility> e)
        {
            DataGridColumn column = (DataGridColumn)sender;
            OnColumnVisibilityChanged(column);
        }

        internal void AddColumn(DataGridColumn item)
        {
            // Appends at the end of the list; the display index still comes from
            // UpdateColumnDisplayIndex.
            InsertItem(Count, item);
        }

        /// <summary>
        /// Inserts a column into the collection and notifies listeners of the addition
        /// </summary>
        protected override void InsertItem(int index, DataGridColumn item)
        {
            // The order matters. The handler and ColumnAdding come before the list changes, and
            // display index assignment and notifications come after.
            InsertColumnInternal(item);
            base.InsertItem(index, item);
            OnColumnInserted(item);
        }

        /// <summary>
        /// Removes a column from the collection and notifies listeners of the removal
        /// </summary>
        protected override void RemoveItem(int index)
        {
            DataGridColumn column = this[index];
            OnColumnRemoving(column);
            base.RemoveItem(index);
            OnColumnRemoved(column);
        }

        /// <summary>
        /// Replaces a column in a specific position in the collection and notifies listeners of the replacement.
        /// </summary>
        protected override void SetItem(int index, DataGridColumn item)
        {
            // A replacement is a removal followed by an insertion, so the new column goes last in
            // display order, not into the old one's place.
            RemoveAt(index);
            InsertItem(index, item);
        }

        /// <summary>
        /// Indicates whether the specified column exists in the collection.
        /// </summary>
        /// <param name="columnName">The name of a column to look for in the collection. Column names are case-sensitive.</param>
        /// <returns>true if the specified column exists in the collection; false if it does not exist.</returns>
        public bool Contains(string columnName)
        {
            foreach (DataGridColumn column in this)
            {
                if (column.Name == columnName)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnColumnDisplayIndexInvalidated(DataGridColumn column)
        {
            if (ColumnDisplayIndexChanged != null)
            {
                ColumnDisplayIndexChanged(this, new DataGridColumnEventArgs(column));
            }
        }

        private void OnColumnVisibilityChanged(DataGridColumn column)
        {
            if (ColumnVisibilityChanged != null)
            {
                ColumnVisibilityChanged(this, new DataGridColumnEventArgs(column));
            }
        }

        /// <summary>
        /// Anything that changes _displayIndex must call this; otherwise DisplayOrderColumns
        /// returns a stale order.
        /// </summary>
        internal void InvalidateColumnsCache()
        {
            _requiresDisplayIndexCacheUpdate = true;
        }

        internal DataGridColumn[] DisplayOrderColumns
        {
            get
            {
                // The flag is cleared before the rebuild; reads between invalidations share one
                // array.
                if (_requiresDisplayIndexCacheUpdate)
                {
                    _requiresDisplayIndexCacheUpdate = false;
                    // OrderBy is stable, so equal display indexes keep their collection order.
                    _displayIndexCacheArray = this.OrderBy(x => x.DisplayIndex).ToArray();
                }
                return _displayIndexCacheArray;
            }
        }

        /// <summary>
        /// Gets the first column that displays information.
        /// </summary>
        /// <returns>The first visible column displayed in the DataGrid. Returns null if all columns in the column collection are hidden.</returns>
        public DataGridColumn GetFirstVisibleColumn()
        {
            return GetVisibleColumnsFromLeft().FirstOrDefault();
        }

        /// <summary>
        /// Gets the last column that displays information.
        /// </summary>
        /// <returns>The first visible column displayed in the DataGrid starting from the right.
        /// Returns null if all columns in the column collection are hidden.</returns>
        public DataGridColumn GetLastVisibleColumn()
        {
            return GetVisibleColumnsFromRight().FirstOrDefault();
        }

        /// <summary>
        /// Gets all visible columns starting from the left.
        /// </summary>
        /// <returns>All columns visible in DataGrid starting from the left.</returns>
        public IEnumerable<DataGridColumn> GetVisibleColumnsFromLeft()
        {
            return GetVisibleColumnsFromIndex(0, GeneratorDirection.Forward);
        }

        /// <summary>
        /// Returns all visible columns starting from the right.
        /// </summary>
        /// <returns>All columns visible in DataGrid, starting from right.</returns>
        public IEnumerable<DataGridColumn> GetVisibleColumnsFromRight()
        {
            // The start index is the list count, but it is used as a position in display order;
            // both counts are the same.
            return GetVisibleColumnsFromIndex(Count - 1, GeneratorDirection.Backward);
        }

        /// <summary>
        /// Returns all visible columns starting from the specified column to the direction.
        /// </summary>
        /// <param name="fromColumnIndex">The column index where the iteration will start.</param>
        /// <param name="direction">The direction of the iteration.</param>
        /// <returns>All columns that are visible.</returns>
        public IEnumerable<DataGridColumn> GetVisibleColumnsFromIndex(int fromColumnIndex, GeneratorDirection direction)
        {
            if (DisplayOrderColumns.Length == 0 || (fromColumnIndex < 0 && direction == GeneratorDirection.Backward)
                                               || (fromColumnIndex > DisplayOrderColumns.Length - 1 &&
                                                   direction == GeneratorDirection.Forward))
            {
                yield break;
            }

            // For example, with 3 columns a forward start of -5 becomes 0, and a backward start of
            // 7 becomes 2.
            int columnIndex = Math.Max(0, Math.Min(DisplayOrderColumns.Length - 1, fromColumnIndex));

            do
            {
                DataGridColumn column = DisplayOrderColumns[columnIndex];

                // Only Visible counts; Collapsed and Hidden are both skipped.
                if (column.Visibility == Visibility.Visible)
                {
                    yield return column;
                }

                columnIndex += direction == GeneratorDirection.Forward ? 1 : -1;
            } while (columnIndex >= 0 && columnIndex < DisplayOrderColumns.Length);
        }

        /// <summary>
        /// Occurs when the contents of the DataGridColumns collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void FireCollectionChanged(NotifyCollectionChangedAction action, DataGridColumn changedItem, int index)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, changedItem, index));
            }
        }
    }
}

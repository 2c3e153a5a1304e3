using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents a collection of <see cref="DataGridRow"/> objects.
    /// </summary>
    public class DataGridRowCollection : IEnumerable<DataGridRow>, IEnumerable, INotifyCollectionChanged
    {
        /// <summary>
        /// Maps row positions to rows. The order is top rows, then each group row with its nested
        /// rows, then the ungrouped data item rows, then the bottom rows. Nested collections belong
        /// to group rows and pass their events up to this collection.
        /// </summary>
        private DataGridModel _grid;
        private DataGridGroupRow _ownerGroup;
        private ReadOnlyObservableCollection<object> _dataItems;
        private AggregatingTable<int, IntSumAggregator> _groupSpans;
        private AggregatingTable<int, IntSumAggregator> _groupChildOffsets;
        private bool _isLoading;
        private DataGridRowCache _rows;
        internal List<DataGridGroupRow> groupRows = new List<DataGridGroupRow>();
        private ObservableCollection<DataGridRow> _topRows = new RowListCollection();
        private ObservableCollection<DataGridRow> _bottomRows = new RowListCollection();

        /// <summary>
        /// The aggregating table of <see cref="DataGridRow"/>s collections included in grouping,
        /// which is used for fast searching for index of rows in this collection.
        /// </summary>
        internal AggregatingTable<int, IntSumAggregator> GroupSpans
        {
            get
            {
                if (_groupSpans == null)
                {
                    // Each group takes 1 + its Rows.Count positions: the group row itself plus
                    // everything its nested collection holds, including nested top and bottom
                    // rows. For example, groups holding 3 and 5 rows give spans 4 and 6, so the
                    // total length is 10.
                    _groupSpans = new AggregatingTable<int, IntSumAggregator>(groupRows.Select(gr => 1 + gr.Rows.Count));
                }

                return _groupSpans;
            }
        }

        /// <summary>
        /// The aggregating table of items included in grouping,
        /// which is used for fast searching for index of items in this collection.
        /// </summary>
        internal AggregatingTable<int, IntSumAggregator> GroupChildOffsets
        {
            get
            {
                if (_groupChildOffsets == null)
                {
                    // Only loaded data item rows count here, without group, top or bottom rows.
                    // This is the index space used by FindItemRow and GetGroupedIndex.
                    _groupChildOffsets = new AggregatingTable<int, IntSumAggregator>(groupRows.Select(gr => gr.Rows.GetLoadedRowsCount()));
                }

                return _groupChildOffsets;
            }
        }

        internal DataGridRowCollection(DataGridModel grid, DataGridGroupRow ownerGroup)
        {
            _grid = grid;
            OwnerGroup = ownerGroup;

            _dataItems = new ReadOnlyObservableCollection<object>(new ObservableCollection<object>());
            _rows = new DataGridRowCache(0);
            // Data item rows are created lazily by the cache. CreateItemRow supplies a row for an
            // index, and OnItemRowCreated attaches it to this collection.
            _rows.RowCreator += CreateItemRow;
            _rows.RowCreated += OnItemRowCreated;
            // A change in the data row count changes this collection's spans and offsets, and
            // those of every ancestor.
            _rows.CountChanged += InvalidateCaches;
            _topRows.CollectionChanged += TopRows_CollectionChanged;
            _bottomRows.CollectionChanged += BottomRows_CollectionChanged;
        }

        /// <summary>
        /// Gets or sets associated <see cref="DataGridModel"/> object.
        /// </summary>
        internal DataGridModel Model
        {
            get { return _grid; }
            private set { _grid = value; }
        }

        /// <summary>
        /// Gets the owner group of <see cref="DataGridRow"/>s in this collection.
        /// </summary>
        public DataGridGroupRow OwnerGroup
        {
            get { return _ownerGroup; }
            private set { _ownerGroup = value; }
        }

        /// <summary>
        /// Gets the source data items that are currently loaded in this collection.
        /// </summary>
        internal ReadOnlyObservableCollection<object> ExtraItems
        {
            get { return _dataItems; }
            set { _dataItems = value; }
        }

        /// <summary>
        /// Occurs when a row is added to collection.
        /// </summary>
        internal event EventHandler<DataGridRowEventArgs> RowAdded;

        /// <summary>
        /// Occurs when a row is removed from collection.
        /// </summary>
        internal event EventHandler<DataGridRowEventArgs> RowRemoved;

        /// <summary>
        /// Occurs when the top rows of this collection or of a nested group collection are changed.
        /// </summary>
        internal event EventHandler<NotifyCollectionChangedEventArgs> TopRowsChanged;

        /// <summary>
        /// Occurs when the bottom rows of this collection or of a nested group collection are changed.
        /// </summary>
        internal event EventHandler<NotifyCollectionChangedEventArgs> BottomRowsChanged;

        /// <summary>
        /// Gets all <see cref="DataGridRow"/> that are added to the top of this collection.
        /// </summary>
        public Collection<DataGridRow> TopRows
        {
            get { return _topRows; }
        }

        /// <summary>
        /// Gets all <see cref="DataGridRow"/> that are added to the bottom of this collection.
        /// </summary>
        public Collection<DataGridRow> BottomRows
        {
            get { return _bottomRows; }
        }

        /// <summary>
        /// Gets a value indicating whether the collection of rows is loading.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; }
        }

        /// <summary>
        /// Both tables are rebuilt lazily on their next read. Ancestors must also be cleared,
        /// because a parent's span for a group includes this collection's Rows.Count.
        /// </summary>
        internal void InvalidateCaches()
        {
            _groupSpans = null;
            _groupChildOffsets = null;

            if (OwnerGroup != null && OwnerGroup.ParentCollection != null)
            {
                OwnerGroup.ParentCollection.InvalidateCaches();
            }
        }

        #region IEnumerable<DataGridRow>

        /// <summary>
        /// Gets the number of rows including top rows, grouped/ungrouped rows and bottom rows.
        /// </summary>
        public int Count
        {
            get { return GetTotalCount(); }
        }

        /// <summary>
        /// Gets the <see cref="DataGridRow"/> from the collection that displays the specified item.
        /// </summary>
        /// <param name="item">Data item associated with the row.</param>
        /// <returns>
        /// The <see cref="DataGridRow"/> that is corresponding to the data item, or <c>null</c>
        /// if the data item is not displayed in this collection.
        /// </returns>
        public DataGridRow this[object item]
        {
            get
            {
                if (item == null)
                {
                    return null;
                }

                // The fast path maps the item through the data connection's index. The linear
                // scans below cover top, bottom and group rows, and recurse into each group's
                // nested collection.
                var row = FindItemRow(item);
                if (row != null)
                {
                    return row;
                }

                foreach (var topRow in TopRows)
                {
                    if (item.Equals(topRow.DataItem))
                    {
                        return topRow;
                    }
                }

                foreach (var bottomRow in BottomRows)
                {
                    if (item.Equals(bottomRow.DataItem))
                    {
                        return bottomRow;
                    }
                }

                foreach (var groupRow in groupRows)
                {
                    if (item.Equals(groupRow.DataItem))
                    {
                        return groupRow;
                    }

                    // This is a recursive lookup. The nested collection checks its own top, bottom
                    // and group rows in turn.
                    row = groupRow.Rows[item];
                    if (row != null)
                    {
                        return row;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the <see cref="DataGridRow"/> from the collection by specifying index.
        /// </summary>
        /// <param name="index">Index of row.</param>
        /// <returns>
        /// The <see cref="DataGridRow"/> that is corresponding to the index, or <c>null</c>
        /// if the data item is not displayed in this collection.
        /// </returns>
        public DataGridRow this[int index]
        {
            get
            {
                return GetRowAt(index);
            }
        }

        /// <summary>
        /// Gets whether the row collection is visible.
        /// </summary>
        internal bool IsVisible
        {
            get
            {
                // A collection with no owning group, or whose group is detached, is the root and
                // always counts as visible. Otherwise every ancestor group must be expanded.
                if (OwnerGroup == null || OwnerGroup.ParentCollection == null)
                {
                    return true;
                }

                return OwnerGroup.GroupRowsVisibility == Visibility.Visible &&
                       OwnerGroup.ParentCollection.IsVisible;
            }
        }

        /// <summary>
        /// Gets the <see cref="DataGridRow"/> from the collection by specifying index.
        /// </summary>
        /// <param name="index">Index of row.</param>
        /// <returns>
        /// The <see cref="DataGridRow"/> that is corresponding to the index, or <c>null</c>
        /// if the data item is not displayed in this collection.
        /// </returns>
        internal DataGridRow GetRowAt(int index)
        {
            // Indices past the last bottom row throw. The trailing null return is only reached if
            // no section matches.
            if (index < 0 || index >= GetTotalCount())
            {
                throw new IndexOutOfRangeException();
            }

            int offset = 0;

            if (index - offset < TopRows.Count)
            {
                return TopRows[index - offset];
            }

            offset += TopRows.Count;

            if (index - offset < GroupSpans.TotalLength())
            {
                // Offset is where this group's span starts, relative to the first group position.
                // With spans 4 and 6, local index 5 gives Index 1 and Offset 4.
                IndexOffset<int> indexOffset = GroupSpans.FindByLength(index - offset);
                DataGridGroupRow groupRow = groupRows[indexOffset.Index];

                if (Model.DataGrid.GroupRowPosition == DataGridGroupRowPosition.AboveData)
                {
                    // With the group row above its data, the group row sits at the first position
                    // of its span. Later positions are shifted by one into the nested collection,
                    // so local 5 becomes nested index 0.
                    if (index - offset == indexOffset.Offset)
                    {
                        return groupRow;
                    }
                    else
                    {
                        return groupRow.Rows.GetRowAt(index - offset - indexOffset.Offset - 1);
                    }
                }
                else if (Model.DataGrid.GroupRowPosition == DataGridGroupRowPosition.BelowData)
                {
                    // With the group row below its data, the nested rows come first and the group
                    // row takes the last position of the span. With Offset 4 and 5 nested rows,
                    // that is local position 9.
                    if (index - offset == indexOffset.Offset + groupRow.Rows.Count)
                    {
                        return groupRow;
                    }
                    else
                    {
                        return groupRow.Rows.GetRowAt(index - offset - indexOffset.Offset);
                    }
                }
            }

            offset += GroupSpans.TotalLength();

            if (index - offset < _rows.Count)
            {
                return _rows[index - offset];
            }

            offset += _rows.Count;
            if (index - offset < BottomRows.Count)
            {
                return BottomRows[index - offset];
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="DataGridRow"/> from the collection that displays the specified data item.
        /// </summary>
        /// <param name="dataItem">Data item associated with the row.</param>
        /// <returns>
        /// The <see cref="DataGridRow"/> that is corresponding to the data item, or <c>null</c>
        /// if the data item is not displayed in this collection.
        /// </returns>
        internal DataGridRow FindItemRow(object dataItem)
        {
            // The data connection index is taken to run over the loaded data rows in display
            // order. GetRowByDataIndex resolves it group by group, then into the ungrouped rows.
            int index = Model.DataConnection.IndexOf(dataItem);

            if (index >= 0)
            {
                return GetRowByDataIndex(index);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the <see cref="DataGridRow"/> from the collection at specified index in loaded rows.
        /// </summary>
        /// <param name="loadedRowsIndex">Index in the collection of only loaded rows.</param>
        /// <returns>
        /// The <see cref="DataGridRow"/> that is corresponding to the loaded rows index,
        /// or <c>null</c> if the loaded row is not displayed in this collection.
        /// </returns>
        internal DataGridRow GetRowByDataIndex(int loadedRowsIndex)
        {
            if (loadedRowsIndex < 0)
            {
                return null;
            }

            if (loadedRowsIndex < GroupChildOffsets.TotalLength())
            {
                // This recurses into the group whose loaded-row range holds the index. The
                // remainder becomes an index inside that group's collection.
                var indexOffset = GroupChildOffsets.FindByLength(loadedRowsIndex);
                return groupRows[indexOffset.Index].Rows.
                    GetRowByDataIndex(loadedRowsIndex - indexOffset.Offset);
            }

            // Ungrouped data rows follow all grouped ones in this index space.
            loadedRowsIndex -= GroupChildOffsets.TotalLength();

            if (loadedRowsIndex < _rows.Count)
            {
                return _rows[loadedRowsIndex];
            }

            return null;
        }

        /// <summary>
        /// Add group row to collection at specified index.
        /// </summary>
        /// <param name="insertPosition">Insert position.</param>
        /// <param name="groupRow">Group row object.</param>
        internal void InsertGroup(int insertPosition, DataGridGroupRow groupRow)
        {
            // LocalIndex must equal the group's position in groupRows. GroupSpans.FindByIndex,
            // GroupChildOffsets.FindByIndex and RemoveGroup all rely on it, so every later group
            // is renumbered.
            groupRow.LocalIndex = insertPosition;
            groupRows.Insert(insertPosition, groupRow);

            for (var i = insertPosition + 1; i < groupRows.Count; i++)
            {
                groupRows[i].LocalIndex = i;
            }

            groupRow.GroupRowsVisibilityChanged += OnGroupRowVisibilityChanged;
            // Nested row and top/bottom events are bubbled up, so subscribers at the root see
            // changes at any depth.
            groupRow.Rows.RowAdded += Rows_RowAdded;
            groupRow.Rows.RowRemoved += Rows_RowRemoved;
            groupRow.Rows.TopRowsChanged += Rows_TopRowsChanged;
            groupRow.Rows.BottomRowsChanged += Rows_BottomRowsChanged;
            InvalidateCaches();
            // AddHandler throws if the group row already has a ParentCollection. The group must be
            // detached from any other collection first.
            AddHandler(groupRow, DataGridRowType.Group);
        }

        /// <summary>
        /// Remove group row from collection.
        /// </summary>
        /// <param name="group">Group row.</param>
        internal void RemoveGroup(DataGridGroupRow group)
        {
            // The nested rows are detached before the group itself, so RowRemoved fires for the
            // children first.
            group.Rows.ClearRows(false);
            RemoveHandler(group);

            // This shifts later groups down by one and renumbers them, then drops the duplicated
            // last slot. It depends on group.LocalIndex matching the group's current position.
            for (var i = group.LocalIndex + 1; i < groupRows.Count; i++)
            {
                groupRows[i - 1] = groupRows[i];
                groupRows[i - 1].LocalIndex = i - 1;
            }

            groupRows.RemoveAt(groupRows.Count - 1);
            InvalidateCaches();
        }

        /// <summary>
        /// Called when the property <see cref="DataGridGroupRow.GroupRowsVisibility"/> is changed.
        /// </summary>
        private void OnGroupRowVisibilityChanged(object sender, PropertyChangedEventArgs<Visibility> e)
        {
            var gr = sender as DataGridGroupRow;
            Model.OnGroupRowVisibilityChanged(gr);
        }

        /// <summary>
        /// Adds a data item row to collection at the specified index in the collection of data items.
        /// </summary>
        /// <param name="i">Index in the collection of data item objects.</param>
        /// <param name="dataItem">Data item object.</param>
        /// <returns>Instance of <see cref="DataGridRow"/> object whose contained data item
        /// is the specified data item object.</returns>
        internal DataGridRow InsertDataRow(int i, object dataItem)
        {
            // ParentCollection is set directly here, not through AddHandler. AddHandler would
            // throw for a row that already has a parent, and it also raises RowAdded, which is
            // raised explicitly below.
            DataGridRow row = _grid.CreateRow(DataGridRowType.Item, dataItem);
            row.ParentCollection = this;
            row.Type = DataGridRowType.Item;

            _rows.Insert(i, row);
            OnRowAdded(new DataGridRowEventArgs(row));
            NotifyCollectionChanged();

            return row;
        }

        /// <summary>
        /// Removes rows from the collection.
        /// </summary>
        /// <param name="rows">Array of rows.</param>
        internal void RemoveRows(DataGridRow[] rows)
        {
            // Each row raises RowRemoved and loses its ParentCollection before it leaves the
            // cache.
            foreach (DataGridRow row in rows)
            {
                RemoveHandler(row);
                _rows.Remove(row);
            }

            NotifyCollectionChanged();
        }

        /// <summary>
        /// Gets the total number of rows including top rows, grouped/ungrouped rows and bottom rows.
        /// </summary>
        /// <returns>Total number of rows.</returns>
        internal int GetTotalCount()
        {
            // This is also the upper bound of valid indices for GetRowAt and Contains.
            return TopRows.Count + BottomRows.Count + GroupSpans.TotalLength() + _rows.Count;
        }

        /// <summary>
        /// Gets the total number of data item rows in the groups and of the ungrouped data item rows.
        /// </summary>
        /// <returns>Total number of rows.</returns>
        private int GetLoadedRowsCount()
        {
            return GroupChildOffsets.TotalLength() + _rows.Count;
        }

        /// <summary>
        /// Indicates whether the current <see cref="DataGridRowCollection"/> includes a row
        /// at the subscript of the specified <paramref name="index"/>.
        /// </summary>
        /// <param name="index">Index of row.</param>
        /// <returns><c>true</c> if the current collection includes a row at the subscript of
        /// the specified <paramref name="index"/>, otherwise <c>false</c>.</returns>
        public bool Contains(int index)
        {
            return 0 <= index && index < GetTotalCount();
        }

        /// <summary>
        /// Gets the index of row that is corresponding to the specified row.
        /// </summary>
        /// <param name="row">The specified <see cref="DataGridRow"/> from this collection.</param>
        /// <returns>Index of the row, or -1 if it is not found.</returns>
        internal int GetRowIndex(DataGridRow row)
        {
            // parentIndex is the index of this collection's first position in the whole grid.
            // Below the root it is right after the owner group row, or, when the group row is
            // below its data, at the start of its span.
            int parentIndex;

            if (OwnerGroup == null)
            {
                parentIndex = 0;
            }
            else if (Model.DataGrid.GroupRowPosition == DataGridGroupRowPosition.AboveData)
            {
                parentIndex = 1 + OwnerGroup.Index;
            }
            else
            {
                // When the group row follows its data, its own index minus the nested row count
                // gives the first nested position. For example, a group row at 20 with 5 nested
                // rows starts at 15.
                parentIndex = OwnerGroup.Index - OwnerGroup.Rows.Count;
            }

            // Top and bottom rows carry LocalIndex -1. Group and data item rows carry their
            // position in their own list.
            if (row.LocalIndex == -1)
            {
                var topIndex = TopRows.IndexOf(row);
                if (topIndex != -1)
                {
                    return parentIndex + topIndex;
                }

                var bottomIndex = BottomRows.IndexOf(row);
                if (bottomIndex != -1)
                {
                    // Bottom rows follow all group spans and all ungrouped data rows.
                    return parentIndex + TopRows.Count + GroupSpans.TotalLength() + _rows.Count + bottomIndex;
                }
            }
            else
            {
                if (row.Type == DataGridRowType.Item)
                {
                    // A data item row's LocalIndex is taken as its position among the ungrouped
                    // rows, after the top rows and all group spans.
                    return parentIndex + TopRows.Count + GroupSpans.TotalLength() + row.LocalIndex;
                }

                if (row.Type == DataGridRowType.Group)
                {
                    if (Model.DataGrid.GroupRowPosition == DataGridGroupRowPosition.AboveData)
                    {
                        // FindByIndex(n).Offset is the summed span of the groups before group n,
                        // which is where group n's row sits when it is above its data.
                        return parentIndex + TopRows.Count + GroupSpans.FindByIndex(row.LocalIndex).Offset;
                    }
                    else
                    {
                        // The start of the next group's span is taken here, minus one.
                        return parentIndex + TopRows.Count + GroupSpans.FindByIndex(row.LocalIndex + 1).Offset - 1;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets the index of row that is corresponding to the specified object.
        /// </summary>
        /// <param name="dataItem">The object that to be searched.</param>
        /// <returns>Index of row found at the specified object.</returns>
        public int IndexOf(object dataItem)
        {
            var row = this[dataItem];
            // This returns the row's grid-wide Index, not a position within this collection.
            return row == null ? -1 : row.Index;
        }

        /// <summary>
        /// Removes all rows from the collection.
        /// </summary>
        /// <param name="skipTopAndBottomRows">Whether to keep the top and bottom rows.</param>
        internal void ClearRows(bool skipTopAndBottomRows)
        {
            // Handlers must be removed before the lists are cleared. The change handlers then
            // skip the top and bottom rows that are already detached.
            ClearHandlers(skipTopAndBottomRows);

            foreach (var groupRow in groupRows)
            {
                groupRow.Rows.ClearRows(false);
            }

            groupRows.Clear();

            if (!skipTopAndBottomRows)
            {
                // Clearing only a non-empty list avoids raising a Reset, and the top/bottom change
                // events, when nothing changes.
                if (TopRows.Count > 0)
                {
                    TopRows.Clear();
                }

                if (BottomRows.Count > 0)
                {
                    BottomRows.Clear();
                }
            }

            _rows.Clear();

            _groupSpans = null;
            _groupChildOffsets = null;
            // This is non-recursive. A nested ClearRows, called from a parent that is itself
            // clearing, does not notify the ancestors again.
            NotifyCollectionChanged(false);
        }

        /// <summary>
        /// Clear handlers for a specified collection.
        /// </summary>
        /// <param name="skipTopAndBottomRows">Whether skip the top and bottom rows.</param>
        private void ClearHandlers(bool skipTopAndBottomRows)
        {
            foreach (var groupRow in groupRows)
            {
                // Nested collections are cleared with their top and bottom rows, whatever this
                // call was asked to keep.
                groupRow.Rows.ClearHandlers(false);
                RemoveHandler(groupRow);
            }

            if (!skipTopAndBottomRows)
            {
                foreach (var topRow in TopRows)
                {
                    RemoveHandler(topRow);
                }

                foreach (var bottomRow in BottomRows)
                {
                    RemoveHandler(bottomRow);
                }
            }

            // Only rows already created by the cache raise RowRemoved. Rows that were never
            // created have no handlers.
            foreach (var row in _rows.Rows.Values)
            {
                RemoveHandler(row);
            }
        }

        /// <summary>
        /// Gets all loaded rows in collection including top, bottom, group and data item rows.
        /// </summary>
        /// <returns>All rows loaded.</returns>
        public IEnumerable<DataGridRow> GetLoadedRows()
        {
            var list = new List<DataGridRow>();
            AddRows(list);

            return list;
        }

        /// <summary>
        /// Adds all top, group, bottom and loaded data item rows to the specified list.
        /// </summary>
        /// <param name="list">List of rows.</param>
        private void AddRows(List<DataGridRow> list)
        {
            // This follows the same order as GetRowAt but only includes created data rows, with
            // group rows always placed before their children.
            list.AddRange(TopRows);

            foreach (var groupRow in groupRows)
            {
                list.Add(groupRow);
                groupRow.Rows.AddRows(list);
            }

            list.AddRange(_rows.EnumerateRows());

            list.AddRange(BottomRows);
        }

        /// <summary>
        /// Gets the index of row that is corresponding to the specified row.
        /// </summary>
        /// <param name="row">The specified <see cref="DataGridRow"/> from this collection.</param>
        /// <returns>Index of the row among the grouped data items, or -1 for other row types.</returns>
        internal int GetGroupedIndex(DataGridRow row)
        {
            int parentIndex;

            if (OwnerGroup == null || OwnerGroup.ParentCollection == null)
            {
                parentIndex = 0;
            }
            else
            {
                // The grouped index counts data item rows only, so the parent's offset for the
                // owner group is reused as the base.
                parentIndex = OwnerGroup.ParentCollection.GetGroupedIndex(OwnerGroup);
            }

            if (row.Type == DataGridRowType.Item)
            {
                // Ungrouped data rows follow all loaded rows of the groups, which matches the
                // index space of GetRowByDataIndex.
                return parentIndex + GroupChildOffsets.TotalLength() + row.LocalIndex;
            }

            if (row.Type == DataGridRowType.Group)
            {
                return parentIndex + GroupChildOffsets.FindByIndex(row.LocalIndex).Offset;
            }

            return -1;
        }

        /// <summary>
        /// Raise event <see cref="RowAdded"/> with the specified row event arguments.
        /// </summary>
        /// <param name="e">Instance of <see cref="DataGridRowEventArgs"/> object that containing event data.</param>
        private void OnRowAdded(DataGridRowEventArgs e)
        {
            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot cause a null invocation.
            var temp = RowAdded;

            if (temp != null)
            {
                temp(this, e);
            }
        }

        /// <summary>
        /// Raise event <see cref="RowRemoved"/> with the specified row event arguments.
        /// </summary>
        /// <param name="e">Instance of <see cref="DataGridRowEventArgs"/> object that containing event data.</param>
        private void OnRowRemoved(DataGridRowEventArgs e)
        {
            var temp = RowRemoved;

            if (temp != null)
            {
                temp(this, e);
            }
        }

        /// <summary>
        /// Raise event <see cref="TopRowsChanged"/> with the specified event arguments.
        /// </summary>
        /// <param name="e">Instance of NotifyCollectionChangedEventArgs object that containing event data.</param>
        private void OnTopRowsChanged(NotifyCollectionChangedEventArgs e)
        {
            var temp = TopRowsChanged;

            if (temp != null)
            {
                temp(this, e);
            }

            // A change in top or bottom rows also changes counts and positions, so a Reset is
            // raised and caches are cleared up the tree.
            NotifyCollectionChanged();
        }

        /// <summary>
        /// Raise event <see cref="BottomRowsChanged"/> with the specified event arguments.
        /// </summary>
        /// <param name="e">Instance of NotifyCollectionChangedEventArgs object that containing event data.</param>
        private void OnBottomRowsChanged(NotifyCollectionChangedEventArgs e)
        {
            var temp = BottomRowsChanged;

            if (temp != null)
            {
                temp(this, e);
            }

            NotifyCollectionChanged();
        }

        /// <summary>
        /// Gets whether rows are being loaded in this collection or in the root collection.
        /// </summary>
        private bool GetIsLoading()
        {
            // Only the root's IsLoading flag is checked. Setting it during LoadGroups mutes top
            // and bottom notifications in every nested collection.
            if (OwnerGroup == null || OwnerGroup.ParentCollection == null)
            {
                return IsLoading;
            }
            else
            {
                return OwnerGroup.ParentCollection.GetIsLoading();
            }
        }

        /// <summary>
        /// Loads rows according to the specified groups and forms a row collection.
        /// </summary>
        /// <param name="skipTopAndBottomRows">
        /// Indicates whether skip the top and bottom rows.
        /// </param>
        /// <param name="actualGroups">All actual groups captured in data source.</param>
        /// <param name="loadedDataItems">All loaded data items.</param>
        internal void LoadGroups(bool skipTopAndBottomRows, GroupDescriptor[] actualGroups, ReadOnlyObservableCollection<object> loadedDataItems)
        {
            // IsLoading stays true while clearing and rebuilding. Top and bottom row changes in
            // that time raise no TopRowsChanged or BottomRowsChanged, and a single Reset follows
            // at the end.
            IsLoading = true;
            ClearRows(skipTopAndBottomRows);

            if (actualGroups.Count() > 0)
            {
                LoadItems(new object[0], actualGroups.Select(g => g.FieldName).ToArray(), loadedDataItems);
            }
            else
            {
                // Without grouping, the data rows are virtual. Only the count is set, and each
                // item is read from the data connection when its row is created.
                SetItemSource(Model.DataConnection.Count);
            }

            IsLoading = false;
            NotifyCollectionChanged();
        }

        private void NotifyCollectionChanged(bool recursive = true)
        {
            InvalidateCaches();
            if (recursive)
            {
                OwnerGroup?.ParentCollection?.NotifyCollectionChanged();
            }

            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Sets the number of ungrouped data item rows whose data items are taken from the data connection.
        /// </summary>
        /// <param name="count">The number of data items.</param>
        private void SetItemSource(int count)
        {
            // A null ExtraItems makes GetDataItemAt read from the data connection instead of a
            // group's items.
            ExtraItems = null;
            _rows.Count = count;
        }

        /// <summary>
        /// Loads a collection of <see cref="DataGridRow"/> which without grouping and appends
        /// them to the current collection.
        /// </summary>
        /// <param name="loadedDataItems">The collection of data items to be loaded.</param>
        private void SetItemSource(ReadOnlyObservableCollection<object> loadedDataItems)
        {
            ExtraItems = loadedDataItems;
            // Setting Count resizes the cache. Rows are created later, on first access.
            _rows.Count = loadedDataItems.Count;
        }

        /// <summary>
        /// Loads rows according to the specified groups and forms a row collection.
        /// </summary>
        /// <param name="index">The index of data item value in group.</param>
        /// <param name="groupPropertyNames">All available grouping property names in
        /// this collection's owner group row.</param>
        /// <param name="loadedDataItems">All loaded data items of this group collection.</param>
        private void LoadItems(object[] index, string[] groupPropertyNames, ReadOnlyObservableCollection<object> loadedDataItems)
        {
            // index holds the group keys of the path to this level. Its length is the grouping
            // depth, so the property at that depth is taken. At the top level index is empty and
            // the first name is used.
            ExtraItems = loadedDataItems;

            var propertyName = groupPropertyNames[index.Length];
            var propertyColumn = Model.Columns.FirstOrDefault(c => c.ActualSortMemberPath == propertyName);

            // A null item list leaves this collection with no groups. ExtraItems is still set to
            // null first.
            if (loadedDataItems == null)
            {
                return;
            }

            foreach (object item in loadedDataItems)
            {
                // Only CollectionViewGroup items become group rows. Any other item at a non-bottom
                // level is skipped.
                var dataGridCollectionViewGroup = item as CollectionViewGroup;
                if (dataGridCollectionViewGroup != null)
                {
                    var dataGridGroupRow = Model.CreateGroup(index, propertyColumn, dataGridCollectionViewGroup);
                    InsertGroup(groupRows.Count, dataGridGroupRow);

                    // A bottom-level group holds data items and gets virtual data rows. Higher
                    // levels hold subgroups and recurse one level deeper with the group's own
                    // keys.
                    if (dataGridCollectionViewGroup.IsBottomLevel)
                    {
                        // 加载数据项行集合
                        dataGridGroupRow.Rows.SetItemSource(dataGridCollectionViewGroup.Items);
                    }
                    else
                    {
                        // 加载分组行集合
                        dataGridGroupRow.Rows.LoadItems(dataGridGroupRow.GroupKeys,
                            groupPropertyNames,
                            dataGridCollectionViewGroup.Items);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the event handler on the specified data grid row and specifying its type.
        /// </summary>
        private void AddHandler(DataGridRow row, DataGridRowType type)
        {
            // A row can belong to only one collection at a time. It must be detached through
            // RemoveHandler before it is added elsewhere.
            if (row.ParentCollection != null)
            {
                throw new Exception(
                    "This row is already added to other row collection.");
            }

            row.ParentCollection = this;
            // A type set earlier is kept. The given type only fills an unset one.
            if (row.Type == DataGridRowType.None)
            {
                row.Type = type;
            }

            OnRowAdded(new DataGridRowEventArgs(row));
        }

        /// <summary>
        /// Removes the event handler on the specified data grid row.
        /// </summary>
        /// <param name="row">Data grid row.</param>
        private void RemoveHandler(DataGridRow row)
        {
            // RowRemoved is raised while ParentCollection is still set, so handlers can still tell
            // where the row was.
            OnRowRemoved(new DataGridRowEventArgs(row));
            row.ParentCollection = null;
        }

        /// <summary>
        /// Expands all group rows in collection.
        /// </summary>
        public void ExpandAll()
        {
            Expand(null);
        }

        /// <summary>
        /// Expands all group rows that satisfied with the specified predicate condition.
        /// </summary>
        /// <param name="predicate">Predicate condition.</param>
        public void Expand(Predicate<DataGridGroupRow> predicate)
        {
            foreach (var groupRow in groupRows)
            {
                // The predicate is tested at every depth. A nested group is visited even when its
                // parent does not match, so matching subgroups inside collapsed groups are still
                // changed.
                if (predicate == null || predicate(groupRow))
                {
                    groupRow.GroupRowsVisibility = Visibility.Visible;
                }

                if (groupRow.Rows.groupRows.Count > 0)
                {
                    groupRow.Rows.Expand(predicate);
                }
            }

            // The event is raised once, by the root collection, after the whole tree has been
            // updated.
            if (OwnerGroup == null)
            {
                Model.OnRowsExpanded(new EventArgs());
            }
        }

        /// <summary>
        /// Collapses all group rows in collection.
        /// </summary>
        public void CollapseAll()
        {
            Collapse(null);
        }

        /// <summary>
        /// Collapses all group rows that satisfied with the specified predicate condition.
        /// </summary>
        /// <param name="predicate">Predicate condition.</param>
        public void Collapse(Predicate<DataGridGroupRow> predicate)
        {
            foreach (var groupRow in groupRows)
            {
                if (predicate == null || predicate(groupRow))
                {
                    groupRow.GroupRowsVisibility = Visibility.Collapsed;
                }

                if (groupRow.Rows.groupRows.Count > 0)
                {
                    groupRow.Rows.Collapse(predicate);
                }
            }

            if (OwnerGroup == null)
            {
                Model.OnRowsCollapsed(new EventArgs());
            }
        }

        /// <summary>
        /// Returns an enumerator that gets the rows of <see cref="DataGridRowCollection"/> based
        /// on the specified recursion filter.
        /// </summary>
        /// <param name="predicate">The condition of the row to search for.
        /// This predicate appliy to the entire collection, not just top-level rows.</param>
        /// <param name="recursionPredicate">The condition of the group which go into for retrieving
        /// the rows in it in recursion mode.</param>
        public IEnumerable<DataGridRow> AsEnumerable(Predicate<DataGridRow> predicate, Predicate<DataGridGroupRow> recursionPredicate)
        {
            return EnumerateRows(predicate, recursionPredicate, true);
        }

        /// <summary>
        /// Returns an enumerator that gets the rows of <see cref="DataGridRowCollection"/> based
        /// on the specified recursion filter. Include all row types.
        /// </summary>
        /// <param name="predicate">The condition of the row to search for.
        /// This predicate appliy to the entire collection, not just top-level rows.</param>
        /// <param name="recursionPredicate">The condition of the group which go into for retrieving
        /// the rows in it in recursion mode.</param>
        /// <param name="includeVirtualRows">Whether to return a row for every data item of this collection,
        /// creating the rows that are not loaded yet, instead of only the loaded data item rows.</param>
        internal IEnumerable<DataGridRow> EnumerateRows(Predicate<DataGridRow> predicate, Predicate<DataGridGroupRow> recursionPredicate, bool includeVirtualRows)
        {
            foreach (DataGridRow topRow in TopRows)
            {
                if (predicate == null || predicate(topRow))
                {
                    yield return topRow;
                }
            }

            foreach (var row in groupRows)
            {
                // A group row is yielded before or after its children, matching its position in
                // GetRowAt. The predicate only filters what is yielded and does not stop the
                // descent into children.
                if (Model.DataGrid.GroupRowPosition == DataGridGroupRowPosition.AboveData && 
                    (predicate == null || predicate(row)))
                {
                    yield return row;
                }

                if (recursionPredicate == null || recursionPredicate(row))
                {
                    // Nested collections go through AsEnumerable, which always includes virtual
                    // rows. So includeVirtualRows only affects the ungrouped rows of this
                    // collection.
                    foreach (var subRow in row.Rows.AsEnumerable(predicate, recursionPredicate))
                    {
                        yield return subRow;
                    }
                }

                if (Model.DataGrid.GroupRowPosition == DataGridGroupRowPosition.BelowData &&
                    (predicate == null || predicate(row)))
                {
                    yield return row;
                }
            }

            if (!includeVirtualRows)
            {
                // Without virtual rows, only data rows the cache has already created are returned,
                // and empty slots are skipped.
                foreach (var item in _rows.EnumerateRows().Where(r => r != null))
                {
                    if (predicate == null || predicate(item))
                    {
                        yield return item;
                    }
                }
            }
            else
            {
                // Indexing every slot can make the cache create rows for data items not yet
                // loaded.
                foreach (var item in GetItemsRows(_rows))
                {
                    if (item != null && (predicate == null || predicate(item)))
                    {
                        yield return item;
                    }
                }
            }

            foreach (DataGridRow bottomRow in BottomRows)
            {
                if (predicate == null || predicate(bottomRow))
                {
                    yield return bottomRow;
                }
            }
        }

        /// <summary>
        /// Gets all loaded rows for item count.
        /// </summary>
        /// <param name="collection">The cache of data item rows.</param>
        /// <returns>The row at every index of the cache.</returns>
        private IEnumerable<DataGridRow> GetItemsRows(DataGridRowCache collection)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                yield return collection[i];
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.Generic.IEnumerator`1"/> object that can be
        /// used to iterate through the collection.</returns>
        public IEnumerator<DataGridRow> GetEnumerator()
        {
            return new DataGridRowEnumerator(this);
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.Generic.IEnumerator`1"/> object that can be
        /// used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new DataGridRowEnumerator(this);
        }

        /// <summary>
        /// Occurs when the collections are changed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region VisibleRow

        /// <summary>
        /// Gets the first visible row from the top of the collcetion.
        /// </summary>
        /// <param name="includeCollapsedGroupRows">
        /// Whether include the rows whose parent group is collapsed.
        /// </param>
        /// <returns>
        /// The first visible row from the top of the collcetion, or <c>null</c> if all rows are collapsed.
        /// </returns>
        public DataGridRow GetFirstVisibleRow(bool includeCollapsedGroupRows = false)
        {
            return GetVisibleRowsFromTop(includeCollapsedGroupRows).FirstOrDefault();
        }

        /// <summary>
        /// Gets the last visible row from the bottom of the collcetion.
        /// </summary>
        /// <param name="includeCollapsedGroupRows">
        /// Whether include the rows whose parent group is collapsed.
        /// </param>
        /// <returns>
        /// The last visible row from the bottom of the collcetion, or <c>null</c> if all rows are collapsed.
        /// </returns>
        public DataGridRow GetLastVisibleRow(bool includeCollapsedGroupRows = false)
        {
            return GetVisibleRowsFromBottom(includeCollapsedGroupRows).FirstOrDefault();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a visible rows that from the top of the collection.
        /// If all rows are not visible, the result will be empty.
        /// </summary>
        /// <param name="includeCollapsedGroupRows">
        /// Whether include the rows whose parent group is collapsed.
        /// </param>
        /// <returns>An <see cref="T:System.Collections.Generic.IEnumerator`1"/> object that can be
        /// used to iterate through the visible rows.</returns>
        public IEnumerable<DataGridRow> GetVisibleRowsFromTop(bool includeCollapsedGroupRows = false)
        {
            return GetVisibleRowsFromIndex(0, GeneratorDirection.Forward, includeCollapsedGroupRows);
        }

        /// <summary>
        /// Returns an enumerator that iterates through a visible rows that from the bottom of the collection.
        /// If all rows are not visible, the result will be empty.
        /// </summary>
        /// <param name="includeCollapsedGroupRows">
        /// Whether include the rows whose parent group is collapsed.
        /// </param>
        /// <returns>
        /// An <see cref="T:System.Collections.Generic.IEnumerator`1"/> object that can be
        /// used to iterate through the visible rows.
        /// </returns>
        public IEnumerable<DataGridRow> GetVisibleRowsFromBottom(bool includeCollapsedGroupRows = false)
        {
            // For an empty collection this passes -1, which GetVisibleRowsFromIndex treats as
            // empty because the count is 0.
            return GetVisibleRowsFromIndex(Count - 1, GeneratorDirection.Backward, includeCollapsedGroupRows);
        }

        /// <summary>
        /// Returns an enumerator that gets visible rows from the specified index.
        /// If there is no visible rows from the specify index, it will find the visible rows from its near position 
        /// according to the direction.
        /// If all rows are not visible, the result will be empty.
        /// </summary>
        /// <param name="fromRowIndex">The position to start searching.</param>
        /// <param name="direction">
        /// The direction to search for visible rows.
        /// It determines the direction of searching if there is no visible rows at the <paramref name="fromRowIndex">start position</paramref>.
        /// If <see cref="GeneratorDirection.Forward"/>, searching direction is from top to down.
        /// If <see cref="GeneratorDirection.Backward"/>, searching direction is from down to top.
        /// </param>
        /// <param name="includeCollapsedGroupRows">
        /// Whether include the rows whose parent group is collapsed.
        /// </param>
        /// <returns>An <see cref="T:System.Collections.Generic.IEnumerator`1"/> object that can be
        /// used to iterate through the visible rows.</returns>
        public IEnumerable<DataGridRow> GetVisibleRowsFromIndex(int fromRowIndex, GeneratorDirection direction, bool includeCollapsedGroupRows = false)
        {
            // The count is read once. The walk uses positions as they were when enumeration
            // started.
            var rowsCount = Count;

            // A start before the first row going backward, or past the last row going forward, can
            // reach no row. Other out-of-range starts are clamped.
            if (rowsCount == 0 ||
                (fromRowIndex < 0 && direction == GeneratorDirection.Backward) ||
                (fromRowIndex > rowsCount - 1 && direction == GeneratorDirection.Forward))
            {
                yield break;
            }

            // For example, with 10 rows, a start of 15 going backward begins at 9, and a start of
            // -3 going forward begins at 0.
            var index = Math.Max(0, Math.Min(rowsCount - 1, fromRowIndex));

            do
            {
                var row = this[index];
                // Rows are filtered, not skipped in blocks. Each hidden row is still indexed, and
                // this can create its data row.
                if (row.IsParentGroupVisible(includeCollapsedGroupRows))
                {
                    yield return row;
                }
                index += direction == GeneratorDirection.Forward ? 1 : -1;
            } while (index >= 0 && index < rowsCount);
        }


        #endregion

        /// <summary>
        /// Gets the data item of the ungrouped data item row at the specified index.
        /// </summary>
        /// <param name="index">Index of the data item row.</param>
        /// <returns>The data item, or <c>null</c> if there is none at the index.</returns>
        internal object GetDataItemAt(int index)
        {
            // With no extra items, the index is a position in the data connection itself.
            if (ExtraItems == null)
            {
                return Model.DataConnection.GetDataItem(index);
            }

            // Entries of ExtraItems are skipped by the count of GroupChildOffsets before the data
            // item is read. An index past the end gives null.
            int itemIndex = GroupChildOffsets.Count + index;
            if (ExtraItems.Count > itemIndex)
            {
                return ExtraItems[itemIndex];
            }

            return null;
        }

        /// <summary>
        /// Creates the data item row for the specified index.
        /// </summary>
        private DataGridRow CreateItemRow(int index)
        {
            object dataItem = GetDataItemAt(index);
            // This may create a row whose data item is null when the index has no item.
            return Model.CreateRow(DataGridRowType.Item, dataItem);
        }

        /// <summary>
        /// Called when a data item row has been created.
        /// </summary>
        private void OnItemRowCreated(DataGridRow row)
        {
            AddHandler(row, DataGridRowType.Item);
        }

        /// <summary>
        /// Called when the collection of top rows is changed.
        /// </summary>
        private void TopRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added rows are attached as Top rows. Removed rows are detached. Clear removes rows
            // one at a time, so rows that ClearRows already detached are skipped here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DataGridRow row in e.NewItems)
                    {
                        AddHandler(row, DataGridRowType.Top);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    if (e.OldItems != null)
                    {
                        foreach (DataGridRow row in e.OldItems)
                        {
                            if (row.ParentCollection == this)
                            {
                                RemoveHandler(row);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Replace is rejected, so every row in the list went through AddHandler.
                    throw new Exception("Replace operation not supported in top and bottom rows.");
            }

            // Caches are cleared even while loading, because ancestors' spans depend on this
            // collection's count.
            InvalidateCaches();
            if (!GetIsLoading())
            {
                OnTopRowsChanged(e);
            }
        }

        /// <summary>
        /// Called when the collection of bottom rows is changed.
        /// </summary>
        private void BottomRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DataGridRow row in e.NewItems)
                    {
                        // This mirrors the top rows handler, with Bottom as the row type.
                        AddHandler(row, DataGridRowType.Bottom);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    if (e.OldItems != null)
                    {
                        foreach (DataGridRow row in e.OldItems)
                        {
                            if (row.ParentCollection == this)
                            {
                                RemoveHandler(row);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    throw new Exception("Replace operation not supported in top and bottom rows.");
            }

            InvalidateCaches();
            if (!GetIsLoading())
            {
                OnBottomRowsChanged(e);
            }
        }

        /// <summary>
        /// The nested collection raises the event and this one raises it again, so each level up
        /// the tree is notified.
        /// </summary>
        private void Rows_RowAdded(object sender, DataGridRowEventArgs e)
        {
            OnRowAdded(e);
        }

        private void Rows_RowRemoved(object sender, DataGridRowEventArgs e)
        {
            OnRowRemoved(e);
        }

        private void Rows_TopRowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnTopRowsChanged(e);
        }

        private void Rows_BottomRowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnBottomRowsChanged(e);
        }

        /// <summary>
        /// A list of top or bottom rows whose Clear removes rows one at a time, so each removal
        /// reports the removed row.
        /// </summary>
        private class RowListCollection : ObservableCollection<DataGridRow>
        {
            protected override void ClearItems()
            {
                for (int i = Count - 1; i >= 0; i--)
                {
                    RemoveItem(i);
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// What a <see cref="RowCol"/> needs from the collection that owns it: current indexes and
    /// laid-out positions.
    /// </summary>
    internal interface IRowColOwner
    {
        void VerifyVersion();
        double GetItemPosition(int index);
    }

    /// <summary>
    /// Defines the base class for <see cref="RowCollection"/> and <see cref="ColumnCollection"/>.
    /// </summary>
    /// <typeparam name="T"><see cref="Row"/> or <see cref="Column"/>.</typeparam>
    public class RowColCollection<T> : ObservableCollection<T>, IRowColOwner where T : RowCol
    {
        // owner grid and panel
        internal C1FlexGrid _g;
        internal GridPanel _gp;

        // set while a deferred or item-level notification is being raised
        internal bool _notifying;
        // index the grid should scroll to after the last change (-1 for none)
        internal int _newScrollIndex = -1;
        // column that receives the horizontal (tree indent) offset, and that offset
        internal int _HIndex = -1;
        internal double _HeaderWidth;

        double _defaultSize;
        double _minSize;
        double _maxSize;
        int _frozen;
        double _horizontalOffset;
        double _fixedWidth;

        // layout cache: _positions[i] is the start of item i, _positions[Count] the total size
        double[] _positions = new double[1];
        bool _layoutValid;
        bool _inInvalidate;

        // version counters: items' indexes and data indexes are refreshed lazily
        int _version;
        int _indexVersion = -1;
        int _groupVersion = -1;
        int _maxGroupLevel = -1;

        // deferred notifications
        int _deferCount;
        bool _pendingReset;

        internal RowColCollection(GridPanel gp, int defaultSize)
        {
            _gp = gp;
            _g = gp != null ? gp.Grid : null;
            _defaultSize = defaultSize;
        }

        #region object model

        /// <summary>
        /// Gets the grid that owns this collection.
        /// </summary>
        public C1FlexGrid Grid
        {
            get { return _g; }
        }

        /// <summary>
        /// Gets the panel that owns this collection.
        /// </summary>
        public GridPanel GridPanel
        {
            get { return _gp; }
        }

        /// <summary>
        /// Gets or sets the size of items that have no size of their own.
        /// </summary>
        public double DefaultSize
        {
            get { return _defaultSize; }
            set
            {
                if (value != _defaultSize)
                {
                    _defaultSize = value;
                    RaiseLayoutChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the smallest size of an item (0 for no limit).
        /// </summary>
        public double MinSize
        {
            get { return _minSize; }
            set
            {
                if (value != _minSize)
                {
                    _minSize = value;
                    RaiseLayoutChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the largest size of an item (0 for no limit).
        /// </summary>
        public double MaxSize
        {
            get { return _maxSize; }
            set
            {
                if (value != _maxSize)
                {
                    _maxSize = value;
                    RaiseLayoutChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of items at the start of the collection that do not scroll.
        /// </summary>
        public int Frozen
        {
            get { return _frozen; }
            set
            {
                value = Math.Max(0, value);
                if (value != _frozen)
                {
                    _frozen = value;
                    RaiseLayoutChanged();
                }
            }
        }

        /// <summary>
        /// Returns true if the item at the given index is frozen.
        /// </summary>
        public bool IsFrozen(int index)
        {
            return index > -1 && index < _frozen;
        }

        /// <summary>
        /// Gets the total size of the frozen items.
        /// </summary>
        public double GetFrozenSize()
        {
            return GetItemPosition(Math.Min(_frozen, Count));
        }

        /// <summary>
        /// Gets the total size of all items.
        /// </summary>
        public double GetTotalSize()
        {
            return Layout();
        }

        /// <summary>
        /// Gets the index of the first visible item, or -1 if no item is visible.
        /// </summary>
        public int FirstVisibleIndex
        {
            get
            {
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].IsVisible)
                        return i;
                }
                return -1;
            }
        }

        /// <summary>
        /// Gets or sets the fixed width reserved by the collection; items take the rest.
        /// </summary>
        public double FixedWidth
        {
            get { return _fixedWidth; }
            set
            {
                if (value != _fixedWidth)
                {
                    _fixedWidth = value;
                    RaiseLayoutChanged();
                }
            }
        }

        /// <summary>
        /// Gets the highest level of the group rows in the collection, or -1 if there are none.
        /// </summary>
        public int MaxGroupLevel
        {
            get
            {
                ValidateGroupRows();
                return _maxGroupLevel;
            }
        }

        #endregion

        #region sizes and positions

        /// <summary>
        /// Gets the size an item takes in the layout: 0 when hidden, its own size or the default
        /// size otherwise, kept within MinSize and MaxSize.
        /// </summary>
        public double GetCumulativeSize(int index)
        {
            if (index < 0 || index >= Count)
                return 0;
            var item = this[index];
            if (!item.IsVisible)
                return 0;
            double size = item.Size < 0 ? _defaultSize : item.Size;
            if (_minSize > 0 && size < _minSize)
                size = _minSize;
            if (_maxSize > 0 && size > _maxSize)
                size = _maxSize;
            if (index == _HIndex)
                size += _HeaderWidth;
            return Math.Max(0, size);
        }

        /// <summary>
        /// Gets the laid-out size of an item.
        /// </summary>
        public double GetSize(int index)
        {
            Layout();
            return GetCumulativeSize(index);
        }

        /// <summary>
        /// Gets the laid-out size of an item.
        /// </summary>
        public double GetItemSize(int index)
        {
            return GetSize(index);
        }

        /// <summary>
        /// Gets the size of an item as rendered, or the size stored on the item when
        /// <paramref name="ownSize"/> is true and the item has one.
        /// </summary>
        public double GetRenderSize(int index, bool ownSize)
        {
            if (ownSize && index > -1 && index < Count && this[index].Size >= 0)
                return this[index].Size;
            return GetSize(index);
        }

        /// <summary>
        /// Gets the start position of an item; an index past the end gives the total size.
        /// </summary>
        public double GetItemPosition(int index)
        {
            Layout();
            if (index <= 0)
                return 0;
            if (index >= _positions.Length)
                return _positions[_positions.Length - 1];
            return _positions[index];
        }

        /// <summary>
        /// Gets the index of the item at a position; -1 before the first item, the last item past
        /// the end.
        /// </summary>
        public int GetItemAt(double position)
        {
            Layout();
            // the positions laid out (the collection may be changing during a layout pass)
            int count = Math.Min(Count, _positions.Length - 1);
            if (count == 0 || position < 0)
                return -1;
            if (position >= _positions[count])
                return count - 1;
            // binary search for the last item starting at or before the position
            int lo = 0, hi = count - 1;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (_positions[mid] <= position)
                    lo = mid;
                else
                    hi = mid - 1;
            }
            // items of size 0 share their start with the next item: take the one with a size
            while (lo < count - 1 && _positions[lo + 1] <= position)
                lo++;
            return lo;
        }

        /// <summary>
        /// Enumerates the frozen items and then the visible items from start to end.
        /// </summary>
        internal IEnumerable<int> GetIndexes(int start, int end)
        {
            int count = Count;
            int frozen = Math.Min(_frozen, count);
            for (int i = 0; i < frozen; i++)
            {
                if (this[i].IsVisible)
                    yield return i;
            }
            if (start < frozen)
                start = frozen;
            if (end > count - 1)
                end = count - 1;
            for (int i = Math.Max(0, start); i <= end; i++)
            {
                if (this[i].IsVisible)
                    yield return i;
            }
        }

        #endregion

        #region layout

        internal bool InInvalidate
        {
            get { return _inInvalidate; }
        }

        /// <summary>
        /// Lays the items out if anything changed since the last pass and returns the total size.
        /// </summary>
        internal double Layout()
        {
            if (!_layoutValid)
            {
                _layoutValid = true;
                // the tree indent offset goes to the first visible item
                _HIndex = _horizontalOffset > 0 ? FirstVisibleIndex : -1;
                _HeaderWidth = _HIndex > -1 ? _horizontalOffset : 0;
                _inInvalidate = true;
                try
                {
                    ResizeColumns();
                }
                finally
                {
                    _inInvalidate = false;
                }
            }
            return _positions[_positions.Length - 1];
        }

        /// <summary>
        /// Marks the layout as out of date; the next size or position query lays out again.
        /// </summary>
        internal void InvalidateLayout()
        {
            _layoutValid = false;
        }

        /// <summary>
        /// Computes item sizes and positions. ColumnCollection first resolves auto and star
        /// widths and then calls this.
        /// </summary>
        internal virtual void ResizeColumns()
        {
            VerifyVersion();
            int count = Count;
            if (_positions.Length != count + 1)
                _positions = new double[count + 1];
            double pos = 0;
            int visible = 0;
            for (int i = 0; i < count; i++)
            {
                var item = this[i];
                item.ApplyLayout();
                _positions[i] = pos;
                pos += GetCumulativeSize(i);
                item.VisibleIndex = item.IsVisible ? visible++ : -1;
            }
            _positions[count] = pos;
        }

        internal double HorizontalOffset
        {
            get { return _horizontalOffset; }
            set
            {
                if (value != _horizontalOffset)
                {
                    _horizontalOffset = value;
                    RaiseLayoutChanged();
                }
            }
        }

        /// <summary>
        /// Sets the width available to the columns; star columns share what fixed ones leave.
        /// </summary>
        internal void SyncColumnsWidth(double width)
        {
            var cols = this as ColumnCollection;
            if (cols != null)
            {
                cols.SetAvailableWidth(Math.Max(0, width - _fixedWidth));
                InvalidateLayout();
            }
        }

        /// <summary>
        /// Resolves star widths against the given width at once.
        /// </summary>
        internal void UpdateStarSizes(double width)
        {
            SyncColumnsWidth(width);
            Layout();
        }

        /// <summary>
        /// Moves an item while the layout is being restored (see LoadColumnLayout).
        /// </summary>
        internal void LayoutUpdateMove(int oldIndex, int newIndex)
        {
            if (oldIndex != newIndex && oldIndex > -1 && oldIndex < Count && newIndex > -1 && newIndex < Count)
                Move(oldIndex, newIndex);
        }

        #endregion

        #region indexes and groups

        /// <summary>
        /// Brings the items' indexes up to date after changes to the collection.
        /// </summary>
        internal void VerifyVersion()
        {
            if (_indexVersion != _version)
            {
                _indexVersion = _version;
                for (int i = 0; i < Count; i++)
                    this[i]._index = i;
            }
        }

        /// <summary>
        /// Brings the rows' data indexes and the highest group level up to date.
        /// </summary>
        internal void ValidateGroupRows()
        {
            if (_groupVersion == _version)
                return;
            _groupVersion = _version;
            int dataIndex = 0;
            int bindingIndex = 0;
            int maxLevel = -1;
            for (int i = 0; i < Count; i++)
            {
                var row = this[i] as Row;
                if (row == null)
                    continue;
                var group = row as GroupRow;
                if (group != null)
                    maxLevel = Math.Max(maxLevel, group.Level);
                // group and detail rows are no data rows; of the data rows, only those that show
                // an item of the source have a position in it
                row._dataIndex = row.IsDataRow ? dataIndex++ : -1;
                row._bindingDataIndex = row.IsDataRow && row.DataItem != null ? bindingIndex++ : -1;
            }
            _maxGroupLevel = maxLevel;
        }

        /// <summary>
        /// Gets the index of the next item that can take the selection, moving as given by dir.
        /// Returns the index itself when there is nowhere to move.
        /// </summary>
        internal int GetNextSelectableIndex(int index, MoveDirection dir, double pageSize)
        {
            int count = Count;
            if (count == 0)
                return -1;
            switch (dir)
            {
                case MoveDirection.Stay:
                case MoveDirection.Last:
                    // next
                    for (int i = Math.Max(-1, index) + 1; i < count; i++)
                        if (IsNavigable(i)) return i;
                    return index;
                case MoveDirection.Advance:
                case MoveDirection.First:
                    // previous
                    for (int i = Math.Min(index, count) - 1; i >= 0; i--)
                        if (IsNavigable(i)) return i;
                    return index;
                case MoveDirection.Unspecified:
                    // first
                    for (int i = 0; i < count; i++)
                        if (IsNavigable(i)) return i;
                    return index;
                case MoveDirection.Alternate:
                    // last
                    for (int i = count - 1; i >= 0; i--)
                        if (IsNavigable(i)) return i;
                    return index;
                case MoveDirection.Extreme:
                    {
                        // page back
                        if (index < 0)
                            return GetNextSelectableIndex(index, MoveDirection.Unspecified, pageSize);
                        int target = GetItemAt(Math.Max(0, GetItemPosition(index) - pageSize));
                        for (int i = Math.Max(0, target); i < index; i++)
                            if (IsNavigable(i)) return i;
                        return GetNextSelectableIndex(index, MoveDirection.Advance, pageSize);
                    }
                case MoveDirection.Retreat:
                    {
                        // page forward
                        if (index < 0)
                            return GetNextSelectableIndex(index, MoveDirection.Stay, pageSize);
                        int target = GetItemAt(GetItemPosition(index) + pageSize);
                        for (int i = Math.Min(count - 1, target); i > index; i--)
                            if (IsNavigable(i)) return i;
                        return GetNextSelectableIndex(index, MoveDirection.Stay, pageSize);
                    }
                default:
                    return index;
            }
        }

        bool IsNavigable(int index)
        {
            return this[index].IsVisible && GetSize(index) > 0;
        }

        /// <summary>
        /// Returns true if the item at the index is marked as selected.
        /// </summary>
        internal bool IsItemSelected(int index)
        {
            return index > -1 && index < Count && this[index].Selected;
        }

        /// <summary>
        /// Gets the cell type of the panel that owns the collection.
        /// </summary>
        internal CellType PanelCellType
        {
            get { return _gp != null ? _gp.CellType : CellType.None; }
        }

        void IRowColOwner.VerifyVersion()
        {
            VerifyVersion();
        }

        #endregion

        #region notifications

        /// <summary>
        /// Holds back change notifications until the returned object is disposed; then one
        /// Reset is raised if anything changed.
        /// </summary>
        public IDisposable DeferNotifications()
        {
            return new DeferHelper(this);
        }

        sealed class DeferHelper : IDisposable
        {
            RowColCollection<T> _owner;

            internal DeferHelper(RowColCollection<T> owner)
            {
                _owner = owner;
                _owner._deferCount++;
            }

            public void Dispose()
            {
                var owner = _owner;
                if (owner == null)
                    return;
                _owner = null;
                if (--owner._deferCount == 0 && owner._pendingReset)
                {
                    owner._pendingReset = false;
                    owner.RaiseReset();
                }
            }
        }

        /// <summary>
        /// Called when a property of an item changes.
        /// </summary>
        internal void OnCollectionChanged(RowCol item, string propertyName)
        {
            // group levels may have changed
            _groupVersion = -1;
            RaiseLayoutChanged();
        }

        void RaiseLayoutChanged()
        {
            InvalidateLayout();
            if (_deferCount > 0)
            {
                _pendingReset = true;
                return;
            }
            RaiseReset();
        }

        void RaiseReset()
        {
            _notifying = true;
            try
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            finally
            {
                _notifying = false;
            }
        }

        /// <summary>
        /// Raises the CollectionChanged event unless notifications are deferred.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            InvalidateLayout();
            if (_deferCount > 0)
            {
                _pendingReset = true;
                return;
            }
            base.OnCollectionChanged(e);
        }

        #endregion

        #region item bookkeeping

        protected override void InsertItem(int index, T item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            item._owner = this;
            _version++;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            if (item._owner == this)
                item._owner = null;
            _version++;
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            var old = this[index];
            if (old._owner == this)
                old._owner = null;
            item._owner = this;
            _version++;
            base.SetItem(index, item);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            _version++;
            base.MoveItem(oldIndex, newIndex);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                if (item._owner == this)
                    item._owner = null;
            }
            _version++;
            base.ClearItems();
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents grid selection.
    /// </summary>
    public class DataGridSelection
    {
        private DataGridSelectionMode _mode;
        private List<DataGridCellsRange> _addedChanges = new List<DataGridCellsRange>();
        private List<DataGridCellsRange> _removedChanges = new List<DataGridCellsRange>();
        private DataGridCellsRangeCollection _ranges;
        private int _lockCount = 0;
        private DataGridModel _model;
        private DataGridSelectedItemsCollection<DataGridRow> _rows;
        private DataGridSelectedItemsCollection<DataGridColumn> _columns;
        private DataGridSelectedItemsCollection<DataGridCell> _cells;
        private DataGridSelectedItemsCollection<DataGridCellsRange> _selectedRanges;
        private EventHandler<DataGridSelectionChangedEventArgs> _selectionChangedEventHandler;
        private EventHandler<DataGridSelectionChangedEventArgs> _selectionChangingEventHandler;

        internal DataGridSelection(DataGridModel model)
        {
            _ranges = new DataGridCellsRangeCollection(model, new List<DataGridCellsRange>(), false);
            this.Model = model;
            this.SelectedRows = new DataGridSelectedItemsCollection<DataGridRow>(
                this.GetRowByIndex,
                this.GetRowsCount,
                this.ContainsRow,
                this.GetAllRows);
            this.SelectedColumns = new DataGridSelectedItemsCollection<DataGridColumn>(
                this.GetColumnByIndex,
                this.GetColumnsCount,
                this.ContainsColumn,
                this.GetAllColumns);
            this.SelectedCells = new DataGridSelectedItemsCollection<DataGridCell>(
                this.GetCellByIndex,
                this.GetCellsCount,
                this.ContainsCell,
                this.GetAllCells);
            this.SelectedRanges = new DataGridSelectedItemsCollection<DataGridCellsRange>(
                this.GetRangeByIndex,
                this.GetRangesCount,
                this.ContainsRange,
                this.GetAllRanges);
        }

        internal DataGridModel Model
        {
            get { return this._model; }
            private set { this._model = value; }
        }

        /// <summary>
        /// Gets the collection of selected rows.
        /// </summary>
        public DataGridSelectedItemsCollection<DataGridRow> SelectedRows
        {
            get { return this._rows; }
            private set { this._rows = value; }
        }

        /// <summary>
        /// Gets the collection of selected columns.
        /// </summary>
        public DataGridSelectedItemsCollection<DataGridColumn> SelectedColumns
        {
            get { return this._columns; }
            private set { this._columns = value; }
        }

        /// <summary>
        /// Gets the collection of selected cells.
        /// </summary>
        public DataGridSelectedItemsCollection<DataGridCell> SelectedCells
        {
            get { return this._cells; }
            private set { this._cells = value; }
        }

        /// <summary>
        /// Gets the collection of selected ranges.
        /// </summary>
        public DataGridSelectedItemsCollection<DataGridCellsRange> SelectedRanges
        {
            get { return this._selectedRanges; }
            private set { this._selectedRanges = value; }
        }

        /// <summary>
        /// Gets the current selection mode.
        /// </summary>
        public DataGridSelectionMode Mode
        {
            get
            {
                return this._mode;
            }

            internal set
            {
                // Changing the mode clears the selection, because ranges stored under the old mode
                // may break the count rule or the shape of the new mode.
                this._mode = value;
                this.Clear();
            }
        }

        /// <summary>
        /// Occurs when selection is changed.
        /// </summary>
        public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanged
        {
            add
            {
                this._selectionChangedEventHandler += value;
            }

            remove
            {
                this._selectionChangedEventHandler -= value;
            }
        }

        /// <summary>
        /// Occurs when selection is changing.
        /// </summary>
        public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanging
        {
            add
            {
                this._selectionChangingEventHandler += value;
            }

            remove
            {
                this._selectionChangingEventHandler -= value;
            }
        }

        /// <summary>
        /// Begins to customize the selection.
        /// </summary>
        public void BeginUpdate()
        {
            this._lockCount++;
        }

        /// <summary>
        /// Finish customizing the selection.
        /// </summary>
        public void EndUpdate()
        {
            this.EndUpdate(true, false);
        }

        /// <summary>
        /// Finish customizing the selection.
        /// </summary>
        /// <param name="commitChanges">Selection changes should be committed.</param>
        /// <param name="forceChanges">Value passed to the SelectionChanging event arguments.</param>
        public void EndUpdate(bool commitChanges, bool forceChanges)
        {
            this._lockCount--;
            // Work is done only when the outermost EndUpdate balances the first BeginUpdate;
            // nested calls just decrement. Each BeginUpdate needs exactly one EndUpdate or the
            // batch never flushes.
            if (this._lockCount == 0)
            {
                // Cancelling pairs are dropped first, so a range both removed and re-added in one
                // batch (for example Clear followed by Add of the same range) raises no event for
                // it.
                this.RemoveDuplicates(this._addedChanges, this._removedChanges);
                if (this._addedChanges.Count > 0 || this._removedChanges.Count > 0)
                {
                    if (commitChanges)
                    {
                        // SelectionChanging receives the live change lists, so handlers can still
                        // edit them before Validate applies them; SelectionChanged later gets
                        // copies.
                        this.RaiseSelectionChanging(this._addedChanges, this._removedChanges, forceChanges);
                        if (this.Validate(this._addedChanges, this._removedChanges))
                        {
                            this.RaiseSelectionChanged(this._addedChanges, this._removedChanges);
                        }
                    }

                    // The pending lists are cleared whether or not the changes were committed or
                    // passed validation, so a rejected or uncommitted batch is discarded, not
                    // carried into the next one.
                    this._addedChanges.Clear();
                    this._removedChanges.Clear();
                }
            }
        }

        private void RemoveDuplicates(List<DataGridCellsRange> added, List<DataGridCellsRange> removed)
        {
            // Both lists are iterated through snapshots because matching entries are removed from
            // the originals inside the loops.
            foreach (var a in added.ToList())
            {
                foreach (var r in removed.ToList())
                {
                    if (a == r)
                    {
                        added.Remove(a);
                        removed.Remove(r);
                    }
                }
            }
        }

        private bool Validate(List<DataGridCellsRange> added, List<DataGridCellsRange> removed)
        {
            // The changes are tried on a copy of the current ranges first; the live collection is
            // only changed when the result passes the mode check, so a rejected batch leaves the
            // selection untouched.
            DataGridCellsRangeCollection ranges = new DataGridCellsRangeCollection(
                this.Model, this._ranges.ToList(), false);
            this.ApplyChanges(ranges, added, removed);
            if (this.IsValid(ranges))
            {
                this.ApplyChanges(this._ranges, added, removed);
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsValid(DataGridCellsRangeCollection ranges)
        {
            // Only the count is checked here; the shape of each range is enforced earlier by
            // NormalizeRange. Multi modes accept any number of ranges.
            switch (this.Mode)
            {
                case DataGridSelectionMode.None:
                    return ranges.Count == 0;
                case DataGridSelectionMode.SingleCell:
                case DataGridSelectionMode.SingleRow:
                case DataGridSelectionMode.SingleColumn:
                case DataGridSelectionMode.SingleRange:
                    return ranges.Count <= 1;
                default:
                    return true;
            }
        }

        private void ApplyChanges(DataGridCellsRangeCollection ranges, List<DataGridCellsRange> added, List<DataGridCellsRange> removed)
        {
            ranges.Clean();

            foreach (var change in removed)
            {
                ranges.Remove(change);
            }

            int index = 0;
            while (index < added.Count)
            {
                var change = added[index];
                // Each added range is normalized against its own bottom-right cell, so ranges
                // queued from different paths end up in the shape the current mode expects before
                // they are stored.
                var addChange = this.NormalizeRange(change, change.BottomRightCell);
                if (addChange != change)
                {
                    // The normalized range is written back so that the lists passed to
                    // SelectionChanged describe what was actually stored.
                    added[index] = addChange;
                }

                if (!ranges.Contains(addChange, true))
                {
                    ranges.Add(addChange);
                    index++;
                }
                else
                {
                    // A range already covered by the collection is dropped from the added list,
                    // and index is not advanced because RemoveAt shifts the next entry into this
                    // slot.
                    added.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Returns null in None mode, which callers treat as "nothing to do". SingleRow and
        /// SingleColumn expand to the target cell's whole row or column; MultiRow and MultiColumn
        /// expand the range's corner rows or columns; SingleCell collapses any range wider or
        /// taller than one cell to targetCell alone. SingleRange and MultiRange keep the range as
        /// given.
        /// </summary>
        internal DataGridCellsRange NormalizeRange(DataGridCellsRange range, DataGridCell targetCell)
        {
            DataGridCellsRange selectedRange = range;
            switch (Mode)
            {
                case DataGridSelectionMode.None:
                    selectedRange = null;
                    break;
                case DataGridSelectionMode.SingleCell:
                    if (range.Columns.Count() > 1 || range.Rows.Count() > 1)
                        selectedRange = new DataGridCellsRange(targetCell, targetCell);
                    break;
                case DataGridSelectionMode.SingleRow:
                    selectedRange = new DataGridCellsRange(targetCell.Row);
                    break;
                case DataGridSelectionMode.MultiRow:
                    selectedRange = new DataGridCellsRange(range.TopLeftCell.Row, range.BottomRightCell.Row);
                    break;
                case DataGridSelectionMode.SingleColumn:
                    selectedRange = new DataGridCellsRange(targetCell.Column);
                    break;
                case DataGridSelectionMode.MultiColumn:
                    selectedRange = new DataGridCellsRange(range.TopLeftCell.Column, range.BottomRightCell.Column);
                    break;
            }

            return selectedRange;
        }

        /// <summary>
        /// Adds a range of cells from the start cell to the end cell.
        /// </summary>
        /// <param name="fromCell">Determines the start of the range.</param>
        /// <param name="toCell">Determines the end of the range.</param>
        /// <returns>True if range was added; false - otherwise.</returns>
        public bool Add(DataGridCell fromCell, DataGridCell toCell)
        {
            return this.AddNormalizedRange(DataGridCellsRange.CreateFromCells(this.Model, fromCell, toCell), toCell);
        }

        /// <summary>
        /// Adds the specified cell to the selection.
        /// </summary>
        /// <param name="cell">The specified cell.</param>
        /// <returns>True if cell was added; false - otherwise.</returns>
        public bool Add(DataGridCell cell)
        {
            if (this.Model.DataGrid != cell.DataGrid)
                throw new ArgumentException("The specified cell must belong to the data grid.");

            return this.AddNormalizedRange(new DataGridCellsRange(cell), cell);
        }

        /// <summary>
        /// Adds the specified range to the selection.
        /// </summary>
        /// <param name="range">The range to be added.</param>
        /// <returns>True if range was added; false - otherwise.</returns>
        public bool Add(DataGridCellsRange range)
        {
            if (this.Model.DataGrid != range.BottomRightCell.DataGrid || this.Model.DataGrid != range.TopLeftCell.DataGrid)
                throw new ArgumentException("The specified range must belong to the data grid.");

            return this.Add(range.TopLeftCell, range.BottomRightCell);
        }

        /// <summary>
        /// Adds a range of rows from the start row to the end row.
        /// </summary>
        /// <param name="fromRow">Determines the start of the range.</param>
        /// <param name="toRow">Determines the end of the range.</param>
        /// <returns>True if range was added; false - otherwise.</returns>
        public bool Add(DataGridRow fromRow, DataGridRow toRow)
        {
            var formRange = DataGridCellsRange.CreateFromRows(this.Model, fromRow, toRow);
            var columns = this.Model.Columns.ColumnsInternal;
            // The target cell is taken from the first column of toRow. With no columns the method
            // returns false before any cell lookup.
            return formRange != null && columns.Length != 0 && this.AddNormalizedRange(formRange, this.Model.GetCell(toRow, columns[0]));
        }

        /// <summary>
        /// Adds a range of columns from the start column to the end column.
        /// </summary>
        /// <param name="fromColumn">Determines the start of the range.</param>
        /// <param name="toColumn">Determines the end of the range.</param>
        /// <returns>True if range was added; false - otherwise.</returns>
        public bool Add(DataGridColumn fromColumn, DataGridColumn toColumn)
        {
            var range = DataGridCellsRange.CreateFromColumns(this.Model, fromColumn, toColumn);
            // Uses the first row as the target row, so the model is expected to have at least one
            // row when this is called.
            return this.AddNormalizedRange(range, this.Model.GetCell(this.Model.Rows[0], toColumn));
        }

        internal bool AddNormalizedRange(DataGridCellsRange range, DataGridCell targetCell)
        {
            DataGridCellsRange selectedRange = this.NormalizeRange(range, targetCell);
            if (selectedRange == null)
                return false;

            // Clear and the new range share one batch, so in single modes a replace raises one
            // Changing/Changed pair, and the old range's removal and the new range's addition are
            // validated together against the Count <= 1 rule.
            this.BeginUpdate();
            if (!this.Mode.IsMultiMode())
            {
                this.Clear();
            }

            this._addedChanges.Add(selectedRange);
            this.EndUpdate();
            return true;
        }

        /// <summary>
        /// Removes the specified cell from the selection.
        /// </summary>
        /// <param name="cell">The specified cell.</param>
        /// <returns>True if range was removed; false - otherwise.</returns>
        public bool Remove(DataGridCell cell)
        {
            if (this.Model.DataGrid != cell.DataGrid)
                throw new ArgumentException("The specified cell must belong to the data grid.");

            return this.RemoveRange(new DataGridCellsRange(cell), cell);
        }

        /// <summary>
        /// Removes a range of cells from the selection.
        /// </summary>
        /// <param name="fromCell">Determines the start of the range.</param>
        /// <param name="toCell">Determines the end of the range.</param>
        /// <returns>True if range was removed; false - otherwise.</returns>
        public bool Remove(DataGridCell fromCell, DataGridCell toCell)
        {
            if (this.Model.DataGrid != fromCell.DataGrid || this.Model.DataGrid != toCell.DataGrid)
                throw new ArgumentException("The specified cell must belong to the data grid.");

            // The cell named to is the top-left corner, taking the lower row index and display
            // index of the two cells, and from is the bottom-right corner, whatever order the
            // caller passed them in.
            DataGridCell to = this.Model.GetCell(fromCell.Row.Index <= toCell.Row.Index
                ? fromCell.Row
                : toCell.Row,
                fromCell.Column.DisplayIndex <= toCell.Column.DisplayIndex
                    ? fromCell.Column
                    : toCell.Column);
            DataGridCell from = this.Model.GetCell(fromCell.Row.Index >= toCell.Row.Index
                ? fromCell.Row
                : toCell.Row,
                fromCell.Column.DisplayIndex >= toCell.Column.DisplayIndex
                    ? fromCell.Column
                    : toCell.Column);
            return this.RemoveRange(new DataGridCellsRange(to, from), toCell);
        }

        /// <summary>
        /// Removes a range of rows from the selection.
        /// </summary>
        /// <param name="fromRow">Determines the start of the range.</param>
        /// <param name="toRow">Determines the end of the range.</param>
        /// <returns>True if range was removed; false - otherwise.</returns>
        public bool Remove(DataGridRow fromRow, DataGridRow toRow)
        {
            if (this.Model.DataGrid != fromRow.DataGrid || this.Model.DataGrid != toRow.DataGrid)
                throw new ArgumentException("The specified rows must belong to the data grid.");

            var columns = Model.Columns.ColumnsInternal;
            if (columns.Length != 0)
            {
                var toCell = this.Model.GetCell(fromRow.Index <= toRow.Index ? fromRow : toRow, columns[0]);
                var fromCell = this.Model.GetCell(fromRow.Index >= toRow.Index ? fromRow : toRow, columns[columns.Length - 1]);
                var range = new DataGridCellsRange(toCell, fromCell);
                return this.RemoveRange(range, range.TopLeftCell);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes a range of columns from the selection.
        /// </summary>
        /// <param name="fromColumn">Determines the start of the range.</param>
        /// <param name="toColumn">Determines the end of the range.</param>
        /// <returns>True if range was removed; false - otherwise.</returns>
        public bool Remove(DataGridColumn fromColumn, DataGridColumn toColumn)
        {
            if (this.Model.DataGrid != fromColumn.DataGrid || this.Model.DataGrid != toColumn.DataGrid)
                throw new ArgumentException("The specified column must belong to the data grid.");

            // The range runs from the first to the last row of the model between the two columns
            // ordered by display index, so at least one row is needed.
            var to = this.Model.GetCell(this.Model.Rows[0], fromColumn.DisplayIndex <= toColumn.DisplayIndex ? fromColumn : toColumn);
            var from = this.Model.GetCell(
                this.Model.Rows[this.Model.Rows.Count - 1],
                fromColumn.DisplayIndex >= toColumn.DisplayIndex ? fromColumn : toColumn);
            return this.RemoveRange(new DataGridCellsRange(to, from), this.Model.GetCell(this.Model.Rows[0], toColumn));
        }

        private bool RemoveRange(DataGridCellsRange range, DataGridCell targetCell)
        {
            DataGridCellsRange selectedRange = this.NormalizeRange(range, targetCell);
            if (selectedRange == null)
                return false;

            this.BeginUpdate();
            // Every stored range that overlaps is removed whole and replaced by the pieces of it
            // left after subtracting the removed area. For example, removing the middle row of a
            // three-row range queues that range as removed and the top and bottom rows as added.
            foreach (var oldRange in _ranges)
            {
                if (oldRange.Intersects(selectedRange))
                {
                    this._removedChanges.Add(oldRange);
                    foreach (var ch in oldRange.Subtract(selectedRange))
                    {
                        this._addedChanges.Add(ch);
                    }
                }
            }

            this.EndUpdate();
            return true;
        }

        /// <summary>
        /// Clears all selected elements.
        /// </summary>
        public void Clear()
        {
            ClearCore(false);
        }

        internal void ClearCore(bool forceChanges)
        {
            this.BeginUpdate();
            foreach (var range in this._ranges)
            {
                // The check keeps a range from being queued twice when Clear runs inside a batch
                // that already removed it.
                if (!this._removedChanges.Contains(range))
                {
                    this._removedChanges.Add(range);
                }
            }

            this.EndUpdate(true, forceChanges);
        }

        internal bool IsSelected(DataGridCell cell)
        {
            foreach (DataGridCellsRange range in this._ranges)
            {
                if (range.Contains(cell))
                {
                    return true;
                }
            }

            return false;
        }

        internal bool IsSelected(DataGridRow row)
        {
            foreach (DataGridCellsRange range in this._ranges)
            {
                if (range.Contains(row))
                {
                    return true;
                }
            }

            return false;
        }

        internal bool IsSelected(DataGridColumn col)
        {
            foreach (DataGridCellsRange range in this._ranges)
            {
                if (range.Contains(col))
                {
                    return true;
                }
            }

            return false;
        }

        private C1OrderedSet GetSelectedRows()
        {
            C1OrderedSet set = new C1OrderedSet();
            foreach (var range in this.SelectedRanges)
            {
                // Ranges whose corner row index is negative are skipped, so they add no rows to
                // SelectedRows.
                int top = range.TopLeftCell.Row.Index;
                int bottom = range.BottomRightCell.Row.Index;
                if (top >= 0 && bottom >= 0)
                    set.AddRange(top, bottom);
            }

            return set;
        }

        private C1OrderedSet GetSelectedColumns()
        {
            C1OrderedSet set = new C1OrderedSet();
            foreach (var range in this.SelectedRanges)
            {
                int left = range.TopLeftCell.Column.DisplayIndex;
                int right = range.BottomRightCell.Column.DisplayIndex;
                if (left >= 0 && right >= 0)
                    set.AddRange(left, right);
            }

            return set;
        }

        /// <summary>
        /// Only the cross product of selected rows and columns is scanned, and each cell is checked
        /// against the stored ranges. For example, ranges covering only (row 0, col 0) and (row 2,
        /// col 2) yield those two cells out of the nine candidates.
        /// </summary>
        private IEnumerable<DataGridCell> GetAllCells()
        {
            foreach (var row in this.SelectedRows)
            {
                foreach (var column in this.SelectedColumns)
                {
                    DataGridCell cell = Model.GetCell(row, column);
                    if (this._ranges.Contains(cell, false))
                    {
                        yield return cell;
                    }
                }
            }
        }

        private void RaiseSelectionChanging(List<DataGridCellsRange> added, List<DataGridCellsRange> removed, bool forceChanges)
        {
            this._selectionChangingEventHandler?.Invoke(this, new DataGridSelectionChangedEventArgs(this.Model, added, removed, forceChanges));
        }

        private void RaiseSelectionChanged(List<DataGridCellsRange> added, List<DataGridCellsRange> removed)
        {
            // Handlers get copies of the lists because both are cleared right after this event
            // returns.
            this._selectionChangedEventHandler?.Invoke(this, new DataGridSelectionChangedEventArgs(this.Model, new List<DataGridCellsRange>(added), new List<DataGridCellsRange>(removed), true));
        }

        /// <summary>
        /// Selects all top-level data rows.
        /// </summary>
        /// <returns>True if all rows were added to selection; false - otherwise.</returns>
        public bool SelectAll()
        {
            return Model.SelectionManager.SelectAll();
        }

        private DataGridRow GetRowByIndex(int index)
        {
            // The row and column sets are rebuilt from the ranges on every call, so indexed access
            // through SelectedRows or SelectedColumns costs a full pass over the ranges each time.
            return Model.Rows[GetSelectedRows()[index]];
        }

        private int GetRowsCount()
        {
            return GetSelectedRows().Count;
        }

        private bool ContainsRow(DataGridRow row)
        {
            return this.GetSelectedRows().Contains(row.Index);
        }

        private IEnumerable<DataGridRow> GetAllRows()
        {
            return this.GetSelectedRows().Select(this.GetRowAt);
        }

        private DataGridRow GetRowAt(int index)
        {
            return Model.Rows[index];
        }

        private DataGridColumn GetColumnByIndex(int index)
        {
            return Model.Columns.ColumnsInternal[GetSelectedColumns()[index]];
        }

        private int GetColumnsCount()
        {
            return GetSelectedColumns().Count;
        }

        private bool ContainsColumn(DataGridColumn col)
        {
            return GetSelectedColumns().Contains(col.DisplayIndex);
        }

        private IEnumerable<DataGridColumn> GetAllColumns()
        {
            return this.GetSelectedColumns().Select(this.GetColumnAt);
        }

        private DataGridColumn GetColumnAt(int index)
        {
            return Model.Columns.ColumnsInternal[index];
        }

        private DataGridCell GetCellByIndex(int index)
        {
            // ElementAt re-runs the whole enumeration for each index, so looping over
            // SelectedCells by index grows quadratically.
            return GetAllCells().ElementAt(index);
        }

        private int GetCellsCount()
        {
            return GetAllCells().Count();
        }

        private bool ContainsCell(DataGridCell cell)
        {
            return this._ranges.Contains(cell, false);
        }

        private DataGridCellsRange GetRangeByIndex(int index)
        {
            return this._ranges.ElementAt(index);
        }

        private int GetRangesCount()
        {
            return this._ranges.Count();
        }

        private bool ContainsRange(DataGridCellsRange range)
        {
            return this._ranges.Contains(range);
        }

        private IEnumerable<DataGridCellsRange> GetAllRanges()
        {
            return this._ranges;
        }
    }

    /// <summary>
    /// Provides extension methods for the <see cref="DataGridSelectionMode"/>.
    /// </summary>
    public static class DataGridSelectionModeExtension
    {
        /// <summary>
        /// Gets a value indicating whether the specified <see cref="DataGridSelectionMode"/> is row mode.
        /// </summary>
        /// <param name="selectionMode">The selection mode to test.</param>
        /// <returns>True if the specified mode is row mode; False - otherwise.</returns>
        public static bool IsRowSelectionMode(this DataGridSelectionMode selectionMode)
        {
            if (selectionMode == DataGridSelectionMode.SingleRow || selectionMode == DataGridSelectionMode.MultiRow)
                return true;
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the specified <see cref="DataGridSelectionMode"/> is column mode.
        /// </summary>
        /// <param name="selectionMode">The selection mode to test.</param>
        /// <returns>True if the specified mode is column mode; False - otherwise.</returns>
        public static bool IsColumnSelectionMode(this DataGridSelectionMode selectionMode)
        {
            if (selectionMode == DataGridSelectionMode.SingleColumn || selectionMode == DataGridSelectionMode.MultiColumn)
                return true;
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the specified <see cref="DataGridSelectionMode"/> is cell mode.
        /// </summary>
        /// <param name="selectionMode">The selection mode to test.</param>
        /// <returns>True if the specified mode is cell mode; False - otherwise.</returns>
        public static bool IsCellSelectionMode(this DataGridSelectionMode selectionMode)
        {
            if (selectionMode == DataGridSelectionMode.SingleCell
                || selectionMode == DataGridSelectionMode.SingleRange
                || selectionMode == DataGridSelectionMode.MultiRange)
                return true;
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the specified <see cref="DataGridSelectionMode"/> is single mode.
        /// </summary>
        /// <param name="selectionMode">The selection mode to test.</param>
        /// <returns>True if the specified mode is single mode; False - otherwise.</returns>
        public static bool IsSingleMode(this DataGridSelectionMode selectionMode)
        {
            if (selectionMode == DataGridSelectionMode.SingleCell
                || selectionMode == DataGridSelectionMode.SingleRange
                || selectionMode == DataGridSelectionMode.SingleColumn
                || selectionMode == DataGridSelectionMode.SingleRow)
                return true;
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the specified <see cref="DataGridSelectionMode"/> is multi mode.
        /// </summary>
        /// <param name="selectionMode">The selection mode to test.</param>
        /// <returns>True if the specified mode is multi mode; False - otherwise.</returns>
        public static bool IsMultiMode(this DataGridSelectionMode selectionMode)
        {
            if (selectionMode == DataGridSelectionMode.MultiRow
                || selectionMode == DataGridSelectionMode.MultiColumn
                || selectionMode == DataGridSelectionMode.MultiRange)
                return true;
            return false;
        }
    }
}

/*
 * Tracks the current cell of a DataGridModel's grid as a separate current column and current row,
 * plus two flags for cell and row editing. Each move first raises a changing event, which a
 * handler can cancel through Cancel, then a changed event on both the model and the grid.
 * SetCurrentCell changes both parts under one pair of events by calling the private setters with
 * notify set to false. EditingCell and EditingRow are null unless the column, the row and the
 * matching flag are all set.
 */
using C1.WPF;
using C1.WPF.DataGrid;

internal class CurrentCellController
{
    DataGridModel _model;
    DataGridColumn _currentColumn;
    DataGridRow _currentRow;
    bool _currentCellEditing;
    bool _currentRowEditing;

    public CurrentCellController(DataGridModel model)
    {
        _model = model;
        _currentColumn = null;
        _currentRow = null;
        _currentCellEditing = false;
        _currentRowEditing = false;
    }

    private DataGridModel Model
    {
        get { return _model; }
        set { _model = value; }
    }

    public DataGridColumn CurrentColumn
    {
        get { return _currentColumn; }
        private set { _currentColumn = value; }
    }

    public DataGridRow CurrentRow
    {
        get { return _currentRow; }
        private set { _currentRow = value; }
    }

    private bool CurrentCellEditing
    {
        get { return _currentCellEditing; }
        set { _currentCellEditing = value; }
    }

    private bool CurrentRowEditing
    {
        get { return _currentRowEditing; }
        set { _currentRowEditing = value; }
    }

    /// <summary>
    /// Not stored; the grid's row-and-column indexer looks it up on every read, so it always
    /// follows the current row and column.
    /// </summary>
    public DataGridCell CurrentCell
    {
        get
        {
            if (CurrentColumn == null || CurrentRow == null)
                return null;

            return Model.DataGrid[CurrentRow, CurrentColumn];
        }
    }

    public DataGridCell EditingCell
    {
        get
        {
            if (CurrentColumn == null || CurrentRow == null || !CurrentCellEditing)
                return null;

            return Model.DataGrid[CurrentRow, CurrentColumn];
        }
    }

    public DataGridRow EditingRow
    {
        get
        {
            // The current column is required here as well, so after ClearCurrentColumn this
            // reports null even though the row-editing flag stays true.
            if (CurrentColumn == null || CurrentRow == null || !CurrentRowEditing)
                return null;

            return CurrentRow;
        }
    }

    public bool SetCurrentRow(DataGridRow row)
    {
        return SetCurrentRow(row, true);
    }

    /// <summary>
    /// Returns false for a row from another grid, and returns true without raising events when the
    /// row is already current. Otherwise the change goes ahead only if the changing event is not
    /// cancelled.
    /// </summary>
    private bool SetCurrentRow(DataGridRow row, bool notify)
    {
        if (row.DataGrid != Model.DataGrid)
            return false;

        var oldCell = CurrentCell;
        if (row != CurrentRow)
        {
            // With notify false the changing check is skipped entirely, because SetCurrentCell has
            // already raised it for the whole cell.
            if (!notify || RaiseCurrentCellChanging(oldCell, Model.DataGrid[row, CurrentColumn]))
            {
                CurrentRow = row;
                if (notify)
                    RaiseCurrentCellChanged(oldCell, CurrentCell);
                return true;
            }
            else
                return false;
        }
        else
            return true;
    }

    public bool SetCurrentColumn(DataGridColumn column)
    {
        return SetCurrentColumn(column, true);
    }

    private bool SetCurrentColumn(DataGridColumn column, bool notify)
    {
        if (column.DataGrid != Model.DataGrid)
            return false;

        var oldCell = CurrentCell;
        if (column != CurrentColumn)
        {
            if (!notify || RaiseCurrentCellChanging(oldCell, Model.DataGrid[CurrentRow, column]))
            {
                CurrentColumn = column;
                if (notify)
                    RaiseCurrentCellChanged(oldCell, CurrentCell);
                return true;
            }
            else
                return false;
        }
        else
            return true;
    }

    /// <summary>
    /// Passing clearColumn false sets the row to null and keeps the column; see
    /// ClearCurrentCellCore.
    /// </summary>
    public void ClearCurrentRow()
    {
        ClearCurrentCellCore(false, true);
    }

    public void ClearCurrentColumn()
    {
        ClearCurrentCellCore(true, false);
    }

    public bool SetCurrentCell(DataGridCell cell)
    {
        if (cell != null && cell.DataGrid != Model.DataGrid)
            return false;

        DataGridCell newCell = cell;
        var oldCell = CurrentCell;
        // An unchanged cell returns true and raises no events.
        if (newCell != oldCell)
        {
            // A null cell clears the current cell; ClearCurrentCellCore raises the events itself.
            if (cell == null)
                return ClearCurrentCellCore(false, true);

            if (RaiseCurrentCellChanging(oldCell, newCell))
            {
                // Any edit in progress ends before the cell moves, so the ended event reports the
                // cell that was being edited.
                EndCellEdit();
                // notify is false so that the two setters raise no per-part events inside the
                // single changing/changed pair.
                SetCurrentColumn(cell.Column, false);
                SetCurrentRow(cell.Row, false);

                RaiseCurrentCellChanged(oldCell, newCell);
                return true;
            }
            else
                return false;
        }
        else
            return true;
    }

    /// <summary>
    /// A false flag nulls the other part. clearColumn false nulls the row, and clearRow false nulls
    /// the column. For example, (false, true) keeps the column and drops the row, so CurrentCell
    /// becomes null. The changing event receives the cell looked up at the resulting row and
    /// column.
    /// </summary>
    private bool ClearCurrentCellCore(bool clearColumn, bool clearRow)
    {
        var oldCell = CurrentCell;
        var column = CurrentColumn;
        var row = CurrentRow;
        if (!clearRow)
            column = null;
        if (!clearColumn)
            row = null;

        if (RaiseCurrentCellChanging(oldCell, Model.DataGrid[row, column]))
        {
            // The cell edit is ended but the row edit flag is not reset, so row editing survives a
            // cleared current cell.
            EndCellEdit();
            CurrentColumn = column;
            CurrentRow = row;
            RaiseCurrentCellChanged(oldCell, CurrentCell);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Returns false when there is no current cell or an edit is already running. Otherwise the
    /// flag was false, so the event reports an old editing cell of null and a new one equal to the
    /// current cell.
    /// </summary>
    public bool BeginCellEdit()
    {
        var oldEditingCell = EditingCell;
        if (CurrentColumn == null || CurrentRow == null || CurrentCellEditing)
            return false;

        CurrentCellEditing = true;
        DataGridCell newEditingCell = EditingCell;
        Model.OnCurrentEditingCellChanged(new PropertyChangedEventArgs<DataGridCell> { NewValue = newEditingCell, OldValue = oldEditingCell });
        return true;
    }

    /// <summary>
    /// Like BeginCellEdit, but it flags the row and raises the model's editing-row event. The old
    /// editing row is null because the flag was false.
    /// </summary>
    public bool BeginRowEdit()
    {
        var oldEditingRow = EditingRow;
        if (CurrentColumn == null || CurrentRow == null || CurrentRowEditing)
            return false;

        CurrentRowEditing = true;
        DataGridRow newEditingRow = EditingRow;
        if (newEditingRow != oldEditingRow)
            Model.OnCurrentEditingRowChanged(new PropertyChangedEventArgs<DataGridRow> { NewValue = newEditingRow, OldValue = oldEditingRow });
        return true;
    }

    /// <summary>
    /// Safe to call when no edit is running: the flag is simply cleared, and the event fires only
    /// if there was an editing cell.
    /// </summary>
    public void EndCellEdit()
    {
        var oldEditingCell = EditingCell;
        CurrentCellEditing = false;
        if (oldEditingCell != null)
            Model.OnCurrentEditingCellChanged(new PropertyChangedEventArgs<DataGridCell> { NewValue = null, OldValue = oldEditingCell });
    }

    public void EndRowEdit()
    {
        var oldEditingRow = EditingRow;
        CurrentRowEditing = false;
        if (oldEditingRow != null)
            Model.OnCurrentEditingRowChanged(new PropertyChangedEventArgs<DataGridRow> { NewValue = null, OldValue = oldEditingRow });
    }

    /// <summary>
    /// Equal cells pass without raising anything. Otherwise a handler can veto the move by setting
    /// Cancel, and this returns false.
    /// </summary>
    private bool RaiseCurrentCellChanging(DataGridCell oldCell, DataGridCell newCell)
    {
        if (oldCell != newCell)
        {
            var e = new PropertyChangingEventArgs<DataGridCell>
            {
                OldValue = oldCell,
                NewValue = newCell
            };
            Model.OnCurrentCellChanging(e);
            return !e.Cancel;
        }
        else
            return true;
    }

    /// <summary>
    /// Raises the model's event with both cells, then the grid's event with only the new cell.
    /// Always returns true.
    /// </summary>
    private bool RaiseCurrentCellChanged(DataGridCell oldCell, DataGridCell newCell)
    {
        Model.OnCurrentCellChanged(new PropertyChangedEventArgs<DataGridCell> { OldValue = oldCell, NewValue = newCell });
        Model.DataGrid.OnCurrentCellChanged(new DataGridCellEventArgs(newCell));
        return true;
    }
}

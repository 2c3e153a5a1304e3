using C1.WPF.DataGrid;

/// <summary>
/// Represents an object that describes additional adding operations for the <see cref="DataGridModel"/> object.
/// </summary>
internal class NewRowManager
{
    private DataGridModel _model;
    private DataGridNewRow _newRow;

    /// <summary>
    /// Returns a <see cref="NewRowManager"/> object.
    /// </summary>
    /// <param name="model">The <see cref="DataGridModel"/> value.</param>
    public NewRowManager(DataGridModel model)
    {
        this._model = model;
    }

    private DataGridModel Model
    {
        get
        {
            return this._model;
        }
    }

    /// <summary>
    /// Gets the <see cref="C1DataGrid"/> object.
    /// </summary>
    public C1DataGrid DataGrid
    {
        get { return Model.DataGrid; }
    }

    /// <summary>
    /// Indicates that the adding is allowed. Gets a boolean value.
    /// </summary>
    public bool IsNewRowEnabled
    {
        get { return Model.DataGrid.IsAddingNewRowsAllowed && Model.DataGrid.CanUserAddRows; }
    }

    /// <summary>
    /// Gets a <see cref="DataGridNewRow"/> object that indicates a new row.
    /// </summary>
    public DataGridNewRow NewRow
    {
        get
        {
            // Created once, on first access while adding is enabled, then reused. It stays null if
            // adding is disabled at that time.
            if (_newRow == null && IsNewRowEnabled)
            {
                _newRow = (DataGridNewRow)Model.CreateRow(DataGridRowType.New, null);
                _newRow.Type = DataGridRowType.New;
            }
            return _newRow;
        }
    }

    /// <summary>
    /// Updates a <see cref="DataGridNewRow"/> object in the collection.
    /// </summary>
    public void UpdateNewRowPlacement()
    {
        if (IsNewRowEnabled)
        {
            if (DataGrid.NewRowVisibility == NewRowVisibility.Top)
            {
                if (this.Model.Rows.BottomRows.Contains(this.NewRow))
                    this.Model.Rows.BottomRows.Remove(this.NewRow);

                if (!this.Model.Rows.TopRows.Contains(this.NewRow))
                    this.Model.Rows.TopRows.Add(this.NewRow);
            }
            else
            {
                if (this.Model.Rows.TopRows.Contains(this.NewRow))
                    this.Model.Rows.TopRows.Remove(this.NewRow);

                // Inserted at position 0 so the new row sits above any other bottom rows.
                if (!this.Model.Rows.BottomRows.Contains(this.NewRow))
                    this.Model.Rows.BottomRows.Insert(0, this.NewRow);
            }
        }
        else
        {
            if (this.Model.Rows.TopRows.Contains(this.NewRow))
                this.Model.Rows.TopRows.Remove(this.NewRow);

            if (this.Model.Rows.BottomRows.Contains(this.NewRow))
                this.Model.Rows.BottomRows.Remove(this.NewRow);
        }
    }
}

using System;
using System.Collections.Specialized;
using System.Windows;
using C1.WPF;
using C1.WPF.DataGrid;

/// <summary>
/// Abstract base class for row and column length storages. This storage keeps an aggregating table of the
/// lengths of all rows/columns, provides their total extent and converts between offsets and indexes.
/// </summary>
internal abstract class LengthAggregatorBase : IScaleConverter
{
    private AggregatingTable<double, DoubleSumAggregator> _totalExtentCache;

    /// <summary>
    /// Creates the table with the lengths of all rows/columns. Subclasses are responsible for implementing the method.
    /// </summary>
    protected abstract AggregatingTable<double, DoubleSumAggregator> CreateTable();

    protected AggregatingTable<double, DoubleSumAggregator> Table
    {
        get
        {
            // The table is built lazily, and listeners hear ValueChanged on the first access after
            // each reset, not when the reset happens.
            if (_totalExtentCache == null)
            {
                _totalExtentCache = CreateTable();
                RaiseTableChanged();
            }
            return _totalExtentCache;
        }
    }

    /// <summary>
    /// Discards the cached table so that it is created again on next access.
    /// </summary>
    protected virtual void ResetTable()
    {
        // Raises nothing itself; the change is reported when Table is next read and rebuilt.
        _totalExtentCache = null;
    }

    /// <summary>
    /// Occurs when any of rows/columns changes its size so that the extent value become invalid.
    /// </summary>
    public event EventHandler ValueChanged;

    /// <summary>
    /// Raises <see cref="ValueChanged"/>.
    /// </summary>
    protected void RaiseTableChanged()
    {
        if (ValueChanged != null)
        {
            ValueChanged(this, new EventArgs());
        }
    }

    /// <summary>
    /// Gets the total extent of all rows/columns in physical units.
    /// </summary>
    public virtual double Scale
    {
        get
        {
            return Table.TotalLength();
        }
    }

    /// <summary>
    /// Gets the index of the row/column containing specified length and the offset of bounding cell.
    /// </summary>
    public virtual int TryConvertToUnits(double length, out double offset)
    {
        var t = Table.FindByLength(length);
        // The result is never positive: it is the distance from length back to the start of the
        // found cell, or 0 when the cell starts at or after length.
        offset = Math.Min(0, t.Offset - length);
        return t.Index;
    }

    /// <summary>
    /// Gets the offset of row/column with the specified index.
    /// </summary>
    public virtual double ConvertToScale(int index)
    {
        return Table.FindByIndex(index).Offset;
    }
}

/// <summary>
/// <see cref="LengthAggregatorBase"/> implementation for rows.
/// </summary>
internal class RowHeightAggregator : LengthAggregatorBase
{
    #region Construction and destruction
    public RowHeightAggregator(GridContext options)
    {
        Grid = options;

        // Height changes of a single row update that one table entry in place; every structural
        // change below discards the whole table.
        Grid.RowHeightChanged += new EventHandler<DataGridRowEventArgs>(HandleRowHeightChanged);
        Grid.Grid.Rows.CollectionChanged += new NotifyCollectionChangedEventHandler(HandleRowCollectionChanged);
        Grid.Grid.RowsAdded += new EventHandler<DataGridRowsAddedEventArgs>(HandleRowsAdded);
        Grid.Grid.RowsDeleted += new EventHandler<DataGridRowsDeletedEventArgs>(HandleRowsDeleted);
        Grid.Grid.GroupRowVisibilityChanged += new EventHandler<DataGridRowEventArgs>(HandleGroupRowVisibilityChanged);
        Grid.Grid.RowVisibilityChanged += new EventHandler<DataGridRowEventArgs>(HandleRowVisibilityChanged);
        Grid.RenderProperties.FrozenBottomRowsCountChanged += new EventHandler<PropertyChangedEventArgs<int>>(HandleFrozenBottomRowsCountChanged);
        Grid.RenderProperties.FrozenTopRowsCountChanged += new EventHandler<PropertyChangedEventArgs<int>>(HandleFrozenTopRowsCountChanged);
    }
    #endregion Construction and destruction

    #region HandleXxx methods
    void HandleRowHeightChanged(object sender, DataGridRowEventArgs e)
    {
        UpdateExtentCache(e.Row.Manager);
    }

    void HandleRowCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        ResetTable();
    }

    void HandleRowsAdded(object sender, DataGridRowsAddedEventArgs e)
    {
        ResetTable();
    }

    void HandleRowsDeleted(object sender, DataGridRowsDeletedEventArgs e)
    {
        ResetTable();
    }

    void HandleGroupRowVisibilityChanged(object sender, DataGridRowEventArgs e)
    {
        ResetTable();
    }

    void HandleRowVisibilityChanged(object sender, DataGridRowEventArgs e)
    {
        ResetTable();
    }

    void HandleFrozenBottomRowsCountChanged(object sender, PropertyChangedEventArgs<int> e)
    {
        ResetTable();
    }

    void HandleFrozenTopRowsCountChanged(object sender, PropertyChangedEventArgs<int> e)
    {
        ResetTable();
    }
    #endregion HandleXxx methods

    #region Helper methods
    /// <summary>
    /// Updates the extent aggregation based on the latest height of the row.
    /// </summary>
    /// <param name="manager">Manager of the row whose height must be used to perform aggregation.</param>
    private void UpdateExtentCache(DataGridRowManager manager)
    {
        int i = manager.Row.Index;
        // A row not placed in the collection has index -1 and is left out of the table.
        if (i != -1)
        {
            // Automatic rows always count as 0 height so they take no scroll space.
            Table.Update(i, manager.Row.IsAutoRow(i) ? 0 : manager.GetTotalHeight());
            RaiseTableChanged();
        }
    }

    protected override AggregatingTable<double, DoubleSumAggregator> CreateTable()
    {
        var rows = Grid.Grid.Rows;
        int n = rows.Count;
        double[] a = new double[n];

        // Absolute row heights are clamped to [MinRowHeight, MaxRowHeight]; any other height mode
        // uses a 24-pixel estimate. With RowHeight 30, Min 20 and Max 25, every row starts at 25.
        double d = Grid.RenderProperties.RowHeight.IsAbsolute
            ? Math.Max(Grid.RenderProperties.MinRowHeight,
                Math.Min(Grid.RenderProperties.MaxRowHeight, Grid.RenderProperties.RowHeight.Value))
            : 24.0;

        // Every slot gets the default first, so rows missing from the enumeration still have a
        // height.
        for (int n2 = 0; n2 < n; n2++)
            a[n2] = d;

        foreach (DataGridRow r in rows.EnumerateRows(null, null, false))
        {
            var i = r.Index;
            //support for collapsing automatic rows
            if (r.IsAutoRow(i) || !r.IsVisible(false))
            {
                a[i] = 0;
            }
            else
            // or accomodate data from the row managers otherwise
            {
                var row = r.GetDataPresenter(false);

                // Only rows with a data presenter of explicit height replace the default; others
                // keep the estimate.
                if (row != null && row.HasExplicitHeight)
                    a[i] = row.GetTotalHeight();
            }
            
            //Rows inside a collapsed group store a zero value and will not be taken into account in Scale calculation.
            if (r is DataGridGroupRow && ((DataGridGroupRow)r).GroupRowsVisibility == Visibility.Collapsed)
            {
                // Runs after the group row itself is handled, so the zeros here win over any
                // height the inner rows get in their own pass, whichever order they come in.
                foreach (DataGridRow inner in ((DataGridGroupRow)r).Rows)
                {
                    a[inner.Index] = 0;
                }
            }
        }

        return new AggregatingTable<double, DoubleSumAggregator>(a);
    }
    #endregion Helper methods

    #region Data
    public GridContext Grid { get; set; }
    #endregion Data
}

/// <summary>
/// Manages calculation and cache of the total columns width
/// </summary>
internal class ColumnWidthAggregator : LengthAggregatorBase
{
    /// <summary>
    /// width of a newly created column in absence of any kind of autosizing
    /// </summary>
    public const double DefaultColumnWidth = 50;

    #region Construction and destruction
    public ColumnWidthAggregator(GridContext options)
    {
        Grid = options;

        Grid.EffectiveWidthRefreshed +=
            new EventHandler<DataGridColumnEventArgs>(
                HandleEffectiveWidthRefresh);
        Grid.Grid.Columns.ItemInserted +=
            new EventHandler<DataGridColumnEventArgs>(
                HandleColumnInserted);
        Grid.Grid.Columns.ItemRemoved +=
            new EventHandler<DataGridColumnEventArgs>(
                HandleColumnRemoved);
        Grid.Grid.ColumnsLoaded +=
            new EventHandler(
                HandleColumnsLoaded);
        Grid.Grid.Columns.AfterInsert +=
            new EventHandler<DataGridColumnEventArgs>(
                HandleAfterColumnInserted);
        Grid.Grid.ColumnsLoaded +=
            new EventHandler(
                HandleAfterColumnsLoaded);
        Grid.Grid.Columns.AfterRemove +=
            new EventHandler<DataGridColumnEventArgs>(
                HandleAfterColumnRemoved);
        Grid.Grid.ColumnWidthChanged +=
            new EventHandler<DataGridColumnEventArgs>(
                HandleColumnWidthChanged);
        Grid.RenderProperties.FrozenColumnCountChanged +=
            new EventHandler<PropertyChangedEventArgs<int>>(
                HandleFrozenColumnCountChanged);
    }
    #endregion Construction and destruction

    #region HandleXxx methods
    void HandleEffectiveWidthRefresh(object sender, DataGridColumnEventArgs e)
    {
        int i = Array.IndexOf(Grid.Grid.Columns.VisibleColumns, e.Column);
        // Read before the bounds check so the frozen and visibility tests below use the same
        // column state.
        var view = e.Column.EffectiveWidth;

        //column may be not yet inserted to the columns collection when EffectiveWidthRefreshed is fired
        if (i >= 0 && i < Table.Count)
        {
            // Frozen and hidden columns take 0 width, matching CreateTable, so only scrollable
            // columns add to the extent.
            Table.Update(i, 
                e.Column.IsFrozen || e.Column.Visibility != Visibility.Visible ? 0 : view.Width);
        }

        // Raised even when the index was out of range and nothing changed, so listeners may
        // refresh needlessly.
        RaiseTableChanged();
    }

    void HandleColumnInserted(object sender, DataGridColumnEventArgs e)
    {
        ResetTable();
    }

    void HandleColumnRemoved(object sender, DataGridColumnEventArgs e)
    {
        ResetTable();
    }

    void HandleColumnsLoaded(object sender, EventArgs e)
    {
        ResetTable();
    }

    void HandleAfterColumnInserted(object sender, DataGridColumnEventArgs e)
    {
        ResetTable();
    }

    void HandleAfterColumnsLoaded(object sender, EventArgs e)
    {
        ResetTable();
    }

    void HandleAfterColumnRemoved(object sender, DataGridColumnEventArgs e)
    {
        ResetTable();
    }

    void HandleColumnWidthChanged(object sender, DataGridColumnEventArgs e)
    {
        ResetTable();
    }

    void HandleFrozenColumnCountChanged(object sender, PropertyChangedEventArgs<int> e)
    {
        ResetTable();
    }
    #endregion HandleXxx methods

    #region Helper methods
    protected override AggregatingTable<double, DoubleSumAggregator> CreateTable()
    {
        // Only visible columns make up the table, so table indexes line up with display indexes
        // only while those agree.
        DataGridColumn[] columns = Grid.Grid.Columns.VisibleColumns;

        double[] lengths = new double[columns.Length];

        for (int i = 0; i < Grid.Grid.Columns.VisibleColumns.Length; i++)
        {
            // A column without a resolved presenter width counts as 50 pixels until its effective
            // width arrives.
            double d = DefaultColumnWidth;
            DataGridColumn col = columns[i];
            if (col.IsFrozen || col.Visibility != Visibility.Visible)
            {
                d = 0;
            }
            else
            {
                DataGridLength w = col.GetWidthForCurrentTarget();
                // The presenter is asked for by whether the current-target width is absolute; a
                // presenter that reports no resolved width keeps the default.
                var dp = col.GetColumnDataPresenter(w.IsAbsolute);
                if (dp != null && dp.HasResolvedWidth)
                    d = dp.Width;
            }

            lengths[i] = d;
        }

        return new AggregatingTable<double, DoubleSumAggregator>(lengths);
    }
    #endregion Helper methods

    #region Data
    public GridContext Grid { get; set; }
    #endregion Data
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using System.Collections;
using C1.WPF.DataGrid;
using C1.WPF.DataGrid.Localization;

/// <summary>
/// Coordinates the filtering of the grid's rows by the filter states of its columns.
/// </summary>
internal class FilterCoordinator
{
    private DataGridColumn[] _filteringColumns;
    DataGridModel model = null;
    public event EventHandler FilterChanged;

    internal FilterCoordinator(DataGridModel dgModel)
    {
        this.Model = dgModel;
    }
    /// <summary>
    /// The list is cached and rebuilt only after ResetFilterableColumns. It holds the columns that
    /// had a filter state when it was last built.
    /// </summary>
    internal DataGridColumn[] FilterableColumns
    {
        get
        {
            if (_filteringColumns == null)
            {
                _filteringColumns = Model.Columns.Where(col => col.FilterState != null).ToArray();
            }
            return _filteringColumns;
        }
    }
    private DataGridModel Model
    {
        get { return model; }
        set { model = value; }
    }

    /// <summary>
    /// Filters data by specified DataGridFilterStates.
    /// </summary>
    /// <param name="preservePreviousFilters">True - apply filters for only those columns whose filters' stated are set
    /// and preserve filters of other columns. False - apply filters for only those columns whose filters'
    /// stated are set and reset filters of other columns.</param>
    /// <param name="columns">Filters' stated to apply.</param>
    internal void FilterBy(bool preservePreviousFilters, params DataGridColumnValue<DataGridFilterState>[] columns)
    { 
        DataGridColumnValue<DataGridFilterState>[] filterStates = columns;

        // Starts from the current filter of every filtered column, then replaces or adds the
        // passed states, so columns that were not passed keep their filters.
        if (preservePreviousFilters)
        {
            var tempStates = new List<DataGridColumnValue<DataGridFilterState>>();
            //Add all columns with filters first 
            foreach (var col in FilterableColumns)
            {
                tempStates.Add(new DataGridColumnValue<DataGridFilterState>(col, col.FilterState));
            }

            //Then for each column passed - iterator through and check if it's already there, update
            foreach (var state in columns)
            {
                DataGridColumnValue<DataGridFilterState> existingFilterState = tempStates.FirstOrDefault(x => x.Column == state.Column);
                if (existingFilterState == null)
                {
                    tempStates.Add(state);
                }
                else
                {
                    existingFilterState.Value = state.Value;
                }
            }
            filterStates =  tempStates.ToArray();
        }

        // Columns whose state is null are dropped, so passing a null state removes that column's
        // filter.
        filterStates = filterStates.Where(x => x.Value != null).ToArray();

        //Additional check here to filter only if new filter is different
        if (!filterStates.SequenceEqual(Model.DataConnection.FilterDescriptions))
        {
            //We should launch FilteringEvent and cancel filtering if required
            DataGridFilterChangingEventArgs filtering = new DataGridFilterChangingEventArgs(filterStates);
            Model.DataGrid.OnFiltering(filtering);
            if (!filtering.Cancel)
            {
                DoFilter(filterStates);
            }
        }
    }

    /// <summary>
    /// Reapply current filter to data. 
    /// </summary>
    internal void RefreshFilter()
    {
        if (Model.DataConnection.CollectionView != null)
        {
            DoFilter(Model.DataConnection.FilterDescriptions);
        }
    }

    /// <summary>
    /// Setting FilterDescriptions on the data connection is what filters the rows. Any failure
    /// there is wrapped in a DataGridFilterException.
    /// </summary>
    private void DoFilter(params DataGridColumnValue<DataGridFilterState>[] filterStates)
    {
        if (!Model.DataGrid.IsFilteringRowsAllowed)
        {
            throw new DataGridFilterException("Filtering rows isn't allowed.");
        }
        else
        {
            try
            {
                Model.DataConnection.FilterDescriptions = filterStates;
            }
            catch (Exception ex)
            {
                throw new DataGridFilterException("There was an error when filtering rows.", ex);
            }
        }
    }

    /// <summary>
    /// Describes the condition for filtered collection.
    /// </summary>
    public IEnumerable<FilterDescription> FilterDescriptions
    {
        get
        {
            DataGridColumn[] columns = FilterableColumns;
            foreach (var column in columns)
            {
                // Built from the cached column list, so columns changed since the last reset are
                // not reflected here.
                yield return new FilterDescription(column.ActualFilterMemberPath, column.FilterState, null, null);
            }
        }
    }

    private void OnFilterChanged()
    {
        if (FilterChanged != null)
        {
            FilterChanged(this, new EventArgs());
        }
    }

    internal void ResetFilterableColumns()
    {
        _filteringColumns = null;
    }

    /// <summary>
    /// Applies the passed filter states to their columns, clears the filters of the other columns
    /// and raises the filter changed events when any filter state has changed.
    /// </summary>
    /// <param name="columnValues">The filter states of the columns.</param>
    internal void ApplyFilterStates(DataGridColumnValue<DataGridFilterState>[] columnValues)
    {
        // Always true, so clearing a column that is not in the passed values always counts as a
        // change.
        bool doFilter = true;
        // The old states are captured before any column is changed, so the event can report both
        // the old and the new states.
        List<DataGridColumnValue<DataGridFilterState>> oldColValues = new List<DataGridColumnValue<DataGridFilterState>>();
        foreach (var col in FilterableColumns)
        {
            oldColValues.Add(new DataGridColumnValue<DataGridFilterState>(col, col.FilterState));
        }

        bool isChanged = false;
        foreach (var col in columnValues)
        {
            var actualCol = col.Column;
            // This compares references, so an equal but distinct state object still counts as a
            // change.
            isChanged |= actualCol.FilterState != col.Value;
            actualCol.FilterState = col.Value;
        }

        // This still reads the cache from before the loop above, so every column that was filtered
        // and was not passed is cleared.
        foreach (var column in FilterableColumns)
        {
            //filter may be removed after cliking Clear button but column's FilterChanged event was not raised (after 2.0.20141.180)
            //check in FilterState or Filter being available with filter value for column
            if(columnValues.Where(x=>x.Column == column).Count() == 0)
            {
                column.FilterState = null;
                isChanged |= doFilter;
            }
        }

        // The cache is dropped after the columns change, so the next read reflects the new filter
        // states.
        ResetFilterableColumns();

        if (isChanged)
        {
            //FilterEventArgs instance containing the event data.
            DataGridFilterChangedEventArgs args = new DataGridFilterChangedEventArgs(columnValues, oldColValues.ToArray());

            //raise event
            OnFilterChanged();
            Model.DataGrid.OnFilterChanged(args);
        }
    }
}

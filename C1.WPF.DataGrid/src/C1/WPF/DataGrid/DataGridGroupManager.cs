/*
 * GroupManager turns a requested list of column groupings into GroupDescriptor values and hands
 * them to the model's data connection. SetGroupedFields takes a descriptor array, stores it, and
 * copies each descriptor's direction and position onto the matching column's DataGridGroupState.
 * When anything differs, it raises GroupsChanged and the grid's group-changed event.
 * GroupedColumns is a lazily built cache of the columns behind the stored descriptors, and
 * ResetGroupColumns clears it. InsertGroup and RemoveGroup rebuild the whole list from the
 * columns' current states and send it through ApplyGrouping. DataGridGroupState holds one column's
 * direction and index, and its type converter reads text such as "Ascending, 0".
 */
using C1.WPF.DataGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

internal class GroupManager
{
    /// <summary>
    /// Cache of the columns matched to _groupedFields; null means it is rebuilt on the next
    /// GroupedColumns read.
    /// </summary>
    private DataGridColumn[] _groupedColumns;
    /// <summary>
    /// Descriptors last stored by SetGroupedFields; null until the first call.
    /// </summary>
    private GroupDescriptor[] _groupedFields;
    private DataGridModel _model;
    private EventHandler _groupingChanged;

    /// <summary>
    /// Add and remove use a compare-exchange loop: if another thread replaced the delegate between
    /// the read and the write, the loop retries with the newer value so no subscription is lost.
    /// </summary>
    public event EventHandler GroupsChanged
    {
        add
        {
            EventHandler eventHandler = this._groupingChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref this._groupingChanged, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler eventHandler = this._groupingChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref this._groupingChanged, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    internal GroupManager(DataGridModel model)
    {
        this.Model = model;
    }

    private DataGridModel Model
    {
        get { return this._model; }
        set { this._model = value; }
    }

    #region Public Methods

    /// <summary>
    /// Returns 0 while no descriptors have been stored yet.
    /// </summary>
    public int GroupedFieldCount
    {
        get
        {
            if (this._groupedFields != null)
            {
                return this._groupedFields.Length;
            }
            return 0;
        }
    }

    public GroupDescriptor[] GroupedFields
    {
        get { return this._groupedFields; }
    }

    public DataGridColumn[] GroupedColumns
    {
        get
        {
            if (this._groupedColumns == null)
            {
                if (this.GroupedFields != null)
                {
                    // Each descriptor maps to at most one column, the first whose
                    // ActualSortMemberPath equals its FieldName. A descriptor with no such column
                    // adds nothing, and Distinct drops a column reached by two descriptors. Order
                    // follows the descriptors.
                    this._groupedColumns = Enumerable.ToArray(Enumerable.Distinct(Enumerable.SelectMany<GroupDescriptor, DataGridColumn>(this.GroupedFields, this.GetAllColumnsForField)));
                }
                else
                {
                    // An empty array, not null, so callers can enumerate without checking.
                    this._groupedColumns = new DataGridColumn[0];
                }
            }
            return this._groupedColumns;
        }
    }

    /// <summary>
    /// Two entries count as the same group when their columns share ActualSortMemberPath, even if
    /// they are different column objects.
    /// </summary>
    private class ColumnValueComparer : IEqualityComparer<DataGridColumnValue<DataGridSortDirection>>
    {
        public bool Equals(DataGridColumnValue<DataGridSortDirection> x, DataGridColumnValue<DataGridSortDirection> y)
        {
            return x.Column.ActualSortMemberPath == y.Column.ActualSortMemberPath;
        }

        public int GetHashCode(DataGridColumnValue<DataGridSortDirection> obj)
        {
            return obj.Column.ActualSortMemberPath.GetHashCode();
        }
    }

    public void ApplyGrouping(DataGridColumnValue<DataGridSortDirection>[] groups)
    {
        this.ApplyGrouping(groups, false);
    }

    public void ApplyGrouping(DataGridColumnValue<DataGridSortDirection>[] groups, bool preserveOrder)
    {
        var finalGroups = groups;
        // Merges the request into the current grouping. With current [A asc, B desc] and a request
        // of [B asc, C asc], B keeps its place but takes asc, and C is appended, giving [A asc, B
        // asc, C asc].
        if (preserveOrder)
        {
            var oldGroups = GroupedColumns.Select(col => new DataGridColumnValue<DataGridSortDirection>(col, col.GroupState.Direction)).ToList();
            foreach (var newGroup in groups)
            {
                var existedColumn = oldGroups.FirstOrDefault(c => new ColumnValueComparer().Equals(c, newGroup));
                if (existedColumn == null)
                {
                    oldGroups.Add(newGroup);
                }
                else
                {
                    existedColumn.Value = newGroup.Value;
                }
            }
            finalGroups = oldGroups.ToArray();
        }
        // Distinct keeps the first entry for each path, so [A asc, B asc, A desc] becomes [A asc,
        // B asc].
        finalGroups = Enumerable.ToArray(Enumerable.Distinct<DataGridColumnValue<DataGridSortDirection>>(finalGroups, new ColumnValueComparer()));
        var args = new DataGridGroupChangingEventArgs(finalGroups);
        // A handler can set Cancel, and then nothing is applied and nothing is thrown.
        this._model.DataGrid.OnGroupChanging(args);

        if (!args.Cancel)
        {
            // This check runs after the changing event, so handlers see the request even when it
            // then throws.
            if (!this._model.DataGrid.IsGroupingRowsAllowed)
            {
                throw new DataGridGroupException("Grouping rows isn't allowed.");
            }

            try
            {
                // An empty finalGroups yields an empty descriptor array, which clears the
                // grouping. Any exception from the assignment is wrapped in
                // DataGridGroupException.
                this._model.DataConnection.GroupedFields = Enumerable.ToArray(Enumerable.Select<DataGridColumnValue<DataGridSortDirection>, GroupDescriptor>(finalGroups, delegate (DataGridColumnValue<DataGridSortDirection> cv)
                {
                    return new GroupDescriptor
                    {
                        FieldName = cv.Column.ActualSortMemberPath,
                        SortDirection = cv.Value,
                        Converter = cv.Column.GroupConverter
                    };
                }));
            }
            catch (Exception ex)
            {
                throw new DataGridGroupException("There was an error when grouping rows.", ex);
            }
        }
    }
    /// <summary>
    /// Inserts an ascending group for a column at a certain index
    /// </summary>
    /// <param name="column">The column to group by.</param>
    /// <param name="index">Index at which the group is inserted.</param>
    public void InsertGroup(DataGridColumn column, int index)
    {
        // The column is taken out first so it appears once, and index counts positions in the list
        // without it. With groups [A, B, C], inserting B at 0 gives [A, C] and then [B, A, C]. An
        // index above the remaining count makes List.Insert throw.
        List<DataGridColumn> columns = Enumerable.ToList(this.GroupedColumns);
        if (columns.Contains(column))
        {
            columns.Remove(column);
        }

        var groups = columns
            .Select(col => new DataGridColumnValue<DataGridSortDirection>(col, col.GroupState.Direction)).ToList();
        var newGroup = new DataGridColumnValue<DataGridSortDirection>(column, DataGridSortDirection.Ascending);
        groups.Insert(index, newGroup);
        ApplyGrouping(groups.ToArray());
    }

    /// <summary>
    /// Removes the group from a column.
    /// </summary>
    /// <param name="column">The column whose group is removed.</param>
    public void RemoveGroup(DataGridColumn column)
    {
        // If the column is not grouped, the list is unchanged, but ApplyGrouping still runs and
        // raises the changing event.
        List<DataGridColumn> columns = Enumerable.ToList(this.GroupedColumns);
        columns.Remove(column);
        ApplyGrouping(Enumerable.ToArray(Enumerable.Select<DataGridColumn, DataGridColumnValue<DataGridSortDirection>>(columns, c => new DataGridColumnValue<DataGridSortDirection>(c, c.GroupState.Direction))));
    }

    #endregion // Public Methods

    #region Internal Methods

    /// <summary>
    /// Raised only from SetGroupedFields, and only when something changed.
    /// </summary>
    private void OnGroupingChanged()
    {
        if (this._groupingChanged != null) {
            this._groupingChanged(this, new EventArgs());
        }
    }

    public void ResetGroupColumns()
    {
        this._groupedColumns = null;
    }

    public void SetGroupedFields(GroupDescriptor[] groupedFields)
    {
        bool changed = true;

        // This is read before _groupedFields is replaced, so it holds the previous columns,
        // whether they come from the cache or are built from the old fields.
        var oldGroupedColumns = this.GroupedColumns;
        this._groupedFields = groupedFields;
        // save old states
        List<DataGridColumnValue<DataGridSortDirection>> oldClonedDirections = new List<DataGridColumnValue<DataGridSortDirection>>();
        List<DataGridColumnValue<DataGridSortDirection>> newClonedDirections = new List<DataGridColumnValue<DataGridSortDirection>>();
        foreach (DataGridColumn oldDataGridColumn in oldGroupedColumns)
        {
            oldClonedDirections.Add(new DataGridColumnValue<DataGridSortDirection>(oldDataGridColumn, oldDataGridColumn.GroupState.Direction));
        }
        var groupIndex = 0;
        bool hasChanges = false;
        // groupIndex advances only for descriptors that match a column, so indices stay
        // contiguous. For fields [X with no column, Y], Y gets index 0. newClonedDirections still
        // records X with a null column.
        foreach (GroupDescriptor field in groupedFields)
        {
            var col = this._model.Columns.FirstOrDefault((DataGridColumn c) => c.ActualSortMemberPath == field.FieldName);
            var direction = field.SortDirection;
            newClonedDirections.Add(new DataGridColumnValue<DataGridSortDirection>(col, direction));
            if (col != null)
            {
                hasChanges |= (col.GroupState.Index != groupIndex || col.GroupState.Direction != direction);
                col.GroupState.SetGroupState(direction, groupIndex++);
            }
        }
        // The cache has not been reset yet, so this visits the previously grouped columns and
        // clears those the new descriptors no longer name.
        foreach (var column in GroupedColumns)
        {
            if (Enumerable.Count<GroupDescriptor>(Enumerable.Where<GroupDescriptor>(groupedFields, (GroupDescriptor f) => f.FieldName == column.ActualSortMemberPath)) == 0)
            {
                column.GroupState.SetGroupState(DataGridSortDirection.None);
                // Any column that loses its group counts as a change.
                hasChanges |= changed;
            }
        }
        // When nothing differs, no events fire and the cache is kept, because the matched columns
        // are the same.
        if (hasChanges)
        {
            this.ResetGroupColumns();
            
            // raise groups changed with old states
            var groupsChanged = new DataGridGroupChangedEventArgs(newClonedDirections.ToArray(), oldClonedDirections.ToArray());
            // GroupsChanged fires before the grid's own OnGroupChanged.
            this.OnGroupingChanged();
            this._model.DataGrid.OnGroupChanged(groupsChanged);
        }
    }

    private IEnumerable<DataGridColumn> GetAllColumnsForField(GroupDescriptor f)
    {
        // Take(1) limits each field to its first matching column.
        return Enumerable.Take(Enumerable.Where((this._model.Columns), delegate (DataGridColumn col)
        {
            return col.ActualSortMemberPath == f.FieldName;
        }), 1);
    }

    #endregion // Internal Methods
}

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Describes a group
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(DataGridGroupStateTypeConverter))]
    public class DataGridGroupState : INotifyPropertyChanged
    {
        private DataGridSortDirection _direction;
        private int _index;

        /// <summary>
        /// A null or negative index is stored as -1, meaning no position.
        /// </summary>
        internal DataGridGroupState(DataGridSortDirection direction, int? index)
        {
            this.Direction = direction;
            if (index != null && index >= 0)
                this.Index = (int)index;
            else
                this.Index = -1;
        }

        /// <summary>
        /// The direction in which the column is grouped.
        /// </summary>
        public DataGridSortDirection Direction
        {
            get { return this._direction; }
            private set
            {
                this._direction = value;
            }
        }

        public int Index
        {
            get { return this._index; }
            private set
            {
                this._index = value;
            }
        }

        public override string ToString()
        {
            // Produces text such as "Ascending, 2", or just the direction when the index is -1.
            // The converter below parses this format.
            return this.Direction + (Index >= 0 ? ", " + Index : "");
        }

        /// <summary>
        /// Index defaults to -1 when omitted. A single "Direction" notification is raised after
        /// both values are set.
        /// </summary>
        internal void SetGroupState(DataGridSortDirection direction, int? index = null)
        {
            this.Direction = direction;
            this.Index = index == null ? -1 : (int)index;
            this.OnPropertyChanged("Direction");
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        #endregion INotifyPropertyChanged Members
    }

    public class DataGridGroupStateTypeConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            // The source type is matched by its full name.
            if (sourceType.FullName == "System.String")
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                var v = value as string;
                // Empty pieces are dropped, so ",2" yields only "2", and that is read as the
                // direction.
                var parts = v.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                var direction = DataGridSortDirection.None;
                var index = -1;
                if (parts.Length >= 1)
                {
                    try
                    {
                        // The match is case-insensitive. Text that is not a valid direction leaves
                        // None without raising an error.
                        direction = (DataGridSortDirection)Enum.Parse(typeof(DataGridSortDirection), parts[0], true);
                    }
                    catch (Exception) { }
                }

                // A missing or non-integer second part leaves -1, and the constructor also turns a
                // negative value into -1. "descending, 1" becomes Descending with index 1, and
                // "foo" becomes None with -1.
                if (parts.Length >= 2 && parts[1] is string && int.TryParse(parts[1], out int i))
                {
                    index = i;
                }

                return new DataGridGroupState(direction, index);
            }

            // Non-string values are left to the base converter.
            return base.ConvertFrom(context, culture, value);
        }
    }
}

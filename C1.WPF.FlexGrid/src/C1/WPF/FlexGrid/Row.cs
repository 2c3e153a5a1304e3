using C1.WPF.FlexGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Windows;
using System.Windows.Data;
using System.IO;
using System.Windows.Media;
using System.Windows.Markup;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Data;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Represents a row in a <see cref="C1FlexGrid"/>.
    /// </summary>
    public class Row : RowCol
    {
        /// <summary>
        /// Row state: the bound data item, lazily created unbound storage, and the last row-level
        /// error text seen by InvalidateErrors.
        /// </summary>
        object _dataItem;
        RowValues _ub;
        string _error;

        /// <summary>
        /// Gets or sets the data item that this <see cref="Row"/> represents.
        /// </summary>
        [Browsable(false)]
        public object DataItem
        {
            get { return _dataItem; }
            set { _dataItem = value; }
        }

        /// <summary>
        /// Gets or sets the height of row.
        /// </summary>
        /// <remarks>
        /// The default value of this property is determined by the parent <see cref="GridPanel"/>.
        /// </remarks>
        [DefaultValue(-1)]
        public double Height
        {
            get { return Size; }
            set { Size = value; }
        }

        /// <summary>
        /// Gets the top (y) coordinate of row.
        /// </summary>
        [Browsable(false)]
        public double Top
        {
            get { return Pos; }
        }

        /// <summary>
        /// Gets the bottom (y) coordinate of row.
        /// </summary>
        [Browsable(false)]
        public double Bottom
        {
            get { return Pos + ActualHeight; }
        }

        /// <summary>
        /// Gets the row height including top and bottom borders.
        /// </summary>
        public double ActualHeight
        {
            // A detached row has no owner, so its own Height is reported; that may be the -1
            // default rather than a laid-out size.
            get { return OwnerCollection == null ? Height : OwnerCollection.GetSize(Index); }
        }

        /// <summary>
        /// Gets the index of the row. This is the index of this row in the parent <see cref="RowCollection"/> and not in the Rows collection.
        /// </summary>
        [Browsable(false)]
        public int Index
        {
            // Throws if the row is detached, since OwnerCollection is dereferenced without a null
            // check.
            get { OwnerCollection.VerifyVersion(); return _index; }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the row is selected.
        /// </summary>
        public override bool Selected
        {
            get { return base.Selected; }
            set
            {
                // handle SelectionChanging and SelectionChanged events
                if (value != Selected && Grid != null)
                {
                    // fire events
                    var e = new CellRangeEventArgs(Grid.Cells, new CellRange(Index, -1));
                    Grid.OnSelectionChanging(e);
                    // A handler that cancels leaves the flag unchanged and SelectionChanged is not
                    // raised.
                    if (!e.Cancel)
                    {
                        base.Selected = value;
                        // The grid selection is synced before SelectionChanged so handlers see a
                        // consistent state.
                        Grid.SyncSelection(false);
                        Grid.OnSelectionChanged(e);
                    }
                }
                else
                {
                    // just set the selected flag
                    base.Selected = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the cell value in the row for the specified column.
        /// </summary>
        /// <param name="col">Column reference.</param>
        /// <returns>The value at the specified cell.</returns>
        [Browsable(false)]
        public object this[Column col]
        {
            // The column indexer returns the raw value, parsed back from formatted text when
            // possible, while the name and index indexers return GetData unparsed.
            get { return GetDataRaw(col); }
            set { SetData(col, value); }
        }

        /// <summary>
        /// Gets or sets the cell value in the row for a column with the specified name.
        /// </summary>
        /// <param name="colName">The value of the Column's <see cref="Column.Name"/> property.</param>
        /// <returns>The value at the specified cell.</returns>
        [Browsable(false)]
        public object this[string colName]
        {
            // Requires the row to be in a grid; a detached row has a null Grid and this throws.
            get { return GetData(Grid.Columns[colName]); }
            set { SetData(Grid.Columns[colName], value); }
        }

        /// <summary>
        /// Gets or sets the cell value in the row at the column with the specified index.
        /// </summary>
        /// <param name="colIndex">The zero-based index of the column.</param>
        /// <returns>The value at the specified cell.</returns>
        [Browsable(false)]
        public object this[int colIndex]
        {
            get { return GetData(Grid.Columns[colIndex]); }
            set { SetData(Grid.Columns[colIndex], value); }
        }

        /// <summary>
        /// Gets the raw data out of the bound <see cref="Column"/> or the <see cref="Row"/> in this <see cref="CellRange"/>.
        /// </summary>
        /// <param name="col">Column reference.</param>
        /// <returns>A reference to the data item.</returns>
        protected virtual object GetData(Column col)
        {
            // get bound value
            if (DataItem != null)
            {
                // A bound row falls back to unbound storage when the column has no Binding.
                var b = col.Binding;
                if (b != null)
                    return BindingEx.Execute<object>(b, DataItem);
            }

            // get unbound value
            return GetUnboundValue(col);
        }

        /// <summary>
        /// Returns the data item if the row has no underlying ItemsSource. 
        /// Otherwise, parses the specified string value to return an object 
        /// representing data for this row. 
        /// </summary>
        /// <param name="col">A reference to the bound to read.</param>
        /// <returns>A reference to the parsed item value.</returns>
        public virtual object GetDataRaw(Column col)
        {
            // get raw value from DataItem
            object value = this.GetData(col);

            // if value is a string, attempt to convert back to raw value
            if (value is string && DataItem != null && col.Binding != null && !string.IsNullOrEmpty(col.Format))
                col.ParseText(ref value);

            // done
            return value;
        }

        /// <summary>
        /// Returns the cell value formatted according to the inner <see cref="Column"/> format.
        /// </summary>
        /// <param name="col">Column reference.</param>
        /// <returns>Formatted text version of the value at that position.</returns>
        public virtual string GetDataFormatted(Column col)
        {
            object value = this.GetData(col);

            // format using IFormattable (this includes numbers and dates)
            var f = value as IFormattable;
            // Values that are not IFormattable, or columns without a Format, fall through to plain
            // ToString.
            if (f != null && !string.IsNullOrEmpty(col.Format))
            {
                try
                {
                    string fmt = col.Format;
                    // Format is either a bare specifier such as "N2", or composite text such as
                    // "Total: {0:N2}" where the first placeholder is replaced.
                    Regex regex = new Regex(@"{0:(.*?)}");
                    if (!regex.IsMatch(fmt))
                    {
                        // Formatting uses the grid culture, not the thread culture.
                        value = f.ToString(col.Format, Grid.GetCulture());
                    }
                    else
                    {
                        // format containing {0:xx} one or more times
                        string afterFormat = regex.Match(fmt).Value;
                        // Only the first {0:xx} match is formatted; Substring(3, Length-4) strips
                        // "{0:" and "}", so "{0:N2}" yields "N2". Every identical occurrence of
                        // that match is replaced, and different ones stay as text.
                        value = fmt.Replace(afterFormat,
                          f.ToString(afterFormat.Substring(3, afterFormat.Length - 4),
                            Grid.GetCulture()));
                    }
                }
                catch { }
            }

            // make sure value is a string (format could return null)
            return value != null ? value.ToString() : string.Empty;
        }

        // Set the value to a cell in the row using the Binding property of the bound column.
        // col is the passed in column where one wants to set a value in a row.
        protected virtual bool SetData(Column col, object value)
        {
            // validation
            if (Object.Equals(GetData(col), value))
                return false;

            // get bound value
            var bind = col.Binding;
            // A bound cell writes through the binding path to DataItem and is never stored in
            // unbound storage.
            if (DataItem != null && bind != null)
            {
                // set bound value
                try
                {
                    // A null ConverterCulture falls back to the grid culture; with no grid it
                    // stays null.
                    ObjectEx.SetPropertyValue<object>(DataItem, bind.Path.Path, value, bind.Converter, bind.ConverterParameter,
                        bind.ConverterCulture ?? Grid?.GetCulture());
                    return true;
                }
                catch
                {
                    // A failed write returns false instead of throwing.
                    return false;
                }
                finally
                {
                    // The cell is invalidated on success and on failure alike, so errors raised by
                    // the data item appear.
                    RaiseCellChanged(col);
                }
            }

            // set unbound value
            return SetUnboundValue(col, value);
        }

        // get the unbound value stored for the cell
        internal object GetCellUnboundValue(Column col)
        {
            // This bypasses GroupRow aggregation only when called on a plain Row; the virtual call
            // still reaches overrides.
            return GetUnboundValue(col);
        }

        protected virtual object GetUnboundValue(Column col)
        {
            var value = (object)null;
            // Storage is created on the first write, so a row that was never written reads null
            // for every column.
            if (_ub != null)
                _ub.TryGetValue(col, out value);
            return value;
        }

        // sets the _ub value otherwise nothing happens
        protected bool SetUnboundValue(Column col, object value)
        {
            // create unbound storage
            if (_ub == null)
                _ub = new RowValues(this);

            // store value
            if (!_ub.SetValue(col, value))
                return false;

            // raise cellchanged and invalidate row
            RaiseCellChanged(col);

            // done
            return true;
        }


        // get the error message that this row has.
        public string GetErrors(Column col)
        {
            // Only the row-level query (col null) updates _error, so InvalidateErrors compares
            // row-level results alone.
            string res;

            res = GetNotificationError(col);

            if (col == null)
                _error = res;

            return res;
        }

        [Browsable(false)]
        public override C1FlexGrid Grid
        {
            get
            {
                if (OwnerCollection != null)
                    return OwnerCollection._g;
                return null;
            }
        }

        [Browsable(false)]
        public override GridPanel GridPanel
        {
            get
            {
                if (OwnerCollection != null)
                    return OwnerCollection._gp;
                return null;
            }
        }

        string GetNotificationError(Column col)
        {
            if (Grid == null)
                return null;

            var ec = Grid.CollectionView as IEditableCollectionView;
            // The pending new item reports no errors while it is being added, so empty required
            // fields are not flagged.
            if (ec != null && DataItem == ec.CurrentAddItem)
            {
                return null;
            }

            var colErr = col == null ? null : col.BoundPropertyName;

            // try DataRow
            var dv = DataItem as DataRowView;
            if (dv != null)
            {
                // A DataRow without errors returns null here and never reaches the IDataErrorInfo
                // check.
                if (dv.Row.HasErrors)
                {
                    if (col != null)
                    {
                        // A non-negative column index reads the DataRow column by position,
                        // otherwise by ColumnName.
                        if (col._index >= 0)
                            return dv.Row.GetColumnError(col._index);
                        return dv.Row.GetColumnError(col.ColumnName);
                    }
                    else
                    {
                        // Row-level result: the row error first, then distinct column errors
                        // joined with CRLF, or null when empty.
                        var errors = new List<string>();
                        if (!string.IsNullOrEmpty(dv.Row.RowError))
                            errors.Add(dv.Row.RowError);
                        foreach (Column c in Grid.Columns)
                        {
                            string error;
                            if (c._index >= 0)
                                error = dv.Row.GetColumnError(c._index);
                            else
                                error = dv.Row.GetColumnError(c.ColumnName);

                            if (!string.IsNullOrEmpty(error) && !errors.Contains(error))
                                errors.Add(error);
                        }
                        return errors.Count > 0
                            ? string.Join("\r\n", errors.ToArray())
                            : null;
                    }
                }
                else
                {
                    // no errors
                    return null;
                }
            }

            // try IDataErrorInfo
            var dei = DataItem as IDataErrorInfo;
            if (dei != null)
            {
                // A column with no BoundPropertyName, or no column at all, takes the whole-row
                // path that combines Error and every column error.
                if (!string.IsNullOrEmpty(colErr))
                    return dei[colErr];
                else
                {
                    var errors = new List<string>();
                    if (!string.IsNullOrEmpty(dei.Error))
                        errors.Add(dei.Error);
                    foreach (Column c in Grid.Columns)
                    {
                        if (!string.IsNullOrEmpty(c.BoundPropertyName))
                        {
                            var error = dei[c.BoundPropertyName];
                            // Duplicate messages are kept once so the same text is not repeated in
                            // the tooltip.
                            if (!string.IsNullOrEmpty(error) && !errors.Contains(error))
                                errors.Add(error);
                        }
                    }
                    return errors.Count > 0
                        ? string.Join("\r\n", errors.ToArray())
                        : null;
                }
            }

            // no errors
            return null;

        }


        // get the cell PropertyInfo
        PropertyInfo GetColumnPropertyInfo(Column col, object value)
        {
            // The property lookup is cached on the column after the first successful reflection
            // call.
            var pi = col.PropertyInfo;
            if (pi == null && value != null && col.Binding != null)
            {
                pi = DataItem.GetType().GetProperty(col.Binding.Path.Path);
                col.PropertyInfo = pi;
            }

            // return the PropertyInfo only if it is declared by the value's type
            if (value == null || pi == null || (value.GetType() != pi.DeclaringType))
                return null;

            return pi;
        }

        // ** INotify implementation
        override protected void OnPropertyChanged(string name)
        {
            // Property changes go through the owning collection; a detached row raises nothing.
            if (OwnerCollection != null)
                OwnerCollection.OnCollectionChanged(this, name);
        }

        // ** misc

        // handle a cell being changed
        void RaiseCellChanged(Column col)
        {
            // A detached row has no panel, so nothing is invalidated and the error state is not
            // refreshed.
            if (GridPanel != null)
            {
                var rng = new CellRange(Index, col.Index);
                GridPanel.Invalidate(rng);

                // if there was an error message changed, we need to invalidate the row header as well (errors can only be in the rows right now).
                InvalidateErrors();
            }
        }

        internal virtual bool IsCellMode
        {
            get
            {
                var panel = this.GridPanel;
                return panel == null || panel.CellType == CellType.Cell;
            }
        }
        internal virtual bool IsGroupLayout
        {
            get { return false; }
        }
        internal virtual bool IsDataRow
        {
            get { return true; }
        }

        internal void InvalidateErrors()
        {
            string oldError = _error;
            string newError = GetErrors(null);

            // Repainting happens only when errors are shown and the row-level text has changed, so
            // unchanged errors cost nothing.
            if (Grid != null && Grid.ShowErrors && oldError != newError)
            {
                // if there is an error added and the rowheader exists then we need to invalidate the
                // rowheader so the error indicator will appear.
                if (Grid.RowHeaders.Columns.Count > 0)
                    Grid.RowHeaders.Invalidate(new CellRange(Index, 0));

                // we always have to invalidate the row when there is an error message changed as well. 
                Grid.Invalidate(new CellRange(Index, -1));
            }
        }

        internal override void InvalidateRowView()
        {
            if (Grid != null)
            {
                var rng = Grid.ViewRange;
                // A negative view column would give an invalid refresh range, so it is clamped to
                // 0.
                if (rng.Column < 0)
                    rng.Column = 0;
                rng.Row = rng.Row2 = Index;
                // With frozen columns the refresh starts at column 0 so the frozen cells are
                // redrawn too.
                if (Grid.FrozenColumns > 0)
                    rng.Column = 0;
                Grid.RowStoreAccessor.RefreshCells(rng);
            }
        }

        internal virtual Brush GetBackgroundBrush(C1FlexGrid grid, CellRange rng)
        {
            // Odd visible rows alternate, but cells spanning several rows keep the normal
            // background.
            return (VisibleIndex & 1) != 0 && rng.RowSpan <= 1
                ? grid.CachedAlternatingRowBackgroundBrush
                : grid.CachedRowBackgroundBrush;
        }
        internal virtual Brush GetForegroundBrush(C1FlexGrid grid)
        {
            return Foreground != null ? Foreground : grid.CachedForegroundBrush;
        }

        internal RowCollection OwnerCollection
        {
            get { return _owner as RowCollection; }
        }

        // index among the data rows, and position of the row's item in the items source; both
        // set by RowCollection.ValidateGroupRows
        internal int _dataIndex = -1;
        internal int _bindingDataIndex = -1;

        /// <summary>
        /// Gets the index of the row among the data rows, or -1 for group and detail rows.
        /// </summary>
        internal int DataIndex
        {
            get
            {
                var rows = OwnerCollection;
                if (rows != null)
                    rows.ValidateGroupRows();
                return _dataIndex;
            }
        }

        /// <summary>
        /// Gets the position of the row's data item in the items source, or -1 for unbound,
        /// group and detail rows.
        /// </summary>
        internal int BindingDataIndex
        {
            get
            {
                var rows = OwnerCollection;
                if (rows != null)
                    rows.ValidateGroupRows();
                return _bindingDataIndex;
            }
        }

        internal bool GetFlags(RowColFlags flag)
        {
            return HasFlag(flag);
        }

        /// <summary>
        /// Sets a flag without raising a change notification; the caller refreshes the cells.
        /// </summary>
        internal void SetFlags(RowColFlags flag, bool value)
        {
            Flags = value ? Flags | flag : Flags & ~flag;
        }

        /// <summary>
        /// Row heights are read as they are set (-1 for the default), so there is nothing to apply.
        /// </summary>
        internal override void ApplyLayout()
        {
        }
    }

    /// <summary>
    /// Represents a row that contains grouped data.
    /// </summary>
    public class GroupRow : Row, IDetailRow
    {
        CollectionViewGroup _collectionViewGroup;
        /// <summary>
        /// -1 means the level is unset; the setter never stores a negative value.
        /// </summary>
        int _level = -1;

        public GroupRow()
        {
            // Group rows show computed headers and totals, so they cannot be edited.
            IsReadOnly = true;
        }

        /// <summary>
        /// Gets or sets the <see cref="CollectionViewGroup"/> this row 
        /// represents.
        /// </summary>
        public CollectionViewGroup Group
        {
            get { return _collectionViewGroup; }
            set { _collectionViewGroup = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the row group level.
        /// </summary>
        public int Level
        {
            get { return _level; }
            set
            {
                if (value != _level)
                {
                    // Negative input is clamped to 0, so setting -1 on a new row still raises the
                    // event.
                    _level = Math.Max(0, value);
                    OnPropertyChanged("Level");
                }
            }
        }

        /// <summary>
        /// Returns true if the group has at least a subgroup or data.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                var rows = OwnerCollection;
                if (Grid != null && rows != null)
                {
                    rows.VerifyVersion();
                    bool isAboveData = IsAboveData;
                    // The row next to the header, on the data side, decides: a data row or a
                    // deeper group means children; end of list, or a group at the same or higher
                    // level, means none.
                    Row r = isAboveData
                        ? (Index < rows.Count - 1 ? rows[Index + 1] : null)
                        : (Index > 0 ? rows[Index - 1] : null);
                    var grp = r as GroupRow;
                    return r != null && (grp == null || grp.Level > Level);
                }
                // A detached row reports true so it can still be expanded.
                return true;
            }
        }

        /// <summary>
        /// Returns true if <see cref="GroupRowPosition"/> is <see cref="FlexGrid.GroupRowPosition.AboveData" />.
        /// </summary>
        public bool IsAboveData
        {
            get
            {
                var grid = Grid;
                return grid == null || grid.GroupRowPosition == GroupRowPosition.AboveData;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the element is currently collapsed.
        /// </summary>
        public bool IsCollapsed
        {
            get { return GetFlag(RowColFlags.Collapsed); }
            set
            {
                // A detached row ignores the change and its flag stays as it was.
                if (value != IsCollapsed && OwnerCollection != null)
                    ApplyCollapsed(value);
            }
        }
        internal void ApplyCollapsed(bool value)
        {
            // fire events so the app can cancel this
            var e = new CellRangeEventArgs(Grid.Cells, new CellRange(Index, -1));
            var rows = OwnerCollection;
            var grid = OwnerCollection._g;
            grid.OnGroupCollapsedChanging(e);
            // Collapsing is skipped when a handler cancels or the current edit cannot be
            // committed, but layout is still invalidated and the Changed event still fires.
            if (!e.Cancel && grid.FinishEditing())
            {
                // hide/show rows in group
                var rg = GetCellRange();
                // Notifications are deferred so hiding many rows causes one layout update instead
                // of one per row.
                using (rows.DeferNotifications())
                {
                    SetFlag(RowColFlags.Collapsed, value);
                    if (IsAboveData)
                    {
                        // Rows whose own group is already collapsed are skipped past their range,
                        // so expanding the outer group leaves them hidden.
                        for (int i = rg.TopRow + 1; i <= rg.BottomRow && i > -1 && i < rows.Count; i++)
                        {
                            var r = rows[i];
                            r.SetFlag(RowColFlags.ParentCollapsed, value);
                            var collapsible = (r as IDetailRow);
                            if (collapsible != null && collapsible.IsCollapsed)
                                i = collapsible.GetCellRange().BottomRow;
                        }
                    }
                    else
                    {
                        // Same walk in reverse for totals-below-data layout; the header sits at
                        // the bottom of its range.
                        for (int i = rg.BottomRow - 1; i >= rg.TopRow && i > -1 && i < rows.Count; i--)
                        {
                            var r = rows[i];
                            r.SetFlag(RowColFlags.ParentCollapsed, value);
                            var collapsible = (r as IDetailRow);
                            if (collapsible != null && collapsible.IsCollapsed)
                                i = collapsible.GetCellRange().TopRow;
                        }
                    }
                }
            }
            rows.InvalidateLayout();
            grid.OnGroupCollapsedChanged(e);
        }

        /// <summary>
        /// Gets the range of cells occupied by this group.
        /// </summary>
        /// <returns>The group cell range.</returns>
        public CellRange GetCellRange()
        {
            // get range of cell rows
            var rows = OwnerCollection;
            // The range runs from this header to just before the next group at the same or higher
            // level, or to the end of the list.
            int rng0 = Index;
            int rng1 = Index;
            if (IsAboveData)
            {
                rng1 = rows.Count - 1;
                for (int i = rng0 + 1; i <= rng1; i++)
                {
                    var gr = rows[i] as GroupRow;
                    if (gr != null && gr.Level <= Level)
                    {
                        rng1 = i - 1;
                        break;
                    }
                }
            }
            else
            {
                // Below-data groups run back to just after the previous group at the same or
                // higher level, or to row 0.
                rng0 = 0;
                for (int i = rng1 - 1; i >= rng0; i--)
                {
                    var gr = rows[i] as GroupRow;
                    if (gr != null && gr.Level <= Level)
                    {
                        rng0 = i + 1;
                        break;
                    }
                }
            }

            // return the range
            return new CellRange(rng0, 0, rng1, Grid.Columns.Count - 1);
        }

        /// <summary>
        /// Gets the items in this group.
        /// </summary>
        /// <returns>An <see cref="IEnumerable"/> containing the group items.</returns>
        public IEnumerable GetDataItems()
        {
            var rng = GetCellRange();
            // Group rows inside the range are skipped, so only items of data and detail rows are
            // returned.
            return OwnerCollection.GetDataItems(rng);
        }

        /// <summary>
        /// Gets the unbound value for the column; when none is stored, computes and stores
        /// the column's group aggregate.
        /// </summary>
        /// <param name="col">A <see cref="Column"/> reference.</param>
        /// <returns>The stored value, the aggregate result, or null.</returns>
        protected override object GetUnboundValue(Column col)
        {
            var value = base.GetUnboundValue(col);
            // Only a missing value is computed; the first result, even an empty string, is cached
            // and reused.
            if (value == null)
            {
                var grid = this.Grid;
                if (grid != null && col.GroupAggregate != Aggregate.None && !IsCellMode)
                {
                    // Outside the cell panel (for example column footers) the aggregate covers
                    // every row in the grid, not just this group.
                    var rng = this.GridPanel.CellType == CellType.Cell ? GetCellRange() : new CellRange(0, 0, grid.Rows.Count - 1, 0);
                    rng.Column = rng.Column2 = col.Index;
                    // If the aggregate overflows, an empty string is cached so the computation is
                    // not repeated.
                    value = string.Empty;
                    try
                    {
                        value = col.Grid.GetAggregate(col.GroupAggregate, rng);
                    }
                    catch (OverflowException)
                    {
                        // aggregate result exceeds the size of the int type
                    }
                    SetUnboundValue(col, value);
                }
            }
            return value;
        }

        internal override bool IsCellMode
        {
            get
            {
                // Without a child-items property (no hierarchical data) group rows never use cell
                // mode.
                if (this.Grid.GetChildItemsProperty() == null)
                    return false;
                var panel = this.GridPanel;
                // In hierarchical data, only top-level rows in the cell panel show their own
                // values instead of aggregates.
                return (panel == null || panel.CellType == CellType.Cell) && _level == 0;
            }
        }
        internal override bool IsGroupLayout
        {
            get
            {
                var grid = Grid;
                // Group headers are frozen only when the setting is on and the data is not
                // hierarchical.
                return grid != null && grid.CachedAreRowGroupHeadersFrozen && grid.GetChildItemsProperty() == null;
            }
        }
        internal override bool IsDataRow
        {
            get { return false; }
        }
        internal override Brush GetForegroundBrush(C1FlexGrid grid)
        {
            return Foreground != null ? Foreground : grid.CachedGroupRowForegroundBrush;
        }
        internal override Brush GetBackgroundBrush(C1FlexGrid grid, CellRange rng)
        {
            return grid.CachedGroupRowBackgroundBrush;
        }
    }

    /// <summary>
    /// Represents a row that is bound to a data item.
    /// </summary>
    public class BoundRow : Row, IBoundRow
    {
        public BoundRow(object dataItem)
        {
            DataItem = dataItem;
        }
    }

    /// <summary>
    /// Represents a row that with a row detail element that can be displayed when details are visible.
    /// </summary>
    public class RowWithDetails : BoundRow, IDetailRow
    {
        DetailRow _detailRow;

        public RowWithDetails(object dataItem)
            : base(dataItem)
        {
            // Every such row owns exactly one detail row for the same data item.
            this.DetailRow = new DetailRow(dataItem, this);
        }

        /// <summary>
        /// Gets the <see cref="DetailRow"/> that defines the detail template.
        /// </summary>
        public DetailRow DetailRow
        {
            get { return _detailRow; }
            private set { _detailRow = value; }
        }

        #region collapsible element
        public bool HasChildren
        {
            get
            {
                // allow detail row to be shown / hidden
                return true;
            }
        }
        public bool IsAboveData
        {
            get { return true; }
        }
        public bool IsCollapsed
        {
            get { return GetFlag(RowColFlags.Collapsed); }
            set
            {
                if (value != IsCollapsed && DetailRow != null)
                    ApplyCollapsed(value);
            }
        }
        internal void ApplyCollapsed(bool value)
        {
            // hide/show rows in group
            var rows = OwnerCollection;
            // Unlike group rows, no cancellable events are raised; only a failed edit commit
            // blocks the change.
            if (OwnerCollection._g.FinishEditing())
            {
                using (rows.DeferNotifications())
                {
                    SetFlag(RowColFlags.Collapsed, value);
                    // Only the single detail row is hidden; a row with details has nothing else to
                    // collapse.
                    DetailRow.SetFlag(RowColFlags.ParentCollapsed, value);
                }
            }
            rows.InvalidateLayout();
        }
        public CellRange GetCellRange()
        {
            // get range of cell rows
            int rng0 = Index;
            // The detail row is assumed to follow the parent directly, at Index + 1.
            int rng1 = rng0 + 1;

            // return the range
            return new CellRange(rng0, 0, rng1, Grid.Columns.Count - 1);
        }
        #endregion
    }

    /// <summary>
    /// Represents a row details element that has a parent <see cref="RowWithDetails"/> element.
    /// </summary>
    public class DetailRow : BoundRow
    {
        RowWithDetails _parent;

        public DetailRow(object dataItem, RowWithDetails parent)
            : base(dataItem)
        {
            // The detail area sizes itself and cannot be resized by the user.
            this.AllowResizing = false;
            Parent = parent;
        }
        public RowWithDetails Parent
        {
            get { return _parent; }
            private set { _parent = value; }
        }

        internal override bool IsCellMode
        {
            get { return false; }
        }
        internal override bool IsGroupLayout
        {
            get
            {
                var grid = Grid;
                return grid != null && grid.CachedAreRowDetailsFrozen;
            }
        }
        internal override bool IsDataRow
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Represents a row that supports new item place holder. This row will show the 
    /// template for new items.
    /// </summary>
    public class NewRowTemplate : BoundRow
    {
        // ctor
        internal NewRowTemplate()
            : base(null)
        {
        }

        internal override bool IsCellMode
        {
            get { return false; }
        }

        /// <summary>
        /// The placeholder row always uses its own background and never alternates.
        /// </summary>
        internal override Brush GetBackgroundBrush(C1FlexGrid grid, CellRange rng)
        {
            return grid.CachedNewRowBackgroundBrush;
        }
    }

    /// <summary>
    /// Represents a collection of <see cref="Row"/> objects.
    /// </summary>
    public class RowCollection : RowColCollection<Row>
    {
        internal RowCollection(GridPanel gp, int increment)
            : base(gp, increment)
        { }

        /// <summary>
        /// Returns the <see cref="Row.DataItem"/> in the items in a <see cref="CellRange"/>.
        /// </summary>
        /// <param name="rng"><see cref="CellRange"/> representing the range of items to go through and get there data from.</param>
        /// <returns>A collection of the DataItems.</returns>
        public IEnumerable GetDataItems(CellRange rng)
        {
            // go through the rows in the range
            for (int rProp = rng.TopRow; rProp <= rng.BottomRow; rProp++)
            {
                // get rows to process
                var row = this[rProp];

                // skip group rows
                if (row is GroupRow)
                    continue;

                // return item in the row
                yield return row.DataItem;
            }
        }

        public List<Row> Selected
        {
            get
            {
                var rows = _g.Rows;

                List<Row> sel = new List<Row>();
                var f = _g.Selection;
                // In ListBox mode only each row's Selected flag counts; in other modes rows inside
                // the selection range also count.
                var listbox = _g.SelectionMode == SelectionMode.ListBox;

                for (int i = 0; i < rows.Count; i++)
                {
                    // get the Selected property of the row directly.
                    if (rows[i].Selected || (!listbox && f.ContainsRow(i)))
                    {
                        sel.Add(rows[i]);
                    }
                }

                return sel;
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Changes raised while notifications are being sent do not move the scroll target.
            if (!_notifying)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Replace:
                        this._newScrollIndex = e.NewStartingIndex;
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        this._newScrollIndex = e.OldStartingIndex;
                        int rows = _g.Rows.Count;
                        // Removing the last row clears the selection and frozen rows, which would
                        // otherwise point past the end.
                        if (rows == 0)
                        {
                            _g.Selection = CellRange.Empty;
                            _g.FrozenRows = 0;
                        }
                        else if (_g.FrozenRows > 0 && _g.FrozenRows > rows)
                        {
                            _g.FrozenRows = rows;
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                    case NotifyCollectionChangedAction.Reset:
                        // Invalidate scroll position
                        this._newScrollIndex = -1;
                        break;
                }
            }

            base.OnCollectionChanged(e);
        }
    }

    /// <summary>
    /// Represents a row that suppots filtering.
    /// </summary>
    public class FilterRow : Row
    {
        public FilterRow() : base()
        {

        }
    }
}

/*
 * Presents the data items of the grid's selected rows as a non-generic IList. Reads use a lazily
 * built cache of the selected rows' non-null items. Add, Remove and Clear change the grid's
 * selection directly and drop the cache, so the next read rebuilds it. Insert and setting by index
 * throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using C1.WPF.FlexGrid;

/// <summary>
/// Exposes the data items of the grid's selected rows as a list.
/// </summary>
internal class SelectedRowsList : IList
{
    private C1FlexGrid _grid;
    private List<object> _items;

    public SelectedRowsList(C1FlexGrid grid)
    {
        _grid = grid;
    }

    /// <summary>
    /// The cache is built once and kept until Add, Remove or Clear sets it back to null.
    /// </summary>
    private IList GetItems()
    {
        if (_items == null)
        {
            _items = new List<object>();
            foreach (Row row in _grid.Rows.Selected)
            {
                if (row.DataItem != null)
                    _items.Add(row.DataItem);
            }
        }
        return _items;
    }

    /// <summary>
    /// Selects the first row whose item equals the value and returns that row's grid index, not a
    /// position in this list. Returns -1 when no row matches.
    /// </summary>
    int IList.Add(object value)
    {
        foreach (Row row in _grid.Rows)
        {
            if (Equals(value, row.DataItem))
            {
                _items = null;
                row.Selected = true;
                return row.Index;
            }
        }
        return -1;
    }

    void IList.Clear()
    {
        var selection = _grid.Selection;
        // Selecting with row -1 over the current column span clears the selected rows while
        // keeping the columns.
        _grid.Select(-1, selection.Column, -1, selection.Column2, false);
        _items = null;
    }

    bool IList.Contains(object value)
    {
        return GetItems().Contains(value);
    }

    int IList.IndexOf(object value)
    {
        return GetItems().IndexOf(value);
    }

    void IList.Insert(int index, object value)
    {
        throw new NotSupportedException();
    }

    bool IList.IsFixedSize
    {
        get { return true; }
    }

    bool IList.IsReadOnly
    {
        get { return true; }
    }

    void IList.Remove(object value)
    {
        foreach (Row row in _grid.Rows)
        {
            if (Equals(value, row.DataItem))
            {
                _items = null;
                row.Selected = false;
                return;
            }
        }
    }

    void IList.RemoveAt(int index)
    {
        // The index follows this list's order, which is the order of the grid's selected rows, and
        // the item found there is deselected through Remove.
        var items = GetItems();
        ((IList)this).Remove(items[index]);
    }

    object IList.this[int index]
    {
        get { return GetItems()[index]; }
        set { throw new NotSupportedException(); }
    }

    void ICollection.CopyTo(Array array, int index)
    {
        GetItems().CopyTo(array, index);
    }

    int ICollection.Count
    {
        get { return GetItems().Count; }
    }

    bool ICollection.IsSynchronized
    {
        get { return GetItems().IsSynchronized; }
    }

    object ICollection.SyncRoot
    {
        get { return GetItems().SyncRoot; }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetItems().GetEnumerator();
    }
}

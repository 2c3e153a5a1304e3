/*
 * Manages a single placeholder row that lets users add items to the grid's editable collection
 * view, driven by the grid's begin-edit and row-edit-ended events. With the placeholder at the
 * bottom, starting an edit on it calls AddNew, and ending the edit on that item commits it. At the
 * top, a detached template item is edited in place instead. When that edit ends uncancelled, a
 * real item is added, the template's properties are copied onto it, and the item is committed.
 * UpdateNewRowPosition inserts, moves or removes the placeholder to match AllowAddNew,
 * NewRowPosition and CanAddNew.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using C1.WPF.FlexGrid;

/// <summary>
/// Keeps the grid's new row template in sync with the editable collection view.
/// </summary>
internal class NewRowSynchronizer
{
    private C1FlexGrid _grid;
    private NewRowTemplate _newRow = new NewRowTemplate();

    public NewRowSynchronizer(C1FlexGrid grid)
    {
        _grid = grid;
        _grid.BeginningEdit += OnBeginningEdit;
        _grid.RowEditEnded += OnRowEditEnded;
    }

    private void OnBeginningEdit(object sender, CellEditEventArgs e)
    {
        // Only edits that are not already cancelled and that target the placeholder row are
        // handled.
        if (e.Cancel || !(_grid.Rows[e.Row] is NewRowTemplate))
            return;

        var view = _grid.CollectionView as IEditableCollectionView;
        if (view == null || !view.CanAddNew)
            return;

        if (_grid.NewRowPosition == NewRowPosition.Top)
        {
            if (_newRow.DataItem == null)
            {
                // AddNew followed at once by CancelNew yields a fresh item that is not left in the
                // collection, so the top row is edited outside an add transaction.
                _newRow.DataItem = view.AddNew();
                view.CancelNew();
            }
        }
        else
        {
            // An add already in progress is reused rather than starting a second one, and the
            // placeholder is then put back at the last row.
            var item = view.IsAddingNew ? view.CurrentAddItem : view.AddNew();
            _grid.SelectedItem = item;
            UpdateNewRowPosition();
        }
    }

    private void OnRowEditEnded(object sender, CellEditEventArgs e)
    {
        var view = _grid.CollectionView;
        var editableView = view as IEditableCollectionView;
        if (editableView == null)
            return;

        if (_grid.NewRowPosition == NewRowPosition.Top && e.Row > -1 && e.Row < _grid.Rows.Count && _grid.Rows[e.Row] == _newRow)
        {
            var template = _newRow.DataItem;
            // The template is cleared first, so the next edit on the top row creates a fresh one
            // even when this edit was cancelled.
            _newRow.DataItem = null;
            if (!e.CancelEdits && template != null)
            {
                var item = editableView.AddNew();
                CopyProperties(template, item);
                CommitNewItem(view, editableView);
                if (!_grid.IsEditorVisible)
                    FocusNewRowAsync();
            }
        }
        else if (editableView.IsAddingNew && e.Row > -1 && e.Row < _grid.Rows.Count && _grid.Rows[e.Row].DataItem == editableView.CurrentAddItem)
        {
            CommitNewItem(view, editableView);
        }
    }

    private void CommitNewItem(ICollectionView view, IEditableCollectionView editableView)
    {
        // Editing is switched on around CommitNew and the refresh, then off. An exception from
        // Refresh is swallowed, so the switch-off still runs.
        _grid.EditingEnabled = true;
        editableView.CommitNew();
        try
        {
            view.Refresh();
        }
        catch
        {
            // refresh failures are ignored
        }
        _grid.EditingEnabled = false;
    }

    private void CopyProperties(object source, object target)
    {
        // Self-describing items are copied through their property descriptors, and any property
        // that throws is skipped. Other items copy public readable, writable, non-indexed
        // properties by reflection, where exceptions are not caught.
        var descriptor = source as ICustomTypeDescriptor;
        if (descriptor != null)
        {
            foreach (PropertyDescriptor property in descriptor.GetProperties())
            {
                try
                {
                    var value = property.GetValue(source);
                    property.SetValue(target, value);
                }
                catch
                {
                    // properties that cannot be copied are skipped
                }
            }
            return;
        }

        foreach (PropertyInfo property in source.GetType().GetProperties())
        {
            if (property.CanRead && property.CanWrite)
            {
                var indexParameters = property.GetIndexParameters();
                if (indexParameters == null || indexParameters.Length == 0)
                {
                    var value = property.GetValue(source, null);
                    property.SetValue(target, value, null);
                }
            }
        }
    }

    private void FocusNewRowAsync()
    {
        int rowIndex = _newRow != null ? _newRow.Index : -1;
        if (rowIndex > -1)
        {
            // The row index is captured now, and selection and focus are queued on the dispatcher
            // to run after the current edit handling.
            _grid.Dispatcher.BeginInvoke(new Action(() =>
            {
                _grid.Select(rowIndex, 0, true);
                C1.Util.Util.SetFocus(_grid);
            }));
        }
    }

    /// <summary>
    /// Adds, moves or removes the new row template according to the grid settings.
    /// </summary>
    public void UpdateNewRowPosition()
    {
        var view = _grid.CollectionView as IEditableCollectionView;
        bool canAdd = view != null && view.CanAddNew && _grid.AllowAddNew;
        bool atTop = _grid.NewRowPosition == NewRowPosition.Top;
        int currentIndex = GetNewRowIndex();
        int targetIndex = atTop ? 0 : _grid.Rows.Count - 1;

        // When adding is not possible, an existing placeholder is removed. Otherwise it is
        // inserted at row 0 or at the end, or moved there if found elsewhere.
        if (!canAdd && currentIndex > -1)
        {
            _grid.Rows.RemoveAt(currentIndex);
            return;
        }

        if (canAdd)
        {
            if (currentIndex < 0)
            {
                targetIndex = atTop ? 0 : _grid.Rows.Count;
                _grid.Rows.Insert(targetIndex, _newRow);
            }
            else if (currentIndex != targetIndex)
            {
                _grid.Rows.RemoveAt(currentIndex);
                // After the removal the count has dropped by one, so Rows.Count is again the slot
                // after the last row.
                targetIndex = atTop ? 0 : _grid.Rows.Count;
                _grid.Rows.Insert(targetIndex, _newRow);
            }
            if (_newRow != null)
                _newRow.SetFlag(RowColFlags.ParentCollapsed, false);
        }
    }

    private int GetNewRowIndex()
    {
        // Checks the expected slot first and falls back to IndexOf. Returns -1 for an empty grid
        // or when the placeholder is absent.
        if (_grid.Rows.Count > 0)
        {
            int index = _grid.NewRowPosition == NewRowPosition.Top ? 0 : _grid.Rows.Count - 1;
            if (_grid.Rows[index] != _newRow)
                return _grid.Rows.IndexOf(_newRow);
            return index;
        }
        return -1;
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using C1.Util;
using C1.WPF;
using C1.WPF.FlexGrid;

// This class implements the editing logic for C1FlexGrid, handling start,
// commit and cancel editing, as well as keyboard shortcuts.
internal class CellEditController
{
	// owner grid
	C1FlexGrid _g;
	/// <summary>The active editor.</summary>
	FrameworkElement _editor;
	/// <summary>Cells used by the active editor.</summary>
	CellRange _editorRange;
	/// <summary>Whether the editor is in full edit mode (navigation keys stay in the editor).</summary>
	bool _editAllowInsertion;
	/// <summary>Validation error found while committing the edit.</summary>
	ValidationErrorEventArgs _edError;
	/// <summary>Whether typed text may start editing (false while a text composition is in progress).</summary>
	bool _useFastTextComposition = true;
	/// <summary>Used for fast text input optimization. Stores the text entered so far.</summary>
	string _fastTextInput;
	/// <summary>Used for fast text input optimization. Stores the selection when the text was typed.</summary>
	CellRange _fastTextRng;
	/// <summary>Stores the original value of the edited cell.</summary>
	object _fastTextOldValue;
	/// <summary>Whether the editor is being loaded into the cells.</summary>
	bool _isChangingEditor;

	#region ** initialization

	/// <summary>Initializes a new instance of the <see cref="CellEditController"/> class.</summary>
	internal CellEditController(C1FlexGrid g)
	{
		_g = g;
		_editorRange = CellRange.Empty;
		CommitOnFocusLoss = true;

		// edit support
		_g.LostFocus += EditLostFocus;
		_g.SelectionChanging += EditSelectionChanging;
		_g.KeyDown += EditKeyDown;
		_g.KeyUp += EditKeyUp;
		_g.DoubleClick += EditDblClick;
		_g.TextInput += grid_TextInput;
		_g.PreviewKeyDown += EditPreviewKeyDown;

		TextCompositionManager.AddTextInputStartHandler(_g, OnTextInputStart);
		TextCompositionManager.AddPreviewTextInputUpdateHandler(_g, OnPreviewTextInputUpdate);
		_g.ScrollPositionChanging += OnScrollPositionChanging;
	}
	#endregion

	#region ** object model

	/// <summary>Gets a value indicating whether the editor is being loaded into the cells.</summary>
	internal bool IsLoadingEditor
	{
		get { return _isChangingEditor; }
		private set { _isChangingEditor = value; }
	}

	/// <summary>Starts editing a given cell.</summary>
	/// <param name="fullEdit">Whether the editor is put in full edit mode, where navigation keys stay in the editor.</param>
	/// <param name="row">index of row that contains the cell to be edited.</param>
	/// <param name="col">index of column that contains the cell to be edited.</param>
	/// <returns><c>True</c> if the cell enters edit mode, <c>false</c> otherwise.</returns>
	public bool BeginEdit(bool fullEdit, int row, int col)
	{
		// Any edit already in progress must end first; if committing it fails (for example a
		// validation error), no new edit starts.
		if (!EndEdit(false))
			return false;
		var rng = new CellRange(row, col);
		if (!_g.IsRangeInBounds(rng))
			return false;

		// adjust range to skip over merged cells
		CellRange rngv = _g.GetMergedCellRange(_g.Cells, rng);
		row = rngv.Row;
		col = rngv.Column;

		// can't edit => get out
		if (!CanEditCell(row, col))
			return false;

		// remember the row to detect rows replaced by event handlers
		var rowObj = _g.Rows[row];

		// Unlocked so the BeginningEdit handlers and the Select call below can change the
		// selection; it is locked again only when the edit is cancelled.
		_g.IsSelectionLocked = false;

		var e = new CellEditEventArgs(_g.Cells, rngv, null, false);
		_g.OnBeginningEdit(e);
		if (e.Cancel)
		{
			_g.IsSelectionLocked = true;
			return false;
		}

		// select cell before editing
		var sel = _g.Selection;
		if (sel.Row != row || sel.Column != col)
			_g.Select(row, col, false);

		// ensure the target cell is visible
		_g.ScrollIntoView(row, col);

		// event handlers may remove or insert rows so we need to revalidate
		if (!CanEditCell(row, col))
			return false;

		// Handlers and scrolling can swap the row object at this index; editing goes on only if
		// the new row holds the item currently being added.
		if (!ReferenceEquals(rowObj, _g.Rows[row]))
		{
			// if replaced while being added, don't continue
			var euiv = _g.CollectionView as IEditableCollectionView;
			if (euiv == null || _g.Rows[row].DataItem != euiv.CurrentAddItem)
				return false;
		}

		// begin editing
		var cvItem = _g.Rows[row].DataItem;
		// The data item is put into edit mode only for single-cell edits; multi-cell edits write
		// through the grid indexer in EndEdit instead.
		if (cvItem != null && rngv.IsSingleCell)
		{
			// start editing the item
			var cv = _g.CollectionView as IEditableCollectionView;
			if (cv != null && cv.CurrentEditItem != cvItem)
			{
				cv.EditItem(cvItem);
				// IEditableCollectionView.EditItem may remove or insert rows so we need to revalidate
				if (!CanEditCell(row, col))
					return false;
			}
		}

		// create new editor
		var factory = _g.GetCellFactory();
		_editor = factory.CreateCellEditor(_g, CellType.Cell, rngv);

		// autocompletion of text entries if autocompletion is enabled and the editor is a combobox
		if (_g.AutoComplete)
		{
			var cbEditor = Util.GetFirstChildOfType<C1FlexComboBox>(_editor);
			// Auto-completion lists are attached only to combo boxes that don't already have their
			// own drop-down list.
			if (cbEditor != null && !cbEditor.CanDropDown())
			{
				SetAutoCompletion(row, col, cbEditor);
			}
		}

		if (_editor != null)
		{
			// raise event
			e = new CellEditEventArgs(_g.Cells, rngv, _editor, false);
			_g.OnPrepareCellForEdit(e);

			// update flag
			_editorRange = rngv;
			_editAllowInsertion = fullEdit;

			// show the editor
			IsLoadingEditor = true;
			_g.Cells.ShowCellEditor(_editor, _editorRange);
			IsLoadingEditor = false;

			// connect key handlers
			_editor.PreviewKeyDown += EditorTunnel;
			_editor.KeyDown += EditorBubble;
			SetFocusOnEditor();
		}

		// remember edited value (for Undo)
		_fastTextOldValue = _g.Rows[row][col];

		// done
		return _editor != null;
	}
	void SetAutoCompletion(int row, int col, C1FlexComboBox cbEditor)
	{
		// strings available first
		Type dataType = TypeEx.GetNonNullableType(_g.Columns[col].DataType);
		// dataType is null when the column has no data type set.
		bool isEnum = dataType != null && dataType.IsEnum;
		if (dataType == null ||
			dataType == typeof(object) ||
			dataType == typeof(string) ||
			isEnum)
		{
			int rows = _g.Rows.Count;
			// collect existing distinct values
			var d = new Dictionary<string, bool>(System.StringComparer.OrdinalIgnoreCase);
			// Collects up to 100 distinct values (case-insensitive), walking upward from the row
			// just above the edited one and wrapping around. With 5 rows and row 2 the order is 1,
			// 0, 4, 3, 2.
			for (int r = 0; r < rows && d.Count < 100; r++)
			{
				int rv = (rows + row - r - 1) % rows;
				object val = _g[rv, col];
				if (val != null)
				{
					d[val.ToString()] = true; // collect unique values
				}
			}
			if (d.Count > 0)
			{
				cbEditor.DropDownItems = d.Keys;
				// The suggestion list is used for auto-completion only; the drop-down button stays
				// off.
				cbEditor.IsDropDownEnabled = false;
			}
		}
	}

	/// <summary>Gets a reference to the active editor, or null if the grid is not in edit mode.</summary>
	public FrameworkElement ActiveEditor
	{
		get { return _editor; }
	}

	/// <summary>Gets a <see cref="CellRange"/> with the range of cells being edited.</summary>
	public CellRange EditRange
	{
		get { return _editorRange; }
	}

	/// <summary>Determines whether the grid can edit the cells in a given row and column.</summary>
	/// <returns>True if the cells can be edited, false otherwise.</returns>
	/// <param name="row">Index of the row that contains the cell to be edited.</param>
	/// <param name="col">Index of the column that contains the cell to be edited.</param>
	public bool CanEditCell(int row, int col)
	{
		// check arguments
		if (_g.IsReadOnly)
			return false;
		// Out-of-range indices return false instead of throwing, because BeginEdit calls this
		// again after handlers may have removed rows.
		if (row < 0 || col < 0 || row > _g.Rows.Count - 1 || col > _g.Columns.Count - 1)
			return false;

		// check read-only rows, columns and cells
		Column c = _g.Columns[col];
		if (c.IsReadOnly || _g.Rows[row].IsReadOnly)
			return false;
		Binding b = c.Binding;
		if (b != null)
		{
			// A column bound OneWay or OneTime can't push a value back to its source, so editing
			// it is refused.
			if (b.Mode == BindingMode.OneWay || b.Mode == BindingMode.OneTime)
				return false;
		}

		// OK to edit
		return true;
	}

	/// <summary>Moves the focus to the active editor and selects its text.</summary>
	void SetFocusOnEditor()
	{
		if (_editor != null)
		{
			// find item to focus
			var focusItem = Util.GetFirstChildOfType<Control>(_editor);
			if (focusItem != null)
			{
				// focus on item
				Util.SetFocus(focusItem);

				// select the text inside the editor
				TextBox tb = Util.GetFirstChildOfType<TextBox>(focusItem);
				if (tb != null)
				{
					tb.SelectAll();
				}
				// Focus is set again after the current dispatcher work finishes, because layout
				// may not be done when the editor is first shown.
				_g.Dispatcher.BeginInvoke((Action)(() =>
					{
						// move focus into the editor
						Util.SetFocus(focusItem);
						focusItem.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
					}));
			}
		}
	}
	#endregion

	#region ** editing

	// commit edited value into the grid
	/// <summary>
	/// Ends editing, committing or cancelling the pending edits in the grid.
	/// </summary>
	/// <returns>Returns false if an error occurred when committing the edited values.</returns>
	public bool EndEdit(bool cancel)
	{
		// mark validation error null to redetermine it's result
		_edError = null;
		bool refreshView = false;

		// Not editing counts as success, so callers such as BeginEdit can go ahead.
		if (_editor == null)
			return true;

		// cancel if the edited range is no longer valid
		if (!_g.IsRangeInBounds(_editorRange))
		{
			cancel = true;
		}
		var e = new CellEditEventArgs(_g.Cells, _editorRange, _editor, cancel);

		// allow validation before accepting value
		_g.OnCellEditEnding(e);
		// A handler may cancel the edit, but it can't undo a cancel caused by an out-of-range
		// edit.
		cancel |= e.Cancel;

		if (cancel)
		{
			// restore original value
			if (_g.IsRangeInBounds(_editorRange))
			{
				_g.Rows[e.Row].InvalidateErrors();
				if (_editorRange.IsSingleCell)
				{
					// Only a single cell gets its old value back; _fastTextOldValue holds just one
					// cell's value.
					_g[e.Row, e.Column] = _fastTextOldValue;
				}
			}
			// When a handler cancels after a validation error, the editor stays open with focus
			// and false is returned, so the selection does not move.
			if (e.Cancel && _edError != null)
			{
				if (Util.ContainsFocus(_g))
				{
					SetFocusOnEditor();
				}
				return false;
			}
		}
		else if (!_editorRange.IsSingleCell) // multicell edit - update the whole range
		{
			var value = Util.GetValueFromBindings(_editor);
			foreach (CellRange cr in _editorRange.Cells)
			{
				_g[cr.Row, cr.Column] = _g.GetCellValue(value, cr.Column);
			}
			// A refresh is needed only when the edited columns affect grouping, so that changed
			// rows move to their new groups.
			refreshView = CheckGrpOnEdit();
		}
		else if (_g.Columns[e.Column].Binding == null || _g.Rows[e.Row].DataItem == null)
		{
			// single-cell edit - update the cell value directly if there is no binding
			var value = Util.GetValueFromBindings(_editor);
			_g[e.Row, e.Column] = _g.GetCellValue(value, e.Column);
		}
		else // single cell with a data item
		{
			// update element's binding sources
			Util.UpdateBindingSource(_editor);
			// UpdateBindingSource may record a validation error in _edError; if so, the edit stays
			// open and focus goes back to the editor.
			if (_edError != null)
			{
				if (Util.ContainsFocus(_g))
				{
					SetFocusOnEditor();
				}
				return false;
			}

			_g.Rows[e.Row].InvalidateErrors();
		}

		_fastTextOldValue = null;

		// edit ended
		_g.OnCellEditEnded(e);

		// commit row edit
		if (_g.isEditingEnabled)
		{
			CommitRowEdit(cancel);
		}

		// clean up
		if (_editor != null) // maybe set to null after OnCellEditEnded
		{
			_editor.PreviewKeyDown -= EditorTunnel;
			_editor.KeyDown -= EditorBubble;
		}
		_editor = null;
		_g.Cells.Invalidate(_editorRange);
		_editorRange = CellRange.Empty;

		var col = e.Column > -1 && e.Column < _g.Columns.Count ? _g.Columns[e.Column] : null;
		_g.ResetColumnAggregates(col, false);

		var csView = _g.CollectionView;
		if (refreshView && csView != null)
		{
			// avoid interfering with the ongoing EditItem/AddNew session by refreshing the view
			var euiv = _g.CollectionView as IEditableCollectionView;
			// Refreshing the view while an item is being edited or added would break that session,
			// so the refresh is skipped then.
			if (euiv == null ||
				(!euiv.IsAddingNew && !euiv.IsEditingItem))
			{
				_g.EditingEnabled = true;
				// Exceptions thrown by Refresh are swallowed so that cleanup finishes;
				// EditingEnabled is switched back either way.
				try
				{
					csView.Refresh();
				}
				catch
				{
				}
				_g.EditingEnabled = false;
			}
		}

		// done
		return true;
	}

	/// <summary>
	/// Checks whether the view is grouped by any of the edited columns.
	/// </summary>
	bool CheckGrpOnEdit()
	{
		var csView = _g.CollectionView;
		if (csView != null && csView.GroupDescriptions != null)
		{
			foreach (GroupDescription grp in csView.GroupDescriptions)
			{
				var pgrp = grp as PropertyGroupDescription;
				if (pgrp == null)
				{
					// A grouping that isn't by a property can't be matched to columns, so any edit
					// is assumed to affect it.
					return true;
				}
				for (int ci = _editorRange.LeftColumn; ci <= _editorRange.RightColumn; ci++)
				{
					if (string.Equals(_g.Columns[ci].BoundPropertyName, pgrp.PropertyName, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	internal bool CommitRowEdit(bool cancel)
	{
		var cs = _g.CollectionView as IEditableCollectionView;
		// Column -1 stands for the whole row of the current selection.
		var rng = new CellRange(_g.Selection.Row, -1);
		var e = new CellEditEventArgs(_g.Cells, rng, _editor, cancel);
		// Nothing to commit unless the view has an edit or add in progress.
		if (cs != null && (cs.IsEditingItem || cs.IsAddingNew))
		{
			if (CommitItemEdit(cs, cancel, e))
			{
				ResetItemEditedStatus(e, rng);
			}
			else
			{
				return false;
			}
		}
		return true;
	}

	bool CommitItemEdit(IEditableCollectionView cs, bool cancel, CellEditEventArgs e)
	{
		_g.OnRowEditEnding(e);
		if (e.Cancel)
		{
			return false;
		}
		if (cs.IsEditingItem)
		{
			try
			{
				// EditingEnabled stays true only while the view commits or cancels, and the
				// finally block resets it even if that throws.
				_g.EditingEnabled = true;
				// A cancel that the view can't carry out falls through to a commit.
				if (cancel && cs.CanCancelEdit)
				{
					// cancel edit
					cs.CancelEdit();
				}
				else
				{
					// commit edit
					cs.CommitEdit();
				}
			}
			finally
			{
				_g.EditingEnabled = false;
			}
		}
		return true;
	}

	void ResetItemEditedStatus(CellEditEventArgs e, CellRange rng)
	{
		_g.OnRowEditEnded(e);
		if (_g.CollectionView != null && _g.ShowErrors)
		{
			_g.Cells.Invalidate(new CellRange(rng.Row, -1));
			_g.RowHeaders.Invalidate(new CellRange(rng.Row, -1));
		}
	}

	/// <summary>
	/// Ends the cell edit and then the row edit.
	/// </summary>
	/// <returns>Returns false if the cell edit could not be ended.</returns>
	internal bool FinishEditing(bool cancel)
	{
		if (!EndEdit(cancel))
			return false;
		CommitRowEdit(cancel);
		return true;
	}

	// stop editing when the selection changes
	void EditSelectionChanging(object sender, CellRangeEventArgs e)
	{
		// user changed selected row? exit edit mode
		if (e.Row != _g.Selection.Row && e.Row > -1)
		{
			if (!FinishEditing(false))
			{
				e.Cancel = true;
				return;
			}
		}
		else if (_editor != null)
		{
			// stop editing but don't change the selection
			EndEdit(false);
		}
	}

	#endregion

	#region ** key and mouse handling

	bool _editHandleLostFocus;

	// stop editing if the grid loses focus (say the user clicks a button on the form)
	/// <summary>Handles a <see cref="UIElement.LostFocus"/> event.</summary>
	void EditLostFocus(object sender, RoutedEventArgs e)
	{
		// Focus moving to a child such as the editor still counts as inside the grid and doesn't
		// commit.
		if (CommitOnFocusLoss && !Util.ContainsFocus(_g))
		{
			FinishEditing(false);
		}
	}

	// start editing when the user double-clicks the selected cell
	void EditDblClick(object sender, RoutedEventArgs e)
	{
		// get the cell that was clicked
		HitTestInfo ht = _g.HitTest(e);
		if (ht.CellType == CellType.Cell)
		{
			// if this is a double-click on the selected cell, start editing it
			CellRange rng = _g.Selection;
			if (ht.CellRange.Row == rng.Row && ht.CellRange.Column == rng.Column)
			{
				// A double-click inside the cells already being edited doesn't restart the edit.
				if (!_g.EditorRange.IsValid || !ht.CellRange.Contains(_g.EditorRange))
				{
					if (_g.Rows[ht.CellRange.Row] is DetailRow) // don't edit detail rows
						return;
					// prevent the keydown/up events from starting another edit
					C1InputEventArgs.SetIsHandled(e, true);

					// start editing
					BeginEdit(true, rng.Row, rng.Column);
				}
			}
		}
	}

	/// <summary>
	/// Gets or sets whether editing is committed when the grid loses focus.
	/// </summary>
	internal bool CommitOnFocusLoss
	{
		get
		{
			return _editHandleLostFocus;
		}
		set
		{
			_editHandleLostFocus = value;
		}
	}

	#endregion

	#region ** private

	// handle keys while editing
	void EditKeyDown(object sender, KeyEventArgs e)
	{
		CellRange rng = _g.Selection;
		switch (e.Key)
		{
			case Key.Escape:
				_fastTextInput = "";            // clear type-ahead
				_useFastTextComposition = true;
				var cv = _g.CollectionView as IEditableCollectionView;
				// While a new row is being added, Escape discards the whole new item instead of
				// just the cell edit.
				if (cv != null && cv.IsAddingNew)
				{
					cv.CancelNew();
					e.Handled = true;
				}
				else if (cv != null && cv.IsEditingItem)
				{
					e.Handled = FinishEditing(true);
				}
				break;

			case Key.F2:
				// start editing a cell
				if (_g.IsRangeInBounds(rng))
				{
					e.Handled = BeginEdit(true, rng.Row, rng.Column);
				}
				break;

			default:
				// Only plain character keys aimed at the grid itself start an edit; Ctrl
				// combinations are left for shortcuts.
				if (IsCharacterKey(e) && ActiveEditor == null && e.OriginalSource == _g && !ShortcutKeys.IsControlDown())
				{
					// start editing when the user types a character
					_g.StartEditing(false);
					var tb = Util.GetFirstChildOfType<TextBox>(_editor);
					if (tb != null)
					{
						Util.SetFocus(tb);
						tb.SelectAll();
					}
					else if (e.Key == Key.Space) // make spacebar toggle check boxes
					{
						var chkEditor = Util.GetFirstChildOfType<CheckBox>(_editor);
						if (chkEditor != null)
						{
							// A null (indeterminate) check state becomes checked.
							chkEditor.IsChecked = chkEditor.IsChecked.HasValue ? !chkEditor.IsChecked.Value : true;
						}
					}
				}
				break;
		}
	}

	// handle keys while editing
	void EditKeyUp(object sender, KeyEventArgs e)
	{
		// stop editing with user commits
		switch (e.Key)
		{
			case Key.Return:
				if (!_g.IsFocusPending)
				{
					// Setting SelectedItem to null and back forces the grid selection and the
					// view's current item to match again.
					if (_g.CollectionView != null && _g.CollectionView.CurrentItem != _g.SelectedItem)
					{
						var oldValue = _g.SelectedItem;
						_g.SelectedItem = null;
						_g.SelectedItem = oldValue;
					}

					if (e.OriginalSource != _g)
					{
						var rng = _g.Selection;

						Util.SetFocus(_g);
						_g.RaiseKeyDown(e);

						// The row is committed only when Enter didn't move to another row; moving
						// rows already committed it through EditSelectionChanging.
						if (_g.KeyActionEnter != KeyAction.None && _g.KeyActionEnter != KeyAction.MoveAcross && _g.KeyActionEnter != KeyAction.MoveAcrossOut)
						{
							// only commit if the key didn't cause navigation
							if (rng.Row == _g.Selection.Row)
							{
								FinishEditing(false);
								// The index is clamped because committing can remove the row, for
								// example when a new row is cancelled.
								rng.Row = Math.Min(rng.Row, _g.Rows.Count - 1);
								_g.Select(rng, true);
								Util.SetFocus(_g);
							}
						}
						if (_g.KeyActionEnter == KeyAction.None)
						{
							EndEdit(false);
						}
					}
				}
				_g.IsFocusPending = false;
				break;

			case Key.System:
				_g.IsFocusPending = false;
				break;
		}
	}

	static bool IsCharacterKey(KeyEventArgs e)
	{
		// A-Z, 0-9 and numpad digits follow each other in the Key enum, so range checks cover
		// them.
		if (e.Key >= Key.A && e.Key <= Key.Z ||
			e.Key >= Key.D0 && e.Key <= Key.D9 ||
			e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
		{
			return true;
		}

		if (e.Key == Key.Space ||
			(e.Key >= Key.Multiply && e.Key <= Key.Add) ||
			(e.Key >= Key.Subtract && e.Key <= Key.Divide))
		{
			return true;
		}

		if ((e.Key >= Key.Oem1 && e.Key <= Key.Oem2) ||
			(e.Key >= Key.Oem4 && e.Key <= Key.Oem7))
		{
			return true;
		}
		return false;
	}

	// let the grid handle navigation keys unless the editor is in full edit mode
	void EditorTunnel(object sender, KeyEventArgs e)
	{
		// PageUp through Down form one range in the Key enum: PageUp, PageDown, End, Home, Left,
		// Up, Right, Down.
		if (e.Key >= Key.PageUp && e.Key <= Key.Down && !_editAllowInsertion)
		{
			_g.Focus();
			_g.RaiseKeyDown(e);
			e.Handled = true;
		}
	}

	void EditorBubble(object sender, KeyEventArgs e)
	{
		switch (e.Key)
		{
			case Key.Tab:
				if (EndEdit(false))
				{
					Util.SetFocus(_g);
					_g.RaiseKeyDown(e);
					break;
				}
				// If the edit can't end, Tab is consumed so focus doesn't leave an invalid editor.
				e.Handled = true;
				break;

			case Key.Return:
				// Return is consumed here; committing is done in EditKeyUp.
				e.Handled = true;
				break;

			case Key.Escape:
				if (EndEdit(true))
				{
					e.Handled = true;
					Util.SetFocus(_g);
				}
				break;

			case Key.PageUp:
			case Key.PageDown:
			case Key.End:
			case Key.Home:
			case Key.Left:
			case Key.Up:
			case Key.Right:
			case Key.Down:
				if (!_editAllowInsertion && EndEdit(false))
				{
					Util.SetFocus(_g);
					_g.RaiseKeyDown(e);
				}
				e.Handled = true;
				break;

			case Key.F2:
				// toggle full edit mode
				e.Handled = true;
				_editAllowInsertion = !_editAllowInsertion;
				break;
		}
	}

	// start editing when the user starts an IME composition
	void EditPreviewKeyDown(object sender, KeyEventArgs e)
	{
		Key key = e.Key;
		var rng = _g.Selection;
		if (key == Key.ImeProcessed && _editor == null && rng.IsValid && _g.StartEditing(true, rng.Row, rng.Column))
		{
			// Runs pending background work now so the editor is in place before the IME
			// composition goes on.
			_g.Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Background);
		}
	}

	#region ** fast text composition event 

	// handle TextInput event to start edit when user types a printable string
	void grid_TextInput(object sender, TextCompositionEventArgs e)
	{
		_useFastTextComposition = true;
		string text = e.Text.Trim();
		// Trimmed control characters and blanks don't add anything to the typed text.
		if (text.Length == 1 && text[0] <= ' ')
			text = string.Empty;
		_fastTextInput += text;

		// remember the selection to edit
		_fastTextRng = _g.Selection;

		// start editing later (to give key events a chance to kick-in)
		_g.Dispatcher.BeginInvoke((Action)(() => ApplyPendingText(e)));
	}

	// start editing and copy the typed text into the editor
	void ApplyPendingText(TextCompositionEventArgs e)
	{
		if (!_useFastTextComposition)
			return;
		if (!_g.IsSelectionLocked && _fastTextInput.Length > 0)
		{
			// The selection is put back to where the text was typed, because it may have moved
			// before this deferred call ran.
			_g.Selection = _fastTextRng;
			if (_g.ActiveEditor != null || _g.StartEditing(true))
			{
				var tb = Util.GetFirstChildOfType<TextBox>(_editor);
				if (tb != null)
				{
					tb.Text = _fastTextInput;
					tb.SelectionStart = _fastTextInput.Length;
					e.Handled = true;
					_g.IsFocusPending = false;
					_fastTextInput = "";
				}
			}
		}
	}

	// disable typed-text editing while a text composition is in progress
	private void OnTextInputStart(object sender, TextCompositionEventArgs e)
	{
		_useFastTextComposition = false;
	}

	private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
	{
		// Marks the pending composition so EditKeyUp leaves Return alone until it finishes.
		_g.IsFocusPending = true;
	}

	private void OnScrollPositionChanging(object sender, EventArgs e)
	{
		// A combo editor sits inside a Border; its drop-down is closed so it doesn't stay open
		// away from the scrolled cell.
		var cmb = _g.ActiveEditor as Border;
		var editor = cmb != null ? cmb.Child as C1FlexComboBox : null;
		if (editor != null)
		{
			editor.IsDroppedDown = false;
		}
	}
	#endregion ** end: fast text composition event 
	#endregion ** end: private 
}

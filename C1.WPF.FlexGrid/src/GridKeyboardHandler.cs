/*
 * Turns key presses on the grid into selection moves, group expand and collapse, clipboard copy
 * and paste, and select-all. HandleKeyDown reads the grid's selection and widens it to the merged
 * range on a group row with children. It then passes a row move and a column move, as
 * MoveDirection values, to the grid's RowStoreAccessor. Shift extends the selection, and
 * right-to-left flow swaps the meaning of Left and Right. Most keys are marked handled once they
 * act, so other keys pass on to other handlers.
 */
using System.Windows;
using System.Windows.Input;
using C1.WPF.FlexGrid;

internal class GridKeyboardHandler
{
	private C1FlexGrid grid;

	internal GridKeyboardHandler(C1FlexGrid grid)
	{
		this.grid = grid;
	}

	internal void HandleKeyDown(KeyEventArgs e)
	{
		CellRange selection = grid.Selection;
		// Does nothing when the selection is out of bounds or another handler already took the
		// key.
		if (!grid.IsRangeInBounds(selection) || e.Handled)
		{
			return;
		}
		bool isControlPressed = ShortcutKeys.IsControlDown();
		bool isShiftPressed = ShortcutKeys.IsShiftDown();
		GroupRow groupRow = grid.Rows[selection.Row] as GroupRow;
		// Widening to the merged group row range lets the Left and Right checks below use the
		// leftmost merged column.
		if (groupRow != null && groupRow.HasChildren)
		{
			selection = grid.GetMergedCellRange(grid.Cells, selection);
		}
		switch (e.Key)
		{
		case Key.Tab:
			// Tab acts only when KeyActionTab is neither the enum default nor None.
			if (grid.KeyActionTab != default(KeyAction) && grid.KeyActionTab != KeyAction.None)
			{
				ExecuteKeyAction(grid.KeyActionTab);
				e.Handled = true;
				// With MoveAcrossOut, if the selection did not change, the key is left unhandled
				// so normal focus navigation can take Tab out of the grid.
				if (grid.KeyActionTab == KeyAction.MoveAcrossOut && grid.Selection.Equals(selection))
				{
					e.Handled = false;
				}
			}
			break;
		case Key.Return:
			if (grid.KeyActionEnter != KeyAction.None)
			{
				_ = grid.Selection;
				// Unlike Tab, a default KeyActionEnter counts as MoveDown.
				ExecuteKeyAction((grid.KeyActionEnter == default(KeyAction)) ? KeyAction.MoveDown : grid.KeyActionEnter);
				grid.IsFocusPending = true;
				e.Handled = true;
			}
			break;
		case Key.Left:
			// At or left of the first visible column, Left collapses an expanded group row and
			// Right expands a collapsed one, instead of moving.
			if (groupRow != null && !groupRow.IsCollapsed && groupRow.HasChildren && selection.LeftColumn <= grid.Columns.FirstVisibleIndex)
			{
				groupRow.IsCollapsed = true;
			}
			else if (isControlPressed)
			{
				// In right-to-left layouts the column moves for Left and Right are swapped.
				if (grid.FlowDirection == FlowDirection.LeftToRight)
				{
					MoveSelection(MoveDirection.Anchor, MoveDirection.Unspecified, isShiftPressed, 0.0);
				}
				else
				{
					MoveSelection(MoveDirection.Anchor, MoveDirection.Alternate, isShiftPressed, 0.0);
				}
			}
			else if (grid.FlowDirection == FlowDirection.LeftToRight)
			{
				MoveSelection(MoveDirection.Anchor, MoveDirection.Advance, isShiftPressed, 0.0);
			}
			else
			{
				MoveSelection(MoveDirection.Anchor, MoveDirection.Stay, isShiftPressed, 0.0);
			}
			e.Handled = true;
			break;
		case Key.Up:
			if (isControlPressed)
			{
				MoveSelection(MoveDirection.Unspecified, MoveDirection.Anchor, isShiftPressed, 0.0);
			}
			else
			{
				MoveSelection(MoveDirection.Advance, MoveDirection.Anchor, isShiftPressed, 0.0);
			}
			e.Handled = true;
			break;
		case Key.Right:
			if (groupRow != null && groupRow.IsCollapsed && groupRow.HasChildren && selection.LeftColumn <= grid.Columns.FirstVisibleIndex)
			{
				groupRow.IsCollapsed = false;
			}
			else if (isControlPressed)
			{
				if (grid.FlowDirection == FlowDirection.LeftToRight)
				{
					MoveSelection(MoveDirection.Anchor, MoveDirection.Alternate, isShiftPressed, 0.0);
				}
				else
				{
					MoveSelection(MoveDirection.Anchor, MoveDirection.Unspecified, isShiftPressed, 0.0);
				}
			}
			else if (grid.FlowDirection == FlowDirection.LeftToRight)
			{
				MoveSelection(MoveDirection.Anchor, MoveDirection.Stay, isShiftPressed, 0.0);
			}
			else
			{
				MoveSelection(MoveDirection.Anchor, MoveDirection.Advance, isShiftPressed, 0.0);
			}
			e.Handled = true;
			break;
		case Key.Down:
			if (isControlPressed)
			{
				MoveSelection(MoveDirection.Alternate, MoveDirection.Anchor, isShiftPressed, 0.0);
			}
			else
			{
				MoveSelection(MoveDirection.Stay, MoveDirection.Anchor, isShiftPressed, 0.0);
			}
			e.Handled = true;
			break;
		case Key.Prior:
			// Page Up and Page Down use the vertical scrollbar's LargeChange as the page size.
			MoveSelection(MoveDirection.Extreme, MoveDirection.Anchor, isShiftPressed, grid.VerticalScrollBarPart2.LargeChange);
			e.Handled = true;
			break;
		case Key.Next:
			MoveSelection(MoveDirection.Retreat, MoveDirection.Anchor, isShiftPressed, grid.VerticalScrollBarPart2.LargeChange);
			e.Handled = true;
			break;
		case Key.Home:
			MoveSelection(MoveDirection.Anchor, MoveDirection.Unspecified, isShiftPressed, 0.0);
			e.Handled = true;
			break;
		case Key.End:
			MoveSelection(MoveDirection.Anchor, MoveDirection.Alternate, isShiftPressed, 0.0);
			e.Handled = true;
			break;
		case Key.C:
		// Ctrl+C and Ctrl+Insert copy; Shift+Insert pastes.
		case Key.Insert:
			if (isControlPressed)
			{
				CopyToClipboard(e);
			}
			else if (isShiftPressed && e.Key == Key.Insert)
			{
				PasteFromClipboard(e);
			}
			break;
		case Key.Delete:
			if (isControlPressed)
			{
				CopyToClipboard(e);
			}
			break;
		case Key.X:
			if (isControlPressed)
			{
				CopyToClipboard(e);
			}
			break;
		case Key.V:
			if (isControlPressed)
			{
				PasteFromClipboard(e);
			}
			break;
		case Key.A:
			if (isControlPressed)
			{
				grid.SelectAll();
				e.Handled = true;
			}
			break;
		}
	}

	private void CopyToClipboard(KeyEventArgs e)
	{
		// When the matching clipboard mode is None, nothing is copied or pasted and the key stays
		// unhandled.
		if (grid.ClipboardCopyMode != ClipboardCopyMode.None)
		{
			grid.Copy();
			e.Handled = true;
		}
	}

	private void PasteFromClipboard(KeyEventArgs e)
	{
		if (grid.ClipboardPasteMode != ClipboardCopyMode.None)
		{
			grid.Paste();
			e.Handled = true;
		}
	}

	private void ExecuteKeyAction(KeyAction action)
	{
		switch (action)
		{
		case KeyAction.MoveDown:
			MoveSelection(MoveDirection.Stay, MoveDirection.Anchor, false, 0.0);
			break;
		case KeyAction.MoveAcross:
		case KeyAction.MoveAcrossOut:
			// With Shift held the move uses First, otherwise Last. The selection is never extended
			// here.
			if (ShortcutKeys.IsShiftDown())
			{
				MoveSelection(MoveDirection.Anchor, MoveDirection.First, extend: false, 0.0);
			}
			else
			{
				MoveSelection(MoveDirection.Anchor, MoveDirection.Last, extend: false, 0.0);
			}
			break;
		}
	}

	private void MoveSelection(MoveDirection rowMove, MoveDirection columnMove, bool extend, double pageSize)
	{
		// Every move goes through the grid's row store accessor, which applies the direction pair
		// and the page size.
		grid.RowStoreAccessor.MoveSelection(rowMove, columnMove, extend, pageSize);
	}
}

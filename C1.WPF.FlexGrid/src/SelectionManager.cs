/*
 * Keeps the grid's one selection range and applies changes to it. SetSelectionRange shapes a
 * requested range through ClipToView for the current SelectionMode and raises the changing and
 * changed events. It then repaints only the cells that GetChangedCells reports, plus the row and
 * column headers. Repainting asks the cell factory for a fresh template cell and copies that
 * cell's brush values onto the live element. MoveSelection turns keyboard directions into a new
 * range via GetCurrentSelection and the row and column collections, and in ListBox mode each row's
 * Selected flag mirrors the range; the GridExtensions helpers read the actual size of fixed grid
 * rows and columns by index.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using C1.WPF.FlexGrid;
using SelectionMode = C1.WPF.FlexGrid.SelectionMode;

// Selection manager.
// Handles mouse and keyboard selection.
// Maintains a single selection range including any number of cells.
// Fires the SelectionChanged event, paints the cells, and 
// updates rows' Selected property in ListBox mode.
internal class SelectionManager
{
	C1FlexGrid _g;
	/// <summary>
	/// Row -1 means no row is selected at first.
	/// </summary>
	CellRange _sel = new CellRange(-1, 0);
	SelectionMode _smode = SelectionMode.CellRange;
	/// <summary>
	/// Shared map reused by GetChangedCells; it is cleared on each call, so its keys must be read
	/// before the next call.
	/// </summary>
	CellElementMap _chgd = new CellElementMap();
#pragma warning disable 1591
	internal SelectionManager(C1FlexGrid grid)
	{
		_g = grid;
		// Cached from the grid once; later changes go through the SelectionMode setter.
		_smode = _g.SelectionMode;
	}
	public SelectionMode SelectionMode
	{
		get
		{
			return _smode;
		}
		set
		{
			if (value != _smode)
			{
				// Leaving ListBox mode clears every row's Selected flag so no stale row highlights
				// remain.
				if (_smode == SelectionMode.ListBox)
				{
					foreach (Row row in _g.Rows)
					{
						row.Selected = false;
					}
				}
				_smode = value;
				_g.Invalidate();
			}
		}
	}
	public CellRange SelectionRange 
	{
		get
		{
			return _sel;
		}
		set
		{
			// Setting the property always scrolls the new anchor into view.
			SetSelectionRange(value.Row, value.Column, value.Row2, value.Column2, true);
		}
	}
	public void SetSelectionRange(int row, int col, int row2, int col2, bool bShow)
	{
		CellRange old = _sel;
		CellRange sel = new CellRange(row, col, row2, col2);

		// The range is shaped for the mode without view clipping; in Row mode, for example,
		// (3,2)-(5,4) becomes (3,2)-(3,4).
		sel = ClipToView(sel, false);
		if (sel == _sel)
		{
			if (bShow)
			{
				// An unchanged range raises no events and repaints nothing; it only scrolls when
				// asked.
				_g.ScrollIntoView(sel.Row, sel.Column);
			}
			return;
		}

		CellRangeEventArgs e = new CellRangeEventArgs(_g.Cells, sel);
		_g.OnSelectionChanging(e);
		if (e.Cancel)
		{
			return;
		}

		// While a cell editor is open the selection stays as it is, even though SelectionChanging
		// has already been raised.
		if (_g.ActiveEditor != null)
		{
			return;
		}

		// Rows are clamped to the last row index; with no rows both become -1.
		sel.Row = Math.Min(sel.Row, _g.Rows.Count - 1);
		sel.Row2 = Math.Min(sel.Row2, _g.Rows.Count - 1);
		if (_g.CachedRowDetailsTemplate != null && _g.CachedRowDetailsVisibilityMode == DataGridRowDetailsVisibilityMode.VisibleWhenSelected)
		{
			// Collapses details of the previously selected rows before expanding the new ones; the
			// check on old.BottomRow skips rows that were removed since.
			if (old.IsValid && old.BottomRow < _g.Rows.Count)
			{
				for (int i = old.TopRow; i <= old.BottomRow; ++i)
				{
					RowWithDetails rowDetails = _g.Rows[i] as RowWithDetails;
					if (rowDetails != null)
					{
						rowDetails.IsCollapsed = true;
					}
				}
			}

			for (int i = sel.TopRow; i <= sel.BottomRow; ++i)
			{
				RowWithDetails rowDetails = _g.Rows[i] as RowWithDetails;
				if (rowDetails != null)
				{
					rowDetails.IsCollapsed = false;
				}
			}
		}

		// The new range is stored before the ListBox flags, SyncSelection and the header updates
		// run, since those read the manager's current range.
		_sel = sel;
		if (_smode == SelectionMode.ListBox)
		{
			RowCollection rows = _g.Rows;
			for (int i = 0; i < rows.Count; ++i)
			{
				// Every row is written, so rows outside the range lose the flag.
				rows[i].SetFlags(RowColFlags.Selected, sel.ContainsRow(i));
			}
		}

		_g.SyncSelection(false);

		if (bShow)
		{
			_g.ScrollIntoView(sel.Row, sel.Column);
		}

		// Only cells whose painted state can differ are refreshed, not the whole grid.
		foreach (CellRange cells in GetChangedCells(old, sel).Keys)
		{
			RefreshCells(cells);
		}

		// Headers are updated only when the range's columns or rows lie within the collections.
		if (_sel.Column >= 0 && _sel.Column2 < _g.Columns.Count)
		{
			UpdateSelectionHeader(true);
		}
		if (_sel.Row >= 0 && _sel.Row2 < _g.Rows.Count)
		{
			UpdateSelectionHeader(false);
		}

		_g.UpdateMarquee();

		// The same event args given to SelectionChanging are passed on.
		_g.OnSelectionChanged(e);
	}

	// Update Row's Selected property when grid is in ListBox mode
	public void SelectRowsInRange()
	{
		if (_smode == SelectionMode.ListBox)
		{
			// The bounds test sits in the loop condition, so the loop stops at the first
			// out-of-range index; a top row of -1 selects nothing. Rows outside the range are not
			// cleared.
			for (int i = _sel.TopRow; i <= _sel.BottomRow && (i > -1 && i < _g.Rows.Count); ++i)
			{
				_g.Rows[i].Selected = true;
			}
		}
	}
	// Refresh a cell that may be invalidated elsewhere.
	public void RefreshCells(CellRange cells)
	{
		// Ranges not within the grid are skipped entirely.
		if (_g.IsRangeInBounds(cells))
		{
			foreach (CellRange cell in cells.Cells)
			{
				CellRange rgItemCol = _g.GetMergedCellRange(_g.Cells, cell);

				// Hidden single cells are skipped, but a merged range is refreshed even when its
				// anchor row or column is hidden.
				if ((!_g.Columns[rgItemCol.Column].IsVisible 
					|| !_g.Rows[rgItemCol.Row].IsVisible) && rgItemCol.IsSingleCell)
				{
					continue;
				}

				// Only cells on screen, or in the frozen rows or columns, have elements that need
				// updating.
				if (_g.ViewRange.Intersects(rgItemCol) || rgItemCol.Row < _g.Rows.Frozen
					|| rgItemCol.Column < _g.Columns.Frozen)
				{
					ICellFactory cf = _g.GetCellFactory();
					// A new cell is built as a template with the current selection state, its
					// brushes are copied onto the existing element, and the template is then
					// disposed.
					Border template = cf.CreateCell(_g, CellType.Cell, rgItemCol) as Border;

					if (template != null)
					{
						Border target = _g.Cells.GetCellElement(rgItemCol) as Border;
						if (target != null)
						{
							CopyCellAttributes(target, template);
						}
						cf.DisposeCell(_g, CellType.Cell, template);
					}
				}
			}
		}
	}
	// Updates cell attributes (copies local brush values from the template cell)
	private void CopyCellAttributes(DependencyObject target, DependencyObject source)
	{
		// Copying needs matching element types, since the dependency properties are found by
		// reflecting on the target type.
		if (source == null || target == null || source.GetType() != target.GetType())
		{
			return;
		}

		Type baseClass = target.GetType();
		// Without FlattenHierarchy only static fields declared on the type itself are found;
		// Polygon targets also get inherited fields.
		var flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static;
		if (typeof(System.Windows.Shapes.Polygon).IsAssignableFrom(baseClass))
		{
			flags |= System.Reflection.BindingFlags.FlattenHierarchy;
		}
		foreach (var info in baseClass.GetFields(flags))
		{
			var dp = info.GetValue(null) as DependencyProperty;
			if (dp != null)
			{
				Brush localValue = source.ReadLocalValue(dp) as Brush;
				if (localValue != null)
				{
					target.SetValue(dp, localValue);
				}
				else
				{
					// When the template has no local brush, a local brush left on the target is
					// cleared so it falls back to its style or default.
					localValue = target.ReadLocalValue(dp) as Brush;
					if (localValue != null)
					{
						target.ClearValue(dp);
					}
				}
			}
		}

		// The walk goes down through Border children, and through Panel children only when both
		// panels have the same child count, pairing children by index.
		if (source is Border && target is Border)
		{
			CopyCellAttributes(((Border)target).Child, ((Border)source).Child);
		}
		else if (source is Panel && target is Panel)
		{
			var sourceChildren = ((Panel)source).Children;
			var targetChildren = ((Panel)target).Children;
			if (sourceChildren.Count == targetChildren.Count)
			{
				for (int i = 0; i < sourceChildren.Count; i++)
				{
					CopyCellAttributes(targetChildren[i], sourceChildren[i]);
				}
			}
		}
	}
	void UpdateSelectionHeader(bool bCol)
	{
		// bCol picks the column header panel and brushes; otherwise the row headers are used.
		GridPanel panel = bCol ? _g.ColumnHeaders: _g.RowHeaders;
		Brush headerBk = bCol ? _g.CachedColumnHeaderBackgroundBrush : _g.CachedRowHeaderBackgroundBrush;
		Brush headerFocusBk = bCol ? _g.CachedColumnHeaderSelectedBackgroundBrush: _g.CachedRowHeaderSelectedBackgroundBrush;

		// Without a selected-header brush the headers are left unchanged.
		if (headerFocusBk == null)
		{
			return;
		}

		// Lays out the panel first so its children exist and match the current rows or columns.
		panel.UpdateLayout();

		foreach (object obj in panel.Children)
		{
			Border c = obj as Border;
			if (c == null)
			{
				continue;
			}

			CellRange cr = new CellRange(c);
			// A row header in column 0 showing a validation error keeps its error styling and is
			// not repainted.
			if (!bCol && cr.Column == 0 && _g.ShowErrors && _g.ErrorStyle != null && _g.IsRangeInBounds(cr) 
				&& !string.IsNullOrEmpty(_g.Rows[cr.Row].GetErrors(null)))
			{
				continue;
			}

			RowCol rc;
			if (bCol)
			{
				// The header cell is widened to its whole column, starting at row -1, so
				// GetSelectedState tests it as a header against the selection.
				cr.Row = -1;
				cr.Row2 = _g.Rows.Count - 1;
				rc = _g.Columns[cr.Column];
			}
			else
			{
				cr.Column = -1;
				cr.Column2 = _g.Columns.Count - 1;
				rc = _g.Rows[cr.Row];
			}

			// Unselected headers use their own HeaderBackground, falling back to the panel's
			// default brush.
			c.Background = GetSelectedState(cr) != SelectedState.None ? headerFocusBk : rc.HeaderBackground ?? headerBk;
		}
	}
	// Determine whether a CellRange (usually in the Header panel) should have its 
	// selected state set or not.
	public SelectedState GetSelectedState(CellRange cr)
	{
		// Uses the grid's current selection, not the range passed in.
		CellRange sel = _g.Selection;
		if (cr.Contains(sel.Row, sel.Column))
		{
			// The range holding the anchor cell gets the Cursor state.
			return SelectedState.Cursor;
		}
		if (_g.Rows.IsItemSelected(cr.Row) || _g.Columns.IsItemSelected(cr.Column))
		{
			return SelectedState.Selected;
		}

		// work in logical coordinates, to make things simpler
		sel = ClipToView(sel, true);

		// A header cell (row or column below 0) is Selected when the clipped selection covers its
		// column or row.
		if (cr.Row < 0 && sel.ContainsColumn(cr.Column) || cr.Column < 0 && sel.ContainsRow(cr.Row))
		{
			return SelectedState.Selected;
		}

		// In ListBox mode non-header cells get their state from the row flags checked above, not
		// from this range.
		if (_smode == SelectionMode.ListBox)
		{
			return SelectedState.None;
		}

		// other cells just need to intersect
		return cr.Intersects(sel) ? SelectedState.Selected : SelectedState.None;
	}
	/// <summary>
	/// Handles arrow/page/home/end keys for moving within the current selection range.
	/// </summary>
	/// <param name="moveVertical">Vertical movement.</param>
	/// <param name="moveHorizontal">Horizontal movement.</param>
	/// <param name="extend">Whether movement extends current selection.</param>
	/// <param name="pageSize">Height/Width for page up/down movement.</param>
	public void MoveSelection(MoveDirection moveVertical, MoveDirection moveHorizontal, bool extend, double pageSize)
	{
		// Last and First wrap across rows when the column cannot move further; all other
		// directions move row and column independently.
		RowCollection rows = _g.Rows;
		ColumnCollection cols = _g.Columns;
		CellRange sel = GetCurrentSelection(moveVertical, moveHorizontal, extend);

		if (moveHorizontal == MoveDirection.Last)
		{
			int newCol = cols.GetNextSelectableIndex(sel.Column, MoveDirection.Stay, pageSize);
			int newRow = sel.Row;
			// An unchanged column means the end of the row was reached, so the row is moved; if it
			// grew, the column is computed again starting from index 0.
			if (newCol == sel.Column)
			{
				newRow = rows.GetNextSelectableIndex(newRow, MoveDirection.Stay, pageSize);
				if (newRow > sel.Row)
				{
					newCol = cols.GetNextSelectableIndex(0, MoveDirection.Stay, pageSize);
					newCol = cols.GetNextSelectableIndex(newCol, MoveDirection.Advance, pageSize);
				}
			}
			_g.Select(newRow, newCol, true);
		}
		else if (moveHorizontal == MoveDirection.First)
		{
			int newCol = cols.GetNextSelectableIndex(sel.Column, MoveDirection.Advance, pageSize);
			int newRow = sel.Row;
			if (newCol == sel.Column)
			{
				newRow = rows.GetNextSelectableIndex(newRow, MoveDirection.Advance, pageSize);
				// If the row index fell, the column is computed again starting from the last
				// column.
				if (newRow < sel.Row)
				{
					newCol = cols.GetNextSelectableIndex(cols.Count - 1, MoveDirection.Advance, pageSize);
					newCol = cols.GetNextSelectableIndex(newCol, MoveDirection.Stay, pageSize);
				}
			}
			_g.Select(newRow, newCol, true);
		}
		else
		{
			int newRow = rows.GetNextSelectableIndex(sel.Row, moveVertical, pageSize);
			int newCol = cols.GetNextSelectableIndex(sel.Column, moveHorizontal, pageSize);
			Point pt;
			if (extend)
			{
				CellRange old = _g.Selection;
				// Extending keeps the far corner of the old selection and moves the anchor.
				_g.Select(newRow, newCol, old.Row2, old.Column2, true);
			}
			else
			{
				_g.Select(newRow, newCol, true);
			}
			pt = _g.ScrollPosition;
			// Moving from the scrollable area into frozen rows or columns resets that scroll axis
			// to 0.
			if (sel.Row >= _g.Rows.Frozen && newRow < _g.Rows.Frozen)
			{
				pt.Y = 0.0;
			}
			if (sel.Column >= _g.Columns.Frozen && newCol < _g.Columns.Frozen)
			{
				pt.X = 0.0;
			}
			_g.ScrollPosition = pt;
		}
		// Focus returns to the grid only when no editor has it.
		if (_g.ActiveEditor == null)
		{
			C1.Util.Util.SetFocus(_g);
		}
	}
	/// <summary>
	/// Converts the specified range to the internal selection model.
	/// </summary>
	/// <param name="cr">The range to convert.</param>
	/// <param name="bScroll">Determines whether the range needs clipping.</param>
	/// <returns></returns>
	internal CellRange ClipToView(CellRange cr, bool bScroll)
	{
		// Cell mode keeps only the anchor cell; Row and Column modes collapse to one row or one
		// column. With bScroll, row modes span every column and column modes every row, e.g. Row
		// mode (3,2)-(5,4) with 10 columns becomes (3,0)-(3,9) before clipping.
		switch (_smode)
		{
			case SelectionMode.Cell:
				cr = new CellRange(cr.Row, cr.Column);
				break;

			case SelectionMode.Row:
				cr.Row2 = cr.Row;
				if (bScroll)
				{
					cr.Column = 0;
					cr.Column2 = _g.Columns.Count - 1;
				}
				break;

			case SelectionMode.RowRange:
			case SelectionMode.ListBox:
				if (bScroll)
				{
					cr.Column = 0;
					cr.Column2 = _g.Columns.Count - 1;
				}
				break;

			case SelectionMode.Column:
				cr.Column2 = cr.Column;
				if (bScroll)
				{
					cr.Row = 0;
					cr.Row2 = _g.Rows.Count - 1;
				}
				break;

			case SelectionMode.ColumnRange:
				if(bScroll)
				{
					cr.Row = 0;
					cr.Row2 = _g.Rows.Count - 1;
				}
				break;
		}

		// The view is stretched to index 0 when rows or columns are frozen, so frozen cells are
		// not clipped away.
		if (bScroll)
		{
			CellRange vw = _g.ViewRange;
			if (_g.Columns.Frozen > 0)
			{
				vw.Column = 0;
			}
			if (_g.Rows.Frozen > 0)
			{
				vw.Row = 0;
			}
			cr = cr.Intersection(vw);
		}

		return cr;
	}
	/// <summary>
	/// Widens a range until it takes in the whole of every merged cell it touches.
	/// </summary>
	/// <param name="cr">The range to widen.</param>
	/// <param name="bScroll">Whether the range is first put into the selection model and clipped to the view (see ClipToView).</param>
	internal CellRange GetUnifiedMergedRange(CellRange cr, bool bScroll)
	{
		// A range outside the grid is returned as it is after clipping.
		CellRange rng = ClipToView(cr, bScroll).Normalize();
		if (!_g.IsRangeInBounds(rng))
		{
			return rng;
		}
		bool grown = true;
		// Repeats until a pass adds nothing. Example: cell (2,2) merged over rows 1 to 3 grows to
		// (1,2)-(3,2), and the next pass checks the new edge rows.
		while (grown)
		{
			grown = false;
			CellRange next = rng;
			// only cells on the edges of the range can reach out of it
			for (int r = rng.TopRow; r <= rng.BottomRow; r++)
			{
				next = UnionValid(next, _g.GetMergedCellRange(_g.Cells, new CellRange(r, rng.LeftColumn)));
				next = UnionValid(next, _g.GetMergedCellRange(_g.Cells, new CellRange(r, rng.RightColumn)));
			}
			for (int c = rng.LeftColumn; c <= rng.RightColumn; c++)
			{
				next = UnionValid(next, _g.GetMergedCellRange(_g.Cells, new CellRange(rng.TopRow, c)));
				next = UnionValid(next, _g.GetMergedCellRange(_g.Cells, new CellRange(rng.BottomRow, c)));
			}
			next = next.Normalize();
			if (next != rng)
			{
				rng = next;
				grown = true;
			}
		}
		return rng;
	}
	static CellRange UnionValid(CellRange rng, CellRange other)
	{
		// Invalid merged ranges are ignored so they cannot widen the union.
		return other.IsValid ? rng.Union(other) : rng;
	}
	private CellElementMap GetChangedCells(CellRange current, CellRange newsel)
	{
		_chgd.Clear();

		// Both anchor cells are always included, because the Cursor state moves even when both
		// ranges hold them.
		_chgd[new CellRange(current.Row, current.Column)] = null;
		_chgd[new CellRange(newsel.Row, newsel.Column)] = null;

		// Only cells in one clipped range and not the other are added. Example: old (0,0)-(1,1)
		// and new (1,1)-(2,2) add (0,0), (0,1), (1,0), (1,2), (2,1), (2,2) and the anchors (0,0)
		// and (1,1).
		CellRange adjSel = ClipToView(current, true);
		CellRange newAdjSel = ClipToView(newsel, true);
		foreach (CellRange cr in adjSel.Cells)
		{
			if (!newAdjSel.Contains(cr))
			{
				_chgd[cr] = null;
			}
		}

		foreach (CellRange cr in newAdjSel.Cells)
		{
			if (!adjSel.Contains(cr))
			{
				_chgd[cr] = null;
			}
		}

		return _chgd;
	}
	private CellRange GetCurrentSelection(MoveDirection moveVertical, MoveDirection moveHorizontal, bool extend)
	{
		CellRange sel = _g.Selection;
		CellRange vSels = new CellRange(sel.Row, sel.Column);
		// Starts from the merged range that holds the anchor, so moving from a merged cell leaves
		// the whole merge.
		vSels = _g.GetMergedCellRange(_g.Cells, vSels);

		if (moveVertical == MoveDirection.Anchor)
		{
			vSels.Row = sel.Row;
		}
		else if (moveVertical == MoveDirection.Stay || moveVertical == MoveDirection.Last)
		{
			// Stay and Last start from the merge's bottom row, so moving down leaves from its last
			// row.
			vSels.Row = vSels.BottomRow;
		}

		if (moveHorizontal == MoveDirection.Anchor)
		{
			vSels.Column = sel.Column;
		}
		else if (moveHorizontal == MoveDirection.Stay || moveHorizontal == MoveDirection.Last)
		{
			// Stay and Last likewise start from the merge's rightmost column.
			vSels.Column = vSels.RightColumn;
		}
		return vSels;
	}
}


// helper extension methods
internal static class GridExtensions
{
	internal static double GetColumn1Width(this Grid g)
	{
		// Each helper reads a fixed index; the collection indexer throws if the Grid has fewer
		// definitions.
		return g.ColumnDefinitions[1].ActualWidth;
	}

	internal static double GetRow1Height(this Grid g)
	{
		return g.RowDefinitions[1].ActualHeight;
	}
	
	internal static double GetColumn2Width(this Grid g)
	{
		return g.ColumnDefinitions[2].ActualWidth;
	}

	internal static double GetRow2Height(this Grid g)
	{
		return g.RowDefinitions[2].ActualHeight;
	}

	internal static double GetRow3Height(this Grid g)
	{
		return g.RowDefinitions[3].ActualHeight;
	}
}

using System;
using System.ComponentModel;
using System.Reflection;

namespace C1.WPF.FlexGrid;

/// <summary>
/// Used as the default merge manager for
/// <see cref="T:C1.WPF.FlexGrid.C1FlexGrid" /> controls.
/// </summary>
/// <remarks>
/// You may inherit from this class to replace certain aspects of its behavior.
/// </remarks>
public class MergeManager : IMergeManager
{
	/// <summary>
	/// Gets a cell range that should be merged with a given cell range.
	/// </summary>
	/// <param name="grid">The flex grid parent of the cell panel.</param>
	/// <param name="cellType">The cell panel that contains the cells.</param>
	/// <param name="rng">Cell range for which to extend.</param>
	/// <returns>The extended cell range.</returns>
	public virtual CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange rng)
	{
		switch (cellType)
		{
		case CellType.Cell:
		{
			// An active editor's range wins so the cell being edited is not split or re-merged.
			if (grid.ActiveEditor != null && grid.EditorRange.Contains(rng))
			{
				return grid.EditorRange;
			}
			PropertyInfo propertyInfo = grid.GetChildItemsProperty();
			// Grids with child items never merge data cells.
			if (propertyInfo != null)
			{
				return rng;
			}
			return GetPanelMergedRange(grid, grid.Cells, rng);
		}
		case CellType.ColumnHeader:
			return GetPanelMergedRange(grid, grid.ColumnHeaders, rng);
		case CellType.RowHeader:
			return GetPanelMergedRange(grid, grid.RowHeaders, rng);
		case CellType.TopLeft:
			return GetPanelMergedRange(grid, grid.TopLeftCells, rng);
		case CellType.ColumnFooter:
			return GetPanelMergedRange(grid, grid.ColumnFooters, rng);
		default:
			return rng;
		}
	}

	/// <summary>
	/// Gets a cell range that should be merged with a given cell range.
	/// </summary>
	/// <param name="grid">The flex grid parent of the cell panel.</param>
	/// <param name="panel">The cell panel that contains the cells.</param>
	/// <param name="rng">Cell range for which to extend.</param>
	/// <returns>The extended cell range.</returns>
	private CellRange GetPanelMergedRange(C1FlexGrid grid, GridPanel panel, CellRange rng)
	{
		int row = rng.Row;
		int column = rng.Column;
		RowCollection rows = panel.Rows;
		ColumnCollection columns = panel.Columns;
		CellRange viewRange = panel.ViewRange;
		int rowCount = rows.Count;
		int columnCount = columns.Count;
		Row item = rows[row];
		// The new-row template and the item being added never merge, so the editing row stays a
		// single cell.
		if (item is NewRowTemplate)
		{
			return rng;
		}
		object currentAddItem = (grid.CollectionView as IEditableCollectionView)?.CurrentAddItem;
		if (currentAddItem != null && object.Equals(currentAddItem, item.DataItem))
		{
			return rng;
		}
		// Merging never crosses the frozen boundary: the view range is clamped to the frozen part
		// when the start cell is frozen.
		bool isFrozenColumn = columns.IsFrozen(column);
		if (isFrozenColumn)
		{
			viewRange.Column = 0;
			viewRange.Column2 = Math.Min(columns.Frozen - 1, columnCount - 1);
		}
		bool isFrozenRow = rows.IsFrozen(row);
		if (isFrozenRow)
		{
			viewRange.Row = 0;
			viewRange.Row2 = Math.Min(rows.Frozen - 1, rowCount - 1);
		}
		// Detail rows always span every column.
		if (item is DetailRow)
		{
			while (rng.Column > 0)
			{
				rng.Column--;
			}
			while (rng.Column2 < panel.Columns.Count - 1)
			{
				rng.Column2++;
			}
			return rng;
		}
		if (item is GroupRow)
		{
			// Group rows absorb empty neighbouring cells in columns without aggregates, stopping
			// at aggregate columns and the frozen edge.
			while (rng.Column > 0 && columns[rng.Column - 1].GroupAggregate == Aggregate.None && columns.IsFrozen(rng.Column - 1) == isFrozenColumn && panel[row, rng.Column] == null)
			{
				rng.Column--;
			}
			while (rng.Column2 < panel.Columns.Count - 1 && columns[rng.Column2].GroupAggregate == Aggregate.None && columns[rng.Column2 + 1].GroupAggregate == Aggregate.None && columns.IsFrozen(rng.Column2 + 1) == isFrozenColumn && panel[row, rng.Column2 + 1] == null)
			{
				rng.Column2++;
			}
			return rng;
		}
		Column col = columns[column];
		if (col.AllowMerging)
		{
			bool isBoolColumn = TypeEx.GetNonNullableType(col.DataType) == typeof(bool);
			object cellData = panel.GetFormattedData(row, col);
			// Bool columns merge even when the text is empty; other columns need non-empty text.
			if (isBoolColumn || (cellData != null && !object.Equals(cellData, string.Empty)))
			{
				for (int i = row - 1; i >= viewRange.TopRow && rows.IsFrozen(i) == isFrozenRow; i--)
				{
					Row prevRow = rows[i];
					// Hidden non-data rows are skipped; a visible one ends the merge.
					if (!prevRow.IsDataRow)
					{
						if (prevRow.IsVisible)
						{
							break;
						}
						continue;
					}
					// A run of equal values stops at the row being added.
					if (currentAddItem != null && object.Equals(prevRow.DataItem, currentAddItem))
					{
						break;
					}
					string dataFormatted = prevRow.GetDataFormatted(col);
					if (!object.Equals(cellData, dataFormatted))
					{
						break;
					}
					rng.Row = i;
				}
				for (int i = row + 1; i <= viewRange.BottomRow && rows.IsFrozen(i) == isFrozenRow; i++)
				{
					Row nextRow = rows[i];
					if (nextRow == null)
					{
						break;
					}
					if (!nextRow.IsDataRow)
					{
						if (nextRow.IsVisible)
						{
							break;
						}
						continue;
					}
					if (currentAddItem != null && object.Equals(nextRow.DataItem, currentAddItem))
					{
						break;
					}
					string dataFormatted = nextRow.GetDataFormatted(col);
					if (!object.Equals(cellData, dataFormatted))
					{
						break;
					}
					rng.Row2 = i;
				}
			}
		}
		// Horizontal merging is tried only when no vertical merge happened, so ranges are never
		// two-dimensional.
		if (rng.IsSingleCell && item.AllowMerging)
		{
			object cellData = panel.GetDataFormatted(rng.Row, rng.Column);
			if (cellData != null && !object.Equals(cellData, string.Empty))
			{
				for (int j = column - 1; j >= viewRange.LeftColumn && columns.IsFrozen(j) == isFrozenColumn; j--)
				{
					object dataFormatted = panel.GetDataFormatted(row, j);
					if (!object.Equals(cellData, dataFormatted))
					{
						break;
					}
					rng.Column = j;
				}
				for (int k = column + 1; k <= viewRange.RightColumn && columns.IsFrozen(k) == isFrozenColumn; k++)
				{
					object dataFormatted = panel.GetDataFormatted(row, k);
					if (!object.Equals(cellData, dataFormatted))
					{
						break;
					}
					rng.Column2 = k;
				}
			}
		}
		return rng;
	}
}

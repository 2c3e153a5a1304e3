using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using C1.WPF.DataGrid;

namespace C1.WPF.DataGrid
{
	/// <summary>
	/// Represents a rectangular selection of cells in the data grid. Contains 
	/// top-left and bottom-right boundaries of the rectangle.
	/// </summary>
	/// <remarks>
	/// If top-left boundary of the range coincides with bottom-right boundary, the range represents a single cell.<br/>
	/// If range's horizontal boundaries span the entire grid and vertical boundaries do not, the range represents one or more rows (entire row).<br/>
	/// If range's vertical boundaries span the entire grid and horizontal boundaries do not, the range represents one or more columns (entire column).
	/// </remarks>
	public sealed class DataGridCellsRange
	{
		/// <summary>
		/// Source of the row and column lists that constructors, Subtract and the Contains
		/// overloads index into; it must be the same model the boundary cells belong to.
		/// </summary>
		private DataGridModel _dataGrid;
		/// <summary>
		/// Gets or sets the top-left cell of the selection range.
		/// </summary>
		public DataGridCell TopLeftCell { get; private set; }
		/// <summary>
		/// Gets or sets the bottom-right cell of the selection range.
		/// </summary>
		public DataGridCell BottomRightCell { get; private set; }

		/// <summary>
		/// Gets or sets the <see cref="DataGridModel"/> the selection range refers to.
		/// </summary>
		private DataGridModel DataGrid
		{
			get { return _dataGrid; }
			set { _dataGrid = value; }
		}

		/// <summary>
		/// Initializes a new instance of <see cref="DataGridCellsRange"/> class that
		/// contains an entire row.
		/// </summary>
		/// <param name="row"></param>
		public DataGridCellsRange(DataGridRow row)
		{
			DataGrid = row.Model;

			// The range spans from the first to the last visible column, so hidden columns at
			// either edge lie outside it.
			DataGridColumn c = DataGrid.Columns.GetFirstVisibleColumn();
			DataGridColumn cn = DataGrid.Columns.GetLastVisibleColumn();

			this.TopLeftCell = DataGrid.GetCell(row, c);
			this.BottomRightCell = DataGrid.GetCell(row, cn);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="DataGridCellsRange"/> class that
		/// contains an entire column.
		/// </summary>
		/// <param name="column"></param>
		public DataGridCellsRange(DataGridColumn column)
		{
			DataGrid = column.DataGrid.Model;

			// Rows[0] and Rows[Count - 1] are indexed directly, so the grid must have at least one
			// row or this throws.
			this.TopLeftCell = DataGrid.GetCell(DataGrid.Rows[0], column);
			this.BottomRightCell = DataGrid.GetCell(DataGrid.Rows[DataGrid.Rows.Count - 1], column);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="DataGridCellsRange"/> class that
		/// contains columns between and including <paramref name="leftColumn"/> and
		/// <paramref name="rightColumn"/>
		/// </summary>
		/// <param name="leftColumn"></param>
		/// <param name="rightColumn"></param>
		public DataGridCellsRange(DataGridColumn leftColumn, DataGridColumn rightColumn)
		{
			// Only the left column's grid is null-checked; a null right column throws
			// NullReferenceException here before the check.
			if (leftColumn.DataGrid == null || leftColumn.DataGrid != rightColumn.DataGrid)
			{
				throw new ArgumentException("Both columns must belong to the same data grid.");
			}

			DataGrid = leftColumn.DataGrid.Model;

			// Display order of the two columns is not sorted here; the cell constructor is
			// bypassed, so a left column to the right of the right one yields an inverted range
			// that Contains and Intersects treat as empty.
			this.TopLeftCell = DataGrid.GetCell(DataGrid.Rows[0], leftColumn);
			this.BottomRightCell = DataGrid.GetCell(DataGrid.Rows[DataGrid.Rows.Count - 1], rightColumn);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="DataGridCellsRange"/> class that
		/// contains rows between and including <paramref name="topRow"/> and
		/// <paramref name="bottomRow"/>.
		/// </summary>
		/// <param name="topRow">Is the uppermost row in the range.</param>
		/// <param name="bottomRow">Is the lowermost row in the range.</param>
		public DataGridCellsRange(DataGridRow topRow, DataGridRow bottomRow)
		{
			if (topRow.DataGrid == null || topRow.DataGrid != bottomRow.DataGrid)
			{
				throw new ArgumentException("Both rows must belong to the same data grid.");
			}

			DataGrid = topRow.DataGrid.Model;

			// VisibleColumns[0] and [Length - 1] require at least one visible column;
			// CreateFromRows returns null for that case instead.
			this.TopLeftCell = DataGrid.GetCell(topRow, DataGrid.Columns.VisibleColumns[0]);
			this.BottomRightCell = DataGrid.GetCell(bottomRow, DataGrid.Columns.VisibleColumns[DataGrid.Columns.VisibleColumns.Length - 1]);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="DataGridCellsRange"/> class that
		/// represents a single cell.
		/// </summary>
		/// <param name="cell"></param>
		public DataGridCellsRange(DataGridCell cell) : this(cell, cell) { }

		/// <summary>
		/// Initializes a new instance of <see cref="DataGridCellsRange"/> class that
		/// represents a rectangle bound by <paramref name="topLeftCell"/> and
		/// <paramref name="bottomRightCell"/>.
		/// </summary>
		/// <param name="topLeftCell">The top-left cell of this range.</param>
		/// <param name="bottomRightCell">The bottom-right cell of this range.</param>
		public DataGridCellsRange(DataGridCell topLeftCell, DataGridCell bottomRightCell)
		{
			// Single-cell ranges reach this check through the one-argument constructor, so a null
			// cell fails here.
			if (topLeftCell == null || bottomRightCell == null)
			{
				throw new ArgumentException("Top-left and bottom-right cells can not be null.");
			}

			if (topLeftCell.DataGrid == null || topLeftCell.DataGrid != bottomRightCell.DataGrid)
			{
				throw new ArgumentException("Both cells must belong to the same data grid.");
			}

			// Bounds are compared by column DisplayIndex and row Index; equal values are allowed,
			// giving a one-cell-wide or one-row-high range. Example: cells (2,3) and (5,1) fail
			// here, CreateFromCells would reorder them to (2,1)->(5,3).
			if (topLeftCell.Column.DisplayIndex > bottomRightCell.Column.DisplayIndex)
			{
				throw new ArgumentException("Top-left cell column index must be less than bottom-right cell column index.");
			}

			if (topLeftCell.Row.Index > bottomRightCell.Row.Index)
			{
				throw new ArgumentException("Top-left cell row index must be less than bottom-right cell row index.");
			}

			DataGrid = topLeftCell.DataGrid.Model;

			this.TopLeftCell = topLeftCell;
			this.BottomRightCell = bottomRightCell;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="DataGridCellsRange"/> class that
		/// replicates <paramref name="range"/>.
		/// </summary>
		/// <param name="range"></param>
		public DataGridCellsRange(DataGridCellsRange range)
		{
			// The copy shares the boundary cell objects and the model with the source; only the
			// range object is new.
			if (!range.IsValid)
			{
				throw new ArgumentException("The specified range is not valid");
			}

			DataGrid = range.DataGrid;

			this.TopLeftCell = range.TopLeftCell;
			this.BottomRightCell = range.BottomRightCell;
		}

		/// <summary>
		/// Gets whether this range represents existing visible cells.
		/// </summary>
		public bool IsValid
		{
			// Validity only checks that both boundary cells still report a grid; the boundary
			// indexes themselves are not rechecked against the current rows and columns.
			get { return TopLeftCell.DataGrid != null && BottomRightCell.DataGrid != null; }
		}

		/// <summary>
		/// Determines whether the specified object is equal to this range.
		/// </summary>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Delegates to operator ==, so equality means both boundary cells are equal and null
			// compares equal only to null.
			return this == obj as DataGridCellsRange;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// XOR of the two cell hashes, consistent with == comparing exactly these two cells. A
			// single-cell range hashes to 0 because both operands are the same cell.
			return (TopLeftCell.GetHashCode()) ^ (BottomRightCell.GetHashCode());
		}

		/// <summary>
		/// Gets whether this range contains specified subrange.
		/// </summary>
		/// <param name="range"></param>
		/// <returns></returns>
		public bool Contains(DataGridCellsRange range)
		{
			// An invalid range neither contains nor is contained by anything.
			if (!this.IsValid || !range.IsValid) return false;

			int topRow1 = TopLeftCell.Row.Index;
			int bottomRow1 = BottomRightCell.Row.Index;
			int topRow2 = range.TopLeftCell.Row.Index;
			int bottomRow2 = range.BottomRightCell.Row.Index;
			int leftColumn1 = TopLeftCell.Column.DisplayIndex;
			int rightColumn1 = BottomRightCell.Column.DisplayIndex;
			int leftColumn2 = range.TopLeftCell.Column.DisplayIndex;
			int rightColumn2 = range.BottomRightCell.Column.DisplayIndex;
			// Containment is inclusive on all four edges, so a range contains itself.
			return topRow1 <= topRow2 && bottomRow1 >= bottomRow2
				&& leftColumn1 <= leftColumn2 && rightColumn1 >= rightColumn2;
		}

		/// <summary>
		/// Is the cell contained in the range.
		/// </summary>
		/// <param name="cell">Cell.</param>
		/// <returns></returns>
		public bool Contains(DataGridCell cell)
		{
			if (!this.IsValid) return false;

			int rowIndex = cell.Row.Index;
			int columnIndex = cell.Column.DisplayIndex;
			return rowIndex >= this.TopLeftCell.Row.Index
				&& rowIndex <= this.BottomRightCell.Row.Index
				&& columnIndex >= this.TopLeftCell.Column.DisplayIndex
				&& columnIndex <= this.BottomRightCell.Column.DisplayIndex;
		}

		/// <summary>
		/// Is the row in the range. If the row has hidden cells bounding them are included
		/// into this method results.
		/// </summary>
		/// <param name="row">Row.</param>
		/// <returns></returns>
		public bool Contains(DataGridRow row)
		{
			if (!this.IsValid) return false;

			int rowIndex = row.Index;
			// A row counts only when this range spans every column position, from 0 to
			// Columns.Count - 1, not just the visible ones. A range built by the row constructor,
			// which spans visible columns only, fails this when an edge column is hidden.
			return this.TopLeftCell.Column.DisplayIndex == 0
				&& this.BottomRightCell.Column.DisplayIndex == this.DataGrid.Columns.Count-1
				&& this.TopLeftCell.Row.Index <= rowIndex
				&& this.BottomRightCell.Row.Index >= rowIndex;
		}

		/// <summary>
		/// Is the column in the range. If the column has hidden cells bounding them are included
		/// into this method results.
		/// </summary>
		/// <param name="column">Column.</param>
		/// <returns></returns>
		public bool Contains(DataGridColumn column)
		{
			if (!this.IsValid) return false;

			int columnIndex = column.DisplayIndex;
			// A column counts only when this range spans every row from 0 to Rows.Count - 1.
			return this.TopLeftCell.Row.Index == 0
				&& this.BottomRightCell.Row.Index == this.DataGrid.Rows.Count - 1
				&& this.TopLeftCell.Column.DisplayIndex <= columnIndex
				&& this.BottomRightCell.Column.DisplayIndex >= columnIndex;
		}

		/// <summary>
		/// Subtracts each listed range in turn from r and reports true as soon as nothing is left.
		/// An empty list returns false, even for an r that would trivially be covered.
		/// </summary>
		internal static bool IsCoveredByRanges(List<DataGridCellsRange> list, DataGridCellsRange r)
		{
			DataGridCellsRange[] remainder = new DataGridCellsRange[] { r };

			foreach (DataGridCellsRange range in list)
			{
				// The pieces stay disjoint, so once the array is empty no later range can bring
				// cells back.
				remainder = SubtractFromEach(remainder, range);
				if (remainder.Length == 0)
				{
					return true;
				}
			}

			return false;
		}

		internal static bool IntersectsAny(IEnumerable<DataGridCellsRange> l, DataGridCellsRange r)
		{
			foreach (DataGridCellsRange range in l)
			{
				if (range.Intersects(r))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if this <see cref="DataGridCellsRange"/> object intersects with the specified <see cref="DataGridCellsRange"/>.
		/// </summary>
		/// <param name="range">The <see cref="DataGridCellsRange"/> to check.</param>
		/// <returns><c>true</c>, if the ranges intersect; otherwise <c>false</c>.</returns>
		public bool Intersects(DataGridCellsRange range)
		{
			if (!this.IsValid || !range.IsValid)
				return false;

			int topRow1 = this.TopLeftCell.Row.Index;
			int bottomRow1 = this.BottomRightCell.Row.Index;
			int topRow2 = range.TopLeftCell.Row.Index;

			// Test rows:
			if (range.BottomRightCell.Row.Index < topRow1 || bottomRow1 < topRow2)
			{
				return false;
			}

			int leftColumn1 = this.TopLeftCell.Column.DisplayIndex;
			int rightColumn1 = this.BottomRightCell.Column.DisplayIndex;
			int leftColumn2 = range.TopLeftCell.Column.DisplayIndex;

			// Test columns:
			if (range.BottomRightCell.Column.DisplayIndex < leftColumn1 || rightColumn1 < leftColumn2)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns <see cref="DataGridCellsRange"/> after subtraction of <paramref name="range"/> from this range.
		/// </summary>
		/// <param name="range">The object to subtract.</param>
		/// <returns>An array of disjoint ranges bound to union of intersected ones in this range.</returns>
		public DataGridCellsRange[] Subtract(DataGridCellsRange range)
		{
			// Cuts this range into up to four disjoint pieces around the subtracted one: a
			// full-width top band, a full-width bottom band, then left and right strips limited to
			// the overlapping rows. Example: this (0,0)->(4,4) minus (2,2)->(2,2) gives
			// (0,0)->(1,4), (3,0)->(4,4), (2,0)->(2,1), (2,3)->(2,4).
			if (IsValid && range.IsValid && Intersects(range))
			{
				DataGridCell firstCell = this.TopLeftCell;
				DataGridCell lastCell = this.BottomRightCell;

				DataGridCell topLeftSubtractCell = range.TopLeftCell;
				DataGridCell bottomRightSubtractCell = range.BottomRightCell;

				int topIndex = firstCell.Row.Index;
				int bottomIndex = lastCell.Row.Index;

				int subtractTopIndex = topLeftSubtractCell.Row.Index;
				int subtractBottomIndex = bottomRightSubtractCell.Row.Index;

				List<DataGridCellsRange> lcr = new List<DataGridCellsRange>();

				if (topIndex < subtractTopIndex)
				{
					// The top band ends one row above the subtracted range; firstCell then moves
					// down to its top row so the later strips do not repeat these rows.
					lcr.Add(new DataGridCellsRange(firstCell, DataGrid.GetCell(DataGrid.Rows[subtractTopIndex - 1], lastCell.Column)));
					firstCell = DataGrid.GetCell(topLeftSubtractCell.Row, firstCell.Column);
				}

				if (bottomIndex > subtractBottomIndex)
				{
					// Uses firstCell after it may have moved, but only its column is taken, so the
					// band still starts at this range's left edge.
					lcr.Add(new DataGridCellsRange(DataGrid.GetCell(DataGrid.Rows[subtractBottomIndex + 1], firstCell.Column), lastCell));
					lastCell = DataGrid.GetCell(bottomRightSubtractCell.Row, lastCell.Column);
				}

				int leftIndex = firstCell.Column.DisplayIndex;
				int rightIndex = lastCell.Column.DisplayIndex;

				int subtractLeftIndex = topLeftSubtractCell.Column.DisplayIndex;
				int subtractRightIndex = bottomRightSubtractCell.Column.DisplayIndex;

                // Columns are looked up by display index in the visible array, so display indexes
                // are assumed to match visible positions.
                DataGridColumn[] visibleCl = DataGrid.Columns.VisibleColumns;
				// Strips use the row bounds narrowed above, so they cover only the rows shared
				// with the subtracted range.
				if (leftIndex < subtractLeftIndex)
				{
					lcr.Add(new DataGridCellsRange(firstCell, DataGrid.GetCell(lastCell.Row, visibleCl[subtractLeftIndex - 1])));
				}

				if (rightIndex > subtractRightIndex)
				{
					lcr.Add(new DataGridCellsRange(DataGrid.GetCell(firstCell.Row, visibleCl[subtractRightIndex + 1]), lastCell));
				}

				// Empty when the subtracted range covers this one entirely.
				return lcr.ToArray();
			}
			// No overlap or an invalid input returns a copy of this range; the copy constructor
			// throws if this range is invalid.
			return new DataGridCellsRange[] { new DataGridCellsRange(this) };
		}

		/// <summary>
		/// Determines whether the range contains a single cell.  <see cref="TopLeftCell"/> and <see cref="BottomRightCell"/>
		/// have the same index to indicate this.
		/// </summary>
		/// <returns></returns>
		public bool IsSingleCell()
		{
			return IsValid && TopLeftCell.Column == BottomRightCell.Column && TopLeftCell.Row == BottomRightCell.Row;
		}

		internal bool HasMultipleColumns()
		{
			// No validity check; compares the column objects only.
			return TopLeftCell.Column != BottomRightCell.Column;
		}

        /// <summary>
        /// Determines whether the range is a row.  Column selection is left to its
        /// default value (i.g. a whole row).
        /// </summary>
        /// <returns>
        /// Returns <c>true</c> if <see cref="DataGridCellsRange"/> represents a row; otherwise <c>false</c>.
        /// </returns>
        public bool IsSingleRow()
		{
			// Like Contains(DataGridRow), requires the full column count, not just the visible
			// columns.
			return IsValid && TopLeftCell.Row == BottomRightCell.Row
				&& TopLeftCell.Column.DisplayIndex == 0 && BottomRightCell.Column.DisplayIndex == this.DataGrid.Columns.Count-1;
		}

		/// <summary>
		/// Determines whether the range represents a column.  Row selection is left to its
		/// default value (i.e. a whole column).
		/// </summary>
        /// <returns>
        /// Returns <c>true</c> if <see cref="DataGridCellsRange"/> represents a column; otherwise <c>false</c>.
        /// </returns>
        public bool IsSingleColumn()
		{
			return IsValid && TopLeftCell.Column == BottomRightCell.Column
				 && TopLeftCell.Row.Index == 0 && BottomRightCell.Row.Index == this.DataGrid.Rows.Count - 1;
		}

		/// <summary>
		/// Gets enumerator over columns in this range.
		/// </summary>
		public IEnumerable<DataGridColumn> Columns
		{
			get 
			{
				// IsValid is rechecked on every step, so enumeration stops as soon as the range
				// becomes invalid.
				for (int i = TopLeftCell.Column.DisplayIndex;
					IsValid && i <= BottomRightCell.Column.DisplayIndex; i++)
				{
					yield return DataGrid.Columns.VisibleColumns[i];
				}
			}
		}

		/// <summary>
		/// Gets enumerator over rows in this range.
		/// </summary>
		public IEnumerable<DataGridRow> Rows
		{
			get
			{
				for (int i = TopLeftCell.Row.Index;
					IsValid && i <= BottomRightCell.Row.Index; i++)
				{
					yield return DataGrid.Rows[i];
				}
			}
		}

		/// <summary>
		/// Determines that first argument isn't equal to the second one.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public static bool operator !=(DataGridCellsRange obj, DataGridCellsRange obj2)
		{
			return !(obj == obj2);
		}

		/// <summary>
		/// Determines whether first argument is equal to the second one.  Coincides with Equals method.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public static bool operator ==(DataGridCellsRange obj, DataGridCellsRange obj2)
		{
			if (object.ReferenceEquals(obj, null) && object.ReferenceEquals(obj2, null)) 
			{
				return true;
			}

			if (object.ReferenceEquals(obj, null) || object.ReferenceEquals(obj2, null)) 
			{
				return false;
			}

			// Cells are compared with the DataGridCell != operator, so range equality follows cell
			// equality rather than reference identity.
			if (obj.TopLeftCell != obj2.TopLeftCell)
			{
				return false;
			}

			if (obj.BottomRightCell != obj2.BottomRightCell)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return string.Format("({0},{1})->({2},{3})", TopLeftCell.Row.Index, TopLeftCell.Column.DisplayIndex,
				BottomRightCell.Row.Index, BottomRightCell.Column.DisplayIndex);
		}

		/// <summary>
		/// Accepts two corner cells in any order and builds the range from the smaller and larger
		/// row and column of each, so any two cells of the grid give a valid range.
		/// </summary>
		internal static DataGridCellsRange CreateFromCells(DataGridModel grid, DataGridCell cell1, DataGridCell cell2)
		{
			// Validate arguments:
			if (grid.DataGrid != cell1.DataGrid || grid.DataGrid != cell2.DataGrid)
			{
				throw new ArgumentException("The specified cell must belong to the data grid.");
			}
			
			DataGridCell topLeftCell = grid.GetCell(cell1.Row.Index <= cell2.Row.Index ? cell1.Row : cell2.Row,
								   cell1.Column.DisplayIndex <= cell2.Column.DisplayIndex ? cell1.Column : cell2.Column);

			DataGridCell bottomRightCell = grid.GetCell(cell1.Row.Index >= cell2.Row.Index ? cell1.Row : cell2.Row,
									 cell1.Column.DisplayIndex >= cell2.Column.DisplayIndex ? cell1.Column : cell2.Column);

			return new DataGridCellsRange(topLeftCell, bottomRightCell);
		}

		internal static DataGridCellsRange CreateFromRows(DataGridModel grid, DataGridRow row1, DataGridRow row2)
		{
			// Validate arguments:
			if (grid.DataGrid != row1.DataGrid || grid.DataGrid != row2.DataGrid)
			{
				throw new ArgumentException("The specified row must belong to the data grid.");
			}

			DataGridColumn[] visibleCl = grid.Columns.VisibleColumns;
			// With no visible columns there is no column to anchor the range to, so callers must
			// expect null.
			if (visibleCl.Length == 0) 
			{ 
				return null; 
			}
			DataGridCell topLeftCell = grid.GetCell(row1.Index <= row2.Index ? row1 : row2, visibleCl[0]);

			DataGridCell bottomRightCell = grid.GetCell(row1.Index >= row2.Index ? row1 : row2, visibleCl[visibleCl.Length - 1]);

			return new DataGridCellsRange(topLeftCell, bottomRightCell);
		}

		internal static DataGridCellsRange CreateFromColumns(DataGridModel grid, DataGridColumn column1, DataGridColumn column2)
		{
			// Validate arguments:
			if (grid.DataGrid != column1.DataGrid || grid.DataGrid != column2.DataGrid)
			{
				throw new ArgumentException("The specified column must belong to the data grid.");
			}

			// Indexes the first and last row directly, so an empty grid throws.
			DataGridCell topLeftCell = grid.GetCell(grid.Rows[0], column1.DisplayIndex <= column2.DisplayIndex ? column1 : column2);

			DataGridCell bottomRightCell = grid.GetCell(grid.Rows[grid.Rows.Count - 1],
														column1.DisplayIndex >= column2.DisplayIndex ? column1 : column2);

			return new DataGridCellsRange(topLeftCell, bottomRightCell);
		}
		
		internal static DataGridCellsRange[] SubtractFromEach(IEnumerable<DataGridCellsRange> l, DataGridCellsRange r)
		{
			List<DataGridCellsRange> result = new List<DataGridCellsRange>();
			foreach (DataGridCellsRange range in l)
			{
				foreach (var subRange in range.Subtract(r))
				{
					result.Add(subRange);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Adds r to the set l so that the result has no overlaps. Existing ranges are kept whole,
		/// and r keeps only the part outside them, so each cell
		/// appears in exactly one output range. Example: l = {(0,0)-&gt;(0,4)}, r = (0,2)-&gt;(1,2)
		/// gives (0,0)-&gt;(0,4), (1,2)-&gt;(1,2).
		/// </summary>
		internal static DataGridCellsRange[] Combine(IEnumerable<DataGridCellsRange> l, DataGridCellsRange r)
		{
			List<DataGridCellsRange> remainder = new List<DataGridCellsRange> { r };
			List<DataGridCellsRange> result = new List<DataGridCellsRange>();

			foreach (DataGridCellsRange range in l)
			{
				// The existing range is kept whole; the overlap is taken out of the remainder.
				result.Add(range);
				if (IntersectsAny(remainder, range))
				{
					// Removes from the remainder the cells already covered by this range.
					remainder = SubtractFromEach(remainder, range).ToList();
				}
			}
			result.AddRange(remainder);

			return result.ToArray();
		}
	}
}

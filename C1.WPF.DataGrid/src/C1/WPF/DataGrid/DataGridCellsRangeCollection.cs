using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.WPF.DataGrid
{
	/// <summary>
	/// Represents a collection of <see cref="DataGridCellsRange"/> objects.
	/// </summary>
	public class DataGridCellsRangeCollection : System.Collections.Generic.ICollection<DataGridCellsRange>
	{
		private bool _isReadOnly;
		private List<DataGridCellsRange> _rangeList;
		private DataGridModel _dataGrid;
		private DataGridSelectedItemsCollection<DataGridRow> _rows;
		private DataGridSelectedItemsCollection<DataGridColumn> _columns;

		internal DataGridCellsRangeCollection(DataGridModel dataGrid, List<DataGridCellsRange> cellRange, bool isReadOnly)
		{
			this._isReadOnly = isReadOnly;
			this.RangeList = cellRange;
			this.DataGrid = dataGrid;
			// Row and column views are computed on each access from the current range list through
			// these callbacks, never stored.
			this.Rows = new DataGridSelectedItemsCollection<DataGridRow>(GetSelectedRow, GetSelectedRowCount, IsRowSelected, GetSelectedRowItems);
			this.Columns = new DataGridSelectedItemsCollection<DataGridColumn>(GetSelectedColumn, GetSelectedColumnCount, IsColumnSelected, GetSelectedColumnItems);
		}

		private C1OrderedSet GetSelectedRows()
		{
			C1OrderedSet selectedRows = new C1OrderedSet();
			foreach (DataGridCellsRange range in this.RangeList)
			{
				// Every range adds its row span, whatever its columns; the ordered set removes
				// duplicate indexes where ranges overlap.
				selectedRows.AddRange(range.TopLeftCell.Row.Index, range.BottomRightCell.Row.Index);
			}
			return selectedRows;
		}

		private C1OrderedSet GetSelectedColumns()
		{
			C1OrderedSet selectedColumns = new C1OrderedSet();
			foreach (DataGridCellsRange range in this.RangeList)
			{
				// Collects display indexes, which the column callbacks later match against the
				// display index of each column.
				selectedColumns.AddRange(range.TopLeftCell.Column.DisplayIndex, range.BottomRightCell.Column.DisplayIndex);
			}
			return selectedColumns;
		}

		/// <summary>
		/// Gets or sets the list of all contained ranges.
		/// </summary>
		private List<DataGridCellsRange> RangeList
		{
			get { return _rangeList; }
			set { _rangeList = value; }
		}

		/// <summary>
		/// Gets or sets the reference to the <see cref="DataGridModel"/>.
		/// </summary>
		private DataGridModel DataGrid
		{
			get { return _dataGrid; }
			set { _dataGrid = value; }
		}

		/// <summary>
		/// Gets the collection of selected rows in this <see cref="DataGridCellsRangeCollection"/>. 
		/// </summary>
		public DataGridSelectedItemsCollection<DataGridRow> Rows
		{
			get { return _rows; }
			private set { _rows = value; }
		}

		/// <summary>
		/// Gets the collection of selected columns in this <see cref="DataGridCellsRangeCollection"/>. 
		/// </summary>
		public DataGridSelectedItemsCollection<DataGridColumn> Columns
		{
			get { return _columns; }
			private set { _columns = value; }
		}

		/// <summary>
		/// Adds specified <paramref name="range"/> to this collection.
		/// </summary>
		/// <param name="range">The range to add.</param>
		public void Add(DataGridCellsRange range)
		{
			if (this.IsReadOnly)
			{
				throw new InvalidOperationException("Collection can not be modified.");
			}

			// Validity is checked only on entry; a stored range can become invalid later, and
			// Clean drops such ranges.
			if (!range.IsValid)
			{
				throw new ArgumentException("Specified range is not valid.");
			}

			// Ranges are stored as given, with no merging, so overlapping or duplicate ranges can
			// coexist.
			this.RangeList.Add(range);
		}

		/// <summary>
		/// Removes all elements from this collection.
		/// </summary>
		public void Clear()
		{
			if (this.IsReadOnly)
			{
				throw new InvalidOperationException("Collection can not be modified.");
			}

			this.RangeList.Clear();
		}

		/// <summary>
		/// Determines whether range is a part of this collection.
		/// </summary>
		/// <param name="range"></param>
		/// <returns></returns>
		public bool Contains(DataGridCellsRange range)
		{
			return this.Contains(range, true);
		}

		/// <summary>
		/// Determines whether range is a part of this collection.
		/// </summary>
		/// <param name="range">Range to test.</param>
		/// <param name="isEqualToARange">If true checks if the range is equal to one of the contained ranges (default); 
		/// otherwise checks if the range is a part of one of the contained ranges.
		/// </param>
		/// <returns></returns>
		public bool Contains(DataGridCellsRange range, bool isEqualToARange)
		{
			if (isEqualToARange)
			{
				// Uses the range equality operator, so an equal range with different object
				// identity matches.
				return this.RangeList.Contains(range);
			}

			foreach (DataGridCellsRange subrange in this.RangeList)
			{
				if (subrange.Contains(range))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether cell is a part of this collection.
		/// </summary>
		/// <param name="cell">Cell to test.</param>
		/// <param name="isEqualToARange">If true checks if the cell is equal to one of 
		/// the cell ranges contained in this collection (default); 
		/// otherwise checks if the cell is a part of one of the contained ranges.
		/// </param>
		/// <returns></returns>
		public bool Contains(DataGridCell cell, bool isEqualToARange)
		{
			foreach (DataGridCellsRange range in this.RangeList)
			{
				// An exact match requires a stored single-cell range; a cell inside a larger range
				// matches only when isEqualToARange is false.
				if (isEqualToARange ? range.IsSingleCell() && range == new DataGridCellsRange(cell) : range.Contains(cell))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether row is a part of this collection.
		/// </summary>
		/// <param name="row">Row to test.</param>
		/// <param name="isEqualToARange">If true checks if the row is equal to one of 
		/// the row ranges contained in this collection (default); 
		/// otherwise checks if the row is a part of one of the contained ranges.
		/// </param>
		/// <returns></returns>
		public bool Contains(DataGridRow row, bool isEqualToARange)
		{
			foreach (DataGridCellsRange range in this.RangeList)
			{
				// The exact row match compares against the row constructor's visible-column range
				// while IsSingleRow demands all columns, so both can hold only when the edge
				// columns are visible.
				if (isEqualToARange ? range.IsSingleRow() && range == new DataGridCellsRange(row) : range.Contains(row))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether column is a part of this collection.
		/// </summary>
		/// <param name="column">Column to test.</param>
		/// <param name="isEqualToARange">If true checks if the column is equal to one of 
		/// the column ranges contained in this collection (default); 
		/// otherwise checks if the column is a part of one of the contained ranges.
		/// </param>
		/// <returns>Returns true if the column is found in this collection; otherwise, false.</returns>
		public bool Contains(DataGridColumn column, bool isEqualToARange)
		{
			foreach (DataGridCellsRange range in this.RangeList)
			{
				if (isEqualToARange ? range.IsSingleColumn() && range == new DataGridCellsRange(column) : range.Contains(column))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies all elements of the collection to a target array from specific index in target array.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayIndex"></param>
		public void CopyTo(DataGridCellsRange[] array, int arrayIndex)
		{
			this.RangeList.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the number of range elements contained in this collection.
		/// </summary>
		public int Count
		{
			get { return this.RangeList.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether this collection is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return this._isReadOnly; }
		}

		/// <summary>
		/// Removes specified <paramref name="range"/> from this collection.
		/// </summary>
		/// <param name="range">Range to remove.</param>
		/// <returns>True if the <paramref name="range"/> is successfully removed; 
		/// otherwise, false.</returns>
		public bool Remove(DataGridCellsRange range)
		{
			if (this.IsReadOnly)
			{
				throw new InvalidOperationException("Collection can not be modified.");
			}

			// i is advanced past the inserted pieces so they are not intersected again; every
			// overlapping range is cut, not only the first.
			int i = 0;
			bool isRemoved = false;
			while (i < this.RangeList.Count)
			{
				DataGridCellsRange r1 = this.RangeList[i];
				if (r1.Intersects(range))
				{
					isRemoved = true;
					// Pieces go in at the same position, so the list keeps the order of the ranges
					// it came from.
					DataGridCellsRange[] replacements = r1.Subtract(range);
					this.RangeList.RemoveAt(i);
					foreach (DataGridCellsRange r2 in replacements)
					{
						this.RangeList.Insert(i, r2);
						i++;
					}
				}
				else
				{
					i++;
				}
			}

			return isRemoved;
		}

		/// <summary>
		/// Removes specified <paramref name="row"/> from this collection.
		/// </summary>
		/// <param name="row">Row to remove.</param>
		/// <returns>True if the <paramref name="row"/> is successfully removed; 
		/// otherwise, false.</returns>
		public bool Remove(DataGridRow row)
		{
			if (this.IsReadOnly)
			{
				throw new InvalidOperationException("Collection can not be modified.");
			}

			// The row range covers the visible columns only, so cells in hidden edge columns are
			// not removed.
			DataGridCellsRange range = new DataGridCellsRange(row);
			return this.Remove(range);
		}

		/// <summary>
		/// Removes the specified column from this collection.
		/// </summary>
		/// <param name="column">Column to remove.</param>
		/// <returns>True if the <paramref name="column"/> is successfully removed; 
		/// otherwise, false.</returns>
		public bool Remove(DataGridColumn column)
		{
			if (this.IsReadOnly)
			{
				throw new InvalidOperationException("Collection can not be modified.");
			}

			DataGridCellsRange range = new DataGridCellsRange(column);
			return this.Remove(range);
		}

		/// <summary>
		/// Removes all invalid ranges from the collection.
		/// </summary>
		public void Clean()
		{
			// Iterates over a snapshot so removing items does not break the enumeration.
			foreach (DataGridCellsRange range in this.RangeList.ToArray())
			{
				if (!range.IsValid)
				{
					this.RangeList.Remove(range);
				}
			}
		}

		/// <summary>
		/// Returns an IEnumerator to iterate over the range elements in this collection.
		/// </summary>
		/// <returns></returns>
		public System.Collections.Generic.IEnumerator<DataGridCellsRange> GetEnumerator()
		{
			return this.RangeList.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		} 

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return "{" + string.Join(" ", this.RangeList.Select(range => range.ToString()).ToArray()) + "}";
		}

		private DataGridRow GetSelectedRow(int index)
		{
			// The index is a position among selected rows in ascending order, not a grid row
			// index. Example: selected rows {2,5,7} give index 1 -> row 5.
			return this.DataGrid.Rows[this.GetSelectedRows()[index]];
		}

		private int GetSelectedRowCount()
		{
			// Each call rebuilds the ordered set from all ranges.
			return this.GetSelectedRows().Count;
		}

		private bool IsRowSelected(DataGridRow row)
		{
			return this.GetSelectedRows().Contains(row.Index);
		}

		private IEnumerable<DataGridRow> GetSelectedRowItems()
		{
			return this.GetSelectedRows().Select(rowIndex => this.DataGrid.Rows[rowIndex]);
		}

		private DataGridColumn GetSelectedColumn(int index)
		{
			// The selected display index is matched against the display index of each column.
			int displayIndex = this.GetSelectedColumns()[index];
			return this.DataGrid.Columns.First(column => column.DisplayIndex == displayIndex);
		}

		private int GetSelectedColumnCount()
		{
			return this.GetSelectedColumns().Count;
		}

		private bool IsColumnSelected(DataGridColumn column)
		{
			return this.GetSelectedColumns().Contains(column.DisplayIndex);
		}

		private IEnumerable<DataGridColumn> GetSelectedColumnItems()
		{
			return this.GetSelectedColumns().Select(displayIndex => this.DataGrid.Columns.First(column => column.DisplayIndex == displayIndex));
		}
	}
}

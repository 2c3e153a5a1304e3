using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Represents a rectangular range of cells in a <see cref="FlexGrid"/> control.
    /// </summary>
    public struct CellRange
    {
        /// <summary>
        /// Row and Row2 may be in either order; TopRow, BottomRow, LeftColumn and RightColumn give
        /// the sorted bounds, and -1 in any field marks the range invalid.
        /// </summary>
        private int _row;
        private int _col;
        private int _row2;
        private int _col2;

        /// <summary>
        /// Initializes a new instance of the <see cref="CellRange"/> structure.
        /// </summary>
        /// <param name="row1">Index of first row in the range.</param>
        /// <param name="col1">Index of first column in the range.</param>
        /// <param name="row2">Index of second row in the range.</param>
        /// <param name="col2">Index of second column in the range.</param>
        public CellRange(int row1, int col1, int row2, int col2)
        {
            _row = row1;
            _col = col1;
            _row2 = row2;
            _col2 = col2;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CellRange"/> structure.
        /// </summary>
        /// <param name="row">Index of the row in the range.</param>
        /// <param name="col">Index of the column in the range.</param>
        public CellRange(int row, int col)
            : this(row, col, row, col)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CellRange"/> structure from a grid element.
        /// </summary>
        /// <param name="e">A <see cref="System.Windows.UIElement"/> derived class with <see cref="Grid.Row"/> and <see cref="Grid.Column"/> properties.</param>
        public CellRange(UIElement e)
        {
            // Only a locally set Grid.Row counts; an element whose row comes from a style or the
            // default of 0 yields the empty range (-1,-1,-1,-1).
            if (e.ReadLocalValue(Grid.RowProperty) == DependencyProperty.UnsetValue)
            {
                _row = _col = _row2 = _col2 = -1;
            }
            else
            {
                _row = (int)e.GetValue(Grid.RowProperty);
                _col = (int)e.GetValue(Grid.ColumnProperty);
                // Spans are 1-based, so Row 3 with RowSpan 2 gives Row2 = 4.
                _row2 = _row + (int)e.GetValue(Grid.RowSpanProperty) - 1;
                _col2 = _col + (int)e.GetValue(Grid.ColumnSpanProperty) - 1;
            }
        }

        /// <summary>
        /// Gets or sets the index of the first row in this cell range.
        /// </summary>
        public int Row
        {
            get { return _row; }
            set { _row = value; }
        }

        /// <summary>
        /// Gets or sets the index of the first column in this cell range.
        /// </summary>
        public int Column
        {
            get { return _col; }
            set { _col = value; }
        }

        /// <summary>
        /// Gets or sets the index of the second row in this cell range.
        /// </summary>
        public int Row2
        {
            get { return _row2; }
            set { _row2 = value; }
        }

        /// <summary>
        /// Gets or sets the index of the second column in this cell range.
        /// </summary>
        public int Column2
        {
            get { return _col2; }
            set { _col2 = value; }
        }

        /// <summary>
        /// Gets or sets the number of rows spanned by this cell range.
        /// </summary>
        public int RowSpan
        {
            // The getter ignores order, so Row 5 and Row2 3 give a span of 3.
            get { return Math.Abs(_row2 - _row) + 1; }
            // The setter always extends down from Row, so setting a span of 3 on Row 5 / Row2 3
            // gives Row2 7 and reverses the range.
            set { _row2 = value + _row - 1; }
        }

        /// <summary>
        /// Gets or sets the number of columns spanned by this cell range.
        /// </summary>
        public int ColumnSpan
        {
            get { return Math.Abs(_col2 - _col) + 1; }
            // The setter always extends right from Column, so reversed ranges flip the same way as
            // RowSpan.
            set { _col2 = value + _col - 1; }
        }

        /// <summary>
        /// Gets the index of the top row in this cell range.
        /// </summary>
        public int TopRow
        {
            get { return Math.Min(_row, _row2); }
        }

        /// <summary>
        /// Gets the index of the bottom row in this cell range.
        /// </summary>
        public int BottomRow
        {
            get { return Math.Max(_row, _row2); }
        }

        /// <summary>
        /// Gets the index of the left column in this cell range.
        /// </summary>
        public int LeftColumn
        {
            get { return Math.Min(_col, _col2); }
        }

        /// <summary>
        /// Gets the index of the right column in this cell range.
        /// </summary>
        public int RightColumn
        {
            get { return Math.Max(_col, _col2); }
        }

        /// <summary>
        /// Gets the number of rows contained in this cell range.
        /// </summary>
        public int RowCount
        {
            get { return BottomRow - TopRow + 1; }
        }

        /// <summary>
        /// Gets the number of columns contained in this cell range.
        /// </summary>
        public int ColumnCount
        {
            get { return RightColumn - LeftColumn + 1; }
        }

        /// <summary>
        /// Returns a normalized version of this <see cref="CellRange"/>, that is, a range with
        /// the same coordinates where the first row and column do not exceed the second row
        /// and column.
        /// </summary>
        public CellRange Normalize()
        {
            // Normalize only reorders the bounds; an invalid range stays invalid because -1 is
            // kept.
            return new CellRange(TopRow, LeftColumn, BottomRow, RightColumn);
        }

        /// <summary>
        /// Sets the row and column indices defined by this cell range.
        /// </summary>
        /// <param name="row">First row in the range.</param>
        /// <param name="col">First column in the range.</param>
        public void SetRange(int row, int col)
        {
            SetRange(row, col, row, col);
        }

        /// <summary>
        /// Sets the row and column indices defined by this cell range.
        /// </summary>
        /// <param name="row">First row in the range.</param>
        /// <param name="col">First column in the range.</param>
        /// <param name="row2">Second row in the range.</param>
        /// <param name="col2">Second column in the range.</param>
        public void SetRange(int row, int col, int row2, int col2)
        {
            Row = row;
            Column = col;
            Row2 = row2;
            Column2 = col2;
        }

        /// <summary>
        /// Determines whether the current range contains the specified indices.
        /// </summary>
        /// <param name="row">Index of the row.</param>
        /// <param name="col">Index of the column.</param>
        public bool Contains(int row, int col)
        {
            return row >= TopRow && row <= BottomRow && col >= LeftColumn && col <= RightColumn;
        }

        /// <summary>
        /// Determines whether the current range contains the specified range.
        /// </summary>
        /// <param name="rng">Range of cells.</param>
        public bool Contains(CellRange rng)
        {
            // Checks only the two stored corners; with normalized bounds on both sides this covers
            // the whole range.
            return Contains(rng.Row, rng.Column) && Contains(rng.Row2, rng.Column2);
        }

        /// <summary>
        /// Determines whether the current range contains the specified row.
        /// </summary>
        /// <param name="row">Index of the row to look for.</param>
        public bool ContainsRow(int row)
        {
            return row >= TopRow && row <= BottomRow;
        }

        /// <summary>
        /// Determines whether the current range contains the specified column.
        /// </summary>
        /// <param name="col">Index of the column to look for.</param>
        public bool ContainsColumn(int col)
        {
            return col >= LeftColumn && col <= RightColumn;
        }

        /// <summary>
        /// Gets a value that indicates whether the current cell range represents a single cell.
        /// </summary>
        public bool IsSingleCell
        {
            // Compares raw fields, so the empty range (-1,-1,-1,-1) also counts as a single cell.
            get { return _row == _row2 && _col == _col2; }
        }

        /// <summary>
        /// Gets a value that indicates whether the cell range is valid.
        /// </summary>
        public bool IsValid
        {
            // Any one negative field makes the whole range invalid, even when the others are in
            // range.
            get { return _row > -1 && _col > -1 && _row2 > -1 && _col2 > -1; }
        }

        /// <summary>
        /// Determines whether the current range intersects the specified range.
        /// </summary>
        /// <param name="rng">Range to look for.</param>
        public bool Intersects(CellRange rng)
        {
            // Intersection sets both bounds of a disjoint axis to -1, so any gap on either axis
            // makes the result invalid.
            return Intersection(rng).IsValid;
        }

        /// <summary>
        /// Gets the intersection between this cell range and another.
        /// </summary>
        /// <param name="rng">The <see cref="CellRange"/> to intersect with this instance.</param>
        /// <returns>A <see cref="CellRange"/> with the area of intersection.</returns>
        public CellRange Intersection(CellRange rng)
        {
            // Rows 2-5 and 4-8 give rows 4-5; rows 2-3 and 5-6 give r 5 > r2 3, so the axis
            // becomes -1.
            var r = Math.Max(TopRow, rng.TopRow);
            var r2 = Math.Min(BottomRow, rng.BottomRow);
            // Rows and columns are cleared separately, so a result can have valid rows and -1
            // columns; IsValid still rejects it.
            if (r > r2)
            {
                r = r2 = -1;
            }
            var c = Math.Max(LeftColumn, rng.LeftColumn);
            var c2 = Math.Min(RightColumn, rng.RightColumn);
            if (c > c2)
            {
                c = c2 = -1;
            }
            return new CellRange(r, c, r2, c2);
        }

        /// <summary>
        /// Gets the union between this cell range and another.
        /// </summary>
        /// <param name="rng">The <see cref="CellRange"/> to merge with this instance.</param>
        /// <returns>A <see cref="CellRange"/> with the combined area of both ranges.</returns>
        public CellRange Union(CellRange rng)
        {
            // Union is the bounding box, so it covers cells in neither input: (0,0) and (2,2) give
            // 0,0-2,2 with 9 cells.
            var r = Math.Min(TopRow, rng.TopRow);
            var c = Math.Min(LeftColumn, rng.LeftColumn);
            var r2 = Math.Max(BottomRow, rng.BottomRow);
            var c2 = Math.Max(RightColumn, rng.RightColumn);
            // Nothing checks validity here; an empty range contributes -1 to the minimums and
            // stretches the result to row or column -1.
            return new CellRange(r, c, r2, c2);
        }

        /// <summary>
        /// Gets an <see cref="IEnumerable{T}"/> of <see cref="CellRange"/> objects that include the coordinates of individual cells in this range.
        /// </summary>
        public IEnumerable<CellRange> Cells
        {
            get
            {
                // Invalid ranges yield nothing instead of stepping through -1 indices.
                if (IsValid)
                {
                    var r1 = TopRow;
                    var r2 = BottomRow;
                    var c1 = LeftColumn;
                    var c2 = RightColumn;

                    // Cells come in row-major order from the top-left, whatever the order of Row
                    // and Row2; 2 rows by 3 columns yield 6 single-cell ranges.
                    for (var r = r1; r <= r2; r++)
                    {
                        for (var c = c1; c <= c2; c++)
                        {
                            yield return new CellRange(r, c);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Row2 and Column2 are also -1, so Empty fails IsValid.
        /// </summary>
        static private CellRange _empty = new CellRange(-1, -1);

        /// <summary>
        /// Gets an empty (invalid) cell range.
        /// </summary>
        static public CellRange Empty
        {
            get { return _empty; }
        }

        /// <summary>
        /// Determines whether two instances of <see cref="CellRange"/> are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // ValueType equality compares all four fields, so ranges with the same cells but
            // reversed corners are not equal.
            return base.Equals(obj);
        }

        /// <summary>
        /// Returns a value indicating whether the two objects are equal.
        /// </summary>
        static public bool operator ==(CellRange r1, CellRange r2)
        {
            // Goes through Equals on boxed values.
            return r1.Equals(r2);
        }

        /// <summary>
        /// Returns a value indicating whether the two objects are different.
        /// </summary>
        static public bool operator !=(CellRange r1, CellRange r2)
        {
            return !r1.Equals(r2);
        }

        /// <summary>
        /// Gets a hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Each field is rotated by a different amount before XOR, so swapping row and column
            // values gives a different hash.
            return _col ^ ((_row << 13) | (_row >> 19)) ^ ((_col2 << 26) | (_col2 >> 6)) ^ ((_row2 << 7) | (_row2 >> 25));
        }
    }
}

/*
 * Exposes the visible part of the grid's scrollable area as two indexes, one of visible columns
 * and one of visible rows. First and last visible positions come from each index's minimum and
 * maximum key, and those positions are used to fetch columns from Owner.jg.Columns.zo and rows
 * from Owner.jg.Rows. Sizes, offsets and scrolling all pass straight through to Owner.atb.
 * TryGetVisibleCells clips a cell range to what is currently indexed. The merged-range helpers
 * read a cell's presenter to decide which cell draws a merged block.
 */
using System.Windows;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Specifies a part of the scrollable area of C1DataGrid.
    /// </summary>
    public class DataGridViewport
    {
        /// <summary>
        /// Set once by the constructor and never replaced; every public property reads grid state
        /// through it.
        /// </summary>
        private GridContext owner;
        private KeyRangeIndex<DataGridColumn> columnItems;
        private KeyRangeIndex<DataGridRow> rowItems;

        internal DataGridViewport(GridContext owner)
        {
            Owner = owner;
            // Columns are keyed by DisplayIndex and rows by Index, so MinKey and MaxKey give the
            // display positions that FirstVisibleColumn and FirstVisibleRow report.
            ColumnItems = new KeyRangeIndex<DataGridColumn>(column => column.DisplayIndex, column => column.IsFrozen);
            RowItems = new KeyRangeIndex<DataGridRow>(row => row.Index, row => row.abx);
        }

        internal GridContext Owner
        {
            get
            {
                return owner;
            }
            private set
            {
                owner = value;
            }
        }

        internal KeyRangeIndex<DataGridColumn> ColumnItems
        {
            get
            {
                return columnItems;
            }
            private set
            {
                columnItems = value;
            }
        }

        internal KeyRangeIndex<DataGridRow> RowItems
        {
            get
            {
                return rowItems;
            }
            private set
            {
                rowItems = value;
            }
        }

        /// <summary>
        /// Gets the range of cells that fall inside viewport.
        /// </summary>
        public DataGridCellsRange CellsRange
        {
            get
            {
                // Any of the four positions may be out of bounds for the current columns or rows,
                // for example while nothing has been indexed yet. In that case null is returned
                // instead of letting the indexers below throw.
                if (((((this.FirstVisibleColumn < 0 || this.FirstVisibleColumn >= this.Owner.jg.Columns.zo.Length)
                    || (this.LastVisibleColumn < 0))
                    || (this.LastVisibleColumn >= this.Owner.jg.Columns.zo.Length))
                    || (this.FirstVisibleRow < 0))
                    || ((this.FirstVisibleRow >= this.Owner.jg.Rows.Count)
                    || (this.LastVisibleRow < 0))
                    || (this.LastVisibleRow >= this.Owner.jg.Rows.Count))
                {
                    return null;
                }
                DataGridColumn firstColumn = this.Owner.jg.Columns.zo[this.FirstVisibleColumn];
                DataGridColumn lastColumn = this.Owner.jg.Columns.zo[this.LastVisibleColumn];
                DataGridRow firstRow = this.Owner.jg.Rows[this.FirstVisibleRow];
                DataGridRow lastRow = this.Owner.jg.Rows[this.LastVisibleRow];
                // The owner's px indexer maps a row and column pair to a cell. The range runs from
                // the first visible row and column to the last visible row and column.
                return new DataGridCellsRange(this.Owner.px[firstRow, firstColumn], this.Owner.px[lastRow, lastColumn]);
            }
        }
        /// <summary>
        /// Gets the size of viewport.
        /// </summary>
        public Size Size
        {
            get
            {
                return this.Owner.atb.afu;
            }
        }

        /// <summary>
        /// Gets the size of scroll area.
        /// </summary>
        public Size ExtentSize
        {
            get
            {
                return new Size(this.Owner.atb.bcu, this.Owner.atb.bcv);
            }
        }

        /// <summary>
        /// Gets the index of first visible row (not cells range).
        /// </summary>
        public int FirstVisibleRow
        {
            get
            {
                return this.RowItems.MinKey;
            }
        }

        /// <summary>
        /// Gets the index of last visible row (not cells range).
        /// </summary>
        public int LastVisibleRow
        {
            get
            {
                return this.RowItems.MaxKey;
            }
        }

        /// <summary>
        /// Gets the index of first visible column (not cells range).
        /// </summary>
        public int FirstVisibleColumn
        {
            get
            {
                return this.ColumnItems.MinKey;
            }
        }

        /// <summary>
        /// Gets the index of last visible column (not cells range).
        /// </summary>
        public int LastVisibleColumn
        {
            get
            {
                return this.ColumnItems.MaxKey;
            }
        }

        /// <summary>
        /// Gets visible rows.
        /// </summary>
        public DataGridRow[] Rows
        {
            get
            {
                // Rows come back in the order the row index keeps, which is the key order used for
                // FirstVisibleRow and LastVisibleRow.
                return this.RowItems.Sorted;
            }
        }

        /// <summary>
        /// Gets visible columns.
        /// </summary>
        public DataGridColumn[] Columns
        {
            get
            {
                return this.ColumnItems.Sorted;
            }
        }

        /// <summary>
        /// Scrolls horizontally to specified horizontal offset (in pixels).
        /// </summary>
        /// <param name="horizontalOffset">The value to scroll horizontally to.</param>
        public void ScrollToHorizontalOffset(double horizontalOffset)
        {
            this.Owner.atb.bbt(horizontalOffset);
        }

        /// <summary>
        /// Scrolls vertically to specified vertical offset (in pixels).
        /// </summary>
        /// <param name="verticalOffset">The value to scroll vertically to.</param>
        public void ScrollToVerticalOffset(double verticalOffset)
        {
            this.Owner.atb.bbs(verticalOffset);
        }

        /// <summary>
        /// Gets the horizontal scroll offset.
        /// </summary>
        public double HorizontalOffset
        {
            get
            {
                return this.Owner.atb.bcm;
            }
        }

        /// <summary>
        /// Gets the vertical scroll offset.
        /// </summary>
        public double VerticalOffset
        {
            get
            {
                return this.Owner.atb.bcn;
            }
        }

        /// <summary>
        /// Clips the range to the indexed columns and rows and returns the clipped bounds as
        /// positions in the Sorted arrays. A negative IndexOfSorted result is taken as the bitwise
        /// complement of the position the item would occupy. A missing start moves forward to that
        /// position. A missing end moves back one position. For example, if the top-left column is
        /// not indexed and IndexOfSorted returns ~0, firstColumn becomes 0. If the bottom-right
        /// column returns ~3, lastColumn becomes 3 and then 2.
        /// </summary>
        internal bool TryGetVisibleCells(DataGridCellsRange range, out int firstColumn, out int firstRow, out int lastColumn, out int lastRow)
        {
            firstColumn = ColumnItems.IndexOfSorted(range.TopLeftCell.Column);
            firstRow = RowItems.IndexOfSorted(range.TopLeftCell.Row);
            lastColumn = ColumnItems.IndexOfSorted(range.BottomRightCell.Column);
            lastRow = RowItems.IndexOfSorted(range.BottomRightCell.Row);
            if (firstColumn < 0)
            {
                firstColumn = ~firstColumn;
                // The start lies past every indexed column, so the range is entirely to the right
                // of the view.
                if (firstColumn == ColumnItems.Sorted.Length)
                {
                    return false;
                }
            }
            if (firstRow < 0)
            {
                firstRow = ~firstRow;
                if (firstRow == RowItems.Sorted.Length)
                {
                    return false;
                }
            }
            if (lastColumn < 0)
            {
                lastColumn = ~lastColumn;
                // The end lies before every indexed column, so nothing of the range is visible.
                if (lastColumn == 0)
                {
                    return false;
                }
                lastColumn--;
            }
            if (lastRow < 0)
            {
                lastRow = ~lastRow;
                if (lastRow == 0)
                {
                    return false;
                }
                lastRow--;
            }
            // Both ends fell into the same gap, or the range was reversed, so no indexed column
            // lies between them.
            if (lastColumn < firstColumn)
            {
                return false;
            }
            if (lastRow < firstRow)
            {
                return false;
            }
            return true;
        }

        internal DataGridCellsRange GetMergedRange(DataGridCell cell)
        {
            // A cell without a presenter is treated as a one-cell range covering only itself.
            if (cell.Presenter == null)
            {
                return new DataGridCellsRange(cell);
            }
            return cell.Presenter.MergedRange;
        }

        /// <summary>
        /// Requires cell.Presenter to be non-null. The cell counts as the origin when, on each
        /// axis, it is the merged range's top-left or it sits in the first visible row or column. A
        /// merged block partly scrolled out of view is therefore drawn from its first visible cell.
        /// </summary>
        internal bool IsMergedRangeOrigin(DataGridCell cell)
        {
            DataGridCell topLeft = cell.Presenter.MergedRange.TopLeftCell;
            if (topLeft.Row != cell.Row && cell.Row != Rows[0] || topLeft.Column != cell.Column && cell.Column != Columns[0])
            {
                return false;
            }
            return true;
        }
    }
}

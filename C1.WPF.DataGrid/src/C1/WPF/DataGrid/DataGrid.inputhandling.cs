using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Linq;

namespace C1.WPF.DataGrid
{
    using C1.WPF.DataGrid.DataSources;
    using System.Windows.Automation.Peers;

    /// <summary>
    /// Keyboard navigation for the grid: left and right also expand or collapse group rows, and up
    /// and down skip rows that are not selectable.
    /// </summary>
    internal class DataGridInputHandling : DataGridDefaultInputHandlingStrategy
    {
        public DataGridInputHandling(C1DataGrid grid) : base(grid)
        {

        }

        /// <summary>
        /// Moves focus to next right cell.
        /// </summary>
        /// <param name="cell">Active cell object.</param>
        /// <returns>
        ///  Return true if cell is found, false otherwise.
        /// </returns>
        public override bool GoToRightCell(DataGridCell cell, bool rowBound, bool retainSelection)
        {
            if (cell != null)
            {
                var grid = cell.DataGrid;
                var r = cell.Row;

                // Expand the groups if they are collapsed
                if (r is DataGridGroupRow && (r as DataGridGroupRow).GroupRowsVisibility == Visibility.Collapsed)
                {
                    (r as DataGridGroupRow).GroupRowsVisibility = Visibility.Visible;
                    // Opening a collapsed group takes the key press, so the focus stays on the
                    // group row instead of moving right.
                    return true;
                }

                // Enumerate and set current cell to first visible right column in same row
                foreach (var column in GetColumnsInDirection(grid.CurrentCell, GeneratorDirection.Forward))
                {
                    // Only columns with a cell presenter in this row can take focus, so the first
                    // such column found in the direction of travel wins.
                    if (r.HasCellPresenter(column))
                    {
                        var currentCell = grid[r, column];
                        return SetCurrentCell(currentCell, KeyboardUtil.Shift, KeyboardUtil.Ctrl);
                    }
                }
                // this ensures right key closes a popup if there is no more column to right
                return true;
            }

            // A null cell gives false, so the base handling treats the key as unhandled.
            return false;
        }


        /// <summary>
        /// Moves focus to next left cell.
        /// </summary>
        /// <param name="cell">Active cell object.</param>
        /// <returns>
        ///  Return true if cell is found, false otherwise.
        /// </returns>
        public override bool GoToLeftCell(DataGridCell cell, bool rowBound, bool retainSelection)
        {
            if (cell != null)
            {
                var grid = cell.DataGrid;
                var r = cell.Row;

                // Enumerate and set current cell to first visible left column in same row
                foreach (var column in GetColumnsInDirection(grid.CurrentCell, GeneratorDirection.Backward))
                {
                    // Left navigation tries to move to a column first and only collapses the group
                    // when no column lies to the left.
                    if (r.HasCellPresenter(column))
                    {
                        var currentCell = grid[r, column];
                        return SetCurrentCell(currentCell, KeyboardUtil.Shift, KeyboardUtil.Ctrl);
                    }
                }

                // Collapse the groups if they are expanded
                if (r is DataGridGroupRow)
                {
                    var gr = r as DataGridGroupRow;
                    if (gr.GroupRowsVisibility == Visibility.Visible)
                    {
                        gr.GroupRowsVisibility = Visibility.Collapsed;
                    }
                }
                // this ensures left key closes a popup if there is no more column to left
                return true;
            }

            return false;
        }


        /// <summary>
        /// Moves focus to next up cell.
        /// </summary>
        /// <param name="cell">Active cell object.</param>
        /// <returns>
        ///  Return true if cell is found, false otherwise.
        /// </returns>
        public override bool GoToUpCell(DataGridCell cell, bool rowBound, bool retainSelection)
        {
            if (cell != null)
            {
                var grid = cell.DataGrid;
                // The search starts from the edge of the visible range, not from the cell's own
                // row, so rows hidden under a merged cell are skipped.
                var r = GetRowsInDirection(cell, GeneratorDirection.Backward).FirstOrDefault();
                if (r != null)
                {
                    // Here rowBound and retainSelection are passed as the selection flags, while
                    // left and right use the Shift and Ctrl keyboard state.
                    SetCurrentCell(grid[r, cell.Column], rowBound, retainSelection);
                }
                // True is returned even when no row lies further up, so the key counts as handled
                // at the top edge.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves focus to next down cell.
        /// </summary>
        /// <param name="cell">Active cell object.</param>
        /// <returns>
        ///  Return true if cell is found, false otherwise.
        /// </returns>
        public override bool GoToDownCell(DataGridCell cell, bool rowBound, bool retainSelection)
        {
            if (cell != null)
            {
                var grid = cell.DataGrid;
                var r = GetRowsInDirection(cell, GeneratorDirection.Forward).FirstOrDefault();
                if (r != null)
                {
                    SetCurrentCell(grid[r, cell.Column], rowBound, retainSelection);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets enumerable of rows starting from the last visible edge row of the cell in specified direction
        /// </summary>
        /// <param name="c">The cell.</param>
        /// <param name="direction">GeneratorDirection object.</param>
        public IEnumerable<DataGridRow> GetRowsInDirection(DataGridCell c, GeneratorDirection direction)
        {
            var viewport = c.DataGrid.Viewport;

            // Given viewport, if column is visible on screen
            DataGridCellsRange range = viewport.PartialOrFullVisibleCellRange(c); // !!! must use viewport visible not cell range, items are FIXED size
            // Forward uses the bottom-right corner and backward the top-left, so a cell spanning
            // several rows is left past its whole span.
            DataGridRow startRow = (int)direction == (int)GeneratorDirection.Forward ? range.BottomRightCell.Row : range.TopLeftCell.Row;


            return GetRowsInDirection(startRow, direction);
        }

        /// <summary>
        /// Gets enumerable of rows starting from the specified index in the specified direction
        /// </summary>
        /// <param name="startRow">The start row.</param>
        /// <param name="direction">GeneratorDirection object.</param>
        public virtual IEnumerable<DataGridRow> GetRowsInDirection(DataGridRow startRow, GeneratorDirection direction)
        {
            var grid = startRow.DataGrid;

            // The start row itself is left out by stepping one index past it, so the sequence
            // never yields the row the focus is on.
            var index = ((int)direction == (int)GeneratorDirection.Forward) ? startRow.Index + 1 : startRow.Index - 1;
            foreach (var row in grid.Rows.GetVisibleRowsFromIndex(index, direction, false))
            {
                // Rows that are not selectable are filtered out lazily, so the caller's
                // FirstOrDefault stops at the first selectable one.
                if (row.IsSelectable)
                    yield return row;
            }
        }

        /// <summary>
        /// Gets enumerable of columns starting from the last visible edge column of the cell in specified direction
        /// </summary>
        /// <param name="c">The cell.</param>
        /// <param name="direction">GeneratorDirection object.</param>
        public IEnumerable<DataGridColumn> GetColumnsInDirection(DataGridCell c, GeneratorDirection direction)
        {
            var viewport = c.DataGrid.Viewport;


            // Given viewport, if column is visible on screen

            DataGridCellsRange range = viewport.PartialOrFullVisibleCellRange(c); // !!! must use viewport visible not cell range, items are FIXED size
            // As with rows, a cell spanning several columns is left from its outermost column in
            // the direction of travel.
            DataGridColumn startColumn = (int)direction == (int)GeneratorDirection.Forward ? range.BottomRightCell.Column : range.TopLeftCell.Column;

            return GetColumnsInDirection(startColumn, direction);
        }

        /// <summary>
        /// Gets enumerable of columns starting from the specified index in the specified direction
        /// </summary>
        /// <param name="startColumn">The start column.</param>
        /// <param name="direction">GeneratorDirection object.</param>
        public virtual IEnumerable<DataGridColumn> GetColumnsInDirection(DataGridColumn startColumn, GeneratorDirection direction)
        {
            var grid = startColumn.DataGrid;

            // DisplayIndex is used rather than the collection index, so the order follows the
            // columns as they appear on screen.
            var index = ((int)direction == (int)GeneratorDirection.Forward) ? startColumn.DisplayIndex + 1 : startColumn.DisplayIndex - 1;
            foreach (var column in grid.Columns.GetVisibleColumnsFromIndex(index, direction))
            {
                if (column.IsSelectable)
                    yield return column;
            }
        }
    }
}

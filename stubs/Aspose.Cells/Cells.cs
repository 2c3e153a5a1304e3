// Stand-in for Aspose.Cells.Cells (the paid Aspose.Cells library is not served here): the cells
// of one sheet over ClosedXML, with 0-based row and column indexes as in Aspose. As in Aspose, a
// cell counts as existing once it holds a value or style in the file, or once a caller has
// reached it through this[row, column]; MaxRow, MaxColumn, GetCell and the enumeration go by that.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public class Cells : IEnumerable
    {
        private readonly Worksheet _worksheet;
        private HashSet<(int Row, int Column)> _touched = new HashSet<(int Row, int Column)>();

        internal Cells(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        internal IXLWorksheet XlWorksheet
        {
            get { return _worksheet.XlWorksheet; }
        }

        public Cell this[int row, int column]
        {
            get
            {
                _touched.Add((row, column));
                return new Cell(this, row, column);
            }
        }

        /// <summary>
        /// The last row index that holds a cell, -1 when there is none.
        /// </summary>
        public int MaxRow
        {
            get
            {
                IXLRow last = XlWorksheet.LastRowUsed(XLCellsUsedOptions.All);
                int max = last == null ? -1 : last.RowNumber() - 1;
                return _touched.Count == 0 ? max : Math.Max(max, _touched.Max(t => t.Row));
            }
        }

        /// <summary>
        /// The last column index that holds a cell, -1 when there is none.
        /// </summary>
        public int MaxColumn
        {
            get
            {
                IXLColumn last = XlWorksheet.LastColumnUsed(XLCellsUsedOptions.All);
                int max = last == null ? -1 : last.ColumnNumber() - 1;
                return _touched.Count == 0 ? max : Math.Max(max, _touched.Max(t => t.Column));
            }
        }

        /// <summary>
        /// The existing cells, row by row.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            var addresses = new HashSet<(int Row, int Column)>(_touched);
            foreach (IXLCell xlCell in XlWorksheet.CellsUsed(XLCellsUsedOptions.All))
            {
                addresses.Add((xlCell.Address.RowNumber - 1, xlCell.Address.ColumnNumber - 1));
            }
            return addresses.OrderBy(a => a.Row).ThenBy(a => a.Column)
                .Select(a => new Cell(this, a.Row, a.Column)).GetEnumerator();
        }

        /// <summary>
        /// Null when the cell does not exist yet.
        /// </summary>
        public Cell GetCell(int row, int column)
        {
            if (_touched.Contains((row, column)) || !XlWorksheet.Cell(row + 1, column + 1).IsEmpty(XLCellsUsedOptions.All))
            {
                return new Cell(this, row, column);
            }
            return null;
        }

        public void CopyRow(Cells sourceCells, int sourceRowIndex, int destinationRowIndex)
        {
            CopyRows(sourceCells, sourceRowIndex, destinationRowIndex, 1);
        }

        /// <summary>
        /// Copies the rows' values, styles, merged areas and heights.
        /// </summary>
        public void CopyRows(Cells sourceCells, int sourceRowIndex, int destinationRowIndex, int rowNumber)
        {
            IXLWorksheet source = sourceCells.XlWorksheet;
            int lastColumn = Math.Max(sourceCells.MaxColumn, 0) + 1;
            source.Range(sourceRowIndex + 1, 1, sourceRowIndex + rowNumber, lastColumn)
                .CopyTo(XlWorksheet.Cell(destinationRowIndex + 1, 1));
            for (int i = 0; i < rowNumber; i++)
            {
                XlWorksheet.Row(destinationRowIndex + 1 + i).Height = source.Row(sourceRowIndex + 1 + i).Height;
            }
            foreach (var t in sourceCells._touched.Where(t => t.Row >= sourceRowIndex && t.Row < sourceRowIndex + rowNumber).ToList())
            {
                _touched.Add((t.Row - sourceRowIndex + destinationRowIndex, t.Column));
            }
        }

        public void InsertRows(int rowIndex, int totalRows)
        {
            XlWorksheet.Row(rowIndex + 1).InsertRowsAbove(totalRows);
            Shift(t => t.Row >= rowIndex ? (t.Row + totalRows, t.Column) : t);
        }

        public void DeleteRows(int rowIndex, int totalRows)
        {
            XlWorksheet.Rows(rowIndex + 1, rowIndex + totalRows).Delete();
            _touched.RemoveWhere(t => t.Row >= rowIndex && t.Row < rowIndex + totalRows);
            Shift(t => t.Row >= rowIndex ? (t.Row - totalRows, t.Column) : t);
        }

        public void InsertColumns(int columnIndex, int totalColumns)
        {
            XlWorksheet.Column(columnIndex + 1).InsertColumnsBefore(totalColumns);
            Shift(t => t.Column >= columnIndex ? (t.Row, t.Column + totalColumns) : t);
        }

        /// <summary>
        /// Formulas elsewhere are updated by ClosedXML whatever updateReference says.
        /// </summary>
        public void DeleteColumns(int columnIndex, int totalColumns, bool updateReference)
        {
            XlWorksheet.Columns(columnIndex + 1, columnIndex + totalColumns).Delete();
            _touched.RemoveWhere(t => t.Column >= columnIndex && t.Column < columnIndex + totalColumns);
            Shift(t => t.Column >= columnIndex ? (t.Row, t.Column - totalColumns) : t);
        }

        public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            XlWorksheet.Range(firstRow + 1, firstColumn + 1, firstRow + totalRows, firstColumn + totalColumns).Merge();
        }

        /// <summary>
        /// A range between two cell names such as "A1" and "C3".
        /// </summary>
        public Range CreateRange(string upperLeftCell, string lowerRightCell)
        {
            return new Range(XlWorksheet.Range(upperLeftCell + ":" + lowerRightCell));
        }

        /// <summary>
        /// The width in characters.
        /// </summary>
        public double GetColumnWidth(int column)
        {
            return XlWorksheet.Column(column + 1).Width;
        }

        /// <summary>
        /// The height in points.
        /// </summary>
        public double GetRowHeight(int row)
        {
            return XlWorksheet.Row(row + 1).Height;
        }

        internal void CopyTouched(Cells source)
        {
            _touched = new HashSet<(int Row, int Column)>(source._touched);
        }

        private void Shift(Func<(int Row, int Column), (int Row, int Column)> move)
        {
            _touched = new HashSet<(int Row, int Column)>(_touched.Select(move));
        }
    }
}

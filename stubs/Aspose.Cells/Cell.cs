// Stand-in for Aspose.Cells.Cell (the paid Aspose.Cells library is not served here): one cell of
// a ClosedXML worksheet. Row and Column are 0-based as in Aspose.
using System;
using System.Globalization;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public class Cell
    {
        private readonly Cells _cells;
        private readonly int _row;
        private readonly int _column;

        internal Cell(Cells cells, int row, int column)
        {
            _cells = cells;
            _row = row;
            _column = column;
        }

        internal IXLCell XlCell
        {
            get { return _cells.XlWorksheet.Cell(_row + 1, _column + 1); }
        }

        public int Row
        {
            get { return _row; }
        }

        public int Column
        {
            get { return _column; }
        }

        /// <summary>
        /// The cell's name, such as "B3".
        /// </summary>
        public string Name
        {
            get { return XlCell.Address.ToStringRelative(); }
        }

        /// <summary>
        /// Null for an empty cell; otherwise a string, a double (every number), a bool, a DateTime
        /// or a TimeSpan. Setting null empties the cell and keeps its style; a value of another
        /// type is stored as its text.
        /// </summary>
        public object Value
        {
            get
            {
                XLCellValue value = XlCell.Value;
                switch (value.Type)
                {
                    case XLDataType.Blank:
                        return null;
                    case XLDataType.Boolean:
                        return value.GetBoolean();
                    case XLDataType.Number:
                        return value.GetNumber();
                    case XLDataType.DateTime:
                        return value.GetDateTime();
                    case XLDataType.TimeSpan:
                        return value.GetTimeSpan();
                    default:
                        return value.ToString(CultureInfo.CurrentCulture);
                }
            }
            set
            {
                XLCellValue cellValue;
                try
                {
                    cellValue = XLCellValue.FromObject(value, CultureInfo.CurrentCulture);
                }
                catch (ArgumentException)
                {
                    cellValue = value.ToString();
                }
                XlCell.Value = cellValue;
            }
        }

        /// <summary>
        /// The value as the cell shows it, after its number format.
        /// </summary>
        public string StringValue
        {
            get { return XlCell.GetFormattedString(CultureInfo.CurrentCulture); }
        }

        /// <summary>
        /// A copy of the cell's style: changes to it reach the cell only through SetStyle.
        /// </summary>
        public Style GetStyle()
        {
            return new Style(XlCell.Style);
        }

        public void SetStyle(Style style)
        {
            style.ApplyTo(XlCell);
        }
    }
}

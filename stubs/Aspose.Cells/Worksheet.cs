// Stand-in for Aspose.Cells.Worksheet and its page break collections (the paid Aspose.Cells
// library is not served here), over a ClosedXML worksheet.
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public class Worksheet
    {
        private readonly Workbook _workbook;
        private IXLWorksheet _xlWorksheet;
        private readonly Cells _cells;

        internal Worksheet(Workbook workbook, IXLWorksheet xlWorksheet)
        {
            _workbook = workbook;
            _xlWorksheet = xlWorksheet;
            _cells = new Cells(this);
        }

        internal IXLWorksheet XlWorksheet
        {
            get { return _xlWorksheet; }
        }

        public string Name
        {
            get { return _xlWorksheet.Name; }
            set { _xlWorksheet.Name = value; }
        }

        /// <summary>
        /// 0-based position in the workbook.
        /// </summary>
        public int Index
        {
            get { return _xlWorksheet.Position - 1; }
        }

        public Cells Cells
        {
            get { return _cells; }
        }

        public PageSetup PageSetup
        {
            get { return new PageSetup(_xlWorksheet.PageSetup); }
        }

        public Drawing.PictureCollection Pictures
        {
            get { return new Drawing.PictureCollection(this); }
        }

        public HorizontalPageBreakCollection HorizontalPageBreaks
        {
            get { return new HorizontalPageBreakCollection(_xlWorksheet); }
        }

        public VerticalPageBreakCollection VerticalPageBreaks
        {
            get { return new VerticalPageBreakCollection(_xlWorksheet); }
        }

        /// <summary>
        /// Makes this sheet a copy of the source (cells, styles, merges, sizes, pictures, page
        /// setup), keeping this sheet's name and place.
        /// </summary>
        public void Copy(Worksheet sourceSheet)
        {
            string name = _xlWorksheet.Name;
            int position = _xlWorksheet.Position;
            IXLWorksheet oldSheet = _xlWorksheet;
            oldSheet.Delete();
            _xlWorksheet = sourceSheet.XlWorksheet.CopyTo(name, position);
            _cells.CopyTouched(sourceSheet.Cells);
            _workbook.Rewrap(oldSheet, _xlWorksheet, this);
        }
    }

    public class HorizontalPageBreakCollection
    {
        private readonly IXLWorksheet _xlWorksheet;

        internal HorizontalPageBreakCollection(IXLWorksheet xlWorksheet)
        {
            _xlWorksheet = xlWorksheet;
        }

        /// <summary>
        /// The 0-based row index starts a new page (Excel stores the 1-based row above it, the
        /// same number).
        /// </summary>
        public int Add(int row)
        {
            _xlWorksheet.PageSetup.AddHorizontalPageBreak(row);
            return _xlWorksheet.PageSetup.RowBreaks.Count - 1;
        }
    }

    public class VerticalPageBreakCollection
    {
        private readonly IXLWorksheet _xlWorksheet;

        internal VerticalPageBreakCollection(IXLWorksheet xlWorksheet)
        {
            _xlWorksheet = xlWorksheet;
        }

        /// <summary>
        /// The 0-based column index starts a new page.
        /// </summary>
        public int Add(int column)
        {
            _xlWorksheet.PageSetup.AddVerticalPageBreak(column);
            return _xlWorksheet.PageSetup.ColumnBreaks.Count - 1;
        }
    }
}

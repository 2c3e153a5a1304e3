// Stand-in for Aspose.Cells.WorksheetCollection (the paid Aspose.Cells library is not served
// here): the sheets of a workbook, over ClosedXML. Indexes are 0-based as in Aspose.
using System.Linq;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public class WorksheetCollection
    {
        private readonly Workbook _workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            _workbook = workbook;
        }

        public Worksheet this[int index]
        {
            get { return _workbook.Wrap(_workbook.XlWorkbook.Worksheet(index + 1)); }
        }

        /// <summary>
        /// Null when no sheet has that name.
        /// </summary>
        public Worksheet this[string sheetName]
        {
            get
            {
                IXLWorksheet xlWorksheet;
                if (_workbook.XlWorkbook.Worksheets.TryGetWorksheet(sheetName, out xlWorksheet))
                {
                    return _workbook.Wrap(xlWorksheet);
                }
                return null;
            }
        }

        public int Count
        {
            get { return _workbook.XlWorkbook.Worksheets.Count; }
        }

        /// <summary>
        /// Setting it makes that sheet the active and only selected one.
        /// </summary>
        public int ActiveSheetIndex
        {
            get
            {
                IXLWorksheet active = _workbook.XlWorkbook.Worksheets.FirstOrDefault(s => s.TabActive);
                return active == null ? 0 : active.Position - 1;
            }
            set
            {
                foreach (IXLWorksheet xlWorksheet in _workbook.XlWorkbook.Worksheets)
                {
                    bool isActive = xlWorksheet.Position == value + 1;
                    xlWorksheet.TabActive = isActive;
                    xlWorksheet.TabSelected = isActive;
                }
            }
        }

        public void RemoveAt(string name)
        {
            IXLWorksheet xlWorksheet = _workbook.XlWorkbook.Worksheet(name);
            _workbook.Forget(xlWorksheet);
            xlWorksheet.Delete();
        }

        public int IndexOf(Worksheet sheet)
        {
            return sheet == null ? -1 : sheet.Index;
        }

        /// <summary>
        /// Inserts an empty sheet at the index; the sheets from there on move one place back.
        /// </summary>
        public Worksheet Insert(int index, SheetType type, string sheetName)
        {
            return _workbook.Wrap(_workbook.XlWorkbook.Worksheets.Add(sheetName, index + 1));
        }
    }
}

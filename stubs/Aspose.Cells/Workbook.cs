// Stand-in for Aspose.Cells.Workbook (the paid Aspose.Cells library is not served here). It opens
// and saves xlsx files through ClosedXML. Only the members Belnedex.ExBook.AS calls are defined.
// Not done here: saving to PDF or any format other than xlsx/xlsm/xltx/xltm.
using System;
using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public class Workbook : IDisposable
    {
        private XLWorkbook _xlWorkbook;
        private MemoryStream _source;
        private readonly Dictionary<IXLWorksheet, Worksheet> _worksheets = new Dictionary<IXLWorksheet, Worksheet>();
        private readonly WorksheetCollection _worksheetCollection;

        /// <summary>
        /// A new workbook holds one empty sheet, "Sheet1".
        /// </summary>
        public Workbook()
        {
            _xlWorkbook = new XLWorkbook();
            _xlWorkbook.Worksheets.Add("Sheet1");
            _worksheetCollection = new WorksheetCollection(this);
        }

        /// <summary>
        /// The file is read whole into memory, so it is not held open (the report deletes its
        /// temporary copy of the template while the book is still in use). The extension is not
        /// looked at: the report opens a copy named *.tmp.
        /// </summary>
        public Workbook(string file)
        {
            _source = new MemoryStream(File.ReadAllBytes(file));
            _xlWorkbook = new XLWorkbook(_source);
            _worksheetCollection = new WorksheetCollection(this);
        }

        public WorksheetCollection Worksheets
        {
            get { return _worksheetCollection; }
        }

        /// <summary>
        /// The workbook's default style, as a style of its own that can be changed and set on cells.
        /// </summary>
        public Style DefaultStyle
        {
            get { return new Style(null); }
        }

        internal XLWorkbook XlWorkbook
        {
            get { return _xlWorkbook; }
        }

        /// <summary>
        /// Saves as xlsx (the format is taken from the extension; a PDF is refused).
        /// </summary>
        public void Save(string fileName)
        {
            if (string.Equals(Path.GetExtension(fileName), ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException(Rendering.SheetRender.NotAvailable);
            }
            _xlWorkbook.SaveAs(fileName);
        }

        public void Save(string fileName, SaveOptions saveOptions)
        {
            if (saveOptions != null && saveOptions.SaveFormat == SaveFormat.Pdf)
            {
                throw new NotSupportedException(Rendering.SheetRender.NotAvailable);
            }
            Save(fileName);
        }

        public void Dispose()
        {
            _xlWorkbook.Dispose();
            if (_source != null)
            {
                _source.Dispose();
                _source = null;
            }
            _worksheets.Clear();
        }

        /// <summary>
        /// One wrapper per sheet, so the cells a caller has touched (which Aspose counts as
        /// existing) are remembered between calls.
        /// </summary>
        internal Worksheet Wrap(IXLWorksheet xlWorksheet)
        {
            if (xlWorksheet == null)
            {
                return null;
            }
            Worksheet worksheet;
            if (!_worksheets.TryGetValue(xlWorksheet, out worksheet))
            {
                worksheet = new Worksheet(this, xlWorksheet);
                _worksheets.Add(xlWorksheet, worksheet);
            }
            return worksheet;
        }

        internal void Rewrap(IXLWorksheet oldSheet, IXLWorksheet newSheet, Worksheet worksheet)
        {
            _worksheets.Remove(oldSheet);
            _worksheets[newSheet] = worksheet;
        }

        internal void Forget(IXLWorksheet xlWorksheet)
        {
            _worksheets.Remove(xlWorksheet);
        }
    }
}

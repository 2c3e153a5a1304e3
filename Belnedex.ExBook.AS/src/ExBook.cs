/*
 * Wraps one Aspose.Cells Workbook together with an ExSheetCollection that mirrors its worksheets
 * by name, and offers opening, saving as a workbook or PDF, sheet-by-sheet printing and closing.
 * The Aspose licence is applied once per process through a static flag on first construction. Open
 * rebuilds the sheet collection from the loaded workbook, and PrintOut walks that collection, so
 * sheets must come from Open or be added to Sheets before printing. Each operation adds the
 * exception message to Errors and then rethrows. IsBookOpened depends on _bookName, which only
 * Open sets and Close or a failed Open clears.
 */
using System;
using System.Collections.Generic;
using Aspose.Cells;
using System.Drawing.Printing;

namespace Belnedex.ExBook.AS
{
    public class ExBook
    {
        public System.Drawing.Printing.PrintPageEventHandler PrintPageEvent;
        public System.Drawing.Printing.QueryPageSettingsEventHandler QueryPageSettingsEvent;

        private Workbook _xlbook;
        private ExSheetCollection _sheets;
        private List<string> _errors;

        private string _bookName = "";

        /// <summary>
        /// Shared by all instances and set after the first licensing attempt even when that attempt
        /// failed, because SetLicenseOfAsposeDlls swallows every exception.
        /// </summary>
        public static bool _isSetLicense = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExBook()
        {
            if (!_isSetLicense)
            {
                SetLicenseOfAsposeDlls();
                _isSetLicense = true;
            }
            _xlbook = new Workbook();
            // The collection receives this book, and Open later refills it.
            _sheets = new ExSheetCollection(this);
            _errors = new List<string>();
        }

        public ExSheetCollection Sheets
        {
            get
            {
                return _sheets;
            }
        }

        public Workbook XlBook
        {
            get
            {
                return _xlbook;
            }
        }

        public List<string> Errors 
        {
            get
            {
                return _errors;
            } 
        }

        /// <summary>
        /// 該当ファイルをExcelで開く
        /// </summary>
        /// <param name="openBookName"></param>
        public bool Open(string openBookName)
        {
            // The result is only ever true: every failure path rethrows after logging, so callers
            // must catch rather than test for false.
            bool ret = false;
            try
            {
                // Loading into a local first means a failing file leaves _xlbook as it was, though
                // the catch still clears _bookName, so IsBookOpened then reports false.
                Workbook newBook = new Workbook(openBookName);
                if (_xlbook != null)
                {
                    // The previous workbook is disposed after the new file is loaded.
                    _xlbook.Dispose();
                }
                _xlbook = newBook;
                _bookName = openBookName;
                // Existing ExSheet entries are dropped and one new entry is created per worksheet,
                // in worksheet order and keyed by name.
                _sheets.Clear();
                for (int i = 0; i < _xlbook.Worksheets.Count; i++)
                {
                    ExSheet xlsheet = new ExSheet(_sheets, _xlbook.Worksheets[i].Name);
                    _sheets.Add(xlsheet);
                }
                ret = true;
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex.Message);
                _bookName = "";
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// 別名で保存
        /// </summary>
        public bool SaveAs(string filePath)
        {
            bool ret = false;
            try
            {
                _xlbook.Save(filePath);
                ret = true;
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex.Message);
                throw ex;
		    }
            return ret;
        }

        /// <summary>
        /// Pdfファイルを保存する
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool SavePdf(string filePath)
        {
            bool ret = false;
            try
            {
                // Sets the creation time to now, embeds images as BMP and turns PDF compression
                // off.
                PdfSaveOptions opt = new PdfSaveOptions(SaveFormat.Pdf);
                opt.CreatedTime = DateTime.Now;
                opt.ImageType = System.Drawing.Imaging.ImageFormat.Bmp;
                opt.PdfCompression = Aspose.Cells.Rendering.PdfCompressionCore.None;
                _xlbook.Save(filePath, opt);
                ret = true;
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex.Message);
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// 通常の印刷を行う
        /// </summary>
        /// <param name="printerName"></param>
        /// <returns></returns>
        public bool PrintOut(string printerName)
        {
            bool ret = false;
            try
            {
                // One options object is reused for every sheet: blank pages are skipped and
                // rendering runs at 1200 dpi in both directions.
                Aspose.Cells.Rendering.ImageOrPrintOptions opt = new Aspose.Cells.Rendering.ImageOrPrintOptions();
                opt.ImageFormat = System.Drawing.Imaging.ImageFormat.Bmp;
                opt.PrintingPage = PrintingPageType.IgnoreBlank;
                opt.VerticalResolution = 1200;
                opt.HorizontalResolution = 1200;

                foreach(ExSheet sheet in _sheets)
                {
                    // Both handlers are reset on each pass so a sheet without its own handlers
                    // does not inherit the previous sheet's.
                    opt.CustomPrintPageEventHandler = null;
                    opt.CustomQueryPageSettingsEventHandler = null;
                    if (sheet.PrintPageEvent != null) 
                    {
                        opt.CustomPrintPageEventHandler = sheet.PrintPageEvent;
                    }
                    if (sheet.QueryPageSettingsEvent != null)
                    {
                        opt.CustomQueryPageSettingsEventHandler = sheet.QueryPageSettingsEvent;
                    }
                    // This changes the worksheet's own PageSetup, so the 600 print quality stays
                    // in the workbook and goes into any later save.
                    sheet.XlSheet.PageSetup.PrintQuality = 600;

                    // Each sheet gets its own SheetRender and is sent to the named printer
                    // separately, in collection order.
                    Aspose.Cells.Rendering.SheetRender sr = new Aspose.Cells.Rendering.SheetRender(sheet.XlSheet, opt);
                    sr.ToPrinter(printerName);
                }

                ret = true;
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex.Message);
                throw ex;
            }
            return ret;
        }

        public void Close()
        {
            // The ExSheet entries are disposed but left in the collection until the next Open
            // clears it.
            _xlbook.Dispose();
            _bookName = "";
            foreach (ExSheet s in _sheets)
            {
                s.Dispose();
            }
        }

        /// <summary>
        /// ファイルが開いているかどうか確認する
        /// </summary>
        /// <returns></returns>
        public bool IsBookOpened()
        {
            // Only a successful Open sets the name and Close clears it, so a new instance holding
            // an empty workbook, or a closed one, reports false.
            return (_bookName.Length > 0);
        }

        // Aspose ライチェンスファイルを初期化
        private static void SetLicenseOfAsposeDlls()
        {
            try
            {
                // Any failure while loading the licence file is swallowed, so construction carries
                // on without reporting it.
                Aspose.Cells.License lic = new Aspose.Cells.License();
                lic.SetLicense("Aspose.Cells.lic");
            }
            catch 
            {
            }
        }

    }

}

// Stand-in for Aspose.Cells.Rendering (the paid Aspose.Cells library is not served here).
// Aspose's own renderer (sheet to printer, sheet to image) is not rebuilt: SheetRender answers
// that rendering is not available. Nothing in the program calls it (ExBook.PrintOut and
// ExSheet.OutputWorkSheetImage have no callers); printing goes through Excel itself.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace Aspose.Cells.Rendering
{
    public enum PdfCompressionCore
    {
        None,
    }

    public class ImageOrPrintOptions
    {
        public ImageFormat ImageFormat { get; set; }

        public PixelFormat PixelFormat { get; set; }

        public PrintingPageType PrintingPage { get; set; }

        public int HorizontalResolution { get; set; }

        public int VerticalResolution { get; set; }

        public PrintPageEventHandler CustomPrintPageEventHandler { get; set; }

        public QueryPageSettingsEventHandler CustomQueryPageSettingsEventHandler { get; set; }
    }

    public class SheetRender
    {
        internal const string NotAvailable = "Rendering a sheet to a printer, an image or a PDF is not available in this stand-in for Aspose.Cells.";

        public SheetRender(Worksheet worksheet, ImageOrPrintOptions options)
        {
        }

        public void ToPrinter(string printerName)
        {
            throw new NotSupportedException(NotAvailable);
        }

        public Bitmap ToImage(int pageIndex)
        {
            throw new NotSupportedException(NotAvailable);
        }
    }
}

// Stand-in for Aspose.Cells.SaveOptions and PdfSaveOptions (the paid Aspose.Cells library is not
// served here). They only carry the settings; Workbook.Save refuses to write a PDF, since no PDF
// renderer stands behind this stand-in.
using System;
using System.Drawing.Imaging;

namespace Aspose.Cells
{
    public class SaveOptions
    {
        public SaveOptions(SaveFormat saveFormat)
        {
            SaveFormat = saveFormat;
        }

        public SaveFormat SaveFormat { get; }
    }

    public class PdfSaveOptions : SaveOptions
    {
        public PdfSaveOptions(SaveFormat saveFormat)
            : base(saveFormat)
        {
        }

        public DateTime CreatedTime { get; set; }

        public ImageFormat ImageType { get; set; }

        public Rendering.PdfCompressionCore PdfCompression { get; set; }
    }
}

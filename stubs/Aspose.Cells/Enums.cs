// Stand-in for the Aspose.Cells enums and delegate that Belnedex.ExBook.AS and the report sheets
// name (the paid Aspose.Cells library is not served here). Only the members used are defined.
using System;

namespace Aspose.Cells
{
    public enum SaveFormat
    {
        Xlsx,
        Pdf,
    }

    public enum SheetType
    {
        Worksheet,
    }

    public enum PrintingPageType
    {
        Default,
        IgnoreBlank,
    }

    public enum BorderType
    {
        TopBorder,
        BottomBorder,
        LeftBorder,
        RightBorder,
    }

    public enum CellBorderType
    {
        None,
        Thin,
        Medium,
        Dashed,
        Dotted,
        Thick,
        Double,
        Hair,
        MediumDashed,
        DashDot,
        MediumDashDot,
        DashDotDot,
        MediumDashDotDot,
        SlantedDashDot,
    }

    public enum FontUnderlineType
    {
        None,
        Single,
    }

    /// <summary>
    /// Held only as a field type by ExSheet; this stand-in never raises it.
    /// </summary>
    public delegate void DrawObjectEventHandler(object sender, EventArgs e);
}

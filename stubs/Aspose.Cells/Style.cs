// Stand-in for Aspose.Cells.Style, Font and Range (the paid Aspose.Cells library is not served
// here). A Style is taken from a cell (or is the workbook default) and carries the changes made to
// it: borders, text wrapping and underline, the only ones the program makes. SetStyle puts the
// cell's whole style on the target, then those changes. Not done here: Aspose's other style
// members (fonts, fills, number formats and alignment other than wrapping are only copied).
using System.Collections.Generic;
using System.Drawing;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public class Style
    {
        private readonly IXLStyle _source;
        private readonly Dictionary<BorderType, (CellBorderType Line, Color Color)> _borders = new Dictionary<BorderType, (CellBorderType Line, Color Color)>();
        private bool? _isTextWrapped;

        /// <summary>
        /// A null source stands for the workbook's default style.
        /// </summary>
        internal Style(IXLStyle source)
        {
            _source = source;
            Font = new Font(source == null ? FontUnderlineType.None : ToUnderline(source.Font.Underline));
        }

        public Font Font { get; }

        public bool IsTextWrapped
        {
            get { return _isTextWrapped ?? (_source != null && _source.Alignment.WrapText); }
            set { _isTextWrapped = value; }
        }

        public void SetBorder(BorderType borderEdge, CellBorderType borderStyle, Color borderColor)
        {
            _borders[borderEdge] = (borderStyle, borderColor);
        }

        internal void ApplyTo(IXLCell target)
        {
            target.Style = _source ?? target.Worksheet.Workbook.Style;
            IXLStyle style = target.Style;
            foreach (KeyValuePair<BorderType, (CellBorderType Line, Color Color)> border in _borders)
            {
                XLBorderStyleValues line = ToLine(border.Value.Line);
                XLColor color = XLColor.FromColor(border.Value.Color);
                switch (border.Key)
                {
                    case BorderType.TopBorder:
                        style.Border.TopBorder = line;
                        style.Border.TopBorderColor = color;
                        break;
                    case BorderType.BottomBorder:
                        style.Border.BottomBorder = line;
                        style.Border.BottomBorderColor = color;
                        break;
                    case BorderType.LeftBorder:
                        style.Border.LeftBorder = line;
                        style.Border.LeftBorderColor = color;
                        break;
                    case BorderType.RightBorder:
                        style.Border.RightBorder = line;
                        style.Border.RightBorderColor = color;
                        break;
                }
            }
            if (_isTextWrapped.HasValue)
            {
                style.Alignment.WrapText = _isTextWrapped.Value;
            }
            if (Font.IsUnderlineSet)
            {
                style.Font.Underline = Font.Underline == FontUnderlineType.Single ? XLFontUnderlineValues.Single : XLFontUnderlineValues.None;
            }
        }

        /// <summary>
        /// Any underline other than none, double and accounting kinds included, reads here as
        /// Single, whereas Aspose's Font.Underline reports the kind the cell actually has.
        /// </summary>
        private static FontUnderlineType ToUnderline(XLFontUnderlineValues underline)
        {
            return underline == XLFontUnderlineValues.None ? FontUnderlineType.None : FontUnderlineType.Single;
        }

        private static XLBorderStyleValues ToLine(CellBorderType line)
        {
            switch (line)
            {
                case CellBorderType.Thin: return XLBorderStyleValues.Thin;
                case CellBorderType.Medium: return XLBorderStyleValues.Medium;
                case CellBorderType.Dashed: return XLBorderStyleValues.Dashed;
                case CellBorderType.Dotted: return XLBorderStyleValues.Dotted;
                case CellBorderType.Thick: return XLBorderStyleValues.Thick;
                case CellBorderType.Double: return XLBorderStyleValues.Double;
                case CellBorderType.Hair: return XLBorderStyleValues.Hair;
                case CellBorderType.MediumDashed: return XLBorderStyleValues.MediumDashed;
                case CellBorderType.DashDot: return XLBorderStyleValues.DashDot;
                case CellBorderType.MediumDashDot: return XLBorderStyleValues.MediumDashDot;
                case CellBorderType.DashDotDot: return XLBorderStyleValues.DashDotDot;
                case CellBorderType.MediumDashDotDot: return XLBorderStyleValues.MediumDashDotDot;
                case CellBorderType.SlantedDashDot: return XLBorderStyleValues.SlantDashDot;
                default: return XLBorderStyleValues.None;
            }
        }
    }

    public class Font
    {
        private FontUnderlineType _underline;

        internal Font(FontUnderlineType underline)
        {
            _underline = underline;
        }

        public FontUnderlineType Underline
        {
            get { return _underline; }
            set
            {
                _underline = value;
                IsUnderlineSet = true;
            }
        }

        internal bool IsUnderlineSet { get; private set; }
    }

    public class Range
    {
        private readonly IXLRange _xlRange;

        internal Range(IXLRange xlRange)
        {
            _xlRange = xlRange;
        }

        /// <summary>
        /// Puts the style on every cell of the range.
        /// </summary>
        public void SetStyle(Style style)
        {
            foreach (IXLCell cell in _xlRange.Cells(false))
            {
                style.ApplyTo(cell);
            }
        }
    }
}

// Stand-in for Aspose.Cells.PageSetup (the paid Aspose.Cells library is not served here), over
// ClosedXML's page setup. Margins are in centimetres as in Aspose (Excel keeps inches).
using System.Linq;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public class PageSetup
    {
        private const double CentimetresPerInch = 2.54;
        private readonly IXLPageSetup _xlPageSetup;

        internal PageSetup(IXLPageSetup xlPageSetup)
        {
            _xlPageSetup = xlPageSetup;
        }

        /// <summary>
        /// A range such as "A1:J80"; setting it replaces any print area the sheet had.
        /// </summary>
        public string PrintArea
        {
            get { return string.Join(",", _xlPageSetup.PrintAreas.Select(r => r.RangeAddress.ToString())); }
            set
            {
                _xlPageSetup.PrintAreas.Clear();
                if (!string.IsNullOrEmpty(value))
                {
                    _xlPageSetup.PrintAreas.Add(value);
                }
            }
        }

        /// <summary>
        /// Section 0 is the left part of the header, 1 the centre, 2 the right; the text replaces
        /// what that part held. Excel's header codes (&amp;P and the like) pass through unchanged.
        /// </summary>
        public void SetHeader(int section, string headerScript)
        {
            IXLHFItem item;
            switch (section)
            {
                case 0:
                    item = _xlPageSetup.Header.Left;
                    break;
                case 1:
                    item = _xlPageSetup.Header.Center;
                    break;
                default:
                    item = _xlPageSetup.Header.Right;
                    break;
            }
            item.Clear(XLHFOccurrence.AllPages);
            item.AddText(headerScript, XLHFOccurrence.AllPages);
        }

        public double LeftMargin
        {
            get { return _xlPageSetup.Margins.Left * CentimetresPerInch; }
            set { _xlPageSetup.Margins.Left = value / CentimetresPerInch; }
        }

        public double RightMargin
        {
            get { return _xlPageSetup.Margins.Right * CentimetresPerInch; }
            set { _xlPageSetup.Margins.Right = value / CentimetresPerInch; }
        }

        public double TopMargin
        {
            get { return _xlPageSetup.Margins.Top * CentimetresPerInch; }
            set { _xlPageSetup.Margins.Top = value / CentimetresPerInch; }
        }

        public double BottomMargin
        {
            get { return _xlPageSetup.Margins.Bottom * CentimetresPerInch; }
            set { _xlPageSetup.Margins.Bottom = value / CentimetresPerInch; }
        }

        public double HeaderMargin
        {
            get { return _xlPageSetup.Margins.Header * CentimetresPerInch; }
            set { _xlPageSetup.Margins.Header = value / CentimetresPerInch; }
        }

        public double FooterMargin
        {
            get { return _xlPageSetup.Margins.Footer * CentimetresPerInch; }
            set { _xlPageSetup.Margins.Footer = value / CentimetresPerInch; }
        }

        /// <summary>
        /// Print resolution in dots per inch, both directions.
        /// </summary>
        public int PrintQuality
        {
            get { return _xlPageSetup.HorizontalDpi; }
            set
            {
                _xlPageSetup.HorizontalDpi = value;
                _xlPageSetup.VerticalDpi = value;
            }
        }
    }
}

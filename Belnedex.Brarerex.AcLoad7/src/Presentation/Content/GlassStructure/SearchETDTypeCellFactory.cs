/*
 * Draws the row headers of a C1FlexGrid. Row 0 and rows whose header is "－" get the default
 * centred text. Column 2 shows an image named by the header text. Other header cells get the
 * default text with a fixed line height.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using C1.WPF.FlexGrid;
using static Belnedex.Brarerex.AcLoad7.Common.Constant;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    public class SearchETDTypeCellFactory : CellFactory
    {
        public override void CreateRowHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            // A missing header becomes "", so the "－" comparison and the image path never see
            // null.
            var rowHeader = (grid.RowHeaders[rng.Row, rng.Column] ?? "").ToString();
            // This test runs first, so a "－" row shows centred text even in column 2 and no image
            // is looked up.
            if(rng.Row == 0 || rowHeader == "－")
            {
                base.CreateRowHeaderContent(grid, bdr, rng);
                (bdr.Child as TextBlock).TextAlignment = TextAlignment.Center;
                return;
            }
            if (rng.Column == 2)
            {
                var img = new Image();
                // The header text is used as the file name under the image folder at the
                // application's base URI.
                var p = string.Format("{0}/Presentation/Image/壁タイプ/{1}", AppUri.AbsoluteUri, rowHeader);
                img.Source = new ImageSourceConverter().ConvertFromString(p) as ImageSource;
                var bmp = img.Source as BitmapSource;
                // The image is sized to its pixel dimensions, and layout rounding keeps it on
                // whole pixels.
                img.Width = bmp.PixelWidth;
                img.Height = bmp.PixelHeight;
                img.UseLayoutRounding = true;

                bdr.Child = img;
                return;
            }

            base.CreateRowHeaderContent(grid, bdr, rng);
            var tbx = bdr.Child as TextBlock;
            if (tbx != null)
            {
                // BlockLineHeight makes each line exactly 14 units tall, whatever the font's own
                // metrics.
                tbx.LineHeight = 14;
                tbx.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
            }
        }
    }
}

/*
 * Image helpers: Chain joins two bitmaps side by side or stacked into a new bitmap, and LoadImage
 * reads an image file's raw bytes through FileUtility.LoadBytes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AlriDex.Common
{
    /// <summary>
    /// 画像ユーティリティクラス
    /// </summary>
    public class GraphicsUtility
    {
        /// <summary>
        /// 画像連結メソッド
        /// </summary>
        /// <param name="img1">連結する画像１</param>
        /// <param name="img2">連結する画像２</param>
        /// <param name="isHorizontal">横方向で連結する場合True (デフォルト) 縦方向で連結する場合 False</param>
        /// <returns>連結した画像</returns>
        public static Bitmap Chain(Bitmap img1, Bitmap img2, bool isHorizontal = true)
        {
            if (img1 == null || img2 == null) { return null; }

            // Horizontally, widths add and the height is the larger one, so 100x50 and 80x70 give
            // 180x70 with img2 at (100, 0). Vertically the roles swap, and img2 goes at (0,
            // img1.Height).
            var newWidth = isHorizontal ? img1.Width + img2.Width : Math.Max(img1.Width, img2.Width);
            var newHeight = isHorizontal ? Math.Max(img1.Height, img2.Height) : img1.Height + img2.Height;
            var pt2 = isHorizontal ? new Point(img1.Width, 0) : new Point(0, img1.Height);

            // Areas not covered by the smaller image keep the new bitmap's initial pixels; the
            // caller owns the result and should dispose it.
            var img3 = new Bitmap(newWidth, newHeight);
            using (var g = Graphics.FromImage(img3))
            {
                g.DrawImage(img1, new Point(0, 0));
                g.DrawImage(img2, pt2);
            }

            return img3;
        }

        /// <summary>
        /// バイナリファイルをbyte配列で取り出すメソッド
        /// </summary>
        /// <param name="filePath">画像のパス</param>
        /// <returns>画像のバイト配列</returns>
        public static byte[] LoadImage(string filePath)
        {
            return FileUtility.LoadBytes(filePath);
        }
    }
}

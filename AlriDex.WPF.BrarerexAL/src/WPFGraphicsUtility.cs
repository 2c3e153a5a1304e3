/*
 * Turns images into frozen WPF BitmapImage objects. Both methods decode fully from a stream inside
 * EndInit and then freeze the image, so the stream can be closed at once and the image can be used
 * from any thread.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace AlriDex.WPF
{
    /// <summary>
    /// WPFの画像関連ユーティリティ
    /// </summary>
    public static class WPFGraphicsUtility
    {
        /// <summary>
        /// System.Drawing.BitmapをBitmapImageに変換する
        /// </summary>
        /// <param name="bitmap">変換元</param>
        /// <returns>変換後の画像(固定済み)</returns>
        public static BitmapImage ToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null) { return null; }

            using (var stream = new MemoryStream())
            {
                // PNG keeps transparency. The stream must be rewound after saving, or the decoder
                // would start at its end and find no data.
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;

                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole image during EndInit. That is what lets the using block
                // dispose the stream before the image is used.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// 画像ファイルを指定サイズで読み込む(ファイルはロックしない)
        /// </summary>
        /// <param name="filePath">画像ファイルパス</param>
        /// <param name="decodePixelWidth">デコード幅</param>
        /// <param name="decodePixelHeight">デコード高さ</param>
        /// <param name="option">読込完了前に画像の設定を変更する処理</param>
        /// <returns>読み込んだ画像(固定済み)</returns>
        public static BitmapImage FileToBitmapImage(string filePath, int decodePixelWidth, int decodePixelHeight, Action<BitmapImage> option = null)
        {
            using (var stream = File.OpenRead(filePath))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                // A value of 0 leaves that dimension unset; setting only one of the two keeps the
                // aspect ratio.
                image.DecodePixelWidth = decodePixelWidth;
                image.DecodePixelHeight = decodePixelHeight;
                // The callback runs between BeginInit and EndInit, so it can still set properties
                // that become fixed once initialization ends.
                option?.Invoke(image);
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}

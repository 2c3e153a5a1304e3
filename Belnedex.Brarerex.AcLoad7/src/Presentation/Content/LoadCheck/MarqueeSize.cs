/*
 * Holds a marquee rectangle whose stored width and height are already reduced by the margin. Each
 * setter subtracts Constant.GridMarqueeOffset twice, once per side, and clamps the result at zero,
 * so neither getter ever returns a negative size.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck
{
    /// <summary>
    /// マーキーの矩形データクラス
    /// </summary>
    public class MarqueeSize
    {
        private double width;
        /// <summary>
        /// 幅
        /// </summary>
        public double Width
        {
            get
            {
                return this.width;
            }
            // Assigning 2 × GridMarqueeOffset or less stores 0. The getter returns the reduced
            // value, so reading a size and writing it back shrinks it again.
            set
            {
                // マーキーの余白分減算
                value = value - (Constant.GridMarqueeOffset * 2);
                if (value < 0)
                {
                    value = 0;
                }
                this.width = value;
            }
        }
        private double height;

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height
        {
            get
            {
                return this.height;
            }
            set
            {
                // マーキーの余白分減算
                value = value - (Constant.GridMarqueeOffset * 2);
                if (value < 0)
                {
                    value = 0;
                }
                this.height = value;
            }
        }
    }
}

using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 窓サッシすき間風量の風速の一行: 夏期と冬期の風速
    /// </summary>
    public class DraftWindSpeedDc
    {
        /// <summary>
        /// 行ヘッダー名
        /// </summary>
        public string HeaderName { get; set; }

        /// <summary>
        /// 夏期の風速
        /// </summary>
        public WindSpeedType DraftLoadSashSummerWindSpeed { get; set; }

        /// <summary>
        /// 冬期の風速
        /// </summary>
        public WindSpeedType DraftLoadSashWinterWindSpeed { get; set; }
    }
}

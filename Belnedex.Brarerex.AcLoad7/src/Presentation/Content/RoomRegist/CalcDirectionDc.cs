using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 窓サッシすき間風量の計算対象方位の選択
    /// </summary>
    public class CalcDirectionDc
    {
        /// <summary>
        /// 計算対象方位の種類
        /// </summary>
        public SashDraftDirectionType DraftLoadSashDirection { get; set; }
    }
}

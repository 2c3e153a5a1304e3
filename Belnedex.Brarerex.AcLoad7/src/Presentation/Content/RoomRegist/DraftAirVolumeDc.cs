using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 窓サッシすき間風量の一行: 室の窓構造体の写し
    /// </summary>
    public class DraftAirVolumeDc : RoomStructure
    {
        /// <summary>
        /// 室の窓構造体(ViewOrder順)の中の位置. OK時に値を書き戻す先を決める.
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        /// 記号
        /// </summary>
        public string StructureName { get; set; }
    }
}

using System.Web.Script.Serialization;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck
{
    /// <summary>
    /// 負荷帳概要（ライン）データクラス
    /// C1FlexGridにバインドして使用
    /// </summary>
    public class OutlineDC
    {
        #region Property

        /// <summary>
        /// ライン階層
        /// </summary>
        public int? Level { get; set; }
        /// <summary>
        /// ライン番号
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// ライン名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>フロア名</summary>
        public string FloorName { get; set; }

        /// <summary>
        /// ゾーン負荷
        /// </summary>
        public ZoneLoad ZoneLoad { get; set; }

        /// <summary>
        /// 室負荷
        /// </summary>
        public RoomLoad RoomLoad { get; set; }
        /// <summary>
        /// 室数
        /// </summary>
        public int? RoomCount { get; set; }
        #endregion
    }
}

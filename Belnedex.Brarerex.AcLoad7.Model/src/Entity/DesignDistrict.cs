using Belnedex.CommonEntity;
using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 設計区分
    /// </summary> 
    [DataContract()]
    public class DesignDistrict : EntityBase
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember()]
        public int ID { get; set; }

        /// <summary>
        /// 計算タブの表示順　※ビューに表示される順番
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 総合設計区分名
        /// </summary>
        [DataMember()]
        public string CombinationDistrictName { get; set; }

        /// <summary>
        /// 外気条件定常ID
        /// </summary>
        [DataMember()]
        public int OutdoorConditionID { get; set; }

        /// <summary>
        /// ガラス面日射熱取得区分ID
        /// </summary>
        [DataMember()]
        public int GlassSurfaceSolarHeatDistrictID { get; set; }

        /// <summary>
        /// 太陽位置区分ID
        /// </summary>
        [DataMember()]
        public int SunAngleDistrictID { get; set; }

        /// <summary>
        /// 地盤面相当外気温区分ID
        /// </summary>
        [DataMember()]
        public int ApparentSunAngleDistrictID { get; set; }

        /// <summary>
        /// 相当外壁温度差区分ID
        /// </summary>
        [DataMember()]
        public int EtdDistrictID { get; set; }

        /// <summary>
        /// 不透明床部位地中温度ID
        /// </summary>
        [DataMember()]
        public int UndergroundTempID { get; set; }
    }

}

using Belnedex.CommonEntity;
using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 窓面日射熱取得区分データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class GlassSurfaceSolarHeatDistrict : EntityBase
    {

        /// <summary>
        /// IDの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public int ID { get; set; }

        /// <summary>
        /// ViewOrderの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 名称の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public string Name { get; set; }

        /// <summary>
        /// 備考の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public string Note { get; set; }

        /// <summary>
        /// 窓面日射熱取得区分データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public GlassSurfaceSolarHeatDistrict()
        {
        }

    }
}

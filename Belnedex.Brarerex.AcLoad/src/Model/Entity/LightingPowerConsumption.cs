using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 照明発生熱量を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class LightingPowerConsumption : EntityBase
    {
        #region プロパティ

        /// <summary>
        /// 照明発生熱量ID
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 照明発生熱量名称
        /// </summary>
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        /// 室標準照度(Lx)
        /// </summary>
        [DataMember]
        public virtual decimal? StandardIllumination { get; set; }

        /// <summary>
        /// 蛍光灯　逆富士・トラフ(W/㎡)
        /// </summary>
        [DataMember]
        public virtual decimal? FluorescentUnderOpenPowerConsumption { get; set; }

        /// <summary>
        /// 蛍光灯　ルーバー(W/㎡)
        /// </summary>
        [DataMember]
        public virtual decimal? FluorescentLouverPowerConsumption { get; set; }

        /// <summary>
        /// 蛍光灯　シールドアクリル(W/㎡)
        /// </summary>
        [DataMember]
        public virtual decimal? FluorescentAcrylicCoverPowerConsumption { get; set; }

        /// <summary>
        /// LED　逆富士・トラフ(W/㎡)
        /// </summary>
        [DataMember]
        public virtual decimal? LedUnderOpenPowerConsumption { get; set; }

        /// <summary>
        /// LED　ルーバー(W/㎡)
        /// </summary>
        [DataMember]
        public virtual decimal? LedLouverPowerConsumption { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public string Note { get; set; }

        /// <summary>
        /// 読み取り専用
        /// </summary>
        [DataMember]
        public bool IsReadOnly { get; set; }

        #endregion
    }
}

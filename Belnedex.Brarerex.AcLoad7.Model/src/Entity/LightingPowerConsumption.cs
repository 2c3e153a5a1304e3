using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 照明負荷データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class LightingPowerConsumption : EntityBase
    {
        /// <summary>
        /// IDの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual int ID { get; set; }

        /// <summary>
        /// ViewOrderの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 名称の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual string Name { get; set; }

        /// <summary>
        /// 標準照度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? StandardIllumination { get; set; }

        /// <summary>
        /// 蛍光灯(開放型)の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? FluorescentUnderOpenPowerConsumption { get; set; }

        /// <summary>
        /// 蛍光灯(ルーバー付きアクリルカバー)の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? FluorescentLouverPowerConsumption { get; set; }

        /// <summary>
        /// 蛍光灯(アクリルカバー)の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? FluorescentAcrylicCoverPowerConsumption { get; set; }

        /// <summary>
        /// LED灯(開放型)の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? LedUnderOpenPowerConsumption { get; set; }

        /// <summary>
        /// LED灯(ルーバー付きアクリルカバー)の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? LedLouverPowerConsumption { get; set; }

        /// <summary>
        /// 備考の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public string Note { get; set; }

        /// <summary>
        /// 読み取り専用項目の判断を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// 照明負荷データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public LightingPowerConsumption()
        { }
    }
}

using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 事務用機器消費電力(W/㎡)データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class OfficeMachinePowerConsumption : EntityBase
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
        /// 常規の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? PowerConsumption { get; set; }

        /// <summary>
        /// 常規範囲の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual string PowerConsumptionRange { get; set; }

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
        /// 事務用機器消費電力(W/㎡)データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public OfficeMachinePowerConsumption()
        {
        }
    }
}

using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 事務機発生熱を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class OfficeMachinePowerConsumption : EntityBase
    {
        #region プロパティ

        /// <summary>
        /// 事務機発生熱量ID
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 事務機名称
        /// </summary>
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        /// 消費電力(W/台)
        /// </summary>
        [DataMember]
        public virtual decimal? PowerConsumption { get; set; }

        /// <summary>
        /// 消費電力範囲
        /// </summary>
        [DataMember]
        public virtual string PowerConsumptionRange { get; set; }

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

using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 人体発生熱量を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class HumanCalorificValue : EntityBase
    {
        #region プロパティ

        /// <summary>
        /// 人体発生熱量ID
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 人体発生熱量名称
        /// </summary>
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        /// 人体密度
        /// </summary>
        [DataMember]
        public virtual decimal? PeopleDensity { get; set; }

        /// <summary>
        /// 顕熱
        /// </summary>
        [DataMember]
        public virtual decimal? SH { get; set; }

        /// <summary>
        /// 潜熱
        /// </summary>
        [DataMember]
        public virtual decimal? LH { get; set; }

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

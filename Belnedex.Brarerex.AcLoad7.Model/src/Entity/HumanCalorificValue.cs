using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 人体発熱量データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class HumanCalorificValue : EntityBase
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
        /// 締切密度（人/㎡）の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? PeopleDensity { get; set; }

        /// <summary>
        /// 締切人数（人）の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? PeopleCount { get; set; }

        /// <summary>
        /// 顕熱負荷（W/人）取得率の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? SH { get; set; }

        /// <summary>
        /// 潜熱負荷（W/人）取得率の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? LH { get; set; }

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
        /// 人体発熱量データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public HumanCalorificValue()
        { }
    }
}

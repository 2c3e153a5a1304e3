using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 室内条件グループデータクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class IndoorConditionGroup : EntityUidBase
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
        /// 名称取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual string Name { get; set; }

        /// <summary>
        /// 夏期室内設計温度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? SummerDB { get; set; }

        /// <summary>
        /// 夏期室内設計相対湿度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? SummerRH { get; set; }

        /// <summary>
        /// 冬期室内設計温度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? WinterDB { get; set; }

        /// <summary>
        /// 冬期室内設計相対湿度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? WinterRH { get; set; }

        /// <summary>
        /// 照明負荷の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? LightingLoadPerArea { get; set; }

        /// <summary>
        /// 在室人員密度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? HumanDencity { get; set; }

        /// <summary>
        /// 在室人数の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? HumanCount { get; set; }

        /// <summary>
        /// 人体発熱量の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? HumanLoadLH { get; set; }

        /// <summary>
        /// 人体発熱量の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? HumanLoadSH { get; set; }

        /// <summary>
        /// その他内部発熱の単位床面積当たりの室内機器の容量の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? OtherInnerHeatOAPowerConsumptionPerArea { get; set; }

        /// <summary>
        /// その他内部発熱の機器負荷率の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? OtherInnerHeatOALoadRate { get; set; }

        /// <summary>
        /// 必要換気量の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? OutdoorAirVolumePerPerson { get; set; }

        /// <summary>
        /// 換気回数の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? VentilationCount { get; set; }

        /// <summary>
        /// 読み取り専用項目の判断を返す判定の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 指定した季節の室内温度を取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public decimal? DB(SeasonType season)
        {
            // Any season that is not summer returns the winter temperature. There is no null case
            // for unknown seasons.
            return (season == SeasonType.夏期) ? this.SummerDB : this.WinterDB;
        }

        /// <summary>
        /// 指定した季節の室内設計相対湿度を取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public decimal? RH(SeasonType season)
        {
            // Any season that is not summer returns the winter humidity.
            return (season == SeasonType.夏期) ? this.SummerRH : this.WinterRH;
        }

        /// <summary>
        /// 室内条件グループデータクラスの新しいインスタンスを初期化します。
        /// </summary>
        public IndoorConditionGroup() { }
    }
}

using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 室内条件データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class IndoorCondition : EntityUidBase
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
        /// 夏期室内湿球温度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? SummerWB { get; set; }

        /// <summary>
        /// 夏期露点温度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? SummerDP { get; set; }

        /// <summary>
        /// 夏期室内設計相対湿度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? SummerRH { get; set; }

        /// <summary>
        /// 夏期エンタルピの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? SummerH { get; set; }

        /// <summary>
        /// 夏期絶対湿度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? SummerX { get; set; }

        /// <summary>
        /// 冬期室内設計温度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? WinterDB { get; set; }

        /// <summary>
        /// 冬期室内湿球温度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? WinterWB { get; set; }

        /// <summary>
        /// 冬期露点温度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public decimal? WinterDP { get; set; }

        /// <summary>
        /// 冬期室内設計相対湿度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? WinterRH { get; set; }

        /// <summary>
        /// 冬期エンタルピの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? WinterH { get; set; }

        /// <summary>
        /// 冬期絶対湿度の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? WinterX { get; set; }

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
        /// 指定した季節の室内温度を取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public decimal? DB(SeasonType season)
        {
            // Any season other than summer, including an unexpected enum value, falls to the
            // winter value.
            return (season == SeasonType.夏期) ? this.SummerDB : this.WinterDB;
        }

        /// <summary>
        /// 指定した季節の湿球温度を取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public decimal? WB(SeasonType season)
        {
            // As with DB, everything that is not summer reads the winter field.
            return (season == SeasonType.夏期) ? this.SummerWB : this.WinterWB;
        }

        /// <summary>
        /// 指定した季節の露点温度を取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public decimal? DP(SeasonType season)
        {
            // Everything that is not summer reads the winter field.
            return (season == SeasonType.夏期) ? this.SummerDP : this.WinterDP;
        }

        /// <summary>
        /// 指定した季節の室内設計相対湿度を取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public decimal? RH(SeasonType season)
        {
            // Everything that is not summer reads the winter field.
            return (season == SeasonType.夏期) ? this.SummerRH : this.WinterRH;
        }

        /// <summary>
        /// 指定した季節のエンタルピを取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public decimal? H(SeasonType season)
        {
            // Everything that is not summer reads the winter field.
            return (season == SeasonType.夏期) ? this.SummerH : this.WinterH;
        }

        /// <summary>
        /// 指定した季節の絶対湿度を取得します。
        /// </summary>
        /// <param name="season">季節</param>
        public decimal? X(SeasonType season)
        {
            // Everything that is not summer reads the winter field.
            return (season == SeasonType.夏期) ? this.SummerX : this.WinterX;
        }

        /// <summary>
        /// 室内条件データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public IndoorCondition() { }

    }
}

/*
 * Holds one named indoor design condition for summer and for winter: dry-bulb, wet-bulb,
 * dew-point, relative humidity, enthalpy and absolute humidity, plus a display order, a note and a
 * read-only flag, all marked for data-contract serialization. The six season accessors at the end
 * let callers pass a SeasonType instead of picking the summer or winter property themselves. Each
 * accessor tests only for 夏期 and sends any other value to the winter property, so the season alone
 * never yields null; null comes back only when the chosen property is unset.
 */
using System.Runtime.Serialization;
using Belnedex.CommonEntity;


namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 室内条件を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class IndoorCondition : EntityBase
    {
        #region プロパティ

        /// <summary>
        /// 室内条件ID
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        /// 夏期乾球温度
        /// </summary>
        [DataMember]
        public virtual decimal? SummerDB { get; set; }

        /// <summary>
        /// 夏期湿球温度
        /// </summary>
        [DataMember]
        public decimal? SummerWB { get; set; }

        /// <summary>
        /// 夏期露点温度
        /// </summary>
        [DataMember]
        public decimal? SummerDP { get; set; }

        /// <summary>
        /// 夏期相対湿度
        /// </summary>
        [DataMember]
        public virtual decimal? SummerRH { get; set; }

        /// <summary>
        /// 夏期エンタルピ
        /// </summary>
        [DataMember]
        public virtual decimal? SummerH { get; set; }

        /// <summary>
        /// 夏期絶対湿度
        /// </summary>
        [DataMember]
        public virtual decimal? SummerX { get; set; }

        /// <summary>
        /// 冬期乾球温度
        /// </summary>
        [DataMember]
        public virtual decimal? WinterDB { get; set; }

        /// <summary>
        /// 冬期湿球温度
        /// </summary>
        [DataMember]
        public decimal? WinterWB { get; set; }

        /// <summary>
        /// 冬期露点温度
        /// </summary>
        [DataMember]
        public decimal? WinterDP { get; set; }

        /// <summary>
        /// 冬期相対湿度
        /// </summary>
        [DataMember]
        public virtual decimal? WinterRH { get; set; }

        /// <summary>
        /// 冬期エンタルピ
        /// </summary>
        [DataMember]
        public virtual decimal? WinterH { get; set; }

        /// <summary>
        /// 冬期絶対湿度
        /// </summary>
        [DataMember]
        public virtual decimal? WinterX { get; set; }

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

        /// <summary>
        /// 指定した季節の乾球温度を取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? DB(SeasonType season)
        {
            // Example: with SummerDB 26 and WinterDB 22, 夏期 returns 26 and every other SeasonType
            // value returns 22; the property is read on each call, so later edits to SummerDB or
            // WinterDB show up at once.
            switch (season)
            {
                case SeasonType.夏期:
                    return SummerDB;
                default:
                    return WinterDB;
            }
        }

        /// <summary>
        /// 指定した季節の湿球温度を取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? WB(SeasonType season)
        {
            // Same fallback as DB: only 夏期 picks SummerWB, and a caller that expects null for an
            // unhandled season gets WinterWB instead.
            switch (season)
            {
                case SeasonType.夏期:
                    return SummerWB;
                default:
                    return WinterWB;
            }
        }

        /// <summary>
        /// 指定した季節の露点温度を取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? DP(SeasonType season)
        {
            // Returns the stored dew point as entered; nothing here derives it from the dry-bulb
            // and humidity values, so the two can disagree if only one of them is edited.
            switch (season)
            {
                case SeasonType.夏期:
                    return SummerDP;
                default:
                    return WinterDP;
            }
        }

        /// <summary>
        /// 指定した季節の相対湿度を取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? RH(SeasonType season)
        {
            // Relative humidity is returned as stored with no range check, so any value, however
            // large or negative, passes through unchanged.
            switch (season)
            {
                case SeasonType.夏期:
                    return SummerRH;
                default:
                    return WinterRH;
            }
        }

        /// <summary>
        /// 指定した季節のエンタルピを取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? H(SeasonType season)
        {
            // A null SummerH yields null for 夏期 even when SummerDB and SummerRH are set; no
            // fallback calculation is made.
            switch (season)
            {
                case SeasonType.夏期:
                    return SummerH;
                default:
                    return WinterH;
            }
        }

        /// <summary>
        /// 指定した季節の絶対湿度を取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? X(SeasonType season)
        {
            // Like the other accessors, this one does not check that the season is 冬期 before
            // returning WinterX.
            switch (season)
            {
                case SeasonType.夏期:
                    return SummerX;
                default:
                    return WinterX;
            }
        }
    }
}

/*
 * One row of time-of-day solar heat values, identified by district ID, season and direction, with
 * one nullable value for each of 9, 12, 14 and 16 o'clock. Unlike the CalcTimeType lookups
 * elsewhere, Value selects a slot by a zero-based integer index.
 */
using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 窓面の日射熱取得率、日照取得率データクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class GlassSurfaceSolarHeat : CommonEntity.EntityBase
    {
        [DataMember()]
        public virtual int DistrictID { get; set; }

        /// <summary>
        /// 季節の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual SeasonType Season { get; set; }

        /// <summary>
        /// 方位の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual DirectionTypes Direction { get; set; }

        /// <summary>
        /// 9時の値の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? At09 { get; set; }

        /// <summary>
        /// 12時の値の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? At12 { get; set; }

        /// <summary>
        /// 14時の値の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? At14 { get; set; }

        /// <summary>
        /// 16時の値の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public virtual decimal? At16 { get; set; }

        /// <summary>
        /// 指定した時刻の値を取得します。
        /// </summary>
        /// <param name="timeIndex">時刻のインデックス</param>
        public decimal? Value(int timeIndex)
        {
            // Indexes 0 to 3 map in time order to At09, At12, At14 and At16, so Value(2) returns
            // At14.
            switch (timeIndex)
            {
                case 0:     // 9時
                    return this.At09;
                case 1:     // 12時
                    return this.At12;
                case 2:     // 14時
                    return this.At14;
                case 3:     // 16時
                    return this.At16;
                // Any other index, such as -1 or 4, returns null instead of throwing. This is the
                // same result as an unset slot, so callers cannot tell a bad index from a missing
                // value.
                default:
                    return null;
            }
        }

        /// <summary>
        /// 窓面の日射熱取得率、日照取得率データクラスの新しいインスタンスを初期化します。
        /// </summary>
        public GlassSurfaceSolarHeat()
        {
        }
    }
}

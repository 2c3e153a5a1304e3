/*
 * One row of ground-surface equivalent outdoor temperature. The row is keyed by district ID,
 * season, direction and type, and holds nullable values for 9, 12, 14 and 16 o'clock. Value maps
 * the time-order index used by the standard and air-volume load sheets onto those four hours.
 * Index 0 is 9:00 and index 3 is 16:00.
 */
using static Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 地盤面相当外気温
    /// </summary>
    [DataContract()]
    public class ApparentSunAngle : EntityBase
    {
        /// <summary>
        /// 地盤面相当外気温区分(ID)フィールド
        /// </summary>
        [DataMember()]
        public virtual int DistrictID { get; set; }
        /// <summary>
        /// 季節フィールド
        /// </summary>
        [DataMember()]
        public virtual SeasonType Season { get; set; }
        /// <summary>
        /// 方位フィールド
        /// </summary>
        [DataMember()]
        public virtual DirectionTypes Direction { get; set; }
        /// <summary>
        /// 地盤面相当外気温種類フィールド
        /// </summary>
        [DataMember]
        public virtual ApparentSunAngleType AngleType { get; set; }

        /// <summary>
        /// 9時フィールド
        /// </summary>
        [DataMember()]
        public virtual decimal? At09 { get; set; }
        /// <summary>
        /// 12時フィールド
        /// </summary>
        [DataMember()]
        public virtual decimal? At12 { get; set; }
        /// <summary>
        /// 14時フィールド
        /// </summary>
        [DataMember()]
        public virtual decimal? At14 { get; set; }
        /// <summary>
        /// 16時フィールド
        /// </summary>
        [DataMember()]
        public virtual decimal? At16 { get; set; }
        /// <summary>
        /// 標準負荷計算書タブと風量負荷計算書タブの時刻順のインデックスから該当する時刻の地盤面相当外気温を取得する
        /// </summary>
        /// <param name="timeIndex">標準負荷計算書タブと風量負荷計算書タブの時刻順のインデックス</param>
        /// <returns></returns>
        public decimal? Value(int timeIndex)
        {
            //標準負荷計算書タブと風量負荷計算書タブ用の時刻順のインデックスから該当するフィールドの値を取得する
            switch (timeIndex)
            {
                // Index 0 is the earliest hour, 9 o'clock.
                case 0:
                    return this.At09;
                // Index 1 maps to 12 o'clock.
                case 1:
                    return this.At12;
                // Index 2 maps to 14 o'clock.
                case 2:
                    return this.At14;
                // Index 3 maps to 16 o'clock, the last of the four hours.
                case 3:
                    return this.At16;
                // Any other index, including a negative one or 4 and above, gives null. The caller
                // sees the same null as for an empty hour value.
                default:
                    return null;
            }
        }

    }
}

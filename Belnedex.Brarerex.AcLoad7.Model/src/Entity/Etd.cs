/*
 * One equivalent temperature difference row for outer walls. The row is keyed by district ID, room
 * temperature type, season, wall type and direction. It holds nullable values for 9, 12, 14 and 16
 * o'clock. Value turns the time-order index of the standard and air-volume load sheets into one of
 * those hours. It uses the same 0 to 3 mapping as ApparentSunAngle.Value.
 */
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 相当外壁温度差
    /// </summary>
    [DataContract()]
    public class Etd : EntityBase
    {
        /// <summary>
        /// 相当外壁温度差区分(ID)フィールド
        /// </summary>
        [DataMember()]
        public virtual int DistrictID { get; set; }
        /// <summary>
        /// 室温タイプフィールド
        /// </summary>
        [DataMember()]
        public virtual ETDRoomTempType RoomTemp { get; set; }
        /// <summary>
        /// 季節フィールド
        /// </summary>
        [DataMember()]
        public virtual SeasonType Season { get; set; }
        /// <summary>
        /// 外壁タイプフィールド
        /// </summary>
        [DataMember()]
        public virtual ETDWallType WallType { get; set; }
        /// <summary>
        /// 方位フィールド
        /// </summary>
        [DataMember()]
        public virtual DirectionTypes Direction { get; set; }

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
        /// 標準負荷計算書タブと風量負荷計算書タブの時刻順のインデックスから該当する時刻の外壁温度差を取得する
        /// </summary>
        /// <param name="timeIndex">標準負荷計算書タブと風量負荷計算書タブの時刻順のインデックス</param>
        /// <returns></returns>
        public decimal? Value(int timeIndex)
        {
            //標準負荷計算書タブと風量負荷計算書タブ用の時刻順のインデックスから該当するフィールドの値を取得する
            switch (timeIndex)
            {
                // Index 0 maps to 9 o'clock.
                case 0:
                    return this.At09;
                // Index 1 maps to 12 o'clock.
                case 1:
                    return this.At12;
                // Index 2 maps to 14 o'clock.
                case 2:
                    return this.At14;
                // Index 3 maps to 16 o'clock.
                case 3:
                    return this.At16;
                // An index outside 0 to 3 returns null, which looks the same as an empty hour
                // cell.
                default:
                    return null;
            }
        }
    }
}

/*
 * Serializable record for one envelope element of a room. It ties a room ID and a direction to a
 * structure type, dimensions and areas, draft sash and airtightness settings, and a per-season
 * calculation category and air volumes. Season selectors return the summer field for
 * SeasonType.Summer and the winter field otherwise. DraftWindSashRangeDirections builds the span
 * of directions within four steps either side of a maximum wind direction, wrapping between 北 and
 * 東. IsDraftWindSashDirectionRange tests a direction against that span.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad.Model.Entity;
using Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 室構造一覧リストアイテムEntity
    /// </summary>
    [DataContract]
    public class RoomStructure : EntityBase
    {
        #region 室構造一覧 
        /// <summary>
        /// 室ID
        /// </summary>
        [DataMember]
        public virtual int RoomID { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }
        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }
        /// <summary>
        /// 有効かどうか
        /// </summary>
        [DataMember]
        public virtual bool IsEnabled { get; set; }
        /// <summary>
        /// 方位
        /// </summary>
        [DataMember]
        public virtual DirectionTypes Direction { get; set; }
        /// <summary>
        /// 構造ID
        /// </summary>
        [DataMember]
        public virtual int StructureID { get; set; }
        /// <summary>
        /// 構造種別
        /// </summary>
        [DataMember]
        public virtual ComponentTypes StructureType { get; set; }
        /// <summary>
        /// 【数値：必須】外壁幅m
        /// </summary>
        [DataMember]
        public virtual decimal? Width { get; set; }
        /// <summary>
        /// 【数値：必須】外壁高さm
        /// </summary>
        [DataMember]
        public virtual decimal? Height { get; set; }
        /// <summary>
        /// 【数値：必須】外皮面積m2
        /// </summary>
        [DataMember]
        public virtual decimal? Area { get; set; }
        /// <summary>
        /// 【数値：必須】ガラス面積m
        /// </summary>
        [DataMember]
        public virtual decimal? GlassArea { get; set; }
        /// <summary>
        /// 【参照】「外皮面積」×「枠材」を行います
        /// </summary>
        [DataMember]
        public virtual decimal? Total { get; set; }
        /// <summary>
        /// 天窓ID
        /// </summary>
        [DataMember]
        public virtual int WindowRoofID { get; set; }
        /// <summary>
        /// 非空調室ID
        /// </summary>
        [DataMember]
        public virtual int NonAirconNextRoomID { get; set; }
        /// <summary>
        /// 埋設深さの単位
        /// </summary>
        [DataMember]
        public virtual UndergroundDepthType UndergroundDepth { get; set; }
        /// <summary>
        /// 外皮構成:メモ
        /// </summary>
        [DataMember]
        public virtual string Note { get; set; }
        /// <summary>
        /// 寒冷地ドラフトのサッシ規定
        /// </summary>
        [DataMember]
        public virtual SashDefaultType DraftSash { get; set; }
        /// <summary>
        /// 気密
        /// </summary>
        [DataMember]
        public virtual AirTightnessType AirTightness { get; set; }
        /// <summary>
        /// 【夏】火災状態時の計算方法
        /// </summary>
        [DataMember]
        public virtual bool SummerCalcCategory { get; set; }
        /// <summary>
        /// 【夏】火災時の必要風量:風量[m3/m2]
        /// </summary>
        [DataMember]
        public virtual decimal? SummerAirVolumePerArea { get; set; }
        /// <summary>
        /// 火災時の必要風量:風量[m3/h]
        /// </summary>
        [DataMember]
        public virtual decimal? SummerAirVolume { get; set; }
        /// <summary>
        /// 【冬】火災状態時の計算方法
        /// </summary>
        [DataMember]
        public virtual bool WinterCalcCategory { get; set; }
        /// <summary>
        /// 【冬】火災時の必要風量:風量[m3/m2]
        /// </summary>
        [DataMember]
        public virtual decimal? WinterAirVolumePerArea { get; set; }
        /// <summary>
        /// 火災時の必要風量:風量[m3/h]
        /// </summary>
        [DataMember]
        public virtual decimal? WinterAirVolume { get; set; }
        #endregion

        #region 室構造一覧の計算
        /// <summary>
        /// Returns the summer category for SeasonType.Summer and the winter one for any other
        /// value. Because it is a bool, it reads false rather than null when unset.
        /// </summary>
        public bool CalcCategory(SeasonType season)
        {
            if (season == SeasonType.Summer)
            {
                return SummerCalcCategory;
            }
            return WinterCalcCategory;
        }
        /// <summary>
        /// Returns the per-area air volume in m3/m2 for the season, or null when it was not
        /// entered.
        /// </summary>
        public decimal? AirVolumePerArea(SeasonType season)
        {
            if (season == SeasonType.Summer)
            {
                return SummerAirVolumePerArea;
            }
            return WinterAirVolumePerArea;
        }
        /// <summary>
        /// Returns the absolute air volume in m3/h for the season. It is stored beside the per-area
        /// value and is not derived here from that value or from Area.
        /// </summary>
        public decimal? AirVolume(SeasonType season)
        {
            if (season == SeasonType.Summer)
            {
                return SummerAirVolume;
            }
            return WinterAirVolume;
        }        
        #endregion
        #region ドラフト風上室のサッシ選択

        /// <summary>
        /// ドラフト風上室のサッシ選択　選択範囲を返す
        /// </summary>
        /// <param name="maxWindDirection"></param>
        /// <returns></returns>
        public List<DirectionTypes> DraftWindSashRangeDirections(DirectionTypes maxWindDirection)
        {
            // Stays empty when maxWindDirection is not one of the sixteen listed directions.
            List<DirectionTypes> rangeDirections = new List<DirectionTypes>();

            switch (maxWindDirection)
            {
                case DirectionTypes.東:
                case DirectionTypes.東東南:
                case DirectionTypes.東南１:
                case DirectionTypes.東南２:
                case DirectionTypes.南東２:
                case DirectionTypes.南東１:
                case DirectionTypes.南１:
                case DirectionTypes.南２:
                case DirectionTypes.南西２:
                case DirectionTypes.南西１:
                case DirectionTypes.西南１:
                case DirectionTypes.西南２:
                case DirectionTypes.西:
                case DirectionTypes.西北西:
                case DirectionTypes.北北西:
                case DirectionTypes.北:
                    // Steps four places below the maximum direction. The arithmetic treats the
                    // values from 東 up to 北 as a ring of consecutive integers.
                    var minDirection = (DirectionTypes)((DirectionTypes)maxWindDirection) - 4;
                    // Wraps an underflow past 東 to the top of the ring: for maxWindDirection 東,
                    // the raw value 東-4 becomes 北-3.
                    if ((int)minDirection < (int)DirectionTypes.東)
                    {
                        minDirection = DirectionTypes.北 + 1 + ((int)minDirection - (int)DirectionTypes.東);
                    }
                    var maxDirection = (DirectionTypes)((DirectionTypes)maxWindDirection) + 4;
                    // Wraps an overflow past 北 to the bottom of the ring: for maxWindDirection 北,
                    // the raw value 北+4 becomes 東+3.
                    if ((int)maxDirection > (int)DirectionTypes.北)
                    {
                        maxDirection = DirectionTypes.東 - 1 + ((int)maxDirection - (int)DirectionTypes.北);
                    }
                    // Walks upward from minDirection, wrapping from 北 to 東, until it has added
                    // maxDirection. On a ring of sixteen consecutive values with maxWindDirection
                    // 東, it adds 北-3 through 北 and then 東 through 東+4: nine entries with the
                    // maximum direction in the middle.
                    while (true)
                    {
                        rangeDirections.Add(minDirection);
                        // The check comes after Add so that maxDirection itself is included. It is
                        // also the only exit from the loop.
                        if (minDirection == maxDirection)
                        {
                            break;
                        }
                        minDirection = (DirectionTypes)((DirectionTypes)minDirection) + 1;
                        if ((int)minDirection > (int)DirectionTypes.北)
                        {
                            minDirection = DirectionTypes.東;
                        }
                    }
                    // Leaves the switch with the filled list; any other maxWindDirection goes to
                    // default and returns the empty list.
                    break;
                default:
                    break;
            }
            return rangeDirections;
        }

        /// <summary>
        /// ドラフト風上室のサッシ選択　選択範囲内かどうか
        /// </summary>
        /// <param name="maxWindDirection"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public bool IsDraftWindSashDirectionRange(DirectionTypes maxWindDirection,DirectionTypes direction)
        {
            // Directions outside the sixteen listed cases are rejected before any range is built.
            switch (direction)
            {
                case DirectionTypes.東:
                case DirectionTypes.東東南:
                case DirectionTypes.東南１:
                case DirectionTypes.東南２:
                case DirectionTypes.南東２:
                case DirectionTypes.南東１:
                case DirectionTypes.南１:
                case DirectionTypes.南２:
                case DirectionTypes.南西２:
                case DirectionTypes.南西１:
                case DirectionTypes.西南１:
                case DirectionTypes.西南２:
                case DirectionTypes.西:
                case DirectionTypes.西北西:
                case DirectionTypes.北北西:
                case DirectionTypes.北:
                    // The range list is built afresh for each call and discarded after the
                    // Contains check. The result is true only when direction lies within the
                    // window around maxWindDirection.
                    if(this.DraftWindSashRangeDirections(maxWindDirection).Contains(direction))
                    {
                        return true;
                    }
                    break;
                default:
                    break;
            }
            return false;
        }
        #endregion
    }
}

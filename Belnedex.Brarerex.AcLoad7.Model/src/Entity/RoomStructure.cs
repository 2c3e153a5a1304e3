/*
 * Serializable record of one structure entry in a room, with its direction, size, linked
 * window-roof and louver ids, underground depth and per-season infiltration settings. The season
 * accessors return the summer or winter copy of each infiltration value, so callers can ask by
 * SeasonType instead of naming a field. DraftWindSashRangeDirections builds the span of directions
 * around a peak wind direction by stepping through the 16-value DirectionTypes cycle with
 * wraparound. IsDraftWindSashDirectionRange tests whether a direction falls in that span. The
 * Structure property links to a StructureInfo but is not a data member.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization;
using ComponentTypes = Belnedex.CommonEntity.Building.ComponentTypes;
using DirectionTypes = Belnedex.CommonEntity.Building.DirectionTypes;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    [DataContract]
    public class RoomStructure : Belnedex.CommonEntity.EntityBase
    {
        /// <summary>
        /// The direction arithmetic below treats DirectionTypes as 16 consecutive values from N up
        /// to NNW; DirectionCount is the length of that cycle, added or subtracted to wrap past
        /// either end.
        /// </summary>
        private const DirectionTypes FirstDirection = DirectionTypes.N;
        private const DirectionTypes LastDirection = DirectionTypes.NNW;
        private const int DirectionCount = 16;

        [DataMember]
        public virtual int RoomID { get; set; }

        [DataMember]
        public virtual int ID { get; set; }

        [DataMember]
        public int ViewOrder { get; set; }

        [DataMember]
        public virtual bool IsEnabled { get; set; }

        [DataMember]
        public virtual DirectionTypes Direction { get; set; }

        [DataMember]
        public virtual int StructureID { get; set; }

        [DataMember]
        public virtual ComponentTypes StructureType { get; set; }

        [DataMember]
        public virtual decimal? Width { get; set; }

        [DataMember]
        public virtual decimal? Height { get; set; }

        [DataMember]
        public virtual decimal? Area { get; set; }

        [DataMember]
        public virtual decimal? GlassArea { get; set; }

        [DataMember]
        public virtual decimal? Total { get; set; }

        /// <summary>天窓窓ID</summary>
        [DataMember]
        public virtual int WindowRoofID { get; set; }

        /// <summary>ブラインドID</summary>
        [DataMember]
        public virtual int LouverID { get; set; }

        [DataMember]
        public virtual int NonAirconNextRoomID { get; set; }

        [DataMember]
        public virtual UndergroundDepthType UndergroundDepth { get; set; }

        [DataMember]
        public virtual string Note { get; set; }

        /// <summary>風雑損係数</summary>
        [DataMember]
        public virtual SashDefaultType DraftSash { get; set; }

        /// <summary>隙間コード</summary>
        [DataMember]
        public virtual AirTightnessType AirTightness { get; set; }

        /// <summary>夏期 計算区分</summary>
        [DataMember]
        public virtual bool SummerCalcCategory { get; set; }

        /// <summary>夏期 隙間風量原単位[m3/h・m2]</summary>
        [DataMember]
        public virtual decimal? SummerAirVolumePerArea { get; set; }

        /// <summary>夏期 隙間風量[m3/h]</summary>
        [DataMember]
        public virtual decimal? SummerAirVolume { get; set; }

        /// <summary>冬期 計算区分</summary>
        [DataMember]
        public virtual bool WinterCalcCategory { get; set; }

        /// <summary>冬期 隙間風量原単位[m3/h・m2]</summary>
        [DataMember]
        public virtual decimal? WinterAirVolumePerArea { get; set; }

        /// <summary>冬期 隙間風量[m3/h]</summary>
        [DataMember]
        public virtual decimal? WinterAirVolume { get; set; }

        #region メソッド
        /// <summary>
        /// 指定された季節の隙間風量計算区分を取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public bool CalcCategory(SeasonType season)
        {
            // Only 夏期 selects the summer field; every other SeasonType value falls to the winter
            // field, and the two accessors below follow the same rule.
            if (season == SeasonType.夏期)
            {
                return SummerCalcCategory;
            }
            else
            {
                return WinterCalcCategory;
            }
        }

        /// <summary>
        /// 指定された季節の隙間風量原単位値を取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? AirVolumePerArea(SeasonType season)
        {
            if (season == SeasonType.夏期)
            {
                return SummerAirVolumePerArea;
            }
            else
            {
                return WinterAirVolumePerArea;
            }
        }

        /// <summary>
        /// 指定された季節の隙間風量値を取得
        /// </summary>
        /// <param name="season"></param>
        /// <returns></returns>
        public decimal? AirVolume(SeasonType season)
        {
            if (season == SeasonType.夏期)
            {
                return SummerAirVolume;
            }
            else
            {
                return WinterAirVolume;
            }
        }
        #endregion

        /// <summary>
        /// 風抜け高さ算出における、上下で最大風圧係数を取得する方位の範囲(8方位の（1回転目）配列)
        /// </summary>
        /// <param name="maxWindDirection"></param>
        /// <returns></returns>
        public List<DirectionTypes> DraftWindSashRangeDirections(Belnedex.CommonEntity.Building.DirectionTypes maxWindDirection)
        {
            // Stays empty when maxWindDirection is outside N..NNW, which makes
            // IsDraftWindSashDirectionRange return false.
            List<Belnedex.CommonEntity.Building.DirectionTypes> rtn_DirectionTypes = new List<Belnedex.CommonEntity.Building.DirectionTypes>();
            if (maxWindDirection >= FirstDirection && maxWindDirection <= LastDirection)
            {
                // Start four steps before the peak and wrap below N by adding 16; with the peak at
                // N the start becomes N + 12.
                Belnedex.CommonEntity.Building.DirectionTypes direction = maxWindDirection - 4;
                if (direction < FirstDirection)
                {
                    direction += DirectionCount;
                }
                // End four steps after the peak and wrap past NNW by subtracting 16, so the span
                // holds nine directions: the peak plus four on each side. With the peak at N the
                // end is N + 4.
                Belnedex.CommonEntity.Building.DirectionTypes endDirection = maxWindDirection + 4;
                if (endDirection > LastDirection)
                {
                    endDirection -= DirectionCount;
                }
                // Walk from start to end inclusive, jumping from NNW back to N. For the N peak
                // this adds N + 12 through NNW (four entries), then N through N + 4 (five
                // entries); a peak of N + 8 needs no wrap and gives N + 4 through N + 12.
                while (true)
                {
                    rtn_DirectionTypes.Add(direction);
                    if (direction == endDirection)
                    {
                        break;
                    }
                    direction++;
                    if (direction > LastDirection)
                    {
                        direction = FirstDirection;
                    }
                }
            }
            return rtn_DirectionTypes;
        }

        /// <summary>
        /// 密閉サッシ（乾式サッシ）の風抜け高さ算出において、
        /// 上下で最大風圧係数を取得する方位範囲内の方位であるか判定
        /// </summary>
        /// <param name="maxWindDirection"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public bool IsDraftWindSashDirectionRange(DirectionTypes maxWindDirection, DirectionTypes direction)
        {
            // Out-of-range directions are rejected before any list is built; otherwise the
            // nine-direction span is rebuilt on every call and searched.
            if (direction < FirstDirection || direction > LastDirection)
            {
                return false;
            }
            return this.DraftWindSashRangeDirections(maxWindDirection).Contains(direction);
        }

        /// <summary>
        /// Backing field for Structure; without a DataMember attribute the linked StructureInfo is
        /// not part of this entity's data contract.
        /// </summary>
        StructureInfo _structure
;
        public StructureInfo Structure { get => _structure
; set => _structure
 = value; }
    }
}

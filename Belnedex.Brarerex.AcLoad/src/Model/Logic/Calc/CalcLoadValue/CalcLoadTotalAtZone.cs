/*
 * Builds a zone's aggregate: room count, floor area, volume, people, outdoor air volume, and three
 * load values for room, outdoor air and system total. Calc chooses by parent.IsChildren. When that
 * is false, the zone is summed from the stored per-room results of its air-conditioned rooms.
 * Otherwise it is summed from the stored totals of the zones the parent returns for it. Per-room
 * values are weighted by the room's repeat count, and every load addition goes through AddLoad,
 * which returns a new LoadValue. loadTotal selects one load category, or every category when it is
 * null.
 */
using System.Collections.Generic;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using log4net;
using System.Reflection;
using Belnedex.Brarerex.AcLoad.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// ゾーンごとの空調負荷計算クラス
    /// </summary>
    public class CalcLoadTotalAtZone
    {
        private AlmDocument document;
        private Belnedex.Brarerex.AcLoad6.Model.Entity.Zone zone;
        /// <summary>
        /// Null means every category of each room is added; a value restricts each room to its
        /// first matching category.
        /// </summary>
        private LoadTotalType? loadTotal;
        /// <summary>
        /// Answers whether the zone takes the child path and supplies the child zone totals for
        /// that path.
        /// </summary>
        private LoadValuesAtZoneClass parent;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">空調負荷ドキュメントモデル</param>
        /// <param name="zone">ゾーンデータ</param>
        /// <param name="loadTotal">負荷集計種別</param>
        /// <param name="parent">親クラス</param>
        public CalcLoadTotalAtZone(AlmDocument document,
                                    Belnedex.Brarerex.AcLoad6.Model.Entity.Zone zone,
                                    LoadTotalType? loadTotal,
                                    LoadValuesAtZoneClass parent)
        {
            this.document = document;
            this.zone = zone;
            this.loadTotal = loadTotal;
            this.parent = parent;
        }

        /// <summary>
        /// 指定区画で指定負荷区分の計算をおこない、合計値を返す
        /// </summary>
        /// <returns>計算結果</returns>
        public ZoneLoadTotalValue Calc()
        {
            // 子ゾーンチェック
            if (!parent.IsChildren(zone))
            {
                // ルートゾーンの場合は室データの計算
                return CalcRoomValue();
            }
            else
            {
                // 子ゾーンの場合
                return CalcChildZoneTotal();
            }
        }

        /// <summary>
        /// 室負荷の集計値を求める
        /// </summary>
        /// <returns>負荷計算結果</returns>
        public ZoneLoadTotalValue CalcRoomValue()
        {
            logger.Info(LogUtility.GetStartLog("zoneID:{0} - loadTotal:{1}", zone.ID, loadTotal));

            // The accumulators below start at zero, so a zone with no matching air-conditioned
            // rooms returns zero counts and empty loads.
            ZoneLoadTotalValue result = new ZoneLoadTotalValue();
            // 室数
            int roomCount = 0;
            // 床面積
            decimal floorArea = 0;
            // 室容積
            decimal volume = 0;
            // 人員数
            decimal peopleCount = 0;
            // 室外気量
            decimal outdoorAirVolume;
            outdoorAirVolume = 0;

            // 室負荷
            LoadValue indoorLoad = new LoadValue();
            // 外気負荷
            LoadValue outdoorAirLoad = new LoadValue();
            // 系統負荷(合計)
            LoadValue total = new LoadValue();

            foreach (Room room in document.Rooms)
            {
                // Rooms are kept only if they belong to this zone and then only if they are
                // air-conditioned.
                if (room.ZoneID != zone.ID)
                {
                    continue;
                }

                // A null air-conditioning flag counts as not air-conditioned.
                if (!room.C_IsAirCondition.GetValueOrDefault(false))
                {
                    continue;
                }

                // Guards the room-level quantities so they are added once per room, even when
                // several categories' loads are summed.
                bool isFirst = false;

                // Linear search for the room's stored results; the break at the end of the body
                // means only the first RoomLoad with this room ID is read.
                foreach (RoomLoad load in document.RoomLoads)
                {
                    if (load.RoomID != room.ID)
                    {
                        continue;
                    }

                    foreach (RoomLoadByCategory category in load.LoadCategory)
                    {
                        if (!loadTotal.HasValue || category.LoadTotalCategory == loadTotal.Value)
                        {
                            // A missing repeat count means one room. Example: RoomCount 3 and Area
                            // 20 add 3 to the count and 60 to the floor area.
                            int itemRoomCount = (room.RoomCount == null) ? 1 : room.RoomCount.Value;

                            if (isFirst == false)
                            {
                                // A room whose RoomLoad has no matching category never gets here,
                                // so it adds nothing, not even its area or people.
                                isFirst = true;
                                roomCount += itemRoomCount;
                                floorArea += ConvertUtility.ToDecimal(room.Area) * itemRoomCount;
                                volume += ConvertUtility.ToDecimal(room.Volume) * itemRoomCount;
                                peopleCount += ConvertUtility.ToDecimal(room.HumanLoadPeopleCount) * itemRoomCount;
                                outdoorAirVolume += ConvertUtility.ToDecimal(room.OutdoorAirDesign) * itemRoomCount;
                            }

                            // 室負荷
                            indoorLoad = AddLoad(indoorLoad, category.LoadValue.IndoorLoadTotal, itemRoomCount);

                            // 外気負荷
                            outdoorAirLoad = AddLoad(outdoorAirLoad, category.LoadValue.OutdoorAirLoad, itemRoomCount);

                            // 系統負荷（合計）
                            total = AddLoad(total, category.LoadValue.LoadTotal, itemRoomCount);

                            // 全負荷集計の場合は、すべてを計上する
                            if (loadTotal.HasValue)
                            {
                                // With a category chosen, stop at the first match. With none, keep
                                // going so each category's loads are added while the room
                                // quantities stay counted once.
                                break;
                            }
                        }
                    }

                    // Leaves the RoomLoad loop after the first entry for this room, whether or not
                    // any category matched.
                    break;
                }
            }

            // Results are written only after every room has been visited.
            result.RoomCount = roomCount;
            result.FloorArea = floorArea;
            result.Volume = volume;
            result.PeopleCount = peopleCount;
            result.OutdoorAirVolume = outdoorAirVolume;
            result.IndoorLoad = indoorLoad;
            result.OutdoorAirLoad = outdoorAirLoad;
            result.Total = total;

            logger.Info(LogUtility.GetEndLog("zoneID:{0} - loadTotal:{1}", zone.ID, loadTotal));
            return result;
        }

        /// <summary>
        /// 子ゾーン負荷の集計値を求める
        /// </summary>
        /// <returns>負荷計算結果</returns>
        public ZoneLoadTotalValue CalcChildZoneTotal()
        {
            // Each child entry's LoadTotal is read as already computed, so those zones must be
            // calculated before this one.
            logger.Info(LogUtility.GetStartLog("zoneID:{0}", zone.ID));

            ZoneLoadTotalValue result = new ZoneLoadTotalValue();

            // 室数
            int roomCount = 0;
            // 床面積
            decimal floorArea = 0;
            // 室容積
            decimal volume = 0;
            // 人員数
            decimal peopleCount = 0;
            // 室外気量
            decimal outdoorAirVolume;
            outdoorAirVolume = 0;

            // 室負荷
            LoadValue indoorLoad = new LoadValue();
            // 外気負荷
            LoadValue outdoorAirLoad = new LoadValue();
            // 系統負荷(合計)
            LoadValue total = new LoadValue();

            foreach (ZoneLoad zoneLoad in parent.GetChildLoad(zone))
            {
                // Child totals already include room repeat counts, so they are added as they are.
                roomCount += ConvertUtility.ToInt(zoneLoad.LoadTotal.RoomCount);
                floorArea += ConvertUtility.ToDecimal(zoneLoad.LoadTotal.FloorArea);
                volume += ConvertUtility.ToDecimal(zoneLoad.LoadTotal.Volume);
                peopleCount += ConvertUtility.ToDecimal(zoneLoad.LoadTotal.PeopleCount);
                outdoorAirVolume += ConvertUtility.ToDecimal(zoneLoad.LoadTotal.OutdoorAirVolume);

                // 室負荷
                indoorLoad = AddLoad(indoorLoad, zoneLoad.LoadTotal.IndoorLoad, 1);

                // 外気負荷
                outdoorAirLoad = AddLoad(outdoorAirLoad, zoneLoad.LoadTotal.OutdoorAirLoad, 1);

                // 系統負荷（合計）
                total = AddLoad(total, zoneLoad.LoadTotal.Total, 1);
            }

            result.RoomCount = roomCount;
            result.FloorArea = floorArea;
            result.Volume = volume;
            result.PeopleCount = peopleCount;
            result.OutdoorAirVolume = outdoorAirVolume;
            result.IndoorLoad = indoorLoad;
            result.OutdoorAirLoad = outdoorAirLoad;
            result.Total = total;

            logger.Info(LogUtility.GetEndLog("zoneID:{0}", zone.ID));
            return result;
        }

        /// <summary>
        /// Returns a new LoadValue in which each of the fifteen slots is the running sum plus the
        /// added slot times roomCount. Unlike CalcLoadIndoorValue in CalcLoadTotalAtRoom, the
        /// totals here are scaled directly rather than rebuilt from sensible and latent.
        /// </summary>
        public LoadValue AddLoad(LoadValue sumValue, LoadValue addValue, int roomCount = 1)
        {
            // The nested initializers have no new, so they assign into the SummerSH, SummerLH and
            // SummerTH objects that the new LoadValue already holds in those properties.
            LoadValue result = new LoadValue()
            {
                SummerSH =
                {
                    At09 = CalcUtility.AddValue(sumValue.SummerSH.At09, CalcUtility.MultValue(addValue.SummerSH.At09, roomCount, 0)),
                    At12 = CalcUtility.AddValue(sumValue.SummerSH.At12, CalcUtility.MultValue(addValue.SummerSH.At12, roomCount, 0)),
                    At14 = CalcUtility.AddValue(sumValue.SummerSH.At14, CalcUtility.MultValue(addValue.SummerSH.At14, roomCount, 0)),
                    At16 = CalcUtility.AddValue(sumValue.SummerSH.At16, CalcUtility.MultValue(addValue.SummerSH.At16, roomCount, 0))
                },
                SummerLH =
                {
                    At09 = CalcUtility.AddValue(sumValue.SummerLH.At09, CalcUtility.MultValue(addValue.SummerLH.At09, roomCount, 0)),
                    At12 = CalcUtility.AddValue(sumValue.SummerLH.At12, CalcUtility.MultValue(addValue.SummerLH.At12, roomCount, 0)),
                    At14 = CalcUtility.AddValue(sumValue.SummerLH.At14, CalcUtility.MultValue(addValue.SummerLH.At14, roomCount, 0)),
                    At16 = CalcUtility.AddValue(sumValue.SummerLH.At16, CalcUtility.MultValue(addValue.SummerLH.At16, roomCount, 0))
                },
                SummerTH =
                {
                    At09 = CalcUtility.AddValue(sumValue.SummerTH.At09, CalcUtility.MultValue(addValue.SummerTH.At09, roomCount, 0)),
                    At12 = CalcUtility.AddValue(sumValue.SummerTH.At12, CalcUtility.MultValue(addValue.SummerTH.At12, roomCount, 0)),
                    At14 = CalcUtility.AddValue(sumValue.SummerTH.At14, CalcUtility.MultValue(addValue.SummerTH.At14, roomCount, 0)),
                    At16 = CalcUtility.AddValue(sumValue.SummerTH.At16, CalcUtility.MultValue(addValue.SummerTH.At16, roomCount, 0))
                },
                WinterSH = CalcUtility.AddValue(sumValue.WinterSH, CalcUtility.MultValue(addValue.WinterSH, roomCount, 0)),
                WinterLH = CalcUtility.AddValue(sumValue.WinterLH, CalcUtility.MultValue(addValue.WinterLH, roomCount, 0)),
                WinterTH = CalcUtility.AddValue(sumValue.WinterTH, CalcUtility.MultValue(addValue.WinterTH, roomCount, 0))
            };

            // Neither input is written to; callers reassign their accumulator to this result.
            return result;
        }

        /// <summary>
        /// Class-wide log4net logger named after the declaring type, used for the start and end
        /// entries of both aggregation paths.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
    }
}

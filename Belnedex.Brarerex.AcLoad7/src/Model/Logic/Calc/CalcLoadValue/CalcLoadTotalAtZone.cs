/*
 * Builds the load totals for one zone in one of two ways: by summing the zone's air-conditioned
 * rooms from the document, or by summing totals already computed for its child zones. Calc picks
 * the path. CalcRoomValue walks Rooms, then RoomLoads, then each load category, while
 * CalcChildZoneTotal walks parent.GetChildLoad. Both paths fill the same room count, area, volume,
 * people and outdoor air figures plus three LoadValue sums, and return them in a new
 * ZoneLoadTotalValue. AddLoad does every per-field accumulation. The child path reads each child's
 * LoadTotal, so it relies on those totals being filled before it runs.
 */
using System.Collections.Generic;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>領域の計算集計値</summary>
    public class CalcLoadTotalAtZone
    {
        /// <summary>拠点データ</summary>
        AlmDocument document;
        /// <summary>領域</summary>
        Zone zone;
        /// <summary>負荷集計タイプ</summary>
        LoadTotalType? loadTotal;
        /// <summary>
        /// Owner object that answers whether this zone has children and supplies the child zones'
        /// loads.
        /// </summary>
        LoadValuesAtZoneClass parent;

        /// <summary>
        /// One logger shared by all instances and named after this class; it only writes start and
        /// end lines.
        /// </summary>
        private static ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>コンストラクタ</summary>
        /// <param name="document">拠点データ</param>
        /// <param name="zone">領域</param>
        /// <param name="loadTotal">[系統]負荷集計タイプ</param>
        public CalcLoadTotalAtZone(AlmDocument document, Zone zone, LoadTotalType? loadTotal,LoadValuesAtZoneClass parent)
        {
            this.document = document;
            this.zone = zone;
            this.loadTotal = loadTotal;
            this.parent = parent;
        }

        /// <summary>
        /// Uses the zone's rooms directly when parent.IsChildren returns false and the child zone
        /// totals otherwise; loadTotal only matters on the room path.
        /// </summary>
        public ZoneLoadTotalValue Calc()
        {
            if (!this.parent.IsChildren(this.zone))
            {
                // 親ゾーン出力ないための、集計値
                return CalcRoomValue();
            }
            else
            {
                // 子ゾーンがあるため、その子の集計値
                return CalcChildZoneTotal();
            }
        }

        /// <summary>部屋の集計値を計算</summary>
        /// <returns></returns>
        public ZoneLoadTotalValue CalcRoomValue()
        {
            logger.LogInformation(LogUtility.GetStartLog("zoneID:{0} - loadTotal:{1}", this.zone.ID,this.loadTotal));

            // 部屋数
            int roomCount = 0;
            // 床面積
            decimal floarArea = 0;
            // 体積
            decimal volume = 0;
            // 人員数
            decimal peopleCount = 0;
            // 外気量
            decimal outdoorAitVolume = 0;

            // 内部負荷
            LoadValue indoorLoad = new LoadValue();

            // 外気負荷
            LoadValue outdoorAirLoad = new LoadValue();

            // 合計
            LoadValue total = new LoadValue();

            // Only rooms that belong to this zone and whose C_IsAirCondition is true are counted;
            // a null flag counts as false.
            foreach (Room room in this.document.Rooms)
            {
                if (room.ZoneID == this.zone.ID && room.C_IsAirCondition.GetValueOrDefault(false))
                {
                    // Set once the room's quantities have been added, so area, volume, people and
                    // outdoor air are counted once per room even when several categories are
                    // summed.
                    bool firstFlg = false;

                    // この部屋の集計された値
                    foreach (RoomLoad roomLoad in this.document.RoomLoads)
                    {
                        // Skips load records of other rooms; every room scans the whole RoomLoads
                        // list.
                        if (roomLoad.RoomID != room.ID)
                        {
                            // 部屋負荷値を読込
                            continue;
                        }

                        // With loadTotal null every category of the record is added; otherwise
                        // only the category equal to loadTotal is added.
                        foreach (RoomLoadByCategory loadValuesByCategry in roomLoad.LoadCategory)
                        {
                            // 値
                            if (this.loadTotal != null &&
                                loadValuesByCategry.LoadTotalCategory != this.loadTotal)
                            {
                                // 指定されている場合に、合致しない場合は、加算しない。
                                continue;
                            }

                            // 部屋の数量を取得
                            int roomCount1 = room.RoomCount.GetValueOrDefault(1);

                            // A room's quantities join the totals only once at least one category
                            // passes the filter, so a room with no matching category adds nothing
                            // at all. Example: RoomCount 3 and Area 20 add 3 rooms and 60 to the
                            // floor area; a null RoomCount counts as 1.
                            if (!firstFlg)
                            {
                                firstFlg = true;

                                roomCount = roomCount + roomCount1;
                                floarArea = floarArea + room.Area.ToDecimal() * roomCount1;
                                volume = volume + room.Volume.ToDecimal() * roomCount1;
                                peopleCount = peopleCount + room.HumanLoadPeopleCount.ToDecimal() * roomCount1;
                                outdoorAitVolume = outdoorAitVolume + room.OutdoorAirDesign.ToDecimal() * roomCount1;
                            }

                            // Loads are scaled by the same room quantity, so three identical rooms
                            // add three times one room's load.
                            indoorLoad = this.AddLoad(indoorLoad, loadValuesByCategry.LoadValue.IndoorLoadTotal, roomCount1);
                            outdoorAirLoad = this.AddLoad(outdoorAirLoad, loadValuesByCategry.LoadValue.OutdoorAirLoad, roomCount1);
                            total = this.AddLoad(total, loadValuesByCategry.LoadValue.LoadTotal, roomCount1);

                            // With a category filter, at most one category is added per record.
                            if (loadTotal != null)
                            {
                                // 指定があり、集計できた場合は、抜ける
                                break;
                            }
                        }

                        // Leaves the RoomLoads scan after the first record for this room, so later
                        // records with the same RoomID are not read.
                        break;
                    }
                }
            }

            // A zone with no qualifying rooms still returns a value, with zero counts and the
            // freshly constructed LoadValue sums.
            ZoneLoadTotalValue value = new ZoneLoadTotalValue();
            value.RoomCount = roomCount;
            value.FloorArea = floarArea;
            value.Volume = volume;
            value.PeopleCount = peopleCount;
            value.OutdoorAirVolume = outdoorAitVolume;
            value.IndoorLoad = indoorLoad;
            value.OutdoorAirLoad = outdoorAirLoad;
            value.Total = total;

            logger.LogInformation(LogUtility.GetEndLog("zoneID:{0} - loadTotal:{1}", this.zone.ID,this.loadTotal));

            return value;
        }

        /// <summary>
        /// Sums the totals stored on each child ZoneLoad; loadTotal is not consulted here.
        /// </summary>
        public ZoneLoadTotalValue CalcChildZoneTotal()
        {
            logger.LogInformation(LogUtility.GetStartLog("zoneID:{0}", this.zone.ID));


            // 部屋数
            int roomCount = 0;
            // 床面積
            decimal floarArea = 0;
            // 体積
            decimal volume = 0;
            // 人員数
            decimal peopleCount = 0;
            // 外気量
            decimal outdoorAitVolume = 0;

            // 内部負荷
            LoadValue indoorLoad = new LoadValue();

            // 外気負荷
            LoadValue outdoorAirLoad = new LoadValue();

            // 合計
            LoadValue total = new LoadValue();

            // 該当ゾーンの子ゾーンの集計値を取得す
            foreach (ZoneLoad zoneLoad in this.parent.GetChildLoad(this.zone))
            {
                // 部屋の数量を取得
                int roomCount1 = 1;

                // Child totals already include room quantities, so counts and areas are added as
                // they are and AddLoad gets a factor of 1.
                roomCount = roomCount + zoneLoad.LoadTotal.RoomCount.ToInt();
                floarArea = floarArea + zoneLoad.LoadTotal.FloorArea.ToDecimal();
                volume = volume + zoneLoad.LoadTotal.Volume.ToDecimal();
                peopleCount = peopleCount + zoneLoad.LoadTotal.PeopleCount.ToDecimal();
                outdoorAitVolume = outdoorAitVolume + zoneLoad.LoadTotal.OutdoorAirVolume.ToDecimal();

                indoorLoad = this.AddLoad(indoorLoad, zoneLoad.LoadTotal.IndoorLoad,roomCount1);
                outdoorAirLoad = this.AddLoad(outdoorAirLoad, zoneLoad.LoadTotal.OutdoorAirLoad, roomCount1);
                total = this.AddLoad(total, zoneLoad.LoadTotal.Total, roomCount1);
            }

            ZoneLoadTotalValue value = new ZoneLoadTotalValue();
            value.RoomCount = roomCount;
            value.FloorArea = floarArea;
            value.Volume = volume;
            value.PeopleCount = peopleCount;
            value.OutdoorAirVolume = outdoorAitVolume;
            value.IndoorLoad = indoorLoad;
            value.OutdoorAirLoad = outdoorAirLoad;
            value.Total = total;

            logger.LogInformation(LogUtility.GetEndLog("zoneID:{0}", this.zone.ID));

            return value;
        }

        /// <summary>
        /// Returns a new LoadValue holding sumValue plus addValue times roomCount for each of the
        /// twelve summer fields (SH, LH and TH at 09, 12, 14 and 16) and the three winter fields.
        /// Neither argument is written to, so callers must keep the returned object. Example: a
        /// SummerSH.At14 sum of 500, an added 120 and a roomCount of 2 give 740.
        /// </summary>
        public LoadValue AddLoad(LoadValue sumValue, LoadValue addValue,int roomCount = 1)
        {
            LoadValue value = new LoadValue();
            value.SummerSH.At09 = CalcUtility.AddValue(sumValue.SummerSH.At09, CalcUtility.MultValue(addValue.SummerSH.At09,roomCount));
            value.SummerSH.At12 = CalcUtility.AddValue(sumValue.SummerSH.At12, CalcUtility.MultValue(addValue.SummerSH.At12, roomCount));
            value.SummerSH.At14 = CalcUtility.AddValue(sumValue.SummerSH.At14, CalcUtility.MultValue(addValue.SummerSH.At14, roomCount));
            value.SummerSH.At16 = CalcUtility.AddValue(sumValue.SummerSH.At16, CalcUtility.MultValue(addValue.SummerSH.At16, roomCount));
            value.SummerLH.At09 = CalcUtility.AddValue(sumValue.SummerLH.At09, CalcUtility.MultValue(addValue.SummerLH.At09, roomCount));
            value.SummerLH.At12 = CalcUtility.AddValue(sumValue.SummerLH.At12, CalcUtility.MultValue(addValue.SummerLH.At12, roomCount));
            value.SummerLH.At14 = CalcUtility.AddValue(sumValue.SummerLH.At14, CalcUtility.MultValue(addValue.SummerLH.At14, roomCount));
            value.SummerLH.At16 = CalcUtility.AddValue(sumValue.SummerLH.At16, CalcUtility.MultValue(addValue.SummerLH.At16, roomCount));
            value.SummerTH.At09 = CalcUtility.AddValue(sumValue.SummerTH.At09, CalcUtility.MultValue(addValue.SummerTH.At09, roomCount));
            value.SummerTH.At12 = CalcUtility.AddValue(sumValue.SummerTH.At12, CalcUtility.MultValue(addValue.SummerTH.At12, roomCount));
            value.SummerTH.At14 = CalcUtility.AddValue(sumValue.SummerTH.At14, CalcUtility.MultValue(addValue.SummerTH.At14, roomCount));
            value.SummerTH.At16 = CalcUtility.AddValue(sumValue.SummerTH.At16, CalcUtility.MultValue(addValue.SummerTH.At16, roomCount));
            value.WinterSH = CalcUtility.AddValue(sumValue.WinterSH, CalcUtility.MultValue(addValue.WinterSH, roomCount));
            value.WinterLH = CalcUtility.AddValue(sumValue.WinterLH, CalcUtility.MultValue(addValue.WinterLH, roomCount));
            value.WinterTH = CalcUtility.AddValue(sumValue.WinterTH, CalcUtility.MultValue(addValue.WinterTH, roomCount));
            return value;
        }
    }
}

/*
 * Recalculates derived load values for rooms held in an AlmDocument and fills the AlmMaster's
 * per-season, per-time-index outdoor table. The constructor stores the document and master, which
 * every method then reads or changes in place. MasterRefreshOutdoorConditionsByTime expands each
 * master outdoor condition into OutdoorConditionByTime rows. RoomRefreshValue walks one room or
 * all rooms through lighting, occupancy, outdoor air, ceiling correction and corrected indoor
 * conditions. It then calls RoomWallRefreshValue, which totals the winter draft air of window
 * elements, and hands that total to RoomHumidification, which depends on OutdoorAirDesign having
 * been set earlier in the same pass.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System;
using System.Collections.Generic;
using System.Reflection;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc
{
    /// <summary>
    /// Holds no state beyond the two references given at construction, so an instance can be reused
    /// for repeated recalculations of the same document and master.
    /// </summary>
    public class RefreshValueClass
    {
        #region ■プロパティ
        /// <summary>
        /// ロガー
        /// </summary>
        private static AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger =
            AlriDex.Common.Logging.CustomLogManager.GetLogger(
                MethodBase.GetCurrentMethod().DeclaringType.Name);
        #endregion

        #region ■イベント

        /// <summary>
        /// Supplies rooms, building info and the outdoor condition used by the room and wall
        /// calculations.
        /// </summary>
        private AlmDocument document;
        /// <summary>
        /// Supplies the outdoor condition list and table, and the ceiling temperature rates looked
        /// up per room.
        /// </summary>
        private AlmMaster master;

        #endregion

        /// <summary>
        /// Both references are stored as given, so every later change to rooms and master tables
        /// lands on these same objects.
        /// </summary>
        public RefreshValueClass(AlmDocument document , AlmMaster master)
        {
            this.document = document;
            this.master = master;
        }


        /// <summary>
        /// 外気条件編集時に室温条件も更新
        /// </summary>
        public void MasterRefreshOutdoorConditionsByTime()
        {
            foreach (Entity.OutdoorCondition AlmMasteroutdoorCondition in this.master.OutdoorConditions)
            {
                // An ID that already has rows is skipped entirely, so running this again adds no
                // duplicates but also leaves existing rows as they were, even if the source
                // condition changed.
                if (this.master.OutdoorConditionsByTime.Exists(x => x.ID == AlmMasteroutdoorCondition.ID))
                {
                    continue;
                }
                foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                {
                    // Every season gets time indexes 0 to 3, except 冬期, which stops after indexes
                    // 0 and 1.
                    for (int timeIndex = 0; timeIndex < 4; timeIndex++)
                    {
                        // 通年は6~12時分のデータは登録しない
                        if (season == SeasonType.冬期 && timeIndex > 1)
                        {
                            break;
                        }

                        // Each missing value (null) from the condition's per-season accessors is
                        // stored as 0 in the new row.
                        this.master.OutdoorConditionsByTime.Add(
                            new Entity.OutdoorConditionByTime()
                            {
                                ID = AlmMasteroutdoorCondition.ID,
                                Season = season,
                                TimeIndex = timeIndex,
                                DB = AlmMasteroutdoorCondition.DB(season, timeIndex) ?? 0,
                                X = AlmMasteroutdoorCondition.X(season, timeIndex) ?? 0,
                                RH = AlmMasteroutdoorCondition.RH(season, timeIndex) ?? 0,
                                H = AlmMasteroutdoorCondition.H(season, timeIndex) ?? 0,
                                WB = AlmMasteroutdoorCondition.WB(season, timeIndex) ?? 0
                            }
                        );
                    }
                }
            }
        }

        /// <summary>
        /// 室情報 再計算
        /// </summary>
        public void RoomRefreshValue(int? roomID = null)
        {
            //--- ログ出力
            logger.LogInformation(
                AlriDex.Common.LogUtility.GetStartLog(
                    "[計算]室情報 roomID:{0}",
                    roomID));

            // With a roomID only that room is recalculated; otherwise every room in the document
            // is processed.
            List<Room> calcStructures = new List<Room>();
            if (roomID != null)
            {
                calcStructures.Add(this.document.ReadRoom(roomID.Value));
            }
            else
            {
                // Iterates over a copy of the room list, so the loop's sequence is fixed even if
                // the document's collection changes meanwhile.
                calcStructures = new List<Room>(this.document.Rooms);
            }

            foreach (Entity.Room room in calcStructures)
            {

                //------------------------------------------
                // 面積
                //------------------------------------------
                decimal area = room.Area ?? 0;

                //------------------------------------------
                // 照明
                //------------------------------------------
                if (room.LightingLoadRoomID == Constant.RoomLightShohi)
                {
                    // 消火栓: 室毎に人数設定
                    room.LightingLoadPowerConsumptionPerSquareMeter = null;
                }
                else if (room.LightingLoadRoomID != 0)
                {
                    // 非防除
                    decimal a = room.LightingLoadPowerConsumption ?? 0;
                    // a, b and c multiply into watts per square metre, rounded to one place half
                    // away from zero; for example 12.35 × 1 × 1 gives 12.4.
                    decimal b = room.LightingLoadCorrected();
                    decimal c = room.LightingLoadcorrectionCoef ?? 0;

                    room.LightingLoadPowerConsumptionPerSquareMeter =
                        Math.Round(a * b * c, 1, MidpointRounding.AwayFromZero);

                    // Caps the per-square-metre value at 99.9. A LightingLoadRoomID of 0 skips
                    // this block, leaving any stored value untouched.
                    if (room.LightingLoadPowerConsumptionPerSquareMeter > (decimal)99.9)
                    {
                        room.LightingLoadPowerConsumptionPerSquareMeter = (decimal)99.9;
                    }
                }

                // 照明発熱量WTotal
                var lightingLoadWTotal =
                    room.LightingLoadPowerConsumptionPerRoom;

                // Starts from the stored per-room total, so a non-RoomLightShohi room with no
                // per-square-metre value keeps its previous total (still subject to the cap
                // below).
                if (room.LightingLoadRoomID == Constant.RoomLightShohi)
                {
                    // 消火栓: 室毎に人数設定
                    decimal LightingLoadPowerConsumptionPerUnitValue = room.LightingLoadPowerConsumptionPerUnit ?? 0;
                    decimal LightingLoadUnitCountValue = room.LightingLoadUnitCount ?? 0;

                    // Rounds to a whole number half away from zero; for example 2.5 W per unit × 3
                    // units = 7.5 gives 8.
                    lightingLoadWTotal =
                        Math.Round(LightingLoadPowerConsumptionPerUnitValue * LightingLoadUnitCountValue, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // Area × per-square-metre value, rounded to a whole number; a null area counts
                    // as 0.
                    if (room.LightingLoadPowerConsumptionPerSquareMeter != null)
                    {
                        // 非消火栓
                        lightingLoadWTotal =
                            Math.Round((area * (room.LightingLoadPowerConsumptionPerSquareMeter ?? 0)), MidpointRounding.AwayFromZero);
                    }
                }
                // Caps the room's lighting total at 999999.
                if (lightingLoadWTotal > 999999)
                {
                    lightingLoadWTotal = 999999;
                }
                room.LightingLoadPowerConsumptionPerRoom = lightingLoadWTotal;

                //------------------------------------------
                // 人体負荷
                //------------------------------------------

                if (room.HumanLoadPeopleDensity != null)
                {
                    // Rounds people up; for example 25.5 m² × 0.2 people/m² = 5.1 gives 6. Without
                    // a density the stored head count is used below.
                    room.HumanLoadPeopleCount =
                        Math.Ceiling(area * (room.HumanLoadPeopleDensity ?? 0));
                }

                decimal HumanLoadPeopleCountValue = 0;

                if (room.OutdoorAirPerPpeople != null)
                {
                    HumanLoadPeopleCountValue = room.HumanLoadPeopleCount ?? 0;

                    // Per-room outdoor air is head count × air per person, rounded up.
                    room.OutdoorAirPerRoom =
                        Math.Ceiling(HumanLoadPeopleCountValue * (room.OutdoorAirPerPpeople ?? 0));
                }

                decimal volume = 0;

                if (room.OutdoorAirTimes != null)
                {
                    volume = room.Volume ?? 0;

                    // Ventilation-based air is room volume × air change count, rounded up.
                    room.OutdoorAirPerRoomVentilation =
                        Math.Ceiling(volume * (room.OutdoorAirTimes ?? 0));
                }

                // Required air is the larger of the two values, with a null side counted as 0; if
                // both are null the stored requirement is kept.
                if (room.OutdoorAirPerRoom != null || room.OutdoorAirPerRoomVentilation != null)
                {
                    decimal o1 = room.OutdoorAirPerRoom ?? 0;
                    decimal o2 = room.OutdoorAirPerRoomVentilation ?? 0;

                    if (o1 > o2)
                    {
                        room.OutdoorAirRequired = o1;
                    }
                    else
                    {
                        room.OutdoorAirRequired = o2;
                    }
                }

                //------------------------------------------
                // 指定外気量計算有効時
                //------------------------------------------
                if (!room.OutdoorAirDesignIsDirect)
                {

                    decimal designOutdoorAir
                        = this.document.BuildingInfo.DesignOutdoorAir;

                    // Rounds the requirement up to whole units of designOutdoorAir: 450 with a
                    // unit of 200 gives floor(649 / 200) = 3 units, so 600; 400 gives 2 units, so
                    // 400. This holds for whole-number requirements, and a null requirement gives
                    // 0. designOutdoorAir must be nonzero, since decimal division by zero throws.
                    decimal designUnitCount = Math.Floor(((room.OutdoorAirRequired ?? 0m) + designOutdoorAir - 1m) / designOutdoorAir);

                    // 計算後の値
                    room.OutdoorAirDesign =
                        (designOutdoorAir * designUnitCount);
                }

                //------------------------------------------
                // 天井内補正係数
                //------------------------------------------
                // 天井内温度算出条件：自動探索
                switch (room.CeilingTempCorrectionCondition)
                {
                    // Looks up the correction rate from the master by heat type and the room's
                    // ceiling height.
                    case CeilingTempCorrectionConditionType.温水暖房補正:
                        room.CeilingTempCorrectionCoefSearch =
                            this.master.CeilingTempRevise_GetRate(CeilingTempReviseHeatType.温水暖房, room.CeilingHeight);

                        break;

                    case CeilingTempCorrectionConditionType.蒸気暖房補正:
                        room.CeilingTempCorrectionCoefSearch =
                            this.master.CeilingTempRevise_GetRate(CeilingTempReviseHeatType.蒸気暖房, room.CeilingHeight);

                        break;

                    default:
                        // Any other condition clears the searched coefficient, so only the two
                        // heating-correction cases carry a looked-up value.
                        room.CeilingTempCorrectionCoefSearch = null;
                        break;
                }

                //------------------------------------------
                // 【3カラムつくる】
                //------------------------------------------
                room.IndoorConditionSummerCorrectedDB = room.IndoorConditionSummerDB;
                // The corrected columns start as copies of the plain indoor conditions, so when no
                // correction applies they mirror the inputs exactly.
                room.IndoorConditionSummerCorrectedRH = room.IndoorConditionSummerRH;
                room.IndoorConditionSummerCorrectedH = room.IndoorConditionSummerH;
                room.IndoorConditionSummerCorrectedX = room.IndoorConditionSummerX;

                room.IndoorConditionWinterCorrectedDB = room.IndoorConditionWinterDB;
                room.IndoorConditionWinterCorrectedRH = room.IndoorConditionWinterRH;
                room.IndoorConditionWinterCorrectedH = room.IndoorConditionWinterH;
                room.IndoorConditionWinterCorrectedX = room.IndoorConditionWinterX;

                // 天井内補正
                if (room.CeilingTempCorrectionCondition != CeilingTempCorrectionConditionType.補正しない)
                {
                    // Only the winter dry-bulb temperature is corrected; the summer corrected
                    // values stay as copied.
                    decimal db = room.IndoorConditionWinterCorrectedDB ?? 0;
                    decimal cf = 0;

                    if (room.CeilingTempCorrectionCondition == CeilingTempCorrectionConditionType.補正値直接入力)
                    {
                        // Direct input uses the user's coefficient; every other correcting
                        // condition uses the searched one, and a missing coefficient counts as 0.
                        cf = room.CeilingTempCorrectionCoefDirectInput ?? 0;
                    }
                    else
                    {
                        cf = room.CeilingTempCorrectionCoefSearch ?? 0;
                    }

                    // Multiplies temperature by coefficient and rounds to one place before
                    // validation; for example 20.0 × 1.05 = 21.0.
                    db = HeatCalcClass.ValidateTempDB(Math.Round(db * cf, 1, MidpointRounding.AwayFromZero)).Value;

                    // 結果値画面表示用の温度による絶対湿度、比エンタルピーを求める計算
                    if (db != (room.IndoorConditionWinterCorrectedDB ?? 0))
                    {

                        // X and H are recomputed only when the temperature actually changed,
                        // keeping RH fixed; an unchanged temperature keeps the copied X and H.
                        room.IndoorConditionWinterCorrectedDB = db;

                        decimal? innX = null;
                        decimal? innH = null;

                        HeatCalcClass.CalcAirTempXAndH(
                            room.IndoorConditionWinterCorrectedDB,
                            room.IndoorConditionWinterCorrectedRH,
                            ref innX,
                            ref innH);

                        room.IndoorConditionWinterCorrectedX = innX;
                        room.IndoorConditionWinterCorrectedH = innH;
                    }
                }

                // Starts at 0 for each room and is filled by the wall pass through the ref
                // parameter before humidification reads it.
                decimal totalWinterAirVolume = 0;

                //------------------------------------------
                // 壁情報の再計算
                //------------------------------------------
                this.RoomWallRefreshValue(room, ref totalWinterAirVolume);

                //------------------------------------------
                // 加湿
                //------------------------------------------
                this.RoomHumidification(room, totalWinterAirVolume);
            }

            //--- ログ出力
            logger.LogInformation(
                AlriDex.Common.LogUtility.GetEndLog(
                    "[計算]室情報 roomID:{0}",
                    roomID));
        }

        /// <summary>
        /// 室情報の壁の計算
        /// </summary>
        /// <param name="room"></param>
        /// <param name="totalWinterAirVolume"></param>
        public void RoomWallRefreshValue(Room room, ref decimal totalWinterAirVolume)
        {
            // Only window-glass elements get draft air; every other element is reset to direct
            // input with its draft air values cleared.
            foreach (RoomStructure wallItem in room.RoomStructures)
            {
                if (wallItem.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.窓ガラス)
                {
                    decimal airVolume = 0;

                    foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                    {
                        //--- 判定
                        if(room.DraftLoadSashDirection == SashDraftDirectionType.最多風向の影響方位)
                        {

                            // The calc-category flags are recomputed from the season's most
                            // frequent wind direction only under this sash setting; otherwise the
                            // stored flags are used as they are.
                            Belnedex.CommonEntity.Building.DirectionTypes mostWindDirection = this.document.OutdoorCondition.MostWindDirection(season);


                            bool isInSashDirectionRange = wallItem.IsDraftWindSashDirectionRange(mostWindDirection, wallItem.Direction);

                            if (season == SeasonType.夏期)
                            {
                                // 夏期 writes the summer flag and every other season writes the
                                // winter flag.
                                wallItem.SummerCalcCategory = isInSashDirectionRange;
                            }
                            else
                            {
                                wallItem.WinterCalcCategory = isInSashDirectionRange;
                            }
                        }

                        //計算
                        if (wallItem.AirVolumePerArea(season) != null)
                        {
                            // Draft air is element total × air per area, rounded to a whole number
                            // half away from zero; for example 3.5 × 3 = 10.5 gives 11.
                            airVolume = Math.Round(
                                ((wallItem.Total ?? 0) * (wallItem.AirVolumePerArea(season) ?? 0))
                                , MidpointRounding.AwayFromZero);

                            if (season == SeasonType.夏期)
                            {
                                wallItem.SummerAirVolume = airVolume;
                            }
                            else
                            {
                                wallItem.WinterAirVolume = airVolume;
                            }

                            // Only 冬期 air from elements flagged for winter calculation is added to
                            // the room's total draft air.
                            if (season == SeasonType.冬期 && wallItem.WinterCalcCategory)
                            {
                                totalWinterAirVolume = totalWinterAirVolume + airVolume;
                            }
                        }
                    }
                }
                else
                {
                    // Non-window elements are reset here on every pass, so values entered for them
                    // do not survive a recalculation.
                    wallItem.DraftSash = SashDefaultType.直接入力;

                    wallItem.SummerAirVolumePerArea = null;
                    wallItem.SummerAirVolume = null;
                    wallItem.WinterAirVolumePerArea = null;
                    wallItem.WinterAirVolume = null;
                }
            }

        }

        /// <summary>
        /// 加湿量の計算
        /// </summary>
        /// <param name="room"></param>
        /// <param name="totalWinterAirVolume"></param>
        private void RoomHumidification(Room room, decimal totalWinterAirVolume)
        {
            // With humidification turned off the result is cleared rather than left stale.
            if (!room.HumidificationIsCalc)
            {
                room.Humidification = null;
                return;
            }

            // Stays 0 when the room has no design outdoor air, so such rooms store 0 rather than
            // null.
            decimal? humidification = 0m;

            //空調対象外の場合計算対象外
            if (room.OutdoorAirDesign != null)
            {
                // Uses the uncorrected winter indoor values, not the ceiling-corrected columns set
                // in RoomRefreshValue.
                decimal DBIN = room.IndoorConditionWinterDB ?? 0m;
                decimal XIN = room.IndoorConditionWinterX ?? 0m;
                decimal HIN = room.IndoorConditionWinterH ?? 0m;

                //XO
                Entity.OutdoorConditionByTime calcOutdoorConditionBytime = this.document.ReadOutdoorConditionByTime(
                                            SeasonType.冬期, 0, room.AllTimeAirconIsCalc);

                decimal DBO = calcOutdoorConditionBytime.DB ?? 0m;
                decimal XO = calcOutdoorConditionBytime.X ?? 0m;
                decimal HO = calcOutdoorConditionBytime.H ?? 0m;

                // QO is the design outdoor air and QT the room's winter draft air total from the
                // wall pass.
                decimal QO = room.OutdoorAirDesign ?? 0m;

                decimal QT = totalWinterAirVolume;

                decimal s = 0m;
                decimal s1 = 0m;

                bool addDraftToOutdoor = true;
                bool addDraftToPassing = false;

                if (room.OutdoorAirIsCalc)
                {
                    decimal OutdoorAirPassingRate = room.OutdoorAirPassingRate ?? 0m;

                    decimal PassingRate = OutdoorAirPassingRate / 100m;

                    //バイパスしない分の計算
                    s = Math.Round(QO * PassingRate);

                    QO = QO - s;

                    s1 = Math.Round(QT * PassingRate);
                    QT = QT - s1;

                    // At 100% all outdoor and draft air passes, so nothing of the draft is added
                    // to outdoor air; any positive rate adds the draft share to the passing air.
                    if (PassingRate == 1m)
                    {
                        addDraftToOutdoor = false;
                    }
                    if (PassingRate > 0m)
                    {
                        addDraftToPassing = true;
                    }
                }

                if (addDraftToOutdoor)
                {
                    // Continuing the example, QO becomes 420 + 35 = 455 and s becomes 180 + 15 =
                    // 195. Without outdoor air calculation the whole draft total joins QO and s
                    // stays 0.
                    QO += QT;
                }
                if (addDraftToPassing)
                {
                    s += s1;
                }

                decimal passingHumidification = 0m;

                if (room.OutdoorAirIsCalc)
                {
                    //外気の到達エンタルピー
                    decimal OutdoorAirOutputRate = AlriDex.Common.ConvertUtility.ToDecimal(room.OutdoorAirRate(SeasonType.冬期)) / 100m;
                    // ODE moves from outdoor enthalpy toward indoor enthalpy by the output rate;
                    // at 0% it equals HO, at 100% HIN.
                    decimal ODE = HO - OutdoorAirOutputRate * (HO - HIN);

                    //室負荷顕熱比
                    decimal RoomLoadSHRate = AlriDex.Common.ConvertUtility.ToDecimal(room.HumidificationShRate) / 100m;
                    // ROOME moves from outdoor to indoor dry-bulb temperature by the sensible heat
                    // ratio in the same way.
                    decimal ROOME = DBO - RoomLoadSHRate * (DBO - DBIN);

                    // x1 is (ODE − ROOME) / (2501 + 1.805 × ROOME), rounded to four places, and
                    // serves as the humidity ratio of the passing air.
                    decimal x1 = Math.Round(((ODE - ROOME) / (2501m + 1.805m * ROOME)), 4, MidpointRounding.AwayFromZero);

                    passingHumidification = getGs(s, XIN, x1);
                }

                //加湿量
                humidification = passingHumidification + getGs(QO, XIN, XO);
            }

            //室に保存
            room.Humidification = humidification;
        }

        /// <summary>
        /// 加湿量の計算
        /// </summary>
        /// <param name="qo"></param>
        /// <param name="xi"></param>
        /// <param name="xo"></param>
        /// <returns></returns>
        private decimal getGs(decimal qo, decimal xi, decimal xo)
        {
            // Returns 1.2 × air × (indoor − outdoor humidity ratio), rounded to two places half
            // away from zero; for example 455 × 0.005 × 1.2 = 2.73. The result is negative when
            // outdoor air is more humid than indoor air.
            return Math.Round((decimal)1.2 * qo * (xi - xo), 2, MidpointRounding.AwayFromZero);
        }

    }





}

/*
 * Recalculates derived load values on an air-conditioning load document and its master tables,
 * writing results back into the same objects. Outdoor conditions are expanded or copied per season
 * and time slot. Each room is then refreshed in a fixed sequence: lighting, occupants, outdoor
 * air, ceiling-temperature correction, window air volumes and humidification. That sequence
 * matters because each step reads values set by the ones before it. The instance keeps no state of
 * its own beyond the document and master it was built with, so its methods can be called in any
 * order across calls.
 */
using System;
using System.Collections.Generic;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using log4net;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc
{
    public class RefreshValueClass
    {
        /// <summary>
        /// Document whose rooms and outdoor conditions are read and overwritten by every refresh
        /// method.
        /// </summary>
        private readonly AlmDocument document;
        /// <summary>
        /// Master tables used to seed per-time outdoor conditions and to look up
        /// ceiling-temperature correction rates.
        /// </summary>
        private readonly AlmMaster master;
        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        public RefreshValueClass(AlmDocument document, AlmMaster master)
        {
            this.document = document;
            this.master = master;
        }

        /// <summary>
        /// 外気条件マスターの更新処理
        /// </summary>
        public void MasterRefreshOutdoorConditionsByTime()
        {
            // A master condition is expanded only if no per-time entry with its ID exists yet. If
            // even one entry for that ID is present, none are added, so repeated calls never
            // duplicate rows.
            foreach (OutdoorCondition condition in master.OutdoorConditions)
            {
                if (!master.OutdoorConditionsByTime.Exists(x => x.ID == condition.ID))
                {
                    foreach (SeasonType term in Enum.GetValues(typeof(SeasonType)))
                    {
                        // Four time indexes (0–3) are created for every SeasonType value, and any
                        // missing reading becomes 0 rather than null.
                        for (int i = 0; i < 4; i++)
                        {
                            master.OutdoorConditionsByTime.Add(new OutdoorConditionByTime
                            {
                                ID = condition.ID,
                                Season = term,
                                TimeIndex = i,
                                DB = condition.DB(term, i) ?? 0,
                                X = condition.X(term, i) ?? 0,
                                RH = condition.RH(term, i) ?? 0,
                                H = condition.H(term, i) ?? 0,
                                WB = condition.WB(term, i) ?? 0
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 外気条件の更新処理
        /// </summary>
        public void OutdoorConditionRefreshValue()
        {
            // Indexes 0–3 of the summer per-time entries map, in order, to the 09, 12, 14 and 16
            // o'clock dry-bulb fields. With fewer than four entries, the previous values are left
            // untouched.
            if (document.OutdoorConditionsByTime.Count >= 4)
            {
                document.OutdoorCondition.SummerDBAt09 = document.ReadOutdoorConditionByTime(SeasonType.Summer, 0).DB;
                document.OutdoorCondition.SummerDBAt12 = document.ReadOutdoorConditionByTime(SeasonType.Summer, 1).DB;
                document.OutdoorCondition.SummerDBAt14 = document.ReadOutdoorConditionByTime(SeasonType.Summer, 2).DB;
                document.OutdoorCondition.SummerDBAt16 = document.ReadOutdoorConditionByTime(SeasonType.Summer, 3).DB;
            }
            // Summer RH and H are always recomputed from the daily maximum dry-bulb and summer
            // humidity ratio, with a null input treated as 0.
            decimal tS = document.OutdoorCondition.SummerDBMaxOfDay ?? 0;
            decimal xS = document.OutdoorCondition.SummerX ?? 0;
            decimal? summerRH = 0;
            decimal? summerH = 0;
            SettingTempRHandH(tS, xS, ref summerRH, ref summerH);
            document.OutdoorCondition.SummerRH = summerRH;
            document.OutdoorCondition.SummerH = summerH;

            // Winter RH and H are taken from winter time slot 0 only when at least five per-time
            // entries exist; otherwise they keep their previous values.
            if (document.OutdoorConditionsByTime.Count >= 5)
            {
                document.OutdoorCondition.WinterRH = document.ReadOutdoorConditionByTime(SeasonType.Winter, 0).RH;
                document.OutdoorCondition.WinterH = document.ReadOutdoorConditionByTime(SeasonType.Winter, 0).H;
            }
        }

        /// <summary>
        /// 温度の入力により、相対湿度・比エンタルピを設定する
        /// </summary> 
        public void SettingTempRHandH(decimal db, decimal x, ref decimal? rh, ref decimal? h)
        {
            // RH is rounded to a whole number and H to one decimal, both away from zero, before
            // passing through the HeatCalcClass validators. Results come back through the ref
            // parameters.
            rh = HeatCalcClass.ValidateTempRH((decimal?)Math.Round(HeatCalcClass.GetAirRH((decimal)db, (decimal)x), MidpointRounding.AwayFromZero));
            h = HeatCalcClass.ValidateTempH((decimal?)Math.Round(HeatCalcClass.GetAirH((decimal)db, (decimal)x), 1, MidpointRounding.AwayFromZero));
        }

        #region 居室の更新

        /// <summary>
        /// 居室の更新処理
        /// </summary>
        /// <param name="roomID">更新の必要な居室の室ID</param>
        public void RoomRefreshValue(int? roomID = null)
        {
            // Used below as the minimum occupant count when rounding would give zero people.
            byte calculateType = 1; 
            logger.Info(LogUtility.GetStartLog("roomID:{0}", roomID));
            List<Room> rooms = new List<Room>();
            if (roomID != null)
            {
                // A given ID refreshes just that room; a null ID copies every document room into a
                // new list and refreshes them all.
                rooms.Add(document.ReadRoom(roomID.Value));
            }
            else
            {
                rooms = new List<Room>(document.Rooms);
            }

            foreach (Room room in rooms)
            {
                decimal area = room.Area ?? 0;//床面積
                var gh = room.Volume ?? 0;//室容積

                //照明器具発熱量
                if (room.LightingLoadRoomID == Constant.RoomLightShohi)
                {
                    // 消費電力用の場合はクリアのみ
                    room.LightingLoadPowerConsumptionPerSquareMeter = null;
                }
                else if (room.LightingLoadRoomID != default(int))
                {
                    // Per-square-meter lighting load is the product of power consumption,
                    // LightingLoadCorrected() and the correction coefficient, rounded to one
                    // decimal. For example, 20 × 1.0 × 0.8 gives 16.0.
                    var tmpLightingLoadPowerConsumption = room.LightingLoadPowerConsumption ?? 0;
                    var tmpLightingLoadcorrectedd = room.LightingLoadCorrected();
                    var tmpLightingLoadcorrectionCoef = room.LightingLoadcorrectionCoef ?? 0;
                    var result = (decimal?)Math.Round(tmpLightingLoadPowerConsumption * tmpLightingLoadcorrectedd * tmpLightingLoadcorrectionCoef, 1, MidpointRounding.AwayFromZero);

                    // 999.9を超える値の場合は、999.9を格納する
                    if (result > 999.9m)
                    {
                        result = 999.9m;
                    }
                    room.LightingLoadPowerConsumptionPerSquareMeter = result;
                }
                
                // 室計の算出
                var tmpLightingLoadPowerConsumptionPerSquareMeter = room.LightingLoadPowerConsumptionPerRoom;
                if (room.LightingLoadRoomID == Constant.RoomLightShohi)
                {
                    var unitPower = room.LightingLoadPowerConsumptionPerUnit ?? 0;
                    var unitCount = room.LightingLoadUnitCount ?? 0;
                    // In consumption mode the room total is unit power times unit count, rounded
                    // to an integer: 40 W × 12 units gives 480.
                    tmpLightingLoadPowerConsumptionPerSquareMeter = (decimal?)Math.Round(unitPower * unitCount, MidpointRounding.AwayFromZero); 
                }
                else
                {
                    if (room.LightingLoadPowerConsumptionPerSquareMeter != null)
                    {
                        // Otherwise the room total is floor area times the per-square-meter value
                        // just computed above: 50.5 m² × 16.0 gives 808.
                        tmpLightingLoadPowerConsumptionPerSquareMeter = (decimal?)Math.Round(area * room.LightingLoadPowerConsumptionPerSquareMeter ?? 0, MidpointRounding.AwayFromZero);
                    }
                }

                // 999999を超える値の場合は、999999を格納する
                if (tmpLightingLoadPowerConsumptionPerSquareMeter > 999999)
                {
                    tmpLightingLoadPowerConsumptionPerSquareMeter = 999999;
                }

                room.LightingLoadPowerConsumptionPerRoom = tmpLightingLoadPowerConsumptionPerSquareMeter;

                //居住者発熱量 
                if (room.HumanLoadPeopleDensity != null)
                {
                    // The building setting chooses between ceiling and half-away-from-zero
                    // rounding. With 10 m² at 0.05 people/m², either mode turns 0.5 into 1.
                    if (document.BuildingInfo.HumanRound == HumanRoundType.Up)
                    {
                        room.HumanLoadPeopleCount = (decimal?)Math.Ceiling(area * room.HumanLoadPeopleDensity.Value);
                    }
                    else
                    {
                        room.HumanLoadPeopleCount = (decimal?)Math.Round(area * room.HumanLoadPeopleDensity.Value
                            , MidpointRounding.AwayFromZero);
                    }
                    // A nonzero density on a nonzero area never yields zero people. For example,
                    // 10 m² × 0.02 rounds to 0 and is raised to 1.
                    if (room.HumanLoadPeopleCount == 0
                        && room.HumanLoadPeopleDensity.Value != 0
                        && area != 0)
                    {
                        room.HumanLoadPeopleCount = calculateType;
                    }
                }

                //要求外気量
                decimal num;
                if (room.OutdoorAirPerPpeople != null)
                {
                    // Uses the occupant count set just above, so it must run after the occupant
                    // step. With 5 people × 25 per person, the room needs 125.
                    num = room.HumanLoadPeopleCount ?? 0;
                    room.OutdoorAirPerRoom = (decimal?)Math.Ceiling(num * room.OutdoorAirPerPpeople.Value);
                }
                
                if (room.OutdoorAirTimes != null)
                {
                    // Ventilation-based air is room volume times air changes, rounded up: 80 × 0.5
                    // gives 40.
                    decimal num2 = gh;
                    room.OutdoorAirPerRoomVentilation = (decimal?)Math.Ceiling(num2 * room.OutdoorAirTimes.Value);
                }
                
                // Required air is the larger of the two figures, with a missing one counted as 0.
                // If both are null, the previous required value is kept.
                if ((room.OutdoorAirPerRoom != null) || (room.OutdoorAirPerRoomVentilation != null))
                {
                   decimal num3 = (room.OutdoorAirPerRoom ?? 0m);
                   decimal num4 = (room.OutdoorAirPerRoomVentilation ?? 0m);
                   if (num3 > num4)
                   {
                       room.OutdoorAirRequired = num3;
                   }
                   else
                   {
                       room.OutdoorAirRequired = num4;
                   }
                }
               
                //設計外気量
                if (!room.OutdoorAirDesignIsDirect)
                {
                   // Rounds the required air up to a multiple of the building's design unit. With
                   // required 130 and unit 50: (130 + 50 − 1) = 179, floor(179 / 50) = 3, result
                   // 150. A required value of 0 gives 0, and a unit of 0 makes the decimal
                   // division throw DivideByZeroException.
                   decimal num5 = this.document.BuildingInfo.DesignOutdoorAir;
                   decimal num6 = (room.OutdoorAirRequired ?? 0m) + num5 - 1.0m;
                   decimal num7 = Math.Floor(num6 / num5);
                   room.OutdoorAirDesign = (decimal?)(num5 * num7);
                }

                // The correction rate is looked up by ceiling height: the 安定温度 rate for Winter,
                // the 熱取得 rate for Summer. DirectInput and None clear the looked-up value.
                switch (room.CeilingTempCorrectionCondition)
                {
                    case CeilingTempCorrectionConditionType.Winter:
                        room.CeilingTempCorrectionCoefSearch = master.CeilingTempRevise_GetRate(CeilingTempReviseHeatType.安定温度, room.CeilingHeight);
                        break;

                    case CeilingTempCorrectionConditionType.Summer:
                        room.CeilingTempCorrectionCoefSearch = master.CeilingTempRevise_GetRate(CeilingTempReviseHeatType.熱取得, room.CeilingHeight);
                        break;

                    default:
                        room.CeilingTempCorrectionCoefSearch = null;
                        break;
                }

                // Corrected indoor values are reset to the entered ones on each refresh, so a
                // correction factor is applied once rather than compounding over repeated
                // refreshes.
                room.IndoorConditionSummerCorrectedDB = room.IndoorConditionSummerDB;
                room.IndoorConditionSummerCorrectedRH = room.IndoorConditionSummerRH;
                room.IndoorConditionSummerCorrectedH = room.IndoorConditionSummerH;
                room.IndoorConditionSummerCorrectedX = room.IndoorConditionSummerX;

                room.IndoorConditionWinterCorrectedDB = room.IndoorConditionWinterDB;
                room.IndoorConditionWinterCorrectedRH = room.IndoorConditionWinterRH;
                room.IndoorConditionWinterCorrectedH = room.IndoorConditionWinterH;
                room.IndoorConditionWinterCorrectedX = room.IndoorConditionWinterX;

                if (room.CeilingTempCorrectionCondition != CeilingTempCorrectionConditionType.None)
                {
                    // In every case other than None, it is the winter corrected dry-bulb that gets
                    // multiplied by the chosen coefficient.
                    decimal tempSummerDB = room.IndoorConditionWinterCorrectedDB ?? 0;
                    decimal coefficient = (room.CeilingTempCorrectionCondition == CeilingTempCorrectionConditionType.DirectInput) ? (room.CeilingTempCorrectionCoefDirectInput ?? 0) : (room.CeilingTempCorrectionCoefSearch ?? 0);

                    // Example: 22.0 × 1.05 = 23.1 after rounding to one decimal.
                    tempSummerDB = HeatCalcClass.ValidateTempDB((decimal?)Math.Round(tempSummerDB * coefficient, 1, MidpointRounding.AwayFromZero)).Value;

                    // Humidity ratio and enthalpy are recomputed from the new dry-bulb and the
                    // unchanged RH only when the rounded temperature actually changed. A
                    // coefficient of 1 therefore keeps the entered values.
                    if (tempSummerDB != (room.IndoorConditionWinterCorrectedDB ?? 0))
                    {
                        room.IndoorConditionWinterCorrectedDB = tempSummerDB;
                        decimal? summerX = null;
                        decimal? summerH = null;
                        HeatCalcClass.CalcAirTempXAndH(room.IndoorConditionWinterCorrectedDB, room.IndoorConditionWinterCorrectedRH, ref summerX, ref summerH);
                        room.IndoorConditionWinterCorrectedX = summerX;
                        room.IndoorConditionWinterCorrectedH = summerH;
                    }
                }

                // Filled by the window pass below with the winter air volumes that count toward
                // infiltration, then consumed by the humidification step.
                decimal totalWinterAirVolume = 0;

                //外壁
                this.RoomWallRefreshValue(room,ref totalWinterAirVolume);

                //加湿必要水量の計算
                RoomHumidification(room, totalWinterAirVolume);
            }
            logger.Info(LogUtility.GetEndLog("roomID:{0}", roomID));
        }

        /// <summary>
        /// 壁の更新処理
        /// </summary>
        public void RoomWallRefreshValue(Room room, ref decimal totalWinterAirVolume)
        {
            // Windows get per-season air volumes; every other structure type is reset to a closed
            // sash with all volume fields cleared.
            foreach (RoomStructure structure in room.RoomStructures)
            {
                if (structure.StructureType == ComponentTypes.Window)//開口部
                {
                    foreach (SeasonType term in Enum.GetValues(typeof(SeasonType)))
                    {
                        DirectionTypes direction;
                        // In Auto mode, whether a window is counted for a season depends on that
                        // season's prevailing wind direction compared with the window's facing. In
                        // other modes, the stored category flags are used as they are.
                        if (room.DraftLoadSashDirection == SashDraftDirectionType.Auto)
                        {
                            direction = document.OutdoorCondition.MostWindDirection(term);
                            var winterSwitch = structure.IsDraftWindSashDirectionRange(direction, structure.Direction);
                            if (term == SeasonType.Summer)
                            {
                                structure.SummerCalcCategory = winterSwitch;
                            }
                            else
                            {
                                structure.WinterCalcCategory = winterSwitch;
                            }
                        }
                        
                        if (structure.AirVolumePerArea(term).HasValue)
                        {  
                            decimal t = structure.Total ?? 0;
                            decimal a = structure.AirVolumePerArea(term).Value;
                            // Air volume is the structure's Total times the per-area rate, rounded
                            // to an integer: 4.5 × 10 gives 45.
                            decimal AirVolume = Math.Round(t * a, MidpointRounding.AwayFromZero);

                            if (term == SeasonType.Summer)
                            {
                                structure.SummerAirVolume = AirVolume;
                            }
                            else
                            {
                                structure.WinterAirVolume = AirVolume;
                            }

                            // Only winter volumes of windows whose winter category flag is set are
                            // added to the accumulated total. The caller must start that total at
                            // 0.
                            if (term == SeasonType.Winter && structure.WinterCalcCategory)
                            {
                                totalWinterAirVolume += AirVolume;
                            }
                        }
                    }
                }
                else//外壁
                {
                    structure.DraftSash = SashDefaultType.Close;
                    structure.SummerAirVolumePerArea = null;
                    structure.SummerAirVolume = null;
                    structure.WinterAirVolumePerArea = null;
                    structure.WinterAirVolume = null;
                }
            }
        }

        /// <summary>
        /// 加湿必要水量の計算
        /// </summary>
        private void RoomHumidification(Room room, decimal totalWinterAirVolume)
        {
            // A room without a design outdoor air value gets a humidification of 0.
            decimal? result;
            result = 0;
            if (room.OutdoorAirDesign.HasValue)
            {
                var xi = room.IndoorConditionWinterX ?? 0;
                var xo = document.ReadOutdoorConditionByTime(SeasonType.Winter, 0).X ?? 0;
                var qo = room.OutdoorAirDesign ?? 0;
                var qoH = qo;　
                decimal qoPass = 0;
                decimal xoA = 0;
                decimal qoA = totalWinterAirVolume;
                bool everyFloor = true;
                bool perRoom = false;
                if (room.OutdoorAirIsCalc)
                {
                    // The passing rate is a percentage split of both the design air and the window
                    // infiltration. Example: qo 300, rate 40%, infiltration 100 gives qoPass 120,
                    // qoH 180, xoA 40, qoA 60.
                    var rateH = (room.OutdoorAirPassingRate ?? 0) / 100;
                    qoPass = Math.Round(qo * rateH);
                    qoH = qo - qoPass;
                    xoA = Math.Round(totalWinterAirVolume * rateH);
                    qoA = totalWinterAirVolume - xoA;
                    if (rateH ==1)
                    {
                        everyFloor = false;
                    }
                    if (rateH > 0)
                    {
                        perRoom = true;
                    }
                }
                // The non-passing infiltration is added to the directly handled air unless the
                // rate is 100%. In the example above, qoH becomes 240.
                if (everyFloor)
                {
                    qoH = qoH + qoA;
                }
                // With any positive rate, the passing share of infiltration joins the passing air:
                // qoPass becomes 160 in the example.
                if (perRoom)
                {
                    qoPass = qoPass + xoA;
                }
                decimal A = 0;
                if (room.OutdoorAirIsCalc)
                {
                    var rateA = (AlriDex.Common.ConvertUtility.ToDecimal(room.OutdoorAirRate(SeasonType.Winter))) / 100;
                    // The passing air's humidity ratio is moved from outdoor toward indoor by the
                    // winter outdoor-air rate. For example, xo 0.0020, xi 0.0070 and a rate of 60%
                    // give 0.0050.
                    var xoH = Math.Round(xo - rateA * (xo - xi), 4, MidpointRounding.AwayFromZero);
                    A = getGs(qoPass, xi, xoH);
                }

                // When the outdoor air is not calculated, A stays 0, and the full design air plus
                // all infiltration is evaluated at the outdoor humidity ratio.
                var H = getGs(qoH, xi, xo);
                result = A + H; 
            }
            room.Humidification = result;
        }
        private decimal getGs(decimal qo, decimal xi, decimal xo)
        {
            // Result is the constant times air quantity times the humidity-ratio difference,
            // rounded to two places. For example, 0.12 × 240 × 0.005 = 0.144 gives 0.14.
            return Math.Round(0.12M * qo * (xi - xo), 2, MidpointRounding.AwayFromZero);
        }
       
        #endregion
    }
}

/*
 * Computes a room's outdoor-air load for each time in Constant.CalcTimes whose mode
 * parent.IsAirConditioningCalc accepts. The total load comes from GetFreshAirLoad, which takes
 * airflow times an H difference divided by 3. When room.OutdoorAirIsCalc is set, the design
 * airflow is split into a mechanical part, a percentage given by OutdoorAirPassingRate, and a
 * remainder. The mechanical part uses an outdoor H moved toward the room H by a seasonal rate,
 * while the remainder uses the raw outdoor H. The total is then split into sensible and latent
 * parts using document.GetRoomDt, and each part passes through room.MinusFilter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue {
    /// <summary>
    /// 室内計算時取得値（外気負荷）取得クラス
    /// </summary>
    public class CalcOutdoorAirLoadAtRoom {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        //-------------------------------------------------
        #region コンストラクタ

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="document"></param>
        /// <param name="room"></param>
        public CalcOutdoorAirLoadAtRoom(AlmDocument document, Room room, LoadValuesAtRoomClass parent) {
            this.document = document;
            this.room = room;
            this.parent = parent;
        }
        #endregion

        /// <summary>
        /// 計算を行います。
        /// </summary>
        /// <returns></returns>
        public LoadValue Calc() {
            logger.Info(LogUtility.GetStartLog("roomID:{0}", room.ID));
            // Slots for times that are skipped keep whatever a new LoadValue holds.
            LoadValue loadValue = new LoadValue();
            // 自然換気量/時
            decimal passing = room.OutdoorAirDesign.GetValueOrDefault(0);

            // 換気量/時
            decimal design = passing;

            // 機械換気分
            decimal machine = 0;

            // OD5.8.8 外気取入があるか判定
            if (room.OutdoorAirIsCalc) {
                // OD5.9.0 自然換気（過渡、冬）計算
                // 自然換気量を計算
                decimal passingCalc = room.OutdoorAirPassingRate.GetValueOrDefault(0) / 100;
                // Math.Round without a mode rounds half to even, unlike the other roundings here.
                // Example: passing 1000 at 25 percent gives machine 250 and design 750.
                machine = Math.Round(passing * passingCalc);
                design = passing - machine;
            }
            // 過渡と冬は
            foreach (CalcTimeInfo target in Constant.CalcTimes) {
                // 冷房・暖房取得
                if (parent.IsAirConditioningCalc(target.Aircon)) {
                    // 室内温度（季節毎）
                    decimal? roomTemp = room.IndoorConditionCorrectedH(target.Season);
                    // 時刻別外気条件
                    decimal? outdoorTemp = document.ReadOutdoorConditionByTime(target.Season, target.TimeIndex).H;
                    // Assigned from a decimal sum below, so it always holds a value.
                    decimal? result;
                    // 機械換気風量を計算
                    decimal machineFreshAir = 0;
                    // OD5.8.8 外気取入があるか判定
                    if (room.OutdoorAirIsCalc) {
                        // 通過損失差による着目時刻温度を計算
                        decimal rate = ConvertUtility.ToDecimal(room.OutdoorAirRate(target.Season)) / 100;
                        // Moves the outdoor H toward the room H by the season rate, rounded to one
                        // decimal. Example: outdoor 80, room 50, rate 30 percent gives 80 − 0.3 ×
                        // 30 = 71.0.
                        decimal thoPassing = Math.Round(ConvertUtility.ToDecimal(outdoorTemp) - rate * (ConvertUtility.ToDecimal(outdoorTemp) - ConvertUtility.ToDecimal(roomTemp)), 1, MidpointRounding.AwayFromZero);
                        // Only the mechanical share uses the corrected H; the remainder at the
                        // next step uses the raw outdoor H.
                        machineFreshAir = GetFreshAirLoad(machine, roomTemp, thoPassing, target.Aircon);
                    }
                    decimal passingFreshAir = GetFreshAirLoad(design, roomTemp, outdoorTemp, target.Aircon);
                    result = machineFreshAir + passingFreshAir;

                    // The sensible share is the total times dt divided by the outdoor-minus-room H
                    // difference.
                    decimal dt = document.GetRoomDt(room, target.Season, target.TimeIndex);
                    decimal temperature = ConvertUtility.ToDecimal(outdoorTemp) - ConvertUtility.ToDecimal(roomTemp);
                    decimal outSensibleHeatLoad = 0;
                    // With no H difference, sensible stays 0 and latent takes the whole total.
                    if (temperature != 0) {
                        outSensibleHeatLoad = ConvertUtility.ToDecimal(result) * dt / temperature;
                        // Ceiling and Floor push the value away from zero to a whole number.
                        // Example: 123.2 becomes 124, and −123.2 becomes −124.
                        if (outSensibleHeatLoad >= 0) {
                            outSensibleHeatLoad = Math.Ceiling(outSensibleHeatLoad);
                        } else {
                            outSensibleHeatLoad = Math.Floor(outSensibleHeatLoad);
                        }
                    }
                    // Latent is the remainder, so SH + LH equals the total before filtering.
                    decimal outLatentHeatLoad = ConvertUtility.ToDecimal(result) - outSensibleHeatLoad;
                    if (result != null) {
                        result = room.MinusFilter(target.Aircon, result.Value);
                    }

                    // Each value is filtered separately by the mode of this time.
                    outSensibleHeatLoad = room.MinusFilter(target.Aircon, outSensibleHeatLoad);
                    outLatentHeatLoad = room.MinusFilter(target.Aircon, outLatentHeatLoad);

                    // Summer times fill TH, SH and LH for their slot; the winter time stores only
                    // the total.
                    switch (target.CalcTime) {
                        // 09時
                        case CalcTimeType.Zero:
                            loadValue.SummerTH.At09 = result;
                            loadValue.SummerSH.At09 = outSensibleHeatLoad;
                            loadValue.SummerLH.At09 = outLatentHeatLoad;
                            break;
                        // 12時
                        case CalcTimeType.OneHourLater:
                            loadValue.SummerTH.At12 = result;
                            loadValue.SummerSH.At12 = outSensibleHeatLoad;
                            loadValue.SummerLH.At12 = outLatentHeatLoad;
                            break;
                        // 14時
                        case CalcTimeType.TwoHourLater:
                            loadValue.SummerTH.At14 = result;
                            loadValue.SummerSH.At14 = outSensibleHeatLoad;
                            loadValue.SummerLH.At14 = outLatentHeatLoad;
                            break;
                        // 16時
                        case CalcTimeType.ThreeHourLater:
                            loadValue.SummerTH.At16 = result;
                            loadValue.SummerSH.At16 = outSensibleHeatLoad;
                            loadValue.SummerLH.At16 = outLatentHeatLoad;
                            break;
                        // 冬
                        case CalcTimeType.Winter:
                            loadValue.WinterTH = result;
                            break;
                    }

                }
            }
            logger.Info(LogUtility.GetEndLog("roomID:{0}", room.ID));
            return loadValue;
        }

        private AlmDocument document;
        private Room room;
        private LoadValuesAtRoomClass parent;

        /// <summary>
        /// 外気負荷計算を行います。
        /// </summary>
        /// <returns></returns>
        public decimal GetFreshAirLoad(decimal? q, decimal? hi, decimal? ho, AirconType aircon) {
            // The difference is ordered so that the load is positive when outdoor H is above room
            // H in cooling, or below it in any other mode. It is then multiplied by q, divided by
            // 3 and rounded away from zero. Example: q 750, ho 80, hi 50 in cooling gives 750 × 30
            // / 3 = 7500.
            decimal enthalpy = 0;
            if (aircon == AirconType.Cooling) {
                enthalpy = ConvertUtility.ToDecimal(ho) - ConvertUtility.ToDecimal(hi);
            } else {
                enthalpy = ConvertUtility.ToDecimal(hi) - ConvertUtility.ToDecimal(ho);
            }
            return Math.Round(ConvertUtility.ToDecimal(q) * (enthalpy) / 3, MidpointRounding.AwayFromZero);
        }
    }
}

/*
 * Computes a room's office-equipment, large-equipment and other internal loads for cooling and
 * heating, and returns them in one OtherLoad. Calc loops over every AirconType value and skips
 * those that parent.IsAirConditioningCalc rejects. For each remaining mode it asks
 * GetApplianceLoad, GetLargeApplianceLoad and GetOtherLoad for values, then writes them into the
 * summer or winter fields. Cooling values do not vary by time, so each is copied into the 09, 12,
 * 14 and 16 slots. Heating values are the same base amounts scaled by a room winter percentage,
 * rounded and negated, and are 0 when room.WinterInnerIsCalc is false.
 */
using System;
using System.Reflection;
using log4net;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue {
    /// <summary>
    /// 室内計算時取得値（その他負荷）取得クラス
    /// </summary>
    public class CalcOtherLoadAtRoom {
        /// <summary>
        /// One logger per class, named after the declaring type; Calc writes a start and an end
        /// line keyed by room ID.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        //-------------------------------------------------
        #region コンストラクタ

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="document"></param>
        /// <param name="room"></param>
        public CalcOtherLoadAtRoom(AlmDocument document, Room room, LoadValuesAtRoomClass parent) {
            // The room supplies every input value read below, and parent decides in Calc which
            // air-conditioning modes are computed.
            this.document = document;
            this.room = room;
            this.parent = parent;
        }
        #endregion

        /// <summary>
        /// 計算を行います。
        /// </summary>
        /// <returns></returns>
        public OtherLoad Calc() {
            logger.Info(LogUtility.GetStartLog("roomID:{0}", room.ID));
            // Fields for a mode that is skipped keep whatever values a new OtherLoad gives them.
            OtherLoad calc = new OtherLoad();
            // 夏と冬で分ける
            foreach (AirconType aircon in Enum.GetValues(typeof(AirconType))) {
                // A mode that parent does not calculate writes nothing into the result.
                if (parent.IsAirConditioningCalc(aircon)) {
                    // 機械負荷値取得
                    var applianceLoad = GetApplianceLoad(aircon);
                    var largeApplianceLoad = GetLargeApplianceLoad(aircon);
                    // その他負荷値取得
                    decimal otherSh = 0;
                    decimal otherLh = 0;
                    this.GetOtherLoad(aircon, ref otherSh, ref otherLh);
                    switch (aircon) {
                        case AirconType.Cooling:
                            calc.SummerOfficeMachineSH = applianceLoad;
                            calc.SummerLargeEquipmentSH = largeApplianceLoad;
                            // Other loads have no time profile, so the same SH and LH go into all
                            // four summer slots, and TH is their sum.
                            calc.OtherLoadValue.SummerSH.At09 = otherSh;
                            calc.OtherLoadValue.SummerSH.At12 = otherSh;
                            calc.OtherLoadValue.SummerSH.At14 = otherSh;
                            calc.OtherLoadValue.SummerSH.At16 = otherSh;
                            calc.OtherLoadValue.SummerLH.At09 = otherLh;
                            calc.OtherLoadValue.SummerLH.At12 = otherLh;
                            calc.OtherLoadValue.SummerLH.At14 = otherLh;
                            calc.OtherLoadValue.SummerLH.At16 = otherLh;
                            calc.OtherLoadValue.SummerTH.At09 = otherSh + otherLh;
                            calc.OtherLoadValue.SummerTH.At12 = otherSh + otherLh;
                            calc.OtherLoadValue.SummerTH.At14 = otherSh + otherLh;
                            calc.OtherLoadValue.SummerTH.At16 = otherSh + otherLh;
                            // 機械負荷値代入
                            calc.LoadValue.SummerSH.At09 = applianceLoad + largeApplianceLoad + otherSh;
                            calc.LoadValue.SummerSH.At12 = applianceLoad + largeApplianceLoad + otherSh;
                            calc.LoadValue.SummerSH.At14 = applianceLoad + largeApplianceLoad + otherSh;
                            calc.LoadValue.SummerSH.At16 = applianceLoad + largeApplianceLoad + otherSh;
                            calc.LoadValue.SummerLH.At09 = otherLh;
                            calc.LoadValue.SummerLH.At12 = otherLh;
                            calc.LoadValue.SummerLH.At14 = otherLh;
                            calc.LoadValue.SummerLH.At16 = otherLh;
                            calc.LoadValue.SummerTH.At09 = applianceLoad + largeApplianceLoad + otherSh + otherLh;
                            calc.LoadValue.SummerTH.At12 = applianceLoad + largeApplianceLoad + otherSh + otherLh;
                            calc.LoadValue.SummerTH.At14 = applianceLoad + largeApplianceLoad + otherSh + otherLh;
                            calc.LoadValue.SummerTH.At16 = applianceLoad + largeApplianceLoad + otherSh + otherLh;
                            break;
                        case AirconType.Heating:
                            calc.WinterOfficeMachineSH = applianceLoad;
                            calc.WinterLargeEquipmentSH = largeApplianceLoad;
                            // Winter has a single slot per value; the heating values arrive here
                            // already negated by the getter methods.
                            calc.OtherLoadValue.WinterSH = otherSh;
                            calc.OtherLoadValue.WinterLH = otherLh;
                            calc.OtherLoadValue.WinterTH = otherSh + otherLh;
                            // 機械負荷値代入
                            calc.LoadValue.WinterSH = applianceLoad + largeApplianceLoad + otherSh;
                            calc.LoadValue.WinterLH = otherLh;
                            calc.LoadValue.WinterTH = applianceLoad + largeApplianceLoad + otherSh + otherLh;
                            break;
                    }
                }
            }
            logger.Info(LogUtility.GetEndLog("roomID:{0}", room.ID));
            return calc;
        }



        private AlmDocument document;
        private Room room;
        private LoadValuesAtRoomClass parent;

        /// <summary>
        /// 機械負荷値取得します。
        /// </summary>
        /// <param name="aircon">空調方式</param>
        /// <returns></returns>
        public decimal GetApplianceLoad(AirconType aircon) {
            // Stays 0 for heating when room.WinterInnerIsCalc is false; since && binds tighter
            // than ||, cooling always computes a value.
            decimal result = 0;
            // 冷房がチェックされている　もしくは　冬だけど外気のみではない
            if (AirconType.Cooling == aircon || AirconType.Heating == aircon && room.WinterInnerIsCalc) {
                // OD6.0.6 事務・コンピュータ系
                result = this.GetApplianceQ();
                // For heating, the base load is scaled by the room's office heat percentage,
                // rounded to a whole number away from zero, and negated. Example: Q 1201 and 50
                // percent give 600.5, which rounds to 601, so the result is -601.
                if (aircon == AirconType.Heating) {
                    // 冬内部発熱
                    decimal heat = ConvertUtility.ToDecimal(room.WinterInnerLoad(InnerLoadType.HeatGeneratedByOffice));
                    // 冬は落とす。
                    result = -Math.Round(result * heat / 100, MidpointRounding.AwayFromZero);
                }

            }
            return result;
        }

        /// <summary>
        /// 機械負荷値取得します。
        /// </summary>
        /// <param name="aircon">空調方式</param>
        /// <returns></returns>
        public decimal GetLargeApplianceLoad(AirconType aircon) {
            // Follows the same rules as GetApplianceLoad but starts from GetLargeApplianceQ;
            // heating also uses the office heat percentage.
            decimal result = 0;
            // 冷房がチェックされている　もしくは　冬だけど外気のみではない
            if (AirconType.Cooling == aircon || AirconType.Heating == aircon && room.WinterInnerIsCalc) {
                // OD6.0.6 事務・コンピュータ系
                result = this.GetLargeApplianceQ();
                if (aircon == AirconType.Heating) {
                    // 冬内部発熱
                    decimal heat = ConvertUtility.ToDecimal(room.WinterInnerLoad(InnerLoadType.HeatGeneratedByOffice));
                    // 冬は落とす。
                    result = -Math.Round(result * heat / 100, MidpointRounding.AwayFromZero);
                }

            }
            return result;
        }

        /// <summary>
        /// その他負荷のQ,Lの値を取得します。
        /// </summary>
        /// <param name="aircon"></param>
        /// <param name="sh"></param>
        /// <param name="lh"></param>
        /// <returns></returns>
        public void GetOtherLoad(AirconType aircon, ref decimal sh, ref decimal lh) {
            // Reset first so that a skipped or disabled mode hands 0 back to the caller.
            sh = 0;
            lh = 0;
            // 冷房がチェックされている　もしくは　冬だけど外気のみではない
            if (AirconType.Cooling == aircon || AirconType.Heating == aircon && room.WinterInnerIsCalc) {
                // Sensible and latent values are read directly from the room's entries, without
                // any area or rate scaling.
                sh = ConvertUtility.ToDecimal(GetOtherQ(HeatType.SH));
                lh = ConvertUtility.ToDecimal(GetOtherQ(HeatType.LH));
                // Heating here uses the factory heat percentage, not the office one, and rounds SH
                // and LH separately. Example: SH 250 at 40 percent gives -100.
                if (aircon == AirconType.Heating) {
                    // 冬内部発熱
                    decimal heat = ConvertUtility.ToDecimal(room.WinterInnerLoad(InnerLoadType.HeatGeneratedByFactory));
                    // 冬は落とす。
                    sh = -Math.Round(sh * heat / 100, MidpointRounding.AwayFromZero);
                    lh = -Math.Round(lh * heat / 100, MidpointRounding.AwayFromZero);
                }
            }
        }

        /// <summary>
        /// 機器発熱計算を行います。
        /// </summary>
        /// <returns></returns>
        public decimal GetApplianceQ() {
            // Consumption per unit area times room area, then times the load rate, rounded to a
            // whole number away from zero. Example: 20 × 50 = 1000, and × 0.6 gives 600.
            decimal consumption = ConvertUtility.ToDecimal(room.OtherLoadOAPowerConsumption) * ConvertUtility.ToDecimal(room.Area);
            decimal rate = ConvertUtility.ToDecimal(room.OtherLoadOALoadRate);
            return Math.Round(consumption * rate, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 大型電気機械器具取得します。
        /// </summary>
        /// <returns></returns>
        public decimal GetLargeApplianceQ() {
            // Unlike GetApplianceQ, the consumption is taken as a room total and is not multiplied
            // by area.
            decimal consumption = ConvertUtility.ToDecimal(room.OtherLoadLargePowerConsumption);
            decimal rate = ConvertUtility.ToDecimal(room.OtherLoadLargeLoadRate);
            return Math.Round(consumption * rate, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// その他負荷のQ,Lの値を取得します。
        /// </summary>
        public decimal? GetOtherQ(HeatType heat) {
            // Returns the nullable room value as is; GetOtherLoad converts it with
            // ConvertUtility.ToDecimal.
            return room.OtherLoad(heat);
        }
    }
}

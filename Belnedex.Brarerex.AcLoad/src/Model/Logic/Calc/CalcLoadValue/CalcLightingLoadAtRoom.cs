/*
 * Computes a room's lighting heat as a sensible-only load and packs it into a LoadValue. Calc
 * walks every AirconType and skips seasons the parent reports as not calculated. It writes the
 * value from GetLightingLoad into the sensible and total slots and leaves the latent slots as a
 * new LoadValue holds them. GetLightingLoad takes the room's lighting power as it is for summer.
 * For winter, and only when winter inner loads are enabled, it keeps a percentage of that power,
 * rounds it and negates it.
 */
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using log4net;
using System;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 室ごとの照明発熱負荷計算クラス
    /// </summary>
    public class CalcLightingLoadAtRoom
    {
        private AlmDocument document;
        private Belnedex.Brarerex.AcLoad6.Model.Entity.Room room;
        /// <summary>
        /// Supplies the per-season switch that Calc checks.
        /// </summary>
        private LoadValuesAtRoomClass parent;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">空調負荷ドキュメントモデル</param>
        /// <param name="room">室データ</param>
        /// <param name="parent">親クラス</param>
        public CalcLightingLoadAtRoom(AlmDocument document,
                                    Belnedex.Brarerex.AcLoad6.Model.Entity.Room room,
                                    LoadValuesAtRoomClass parent)
        {
            this.document = document;
            this.room = room;
            this.parent = parent;
        }

        /// <summary>
        /// 照明発熱負荷(W)を計算
        /// </summary>
        /// <returns>計算結果</returns>
        public LoadValue Calc()
        {
            logger.Info(LogUtility.GetStartLog("roomID:{0}", room.ID));

            LoadValue result = new LoadValue();

            foreach (AirconType aircon in Enum.GetValues(typeof(AirconType)))
            {
                // 負荷計算をしない設定の場合は、計算しない
                if (!parent.IsAirConditioningCalc(aircon))
                {
                    continue;
                }

                decimal refSh;
                // Zeroed for definite assignment before the ref call.
                refSh = 0M;

                GetLightingLoad(aircon, ref refSh);

                switch (aircon)
                {
                    case AirconType.Summer:
                        result.SummerSH.At09 = refSh;
                        result.SummerSH.At12 = refSh;
                        result.SummerSH.At14 = refSh;
                        result.SummerSH.At16 = refSh;
                        // With no latent part, the total is just the sensible value.
                        result.SummerTH.At09 = refSh;
                        result.SummerTH.At12 = refSh;
                        result.SummerTH.At14 = refSh;
                        result.SummerTH.At16 = refSh;
                        break;
                    case AirconType.Winter:
                        result.WinterSH = refSh;
                        result.WinterTH = refSh;
                        break;
                    default:
                        continue;
                }
            }

            logger.Info(LogUtility.GetEndLog("roomID:{0}", room.ID));
            return result;
        }

        /// <summary>
        /// 照明発熱負荷(SH(W))を計算
        /// </summary>
        /// <param name="aircon">夏期冬期判定</param>
        /// <param name="refSH">顕熱</param>
        public void GetLightingLoad(AirconType aircon, ref decimal refSH)
        {
            // Reset first so that a winter season with inner loads disabled yields zero.
            refSH = 0M;

            if (aircon == AirconType.Summer ||
                (aircon == AirconType.Winter && room.WinterInnerIsCalc))
            {
                // Summer uses the configured power directly, without rounding.
                refSH = ConvertUtility.ToDecimal(room.LightingLoadPowerConsumptionPerRoom);

                if (aircon == AirconType.Winter)
                {
                    decimal exValue = ConvertUtility.ToDecimal(room.WinterInnerLoad(InnerLoadType.Lighting));
                    // Example: 1234 W at 25 gives 308.5, which rounds half away from zero to 309
                    // and is stored as -309.
                    refSH = -Math.Round(refSH * exValue / 100, MidpointRounding.AwayFromZero);
                }
            }
        }

        /// <summary>
        /// Class-wide log4net logger named after the declaring type, used for the start and end
        /// entries in Calc.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);
    }
}

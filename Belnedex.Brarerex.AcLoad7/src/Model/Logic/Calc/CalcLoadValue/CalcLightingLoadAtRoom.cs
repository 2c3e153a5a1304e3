/*
 * Computes the lighting heat of one room as sensible heat only. Calc runs GetLightingLoad for each
 * air-conditioning mode the parent calculates and copies the figure into both the SH and TH slots,
 * four hourly slots for 冷房 and one for 暖房. The cooling figure is the room's per-room lighting
 * power as it stands; for heating it becomes a negative, rounded percentage set by the room's
 * winter inner-load rate, and latent slots are never written.
 */
using System;

using AlriDex.Common;

using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 室負荷計算（照明発熱）クラス
    /// </summary>
    public class CalcLightingLoadAtRoom
    {
        private AlmDocument document = null;
        private Room room = null;
        private LoadValuesAtRoomClass parent = null;

        /// <summary>
        /// 初期化
        /// </summary>
        public CalcLightingLoadAtRoom(AlmDocument document, Room room, LoadValuesAtRoomClass parent)
        {
            this.document = document;
            this.room = room;
            this.parent = parent;
        }

        /// <summary>
        /// 室負荷計算を行う
        /// </summary>
        /// <returns>結果の室負荷計算結果オブジェクト</returns>
        public LoadValue Calc()
        {
            LoadValue returnValue = new LoadValue();

            // 空調
            foreach (AirconType aircon in Enum.GetValues(typeof(AirconType)))
            {
                if (parent.IsAirConditioningCalc(aircon))
                {
                    decimal workSH = 0;
                    // 室負荷計算
                    GetLightingLoad(aircon, ref workSH);

                    switch (aircon)
                    {
                        case AirconType.冷房:
                            // Sensible is the whole load here, so TH is set equal to SH.
                            returnValue.SummerSH.At09 = workSH;
                            returnValue.SummerSH.At12 = workSH;
                            returnValue.SummerSH.At14 = workSH;
                            returnValue.SummerSH.At16 = workSH;
                            returnValue.SummerTH.At09 = workSH;
                            returnValue.SummerTH.At12 = workSH;
                            returnValue.SummerTH.At14 = workSH;
                            returnValue.SummerTH.At16 = workSH;
                            break;
                        case AirconType.暖房:
                            returnValue.WinterSH = workSH;
                            returnValue.WinterTH = workSH;
                            break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 負荷計算を行う
        /// </summary>
        public void GetLightingLoad(AirconType aircon, ref decimal refSH)
        {
            // Reset first; heating without WinterInnerIsCalc, and any mode other than 冷房 or 暖房,
            // return zero.
            refSH = 0;
            if (aircon == AirconType.冷房
                || (aircon == AirconType.暖房 && room.WinterInnerIsCalc))
            {
                // 照明より室負荷[W]
                refSH = room.LightingLoadPowerConsumptionPerRoom.ToDecimal();

                // 冬期の場合は内負荷より負の数（ %計算）
                if (aircon == AirconType.暖房)
                {
                    // Example: 1234 at 25 percent gives 308.5, rounded away from zero to 309 and
                    // stored as -309; the cooling value is never rounded.
                    decimal innerRate = room.WinterInnerLoad(InnerLoadType.照明負荷).ToDecimal();
                    refSH = -Math.Round(refSH * innerRate / 100, MidpointRounding.AwayFromZero);
                }
            }
        }
    }
}

/*
 * Computes the heat given off by people in one room. Calc asks GetHumanLoad for each
 * air-conditioning mode the parent calculates and copies the result into the four summer slots for
 * 冷房 or the single winter slot for 暖房. GetHumanLoad multiplies the room's people count by its
 * per-person sensible and latent heat, rounding to whole numbers, and for heating turns the result
 * into a negative percentage of itself set by the room's winter inner-load rate.
 */
using System;

using AlriDex.Common;

using Belnedex.ExBook.AS;

using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>
    /// 室負荷計算（人体発熱）クラス
    /// </summary>
    public class CalcHumanLoadAtRoom
    {
        private AlmDocument document = null;
        private Room room = null;
        private LoadValuesAtRoomClass parent = null;

        public CalcHumanLoadAtRoom(AlmDocument document, Room room, LoadValuesAtRoomClass parent)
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
                // Modes the parent does not calculate leave their slots as a new LoadValue holds
                // them.
                if (parent.IsAirConditioningCalc(aircon))
                {
                    decimal workSH = 0;
                    decimal workLH = 0;
                    // 室負荷計算
                    GetHumanLoad(aircon, ref workSH, ref workLH);

                    switch (aircon)
                    {
                        case AirconType.冷房:
                            // The cooling load does not vary by hour, so all four summer slots
                            // receive the same figure.
                            returnValue.SummerSH.At09 = workSH;
                            returnValue.SummerSH.At12 = workSH;
                            returnValue.SummerSH.At14 = workSH;
                            returnValue.SummerSH.At16 = workSH;
                            returnValue.SummerLH.At09 = workLH;
                            returnValue.SummerLH.At12 = workLH;
                            returnValue.SummerLH.At14 = workLH;
                            returnValue.SummerLH.At16 = workLH;
                            returnValue.SummerTH.At09 = workSH + workLH;
                            returnValue.SummerTH.At12 = workSH + workLH;
                            returnValue.SummerTH.At14 = workSH + workLH;
                            returnValue.SummerTH.At16 = workSH + workLH;
                            break;
                        case AirconType.暖房:
                            returnValue.WinterSH = workSH;
                            returnValue.WinterLH = workLH;
                            returnValue.WinterTH = workSH + workLH;
                            break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 負荷計算を行う
        /// </summary>
        public void GetHumanLoad(AirconType aircon, ref decimal refSH, ref decimal refLH)
        {
            // Outputs are reset first, so a mode that is not computed returns zero for both.
            refSH = 0;
            refLH = 0;
            // Cooling is always computed; heating only when the room has WinterInnerIsCalc set.
            if (aircon == AirconType.冷房
                || (aircon == AirconType.暖房 && room.WinterInnerIsCalc))
            {
                var peopleCount = room.HumanLoadPeopleCount.ToDecimal();

                // 負荷[W] ＝ 計算人員 × 人体発熱[W]
                refSH = Math.Round(peopleCount * room.HumanLoad(HeatType.顕熱).ToDecimal(), MidpointRounding.AwayFromZero);
                // Each part is rounded separately, midpoints away from zero: 3 people at 62.5
                // gives 187.5, stored as 188.
                refLH = Math.Round(peopleCount * room.HumanLoad(HeatType.潜熱).ToDecimal(), MidpointRounding.AwayFromZero);

                // 冬期の場合は内負荷より負の数（ %計算）
                if (aircon == AirconType.暖房)
                {
                    // For heating the rounded load is scaled by the percentage and negated: 188 at
                    // 40 gives 75.2, rounded to 75 and stored as -75.
                    decimal innerRate = room.WinterInnerLoad(InnerLoadType.人体負荷).ToDecimal();
                    refSH = -Math.Round(refSH * innerRate / 100, MidpointRounding.AwayFromZero);
                    refLH = -Math.Round(refLH * innerRate / 100, MidpointRounding.AwayFromZero);
                }
            }
        }
    }
}

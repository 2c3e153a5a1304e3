/*
 * Computes a room's occupant heat load as a sensible part and a latent part and packs them into a
 * LoadValue. Calc walks every AirconType and skips any season the parent reports as not
 * calculated. For each remaining season it asks GetHumanLoad for the sensible/latent pair and
 * copies it into that season's slots, with the total set to their sum. GetHumanLoad multiplies the
 * room's people count by the per-person heat of each type. For winter it runs only when the room
 * enables winter inner loads, and it keeps a percentage of that figure and negates it.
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
    /// 室ごとの人体発熱の負荷計算クラス
    /// </summary>
    public class CalcHumanLoadAtRoom
    {
        private AlmDocument document;
        private Belnedex.Brarerex.AcLoad6.Model.Entity.Room room;
        /// <summary>
        /// Source of the per-season switch that Calc checks before computing each season.
        /// </summary>
        private LoadValuesAtRoomClass parent;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">空調負荷ドキュメントモデル</param>
        /// <param name="room">室データ</param>
        /// <param name="parent">親クラス</param>
        public CalcHumanLoadAtRoom(AlmDocument document,
                                    Belnedex.Brarerex.AcLoad6.Model.Entity.Room room,
                                    LoadValuesAtRoomClass parent)
        {
            this.document = document;
            this.room = room;
            this.parent = parent;
        }

        /// <summary>
        /// 人体発熱負荷(W)を計算
        /// </summary>
        /// <returns>計算結果</returns>
        public LoadValue Calc()
        {
            logger.Info(LogUtility.GetStartLog("roomID:{0}", room.ID));

            LoadValue result = new LoadValue();

            // Any season other than Summer or Winter reaches the default branch and leaves result
            // untouched.
            foreach (AirconType aircon in Enum.GetValues(typeof(AirconType)))
            {
                // 負荷計算をしない設定の場合は、計算しない
                if (!parent.IsAirConditioningCalc(aircon))
                {
                    continue;
                }

                decimal headCalcSH;
                decimal headCalcLH;
                // Both start at zero so they are definitely assigned for the ref call, although
                // GetHumanLoad resets them anyway.
                headCalcSH = headCalcLH = 0M;

                GetHumanLoad(aircon, ref headCalcSH, ref headCalcLH);

                switch (aircon)
                {
                    case AirconType.Summer:
                        // The occupant figure has no hourly profile here, so the same value fills
                        // all four summer hours.
                        result.SummerSH.At09 = headCalcSH;
                        result.SummerSH.At12 = headCalcSH;
                        result.SummerSH.At14 = headCalcSH;
                        result.SummerSH.At16 = headCalcSH;
                        result.SummerLH.At09 = headCalcLH;
                        result.SummerLH.At12 = headCalcLH;
                        result.SummerLH.At14 = headCalcLH;
                        result.SummerLH.At16 = headCalcLH;
                        result.SummerTH.At09 = headCalcSH + headCalcLH;
                        result.SummerTH.At12 = headCalcSH + headCalcLH;
                        result.SummerTH.At14 = headCalcSH + headCalcLH;
                        result.SummerTH.At16 = headCalcSH + headCalcLH;
                        break;
                    case AirconType.Winter:
                        result.WinterSH = headCalcSH;
                        result.WinterLH = headCalcLH;
                        result.WinterTH = headCalcSH + headCalcLH;
                        break;
                    default:
                        continue;
                }
            }

            logger.Info(LogUtility.GetEndLog("roomID:{0}", room.ID));
            return result;
        }

        /// <summary>
        /// 人体発熱負荷(顕熱(kw)、潜熱(kw))を計算
        /// </summary>
        /// <param name="aircon">夏期冬期判定</param>
        /// <param name="refSH">顕熱</param>
        /// <param name="refLH">潜熱</param>
        public void GetHumanLoad(AirconType aircon, ref decimal refSH, ref decimal refLH)
        {
            // Reset first so that a winter season with inner loads disabled returns zero instead
            // of the caller's values.
            refSH = 0M;
            refLH = 0M;

            if (aircon == AirconType.Summer ||
                (aircon == AirconType.Winter && room.WinterInnerIsCalc))
            {
                decimal peopleCount = ConvertUtility.ToDecimal(room.HumanLoadPeopleCount);
                // Each product is rounded to a whole number, with halves going away from zero; for
                // example, 10 people at 62.5 gives 625.
                refSH = Math.Round(peopleCount * ConvertUtility.ToDecimal(room.HumanLoad(HeatType.Sh)), MidpointRounding.AwayFromZero);
                refLH = Math.Round(peopleCount * ConvertUtility.ToDecimal(room.HumanLoad(HeatType.Lh)), MidpointRounding.AwayFromZero);

                if (aircon == AirconType.Winter)
                {
                    decimal exValue = ConvertUtility.ToDecimal(room.WinterInnerLoad(InnerLoadType.People));
                    // The value is rounded a second time after scaling by the percentage, then
                    // negated: 625 at 50 gives 312.5, which rounds to 313 and is stored as -313.
                    refSH = -Math.Round(refSH * exValue / 100, MidpointRounding.AwayFromZero);
                    refLH = -Math.Round(refLH * exValue / 100, MidpointRounding.AwayFromZero);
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

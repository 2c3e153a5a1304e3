/*
 * Computes a room's outdoor air load for every design time whose air-conditioning mode the parent
 * enables. When OutdoorAirIsCalc is set, the design outdoor air volume is split into a passing
 * part and an introduced part. At each time, GetFreshAirLoad turns each part's volume and enthalpy
 * difference into a load, with the passing part using an outdoor enthalpy blended toward the
 * indoor value. The total is then divided into sensible and latent parts from the room temperature
 * difference, passed through the room's MinusFilter and stored in the matching time slot of a
 * LoadValue. Winter keeps only the total.
 */
using System;
using System.Collections.Generic;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    /// <summary>外気負荷計算 #90：外気負荷計算</summary>
    public class CalcOutdoorAirLoadAtRoom
    {
        /// <summary>拠点データ</summary>
        private AlmDocument document;
        /// <summary>部屋</summary>
        private Room room;
        /// <summary>負荷計算クラス</summary>
        LoadValuesAtRoomClass parent;

        /// <summary>コンストラクタ</summary>
        public CalcOutdoorAirLoadAtRoom(AlmDocument document, Room room, LoadValuesAtRoomClass parent)
        {
            this.document = document;
            this.room = room;
            this.parent = parent;
        }

        /// <summary>外気負荷計算</summary>
        /// <remarks>
        /// ＴＨｎｏ＝ＱＯ／３＊（Ｈｏ－Ｈｉｎｏ）
        /// </remarks>
        public LoadValue Calc()
        {
            LoadValue value = new LoadValue();

            // 設計値はオペレータの選択値で、入力するときは、OAオフなら、この値は、ゼロにしてはいる。
            decimal OutdoorAirDesign = this.room.OutdoorAirDesign.GetValueOrDefault(decimal.Zero);

            // 外気量 ＝ 設計値
            decimal outdoorAirVolume = OutdoorAirDesign;

            // 通過外気量
            decimal qsc = 0;

            // 外気導入を行う場合は、外気×外気導入率が、外気量。
            // 外気導入を行わない外気量の場合は、計算済みの外気量を使用する
            if (room.OutdoorAirIsCalc)
            {
                // The passing rate is a percentage. Math.Round without a mode rounds halves to
                // even: design 250 at 25 % gives 62.5, which becomes 62, leaving 188 as the
                // introduced volume.
                decimal ria31 = this.room.OutdoorAirPassingRate.GetValueOrDefault(decimal.Zero) / 100;

                qsc = Math.Round(OutdoorAirDesign * ria31);

                // 最終外気導入量 ＝ 設計値 - 通過外気量
                outdoorAirVolume = OutdoorAirDesign - qsc;
            }

            // Each CalcTimes entry carries a season, time index, mode and slot; entries whose mode
            // the parent disables leave their slots unset.
            foreach (CalcTimeInfo calcTimeInfo in Constant.CalcTimes)
            {
                if (!parent.IsAirConditioningCalc(calcTimeInfo.Aircon))
                {
                    // 冷暖房どちらも使わない
                    continue;
                }

                // 室内設計条件値を取得
                decimal? hi = this.room.IndoorConditionCorrectedH(calcTimeInfo.Season);

                // 室外設計条件値を取得
                decimal? ho = this.document.ReadOutdoorConditionByTime(calcTimeInfo.Season, calcTimeInfo.TimeIndex, room.AllTimeAirconIsCalc).H;

                // 熱負荷値を計算
                decimal? thno;

                // T=Q/ΔT*ΔE
                decimal theto;

                // 通過外気分の負荷
                decimal passingLoad = 0;

                if (room.OutdoorAirIsCalc)
                {
                    // The passing air's enthalpy is moved from outdoor toward indoor by the
                    // season's outdoor air rate and rounded to one decimal. Example: ho 60, hi 50
                    // and a rate of 70 % give 60 - 0.7 × 10 = 53.0.
                    decimal efr = this.room.OutdoorAirRate(calcTimeInfo.Season).ToDecimal() / 100;
                    // efrは%値であるため、上記のように処理して1／100とすることより、下記のように
                    // 計算する場合は、一回100倍した後で外気導入率っているので、説明してるように計算している。
                    decimal oh1 = Math.Round(ho.ToDecimal() - efr * (ho.ToDecimal() - hi.ToDecimal()), 1, MidpointRounding.AwayFromZero);

                    passingLoad = GetFreshAirLoad(qsc, hi, oh1, calcTimeInfo.Aircon);
                }

                // The total is the passing part plus the introduced part; without OutdoorAirIsCalc
                // the passing part is 0 and the whole design volume uses the outdoor enthalpy.
                thno = passingLoad + GetFreshAirLoad(outdoorAirVolume, hi, ho, calcTimeInfo.Aircon);

                // ΔT
                theto = document.GetRoomDt(room, calcTimeInfo.Season, calcTimeInfo.TimeIndex);

                // SH,LHの割合を求めて計算
                decimal thnh = ho.ToDecimal() - hi.ToDecimal();

                // なぜ、THnoがマイナスの場合にSHho, LHhoを算出しているのか理解できない。
                // SHhoは数値を入れろでnullになっているのに、マイナス分の時に算出しているのか？
                // --そもそもSHho LHhoが無条件に計算されていた。

                decimal shho = 0;

                // When the outdoor and indoor enthalpies are equal, the sensible part stays 0 and
                // the whole total goes to latent, which also avoids dividing by zero.
                if (thnh != decimal.Zero)
                {
                    shho = thno.ToDecimal() * theto / thnh;

                    // Rounding is away from zero for both signs. Example: a total of 1000, a
                    // temperature difference of 3 and an enthalpy difference of 7 give 428.57, so
                    // SH is 429 and LH is 571.
                    if (shho >= decimal.Zero)
                    {
                        // 小数点以下があったら切り上げる
                        shho = Math.Ceiling(shho);
                    }
                    else
                    {
                        // 小数点以下があったら切り捨てる
                        shho = Math.Floor(shho);
                    }
                }

                decimal lhho = thno.ToDecimal() - shho;

                // (ｈｏｎｏ<0)_AND_(q>0)
                // (ｈｏｎｏ>0)_AND_(q<0)場合は値を逆変換する。
                // LHhoは正負反転、THnoは計算した値をそのままで。
                // Uモード　52642:負荷ｺﾝﾎﾟで、外気負荷のマイナスの値が表示されない。
                if (thno != null)
                {
                    // ここを無条件で実施すると、LH， THが同一の値になる。
                    thno = this.room.MinusFilter(calcTimeInfo.Aircon, thno.Value);
                }

                // The filter runs after LH is derived, so LH comes from the unfiltered total and
                // SH.
                shho = this.room.MinusFilter(calcTimeInfo.Aircon, shho);
                lhho = this.room.MinusFilter(calcTimeInfo.Aircon, lhho);

                switch (calcTimeInfo.CalcTime)
                {
                    case CalcTimeType.夏期_9:
                        value.SummerTH.At09 = thno;
                        value.SummerSH.At09 = shho;
                        value.SummerLH.At09 = lhho;
                        break;
                    case CalcTimeType.夏期_12:
                        value.SummerTH.At12 = thno;
                        value.SummerSH.At12 = shho;
                        value.SummerLH.At12 = lhho;
                        break;
                    case CalcTimeType.夏期_14:
                        value.SummerTH.At14 = thno;
                        value.SummerSH.At14 = shho;
                        value.SummerLH.At14 = lhho;
                        break;
                    case CalcTimeType.夏期_16:
                        value.SummerTH.At16 = thno;
                        value.SummerSH.At16 = shho;
                        value.SummerLH.At16 = lhho;
                        break;
                    // Only the winter total is stored; winter SH and LH are left as constructed.
                    case CalcTimeType.冬期:
                        value.WinterTH = thno;
                        break;
                    default:
                        break;
                }
            }

            return value;
        }

        /// <summary>外気負荷を算出する</summary>
        /// <param name="q">外気量</param>
        /// <param name="hi">内部比エンタルピ</param>
        /// <param name="ho">外気比エンタルピ</param>
        /// <param name="aircon">空調運転区分・冷暖房</param>
        /// <returns>外気負荷</returns>
        public decimal GetFreshAirLoad(decimal? q, decimal? hi, decimal? ho, AirconType aircon)
        {
            decimal outdoorAirLoad;

            // Cooling uses outdoor minus indoor enthalpy and every other mode uses indoor minus
            // outdoor, so a load in the working direction is positive.
            if (aircon == AirconType.冷房)
            {
                outdoorAirLoad = ho.ToDecimal() - hi.ToDecimal();
            }
            else
            {
                outdoorAirLoad = hi.ToDecimal() - ho.ToDecimal();
            }

            // Volume times enthalpy difference divided by 3, rounded half away from zero. Example:
            // 350 with a difference of 10 gives 1166.67, returned as 1167.
            return Math.Round(q.ToDecimal() * outdoorAirLoad / 3, MidpointRounding.AwayFromZero);
        }
    }
}

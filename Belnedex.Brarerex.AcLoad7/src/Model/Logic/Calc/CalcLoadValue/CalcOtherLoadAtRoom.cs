/*
 * Computes a room's internal equipment and other loads for each air-conditioning mode the parent
 * enables. For each mode, Calc asks the getters for the office equipment, large equipment and
 * other sensible and latent values. It then writes them into an OtherLoad: the other-only part
 * goes into OtherLoadValue and the combined part into LoadValue. Summer values do not vary by
 * hour, so the same number is written to all four summer times. Heating values are computed only
 * when the room's WinterInnerIsCalc is set; they are scaled by a percentage, rounded half away
 * from zero and negated, and otherwise stay zero.
 */
using System;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue
{
    public class CalcOtherLoadAtRoom
    {
        /// <summary>拠点データ</summary>
        AlmDocument document;
        /// <summary>部屋</summary>
        Room room;
        /// <summary>
        /// Supplies IsAirConditioningCalc, which decides which modes Calc fills.
        /// </summary>
        LoadValuesAtRoomClass parent;

        // コンストラクタ
        public CalcOtherLoadAtRoom(AlmDocument document, Room room, LoadValuesAtRoomClass parent)
        {
            this.document = document;
            this.room = room;
            this.parent = parent;
        }

        /// <summary>室内機器条件</summary>
        public OtherLoad Calc()
        {
            OtherLoad value = new OtherLoad();

            // Walks every AirconType value; modes the parent turns off leave their fields at the
            // OtherLoad defaults.
            foreach (AirconType typeValue in Enum.GetValues(typeof(AirconType)))
            {
                if (!parent.IsAirConditioningCalc(typeValue))
                {
                    continue;
                }

                decimal gqo = GetApplianceLoad(typeValue);
                decimal glq = GetLargeApplianceLoad(typeValue);
                decimal gsq = 0;
                decimal glh = 0;
                // gsq and glh are reset to zero inside GetOtherLoad, so their starting values here
                // do not matter.
                this.GetOtherLoad(typeValue, ref gsq, ref glh);

                switch (typeValue)
                {
                    // Equipment loads are sensible only: they enter SH and TH but never LH.
                    // Example: gqo 400, glq 1200, gsq 300 and glh 100 give SH 1900, LH 100 and TH
                    // 2000 at every summer hour, while OtherLoadValue holds SH 300, LH 100 and TH
                    // 400.
                    case AirconType.冷房:
                        value.SummerOfficeMachineSH = gqo;
                        value.SummerLargeEquipmentSH = glq;

                        value.OtherLoadValue.SummerSH.At09 = gsq;
                        value.OtherLoadValue.SummerSH.At12 = gsq;
                        value.OtherLoadValue.SummerSH.At14 = gsq;
                        value.OtherLoadValue.SummerSH.At16 = gsq;

                        value.OtherLoadValue.SummerLH.At09 = glh;
                        value.OtherLoadValue.SummerLH.At12 = glh;
                        value.OtherLoadValue.SummerLH.At14 = glh;
                        value.OtherLoadValue.SummerLH.At16 = glh;

                        value.OtherLoadValue.SummerTH.At09 = gsq + glh;
                        value.OtherLoadValue.SummerTH.At12 = gsq + glh;
                        value.OtherLoadValue.SummerTH.At14 = gsq + glh;
                        value.OtherLoadValue.SummerTH.At16 = gsq + glh;

                        value.LoadValue.SummerSH.At09 = gqo + glq + gsq;
                        value.LoadValue.SummerSH.At12 = gqo + glq + gsq;
                        value.LoadValue.SummerSH.At14 = gqo + glq + gsq;
                        value.LoadValue.SummerSH.At16 = gqo + glq + gsq;

                        value.LoadValue.SummerLH.At09 = glh;
                        value.LoadValue.SummerLH.At12 = glh;
                        value.LoadValue.SummerLH.At14 = glh;
                        value.LoadValue.SummerLH.At16 = glh;

                        value.LoadValue.SummerTH.At09 = gqo + glq + gsq + glh;
                        value.LoadValue.SummerTH.At12 = gqo + glq + gsq + glh;
                        value.LoadValue.SummerTH.At14 = gqo + glq + gsq + glh;
                        value.LoadValue.SummerTH.At16 = gqo + glq + gsq + glh;

                        break;
                    // Heating gets single winter values; the getters already return them as
                    // negatives or zero.
                    case AirconType.暖房:
                        value.WinterOfficeMachineSH = gqo;
                        value.WinterLargeEquipmentSH = glq;
                        value.OtherLoadValue.WinterSH = gsq;
                        value.OtherLoadValue.WinterLH = glh;
                        value.OtherLoadValue.WinterTH = gsq + glh;

                        value.LoadValue.WinterSH = gqo + glq + gsq;
                        value.LoadValue.WinterLH = glh;
                        value.LoadValue.WinterTH = gqo + glq + gsq + glh;

                        break;
                    // Any other mode value is ignored.
                    default:
                        break;
                }
            }

            return value;
        }

        /// <summary>機器負荷の取得</summary>
        /// <remarks>
        /// Q=ORP*OA<br />
        /// ORP=OT*OLF
        /// </remarks>
        /// <returns>
        /// Q:機器負荷[W]<br />
        /// ORP:室負荷原単位[W/m2]<br />
        /// OA:室床面積<br />
        /// OT:室使用電力密度[W/m2]<br />
        /// OLF:室負荷率
        /// </returns>
        public decimal GetApplianceLoad(AirconType aircon)
        {
            decimal oradsg = 0;

            // Cooling always computes; heating computes only when WinterInnerIsCalc is true, and
            // otherwise 0 is returned.
            if (aircon == AirconType.冷房 || (aircon == AirconType.暖房 && this.room.WinterInnerIsCalc))
            {
                // GetApplianceQ returns power density times floor area times load rate, rounded
                // half away from zero; for example 15 × 40 × 0.5 gives 300.
                oradsg = this.GetApplianceQ();

                if (aircon == AirconType.暖房)
                {
                    // The heating share is the room's equipment winter inner-load percentage.
                    // Example: Q 1250 at 30 % gives 375, returned as -375; 1251 at 50 % is 625.5,
                    // which rounds away from zero to 626 and is returned as -626.
                    decimal hfr = this.room.WinterInnerLoad(InnerLoadType.機器負荷).ToDecimal();

                    // 4捨5入してマイナス値にする
                    oradsg = -Math.Round(oradsg * hfr / 100, MidpointRounding.AwayFromZero);
                }
            }

            return oradsg;
        }

        /// <summary>特殊機器負荷の取得</summary>
        /// <remarks>
        /// Q=ORP*OA
        /// </remarks>
        /// <returns>
        /// Q：機器負荷[W]<br />
        /// ORP：室負荷原単位[W/m2]<br />
        /// OA：室床面積
        /// </returns>
        public decimal GetLargeApplianceLoad(AirconType aircon)
        {
            decimal orldg = 0;

            // Same mode and winter rule as GetApplianceLoad, using the same equipment percentage
            // (InnerLoadType.機器負荷) for the heating share.
            if (aircon == AirconType.冷房 || (aircon == AirconType.暖房 && this.room.WinterInnerIsCalc))
            {
                // GetLargeApplianceQ multiplies the large-equipment power value by its load rate
                // and rounds; floor area is not part of this product, so 2000 × 0.6 gives 1200.
                orldg = this.GetLargeApplianceQ();

                if (aircon == AirconType.暖房)
                {
                    decimal hfr = this.room.WinterInnerLoad(InnerLoadType.機器負荷).ToDecimal();

                    // 4捨5入してマイナス値にする
                    orldg = -Math.Round(orldg * hfr / 100, MidpointRounding.AwayFromZero);
                }
            }

            return orldg;
        }

        /// <summary>その他の室負荷データのSH、LH値を取得します。</summary>
        /// <param name="aircon">空調運転区分</param>
        /// <param name="sh">引数。SH値。</param>
        /// <param name="lh">引数。LH値。</param>
        public void GetOtherLoad(AirconType aircon, ref decimal sh, ref decimal lh)
        {
            // Both outputs are zeroed first, so a skipped mode yields 0 for SH and LH.
            sh = 0;
            lh = 0;

            if (aircon == AirconType.冷房 || (aircon == AirconType.暖房 && this.room.WinterInnerIsCalc))
            {
                // Sensible and latent values come straight from the room through GetOtherQ.
                sh = this.GetOtherQ(HeatType.顕熱).ToDecimal();
                lh = this.GetOtherQ(HeatType.潜熱).ToDecimal();

                if (aircon == AirconType.暖房)
                {
                    // Other loads use their own winter percentage (InnerLoadType.その他負荷), applied
                    // to SH and LH separately; each result is rounded and negated.
                    decimal fr = this.room.WinterInnerLoad(InnerLoadType.その他負荷).ToDecimal();

                    // 4捨5入してマイナス値にする
                    sh = -Math.Round(sh * fr / 100, MidpointRounding.AwayFromZero);
                    lh = -Math.Round(lh * fr / 100, MidpointRounding.AwayFromZero);
                }
            }
        }

        /// <summary>機器負荷の取得</summary>
        /// <remarks>
        /// Q=ORP*OA<br />
        /// ORP=OT*OLF
        /// </remarks>
        /// <returns>
        /// Q:機器負荷[W]<br />
        /// ORP:室負荷原単位[W/m2]<br />
        /// OA:室床面積<br />
        /// OT:室使用電力密度[W/m2]<br />
        /// OLF:室負荷率
        /// </returns>
        public decimal GetApplianceQ()
        {
            // 室使用電力密度
            decimal ot = this.room.OtherLoadOAPowerConsumption.ToDecimal();

            // 室負荷率
            decimal olf = this.room.OtherLoadOALoadRate.ToDecimal();
            // 室負荷率は、%で入力されているので、上の1/100としているため、
            // 計算する場合は、一回100倍した後で、
            // Ｑ＝Ｏｒｐ＊ＯＡ＝Ｏｔ＊ＯＬｆ＊ＯＡ
            // 計算することと同じである。
            // なので、上記の式のようになっていると思う。

            // 結果を四捨五入する
            return Math.Round((ot * room.Area.ToDecimal()) * olf, MidpointRounding.AwayFromZero);
        }

        /// <summary>特殊機器負荷の取得</summary>
        /// <remarks>
        /// Q=ORP*OA
        /// </remarks>
        /// <returns>
        /// Q：機器負荷[W]<br />
        /// ORP：室負荷原単位[W/m2]<br />
        /// OA：室床面積
        /// </returns>
        public decimal GetLargeApplianceQ()
        {
            // 室使用電力密度
            decimal orp = this.room.OtherLoadLargePowerConsumption.ToDecimal();

            // 室負荷率
            decimal orlf = this.room.OtherLoadLargeLoadRate.ToDecimal();

            // 結果を四捨五入する
            return Math.Round(orp * orlf, MidpointRounding.AwayFromZero);
        }

        /// <summary>その他の値を取得します。</summary>
        /// <remarks>
        /// SE, LEの値を返す。
        /// </remarks>
        /// <param name="heat">引数。熱の種類</param>
        /// <returns>SE, LEの値</returns>
        public decimal? GetOtherQ(HeatType heat)
        {
            // Returns the room's stored value for the given heat type unchanged, so it may be
            // null; the callers convert it with ToDecimal.
            return this.room.OtherLoad(heat);
        }
    }
}

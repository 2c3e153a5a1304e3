/*
 * Null-aware decimal arithmetic and a floor-name ordering for load calculations. Addition treats
 * one null as zero, while multiplication keeps a null value null. Floor names rank as basement,
 * then above ground, then roof, then unrecognised, and ties fall back to ordinal text order.
 */
using System;
using System.Text.RegularExpressions;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic
{
    /// <summary>
    /// 計算用ユーティリティ
    /// </summary>
    public static class CalcUtility
    {
        /// <summary>
        /// null許容値の加算（両方nullの場合はnull、片方nullの場合はもう片方の値）
        /// </summary>
        public static decimal? AddValue(this decimal? value, decimal? addValue)
        {
            if (value == null && addValue == null)
                return null;
            // For example, 3 + null gives 3, while null + null stays null.
            return (value ?? decimal.Zero) + (addValue ?? decimal.Zero);
        }

        /// <summary>
        /// null許容値の乗算（値がnullの場合はnull、係数がnullの場合は値のまま）
        /// </summary>
        public static decimal? MultValue(this decimal? value, decimal? factor)
        {
            if (value == null)
                return null;
            // The room coefficient is set for sensible heat only; latent heat (null factor) passes unscaled.
            return factor == null ? value : value.Value * factor.Value;
        }

        /// <summary>
        /// null許容値の乗算し、指定の桁数に丸める（四捨五入、どちらかがnullの場合はnull）
        /// </summary>
        public static decimal? MultValue(this decimal? value, decimal? factor, int decimals)
        {
            decimal? result = MultValue(value, factor);
            if (result == null)
                return null;
            // A null factor still returns the value, only rounded. AwayFromZero rounds 2.345 to
            // 2.35 and -0.125 to -0.13 at two places, where banker's rounding would give 2.34 and
            // -0.12.
            return Math.Round(result.Value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 階名称の比較（地下階 → 地上階 → 塔屋・屋上の順、同じ順位は文字列順）
        /// </summary>
        /// <returns>floorName1が先なら負、同じなら0、後なら正</returns>
        public static int CmpFloorName(string floorName1, string floorName2)
        {
            int order1 = floorOrder(floorName1);
            int order2 = floorOrder(floorName2);
            if (order1 != order2)
                return order1 < order2 ? -1 : 1;
            // Equal ranks are ordered ordinally, with null treated as empty. For example, "1F" and
            // "01F" both rank 1 and sort by character codes.
            return string.CompareOrdinal(floorName1 ?? "", floorName2 ?? "");
        }

        /// <summary>
        /// 階名称の並び順（B2F=-2、B1F=-1、1F=1、RF/PH=屋上）
        /// </summary>
        private static int floorOrder(string floorName)
        {
            const int roofOrder = 100000;
            const int unknownOrder = 200000;
            if (string.IsNullOrWhiteSpace(floorName))
                return unknownOrder;

            // Full-width input such as "Ｂ１Ｆ" becomes "B1F", so the prefix checks and the digit
            // parse work.
            string name = floorName.Trim().ToUpperInvariant()
                .Normalize(System.Text.NormalizationForm.FormKC);
            Match number = Regex.Match(name, @"\d+");
            // Basement is tested before roof, and the first run of digits gives the number. "B2F"
            // ranks -2, "地下" alone -1, "PH2" 100002, "RF" 100000 and "3F" 3. A name with neither
            // digits nor a known prefix ranks 200000, after every roof. A digit run too large for
            // int makes int.Parse throw.
            bool isUnderground = name.StartsWith("B") || name.StartsWith("地下");
            bool isRoof = name.StartsWith("R") || name.StartsWith("PH") || name.StartsWith("P") || name.StartsWith("屋上") || name.StartsWith("塔屋");

            if (isUnderground)
                return number.Success ? -int.Parse(number.Value) : -1;
            if (isRoof)
                return roofOrder + (number.Success ? int.Parse(number.Value) : 0);
            if (number.Success)
                return int.Parse(number.Value);
            return unknownOrder;
        }
    }
}

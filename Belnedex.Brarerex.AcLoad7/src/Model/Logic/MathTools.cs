/*
 * Clamps nullable decimal and integer values into a range given as double bounds, and passes null
 * through unchanged.
 */
using System;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic
{
    /// <summary>
    /// 数値ユーティリティ
    /// </summary>
    public static class MathTools
    {
        /// <summary>
        /// 値を最小値～最大値の範囲内に収める（nullはnullのまま）
        /// </summary>
        public static decimal? GetEffectiveRangeValue(decimal? value, double maxValue, double minValue)
        {
            if (value == null)
                return null;
            // Both bounds must fit in decimal, because these casts throw OverflowException
            // otherwise, for example for infinity.
            decimal max = (decimal)maxValue;
            decimal min = (decimal)minValue;
            if (value.Value > max)
                return max;
            if (value.Value < min)
                return min;
            return value;
        }

        /// <summary>
        /// 値を最小値～最大値の範囲内に収める（nullはnullのまま）
        /// </summary>
        public static int? GetEffectiveRangeValue(int? value, double maxValue, double minValue)
        {
            if (value == null)
                return null;
            // Fractional bounds are rounded inward so the result stays in range. With a max of
            // 9.5, a value of 12 becomes 9; with a min of 0.2, a value of -3 becomes 1.
            if (value.Value > maxValue)
                return (int)Math.Floor(maxValue);
            if (value.Value < minValue)
                return (int)Math.Ceiling(minValue);
            return value;
        }
    }
}

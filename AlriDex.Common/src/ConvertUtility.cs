/*
 * Converts values held as object into bool, int, double, decimal, their nullable forms, and
 * strings. The non-nullable converters turn the value into text through ConvertToString, which
 * maps null to an empty string, then parse it and fall back to 0 on failure, so a missing value
 * and an unparsable one look the same. ToNullableInt and ToNullableDecimal return null in those
 * cases instead, and TryConvertToBool reports success separately from its result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace AlriDex.Common
{
    /// <summary>
    /// 変換ユーティリティクラス
    /// </summary>
    public static class ConvertUtility
    {
        /// <summary>
        /// オブジェクトをboolに変換するメソッド。
        /// </summary>
        /// <param name="value">オブジェクト</param>
        /// <returns>変換したbool</returns>
        public static bool ToBool(object value)
        {
            // A bool passes through unchanged. Anything else goes through ToInt and counts as true
            // when non-zero, so "2" gives true, while "true", "1.5" or null give false because
            // ToInt turns them into 0.
            if (value is bool b) return b;
            return ToInt(value) != 0;
        }

        /// <summary>
        /// オブジェクトを整数値に変換するメソッド。
        /// </summary>
        /// <param name="value">オブジェクト</param>
        /// <returns>変換した整数値</returns>
        public static int ToInt(this object value)
        {
            // ToInt is an extension on object, so it can be called on any value. int.TryParse uses
            // the current culture and accepts only whole numbers: "42" gives 42, but "42.0" or a
            // value beyond the int range gives 0.
            int i;
            if (
                value != null
                && int.TryParse(ConvertToString(value), out i) == true
            )
            {
                return i;
            }
            else
            {
                //「変換が出来ない場合は0扱いとする」
                return 0;
            }
        }

        /// <summary>
        /// オブジェクトを<see cref="Nullable{int}"/>に変換
        /// </summary>
        /// <param name="value">オブジェクト</param>
        /// <returns><see cref="Nullable{int}"/> </returns>
        public static int? ToNullableInt(object value)
        {
            if (value == null)
            {
                return null;
            }

            // Numeric types are handled by type pattern. Wider types are range-checked first and
            // give null outside the int range instead of overflowing; NaN and infinity also give
            // null.
            switch (value)
            {
                case int i:
                    return i;

                case long l:
                    if (l < int.MinValue || l > int.MaxValue) return null;
                    return (int)l;

                case short s:
                    return s;

                case byte b:
                    return b;

                case decimal d:
                    if (d < int.MinValue || d > int.MaxValue) return null;
                    // Fractions round half away from zero, so 2.5 becomes 3 and -2.5 becomes -3,
                    // rather than the banker's rounding that Math.Round uses by default.
                    return (int)Math.Round(d, 0, MidpointRounding.AwayFromZero);

                case double dbl:
                    if (double.IsNaN(dbl) || double.IsInfinity(dbl)) return null;
                    if (dbl < int.MinValue || dbl > int.MaxValue) return null;
                    return (int)Math.Round(dbl, 0, MidpointRounding.AwayFromZero);

                case float flt:
                    if (float.IsNaN(flt) || float.IsInfinity(flt)) return null;
                    if (flt < int.MinValue || flt > int.MaxValue) return null;
                    return (int)Math.Round(flt, 0, MidpointRounding.AwayFromZero);

                // Only non-blank strings match here. An empty or whitespace string falls to the
                // default case, where Convert.ToDecimal throws and the catch returns null.
                case string str when !string.IsNullOrWhiteSpace(str):
                    // まず int リテラルとして許容
                    if (int.TryParse(str, NumberStyles.Integer, CultureInfo.CurrentCulture, out var parsedInt))
                        return parsedInt;

                    // 小数などの場合は decimal に変換して丸め→範囲チェック
                    if (decimal.TryParse(str, NumberStyles.Number, CultureInfo.CurrentCulture, out var parsedDec))
                    {
                        if (parsedDec < int.MinValue || parsedDec > int.MaxValue) return null;
                        // A string such as "12.5" fails int parsing, then parses as decimal and
                        // rounds to 13.
                        return (int)Math.Round(parsedDec, 0, MidpointRounding.AwayFromZero);
                    }

                    return null;

                default:
                    try
                    {
                        // Other convertible values go through Convert.ToDecimal, so true gives 1
                        // and false gives 0. A type that cannot convert throws, and the catch
                        // returns null, the default for int?.
                        var dec = Convert.ToDecimal(value, CultureInfo.CurrentCulture);
                        if (dec < int.MinValue || dec > int.MaxValue) return null;
                        return (int)Math.Round(dec, 0, MidpointRounding.AwayFromZero);
                    }
                    catch
                    {
                        return default;
                    }
            }
        }

        /// <summary>
        /// オブジェクトをdoubleに変換
        /// </summary>
        /// <param name="value">オブジェクト</param>
        /// <returns>doubleに変換された値</returns>
        public static double ToDouble(object value)
        {
            double d;
            if (
                value != null
                && double.TryParse(
                    ConvertToString(value),
                    out d
                ) == true
            )
            {
                return d;
            }
            else
            {
                //「変換が出来ない場合は0扱いとする
                return 0;
            }
        }

        /// <summary>
        /// オブジェクトをdecimalに変換
        /// </summary>
        /// <param name="value">オブジェクト</param>
        /// <returns>decimalに変換された値</returns>
        public static decimal ToDecimal(object value)
        {
            decimal d;
            if (
                value != null
                && decimal.TryParse(
                    ConvertToString(value),
                    out d
                ) == true
            )
            {
                return d;
            }
            else
            {
                //「変換が出来ない場合は0扱いとする
                return decimal.Zero;
            }
        }

        /// <summary>
        /// オブジェクトをdecimal?に変換
        /// </summary>
        /// <param name="value">オブジェクト</param>
        /// <returns>decimal?に変換された値</returns>
        public static decimal? ToNullableDecimal(object value)
        {
            decimal? result = null;
            decimal resultValue = default(decimal);

            // Unlike ToDecimal, this parses with the invariant culture and NumberStyles.Number, so
            // "1,234.5" gives 1234.5 on any machine. Null or unparsable text leaves the result
            // null.
            if (decimal.TryParse(value?.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out resultValue))
            {
                result = resultValue;
            }
            return result;
        }

        /// <summary>
        /// 文字列に変換
        /// </summary>
        /// <param name="value">変換前</param>
        /// <returns>文字列化された結果</returns>
        public static string ConvertToString(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return value.ToString();
        }

        /// <summary>
        /// 四捨五入
        /// </summary>
        /// <param name="d">四捨五入の対象</param>
        /// <param name="digits">小数位</param>
        /// <returns>四捨五入結果</returns>
        public static decimal? RoundUp(decimal? d, int digits)
        {
            if (d.HasValue == true)
            {
                // A null input is returned untouched; only an actual value is passed to
                // ConvertValue.RoundUp, together with the requested digits.
                d = Belnedex.Utilities.ConvertValue.RoundUp(d.Value, digits);
            }

            return d;
        }

        ///<summary>オブジェクトをbool型に変換できるか</summary>
        public static bool TryConvertToBool(object value, out bool result)
        {
            result = false;
            if (value == null) return false;

            // 既に bool
            if (value is bool b) { result = b; return true; }

            // 文字
            if (value is string s)
            {
                // bool.TryParse accepts "True" or "false" in any letter case; if it fails, "1" and
                // "0" are tried next. Among numbers only the int values 1 and 0 count, and any
                // other input returns false with result left false.
                if (bool.TryParse(s, out result)) return true;
                if (s == "1") { result = true; return true; }
                if (s == "0") { result = false; return true; }
            }

            // 数値
            if (value is int i)
            {
                if (i == 1) { result = true; return true; }
                if (i == 0) { result = false; return true; }
            }

            return false;
        }
    }
}

/*
 * Increments the last run of digits in a name and keeps the width, ASCII or full-width, of the
 * digits it rewrites. A name with no digits gets "1" appended. The ref overload also reports where
 * the incremented number starts in the result and how many characters it spans; the parameterless
 * overload discards both.
 */
using System;
using System.Globalization;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic
{
    /// <summary>
    /// 名称ユーティリティ
    /// </summary>
    public static class NameUtility
    {
        /// <summary>
        /// 名称の末尾側の数字部分を1つ進める（例: "外壁1" → "外壁2"、"A09" → "A10"、"A" → "A1"）
        /// </summary>
        public static string TextCountUp(this string text)
        {
            int find = 0, count = 0;
            return TextCountUp(text, ref find, ref count);
        }

        /// <summary>
        /// 名称の末尾側の数字部分を1つ進める
        /// </summary>
        /// <param name="text">名称</param>
        /// <param name="find">数字部分の開始位置（戻り値の中の位置）</param>
        /// <param name="count">数字部分の桁数（戻り値の中の桁数）</param>
        public static string TextCountUp(this string text, ref int find, ref int count)
        {
            // Null is treated as an empty string, which yields "1" with find 0 and count 1.
            text = text ?? "";

            // 最後の数字の並びを探す
            int end = text.Length - 1;
            while (end >= 0 && !isDigit(text[end]))
                end--;
            if (end < 0)
            {
                // 数字が無い場合は末尾に1を付ける
                find = text.Length;
                count = 1;
                return text + "1";
            }
            // Walks left from the last digit only to the start of that run, so earlier digit runs
            // are untouched: "2F10A" becomes "2F11A".
            int start = end;
            while (start > 0 && isDigit(text[start - 1]))
                start--;

            string digits = text.Substring(start, end - start + 1);
            char[] chars = digits.ToCharArray();
            int i = chars.Length - 1;
            // Adds one from the rightmost digit leftward while a carry remains. "199" becomes
            // "200", and the loop stops at the first digit that does not roll over.
            bool carry = true;
            while (carry && i >= 0)
            {
                int value = (int)char.GetNumericValue(chars[i]) + 1;
                carry = value > 9;
                chars[i] = toDigit(chars[i], carry ? 0 : value);
                i--;
            }
            string counted = new string(chars);
            // A carry out of the top digit adds a leading 1 in the width of the first digit, so
            // "99" becomes "100" and count grows to 3.
            if (carry)
                counted = toDigit(chars[0], 1) + counted;

            find = start;
            count = counted.Length;
            return text.Substring(0, start) + counted + text.Substring(end + 1);
        }

        private static bool isDigit(char c)
        {
            return (c >= '0' && c <= '9') || (c >= '０' && c <= '９');
        }

        /// <summary>元の文字と同じ幅（半角/全角）の数字にする</summary>
        private static char toDigit(char sample, int value)
        {
            return sample >= '０' && sample <= '９' ? (char)('０' + value) : (char)('0' + value);
        }
    }
}

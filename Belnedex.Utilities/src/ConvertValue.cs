/*
 * Static helpers that turn user or stored text into numbers, dates, colours and arrays without
 * throwing on blank or unparsable input. Each parse first rejects null or whitespace-only strings
 * and otherwise relies on TryParse with the current culture, falling back to the type's default
 * value. Colour helpers build System.Drawing colours from packed integers, ToHSL packs a colour
 * into a single HSL integer, and the rounding helpers apply away-from-zero, ceiling or floor
 * rounding at a given number of decimal places.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

namespace Belnedex.Utilities
{
    public static class ConvertValue
    {
        /// <summary>
        /// 文字列を数値（Byte型）に変換する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static byte ToByte(string s)
        {
            byte val = 0;
            if (s != null && s.Trim().Length > 0)
            {
                // A failed TryParse leaves val at 0, so "abc", "300" (out of byte range) and ""
                // all return 0.
                Byte.TryParse(s, out val);
            }
            return val;
        }

        /// <summary>
        /// 文字列を数値（Short型）に変換する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static short ToShort(string s)
        {
            short val = 0;
            if (s != null && s.Trim().Length > 0)
            {
                Int16.TryParse(s, out val);
            }
            return val;
        }

        /// <summary>
        /// 文字列を数値（Integer型）に変換する。
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static int ToInt(string s)
        {
            int val = 0;
            if (s != null && s.Trim().Length > 0)
            {
                Int32.TryParse(s, out val);
            }
            return val;
        }

        /// <summary>
        /// 文字列を数値（UnsignedInt型）に変換する。
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static uint ToUInt(string s)
        {
            uint val = 0;
            if (s != null && s.Trim().Length > 0)
            {
                uint.TryParse(s, out val);
            }
            return val;
        }

        /// <summary>
        /// 文字列を数値（Decimal型）に変換する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static decimal ToDecimal(string s)
        {
            decimal val = 0;
            if (s != null && s.Trim().Length > 0)
            {
                decimal.TryParse(s, out val);
            }
            return val;
        }

        /// <summary>
        /// 文字列を数値（Single型）に変換する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static Single ToSingle(string s)
        {
            Single val = 0;
            if (s != null && s.Trim().Length > 0)
            {
                Single.TryParse(s, out val);
            }
            return val;
        }

        /// <summary>
        /// 文字列を数値（Double型）に変換する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static double ToDouble(string s)
        {
            double val = 0;
            if (s != null && s.Trim().Length > 0)
            {
                double.TryParse(s, out val);
            }
            return val;
        }

        /// <summary>
        /// 文字列を常／偽値（boolean)に変換する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool ToBool(string s)
        {
            bool val = false;

            if (s != null && s.Trim().Length > 0)
            {
                bool.TryParse(s, out val);
            }
            return val;
        }

        public static DateTime ToDate(string s)
        {
            DateTime dt = new DateTime();

            if (s != null && s.Trim().Length > 0)
            {
                // An unparsable or blank string returns the default DateTime value,
                // DateTime.MinValue.
                DateTime.TryParse(s, out dt);
            }
            return dt;
        }

        public static string ToHexText(Byte[] values)
        {
            // Each byte becomes two uppercase hex digits, so {10, 255} gives "0AFF"; ToBytes
            // reverses this.
            StringBuilder sb = new StringBuilder(values.Length* 2);
            for (int i = 0; i <= values.Length - 1; i++)
            {
                sb.Append(values[i].ToString("X02"));
            }
            return sb.ToString();
        }

        public static byte[] ToBytes(string hexText)
        {
            byte[] bytes = new byte[0];
            // Strings shorter than two characters give an empty array; otherwise each pair of
            // characters is read as one base-16 byte, e.g. "0AFF" gives {0x0A, 0xFF}.
            if (hexText.Length >= 2)
            {
                int cnt = hexText.Length / 2;
                bytes = new byte[cnt];
                int start = 0;
                for (int i = 0; i <= hexText.Length - 1; i += 2)
                {
                    bytes[start] = Convert.ToByte(hexText.Substring(i, 2), 16);
                    start++;
                }
            }
            return bytes;
        }

        public static Color ToColor(string s)
        {
            Color c = Color.Empty;
            if (s != null && s.Trim().Length > 0)
            {
                int val = ToInt(s);
                // A zero or unparsable value yields Color.Empty rather than a colour.
                // FromArgb(int) takes alpha from the top byte, so "16711680" (0x00FF0000) gives
                // red with alpha 0.
                if (val != 0)
                {
                    c = Color.FromArgb(val);
                }
            }
            return c;
        }

        public static Color ToColor(int colorInt)
        {
            Color c = Color.Empty;
            if (colorInt != 0)
            {
                c = Color.FromArgb(colorInt);
            }
            return c;
        }

        /// <summary>
        /// The integer is read as blue-green-red: 255 formats as "0000FF", giving blue 0, green 0
        /// and red 255, i.e. red. White (FFFFFF) is mapped to black, and negative or unparsable
        /// input returns Color.Empty.
        /// </summary>
        public static Color VB6ToColor(string s)
        {
            Color c = Color.Empty;
            if (s != null && s.Trim().Length > 0)
            {
                int val = ToInt(s);
                if (val >= 0)
                {
                    string newValue = val.ToString("X06");
                    if (newValue == "FFFFFF")
                    {
                        newValue = "000000";
                    }
                    int blue = Convert.ToInt32(newValue.Substring(0, 2), 16);
                    int green = Convert.ToInt32(newValue.Substring(2, 2), 16);
                    int red = Convert.ToInt32(newValue.Substring(4, 2), 16);
                    c = Color.FromArgb(red, green, blue);
                }
            }
            return c;
        }

        /// <summary>
        /// 文字列を数値に変換して新しい書式に変換する
        /// </summary>
        /// <param name="s"></param>
        /// <param name="formatStr"></param>
        /// <returns></returns>
        public static string Format(string s, string formatStr)
        {
            string val = "";
            if (s != null && s.Trim().Length > 0)
            {
                // Unparsable text is formatted as 0, but blank or null text returns an empty
                // string, e.g. ("12.5", "0.00") gives "12.50" under a culture that uses a dot.
                val = ToDecimal(s).ToString(formatStr);
            }
            return val;
        }

        /// <summary>
        /// 配列（文字、数値）をセパレータを区切りに一つの文字列にする
        /// </summary>
        /// <param name="values"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string ToString(Array values, string separator)
        {
            string str = "";
            // Every element is prefixed with the separator and the first separator is cut off
            // afterwards: {1,2,3} with "," builds ",1,2,3" and returns "1,2,3"; an empty array
            // returns "".
            for (int i = 0; i <= values.Length - 1; i++)
            {
                str = str + separator + values.GetValue(i).ToString();
            }
            if (str.Length > 0)
            {
                str = str.Substring(separator.Length);
            }
            return str;
        }

        /// <summary>
        /// セパレータを区切り文字に数値の配列にする
        /// </summary>
        /// <param name="text"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static int[] ToIntArray(string text, string separator)
        {
            int[] val = new int[0];
            // Empty pieces are dropped, so "1,,2" gives {1, 2}, while a piece that does not parse
            // becomes 0 through ToInt.
            string[] arr = text.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            if (arr.Length > 0)
            {
                val = new int[arr.Length];
                int count = 0;
                foreach (var s in arr)
                {
                    val[count] = ToInt(s);
                    count++;
                }
            }
            return val;
        }

        /// <summary>
        /// 色情報をHSLの数値に変換する
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static int ToHSL(Color color)
        {
            int r = color.R;
            int g = color.G;
            int b = color.B;
            // ﾃﾞｨｽﾌﾟﾚｲ装置の色を混ぜるための補正数値 色相H彩度S輝度Lをそれぞれ求める
            int h = 0;
            int s = 0;
            int l = 0;
            int diff = 0;
            int max = 0;
            int min = 0;
            // 色相のRGB内最大値
            max = Math.Max(r, g);
            max = Math.Max(max, b);
            // 色相のRGB内最小値
            min = Math.Min(r, g);
            min = Math.Min(min, b);
            // 明度
            l = (max + min) / 2;
            diff = max - min;
            if (diff != 0)
            {
                // 彩度
                if (max + min <= 255)
                {
                    s = (diff * 255 / (max + min));
                }
                else
                {
                    s = (diff * 255 / (510 - (max + min)));
                }
                // 色相
                if (r == max)
                {
                    h = (g - b);
                }
                else if (g == max)
                {
                    h = (2 * diff + (b - r));
                }
                else if (b == max)
                {
                    h = (4 * diff + (r - g));
                }
                // The hue is kept scaled by diff so that integer arithmetic keeps precision until
                // the final division. For green (0,255,0), 2*255 = 510, times 60 is 30600, and
                // 30600*256/(360*255) truncates to 85.
                h = (h * 60);
                if (h < 0)
                {
                    // A negative hue wraps by a full circle in the same scale: (255,0,128) gives
                    // -7680 + 91800 = 84120, which ends as 234.
                    h = (h + 360 * diff);
                }
                // Excel用補正（HSLは0に対してExcelは144）
                h = (h * 256 / (360 * diff));
            }

            // Bit演算でHSLをByte変換
            h = h & 0xFF;
            s = s & 0xFF;
            l = l & 0xFF;
            // VB6.0用色付き番号を作成する
            int hsl = (l * 65536) + (s * 256) + h;
            return hsl;
        }

        public static decimal Round(decimal d, int digits)
        {
            // Midpoints round away from zero instead of to even, so 2.345m at 2 digits gives 2.35
            // and 2.5 at 0 digits gives 3.
            return Math.Round(d, digits, MidpointRounding.AwayFromZero);

        }

        public static double Round(double d, int digits)
        {
            return Math.Round(d, digits, MidpointRounding.AwayFromZero);
        }

        public static decimal RoundUp(decimal d, int digits)
        {
            // Rounds toward positive infinity at the given decimal place: 1.231 at 2 digits
            // becomes 123.1, then 124, then 1.24, while -1.231 gives -1.23.
            decimal dcm = Convert.ToDecimal(Math.Pow(10, digits));
            return Math.Ceiling(d * dcm) / dcm;
        }

        public static double RoundUp(double d, int digits)
        {
            double dbl = Math.Pow(10, digits);
            return Math.Ceiling(d * dbl) / dbl;
        }

        public static decimal RoundDown(decimal d, int digits)
        {
            // Rounds toward negative infinity, not toward zero: 1.239 at 2 digits gives 1.23, but
            // -1.231 gives -1.24.
            decimal dcm = Convert.ToDecimal(Math.Pow(10, digits));
            return Math.Floor(d * dcm) / dcm;
        }

        public static double RoundDown(double d, int digits)
        {
            double dbl = Math.Pow(10, digits);
            return Math.Floor(d * dbl) / dbl;
        }

    }
}

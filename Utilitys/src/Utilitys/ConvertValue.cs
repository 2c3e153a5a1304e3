/*
 * Converts text to numbers, booleans, dates and colors, returning zero-like results instead of
 * throwing on empty or unparseable input. Also converts between byte arrays and hex text, joins
 * and splits delimited lists, and packs a color's hue, saturation and lightness into one integer.
 * The methods share no state, and several reuse ToInt and ToDecimal.
 */
using System;
using System.Drawing;

namespace Utilitys					// その他の色々
{
    public static class ConvertValue
    {
        // Convert Value 

        // 文字列を Byte 型に変換
        public static byte ToByte(string s)
        {
            byte rt = 0;

            // Null, empty or whitespace text returns 0 without parsing. Text that does not parse
            // or is out of range, such as "300" for a byte, also gives 0 because TryParse writes 0
            // on failure.
            if ((s != null) && (s.Trim().Length > 0))
            {
                byte.TryParse(s, out rt);
            }

            return rt;
        }

        // 文字列を Short 型に変換
        public static short ToShort(string s)
        {
            short rt = 0;

            if ((s != null) && (s.Trim().Length > 0))
            {
                short.TryParse(s, out rt);
            }

            return rt;
        }

        // 32bit

        // 文字列を Int 型に変換
        public static int ToInt(string s)
        {
            int rt = 0;

            if ((s != null) && (s.Trim().Length > 0))
            {
                int.TryParse(s, out rt);
            }
            return rt;
        }

        // 文字列を UInt 型に変換
        public static uint ToUInt(string s)
        {
            uint rt = 0;

            if ((s != null) && (s.Trim().Length > 0))
            {
                uint.TryParse(s, out rt);
            }

            return rt;
        }

        // 64bit + 

        // 文字列を Decimal 型に変換
        public static decimal ToDecimal(string s)
        {
            decimal rt = 0.0M;

            if ((s != null) && (s.Trim().Length > 0))
            {
                // Parsing uses the current culture, so which decimal separator is accepted depends
                // on machine settings.
                decimal.TryParse(s, out rt);
            }

            return rt;
        }

        // 文字列を Single 型に変換
        public static float ToSingle(string s)
        {
            float rt = 0f;

            if ((s != null) && (s.Trim().Length > 0))
            {
                float.TryParse(s, out rt);
            }

            return rt;
        }

        // 文字列を Double 型に変換
        public static double ToDouble(string s)
        {
            double rt = 0.0;

            if ((s != null) && (s.Trim().Length > 0))
            {
                double.TryParse(s, out rt);
            }

            return rt;
        }

        // 文字列を Boolean 型に変換
        public static bool ToBool(string s)
        {
            bool rt = false;

            if ((s != null) && (s.Trim().Length > 0))
            {
                bool.TryParse(s, out rt);
            }

            return rt;
        }

        // 文字列を DateTime 型に変換
        public static DateTime ToDate(string s)
        {
            // Empty or unparseable text returns default(DateTime).
            DateTime rt = new DateTime();

            if ((s != null) && (s.Trim().Length > 0))
            {
                DateTime.TryParse(s, out rt);
            }

            return rt;
        }


        // binary to hex

        // binary -> hex text
        public static string ToHexText(byte[] values)
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder(values.Length * 2);
            for (int i = 0; i <= values.Length - 1; i++)
            {
                // Each byte becomes two upper-case hex digits, so {0x0A, 0xFF} gives "0AFF".
                buf.Append(values[i].ToString("X02"));
            }

            return buf.ToString();
        }

        // hex text -> binary
        public static byte[] ToBytes(string hexText)
        {
            byte[] retValue = new byte[0];

            // Text shorter than two characters gives an empty array.
            if (hexText.Length >= 2)
            {
                retValue = new byte[hexText.Length / 2];

                int idx = 0;
                // Takes two characters per step and expects an even length: for "ABC" the array
                // holds one byte, and the step at index 2 calls Substring(2, 2), which throws
                // ArgumentOutOfRangeException. Non-hex characters make Convert.ToByte throw.
                for (int i = 0; i <= hexText.Length - 1; i += 2)
                {
                    retValue[idx] = System.Convert.ToByte(hexText.Substring(i, 2), 16);
                    idx += 1;
                }
            }

            return retValue;
        }


        // color 型に変換 for .NET color->int
        public static Color ToColor(string s)
        {
            Color color = Color.Empty;
            if ((s != null) && (s.Trim().Length > 0))
            {
                int i = ToInt(s);
                // Color.Empty converts to 0, so 0 gives Empty rather than transparent black;
                // "-16777216" (0xFF000000) gives opaque black.
                if (i != Color.Empty.ToArgb())
                {
                    color = Color.FromArgb(i);
                }
            }
            return color;
        }

        // color 型に変換 for .NET int -> color
        public static Color ToColor(int colorInt)
        {
            Color color = Color.Empty;
            if (colorInt != Color.Empty.ToArgb())
            {
                color = Color.FromArgb(colorInt);
            }
            return color;
        }

        // color 型に変換 for VB6 color->int
        public static Color VB6ToColor(string s)
        {
            Color color = Color.Empty;

            if ((s != null) && (s.Trim().Length > 0))
            {
                string retVal;
                int i = ToInt(s);

                // VB6 colors are laid out as 0x00BBGGRR, so after "X06" the first two digits are
                // blue and the last two red, whatever the local names say; FromArgb(b, g, r) thus
                // takes the low byte as red. 255 gives "0000FF" and pure red, 16777215 is replaced
                // by 000000 and comes out black, and negative numbers give Empty.
                if (i >= 0)
                {
                    retVal = i.ToString("X06");
                    if (retVal == "FFFFFF")
                    {
                        retVal = "000000";
                    }
                    int r = System.Convert.ToInt32(retVal.Substring(0, 2), 16);
                    int g = System.Convert.ToInt32(retVal.Substring(2, 2), 16);
                    int b = System.Convert.ToInt32(retVal.Substring(4, 2), 16);
                    color = Color.FromArgb(b, g, r);
                }
            }

            return color;
        }


        // numeric string -> string with format(keta, fraction...) "n5" "c0" etc...
        public static string Format(string s, string formatStr)
        {
            string returnStr = "";

            if ((s != null) && (s.Trim().Length > 0))
            {
                // Non-numeric text formats as 0; with an en-US culture, "n0" on "1234" gives
                // "1,234".
                returnStr = ToDecimal(s).ToString(formatStr);
            }

            return returnStr;
        }


        // numeric array -> string(with delimiter)
        public static string ToString(System.Array values, string separator)
        {
            string retStr = "";
            for (int i = 0; i <= values.Length - 1; i++)
            {
                // Each element is prefixed with the separator, and the leading one is cut off at
                // the end: {1, 2, 3} with "," builds ",1,2,3" and returns "1,2,3"; an empty array
                // gives "".
                retStr = retStr + separator + values.GetValue(i).ToString();
            }
            if (retStr.Length > 0) retStr = retStr.Substring(separator.Length);

            return retStr;
        }

        // string -> int array(with delimiter)
        public static int[] ToIntArray(string text, string separator)
        {
            int[] retValue = new int[0];

            // Empty tokens are dropped, so "1,,2" gives {1, 2}; tokens that do not parse become 0.
            string[] temp = text.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            if (temp.Length > 0)
            {
                retValue = new int[temp.Length];

                int idx = 0;
                foreach (string val in temp)
                {
                    retValue[idx] = ToInt(val);
                    idx += 1;
                }
            }

            return retValue;
        }
        /// <summary>
        /// Returns L * 65536 + S * 256 + H, each part on a 0 to 255 scale and computed in integers.
        /// Pure red (255, 0, 0) gives L 127, S 255 and H 0, so 8388352.
        /// </summary>
        public static int ToHSL(Color color)
        {
            int r = color.R;
            int g = color.G;
            int b = color.B;

            int H = 0;                          // 色相
            int S = 0;                          // 彩度
            int L = 0;                          // 明度
            int max = 0;                        // RGB の最大値
            int min = 0;                        // RGB の最小値
            int dif = 0;                        // max と min の差

            // max と min を得る
            max = Math.Max(r, g);
            max = Math.Max(max, b);

            min = Math.Min(r, g);
            min = Math.Min(min, b);

            // L を求める
            L = (max + min) / 2;

            // dif is 0 for greys, which leaves H and S at 0.
            dif = max - min;

            // ここから色相 H と彩度 S の作業
            if (dif != 0)
            {
                // S を求める
                // 色相 H を求める
                if (max + min <= 255)
                {
                    // Divides by max + min up to mid lightness and by 510 minus that sum above it,
                    // giving 0 to 255.
                    S = dif * 255 / (max + min);
                }
                else
                {
                    S = dif * 255 / (510 - (max + min));
                }

                if (r == max)
                {
                    // H is kept multiplied by dif until the end, so integer division does not
                    // drop its fraction.
                    H = (g - b);
                }
                else if (g == max)
                {
                    H = 2 * dif + (b - r);
                }
                else if (b == max)
                {
                    H = 4 * dif + (r - g);
                }

                // Negative hues are wrapped by a full turn, then H * 256 / (360 * dif) maps the
                // hue to 0 to 255. Green (0, 255, 0) gives 510 * 60 = 30600, and 30600 * 256 /
                // 91800 = 85.
                H *= 60;
                if (H < 0)
                {
                    H += 360 * dif;
                }
                // Hを0～360から0～255に変換する
                H = H * 256 / (360 * dif);
            }

            // Each part is masked to one byte.
            H &= 0xff;
            S &= 0xff;
            L &= 0xff;

            int hsl = L*256*256 + S*256 +H;

            return (hsl);
        }
    }
}

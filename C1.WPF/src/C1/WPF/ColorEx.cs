using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows;

namespace C1.WPF
{
    /// <summary>
    /// Color functions for C1.
    /// </summary>
    /// <remarks>
    /// Technically, this class isn't a C1.WPF-specific content "control", 
    /// it's
    /// used here for better encapsulation.
    /// </remarks>
    public static class ColorEx
    {
        internal static Brush Transparent = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// null stands for the default colour, so FirstNonDefaultBrush returns null when every
        /// function yields null.
        /// </summary>
        internal static Brush DefaultBrush = null;
        /// <summary>
        /// The default color;
        /// </summary>
        public static bool IsDefaultColor(Brush color)
        {
            return color == null;
        }

        internal static Brush FirstNonDefaultBrush(params Func<Brush>[] colors)
        {
            // Functions run in order, and later ones are not called once one yields a non-null
            // brush.
            foreach (var f in colors)
            {
                var b = f();
                if (!IsDefaultColor(b))
                    return b;
            }
            return DefaultBrush;
        }

        /// <summary>
        /// Get color object from a,r,g,b
        /// </summary>
        public static Brush FromARGB(byte a, byte r, byte g, byte b)
        {
            return new SolidColorBrush(Color.FromArgb(a, r, g, b));
        }

        /// <summary>
        /// Get a,r,g,b from a color
        /// </summary>
        public static void GetARGB(Brush color, out byte a, out byte r, out byte g, out byte b)
        {
            // color must be a non-null SolidColorBrush; any other brush leaves the cast null and
            // the Color read throws.
            var c = ((color as SolidColorBrush).Color);
            a = c.A;
            r = c.R;
            g = c.G;
            b = c.B;
        }

        /// <summary>
        /// Gets a new color with same value as this one but with the alpha specified
        /// </summary>
        public static Brush WithAlpha(this Brush color, byte a)
        {
            byte _a, _r, _g, _b;
            GetARGB(color, out _a, out _r, out _g, out _b);
            return FromARGB(a, _r, _g, _b);
        }
        /// <summary>
        /// Blends this color with the given background.
        /// Amount specifies the amount that "color" contributes to the final color.
        /// </summary>
        public static Brush Blend(this Brush color, Brush backgroundColor, double amount)
        {
            byte ca, cr, cg, cb;
            GetARGB(color, out ca, out cr, out cg, out cb);

            byte bca, bcr, bcg, bcb;
            GetARGB(backgroundColor, out bca, out bcr, out bcg, out bcb);

            // Linear mix per channel, with alphas read but not used; the byte cast drops the
            // fraction. Example: amount 0.25 with 200 over 40 gives 80.
            byte ir = (byte)((cr * amount) + bcr * (1 - amount));
            byte ig = (byte)((cg * amount) + bcg * (1 - amount));
            byte ib = (byte)((cb * amount) + bcb * (1 - amount));

            // background color should be opaque:
            return FromARGB(255, ir, ig, ib);
        }

        internal static bool AreSameBrush(Brush a, Brush b)
        {
            // Two nulls, or the same instance, are equal. Distinct brushes match only when both
            // are SolidColorBrushes with the same Color.
            if (a == b)
            {
                return true;
            }

            var aCol = a as SolidColorBrush;
            var bCol = b as SolidColorBrush;

            return aCol != null && bCol != null && aCol.Color == bCol.Color;
        }

        /// <summary>
        /// Gets the H, S, V values from a RGB color.
        /// </summary>
        public static void RGBtoHSV(float r, float g, float b, out float h, out float s, out float v)
        {
            float min = Math.Min(r, Math.Min(g, b));
            float max = Math.Max(r, Math.Max(g, b));
            float delta;

            v = max;

            delta = max - min;

            // Black has no defined hue, so h is -1 and s is 0. HSVtoRGB ignores hue when s is 0.
            if (max != 0)
                s = delta / max;
            else
            {
                s = 0;
                h = -1;
                return;
            }

            // The sector depends on the largest channel: red near 0, green at 2 (120 degrees),
            // blue at 4 (240 degrees). Example: (1, 0.5, 0) gives 0.5, i.e. 30 degrees.
            if (r == max)
                h = (g - b) / delta;
            else if (g == max)
                h = 2 + (b - r) / delta;
            else
                h = 4 + (r - g) / delta;

            h *= 60;
            if (h < 0)
                h += 360;
        }

        /// <summary>
        /// Gets the R, G, B values from a HSV color.
        /// </summary>
        public static void HSVtoRGB(out float r, out float g, out float b, float h, float s, float v)
        {
            // Zero saturation is grey: hue is ignored, so h = -1 from RGBtoHSV round-trips.
            if (s == 0)
            {
                r = g = b = v;
                return;
            }

            // h is expected in degrees from 0 to 360. Sector 5, and any other value outside 0..4,
            // falls to the default case. Example: h=30, s=1, v=1 gives i=0, f=0.5, t=0.5, so (1,
            // 0.5, 0).
            h /= 60;
            int i = (int)Math.Floor(h);
            float f = h - i;
            float p = v * (1 - s);
            float q = v * (1 - s * f);
            float t = v * (1 - s * (1 - f));

            switch (i)
            {
                case 0:
                    r = v;
                    g = t;
                    b = p;
                    break;
                case 1:
                    r = q;
                    g = v;
                    b = p;
                    break;
                case 2:
                    r = p;
                    g = v;
                    b = t;
                    break;
                case 3:
                    r = p;
                    g = q;
                    b = v;
                    break;
                case 4:
                    r = t;
                    g = p;
                    b = v;
                    break;
                default:
                    r = v;
                    g = p;
                    b = q;
                    break;
            }
        }

        public static int GetIntColor(object color)
        {
            // Any value that is not a boxed int, including null and other numeric types, gives 0.
            var intColor = 0;
            if (color is int)
                intColor = (int)color;

            return intColor;

        }
    }
}

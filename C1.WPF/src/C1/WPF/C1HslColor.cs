using System;
using System.Linq;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Represents a color in the HSL (hue, saturation, luminance) color space, and
    /// provides convenient methods for converting between HSL and RGB (red, green, blue).
    /// </summary>
    public struct C1HslColor
    {
        #region Fields

        /// <summary>
        /// hue
        /// </summary>
        private float _h;

        /// <summary>
        /// saturation
        /// </summary>
        private float _s;

        /// <summary>
        /// luminance
        /// </summary>
        private float _l;

        /// <summary>
        /// alpha
        /// </summary>
        private byte _a;
        /// <summary>
        /// Hue, saturation and luminance are all kept in the 0 to 1 range, with hue as a fraction
        /// of a full turn.
        /// </summary>
        private const float half = 0.5f;
        private const float oneThird = 1f / 3f;
        private const float twoThirds = 2f / 3f;
        private const float oneSixth = 1f / 6f;
        private const float one255th = 1f / 255f;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="C1HslColor"/> struct.
        /// </summary>
        /// <param name="h">value of hue.</param>
        /// <param name="s">value of saturation, 0 = shade of gray, 1 = only hue.</param>
        /// <param name="l">value of luminance, 0 = black, 1 = white.</param>
        public C1HslColor(float h, float s, float l)
        {
            _h = h;
            _s = s;
            _l = l;
            _a = 255;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1HslColor"/> struct.
        /// </summary>
        /// <param name="a">The alpha value, 0 = transparent, 255 = opaque color.</param>
        /// <param name="h">The value of hue.</param>
        /// <param name="s">The value of saturation, 0 = shade of gray, 1 = only hue.</param>
        /// <param name="l">The value of luminance, 0 = black, 1 = white.</param>
        public C1HslColor(byte a, float h, float s, float l)
        {
            _h = h;
            _s = s;
            _l = l;
            _a = a;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1HslColor"/> struct.
        /// </summary>
        /// <param name="rgbColor">Color of RGB.</param>
        public C1HslColor(Color rgbColor)
        {
            byte red = rgbColor.R;
            byte green = rgbColor.G;
            byte blue = rgbColor.B;

            float r = red * one255th;
            float g = green * one255th;
            float b = blue * one255th;
            _a = rgbColor.A;

            // Picks the smallest and largest of the three bytes using nested conditionals.
            byte min = red < green ? red < blue ? red : blue : green < blue ? green : blue;
            byte max = red > green ? red > blue ? red : blue : green > blue ? green : blue;
            float minColor = min * one255th;
            float maxColor = max * one255th;

            // Grey colours have no hue; NaN marks this, and ToColor treats NaN as hue 0.
            _h = float.NaN;

            if (max != min)
            {
                if (max == red)
                {
                    // Works in sixths of the colour wheel: red is the sector around 0, green
                    // around 2 and blue around 4. The result is scaled to 0 to 1 below.
                    _h = (g - b) / (maxColor - minColor);
                }
                else if (max == green)
                {
                    _h = 2f + (b - r) / (maxColor - minColor);
                }
                else if (max == blue)
                {
                    _h = 4f + (r - g) / (maxColor - minColor);
                }
            }

            // NaN compares false here, so a grey colour keeps its NaN hue.
            if (_h < 0)
            {
                // Values just below red, such as magenta, give a negative sector that is wrapped
                // into the range 0 to 6.
                _h += 6;
            }

            _h *= oneSixth;
            // For example, a pure red of 255, 0, 0 gives luminance 0.5, saturation 1 and hue 0.
            _l = (minColor + maxColor) * half;

            if (max == min)
            {
                _s = 0;
            }
            else if (_l <= half)
            {
                _s = (maxColor - minColor) / (maxColor + minColor);
            }
            else
            {
                _s = (maxColor - minColor) / (2f - maxColor - minColor);
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the hue of color, from 0 to 1.
        /// </summary>
        /// <value>The hue of HSL color.</value>
        public float Hue
        {
            get
            {
                return _h;
            }

            set
            {
                // NaN is kept so a grey colour can remain without hue; other values are clamped,
                // not wrapped, so 1.2 becomes 1.
                _h = float.IsNaN(value) ? value : Math.Max(0, Math.Min(1, value));
            }
        }

        /// <summary>
        /// Gets or sets the saturation of color, from 0 to 1.
        /// </summary>
        /// <value>The saturation of HSL color.</value>
        public float Saturation
        {
            get
            {
                return _s;
            }

            set
            {
                _s = Math.Max(0, Math.Min(1, value));
            }
        }

        /// <summary>
        /// Gets or sets the luminance of color, from 0 to 1.
        /// </summary>
        /// <value>The luminance of HSL color.</value>
        public float Luminance
        {
            get
            {
                return _l;
            }

            set
            {
                _l = Math.Max(0, Math.Min(1, value));
            }
        }

        /// <summary>
        /// Gets or sets the alpha value of color, from 0 to 255.
        /// </summary>
        /// <value>The alpha value of HSL color.</value>
        public byte Alpha
        {
            get
            {
                return _a;
            }

            set
            {
                // Unlike the other channels, any byte is accepted because its range already
                // matches.
                _a = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Lighter color form the gived color by luminance percent.
        /// </summary>
        /// <param name="percent">The percent to gived color.</param>
        /// <returns>The lighter HSL color.</returns>
        internal C1HslColor Lighter(int percent)
        {
            float fLuminance = _l;

            if (percent < 0)
            {
                // A negative percent moves the luminance toward 0 in proportion, and a positive
                // one moves it toward 1 by a share of the remaining distance. For example, 0.4 at
                // +50 gives 0.7.
                fLuminance += fLuminance * percent * .01f;
            }
            else
            {
                fLuminance += (1 - fLuminance) * percent * .01f;
            }

            // This overload resets alpha to 255, and the result can leave the 0 to 1 range when
            // percent is beyond ±100, because the constructor does not clamp.
            return new C1HslColor(_h, _s, fLuminance);
        }

        /// <summary>
        /// Darker color form the given color by luminance percent.
        /// </summary>
        /// <param name="percent">The percent to gived color.</param>
        /// <returns>The darker HSL color.</returns>
        internal C1HslColor Darker(int percent)
        {
            float fLuminance = _l;

            if (percent < 0)
            {
                fLuminance -= (1f - fLuminance) * percent * .01f;
            }
            else
            {
                fLuminance -= fLuminance * percent * .01f;
            }

            // Alpha is reset to 255 in the result.
            return new C1HslColor(_h, _s, fLuminance);
        }

        /// <summary>
        /// Modifies the luminance of HSL color by percentage.
        /// The HSL color that is returned will be the same except with the revised value based on the percent change.
        /// </summary>
        /// <param name="percent">The percent to hsl color.</param>
        /// <returns>The modified luminance HSL color.</returns>
        internal C1HslColor ModifyLuminance(float percent)
        {
            // The proportional scheme stays within 0 to 1 only for percent in the range -1 to 1,
            // which is why other values are rejected.
            if (percent < -1f || percent > 1f)
            {
                throw new ArgumentException("The percent parameter must be between -1 and 1");
            }

            float fLuminance = _l;

            if (percent > 0)
            {
                fLuminance += (1f - fLuminance) * percent;
            }
            else
            {
                fLuminance += fLuminance * percent;
            }

            // Unlike Lighter and Darker, this keeps the original alpha.
            return new C1HslColor(_a, _h, _s, fLuminance);
        }

        /// <summary>
        /// Modifies the saturation of HSL color by percentage.
        /// The HSL color that is returned will be the same except with the revised value based on the percent change.
        /// </summary>
        /// <param name="percent">The percent to hsl color.</param>
        /// <returns>The modified saturation HSL color.</returns>
        internal C1HslColor ModifySaturation(float percent)
        {
            if (percent < -1f || percent > 1f)
            {
                throw new ArgumentException("The percent parameter must be between -1 and 1");
            }

            float f = _s;

            if (percent > 0)
            {
                f += (1f - f) * percent;
            }
            else
            {
                f += f * percent;
            }

            return new C1HslColor(_a, _h, f, _l);
        }

        /// <summary>
        /// Modifies the hue of HSL color by percentage.
        /// The HSL color that is returned will be the same except with the revised value based on the percent change.
        /// </summary>
        /// <param name="percent">The percent to hsl color.</param>
        /// <returns>The modified hue HSL color.</returns>
        internal C1HslColor ModifyHue(float percent)
        {
            if (percent < -1f || percent > 1f)
            {
                throw new ArgumentException("The percent parameter must be between -1 and 1");
            }

            float fHue = _h;

            if (percent > 0)
            {
                // A grey colour's NaN hue stays NaN through this arithmetic.
                fHue += (1f - fHue) * percent;
            }
            else
            {
                fHue += fHue * percent;
            }

            return new C1HslColor(_a, fHue, _s, _l);
        }

        /// <summary>
        /// Return RGB color from HSL color. Alpha channel remains same.
        /// </summary>
        /// <returns>Rgb color.</returns>
        internal Color ToColor()
        {
            return ToColor(Alpha);
        }

        /// <summary>
        /// Return RGB color from HSL color using an alpha.
        /// </summary>
        /// <param name="alpha">Transparency.</param>
        /// <returns>Rgb color.</returns>
        internal Color ToColor(byte alpha)
        {
            // These are the two bounds of the standard HSL to RGB conversion: q is the channel
            // maximum and p is the minimum, which is 2L minus q.
            float q = _l < half ? _l * (_s + 1) : _l + _s - _l * _s;
            float p = _l + _l - q;
            // A grey colour has saturation 0, so q equals p and the hue chosen here has no effect.
            float h = float.IsNaN(_h) ? 0 : _h;

            // Each channel samples the hue wheel at an offset of one third of a turn, wrapped into
            // the range 0 to 1.
            float fRed = h + oneThird;

            if (fRed > 1)
            {
                fRed--;
            }

            float fGreen = h;

            float fBlue = h - oneThird;

            if (fBlue < 0)
            {
                fBlue++;
            }

            // red
            if (fRed < oneSixth)
            {
                fRed = (q - p) * fRed * 6 + p;
            }
            else if (fRed < half)
            {
                fRed = q;
            }
            else if (fRed < twoThirds)
            {
                fRed = (q - p) * (twoThirds - fRed) * 6 + p;
            }
            else
            {
                fRed = p;
            }

            // green
            if (fGreen < oneSixth)
            {
                fGreen = (q - p) * fGreen * 6 + p;
            }
            else if (fGreen < half)
            {
                fGreen = q;
            }
            else if (fGreen < twoThirds)
            {
                fGreen = (q - p) * (twoThirds - fGreen) * 6 + p;
            }
            else
            {
                fGreen = p;
            }

            // blue
            if (fBlue < oneSixth)
            {
                fBlue = (q - p) * fBlue * 6 + p;
            }
            else if (fBlue < half)
            {
                fBlue = q;
            }
            else if (fBlue < twoThirds)
            {
                fBlue = (q - p) * (twoThirds - fBlue) * 6 + p;
            }
            else
            {
                fBlue = p;
            }

            // check and set values
            var red = Convert.ToByte(fRed * 255);
            var green = Convert.ToByte(fGreen * 255);
            var blue = Convert.ToByte(fBlue * 255);
            return Color.FromArgb(alpha, red, green, blue);
        }

        /// <summary>
        /// Converts colors in HSL color space to RGB color space.
        /// </summary>
        /// <param name="h">value of hue.</param>
        /// <param name="s">value of saturation, 0 = shade of gray, 1 = only hue.</param>
        /// <param name="l">value of luminance, 0 = black, 1 = white.</param>
        /// <returns>RGB color.</returns>
        internal static Color ToColor(float h, float s, float l)
        {
            var hsl = new C1HslColor(h, s, l);
            return hsl.ToColor(255);
        }

        #endregion Methods
    }
}

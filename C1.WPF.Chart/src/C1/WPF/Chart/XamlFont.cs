/*
 * Holds a WPF font description as plain settable properties and converts its style, stretch and
 * weight into DirectWrite values through three internal read-only properties. Each conversion
 * starts from the DirectWrite normal value and compares the WPF value against the named WPF
 * constants in turn, so any value that matches none of them comes out as normal. Nothing is
 * cached: every read recomputes the result from the current public properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using D3D11 = C1.Util.DX.Direct3D11;
using DWrite = C1.Util.DX.DirectWrite;

namespace C1.WPF.Chart
{
    /// <summary>
    /// Hides the type from editor member listings while keeping it public.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class XamlFont
    {

        public FontFamily FontFamily
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as given; no unit conversion or range check happens here.
        /// </summary>
        public double FontSize
        {
            get;
            set;
        }

        public FontStyle FontStyle
        {
            get;
            set;
        }

        /// <summary>
        /// Matching is by equality with the eight named FontStretches values listed below;
        /// FontStretches.Normal, and any stretch equal to none of those, keeps the Normal start
        /// value.
        /// </summary>
        internal DWrite.FontStretch DXFontStretch
        {
            get
            {
                var st = DWrite.FontStretch.Normal;
                if (FontStretch == FontStretches.Condensed)
                {
                    st = DWrite.FontStretch.Condensed;
                }
                else if (FontStretch == FontStretches.Expanded)
                {
                    st = DWrite.FontStretch.Expanded;
                }
                else if (FontStretch == FontStretches.ExtraCondensed)
                {
                    st = DWrite.FontStretch.ExtraCondensed;
                }
                else if (FontStretch == FontStretches.ExtraExpanded)
                {
                    st = DWrite.FontStretch.ExtraExpanded;
                }
                else if (FontStretch == FontStretches.SemiCondensed)
                {
                    st = DWrite.FontStretch.SemiCondensed;
                }
                else if (FontStretch == FontStretches.SemiExpanded)
                {
                    st = DWrite.FontStretch.SemiExpanded;
                }
                else if (FontStretch == FontStretches.UltraCondensed)
                {
                    st = DWrite.FontStretch.UltraCondensed;
                }
                else if (FontStretch == FontStretches.UltraExpanded)
                {
                    st = DWrite.FontStretch.UltraExpanded;
                }
                return st;
            }
        }
        /// <summary>
        /// Only Italic and Oblique are told apart; FontStyles.Normal and any other value give the
        /// DirectWrite normal style.
        /// </summary>
        internal DWrite.FontStyle DXFontStyle
        {
            get
            {
                var st = DWrite.FontStyle.FDWRITE_FONT_STYLE_NORMAL;
                if (FontStyle == FontStyles.Italic)
                {
                    st = DWrite.FontStyle.FDWRITE_FONT_STYLE_ITALIC;
                }
                else if (FontStyle == FontStyles.Oblique)
                {
                    st = DWrite.FontStyle.FDWRITE_FONT_STYLE_OBLIQUE;
                }

                return st;
            }
        }

        /// <summary>
        /// WPF gives several weight names the same value (DemiBold and SemiBold, UltraBold and
        /// ExtraBold, UltraLight and ExtraLight, Heavy and Black, UltraBlack and ExtraBlack), and
        /// each such pair maps to one DirectWrite weight here. Normal, Regular and weights built
        /// from other OpenType numbers fall through to DirectWrite Normal. For example,
        /// FontWeight.FromOpenTypeWeight(450) equals none of the named weights, so the result is
        /// Normal.
        /// </summary>
        internal DWrite.FontWeight DXFontWeight
        {
            get
            {
                var fw = DWrite.FontWeight.Normal;
                // The first equal branch wins, but aliased names map to the same DirectWrite
                // value, so the branch order does not change any result.
                if (FontWeight == FontWeights.Black)
                {
                    fw = DWrite.FontWeight.Black;
                }
                else if (FontWeight == FontWeights.Bold)
                {
                    fw = DWrite.FontWeight.Bold;
                }
                else if (FontWeight == FontWeights.DemiBold)
                {
                    fw = DWrite.FontWeight.SemiBold;
                }
                else if (FontWeight == FontWeights.ExtraBlack)
                {
                    fw = DWrite.FontWeight.ExtraBlack;
                }
                else if (FontWeight == FontWeights.ExtraBold)
                {
                    fw = DWrite.FontWeight.ExtraBold;
                }
                else if (FontWeight == FontWeights.ExtraLight)
                {
                    fw = DWrite.FontWeight.ExtraLight;
                }
                else if (FontWeight == FontWeights.Heavy)
                {
                    fw = DWrite.FontWeight.Black;
                }
                else if (FontWeight == FontWeights.Light)
                {
                    fw = DWrite.FontWeight.Light;
                }
                else if (FontWeight == FontWeights.Medium)
                {
                    fw = DWrite.FontWeight.Medium;
                }
                else if (FontWeight == FontWeights.SemiBold)
                {
                    fw = DWrite.FontWeight.SemiBold;
                }
                else if (FontWeight == FontWeights.Thin)
                {
                    fw = DWrite.FontWeight.Thin;
                }
                else if (FontWeight == FontWeights.UltraBlack)
                {
                    fw = DWrite.FontWeight.ExtraBlack;
                }
                else if (FontWeight == FontWeights.UltraBold)
                {
                    fw = DWrite.FontWeight.ExtraBold;
                }
                else if (FontWeight == FontWeights.UltraLight)
                {
                    fw = DWrite.FontWeight.ExtraLight;
                }

                return fw;
            }
        }


        /// <summary>
        /// Gets or sets the System.Windows.FontStretch of the text element.
        /// </summary>
        /// <returns>
        /// A <see cref="FontStretch"/> value that specifies the degree to which a font is condensed or expanded on the screen.
        /// The default is <see cref="FontStretches.Normal"/>.
        /// </returns>
        public FontStretch FontStretch { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="FontWeight"/> of the font.
        /// </summary>
        public FontWeight FontWeight { get; set; }

        
    }
}

/*
 * Builds a Thickness that keeps only the named sides of the input, scaled by an optional ratio
 * that negate flips, using the same dash-separated, case-insensitive parameter as
 * C1ProjectThicknessConverter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace C1.WPF
{
    /// <summary>
    /// Converts a Thickness to a Thickness that keeps only the specified sides, optionally scaled by a ratio
    /// </summary>
    public class C1SideThicknessConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a Thickness and the parameter a string, or the casts throw.
            Thickness thickness = (Thickness)value;
            List<string> modifiers = new List<string>(((string)parameter).ToLower().Split(new char[] { '-' }));
            double ratio = 1.0;
            foreach (string modifier in modifiers)
            {
                if (modifier.StartsWith("ratio:"))
                    ratio = Double.Parse(modifier.Substring(6), CultureInfo.InvariantCulture);
            }
            // Negate applies after any ratio, so "ratio:2-negate" scales by -2.
            if (modifiers.Contains("negate"))
            {
                ratio = -ratio;
            }

            // Each side is tested against its own name and "all"; unmatched sides become 0.
            // Example: Thickness(4,6,4,6) with "top-bottom-negate" gives ratio -1 and (0,-6,0,-6).
            return new Thickness
                (
                    modifiers.ContainsAny("left", "all") ? thickness.Left * ratio : 0, 
                    modifiers.ContainsAny("top", "all") ? thickness.Top * ratio : 0, 
                    modifiers.ContainsAny("right", "all") ? thickness.Right * ratio : 0, 
                    modifiers.ContainsAny("bottom", "all") ? thickness.Bottom * ratio : 0
                );
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

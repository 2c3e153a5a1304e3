/*
 * Builds a CornerRadius that keeps only the corners named in the converter parameter, each scaled
 * by an optional ratio, taking either a CornerRadius or a uniform double radius as input.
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
    /// Convert CornerRadius to radius of a specified side
    /// </summary>
    public class C1SideRadiusConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value, including null, leaves all four corners at zero.
            CornerRadius cr = new CornerRadius();

            if (value is CornerRadius)
            {
                cr = (CornerRadius)value;
            }
            else if (value is double)
            {
                cr = new CornerRadius((double)value);
            }

            // Entries may be separated by dashes or spaces, and the parameter must be a string.
            // Example: value 8 with "TopLeft TopRight ratio:0.5" gives (4, 4, 0, 0).
            List<string> modifiers = new List<string>(((string)parameter).ToLower().Split(new char[] { '-', ' ' }));
            double ratio = 1.0;
            foreach (string modifier in modifiers)
            {
                // When several ratio entries appear, the last one wins.
                if (modifier.StartsWith("ratio:"))
                    ratio = Double.Parse(modifier.Substring(6), CultureInfo.InvariantCulture);
            }

            // create new cornerradius and return it
            return new CornerRadius
                (
                    modifiers.Contains("topleft") ? cr.TopLeft * ratio : 0, 
                    modifiers.Contains("topright") ? cr.TopRight * ratio : 0, 
                    modifiers.Contains("bottomright") ? cr.BottomRight * ratio : 0, 
                    modifiers.Contains("bottomleft") ? cr.BottomLeft * ratio : 0 
                );
        }

        /// <summary>
        /// Conversion is one way only.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Text;

namespace C1.WPF.Extended.PropertyGrid
{
    /// <summary>
    /// Converts a object of instance of <see cref="System.Windows.Thickness"/> type to the specific <see cref="String"/> representation, 
    /// or from bounded string representation to the actual object.
    /// </summary>
    public class ThicknessConverter : IValueConverter
    {
        /// <summary>
        /// Turns a Thickness into its text form; other values pass through.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Thickness)
                return ((Thickness)value).ToString();
            else
                return value;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                try
                {
                    // Parses with the invariant culture, so "1,2,3,4" gives left, top, right and
                    // bottom margins.
                    object obj = new System.Windows.ThicknessConverter().ConvertFromInvariantString((string)value);

                    return obj;
                }
                catch { }
            }
            // Text that does not parse is returned as-is rather than as a Thickness.
            return value;
        }
    }
}

/*
 * Converts a bool to opacity 1.0 for true and 0.0 for false; only this direction is supported,
 * since ConvertBack throws.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace C1.WPF
{
    /// <summary>
    /// OpacityConverter
    /// </summary>
    public class OpacityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws for null or for any value that is not a bool.
            return (bool)value ? 1.0 : 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

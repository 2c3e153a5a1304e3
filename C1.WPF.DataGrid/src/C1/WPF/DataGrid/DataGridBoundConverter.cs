/*
 * Default converter for bound columns: text targets get the value formatted with the format string
 * passed as the converter parameter and the given culture, while other targets and converting back
 * return the value unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Convert C1DataGridBoundColumns.
    /// </summary>
    public class DataGridBoundConverter : IValueConverter
    {
        /// <summary>
        /// Converts value.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The column passes its actual format string as the parameter, so group headers and
            // cell text share one format.
            if (targetType == typeof(string))
                return C1DataGridFilterHelper.SafeConvertWithFormat(value, targetType, parameter, culture);
            return value;
        }

        /// <summary>
        /// Does not converts value.
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

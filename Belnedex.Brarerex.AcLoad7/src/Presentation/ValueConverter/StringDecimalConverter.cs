using System;
using System.Globalization;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
    /// <summary>
    /// Shows a string that holds a number as a decimal, so a numeric StringFormat applies to it.
    /// Text that is no number is passed through unchanged.
    /// </summary>
    public class StringDecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            decimal number;
            if (text != null && decimal.TryParse(text, NumberStyles.Number, culture, out number))
            {
                return number;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : System.Convert.ToString(value, culture);
        }
    }
}

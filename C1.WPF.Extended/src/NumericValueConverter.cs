/*
 * Connects numeric properties to a double-valued numeric box, using NaN to represent null in both
 * directions.
 */
using C1.WPF;
using System;
using System.Windows.Data;

class NumericValueConverter : IValueConverter
{
    public object Convert(object propertyValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Null becomes NaN only for a Double target; any other target receives null unchanged.
        if (propertyValue == null && targetType.Name == "Double")
        {
            return double.NaN;
        }
        return propertyValue;
    }

    object IValueConverter.ConvertBack(object controlValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (targetType.IsNullableType())
        {
            // Casts the control value to double. NaN for a nullable property writes null, for
            // example when a double? field is cleared.
            if (double.IsNaN((double)controlValue))
            {
                return null;
            }
        }
        return controlValue;
    }
}

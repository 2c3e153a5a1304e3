/*
 * Converts a property value to text for display, and converts edited values back to a fixed target
 * type with Convert.ChangeType. Null is returned when conversion fails.
 */
using System;
using System.Windows.Data;

class ChangeTypeConverter : IValueConverter
{
    /// <summary>
    /// Target type for ConvertBack, fixed when the converter is created.
    /// </summary>
    private Type type;

    public ChangeTypeConverter(Type type)
    {
        this.type = type;
    }

    public object Convert(object propertyValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (propertyValue == null)
        {
            return null;
        }
        return propertyValue.ToString();
    }

    object IValueConverter.ConvertBack(object controlValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return Convert(controlValue);
    }

    private object Convert(object propertyValue)
    {
        try
        {
            // Example with int as the type: "42" gives 42, while "4x" throws and yields null.
            return System.Convert.ChangeType(propertyValue, this.type);
        }
        catch
        {
            return null;
        }
    }
}

using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// Converts empty strings back to null when the target type is nullable.
/// </summary>
internal class NullableStringConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only an empty string bound to a Nullable<T> target becomes null; everything else,
        // including whitespace, is returned unchanged.
        if (targetType != null && targetType.IsGenericType &&
            targetType.GetGenericTypeDefinition() == typeof(Nullable<>) &&
            value as string == string.Empty)
        {
            return null;
        }
        return value;
    }
}

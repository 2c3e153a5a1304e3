/*
 * Converts a Uri property to text for a text box, and typed text back to a Uri through
 * Extensions.GetAbsoluteUri.
 */
using C1.WPF;
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;

class UriConverter : IValueConverter
{
    public object Convert(object propertyValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (propertyValue == null)
        {
            // Null is displayed as empty text.
            return "";
        }
        return propertyValue.ToString();
    }

    object IValueConverter.ConvertBack(object controlValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return Extensions.GetAbsoluteUri(controlValue as string);
    }
}

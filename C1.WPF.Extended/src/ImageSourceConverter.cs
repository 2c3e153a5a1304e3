/*
 * Converts an image property to text and back. A BitmapImage is shown as its UriSource and any
 * other image by ToString; typed text becomes a new BitmapImage from an absolute URI.
 */
using C1.WPF;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Data;

class ImageSourceConverter : IValueConverter
{
    public object Convert(object propertyValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (propertyValue == null)
        {
            return null;
        }
        BitmapImage value = propertyValue as BitmapImage;
        if (value != null)
        {
            return value.UriSource;
        }
        return propertyValue.ToString();
    }

    object IValueConverter.ConvertBack(object controlValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Each edit builds a new BitmapImage. A non-string value reaches GetAbsoluteUri as null,
        // because the as cast yields null.
        return new BitmapImage(Extensions.GetAbsoluteUri(controlValue as string));
    }
}

/*
 * Picks one of two colour names from a colon-separated binding parameter by the bound bool and
 * turns it into a solid brush.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
    public class BooleanToBrushConverter : IValueConverter
    {
        public object Convert( object value, Type t, object parameter, System.Globalization.CultureInfo c )
        {
            // A parameter such as "Green:Red" gives Green for true and Red for false; without a
            // string parameter both defaults apply.
            var parameters = ( parameter as string )?.Split(':');
            var trueBrush = parameters?.ElementAtOrDefault(0) ?? "Gray";
            // A one-name parameter like "Green" has no index 1, so false falls back to Black.
            var falseBrush = parameters?.ElementAtOrDefault(1) ?? "Black";

            var brush = value is bool b && b ? trueBrush : falseBrush;

            // Parse the color string to a Brush object
            var brushConverter = new BrushConverter();
            return (SolidColorBrush)brushConverter.ConvertFromString(brush);
        }
        public object ConvertBack( object v, Type t, object p, System.Globalization.CultureInfo c )
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Maps a bound value to Visibility for one-way bindings: only a boxed true shows the element,
 * while false, null or any non-bool collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert( object value, Type t, object p, System.Globalization.CultureInfo c ) => value is bool b && b ? Visibility.Visible : Visibility.Collapsed;
        public object ConvertBack( object v, Type t, object p, System.Globalization.CultureInfo c )
        {
            // One-way only, so a two-way binding through this converter throws when the target
            // changes.
            throw new NotSupportedException();
        }
    }
}

/*
 * Turns whether a bound value's text is blank into a Visibility, a background brush or a bool,
 * chosen by a string parameter that a leading "!" inverts.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
    public class NameConverter : IValueConverter
    {
        /// <summary>
        /// 値をコンバート
        /// visibility
        /// 背景色
        /// !.. の反転..指す
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var param = parameter as string;
            if (param == null)
                return Binding.DoNothing;

            // True when the value's ToString is non-null and has a non-whitespace character; a
            // null value counts as blank.
            var result = !string.IsNullOrWhiteSpace(value?.ToString());
            if (param.Substring(0, 1) == "!")
            {
                param = param.Substring(1);
                // Example: value "" with "!Visibility" gives false, which is inverted to true, so
                // the element is Visible.
                result = !result;
            }


            if (param == "Visibility") return result ? Visibility.Visible : Visibility.Collapsed;
            if (param == "Background") return !result ? SystemColors.ControlBrush : new SolidColorBrush(Colors.White);

            // Any other parameter name yields the bool itself.
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Binding.DoNothing;
    }
}

using System;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Provides tools to convert colors and brushes.
    /// </summary>
    public class ColorConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Modifies the specified source data before passing it to the target for display in the UI.
        /// </summary>
        /// <param name="value">The source data being passed to the target.</param>
        /// <param name="targetType">The <see cref="T:System.Type" /> of data expected by the target dependency property.</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the binding.</param>
        /// <returns>
        ///   The value to be passed to the target dependency property.
        /// </returns>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertValue(value, targetType);
        }

        /// <summary>
        /// Modifies the target data before passing it to the source object.  This method is called only in <see cref="F:System.Windows.Data.BindingMode.TwoWay" /> bindings.
        /// </summary>
        /// <param name="value">The target data being passed to the source.</param>
        /// <param name="targetType">The <see cref="T:System.Type" /> of data expected by the source object.</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the binding.</param>
        /// <returns>
        ///   The value to be passed to the source object.
        /// </returns>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertValue(value, targetType);
        }

        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <returns>The converted color or brush, or the original value.</returns>
        internal static object ConvertValue(object value, Type targetType)
        {
            // Values of an unsupported type, and gradients with no stops, resolve to white.
            Color color = Colors.White;

            if (value is SolidColorBrush)
            {
                color = (value as SolidColorBrush).Color;
            }
            else if (value is GradientBrush)
            {
                var gradientBrush = (GradientBrush)value;
                if (gradientBrush.GradientStops.Count > 0)
                {
                    // A gradient is represented by its first stop's colour, whatever its offset.
                    color = gradientBrush.GradientStops[0].Color;
                }
            }
            else if (value is Color)
            {
                color = (Color)value;
            }
            else if (value is double)
            {
                // hue value
                double hueValue = (double)value;

                // A double is read as a hue in the range 0 to 1 at full saturation and medium
                // luminance; for example, 0 gives pure red. Values outside the range are not
                // clamped here.
                var hslColor = new C1HslColor((float)hueValue, 1, .5f);
                color = hslColor.ToColor();
            }

            // Matched by simple type name, so any type named Color or Brush qualifies, including
            // one from another namespace.
            if (targetType.Name == "Color")
            {
                return color;
            }

            if (targetType.Name == "Brush")
            {
                return new SolidColorBrush(color);
            }

            // For any other target type the input is returned unchanged.
            return value;
        }
    }
}

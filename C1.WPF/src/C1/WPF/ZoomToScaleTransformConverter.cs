using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Converts <see cref="double"/> value to <see cref="ScaleTransform"/> and vice versa.
    /// </summary>
    public class ZoomToScaleTransformConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A zoom of 1.5 becomes ScaleX = ScaleY = 1.5. Targets such as Transform or object are
            // accepted because only assignability is checked.
            if (value is double && targetType.IsAssignableFrom(typeof(ScaleTransform)))
            {
                var zoom = (double)value;
                return new ScaleTransform() { ScaleX = zoom, ScaleY = zoom };
            }
            return null;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only ScaleX is read back, so a ScaleY that differs is lost.
            var transform = value as ScaleTransform;
            if(transform != null && targetType.IsAssignableFrom(typeof(double)))
            {
                return transform.ScaleX;
            }

            return null;
        }
    }
}

using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace C1.WPF
{
    /// <summary>
    /// Converts a Boolean value to and from a <see cref="Visibility"/> enumeration value.
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        private bool _opposite;

        /// <summary>
        /// Creates a new instance of <see cref="VisibilityConverter"/>.
        /// </summary>
        public VisibilityConverter()
        {
            Opposite = false;
        }

        /// <summary>
        /// Gets or sets whether the conversion is inverted.
        /// </summary>
        public bool Opposite
        {
            get
            {
                return _opposite;
            }
            set
            {
                _opposite = value;
            }
        }

        /// <summary>
        /// Converts a Boolean value to and from a <see cref="Visibility"/> enumeration value.
        /// </summary>
        /// <param name="value">The source data being passed to the target.</param>
        /// <param name="targetType">The <see cref="Type"/> of data expected by the target dependency property.</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The value to be passed to the target dependency property.</returns>
        /// <remarks>
        /// Returns <see cref="Visibility.Visible"/> if the source value is <see langword="true"/> and
        /// <see cref="Visibility.Collapsed"/> if it is <see langword="false"/>. The result is inverted
        /// when <see cref="Opposite"/> is set or the parameter is "not". Other values are returned unchanged.
        /// </remarks>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Opposite, or the exact string "not" as the parameter, inverts the mapping.
            // Comparison uses object.Equals, so "Not" or a non-string parameter does not invert.
            bool defaultValue = object.Equals(parameter, "not") || Opposite;
            // Visibility.Hidden is never produced. A false result always maps to Collapsed.
            if (value is bool && targetType == typeof(Visibility))
            {
                return (bool)value == defaultValue ? Visibility.Collapsed : Visibility.Visible;
            }
            // The Visibility-to-bool branch accepts bool? targets as well. Any non-Visible state,
            // including Hidden, counts as false before inversion.
            if (value is Visibility && targetType.GetNonNullableType() == typeof(bool))
            {
                return ((Visibility)value == Visibility.Visible) == defaultValue ? false : true;
            }
            // Values of other types, or target types that do not match, pass through unchanged
            // rather than returning DependencyProperty.UnsetValue.
            return value;
        }

        /// <summary>
        /// Converts a Boolean value to and from a <see cref="Visibility"/> enumeration value.
        /// </summary>
        /// <param name="value">The target data being passed to the source.</param>
        /// <param name="targetType">The <see cref="Type"/> of data expected by the source.</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The value to be passed to the source object.</returns>
        /// <remarks>
        /// Returns <see langword="true"/> if the source value is <see cref="Visibility.Visible"/>,
        /// <see langword="false"/> otherwise. The result is inverted when <see cref="Opposite"/> is set
        /// or the parameter is "not".
        /// </remarks>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack reuses Convert, which picks its direction from the runtime value and
            // target types. One method therefore serves both directions.
            return Convert(value, targetType, parameter, culture); ;
        }
    }
}

using System;
using System.Windows.Data;
using System.Globalization;

namespace C1.WPF
{
    /// <summary>
    /// Implement converter that uses custom methods to convert/convert back
    /// </summary>
    public class CustomConverter : IValueConverter
    {
        private readonly Func<object, Type, object, CultureInfo, object> _convert;
        private readonly Func<object, Type, object, CultureInfo, object> _convertBack;

        /// <summary>
        /// Instances come only from Create, so at least one delegate is normally supplied. A null
        /// delegate makes its direction return null.
        /// </summary>
        private CustomConverter(Func<object, Type, object, CultureInfo, object> convert, Func<object, Type, object, CultureInfo, object> convertBack)
        {
            _convert = convert;
            _convertBack = convertBack;
        }

        /// <summary>
        /// Creates IValueConverter instance with custom <see cref="Convert"/> and <see cref="ConvertBack"/>.
        /// </summary>
        public static IValueConverter Create(Func<object, Type, object, CultureInfo, object> converterFunction)
        {
            // The single-function overload uses the same delegate in both directions. The delegate
            // must handle both conversions itself, using targetType to tell them apart.
            return new CustomConverter(converterFunction, converterFunction);
        }

        /// <summary>
        /// Creates IValueConverter instance with custom <see cref="Convert"/> and <see cref="ConvertBack"/>.
        /// </summary>
        public static IValueConverter Create(Func<object, Type, object, CultureInfo, object> converterFunction, Func<object, Type, object, CultureInfo, object> converterBackFunction)
        {
            return new CustomConverter(converterFunction, converterBackFunction);
        }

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
            if (_convert != null)
                return _convert(value, targetType, parameter, culture);
            return null;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (_convertBack != null)
                return _convertBack(value, targetType, parameter, culture);
            return null;
        }
    }
}

/// <summary>
/// Without a convertBack delegate, ConvertBack passes the value through unchanged. The convert
/// delegate is called without a null check, so constructing with null makes Convert throw.
/// </summary>
internal class DelegateValueConverter : IValueConverter
{
    private readonly Func<object, object> _convert;
    private readonly Func<object, object> _convertBack;

    public DelegateValueConverter(Func<object, object> convert)
    {
        _convert = convert;
    }

    public DelegateValueConverter(Func<object, object> convert, Func<object, Object> convertBack)
    {
        _convert = convert;
        _convertBack = convertBack;
    }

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
        return _convert(value);
    }

    /// <summary>
    /// Converts a value. 
    /// </summary>
    /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
    /// <returns>
    /// A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (_convertBack != null)
            return _convertBack(value);
        return value;
    }
}

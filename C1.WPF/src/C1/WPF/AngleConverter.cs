using System;
using System.Globalization;
using System.Windows.Data;

namespace C1.WPF
{
  /// <summary>
  /// Multiplies a double value by a factor given as the converter parameter.
  /// </summary>
  public class AngleConverter : IValueConverter
  {
    /// <summary>
    /// Multiplies a double value by the factor given in <paramref name="parameter"/>.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="targetType">Not used.</param>
    /// <param name="parameter">The factor, as a double or a string.</param>
    /// <param name="culture">Not used.</param>
    /// <returns>The product, or the unchanged value if no factor could be read.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Only a double value with a non-null parameter is scaled; any other input passes through
      // unchanged.
      if (value is double && parameter != null)
      {
        // NaN marks "no factor read", so a parameter that fails to parse leaves the value as it
        // is.
        double converter = double.NaN;
        if (parameter is double)
        {
          converter = (double)parameter;
        }
        else if (parameter is string && !string.IsNullOrEmpty((string)parameter) &&
          !double.TryParse((string)parameter, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out converter))
        {
          // Falls back to the current culture when invariant parsing fails, so "0,5" can still be
          // read under a comma-decimal culture; if this also fails the factor is 0, not NaN, and
          // the result becomes 0.
          double.TryParse((string)parameter, out converter);
        }

        // A double parameter that is itself NaN also leaves the value unchanged.
        if (!double.IsNaN(converter))
          return ((double)value) * converter;
      }
      return value;
    }

    /// <summary>
    /// Returns the value unchanged.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="targetType">Not used.</param>
    /// <param name="parameter">Not used.</param>
    /// <param name="culture">Not used.</param>
    /// <returns>The unchanged value.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value;
    }
  }
}

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF
{
  /// <summary>
  /// Converts a double value into a uniform <see cref="Thickness"/>.
  /// </summary>
  public class DoubleToThicknessConverter : IValueConverter
  {
    /// <summary>
    /// Converts a double value into a uniform <see cref="Thickness"/>.
    /// </summary>
    /// <param name="value">The value that is received as input.</param>
    /// <param name="targetType">Not used.</param>
    /// <param name="parameter">Not used.</param>
    /// <param name="culture">Not used.</param>
    /// <returns>The converted value.</returns>
    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
      // Only a boxed double is converted; ints and strings pass through unchanged, so the binding
      // source must supply a double.
      if (value is double)
      {
        // Uses the same length on all four sides, e.g. 2.0 gives (2, 2, 2, 2).
        return new Thickness((double)value);
      }
      return value;
    }

    /// <summary>
    /// Returns the value unchanged.
    /// </summary>
    /// <param name="value">The value that is produced by the binding target.</param>
    /// <param name="targetType">Not used.</param>
    /// <param name="parameter">Not used.</param>
    /// <param name="culture">Not used.</param>
    /// <returns>The unchanged value.</returns>
    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
      // No conversion back from Thickness is done; the binding gets the Thickness itself.
      return value;
    }
  }
}

using System;
using System.Globalization;
using System.Windows.Data;

namespace C1.WPF
{
  /// <summary>
  /// Converts a value to a double, using zero for null.
  /// </summary>
  public class ExpandButtonTagConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Null maps to 0.0 so a bound double target always gets a number.
      if (value == null)
      {
        return 0.0;
      }
      else
      {
        // Unboxing demands a boxed double; an int or string value throws InvalidCastException.
        return (double)value;
      }
    }

    /// <summary>
    /// One-way only; a TwoWay binding throws here.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}

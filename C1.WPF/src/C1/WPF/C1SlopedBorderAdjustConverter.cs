using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF
{
  /// <summary>
  /// Converter to adjust the borderThickness of the inner border in <see cref="C1TabItemBorder"/> because of the slope angle.
  /// </summary>
  public class C1SlopedBorderAdjustConverter : IValueConverter
  {
    object IValueConverter.Convert(object value, Type t, object p, CultureInfo culture)
    {
      // Casting throws unless the value is a Thickness.
      Thickness thickness = (Thickness)value;
      // (TopOffset * -0.5), 0, (TopOffset * -0.5), (TopOffset * -0.5)
      Double pairOfCornerThickness = (thickness.Top * -0.5);
      // E.g. Top = 4 gives (-2, 0, -2, -2); negative sides pull the inner border outward to cover
      // the slope.
      return new Thickness(pairOfCornerThickness, 0, pairOfCornerThickness, pairOfCornerThickness);
    }

    object IValueConverter.ConvertBack(object value, Type t, object p, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}

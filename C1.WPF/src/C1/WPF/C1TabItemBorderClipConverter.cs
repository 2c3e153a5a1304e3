/*
 * Turns a Thickness into a clip Rect that starts Top pixels down and cuts off the band above it.
 * For example, Top 4 gives Rect(0, 4, 999, 999). ConvertBack throws, so the binding can only be
 * one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF
{
  /// <summary>
  /// Converter to clip with a quadrilateral.
  /// </summary>
  public class C1TabItemBorderClipConverter : IValueConverter
  {
    object IValueConverter.Convert(object value, Type t, object p, CultureInfo culture)
    {
      Thickness thickness = (Thickness)value;
      // (0, TopOffset, 999, 999)
      return new Rect(0, thickness.Top, 999, 999);
    }

    object IValueConverter.ConvertBack(object value, Type t, object p, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}

/*
 * Turns a Thickness into one side's value as a double for bindings, driven by a case-insensitive,
 * dash-separated converter parameter; ConvertBack is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace C1.WPF
{
    /// <summary>
    /// Converts a Thickness to the value of one of its sides, optionally scaled by a ratio
    /// </summary>
    public class C1ProjectThicknessConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Thickness thickness = (Thickness)value;
            // Example: "Left-Ratio:0.5-Negate" with a left side of 10 gives left, ratio:0.5 and
            // negate, so ratio becomes -0.5 and the result is -5. A minus sign always splits, so a
            // negative ratio must be written with negate.
            List<string> modifiers = new List<string>(((string)parameter).ToLower().Split(new char[] { '-' }));
            double ratio = 1.0;
            foreach (string modifier in modifiers)
            {
                if (modifier.StartsWith("ratio:"))
                    ratio = Double.Parse(modifier.Substring(6), CultureInfo.InvariantCulture);
            }
            if (modifiers.Contains("negate"))
            {
                ratio = -ratio;
            }

            // Sides are checked left, top, right, bottom, so if several are named the first in
            // this order wins; naming none throws ArgumentException.
            if (modifiers.Contains("left"))
            {
                return thickness.Left * ratio;
            }
            if (modifiers.Contains("top"))
            {
                return thickness.Top * ratio;
            }
            if (modifiers.Contains("right"))
            {
                return thickness.Right * ratio;
            }
            if (modifiers.Contains("bottom"))
            {
                return thickness.Bottom * ratio;
            }

            throw new ArgumentException();
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

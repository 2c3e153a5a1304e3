using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// The checkbox column converter used by the DataGridCheckBoxColumn column.
    /// </summary>
    public class DataGridCheckBoxConverter : IValueConverter
    {
        DataGridCheckBoxColumn _column;

        /// <summary>
        /// Initializes a new instance of the DataGridCheckBoxConverter class.
        /// </summary>
        /// <param name="column">The owning column.</param>
        public DataGridCheckBoxConverter(DataGridCheckBoxColumn column)
        {
            _column = column;
        }

        /// <summary>
        /// Converts from value to the target type.
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="targetType">The target type (convertible to bool/bool?).</param>
        /// <param name="parameter">Parameter data.</param>
        /// <param name="culture">The current culture.</param>
        /// <returns>A bool or bool? depending on the target type.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-boolean values such as strings are first turned into bool or bool? with the same
            // rules as ConvertBack, so "yes" or "true" both display as checked.
            if (value != null && TypeEx.GetNonNullableType(value.GetType()) != typeof(bool))
            {
                value = ConvertBack(value, (TypeEx.GetNonNullableType(targetType) == typeof(bool)) 
                    ? targetType : typeof(bool?), parameter, culture);
            }
            if (targetType == typeof(string))
            {
                // Anything that is neither true nor false, including null and unparsed strings, is
                // shown with UndefinedText.
                string rv = _column.UndefinedText;
                if (value != null)
                {
                    if (value.Equals(true)) rv = _column.CheckedText;
                    else if (value.Equals(false)) rv = _column.UncheckedText;
                }
                return rv;
            }
            return value;
        }

        /// <summary>
        /// Converts a value back from its target type.
        /// Strings are parsed as booleans or matched against the column's texts;
        /// any other value is returned unchanged.
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter for the convert.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The checkbox' IsChecked value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                // Matching is case-insensitive and ignores surrounding spaces; "TRUE" and "false"
                // parse before the column texts are tried.
                string s = ((string)value).Trim().ToLower();
                bool o; if (bool.TryParse(s, out o)) return o;
                // Undefined is tried first, so if two texts are equal the earlier match wins.
                if (s == _column.UndefinedText.ToLower()) return null;
                if (s == _column.UncheckedText.ToLower()) return false;
                if (s == _column.CheckedText.ToLower()) return true;
            }
            // Unmatched strings and non-strings come back unchanged, so a caller may get a string
            // rather than a bool.
            return value;
        }
    }
}

using System;
using System.Globalization;

namespace C1.WPF.DataGrid
{
	/// <summary>
	/// Default converter class.
	/// </summary>
	public class DataGridDateTimeConverter : DataGridBoundConverter
	{
		/// <summary>
		/// When overridden in a derived class, converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Non-DateTime source values, such as strings or doubles, are first brought to
			// DateTime by ConvertBack.
			if (value != null && value.GetType().GetNonNullableType() != typeof(DateTime))
			{
                value = ConvertBack(value, typeof(DateTime), parameter, culture);
			}
			// A double target receives the value as ticks, which makes dates comparable as
			// numbers.
			if (targetType == typeof(double))
			{
			    if (value == null || value.GetType().IsNullableType())
			    {
			        var d = value as DateTime?;
				    // A null value becomes NaN, the double used to mean no date.
				    return d.HasValue ? d.Value.Ticks : double.NaN;
			    }
			    return (double)((DateTime)value).Ticks;
			}
			return base.Convert(value, targetType, parameter, culture);
		}

		/// <summary>
		/// When overridden in a derived class, converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType.GetNonNullableType() == typeof(DateTime) && value is string)
			{
				DateTime date;

				// With a string parameter the exact pattern in the given culture is tried first;
				// other strings fall back to a general parse.
				if (parameter is string && DateTime.TryParseExact((string)value, (string)parameter, culture.DateTimeFormat, DateTimeStyles.None, out date))
				{
					return date;
				}
				else if (DateTime.TryParse((string)value, out date))
				{
					return date;
				}
				else
				{
					// Unparseable text yields null rather than throwing.
					return null;
				}
			}
			if (targetType.GetNonNullableType() == typeof(DateTime) && value is double)
			{
				var v = (double) value;
			    if (targetType.IsNullableType())
			    {
			        // Nullable targets clamp ticks into the DateTime range, so an out-of-range
			        // double gives MinValue or MaxValue; NaN gives null.
			        return double.IsNaN(v) ? (DateTime?) null : new DateTime(Math.Max(DateTime.MinValue.Ticks, Math.Min(DateTime.MaxValue.Ticks, (long) v)));
			    }
				// Non-nullable targets map NaN to DateTime.MinValue.
				return double.IsNaN(v) ? DateTime.MinValue : new DateTime((long)v);
			}
			return value;
		}
	}
}

using Belnedex.Brarerex.AcLoad7.Model;
using AlriDex.Common;
using System;
using System.Windows;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
	/// <summary>
	/// OutdoorAirRoundTypeConverter
	/// </summary>
	public class OutdoorAirRoundTypeIsCheckedConverter : IValueConverter
	{
		/// <summary>
		/// 値をコンバート
		/// </summary>
		/// <param name="value"> 値 </param>
		/// <param name="targetType"> Type </param>
		/// <param name="parameter"> パラメータ </param>
		/// <param name="culture"> CultureInfo </param>
		/// <returns>値</returns>
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Both sides go through ToDecimal, so a numeric value and a string parameter like "10"
			// can match. Equality is by decimal value, so "1.0" matches 1.
			return ConvertUtility.ToDecimal(value) == ConvertUtility.ToDecimal(parameter);
		}

		/// <summary>
		/// コンバートした値から値に戻す
		/// </summary>
		/// <param name="value"> 値 </param>
		/// <param name="targetType"> Type </param>
		/// <param name="parameter"> パラメータ </param>
		/// <param name="culture"> CultureInfo </param>
		/// <returns> パラメータ </returns>
		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Only a newly ticked button writes back, and only when the parameter parses as a
			// decimal. The property therefore receives a decimal, not the original string.
			if (value is bool b && b && parameter != null && decimal.TryParse(parameter.ToString(), out decimal p))
				return p;
			else
				return Binding.DoNothing;
		}
	}
}

using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Windows;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
	/// <summary>
	/// RoomLoadTotalTypeConverter
	/// </summary>
	public class RoomLoadTotalTypeIsCheckedConverter : IValueConverter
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
			var a = (RoomLoadTotalType?)value;
			// The parameter must be a boxed RoomLoadTotalType; a string parameter throws on this
			// cast.
			var b = (RoomLoadTotalType)parameter;
			return a == b;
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
			// Returning UnsetValue on untick or null means the source property is not written, so
			// only the ticked button sets the total type.
			if ((bool?)value != true) return DependencyProperty.UnsetValue;
			return (RoomLoadTotalType)parameter;
		}
	}
}

using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Windows;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
	/// <summary>
	/// OrientationTypeConverter
	/// </summary>
	public class OrientationTypeIsCheckedConverter : IValueConverter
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
			// A null orientation ticks nothing. The parameter must be a boxed OrientationType, or
			// the cast throws.
			var a = (OrientationType?)value;
			var b = (OrientationType)parameter;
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
			// Only the button being ticked writes its orientation back; an unticked or null state
			// returns UnsetValue and the source stays as it is.
			if ((bool?)value != true) return DependencyProperty.UnsetValue;
			return (OrientationType)parameter;
		}
	}
}

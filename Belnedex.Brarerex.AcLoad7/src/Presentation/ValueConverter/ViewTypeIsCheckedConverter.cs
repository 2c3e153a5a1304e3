using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Windows;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
	/// <summary>
	/// ViewTypeIsCheckedConverter
	/// </summary>
	public class ViewTypeIsCheckedConverter : IValueConverter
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
			// Only Eave and Material can tick a button; any other parameter always shows unticked.
			var a = (ViewType)parameter;
			switch (a)
			{
				case ViewType.ページ表示: return (ViewType?)value == ViewType.ページ表示;
				case ViewType.シート表示: return (ViewType?)value == ViewType.シート表示;
				default: return false;
			}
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
			bool a = (bool?)value == true;
			// From here on the flag is always true, so each case returns its own parameter. An
			// unknown parameter writes Eave.
			if (!a) return DependencyProperty.UnsetValue;

			switch ((ViewType)parameter)
			{
				case ViewType.ページ表示: return a ? ViewType.ページ表示 : ViewType.シート表示;
				case ViewType.シート表示: return a ? ViewType.シート表示 : ViewType.ページ表示;
				default: return ViewType.ページ表示;
			}
		}
	}
}

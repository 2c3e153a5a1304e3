/*
 * Turns whether a value's text is blank into a Visibility, a background brush or a bool, chosen by
 * the string ConverterParameter; ConvertBack returns Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;


namespace Belnedex.Brarerex.AcLoad.Presentation.ValueConverter
{
	public class NameConverter : IValueConverter
	{
		public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			var param = parameter as string;
			if (param == null) return Binding.DoNothing;

			var isNotNameEmpty = !string.IsNullOrWhiteSpace(value?.ToString());

			// 記号がついていたら取り外して否定に変換
			if (param.Substring(0, 1) == "!")
			{
				param = param.Substring(1);
				isNotNameEmpty = !isNotNameEmpty;
			}

			if (param == "Visibility")
				return (isNotNameEmpty) ? Visibility.Visible : Visibility.Collapsed;

			else if (param == "Background")
				return (isNotNameEmpty) ? new SolidColorBrush(Colors.White) : (Brush)SystemColors.ControlBrush;

			// Any other parameter text returns the bool itself.
			return isNotNameEmpty;
		}

		public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}

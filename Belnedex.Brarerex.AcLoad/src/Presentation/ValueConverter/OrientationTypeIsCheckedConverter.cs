/*
 * Maps a nullable OrientationType to a bool that is true when it equals the ConverterParameter;
 * ConvertBack returns that parameter only for a true target and UnsetValue otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Belnedex.Brarerex.AcLoad6.Model;

namespace Belnedex.Brarerex.AcLoad.Presentation.ValueConverter
{
	public class OrientationTypeIsCheckedConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
		{
			var val = (OrientationType?)value;
			var param = (OrientationType)parameter;
			return val == param;
		}

		public object ConvertBack(Object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!((bool?)value == true)) return DependencyProperty.UnsetValue;
			return (OrientationType)parameter;
		}
	}
}

/*
 * Binds a nullable SashDraftDirectionType to a per-choice bool. Convert is true only when the
 * value equals the ConverterParameter, and ConvertBack returns the parameter for a true target and
 * UnsetValue for false or null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Belnedex.Brarerex.AcLoad6.Model;

namespace Belnedex.Brarerex.AcLoad.Presentation.ValueConverter
{
	class SashDraftDirectionTypeIsCheckedConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
		{
			var val = (SashDraftDirectionType?)value;
			var param = (SashDraftDirectionType)parameter;
			return val == param;
		}

		public object ConvertBack(Object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!((bool?)value == true)) return DependencyProperty.UnsetValue;
			return (SashDraftDirectionType)parameter;
		}

	}
}

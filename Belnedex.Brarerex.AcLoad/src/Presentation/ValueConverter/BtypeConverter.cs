/*
 * Two converters link a nullable enum property to a per-choice bool and back. Convert reports
 * whether the bound value equals the enum given as ConverterParameter; a null value gives false.
 * ConvertBack writes that parameter to the source only when the target becomes true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Belnedex.Brarerex.AcLoad6.Model;

namespace Belnedex.Brarerex.AcLoad.Presentation.ValueConverter
{
	public class HumanRoundTypeIsCheckedConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
		{
			var one = (HumanRoundType?)value;
			var other = (HumanRoundType)parameter;
			return one == other;
		}

		public object ConvertBack(Object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A false or null target returns UnsetValue, so turning one choice off writes nothing
			// and only the choice turned on updates the source.
			if (!((bool?)value == true)) return DependencyProperty.UnsetValue;
			return (HumanRoundType)parameter;
		}
	}

	public class RoomLoadTotalTypeIsCheckedConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
		{
			var one = (RoomLoadTotalType?)value;
			var other = (RoomLoadTotalType)parameter;
			return one == other;
		}

		public object ConvertBack(Object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!((bool?)value == true)) return DependencyProperty.UnsetValue;
			return (RoomLoadTotalType)parameter;
		}
	}
}

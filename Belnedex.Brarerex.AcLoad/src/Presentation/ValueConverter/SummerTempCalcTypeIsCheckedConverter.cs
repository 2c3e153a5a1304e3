/*
 * Maps a nullable SummerTempCalcType to a bool for the Off or On choice and back, with the choice
 * given as the ConverterParameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Belnedex.Brarerex.AcLoad6.Model;

namespace Belnedex.Brarerex.AcLoad.Presentation.ValueConverter
{
	class SummerTempCalcTypeIsCheckedConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
		{
			var param = (SummerTempCalcType)parameter;
			// Each case compares the value with its own constant. A parameter other than Off or On
			// gives false, and so does a null value.
			switch (param)
			{
				case SummerTempCalcType.Off:
				{
					var val = (SummerTempCalcType?)value;
					return val == SummerTempCalcType.Off;
				}
				case SummerTempCalcType.On:
				{
					var val = (SummerTempCalcType?)value;
					return val == SummerTempCalcType.On;
				}
			}
			return false;
		}

		public object ConvertBack(Object value, Type targetType, object parameter, CultureInfo culture)
		{
			var isCheck = (bool?)value == true;
			// Only a true target reaches the switch, so each case returns its own parameter; any
			// other parameter falls through to On.
			if (!isCheck) return DependencyProperty.UnsetValue;

			var param = (SummerTempCalcType)parameter;
			switch (param)
			{
				case SummerTempCalcType.Off:
				{
					return isCheck ? SummerTempCalcType.Off : SummerTempCalcType.On;
				}
				case SummerTempCalcType.On:
				{
					return isCheck ? SummerTempCalcType.On : SummerTempCalcType.Off;
				}
			}
			return SummerTempCalcType.On;
		}
	}
}

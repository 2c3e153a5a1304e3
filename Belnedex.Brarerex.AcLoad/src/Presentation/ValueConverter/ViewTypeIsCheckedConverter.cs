/*
 * Maps a nullable ViewType to a per-choice bool and back, with the choice coming from the
 * ConverterParameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Belnedex.Brarerex.AcLoad6.Model;



namespace Belnedex.Brarerex.AcLoad.Presentation.ValueConverter
{
	public class ViewTypeIsCheckedConverter : IValueConverter
	{
		public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			var viewType = (ViewType)parameter;
			switch (viewType)
			{
				case ViewType.In:
				{
					var val = (ViewType?)value;
					return val == ViewType.In;
				}

				case ViewType.Out:
				{
					var val = (ViewType?)value;
					return val == ViewType.Out;
				}
				// Both, or any other parameter, never reports true, so a Both choice always reads
				// as unchecked.
				case ViewType.Both:
				default:
					break;
			}
			return false;
		}
		public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			var isCheck = (bool?)value == true;
			// False or null targets give UnsetValue and leave the source unchanged; checking a
			// Both choice writes In.
			if (!isCheck) return DependencyProperty.UnsetValue;

			switch ((ViewType)parameter)
			{
				case ViewType.In:
					return isCheck ? ViewType.In : ViewType.Out;

				case ViewType.Out:
					return isCheck ? ViewType.Out : ViewType.In;

				case ViewType.Both:
				default:
					return ViewType.In;
			}
		}
	}
}

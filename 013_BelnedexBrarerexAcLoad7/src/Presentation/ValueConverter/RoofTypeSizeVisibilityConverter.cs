using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Windows;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
	public class RoofTypeSizeVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// 値をコンバートWindowRoofSize
		/// </summary>
		/// <param name="value"> 値 </param>
		/// <param name="targetType"> Type </param>
		/// <param name="parameter"> パラメータ </param>
		/// <param name="culture"> CultureInfo </param>
		/// <returns>値</returns>
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// The value must be a non-null WindowRoofType; null throws on this unboxing. None
			// hides every size field whatever the parameter.
			var a = (WindowRoofType)value;
			if (a == WindowRoofType.None) return Visibility.Collapsed;

			// Each size field starts visible and is collapsed only for the roof types listed under
			// it. For example, RoofB21 hides only for MansardRoofLail. A size type not listed
			// here, with any roof other than None, stays visible.
			switch ((WindowRoofSizeType)parameter)
			{
				case WindowRoofSizeType.RoofA2:
				case WindowRoofSizeType.RoofC22:
					if (a == WindowRoofType.MansardRoofLail) return Visibility.Collapsed;
					if (a == WindowRoofType.OutsideFlat) return Visibility.Collapsed;
					if (a == WindowRoofType.ShedRoof) return Visibility.Collapsed;
					break;
				case WindowRoofSizeType.RoofB21:
					if (a == WindowRoofType.MansardRoofLail) return Visibility.Collapsed;
					break;
				case WindowRoofSizeType.RoofC21:
				case WindowRoofSizeType.RoofC23:
					if (a == WindowRoofType.MansardRoofLail) return Visibility.Collapsed;
					if (a == WindowRoofType.InsideFlat) return Visibility.Collapsed;
					if (a == WindowRoofType.ButterFly) return Visibility.Collapsed;
					break;
				case WindowRoofSizeType.RoofC11:
				case WindowRoofSizeType.RoofD11:
				case WindowRoofSizeType.RoofD12:
				case WindowRoofSizeType.RoofD13:
					if (a == WindowRoofType.ButterFly) return Visibility.Collapsed;
					if (a == WindowRoofType.ShedRoof) return Visibility.Collapsed;
					if (a == WindowRoofType.MansardRoof) return Visibility.Collapsed;
					break;
				case WindowRoofSizeType.RoofF11:
				case WindowRoofSizeType.RoofF12:
				case WindowRoofSizeType.RoofF13:
					// The F sizes are the opposite case: they show only for Louver1.
					if (a != WindowRoofType.Louver1) return Visibility.Collapsed;
					break;
				default: break;
			}


			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Binding.DoNothing;
	}
}

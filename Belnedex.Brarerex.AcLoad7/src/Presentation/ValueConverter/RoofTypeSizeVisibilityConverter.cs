/*
 * Decides whether one dimension field of a window roof diagram is shown, from the selected
 * WindowRoofType passed as the value and the dimension passed as a WindowRoofSizeType parameter.
 * None hides every dimension, each case then hides the dimensions that the chosen type lacks, and
 * anything not hidden is Visible.
 */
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
			// The value must be a boxed WindowRoofType; unboxing a null or another type throws.
			var a = (WindowRoofType)value;
			if (a == WindowRoofType.None) return Visibility.Collapsed;

			switch ((WindowRoofSizeType)parameter)
			{
				// Example: ひさし_左袖壁 with bd1 or v1 is collapsed, while the same type with bd2 or v2
				// stays visible.
				case WindowRoofSizeType.bd1:
				case WindowRoofSizeType.v1:
					if (a == WindowRoofType.ひさし) return Visibility.Collapsed;
					if (a == WindowRoofType.ひさし_左袖壁) return Visibility.Collapsed;
					if (a == WindowRoofType.左袖壁) return Visibility.Collapsed;
					break;
				case WindowRoofSizeType.b:
					if (a == WindowRoofType.ひさし) return Visibility.Collapsed;
					break;
				case WindowRoofSizeType.bd2:
				case WindowRoofSizeType.v2:
					if (a == WindowRoofType.ひさし) return Visibility.Collapsed;
					if (a == WindowRoofType.ひさし_右袖壁) return Visibility.Collapsed;
					if (a == WindowRoofType.右袖壁) return Visibility.Collapsed;
					break;
				case WindowRoofSizeType.H:
				case WindowRoofSizeType.hd:
				case WindowRoofSizeType.h2:
				case WindowRoofSizeType.w:
					if (a == WindowRoofType.右袖壁) return Visibility.Collapsed;
					if (a == WindowRoofType.左袖壁) return Visibility.Collapsed;
					if (a == WindowRoofType.左袖壁_右袖壁) return Visibility.Collapsed;
					break;
				// Louver dimensions show only for ルーバー.
				case WindowRoofSizeType.wLouver:
				case WindowRoofSizeType.dLouver:
				case WindowRoofSizeType.lLouver:
					if (a != WindowRoofType.ルーバー) return Visibility.Collapsed;
					break;
				// Sizes with no case, and types not excluded above, fall through to Visible.
				default: break;
			}


			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Binding.DoNothing;
	}
}

/*
 * Decides whether the input for one roof size is shown for the bound WindowRoofType, with the size
 * given as a WindowRoofSizeType ConverterParameter. A None roof hides every size. Otherwise each
 * group of size types lists the roof types that hide it, and any pairing not matched stays
 * Visible. ConvertBack returns Binding.DoNothing.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Belnedex.Brarerex.AcLoad6.Model;


namespace Belnedex.Brarerex.AcLoad.Presentation.ValueConverter
{
	public class RoofTypeSizeVisibilityConverter : IValueConverter
	{
		public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed WindowRoofType, because unboxing null to this non-nullable
			// type throws.
			var roofType = (WindowRoofType)value;
			var sizeType = (WindowRoofSizeType)parameter;


			if (roofType == WindowRoofType.None)
			{
				return Visibility.Collapsed;
			}

			switch (sizeType)
			{
				// 現場寸法
				case WindowRoofSizeType.W:
				// Example: size W with roof Fixed_Shelter returns Collapsed, while W with
				// Fixed_ChampignonShower passes all three checks and ends Visible.
				case WindowRoofSizeType.Cd:
				{
					if (roofType == WindowRoofType.Fixed_Shelter)
					{
						return Visibility.Collapsed;
					}

					if (roofType == WindowRoofType.StormProofWindow_OneSide)
					{
						return Visibility.Collapsed;
					}

					if (roofType == WindowRoofType.FixedTilt_ChampignonShower)
					{
						return Visibility.Collapsed;
					}
				}
				// The case uses break, not return, so roof types that are not listed reach the
				// shared Visible result below.
				break;
				// 製品寸法
				case WindowRoofSizeType.Wd:
				{
					if (roofType == WindowRoofType.Fixed_Shelter)
					{
						return Visibility.Collapsed;
					}
				}
				break;

				// Cd2
				case WindowRoofSizeType.Cd2:
				case WindowRoofSizeType.C2:
				{
					if (roofType == WindowRoofType.Fixed_Shelter)
					{
						return Visibility.Collapsed;
					}

					if (roofType == WindowRoofType.StormProofWindow)
					{
						return Visibility.Collapsed;
					}

					if (roofType == WindowRoofType.FixedTilt_StormProofWindow)
					{
						return Visibility.Collapsed;
					}
				}
				break;

				// Width, H, H3, Hd2
				case WindowRoofSizeType.Width:
				case WindowRoofSizeType.H:
				case WindowRoofSizeType.H3:
				case WindowRoofSizeType.Hd2:
				{
					if (roofType == WindowRoofType.FixedTilt_StormProofWindow)
					{
						return Visibility.Collapsed;
					}

					if (roofType == WindowRoofType.FixedTilt_ChampignonShower)
					{
						return Visibility.Collapsed;
					}

					if (roofType == WindowRoofType.Fixed_ChampignonShower)
					{
						return Visibility.Collapsed;
					}
				}
				break;
			}

			return Visibility.Visible;
		}

		public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}

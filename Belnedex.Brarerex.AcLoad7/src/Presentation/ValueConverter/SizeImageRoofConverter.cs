/*
 * Shows an element only when the bound item's WindowRoofType is one of the listed ひさし and 袖壁
 * types, and only for the parameter "Visibility"; a missing parameter, a null item or any other
 * parameter leaves the target as it is.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
using System;
using System.Windows;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
    public class SizeImageRoofConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var param = parameter as string;
            if (param == null)
                return Binding.DoNothing;

            var type = (EnumValueNameDc<WindowRoofType>)value;
            if (type == null)
                return Binding.DoNothing;

            // Stays false for None, ルーバー and any type not listed below, which gives Collapsed.
            var flagEnable = false;
            switch (type.Value)
            {
                // All seven combinations of ひさし, 左袖壁 and 右袖壁 enable the element.
                case WindowRoofType.左袖壁_右袖壁:
                case WindowRoofType.左袖壁:
                case WindowRoofType.ひさし_右袖壁:
                case WindowRoofType.ひさし_左袖壁:
                case WindowRoofType.右袖壁:
                case WindowRoofType.ひさし:
                case WindowRoofType.ひさし_左袖壁_右袖壁:
                    flagEnable = true;
                    break;
                default: break;
            }
            if (param == "Visibility") return flagEnable ? Visibility.Visible : Visibility.Collapsed;

            return Binding.DoNothing;
        }
        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
            // Display-only, so changes on the target never reach the source.
            return Binding.DoNothing;
		}
    }
}

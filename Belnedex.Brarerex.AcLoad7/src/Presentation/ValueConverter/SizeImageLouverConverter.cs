/*
 * Shows a louver-only element: with the parameter "Visibility" it is Visible when the bound item's
 * Value is ルーバー and Collapsed otherwise.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
using System;
using System.Windows;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
    public class SizeImageLouverConverter : IValueConverter
    {
        /// <summary>
        /// 値をコンバート スラット幅1 Visibility
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var param = parameter as string;
            if (param == null)
                return Binding.DoNothing;

            // A null value casts to null and leaves the target unchanged; a non-null value of
            // another type throws on the cast.
            var type = (EnumValueNameDc<WindowRoofType>)value;
            if (type == null)
                return Binding.DoNothing;

            if (param == "Visibility") return type.Value == WindowRoofType.ルーバー ? Visibility.Visible : Visibility.Collapsed;

            // Any parameter other than "Visibility" yields Binding.DoNothing.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Binding.DoNothing;
    }
}

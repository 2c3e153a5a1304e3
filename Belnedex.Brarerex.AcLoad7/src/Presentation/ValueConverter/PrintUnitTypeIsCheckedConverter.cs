using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Windows;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
    public class PrintUnitTypeIsCheckedConverter : IValueConverter
    {
        /// <summary>
        /// 値をコンバート
        /// </summary>
        /// <param name="value"> 値 </param>
        /// <param name="targetType"> Type </param>
        /// <param name="parameter"> パラメータ </param>
        /// <param name="culture"> CultureInfo </param>
        /// <returns>値</returns>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // A null value compares unequal to any parameter, so no button is ticked while nothing
            // is selected.
            var a = (PrintUnitType?)value;
            // The parameter must be a boxed PrintUnitType, such as an x:Static reference; a plain
            // string from XAML fails this cast.
            var b = (PrintUnitType)parameter;
            return a == b;
        }

        /// <summary>
        /// コンバートした値から値に戻す
        /// </summary>
        /// <param name="value"> 値 </param>
        /// <param name="targetType"> Type </param>
        /// <param name="parameter"> パラメータ </param>
        /// <param name="culture"> CultureInfo </param>
        /// <returns> パラメータ </returns>
        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Only a button that becomes ticked writes back. Unticking returns DoNothing, so the
            // button being cleared by its neighbour leaves the selection alone.
            if (value is bool b && b && parameter != null)
                return (PrintUnitType)parameter;
            else
                return Binding.DoNothing;
        }
    }
}

using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Windows;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.ValueConverter
{
    internal class SashDraftDirectionTypeIsCheckedConverter : IValueConverter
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
            // A null direction matches no parameter, so all buttons start unticked.
            var a = (SashDraftDirectionType?)value;
            // The parameter must be a boxed SashDraftDirectionType; a string throws here.
            var b = (SashDraftDirectionType)parameter;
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
            // UnsetValue on untick leaves the source unchanged, so clearing a neighbour button
            // never overwrites the direction just chosen.
            if ((bool?)value != true) return DependencyProperty.UnsetValue;
            return (SashDraftDirectionType)parameter;
        }
    }
}

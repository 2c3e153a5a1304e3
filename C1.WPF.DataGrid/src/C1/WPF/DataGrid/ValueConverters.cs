/*
 * Supplies the converter functions that DataGridRowManager wraps with CustomConverter.Create.
 * There is one shared instance, and the delegates are cached lazily in static fields. ToOpacity
 * returns 1 when the value is not Visible and 0 when it is Visible. ToVisibility returns Visible
 * only when the Horizontal flag is set. Both cast the incoming value directly.
 */
namespace C1.WPF.DataGrid
{
    internal partial class DataGridRowManager
    {
        [System.Serializable]
        private sealed class ValueConverters
        {
            public static readonly C1.WPF.DataGrid.DataGridRowManager.ValueConverters Instance = new C1.WPF.DataGrid.DataGridRowManager.ValueConverters();

            /// <summary>
            /// Null until the first binding needs it, then reused by every later row presenter.
            /// </summary>
            public static System.Func<object, System.Type, object, System.Globalization.CultureInfo, object> OpacityConverter;

            public static System.Func<object, System.Type, object, System.Globalization.CultureInfo, object> GridLinesConverter;

            public ValueConverters()
            {
            }

            internal object ToOpacity(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
  return ((System.Windows.Visibility) value) != System.Windows.Visibility.Visible ? 1 : 0;

            }

            internal object ToVisibility(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
  return (((C1.WPF.DataGrid.DataGridGridLinesVisibility) value) & C1.WPF.DataGrid.DataGridGridLinesVisibility.Horizontal) == C1.WPF.DataGrid.DataGridGridLinesVisibility.Horizontal ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            }
        }
    }
}

/*
 * Applies shape and common visual states without transitions on Loaded, and refreshes the common
 * state with transitions whenever IsEnabled changes.
 */
using System.Windows;

namespace C1.WPF
{
    public partial class C1TabControl
    {
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateShape(false);
            ChangeVisualStateCommon(false);
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualStateCommon(true);
        }
    }
}

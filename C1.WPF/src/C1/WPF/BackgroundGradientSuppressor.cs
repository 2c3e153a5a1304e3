using System.Windows;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Provides an attached property for handling gradient appearance on object of UIElement.
    /// If the background has a linear gradient appearance, or if it's fully transparent, the UIElement will be collapsed.
    /// </summary>
    public sealed class BackgroundGradientSuppressor : DependencyObject
    {
        /// <summary>
        /// Provides a dependency property for the Background of the UIElement,
        /// which can cause the visibility of the UIElement to be changed.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.RegisterAttached("Background", typeof(Brush), typeof(BackgroundGradientSuppressor),
                new PropertyMetadata(new SolidColorBrush(), OnBackgroundChanged));

        /// <summary>
        /// Gets the background brush of the UIElement, which controls the appearance of the UIElement.
        /// </summary>
        /// <param name="obj">UIElement which contains specific GradientSuppressor property.</param>
        /// <returns>Brush representing the background of the UIelement.</returns>
        public static Brush GetBackground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(BackgroundProperty);
        }

        /// <summary>
        /// Sets the background brush of the UIElement, which controls the appearance of the UIElement.
        /// </summary>
        /// <param name="obj">UIElement which contains specific GradientSuppressor property.</param>
        /// <param name="value">Brush to set the background value.</param>
        public static void SetBackground(DependencyObject obj, Brush value)
        {
            obj.SetValue(BackgroundProperty, value);
        }

        // Handles background changes.
        // The element is collapsed when the brush is missing, transparent or a LinearGradientBrush; otherwise it is made visible.
        private static void OnBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            Brush background = (Brush)e.NewValue;

            // Reset first, so a later usable brush shows an element that an earlier brush had
            // collapsed.
            element.Visibility = Visibility.Visible;

            // A null brush, one with zero opacity, a solid colour with alpha 0 and any linear
            // gradient all collapse the element. Radial gradients and other brushes stay visible.
            if (background == null || background.Opacity == 0 ||
                background is SolidColorBrush && ((SolidColorBrush)background).Color.A == 0 ||
                background is LinearGradientBrush)
            {
                element.Visibility = Visibility.Collapsed;
            }
        }
    }
}

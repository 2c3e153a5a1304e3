#nullable disable

using System.Windows;
using System.Windows.Controls;
using C1.WPF;

namespace C1.WPF
{
    /// <summary>
    /// Provides corner radius values for <see cref="ScrollViewer"/> elements.
    /// </summary>
    public class ScrollViewerCornerRadiusBuilder : ScrollViewerCornerRadiusBase
    {
        /// <summary>
        /// Identifies the <see cref="Orientation"/> property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollViewerCornerRadiusBuilder), new PropertyMetadata(Orientation.Vertical, new PropertyChangedCallback(OnOrientationChanged)));

        /// <summary>
        /// Changing the orientation moves which corners are rounded, so the cached output is
        /// invalidated.
        /// </summary>
        private static void OnOrientationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
          (sender as ScrollViewerCornerRadiusBuilder).UpdateOutput();
        }


        private CornerRadius? _outputCache;
        /// <summary>
        /// Gets or sets a value indicating whether the scrollbars are oriented horizontally or vertically.
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// Gets the output corner radius value.
        /// </summary>
        public CornerRadius Output
        {
            get
            {
                // The value is built lazily and cached until UpdateOutput clears it, so reading
                // Output repeatedly does not allocate new radii.
                if (!_outputCache.HasValue)
                {
                    if (Orientation == Orientation.Vertical)
                    {
                        // Vertical scrollbars keep only the right-hand corners; the bottom-right
                        // corner is kept only while no horizontal scrollbar is shown, because
                        // otherwise that scrollbar sits in the corner. Left corners are always zero.
                        _outputCache = new CornerRadius(0, CornerRadius.TopRight, HorizontalScrollBarVisibility == Visibility.Visible ? 0 : CornerRadius.BottomRight, 0);
                    }
                    else
                    {
                        // Horizontal scrollbars keep only the bottom corners; the bottom-right
                        // corner is dropped when the vertical scrollbar is shown.
                        _outputCache = new CornerRadius(0, 0, VerticalScrollBarVisibility == Visibility.Visible ? 0 : CornerRadius.BottomRight, CornerRadius.BottomLeft);
                    }
                }

                return _outputCache.Value;
            }
        }

        /// <summary>
        /// Updates the output.
        /// </summary>
        protected override void UpdateOutput()
        {
            // The cache must be cleared before the notification, or bindings would re-read the
            // stale radius.
            _outputCache = null;
            RaisePropertyChanged("Output");
        }

    }
}

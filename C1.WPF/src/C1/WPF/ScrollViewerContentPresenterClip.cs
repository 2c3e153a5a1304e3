/*
 * Builds a rounded-corner clip outline for a scroll viewer's content presenter, squaring off each
 * corner that a visible scrollbar covers. Assigning ScrollContentPresenter hooks the presenter's
 * SizeChanged event and rebuilds at once, and every resize rebuilds again. Each rebuild reads the
 * presenter's size and margins, plus the corner radius and scrollbar visibilities from the base
 * class. It stores a new PathGeometry in a cache that Output only reads, then raises a change
 * notification.
 */
#nullable disable

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Creates a <see cref="Geometry"/> instance to present padding between 
    /// <see cref="ScrollViewer"/> scrollbars positioned on different or
    /// same sides with realized corners.
    /// </summary>
    public class ScrollViewerContentPresenterClip : ScrollViewerCornerRadiusBase
    {
        /// <summary>
        /// Identifies the <see cref="ScrollContentPresenter"/> property.
        /// </summary>
        public static readonly DependencyProperty ScrollContentPresenterProperty = DependencyProperty.Register("ScrollContentPresenter", typeof(ScrollContentPresenter), typeof(ScrollViewerContentPresenterClip), new PropertyMetadata(null, new PropertyChangedCallback(OnScrollContentPresenterChanged)));

        /// <summary>
        /// The outline is sized from the presenter's ActualWidth and ActualHeight, so it has to be
        /// rebuilt whenever the presenter is resized.
        /// </summary>
        private void ScrollContentPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateOutput();
        }

        /// <summary>
        /// Last geometry built; it is null until the first successful build and stays unchanged
        /// whenever a rebuild is skipped.
        /// </summary>
        private Geometry _outputCache;

        /// <summary>
        /// Gets or sets the <see cref="ScrollContentPresenter"/>.
        /// </summary>
        public ScrollContentPresenter ScrollContentPresenter
        {
            get
            {
                return (ScrollContentPresenter)GetValue(ScrollContentPresenterProperty);
            }
            set
            {
                SetValue(ScrollContentPresenterProperty, value);
            }
        }

        /// <summary>
        /// The new presenter is subscribed before the rebuild, so both its current size and its
        /// later resizes are reflected; with a null presenter only the rebuild call runs, and it
        /// does nothing.
        /// </summary>
        private void UpdateContentPresenter(ScrollContentPresenter newCP)
        {
            if (newCP != null)
            {
                newCP.SizeChanged += new SizeChangedEventHandler(ScrollContentPresenter_SizeChanged);
            }
            UpdateOutput();
        }

        /// <summary>
        /// Gets a ready-to-use <see cref="Geometry"/>.
        /// </summary>
        /// <value>The output.</value>
        public Geometry Output
        {
            get
            {
                return _outputCache;
            }
        }

        /// <summary>
        /// Updates the output.
        /// </summary>
        protected override void UpdateOutput()
        {
            // No rebuild happens while there is no presenter, while it has zero width or height
            // (not laid out yet), or while every corner radius is zero; Output then keeps its
            // previous geometry and no notification is raised.
            if (ScrollContentPresenter is not null && ScrollContentPresenter.ActualWidth > 0 && ScrollContentPresenter.ActualHeight > 0)
            {
                var cornerRadius = CornerRadius;
                if (cornerRadius != default)
                {
                    var geometry = new PathGeometry();
                    // The figure starts where the top-left arc ends, so the final arc closes the
                    // outline back at this point.
                    var figure = new PathFigure
                    {
                        StartPoint = new Point(CornerRadius.TopLeft, 0)
                    };
                    // Width and height include the presenter's margins, so the outline spans the
                    // presenter plus its margin area, starting at (0, 0).
                    var size = ScrollContentPresenter.ActualWidth + ScrollContentPresenter.Margin.Left + ScrollContentPresenter.Margin.Right;
                    var height = ScrollContentPresenter.ActualHeight + ScrollContentPresenter.Margin.Top + ScrollContentPresenter.Margin.Bottom;

                    // A corner is rounded only where no scrollbar is shown beside it (the
                    // presenter then reaches the border's corner); top-left is always kept.
                    var radius = new CornerRadius(
                        CornerRadius.TopLeft,
                        VerticalScrollBarVisibility != Visibility.Visible ? CornerRadius.TopRight : 0,
                        VerticalScrollBarVisibility != Visibility.Visible && HorizontalScrollBarVisibility != Visibility.Visible ? CornerRadius.BottomRight : 0,
                        HorizontalScrollBarVisibility != Visibility.Visible ? CornerRadius.BottomLeft : 0);

                    // Edges run clockwise (top, right, bottom, left), each stopping short of a
                    // corner by that corner's radius, and a clockwise arc rounds it; a zero radius
                    // leaves the corner square. Example: 200 x 100, radius 4 everywhere, only the
                    // vertical scrollbar visible gives radii (4, 0, 0, 4), so the path runs (4,0),
                    // (200,0), (200,100), (4,100), arc to (0,96), (0,4), arc back to (4,0).
                    figure.Segments.Add(new LineSegment() { Point = new Point(size - radius.TopRight, 0) });
                    if (radius.TopRight > 0)
                    {
                        figure.Segments.Add(new ArcSegment()
                        {
                            SweepDirection = SweepDirection.Clockwise,
                            Size = new Size(radius.TopRight, radius.TopRight),
                            Point = new Point(size, radius.TopRight)
                        });
                    }
                    figure.Segments.Add(new LineSegment() { Point = new Point(size, height - radius.BottomRight) });
                    if (radius.BottomRight > 0)
                    {
                        figure.Segments.Add(new ArcSegment()
                        {
                            SweepDirection = SweepDirection.Clockwise,
                            Size = new Size(radius.BottomRight, radius.BottomRight),
                            Point = new Point(size - radius.BottomRight, height)
                        });
                    }
                    figure.Segments.Add(new LineSegment() { Point = new Point(radius.BottomLeft, height) });
                    if (radius.BottomLeft > 0)
                    {
                        figure.Segments.Add(new ArcSegment()
                        {
                            SweepDirection = SweepDirection.Clockwise,
                            Size = new Size(radius.BottomLeft, radius.BottomLeft),
                            Point = new Point(0, height - radius.BottomLeft)
                        });
                    }
                    figure.Segments.Add(new LineSegment() { Point = new Point(0, radius.TopLeft) });
                    if (radius.TopLeft > 0)
                    {
                        figure.Segments.Add(new ArcSegment()
                        {
                            SweepDirection = SweepDirection.Clockwise,
                            Size = new Size(radius.TopLeft, radius.TopLeft),
                            Point = new Point(radius.TopLeft, 0)
                        });
                    }
                    geometry.Figures.Add(figure);
                    // The cache is replaced before the notification so bindings that re-read
                    // Output get the new geometry.
                    _outputCache = geometry;

                    RaisePropertyChanged("Output");
                }
            }
        }

        /// <summary>
        /// Static callback that hands the new value, or null if it is not a ScrollContentPresenter,
        /// to the instance's UpdateContentPresenter.
        /// </summary>
        private static void OnScrollContentPresenterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ScrollViewerContentPresenterClip).UpdateContentPresenter(e.NewValue as ScrollContentPresenter);
        }

    }
}

/*
 * Sizes its content to a fraction of its desired size along one axis, set by Slide and
 * SlideDirection, and clips drawing to the arranged bounds while the fraction is below 1. Changing
 * either property invalidates measure so the new size is applied on the next layout pass.
 */
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    public class C1SlideContentControl : ContentControl
    {
        /// <summary>
        /// Left and Right scale the width; Up and Down scale the height; the default is Down.
        /// </summary>
        public static readonly DependencyProperty SlideDirectionProperty =
            DependencyProperty.Register(nameof(SlideDirection), typeof(C1ExpandDirection), typeof(C1SlideContentControl), new PropertyMetadata(C1ExpandDirection.Down, (d, e) => (d as C1SlideContentControl).InvalidateMeasure()));

        public C1SlideContentControl()
        {
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        public C1ExpandDirection SlideDirection
        {
            get { return (C1ExpandDirection)this.GetValue(SlideDirectionProperty); }
            set { this.SetValue(SlideDirectionProperty, value); }
        }

        /// <summary>
        /// Default 1.0 means full size; the value is not clamped, so values above 1 enlarge the
        /// measured size.
        /// </summary>
        public static readonly DependencyProperty SlideProperty =
            DependencyProperty.Register(nameof(Slide), typeof(double), typeof(C1SlideContentControl), new PropertyMetadata(1.0, (d, e) => (d as C1SlideContentControl).InvalidateMeasure()));

        public double Slide
        {
            get { return (double)this.GetValue(SlideProperty); }
            set { this.SetValue(SlideProperty, value); }
        }

        /// <summary>
        /// Desired 200x100 with Slide 0.25 measures as 200x25 for Down and as 50x100 for Left.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var desiredsize = base.MeasureOverride(availableSize);
            return new Size(
                desiredsize.Width  * (SlideDirection == C1ExpandDirection.Left || SlideDirection == C1ExpandDirection.Right ? this.Slide : 1.0), 
                desiredsize.Height * (SlideDirection == C1ExpandDirection.Up   || SlideDirection == C1ExpandDirection.Down  ? this.Slide : 1.0)
                );
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            finalSize = base.ArrangeOverride(finalSize);
            // Below 1.0 the content can be larger than the arranged area, so the clip rectangle
            // matching the arranged size hides the overflow; at 1.0 or more the clip is removed.
            if (this.Slide < 1.0)
            {
                this.Clip = new System.Windows.Media.RectangleGeometry() { Rect = new Rect(0, 0, finalSize.Width, finalSize.Height) };
            }
            else
            {
                this.Clip = null;
            }
            return finalSize;
        }
    }
}

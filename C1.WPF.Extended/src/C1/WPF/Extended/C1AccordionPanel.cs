using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Extended
{
    /// <summary>
    /// Arranges the <see cref="C1AccordionItem"/> children. Expanded headers will fill the available width
    /// and their content will not overlap with the other headers. Collapsed headers fill the header-part 
    /// of the <see cref="C1Accordion"/> full content.
    /// </summary>
    public class C1AccordionPanel : Panel
    {
        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and
        /// determines a size for the <see cref="FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="availableSize">
        /// The available size that parent elements can give to child elements.
        /// When the <see cref="Fill"/> property is set to true and there is more space available
        /// than all of the <see cref="C1AccordionItem"/> 's require, the value will have the total
        /// this items fill.
        /// </param>
        protected override Size MeasureOverride(Size availableSize)
        {
            bool fill = Fill;

            double maxWidth = 0;
            double totalHeight = 0;

            // Unmap swaps width and height for Left and Right, so the rest of the method works as
            // if items stack vertically. Width is then the cross axis and height the stacking
            // axis. For example, 300x100 with Right becomes 100x300.
            availableSize = Unmap(availableSize);

            var availableHeight = availableSize.Height;

            // 1) Measurement for all collapsed items
            foreach (C1AccordionItem item in Children)
            {
                // Collapsed items are measured first so that the height they use is known before
                // the expanded items get the leftover.
                if (!item.IsExpanded)
                {
                    // Collapsed items gets measured with the full available width
                    Size itemAvailableSize = new Size(availableSize.Width, double.PositiveInfinity);
                    // The swap is its own inverse, so a second Unmap turns the logical size back
                    // into a physical one for the child.
                    item.Measure(Unmap(itemAvailableSize));
                    Size itemSize = Unmap(item.DesiredSize);
                    maxWidth = Math.Max(maxWidth, itemSize.Width);

                    totalHeight += itemSize.Height;
                    // This can go below zero when the collapsed headers need more than is
                    // available. It is clamped when it is offered to expanded items.
                    availableHeight -= itemSize.Height;
                }
            }

            // 2) Measurement for all expanded items
            foreach (C1AccordionItem item in Children)
            {
                if (item.IsExpanded)
                {
                    // With Fill on, each expanded item is offered the whole leftover height, which
                    // is not split between them. Without Fill, infinity lets the item report its
                    // natural size.
                    double itemAvailableHeight = fill ? Math.Max(0, availableHeight) : double.PositiveInfinity;
                    Size itemAvailableSize =
                        Unmap(new Size(availableSize.Width, itemAvailableHeight));
                    item.Measure(itemAvailableSize);
                    Size itemSize = Unmap(item.DesiredSize);
                    maxWidth = Math.Max(maxWidth, itemSize.Width);
                    totalHeight += itemSize.Height;
                }
            }

            // The logical width and height are swapped back to physical ones for the parent.
            return Unmap(new Size(maxWidth, totalHeight));
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a
        /// <see cref="FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            bool fill = Fill;

            double top = 0;

            finalSize = Unmap(finalSize);

            // 1) Calculate the total desired height used by the collapsed items
            double totalDesiredHeight = Children.Cast<C1AccordionItem>().Where(a => !a.IsExpanded)
                .Sum(GetDesiredHeight);

            // 2) Calculate the expanded items current height
            double expandedItemAvailableHeight = Math.Max(0, finalSize.Height - totalDesiredHeight);

            // Items are placed in Children order from offset 0. Up and Down both stack from the
            // top, and Left and Right both stack from the left.
            foreach (C1AccordionItem item in Children)
            {
                // Calculate the arrangement size for the current item
                double itemExpandedHeight = item.IsExpanded && fill
                    ? expandedItemAvailableHeight
                    : Unmap(item.DesiredSize).Height;
                Size itemArrangeSize = new Size(finalSize.Width, itemExpandedHeight);

                // Map turns the logical top offset into an X offset for horizontal directions.
                item.Arrange(new Rect(Map(new Point(0, top)), Unmap(itemArrangeSize)));

                top += itemArrangeSize.Height;
            }

            // The panel always claims the whole final size it was given.
            return Unmap(finalSize);
        }

        /// <summary>
        /// Map a size in order to respect the current <see cref="ExpandDirection"/> choosen.
        /// </summary>
        /// <param name="size">The size to map</param>
        /// <returns>The mapped size which respect the <see cref="ExpandDirection"/></returns>
        private Size Unmap(Size size)
        {
            // Down and Up keep the size as it is. Every other direction swaps width and height.
            if (ExpandDirection == C1ExpandDirection.Down || ExpandDirection == C1ExpandDirection.Up)
            {
                return size;
            }

            return new Size(size.Height, size.Width);
        }

        /// <summary>
        /// Map a point in order to respect the current <see cref="ExpandDirection"/> choosen.
        /// </summary>
        /// <param name="point">The point to map</param>
        /// <returns>The mapped point which respect the <see cref="ExpandDirection"/></returns>
        private Point Map(Point point)
        {
            if (ExpandDirection == C1ExpandDirection.Down || ExpandDirection == C1ExpandDirection.Up)
            {
                return point;
            }

            return new Point(point.Y, point.X);
        }

        /// <summary>
        /// Gets or sets a value indicates whether the <see cref="C1AccordionItem"/> currently expanded
        /// will fill the <see cref="C1Accordion"/> full content. The currently expanded width filling is
        /// limited to the available width delimited by the <see cref="C1Accordion"/> size.
        /// </summary>
        public bool Fill
        {
            get => (bool)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        static void OnFillChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1AccordionPanel panel = sender as C1AccordionPanel;
            var oldValue = (bool)args.OldValue;
            var newValue = (bool)args.NewValue;

            // Measuring again makes Arrange see the new fill mode.
            if (newValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the direction where the <see cref="C1AccordionItem"/> currently expanded will grow.
        /// </summary>
        public C1ExpandDirection ExpandDirection
        {
            get => (C1ExpandDirection)GetValue(ExpandDirectionProperty);
            set => SetValue(ExpandDirectionProperty, value);
        }

        static void OnExpandDirectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1AccordionPanel panel = sender as C1AccordionPanel;
            var oldValue = (C1ExpandDirection)args.OldValue;
            var newValue = (C1ExpandDirection)args.NewValue;

            if (newValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Identifies the Fill dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            nameof(Fill),
            typeof(bool),
            typeof(C1AccordionPanel),
            new PropertyMetadata(OnFillChanged));

        /// <summary>
        /// Identifies the ExpandDirection dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandDirectionProperty = DependencyProperty.Register(
            nameof(ExpandDirection),
            typeof(C1ExpandDirection),
            typeof(C1AccordionPanel),
            new PropertyMetadata(C1ExpandDirection.Down, OnExpandDirectionChanged));

        #region Helpers
            /// <summary>
            /// This is the desired height along the stacking axis, not the physical height.
            /// </summary>
            private double GetDesiredHeight(C1AccordionItem item)
            {
                return Unmap(item.DesiredSize).Height;
            }
        #endregion
    }
}

/*
 * Lays out children by docking each one against the left, top, right or bottom edge of the space
 * left by earlier children, in child order. The measure pass walks the children and adds up the
 * width and height they consume to report the panel's desired size. The arrange pass repeats the
 * walk with running left, top, right and bottom offsets, using the DesiredSize values that measure
 * produced. When LastChildFill is true the final child is not docked and gets all remaining space.
 * Changing LastChildFill or a child's Dock value invalidates measure so both passes run again.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF {
    [System.ComponentModel.LicenseProviderAttribute]
    public class C1DockPanel : System.Windows.Controls.Panel
    {
        /// <summary>
        /// Defaults to true, so the last child fills the leftover area unless the property is
        /// turned off.
        /// </summary>
        public static readonly DependencyProperty LastChildFillProperty = DependencyProperty.Register("LastChildFill", typeof(bool), typeof(C1DockPanel), new PropertyMetadata(true, new PropertyChangedCallback(OnLastChildFillChanged)));

        public static readonly DependencyProperty DockProperty = DependencyProperty.RegisterAttached("Dock", typeof(Dock), typeof(C1DockPanel), new PropertyMetadata(new PropertyChangedCallback(OnDockChanged)));

        public C1DockPanel()
        {
            CheckLicense();
        }

        private void CheckLicense()
        {
            C1.Util.Licensing.LicenseHelper.License(typeof(C1DockPanel), this);
        }

        /// <summary>
        /// Reads the child's Dock value and treats null as Left. Unlike GetDock, it does not check
        /// the element for null.
        /// </summary>
        private Dock GetDockValue(UIElement element)
        {
            object value = element.GetValue(DockProperty);
            if (value == null)
            {
                return Dock.Left;
            }
            return (Dock)value;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0d;
            double height = 0d;
            double usedWidth = 0d;
            double usedHeight = 0d;
            for (int i = 0; i < Children.Count; i++)
            {
                UIElement child = Children[i];
                if (child == null)
                {
                    continue;
                }
                // Each child is offered only the space earlier children have not used, clamped at
                // zero so an overfull panel never passes negative sizes.
                Size available = new Size(Math.Max(0d, availableSize.Width - usedWidth), Math.Max(0d, availableSize.Height - usedHeight));
                child.Measure(available);
                Size desired = child.DesiredSize;
                switch (GetDockValue(child))
                {
                    case Dock.Left:
                    case Dock.Right:
                        // A side-docked child sits below everything already docked top or bottom,
                        // so the height must fit that used height plus its own. For example, a
                        // 30-high top child then a 50-high left child gives 80.
                        height = Math.Max(height, usedHeight + desired.Height);
                        usedWidth += desired.Width;
                        break;
                    case Dock.Top:
                    case Dock.Bottom:
                        width = Math.Max(width, usedWidth + desired.Width);
                        usedHeight += desired.Height;
                        break;
                }
            }
            // The result must cover both the largest single span and the totals used along each
            // axis.
            width = Math.Max(width, usedWidth);
            height = Math.Max(height, usedHeight);
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            int count = Children.Count;
            // With LastChildFill set, the last index is left out of docking and receives the whole
            // remaining rectangle.
            int dockedCount = count - (LastChildFill ? 1 : 0);
            double left = 0d;
            double top = 0d;
            double right = 0d;
            double bottom = 0d;
            for (int i = 0; i < count; i++)
            {
                UIElement child = Children[i];
                if (child == null)
                {
                    continue;
                }
                Size desired = child.DesiredSize;
                // Starts from the remaining rectangle; docking then narrows it to the child's
                // desired width or height on one side.
                Rect rect = new Rect(left, top, Math.Max(0d, finalSize.Width - (left + right)), Math.Max(0d, finalSize.Height - (top + bottom)));
                if (i < dockedCount)
                {
                    switch (GetDockValue(child))
                    {
                        case Dock.Left:
                            left += desired.Width;
                            rect.Width = desired.Width;
                            break;
                        case Dock.Top:
                            top += desired.Height;
                            rect.Height = desired.Height;
                            break;
                        case Dock.Right:
                            right += desired.Width;
                            // Right and bottom offsets count in from the far edge. For example,
                            // with width 200, a second 40-wide right child lands at X 200 - 80 =
                            // 120.
                            rect.X = Math.Max(0d, finalSize.Width - right);
                            rect.Width = desired.Width;
                            break;
                        case Dock.Bottom:
                            bottom += desired.Height;
                            rect.Y = Math.Max(0d, finalSize.Height - bottom);
                            rect.Height = desired.Height;
                            break;
                    }
                }
                child.Arrange(rect);
            }
            // Reports the full final size however much of it the children used.
            return finalSize;
        }

        public bool LastChildFill
        {
            get { return (bool)GetValue(LastChildFillProperty); }
            set { SetValue(LastChildFillProperty, value); }
        }

        private static void OnLastChildFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1DockPanel panel = d as C1DockPanel;
            bool oldValue = (bool)e.OldValue;
            if ((bool)e.NewValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }

        public static Dock GetDock(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Dock)element.GetValue(DockProperty);
        }

        public static void SetDock(DependencyObject element, Dock value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(DockProperty, value);
        }

        private static void OnDockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a FrameworkElement whose visual parent is a C1DockPanel causes a re-layout, and
            // only when the value actually changes.
            FrameworkElement element = d as FrameworkElement;
            if (element != null)
            {
                C1DockPanel panel = VisualTreeHelper.GetParent(element) as C1DockPanel;
                if (panel != null && !object.Equals(e.OldValue, e.NewValue))
                {
                    panel.InvalidateMeasure();
                }
            }
        }
    }
}

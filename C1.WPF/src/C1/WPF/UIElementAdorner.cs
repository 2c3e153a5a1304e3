using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// An adorner that shows one element over the whole adorned element, for example a drag
    /// canvas over a window's adorner layer. Dispose detaches the element so that it can be shown
    /// by another adorner later.
    /// </summary>
    internal sealed class UIElementAdorner : Adorner, IDisposable
    {
        private UIElement _child;

        public UIElementAdorner(UIElement adornedElement, UIElement child)
            : base(adornedElement)
        {
            _child = child;
            AddVisualChild(child);
        }

        protected override int VisualChildrenCount
        {
            get { return _child != null ? 1 : 0; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (_child == null || index != 0)
                throw new ArgumentOutOfRangeException("index");
            return _child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var size = AdornedElement.RenderSize;
            if (_child != null)
                _child.Measure(size);
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_child != null)
                _child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        public void Dispose()
        {
            if (_child != null)
            {
                RemoveVisualChild(_child);
                _child = null;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Visual-tree walks and typed bindings for framework elements.
    /// </summary>
    internal static class FrameworkElementEx
    {
        /// <summary>
        /// Yields the framework elements above <paramref name="element"/> in the visual tree,
        /// nearest first, and the element itself first when <paramref name="includeSelf"/> is set.
        /// Visuals that are not framework elements are passed over. A null element yields nothing.
        /// </summary>
        public static IEnumerable<FrameworkElement> GetParents(this FrameworkElement element, bool includeSelf = false)
        {
            return UIElementEx.GetParents(element, includeSelf, false).OfType<FrameworkElement>();
        }

        /// <summary>
        /// Yields the direct visual children of <paramref name="element"/> that are of type T.
        /// </summary>
        public static IEnumerable<T> GetChildren<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
                yield break;
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i) as T;
                if (child != null)
                    yield return child;
            }
        }

        /// <summary>
        /// Binds <paramref name="dp"/> of <paramref name="target"/> to the property of
        /// <paramref name="source"/> that <paramref name="expr"/> names, through an optional converter.
        /// </summary>
        public static void SetBinding<T>(FrameworkElement target, DependencyProperty dp, T source, Expression<Func<T, object>> expr, IValueConverter converter)
        {
            var binding = new Binding
            {
                Source = source,
                Path = new PropertyPath(ObjectEx.GetPropertyPath(expr)),
                Converter = converter
            };
            target.SetBinding(dp, binding);
        }
    }
}

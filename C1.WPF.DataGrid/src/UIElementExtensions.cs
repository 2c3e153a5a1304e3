/*
 * Two visual helpers. One climbs to the top of an element's visual tree and reports whether that
 * root's logical parent is a Popup. The other counts null or the shared Brushes.Transparent
 * instance as transparent, matching by reference because brushes inherit reference equality from
 * DependencyObject.
 */
using System;
using System.Windows;
using System.Windows.Media;

internal static class UIElementExtensions
{
	public static bool IsInPopup(this UIElement element)
	{
		if (element == null)
		{
			return false;
		}
		DependencyObject dependencyObject = element;
		// Popup content is hosted in a separate visual tree, so the walk ends at that tree's root
		// rather than at the window.
		while (VisualTreeHelper.GetParent(dependencyObject) != null)
		{
			dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
		}
		FrameworkElement frameworkElement = dependencyObject as FrameworkElement;
		return frameworkElement != null && frameworkElement.Parent is System.Windows.Controls.Primitives.Popup;
	}

	public static bool IsTransparentBrush(Brush brush)
	{
		return brush == null || brush.Equals(Brushes.Transparent);
	}
}

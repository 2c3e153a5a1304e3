/*
 * Attaches an IC1ContextMenu to any UIElement through the ContextMenu attached property and opens
 * it on a right-tap. When the property changes, the callback unhooks the old menu's tap handler
 * and wires the new one: the menu is stored in the internal ContextMenuObject property, a
 * C1TapHelper raises RightTapped, and the tap shows the menu at the tap position. When the owning
 * FrameworkElement loads, a menu that has no visual parent yet is inserted into a nearby Panel so
 * it can appear in the visual tree.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using System.Windows.Controls;

namespace C1.WPF
{
    public static class C1ContextMenuService
    {
        /// <summary>
        /// Public attached property set by callers; its change callback does all the wiring, so
        /// setting it alone is enough to enable the menu.
        /// </summary>
        public static readonly DependencyProperty ContextMenuProperty;

        /// <summary>
        /// Holds the menu that is actually wired to the element; ShowContextMenu and
        /// ClearContextMenu read this rather than the public property.
        /// </summary>
        internal static readonly DependencyProperty ContextMenuObjectProperty;

        /// <summary>
        /// Keeps the C1TapHelper created for the element so its RightTapped handler can be removed
        /// later.
        /// </summary>
        internal static readonly DependencyProperty TapHelperProperty;

        public static IC1ContextMenu GetContextMenu(DependencyObject element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            return (IC1ContextMenu)element.GetValue(C1ContextMenuService.ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, IC1ContextMenu value)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            element.SetValue(C1ContextMenuService.ContextMenuProperty, value);
        }

        static C1ContextMenuService()
        {
            ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(IC1ContextMenu), typeof(C1ContextMenuService), new PropertyMetadata(null, new PropertyChangedCallback(OnContextMenuPropertyChanged)));
            ContextMenuObjectProperty = DependencyProperty.RegisterAttached("ContextMenuObject", typeof(IC1ContextMenu), typeof(C1ContextMenuService), null);
            TapHelperProperty = DependencyProperty.RegisterAttached("TapHelper", typeof(C1TapHelper), typeof(C1ContextMenuService), null);
        }

        private static void OnContextMenuPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Throws InvalidCastException if the property is attached to a DependencyObject that
            // is not a UIElement.
            var uiElement = (UIElement)obj;
            var contextMenu = e.NewValue as IC1ContextMenu;

            if (e.OldValue != null)
                ClearContextMenu(uiElement);

            if (contextMenu != null)
                SetContextMenu(uiElement, contextMenu);
        }

        private static void SetContextMenu(UIElement uiElement, IC1ContextMenu contextMenu)
        {
            
            uiElement.SetValue(ContextMenuObjectProperty, contextMenu);
            C1TapHelper tapHelper = new C1TapHelper(uiElement, false);
            tapHelper.RightTapped += OuterElementMouseUp;
            uiElement.SetValue(C1ContextMenuService.TapHelperProperty, tapHelper);
            FrameworkElement fe= uiElement as FrameworkElement;
            if (fe != null && contextMenu!=null)
            {
                contextMenu.PlacementTarget = fe;
                // The lambda casts the menu to FrameworkElement when Loaded fires, so the menu
                // must be a FrameworkElement for the Loaded path to work.
                fe.Loaded += (o, e) => OnFrameworkElementLoaded(o, e, (FrameworkElement)contextMenu);
            }
        }

        private static void ClearContextMenu(UIElement uiElement)
        {
            // Returns early when no menu was ever wired, so the tap helper is read only after
            // SetContextMenu has stored one.
            if (uiElement.GetValue(ContextMenuObjectProperty) == null)
                return;
            (uiElement.GetValue(TapHelperProperty) as C1TapHelper).RightTapped -= OuterElementMouseUp;
        }

        private static void OuterElementMouseUp(object sender, C1TappedEventArgs e)
        {
            FrameworkElement FE = (FrameworkElement)sender;
            // The position is relative to the tapped element; with no event args the menu opens at
            // (0,0).
            Point position = e != null && FE != null ? e.GetPosition(FE) : new Point();
            ShowContextMenu(FE, position);
        }

        private static void ShowContextMenu(FrameworkElement element, Point position)
        {
            // A tap on an element that has been detached from the visual tree is ignored rather
            // than opening a menu.
            if (element == null || VisualTreeHelper.GetParent(element) == null)
                return;
            if (!PlatformIndependent.IsInVisualTree(element))
                return;
            IC1ContextMenu dep = element.GetValue(ContextMenuObjectProperty) as IC1ContextMenu;
            if (dep == null)
                return;
            dep.Show(element, position);
        }

        private static void OnFrameworkElementLoaded(object sender, RoutedEventArgs e, FrameworkElement menu)
        {
            FrameworkElement root = menu;
            // Loaded can fire more than once; if the menu already has a parent, it is not added
            // again.
            if (VisualTreeHelper.GetParent(root) != null)
                return;
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            // The host panel is searched in order: the element itself, then its first descendant
            // Panel, then its nearest ancestor Panel.
            Panel target = element as Panel;
            if (target == null)
                target = element.GetChildren<Panel>().FirstOrDefault<Panel>();
            if (target == null)
                target = element.GetAllParents().FirstOrDefault<FrameworkElement>(fe => fe is Panel) as Panel;
            if (target == null)
                return;
            try
            {
                // Any failure to add the menu, for example when the panel rejects the child, is
                // swallowed and leaves the menu unhosted.
                target.Children.Add(root);
            }
            catch
            {
            }
        }
    }
}

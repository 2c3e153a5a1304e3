using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace C1.Util
{
    /// <summary>
    /// Stateless helpers shared by the grid; the only static state is the per-type dependency
    /// property cache.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Returns the thickness with empty values - new Thickness(0.0).
        /// </summary>
        public static Thickness ThicknessEmpty
        {
            get { return _thicknessEmpty; }
        }
        private static Thickness _thicknessEmpty = new Thickness(0.0);

        /// <summary>
        /// Translucent solid color brush (<see cref="SolidColorBrush"/> with Color = Colors.Transparent).
        /// </summary>
        public static Brush TransparentBrush
        {
            // Each get returns a new brush, so callers may modify or freeze it without affecting
            // other users.
            get { return new SolidColorBrush(Colors.Transparent); }
        }

        /// <summary>
        /// Semi-transparent black solid color brush.
        /// </summary>
        public static Brush OpaqueBrush
        {
            get { return new SolidColorBrush(_opaqueColor); }
        }
        private static Color _opaqueColor = Color.FromArgb(0x80, 0x00, 0x00, 0x00);

        /// <summary>
        /// White solid color brush.
        /// </summary>
        public static Brush WhiteBrush
        {
            get { return new SolidColorBrush(Colors.White); }
        }

        /// <summary>
        /// Black solid color brush.
        /// </summary>
        public static Brush BlackBrush
        {
            get { return new SolidColorBrush(Colors.Black); }
        }

        /// <summary>
        /// Error brush.
        /// </summary>
        public static Brush ErrorBrush
        {
            get { return new SolidColorBrush(_errorColor); }
        }
        private static Color _errorColor = Color.FromArgb(255, 220, 0, 12);

        /// <summary>
        /// Returns blue brush.
        /// </summary>
        public static Brush BlueBrush
        {
            // A new brush is built on every call, so two results are never the same instance.
            get { return new SolidColorBrush(Color.FromArgb(0xff, 100, 150, 200)); }
        }

        /// <summary>
        /// Creates the polygon by values.
        /// </summary>
        /// <param name="brush">The fill brush.</param>
        /// <param name="values">The points values.</param>
        /// <returns></returns>
        public static Polygon CreatePolygon(Brush brush, params double[] values)
        {
            Polygon polygon = new Polygon();
            polygon.VerticalAlignment = VerticalAlignment.Center;
            polygon.Margin = new Thickness(6.0, 2.0, 6.0, 2.0);
            // A null brush falls back to the semi-transparent black brush.
            polygon.Fill = brush != null ? brush : Util.OpaqueBrush;
            polygon.Points = new PointCollection();
            // Values are read as x,y pairs; a trailing odd value is ignored, so {0,0, 8,0, 4}
            // yields two points.
            for (int i = 0; i < values.Length - 1; i += 2)
            {
                polygon.Points.Add(new Point(values[i], values[i + 1]));
            }
            return polygon;
        }

        /// <summary>
        /// Gets the position of a mouse event relative to the element; returns an empty point for other events.
        /// </summary>
        public static Point GetPosition(RoutedEventArgs e, UIElement element)
        {
            var mouseEvent = e as MouseEventArgs;
            if (mouseEvent != null)
            {
                return mouseEvent.GetPosition(element);
            }
            // Non-mouse events give (0,0), which cannot be told apart from a real mouse position
            // at the origin.
            return new Point();
        }

        /// <summary>
        /// Enumerates all descendants of specified type.
        /// </summary>
        /// <typeparam name="T">The descendant element type.</typeparam>
        /// <param name="e">The element to start search from.</param>
        /// <returns>Elements.</returns>
        public static IEnumerable<T> GetChildrenOfType<T>(DependencyObject e) where T : DependencyObject
        {
            if (e != null)
            {
                // Depth-first, pre-order: a child is yielded before its own descendants. The start
                // element itself is never yielded.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(e); i++)
                {
                    var child = VisualTreeHelper.GetChild(e, i);
                    if (child != null && child is T)
                        yield return (T)child;
                    foreach (T childrenChild in GetChildrenOfType<T>(child))
                        yield return childrenChild;
                }
            }
        }

        /// <summary>
        /// Gets itself or children of specified type.
        /// </summary>
        /// <typeparam name="T">The element type.</typeparam>
        /// <param name="e">The element to start from.</param>
        /// <returns>Element.</returns>
        public static T GetFirstChildOfType<T>(FrameworkElement e) where T : DependencyObject
        {
            // The element itself wins over any descendant of the same type.
            T self = e as T;
            if (self != null)
                return self;
            foreach (T child in GetChildrenOfType<T>(e))
            {
                return child;
            }
            return default(T);
        }

        /// <summary>
        /// Returns first parent of specified type.
        /// </summary>
        /// <typeparam name="T">Parent element type.</typeparam>
        /// <param name="e"></param>
        /// <returns>Element or default.</returns>
        public static T GetParentOfType<T>(DependencyObject e) where T : DependencyObject
        {
            while (e != null)
            {
                // The parent is taken before the test, so the start element is never returned even
                // when it is a T.
                e = VisualTreeHelper.GetParent(e);
                if (e is T)
                {
                    return (T)e;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Determines whether specified type is a primitive type.
        /// </summary>
        public static bool IsPrimitive(Type t)
        {
            // String and Decimal are added because Type.IsPrimitive is false for both.
            return t != null && (t == typeof (String)|| t == typeof(Decimal) || t.IsPrimitive);
        }

        /// <summary>
        /// Returns boolean value indicating whether the element itself or any of its descendats has the logical keyboard focus.
        /// </summary>
        /// <param name="e">Framework element, to look for keyboard focus.</param>
        /// <returns>Boolean value indicating whether the element itself or any of its descendats has the keyboard focus.</returns>
        public static bool ContainsFocus(FrameworkElement e)
        {
            // No focused element in this element's focus scope means nothing inside it can hold
            // focus.
            if (FocusManager.GetFocusedElement(FocusManager.GetFocusScope(e)) == null)
            {
                return false;
            }

            FrameworkElement fe = Keyboard.FocusedElement as FrameworkElement;

            // Walks up the visual tree from the keyboard-focused element until it reaches e or
            // runs out of parents.
            while (fe != null && fe != e)
            {

                // Popup content sits in a separate visual tree, so any focus within a popup counts
                // as contained.
                if (IsPopup(fe))
                    return true;

                fe = VisualTreeHelper.GetParent(fe) as FrameworkElement;
            }

            return fe == e;
        }

        private static bool IsPopup(FrameworkElement a)
        {
            FrameworkElement fe = a;

            while (fe != null)
            {
                if (fe is System.Windows.Controls.Primitives.Popup)
                    return true;

                // Uses the logical parent here, which reaches the Popup that owns the content when
                // the visual parent does not.
                fe = fe.Parent as FrameworkElement;
            }

            return false;
        }

        public static Binding CloneBinding(Binding b)
        {
            var n = new Binding();

            // Copies every readable and writable property, but only where it differs from a new
            // Binding's default, so unset values stay unset.
            foreach (var pi in typeof(Binding).GetProperties())
            {
                if (pi.CanRead && pi.CanWrite)
                {
                    try
                    {
                        var v = pi.GetValue(b, null);
                        if (!object.Equals(v, pi.GetValue(n, null)))
                        {
                            pi.SetValue(n, v, null);
                        }
                    }
                    catch {}
                }
            }
            return n;
        }

        public static void SetBindingValidation(Binding b, bool validate)
        {
            b.NotifyOnValidationError   = validate;
            b.ValidatesOnExceptions     = validate;
            b.ValidatesOnDataErrors     = validate;
        }

        /// <summary>
        /// Finds data-bound dependency properties under this element (top level), 
        /// returns first BindingExpression found and sets (out) the target element and DP.
        /// If there are TWO-Way bindings found, returns ONLY them. Otherwise, returns first expression.
        /// You must call BindingExpression.UpdateSource to push current value to the db.
        /// If no bindings found, null is returned.
        /// </summary>
        public static BindingExpression GetBindingExpression(
            FrameworkElement e, out FrameworkElement child, out DependencyProperty dp)
        {
            child = null;
            dp = null;
            // First pass accepts only two-way bindings, second pass accepts any mode, so a two-way
            // binding always wins when one exists.
            foreach (bool twoWay in new bool[] { true, false })
            {
                // Only descendants are searched; bindings on e itself are never found.
                foreach (var fe in GetChildrenOfType<FrameworkElement>(e))
                {
                    foreach (var dependencyProperty in GetAllDependencyProperties(fe.GetType()))
                    {
                        try
                        {
                            // Any exception from one property is swallowed so the search carries
                            // on with the next.
                            var expr = fe.GetBindingExpression(dependencyProperty);
                            if (expr != null)
                            {
                                var meta = dependencyProperty.GetMetadata(fe) as FrameworkPropertyMetadata;
                                if (!twoWay || expr.ParentBinding.Mode == BindingMode.TwoWay
                                    || (expr.ParentBinding.Mode == BindingMode.Default && meta != null && meta.BindsTwoWayByDefault))
                                {
                                    child = fe;
                                    dp = dependencyProperty;
                                    return expr;
                                }
                            }
                        }
                        catch
                        {
                            
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Cache of public static dependency property fields per type. Not thread-safe, so it must
        /// be used from the UI thread only.
        /// </summary>
        private static Dictionary<Type, IList<DependencyProperty>> _depPropsForTypes 
            = new Dictionary<Type, IList<DependencyProperty>>();

        static IList<DependencyProperty> GetAllDependencyProperties(Type t)
        {
            if (_depPropsForTypes.ContainsKey(t))
            {
                return _depPropsForTypes[t];
            }
            var result = new List<DependencyProperty>();
            // The list is cached before it is filled; an exception while filling leaves a partial
            // list cached for that type.
            _depPropsForTypes.Add(t, result);
            foreach (var fieldInfo in
                t.GetFields(System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.FlattenHierarchy
                    | System.Reflection.BindingFlags.Static))
            {
                // FlattenHierarchy includes inherited static fields, so base-class properties such
                // as Width are found too.
                var dp = fieldInfo.GetValue(null) as DependencyProperty;
                if (dp != null)
                {
                    result.Add(dp);
                }
            }
            return result;
        }

        /// <summary>
        /// Finds bindings under this element and initiates source update.
        /// </summary>
        /// <param name="e">Framework element that has binding expression.</param>
        /// <returns>Returns true is UpdateSource is called on a binding; false otherwise.</returns>
        public static bool UpdateBindingSource(FrameworkElement e)
        {
            FrameworkElement child;
            DependencyProperty dp;
            var bindingExpr = GetBindingExpression(e, out child, out dp);
            if (bindingExpr != null)
            {
                bindingExpr.UpdateSource();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns value from first predefined binding expression.
        /// </summary>
        /// <param name="e">The element to get value from.</param>
        /// <returns></returns>
        public static object GetValueFromBindings(FrameworkElement e)
        {
            FrameworkElement child;
            DependencyProperty dp;
            if (GetBindingExpression(e, out child, out dp) == null)
            {
                return null;
            }
            // Reads the current target value, which may differ from the source until UpdateSource
            // runs.
            return child.GetValue(dp);
        }

        /// <summary>
        /// Removes bindings from the children of this element. 
        /// </summary>
        /// <param name="e">Parent element.</param>
        public static void CancelBindings(FrameworkElement e)
        {
            foreach (var child in GetChildrenOfType<FrameworkElement>(e))
            {
                var properties = GetAllDependencyProperties(child.GetType());
                for (int i = 0; i < properties.Count; i++)
                {
                    if (child.GetBindingExpression(properties[i]) != null)
                    {
                        // ClearValue drops the binding together with any local value on that
                        // property.
                        child.ClearValue(properties[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Positions the popup for its PlacementTarget.
        /// </summary>
        /// <param name="popup">The popup.</param>
        /// <param name="owner">Popup's owner.</param>
        public static void PositionPopup(System.Windows.Controls.Primitives.Popup popup, FrameworkElement owner)
        {
            popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            popup.PlacementTarget = owner;
        }

        /// <summary>
        /// Gets an equivalent culture for the specified xml:lang value.
        /// </summary>
        /// <param name="lang">XML Language value.</param>
        /// <returns>An equivalent .NET culture.</returns>
        public static System.Globalization.CultureInfo GetEquivalentCulture(XmlLanguage lang)
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // When the tag matches the current culture, CurrentCulture is kept and no conversion
            // is attempted.
            if (lang != null && !lang.IetfLanguageTag.Equals(culture.IetfLanguageTag, StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // Throws for tags with no matching .NET culture; in that case the current
                    // culture is returned.
                    culture = lang.GetEquivalentCulture();
                }
                catch
                {
                    //cannot get culture, but suppress
                }
            }
            return culture;
        }

        /// <summary>
        /// Sets focus onto specified control.
        /// </summary>
        public static bool SetFocus(System.Windows.Controls.Control ctl)
        {
            return ctl.Focus();
        }
    }
}

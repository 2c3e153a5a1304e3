/*
 * Extension and helper methods for WPF elements: walking visual, logical and popup parent chains,
 * detaching elements, computing the unclipped area of an element, building bindings from lambda
 * expressions, scrolling a ScrollViewer to a rectangle, and small geometry, matrix,
 * character-width and conversion helpers. Parent walks feed GetVisualStateGroup,
 * GetAccumulatedClip and the ranged InvalidateVisualTree overload, while downward walks drive the
 * recursive invalidation methods, GetItemsHost and FindFirstChild. The methods keep no state of
 * their own and work only on what is passed in. The two ScrollIntoView overloads work as a pair:
 * the element overload turns the element's bounds into content coordinates and hands them to the
 * rectangle overload.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Automation;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
    /// <summary>
    /// Extension methods.
    /// </summary>
    public static partial class Extensions
    {
        /// <summary>
        /// Finds the parent of the specified type.
        /// </summary>
        /// <typeparam name="T">The parent type.</typeparam>
        /// <param name="elem">The child element.</param>
        /// <returns>The parent of the find.</returns>
        /// <remarks>If the parent is missing, null will be returned.</remarks>
        public static T FindParent<T>(this FrameworkElement elem)
            where T : FrameworkElement
        {
            // Takes the first element GetParents() yields that is a T; FirstOrDefault gives null
            // when none is, and the as cast then also yields null.
            return elem.GetParents().FirstOrDefault(e => e is T) as T;
        }

        /// <summary>
        /// Gets all the parents of the specified element.
        /// </summary>
        /// <param name="elem">The child element.</param>
        /// <returns>The parents of the element.</returns>
        public static IEnumerable<FrameworkElement> GetAllParents(this FrameworkElement elem)
        {
            return elem.GetParents(false);
        }

        /// <summary>
        /// Gets the visual state group whose name is <paramref name="groupName"/>.
        /// Visual state group is a state stored in the root element of its content or first parent that contains the state.
        /// </summary>
        /// <param name="root">The root element.</param>
        /// <param name="groupName">The visual state group's name.</param>
        /// <returns>Returns a <see cref="VisualStateGroup"/> objects that represents the visual state group.</returns>
        public static VisualStateGroup GetVisualStateGroup(this FrameworkElement root, string groupName)
        {
            // Searches each element GetParents(true) yields, in order, and returns the first group
            // named groupName, so a group on an earlier element wins over one further along.
            foreach (var r in root.GetParents(true))
            {
                foreach (var o in VisualStateManager.GetVisualStateGroups(r))
                    if (o is VisualStateGroup vs && vs.Name == groupName)
                        return vs;
            }

            return null;
        }

        /// <summary>
        /// Collects current and its visual ancestors, with current as the first entry. When the
        /// visual tree ends at an element that is the child of an open Popup, the walk jumps to the
        /// Popup's Parent and continues, so popup content is linked back to the tree that owns the
        /// popup. A closed popup, or a top element that is not in a Popup, ends the list.
        /// </summary>
        internal static List<FrameworkElement> GetParentsPopup(this FrameworkElement current)
        {
            List<FrameworkElement> result = new List<FrameworkElement>();
            while (current != null)
            {
                result.Add(current);
                
                // GetParent gives null at a visual root, and the as cast gives null for a parent
                // that is not a FrameworkElement; both cases fall through to the popup check
                // below.
                var p = (VisualTreeHelper.GetParent(current) as FrameworkElement); 

                if (p != null)
                {
                    current = p;
                }
                else
                {
                    // Popup content has no visual parent, so the open Popup is reached through the
                    // logical Parent; if popup.Parent is null, current becomes null and the loop
                    // ends.
                    if (current.Parent is Popup popup && popup.IsOpen)
                        current = (FrameworkElement)popup.Parent;
                    else
                        break;
                }
            }
            return result;
        }

		/// <summary>
		/// Detaches elem from its visual parent in the way that parent's type requires: removing it
		/// from a Panel's Children or an ItemsControl's Items, clearing a ContentControl's or
		/// ContentPresenter's Content, nulling a Popup's Child, or giving a Border a new empty
		/// Border as its child. A null element, or one with no visual parent, is left alone; any
		/// other parent type throws ArgumentException.
		/// </summary>
		internal static void RemoveFromParent(this FrameworkElement elem)
        {
            if (elem == null) return;

            var parent = VisualTreeHelper.GetParent(elem);
            if (parent == null) return;

            if (parent is Panel)
                (parent as Panel).Children.Remove(elem);
            else if (parent is ContentControl)
                (parent as ContentControl).Content = null;
			else if (parent is ContentPresenter)
				(parent as ContentPresenter).Content = null;
            else if (parent is ItemsControl)
                (parent as ItemsControl).Items.Remove(elem);
            else if (parent is Border)
                (parent as Border).Child = new Border();
            else if (parent is Popup)
                (parent as Popup).Child = null;
            else
                throw new ArgumentException(string.Format("Cannot remove an element from a {0}", elem.Parent.GetType().Name));
        }

        /// <summary>
        /// Computes the part of element left after clipping, as a rectangle relative to location.
        /// It starts from the root visual's full size and intersects it with the Clip bounds,
        /// layout clip and render size of element and each ancestor from GetParentsPopup, each
        /// rectangle first moved by that ancestor's offset from the chain's last element.
        /// </summary>
        internal static Rect GetAccumulatedClip(this FrameworkElement element, Point location, Predicate<FrameworkElement> clipParentRenderSize = null)
        {
            var root = element.C1GetRootVisual() as FrameworkElement;
            var accumClip = new Rect(0, 0, root.ActualWidth, root.ActualHeight);

            // Intersects accumClip with clip moved by local; clip is a struct copy, so moving it
            // leaves the caller's rectangle unchanged. Right and bottom are read before X and Y
            // are raised because Rect.Right and Bottom depend on X and Y. Example: accumClip
            // (0,0,200,100) and clip (50,50,300,300) at local (0,0) give right 200, bottom 100 and
            // a result of (50,50,150,50); rectangles that do not overlap clamp to zero width or
            // height.
            Action<Rect, Point> calculate = (clip, local) =>
            {
                clip.X += local.X;
                clip.Y += local.Y;

                var right = Math.Min(accumClip.Right, clip.Right);
                var bottom = Math.Min(accumClip.Bottom, clip.Bottom);

                accumClip.X = Math.Max(accumClip.X, clip.X);
                accumClip.Y = Math.Max(accumClip.Y, clip.Y);
                accumClip.Width = Math.Max(right - accumClip.X, 0);
                accumClip.Height = Math.Max(bottom - accumClip.Y, 0);
            };

            // Element itself comes first; the last entry is the top of the chain and is the common
            // coordinate space for every offset below.
            var parents = element.GetParentsPopup();

            foreach (var parent in parents)
            {
                // Origin of this ancestor in the space of the chain's last element, used to move
                // its local clip rectangles into that space.
                var pt = parent.C1TransformToVisual(parents.Last()).Transform(new Point());

                if (parent.Clip != null)
                    calculate(parent.Clip.Bounds, pt);

                var clipGeometry = LayoutInformation.GetLayoutClip(parent);
                if (clipGeometry != null)
                    calculate(clipGeometry.Bounds, pt);

                // With no predicate every ancestor's render size clips; a predicate returning
                // false for an ancestor leaves that ancestor's size out of the intersection.
                if (clipParentRenderSize == null || clipParentRenderSize(parent))
                    calculate(new Rect(0, 0, parent.RenderSize.Width, parent.RenderSize.Height), pt);
            }

            // Moves the result into location-relative coordinates; the width and height
            // expressions reduce to accumClip.Width and Height. Example: accumClip (10,20,100,50)
            // with location (30,30) gives (-20,-10,100,50).
            Rect r = new Rect();
            r.X = accumClip.X - location.X;
            r.Y = accumClip.Y - location.Y;
            r.Width = (accumClip.Width + accumClip.X - location.X) - r.X;
            r.Height = (accumClip.Height + accumClip.Y - location.Y) - r.Y;
            return r;
        }

        /// <summary>
        /// Finds element's origin in root-visual coordinates and passes it as location, so the
        /// result is relative to the element itself.
        /// </summary>
        internal static Rect GetAccumulatedClip(this FrameworkElement element, Predicate<FrameworkElement> clipParentRenderSize = null)
        {
            Point location = default(Point);
            try
            {
                location = element.C1TransformToVisual(element.C1GetRootVisual()).Transform(new Point(0, 0));
            }
            catch (ArgumentException)
            {
                // The transform to the root threw ArgumentException; an empty default Rect is
                // returned instead of a clip.
                return default(Rect);
            }

            return element.GetAccumulatedClip(location, clipParentRenderSize);
        }

        /// <summary>
        /// Binds element's IsInputMethodEnabled and PreferredImeState attached properties to the
        /// same properties on source, so element follows source's input method settings. A new
        /// Binding object is built for the second property, as WPF does not allow a Binding to be
        /// changed once it is in use.
        /// </summary>
        internal static void BindInputMethodProperties(this FrameworkElement element, FrameworkElement source)
        {
            var binding = new Binding();
            binding.Source = source;
            binding.Path = new PropertyPath(InputMethod.IsInputMethodEnabledProperty);
            element.SetBinding(InputMethod.IsInputMethodEnabledProperty, binding);

            binding = new Binding();
            binding.Source = source;
            binding.Path = new PropertyPath(InputMethod.PreferredImeStateProperty);
            element.SetBinding(InputMethod.PreferredImeStateProperty, binding);
        }

        internal static System.Windows.Size ActualSize(this FrameworkElement element)
        {
            return new Size(element.ActualWidth, element.ActualHeight);
        }

        /// <summary>
        /// Set a group of properties of an element to the values defined in a Style.
        /// The Style is assumed to contain explicit values rather than resources.
        /// This allows to apply a temporary style without changing the styles or style resources attached to the element.
        /// </summary>
        internal static void ApplyStyle(this FrameworkElement element, Style style)
        {
            // OfType skips entries in Setters that are not a Setter, such as event setters. Values
            // are set as local values, so they take precedence over style and template values on
            // element until they are cleared.
            foreach (Setter setter in style.Setters.OfType<Setter>())
            {
                object value = setter.Value;
                // A DoubleCollection is copied value by value so each element receives its own
                // collection rather than the instance held by the style's setter.
                if(setter.Value is DoubleCollection)
                {
                    DoubleCollection copy = new DoubleCollection();
                    foreach(double dnum in setter.Value as DoubleCollection)
                    {
                        copy.Add(dnum);
                    }
                    value = copy;
                }
                element.SetValue(setter.Property, value);
            }
        }
        /// <summary>
        /// Fills binding for fluent use: Source becomes source, Path is the property path
        /// ObjectEx.GetPropertyPath reads from expr, and Converter is replaced only when one is
        /// given, so passing null keeps an existing converter. Returns the same binding.
        /// </summary>
        internal static Binding From<T>(this Binding binding, T source, Expression<Func<T, object>> expr, IValueConverter converter = null)
        {
            binding.Source = source;
            binding.Path = new PropertyPath(ObjectEx.GetPropertyPath(expr));
            if(converter != null)
            {
                binding.Converter = converter;
            }
            return binding;
        }
        /// <summary>
        /// Sets only the Path; with no Source set, the binding resolves against the target's
        /// DataContext unless a source is set later.
        /// </summary>
        internal static Binding From<T>(this Binding binding, Expression<Func<T, object>> expr)
        {
            binding.Path = new PropertyPath(ObjectEx.GetPropertyPath(expr));
            return binding;
        }
        /// <summary>
        /// Convert a given binding path to a strongly-typed representation using the lambda expression in the parameter.
        /// This is used to expose the backing properties, allowing for run-time checking.  This is especially useful
        /// with the CollectionViews as they wrap a concrete object (i.e., Apple).  Without this binding, a binding exception
        /// would occur when setting up the binding because the path does not exist as a property.
        /// </summary>
        /// <see href="http://www.codeproject.com/KB/cs/Strongly_Typed_Databinding.aspx"/>
        public static void SetBinding<T>(this FrameworkElement target, DependencyProperty dp, T source, Expression<Func<T, object>> expr)
        {
            // Same as the overload below with no converter; both forward to
            // FrameworkElementEx.SetBinding.
            FrameworkElementEx.SetBinding(target, dp, source, expr, null);
        }

        /// <summary>
        /// Convert a given binding path to a strongly-typed representation using the lambda expression in the parameter.
        /// This is used to expose the backing properties, allowing for run-time checking.  This is especially useful
        /// with the CollectionViews as they wrap a concrete object (i.e., Apple).  Without this binding, a binding exception
        /// would occur when setting up the binding because the path does not exist as a property.
        /// </summary>
        /// <see href="http://www.codeproject.com/KB/cs/Strongly_Typed_Databinding.aspx"/>
        public static void SetBinding<T>(this FrameworkElement target, DependencyProperty dp, T source, Expression<Func<T, object>> expr, IValueConverter converter)
        {
            FrameworkElementEx.SetBinding(target, dp, source, expr, converter);
        }

        /// <summary>
        /// Calls InvalidateMeasure on target and, depth first, on every FrameworkElement below it
        /// in the visual tree. A child that is not a FrameworkElement is skipped together with its
        /// whole subtree, since the recursion only continues through FrameworkElement children.
        /// </summary>
        internal static void InvalidateVisualTree(this FrameworkElement target)
        {
            target.InvalidateMeasure();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(target); i++)
            {
                var child = VisualTreeHelper.GetChild(target, i) as FrameworkElement;
                if (child != null)
                    child.InvalidateVisualTree();
            }
        }

        /// <summary>
        /// Invalidates measure on each element GetParents(true) yields for from, stopping after
        /// target; if target is not in that sequence, every element it yields is invalidated.
        /// </summary>
        internal static void InvalidateVisualTree(this FrameworkElement target, FrameworkElement from)
        {
            var parents = from.GetParents(true);
            foreach (var parent in parents)
            {
                parent.InvalidateMeasure();
                if (parent == target) break;
            }
        }

        /// <summary>
        /// Arrange counterpart of InvalidateVisualTree: the same depth-first walk and the same
        /// skipping of non-FrameworkElement subtrees, but calling InvalidateArrange.
        /// </summary>
        internal static void InvalidateVisualTreeArrange(this FrameworkElement target)
        {
            target.InvalidateArrange();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(target); i++)
            {
                var child = VisualTreeHelper.GetChild(target, i) as FrameworkElement;
                if (child != null)
                    child.InvalidateVisualTreeArrange();
            }
        }

        /// <summary>
        /// Transforming the point (HorizontalOffset, VerticalOffset) from elem to sv adds the
        /// current scroll offsets to elem's position in the viewer; for a plain translation this
        /// gives elem's bounds in content coordinates, the space the Rect overload compares with
        /// the offsets.
        /// </summary>
        internal static void ScrollIntoView(this ScrollViewer sv, FrameworkElement elem)
        {
            var pt = elem.C1TransformToVisual(sv).Transform(new Point(sv.HorizontalOffset, sv.VerticalOffset));
            var r = new Rect(pt, new Point(pt.X + elem.ActualWidth, pt.Y + elem.ActualHeight));
            sv.ScrollIntoView(r);
        }
        /// <summary>
        /// On each axis, scrolls the smallest distance that shows r, given in content coordinates.
        /// The left or top edge is checked first, so a rectangle larger than the viewport is
        /// aligned to its left or top. Example: HorizontalOffset 100, ViewportWidth 200 and r
        /// spanning 250 to 320 give 100 &lt; 120, so the viewer scrolls to 120 and r's right edge
        /// meets the viewport's right edge.
        /// </summary>
        internal static void ScrollIntoView(this ScrollViewer sv, Rect r)
        {
            if (sv.HorizontalOffset > r.Left)
                sv.ScrollToHorizontalOffset(r.Left);
            else if (sv.HorizontalOffset < r.Right - sv.ViewportWidth)
                sv.ScrollToHorizontalOffset(r.Right - sv.ViewportWidth);
            if (sv.VerticalOffset > r.Top)
                sv.ScrollToVerticalOffset(r.Top);
            else if (sv.VerticalOffset < r.Bottom - sv.ViewportHeight)
                sv.ScrollToVerticalOffset(r.Bottom - sv.ViewportHeight);
        }

        /// <summary>
        /// Compares r's edges with the current offsets on both axes, each bound shifted by the left
        /// or top Padding; all four conditions must hold.
        /// </summary>
        internal static bool IsVisible(this ScrollViewer sv, Rect r)
        {
            return sv.HorizontalOffset <= r.Left + sv.Padding.Left &&
                sv.HorizontalOffset >= r.Right - sv.ViewportWidth + sv.Padding.Left &&
                sv.VerticalOffset <= r.Top + sv.Padding.Top &&
                sv.VerticalOffset >= r.Bottom - sv.ViewportHeight + sv.Padding.Top;
        }

        /// <summary>
        /// The new Run receives only the properties listed here; every other property keeps the new
        /// Run's default.
        /// </summary>
        internal static Run Copy(this Run run)
        {
            return new Run
            {
                FontFamily = run.FontFamily,
                FontSize = run.FontSize,
                FontStretch = run.FontStretch,
                FontStyle = run.FontStyle,
                FontWeight = run.FontWeight,
                Foreground = run.Foreground,
                Language = run.Language,
                Text = run.Text,
                TextDecorations = run.TextDecorations,
            };
        }

        /// <summary>
        /// Any value other than Vertical gives Vertical.
        /// </summary>
        internal static Orientation Opposite(this Orientation value)
        {
            return value == Orientation.Vertical ? Orientation.Horizontal : Orientation.Vertical;
        }

        /// <summary>
        /// false maps to Collapsed, not Hidden, so the element also gives up its layout space.
        /// </summary>
        internal static Visibility ToVisibility(this bool b)
        {
            return b ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Hidden and Collapsed both give false.
        /// </summary>
        internal static bool ToBool(this Visibility v)
        {
            return v == Visibility.Visible;
        }

        /// <summary>
        /// Returns an absolute URI for a URI string that might be relative.
        /// </summary>
        public static Uri GetAbsoluteUri(string uriString)
        {
            if (!uriString.StartsWith(@"http://", StringComparison.OrdinalIgnoreCase) &&
                !uriString.StartsWith(@"https://", StringComparison.OrdinalIgnoreCase))    // absolute path already?
            {
                // Drops one leading slash so the string joins the base's trailing slash without
                // doubling it.
                if (uriString.StartsWith(@"/"))
                    uriString = uriString.Substring(1); // get rid of leading /

                Uri xapLocation;
                // A browser-hosted application uses its deployment source as the base; otherwise
                // the entry assembly's file path is turned into a file URI.
                if (System.Windows.Interop.BrowserInteropHelper.IsBrowserHosted)
                    xapLocation = System.Windows.Interop.BrowserInteropHelper.Source;
                else
                    xapLocation = new Uri(System.Reflection.Assembly.GetEntryAssembly()?.Location);

                // The base keeps everything up to and including its last '/', so the file name at
                // the end is replaced by uriString.
                string assemblyPath = xapLocation.AbsoluteUri.Split('#')[0];    // get rid of fragment, if any
                int iSlash = assemblyPath.LastIndexOf('/');
                uriString = assemblyPath.Substring(0, iSlash + 1) + uriString;
            }

            // Throws UriFormatException if the final string is not a valid absolute URI.
            return new Uri(uriString, UriKind.Absolute);
        }

        /// <summary>
        /// Sets a TwoWay binding on source's sourceDProperty whose Source is target and whose path
        /// is targetPropertyPath, so changes on either side flow to the other.
        /// </summary>
        internal static void Bind(FrameworkElement source, DependencyProperty sourceDProperty, FrameworkElement target, string targetPropertyPath)
        {
            Binding bind = new Binding(targetPropertyPath);
            bind.Mode = BindingMode.TwoWay;
            bind.Source = target;
            source.SetBinding(sourceDProperty, bind);
        }

        /// <summary>
        /// Forwards to UIElementEx.C1TransformToVisual; the clip and scroll helpers in this class
        /// use it for their coordinate mapping.
        /// </summary>
        public static System.Windows.Media.GeneralTransform C1TransformToVisual(this UIElement element, System.Windows.UIElement visual)
        {
            return UIElementEx.C1TransformToVisual(element, visual);
        }

        internal static void WriteFocusedElement()
        {
            var focused = PlatformIndependent.GetKeyboardFocusedElement();
            if (focused == null) return;
            var name = (string)focused.GetValue(FrameworkElement.NameProperty);
            var displayName = string.IsNullOrEmpty(name) ? "no-name" : name;
			if (focused != null)
				string.Format("{0} ({1})", displayName, focused.GetType().Name);
        }

        /// <summary>
        /// Finds the Panel that hosts control's item containers. The first path takes the visual
        /// parent of the container for index 0, which exists only once that container has been
        /// generated; otherwise, or when useFirstChildContainer is false, it goes through control's
        /// first FrameworkElement child, that element's first ItemsPresenter, and the presenter's
        /// first visual child.
        /// </summary>
        internal static Panel GetItemsHost(this ItemsControl control, bool useFirstChildContainer = true)
        {
            if (control == null) throw new ArgumentNullException("control");
            if(useFirstChildContainer)
            {
                var container = control.ItemContainerGenerator.ContainerFromIndex(0);
                if (container != null)
                {
                    // If the container exists but its parent is not a Panel, null is returned
                    // without trying the fallback.
                    return VisualTreeHelper.GetParent(container) as Panel;
                }
            }

            var containerPanel = control.GetChildren<FrameworkElement>().FirstOrDefault();
            if (containerPanel != null)
            {
                var itemsPresenter = containerPanel.GetChildren<ItemsPresenter>().FirstOrDefault();
                if (itemsPresenter != null)
                {
                    if (VisualTreeHelper.GetChildrenCount(itemsPresenter) > 0)
                        return VisualTreeHelper.GetChild(itemsPresenter, 0) as Panel;
                }

            }

            return null;
        }

        /// <summary>
        /// Euclidean distance; (0,0) to (3,4) gives 5.
        /// </summary>
        public static double Distance(this Point p1, Point p2)
        {
            return Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));
        }

        /// <summary>
        /// Shrinks r in place by th on every side; (0,0,100,50) with th (10,5,10,5) becomes
        /// (10,5,80,40). A thickness larger than the size gives a negative width or height, which
        /// the Rect setter rejects with ArgumentException.
        /// </summary>
        public static void Deflate(ref Rect r, Thickness th)
        {
            r.X += th.Left;
            r.Y += th.Top;
            r.Width = r.Width - (th.Left + th.Right);
            r.Height = r.Height - (th.Top + th.Bottom);
        }

        /// <summary>
        /// Grows r in place by dx on left and right and dy on top and bottom, so the size grows by
        /// twice each amount; (10,10,20,20) with dx 5 and dy 2 becomes (5,8,30,24). Negative
        /// amounts shrink it.
        /// </summary>
        public static void Inflate(ref Rect r, double dx, double dy)
        {
            r.X = r.X - dx;
            r.Y = r.Y - dy;
            r.Width = r.Width + dx * 2;
            r.Height = r.Height + dy * 2;
        }

        /// <summary>
        /// Grows r in place by a separate amount on each side; a negative amount pulls that side
        /// in.
        /// </summary>
        public static void Inflate(ref Rect r, double left, double top, double right, double bottom)
        {
            r.X = r.X - left;
            r.Y = r.Y - top;
            r.Width = r.Width + left + right;
            r.Height = r.Height + top + bottom;
        }

        public static bool IntersectsWith(this Rect r, Rect rect)
        {
            // Strict comparisons: rectangles that only share an edge, such as (0,0,10,10) and
            // (10,0,5,5), do not intersect.
            return (rect.X < r.X + r.Width) && (r.X < (rect.X + rect.Width)) && (rect.Y < r.Y + r.Height) && (r.Y < rect.Y + rect.Height);
        }

        public static bool Contains(this Rect r, Rect rect)
        {
            // Inclusive comparisons: a rectangle contains itself and any rectangle touching its
            // edges from inside.
            return (r.X <= rect.X) && ((rect.X + rect.Width) <= (r.X + r.Width)) && (r.Y <= rect.Y) && ((rect.Y + rect.Height) <= (r.Y + r.Height));
        }

        /// <summary>
        /// Product left × right of 2D affine matrices, so applying result equals applying left and
        /// then right; left's offsets pass through right's linear part before right's offsets are
        /// added.
        /// </summary>
        public static void Multiply(this Matrix left, ref Matrix right, out Matrix result)
        {
            result = new Matrix();
            result.M11 = (left.M11 * right.M11) + (left.M12 * right.M21);
            result.M12 = (left.M11 * right.M12) + (left.M12 * right.M22);
            result.M21 = (left.M21 * right.M11) + (left.M22 * right.M21);
            result.M22 = (left.M21 * right.M12) + (left.M22 * right.M22);
            result.OffsetX = ((left.OffsetX * right.M11) + (left.OffsetY * right.M21)) + right.OffsetX;
            result.OffsetY = ((left.OffsetX * right.M12) + (left.OffsetY * right.M22)) + right.OffsetY;
        }

        /// <summary>
        /// Value-returning form of the overload above.
        /// </summary>
        public static Matrix Multiply(this Matrix left, Matrix right)
        {
            Matrix result = new Matrix();
            left.Multiply(ref right, out result);
            return result;
        }

        /// <summary>
        /// Transforms matrix with point.
        /// </summary>
        /// <param name="matrix">Transformation matrix.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <returns>Transformed point.</returns>
        public static Point Transform(this Matrix matrix, double x, double y)
        {
            return matrix.Transform(new System.Windows.Point(x, y));
        }

		/// <summary>
		/// Stops at the first element of values found in list; an empty values array gives false.
		/// Each check is a linear List.Contains, so cost grows with list length times the number of
		/// values.
		/// </summary>
		public static bool ContainsAny<T>(this List<T> list, params T[] values)
		{
			var has = false;
			foreach (var value in values)
			{
				has = list.Contains(value);
				if (has)
					break;
			}
			return has;
		}

        /// <summary>
        /// Returns the parent element in the visual and logical tree.
        /// </summary>
        /// <param name="obj">The child element in the visual or logical tree.</param>
        /// <returns>The parent.</returns>
        internal static DependencyObject GetVisualOrLogicalParent(this DependencyObject obj)
        {
            // The visual parent wins; the logical Parent is used only when there is no visual
            // parent and obj is a FrameworkElement, otherwise null is returned.
            var parent = VisualTreeHelper.GetParent(obj);
            if (parent != null)
            {
                return parent;
            }

            var element = obj as FrameworkElement;
            if (element == null)
            {
                return null;
            }

            return element.Parent;
        }

        /// <summary>
        /// Determines whether a dependency object is an ancestor of a given child
        /// in the visual or logical tree.
        /// </summary>
        /// <param name="parent">The parent in the visual or logical tree.</param>
        /// <param name="descendant">The child in the visual or logical tree.</param>
        /// <returns>True if parent is a visual or logical ancestor of child.</returns>
        internal static bool IsVisualOrLogicalParentOf(this DependencyObject parent, DependencyObject descendant)
        {
            // Climbs one parent at a time until parent is met or the chain ends. An object counts
            // as its own ancestor, so the same object for both arguments gives true; a null
            // descendant gives false.
            while (descendant != null)
            {
                if (descendant == parent)
                {
                    return true;
                }

                descendant = descendant.GetVisualOrLogicalParent();
            }

            return false;
        }

        /// <summary>
        /// Convert full width character to single width charater
        /// </summary>
        internal static string ToSBCS(this string input)
        {
            // Maps code 12288 to a space and shifts each character from 65281 to 65374 down by
            // 65248, so 65281 becomes 33; all other characters are kept.
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }

        /// <summary>
        /// Convert single width character to  full width character
        /// </summary>
        internal static string ToDBCS(this string input)
        {
            // Reverse mapping: a space becomes 12288 and every other character below 127, control
            // characters included, is shifted up by 65248, so 'A' (65) becomes 65313. Characters
            // of 127 and above stay as they are.
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == ' ')
                {
                    c[i] = (char)12288;
                    continue;
                }
                if (c[i] < 127)
                {
                    c[i] = (char)(c[i] + 65248);
                }
            }
            return new string(c);
        }

        /// <summary>
        /// Depth-first search below parent, which is not itself tested: each child is tested before
        /// its subtree is searched, and the first T found ends the search. Children that are not
        /// UIElements are not searched into. A null parent, or no match, gives null.
        /// </summary>
        internal static T FindFirstChild<T>(this UIElement parent) where T : DependencyObject
        {
            T child = null;
            if (parent != null)
            {
                int countChildren = VisualTreeHelper.GetChildrenCount(parent);
                for (var i = 0; i < countChildren; i++)
                {
                    DependencyObject obj = VisualTreeHelper.GetChild(parent, i);
                    T tobj = obj as T;
                    if (tobj != null)
                    {
                        child = tobj;
                        break;
                    }
                    UIElement tel = obj as UIElement;
                    if (tel != null)
                    {
                        child = FindFirstChild<T>(tel);
                    }
                    if (child != null)
                    {
                        break;
                    }
                }
            }
            return child;
        }
    }
}

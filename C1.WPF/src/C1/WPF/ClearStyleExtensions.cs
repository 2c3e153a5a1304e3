using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
    /// <summary>
    /// Generic extension methods for Button controls
    /// </summary>
    public class ClearStyleExtensions : DependencyObject
    {
        /// <summary>
        /// Register dependency property for the Mouse Over Brush
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.RegisterAttached("MouseOverBrush", typeof(Brush), typeof(ClearStyleExtensions), new PropertyMetadata(null, null));

        /// <summary>
        /// Register dependency property for the Pressed Brush
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.RegisterAttached("PressedBrush", typeof(Brush), typeof(ClearStyleExtensions), new PropertyMetadata(null, null));

        /// <summary>
        /// Register dependency property for the Focus Brush
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.RegisterAttached("FocusBrush", typeof(Brush), typeof(ClearStyleExtensions), new PropertyMetadata(null, null));

        /// <summary>
        /// Register dependency property for the Button Background
        /// </summary>
        public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.RegisterAttached("ButtonBackground", typeof(Brush), typeof(ClearStyleExtensions), new PropertyMetadata(null, null));

        /// <summary>
        /// Register dependency property for the Button's Foreground
        /// </summary>
        public static readonly DependencyProperty ButtonForegroundProperty = DependencyProperty.RegisterAttached("ButtonForeground", typeof(Brush), typeof(ClearStyleExtensions), new PropertyMetadata(null, null));

        /// <summary>
        /// Register dependency property for the Button Corner Radius
        /// </summary>
        public static readonly DependencyProperty ButtonCornerRadiusProperty = DependencyProperty.RegisterAttached("ButtonCornerRadius", typeof(CornerRadius), typeof(ClearStyleExtensions), new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// Register dependency property for the caret brush
        /// </summary>
        public static readonly DependencyProperty CaretBrushProperty = DependencyProperty.RegisterAttached("CaretBrush", typeof(Brush), typeof(ClearStyleExtensions), new PropertyMetadata(null, null));

        /// <summary>
        /// Register dependency property for corner radius
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(ClearStyleExtensions), new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// Register a dependency property for scroll bar style
        /// </summary>
        public static readonly DependencyProperty ScrollBarStyleProperty = DependencyProperty.RegisterAttached("ScrollBarStyle", typeof(Style), typeof(ClearStyleExtensions), new PropertyMetadata(null, null));

        /// <summary>
        /// Getter for the Mouse Over Brush
        /// </summary>
        /// <param name="element">The element to use to get property.</param>
        /// <returns>The mouse over brush.</returns>
        public static Brush GetMouseOverBrush(FrameworkElement element)
        {
            // The getters do not check for null; a null element throws NullReferenceException.
            return element.GetValue(MouseOverBrushProperty) as Brush;
        }

        /// <summary>
        /// Setter for the mouse over brush
        /// </summary>
        /// <param name="element">The element to use to set the property value.</param>
        /// <param name="value">The value to set.</param>
        public static void SetMouseOverBrush(FrameworkElement element, Brush value)
        {
            // A null value is ignored rather than stored, so these setters cannot clear a brush
            // once it has been set; use ClearValue on the element instead.
            if (element != null && value != null)
            {
                element.SetValue(MouseOverBrushProperty, value);
            }
        }

        /// <summary>
        /// Getter for the Pressed Brush
        /// </summary>
        /// <param name="element">The element to use to get the property value.</param>
        /// <returns>The pressed brush.</returns>
        public static Brush GetPressedBrush(FrameworkElement element)
        {
            return element.GetValue(PressedBrushProperty) as Brush;
        }

        /// <summary>
        /// Setter for the pressed brush
        /// </summary>
        /// <param name="element">The element to use to set the property value.</param>
        /// <param name="value">The value to set.</param>
        public static void SetPressedBrush(FrameworkElement element, Brush value)
        {
            if (element != null && value != null)
            {
                element.SetValue(PressedBrushProperty, value);
            }
        }

        /// <summary>
        /// Getter for the Focus Brush
        /// </summary>
        /// <param name="element">The element to use to get the property value.</param>
        /// <returns>The focus brush.</returns>
        public static Brush GetFocusBrush(FrameworkElement element)
        {
            return element.GetValue(FocusBrushProperty) as Brush;
        }

        /// <summary>
        /// Setter for the focus brush
        /// </summary>
        /// <param name="element">The element to use to set the property value.</param>
        /// <param name="value">The value to set.</param>
        public static void SetFocusBrush(FrameworkElement element, Brush value)
        {
            if (element != null && value != null)
            {
                element.SetValue(FocusBrushProperty, value);
            }
        }

        /// <summary>
        /// Getter for the button background
        /// </summary>
        /// <param name="element">The element to use to get the property value.</param>
        /// <returns>The button background brush.</returns>
        public static Brush GetButtonBackground(FrameworkElement element)
        {
            return element.GetValue(ButtonBackgroundProperty) as Brush;
        }

        /// <summary>
        /// Setter for the Button's Background
        /// </summary>
        /// <param name="element">The element to use to set the property value.</param>
        /// <param name="value">The value to set.</param>
        public static void SetButtonBackground(FrameworkElement element, Brush value)
        {
            if (element != null && value != null)
            {
                element.SetValue(ButtonBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Getter for the Button's Foreground
        /// </summary>
        /// <param name="element">The element to use to get the property value.</param>
        /// <returns>The button foreground brush.</returns>
        public static Brush GetButtonForeground(FrameworkElement element)
        {
            return element.GetValue(ButtonForegroundProperty) as Brush;
        }

        /// <summary>
        /// Setter for the Button's Foreground
        /// </summary>
        /// <param name="element">The element to use to set the property value.</param>
        /// <param name="value">The value to set.</param>
        public static void SetButtonForeground(FrameworkElement element, Brush value)
        {
            if (element != null && value != null)
            {
                element.SetValue(ButtonForegroundProperty, value);
            }
        }

        /// <summary>
        /// Getter for the button corner radius
        /// </summary>
        /// <param name="element">The element to use to get the property value.</param>
        /// <returns>The button corner radius.</returns>
        public static CornerRadius GetButtonCornerRadius(FrameworkElement element)
        {
            return (CornerRadius)element.GetValue(ButtonCornerRadiusProperty);
        }

        /// <summary>
        /// Setter for the button corner radius
        /// </summary>
        /// <param name="element">The element to use to set the property value.</param>
        /// <param name="value">The value to set.</param>
        public static void SetButtonCornerRadius(FrameworkElement element, CornerRadius value)
        {
            // Corner radius is a value type, so only the element is checked for null.
            if (element != null)
            {
                element.SetValue(ButtonCornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Getter for the caret brush
        /// </summary>
        /// <param name="element">The element to use.</param>
        /// <returns>The caret brush.</returns>
        public static Brush GetCaretBrush(FrameworkElement element)
        {
            return element.GetValue(CaretBrushProperty) as Brush;
        }

        /// <summary>
        /// Setter for the Caret Brush
        /// </summary>
        /// <param name="element">The element to use to set the property value.</param>
        /// <param name="value">The value to set.</param>
        public static void SetCaretBrush(FrameworkElement element, Brush value)
        {
            if (element != null && value != null)
            {
                element.SetValue(CaretBrushProperty, value);
            }
        }

        /// <summary>
        /// Getter for the corner radius
        /// </summary>
        /// <param name="element">The element to use to get the corder radius.</param>
        /// <returns>The corner radius.</returns>
        public static CornerRadius GetCornerRadius(FrameworkElement element)
        {
            return (CornerRadius)element.GetValue(CornerRadiusProperty);
        }

        /// <summary>
        /// Setter for the corner radius
        /// </summary>
        /// <param name="element">Element to set value of.</param>
        /// <param name="value">Value to set.</param>
        public static void SetCornerRadius(FrameworkElement element, CornerRadius value)
        {
            if (element != null)
            {
                element.SetValue(CornerRadiusProperty, value);
            }
        }
        /// <summary>
        /// Getter for the scroll bar style
        /// </summary>
        /// <param name="element">The element to use to get the value.</param>
        /// <returns>The scroll bar style.</returns>
        public static Style GetScrollBarStyle(FrameworkElement element)
        {
            // Unlike the brush getters, this casts directly, so a non-Style value stored through
            // SetValue throws InvalidCastException.
            return (Style)element.GetValue(ScrollBarStyleProperty);
        }

        /// <summary>
        /// Setter for the scroll bar style
        /// </summary>
        /// <param name="element">The element to use to set the style to for.</param>
        /// <param name="value">The vlaue to set.</param>
        public static void SetScrollBarStyle(FrameworkElement element, Style value)
        {
            if (element != null && value != null)
            {
                element.SetValue(ScrollBarStyleProperty, value);
            }
        }
    }
}

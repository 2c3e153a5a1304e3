/*
 * Extension helpers that assign a brush to an icon's foreground or a vector icon's stroke, where a
 * null brush clears the local value so the property falls back to its style, inherited or default
 * value instead of holding null.
 */
namespace C1.WPF
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal static class C1IconEx
    {
        public static Brush GetForeground(this C1Icon icon)
        {
            return icon.Foreground;
        }

        public static void SetForeground(this C1Icon icon, Brush color)
        {
            if (color != null)
            {
                icon.Foreground = color;
            }
            else
            {
                icon.ClearValue(Control.ForegroundProperty);
            }
        }

        public static void SetStrokeColor(this C1VectorIcon icon, Brush color)
        {
            if (color != null)
            {
                icon.StrokeBrush = color;
            }
            else
            {
                icon.ClearValue(C1VectorIcon.StrokeBrushProperty);
            }
        }
    }
}

using System.Windows;

namespace C1.WPF.Extended
{
    /// <summary>
    /// Specifies how colors are provided for color selection.
    /// </summary>
    public enum C1ColorPickerMode
    {
        /// <summary>
        /// Use only basic colors.
        /// </summary>
        Basic,
        /// <summary>
        /// Use only "Advanced" tab, which provided selecting color via hue, saturation, luminance value or via RGBA values.
        /// </summary>
        Advanced,
        /// <summary>
        /// Provides selecting color via tabs: "Basic" and "Advanced".
        /// </summary>
        Both
    }
}

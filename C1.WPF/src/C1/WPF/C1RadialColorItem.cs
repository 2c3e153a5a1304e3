using System;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// A radial menu item that stands for a colour: its segment is painted with <see cref="Brush"/>.
    /// </summary>
    public class C1RadialColorItem : C1RadialMenuItem
    {
        /// <summary>
        /// Identifies the <see cref="Brush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(
            "Brush", typeof(Brush), typeof(C1RadialColorItem),
            new PropertyMetadata(null, (d, e) => ((C1RadialColorItem)d).Background = (Brush)e.NewValue));

        /// <summary>
        /// Gets or sets the brush of the colour; the item's background follows it.
        /// </summary>
        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the colour as a solid brush; a brush that is not solid reads as transparent.
        /// </summary>
        public Color Color
        {
            get
            {
                var solid = Brush as SolidColorBrush;
                return solid != null ? solid.Color : Colors.Transparent;
            }
            set { Brush = new SolidColorBrush(value); }
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.Extended
{
    /// <summary>
    /// A button that shows one colour of a <see cref="C1BasicColorPickerPart"/>.
    /// </summary>
    public class C1ColorButton : Button
    {
        static C1ColorButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ColorButton), new FrameworkPropertyMetadata(typeof(C1ColorButton)));
        }

        #region Color Dependency Property
        /// <summary>
        /// Identifies the <see cref="Color"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(C1ColorButton), new PropertyMetadata(Colors.Transparent));

        /// <summary>
        /// Gets or sets the color the button shows.
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        #endregion

        #region IsSelected Dependency Property
        /// <summary>
        /// Identifies the <see cref="IsSelected"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(C1ColorButton), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the button is highlighted as the current one.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        #endregion

        /// <summary>
        /// Gets or sets the position of the button in the picker: X is the place inside its
        /// column, Y the column.
        /// </summary>
        public Point Coordinate { get; set; }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.Extended
{
    /// <summary>
    /// A drop-down colour picker: a button shows the selected brush, and its drop-down holds a
    /// <see cref="C1BasicColorPickerPart"/> to choose from.
    /// </summary>
    /// <remarks>
    /// <see cref="SelectedBrush"/> and <see cref="SelectedColor"/> follow each other: a solid brush
    /// sets the colour, and a new colour sets a solid brush of that colour.
    /// </remarks>
    [TemplatePart(Name = BasicPartElementName, Type = typeof(C1BasicColorPickerPart))]
    [System.ComponentModel.LicenseProviderAttribute]
    public class C1ColorPicker : Control
    {
        static C1ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ColorPicker), new FrameworkPropertyMetadata(typeof(C1ColorPicker)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ColorPicker"/> class.
        /// </summary>
        public C1ColorPicker()
        {
            C1.Util.Licensing.LicenseHelper.License(typeof(C1ColorPicker), this);
        }

        /// <summary>
        /// Set while one of the two selection properties is being written from the other, so the
        /// write does not come back.
        /// </summary>
        private bool _updating;

        internal C1BasicColorPickerPart _elementBasicPart;
        internal const string BasicPartElementName = "BasicColorPickerPart";

        #region SelectedBrush Dependency Property
        /// <summary>
        /// Identifies the <see cref="SelectedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(C1ColorPicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedBrushChanged));

        /// <summary>
        /// Gets or sets the selected brush.
        /// </summary>
        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        private static void OnSelectedBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = (C1ColorPicker)d;
            // Only a solid brush carries one colour; any other brush leaves the colour as it was.
            var brush = e.NewValue as SolidColorBrush;
            if (colorPicker._updating || brush == null)
                return;
            colorPicker._updating = true;
            try
            {
                colorPicker.SelectedColor = brush.Color;
            }
            finally
            {
                colorPicker._updating = false;
            }
        }
        #endregion

        #region SelectedColor Dependency Property
        /// <summary>
        /// Identifies the <see cref="SelectedColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(C1ColorPicker),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        /// <summary>
        /// Gets or sets the selected color.
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = (C1ColorPicker)d;
            if (!colorPicker._updating)
            {
                colorPicker._updating = true;
                try
                {
                    colorPicker.SelectedBrush = new SolidColorBrush((Color)e.NewValue);
                }
                finally
                {
                    colorPicker._updating = false;
                }
            }
            // Raised for every change, whether it came from the brush, the drop-down or code.
            if (colorPicker.SelectedColorChanged != null)
            {
                colorPicker.SelectedColorChanged(colorPicker, new PropertyChangedEventArgs<Color>() { OldValue = (Color)e.OldValue, NewValue = (Color)e.NewValue });
            }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="SelectedColor"/> is changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<Color>> SelectedColorChanged;
        #endregion

        #region IsDropDownOpen Dependency Property
        /// <summary>
        /// Identifies the <see cref="IsDropDownOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(C1ColorPicker),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Gets or sets a value indicating whether the drop-down with the colours is open.
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }
        #endregion

        /// <summary>
        /// Builds the visual tree from the control template and hooks the basic part, whose
        /// picked colour closes the drop-down.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_elementBasicPart != null)
                _elementBasicPart.ColorPicked -= OnColorPicked;
            base.OnApplyTemplate();
            _elementBasicPart = GetTemplateChild(BasicPartElementName) as C1BasicColorPickerPart;
            if (_elementBasicPart != null)
                _elementBasicPart.ColorPicked += OnColorPicked;
        }

        private void OnColorPicked(object sender, EventArgs e)
        {
            IsDropDownOpen = false;
        }
    }
}

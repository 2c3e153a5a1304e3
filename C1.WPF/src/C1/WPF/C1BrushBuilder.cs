using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Implements the core runtime of a creating a modified brush based on input brush + design time values.
    /// </summary>
    public class C1BrushBuilder : FrameworkElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Brush which overrides with different luminance values while preserving hue and alpha
        /// </summary>
        public static readonly DependencyProperty DesignBrushProperty = DependencyProperty.Register("DesignBrush", typeof(Brush), typeof(C1BrushBuilder), new PropertyMetadata(null, OnBrushChanged));

        /// <summary>
        /// Color which overrides with default color and lerps to other colors in the gradient depending on input luminance.
        /// </summary>
        public static readonly DependencyProperty DesignColorProperty = DependencyProperty.Register("DesignColor", typeof(Color), typeof(C1BrushBuilder), new PropertyMetadata(default(Color), OnColorChanged));

        /// <summary>
        /// Brush whose luminance defines how to lerp the design time brushes above.
        /// </summary>
        public static readonly DependencyProperty InputProperty = DependencyProperty.Register("Input", typeof(Brush), typeof(C1BrushBuilder), new PropertyMetadata(null, OnInputChanged));
        /// <summary>
        /// Rebuilt by ApplyValues and exposed only through Output, with a PropertyChanged
        /// notification.
        /// </summary>
        private Brush _output;

        /// <summary>
        /// The builder is a non-visual helper placed in the tree only to take part in bindings, so
        /// it is hidden and ignores hit testing by default.
        /// </summary>
        static C1BrushBuilder()
        {
            UIElement.VisibilityProperty.OverrideMetadata(typeof(C1BrushBuilder), new FrameworkPropertyMetadata(Visibility.Collapsed));
            UIElement.IsHitTestVisibleProperty.OverrideMetadata(typeof(C1BrushBuilder), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1BrushBuilder" /> class.
        /// </summary>
        public C1BrushBuilder()
        {
            // The builder's own code never reads this value.
            ExtrapolationMethod = BrushBuilderExtrapolationMethod.Absolute;
        }

        /// <summary>
        /// Gets or sets the brush which overrides with different luminance values while preserving hue and alpha.
        /// </summary>
        /// <value>
        /// The design brush.
        /// </value>
        public Brush DesignBrush
        {
            get
            {
                return (Brush)GetValue(DesignBrushProperty);
            }

            set
            {
                SetValue(DesignBrushProperty, value);
            }
        }

        private static void OnBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1BrushBuilder).ApplyValues();
        }

        /// <summary>
        /// Gets or sets the color which overrides with default color and lerps to other colors in the gradient depending on input luminance.
        /// </summary>
        /// <value>
        /// The design color.
        /// </value>
        public Color DesignColor
        {
            get
            {
                // Color is a value type, so the null fallback never applies to a value read from
                // this property.
                return (Color)(GetValue(DesignColorProperty) ?? Colors.Transparent);
            }

            set
            {
                SetValue(DesignColorProperty, value);
            }
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1BrushBuilder).ApplyValues();
        }

        /// <summary>
        /// Gets or sets the brush whose luminance defines how to lerp the design time brushes above.
        /// </summary>
        /// <value>
        /// The input.
        /// </value>
        public Brush Input
        {
            get
            {
                return (Brush)GetValue(InputProperty);
            }

            set
            {
                SetValue(InputProperty, value);
            }
        }

        private static void OnInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1BrushBuilder).ApplyValues();
        }

        /// <summary>
        /// Gets or sets a value indicating how extrapolation occurs when calculating colors.
        /// </summary>
        /// <value>
        /// The extrapolation method.
        /// </value>
        public BrushBuilderExtrapolationMethod ExtrapolationMethod { get; set; }

        /// <summary>
        /// Gets the output brush created by combining the input with the design brushes above.
        /// </summary>
        /// <value>
        /// The output brush.
        /// </value>
        public Brush Output
        {
            get
            {
                return _output;
            }
        }

        /// <summary>
        /// Applies the values.
        /// </summary>
        private void ApplyValues()
        {
            // Property callbacks fire while XAML is still setting values; building is skipped
            // until OnInitialized, which calls this once all values are in.
            if (!IsInitialized)
            {
                return;
            }

            var input = Input;
            var designBrush = DesignBrush;
            var designColor = DesignColor;

            // With no input the design brush passes through unchanged; a non-solid input passes
            // through unchanged.
            if (input != null)
            {
                // too many combinations so only handle the common cases
                if (input is SolidColorBrush)
                {
                    if (designBrush is SolidColorBrush)
                    {
                        // single lerping for solid brush
                        var solidBrush = designBrush as SolidColorBrush;
                        // The input's opacity is carried over because BlendColors works on colours
                        // only and the brush-level opacity would otherwise be lost.
                        _output = new SolidColorBrush(BlendColors(designColor, solidBrush.Color, GetColor(input)))
                        {
                            Opacity = input.Opacity
                        };
                    }
                    else if (designBrush is GradientBrush)
                    {
                        // multiple step lerping for two brushes
                        //  create a new gradient brush that replicates the gradient brush
                        //  calibrate its gradient steps to be more luminant or not
                        // inspired by http://stackoverflow.com/questions/1472634/changing-a-gradient-stop-color-in-wpf-with-behaviors-and-blend-sdk
                        var gradient = designBrush as GradientBrush;
                        GradientBrush copyOfGradient;

                        if (designBrush is LinearGradientBrush)
                        {
                            var linearGradient = designBrush as LinearGradientBrush;

                            copyOfGradient = new LinearGradientBrush
                            {
                                StartPoint = linearGradient.StartPoint,
                                EndPoint = linearGradient.EndPoint
                            };
                        }
                        else
                        {
                            // Only linear and radial gradients derive from GradientBrush in WPF,
                            // so the else branch is always a radial gradient here.
                            var radialGradient = designBrush as RadialGradientBrush;

                            copyOfGradient = new RadialGradientBrush
                            {
                                Center = radialGradient.Center,
                                GradientOrigin = radialGradient.GradientOrigin,
                                RadiusX = radialGradient.RadiusX,
                                RadiusY = radialGradient.RadiusY
                            };
                        }

                        copyOfGradient.ColorInterpolationMode = gradient.ColorInterpolationMode;
                        copyOfGradient.MappingMode = gradient.MappingMode;
                        // Transforms are shared with the design brush rather than copied, so both
                        // brushes reference the same transform objects.
                        copyOfGradient.RelativeTransform = gradient.RelativeTransform;
                        copyOfGradient.SpreadMethod = gradient.SpreadMethod;
                        copyOfGradient.Transform = gradient.Transform;
                        copyOfGradient.Opacity = input.Opacity;

                        var inputColor = GetColor(input);

                        // Each stop is shifted by the same saturation, luminance and alpha
                        // difference, so the gradient keeps its relative shape around the input
                        // colour.
                        foreach (GradientStop gradientStop in gradient.GradientStops)
                        {
                            copyOfGradient.GradientStops.Add(new GradientStop
                            {
                                Offset = gradientStop.Offset,
                                Color = BlendColors(designColor, gradientStop.Color, inputColor)
                            });
                        }

                        _output = copyOfGradient;
                    }
                    else
                    {
                        // Brush types other than solid or gradient, such as image or visual
                        // brushes, are passed through unchanged.
                        _output = designBrush;
                    }
                }
                else
                {
                    _output = input;
                }
            }
            else
            {
                _output = designBrush;
            }

            // Raised on every rebuild, even when the resulting brush is unchanged.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Output"));
            }
        }

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The color of the brush.</returns>
        private static Color GetColor(Brush input)
        {
            // A gradient input resolves to its first stop's colour, and an unsupported value
            // resolves to white.
            return (Color)ColorConverter.ConvertValue(input, typeof(Color));
        }

        /// <summary>
        /// Blends the color.
        /// </summary>
        /// <param name="a">Color to be influenced by the luminance of c.</param>
        /// <param name="b">Design time color reference for luminance, saturation, and alpha.</param>
        /// <param name="c">Input color reference for luminance, saturation, and alpha.</param>
        /// <returns>
        /// Resultant color calibrated based on input.
        /// </returns>
        internal static Color BlendColors(Color a, Color b, Color c)
        {
            // Keeps c's hue and adds the difference b minus a in saturation, luminance and alpha.
            // For example a with luminance 0.5, b with 0.7 and c with 0.4 gives a luminance of
            // 0.6.
            var hslA = new C1HslColor(a);
            var hslB = new C1HslColor(b);
            var hslC = new C1HslColor(c);

            // The Saturation and Luminance setters clamp the sum to the 0 to 1 range, so large
            // differences saturate instead of wrapping.
            hslC.Saturation += hslB.Saturation - hslA.Saturation;
            hslC.Luminance += hslB.Luminance - hslA.Luminance;
            // Alpha is clamped by hand because the byte setter does not clamp; for example 200
            // plus a difference of 100 becomes 255 rather than wrapping.
            hslC.Alpha = (byte)Math.Max(0, Math.Min(255, hslC.Alpha + (hslB.Alpha - hslA.Alpha)));

            return hslC.ToColor();
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the Initialized event and builds the output brush.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // This is the first point where every XAML-set property is available, so the initial
            // output is built here.
            ApplyValues();
        }
    }
}

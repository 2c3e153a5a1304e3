using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using C1.WPF;

/// <summary>
/// UserControl which renders a radial pattern of colors blended between two gradient stops
/// and provides it as a brush.
/// </summary>
internal class RadialGradientPreview : UserControl
{
    #region Fields

    /// <summary>
    /// Output brush generated as a VisualBrush rendering the content of C1RadialPanel
    /// </summary>
    public static readonly DependencyProperty OutputProperty = DependencyProperty.Register("Output", typeof(Brush), typeof(RadialGradientPreview), new PropertyMetadata(null));

    /// <summary>
    /// Color that defines position zero of a gradient brush
    /// </summary>
    public static readonly DependencyProperty Color1Property = DependencyProperty.Register("Color1", typeof(Color), typeof(RadialGradientPreview), new PropertyMetadata(Colors.Transparent, OnGradientStopColorsChanged));

    /// <summary>
    /// Color that defines position one of a gradient brush
    /// </summary>
    public static readonly DependencyProperty Color2Property = DependencyProperty.Register("Color2", typeof(Color), typeof(RadialGradientPreview), new PropertyMetadata(Colors.Transparent, OnGradientStopColorsChanged));

    /// <summary>
    /// Angle defining where gradient begins in the radial pattern
    /// </summary>
    public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RadialGradientPreview), new PropertyMetadata(0.0, OnAngleChanged));
    /// <summary>
    /// The panel is owned by this control as its content and is also the visual rendered by the
    /// output brush.
    /// </summary>
    private C1RadialPanel _panel;
    /// <summary>
    /// Cleared whenever an update has not produced a brush, so OnLayoutUpdated keeps retrying until
    /// an output brush has been built once at a non-zero size.
    /// </summary>
    private bool m_IsUnred;

    /// <summary>
    /// Raised after the output brush has been regenerated.
    /// </summary>
    public EventHandler OutputChanged;
    private GradientStopCollection _gradientStops = new GradientStopCollection();
    /// <summary>
    /// Number of colour samples; the loop produces about 101 rectangles from offset 0 to 1.
    /// </summary>
    private int _steps = 100;
    /// <summary>
    /// Shifts both ends by the same number of degrees, so the seam between Color2 and Color1 does
    /// not land exactly on Angle.
    /// </summary>
    private double _gradientAngleOffset = 1.3; // push just a little past the beginning and ending colors
    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RadialGradientPreview"/> class.
    /// </summary>
    public RadialGradientPreview()
    {
        // The control renders invisibly, and its content is exposed only through Output.
        this.Opacity = 0;

        InitializeComponents();

        // so we can guarantee that the size has been set and the matrix conversion is accurate in C1RadialPanel
        this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
        this.LayoutUpdated += new EventHandler(OnLayoutUpdated);

        // Usually does nothing because ActualWidth and ActualHeight are zero before layout; the
        // size and layout handlers build the brush later.
        UpdatePreview();
    }

    /// <summary>
    /// Called when the layout has been updated.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void OnLayoutUpdated(object sender, EventArgs e)
    {
        // LayoutUpdated fires very often; once a brush has been built, later calls do nothing
        // here.
        if (!m_IsUnred)
        {
            UpdatePreview();
        }
    }

    /// <summary>
    /// Initializes the components.
    /// </summary>
    private void InitializeComponents()
    {
        _panel = new C1RadialPanel();
        this.Content = _panel;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the generated radial pattern brush.
    /// </summary>
    /// <value>
    /// The output representing a VisualBrush surrounding a C1RadialPanel of GradientStop rectangles.
    /// </value>
    public Brush Output
    {
        get
        {
            return (Brush)GetValue(OutputProperty);
        }

        private set
        {
            SetValue(OutputProperty, value);
        }
    }

    /// <summary>
    /// Gets or sets the color which defines position zero of a gradient brush.
    /// </summary>
    /// <value>
    /// The first color.
    /// </value>
    public Color Color1
    {
        get { return (Color)GetValue(Color1Property); }
        set { SetValue(Color1Property, value); }
    }

    /// <summary>
    /// Gets or sets the color which defines position one of a gradient brush.
    /// </summary>
    /// <value>
    /// The second color.
    /// </value>
    public Color Color2
    {
        get { return (Color)GetValue(Color2Property); }
        set { SetValue(Color2Property, value); }
    }

    /// <summary>
    /// Called when one of the gradient stop colors changes.
    /// </summary>
    /// <param name="d">The d.</param>
    /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
    private static void OnGradientStopColorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as RadialGradientPreview).OnGradientStopColorsChanged();
    }

    /// <summary>
    /// Called when [gradient stops changed].
    /// </summary>
    private void OnGradientStopColorsChanged()
    {
        // The two-stop collection is rebuilt from scratch so GetColor always interpolates between
        // exactly Color1 at 0 and Color2 at 1.
        _gradientStops.Clear();
        _gradientStops.Add(new GradientStop { Offset = 0.0, Color = Color1 });
        _gradientStops.Add(new GradientStop { Offset = 1.0, Color = Color2 });

        _panel.Children.Clear();
        // Accumulating floating-point steps of 0.01 can end just above 1.0, so the last sample may
        // be omitted and there can be 100 rather than 101 rectangles.
        for (double offset = 0.0; offset <= 1.0; offset += 1.0 / _steps)
        {
            var gradientColor = GetColor(offset);
            _panel.Children.Add(new Rectangle { Fill = new SolidColorBrush(gradientColor) });
        }

        UpdatePreview();
    }

    /// <summary>
    /// Gets or sets the C1RadialPanel angle for the beginning and ending colors which represent
    /// the same radial value, but which are actually two colors.
    /// </summary>
    /// <value>
    /// The angle.
    /// </value>
    public double Angle
    {
        get { return (double)GetValue(AngleProperty); }
        set { SetValue(AngleProperty, value); }
    }

    /// <summary>
    /// Called when [angle changed].
    /// </summary>
    /// <param name="d">The d.</param>
    /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
    private static void OnAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as RadialGradientPreview).OnAngleChanged();
    }

    /// <summary>
    /// Called when [angle changed].
    /// </summary>
    private void OnAngleChanged()
    {
        _panel.StartAngle = Angle + _gradientAngleOffset;
        // The end angle is one full turn past the start, so the samples cover the whole circle
        // starting at Angle plus the offset.
        _panel.EndAngle = 360 + Angle + _gradientAngleOffset;
        UpdatePreview();
    }

    /// <summary>
    /// Called when [size changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="SizeChangedEventArgs" /> instance containing the event data.</param>
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (this.ActualHeight > 0 && this.ActualWidth > 0)
        {
            // The panel is kept square at the smaller dimension so the radial pattern stays
            // circular; for example 200 by 120 gives 120 by 120.
            double radialLength = Math.Min(this.ActualHeight, this.ActualWidth);
            _panel.Width = _panel.Height = radialLength;
            UpdatePreview();
        }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Updates the output brush.
    /// </summary>
    public void UpdatePreview()
    {
        // At zero size the VisualBrush would have nothing to render, so no output is produced
        // until layout gives a size.
        if (this.ActualHeight > 0 && this.ActualWidth > 0)
        {
            try
            {
                this.m_IsUnred = false;
                // In the designer no brush is built, but the flag is still set so layout updates
                // stop retrying.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    // A new brush is created on each update so bindings to Output see a changed
                    // value and refresh.
                    var visualBrush = new VisualBrush();
                    visualBrush.Stretch = Stretch.None;
                    visualBrush.Visual = _panel;
                    this.Output = visualBrush;

                    if (OutputChanged != null)
                    {
                        OutputChanged(this, null);
                    }
                }
                this.m_IsUnred = true;
            }
            catch
            {
                this.m_IsUnred = false;
            }
        }
    }

    /// <summary>
    /// Gets the color.
    /// </summary>
    /// <param name="input">The input.</param>
    /// <returns>The interpolated color at the given offset.</returns>
    private Color GetColor(double input)
    {
        // An empty collection gives fully transparent black.
        if (_gradientStops == null || _gradientStops.Count == 0)
        {
            return Color.FromArgb(0x00, 0x00, 0x00, 0x00);
        }

        if (_gradientStops.Count == 1)
        {
            return _gradientStops[0].Color;
        }

        double closestOffsetLower = double.MinValue;
        double closestOffsetUpper = double.MaxValue;
        int indexLower = -1;
        int indexUpper = -1;

        for (int index = 0; index < _gradientStops.Count; index++)
        {
            var gradientStop = _gradientStops[index];

            // Finds the nearest stop at or below the input and the nearest at or above it; an
            // input exactly on a stop matches both.
            if (closestOffsetLower < gradientStop.Offset && gradientStop.Offset <= input)
            {
                closestOffsetLower = gradientStop.Offset;
                indexLower = index;
            }

            if (closestOffsetUpper > gradientStop.Offset && gradientStop.Offset >= input)
            {
                closestOffsetUpper = gradientStop.Offset;
                indexUpper = index;
            }
        }

        // An input outside the stop range takes the nearest end colour without extrapolating.
        if (indexLower == -1)
        {
            return _gradientStops[indexUpper].Color;
        }

        if (indexUpper == -1)
        {
            return _gradientStops[indexLower].Color;
        }

        if (indexLower == indexUpper)
        {
            return _gradientStops[indexLower].Color;
        }

        var a = _gradientStops[indexLower].Color;
        var b = _gradientStops[indexUpper].Color;

        double distance = (closestOffsetUpper - closestOffsetLower);
        // The two weights add up to 1. For example, with stops at 0 and 1 and an input of 0.25,
        // the weights are 0.75 and 0.25.
        float ratio1 = (float)((closestOffsetUpper - input) / distance);
        float ratio2 = (float)((input - closestOffsetLower) / distance);

        // now that we have the required values, linear interpolate the alpha channel, red, green and blue channels
        return Color.FromArgb((byte)(ratio1 * a.A + ratio2 * b.A), (byte)(ratio1 * a.R + ratio2 * b.R), (byte)(ratio1 * a.G + ratio2 * b.G), (byte)(ratio1 * a.B + ratio2 * b.B));
    }
    #endregion Methods
}

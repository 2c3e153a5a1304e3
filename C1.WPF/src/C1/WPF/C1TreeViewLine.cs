using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.WPF
{
    /// <summary>
    /// Represents a line that draws the hierarchical levels of an <see cref="C1TreeView"/> control.
    /// </summary>
    [TemplatePart(Name = LineElementName, Type = typeof(Shape))]
    public class C1TreeViewLine : Control
    {
        /// <summary>
        /// Identifies the <see cref="Data"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
                "Data", typeof(Geometry), typeof(C1TreeViewLine), new PropertyMetadata(null)
            );

        /// <summary>
        /// Set true while applying the template and reset to false when a required part is missing.
        /// </summary>
        internal bool _isLoaded;
        internal Shape _elementLine;

        internal const string LineElementName = "Line";
        /// <summary>
        /// Identifies the <see cref="Stroke"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
                "Stroke", typeof(Brush), typeof(C1TreeViewLine), new PropertyMetadata(new SolidColorBrush(Colors.Black))
            );

        /// <summary>
        /// Identifies the <see cref="StrokeThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
                "StrokeThickness", typeof(double), typeof(C1TreeViewLine), new PropertyMetadata(1.0)
            );

        /// <summary>
        /// Identifies the <see cref="StrokeDashArray"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(
                "StrokeDashArray", typeof(DoubleCollection), typeof(C1TreeViewLine), new PropertyMetadata(null, OnStrokeDashArrayChanged)
            );

        private EventHandler<PropertyChangedEventArgs<DoubleCollection>> _strokeDashArrayChanged;

        static C1TreeViewLine()
        {
            // The default style key makes the control pick up its themed template for this type
            // rather than the Control one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1TreeViewLine), new FrameworkPropertyMetadata(typeof(C1TreeViewLine)));
            // Connector lines are decoration only: they take no tab stop, no focus and no mouse
            // hits, so clicks fall through to the tree items beneath.
            IsTabStopProperty.OverrideMetadata(typeof(C1TreeViewLine), new FrameworkPropertyMetadata(false));
            IsHitTestVisibleProperty.OverrideMetadata(typeof(C1TreeViewLine), new FrameworkPropertyMetadata(false));
            FocusableProperty.OverrideMetadata(typeof(C1TreeViewLine), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// Gets or sets a value that represents the definition of a geometric shape.
        /// </summary>
        public Geometry Data
        {
            get => (Geometry)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        private void InitializeEvents()
        {
            // The instance subscribes to its own event, so a StrokeDashArray change reaches the
            // template shape through the same path external handlers see.
            StrokeDashArrayChanged += OnStrokeDashArrayChanged_Changed;
        }

        private void OnStrokeDashArrayChanged_Changed(object c, PropertyChangedEventArgs<DoubleCollection> e)
        {
            (c as C1TreeViewLine).UpdateStrokeDashArray();
        }

        private void UpdateStrokeDashArray()
        {
            // Before OnApplyTemplate runs there is no shape; the value is applied later from
            // OnApplyTemplate.
            if (_elementLine != null)
            {
                _elementLine.StrokeDashArray = StrokeDashArray;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="Brush"/> that specifies how the lines of the <see cref="C1TreeViewLine"/> are drawn.
        /// </summary>
        public Brush Stroke
        {
            get => (Brush)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        /// <summary>
        /// Gets or sets a Double that represents the width of a component.
        /// </summary>
        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        /// <summary>
        /// Gets or sets a <see cref="DoubleCollection"/> that contains the lengths of the dashes and gaps in a dashed line.
        /// </summary>
        public DoubleCollection StrokeDashArray
        {
            get => (DoubleCollection)GetValue(StrokeDashArrayProperty);
            set => SetValue(StrokeDashArrayProperty, value);
        }

        /// <summary>
        /// Occurs when Stroke Dash Array changes.
        /// </summary>

        public event EventHandler<PropertyChangedEventArgs<DoubleCollection>> StrokeDashArrayChanged
        {
            add => _strokeDashArrayChanged += value;
            remove => _strokeDashArrayChanged -= value;
        }

        private static void OnStrokeDashArrayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as C1TreeViewLine;
            // The event is raised only while _isDashArrayNotChanged is true; nothing shown here
            // sets it to false, so every change of StrokeDashArray is forwarded to subscribers.
            if (c._strokeDashArrayChanged != null && c._isDashArrayNotChanged)
            {
                c._strokeDashArrayChanged.Invoke(c, new PropertyChangedEventArgs<DoubleCollection>()
                {
                    OldValue = (DoubleCollection)e.OldValue,
                    NewValue = (DoubleCollection)e.NewValue
                });
            }
        }

        private bool _isDashArrayNotChanged = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TreeViewLine"/> class.
        /// </summary>
        public C1TreeViewLine()
        {
            InitializeEvents();
        }

        /// <summary>
        /// Builds the visual tree for the <see cref="C1TreeViewLine"/> control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            var missing = string.Empty;
            base.OnApplyTemplate();

            _isLoaded = true;

            // The line part is optional, so a template without a Shape named "Line" loads without
            // error and dash updates are then skipped.
            _elementLine = GetTemplatePart<Shape>(LineElementName, optional: true, ref missing);
            if (_elementLine != null)
            {
                // A dash array set before the template was applied never reached the shape, so it
                // is pushed here once the part exists.
                UpdateStrokeDashArray();
            }

            // A non-empty missing string marks the control as not loaded; a missing template
            // returns quietly, and outside design mode a broken template throws.
            if (!string.IsNullOrEmpty(missing))
            {
                _isLoaded = false;
                if (Template == null)
                {
                    return;
                }

                // The designer must keep rendering with an incomplete template, so the exception
                // is suppressed there.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture, "Template cannot be applied to C1TreeViewLine.\nDetails: {0}", missing));
                }
            }
        }

        private T GetTemplatePart<T>(string name, bool optional, ref string missing) where T : class
        {
            var part = GetTemplateChild(name);
            // Records a description of a missing or mistyped part into missing instead of
            // throwing, so all parts can be checked before failing once.
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, part, optional, ref missing);
            return part as T;
        }
    }
}

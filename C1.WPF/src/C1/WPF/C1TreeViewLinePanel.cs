using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Represents a user interface (UI) element that holds and arranges objects containing one or more C1TreeViewLines.
    /// </summary>
    public class C1TreeViewLinePanel : Canvas
    {
        /// <summary>
        /// Identifies the <see cref="LineStroke"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineStrokeProperty = DependencyProperty.Register(
            "LineStroke", typeof(Brush), typeof(C1TreeViewLinePanel), new PropertyMetadata(new SolidColorBrush(Colors.Black), OnLineStrokeChanged)
        );

        /// <summary>
        /// Identifies the <see cref="LineThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineThicknessProperty = DependencyProperty.Register(
                "LineThickness", typeof(double), typeof(C1TreeViewLinePanel), new PropertyMetadata(1.0, OnLineThicknessChanged)
            );

        /// <summary>
        /// Identifies the <see cref="LineDashArray"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineDashArrayProperty = DependencyProperty.Register(
            "LineDashArray", typeof(DoubleCollection), typeof(C1TreeViewLinePanel), new PropertyMetadata(null, OnLineDashArrayChanged)
        );

        /// <summary>
        /// Identifies the <see cref="LineStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register(
            "LineStyle", typeof(Style), typeof(C1TreeViewLinePanel), new PropertyMetadata(OnLineStyleChanged)
            );

        static C1TreeViewLinePanel()
        {
            // Stretching in both directions lets the panel fill its cell so its rendered height
            // matches the row height the line must span.
            HorizontalAlignmentProperty.OverrideMetadata(typeof(C1TreeViewLinePanel), new FrameworkPropertyMetadata(HorizontalAlignment.Stretch));
            VerticalAlignmentProperty.OverrideMetadata(typeof(C1TreeViewLinePanel), new FrameworkPropertyMetadata(VerticalAlignment.Stretch));
            FocusableProperty.OverrideMetadata(typeof(C1TreeViewLinePanel), new FrameworkPropertyMetadata(false));
        }

        private void InitializeEvents()
        {
        }

        /// <summary>
        /// Called when the layout has changed.
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Line height follows the panel's rendered height, so the line is created or resized
            // after every layout pass that changes size.
            UpdateLinesHeight(sizeInfo.NewSize.Height);
        }

        private void UpdateLinesHeight(double height)
        {
            // A zero height removes the line entirely; the next non-zero size recreates it with
            // fresh bindings.
            if(height == 0)
            {
                Children.Clear();
            }
            else if(Children.Count == 0)
            {
                // Creates line
                var line = new C1TreeViewLine();

                // Sets line parameters
                line.SetBinding(StyleProperty, new System.Windows.Data.Binding
                {
                    Source = this,
                    Path = new PropertyPath(nameof(LineStyle)),
                });

                line.SetBinding(C1TreeViewLine.StrokeProperty, new System.Windows.Data.Binding
                {
                    Source = this,
                    Path = new PropertyPath(nameof(LineStroke)),
                });
                line.SetBinding(C1TreeViewLine.StrokeThicknessProperty, new System.Windows.Data.Binding
                {
                    Source = this,
                    Path = new PropertyPath(nameof(LineThickness)),
                });
                // The dash array is bound so that changes made on the panel propagate to the line
                // and then, via its change event, to the template shape.
                line.SetBinding(C1TreeViewLine.StrokeDashArrayProperty, new System.Windows.Data.Binding
                {
                    Source = this,
                    Path = new PropertyPath(nameof(LineDashArray)),
                });

                // The panel holds at most one line; later size changes only resize Children[0].
                Children.Add(line);
                // The line is pinned to the top of the canvas and stretched to the panel height,
                // so it always spans the whole row, e.g. a 24-unit panel yields a 24-unit line
                // from y 0 to 24.
                line.SetValue(Canvas.TopProperty, 0.0);
                line.Height = height;
            }
            else
            {
                (Children[0] as C1TreeViewLine).Height = height;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="Brush"/> that specifies how the lines of the <see cref="C1TreeViewLinePanel"/> are drawn.
        /// </summary>
        public Brush LineStroke
        {
            get => (Brush)GetValue(LineStrokeProperty);
            set => SetValue(LineStrokeProperty, value);
        }

        private static void OnLineStrokeChanged(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            (c as C1TreeViewLinePanel).OnLineStrokeChanged((Brush)e.OldValue, (Brush)e.NewValue);
        }

        private void OnLineStrokeChanged(Brush oldValue, Brush newValue)
        {
            // Equal old and new values skip the re-measure; reference equality is used for brushes
            // without custom Equals.
            if (!object.Equals(newValue, oldValue))
            {
                this.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets a Double that represents the width of a component.
        /// </summary>
        public double LineThickness
        {
            get => (double)GetValue(LineThicknessProperty);
            set => SetValue(LineThicknessProperty, value);
        }

        private static void OnLineThicknessChanged(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            (c as C1TreeViewLinePanel).OnLineThicknessChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnLineThicknessChanged(double oldValue, double newValue)
        {
            if (newValue != oldValue)
            {
                this.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="DoubleCollection"/> that contains the lengths of the dashes and gaps in a dashed line.
        /// </summary>
        public DoubleCollection LineDashArray
        {
            get => (DoubleCollection)GetValue(LineDashArrayProperty);
            set => SetValue(LineDashArrayProperty, value);
        }

        private static void OnLineDashArrayChanged(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            (c as C1TreeViewLinePanel).OnLineDashArrayChanged((DoubleCollection)e.OldValue, (DoubleCollection)e.NewValue);
        }

        private void OnLineDashArrayChanged(DoubleCollection oldValue, DoubleCollection newValue)
        {
            if (!object.Equals(newValue, oldValue))
            {
                this.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the style that is used when rendering lines of the <see cref="C1TreeViewLinePanel"/>.
        /// </summary>
        public Style LineStyle
        {
            get => (Style)GetValue(LineStyleProperty);
            set => SetValue(LineStyleProperty, value);
        }

        private static void OnLineStyleChanged(DependencyObject c, DependencyPropertyChangedEventArgs e)
        {
            (c as C1TreeViewLinePanel).OnLineStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }

        private void OnLineStyleChanged(Style oldValue, Style newValue)
        {
            if (!object.Equals(newValue, oldValue))
            {
                this.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TreeViewLinePanel"/> class.
        /// </summary>
        public C1TreeViewLinePanel()
        {
            InitializeEvents();
        }
    }
}

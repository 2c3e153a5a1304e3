using System.Windows;
using C1.Chart;

namespace C1.WPF.Chart
{
    /// <summary>
    /// A series that draws error bars around its own data points, delegating measurement and
    /// drawing to an ErrorBarRenderer that it owns.
    /// </summary>
    public class ErrorBar : Series, IErrorBar
    {
        #region ** fields

        /// <summary>
        /// Created once in the constructor and never replaced, so every override below can use it
        /// without a null check.
        /// </summary>
        private ErrorBarRenderer _ea;

        public ErrorBar()
        {
            _ea = new ErrorBarRenderer(this);
        }

        #endregion

        #region ** dependency properties

        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register(
            "Direction", typeof(ErrorBarDirection), typeof(ErrorBar),
            new PropertyMetadata(ErrorBarDirection.Both, OnPropertyChanged));

        public static readonly DependencyProperty EndStyleProperty = DependencyProperty.Register(
            "EndStyle", typeof(ErrorBarEndStyle), typeof(ErrorBar),
            new PropertyMetadata(ErrorBarEndStyle.Cap, OnPropertyChanged));

        public static readonly DependencyProperty ErrorAmountProperty = DependencyProperty.Register(
            "ErrorAmount", typeof(ErrorAmount), typeof(ErrorBar),
            new PropertyMetadata(ErrorAmount.FixedValue, PropertyChangedCallbackErrorAmount));

        /// <summary>
        /// The amount properties share one callback so that any change to how the error is measured
        /// resets the renderer before the chart is told to update.
        /// </summary>
        public static readonly DependencyProperty CustomPlusErrorValueProperty = DependencyProperty.Register(
            "CustomPlusErrorValue", typeof(double), typeof(ErrorBar),
            new PropertyMetadata(0d, PropertyChangedCallbackErrorAmount));

        public static readonly DependencyProperty CustomMinusErrorValueProperty = DependencyProperty.Register(
            "CustomMinusErrorValue", typeof(double), typeof(ErrorBar),
            new PropertyMetadata(0d, PropertyChangedCallbackErrorAmount));

        public static readonly DependencyProperty ErrorValueProperty = DependencyProperty.Register(
            "ErrorValue", typeof(double), typeof(ErrorBar),
            new PropertyMetadata(0d, PropertyChangedCallbackErrorAmount));

        public static readonly DependencyProperty ErrorBarStyleProperty = DependencyProperty.Register(
            "ErrorBarStyle", typeof(ChartStyle), typeof(ErrorBar),
            new PropertyMetadata(null, OnPropertyChanged));

        #endregion

        #region ** object model

        /// <summary>
        /// Gets or sets a value indicating whether the Error Bar display be shown on the high side or low side.
        /// </summary>
        public ErrorBarDirection Direction
        {
            get { return (ErrorBarDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the Error Bar caps.
        /// </summary>
        public ErrorBarEndStyle EndStyle
        {
            get { return (ErrorBarEndStyle)GetValue(EndStyleProperty); }
            set { SetValue(EndStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value representing the amount of error to display on the chart.
        /// </summary>
        public ErrorAmount ErrorAmount
        {
            get { return (ErrorAmount)GetValue(ErrorAmountProperty); }
            set { SetValue(ErrorAmountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the positive error value of the Error Bar when the <see cref="ErrorAmount"/> property is set to a custom amount.
        /// </summary>
        public double CustomPlusErrorValue
        {
            get { return (double)GetValue(CustomPlusErrorValueProperty); }
            set { SetValue(CustomPlusErrorValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the negative error value of the Error Bar when the <see cref="ErrorAmount"/> property is set to a custom amount.
        /// </summary>
        public double CustomMinusErrorValue
        {
            get { return (double)GetValue(CustomMinusErrorValueProperty); }
            set { SetValue(CustomMinusErrorValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the Error Bar when the <see cref="ErrorAmount"/> property is set to <see cref="C1.Chart.ErrorAmount.FixedValue"/>.
        /// </summary>
        public double ErrorValue
        {
            get { return (double)GetValue(ErrorValueProperty); }
            set { SetValue(ErrorValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the style of the error bar.
        /// </summary>
        public ChartStyle ErrorBarStyle
        {
            get
            {
                return (ChartStyle)GetValue(ErrorBarStyleProperty);
            }
            set
            {
                SetValue(ErrorBarStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets a value that indicates whether this <see cref="ErrorBar"/> has custom symbol.
        /// </summary>
        protected override bool HasCustomSymbol
        {
            get { return true; }
        }
        #endregion

        #region ** property changes handlers

        private static void PropertyChangedCallbackErrorAmount(DependencyObject depobj, DependencyPropertyChangedEventArgs e)
        {
            // The cast yields null for any other DependencyObject, in which case only the general
            // change notification runs.
            ErrorBar errorBar = depobj as ErrorBar;
            // The reset comes first so that the redraw triggered by OnPropertyChanged works from
            // the new amount rather than one computed earlier.
            errorBar?.RefreshErrorBar();
            OnPropertyChanged(depobj, e);
        }

        /// <summary>
        /// Called from the amount callbacks; Direction, EndStyle and ErrorBarStyle changes skip it
        /// and only raise the general notification.
        /// </summary>
        internal void RefreshErrorBar()
        {
            _ea.Reset();
        }

        #endregion

        #region ** overrides

        /// <summary>
        /// The data bounds come from the renderer so that, where it widens them, bars reaching past
        /// the plotted values still fit the axes.
        /// </summary>
        protected override _Rect? GetDataRect(_Rect currentRect)
        {
            return _ea.GetErrorRect(currentRect);
        }

        /// <summary>
        /// The base symbol is drawn first and the bar afterwards, so the bar is painted over the
        /// symbol.
        /// </summary>
        protected override void OnSymbolRendered(IRenderEngine engine, int i, double x, double y)
        {
            base.OnSymbolRendered(engine, i, x, y);
            _ea.Render(engine, i, x, y);
        }

        /// <summary>
        /// The name "ErrorBar" is routed to ErrorBarStyle, and every other name goes to the base
        /// series; a null style clears the property.
        /// </summary>
        protected override void SetStyle(_Style style, string name)
        {
            // The wrapper is built before the name is checked, but only the "ErrorBar" branch uses
            // it; the base call gets the original style.
            var cs = style == null ? null : new ChartStyle(style);
            if (name == "ErrorBar")
            {
                ErrorBarStyle = cs;
            }
            else
            {
                base.SetStyle(style, name);
            }
        }

        /// <summary>
        /// Returns null for "ErrorBar" when no ErrorBarStyle is set, rather than falling back to
        /// the series style.
        /// </summary>
        protected override _Style GetStyle(string name = null)
        {
            return name == "ErrorBar"
                ? ErrorBarStyle?.ToStyle()
                : base.GetStyle(name);
        }

        #endregion
    }
}

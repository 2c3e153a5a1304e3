namespace C1.WPF.Chart
{
    using System;
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Shapes;
    using C1.Chart;

    /// <summary>
    /// Represents the trend line, which represents a smooth line that shows the overall trends
    /// Allows to find a function which best describes some Y values for all X values. 
    /// </summary>
    public class TrendLine: Series, ISeries
    {
        TrendLineCalculator _calculator;

        /// <summary>
        /// Creates a new instance of the <see cref="TrendLine"/> class.
        /// </summary>
        public TrendLine()
        {
            _calculator = new TrendLineCalculator();
            _calculator.PropertyChanged += new PropertyChangedEventHandler(OnCalculatorPropertyChanged);
        }

        /// <summary>
        /// Gets or sets the fit type of the trend line.
        /// </summary>
        public FitType FitType
        {
            get { return (FitType)GetValue(FitTypeProperty); }
            set { SetValue(FitTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the order of the fitting function.
        /// </summary>
        public int Order
        {
            get { return (int)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of points used to draw the trend line.
        /// </summary>
        public int SampleCount
        {
            get { return (int)GetValue(SampleCountProperty); }
            set { SetValue(SampleCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimal X value of the trend line.
        /// </summary>
        public double MinX
        {
            get { return (double)GetValue(MinXProperty); }
            set { SetValue(MinXProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximal X value of the trend line.
        /// </summary>
        public double MaxX
        {
            get { return (double)GetValue(MaxXProperty); }
            set { SetValue(MaxXProperty, value); }
        }

        /// <summary>
        /// Gets the coefficients of the fitting function.
        /// </summary>
        public double[] Coefficients
        {
            get
            {
                if (_calculator.Coeffs == null)
                {
                    // The fit is computed lazily on first read. X values come from dimension 1 and
                    // Y values from dimension 0, which is why they are passed in that order.
                    _calculator.Calculate(base.GetValues(1), base.GetValues(0));
                }
                return _calculator.Coeffs;
            }
        }

        /// <summary>
        /// Gets the calculated values of the trend line for the specified dimension.
        /// </summary>
        /// <param name="dim">Dimension index: 0 for Y values, 1 for X values.</param>
        /// <returns>Array of values.</returns>
        public override double[] GetValues(int dim)
        {
            // Recalculates on every call, so the points always reflect the current data and fit
            // settings. Dimensions other than 0 and 1 return null.
            _calculator.Calculate(base.GetValues(1), base.GetValues(0));
            if (dim == 0)
            {
                return _calculator.YVals;
            }
            if (dim == 1)
            {
                return _calculator.XVals;
            }
            return null;
        }

        /// <summary>
        /// Calculates the value of the fitting function at the specified point.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <returns>Y value of the fitting function.</returns>
        public double Approximate(double x)
        {
            // Uses cached coefficients when they exist. ClearCache on a source change is what
            // makes them stale data get refitted.
            if (_calculator.Coeffs == null)
            {
                _calculator.Calculate(base.GetValues(1), base.GetValues(0));
            }
            return CurveMath.Approximate(FitType, _calculator.Coeffs, x);
        }

        /// <summary>
        /// Gets the regression statistics of the trend line.
        /// </summary>
        /// <returns>Regression statistics.</returns>
        public RegressionStatistics GetRegressionStatistics()
        {
            // Statistics are computed from the current data on each call and do not use cached
            // coefficients.
            return _calculator.GetRegressionStatistics(base.GetValues(1), base.GetValues(0));
        }

        C1.Chart.ChartType? ISeries.ChartType
        {
            get { return C1.Chart.ChartType.Line; }
            // The setter does nothing, so a trend line always draws as a line whatever chart type
            // is assigned.
            set { }
        }

        /// <summary>
        /// Called after the items source has been changed.
        /// </summary>
        protected override void OnItemsSourceChanged()
        {
            // The cache is cleared before the base handler runs, so any redraw the base handler
            // triggers fits the new data.
            _calculator.ClearCache();
            base.OnItemsSourceChanged();
        }

        /// <summary>
        /// Each fit property is copied into the calculator. The calculator then raises
        /// PropertyChanged, and that redraws the series.
        /// </summary>
        private static void OnFitTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrendLine)d)._calculator.FitType = ((TrendLine)d).FitType;
        }

        private static void OnOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrendLine)d)._calculator.Order = ((TrendLine)d).Order;
        }

        private static void OnSampleCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrendLine)d)._calculator.SampleCount = ((TrendLine)d).SampleCount;
        }

        private static void OnMinXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrendLine)d)._calculator.MinX = ((TrendLine)d).MinX;
        }

        private static void OnMaxXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrendLine)d)._calculator.MaxX = ((TrendLine)d).MaxX;
        }

        /// <summary>
        /// Identifies the <see cref="FitType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FitTypeProperty =
            DependencyProperty.Register("FitType", typeof(FitType), typeof(TrendLine),
                new PropertyMetadata(FitType.Linear, OnFitTypeChanged));

        /// <summary>
        /// Identifies the <see cref="Order"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrderProperty =
            DependencyProperty.Register("Order", typeof(int), typeof(TrendLine),
                new PropertyMetadata(2, OnOrderChanged));

        /// <summary>
        /// Identifies the <see cref="SampleCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SampleCountProperty =
            DependencyProperty.Register("SampleCount", typeof(int), typeof(TrendLine),
                new PropertyMetadata(200, OnSampleCountChanged));

        /// <summary>
        /// Identifies the <see cref="MinX"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinXProperty =
            DependencyProperty.Register("MinX", typeof(double), typeof(TrendLine),
                new PropertyMetadata(double.NaN, OnMinXChanged));

        /// <summary>
        /// Identifies the <see cref="MaxX"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxXProperty =
            DependencyProperty.Register("MaxX", typeof(double), typeof(TrendLine),
                new PropertyMetadata(double.NaN, OnMaxXChanged));

        /// <summary>
        /// This is the only path by which setting a fit property redraws the series.
        /// </summary>
        private void OnCalculatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Invalidate();
        }
    }
}

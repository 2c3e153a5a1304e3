using System.ComponentModel;
using System.Linq;
using C1.Chart;

using System;
using System.Collections.Generic;

#if !WPF_DOT_NET
#endif

namespace C1.Chart
{
    /// <summary>
    /// Calculates trend line data and regression coefficients for the given input.
    /// </summary>
    public class TrendLineCalculator : System.ComponentModel.INotifyPropertyChanged
    {
        private FitType fitType;
        private double[] _xVals, _yVals;
        private double[] _coeffs;

        /// <summary>
        /// Default value for the <see cref="TrendLineCalculator.FitType"/> property.
        /// </summary>
        public const FitType FitTypeDef = C1.Chart.FitType.Linear;

        /// <summary>
        /// Default value for the <see cref="TrendLineCalculator.Order"/> property.
        /// </summary>
        public const int OrderDef = 2;

        /// <summary>
        /// Default value for the <see cref="TrendLineCalculator.SampleCount"/> property.
        /// </summary>
        public const int SampleCountDef = 200;

        /// <summary>
        /// Default value for the <see cref="TrendLineCalculator.MinX"/> and <see cref="TrendLineCalculator.MaxX"/> properties.
        /// </summary>
        public const double MinxMaxxDef = double.NaN;

        private int _order = TrendLineCalculator.OrderDef;
        private int _sample = TrendLineCalculator.SampleCountDef;
        private double _minX = TrendLineCalculator.MinxMaxxDef;
        private double _maxX = TrendLineCalculator.MinxMaxxDef;

        /// <summary>
        /// Gets or sets the trend type used by this TrendLineCalculator.
        /// </summary>
        public FitType FitType
        {
            get { return fitType; }
            set
            {
                if (fitType != value)
                {
                    fitType = value;
                    ClearCache();
#if !SILVERLIGHT
                    RaisePropertyChanged("FitType");
#else
                    RaisePropertyChanged("FitType");
#endif
                }
            }
        }

        /// <summary>
        /// Gets or sets the order of regression polynom calculated by this TrendLineCalculator, for FitType.Polynom and FitType.Fourier.
        /// </summary>
        public int Order
        {
            get { return _order; }
            set
            {
                if (_order != value)
                {
                    _order = value;
                    ClearCache();
#if !SILVERLIGHT
                    RaisePropertyChanged("Order");
#else
                    RaisePropertyChanged("Order");
#endif
                }
            }
        }

        /// <summary>
        /// Gets or sets the sample count used by this TrendLineCalculator.
        /// </summary>
        public int SampleCount
        {
            get { return _sample; }
            set
            {
                if (_sample != value)
                {
                    _sample = value;
                    ClearCache();
#if !SILVERLIGHT
                    RaisePropertyChanged("SampleCount");
#else
                    RaisePropertyChanged("SampleCount");
#endif
                }
            }
        }

        /// <summary>
        /// Gets or sets the MinX used by this TrendLineCalculator. This value can be Nan to use the minimum valid value from the input.
        /// </summary>
        public double MinX
        {
            get { return _minX; }
            set
            {
                if (_minX != value)
                {
                    _minX = value;
                    ClearCache();
#if !SILVERLIGHT
                    RaisePropertyChanged("MinX");
#else
                    RaisePropertyChanged("MinX");
#endif
                }
            }
        }

        /// <summary>
        /// Gets or sets the MaxX used by this TrendLineCalculator. This value can be Nan to use the maximum valid value from the input.
        /// </summary>
        public double MaxX
        {
            get { return _maxX; }
            set
            {
                if (_maxX != value)
                {
                    _maxX = value;
                    ClearCache();
#if !SILVERLIGHT
                    RaisePropertyChanged("MaxX");
#else
                    RaisePropertyChanged("MaxX");
#endif
                }
            }
        }

        /// <summary>
        /// Gets optional XVals as calculated by this TrendLineCalculator.
        /// </summary>
        public double[] XVals
        {
            get { return _xVals; }
        }

        /// <summary>
        /// Gets optional YVals as calculated by this TrendLineCalculator.
        /// </summary>
        public double[] YVals
        {
            get { return _yVals; }
        }

        /// <summary>
        /// Gets optional Coeffs for the regression function.
        /// </summary>
        public double[] Coeffs
        {
            get { return _coeffs; }
        }

        /// <summary>
        /// Clears the cached result values.
        /// </summary>
        public void ClearCache()
        {
            _xVals = null;
            _yVals = null;
            _coeffs = null;
        }

        /// <summary>
        /// Calculates result (XVals, YVals, Coeffs) for the given input.
        /// </summary>
        /// <param name="xvals">Array of x coordinates.</param>
        /// <param name="yvals">Array of y coordinates.</param>
        /// <returns>True if calculation succeeded, False otherwise.</returns>
        public bool Calculate(double[] xvals, double[] yvals)
        {
            if (_xVals != null && _yVals != null)
                return true;

            if (xvals == null && yvals != null)
            {
                int count = yvals.Length;
                xvals = new double[count];
                for (int i = 0; i < count; i++)
                    xvals[i] = i;
            }

            if (xvals != null && yvals != null)
            {
                double minX = MinX, maxX = MaxX;

                // calc min max average etc. for input independent fit types
                switch (this.fitType)
                {
                    case FitType.AverageX:
                    case FitType.AverageY:
                    case FitType.MinX:
                    case FitType.MinY:
                    case FitType.MaxX:
                    case FitType.MaxY:
                        return this.calcBounds(xvals, yvals);
                }

                int i0, count0;
                i0 = 0;
                count0 = Math.Min(xvals.Length, yvals.Length);
                List<double> lx = new List<double>(), ly = new List<double>();

                double minx = double.MaxValue, maxx = double.MinValue;
                for (int i = i0; i < count0; i++)
                {
                    if (DataUtils.IsValid(xvals[i], yvals[i]))
                    {
                        lx.Add(xvals[i]);
                        if (xvals[i] < minx)
                            minx = xvals[i];
                        if (xvals[i] > maxx)
                            maxx = xvals[i];
                        ly.Add(yvals[i]);
                    }
                }
                xvals = lx.ToArray();
                yvals = ly.ToArray();
                count0 = xvals.Length;

                // calculate fit parameters
                int o = Math.Min(this._order + 1, count0);
                int sample = Math.Max(this.SampleCount - 1, 1);

                this._coeffs = new double[o];

                if (!CurveMath.calc(count0, xvals, yvals, o, this._coeffs, fitType, false))
                    return false;

                if (!double.IsNaN(minX)) minx = minX;
                if (!double.IsNaN(maxX)) maxx = maxX;
                double delta = (maxx - minx) / (sample - 1);
                this._xVals = new double[sample];
                this._yVals = new double[sample];

                for (int i = 0; i < sample; i++)
                {
                    double x = minx + delta * i;
                    double y = CurveMath.calc(this.fitType, this._coeffs, x);
                    this._xVals[i] = x;
                    this._yVals[i] = y;
                }
            }
            return true;
        }

        /// <summary>
        /// Use this to get statistics on regression to get information about goodness of fit: RMS, etc.
        /// </summary>
        public RegressionStatistics GetRegressionStatistics(double[] xs, double[] ys)
        {
            this.Calculate(xs, ys);

            int count = xs.Length;
            double[] fys = new double[count];

            for (int i = 0; i < count; i++)
            {
                fys[i] = CurveMath.calc(this.FitType, this.Coeffs, xs[i]);
            }
            int degFreedom = 2; // number of parameters in the fitting function
            switch (this.FitType)
            {
                case FitType.Polynom:
                case FitType.Fourier:
                    degFreedom = this.Order + 1;
                    break;
                case FitType.AverageX:
                case FitType.AverageY:
                case FitType.MinX:
                case FitType.MinY:
                case FitType.MaxX:
                case FitType.MaxY:
                    degFreedom = 1;
                    break;
            }

            return new RegressionStatistics(ys, fys, count-degFreedom);
        }



        private bool calcBounds(double[] xs, double[] ys)
        {
            int count = Math.Min(xs.Length, ys.Length);
            FitType ftype = this.fitType;

            double minx = double.MaxValue, maxx = double.MinValue;
            double miny = double.MaxValue, maxy = double.MinValue;
            double sumx = 0, sumy = 0;
            int count0 = 0;
            for (int i = 0; i < count; i++)
            {
                double x = xs[i];
                double y = ys[i];
                if (DataUtils.IsValid(x, y))
                {
                    if (x < minx)
                        minx = x;
                    if (x > maxx)
                        maxx = x;
                    sumx += x;
                    if (y < miny)
                        miny = y;
                    if (y > maxy)
                        maxy = y;
                    sumy += y;
                    count0++;
                }
            }

            if (count0 == 0)
                return false;
            sumx /= count0;
            sumy /= count0;

            this._xVals = new double[2];
            this._yVals = new double[2];
            switch (ftype)
            {
                case FitType.MinX:
                    this._xVals[0] = minx;
                    this._xVals[1] = minx;
                    this._yVals[0] = miny;
                    this._yVals[1] = maxy;
                    break;
                case FitType.MaxX:
                    this._xVals[0] = maxx;
                    this._xVals[1] = maxx;
                    this._yVals[0] = miny;
                    this._yVals[1] = maxy;
                    break;
                case FitType.MinY:
                    this._xVals[0] = minx;
                    this._xVals[1] = maxx;
                    this._yVals[0] = miny;
                    this._yVals[1] = miny;
                    break;
                case FitType.MaxY:
                    this._xVals[0] = minx;
                    this._xVals[1] = maxx;
                    this._yVals[0] = maxy;
                    this._yVals[1] = maxy;
                    break;
                case FitType.AverageX:
                    this._xVals[0] = sumx;
                    this._xVals[1] = sumx;
                    this._yVals[0] = miny;
                    this._yVals[1] = maxy;
                    break;
                case FitType.AverageY:
                    this._xVals[0] = minx;
                    this._xVals[1] = maxx;
                    this._yVals[0] = sumy;
                    this._yVals[1] = sumy;
                    break;
            }
            return true;
        }


#if !SILVERLIGHT  && !WPF_DOT_NET
        [field: NonSerialized()]
#endif
        public event PropertyChangedEventHandler PropertyChanged;

#if LWR
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
#endif
        private void RaisePropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
#if !SILVERLIGHT
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
#else
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
#endif
        }
    }
}

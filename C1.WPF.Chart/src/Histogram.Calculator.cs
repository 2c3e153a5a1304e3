using System.ComponentModel;
using System.Linq;
using C1.Chart;

using System;
using System.Collections.Generic;

#if !WPF_DOT_NET
#endif

internal class HistogramCalculator : System.ComponentModel.INotifyPropertyChanged
{
    private double[] _xVals, _yVals;
    private string[] _xLabels;
    private List<string> _labelSource;
    private HistogramBinning _binningMode;
    private const string LabelFormat = "0";
    protected double[] cumulativeCounts;

    private bool _sortDescending = false;

    /// <summary>
    /// Gets or sets the sort order for histogram categories. 
    /// By default histogram categories will be sorted in ascending value order. Set to true to sort in descending order.
    /// </summary>
    public bool SortDescending
    {
        get { return _sortDescending; }
        set
        {
            if (_sortDescending != value)
            {
                _sortDescending = value;
                this.ClearCache();
#if !SILVERLIGHT
                OnPropertyChanged("SortDescending");
#else
                OnPropertyChanged("SortDescending");
#endif
            }
        }
    }

    /// <summary>
    /// Gets the cumulative bin counts calculated by this HistogramCalculator.
    /// </summary>
    public double[] CumulativeCounts 
    {
        get { return cumulativeCounts; }
    }

    private bool _cumulativeMode = false;

    /// <summary>
    /// Gets or sets whether the probability density function (false, default) or cumulative distribution function (true) is calculated.
    /// </summary>
    public bool CumulativeMode
    {
        get { return _cumulativeMode; }
        set
        {
            if (_cumulativeMode != value)
            {
                _cumulativeMode = value;
                ClearCache();
#if !SILVERLIGHT
                OnPropertyChanged("CalculationMode");
#else
                OnPropertyChanged("CalculationMode");
#endif
            }
        }
    }

    /// <summary>
    /// Gets or sets the binning mode used by this HistogramCalculator.
    /// </summary>
    public HistogramBinning BinningMode
    {
        get { return _binningMode; }
        set
        {
            if (_binningMode != value)
            {
                _binningMode = value;
                ClearCache();
#if !SILVERLIGHT
                OnPropertyChanged("BinningMode");
#else
                OnPropertyChanged("BinningMode");
#endif
            }
        }
    }



    private double _binWidth = double.NaN;
    private double _autoBinWidth = double.NaN;
    private double _overflowBin = double.NaN, _underflowBin = double.NaN;

    /// <summary>
    /// Gets or sets the width of each bin for this HistogramCalculator. Only positive values are accepted.
    /// </summary>
    public double BinWidth
    {
        get { return _binWidth; }
        set
        {
            if (_binWidth != value && value > 0)
            {
                _binWidth = value;
                ClearCache();
#if !SILVERLIGHT
                OnPropertyChanged("BinWidth");
#else
                OnPropertyChanged("BinWidth");
#endif
            }
        }
    }

    /// <summary>
    /// Gets or sets the value above which data goes to the overflow bin. NaN calculates it automatically.
    /// </summary>
    public double OverflowBin
    {
        get { return _overflowBin; }
        set
        {
            if (_overflowBin != value)
            {
                _overflowBin = value;
                ClearCache();
#if !SILVERLIGHT
                OnPropertyChanged("OverflowBin");
#else
                OnPropertyChanged("OverflowBin");
#endif
            }
        }
    }


    /// <summary>
    /// Gets or sets the value at or below which data goes to the underflow bin. NaN calculates it automatically.
    /// </summary>
    public double UnderflowBin
    {
        get { return _underflowBin; }
        set
        {
            if (_underflowBin != value)
            {
                _underflowBin = value;
                ClearCache();
#if !SILVERLIGHT
                OnPropertyChanged("UnderflowBin");
#else
                OnPropertyChanged("UnderflowBin");
#endif
            }
        }
    }

    private int _numberOfBins;

    /// <summary>
    /// Gets or sets the number of bins for BinningMode.NumberOfBins for this HistogramCalculator.    
    /// </summary>
    public int NumberOfBins
    {
        get { return _numberOfBins; }
        set
        {
            if (_numberOfBins != value && value > 0)
            {
                _numberOfBins = value;
                ClearCache();
#if !SILVERLIGHT
                OnPropertyChanged("NumberOfBins");
#else
                OnPropertyChanged("NumberOfBins");
#endif
            }
        }
    }

    private bool _showOverflowBin = false;
    /// <summary>
    /// Gets or sets if this HistogramCalculator displays overflow bin.
    /// </summary>
    public bool ShowOverflowBin
    {
        get { return _showOverflowBin; }
        set
        {
            if (_showOverflowBin != value)
            {
                _showOverflowBin = value;
                ClearCache();
#if !SILVERLIGHT
                OnPropertyChanged("ShowOverflowBin");
#else
                OnPropertyChanged("ShowOverflowBin");
#endif
            }
        }
    }

    private bool _showUnderflowBin = false;
    /// <summary>
    /// Gets or sets if this HistogramCalculator displays underflow bin.
    /// </summary>
    public bool ShowUnderflowBin
    {
        get { return _showUnderflowBin; }
        set
        {
            if (_showUnderflowBin != value)
            {
                _showUnderflowBin = value;
                ClearCache();
#if !SILVERLIGHT
                OnPropertyChanged("ShowUnderflowBin");
#else
                OnPropertyChanged("ShowUnderflowBin");
#endif
            }
        }
    }

    /// <summary>
    /// Gets the bin positions as calculated by this HistogramCalculator.
    /// </summary>
    public double[] BinPositions
    {
        get { return _xVals; }
    }

    /// <summary>
    /// Gets the bin labels as calculated by this HistogramCalculator.
    /// </summary>
    public string[] GetBinLabels()
    {
        return _xLabels;
    }

    /// <summary>
    /// Gets the bin counts as calculated by this HistogramCalculator.
    /// </summary>
    public double[] BinCounts
    {
        get { return _yVals; }
    }

    public void ClearCache()
    {
        _xVals = null;
        _yVals = null;
        cumulativeCounts = null;
        if (_binWidth == _autoBinWidth) { _binWidth = double.NaN; }
    }


    private double GetStdev(double[] input)
    {
        double res = 0;
        double avg = input.Average();

        res = Math.Sqrt(input.Sum(d => (d - avg) * (d - avg)) / (input.Length - 1));
        return res;
    }

    private double GetMinWidth(double[] input)
    {
        double res = Double.MinValue;

        res = input.Average() - GetStdev(input) * 3;
        return res;
    }

    private double GetMaxWidth(double[] input)
    {
        double res = Double.MinValue;

        res = input.Average() + GetStdev(input) * 3;
        return res;
    }

    private double GetInterVal(double[] input)
    {
        return 3.5 * GetStdev(input) / Math.Pow((double)input.Length, (1.0f / 3.0f));
    }

    /// <summary>
    /// Calculates result (BinPositions, BinCounts) for the given input.
    /// </summary>
    /// <param name="xvals">Х values for distribution</param>
    /// <param name="yvals">Y values</param>
    public void Calculate(double[] xvals, double[] yvals, System.Nullable<ChartType> type, List<string> xLabels = null)
    {
        //For bar charts calculator must return X and Y, for other histograms - bins
        if (xvals == null && yvals != null)
        {
            int count = yvals.Length;
            xvals = new double[count];
            for (int i = 0; i < count; i++)
                xvals[i] = i;
        }

        if (xvals != null && yvals != null)
        {
            double[] xs = xvals, ys = yvals;
            int[] keep = Enumerable.Range(0, Math.Max(xs.Length, ys.Length)).Where(i => (i >= xs.Length || !Double.IsNaN(xs[i])) && (i >= ys.Length || !Double.IsNaN(ys[i]))).ToArray();
            xvals = keep.Where(i => i < xs.Length).Select(i => xs[i]).ToArray();
            yvals = keep.Where(i => i < ys.Length).Select(i => ys[i]).ToArray();
            if (xLabels != null && keep.Length < Math.Max(xs.Length, ys.Length)) { List<string> labels = xLabels; xLabels = keep.Where(i => i < labels.Count).Select(i => labels[i]).ToList(); }

            if (type == null || RenderUtils.IsHistogram(type))
            {
                this.ComputeBins(xvals, yvals);

                if (_cumulativeMode && cumulativeCounts == null && this.BinCounts != null)
                {
                    cumulativeCounts = new double[this.BinCounts.Length];
                    cumulativeCounts[0] = this.BinCounts[0];

                    for (int i = 1; i < this.BinCounts.Length; i++)
                        cumulativeCounts[i] = this.BinCounts[i] + cumulativeCounts[i - 1];
                }
            }

            else
            {
                this.BarCalculate(xvals, yvals, xLabels);
            }
        }
    }

    internal void ComputeBins(double[] xvals, double[] yvals)
    {
        if (_xVals != null && _yVals != null) { return; }

        int len = Math.Min(xvals.Length, yvals.Length);
        if (len == 0)
        {
            return;
        }
        double min = xvals.Min();

        if (double.IsNaN(_binWidth) || _binWidth <= 0) { _autoBinWidth = _binWidth = GetInterVal(xvals); }

        Dictionary<double, double> dict = new Dictionary<double, double>();

        double start = _binWidth > 0 ? Math.Floor(min / _binWidth) * _binWidth : min;

        for (int i = 0; i < len; i++)
        {
            double key = _binWidth > 0 ? Math.Round(start + (Math.Floor(Math.Round((xvals[i] - start) / _binWidth, 14)) * _binWidth), 14) : start;

            if (!dict.ContainsKey(key)) { dict.Add(key, 0d); }
            dict[key] = dict[key] + 1;
        }

        var dictRes = dict.OrderBy(t => t.Key);

        BuildBins(ref _xVals, ref _yVals, dictRes);
    }

    protected virtual void BuildBins(ref double[] xVals, ref double[] yVals, System.Linq.IOrderedEnumerable<KeyValuePair<double, double>> dictOrdered)
    {
        int count = dictOrdered.Count();

        xVals = new double[count];
        yVals = new double[count];

        for (int i = 0; i < count; i++)
        {
            var kv = dictOrdered.ElementAt(i);
            xVals[i] = kv.Key;
            yVals[i] = kv.Value;
        }
    }

    private void BarCalculate(double[] xvals, double[] yvals, List<string> xLabels = null)
    {
        if (_xVals != null && _yVals != null && xLabels == this._labelSource) { return; }

        _labelSource = xLabels;

        Dictionary<string, double> dict = new Dictionary<string, double>();

        if (xLabels == null)
        {
            List<double> undefinedVals = new List<double>();
            List<double> overflowVals = new List<double>();

            double[] dataWithoutNan = yvals;

            if (yvals.Length == 0) { return; }

            double min = yvals.Min();
            double max = yvals.Max();

            int addToBinCount = 0;

            if (ShowOverflowBin)
            {
                double overflowBin = double.IsNaN(_overflowBin) ? GetMaxWidth(yvals) : _overflowBin;

                undefinedVals = dataWithoutNan.Where(x => x > overflowBin).ToList();

                dataWithoutNan = dataWithoutNan.Where(x => x <= overflowBin).ToArray();

                if (undefinedVals.Count > 0)
                {
                    max = overflowBin;
                    addToBinCount++;
                }
            }

            if (ShowUnderflowBin)
            {
                double underflowBin = double.IsNaN(_underflowBin) ? GetMinWidth(yvals) : _underflowBin;
                overflowVals = dataWithoutNan.Where(x => x <= underflowBin).ToList();
                dataWithoutNan = dataWithoutNan.Where(x => x > underflowBin).ToArray();

                if (overflowVals.Count > 0)
                {
                    min = underflowBin;
                    addToBinCount++;
                }
            }

            if (BinningMode == HistogramBinning.Automatic)
            {
                _binWidth = GetInterVal(yvals);
                _numberOfBins = (int)Math.Ceiling((max - min) / _binWidth) + addToBinCount;
            }
            else if (BinningMode == HistogramBinning.NumberOfBins)
            {
                int binCount = _numberOfBins - addToBinCount;
                _binWidth = (binCount > 0) ? ((max - min) / binCount) : Double.NaN;
            }
            else if (BinningMode == HistogramBinning.BinWidth)
            {
                if (Double.IsNaN(_binWidth) || _binWidth <= 0)
                {
                    _autoBinWidth = _binWidth = GetInterVal(yvals);
                }
                _numberOfBins = (int)Math.Ceiling((max - min) / _binWidth) + addToBinCount;
            }

            //Define overflow and underflow
            if (ShowUnderflowBin && overflowVals.Count > 0)
            {
                dict.Add(String.Format("≤ {0}", min.ToString(LabelFormat)), overflowVals.Count);
            }

            if (!Double.IsNaN(_binWidth))
            {
                for (double lower = min; lower < max; lower += _binWidth)
                {
                    double upper = lower + _binWidth;

                    if ((upper > max && ShowOverflowBin && undefinedVals.Count > 0)) { upper = max; }

                    if (dict.Count == 0)
                    {
                        dict.Add(String.Format("[{0}-{1}]", lower.ToString(LabelFormat), upper.ToString(LabelFormat)), dataWithoutNan.Count((d) => d <= upper && d >= lower));
                    }
                    else
                    {
                        string key = String.Format("({0}-{1}]", lower.ToString(LabelFormat), upper.ToString(LabelFormat));
                        if (!dict.ContainsKey(key))
                        {
                            dict.Add(key, dataWithoutNan.Count((d) => d <= upper && d > lower));
                        }
                    }
                }
            }

            if (ShowOverflowBin && undefinedVals.Count > 0 && dict.Count < _numberOfBins)
            {
                dict.Add(String.Format("> {0}", max.ToString(LabelFormat)), undefinedVals.Count);
            }
        }
        else
        {
            if (xLabels.Count > 0)
            {
                List<KeyValuePair<string, double>> yValuesWithLabels = new List<KeyValuePair<string, double>>();

                for (int i = 0; i < yvals.Length; i++)
                {
                    yValuesWithLabels.Add(new KeyValuePair<string, double>(xLabels.ElementAt<string>(i), yvals[i]));
                }

                foreach (var g in yValuesWithLabels.GroupBy(x => x.Key).Select(g => new { c = g.Sum(x => x.Value), k = g.Key }))
                {
                    dict.Add(g.k, g.c);
                }
            }
        }

        if (dict.Count > 0)
        {
            List<KeyValuePair<string, double>> dictAscDesc = (_sortDescending) ? dict.OrderByDescending(x => x.Value).ToList() : dict.ToList<KeyValuePair<string, double>>();

            _yVals = dictAscDesc.Select(x => x.Value).ToArray();

            _xVals = new double[_yVals.Length];
            for (int i = 0; i < _xVals.Length; i++)
            {
                _xVals[i] = i;
            }

            _xLabels = dictAscDesc.Select(x => x.Key).ToArray();
        }
    }

    #region INotifyPropertyChanged impl
#if !SILVERLIGHT  && !WPF_DOT_NET
    [field: NonSerialized()]
#endif
    public event PropertyChangedEventHandler PropertyChanged;

    internal void OnPropertyChanged(String propertyName)
    {
        if (PropertyChanged != null)
#if !SILVERLIGHT
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
#else
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
#endif
    }
    #endregion

}

internal class PaddedHistogramCalculator : HistogramCalculator
{
    protected override void BuildBins(ref double[] xVals, ref double[] yVals, System.Linq.IOrderedEnumerable<KeyValuePair<double, double>> dictOrdered)
    {
        // To add one zero bin at both start and end of array for proper render (area only bar chart)
        int count = dictOrdered.Count();

        int resCount = count + 2;

        xVals = new double[resCount];
        yVals = new double[resCount];

        for (int i = 0; i < count; i++)
        {
            var kv = dictOrdered.ElementAt(i);
            xVals[i + 1] = kv.Key;
            yVals[i + 1] = kv.Value;
        }

        xVals[0] = xVals[1] - this.BinWidth;
        yVals[0] = 0;

        xVals[resCount - 1] = xVals[resCount - 2] + this.BinWidth;
        yVals[resCount - 1] = 0;
    }
}

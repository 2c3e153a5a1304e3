/*
 * Holds the result of a chart hit test: the chart, the tested pixel point, the element hit and,
 * once SetData or SetDataPoint runs, the series and point index. Item, X, Y and their formatted
 * forms are computed on first read and kept once they are non-null. _getValue resolves values from
 * pie data, multi-pie groups or series arrays, and formats them through the matching axis, with
 * the axes swapped on rotated charts. DataX and DataY convert the tested pixel back to axis
 * values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace C1.Chart
{
    /// <summary>
    /// Provides the information from <see cref="C1.Chart.IChartView.HitTest(System.Windows.Point)"/> method.
    /// </summary>
    public class HitTestInfo
    {
        private IChartBase _chart;
        private _Point     _pt;
        private ChartElement _chartElement = ChartElement.None;
        private ISeries _series;
        /// <summary>
        /// -1 means no point; Item and the value lookups act only on a non-negative index.
        /// </summary>
        private int _pointIndex = -1;
        /// <summary>
        /// NaN until a distance is assigned.
        /// </summary>
        private double _dist = double.NaN;
        private object _item;
        private object _x;
        private string __xfmt;
        private object _y;
        private string __yfmt;
        private DataPoint _dataPoint;
        /// <summary>
        /// Group of a multi-pie point; -1 until SetData splits a flat index.
        /// </summary>
        private int _igr = -1;

        /// <summary>
        /// Series and point stay unset until SetData or SetDataPoint is called.
        /// </summary>
        internal HitTestInfo(IChartBase chart, _Point point, ChartElement element = ChartElement.None)
        {
            _chart = chart;
            _pt = point;
            _chartElement = element;
        }

        internal IChartBase Chart
        {
            get
            {
                return _chart;
            }
        }

        private _Point Point
        {
            get
            {
                return _pt;
            }
        }

        /// <summary>
        /// Gets a reference to the <see cref="ISeries"/> object.
        /// </summary>
        public ISeries Series
        {
            get
            {
                return _series;
            }
        }

        /// <summary>
        /// Gets the index of point in <see cref="ISeries.Values"/> array.
        /// </summary>
        public int PointIndex
        {
            get
            {
                return _pointIndex;
            }
        }

        /// <summary>
        /// Gets the flag indicating which chart element was hit.
        /// </summary>
        public ChartElement ChartElement
        {
            get
            {
                return _chartElement;
            }
            internal set
            {
                _chartElement = value;
            }
        }

        /// <summary>
        /// Gets the distance of point under cursor from the chart element.
        /// </summary>
        public double Distance
        {
            get
            {
                return _dist;
            }
            internal set
            {
                _dist = value;
            }
        }

        /// <summary>
        /// Gets item bound through <see cref="ISeries.ItemsSource"/> or <see cref="DataSource"/> properties.
        /// </summary>
        public object Item
        {
            get
            {
                // Looked up from the series, or from the pie chart when no series is set. A null
                // result is not kept and is looked up again on the next read.
                if (_item == null && PointIndex >= 0)
                {
                    if (Series != null)
                    {
                        _item = Series.GetItem(PointIndex);
                    }
                    else if (_chart is IPieChart)
                    {
                        _item = ((IPieChart)_chart).GetItem(PointIndex);
                    }
                }
                return _item;
            }
            internal set
            {
                _item = value;
            }
        }

        /// <summary>
        /// Gets the X value of the point under cursor.
        /// </summary>
        public object X
        {
            get
            {
                // Index 1 selects X data and index 0 Y data in _getValue; as with Item, only
                // non-null results are kept.
                if (_x == null)
                {
                    _x = _getValue(1, false);
                }
                return _x;
            }
        }

        /// <summary>
        /// Gets the Y value of the point under cursor.
        /// </summary>
        public object Y
        {
            get
            {
                if (_y == null)
                {
                    _y = _getValue(0, false);
                }
                return _y;
            }
            internal set
            {
                _y = value;
            }
        }

        /// <summary>
        /// Returns the string representation of current element.
        /// </summary>
        /// <param name="s">The format string for this element</param>
        /// <returns>The string representation of element.</returns>
        public string Format(string s)
        {
            // Formats against this hit result, so placeholders resolve to its series and point.
            return new LabelFormatter(this).FormatString(s);
        }

        /// <summary>
        /// Gets the reference to axis for <see cref="Y"/> value.
        /// </summary>
        public IAxis Axis
        {
            get;
            internal set;
        }

        internal object FormattedX
        {
            get
            {
                // Stores the string form of the axis-formatted value. It stays null, and is tried
                // again on the next read, when no value is found.
                if (__xfmt == null)
                {
                    object value = _getValue(1, true);
                    if (value != null)
                    {
                        __xfmt = value.ToString();
                    }
                }
                return __xfmt;
            }
        }

        internal object FormattedY
        {
            get
            {
                if (__yfmt == null)
                {
                    object value = _getValue(0, true);
                    if (value != null)
                    {
                        __yfmt = value.ToString();
                    }
                }
                return __yfmt;
            }
            set
            { 
                // Non-string values clear the stored text, so the next read formats again.
                __yfmt = value as string;
            }
        }

        internal DataPoint DataPoint
        {
            get
            {
                return _dataPoint;
            }
        }

        /// <summary>
        /// For a multi-pie with more than one point, pi is a flat index over groups of n values and
        /// is split: with n=4, pi=9 gives group 2 and point 1. The default -1 gives group 0 and
        /// point -1 under C# integer division.
        /// </summary>
        internal void SetData(ISeries series, int pi = -1)
        {
            _series = series;

            var mpie = RenderUtils.AsMultiPie(_chart);
            if (mpie != null && mpie.PointCount > 1)
            {
                var values = mpie.GetValues(0);
                if (values != null)
                {
                    var n = values.Length;
                    if (n > 0)
                    {
                        GroupIndex = pi / n;
                        pi = pi % n;
                    }
                }
            }

            _pointIndex = pi;
        }

        /// <summary>
        /// Takes the point index from the data point and, for cartesian charts, the series at its
        /// SeriesIndex when that index is in range. A null point only clears the stored data point.
        /// </summary>
        internal void SetDataPoint(DataPoint dataPoint)
        {
            _dataPoint = dataPoint;
            if (dataPoint != null)
            {
                _pointIndex = dataPoint.PointIndex;
                if (_chart is IChart)
                {
                    var n = dataPoint.SeriesIndex;
                    if (n >= 0 && n < ((IChart)_chart).Series.Count)
                    {
                        _series = ((IChart)_chart).Series[n];
                    }
                }
            }
            
        }

        /// <summary>
        /// Index 0 reads Y data and 1 reads X data; formatted asks for the axis text instead of the
        /// raw value.
        /// </summary>
        private object _getValue(int index, bool formatted)
        {
            if (_chart is IPieChart)
            {
                // Multi-pie values come from the group chosen by SetData, and an index out of
                // range gives null.
                var mpie = RenderUtils.AsMultiPie(_chart);
                if (mpie != null)
                {
                    object lb = null;
                    var vals = mpie.GetValues(GroupIndex);
                    if (vals != null && PointIndex >= 0 && PointIndex < vals.Length)
                    {
                        lb = vals[PointIndex];
                    }
                    return lb;
                }
                else
                {
                    var vals = ((IPieChart)_chart).GetValues();
                    if (vals != null && PointIndex >= 0 && PointIndex < vals.Length)
                    {
                        return vals[PointIndex];
                    }
                    return null;
                }
            }

            var chart = _chart as IChart;
            object value = null;
            double? dvalue = null;
            if (chart != null)
            {
                var n = PointIndex;
                var rotated = chart.IsRotated();
                if (Series != null && n >= 0)
                {
                    var vals = Series.GetValues(index);
                    var dt = Series.GetDataType(index);
                    if (vals != null && PointIndex < vals.Length)
                    {
                        dvalue = vals[PointIndex];
                        // Dates become DateTime only when unformatted; formatted dates go through
                        // the axis below.
                        if (dt == DataType.Date && !formatted)
                        {
                            value = DataUtils.FromOADate(dvalue.Value);
                        }
                        else if (Series is IBoxPlotSeries && double.IsNaN(dvalue.Value))
                        {
                            // use NA instead of NaN for box plot series
                            dvalue = null;
                        }
                        else
                        {
                            value = dvalue;
                        }
                    }
                    else if (index == 1)
                    {
                        // When there are no X values, the chart's category items are used instead.
                        // Box plot points are grouped nine indexes per item, so index 20 maps to
                        // item 2.
                        var xitems = chart.GetXItems();
                        var i = (Series is IBoxPlotSeries) ? PointIndex / 9 : PointIndex;
                        if (xitems != null && i < xitems.Count)
                        {
                            value = xitems[i];
                        }
                    }
                }

                // On rotated charts the axes swap roles, so Y values are formatted by AxisX and X
                // values by AxisY.
                if (dvalue.HasValue && formatted)
                {
                    if (rotated)
                    {
                        if (index == 0)
                        {
                            value = chart.AxisX.FormatValue(dvalue.Value);
                        }
                        else if (index == 1)
                        {
                            value = chart.AxisY.FormatValue(dvalue.Value);
                        }
                    }
                    else
                    {
                        if (index == 0)
                        {
                            value = chart.AxisY.FormatValue(dvalue.Value);
                        }
                        else if (index == 1)
                        {
                            value = chart.AxisX.FormatValue(dvalue.Value);
                        }
                    }
                }
            }
            return value;
        }

        internal int GroupIndex
        {
            get
            {
                return _igr;
            }
            set
            {
                _igr = value;
            }
        }

        internal object DataX
        {
            get
            {
                // Stays NaN for charts that are not IChart.
                object ret = double.NaN;
                var chart = _chart as IChart;
                if (chart != null)
                {
                    var axis = Series?.AxisX != null ? Series?.AxisX : chart.AxisX;
                    // Converts the tested pixel X back to a data value on the series axis, or on
                    // the chart axis when the series has none.
                    ret = axis.ConvertBack(this.Point.X);
                    if ((Series?.GetDataType(1)) == DataType.Date)
                    {
                        ret = DateTime.FromOADate((double)ret);
                    }
                    else if (Series?.GetValues(1) == null)
                    {
                        // When there is no series, or the series has no X values, the category
                        // item at PointIndex replaces the converted number.
                        var xitems = chart.GetXItems();
                        if (xitems != null && PointIndex >= 0 && PointIndex < xitems.Count)
                        {
                            ret = xitems[PointIndex];
                        }
                    }
                }
                return ret;
            }
        }

        internal object DataY
        {
            get
            {
                object ret = double.NaN;
                var chart = _chart as IChart;
                if (chart != null)
                {
                    var axis = Series?.AxisY != null ? Series.AxisY : chart.AxisY;
                    // The same conversion for Y, without the category fallback.
                    ret = axis.ConvertBack(this.Point.Y);
                    if (Series?.GetDataType(0) == DataType.Date)
                    {
                        ret = DateTime.FromOADate((double)ret);
                    }
                }
                return ret;
            }
        }
    }
}

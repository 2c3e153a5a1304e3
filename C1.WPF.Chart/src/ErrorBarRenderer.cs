/// <summary>
/// Computes and draws error bars for the values an IErrorBar returns from GetValues(0). Per-index
/// plus and minus values come from ComputeErrorValues according to ErrorAmount and are cached by
/// GetErrorValue until Reset, so Reset has to run when the values or settings change. Render picks
/// the bar origin with GetPoint, turns each error value into a chart position through
/// GetErrorValuePoint and draws a line with an optional cap. GetErrorRect separately widens a
/// rectangle's vertical span to cover the data and the error values.
/// </summary>
internal class ErrorBarRenderer {
    private C1.Chart.IErrorBar _errorBar;
    private double[] _plusValues;
    private double[] _minusValues;
    public ErrorBarRenderer(C1.Chart.IErrorBar errorBar)  {
        _errorBar = errorBar;
    }
    /// <summary>
    /// Computes the array for the requested type on first use and then reads the cache; any type
    /// other than Plus is treated as Minus. A null array, as with no data or an invalid custom
    /// value, yields NaN, and index must lie within the data array.
    /// </summary>
    public double GetErrorValue(C1.Chart.ErrorValueType type, int index) {
        double value;
        if (type == C1.Chart.ErrorValueType.Plus) {
            if (_plusValues == null) {
                _plusValues = ComputeErrorValues(type);
            }
            value = _plusValues != null ? _plusValues[index] : double.NaN;
        } else {
            if (_minusValues == null) {
                _minusValues = ComputeErrorValues(type);
            }
            value = _minusValues != null ? _minusValues[index] : double.NaN;
        }
        return value;
    }
    /// <summary>
    /// Returns the mean of the valid values only, or NaN for null or empty data. If no value is
    /// valid the filtered sequence is empty and Enumerable.Average throws.
    /// </summary>
    private double GetAverage() {
        double[] values = _errorBar.GetValues(0);
        if (values == null || values.Length == 0) {
            return double.NaN;
        }
        return System.Linq.Enumerable.Average(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)values, v => C1.Chart.DataUtils.IsValid(v)));
    }
    /// <summary>
    /// Returns the sample standard deviation of the valid values, dividing by count − 1. Example:
    /// 2, 4 and 6 give mean 4, squared deviations 4 + 0 + 4 = 8, 8 / 2 = 4, result 2. A single
    /// valid value gives 0 / 0, which is NaN.
    /// </summary>
    private double GetStandardDeviation(double[] values) {
        double mean = System.Linq.Enumerable.Average(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)values, v => C1.Chart.DataUtils.IsValid(v)));
        System.Collections.Generic.List<double> validValues = System.Linq.Enumerable.ToList<double>(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)values, v => C1.Chart.DataUtils.IsValid(v)));
        return System.Math.Sqrt(System.Linq.Enumerable.Sum(System.Linq.Enumerable.Select<double, double>((System.Collections.Generic.IEnumerable<double>)validValues, v => System.Math.Pow(v - mean, 2d))) / (validValues.Count - 1));
    }
    /// <summary>
    /// Divides the standard deviation by the square root of the whole array length, invalid entries
    /// included; a deviation of 2 with four values gives 1.
    /// </summary>
    private double GetStandardError(double[] values) {
        return GetStandardDeviation(values) / System.Math.Sqrt((double)values.Length);
    }
    /// <summary>
    /// Returns null when the error value is not valid, so that half of the bar is not drawn.
    /// Unrotated charts keep x and convert the value on the Y axis; rotated charts convert it on
    /// the X axis and keep y.
    /// </summary>
    public System.Nullable<C1.Chart._Point> GetErrorValuePoint(C1.Chart.ErrorValueType type, bool rotated, int index, double x, double y) {
        double value = GetErrorValue(type, index);
        if (!C1.Chart.DataUtils.IsValid(value)) {
            return default(System.Nullable<C1.Chart._Point>);
        }
        if (!rotated) {
            C1.Chart.IAxis axisY = GetAxisY();
            return new System.Nullable<C1.Chart._Point>(new C1.Chart._Point(x, axisY.Convert(value)));
        }
        return new System.Nullable<C1.Chart._Point>(new C1.Chart._Point(GetAxisX().Convert(value), y));
    }
    /// <summary>
    /// The vertical span covers the valid data and, by Direction, the valid plus and minus error
    /// values, kept in data units with no axis conversion; Left and Width come from the input.
    /// Example: data 10 and 20 with FixedValue 5 and Both give plus 15 to 25 and minus 5 to 15, so
    /// Y is 5 and the height is 20. With no valid data the input rect is returned unchanged.
    /// </summary>
    public System.Nullable<C1.Chart._Rect> GetErrorRect(C1.Chart._Rect rect) {
        double[] values = _errorBar.GetValues(0);
        if (values == null || values.Length == 0 || System.Linq.Enumerable.Count<double>(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)values, v => C1.Chart.DataUtils.IsValid(v))) == 0)  {
            return new System.Nullable<C1.Chart._Rect>(rect);
        }
        double min = System.Linq.Enumerable.Min(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)values, v => C1.Chart.DataUtils.IsValid(v)));
        double max = System.Linq.Enumerable.Max(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)values, v => C1.Chart.DataUtils.IsValid(v)));
        if (_errorBar.Direction == C1.Chart.ErrorBarDirection.Both || _errorBar.Direction == C1.Chart.ErrorBarDirection.Plus) {
            // Calls ComputeErrorValues directly, so this path neither fills nor reads the
            // GetErrorValue cache.
            double[] plusValues = ComputeErrorValues(C1.Chart.ErrorValueType.Plus);
            if (plusValues != null && plusValues.Length != 0) {
                double plusMin = System.Linq.Enumerable.Min(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)plusValues, v => C1.Chart.DataUtils.IsValid(v)));
                double plusMax = System.Linq.Enumerable.Max(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)plusValues, v => C1.Chart.DataUtils.IsValid(v)));
                if (plusMin < min) {
                    min = plusMin;
                }
                if (plusMax > max) {
                    max = plusMax;
                }
            }
        }
        if (_errorBar.Direction == C1.Chart.ErrorBarDirection.Both || _errorBar.Direction == C1.Chart.ErrorBarDirection.Minus) {
            double[] minusValues = ComputeErrorValues(C1.Chart.ErrorValueType.Minus);
            if (minusValues != null && minusValues.Length != 0) {
                double minusMin = System.Linq.Enumerable.Min(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)minusValues, v => C1.Chart.DataUtils.IsValid(v)));
                double minusMax = System.Linq.Enumerable.Max(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)minusValues, v => C1.Chart.DataUtils.IsValid(v)));
                if (minusMin < min) {
                    min = minusMin;
                }
                if (minusMax > max) {
                    max = minusMax;
                }
            }
        }
        return new System.Nullable<C1.Chart._Rect>(new C1.Chart._Rect(rect.Left, min, rect.Width, max - min));
    }
    /// <summary>
    /// For StandardDeviation each bar starts at the converted mean of the data rather than at the
    /// point itself, matching the ends ComputeErrorValues places at the mean plus or minus the
    /// deviation; other amounts start at (x, y).
    /// </summary>
    public C1.Chart._Point GetPoint(bool rotated, double x, double y) {
        if (_errorBar.ErrorAmount == C1.Chart.ErrorAmount.StandardDeviation) {
            double average = GetAverage();
            if (!rotated) {
                C1.Chart.IAxis axisY = GetAxisY();
                return new C1.Chart._Point(x, axisY.Convert(average));
            } else {
                return new C1.Chart._Point(GetAxisX().Convert(average), y);
            }
        }
        return new C1.Chart._Point(x, y);
    }
    /// <summary>
    /// The error bar's own axis takes precedence and the chart's axis is the fallback.
    /// </summary>
    private C1.Chart.IAxis GetAxisX() {
        return _errorBar.AxisX ?? _errorBar.Chart.AxisX ;
    }
    private C1.Chart.IAxis GetAxisY() {
        return _errorBar.AxisY ?? _errorBar.Chart.AxisY ;
    }
    /// <summary>
    /// Returns one entry per data value, so indices line up with the data; invalid values map to
    /// NaN, and null or empty data gives null. sign is -1 for Minus and 1 otherwise.
    /// </summary>
    public double[] ComputeErrorValues(C1.Chart.ErrorValueType type) {
        double sign = type == C1.Chart.ErrorValueType.Minus ? -1d : 1d;
        double[] values = _errorBar.GetValues(0);
        double[] result = null;
        if (values != null && values.Length != 0) {
            // Every valid index gets the same end, the mean plus or minus one standard deviation.
            if (_errorBar.ErrorAmount == C1.Chart.ErrorAmount.StandardDeviation) {
                double mean = System.Linq.Enumerable.Average(System.Linq.Enumerable.Where<double>((System.Collections.Generic.IEnumerable<double>)values, v => C1.Chart.DataUtils.IsValid(v)));
                double deviation = GetStandardDeviation(values);
                result = new double[values.Length];
                for (int i = 0; i < values.Length; i++) {
                    if (C1.Chart.DataUtils.IsValid(values[i])) {
                        // Invalid indices get NaN, as with the other amounts.
                        result[i] = mean + deviation * sign;
                    } else {
                        result[i] = double.NaN;
                    }
                }
            } else if (_errorBar.ErrorAmount == C1.Chart.ErrorAmount.StandardError) {
                double standardError = GetStandardError(values);
                result = System.Linq.Enumerable.ToArray<double>(System.Linq.Enumerable.Select<double, double>((System.Collections.Generic.IEnumerable<double>)values, v => {
                    return C1.Chart.DataUtils.IsValid(v) ? v + standardError * sign : double.NaN;
                }));
            } else if (_errorBar.ErrorAmount == C1.Chart.ErrorAmount.FixedValue) {
                result = System.Linq.Enumerable.ToArray<double>(System.Linq.Enumerable.Select<double, double>((System.Collections.Generic.IEnumerable<double>)values, v => {
                    return C1.Chart.DataUtils.IsValid(v) ? v + _errorBar.ErrorValue * sign : double.NaN;
                }));
            } else if (_errorBar.ErrorAmount == C1.Chart.ErrorAmount.Percentage) {
                result = System.Linq.Enumerable.ToArray<double>(System.Linq.Enumerable.Select<double, double>((System.Collections.Generic.IEnumerable<double>)values, v => {
                    return C1.Chart.DataUtils.IsValid(v) ? v + v * _errorBar.ErrorValue * sign : double.NaN;
                }));
            } else if (_errorBar.ErrorAmount == C1.Chart.ErrorAmount.Custom) {
                if (type == C1.Chart.ErrorValueType.Plus && C1.Chart.DataUtils.IsValid(_errorBar.CustomPlusErrorValue)) {
                    result = System.Linq.Enumerable.ToArray<double>(System.Linq.Enumerable.Select<double, double>((System.Collections.Generic.IEnumerable<double>)values, v => {
                        return C1.Chart.DataUtils.IsValid(v) ? v + _errorBar.CustomPlusErrorValue : double.NaN;
                    }));
                }
                if (type == C1.Chart.ErrorValueType.Minus && C1.Chart.DataUtils.IsValid(_errorBar.CustomMinusErrorValue)) {
                    result = System.Linq.Enumerable.ToArray<double>(System.Linq.Enumerable.Select<double, double>((System.Collections.Generic.IEnumerable<double>)values, v => {
                        return C1.Chart.DataUtils.IsValid(v) ? v - _errorBar.CustomMinusErrorValue : double.NaN;
                    }));
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Draws both halves, only one, or nothing, depending on Direction, all from the same origin.
    /// </summary>
    public void Render(C1.Chart.IRenderEngine engine, int index, double x, double y) {
        bool rotated = _errorBar.Chart.IsRotated();
        C1.Chart._Point origin = GetPoint(rotated, x, y);
        if (_errorBar.Direction == C1.Chart.ErrorBarDirection.Both) {
            Render(engine, C1.Chart.ErrorValueType.Plus, origin, rotated, index, x, y);
            Render(engine, C1.Chart.ErrorValueType.Minus, origin, rotated, index, x, y);
        } else if (_errorBar.Direction == C1.Chart.ErrorBarDirection.Plus) {
            Render(engine, C1.Chart.ErrorValueType.Plus, origin, rotated, index, x, y);
        } else if (_errorBar.Direction == C1.Chart.ErrorBarDirection.Minus) {
            Render(engine, C1.Chart.ErrorValueType.Minus, origin, rotated, index, x, y);
        }
    }
    private void Render(C1.Chart.IRenderEngine engine, C1.Chart.ErrorValueType type, C1.Chart._Point origin, bool rotated, int index, double x, double y) {
        System.Nullable<C1.Chart._Point> point = GetErrorValuePoint(type, rotated, index, x, y);
        if (point.HasValue) {
            // When no ErrorBar style is found, the engine keeps whatever stroke was set before.
            C1.Chart._Style style = ((C1.Chart.IStyleProvider)_errorBar).GetStyle("ErrorBar");
            if (style != null)  {
                engine.SetStroke(style.Stroke);
                engine.SetStrokeThickness(style.StrokeThickness);
            }
            C1.Chart._Point end = point.Value;
            engine.DrawLine(origin.X, origin.Y, end.X, end.Y);
            // The cap is 8 units long, centred on the end and perpendicular to the bar: horizontal
            // on unrotated charts and vertical on rotated ones.
            if (_errorBar.EndStyle == C1.Chart.ErrorBarEndStyle.Cap)  {
                double capSize = 4d;
                if (!rotated)  {
                    engine.DrawLine(end.X - capSize, end.Y, end.X + capSize, end.Y);
                } else {
                    engine.DrawLine(end.X, end.Y - capSize, end.X, end.Y + capSize);
                }
            }
        }
    }
    /// <summary>
    /// Drops both caches so that the next GetErrorValue call recomputes from the current data and
    /// settings.
    /// </summary>
    public void Reset()  {
        _plusValues = null;
        _minusValues = null;
    }
}

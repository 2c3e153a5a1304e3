/*
 * Computes box-and-whisker statistics for one group of values, and lays out, filters and draws
 * data labels for chart series. BoxPlotStatistics does all its work in the constructor. It filters
 * and sorts the input, picks inclusive or exclusive quartiles, and splits values at 1.5
 * interquartile ranges into outliers and the rest. It then exposes the results as properties and
 * as a nine-slot array. LabelLayout runs three steps per render: it gathers one label per hit
 * area, sizes and places each label and then hides or rearranges them, and finally draws what
 * survives while recording the rectangles of drawn labels.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using C1.Chart;

/// <exclude/>
[EditorBrowsable(EditorBrowsableState.Never)]
internal class BoxPlotStatistics
{
    private QuartileCalculation _quartile;

    /// <summary>
    /// Equals the length of SummaryArray, one slot per entry it returns.
    /// </summary>
    public const int ValuesPerPoint = 9;

    public double WhiskerLow { get; set; }
    public double WhiskerHigh { get; set; }
    public double LowerQuartile { get; set; }
    public double UpperQuartile { get; set; }
    public double Mean { get; set; }
    public List<double> Outliers { get; set; }
    public List<double> NonOutliers { get; set; }
    public object Source { get; set; }
    public List<double> ValidValues { get; set; }
    public double Median { get; set; }
    public double LastValue { get; set; }
    public double FirstValue { get; set; }

    /// <summary>
    /// All statistics are computed here, so the instance is a snapshot: ValidValues is a new list,
    /// and later changes to the passed list do not affect it. yvalue is stored untouched as Source.
    /// </summary>
    public BoxPlotStatistics(object yvalue, List<double> values, QuartileCalculation quartile, bool showMeanMedian)
    {
        Source = yvalue;
        _quartile = quartile;
        NonOutliers = new List<double>();
        Outliers = new List<double>();

        // ignores invalid values
        ValidValues = (List<double>)values.Where(value => DataUtils.IsValid(value)).ToList<double>();

        // make sure ValidValues is sorted
        ValidValues.Sort();

        // Keeps values as they are
        if (ValidValues.Count > 0)
        {
            // First and last come from the unfiltered input in its original order, not from the
            // sorted ValidValues, and they are only read when at least one value is valid.
            FirstValue = values.First();
            LastValue = values.Last();
        }
        else
        {
            // With no valid values both ends are NaN, even if the input list was not empty.
            FirstValue = double.NaN;
            LastValue = double.NaN;
        }

        // Only ExclusiveMedian selects the exclusive method; every other option uses the inclusive
        // one.
        if(quartile == QuartileCalculation.ExclusiveMedian)
        {
            LowerQuartile = GetExclusiveQuartilePercentile(ValidValues, 0.25);
            Median = GetExclusiveQuartilePercentile(ValidValues, 0.5);
            UpperQuartile = GetExclusiveQuartilePercentile(ValidValues, 0.75);
        }
        else
        {
            LowerQuartile = GetStandardQuartilePercentile(ValidValues, 0.25);
            Median = GetStandardQuartilePercentile(ValidValues, 0.5);
            UpperQuartile = GetStandardQuartilePercentile(ValidValues, 0.75);
        }

        // Fences lie 1.5 interquartile ranges beyond the quartiles, and Abs keeps the range
        // non-negative. For example, sorted 1,2,3,4,5 with the inclusive method gives quartiles 2
        // and 4, IQR 2 and fences -1 and 7, so nothing is an outlier. With too few values the
        // quartiles are NaN, every comparison with the NaN fences is false, and all values land in
        // NonOutliers.
        double IQR = Math.Abs(LowerQuartile - UpperQuartile);
        double bottom = LowerQuartile - 1.5 * IQR;
        double top = UpperQuartile + 1.5 * IQR;
        // ValidValues is sorted, so both lists come out ascending, which the whisker lookups below
        // rely on.
        foreach (var v in ValidValues)
        {
            if (v < bottom || v > top)
            {
                Outliers.Add(v);
            }
            else
            {
                NonOutliers.Add(v);
            }
        }
        // Whiskers are the smallest and largest non-outliers. With no valid values the list is
        // empty and FirstOrDefault yields 0, not NaN; Mean is NaN in that case, which is what
        // makes HasValidSummary false.
        WhiskerLow = NonOutliers.FirstOrDefault();
        WhiskerHigh = NonOutliers.LastOrDefault();
        Mean = ValidValues.Count > 0 ? ValidValues.Average() : double.NaN;
    }

    /// <summary>
    /// This method calculates the standard quartiles of a set of observed values. 
    /// PERCENTILE.INC will also included here.
    /// </summary>
    /// <remarks> Related documentation https://support.microsoft.com/en-us/office/rules-for-calculating-quartiles-7d2a81c0-6998-48b8-807f-8796289615f1</remarks> 
    private double GetStandardQuartilePercentile(IList<double> quartiles, double p)
    {
        // Expects the list sorted ascending. Fewer than two values yield NaN because the
        // interpolation reads the element after k.
        int n = quartiles.Count;
        if (n < 2)
            return double.NaN;

        // pp is a 1-based rank from 1 to n. Example with n=4 and p=0.25: pp=1.75, k=1, delta=0.75,
        // and the result is q[0]+0.75*(q[1]-q[0]). p must stay below 1 so that k stays below n and
        // q[k] is in range.
        double pp = (n - 1) * p + 1;
        int k = (int)Math.Floor(pp);
        double ak = quartiles[k - 1];
        double delta = pp - k;
        return ak + (quartiles[k] - ak) * delta;
    }

    /// <summary>
    /// This method calculates the exclusive median quartiles of a set of observed values. 
    /// PERCENTILE.EXC will also included here.
    /// </summary>
    /// <remarks> Related documentation https://support.microsoft.com/en-us/office/rules-for-calculating-quartiles-7d2a81c0-6998-48b8-807f-8796289615f1</remarks> 
    private double GetExclusiveQuartilePercentile(IList<double> quartiles, double p)
    {
        // Needs at least three sorted values; with two, the rank for p=0.25 would be 0.75 and k
        // would point before the first element.
        int n = quartiles.Count;
        if (n < 3)
            return double.NaN;

        // When n+1 is a multiple of four, every quartile rank is a whole number and the value is
        // read directly. Example with n=7: ranks 2, 4 and 6 give q[1], q[3] and q[5].
        if ((n+1)%4 == 0)
            return quartiles[(int)((n + 1) * p) - 1];

        // Otherwise the result is interpolated around the 1-based rank. Example with n=5 and
        // p=0.75: pp=4.5, k=4, and the result is q[3]+0.5*(q[4]-q[3]).
        double pp = (n + 1) * p;
        int k = (int)Math.Floor(pp);
        double ak = quartiles[k - 1];
        double delta = pp - k;
        return ak + (quartiles[k] - ak) * delta;

    }

    /// <summary>
    /// Checks only the whiskers and the mean, so quartiles and median may still be NaN. For
    /// example, two valid values under the exclusive method give NaN quartiles but still report a
    /// valid summary.
    /// </summary>
    public bool HasValidSummary()
    {
        return
            DataUtils.IsValid(WhiskerLow) &&
            DataUtils.IsValid(WhiskerHigh) &&
            DataUtils.IsValid(Mean);
    }

    /// <summary>
    /// Builds a new nine-element array on each read. Slot 0 is always NaN, followed by the
    /// whiskers, quartiles, mean, median and the first and last input values in that order.
    /// </summary>
    public double[] SummaryArray
    {
        get
        {
            return new double[] { double.NaN, WhiskerLow, WhiskerHigh, LowerQuartile, UpperQuartile, Mean, Median, FirstValue, LastValue };
        }
    }
}

/// <summary>
/// Keeps no per-render state except _bwLabels, which is cleared at the start of each label pass and
/// refilled with the rectangles of labels drawn without rotation.
/// </summary>
internal class LabelLayout
{
    IChart _chart;
    ChartRenderer _crend;
    List<RectArea> _bwLabels = new List<RectArea>();

    public LabelLayout(IChart chart, ChartRenderer crend)
    {
        _chart = chart;
        _crend = crend;
    }


    /// <summary>
    /// Reads label anchors from the hit areas already registered in hitTester, so labels appear
    /// only for series whose areas were recorded. Returns without touching the render engine when
    /// no label qualifies.
    /// </summary>
    public void RenderLabels(IRenderEngine re, HitTester hitTester)
    {
        var labels = _getLabelData(re, hitTester);
        if (labels == null || labels.Count == 0)
        {
            return;
        }
        _updateLabels(re, labels);
        _renderLabels(re, labels);
    }

    private List<LabelItem> _getLabelData(IRenderEngine re, HitTester hitTester)
    {
        // Cleared here so that, even after an early return from RenderLabels, it holds nothing
        // from the previous pass.
        _bwLabels.Clear();

        var plotRect = _crend.PlotRect;
        // The plot rectangle is grown by one pixel on each side so that anchors lying exactly on
        // the plot border still get labels.
        var rect = new _Rect(plotRect.Left - 1, plotRect.Top - 1, plotRect.Width + 2, plotRect.Height + 2);
        var results = new List<LabelItem>();

        for (int i = 0; i < _chart.Series.Count; i++)
        {
            var series = _chart.Series[i];
            // A series label overrides the chart-wide label; the same fallback is repeated in the
            // later steps.
            var lbl = series.DataLabel != null ? series.DataLabel : _chart.DataLabel;

            if (lbl == null || string.IsNullOrEmpty(lbl.Content) || lbl.Position == LabelPosition.None)
            {
                continue;
            }

            // Series implementing IDataPointFilter can suppress labels for individual points.
            var filter = series as IDataPointFilter;

            // Each hit area recorded for series i whose tag is a DataPoint gives one candidate
            // label.
            var hitAreas = hitTester.GetArea(i);
            if (hitAreas != null)
            {
                for (int n = hitAreas.Count, j = 0; j < n; j++)
                {

                    var dp = hitAreas[j].Tag as DataPoint;

                    if (filter != null && !filter.Matches(dp))
                    {
                        dp = null;
                    }

                    if (dp != null)
                    {
                        // A temporary hit-test result lets LabelFormatter resolve the content
                        // template against this data point.
                        var hti = new HitTestInfo(_chart, new _Point(), ChartElement.None);
                        hti.SetDataPoint(dp);
                        var tf = new LabelFormatter(hti);
                        var txt = tf.FormatString(lbl.Content);

                        var xaxis = series.AxisX != null ? series.AxisX : _chart.AxisX;
                        var yaxis = series.AxisY != null ? series.AxisY : _chart.AxisY;
                        // The anchor starts at the data value converted to pixels with the series
                        // axes, falling back to the chart axes.
                        var p = _crend.Convert(new _Point(dp.DataX, dp.DataY), xaxis, yaxis);

                        var hitArea = hitAreas[j];
                        // For rectangle areas the anchor moves to the rectangle's middle in the
                        // category direction and keeps the value coordinate: Y is centred when the
                        // chart is rotated, X otherwise.
                        if (hitArea is RectArea)
                        {
                            var ra = (RectArea)hitArea;
                            if (_chart.IsRotated())
                            {
                                p.Y = ra.Rect.Top + 0.5 * ra.Rect.Height;
                            }
                            else
                            {
                                p.X = ra.Rect.Left + 0.5 * ra.Rect.Width;
                            }
                        }
                        else if(hitArea is RoundedRectHitArea)
                        {
                            // Rounded rectangle areas use their centre for both coordinates.
                            var sa = hitArea as RoundedRectHitArea;
                            p.X = sa.Center.X;
                            p.Y = sa.Center.Y;
                        }

                        // Points outside the grown plot rectangle produce no label.
                        if (rect.Contains(p.X, p.Y))
                        {
                            results.Add(
                                new LabelItem
                                {
                                    AnchorPoint = p,
                                    Text = txt,
                                    SourcePoint = dp,
                                    Overlapping = lbl.Overlapping
                                });
                        }
                    }
                }
            }
        }
        return results;
    }


    /// <summary>
    /// Works in two phases. First, every label has its text trimmed or wrapped and its bounds
    /// computed from the anchor. Then the chart-level settings decide on automatic arrangement and
    /// on hiding overlaps.
    /// </summary>
    private void _updateLabels(IRenderEngine re, List<LabelItem> labels)
    {
        for (int i = 0; i < labels.Count; i++)
        {
            var series = _chart.Series[labels[i].SourcePoint.SeriesIndex];
            var lbl = series.DataLabel != null ? series.DataLabel : _chart.DataLabel;

            var lp = labels[i].AnchorPoint;
            var text = labels[i].Text;
            var position = lbl.Position;
            var style = lbl.GetStyle();

            var hasBorder = lbl.Border;
            var borderStyle = hasBorder ? lbl.GetStyle("Border") : null;
            // A fixed two-pixel gap between anchor and label, added in the directional placements
            // below.
            var borderSize = 2;

            var offset = lbl.Offset;
            var connectingLine = lbl.ConnectingLine;
            // A zero offset means the default: 16 pixels when a connecting line is drawn, none
            // otherwise.
            if (offset == 0)
            {
                offset = connectingLine ? 16 : 0;
            }
            // With a border the offset shrinks by the gap. Example with a connecting line, zero
            // Offset and a border: offset becomes 16 and then 14, so the bounds sit 2+14=16 pixels
            // from the anchor while the line ends at 14.
            if (hasBorder)
            {
                offset -= borderSize;
            }

            // The font and stroke must be set before MeasureString so that the measured size
            // matches the drawn text.
            re.SetFill(style.Stroke);
            re.SetStrokeThickness(style.StrokeThickness);
            re.SetStroke(style.Stroke);
            re.SetFont(style.Font);
            re.SetStrokePattern(style.StrokePattern);
            var sz = re.MeasureString(text);

            // MaxWidth only matters with Trim or WordWrap. The stored text is replaced so that
            // rendering uses the shortened or wrapped version, and the size is measured again.
            if (lbl.MaxWidth > 0)
            {
                if (lbl.ContentOptions == ContentOptions.Trim)
                {
                    text = RenderUtils.Compact(re, text, lbl.MaxWidth, ElementFlags.Primary);
                    sz = re.MeasureString(text);
                    labels[i].Text = text;
                }
                else if (lbl.ContentOptions == ContentOptions.WordWrap)
                {
                    text = RenderUtils.Wrap(re, text, lbl.MaxWidth, lbl.MaxLines);
                    sz = re.MeasureString(text);
                    labels[i].Text = text;
                }
            }

            // LabelPoint is the end of the connecting line, and the bounds are top-left based.
            // Example for Top with anchor (100,50), size 40x12 and offset 0: LabelPoint is
            // (100,50) and the bounds start at (80,36).
            switch (position)
            {
                case LabelPosition.Top:
                    labels[i].LabelPoint = new _Point(lp.X, lp.Y - offset);
                    lp.Y -= borderSize + offset;
                    lp.X -= 0.5 * sz.Width;
                    lp.Y -= sz.Height;
                    break;
                case LabelPosition.Bottom:
                    labels[i].LabelPoint = new _Point(lp.X, lp.Y + offset);
                    lp.Y += borderSize + offset;
                    lp.X -= 0.5 * sz.Width;
                    break;
                case LabelPosition.Left:
                    labels[i].LabelPoint = new _Point(lp.X - offset, lp.Y);
                    lp.X -= borderSize + offset;
                    lp.X -= sz.Width;
                    lp.Y -= 0.5 * sz.Height;
                    break;
                case LabelPosition.Right:
                    labels[i].LabelPoint = new _Point(lp.X + offset, lp.Y);
                    lp.X += borderSize + offset;
                    lp.Y -= 0.5 * sz.Height;
                    break;
                // Center leaves LabelPoint unset; rendering draws no connecting line for this
                // position.
                case LabelPosition.Center:
                    lp.X -= 0.5 * sz.Width;
                    lp.Y -= 0.5 * sz.Height;
                    break;
                // Auto labels start at the origin and are positioned afterwards by LabelLayout2,
                // with the width widened to make room for the border.
                case LabelPosition.Auto:
                    if (borderStyle != null)
                    {
                        sz.Width += 2 * (2 + borderStyle.StrokeThickness);
                    }
                    lp.X = 0;
                    lp.Y = 0;
                    break;
            }

            labels[i].LabelBounds = new _Rect(lp.X, lp.Y, sz.Width, sz.Height);
        }

        // These two checks read the chart-level label, not the per-series one, so a series' own
        // Position or Overlapping setting does not trigger them.
        if (_chart.DataLabel.Position == LabelPosition.Auto)
        {
            _removeOne(re, labels, _chart.DataLabel.MaxAutoLabels);
        }

        if (_chart.DataLabel.Overlapping == LabelOverlapping.Hide)
        {
            // Labels hidden here lose their bounds and are skipped by _renderLabels.
            _updateOverlapping(labels, _chart.GetPlotRect(), _chart.DataLabel.OverlappingOptions);
        }
    }

    private void _removeOne(IRenderEngine re, List<LabelItem> labels, int maxLabels)
    {
        var engine = new LabelLayout2();
        engine.ArrangeLabels(re, labels, _chart.GetPlotRect(), maxLabels);
    }

    /// <summary>
    /// Draws each label that still has bounds, in list order.
    /// </summary>
    private void _renderLabels(IRenderEngine re, List<LabelItem> labels)
    {
        for (int i = 0; i < labels.Count; i++)
        {
            if (!labels[i].LabelBounds.HasValue)
            {
                continue;
            }

            var rect = labels[i].LabelBounds.Value;
            var lp = labels[i].AnchorPoint;
            var tgt = labels[i].LabelPoint;
            var txt = labels[i].Text;
            var dp = labels[i].SourcePoint;

            var series = _chart.Series[dp.SeriesIndex];
            var lbl = series.DataLabel != null ? series.DataLabel : _chart.DataLabel;

            // Centred labels get no connecting line, since their anchor lies inside the text.
            var connectingLine = lbl.ConnectingLine && lbl.Position != LabelPosition.Center;

            var style = lbl.GetStyle();
            var borderStyle = lbl.Border ? lbl.GetStyle("Border") : null;

            var pointIndex = dp.PointIndex;
            // Text is drawn from the top-left of the computed bounds. The rendering event may move
            // this point or change the text through its ref arguments.
            var p = new _Point(rect.Left, rect.Top);

            _Rect? sr = null;

            // notifies chart and skips drawing if canceled
            if (_chart.OnLabelRendering(re, ref txt, series, pointIndex, ref p.X, ref p.Y))
            {
                if (connectingLine)
                {
                    re.DrawLine(lp.X, lp.Y, tgt.X, tgt.Y);
                }

                // Rotation is not applied to Auto labels, whose bounds were sized for horizontal
                // text.
                if (lbl.Angle != 0 && lbl.Position != LabelPosition.Auto)
                {
                    _renderRotatedText(re, txt, lbl, p, rect, style, borderStyle);
                }
                else
                {
                    sr = RenderUtils.RenderText(re, txt, p, 0, 0, style, borderStyle);
                }
            }

            // Only unrotated labels yield a rectangle, so rotated and cancelled labels are not
            // added to _bwLabels.
            if(sr != null)
            {
                RectArea row = new RectArea(sr.Value);
                row.Tag = dp;
                _bwLabels.Add(row);
            }

            // Raised for every label with bounds, whether or not drawing was cancelled, and with
            // the possibly updated text and position.
            _chart.OnLabelRendered(re, txt, series, pointIndex, (float)p.X, (float)p.Y);
        }
    }

    /// <summary>
    /// Moves p from the top-left of the bounds to a pivot on the side facing the anchor, and picks
    /// the two integer arguments by position and by the sign of the angle. For Top and Bottom the
    /// pivot also shifts by half the height times |sin angle|; at 30 degrees that is a quarter of
    /// the text height.
    /// </summary>
    private void _renderRotatedText(IRenderEngine re, string txt, IDataLabel lbl, _Point p, _Rect rcText, _Style style, _Style border)
    {
        var angle = lbl.Angle;
        if (lbl.Position == LabelPosition.Top)
        {
            p.X += 0.5 * rcText.Width;
            p.Y += rcText.Height;
            if (angle != 90 && angle != -90)
            {
                p.Y -= 0.5 * rcText.Height * Math.Abs(Math.Sin(angle * Math.PI / 180.0));
            }
            // A zero angle draws nothing in this branch, but the only caller passes a non-zero
            // angle.
            if (angle > 0)
            {
                RenderUtils.RenderRotatedText(re, txt, p, 0, 1, p, angle, style, border);
                return;
            }
            else if (angle < 0)
            {
                RenderUtils.RenderRotatedText(re, txt, p, 2, 1, p, angle, style, border);
                return;
            }
        }
        else if (lbl.Position == LabelPosition.Bottom)
        {
            p.X += 0.5 * rcText.Width;
            if (angle != 90 && angle != -90)
            {
                p.Y += 0.5 * rcText.Height * Math.Abs(Math.Sin(angle * Math.PI / 180.0));
            }
            if (angle > 0)
            {
                RenderUtils.RenderRotatedText(re, txt, p, 2, 1, p, angle, style, border);
                return;
            }
            else if (angle < 0)
            {
                RenderUtils.RenderRotatedText(re, txt, p, 0, 1, p, angle, style, border);
                return;
            }
        }
        else if (lbl.Position == LabelPosition.Left)
        {
            p.X += rcText.Width;
            p.Y += 0.5 * rcText.Height;
            if (angle > 0)
            {
                // Exactly 90 or -90 degrees use different arguments from other angles on the Left
                // and Right sides.
                if (angle == 90)
                {
                    RenderUtils.RenderRotatedText(re, txt, p, 1, 2, p, angle, style, border);
                    return;
                }
                RenderUtils.RenderRotatedText(re, txt, p, 2, 1, p, angle, style, border);
                return;
            }
            else if (angle < 0)
            {
                if (angle == -90)
                {
                    RenderUtils.RenderRotatedText(re, txt, p, 1, 0, p, angle, style, border);
                    return;
                }
                RenderUtils.RenderRotatedText(re, txt, p, 2, 1, p, angle, style, border);
                return;
            }
        }
        else if (lbl.Position == LabelPosition.Right)
        {
            p.Y += 0.5 * rcText.Height;
            if (angle > 0)
            {
                if (angle == 90)
                {
                    RenderUtils.RenderRotatedText(re, txt, p, 1, 0, p, angle, style, border);
                    return;
                }
                RenderUtils.RenderRotatedText(re, txt, p, 0, 1, p, angle, style, border);
                return;
            }
            else if (angle < 0)
            {
                if (angle == -90)
                {
                    RenderUtils.RenderRotatedText(re, txt, p, 1, 2, p, angle, style, border);
                    return;
                }
                RenderUtils.RenderRotatedText(re, txt, p, 0, 1, p, angle, style, border);
                return;
            }
        }
        else
        {
            // Center and any other position rotate about the middle of the bounds.
            p.X += 0.5 * rcText.Width;
            p.Y += 0.5 * rcText.Height;
            RenderUtils.RenderRotatedText(re, txt, p, 1, 1, p, lbl.Angle, style, border);
        }
    }

    /// <summary>
    /// Earlier labels win. Each label is compared only with those before it that are still visible
    /// and whose Overlapping is not Show, and it is hidden by clearing its bounds.
    /// </summary>
    private void _updateOverlapping(List<LabelItem> labels, _Rect plotRect, LabelOverlappingOptions overlapping)
    {
        int lc = labels.Count;
        // Both flags are true when the matching option bit is present.
        bool alignOnCenter = (overlapping & LabelOverlappingOptions.AlignOnCenter) != 0;
        bool hideIfExceedsPlotArea = (overlapping & LabelOverlappingOptions.HideIfExceedsPlotArea) != 0;

        for (int i = 0; i < lc; i++)
        {
            if (!labels[i].LabelBounds.HasValue)
            {
                continue;
            }

            var rct = labels[i].LabelBounds.Value;

            // A label is hidden when more than two pixels of it fall outside the plot area in
            // either direction. For example, a 40-wide label with 37 pixels inside is hidden,
            // while one with 38 inside is kept.
            if (hideIfExceedsPlotArea)
            {
                var inrect = _Rect.Intersect(rct, plotRect);
                if (rct.Width - inrect.Width > 2 ||
                    rct.Height - inrect.Height > 2)
                {
                    labels[i].LabelBounds = null;
                    continue;
                }
            }

            for (int j = 0; j < i; j++)
            {
                if (labels[j].LabelBounds.HasValue && labels[j].Overlapping != LabelOverlapping.Show)
                {
                    var r = labels[j].LabelBounds.Value;
                    // AlignOnCenter hides this label whenever it covers an earlier label's anchor,
                    // however little the rectangles overlap.
                    if (alignOnCenter && rct.Contains(labels[j].AnchorPoint.X, labels[j].AnchorPoint.Y))
                    {
                        labels[i].LabelBounds = null;
                    }
                    else
                    {
                        var inrect = _Rect.Intersect(rct, r);
                        // Otherwise only overlaps larger than 4 by 4 pixels hide the label; a
                        // 3-pixel-high overlap is tolerated.
                        if (inrect != _Rect.Empty && (inrect.Width > 4 && inrect.Height > 4))
                        {
                            labels[i].LabelBounds = null;
                        }
                    }
                }
            }
        }
    }
}

/*
 * Draws a break-even chart from SalesPrice, VariableCost and FixedCost. GetCurvePoints samples
 * quantities and revenues, and Render uses them to fill the profit, loss and safety-margin
 * triangles, then strokes the cost, revenue and break-even lines, all clipped to the plot
 * rectangle. Nine series share one index order, three areas followed by six lines, across
 * GetSeriesName, GetSeriesStyle and GetChartType. Each index uses the same style key that Render
 * reads for that shape. Render draws nothing when the price does not exceed the variable cost.
 */
using System;
using System.Text;
using C1.Chart;

internal class BreakEvenSeries
{
    public static string DefaultSeriesNames = "Profit Area,Loss Area,Safety Margin,Sales Revenue,Total Cost,Fixed Cost,Variable Cost,Marginal Profit,Break Even";

    public static int ProfitAreaColor = unchecked((int)0xFF008000);  // Green
    public static int LossAreaColor = unchecked((int)0x80FF0000);  // Semi-transparent Red
    public static int SafetyMarginColor = unchecked((int)0xFF90EE90);  // Light Green
    public static int SalesRevenueColor = unchecked((int)0xFF00008B);  // Dark Blue
    public static int TotalCostColor = unchecked((int)0xFFFF0000);  // Red
    public static int FixedCostColor = unchecked((int)0xFF808080);  // Gray
    public static int VariableCostColor = unchecked((int)0xFFA9A9A9);  // Dark Gray
    public static int MarginalProfitColor = unchecked((int)0xFF006400);  // Dark Green
    public static int BreakEvenColor = unchecked((int)0xFFB0C4DE);  // Light Steel Blue

    /// <summary>
    /// Supplies the prices, costs, name and styles, plus the chart whose axes turn data values into
    /// pixels; it is read on every call and never cached.
    /// </summary>
    IBreakEvenSeries _breakEven;
    public BreakEvenSeries(IBreakEvenSeries values)
    {
        _breakEven = values;
    }

    /// <summary>
    /// Samples ten points up to 1.3 times the break-even quantity FixedCost / (SalesPrice -
    /// VariableCost); index 1 yields quantities, index 0 their revenues, and any other index zeros.
    /// Example: price 10, variable cost 6 and fixed cost 400 give break-even 100 and max 130, so
    /// quantities are 0, 13, ..., 117 and revenues 0, 130, ..., 1170.
    /// </summary>
    public double[] GetCurvePoints(int seriesIndex)
    {
        var sv = _breakEven.SalesPrice - _breakEven.VariableCost;
        // With no positive margin per unit there is no break-even point, so null is returned and
        // Render returns early.
        if (sv <= 0)
            return null;

        var init = _breakEven.FixedCost / sv;
        var max = 1.3 * init;
        double[] arr = new double[10];
        for (int i = 0; i < 10; i++)
        {
            if (seriesIndex == 0)
                arr[i] = i * max / 10 * _breakEven.SalesPrice;
            else if (seriesIndex == 1)
                arr[i] = i * max / 10;
        }
        return arr;
    }

    public void Render(IRenderEngine re)
    {
        IChart chart = _breakEven.Chart;
        _Rect rect = chart.GetPlotRect();
        IAxis axx = chart.AxisX;
        IAxis axy = chart.AxisY;

        double[] x = GetCurvePoints(1);
        double[] y = GetCurvePoints(0);

        if (x == null || y == null)
            return;

        double dev = _breakEven.SalesPrice - _breakEven.VariableCost;
        double init = _breakEven.FixedCost / dev;
        // Total cost at the last sample, because FixedCost + revenue - margin * quantity equals
        // FixedCost + VariableCost * quantity: 400 + 6 * 117 = 1102.
        double yLast = _breakEven.FixedCost + y[y.Length - 1] - dev * x[x.Length - 1];

        re.SetClipRect(rect);
        
        var style = _breakEven.GetStyle(null);
        // fill profit area
        if (style != null && style.Fill != null)
        {
            re.SetFill(style.Fill);
            // Profit triangle beyond break-even, between the revenue line above and the total cost
            // line below, with its tip at the break-even point (init, init * SalesPrice).
            re.DrawPolygon(
                new double[] { axx.Convert(x[x.Length - 1]), axx.Convert(init), axx.Convert(x[x.Length - 1]) },
                new double[] { axy.Convert(y[y.Length - 1]), axy.Convert(init * _breakEven.SalesPrice), axy.Convert(yLast) }
                );
            re.SetFill(null);
        }

        style = _breakEven.GetStyle("AltStyle");
        // fill loss area
        if (style != null && style.Fill != null)
        {
            re.SetFill(style.Fill);
            // Loss triangle before break-even, from the origin to the break-even point and down to
            // FixedCost at quantity 0, where cost exceeds revenue.
            re.DrawPolygon(
                new double[] { axx.Convert(x[0]), axx.Convert(init), axx.Convert(x[0]) },
                new double[] { axy.Convert(0), axy.Convert(init * _breakEven.SalesPrice), axy.Convert(_breakEven.FixedCost) }
                );
            re.SetFill(null);
        }

        style = _breakEven.GetStyle("SafetyMargin");
        var style_SalesRevenue = _breakEven.GetStyle("SalesRevenue");
        var style_TotalCost = _breakEven.GetStyle("TotalCost");
        var style_FixedCost = _breakEven.GetStyle("FixedCost");
        var style_VariableCost = _breakEven.GetStyle("VariableCost");
        var style_MarginalProfit = _breakEven.GetStyle("MarginalProfit");
        var style_BreakEven = _breakEven.GetStyle("BreakEven");

        // fill safety margin
        if (style != null && style.Fill != null)
        {
            re.SetFill(style.Fill);
            // Safety-margin triangle where marginal profit (margin * quantity) rises above
            // FixedCost; the two meet at init because init * margin equals FixedCost.
            re.DrawPolygon(
                new double[] { axx.Convert(x[x.Length - 1]), axx.Convert(init), axx.Convert(x[x.Length - 1]) },
                new double[] { axy.Convert(x[x.Length - 1] * (_breakEven.SalesPrice - _breakEven.VariableCost)), axy.Convert(_breakEven.FixedCost), axy.Convert(_breakEven.FixedCost) }
                );
            re.SetFill(null);
        }

        if(style_SalesRevenue != null)
        {
            SetStyle(re, style_SalesRevenue);
            re.DrawLine(axx.Convert(0), axy.Convert(0), axx.Convert(x[x.Length - 1]), axy.Convert(y[y.Length - 1]));
        }
        if(style_TotalCost != null)
        {
            SetStyle(re, style_TotalCost);
            re.DrawLine(axx.Convert(x[0]), axy.Convert(_breakEven.FixedCost), axx.Convert(x[x.Length - 1]), axy.Convert(yLast));
        }
        if (style_FixedCost != null)
        {
            SetStyle(re, style_FixedCost);
            re.DrawLine(axx.Convert(x[0]), axy.Convert(_breakEven.FixedCost), axx.Convert(x[x.Length - 1]), axy.Convert(_breakEven.FixedCost));
        }
        if (style_VariableCost != null)
        {
            SetStyle(re, style_VariableCost);
            re.DrawLine(axx.Convert(x[0]), axy.Convert(0), axx.Convert(x[x.Length - 1]), axy.Convert(x[x.Length - 1] * _breakEven.VariableCost));
        }
        if (style_MarginalProfit != null)
        {
            SetStyle(re, style_MarginalProfit);
            re.DrawLine(axx.Convert(x[0]), axy.Convert(0), axx.Convert(x[x.Length - 1]), axy.Convert(x[x.Length - 1] * (_breakEven.SalesPrice - _breakEven.VariableCost)));
        }
        if (style_BreakEven != null)
        {
            SetStyle(re, style_BreakEven);
            // Break-even marker: a drop from the break-even point to the x axis and a line across
            // to the y axis at the break-even revenue.
            re.DrawLine(axx.Convert(init), axy.Convert(0), axx.Convert(init), axy.Convert(init * _breakEven.SalesPrice));
            re.DrawLine(axx.Convert(0), axy.Convert(init * _breakEven.SalesPrice), axx.Convert(init), axy.Convert(init * _breakEven.SalesPrice));
        }
        re.SetClipRect(null);
    }

    /// <summary>
    /// A thickness of zero or less falls back to 3.
    /// </summary>
    void SetStyle(IRenderEngine re, _Style style)
    {
        re.SetStroke(style.Stroke);
        re.SetStrokeThickness(style.StrokeThickness > 0 ? style.StrokeThickness : 3);
        re.SetStrokePattern(style.StrokePattern);
    }

    public int GetSeriesCount()
    {
        return 9;
    }

    /// <summary>
    /// Splits a comma-separated Name into trimmed per-series names and gives null past the end of
    /// the list; a Name without commas serves every index, and a null or empty Name gives null.
    /// Example: "Gain, Loss" gives "Loss" for index 1 and null for index 2.
    /// </summary>
    public string GetSeriesName(int index)
    {
        string name = null;
        if (!string.IsNullOrEmpty(_breakEven.Name))
        {
            if (_breakEven.Name.IndexOf(",") >= 0)
            {
                string[] names = _breakEven.Name.Split(',');
                if (names != null && names.Length - 1 >= index)
                    name = names[index].Trim();
            }
            else
                name = _breakEven.Name;
        }
        return name;
    }

    /// <summary>
    /// Area indices 0-2 get Fill 0 when none is set and have Stroke cleared, which changes the
    /// object GetStyle returned; line indices 3-8 are returned as they are, and any other index
    /// gives null.
    /// </summary>
    public _Style GetSeriesStyle(int index)
    {
        _Style style = null;
        switch (index)
        {
            case 0:
                style = _breakEven.GetStyle(null);
                break;
            case 1:
                style = _breakEven.GetStyle("AltStyle");
                break;
            case 2:
                style = _breakEven.GetStyle("SafetyMargin");
                break;
            case 3:
                return _breakEven.GetStyle("SalesRevenue");
            case 4:
                return _breakEven.GetStyle("TotalCost");
            case 5:
                return _breakEven.GetStyle("FixedCost");
            case 6:
                return _breakEven.GetStyle("VariableCost");
            case 7:
                return _breakEven.GetStyle("MarginalProfit");
            case 8:
                return _breakEven.GetStyle("BreakEven");
        }
        if (style == null)
            return null;
        if (style.Fill == null)
            style.Fill = 0;
        style.Stroke = null;
        return style;
    }

    /// <summary>
    /// The three fills are areas and the rest are lines.
    /// </summary>
    public ChartType GetChartType(int index)
    {
        if (index >= 3)
            return ChartType.Line;
        return ChartType.Area;
    }
}

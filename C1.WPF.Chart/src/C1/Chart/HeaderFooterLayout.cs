/*
 * Splits a chart's available rectangle among a legend, a header and a footer, then hands back what
 * is left for the plot. LayoutLegend and RenderHeaderOrFooter each take a _Rect, carve their piece
 * off one side, record where that piece went in a protected field, and return the shrunken
 * rectangle. The next step uses that returned rectangle. RenderHeaderOrFooter also draws its text
 * and optional border at once. The recorded rectangles are exposed read-only through the *2
 * properties. RenderChart is an empty virtual hook for derived layouts, which own the call order
 * and must set ChartBase before rendering non-empty header or footer text.
 */
#region Imports

using System;
using C1.Chart;

#endregion Imports

// ReSharper disable CheckNamespace
namespace C1.Chart
// ReSharper restore CheckNamespace
{
  class HeaderFooterLayout
  {
    #region Fields

    /// <summary>
    /// Source of named styles for the header and footer. It is dereferenced whenever header or
    /// footer text is non-empty.
    /// </summary>
    protected IChartBase ChartBase;
    /// <summary>
    /// Bounds from the last LayoutLegend call. They stay unchanged until that method runs again.
    /// </summary>
    protected _Rect LegendRect;
    protected _Rect HeaderRect;
    protected _Rect FooterRect;
    /// <summary>
    /// Position reported by the legend for the last layout. Every later branch in LayoutLegend keys
    /// off this value.
    /// </summary>
    protected Position LegendPosition;

    /// <summary>
    /// Share of the chart's width (side legends) or height (top and bottom legends) that the legend
    /// may take at most.
    /// </summary>
    private const double LegendSizeRatio = 0.67;

    #endregion Fields

    #region Properties

    public _Rect LegendRect2
    {
      get { return LegendRect; }
    }

    public _Rect HeaderRect2
    {
      get { return HeaderRect; }
    }

    public _Rect FooterRect2
    {
      get { return FooterRect; }
    }

    #endregion Properties

    #region Methods

    protected _Rect LayoutLegend(IRenderEngine rendereengine, ILegend legend, _Rect availableSpace)
    {
      var chartWidth = availableSpace.Width;
      var chartHeight = availableSpace.Height;

      // The legend chooses its own position from the full size, before any space is taken away.
      LegendPosition = legend.GetPosition(chartWidth, chartHeight);

      var realAvailW = chartWidth;
      var realAvailH = chartHeight;

      // Only the axis the legend eats into is capped. A Right legend in a 600x400 area may measure
      // up to 402 wide while keeping the full 400 of height. A position that matches no case
      // leaves both caps at full size.
      switch (LegendPosition)
      {
        case Position.Left:
        case Position.Right:
        case Position.LeftTop:
        case Position.LeftBottom:
        case Position.RightTop:
        case Position.RightBottom:
          realAvailW = LegendSizeRatio * chartWidth;
          break;
        case Position.Top:
        case Position.Bottom:
        case Position.TopLeft:
        case Position.TopRight:
        case Position.BottomLeft:
        case Position.BottomRight:
          realAvailH = LegendSizeRatio * chartHeight;
          break;
      }

      var sz = legend.GetDesiredSize(rendereengine, realAvailW, realAvailH);
      var pt = new _Point();
      // Each case clamps the desired size, shrinks chartWidth or chartHeight, and places the
      // legend. Left and Top variants also move the origin. Right and Bottom variants need not,
      // because reducing Width or Height already frees the far edge. Example for Right at (0,0)
      // 600x400 with a desired 120x500: the size clamps to 120x400, chartWidth becomes 480, the
      // legend sits at (480,0), and the plot gets (0,0) 480x400.
      switch (LegendPosition)
      {
        case Position.Right:
          sz.Width = Math.Min(sz.Width, realAvailW);
          chartWidth -= sz.Width;
          sz.Height = Math.Min(sz.Height, availableSpace.Height);
          pt = new _Point(availableSpace.Left + chartWidth,
            availableSpace.Top + 0.5 * (chartHeight - sz.Height));
          break;
        case Position.Left:
          sz.Width = Math.Min(sz.Width, realAvailW);
          chartWidth -= sz.Width;
          sz.Height = Math.Min(sz.Height, availableSpace.Height);
          pt = new _Point(availableSpace.Left,
            availableSpace.Top + 0.5 * (chartHeight - sz.Height));
          availableSpace.Left += sz.Width;
          break;
        case Position.Top:
          sz.Height = Math.Min(sz.Height, realAvailH);
          chartHeight -= sz.Height;
          // Centring uses the unreduced width, since only the height was reduced here.
          pt = new _Point(availableSpace.Left + 0.5 * (chartWidth - sz.Width), availableSpace.Top);
          availableSpace.Top += sz.Height;
          break;
        case Position.Bottom:
          sz.Height = Math.Min(sz.Height, realAvailH);
          chartHeight -= sz.Height;
          pt = new _Point(availableSpace.Left + 0.5 * (chartWidth - sz.Width),
            availableSpace.Top + chartHeight);
          break;
        case Position.TopLeft:
          sz.Height = Math.Min(sz.Height, realAvailH);
          chartHeight -= sz.Height;
          pt = new _Point(availableSpace.Left, availableSpace.Top);
          availableSpace.Top += sz.Height;
          break;
        case Position.TopRight:
          sz.Height = Math.Min(sz.Height, realAvailH);
          chartHeight -= sz.Height;
          pt = new _Point(availableSpace.Left + chartWidth - sz.Width, availableSpace.Top);
          availableSpace.Top += sz.Height;
          break;
        case Position.BottomLeft:
          sz.Height = Math.Min(sz.Height, realAvailH);
          chartHeight -= sz.Height;
          pt = new _Point(availableSpace.Left, availableSpace.Top + chartHeight);
          break;
        case Position.BottomRight:
          sz.Height = Math.Min(sz.Height, realAvailH);
          chartHeight -= sz.Height;
          pt = new _Point(availableSpace.Left + chartWidth - sz.Width, availableSpace.Top + chartHeight);
          break;
        case Position.LeftTop:
          sz.Width = Math.Min(sz.Width, realAvailW);
          chartWidth -= sz.Width;
          sz.Height = Math.Min(sz.Height, availableSpace.Height);
          pt = new _Point(availableSpace.Left, availableSpace.Top);
          availableSpace.Left += sz.Width;
          break;
        case Position.LeftBottom:
          sz.Width = Math.Min(sz.Width, realAvailW);
          chartWidth -= sz.Width;
          sz.Height = Math.Min(sz.Height, availableSpace.Height);
          pt = new _Point(availableSpace.Left, availableSpace.Top + chartHeight - sz.Height);
          availableSpace.Left += sz.Width;
          break;
        case Position.RightTop:
          sz.Width = Math.Min(sz.Width, realAvailW);
          chartWidth -= sz.Width;
          sz.Height = Math.Min(sz.Height, availableSpace.Height);
          pt = new _Point(availableSpace.Left + chartWidth, availableSpace.Top);
          break;
        case Position.RightBottom:
          sz.Width = Math.Min(sz.Width, realAvailW);
          chartWidth -= sz.Width;
          sz.Height = Math.Min(sz.Height, availableSpace.Height);
          pt = new _Point(availableSpace.Left + chartWidth, availableSpace.Top + chartHeight - sz.Height);
          break;
      }
      // A position that matches no case leaves pt at its default, while the size stays as
      // measured.
      LegendRect = new _Rect(pt.X, pt.Y, sz.Width, sz.Height);
      availableSpace.Width = chartWidth;
      availableSpace.Height = chartHeight;

      return availableSpace;
    }

    /// <summary>
    /// Clears the previous header or footer rect, measures and draws the text, and returns the
    /// space without the strip it used. An empty or null string returns the input unchanged and
    /// leaves the rect empty.
    /// </summary>
    protected _Rect RenderHeaderOrFooter(IRenderEngine rendereengine, _Rect availableSpace, string s, bool isFooter)
    {
      var sz = new _Size();

      if (isFooter) { FooterRect = _Rect.Empty; }
      else { HeaderRect = _Rect.Empty; }

      if (string.IsNullOrEmpty(s)) return availableSpace;

      _Style genStyle = ChartBase.GetStyle(null);
      _Style style = ChartBase.GetStyle(isFooter ? "Footer" : "Header");

      if (style == null)
      {
        style = genStyle;
      }
      else
      {
        // The text is filled with Stroke. When Stroke is unset it falls back to Fill, and this
        // writes into the style object returned by GetStyle.
        if (style.Stroke == null) style.Stroke = style.Fill;
        style = style.Combine(genStyle);
      }

      _Style borderStyle = ChartBase.GetStyle(isFooter ? "FooterBorder" : "HeaderBorder");

      rendereengine.SetFont(style.Font);
      sz = rendereengine.MeasureString(s);

      // 0 puts the box at the left edge, 2 at the right edge, and any other value centres it. The
      // matching anchor code is passed to RenderText.
      var hAl = style.HAlign;
      double bt = 0;
      var margin = 2.0;
      if (borderStyle != null) bt = (borderStyle.StrokeThickness);
      // The box is the text plus the border and a 2-unit margin on each side. For text measuring
      // 100x14 with a border of 1, that gives 106x20.
      var allh = sz.Height + 2 * bt + 2 * margin;
      var allw = sz.Width + 2 * bt + 2 * margin;
      // Height is reduced before the footer is placed, so availableSpace.Bottom is already the top
      // edge of the freed strip.
      availableSpace.Height -= allh;
      if (isFooter)
      {
        if (hAl == 0)
          FooterRect = new _Rect(availableSpace.Left, availableSpace.Bottom, allw, allh);
        else if (hAl == 2)
          FooterRect = new _Rect(availableSpace.Left + availableSpace.Width - allw, availableSpace.Bottom, allw, allh);
        else
          FooterRect = new _Rect(availableSpace.Left + 0.5 * (availableSpace.Width - allw), availableSpace.Bottom, allw, allh);
        if (borderStyle != null)
        {
          rendereengine.SetFill(borderStyle.Fill);
          rendereengine.SetStroke(borderStyle.Stroke);
          rendereengine.SetStrokePattern(borderStyle.StrokePattern);
          rendereengine.SetStrokeThickness(borderStyle.StrokeThickness);
          // Insetting by half the thickness keeps a centred stroke inside the box.
          rendereengine.DrawRect(FooterRect.Left + 0.5 * bt, FooterRect.Top + 0.5 * bt, FooterRect.Width - bt, FooterRect.Height - bt);
        }
        rendereengine.SetFill(style.Stroke);
        var rt = new _Rect(FooterRect.Left + bt + margin, FooterRect.Top + bt + margin, sz.Width, sz.Height);
        if (hAl == 0)
          RenderUtils.RenderText(rendereengine, s, new _Point(rt.Left, rt.Top), 0);
        else if (hAl == 2)
          RenderUtils.RenderText(rendereengine, s, new _Point(rt.Right, rt.Top), 2);
        else
          RenderUtils.RenderText(rendereengine, s, new _Point(rt.Left + 0.5 * rt.Width, rt.Top), 1);
      }
      else
      {
        if (hAl == 0)
          HeaderRect = new _Rect(availableSpace.Left, availableSpace.Top, allw, allh);
        else if (hAl == 2)
          HeaderRect = new _Rect(availableSpace.Left + availableSpace.Width - allw, availableSpace.Top, allw, allh);
        else
          HeaderRect = new _Rect(availableSpace.Left + 0.5 * (availableSpace.Width - allw), availableSpace.Top, allw, allh);
        if (borderStyle != null)
        {
          rendereengine.SetFill(borderStyle.Fill);
          rendereengine.SetStroke(borderStyle.Stroke);
          rendereengine.SetStrokePattern(borderStyle.StrokePattern);
          rendereengine.SetStrokeThickness(borderStyle.StrokeThickness);
          rendereengine.DrawRect(HeaderRect.Left + 0.5 * bt, HeaderRect.Top + 0.5 * bt, HeaderRect.Width - bt, HeaderRect.Height - bt);
        }
        rendereengine.SetFill(style.Stroke);
        var rt = new _Rect(HeaderRect.Left + bt + margin, HeaderRect.Top + bt + margin, sz.Width, sz.Height);
        if (hAl == 0)
          RenderUtils.RenderText(rendereengine, s, new _Point(rt.Left, rt.Top), 0);
        else if (hAl == 2)
          RenderUtils.RenderText(rendereengine, s, new _Point(rt.Right, rt.Top), 2);
        else
          RenderUtils.RenderText(rendereengine, s, new _Point(rt.Left + 0.5 * rt.Width, rt.Top), 1);

        // Only the header moves Top down. The footer's strip was taken off the bottom by the
        // height reduction alone.
        availableSpace.Top += allh;
      }
      return availableSpace;
    }

    #endregion Methods

    #region Rendering

    /// <summary>
    /// The base does nothing here. Derived layouts draw the chart into the given bounds and decide
    /// how the methods above are sequenced.
    /// </summary>
    public virtual void RenderChart(IChartBase chartbase, IRenderEngine rendereengine, double x, double y, double width,
      double height)
    {
    }

    #endregion Rendering
  }
}

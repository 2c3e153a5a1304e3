using C1.Chart;
using C1.Chart.Annotation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace C1.WPF.Chart.Annotation
{
  /// <summary>
  /// Represents a polygonal annotation that can be drawn on a chart. 
  /// </summary>
  [ContentProperty("Points")]
  public class Polygon : Shape, IPolygon
  {
    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="Polygon"/> class.
    /// </summary>
    public Polygon()
    {
      // The dependency property defaults to null, so each instance gets its own collection here; a
      // shared default would make every polygon edit the same points.
      this.Points = new PointCollection();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Polygon"/> class.
    /// </summary>
    /// <param name="value">The content for this annotation.</param>
    public Polygon(string value)
      : base(value)
    {
      this.Points = new PointCollection();
    }

    #endregion Construction
    /// <summary>
    /// The points of the polygon, using the FlexChart's coordinate system.
    /// </summary>
    public PointCollection Points
    {
      get { return (PointCollection)GetValue(PointsProperty); }
      set { SetValue(PointsProperty, value); }
    }
    /// <summary>
    /// Copies the points into a new list on every read, so changing the returned list does not move
    /// the polygon.
    /// </summary>
    List<_Point> IPolygon.Points
    {
      get
      {
        List<_Point> result = new List<_Point>();
        foreach (Point point in this.Points)
        {
          result.Add(new _Point(point.X, point.Y));
        }
        return result;
      }
    }
    /// <summary>
    /// Indicates the position, measured in data coordinates, at which the annotation content is drawn or is placed next to.
    /// This property is only used with closed shapes, such as the <see cref="Ellipse"/> and the <see cref="Polygon"/> classes.
    /// </summary>
    public Point? ContentCenter
    {
      get { return (Point?)GetValue(ContentCenterProperty); }
      set { SetValue(ContentCenterProperty, value); }
    }
    _Point? IPolygon.ContentCenter
    {
      get
      {
        if (this.ContentCenter.HasValue)
          return new _Point(this.ContentCenter.Value.X, this.ContentCenter.Value.Y);
        return null;
      }

      set
      {
        if (value.HasValue)
          this.ContentCenter = new Point(value.Value.X, value.Value.Y);
        else
          this.ContentCenter = null;
      }
    }
    /// <summary>
    /// Gets a shape's preferred size.
    /// </summary>
    protected override _Size GetSize()
    {
      // NaN marks "no point seen yet"; with no points every bound stays NaN and the size is NaN by
      // NaN.
      var minY = double.NaN;
      double minX = minY, maxY = minY, maxX = minY;
      // Sizes the polygon in converted coordinates, e.g. points (0,0), (4,1), (2,3) give a 4 by 3
      // size under absolute attachment.
      foreach (var point in Points.Select((a) => { return ConvertPoint(a); }))
      {
        minX = double.IsNaN(minX) ? point.X : Math.Min(minX, point.X);
        minY = double.IsNaN(minY) ? point.Y : Math.Min(minY, point.Y);
        maxX = double.IsNaN(maxX) ? point.X : Math.Max(maxX, point.X);
        maxY = double.IsNaN(maxY) ? point.Y : Math.Max(maxY, point.Y);
      }
      return new _Size(maxX - minX, maxY - minY);
    }
    /// <summary>
    /// Returns (NaN, NaN) when the series, an axis or the indexed data point is unavailable, so
    /// callers must allow for NaN.
    /// </summary>
    internal _Point ConvertPoint(System.Windows.Point point)
    {
      _Point result = new _Point(double.NaN, double.NaN);
      _Point relative = new _Point(point.X, point.Y);
      int seriesIndex = this.SeriesIndex;
      C1FlexChart chart = (C1FlexChart)this._chart;

      // A series index past the end yields no series, which leaves DataIndex and DataCoordinate
      // results as NaN.
      C1.Chart.ISeries iS = chart.Series == null || seriesIndex > chart.Series.Count - 1 ? null : chart.Series[seriesIndex];
      C1.Chart.IAxis xAxis = null, yAxis = null;

      if (iS != null)
      {
        // A series without its own axis falls back to the chart's main axis.
        xAxis = iS.AxisX == null ? chart.AxisX : iS.AxisX;
        yAxis = iS.AxisY == null ? chart.AxisY : iS.AxisY;
      }

      switch (this.Attachment)
      {
        case AnnotationAttachment.Absolute:
          result = relative;
          break;
        case AnnotationAttachment.DataIndex:
          if (iS != null && xAxis != null && yAxis != null)
          {
            int index = this.PointIndex;
            _Point point2;
            double[] dX = iS.GetValues(1);
            double[] dY = iS.GetValues(0);
            // An index past the end of either value array returns NaN instead of throwing; a
            // negative index is not checked here.
            if ((dX != null && index > dX.Length - 1) || (dY != null && index > dY.Length - 1))
              return result;
            // Without x values the point index itself is used as the x data value; the polygon
            // point is then added as an offset from the data point.
            point2 = new _Point(dX == null ? xAxis.Convert(index) : xAxis.Convert(dX[index]), yAxis.Convert(dY[index]));
            result.X = point2.X + point.X;
            result.Y = point2.Y + point.Y;
          }
          break;
        case AnnotationAttachment.DataCoordinate:

          if (iS != null && xAxis != null && yAxis != null)
          {
            result.X = xAxis.Convert(relative.X);
            result.Y = yAxis.Convert(relative.Y);
          }
          break;
        case AnnotationAttachment.Relative:
          {
            var width = chart.AxisX.Convert(chart.AxisX.GetMax()) - chart.AxisX.Convert(chart.AxisX.GetMin());
            // Min minus max, because the y axis maps larger values upward, to smaller screen
            // coordinates; this keeps the height positive.
            var height = chart.AxisY.Convert(chart.AxisY.GetMin()) - chart.AxisY.Convert(chart.AxisY.GetMax());
            // Relative points are fractions of the plot size, e.g. 0.5 of a 400 wide plot gives x
            // = 200.
            result.X = width * relative.X;
            result.Y = height * relative.Y;
          }
          break;
      }

      return result;
    }

    /// <summary>
    /// Identifies the <see cref="Points"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(PointCollection), typeof(Polygon), new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="ContentCenter"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ContentCenterProperty = DependencyProperty.Register("ContentCenter", typeof(Point?), typeof(Polygon), new PropertyMetadata(null));
  }
}

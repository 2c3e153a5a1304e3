/*
 * Draws a layer's annotations inside the plot area and records a hit entry for each one drawn, for
 * later point queries. RenderAnnotations refreshes the plot rectangle, clears the entries and
 * dispatches each annotation by type. Each renderer resolves screen coordinates with
 * ComputeAnchorPoint, skips the annotation on NaN, draws it and calls RegisterHit.
 * HitTestAnnotation only sees what the latest render pass registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Chart;
using C1.Chart.Annotation;

internal class AnnotationRenderer
{
    private IChart _chart;
    private _Rect _plotRect;
    /// <summary>
    /// Entries are kept in drawing order and rebuilt on every RenderAnnotations call.
    /// </summary>
    private List<AnnotationHitEntry> _hitEntries = new List<AnnotationHitEntry>();

    public AnnotationRenderer(IChart chart)
    {
        _chart = chart;
    }

    internal void RenderAnnotations(IAnnotationLayer layer, IRenderEngine engine)
    {
        if (layer == null || engine == null)
        {
            return;
        }
        // This is cached for Relative attachment in ComputeAnchorPoint, so it must be set before
        // any annotation is positioned.
        _plotRect = _chart.GetPlotRect();
        _hitEntries.Clear();
        _Rect clip = new _Rect(_plotRect.Left, _plotRect.Top, _plotRect.Width, _plotRect.Height);
        engine.SetClipRect(clip);
        foreach (IAnnotationBase annotation in layer.Annotations)
        {
            // The checks stop at the first match, so an annotation implementing several of these
            // interfaces goes to the earliest renderer. A type matching none is neither drawn nor
            // hit-testable.
            if (annotation is IText)
            {
                RenderText((IText)annotation, engine);
            }
            else if (annotation is ILine)
            {
                RenderLine((ILine)annotation, engine);
            }
            else if (annotation is IPolygon)
            {
                RenderPolygon((IPolygon)annotation, engine);
            }
            else if (annotation is IImage)
            {
                RenderImage((IImage)annotation, engine);
            }
            else if (annotation is IShape)
            {
                RenderShape((IShape)annotation, engine);
            }
        }
        engine.SetClipRect(null);
    }

    public IAnnotationBase HitTestAnnotation(_Point point, int tolerance)
    {
        // The loop walks backwards so that the annotation drawn last, which is on top, wins where
        // entries overlap.
        for (int i = _hitEntries.Count - 1; i >= 0; i--)
        {
            if (_hitEntries[i].IsInsideBounds(point, tolerance) && _hitEntries[i].HitTest(point, tolerance))
            {
                return _hitEntries[i].Annotation;
            }
        }
        return null;
    }

    private void RenderText(IText text, IRenderEngine engine)
    {
        // The style's Stroke brush is used as the text fill.
        _Style style = ((IStyleProvider)text).GetStyle(null);
        engine.SetFont(style.Font);
        engine.SetFill(style.Stroke);
        _Point anchor = ComputeAnchorPoint(text);
        // An unresolved anchor leaves the text undrawn and unregistered, so it can never be hit.
        if (double.IsNaN(anchor.X) || double.IsNaN(anchor.Y))
        {
            return;
        }
        _Size size = engine.MeasureString(text.Content);
        // The offset point is used as the top-left corner of the text, both for drawing and for
        // the hit rectangle.
        _Point position = ApplyPositionOffset(text.Position, size, anchor);
        engine.DrawString(text.Content, position);
        RegisterHit(text, new _Rect(position.X, position.Y, size.Width, size.Height), null);
    }

    private void RenderShape(IShape shape, IRenderEngine engine)
    {
        _Style style = ((IStyleProvider)shape).GetStyle(null);
        engine.SetFont(style.Font);
        engine.SetFill(style.Fill);
        engine.SetStroke(style.Stroke);
        engine.SetStrokePattern(style.StrokePattern);
        engine.SetStrokeThickness(style.StrokeThickness);
        _Point anchor = ComputeAnchorPoint(shape);
        if (double.IsNaN(anchor.X) || double.IsNaN(anchor.Y))
        {
            return;
        }
        _Size size = shape.GetSize();
        // Here the offset point is treated as the shape's center.
        _Point center = ApplyPositionOffset(shape.Position, size, anchor);
        IEllipse ellipse = shape as IEllipse;
        if (ellipse != null)
        {
            engine.DrawEllipse(center.X, center.Y, ellipse.Width / 2d, ellipse.Height / 2d);
        }
        else
        {
            ICircle circle = shape as ICircle;
            if (circle != null)
            {
                double radius = circle.Radius;
                engine.DrawEllipse(center.X, center.Y, radius, radius);
            }
            else
            {
                IRectangle rectangle = shape as IRectangle;
                if (rectangle != null)
                {
                    // The top-left corner comes from GetSize, while the drawn width and height
                    // come from the rectangle itself.
                    engine.DrawRect(center.X - size.Width / 2d, center.Y - size.Height / 2d, rectangle.Width, rectangle.Height);
                }
                else
                {
                    ISquare square = shape as ISquare;
                    if (square != null)
                    {
                        double length = square.Length;
                        engine.DrawRect(center.X - size.Width / 2d, center.Y - size.Height / 2d, length, length);
                    }
                }
            }
        }
        _Style contentStyle = ((IStyleProvider)shape).GetStyle("Content");
        engine.SetFill(contentStyle.Stroke);
        engine.SetFont(contentStyle.Font);
        _Size contentSize = engine.MeasureString(shape.Content);
        _Point contentPosition = new _Point(center.X - contentSize.Width / 2d, center.Y - contentSize.Height / 2d);
        // Content is drawn centered only when it fits inside the shape's size. Otherwise it is
        // omitted, but the shape is still registered.
        if (contentSize.Width <= size.Width && contentSize.Height <= size.Height)
        {
            engine.DrawString(shape.Content, contentPosition);
        }
        RegisterHit(shape, new _Rect(center.X - size.Width / 2d, center.Y - size.Height / 2d, size.Width, size.Height), null);
    }

    private void RenderPolygon(IPolygon polygon, IRenderEngine engine)
    {
        _Style style = ((IStyleProvider)polygon).GetStyle(null);
        engine.SetFont(style.Font);
        engine.SetFill(style.Fill);
        engine.SetStroke(style.Stroke);
        engine.SetStrokePattern(style.StrokePattern);
        engine.SetStrokeThickness(style.StrokeThickness);
        _Size size = polygon.GetSize();
        if (polygon == null || polygon.Points == null || polygon.Points.Count == 0)
        {
            return;
        }
        // Each vertex goes through the annotation's attachment. This is a deferred query, so each
        // later enumeration re-runs ComputeAnchorPoint for every vertex.
        IEnumerable<_Point> points = polygon.Points.Select(p => ComputeAnchorPoint(polygon, p));
        // A single unresolved vertex cancels the whole polygon.
        if (points.Where(p => double.IsNaN(p.X) || double.IsNaN(p.Y)).Count() > 0)
        {
            return;
        }
        double[] xs = points.Select(p => p.X).ToArray();
        double[] ys = points.Select(p => p.Y).ToArray();
        engine.DrawPolygon(xs, ys);
        _Style contentStyle = ((IStyleProvider)polygon).GetStyle("Content");
        engine.SetFill(contentStyle.Stroke);
        engine.SetFont(contentStyle.Font);
        _Size contentSize = engine.MeasureString(polygon.Content);
        if (contentSize.Width <= size.Width && contentSize.Height <= size.Height)
        {
            _Point contentPosition;
            if (!polygon.ContentCenter.HasValue)
            {
                // Without an explicit center, the text is centered on the vertices' bounding box
                // and moved down by 10.
                contentPosition = new _Point((xs.Min() + xs.Max()) / 2d - contentSize.Width / 2d, (ys.Min() + ys.Max()) / 2d - contentSize.Height / 2d + 10d);
            }
            else
            {
                _Point contentCenter = ComputeAnchorPoint(polygon, polygon.ContentCenter.Value);
                contentPosition = new _Point(contentCenter.X - contentSize.Width / 2d, contentCenter.Y - contentSize.Height / 2d);
            }
            engine.DrawString(polygon.Content, contentPosition);
        }
        // The bounds are the vertices' bounding box, and the vertex array lets AnnotationHitEntry
        // test the actual outline.
        RegisterHit(polygon, new _Rect(xs.Min(), ys.Min(), xs.Max() - xs.Min(), ys.Max() - ys.Min()), points.ToArray());
    }

    private void RenderLine(ILine line, IRenderEngine engine)
    {
        _Style style = ((IStyleProvider)line).GetStyle(null);
        engine.SetStrokeThickness(style.StrokeThickness);
        engine.SetStrokePattern(style.StrokePattern);
        engine.SetStroke(style.Stroke);
        _Point start = ComputeAnchorPoint(line, line.Start);
        _Point end = ComputeAnchorPoint(line, line.End);
        if (double.IsNaN(start.X) || double.IsNaN(start.Y) || double.IsNaN(end.X) || double.IsNaN(end.Y))
        {
            return;
        }
        engine.DrawLine(start.X, start.Y, end.X, end.Y);
        // A line without content is registered here with a hit box covering its stroke only, and
        // returns before the text layout.
        if (string.IsNullOrEmpty(line.Content))
        {
            double halfStroke = style.StrokeThickness / 2d;
            // The third point carries the stroke thickness and a zero text height.
            RegisterHit(line, new _Rect(Math.Min(start.X, end.X) - halfStroke, Math.Min(start.Y, end.Y) - halfStroke, Math.Abs(end.X - start.X) + style.StrokeThickness, Math.Abs(end.Y - start.Y) + style.StrokeThickness), new _Point[] { start, end, new _Point(style.StrokeThickness, 0d) });
            return;
        }
        _Point textPosition = new _Point((start.X + end.X) / 2d, (start.Y + end.Y) / 2d);
        _Style contentStyle = ((IStyleProvider)line).GetStyle("Content");
        engine.SetFont(contentStyle.Font);
        engine.SetFill(contentStyle.Stroke);
        _Size textSize = engine.MeasureString(line.Content);
        // The angle is folded into -90..90 degrees, so a line pointing left at 180 degrees gets
        // the angle 0.
        double angle = Math.Atan2(end.Y - start.Y, end.X - start.X) * 180d / Math.PI;
        angle = angle < -90d ? angle + 180d : angle > 90d ? angle - 180d : angle;
        double halfThickness = style.StrokeThickness / 2d;
        // The text origin moves from the midpoint back along the line by half the text width and
        // off the line by half the stroke. Example: angle 0, width 40, stroke 2 give distance ≈
        // 20.02 and offset angle ≈ 2.86°, so the origin moves 20 left and 1 toward smaller Y.
        double distance = Math.Sqrt(Math.Pow(textSize.Width / 2d, 2d) + Math.Pow(halfThickness, 2d));
        double offsetAngle = 180d / Math.PI * Math.Asin(halfThickness / distance);
        double totalAngle = angle + offsetAngle;
        double offsetY = Math.Sin(Math.PI / 180d * totalAngle) * distance;
        double offsetX = Math.Cos(Math.PI / 180d * totalAngle) * distance;
        textPosition.Y -= offsetY;
        textPosition.X -= offsetX;
        engine.DrawStringRotated(line.Content, textPosition, textPosition, -angle);
        // The line's box is padded by the label height plus half the stroke, split by the angle.
        // At 0 degrees all padding goes to Y; at ±90 degrees all of it goes to X.
        double extent = textSize.Height + style.StrokeThickness / 2d;
        double extentX = Math.Abs(Math.Cos(Math.PI / 180d * (90d - angle))) * extent;
        double extentY = Math.Abs(Math.Cos(Math.PI / 180d * angle)) * extent;
        _Rect bounds = new _Rect(Math.Min(start.X, end.X) - extentX, Math.Min(start.Y, end.Y) - extentY, Math.Abs(end.X - start.X) + extentX * 2d, Math.Abs(end.Y - start.Y) + extentY * 2d);
        // The third point carries the stroke thickness and text height, which AnnotationHitEntry
        // uses for its line tests.
        RegisterHit(line, bounds, new _Point[] { start, end, new _Point(style.StrokeThickness, textSize.Height) });
    }

    private void RenderImage(IImage image, IRenderEngine engine)
    {
        _Point anchor = ComputeAnchorPoint(image);
        if (double.IsNaN(anchor.X) || double.IsNaN(anchor.Y))
        {
            return;
        }
        _Size size = image.GetSize();
        _Point center = ApplyPositionOffset(image.Position, size, anchor);
        double left = center.X - size.Width / 2d;
        double top = center.Y - size.Height / 2d;
        engine.DrawImage(image.SourceImage, left, top, size.Width, size.Height);
        RegisterHit(image, new _Rect(left, top, size.Width, size.Height), null);
    }

    /// <summary>
    /// Returns screen coordinates, or NaN in both parts when the attachment can't be resolved. A
    /// given location replaces annotation.Location; polygons and lines pass their own points here.
    /// </summary>
    internal _Point ComputeAnchorPoint(IAnnotationBase annotation, _Point? location = null)
    {
        _Point result = new _Point(double.NaN, double.NaN);
        _Point point = location.HasValue ? location.Value : annotation.Location;
        int seriesIndex = annotation.SeriesIndex;
        // An index past the series count gives no series, so both data attachments return NaN. A
        // series' own axes take precedence over the chart's.
        ISeries series = _chart.Series == null || seriesIndex > _chart.Series.Count - 1 ? null : _chart.Series[seriesIndex];
        IAxis axisX = series != null ? series.AxisX ?? _chart.AxisX : null;
        IAxis axisY = series != null ? series.AxisY ?? _chart.AxisY : null;
        switch (annotation.Attachment)
        {
            case AnnotationAttachment.Absolute:
                result = point;
                break;
            case AnnotationAttachment.DataIndex:
                if (series != null && axisX != null && axisY != null)
                {
                    int pointIndex = annotation.PointIndex;
                    // Dimension 1 is read as X and dimension 0 as Y. Without X values, the point
                    // index itself is converted as X.
                    double[] xValues = series.GetValues(1);
                    double[] yValues = series.GetValues(0);
                    if (xValues == null || pointIndex <= xValues.Length - 1)
                    {
                        if (yValues != null && pointIndex <= yValues.Length - 1)
                        {
                            // On a rotated chart the roles swap: the Y value goes through axisX
                            // and the X value through axisY.
                            _Point dataPoint = _chart.IsRotated()
                                ? new _Point(axisX.Convert(yValues[pointIndex]), xValues == null ? axisY.Convert(pointIndex) : axisY.Convert(xValues[pointIndex]))
                                : new _Point(xValues == null ? axisX.Convert(pointIndex) : axisX.Convert(xValues[pointIndex]), axisY.Convert(yValues[pointIndex]));
                            // For DataIndex, a given location is a screen offset from the data
                            // point. annotation.Location plays no part when no location is given.
                            if (location.HasValue)
                            {
                                result.X = dataPoint.X + location.Value.X;
                                result.Y = dataPoint.Y + location.Value.Y;
                            }
                            else
                            {
                                result.X = dataPoint.X;
                                result.Y = dataPoint.Y;
                            }
                        }
                    }
                }
                break;
            case AnnotationAttachment.DataCoordinate:
                if (series != null && axisX != null && axisY != null)
                {
                    result.X = axisX.Convert(point.X);
                    result.Y = axisY.Convert(point.Y);
                }
                break;
            case AnnotationAttachment.Relative:
                // Relative values are fractions of the plot size, so 0.5 on a 400-wide plot gives
                // X=200. The plot's left and top are not added.
                result.X = _plotRect.Width * point.X;
                result.Y = _plotRect.Height * point.Y;
                break;
        }
        return result;
    }

    internal _Point ApplyPositionOffset(AnnotationPosition position, _Size size, _Point point)
    {
        // The point shifts by half the size toward the named side, and any other position returns
        // it unchanged. Example: (100,50) with size 40×20 and Top gives (100,40).
        _Point result = point;
        switch (position)
        {
            case AnnotationPosition.Top:
                result.Y -= size.Height / 2d;
                break;
            case AnnotationPosition.Bottom:
                result.Y += size.Height / 2d;
                break;
            case AnnotationPosition.Left:
                result.X -= size.Width / 2d;
                break;
            case AnnotationPosition.Right:
                result.X += size.Width / 2d;
                break;
        }
        return result;
    }

    internal void RegisterHit(IAnnotationBase annotation, _Rect bounds, _Point[] points = null)
    {
        // Appending keeps entries in drawing order, which HitTestAnnotation relies on.
        _hitEntries.Add(new AnnotationHitEntry { Annotation = annotation, Bounds = bounds, Points = points });
    }
}

/*
 * Decides whether a point lands on an annotation that has been drawn, using geometry saved at draw
 * time. Each entry pairs an annotation with its screen bounds and, for polygons and lines, a point
 * array. HitTest picks a test by the annotation's type. AnnotationRenderer calls IsInsideBounds
 * first as a cheap filter.
 */
using System;
using C1.Chart;
using C1.Chart.Annotation;

internal class AnnotationHitEntry
{
    public IAnnotationBase Annotation;
    public _Rect Bounds;
    /// <summary>
    /// For polygons, these are the screen vertices in drawing order. For lines, there are exactly
    /// three entries: start, end, and a pair holding the stroke thickness in X and the label height
    /// in Y.
    /// </summary>
    public _Point[] Points;

    /// <summary>
    /// Tolerance widens each test by that many units. A polygon with fewer than three points, or a
    /// line without a three-entry Points array, falls through to false.
    /// </summary>
    public bool HitTest(_Point point, int tolerance)
    {
        if (Annotation is IEllipse)
        {
            IEllipse ellipse = Annotation as IEllipse;
            // This is the ellipse inequality centered on Bounds, with both radii grown by
            // tolerance. A point exactly on the enlarged edge gives 1 and counts as a hit.
            return Math.Pow(point.X - Bounds.Left - Bounds.Width / 2d, 2d) / Math.Pow(ellipse.Width / 2d + tolerance, 2d)
                + Math.Pow(point.Y - Bounds.Top - Bounds.Height / 2d, 2d) / Math.Pow(ellipse.Height / 2d + tolerance, 2d) <= 1d;
        }
        if (Annotation is ICircle)
        {
            ICircle circle = Annotation as ICircle;
            return Math.Pow(point.X - Bounds.Left - Bounds.Width / 2d, 2d) + Math.Pow(point.Y - Bounds.Top - Bounds.Width / 2d, 2d) <= Math.Pow(circle.Radius + tolerance, 2d);
        }
        if (Annotation is IPolygon)
        {
            if (Points != null && Points.Length > 2)
            {
                // The interior is tested first, then each edge, including the closing edge back to
                // the first vertex.
                if (IsInsidePolygon(Points, point, tolerance))
                {
                    return true;
                }
                int count = Points.Length;
                for (int i = 0; i <= count - 1; i++)
                {
                    _Point segmentStart = Points[i];
                    _Point segmentEnd = i < count - 1 ? Points[i + 1] : Points[0];
                    if (IsOnSegment(segmentStart, segmentEnd, point, tolerance))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        else if (Annotation is ILine)
        {
            if (Points != null && Points.Length == 3)
            {
                double thickness = Points[2].X;
                double textHeight = Points[2].Y;
                // Bounds were padded above and below; removing textHeight drops the lower pad.
                // Example: y=100, stroke 2, text 12 gives bounds 87..113, trimmed to 87..101.
                if (Points[0].Y == Points[1].Y)
                {
                    _Rect rect = new _Rect(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height);
                    rect.Height -= textHeight;
                    return rect.Contains(point.X, point.Y);
                }
                if (Points[0].X == Points[1].X)
                {
                    _Rect rect = new _Rect(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height);
                    rect.Left += textHeight;
                    rect.Width -= textHeight;
                    return rect.Contains(point.X, point.Y);
                }
                // This solves the line through both endpoints for Y at point.X. For example, (0,0)
                // and (10,10) with X=4 give lineY=4. The band then reaches further toward smaller
                // Y by the label height.
                double lineY = (-point.X * (Points[0].Y - Points[1].Y) - (Points[0].X * Points[1].Y - Points[1].X * Points[0].Y)) / (Points[1].X - Points[0].X);
                return lineY - (tolerance + thickness / 2d + textHeight) < point.Y && point.Y < lineY + (tolerance + thickness / 2d)
                    && point.X >= Math.Min(Points[0].X, Points[1].X) - tolerance && point.X <= Math.Max(Points[0].X, Points[1].X) + tolerance;
            }
        }
        else
        {
            // Any other annotation kind, such as text or an image, is hit anywhere inside its
            // widened bounds.
            return IsInsideBounds(point, tolerance);
        }
        return false;
    }

    /// <summary>
    /// The endpoints are reordered so that start has the smaller X. The point must then lie within
    /// tolerance of the line vertically and inside the segment's X range.
    /// </summary>
    private bool IsOnSegment(_Point start, _Point end, _Point point, int tolerance)
    {
        if (start.X > end.X)
        {
            _Point temp = end;
            end = start;
            start = temp;
        }
        double slope = (start.Y - end.Y) / (start.X - end.X);
        double intercept = start.Y - slope * start.X;
        return slope * point.X + intercept - tolerance < point.Y && point.Y < slope * point.X + intercept + tolerance && point.X >= start.X && point.X <= end.X;
    }

    public bool IsInsideBounds(_Point point, int tolerance)
    {
        return Bounds.Left - tolerance <= point.X && Bounds.Left + Bounds.Width + tolerance >= point.X && Bounds.Top - tolerance <= point.Y && Bounds.Top + Bounds.Height + tolerance >= point.Y;
    }

    /// <summary>
    /// Even-odd ray casting: each edge that straddles the point's Y and crosses left of the point
    /// flips the result. For the square (0,0),(10,0),(10,10),(0,10) and the point (5,5), only the
    /// left edge counts, so the result is true.
    /// </summary>
    private static bool IsInsidePolygon(_Point[] polygon, _Point point, int tolerance = 0)
    {
        bool inside = false;
        int count = polygon.Length;
        int j = count - 1;
        for (int i = 0; i < count; i++)
        {
            if (polygon[i].Y < point.Y && polygon[j].Y >= point.Y || polygon[j].Y < point.Y && polygon[i].Y >= point.Y)
            {
                if (polygon[i].X + (point.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) * (polygon[j].X - polygon[i].X) < point.X)
                {
                    inside = !inside;
                }
            }
            j = i;
        }
        return inside;
    }
}

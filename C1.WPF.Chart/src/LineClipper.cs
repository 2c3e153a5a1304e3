using C1.Chart;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;

/// <summary>
/// Cohen-Sutherland clipping on a rectangle. Outcode bits are 1 left, 2 right, 4 below Bottom, 8
/// above Top.
/// </summary>
internal class LineClipper
{
    /// <summary>
    /// Consecutive clipped segments are joined while each one starts exactly where the last ended.
    /// Any jump starts a new polyline. Fewer than two points gives an empty array.
    /// </summary>
    public static Polyline[] SplitPolylines(double[] x, double[] y, _Rect r)
    {
        List<Polyline> polylines = new List<Polyline>();
        Polyline line = null;
        int len = x.Length;
        for (int i = 1; i < len; i++)
        {
            _Point[] pts = ClipPoints(r, new _Point[] 
            {
                new _Point(x[i - 1], y[i - 1]), new _Point(x[i], y[i])
            });
            if (pts != null)
            {
                if (line == null)
                {
                    line = new Polyline();
                    line.Points.Add(new Point(pts[0].X, pts[0].Y));
                    line.Points.Add(new Point(pts[1].X, pts[1].Y));
                }
                else
                {
                    Point lastPoint = line.Points.Last();
                    // Exact equality is used. An unclipped shared endpoint matches bit for bit,
                    // but a segment re-entering the rectangle does not.
                    if (lastPoint.X != pts[0].X || lastPoint.Y != pts[0].Y)
                    {
                        polylines.Add(line);
                        line = new Polyline();
                        line.Points.Add(new Point(pts[0].X, pts[0].Y));
                        line.Points.Add(new Point(pts[1].X, pts[1].Y));
                    }
                    else
                    {
                        line.Points.Add(new Point(pts[1].X, pts[1].Y));
                    }
                }
            }
        }
        if (line != null && line.Points.Count > 0)
            polylines.Add(line);

        return polylines.ToArray();
    }

    /// <summary>
    /// Returns the clipped pair, or null when nothing is visible. The endpoints may come back
    /// swapped, since the outside point is moved into slot one.
    /// </summary>
    public static _Point[] ClipPoints(_Rect r, _Point[] pts)
    {
        int c1, c2;
        double dx;
        double dy;
        double m = 0;
        double _1_m = 0;
        double tmp;
        bool draw = false;
        _Point p1 = new _Point(pts[0].X, pts[0].Y);
        _Point p2 = new _Point(pts[1].X, pts[1].Y);

        c1 = CohenSutherland(r, p1.X, p1.Y);
        c2 = CohenSutherland(r, p2.X, p2.Y);

        // compute slope
        dx = p2.X - p1.X;
        dy = p2.Y - p1.Y;
        // A vertical segment leaves m at 0, but it then only crosses the Top and Bottom edges,
        // where _1_m is used instead.
        if (dx != 0)
        {
            m = dy / dx;
        }
        else
        {
            if (dy == 0)
            {
                // (x, y) is point
                if (c1 == 0 && c2 == 0)
                    return new _Point[] { new _Point(p1.X, p1.Y), new _Point(p2.X, p2.Y) };
                else
                    return null;
            }
        }
        if (dy != 0)
        {
            _1_m = dx / dy;
        }
        // Each pass moves one endpoint onto one edge. Four edge moves plus a final accept check
        // allow five passes before the segment is given up as rejected.
        int n = 4;
        do
        {
            // Trivially reject if both points are on the same side of any edge's line
            if ((c1 & c2) > 0)
                break;

            // Trivially accept if both points within, however if n counter expires, stop and reject anything left over.
            if (c1 == 0 && c2 == 0)
            {
                draw = true;
                break;
            }

            // Make sure 1 is reset with the outside point.
            if (c1 == 0)
            {
                tmp = c1;
                c1 = c2;
                c2 = (int)tmp;
                // swap all var
                tmp = p1.X;
                p1.X = p2.X;
                p2.X = tmp;
                tmp = p1.Y;
                p1.Y = p2.Y;
                p2.Y = tmp;
            }

            // Adjust 'closest' x,y to clipping bounds.
            if ((c1 & 1) > 0)
            {
                p1.Y += m * (r.Left - p1.X);
                p1.X = r.Left;
            }
            else if ((c1 & 2) > 0)
            {
                p1.Y += m * (r.Right - p1.X);
                p1.X = r.Right;
            }
            else if ((c1 & 4) > 0)
            {
                p1.X += _1_m * (r.Bottom - p1.Y);
                p1.Y = r.Bottom;
            }
            else if ((c1 & 8) > 0)
            {
                p1.X += _1_m * (r.Top - p1.Y);
                p1.Y = r.Top;
            }

            // Recalc outcodes for new x,y
            c1 = CohenSutherland(r, p1.X, p1.Y);
        }
        while (--n >= 0);

        if (draw)
        {
            return new _Point[] { new _Point(p1.X, p1.Y), new _Point(p2.X, p2.Y) };
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Left and right are exclusive, as are above and below; a point on an edge counts as inside.
    /// </summary>
    static int CohenSutherland(_Rect r, double x, double y)
    {
        int _out = 0;

        // What we do here is create a bitwise value (outcode) to see
        // where the two points lie.
        // The value '_out' is a bitwise value, the low four bits representing whether
        // the point is left, right, etc of our clipping rectangle.
        // If the point lies within the boundries (indicated by the default of 0)
        // then we wish to accept all points in this line segment.
        // If either endpoint lies outside the boundaries, we get a new pair of points
        // that lie on the line but perpendicular to one of the edges.

        if (x < r.Left)      // to the left of clip window
            _out += 1;
        else if (x > r.Right)  // to the right of clip window
            _out += 2;
        if (y > r.Bottom)      // below the clip window
            _out += 4;
        else if (y < r.Top)   // above the clip window
            _out += 8;
        return _out;
    }

    /// <summary>
    /// Same algorithm as ClipPoints, working in place. The ref values are changed only when the
    /// segment is accepted, and may come back swapped.
    /// </summary>
    public static bool ClipCoordinates(_Rect r, ref double x1, ref double y1, ref double x2, ref double y2)
    {
        int c1, c2;
        double dx;
        double dy;
        double m = 0;
        double _1_m = 0;
        bool draw = false;
        double px1 = x1;
        double py1 = y1;
        double px2 = x2;
        double py2 = y2;

        c1 = CohenSutherland(r, px1, py1);
        c2 = CohenSutherland(r, px2, py2);

        // compute slope
        dx = px2 - px1;
        dy = py2 - py1;
        if (dx != 0)
        {
            m = dy / dx;
        }
        else
        {
            if (dy == 0)
            {
                // (x, y) is point
                return c1 == 0 && c2 == 0;
            }
        }
        if (dy != 0)
        {
            _1_m = dx / dy;
        }
        int n = 4;
        do
        {
            // Trivially reject if both points are on the same side of any edge's line
            if ((c1 & c2) > 0)
                break;

            // Trivially accept if both points within
            if (c1 == 0 && c2 == 0)
            {
                draw = true;
                break;
            }

            // Make sure 1 is reset with the outside point.
            if (c1 == 0)
            {
                int tc = c1;
                c1 = c2;
                c2 = tc;
                double tx = px1;
                px1 = px2;
                px2 = tx;
                double ty = py1;
                py1 = py2;
                py2 = ty;
            }

            // Adjust 'closest' x,y to clipping bounds.
            if ((c1 & 1) > 0)
            {
                py1 += m * (r.Left - px1);
                px1 = r.Left;
            }
            else if ((c1 & 2) > 0)
            {
                py1 += m * (r.Right - px1);
                px1 = r.Right;
            }
            else if ((c1 & 4) > 0)
            {
                px1 += _1_m * (r.Bottom - py1);
                py1 = r.Bottom;
            }
            else if ((c1 & 8) > 0)
            {
                px1 += _1_m * (r.Top - py1);
                py1 = r.Top;
            }

            // Recalc outcodes for new x,y
            c1 = CohenSutherland(r, px1, py1);
        }
        while (--n >= 0);

        if (draw)
        {
            x1 = px1;
            y1 = py1;
            x2 = px2;
            y2 = py2;
            return true;
        }
        return false;
    }
}

/// <summary>
/// Hit area for a box with slopes cut into its corners at the origin's Y edge. That edge spans the
/// full width, narrows along straight lines to a central column innerWidth wide at slopeHeight from
/// it, and the column runs on to the far edge. Contains tests that shape. Distance returns 0
/// inside, distances to the bounding box for points past either Y edge, and sampled distances
/// beside the slopes. HitTestResult pairs the area a hit test picked with its distance.
/// </summary>
internal class RoundedRectHitArea : C1.Chart.IHitArea {
    private C1.Chart._Point center;
    private C1.Chart._Point origin;
    private double width;
    private double height;
    private double innerWidth;
    private double innerHeight;
    private double inset;
    private double slopeHeight;
    private object tag;
    public RoundedRectHitArea(C1.Chart._Point location, double rectWidth, double rectHeight, double rectInnerWidth, double rectInnerHeight) {
        origin = location;
        width = rectWidth;
        height = rectHeight;
        innerWidth = rectInnerWidth;
        innerHeight = rectInnerHeight;
        // inset is the horizontal run of each slope and slopeHeight its depth; width 20,
        // innerWidth 10, height 30 and innerHeight 20 give inset 5 and slopeHeight 10.
        center = new C1.Chart._Point(origin.X + rectWidth / 2d, origin.Y + rectHeight / 2d);
        inset = (rectWidth - rectInnerWidth) / 2d;
        slopeHeight = rectHeight - rectInnerHeight;
    }
    public object Tag {
        get {
            return tag;
        }
        set {
            tag = value;
        }
    }
    public bool Contains(C1.Chart._Point pt) {
        C1.Chart._Point o = origin;
        double dx = inset;
        double dy = slopeHeight;
        if (pt.X < o.X || pt.X > o.X + width || pt.Y < o.Y || pt.Y > o.Y + height) {
            return false;
        }
        if (pt.X >= o.X + dx && pt.X <= o.X + width - dx) {
            return true;
        }
        if (pt.Y > o.Y + dy) {
            return false;
        }
        // In a side strip within the slope depth, a point counts when its rise from the near
        // origin-edge corner over its run is below slopeHeight / inset. With inset 5 and
        // slopeHeight 10, a point 2 in from the left and 3 down gives 1.5 < 2, inside; at 5 down
        // it gives 2.5, outside.
        if (pt.X < center.X) {
            return (pt.Y - o.Y) / (pt.X - o.X) < (dy / dx);
        } else if (pt.X > center.X) {
            return (pt.Y - o.Y) / (o.X + width - pt.X) < (dy / dx);
        }
        return false;
    }
    public double Distance(C1.Chart._Point pt) {
        if (Contains(pt))  {
            return 0;
        }
        C1.Chart._Point o = origin;
        double w = width;
        double h = height;
        double dx = inset;
        double dy = slopeHeight;
        if (pt.Y < o.Y)  {
            if (pt.X < o.X)  {
                return System.Math.Sqrt(System.Math.Pow(o.X - pt.X, 2) + System.Math.Pow(o.Y - pt.Y, 2));
            }
            if (pt.X > o.X + w)  {
                return System.Math.Sqrt(System.Math.Pow(pt.X - o.X - w, 2) + System.Math.Pow(o.Y - pt.Y, 2));
            }
            return o.Y - pt.Y;
        }
        if (pt.Y > o.Y + h)  {
            if (pt.X < o.X) {
                return System.Math.Sqrt(System.Math.Pow(o.X - pt.X, 2) + System.Math.Pow(pt.Y - o.Y - h, 2));
            }
            if (pt.X > o.X + w)  {
                return System.Math.Sqrt(System.Math.Pow(pt.X - o.X - w, 2) + System.Math.Pow(pt.Y - o.Y - h, 2));
            }
            return pt.Y - o.Y - h;
        }
        // Beside the column and past the slope depth, the distance is the horizontal gap to the
        // column.
        if (pt.Y > o.Y + dy)  {
            if (pt.X < o.X + dx) {
                return o.X + dx - pt.X;
            }
            if (pt.X > o.X + w - dx) {
                return pt.X - o.X - w + dx;
            }
        } else {
            // Within the slope band the distance is the smallest of those to three points on the
            // near slope: its outer corner, its midpoint and its inner end.
            if (pt.X < o.X + dx)  {
                return System.Math.Min(System.Math.Min(System.Math.Sqrt(System.Math.Pow(o.X - pt.X, 2) + System.Math.Pow(pt.Y - o.Y, 2)), System.Math.Sqrt(System.Math.Pow(pt.X - (dx / 2) - o.X, 2) + System.Math.Pow(pt.Y - (dy / 2) - o.Y, 2))), System.Math.Sqrt(System.Math.Pow(pt.X - dx - o.X, 2) + System.Math.Pow(pt.Y - dy - o.Y, 2)));
            }
            return System.Math.Min(System.Math.Min(System.Math.Sqrt(System.Math.Pow(pt.X - w - o.X, 2) + System.Math.Pow(pt.Y - o.Y, 2)), System.Math.Sqrt(System.Math.Pow(pt.X - w + (dx / 2) - o.X, 2) + System.Math.Pow(pt.Y - (dy / 2) - o.Y, 2))), System.Math.Sqrt(System.Math.Pow(pt.X - w + dx - o.X, 2) + System.Math.Pow(pt.Y - dy - o.Y, 2)));
        }
        return double.NaN;
    }
    public C1.Chart._Point Center {
        get {
            return center;
        }
    }
}
internal class HitTestResult {
    private C1.Chart.IHitArea area;
    private double distance;
    public C1.Chart.IHitArea Area {
        get {
            return area;
        }
        set {
            area = value;
        }
    }
    public double Distance {
        get {
            return distance;
        }
        set {
            distance = value;
        }
    }
}

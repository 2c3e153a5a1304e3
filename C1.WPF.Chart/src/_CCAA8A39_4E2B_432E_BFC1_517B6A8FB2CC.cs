/// <summary>
/// Hit areas for pie slices and ring slices around a center point, with the angle and sweep given
/// in radians and stored in degrees. A point is inside when it lies within the radius (and, for
/// rings, not inside the inner radius) and its direction is within half the sweep of the slice's
/// middle direction, or the slice is a full circle. Distance is 0 inside, the radial gap when the
/// direction is within the slice, and otherwise the distance to the nearer straight edge.
/// </summary>
internal class SectorHitArea : C1.Chart.IHitArea {
    protected C1.Chart._Point center;
    protected double startAngle;
    protected double halfSweep;
    protected double radius;
    protected double radiusSquared;
    protected bool isFullCircle;
    private object tag;
    /// <summary>
    /// startAngle holds the middle direction, angle plus half the sweep, and halfSweep is in
    /// degrees. Example: angle 0 and sweep π/2 give halfSweep 45 and an unclamped middle of 45, so
    /// a point at 30 degrees differs by 15 and falls inside. A sweep of 2π or more marks a full
    /// circle and skips the angle test.
    /// </summary>
    public SectorHitArea(C1.Chart._Point centerPoint, double sectorRadius, double angle, double sweep) {
        center = centerPoint;
        radius = sectorRadius;
        if (sweep >= 2d * System.Math.PI) {
            isFullCircle = true;
        }
        halfSweep = 0.5d * sweep * 180d / System.Math.PI;
        startAngle = C1.Chart.MathUtils.ClampAngle(angle * 180d / System.Math.PI + halfSweep);
        radiusSquared = sectorRadius * sectorRadius;
    }
    public virtual bool Contains(C1.Chart._Point pt) {
        double dx = pt.X - center.X;
        double dy = pt.Y - center.Y;
        if (dx * dx + dy * dy <= radiusSquared) {
            double angle = System.Math.Atan2(dy, dx) * 180d / System.Math.PI;
            // The difference is clamped, so a sector that crosses the clamp boundary still
            // gives a small delta.
            double delta = C1.Chart.MathUtils.ClampAngle(startAngle - angle);
            if (isFullCircle || System.Math.Abs(delta) <= halfSweep) {
                return true;
            }
        }
        return false;
    }
    public virtual double Distance(C1.Chart._Point pt) {
        if (Contains(pt))  {
            return 0d;
        }
        double dx = pt.X - center.X;
        double dy = pt.Y - center.Y;
        double distSquared = dx * dx + dy * dy;
        double angle = System.Math.Atan2(dy, dx) * 180d / System.Math.PI;
        double delta = C1.Chart.MathUtils.ClampAngle(startAngle - angle);
        // A point outside the slice but within its angular span lies beyond the arc, so the
        // distance is its radial gap to the radius.
        if (isFullCircle || System.Math.Abs(delta) <= halfSweep) {
            return System.Math.Sqrt(distSquared) - radius;
        }
        // Otherwise the nearest part is taken to be one of the two straight edges running from the
        // center to the arc ends at the middle direction ± half the sweep.
        double start = startAngle * (System.Math.PI / 180d);
        double half = halfSweep * (System.Math.PI / 180d);
        C1.Chart._Point p0 = center;
        C1.Chart._Point p1 = new C1.Chart._Point(center.X + System.Math.Cos(start - half) * radius, center.Y + System.Math.Sin(start - half) * radius);
        C1.Chart._Point p2 = new C1.Chart._Point(center.X + System.Math.Cos(start + half) * radius, center.Y + System.Math.Sin(start + half) * radius);
        double d1 = C1.Chart.MathUtils.DistanceToSegement(pt.X, pt.Y, p0.X, p0.Y, p1.X, p1.Y);
        double d2 = C1.Chart.MathUtils.DistanceToSegement(pt.X, pt.Y, p0.X, p0.Y, p2.X, p2.Y);
        return System.Math.Min(d1, d2);
    }
    public C1.Chart._Point Center {
        get {
            return center;
        }
    }
    public double Radius {
        get {
            return radius;
        }
    }
    public double StartAngle  {
        get {
            return startAngle;
        }
    }
    public double HalfSweep  {
        get {
            return halfSweep;
        }
    }
    public object Tag {
        get {
            return tag;
        }
        set {
            tag = value;
        }
    }
}
internal class RingSectorHitArea : SectorHitArea {
    private double innerRadius;
    private double innerRadiusSquared;
    /// <summary>
    /// The base constructor sets the outer radius and the angles; the inner radius is kept together
    /// with its square for Contains.
    /// </summary>
    public RingSectorHitArea(C1.Chart._Point centerPoint, double outerRadius, double inner, double angle, double sweep) : base( centerPoint, outerRadius, angle, sweep)  {
        innerRadius = inner;
        innerRadiusSquared = inner * inner;
    }
    public override bool Contains(C1.Chart._Point pt) {
        double dx = pt.X - center.X;
        double dy = pt.Y - center.Y;
        double distSquared = dx * dx + dy * dy;
        // Both radii are inclusive bounds, so points exactly on either circle count as inside.
        if (distSquared < innerRadiusSquared || distSquared > radiusSquared) {
            return false;
        }
        double angle = System.Math.Atan2(dy, dx) * 180d / System.Math.PI;
        double delta = C1.Chart.MathUtils.ClampAngle(startAngle - angle);
        return isFullCircle || System.Math.Abs(delta) <= halfSweep;
    }
    public override double Distance(C1.Chart._Point pt) {
        if (Contains(pt))  {
            return 0d;
        }
        double dx = pt.X - center.X;
        double dy = pt.Y - center.Y;
        double distSquared = dx * dx + dy * dy;
        double angle = System.Math.Atan2(dy, dx) * 180d / System.Math.PI;
        double delta = C1.Chart.MathUtils.ClampAngle(startAngle - angle);
        // Within the angular span the distance is the gap to the outer or the inner arc; with
        // inner radius 20, a point 10 from the center gives 10.
        if (isFullCircle || System.Math.Abs(delta) <= halfSweep)  {
            double dist = System.Math.Sqrt(distSquared);
            if (dist > radius)  {
                return dist - radius;
            } else if (dist < innerRadius)  {
                return innerRadius - dist;
            }
        }
        // Beside the span, the distance is to the nearer of the two radial edges, each running
        // from the inner to the outer circle.
        double start = startAngle * (System.Math.PI / 180d);
        double half = halfSweep * (System.Math.PI / 180d);
        C1.Chart._Point p1 = new C1.Chart._Point(center.X + System.Math.Cos(start - half) * innerRadius, center.Y + System.Math.Sin(start - half) * innerRadius);
        C1.Chart._Point p2 = new C1.Chart._Point(center.X + System.Math.Cos(start - half) * radius, center.Y + System.Math.Sin(start - half) * radius);
        C1.Chart._Point p3 = new C1.Chart._Point(center.X + System.Math.Cos(start + half) * innerRadius, center.Y + System.Math.Sin(start + half) * innerRadius);
        C1.Chart._Point p4 = new C1.Chart._Point(center.X + System.Math.Cos(start + half) * radius, center.Y + System.Math.Sin(start + half) * radius);
        double d1 = C1.Chart.MathUtils.DistanceToSegement(pt.X, pt.Y, p1.X, p1.Y, p2.X, p2.Y);
        double d2 = C1.Chart.MathUtils.DistanceToSegement(pt.X, pt.Y, p3.X, p3.Y, p4.X, p4.Y);
        return System.Math.Min(d1, d2);
    }
    public double InnerRadius {
        get {
            return innerRadius;
        }
    }
}

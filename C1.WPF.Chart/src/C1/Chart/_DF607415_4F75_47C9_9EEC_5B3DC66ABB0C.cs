/*
 * Provides two hit-area shapes, an axis-aligned rectangle and a circle, each answering whether a
 * point is inside and how far it is from the shape's edge, with 0 for points inside. In both, a
 * NaN coordinate in the point drops that axis, so the distance is measured along the other axis
 * only.
 */
namespace C1.Chart {
    internal class RectArea : IHitArea {
        private _Rect _rect;
        public RectArea(_Rect rect) {
            _rect = rect;
        }
        public _Rect Rect {
            get {
                return _rect;
            }
        }
        public object Tag {
            get; set;
        }
        public bool Contains(_Point pt) {
            _Rect rect = _rect;
            return pt.X >= rect.Left && pt.X <= rect.Right && pt.Y >= rect.Top && pt.Y <= rect.Bottom;
        }
        private double PointDistance(_Point pt1, _Point pt2, MeasureOption option) {
            double dx = pt2.X - pt1.X;
            double dy = pt2.Y - pt1.Y;
            if (option == MeasureOption.X)  {
                return System.Math.Abs(dx);
            } else if (option == MeasureOption.Y)  {
                return System.Math.Abs(dy);
            }
            return System.Math.Sqrt(dx * dx + dy * dy);
        }
        public double Distance(_Point pt) {
            // A NaN X measures only vertically and a NaN Y only horizontally; since comparisons
            // with NaN are false, the NaN axis never enters its outside branches. Example: Left
            // 10, Right 20 and point (5, NaN) return 10 − 5 = 5.
            MeasureOption option = MeasureOption.XY;
            if (double.IsNaN(pt.X)) {
                option = MeasureOption.Y;
            } else if (double.IsNaN(pt.Y)) {
                option = MeasureOption.X;
            }
            _Rect rect = _rect;
            // A point beyond a corner is measured to that corner; a point beside an edge is
            // measured straight to it.
            if (pt.X < rect.Left) {
                if (pt.Y < rect.Top)  {
                    return PointDistance(pt, new _Point(rect.Left, rect.Top), option);
                } else if (pt.Y > rect.Bottom) {
                    return PointDistance(pt, new _Point(rect.Left, rect.Bottom), option);
                }
                return option == MeasureOption.Y ? 0 : rect.Left - pt.X;
            }
            if (pt.X > rect.Right) {
                if (pt.Y < rect.Top)  {
                    return PointDistance(pt, new _Point(rect.Right, rect.Top), option);
                } else if (pt.Y > rect.Bottom) {
                    return PointDistance(pt, new _Point(rect.Right, rect.Bottom), option);
                }
                return option == MeasureOption.Y ? 0 : pt.X - rect.Right;
            }
            if (option == MeasureOption.X)  {
                return 0;
            }
            if (pt.Y < rect.Top) {
                return rect.Top - pt.Y;
            } else if (pt.Y > rect.Bottom)  {
                return pt.Y - rect.Bottom;
            }
            return 0;
        }
    }
    internal class CircleArea : IHitArea {
        private float _cx;
        private float _cy;
        private float _rad;
        /// <summary>
        /// Center and radius are stored as float, so they are rounded to single precision.
        /// </summary>
        public CircleArea(_Point center, double radius) {
            _cx = (float)center.X;
            _cy = (float)center.Y;
            _rad = (float)radius;
        }
        public object Tag {
            get; set;
        }
        public bool Contains(_Point pt) {
            double dx = _cx - pt.X;
            double dy = _cy - pt.Y;
            return dx * dx + dy * dy <= _rad * _rad;
        }
        public double Distance(_Point pt) {
            // Example: center (0, 0), radius 5 and point (8, NaN) give a squared distance of 64,
            // more than 25, so the result is 8 − 5 = 3.
            double dx = !double.IsNaN(pt.X) ? _cx - pt.X : 0d;
            double dy = !double.IsNaN(pt.Y) ? _cy - pt.Y : 0d;
            double distSquared = dx * dx + dy * dy;
            if (distSquared <= _rad * _rad) {
                return 0d;
            }
            return System.Math.Sqrt(distSquared) - _rad;
        }
    }
}

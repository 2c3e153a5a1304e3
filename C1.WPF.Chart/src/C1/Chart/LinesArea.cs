/*
 * Measures how far a point lies from a polyline given as parallel X and Y lists, which are kept by
 * reference. Contains is always false, so a line only wins a hit test through Distance, which
 * takes the minimum over each pair of consecutive points; fewer than two points gives NaN.
 */
namespace C1.Chart {
    internal class LinesArea : IHitArea {
        private System.Collections.Generic.List<double> _x;
        private System.Collections.Generic.List<double> _y;
        public LinesArea(System.Collections.Generic.List<double> x, System.Collections.Generic.List<double> y) {
            _x = x;
            _y = y;
        }
        public object Tag {
            get; set;
        }
        public bool Contains(_Point pt)  {
            return false;
        }
        public double Distance(_Point pt) {
            double minDistance = double.NaN;
            for (int last = System.Math.Min(_x.Count, _y.Count) - 1, i = 0; i < last; i++) {
                double distance = MathUtils.DistanceToSegement(pt.X, pt.Y, _x[i], _y[i], _x[i + 1], _y[i + 1]);
                if (double.IsNaN(minDistance) || distance < minDistance) {
                    minDistance = distance;
                }
            }
            return minDistance;
        }
    }
}

/*
 * Collects hit areas grouped by series index and finds the one nearest to a point. Rendering code
 * calls Add for each drawn shape and Clear drops them all before a new layout. HitTest or
 * HitTestSeries then measure stored areas with their Distance method and return the smallest
 * distance with its area, or null when nothing qualifies. Keys in the map are matched against
 * positions in the chart's Series list, so an index outside that list is only reachable through
 * HitTestSeries or GetArea.
 */
namespace C1.Chart {
    internal class HitTester {
        private IChart _chart;
        /// <summary>
        /// Maps a series index to its areas in the order they were added; the hit tests walk each
        /// list from its end, so later entries are tested first.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<IHitArea>> _map = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<IHitArea>>();
        public HitTester(IChart chart)  {
            _chart = chart;
        }
        public void Add(IHitArea area, int seriesIndex) {
            System.Collections.Generic.List<IHitArea> areas;
            if (!_map.TryGetValue(seriesIndex, out areas)) {
                _map[seriesIndex] = areas = new System.Collections.Generic.List<IHitArea>();
            }
            // An area without a tag gets a DataPoint naming only its series, with point index -1
            // and NaN data, so every stored area carries a tag.
            if (area.Tag == null) {
                area.Tag = new DataPoint(seriesIndex, -1, double.NaN, double.NaN);
            }
            areas.Add(area);
        }
        public void Clear() {
            _map.Clear();
        }
        public HitTestResult HitTest(_Point pt, bool testLines = false, bool hitTestVisible = false) {
            IHitArea nearest = null;
            double minDistance = double.MaxValue;
            System.Collections.Generic.IList<ISeries> series = _chart.Series;
            // A candidate replaces the current one only when strictly nearer, so on equal
            // distances the last-added area in the highest series wins. A NaN distance never
            // compares smaller, so such areas are never picked, and a distance of 0 ends both
            // loops at once.
            for (int i = series.Count - 1; i >= 0; i--) {
                if (hitTestVisible && !RenderUtils.GetValue<bool>(series[i], "IsHitTestVisible")) {
                    continue;
                }
                System.Collections.Generic.List<IHitArea> areas;
                if (_map.TryGetValue(i, out areas)) {
                    for (int j = areas.Count - 1; j >= 0; j--) {
                        IHitArea area = areas[j];
                        if (area is LinesArea && !testLines) {
                            continue;
                        }
                        double distance = area.Distance(pt);
                        if (distance < minDistance) {
                            minDistance = distance;
                            nearest = area;
                            if (minDistance == 0d) {
                                break;
                            }
                        }
                    }
                    if (minDistance == 0d) {
                        break;
                    }
                }
            }
            if (nearest != null) {
                return new HitTestResult { Area = nearest, Distance = minDistance };
            }
            return null;
        }
        public HitTestResult HitTestSeries(_Point pt, int seriesIndex, bool testLines = false) {
            IHitArea nearest = null;
            double minDistance = double.MaxValue;
            System.Collections.Generic.List<IHitArea> areas;
            if (_map.TryGetValue(seriesIndex, out areas)) {
                for (int i = areas.Count - 1; i >= 0; i--) {
                    IHitArea area = areas[i];
                    if (area is LinesArea && !testLines) {
                        continue;
                    }
                    double distance = area.Distance(pt);
                    if (distance < minDistance) {
                        minDistance = distance;
                        nearest = area;
                        if (minDistance == 0d)  {
                            break;
                        }
                    }
                }
            }
            if (nearest != null) {
                return new HitTestResult { Area = nearest, Distance = minDistance };
            }
            return null;
        }
        /// <summary>
        /// Returns the stored list itself, not a copy, so changes to it affect later hit tests;
        /// returns null when nothing was added for that index.
        /// </summary>
        public System.Collections.Generic.List<IHitArea> GetArea(int i) {
            if (_map == null || !_map.ContainsKey(i))  {
                return null;
            }
            return _map[i];
        }
    }
}

/*
 * Carries the identity of a plotted point for hit-test results: its series index, its point index,
 * and its X and Y data values, all fixed at construction and read-only afterwards. The data values
 * default to NaN, and HitTester uses point index -1 for areas added without a tag.
 */
namespace C1.Chart {
    internal class DataPoint {
        private int _seriesIndex;
        private int _pointIndex;
        private double _dataX;
        private double _dataY;
        public DataPoint(int seriesIndex, int pointIndex, double dataX = double.NaN, double dataY = double.NaN)  {
            this._seriesIndex = seriesIndex;
            this._pointIndex = pointIndex;
            this._dataX = dataX;
            this._dataY = dataY;
        }
        public int SeriesIndex {
            get {
                return _seriesIndex;
            }
        }
        public int PointIndex {
            get {
                return _pointIndex;
            }
        }
        public double DataX {
            get {
                return _dataX;
            }
        }
        public double DataY {
            get {
                return _dataY;
            }
        }
    }
}

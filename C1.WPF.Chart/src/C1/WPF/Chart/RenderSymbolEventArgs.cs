using System;
using System.Windows;
using System.Linq;
using StringAlignment = System.Windows.TextAlignment;

namespace C1.WPF.Chart
{
    using C1.Chart;

    /// <summary>
    /// Provides data for events raised when a data point is rendered.
    /// </summary>
    public class RenderSymbolEventArgs : BaseRenderEventArgs
    {
        private Point _point;
        private int _index;
        private ISeries _ser;

        /// <summary>
        /// The series is kept rather than the item, so the data object is looked up only when a
        /// handler reads Item.
        /// </summary>
        internal RenderSymbolEventArgs(IRenderEngine engine, Series series, int index, Point point)
            : base(engine)
        {
            _ser = series;
            this.Index = index;
            this.Point = point;
        }

        /// <summary>
        /// Gets the point of the data to be rendered.
        /// </summary>
        public Point Point
        {
            get { return _point; }
            private set { _point = value; }
        }

        /// <summary>
        /// Gets the index of the data to be rendered.
        /// </summary>
        public int Index
        {
            get { return _index; }
            private set { _index = value; }
        }

        /// <summary>
        /// Gets the data object from the ItemsSource based on the data to be rendered.
        /// </summary>
        public object Item
        {
            // Resolved on every read through the series, so it reflects the series' items at that
            // moment rather than when the event began.
            get { return _ser.GetItem(Index); }
        }
    }
}

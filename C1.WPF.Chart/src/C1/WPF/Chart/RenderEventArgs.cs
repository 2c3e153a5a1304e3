using System.Windows;
using StringAlignment = System.Windows.TextAlignment;

namespace C1.WPF.Chart
{
    using C1.Chart;

    /// <summary>
    /// Provides data for chart rendering events.
    /// </summary>
    public class RenderEventArgs : BaseRenderEventArgs
    {
        /// <summary>
        /// Both sizes are fixed when the event data is created and cannot be changed by handlers.
        /// </summary>
        private double _width;
        private double _height;

        /// <summary>
        /// Internal, so these arguments are only built inside the chart assembly.
        /// </summary>
        internal RenderEventArgs(IRenderEngine engine, double width, double height)
            : base(engine)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Gets the width of the render area.
        /// </summary>
        public double Width
        {
            get { return _width; }
        }

        /// <summary>
        /// Gets the height of the render area.
        /// </summary>
        public double Height
        {
            get { return _height; }
        }
    }
}

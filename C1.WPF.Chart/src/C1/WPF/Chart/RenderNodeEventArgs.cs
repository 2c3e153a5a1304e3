namespace C1.WPF.Chart
{
    using C1.Chart;

    /// <summary>
    /// Provides data for the <see cref="C1TreeMap.NodeRendering"/> and 
    /// <see cref="C1TreeMap.NodeRendered"/> event.
    /// </summary>
    public class RenderNodeEventArgs : BaseRenderEventArgs
    {
        /// <summary>
        /// Internal, so only the chart creates these arguments. The properties have private
        /// setters, which means handlers can read the node geometry but not change it.
        /// </summary>
        internal RenderNodeEventArgs(IRenderEngine engine, 
            object item, double x, double y, double w, double h, int depth, bool isTitle)
            : base(engine)
        {
            Item = item;
            X = x;
            Y = y;
            Width = w;
            Height = h;
            Depth = depth;
            // True means the call is for the title area of a node and not for its content
            // rectangle.
            IsTitle = isTitle;
        }

        /// <summary>
        /// Gets or sets X-coordinate of the node.
        /// </summary>
        public double X { get; private set;  }

        /// <summary>
        /// Gets or sets Y-coordinate of the node.
        /// </summary>
        public double Y { get; private set;  }

        /// <summary>
        /// Gets or sets the node width.
        /// </summary>
        public double Width { get; private set; }
        /// <summary>
        /// Gets or sets the node height.
        /// </summary>
        public double Height{ get; private set; }

        /// <summary>
        /// Gets an item.
        /// </summary>
        public object Item { get; private set; }

        /// <summary>
        /// Gets a depth of the node.
        /// </summary>
        public int Depth { get; private set; }

        /// <summary>
        /// Gets a value that indicates a <see cref="IsTitle"/> to render a title or not render content.
        /// </summary>
        public bool IsTitle { get; private set; }
    }
}

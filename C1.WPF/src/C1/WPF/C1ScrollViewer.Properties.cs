using System.Windows.Controls;
using System.Windows.Input;

namespace C1.WPF
{
    partial class C1ScrollViewer
    {
        /// <summary>
        /// Command which moves content to up.
        /// </summary>
        public static readonly RoutedCommand MoveUpCommand = new RoutedCommand("MoveUp", typeof(C1ScrollViewer));

        /// <summary>
        /// Command which moves content to Down.
        /// </summary>
        public static readonly RoutedCommand MoveDownCommand = new RoutedCommand("MoveDown", typeof(C1ScrollViewer));

        /// <summary>
        /// Command which moves content to Right.
        /// </summary>
        public static readonly RoutedCommand MoveRightCommand = new RoutedCommand("MoveRight", typeof(C1ScrollViewer));

        /// <summary>
        /// Command which moves content to Left.
        /// </summary>
        public static readonly RoutedCommand MoveLeftCommand = new RoutedCommand("MoveLeft", typeof(C1ScrollViewer));

        /// <summary>
        /// Command which moves content to Top.
        /// </summary>
        public static readonly RoutedCommand MoveTopCommand = new RoutedCommand("MoveTop", typeof(C1ScrollViewer));

        /// <summary>
        /// Command which moves content to Bottom.
        /// </summary>
        public static readonly RoutedCommand MoveBottomCommand = new RoutedCommand("MoveBottom", typeof(C1ScrollViewer));

        /// <summary>
        /// Command which moves content to Right end.
        /// </summary>
        public static readonly RoutedCommand MoveRightEndCommand = new RoutedCommand("MoveRightEnd", typeof(C1ScrollViewer));

        /// <summary>
        /// Command which moves content to Left end.
        /// </summary>
        public static readonly RoutedCommand MoveLeftEndCommand = new RoutedCommand("MoveLeftEnd", typeof(C1ScrollViewer));

        /// <summary>
        /// Null until OnApplyTemplate finds the template part. All scroll methods and the metric
        /// bindings depend on it.
        /// </summary>
        internal ScrollViewer _elementScrollViewer;

        /// <summary>
        /// Must match the x:Name of the ScrollViewer in the control template and the TemplatePart
        /// attribute on the class.
        /// </summary>
        internal const string ScrollViewerElementName = "ScrollViewer";
    }
}

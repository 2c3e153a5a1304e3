/*
 * Registers the panel's settings: four attached properties that arrange reads or writes per
 * element, and three instance properties whose callbacks trigger a new measure.
 */
namespace C1.WPF
{
    using System.Windows;

    public partial class C1RadialPanel
    {
        /// <summary>
        /// Read from the owning ItemsControl; the band's outer radius is half the panel's smaller
        /// side times this value, so the default 1 reaches the inscribed circle.
        /// </summary>
        public static readonly DependencyProperty ArcRelativeRadiusProperty =
            DependencyProperty.RegisterAttached("ArcRelativeRadius", typeof(double), typeof(C1RadialPanel),
                new PropertyMetadata(1.0)); // 0.0 ～ 1.0, radial radius = min(width, height) * 0.5 * this

        /// <summary>
        /// Absolute band thickness, read from the owner and copied onto each child; zero by
        /// default.
        /// </summary>
        public static readonly DependencyProperty ArcThicknessProperty =
            DependencyProperty.RegisterAttached("ArcThickness", typeof(double), typeof(C1RadialPanel),
                new PropertyMetadata(0.0)); // 绝对
        /// <summary>
        /// Filled in by arrange with a fresh ArcSegmentDef for each arranged child.
        /// </summary>
        public static readonly DependencyProperty ArcSegmentDefinitionProperty =
            DependencyProperty.RegisterAttached("ArcSegmentDefinition", typeof(ArcSegmentDef), typeof(C1RadialPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// NaN means the panel assigns the next slot angle; any number is used as given, in
        /// degrees.
        /// </summary>
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.RegisterAttached("Angle", typeof(double), typeof(C1RadialPanel),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(C1RadialPanel),
            new PropertyMetadata(0.0, OnStartAngleChanged)); // 起始角度

        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(C1RadialPanel),
            new PropertyMetadata(360.0, OnEndAngleChanged)); // 结束角度
        public static readonly DependencyProperty RotateChildrenProperty =
            DependencyProperty.Register("RotateChildren", typeof(bool), typeof(C1RadialPanel),
            new PropertyMetadata(true, OnRotateChildrenChanged));

    }
}

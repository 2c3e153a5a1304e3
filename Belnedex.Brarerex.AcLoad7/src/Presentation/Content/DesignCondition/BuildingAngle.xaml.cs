/*
 * Shows the building orientation diagram by setting the Angle of rotBuilding from the Angle
 * property. StrokeThickness sets the outline width of elpCompass and rctBuilding, and lnFront is
 * drawn at twice that width. Both dependency properties call render on every change, and the
 * constructor renders once after loading the XAML so the defaults show too.
 */
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition
{
    /// <summary>
    /// BuildingAngle.xaml の相互作用ロジック
    /// 建物方位図（真北に対して建物を方位角だけ時計回りに回した図）
    /// </summary>
    public partial class BuildingAngle : UserControl
    {
        /// <summary>
        /// 建物の方位角（度、時計回り）
        /// </summary>
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register(nameof(Angle), typeof(double), typeof(BuildingAngle),
                new PropertyMetadata(0d, (d, e) => ((BuildingAngle)d).render()));

        /// <summary>
        /// 線の太さ
        /// </summary>
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(BuildingAngle),
                new PropertyMetadata(1d, (d, e) => ((BuildingAngle)d).render()));

        public BuildingAngle()
        {
            InitializeComponent();
            render();
        }

        private void render()
        {
            // The named elements exist only after InitializeComponent. A property change that
            // arrives before them is skipped, and the constructor's render call then applies the
            // current values.
            if (this.rotBuilding == null) return;
            this.rotBuilding.Angle = this.Angle;
            this.elpCompass.StrokeThickness = this.StrokeThickness;
            this.rctBuilding.StrokeThickness = this.StrokeThickness;
            // With the default thickness of 1, this line is 2 wide.
            this.lnFront.StrokeThickness = this.StrokeThickness * 2;
        }
    }
}

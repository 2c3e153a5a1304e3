/*
 * A WPF user control that draws an open arc on the pthShape path. The arc starts at angle 0 and
 * ends at the Angle property, with Radius giving its size. Changing Angle or Radius rebuilds the
 * whole geometry through Render. Changing Stroke or StrokeThickness only copies the new value onto
 * pthShape. Render reads pthShape, so drawing depends on InitializeComponent having created that
 * element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition
{
    /// <summary>
    /// Arc.xaml の相互作用ロジック
    /// </summary>
    public sealed partial class Arc : ContentUserControl
    {
        private void onAngleChanged()
        {
            // The path geometry is rebuilt from scratch, so no older arc data is left on pthShape.
            Render();
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        /// <summary>
        /// The default angle is 0, which gives a start point equal to the end point and so no
        /// visible arc.
        /// </summary>
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty
            .Register("Angle",
            typeof(double),
            typeof(Arc),
            new PropertyMetadata(0.0, (s, e) =>
            {
                Arc obj = s as Arc;
                if (obj != null)
                {
                    obj.onAngleChanged();
                }
            }));

        private void onRadiusChanged()
        {
            Render();
        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        /// <summary>
        /// The default radius is 100. The radius is used both for the arc size and for centring the
        /// circle inside the control.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty
            .Register("Radius",
            typeof(double),
            typeof(Arc), 
            new PropertyMetadata(100.0, (s, e) => 
            {
                Arc obj = s as Arc;
                if (obj != null)
                {
                    obj.onRadiusChanged();
                }
            }));

        private void onStrokeChanged()
        {
            // The brush is passed straight to the path, and the geometry is left untouched.
            pthShape.Stroke = Stroke;
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty
            .Register("Stroke",
            typeof(Brush),
            typeof(Arc),
            new PropertyMetadata(null, (s, e) => 
            {
                Arc obj = s as Arc;
                if (obj != null)
                {
                    obj.onStrokeChanged();
                }
            }));

        private void onStrokeThicknessChanged()
        {
            pthShape.StrokeThickness = StrokeThickness;
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty
            .Register("StrokeThickness",
            typeof(double),
            typeof(Arc),
            new PropertyMetadata(1.0, (s, e) => 
            {
                Arc obj = s as Arc;
                if (obj != null)
                {
                    obj.onStrokeThicknessChanged();
                }
            }));

        /// <summary>
        /// Outside the designer this constructor only chains to the manager overload.
        /// InitializeComponent and Init run here only in design mode.
        /// </summary>
        public Arc() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        public Arc(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Init()
        {
            base.Init();
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        /// <summary>
        /// 描画
        /// </summary>
        public void Render()
        {
            // The arc always starts at 0 degrees, so the sign of Angle alone picks the direction.
            double start = 0;
            double end = Angle;

            SweepDirection direction = SweepDirection.Clockwise;
            // A negative Angle, for example -45, makes start greater than end, so the arc is drawn
            // counterclockwise. An Angle of 0 keeps the Clockwise default.
            if(start > end)
            {
                direction = SweepDirection.Counterclockwise;
            }

            PathFigure figure = new PathFigure();
            figure.IsClosed = false;
            figure.StartPoint = computeAngle(start);
            // IsLargeArc is false, so WPF draws the shorter of the two arcs that join the two
            // points with this radius.
            figure.Segments.Add(new ArcSegment()
            {
                IsLargeArc = false,
                RotationAngle = 0.0,
                Size = new Size(Radius, Radius),
                Point = computeAngle(end),
                SweepDirection = direction
            });

            PathGeometry path = new PathGeometry();
            path.Figures.Add(figure);

            pthShape.Data = path;
        }

        /// <summary>
        /// 角度を座標に変換し計算
        /// </summary>
        /// <param name="angle">角度</param>
        private Point computeAngle(double angle)
        {
            // Adding 90 moves 0 degrees to the bottom of the circle, because screen y grows
            // downward. For example, 0 becomes 90, where cos is 0 and sin is 1, so y is the centre
            // plus Radius. Positive angles then run clockwise on screen.
            angle += 90;

            // These offsets centre the circle in the control. For example, Width 300 and Radius
            // 100 give an offset of (300-200)/2 = 50, so the centre x is 100 + 50 = 150.
            double horizontal = (this.Width - (Radius * 2)) / 2;
            double vertical = (this.Height - (Radius * 2)) / 2;

            double posX = Radius + (Radius * Math.Cos(angle * Math.PI / 180)) + horizontal;
            double posY = Radius + (Radius * Math.Sin(angle * Math.PI / 180)) + vertical;

            return new Point(posX, posY);
        }
    }
}

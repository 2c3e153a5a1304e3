using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Base of the icons that controls show as glyphs (sort, expand, edit). An icon draws itself
    /// in <see cref="OnRender"/>, filled with <see cref="Control.Foreground"/>; it needs no template.
    /// </summary>
    public abstract class C1Icon : Control
    {
        static C1Icon()
        {
            // The glyph follows the foreground, so a change has to redraw it.
            ForegroundProperty.OverrideMetadata(typeof(C1Icon), new FrameworkPropertyMetadata(SystemColors.ControlTextBrush,
                FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsRender));
            FocusableProperty.OverrideMetadata(typeof(C1Icon), new FrameworkPropertyMetadata(false));
            IsTabStopProperty.OverrideMetadata(typeof(C1Icon), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// Returns the geometry of the icon in its own units, or null when there is nothing to draw.
        /// </summary>
        protected abstract Geometry GetGeometry();

        /// <summary>
        /// Without an explicit size the icon takes the size of its geometry, from (0,0) to its
        /// farthest point; otherwise it takes what it is given.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var natural = GetNaturalSize();
            return new Size(Math.Min(natural.Width, constraint.Width), Math.Min(natural.Height, constraint.Height));
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return arrangeBounds;
        }

        /// <summary>
        /// Draws the geometry scaled uniformly into the render size and centred in it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var geometry = GetGeometry();
            if (geometry == null)
                return;
            var natural = GetNaturalSize();
            var size = RenderSize;
            if (natural.Width <= 0 || natural.Height <= 0 || size.Width <= 0 || size.Height <= 0)
                return;
            var scale = Math.Min(size.Width / natural.Width, size.Height / natural.Height);
            var offsetX = (size.Width - natural.Width * scale) / 2;
            var offsetY = (size.Height - natural.Height * scale) / 2;

            drawingContext.PushTransform(new MatrixTransform(scale, 0, 0, scale, offsetX, offsetY));
            drawingContext.DrawGeometry(GetFill(), GetPen(scale), geometry);
            drawingContext.Pop();
        }

        internal virtual Brush GetFill()
        {
            return Foreground;
        }

        internal virtual Pen GetPen(double scale)
        {
            return null;
        }

        private Size GetNaturalSize()
        {
            var geometry = GetGeometry();
            if (geometry == null || geometry.Bounds.IsEmpty)
                return new Size();
            var bounds = geometry.Bounds;
            return new Size(Math.Max(0, bounds.Right), Math.Max(0, bounds.Bottom));
        }
    }

    /// <summary>
    /// An icon drawn from vector data, with an optional outline in <see cref="StrokeBrush"/>.
    /// </summary>
    public abstract class C1VectorIcon : C1Icon
    {
        /// <summary>
        /// Identifies the <see cref="StrokeBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeBrushProperty = DependencyProperty.Register(
            "StrokeBrush", typeof(Brush), typeof(C1VectorIcon),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the brush of the outline; null draws no outline.
        /// </summary>
        public Brush StrokeBrush
        {
            get { return (Brush)GetValue(StrokeBrushProperty); }
            set { SetValue(StrokeBrushProperty, value); }
        }

        /// <summary>
        /// The outline keeps one device-independent pixel whatever the scale of the icon.
        /// </summary>
        internal override Pen GetPen(double scale)
        {
            var brush = StrokeBrush;
            return brush == null || scale <= 0 ? null : new Pen(brush, 1 / scale);
        }

        /// <summary>
        /// Measures and draws the icon again after its geometry changed.
        /// </summary>
        internal void OnGeometryChanged()
        {
            InvalidateMeasure();
            InvalidateVisual();
        }
    }

    /// <summary>
    /// An icon drawn from path markup (the mini-language of <see cref="Geometry.Parse"/>).
    /// </summary>
    public class C1PathIcon : C1VectorIcon
    {
        private string _data;
        private Geometry _geometry;

        /// <summary>
        /// Gets or sets the path markup of the icon.
        /// </summary>
        public string Data
        {
            get { return _data; }
            set
            {
                _data = value;
                _geometry = string.IsNullOrEmpty(value) ? null : Geometry.Parse(value);
                if (_geometry != null && _geometry.CanFreeze)
                    _geometry.Freeze();
                OnGeometryChanged();
            }
        }

        protected override Geometry GetGeometry()
        {
            return _geometry;
        }
    }

    /// <summary>
    /// An icon drawn as a polygon (closed) or polyline (open) through <see cref="Points"/>.
    /// </summary>
    public class C1PolygonIcon : C1VectorIcon
    {
        private Point[] _points;
        private bool _isClosed;
        private Geometry _geometry;

        /// <summary>
        /// Gets or sets the vertices of the polygon.
        /// </summary>
        public Point[] Points
        {
            get { return _points; }
            set
            {
                _points = value;
                UpdateGeometry();
            }
        }

        /// <summary>
        /// Gets or sets whether the last point joins the first one.
        /// </summary>
        public bool IsClosed
        {
            get { return _isClosed; }
            set
            {
                _isClosed = value;
                UpdateGeometry();
            }
        }

        protected override Geometry GetGeometry()
        {
            return _geometry;
        }

        /// <summary>
        /// An open polyline has no area, so only its outline is drawn.
        /// </summary>
        internal override Brush GetFill()
        {
            return _isClosed ? base.GetFill() : null;
        }

        internal override Pen GetPen(double scale)
        {
            var pen = base.GetPen(scale);
            if (pen == null && !_isClosed && scale > 0)
                pen = new Pen(Foreground, 1 / scale);
            return pen;
        }

        private void UpdateGeometry()
        {
            _geometry = null;
            if (_points != null && _points.Length > 0)
            {
                var figure = new PathFigure { StartPoint = _points[0], IsClosed = _isClosed, IsFilled = _isClosed };
                for (int i = 1; i < _points.Length; i++)
                    figure.Segments.Add(new LineSegment(_points[i], true));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                geometry.Freeze();
                _geometry = geometry;
            }
            OnGeometryChanged();
        }
    }
}

/*
 * Draws chart primitives by creating WPF shapes, text blocks and images and adding them to the
 * current Canvas. The setters store stroke, fill, dash pattern, thickness, font and clip rectangle
 * in fields, and later draw calls read them, so a caller sets state first and then draws.
 * SetCanvas or SwapCanvas must run before any draw call, because every draw method adds its
 * element to _container. Elements placed with Canvas.SetLeft/SetTop get their clip rectangle
 * shifted into their own local coordinates. Clipped polylines are instead cut geometrically by
 * LineClipper.SplitPolylines.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using C1.Chart;
using C1.WPF.Chart;
using System.Linq;

internal class WpfRenderEngine : PaintContextBase, IRenderEngine2
{
    /// <summary>
    /// Target of every draw call. It stays null until SetCanvas or SwapCanvas assigns a canvas.
    /// </summary>
    Canvas _container;

    Brush _stroke;
    DoubleCollection _pattern;
    XamlFont _font;
    /// <summary>
    /// Thickness stays 1 and fill stays opaque black until the setters change them.
    /// </summary>
    double _thickness = 1;
    Brush _fill = new SolidColorBrush(Colors.Black);
    /// <summary>
    /// Used only by MeasureString and never added to a canvas, so one instance serves all
    /// measurements.
    /// </summary>
    TextBlock _tb = new TextBlock();
    /// <summary>
    /// Null means no clipping. SetClipRect stores a rectangle only when its width and height are
    /// both positive.
    /// </summary>
    RectangleGeometry _clip = null;

    /// <summary>
    /// Together with a clip rectangle, this selects the geometric split path in DrawLines instead
    /// of a Clip geometry.
    /// </summary>
    bool _antiAliasing = true;
    PenLineJoin _lineJoin = PenLineJoin.Bevel;

    /// <summary>
    /// Clearing the children first makes each redraw start from an empty canvas.
    /// </summary>
    public override void SetCanvas(Canvas canvas)
    {
        canvas.Children.Clear();
        _container = canvas;
    }
    /// <summary>
    /// Returns the previous canvas so the caller can swap it back later. The clear flag clears only
    /// the incoming canvas, never the returned one.
    /// </summary>
    public Canvas SwapCanvas(Canvas c, bool clear)
    {
        Canvas ret = _container;
        if (clear)
            c.Children.Clear();
        _container = c;
        return ret;
    }
    public void SetStrokeColor(int argb)
    {
        _stroke = new SolidColorBrush(argb.FromArgb());
    }
    /// <summary>
    /// A SolidColorBrush yields a new brush, leaving the original untouched. An int is taken as
    /// ARGB and its alpha is scaled, e.g. alpha 200 with opacity 0.5 gives 100. Any other value
    /// comes back unchanged.
    /// </summary>
    public object SetOpacity(object c, double opacity)
    {
        SolidColorBrush br = c as SolidColorBrush;
        if (br != null)
        {
            c = new SolidColorBrush
            {
                Color = br.Color,
                Opacity = opacity
            };
        }
        else if (c is int)
        {
            Color col = ((int)c).FromArgb();
            col.A = (byte)(col.A * opacity);
            c = col.ToArgb();
        }
        return c;
    }
    /// <summary>
    /// An int is taken as ARGB. Anything else goes through an as-cast, so a value that is not a
    /// Brush leaves the stroke null.
    /// </summary>
    public void SetStroke(object c)
    {
        if (c is int)
            SetStrokeColor((int)c);
        else
            _stroke = c as Brush;
    }
    /// <summary>
    /// Copies the values into a new DoubleCollection, so later edits to the caller's array have no
    /// effect. WPF reads dash lengths in multiples of the stroke thickness. Null turns dashing off.
    /// </summary>
    public void SetStrokePattern(double[] pattern)
    {
        if (pattern != null)
        {
            _pattern = new DoubleCollection();
            foreach (double p in pattern)
                _pattern.Add(p);
        }
        else
            _pattern = null;
    }
    /// <summary>
    /// Same rules as SetStroke. A null fill leaves rectangles, ellipses and pie or donut paths
    /// unfilled, because those methods check it before assigning.
    /// </summary>
    public void SetFill(object c)
    {
        if (c is int)
            SetFillColor((int)c);
        else
            _fill = c as Brush;
    }
    public void SetFont(object font)
    {
        _font = font as XamlFont;
    }
    public void SetStrokeThickness(double thickness)
    {
        _thickness = thickness;
    }
    public void SetFillColor(int argb)
    {
        _fill = new SolidColorBrush(argb.FromArgb());
    }
    /// <summary>
    /// Line coordinates are already in canvas space and the line is not repositioned, so the clip
    /// rectangle is used without translation. Each element gets its own RectangleGeometry.
    /// </summary>
    public void DrawLine(double x1, double y1, double x2, double y2)
    {
        Line line = new Line
        {
            X1 = x1,
            Y1 = y1,
            X2 = x2,
            Y2 = y2,
            StrokeThickness = _thickness,
            Stroke = _stroke,
        };

        if (_pattern != null)
            line.StrokeDashArray = GetPattern();

        if (_clip != null)
            line.Clip = new RectangleGeometry
            {
                Rect = _clip.Rect,
            };

        _container.Children.Add(line);
    }
    public void DrawLines(double[] x, double[] y)
    {
        // With a clip, the series is cut into polylines lying inside the rectangle. A new piece
        // starts whenever a clipped segment does not begin where the previous one ended. Example
        // with clip 0..10 on both axes and points (0,0),(5,5),(20,5),(25,0): the pieces are
        // (0,0),(5,5),(10,5), and the last segment, wholly to the right, is dropped.
        if (_antiAliasing && _clip != null)
        {
            Rect r = _clip.Rect;
            foreach (var polyline in LineClipper.SplitPolylines(x, y, new _Rect(r.X, r.Y, r.Width, r.Height)))
            {
                polyline.StrokeThickness = _thickness;
                polyline.Stroke = _stroke;
                polyline.StrokeLineJoin = _lineJoin;
                if (_pattern != null)
                    polyline.StrokeDashArray = GetPattern();
                _container.Children.Add(polyline);
            }
        }
        else
        {
            // Each x[i] is paired with y[i], so y must be at least as long as x.
            PointCollection pts = new PointCollection();
            int len = x.Length;
            for (int i = 0; i < len; i++)
            {
                pts.Add(new Point(x[i], y[i]));
            }
            var poly = new Polyline
            {
                StrokeThickness = _thickness,
                Stroke = _stroke,
                StrokeLineJoin = _lineJoin,
            };
            if (_pattern != null)
                poly.StrokeDashArray = GetPattern();
            poly.Points = pts;

            if (_clip != null)
            {
                poly.Clip = new RectangleGeometry
                {
                    Rect = _clip.Rect,
                };
            }
            _container.Children.Add(poly);
        }
    }
    /// <summary>
    /// Polygon closes its outline from the last point back to the first and is filled with the
    /// current fill.
    /// </summary>
    public void DrawPolygon(double[] x, double[] y)
    {
        PointCollection pts = new PointCollection();
        int len = x.Length;
        for (int i = 0; i < len; i++)
        {
            pts.Add(new Point(x[i], y[i]));
        }
        var polygon = new Polygon
        {
            StrokeThickness = _thickness,
            Stroke = _stroke,
            Fill = _fill,
        };
        if (_pattern != null)
            polygon.StrokeDashArray = GetPattern();
        polygon.Points = pts;

        if (_clip != null)
            polygon.Clip = new RectangleGeometry
            {
                Rect = _clip.Rect,
            };
        _container.Children.Add(polygon);
    }
    public void DrawImage(object img, double x, double y, double w, double h)
    {
        var image = new Image()
        {
            Width = w,
            Height = h,
        };
        Canvas.SetLeft(image, x);
        Canvas.SetTop(image, y);

        // Only an ImageSource or a Stream sets Source. Any other object leaves an empty Image of
        // the given size.
        if (img is ImageSource)
        {
            image.Source = img as ImageSource;
        }
        else if (img is System.IO.Stream)
        {
            using (System.IO.Stream s = img as System.IO.Stream)
            {
                var i = new System.Windows.Media.Imaging.BitmapImage();
                i.BeginInit();
                // OnLoad makes EndInit read the whole stream right away. Without it the bitmap
                // would read the stream later, after the using block has disposed it.
                i.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                i.StreamSource = s;
                i.EndInit();

                image.Source = i;
            }
        }

        // The clip is in canvas coordinates but applies in the image's local space, whose origin
        // is (x,y). Example: clip left 50 with x 80 gives a local left of -30.
        if (_clip != null)
            image.Clip = new RectangleGeometry
            {
                Rect = new Rect(_clip.Rect.Left - x, _clip.Rect.Top - y, _clip.Rect.Width, _clip.Rect.Height),
            };

        _container.Children.Add(image);
    }
    public void DrawRect(double x, double y, double w, double h)
    {
        // Negative sizes are skipped because WPF rejects a negative Width or Height.
        if (w < 0 || h < 0)
            return;
        var rectangle = new Rectangle
        {
            Width = w,
            Height = h,
            StrokeThickness = _thickness,
            Stroke = _stroke,
        };
        if (_fill != null)
            rectangle.Fill = _fill;
        if (_pattern != null)
            rectangle.StrokeDashArray = GetPattern();
        Canvas.SetLeft(rectangle, x);
        Canvas.SetTop(rectangle, y);
        if (_clip != null)
            rectangle.Clip = new RectangleGeometry
            {
                Rect = new Rect(_clip.Rect.Left - x, _clip.Rect.Top - y, _clip.Rect.Width, _clip.Rect.Height),
            };
        _container.Children.Add(rectangle);
    }
    /// <summary>
    /// (x,y) is the centre and w,h are the radii. The element is 2w by 2h with its top-left corner
    /// at (x-w, y-h).
    /// </summary>
    public void DrawEllipse(double x, double y, double w, double h)
    {
        var ellipse = new Ellipse()
        {
            Width = w * 2,
            Height = h * 2,
            Stroke = _stroke,
            StrokeThickness = _thickness,
        };
        if (_pattern != null)
            ellipse.StrokeDashArray = GetPattern();
        if (_fill != null)
            ellipse.Fill = _fill;
        // The local origin is (x-w, y-h), so the clip offset adds w and h back. Example: centre x
        // 100, radius 10 and clip left 0 give a local left of 0-100+10 = -90.
        if (_clip != null)
            ellipse.Clip = new RectangleGeometry
            {
                Rect = new Rect(_clip.Rect.Left - x + w, _clip.Rect.Top - y + h, _clip.Rect.Width, _clip.Rect.Height),
            };
        Canvas.SetLeft(ellipse, x - w);
        Canvas.SetTop(ellipse, y - h);
        _container.Children.Add(ellipse);
    }
    public _Size MeasureString(string str)
    {
        ApplyFont(_tb);

        _tb.Text = str;
        // Unbounded space yields the natural single-line size of the text.
        _tb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        return new _Size(_tb.DesiredSize.Width, _tb.DesiredSize.Height);
    }
    public _Size MeasureString(string str, _Size size)
    {
        ApplyFont(_tb);

        // Text wraps within size.Width. Once set here, the wrap mode stays on the shared _tb for
        // later calls of the other overload too.
        _tb.TextWrapping = System.Windows.TextWrapping.Wrap;
        _tb.Text = str;
        _tb.Measure(new Size(size.Width, size.Height));
        return new _Size(_tb.DesiredSize.Width, _tb.DesiredSize.Height);
    }

    /// <summary>
    /// A null family or a zero size clears the local value, so the TextBlock falls back to its
    /// inherited or default value. A null font clears all five font properties.
    /// </summary>
    private void ApplyFont(TextBlock tb)
    {
        if (_font != null)
        {
            if (_font.FontFamily != null)
            {
                tb.FontFamily = _font.FontFamily;
            }
            else
            {
                tb.ClearValue(TextBlock.FontFamilyProperty);
            }
            if (_font.FontSize != 0)
            {
                tb.FontSize = _font.FontSize;
            }
            else
            {
                tb.ClearValue(TextBlock.FontSizeProperty);
            }
            tb.FontStyle = _font.FontStyle;
            tb.FontWeight = _font.FontWeight;
            tb.FontStretch = _font.FontStretch;
        }
        else
        {
            tb.ClearValue(TextBlock.FontFamilyProperty);
            tb.ClearValue(TextBlock.FontSizeProperty);
            tb.ClearValue(TextBlock.FontStyleProperty);
            tb.ClearValue(TextBlock.FontWeightProperty);
            tb.ClearValue(TextBlock.FontStretchProperty);
        }
    }

    /// <summary>
    /// Returns the shared instance, so every shape drawn before the next SetStrokePattern holds the
    /// same collection.
    /// </summary>
    private DoubleCollection GetPattern()
    {
        return _pattern;
    }

    public void DrawString(string str, _Point ptmin)
    {
        // Text colour comes from the fill brush, not the stroke. ptmin is the top-left corner of
        // the text block.
        TextBlock tb = new TextBlock
        {
            Text = str,
            Foreground = _fill,
            Margin = new Thickness(0),
        };

        ApplyFont(tb);

        Canvas.SetLeft(tb, ptmin.X);
        Canvas.SetTop(tb, ptmin.Y);

        if (_clip != null)
        {
            tb.Clip = new RectangleGeometry
            {
                Rect = new Rect(_clip.Rect.Left - ptmin.X, _clip.Rect.Top - ptmin.Y, _clip.Rect.Width, _clip.Rect.Height)
            };
        }

        _container.Children.Add(tb);
    }
    public void DrawString(string text, _Rect rect, C1.Chart.TextWrapping wrapping = C1.Chart.TextWrapping.None)
    {
        TextBlock tb = new TextBlock
        {
            Text = text,
            Foreground = _fill,
            Margin = new Thickness(0),
            Width = rect.Width,
        };

        // None and Truncate both map to NoWrap. Only the width of rect constrains the block, and
        // rect.Height is not used.
        switch (wrapping)
        {
            case C1.Chart.TextWrapping.None:
                tb.TextWrapping = System.Windows.TextWrapping.NoWrap;
                break;
            case C1.Chart.TextWrapping.Wrap:
                tb.TextWrapping = System.Windows.TextWrapping.Wrap;
                break;
            case C1.Chart.TextWrapping.Truncate:
                tb.TextWrapping = System.Windows.TextWrapping.NoWrap;
                break;
        }

        ApplyFont(tb);

        Canvas.SetLeft(tb, rect.Left);
        Canvas.SetTop(tb, rect.Top);

        if (_clip != null)
        {
            tb.Clip = new RectangleGeometry
            {
                Rect = new Rect(_clip.Rect.Left - rect.Left, _clip.Rect.Top - rect.Top, _clip.Rect.Width, _clip.Rect.Height)
            };
        }

        _container.Children.Add(tb);
    }

    public void DrawStringRotated(string str, _Point ptLeftTop, _Point ptLeftBottom, double rotateAngle)
    {
        TextBlock tb = new TextBlock()
        {
            Text = str,
            Foreground = _fill
        };

        ApplyFont(tb);

        // Measures through the shared _tb, which picks up the same current font as tb.
        var size = MeasureString(str);

        // The pivot is ptLeftBottom relative to the block's top-left (x0,y0), because
        // ptLeftBottom.Y - y0 equals ptLeftBottom.Y - ptLeftTop.Y + size.Height. Example: height
        // 20 with both points at (100,200) puts the block at (100,180), and the pivot (0,20) lands
        // on canvas point (100,200).
        var matrix = MathUtils.RotateAt(ptLeftBottom.X - ptLeftTop.X, ptLeftBottom.Y - ptLeftTop.Y + size.Height, -rotateAngle);
        tb.RenderTransform = new MatrixTransform { Matrix = matrix };

        var x0 = ptLeftTop.X;
        var y0 = ptLeftTop.Y - size.Height;

        if (_clip != null)
        {
            // The clip is rotated by the opposite angle about the same pivot, countering the
            // text's render rotation, and is offset by (x0,y0) like the other clips.
            Matrix M = MathUtils.RotateAt(ptLeftBottom.X - ptLeftTop.X, ptLeftBottom.Y - ptLeftTop.Y + size.Height, rotateAngle);
            tb.Clip = new RectangleGeometry
            {
                Rect = new Rect(_clip.Rect.X - x0, _clip.Rect.Y - y0, _clip.Rect.Width, _clip.Rect.Height),
                Transform = new MatrixTransform { Matrix = M }
            };
        }

        Canvas.SetLeft(tb, ptLeftTop.X);
        Canvas.SetTop(tb, ptLeftTop.Y - size.Height);
        _container.Children.Add(tb);
    }

    /// <summary>
    /// The caller's element is positioned at (x,y) and gets the current clip shifted into its local
    /// coordinates.
    /// </summary>
    public void AddElement(UIElement element, double x, double y)
    {
        if (_clip != null)
            element.Clip = new RectangleGeometry
            {
                Rect = new Rect(_clip.Rect.X - x, _clip.Rect.Y - y, _clip.Rect.Width, _clip.Rect.Height),
            };

        Canvas.SetLeft(element, x);
        Canvas.SetTop(element, y);
        _container.Children.Add(element);
    }
    public void SetClipRect(_Rect? rect)
    {
        // A null rectangle, or one with zero or negative width or height, turns clipping off
        // rather than clipping everything away.
        if (rect != null && rect.Value.Width > 0 && rect.Value.Height > 0)
            _clip = new RectangleGeometry
            {
                Rect = new Rect(rect.Value.Left, rect.Value.Top, rect.Value.Width, rect.Value.Height)
            };
        else
            _clip = null;
    }
    /// <summary>
    /// Angles are in radians. With y pointing down, Clockwise sweeps go from startAngle towards
    /// increasing angles on screen. Example: start 0 and sweep π/2 give p2 at (cx+r, cy) and p3 at
    /// (cx, cy+r), directly below the centre. Radius zero or less draws nothing.
    /// </summary>
    public void DrawPieSegment(double centerX, double centerY, double radius, double startAngle, double sweepAngle)
    {
        if (radius <= 0)
            return;

        double radiusX = radius;
        double radiusY = radius;

        // start at center
        Point center = new Point(centerX, centerY);

        // An arc whose end point equals its start point draws nothing, so an exact full turn is
        // cut short by 1e-3 rad. isCircle keeps the original test so the radial lines can be left
        // out.
        bool isCircle = (sweepAngle == 2 * Math.PI);
        if (sweepAngle == 2 * Math.PI)
            sweepAngle = 2 * Math.PI - 1e-3;

        double alpha = startAngle;
        double beta = startAngle + sweepAngle;

        double cosAlpha = Math.Cos(alpha);
        double sinAlpha = Math.Sin(alpha);

        double cosBeta = Math.Cos(beta);
        double sinBeta = Math.Sin(beta);

        // arc start point
        Point p2 = new Point(center.X + radiusX * cosAlpha, center.Y + radiusY * sinAlpha);
        // arc end point
        Point p3 = new Point(center.X + radiusX * cosBeta, center.Y + radiusY * sinBeta);

        var figure = new PathFigure();
        //  move to start position
        figure.StartPoint = center;
        figure.IsClosed = true;

        // path is done after moving to start point
        figure.Segments = new PathSegmentCollection();

        // draw line from current position to start point (or arc if circle)
        LineSegment lngStart = new LineSegment();
        lngStart.Point = p2;

        // draw arc from start to end
        ArcSegment arcSeg = new ArcSegment();
        arcSeg.Point = p3;

        figure.IsFilled = true;
        // arcs are drawn alwys clockwise
        arcSeg.Size = new Size(radiusX, radiusY);
        // Start, end and radius allow two possible arcs. IsLargeArc picks the longer one when the
        // sweep exceeds π.
        arcSeg.IsLargeArc = sweepAngle > Math.PI;
        arcSeg.SweepDirection = SweepDirection.Clockwise;

        // draw line from end of arc back to center
        LineSegment lngEnd = new LineSegment();
        lngEnd.Point = center;

        // A wedge runs centre, arc start, arc, and back to the centre. A full circle starts on the
        // arc itself, so no radius line is drawn across it.
        if (!isCircle)
        {
            // draw line to start arc
            figure.Segments.Add(lngStart);
        }
        else
        {
            // move to start arc position
            figure.StartPoint = p2;
        }

        figure.Segments.Add(arcSeg);

        if (!isCircle)
        {
            // draw line to center
            figure.Segments.Add(lngEnd);
        }

        var geom = new PathGeometry();
        geom.Figures.Add(figure);


        var path = new Path()
        {
            Stroke = _stroke,
            StrokeThickness = _thickness,
        };
        path.Data = geom;
        if (_fill != null)
            path.Fill = _fill;
        if (_pattern != null)
            path.StrokeDashArray = GetPattern();

        _container.Children.Add(path);
    }
    /// <summary>
    /// Fills the ring between radius2 (inner) and radius (outer). The figure starts at the inner
    /// start point p3, goes out to p0, follows the outer arc clockwise to p1, comes in to p2, then
    /// follows the inner arc counterclockwise back to p3.
    /// </summary>
    public void DrawDonutSegment(double centerX, double centerY,
        double radius, double radius2, double startAngle, double sweepAngle)
    {
        if (radius <= 0)
            return;
        // A negative inner radius is clamped to 0, which turns the ring into a wedge with a
        // zero-size inner arc.
        if (radius2 < 0)
            radius2 = 0;

        var center = new Point(centerX, centerY);
        var radiusX = radius;
        var radiusY = radius;
        var radiusX2 = radius2;
        var radiusY2 = radius2;

        // As in DrawPieSegment, an exact full turn is shortened so that both arcs have distinct
        // end points, which leaves a hairline gap of 1e-3 rad.
        if (sweepAngle == 2 * Math.PI)
            sweepAngle = 2 * Math.PI - 1e-3;

        double alpha = startAngle;
        double beta = startAngle + sweepAngle;

        double cosAlpha = Math.Cos(alpha);
        double sinAlpha = Math.Sin(alpha);

        double cosBeta = Math.Cos(beta);
        double sinBeta = Math.Sin(beta);

        // outer ring
        Point p0 = new Point(center.X + radiusX * cosAlpha, center.Y + radiusY * sinAlpha);
        Point p1 = new Point(center.X + radiusX * cosBeta, center.Y + radiusY * sinBeta);

        Point p2 = new Point(center.X + radiusX2 * cosBeta, center.Y + radiusY2 * sinBeta);
        Point p3 = new Point(center.X + radiusX2 * cosAlpha, center.Y + radiusY2 * sinAlpha);

        var figure = new PathFigure();
        figure.StartPoint = p3;
        figure.IsClosed = true;

        // path is done after moving to start point
        figure.Segments = new PathSegmentCollection();

        //  draw a line to
        LineSegment lng1 = new LineSegment { Point = p0 };

        // draw arc
        ArcSegment arc1 = new ArcSegment { Point = p1 };

        figure.IsFilled = true;
        // arcs are drawn alwys clockwise
        arc1.Size = new Size(radiusX, radiusY);
        arc1.IsLargeArc = sweepAngle > Math.PI;
        arc1.SweepDirection = SweepDirection.Clockwise;

        LineSegment lng2 = new LineSegment() { Point = p2 };

        ArcSegment arc2 = new ArcSegment { Point = p3 };
        arc2.Size = new Size(radiusX2, radiusY2);
        arc2.IsLargeArc = sweepAngle > Math.PI;
        arc2.SweepDirection = SweepDirection.Counterclockwise;

        figure.Segments.Add(lng1);
        figure.Segments.Add(arc1);
        figure.Segments.Add(lng2);
        figure.Segments.Add(arc2);

        var geom = new PathGeometry();
        geom.Figures.Add(figure);

        var path = new Path()
        {
            Stroke = _stroke,
            StrokeThickness = _thickness,
        };
        path.Data = geom;
        if (_fill != null)
            path.Fill = _fill;
        if (_pattern != null)
            path.StrokeDashArray = GetPattern();
        // Path data is in canvas coordinates and the path is not repositioned, so the clip
        // rectangle is copied without an offset.
        if (_clip != null)
            path.Clip = new RectangleGeometry
            {
                Rect = new Rect(_clip.Rect.Left, _clip.Rect.Top, _clip.Rect.Width, _clip.Rect.Height)
            };
        _container.Children.Add(path);
    }
}

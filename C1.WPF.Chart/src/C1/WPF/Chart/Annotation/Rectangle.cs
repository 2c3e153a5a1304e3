using C1.Chart;
using C1.Chart.Annotation;
using System.Windows;

namespace C1.WPF.Chart.Annotation
{
  /// <summary>
  /// Represents a rectangular element that can be drawn on a chart
  /// </summary>
  public class Rectangle : Shape, IRectangle
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Rectangle"/> class. 
    /// </summary>
    public Rectangle()
    {

    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Rectangle"/> class, with the content specified.
    /// </summary>
    /// <param name="value">The content for this annotation.</param>
    public Rectangle(string value)
      : base(value)
    {

    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Rectangle"/> class, with the content, width and height specified.
    /// </summary>
    /// <param name="value">The content for this annotation.</param>
    /// <param name="width">Specifies the width of the rectangle.</param>
    /// <param name="height">Specifies the height of the rectangle.</param>
    public Rectangle(string value, double width, double height)
      : this(value)
    {
      // Height is set before Width; both only store dependency property values, so the order has
      // no effect.
      this.Height = height;
      this.Width = width;
    }
    /// <summary>
    /// Gets or sets the width of the Rectangle.
    /// </summary>
    public double Width
    {
      get { return (double)GetValue(WidthProperty); }
      set { SetValue(WidthProperty, value); }
    }
    /// <summary>
    /// Gets or sets the height of the Rectangle.
    /// </summary>
    public double Height
    {
      get { return (double)GetValue(HeightProperty); }
      set { SetValue(HeightProperty, value); }
    }
    /// <summary>
    /// Gets a shape's preferred size.
    /// </summary>
    protected override _Size GetSize()
    {
      // Returns the stored width and height unchanged; both default to 0.
      return new _Size(Width, Height);
    }

    /// <summary>
    /// Identifies the <see cref="Width"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(Rectangle), new PropertyMetadata(0d));

    /// <summary>
    /// Identifies the <see cref="Height"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(Rectangle), new PropertyMetadata(0d));
  }
}

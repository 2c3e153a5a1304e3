using C1.Chart;
using C1.Chart.Annotation;
using System.Windows;

namespace C1.WPF.Chart.Annotation
{
  /// <summary>
  /// Represents a square annotation that can be drawn on a <see cref="C1FlexChart"/>.
  /// </summary>
  public class Square : Shape, ISquare
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Square"/> class.
    /// </summary>
    public Square()
    {

    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Square"/> class.
    /// </summary>
    /// <param name="value">The content for this annotation.</param>
    public Square(string value)
      : base(value)
    {

    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Square"/> class.
    /// </summary>
    /// <param name="value">The content for this annotation.</param>
    /// <param name="length">The length of the square.</param>
    public Square(string value, int length)
      : this(value)
    {
      // The int length is stored as the double Length property.
      this.Length = length;
    }
    /// <summary>
    ///Gets or sets the side length of the square.
    /// </summary>
    public double Length
    {
      get { return (double)GetValue(LengthProperty); }
      set { SetValue(LengthProperty, value); }
    }
    /// <summary>
    /// Gets a shape's preferred size.
    /// </summary>
    protected override _Size GetSize()
    {
      // Both sides use Length, so the size is always square; the default is 0 by 0.
      return new _Size(Length, Length);
    }

    /// <summary>
    /// Identifies the <see cref="Length"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty LengthProperty = DependencyProperty.Register("Length", typeof(double), typeof(Square), new PropertyMetadata(0d));
  }
}

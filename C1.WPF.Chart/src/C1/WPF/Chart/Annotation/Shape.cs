using C1.Chart;
using C1.Chart.Annotation;
using System.Windows;

namespace C1.WPF.Chart.Annotation
{
  /// <summary>
  /// The base class for shape objects. 
  /// </summary>
  public abstract class Shape : AnnotationBase, IShape
  {
    /// <summary>
    ///Initializes a new instance of the <see cref="Shape"/> class.  
    /// </summary>
    public Shape() : base() { }
    /// <summary>
    /// Initializes a new instance of the <see cref="Shape"/> class.
    /// </summary>
    /// <param name="value">The content for this annotation.</param>
    public Shape(string value)
    {
      this.Content = value;
    }

    /// <summary>
    /// Gets or sets the textual contents of the <see cref="Shape"/>.
    /// </summary>
    public string Content
    {
      get { return (string)GetValue(ContentProperty); }
      set { SetValue(ContentProperty, value); }
    }

    /// <summary>
    /// Gets or sets the <see cref="ChartStyle"/> object that defines the appearance of text displayed
    /// inside the shape object.
    /// </summary>
    public ChartStyle ContentStyle
    {
      get { return (ChartStyle)GetValue(ContentStyleProperty); }
      set { SetValue(ContentStyleProperty, value); }
    }

    /// <summary>
    /// The "Content" style type gives the text style, and any other key gives the shape style;
    /// either is combined with the chart's default style.
    /// </summary>
    _Style IStyleProvider.GetStyle(string styleType)
    {
      if (styleType == "Content")
      {
        // Used when no ContentStyle is set, so text still gets the chart defaults through Combine.
        _Style contentStyle = new _Style();
        if (ContentStyle != null)
        {
          contentStyle = ContentStyle.ToStyle();
        }
        return contentStyle.Combine(((IStyleProvider)_chart).GetStyle(null));
      }
      else
      {
        // A shape without its own style draws with a one unit stroke; an assigned style replaces
        // this default completely.
        _Style style = new _Style() { StrokeThickness = 1 };
        if (this.Style != null)
        {
          style = this.Style.ToStyle();
        }
        return style.Combine(((IStyleProvider)_chart).GetStyle(null));
      }
    }
    void IStyleProvider.SetStyle(_Style value, string styleType)
    {
      // A null style clears the matching property instead of wrapping null in a ChartStyle.
      ChartStyle style = value != null ? new ChartStyle(value) : null;
      if (styleType == "Content")
        this.ContentStyle = style;
      else
        this.Style = style;
    }

    /// <summary>
    /// Identifies the <see cref="Content"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(string), typeof(Shape), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Identifies the <see cref="ContentStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ContentStyleProperty = DependencyProperty.Register("ContentStyle", typeof(ChartStyle), typeof(Shape), new PropertyMetadata(null));
  }
}

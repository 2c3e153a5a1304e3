using C1.WPF;
using C1.Chart;
using C1.Chart.Annotation;
using System.Windows;

namespace C1.WPF.Chart.Annotation
{
  /// <summary>
  /// Represents a text annotation that can be drawn on a <see cref="C1FlexChart"/>.
  /// </summary>
  public class Text : AnnotationBase, IText
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Text"/> class.
    /// </summary>
    public Text()
    {
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Text"/> class.
    /// </summary>
    /// <param name="value">The annotation content.</param>
    public Text(string value)
    {
      // Text keeps its own Content property, separate from Shape.Content, and it defaults to an
      // empty string.
      this.Content = value;
    }
    /// <summary>
    /// Gets or sets the text of the Annotation.
    /// </summary>
    public string Content
    {
      get { return (string)GetValue(ContentProperty); }
      set { SetValue(ContentProperty, value); }
    }

    /// <summary>
    /// Identifies the <see cref="Content"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(string), typeof(Text), new PropertyMetadata(string.Empty));
  }
}

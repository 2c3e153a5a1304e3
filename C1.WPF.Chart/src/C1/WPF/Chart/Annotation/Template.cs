using C1.Chart;
using C1.Chart.Annotation;
using System.Windows;

namespace C1.WPF.Chart.Annotation
{
  /// <summary>
  /// Represents a annotation defined by a data template that can be drawn on a <see cref="C1FlexChart"/> .
  /// </summary>
  public class Template : AnnotationBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Template"/> class.
    /// </summary>
    public Template() : base() { }
    /// <summary>
    /// Gets or sets the data template that specifies the content of the annotation.
    /// </summary>
    public DataTemplate AnnoTemplate
    {
      get { return (DataTemplate)GetValue(AnnoTemplateProperty); }
      set { SetValue(AnnoTemplateProperty, value); }
    }
    /// <summary>
    /// Gets the preferred size of the annotation.
    /// </summary>
    protected override _Size GetSize()
    {
      // Each call builds a fresh element from the template and measures it with unlimited space,
      // so the size is the content's own desired size.
      if (AnnoTemplate != null)
      {
        // A template whose root is not a UIElement makes the cast give null, and Measure on the
        // next line throws.
        var element = AnnoTemplate.LoadContent() as UIElement;
        element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        var size = element.DesiredSize;
        return new _Size(size.Width, size.Height);
      }
      return base.GetSize();
    }

    /// <summary>
    /// Identifies the <see cref="AnnoTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty AnnoTemplateProperty = DependencyProperty.Register("AnnoTemplate", typeof(DataTemplate), typeof(Template), new PropertyMetadata(null));
  }
}

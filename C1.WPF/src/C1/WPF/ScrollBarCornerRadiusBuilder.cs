/*
 * Combines two corner radii into one read-only Output value. For each corner whose flag is true,
 * Output takes the larger of the scroll bar and button radii; otherwise it takes only the button
 * radius. A change to any of the six dependency properties raises PropertyChanged for Output, so
 * bindings refresh even though Output is a plain computed property.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace C1.WPF
{
  public class ScrollBarCornerRadiusBuilder : FrameworkElement, INotifyPropertyChanged
  {
    /// <summary>
    /// All four corner flags default to false, so Output equals ButtonCornerRadius until a flag is
    /// set.
    /// </summary>
    public static readonly DependencyProperty TopLeftProperty =
        DependencyProperty.Register("TopLeft", typeof(bool), typeof(ScrollBarCornerRadiusBuilder), new PropertyMetadata(false, OnPropertyChanged));
    public static readonly DependencyProperty TopRightProperty =
        DependencyProperty.Register("TopRight", typeof(bool), typeof(ScrollBarCornerRadiusBuilder), new PropertyMetadata(false, OnPropertyChanged));
    public static readonly DependencyProperty BottomLeftProperty =
        DependencyProperty.Register("BottomLeft", typeof(bool), typeof(ScrollBarCornerRadiusBuilder), new PropertyMetadata(false, OnPropertyChanged));
    public static readonly DependencyProperty BottomRightProperty =
        DependencyProperty.Register("BottomRight", typeof(bool), typeof(ScrollBarCornerRadiusBuilder), new PropertyMetadata(false, OnPropertyChanged));
    public static readonly DependencyProperty ScrollBarCornerRadiusProperty =
        DependencyProperty.Register("ScrollBarCornerRadius", typeof(CornerRadius), typeof(ScrollBarCornerRadiusBuilder), new PropertyMetadata(default(CornerRadius), OnPropertyChanged));
    public static readonly DependencyProperty ButtonCornerRadiusProperty =
        DependencyProperty.Register("ButtonCornerRadius", typeof(CornerRadius), typeof(ScrollBarCornerRadiusBuilder), new PropertyMetadata(default(CornerRadius), OnPropertyChanged));

    public bool TopLeft
    {
      get { return (bool)GetValue(TopLeftProperty); }
      set { SetValue(TopLeftProperty, value); }
    }
    public bool TopRight
    {
      get { return (bool)GetValue(TopRightProperty); }
      set { SetValue(TopRightProperty, value); }
    }
    public bool BottomLeft
    {
      get { return (bool)GetValue(BottomLeftProperty); }
      set { SetValue(BottomLeftProperty, value); }
    }
    public bool BottomRight
    {
      get { return (bool)GetValue(BottomRightProperty); }
      set { SetValue(BottomRightProperty, value); }
    }
    public CornerRadius ScrollBarCornerRadius
    {
      get => (CornerRadius)GetValue(ScrollBarCornerRadiusProperty);
      set => SetValue(ScrollBarCornerRadiusProperty, value);
    }
    public CornerRadius ButtonCornerRadius
    {
      get => (CornerRadius)GetValue(ButtonCornerRadiusProperty);
      set => SetValue(ButtonCornerRadiusProperty, value);
    }

    /// <summary>
    /// For example, with TopLeft true, ScrollBarCornerRadius.TopLeft 4 and
    /// ButtonCornerRadius.TopLeft 2 give 4, and with TopLeft false they give 2. The arguments
    /// follow the constructor order topLeft, topRight, bottomRight, bottomLeft.
    /// </summary>
    public CornerRadius Output => new CornerRadius(
          TopLeft ? Math.Max(ScrollBarCornerRadius.TopLeft, ButtonCornerRadius.TopLeft) : ButtonCornerRadius.TopLeft,
          TopRight ? Math.Max(ScrollBarCornerRadius.TopRight, ButtonCornerRadius.TopRight) : ButtonCornerRadius.TopRight,
          BottomRight ? Math.Max(ScrollBarCornerRadius.BottomRight, ButtonCornerRadius.BottomRight) : ButtonCornerRadius.BottomRight,
          BottomLeft ? Math.Max(ScrollBarCornerRadius.BottomLeft, ButtonCornerRadius.BottomLeft) : ButtonCornerRadius.BottomLeft);

    /// <summary>
    /// Raised only with the name Output, which is recomputed on every read, so no value is cached.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    /// <summary>
    /// Shared by all six properties; it ignores which one changed and always announces Output.
    /// </summary>
    private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as ScrollBarCornerRadiusBuilder).RaisePropertyChanged(nameof(Output));
    }
  }
}

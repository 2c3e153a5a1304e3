/*
 * Abstract base for elements that derive an output from a corner radius and the visibility of the
 * two scroll bars. Changing any of its three dependency properties calls the subclass's
 * UpdateOutput, which can use RaisePropertyChanged to notify bindings.
 */
using System.ComponentModel;
using System.Windows;

namespace C1.WPF
{
  public abstract class ScrollViewerCornerRadiusBase : FrameworkElement, INotifyPropertyChanged
  {
   
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ScrollViewerCornerRadiusBase), new PropertyMetadata(default(CornerRadius), (d, e) => (d as ScrollViewerCornerRadiusBase).UpdateOutput()));
    public CornerRadius CornerRadius
    {
      get => (CornerRadius)GetValue(CornerRadiusProperty);
      set => SetValue(CornerRadiusProperty, value);
    }
    /// <summary>
    /// Both scroll bar visibilities default to Collapsed.
    /// </summary>
    public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
        DependencyProperty.Register("VerticalScrollBarVisibility", typeof(Visibility), typeof(ScrollViewerCornerRadiusBase), new PropertyMetadata(Visibility.Collapsed, (d, e) => (d as ScrollViewerCornerRadiusBase).UpdateOutput()));
    public Visibility VerticalScrollBarVisibility
    {
      get => (Visibility)GetValue(VerticalScrollBarVisibilityProperty);
      set => SetValue(VerticalScrollBarVisibilityProperty, value);
    }
    public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
        DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(Visibility), typeof(ScrollViewerCornerRadiusBase), new PropertyMetadata(Visibility.Collapsed, (d, e) => (d as ScrollViewerCornerRadiusBase).UpdateOutput()));
    public Visibility HorizontalScrollBarVisibility
    {
      get => (Visibility)GetValue(HorizontalScrollBarVisibilityProperty);
      set => SetValue(HorizontalScrollBarVisibilityProperty, value);
    }

    public ScrollViewerCornerRadiusBase()
    {
      // Zero width and height keep the element from taking any layout space.
      Width = Height = 0;
    }
    /// <summary>
    /// Runs only from the change callbacks, which fire when a value actually changes. The
    /// constructor does not call it, so the defaults reach the output only after a first change.
    /// </summary>
    protected abstract void UpdateOutput();

    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}

/*
 * A DataTemplate that also carries an ItemsSource binding and a child ItemTemplate, and raises
 * PropertyChanged when either one is replaced. The setters compare by reference, so assigning the
 * same instance again raises nothing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF
{
  /// <summary>
  /// C1HierarchicalDataTemplate.
  /// </summary>
  public class C1HierarchicalDataTemplate : DataTemplate, INotifyPropertyChanged
  {
    private Binding _ItemsSource;
    private DataTemplate _ItemTemplate;
    private PropertyChangedEventHandler _propertyChanged;

    /// <summary>
    /// <para>Gets or sets the ItemsSource </para>
    /// </summary>
    public Binding ItemsSource
    {
      get
      {
        return _ItemsSource;
      }
      set
      {
        if (_ItemsSource != value)
        {
          _ItemsSource = value;
          this.RaisePropertyChanged("ItemsSource");
        }
      }
    }

    /// <summary>
    /// <para>Gets or sets the ItemTemplate</para>
    /// </summary>
    public DataTemplate ItemTemplate
    {
      get
      {
        return _ItemTemplate;
      }
      set
      {
        if (_ItemTemplate != value)
        {
          _ItemTemplate = value;
          this.RaisePropertyChanged("ItemTemplate");
        }
      }
    }

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
    {
      // The event is implemented explicitly, so handlers can only attach through an
      // INotifyPropertyChanged reference, which is how WPF binding subscribes.
      add { _propertyChanged += value; }
      remove { _propertyChanged -= value; }
    }

    private void RaisePropertyChanged(string propertyName)
    {
      // The handler is copied to a local first so that a handler removed between the null check
      // and the call cannot cause a null invocation.
      PropertyChangedEventHandler handler = _propertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}

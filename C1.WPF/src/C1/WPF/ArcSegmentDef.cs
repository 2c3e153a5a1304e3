using System.Windows;
using System.ComponentModel;

namespace C1.WPF
{
  /// <summary>
  /// Defines a circle arc.
  /// </summary>
  public class ArcSegmentDef : INotifyPropertyChanged
  {
    /// <summary>
    /// Every setter raises PropertyChanged even when the new value equals the old one.
    /// </summary>
    private Size _size;
    private Point _startPoint;
    private Point _endPoint;

    /// <summary>
    /// Gets or sets the size of the arc, e.g., (10, 10).
    /// </summary>
    public Size Size
    {
      get
      {
        return _size;
      }
      set
      {
        _size = value;
        OnPropertyChanged("Size");
      }
    }

    /// <summary>
    /// Gets or sets the start point of the arc, e.g., (0, 0).
    /// </summary>
    public Point StartPoint
    {
      get
      {
        return _startPoint; 
      }
      set
      {
        _startPoint = value; 
        OnPropertyChanged("StartPoint");
      }
    }

    /// <summary>
    /// Gets or sets the end point of the arc, e.g., (10, 10).
    /// </summary>
    public Point EndPoint
    {
      get
      {
        return _endPoint; 
      }
      set
      {
        _endPoint = value; 
        OnPropertyChanged("EndPoint");
      }
    }

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Copy the handler to a local if unsubscribing can happen on another thread; this form reads
    /// the field twice.
    /// </summary>
    void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}

using System;

namespace C1.WPF
{
  /// <summary>
  /// Provides notifications about events that change control values.
  /// </summary>
  /// <typeparam name="T">Type to use in event.</typeparam>
  public class PropertyChangedEventArgs<T> : EventArgs
  {
    /// <summary>
    /// Gets or sets the new value for the event.
    /// </summary>
    public T NewValue { get; set; }

    /// <summary>
    /// Gets or sets the old value of the item changed in the event.
    /// </summary>
    public T OldValue { get; set; }
  }

  /// <summary>
  /// Provides notifications about events that change control values
  /// and can be canceled before changing those values.
  /// </summary>
  /// <typeparam name="T">Type to use in event.</typeparam>
  public class PropertyChangingEventArgs<T> : PropertyChangedEventArgs<T>
  {
    /// <summary>
    /// Gets or sets a value that indicates whether the event should be canceled.
    /// </summary>
    public bool Cancel { get; set; }
  }
}

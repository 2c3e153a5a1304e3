using System.Windows;
using System.ComponentModel;

namespace C1.WPF
{
  /// <summary>
  /// Provides data for cancelable events.
  /// </summary>
  public class CancelSourceEventArgs : CancelEventArgs
  {
    /// <summary>
    /// The object the event concerns; set by whoever raises the event, null by default.
    /// </summary>
    private object _Source;

    /// <summary>
    /// <para>Gets or sets Source.</para>
    /// </summary>
    public object Source
    {
      get 
      {
        return this._Source;
      }
      set
      {
          this._Source = value; 
      }
    }
  }
}

using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
  /// <summary>
  /// Provides style selection capability on top of that provided by <see cref="System.Windows.Controls.StyleSelector"/>.
  /// </summary>
  public class C1StyleSelector : StyleSelector
  {
    /// <summary>
    /// <para>Gets or sets the Resources of the C1StyleSelector.</para>
    /// </summary>
    public virtual ResourceDictionary Resources
    {
      get 
      {
        return this._Resources;
      }
      set
      {
          this._Resources = value; 
      }
    }
    /// <summary>
    /// Null until assigned; derived classes may override the property and bypass this field.
    /// </summary>
    private ResourceDictionary _Resources;
  }
}

using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
  /// <summary>
  /// C1DataTemplateSelector
  /// </summary>
  public class C1DataTemplateSelector : DataTemplateSelector
  {
    /// <summary>
    /// Holds only the dictionary it is given; nothing here creates or reads it.
    /// </summary>
    private ResourceDictionary _Resources;

    /// <summary>
    /// <para>Gets or sets the Resources of the C1DataTemplateSelector.</para>
    /// </summary>
    public virtual ResourceDictionary Resources
    {
      get 
      {
        // Returns null until a dictionary is assigned.
        return this._Resources;
      }
      set
      {
          this._Resources = value; 
      }
    }
  }
}

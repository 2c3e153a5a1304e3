using System.Windows;

namespace C1.WPF
{
  /// <summary>
  /// Identifies a position and size of a child of <see cref="C1LinePanel"/> in the one dimensional grid.
  /// </summary>
  public class LineDefinition
  {
    /// <summary>
    /// Gets or sets the <see cref="GridLength"/> setting position and dimension of a child element.
    /// </summary>
    /// <remarks>
    /// <para>Use the <see cref="GridLength.Value"/> property to get or set the dimension of a child element in pixels.</para>
    /// <para>Use the <see cref="GridLength.Auto"/> property to allow a child element calculate its own dimension based on its desired size.</para>
    /// <para>Use a star <see cref="GridLength"/> to allocate the amount of size relative to other <see cref="LineDefinition"/> with star <see cref="GridLength"/> within the <see cref="C1LinePanel"/>.</para>
    /// </remarks>
    public GridLength Length
    {
      // Defaults to a zero pixel length (default struct), which the panel treats as non-star and
      // so sizes at the child's desired size.
      get { return _length; }
      set { _length = value; }
    }
    private GridLength _length;
  }
}

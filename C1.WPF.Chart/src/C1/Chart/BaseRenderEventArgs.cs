using System.ComponentModel;

namespace C1.Chart
{
  /// <summary>
  /// Contains information about Render event.
  /// </summary>
  public class BaseRenderEventArgs : CancelEventArgs
  {
    /// <summary>
    /// The engine is fixed when the event is raised; handlers read it through Engine and may cancel
    /// through the inherited Cancel flag.
    /// </summary>
    internal BaseRenderEventArgs(IRenderEngine engine)
    {
      _engine = engine;
    }

    private IRenderEngine _engine;
    /// <summary>
    /// Gets current render engine.
    /// </summary>
    public IRenderEngine Engine
    {
      get { return _engine; }
    }
  }
}

using System;
using System.Windows;
using System.Windows.Media;

namespace C1.Chart
{
  /// <summary>
  /// Transform event arguments for animation events
  /// </summary>
  public class AnimationTransformEventArgs : EventArgs
  {
    private AnimationState _state;
    private AxisType _axisType;

    private double _end;
    private double _position;

    private ISeries _series;
    private int _pointIndex;

    private double _start;

    private bool _cancel;

    private double _val;

    /// <summary>
    /// Start and End are in the axis's data values, and Position is the eased progress between
    /// them, from 0 to 1.
    /// </summary>
    internal AnimationTransformEventArgs(AnimationState state, AxisType type, ISeries series, int pointIndex, double start, double end, double position)
    {
      this.State = state;
      this.AxisType = type;
      this.Series = series;
      this.PointIndex = pointIndex;
      this.Start = start;
      this.End = end;
      this.Position = position;
    }
    /// <summary>
    /// The state of chart: Load or Update
    /// </summary>
    public AnimationState State
    {
      get { return _state; }
      private set { _state = value; }
    }

    /// <summary>
    /// The type of the axis being transformed
    /// </summary>
    public AxisType AxisType
    {
      get { return _axisType; }
      private set { this._axisType = value; }
    }

    /// <summary>
    /// The end range.
    /// </summary>
    public double End
    {
      get { return _end; }
      private set { _end = value; }
    }

    /// <summary>
    /// Current position
    /// </summary>
    public double Position
    {
      get { return _position; }
      private set { _position = value; }
    }

    /// <summary>
    /// Current series
    /// </summary>
    public ISeries Series
    {
      get { return _series; }
      private set { _series = value; }
    }

    /// <summary>
    /// Current point index
    /// </summary>
    public int PointIndex
    {
      get { return _pointIndex; }
      private set { _pointIndex = value; }
    }

    /// <summary>
    /// The start of the range.
    /// </summary>
    public double Start
    {
      get { return _start; }
      // A handler can change Start, and the animator uses the new value when the point is not
      // cancelled.
      set { _start = value; }
    }

    /// <summary>
    /// Cancel the animation for a given series
    /// </summary>
    public bool Cancel
    {
      get { return _cancel; }
      // When a handler sets Cancel, the animator draws Value for that point and does not
      // interpolate.
      set { _cancel = value; }
    }

    /// <summary>
    /// Set the value of a given series
    /// </summary>
    public double Value
    {
      get { return _val; }
      set { _val = value; }
    }
  }
}

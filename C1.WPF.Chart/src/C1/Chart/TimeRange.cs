using System;

namespace C1.Chart
{
  /// <summary>
  /// Define the range with the specified name, minimum DateTime value and maximum DateTime value.
  /// </summary>
  public class TimeRange : IRange
  {
    /// <summary>
    /// TimeRange holds its bounds as OLE Automation date doubles, so Min and Max sit on the same
    /// numeric scale as DoubleRange values.
    /// </summary>
    private string _name;
    private double _min, _max;

    /// <summary>
    /// Initializes an instance of <see cref="TimeRange"/> class.
    /// </summary>
    /// <param name="name">The string specifies the name of this range.</param>
    /// <param name="min">The minimum DateTime value of this range.</param>
    /// <param name="max">The maximum DateTime value of this range.</param>
    public TimeRange(string name, DateTime min, DateTime max)
    {
      Name = name;
      // Each DateTime bound is converted at once and kept only as a double; TimeMin and TimeMax
      // convert back on every read.
      TimeMin = min;
      TimeMax = max;
    }

    /// <summary>
    /// String specifies the name of this range.
    /// </summary>
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    /// <summary>
    /// The minimum value of this range.
    /// </summary>
    public double Min
    {
      get { return _min; }
      set { _min = value; }
    }

    /// <summary>
    /// The maximum value of this range.
    /// </summary>
    public double Max
    {
      get { return _max; }
      set { _max = value; }
    }

    /// <summary>
    /// The minimum DateTime value of this range.
    /// </summary>
    public DateTime TimeMin
    {
      // Reading TimeMin converts Min back, so a value set through Min shows up here as the
      // matching date.
      get { return DataUtils.FromOADate(Min); }
      set { Min = DataUtils.ToOADate(value); }
    }

    /// <summary>
    /// The maximum DateTime value of this range.
    /// </summary>
    public DateTime TimeMax
    {
      get { return DataUtils.FromOADate(Max); }
      set { Max = DataUtils.ToOADate(value); }
    }
  }
}

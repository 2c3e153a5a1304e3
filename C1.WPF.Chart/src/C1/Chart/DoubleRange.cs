using System;

namespace C1.Chart
{
  /// <summary>
  /// Define the range which has the specified name, minimum value and maximum value.
  /// </summary>
  public class DoubleRange : IRange
  {
    private string _name;
    private double _min;
    private double _max;

    /// <summary>
    /// Initializes an instance of <see cref="DoubleRange"/> class.
    /// </summary>
    /// <param name="name">The string specifies the name of the range.</param>
    /// <param name="min">The minimum value of range.</param>
    /// <param name="max">The maximum value of range.</param>
    public DoubleRange(string name, double min, double max)
    {
      // Name, Min and Max are stored exactly as given; nothing checks that Min is below Max or
      // that the name is non-null.
      Name = name;
      Min = min;
      Max = max;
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
      // Min and Max have no coupling, so setting one never adjusts the other.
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
  }
}

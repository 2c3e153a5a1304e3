/*
 * Cached snapshot of one series, filled by the tracker: Y values from GetValues(0), the bound data
 * items (null when the source yields none) and the visibility at capture.
 */
using C1.Chart;
using System.Collections.Generic;

internal class SeriesState
{
  private double[] _serie;
  private List<object> _datasource;
  private SeriesVisibility _visibility;

  public double[] Values
  {
    get { return _serie; }
    set { _serie = value; }
  }

  public List<object> DataItems
  {
    get { return _datasource; }
    set { _datasource = value; }
  }

  public SeriesVisibility Visibility
  {
    get { return _visibility; }
    set { _visibility = value; }
  }
}

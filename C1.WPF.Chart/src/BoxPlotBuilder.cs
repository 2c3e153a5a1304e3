/*
 * Groups the (category, value) pairs by category and builds one BoxPlotStatistics per category in
 * the constructor, using the series' quartile calculation and outlier setting. The getters only
 * read that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal class BoxPlotBuilder
{
  private IBoxPlotSeries _series;
  private List<Tuple<object, double>> _items;
  private List<BoxPlotStatistics> _ranges = new List<BoxPlotStatistics>();
  public BoxPlotBuilder(IBoxPlotSeries series, List<Tuple<object, double>> items)
  {
    _series = series;
    _items = items;
    Group();
  }

  private void Group()
  {
    foreach (var item in _items.GroupBy(it => it.Item1).Select(it => new { Category = it.Key, Values = it.Select(n => n.Item2).ToList() }))
    {
      _ranges.Add(new BoxPlotStatistics(item.Category, item.Values, _series.QuartileCalculation, _series.ShowOutliers));
    }
  }

  public List<BoxPlotStatistics> GetBoxes()
  {
    return _ranges;
  }

  public List<object> Distinct(List<object> items)
  {
    if (items != null && items.Count > 0)
      return items.GroupBy(e => e).Select(g => g.Key).ToList();
    return items;
  }

  public int GetBoxCount()
  {
    return _ranges.Count;
  }

  public object GetBoxAt(int index)
  {
    // Nine consecutive indices map to one box. Indices 0 to 8 return box 0 and 9 to 17 return box
    // 1, while a quotient outside the list gives null.
    var levelIndex = index / 9;
    if (levelIndex >= 0 && levelIndex < _ranges.Count)
      return _ranges[levelIndex];
    return null;
  }

  public double[] GetAllValues()
  {
    return _ranges.SelectMany(g => g.SummaryArray).ToArray();
  }
}

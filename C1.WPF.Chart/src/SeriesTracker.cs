using C1.Chart;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Caches per-series values, data items and visibility, so an update can animate from the earlier
/// state to the new one.
/// </summary>
internal class SeriesTracker
{
  /// <summary>
  /// Series states cache. Not empty after the new data came.
  /// </summary>
  private Dictionary<ISeries, SeriesState> _sb = new Dictionary<ISeries, SeriesState>();
  /// <summary>
  /// Chart type used for cache. Change of the type will cause cache reset
  /// </summary>
  private ChartType _chartType;
  /// <summary>
  /// Stacking type used for cache. Change of the stack will cause cache reset
  /// </summary>
  private Stacking _stacking;
  /// <summary>
  /// Indicates whether any of the chart's series is already tracked
  /// </summary>
  private bool _isChanged = false;
  /// <summary>
  /// Prepares the cache for the chart, clearing it when the chart type or stacking has changed
  /// </summary>
  public void Prepare(IChart chart)
  {
    // The cache is only cleared when the chart type or stacking changes; states from another
    // layout would animate from the wrong positions.
    if (_sb.Count > 0)
    {
      if (_chartType != chart.ChartType || _stacking != chart.Stacking)
      {
        _sb.Clear();
      }
    }
    _chartType = chart.ChartType;
    _stacking = chart.Stacking;

    // Marks update mode when at least one current series already has a cached state; otherwise the
    // chart counts as loading.
    this._isChanged = false;
    for (int i = 0; i < chart.Series.Count; i++)
    {
      if (IsTracked(chart.Series[i]))
      {
        this._isChanged = true;
        break;
      }
    }
  }
  public void Capture(ISeries series)
  {
    _sb[series] = new SeriesState()
    {
      Values = series.GetValues(0),
      DataItems = GetItems(series),
      Visibility = series.Visibility,
    };
  }

  private List<object> GetItems(ISeries series)
  {
    // A series without its own data source uses the chart's data source.
    object source = series.DataSource != null ? series.DataSource : ((IExtendedChart)series.Chart).DataSource;
    var result = new List<object>();
    var ie = source as System.Collections.IEnumerable;
    if (ie != null)
    {
      foreach (var item in ie)
      {
        result.Add(item);
      }
    }
    // Returns null instead of an empty list, so an empty or non-enumerable source counts as "no
    // items".
    return result.Count > 0 ? result : null;
  }

  /// <summary>
  /// Resets the cache and stores the state of every series of the chart
  /// </summary>
  /// <param name="chart">The chart whose series are stored</param>
  public void CaptureAll(IChart chart)
  {
    _sb.Clear();
    foreach (var series in chart.Series)
    {
      Capture(series);
    }
  }

  /// <summary>
  /// Returns true if given series contains cached state
  /// </summary>
  /// <param name="key">An instance of series</param>
  /// <returns></returns>
  public bool IsTracked(ISeries key)
  {
    return _sb.ContainsKey(key);
  }

  public SeriesState GetState(ISeries key)
  {
    _sb.TryGetValue(key, out SeriesState result);
    return result;
  }

  public ISeries[] GetTrackedSeries()
  {
    return _sb.Keys.ToArray();
  }

  public int TrackedCount
  {
    get
    {
      return _sb.Count;
    }
  }

  public bool HasTrackedSeries
  {
    get
    {
      return _isChanged;
    }
  }

  /// <summary>
  /// Finds where one item was inserted: the first mismatch is taken as the insertion point and
  /// every later saved item must match the current item one place further on.
  /// </summary>
  public int FindInsertionIndex(ISeries series)
  {
    int result = -1;
    SeriesState sb = this.GetState(series);
    if (sb != null)
    {
      var itemsSaved = sb.DataItems;
      var itemsCurrent = GetItems(series);
      if (itemsSaved != null && itemsCurrent != null)
      {
        bool isStopped = false;
        int i = 0;
        for (; i < itemsSaved.Count; i++)
        {
          if (result != -1)
          {
            // After the insertion point the current list is compared one position ahead; any
            // mismatch means this is not a single insertion and the result is -1.
            if (!IsEquals(itemsSaved[i], itemsCurrent[i + 1]))
            {
              result = -1;
              isStopped = true;
              break;
            }
          }
          else
          {
            if (i >= itemsCurrent.Count || IsEquals(itemsSaved[i], itemsCurrent[i]) == false)
            {
              // A mismatch only counts as an insertion when exactly one item was added.
              if (itemsCurrent.Count != itemsSaved.Count + 1)
              {
                isStopped = true;
                break;
              }
              result = i;
            }
          }
        }
        // With no mismatch at all, the new item is taken to be appended, e.g. 3 saved items give
        // index 3.
        if (result == -1 && !isStopped)
        {
          result = i;
        }
      }
    }

    return result;
  }

  bool IsEquals(object a, object b)
  {
    // Uses the item's own Equals, so reference types without an override compare by identity; a
    // null saved item throws.
    return a.Equals(b);
  }
}

/*
 * Animates the value arrays of chart series during the first load and during later data updates.
 * Reset readies the tracker and zeroes both progress values. Each frame, Advance moves them toward
 * 1, and Animate is called per series and axis. Animate takes the update path for series already
 * tracked with compatible visibility, and the load path otherwise. Both paths raise Transforming
 * per point, so a handler can move the start value or cancel and supply its own value.
 * RefreshSeries stores the current series as the baseline the next update compares against.
 */
using C1.Chart;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Load uses its own LoadOptions, while updates use the inherited UpdateOptions; both are gated by
/// the inherited Settings flags.
/// </summary>
internal class ChartAnimator : ChartAnimationBase
{
  /// <summary>
  /// Link to animatable chart instance
  /// </summary>
  private IChart _chart;
  /// <summary>
  /// Transform Event
  /// </summary>
  private EventHandler<AnimationTransformEventArgs> _transform;
  /// <summary>
  /// Load progress
  /// </summary>
  private double _progress = 1;
  /// <summary>
  /// Update progress
  /// </summary>
  private double _updateProgress = 1;
  /// <summary>
  /// Animation Options for initial values
  /// </summary>
  private AnimationLoadOptions _loadOptions = new AnimationLoadOptions();
  /// <summary>
  /// Series states cache. Not empty after the new data came.
  /// </summary>
  private SeriesTracker _cache = new SeriesTracker();

  public ChartAnimator(IChart chart)
  {
    this._chart = chart;
  }

  /// <summary>
  /// Gets the load time progress
  /// </summary>
  public double LoadProgress
  {
    get { return _progress; }
    set { this._progress = value; }
  }

  /// <summary>
  /// Gets the update time progress
  /// </summary>
  public double UpdateProgress
  {
    get { return _updateProgress; }
    set { this._updateProgress = value; }
  }

  /// <summary>
  /// Returns minimum time progress
  /// </summary>
  public double MinProgress
  {
    // Advance clamps both progresses to at most 1, so this stays below 1 while either the load or
    // the update phase is unfinished.
    get { return Math.Min(LoadProgress, UpdateProgress); }
  }

  public AnimationLoadOptions LoadOptions
  {
    get
    {
      return this._loadOptions;
    }
    set
    {
      this._loadOptions = value;
    }
  }

  /// <summary>
  /// Indicates the availability of migration of axes
  /// </summary>
  public bool AnimatesAxes
  {
    get
    {
      // HasTrackedSeries reflects the last Reset: if none of the chart's series had a cached state
      // then, this is a first load and AxesLoad decides; otherwise AxesUpdate does.
      if (!_cache.HasTrackedSeries)
        return (this.Settings & AnimationSettings.AxesLoad) != 0;
      return (this.Settings & AnimationSettings.AxesUpdate) != 0;
    }
  }

  public event EventHandler<AnimationTransformEventArgs> Transforming
  {
    add
    {
      // Lock-free subscribe: combine onto the delegate last read, and CompareExchange stores the
      // result only if the field still holds that delegate; if another thread swapped it in
      // between, the returned value differs and the loop retries, so no concurrent subscription is
      // lost.
      var oldHandler = _transform;
      EventHandler<AnimationTransformEventArgs> newHandler;
      do
      {
        newHandler = oldHandler;
        var comb = Delegate.Combine(newHandler, value);
        oldHandler = System.Threading.Interlocked.CompareExchange(
                        ref this._transform, (EventHandler<AnimationTransformEventArgs>)comb, newHandler);
      }
      while (oldHandler != newHandler);
    }

    remove
    {
      // Same compare-and-swap retry as add, using Delegate.Remove, so a concurrent subscribe or
      // unsubscribe is not overwritten.
      var oldHandler = _transform;
      EventHandler<AnimationTransformEventArgs> newHandler;
      do
      {
        newHandler = oldHandler;
        var removed = Delegate.Remove(newHandler, value);
        oldHandler = System.Threading.Interlocked.CompareExchange(
                        ref this._transform, (EventHandler<AnimationTransformEventArgs>)removed, newHandler);
      }
      while (oldHandler != newHandler);
    }
  }

  private void OnTransforming(object sender, AnimationTransformEventArgs e)
  {
    // Handlers may change Start, Cancel and Value on the shared args object; callers read those
    // back after this returns.
    if (_transform != null)
      _transform(sender, e);
  }

  /// <summary>
  /// Sets the first launch states.
  /// </summary>
  public void Reset()
  {
    // Prepare clears the cache if chart type or stacking differ from the last call, and records
    // whether any current series is already tracked; zeroing progress makes the next Animate calls
    // start both phases from the beginning.
    _cache.Prepare(_chart);
    LoadProgress = 0;
    UpdateProgress = 0;
  }
  /// <summary>
  /// Plot Time Progression. Returns true while animation is executing
  /// </summary>
  public bool Advance()
  {
    // Each frame adds FrameRatio, so 0.25 reaches 1 after four calls; clamping to exactly 1
    // matters because both transform paths pass values through untouched only when progress == 1.
    LoadProgress += LoadOptions.FrameRatio;
    if (LoadProgress > 1)
    {
      LoadProgress = 1;
    }

    UpdateProgress += UpdateOptions.FrameRatio;
    if (UpdateProgress > 1)
    {
      UpdateProgress = 1;
    }

    var d = LoadProgress < 1 || UpdateProgress < 1;
    return d;
  }

  public double[] Animate(double[] val, AxisType type, ISeries series)
  {
    // The update path applies when the series has a cached state and its visibility is unchanged,
    // or it went from Visible to Legend; an untracked series, or one with another visibility
    // change, takes the load path.
    var check = this._cache.IsTracked(series)
      && (_cache.GetState(series).Visibility == series.Visibility ||
        (series.Visibility == SeriesVisibility.Legend &&
        _cache.GetState(series).Visibility == SeriesVisibility.Visible));
    // The chosen path also needs its own flag (Update or Load) in Settings; without it the values
    // are returned as given.
    if (!(check ? (Settings & AnimationSettings.Update) != 0 : (Settings & AnimationSettings.Load) != 0))
    {
      return val;
    }
    if(check)
      return AnimateUpdate(val, type, series);
    return TransformFirstlyItems(val, type, series);
  }

  private double[] TransformFirstlyItems(double[] val, AxisType type, ISeries series)
  {
    if (LoadProgress == 1)
    {
      return val;
    }
    // May replace a missing X array with indices 0..n-1; if the array is still empty there is
    // nothing to animate.
    val = GetItems(val, type, series);
    if (val == null || val.Length == 0)
      return val;

    var count = val.Length;
    var result = new double[count];

    // Load start points are the minimum of the series' own axis, falling back to the chart axis,
    // so values grow out from the axis minimum.
    var principalMinRange = series.AxisX != null ? series.AxisX.GetMin() : _chart.AxisX.GetMin();
    var orthogonalMinRange = series.AxisY != null ? series.AxisY.GetMin() : _chart.AxisY.GetMin();
    var om = LoadOptions;
    var prog = GetSeriesProgress(LoadProgress, series, om);

    // Reveals a line point by point: point i moves from the previous point's value toward its own,
    // with slots taken over the count-1 segments. Example: with 5 points and series progress 0.5,
    // point 2 gets p=(0.5-0.25)*4=1 and sits in place, while point 3 gets p=0 and is hidden as
    // NaN.
    if (om.Type == AnimationType.Points && om.Direction == AnimationDirection.X)
    {
      for (int i = 0; i < count; i++)
      {
        // The first point has no predecessor to grow from, so it is shown as is; NaN gaps stay
        // gaps.
        if (i == 0 || double.IsNaN(val[i]))
        {
          result[i] = val[i];
          continue;
        }
        var p = GetPointProgress(prog, i - 1, count - 1, om);
        var args = new AnimationTransformEventArgs(AnimationState.Load, type, series, i, type == AxisType.X ? principalMinRange : orthogonalMinRange, val[i], p);
        OnTransforming(_chart, args);

        if (!args.Cancel)
        {
          // This branch interpolates from val[i-1], not from args.Start.
          result[i] = GetLinePosition(val[i - 1], val[i], type, args.Position);
        }
        else
        {
          // A cancelling handler supplies the final value through Value, which is 0 unless the
          // handler sets it.
          result[i] = args.Value;
        }
      }
    }
    else
    {
      for (int i = 0; i < count; i++)
      {
        if (double.IsNaN(val[i]))
        {
          result[i] = double.NaN;
          continue;
        }
        // With the Points type each point gets its own slot of the series progress; otherwise
        // every point shares it. ApplySequences then eases from args.Start, which a handler may
        // have moved.
        var p = GetPointProgress(prog, i, count, om);
        var args = new AnimationTransformEventArgs(AnimationState.Load, type, series, i, type == AxisType.X ? principalMinRange : orthogonalMinRange, val[i], p);
        OnTransforming(_chart, args);

        if (!args.Cancel)
        {
          result[i] = ApplySequences(val[i], type, args.Start, args.Position, om, om.Direction);
        }
        else
        {
          result[i] = args.Value;
        }
      }
    }
    return result;
  }

  private double[] GetItems(double[] val, AxisType type, ISeries series)
  {
    // A series with no X values gets X positions 0..n-1, with n taken from its Y values, so X can
    // still animate; a Y array is never replaced.
    if ((val == null || val.Length == 0) && type == AxisType.X)
    {
      var values = series.GetValues(0);
      if (values != null && values.Length != 0)
      {
        var length = values.Length;
        val = new double[length];
        for (int i = 0; i < length; i++)
        {
          val[i] = i;
        }
      }
    }

    return val;
  }
  /// <summary>
  /// Returns true, if series does not belong to the chart or has been hidden from the plot
  /// </summary>
  /// <param name="series">instance of series</param>
  /// <returns></returns>
  private bool IsActive(ISeries series)
  {
    // Hidden here means exactly Visible at capture and Legend now. Because && binds tighter than
    // ||, leaving the chart is enough on its own. GetState is dereferenced for a series still in
    // the chart, so such a series must be tracked.
    return !_chart.Series.Contains(series) || series.Visibility == SeriesVisibility.Legend
      && this._cache.GetState(series).Visibility == SeriesVisibility.Visible;
  }

  /// <summary>
  /// Check whether the series is compatible with Normal flow
  /// </summary>
  /// <param name="s"></param>
  /// <returns></returns>
  public bool IsVisible(ISeries s)
  {
    // A Legend-only series still counts if its cached state was Visible, so a series that was just
    // hidden keeps being processed; an untracked one gets a null state and counts as not visible.
    var result = s.Visibility == SeriesVisibility.Visible || s.Visibility == SeriesVisibility.Plot;
    if (!result)
    {
      var sb = _cache.GetState(s);
      result = sb != null && sb.Visibility == SeriesVisibility.Visible;
    }
    return result;
  }
  /// <summary>
  /// Return collection of processed items
  /// </summary>
  /// <param name="val">Values to transform</param>
  /// <param name="type">Axis type of the values</param>
  /// <param name="series">Series the values belong to</param>
  public double[] AnimateUpdate(double[] val, AxisType type, ISeries series)
  {
    if (UpdateProgress == 1)
    {
      return val;
    }
    val = GetItems(val, type, series);
    if (val == null || val.Length == 0)
      return val;

    var count = val.Length;
    var result = new double[count];

    var principalMinRange = series.AxisX != null ? series.AxisX.GetMin() : _chart.AxisX.GetMin();
    var orthogonalMinRange = series.AxisY != null ? series.AxisY.GetMin() : _chart.AxisY.GetMin();
    var ao = UpdateOptions;
    var prog = GetSeriesProgress(UpdateProgress, series, ao);
    // Removed or just-hidden series: Y values fall toward the chart's Y minimum by the factor 1
    // minus eased progress. Example: minimum 0, value 10 and eased progress 0.25 give 7.5. X
    // values of such series go through the cache comparison below instead.
    if (IsActive(series) && type == AxisType.Y)
    {
      for (int i = 0; i < count; i++)
      {
        if (double.IsNaN(val[i]))
        {
          result[i] = double.NaN;
          continue;
        }
        var p = GetPointProgress(prog, i, count, ao);
        var vv = val[i];
        orthogonalMinRange = _chart.AxisY.GetMin();
        result[i] = orthogonalMinRange + (vv - orthogonalMinRange) * (1 - EaseInterpolation(p, ao.Easing));
      }
    } else
    {
      // A tracked series that had no values at capture grows every point from the chart's Y
      // minimum, for X and Y arrays alike.
      var si = _cache.GetState(series).Values;
      if (si == null)
      {
        for (int i = 0; i < count; i++)
        {
          if (double.IsNaN(val[i]))
          {
            result[i] = double.NaN;
            continue;
          }
          var p = GetPointProgress(prog, i, count, ao);
          var vv = val[i];
          orthogonalMinRange = _chart.AxisY.GetMin();
          result[i] = orthogonalMinRange + (vv - orthogonalMinRange) * EaseInterpolation(p, ao.Easing);
        }
        return result;
      }

      // When there is exactly one more current Y value than cached, this tries the insertion
      // animation, locating the new data item by comparing captured and current data items.
      var cv = series.GetValues(0);
      if (cv.Length - si.Length == 1)
      {
        int index = _cache.FindInsertionIndex(series);

        // An item appended after all cached values falls through to the general comparison below.
        if (index < si.Length)
        {
          if (type == AxisType.X)
          {
            // Neighbours start pushed toward the new point and relax to their real X as prog
            // reaches 1; since prog-1 is at most 0, earlier points shift right and later points
            // shift left. Example: count 5, index 2 and prog 0 give point 1 +0.25 and point 3
            // -0.333; at prog 1 both offsets are 0.
            for (int i = 0; i < count; i++)
            {
              if (i < index)
              {
                result[i] = val[i] - (0.5d * (prog - 1) * i / index);
              }
              else if (i > index)
              {
                result[i] = val[i] + (0.5d * (prog - 1) * (count - i) / (count - index));
              }
              else result[i] = val[i];
            }
          }
          else
          {
            for (int i = 0; i < count; i++)
            {
              if(i == index)
              {
                // The inserted Y value grows linearly with series progress from 0, without easing;
                // other points keep their values.
                result[i] = val[i] * prog;
              } else result[i] = val[i];
            }
          }
          return result;
        }
      }

      // General case: positions whose current Y value differs from the cached one, or that lie
      // past the cached length, are animated and the rest keep their values. The comparison uses Y
      // values even when the array being animated holds X values.
      List<int> indexes = new List<int>();
      for (int i = 0; i < count; i++)
      {
        if (i < si.Length && cv[i] != si[i] || i >= si.Length)
          indexes.Add(i);
        else result[i] = val[i];
      }

      for (int i = 0; i < indexes.Count; i++)
      {
        int ind = indexes[i];
        if (double.IsNaN(val[ind]))
        {
          result[ind] = double.NaN;
          continue;
        }
        // Progress is sliced over the changed points only, so with the Points type the stagger
        // spans just those. Y starts from the cached value, or from the axis minimum for new
        // points; X starts from the X axis minimum. Direction Y is forced, so ApplySequences eases
        // Y values and returns X values unchanged.
        var p = GetPointProgress(prog, i, indexes.Count, ao);
        var args = new AnimationTransformEventArgs(AnimationState.Update, type, series, ind, type == AxisType.Y ? ind < si.Length ? si[ind] : orthogonalMinRange : principalMinRange, val[ind], p);
        OnTransforming(_chart, args);

        if (!args.Cancel)
        {
          result[ind] = ApplySequences(val[ind], type, args.Start, args.Position, ao, AnimationDirection.Y);
        }
        else
        {
          result[ind] = args.Value;
        }
      }
    }
    return result;
  }

  /// <summary>
  /// Points type with X direction: X values pass through, and Y values stay NaN until their
  /// progress is exactly 1. Otherwise X is eased only when direction isn't Y and Y only when it
  /// isn't X, so any other direction eases both. Example: start 0, value 10 and eased progress 0.4
  /// give 4.
  /// </summary>
  private double ApplySequences(double val, AxisType type, double start, double progress, AnimationOptions om, AnimationDirection direction = AnimationDirection.Y)
  {
    if (direction == AnimationDirection.X && om.Type == AnimationType.Points)
    {
      val = type == AxisType.X ? val : progress == 1 ? val : double.NaN;
    }
    else if (type == AxisType.X && direction != AnimationDirection.Y)
    {
      val = start + (val - start) * EaseInterpolation(progress, om.Easing);
    }
    else if (type == AxisType.Y && direction != AnimationDirection.X)
    {
      val = start + (val - start) * EaseInterpolation(progress, om.Easing);
    }
    return val;
  }

  private double GetLinePosition(double start, double end, AxisType type, double lineProgress)
  {
    // Zero progress yields NaN, so a point not yet reached is not drawn.
    return lineProgress != 0 ? start + lineProgress * (end - start) : double.NaN;
  }

  #region Progress Getters

  /// <summary>
  /// The Series type staggers series: series k of n animates while overall progress runs from k/n
  /// to (k+1)/n. Example: with n=4 and k=1, overall 0.3 gives (0.3-0.25)*4=0.2, and 0.5 or more
  /// gives 1. A series not in the chart has index -1, which clamps its progress to 1 from the
  /// start.
  /// </summary>
  private double GetSeriesProgress(double prog, ISeries series, AnimationOptions om)
  {
    if (om.Type == AnimationType.Series)
    {
      int seriesIndex = _chart.Series.IndexOf(series);
      int count = _chart.Series.Count;
      prog = prog - (double)seriesIndex / count;
      prog *= count;

      if (prog > 1)
        prog = 1;
      else if (prog < 0)
        prog = 0;
    }
    return prog;
  }

  /// <summary>
  /// Returns animation progress
  /// </summary>
  private double GetPointProgress(double prog, int index, int count, AnimationOptions om)
  {
    // Same slotting per point: with count n, point i moves while progress goes from i/n to
    // (i+1)/n; other types give every point the full progress.
    if (om.Type == AnimationType.Points)
    {
      prog = prog - (double)index / count;
      prog = prog * count;

      if (prog > 1)
        prog = 1;
      else if (prog < 0)
        prog = 0;
    }
    return prog;
  }
  #endregion

  public void Flush()
  {
  }

  private double EaseInterpolation(double val, Easing easing)
  {
    val = EasingFunctions.Ease(val, easing);

    return val;
  }

  internal void RefreshSeries()
  {
    // Replaces the whole cache with the current values, data items and visibility of every series;
    // these become the baseline for the next update comparison.
    _cache.CaptureAll(_chart);
  }

  public ISeries[] GetSeries()
  {
    // When animation is on and the chart now has fewer series than the snapshot, the tracked
    // series are returned so removed ones can still be processed; otherwise the chart's current
    // series are returned.
    if (HasAnimation && _cache.TrackedCount > 0 && _chart.Series.Count < _cache.TrackedCount)
      return _cache.GetTrackedSeries();
    return _chart.Series.ToArray();
  }
}

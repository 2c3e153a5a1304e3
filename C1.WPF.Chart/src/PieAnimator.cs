/*
 * Animates a pie chart with two progress values from 0 to 1: load progress in ProgressX and update
 * progress in ProgressY. Reset zeroes both, and Advance steps them frame by frame.
 * ApplyLoadAnimation scales slices only while no values are cached, and InterpolateValues blends
 * values only after LoadValues has cached them, so any given state uses one of the two. Settings
 * must also enable each effect.
 */
using System;
using System.Linq;
using C1.Chart;

/// <summary>
/// Animation for pie chart.
/// </summary>
internal class PieAnimator : ChartAnimationBase
{
    private IPieChartExtended _series;
    // cached original values
    private double[] _totalValues;
    // to track the update of data source
    private object _dataSource;

    public PieAnimator(IPieChartExtended series)
    {
        _series = series;
    }

    /// <summary>
    /// Attribute animation timing value. range from 0 to 1.
    /// </summary>
    private double _attributeTiming = 1;
    public double ProgressX
    {
        get
        {
            return _attributeTiming;
        }
        set
        {
            _attributeTiming = value;
        }
    }

    /// <summary>
    /// Update animation timing value. range from 0 to 1.
    /// </summary>
    private double _updateTiming = 1;
    public double ProgressY
    {
        get
        {
            return _updateTiming;
        }
        set
        {
            _updateTiming = value;
        }
    }

    public double OverallProgress
    {
        get
        {
            return Math.Min(ProgressX, ProgressY);
        }
    }

    private PieAnimationOptions _pieOptions = new PieAnimationOptions();
    public PieAnimationOptions Options
    {
        get
        {
            return _pieOptions;
        }
        set
        {
            _pieOptions = value;
        }
    }

    public event EventHandler<AnimationTransformEventArgs> Transformed;

    private void OnTransform(object sender, AnimationTransformEventArgs e)
    {
        if (Transformed != null)
        {
            Transformed(sender, e);
        }
    }

    public void Reset()
    {
        ProgressX = 0;
        ProgressY = 0;
        // A different DataSource object drops the cached values, which turns load animation back
        // on; the same object keeps them, so the next update blends from them.
        if (_series.DataSource != _dataSource)
        {
            _totalValues = null;
            _dataSource = _series.DataSource;
        }
    }

    /// <summary>
    /// Each call adds FrameRatio, capped at 1. With FPS 60 and Duration 400 the step is (1000 / 60
    /// = 16) / 400 = 0.04, so 25 calls finish. A true result means another frame is needed.
    /// </summary>
    public bool Advance()
    {
        // load animation
        ProgressX += Options.FrameRatio;
        if (ProgressX > 1)
        {
            ProgressX = 1;
        }

        // update animation
        ProgressY += UpdateOptions.FrameRatio;
        if (ProgressY > 1)
        {
            ProgressY = 1;
        }

        return ProgressX < 1 || ProgressY < 1;
    }

    /// <summary>
    /// For the Points type, slice i runs during [i / vcnt, (i + 1) / vcnt] and is clamped to 0 or 1
    /// outside that range. For example, with vcnt 4 and t 0.5, slices 0 and 1 get 1 and slices 2
    /// and 3 get 0. Other types use t for every slice.
    /// </summary>
    private double GetAnimationTiming(double t, int index, int vcnt, AnimationOptions opts)
    {
        if (opts.Type == AnimationType.Points)
        {
            t -= (double)index / vcnt;
            t *= vcnt;
            if (t > 1)
            {
                t = 1;
            }
            else if (t < 0)
            {
                t = 0;
            }
        }
        return t;
    }

    private double GetAnimationValue(double t, Easing easing)
    {
        t = EasingFunctions.Ease(t, easing);
        return t;
    }

    internal void LoadValues()
    {
        _totalValues = _series.GetValues();
    }

    internal void ApplyLoadAnimation(RenderContext slice)
    {
        if (_totalValues == null && (Settings & AnimationSettings.Load) != 0 
            && _series.GetValues() != null)
        {
            var timing = GetAnimationTiming(ProgressX,
                slice.DisplayIndex, _series.GetValues().Length, Options);
            timing = GetAnimationValue(timing, Options.Easing);

            // Easings such as Back or Elastic return values below 0 or above 1, so slice sizes can
            // briefly overshoot.
            if ((Options.Attributes & SliceAttribute.Radius) > 0)
            {
                slice.Radius *= timing;
                slice.LocalRadius *= timing;
            }
            if ((Options.Attributes & SliceAttribute.Thickness) > 0)
            { 
                slice.Thickness *= timing;
            }
            if ((Options.Attributes & SliceAttribute.Offset) > 0)
            {
                slice.Offset *= timing;
            }
        }
    }

    /// <summary>
    /// Both sets become fractions of their own sum, padded with 0 to the longer length; t = 0 gives
    /// the old fraction and t = 1 the new one. Example with linear easing and a non-Points type:
    /// old [1, 3] and new [2, 2, 4] at t = 0.5 give [0.25, 0.5, 0.25]. A zero sum makes that set's
    /// fractions 0.
    /// </summary>
    internal double[] InterpolateValues(double[] values)
    {
        if (values != null && values.Length > 0
            && _totalValues != null && (Settings & AnimationSettings.Update) != 0)
        {
            var cnt = Math.Max(values.Length, _totalValues.Length);
            double[] vals = new double[cnt];

            var totalVal = values.Sum();
            var totalOld = _totalValues.Sum();

            for (var i = 0; i < cnt; i++)
            {
                var t = GetAnimationTiming(ProgressY, i, cnt, UpdateOptions);
                t = GetAnimationValue(t, UpdateOptions.Easing);
                var vOld = totalOld != 0 ? (i < _totalValues.Length ? _totalValues[i] : 0) / totalOld : 0;
                var v = totalVal != 0 ? (i < values.Length ? values[i] : 0) / totalVal : 0;
                // get the transition value
                vals[i] = v + (1 - t) * (vOld - v);
            }

            return vals;
        }
        // Without cached values or the Update setting, the values pass through unchanged.
        return values;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace C1.Chart
{
  /// <summary>
  /// Provide sub axis group ranges for specified axis range.
  /// </summary>
  public class DateTimeGroupProvider : IAxisGroupProvider
  {
    private IAxis _axis;
    private ObservableCollection<TimeUnits> _groupTypes = new ObservableCollection<TimeUnits>();
    private Dictionary<TimeUnits, string> _groupFormats = new Dictionary<TimeUnits, string>();
    /// <summary>
    /// Initializes an instance of  <see cref="DateTimeGroupProvider"/> class.
    /// </summary>
    public DateTimeGroupProvider()
    {
      
    }

    /// <summary>
    /// Initializes an instance of  <see cref="DateTimeGroupProvider"/> class.
    /// </summary>
    /// <param name="axis">specified the IAxis object for additional creation</param>
    public DateTimeGroupProvider(IAxis axis)
    {
      _axis = axis;
    }
    
    /// <summary>
    /// Gets the number of group levels for specified IRange object and MajorUnit  of IAxis object.
    /// </summary>
    /// <param name="range">specified the range of value</param>
    /// <returns>the number of group level</returns>
    public int GetLevels(IRange range)
    {
      // Levels are computed once; later calls return the cached count even when the range changes.
      if (_groupTypes.Count == 0)
      {
        // With no axis major unit the span is split into twelve steps, in days on the OA scale.
        double major = (range.Max - range.Min) / 12;
        if (_axis != null && !double.IsNaN(_axis.MajorUnit))
        {
          // Day lengths index by TimeUnit: for example Quarter with MajorUnit 2 gives 90 * 2 = 180
          // days.
          major = new double[] { 1, 7, 30, 90, 365 }[(int)_axis.TimeUnit] * _axis.MajorUnit;
        }
        List<DateTime> values = new List<DateTime>();
        List<string> texts = new List<string>();
        var dtRange = range as TimeRange;
        if (dtRange == null)
          return 0;
        DateTime min = dtRange.TimeMin, max = dtRange.TimeMax;
        var units = new    [] { TimeUnits.Month, TimeUnits.Quarter, TimeUnits.Year };
        var days = new double[] { 30, 90, 365 };
        for (int i = 0; i < units.Length; i++)
        {
          // A band level is offered only when it is coarser than the major step, and only when it
          // yields between 2 and 14 boundaries.
          if (major < days[i])
          {
            GetValues(units[i], min, max, 1, values, texts);
            if (values.Count > 1 && values.Count < 15) // safe
              _groupTypes.Add(units[i]);
            values.Clear();
            texts.Clear();
          }
        }
      }
      return _groupTypes.Count;
    }


    /// <summary>
    /// Gets observable collection contains all group type.
    /// </summary>
    public ObservableCollection<TimeUnits> GroupTypes 
    { 
      get { return _groupTypes; } 
    }

    /// <summary>
    /// Gets a dictionary which contains group type and its corresponding group format.
    /// </summary>
    public Dictionary<TimeUnits, string> GroupFormats 
    {
      get { return _groupFormats; }
    }

    /// <summary>
    /// Gets the TimeRange object that calculate the range value by numeric level and specified IRange object.
    /// </summary>
    /// <param name="range">specified IRange object</param>
    /// <param name="level">specified numeric level</param>
    /// <returns>IList contains all TimeRange objects</returns>
    public IList<IRange> GetRanges(IRange range, int level)
    {
      // Levels are 1-based: level 1 maps to the first entry of GroupTypes.
      if (level - 1 < 0 || level - 1 >= _groupTypes.Count)
        return null;
      var dtRange = range as TimeRange;
      if (dtRange == null)
        return null;
      DateTime min = dtRange.TimeMin, max = dtRange.TimeMax;
      var minMaxDiff = max - min;
      if (minMaxDiff.TotalDays < 1)
        return null;
      List<DateTime> values = new List<DateTime>();
      List<string> texts = new List<string>();
      TimeUnits unit = _groupTypes[level - 1];
      GetValues(unit, min, max, 1, values, texts);
      List<IRange> result = new List<IRange>();
      // N boundaries give N-1 ranges, each labelled with the text of its start boundary.
      for (int i = 1; i < values.Count; i++)
      {
        var n = new TimeRange(texts[i - 1], values[i - 1], values[i]);
        result.Add(n);
      }
      return result;
    }


    private void GetValues(TimeUnits unit, DateTime min, DateTime max, int step, List<DateTime> values, List<string> texts)
    {
      // Widening to whole days lets the last band reach the end of max's day.
      min = new DateTime(min.Year, min.Month, min.Day);
      max = new DateTime(max.Year, max.Month, max.Day, 23, 59, 59);
      string fmt = _groupFormats.ContainsKey(unit) ? _groupFormats[unit] : null;
      string text = null;
      var result = GetValue(unit, min, 0, fmt, out text);
      while (result <= max)
      {
        values.Add(result);
        texts.Add(text);
        result = GetValue(unit, result, step, fmt, out text);
      }
      // The end boundary is clamped to max, so the last band may be partial; it takes the label of
      // the next, unreached period.
      if (result > max)
      {
        values.Add(max);
        texts.Add(text);
      }
    }
    private DateTime GetValue(TimeUnits unit, DateTime d, int idx, string fmt, out string text)
    {
      var result = new DateTime(d.Year, d.Month, d.Day);
      text = null;
      int num = 0;
      switch (unit)
        {
          case TimeUnits.Day:
            result = result.AddDays(idx);
            text = fmt == null ? d.Day.ToString() : string.Format(fmt, result.Day, result.Year);
            break;
          case TimeUnits.Month:
            // Snaps to the first of the month, then steps by idx months.
            result = result.AddDays(1 - result.Day).AddMonths(idx);
            if (fmt == null)
              text = result.ToString("MMM");
            else if (string.IsNullOrEmpty(fmt.Replace("M", "")))
              text = result.ToString(fmt);
            else
              text = string.Format(fmt, result.Month, result.Year);
            break;
          case TimeUnits.Quarter:
            // Quarter number from the month: month 5 gives (5+2)/3 = 2, so the quarter starts at
            // month (2-1)*3+1 = 4.
            num = (result.Month + 2) / 3;
            result = result.AddDays(1 - result.DayOfYear).AddMonths((num - 1 + idx) * 3);
            num = (result.Month + 2) / 3;
            text = fmt == null ? "Q" + num.ToString() : string.Format(fmt, num, result.Year);
            break;
          case TimeUnits.Week:
            num = (result.DayOfYear + 6) / 7;
            result = result.AddDays(1 - result.DayOfYear).AddDays((num - 1 + idx) * 7);
            num = (result.DayOfYear + 6) / 7;
            text = fmt == null ? "Week" + num.ToString() : string.Format(fmt, num, result.Year);
            break;
          case TimeUnits.Year:
            result = result.AddDays(1 - result.DayOfYear).AddYears(idx);
            text = fmt == null ? result.Year.ToString() : string.Format(fmt, result.Year);
            break;
        }
      return result;
    }
  }
}

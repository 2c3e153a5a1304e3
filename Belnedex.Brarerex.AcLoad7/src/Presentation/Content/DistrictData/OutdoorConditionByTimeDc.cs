/*
 * Holds one row of the time-by-time outdoor condition grid, whose quantity is one of the five
 * RowType kinds chosen by Row. Each of the six value setters picks validation bounds from Row and
 * stores the result in a private auto-property. On a change it calls SetOutdoorConditionBindData,
 * which copies that same value into the matching field of the first item returned by the
 * OutdoorConditionDc held in BindManager's page data, and a PropertyChanged event follows. Row has
 * to be assigned before any value, because both the bounds and the target field are chosen from
 * whatever Row holds at the moment of the set.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
  /// <summary>
  /// 時刻別外気条件項目のデータコンテキストです。
  /// </summary>
  public class OutdoorConditionByTimeDc : INotifyPropertyChanged
  {
    #region Events

    /// <summary>
    /// Raised by the value setters after the copy to the shared item, carrying the property's name;
    /// the hourly setters raise it only on a change, the two winter setters on every set.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills the name when it is omitted, but each caller in this class passes
    /// nameof explicitly, so the event names the public value property.
    /// </summary>
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Public Vars

    /// <summary>
    /// バリデートするか
    /// </summary>
    public static bool DoCheck = true;

    #endregion

    #region Properties

    /// <summary>
    /// 行タイプ
    /// </summary>
    [DataMember]
    public RowType Row
    {
      // Read on every value set; RowType's default is 乾球温度, its first member, so values set before
      // Row is assigned get the dry-bulb bounds and go to the dry-bulb fields.
      get;
      set;
    }

    /// <summary>
    /// ラベル名称
    /// </summary>
    [DataMember]
    public string Name
    {
      get;
      set;
    }

    /// <summary>
    /// 09:00
    /// </summary>
    [DataMember]
    public decimal? TimeIndex9
    {
      get => timeIndex9;
      set
      {
        // Bounds chosen by Row: 乾球温度 and 湿球温度 use -99.9 to 99.9 with final argument 1, 絶対湿度 uses 0
        // to 0.300 with 4, 相対温度 uses 0 to 100 with 1, and 比エンタルピー uses -99.9 to 999.9 with 1; the
        // same chain is repeated in all six setters, so changing one range means changing it in
        // each.
        if (Row == RowType.乾球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }
        else if (Row == RowType.絶対湿度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 0.300M, 4);
        }
        else if (Row == RowType.相対温度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 100M, 1);
        }
        else if (Row == RowType.比エンタルピー)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 999.9M, 1);
        }
        else if (Row == RowType.湿球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }

        // The reassigned value is compared with the stored one; decimal equality ignores scale, so
        // setting 25.0 over a stored 25.00 counts as no change and neither copies nor notifies.
        if (timeIndex9 != value)
        {
          // Stored before the copy, because SetOutdoorConditionBindData reads TimeIndex9 back
          // through the getter rather than taking the value as an argument.
          timeIndex9 = value;
          // Worked case: with Row 絶対湿度, setting 0.0185 runs ValidateDecimal(0.0185, 0, 0.300, 4);
          // if the result differs from timeIndex9 it is stored, then written to SummerXAt09 of the
          // first shared item, and then TimeIndex9 is announced.
          SetOutdoorConditionBindData(CalcTimeType.夏期_9);
          NotifyPropertyChanged(nameof(TimeIndex9));
        }
      }
    }
    /// <summary>
    /// Private auto-property acting as the backing store; it carries no DataMember attribute, and
    /// in this class it is written only through the public setter.
    /// </summary>
    private decimal? timeIndex9
    {
      get;
      set;
    }

    /// <summary>
    /// 12:00
    /// </summary>
    [DataMember]
    public decimal? TimeIndex12
    {
      get => timeIndex12;
      set
      {
        if (Row == RowType.乾球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }
        else if (Row == RowType.絶対湿度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 0.300M, 4);
        }
        else if (Row == RowType.相対温度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 100M, 1);
        }
        else if (Row == RowType.比エンタルピー)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 999.9M, 1);
        }
        else if (Row == RowType.湿球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }

        // Same flow as 09:00; the CalcTimeType passed below selects the 12:00 field, so copying
        // this block for a new hour means changing both the backing member and this type.
        if (timeIndex12 != value)
        {
          timeIndex12 = value;
          SetOutdoorConditionBindData(CalcTimeType.夏期_12);
          NotifyPropertyChanged(nameof(TimeIndex12));
        }
      }
    }
    private decimal? timeIndex12
    {
      get;
      set;
    }

    /// <summary>
    /// 14:00
    /// </summary>
    [DataMember]
    public decimal? TimeIndex14
    {
      get => timeIndex14;
      set
      {
        if (Row == RowType.乾球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }
        else if (Row == RowType.絶対湿度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 0.300M, 4);
        }
        else if (Row == RowType.相対温度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 100M, 1);
        }
        else if (Row == RowType.比エンタルピー)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 999.9M, 1);
        }
        else if (Row == RowType.湿球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }

        if (timeIndex14 != value)
        {
          timeIndex14 = value;
          SetOutdoorConditionBindData(CalcTimeType.夏期_14);
          NotifyPropertyChanged(nameof(TimeIndex14));
        }
      }
    }
    private decimal? timeIndex14
    {
      get;
      set;
    }

    /// <summary>
    /// 16:00
    /// </summary>
    [DataMember]
    public decimal? TimeIndex16
    {
      get => timeIndex16;
      set
      {
        if (Row == RowType.乾球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }
        else if (Row == RowType.絶対湿度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 0.300M, 4);
        }
        else if (Row == RowType.相対温度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 100M, 1);
        }
        else if (Row == RowType.比エンタルピー)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 999.9M, 1);
        }
        else if (Row == RowType.湿球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }

        if (timeIndex16 != value)
        {
          timeIndex16 = value;
          // 夏期_16 makes SetOutdoorConditionBindData write the 16:00 summer field of the current
          // Row's group.
          SetOutdoorConditionBindData(CalcTimeType.夏期_16);
          NotifyPropertyChanged(nameof(TimeIndex16));
        }
      }
    }
    private decimal? timeIndex16
    {
      get;
      set;
    }

    /// <summary>
    /// 最高時
    /// </summary>
    [DataMember]
    public decimal? SeasonWintear
    {
      get => seasonWintear;
      set
      {
        if (Row == RowType.乾球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }
        else if (Row == RowType.絶対湿度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 0.300M, 4);
        }
        else if (Row == RowType.相対温度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 100M, 1);
        }
        else if (Row == RowType.比エンタルピー)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 999.9M, 1);
        }
        else if (Row == RowType.湿球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }

        // Unlike the hourly setters, this notifies on every set, even when the value is
        // unchanged. As there, a changed value, null included, is copied to the shared winter
        // field.
        if (seasonWintear != value)
        {
          seasonWintear = value;
          // Passes no timeIndex, so the default 0 routes the value to the day-maximum winter field
          // of the Row's group, for example WinterDBMaxOfDay for 乾球温度.
          SetOutdoorConditionBindData(CalcTimeType.冬期);
        }
        NotifyPropertyChanged(nameof(SeasonWintear));
      }
    }
    private decimal? seasonWintear
    {
      get;
      set;
    }

    /// <summary>
    /// 夜間
    /// </summary>
    [DataMember]
    public decimal? SeasonWintearNight
    {
      get => seasonWintearNight;
      set
      {
        if (Row == RowType.乾球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }
        else if (Row == RowType.絶対湿度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 0.300M, 4);
        }
        else if (Row == RowType.相対温度)
        {
          value = PresentationUtility.ValidateDecimal(value, 0M, 100M, 1);
        }
        else if (Row == RowType.比エンタルピー)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 999.9M, 1);
        }
        else if (Row == RowType.湿球温度)
        {
          value = PresentationUtility.ValidateDecimal(value, -99.9M, 99.9M, 1);
        }

        if (seasonWintearNight != value)
        {
          seasonWintearNight = value;
          // Passing 1 with 冬期 sends the value to the night winter field of the Row's group
          // instead, for example WinterXNight for 絶対湿度.
          SetOutdoorConditionBindData(CalcTimeType.冬期, 1);
        }
        // Notified on every set, as in the day-maximum setter, even when the comparison above
        // found no change.
        NotifyPropertyChanged(nameof(SeasonWintearNight));
      }
    }
    private decimal? seasonWintearNight
    {
      get;
      set;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 各パラメータ値を、データバインドデータに格納します。
    /// </summary>
    /// <param name="type">時刻種別</param>
    /// <param name="timeIndex">0:最高時、1:夜間</param>
    private void SetOutdoorConditionBindData(CalcTimeType type, int timeIndex = 0)
    {
      // Fetches the items list from the shared page data on each call; all five Row groups write
      // into its first element, so this method leaves the list's other elements untouched.
      var items = BindManager.Get().PageData.DistrictData.OutdoorConditionDc.GetOutdoorConditionItemsSourceItemsSource();
      // With no items, the value stays only in this row's backing store and nothing is copied;
      // this check also keeps FirstOrDefault below from running on an empty list.
      if (items.Count == 0)
      {
        return;
      }

      // The outer switch picks the field group from Row and the inner switch picks the hour or
      // winter slot from type; a Row outside the five members matches no case, and the method
      // returns without writing.
      switch (Row)
      {
        case RowType.乾球温度:
          switch (type)
          {
            case CalcTimeType.夏期_9:
              items.FirstOrDefault().SummerDBAt09 = TimeIndex9;
              break;
            case CalcTimeType.夏期_12:
              items.FirstOrDefault().SummerDBAt12 = TimeIndex12;
              break;
            case CalcTimeType.夏期_14:
              items.FirstOrDefault().SummerDBAt14 = TimeIndex14;
              break;
            case CalcTimeType.夏期_16:
              items.FirstOrDefault().SummerDBAt16 = TimeIndex16;
              break;
            // Winter has a single CalcTimeType, so timeIndex splits it: 0 selects the day-maximum
            // field, and any other value selects the night field.
            case CalcTimeType.冬期:
              if (timeIndex == 0)
              {
                items.FirstOrDefault().WinterDBMaxOfDay = SeasonWintear;
              }
              else
              {
                items.FirstOrDefault().WinterDBNight = SeasonWintearNight;
              }

              break;
            // The setters pass only 夏期_9, 夏期_12, 夏期_14, 夏期_16 and 冬期, so any other CalcTimeType
            // member falls here and writes nothing.
            default:
              break;
          }

          break;
        case RowType.絶対湿度:
          switch (type)
          {
            case CalcTimeType.夏期_9:
              items.FirstOrDefault().SummerXAt09 = TimeIndex9;
              break;
            case CalcTimeType.夏期_12:
              items.FirstOrDefault().SummerXAt12 = TimeIndex12;
              break;
            case CalcTimeType.夏期_14:
              items.FirstOrDefault().SummerXAt14 = TimeIndex14;
              break;
            case CalcTimeType.夏期_16:
              items.FirstOrDefault().SummerXAt16 = TimeIndex16;
              break;
            case CalcTimeType.冬期:
              if (timeIndex == 0)
              {
                items.FirstOrDefault().WinterX = SeasonWintear;
              }
              else
              {
                items.FirstOrDefault().WinterXNight = SeasonWintearNight;
              }

              break;
            default:
              break;
          }

          break;
        case RowType.相対温度:
          switch (type)
          {
            case CalcTimeType.夏期_9:
              items.FirstOrDefault().SummerRHAt09 = TimeIndex9;
              break;
            case CalcTimeType.夏期_12:
              items.FirstOrDefault().SummerRHAt12 = TimeIndex12;
              break;
            case CalcTimeType.夏期_14:
              items.FirstOrDefault().SummerRHAt14 = TimeIndex14;
              break;
            case CalcTimeType.夏期_16:
              items.FirstOrDefault().SummerRHAt16 = TimeIndex16;
              break;
            case CalcTimeType.冬期:
              if (timeIndex == 0)
              {
                items.FirstOrDefault().WinterRH = SeasonWintear;
              }
              else
              {
                items.FirstOrDefault().WinterRHNight = SeasonWintearNight;
              }

              break;
            default:
              break;
          }

          break;
        case RowType.比エンタルピー:
          switch (type)
          {
            case CalcTimeType.夏期_9:
              items.FirstOrDefault().SummerHAt09 = TimeIndex9;
              break;
            case CalcTimeType.夏期_12:
              items.FirstOrDefault().SummerHAt12 = TimeIndex12;
              break;
            case CalcTimeType.夏期_14:
              items.FirstOrDefault().SummerHAt14 = TimeIndex14;
              break;
            case CalcTimeType.夏期_16:
              items.FirstOrDefault().SummerHAt16 = TimeIndex16;
              break;
            case CalcTimeType.冬期:
              if (timeIndex == 0)
              {
                items.FirstOrDefault().WinterH = SeasonWintear;
              }
              else
              {
                items.FirstOrDefault().WinterHNight = SeasonWintearNight;
              }

              break;
            default:
              break;
          }

          break;
        // Each group copies the property getter's current value, so the target field ends up equal
        // to this row's stored value, null included.
        case RowType.湿球温度:
          switch (type)
          {
            case CalcTimeType.夏期_9:
              items.FirstOrDefault().SummerWBAt09 = TimeIndex9;
              break;
            case CalcTimeType.夏期_12:
              items.FirstOrDefault().SummerWBAt12 = TimeIndex12;
              break;
            case CalcTimeType.夏期_14:
              items.FirstOrDefault().SummerWBAt14 = TimeIndex14;
              break;
            case CalcTimeType.夏期_16:
              items.FirstOrDefault().SummerWBAt16 = TimeIndex16;
              break;
            case CalcTimeType.冬期:
              if (timeIndex == 0)
              {
                items.FirstOrDefault().WinterWB = SeasonWintear;
              }
              else
              {
                items.FirstOrDefault().WinterWBNight = SeasonWintearNight;
              }

              break;
            default:
              break;
          }

          break;
      }
    }

    #endregion

    #region Define

    /// <summary>
    /// 行のタイプ
    /// </summary>
    public enum RowType
    {
      /// <summary>
      /// 乾球温度
      /// </summary>
      乾球温度,
      /// <summary>
      /// 絶対湿度
      /// </summary>
      絶対湿度,
      /// <summary>
      /// 相対温度
      /// </summary>
      相対温度,
      /// <summary>
      /// 比エンタルピー
      /// </summary>
      比エンタルピー,
      /// <summary>
      /// 湿球温度
      /// </summary>
      湿球温度
    }

    #endregion
  }
}

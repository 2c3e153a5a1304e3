/*
 * Extends the sun-angle entity with input checking for the four hourly angles, plus two
 * display-only strings that serialization skips. Every hourly setter routes its value through
 * PresentationUtility.ValidateDecimal with bounds -999.9 and 999.9 and a final argument of 1. It
 * forwards the result to the base property only when that result differs from the current base
 * value, so an equal write leaves the base setter uncalled.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
  public class SunAngleDc : Model.Entity.SunAngle
  {
    #region PropertiesがPropertiesパネルに出ないためのプロパティ

    /// <summary>
    /// 表示用データ
    /// </summary>
    [IgnoreDataMember]
    public string HeddSeason
    {
      get;
      set;
    }

    /// <summary>
    /// 表示用データ
    /// </summary>
    [IgnoreDataMember]
    public string HeddType
    {
      get;
      set;
    }

    #endregion

    /// <summary>
    /// 地域ID
    /// </summary>
    [DataMember()]
    public override int DistrictID
    {
      // DistrictID, Season and AngleType keep their own auto-property storage instead of calling
      // base, so the base implementations of these three are bypassed through this type.
      get;
      set;
    }

    /// <summary>
    /// 季節
    /// </summary>
    [DataMember()]
    public override SeasonType Season
    {
      get;
      set;
    }

    /// <summary>
    /// 表示種別
    /// </summary>
    [DataMember()]
    public override SunAngleType AngleType
    {
      get;
      set;
    }

    /// <summary>
    /// 09:00
    /// </summary>
    [DataMember()]
    public override decimal? At09
    {
      get => base.At09;
      set
      {
        value = PresentationUtility.ValidateDecimal(value, -999.9M, 999.9M, 1);
        if (At09 != value)
        {
          base.At09 = value;
        }
      }
    }

    /// <summary>
    /// 12:00
    /// </summary>
    [DataMember()]
    public override decimal? At12
    {
      get => base.At12;
      set
      {
        value = PresentationUtility.ValidateDecimal(value, -999.9M, 999.9M, 1);
        if (At12 != value)
        {
          base.At12 = value;
        }
      }
    }

    /// <summary>
    /// 14:00
    /// </summary>
    [DataMember()]
    public override decimal? At14
    {
      get => base.At14;
      set
      {
        value = PresentationUtility.ValidateDecimal(value, -999.9M, 999.9M, 1);
        if (At14 != value)
        {
          base.At14 = value;
        }
      }
    }

    /// <summary>
    /// 16:00
    /// </summary>
    [DataMember()]
    public override decimal? At16
    {
      get => base.At16;
      set
      {
        // The comparison goes through the getter, which reads base.At16, so it checks against the
        // value held by the base entity.
        value = PresentationUtility.ValidateDecimal(value, -999.9M, 999.9M, 1);
        if (At16 != value)
        {
          base.At16 = value;
        }
      }
    }
  }
}

/*
 * Wraps the apparent sun angle entity for the presentation layer. Its properties are re-declared
 * so that data-contract serialization carries the key fields and the four hourly values, while the
 * display-only heading strings are skipped. Each hourly setter first passes the incoming value
 * through PresentationUtility.ValidateDecimal with bounds of -999.99 and 999.99 and a digit count
 * of 2, then stores the result.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    /// <summary>
    /// The key overrides (DistrictID, Season, Direction, AngleType) are plain auto-properties, so
    /// their values live in this class's own backing fields rather than in the base implementation.
    /// The hourly overrides instead read and write base, and they write only when the validated
    /// value differs from the stored one, so assigning an equal value leaves base untouched.
    /// </summary>
    public class ApparentSunAngleDc : ApparentSunAngle
    {
        #region NotMapping columns

        /// <summary>
        /// 暑中・寒中
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string HeddSeason { get; set; }

        /// <summary>
        /// 方位
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string HeddDirection { get; set; }

        /// <summary>
        /// 種別
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string HeddType { get; set; }

        #endregion

        #region DataMember

        /// <summary>
        /// 地域区分
        /// </summary>
        [DataMember]
        public override int DistrictID { get; set; }
        
        /// <summary>
        /// 暑中か寒中か
        /// </summary>
        [DataMember]
        public override SeasonType Season { get; set; }

        /// <summary>
        /// 方位
        /// </summary>
        [DataMember]
        public override CommonEntity.Building.DirectionTypes Direction { get; set; }

        /// <summary>
        /// 計算方式
        /// </summary>
        [DataMember]
        public override ApparentSunAngleType AngleType { get; set; }

        /// <summary>
        /// 9時の値
        /// </summary>
        [DataMember]
        public override decimal? At09 { get => base.At09; set { value = PresentationUtility.ValidateDecimal(value, -999.99m, 999.99m, 2); if (base.At09 != value) base.At09 = value; } }
        /// <summary>
        /// 12時の値
        /// </summary>
        [DataMember]
        public override decimal? At12 { get => base.At12; set { value = PresentationUtility.ValidateDecimal(value, -999.99m, 999.99m, 2); if (base.At12 != value) base.At12 = value; } }
        /// <summary>
        /// 14時の値
        /// </summary>
        [DataMember]
        public override decimal? At14 { get => base.At14; set { value = PresentationUtility.ValidateDecimal(value, -999.99m, 999.99m, 2); if (base.At14 != value) base.At14 = value; } }
        /// <summary>
        /// 16時の値
        /// </summary>
        [DataMember]
        public override decimal? At16 { get => base.At16; set { value = PresentationUtility.ValidateDecimal(value, -999.99m, 999.99m, 2); if (base.At16 != value) base.At16 = value; } }

        #endregion
    }
}

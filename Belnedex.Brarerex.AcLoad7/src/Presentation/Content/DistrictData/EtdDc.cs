/*
 * Presentation-side form of the ETD entity. The override properties are marked for data-contract
 * serialization, while the three heading strings are excluded from it and serve only as display
 * text. The four hourly setters route each value through PresentationUtility.ValidateDecimal with
 * bounds 0 and 99 and a digit count of 0, a narrower setting than the one used for sun angle
 * values.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    /// <summary>
    /// DistrictID, RoomTemp, Season, WallType and Direction are auto-property overrides, so they
    /// keep their own storage here instead of using base. The hourly values go to base only when
    /// the validated result differs from what base already holds; for example, setting At12 to its
    /// current value skips the base setter.
    /// </summary>
    public class EtdDc : Etd
    {
        #region NotMapping columns
        /// <summary>
        /// 暑中・寒中
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string HeddSeason
        {
            // Heading strings have no validation and no link to the entity values; they are set
            // and read as plain text.
            get;
            set;
        }

        /// <summary>
        /// 室内側温度条件
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string HeddType
        {
            get;
            set;
        }

        /// <summary>
        /// 方位
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string HeddDirection
        {
            get;
            set;
        }
        #endregion

        #region DataMember

        /// <summary>
        /// 地域ID
        /// </summary>
        [DataMember]
        public override int DistrictID { get; set; }

        /// <summary>
        /// 室内側温度
        /// </summary>
        [DataMember]
        public override ETDRoomTempType RoomTemp { get; set; }

        /// <summary>
        /// 暑中・寒中
        /// </summary>
        [DataMember]
        public override SeasonType Season { get; set; }

        /// <summary>
        /// 壁タイプ
        /// </summary>
        [DataMember]
        public override ETDWallType WallType { get; set; }

        /// <summary>
        /// 方位
        /// </summary>
        [DataMember]
        public override CommonEntity.Building.DirectionTypes Direction { get; set; }

        /// <summary>
        /// 9時の値
        /// </summary>
        [DataMember]
        public override decimal? At09 { get => base.At09; set { value = PresentationUtility.ValidateDecimal(value, 0, 99, 0); if (base.At09 != value) base.At09 = value; } }

        /// <summary>
        /// 12時の値
        /// </summary>
        [DataMember]
        public override decimal? At12 { get => base.At12; set { value = PresentationUtility.ValidateDecimal(value, 0, 99, 0); if (base.At12 != value) base.At12 = value; } }

        /// <summary>
        /// 14時の値
        /// </summary>
        [DataMember]
        public override decimal? At14 { get => base.At14; set { value = PresentationUtility.ValidateDecimal(value, 0, 99, 0); if (base.At14 != value) base.At14 = value; } }

        /// <summary>
        /// 16時の値
        /// </summary>
        [DataMember]
        public override decimal? At16 { get => base.At16; set { value = PresentationUtility.ValidateDecimal(value, 0, 99, 0); if (base.At16 != value) base.At16 = value; } }

        #endregion
    }
}

/*
 * Presents the underground temperature entity for editing and serialization. The ID, order, name,
 * note and eight depth values are re-declared with DataMember, and the single heading string
 * HeddTemp is excluded with IgnoreDataMember. Each depth setter validates through
 * PresentationUtility.ValidateDecimal with bounds -99.9 and 99.9 and a digit count of 1 before
 * anything reaches base.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    /// <summary>
    /// ID, ViewOrder, Name and Note are auto-property overrides, so they hold their values in this
    /// class rather than delegating to base. Code that reads them through a base-typed reference
    /// still gets these values because the properties are virtual. The depth properties read
    /// straight from base and write to it only when the validated value differs. For example,
    /// setting Depth05 again to the value it already holds leaves the base setter uncalled. The
    /// same pattern covers Depth01 through Depth06, Depth08 and Depth10.
    /// </summary>
    public class UndergroundTemperatureDc : UndergroundTemperature
    {
        #region NotMapping columns

        /// <summary>
        /// 地中温度
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string HeddTemp { get; set; }

        #endregion

        #region DataMember

        /// <summary>
        /// 地域区分ID
        /// </summary>
        [DataMember]
        public override int ID { get; set; }

        /// <summary>
        /// 表示順序
        /// </summary>
        [DataMember]
        public override int ViewOrder { get; set; }

        /// <summary>
        /// 地域名
        /// </summary>
        [DataMember]
        public override string Name { get; set; }

        /// <summary>
        /// 地中温度01
        /// </summary>
        [DataMember]
        public override decimal? Depth01 { get => base.Depth01; set { value = PresentationUtility.ValidateDecimal(value, -99.9m, 99.9m, 1); if (base.Depth01 != value) base.Depth01 = value; } }

        /// <summary>
        /// 地中温度02
        /// </summary>
        [DataMember]
        public override decimal? Depth02 { get => base.Depth02; set { value = PresentationUtility.ValidateDecimal(value, -99.9m, 99.9m, 1); if (base.Depth02 != value) base.Depth02 = value; } }

        /// <summary>
        /// 地中温度03
        /// </summary>
        [DataMember]
        public override decimal? Depth03 { get => base.Depth03; set { value = PresentationUtility.ValidateDecimal(value, -99.9m, 99.9m, 1); if (base.Depth03 != value) base.Depth03 = value; } }

        /// <summary>
        /// 地中温度04
        /// </summary>
        [DataMember]
        public override decimal? Depth04 { get => base.Depth04; set { value = PresentationUtility.ValidateDecimal(value, -99.9m, 99.9m, 1); if (base.Depth04 != value) base.Depth04 = value; } }

        /// <summary>
        /// 地中温度05
        /// </summary>
        [DataMember]
        public override decimal? Depth05 { get => base.Depth05; set { value = PresentationUtility.ValidateDecimal(value, -99.9m, 99.9m, 1); if (base.Depth05 != value) base.Depth05 = value; } }

        /// <summary>
        /// 地中温度06
        /// </summary>
        [DataMember]
        public override decimal? Depth06 { get => base.Depth06; set { value = PresentationUtility.ValidateDecimal(value, -99.9m, 99.9m, 1); if (base.Depth06 != value) base.Depth06 = value; } }

        /// <summary>
        /// 地中温度08
        /// </summary>
        [DataMember]
        public override decimal? Depth08 { get => base.Depth08; set { value = PresentationUtility.ValidateDecimal(value, -99.9m, 99.9m, 1); if (base.Depth08 != value) base.Depth08 = value; } }

        /// <summary>
        /// 地中温度10
        /// </summary>
        [DataMember]
        public override decimal? Depth10 { get => base.Depth10; set { value = PresentationUtility.ValidateDecimal(value, -99.9m, 99.9m, 1); if (base.Depth10 != value) base.Depth10 = value; } }

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public override string Note { get; set; }

        #endregion
    }
}

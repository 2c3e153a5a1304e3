/*
 * Data-contract list entry that pairs an ID, a display order and a nullable ceiling height with
 * two nullable correction coefficients, one for hot water and one for steam. Kc picks between the
 * two coefficients according to the heating type passed in.
 */
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 天井温度補正係数リストアイテムEntity
    /// </summary>
    [DataContract]
    public class CeilingTempCorrectionCoefficient : EntityBase
    {
        #region property
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public int ID { get; set; }
        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }
        /// <summary>
        /// 天井高が低いとき
        /// </summary>
        [DataMember]
        public decimal? CeilingHeight { get; set; }
        /// <summary>
        /// 温水
        /// </summary>
        [DataMember]
        public decimal? KcHotWater { get; set; }
        /// <summary>
        /// 蒸気
        /// </summary>
        [DataMember]
        public decimal? KcSteam { get; set; }
        #endregion

        #region method
        /// <summary>
        /// 暖房方式による天井補正係数の取得
        /// </summary>
        /// <param name="ceilingTempReviseHeat"></param>
        /// <returns></returns>
        public decimal? Kc(CeilingTempReviseHeatType ceilingTempReviseHeat)
        {
            // Only 温水暖房 selects the hot-water coefficient. Every other CeilingTempReviseHeatType
            // value falls through to KcSteam, and either result may be null when the row leaves it
            // unset.
            if (ceilingTempReviseHeat == CeilingTempReviseHeatType.温水暖房)
            {
                return this.KcHotWater;
            }
            return this.KcSteam;
        }
        #endregion
    }
}

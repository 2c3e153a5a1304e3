/*
 * One row of ceiling temperature correction coefficients for a ceiling height. It holds separate
 * values for hot water heating coils and for steam or electric heating coils.
 * AlmMaster.CeilingTempRevise_GetRate picks a row by height and then calls Kc to choose the
 * column.
 */
using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 天井温度補正係数
    /// </summary>
    [DataContract()]
    public class CeilingTempCorrectionCoefficient : EntityBase
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember()]
        public int ID { get; set; }
        /// <summary>
        /// 計算タブの表示順 ※表示される順番
        /// </summary>
        [DataMember()]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 天井高
        /// </summary>
        [DataMember()]
        public decimal? CeilingHeight { get; set; }
        /// <summary>
        /// 温水暖房コイル補正値 
        /// </summary>
        [DataMember()]
        public decimal? KcHotWater { get; set; }
        /// <summary>
        /// 蒸気・電気暖房コイル補正値
        /// </summary>
        [DataMember()]
        public decimal? KcSteam { get; set; }

        /// <summary>
        /// 低温面からの熱損失の計算区分に応じた天井温度補正値を戻します。
        /// </summary>
        /// <param name="ceilingTempReviseHeat">低温面からの熱損失の計算区分</param>
        /// <returns>低温面からの熱損失の計算区分に応じた天井温度補正値</returns>
        public decimal? Kc(CeilingTempReviseHeatType ceilingTempReviseHeat)
        {
            // Only the hot water type reads KcHotWater.
            if (ceilingTempReviseHeat == CeilingTempReviseHeatType.温水暖房)
            { 
                return this.KcHotWater;
            }
            else
            {
                // Every other heat type, including any value added later to the enum, falls
                // through to the steam or electric coefficient.
                return this.KcSteam;
            }

        }
    }
}

/*
 * One row of draft (gap airflow) volume. The row is identified by a sash kind, through
 * AluminumSashID matching AluminumSash.ID, and an airtightness class. It holds one nullable value
 * for each wind speed column: 2, 4, 6, 8 and 10. Choosing or interpolating between those columns
 * happens outside this class. An empty column stays null rather than 0.
 */
using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// アルミサッシすきま風量
    /// </summary>
    [DataContract()]
    public class AluminumSashDraftVolume : EntityBase
    {
        /// <summary>
        /// アルミサッシ種類フィールド
        /// </summary>
        [DataMember()]
        public int AluminumSashID { get; set; }
        /// <summary>
        /// サッシ気密性区分
        /// </summary>
        [DataMember]
        public AirTightnessType AirTightness { get; set; }
        /// <summary>
        /// 風速2フィールド
        /// </summary>
        [DataMember()]
        public decimal? WindSpeed02 { get; set; } 
        /// <summary>
        ///  風速4フィールド
        /// </summary>
        [DataMember()]
        public decimal? WindSpeed04 { get; set; }
        /// <summary>
        ///  風速6フィールド
        /// </summary>
        [DataMember()]
        public decimal? WindSpeed06 { get; set; }
        /// <summary>
        ///  風速8フィールド
        /// </summary>
        [DataMember()]
        public decimal? WindSpeed08 { get; set; }
        /// <summary>
        ///  風速10フィールド
        /// </summary>
        [DataMember()]
        public decimal? WindSpeed10 { get; set; }

        public AluminumSashDraftVolume()
            : base()
        {
        }
    }
}

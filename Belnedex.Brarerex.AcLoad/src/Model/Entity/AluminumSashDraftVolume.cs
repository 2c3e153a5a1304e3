using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// アルミサッシすき間風量を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class AluminumSashDraftVolume : EntityBase
    {
        /// <summary>
        /// アルミサッシID
        /// </summary>
        [DataMember]
        public int AluminumSashID { get; set; }

        /// <summary>
        /// 気密性
        /// </summary>
        [DataMember]
        public AirTightnessType AirTightness { get; set; }

        /// <summary>
        /// 風速2m/s
        /// </summary>
        [DataMember]
        public decimal? WindSpeed02 { get; set; }

        /// <summary>
        /// 風速4m/s
        /// </summary>
        [DataMember]
        public decimal? WindSpeed04 { get; set; }

        /// <summary>
        /// 風速6m/s
        /// </summary>
        [DataMember]
        public decimal? WindSpeed06 { get; set; }

        /// <summary>
        /// 風速8m/s
        /// </summary>
        [DataMember]
        public decimal? WindSpeed08 { get; set; }

        /// <summary>
        /// 風速10m/s
        /// </summary>
        [DataMember]
        public decimal? WindSpeed10 { get; set; }
    }
}

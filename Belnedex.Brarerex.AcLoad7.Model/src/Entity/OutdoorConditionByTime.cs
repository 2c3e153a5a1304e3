using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary> 外気条件。(時間帯毎) </summary>
    [DataContract]
    public class OutdoorConditionByTime : EntityBase
    {
        /// <summary>
        /// One record holds a single season and time index. Every psychrometric value is nullable,
        /// so a missing reading stays null rather than becoming zero.
        /// </summary>
        [DataMember]
        public int ID { get; set; }

        /// <summary> 季節。 </summary>
        [DataMember]
        public SeasonType Season { get; set; }

        /// <summary> 時間指標。 </summary>
        [DataMember]
        public int TimeIndex { get; set; }

        /// <summary> 乾球温度[℃]。 </summary>
        [DataMember]
        public decimal? DB { get; set; }

        /// <summary> 絶対湿度[kg/kg']。 </summary>
        [DataMember]
        public decimal? X { get; set; }

        /// <summary> 相対湿度[％]。 </summary>
        [DataMember]
        public decimal? RH { get; set; }

        /// <summary> 水蒸気圧[kPa]。 </summary>
        [DataMember]
        public decimal? H { get; set; }

        /// <summary> 湿球温度[℃]。 </summary>
        [DataMember]
        public decimal? WB { get; set; }
    }
}

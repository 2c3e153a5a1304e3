/*
 * Serializable lookup row that names one district, with an ID, a display order and a free-text
 * note; it has no logic.
 */
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    [DataContract]
    public class SunAngleDistrict : Belnedex.CommonEntity.EntityBase
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int ViewOrder { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Note { get; set; }
    }
}

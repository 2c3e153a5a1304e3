/*
 * Data contract for one material row tied to a wall through WallID and ordered by ViewOrder. Its
 * numeric values are nullable decimals, and it adds no logic to its base type.
 */
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    [DataContract]
    public class StructureMaterial : Belnedex.CommonEntity.WallStructureEntity
    {
        [DataMember]
        public int WallID { get; set; }

        [DataMember]
        public int ViewOrder { get; set; }

        [DataMember]
        public virtual int MaterialID { get; set; }

        [DataMember]
        public virtual decimal? Thickness { get; set; }

        [DataMember]
        public virtual decimal? Lambda { get; set; }

        [DataMember]
        public virtual decimal? Gamma { get; set; }

        [DataMember]
        public virtual string FileName { get; set; } 

        [DataMember]
        public virtual string Note { get; set; }
     }
}

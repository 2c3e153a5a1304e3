/*
 * Serializable table row of sun angle values for one district, season and angle type at the four
 * calculation hours, with Value reading one of them by a zero-based time index.
 */
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    [DataContract]
    public class SunAngle : Belnedex.CommonEntity.EntityBase
    {
        [DataMember]
        public virtual int DistrictID { get; set; }

        [DataMember]
        public virtual SeasonType Season { get; set; }

        [DataMember]
        public virtual SunAngleType AngleType { get; set; }

        [DataMember]
        public virtual decimal? At09 { get; set; }

        [DataMember]
        public virtual decimal? At12 { get; set; }

        [DataMember]
        public virtual decimal? At14 { get; set; }

        [DataMember]
        public virtual decimal? At16 { get; set; }

        #region メソッド
        /// <summary>
        /// Index 0 reads At09, 1 At12, 2 At14 and 3 At16; any other index, such as 4 or -1, returns
        /// null, as does a slot that is unset.
        /// </summary>
        public decimal? Value(int timeIndex)
        {
            switch (timeIndex)
            { 
                case 0:
                    return this.At09;
                case 1:
                    return this.At12;
                case 2:
                    return this.At14;
                case 3:
                    return this.At16;
                default:
                    return null ;
            }
        }     
        #endregion
    }
}

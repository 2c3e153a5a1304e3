/*
 * Serializable row of underground temperatures for one named entry, one nullable value per
 * supported depth, read through Value by depth type.
 */
using System.Runtime.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    [DataContract]
    public class UndergroundTemperature : Belnedex.CommonEntity.EntityBase
    {
        [DataMember]
        public virtual int ID { get; set; }

        [DataMember]
        public virtual int ViewOrder { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        [DataMember]
        public virtual decimal? Depth01 { get; set; }

        [DataMember]
        public virtual decimal? Depth02 { get; set; }

        [DataMember]
        public virtual decimal? Depth03 { get; set; }

        [DataMember]
        public virtual decimal? Depth04 { get; set; }

        [DataMember]
        public virtual decimal? Depth05 { get; set; }

        [DataMember]
        public virtual decimal? Depth06 { get; set; }

        [DataMember]
        public virtual decimal? Depth08 { get; set; }

        [DataMember]
        public virtual decimal? Depth10 { get; set; }

        [DataMember]
        public virtual string Note { get; set; }

        #region メソッド
        /// <summary>
        /// Maps each UndergroundDepthType to its column: 1 to 6 m, then 8 m and 10 m, with no 7 m
        /// or 9 m column. Any other depth value returns null, as does a depth whose column is
        /// unset; for example 深さ8m reads Depth08.
        /// </summary>
        public decimal? Value(UndergroundDepthType undergroundDepth)
        {
            switch (undergroundDepth)
            {
                case UndergroundDepthType.深さ1m:
                    return this.Depth01;
                case UndergroundDepthType.深さ2m:
                    return this.Depth02;
                case UndergroundDepthType.深さ3m:
                    return this.Depth03;
                case UndergroundDepthType.深さ4m:
                    return this.Depth04;
                case UndergroundDepthType.深さ5m:
                    return this.Depth05;
                case UndergroundDepthType.深さ6m:
                    return this.Depth06;
                case UndergroundDepthType.深さ8m:
                    return this.Depth08;
                case UndergroundDepthType.深さ10m:
                    return this.Depth10;
                default :
                    return null;
            }
        }
        #endregion
    }
}

/*
 * Stores one named ground-temperature profile: a temperature at each of eight depths from 1 m to
 * 10 m, with a display ID, a display order and a note. Value maps an UndergroundDepthType to the
 * matching depth property, so callers can read a depth without naming the field.
 */
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 地中温度を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class UndergroundTemperature : EntityBase
    {
        #region プロパティ

        /// <summary>
        /// 地中温度ID表示用。
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public virtual int ViewOrder { get; set; }

        /// <summary>
        /// 地中温度名称
        /// </summary>
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>
        /// 1m温度
        /// </summary>
        [DataMember]
        public virtual decimal? Depth01 { get; set; }
        /// <summary>
        /// 2m温度
        /// </summary>
        [DataMember]
        public virtual decimal? Depth02 { get; set; }
        /// <summary>
        /// 3m温度
        /// </summary>
        [DataMember]
        public virtual decimal? Depth03 { get; set; }
        /// <summary>
        /// 4m温度
        /// </summary>
        [DataMember]
        public virtual decimal? Depth04 { get; set; }
        /// <summary>
        /// 5m温度
        /// </summary>
        [DataMember]
        public virtual decimal? Depth05 { get; set; }
        /// <summary>
        /// 6m温度
        /// </summary>
        [DataMember]
        public virtual decimal? Depth06 { get; set; }
        /// <summary>
        /// 8m温度
        /// </summary>
        [DataMember]
        public virtual decimal? Depth08 { get; set; }
        /// <summary>
        /// 10m温度
        /// </summary>
        [DataMember]
        public virtual decimal? Depth10 { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public virtual string Note { get; set; }
        #endregion

        /// <summary>
        /// 深さを指定して取得
        /// </summary>
        /// <param name="undergroundDepth"></param>
        /// <returns></returns>
        public decimal? Value( UndergroundDepthType undergroundDepth)
        {
            // Example: for 深さ4m the result is Depth04; an unset depth returns null, the same value
            // an unhandled depth gives, so callers cannot tell the two apart.
            switch (undergroundDepth)
            {
                case UndergroundDepthType.深さ1m:
                    return Depth01;
                case UndergroundDepthType.深さ2m:
                    return Depth02;
                case UndergroundDepthType.深さ3m:
                    return Depth03;
                case UndergroundDepthType.深さ4m:
                    return Depth04;
                case UndergroundDepthType.深さ5m:
                    return Depth05;
                case UndergroundDepthType.深さ6m:
                    return Depth06;
                // There are no 7 m or 9 m fields; the depths run from 1 to 6 m in 1 m steps, then
                // 8 m and 10 m, and nothing here interpolates between them.
                case UndergroundDepthType.深さ8m:
                    return Depth08;
                case UndergroundDepthType.深さ10m:
                    return Depth10;
                // Any UndergroundDepthType value not listed above yields null instead of throwing,
                // so a depth added to the enum without a case here returns null without notice.
                default:
                    return default(decimal?);
            }
        }

    }
}

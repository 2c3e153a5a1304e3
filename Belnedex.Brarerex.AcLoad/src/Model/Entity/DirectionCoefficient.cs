using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 方位係数一覧リストアイテムEntity
    /// </summary>
    [DataContract]
    public class DirectionCoefficient : EntityBase
    {
        #region property
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public DirectionCoefType ID { get; set; }
        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }
        /// <summary>
        /// 方位名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 方位係数
        /// </summary>
        [DataMember]
        public decimal? Value { get; set; }
        #endregion
    }
}

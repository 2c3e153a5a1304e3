using System.Runtime.Serialization;
using static Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 方位係数
    /// </summary>
    [DataContract()]
    public class DirectionCoefficient : EntityBase
    {
        /// <summary>
        /// 方位補正係数区分フィールド
        /// </summary>
        [DataMember()]
        public DirectionCoefType ID { get; set; }
        /// <summary>
        /// 計算タブの表示順　※ビューに表示される順番
        /// </summary>
        [DataMember()]
        public int ViewOrder { get; set; }
        /// <summary>
        /// 風向名称フィールド
        /// </summary>
        [DataMember()]
        public string Name { get; set; }
        /// <summary>
        /// 方位補正係数値フィールド
        /// </summary>
        [DataMember()]
        public decimal? Value { get; set; }

    }
}

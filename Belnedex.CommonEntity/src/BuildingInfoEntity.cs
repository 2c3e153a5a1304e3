using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// 建物概要情報を表現します。
    /// </summary>
    [Serializable()]
    [System.Runtime.Serialization.DataContract()]
    public class BuildingInfoEntity : EntityBase, IBuildingInfoEntity
    {
        #region Properties
        /// <summary>
        /// 建物名称を取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual string Name { get; set; }

        /// <summary>
        /// 地上階数を取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Nullable<int> GroundFloorCount { get; set; }

        /// <summary>
        /// 地階数を取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Nullable<int> UndergroundFloorCount { get; set; }

        /// <summary>
        /// 塔屋階数を取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Nullable<int> PenthouseFloorCount { get; set; }
        #endregion
    }
}

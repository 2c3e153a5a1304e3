/*
 * Holds one room's name, area, ceiling height, volume and air-conditioning flag, plus the Uid of
 * the floor it belongs to. Each value is stored on its own, so Volume is not worked out from Area
 * and CeilingHeight. FloorUid is Guid.Empty until it is set, and it refers to a FloorEntity only
 * by Guid, so no reference is held to the floor object.
 */
using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// 室を表します。
    /// </summary>
    [Serializable()]
    [System.Runtime.Serialization.DataContract()]
    public class RoomEntity : EntityUidBase, IRoomEntity
    {
        #region Properties
        /// <summary>
        /// 名称を取得また設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual string Name { get; set; }

        /// <summary>
        /// 面積を取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Nullable<decimal> Area { get; set; }

        /// <summary>
        /// 天井高さを取得また設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Nullable<decimal> CeilingHeight { get; set; }

        /// <summary>
        /// 階UIDを取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Guid FloorUid { get; set; } = Guid.Empty;

        /// <summary>
        /// 容積を取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Nullable<decimal> Volume { get; set; }

        /// <summary>
        /// エアコンの使用を取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Nullable<bool> C_IsAirCondition { get; set; }
        #endregion

        #region Method
        /// <summary>
        /// 現在のオブジェクトを表す文字列を返します。
        /// </summary>
        /// <returns>現在のオブジェクトを表す文字列。</returns>
        public override string ToString()
        {
            // Returns null when Name has not been set.
            return this.Name;
        }
        #endregion
    }
}

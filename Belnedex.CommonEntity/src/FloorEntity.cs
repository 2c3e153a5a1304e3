/*
 * Holds a floor's name and floor height. The floor gets a Uid from EntityUidBase, so it can be
 * stored in EntityCollection<T> and looked up by the Uid that a RoomEntity keeps in FloorUid.
 */
using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// 床を表現します。
    /// </summary>
    [Serializable()]
    [System.Runtime.Serialization.DataContract()]
    public class FloorEntity : EntityUidBase, IFloorEntity
    {
        #region Properties
        /// <summary>
        /// 名称を取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual string Name { get; set; }

        /// <summary>
        /// 床高さを取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Nullable<decimal> FloorHeight { get; set; }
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

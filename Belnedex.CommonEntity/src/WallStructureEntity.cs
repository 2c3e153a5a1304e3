/*
 * Adds a single serializable Name member to those inherited from EntityUidBase and uses it to
 * satisfy IWallStructureEntity.
 */
using System;

using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>壁仕様（断熱仕様）エンティティ</summary>
    [Serializable]
    [DataContract]
    public class WallStructureEntity : EntityUidBase, IWallStructureEntity
    {
        /// <summary>新規作成</summary>
        public WallStructureEntity()
        { }

        #region IWallStructureEntity メンバー

        /// <summary>名前</summary>
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>Name値を返す</summary>
        /// <returns>Name値</returns>
        public override string ToString()
        {
            // A missing Name makes ToString return null rather than an empty string.
            return this.Name;
        }

        #endregion
    }
}

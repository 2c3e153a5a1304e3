/*
 * Adds a serializable Name and a nullable decimal Lambda to the members inherited from
 * EntityUidBase, satisfying IWallMaterialEntity; Lambda stays null until set.
 */
using System;

using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>外壁エンティティ</summary>
    [Serializable]
    [DataContract]
    public class WallMaterialEntity : EntityUidBase, IWallMaterialEntity
    {
        /// <summary>新規作成</summary>
        public WallMaterialEntity()
        { }

        #region IWallMaterialEntity メンバー

        /// <summary>名前</summary>
        [DataMember]
        public virtual string Name { get; set; }

        /// <summary>Lambda値</summary>
        [DataMember]
        public virtual decimal? Lambda { get; set; }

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

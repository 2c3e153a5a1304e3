/*
 * Adds a single serializable Name member to those inherited from EntityUidBase and uses it to
 * satisfy IGlassRoofEntity.
 */
using System;

using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>天窓エンティティ</summary>
    [Serializable]
    [DataContract]
    public class GlassRoofEntity : EntityUidBase, IGlassRoofEntity
    {
        /// <summary>新規作成</summary>
        public GlassRoofEntity()
        { }

        #region IGlassRoofEntity メンバー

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

using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="IEntityUid"/>インターフェイスを実装した型の基底クラスです。
    /// </summary>
    [Serializable()]
    [System.Runtime.Serialization.DataContract()]
    public class EntityUidBase : EntityBase, IEntityUid
    {
        #region Constractors
        /// <summary>
        /// <see cref="EntityUidBase"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public EntityUidBase()
        {
            // Each new instance gets a fresh Guid, so collections keyed by Uid see no clash.
            this.Uid = Guid.NewGuid();
        }

        /// <summary>
        /// 指定したデータを使用し、
        /// <see cref="EntityUidBase"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="uid">UIDを示す<see cref="Guid"/>構造。</param>
        public EntityUidBase(Guid uid)
        {
            // Keeps a given Uid, such as one read from a file, so references to it stay valid.
            this.Uid = uid;
        }
        #endregion

        #region Properties
        /// <summary>
        /// UIDを示す<see cref="Guid"/>構造を取得または設定します。
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public virtual Guid Uid
        {
            // Settable so serialization and callers can restore it. Changing it after adding to an
            // EntityCollection leaves that collection's key stale.
            get;
            set;
        }
        #endregion
    }
}

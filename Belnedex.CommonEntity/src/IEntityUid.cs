using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// UIDを含むエンティティクラスが実装するインターフェイス
    /// </summary>
    public interface IEntityUid
    {
        /// <summary>
        /// Uid
        /// </summary>
        Guid Uid { get; set; }

    }
}

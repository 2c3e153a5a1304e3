using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="RoomEntity"/>クラスが実装するインターフェイス。
    /// </summary>
    public interface IRoomEntity
    {
        /// <summary>
        /// 名称を取得また設定します。
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 面積を取得または設定する。
        /// </summary>
        Nullable<decimal> Area { get; set; }

        /// <summary>
        /// 天井高さを取得また設定します。
        /// </summary>
        Nullable<decimal> CeilingHeight { get; set; }

        /// <summary>
        /// 階UIDを取得または設定します。
        /// </summary>
        Guid FloorUid { get; set; }

        /// <summary>
        /// 容積を取得または設定する。
        /// </summary>
        Nullable<decimal> Volume { get; set; }

        /// <summary>
        /// エアコンの使用を取得または設定する。
        /// </summary>
        Nullable<bool> C_IsAirCondition { get; set; }
    }
}

using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="FloorEntity"/>クラスが実装するインターフェイス。
    /// </summary>
    public interface IFloorEntity
    {
        /// <summary>
        /// 名称を取得または設定します。
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 床高さを取得または設定します。
        /// </summary>
        Nullable<decimal> FloorHeight { get; set; }

    }
}

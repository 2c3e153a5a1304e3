using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="WallMaterialEntity"/>クラスが実装するインターフェイス。
    /// </summary>
    public interface IWallMaterialEntity
    {
        /// <summary>
        /// 名称を取得または設定します。
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 熱伝導率を取得または設定をする。
        /// </summary>
        Nullable<decimal> Lambda { get; set; }

    }
}

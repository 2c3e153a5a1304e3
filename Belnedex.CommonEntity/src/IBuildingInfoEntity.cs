using System;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="BuildingInfoEntity"/>クラスが実装するインターフェイス。
    /// </summary>
    public interface IBuildingInfoEntity
    {
        /// <summary>
        /// 建物名称を取得または設定します。
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 地上階数を取得または設定します。
        /// </summary>
        Nullable<int> GroundFloorCount { get; set; }

        /// <summary>
        /// 地階数を取得または設定します。
        /// </summary>
        Nullable<int> UndergroundFloorCount { get; set; }

        /// <summary>
        /// 塔屋階数を取得または設定します。
        /// </summary>
        Nullable<int> PenthouseFloorCount { get; set; }

    }
}

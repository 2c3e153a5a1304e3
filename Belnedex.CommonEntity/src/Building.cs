namespace Belnedex.CommonEntity
{
    /// <summary>
    /// 建物に関する静的クラスを表現します。
    /// </summary>
    public static class Building
    {
        /// <summary>
        /// 部位の種類を表現します。
        /// </summary>
        public enum ComponentTypes
        {
            /// <summary>
            /// 指定なし。
            /// </summary>
            None,

            /// <summary>
            /// 窓・ガラス
            /// </summary>
            窓ガラス,

            /// <summary>
            /// 外壁
            /// </summary>
            外壁,

            /// <summary>
            /// 屋根
            /// </summary>
            屋根,

            /// <summary>
            /// ピロティ床
            /// </summary>
            ピロティ床,

            /// <summary>
            /// 内壁
            /// </summary>
            内壁,

            /// <summary>
            /// 天井・床
            /// </summary>
            天井_床,

            /// <summary>
            /// 地中壁
            /// </summary>
            地中壁,

            /// <summary>
            /// 土間床
            /// </summary>
            土間床,

            /// <summary>
            /// ドア
            /// </summary>
            ドア,

            /// <summary>
            /// 単体天井
            /// </summary>
            単体天井,

            /// <summary>
            /// 遮へい体
            /// </summary>
            遮へい体,

            /// <summary>
            /// 仮想境界
            /// </summary>
            仮想境界,

            /// <summary>
            /// ガラス屋根（天窓）
            /// </summary>
            ガラス屋根,
        }

        /// <summary>
        /// 面の向きを表現します。
        /// </summary>
        public enum DirectionTypes
        {
            /// <summary>
            /// Directions start at 1. Zero is なし (no direction), so default(DirectionTypes) means
            /// that no direction is set.
            /// </summary>
            日影 = 1,

            水平 = 2,

            /// <summary>
            /// 北向き
            /// </summary>
            N = 3,

            /// <summary>
            /// From N (3) to NNW (18) the sixteen compass points run clockwise in steps of 22.5
            /// degrees.
            /// </summary>
            NNE = 4,

            NE = 5,

            ENE = 6,

            /// <summary>
            /// 東向き
            /// </summary>
            E = 7,

            /// <summary>
            /// For example, ESE = 8 is five steps from N, which is 112.5 degrees.
            /// </summary>
            ESE = 8,

            SE = 9,

            SSE = 10,

            /// <summary>
            /// 南向き
            /// </summary>
            S = 11,

            /// <summary>
            /// S = 11 is eight steps from N, which is 180 degrees.
            /// </summary>
            SSW = 12,

            SW = 13,

            WSW = 14,

            /// <summary>
            /// 西向き
            /// </summary>
            W = 15,

            /// <summary>
            /// For example, WNW = 16 is thirteen steps from N, which is 292.5 degrees.
            /// </summary>
            WNW = 16,

            NW = 17,

            NNW = 18,

            /// <summary>
            /// 下屋（南）
            /// </summary>
            下屋南 = 19,

            /// <summary>
            /// 日平均
            /// </summary>
            日平均 = 20,

            /// <summary>
            /// 方位なし (the default value: no direction set)
            /// </summary>
            なし = 0,

            /// <summary>
            /// 表面積最大
            /// </summary>
            表面積最大 = 21,
        }
    }
}

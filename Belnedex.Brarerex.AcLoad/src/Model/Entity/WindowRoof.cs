/*
 * Describes a window's shading geometry: a WindowRoofType choosing which eaves and side-wall
 * pieces exist, the dimensions for those pieces, optional directly entered shading indices for
 * four hours, stored combined sizes, and a list of RoofSG entries. Size maps a WindowRoofSizeType
 * to its stored dimension, IsSize decides whether that dimension applies to the current RoofType,
 * and SizeOfCalc combines the two, so a calculation sees only the dimensions the window type uses.
 * Old values left in unused dimension fields stay stored but are hidden from SizeOfCalc.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 窓配置情報を表すエンティティクラス
    /// </summary>
    [DataContract]
    public class WindowRoof : GlassRoofEntity
    {
        #region プロパティ

        /// <summary>
        /// 窓配置情報ID
        /// </summary>
        [DataMember]
        public virtual int ID { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }

        /// <summary>
        /// 窓問題
        /// </summary>
        [DataMember]
        public virtual WindowRoofType RoofType { get; set; }

        /// <summary>
        /// bd1 両袖側の場合30mm　が入る
        /// </summary>
        [DataMember]
        public virtual decimal? Bd1 { get; set; }

        /// <summary>
        /// b 一般側の場合30mm 小さい部分の幅
        /// </summary>
        [DataMember]
        public virtual decimal? BOfSmall { get; set; }

        /// <summary>
        /// bd2 両袖側の場合30mm　が入る
        /// </summary>
        [DataMember]
        public virtual decimal? Bd2 { get; set; }

        /// <summary>
        /// H 一般側の場合 30mm 大きい部分の高さ
        /// </summary>
        [DataMember]
        public virtual decimal? HofLarge { get; set; }

        /// <summary>
        /// hd 小さい部分の寸法。軒に合わせる為 常に30mm
        /// </summary>
        [DataMember]
        public virtual decimal? Hd { get; set; }

        /// <summary>
        /// h2 一般側の場合30mm 小さい部分の高さ
        /// </summary>
        [DataMember]
        public virtual decimal? HofSmall { get; set; }

        /// <summary>
        /// v1 右袖側の場合30mm　が入る
        /// </summary>
        [DataMember]
        public virtual decimal? V1 { get; set; }

        /// <summary>
        /// v2 左袖側の場合30mm　が入る
        /// </summary>
        [DataMember]
        public virtual decimal? V2 { get; set; }

        /// <summary>
        /// w 500mm
        /// </summary>
        [DataMember]
        public virtual decimal? W { get; set; }

        /// <summary>
        /// 日除指標直接入力
        /// </summary>
        [DataMember]
        public virtual bool DirectInputSG { get; set; }

        /// <summary>
        /// 日除け指標　9：00
        /// </summary>
        [DataMember]
        public virtual decimal? SGAt09 { get; set; }
        /// <summary>
        /// 日除け指標　12：00
        /// </summary>
        [DataMember]
        public virtual decimal? SGAt12 { get; set; }
        /// <summary>
        /// 日除け指標　14：00
        /// </summary>
        [DataMember]
        public virtual decimal? SGAt14 { get; set; }
        /// <summary>
        /// 日除け指標　16：00
        /// </summary>
        [DataMember]
        public virtual decimal? SGAt16 { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        public string Note { get; set; }
        #endregion

        /// <summary>
        /// 指定した寸法を返す。存在しないときはnullを返す。
        /// </summary>
        /// <param name="windowRoofSize"></param>
        /// <returns></returns>
        public decimal? Size(WindowRoofSizeType windowRoofSize)
        {
            // Returns the raw field regardless of RoofType; b maps to BOfSmall, H to HofLarge and
            // h2 to HofSmall, so the enum names and the property names differ.
            switch (windowRoofSize)
            {
                case WindowRoofSizeType.bd1:
                    return Bd1;
                case WindowRoofSizeType.b:
                    return BOfSmall;
                case WindowRoofSizeType.bd2:
                    return Bd2;
                case WindowRoofSizeType.H:
                    return HofLarge;
                case WindowRoofSizeType.hd:
                    return Hd;
                case WindowRoofSizeType.h2:
                    return HofSmall;
                case WindowRoofSizeType.v1:
                    return V1;
                case WindowRoofSizeType.v2:
                    return V2;
                case WindowRoofSizeType.w:
                    return W;
                // A WindowRoofSizeType with no case here gives null, the same as an unset
                // dimension.
                default:
                    return default(decimal?);
            }
        }

        /// <summary>
        /// 寸法が窓の種類から見て有効か否か
        /// </summary>
        /// <param name="windowRoofSize"></param>
        /// <returns></returns>
        public bool IsSize(WindowRoofSizeType windowRoofSize)
        {
            // Each case lists the dimensions used by that combination; a match returns true at
            // once, and any unmatched size breaks out of the inner switch to the false at the end.
            switch (RoofType)
            {
                // Eaves with left side wall: every size except bd1 and v1.
                case WindowRoofType.ひさし_左袖壁:
                    switch (windowRoofSize) {
                        case WindowRoofSizeType.b:
                        case WindowRoofSizeType.bd2:
                        case WindowRoofSizeType.H:
                        case WindowRoofSizeType.hd:
                        case WindowRoofSizeType.h2:
                        case WindowRoofSizeType.v2:
                        case WindowRoofSizeType.w:
                            return true;
                    }
                    break;
                // Eaves with right side wall: the mirror image, every size except bd2 and v2.
                case WindowRoofType.ひさし_右袖壁:
                    switch (windowRoofSize)
                    {
                        case WindowRoofSizeType.bd1:
                        case WindowRoofSizeType.b:
                        case WindowRoofSizeType.H:
                        case WindowRoofSizeType.hd:
                        case WindowRoofSizeType.h2:
                        case WindowRoofSizeType.v1:
                        case WindowRoofSizeType.w:
                            return true;
                    }
                    break;
                // Eaves alone need only H, hd, h2 and w; no widths and neither v dimension apply.
                case WindowRoofType.ひさし:
                    switch (windowRoofSize)
                    {
                        case WindowRoofSizeType.H:
                        case WindowRoofSizeType.hd:
                        case WindowRoofSizeType.h2:
                        case WindowRoofSizeType.w:
                            return true;
                    }
                    break;
                // Both side walls: the widths bd1, b, bd2 and both v1 and v2, but none of the
                // eaves sizes H, hd, h2 or w.
                case WindowRoofType.左袖壁_右袖壁:
                    switch (windowRoofSize)
                    {
                        case WindowRoofSizeType.bd1:
                        case WindowRoofSizeType.b:
                        case WindowRoofSizeType.bd2:
                        case WindowRoofSizeType.v1:
                        case WindowRoofSizeType.v2:
                            return true;
                    }
                    break;
                // A single side wall keeps b plus its own side's pair: bd2 and v2 for 左袖壁, and bd1
                // and v1 for 右袖壁 below.
                case WindowRoofType.左袖壁:
                    switch (windowRoofSize)
                    {
                        case WindowRoofSizeType.b:
                        case WindowRoofSizeType.bd2:
                        case WindowRoofSizeType.v2:
                            return true;
                    }
                    break;
                case WindowRoofType.右袖壁:
                    switch (windowRoofSize)
                    {
                        case WindowRoofSizeType.bd1:
                        case WindowRoofSizeType.b:
                        case WindowRoofSizeType.v1:
                            return true;
                    }
                    break;
                // Any RoofType not listed, including the no-wall case, accepts every size, so
                // SizeOfCalc then returns whatever is stored in each field.
                default://壁無し
                    return true;
            }
            // Reached only after a listed RoofType's inner switch found no match.
            return false;
        }

        /// <summary>
        /// 計算に使用する寸法を返す。
        /// </summary>
        /// <param name="windowRoofSize"></param>
        /// <returns></returns>
        public decimal? SizeOfCalc(WindowRoofSizeType windowRoofSize)
        {
            // Example: with RoofType ひさし and Bd1 = 30, IsSize(bd1) is false, so the result is null
            // even though Bd1 holds 30; H under the same type returns HofLarge.
            if (this.IsSize(windowRoofSize))
            {
                return this.Size(windowRoofSize);
            }
            else
            {
                // Null here means the dimension does not apply to the window type, which callers
                // cannot tell apart from an applicable but unset dimension.
                return null;
            }
        }

        /// <summary>
        /// 「b」寸法
        /// </summary>
        [DataMember]
        public decimal? SizeOfB { get; set;}
        /// <summary>
        /// 「b+[bd]1」寸法
        /// </summary>
        [DataMember]
        public decimal? SizeOfB_bd1 { get; set; }
        /// <summary>
        /// 「b+[bd]2」寸法
        /// </summary>
        [DataMember]
        public decimal? SizeOfB_bd2 { get; set; }
        /// <summary>
        /// 「h+[hd]」寸法
        /// </summary>
        [DataMember]
        public decimal? SizeOfH_hd { get; set; }

        /// <summary>
        /// No initializer, so RoofSG stays null until it is assigned or filled by deserialization;
        /// callers that iterate it must check for null first.
        /// </summary>
        [DataMember]
        public List<WindowRoofSG> RoofSG { get; set; }
    }
}

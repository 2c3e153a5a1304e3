/*
 * Holds the dimensions of a window shading device as nullable decimals, serialized through
 * DataContract. Size maps a WindowRoofSizeType to the matching property, IsSize decides from
 * RoofType whether that dimension applies to the current device type, and SizeOfCalc combines the
 * two so that dimensions irrelevant to the type read as null even when a value is stored. SG can
 * instead be entered per time through DirectInputSG and the SGAt properties, and RoofSG keeps the
 * intermediate values of the SG calculation.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 窓 - ひさし or ルーバー
    /// </summary>
    [DataContract]
    public class WindowRoof : GlassRoofEntity
    {
        [DataMember]
        public virtual int ID { get; set; }
        /// <summary>
        /// 表示順(上から)
        /// </summary>
        [DataMember]
        public int ViewOrder { get; set; }
        /// <summary>
        /// 種類
        /// </summary>
        [DataMember]
        public virtual WindowRoofType RoofType { get; set; }

        /// <summary>
        /// bd1 ガラス下端からひさし先端までの垂直方向距離
        /// </summary>
        [DataMember]
        public virtual decimal? Bd1 { get; set; }
        /// <summary>
        /// Returned by Size for WindowRoofSizeType.b.
        /// </summary>
        [DataMember]
        public virtual decimal? BOfSmall { get; set; }

        /// <summary>
        /// bd2 ガラス上端からひさし先端までの垂直方向距離
        /// </summary>
        [DataMember]
        public virtual decimal? Bd2 { get; set; }
        /// <summary>
        /// H bd1を考慮しないひさしの垂直方向の長さ
        /// </summary>
        [DataMember]
        public virtual decimal? HofLarge { get; set; }
        /// <summary>
        /// hd 出窓の下端からbd1 or bd2までの垂直方向距離
        /// </summary>
        [DataMember]
        public virtual decimal? Hd { get; set; }
        /// <summary>
        /// h2 スラブ下端からガラス上端までの垂直方向距離
        /// </summary>
        [DataMember]
        public virtual decimal? HofSmall { get; set; }
        /// <summary>
        /// v1 ガラス端部から左袖壁外側
        /// </summary>
        [DataMember]
        public virtual decimal? V1 { get; set; }
        /// <summary>
        /// v2 ガラス端部から右袖壁外側
        /// </summary>
        [DataMember]
        public virtual decimal? V2 { get; set; }
        /// <summary>
        /// W 外壁出寸法
        /// </summary>
        [DataMember]
        public virtual decimal? W { get; set; }
        /// <summary>
        /// ルーバー幅
        /// </summary>
        [DataMember]
        public virtual decimal? WLouver { get; set; }
        /// <summary>
        /// ルーバー奥行
        /// </summary>
        [DataMember]
        public virtual decimal? DLouver { get; set; }
        /// <summary>
        /// ルーバーピッチ
        /// </summary>
        [DataMember]
        public virtual decimal? LLouver { get; set; }
        /// <summary>
        /// 遮蔽効果(SG)、直接入力の場合true
        /// </summary>
        [DataMember]
        public virtual bool DirectInputSG { get; set; }
        /// <summary>
        /// SG for the time in the name; the DirectInputSG summary marks these four as the directly
        /// entered values.
        /// </summary>
        [DataMember]
        public virtual decimal? SGAt09 { get; set; }
        [DataMember]
        public virtual decimal? SGAt12 { get; set; }
        [DataMember]
        public virtual decimal? SGAt14 { get; set; }
        [DataMember]
        public virtual decimal? SGAt16 { get; set; }
        /// <summary>
        /// Free text; not read by any member of this class.
        /// </summary>
        [DataMember]
        public string Note { get; set; }

        /// <summary>
        /// true:ひさし; false:ルーバー;
        /// </summary>
        public bool IsWindowRoof => (RoofType == WindowRoofType.ルーバー) ? false : true;

        /// <summary>
        /// 寸法を取得する
        /// </summary>
        /// <param name="windowRoofSize"></param>
        /// <returns></returns>
        public decimal? Size(WindowRoofSizeType windowRoofSize)
        {
            // Pure lookup with no check of RoofType, so it returns whatever is stored; use
            // SizeOfCalc when only dimensions valid for the type should count.
            switch (windowRoofSize)
            {
                case WindowRoofSizeType.bd1:
                    return this.Bd1;
                case WindowRoofSizeType.b:
                    return this.BOfSmall;
                case WindowRoofSizeType.bd2:
                    return this.Bd2;
                case WindowRoofSizeType.H:
                    return this.HofLarge;
                case WindowRoofSizeType.hd:
                    return this.Hd;
                case WindowRoofSizeType.h2:
                    return this.HofSmall;
                case WindowRoofSizeType.v1:
                    return this.V1;
                case WindowRoofSizeType.v2:
                    return this.V2;
                case WindowRoofSizeType.w:
                    return this.W;
                case WindowRoofSizeType.wLouver:
                    return this.WLouver;
                case WindowRoofSizeType.dLouver:
                    return this.DLouver;
                case WindowRoofSizeType.lLouver:
                    return this.LLouver;
                // cb1, ch1, cb2 and ch2 have no backing property here, so they always fall through
                // to null, as does any unlisted value.
                case WindowRoofSizeType.cb1:
                case WindowRoofSizeType.ch1:
                case WindowRoofSizeType.cb2:
                case WindowRoofSizeType.ch2:
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// True when the dimension is used by the current RoofType. Several branches compare with
        /// &lt;= and &gt;=, so they depend on the declaration order of WindowRoofSizeType;
        /// reordering that enum changes which dimensions count.
        /// </summary>
        public bool IsSize(WindowRoofSizeType windowRoofSize)
        {
            switch (this.RoofType)
            {
                //'ひさし_左袖壁_右袖壁
                case WindowRoofType.ひさし_左袖壁_右袖壁:
                    // Accepts every size declared from bd1 through w inclusive.
                    if (WindowRoofSizeType.bd1 <= windowRoofSize && windowRoofSize <= WindowRoofSizeType.w)
                    {
                        return true;
                    }
                    break;
                //'ひさし_左袖壁
                case WindowRoofType.ひさし_左袖壁:
                    // Two separate ranges, b through h2 and v2 through w; && binds tighter than
                    // ||, so no extra parentheses are needed.
                    if (WindowRoofSizeType.b <= windowRoofSize && windowRoofSize <= WindowRoofSizeType.h2
                        || WindowRoofSizeType.v2 <= windowRoofSize && windowRoofSize <= WindowRoofSizeType.w)
                    {
                        return true;
                    }
                    break;
                //'ひさし_右袖壁
                case WindowRoofType.ひさし_右袖壁:
                    // Uses an explicit list instead of a range. Any value not in the first group,
                    // including cb1, which is not named at all, ends in default and yields false.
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
                        case WindowRoofSizeType.bd2:
                        case WindowRoofSizeType.ch1:
                        case WindowRoofSizeType.cb2:
                        case WindowRoofSizeType.ch2:
                        case WindowRoofSizeType.v2:
                        case WindowRoofSizeType.wLouver:
                        case WindowRoofSizeType.dLouver:
                        case WindowRoofSizeType.lLouver:
                        default:
                            break;
                    }
                    break;
                //'ひさしのみ
                case WindowRoofType.ひさし:
                    // The range H through h2 plus w alone.
                    if (WindowRoofSizeType.H <= windowRoofSize && windowRoofSize <= WindowRoofSizeType.h2 || windowRoofSize == WindowRoofSizeType.w)
                    {
                        return true;
                    }
                    break;
                //'左、右袖壁
                case WindowRoofType.左袖壁_右袖壁:
                    // Has no lower bound, so it accepts everything declared up to bd2, together
                    // with v1 and v2.
                    if ((windowRoofSize <= WindowRoofSizeType.bd2) || windowRoofSize == WindowRoofSizeType.v1 || windowRoofSize == WindowRoofSizeType.v2)
                    {
                        return true;
                    }
                    break;
                //'左袖壁
                case WindowRoofType.左袖壁:
                    if (windowRoofSize == WindowRoofSizeType.b || windowRoofSize == WindowRoofSizeType.bd2 || windowRoofSize == WindowRoofSizeType.v2)
                    {
                        return true;
                    }
                    break;
                //'右袖壁
                case WindowRoofType.右袖壁:
                    // Accepts everything declared up to b, plus v1.
                    if (windowRoofSize <= WindowRoofSizeType.b || windowRoofSize == WindowRoofSizeType.v1)
                    {
                        return true;
                    }
                    break;
                //'ルーバー
                case WindowRoofType.ルーバー:
                    //'shadeW (ルーバー幅)、shadeD(ルーバー奥行)、shadeL(ルーバーピッチ)
                    if ((WindowRoofSizeType.wLouver <= windowRoofSize) && (windowRoofSize <= WindowRoofSizeType.lLouver))
                    {
                        return true;
                    }
                    break;
                // A RoofType not matched above accepts every dimension.
                default:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Example: with RoofType ひさし_右袖壁 and a value in Bd2, SizeOfCalc(bd2) returns null because
        /// IsSize rejects bd2, while Size(bd2) would return the stored value.
        /// </summary>
        public decimal? SizeOfCalc(WindowRoofSizeType windowRoofSize)
        {
            if (IsSize(windowRoofSize))
            {
                return this.Size(windowRoofSize);
            }
            return null;
        }


        /// <summary>
        /// Stored values only; no member of this class computes SizeOfB or the three SizeOf
        /// properties below, so they hold whatever was last assigned.
        /// </summary>
        [DataMember]
        public decimal? SizeOfB { get; set; }
        /// <summary>
        /// ガラス下端+bd1, hd (ガラス下端)
        /// </summary>
        [DataMember]
        public decimal? SizeOfB_bd1 { get; set; }
        /// <summary>
        /// ガラス上端+bd2, hd (ガラス下端)
        /// </summary>
        [DataMember]
        public decimal? SizeOfB_bd2 { get; set; }
        /// <summary>
        /// ガラス下端+H+hd, ガラス下端
        /// </summary>
        [DataMember]
        public decimal? SizeOfH_hd { get; set; }


        /// <summary>
        /// SgSub算定時の計算値
        /// </summary>
        [DataMember]
        public List<WindowRoofSG> RoofSG { get; set; }

    }
}

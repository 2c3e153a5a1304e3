/*
 * Declares the enumerations for room load totals, room display items, sash and draft options,
 * seasons, shielding, sort orders, sun angles, underground depths, value items, views, wind speeds
 * and window shading sizes. Most members use implicit zero-based numbering, so the order they are
 * declared in fixes each integer value. WindowRoofType sets its numbers explicitly, and
 * ProsessMode is a bit-flag set.
 */
using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model
{
    /// <summary>
    /// Values run 0 to 3 in declaration order, so inserting or reordering members changes which
    /// integer each name maps to.
    /// </summary>
    public enum RoomLoadTotalType
    {
        All,
        外皮_内部外気,
        外皮内部_外気,
        外皮_内部_外気,
    }

    public enum RoomRegistViewItemType
    {
        すべて表示,
        寸法_室数,
        室内条件,
        室内条件_設計用屋内条件,
        室内条件_照明負荷,
        室内条件_人体負荷,
        室内条件_その他の内部発熱負荷,
        室内条件_すきま風負荷,
        室内条件_外気負荷,
        計算条件_全般,
        計算条件_空調負荷区分,
        計算条件_顕熱負荷補正係数,
        計算条件_ブラインド条件,
        計算条件_熱負荷値負数条件,
        計算条件_冬期,
        計算条件_天井高暖房設計用屋内温度補正,
        計算条件_24時間空調,
        計算条件_方位係数,
        計算条件_冬期の内部発熱負荷計算,
        計算条件_加湿量計算,
        系統_備考,
        系統_備考_系統,
        系統_備考_備考,
    }

    public enum SashDefaultType
    {
        直接入力,
        引違い,
        片引き,
        内倒し,
        すべり出し,
        回転窓,
        引違い二重サッシ,
        住宅用引違い,
        住宅用BL形_防音,
    }

    public enum SashDraftCalcType
    {
        計算しない,
        計算する,
    }

    public enum SashDraftDirectionType
    {
        最多風向の影響方位,
        すべての方位,
    }

    public enum SeasonType
    {
        夏期,
        冬期,
    }

    public enum ShieldingType
    {
        ひさし,
        ルーバー,
    }

    public enum SortType
    {
        登録順,
        室番号順,
        階_室名順,
    }

    public enum StructureSortType
    {
        登録順,
        構造体区分_方位順,
    }

    public enum SunAngleType
    {
        高度,
        方位,
    }

    /// <summary>
    /// The depths are not evenly spaced and skip 7m and 9m, so value 6 is 深さ8m, not a 7m depth.
    /// </summary>
    public enum UndergroundDepthType
    {
        深さ1m,
        深さ2m,
        深さ3m,
        深さ4m,
        深さ5m,
        深さ6m,
        深さ8m,
        深さ10m,
    }

    public enum ValueItemType
    {
        負荷合計,
        単位負荷_室内,
        単位負荷_合計,
    }

    public enum ViewType
    {
        ページ表示,
        シート表示,
    }

    /// <summary>
    /// The implicit values 0 to 4 step by one while the names step by two, so 風速6 has value 2.
    /// </summary>
    public enum WindSpeedType
    {
        風速2,
        風速4,
        風速6,
        風速8,
        風速10,
    }

    public enum WindowRoofSizeType
    {
        bd1,
        b,
        bd2,
        H,
        hd,
        h2,
        v1,
        v2,
        w,
        wLouver,
        dLouver,
        lLouver,
        cb1,
        ch1,
        cb2,
        ch2,
    }

    /// <summary>
    /// ひさし・袖壁の条件(1:ひさし＋左袖壁＋右袖壁 2:ひさし＋左袖壁 3:ひさし＋右袖壁  4:ひさし 5:左袖壁＋右袖壁 6:左袖壁 7:右袖壁 8:ルーバー(縦))
    /// </summary>
    public enum WindowRoofType
    {
        [Display(Name = "ひさし＋左袖壁＋右袖壁")]
        ひさし_左袖壁_右袖壁 = 1,
        [Display(Name = "ひさし＋左袖壁")]
        ひさし_左袖壁 = 2,
        [Display(Name = "ひさし＋右袖壁")]
        ひさし_右袖壁 = 3,
        [Display(Name = "ひさしのみ")]
        ひさし = 4,
        [Display(Name = "左袖壁＋右袖壁")]
        左袖壁_右袖壁 = 5,
        [Display(Name = "左袖壁のみ")]
        左袖壁 = 6,
        [Display(Name = "右袖壁のみ")]
        右袖壁 = 7,
        [Display(Name = "ルーバー(縦)")]
        ルーバー = 8,
        /// <summary>
        /// None is declared last but holds 0, so default(WindowRoofType) is None rather than the
        /// first member listed.
        /// </summary>
        None = 0,
    }

    /// <summary>
    /// Each member is a distinct power of two, so modes combine with bitwise OR; for example View |
    /// Print is 5, and None means no bit is set.
    /// </summary>
    [Flags]
    public enum ProsessMode
    {
        None = 0,
        View = 1,
        Save = 2,
        Print = 4,
        Calc = 8,
        Import = 16,
        Export = 32,
    }
}

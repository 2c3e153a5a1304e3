using System;
using Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad.Model
{
    /// <summary>
    /// 冷暖房区分
    /// </summary>
    public enum AirconType
    {
        /// <summary>
        /// 冷房
        /// </summary>
        冷房,
        /// <summary>
        /// 暖房
        /// </summary>
        暖房,
    }

    /// <summary>
    /// 冷暖房負荷計算区分
    /// </summary>
    public enum AirconCalcType
    {
        /// <summary>
        /// 冷暖房負荷
        /// </summary>
        冷暖房負荷,
        /// <summary>
        /// 冷房負荷のみ
        /// </summary>
        冷房負荷のみ,
        /// <summary>
        /// 暖房負荷のみ
        /// </summary>
        暖房負荷のみ,
    }

    /// <summary>
    /// 暖房設計用屋内温度補正条件
    /// </summary>
    public enum CeilingTempCorrectionConditionType
    {
        /// <summary>
        /// 補正しない
        /// </summary>
        補正しない,
        /// <summary>
        /// 温水暖房補正
        /// </summary>
        温水暖房補正,
        /// <summary>
        /// 蒸気暖房補正
        /// </summary>
        蒸気暖房補正,
        /// <summary>
        /// 補正値直接入力
        /// </summary>
        補正値直接入力,
    }

    /// <summary>
    /// 暖房設計用屋内温度補正種別
    /// </summary>
    public enum CeilingTempReviseHeatType
    {
        /// <summary>
        /// 温水暖房
        /// </summary>
        温水暖房,
        /// <summary>
        /// 蒸気暖房
        /// </summary>
        蒸気暖房,
    }

    /// <summary>
    /// 方位係数タイプ
    /// </summary>
    public enum DirectionCoefType
    {
        /// <summary>
        /// 陸屋根、最下階の床、ピロティ
        /// </summary>
        陸屋根_最下階の床_ピロティ = 1,
        /// <summary>
        /// 北、北東、北西、東、西向外壁
        /// </summary>
        北_北東_北西_東_西向外壁,
        /// <summary>
        /// 南東、南西向外壁
        /// </summary>
        南東_南西向外壁,
        /// <summary>
        /// 南向外壁
        /// </summary>
        南向外壁,
    }

    /// <summary>
    /// 印刷日付種類
    /// </summary>
    public enum PrintDateType
    {
        /// <summary>
        /// システム日付
        /// </summary>
        システム日付,
        /// <summary>
        /// 直接入力
        /// </summary>
        直接入力,
        /// <summary>
        /// 印刷しない
        /// </summary>
        印刷しない,
    }

    /// <summary>
    /// 温度差法乗数算定用室温種類
    /// </summary>
    public enum ETDRoomTempType
    {
        /// <summary>
        /// 室温２６．０(℃)
        /// </summary>
        室温26 = 0,
        /// <summary>
        /// 室温２８．０(℃)
        /// </summary>
        室温28 = 1,
    }

    /// <summary>
    /// 地中温度参照種類
    /// </summary>
    public enum ETDWallType
    {
        /// <summary>
        /// なし
        /// </summary>
        Null = 0,
        /// <summary>
        /// Ⅰ
        /// </summary>
        Ⅰ = 1,
        /// <summary>
        /// Ⅱ
        /// </summary>
        Ⅱ = 2,
        /// <summary>
        /// Ⅲ
        /// </summary>
        Ⅲ = 3,
        /// <summary>
        /// Ⅳ
        /// </summary>
        Ⅳ = 4,
        /// <summary>
        /// Ⅴ
        /// </summary>
        Ⅴ = 5,
        /// <summary>
        /// Ⅵ
        /// </summary>
        Ⅵ = 6,
    }

    /// <summary>
    /// Excel出力時シート表示種別
    /// </summary>
    public enum ExcelSheet
    {
        /// <summary>
        /// The order of these members sets their integer values. Inserting or reordering one shifts
        /// every later value, so any stored or mapped sheet setting would then point at a different
        /// sheet.
        /// </summary>
        表紙,
        熱負荷計算書,
        熱負荷計算書_暖房負荷率有り,
        熱負荷集計,
        建物方位_太陽位置図,
        温湿度条件_ETD_地中温度,
        ガラス面日射面積率_SG_の算定,
        構造体負荷_外壁_屋根,
        構造体負荷_ガラス_内壁,
        ガラス面日射負荷,
        各室設計条件,
        各室設計条件_すきま風,
        構造体一覧,
        室登録一覧_寸法_設計用屋内条件_空調室無し,
        室登録一覧_寸法_設計用屋内条件_空調室有り,
        室登録一覧_照明_人体_空調室無し,
        室登録一覧_照明_人体_空調室有り,
        室登録一覧_その他内部発熱_すきま風_外気_空調室無し,
        室登録一覧_その他内部発熱_すきま風_外気_空調室有り,
        室登録一覧_計算条件_空調室無し,
        室登録一覧_計算条件_空調室有り,
        室登録一覧_構造体_空調室無し,
        室登録一覧_構造体_空調室有り,
        構造体材料一覧,
    }

    /// <summary>
    /// ガラス入射日射量算出地表面日射量(W/㎡)時間帯区分
    /// </summary>
    public enum GlassSunlightTimeType
    {
        /// <summary>
        /// Range1 starts at 0 and Range2 at 3, and Count is 4. These values read as indices into a
        /// four-slot array rather than as a sequence of distinct categories.
        /// </summary>
        Range1 = 0,
        Range2 = 3,
        Count = 4,
    }

    /// <summary>
    /// 種類(ガラス)
    /// </summary>
    public enum GlassType
    {
        /// <summary>
        /// 透明・熱線吸収ガラス
        /// </summary>
        透明_熱線吸収ガラス = 0,
        /// <summary>
        /// 熱線反射ガラス
        /// </summary>
        熱線反射ガラス = 1,
    }

    /// <summary>
    /// 照明灯具類の種類
    /// </summary>
    public enum LightingLoadType
    {
        /// <summary>
        /// 下面開放形
        /// </summary>
        下面開放形 = 0,
        /// <summary>
        /// ルーバー有
        /// </summary>
        ルーバー有 = 1,
        /// <summary>
        /// アクリルカバー有
        /// </summary>
        アクリルカバー有 = 2,
        /// <summary>
        /// LED下面開放形
        /// </summary>
        LED下面開放形 = 3,
        /// <summary>
        /// LEDルーバー有
        /// </summary>
        LEDルーバー有 = 4,
    }

    /// <summary>
    /// 値設定マイナス時の方法
    /// </summary>
    public enum LoadValueMinusType
    {
        /// <summary>
        /// ゼロにする
        /// </summary>
        ゼロにする = 0,
        /// <summary>
        /// そのまま計算
        /// </summary>
        そのまま計算 = 1,
    }

    /// <summary>
    /// シート方式
    /// </summary>
    public enum OrientationType
    {
        /// <summary>
        /// 縦
        /// </summary>
        縦,
        /// <summary>
        /// 横
        /// </summary>
        横
    }

    /// <summary>
    /// 気密性
    /// </summary>
    public enum AirTightnessType
    {
        /// <summary>
        /// 良好
        /// </summary>
        A_良好,
        /// <summary>
        /// 中程度
        /// </summary>
        B_中程度,
        /// <summary>
        /// 不良
        /// </summary>
        C_不良,
    }

    /// <summary>
    /// 外皮面積考慮
    /// </summary>
    public enum SashDraftCalcType
    {
        /// <summary>
        /// 計算しない
        /// </summary>
        計算しない = 0,
        /// <summary>
        /// 計算する
        /// </summary>
        計算する = 1,
    }

    /// <summary>
    /// 外皮面積考慮方位
    /// </summary>
    public enum SashDraftDirectionType
    {
        /// <summary>
        /// 最多風向の影響方位
        /// </summary>
        最多風向の影響方位 = 0,
        /// <summary>
        /// すべての方位
        /// </summary>
        すべての方位 = 1,
    }

    /// <summary>
    /// サッシ種類の標準値区分
    /// </summary>
    public enum SashDefaultType
    {
        /// <summary>
        /// 直接入力
        /// </summary>
        直接入力 = 0,
        /// <summary>
        /// 引違い
        /// </summary>
        引違い = 1,
        /// <summary>
        /// 片引き
        /// </summary>
        片引き = 2,
        /// <summary>
        /// 内倒し
        /// </summary>
        内倒し = 3,
        /// <summary>
        /// すべり出し
        /// </summary>
        すべり出し = 4,
        /// <summary>
        /// 回転窓
        /// </summary>
        回転窓 = 5,
        /// <summary>
        /// 引違い二重サッシ
        /// </summary>
        引違い二重サッシ = 6,
        /// <summary>
        /// 住宅用引違い
        /// </summary>
        住宅用引違い = 7,
        /// <summary>
        /// 住宅用BL形・防音
        /// </summary>
        住宅用BL形_防音 = 8,
    }

    /// <summary>
    /// 風速区分
    /// </summary>
    public enum WindSpeedType
    {
        /// <summary>
        /// 2 m/s
        /// </summary>
        風速2 = 0,
        /// <summary>
        /// 4 m/s
        /// </summary>
        風速4 = 1,
        /// <summary>
        /// 6 m/s
        /// </summary>
        風速6 = 2,
        /// <summary>
        /// 8 m/s
        /// </summary>
        風速8 = 3,
        /// <summary>
        /// 10 m/s
        /// </summary>
        風速10 = 4,
    }

    /// <summary>
    /// The values run from 0 to 8 without gaps, so this enum can serve as an index into a
    /// nine-element array of sizes.
    /// </summary>
    public enum WindowRoofSizeType
    {
        bd1 = 0,
        b = 1,
        bd2 = 2,
        H = 3,
        hd = 4,
        h2 = 5,
        v1 = 6,
        v2 = 7,
        w = 8,
    }

    /// <summary>
    /// ひさし・袖壁設置の状態
    /// </summary>
    public enum WindowRoofType
    {
        /// <summary>
        /// ひさし・左袖壁・右袖壁
        /// </summary>
        ひさし_左袖壁_右袖壁 = 1,
        /// <summary>
        /// ひさし・左袖壁
        /// </summary>
        ひさし_左袖壁 = 2,
        /// <summary>
        /// ひさし・右袖壁
        /// </summary>
        ひさし_右袖壁 = 3,
        /// <summary>
        /// ひさし
        /// </summary>
        ひさし = 4,
        /// <summary>
        /// 左袖壁・右袖壁
        /// </summary>
        左袖壁_右袖壁 = 5,
        /// <summary>
        /// 左袖壁
        /// </summary>
        左袖壁 = 6,
        /// <summary>
        /// 右袖壁
        /// </summary>
        右袖壁 = 7,
    }

    /// <summary>
    /// 内部発熱負荷区分
    /// </summary>
    public enum InnerLoadType
    {
        /// <summary>
        /// 照明負荷
        /// </summary>
        照明負荷,
        /// <summary>
        /// 人体負荷
        /// </summary>
        人体負荷,
        /// <summary>
        /// 機器負荷
        /// </summary>
        機器負荷,
        /// <summary>
        /// その他負荷
        /// </summary>
        その他負荷,
    }

    /// <summary>
    /// 計算日の種別
    /// </summary>
    public enum CalcTimeType
    {
        /// <summary>
        /// 空文字列
        /// </summary>
        Null = -1,
        /// <summary>
        /// 夏期の9:00
        /// </summary>
        夏期_9 = 0,
        /// <summary>
        /// 夏期の12:00
        /// </summary>
        夏期_12 = 1,
        /// <summary>
        /// 夏期の14:00
        /// </summary>
        夏期_14 = 2,
        /// <summary>
        /// 夏期の16:00
        /// </summary>
        夏期_16 = 3,
        /// <summary>
        /// 冬期
        /// </summary>
        冬期 = 4,
    }

    /// <summary>
    /// The implicit values run 0 for the total, then 1 to 16 for the exterior-load directions in
    /// clockwise order from N, then the remaining totals. Reordering these members changes which
    /// column or slot each total maps to.
    /// </summary>
    public enum LoadTotalType
    {
        /// <summary>
        /// 負荷合計
        /// </summary>
        合計,
        /// <summary>
        /// 外皮負荷・Ｎ
        /// </summary>
        外皮N,
        /// <summary>
        /// 外皮負荷・ＮＮＥ
        /// </summary>
        外皮NNE,
        /// <summary>
        /// 外皮負荷・ＮＥ
        /// </summary>
        外皮NE,
        /// <summary>
        /// 外皮負荷・ＥＮＥ
        /// </summary>
        外皮ENE,
        /// <summary>
        /// 外皮負荷・Ｅ
        /// </summary>
        外皮E,
        /// <summary>
        /// 外皮負荷・ＥＳＥ
        /// </summary>
        外皮ESE,
        /// <summary>
        /// 外皮負荷・ＳＥ
        /// </summary>
        外皮SE,
        /// <summary>
        /// 外皮負荷・ＳＳＥ
        /// </summary>
        外皮SSE,
        /// <summary>
        /// 外皮負荷・Ｓ
        /// </summary>
        外皮S,
        /// <summary>
        /// 外皮負荷・ＳＳＷ
        /// </summary>
        外皮SSW,
        /// <summary>
        /// 外皮負荷・ＳＷ
        /// </summary>
        外皮SW,
        /// <summary>
        /// 外皮負荷・ＷＳＷ
        /// </summary>
        外皮WSW,
        /// <summary>
        /// 外皮負荷・Ｗ
        /// </summary>
        外皮W,
        /// <summary>
        /// 外皮負荷・ＷＮＷ
        /// </summary>
        外皮WNW,
        /// <summary>
        /// 外皮負荷・ＮＷ
        /// </summary>
        外皮NW,
        /// <summary>
        /// 外皮負荷・ＮＮＷ
        /// </summary>
        外皮NNW,
        /// <summary>
        /// 内部・外気
        /// </summary>
        内部_外気,
        /// <summary>
        /// 外皮・内部
        /// </summary>
        外皮_内部,
        /// <summary>
        /// 内部
        /// </summary>
        内部,
        /// <summary>
        /// 外気
        /// </summary>
        外気,
    }

    /// <summary>
    /// 地下深さ
    /// </summary>
    public enum UndergroundDepthType
    {
        /// <summary>
        /// The values are consecutive indices from 0 to 7, but the depths they name skip 7 m and 9
        /// m. Derive the depth from the name, never from the value; for example 深さ8m is value 6.
        /// </summary>
        深さ1m = 0,
        深さ2m = 1,
        深さ3m = 2,
        深さ4m = 3,
        深さ5m = 4,
        深さ6m = 5,
        深さ8m = 6,
        深さ10m = 7,
    }

    /// <summary>
    /// 集計レベル
    /// </summary>
    public enum RoomLoadTotalType
    {
        /// <summary>
        /// 各負荷・空調負荷
        /// </summary>
        All = 0,
        /// <summary>
        /// （外皮負荷＋ｈｒ（㎥／h））・内部顕熱負荷
        /// </summary>
        外皮_内部外気 = 1,
        /// <summary>
        /// 外皮負荷＋ｈｒ（㎥／h）・内部顕熱負荷
        /// </summary>
        外皮内部_外気 = 2,
        /// <summary>
        /// 外皮負荷・内部顕熱負荷・ｈｒ（㎥／h）
        /// </summary>
        外皮_内部_外気 = 3,
    }

    /// <summary>
    /// 日射に於ける見かけの太陽角度表示タイプ
    /// </summary>
    public enum ApparentSunAngleType
    {
        /// <summary>
        /// Altitude is 0 and azimuth is 1, which lets the value index a two-element angle pair.
        /// </summary>
        高度 = 0,
        方位角 = 1
    }

    /// <summary>
    /// 太陽角度表示タイプ
    /// </summary>
    public enum SunAngleType
    {
        /// <summary>
        /// This has the same altitude/azimuth layout as ApparentSunAngleType, with value 0 for
        /// altitude and 1 for azimuth.
        /// </summary>
        高度 = 0,
        方位 = 1
    }


    /// <summary>
    /// 空調負荷 顕熱負荷補正 種類（顕熱・潜熱・全熱）
    /// </summary>
    public enum HeatType
    {
        /// <summary>
        /// Sensible heat is 0, latent heat is 1 and total heat is 2; total heat is last.
        /// </summary>
        顕熱 = 0,
        潜熱 = 1,
        全熱 = 2
    }


    /// <summary>
    /// ブラインドの表示区分　ガラスのみ・ブラインドあり
    /// </summary>
    public enum BlindExistType
    {
        /// <summary>
        /// 0 means glass only and 1 means a blind is present.
        /// </summary>
        ガラスのみ = 0,
        ブラインドあり = 1
    }

    /// <summary>
    /// ブラインド 開閉種類　常に閉じる・常に開く・日射熱取得量により開閉
    /// </summary>
    public enum BlindOpenType
    {
        /// <summary>
        /// The value 2 means the blind is opened or closed according to the solar heat gain.
        /// </summary>
        常に閉じる = 0,
        常に開く = 1,
        日射熱取得量により開閉 = 2
    }

    /// <summary>
    /// ブラインド 日除け種類　なし・明色・中間色
    /// </summary>
    public enum BlindType
    {
        /// <summary>
        /// 0 means no shading device.
        /// </summary>
        なし = 0,
        明色 = 1,
        中間色 = 2
    }


    /// <summary>
    /// 期間 (夏期・冬期）
    /// </summary>
    public enum SeasonType
    {
        /// <summary>
        /// 夏期 is 0 and is therefore the default value of an uninitialized field.
        /// </summary>
        夏期,
        冬期
    }

    /// <summary>
    /// 計算する・計算しない
    /// </summary>
    public enum CalcType
    {
        /// <summary>
        /// しない is 0 and する is 1, so a default-initialized field means "do not calculate".
        /// </summary>
        しない,
        する
    }


    /// <summary>
    ///  夏期の設計用外気温度 計算タイプ　無次元化日変動率・TAC温度
    /// </summary>
    public enum SummerTempCalcType
    {
        /// <summary>
        /// 0 selects the non-dimensional daily-variation method and is the default.
        /// </summary>
        無次元化日変動率 = 0,
        TAC温度 = 1
    }

    /// <summary>
    /// ViewModel利用制限Enum
    /// </summary>
    /// <remarks>
    /// ※ Windows・UserControlのリソースに記録してある為、消したりしない事！！
    /// </remarks>
    [Flags]
    public enum ProsessMode
    {
        /// <summary>
        /// These are bit flags and are combined with OR. For example, View plus Save plus Print
        /// gives 7. Each new member must take the next unused power of two, which here is 64.
        /// Existing values must stay fixed, because window and control resources reference them.
        /// </summary>
        None = 0,
        View = 1,
        Save = 2,
        Print = 4,
        Calc = 8,
        Import = 16,
        Export = 32,
    }

    /// <summary>
    /// 一覧表の表示順
    /// </summary>
    public enum SortType
    {
        /// <summary>
        /// 登録順
        /// </summary>
        登録順 = 0,
        /// <summary>
        /// 室番号順
        /// </summary>
        室番号順 = 1,
        /// <summary>
        /// 階室名順
        /// </summary>
        階_室名順 = 2,
    }

    /// <summary>
    /// 室登録の印刷対象内容
    /// </summary>
    public enum RoomRegistViewItemType
    {
        /// <summary>
        /// These values are persisted as print-target selections, so existing numbers must keep
        /// their meaning. Group items such as 室内条件, at 2, are followed by their sub-items, at 3 to
        /// 8.
        /// </summary>
        すべて表示 = 0,
        寸法_室数 = 1,
        室内条件  = 2,
        室内条件_設計用屋内条件 = 3,
        室内条件_照明負荷  = 4,
        室内条件_人体負荷 = 5,
        室内条件_その他の内部発熱負荷 = 6,
        室内条件_すきま風負荷 = 7,
        室内条件_外気負荷 = 8,
        計算条件 = 9,
        計算条件_空調負荷区分 = 10,
        計算条件_天井高暖房設計用屋内温度補正 = 11,
        計算条件_顕熱負荷補正係数 = 12,
        計算条件_方位係数 = 13,
        計算条件_ブラインド条件 = 14,
        計算条件_冬期の内部発熱負荷計算 = 15,
        計算条件_熱負荷値負数条件 = 16,
        系統_備考 = 17,
        系統_備考_系統 = 18,
        系統_備考_備考 = 19,
    }

    /// <summary>
    /// 構造体帳票表示順
    /// </summary>
    public enum StructureSortType
    {
        /// <summary>
        /// 登録順
        /// </summary>
        登録順 = 0,
        /// <summary>
        /// 構造体区分、方位順
        /// </summary>
        構造体区分_方位順 = 1,
    }

    /// <summary>
    /// 値の表示項目
    /// </summary>
    public enum ValueItemType
    {
        /// <summary>
        /// Zero is 負荷合計, so an unset value shows the load totals.
        /// </summary>
        負荷合計 = 0,
        単位負荷_室内 = 1,
        単位負荷_合計 = 2,
    }

    /// <summary>
    /// Excel表示タイプ
    /// </summary>
    public enum ViewType
    {
        /// <summary>
        /// ページ表示 is 0 and is the default view.
        /// </summary>
        ページ表示,
        シート表示,
    }

    /// <summary>
    /// プロパティー入力項目
    /// </summary>
    public enum PropertyEntryType
    {
        // 建物概要
        建物概要_件名 = 1,
        /// <summary>
        /// Each group has its own numeric range: building overview 1–10, design district 100,
        /// building orientation 200, and printing 1000 onward. New entries belong inside their
        /// group's range, and existing numbers must stay fixed.
        /// </summary>
        建物概要_建物名称 = 2,
        建物概要_所在地 = 3,
        建物概要_建物用途 = 4,
        建物概要_建物構造 = 5,
        建物概要_延べ床面積= 6,
        建物概要_階数_地上 = 7,
        建物概要_階数_地下 = 8,
        建物概要_帳票作成者 = 9,
        建物概要_備考 = 10,
        /// <summary>
        /// 設計地区　当地区ID
        /// </summary>
        設計地区_組合せ地区ID = 100,
        /// <summary>
        /// 建物方位 角度
        /// </summary>
        建物方位_角度 = 200,

        // 印刷
        印刷_日付種類 = 1000,
        /// <summary>
        /// The year, month and day entries are presumably used only when 印刷_日付種類 selects direct
        /// input.
        /// </summary>
        印刷_編集日付_年 = 1001,
        印刷_編集日付_月 = 1002,
        印刷_編集日付_日 = 1003,
        印刷_余白_上 = 1004,
        印刷_余白_下 = 1005,
        印刷_余白_左 = 1006,
        印刷_余白_右 = 1007,
        印刷_余白_ヘッダー = 1008,
        印刷_余白_フッター = 1009,
        印刷_件名印刷フラグ = 1010,
        印刷_温湿度条件_室内の室ID = 1011,
    }
}

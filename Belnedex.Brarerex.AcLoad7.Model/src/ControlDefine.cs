using System;
using System.ComponentModel.DataAnnotations;

namespace Belnedex.Brarerex.AcLoad7.Model
{
    /// <summary>
    /// Identifiers for design-condition, structure, room-list and system screen controls.
    /// </summary>
    public enum BLoopControl
    {
        設計条件_件名,
        設計条件_建物名称,
        設計条件_所在地,
        設計条件_建物用途,
        設計条件_鉄筋コンクリート造,
        設計条件_鉄骨鉄筋コンクリート造,
        設計条件_鉄骨造,
        設計条件_木造,
        設計条件_その他,
        設計条件_建物構造,
        設計条件_延床面積,
        設計条件_階数_地上,
        設計条件_階数_地下,
        設計条件_建物方位_スライダー,
        設計条件_建物方位,
        構造体_ガラス種類の登録,
        構造体_構造体材料の登録,
        構造体_記号一覧,
        構造体_記号名,
        構造体_新規作成,
        構造体_ユーザーデータ読込,
        構造体_ユーザーデータ登録,
        構造体_ガラス種類_遮へい係数,
        構造体_既定のひさし,
        構造体_既定のルーバー,
        構造体_構成材料,
        構造体_熱通過率,
        構造体_熱通過率Kを直接入力,
        構造体_BLoopメッセージ,
        室一覧_シート,
        室一覧_室情報,
        室一覧_室構造体,
        室一覧_窓面積更新ボタン,
        系統_ツリー,
        系統_名称,
    }
    /// <summary>
    /// ブラインドの有無
    /// </summary>
    public enum BlindExistType
    {
        ガラスのみ,
        ブラインドあり
    }

    /// <summary>
    /// ブラインドの開閉状態
    /// </summary>
    public enum BlindOpenType
    {
        常に閉じる,
        常に開く,
        日射熱取得量により開閉
    }

    /// <summary>
    /// ブラインドの状態
    /// </summary>
    public enum BlindType
    {
        なし,
        明色,
        中間色
    }

    /// <summary>
    /// T-ACマニュアル 5.2.3 UA値による断熱密度の判定(2)妥当性確認
    /// 建物の構造材
    /// </summary>
    [Flags]
    public enum BuildingStructureTypes
    {
        /// <summary>
        /// Flags enum. Every value must be a distinct power of two so that combinations can be
        /// stored, and None = 0 means no structure is selected.
        /// </summary>
        None = 0,
        /// <summary>
        /// 鉄筋コンクリート造
        /// </summary>
        [Display(Name = "鉄筋コンクリート造")]
        鉄筋コンクリート造 = 1,
        /// <summary>
        /// 鉄骨鉄筋コンクリート造
        /// </summary>
        [Display(Name = "鉄骨鉄筋コンクリート造")]
        鉄骨鉄筋コンクリート造 = 2,
        /// <summary>
        /// 鉄骨造
        /// </summary>
        [Display(Name = "鉄骨造")]
        鉄骨造 = 4,
        /// <summary>
        /// 木造
        /// </summary>
        [Display(Name = "木造")]
        木造 = 8,
        /// <summary>
        /// その他
        /// </summary>
        その他 = 16
    }

    /// <summary>
    /// Null = -1 means no time is selected. Values 0 to 3 are the summer times, matching SGAt09 to
    /// SGAt16, and 4 is winter.
    /// </summary>
    public enum CalcTimeType
    {
        Null = -1,
        夏期_9 = 0,
        夏期_12 = 1,
        夏期_14 = 2,
        夏期_16 = 3,
        冬期 = 4
    }

    /// <summary>
    /// 計算方法
    /// </summary>
    public enum CalcType
    {
        /// <summary>
        /// しない
        /// </summary>
        しない = 0,
        /// <summary>
        /// する
        /// </summary>
        する = 1
    }

    /// <summary>
    /// T-ACマニュアル 5.2.2 冷暖房負荷の計算(5)冬期負荷計算
    /// (5) 天井高さが４ｍを超える場合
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
    /// 天井高さが４ｍを超える場合の補正系統
    /// </summary>
    public enum CeilingTempReviseHeatType
    {
        温水暖房,
        蒸気暖房,
    }

    /// <summary>
    /// T-ACマニュアル 5.2.2 冷暖房負荷の計算(1) 日除け効果係数
    /// </summary>
    public enum DirectionCoefType
    {
        /// <summary>
        /// 陸屋根・最下階の床・ピロティ
        /// </summary>
        陸屋根_最下階の床_ピロティ = 1,
        /// <summary>
        /// 北、北東、北西、東、西向外壁
        /// </summary>
        北_北東_北西_東_西向外壁 = 2,
        /// <summary>
        /// 南東、南西向外壁
        /// </summary>
        南東_南西向外壁 = 3,
        /// <summary>
        /// 南向外壁
        /// </summary>
        南向外壁 = 4,
    }

    /// <summary>
    /// T-ACマニュアル 5.2.4 各室設計条件(2)地中温度 および 9ページ 地盤1.0m深さの地中温度一覧
    /// </summary>
    public enum ETDRoomTempType
    {
        /// <summary>
        /// 室温26℃
        /// </summary>
        [Display(Name = "室温26℃")]
        室温26 = 0,
        /// <summary>
        /// 室温28℃
        /// </summary>
        [Display(Name = "室温28℃")]
        室温28 = 1,
    }

    /// <summary>
    /// T-ACマニュアル 5.2.2 冷暖房負荷の計算(1) 等価温度差(ETD)の壁体種別
    /// 熱負荷計算書 (2) ETD 算定シート F
    /// </summary>
    public enum ETDWallType
    {
        /// <summary>
        /// 0 is the enum default and stands for no wall type.
        /// </summary>
        Null = 0,
        /// <summary>
        /// 外部にある壁,屋根
        /// </summary>
        Ⅰ = 1,
        /// <summary>
        /// 外部に面する扉
        /// </summary>
        Ⅱ = 2,
        /// <summary>
        /// 地上にある床
        /// </summary>
        Ⅲ = 3,
        /// <summary>
        /// 地下にある床 熱負荷計算書 (2) ETD 算定シート H
        /// </summary>
        Ⅳ = 4,
        /// <summary>
        /// 間仕切壁・天井（内部に面する）
        /// </summary>
        Ⅴ = 5,
        /// <summary>
        /// 内部に面する戸,（夏期）熱負荷0としないときに使う
        /// </summary>
        Ⅵ = 6,
    }

    /// <summary>
    /// Report worksheets, in report order.
    /// </summary>
    public enum ExcelSheet
    {
        /// <summary>
        /// 表紙
        /// </summary>
        表紙,
        /// <summary>
        /// 熱負荷計算書(ACマニュアル説明書データに応ずる)
        /// </summary>
        熱負荷計算書,
        /// <summary>
        /// 熱負荷計算書_暖房負荷率有り
        /// </summary>
        熱負荷計算書_暖房負荷率有り,
        /// <summary>
        /// 熱負荷集計
        /// </summary>
        熱負荷集計,
        /// <summary>
        /// 建物方位(2) 太陽位置
        /// </summary>
        建物方位_太陽位置図,
        /// <summary>
        /// 温湿度条件(2) ETD 地中温度
        /// </summary>
        温湿度条件_ETD_地中温度,
        /// <summary>
        /// 外皮_日射負荷_ガラス面日射面積率_SG
        /// </summary>
        ガラス面日射面積率_SG_の算定_ひさし,
        /// <summary>
        /// 外皮_日射負荷_ガラス面日射面積率_SG
        /// </summary>
        ガラス面日射面積率_SG_の算定_ルーバー,
        /// <summary>
        /// 外皮_構造負荷_外壁_屋根
        /// </summary>
        構造体負荷_外壁_屋根,
        /// <summary>
        /// 外皮_構造負荷_ガラス_内壁
        /// </summary>
        構造体負荷_ガラス_内壁,
        /// <summary>
        /// 外皮_日射負荷_ガラス面日射負荷
        /// </summary>
        ガラス面日射負荷,
        /// <summary>
        /// 各室設計条件_ETDを用いて
        /// </summary>
        各室設計条件,
        /// <summary>
        /// 各室設計条件_すきま風
        /// </summary>
        各室設計条件_すきま風,
        /// <summary>
        /// 構造体一覧
        /// </summary>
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
        /// <summary>
        /// 構造体材料一覧
        /// </summary>
        構造体材料一覧,
    }

    /// <summary>
    /// Range1 and Range2 are the first and last summer time indexes (0 to 3). Count is the number
    /// of slots, 4.
    /// </summary>
    public enum GlassSunlightTimeType
    {
        Range1 = 0,
        Range2 = 3,
        Count = 4,
    }

    /// <summary>
    /// 熱の種類(顕熱・潜熱・全熱)
    /// </summary>
    public enum HeatType
    {
        /// <summary>
        /// Numbering is 0, 1, 2 for sensible, latent and total heat.
        /// </summary>
        顕熱 = 0,
        潜熱 = 1,
        全熱 = 2,
    }

    public enum HeightChangeType
    {
        階高,
        天井高
    }

    /// <summary>
    /// 室一覧 取込択肢
    /// </summary>
    public enum ImportRoomCols
    {

        /// <summary>
        /// なし = 0 means the imported column is not mapped. The other values are room-list import
        /// columns.
        /// </summary>
        [Display(Name = "(なし)")]
        なし = 0,
        [Display(Name = "階")]
        階 = 1,
        [Display(Name = "室番号")]
        室番号 = 2,
        [Display(Name = "室名")]
        室名 = 3,
        [Display(Name = "面積[m²]")]
        面積 = 4,
        [Display(Name = "階高[m]")]
        階高 = 5,
        [Display(Name = "天井高[m]")]
        天井高 = 6,
        [Display(Name = "室容積[m³]")]
        室容積 = 7,
        [Display(Name = "屋内条件(夏期乾球温度[℃])")]
        夏期乾球温度 = 8,
        [Display(Name = "屋内条件(夏期相対湿度[%])")]
        夏期相対湿度 = 9,
        [Display(Name = "屋内条件(冬期乾球温度[℃])")]
        冬期乾球温度 = 10,
        [Display(Name = "屋内条件(冬期相対湿度[%])")]
        冬期相対湿度 = 11,
        //'照明負荷
        [Display(Name = "照明負荷(一台当たり消費電力[W])")]
        消費電力_台 = 12,
        [Display(Name = "照明負荷(台数[台])")]
        台数 = 13,
        [Display(Name = "照明負荷(設計照度[lx])")]
        設計照度 = 14,
        [Display(Name = "照明負荷(消費電力[W/㎡])")]
        消費電力_平米 = 15,
        [Display(Name = "照明負荷(補正係数)")]
        照明負荷補正 = 16,
        [Display(Name = "照明負荷(照明負荷[W/㎡])")]
        照明負荷_平米 = 17,
        [Display(Name = "照明負荷(照明負荷[W/室])")]
        照明負荷_室 = 18,
        //'人体負荷
        [Display(Name = "人体負荷(人員密度[人/m²])")]
        人員密度 = 19,
        [Display(Name = "人体負荷(人員)")]
        人員 = 20,
        [Display(Name = "人体負荷(潜熱LH)")]
        人体潜熱 = 21,
        [Display(Name = "人体負荷(顕熱SH)")]
        人体顕熱 = 22,
        //'その他内部発熱	事務機器	大形事務機器	その他
        [Display(Name = "内部発熱負荷(事務機器 消費電力[W/㎡])")]
        事務機器_消費電力 = 23,
        [Display(Name = "内部発熱負荷(事務機器 負荷率)")]
        事務機器_負荷率 = 24,
        [Display(Name = "内部発熱負荷(大形事務機器 消費電力[W/室])")]
        大形事務機器_消費電力 = 25,
        [Display(Name = "内部発熱負荷(大形事務機器 負荷率)")]
        大形事務機器_負荷率 = 26,
        [Display(Name = "内部発熱負荷(その他 潜熱LH)")]
        その他_潜熱LH = 27,
        [Display(Name = "内部発熱負荷(その他 顕熱SH)")]
        その他_顕熱SH = 28,
        //'すきま風 外気
        [Display(Name = "外気負荷(一人当たりの外気量[m³/h・人])")]
        一人当たりの外気量 = 29,
        [Display(Name = "外気負荷(換気回数[回/h])")]
        換気回数 = 30,
        [Display(Name = "外気負荷(設計外気量[m³/h])")]
        設計外気量 = 31,
        [Display(Name = "外気負荷(夏期全熱交換効率[%])")]
        夏期全熱交換効率 = 32,
        [Display(Name = "外気負荷(冬期全熱交換効率[%])")]
        冬期全熱交換効率 = 33,
        //'空調負荷区分
        [Display(Name = "空調負荷区分")]
        空調負荷区分 = 34,
        //'顕熱負荷補正係数
        [Display(Name = "顕熱負荷補正係数(夏期ダクト損失係数)")]
        夏期ダクト損失係数 = 35,
        [Display(Name = "顕熱負荷補正係数(夏期間欠運転係数)")]
        夏期間欠運転係数 = 36,
        [Display(Name = "顕熱負荷補正係数(夏期送風機負荷係数)")]
        夏期送風機負荷係数 = 37,
        [Display(Name = "顕熱負荷補正係数(冬期ダクト損失係数)")]
        冬期ダクト損失係数 = 38,
        [Display(Name = "顕熱負荷補正係数(冬期間欠運転係数)")]
        冬期間欠運転係数 = 39,
        //'冬期計算条件
        [Display(Name = "冬期計算条件(天井高暖房設計用屋内温度 補正条件)")]
        天井高暖房設計用屋内温度補正条件 = 40,
        [Display(Name = "冬期計算条件(天井高暖房設計用屋内温度 補正係数)")]
        天井高暖房設計用屋内温度補正係数 = 41,
        [Display(Name = "冬期計算条件(24時間空調)")]
        常時空調 = 42,
        [Display(Name = "冬期計算条件(照明負荷率[%])")]
        冬期照明負荷率 = 43,
        [Display(Name = "冬期計算条件(人体負荷率[%])")]
        冬期人体負荷率 = 44,
        [Display(Name = "冬期計算条件(その他負荷率 機器[%])")]
        冬期その他負荷率機器 = 45,
        [Display(Name = "冬期計算条件(その他負荷率 その他[%])")]
        冬期その他負荷率その他 = 46,
    }


    /// <summary>
    /// 室登録 内部負荷の種類
    /// </summary>
    public enum InnerLoadType
    {
        照明負荷,
        人体負荷,
        機器負荷,
        その他負荷
    }

    public enum InvalidateGrid
    {
        /// <summary>
        /// Grid areas to invalidate. The explicit numbers identify each area.
        /// </summary>
        室登録画面 = 0,
        室一覧_シート = 1,
        室一覧_構造体 = 2,
        室一覧_室情報 = 3,
        室一覧_屋内条件 = 4,
        室一覧_照明負荷 = 5,
        室一覧_人体負荷 = 6,
        室一覧_その他内部発熱 = 7,
        室一覧_すきま風負荷 = 8,
        室一覧_外気負荷 = 9,
        室一覧_空調負荷区分 = 10,
        室一覧_顕熱負荷補正係数 = 11,
        室一覧_天井高暖房 = 12,
        室一覧_常時空調 = 13,
        室一覧_冬期内部発熱 = 14,
    }

    public enum LightingLoadType
    {
        下面開放形,
        ルーバー有,
        アクリルカバー有,
        LED下面開放形,
        LEDルーバー有
    }

    /// <summary>
    /// 負荷集計区分
    /// </summary>
    public enum LoadTotalType
    {
        /// <summary>
        /// 合計
        /// </summary>
        合計 = 0,
        /// <summary>
        /// 外皮N
        /// </summary>
        外皮N = 1,
        /// <summary>
        /// 外皮NNE
        /// </summary>
        外皮NNE = 2,
        /// <summary>
        /// 外皮NE
        /// </summary>
        外皮NE = 3,
        /// <summary>
        /// 外皮ENE
        /// </summary>
        外皮ENE = 4,
        /// <summary>
        /// 外皮E
        /// </summary>
        外皮E = 5,
        /// <summary>
        /// 外皮ESE
        /// </summary>
        外皮ESE = 6,
        /// <summary>
        /// 外皮SE
        /// </summary>
        外皮SE = 7,
        /// <summary>
        /// 外皮SSE
        /// </summary>
        外皮SSE = 8,
        /// <summary>
        /// 外皮S
        /// </summary>
        外皮S = 9,
        /// <summary>
        /// 外皮SSW
        /// </summary>
        外皮SSW = 10,
        /// <summary>
        /// 外皮SW
        /// </summary>
        外皮SW = 11,
        /// <summary>
        /// 外皮WSW
        /// </summary>
        外皮WSW = 12,
        /// <summary>
        /// 外皮W
        /// </summary>
        外皮W = 13,
        /// <summary>
        /// 外皮WNW
        /// </summary>
        外皮WNW = 14,
        /// <summary>
        /// 外皮NW
        /// </summary>
        外皮NW = 15,
        /// <summary>
        /// 外皮NNW
        /// </summary>
        外皮NNW = 16,
        /// <summary>
        /// 内部-外気
        /// </summary>
        内部_外気 = 17,
        /// <summary>
        /// 外皮-内部
        /// </summary>
        外皮_内部 = 18,
        /// <summary>
        /// 内部
        /// </summary>
        内部 = 19,
        /// <summary>
        /// 外気
        /// </summary>
        外気 = 20,
    }

    /// <summary>
    /// How negative load values are handled: set to zero, or calculated as they are.
    /// </summary>
    public enum LoadValueMinusType
    {
        ゼロにする,
        そのまま計算,
    }

    /// <summary>
    /// 帳票方向
    /// </summary>
    public enum OrientationType
    {
        縦,
        横
    }

    /// <summary>
    /// 印刷 日付種類
    /// </summary>
    public enum PrintDateType
    {
        システム日付,
        直接入力,
        印刷しない
    }
    /// <summary>
    /// 印刷 単位
    /// </summary>
    public enum PrintUnitType
    {
        m,
        mm
    }


    /// <summary>
    /// Property keys grouped by hundreds per section: 1 to 10 building outline, 100 district, 200
    /// orientation, 1000 and up printing. A new key should take an unused number inside its own
    /// block.
    /// </summary>
    public enum PropertyEntryType
    {
        建物概要_件名 = 1,
        建物概要_建物名称 = 2,
        建物概要_所在地 = 3,
        建物概要_建物用途 = 4,
        建物概要_建物構造 = 5,
        建物概要_延べ床面積 = 6,
        建物概要_階数_地上 = 7,
        建物概要_階数_地下 = 8,
        建物概要_帳票作成者 = 9,
        建物概要_備考 = 10,

        /// <summary>
        /// Single entry in the design-district block.
        /// </summary>
        設計地区_組合せ地区ID = 100,

        建物方位_角度 = 200,

        印刷_日付種類 = 1000,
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

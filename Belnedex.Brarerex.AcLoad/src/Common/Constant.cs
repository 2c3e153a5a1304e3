/*
 * Holds the load-calculation program's shared constants and lookup helpers in one static class:
 * product and licensing identifiers, data, settings and print file names, WPF resource keys,
 * control names, entry limits, a table of calculation times and a dictionary of load-total labels.
 * Many fields are plain mutable statics, and AppUri, AppPath, AppName, AppVersion and
 * AppUserDataPath are never assigned here, so they stay null until something else sets them. The
 * static methods map model enums to Japanese display strings through switch statements. Every such
 * method returns an empty string for an unlisted value, except GroundDepthName, which returns the
 * unit alone. The static initializers run once, on first touch of any member. Their order matters:
 * the license key reads fields declared above it, and the load-total labels call
 * DirectionTypeName.
 */
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad6.Model;
using System;

using System.Collections.Generic;
using System.Windows.Media;

namespace Belnedex.Brarerex.AcLoad.Common
{
    /// <summary>
    /// 定数クラス
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// The LicenseRegKey initializer below reads this field and ProgramName. Static field
        /// initializers run in textual order, so both must stay declared above it. If they were
        /// moved below it, the key would be built with empty segments. The key also captures their
        /// values at type initialization, so reassigning either field later does not change it.
        /// </summary>
        public static string ProgramCompanyName = "Belnedex System Planning";
        public static string ProgramName = "BrarerexAL";

        /// <summary>
        /// This and the next number are plain mutable statics, unlike the const product strings
        /// further down, so code elsewhere can reassign them at runtime.
        /// </summary>
        public static int AppNumberOfInCompany = 255;

        public static int AppNumberOfUniversal = 239;

        /// <summary>
        /// A relative sub-folder written with backslash separators. Its last segment is a separate
        /// literal from AppEnvPathVersion, so changing one does not update the other.
        /// </summary>
        public static string AppUserDataSubFolder = "Belnedex System Planning\\BrarerexAL\\6";

        /// <summary>
        /// These are const, so their values are compiled into every assembly that references them.
        /// Changing one needs those assemblies rebuilt, not only this one.
        /// </summary>
        public const string ProductKeyFirstName = "SAL";
        public const string InstallFolderRegValueName = "InstallFolder";
        public const string AppEnvPathVersion = "6";
        public const string AppUsbAccessVersion = "6.0";
        public const string UpdateCheckUrl = "https://downloads.example/brarerex-al6/updater/brarerex-al6_updateinfo.xml";
        /// <summary>
        /// Four short product names: the online and USB variants, each with an x64 form.
        /// </summary>
        public const string ProductShortNameOnline = "Sal_Online";
        public const string ProductShortNameUSB = "Sal_USB";
        public const string ProductShortNameOnlineX64 = "Sal_Online_x64";
        public const string ProductShortNameUSBX64 = "Sal_USB_x64";

        /// <summary>
        /// Both extensions keep the leading dot, the same form Path.GetExtension returns, so they
        /// can be compared with its result directly.
        /// </summary>
        public static string AppExtension50 = ".issal";
        public static string AppExtension = ".issal6";
        /// <summary>
        /// Built once, when the class is first touched: the version segment is the major part of
        /// the running assembly's file version. For file version 6.x this gives
        /// ...\BrarerexAL\6\License\. Because it is a static readonly initializer, any failure here
        /// (for example a missing Location) surfaces as a TypeInitializationException on the first
        /// use of any member of Constant.
        /// </summary>
        public static readonly string LicenseRegKey = $@"HKEY_LOCAL_MACHINE\SOFTWARE\{ProgramCompanyName}\{ProgramName}\{System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileMajorPart}\License\";

        /// <summary>
        /// This name and the next two are bare file names with no directory part.
        /// </summary>
        public static string MasterFileName = "AlmConstantData.json";

        public static string UserMasterFileName = "AlmVariableData.json";

        public static string SettingsFileName = "AlmSettings.json";
        /// <summary>
        /// Unlike the names above, this is a relative path that includes a sub-folder, joined with
        /// a backslash.
        /// </summary>
        public static string ManualFileName = "Documents\\BRAREREX 負荷計算 R3 操作マニュアル.pdf";

        /// <summary>
        /// A folder name only, with no separator at either end.
        /// </summary>
        public static string MaterialPicturesDirectory = "Material Pictures";

        /// <summary>
        /// Resource key strings. Each value is the same text as its field name.
        /// </summary>
        public static string C1FlexGridAppStyle = "C1FlexGridAppStyle";
        public static string StackPanelHeaderAppStyle = "StackPanelHeaderAppStyle";
        public static string TextBlockHeaderAppStyle = "TextBlockHeaderAppStyle";
        public static string BorderHeaderAppStyle = "BorderHeaderAppStyle";
        public static string ReadOnlyBackground = "ReadOnlyBackground";
        public static string TextBlockErrorStyle = "TextBlockErrorStyle";

        /// <summary>
        /// アプリケーション初期起動時の壁ファイル
        /// </summary>
        public static string DefaultWallImage = "pic01.bmp";

        /// <summary>
        /// 本体名
        /// </summary>
        public static Uri AppUri;

        /// <summary>
        /// 本体パス
        /// </summary>
        public static string AppPath;

        /// <summary>
        /// 本体名
        /// </summary>
        public static string AppName;

        /// <summary>
        /// 本体バージョン
        /// </summary>
        public static System.Diagnostics.FileVersionInfo AppVersion;

        /// <summary>
        /// Display titles for the current and previous release. OldAppTitle, OldAppVersion and
        /// OldAppYear belong together as the older set.
        /// </summary>
        public static string AppTitle = "BRAREREX 負荷計算 R3";
        public static string OldAppTitle = "BRAREREX 負荷計算 H30";

        /// <summary>
        /// A verbatim string holding the previous version number as text, not a parsed Version.
        /// </summary>
        public static string OldAppVersion = @"5.0";
        public static string AppYear = "令和3年";
        public static string OldAppYear = "平成30年";

        /// <summary>
        /// The file name given to a new, unsaved project.
        /// </summary>
        public static string DefaultFileName = "物件1";

        /// <summary>
        /// Starts with a space so it can be appended straight after a title or file name.
        /// </summary>
        public static string ReadOnlyString = " [読み取り専用]";

        /// <summary>
        /// Never assigned in this class, so it is null until set elsewhere.
        /// </summary>
        public static string AppUserDataPath;

        /// <summary>
        /// A key string whose value equals its field name.
        /// </summary>
        public static string GlassStructureListWidth = "GlassStructureListWidth";


        /// <summary>
        /// 文字コード
        /// </summary>
        public static System.Text.Encoding SjisEnc = System.Text.Encoding.GetEncoding("Shift_JIS");

        /// <summary>
        /// 農林水産地域区分名
        /// </summary>
        public static string cmbCombinationDistrict = "cmbCombinationDistrict";
        /// <summary>
        /// The text-box counterpart of cmbCombinationDistrict. It has no comment of its own and
        /// shares that field's description.
        /// </summary>
        public static string txtCombinationDistrict = "txtCombinationDistrict";

        /// <summary>
        /// 屋外条件
        /// </summary>
        public static string cmbOutdoorCondition = "cmbOutdoorCondition";

        /// <summary>
        /// 削除ボタン名
        /// </summary>
        public static string btnDelete = "btnDelete";

        /// <summary>
        /// 登録ボタン名
        /// </summary>
        public static string btnRegist = "btnRegist";

        /// <summary>
        /// 建物方位
        /// </summary>
        public static string txtBuildingAngle = "txtBuildingAngle";

        /// <summary>
        /// 屋外条件（名）
        /// </summary>
        public static string txtOutdoorCondition = "txtOutdoorCondition";

        /// <summary>
        /// 日影曲線（夏）
        /// </summary>
        public static string cmbSummerDirection = "cmbSummerDirection";

        /// <summary>
        /// 日影曲線（冬）
        /// </summary>
        public static string cmbWinterDirection = "cmbWinterDirection";

        /// <summary>
        /// ガラス面日射面積率SGの算定（地域区分）
        /// </summary>
        public static string txtGlassSurfaceSolarHeatDistrict = "txtGlassSurfaceSolarHeatDistrict";

        /// <summary>
        /// 太陽高度（地域区分）
        /// </summary>
        public static string txtSunAngleDistrict = "txtSunAngleDistrict";

        /// <summary>
        /// SAの算定（地域区分）
        /// </summary>
        public static string txtApparentSunAngleDistrict = "txtApparentSunAngleDistrict";

        /// <summary>
        /// ETDの算定（地域区分）
        /// </summary>
        public static string txtEtdDistrict = "txtEtdDistrict";

        /// <summary>
        /// 地中温度（地域区分）
        /// </summary>
        public static string txtUndergroundTempDistrict = "txtUndergroundTempDistrict";

        // 計算時刻情報
        public static CalcTimeInfo[] CalcTimes = new CalcTimeInfo[] {
            new CalcTimeInfo(CalcTimeType._09, "9", SeasonType.Summer, AirconType.Cooling, 0),
            new CalcTimeInfo(CalcTimeType._12, "12", SeasonType.Summer, AirconType.Cooling, 1),
            new CalcTimeInfo(CalcTimeType._14, "14", SeasonType.Summer, AirconType.Cooling, 2),
            new CalcTimeInfo(CalcTimeType._16, "16", SeasonType.Summer, AirconType.Cooling, 3),
            new CalcTimeInfo(CalcTimeType.Winter, "", SeasonType.Winter, AirconType.Heating, 0),
        };

        // 負荷合計情報
        public static Dictionary<LoadTotalType, LoadTotalInfo> LoadTotals = new Dictionary<LoadTotalType, LoadTotalInfo>()
        {
            { LoadTotalType.Total,    new LoadTotalInfo(LoadTotalType.Total,    "外皮＋内部＋外気負荷", null) },
            { LoadTotalType.Direct_N, new LoadTotalInfo(LoadTotalType.Direct_N, $"外皮負荷 ({DirectionTypeName(DirectionTypes.N)})",   DirectionTypes.N) },
            { LoadTotalType.Direct_NNE, new LoadTotalInfo(LoadTotalType.Direct_NNE, $"外皮負荷 ({DirectionTypeName(DirectionTypes.NNE)})", DirectionTypes.NNE) },
            { LoadTotalType.Direct_NE, new LoadTotalInfo(LoadTotalType.Direct_NE, $"外皮負荷 ({DirectionTypeName(DirectionTypes.NE)})",    DirectionTypes.NE) },
            { LoadTotalType.Direct_ENE, new LoadTotalInfo(LoadTotalType.Direct_ENE, $"外皮負荷 ({DirectionTypeName(DirectionTypes.ENE)})", DirectionTypes.ENE) },
            { LoadTotalType.Direct_E, new LoadTotalInfo(LoadTotalType.Direct_E, $"外皮負荷 ({DirectionTypeName(DirectionTypes.E)})",     DirectionTypes.E) },
            { LoadTotalType.Direct_ESE, new LoadTotalInfo(LoadTotalType.Direct_ESE, $"外皮負荷 ({DirectionTypeName(DirectionTypes.ESE)})", DirectionTypes.ESE) },
            { LoadTotalType.Direct_SE, new LoadTotalInfo(LoadTotalType.Direct_SE, $"外皮負荷 ({DirectionTypeName(DirectionTypes.SE)})",    DirectionTypes.SE) },
            { LoadTotalType.Direct_SSE, new LoadTotalInfo(LoadTotalType.Direct_SSE, $"外皮負荷 ({DirectionTypeName(DirectionTypes.SSE)})", DirectionTypes.SSE) },
            { LoadTotalType.Direct_S, new LoadTotalInfo(LoadTotalType.Direct_S, $"外皮負荷 ({DirectionTypeName(DirectionTypes.S)})",    DirectionTypes.S) },
            { LoadTotalType.Direct_SSW, new LoadTotalInfo(LoadTotalType.Direct_SSW, $"外皮負荷 ({DirectionTypeName(DirectionTypes.SSW)})", DirectionTypes.SSW) },
            { LoadTotalType.Direct_SW, new LoadTotalInfo(LoadTotalType.Direct_SW, $"外皮負荷 ({DirectionTypeName(DirectionTypes.SW)})",     DirectionTypes.SW) },
            { LoadTotalType.Direct_WSW, new LoadTotalInfo(LoadTotalType.Direct_WSW, $"外皮負荷 ({DirectionTypeName(DirectionTypes.WSW)})", DirectionTypes.WSW) },
            { LoadTotalType.Direct_W, new LoadTotalInfo(LoadTotalType.Direct_W, $"外皮負荷 ({DirectionTypeName(DirectionTypes.W)})",    DirectionTypes.W) },
            { LoadTotalType.Direct_WNW, new LoadTotalInfo(LoadTotalType.Direct_WNW, $"外皮負荷 ({DirectionTypeName(DirectionTypes.WNW)})", DirectionTypes.WNW) },
            { LoadTotalType.Direct_NW, new LoadTotalInfo(LoadTotalType.Direct_NW, $"外皮負荷 ({DirectionTypeName(DirectionTypes.NW)})",     DirectionTypes.NW) },
            { LoadTotalType.Direct_NNW, new LoadTotalInfo(LoadTotalType.Direct_NNW, $"外皮負荷 ({DirectionTypeName(DirectionTypes.NNW)})",  DirectionTypes.NNW) },
            { LoadTotalType.Inside_Outdoor_Air,       new LoadTotalInfo(LoadTotalType.Inside_Outdoor_Air,       "内部＋外気負荷", null) },
            { LoadTotalType.OutSide_Inside,         new LoadTotalInfo(LoadTotalType.OutSide_Inside,         "外皮＋内部負荷", null) },
            { LoadTotalType.Inside,         new LoadTotalInfo(LoadTotalType.Inside,         "内部負荷", null) },
            { LoadTotalType.Outdoor_Air,      new LoadTotalInfo(LoadTotalType.Outdoor_Air,      "外気負荷", null) },
        };

        #region アプリケーション印刷で使用するファイル名
        /// <summary>
        /// 印刷用Excelファイル
        /// </summary>
        public static readonly string PrintExcelBookFileTitle = "Alm PrintBook.xlsx";
        /// <summary>
        /// Seven numbered glass-roof pictures plus one sun picture, all .emf files named after the
        /// print workbook.
        /// </summary>
        public static readonly string PrintWindowRoof1FileTitle = "Alm PrintBook GlassRoof 1.emf";
        public static readonly string PrintWindowRoof2FileTitle = "Alm PrintBook GlassRoof 2.emf";
        public static readonly string PrintWindowRoof3FileTitle = "Alm PrintBook GlassRoof 3.emf";
        public static readonly string PrintWindowRoof4FileTitle = "Alm PrintBook GlassRoof 4.emf";
        public static readonly string PrintWindowRoof5FileTitle = "Alm PrintBook GlassRoof 5.emf";
        public static readonly string PrintWindowRoof6FileTitle = "Alm PrintBook GlassRoof 6.emf";
        public static readonly string PrintWindowRoof7FileTitle = "Alm PrintBook GlassRoof 7.emf";
        public static readonly string PrintWindowRoofSunFileTitle = "Alm PrintBook GlassRoof Sun.emf";
        #endregion

        /// <summary>
        /// Short variable names: "to" for the outer temperature and "ti" for the inner one, as the
        /// field names pair them.
        /// </summary>
        public static readonly string OuterTempVariable = "to";
        public static readonly string InnerTempVariable = "ti";

        public static readonly int RoomLightShohi = 10001;

        /// <summary>
        /// The same text that SashDefaultTypeName returns for SashDefaultType.DirectInput. The two
        /// literals are separate, so editing one leaves the other unchanged.
        /// </summary>
        public static string DirectInput = "(直接入力)";
        public static string PowerConsumptionInput = "(消費電力より算出入力)";

        /// <summary>
        /// A wait time in milliseconds.
        /// </summary>
        public static readonly int WaitMilliseconds = 40;
        /// <summary>
        /// Upper limits on how many items of each kind may be kept or added. MaxMaterialCount is
        /// much smaller than the other structure and material limits.
        /// </summary>
        public static readonly int MaxFileHistryCount = 5;
        public static readonly int MaxIndoorConditionAddCount = 50;
        public static readonly int MaxGlassesAddCount = 100;
        public static readonly int MaxMaterialsAddCount = 100;
        public static readonly int MaxStructureCount = 100;
        public static readonly int MaxMaterialCount = 12;
        public static readonly int DefaultRoomRowCount = 100;
        public static readonly int MaxRoomStructureCount = 100;
        /// <summary>
        /// MaxRoomCount chooses between this value and the next one by process bitness.
        /// </summary>
        public static readonly int MaxRoomCount32Bit = 999;
        public static readonly int MaxRoomCount64Bit = 5000;

        /// <summary>
        /// This is a property, so the check runs on every read. A 64-bit process gets 5000 and a
        /// 32-bit process gets 999.
        /// </summary>
        public static int MaxRoomCount => Environment.Is64BitProcess ? Constant.MaxRoomCount64Bit : Constant.MaxRoomCount32Bit;

        /// <summary>
        /// The deepest zone nesting level.
        /// </summary>
        public static readonly int MaxZoneLevel = 3;
        /// <summary>
        /// Created once and shared by every user. The brush is not frozen, so it belongs to the WPF
        /// thread that first initialized Constant and can be changed through any reference to it.
        /// Summer uses a light blue and winter a light red.
        /// </summary>
        public static SolidColorBrush SummerTitleBrush = new SolidColorBrush(Color.FromRgb(0x80, 0x80, 0xFF));
        public static SolidColorBrush WinterTitleBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0x80, 0x80));


        /// <summary>
        /// An offset of one cell.
        /// </summary>
        public static readonly int GridMarqueeOffset = 1;

        /// <summary>
        /// An upper limit on horizontal page breaks in one sheet.
        /// </summary>
        public static readonly int MaxHPageBreaksParSheet = 1000;

        /// <summary>
        /// The message shown with the structure controls that BLoopControlName lists under
        /// StructureMessage.
        /// </summary>
        public static readonly string BLoopStructureMessage = "※B-LOOPと連携している場合は入力できません。";

        public static readonly string BLoopFileMenuTempSaved = "一時保存";

        #region 表示名
        /// <summary>
        /// 計算時刻名
        /// </summary>
        public static string TimeName(CalcTimeType calcTime)
        {
            // Only the four summer times have names. CalcTimeType.Winter falls to the default and
            // gets an empty string, which matches the empty label in the winter entry of
            // CalcTimes.
            switch (calcTime)
            {
                case CalcTimeType._09: return "9時";
                case CalcTimeType._12: return "12時";
                case CalcTimeType._14: return "14時";
                case CalcTimeType._16: return "16時";
                default: return "";
            }
        }

        /// <summary>
        /// 部位区分名
        /// </summary>
        public static string WallTypeName(ComponentTypes structure)
        {
            // Eight component types are named. Any other value returns an empty string.
            switch (structure)
            {
                case ComponentTypes.Glass: return "窓ガラス";
                case ComponentTypes.OuterWall: return "外壁";
                case ComponentTypes.Roof: return "屋根";
                case ComponentTypes.PilotiFloor: return "ピロティ床";
                case ComponentTypes.InnerWall: return "内壁";
                case ComponentTypes.CeilingFloor: return "天井・床";
                case ComponentTypes.UndergroundWall: return "地中壁";
                case ComponentTypes.EarthFloor: return "土間床";
                default: return "";
            }
        }

        /// <summary>
        /// ひさし・袖壁の種類名
        /// </summary>
        public static string WindowRoofTypeName(WindowRoofType windowRoof)
        {
            // Covers all seven eave and side-wall combinations. The names use "＋" to join an eave
            // with a left and/or right side wall.
            switch (windowRoof)
            {
                case WindowRoofType.EavesLeftRight: return "ひさし＋左袖壁＋右袖壁";
                case WindowRoofType.EavesLeft: return "ひさし＋左袖壁";
                case WindowRoofType.EavesRight: return "ひさし＋右袖壁";
                case WindowRoofType.EavesOnly: return "ひさしのみ";
                case WindowRoofType.LeftRight: return "左袖壁＋右袖壁";
                case WindowRoofType.LeftOnly: return "左袖壁のみ";
                case WindowRoofType.RightOnly: return "右袖壁のみ";
                default: return "";
            }
        }

        /// <summary>
        /// ひさし・袖壁の種類で寸法が有効か
        /// </summary>
        public static bool WindowRoofIsSize(WindowRoofType windowRoof, WindowRoofSizeType windowRoofSize)
        {
            // Decides whether a size field applies to an eave and side-wall layout. The switch is
            // on the size, and each case lists the layouts that lack the part that size belongs
            // to. Sizes not listed here always count as valid.
            switch (windowRoofSize)
            {
                case WindowRoofSizeType.B1:
                case WindowRoofSizeType.V1:
                    // b'1 and v1 need the right-hand side wall. For example, EavesLeft with B1
                    // returns false, while EavesRight with B1 returns true.
                    return !(windowRoof == WindowRoofType.EavesOnly || windowRoof == WindowRoofType.EavesLeft || windowRoof == WindowRoofType.LeftOnly);
                case WindowRoofSizeType.B:
                    // b is invalid only for EavesOnly, which has no side wall at all. Every layout
                    // with at least one side wall keeps it.
                    return windowRoof != WindowRoofType.EavesOnly;
                case WindowRoofSizeType.B2:
                case WindowRoofSizeType.V2:
                    // The mirror of the B1 case. b'2 and v2 are invalid for layouts without a left
                    // side wall. For example, RightOnly with V2 returns false, while LeftRight
                    // returns true.
                    return !(windowRoof == WindowRoofType.EavesOnly || windowRoof == WindowRoofType.EavesRight || windowRoof == WindowRoofType.RightOnly);
                case WindowRoofSizeType.H:
                case WindowRoofSizeType.HDash:
                case WindowRoofSizeType.HSmall:
                case WindowRoofSizeType.W:
                    // These sizes belong to the eave, so they are invalid for the three layouts
                    // made of side walls only. For example, LeftOnly with H returns false, while
                    // EavesLeft with H returns true.
                    return !(windowRoof == WindowRoofType.RightOnly || windowRoof == WindowRoofType.LeftOnly || windowRoof == WindowRoofType.LeftRight);
                default:
                    return true;
            }
        }

        /// <summary>
        /// ブラインド名
        /// </summary>
        public static string BlindTypeName(BlindType blind)
        {
            // Three blind types are named. Any other value returns an empty string.
            switch (blind)
            {
                case BlindType.None: return "なし";
                case BlindType.Light: return "明色";
                case BlindType.Medium: return "中間色";
                default: return "";
            }
        }

        /// <summary>
        /// ETD壁タイプ名
        /// </summary>
        public static string ETDWallTypeName(ETDWallType etdWall)
        {
            // Returns Roman numeral characters, one character each, not ASCII letter sequences
            // such as "IV".
            switch (etdWall)
            {
                case ETDWallType.I: return "Ⅰ";
                case ETDWallType.II: return "Ⅱ";
                case ETDWallType.III: return "Ⅲ";
                case ETDWallType.IV: return "Ⅳ";
                case ETDWallType.V: return "Ⅴ";
                case ETDWallType.VI: return "Ⅵ";
                default: return "";
            }
        }

        /// <summary>
        /// 地中深さ名
        /// </summary>
        public static string GroundDepthName(UndergroundDepthType undergroundDepth)
        {
            // Uses the full-width "ｍ". Unlike the other name methods, an unlisted depth returns
            // the unit alone, not an empty string. Depths jump from 6 m to 8 m and then 10 m.
            switch (undergroundDepth)
            {
                case UndergroundDepthType._1m: return "1ｍ";
                case UndergroundDepthType._2m: return "2ｍ";
                case UndergroundDepthType._3m: return "3ｍ";
                case UndergroundDepthType._4m: return "4ｍ";
                case UndergroundDepthType._5m: return "5ｍ";
                case UndergroundDepthType._6m: return "6ｍ";
                case UndergroundDepthType._8m: return "8ｍ";
                case UndergroundDepthType._10m: return "10ｍ";
                default: return "ｍ";
            }
        }

        /// <summary>
        /// 照明器具形式名
        /// </summary>
        public static string LightFormTypeName(LightingLoadType lightingLoad)
        {
            // Five lighting types are named, three fluorescent and two LED.
            switch (lightingLoad)
            {
                case LightingLoadType.FluorescentOpen: return "蛍光灯 下面開放形";
                case LightingLoadType.FluorescentLouver: return "蛍光灯 ルーバー有";
                case LightingLoadType.FluorescentAcrylicCover: return "蛍光灯 アクリルカバー有";
                case LightingLoadType.LedOpen: return "LED照明 下面開放形";
                case LightingLoadType.LedLouver: return "LED照明 ルーバー有";
                default: return "";
            }
        }

        /// <summary>
        /// 方位名
        /// </summary>
        public static string DirectionTypeName(DirectionTypes direction)
        {
            // The LoadTotals dictionary calls this method while Constant is being initialized to
            // build its direction labels. For example, DirectionTypes.N gives "外皮負荷 (N)". Shade
            // and Horizontal have names here but no LoadTotals entry.
            switch (direction)
            {
                case DirectionTypes.Shade: return "日影";
                case DirectionTypes.Horizontal: return "水平";
                case DirectionTypes.N: return "N";
                case DirectionTypes.NNE: return "NNE";
                case DirectionTypes.NE: return "NE";
                case DirectionTypes.ENE: return "ENE";
                case DirectionTypes.E: return "E";
                case DirectionTypes.ESE: return "ESE";
                case DirectionTypes.SE: return "SE";
                case DirectionTypes.SSE: return "SSE";
                case DirectionTypes.S: return "S";
                case DirectionTypes.SSW: return "SSW";
                case DirectionTypes.SW: return "SW";
                case DirectionTypes.WSW: return "WSW";
                case DirectionTypes.W: return "W";
                case DirectionTypes.WNW: return "WNW";
                case DirectionTypes.NW: return "NW";
                case DirectionTypes.NNW: return "NNW";
                default: return "";
            }
        }

        /// <summary>
        /// 太陽位置名
        /// </summary>
        public static string SunAngleTypeName(SunAngleType angle)
        {
            // Two sun-position names: altitude and azimuth.
            switch (angle)
            {
                case SunAngleType.Altitude: return "高度";
                case SunAngleType.Direction: return "方位";
                default: return "";
            }
        }

        /// <summary>
        /// 季節名
        /// </summary>
        public static string SeasonTypeName(SeasonType season)
        {
            // Only summer and winter have names. Any other SeasonType returns an empty string.
            switch (season)
            {
                case SeasonType.Summer: return "夏期";
                case SeasonType.Winter: return "冬期";
                default: return "";
            }
        }

        /// <summary>
        /// 各室登録の表示項目名
        /// </summary>
        public static string RoomRegistViewItemName(RoomRegistViewItemType viewItem)
        {
            // A group entry such as IndoorCondition has a plain name, and each of its sub-items
            // repeats the group name with the detail in parentheses.
            switch (viewItem)
            {
                case RoomRegistViewItemType.All: return "すべて表示";
                case RoomRegistViewItemType.SizeRooms: return "寸法・室数";
                case RoomRegistViewItemType.IndoorCondition: return "室内条件";
                case RoomRegistViewItemType.IndoorConditionDesign: return "室内条件 (設計用屋内条件)";
                case RoomRegistViewItemType.IndoorConditionLighting: return "室内条件 (照明負荷)";
                case RoomRegistViewItemType.IndoorConditionHuman: return "室内条件 (人体負荷)";
                case RoomRegistViewItemType.IndoorConditionOtherHeat: return "室内条件 (その他の内部発熱負荷)";
                case RoomRegistViewItemType.IndoorConditionSashDraft: return "室内条件 (すきま風負荷)";
                case RoomRegistViewItemType.IndoorConditionOutdoorAir: return "室内条件 (外気負荷)";
                case RoomRegistViewItemType.CalcCondition: return "計算条件";
                case RoomRegistViewItemType.CalcConditionAirconLoad: return "計算条件 (空調負荷区分)";
                case RoomRegistViewItemType.CalcConditionCeilingTemp: return "計算条件 (天井高 暖房設計用屋内温度補正)";
                case RoomRegistViewItemType.CalcConditionSensibleCorrection: return "計算条件 (顕熱負荷 補正係数)";
                case RoomRegistViewItemType.CalcConditionDirection: return "計算条件 (方位係数)";
                case RoomRegistViewItemType.CalcConditionBlind: return "計算条件 (ブラインド条件)";
                case RoomRegistViewItemType.CalcConditionWinterInternal: return "計算条件 (冬期の内部発熱負荷計算)";
                case RoomRegistViewItemType.CalcConditionLoadMinus: return "計算条件 (熱負荷値 負数条件)";
                case RoomRegistViewItemType.SystemRemarks: return "系統・備考";
                case RoomRegistViewItemType.System: return "系統・備考 (系統)";
                case RoomRegistViewItemType.Remarks: return "系統・備考 (備考)";
                default: return "";
            }
        }

        /// <summary>
        /// すきま風計算有無名
        /// </summary>
        public static string SashDraftCalcTypeName(SashDraftCalcType calc)
        {
            // SashDraftCalcType and CalcType below map to the same two words, but they are
            // separate enums and need separate methods.
            switch (calc)
            {
                case SashDraftCalcType.NotCalc: return "しない";
                case SashDraftCalcType.Calc: return "する";
                default: return "";
            }
        }

        /// <summary>
        /// 外気負荷計算有無名
        /// </summary>
        public static string OutdoorAirCalcTypeName(CalcType calc)
        {
            // Returns the same strings as SashDraftCalcTypeName, for the CalcType enum.
            switch (calc)
            {
                case CalcType.NotCalc: return "しない";
                case CalcType.Calc: return "する";
                default: return "";
            }
        }

        /// <summary>
        /// 空調負荷区分名
        /// </summary>
        public static string AirconCalcTypeName(AirconCalcType calc)
        {
            // Three air-conditioning load categories are named. Any other value returns an empty
            // string.
            switch (calc)
            {
                case AirconCalcType.CoolingHeating: return "冷暖房負荷";
                case AirconCalcType.CoolingOnly: return "冷房負荷のみ";
                case AirconCalcType.HeatingOnly: return "暖房負荷のみ";
                default: return "";
            }
        }

        /// <summary>
        /// 天井高温度補正条件名
        /// </summary>
        public static string CeilingTempCorrectionConditionTypeName(CeilingTempCorrectionConditionType type)
        {
            // DirectInput here is a CeilingTempCorrectionConditionType member and returns its own
            // text. It is unrelated to the DirectInput field.
            switch (type)
            {
                case CeilingTempCorrectionConditionType.None: return "補正しない";
                case CeilingTempCorrectionConditionType.HotWater: return "温水暖房補正";
                case CeilingTempCorrectionConditionType.Steam: return "蒸気暖房補正";
                case CeilingTempCorrectionConditionType.DirectInput: return "補正値直接入力";
                default: return "";
            }
        }

        /// <summary>
        /// ブラインド開閉条件名
        /// </summary>
        public static string AirconCalcTypeName(BlindOpenType blind)
        {
            // Shares its name with the AirconCalcType method above. C# picks the overload by the
            // argument type, so a BlindOpenType value lands here and returns a blind open/close
            // name.
            switch (blind)
            {
                case BlindOpenType.AlwaysClosed: return "常に閉じる";
                case BlindOpenType.AlwaysOpen: return "常に開く";
                case BlindOpenType.BySolarGain: return "日射熱取得量により開閉";
                default: return "";
            }
        }

        /// <summary>
        /// 熱負荷値 負数条件名
        /// </summary>
        public static string LoadValueMinusTypeName(LoadValueMinusType minus)
        {
            // Two choices for negative load values: set them to zero or keep them as they are.
            switch (minus)
            {
                case LoadValueMinusType.Zero: return "ゼロ(0)にする";
                case LoadValueMinusType.AsIs: return "そのまま計算する";
                default: return "";
            }
        }

        /// <summary>
        /// ひさし・袖壁の寸法名
        /// </summary>
        public static string WindowRoofSizeTypeName(WindowRoofSizeType type)
        {
            // Labels for the same size values that WindowRoofIsSize checks. For example, HDash
            // gives "h'" and HSmall gives "h".
            switch (type)
            {
                case WindowRoofSizeType.B1: return "b'1";
                case WindowRoofSizeType.B: return "b";
                case WindowRoofSizeType.B2: return "b'2";
                case WindowRoofSizeType.H: return "H";
                case WindowRoofSizeType.HDash: return "h'";
                case WindowRoofSizeType.HSmall: return "h";
                case WindowRoofSizeType.V1: return "v1";
                case WindowRoofSizeType.V2: return "v2";
                case WindowRoofSizeType.W: return "w";
                default: return "";
            }
        }

        /// <summary>
        /// サッシ種類名
        /// </summary>
        public static string SashDefaultTypeName(SashDefaultType type)
        {
            // The DirectInput entry repeats the text of the DirectInput field as its own literal.
            // Any other value returns an empty string.
            switch (type)
            {
                case SashDefaultType.DirectInput: return "(直接入力)";
                case SashDefaultType.Sliding: return "引違い";
                case SashDefaultType.SingleSliding: return "片引き";
                case SashDefaultType.HopperIn: return "内倒し";
                case SashDefaultType.Projecting: return "すべり出し";
                case SashDefaultType.Pivot: return "回転窓";
                case SashDefaultType.DoubleSliding: return "引違い二重サッシ";
                case SashDefaultType.HouseSliding: return "住宅用引違い";
                case SashDefaultType.HouseBL: return "住宅用BL形、防音";
                default: return "";
            }
        }

        /// <summary>
        /// 気密性名
        /// </summary>
        public static string AirTightnessTypeName(AirTightnessType type)
        {
            // Two airtightness grades, each with its letter and a description in parentheses.
            switch (type)
            {
                case AirTightnessType.A: return "A (良好)";
                case AirTightnessType.B: return "B (中程度)";
                default: return "";
            }
        }

        /// <summary>
        /// 風速名
        /// </summary>
        public static string WindSpeedTypeName(WindSpeedType type)
        {
            // Returns bare digits with no unit attached.
            switch (type)
            {
                case WindSpeedType._2: return "2";
                case WindSpeedType._4: return "4";
                case WindSpeedType._6: return "6";
                case WindSpeedType._8: return "8";
                case WindSpeedType._10: return "10";
                default: return "";
            }
        }

        /// <summary>
        /// 表示値項目名
        /// </summary>
        public static string ValueItemTypeName(ValueItemType valueItem)
        {
            // The unit is part of each label, in square brackets.
            switch (valueItem)
            {
                case ValueItemType.LoadTotal: return "負荷合計 [W]";
                case ValueItemType.UnitLoadRoom: return "単位負荷(室内) [W/m²]";
                case ValueItemType.UnitLoadTotal: return "単位負荷(合計) [W/m²]";
                default: return "";
            }
        }

        /// <summary>
        /// Excelシート名
        /// </summary>
        public static string ExcelSheetName(ExcelSheet sheet)
        {
            // These strings are exactly the inputs that OutputExcelSheetName recognizes. Renaming
            // a sheet here without updating that method makes the output name come back empty.
            switch (sheet)
            {
                case ExcelSheet.Cover: return "表紙";
                case ExcelSheet.HeatLoadCalc: return "熱負荷計算書";
                case ExcelSheet.HeatLoadCalcWithHeatingRate: return "熱負荷計算書 (暖房負荷率有り)";
                case ExcelSheet.HeatLoadSummary: return "熱負荷集計";
                case ExcelSheet.BuildingDirection: return "建物方位・太陽位置図";
                case ExcelSheet.TempHumidityCondition: return "温湿度条件・ETD・地中温度";
                case ExcelSheet.GlassSolarAreaRate: return "ガラス面日射面積率(SG)の算定";
                case ExcelSheet.StructureLoadWallRoof: return "構造体負荷_外壁・屋根";
                case ExcelSheet.StructureLoadGlassInnerWall: return "構造体負荷_ガラス・内壁";
                case ExcelSheet.GlassSolarLoad: return "ガラス面日射負荷";
                case ExcelSheet.RoomDesignCondition: return "各室設計条件";
                case ExcelSheet.RoomDesignConditionSashDraft: return "各室設計条件(すきま風)";
                case ExcelSheet.StructureList: return "構造体一覧";
                case ExcelSheet.RoomListSize: return "室登録一覧 寸法・設計用屋内条件(空調室無し)";
                case ExcelSheet.RoomListSizeAircon: return "室登録一覧 寸法・設計用屋内条件(空調室有り)";
                case ExcelSheet.RoomListLighting: return "室登録一覧 照明・人体(空調室無し)";
                case ExcelSheet.RoomListLightingAircon: return "室登録一覧 照明・人体(空調室有り)";
                case ExcelSheet.RoomListOther: return "室登録一覧 その他内部発熱・すきま風・外気(空調室無し)";
                case ExcelSheet.RoomListOtherAircon: return "室登録一覧 その他内部発熱・すきま風・外気(空調室有り)";
                case ExcelSheet.RoomListCalc: return "室登録一覧 計算条件(空調室無し)";
                case ExcelSheet.RoomListCalcAircon: return "室登録一覧 計算条件(空調室有り)";
                case ExcelSheet.RoomListStructure: return "室登録一覧 構造体(空調室無し)";
                case ExcelSheet.RoomListStructureAircon: return "室登録一覧 構造体(空調室有り)";
                case ExcelSheet.StructureMaterialList: return "構造体材料一覧";
                default: return "";
            }
        }

        /// <summary>
        /// 出力用Excelシート名
        /// </summary>
        public static string OutputExcelSheetName(string name)
        {
            // Folds sheet-name variants into one output name. It matches on the full string, so
            // the input must be exact. For example, "室登録一覧 計算条件(空調室有り)" and "...(空調室無し)" both
            // return "室登録一覧 計算条件".
            switch (name)
            {
                case "表紙":
                case "熱負荷集計":
                case "構造体一覧":
                case "建物方位・太陽位置図":
                case "温湿度条件・ETD・地中温度":
                case "構造体負荷_外壁・屋根":
                case "ガラス面日射面積率(SG)の算定":
                case "構造体負荷_ガラス・内壁":
                case "各室設計条件(すきま風)":
                case "ガラス面日射負荷":
                case "各室設計条件":
                case "構造体材料一覧":
                    // Twelve sheet names pass through unchanged.
                    return name;
                case "熱負荷計算書 (暖房負荷率有り)":
                case "熱負荷計算書":
                    // The version with the heating load rate and the plain version print under the
                    // same sheet name.
                    return "熱負荷計算書";
                case "室登録一覧 寸法・設計用屋内条件(空調室無し)":
                case "室登録一覧 寸法・設計用屋内条件(空調室有り)":
                    return "室登録一覧 寸法・設計用屋内条件";
                case "室登録一覧 照明・人体(空調室無し)":
                case "室登録一覧 照明・人体(空調室有り)":
                    return "室登録一覧 照明・人体";
                case "室登録一覧 その他内部発熱・すきま風・外気(空調室無し)":
                case "室登録一覧 その他内部発熱・すきま風・外気(空調室有り)":
                    return "室登録一覧 その他内部発熱・すきま風・外気";
                case "室登録一覧 計算条件(空調室無し)":
                case "室登録一覧 計算条件(空調室有り)":
                    return "室登録一覧 計算条件";
                case "室登録一覧 構造体(空調室無し)":
                case "室登録一覧 構造体(空調室有り)":
                    return "室登録一覧 構造体";
                default:
                    // Any unrecognized name, including an empty string, returns an empty string,
                    // not the input. Null falls through to here as well.
                    return "";
            }
        }

        /// <summary>
        /// B-LOOP連携時に制御するコントロール名
        /// </summary>
        public static string BLoopControlName(BLoopControl type)
        {
            // Maps each B-LOOP-controlled item to a control name string. Names use prefixes such
            // as txt, btn, c1grd, cmb, chk, lbl, sld and trv.
            switch (type)
            {
                case BLoopControl.Subject: return "txtSubject";
                case BLoopControl.Name: return "txtName";
                case BLoopControl.Location: return "txtLocation";
                case BLoopControl.BuildingUse: return "txtBuildingUse";
                case BLoopControl.Construction: return "txtConstruction";
                case BLoopControl.Area: return "txtArea";
                case BLoopControl.GroundFloorCount: return "txtGroundFloorCount";
                case BLoopControl.UndergroundFloorCount: return "txtUndergroundFloorCount";
                case BLoopControl.Slider: return "sldSlider";
                case BLoopControl.BuildingAngle: return "txtBuildingAngle";
                case BLoopControl.AddGlass: return "btnAddGlass";
                case BLoopControl.AddMaterial: return "btnAddMaterial";
                case BLoopControl.NameList: return "c1grdNameList";
                case BLoopControl.Symbol: return "txtSymbol";
                case BLoopControl.AddNew: return "btnAddNew";
                case BLoopControl.ReadUserData: return "btnReadUserData";
                case BLoopControl.SaveUserData: return "btnSaveUserData";
                case BLoopControl.GlassType: return "c1grdGlassType";
                case BLoopControl.DefaultRoof: return "cmbDefaultRoof";
                case BLoopControl.WallMaterial: return "c1grdWallMaterial";
                case BLoopControl.WallValue: return "c1grdWallValue";
                case BLoopControl.DirectInputK: return "chkDirectInputK";
                case BLoopControl.StructureMessage: return "lblBloopStructureMessage";
                case BLoopControl.RoomSheet: return "c1grdRoomSheet";
                case BLoopControl.RoomInfo: return "c1grdRoomInfo";
                case BLoopControl.Structure: return "c1grdStructure";
                case BLoopControl.ZoneTree: return "trvZoneTree";
                // ZoneName returns the same "txtName" as Name, so the two values cannot be told
                // apart from the returned string.
                case BLoopControl.ZoneName: return "txtName";
                default: return "";
            }
        }
        #endregion
    }
}

/*
 * Holds application-wide values in one static class: identity strings, file names and extensions,
 * paths taken from the executing assembly, size limits, user-facing message texts, and tables of
 * calculation times and load-total labels. Static fields are initialized in textual order when the
 * class is first used, so LoadTotals calls DirectionTypeName and LicenseRegKey joins the company
 * and program names at that moment. Several path fields are left null here and hold nothing until
 * assigned. The methods are switch lookups that turn enum values or strings into display labels,
 * sheet names or control names, returning an empty string for unmatched input.
 * OutputExcelSheetName folds the names that ExcelSheetName returns into shared output names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Text;

using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Common
{
	/// <summary>
	/// Most fields are public static and not readonly, so any code can reassign them. Values
	/// already computed from them during type initialization, such as LicenseRegKey, keep the text
	/// they had at that time.
	/// </summary>
	public static class Constant
	{
		//Constant

		public static string ProgramCompanyName = "Belnedex System Planning";
		/// <summary>
		/// ProgramCompanyName and ProgramName feed LicenseRegKey when the type initializes, so
		/// reassigning either one later leaves the key unchanged. AppUserDataSubFolder repeats the
		/// same words as a literal instead of reading these fields, so editing these values does
		/// not change that folder path.
		/// </summary>
		public static string ProgramName = "BrarerexAL";
		public static int AppNumberOfInCompany = 255;
		public static int AppNumberOfUniversal = 239;

		/// <summary>
		/// AppEnvPathVersion is a const and is substituted at compile time, so using it here is
		/// safe even though it is declared further down. The result is "Belnedex System
		/// Planning\BrarerexAL\7".
		/// </summary>
		public static string AppUserDataSubFolder = @"Belnedex System Planning\BrarerexAL\" + AppEnvPathVersion;

		/// <summary>
		/// AppUri, AppPath, AppName and AppUserDataPath start as null and are never assigned in
		/// this class, so any read before assignment gets null.
		/// </summary>
		public static Uri AppUri = null;
		public static string AppPath = null;
		public static string AppName = null;
		/// <summary>
		/// Both extensions keep their leading dot, which is the form Path.GetExtension returns, so
		/// a result from that call can be compared with them directly.
		/// </summary>
		public static string AppExtension60 = ".issal6";
		public static string AppExtension = ".issal7";
		/// <summary>
		/// Never assigned here, so it holds null until it is set. Unlike ProgramVersion below, it
		/// is a FileVersionInfo, which carries the file version rather than the assembly version.
		/// </summary>
		public static FileVersionInfo AppVersion;

		public static string AppUserDataPath = null;

		/// <summary>
		/// GetExecutingAssembly returns the assembly that contains this class, so the fields below
		/// describe that assembly whatever code reads them. AssemblyDirPath is the folder part of
		/// its Location: for example, "C:\App\x.dll" gives "C:\App".
		/// </summary>
		public static readonly Assembly Assembly = Assembly.GetExecutingAssembly();
		public static readonly AssemblyName AssemblyName = Assembly.GetName();
		public static readonly string AssemblyDirPath = Path.GetDirectoryName(Assembly.Location);
		/// <summary>
		/// ProgramVersion is the assembly version taken from the assembly name, while LicenseRegKey
		/// uses the file major version. The two come from separate version attributes and need not
		/// match.
		/// </summary>
		public static readonly Version ProgramVersion = Assembly.GetName().Version;

		/// <summary>
		/// Starts as null, like the path fields above.
		/// </summary>
		public static string UserSettingDataDirPath = null;

		/// <summary>
		/// Built once at type initialization from the hive prefix, SOFTWARE, the company name, the
		/// program name, the file major version and License, with a backslash between each part and
		/// one at the end. With a file major version of 7, the key ends in "\7\License\". The hive
		/// is written into the text instead of being chosen through a registry root object.
		/// </summary>
		public static readonly string LicenseRegKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\" + ProgramCompanyName + @"\" + ProgramName + @"\" + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileMajorPart + @"\License\";
		/// <summary>
		/// This is only a registry value name and holds no key path of its own.
		/// </summary>
		public const string InstallFolderRegValueName = "InstallFolder";

		/// <summary>文書・画面管理のID (MainWindow creates both managers with this id)</summary>
		public const string BindManager = "";
		public const string AppWindowManager = "";

		/// <summary>全角スペース</summary>
		public const string ZenkakuSpace = "　";

		// アプリケーションのアップグレードのためのデータファイル保存先のパス番号
		public const string AppEnvPathVersion = "7";

		/// <summary>
		/// The master, user master, version and settings file names hold no folder, so a directory
		/// has to be joined to each one before it is used.
		/// </summary>
		public static string MasterFileName = "AlmConstantData.json";

		public static string UserMasterFileName = "AlmVariableData.json";

		public static readonly string UserSettingDataVersionFileName = "_DataVersion.json";
		/// <summary>
		/// This is an extension with its leading dot, unlike the version file name above, which is
		/// a whole file name.
		/// </summary>
		public static readonly string UserSettingDataVersionExtensionName = ".issaluser";

		public static string SettingsFileName = "AlmSettings.json";

		/// <summary>
		/// アップデートダウンロード元URL。
		/// </summary>
		public const string UpdateCheckUrl = @"https://updates.example/downloads/brarerex-al7/updater/brarerex-al7_updateinfo.xml";

		public const string ProductShortNameOnlineX64 = "Sal_Online_x64";

		/// <summary>
		/// These are relative folder names, and neither one contains a path separator.
		/// </summary>
		public static string SampleDirectory = "SampleDatas";

		public static string MaterialPicturesDirectory = "Material Pictures";


		// StyleName
		public static string C1FlexGridAppStyle = "C1FlexGridAppStyle";
		/// <summary>
		/// Like C1FlexGridAppStyle above, each style field holds the text of its own name, so a
		/// search for the field name also finds the string.
		/// </summary>
		public static string StackPanelHeaderAppStyle = "StackPanelHeaderAppStyle";
		public static string TextBlockHeaderAppStyle = "TextBlockHeaderAppStyle";
		public static string BorderHeaderAppStyle = "BorderHeaderAppStyle";
		public static string ReadOnlyBackground = "ReadOnlyBackground";
		public static string TextBlockErrorStyle = "TextBlockErrorStyle";

		/// <summary>
		/// A bare bitmap file name with no folder.
		/// </summary>
		public static string DefaultWallImage = "pic01.bmp";

		public static string AppTitle = "BRAREREX 負荷計算 R6";
		public static string OldAppTitle = "BRAREREX 負荷計算 R3";
		/// <summary>
		/// OldAppVersion is version text, not a Version object, so it must be parsed before it can
		/// be compared with ProgramVersion.
		/// </summary>
		public static string OldAppVersion = "6.0";
		public static string AppYear = "令和6年";
		public static string OldAppYear = "令和3年";

		/// <summary>
		/// The default file name has no extension; AppExtension is kept separately.
		/// </summary>
		public static string DefaultFileName = "物件1";
		/// <summary>
		/// Begins with a space so it can be appended directly after a file name in a title.
		/// </summary>
		public static string ReadOnlyString = " [読み取り専用]";

		/// <summary>
		/// Like the style fields, this field and each control-name field below hold their own names
		/// as text. The value of txtBuildingAngle is also returned by BLoopControlName for
		/// 設計条件_建物方位.
		/// </summary>
		public static string GlassStructureListWidth = "GlassStructureListWidth";

		public static string cmbCombinationDistrict = "cmbCombinationDistrict";

		public static string txtCombinationDistrict = "txtCombinationDistrict";

		public static string cmbOutdoorCondition = "cmbOutdoorCondition";

		public static string btnDelete = "btnDelete";

		public static string btnRegist = "btnRegist";

		public static string txtBuildingAngle = "txtBuildingAngle";

		public static string txtOutdoorCondition = "txtOutdoorCondition";

		public static string cmbSummerDirection = "cmbSummerDirection";

		public static string cmbWinterDirection = "cmbWinterDirection";

		public static string txtGlassSurfaceSolarHeatDistrict = "txtGlassSurfaceSolarHeatDistrict";

		public static string txtSunAngleDistrict = "txtSunAngleDistrict";

		public static string txtApparentSunAngleDistrict = "txtApparentSunAngleDistrict";

		public static string txtEtdDistrict = "txtEtdDistrict";

		public static string txtUndergroundTempDistrict = "txtUndergroundTempDistrict";

		/// <summary>
		/// The encoding is looked up once during type initialization and shared by every caller. If
		/// the runtime cannot supply the Shift_JIS code page, GetEncoding throws during type
		/// initialization and the class cannot be used.
		/// </summary>
		public static Encoding SjisEnc = Encoding.GetEncoding("Shift_JIS");

		/// <summary>
		/// 表示時間
		/// </summary>
		public static CalcTimeInfo[] CalcTimes = {
				new CalcTimeInfo(CalcTimeType.夏期_9, "9", SeasonType.夏期, AirconType.冷房, 0),
				new CalcTimeInfo(CalcTimeType.夏期_12, "12", SeasonType.夏期, AirconType.冷房, 1),
				new CalcTimeInfo(CalcTimeType.夏期_14, "14", SeasonType.夏期, AirconType.冷房, 2),
				new CalcTimeInfo(CalcTimeType.夏期_16, "16", SeasonType.夏期, AirconType.冷房, 3),
				new CalcTimeInfo(CalcTimeType.冬期, "", SeasonType.冬期, AirconType.暖房, 0),
			};

		/// <summary>
		/// 解析対象と000系データの名前
		/// </summary>
		public static Dictionary<LoadTotalType, LoadTotalInfo> LoadTotals = new Dictionary<LoadTotalType, LoadTotalInfo>() {
				{ LoadTotalType.合計, new LoadTotalInfo(LoadTotalType.合計, "外皮＋内部＋外気負荷", null,  "外皮＋内部負荷" )},
				{ LoadTotalType.外皮N, new LoadTotalInfo(LoadTotalType.外皮N ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.N)})", DirectionTypes.N,$"外皮負荷 ({DirectionTypeName(DirectionTypes.N)})" ) },
				{ LoadTotalType.外皮NNE, new LoadTotalInfo(LoadTotalType.外皮NNE ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.NNE)})", DirectionTypes.NNE,$"外皮負荷 ({DirectionTypeName(DirectionTypes.NNE)})" ) },
				{ LoadTotalType.外皮NE, new LoadTotalInfo(LoadTotalType.外皮NE ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.NE)})", DirectionTypes.NE,$"外皮負荷 ({DirectionTypeName(DirectionTypes.NE)})" ) },
				{ LoadTotalType.外皮ENE, new LoadTotalInfo(LoadTotalType.外皮ENE ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.ENE)})", DirectionTypes.ENE,$"外皮負荷 ({DirectionTypeName(DirectionTypes.ENE)})" ) },
				{ LoadTotalType.外皮E, new LoadTotalInfo(LoadTotalType.外皮E ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.E)})", DirectionTypes.E,$"外皮負荷 ({DirectionTypeName(DirectionTypes.E)})" ) },
				{ LoadTotalType.外皮ESE, new LoadTotalInfo(LoadTotalType.外皮ESE ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.ESE)})", DirectionTypes.ESE,$"外皮負荷 ({DirectionTypeName(DirectionTypes.ESE)})" ) },
				{ LoadTotalType.外皮SE, new LoadTotalInfo(LoadTotalType.外皮SE ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.SE)})", DirectionTypes.SE,$"外皮負荷 ({DirectionTypeName(DirectionTypes.SE)})" ) },
				{ LoadTotalType.外皮SSE, new LoadTotalInfo(LoadTotalType.外皮SSE ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.SSE)})", DirectionTypes.SSE,$"外皮負荷 ({DirectionTypeName(DirectionTypes.SSE)})" ) },
				{ LoadTotalType.外皮S, new LoadTotalInfo(LoadTotalType.外皮S ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.S)})", DirectionTypes.S,$"外皮負荷 ({DirectionTypeName(DirectionTypes.S)})" ) },
				{ LoadTotalType.外皮SSW, new LoadTotalInfo(LoadTotalType.外皮SSW ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.SSW)})", DirectionTypes.SSW,$"外皮負荷 ({DirectionTypeName(DirectionTypes.SSW)})" ) },
				{ LoadTotalType.外皮SW, new LoadTotalInfo(LoadTotalType.外皮SW ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.SW)})", DirectionTypes.SW,$"外皮負荷 ({DirectionTypeName(DirectionTypes.SW)})" ) },
				{ LoadTotalType.外皮WSW, new LoadTotalInfo(LoadTotalType.外皮WSW ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.WSW)})", DirectionTypes.WSW,$"外皮負荷 ({DirectionTypeName(DirectionTypes.WSW)})" ) },
				{ LoadTotalType.外皮W, new LoadTotalInfo(LoadTotalType.外皮W ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.W)})", DirectionTypes.W,$"外皮負荷 ({DirectionTypeName(DirectionTypes.W)})" ) },
				{ LoadTotalType.外皮WNW, new LoadTotalInfo(LoadTotalType.外皮WNW ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.WNW)})", DirectionTypes.WNW,$"外皮負荷 ({DirectionTypeName(DirectionTypes.WNW)})" ) },
				{ LoadTotalType.外皮NW, new LoadTotalInfo(LoadTotalType.外皮NW ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.NW)})", DirectionTypes.NW,$"外皮負荷 ({DirectionTypeName(DirectionTypes.NW)})" ) },
				{ LoadTotalType.外皮NNW, new LoadTotalInfo(LoadTotalType.外皮NNW ,$"外皮負荷 ({DirectionTypeName(DirectionTypes.NNW)})", DirectionTypes.NNW,$"外皮負荷 ({DirectionTypeName(DirectionTypes.NNW)})" ) },
				{ LoadTotalType.内部_外気, new LoadTotalInfo(LoadTotalType.内部_外気 ,"内部＋外気負荷", null, "内部負荷" ) },
				{ LoadTotalType.外皮_内部, new LoadTotalInfo(LoadTotalType.外皮_内部 ,"外皮＋内部負荷", null,"外皮＋内部負荷" ) },
				{ LoadTotalType.内部, new LoadTotalInfo(LoadTotalType.内部 ,"内部負荷", null,"内部負荷" ) },
				{ LoadTotalType.外気, new LoadTotalInfo(LoadTotalType.外気 ,"外気負荷", null,null ) } };

		/// <summary>
		/// 64ビットのPC時の室最大数
		/// </summary>
		public static readonly int MaxRoomCount64Bit = 5000;

		/// <summary>
		/// Each read makes a new brush of the summer or winter title colour.
		/// </summary>
		public static SolidColorBrush SummerTitleBrush => new SolidColorBrush(Color.FromRgb(128, 128, 255));
		/// <summary>
		/// Like the summer brush, this creates a new, unfrozen brush on every read. Two reads are
		/// never the same instance, and changing one brush affects no other. The winter colour
		/// 255,128,128 is red-heavy, while summer uses the blue-heavy 128,128,255.
		/// </summary>
		public static SolidColorBrush WinterTitleBrush => new SolidColorBrush(Color.FromRgb(255, 128, 128));

		public static readonly int GridMarqueeOffset = 1;

		/// <summary>
		/// The workbook name ends in .xlsx, and the seven numbered roof image names and the two sun
		/// image names end in .emf. All of them contain spaces and no folder.
		/// </summary>
		public static readonly string PrintExcelBookFileTitle = "Alm PrintBook.xlsx";
		public static readonly string PrintWindowRoof1FileTitle = "Alm PrintBook GlassRoof 1.emf";
		public static readonly string PrintWindowRoof2FileTitle = "Alm PrintBook GlassRoof 2.emf";
		public static readonly string PrintWindowRoof3FileTitle = "Alm PrintBook GlassRoof 3.emf";
		public static readonly string PrintWindowRoof4FileTitle = "Alm PrintBook GlassRoof 4.emf";
		public static readonly string PrintWindowRoof5FileTitle = "Alm PrintBook GlassRoof 5.emf";
		public static readonly string PrintWindowRoof6FileTitle = "Alm PrintBook GlassRoof 6.emf";
		public static readonly string PrintWindowRoof7FileTitle = "Alm PrintBook GlassRoof 7.emf";
		public static readonly string PrintWindowRoofSunFileTitle = "Alm PrintBook GlassRoof Sun.emf";
		public static readonly string PrintWindowLouverSunFileTitle = "Alm PrintBook GlassLouver Sun.emf";

		/// <summary> 外部温度の立式変数 (旧:カ) </summary>
		public static readonly string OuterTempVariable = "to";
		/// <summary> 内部温度の立式変数 (旧:タ) </summary>
		public static readonly string InnerTempVariable = "ti";

		/// <summary>照明負荷の台数の立式変数名10001</summary>
		public static readonly int RoomLightShohi = 10001;


		/// <summary>
		/// const strings are copied into the code that uses them at compile time, so a change here
		/// reaches callers in other assemblies only when those assemblies are rebuilt.
		/// </summary>
		public const string ファイルダイアログ_タイトル_名前を付けて保存 = "名前を付けて保存";
		public const string ファイルダイアログ_表示エラー = "ファイルダイアログが開けませんでした。";

		public const string ステータス表示_保存中 = "物件ファイル保存中...";

		#region BrarerexAL

		/// <summary>更新ボタンチェック間隔 </summary>
		public static readonly int WaitMilliseconds = 40;

		#region B-LOOPファイル接続制限

		/// <summary>ファイルの履歴の最大5件</summary>
		public static readonly int MaxFileHistryCount = 5;
		/// <summary>最大 登録数、50件</summary>
		public static readonly int MaxIndoorConditionAddCount = 50;
		/// <summary>最大 登録数、100件</summary>
		public static readonly int MaxGlassesAddCount = 100;
		/// <summary>最大 登録数、100件</summary>
		public static readonly int MaxMaterialsAddCount = 100;
		/// <summary>最大層数 100層 </summary>
		public static readonly int MaxStructureCount = 100;
		/// <summary>最大材料数 12材料 </summary>
		public static readonly int MaxMaterialCount = 12;
		/// <summary>現在の最大データ数</summary>
		public static readonly int DefaultRoomRowCount = 100;

		#endregion

		/// <summary>構造体の最大数</summary>
		public static readonly int MaxRoomStructureCount = 100;
		/// <summary>室情報の最大数</summary>
		public static int MaxRoomCount
		{
			// Always returns MaxRoomCount64Bit, which is 5000, and this getter checks nothing
			// else. The import message about the maximum row count writes 5000 as literal text, so
			// changing the limit means editing that message as well.
			get { return MaxRoomCount64Bit; }
		}
		/// <summary>系統のIDの文字数</summary>
		public static readonly int MaxZoneLevel = 3;
		/// <summary>最大の行数は1000まで</summary>
		public static readonly int MaxHPageBreaksParSheet = 1000;

		/// <summary> CSV拡張子名</summary>
		public static readonly string CsvExtensionName = ".csv";
		/// <summary> TSV拡張子名</summary>
		public static readonly string TsvExtensionName = ".tsv";

		public static readonly string BLoopStructureMessage = "※B-LOOPと連携している場合は入力できません。";
		public static readonly string BLoopFileMenuTempSaved = "一時保存";


		/// <summary>
		/// These import messages are plain text, except for the file-path and conversion messages
		/// further down, which take an argument.
		/// </summary>
		public const string 諸元CSVTSVファイル_インポート_タイトル = "諸元CSV・TSVファイルのインポート";
		public const string 諸元CSVTSVファイル_インポート_例外エラー = "インポート処理で問題が発生しました。処理を中止します。";
		public const string 諸元CSVTSVファイル_インポート_ファイル指定なし = "ファイルが指定されていません。";
		/// <summary>
		/// A composite format string: {0} takes the file path, and the line break is \n alone. If
		/// string.Format gets no argument for {0}, it throws a FormatException.
		/// </summary>
		public const string 諸元CSVTSVファイル_インポート_ファイルパスエラー = "ファイルが見つかりません。パスを確認してください。\nパス: {0}";
		public const string 諸元CSVTSVファイル_インポート_ファイル権限エラー = "ファイルにアクセスできません。権限やロック状態を確認してください。";
		public const string 諸元CSVTSVファイル_インポート_ファイル読み込みエラー = "ファイル読み込みに失敗しました。";
		/// <summary>
		/// {0} takes the kind of value the items could not be converted to, and the line break here
		/// is \r\n, unlike the path message above.
		/// </summary>
		public const string 諸元CSVTSVファイル_インポート_変換エラー = "{0}に変換できない項目があります。\r\n空欄に変換してインポートします。";

		public const string 諸元CSVTSVファイル_インポート_STABRO項目 = "STABRO項目が1件も選択されていません。";
		/// <summary>
		/// The number 5000 is literal text and must be kept equal to MaxRoomCount by hand.
		/// </summary>
		public const string 諸元CSVTSVファイル_インポート_最大行 = "最大登録数(5000室)を超えるため、5000行までインポートします。";
		public const string 諸元CSVTSVファイル_インポート_すべて追加 = "STABRO項目に室名を選択してください。";
		public const string 諸元CSVTSVファイル_インポート_階室番号室名 = "STABRO項目に階、室番号、室名が選択されていません。";
		public const string 諸元CSVTSVファイル_インポート_階室番号 = "STABRO項目に階、室番号が選択されていません。";
		public const string 諸元CSVTSVファイル_インポート_階室名 = "STABRO項目に階、室名が選択されていません。";
		public const string 諸元CSVTSVファイル_インポート_更新確認 = "データを更新します。よろしいですか?";
		public const string 諸元CSVTSVファイル_インポート_インポートデータなし = "インポートするデータがありません。ファイルや設定を確認してください。";

		/// <summary>
		/// Among the preset texts, the delete confirmation, the name error and the count-limit
		/// error each take one {0} argument for string.Format. The count-limit message expects the
		/// limit itself.
		/// </summary>
		public const string プリセット_登録 = "プリセットの登録";
		public const string プリセット_削除 = "プリセットの削除";
		public const string プリセット_名前重複確認 = "同名のプリセットが存在します。上書きしますか?";
		public const string プリセット_削除確認 = "'{0}'を削除します。";
		public const string プリセット名_変更 = "プリセット名の変更";
		public const string プリセット名_登録エラー = "プリセット名に'{0}'は登録できません。";
		public const string プリセット名_名前変更エラー = "既に同じプリセット名が登録されているため変更できません。";
		public const string プリセット数_登録数制限エラー = "プリセット数の上限を超えるため登録できません。 (上限: {0})";

		#endregion

		/// <summary> 直接入力名称 </summary>
		public static string DirectInput = "(直接入力)";
		/// <summary>
		/// DirectInput above and the 直接入力 label from SashDefaultTypeName share the text "(直接入力)".
		/// The power-consumption label follows the same form, with parentheses around it.
		/// </summary>
		public static string PowerConsumptionInput = "(消費電力より算出入力)";

		/// <summary>
		/// Adds the hour suffix that the bare CalcTimes labels lack: 夏期_14 gives "14時" where
		/// CalcTimes holds "14". 冬期 has no case here and returns an empty string, as does any value
		/// outside the four summer times.
		/// </summary>
		public static string TimeName(CalcTimeType calcTime)
		{
			switch (calcTime)
			{
				case CalcTimeType.夏期_9: return "9時";
				case CalcTimeType.夏期_12: return "12時";
				case CalcTimeType.夏期_14: return "14時";
				case CalcTimeType.夏期_16: return "16時";
				default: return "";
			}
		}

		/// <summary>
		/// Most labels repeat the member name with the underscore turned into "・", but 遮へい体 maps to
		/// "ひさし・ルーバー". Unmatched values give "".
		/// </summary>
		public static string WallTypeName(ComponentTypes structure)
		{
			switch (structure)
			{
				case ComponentTypes.窓ガラス: return "窓ガラス";
				case ComponentTypes.外壁: return "外壁";
				case ComponentTypes.屋根: return "屋根";
				case ComponentTypes.ピロティ床: return "ピロティ床";
				case ComponentTypes.内壁: return "内壁";
				case ComponentTypes.天井_床: return "天井・床";
				case ComponentTypes.地中壁: return "地中壁";
				case ComponentTypes.土間床: return "土間床";
				case ComponentTypes.遮へい体: return "ひさし・ルーバー";
				default: return "";
			}
		}

		/// <summary>
		/// Each label names the parts the form has, joined by "＋". Single-part forms end in "のみ",
		/// and ルーバー becomes "ルーバー(縦)".
		/// </summary>
		public static string WindowRoofTypeName(WindowRoofType windowRoof)
		{
			switch (windowRoof)
			{
				case WindowRoofType.ひさし_左袖壁_右袖壁: return "ひさし＋左袖壁＋右袖壁";
				case WindowRoofType.ひさし_左袖壁: return "ひさし＋左袖壁";
				case WindowRoofType.ひさし_右袖壁: return "ひさし＋右袖壁";
				case WindowRoofType.ひさし: return "ひさしのみ";
				case WindowRoofType.左袖壁_右袖壁: return "左袖壁＋右袖壁";
				case WindowRoofType.左袖壁: return "左袖壁のみ";
				case WindowRoofType.右袖壁: return "右袖壁のみ";
				case WindowRoofType.ルーバー: return "ルーバー(縦)";
				default: return "";
			}
		}

		/// <summary>
		/// Decides whether a size entry applies to a shading form by listing the forms it does not
		/// apply to. bd1 and v1 hold only for forms with a right wing wall, bd2 and v2 only for
		/// forms with a left one, and b for forms with either. The louver sizes hold only for ルーバー,
		/// and ルーバー rejects every other size that has a case.
		/// </summary>
		public static bool WindowRoofIsSize(WindowRoofType windowRoof, WindowRoofSizeType windowRoofSize)
		{
			switch (windowRoofSize)
			{
				// For example, ひさし_右袖壁 with bd1 is not in the list below, so the result is true.
				// With bd2 it matches ひさし_右袖壁 in that list, so the result is false.
				case WindowRoofSizeType.bd1:
				case WindowRoofSizeType.v1:
					return !(windowRoof == WindowRoofType.ひさし
						|| windowRoof == WindowRoofType.ひさし_左袖壁
						|| windowRoof == WindowRoofType.左袖壁
						|| windowRoof == WindowRoofType.ルーバー);
				case WindowRoofSizeType.b:
					return !(windowRoof == WindowRoofType.ひさし
						|| windowRoof == WindowRoofType.ルーバー);
				case WindowRoofSizeType.bd2:
				case WindowRoofSizeType.v2:
					return !(windowRoof == WindowRoofType.ひさし
						|| windowRoof == WindowRoofType.ひさし_右袖壁
						|| windowRoof == WindowRoofType.右袖壁
						|| windowRoof == WindowRoofType.ルーバー);
				// These sizes are true only for the four forms that include ひさし.
				case WindowRoofSizeType.H:
				case WindowRoofSizeType.hd:
				case WindowRoofSizeType.h2:
				case WindowRoofSizeType.w:
					return !(windowRoof == WindowRoofType.右袖壁
						|| windowRoof == WindowRoofType.左袖壁
						|| windowRoof == WindowRoofType.左袖壁_右袖壁
						|| windowRoof == WindowRoofType.ルーバー);
				case WindowRoofSizeType.wLouver:
				case WindowRoofSizeType.dLouver:
				case WindowRoofSizeType.lLouver:
					return windowRoof == WindowRoofType.ルーバー;
				// A size value with no case here counts as applicable to every form.
				default:
					return true;
			}
		}

		/// <summary>
		/// This and several lookups below return text equal to the member name. Any value without a
		/// case returns an empty string.
		/// </summary>
		public static string BlindTypeName(BlindType blind)
		{
			switch (blind)
			{
				case BlindType.なし: return "なし";
				case BlindType.明色: return "明色";
				case BlindType.中間色: return "中間色";
				default: return "";
			}
		}

		/// <summary>
		/// The labels are the single Unicode Roman numeral characters, such as Ⅱ, not the ASCII
		/// letters "II", so a comparison with typed letters does not match.
		/// </summary>
		public static string ETDWallTypeName(ETDWallType etdWall)
		{
			switch (etdWall)
			{
				case ETDWallType.Ⅱ: return "Ⅱ";
				case ETDWallType.Ⅲ: return "Ⅲ";
				case ETDWallType.Ⅳ: return "Ⅳ";
				case ETDWallType.Ⅴ: return "Ⅴ";
				case ETDWallType.Ⅵ: return "Ⅵ";
				default: return "";
			}
		}

		/// <summary>
		/// The labels use the full-width ｍ. An unmatched depth returns the bare "ｍ" instead of "",
		/// so a check for empty text does not catch it.
		/// </summary>
		public static string GroundDepthName(UndergroundDepthType undergroundDepth)
		{
			switch (undergroundDepth)
			{
				case UndergroundDepthType.深さ1m: return "1ｍ";
				case UndergroundDepthType.深さ2m: return "2ｍ";
				case UndergroundDepthType.深さ3m: return "3ｍ";
				case UndergroundDepthType.深さ4m: return "4ｍ";
				case UndergroundDepthType.深さ5m: return "5ｍ";
				case UndergroundDepthType.深さ6m: return "6ｍ";
				case UndergroundDepthType.深さ8m: return "8ｍ";
				case UndergroundDepthType.深さ10m: return "10ｍ";
				default: return "ｍ";
			}
		}

		/// <summary>
		/// The first three forms are labelled with the prefix 蛍光灯 and the two LED forms with LED照明,
		/// followed by the mounting type.
		/// </summary>
		public static string LightFormTypeName(LightingLoadType lightingLoad)
		{
			switch (lightingLoad)
			{
				case LightingLoadType.下面開放形: return "蛍光灯 下面開放形";
				case LightingLoadType.ルーバー有: return "蛍光灯 ルーバー有";
				case LightingLoadType.アクリルカバー有: return "蛍光灯 アクリルカバー有";
				case LightingLoadType.LED下面開放形: return "LED照明 下面開放形";
				case LightingLoadType.LEDルーバー有: return "LED照明 ルーバー有";
				default: return "";
			}
		}

		/// <summary>
		/// LoadTotals calls this during type initialization to build its compass labels: N gives
		/// "外皮負荷 (N)", so a change here also changes those labels. 日影 and 水平 have names here but no
		/// entry in LoadTotals.
		/// </summary>
		public static string DirectionTypeName(DirectionTypes direction)
		{
			switch (direction)
			{
				case DirectionTypes.日影: return "日影";
				case DirectionTypes.水平: return "水平";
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

		public static string SunAngleTypeName(SunAngleType angle)
		{
			switch (angle)
			{
				case SunAngleType.高度: return "高度";
				case SunAngleType.方位: return "方位";
				default: return "";
			}
		}

		public static string SeasonTypeName(SeasonType season)
		{
			switch (season)
			{
				case SeasonType.夏期: return "夏期";
				case SeasonType.冬期: return "冬期";
				default: return "";
			}
		}

		/// <summary>
		/// Sub-item labels put the sub-item in parentheses after the group, as in "室内条件 (照明負荷)".
		/// The text does not always follow the member name: 計算条件_冬期の内部発熱負荷計算 shortens to "計算条件
		/// (内部発熱)", and 計算条件_全般 uses a space with no parentheses.
		/// </summary>
		public static string RoomRegistViewItemName(RoomRegistViewItemType viewItem)
		{
			switch (viewItem)
			{
				case RoomRegistViewItemType.すべて表示: return "すべて表示";
				case RoomRegistViewItemType.寸法_室数: return "寸法・室数";
				case RoomRegistViewItemType.室内条件: return "室内条件";
				case RoomRegistViewItemType.室内条件_設計用屋内条件: return "室内条件 (設計用屋内条件)";
				case RoomRegistViewItemType.室内条件_照明負荷: return "室内条件 (照明負荷)";
				case RoomRegistViewItemType.室内条件_人体負荷: return "室内条件 (人体負荷)";
				case RoomRegistViewItemType.室内条件_その他の内部発熱負荷: return "室内条件 (その他の内部発熱負荷)";
				case RoomRegistViewItemType.室内条件_すきま風負荷: return "室内条件 (すきま風負荷)";
				case RoomRegistViewItemType.室内条件_外気負荷: return "室内条件 (外気負荷)";
				case RoomRegistViewItemType.計算条件_全般: return "計算条件 全般";
				case RoomRegistViewItemType.計算条件_空調負荷区分: return "計算条件 (空調負荷区分)";
				case RoomRegistViewItemType.計算条件_顕熱負荷補正係数: return "計算条件 (顕熱負荷 補正係数)";
				case RoomRegistViewItemType.計算条件_ブラインド条件: return "計算条件 (ブラインド条件)";
				case RoomRegistViewItemType.計算条件_熱負荷値負数条件: return "計算条件 (熱負荷値 負数条件)";
				case RoomRegistViewItemType.計算条件_冬期: return "計算条件 冬期";
				case RoomRegistViewItemType.計算条件_天井高暖房設計用屋内温度補正: return "計算条件 (天井高 暖房設計用屋内温度補正)";
				case RoomRegistViewItemType.計算条件_24時間空調: return "計算条件 (24時間空調)";
				case RoomRegistViewItemType.計算条件_方位係数: return "計算条件 (方位係数)";
				case RoomRegistViewItemType.計算条件_冬期の内部発熱負荷計算: return "計算条件 (内部発熱)";
				case RoomRegistViewItemType.計算条件_加湿量計算: return "計算条件 (加湿量計算)";
				case RoomRegistViewItemType.系統_備考: return "系統・備考";
				case RoomRegistViewItemType.系統_備考_系統: return "系統・備考 (系統)";
				case RoomRegistViewItemType.系統_備考_備考: return "系統・備考 (備考)";
				default: return "";
			}
		}

		/// <summary>
		/// The members 計算しない and 計算する are shortened to "しない" and "する", the same labels that
		/// OutdoorAirCalcTypeName returns for a different enum.
		/// </summary>
		public static string SashDraftCalcTypeName(SashDraftCalcType calc)
		{
			switch (calc)
			{
				case SashDraftCalcType.計算しない: return "しない";
				case SashDraftCalcType.計算する: return "する";
				default: return "";
			}
		}

		public static string OutdoorAirCalcTypeName(CalcType calc)
		{
			switch (calc)
			{
				case CalcType.しない: return "しない";
				case CalcType.する: return "する";
				default: return "";
			}
		}

		public static string AirconCalcTypeName(AirconCalcType calc)
		{
			switch (calc)
			{
				case AirconCalcType.冷暖房負荷: return "冷暖房負荷";
				case AirconCalcType.冷房負荷のみ: return "冷房負荷のみ";
				case AirconCalcType.暖房負荷のみ: return "暖房負荷のみ";
				default: return "";
			}
		}

		public static string CeilingTempCorrectionConditionTypeName(CeilingTempCorrectionConditionType type)
		{
			switch (type)
			{
				case CeilingTempCorrectionConditionType.補正しない: return "補正しない";
				case CeilingTempCorrectionConditionType.温水暖房補正: return "温水暖房補正";
				case CeilingTempCorrectionConditionType.蒸気暖房補正: return "蒸気暖房補正";
				case CeilingTempCorrectionConditionType.補正値直接入力: return "補正値直接入力";
				default: return "";
			}
		}

		/// <summary>
		/// Same name as the AirconCalcType lookup above. The argument's enum type picks the
		/// overload at compile time, so an int value must be cast to BlindOpenType to reach this
		/// one.
		/// </summary>
		public static string AirconCalcTypeName(BlindOpenType blind)
		{
			switch (blind)
			{
				case BlindOpenType.常に閉じる: return "常に閉じる";
				case BlindOpenType.常に開く: return "常に開く";
				case BlindOpenType.日射熱取得量により開閉: return "日射熱取得量により開閉";
				default: return "";
			}
		}

		/// <summary>
		/// ゼロにする is shown with the digit added, as "ゼロ(0)にする".
		/// </summary>
		public static string LoadValueMinusTypeName(LoadValueMinusType minus)
		{
			switch (minus)
			{
				case LoadValueMinusType.ゼロにする: return "ゼロ(0)にする";
				case LoadValueMinusType.そのまま計算: return "そのまま計算する";
				default: return "";
			}
		}

		/// <summary>
		/// w and wLouver both return "w", so a label cannot be mapped back to a single member. bd1
		/// and bd2 carry an apostrophe, hd gives "h'", and h2 gives a plain "h".
		/// </summary>
		public static string WindowRoofSizeTypeName(WindowRoofSizeType type)
		{
			switch (type)
			{
				case WindowRoofSizeType.bd1: return "b'1";
				case WindowRoofSizeType.b: return "b";
				case WindowRoofSizeType.bd2: return "b'2";
				case WindowRoofSizeType.H: return "H";
				case WindowRoofSizeType.hd: return "h'";
				case WindowRoofSizeType.h2: return "h";
				case WindowRoofSizeType.v1: return "v1";
				case WindowRoofSizeType.v2: return "v2";
				case WindowRoofSizeType.w: return "w";
				case WindowRoofSizeType.wLouver: return "w";
				case WindowRoofSizeType.dLouver: return "d";
				case WindowRoofSizeType.lLouver: return "l";
				default: return "";
			}
		}

		/// <summary>
		/// 直接入力 returns the same text as DirectInput, and 住宅用BL形_防音 turns its underscore into "、".
		/// </summary>
		public static string SashDefaultTypeName(SashDefaultType type)
		{
			switch (type)
			{
				case SashDefaultType.直接入力: return "(直接入力)";
				case SashDefaultType.引違い: return "引違い";
				case SashDefaultType.片引き: return "片引き";
				case SashDefaultType.内倒し: return "内倒し";
				case SashDefaultType.すべり出し: return "すべり出し";
				case SashDefaultType.回転窓: return "回転窓";
				case SashDefaultType.引違い二重サッシ: return "引違い二重サッシ";
				case SashDefaultType.住宅用引違い: return "住宅用引違い";
				case SashDefaultType.住宅用BL形_防音: return "住宅用BL形、防音";
				default: return "";
			}
		}

		public static string AirTightnessTypeName(AirTightnessType type)
		{
			switch (type)
			{
				case AirTightnessType.A_良好: return "A (良好)";
				case AirTightnessType.B_中程度: return "B (中程度)";
				default: return "";
			}
		}

		/// <summary>
		/// The labels are bare numbers with no unit: 風速10 gives "10".
		/// </summary>
		public static string WindSpeedTypeName(WindSpeedType type)
		{
			switch (type)
			{
				case WindSpeedType.風速2: return "2";
				case WindSpeedType.風速4: return "4";
				case WindSpeedType.風速6: return "6";
				case WindSpeedType.風速8: return "8";
				case WindSpeedType.風速10: return "10";
				default: return "";
			}
		}

		/// <summary>
		/// Each label ends with its unit in brackets: W for the total, and W/m² for the two unit
		/// loads.
		/// </summary>
		public static string ValueItemTypeName(ValueItemType valueItem)
		{
			switch (valueItem)
			{
				case ValueItemType.負荷合計: return "負荷合計 [W]";
				case ValueItemType.単位負荷_室内: return "単位負荷(室内) [W/m²]";
				case ValueItemType.単位負荷_合計: return "単位負荷(合計) [W/m²]";
				default: return "";
			}
		}

		/// <summary>
		/// These names are exactly the inputs that OutputExcelSheetName expects. If one text is
		/// changed without changing the matching case there, that sheet's output name becomes "".
		/// </summary>
		public static string ExcelSheetName(ExcelSheet sheet)
		{
			switch (sheet)
			{
				case ExcelSheet.表紙: return "表紙";
				case ExcelSheet.熱負荷計算書: return "熱負荷計算書";
				case ExcelSheet.熱負荷計算書_暖房負荷率有り: return "熱負荷計算書 (暖房負荷率有り)";
				case ExcelSheet.熱負荷集計: return "熱負荷集計";
				case ExcelSheet.建物方位_太陽位置図: return "建物方位・太陽位置図";
				case ExcelSheet.温湿度条件_ETD_地中温度: return "温湿度条件・ETD・地中温度";
				case ExcelSheet.ガラス面日射面積率_SG_の算定_ひさし: return "ガラス面日射面積率(SG)の算定(ひさし)";
				case ExcelSheet.ガラス面日射面積率_SG_の算定_ルーバー: return "ガラス面日射面積率(SG)の算定(ルーバー)";
				case ExcelSheet.構造体負荷_外壁_屋根: return "構造体負荷_外壁・屋根";
				case ExcelSheet.構造体負荷_ガラス_内壁: return "構造体負荷_ガラス・内壁";
				case ExcelSheet.ガラス面日射負荷: return "ガラス面日射負荷";
				case ExcelSheet.各室設計条件: return "各室設計条件";
				case ExcelSheet.各室設計条件_すきま風: return "各室設計条件(すきま風)";
				case ExcelSheet.構造体一覧: return "構造体一覧";
				case ExcelSheet.室登録一覧_寸法_設計用屋内条件_空調室無し: return "室登録一覧 寸法・設計用屋内条件(空調室無し)";
				case ExcelSheet.室登録一覧_寸法_設計用屋内条件_空調室有り: return "室登録一覧 寸法・設計用屋内条件(空調室有り)";
				case ExcelSheet.室登録一覧_照明_人体_空調室無し: return "室登録一覧 照明・人体(空調室無し)";
				case ExcelSheet.室登録一覧_照明_人体_空調室有り: return "室登録一覧 照明・人体(空調室有り)";
				case ExcelSheet.室登録一覧_その他内部発熱_すきま風_外気_空調室無し: return "室登録一覧 その他内部発熱・すきま風・外気(空調室無し)";
				case ExcelSheet.室登録一覧_その他内部発熱_すきま風_外気_空調室有り: return "室登録一覧 その他内部発熱・すきま風・外気(空調室有り)";
				case ExcelSheet.室登録一覧_計算条件_空調室無し: return "室登録一覧 計算条件(空調室無し)";
				case ExcelSheet.室登録一覧_計算条件_空調室有り: return "室登録一覧 計算条件(空調室有り)";
				case ExcelSheet.室登録一覧_構造体_空調室無し: return "室登録一覧 構造体(空調室無し)";
				case ExcelSheet.室登録一覧_構造体_空調室有り: return "室登録一覧 構造体(空調室有り)";
				case ExcelSheet.構造体材料一覧: return "構造体材料一覧";
				default: return "";
			}
		}

		/// <summary>
		/// Passes single sheets through unchanged and folds each variant pair into one name. For
		/// example, ExcelSheetName(室登録一覧_照明_人体_空調室有り) gives "室登録一覧 照明・人体(空調室有り)", which becomes
		/// "室登録一覧 照明・人体" here. Every name ExcelSheetName returns has a case, and any other text,
		/// including "", returns "".
		/// </summary>
		public static string OutputExcelSheetName(string name)
		{
			switch (name)
			{
				case "表紙":
				case "熱負荷集計":
				case "構造体一覧":
				case "建物方位・太陽位置図":
				case "温湿度条件・ETD・地中温度":
				case "構造体負荷_外壁・屋根":
				case "ガラス面日射面積率(SG)の算定(ひさし)":
				case "ガラス面日射面積率(SG)の算定(ルーバー)":
				case "構造体負荷_ガラス・内壁":
				case "各室設計条件(すきま風)":
				case "ガラス面日射負荷":
				case "各室設計条件":
				case "構造体材料一覧":
					return name;
				case "熱負荷計算書":
				case "熱負荷計算書 (暖房負荷率有り)":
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
					return "";
			}
		}

		/// <summary>
		/// A switch on string compares ordinally and is case-sensitive, so a page type name with
		/// different casing returns "".
		/// </summary>
		public static string PageName(string title)
		{
			switch (title)
			{
				case "DesignConditionPage": return "設計条件";
				case "DistrictDataPage": return "地区データ";
				case "IndoorDataPage": return "屋内データ";
				case "GlassStructurePage": return "窓ガラス・構造体";
				case "RoomRegistPage": return "室登録";
				case "ZoneRegistPage": return "系統登録";
				case "LoadCheckPage": return "負荷確認";
				default: return "";
			}
		}

		/// <summary>
		/// 室一覧_シート and 室一覧_構造体 return the same control names as BLoopControlName does for 室一覧_シート
		/// and 室一覧_室構造体, so renaming either grid means updating both methods.
		/// </summary>
		public static string C1FlexGridName(InvalidateGrid type)
		{
			switch (type)
			{
				case InvalidateGrid.室登録画面: return "grdRoomRegistPage";
				case InvalidateGrid.室一覧_シート: return "c1grdRoomSheet";
				case InvalidateGrid.室一覧_構造体: return "c1grdStructure";
				default: return "";
			}
		}

		/// <summary>
		/// 設計条件_建物名称 and 系統_名称 both return "txtName", so that string alone cannot tell the two
		/// members apart.
		/// </summary>
		public static string BLoopControlName(BLoopControl type)
		{
			switch (type)
			{
				case BLoopControl.設計条件_件名: return "txtSubject";
				case BLoopControl.設計条件_建物名称: return "txtName";
				case BLoopControl.設計条件_所在地: return "txtLocation";
				case BLoopControl.設計条件_建物用途: return "txtBuildingUse";
				case BLoopControl.設計条件_鉄筋コンクリート造: return "reinforcedConcreteCheckBox";
				case BLoopControl.設計条件_鉄骨鉄筋コンクリート造: return "steelReinforcedConcreteCheckBox";
				case BLoopControl.設計条件_鉄骨造: return "steelFrameCheckBox";
				case BLoopControl.設計条件_木造: return "woodenCheckBox";
				case BLoopControl.設計条件_その他: return "otherCheckBox";
				// This returns the bare "other", while 設計条件_その他 above returns "otherCheckBox".
				case BLoopControl.設計条件_建物構造: return "other";
				case BLoopControl.設計条件_延床面積: return "txtArea";
				case BLoopControl.設計条件_階数_地上: return "txtGroundFloorCount";
				case BLoopControl.設計条件_階数_地下: return "txtUndergroundFloorCount";
				case BLoopControl.設計条件_建物方位_スライダー: return "sldSlider";
				case BLoopControl.設計条件_建物方位: return "txtBuildingAngle";
				case BLoopControl.構造体_ガラス種類の登録: return "btnAddGlass";
				case BLoopControl.構造体_構造体材料の登録: return "btnAddMaterial";
				case BLoopControl.構造体_記号一覧: return "c1grdNameList";
				case BLoopControl.構造体_記号名: return "txtSymbol";
				case BLoopControl.構造体_新規作成: return "btnAddNew";
				case BLoopControl.構造体_ユーザーデータ読込: return "btnReadUserData";
				case BLoopControl.構造体_ユーザーデータ登録: return "btnSaveUserData";
				case BLoopControl.構造体_ガラス種類_遮へい係数: return "c1grdGlassType";
				case BLoopControl.構造体_既定のひさし: return "cmbDefaultRoof";
				case BLoopControl.構造体_既定のルーバー: return "cmbDefaultLouver";
				case BLoopControl.構造体_構成材料: return "c1grdWallMaterial";
				case BLoopControl.構造体_熱通過率: return "c1grdWallValue";
				case BLoopControl.構造体_熱通過率Kを直接入力: return "chkDirectInputK";
				case BLoopControl.構造体_BLoopメッセージ: return "lblBloopStructureMessage";
				case BLoopControl.室一覧_シート: return "c1grdRoomSheet";
				case BLoopControl.室一覧_室情報: return "c1grdRoomInfo";
				case BLoopControl.室一覧_室構造体: return "c1grdStructure";
				case BLoopControl.室一覧_窓面積更新ボタン: return "pnlUpdate";
				case BLoopControl.系統_ツリー: return "trvZoneTree";
				case BLoopControl.系統_名称: return "txtName";
				default: return "";
			}
		}
	}
}

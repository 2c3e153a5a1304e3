/*
 * Imports data into the document that BindManager currently holds, in one of two ways: an exported
 * file from an older version is converted and loaded as the whole document, or another document is
 * merged into the open one. Both public entry points hand the work to an AnotherThreadProgress
 * worker and then read the outcome from the argument object's Status. A merge has two phases. The
 * getImport methods map each incoming ID to an existing entry with the same name, or to a new ID,
 * and stage the new entries in static fields; they also collect every category that would go over
 * its limit. Only when chkOver finds no such category do the import methods write the staged
 * entries into page and document data. The ID maps built for earlier categories are read when
 * later ones are remapped, so the order of calls matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure;
using Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Progress;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using log4net;
using Belnedex.Brarerex.AcLoad.Common;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Import
{
    using Model = Belnedex.Brarerex.AcLoad6.Model;

    /// <summary>
    /// データファイルのインポートを行うクラスです
    /// </summary>
    public static class ImportManager
    {
        /// <summary>
        /// Carries the result back from the worker. DoWork writes Status, and the public method
        /// reads it right after RunWorkerAsync returns, so this object is the only result channel.
        /// </summary>
        public class RunWorkerAsyncArgument
        {
            /// <summary>
            /// Starts as false, so any path that never sets it is reported as not completed.
            /// </summary>
            private bool status = false;
            public bool Status
            {
                set { status = value; }
                get { return status; }
            }
        }

        /// <summary>
        /// Adds the path of the file to import. The path is set only through the constructor and is
        /// read-only after that.
        /// </summary>
        public class ImportRunWorkerAsyncArgument : RunWorkerAsyncArgument
        {
            private string importFilePath;
            public string ImportFilePath
            {
                get { return importFilePath; }
            }

            public ImportRunWorkerAsyncArgument(string importFilePath)
            {
                this.importFilePath = importFilePath;
            }
        }

        #region 動作モード

        /// <summary>
        /// ToMDB is fixed at 1 and the members after it count up from there, so RenameMDB is 2,
        /// GetJSON is 3 and ConvertR3 is 4.
        /// </summary>
        private enum ConvertType
        {
            ToMDB = 1,
            RenameMDB,
            GetJSON,
            ConvertR3,
        }

        #endregion
        
        #region プロパティ

        // 取り込み結果の確認用
        private static Dictionary<int, int> impIndoorConditionsID;
        /// <summary>
        /// Each category has a dictionary and a list. The dictionary maps an ID in the incoming
        /// document to the ID that entry gets in the current one: either an existing entry matched
        /// by name, or a newly issued ID. The list holds only the entries that must be added.
        /// </summary>
        private static List<IndoorConditionDc> impIndoorConditions;
        private static Dictionary<int, int> impLightingPowerConsumptionsID;
        private static List<LightingPowerConsumptionDc> impLightingPowerConsumptions;
        private static Dictionary<int, int> impHumanCalorificValuesID;
        private static List<HumanCalorificValueDc> impHumanCalorificValues;
        private static Dictionary<int, int> impOfficeMachinePowerConsumptionsID;
        private static List<OfficeMachinePowerConsumptionDc> impOfficeMachinePowerConsumptions;
        private static Dictionary<int, int> impNonAirconNextRoomTempsID;
        private static List<NonAirconRoomDc> impNonAirconNextRoomTemps;
        /// <summary>
        /// Glasses and materials have no ID map. They keep their incoming IDs, and any whose ID
        /// already exists in the document are dropped before staging.
        /// </summary>
        private static List<Model.Entity.Glass> impGlasses;
        private static List<Model.Entity.Material> impMaterials;
        private static Dictionary<int, int> impWindowRoofsID;
        private static List<WindowRoofSymbolNameDc> impWindowRoofs;
        private static Dictionary<int, int> impStructuresID;
        private static List<Model.Entity.StructureInfo> impStructures;
        /// <summary>
        /// Layer rows of the newly staged structures. Their WallID has been rewritten to the new
        /// structure ID.
        /// </summary>
        private static List<Model.Entity.StructureMaterial> impStructureMaterials;
        /// <summary>
        /// Filled by getImportRoom and read by importRoom. Only rooms not matched by number, name
        /// and floor are staged in impRooms.
        /// </summary>
        private static Dictionary<int, int> impRoomsID;
        private static List<RoomDc> impRooms;
        /// <summary>
        /// Filled by getImportZone before rooms are staged; getImportRoom uses it to rewrite every
        /// new room's ZoneID.
        /// </summary>
        private static Dictionary<int, int> impZonesID;
        private static List<Model.Entity.Zone> impZones;

        /// <summary> 画面データを操作するクラスを取得・設定します </summary>
        private static BindManager BM { get; set; } = BindManager.Get(string.Empty);

        /// <summary>
        /// Bracketed labels of categories whose current count plus staged count is over the limit.
        /// The list is reset at the start of each merge, and chkOver shows it to the user.
        /// </summary>
        private static List<string> overItems = new List<string>();

        /// <summary>
        /// The logger is keyed on the declaring type through reflection.
        /// </summary>
        private static readonly ILog logger =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        #endregion

        #region インポート処理

        #region 旧バージョンデータインポート

        /// <summary>
        /// エクスポートされた旧バージョンデータのインポートを開始します
        /// </summary>
        /// <param name="ownerForm">親フォーム</param>
        /// <param name="importFilePath">読み込むファイルのパス</param>
        /// <returns> true : 完了 false : キャンセル</returns>
        public static bool ImportOldData(Window ownerForm, string importFilePath)
        {
            //メイン（重たい処理：サブスレッドで実行するメソッド）
            AnotherThreadProgress progress = new AnotherThreadProgress();
            // ProgressChanged is subscribed, but the handler does nothing; the dialog is updated
            // through the ReportProgress calls in DoWork.
            progress.DoWork += importOldData_DoWork;
            progress.ProgressChanged += importOldData_ProgressChanged;
            
            //doworkに渡す引数
            ImportRunWorkerAsyncArgument argument = new ImportRunWorkerAsyncArgument(importFilePath);

            // Runs importOldData_DoWork with the owner window, a title, a message, two false
            // options and the argument. Status is read right after this call, so the result is
            // whatever the worker has written by the time the call returns.
            progress.RunWorkerAsync(ownerForm, "旧バージョンデータインポート", "処理中...",
                false, false, argument);

            if (argument.Status)
            {
                // Tells listeners the path of the loaded file, only on success. The
                // null-conditional call means having no subscriber is harmless.
                BM.OnFileLoaded?.Invoke(importFilePath, null);
                string message = "旧バージョンデータのインポートが完了しました。";
                MessageBox.Show(ownerForm, message, Constant.AppTitle,
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }

            return argument.Status;
        }
        
        /// <summary>
        /// Works in this order: extract the file, rebuild the document from EntityData.json plus
        /// the split room-structure files, delete the extracted folder, apply conversions for the
        /// newer version, and hand the result to BindManager as JSON. Progress is reported at 10,
        /// 30, 60 and 90 percent.
        /// </summary>
        private static void importOldData_DoWork(object sender, DoWorkEventArgs e)
        {
            AnotherThreadProgress progress = (AnotherThreadProgress)sender;
            ImportRunWorkerAsyncArgument rWAsyncArgument = (ImportRunWorkerAsyncArgument)e.Argument;
            // Reset first, so that any exception or a rejected load leaves the caller with false.
            rWAsyncArgument.Status = false;

            logger.Info(LogUtility.GetStartLog("ImportFilePath:{0}", rWAsyncArgument.ImportFilePath));

            // The finally block shows an error box and writes a debug log only when this holds
            // text; otherwise it writes the normal end log.
            string logMessage = "";
            try
            {
                progress.ReportProgress("旧データ 準備中...", 10, true);

                string jsonData = "";
                string importFolderPath = "";
                // Returns the document and, through the out parameter, the folder the file was
                // extracted to. That folder is later read for EntityData.json and RoomStructures
                // and then deleted.
                AlmDocument r4ImportData = EntityBase.LoadFile<AlmDocument>(rWAsyncArgument.ImportFilePath, null, out importFolderPath);

                // The disposable scope closes before the converted document is serialized and
                // loaded into BindManager.
                using (new TemporaryFile())
                {
                    progress.ReportProgress("旧データ 読み出し中...", 30, true);

                    #region 名称データ読み込み

                    #region 室構造データの複合化
                    // Room structures can be stored as separate JSON files, each holding a list;
                    // all the lists are concatenated here.
                    List<RoomStructure> roomStructures = new List<RoomStructure>();
                    string dataFolder = Path.Combine(importFolderPath, "RoomStructures");
                    if (Directory.Exists(dataFolder))
                    {
                        var roomstructFilePathList = Directory.GetFiles(dataFolder).ToList();
                        // Paths are sorted because Directory.GetFiles gives no guaranteed order;
                        // sorting makes the combined list follow file-name order.
                        roomstructFilePathList.Sort();
                        foreach (var roomstructFilePath in roomstructFilePathList)
                        {
                            List<RoomStructure> roomstructData = EntityBase.DeserializeJsonFile<List<RoomStructure>>(roomstructFilePath);
                            roomStructures.AddRange(roomstructData);
                        }
                    }
                    // Any list read from files replaces the embedded one. If there are no files
                    // and the embedded list is null, an empty list is used so later Where and
                    // ForEach calls have something to iterate.
                    if (roomStructures.Any())
                    {
                        r4ImportData.RoomStructures = roomStructures;
                    }
                    else if (r4ImportData.RoomStructures == null)
                    {
                        r4ImportData.RoomStructures = new List<RoomStructure>();
                    }
                    #endregion

                    // Load results are not carried over; both lists start empty.
                    r4ImportData.RoomLoads = new List<RoomLoad>();
                    r4ImportData.ZoneLoads = new List<ZoneLoad>();
                    // EntityData.json holds the main document body and is read as UTF-8.
                    jsonData = File.ReadAllText(Path.Combine(importFolderPath, "EntityData.json"), Encoding.UTF8);

                    #endregion

                    // r4ImportData is replaced here by the document read from EntityData.json, so
                    // values set on the LoadFile result above do not reach it. The next call
                    // applies the room-structure files and the empty load lists again, this time
                    // to the new object.
                    r4ImportData = EntityBase.DeserializeJsonString<AlmDocument>(jsonData);
                    DeserializeSplitBigComponents(r4ImportData, importFolderPath);
                    // The extracted folder is deleted recursively once both reads are done. Every
                    // later step works only on the in-memory document.
                    Directory.Delete(importFolderPath, true);

                    #region バージョンアップによる変換

                    #region 扉の隙間風負荷の初期化
                    progress.ReportProgress("旧データ 変換中...", 60, true);

                    //設定
                    if (!r4ImportData.Information.IsCalcStructureEnabled)
                    {
                        // When the imported information has structure calculation turned off,
                        // every room structure is switched on.
                        r4ImportData.RoomStructures.ForEach(x => x.IsEnabled = true);
                    }

                    //入力分担データのインポート互換性のため
                    foreach (var room in r4ImportData.RoomContainer.Items)
                    {
                        // The four door draft values are cleared on every room, so imported values
                        // for them never reach the document.
                        room.DraftLoadDoorSummerAirVolume = null;
                        room.DraftLoadDoorSummerVentilationCount = null;
                        room.DraftLoadDoorWinterAirVolume = null;
                        room.DraftLoadDoorWinterVentilationCount = null;
                    }
                    #endregion

                    #region ガラス名称をマスタの名称に合わせる
                    // Looks up the master glass with ID "25". Structures that point at that ID and
                    // still carry the given literal name take the master entry's name; low_E_Glass
                    // is the same object, so the name comes from that master row. For example, a
                    // structure with GlassID "25" and the old literal name ends up with whatever
                    // name master "25" has.
                    var clearGlass = BM.MasterData.Glasses.FirstOrDefault(glassItem => glassItem.ID == "25");
                    var low_E_Glass = clearGlass;
                    foreach (var structureData in r4ImportData.Structures.Where(structureData => structureData.GlassID == clearGlass.ID && structureData.GlassName == "透明ガラス6mm(外側)＋低放射ガラス(Low-ε)6mm(内側)"))
                    {
                        structureData.GlassName = low_E_Glass.Name;
                    }

                    // The same renaming for master glass "26" and its own literal name.
                    clearGlass = BM.MasterData.Glasses.FirstOrDefault(glassItem => glassItem.ID == "26");
                    low_E_Glass = clearGlass;
                    foreach (var structureData in r4ImportData.Structures.Where(structureData => structureData.GlassID == clearGlass.ID && structureData.GlassName == "低放射ガラス(Low-ε)6mm(外側)＋透明ガラス6mm(内側)"))
                    {
                        structureData.GlassName = low_E_Glass.Name;
                    }
                    #endregion

                    #region 気密性が未定義の窓の修正
                    // Glass room structures whose AirTightness is not a defined member of
                    // AirTightnessType have both AirTightness and DraftSash set to None.
                    foreach (var roomstruct in r4ImportData.RoomStructures.Where(roomst => roomst.StructureType == ComponentTypes.Glass && !Enum.IsDefined(typeof(AirTightnessType), roomst.AirTightness)))
                    {
                        roomstruct.DraftSash = SashDefaultType.None;
                        roomstruct.AirTightness = AirTightnessType.None;
                    }
                    #endregion

                    #endregion

                    progress.ReportProgress("旧データ 反映中...", 90, true);

                    //インポート
                    r4ImportData.Information.FormatVersion = AlmDocument.FormatVersion;

                }
                // 物件名称の取得
                var subject = BM.DocData.Information.Subject;

                // The converted document has just been stamped with the current FormatVersion. It
                // is turned back into JSON so BindManager loads it through its JSON path. The
                // current Subject was read before this so it can be written back after loading.
                jsonData = r4ImportData.SerializeJson();

                // On success, the saved Subject is restored, the pages are refreshed and Status
                // becomes true. If the load is rejected, Status stays false and no message is
                // shown.
                if (BM.JsonToDocumentData(jsonData, true))
                {
                    BM.DocData.Information.Subject = subject;

                    // Runs after Subject is restored, so the pages show the restored name.
                    BM.SetPageData();

                    rWAsyncArgument.Status = true;
                }
            }
            finally
            {
                // The finally block has no catch, so an exception still propagates after this
                // block runs.
                if (!string.IsNullOrEmpty(logMessage))
                {
                    MessageBox.Show("インポート中にエラーが発生しました。処理を中断します。" + Environment.NewLine+Environment.NewLine+logMessage,
                        Constant.AppTitle,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    //ログ出力
                    logger.DebugFormat(logMessage + (" {0}"), ReflectionUtility.GetCurrentMethodName(1));
                }
                else
                {
                    logger.Info(LogUtility.GetEndLog("ImportFilePath:{0}", rWAsyncArgument.ImportFilePath));
                }
            }
        }

        /// <summary>
        /// Empty. Progress display is handled by ReportProgress inside DoWork.
        /// </summary>
        private static void importOldData_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }
        #endregion

        #region R3dからの分担データを取込む
        /// <summary>
        /// 入力分担データのインポートを開始します
        /// </summary>
        /// <param name="ownerForm">親フォーム</param>
        /// <returns> true : 完了 false : キャンセル</returns>
        public static bool CombiningData(Window ownerForm, string importFilePath)
        {
            //メイン（重たい処理：サブスレッドで実行するメソッド）
            AnotherThreadProgress progress = new AnotherThreadProgress();
            // Unlike the old-data path, a successful merge does not raise OnFileLoaded; only the
            // completion message is shown.
            progress.DoWork += combiningData_DoWork;
            progress.ProgressChanged += combiningData_ProgressChanged;

            //doworkに渡す引数
            ImportRunWorkerAsyncArgument argument = new ImportRunWorkerAsyncArgument(importFilePath);

            progress.RunWorkerAsync(ownerForm, "入力分担データインポート", "処理中...",
                false, false, argument);

            if (argument.Status)
            {
                string message = "入力分担データのインポートが完了しました。";
                MessageBox.Show(ownerForm, message, Constant.AppTitle,
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }

            return argument.Status;
        }

        /// <summary>
        /// Only logs around importCombiningData and stores its result in Status. If the merge
        /// throws, the end log is skipped.
        /// </summary>
        private static void combiningData_DoWork(object sender, DoWorkEventArgs e)
        {
            AnotherThreadProgress progress = (AnotherThreadProgress)sender;
            ImportRunWorkerAsyncArgument rWAsyncArgument = (ImportRunWorkerAsyncArgument)e.Argument;
            // Reset so the caller sees false if the merge throws.
            rWAsyncArgument.Status = false;

            logger.Info(LogUtility.GetStartLog("ImportFilePath:{0}", rWAsyncArgument.ImportFilePath));

            rWAsyncArgument.Status = importCombiningData(rWAsyncArgument.ImportFilePath, progress);

            logger.Info(LogUtility.GetEndLog("ImportFilePath:{0}", rWAsyncArgument.ImportFilePath));
        }

        /// <summary>
        /// 入力分担データの取込みサブメソッドです
        /// </summary>
        /// <param name="importFilePath">取込対象ファイルの絶対パス</param>
        /// <param name="progress">プログレス</param>
        /// <returns>True：完了　False：未完了</returns>
        private static bool importCombiningData(string importFilePath, AnotherThreadProgress progress)
        {
            // result stays false on every early return and on any exception, and the finally block
            // uses that to roll back the ID counters.
            bool result = false;
            // The merge is split into seven reported steps before the final 100 percent report.
            int divide = 7;    //進捗の分割数
            int currentDivide = 0;  //現在の進捗段階

            AlmDocument almDoc = null;
            // 登録可能数チェック用
            int impIndoorConditionCount = IndoorConditionDc.MaxID;
            // Staging issues new IDs through NewID and the GetNew methods. The MaxID values saved
            // here are written back by the finally block whenever the merge does not finish, so an
            // aborted merge leaves these counters as they were.
            int impLightingPowerConsumptionCount = LightingPowerConsumptionDc.MaxID;
            int impHumanCalorificValueCount = HumanCalorificValueDc.MaxID;
            int impOfficeMachinePowerConsumptionCount = OfficeMachinePowerConsumptionDc.MaxID;
            int impNonAirconRoomCount = NonAirconRoomDc.MaxID;

            int impWindowRoofCount = GlassStructure.MaxWindowRoofID;
            int impStructureCount = GlassStructure.MaxGlassStructureID;

            int impRoomCount = RoomRegist.MaxRoomID;

            int maxZoneID = ZoneTreeItemDc.MaxID;
            try
            {
                progress.ReportProgress("読込中...", (currentDivide++ / divide) * 100, true);

                // Extracts the archive and returns the folder; EntityData.json in that folder
                // holds the document body.
                string importFolderPath = EntityBase.ExtractFile(importFilePath);
                string jsonData = File.ReadAllText(Path.Combine(importFolderPath, "EntityData.json"), Encoding.UTF8);

                almDoc = EntityBase.DeserializeJsonString<AlmDocument>(jsonData);

                // If the body cannot be turned into a document, the merge stops with false and
                // nothing has been staged.
                if (almDoc == null)
                {
                    return result;
                }

                DeserializeSplitBigComponents(almDoc, importFolderPath);

                // Cleared for each run, so labels from an earlier merge cannot abort this one.
                overItems = new List<string>();

                progress.ReportProgress("地区データ インポート中...", (currentDivide++ / divide) * 100, true);

                // The five condition categories are independent of each other. Their ID maps are
                // read later by getImportRoom and importRoom.
                getImportIndoorConditions(almDoc);
                getImportLightingPowerConsumptions(almDoc);
                getImportHumanCalorificValues(almDoc);
                getImportOfficeMachinePowerConsumptions(almDoc);
                getImportNonAirconNextRoomTemps(almDoc);

                progress.ReportProgress("窓ガラス・構造体 インポート中...", (currentDivide++ / divide) * 100, true);

                // Glasses and materials are staged before structures, because getImportStructures
                // checks GlassID and MaterialID against impGlasses and impMaterials. Window roofs
                // also come first, because structures rewrite DefaultWindowRoofID through
                // impWindowRoofsID.
                getImportGlasses(almDoc);
                getImportMaterials(almDoc);
                getImportWindowRoofs(almDoc);
                getImportStructures(almDoc);

                progress.ReportProgress("系統 インポート中...", (currentDivide++ / divide) * 100, true);

                // Zones must be staged before rooms, because getImportRoom reads impZonesID. A
                // rejected zone layout has already shown its own message, so this simply returns
                // false.
                if (!getImportZone(almDoc))
                {
                    return result;
                }

                progress.ReportProgress("室 インポート中...", (currentDivide++ / divide) * 100, true);

                // Rooms come last among the staging steps. They read the ID maps of zones,
                // structures, window roofs and non-air-conditioned rooms.
                getImportRoom(almDoc);

                progress.ReportProgress("登録可能数のチェック", (currentDivide++ / divide) * 100, true);

                // Up to this point the page and document lists have only been read. Staged entries
                // are written only if no category is over its limit.
                if (!chkOver())
                {
                    return result;
                }

                progress.ReportProgress("インポート中...", (currentDivide++ / divide) * 100, true);

                // The write phase. importZone runs before importRoom because importRoom looks up
                // each room's zone by its new ID to fill in the zone name.
                importIndoorConditions();
                importLightingPowerConsumptions();
                importHumanCalorificValues();
                importOfficeMachinePowerConsumptions();
                importNonAirconNextRoomTemps();
                importGlasses();
                importMaterials();
                importWindowRoofs();
                importStructures();
                importZone();
                importRoom();

                // These two calls run only after every list has been filled, so they see the
                // merged entries.
                ZoneRegist.CopyRoomRegist();
                BM.SetDocData(ProsessMode.ImportMdb);

                result = true;

                progress.ReportProgress("インポート完了", 100, true);
            }
            finally
            {
                // Runs on an early return and on an exception alike, putting back every counter
                // saved at the start.
                if(!result)
                {
                    IndoorConditionDc.MaxID = impIndoorConditionCount;
                    LightingPowerConsumptionDc.MaxID = impLightingPowerConsumptionCount;
                    HumanCalorificValueDc.MaxID = impHumanCalorificValueCount;
                    OfficeMachinePowerConsumptionDc.MaxID = impOfficeMachinePowerConsumptionCount;
                    NonAirconRoomDc.MaxID = impNonAirconRoomCount;

                    GlassStructure.MaxWindowRoofID = impWindowRoofCount;
                    GlassStructure.MaxGlassStructureID = impStructureCount;

                    RoomRegist.MaxRoomID = impRoomCount;

                    ZoneTreeItemDc.MaxID = maxZoneID;
                }
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the parts of a document stored outside EntityData.json. Room structures come
        /// from the files in the RoomStructures folder, read in sorted path order. Any list read
        /// from files replaces the embedded one, and a null embedded list becomes empty. For
        /// example, a.json with 2 items and b.json with 3 gives 5 items in that order. The room and
        /// zone load lists are always reset to empty.
        /// </summary>
        private static void DeserializeSplitBigComponents(AlmDocument impDoc, string extractedFolderPath)
        {
            //室固有部位データの複合化
            var roomStructures = new List<RoomStructure>();
            string dataFolder = Path.Combine(extractedFolderPath, "RoomStructures");
            if (Directory.Exists(dataFolder))
            {
                var roomstructFilePathList = Directory.GetFiles(dataFolder).ToList();
                roomstructFilePathList.Sort();
                foreach (var roomstructFilePath in roomstructFilePathList)
                {
                    List<RoomStructure> roomstructData = EntityBase.DeserializeJsonFile<List<RoomStructure>>(roomstructFilePath);
                    roomStructures.AddRange(roomstructData);
                }
            }
            if (roomStructures.Any())
            {
                impDoc.RoomStructures = roomStructures;
            }
            else if (impDoc.RoomStructures == null)
            {
                impDoc.RoomStructures = new List<RoomStructure>();
            }

            //室負荷データ
            impDoc.RoomLoads = new List<RoomLoad>();

            //系統負荷データ
            impDoc.ZoneLoads = new List<ZoneLoad>();
        }

        #region 地区データ
        /// <summary>
        /// Matches each incoming condition to a current one by name. For example, incoming ID 3
        /// whose name matches current ID 12 maps 3 to 12 and is not staged. Incoming ID 4 with no
        /// match gets NewID, say 21: the map records 4 to 21, the incoming object is renumbered to
        /// 21 and a copy is staged. The limit counts current rows that are not read-only and have a
        /// positive ID, plus the staged rows.
        /// </summary>
        private static void getImportIndoorConditions(AlmDocument impDoc)
        {
            impIndoorConditionsID = new Dictionary<int, int>();
            impIndoorConditions = new List<IndoorConditionDc>();
            var current = BM.PageData.IndoorData.IndoorConditionItemsSource;
            foreach (var impIC in impDoc.IndoorConditions)
            {
                int? id = current.Find(x => x.Name == impIC.Name)?.ID;
                // If two incoming entries share an ID, the later one's mapping overwrites the
                // earlier one.
                impIndoorConditionsID[impIC.ID] = id ?? IndoorConditionDc.NewID();
                if (id == null)
                {
                    // The incoming object is renumbered before copying, so the staged copy already
                    // has its new ID.
                    impIC.ID = impIndoorConditionsID[impIC.ID];
                    impIndoorConditions.Add(ReflectionUtility.CopyInstance<IndoorConditionDc>(impIC, true));
                }
            }
            if (current.FindAll(x => !x.IsReadOnly && x.ID > 0).Count() + impIndoorConditions.Count > (int)Constant.MaxIndoorConditionAddCount)
            {
                overItems.Add("【設計用屋内条件】");
            }
        }
        /// <summary>
        /// Same name-matching and limit check as the indoor conditions, using the lighting list and
        /// its ID counter. The limit is also MaxIndoorConditionAddCount.
        /// </summary>
        private static void getImportLightingPowerConsumptions(AlmDocument impDoc)
        {
            impLightingPowerConsumptionsID = new Dictionary<int, int>();
            impLightingPowerConsumptions = new List<LightingPowerConsumptionDc>();
            var current = BM.PageData.IndoorData.LightingPowerConsumptionItemsSource;
            foreach (var impLPC in impDoc.LightingPowerConsumptions)
            {
                int? id = current.Find(x => x.Name == impLPC.Name)?.ID;
                impLightingPowerConsumptionsID[impLPC.ID] = id ?? LightingPowerConsumptionDc.NewID();
                if (id == null)
                {
                    impLPC.ID = impLightingPowerConsumptionsID[impLPC.ID];
                    impLightingPowerConsumptions.Add(ReflectionUtility.CopyInstance<LightingPowerConsumptionDc>(impLPC, true));
                }
            }

            if (current.FindAll(x => !x.IsReadOnly && x.ID > 0).Count() + impLightingPowerConsumptions.Count > (int)Constant.MaxIndoorConditionAddCount)
            {
                overItems.Add("【照明器具の消費電力】");
            }
        }
        /// <summary>
        /// Same pattern for human heat values, checked against the same add limit.
        /// </summary>
        private static void getImportHumanCalorificValues(AlmDocument impDoc)
        {
            impHumanCalorificValuesID = new Dictionary<int, int>();
            impHumanCalorificValues = new List<HumanCalorificValueDc>();
            var current = BM.PageData.IndoorData.HumanCalorificValueItemsSource;
            foreach (var impHCV in impDoc.HumanCalorificValues)
            {
                int? id = current.Find(x => x.Name == impHCV.Name)?.ID;
                impHumanCalorificValuesID[impHCV.ID] = id ?? HumanCalorificValueDc.NewID();
                if (id == null)
                {
                    impHCV.ID = impHumanCalorificValuesID[impHCV.ID];
                    impHumanCalorificValues.Add(ReflectionUtility.CopyInstance<HumanCalorificValueDc>(impHCV, true));
                }
            }
            if (current.FindAll(x => !x.IsReadOnly && x.ID > 0).Count() + impHumanCalorificValues.Count > (int)Constant.MaxIndoorConditionAddCount)
            {
                overItems.Add("【人体発熱量】");
            }
        }
        /// <summary>
        /// Same pattern for office and OA equipment consumption, checked against the same add
        /// limit.
        /// </summary>
        private static void getImportOfficeMachinePowerConsumptions(AlmDocument impDoc)
        {
            impOfficeMachinePowerConsumptionsID = new Dictionary<int, int>();
            impOfficeMachinePowerConsumptions = new List<OfficeMachinePowerConsumptionDc>();
            var current = BM.PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource;
            foreach (var impOMPC in impDoc.OfficeMachinePowerConsumptions)
            {
                int? id = current.Find(x => x.Name == impOMPC.Name)?.ID;
                impOfficeMachinePowerConsumptionsID[impOMPC.ID] = id ?? OfficeMachinePowerConsumptionDc.NewID();
                if (id == null)
                {
                    impOMPC.ID = impOfficeMachinePowerConsumptionsID[impOMPC.ID];
                    impOfficeMachinePowerConsumptions.Add(ReflectionUtility.CopyInstance<OfficeMachinePowerConsumptionDc>(impOMPC, true));
                }
            }

            if (current.FindAll(x => !x.IsReadOnly && x.ID > 0).Count() + impOfficeMachinePowerConsumptions.Count > (int)Constant.MaxIndoorConditionAddCount)
            {
                overItems.Add("【事務機器、OA機器の消費電力】");
            }
        }
        /// <summary>
        /// Same pattern for non-air-conditioned adjacent rooms. getImportRoom later uses this map
        /// to rewrite NonAirconNextRoomID on room structures.
        /// </summary>
        private static void getImportNonAirconNextRoomTemps(AlmDocument impDoc)
        {
            impNonAirconNextRoomTempsID = new Dictionary<int, int>();
            impNonAirconNextRoomTemps = new List<NonAirconRoomDc>();
            var current = BM.PageData.IndoorData.NonAirconRoomItemsSource;
            foreach (var impNANRT in impDoc.NonAirconNextRoomTemps)
            {
                int? id = current.Find(x => x.Name == impNANRT.Name)?.ID;
                impNonAirconNextRoomTempsID[impNANRT.ID] = id ?? NonAirconRoomDc.NewID();
                if (id == null)
                {
                    impNANRT.ID = impNonAirconNextRoomTempsID[impNANRT.ID];
                    impNonAirconNextRoomTemps.Add(ReflectionUtility.CopyInstance<NonAirconRoomDc>(impNANRT, true));
                }
            }
            if (current.FindAll(x => !x.IsReadOnly && x.ID > 0).Count() + impNonAirconNextRoomTemps.Count > (int)Constant.MaxIndoorConditionAddCount)
            {
                overItems.Add("【非空調隣室温度】");
            }
        }

        #endregion
        #region 窓ガラス・構造体
        /// <summary>
        /// Glasses are matched by ID, not by name. Incoming glasses whose ID already exists in the
        /// document are removed from the incoming list itself, and the rest are staged unchanged.
        /// The limit counts current glasses that are not read-only.
        /// </summary>
        private static void getImportGlasses(AlmDocument impDoc)
        {
            impGlasses = new List<Model.Entity.Glass>();
            impDoc.Glasses.RemoveAll(x => BM.DocData.Glasses.Exists(y => y.ID == x.ID));
            impGlasses.AddRange(impDoc.Glasses);
            if (BM.DocData.Glasses.FindAll(x => !x.IsReadOnly).Count() + impGlasses.Count > (int)Constant.MaxGlassesAddCount)
            {
                overItems.Add("【ガラス種類】");
            }
        }
        /// <summary>
        /// Same ID-based filtering and limit check for structure materials, using
        /// MaxMaterialsAddCount.
        /// </summary>
        private static void getImportMaterials(AlmDocument impDoc)
        {
            impMaterials = new List<Model.Entity.Material>();
            impDoc.Materials.RemoveAll(x => BM.DocData.Materials.Exists(y => y.ID == x.ID));
            impMaterials.AddRange(impDoc.Materials);
            if (BM.DocData.Materials.FindAll(x => !x.IsReadOnly).Count() + impMaterials.Count > (int)Constant.MaxMaterialsAddCount)
            {
                overItems.Add("【構造体材料】");
            }
        }
        /// <summary>
        /// Name-matching as for the indoor conditions, but new IDs come from
        /// GlassStructure.GetNewWindowRoofID. The limit counts entries with a positive ID against
        /// MaxStructureCount.
        /// </summary>
        private static void getImportWindowRoofs(AlmDocument impDoc)
        {
            impWindowRoofsID = new Dictionary<int, int>();
            impWindowRoofs = new List<WindowRoofSymbolNameDc>();
            var current = BM.PageData.GlassStructure.WindowRoof.NameListItemSource;
            foreach (var impWR in impDoc.WindowRoofs)
            {
                int? id = current.Find(x => x.Name == impWR.Name)?.ID;
                impWindowRoofsID[impWR.ID] = id ?? GlassStructure.GetNewWindowRoofID();
                if (id == null)
                {
                    impWR.ID = impWindowRoofsID[impWR.ID];
                    impWindowRoofs.Add(ReflectionUtility.CopyInstance<WindowRoofSymbolNameDc>(impWR, true));
                }
            }
            if (current.FindAll(x => x.ID > 0).Count() + impWindowRoofs.Count > (int)Constant.MaxStructureCount)
            {
                overItems.Add("【ひさし】");
            }
        }
        /// <summary>
        /// Looks up each incoming structure's name in the eight structure lists, in the order
        /// Glass, Outer, Roof, Piloti, Inner, CeilingOrFloor, GroundWall, GroundFloor. The first
        /// match wins, whatever the incoming StructureKind is. Unmatched structures get a new ID,
        /// have their glass, window-roof and layer references checked or rewritten, and are counted
        /// per kind for the limit check.
        /// </summary>
        private static void getImportStructures(AlmDocument impDoc)
        {
            impStructuresID = new Dictionary<int, int>();
            impStructures = new List<Model.Entity.StructureInfo>();
            impStructureMaterials = new List<Model.Entity.StructureMaterial>();

            // Every ComponentTypes value starts at zero, so the increment below always finds its
            // key.
            var structureCountDic = new Dictionary<ComponentTypes, int>();
            foreach (var componentType in Enum.GetValues(typeof(ComponentTypes)).Cast<ComponentTypes>())
            {
                structureCountDic[componentType] = 0;
            }
            var currents = BM.PageData.GlassStructure;
            foreach (var impStructure in impDoc.Structures)
            {
                int? id = currents.Glass.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID;
                if (!id.HasValue)
                    id = currents.Outer.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID;
                if (!id.HasValue)
                    id = currents.Roof.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID;
                if (!id.HasValue)
                    id = currents.Piloti.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID;
                if (!id.HasValue)
                    id = currents.Inner.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID;
                if (!id.HasValue)
                    id = currents.CeilingOrFloor.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID;
                if (!id.HasValue)
                    id = currents.GroundWall.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID;
                if (!id.HasValue)
                    id = currents.GroundFloor.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID;

                impStructuresID[impStructure.ID] = id ?? GlassStructure.GetNewGlassStructureID();
                if (!id.HasValue)
                {
                    // The old ID is kept because the layer rows still refer to the structure by
                    // its incoming ID.
                    int oldID = impStructure.ID;
                    impStructure.ID = impStructuresID[oldID];
                    if (impStructure.StructureKind == ComponentTypes.Glass)
                    {
                        // "0" means no glass. Any other ID is looked for in the document, then
                        // among the staged glasses. If it is not found or the name differs, the
                        // reference is reset; for example, GlassID "30" found under a different
                        // name becomes "0".
                        if (impStructure.GlassID != "0")
                        {
                            var glass = BM.DocData.Glasses.Find(x => x.ID == impStructure.GlassID);
                            if (glass == null)
                            {
                                glass = impGlasses.Find(x => x.ID == impStructure.GlassID);
                            }
                            if (glass == null || glass.Name != impStructure.GlassName)
                            {
                                impStructure.GlassID = "0";
                            }
                        }
                        // A DefaultWindowRoofID that is not in the window-roof map is left as it
                        // is.
                        if (impWindowRoofsID.ContainsKey(impStructure.DefaultWindowRoofID))
                        {
                            impStructure.DefaultWindowRoofID = impWindowRoofsID[impStructure.DefaultWindowRoofID];
                        }
                    }
                    impStructures.Add(impStructure);

                    // Layer rows are given the negated new ID so that later lookups by old ID
                    // cannot pick them up again. For example, if structure 5 becomes 7 and a later
                    // structure 7 becomes 9, rows moved to 7 would be matched a second time;
                    // stored as -7 they are skipped. This holds as long as incoming IDs are
                    // positive.
                    foreach (var structureMaterial in impDoc.StructureMaterials.FindAll(x => x.WallID == oldID))
                    {
                        structureMaterial.WallID = impStructuresID[oldID] * -1;
                        // MaterialID 0 means no material. Otherwise the same lookup-then-name
                        // check as for glass decides whether the reference is kept or reset to 0.
                        if (structureMaterial.MaterialID != 0)
                        {
                            var material = BM.DocData.Materials.Find(x => x.ID == structureMaterial.MaterialID);
                            if (material == null)
                            {
                                material = impMaterials.Find(x => x.ID == structureMaterial.MaterialID);
                            }
                            if (material == null || material.Name != structureMaterial.Name)
                            {
                                structureMaterial.MaterialID = 0;
                            }
                        }
                        impStructureMaterials.Add(structureMaterial);
                    }
                    structureCountDic[impStructure.StructureKind]++;
                }
            }
            // Flips every staged WallID back to positive once all structures are processed, so -7
            // becomes 7.
            foreach (var structureMaterials in impStructureMaterials)
            {
                structureMaterials.WallID *= -1;
            }
            // Each kind is checked separately: current entries with a positive ID plus the new
            // ones of that kind, against MaxStructureCount.
            if (currents.Glass.NameListItemSource.FindAll(x => x.ID > 0).Count()
                + structureCountDic[ComponentTypes.Glass] > (int)Constant.MaxStructureCount)
            {
                overItems.Add("【窓ガラス】");
            }
            if (currents.Outer.NameListItemSource.FindAll(x => x.ID > 0).Count()
                + structureCountDic[ComponentTypes.Outer] > (int)Constant.MaxStructureCount)
            {
                overItems.Add("【外壁】");
            }
            if (currents.Roof.NameListItemSource.FindAll(x => x.ID > 0).Count()
                + structureCountDic[ComponentTypes.Roof] > (int)Constant.MaxStructureCount)
            {
                overItems.Add("【屋根】");
            }
            if (currents.Piloti.NameListItemSource.FindAll(x => x.ID > 0).Count()
                + structureCountDic[ComponentTypes.Piloti] > (int)Constant.MaxStructureCount)
            {
                overItems.Add("【ピロティ床】");
            }
            if (currents.Inner.NameListItemSource.FindAll(x => x.ID > 0).Count()
                + structureCountDic[ComponentTypes.Inner] > (int)Constant.MaxStructureCount)
            {
                overItems.Add("【内壁】");
            }
            if (currents.CeilingOrFloor.NameListItemSource.FindAll(x => x.ID > 0).Count()
                + structureCountDic[ComponentTypes.CeilingOrFloor] > (int)Constant.MaxStructureCount)
            {
                overItems.Add("【天井・床】");
            }
            if (currents.GroundWall.NameListItemSource.FindAll(x => x.ID > 0).Count()
                + structureCountDic[ComponentTypes.GroundWall] > (int)Constant.MaxStructureCount)
            {
                overItems.Add("【地中壁】");
            }
            if (currents.GroundFloor.NameListItemSource.FindAll(x => x.ID > 0).Count()
                + structureCountDic[ComponentTypes.GroundFloor] > (int)Constant.MaxStructureCount)
            {
                overItems.Add("【土間床】");
            }
        }
        #endregion
        #region 室
        /// <summary>
        /// A room matches an existing one only when number, name and floor name are all equal.
        /// Unmatched rooms get a new ID and their zone remapped, and are copied to RoomDc. Rooms
        /// saved before passing-rate support have their outdoor-air values adjusted. The room's
        /// structures are copied, renumbered and remapped to the new structure, window-roof and
        /// adjacent-room IDs.
        /// </summary>
        private static void getImportRoom(AlmDocument impDoc)
        {
            impRoomsID = new Dictionary<int, int>();
            impRooms = new List<RoomDc>();

            // 室編集のチェックが意図せず走ってしまうので一時的に止める
            bool temp = Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist.RoomRegist.DoCheck;
            // DoCheck is switched off for the whole loop and set back to its saved value
            // afterwards.
            Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist.RoomRegist.DoCheck = false;

            var current = BM.PageData.RoomRegist.Room.RoomItemSource;
            // 通過率に対応したバージョンのデータかをチェック
            bool dairitsu = impDoc.IsProgramVersionPassingRate();
            foreach (var impRoom in impDoc.Rooms)
            {
                int? id = current.Find(x => x.Number == impRoom.Number && x.Name == impRoom.Name
                    && x.FloorName == impRoom.FloorName)?.ID;
                impRoomsID[impRoom.ID] = id ?? RoomRegist.GetNewRoomID();
                if (id == null)
                {
                    int oldID = impRoom.ID;
                    impRoom.ID = impRoomsID[oldID];
                    // Uses the indexer, so every new room's ZoneID must have been mapped by
                    // getImportZone; an unmapped zone throws KeyNotFoundException.
                    impRoom.ZoneID = impZonesID[impRoom.ZoneID];
                    var newRoom = ReflectionUtility.CopyInstance<RoomDc>(impRoom, true);
                    // For data without passing-rate support: a missing design value takes the
                    // per-room value as a direct input. If there is no per-person value, the
                    // per-room value is cleared. A calculated outdoor-air setting gets a passing
                    // rate of 100. For example, Design null, PerRoom 500 and PerPerson null ends
                    // with Design 500 direct and PerRoom null.
                    if (!dairitsu)
                    {
                        // 通過率に対応していないバージョンのデータのインポート
                        if (newRoom.OutdoorAirDesign == null)
                        {
                            newRoom.OutdoorAirDesignIsDirect = true;
                            newRoom.OutdoorAirDesign = newRoom.OutdoorAirPerRoom;
                        }
                        if (newRoom.OutdoorAirPerPpeople == null)
                        {
                            if (newRoom.OutdoorAirPerRoom != null)
                            {
                                newRoom.OutdoorAirPerRoom = null;
                            }
                        }
                        if (newRoom.OutdoorAirIsCalc)
                        {
                            newRoom.OutdoorAirPassingRate = 100m;
                        }
                    }

                    // The room-structure counter is saved before the copy and written back after
                    // it, so only the GetNewRoomStructureID calls below decide the IDs the copied
                    // structures receive.
                    int oldMax = RoomRegist.MaxRoomStructureID;
                    // RoomStructures still carry incoming room IDs, so they are selected by the
                    // old ID.
                    newRoom.StructureItemsSource =
                        ReflectionUtility.CopyInstance<List<StructureDc>>(impDoc.RoomStructures.FindAll(x => x.RoomID == oldID), true);
                    RoomRegist.MaxRoomStructureID = oldMax;
                    foreach (var structure in newRoom.StructureItemsSource)
                    {
                        structure.RoomID = impRoom.ID;
                        structure.ID = RoomRegist.GetNewRoomStructureID();
                        // Uses the indexer, so each room structure must point at a structure that
                        // was in the incoming Structures list.
                        structure.StructureID = impStructuresID[structure.StructureID];
                        // A WindowRoofID of zero or less means no window roof. Positive IDs must
                        // be in the window-roof map.
                        if (structure.WindowRoofID > 0)
                        {
                            structure.WindowRoofID = impWindowRoofsID[structure.WindowRoofID];
                        }
                        // Adjacent-room IDs missing from the map keep their value.
                        if (impNonAirconNextRoomTempsID.ContainsKey(structure.NonAirconNextRoomID))
                        {
                            structure.NonAirconNextRoomID = impNonAirconNextRoomTempsID[structure.NonAirconNextRoomID];
                        }
                    }
                    impRooms.Add(newRoom);
                }
            }
            // 室編集のチェックセクション終
            Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist.RoomRegist.DoCheck = temp;
            // Current rooms with a positive ID plus the staged rooms are checked against
            // MaxRoomCount.
            if (current.FindAll(x => x.ID > 0).Count() + impRooms.Count > (int)Constant.MaxRoomCount)
            {
                overItems.Add("【室】");
            }
        }
        #endregion
        #region 系統
        /// <summary>
        /// chkImportZone builds the zone map and the staged zones. Staged zones whose name is
        /// already used in the current tree get a numbered suffix. For example, a staged A becomes
        /// A(2) if A exists, or A(3) if A(2) is taken as well.
        /// </summary>
        private static bool getImportZone(AlmDocument impDoc)
        {
            impZonesID = new Dictionary<int, int>();
            impZones = new List<Model.Entity.Zone>();
            if (!chkImportZone(impDoc.Zones))
            {
                return false;
            }
            foreach (var zone in impZones)
            {
                int dupNo = 1;
                string newName = zone.Name;

                while (Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist.ZoneRegist.GetZone(newName) != null
                    && impZones.FindAll(x => x.ID != zone.ID && x.Name == newName) != null)
                {
                    dupNo++;
                    newName = zone.Name + string.Format("({0})", dupNo);
                }
                zone.Name = newName;
            }
            return true;
        }

        /// <summary>
        /// Walks the incoming tree from root ID 1. Each child whose name is new is added with its
        /// subtree. A child with the same name and the same path from the root is mapped to the
        /// existing zone, and the walk recurses into it. A same-named child on a different path is
        /// added with its subtree directly under the root.
        /// </summary>
        private static bool chkImportZone(List<Model.Entity.Zone> zones, int parentID = 1)
        {
            // A document with a single zone is handled separately.
            if (zones.Count <= 1)
            {
                // A single root zone is accepted only when the current document also has just the
                // root; it then maps 1 to 1. A single zone with any other ID maps nothing and
                // returns true.
                if (zones[0].ID == 1)
                {
                    if (BM.DocData.Zones.Count == 1)
                    {
                        impZonesID.Add(zones[0].ID, 1);
                    }
                    else
                    {
                        MessageBox.Show("下位系統の存在する物件に、最上位系統のみの物件を"+Environment.NewLine+"インポートすることはできません。"+Environment.NewLine+"インポートを中止します。",
                            Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                }
            }
            else
            {
                if (parentID == 1)
                {
                    // The incoming root always maps to the current root.
                    impZonesID[1] = 1;
                }
                foreach (var impZone in zones.FindAll(x => x.ParentID == parentID))
                {
                    var docZone = ZoneRegist.GetZone(impZone.Name);
                    if (docZone == null)
                    {
                        // Below the root, reaching this branch means the parent was matched by
                        // name to a current zone, so looking the parent's name up gives that
                        // zone's ID.
                        int pID = impZone.ParentID;
                        if (pID != 1)
                        {
                            pID = ZoneRegist.GetZone(
                                zones.Find(x => x.ID == impZone.ParentID).Name).ID;
                        }
                        addZone(zones, impZone.ID, pID);
                    }
                    else
                    {
                        // Compares full name paths, so two same-named zones under different
                        // parents are treated as different.
                        string impZoneNames = zoneNames(zones, impZone.ID);
                        string docZoneNames = zoneNames(ZoneRegist.GetDocData(BM.PageData.ZoneRegist.ZoneTree.ZtItemSource, 0), docZone.ID);
                        if (impZoneNames != docZoneNames)
                        {
                            addZone(zones, impZone.ID, 1);
                        }
                        else
                        {
                            impZonesID.Add(impZone.ID, docZone.ID);
                            if (!chkImportZone(zones, impZone.ID))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Joins the names from just below the root down to the given zone with tabs. For example,
        /// C (ID 4, parent 3), B (3, parent 2) and A (2, parent 1) give "A\tB\tC". The root's own
        /// name is not included.
        /// </summary>
        private static string zoneNames(List<Model.Entity.Zone> zones, int zoneID)
        {
            Model.Entity.Zone zone = zones.Find(x => x.ID == zoneID);
            string zoneNames = zone.Name;
            int pID = zone.ParentID;
            while (pID > 1 && zones.Exists(x=>x.ID == pID))
            {
                zoneNames = zones.Find(x => x.ID == pID).Name + "\t" + zoneNames;
                pID = zones.Find(x => x.ID == pID).ParentID;
            }
            return zoneNames;
        }
        /// <summary>
        /// Stages a copy of the zone with selected fields, a new ID and the given parent, then does
        /// the same for each child, using the new ID as their parent. For example, incoming 5 with
        /// child 6 added under root becomes, say, 40 with parent 1, and its child becomes 41 with
        /// parent 40.
        /// </summary>
        private static void addZone(List<Model.Entity.Zone> zones, int ID, int parentID)
        {
            Model.Entity.Zone data = zones.Find(x => x.ID == ID);
            Model.Entity.Zone zone = new Model.Entity.Zone
            {
                ID = data.ID,
                ParentID = parentID,
                Name = data.Name,
                Note = data.Note,
                RoomLoadTotalCategory = data.RoomLoadTotalCategory,
                OtherTotalDirections = data.OtherTotalDirections
            };
            // The mapping is recorded before the copy is renumbered, while zone.ID still holds the
            // incoming ID.
            impZonesID[zone.ID] = ZoneTreeItemDc.NewID();
            zone.ID = impZonesID[zone.ID];
            impZones.Add(zone);
            // Children are found by the incoming ID, because the source list is never renumbered.
            foreach (var childZone in zones.FindAll(x=>x.ParentID == data.ID))
            {
                addZone(zones, childZone.ID, zone.ID);
            }
        }
        #endregion
        #region 登録可能数のチェック
        /// <summary>
        /// Returns true when nothing is over its limit. Otherwise it shows every collected label on
        /// its own line and returns false, which aborts the merge.
        /// </summary>
        private static bool chkOver()
        {
            if (overItems.Count == 0)
            {
                return true;
            }
            MessageBox.Show("次のデータは登録可能数をオーバーします。" + Environment.NewLine
                + string.Format(@"{0}", string.Join(Environment.NewLine, overItems)) + Environment.NewLine + "インポートを中止します。",
                Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }
        #endregion
        #region データセット
        /// <summary>
        /// Removes the blank rows (ID 0), appends the staged rows, then pads with blank rows up to
        /// the master count plus the add limit. For example, with 10 master rows, a limit of 20 and
        /// 17 rows after appending, 13 blanks are added for 30. When nothing is staged, the list is
        /// left untouched.
        /// </summary>
        private static void importIndoorConditions()
        {
            if (impIndoorConditions.Count > 0)
            {
                var current = BM.PageData.IndoorData.IndoorConditionItemsSource;
                current.RemoveAll(x => x.ID == 0);
                current.AddRange(impIndoorConditions);
                for (int i = current.Count; i < BM.MasterData.IndoorConditions.Count + (int)Constant.MaxIndoorConditionAddCount; i++)
                {
                    current.Add(new IndoorConditionDc());
                }
            }
            impIndoorConditions = null;
        }
        /// <summary>
        /// Same remove, append and pad steps for lighting consumption.
        /// </summary>
        private static void importLightingPowerConsumptions()
        {
            if (impLightingPowerConsumptions.Count > 0)
            {
                var current = BM.PageData.IndoorData.LightingPowerConsumptionItemsSource;
                current.RemoveAll(x => x.ID == 0);
                current.AddRange(impLightingPowerConsumptions);
                for (int i = current.Count; i < BM.MasterData.LightingPowerConsumptions.Count + (int)Constant.MaxIndoorConditionAddCount; i++)
                {
                    current.Add(new LightingPowerConsumptionDc());
                }
            }
            impLightingPowerConsumptions = null;
        }
        /// <summary>
        /// Same remove, append and pad steps for human heat values.
        /// </summary>
        private static void importHumanCalorificValues()
        {
            if (impHumanCalorificValues.Count > 0)
            {
                var current = BM.PageData.IndoorData.HumanCalorificValueItemsSource;
                current.RemoveAll(x => x.ID == 0);
                current.AddRange(impHumanCalorificValues);
                for (int i = current.Count; i < BM.MasterData.HumanCalorificValues.Count + (int)Constant.MaxIndoorConditionAddCount; i++)
                {
                    current.Add(new HumanCalorificValueDc());
                }
            }
            impHumanCalorificValues = null;
        }
        /// <summary>
        /// Same remove, append and pad steps for office and OA equipment consumption.
        /// </summary>
        private static void importOfficeMachinePowerConsumptions()
        {
            if (impOfficeMachinePowerConsumptions.Count > 0)
            {
                var current = BM.PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource;
                current.RemoveAll(x => x.ID == 0);
                current.AddRange(impOfficeMachinePowerConsumptions);
                for (int i = current.Count; i < BM.MasterData.OfficeMachinePowerConsumptions.Count + (int)Constant.MaxIndoorConditionAddCount; i++)
                {
                    current.Add(new OfficeMachinePowerConsumptionDc());
                }
            }
            impOfficeMachinePowerConsumptions = null;
        }
        /// <summary>
        /// Same remove, append and pad steps for non-air-conditioned adjacent rooms.
        /// </summary>
        private static void importNonAirconNextRoomTemps()
        {
            if (impNonAirconNextRoomTemps.Count > 0)
            {
                var current = BM.PageData.IndoorData.NonAirconRoomItemsSource;
                current.RemoveAll(x => x.ID == 0);
                current.AddRange(impNonAirconNextRoomTemps);
                for (int i = current.Count; i < BM.MasterData.NonAirconNextRoomTemps.Count + (int)Constant.MaxIndoorConditionAddCount; i++)
                {
                    current.Add(new NonAirconRoomDc());
                }
            }
            impNonAirconNextRoomTemps = null;
        }
        /// <summary>
        /// Glasses are appended straight to the document data, with no blank-row padding.
        /// </summary>
        private static void importGlasses()
        {
            BM.DocData.Glasses.AddRange(impGlasses);
            impGlasses = null;
        }
        private static void importMaterials()
        {
            BM.DocData.Materials.AddRange(impMaterials);
            impMaterials = null;
        }
        /// <summary>
        /// Window roofs are padded with blank rows up to MaxStructureCount rather than a master
        /// count.
        /// </summary>
        private static void importWindowRoofs()
        {
            if (impWindowRoofs.Count > 0)
            {
                var current = BM.PageData.GlassStructure.WindowRoof.NameListItemSource;
                current.RemoveAll(x => x.ID == 0);
                current.AddRange(impWindowRoofs);
                for (int i = current.Count; i < (int)Constant.MaxStructureCount; i++)
                {
                    current.Add(new WindowRoofSymbolNameDc());
                }
            }
            impWindowRoofs = null;
        }
        /// <summary>
        /// Removes blank rows from all eight structure lists before handing the staged structures
        /// and their layer rows to CopyDocData. Nothing changes when no structure is new.
        /// </summary>
        private static void importStructures()
        {
            if (impStructures.Count > 0)
            {
                GlassStructure currents = BM.PageData.GlassStructure;
                currents.Glass.NameListItemSource.RemoveAll(x => x.ID == 0);
                currents.Outer.NameListItemSource.RemoveAll(x => x.ID == 0);
                currents.Roof.NameListItemSource.RemoveAll(x => x.ID == 0);
                currents.Piloti.NameListItemSource.RemoveAll(x => x.ID == 0);
                currents.Inner.NameListItemSource.RemoveAll(x => x.ID == 0);
                currents.CeilingOrFloor.NameListItemSource.RemoveAll(x => x.ID == 0);
                currents.GroundWall.NameListItemSource.RemoveAll(x => x.ID == 0);
                currents.GroundFloor.NameListItemSource.RemoveAll(x => x.ID == 0);
                currents.CopyDocData(impStructures, impStructureMaterials, false);
            }
            impStructures = null;
            impStructureMaterials = null;
        }
        /// <summary>
        /// Rewrites each new room's four condition references through their maps. Room structures
        /// are turned into fresh StructureDc copies and padded to MaxRoomStructureCount. The room
        /// then gets its zone name and is appended, followed by blank display rows.
        /// </summary>
        private static void importRoom()
        {
            if (impRooms.Count > 0)
            {
                var current = BM.PageData.RoomRegist.Room.RoomItemSource;
                current.RemoveAll(x => x.ID == 0);
                foreach (var impRoom in impRooms)
                {
                    // IDs with no entry in the map keep their value.
                    if (impIndoorConditionsID.ContainsKey(impRoom.IndoorConditionRoomID))
                    {
                        impRoom.IndoorConditionRoomID = impIndoorConditionsID[impRoom.IndoorConditionRoomID];
                    }
                    if (impLightingPowerConsumptionsID.ContainsKey(impRoom.LightingLoadRoomID))
                    {
                        impRoom.LightingLoadRoomID = impLightingPowerConsumptionsID[impRoom.LightingLoadRoomID];
                    }
                    if (impHumanCalorificValuesID.ContainsKey(impRoom.HumanLoadRoomID))
                    {
                        impRoom.HumanLoadRoomID = impHumanCalorificValuesID[impRoom.HumanLoadRoomID];
                    }
                    if (impOfficeMachinePowerConsumptionsID.ContainsKey(impRoom.OtherLoadRoomID))
                    {
                        impRoom.OtherLoadRoomID = impOfficeMachinePowerConsumptionsID[impRoom.OtherLoadRoomID];
                    }

                    for (int j = 0; j < impRoom.StructureItemsSource.Count; j++)
                    {
                        impRoom.StructureItemsSource[j].WindowRoofID = impRoom.StructureItemsSource[j].WindowRoofID;
                        impRoom.StructureItemsSource[j] = ReflectionUtility.CopyInstance<StructureDc>(impRoom.StructureItemsSource[j], true);
                    }
                    for (int j = impRoom.StructureItemsSource.Count; j < (int)Constant.MaxRoomStructureCount; j++)
                    {
                        impRoom.StructureItemsSource.Add(new StructureDc(impRoom.ID));
                    }

                    //ゾーンID、ゾーン名称
                    var zone = ZoneRegist.GetZone(impRoom.ZoneID);
                    // Looks the zone up by its new ID, which exists only because importZone has
                    // already run.
                    impRoom.Zone = zone.Name;

                    current.Add(impRoom);
                }
                //表示行数
                int rowCount = Constant.DefaultRoomRowCount;
                if (current.Count >= (int)Constant.DefaultRoomRowCount)
                {
                    rowCount = current.Count + 1;
                }

                //表示行数の上限は最大室数
                if (rowCount > Constant.MaxRoomCount)
                {
                    rowCount = Constant.MaxRoomCount;
                }

                // Each blank room row also gets MaxRoomStructureCount blank structures.
                for (int i = current.Count; i < rowCount; i++)
                {
                    current.Add(new RoomDc());
                    for (int j = 0; j < (int)Constant.MaxRoomStructureCount; j++)
                    {
                        current[i].StructureItemsSource.Add(new StructureDc(current[i].ID));
                    }
                }
            }
            impRooms = null;
        }
        private static void importZone()
        {
            if (impZones.Count > 0)
            {
                ZoneRegist.CopyDocData(impZones, false);
            }
            impZones = null;
        }
        #endregion
        /// <summary>
        /// Counts the zone itself and each ancestor found by following ParentID until a parent is
        /// not in the list. For example, with zone 1 (parent 0) and zone 2 (parent 1), zone 2 has
        /// level 2.
        /// </summary>
        private static int getZoneLevel(List<Model.Entity.Zone> zones, int zoneID)
        {
            int level = 0;
            Model.Entity.Zone zone = zones.Find(x => x.ID == zoneID);
            while (zone != null)
            {
                level++;
                zone = zones.Find(x => x.ID == zone.ParentID);
            }
            return level;
        }
        #endregion

        #region 進捗用のイベント
        /// <summary>
        /// Empty. Progress is reported directly from importCombiningData.
        /// </summary>
        private static void combiningData_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }
        #endregion

        #endregion
    }
}

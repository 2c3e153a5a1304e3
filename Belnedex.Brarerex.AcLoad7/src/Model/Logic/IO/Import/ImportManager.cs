/*
 * Imports another project file into the open document in one of two ways: it converts an
 * older-format file that then replaces the current data, or it merges a second project into the
 * current one. Each import runs on AnotherThreadProgress, and an ImportRunWorkerAsyncArgument
 * carries the path in and the Status result back. A merge runs in two passes joined by static
 * pending lists and ID maps. The first pass matches records by name, gives new IDs to the rest and
 * notes lists that would pass their limits. The second pass adds the pending records only if
 * nothing overflowed, and saved ID counters are restored when a merge stops early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Import
{
    /// <summary>
    /// 旧バージョンデータ・入力分担データのインポート処理制御クラス
    /// </summary>
    public static class ImportManager
    {
        /// <summary>Logger</summary>
        private static ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// 非同期処理の引数を保持するクラス。
        /// </summary>
        public class RunWorkerAsyncArgument
        {
            /// <summary>
            /// Each DoWork handler sets this to false at its start and to true only when the import
            /// reaches its end. The caller reads it after RunWorkerAsync returns, so it is the only
            /// channel for the worker's result.
            /// </summary>
            private bool status;

            /// <summary>
            /// 非同期処理のステータスを保持するプロパティ。
            /// </summary>
            /// <value>
            /// ステータス。
            /// </value>
            public bool Status
            {
                get
                {
                    return this.status;
                }

                set
                {
                    this.status = value;
                }
            }
        }

        /// <summary>
        /// インポートの非同期処理の引数を保持するクラス。
        /// </summary>
        public class ImportRunWorkerAsyncArgument : RunWorkerAsyncArgument
        {
            /// <summary>
            /// Fixed at construction, and the property has no setter, so the worker reads the same
            /// path the caller passed in.
            /// </summary>
            private string importFilePath;

            /// <summary>
            /// インポートファイルのパスを保持するプロパティ。
            /// </summary>
            /// <value>
            /// インポートファイルのパス。
            /// </value>
            public string ImportFilePath
            {
                get
                {
                    return this.importFilePath;
                }
            }

            /// <summary>
            /// 引数付きコンストラクタ。
            /// </summary>
            /// <param name="importFilePath">インポートファイルパス</param>
            public ImportRunWorkerAsyncArgument(string importFilePath)
            {
                this.importFilePath = importFilePath;
            }
        }

        #region 旧バージョンデータインポート

        /// <summary>
        /// 旧バージョンデータインポート。
        /// </summary>
        /// <param name="ownerForm">親画面</param>
        /// <param name="importFilePath">インポートファイルパス</param>
        /// <returns>true:成功 false:失敗</returns>
        public static bool ImportOldData(Window ownerForm, string importFilePath)
        {
            // The handlers are attached before RunWorkerAsync so that the worker runs
            // importOldData_DoWork. The argument object is shared with the worker and comes back
            // holding Status.
            var asyncProg = new AnotherThreadProgress();
            asyncProg.DoWork += new DoWorkEventHandler(importOldData_DoWork);
            asyncProg.ProgressChanged += new ProgressChangedEventHandler(importOldData_ProgressChanged);
            ImportRunWorkerAsyncArgument asyncArg = new ImportRunWorkerAsyncArgument(importFilePath);
            // The title, message and the two false flags are passed straight to
            // AnotherThreadProgress. Status is read as soon as this call returns.
            asyncProg.RunWorkerAsync(ownerForm, "旧バージョンデータインポート", "処理中...", false, false, asyncArg);

            if (asyncArg.Status)
            {
                // On success, listeners of OnFileLoaded get the imported path, with null as the
                // second argument, before the completion message appears.
                BM.OnFileLoaded?.Invoke(importFilePath, null);
                var msg = "旧バージョンデータのインポートが完了しました。";
                MessageBox.Show(ownerForm, msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            // When an exception stopped the worker, its error box has already been shown, so only
            // the flag is returned here.
            return asyncArg.Status;
        }

        /// <summary>
        /// プログレスバーによる非同期処理
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">処理パラメタ</param>
        private static void importOldData_DoWork(object sender, DoWorkEventArgs e)
        {
            var baseSender = (AnotherThreadProgress)sender;
            var arg = (ImportRunWorkerAsyncArgument)e.Argument;
            // Status is reset first, so any exit before the end, including an exception, leaves
            // false for ImportOldData.
            arg.Status = false;
            string errMsg = "";

            logger.LogInformation(LogUtility.GetStartLog("ImportFilePath:{0}", arg.ImportFilePath));

            try
            {
                // The progress steps are fixed at 10, 30, 60 and 90 percent, and each call passes
                // true as its last argument.
                baseSender.ReportProgress("旧データ 準備中...", 10.0, true);

                var srctxt = "";
                string extractedFolder = "";
                // LoadFile reports the folder it extracted the archive into. The document read
                // below from EntityData.json in that folder is the one the whole conversion works
                // on.
                var impDoc = EntityBase.LoadFile<AlmDocument>(arg.ImportFilePath, null, out extractedFolder);

                using (var tempFile = new TemporaryFile())
                {
                    baseSender.ReportProgress("旧データ 読み出し中...", 30.0, true);

                    impDoc.RoomLoads = new List<RoomLoad>();
                    impDoc.ZoneLoads = new List<ZoneLoad>();

                    // EntityData.json is read as UTF-8. If it cannot be read, the exception is
                    // caught below and shown as the import error.
                    srctxt = System.IO.File.ReadAllText(System.IO.Path.Combine(extractedFolder, "EntityData.json"), System.Text.Encoding.UTF8);
                    impDoc = EntityBase.DeserializeJsonString<AlmDocument>(srctxt);

                    // Room structures may also be stored split across the files of the
                    // RoomStructures folder. They are read in sorted file-name order so the pieces
                    // join in a fixed sequence, since Directory.GetFiles does not promise any
                    // order.
                    var structures = new List<RoomStructure>();
                    var structurePath = System.IO.Path.Combine(extractedFolder, "RoomStructures");
                    if (System.IO.Directory.Exists(structurePath))
                    {
                        var paths = System.IO.Directory.GetFiles(structurePath).ToList();
                        paths.Sort();
                        foreach (var bitpath in paths)
                        {
                            var bitEntities = EntityBase.DeserializeJsonFile<List<RoomStructure>>(bitpath);
                            structures.AddRange(bitEntities);
                        }
                    }

                    // When split files exist, they replace whatever list EntityData.json held.
                    // With none, the list from the JSON is kept, and a null list becomes empty so
                    // that later code can enumerate it.
                    if (structures.Any())
                    {
                        impDoc.RoomStructures = structures;
                    }
                    else if (impDoc.RoomStructures == null)
                    {
                        impDoc.RoomStructures = new List<RoomStructure>();
                    }

                    // The extracted folder and everything in it is deleted here, after every file
                    // has been read and before any conversion. All later steps work only on
                    // objects in memory.
                    System.IO.Directory.Delete(extractedFolder, true);
                    baseSender.ReportProgress("旧データ 変換中...", 60.0, true);

                    // 棟情報の構造名を構造種別「その他」の欄へ移す
                    if (!string.IsNullOrEmpty(impDoc.BuildingInfo.Construction))
                    {
                        // The Construction text itself is left in place; only the structure type
                        // and the other-text field are set from it.
                        impDoc.BuildingInfo.BuildingStructureType = BuildingStructureTypes.その他;
                        impDoc.BuildingInfo.BuildingStructureOther = impDoc.BuildingInfo.Construction;
                    }

                    // 各系データの変換（設計地点名の変換）
                    var oc = BM.MasterData.OutdoorConditions.Find(x => x.Name == impDoc.OutdoorCondition.Name);
                    // 直接入力データはIDを-1に
                    if (oc != null && impDoc.OutdoorCondition.ID != -1)
                    {
                        // Taken only when a master entry has the same name and the file's
                        // condition is not already direct input (ID -1). The master ID goes into
                        // the design district, the master values are written over the imported
                        // condition, and the hourly rows become a fresh copy of the master rows
                        // with that ID.
                        impDoc.DesignDistrict.OutdoorConditionID = oc.ID;
                        ReflectionUtility.OverrideProperty(oc, impDoc.OutdoorCondition, false);

                        impDoc.OutdoorConditionsByTime = new List<OutdoorConditionByTime>(
                                BM.MasterData.OutdoorConditionsByTime.FindAll(x => x.ID == oc.ID));
                    }
                    else
                    { // 設計地点に該当がなければ、「直接入力」扱いにする
                        impDoc.OutdoorCondition.ID = -1;

                        // 冷房期間は0時の項目のみ残し、1時の項目を追加しておく
                        impDoc.OutdoorConditionsByTime = new List<OutdoorConditionByTime>(
                                impDoc.OutdoorConditionsByTime.FindAll(
                                    x => x.Season == SeasonType.冬期
                                    || (x.Season == SeasonType.夏期 && x.TimeIndex == 0)));

                        // Example: a file holding summer rows for hours 0 to 23 plus its winter
                        // rows keeps the winter rows and summer hour 0. All of them get ID -1, and
                        // an empty summer row for hour 1 is then added.
                        impDoc.OutdoorConditionsByTime.ForEach(x => {
                            x.ID = -1;
                        });
                        // The added hour-1 row has only ID, season and TimeIndex set; its other
                        // fields keep their defaults.
                        impDoc.OutdoorConditionsByTime.Add(new OutdoorConditionByTime() { ID = -1, Season = SeasonType.夏期, TimeIndex = 1 });
                    }

                    // ガラス透過日射熱取得地区の変換
                    if (impDoc.GlassSurfaceSolarHeatDistrict.ID != -1)
                    {
                        // The name lookup happens only for a district that is not already direct
                        // input, so a file whose district ID is already -1 keeps its own solar
                        // heat rows untouched. The same pattern repeats below for the sun angle,
                        // apparent sun angle and ETD districts.
                        var gls = BM.MasterData.GlassSurfaceSolarHeatDistricts.Find(x => x.Name == impDoc.GlassSurfaceSolarHeatDistrict.Name);
                        if (gls != null)
                        {
                            impDoc.DesignDistrict.GlassSurfaceSolarHeatDistrictID = gls.ID;
                            ReflectionUtility.OverrideProperty(gls, impDoc.GlassSurfaceSolarHeatDistrict, false);

                            impDoc.GlassSurfaceSolarHeats = new List<GlassSurfaceSolarHeat>(
                                    BM.MasterData.GlassSurfaceSolarHeats.FindAll(x => x.DistrictID == gls.ID));
                        }
                        else
                        { // ガラス透過日射熱取得の地区に該当がなければ、「直接入力」扱いにする
                            impDoc.GlassSurfaceSolarHeatDistrict.ID = -1;
                            // The kept rows are tagged with district -1, so their DistrictID
                            // agrees with the district's new ID.
                            impDoc.GlassSurfaceSolarHeats.ForEach(x => {
                                x.DistrictID = -1;
                            });
                        }
                    }

                    //太陽位置データの変換
                    if (impDoc.SunAngleDistrict.ID != -1)
                    {
                        var sua = BM.MasterData.SunAngleDistricts.Find(x => x.Name == impDoc.SunAngleDistrict.Name);
                        if (sua != null)
                        {
                            impDoc.DesignDistrict.SunAngleDistrictID = sua.ID;
                            ReflectionUtility.OverrideProperty(sua, impDoc.SunAngleDistrict, false);

                            impDoc.SunAngles = new List<SunAngle>(
                                    BM.MasterData.SunAngles.FindAll(x => x.DistrictID == sua.ID));
                        }
                        else
                        { // 太陽位置データ地区名に該当がなければ、「直接入力」扱いにする
                            // Same direct-input fallback as for the solar heat district: the
                            // district ID and the DistrictID of every kept sun angle row become
                            // -1.
                            impDoc.SunAngleDistrict.ID = -1;
                            impDoc.SunAngles.ForEach(x =>
                            {
                                x.DistrictID = -1;
                            });
                        }
                    }

                    //見かけの太陽位置データの変換
                    if (impDoc.ApparentSunAngleDistrict.ID != -1)
                    {
                        var aps = BM.MasterData.ApparentSunAngleDistricts.Find(x => x.Name == impDoc.ApparentSunAngleDistrict.Name);
                        if (aps != null)
                        {
                            impDoc.DesignDistrict.ApparentSunAngleDistrictID = aps.ID;
                            ReflectionUtility.OverrideProperty(aps, impDoc.ApparentSunAngleDistrict, false);

                            impDoc.ApparentSunAngles = new List<ApparentSunAngle>(
                                    BM.MasterData.ApparentSunAngles.FindAll(x => x.DistrictID == aps.ID));
                        }
                        else
                        { // 見かけの太陽位置データ地区名に該当がなければ、「直接入力」扱いにする
                            // Same fallback again, for the apparent sun angle district and its
                            // rows.
                            impDoc.ApparentSunAngleDistrict.ID = -1;
                            impDoc.ApparentSunAngles.ForEach(x =>
                            {
                                x.DistrictID = -1;
                            });
                        }
                    }

                    //ETDデータの変換
                    if (impDoc.EtdDistrict.ID != -1)
                    {
                        // Master ETD rows are narrowed twice, to this district and to the room
                        // temperature class returned by ReadETDRoomTempType. That method is called
                        // once for each master row inside the filter.
                        var etd = BM.MasterData.EtdDistricts.Find(x => x.Name == impDoc.EtdDistrict.Name);
                        if (etd != null)
                        {
                            impDoc.DesignDistrict.EtdDistrictID = etd.ID;
                            ReflectionUtility.OverrideProperty(etd, impDoc.EtdDistrict, false);

                            impDoc.Etds = new List<Etd>(
                                // 室温区分が一致するもののみ
                                BM.MasterData.Etds.FindAll(x => x.DistrictID == etd.ID
                                    && x.RoomTemp == impDoc.ReadETDRoomTempType()));
                        }
                        else
                        { // ETD地区名に該当がなければ、「直接入力」扱いにする
                            // Falling back to direct input drops the file's ETD rows of wall type
                            // Ⅰ and tags the remaining rows with district -1.
                            impDoc.EtdDistrict.ID = -1;
                            // ETDの直接入力は、直接入力の有孔ブロック以外
                            impDoc.Etds = new List<Etd>(
                                    impDoc.Etds.FindAll(x => x.WallType != ETDWallType.Ⅰ));
                            impDoc.Etds.ForEach(x => { x.DistrictID = -1; });
                        }
                    }
                    else
                    { // ETD地区名が「直接入力」の場合は、有孔ブロック以外の直接入力
                        // A file already set to direct input also loses its type Ⅰ rows, but the
                        // DistrictID values of the kept rows are left as they are.
                        impDoc.Etds = new List<Etd>(
                                impDoc.Etds.FindAll(x => x.WallType != ETDWallType.Ⅰ));
                    }

                    //地中温度地区の変換
                    var ud = BM.MasterData.UndergroundTemps.Find(x => x.Name == impDoc.UndergroundTemp.Name);
                    // The underground temperature has no ID -1 guard. Any name not in the master
                    // ends as -1, even one already marked direct input, and a match always takes
                    // the master ID and values.
                    if (ud != null)
                    {
                        impDoc.DesignDistrict.UndergroundTempID = ud.ID;
                        ReflectionUtility.OverrideProperty(ud, impDoc.UndergroundTemp, false);
                    }
                    else
                    {
                        impDoc.UndergroundTemp.ID = -1;
                    }

                    //設計地点の地区名を修正する
                    // 組合せに該当する設計地点がなければ「直接入力」値にしておく
                    var dd = BM.MasterData.DesignDistricts.Find(x =>
                            x.OutdoorConditionID == impDoc.OutdoorCondition.ID
                            && x.GlassSurfaceSolarHeatDistrictID == impDoc.GlassSurfaceSolarHeatDistrict.ID
                            && x.SunAngleDistrictID == impDoc.SunAngleDistrict.ID
                            && x.ApparentSunAngleDistrictID == impDoc.ApparentSunAngleDistrict.ID
                            && x.EtdDistrictID == impDoc.EtdDistrict.ID
                            && x.UndergroundTempID == impDoc.UndergroundTemp.ID);
                    // A design district matches only if all six IDs equal those of one master
                    // combination. A component left at -1 matches only a master entry that also
                    // carries -1 there. Without a match the district becomes direct input (-1) and
                    // keeps the CombinationDistrictName it was imported with.
                    if (dd != null)
                    {
                        impDoc.DesignDistrict.ID = dd.ID;
                        impDoc.DesignDistrict.CombinationDistrictName = dd.CombinationDistrictName;
                    }
                    else
                    {
                        impDoc.DesignDistrict.ID = -1;
                    }

                    // 窓ガラスID「_PL」の変更
                    foreach (var structure in impDoc.WallContainer.Items.Where(
                            glassItem => glassItem.StructureKind == ComponentTypes.窓ガラス &&
                            !string.IsNullOrEmpty(glassItem.GlassID) && glassItem.GlassID.Contains("_PL")))
                    {
                        // Each of the three ID renames also rewrites "Lowε" in the glass name to
                        // "Low-E" followed by Constant.ZenkakuSpace. The fourth loop then catches
                        // window glass names that still contain "Lowε".
                        structure.GlassID = structure.GlassID.Replace("_PL", "_WP");
                        structure.GlassName = structure.GlassName.Replace("Lowε", "Low-E" + Constant.ZenkakuSpace);
                    }
                    // 窓ガラスID「_AP」の変更
                    foreach (var structure in impDoc.WallContainer.Items.Where(
                            glassItem => glassItem.StructureKind == ComponentTypes.窓ガラス &&
                            !string.IsNullOrEmpty(glassItem.GlassID) && glassItem.GlassID.Contains("_AP")))
                    {
                        structure.GlassID = structure.GlassID.Replace("_AP", "_MP");
                        structure.GlassName = structure.GlassName.Replace("Lowε", "Low-E" + Constant.ZenkakuSpace);
                    }
                    // 窓ガラスID「_AL」の変更
                    foreach (var structure in impDoc.WallContainer.Items.Where(
                            glassItem => glassItem.StructureKind == ComponentTypes.窓ガラス &&
                            !string.IsNullOrEmpty(glassItem.GlassID) && glassItem.GlassID.Contains("_AL")))
                    {
                        structure.GlassID = structure.GlassID.Replace("_AL", "_ME");
                        structure.GlassName = structure.GlassName.Replace("Lowε", "Low-E" + Constant.ZenkakuSpace);
                    }
                    // その他のLowεガラスの名称を修正する
                    foreach (var wr in impDoc.WallContainer.Items.Where(
                            glassItem => glassItem.StructureKind == ComponentTypes.窓ガラス &&
                            !string.IsNullOrEmpty(glassItem.GlassName) && glassItem.GlassName.Contains("Lowε")))
                    {
                        wr.GlassName = wr.GlassName.Replace("Lowε", "Low-E" + Constant.ZenkakuSpace);
                    }
                    // 窓ガラス「窓の種類選択」に関するガラスIDの変更
                    int glassID = 0;
                    // Where is lazy, so TryParse writes glassID for each item just before the body
                    // runs, and the body sees that item's number. The mapping is: 1 becomes "16",
                    // 19 becomes "1", any other number up to 26 (0 and negatives included) becomes
                    // "0", and numbers above 26 stay. Each item is visited once, so one changed
                    // from "1" to "16" is not remapped again. IDs that are not numbers, such as
                    // the renamed ones above, are skipped by the filter.
                    foreach (var glass in impDoc.WallContainer.Items.Where(
                            glassItem => glassItem.StructureKind == ComponentTypes.窓ガラス &&
                            !string.IsNullOrEmpty(glassItem.GlassID) &&
                            int.TryParse(glassItem.GlassID, out glassID)))
                    {
                        if (glassID > 26) continue;

                        if (glassID != 1 && glassID != 19)
                        {
                            glass.GlassID = "0";
                        }
                        else if (glassID == 1)
                        {
                            glass.GlassID = "16";
                        }
                        else
                        {
                            glass.GlassID = "1";
                        }
                    }

                    // The direct-input branches above drop ETD rows of wall type Ⅰ. Here every
                    // wall item of type Ⅰ is moved to type Ⅱ, whichever district branch was taken.
                    foreach (var structure in impDoc.WallContainer.Items.Where(structure => structure.ETDWallType == ETDWallType.Ⅰ))
                    {
                        structure.ETDWallType = ETDWallType.Ⅱ;
                    }

                    // 加湿の設定を初期化する
                    foreach (var room in impDoc.Rooms)
                    {
                        // Every room is set back to calculated humidification with
                        // HumidificationShRate 0, whatever the file held.
                        room.HumidificationIsCalc = true;
                        room.HumidificationShRate = 0;
                    }
                    // Applies only when IsProgramVersionPassingRate returns false; documents for
                    // which it returns true keep their outdoor air settings as loaded.
                    if (!impDoc.IsProgramVersionPassingRate())
                    {
                        impDoc.BuildingInfo.DesignOutdoorAir = 100;
                        foreach (var r in impDoc.Rooms)
                        {
                            // The design value is copied from OutdoorAirPerRoom before the next
                            // check may clear that field, so this order keeps the per-room amount
                            // as the direct-input design value. Example: design null, per-room 300
                            // and per-person null give a design value of 300 marked direct, and
                            // per-room becomes null.
                            if (r.OutdoorAirDesign == null)
                            { //設計外気量が未設定なら
                                r.OutdoorAirDesignIsDirect = true;  //直接入力
                                r.OutdoorAirDesign = r.OutdoorAirPerRoom;  //室あたりの外気量を設定
                            }
                            // 人員あたりの外気量が未設定なら、室あたりの外気量をクリアする
                            if (r.OutdoorAirPerPpeople == null)
                            {
                                if (r.OutdoorAirPerRoom != null)
                                {
                                    r.OutdoorAirPerRoom = null;
                                }
                            }
                            // 外気量を計算する場合は
                            if (r.OutdoorAirIsCalc)
                            {
                                // Only rooms whose outdoor air is calculated get the passing rate
                                // of 100; rooms with other settings keep the imported rate.
                                r.OutdoorAirPassingRate = 100;//外気負荷通過率を100%に
                            }
                        }
                    }

                    // 外気条件・室内条件のデータにGUIDがセットされるように対応
                    if (impDoc.OutdoorCondition.Uid == Guid.Empty)
                    {
                        // Only Guid.Empty is replaced, so GUIDs the file already carries survive,
                        // and each missing one gets its own new value.
                        impDoc.OutdoorCondition.Uid = Guid.NewGuid();
                    }
                    foreach (var ic in impDoc.IndoorConditions)
                    {
                        if (ic.Uid == Guid.Empty)
                        {
                            ic.Uid = Guid.NewGuid();
                        }
                    }
                    // 系統のデータにGUIDがセットされるように対応
                    foreach (var zn in impDoc.Zones)
                    {
                        // Zones get the same treatment as the outdoor and indoor conditions: a new
                        // GUID only where the value is Guid.Empty.
                        if (zn.Uid == Guid.Empty)
                        {
                            zn.Uid = Guid.NewGuid();
                        }
                    }

                    baseSender.ReportProgress("旧データ 反映中...", 90.0, true);
                    // The rebuilt document is stamped with the current DataID and format version
                    // before it is serialized, so it loads as a current-format document.
                    impDoc.Information.DataID = AlmDocument.DataID;
                    impDoc.Information.FormatVersion = AlmDocument.CurrentFormatVersion;
                }

                // The subject of the document that was open before the import is read now and
                // written back after loading, so it survives the replacement by the imported data.
                var subject = BM.DocData.Information.Subject;
                srctxt = impDoc.SerializeJson();
                // The converted document goes through JSON once more and is loaded by
                // JsonToDocumentData with true. Status becomes true only when that call succeeds
                // and SetPageData has refreshed the pages.
                if (BM.JsonToDocumentData(srctxt, true))
                {
                    BM.DocData.Information.Subject = subject;
                    BM.SetPageData();
                    arg.Status = true;
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept; the finally block shows it and logs a warning, and
                // Status stays false.
                errMsg = ex.Message;
            }
            finally
            {
                // errMsg is empty unless the catch ran, so it alone decides between the error box
                // with a warning log and the normal end log.
                if (!string.IsNullOrEmpty(errMsg))
                {
                    showError("インポート中にエラーが発生しました。処理を中断します。"
                        + Environment.NewLine + Environment.NewLine + errMsg);
                    logger.LogWarning(errMsg + " {0}", ReflectionUtility.GetCurrentMethodName());
                }
                else
                {
                    logger.LogInformation(LogUtility.GetEndLog("ImportFilePath:{0}", arg.ImportFilePath));
                }
            }

            // The box is shown from a local function, so the work compiles where WPF is absent.
            void showError(string text) => MessageBox.Show(text, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// プログレスバーによる非同期処理、進捗状況変更イベント
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">処理パラメタ</param>
        private static void importOldData_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        #endregion

        #region 入力分担データインポート

        /// <summary>
        /// 入力分担データインポート。
        /// </summary>
        /// <param name="ownerForm">親画面</param>
        /// <param name="importFilePath">インポートファイルパス</param>
        /// <returns>true:成功 false:失敗</returns>
        public static bool CombiningData(Window ownerForm, string importFilePath)
        {
            // Same flow as ImportOldData, but with the merge handlers, and no file-loaded event is
            // raised on success.
            var asyncProg = new AnotherThreadProgress();
            asyncProg.DoWork += new DoWorkEventHandler(combiningData_DoWork);
            asyncProg.ProgressChanged += new ProgressChangedEventHandler(combiningData_ProgressChanged);
            ImportRunWorkerAsyncArgument asyncArg = new ImportRunWorkerAsyncArgument(importFilePath);
            // The argument object again carries the path in and Status back; the completion box is
            // shown only when Status is true.
            asyncProg.RunWorkerAsync(ownerForm, "入力分担データインポート", "処理中...", false, false, asyncArg);

            if (asyncArg.Status)
            {
                var msg = "入力分担データのインポートが完了しました。";
                MessageBox.Show(ownerForm, msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            return asyncArg.Status;
        }

        /// <summary>
        /// プログレスバーによる非同期処理
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">処理パラメタ</param>
        private static void combiningData_DoWork(object sender, DoWorkEventArgs e)
        {
            var baseSender = (AnotherThreadProgress)sender;
            var arg = (ImportRunWorkerAsyncArgument)e.Argument;
            // There is no try block here. An exception from importCombiningData leaves Status
            // false and skips the end log, and the finally block in importCombiningData has
            // already put the ID counters back by then.
            arg.Status = false;

            logger.LogInformation(LogUtility.GetStartLog("ImportFilePath:{0}", arg.ImportFilePath));

            arg.Status = importCombiningData(arg.ImportFilePath, baseSender);

            logger.LogInformation(LogUtility.GetEndLog("ImportFilePath:{0}", arg.ImportFilePath));
        }

        /// <summary>
        /// プログレスバーによる非同期処理、進捗状況変更イベント
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">処理パラメタ</param>
        private static void combiningData_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// 保存フォーマットのファイルをインポートする。
        /// </summary>
        /// <param name="importFilePath">インポートするファイルのパス</param>
        /// <param name="progress">プログレスバーの状態を管理するオブジェクト</param>
        /// <returns>true:成功 false:失敗</returns>
        private static bool importCombiningData(string importFilePath, AnotherThreadProgress progress)
        {
            bool result = false;
            // Seven steps share the progress bar, and step n reports n/7*100: 0, 14.3, 28.6, 42.9,
            // 57.1, 71.4 and 85.7 percent before the final 100. The counter is cast to double
            // before dividing, so the steps are not truncated to 0.
            var progressMaxCount = 7;
            int currentMessageCount = 0;
            AlmDocument impDoc = null;

            // The nine ID counters that the first pass can advance through NewID and the GetNew
            // methods are saved here. A merge that stops before the end then hands the same IDs
            // out again.
            var oldMaxIndoorConditionID = IndoorConditionDc.MaxID;
            var oldMaxLightingPowerConsumptionID = LightingPowerConsumptionDc.MaxID;
            var oldMaxHumanCalorificValueID = HumanCalorificValueDc.MaxID;
            var oldMaxOfficeMachinePowerConsumptionID = OfficeMachinePowerConsumptionDc.MaxID;
            var oldMaxNonAirconNextRoomID = NonAirconRoomDc.MaxID;
            var oldMaxWindowRoofID = GlassStructure.MaxWindowRoofID;
            var oldMaxGlassStructureID = GlassStructure.MaxGlassStructureID;
            var oldMaxRoomID = RoomRegist.MaxRoomID;
            var oldMaxZoneID = ZoneTreeItemDc.MaxID;

            // The first pass, up to chkOver, builds only pending lists and ID maps. Zones must be
            // read before rooms, because getImportRoom translates zone IDs through impZonesID.
            // Glasses, materials and window roofs must come before structures, which look all
            // three up.
            try
            {
                progress.ReportProgress("読込中...", (double)currentMessageCount++ / progressMaxCount * 100, true);

                // ExtractFile returns the folder the archive was unpacked into; EntityData.json
                // and the split room structures are read from there.
                var extractedFolder = EntityBase.ExtractFile(importFilePath);

                var srctxt = System.IO.File.ReadAllText(System.IO.Path.Combine(extractedFolder, "EntityData.json"), System.Text.Encoding.UTF8);
                impDoc = EntityBase.DeserializeJsonString<AlmDocument>(srctxt);

                // A file that deserializes to null ends the merge with false and shows no message.
                if (impDoc == null)
                {
                    return result;
                }

                DeserializeSplitBigComponents(impDoc, extractedFolder);

                // overItems is reset for each merge. Every getImport method appends the bracketed
                // name of any list whose total would pass its limit, and chkOver reports them all
                // together.
                overItems = new List<string>();
                progress.ReportProgress("室内条件データ インポート中...", (double)currentMessageCount++ / progressMaxCount * 100, true);
                getImportIndoorConditions(impDoc);
                getImportLightingPowerConsumptions(impDoc);
                getImportHumanCalorificValues(impDoc);
                getImportOfficeMachinePowerConsumptions(impDoc);
                getImportNonAirconNextRoomTemps(impDoc);

                progress.ReportProgress("窓ガラス・構造体 インポート中...", (double)currentMessageCount++ / progressMaxCount * 100, true);
                getImportGlasses(impDoc);
                getImportMaterials(impDoc);
                getImportWindowRoofs(impDoc);
                getImportStructures(impDoc);

                progress.ReportProgress("系統 インポート中...", (double)currentMessageCount++ / progressMaxCount * 100, true);
                // getImportZone returns false after it has warned the user that a top-level-only
                // file cannot go into a document that has lower zones.
                if (!getImportZone(impDoc))
                {
                    return result;
                }

                progress.ReportProgress("室 インポート中...", (double)currentMessageCount++ / progressMaxCount * 100, true);
                // Rooms are read last because they use the maps built for zones, structures,
                // window roofs and non-air-conditioned neighbour rooms.
                getImportRoom(impDoc);

                progress.ReportProgress("登録可能数のチェック", (double)currentMessageCount++ / progressMaxCount * 100, true);
                // Up to this check only pending lists, ID maps and counters have changed; the page
                // data lists are first changed below.
                if (!chkOver())
                {
                    return result;
                }

                // The second pass adds the pending records. importZone runs before importRoom
                // because importRoom reads each zone's name through ZoneRegist.GetZone with the
                // new zone ID. Each import method sets its pending list to null once done.
                progress.ReportProgress("インポート中...", (double)currentMessageCount++ / progressMaxCount * 100, true);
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

                //負荷表系統欄用に系統データを展開する
                ZoneRegist.CopyRoomRegist();

                // The merged document is set up with ProsessMode.Import and the current
                // BM.FilePath; result turns true only after this call returns.
                BM.SetDocData(ProsessMode.Import, BM.FilePath);
                result = true;

                progress.ReportProgress("インポート完了", 100.0, true);
            }
            finally
            {
                // Any return with result false, and any exception, restores the nine saved
                // counters. The maps and pending lists are left as they are and are rebuilt by the
                // next merge.
                if (!result)
                {
                    IndoorConditionDc.MaxID = oldMaxIndoorConditionID;
                    LightingPowerConsumptionDc.MaxID = oldMaxLightingPowerConsumptionID;
                    HumanCalorificValueDc.MaxID = oldMaxHumanCalorificValueID;
                    OfficeMachinePowerConsumptionDc.MaxID = oldMaxOfficeMachinePowerConsumptionID;
                    NonAirconRoomDc.MaxID = oldMaxNonAirconNextRoomID;
                    GlassStructure.MaxWindowRoofID = oldMaxWindowRoofID;
                    GlassStructure.MaxGlassStructureID = oldMaxGlassStructureID;
                    RoomRegist.MaxRoomID = oldMaxRoomID;
                    ZoneTreeItemDc.MaxID = oldMaxZoneID;
                }
            }
            return result;
        }

        /// <summary>
        /// 分割して保存されている室の構造体情報を再結合する
        /// </summary>
        /// <param name="impDoc">AcLoadドキュメント</param>
        /// <param name="extractedFolderPath">抽出したフォルダ</param>
        private static void DeserializeSplitBigComponents(AlmDocument impDoc, string extractedFolderPath)
        {
            // Same reassembly of split RoomStructures files as in the old-data import: sorted file
            // names, split files replace the JSON list, and a null list becomes empty.
            var structures = new List<RoomStructure>();
            var structurePath = System.IO.Path.Combine(extractedFolderPath, "RoomStructures");
            if (System.IO.Directory.Exists(structurePath))
            {
                var paths = System.IO.Directory.GetFiles(structurePath).ToList();
                paths.Sort();
                foreach (var bitpath in paths)
                {
                    var bitEntities = EntityBase.DeserializeJsonFile<List<RoomStructure>>(bitpath);
                    structures.AddRange(bitEntities);
                }
            }

            if (structures.Any())
            {
                impDoc.RoomStructures = structures;
            }
            else if (impDoc.RoomStructures == null)
            {
                impDoc.RoomStructures = new List<RoomStructure>();
            }

            // 負荷計算結果は取り込まないので、初期化しておく
            impDoc.RoomLoads = new List<RoomLoad>();
            impDoc.ZoneLoads = new List<ZoneLoad>();
        }

        /// <summary>
        /// データの室内条件データインポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static void getImportIndoorConditions(AlmDocument impDoc)
        {
            // The map gets an entry for every imported ID, holding either the ID of an existing
            // entry with the same name or a fresh NewID. Only unmatched entries are renumbered and
            // queued as IndoorConditionDc copies. Matched ones are not added, and rooms are later
            // pointed at the existing entry.
            impIndoorConditionsID = new Dictionary<int, int>();
            impIndoorConditions = new List<IndoorConditionDc>();

            var ics = BM.PageData.IndoorData.IndoorConditionItemsSource;
            foreach (var impIC in impDoc.IndoorConditions)
            {
                var newID = ics.Find(x => x.Name == impIC.Name)?.ID;
                // A duplicate imported ID overwrites its earlier mapping. A name repeated within
                // the file is not treated as a match, since the lookup searches only the current
                // list.
                impIndoorConditionsID[impIC.ID] = newID ?? IndoorConditionDc.NewID();

                if (newID == null)
                {
                    // The mapping is read with the old ID before that ID is overwritten on the
                    // imported object.
                    impIC.ID = impIndoorConditionsID[impIC.ID];
                    impIndoorConditions.Add(ReflectionUtility.CopyInstance<IndoorConditionDc>(impIC));
                }
            }

            // Read-only entries and rows with ID 0 or below are not counted. Example: with a limit
            // of 20, 18 user entries plus 3 new ones give 21, and the list is flagged.
            if (ics.FindAll(x => !x.IsReadOnly && x.ID > 0).Count() + impIndoorConditions.Count > Constant.MaxIndoorConditionAddCount) overItems.Add("【設計用屋内条件】");
        }

        /// <summary>
        /// データの照明器具の消費電力選択データインポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static void getImportLightingPowerConsumptions(AlmDocument impDoc)
        {
            // Same name matching, renumbering and limit check as getImportIndoorConditions, here
            // for lighting power consumption, against the same MaxIndoorConditionAddCount.
            impLightingPowerConsumptionsID = new Dictionary<int, int>();
            impLightingPowerConsumptions = new List<LightingPowerConsumptionDc>();

            var lpcs = BM.PageData.IndoorData.LightingPowerConsumptionItemsSource;
            foreach (var impLPC in impDoc.LightingPowerConsumptions)
            {
                var newID = lpcs.Find(x => x.Name == impLPC.Name)?.ID;
                impLightingPowerConsumptionsID[impLPC.ID] = newID ?? LightingPowerConsumptionDc.NewID();

                if (newID == null)
                {
                    impLPC.ID = impLightingPowerConsumptionsID[impLPC.ID];
                    impLightingPowerConsumptions.Add(ReflectionUtility.CopyInstance<LightingPowerConsumptionDc>(impLPC));
                }
            }

            if (lpcs.FindAll(x => !x.IsReadOnly && x.ID > 0).Count() + impLightingPowerConsumptions.Count > Constant.MaxIndoorConditionAddCount) overItems.Add("【照明器具の消費電力】");
        }

        /// <summary>
        /// データの人体発熱量インポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static void getImportHumanCalorificValues(AlmDocument impDoc)
        {
            // Same pattern again for human heat values, with their own map, pending list and
            // counter.
            impHumanCalorificValuesID = new Dictionary<int, int>();
            impHumanCalorificValues = new List<HumanCalorificValueDc>();

            var hcvs = BM.PageData.IndoorData.HumanCalorificValueItemsSource;
            foreach (var impHCV in impDoc.HumanCalorificValues)
            {
                var newID = hcvs.Find(x => x.Name == impHCV.Name)?.ID;
                impHumanCalorificValuesID[impHCV.ID] = newID ?? HumanCalorificValueDc.NewID();

                if (newID == null)
                {
                    impHCV.ID = impHumanCalorificValuesID[impHCV.ID];
                    impHumanCalorificValues.Add(ReflectionUtility.CopyInstance<HumanCalorificValueDc>(impHCV));
                }
            }

            if (hcvs.FindAll(x => !x.IsReadOnly && x.ID > 0).Count() + impHumanCalorificValues.Count > Constant.MaxIndoorConditionAddCount) overItems.Add("【人体発熱量】");
        }

        /// <summary>
        /// データの事務機器、OA機器の消費電力インポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static void getImportOfficeMachinePowerConsumptions(AlmDocument impDoc)
        {
            // Same pattern for office machine power consumption.
            impOfficeMachinePowerConsumptionsID = new Dictionary<int, int>();
            impOfficeMachinePowerConsumptions = new List<OfficeMachinePowerConsumptionDc>();

            var ompcs = BM.PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource;
            foreach (var impOMPC in impDoc.OfficeMachinePowerConsumptions)
            {
                var newID = ompcs.Find(x => x.Name == impOMPC.Name)?.ID;
                impOfficeMachinePowerConsumptionsID[impOMPC.ID] = newID ?? OfficeMachinePowerConsumptionDc.NewID();

                if (newID == null)
                {
                    impOMPC.ID = impOfficeMachinePowerConsumptionsID[impOMPC.ID];
                    impOfficeMachinePowerConsumptions.Add(ReflectionUtility.CopyInstance<OfficeMachinePowerConsumptionDc>(impOMPC));
                }
            }

            if (ompcs.FindAll(x => !x.IsReadOnly && x.ID > 0).Count() + impOfficeMachinePowerConsumptions.Count > Constant.MaxIndoorConditionAddCount) overItems.Add("【事務機器、OA機器の消費電力】");
        }

        /// <summary>
        /// データの非空調隣室温度インポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static void getImportNonAirconNextRoomTemps(AlmDocument impDoc)
        {
            // Same pattern for non-air-conditioned neighbour room temperatures. The map built here
            // is also used by getImportRoom for room structures.
            impNonAirconNextRoomTempsID = new Dictionary<int, int>();
            impNonAirconNextRoomTemps = new List<NonAirconRoomDc>();

            var nanrts = BM.PageData.IndoorData.NonAirconRoomItemsSource;
            foreach (var impNANRT in impDoc.NonAirconNextRoomTemps)
            {
                var newID = nanrts.Find(x => x.Name == impNANRT.Name)?.ID;
                impNonAirconNextRoomTempsID[impNANRT.ID] = newID ?? NonAirconRoomDc.NewID();

                if (newID == null)
                {
                    impNANRT.ID = impNonAirconNextRoomTempsID[impNANRT.ID];
                    impNonAirconNextRoomTemps.Add(ReflectionUtility.CopyInstance<NonAirconRoomDc>(impNANRT));
                }
            }

            if (nanrts.FindAll(x => !x.IsReadOnly && x.ID > 0).Count() + impNonAirconNextRoomTemps.Count > Constant.MaxIndoorConditionAddCount) overItems.Add("【非空調隣室温度】");
        }

        /// <summary>
        /// データの窓ガラスインポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static void getImportGlasses(AlmDocument impDoc)
        {
            // Glasses are matched by ID, not by name. Imported glasses whose ID is already in the
            // document are removed from impDoc.Glasses itself, and the rest are queued with their
            // own IDs; there is no renumbering and no ID map.
            impGlasses = new List<Model.Entity.Glass>();

            impDoc.Glasses.RemoveAll(x => BM.DocData.Glasses.Exists(y => y.ID == x.ID));
            impGlasses.AddRange(impDoc.Glasses);

            // Read-only document glasses are left out of the count checked against
            // MaxGlassesAddCount.
            if (BM.DocData.Glasses.FindAll(x => !x.IsReadOnly).Count() + impGlasses.Count > Constant.MaxGlassesAddCount)
                overItems.Add("【ガラス種類】");
        }

        /// <summary>
        /// データの構造体材料インポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static void getImportMaterials(AlmDocument impDoc)
        {
            // Materials follow the glass rule: they are matched by ID and removed from
            // impDoc.Materials when present, and the rest are queued with their own IDs.
            impMaterials = new List<Material>();

            impDoc.Materials.RemoveAll(x => BM.DocData.Materials.Exists(y => y.ID == x.ID));
            impMaterials.AddRange(impDoc.Materials);

            if (BM.DocData.Materials.FindAll(x => !x.IsReadOnly).Count() + impMaterials.Count > Constant.MaxMaterialsAddCount)
                overItems.Add("【構造体材料】");
        }

        /// <summary>
        /// データの窓ひさしインポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static void getImportWindowRoofs(AlmDocument impDoc)
        {
            // Window roofs are matched by name, and unmatched ones take IDs from
            // GlassStructure.GetNewWindowRoofID.
            impWindowRoofsID = new Dictionary<int, int>();
            impWindowRoofs = new List<WindowRoofSymbolNameDc>();

            var wrs = BM.PageData.GlassStructure.WindowRoof.NameListItemSource;
            // 他の物件のひさしを写す間は読込中（記号の入力による形式の初期化を止める）
            var windowManager = AlriDex.WPF.WindowManager.Get();
            // The flag is set and cleared with bit operations so the other status bits are kept,
            // and it is touched only when a window manager exists.
            if (windowManager != null) windowManager.Status |= AlriDex.WPF.WindowStatus.DataLoadingCore;
            foreach (var impWR in impDoc.WindowRoofs)
            {
                var newID = wrs.Find(x => x.Name == impWR.Name)?.ID;
                impWindowRoofsID[impWR.ID] = newID ?? GlassStructure.GetNewWindowRoofID();

                if (newID == null)
                {
                    impWR.ID = impWindowRoofsID[impWR.ID];
                    impWindowRoofs.Add(ReflectionUtility.CopyInstance<WindowRoofSymbolNameDc>(impWR));
                }
            }
            if (windowManager != null) windowManager.Status &= ~AlriDex.WPF.WindowStatus.DataLoadingCore;

            // Unlike the indoor lists, every entry with a positive ID counts toward
            // MaxStructureCount, whether read-only or not.
            if (wrs.FindAll(x => x.ID > 0).Count() + impWindowRoofs.Count > Constant.MaxStructureCount)
                overItems.Add("【ひさし】");
        }

        /// <summary>
        /// データの構造体インポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static void getImportStructures(AlmDocument impDoc)
        {
            // 構造体の種別、登録数
            impStructuresID = new Dictionary<int, int>();
            // One map covers all eight structure kinds. importCount starts at zero for every
            // ComponentTypes value so any kind can be incremented below.
            impStructures = new List<StructureInfo>();
            impStructureMaterials = new List<StructureMaterial>();
            var importCount = new Dictionary<ComponentTypes, int>();

            foreach (ComponentTypes item in Enum.GetValues(typeof(ComponentTypes)))
            {
                importCount[item] = 0;
            }

            var gs = BM.PageData.GlassStructure;
            foreach (var impStructure in impDoc.Structures)
            {
                // The name is searched in the eight lists in this order and the first hit wins,
                // whatever the kind. For example, a wall named like an existing roof takes the
                // roof's ID.
                var newID =
                    gs.Glass.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID
                    ?? gs.Outer.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID
                    ?? gs.Roof.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID
                    ?? gs.Piloti.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID
                    ?? gs.Inner.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID
                    ?? gs.CeilingOrFloor.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID
                    ?? gs.GroundWall.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID
                    ?? gs.GroundFloor.NameListItemSource.Find(x => x.Name == impStructure.Name)?.ID;
                impStructuresID[impStructure.ID] = newID ?? GlassStructure.GetNewGlassStructureID();

                if (newID == null)
                {
                    // oldID is kept because the structure's materials are found by their WallID,
                    // which still holds the imported ID.
                    var oldID = impStructure.ID;
                    impStructure.ID = impStructuresID[oldID];

                    // 窓ガラスの場合はガラスIDのチェック
                    if (impStructure.StructureKind == ComponentTypes.窓ガラス)
                    {
                        // A glass ID other than "0" is kept only if a glass with that ID exists in
                        // the document or among the queued imports and has the same name.
                        // Otherwise the ID is reset to "0".
                        if (impStructure.GlassID != "0")
                        {
                            var glass = BM.DocData.Glasses.Find(x => x.ID == impStructure.GlassID) ?? impGlasses.Find(x => x.ID == impStructure.GlassID);
                            if (glass == null || glass.Name != impStructure.GlassName) impStructure.GlassID = "0";
                        }

                        // ひさしの初期値取込（ひさしでなければルーバーとして扱う）
                        bool isLouverProcess = false;
                        // A default window roof ID is translated only when it is in
                        // impWindowRoofsID. If the translated entry is a queued window roof with
                        // IsWindowRoof true, it stays a window roof. Otherwise the translated ID
                        // moves to DefaultLouverID and the window roof default becomes 0, and
                        // isLouverProcess keeps the louver step below from translating that
                        // already translated ID a second time.
                        if (impWindowRoofsID.ContainsKey(impStructure.DefaultWindowRoofID))
                        {
                            if (impWindowRoofs.Find(x => x.ID == impWindowRoofsID[impStructure.DefaultWindowRoofID])?.IsWindowRoof ?? false)
                            {
                                impStructure.DefaultWindowRoofID = impWindowRoofsID[impStructure.DefaultWindowRoofID];
                            }
                            else
                            {
                                impStructure.DefaultLouverID = impWindowRoofsID[impStructure.DefaultWindowRoofID];
                                impStructure.DefaultWindowRoofID = 0;
                                isLouverProcess = true;
                            }
                        }

                        // ルーバーの初期値取込
                        if (impWindowRoofsID.ContainsKey(impStructure.DefaultLouverID) && isLouverProcess == false)
                        {
                            impStructure.DefaultLouverID = impWindowRoofsID[impStructure.DefaultLouverID];
                        }
                    }

                    impStructures.Add(impStructure);

                    // This structure's materials get the new wall ID negated. Example: structure 5
                    // becomes 12 while another imported structure has old ID 12; without the sign,
                    // that later structure's search for WallID 12 would also pick up these
                    // materials. Material names are checked like glasses: an ID not found, or
                    // found with another name, becomes 0.
                    foreach (var structureMaterial in impDoc.StructureMaterials.FindAll(x => x.WallID == oldID))
                    {
                        structureMaterial.WallID = impStructuresID[oldID] * -1;
                        if (structureMaterial.MaterialID != 0)
                        {
                            var mat = BM.DocData.Materials.Find(x => x.ID == structureMaterial.MaterialID) ?? impMaterials.Find(x => x.ID == structureMaterial.MaterialID);
                            if (mat == null || mat.Name != structureMaterial.Name) structureMaterial.MaterialID = 0;
                        }

                        impStructureMaterials.Add(structureMaterial);
                    }

                    importCount[impStructure.StructureKind]++;
                }
            }
            foreach (var structureMaterial in impStructureMaterials)
            {
                // 重複して処理されないようにマイナスにしていたIDをプラスに戻す
                structureMaterial.WallID *= -1;
            }

            // Each kind is checked on its own: existing entries with a positive ID plus the newly
            // queued structures of that kind, against MaxStructureCount.
            if (gs.Glass.NameListItemSource.FindAll(x => x.ID > 0).Count() + importCount[ComponentTypes.窓ガラス] > Constant.MaxStructureCount)
                overItems.Add("【窓ガラス】");

            int wallCount =
                gs.Outer.NameListItemSource.FindAll(x => x.ID > 0).Count() + importCount[ComponentTypes.外壁];
            if (wallCount > Constant.MaxStructureCount) overItems.Add("【外壁】");
            int roofCount =
                gs.Roof.NameListItemSource.FindAll(x => x.ID > 0).Count() + importCount[ComponentTypes.屋根];
            if (roofCount > Constant.MaxStructureCount) overItems.Add("【屋根】");
            int pilotiCount =
                gs.Piloti.NameListItemSource.FindAll(x => x.ID > 0).Count() + importCount[ComponentTypes.ピロティ床];
            if (pilotiCount > Constant.MaxStructureCount) overItems.Add("【ピロティ床】");
            int innerCount =
                gs.Inner.NameListItemSource.FindAll(x => x.ID > 0).Count() + importCount[ComponentTypes.内壁];
            if (innerCount > Constant.MaxStructureCount) overItems.Add("【内壁】");
            int ceilingFloorCount =
                gs.CeilingOrFloor.NameListItemSource.FindAll(x => x.ID > 0).Count() + importCount[ComponentTypes.天井_床];
            if (ceilingFloorCount > Constant.MaxStructureCount) overItems.Add("【天井・床】");
            int groundWallCount =
                gs.GroundWall.NameListItemSource.FindAll(x => x.ID > 0).Count() + importCount[ComponentTypes.地中壁];
            if (groundWallCount > Constant.MaxStructureCount) overItems.Add("【地中壁】");
            int groundFloorCount =
                gs.GroundFloor.NameListItemSource.FindAll(x => x.ID > 0).Count() + importCount[ComponentTypes.土間床];
            if (groundFloorCount > Constant.MaxStructureCount) overItems.Add("【土間床】");
        }

        /// <summary>
        /// 室データインポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static void getImportRoom(AlmDocument impDoc)
        {
            // A room matches an existing one only when number, name and floor name are all equal.
            // A matched room is not imported, and its structures from the file are ignored.
            impRoomsID = new Dictionary<int, int>();
            impRooms = new List<RoomDc>();

            //取込み中は室の登録可否チェックを行わないようにする
            var oldRoomCheckValue = RoomRegist.DoCheck;
            RoomRegist.DoCheck = false;

            var rooms = BM.PageData.RoomRegist.Room.RoomItemSource;
            foreach (var impRoom in impDoc.Rooms)
            {
                var newID = rooms.Find(x => x.Number == impRoom.Number && x.Name == impRoom.Name && x.FloorName == impRoom.FloorName)?.ID;
                // Unmatched rooms take IDs from RoomRegist.GetNewRoomID, and MaxRoomID is among
                // the counters restored when the merge fails.
                impRoomsID[impRoom.ID] = newID ?? RoomRegist.GetNewRoomID();

                if (newID == null)
                {
                    var oldID = impRoom.ID;
                    impRoom.ID = impRoomsID[oldID];
                    // The zone ID is translated with the indexer, so every zone a new room uses
                    // must already be mapped by getImportZone.
                    impRoom.ZoneID = impZonesID[impRoom.ZoneID];
                    // The room is copied into a RoomDc, and its structures, taken from
                    // impDoc.RoomStructures by the old room ID, are copied into StructureDc items.
                    var roomStructure = ReflectionUtility.CopyInstance<RoomDc>(impRoom);
                    // The room-structure counter is saved before the copy and written back after
                    // it, so the copy leaves the counter where it was and the loop below hands out
                    // the IDs.
                    var oldRoomStructureID = RoomRegist.MaxRoomStructureID;
                    roomStructure.StructureItemsSource = ReflectionUtility.CopyInstance<List<StructureDc>>(impDoc.RoomStructures.FindAll(x => x.RoomID == oldID));
                    RoomRegist.MaxRoomStructureID = oldRoomStructureID;
                    foreach (var structure in roomStructure.StructureItemsSource)
                    {
                        // Each structure is tied to the new room ID and given a fresh
                        // room-structure ID. Its structure ID is translated through
                        // impStructuresID, which holds an entry for each imported structure,
                        // matched or new.
                        structure.RoomID = impRoom.ID;
                        structure.ID = RoomRegist.GetNewRoomStructureID();
                        structure.StructureID = impStructuresID[structure.StructureID];

                        // ひさしの取込（ひさしでなければルーバーとして扱う）
                        bool isLouverProcess = false;
                        // Follows the same window roof versus louver rule as the structure
                        // defaults, but it is triggered by a positive WindowRoofID, which is
                        // translated with the indexer.
                        if (structure.WindowRoofID > 0)
                        {
                            if (impWindowRoofs.Find(x => x.ID == impWindowRoofsID[structure.WindowRoofID])?.IsWindowRoof ?? false)
                            {
                                structure.WindowRoofID = impWindowRoofsID[structure.WindowRoofID];
                            }
                            else
                            {
                                structure.LouverID = impWindowRoofsID[structure.WindowRoofID];
                                structure.WindowRoofID = 0;
                                isLouverProcess = true;
                            }
                        }

                        // ルーバーの取込
                        if (structure.LouverID > 0 && isLouverProcess == false)
                        {
                            structure.LouverID = impWindowRoofsID[structure.LouverID];
                        }

                        // Neighbour room IDs are translated only when the map holds them; any
                        // other value, such as 0, is kept.
                        if (impNonAirconNextRoomTempsID.ContainsKey(structure.NonAirconNextRoomID)) structure.NonAirconNextRoomID = impNonAirconNextRoomTempsID[structure.NonAirconNextRoomID];
                    }

                    impRooms.Add(roomStructure);
                }
            }

            // 室の登録可否チェックを戻す
            RoomRegist.DoCheck = oldRoomCheckValue;

            // Only rooms with a positive ID in the current list count toward MaxRoomCount.
            if (rooms.FindAll(x => x.ID > 0).Count() + impRooms.Count > Constant.MaxRoomCount) overItems.Add("【室】");
        }

        /// <summary>
        /// データの系統データインポート処理。<br />
        /// ※変更した場合に元に戻せるように、変更前の値を保存しておく
        /// </summary>
        /// <param name="impDoc">データ</param>
        private static bool getImportZone(AlmDocument impDoc)
        {
            impZonesID = new Dictionary<int, int>();
            impZones = new List<Model.Entity.Zone>();
            // chkImportZone fills impZonesID and impZones. A false return means the warning has
            // already been shown and nothing will be merged.
            if (!chkImportZone(impDoc.Zones)) return false;

            //同じ系統名称がないか確認し、あれば名称を変更する
            foreach (var zone in impZones)
            {
                // Each added zone's name is tried as it is, then with (2), (3) and so on, until
                // ZoneRegist.GetZone finds no zone of that name. Example: an added 'AHU' becomes
                // 'AHU(2)' when 'AHU' exists, or 'AHU(3)' if 'AHU(2)' exists too.
                var dupCount = 1;
                var newName = zone.Name;
                while (ZoneRegist.GetZone(newName) != null && impZones.FindAll(x => x.ID != zone.ID && x.Name == newName) != null)
                {
                    dupCount++;
                    newName = zone.Name + string.Format("({0})", dupCount);
                }
                zone.Name = newName;
            }

            return true;
        }

        /// <summary>
        /// 系統データのチェック。
        /// </summary>
        /// <param name="zones">インポートした系統リスト</param>
        /// <param name="parentID">自分の親系統ID</param>
        private static bool chkImportZone(List<Model.Entity.Zone> zones, int parentID = 1)
        {
            if (zones.Count <= 1)
            {
                // For a file with a single zone that is the top zone (ID 1), it maps onto the
                // document's top zone when the document also has only that one. Otherwise the
                // merge is refused.
                if (zones[0].ID == 1)
                {
                    //取込先も最上位系統のみの場合は、最上位系統同士を対応付ける
                    if (BM.DocData.Zones.Count == 1)
                    {
                        impZonesID.Add(zones[0].ID, 1);
                    }
                    else
                    {
                        //下位系統のある物件には、最上位系統のみの物件は取り込めない
                        showWarning("下位系統の存在する物件に、最上位系統のみの物件を"
                            + Environment.NewLine + "インポートすることはできません。"
                            + Environment.NewLine + "インポートを中止します。");

                        // This false travels up through getImportZone to importCombiningData,
                        // which returns false and restores the saved counters.
                        return false;
                    }
                }
            }
            else
            {
                // The hierarchy is walked level by level, starting with the children of the
                // top-level zone (1) and recursing only into children of matched zones. Children
                // of added zones are handled by addZone. The top-level zone maps onto the
                // document's top-level zone, so rooms placed directly in it keep it.
                if (parentID == 1)
                {
                    impZonesID[1] = 1;
                }
                foreach (var impZone in zones.FindAll(x => x.ParentID == parentID))
                {
                    //同名の系統がなければ、親系統の下に追加する
                    var zone = ZoneRegist.GetZone(impZone.Name);
                    // A child whose name is new to the document is added along with all its
                    // descendants. Its parent is the top zone when the file's parent is 1;
                    // otherwise it is the document zone that has the name of the file's parent.
                    // That zone exists because the recursion only reaches children of matched
                    // zones.
                    if (zone == null)
                    {
                        var pID = impZone.ParentID == 1 ? 1 : ZoneRegist.GetZone(zones.Find(x => x.ID == impZone.ParentID).Name).ID;
                        addZone(zones, impZone.ID, pID);
                    }
                    else
                    {
                        //系統の上階層が同一か確認
                        var impZoneKey = zoneNames(zones, impZone.ID);
                        // Both zones are turned into tab-joined name paths below the top zone: the
                        // file's from its own list, the document's from the zone tree read through
                        // GetDocData. Example: 'F1\tAHU' in the file against 'F2\tAHU' in the
                        // document differ.
                        var docZoneKey = zoneNames(ZoneRegist.GetDocData(BM.PageData.ZoneRegist.ZoneTree.ZtItemSource), zone.ID);

                        // A same-named zone under a different path is added under the top zone as
                        // a new zone together with its descendants, and getImportZone then gives
                        // it a numbered name.
                        if (impZoneKey != docZoneKey)
                        {
                            //上階層が異なる場合は最上位の下に追加する
                            addZone(zones, impZone.ID);
                        }
                        else
                        {
                            //インポートデータのIDから既存のIDを取得できるように
                            impZonesID.Add(impZone.ID, zone.ID);
                            // A match records the ID pair and recurses, with the same full list,
                            // into this zone's children.
                            if (!chkImportZone(zones, impZone.ID)) return false;
                        }
                    }
                }
            }
            return true;

            // The box is shown from a local function, so the check compiles where WPF is absent.
            void showWarning(string text) => MessageBox.Show(text, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// 階層系統名を取得する。
        /// </summary>
        /// <param name="zones">比較対象系統リスト</param>
        /// <param name="zoneID">取得先ID</param>
        /// <returns>系統名</returns>
        private static string zoneNames(List<Model.Entity.Zone> zones, int zoneID)
        {
            // Walks from the zone up through its parents, putting each parent's name in front with
            // a tab. It stops at the top zone (ID 1) or at a parent missing from the list.
            // Example: zone 2 'F1' under 1 and zone 5 'AHU' under 2 give 'F1\tAHU' for 5, and the
            // top zone's name is never included.
            var z = zones.Find(x => x.ID == zoneID);
            var name = z.Name;
            var pID = z.ParentID;
            while (pID > 1 && zones.Exists(x => x.ID == pID))
            {
                name = zones.Find(x => x.ID == pID).Name + "\t" + name;
                pID = zones.Find(x => x.ID == pID).ParentID;
            }

            return name;
        }

        /// <summary>
        /// 系統リスト(impZones)に「ID」の系統を「親系統ID」の下位として、その下位系統とともに追加する。
        /// </summary>
        /// <param name="zones">比較対象系統リスト</param>
        /// <param name="ID">追加系統ID</param>
        /// <param name="parentID">追加親系統ID</param>
        private static void addZone(List<Model.Entity.Zone> zones, int ID, int parentID = 1)
        {
            // Only the listed fields are carried into the new Zone. The imported ID is used as the
            // map key and then replaced by a fresh ZoneTreeItemDc.NewID.
            var data = zones.Find(x => x.ID == ID);
            var zone = new Model.Entity.Zone
            {
                Uid = data.Uid,
                ID = data.ID,
                ParentID = parentID,
                Name = data.Name,
                Note = data.Note,
                RoomLoadTotalCategory = data.RoomLoadTotalCategory,
                OtherTotalDirections = data.OtherTotalDirections,
            };

            impZonesID[zone.ID] = ZoneTreeItemDc.NewID();
            zone.ID = impZonesID[zone.ID];
            impZones.Add(zone);

            // Children are found by the imported ID (data.ID) and attached under the new ID, so a
            // whole subtree is added with new IDs and keeps its shape.
            foreach (var impZone in zones.FindAll(x => x.ParentID == data.ID))
            {
                addZone(zones, impZone.ID, zone.ID);
            }
        }

        /// <summary>
        /// インポートファイルに、登録可能数を超えるデータが存在しないかチェックする
        /// </summary>
        /// <returns>true:超過なし false:超過あり</returns>
        private static bool chkOver()
        {
            // Any entry in overItems stops the merge, and all flagged lists are named in one error
            // box, one per line.
            if(overItems.Count == 0) return true;

            showError("次のデータは登録可能数をオーバーします。" + Environment.NewLine +
                String.Format("{0}", string.Join(Environment.NewLine, overItems)) + Environment.NewLine +
                "インポートを中止します。");
            return false;

            // The box is shown from a local function, so the check compiles where WPF is absent.
            void showError(string text) => MessageBox.Show(text, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// データの室内条件データを登録する
        /// </summary>
        private static void importIndoorConditions()
        {
            // Rows with ID 0 are removed and the new entries appended. Blank IndoorConditionDc
            // rows are then added until the list holds the master count plus
            // MaxIndoorConditionAddCount. Example: 12 master entries and a limit of 20 pad the
            // list to 32 rows, while a longer list gets no padding. When nothing was queued, the
            // list is left alone.
            if (impIndoorConditions.Count > 0)
            {
                var ics = BM.PageData.IndoorData.IndoorConditionItemsSource;
                ics.RemoveAll(x => x.ID == 0);
                ics.AddRange(impIndoorConditions);
                for (int i = BM.MasterData.IndoorConditions.Count + Constant.MaxIndoorConditionAddCount, icCnt = ics.Count; icCnt < i; icCnt++) ics.Add(new IndoorConditionDc());
            }
            // The pending list is dropped once used, but the ID map is kept, since importRoom
            // still reads it.
            impIndoorConditions = null;
        }

        /// <summary>
        /// データの照明器具の消費電力データを登録する
        /// </summary>
        private static void importLightingPowerConsumptions()
        {
            // Same removal, append and padding as importIndoorConditions, sized by the lighting
            // master count.
            if (impLightingPowerConsumptions.Count > 0)
            {
                var pcs = BM.PageData.IndoorData.LightingPowerConsumptionItemsSource;
                pcs.RemoveAll(x => x.ID == 0);
                pcs.AddRange(impLightingPowerConsumptions);
                for (int i = BM.MasterData.LightingPowerConsumptions.Count + Constant.MaxIndoorConditionAddCount, pcCnt = pcs.Count; pcCnt < i; pcCnt++) pcs.Add(new LightingPowerConsumptionDc());
            }
            impLightingPowerConsumptions = null;
        }

        /// <summary>
        /// データの人体発熱量データを登録する
        /// </summary>
        private static void importHumanCalorificValues()
        {
            // Same again, sized by the human heat value master count.
            if (impHumanCalorificValues.Count > 0)
            {
                var hcvs = BM.PageData.IndoorData.HumanCalorificValueItemsSource;
                hcvs.RemoveAll(x => x.ID == 0);
                hcvs.AddRange(impHumanCalorificValues);
                for (int i = BM.MasterData.HumanCalorificValues.Count + Constant.MaxIndoorConditionAddCount, hcvCnt = hcvs.Count; hcvCnt < i; hcvCnt++) hcvs.Add(new HumanCalorificValueDc());
            }
            impHumanCalorificValues = null;
        }

        /// <summary>
        /// データの事務機器、OA機器の消費電力データを登録する
        /// </summary>
        private static void importOfficeMachinePowerConsumptions()
        {
            // Same again, sized by the office machine master count.
            if (impOfficeMachinePowerConsumptions.Count > 0)
            {
                var omcs = BM.PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource;
                omcs.RemoveAll(x => x.ID == 0);
                omcs.AddRange(impOfficeMachinePowerConsumptions);
                for (int i = BM.MasterData.OfficeMachinePowerConsumptions.Count + Constant.MaxIndoorConditionAddCount, omcCnt = omcs.Count; omcCnt < i; omcCnt++) omcs.Add(new OfficeMachinePowerConsumptionDc());
            }
            impOfficeMachinePowerConsumptions = null;
        }

        /// <summary>
        /// データの非空調隣室温度データを登録する
        /// </summary>
        private static void importNonAirconNextRoomTemps()
        {
            // Same again, sized by the non-air-conditioned neighbour room master count.
            if (impNonAirconNextRoomTemps.Count > 0)
            {
                var nants = BM.PageData.IndoorData.NonAirconRoomItemsSource;
                nants.RemoveAll(x => x.ID == 0);
                nants.AddRange(impNonAirconNextRoomTemps);
                for (int i = BM.MasterData.NonAirconNextRoomTemps.Count + Constant.MaxIndoorConditionAddCount, nantCnt = nants.Count; nantCnt < i; nantCnt++) nants.Add(new NonAirconRoomDc());
            }
            impNonAirconNextRoomTemps = null;
        }

        /// <summary>
        /// データの窓ガラスデータを登録する
        /// </summary>
        private static void importGlasses()
        {
            // Glasses and materials go straight into the document lists, with no rows to remove
            // and no padding.
            BM.DocData.Glasses.AddRange(impGlasses);
            impGlasses = null;
        }
        /// <summary>
        /// データの構造体材料データを登録する
        /// </summary>
        private static void importMaterials()
        {
            BM.DocData.Materials.AddRange(impMaterials);
            impMaterials = null;
        }

        /// <summary>
        /// データのひさしデータを登録する
        /// </summary>
        private static void importWindowRoofs()
        {
            // Padding for window roofs stops at MaxStructureCount alone, with no master count
            // added.
            if (impWindowRoofs.Count > 0)
            {
                var wrs = BM.PageData.GlassStructure.WindowRoof.NameListItemSource;
                wrs.RemoveAll(x => x.ID == 0);
                wrs.AddRange(impWindowRoofs);
                for (int wrCnt = wrs.Count, i = Constant.MaxStructureCount; wrCnt < i; wrCnt++)
                {
                    wrs.Add(new WindowRoofSymbolNameDc());
                }
            }
            impWindowRoofs = null;
        }

        /// <summary>
        /// データの構造体データを登録する
        /// </summary>
        private static void importStructures()
        {
            // Rows with ID 0 are cleared from all eight structure lists before CopyDocData adds
            // the queued structures and their materials, with false as its last argument.
            if (impStructures.Count > 0)
            {
                var gs = BM.PageData.GlassStructure;
                gs.Glass.NameListItemSource.RemoveAll(x => x.ID == 0);
                gs.Outer.NameListItemSource.RemoveAll(x => x.ID == 0);
                gs.Roof.NameListItemSource.RemoveAll(x => x.ID == 0);
                gs.Piloti.NameListItemSource.RemoveAll(x => x.ID == 0);
                gs.Inner.NameListItemSource.RemoveAll(x => x.ID == 0);
                gs.CeilingOrFloor.NameListItemSource.RemoveAll(x => x.ID == 0);
                gs.GroundWall.NameListItemSource.RemoveAll(x => x.ID == 0);
                gs.GroundFloor.NameListItemSource.RemoveAll(x => x.ID == 0);
                gs.CopyDocData(impStructures, impStructureMaterials, false);
            }
            impStructures = null;
            impStructureMaterials = null;
        }

        /// <summary>
        /// インポートしたデータを室登録に登録する
        /// </summary>
        private static void importRoom()
        {
            // Runs only when rooms were queued; otherwise the room list, its rows with ID 0 and
            // its padding stay untouched.
            if (impRooms.Count > 0)
            {
                var rooms = BM.PageData.RoomRegist.Room.RoomItemSource;
                rooms.RemoveAll(x => x.ID == 0);
                foreach (var impRoom in impRooms)
                {
                    // The four load references are translated only when the map holds them, so IDs
                    // missing from the maps are kept as they are.
                    if (impIndoorConditionsID.ContainsKey(impRoom.IndoorConditionRoomID)) impRoom.IndoorConditionRoomID = impIndoorConditionsID[impRoom.IndoorConditionRoomID];
                    if (impLightingPowerConsumptionsID.ContainsKey(impRoom.LightingLoadRoomID)) impRoom.LightingLoadRoomID = impLightingPowerConsumptionsID[impRoom.LightingLoadRoomID];
                    if (impHumanCalorificValuesID.ContainsKey(impRoom.HumanLoadRoomID)) impRoom.HumanLoadRoomID = impHumanCalorificValuesID[impRoom.HumanLoadRoomID];
                    if (impOfficeMachinePowerConsumptionsID.ContainsKey(impRoom.OtherLoadRoomID)) impRoom.OtherLoadRoomID = impOfficeMachinePowerConsumptionsID[impRoom.OtherLoadRoomID];

                    for (int i = 0; i < impRoom.StructureItemsSource.Count; i++)
                    {
                        impRoom.StructureItemsSource[i].WindowRoofID = impRoom.StructureItemsSource[i].WindowRoofID;
                        impRoom.StructureItemsSource[i].LouverID = impRoom.StructureItemsSource[i].LouverID;
                        // Each structure is copied again as a StructureDc before the list is
                        // padded with blank StructureDc rows for this room's ID, up to
                        // MaxRoomStructureCount.
                        impRoom.StructureItemsSource[i] = ReflectionUtility.CopyInstance<StructureDc>(impRoom.StructureItemsSource[i]);
                    }
                    for (int rsCnt = impRoom.StructureItemsSource.Count; rsCnt < Constant.MaxRoomStructureCount; rsCnt++) impRoom.StructureItemsSource.Add(new StructureDc(impRoom.ID));

                    // The displayed zone name is read from the zone registry by the new zone ID,
                    // which requires importZone to have run first.
                    var zoneData = ZoneRegist.GetZone(impRoom.ZoneID);
                    impRoom.Zone = zoneData.Name;

                    rooms.Add(impRoom);
                }
                // Blank room rows are added until the list reaches DefaultRoomRowCount, or one row
                // past the rooms when there are already that many, capped at MaxRoomCount.
                // Example: with a default of 50, 60 rooms give 61 rows, so one blank row is added.
                int roomCnt = Constant.DefaultRoomRowCount;
                if (rooms.Count >= Constant.DefaultRoomRowCount) roomCnt = rooms.Count + 1;
                if (roomCnt > Constant.MaxRoomCount) roomCnt = Constant.MaxRoomCount;
                for (int rCnt = rooms.Count, i = roomCnt; rCnt < i; rCnt++)
                {
                    rooms.Add(new RoomDc());
                    // Each blank room also gets MaxRoomStructureCount blank structure rows
                    // carrying its ID.
                    for (int j = 0; j < Constant.MaxRoomStructureCount; j++) rooms[rCnt].StructureItemsSource.Add(new StructureDc(rooms[rCnt].ID));
                }
            }
            impRooms = null;
        }

        /// <summary>
        /// インポートしたデータを系統登録に登録する
        /// </summary>
        private static void importZone()
        {
            // CopyDocData receives the new zones, already renamed where needed, with false as its
            // second argument. An empty list skips the call.
            if (impZones.Count > 0)
            {
                ZoneRegist.CopyDocData(impZones, false);
            }
            impZones = null;
        }

        /// <summary>ページバインディング管理オブジェクト</summary>
        private static BindManager BM { get; set; } = BindManager.Get();

        #region 入力分担データインポートで利用

        /// <summary>ID対応表(Key:インポートデータのID値 Value:登録後のID値)</summary>
        private static Dictionary<int, int> impIndoorConditionsID;
        /// <summary>ID対応表(Key:インポートデータのID値 Value:登録後のID値)</summary>
        private static Dictionary<int, int> impLightingPowerConsumptionsID;
        /// <summary>ID対応表(Key:インポートデータのID値 Value:登録後のID値)</summary>
        private static Dictionary<int, int> impHumanCalorificValuesID;
        /// <summary>ID対応表(Key:インポートデータのID値 Value:登録後のID値)</summary>
        private static Dictionary<int, int> impOfficeMachinePowerConsumptionsID;
        /// <summary>ID対応表(Key:インポートデータのID値 Value:登録後のID値)</summary>
        private static Dictionary<int, int> impNonAirconNextRoomTempsID;
        /// <summary>追加分の室内条件データリスト</summary>
        private static List<IndoorConditionDc> impIndoorConditions;
        /// <summary>追加分の照明器具の消費電力データリスト</summary>
        private static List<LightingPowerConsumptionDc> impLightingPowerConsumptions;
        /// <summary>追加分の人体発熱量データリスト</summary>
        private static List<HumanCalorificValueDc> impHumanCalorificValues;
        /// <summary>追加分の事務機器、OA機器の消費電力データリスト</summary>
        private static List<OfficeMachinePowerConsumptionDc> impOfficeMachinePowerConsumptions;
        /// <summary>追加分の非空調隣室温度データリスト</summary>
        private static List<NonAirconRoomDc> impNonAirconNextRoomTemps;

        /// <summary>追加分の窓ガラスデータ</summary>
        private static List<Model.Entity.Glass> impGlasses;

        /// <summary>追加分の構造体材料データ</summary>
        private static List<Material> impMaterials;

        /// <summary>ID対応表(Key:インポートデータのID値 Value:登録後のID値)</summary>
        private static Dictionary<int, int> impWindowRoofsID;

        /// <summary>追加分の窓ひさしデータリスト</summary>
        private static List<WindowRoofSymbolNameDc> impWindowRoofs;

        /// <summary>ID対応表(Key:インポートデータのID値 Value:登録後のID値)</summary>
        private static Dictionary<int, int> impStructuresID;

        /// <summary>追加分の構造体データリスト</summary>
        private static List<StructureInfo> impStructures;

        /// <summary>追加分の構造体材料データリスト</summary>
        private static List<StructureMaterial> impStructureMaterials;

        /// <summary>ID対応表(Key:インポートデータのID値 Value:登録後のID値)</summary>
        private static Dictionary<int, int> impRoomsID;

        /// <summary>追加分の室データリスト</summary>
        private static List<RoomDc> impRooms;

        /// <summary>ID対応表(Key:インポートデータのID値 Value:登録後のID値)</summary>
        private static Dictionary<int, int> impZonesID;

        /// <summary>追加分の系統データリスト</summary>
        private static List<Model.Entity.Zone> impZones;

        /// <summary>登録可能数を超えたデータの一覧</summary>
        private static List<string> overItems = new List<string>();
        #endregion
        #endregion

    }
}

/*
 * Lets the user choose which categories of an imported user-settings set overwrite the
 * application's current user data. The constructor stores the source master and the extraction
 * folder, and Init then wraps the source in a UserSetting that serves as DataContext and wires the
 * group checkboxes and buttons. Group checkbox handlers push their state to the enabled checkboxes
 * in their panel, and setButtonIsEnabled enables OK only while some enabled item checkbox is
 * checked. On confirmation, btnOK_Click backs up and replaces the user-setting file from the
 * extraction folder, copies each checked category into BM.UserData and saves; on any exception it
 * restores the backups and reloads.
 */
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlriDex.WPF;
using System.IO.Compression;
using System.Reflection;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System.Collections.Generic;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.UserSetting;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.UserSetting
{
    /// <summary>
    /// ユーザー設定データインポート用ウインドウクラス
    /// </summary>
    public partial class UserSettingDataImportWindow : Window
    {
        /// <summary>
        /// インポートを行う元データ
        /// </summary>
        private AlmUserMaster sourceData;
        /// <summary>
        /// インポートするユーザー設定
        /// </summary>
        private AlmUserMaster targetData;
        /// <summary>
        /// インポートするユーザー設定
        /// </summary>
        private UserSetting userDTO;
        /// <summary>
        /// zipファイルの解凍展開先のフォルダ
        /// </summary>
        private readonly string unZipDirectory;
        /// <summary>
        /// バックアップファイル保存場所情報
        /// </summary>
        private IList<Tuple<string, string>> backupFileInfoList;
        /// <summary>
        /// 処理結果例外
        /// </summary>
        public Exception ResultEx { get; private set; }
        /// <summary>
        /// アプリケーションウインドウマネージャーを取得します。
        /// </summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get("");
        /// <summary>
        /// アプリケーションのバインドを行うマネージャー
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get("");
        /// <summary>
        /// ロガー
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">インポートを行うデータ</param>
        /// <param name="directory">zipファイルの解凍展開先のフォルダ</param>
        public UserSettingDataImportWindow(AlmUserMaster source, string directory)
        {
            // Must run before Init, because Init uses named controls such as btnOK and the
            // checkboxes, which the XAML load creates.
            InitializeComponent();

            // sourceData has to be set before Init, since Init builds the bound UserSetting from
            // it.
            sourceData = source;
            unZipDirectory = directory;

            Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]ユーザー設定データのインポート"));
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // btnOK_Click copies its lists from userDTO, not from sourceData, so this wrapper is
            // the single source of imported values.
            userDTO = new UserSetting(sourceData);
            DataContext = userDTO;
            // OK starts disabled and is turned on only by setButtonIsEnabled once a counted item
            // is checked.
            btnOK.IsEnabled = false;

            // Handlers are attached with +=, so each extra call to Init adds one more subscription
            // and a click would then run the handler once per call.
            chkDesignDistrict.Click += chkDesignDistrict_Click;
            chkUserDistrictsAll.Click += chkUserDistrictsAll_Click;
            chkUserIndoorAll.Click += chkUserIndoorAll_Click;
            chkStructureAll.Click += chkStructureAll_Click;
            btnOK.Click += btnOK_Click;
            btnClose.Click += btnClose_Click;
        }

        /// <summary>
        /// 「システム設計用地域」のチェック時操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkDesignDistrict_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) state counts as unchecked here and in the other group
            // handlers.
            var isCheck = chkDesignDistrict.IsChecked ?? false;
            // For each child the first block runs before the second, so the second sees what the
            // first just wrote. Checking: every enabled child is checked and disabled,
            // chkUserDistrictsAll is checked and disabled too, and the second block does nothing.
            // Unchecking: an enabled child is unchecked and disabled, while a child still disabled
            // and checked from an earlier check is re-enabled with chkUserDistrictsAll, and OK is
            // recomputed.
            pnlImportDistricts.OperateLogicalChildren(t => {
                if (t is CheckBox cb)
                {
                    if (cb.IsEnabled)
                    {
                        cb.IsChecked = isCheck;
                        cb.IsEnabled = false;
                        chkUserDistrictsAll.IsChecked = isCheck;
                        chkUserDistrictsAll.IsEnabled = false;
                    }
                }
                if (t is CheckBox cb2)
                {
                    if (cb2.IsChecked == true && !isCheck)
                    {
                        cb2.IsEnabled = true;
                        chkUserDistrictsAll.IsEnabled = true;

                        setButtonIsEnabled();
                    }
                }
            });
        }

        /// <summary>
        /// 「地域別外界条件設定」のチェック時操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkUserDistrictsAll_Click(object sender, RoutedEventArgs e)
        {
            // Only enabled children follow the group box, so children locked by chkDesignDistrict
            // keep their state. This handler does not itself recompute the OK button.
            var isCheck = chkUserDistrictsAll.IsChecked ?? false;
            pnlImportDistricts.OperateLogicalChildren(t => {
                if (t is CheckBox cb)
                {
                    if (cb.IsEnabled)
                    {
                        cb.IsChecked = isCheck;
                    }
                }
            });
        }

        /// <summary>
        /// 「室状態別条件設定」のチェック時操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkUserIndoorAll_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the districts group, applied to the indoor-condition panel.
            var isCheck = chkUserIndoorAll.IsChecked ?? false;
            pnlImportIndoor.OperateLogicalChildren(t => {
                if (t is CheckBox cb)
                {
                    if (cb.IsEnabled)
                    {
                        cb.IsChecked = isCheck;
                    }
                }
            });
        }

        /// <summary>
        /// 「構造体別設定」のチェック時操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkStructureAll_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern again for the structure panel; disabled children are left unchanged.
            var isCheck = chkStructureAll.IsChecked ?? false;
            pnlImportStructure.OperateLogicalChildren(t => {
                if (t is CheckBox cb)
                {
                    if (cb.IsEnabled)
                    {
                        cb.IsChecked = isCheck;
                    }
                }
            });
        }

        /// <summary>
        /// 項目のチェック操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void import_Checked(object sender, RoutedEventArgs e)
        {
            // Any item change only recomputes whether OK may be pressed.
            setButtonIsEnabled();
        }

        /// <summary>
        /// OKボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Answering No returns with nothing changed and the window still open.
            if (MessageBox.Show("選択したデータを上書きします。", "ユーザー設定データのインポート", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            // The wait cursor stays for the whole import and is cleared just before the dialog
            // result is set.
            this.Cursor = Cursors.Wait;

            // Each entry pairs a backup path (Item1) with the live file it came from (Item2), so
            // backups can be deleted on success or moved back on failure.
            backupFileInfoList = new List<Tuple<string, string>>();
            // ユーザー設定データのインポート処理
            try
            {
                // ユーザー設定ファイルのバックアップ
                var userSettingFileInfo = UserSettingDataLogic.GetUserSettingFileInfo(UserSettingDataLogic.UserSettingFileTypes.ユーザーデータ);
                // 対象のユーザー設定ファイルパスを取得
                var filedir = userSettingFileInfo.FileDirectory;
                // filepath is the live user-setting file that the extracted copy replaces.
                var filepath = userSettingFileInfo.FilePath;
                // 解凍展開したファイルパスを取得
                var unZipPath = Path.Combine(unZipDirectory, userSettingFileInfo.FileName);
                // The file is replaced only when the extraction folder holds a file of the same
                // name; otherwise only the category copies below take effect.
                if (File.Exists(unZipPath))
                {
                    var backuppath = FileBackup(filepath);
                    // FileBackup returns an empty string when there was no file or the move
                    // failed; such files get no entry, so failure recovery does not try to restore
                    // them.
                    if (!string.IsNullOrEmpty(backuppath))
                    {
                        backupFileInfoList.Add(new Tuple<string, string>(backuppath, filepath));
                    }
                    // File.Copy does not create folders, so the target directory is ensured first;
                    // overwrite true lets the copy succeed even if the old file was not moved
                    // away.
                    FileTools.CreateDirectory(filedir);
                    File.Copy(unZipPath, filepath, true);
                }

                // 選択された項目を上書き
                if (chkDesignDistrict.IsChecked == true)
                {
                    // Each checked category sets the BM.UserData list to the userDTO list by
                    // reference, and the empty list assigned just before is replaced at once.
                    // Unchecked categories keep their current data.
                    BM.UserData.DesignDistricts = new List<DesignDistrict>();
                    BM.UserData.DesignDistricts = userDTO.DesignDistrict;
                }
                if (chkOutdoorConditions.IsChecked == true)
                {
                    // Paired lists, such as conditions and their by-time values, are replaced
                    // together so they come from the same import.
                    BM.UserData.OutdoorConditions = new List<OutdoorCondition>();
                    BM.UserData.OutdoorConditionsByTime = new List<OutdoorConditionByTime>();
                    BM.UserData.OutdoorConditions = userDTO.OutdoorConditions;
                    BM.UserData.OutdoorConditionsByTime = userDTO.OutdoorConditionsByTime;
                }
                if (chkGlassSurfaceSolarHeats.IsChecked == true)
                {
                    BM.UserData.GlassSurfaceSolarHeatDistricts = new List<GlassSurfaceSolarHeatDistrict>();
                    BM.UserData.GlassSurfaceSolarHeats = new List<GlassSurfaceSolarHeat>();
                    BM.UserData.GlassSurfaceSolarHeatDistricts = userDTO.GlassSurfaceSolarHeatDistricts;
                    BM.UserData.GlassSurfaceSolarHeats = userDTO.GlassSurfaceSolarHeats;
                }
                if (chkSunAngles.IsChecked == true)
                {
                    BM.UserData.SunAngleDistricts = new List<SunAngleDistrict>();
                    BM.UserData.SunAngles = new List<SunAngle>();
                    BM.UserData.SunAngleDistricts = userDTO.SunAngleDistricts;
                    BM.UserData.SunAngles = userDTO.SunAngles;
                }
                if (chkApparentSunAngles.IsChecked == true)
                {
                    BM.UserData.ApparentSunAngleDistricts = new List<ApparentSunAngleDistrict>();
                    BM.UserData.ApparentSunAngles = new List<ApparentSunAngle>();
                    BM.UserData.ApparentSunAngleDistricts = userDTO.ApparentSunAngleDistricts;
                    BM.UserData.ApparentSunAngles = userDTO.ApparentSunAngles;
                }
                if (chkEtds.IsChecked == true)
                {
                    BM.UserData.EtdDistricts = new List<EtdDistrict>();
                    BM.UserData.Etds = new List<Etd>();
                    BM.UserData.EtdDistricts = userDTO.EtdDistricts;
                    BM.UserData.Etds = userDTO.Etds;
                }
                if (chkUndergroundTemps.IsChecked == true)
                {
                    BM.UserData.UndergroundTemps = new List<UndergroundTemperature>();
                    BM.UserData.UndergroundTemps = userDTO.UndergroundTemps;
                }
                if (chkIndoorConditions.IsChecked == true)
                {
                    BM.UserData.IndoorConditions = new List<IndoorCondition>();
                    BM.UserData.IndoorConditions = userDTO.IndoorConditions;
                }
                if (chkLightingPowerConsumptions.IsChecked == true)
                {
                    BM.UserData.LightingPowerConsumptions = new List<LightingPowerConsumption>();
                    BM.UserData.LightingPowerConsumptions = userDTO.LightingPowerConsumptions;
                }
                if (chkHumanCalorificValues.IsChecked == true)
                {
                    BM.UserData.HumanCalorificValues = new List<HumanCalorificValue>();
                    BM.UserData.HumanCalorificValues = userDTO.HumanCalorificValues;
                }
                if (chkOfficeMachinePowerConsumptions.IsChecked == true)
                {
                    BM.UserData.OfficeMachinePowerConsumptions = new List<OfficeMachinePowerConsumption>();
                    BM.UserData.OfficeMachinePowerConsumptions = userDTO.OfficeMachinePowerConsumptions;
                }
                if (chkNonAirconNextRoomTemps.IsChecked == true)
                {
                    BM.UserData.NonAirconNextRoomTemps = new List<NonAirconNextRoomTemperature>();
                    BM.UserData.NonAirconNextRoomTemps = userDTO.NonAirconNextRoomTemps;
                }
                if (chkGlasses.IsChecked == true)
                {
                    BM.UserData.Glasses = new List<Glass>();
                    BM.UserData.Glasses = userDTO.Glasses;
                }
                if (chkMaterials.IsChecked == true)
                {
                    BM.UserData.Materials = new List<Material>();
                    BM.UserData.Materials = userDTO.Materials;
                }
                if (chkOuter.IsChecked == true)
                {
                    // Structures share one list and one ID space across component types, so they
                    // are merged per type through addStructure instead of being replaced
                    // wholesale.
                    addStructure(ComponentTypes.外壁);
                }
                if (chkRoof.IsChecked == true)
                {
                    addStructure(ComponentTypes.屋根);
                }
                if (chkPiloti.IsChecked == true)
                {
                    addStructure(ComponentTypes.ピロティ床);
                }
                if (chkInner.IsChecked == true)
                {
                    addStructure(ComponentTypes.内壁);
                }
                if (chkCeilingOrFloor.IsChecked == true)
                {
                    addStructure(ComponentTypes.天井_床);
                }
                if (chkGroundWall.IsChecked == true)
                {
                    addStructure(ComponentTypes.地中壁);
                }
                if (chkGroundFloor.IsChecked == true)
                {
                    addStructure(ComponentTypes.土間床);
                }
                if (chkTextDataImportPreset.IsChecked == true)
                {
                    // The preset container is swapped for the imported one as a whole, in the same
                    // way as the lists above.
                    BM.UserData.TextDataImportPresetContainer = new TextDataImportPresetContainer();
                    BM.UserData.TextDataImportPresetContainer = userDTO.TextDataImportPreset;
                }

                // Backups are deleted only after the save returns, so if the save throws they are
                // still available for the catch block.
                BM.SaveUserData();

                foreach (var backupfile in backupFileInfoList)
                {
                    File.Delete(backupfile.Item1);
                }
            }
            catch (Exception importEx)
            {
                // The exception is not rethrown. It is kept in ResultEx, and DialogResult still
                // becomes true, so the caller must check ResultEx to tell success from failure.
                ResultEx = importEx;

                foreach (var backupfile in backupFileInfoList)
                {
                    var backup = backupfile.Item1;
                    var file = backupfile.Item2;
                    // The imported copy is deleted before the backup is moved back, because
                    // File.Move throws when the destination exists.
                    File.Delete(file);
                    File.Move(backup, file);
                }

                // 設定データ取込エラーのため、ユーザー情報の復旧を行う
                BM.LoadUserData();
            }

            this.Cursor = null;

            // The result is true after both success and failure; with ShowDialog this also closes
            // the window.
            DialogResult = true;
        }

        /// <summary>
        /// 閉じるボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, which separates
            // cancel from an attempted import.
            this.Close();
        }

        /// <summary>
        /// OKボタンの操作制御
        /// </summary>
        private void setButtonIsEnabled()
        {
            // Only these two panels are scanned for item checkboxes.
            StackPanel[] pnlExportList = new StackPanel[] { pnlUserItem, pnlUserItem2 };

            // isUnCheck becomes true once any counted checkbox is checked, and it then enables OK.
            var isUnCheck = false;
            foreach (var panel in pnlExportList)
            {
                panel.OperateLogicalChildren(t => {
                    if (t is CheckBox cb)
                    {
                        if(cb.IsEnabled)
                        {
                            // The three group boxes are skipped by name and disabled boxes are
                            // ignored, so a checked group box or a locked child alone does not
                            // enable OK.
                            if (cb.Name != chkUserDistrictsAll.Name)
                            {
                                if (cb.Name != chkUserIndoorAll.Name)
                                {
                                    if (cb.Name != chkStructureAll.Name)
                                    {
                                        var isCheck = cb.IsChecked ?? false;
                                        isUnCheck = isUnCheck || isCheck;
                                    }
                                }
                            }
                        }
                    }
                });
                // The lambda cannot stop early, so it finishes the current panel; the break only
                // skips the remaining panels once a match is found.
                if (isUnCheck == true)
                {
                    break;
                }
            }
            btnOK.IsEnabled = isUnCheck;
        }

        /// <summary>
        /// ファイルバックアップ処理
        /// </summary>
        /// <param name="filePath">対象ファイルパス</param>
        /// <returns>バックアップファイルパス</returns>
        private string FileBackup(string filePath)
        {
            // An empty string signals "no backup made" to btnOK_Click.
            var backupfilePath = "";
            if (File.Exists(filePath))
            {
                try
                {
                    var dir = Path.GetDirectoryName(filePath);
                    var filename = Path.GetFileNameWithoutExtension(filePath);
                    // The backup sits beside the file with its extension replaced, e.g.
                    // settings.json becomes settings.bak, so two files differing only in extension
                    // would map to one backup name.
                    var backupFilePath = Path.Combine(dir, filename + ".bak");
                    // File.Delete does not throw for a missing file; it clears an old backup so
                    // the move does not fail on an existing destination.
                    File.Delete(backupFilePath);
                    File.Move(filePath, backupFilePath);
                    // This is assigned only after the move succeeds, so any exception in the try
                    // leaves the empty string and the caller records no backup.
                    backupfilePath = backupFilePath;
                }
                catch
                {
                    // 対象ファイル不正により、バックアップを行わないため処理を抜ける
                }
            }
            return backupfilePath;
        }

        /// <summary>
        /// 構造体情報追加操作
        /// </summary>
        /// <param name="type">構造体種別</param>
        private void addStructure(ComponentTypes type)
        {
            // New IDs start one above the highest ID of any type, computed before removal so
            // removed IDs are not reused. Example: existing IDs 3, 7 and 9 give imported
            // structures 10, 11 and so on; with no structures they start at 1.
            var maxId = 1;
            if (BM.UserData.Structures.Count > 0)
            {
                maxId = BM.UserData.Structures.Select(x => x.ID).Max() + 1;
            }
            // Matches are collected first and removed afterwards, because removing from Structures
            // while the Where query enumerates it would break the enumeration. Each one's
            // materials are removed by WallID in the same pass.
            List<StructureInfo> removeData = new List<StructureInfo>();
            // 構造体データのIDが重複してしまうため、既存の構造体データを一件ずつ削除→更新を行う
            foreach (StructureInfo userDataItem in BM.UserData.Structures.Where(x => x.StructureKind == type))
            {
                removeData.Add(userDataItem);
                BM.UserData.StructureMaterials.RemoveAll(x => x.WallID == userDataItem.ID);
            }
            if (removeData.Count > 0)
            {
                BM.UserData.Structures.RemoveAll(removeData.Contains);
            }

            foreach (StructureInfo sourceItem in userDTO.Structures.Where(x => x.StructureKind == type))
            {
                // The original ID is kept because this structure's materials in userDTO still
                // carry it as WallID.
                var structureid = sourceItem.ID;
                // The userDTO instance itself is renumbered and added, so userDTO.Structures now
                // holds the new ID as well.
                sourceItem.ID = maxId;
                BM.UserData.Structures.Add(sourceItem);

                // The ReferenceEquals test skips materials already moved into BM.UserData.
                // Example: a source structure with ID 1 becomes 10 and its materials get WallID
                // 10; a later source structure whose original ID is 10 would otherwise pick up
                // those materials again and renumber them.
                foreach (StructureMaterial structureMaterial in userDTO.StructureMaterials.Where(x => x.WallID == structureid && !BM.UserData.StructureMaterials.Any(m => ReferenceEquals(m, x))))
                {
                    structureMaterial.WallID = maxId;
                    BM.UserData.StructureMaterials.Add(structureMaterial);
                }
                // Each imported structure of this type gets the next consecutive ID.
                maxId++;
            }
        }
    }
}

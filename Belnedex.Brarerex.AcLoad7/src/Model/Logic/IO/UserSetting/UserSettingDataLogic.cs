/*
 * Moves user settings in and out as a zip archive that holds a version record under
 * Constant.UserSettingDataVersionFileName, plus the files listed in userSettingFileInfoList, each
 * stored by its bare file name. Export writes the version record with the running program version,
 * zips it with each listed file that exists, and copies the archive to the path chosen in a save
 * dialog. Import copies the chosen file to a temp folder and extracts it to a second temp folder.
 * It then requires CheckImportFile to pass before reading the matching listed file as JSON into
 * usersettingsourceData, which goes to UserSettingDataImportWindow together with the extraction
 * folder. Both directions store the chosen folder in Constant.UserSettingDataDirPath as the
 * starting folder of the next dialog.
 */
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.UserSetting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.IO.Compression;
using Microsoft.Win32;
using System.Web.Script.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.UserSetting
{
    /// <summary>
    /// All members are static, so the file list, the version bounds and the import buffer
    /// usersettingsourceData are shared by every call.
    /// </summary>
    public static class UserSettingDataLogic
    {
        /// <summary>ロガー</summary>
        private static ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>ユーザー設定データのバージョンに利用するアプリケーション名</summary>
        private static readonly string DataVersionAppName = "BRAREREX";

        /// <summary>ユーザー設定ファイルのバージョンの判定（以上）</summary>
        private static readonly Version ValidVersionStart = new Version(7, 0, 7, 0);

        /// <summary>ユーザー設定ファイル名</summary>
        private static readonly string UserSettingFilterName = "ユーザー設定データファイル";

        /// <summary>ユーザー設定ファイル名プレフィックス</summary>
        private static readonly string UserSettingFileNamePrefix = "Brarerex";

        /// <summary>ユーザー設定ファイル一覧</summary>
        private static readonly List<UserSettingFileInfo> userSettingFileInfoList = new List<UserSettingFileInfo>()
        {
            new UserSettingFileInfo(UserSettingFileTypes.ユーザーデータ, Constant.AppUserDataPath, Constant.UserMasterFileName)
        };

        /// <summary>旧バージョン読込用の一時データ</summary>
        private static AlmUserMaster usersettingsourceData;

        /// <summary>ユーザー設定ファイルのインポートを行う</summary>
        /// <param name="ownerForm">オーナーフォーム</param>
        public static void UserSettingDataImport(Window ownerForm)
        {
            // Starts in the folder used last time, or in the user's Documents folder when none is
            // stored.
            string initialDirectory = Constant.UserSettingDataDirPath == null ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : Constant.UserSettingDataDirPath;
            OpenFileDialog dlg = new OpenFileDialog()
            {
                Title = "ユーザー設定データのインポート",
                InitialDirectory = initialDirectory,
                Filter = UserSettingFilterName + string.Format(" (*{0})| *{0}|すべてのファイル (*.*)|*.*", Constant.UserSettingDataVersionExtensionName),
                FilterIndex = 0
            };
            Exception showEx;
            // GetValueOrDefault is false both on cancel and when the dialog fails to show; showEx,
            // checked after this block, tells the two apart.
            if (FileTools.ShowDialog(dlg, out showEx).GetValueOrDefault())
            {
                Constant.UserSettingDataDirPath = Path.GetDirectoryName(dlg.FileName);

                //解凍先一時フォルダ
                string tempDir = "";
                // The finally below deletes tempDir even when the checks further down return
                // early.
                try
                {
                    tempDir = FileTools.GetTempDirectryPath();

                    //解凍先一時ファイル
                    string tempFile = Path.Combine(tempDir, Path.GetRandomFileName());
                    // The chosen file is copied first so that extraction reads a separate copy.
                    File.Copy(dlg.FileName, tempFile, true);

                    //解凍を行う
                    string zipDir = "";
                    try
                    {
                        zipDir = FileTools.GetTempDirectryPath();
                        // A file that is not a valid zip throws here and is reported as not being
                        // user settings, not as an error.
                        ZipFile.ExtractToDirectory(tempFile, zipDir);
                    }
                    catch (System.Exception)
                    {
                        ShowNotImportFileMessage(dlg.FileName);
                        return;
                    }

                    //インポートファイルのチェックを行う
                    if (!CheckImportFile(zipDir))
                    {
                        ShowNotImportFileMessage(dlg.FileName);
                        return;
                    }

                    // Only archive files whose name equals a listed FileName are read; with the
                    // one listed entry, at most one file matches.
                    foreach (string filePath in Directory.GetFiles(zipDir))
                    {
                        //ユーザー設定ファイルの読込
                        if (GetUserSettingFileInfo(Path.GetFileName(filePath)) != null)
                        {
                            if (!File.Exists(Path.GetFileName(filePath)))
                            {
                                usersettingsourceData = new AlmUserMaster();
                            }
                            using (var sr = new StreamReader(filePath))
                            {
                                string t_ADSJsonFileData = sr.ReadToEnd();

                                // Raises the serializer's default length and depth limits so that
                                // large settings files deserialize.
                                usersettingsourceData = new JavaScriptSerializer()
                                {
                                    MaxJsonLength = int.MaxValue,
                                    RecursionLimit = int.MaxValue,
                                }.Deserialize<AlmUserMaster>(t_ADSJsonFileData);

                            }
                        }
                    }

                    UserSettingDataImportWindow wd = new UserSettingDataImportWindow(usersettingsourceData, zipDir);
                    wd.Owner = ownerForm;
                    wd.ShowDialog();
                    // The success message appears only when the window closes with true and
                    // reports no exception; a ResultEx is rethrown so the catch below shows and
                    // logs it.
                    if (wd.DialogResult.GetValueOrDefault())
                    {
                        if (wd.ResultEx != null)
                            throw wd.ResultEx;

                        System.Windows.MessageBox.Show("インポートが完了しました。", "ユーザー設定データのインポート",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                }
                catch (Exception ex)
                {
                    // Any failure, including one rethrown from the import window, ends the import
                    // and shows the full exception text.
                    System.Windows.MessageBox.Show("インポート処理で問題が発生しました。処理を中止します。" + "\n\n" + ex.ToString(), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    logger.LogDebug(ex.Message + "(" + ex.ToString() + ")" + " {0}", ReflectionUtility.GetCurrentMethodName());
                }
                finally
                {
                    FileTools.DeleteDirectory(tempDir, true);
                }
                return;

            }

            // Reached only when the dialog did not return true; a plain cancel leaves showEx null
            // and returns without a message.
            if (showEx != null)
            {
                string message = "ファイルダイアログが開けませんでした。";
                System.Windows.MessageBox.Show(message, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                logger.LogDebug(message, ReflectionUtility.GetCurrentMethodName());
                return;
            }

        }

        /// <summary>インポートできないファイルの場合にメッセージを表示する</summary>
        /// <param name="fileName"></param>
        private static void ShowNotImportFileMessage(string fileName)
        {
            // Shows only the file name, without its folder.
            System.Windows.MessageBox.Show(string.Format("'{0}'は、ユーザー設定データではありません。", Path.GetFileName(fileName)),
                "ユーザー設定データのインポート", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>インポートファイルのチェックを行う</summary>
        /// <param name="zipDirectory"></param>
        /// <returns></returns>
        private static bool CheckImportFile(string zipDirectory)
        {
            //バージョンファイルのチェック
            string versionFileName = Path.Combine(zipDirectory, Constant.UserSettingDataVersionFileName);
            // The extracted folder is accepted only if all of these hold: the version file exists,
            // it loads as a non-null record with the expected app name, its version lies in the
            // allowed range, and at least one listed settings file is present.
            if (!File.Exists(versionFileName))
                return false;

            //バージョンのチェック
            try
            {
                var userSettingDataVersion = UserSettingDataVersion.LoadData(versionFileName);

                if (userSettingDataVersion == null)
                    return false;

                // Archives written under another application name are rejected.
                if (userSettingDataVersion.AppName != DataVersionAppName)
                    return false;

                if (userSettingDataVersion.AppVersion < ValidVersionStart
                    || userSettingDataVersion.AppVersion > Constant.ProgramVersion)
                    return false;
            }
            catch (Exception)
            {
                // A version file that cannot be read counts as not importable.
                return false;
            }

            //ユーザー設定ファイルの存在チェック
            bool hasVersionFile = false;
            // The flag is set when a listed settings file is found, not the version file.
            foreach (string filePath in Directory.GetFiles(zipDirectory))
            {
                if (GetUserSettingFileInfo(Path.GetFileName(filePath)) != null)
                {
                    hasVersionFile = true;
                    break;
                }
            }
            if (!hasVersionFile)
                return false;

            return true;
        }

        /// <summary>ユーザー設定ファイルのエクスポートを行う</summary>
        public static void UserSettingDataExport()
        {
            // Uses the same starting folder rule as import.
            string initialDirectory = Constant.UserSettingDataDirPath == null ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : Constant.UserSettingDataDirPath;
            // Default name is the prefix plus today's date, for example "Brarerex_2024_01_31" with
            // the extension.
            string fileName = string.Join("_", new string[] {
                UserSettingFileNamePrefix,
                DateTime.Now.ToString("yyyy_MM_dd"),
            }) + Constant.UserSettingDataVersionExtensionName;
            // The filter offers only the settings extension.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "ユーザー設定データのエクスポート";
            dlg.InitialDirectory = initialDirectory;
            dlg.Filter = $"{UserSettingFilterName} (*{Constant.UserSettingDataVersionExtensionName})| *{Constant.UserSettingDataVersionExtensionName}";
            dlg.FilterIndex = 0;
            dlg.FileName = fileName;
            Exception showEx;
            if (FileTools.ShowDialog(dlg, out showEx).GetValueOrDefault())
            {
                Constant.UserSettingDataDirPath = Path.GetDirectoryName(dlg.FileName);

                string tempDir = "";
                try
                {
                    tempDir = FileTools.GetTempDirectryPath();

                    //バージョンファイルの作成
                    string tempUSFile = Path.Combine(tempDir, Path.GetRandomFileName());
                    // The record goes to a randomly named temp file and is stored in the archive
                    // under the fixed version file name that CheckImportFile looks for.
                    var uss = new UserSettingDataVersion()
                    {
                        AppName = DataVersionAppName,
                        AppVersion = Constant.ProgramVersion
                    };
                    uss.SaveFile(tempUSFile);

                    // ユーザー設定ファイルの作成
                    string zipFile = Path.Combine(tempDir, Path.GetRandomFileName());
                    // Update mode on a path that does not exist yet creates a new archive.
                    using (ZipArchive archive = ZipFile.Open(zipFile, ZipArchiveMode.Update))
                    {
                        archive.CreateEntryFromFile(tempUSFile, Constant.UserSettingDataVersionFileName);

                        foreach (var usFile in userSettingFileInfoList)
                        {
                            // Missing settings files are skipped, so an archive can hold only the
                            // version record; CheckImportFile rejects such an archive on import.
                            if (File.Exists(usFile.FilePath))
                                archive.CreateEntryFromFile(usFile.FilePath, Path.GetFileName(usFile.FilePath));
                        }
                    }

                    // Overwrites any existing file at the chosen path.
                    File.Copy(zipFile, dlg.FileName, true);

                    MessageBox.Show("エクスポートが完了しました。", "ユーザー設定データのエクスポート",
                        MessageBoxButton.OK, MessageBoxImage.Information);

                }
                catch (Exception ex)
                {
                    MessageBox.Show("エクスポート処理で問題が発生しました。処理を中止します。" + "\n\n" + ex.ToString(), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    logger.LogDebug(ex.Message + "(" + ex.ToString() + ")" + " {0}", ReflectionUtility.GetCurrentMethodName());
                }
                finally
                {
                    FileTools.DeleteDirectory(tempDir, true);
                }
                return;
            }

            if (showEx != null)
            {
                string message = "ファイルダイアログが開けませんでした。";
                MessageBox.Show(message, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                logger.LogDebug(message, ReflectionUtility.GetCurrentMethodName());
                return;
            }

        }

        /// <summary>
        /// Returns the listed entry of that type, or null when none is listed.
        /// </summary>
        public static UserSettingFileInfo GetUserSettingFileInfo(UserSettingFileTypes usFile)
        {
            return userSettingFileInfoList.FirstOrDefault(x => x.UserSettingFileType == usFile);
        }

        /// <summary>
        /// Reverse lookup by exact, case-sensitive file name; null means the name is not a settings
        /// file, which is how import and CheckImportFile filter archive entries.
        /// </summary>
        public static UserSettingFileTypes? GetUserSettingFileInfo(string fileName)
        {
            var v = userSettingFileInfoList.FirstOrDefault(x => x.FileName == fileName);
            if (v != null)
                return v.UserSettingFileType;

            return null;
        }

        /// <summary>ユーザー設定ファイルの内容</summary>
        public class UserSettingFileInfo
        {
            /// <summary>コンストラクタ</summary>
            /// <param name="userSettingFileType"></param>
            /// <param name="fileDirectory"></param>
            /// <param name="fileName"></param>
            public UserSettingFileInfo(UserSettingFileTypes userSettingFileType, string fileDirectory, string fileName)
            {
                // The setters are private, so the values stay fixed after construction.
                UserSettingFileType = userSettingFileType;
                FileDirectory = fileDirectory;
                FileName = fileName;
            }

            public UserSettingFileTypes UserSettingFileType { get; private set; }

            public string FileDirectory { get; private set; }

            public string FileName { get; private set; }

            /// <summary>
            /// Computed from the two parts on each read; export packs this path.
            /// </summary>
            public string FilePath { get { return Path.Combine(FileDirectory, FileName); } }
        }

        /// <summary>ユーザー設定ファイルタイプ</summary>
        public enum UserSettingFileTypes : int
        {
            /// <summary>
            /// A type without an entry in userSettingFileInfoList makes
            /// GetUserSettingFileInfo(type) return null.
            /// </summary>
            ユーザーデータ = 0,
        }
    }
}

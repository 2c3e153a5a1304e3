/*
 * Keeps one manager per ID in a static registry and handles the reading and writing of the
 * document file, the master and user data, and the settings, whose paths are static and shared by
 * every manager. The constructor registers the instance and loads settings. TryLoad reads master
 * and user data once and then replaces the document. Loads and saves release and retake a
 * read-only FileStream on the open file, and the outcome is exposed as LockResult and IsReadonly.
 * Document failures are shown in a message box, while data-file failures are only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.CommonEntity;

namespace AlriDex.WPF
{
    /// <summary>
    /// ドキュメント(物件ファイル)・マスターデータ・ユーザーデータ・設定の読み書きを管理する。
    /// IDごとに1つ登録され、Getで取得できる。
    /// 開いた物件ファイルは読み取りのみ許可してロックし、他のプロセス・管理からは読み取り専用で開かれる。
    /// </summary>
    public class DocumentManager
    {
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// 登録済みのドキュメント管理(IDごと)。同じIDで作成すると後のものに置き換わる。
        /// </summary>
        private static readonly Dictionary<string, DocumentManager> documentManagers = new Dictionary<string, DocumentManager>();

        /// <summary>
        /// マスターデータファイルのパス(プログラムのフォルダ)
        /// </summary>
        public static string MasterFilePath { get; set; }

        /// <summary>
        /// ユーザーデータファイルのパス(ユーザーデータフォルダ)
        /// </summary>
        public static string UserDataFilePath { get; set; }

        /// <summary>
        /// 設定ファイルのパス(ユーザーデータフォルダ)
        /// </summary>
        public static string SettingsFilePath { get; set; }

        /// <summary>
        /// 読み書きするデータファイルのパスを設定する(プログラム起動時に設定する)
        /// </summary>
        /// <param name="masterFilePath">マスターデータファイルのパス</param>
        /// <param name="userDataFilePath">ユーザーデータファイルのパス</param>
        /// <param name="settingsFilePath">設定ファイルのパス</param>
        public static void SetFilePaths(string masterFilePath, string userDataFilePath, string settingsFilePath)
        {
            // These are static, so every manager uses the same files; they must be set before the
            // first constructor runs, because the constructor reads SettingsFilePath.
            MasterFilePath = masterFilePath;
            UserDataFilePath = userDataFilePath;
            SettingsFilePath = settingsFilePath;
        }

        /// <summary>
        /// 物件ファイルのロック(読み取りのみ他に許可して開いたままにする)
        /// </summary>
        private FileStream lockStream;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">ID</param>
        public DocumentManager(string id = "")
        {
            // Id keeps a null as given, but the registry key maps null to "", so Get(null) and
            // Get("") find the same manager.
            this.Id = id;
            documentManagers[id ?? ""] = this;
            // 設定は物件の読込より前から使う(読込前にウィンドウを閉じる時の保存など)
            try
            {
                // A missing file or an empty path yields null, and a file that cannot be read
                // throws and is logged; in both cases the next step falls back to defaults.
                this.Settings = loadDataFile<AlmSettings>(SettingsFilePath);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Settings:{0}", SettingsFilePath);
            }
            // After construction Settings is never null, so a save before any document load still
            // writes something.
            this.Settings = this.Settings ?? new AlmSettings();
        }

        /// <summary>
        /// 登録済みのドキュメント管理を取得する(未登録の場合はnull)
        /// </summary>
        /// <param name="id">ID</param>
        public static DocumentManager Get(string id = "")
        {
            DocumentManager dm;
            return documentManagers.TryGetValue(id ?? "", out dm) ? dm : null;
        }

        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// ドキュメントデータ
        /// </summary>
        public AlmDocument DocData { get; set; }

        /// <summary>
        /// マスターデータ
        /// </summary>
        public AlmMaster MasterData { get; set; }

        /// <summary>
        /// ユーザーデータ
        /// </summary>
        public AlmUserMaster UserData { get; set; }

        /// <summary>
        /// 設定
        /// </summary>
        public AlmSettings Settings { get; set; }

        /// <summary>
        /// 開いている物件ファイルのパス(新規の場合はnull)
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 物件ファイルを読み取り専用で開いているか
        /// </summary>
        public bool IsReadonly { get; private set; }

        /// <summary>
        /// 物件ファイルのロック結果
        /// </summary>
        public DocumentModel.LockFileResult LockResult { get; private set; } = DocumentModel.LockFileResult.None;

        /// <summary>
        /// インポートで最後に使ったフォルダ
        /// </summary>
        public string ImportDirectory { get; set; }

        /// <summary>
        /// 物件ファイルを読み込む。パスが空の場合は新規の空のドキュメントを作成する。
        /// マスターデータ・ユーザーデータは未読込の場合に読み込む(設定は作成時に読み込む)。
        /// 失敗した場合はファイルと原因を表示する。
        /// </summary>
        /// <param name="documentDataPath">物件ファイルのパス</param>
        /// <returns>読み込めた場合true</returns>
        public virtual bool TryLoad(string documentDataPath = "")
        {
            try
            {
                // Master data is read only once per manager; if the read throws, MasterData stays
                // null and the next TryLoad tries again.
                if (this.MasterData == null)
                {
                    this.MasterData = EntityBase.DeserializeJsonFile<AlmMaster>(MasterFilePath);
                }
                if (this.UserData == null)
                {
                    // LoadUserData gives empty user data when there is no file.
                    this.LoadUserData();
                }

                AlmDocument doc;
                // An empty path builds a fresh document: InitializeDocument runs first, then
                // InitializeZones.
                if (string.IsNullOrEmpty(documentDataPath))
                {
                    doc = new AlmDocument();
                    doc.InitializeDocument();
                    doc.InitializeZones();
                }
                else
                {
                    doc = AlmDocument.LoadFileForApp(documentDataPath);
                }

                // The old lock is dropped only after the new document has loaded, so a failed load
                // leaves the previous document, path and lock in place.
                this.UnlockFile();
                this.DocData = doc;
                // A null FilePath marks a document that has never been saved.
                this.FilePath = string.IsNullOrEmpty(documentDataPath) ? null : documentDataPath;
                // For a null path, lockFile only clears the lock state.
                this.lockFile(this.FilePath);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "TryLoad:{0}", documentDataPath);
                showFileError(string.IsNullOrEmpty(documentDataPath) ? "データを読み込めませんでした。" : "'" + documentDataPath + "' を開けませんでした。", ex);
                return false;
            }
        }

        /// <summary>
        /// 物件ファイルを保存し、設定も保存する
        /// </summary>
        /// <param name="documentDataPath">保存先(空の場合は開いているファイル)</param>
        /// <returns>保存できた場合true</returns>
        public virtual bool TrySave(string documentDataPath = "")
        {
            // Settings are saved only after the document has been saved; a settings failure is
            // only logged, so the result reflects the document alone.
            if (!this.saveDocument(documentDataPath)) { return false; }
            this.SaveSettings();
            return true;
        }

        /// <summary>
        /// 物件ファイルを保存する(設定は保存しない)
        /// </summary>
        /// <param name="documentDataPath">保存先(空の場合は開いているファイル)</param>
        /// <returns>保存できた場合true</returns>
        public virtual bool TrySaveWithoutSettings(string documentDataPath = "")
        {
            return this.saveDocument(documentDataPath);
        }

        /// <summary>
        /// 物件ファイルを保存し、保存先を開いているファイルとしてロックする
        /// </summary>
        private bool saveDocument(string documentDataPath)
        {
            // An empty argument falls back to the open file; a new document given no path returns
            // false without any message.
            string path = string.IsNullOrEmpty(documentDataPath) ? this.FilePath : documentDataPath;
            if (string.IsNullOrEmpty(path) || this.DocData == null) { return false; }

            try
            {
                // The own lock only allows reading, so it is released for the write and taken
                // again on the saved file.
                this.UnlockFile();
                this.DocData.SaveFileForApp(path);
                // FilePath changes only on success, so a save under another name moves the open
                // file to the new path.
                this.FilePath = path;
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "TrySave:{0}", path);
                showFileError("'" + path + "' に保存できませんでした。", ex);
                return false;
            }
            finally
            {
                // Runs whether or not the save succeeded: after success it locks the new path, and
                // after failure it relocks the previous FilePath.
                this.lockFile(this.FilePath);
            }
        }

        /// <summary>
        /// Json文字列(DataContract形式)のドキュメントを現在のドキュメントとする
        /// </summary>
        /// <param name="json">ドキュメントのJson</param>
        /// <param name="isKeepFilePath">true:開いているファイルのまま、false:新規(未保存)のドキュメントとする</param>
        /// <returns>読み込めた場合true</returns>
        public bool JsonToDocumentData(string json, bool isKeepFilePath)
        {
            try
            {
                var doc = EntityBase.DeserializeJsonString<AlmDocument>(json);
                // A null result returns false and leaves DocData unchanged.
                if (doc == null) { return false; }

                // Calculation results are not part of the saved data; they start empty, as after
                // loading a file.
                doc.RoomStructures = doc.RoomStructures ?? new List<Belnedex.Brarerex.AcLoad7.Model.Entity.RoomStructure>();
                doc.RoomLoads = new List<Belnedex.Brarerex.AcLoad7.Model.Entity.RoomLoad>();
                doc.ZoneLoads = new List<Belnedex.Brarerex.AcLoad7.Model.Entity.ZoneLoad>();
                this.DocData = doc;

                // With isKeepFilePath true the lock and FilePath stay as they are, so a later save
                // writes this document over the open file.
                if (!isKeepFilePath)
                {
                    this.UnlockFile();
                    this.FilePath = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "JsonToDocumentData");
                return false;
            }
        }

        /// <summary>
        /// ユーザーデータを読み込む(ファイルが無い場合は空のユーザーデータ)
        /// </summary>
        public void LoadUserData()
        {
            string filePath = UserDataFilePath;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                this.UserData = new AlmUserMaster();
                return;
            }
            // Reading as text and re-encoding drops any byte order mark before the bytes reach the
            // serializer.
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(File.ReadAllText(filePath, System.Text.Encoding.UTF8))))
            {
                // A null result becomes empty user data; malformed content throws to the caller,
                // which in TryLoad is the catch that shows the error.
                this.UserData = (AlmUserMaster)UserDataSerializer().ReadObject(stream) ?? new AlmUserMaster();
            }
        }

        /// <summary>
        /// ユーザーデータを保存する
        /// </summary>
        public void SaveUserData()
        {
            // With no user data nothing is written, so any existing file is kept.
            if (this.UserData == null) { return; }
            writeDataFile(UserDataFilePath, () =>
            {
                using (var stream = new MemoryStream())
                {
                    UserDataSerializer().WriteObject(stream, this.UserData);
                    return System.Text.Encoding.UTF8.GetString(stream.ToArray());
                }
            });
        }

        /// <summary>
        /// 設定を保存する
        /// </summary>
        public void SaveSettings()
        {
            // A null Settings is skipped inside saveDataFile.
            saveDataFile(SettingsFilePath, this.Settings);
        }

        /// <summary>
        /// 物件ファイルのロックを解除する
        /// </summary>
        public void UnlockFile()
        {
            if (this.lockStream != null)
            {
                // Disposing releases the handle, so other processes can open the file for writing
                // again.
                this.lockStream.Dispose();
                this.lockStream = null;
            }
            // The state is reset even when no stream was held, so after this call LockResult is
            // None and IsReadonly is false.
            this.LockResult = DocumentModel.LockFileResult.None;
            this.IsReadonly = false;
        }

        /// <summary>
        /// 物件ファイルをロックする。他で書き込み可能に開かれている、またはロックされている場合はBusy、
        /// 書き込み権限がない場合はReadOnlyとなり、読み取り専用となる。
        /// </summary>
        private void lockFile(string path)
        {
            // The manager's own lock shares only Read, so it has to be released first; otherwise
            // the ReadWrite probe below would fail against it and report Busy.
            this.UnlockFile();
            if (string.IsNullOrEmpty(path)) { return; }

            try
            {
                // Opening for writing fails while another holder has the file open; the probe is
                // closed again and the lock kept is read-only, so other holders can still read
                // (and copy) the file but cannot write it.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read)) { }
                // The retained handle reads with FileShare.Read, so other processes can open the
                // file for reading only.
                this.lockStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                this.LockResult = DocumentModel.LockFileResult.Success;
            }
            catch (UnauthorizedAccessException)
            {
                this.LockResult = DocumentModel.LockFileResult.ReadOnly;
                this.IsReadonly = true;
            }
            catch (IOException)
            {
                // A missing file throws FileNotFoundException, which is an IOException, so it also
                // ends up here as Busy.
                this.LockResult = DocumentModel.LockFileResult.Busy;
                this.IsReadonly = true;
            }
        }

        /// <summary>
        /// 物件ファイルの読込・保存の失敗を、ファイルと原因とともに表示する
        /// </summary>
        private static void showFileError(string message, Exception ex)
        {
            // The caption is the entry assembly's product name, or null when there is none.
            MessageBox.Show(message + "\r\n" + ex.Message, Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// データファイル(DataContract形式のJson)を読み込む(ファイルが無い場合はdefault)
        /// </summary>
        private static T loadDataFile<T>(string filePath) where T : class
        {
            // A missing file or an empty path gives null, which callers replace with defaults.
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) { return null; }
            return EntityBase.DeserializeJsonFile<T>(filePath);
        }

        /// <summary>
        /// データファイル(DataContract形式のJson)を保存する。保存できなかった場合はログに残す。
        /// </summary>
        private static void saveDataFile(string filePath, object data)
        {
            if (data == null) { return; }
            // Serialization runs inside writeDataFile's try, so a serialization error is logged
            // instead of thrown.
            writeDataFile(filePath, () => EntityBase.SerializeJson(data, null));
        }

        /// <summary>
        /// ユーザーデータの形式: DataContract の Json で、辞書は Json のオブジェクトとして書く
        /// (ユーザー設定の取込が JavaScriptSerializer で同じファイルを読むため)
        /// </summary>
        private static System.Runtime.Serialization.Json.DataContractJsonSerializer UserDataSerializer()
        {
            return new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(AlmUserMaster),
                new System.Runtime.Serialization.Json.DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
        }

        /// <summary>
        /// データファイルを書き込む。保存できなかった場合はログに残す。
        /// </summary>
        private static void writeDataFile(string filePath, Func<string> json)
        {
            // An empty path writes nothing and logs nothing.
            if (string.IsNullOrEmpty(filePath)) { return; }
            try
            {
                string dir = Path.GetDirectoryName(filePath);
                // Missing folders are created, such as the user data folder on first use; a bare
                // file name has no folder part, so nothing is created for it.
                if (!string.IsNullOrEmpty(dir)) { Directory.CreateDirectory(dir); }
                // Encoding.UTF8 writes a byte order mark, which ReadAllText in LoadUserData
                // removes again on reading.
                File.WriteAllText(filePath, json(), System.Text.Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // Every failure is only logged; callers such as SaveSettings and SaveUserData get
                // no result telling them the write failed.
                logger.LogError(ex, "Save:{0}", filePath);
            }
        }
    }
}

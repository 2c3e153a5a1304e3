/*
 * Gives every entity a shared base: a string-keyed identifier map, a per-application enabled
 * state, order fields, and static helpers that move entities to and from JSON.
 * DataContractJsonSerializer is the single format, and DeepClone, the clipboard helpers and the
 * file helpers all go through SerializeJson and DeserializeJsonString. A saved file is a zip
 * archive with the JSON under EntityEntryName plus optional extra entries. LoadFile copies and
 * extracts it to a temporary folder before parsing. SaveFile builds the archive in a temporary
 * file, moves an existing target aside, writes, verifies by extracting, and on failure puts the
 * original back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;

namespace Belnedex.CommonEntity
{
    /// <summary>エンティティ基本クラス</summary>
    [Serializable]
    [DataContract]
    public class EntityBase : IExtensibleDataObject
    {
        #region 定数

        /// <summary>エンティーティファイル内シリアライズファイルエントリー名</summary>
        public const string EntityEntryName = "EntityData.json";

        /// <summary>ファイル保存時に作成するバックアップファイルの生成試行回数</summary>
        private const int CreateBackUpFileTryCount = 100;

        /// <summary>バックアップファイルの拡張子（.bk1、.bk2・・・)</summary>
        private const string BackUpExtension = ".bk";

        #endregion

        #region フィールド

        /// <summary>エクステンションデータフィールド</summary>
        [NonSerialized]
        private ExtensionDataObject _extensionData;

        /// <summary> エンティティ識別リスト</summary>
        private EntityKeys _keys = null;

        #endregion

        #region プロパティ

        /// <summary>エンティーティオブジェクトに持たせるタグ</summary>
        [DataMember]
        public object Tag { get; set; }

        /// <summary>エクステンションデータ、実装必須</summary>
        ExtensionDataObject IExtensibleDataObject.ExtensionData
        {
            // Holds members found in incoming JSON that this type does not declare, so they are
            // written back out on the next serialization; NonSerialized keeps the field out of
            // binary serialization.
            get { return _extensionData; }
            set { _extensionData = value; }
        }

        /// <summary>エンティティ識別リスト</summary>
        [DataMember]
        public EntityKeys Keys
        {
            get
            {
                // Created on first read, so Keys never returns null, even after a caller assigned
                // null or deserialized data carried no Keys member; the four identifier properties
                // below depend on this.
                if (this._keys == null) this._keys = new EntityKeys();
                return this._keys;
            }
            set { this._keys = value; }
        }

        /// <summary>RevitID</summary>
        [ScriptIgnore]
        public int? RevitID
        {
            // The identifier properties are not data members; their values live in Keys under the
            // decimal text of the KeyTypes value, for example RevitID under "1" and ExcelKey under
            // "100", so they are serialized only through Keys. ScriptIgnore also keeps them out of
            // JavaScriptSerializer output.
            get { return this.Keys.GetValueIntNullable(KeyTypes.RevitID); }
            set { this.Keys.SetValue(KeyTypes.RevitID, value); }
        }

        /// <summary>RevitUID</summary>
        [ScriptIgnore]
        public string RevitUID
        {
            get { return this.Keys.GetValue(KeyTypes.RevitUID); }
            set { this.Keys.SetValue(KeyTypes.RevitUID, value); }
        }

        /// <summary>Excel識別子（エクセルから編集する場合に使用）</summary>
        [ScriptIgnore]
        public string ExcelKey
        {
            get { return this.Keys.GetValue(KeyTypes.Excel); }
            set { this.Keys.SetValue(KeyTypes.Excel, value); }
        }

        /// <summary>Archi識別子（antからarchiへのデータ移行時にに使用）</summary>
        [ScriptIgnore]
        public string ArchiKey
        {
            get { return this.Keys.GetValue(KeyTypes.Archi); }
            set { this.Keys.SetValue(KeyTypes.Archi, value); }
        }

        /// <summary>アプリケーション状態</summary>
        [DataMember]
        public virtual AppState C_IsEnabled { get; set; } = new AppState();

        /// <summary> オーダーダーフラグ</summary>
        [DataMember]
        public int? C_Order { get; set; }

        /// <summary>表示オーダーフラグ</summary>
        [DataMember]
        public int? C_ViewOrder { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>新規作成</summary>
        public EntityBase()
        { }

        #endregion

        #region メソッド

        /// <summary>ディープコピーメソッド、【シリアライズを実装】したクラスの自己をディープコピーして返す</summary>
        /// <typeparam name="T">コピー結果を受け取る型の指定(＊1)、EntityBaseサブクラスの場合は引数無し版の「DeepClone」を使うのが良い</typeparam>
        /// <returns>コピー結果</returns>
        public T DeepClone<T>()
        {
            // With null known types, a member whose runtime type differs from its declared type
            // makes serialization throw; use the overload with knownTypes for such members.
            return DeepClone<T>(null);
        }

        /// <summary>ディープコピーメソッド、【シリアライズを実装】したクラスの自己をディープコピーして返す</summary>
        /// <typeparam name="T">コピー結果を受け取る型の指定(＊1)、EntityBaseサブクラスの場合は引数無し版の「DeepClone」を使うのが良い</typeparam>
        /// <param name="knownTypes">派生クラスリスト</param>
        /// <returns>コピー結果</returns>
        public T DeepClone<T>(IEnumerable<Type> knownTypes)
        {
            // ＊１：継承先クラスのメソッドとしてコピーメソッドを使って場合、<T>の指定は継承先の型とすれば良いので
            //        継承元のクラス図の実装では型指定が「委譲」された形になる。
            string json = this.SerializeJson(knownTypes);
            // The copy is a JSON round trip: serialization uses this object's runtime type and
            // deserialization uses T, so T should be that runtime type or a contract that accepts
            // the same JSON. No constructor runs on the copy, so anything not marked DataMember is
            // left at its type default except where an OnDeserializing method resets it.
            return EntityBase.DeserializeJsonString<T>(json);
        }

        /// <summary>Jsonに変換する</summary>
        /// <returns>Json文字列</returns>
        public string SerializeJson()
        {
            return SerializeJson(this, null);
        }

        /// <summary>Jsonに変換する</summary>
        /// <returns>Json文字列</returns>
        public string SerializeJson(IEnumerable<Type> knownTypes)
        {
            return SerializeJson(this, knownTypes);
        }

        /// <summary>Json文字列に変換する</summary>
        /// <param name="target">変換対象エンティティ</param>
        /// <param name="knownTypes">派生クラスリスト</param>
        /// <returns>Json文字列</returns>
        public static string SerializeJson(object target, IEnumerable<Type> knownTypes)
        {
            // The serializer is built for target's runtime type, not its static type, so a
            // subclass passed as object is written with its own data members; a null target throws
            // at GetType.
            string json = null;

            // シリアライズ、デシリアライズインスタンス生成
            DataContractJsonSerializer serialize = new DataContractJsonSerializer(target.GetType(), knownTypes);

            // シリアライズ実行

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The stream receives UTF-8 bytes, which are decoded into the returned string.
                serialize.WriteObject(memoryStream, target);

                // Json文字列化
                json = Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            return json;
        }

        /// <summary>Jsonファイルをデシリアライズする</summary>
        /// <typeparam name="T">デシリアライズ変換した結果を受けるクラス</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>デシリアライズしたエンティティ</returns>
        public static T DeserializeJsonFile<T>(string filePath)
        {
            return DeserializeJsonFile<T>(filePath, null);
        }

        /// <summary>Jsonファイルをデシリアライズする</summary>
        /// <typeparam name="T">デシリアライズ変換した結果を受けるクラス</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="knownTypes">派生クラスリスト</param>
        /// <returns>デシリアライズしたエンティティ</returns>
        public static T DeserializeJsonFile<T>(string filePath, IEnumerable<Type> knownTypes)
        {
            T result = default(T);

            // ファイルを開く
            try
            {
                // The whole file is read as UTF-8 and parsed in one step. A missing or unreadable
                // file, or JSON that does not fit T, throws, and the bare rethrow below passes the
                // exception up with its stack trace intact.
                result = DeserializeJsonString<T>(File.ReadAllText(filePath, Encoding.UTF8), knownTypes);
            }
            catch
            {
                throw;
            }

            return result;
        }

        /// <summary>Json文字列をデシリアライズする</summary>
        /// <typeparam name="T">デシリアライズ変換した結果を受けるクラス</typeparam>
        /// <param name="json">Json文字列</param>
        /// <returns>デシリアライズしたテンポラリエンティティ</returns>
        public static T DeserializeJsonString<T>(string json)
        {
            return DeserializeJsonString<T>(json, null);
        }

        /// <summary>Json文字列をデシリアライズする</summary>
        /// <typeparam name="T">デシリアライズ変換した結果を受けるクラス</typeparam>
        /// <param name="json">Json文字列</param>
        /// <param name="knownTypes">派生クラスリスト</param>
        /// <returns>デシリアライズしたテンポラリエンティティ</returns>
        public static T DeserializeJsonString<T>(string json, IEnumerable<Type> knownTypes)
        {
            // default(T) is returned only if ReadObject itself yields null, as for the JSON text
            // null. A null json string throws when converted to bytes, and every failure is
            // rethrown after the finally block disposes the stream.
            T result = default(T);

            // 変数宣言
            MemoryStream memoryStream = null;

            // Json文字列をデシリアライズする
            try
            {
                // シリアライズ、デシリアライズインスタンス生成
                DataContractJsonSerializer serialize = new DataContractJsonSerializer(typeof(T), knownTypes);

                // memoryStreamに変換。
                memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json));

                // デシリアライズ実行
                result = (T)serialize.ReadObject(memoryStream);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (memoryStream != null) memoryStream.Dispose();
            }

            return result;
        }

        /// <summary>クリップボードにシリアライズする</summary>
        public void SerializeClipbord()
        {
            SerializeClipbord(null);
        }

        /// <summary>クリップボードにシリアライズする</summary>
        /// <param name="knownTypes">派生クラスリスト</param>
        public void SerializeClipbord(IEnumerable<Type> knownTypes)
        {
            // Any failure, whether from serialization or from a clipboard held by another process,
            // is swallowed, so the caller gets no sign that nothing was copied.
            try
            {
                // クリップボードに格納する独自型に対するシリアライズデータを作る
                var json = this.SerializeJson(knownTypes);

                // 「クリップボードに格納する独自型」のデータセット生成オブジェクトに格納する
                DataObject clipboardData = new DataObject();
                // Three formats go onto one DataObject. The runtime type's full name is read back
                // by IsClipboard; the JSON wrapped in EntityClipboardJsonData is read back by
                // DeserializeClipboard; the bare JSON string forms a third format. The wrapper
                // classes are Serializable so the clipboard can hold them, and passing true to
                // SetDataObject keeps the data after this application exits.
                clipboardData.SetData(new EntityClipboardTypeName() { Value = this.GetType().FullName });
                clipboardData.SetData(new EntityClipboardJsonData() { Value = json });
                clipboardData.SetData(json);
                System.Windows.Forms.Clipboard.SetDataObject(clipboardData, true);
            }
            catch
            { }
        }

        /// <summary>クリップボードからデシリアライズする</summary>　
        /// <typeparam name="T">デシリアライズ変換した結果を受けるクラス</typeparam>
        /// <returns></returns>
        public static T DeserializeClipboard<T>()
        {
            return DeserializeClipboard<T>(null);
        }

        /// <summary>クリップボードからデシリアライズする</summary>　
        /// <typeparam name="T">デシリアライズ変換した結果を受けるクラス</typeparam>
        /// <param name="knownTypes">派生クラスリスト</param>
        /// <returns></returns>
        public static T DeserializeClipboard<T>(IEnumerable<Type> knownTypes)
        {
            T result = default(T);

            // default(T) comes back when the clipboard lacks the JSON format, when its value is
            // null, or when anything throws, JSON that does not fit T included, and callers cannot
            // tell these apart. The stored type name is not checked here, so IsClipboard<T> is the
            // way to confirm it first.
            try
            {
                // クリップボードの「クリップボードに格納する独自型」を取り出して、
                EntityClipboardJsonData clipjsonData = (EntityClipboardJsonData)System.Windows.Forms.Clipboard.GetDataObject().GetData(typeof(EntityClipboardJsonData));
                if (clipjsonData != null && clipjsonData.Value != null)
                {
                    result = DeserializeJsonString<T>(clipjsonData.Value, knownTypes);
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>クリップボードが対象の型かどうか結果を返す</summary>
        /// <typeparam name="T">クリップボードからデシリアライズ変換する型</typeparam>
        /// <returns>true:T形式のシリアライズ情報が含まれている、false:それ以外</returns>
        public static bool IsClipboard<T>()
        {
            bool result = false;

            try
            {
                // クリップボードの「クリップボードに格納する独自型（シリアラズした型名」を取り出して、
                var clipNameData = (EntityClipboardTypeName)System.Windows.Forms.Clipboard.GetDataObject().GetData(typeof(EntityClipboardTypeName));
                // The match is exact on the full type name, so an entity copied as a subclass does
                // not count for its base class T; any clipboard error yields false.
                if (clipNameData != null && clipNameData.Value == typeof(T).FullName) result = true;
            }
            catch
            { }

            return result;
        }

        /// <summary>ファイルを読み込む</summary>
        /// <typeparam name="T">ファイルの内容を変換するデータ型</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>ファイルの内容から作成したデータ</returns>
        public static T LoadFile<T>(string filePath)
        {
            string extractedFolderPath;
            bool isReadOnly;
            // The two shortest overloads pass false for keeping the extracted folder, so it is
            // always deleted and the discarded out path ends as null.
            return LoadFile<T>(filePath, null, out extractedFolderPath, false, out isReadOnly);
        }

        /// <summary>ファイルを読み込む</summary>
        /// <typeparam name="T">ファイルの内容を変換するデータ型</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="knownTypes">派生クラスリスト</param>
        /// <returns>ファイルの内容から作成したデータ</returns>
        public static T LoadFile<T>(string filePath, IEnumerable<Type> knownTypes)
        {
            string extractedFolderPath;
            bool isReadOnly;
            return LoadFile<T>(filePath, knownTypes, out extractedFolderPath, false, out isReadOnly);
        }

        /// <summary>ファイルを読み込む</summary>
        /// <typeparam name="T">ファイルの内容を変換するデータ型</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="knownTypes">派生クラスリスト</param>
        /// <param name="extractedFolderPath">解凍したフォルダパスを受ける変数</param>
        /// <returns>ファイルの内容から作成したデータ</returns>
        public static T LoadFile<T>(string filePath, IEnumerable<Type> knownTypes, out string extractedFolderPath)
        {
            bool isReadOnly;
            // Unlike the shorter overloads, this one keeps the extracted folder and returns its
            // path, so the caller then owns that folder and has to remove it, for example with
            // DeleteDirectry.
            return LoadFile<T>(filePath, knownTypes, out extractedFolderPath, true, out isReadOnly);
        }

        /// <summary>ファイルを読み込む</summary>
        /// <typeparam name="T">ファイルの内容を変換するデータ型</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="knownTypes">派生クラスリスト</param>
        /// <param name="extractedFolderPath">解凍したフォルダパスを受ける変数</param>
        /// <param name="isExtractFolderNotDelete">解凍フォルダを削除するかどうか
        ///                                        true:解凍フォルダを消さない、解凍フォルダパスを変数に格納する、
        ///                                        false:解凍フォルダは削除する、解凍フォルダパスは変数に格納しない</param>
        /// <returns>ファイルの内容から作成したデータ</returns>
        public static T LoadFile<T>(string filePath, IEnumerable<Type> knownTypes, out string extractedFolderPath, bool isExtractFolderNotDelete)
        {
            bool isReadOnly;
            return LoadFile<T>(filePath, knownTypes, out extractedFolderPath, isExtractFolderNotDelete, out isReadOnly);
        }

        /// <summary>ファイルを読み込む</summary>
        /// <typeparam name="T">ファイルの内容を変換するデータ型</typeparam>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="knownTypes">派生クラスリスト</param>
        /// <param name="extractedFolderPath">解凍したフォルダパスを受ける変数</param>
        /// <param name="isExtractFolderNotDelete">解凍フォルダを削除するかどうか
        ///                                        true:解凍フォルダを消さない、解凍フォルダパスを変数に格納する、
        ///                                        false:解凍フォルダは削除する、解凍フォルダパスは変数に格納しない</param>
        /// <param name="isReadOnly">入力ファイルが読み取り専用かどうか
        ///                          true:読み取り専用、false:書き込み可能</param>
        /// <returns>ファイルの内容から作成したデータ</returns>
        public static T LoadFile<T>(string filePath, IEnumerable<Type> knownTypes, out string extractedFolderPath, bool isExtractFolderNotDelete, out bool isReadOnly)
        {
            // Out parameters must be assigned before any exit, and bIsSuccess stays false until
            // parsing finishes so the finally block knows whether the folder may be kept.
            T result = default(T);
            extractedFolderPath = null;
            isReadOnly = false;
            bool bIsSuccess = false;

            // 変数宣言
            string fileCopiedTempFilePath = null;
            // The read-only check runs first, so it reflects the original file. Extraction then
            // works on a copy in a temporary file, so the zip reader never opens the original
            // path.
            try
            {
                // 必ず一度ファイルを読み取りモードで処理をし、書き込み可否を判定しておく。
                isReadOnly = IsReadOnlyFile(filePath);

                // ファイルのコピー
                fileCopiedTempFilePath = Path.GetTempFileName();
                // GetTempFileName has already created an empty file at that path, so the copy must
                // overwrite it.
                File.Copy(filePath, fileCopiedTempFilePath, true);

                // 保存ファイルを解凍する
                extractedFolderPath = ExtractFile(fileCopiedTempFilePath);

                // 解凍済みファイルを読み込む
                result = EntityBase.DeserializeJsonFile<T>(Path.Combine(extractedFolderPath, EntityBase.EntityEntryName), knownTypes);
                bIsSuccess = true;
            }
            catch
            {
                throw;
            }
            finally
            {
                #region テンポラリファイルを削除

                // テンポラリファイルを削除

                if (File.Exists(fileCopiedTempFilePath))
                {
                    // File.Copy carries the source's attributes over, so clearing them first lets
                    // the delete succeed on a copy of a read-only file; a failed delete is
                    // ignored.
                    try
                    {
                        File.SetAttributes(fileCopiedTempFilePath, FileAttributes.Normal);
                        File.Delete(fileCopiedTempFilePath);
                    }
                    catch
                    { }
                }

                #endregion

                #region 解凍したフォルダを削除

                // isExtractFolderNotDeleteがfalse、または読み込みに失敗した場合は解凍フォルダを削除する
                if (isExtractFolderNotDelete == false || bIsSuccess == false)
                {
                    // 解凍したフォルダを削除
                    DeleteDirectry(extractedFolderPath);
                    // The path is cleared even if the deletion itself failed, so the caller
                    // receives a folder path only when the folder was meant to be kept.
                    extractedFolderPath = null;
                }

                #endregion
            }

            return result;
        }

        /// <summary>対象ファイルが書き込みモードで開けない場合はtrue</summary>
        /// <param name="filePath">チェック対象のファイルパス</param>
        /// <returns>true:ファイルは読み取り専用、false:ファイルは書き込み可能</returns>
        public static bool IsReadOnlyFile(string filePath)
        {
            // Any exception from the write-mode open is treated as read-only: a lock, missing
            // permission, the read-only attribute, or a file that does not exist at all.
            bool isReadOnly = false;

            FileStream fs = null;
            try
            {
                // The open fails when another handle on the file does not share write access; a
                // handle that does open is closed at once, so the check leaves no lock behind.
                fs = File.Open(filePath, FileMode.Open, FileAccess.Write, FileShare.Read);
            }
            catch
            {
                isReadOnly = true;
            }
            finally
            {
                if (fs != null)
                {
                    try
                    {
                        fs.Close();
                    }
                    catch { }
                }
            }

            return isReadOnly;
        }

        /// <summary>指定されたファイルを解凍する</summary>
        /// <param name="filePath">解凍対象ファイルパス</param>
        /// <returns>解凍したフォルダパス</returns>
        public static string ExtractFile(string filePath)
        {
            return ExtractFile(filePath, null);
        }

        /// <summary>指定されたファイルを解凍する</summary>
        /// <param name="filePath">解凍対象ファイルパス</param>
        /// <param name="extractFolderPath">解凍先フォルダパス、指定されていない場合はテンポラリフォルダに解凍をする</param>
        /// <returns>解凍したフォルダパス</returns>
        public static string ExtractFile(string filePath, string extractFolderPath)
        {
            // When no destination is given, a fresh temporary folder is created and its path
            // returned, and that folder then belongs to the caller.
            string xExtractFolderPath = extractFolderPath;

            try
            {
                // 解凍先情報設定
                if (xExtractFolderPath == null)
                {
                    // テンポラリフォルダ生成
                    xExtractFolderPath = CreateTempSubDirectry();
                }

                // 解凍
                System.IO.Compression.ZipFile.ExtractToDirectory(filePath, xExtractFolderPath);
            }
            catch
            {
                // Only a folder this method created is removed on failure; a caller-supplied
                // folder is left as it is, including any partly extracted content.
                if (extractFolderPath == null)
                {
                    // 解凍先が未指定の場合、解凍先はテンポラリフォルダ
                    // ⇒　テンポラリフォルダの削除
                    DeleteDirectry(xExtractFolderPath);
                }
                throw;
            }

            return xExtractFolderPath;
        }

        /// <summary>テンポラリフォルダを作成する</summary>
        /// <returns>作成したフォルダパス</returns>
        public static string CreateTempSubDirectry()
        {
            return CreateTempSubDirectry(null);
        }

        /// <summary>テンポラリフォルダを作成する</summary>
        /// <param name="namePrefix">フォルダ名の先頭に付ける文字</param>
        /// <returns>作成したフォルダパス</returns>
        public static string CreateTempSubDirectry(string namePrefix)
        {
            // 変数宣言
            string resultPath = null;
            // Each try uses the optional prefix plus Path.GetRandomFileName with its extension
            // stripped, that is eight random characters; prefix "ab" gives "ab" followed by eight
            // letters or digits under the user's temp path. Up to 65,536 names are tried, skipping
            // any that already exist or cannot be created.
            string parentPath = System.IO.Path.GetTempPath();

            // 乱数を名前にしているため、作成できない事はほとんどありえないが試行回数に上限を設ける

            for (int counter = 0; counter < (1024 * 64); counter++)
            {
                // 乱数でフォルダパスを作成
                string folderName = (namePrefix ?? "") + Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
                string folderPath = System.IO.Path.Combine(parentPath, folderName);

                //指定したディレクトリが無いか
                if (System.IO.Directory.Exists(folderPath) == false)
                {
                    try
                    {
                        //指定したフォルダを作成
                        System.IO.Directory.CreateDirectory(folderPath);

                        //指定したディレクトリが存在したか
                        if (System.IO.Directory.Exists(folderPath))
                        {
                            resultPath = folderPath;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Reached only when every attempt failed, and reported as a plain Exception.
            if (resultPath == null) throw new Exception("テンポラリサブディレクトリが作成できませんでした");

            return resultPath;
        }

        /// <summary>指定されたフォルダを削除する、フォルダ削除中のエラーは握りつぶす</summary>
        /// <param name="directoryPath">削除対象のフォルダパス</param>
        public static void DeleteDirectry(string directoryPath)
        {
            // Null or empty paths are ignored, and any error during deletion, such as a file still
            // in use, is swallowed, so the folder may remain; this lets cleanup code call it
            // without risking a new exception.
            if (directoryPath == null || directoryPath.Length == 0) return;

            try
            {
                // ディレクトリが存在するか
                if (Directory.Exists(directoryPath))
                {
                    // ディレクトリのサブフォルダ、ファイルも含めて削除
                    Directory.Delete(directoryPath, true);
                }
            }
            catch
            { }
        }

        /// <summary>ファイルに保存する</summary>
        /// <param name="filePath">保存先ファイルパス</param>
        public void SaveFile(string filePath)
        {
            SaveFile(filePath, null, null);
        }

        /// <summary>ファイルに保存する</summary>
        /// <param name="filePath">保存先ファイルパス</param>
        /// <param name="additionalEntryFileInfos">追加エントリーファイル情報</param>
        public void SaveFile(string filePath, IEnumerable<EntityCompressFileInfo> additionalEntryFileInfos)
        {
            SaveFile(filePath, additionalEntryFileInfos, null);
        }

        /// <summary>ファイルに保存する</summary>
        /// <param name="filePath">保存先ファイルパス</param>
        /// <param name="additionalEntryFileInfos">追加エントリーファイル情報</param>
        /// <param name="knownTypes">派生クラスリスト</param>
        public void SaveFile(string filePath, IEnumerable<EntityCompressFileInfo> additionalEntryFileInfos, IEnumerable<Type> knownTypes)
        {
            // 変数宣言
            string tempNewFilePath = null;
            // tempFilePath holds the archive being built, tempNewFilePath the JSON text added to
            // it, readJsonFolderPath the folder used to check the saved file, and backupFilePath
            // the renamed original. The catch and finally blocks act on each one only when it is
            // non-null.
            string tempFilePath = null;
            ZipArchive archive = null;
            string readJsonFolderPath = null;
            string backupFilePath = null;
            FileAttributes backupFilrfileAttributes = FileAttributes.Normal;

            // The order is fixed: finish the whole archive in a temporary file, move any existing
            // target aside, copy the archive into place, restore the attributes, then extract the
            // result as a check. Because the archive is complete before the original is touched, a
            // failure while serializing or zipping leaves the original file as it was.
            try
            {
                #region テンポラリファイルを作成

                // テンポラリファイル配置

                tempFilePath = Path.GetTempFileName();

                // ZIPアーカイブの作成

                archive = System.IO.Compression.ZipFile.Open(tempFilePath, ZipArchiveMode.Update);

                // The JSON goes to its own temporary file because CreateEntryFromFile takes a
                // path; it is written as UTF-8, matching how DeserializeJsonFile reads it back.
                tempNewFilePath = Path.GetTempFileName();

                // Json情報格納用テンポラリファイルを作成する
                File.WriteAllText(tempNewFilePath, SerializeJson(knownTypes), Encoding.UTF8);
                // The JSON entry is always added first, under EntityEntryName, which is the name
                // LoadFile looks for after extraction.
                archive.CreateEntryFromFile(tempNewFilePath, EntityBase.EntityEntryName);

                // リソースファイルを埋め込む
                if (additionalEntryFileInfos != null)
                {
                    foreach (EntityCompressFileInfo addtionalFile in additionalEntryFileInfos)
                    {
                        // Each extra entry is read from FilePath and stored under EntryName; a
                        // missing source file throws and aborts the save before the target is
                        // touched.
                        archive.CreateEntryFromFile(addtionalFile.FilePath, addtionalFile.EntryName);
                    }
                }

                // 一時ファイル出力
                archive.Dispose();
                // Disposing the archive is what writes the zip to disk, so it must come before the
                // copy into place; setting it to null tells the finally block that nothing remains
                // to clean up inside it.
                archive = null;

                // テンポラリファイル格納完了

                #endregion

                #region バックアップファイル作成（元ファイルから名前を変える。

                // 上書き先のファイルが存在する場合は一度名前を変えておく（保存のキャンセル時の回復用）

                bool haveTempFileData = false;
                // When the target exists, its attributes are saved and cleared so the rename and
                // the later overwrite are not blocked, and they are put back once the new file is
                // in place.
                if (File.Exists(filePath))
                {
                    // 読み取り可否もチェックしておく
                    haveTempFileData = true;
                    // Opening for read and write and closing again fails early if another process
                    // holds the target, before anything is renamed.
                    FileStream readTest = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite);
                    readTest.Close();

                    // ファイル属性を取得
                    backupFilrfileAttributes = File.GetAttributes(filePath);

                    // ファイル属性をNomalにする
                    File.SetAttributes(filePath, FileAttributes.Normal);

                    Exception backUpFileException = null;
                    // Backup names use suffixes 1 to 99, because the loop stops below
                    // CreateBackUpFileTryCount, and the first name Move accepts wins. Example:
                    // saving to data\plan.ext moves the original to data\plan.bk1, or to plan.bk2
                    // if plan.bk1 already exists, so the original extension is dropped from the
                    // backup name.
                    for (int i = 1; i < CreateBackUpFileTryCount; i++)
                    {
                        // The backup stays in the target's own folder, so the move is a rename on
                        // the same volume.
                        backupFilePath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + BackUpExtension + i.ToString());
                        try
                        {
                            // バックアップファイルへ移動する
                            File.Move(filePath, backupFilePath);
                            backUpFileException = null;
                            break;
                        }
                        catch (Exception ex)
                        {
                            backUpFileException = ex;
                        }
                    }

                    // If every name failed, the last error is thrown. backupFilePath is cleared
                    // first so the catch block does not try to restore a backup that was never
                    // made, since the original is still in place.
                    if (backUpFileException != null)
                    {
                        backupFilePath = null;

                        throw backUpFileException;
                    }

                    // バックアップファイルがあるかどうか
                    if (File.Exists(backupFilePath) == false)
                    {
                        backupFilePath = null;
                        throw new FileNotFoundException(new FileNotFoundException().Message, backupFilePath);
                    }
                }

                #endregion

                // テンポラリのファイルを記名ファイルで保存する
                File.Copy(tempFilePath, filePath, true);

                // 元のファイル属性に戻す
                if (haveTempFileData == true)
                {
                    // ファイルを復帰後の状態にする
                    File.SetAttributes(filePath, backupFilrfileAttributes);
                }

                // 保存したファイルが正しく作られているかのチェック
                readJsonFolderPath = EntityBase.ExtractFile(filePath);
            }
            catch
            {
                // 例外発生時

                // ファイルを元に戻す
                if (backupFilePath != null)
                {
                    // 保存したファイルを削除する
                    if (File.Exists(filePath))
                    {
                        // The catch restores only when a backup exists: it removes the new or
                        // unchecked file at the target path so the backup can be moved back under
                        // its old name.
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch
                        { }
                    }

                    // 元ファイルを元の名前に戻す
                    try
                    {
                        // Moving the backup back and then clearing backupFilePath keeps the
                        // finally block from treating the restored original as a leftover backup;
                        // the saved attributes are then reapplied.
                        File.Move(backupFilePath, filePath);
                        backupFilePath = null;

                        // ファイル属性を戻す
                        File.SetAttributes(filePath, backupFilrfileAttributes);
                    }
                    catch
                    { }
                }

                // The original exception is rethrown after the restore attempt; restore errors are
                // swallowed so they never replace it.
                throw;
            }
            finally
            {
                // 後始末

                #region アーカイブ内のファイルを削除

                // アーカイブ内エントリーファイル削除
                if (archive != null)
                {
                    try
                    {
                        // The archive is still open only if an error came before it was disposed.
                        // Its entries are deleted from the end, because each removal shifts later
                        // indexes, and then it is disposed so the temp file can be deleted below.
                        for (int i = (archive.Entries.Count - 1); i >= 0; i--)
                        {
                            archive.Entries[i].Delete();
                        }
                        archive.Dispose();
                        archive = null;
                    }
                    catch
                    { }
                }

                #endregion

                #region テンポラリアイルを削除

                // テンポラリファイルを削除

                if (tempFilePath != null)
                {
                    try
                    {
                        // Both temporary files are deleted whatever the outcome, and delete
                        // failures are ignored.
                        File.Delete(tempFilePath);
                    }
                    catch
                    { }
                }

                if (tempNewFilePath != null)
                {
                    try
                    {
                        File.Delete(tempNewFilePath);
                    }
                    catch
                    { }
                }


                #endregion

                #region 展開したフォルダを削除

                if (readJsonFolderPath != null)
                {
                    // 展開したフォルダを削除

                    try
                    {
                        // This folder exists only when extracting the saved file succeeded, which
                        // is also the point where the save counts as complete.
                        EntityBase.DeleteDirectry(readJsonFolderPath);
                    }
                    catch { }
                }

                #endregion

                #region バックアップファイルが残っている(backupFilePathがnull以外)場合はバックアップファイルを削除する

                // On the success path backupFilePath is still set, so the backup is removed here
                // and a completed save leaves no .bk file behind.
                if (backupFilePath != null)
                {
                    if (File.Exists(backupFilePath))
                    {
                        try
                        {
                            File.Delete(backupFilePath);
                        }
                        catch
                        { }
                    }
                }

                #endregion
            }
        }

        /// <summary>JSON型専用 JSON を整形して見やすく出力する関数</summary>
        /// <param name="json">元となる JSON 文字列</param>
        /// <returns>整形した JSON 文字列</returns>
        public static string ReformatJson(string json)
        {
            // Builds the result one character at a time. An opening brace or bracket is followed
            // by a new line and one more tab, a closing one goes on its own line one tab less, and
            // a comma outside a string starts a new line at the current depth. Depth is never
            // indented below zero. Example: {"a":1,"b":[2]} becomes six lines: {, then tab "a":1,
            // , then tab "b":[, then two tabs 2, then tab ], then }.
            string result = "";
            int nest = 0;
            bool isEscape = false;

            foreach (char chr in json)
            {
                switch (chr)
                {
                    case '{':
                    case '[':
                        result += chr + "\r\n";
                        nest++;
                        result += new string('\t', nest > 0 ? nest : 0);
                        break;
                    case '}':
                    case ']':
                        result += "\r\n";
                        nest--;
                        result += new string('\t', nest > 0 ? nest : 0);
                        result += chr;
                        break;
                    case ',':
                        result += chr;
                        // isEscape is true between a pair of double quotes, so a comma inside a
                        // string value stays on the same line.
                        if (isEscape == false)
                        {
                            result += "\r\n";
                            result += new string('\t', nest > 0 ? nest : 0);
                        }
                        break;
                    default:
                        // Every double quote flips the in-string flag; no other character changes
                        // it.
                        if (chr == '"') isEscape = !isEscape;
                        result += chr;
                        break;
                }
            }

            return result;
        }

        /// <summary>指定したアセンブリに含まれる、指定したベースタイプから派生したタイプのコレクションを取得する。</summary>
        /// <param name="assembly">検索対象アセンブリ</param>
        /// <param name="baseType">取得する別クラスのタイプ</param>
        /// <returns>総得した派生クラスタイプ（指定したタイプ自身の型を含む）</returns>
        public static IEnumerable<Type> GetKnownTypes(Assembly assembly, Type baseType)
        {
            // 戻り値宣言
            List<Type> result = new List<Type>();

            // 変数宣言
            Type[] types = assembly.GetTypes();

            // The result holds baseType itself and every type in the assembly that inherits from
            // it directly or indirectly. IsSubclassOf ignores interface implementation, so for an
            // interface baseType only the interface itself matches. The list suits the knownTypes
            // parameters above.
            foreach (Type type in types)
            {
                // baseTypeそのもの、もしくはbaseTypeのサブタイプ
                if (type == baseType || type.IsSubclassOf(baseType))
                {
                    result.Add(type);
                }
            }

            return result;
        }

        /// <summary>On IsDeserializingメソッド</summary>
        /// <param name="context">StreamingContext</param>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            // DataContract deserialization runs no constructor or property initializer, so
            // C_IsEnabled is reset here before the members are read. If the JSON has no
            // C_IsEnabled, it stays an empty, all-enabled AppState rather than null.
            C_IsEnabled = new AppState();
        }

        #endregion

        #region ★識別値

        /// <summary>識別値タイプ</summary>
        public enum KeyTypes
        {
            /// <summary>未使用</summary>
            None = 0,
            /// <summary>RevitID</summary>
            RevitID = 1,
            /// <summary>RevitUID</summary>
            RevitUID = 2,

            /// <summary>Excel識別子（Excel入力時に使用）</summary>
            Excel = 100,

            /// <summary>Archi識別子（ant からarchiへのデータ移行時に使用）</summary>
            Archi = 200,
        }

        #endregion
    }

    #region ■EntityClipboardTypeName

    /// <summary>クリップボードに格納するエンティティの型名</summary>
    [Serializable]
    public class EntityClipboardTypeName
    {
        /// <summary>型名</summary>
        public string Value;
    }

    /// <summary>クリップボードに格納するエンティティのJsonデータ</summary>
    [Serializable]
    public class EntityClipboardJsonData
    {
        /// <summary>Json文字列</summary>
        public string Value;
    }

    #endregion
}

/*
 * Reads and writes a small JSON record of an application name and version using
 * DataContractJsonSerializer. AppVersion is left out of the contract and travels as text through
 * the private AppVersionText member. That member is stored under the key AppVersion, so the file
 * holds a plain version string.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.UserSetting
{
    /// <summary>
    /// ユーザー設定データのバージョン情報（_DataVersion.json）
    /// </summary>
    [DataContract]
    public class UserSettingDataVersion
    {
        /// <summary>アプリケーション名</summary>
        [DataMember]
        public string AppName { get; set; }

        /// <summary>アプリケーションのバージョン</summary>
        [IgnoreDataMember]
        public Version AppVersion { get; set; }

        /// <summary>保存用のバージョン文字列</summary>
        [DataMember(Name = nameof(AppVersion))]
        private string AppVersionText
        {
            get { return AppVersion?.ToString(); }
            // An empty or missing string reads back as a null version. Any other text must parse
            // as a Version, so "7.1" loads as 7.1 while "7.x" throws during loading.
            set { AppVersion = string.IsNullOrEmpty(value) ? null : new Version(value); }
        }

        /// <summary>ファイルから読み込む</summary>
        public static UserSettingDataVersion LoadData(string filePath)
        {
            var serializer = new DataContractJsonSerializer(typeof(UserSettingDataVersion));
            using (var stream = File.OpenRead(filePath))
            {
                return serializer.ReadObject(stream) as UserSettingDataVersion;
            }
        }

        /// <summary>ファイルへ保存する</summary>
        public void SaveFile(string filePath)
        {
            var serializer = new DataContractJsonSerializer(typeof(UserSettingDataVersion));
            using (var stream = File.Create(filePath))
            {
                serializer.WriteObject(stream, this);
            }
        }
    }
}

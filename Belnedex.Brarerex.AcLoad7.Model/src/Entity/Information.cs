/*
 * Header record of a data file. It adds an application name, file version, subject and three flags
 * to the DataID and FormatVersion inherited from InformationEntity. Constructors build an empty
 * record, a record from an ID plus a version string, or a copy of another record.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// ヘッダ情報テーブルデータクラスの定義を行います。
    /// </summary>
    [DataContract()]
    public class Information : InformationEntity
    {
        /// <summary>
        /// アプリケーション名の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public string ApplicationName { get; set; }

        /// <summary>
        /// ファイルバージョンの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public string FileVersion { get; set; }

        /// <summary>
        /// データ説明の取得、設定を行います。
        /// </summary>
        [DataMember()]
        public string Subject { get; set; }

        /// <summary>
        /// プロダクトフラグの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool ProductFlag { get; set; }

        /// <summary>
        /// 将来用空調機有無フラグの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool IsRoomAirConditionEnabled { get; set; }

        /// <summary>
        /// 構造体入力ありフラグの取得、設定を行います。
        /// </summary>
        [DataMember()]
        public bool IsCalcStructureEnabled { get; set; }

        /// <summary>
        /// ヘッダ情報テーブルデータクラスの新しいインスタンスを初期化します。
        /// </summary>
        public Information()
        {
        }

        /// <summary>
        /// ヘッダ情報テーブルデータクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="dataID">データID</param>
        /// <param name="formatVersionStr">フォーマットバージョン</param>
        public Information(string dataID, string formatVersionStr)
        {
            this.DataID = dataID;
            
            // TryParse does not throw. For a null, empty or malformed string such as "abc",
            // FormatVersion keeps whatever value it already had, while "7.1" becomes Version 7.1.
            Version version = null;
            if (Version.TryParse(formatVersionStr, out version))
            {
                this.FormatVersion = version;
            }
        }

        /// <summary>
        /// ヘッダ情報テーブルデータクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="sourceItem">ヘッダ情報テーブルデータ</param>
        public Information(Information sourceItem)
        {
            // Copies each member one by one. FormatVersion copies the reference, so both records
            // share one Version object, which cannot be changed after creation. A null sourceItem
            // throws NullReferenceException at this first read.
            this.ApplicationName = sourceItem.ApplicationName;
            this.FileVersion = sourceItem.FileVersion;
            this.Subject = sourceItem.Subject;
            this.ProductFlag = sourceItem.ProductFlag;
            this.DataID = sourceItem.DataID;
            this.FormatVersion = sourceItem.FormatVersion;
            this.IsRoomAirConditionEnabled = sourceItem.IsRoomAirConditionEnabled;
            this.IsCalcStructureEnabled = sourceItem.IsCalcStructureEnabled;
        }
    }
}

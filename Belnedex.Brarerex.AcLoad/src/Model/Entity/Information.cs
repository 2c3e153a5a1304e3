/*
 * Carries file-level header data: product and file version text, a subject, a product flag and two
 * feature switches, on top of the data ID and format version kept by the base entity. It can be
 * built empty, from an ID plus a version string, or as a copy of another instance.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad.Model.Entity
{
    /// <summary>
    /// 情報を格納するエンティティクラス
    /// </summary>
    [DataContract]
    public class Information : InformationEntity
    {

        /// <summary>
        /// プログラム製品名(荷重計算・システムのバージョン)
        /// </summary>
        [DataMember]
        public string ApplicationName { get; set; }
        /// <summary>
        /// ファイルバージョン
        /// </summary>
        [DataMember]
        public string FileVersion { get; set; }
        /// <summary>
        /// 件名
        /// </summary>
        [DataMember]
        public string Subject { get; set; }

        /// <summary>
        /// 建物業務者内蔵フラグ1を保存する
        /// 建物業務者内蔵フラグ1が無い場合は与えられたファイルの建物業務者内蔵フラグを設定する。
        /// </summary>
        [DataMember]
        public bool ProductFlag { get; set; }

        /// <summary>
        /// 透湿諸元設定
        /// </summary>
        [DataMember]
        public bool IsRoomAirConditionEnabled { get; set; }

        /// <summary>
        /// 表面結露計算
        /// </summary>
        [DataMember]
        public bool IsCalcStructureEnabled { get; set; }

        /// <summary>
        /// Leaves every property declared here at its default: null strings and false flags.
        /// </summary>
        public Information() { }

        public Information(string dataID, string formatVersionStr)
        {
            this.DataID = dataID;

            Version formatVersion = null;
            // Version.TryParse needs at least major.minor: "2.1" sets FormatVersion to 2.1, while
            // "2", "abc" or null fail and leave FormatVersion untouched instead of throwing.
            if (Version.TryParse(formatVersionStr, out formatVersion))
            {
                this.FormatVersion = formatVersion;
            }
        }

        /// <summary>
        /// A null sourceItem throws NullReferenceException at the first read; only the eight
        /// properties assigned below are taken over.
        /// </summary>
        public Information(Information sourceItem)
        {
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

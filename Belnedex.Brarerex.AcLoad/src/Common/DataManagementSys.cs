/*
 * Reads the process command line to decide whether the program was launched by an external data
 * management system, and records the result in static fields that other code reads. Judgment
 * clears the document path, folder and start flag, then checks the third argument against two
 * start codes and takes the second argument as the document path. IsInputLock is true only when
 * launched that way and not in data-link mode. ExitCode lists fixed process exit values.
 */
using System;
using System.IO;

namespace Belnedex.Brarerex.AcLoad.Common
{
    /// <summary>
    /// 電算システム
    /// </summary>
    public static class DataManagementSys
    {
        /// <summary>
        /// データ管理システムからの場合、StartCode
        /// </summary>
        private const string StartCode = "DMSLink";

        /// <summary>
        /// データリンクモードの場合、StartCode
        /// </summary>
        /// <remarks>
        /// /DataLink[:ドキュメントファイルパス]
        /// </remarks>
        private const string DataLinkStartCode = "/DataLink";

        /// <summary>
        /// 開いたドキュメントファイルパス
        /// </summary>
        public static string DocFilePath = "";

        /// <summary>
        /// 開いたドキュメントのディレクトリパス
        /// </summary>
        public static string Directory = "";

        /// <summary>
        /// 電算システムから起動しているかどうか
        /// </summary>
        public static bool IsStartFrom = false;

        /// <summary>
        /// データリンクのモードかどうか
        /// </summary>
        public static bool IsDataLinkMode = false;

        /// <summary>
        /// データ入力をロックするかどうか
        /// </summary>
        public static bool IsInputLock => IsStartFrom && !IsDataLinkMode;

        /// <summary>
        /// パラメータから起動するかどうかを判定する
        /// </summary>
        /// <returns>判定結果</returns>
        public static bool Judgment()
        {
            string[] argslist = Environment.GetCommandLineArgs();
            DocFilePath = "";
            Directory = "";
            IsStartFrom = false;
            // Index 0 is the executable path, so at least three entries are needed for both a
            // document path at index 1 and a start code at index 2.
            if (argslist.Length >= 3)
            {
                // The DMSLink code must match case exactly, while /DataLink matches in any case,
                // e.g. "/datalink".
                if (argslist[2] == DataManagementSys.StartCode ||
                    argslist[2].ToLower() == DataManagementSys.DataLinkStartCode.ToLower())
                {
                    // 開いたドキュメントファイルパスを取得する
                    if (File.Exists(argslist[1]))
                    {
                        DocFilePath = argslist[1];
                        Directory = Path.GetDirectoryName(DocFilePath);
                    }
                       

                    // The launch still counts as external when the document file does not exist;
                    // DocFilePath and Directory then stay empty.
                    IsStartFrom = true;
                    // Data-link mode makes IsInputLock false, so input stays editable.
                    IsDataLinkMode = argslist[2].ToLower() == DataManagementSys.DataLinkStartCode.ToLower();
                }
            }

            return IsStartFrom;
        }

        /// <summary>
        /// 終了コードによのブレーク処理を統一
        /// </summary>
        public enum ExitCode : int
        {
            /// <summary>
            /// Success and the known failures use positive values in the 10000 range, and general
            /// errors use a negative value.
            /// </summary>
            Ok = 10000,
            LicenseError = 10001,
            UnSaved = 10002,
            Error = -10000,
        }
    }
}

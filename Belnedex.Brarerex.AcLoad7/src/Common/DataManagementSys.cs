/*
 * Checks the process command line for a launch flag in the third argument and records, in static
 * fields the program reads, the document path, its folder and the launch mode. IsInputLock is
 * derived from those two mode flags, and until Judgment runs the fields keep their initial values.
 */
using System;
using System.IO;

namespace Belnedex.Brarerex.AcLoad7.Common
{
    public static class DataManagementSys
    {
        public enum ExitCode
        {
            Ok = 10000,
            LicenseError = 10001,
            UnSaved = 10002,

            Error = -10000,
        }

        const string StartCode = "DMSLink";
        const string DataLinkStartCode = "/DataLink";

        public static string DocFilePath = "";
        public static string Directory = "";
        public static bool IsStartFrom = false;
        public static bool IsDataLinkMode = false;

        public static bool IsInputLock
        {
            get
            {
                return IsStartFrom && !IsDataLinkMode;
            }
        }

        public static bool Judgment()
        {
            var cmds = Environment.GetCommandLineArgs(); //cmds[0]：exeのパス cmds[1]：stroファイル cmds[2]：DMSから起動したかのフラグ
            DocFilePath = "";
            Directory = "";
            IsStartFrom = false;
            //DMSからの起動時の処理
            if (cmds.Length >= 3)
            {
                // StartCode must match exactly, while DataLinkStartCode is compared after ToLower
                // on both sides, so /DATALINK also counts.
                if (cmds[2] == StartCode || cmds[2].ToLower() == DataLinkStartCode.ToLower())
                {
                    // If the path does not exist, IsStartFrom is still set, but DocFilePath and
                    // Directory stay empty.
                    if (File.Exists(cmds[1]))
                    {
                        DocFilePath = cmds[1];
                        Directory = Path.GetDirectoryName(DocFilePath);
                    }
                    IsStartFrom = true;
                    IsDataLinkMode = cmds[2].ToLower() == DataLinkStartCode.ToLower();
                }
            }

            return IsStartFrom;
        }

    }
}

/*
 * Records the conditions under which a file was saved. The save time, OS version and runtime
 * version are filled in when an instance is constructed, and the format and program versions are
 * left to the caller. Deserialization runs no constructor, so a loaded instance keeps the saved
 * values, or type defaults for members missing from the JSON. Two static helpers read the .NET
 * Framework setup keys of the local machine registry: one turns the Release value into a version
 * label, and the other lists installed versions.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>ファイル出力履歴クラス</summary>
    [Serializable]
    [DataContract]
    public class FileHistory : EntityBase
    {
        #region プロパティ

        /// <summary>データID</summary>
        [DataMember]
        public virtual string DataID { get; set; }

        /// <summary>Json保存日</summary>
        [DataMember]
        public virtual DateTime SaveDate { get; set; } = DateTime.Now;

        /// <summary>Json保存時のOSバージョン</summary>
        [DataMember]
        public virtual string OSVersion { get; set; } = Environment.OSVersion.ToString();

        /// <summary>Json保存時の.NET Frameworkバージョン</summary>
        [DataMember]
        public virtual string FrameworkVersion { get; set; } = Environment.Version.ToString();

        /// <summary>Jsonデータ保存時フォーマットバージョン</summary>
        [DataMember]
        public virtual Version FormatVersion { get; set; }

        /// <summary>Jsonデータ保存時プログラムバージョン</summary>
        [DataMember]
        public virtual Version ProgramVersion { get; set; }

        /// <summary>リマーク</summary>
        [DataMember]
        public virtual string Remarks { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>新規作成</summary>
        public FileHistory()
        { }

        #endregion

        #region メソッド

        /// <summary>4.5以降のフレームワークがインストールされている</summary>
        /// <returns>4.5 or later</returns>
        public static string Get45PlusFromRegistry()
        {
            // Opens the 32-bit registry view of the local machine hive and returns null when the
            // setup key or its Release value is missing.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    // Release is a registry DWORD, which GetValue returns boxed as int, so the
                    // cast matches that value.
                    return (CheckFor45PlusVersion((int)ndpKey.GetValue("Release")));
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>Releaseキーから.NET Frameworkバージョンを取得する</summary>
        /// <param name="releaseKey">"SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\" と "Release"を指定すると取得できるキー値</param>
        /// <returns>.NET Frameworkバージョンを文字列で返す</returns>
        private static string CheckFor45PlusVersion(int releaseKey)
        {
            // Thresholds are checked from highest to lowest, and the first match wins. For
            // example, 394802 fails the three higher checks but meets 394802, so it returns
            // "4.6.2", and 394900 returns "4.6.2" as well.
            if (releaseKey >= 461808)
                return "4.7.2 or later";

            if (releaseKey >= 461308)
                return "4.7.1";

            if (releaseKey >= 460798)
                return "4.7";

            if (releaseKey >= 394802)
                return "4.6.2";

            if (releaseKey >= 394254)
                return "4.6.1";

            if (releaseKey >= 393295)
                return "4.6";

            if (releaseKey >= 379893)
                return "4.5.2";

            if (releaseKey >= 378675)
                return "4.5.1";

            if (releaseKey >= 378389)
                return "4.5";

            // This code should never execute. A non-null release key should mean
            // that 4.5 or later is installed.
            return "No 4.5 or later version detected";
        }

        /// <summary>全てのフレームワークバージョンをレジストリから取得する</summary>
        public static string GetVersionFromRegistry()
        {
            // An empty machine name makes OpenRemoteBaseKey address the local machine in the
            // default registry view. A missing NDP key leaves ndpKey null, so the GetSubKeyNames
            // call then throws.
            StringBuilder sb = new StringBuilder();
            // Opens the registry key for the .NET Framework entry at the local machine 
            using (RegistryKey ndpKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\"))
            {
                foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                {
                    // Only subkeys whose names begin with "v" are examined.
                    if (versionKeyName.StartsWith("v"))
                    {
                        RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
                        string name = (string)versionKey.GetValue("Version", "");
                        string sp = versionKey.GetValue("SP", "").ToString();
                        string install = versionKey.GetValue("Install", "").ToString();
                        // Top-level version keys go to the console, not to the returned text,
                        // which holds only lines from the subkeys handled further down.
                        if (install == "")
                        {
                            Console.WriteLine(versionKeyName + "  " + name);
                        }
                        else
                        {
                            if (sp != "" && install == "1")
                            {
                                Console.WriteLine(versionKeyName + "  " + name + "  SP" + sp);
                            }
                        }
                        // A key with its own Version value has its subkeys skipped; only keys
                        // without one go on to the loop below.
                        if (name != "")
                        {
                            continue;
                        }
                        foreach (string subKeyName in versionKey.GetSubKeyNames())
                        {
                            RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
                            name = (string)subKey.GetValue("Version", "");
                            if (name != "")
                            {
                                // sp is refreshed only when the subkey has a Version value, so a
                                // subkey without one keeps the previous SP text.
                                sp = subKey.GetValue("SP", "").ToString();
                            }
                            install = subKey.GetValue("Install", "").ToString();
                            // A subkey with no Install value goes to the console. One with Install
                            // "1" is appended to the result, with its SP when known. Every subkey
                            // with any Install value ends in a new line, so other Install values
                            // add an empty line.
                            if (install == "")
                            {
                                Console.WriteLine(versionKeyName + "  " + name);
                            }
                            else
                            {
                                if (sp != "" && install == "1")
                                {
                                    sb.Append("  " + subKeyName + "  " + name + "  SP" + sp);
                                }
                                else if (install == "1")
                                {
                                    sb.Append("  " + subKeyName + "  " + name);
                                }
                                sb.Append(Environment.NewLine);
                            }
                        }
                    }
                }
            }

            return sb.ToString();
        }

        #endregion
    }
}

/*
 * Checks whether a registry value exists and reports the answer only through the process exit
 * code: 1 when found, 0 otherwise. Main strips quotes from the two arguments and splits the key
 * path at its first backslash, using GetRootKey for the hive and GetSubKeyName for the rest. It
 * then opens that subkey for reading and looks the value up. With fewer than two arguments it
 * shows a usage box instead.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace RegExist
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Starts at 0, so every path that does not find the value, including bad arguments or
            // a missing key, exits with 0.
            System.Environment.ExitCode = 0;

            //パラメータが正しくなければ説明文を出力する
            if (args.Length >= 2)
            {
                // Removes every double quote anywhere in the text, not just quotes at the ends.
                string keyPath = args[0].Replace("\"", "");
                string valueName = args[1].Replace("\"", "");
                RegistryKey rootKey = GetRootKey(keyPath);
                string subKeyName = GetSubKeyName(keyPath);
                // A path with no backslash gives a null subkey name, and an empty value name is
                // rejected, so both end with exit code 0.
                if (rootKey != null && subKeyName != null && valueName.Length > 0)
                {
                    RegistryKey regKey = rootKey.OpenSubKey(subKeyName);
                    if (regKey != null)
                    {
                        // GetValue returns null when the value is absent, so any non-null result
                        // counts as existing.
                        if (regKey.GetValue(valueName) != null)
                            System.Environment.ExitCode = 1;
                        regKey.Close();
                    }
                }
            }
            else
            { 
                MessageBox.Show(
                    "レジストリー値が存在するかどうかチェックします。\n\n" +
                    "RegExist レジストリーキーパス名 レジストリー値名\n\n" +
                    "終了コード\u3000" +
                    "0=存在しない 1=存在した\n\n" +
                    "Copyright © 2018 Northwind Tools, Inc. All rights reserved.",
                    "RegExist",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }
        }

        // ルートのレジストリーキーを取り出す
        private static RegistryKey GetRootKey(string fullKeyName)
        {
            // Any root name that matches nothing below stays on CurrentUser, so "FOO\Bar" is
            // looked up as HKEY_CURRENT_USER\Bar.
            RegistryKey rootKey = Microsoft.Win32.Registry.CurrentUser;
            int indexOfSplitChar = fullKeyName.IndexOf("\\");
            if (indexOfSplitChar >= 0)
            {
                // Upper-casing makes both the full hive name and the short form match
                // case-insensitively; for example, "hklm\Software" gives "HKLM".
                string rootKeyName = fullKeyName.Substring(0, indexOfSplitChar).ToUpper();
                if ((rootKeyName == Registry.LocalMachine.Name.ToUpper()) ||
                    (rootKeyName == "HKLM"))
                {
                    rootKey = Microsoft.Win32.Registry.LocalMachine;
                }
                else if ((rootKeyName == Registry.ClassesRoot.Name.ToUpper()) ||
                    (rootKeyName == "HKCR"))
                {
                    rootKey = Microsoft.Win32.Registry.ClassesRoot;
                }
                else if ((rootKeyName == Registry.CurrentConfig.Name.ToUpper()) ||
                    (rootKeyName == "HKCC"))
                {
                    rootKey = Microsoft.Win32.Registry.CurrentConfig;
                }
                else if ((rootKeyName == Registry.PerformanceData.Name.ToUpper()) ||
                    (rootKeyName == "HKPD"))
                {
                    rootKey = Microsoft.Win32.Registry.PerformanceData;
                }
                else if ((rootKeyName == Registry.Users.Name.ToUpper()) ||
                    (rootKeyName == "HKU"))
                {
                    rootKey = Microsoft.Win32.Registry.Users;
                }
            }
            return rootKey;
        }

        // サブキー名を取り出す
        private static string GetSubKeyName(string fullKeyName)
        {
            string subKeyName = null;
            int indexOfSplitChar = fullKeyName.IndexOf("\\");
            if (indexOfSplitChar >= 0)
            {
                // Everything after the first backslash is kept, so "HKLM\Software\X" yields
                // "Software\X".
                subKeyName = fullKeyName.Substring(indexOfSplitChar + 1);
            }
            return subKeyName;
        }
    }
}

/*
 * Wraps one registry value, addressed by a full key path (a hive prefix, a backslash and a subkey
 * path) plus a value name. The base class splits the path into hive and subkey, reads with a
 * fallback, and removes either a value or a whole key tree. The int and string subclasses read in
 * their constructors, hold the value in memory and write it with Write. Errors in Read, Write and
 * Remove are swallowed and show up only as defaults or a false result from Write.
 */
using System;
using Microsoft.Win32;

public abstract class RegistryIO
{
    public string KeyName { get; set; }
    public string ValueName { get; set; }

    // フルキー名からルート名を取得
    public static RegistryKey GetRootKey(string fullKeyName)
    {
        RegistryKey rootKey = Registry.CurrentUser;
        // Only the text before the first backslash is taken as the hive, compared upper-cased with
        // the full hive name or its short form. No backslash, or an unknown prefix, selects
        // CurrentUser; "HKLM\Software\App" gives LocalMachine.
        int index = fullKeyName.IndexOf(@"\");
        if (index >= 0)
        {
            string name = fullKeyName.Substring(0, index).ToUpper();
            if (name == Registry.LocalMachine.Name.ToUpper() || name == "HKLM")
            {
                rootKey = Registry.LocalMachine;
            }
            else if (name == Registry.ClassesRoot.Name.ToUpper() || name == "HKCR")
            {
                rootKey = Registry.ClassesRoot;
            }
            else if (name == Registry.CurrentConfig.Name.ToUpper() || name == "HKCC")
            {
                rootKey = Registry.CurrentConfig;
            }
            else if (name == Registry.PerformanceData.Name.ToUpper() || name == "HKPD")
            {
                rootKey = Registry.PerformanceData;
            }
            else if (name == Registry.Users.Name.ToUpper() || name == "HKU")
            {
                rootKey = Registry.Users;
            }
        }
        return rootKey;
    }

    // Reads the value: null when the key does not exist, defaultValue when only the value is missing.
    protected object GetValue(object defaultValue)
    {
        using (RegistryKey key = GetRootKey(KeyName).OpenSubKey(GetSubKeyName(KeyName)))
        {
            return key?.GetValue(ValueName, defaultValue);
        }
    }

    // フルキー名からサブキー名を取得
    public static string GetSubKeyName(string fullKeyName)
    {
        string subKeyName = "";
        // Returns everything after the first backslash: "HKLM\Software\App" gives "Software\App",
        // and a path with no backslash gives "". The first segment is always dropped.
        int index = fullKeyName.IndexOf(@"\");
        if (index >= 0)
        {
            subKeyName = fullKeyName.Substring(index + 1);
        }
        return subKeyName;
    }

    // Value がキーの直接に書かれている場合のみ消去。値がkeyの下階層に書かれている場合は、キーを削除
    public virtual void Remove()
    {
        RegistryKey dw = null;
        try
        {
            RegistryKey rootKey = GetRootKey(KeyName);
            string subKeyName = GetSubKeyName(KeyName);
            // An empty value name makes the object stand for the whole key, so its subtree is
            // deleted; false suppresses the error when the key is missing.
            if (String.IsNullOrEmpty(ValueName))
            {
                rootKey.DeleteSubKeyTree(subKeyName, false);
            }
            else
            {
                // Deletes a value named after the subkey path directly under the hive, then
                // ValueName under the subkey. When the subkey is missing, OpenSubKey returns null
                // and the resulting exception is caught.
                rootKey.DeleteValue(subKeyName, false);
                dw = rootKey.OpenSubKey(subKeyName, true);
                dw.DeleteValue(ValueName, false);
                dw.Close();
                dw = null;
            }
        }
        catch { }

        // Closes the key if an exception left it open.
        if (dw != null) { dw.Close(); }
    }
}

public class IntRegistryIO : RegistryIO
{
    public IntRegistryIO(string keyName, string valueName)
    {
        KeyName = keyName;
        ValueName = valueName;

        // Reads at construction, so Value starts as the stored integer, or 0 when the value is
        // missing or the value name is empty.
        Read(0);
    }

    public IntRegistryIO(string keyName, string valueName, int value)
        : this(keyName, valueName)
    {
        // The given value replaces the one just read; nothing is written until Write.
        Value = value;
    }


    // レジストリを読み込み
    // デフォルト値：defaultValue
    public void Read(int defaultValue)
    {
        int value = defaultValue;
        if ((ValueName != null) && (ValueName.Length > 0))
        {
            try
            {
                object data = GetValue(defaultValue);
                if (data != null)
                {
                    // The unboxing cast throws when the stored data is not an Int32, such as a
                    // string value, and the catch keeps the default.
                    value = (int)data;
                }
            }
            catch { }
        }

        Value = value;
    }

    // レジストリ書き込み
    // 返値：true＝成功、に書き込み成功
    public bool Write()
    {
        bool isSuccess = false;

        if ((ValueName != null) && (ValueName.Length > 0))
        {
            RegistryKey dw = null;
            try
            {
                RegistryKey rootKey = GetRootKey(KeyName);
                string subKeyName = GetSubKeyName(KeyName);

                // CreateSubKey opens the key or creates it with any missing parents, so Write
                // after Remove rebuilds the tree.
                dw = rootKey.CreateSubKey(subKeyName);
                dw.SetValue(ValueName,Value);
                dw.Close();
                dw = null;

                isSuccess = true;
            }
            catch { }

            if (dw != null) { dw.Close(); }
        }

        return isSuccess;
    }

    // Value
    public int Value { get; set; }
}

public class StringRegistryIO : RegistryIO
{
    public StringRegistryIO(string keyName, string valueName)
    {
        KeyName = keyName;
        ValueName = valueName;

        Read("");
    }

    public StringRegistryIO(string keyName, string valueName, string value)
        : this(keyName, valueName)
    {
        // A null value keeps the text read from the registry.
        if (value != null)
        {
            Value = value;
        }
    }

    // レジストリ読み込み
    // デフォルト：defaltValue="" を設定
    public void Read(string defaultValue)
    {
        string value = defaultValue;

        if ((ValueName != null) && (ValueName.Length > 0))
        {
            try
            {
                object data = GetValue(defaultValue);
                if (data != null)
                {
                    value = data.ToString();
                }
            }
            catch { }
        }

        Value = value;
    }

    // レジストリ書き込み
    // 返値：true＝成功、に書き込み成功
    public bool Write()
    {
        bool isSuccess = false;

        // A null Value is not written, which is how a cleared entry stays absent after its key has
        // been removed.
        if ((Value != null) && (ValueName != null) && (ValueName.Length > 0))
        {
            RegistryKey dw = null;
            try
            {
                RegistryKey rootKey = GetRootKey(KeyName);
                string subKeyName = GetSubKeyName(KeyName);

                dw = rootKey.CreateSubKey(subKeyName);
                dw.SetValue(ValueName, Value);
                dw.Close();
                dw = null;

                isSuccess = true;
            }
            catch { }

            if (dw != null) { dw.Close(); }
        }

        return isSuccess;
    }

    // Value
    public string Value { get; set; }
}

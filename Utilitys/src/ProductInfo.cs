/*
 * Reads one product's settings from attributes under a named element of a ConfigFile and binds
 * registry entries that all live under one license key. Each registry wrapper reads its current
 * value when it is built, so the object starts with what is already stored. Callers change values
 * through the exposed wrappers, ClearValues resets them in memory, and WriteRegistrys deletes the
 * license key and writes the values back.
 */
using System;
using Belnedex.Utilities;
using Belnedex.LicenseObjects.Utilitys;

public class ProductInfo
{
    /// <summary>
    /// Decides in WriteRegistrys whether the online-only entries are written back.
    /// </summary>
    private ConfigEntry.LicenseTypes _installLicenseType;

    private string _labelName = "";
    private int _appNumber = 0;
    private Version _appVersion;
    private string _productKeyFirstComp = "";
    private string _productSerialNumFirstComp = "";
    private int _productSerialNumLength = 0;
    private string _onlineLicenseServerDir = "";
    private string _trialApplicationUrl = "";

    private StringRegistryIO _licenseKeyReg;
    private StringRegistryIO _licenseTypeReg;
    private StringRegistryIO _userNameReg;
    private StringRegistryIO _companyNameReg;
    private StringRegistryIO _productKeyReg;
    private StringRegistryIO _installCodeReg;

    private StringRegistryIO _editionCodeReg;

    private IntRegistryIO _proxyUseReg;
    private IntRegistryIO _proxyFromSystemPropertyReg;              // online only
    private StringRegistryIO _proxyAddressReg;
    private StringRegistryIO _proxyUserIDReg;
    private StringRegistryIO _proxyUserPassWordReg;


    private string DefaultLicenseServerDir = "https://license.vendor.example/activation/type3/";

    // 設定情報を取得
    // configFile：app.config
    // configTagName：lsConfigデフォルト or lsConfig1
    public ProductInfo(ConfigFile configFile, string configTagName, ConfigEntry.LicenseTypes installLicenseType)
    {
        _installLicenseType = installLicenseType;

        // Every setting is an attribute on a child element of the configTagName element; a missing
        // element or attribute yields the default given here.
        _labelName = configFile.GetAttr(configTagName, "AppInfo", "LabelName", "");

        string appNumber = configFile.GetAttr(configTagName, "AppInfo", "AppNumber", "");
        // An empty or non-numeric AppNumber becomes 0.
        _appNumber = ConvertValue.ToInt(appNumber);
        string appVersion = configFile.GetAttr(configTagName, "AppInfo", "AppVersion", "0.0");
        // The text must be a form Version accepts, such as "1.2"; text like "1" or "abc" makes the
        // Version constructor throw out of this constructor.
        _appVersion = new Version(appVersion);

        _productKeyFirstComp = configFile.GetAttr(configTagName, "AppInfo", "ProductKeyFirstComp", "");
        _productSerialNumFirstComp = configFile.GetAttr(configTagName, "AppInfo", "ProductSerialNumFirstComp", "");
        // The default of 6 applies only when the attribute is absent; text that is present but
        // non-numeric gives 0.
        _productSerialNumLength = configFile.GetAttr(configTagName, "AppInfo", "ProductSerialNumLength", 6);
        _onlineLicenseServerDir = configFile.GetAttr(configTagName, "LicenseServer", "Dir", DefaultLicenseServerDir);
        _trialApplicationUrl = configFile.GetAttr(configTagName, "TrialApplication", "Url", "");

        // The value name here is empty, so this wrapper reads nothing and its Remove deletes the
        // whole key tree. Its KeyName is the key every other wrapper uses.
        _licenseKeyReg = new StringRegistryIO(configFile.GetAttr(configTagName, "LicenseReg", "KeyName", ""), "");
        _licenseTypeReg = new StringRegistryIO(_licenseKeyReg.KeyName, "LicenseType");
        _userNameReg = new StringRegistryIO(_licenseKeyReg.KeyName, "UserName");
        _companyNameReg = new StringRegistryIO(_licenseKeyReg.KeyName, "CompanyName");
        _productKeyReg = new StringRegistryIO(_licenseKeyReg.KeyName, "ProductKey");
        _installCodeReg = new StringRegistryIO(_licenseKeyReg.KeyName, "InstallCode");

        // The value name comes from the config. When it is absent the name is empty, and this
        // entry is neither read nor written.
        _editionCodeReg = new StringRegistryIO(_licenseKeyReg.KeyName, configFile.GetAttr(configTagName, "EditionCodeReg", "ValueName", ""));

        _proxyUseReg = new IntRegistryIO(_licenseKeyReg.KeyName, "ProxyUse");
        _proxyFromSystemPropertyReg = new IntRegistryIO(_licenseKeyReg.KeyName, "ProxyFromSystemProperty");
        _proxyAddressReg = new StringRegistryIO(_licenseKeyReg.KeyName, "ProxyAddress");
        _proxyUserIDReg = new StringRegistryIO(_licenseKeyReg.KeyName, "ProxyUserID");
        _proxyUserPassWordReg = new StringRegistryIO(_licenseKeyReg.KeyName, "ProxyUserPassWord");
    }

    // デフォルトに戻す
    public void ClearValues()
    {
        // String entries become null, which StringRegistryIO.Write skips, so after WriteRegistrys
        // they stay deleted. The integer proxy entries become 0 and are written as 0 for online
        // installs.
        _licenseTypeReg.Value = null;
        _userNameReg.Value = null;
        _companyNameReg.Value = null;
        _productKeyReg.Value = null;
        _installCodeReg.Value = null;

        _editionCodeReg.Value = null;

        _proxyUseReg.Value = 0;
        _proxyFromSystemPropertyReg.Value = 0;
        _proxyAddressReg.Value = null;
        _proxyUserIDReg.Value = null;
        _proxyUserPassWordReg.Value = null;
    }

    // レジストリ更新
    // オンラインアクチベーションの時は、全ておんらいんのレジストリを書き換え
    // 非ネットワークモードの時は、Tray exeで買い換えるので、オンラインの時のみ書き換え
    public void WriteRegistrys()
    {
        // The key tree is deleted first so that values left from an earlier activation vanish, and
        // the Write calls then recreate the key from the in-memory values. For non-online
        // installs, the install code, edition code and proxy entries are gone after this call.
        _licenseKeyReg.Remove();
        _licenseTypeReg.Write();
        _userNameReg.Write();
        _companyNameReg.Write();
        _productKeyReg.Write();

        // オンラインの時のみ更新する項目
        if (_installLicenseType == ConfigEntry.LicenseTypes.Online)
        {
            _installCodeReg.Write();
            _editionCodeReg.Write();

            _proxyUseReg.Write();
            _proxyFromSystemPropertyReg.Write();
            _proxyAddressReg.Write();
            _proxyUserIDReg.Write();
            _proxyUserPassWordReg.Write();
        }
    }

    // LabelName
    public string LabelName
    {
        get { return _labelName; }
    }

    // AppNumber
    public int AppNumber
    {
        get { return _appNumber; }
    }

    // AppVersion
    public Version AppVersion
    {
        get { return _appVersion; }
    }

    // ProductKeyFirstComp
    public string ProductKeyFirstComp
    {
        get { return _productKeyFirstComp; }
    }

    // ProductSerialNumFirstComp
    public string ProductSerialNumFirstComp
    {
        get { return _productSerialNumFirstComp; }
    }

    // ProductSerialNumLength
    public int ProductSerialNumLength
    {
        get { return _productSerialNumLength; }
    }

    // OnlineLicenseServerDir
    public string OnlineLicenseServerDir
    {
        get { return _onlineLicenseServerDir; }
    }

    // TrialApplicationUrl
    public string TrialApplicationUrl
    {
        get { return _trialApplicationUrl; }
    }

    // LicenseKeyReg
    public StringRegistryIO LicenseKeyReg
    {
        get { return _licenseKeyReg; }
    }

    // LicenseTypeReg
    public StringRegistryIO LicenseTypeReg
    {
        get { return _licenseTypeReg; }
    }

    // UserNameReg
    public StringRegistryIO UserNameReg
    {
        get { return _userNameReg; }
    }

    // CompanyNameReg
    public StringRegistryIO CompanyNameReg
    {
        get { return _companyNameReg; }
    }

    // ProductKeyReg
    public StringRegistryIO ProductKeyReg
    {
        get { return _productKeyReg; }
    }

    // InstallCodeReg
    public StringRegistryIO InstallCodeReg
    {
        get { return _installCodeReg; }
    }

    // EditionCodeReg
    public StringRegistryIO EditionCodeReg
    {
        get { return _editionCodeReg; }
    }

    // ProxyUseReg
    public IntRegistryIO ProxyUseReg
    {
        get { return _proxyUseReg; }
    }

    // ProxyFromSystemPropertyReg
    public IntRegistryIO ProxyFromSystemPropertyReg
    {
        get { return _proxyFromSystemPropertyReg; }
    }

    // ProxyAddressReg
    public StringRegistryIO ProxyAddressReg
    {
        get { return _proxyAddressReg; }
    }

    // ProxyUserIDReg
    public StringRegistryIO ProxyUserIDReg
    {
        get { return _proxyUserIDReg; }
    }

    // ProxyUserPassWordReg
    public StringRegistryIO ProxyUserPassWordReg
    {
        get { return _proxyUserPassWordReg; }
    }
}

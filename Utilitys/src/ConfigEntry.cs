using System;
using System.IO;
using Belnedex.LicenseObjects.Utilitys;

/// <summary>
/// The tool's settings, read from its app.config (the exe name plus ".config"): the licence type
/// of this installation and the product section that ProductInfo reads.
/// </summary>
public class ConfigEntry
{
    // ライセンス形態
    public enum LicenseTypes
    {
        // オンライン（サブスクリプション）
        Online
    }

    // 製品設定のタグ名
    public const string DefaultConfigTagName = "lsConfig";

    private string _configFilePath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
    private LicenseTypes _installLicenseType = LicenseTypes.Online;
    private ProductInfo _product = null;

    // 設定読み込み
    // 返値：true＝成功
    public bool Load()
    {
        // Without the file ConfigFile would make an empty one in memory, so its absence is
        // checked here.
        if (String.IsNullOrEmpty(_configFilePath) || !File.Exists(_configFilePath))
        {
            return false;
        }

        using (ConfigFile configFile = new ConfigFile(_configFilePath))
        {
            if (!configFile.ContainKey(DefaultConfigTagName))
            {
                return false;
            }

            // ライセンス形態
            LicenseTypes licenseType;
            string licenseTypeName = configFile.GetAttr(DefaultConfigTagName, "Install", "LicenseType", "");
            if (!Enum.TryParse(licenseTypeName, out licenseType) || !Enum.IsDefined(typeof(LicenseTypes), licenseType))
            {
                return false;
            }
            _installLicenseType = licenseType;

            // 製品情報（AppVersion が不正な場合は例外になる）
            try
            {
                _product = new ProductInfo(configFile, DefaultConfigTagName, _installLicenseType);
            }
            catch (Exception)
            {
                _product = null;
                return false;
            }
        }

        return true;
    }

    // InstallLicenseType
    public LicenseTypes InstallLicenseType
    {
        get { return _installLicenseType; }
    }

    // Product
    public ProductInfo Product
    {
        get { return _product; }
    }
}

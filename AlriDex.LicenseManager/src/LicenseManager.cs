using System;
using System.Configuration;
using System.Windows.Forms;
using Belnedex.NetworkLicense;
using Microsoft.Win32;

namespace AlriDex.Common
{
    /// <summary>
    /// ライセンスマネージャ
    /// The program's subscription licence client. The licence values (product key, user, install
    /// code, licence type, proxy) are read from the registry key the registration tool writes;
    /// activation and release go to the online licence server through
    /// Belnedex.NetworkLicense.ProductManage. Without a valid product key nothing is activated.
    /// </summary>
    public class LicenseManager
    {
        #region 列挙
        /// <summary>
        /// 契約形態
        /// </summary>
        public enum ContractTypes
        {
            サブスクリプション契約,
            体験版,
        }

        /// <summary>
        /// ライセンス種類. The names are the registry "LicenseType" texts the registration tool
        /// writes; a missing or unknown text gives None.
        /// </summary>
        public enum LicenseTypes
        {
            None,
            Online,
        }

        /// <summary>
        /// 認証を行う時点
        /// </summary>
        public enum ActivatePointTypes
        {
            起動時,
            保存後,
        }
        #endregion

        #region 定数
        /// <summary>
        /// Setting (in AlriDex.LicenseManager.dll.config) that names the licence server when the
        /// program names none.
        /// </summary>
        private const string serverRootDirSettingName = "LicenseServerRootDir";

        private const string softwareRegistryName = "Software";
        private const string licenseRegistryKeyName = "License";
        #endregion

        #region メンバ
        private readonly string serverRootDir;
        private readonly ContractTypes contractType;
        private readonly string programCompanyName;
        private readonly string programName;
        private readonly string programVersionNumber;
        private readonly string licenseRegKey;
        private readonly int appNumberOfInCompany;
        private readonly int appNumberOfUniversal;

        private readonly ProductManage productManage = new ProductManage();

        private string productKey = "";
        private string userName = "";
        private string companyName = "";
        private string installCode = "";
        private string activateCode = "";
        private LicenseTypes licenseType = LicenseTypes.None;
        private ProductManageArgs.ProxyOptionAgrs proxyOption = new ProductManageArgs.ProxyOptionAgrs();

        private bool isLicense = false;
        private bool isServerConnectionDisorderMode = false;
        private int contractRemainderDays = -1;
        private string justCause = "";
        #endregion

        /// <summary>
        /// serverRootDir: the licence server root; "" takes the setting, then the client's default.
        /// licenseRegKey: the full registry key of the licence values; "" gives
        /// HKEY_LOCAL_MACHINE\SOFTWARE\company\program\version\License.
        /// setupRegKey, installFolderValueName and productKeyFirstName name the installer's
        /// install-folder value and the key prefix; this client does not use them.
        /// </summary>
        public LicenseManager(
            string serverRootDir, ContractTypes contractType,
            string programCompanyName, string programName, string programVersionNumber,
            string licenseRegKey, string setupRegKey, string installFolderValueName,
            int appNumberOfInCompany, int appNumberOfUniversal, string productKeyFirstName)
        {
            this.serverRootDir = serverRootDir ?? "";
            if (this.serverRootDir.Length == 0)
            {
                this.serverRootDir = GetSetting(serverRootDirSettingName);
            }
            this.contractType = contractType;
            this.programCompanyName = programCompanyName;
            this.programName = programName;
            this.programVersionNumber = programVersionNumber;
            this.licenseRegKey = licenseRegKey ?? "";
            if (this.licenseRegKey.Length == 0)
            {
                this.licenseRegKey = GetAppRegistryKeyName(Registry.LocalMachine);
            }
            this.appNumberOfInCompany = appNumberOfInCompany;
            this.appNumberOfUniversal = appNumberOfUniversal;
        }

        #region プロパティ
        /// <summary>
        /// プロダクトキーが正しく登録されているか (present and well-formed)
        /// </summary>
        public bool IsProductKey
        {
            get { return ProductManage.IsProductKeyValid(productKey); }
        }

        public string ProductKey
        {
            get { return productKey; }
        }

        /// <summary>
        /// 契約人数 (decoded from the product key; 0 without a valid key)
        /// </summary>
        public int UserNumber
        {
            get { return IsProductKey ? ProductManage.GetUserNumber(productKey) : 0; }
        }

        public int AppNumberOfUniversal
        {
            get { return appNumberOfUniversal; }
        }

        public LicenseTypes LicenseType
        {
            get { return licenseType; }
        }

        /// <summary>
        /// 認証済みか (by the server, in this run)
        /// </summary>
        public bool IsLicense
        {
            get { return isLicense; }
        }

        /// <summary>
        /// 認証サーバー接続障害による仮認証中か. This client grants no provisional licence, so it
        /// stays false.
        /// </summary>
        public bool IsServerConnectionDisorderMode
        {
            get { return isServerConnectionDisorderMode; }
        }

        /// <summary>
        /// 契約残り日数; -1 when there is no contract the server confirmed.
        /// </summary>
        public int ContractRemainderDays
        {
            get { return contractRemainderDays; }
        }

        /// <summary>
        /// 体験版 with a contract end.
        /// </summary>
        public bool IsTrialUser
        {
            get { return contractType == ContractTypes.体験版 && contractRemainderDays >= 0; }
        }

        /// <summary>
        /// 体験版 activated without a contract end.
        /// </summary>
        public bool IsNoLimitTrialUser
        {
            get { return contractType == ContractTypes.体験版 && isLicense && contractRemainderDays < 0; }
        }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// レジストリからライセンス情報を読み込む
        /// </summary>
        public void LoadData()
        {
            productKey = GetRegistryString("ProductKey");
            userName = GetRegistryString("UserName");
            companyName = GetRegistryString("CompanyName");
            installCode = GetRegistryString("InstallCode");

            LicenseTypes type;
            licenseType = Enum.TryParse(GetRegistryString("LicenseType"), out type) ? type : LicenseTypes.None;

            proxyOption = new ProductManageArgs.ProxyOptionAgrs();
            proxyOption.ProxyUse = GetRegistryInt("ProxyUse") != 0;
            proxyOption.ProxyFromSystemProperty = GetRegistryInt("ProxyFromSystemProperty") != 0;
            proxyOption.ProxyAddress = GetRegistryString("ProxyAddress");
            proxyOption.ProxyUserID = GetRegistryString("ProxyUserID");
            proxyOption.ProxyUserPassWord = GetRegistryString("ProxyUserPassWord");
        }

        /// <summary>
        /// ライセンス認証. The server decides: when it refuses or cannot be reached (network
        /// trouble or server down), there is no licence. Start-up and after-save activation work
        /// alike.
        /// </summary>
        public void TryActivate(ActivatePointTypes activatePoint)
        {
            ProductManageArgs args = createArgs();
            productManage.TryActivate(args);
            justCause = productManage.JustCause;

            if (productManage.IsActivate)
            {
                activateCode = args.ActivateCode;
                isLicense = true;
                contractRemainderDays = productManage.DaysLeftOfContract;
                return;
            }

            activateCode = "";
            isLicense = false;
            contractRemainderDays = -1;
        }

        /// <summary>
        /// ライセンス解放 (only a licence the server activated in this run)
        /// </summary>
        public void ReleaseLicense()
        {
            if (activateCode.Length == 0)
            {
                return;
            }

            ProductManageArgs args = createArgs();
            productManage.Release(args);
            activateCode = "";
        }

        public void ShowMessageNonActivate()
        {
            MessageBox.Show(CommonParams.ライセンス_認証失敗 + causeText(), CommonParams.メッセージ_タイトル_エラー, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowMessageNonActivateAfterSave()
        {
            MessageBox.Show(CommonParams.ライセンス_保存完了後_認証失敗 + causeText(), CommonParams.メッセージ_タイトル_エラー, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowMessageConnectionDisorderStarting()
        {
            DateTime end = DateTime.Today.AddDays(contractRemainderDays);
            string endText = end.ToString(CommonParams.ライセンス_仮認証期限_年月日_形式);
            if (end == DateTime.Today)
            {
                endText = CommonParams.ライセンス_仮認証期限_本日;
            }
            else if (end == DateTime.Today.AddDays(1))
            {
                endText = CommonParams.ライセンス_仮認証期限_明日;
            }

            MessageBox.Show(CommonParams.ライセンス_認証サーバー障害_仮認証 + CommonParams.ライセンス_仮認証期限_タイトル + endText, CommonParams.メッセージ_タイトル_警告, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void ShowMessageConnectionRecoveryActivate()
        {
            MessageBox.Show(CommonParams.ライセンス_認証サーバー復旧_認証完了, CommonParams.メッセージ_タイトル_情報, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        #endregion

        #region 内部処理
        private ProductManageArgs createArgs()
        {
            int major;
            Version version = int.TryParse(programVersionNumber, out major) ? new Version(major, 0) : new Version(programVersionNumber);
            ProductManageArgs args = new ProductManageArgs(serverRootDir, productKey, appNumberOfInCompany, version, companyName, userName, installCode, activateCode);
            args.ProxyOption = proxyOption;
            return args;
        }

        private string causeText()
        {
            return justCause.Length == 0 ? "" : CommonParams.ライセンス_原因 + justCause;
        }

        /// <summary>
        /// HKEY_..\Software\company\program\version (the key root the registration tool uses).
        /// </summary>
        private string GetAppRegistryKeyName(RegistryKey systemKey)
        {
            return systemKey.Name + "\\" + softwareRegistryName + "\\" + programCompanyName + "\\" + programName + "\\" + programVersionNumber + "\\" + licenseRegistryKeyName;
        }

        private string GetRegistryString(string valueName)
        {
            return Registry.GetValue(licenseRegKey, valueName, null) as string ?? "";
        }

        private int GetRegistryInt(string valueName)
        {
            object value = Registry.GetValue(licenseRegKey, valueName, 0);
            return value is int ? (int)value : 0;
        }

        private static string GetSetting(string name)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(LicenseManager).Assembly.Location);
                KeyValueConfigurationElement element = config.AppSettings.Settings[name];
                return element == null ? "" : element.Value;
            }
            catch (ConfigurationException)
            {
                return "";
            }
        }
        #endregion
    }
}

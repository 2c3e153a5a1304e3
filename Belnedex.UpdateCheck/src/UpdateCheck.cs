using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Xml.Linq;
using AlriDex.Common;
using Microsoft.Win32;

namespace Belnedex.UpdateCheck
{
    /// <summary>
    /// 更新チェック
    /// Reads the update information XML from the given address (through the proxy set in the
    /// licence registry key), compares the version it announces for this product with the running
    /// one and shows the update dialog.
    /// The XML: &lt;UpdateInfo&gt;&lt;Product ShortName="..." Version="1.2.3.4" Url="..."&gt;description&lt;/Product&gt;...&lt;/UpdateInfo&gt;
    /// </summary>
    public class UpdateCheck
    {
        private readonly string productShortName;
        private readonly string updateInfoXmlUrl;
        private readonly Version currentVersion;
        private readonly string licenseRegKey;

        /// <summary>
        /// updateInfoXmlUrl is replaced by the setting of the same name in
        /// Belnedex.UpdateCheck.dll.config, when there is one.
        /// </summary>
        public UpdateCheck(string productShortName, string updateInfoXmlUrl, Version currentVersion, string licenseRegKey)
        {
            this.productShortName = productShortName;
            string setting = GetSetting(updateInfoXmlUrl);
            this.updateInfoXmlUrl = setting.Length > 0 ? setting : updateInfoXmlUrl;
            this.currentVersion = currentVersion;
            this.licenseRegKey = licenseRegKey;
        }

        /// <summary>
        /// 起動時に更新をチェックするか (shown and changed in the update dialog)
        /// </summary>
        public bool StartingUpdateChecked { get; set; }

        /// <summary>
        /// 更新情報; null when the last check found no newer version.
        /// </summary>
        public UpdateInfo UpdateInfo { get; private set; }

        /// <summary>
        /// 更新チェック. Returns false when the information could not be read. With showMessage,
        /// that failure and "no update" are reported in a message box.
        /// </summary>
        public bool CheckStart(bool showMessage)
        {
            UpdateInfo = null;
            try
            {
                XDocument document = download();
                XElement product = document.Root.Elements("Product")
                    .FirstOrDefault(e => (string)e.Attribute("ShortName") == productShortName);
                if (product != null)
                {
                    Version version = new Version((string)product.Attribute("Version"));
                    if (version > currentVersion)
                    {
                        UpdateInfo = new UpdateInfo(version, (string)product.Attribute("Url") ?? "", product.Value.Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                if (showMessage)
                {
                    showMessageBox("最新版の情報を取得できませんでした。" + Environment.NewLine + ex.Message);
                }
                return false;
            }

            if (showMessage && UpdateInfo == null)
            {
                showMessageBox(CommonParams.最新版チェック_最新版無し);
            }
            return true;
        }

        /// <summary>
        /// 更新情報ダイアログを表示 (also sets StartingUpdateChecked from its check box)
        /// </summary>
        public void ShowUpdateInfoDialog(System.Windows.Window owner, string title)
        {
            if (UpdateInfo == null)
            {
                return;
            }

            UpdateInfoDialog dialog = new UpdateInfoDialog(UpdateInfo, currentVersion, StartingUpdateChecked);
            dialog.Title = title;
            if (owner != null)
            {
                dialog.Owner = owner;
            }
            dialog.ShowDialog();
            StartingUpdateChecked = dialog.StartingUpdateChecked;
        }

        private XDocument download()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(updateInfoXmlUrl);
            request.Timeout = 15000;
            request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);

            // プロキシ (the licence registry key holds the proxy settings)
            if (getRegistryInt("ProxyUse") != 0)
            {
                if (getRegistryInt("ProxyFromSystemProperty") != 0)
                {
                    request.Proxy = WebRequest.GetSystemWebProxy();
                }
                else
                {
                    WebProxy proxy = new WebProxy(getRegistryString("ProxyAddress"));
                    string userId = getRegistryString("ProxyUserID");
                    string password = getRegistryString("ProxyUserPassWord");
                    if (userId.Length > 0 && password.Length > 0)
                    {
                        proxy.Credentials = new NetworkCredential(userId, password);
                    }
                    request.Proxy = proxy;
                }
            }

            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                return XDocument.Load(stream);
            }
        }

        private void showMessageBox(string message)
        {
            System.Windows.Forms.MessageBox.Show(message, CommonParams.最新版チェック_タイトル);
        }

        private string getRegistryString(string valueName)
        {
            return (licenseRegKey ?? "").Length == 0 ? "" : Registry.GetValue(licenseRegKey, valueName, null) as string ?? "";
        }

        private int getRegistryInt(string valueName)
        {
            object value = (licenseRegKey ?? "").Length == 0 ? null : Registry.GetValue(licenseRegKey, valueName, 0);
            return value is int ? (int)value : 0;
        }

        private static string GetSetting(string name)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(UpdateCheck).Assembly.Location);
                KeyValueConfigurationElement element = config.AppSettings.Settings[name];
                return element == null ? "" : element.Value;
            }
            catch (ConfigurationException)
            {
                return "";
            }
        }
    }

    /// <summary>
    /// 更新情報 (the newer version announced for the product)
    /// </summary>
    public class UpdateInfo
    {
        public UpdateInfo(Version version, string url, string description)
        {
            Version = version;
            Url = url;
            Description = description;
        }

        public Version Version { get; private set; }

        /// <summary>ダウンロードページ; "" when the information names none.</summary>
        public string Url { get; private set; }

        public string Description { get; private set; }
    }
}

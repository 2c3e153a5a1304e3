/*
 * Carries what the application reports about itself into Services.Start, which writes its values
 * into the report text, uses WindowHandle as the message box owner, and uses LogFilePath both to
 * place the zip file and as the log copied into it.
 */
using System;

namespace SupportInfo
{
    /// <summary>
    /// サポート情報: what the application tells about itself when it sends a support report.
    /// </summary>
    public class AppInformation
    {
        public IntPtr WindowHandle { get; set; }
        public string Name { get; set; }
        public string EditionName { get; set; }
        public Version Version { get; set; }
        public string StartupMode { get; set; }
        public string ProductKey { get; set; }
        public string Location { get; set; }
        public string UserName { get; set; }
        public string CompanyName { get; set; }
        public string InstallCode { get; set; }
        public bool IsProxyUse { get; set; }
        public bool IsProxyFromSystemProperty { get; set; }
        public string ProxyAddress { get; set; }
        public string ProxyUserID { get; set; }
        public string ProxyUserPassWord { get; set; }
        public string RevitVersion { get; set; }
        public string LogFilePath { get; set; }

        /// <summary>
        /// 発生した例外
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// This is the only way to set Exception; Services.Start checks whether it is null to
        /// decide whether the message begins with the error sentence.
        /// </summary>
        public void SetException(Exception ex)
        {
            Exception = ex;
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;

namespace SupportInfo
{
    /// <summary>
    /// サポート情報の送付: writes the support report (the application, licence and proxy values,
    /// the exception, and a copy of the log file) into one zip file beside the log, then tells the
    /// user where it is and offers to open its folder so that it can be sent to support.
    /// </summary>
    public static class Services
    {
        public static void Start(AppInformation info)
        {
            string folder = string.IsNullOrEmpty(info.LogFilePath) ? Path.GetTempPath() : Path.GetDirectoryName(info.LogFilePath);
            Directory.CreateDirectory(folder);
            string zipPath = Path.Combine(folder, "SupportInfo_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");

            using (ZipArchive zip = new ZipArchive(File.Create(zipPath), ZipArchiveMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("SupportInfo.txt").Open(), Encoding.UTF8))
                {
                    writer.Write(CreateReport(info));
                }

                if (!string.IsNullOrEmpty(info.LogFilePath) && File.Exists(info.LogFilePath))
                {
                    // The log file is still open for writing by the application.
                    using (FileStream log = new FileStream(info.LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (Stream entry = zip.CreateEntry(Path.GetFileName(info.LogFilePath)).Open())
                    {
                        log.CopyTo(entry);
                    }
                }
            }

            IWin32Window owner = info.WindowHandle == IntPtr.Zero ? null : new OwnerWindow(info.WindowHandle);
            DialogResult result = MessageBox.Show(owner,
                (info.Exception == null ? "" : "エラーが発生しました。") + "サポート用の情報を次のファイルに保存しました。" + Environment.NewLine + zipPath + Environment.NewLine + Environment.NewLine +
                "このファイルをサポート窓口へお送りください。保存先のフォルダを開きますか？",
                info.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            if (result == DialogResult.Yes)
            {
                Process.Start(folder);
            }
        }

        /// <summary>
        /// サポート情報の本文. The proxy password is reported only as set or not set.
        /// </summary>
        private static string CreateReport(AppInformation info)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Date: " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
            text.AppendLine("Name: " + info.Name);
            text.AppendLine("EditionName: " + info.EditionName);
            text.AppendLine("Version: " + info.Version);
            text.AppendLine("StartupMode: " + info.StartupMode);
            text.AppendLine("RevitVersion: " + info.RevitVersion);
            text.AppendLine("Location: " + info.Location);
            text.AppendLine("OS: " + Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " (64bit)" : " (32bit)"));
            text.AppendLine("CLR: " + Environment.Version);
            text.AppendLine("ProductKey: " + info.ProductKey);
            text.AppendLine("UserName: " + info.UserName);
            text.AppendLine("CompanyName: " + info.CompanyName);
            text.AppendLine("InstallCode: " + info.InstallCode);
            text.AppendLine("ProxyUse: " + info.IsProxyUse);
            text.AppendLine("ProxyFromSystemProperty: " + info.IsProxyFromSystemProperty);
            text.AppendLine("ProxyAddress: " + info.ProxyAddress);
            text.AppendLine("ProxyUserID: " + info.ProxyUserID);
            text.AppendLine("ProxyUserPassWord: " + (string.IsNullOrEmpty(info.ProxyUserPassWord) ? "(none)" : "(set)"));
            text.AppendLine("LogFilePath: " + info.LogFilePath);
            text.AppendLine();
            text.AppendLine("Exception:");
            text.AppendLine(info.Exception == null ? "(none)" : info.Exception.ToString());
            return text.ToString();
        }

        /// <summary>
        /// The application's window as the owner of the message box.
        /// </summary>
        private class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}

/*
 * Starts the WPF application and handles the errors it does not catch. The constructor fills the
 * shared path and version values, points log4net at the per-user log folder, loads plugin
 * assemblies and hooks the dispatcher exception handler. Plugins can veto each stage through
 * PluginManager checks. OnStartup then sets the main window and loads license data. Unhandled UI
 * exceptions are either reported in a message box or gathered with registry license and proxy
 * values and handed to SupportInfo.Services.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Reflection;
using System.ComponentModel;
using System.Diagnostics;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation;
using Belnedex.Brarerex.AcLoad.Main;

using System.IO;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using AlriDex.Common;
using SupportInfo;
using Belnedex.Brarerex.AcLoad.Model;
using Belnedex.Brarerex.AcLoad.Core;
using Belnedex.Brarerex.AcLoad.Common.Model;

namespace Belnedex.Brarerex.AcLoad
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App  : Application
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            // フォルダのパス
            Constant.AppUri = new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().FullName.Split(",".ToCharArray()).First() + ";component", UriKind.Absolute);
            // The location of the executing assembly drives the install folder, application name
            // and file version values below, so all of them describe the running executable.
            Constant.AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            Constant.AppName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
            Constant.AppVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // LocalApplicationData combined with the subfolder is the per-user base that
            // Root.LogsDirPath builds on, so it must be set before the log relocation below.
            Constant.AppUserDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constant.AppUserDataSubFolder);
            // If the plugin manager declines here, construction stops before logging, plugin
            // loading and the exception handler are set up.
            if (!PluginManager.Current.CallCanExecute(System.Reflection.MethodBase.GetCurrentMethod(), this))
            {
                return;
            }

            // ログ設定
            log4net.Config.XmlConfigurator.Configure(new FileInfo("Log4net.Config.xml"));
            // The relative config file name resolves against the current working directory, not
            // the executable's folder.
            ILog logger = LogManager.GetLogger("BrarerexAL.log");
            // The cast uses "as", so a missing appender or one that is not a FileAppender gives
            // null and the log path is left as configured.
            FileAppender appender = ((((Hierarchy)logger.Logger.Repository).Root.GetAppender("RollingFileAppender_Size")) as FileAppender);
            if (appender != null)
            {
                var savedPath = appender.File;
                // Log file moves to <LogsDirPath>\BrarerexAL.log; ActivateOptions makes the appender
                // reopen at the new path.
                appender.File = Path.Combine(Root.LogsDirPath, "BrarerexAL.log");
                appender.ActivateOptions();
            }

            // プラグインのロード
            string pluginDirPath = Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Plugin");
            // Plugins come from a "Plugin" folder beside the executable, so this must run before
            // the second veto check and the PluginLoaded call.
            PluginManager.Get("").LoadPluginAssemblyInDirectory(pluginDirPath, null);
            logger.Debug("プラグインDllをロードしました。");
            // This second check runs after loading, so newly loaded plugins can also stop
            // construction.
            if (!PluginManager.Get("").CallCanExecute(MethodBase.GetCurrentMethod(), this))
            {
                return;
            }

            // プラグインへの通知
            PluginManager.Current.CallMethod("PluginLoaded", this);


            // ライブラリへアプリケーションをセット
            PresentationUtility.App = this;

            // アプリケーション全体例外ハンドラ
            this.DispatcherUnhandledException -= new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            // Removing the handler before adding it keeps it attached only once.
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

            // Forces software rendering for every WPF window in the process.
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

            logger.Debug("アプリケーションを起動しました。");
        }

        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            App app = new App();
            // InitializeComponent loads App.xaml after the constructor's setup, and Run then
            // starts the dispatcher loop in which OnStartup is raised.
            app.InitializeComponent();
            app.Run();
        }

        /// <summary>
        /// Apps the dispatcher unhandled exception.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args</param>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // This HResult is the one the code treats as a clipboard failure. It gets a plain
            // error box and a log entry instead of a support report.
            if (e.Exception.HResult == unchecked((int)0x800401D0))//0x800401D0
            {
                var message = "クリップボードの操作に失敗しました";
                System.Windows.MessageBox.Show(message, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                Root.logger.Error(message, e.Exception);
            }
            else
            {
                // Plugins are notified before the support report is gathered.
                PluginManager.Current.CallMethod("App_DispatcherUnhandledException", e.Exception);
                SendSupportInfo(e.Exception);
            }

            // Both branches mark the exception handled, so the dispatcher keeps running after any
            // UI-thread exception.
            e.Handled = true; // プログラムの終了を防ぐ
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            AppWindowManager.ShowErrorMessage(e.ExceptionObject as Exception, "申し訳ございません。エラーが発生しました。");
        }
        /// <summary>
        /// Called when [startup].
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.StartupEventArgs"/> instance containing the event data.</param>
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            // A veto returns before the base startup and before StartupUri and the license data
            // are set.
            if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), this))
            {
                return;
            }
            // 起動処理をPluginから停止できるように
            PluginManager.Current.CallOnStartup(this, e);

            base.OnStartup(e);

            // WPF opens StartupUri after OnStartup returns, so setting it after base.OnStartup
            // still opens the main window.
            StartupUri = new Uri("main/MainWindow.xaml", UriKind.Relative);

            var currentVersion = new Version(System.Windows.Forms.Application.ProductVersion);
            // The license manager is stored on Root, and other code reads it through
            // Root.LicenseManager.
            Root._licenseManager = new LicenseManager(
                "",
                LicenseManager.ContractTypes.サブスクリプション契約,
                Constant.ProgramCompanyName ,
                Constant.ProgramName,
                "6",
                "6.0",
                "",
                "InstallFolder",
                Constant.AppNumberOfInCompany,
                Constant.AppNumberOfUniversal,
                "SAL"
                );

            // LoadData runs only after construction and before plugins get the startup-finished
            // notice.
            Root._licenseManager.LoadData();

            // 起動終了を通知
            PluginManager.Current.CallOnStartuped(this, e);
        }

        public static void BrarerexExceptionAction(Exception ex, string message = "申し訳ございません。予期せぬエラーが発生しました。")
        {
            // A null exception shows nothing.
            if (ex == null)
            {
                return;
            }

            // ToString includes the exception type, message and stack trace.
            System.Windows.MessageBox.Show("関数バージョン" + ex.ToString());
        }
        public static void SendSupportInfo(Exception ex)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // The registry path ends in the file's major version. A major version of 6 reads from
            // ...\ProgramName\6\License\.
            string companyRegPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\" + Constant.ProgramCompanyName + "\\" + Constant.ProgramName + "\\" + ver.FileMajorPart.ToString() + @"\License\";
            // This is the same file the constructor points the rolling appender at, so the report
            // refers to the current log.
            string path = Path.Combine(Root.LogsDirPath , "BrarerexAL.log");

            try
            {
                AppInformation demoinfo = new AppInformation();
                demoinfo.WindowHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                demoinfo.Name = ver.ProductName;
                demoinfo.EditionName = null;
                demoinfo.Version = new System.Version(ver.FileVersion);
                demoinfo.StartupMode = null;
                // Input lock is checked first and wins over data-link mode. If neither is set,
                // StartupMode stays null.
                if (DataManagementSys.IsInputLock)
                {
                    demoinfo.StartupMode = "B-LOOP";
                }
                else if (DataManagementSys.IsDataLinkMode)
                {
                    demoinfo.StartupMode = "DataLink";
                }
                demoinfo.ProductKey = (string)Microsoft.Win32.Registry.GetValue(companyRegPath, "ProductKey", null);
                demoinfo.Location = Path.GetDirectoryName(assembly.Location);
                demoinfo.UserName = (string)Microsoft.Win32.Registry.GetValue(companyRegPath, "UserName", null);
                demoinfo.CompanyName = (string)Microsoft.Win32.Registry.GetValue(companyRegPath, "CompanyName", null);
                demoinfo.InstallCode = (string)Microsoft.Win32.Registry.GetValue(companyRegPath, "InstallCode", null);
                demoinfo.IsProxyUse = ((int)Microsoft.Win32.Registry.GetValue(companyRegPath, "ProxyUse", 0)) != 0;
                demoinfo.IsProxyFromSystemProperty = ((int)Microsoft.Win32.Registry.GetValue(companyRegPath, "ProxyFromSystemProperty", 0)) != 0;
                demoinfo.ProxyAddress = (string)Microsoft.Win32.Registry.GetValue(companyRegPath, "ProxyAddress", null);
                demoinfo.ProxyUserID = (string)Microsoft.Win32.Registry.GetValue(companyRegPath, "ProxyUserID", null);
                demoinfo.ProxyUserPassWord = (string)Microsoft.Win32.Registry.GetValue(companyRegPath, "ProxyUserPassWord", null);
                demoinfo.RevitVersion = null;
                demoinfo.LogFilePath = path;
                demoinfo.SetException(ex);
                // Gathering and sending run inside the try, so any failure, including a registry
                // read or version parse, is discarded and the dispatcher handler still marks the
                // exception handled.
                SupportInfo.Services.Start(demoinfo);
            }
            catch { };

        }
    }
}

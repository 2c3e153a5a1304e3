/*
 * Sets up and runs the WPF application. The App constructor fills the shared Constant values from
 * the executing assembly, configures logging and loads plugins before Main calls
 * InitializeComponent and Run. OnStartup then loads the license data and opens a named mutex that
 * other instances can detect, and Root.OnExit later releases both. Plugins can veto the
 * constructor and OnStartup and are notified at several points. Unhandled dispatcher exceptions
 * are marked handled so the app keeps running, and most of them are also sent to the support-info
 * service.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Presentation;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using SupportInfo;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;

namespace Belnedex.Brarerex.AcLoad7
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : System.Windows.Application
	{
		/// <summary>
		/// Named mutex handle that this process keeps open so other instances can detect it. It is
		/// created in OnStartup and IsLastProcess and disposed through Root.OnExit.
		/// </summary>
		private Mutex lastProcessMutex;

		/// <summary>
		/// Runs before InitializeComponent. A plugin veto returns early and skips all later setup,
		/// including the exception handler and software-only rendering.
		/// </summary>
		public App()
		{
			//////////////////////
			/// 旧定数をここで置き換え
			//////////////////////
			Constant.AppUri = new Uri(
				$"pack://application:,,,/{Assembly.GetExecutingAssembly().FullName.Split(",".ToCharArray()).First()};component",
				UriKind.Absolute);
			Constant.AppPath = Path.GetDirectoryName(
				Assembly.GetExecutingAssembly().Location);
			Constant.AppName = Path.GetFileNameWithoutExtension(
				Assembly.GetExecutingAssembly().Location);
			Constant.AppVersion = FileVersionInfo.GetVersionInfo(
				Assembly.GetExecutingAssembly().Location);
			Constant.AppUserDataPath =
				Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					Constant.AppUserDataSubFolder);
			AlriDex.WPF.DocumentManager.SetFilePaths(Path.Combine(Constant.AppPath, Constant.MasterFileName), Path.Combine(Constant.AppUserDataPath, Constant.UserMasterFileName), Path.Combine(Constant.AppUserDataPath, Constant.SettingsFileName));

			if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), this)) { return; }

			//ログフォルダの設定
			CustomLogManager.SetLoggerProvider(new Model.Logging.Log4Net.Log4NetLoggerProvider(Root.LogsDirPath, AlriDex.Common.Logging.Microsoft.Extensions.Logging.LogLevel.Trace));
			// Order matters here: the log4net provider, writing under Root.LogsDirPath at Trace
			// level, is registered before the first logger is requested.
			var logger = CustomLogManager.GetLogger("BrarerexAL.log");

			//プラグイン
			string pluginPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugin");
			// Plugins load from the Plugin folder beside the executable. The CanExecute check that
			// follows runs after loading, so the loaded plugins can also veto startup; the earlier
			// check ran before any plugin was loaded.
			PluginManager.Get("").LoadPluginAssemblyInDirectory(pluginPath);
			logger.LogDebug("プラグインDllをロードしました。");

			//プラグイン
			if (!PluginManager.Get("").CallCanExecute(MethodBase.GetCurrentMethod(), this)) { return; }
			PluginManager.Current.CallMethod("PluginLoaded", this);

			//プレゼン
			Belnedex.Brarerex.AcLoad7.Presentation.PresentationUtility.App = this;

			//例外ハンドラ登録
			this.DispatcherUnhandledException -= App_DispatcherUnhandledException;
			// Removing the handler before adding it keeps it from being attached twice.
			this.DispatcherUnhandledException += App_DispatcherUnhandledException;

			//ハードウェアアクセラレーションを無効化
			RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

			logger.LogDebug("アプリケーションを起動しました。");
		}



		/// <summary>
		/// WPF needs an STA UI thread. Main is written by hand so the constructor's setup runs
		/// before InitializeComponent and Run.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			App app = new App();
			app.InitializeComponent();
			app.Run();
		}

		#region ユーザ記述
		/// <summary>
		/// Reports whether any other process holds the shared last-process mutex. This process
		/// drops its own handle first; otherwise TryOpenExisting would always find it and the
		/// result would always be false. Afterwards the handle is recreated so other instances
		/// still see this one.
		/// </summary>
		public bool IsLastProcess()
		{
			// DepInjection でサービスコンテナを初期化する前に
			// 最終プロセスチェックに使用するMutex を開放しておく
			this.DisposeLastProcessMutex();

			Mutex mutex = null;
			// The result is true when the named mutex does not exist, which means no process has a
			// handle to it open.
			var result = !Mutex.TryOpenExisting("Belnedex.BRAREREX.7.LastProcess", out mutex);
			if (mutex != null)
			{
				// mutex をDisposeだけしてください
				// Releaseしてはいけません
				mutex.Dispose();
			}

			// 基本的にサービスコンテナの初期化後に
			// 最終プロセスチェックを行うため、別のところで最終プロセスのチェックを行う場合はここにて
			// Mutex を再度設定する
			this.CreateLastProcessMutex();
			return result;
		}

		public void CreateLastProcessMutex()
		{
			if (this.lastProcessMutex == null)
			{
				// initiallyOwned is false, so the mutex is never acquired, only kept open. Its
				// existence alone is the signal.
				this.lastProcessMutex = new Mutex(
					false,
					"Belnedex.BRAREREX.7.LastProcess");
			}
		}

		public void DisposeLastProcessMutex()
		{
			if (this.lastProcessMutex != null)
			{
				this.lastProcessMutex.Dispose();
				this.lastProcessMutex = null;
			}
		}
		//20210813懸案事項対応
		private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			// For this one HResult, which the message reports as a clipboard failure, the user
			// only sees a dialog and the error is logged. Any other exception goes to plugins, the
			// log and the support-info service. In both cases e.Handled is set, so the app keeps
			// running.
			if(e.Exception.HResult== -2147221040)
			{
				string message = "クリップボードの操作に失敗しました";
				System.Windows.MessageBox.Show(message, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				Root.logger.LogError(e.Exception, message);
			}
			else
			{
				PluginManager.Current.CallMethod("App_DispatcherUnhandledException", e.Exception);
				Root.logger.LogError(e.Exception, "原因となった例外:\r\n {0}", e.Exception.InnerException?.Message,
							ReflectionUtility.GetCurrentMethodName(1));
				SendSupportInfo(e.Exception);
			}
			e.Handled = true;
		}
		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			AppWindowManager.ShowErrorMessage(e.ExceptionObject as Exception, "申し訳ございません。エラーが発生しました。");
		}
		/// <summary>
		/// A plugin veto skips everything here, including base.OnStartup, the license load and the
		/// mutex. Otherwise plugins are notified both before and after the startup steps.
		/// </summary>
		protected override void OnStartup(StartupEventArgs e)
		{
			if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), this)) { return; }
			PluginManager.Current.CallOnStartup(this, e);

			// StartupUri is assigned after base.OnStartup and is still in time for WPF to open
			// MainWindow as the first window.
			base.OnStartup(e);

			//初期起動ウィンドウ
			StartupUri = new Uri("main/MainWindow.xaml", UriKind.Relative);

			Version appVersion = new Version(System.Windows.Forms.Application.ProductVersion);
			Root._licenseManager = new LicenseManager(
					"",
					LicenseManager.ContractTypes.サブスクリプション契約,
					Constant.ProgramCompanyName,
					Constant.ProgramName,
					"7",
					"",
					"",
					"InstallFolder",
					Constant.AppNumberOfInCompany,
					Constant.AppNumberOfUniversal,
					"");
			// The license loaded here is released in Root.OnExit.
			Root._licenseManager.LoadData();

			// The mutex is created last, so this process counts as running only after licensing
			// has loaded.
			CreateLastProcessMutex();
			PluginManager.Current.CallOnStartuped(this, e);
		}

		protected override void OnExit(ExitEventArgs e)
		{
			Root.OnExit();
			base.OnExit(e);
		}

		protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
		{
			// Logoff or shutdown also releases the license and the mutex. Root.OnExit can safely
			// run again from OnExit, because the mutex field is nulled and release errors are
			// swallowed.
			Root.OnExit();
			base.OnSessionEnding(e);
		}

		public static void BrarerexExceptionAction(Exception ex, string message = "申し訳ございません。予期せぬエラーが発生しました。")
		{
			if (ex == null) { return; }
			System.Windows.MessageBox.Show("関数バージョン" + ex.ToString());
		}

		/// <summary>
		/// Builds an AppInformation from the assembly's version info and the license registry
		/// values, adds the log file path, and hands it to the support service. Missing registry
		/// values come back as null. For the two proxy flags, null or 0 becomes false and any other
		/// number becomes true. Any failure, such as a FileVersion that Version cannot parse, is
		/// swallowed so the exception handler never throws.
		/// </summary>
		public static void SendSupportInfo(Exception ex)
		{
			// 起動中にエクセプションが発生した場合
			var nowAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			var productInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string logFilePath = Path.Combine(Root.LogsDirPath, "BrarerexAL.log");

			try
			{
				AppInformation appInformation = new AppInformation();
				appInformation.WindowHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
				appInformation.Name = productInfo.ProductName;
				//変換後はアラートをだせない
				appInformation.EditionName = null;
				appInformation.Version = new Version(productInfo.FileVersion);
				appInformation.StartupMode = null;
				// Input lock takes priority over data-link mode when both are set.
				if (DataManagementSys.IsInputLock) { appInformation.StartupMode = "B-LOOP"; }
				else if (DataManagementSys.IsDataLinkMode) { appInformation.StartupMode = "DataLink"; }

				appInformation.ProductKey =
					(string)Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "ProductKey", null);
				appInformation.Location = Path.GetDirectoryName(nowAssembly.Location);
				appInformation.UserName =
					(string)Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "UserName", null);
				appInformation.CompanyName =
					(string)Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "CompanyName", null);
				appInformation.InstallCode =
					(string)Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "InstallCode", null);
				appInformation.IsProxyUse =
					(int)(Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "ProxyUse", (int)0) ?? 0) == 0 ? false : true;
				appInformation.IsProxyFromSystemProperty =
					(int)(Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "ProxyFromSystemProperty", (int)0) ?? 0) == 0 ? false : true;
				appInformation.ProxyAddress =
					(string)Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "ProxyAddress", null);
				appInformation.ProxyUserID =
					(string)Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "ProxyUserID", null);
				appInformation.ProxyUserPassWord =
					(string)Microsoft.Win32.Registry.GetValue(Constant.LicenseRegKey, "ProxyUserPassWord", null);

				appInformation.RevitVersion = null;

				appInformation.LogFilePath = logFilePath;

				appInformation.SetException(ex);
				Services.Start(appInformation);


			}
			catch
			{
			}
		}



		#endregion

	}
}

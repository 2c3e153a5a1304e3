/*
 * Holds process-wide static state: the logger, the license manager, the current main window and
 * the log folder path. It also offers Win32-backed helpers that find another running instance of
 * the same executable and bring a window to the front. Its exit routine, called by App from both
 * OnExit and OnSessionEnding, releases the license and the last-process mutex.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Forms;


namespace Belnedex.Brarerex.AcLoad7
{
	public class Root
	{
		public static AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

		#region DLL

		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
		[DllImport("user32.dll")]
		private static extern bool IsIconic(IntPtr hWnd);
		private const int SW_RESTORE = 9;

		#endregion

		#region プロパティ
		public static string AlmDocumentPath = string.Empty; //Almフォルダパス格納変数
		#endregion



		//ライセンス
		public static LicenseManager _licenseManager = null;

		/// <summary>
		/// ライセンスマネージャ
		/// </summary>
		public static LicenseManager LicenseManager { get { return _licenseManager; } }

		/// <summary>
		/// カレントメインウィンドウ
		/// </summary>
		public static Main.MainWindow CurrentMainWindow { get; set; } = null;

		/// <summary>
		/// ログフォルダパス
		/// </summary>
		public static string LogsDirPath { get { return Path.Combine(Constant.AppUserDataPath, "log"); } }


		/// <summary>
		/// アプリケーションのウィンドウが最小化されていれば元に戻す
		/// </summary>
		/// <param name="hWnd"> アプリケーションのウィンドウハンドル </param>
		public static void WakeupWindow(IntPtr hWnd)
		{
			// A minimized window is restored first so it is visible when it is brought to the
			// foreground.
			if (IsIconic(hWnd))
			{
				ShowWindowAsync(hWnd, SW_RESTORE);
			}

			SetForegroundWindow(hWnd);
		}

		public static List<string> filePath = new List<string>();

		/// <summary>
		/// プロセスチェック（重複チェック）
		/// </summary>
		/// <returns></returns>
		public static Process GetPreviousProcess()
		{
			// When a plugin vetoes the check, a new empty Process is returned instead of null.
			if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod())) { return new Process(); }
			try
			{
				// プロセス一覧を取得
				Process current = Process.GetCurrentProcess();
				// A process counts only if it has the same name and, compared ignoring case, the
				// same executable path, so the same program installed in another folder is not
				// reported. Any exception, for instance while reading MainModule, ends the scan
				// and falls through to null.
				foreach (Process process in Process.GetProcessesByName(current.ProcessName))
				{
					// プロセスIDが同一
					if (process.Id == current.Id)
					{
						// 無視
						continue;
					}

					// プロセスの実行ファイルのパスを、現在のプロセスの実行ファイルのパスと比較して、
					// 同一だったら、すでに起動していると判断して、プロセスを返す
					// ※インストールしているフォルダが違って、同名でプロセス起動されても、
					//   それは かまわないので そのまま
					if (string.Compare(process.MainModule.FileName, current.MainModule.FileName, true) == 0)
					{
						logger.LogDebug("すでにプロセス起動中");
						return process;
					}

				}
			}
			catch (Exception err)
			{
				logger.LogDebug(err.Message + "\r\n 原因となった例外:\r\n {0}", err.InnerException?.Message,
							ReflectionUtility.GetCurrentMethodName(1));
			}

			logger.LogDebug("プロセス起動します");
			return null;
		}

		/// <summary>
		/// プロセスチェック（重複チェック）
		/// </summary>
		/// <returns></returns>
		public static Process[] GetProcessesByWindowTitle(string windowTitle)
		{
			ArrayList processList = new ArrayList();
			// プロセス一覧を取得
			Process current = Process.GetCurrentProcess();
			foreach (Process process in Process.GetProcessesByName(current.ProcessName))
			{
				// プロセスIDが同一
				if (process.Id == current.Id)
				{
					// 無視
					continue;
				}
				// This is a prefix match, so an empty windowTitle matches every other process with
				// this name. When nothing matches, the result is an empty array.
				if (process.MainWindowTitle.StartsWith(windowTitle))
				{
					// すでに起動していると判断して、プロセスを返す
					processList.Add(process);
				}
			}

			return (Process[])processList.ToArray(typeof(Process));
		}


		/// <summary>
		/// 全ての終了を捕捉してライセンス をリリース
		/// </summary>
		public static void OnExit()
		{
			// 終了処理
			try
			{
				// Release failures are swallowed so that the mutex below is still disposed.
				LicenseManager?.ReleaseLicense();
				logger.LogDebug("ライセンス解放");
			}
			catch
			{
			}

			// Application.Current can be null at this point, and the cast assumes it is this App
			// type.
			if (System.Windows.Application.Current != null)
			{
				// Mutex を解放する
				((App)System.Windows.Application.Current).DisposeLastProcessMutex();
			}
		}
	}
}

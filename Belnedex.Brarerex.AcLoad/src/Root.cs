/*
 * Holds process-wide static state (logger, license manager, current main window, file lists) and
 * helpers for finding other running copies of this executable and bringing a window to the front.
 * LogsDirPath depends on Constant.AppUserDataPath, which the App constructor sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Main;

namespace Belnedex.Brarerex.AcLoad
{
    /// <summary>
    /// アプリケーション全体で共有する情報
    /// </summary>
    public class Root
    {
        /// <summary>
        /// The Win32 show command that ShowWindowAsync uses to restore a minimized window.
        /// </summary>
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "IsIconic")]
        private static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// The logger is named after the declaring type, Root.
        /// </summary>
        public static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string AlmDocumentPath = string.Empty;

        public static List<string> filePath = new List<string>();

        public static LicenseManager _licenseManager = null;

        public static MainWindow CurrentMainWindow { get; set; } = null;

        public static LicenseManager LicenseManager
        {
            get
            {
                return _licenseManager;
            }
        }

        /// <summary>
        /// ログの出力フォルダ
        /// </summary>
        public static string LogsDirPath
        {
            get
            {
                // Gives a "log" folder under the per-user data path. App writes its rolling log
                // there.
                return Path.Combine(Constant.AppUserDataPath, "log");
            }
        }

        /// <summary>
        /// 同じ実行ファイルから起動済みのプロセスを取得する
        /// </summary>
        public static Process GetPreviousProcess()
        {
            // When a plugin declines, a new unstarted Process is returned without searching.
            if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod()))
            {
                return new Process();
            }

            try
            {
                Process current = Process.GetCurrentProcess();
                // A match needs the same process name, a different process id and the same
                // executable path, compared case-insensitively. The first match is returned.
                foreach (Process process in Process.GetProcessesByName(current.ProcessName))
                {
                    if (process.Id != current.Id && string.Compare(process.MainModule.FileName, current.MainModule.FileName, true) == 0)
                    {
                        return process;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reading another process's MainModule can throw. Any exception ends the search,
                // is logged at debug level, and null is returned.
                logger.Debug(ex.Message + "\r\n 原因となった例外:\r\n" + ex.InnerException?.Message);
            }

            return null;
        }

        /// <summary>
        /// ウィンドウタイトルが指定の文字列で始まるプロセスを取得する
        /// </summary>
        public static Process[] GetProcessesByWindowTitle(string windowTitle)
        {
            List<Process> processes = new List<Process>();
            Process current = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                // StartsWith is case-sensitive, and an empty title matches every other process of
                // the same name. Unlike GetPreviousProcess, exceptions here are not caught.
                if (process.Id != current.Id && process.MainWindowTitle.StartsWith(windowTitle))
                {
                    processes.Add(process);
                }
            }

            return processes.ToArray();
        }

        /// <summary>
        /// ウィンドウを元に戻して前面に表示する
        /// </summary>
        public static void WakeupWindow(IntPtr hWnd)
        {
            // A minimized window is restored first, and the restore is asynchronous, before it is
            // brought to the foreground.
            if (IsIconic(hWnd))
            {
                ShowWindowAsync(hWnd, SW_RESTORE);
            }

            SetForegroundWindow(hWnd);
        }
    }
}

/*
 * Builds log text: a multi-line block of operating system, runtime and process details, a block of
 * project name, version and build, and one-line templates that follow the text returned by
 * ReflectionUtility.GetCurrentMethodName(2) with a fixed marker for start, end, list selection,
 * tab selection, button press or screen transition. Each template appends string.Format(name,
 * items) only when name is not empty, so name acts as a composite format string whose placeholders
 * are filled from items. The methods only return strings; callers pass them on to a logger.
 */
using System;
using System.Linq;
using System.Text;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using static System.Environment;

namespace AlriDex.Common
{
    /// <summary>
    /// ログの機能を拡張
    /// </summary>
    public static class LogUtility
    {
        /// <summary>
        /// ログで使用するの文字列情報オブジェクトを作成
        /// </summary>
        public static string GetSysmteInfometion()
        {
            // Each AppendLine ends with Environment.NewLine, and the empty AppendLine calls put a
            // blank line between the OS, process and processor groups.
            StringBuilder str = new StringBuilder();
            str.AppendLine("System.Environment Properties");
            str.AppendLine($"OSVersion：{System.Environment.OSVersion.ToString()}");
            str.AppendLine($"Is64BitOperatingSystem：{System.Environment.Is64BitOperatingSystem.ToString()}");
            str.AppendLine($"OSVersion.ServicePack：{System.Environment.OSVersion.ServicePack}");
            str.AppendLine($"OSVersion.Version：{System.Environment.OSVersion.Version?.ToString()}");
            str.AppendLine($"OSVersion.Version.Build：{System.Environment.OSVersion.Version.Build.ToString()}");
            str.AppendLine();
            str.AppendLine($"Is64BitProcess：{System.Environment.Is64BitProcess.ToString()}");
            str.AppendLine($"Version：{System.Environment.Version?.ToString()}");
            // A null argument array becomes an empty string after the label; arguments are joined
            // with single spaces.
            str.AppendLine($"GetCommandLineArgs：{string.Join(" ", System.Environment.GetCommandLineArgs() ?? new string[0])}");
            // WorkingSet is the physical memory mapped to the process, in bytes.
            str.AppendLine($"WorkingSet={System.Environment.WorkingSet.ToString()}");
            str.AppendLine();

            str.AppendLine($"ProcessorCount:{System.Environment.ProcessorCount.ToString()}");
            str.AppendLine();

            return str.ToString();
        }

        /// <summary>
        /// プロジェクト情報を含む文字列情報オブジェクトを作成
        /// </summary>
        /// <param name="name">プロジェクト名</param>
        /// <param name="version">システムバージョン</param>
        /// <param name="build">システムビルド番号</param>
        public static string GetProjectInfometion(string name,string version="",string build="")
        {
            StringBuilder str = new StringBuilder();
            
            str.AppendLine("System：" + name);
            // Version and Build lines are left out when null or empty. Example:
            // GetProjectInfometion("App", "1.2") yields "System：App", "Version：1.2" and a trailing
            // blank line, with no Build line.
            if(!string.IsNullOrEmpty(version)) str.AppendLine("Version：" + version);
            if(!string.IsNullOrEmpty(build)) str.AppendLine("Build：" + build);
            str.AppendLine();

            return str.ToString();
        }

        /// <summary>
        /// *******start_ログテンプレート********
        /// </summary>
        public static string GetStartLog(string name = "", params object[] items)
        {
            // Example: GetStartLog("id={0}", 5) returns the method text followed by " 開始 id=5";
            // with no name only the marker follows. A name with more placeholders than items makes
            // string.Format throw FormatException.
            string log = ReflectionUtility.GetCurrentMethodName(2) + " 開始";
            if (!string.IsNullOrEmpty(name)) { log += " " + string.Format(name, items); };
            return log;
        }

        /// <summary>
        /// *******end_ログテンプレート********
        /// </summary>
        /// <param name="name">メソッド名</param>
        /// <param name="items">出力値等</param>
        /// <returns></returns>
        public static string GetEndLog(string name = "",params object[] items)
        {
            // Same layout as GetStartLog, with the end marker instead of the start marker.
            string log = ReflectionUtility.GetCurrentMethodName(2) + " 終了";
            if (!string.IsNullOrEmpty(name)) { log += " "+ string.Format(name, items); };
            return log;
        }
        /// <summary>
        /// コンボボックスログテンプレート
        /// </summary>
        /// <param name="name">メソッド名</param>
        /// <param name="items">出力値等</param>
        /// <returns></returns>
        public static string GetSelectionListLog(string name = "", params object[] items)
        {
            string log = ReflectionUtility.GetCurrentMethodName(2) + " [選択されたリスト]:";
            // The selection and button templates put a space between the colon marker and the
            // formatted text.
            if (!string.IsNullOrEmpty(name)) { log += " "+ string.Format(name, items); };
            return log;
        }
        /// <summary>
        /// タブログテンプレート
        /// </summary>
        /// <param name="name">メソッド名</param>
        /// <param name="items">出力値等</param>
        /// <returns></returns>
        public static string GetSelectionTabLog(string name = "", params object[] items)
        {
            string log = ReflectionUtility.GetCurrentMethodName(2) + " [選択されたタブ]:";
            if (!string.IsNullOrEmpty(name)) { log += " "+ string.Format(name, items); };
            return log;
        }
        /// <summary>
        /// ボタンログテンプレート
        /// </summary>
        /// <param name="name">メソッド名</param>
        /// <param name="items">出力値等</param>
        /// <returns></returns>
        public static string GetButtonLog(string name = "", params object[] items)
        {
            string log = ReflectionUtility.GetCurrentMethodName(2) + " [押下されたボタン]:";
            if (!string.IsNullOrEmpty(name)) { log += " "+ string.Format(name, items); };
            return log;
        }
        /// <summary>
        /// 遷移先判定ログテンプレート
        /// </summary>
        /// <param name="name">メソッド名</param>
        /// <param name="items">出力値等</param>
        /// <returns></returns>
        public static string GetTransitionToLog(string name = "", params object[] items)
        {
            string log = ReflectionUtility.GetCurrentMethodName(2) + " [画面遷移]→";
            // No space is inserted here: GetTransitionToLog("Menu") ends with "[画面遷移]→Menu", and
            // an empty name leaves the arrow at the end.
            if (!string.IsNullOrEmpty(name)) { log += string.Format(name, items); };
            return log;
        }
        /// <summary>
        /// 遷移元判定ログテンプレート
        /// </summary>
        /// <param name="name">メソッド名</param>
        /// <param name="items">出力値等</param>
        /// <returns></returns>
        public static string GetTransitionFromLog(string name = "", params object[] items)
        {
            string log = ReflectionUtility.GetCurrentMethodName(2) + " [画面遷移]";
            // The arrow is added only with a name and after it: GetTransitionFromLog("Menu") ends
            // with "[画面遷移]Menu→", while an empty name leaves no arrow.
            if (!string.IsNullOrEmpty(name)) { log += string.Format(name, items) + "→"; };
            return log;
        }
    }
}

/*
 * Static file and folder helpers that report failures through a shared logger rather than throwing
 * where they can. ShowDialog turns any exception into a null result plus the exception,
 * DeleteDirectory skips missing folders and logs only IO and access errors, and
 * GetTempDirectryPath keeps picking random names under the temp folder until one is unused, then
 * creates it.
 */
using System;
using System.IO;
using System.Reflection;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace AlriDex.Common
{
    /// <summary>
    /// ファイル・フォルダ操作のユーティリティ
    /// </summary>
    public static class FileTools
    {
        /// <summary>
        /// ロガー
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// ファイルダイアログを表示する
        /// </summary>
        /// <param name="dialog">ファイルダイアログ</param>
        /// <param name="exception">ダイアログを表示できなかった場合の例外(表示できた場合はnull)</param>
        /// <returns>ダイアログの結果(表示できなかった場合はnull)</returns>
        public static bool? ShowDialog(Microsoft.Win32.FileDialog dialog, out Exception exception)
        {
            // Assigned before the try so the out parameter is set on both the success path and the
            // failure path.
            exception = null;
            try
            {
                return dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                exception = ex;
                logger.LogError(ex, "ShowDialog");
                // Callers tell a failure from a cancelled dialog by this null result together with
                // a non-null exception.
                return null;
            }
        }

        /// <summary>
        /// 一時フォルダの下に新しい空のフォルダを作成し、そのパスを返す
        /// </summary>
        /// <returns>作成したフォルダのパス</returns>
        public static string GetTempDirectryPath()
        {
            string path;
            do
            {
                // A new random name is drawn on each pass; the loop repeats while either a folder
                // or a file already has that name.
                path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }
            while (Directory.Exists(path) || File.Exists(path));

            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// フォルダを削除する(存在しない場合は何もしない)
        /// </summary>
        /// <param name="path">フォルダパス</param>
        /// <param name="recursive">サブフォルダ・ファイルも削除する</param>
        public static void DeleteDirectory(string path, bool recursive)
        {
            // A null, empty or already missing path returns quietly, so deleting the same folder
            // twice is harmless.
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) { return; }
            try
            {
                Directory.Delete(path, recursive);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Only IO and access errors are logged and swallowed; any other exception, such as
                // an invalid path, reaches the caller.
                logger.LogError(ex, "DeleteDirectory:{0}", path);
            }
        }

        /// <summary>
        /// フォルダを作成する(既に存在する場合は何もしない)
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}

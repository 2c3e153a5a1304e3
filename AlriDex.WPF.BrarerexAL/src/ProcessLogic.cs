/*
 * Opens a file or URL with its associated program through the Windows shell, and turns any failure
 * into a logged error and a null result.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace AlriDex.WPF
{
    /// <summary>
    /// プロセス関連の処理
    /// </summary>
    public static class ProcessLogic
    {
        /// <summary>
        /// The logger is named after the declaring type, which is found by reflection.
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// ファイル・URLを関連付けられたアプリケーションで開く
        /// </summary>
        /// <param name="fileName">ファイルパスまたはURL</param>
        /// <returns>起動したプロセス(起動できなかった場合、既存のプロセスで開かれた場合はnull)</returns>
        public static Process RunApplication(string fileName)
        {
            try
            {
                // UseShellExecute is needed so the shell picks the associated program; without it,
                // a document path or URL would be started as an executable.
                return Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "RunApplication:{0}", fileName);
                return null;
            }
        }
    }
}

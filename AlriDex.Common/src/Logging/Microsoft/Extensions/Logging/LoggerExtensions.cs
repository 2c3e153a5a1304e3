using System;

namespace AlriDex.Common.Logging.Microsoft.Extensions.Logging
{
    /// <summary>
    /// ILogger 拡張メソッド
    /// </summary>
    public static class LoggerExtensions
    {
        /// <summary>
        /// Debug ログ出力
        /// </summary>
        public static void LogDebug(this ILogger logger, string message, params object[] args)
        {
            Log(logger, LogLevel.Debug, null, message, args);
        }

        /// <summary>
        /// Information ログ出力
        /// </summary>
        public static void LogInformation(this ILogger logger, string message, params object[] args)
        {
            Log(logger, LogLevel.Information, null, message, args);
        }

        /// <summary>
        /// Warning ログ出力
        /// </summary>
        public static void LogWarning(this ILogger logger, string message, params object[] args)
        {
            Log(logger, LogLevel.Warning, null, message, args);
        }

        /// <summary>
        /// Error ログ出力
        /// </summary>
        public static void LogError(this ILogger logger, Exception exception, string message, params object[] args)
        {
            Log(logger, LogLevel.Error, exception, message, args);
        }

        /// <summary>
        /// 書式 {0}… に引数を埋めて出力する。引数が無ければメッセージをそのまま出力する。
        /// </summary>
        private static void Log(ILogger logger, LogLevel logLevel, Exception exception, string message, object[] args)
        {
            if (logger == null) { throw new ArgumentNullException(nameof(logger)); }

            // The text is built only when the logger formats it, i.e. after its level check.
            logger.Log(logLevel, 0, args, exception,
                (a, e) => (a == null || a.Length == 0) ? message : string.Format(message, a));
        }
    }
}

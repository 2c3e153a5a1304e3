/*
 * Creates the Log4NetLogger instances that the logging framework hands out, and points log4net's
 * size-rolling file appender at a chosen folder. The static constructor configures log4net once
 * from Log4net.Config.xml in the working directory, before any instance exists. The instance
 * constructor then retargets the appender. CreateLogger caches one logger per category name, and
 * all of them share the provider's minimum level.
 */
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

namespace Belnedex.Brarerex.AcLoad7.Model.Logging.Log4Net
{
    /// <summary>
    /// LoggerProviderクラス
    /// </summary>
    public class Log4NetLoggerProvider : ILoggerProvider
    {
        #region Public
        /// <summary>デフォルトのロガー名</summary>
        private static readonly string _defaultLoggerName = "BrarerexAL.log";
        #endregion Public

        #region private
        /// <summary>LogLevel</summary>
        private LogLevel _minimumLogLevel;

        /// <summary>ロガー情報</summary>
        private ConcurrentDictionary<string, ILogger> _logDictionary = new ConcurrentDictionary<string, ILogger>();
        #endregion private

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        static Log4NetLoggerProvider()
        {
            // This runs once per process, before the class is first used, so the appender lookup
            // in the instance constructor sees the configured root appenders.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("Log4net.Config.xml"));
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="outputFileDirectory">ログ出力先</param>
        /// <param name="minummLogLevel">ログレベル</param>
        public Log4NetLoggerProvider(string outputFileDirectory, LogLevel minummLogLevel)
        {
            // ファイル名を変更するように修正
            var repository = ((log4net.Core.ILoggerWrapper)log4net.LogManager.GetLogger(_defaultLoggerName)).Logger.Repository as log4net.Repository.Hierarchy.Hierarchy;
            // Without the XML config (none in the working directory) there is no such appender,
            // and the log file is left as it is.
            log4net.Appender.FileAppender fileAppender = repository.Root.GetAppender("RollingFileAppender_Size") as log4net.Appender.FileAppender;
            if (fileAppender != null)
            {
                var fileName = fileAppender.File; // 取得
                // Only the folder changes and the file name stays the same. ActivateOptions must
                // follow so that the appender reopens its file at the new path.
                fileAppender.File = Path.Combine(outputFileDirectory, _defaultLoggerName);

                fileAppender.ActivateOptions();
            }

            this._minimumLogLevel = minummLogLevel;
        }

        #endregion Constructor

        #region interface of ILoggerProvider
        /// <summary>
        /// ロガー作成
        /// </summary>
        /// <param name="categoryName">categoryName</param>
        /// <returns>ILogger</returns>
        public ILogger CreateLogger(string categoryName)
        {
            // A category name that Type.GetType can resolve gets a logger named after that type.
            // Any other string is used as the logger name as it stands.
            Type type = Type.GetType(categoryName);
            if (type != null)
            {
                // GetOrAdd builds a new logger on every call. For a repeated name the cached
                // logger is returned and the new one is dropped.
                return _logDictionary.GetOrAdd(categoryName, new Log4NetLogger(type, this._minimumLogLevel));
            }
            else
            {
                return _logDictionary.GetOrAdd(categoryName, new Log4NetLogger(categoryName, this._minimumLogLevel));
            }
        }

        #endregion interface of ILoggerProvider

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
        }
    }
}

/*
 * Adapts a log4net logger to the ILogger interface. Each instance wraps one log4net logger, looked
 * up by name or by type, and filters messages by a minimum level fixed at construction. IsEnabled
 * first applies that minimum and then asks log4net whether the matching level is on. Log calls
 * IsEnabled before formatting, so the formatter never runs for a disabled message. Each enabled
 * message is written to the console as well as to log4net.
 */
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;

namespace Belnedex.Brarerex.AcLoad7.Model.Logging.Log4Net
{
    /// <summary>
    /// ロガークラス
    /// </summary>
    public class Log4NetLogger : ILogger
    {
        /// <summary>ILog</summary>
        private readonly log4net.ILog _logger;

        /// <summary>LogLevel</summary>
        private LogLevel _minimumLogLevel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="typeStr">typeStr</param>
        /// <param name="minimumLogLevel">minimumLogLevel</param>
        public Log4NetLogger(string typeStr, LogLevel minimumLogLevel)
        {
            this._logger = log4net.LogManager.GetLogger(typeStr);
            this._minimumLogLevel = minimumLogLevel;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type">type</param>
        /// <param name="minimumLogLevel">minimumLogLevel</param>
        public Log4NetLogger(Type type, LogLevel minimumLogLevel)
        {
            this._logger = log4net.LogManager.GetLogger(type);
            this._minimumLogLevel = minimumLogLevel;
        }

        /// <summary>
        /// BeginScope
        /// </summary>
        /// <typeparam name="TState">TState</typeparam>
        /// <param name="state">state</param>
        /// <returns>IDisposable</returns>
        public IDisposable BeginScope<TState>(TState state) where TState : struct
        {
            // No scope object is created, and callers get null back.
            return null;
        }

        /// <summary>
        /// IsEnabled
        /// </summary>
        /// <param name="logLevel">LogLevel</param>
        /// <returns>bool</returns>
        public bool IsEnabled(LogLevel logLevel)
        {
            // The local minimum is checked first, using the numeric order of LogLevel. A level
            // below it returns false even when log4net would accept it.
            if (logLevel < this._minimumLogLevel)
            {
                return false;
            }

            switch (logLevel)
            {
                // log4net has no trace level, so Trace is checked against the debug switch, the
                // same as Debug.
                case LogLevel.Trace:
                    return this._logger.IsDebugEnabled;
                case LogLevel.Debug:
                    return this._logger.IsDebugEnabled;
                case LogLevel.Information:
                    return this._logger.IsInfoEnabled;
                case LogLevel.Warning:
                    return this._logger.IsWarnEnabled;
                case LogLevel.Error:
                    return this._logger.IsErrorEnabled;
                case LogLevel.Critical:
                    return this._logger.IsFatalEnabled;
                // None is never logged, and any value outside the listed members throws.
                case LogLevel.None:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }

        /// <summary>
        /// Log
        /// </summary>
        /// <typeparam name="TState">TState</typeparam>
        /// <param name="logLevel">LogLevel</param>
        /// <param name="eventId">eventId</param>
        /// <param name="state">state</param>
        /// <param name="exception">exception</param>
        /// <param name="formatter">formatter</param>
        public void Log<TState>(LogLevel logLevel, int eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!this.IsEnabled(logLevel))
            {
                return;
            }

            // The formatter is called only after the level check, and its output goes to the
            // console before it goes to log4net.
            var message = formatter(state, exception);
            Console.WriteLine(message);

            switch (logLevel)
            {
                // Trace and Debug both go to log4net's Debug. Only Error and Critical pass the
                // exception on to log4net; the lower levels log the message alone.
                case LogLevel.Trace:
                case LogLevel.Debug:
                    this._logger.Debug(message);
                    break;
                case LogLevel.Information:
                    this._logger.Info(message);
                    break;
                case LogLevel.Warning:
                    this._logger.Warn(message);
                    break;
                case LogLevel.Error:
                    this._logger.Error(message, exception);
                    break;
                case LogLevel.Critical:
                    this._logger.Fatal(message, exception);
                    break;
                default:
                    this._logger.Warn(string.Format("Unknown log level {0}, logging as Info.", logLevel));
                    this._logger.Info(message);
                    break;
            }
        }
    }
}

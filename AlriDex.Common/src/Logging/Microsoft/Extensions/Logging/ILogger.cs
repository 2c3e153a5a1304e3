using System;

namespace AlriDex.Common.Logging.Microsoft.Extensions.Logging
{
    /// <summary>
    /// ロガー
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// スコープ開始
        /// </summary>
        IDisposable BeginScope<TState>(TState state) where TState : struct;

        /// <summary>
        /// 指定レベルが出力対象かどうか
        /// </summary>
        bool IsEnabled(LogLevel logLevel);

        /// <summary>
        /// ログ出力
        /// </summary>
        void Log<TState>(LogLevel logLevel, int eventId, TState state, Exception exception, Func<TState, Exception, string> formatter);
    }
}

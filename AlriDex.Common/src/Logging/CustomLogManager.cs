using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;

namespace AlriDex.Common.Logging
{
    /// <summary>
    /// ロガー管理クラス
    /// </summary>
    public static class CustomLogManager
    {
        /// <summary>
        /// 現在のロガー生成元
        /// </summary>
        private static volatile ILoggerProvider provider;

        /// <summary>
        /// ロガー生成元を設定する
        /// </summary>
        /// <param name="loggerProvider">ロガー生成元</param>
        public static void SetLoggerProvider(ILoggerProvider loggerProvider)
        {
            provider = loggerProvider;
        }

        /// <summary>
        /// ロガーを取得する
        /// </summary>
        /// <param name="name">ロガー名</param>
        /// <returns>ロガー</returns>
        public static ILogger GetLogger(string name)
        {
            // Loggers are taken in static initialisers before a provider is set, so the logger
            // handed out asks the current provider on each call; until one is set it writes nothing.
            return new ProviderLogger(name);
        }

        /// <summary>
        /// 現在のロガー生成元へ委譲するロガー
        /// </summary>
        private sealed class ProviderLogger : ILogger
        {
            private readonly string name;

            private ILoggerProvider createdBy;

            private ILogger inner;

            public ProviderLogger(string name)
            {
                this.name = name;
            }

            private ILogger Current
            {
                get
                {
                    var p = provider;
                    if (p == null) { return null; }
                    lock (this)
                    {
                        if (!ReferenceEquals(p, createdBy))
                        {
                            inner = p.CreateLogger(name);
                            createdBy = p;
                        }
                        return inner;
                    }
                }
            }

            public IDisposable BeginScope<TState>(TState state) where TState : struct
            {
                return Current?.BeginScope(state);
            }

            public bool IsEnabled(LogLevel logLevel)
            {
                var logger = Current;
                return logger != null && logger.IsEnabled(logLevel);
            }

            public void Log<TState>(LogLevel logLevel, int eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                Current?.Log(logLevel, eventId, state, exception, formatter);
            }
        }
    }
}

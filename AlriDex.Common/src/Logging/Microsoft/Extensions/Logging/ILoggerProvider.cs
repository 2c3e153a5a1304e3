using System;

namespace AlriDex.Common.Logging.Microsoft.Extensions.Logging
{
    /// <summary>
    /// ロガー生成
    /// </summary>
    public interface ILoggerProvider : IDisposable
    {
        /// <summary>
        /// ロガー作成
        /// </summary>
        ILogger CreateLogger(string categoryName);
    }
}

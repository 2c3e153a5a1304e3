/*
 * Severity levels in rising order, from Trace 0 to Critical 5, with None 6 the highest value.
 */
namespace AlriDex.Common.Logging.Microsoft.Extensions.Logging
{
    /// <summary>
    /// ログレベル（低い順）
    /// </summary>
    public enum LogLevel
    {
        Trace = 0,
        Debug = 1,
        Information = 2,
        Warning = 3,
        Error = 4,
        Critical = 5,
        None = 6,
    }
}

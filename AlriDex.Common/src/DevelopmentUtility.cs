/*
 * Development helpers that compare two objects property by property and log lap and running times.
 * The comparison reflects over public instance properties and logs per-property failures through
 * ExceptionUtility.DebugException, so one unreadable property does not stop the rest. The timing
 * helpers share one static Stopwatch and running total across all callers: RestartRap zeroes the
 * total and starts the watch, and each WatchRapAndTotal logs the lap since the previous call along
 * with the total.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace AlriDex.Common
{
    /// <summary>
    /// 開発用ユーティリティクラス
    /// </summary>
    public static class DevelopmentUtility
    {
        #region ロガー

        /// <summary>
        /// ロガー
        /// </summary>
        private static ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        #endregion

        /// <summary>
        /// プロパティの差分を取得
        /// </summary>
        /// <param name="value1">比較対象1</param>
        /// <param name="value2">比較対象2</param>
        /// <returns>プロパティ名の差分群</returns>
        public static List<Tuple<string, object, object>> GetDifferentValueProperty(object value1, object value2)
        {
            var returnValue = new List<Tuple<string, object, object>>();
            // Null on either side, or both arguments being the same reference, yields an empty
            // list without any reflection.
            if (value1 == null || value2 == null || value1 == value2) { return returnValue; }

            var type1 = value1.GetType();
            var type2 = value2.GetType();
            var propertyInfos = type1.GetMembers(BindingFlags.Instance | BindingFlags.Public);
            // Only property names present on both types are compared, so the two objects may be of
            // different types; a property found only on value2 is ignored.
            var type2MemberNames = type2.GetMembers(BindingFlags.Instance | BindingFlags.Public).Where(m => m.MemberType == MemberTypes.Property).Select(m => m.Name).ToList();
            foreach (var propertyInfo in propertyInfos.Where(m => m.MemberType == MemberTypes.Property))
            {
                if (type2MemberNames.Contains(propertyInfo.Name) == false) { continue; }

                try
                {
                    var obj1Value = type1.GetProperty(propertyInfo.Name).GetValue(value1, null);
                    var obj2Value = type2.GetProperty(propertyInfo.Name).GetValue(value2, null);
                    // A tuple of name, first value and second value is recorded when the first is
                    // null and the second is not, or when the first is non-null and its Equals
                    // rejects the second. Two nulls count as equal.
                    if ((obj1Value == null && obj2Value != null) || obj1Value != null && obj1Value.Equals(obj2Value) == false)
                    {
                        returnValue.Add(new Tuple<string, object, object>(propertyInfo.Name, obj1Value, obj2Value));
                    }
                }
                catch (Exception ex)
                {
                    // Indexers and ambiguous names make GetProperty or GetValue throw. The
                    // exception is logged and that property is skipped.
                    ExceptionUtility.DebugException(ex);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// プロパティの差分情報を取得
        /// </summary>
        /// <param name="value1">比較対象1</param>
        /// <param name="value2">比較対象2</param>
        /// <returns>プロパティ名の差分情報</returns>
        public static string GetDifferentValuePropertyInfo(object value1, object value2, string format = "{0,10}:{1,10} - {2,10}\r\n")
        {
            try
            {
                var sb = new StringBuilder();
                // Each difference becomes one line. The default format right-aligns name, first
                // and second values in 10-character columns, separated by ':' and ' - '. A bad
                // custom format throws, and the method then returns an empty string.
                GetDifferentValueProperty(value1, value2).ForEach(tuple => { sb.AppendFormat(format, tuple.Item1, tuple.Item2, tuple.Item3); });
                return sb.ToString();
            }
            catch (Exception ex)
            {
                ExceptionUtility.DebugException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 処理時間を計測（ミリ秒）
        /// </summary>
        /// <param name="action">処理内容</param>
        [Obsolete("Stopwatchによる計測に変更しました。WatchStopWatchロギング実施かつFWからの削除を検討してください。")]
        public static Stopwatch WatchElapsedMilliseconds(Action action)
        {
            return WatchElapsedMilliseconds(null, action);
        }

        /// <summary>
        /// 処理時間を計測（ミリ秒）
        /// </summary>
        /// <param name="msg">表示メッセージ</param>  
        /// <param name="action">処理内容</param>
        [Obsolete("Stopwatchによる計測に変更しました。WatchStopWatchロギング実施かつFWからの削除を検討してください。")]
        public static Stopwatch WatchElapsedMilliseconds(string msg, Action action)
        {
            if (action == null) { return null; }

            // Runs the action synchronously and returns null; no timing is taken.
            action.Invoke();

            return null;
        }

        /// <summary>
        /// RapTotalを追加
        /// </summary>
        /// <param name="msg">表示メッセージ</param> 
        public static void WatchRapAndTotal(string msg = null)
        {
            // Stopping the watch and adding ElapsedMilliseconds before Restart makes each lap
            // count once in the total. After RestartRap, 120 ms of work logs 120 and 120, and 30
            // ms more logs 30 and 150. If nothing has started the watch yet, the first call logs
            // 0.
            RapSw.Stop();
            RapTotalTime += RapSw.ElapsedMilliseconds;
            var methodName = ReflectionUtility.GetCurrentMethodName(2);
            logger.LogDebug("{0}：処理終了：経過時間(ms)\t{1}\t合計時間\t{2}",
              msg ?? methodName, RapSw.ElapsedMilliseconds, RapTotalTime);

            RapSw.Restart();
        }
        /// <summary>
        /// ラップタイム初期化
        /// </summary>
        public static void RestartRap()
        {
            RapTotalTime = 0;
            RapSw.Restart();
        }

        public static Stopwatch RapSw { get; set; } = new Stopwatch();
        public static long RapTotalTime { get; set; } = 0;
    }
}

/*
 * Hooks .NET events by name with Reactive Extensions, driven by an EventDefinition. AddEvent
 * builds a filter, throttle and synchronization-context pipeline, subscribes the handler, and
 * stores the subscription in the definition. The two Assignable helpers choose definitions whose
 * TargetType matches the object's runtime type and pass them to AddEvent. Disposing the returned
 * IDisposable detaches the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System.Reflection;

namespace AlriDex.Common
{
    /// <summary>
    /// イベント関連ユーティリティ
    /// </summary>
    public static class EventUtility
    {
        #region ロガー

        /// <summary>
        /// ロガー
        /// </summary>
        private static ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        #endregion

        /// <summary>
        /// イベントを追加し、イベント発生時の処理を設定する
        /// </summary>
        /// <param name="value">対象オブジェクト</param>
        /// <param name="definition">イベント定義</param>
        public static IDisposable AddEvent(this object value, EventDefinition definition)
        {
            try
            {
                if (definition == null) { return null; }

                // FromEventPattern finds the event by name through reflection. An unknown name or
                // a null target throws, which the catch logs and turns into a null return.
                var eventStream = Observable.FromEventPattern(value, definition.EventName); // イベントストリーム化

                // 任意の条件にマッチした場合
                if (definition.ExecuteCondition != null)
                {
                    eventStream = eventStream.Where(ep => definition.ExecuteCondition.Invoke(ep.Sender, ep.EventArgs));
                }

                // 前回のイベント処理からThrottleDueの時間をかけて条件のチェックを行う
                if (definition.ThrottleDueMilliseconds.HasValue == true)
                {
                    // The filter runs before Throttle, so only matching events restart the quiet
                    // period. With 300 ms, matching events at 0, 100 and 200 ms produce one call,
                    // about 300 ms after the last one, carrying the third event.
                    eventStream = eventStream.Throttle(TimeSpan.FromMilliseconds(definition.ThrottleDueMilliseconds.Value));
                }

                // UIスレッド実行のための準備
                if (System.Threading.SynchronizationContext.Current != null)
                {
                    // The context is captured when AddEvent runs, so a call made from a UI thread
                    // delivers the handler on that thread.
                    eventStream = eventStream.ObserveOn(System.Threading.SynchronizationContext.Current);
                }
                // SubscribeResult holds only the latest subscription, so a definition reused for
                // several objects keeps just the last one.
                definition.SubscribeResult = eventStream.Subscribe(
                    ep =>
                    {
                        logger.LogDebug("sender:{0,-20} EventName:{1,-20} ExecuteAction:{2,-20} Due(ms):{3,-4}",
                        ep.Sender, definition.EventName, definition.ExecuteAction?.Method.Name, definition.ThrottleDueMilliseconds);
                        definition.ExecuteAction?.Invoke(ep.Sender, ep.EventArgs);
                    }
                );
                return definition.SubscribeResult;
            }
            catch (Exception ex)
            {
                ExceptionUtility.DebugException(ex);
                return null;
            }
        }

        /// <summary>
        /// Sender(引数Obj)の型から紐づく最初のevent定義を取得するをevent追加
        /// </summary>
        /// <param name="value"></param>
        /// <param name="definitions"></param>
        /// <param name="ignoreTypes">無視する型</param>
        /// <returns></returns>
        public static IDisposable AddFirstAssignableEvent(object value, List<EventDefinition> definitions, List<Type> ignoreTypes = null)
        {
            if (value == null || definitions == null) { return null; }
            if (ignoreTypes != null && ignoreTypes.Exists(t => t.IsAssignableFrom(value.GetType()))) { return null; }

            // Definitions are tried in list order, and the first whose TargetType accepts the
            // runtime type wins; when none match, AddEvent receives null and returns null.
            return AddEvent(value, definitions.Where(en => en.TargetType.IsAssignableFrom(value.GetType())).FirstOrDefault());
        }

        /// <summary>
        /// Sender(引数Obj)の型から紐づく全てのevent定義を取得するをevent追加
        /// </summary>
        /// <param name="value"></param>
        /// <param name="definitions"></param>
        /// <returns></returns>
        public static IEnumerable<IDisposable> AddAllAssignableEvent(object value, List<EventDefinition> definitions)
        {
            // ToList subscribes every match immediately rather than on enumeration. An entry is
            // null where AddEvent failed.
            return definitions.Where(en => en.GetType() == value.GetType() || en.TargetType.IsAssignableFrom(value.GetType())).Select(watchEvent => EventUtility.AddEvent(value, watchEvent)).ToList();
        }
    }

}

/*
 * Settings that EventUtility reads: the event name to hook, the target type used for matching, an
 * optional filter and throttle, the handler, and the resulting subscription.
 */
using System;

namespace AlriDex.Common
{
    public class EventDefinition
    {
        public Type TargetType { get; set; }

        public string EventName { get; set; }

        public int? ThrottleDueMilliseconds { get; set; }

        public Action<object, object> ExecuteAction { get; set; }

        public Func<object, object, bool> ExecuteCondition { get; set; }

        public IDisposable SubscribeResult { get; set; }
    }
}

/*
 * Debounces actions on the WPF dispatcher: each call schedules a delegate to run once after a
 * delay, and calling again with an equal delegate before it fires restarts the wait on the same
 * timer. Both overloads share one static, unsynchronized dictionary of pending timers, and
 * DispatcherTimer binds to the calling thread's dispatcher, so calls belong on one UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace C1.WPF
{
    internal static class DelayHelper
    {
        /// <summary>
        /// Keys use delegate equality, same target and method, so a fresh closure over a different
        /// target gets its own timer.
        /// </summary>
        private static Dictionary<object, DispatcherTimer> _timers = new Dictionary<object, DispatcherTimer>();

        internal static void ExecuteDelayed(Action method)
        {
            ExecuteDelayed(method, new TimeSpan(0, 0, 1)); // 1 second by default
        }

        internal static void ExecuteDelayed(Action method, TimeSpan delay)
        {
            DispatcherTimer timer;
            if (!_timers.TryGetValue(method, out timer))
            {
                timer = new DispatcherTimer();
                timer.Tick += new EventHandler((s, e) =>
                {
                    timer.Stop();
                    method.Invoke();
                    _timers.Remove(method);
                });
                _timers.Add(method, timer);
            }
            else
            {
                // Example: with a 300 ms delay, calls at 0 and 200 ms give a single run at about
                // 500 ms.
                if (timer.IsEnabled)
                    timer.Stop();
            }
            timer.Interval = delay;
            timer.Start();
        }

        internal static void ExecuteDelayed<T>(Action<T> method, TimeSpan delay, T parameter)
        {
            DispatcherTimer timer;
            // Equal Action<T> delegates share one timer. The parameter is kept on the timer, so
            // later calls restart the wait and replace the argument.
            if (!_timers.TryGetValue(method, out timer))
            {
                timer = new DispatcherTimer();
                timer.Tick += new EventHandler((s, e) =>
                {
                    timer.Stop();
                    method.Invoke((T)timer.Tag);
                    _timers.Remove(method);
                });
                _timers.Add(method, timer);
            }
            else
            {
                if (timer.IsEnabled)
                    timer.Stop();
            }
            timer.Interval = delay;
            timer.Tag = parameter;
            timer.Start();
        }
    }
}

/*
 * Derives from DispatcherTimer without adding members, so its ticks run on the dispatcher's
 * thread.
 */
using System.Windows.Threading;

namespace C1.Util
{
    public class Timer : DispatcherTimer
    {
        public Timer() { }
    }
}

/*
 * Holds fixed link colors and scroll-bar, smooth-scroll, double-click and auto-search constants as
 * static members that the assembly reads without an instance.
 */
using System.Windows.Media;

namespace C1.WPF
{
    internal class SystemInformation
    {
        public static readonly Color LinkColor = Colors.Blue;
        public static readonly Color VisitedLinkColor = Colors.Purple;

        public const int VerticalScrollBarWidth = 18;
        public const int HorizontalScrollBarHeight = 18;
        public const double SmoothScrollStep = 0.15;
        public const int DoubleClickTime = 400;
        public const double DoubleClickDistance = 4.0;
        public const int AutoSearchResetDelay = 400;
    }
}

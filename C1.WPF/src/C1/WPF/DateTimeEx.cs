/*
 * Extension methods that convert between DateTime and OLE Automation date doubles by calling
 * DateTime.FromOADate and ToOADate.
 */
using System.Windows;

namespace C1.WPF
{
    internal static class DateTimeEx
    {
        public static System.DateTime FromOADate(this double d)
        {
            return System.DateTime.FromOADate(d);
        }

        public static double ToOADate(this System.DateTime date)
        {
            return date.ToOADate();
        }
    }
}

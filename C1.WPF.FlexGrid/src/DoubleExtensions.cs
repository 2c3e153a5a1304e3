/*
 * Treats two doubles as equal when they differ by at most a fixed absolute gap, so 0.1 + 0.2
 * matches 0.3.
 */
using System;

internal static class DoubleExtensions
{
    const double Tolerance = 1e-12;
    public static bool AlmostEquals(this double currentValue, double value)
    {
        return Math.Abs(currentValue - value) <= Tolerance;
    }
}

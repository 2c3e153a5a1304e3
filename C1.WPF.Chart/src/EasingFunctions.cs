/*
 * Maps animation progress t, normally between 0 and 1, to an eased value through one of twenty
 * curves chosen in Ease, and Easing values it does not list return t unchanged. Ease leaves the
 * optional shape parameters of the Back and Elastic curves at their defaults. The InOut forms
 * double t, apply the In shape to the first half and the Out shape to the second, then halve the
 * result, so each one passes 0.5 at t = 0.5.
 */
using System;
using C1.Chart;

/// <summary>
/// Easing functions used by chart animations.
/// </summary>
internal class EasingFunctions
{
    /// <summary>
    /// t1, t3 and t5 end the segments of BounceOut, while t2, t4 and t6 centre the later segments;
    /// n1 = 1 / t1² makes the first parabola reach exactly 1 at t1.
    /// </summary>
    static double t1 = 0.36363636363636365, t2 = 0.5454545454545454, t3 = 0.7272727272727273,
        t4 = 0.8181818181818182, t5 = 0.9090909090909091, t6 = 0.9545454545454546,
        n1 = 1 / t1 / t1;

    public static double Ease(double t, Easing easing)
    {
        switch (easing)
        {
            case Easing.Linear: return Linear(t);
            case Easing.Swing: return Swing(t);
            case Easing.ExpIn: return ExpIn(t);
            case Easing.ExpOut: return ExpOut(t);
            case Easing.ExpInOut: return ExpInOut(t);
            case Easing.BackIn: return BackIn(t);
            case Easing.BackOut: return BackOut(t);
            case Easing.BackInOut: return BackInOut(t);
            case Easing.BounceIn: return BounceIn(t);
            case Easing.BounceOut: return BounceOut(t);
            case Easing.BounceInOut: return BounceInOut(t);
            case Easing.CircleIn: return CircleIn(t);
            case Easing.CircleOut: return CircleOut(t);
            case Easing.CircleInOut: return CircleInOut(t);
            case Easing.CubicIn: return CubicIn(t);
            case Easing.CubicOut: return CubicOut(t);
            case Easing.CubicInOut: return CubicInOut(t);
            case Easing.ElasticIn: return ElasticIn(t);
            case Easing.ElasticOut: return ElasticOut(t);
            case Easing.ElasticInOut: return ElasticInOut(t);
            default: return t;
        }
    }

    static double Linear(double t)
    {
        return t;
    }

    static double ExpIn(double t)
    {
        // ExpIn(0) is 2^-10, about 0.001, and ExpIn(1) is 1.
        return Math.Pow(2, 10 * t - 10);
    }

    static double ExpOut(double t)
    {
        return 1 - Math.Pow(2, -10 * t);
    }

    static double ExpInOut(double t)
    {
        t *= 2;
        double f = t <= 1 ? Math.Pow(2, 10 * t - 10) : 2 - Math.Pow(2, 10 -
        10 * t);
        return f / 2;
    }

    /// <summary>
    /// The curve dips below 0 first: t = 0.5 gives 0.25 * (2.70158 * 0.5 - 1.70158) ≈ -0.088.
    /// </summary>
    static double BackIn(double t, double b = 1.70158)
    {
        return t * t * ((b + 1) * t - b);
    }

    static double BackOut(double t, double b = 1.70158)
    {
        // Shifting t by one mirrors BackIn, so the curve overshoots 1 before settling; t = 0 gives
        // 0 and t = 1 gives 1.
        t -= 1;
        return 1 + t * t * ((b + 1) * t + b);
    }

    static double BackInOut(double t, double b = 1.70158)
    {
        double f;
        t *= 2;
        if (t < 1)
            f = t * t * ((b + 1) * t - b);
        else
        {
            t -= 2;
            f = 2 + t * t * ((b + 1) * t + b);
        }
        return f / 2;
    }

    static double BounceIn(double t)
    {
        return 1 - BounceOut(1 - t);
    }

    /// <summary>
    /// Each later parabola sits higher, bottoming out at 0.75, 0.9375 and 0.984375; at t = 1, n1 *
    /// (1 - t6)² is 0.015625, so the result is exactly 1.
    /// </summary>
    static double BounceOut(double t)
    {
        if (t < t1)
            return n1 * t * t;
        else if (t < t3)
        {
            t -= t2;
            return n1 * t * t + .75;
        }
        else if (t < t5)
        {
            t -= t4;
            return n1 * t * t + .9375;
        }
        else
        {
            t -= t6;
            return n1 * t * t + .984375;
        }
    }

    static double BounceInOut(double t)
    {
        double f;
        t *= 2;
        if (t <= 1)
            f = 1 - BounceOut(1 - t);
        else
            f = BounceOut(t - 1) + 1;
        return f / 2;
    }

    /// <summary>
    /// For t outside [-1, 1] the square root of a negative number gives NaN.
    /// </summary>
    static double CircleIn(double t)
    {
        return 1 - Math.Sqrt(1 - t * t);
    }

    static double CircleOut(double t)
    {
        t -= 1;
        return Math.Sqrt(1 - t * t);
    }

    static double CircleInOut(double t)
    {
        double f;
        t *= 2;
        if (t <= 1)
            f = 1 - Math.Sqrt(1 - t * t);
        else
        {
            t -= 2;
            f = Math.Sqrt(1 - t * t) + 1;
        }
        return f / 2;
    }

    static double CubicIn(double t)
    {
        return t * t * t;
    }

    static double CubicOut(double t)
    {
        t -= 1;
        return t * t * t + 1;
    }

    static double CubicInOut(double t)
    {
        double f;
        t *= 2;
        if (t <= 1)
            f = t * t * t;
        else
        {
            t -= 2;
            f = t * t * t + 2;
        }
        return f / 2;
    }

    static double ElasticIn(double t, double a = 1, double p = 0.3, double s = Math.PI * 2)
    {
        // Keeping a at 1 or more keeps Asin(1 / a) defined. With the defaults, the phase asin is a
        // quarter period, p becomes 0.3 / 2π ≈ 0.048, and t = 1 yields exactly 1.
        a = Math.Max(1, a);
        var asin = Math.Asin(1 / a) * (p / s);
        p = p / s;
        // --t lowers t by one before the exponent is computed, and the Sin operand, evaluated
        // after it, sees the lowered value.
        return a * Math.Pow(2, 10 * (--t)) * Math.Sin((asin - t) / p);
    }

    static double ElasticOut(double t, double a = 1, double p = 0.3, double s = Math.PI * 2)
    {
        a = Math.Max(1, a);
        var asin = Math.Asin(1 / a) * (p / s);
        p = p / s;
        // t = 0 gives 1 - Sin(π/2) = 0.
        return 1 - a * Math.Pow(2, -10 * t) * Math.Sin((t + asin) / p);
    }

    static double ElasticInOut(double t, double a = 1, double p = 0.3, double s = Math.PI * 2)
    {
        a = Math.Max(1, a);
        var asin = Math.Asin(1 / a) * (p / s);
        p = p / s;
        t = t * 2 - 1;
        double f;
        if (t < 0)
            f = a * Math.Pow(2, 10 * t) * Math.Sin((asin - t) / p);
        else
            f = 2 - a * Math.Pow(2, -10 * t) * Math.Sin((t + asin) / p);
        return f / 2;
    }

    static double Swing(double t)
    {
        double b = 1.70158;
        // The condition doubles t in place, and b is scaled by 1.525 inside whichever branch runs,
        // so only once per call.
        if ((t = t / 0.5) < 1)
        {
            return 0.5 * (t * t * (((b *= (1.525)) + 1) * t - b));
        }
        t -= 2;
        return 0.5 * (t * t * (((b *= (1.525)) + 1) * t + b) + 2);
    }
}

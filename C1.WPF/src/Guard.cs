/*
 * Argument checks that throw ArgumentException or ArgumentNullException when a condition, null
 * value or empty string or array is found. DebuggerStepThrough keeps the debugger from stepping
 * into them.
 */
using System;
using System.Diagnostics;

[DebuggerStepThrough]
internal static class Guard
{
    public static void ThrowIfTrue(string paramName, bool condition)
    {
        if (condition)
        {
            // The single-string ArgumentException constructor takes a message, so paramName
            // becomes the message text, not the parameter name.
            throw new ArgumentException(paramName);
        }
    }

    public static void ThrowIfFalse(string paramName, bool condition)
    {
        if (!condition)
        {
            throw new ArgumentException(paramName);
        }
    }

    public static void ThrowIfNull(string paramName, object value)
    {
        if (value == null)
        {
            // ArgumentNullException's single-string constructor does take the parameter name.
            throw new ArgumentNullException(paramName);
        }
    }

    public static void ThrowIfNull(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException();
        }
    }

    public static void ThrowIfEmpty(string paramName, string value)
    {
        ThrowIfEmpty(paramName, value, false);
    }

    public static void ThrowIfEmpty(string value)
    {
        ThrowIfEmpty((string)null, value, false);
    }

    public static void ThrowIfEmpty(string value, bool trim)
    {
        ThrowIfEmpty((string)null, value, trim);
    }

    /// <summary>
    /// A null string passes; only an empty one throws. With trim set, a whitespace-only string such
    /// as three spaces trims to empty and throws.
    /// </summary>
    public static void ThrowIfEmpty(string paramName, string value, bool trim)
    {
        if (value != null)
        {
            if (trim)
            {
                ThrowIfEmpty(paramName, value.Trim(), false);
                return;
            }
            if (value.Length == 0)
            {
                throw new ArgumentException(paramName);
            }
        }
    }

    public static void ThrowIfEmpty<TItem>(TItem[] items)
    {
        ThrowIfEmpty((string)null, items);
    }

    public static void ThrowIfEmpty<TItem>(string paramName, TItem[] items)
    {
        // A null array passes; only a zero-length array throws.
        if (items != null && items.Length == 0)
        {
            throw new ArgumentException(paramName);
        }
    }
}

/*
 * Event data carrying one value of type T, set in the constructor and read-only outside this
 * class.
 */
using System;

internal class ValueEventArgs<T> : EventArgs
{
    private T currentValue;

    public T Value
    {
        get
        {
            return currentValue;
        }
        private set
        {
            currentValue = value;
        }
    }

    internal ValueEventArgs(T value)
    {
        Value = value;
    }
}

/*
 * Represents an inclusive interval between two comparable bounds, with intersection, union,
 * difference, splitting, merging and stepwise enumeration. Bounds are checked once in the
 * constructor and never change, so every operation that yields a range returns this, the argument
 * or a new instance. CompareTo, the relational operators and == look only at the lower bound,
 * while Equals also compares the upper bound. Operations that need a successor or predecessor
 * value take next or previous delegates, because T alone gives no way to step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal class ValueRange<T> : IComparable<ValueRange<T>>, IComparable<T>, IComparable where T : IComparable<T>, IConvertible
{
    private readonly T lowerBound;
    private readonly T upperBound;

    internal ValueRange(T lowerBound, T upperBound)
    {
        Guard.ThrowIfNull("lowerBound", lowerBound);
        Guard.ThrowIfNull("upperBound", upperBound);
        // Rejects a lower bound above the upper one; equal bounds form a single-value range.
        Guard.ThrowIfFalse("lowerBound", lowerBound.CompareTo(upperBound) <= 0);
        this.lowerBound = lowerBound;
        this.upperBound = upperBound;
    }

    public T LowerBound
    {
        get { return lowerBound; }
    }

    public T UpperBound
    {
        get { return upperBound; }
    }

    public int Count
    {
        get
        {
            // Counts positions by converting both bounds to int under the invariant culture; for
            // example, 3 to 7 gives 7 - 3 + 1 = 5.
            NumberFormatInfo format = CultureInfo.InvariantCulture.NumberFormat;
            return upperBound.ToInt32(format) - lowerBound.ToInt32(format) + 1;
        }
    }

    public bool Contains(T value)
    {
        Guard.ThrowIfNull("value", value);
        return LowerBound.CompareTo(value) <= 0 && UpperBound.CompareTo(value) >= 0;
    }

    public bool Contains(ValueRange<T> value)
    {
        Guard.ThrowIfNull("value", value);
        return LowerBound.CompareTo(value.LowerBound) <= 0 && UpperBound.CompareTo(value.UpperBound) >= 0;
    }

    public bool IsContainedIn(ValueRange<T> value)
    {
        Guard.ThrowIfNull("value", value);
        return value.Contains(this);
    }

    public bool Overlaps(ValueRange<T> value)
    {
        Guard.ThrowIfNull("value", value);
        // Testing each range's endpoints against the other catches both partial overlap and full
        // nesting. Ranges that share only an endpoint count as overlapping.
        return Contains(value.LowerBound) || Contains(value.UpperBound) || value.Contains(LowerBound) || value.Contains(UpperBound);
    }

    public ValueRange<T> Intersect(ValueRange<T> value)
    {
        Guard.ThrowIfNull("value", value);
        Guard.ThrowIfFalse("value", Overlaps(value));
        // Keeps the larger lower bound and the smaller upper bound; for example, 2..8 and 5..12
        // intersect as 5..8.
        T lower = LowerBound.CompareTo(value.LowerBound) > 0 ? LowerBound : value.LowerBound;
        if (UpperBound.CompareTo(value.UpperBound) < 0)
        {
            return new ValueRange<T>(lower, UpperBound);
        }
        return new ValueRange<T>(lower, value.UpperBound);
    }

    public ValueRange<T> Union(ValueRange<T> value)
    {
        Guard.ThrowIfNull("value", value);
        // Touching ranges overlap or meet, so the union is always one contiguous range.
        Guard.ThrowIfFalse("value", Touches(value));
        if (Contains(value))
        {
            return this;
        }
        if (value.Contains(this))
        {
            return value;
        }
        // Keeps the smaller lower bound and the larger upper bound; for example, 2..5 with 4..9
        // gives 2..9.
        T lower = LowerBound.CompareTo(value.LowerBound) < 0 ? LowerBound : value.LowerBound;
        if (UpperBound.CompareTo(value.UpperBound) > 0)
        {
            return new ValueRange<T>(lower, UpperBound);
        }
        return new ValueRange<T>(lower, value.UpperBound);
    }

    public ValueRange<T> Except(ValueRange<T> value)
    {
        Guard.ThrowIfNull("value", value);
        // Removing a range that lies inside this one, or equals it, would not leave a single
        // range, so that case throws.
        Guard.ThrowIfTrue("value", Contains(value));
        if (!Overlaps(value))
        {
            return this;
        }
        T lower;
        // The result keeps value's overlapping bound instead of stepping past it; for example,
        // 5..10 except 2..7 gives 7..10.
        if (LowerBound.CompareTo(value.LowerBound) > 0 && LowerBound.CompareTo(value.UpperBound) < 0)
        {
            lower = value.UpperBound;
        }
        else
        {
            lower = LowerBound;
        }
        if (UpperBound.CompareTo(value.LowerBound) > 0 && UpperBound.CompareTo(value.UpperBound) < 0)
        {
            return new ValueRange<T>(lower, value.LowerBound);
        }
        return new ValueRange<T>(lower, UpperBound);
    }

    public IEnumerable<ValueRange<T>> SplitAround(ValueRange<T> value, Func<T, T> next, Func<T, T> previous)
    {
        Guard.ThrowIfNull("value", value);
        List<ValueRange<T>> result = new List<ValueRange<T>>();
        // Returns nothing when value equals or covers this range, and the whole range when they
        // are disjoint. Otherwise it returns the pieces on either side, stepped so they exclude
        // value's bounds: 1..10 around 4..6 with integer steps gives 1..3 and 7..10.
        if (!Equals(value) && !value.Contains(this))
        {
            if (Overlaps(value))
            {
                T before = previous(value.LowerBound);
                T after = next(value.UpperBound);
                if (LowerBound.CompareTo(value.LowerBound) < 0)
                {
                    result.Add(new ValueRange<T>(LowerBound, before));
                }
                if (UpperBound.CompareTo(value.UpperBound) > 0)
                {
                    result.Add(new ValueRange<T>(after, UpperBound));
                }
            }
            else
            {
                result.Add(this);
            }
        }
        return result;
    }

    public ValueRange<T> Merge(ValueRange<T> value, Func<T, T> next)
    {
        Guard.ThrowIfNull("value", value);
        Guard.ThrowIfFalse("value", IsAdjacentTo(value, next));
        // Joins the ranges whichever way round they meet: 1..3 with 4..6 under +1 gives 1..6, and
        // 4..6 with 1..3 also gives 1..6.
        if (next(UpperBound).Equals(value.LowerBound))
        {
            return new ValueRange<T>(LowerBound, value.UpperBound);
        }
        return new ValueRange<T>(value.LowerBound, UpperBound);
    }

    public bool IsAdjacentTo(ValueRange<T> value, Func<T, T> next)
    {
        return next(UpperBound).Equals(value.LowerBound) || next(value.UpperBound).Equals(LowerBound);
    }

    public IEnumerable<ValueRange<T>> SplitAt(T position)
    {
        Guard.ThrowIfNull("position", position);
        Guard.ThrowIfFalse("position", Contains(position));
        // Splitting at a bound returns the range unchanged. Otherwise the position appears in both
        // halves, so 1..10 at 4 gives 1..4 and 4..10.
        if (LowerBound.CompareTo(position) == 0 || UpperBound.CompareTo(position) == 0)
        {
            yield return this;
            yield break;
        }
        yield return new ValueRange<T>(LowerBound, position);
        yield return new ValueRange<T>(position, UpperBound);
    }

    public IEnumerable<T> EnumerateUp(Func<T, T> step)
    {
        // The lower bound is always yielded first; stepping continues while values stay at or
        // below the upper bound.
        yield return LowerBound;
        T value = step(LowerBound);
        while (UpperBound.CompareTo(value) >= 0)
        {
            yield return value;
            value = step(value);
        }
    }

    public IEnumerable<T> EnumerateDown(Func<T, T> step)
    {
        yield return UpperBound;
        T value = step(UpperBound);
        // CompareTo(value) tests the lower bound, so enumeration stops once a stepped value falls
        // below it.
        while (CompareTo(value) <= 0)
        {
            yield return value;
            value = step(value);
        }
    }

    public bool Touches(ValueRange<T> value)
    {
        if (Overlaps(value) || value.Overlaps(this) || value.Contains(this) || Contains(value))
        {
            return true;
        }
        return UpperBound.Equals(value.LowerBound) || LowerBound.Equals(value.UpperBound);
    }

    public override string ToString()
    {
        return "{" + LowerBound + "->" + UpperBound + "}";
    }

    public override bool Equals(object obj)
    {
        if (!(obj is ValueRange<T>))
        {
            return false;
        }
        ValueRange<T> other = (ValueRange<T>)obj;
        // Equality needs both bounds equal. Hashing only the lower bound still agrees with this,
        // since equal ranges share it.
        return CompareTo(other) == 0 && UpperBound.CompareTo(other.UpperBound) == 0;
    }

    public override int GetHashCode()
    {
        return LowerBound.GetHashCode();
    }

    public static bool operator ==(ValueRange<T> left, ValueRange<T> right)
    {
        if ((object)left == (object)right)
        {
            return true;
        }
        if ((object)left == null || (object)right == null)
        {
            return false;
        }
        // == compares lower bounds only, so 1..3 == 1..9 is true although Equals returns false.
        return left.CompareTo(right) == 0;
    }

    public static bool operator !=(ValueRange<T> left, ValueRange<T> right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Relational operators order by lower bound alone, against another range or a bare value.
    /// </summary>
    public static bool operator >(ValueRange<T> left, ValueRange<T> right)
    {
        return left.CompareTo(right) > 0;
    }

    public static bool operator <(ValueRange<T> left, ValueRange<T> right)
    {
        return left.CompareTo(right) < 0;
    }

    public static bool operator >(ValueRange<T> left, T right)
    {
        return left.CompareTo(right) > 0;
    }

    public static bool operator <(ValueRange<T> left, T right)
    {
        return left.CompareTo(right) < 0;
    }

    public static bool operator >=(ValueRange<T> left, ValueRange<T> right)
    {
        return left.CompareTo(right) >= 0;
    }

    public static bool operator <=(ValueRange<T> left, ValueRange<T> right)
    {
        return left.CompareTo(right) <= 0;
    }

    public static bool operator >=(ValueRange<T> left, T right)
    {
        return left.CompareTo(right) >= 0;
    }

    public static bool operator <=(ValueRange<T> left, T right)
    {
        return left.CompareTo(right) <= 0;
    }

    public static ValueRange<T> operator ^(ValueRange<T> left, ValueRange<T> right)
    {
        // ^, | and & map to Except, Union and Intersect and keep their argument checks.
        return left.Except(right);
    }

    public static ValueRange<T> operator |(ValueRange<T> left, ValueRange<T> right)
    {
        return left.Union(right);
    }

    public static ValueRange<T> operator &(ValueRange<T> left, ValueRange<T> right)
    {
        return left.Intersect(right);
    }

    public int CompareTo(ValueRange<T> other)
    {
        return LowerBound.CompareTo(other.LowerBound);
    }

    public int CompareTo(T other)
    {
        return LowerBound.CompareTo(other);
    }

    public int CompareTo(object obj)
    {
        // Accepts a range or a bare T; any other object, and null, throws
        // InvalidOperationException.
        if (obj is ValueRange<T>)
        {
            return CompareTo((ValueRange<T>)obj);
        }
        if (obj is T)
        {
            return CompareTo((T)obj);
        }
        throw new InvalidOperationException(string.Format("Cannot compare to {0}", obj));
    }
}

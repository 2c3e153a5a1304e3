/*
 * Keeps a list of values together with a tree of partial sums, so prefix sums, position lookups
 * and single-value updates walk up or down the levels instead of scanning every value. All levels
 * share one array: first the values, then one sum for each group of ten from the level below, and
 * so on up to a single root that holds the total. The constructor builds the array with Copy and
 * then Aggregate. FindByIndex, FindByLength and Update each read or rewrite one path through the
 * levels. Summing and comparing go through a struct aggregator for int or double values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
namespace C1.WPF
{
    /// <summary>
    /// Supplies the identity, addition and ordering the table needs, so one table type can hold
    /// more than one numeric type.
    /// </summary>
    internal interface IAggregator<T>
    {
        T Zero();
        T Sum(T left, T right);
        int Compare(T x, T y);
    }

    internal struct IntSumAggregator : IAggregator<int>
    {
        int IAggregator<int>.Zero()
        {
            return 0;
        }

        int IAggregator<int>.Sum(int left, int right)
        {
            // unchecked makes an overflowing total wrap around instead of throwing, even in a
            // checked build.
            return unchecked(left + right);
        }

        int IAggregator<int>.Compare(int x, int y)
        {
            return x.CompareTo(y);
        }
    }

    internal struct DoubleSumAggregator : IAggregator<double>
    {
        double IAggregator<double>.Zero()
        {
            return 0;
        }

        double IAggregator<double>.Sum(double left, double right)
        {
            return left + right;
        }

        int IAggregator<double>.Compare(double x, double y)
        {
            return x.CompareTo(y);
        }
    }

    /// <summary>
    /// The struct constraint lets the table hold its aggregator by value in _agr and call it
    /// without an interface reference.
    /// </summary>
    internal class AggregatingTable<T, Aggregator> where Aggregator : struct, IAggregator<T>
    {
        int _count;
        T[] _array;
        /// <summary>
        /// Number of children under each parent sum; the constructor fixes it at 10.
        /// </summary>
        int _factor;
        T _zero;
        Aggregator _agr;

        /// <summary>
        /// lengths is enumerated twice, once to count it and once to copy it, so it must yield the
        /// same items both times.
        /// </summary>
        public AggregatingTable(IEnumerable<T> lengths)
        {
            Init(10, lengths);
        }

        private void Init(int factor, IEnumerable<T> lengths)
        {
            // Creates the default value of the aggregator struct, on which Zero, Sum and Compare
            // are then called.
            _agr = Activator.CreateInstance<Aggregator>();
            _factor = factor;
            _zero = _agr.Zero();

            _count = lengths.Count();

            // With no items the array stays null; TotalLength then returns zero.
            if (_count > 0)
            {
	            _array = new T[ArrayLength(_count)];
				Copy(lengths);
				Aggregate();                
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
        }

        public T TotalLength()
        {
            if(_array == null)
            {
                return _zero;
            }
            // The root sum is always in the last slot, because Aggregate writes each level after
            // the one below it.
            return _array[_array.Length - 1];
        }

        public T GetLength(int index)
        {
            return _array[index];
        }

        /// <summary>
        /// Returns index with Offset set to the sum of all values before it. Each pass adds the
        /// earlier siblings in the current group and then moves to the parent's index one level up.
        /// For example, index 23 adds values 20 to 22, then the level-one sums for groups 0 and 1,
        /// which gives the sum of values 0 to 22. Index 0 gives zero.
        /// </summary>
        public IndexOffset<T> FindByIndex(int index)
        {
            T offset = _zero;

            int arrBegin = 0;
            int indexLocal = index;
            int levelCount = _count;

            for (; indexLocal > 0; )
            {
                int localNodeOffset = indexLocal % _factor;
                int newIndexLocal = indexLocal / _factor;

                for (int i = indexLocal - localNodeOffset; i < indexLocal; i++)
                {
                    offset = _agr.Sum(offset, _array[arrBegin + i]);
                }
                indexLocal = newIndexLocal;

                // Steps past this level in the array; the next level has ceiling(levelCount /
                // factor) nodes.
                arrBegin += levelCount;
                levelCount = (levelCount + _factor - 1) / _factor;
            }

            return new IndexOffset<T>
            {
                Index = index,
                Offset = offset
            };
        }

        /// <summary>
        /// Index is the first item whose running total would exceed length, and Offset is the sum
        /// before it. For values 10, 20, 30, a length of 15 gives index 1 and offset 10. A length
        /// of 30 gives index 2 and offset 30, because an exact match moves past the item.
        /// </summary>
        public IndexOffset<T> FindByLength(T length)
        {
            IndexOffset<T> res = FindByLength(length, 0, _count);
            // A length at or past the total can leave an upper-level index scaled beyond this
            // level. For example, parent index 3 times 10 is 30 for 25 items, so the index is
            // clamped to the count.
            if (res.Index > _count)
            {
                res.Index = _count;
            }
            return res;
        }

        /// <summary>
        /// Searches top-down. When a level has more nodes than one group, the parent level is
        /// searched first; its result picks the group on this level and carries the sum before it.
        /// </summary>
        private IndexOffset<T> FindByLength(T length, int levelBegin, int levelCount)
        {
            IndexOffset<T> result = new IndexOffset<T>();
            if (levelCount > _factor)
            {
                result = FindByLength(length, levelBegin + levelCount, (levelCount + _factor - 1) / _factor);
            }

            // Turns the parent's index into the index of that group's first child.
            result.Index *= _factor;

            while (result.Index < levelCount)
            {
                T resultOffset = _agr.Sum(result.Offset, _array[levelBegin + result.Index]);
                if (_agr.Compare(resultOffset, length) > 0)
                    break;
                result.Offset = resultOffset;
                result.Index++;
            }

            return result;
        }

        /// <summary>
        /// Stores the new value, then recomputes each ancestor from its group's children, and stops
        /// after the single root is written.
        /// </summary>
        public void Update(int index, T newLength)
        {
            int levelBegin = 0;
            int levelIndex = index;
            int levelLength = _count;

            T value = newLength;
            for (; ; )
            {
                _array[levelBegin + levelIndex] = value;

                if (levelLength == 1)
                    break;

                int levelOffset = levelIndex % _factor;
                int newLevelIndex = levelIndex / _factor;

                value = _zero;
                // The Math.Min bound cuts off the last group of a level when that group is
                // partial.
                for (int i = levelIndex - levelOffset; i < Math.Min(levelIndex - levelOffset + _factor, levelLength); ++i)
                {
                    value = _agr.Sum(value, _array[levelBegin + i]);
                }

                levelBegin += levelLength;
                levelLength = (levelLength + _factor - 1) / _factor;

                levelIndex = newLevelIndex;
            }
        }

        /// <summary>
        /// Adds up the level sizes down to the root; for 25 items with factor 10 that is 25 + 3 + 1
        /// = 29 slots.
        /// </summary>
        int ArrayLength(int levelCount)
        {
            int length = 0;
            for (; ; )
            {
                length += levelCount;
                if (levelCount == 1)
                    break;
                levelCount = (levelCount + _factor - 1) / _factor;
            }
            return length;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed."), 
            SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
        void Copy(IEnumerable<T> lengths)
        {
            int index = 0;
            foreach (T len in lengths)
            {
                _array[index] = len;
                ++index;
            }
        }

        /// <summary>
        /// Builds each level above the values in place. levelBegin walks the current level in
        /// groups of factor, while levelEnd appends one sum per group right after that level. For
        /// 25 items, slots 25 to 27 get the sums of values 0–9, 10–19 and 20–24, and slot 28 gets
        /// the root. A single item needs no parent, so the loop is skipped.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed."),
            SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
        void Aggregate()
        {
            int levelCount = _count;

            int levelBegin = 0;
            int levelEnd = levelCount;

            while (levelCount > 1)
            {
                int parentLevelCount = levelEnd;
                do
                {
                    int localEnd = Math.Min(levelBegin + _factor, parentLevelCount);
                    T localSum = _zero;
                    for (; levelBegin < localEnd; ++levelBegin)
                    {
                        localSum = _agr.Sum(localSum, _array[levelBegin]);
                    }

                    _array[levelEnd] = localSum;
                    ++levelEnd;

                } while (levelBegin < parentLevelCount);
                // levelBegin now sits at the start of the level just written, so this difference
                // is that level's size.
                levelCount = levelEnd - levelBegin;
            }
        }
    }
}

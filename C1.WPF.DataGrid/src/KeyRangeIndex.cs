using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Collects items, sorts them by an integer key on demand and tracks the key range.
/// </summary>
internal class KeyRangeIndex<T>
{
   private T[] _sorted;
   private Func<T, int> _keySelector;
   private Func<T, bool> _isExcludedFromRange;
   private List<T> _items = new List<T>();
   private int _minKey = int.MaxValue;
   private int _maxKey = -1;

   public KeyRangeIndex(Func<T, int> keySelector, Func<T, bool> isExcludedFromRange)
   {
      _keySelector = keySelector;
      _isExcludedFromRange = isExcludedFromRange;
   }

   /// <summary>
   /// Smallest key among counted items, or -1 when there is none.
   /// </summary>
   public int MinKey
   {
      get
      {
         // int.MaxValue is the sentinel Clear leaves until a counted item arrives, so it reads as
         // -1 here.
         if (_minKey < 0 || _minKey == int.MaxValue)
         {
            return -1;
         }
         return _minKey;
      }
   }

   /// <summary>
   /// Largest key among counted items, or -1 when there is none.
   /// </summary>
   public int MaxKey
   {
      get
      {
         // After Clear, int.MinValue stays until a counted item arrives; negative keys also read
         // as -1.
         if (_maxKey < 0)
         {
            return -1;
         }
         return _maxKey;
      }
   }

   internal int IndexOfSorted(T item)
   {
      // The comparison is by key only, so with duplicate keys any item with an equal key may
      // match. A missing key gives a negative result.
      return Array.BinarySearch(Sorted, item, new KeyComparer { Owner = this });
   }

   /// <summary>
   /// Items ordered by their key.
   /// </summary>
   public T[] Sorted
   {
      get
      {
         if (_sorted == null)
         {
            // The sort is cached until the next Add or Clear. OrderBy keeps insertion order among
            // equal keys.
            _sorted = _items.OrderBy(_keySelector).ToArray();
         }
         return _sorted;
      }
   }

   public bool HasItems
   {
      get
      {
         return _items.Count > 0;
      }
   }

   internal void Clear()
   {
      _sorted = null;
      _items.Clear();
      _minKey = int.MaxValue;
      _maxKey = int.MinValue;
   }

   internal void Add(T item)
   {
      _sorted = null;
      _items.Add(item);
      // Excluded items are still stored and sorted, but they never widen the range.
      if (!_isExcludedFromRange(item))
      {
         int key = _keySelector(item);
         // After Clear, adding keys 5 then 3 gives a min of 3 and a max of 5.
         _minKey = Math.Min(_minKey, key);
         _maxKey = Math.Max(_maxKey, key);
      }
   }

   private class KeyComparer : IComparer<T>
   {
      public KeyRangeIndex<T> Owner;

      public int Compare(T x, T y)
      {
         return Owner._keySelector(x).CompareTo(Owner._keySelector(y));
      }
   }
}

/*
 * Keeps grid rows in a sparse dictionary keyed by position, next to a logical Count that can be
 * larger than the number of rows stored. Reading a position with no stored row asks the RowCreator
 * handler for one, stamps its LocalIndex, stores it and raises RowCreated. Insert and Remove
 * re-key every stored row after the affected position and update each moved row's LocalIndex to
 * match its new key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.WPF.DataGrid
{
    internal class DataGridRowCache
    {
        private int _count;
        public Dictionary<int, DataGridRow> Rows;

        public DataGridRowCache(int count)
        {
            _count = count;
            Rows = new Dictionary<int, DataGridRow>();

        }

        /// <summary>
        /// A handler is required before the indexer reads an unfilled position, because this event
        /// is invoked without a null check; the same holds for RowCreated.
        /// </summary>
        public event Func<int, DataGridRow> RowCreator;
        public event Action<DataGridRow> RowCreated;

        public event Action CountChanged;

        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                var cnt = _count;
                _count = value;
                if (_count != cnt)
                {
                    if (CountChanged != null)
                    {
                        CountChanged();
                    }
                }
            }
        }

        public DataGridRow this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    throw new IndexOutOfRangeException();
                }
                DataGridRow item;
                if (Rows.TryGetValue(index, out item))
                {
                    return item;
                }
                else
                {
                    item = RowCreator(index);
                    item.LocalIndex = index;
                    Rows[index] = item;
                    RowCreated(item);
                    return item;
                }
            }
            set
            {
                if (index < 0 || index >= Count)
                {
                    throw new IndexOutOfRangeException();
                }
                Rows[index] = value;
            }
        }

        /// <summary>
        /// Resets the count field directly instead of going through Count, so CountChanged is not
        /// raised.
        /// </summary>
        public void Clear()
        {
            _count = 0;
            Rows.Clear();
        }

        /// <summary>
        /// Appending at Count needs no shifting. Keys move in descending order so each key + 1 is
        /// already free: with keys {1,2} and index 1, key 2 becomes 3 before key 1 becomes 2.
        /// </summary>
        public void Insert(int index, DataGridRow item)
        {
            if (index != Count)
            {
                // Shift indices of elements after index
                foreach (var item2 in Rows.OrderByDescending(kvp => kvp.Key))
                {
                    if (item2.Key >= index)
                    {
                        Rows.Remove(item2.Key);
                        Rows.Add(item2.Key + 1, item2.Value);
                        item2.Value.LocalIndex = item2.Key + 1;
                    }
                }
            }
            Rows[index] = item;
            item.LocalIndex = index;
            Count++;
        }

        /// <summary>
        /// Stored rows above the removed position move down one, in ascending order so each target
        /// key has just been vacated. Removing at 2 with keys {2,3,5} leaves {2,4}. The removed
        /// row's LocalIndex becomes -1.
        /// </summary>
        public void Remove(DataGridRow item)
        {
            var index = item.LocalIndex;
            Rows.Remove(index);
            item.LocalIndex = -1;
            foreach (var item2 in Rows.OrderBy(kvp => kvp.Key))
            {
                if (item2.Key > index)
                {
                    Rows.Remove(item2.Key);
                    Rows.Add(item2.Key - 1, item2.Value);
                    item2.Value.LocalIndex = item2.Key - 1;
                }
            }
            Count--;
        }
        
        public IEnumerable<DataGridRow> EnumerateRows()
        {
            return Rows.OrderBy(kvp => kvp.Key).Select(kvp => kvp.Value);
        }
    }
}

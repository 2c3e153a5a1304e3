/*
 * Gives a read-only, live view of selected items without storing any: every member forwards to one
 * of four delegates passed to the constructor, so each call reflects whatever state those
 * delegates read at that moment. When a delegate is missing, a fallback is used: default(T) for
 * the indexer, 0 for Count and false for Contains.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.WPF.DataGrid {
    public class DataGridSelectedItemsCollection<T> : IEnumerable<T>, IEnumerable {
        private Func<int, T> _indexer;
        private Func<int> _count;
        private Func<T, bool> _contains;
        private Func<IEnumerable<T>> _enumerable;

        /// <summary>
        /// Any argument may be null. Nothing is checked here; each member handles its own null
        /// delegate when it is called.
        /// </summary>
        public DataGridSelectedItemsCollection(Func<int, T> indexer, Func<int> count, Func<T, bool> contains, Func<IEnumerable<T>> enumerable)
        {
            _indexer = indexer;
            _count = count;
            _contains = contains;
            _enumerable = enumerable;
        }

        public T this[int index]
        {
            get
            {
                if (_indexer != null)
                    return _indexer(index);
                else
                    return default(T);
            }
        }

        public int Count
        {
            get
            {
                if (_count != null)
                    return _count();
                else
                    return 0;
            }
        }

        public bool Contains(T item)
        {
            return _contains != null && _contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (_enumerable != null)
            {
                var enumerable = _enumerable();
                if (enumerable != null)
                    return enumerable.GetEnumerator();
            }
            return null;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}

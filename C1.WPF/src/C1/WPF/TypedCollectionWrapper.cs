/*
 * Presents a non-generic IEnumerable as IEnumerable<TItem> without copying it. Each enumeration
 * asks the wrapped sequence for a fresh enumerator, and an element is cast to TItem only when
 * Current is read. The two extension methods create these wrappers.
 */
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;

namespace C1.WPF
{
    internal static class TypedCollectionWrapperExtensions
    {
        public static IEnumerable<TItem> GetTypedEnumerableWrapper<TItem>(this IEnumerable baseEnumerable)
        {
            return new TypedEnumerableWrapper<TItem>(baseEnumerable);
        }

        public static IEnumerable<System.Windows.UIElement> GetTypedUIElementCollectionWrapper(this UIElementCollection collection)
        {
            return new TypedEnumerableWrapper<System.Windows.UIElement>(collection);
        }

    }

    internal class TypedEnumerableWrapper<TItem> : IEnumerable<TItem>
    {
        private readonly IEnumerable _baseEnumerable;

        /// <summary>
        /// Null is rejected here, so the error appears when the wrapper is made rather than at the
        /// first enumeration.
        /// </summary>
        public TypedEnumerableWrapper(IEnumerable baseEnumerable)
        {
            if (baseEnumerable == null)
                throw new ArgumentNullException("baseEnumerable");
            this._baseEnumerable = baseEnumerable;
        }

        protected IEnumerable BaseEnumerable
        {
            get { return this._baseEnumerable; }
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return new TypedEnumeratorWrapper<TItem>(this.BaseEnumerable.GetEnumerator());
        }

        /// <summary>
        /// The non-generic path returns the wrapped enumerator itself, so its elements are never
        /// cast.
        /// </summary>
        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.BaseEnumerable.GetEnumerator();
        }
    }

    internal class TypedEnumeratorWrapper<TItem> : IEnumerator<TItem>
    {
        private readonly IEnumerator _baseEnumerator;

        public TypedEnumeratorWrapper(IEnumerator baseEnumerator)
        {
            if (baseEnumerator == null)
                throw new ArgumentNullException("baseEnumerator");
            this._baseEnumerator = baseEnumerator;
        }

        public TItem Current
        {
            // An element that is not a TItem throws InvalidCastException here, and only when
            // enumeration reaches that element.
            get { return (TItem)this._baseEnumerator.Current; }
        }

        public bool MoveNext()
        {
            return this._baseEnumerator.MoveNext();
        }

        public void Reset()
        {
            this._baseEnumerator.Reset();
        }

        object IEnumerator.Current
        {
            get { return this._baseEnumerator.Current; }
        }

        /// <summary>
        /// Non-generic enumerators need not be disposable, so Dispose is forwarded only when the
        /// wrapped one implements IDisposable.
        /// </summary>
        void IDisposable.Dispose()
        {
            IDisposable disposable = this._baseEnumerator as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }
    }
}

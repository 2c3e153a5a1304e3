/*
 * Keeps a Collection<T> of entities paired with a dictionary keyed by each item's Uid, so items
 * can be reached by index or by Guid. Every change to the list passes through the overridden
 * Insert, Set, Remove and Clear hooks, which update the dictionary before calling the base method.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// <see cref="IEntityUid"/>インターフェイスを実装したオブジェクトコレクションクラス。
    /// </summary>
    /// <typeparam name="T"><see cref="IEntityUid"/>インターフェイスを実装したオブジェクトの型。</typeparam>
    [Serializable]
    public class EntityCollection<T> : Collection<T>
       where T : IEntityUid
    {
        private Dictionary<Guid, T> keyDic = new Dictionary<Guid, T>();
        /// <summary>
        /// Throws KeyNotFoundException when no item has this uid, so call Contains(Guid) first if
        /// the uid may be absent.
        /// </summary>
        public T this[Guid uid]
        {
            get { return this.keyDic[uid]; }
        }

        public bool Contains(Guid uid)
        {
            return this.keyDic.ContainsKey(uid);
        }

        public bool Remove(Guid uid)
        {
            bool rs = false;

            if (this.keyDic.ContainsKey(uid))
            {
                // Remove(T) finds the item by equality and then goes through RemoveItem, which
                // also drops the key.
                rs = this.Remove(this.keyDic[uid]);
            }

            return rs;
        }

        protected override void ClearItems()
        {
            this.keyDic.Clear();

            base.ClearItems();
        }

        protected override void InsertItem(int index, T item)
        {
            // Dictionary.Add throws on a duplicate Uid before the list is touched, so a failed
            // insert leaves both stores unchanged.
            this.keyDic.Add(item.Uid, item);

            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            // The old key is removed first so that replacing an item with one that has the same
            // Uid does not throw.
            this.keyDic.Remove(this.Items[index].Uid);
            this.keyDic.Add(item.Uid, item);

            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this.keyDic.Remove(this.Items[index].Uid);

            base.RemoveItem(index);
        }
    }
}

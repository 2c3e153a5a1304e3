/*
 * Wraps a Collection<T> so that each change made through the collection's public methods raises
 * CollectionChanging before the list is modified and CollectionChanged after it. Both events carry
 * the same NotifyCollectionChangedEventArgs instance. Handlers of CollectionChanging still see the
 * old contents, so they can read items that are about to go. ResetItems replaces the whole
 * contents with one Reset pair of events instead of one Add pair per item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace C1.WPF
{
  internal class C1ObservableCollection<T> : Collection<T>, INotifyCollectionChanged
  {
    public event NotifyCollectionChangedEventHandler CollectionChanging;
    void OnCollectionChanging(NotifyCollectionChangedEventArgs e)
    {
      if (CollectionChanging != null)
      {
        CollectionChanging(this, e);
      }
    }
    public event NotifyCollectionChangedEventHandler CollectionChanged;
    void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      if (CollectionChanged != null)
      {
        CollectionChanged(this, e);
      }
    }

    /// <summary>
    /// Resets the items in this collection.
    /// </summary>
    /// <param name="newItems">The new items to display.</param>
    public void ResetItems(IEnumerable<T> newItems)
    {
      var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
      OnCollectionChanging(args);
      base.ClearItems();
      foreach (var item in newItems)
      {
        // Calls the base InsertItem directly so no per-item Add events fire; inserting at Count
        // keeps the source order.
        base.InsertItem(this.Count, item);
      }
      OnCollectionChanged(args);
    }

    protected override void ClearItems()
    {
      var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
      OnCollectionChanging(args);
      base.ClearItems();
      OnCollectionChanged(args);
    }

    protected override void InsertItem(int index, T item)
    {
      var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index);
      OnCollectionChanging(args);
      base.InsertItem(index, item);
      OnCollectionChanged(args);
    }

    protected override void RemoveItem(int index)
    {
      // The item is read first so the Remove args can name it; a bad index throws
      // ArgumentOutOfRangeException here, before any event fires.
      var removedItem = base[index];

      var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItem, index);
      OnCollectionChanging(args);
      base.RemoveItem(index);
      OnCollectionChanged(args);
    }

    protected override void SetItem(int index, T item)
    {
      // As in RemoveItem, the replaced item is captured first so the Replace args can carry both
      // the old and the new item.
      var oldItem = base[index];

      var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index);
      OnCollectionChanging(args);
      base.SetItem(index, item);
      OnCollectionChanged(args);
    }
  }
}

// Stand-in for the Blend SDK assembly System.Windows.Interactivity (BehaviorCollection):
// the behaviors of one element; adding one attaches it, removing one detaches it.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// The behaviors attached to one element.
    /// </summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            if (this.Contains(item))
            {
                throw new InvalidOperationException("The behavior is already in the collection.");
            }
            item.Attach(this.owner);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Behavior item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            Behavior old = this[index];
            if (ReferenceEquals(old, item))
            {
                return;
            }
            item.Attach(this.owner);
            old.Detach();
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Behavior item in this)
            {
                item.Detach();
            }
            base.ClearItems();
        }
    }
}

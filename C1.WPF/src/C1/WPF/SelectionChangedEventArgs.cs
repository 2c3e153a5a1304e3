/*
 * Carries the items added to and removed from a selection as two ordered sets, fixed when the
 * event arguments are created.
 */
namespace C1.WPF
{
    public class SelectionChangedEventArgs<T> : System.EventArgs
    {
        public SelectionChangedEventArgs(IOrderedSet<T> addedItems, IOrderedSet<T> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IOrderedSet<T> AddedItems { get; private set; }

        public IOrderedSet<T> RemovedItems { get; private set; }
    }
}

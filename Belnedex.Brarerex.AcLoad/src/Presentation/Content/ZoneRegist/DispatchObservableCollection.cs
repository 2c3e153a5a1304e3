/*
 * Delivers each collection-change notification on the thread of the subscriber's dispatcher. When
 * a handler's target is a DispatcherObject that the current thread cannot access, the handler runs
 * synchronously through that object's Dispatcher at DataBind priority. All other handlers are
 * called directly. The reentrancy block is held for the whole walk over the subscribers.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist
{
    public class DispatchObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Overriding the event keeps the subscriber list in this class, so OnCollectionChanged can
        /// walk each delegate itself.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        public DispatchObservableCollection() : base()
        {
        }

        public DispatchObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }


        public DispatchObservableCollection(List<T> list) : base(list)
        {
        }

        protected override void OnCollectionChanged(
            NotifyCollectionChangedEventArgs e)
        {
            using (BlockReentrancy())
            {
                var eventHandler = this.CollectionChanged;
                if (eventHandler == null)
                    return;

                var delegates = eventHandler.GetInvocationList();
                // Walk thru invocation list.
                foreach (NotifyCollectionChangedEventHandler handler in delegates)
                {
                    // Target is null for static handlers, so those fall through to the direct
                    // call. Dispatcher.Invoke waits for the handler to finish, so subscribers are
                    // still notified one after another, in list order.
                    var dispatcherObject = handler.Target as DispatcherObject;
                    // If the subscriber is a DispatcherObject and different thread.
                    if (dispatcherObject != null
                        && dispatcherObject.CheckAccess() == false)
                    {
                        // Invoke handler in the target dispatcher's thread.
                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind,
                            handler, this, e);
                    }
                    else
                    {
                        handler(this, e);
                    }
                }
            }
        }
    }
}

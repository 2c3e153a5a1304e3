namespace C1.WPF
{
    using System;
    using System.Windows;

    /// <summary>
    /// Provides data for the events raised when an item container is prepared or cleared.
    /// </summary>
    public class ItemPreparedEventArgs : EventArgs
    {
        /// <summary>
        /// The same class is used for both the prepared and the cleared events.
        /// </summary>
        private DependencyObject element;
        private object item;

        /// <summary>
        /// Gets or sets the container element.
        /// </summary>
        public DependencyObject Element
        {
            get
            {
                return element;
            }
            set
            {
                // Plain settable fields, so any handler can change what later handlers see.
                element = value;
            }
        }

        /// <summary>
        /// Gets or sets the item that corresponds to the container.
        /// </summary>
        public object Item
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemPreparedEventArgs"/> class.
        /// </summary>
        public ItemPreparedEventArgs()
        {
        }
    }
}

using System;
using System.Windows;

namespace C1.WPF.Extended
{
    /// <summary>
    /// Provides data for the <see cref="C1PropertyGrid.PropertyBoxPartLoaded"/> and
    /// <see cref="C1PropertyGrid.PropertyBoxPartUnloaded"/> events
    /// </summary>
    public class PropertyBoxChangedEventArgs : EventArgs
    {
        private PropertyBox _propertyBox;

        public PropertyBoxChangedEventArgs(PropertyBox propertyBox)
        {
            this.PropertyBox = propertyBox;
        }

        /// <summary>
        /// Gets the <see cref="C1.WPF.Extended.PropertyBox"/> associated with the performed operation.
        /// </summary>
        public PropertyBox PropertyBox
        {
            get { return _propertyBox; }
            private set { _propertyBox = value; }
        }
    }

    /// <summary>
    /// Provides data for the <see cref="C1PropertyGrid.PropertyBoxPartLoaded"/> and
    /// <see cref="C1PropertyGrid.PropertyBoxPartUnloaded"/> events
    /// </summary>
    public class ChangingPropertyBoxEventArgs : PropertyBoxChangedEventArgs
    {
        private System.Reflection.PropertyInfo _property;
        /// <summary>
        /// Cancel defaults to false, so the operation goes ahead unless a handler sets it.
        /// </summary>
        private bool _cancel;

        public ChangingPropertyBoxEventArgs(System.Reflection.PropertyInfo property, PropertyBox propertyBox)
            : base(propertyBox)
        {
            // The property being loaded is fixed at construction, while Cancel stays writable for
            // handlers.
            this.Property = property;
        }

        /// <summary>
        /// Gets the property which <see cref="C1.WPF.Extended.PropertyBox"/> is loaded.
        /// </summary>
        public System.Reflection.PropertyInfo Property
        {
            get { return _property; }
            private set { _property = value; }
        }

        /// <summary>
        /// Gets or sets value indicating whether the event should be canceled.
        /// </summary>
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }
    }
}

using System;
using System.Windows;

namespace C1.WPF.Extended
{
    /// <summary>
    /// Provides data for the <see cref="C1PropertyGrid.CategoryContainerPartLoaded"/> and
    /// <see cref="C1PropertyGrid.CategoryContainerPartUnloaded"/> events
    /// </summary>
    public class CategoryContainerChangedEventArgs : EventArgs
    {
        private C1Expander _categoryContainer;

        public CategoryContainerChangedEventArgs(C1Expander categoryContainer)
        {
            // The container is fixed at construction and handlers can only read it.
            this.CategoryContainer = categoryContainer;
        }

        /// <summary>
        /// Gets the category container. Can be <see cref="C1.WPF.Extended.C1Expander"/> or
        /// <see cref="C1.WPF.Extended.C1PropertyGridGroupTabItem"/>
        /// </summary>
        public C1Expander CategoryContainer
        {
            get { return _categoryContainer; }
            // The setter is private, so a handler cannot replace the container other handlers will
            // see.
            private set { _categoryContainer = value; }
        }
    }
}

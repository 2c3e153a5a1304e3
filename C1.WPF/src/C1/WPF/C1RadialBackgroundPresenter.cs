namespace C1.WPF {
    using System.Windows;
    using System.Windows.Controls;
    using System.Linq.Expressions;
    using System.Windows.Data;

    /// <summary>
    /// Represents a container <see cref="ItemsControl.ItemsPanel"/> in <see cref="C1RadialMenu"/>.
    /// </summary>
    public class C1RadialBackgroundPresenter : ItemsControl {

        #region Fields

        private C1RadialMenu radialMenu;

        #endregion
        
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RadialBackgroundPresenter"/> class.
        /// </summary>
        public C1RadialBackgroundPresenter() {
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Gets the parent <see cref="C1RadialMenu"/>.
        /// </summary>
        public C1RadialMenu Menu {
            get {
                if (this.radialMenu == null) {
                    this.radialMenu = VTreeHelper.GetParentOfType(this, typeof(C1RadialMenu)) as C1RadialMenu;
                }

                return this.radialMenu;
            }
            internal set {
                this.radialMenu = value;
            }
        }

        #endregion
        
        #region Overrides
        
        /// <summary>
        /// Determines whether the item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>true if the item is (or is eligible to be) its own container; otherwise, false.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item) {
            // Always false, so even item elements are wrapped rather than reused as background
            // containers.
            return false;
        }

        /// <summary>
        /// Creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns>A new instance of <see cref="System.Windows.Controls.ContentControl"/>.</returns>
        protected override DependencyObject GetContainerForItemOverride() {
            return new ContentControl();
        }

        /// <summary>
        /// Prepares the element to display the specified item.
        /// </summary>
        /// <param name="element">The input element to use as the container.</param>
        /// <param name="item">The specified item to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
            ((ContentControl)element).DataContext = item;
            ((ContentControl)element).Style = this.ItemContainerStyle;

            // A colour item's segment follows its Background through a binding; other segments
            // copy the menu background once and do not track later changes.
            if (item is C1RadialColorItem) {
                ((ContentControl)element).SetBinding(BackgroundProperty, new Binding().From((Control)item, x => x.Background));
            } else {
                ((ContentControl)element).Background = this.Menu.Background;
            }
        }

        /// <summary>
        /// Called when the given item's container is removed from the parent item's container.
        /// </summary>
        /// <param name="element">The given item's container.</param>
        /// <param name="item">The given item.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item) {
            base.ClearContainerForItemOverride(element, item);

            ((ContentControl)element).ClearValue(BackgroundProperty);
        }

        #endregion
    }
}

namespace C1.WPF {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Linq.Expressions;

    /// <summary>
    /// Represents a container <see cref="ItemsControl.ItemsPanel"/> in <see cref="C1RadialColorItem"/>.
    /// </summary>
    public class C1RadialColorItemsPresenter : ItemsControl {

        #region Fields

        private C1RadialMenu radialMenu;
        private ItemsControl currentItem;

        #endregion
        
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RadialColorItemsPresenter"/> class.
        /// </summary>
        public C1RadialColorItemsPresenter() {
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

        /// <summary>
        /// Gets the current items control.
        /// </summary>
        public ItemsControl CurrentItem {
            get { return this.currentItem; }
            internal set { this.currentItem = value; }
        }

        #endregion
        
        #region Overrides
        
        /// <summary>
        /// Determines whether the item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>true if the item is (or is eligible to be) its own container; otherwise, false.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item) {
            // Colour items passed directly are their own containers and only need the Menu
            // reference.
            if (item is C1RadialColorItem) {
                ((C1RadialColorItem)item).Menu = this.Menu;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns><see cref="C1RadialMenuItem"/>.</returns>
        protected override DependencyObject GetContainerForItemOverride() {
            var item = new C1RadialColorItem() {
                Menu = this.Menu,
                ParentItem = this.CurrentItem
            };

            return item;
        }

        /// <summary>
        /// Prepares the element to display the specified item.
        /// </summary>
        /// <param name="element">The input element to use as the container.</param>
        /// <param name="item">The specified item to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
            var menuItem = element as C1RadialColorItem;

            if (menuItem != null) {
                base.PrepareContainerForItemOverride(element, item);
                
                menuItem.Menu = this.Menu;
                menuItem.ParentItem = this.CurrentItem;
                // Style comes from the menu first, then the colour from the data item, Brush
                // before Color.
                menuItem.Style = this.Menu.ColorItemStyle;

                if (item is Brush) {
                    menuItem.Brush = item as Brush;
                } else if (item is Color) {
                    menuItem.Color = (Color)item;
                }

                menuItem.SetBinding(C1RadialMenuItem.ExpandAreaThicknessProperty, this.Menu, m => m.ExpandAreaThickness);
                menuItem.SetBinding(IsEnabledProperty, this.Menu, m => m.IsEnabled);

                menuItem.RegisterInGroup(string.Empty, menuItem.GroupName);
                menuItem.InteractionHandler = new RadialMenuItemNavigator(menuItem);
            }
        }

        /// <summary>
        /// Called when the given item's container is removed from the parent item's container.
        /// </summary>
        /// <param name="element">The given item's container.</param>
        /// <param name="item">The given item.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item) {
            base.ClearContainerForItemOverride(element, item);

            var menuItem = element as C1RadialColorItem;
            // The colour style is cleared only outside the designer.
            if (menuItem != null && !PlatformIndependent.IsInDesignMode(this)) {
                menuItem.ClearValue(StyleProperty);
            }
        }

        #endregion
    }
}

namespace C1.WPF {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Linq.Expressions;

    /// <summary>
    /// Represents a container <see cref="ItemsControl.ItemsPanel"/> in <see cref="C1RadialMenuItem"/>.
    /// </summary>
    public class C1RadialMenuItemsPresenter : ItemsControl {

        #region Fields

        private C1RadialMenu radialMenu;

        #endregion
        
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RadialMenuItemsPresenter"/> class.
        /// </summary>
        public C1RadialMenuItemsPresenter() {
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Gets the parent <see cref="C1RadialMenu"/>.
        /// </summary>
        public C1RadialMenu Menu {
            // The menu is looked up in the visual tree once and cached, so a presenter placed
            // before it is in a menu tree gets null until it is attached.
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
            // An item given directly is used as its own container, but it still needs its Menu set
            // here because no container is generated for it.
            if (item is C1RadialMenuItem) {
                ((C1RadialMenuItem)item).Menu = this.Menu;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns><see cref="C1RadialMenuItem"/>.</returns>
        protected override DependencyObject GetContainerForItemOverride() {
            var item = new C1RadialMenuItem() { 
                Menu = this.Menu,
                ParentItem = this.Menu.CurrentItem
            };            

            return item;
        }

        /// <summary>
        /// Prepares the element to display the specified item.
        /// </summary>
        /// <param name="element">The input element to use as the container.</param>
        /// <param name="item">The specified item to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
            var c1radialMenuItem = element as C1RadialMenuItem;
            if (c1radialMenuItem != null) {
                base.PrepareContainerForItemOverride(element, item);
                c1radialMenuItem.Menu = this.Menu;
                c1radialMenuItem.ParentItem = this.Menu.CurrentItem;

                // Colour items take the menu's colour style and their colour from the data item;
                // header bindings to the menu are applied only to ordinary items.
                var colorItem = c1radialMenuItem as C1RadialColorItem;
                if (colorItem != null) {
                    colorItem.Style = this.Menu.ColorItemStyle;
                    // A Brush data item is checked before a Color one; any other item type leaves
                    // the colour unset.
                    if (item is Brush) {
                        colorItem.Brush = item as Brush;
                    } else if (item is Color) {
                        colorItem.Color = (Color)item;
                    }
                } else {
                    c1radialMenuItem.SetBinding(C1RadialMenuItem.HeaderTemplateProperty, this.Menu, m => m.ItemTemplate);
                    c1radialMenuItem.SetBinding(C1RadialMenuItem.HeaderBackgroundProperty, this.Menu, m => m.Background);
                    c1radialMenuItem.SetBinding(C1RadialMenuItem.HeaderForegroundProperty, this.Menu, m => m.Foreground);
                    c1radialMenuItem.SetBinding(C1RadialMenuItem.AccentBrushProperty, this.Menu, m => m.AccentBrush);
                    c1radialMenuItem.SetBinding(C1RadialMenuItem.IconStyleProperty, this.Menu, m => m.ItemIconStyle);
                }

                c1radialMenuItem.SetBinding(C1RadialMenuItem.ExpandAreaThicknessProperty, this.Menu, m => m.ExpandAreaThickness);
                c1radialMenuItem.SetBinding(C1RadialMenuItem.IsEnabledProperty, this.Menu, m => m.IsEnabled);

                // Moving from the empty group to the item's GroupName registers it; clearing
                // reverses this with the arguments swapped.
                c1radialMenuItem.RegisterInGroup(string.Empty, c1radialMenuItem.GroupName);
                // Each prepared container gets a fresh navigator bound to itself.
                c1radialMenuItem.InteractionHandler = new RadialMenuItemNavigator(c1radialMenuItem);
            }
        }

        /// <summary>
        /// Called when the given item's container is removed from the parent item's container.
        /// </summary>
        /// <param name="element">The given item's container.</param>
        /// <param name="item">The given item.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item) {
            base.ClearContainerForItemOverride(element, item);

            var menuItem = element as C1RadialMenuItem;
            if (menuItem != null && !PlatformIndependent.IsInDesignMode(this)) {
                // Group registration is undone only outside the designer.
                menuItem.RegisterInGroup(menuItem.GroupName, string.Empty);
            }

            // The locally assigned colour style is removed when a colour item's container is
            // cleared.
            if (element is C1RadialColorItem) {
                menuItem.ClearValue(StyleProperty);
            }
        }

        #endregion
    }
}

/// <summary>
/// Handles keyboard and mouse input for one radial menu item on behalf of its owning menu. Arrow,
/// Home and End keys pick another item from the containers of the menu's current item presenter,
/// using MenuItem.Index as the position in that list. Only items that are enabled and have content
/// qualify, and the search wraps around the list. Mouse enter, leave and click are passed to the
/// menu to show tooltips and open submenus.
/// </summary>
internal class RadialMenuItemNavigator {
    #region -->> Fields

    private C1.WPF.C1RadialMenuItem menuItem;

    #endregion

    #region -->> Properties

    public C1.WPF.C1RadialMenuItem MenuItem {
        get {
            return this.menuItem;
        }
        set {
            this.menuItem = value;
        }
    }

    #endregion

    #region -->> Construtors

    /// <summary>
    /// A null item throws at once, because every handler below dereferences MenuItem and its Menu.
    /// </summary>
    public RadialMenuItemNavigator(C1.WPF.C1RadialMenuItem item) {
        if (item == null) {
            throw new System.ArgumentNullException("item");
        }

        this.MenuItem = item;
    }

    #endregion

    #region -->> Methods

    /// <summary>
    /// Right and Down move forward, Left and Up move backward, Home and End jump to the ends. Any
    /// other key returns null.
    /// </summary>
    public virtual C1.WPF.C1RadialMenuItem GetItemForKey(System.Windows.Input.Key key) {

        C1.WPF.C1RadialMenuItem result = null;

        switch (key) {
            case System.Windows.Input.Key.Right:
            case System.Windows.Input.Key.Down:
                result = GetNextItem();
                break;

            case System.Windows.Input.Key.Left:
            case System.Windows.Input.Key.Up:
                result = GetPreviousItem();
                break;

            case System.Windows.Input.Key.Home:
                result = GetFirstItem();
                break;

            case System.Windows.Input.Key.End:
                result = GetLastItem();
                break;
        }

        return result;
    }

    public void HandleMouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
        this.MenuItem.Menu.ShowItemToolTip(this.MenuItem);
    }

    public void HandleMouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
        this.MenuItem.Menu.RestartToolTipTimer();
    }

    /// <summary>
    /// A submenu opens only when the item has children and does not show a selected item, and that
    /// click is marked handled. The click is also marked handled when the item has no content. A
    /// null e is allowed.
    /// </summary>
    public void HandleMouseClick(object sender, System.Windows.Input.MouseEventArgs e) {
        if (this.MenuItem.HasItems && !this.MenuItem.ShowSelectedItem) {
            this.MenuItem.Menu.OpenItemSubmenu(this.MenuItem);

            if (e != null) {
                e.Handled = true;
            }
        }

        if (e != null && !this.MenuItem.HasContent) {
            e.Handled = true;
        }
    }

    /// <summary>
    /// The search starts one past the current item and wraps with the modulo: with 5 items and
    /// Index 4, it starts at 0. If nothing qualifies, the current item is returned.
    /// </summary>
    public C1.WPF.C1RadialMenuItem GetNextItem() {
        System.Collections.Generic.IList<C1.WPF.C1RadialMenuItem> items = ItemsControlExtensions.GetContainers<C1.WPF.C1RadialMenuItem>(this.MenuItem.Menu._elementCurrentItemPresenter);
        C1.WPF.C1RadialMenuItem foundItem = FindEnabledItemForward(items, (this.MenuItem.Index + 1) % items.Count);
        return foundItem ?? this.MenuItem;
    }

    /// <summary>
    /// From Index 0 the search wraps to the last position: with 5 items it starts at 4.
    /// </summary>
    public C1.WPF.C1RadialMenuItem GetPreviousItem() {
        System.Collections.Generic.IList<C1.WPF.C1RadialMenuItem> items = ItemsControlExtensions.GetContainers<C1.WPF.C1RadialMenuItem>(this.MenuItem.Menu._elementCurrentItemPresenter);
        C1.WPF.C1RadialMenuItem foundItem = FindEnabledItemBackward(items, this.MenuItem.Index == 0 ? items.Count - 1 : this.MenuItem.Index - 1);
        return foundItem ?? this.MenuItem;
    }

    /// <summary>
    /// Unlike next and previous, this returns null when no item qualifies.
    /// </summary>
    public C1.WPF.C1RadialMenuItem GetFirstItem() {
        System.Collections.Generic.IList<C1.WPF.C1RadialMenuItem> items = ItemsControlExtensions.GetContainers<C1.WPF.C1RadialMenuItem>(this.MenuItem.Menu._elementCurrentItemPresenter);
        return FindEnabledItemForward(items, 0);
    }

    public C1.WPF.C1RadialMenuItem GetLastItem() {
        System.Collections.Generic.IList<C1.WPF.C1RadialMenuItem> items = ItemsControlExtensions.GetContainers<C1.WPF.C1RadialMenuItem>(this.MenuItem.Menu._elementCurrentItemPresenter);
        return FindEnabledItemBackward(items, items.Count - 1);
    }

    /// <summary>
    /// The first pass runs from startIndex to the end and the second from 0 up to startIndex, so
    /// each item is checked once. A negative startIndex is treated as 0 in the first pass.
    /// </summary>
    public C1.WPF.C1RadialMenuItem FindEnabledItemForward(System.Collections.Generic.IList<C1.WPF.C1RadialMenuItem> items, int startIndex) {
        for (int i = System.Math.Max(startIndex, 0); i < items.Count; i++) {
            C1.WPF.C1RadialMenuItem item = items[i];
            if (item.IsEnabled && item.HasContent) {
                return item;
            }
        }

        for (int i = 0; i < startIndex; i++) {
            C1.WPF.C1RadialMenuItem item = items[i];
            if (item.IsEnabled && item.HasContent) {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// This mirrors the forward search. It runs from startIndex down to 0, then from the last item
    /// down to just above startIndex. A startIndex past the end is clamped to the last item.
    /// </summary>
    public C1.WPF.C1RadialMenuItem FindEnabledItemBackward(System.Collections.Generic.IList<C1.WPF.C1RadialMenuItem> items, int startIndex) {
        for (int i = System.Math.Min(startIndex, items.Count - 1); i >= 0; i--) {
            C1.WPF.C1RadialMenuItem item = items[i];
            if (item.IsEnabled && item.HasContent) {
                return item;
            }
        }

        for (int i = items.Count - 1; i > startIndex; i--) {
            C1.WPF.C1RadialMenuItem item = items[i];
            if (item.IsEnabled && item.HasContent) {
                return item;
            }
        }

        return null;
    }

    #endregion
}

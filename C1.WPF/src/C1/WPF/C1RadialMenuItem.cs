namespace C1.WPF
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;

    /// <summary>
    /// Represents a segment of the radial menu.
    /// </summary>
    [TemplatePart(Name = C1RadialMenuItem.IconPresenterElementName, Type = typeof(ContentControl))]
    [TemplatePart(Name = C1RadialMenuItem.HeaderPresenterElementName, Type = typeof(ContentControl))]
    [TemplatePart(Name = C1RadialMenuItem.HeaderPanelElementName, Type = typeof(Grid))]
    [TemplatePart(Name = C1RadialMenuItem.ExpandButtonElementName, Type = typeof(Button))]
    [TemplatePart(Name = C1RadialMenuItem.CheckElementElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = C1RadialMenuItem.EnterStoryboardElementName, Type = typeof(Storyboard))]
    [TemplateVisualState(Name = "PointerOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Highlighted", GroupName = "HighlightedStates")]
    [TemplateVisualState(Name = "NonHighlighted", GroupName = "HighlightedStates")]
    public partial class C1RadialMenuItem : ItemsControl
    {
        /// <summary>
        /// Set to true when a template is applied and back to false if a required part is missing.
        /// Group registration and highlight tracking with the menu only run while it is true.
        /// </summary>
        internal bool _isLoaded;
        internal bool isTemplateApplied;

        /// <summary>
        /// Gates the IsPointerOverChanged event. Nothing shown here sets it to false, so the event
        /// is raised on every change.
        /// </summary>
        private bool _raiseIsPointerOverChanged = true;
        /// <summary>
        /// Backing delegate for the Click event. It is read and swapped atomically by the accessors
        /// below.
        /// </summary>
        private EventHandler<SourcedEventArgs> _click;
        private RadialMenuItemNavigator _interactionHandler;
        private ItemsControl _parentItem;
        private C1RadialMenu _menu;
        private C1RadialMenuItem _selectedItem;

        #region Click

        /// <summary>
        /// Occurs when the control is clicked.
        /// </summary>
        public event System.EventHandler<C1.WPF.SourcedEventArgs> Click
        {
            // Lock-free subscription. If another thread replaces _click between the read and
            // CompareExchange, the exchange returns that newer value, the loop retries with it,
            // and the other thread's handler is kept.
            add
            {
                EventHandler<SourcedEventArgs> eventHandler = this._click;
                EventHandler<SourcedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SourcedEventArgs>>(ref this._click, (EventHandler<SourcedEventArgs>)System.Delegate.Combine(eventHandler2, value), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
            // Same compare-and-retry loop as add, using Delegate.Remove. Removing a handler that
            // was never added leaves the list unchanged.
            remove
            {
                EventHandler<SourcedEventArgs> eventHandler = this._click;
                EventHandler<SourcedEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SourcedEventArgs>>(ref this._click, (EventHandler<SourcedEventArgs>)System.Delegate.Remove(eventHandler2, value), eventHandler);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Raises the <see cref="Click"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="SourcedEventArgs"/>.
        /// </param>
        protected virtual void OnClick(SourcedEventArgs e)
        {
            // Order matters: user handlers run first, then the menu-level notification, then the
            // command, and collapsing comes last so handlers still see an open menu.
            if (this._click != null)
            {
                this._click(this, e);
            }

            // Menu is not null-checked here, unlike OnChecked and OnUnchecked, so a click needs
            // the item to be inside a C1RadialMenu or to have Menu assigned.
            Menu.OnItemClick(e);

            // The command runs only if the item is enabled and CanExecute is true for the current
            // CommandParameter. Handlers and the menu notification above run either way.
            if (Command != null && IsEnabled && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }

            //collapse popup 
            if (CollapseOnClick)
            {
                // Only leaf items collapse the menu. An item with children keeps it open, even
                // with CollapseOnClick set.
                if (Items == null || Items.Count == 0)
                {
                    Menu.Collapse();
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether there is at least one handler registered
        /// for the <see cref="Click"/> event.
        /// </summary>
        protected bool IsClickSubscribed
        {
            get
            {
                return this._click != null;
            }
        }

        #endregion end of ['Click' event region]

        #region Checked and Unchecked

        /// <summary>
        /// Occurs when the value of the property <see cref="C1RadialMenuItem.IsChecked" /> has been changed
        /// to false.
        /// </summary>
        public event EventHandler<SourcedEventArgs> Unchecked;

        /// <summary>
        /// Called when the value of the property <see cref="C1RadialMenuItem.IsChecked" /> has been changed
        /// to false.
        /// </summary>
        /// <param name="e">
        /// A <see cref="SourcedEventArgs"/>.
        /// </param>
        protected virtual void OnUnchecked(SourcedEventArgs e)
        {
            if (Unchecked != null)
            {
                Unchecked(this, e);
            }

            if (Menu != null)
            {
                Menu.OnItemUnchecked(e);
            }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="C1RadialMenuItem.IsChecked"/> property becomes true.
        /// </summary>
        public event EventHandler<SourcedEventArgs> Checked;

        /// <summary>
        /// Called when the value of the property <see cref="C1RadialMenuItem.IsChecked" /> has been changed
        /// to true.
        /// </summary>
        /// <param name="e">
        /// A <see cref="SourcedEventArgs"/>.
        /// </param>
        protected virtual void OnChecked(SourcedEventArgs e)
        {
            if (Checked != null)
            {
                Checked(this, e);
            }

            if (Menu != null)
            {
                Menu.OnItemChecked(e);
            }
        }

        #endregion

        #region Index

        /// <summary>
        /// Gets the index of the item within the items' container.
        /// </summary>
        public virtual int Index
        {
            get
            {
                // The index comes from the menu's current-level presenter, not from ParentItem. It
                // is 0 when that presenter is null, and it is -1 when this item is not one of that
                // presenter's containers.
                ItemsControl itemPresenter = this.Menu._elementCurrentItemPresenter;
                return itemPresenter == null ? 0 : itemPresenter.ItemContainerGenerator.IndexFromContainer(this);
            }
        }

        #endregion

        #region Child properties storage

        /// <summary>
        /// Gets a value that indicates whether the item has any child items.
        /// </summary>
        public bool HasItems
        {
            // True for any child item, including raw Brush or Color data items that have no
            // generated container.
            get { return Items.Count > 0; }
        }

        /// <summary>
        /// Gets a value that indicates whether the item has any child items or some content.
        /// </summary>
        public virtual bool HasContent
        {
            // An item with none of these shows nothing and ignores clicks (see
            // HandlePointerClicked) and highlighting (see UpdateIsHighlighted).
            get { return HasItems || Header != null || Icon != null || DataContext != null; }
        }

        #endregion

        #region Internal

        /// <summary>
        /// Set from outside this class. Mouse enter and leave skip notification when it is null,
        /// but HandlePointerClicked and HandleKey call it without a check.
        /// </summary>
        internal RadialMenuItemNavigator InteractionHandler
        {
            get
            {
                return _interactionHandler;
            }
            set
            {
                _interactionHandler = value;
            }
        }

        /// <summary>
        /// Gets the parent items control of the item.
        /// </summary>
        public ItemsControl ParentItem
        {
            get
            {
                // The lookup is cached only once it finds something; a null result is retried on
                // the next access. OnItemsChanged of a parent item sets this directly for items
                // added as C1RadialMenuItem objects.
                if (_parentItem == null)
                {
                    _parentItem = VTreeHelper.GetParentOfType(this, typeof(ItemsControl)) as ItemsControl;
                }
                return _parentItem;
            }
            internal set
            {
                _parentItem = value;
            }
        }

        /// <summary>
        /// Reference to the Menu object.
        /// </summary>
        public C1RadialMenu Menu
        {
            get
            {
                // Resolved lazily from the visual tree and cached once found. Items that are not
                // in the tree, such as the color containers built in ChildItems, need Menu
                // assigned explicitly.
                if (_menu == null)
                {
                    _menu = VTreeHelper.GetParentOfType(this, typeof(C1RadialMenu)) as C1RadialMenu;
                }
                return _menu;
            }
            internal set
            {
                _menu = value;
            }
        }

        /// <summary>
        /// A new list is built on every access, so callers that index it repeatedly pay for
        /// repeated enumeration. Items whose container is not a C1RadialMenuItem are skipped,
        /// except under C1RadialColorItem, so the list can be shorter than Items.
        /// </summary>
        internal IList<C1RadialMenuItem> ChildItems
        {
            get
            {
                // Fresh list per call; adding to it does not change Items.
                IList<C1RadialMenuItem> container = new List<C1RadialMenuItem>();

                foreach (object item in Items)
                {
                    // A generated container is used as is; for a C1RadialColorItem, raw data gets
                    // a new container below instead.
                    if ((ItemsControlExtensions.GetContainer(this, item) is C1RadialMenuItem subContainer))
                    {
                        container.Add(subContainer);
                    }
                    else if (this is C1RadialColorItem)
                    {
                        //create menuItemContainer
                        var createdContainer = new C1RadialColorItem();

                        //link new C1RadialMenuItem to this menu
                        createdContainer.Menu = Menu;

                        //assign parent item here
                        createdContainer.ParentItem = this;

                        //assign data from CollectionViewItems to menu items
                        if (item is Brush)
                        {
                            // A data item that is neither Brush nor Color still gets a container,
                            // left with its default Brush and Color.
                            createdContainer.Brush = item as Brush;
                        }
                        else if (item is Color)
                        {
                            createdContainer.Color = (Color)item;
                        }

                        //save container
                        container.Add(createdContainer);
                    }

                }

                return container;
            }
        }

        /// <summary>
        /// Precedence: the selected child's display value, then ToolTip, then a TextBlock header's
        /// Text, then a non-element header, then DataContext. A header that is a FrameworkElement
        /// other than TextBlock is skipped and falls through to DataContext.
        /// </summary>
        internal virtual object DisplayValue
        {
            get
            {
                object res = null;
                // This recurses into nested selected items, so a chain of ShowSelectedItem levels
                // reports the innermost selection.
                if (SelectedItem != null)
                {
                    res = SelectedItem.DisplayValue;
                }
                res = res ?? ToolTip;
                if (res == null && Header != null)
                {
                    if (Header is TextBlock)
                    {
                        res = ((TextBlock)Header).Text;
                    }
                    else if (!(Header is FrameworkElement))
                    {
                        // Header is non-null here, so this always yields Header.
                        res = Header ?? this.DataContext;
                    }
                }
                return res ?? this.DataContext;
            }
        }

        /// <summary>
        /// Selected <see cref="C1RadialMenuItem"/> in this <see cref="C1RadialMenuItem"/>.
        /// </summary>
        protected C1RadialMenuItem SelectedItem
        {
            get
            {
                // The cached child stays until SelectedIndex changes (see OnSelectedIndexChanged).
                // SelectedIndex defaults to 0, so with ShowSelectedItem on, the first child is
                // chosen unless the index is set to a negative value. The lookup indexes
                // ChildItems, not Items.
                if (_selectedItem == null && ShowSelectedItem && SelectedIndex >= 0 && SelectedIndex < ChildItems.Count)
                {
                    _selectedItem = ChildItems[SelectedIndex];

                    // Children that were never in the visual tree cannot resolve Menu themselves,
                    // so they borrow the parent's.
                    if (_selectedItem.Menu == null)
                    {
                        _selectedItem.Menu = Menu;
                    }
                }
                return _selectedItem;
            }
        }

        #endregion

        #region Dependency properties

        #region 'Angle' property

        /// <summary>
        /// Angle in the radial menu where menu item is placed. 
        /// In degrees. In XAML may be specified also as string with 'deg' 
        /// modifier (for example '10deg'), or as 'grad' for gradians or 'rad' for radians.
        /// </summary>
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.Angle"/> property.
        /// </summary>
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register(
                "Angle",
                typeof(double),
                typeof(C1RadialMenuItem),
                new PropertyMetadata((double)0));

        #endregion end of ['Angle' property]

        #region 'ExpandAreaThickness' property

        /// <summary>
        /// Thickness of the item's invisible zone used to expand the item. When user hovers pointer over this zone,
        /// the corresponding item is expanded and next level items are displayed in this area.
        /// </summary>
        public double ExpandAreaThickness
        {
            get { return (double)GetValue(ExpandAreaThicknessProperty); }
            set { SetValue(ExpandAreaThicknessProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.ExpandAreaThickness"/> property.
        /// </summary>
        public static readonly DependencyProperty ExpandAreaThicknessProperty =
            DependencyProperty.Register(
                "ExpandAreaThickness",
                typeof(double),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(25.0));

        #endregion end of ['ExpandAreaThickness' property]

        #region 'CenterPoint' property

        /// <summary>
        /// Center point of the menu item (in the radial menu coordinate system). Internal, not for customization.
        /// </summary>
        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.CenterPoint"/> property.
        /// </summary>
        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register(
                "CenterPoint",
                typeof(Point),
                typeof(C1RadialMenuItem),
                null);

        #endregion 'CenterPoint' property

        #region 'OuterArc', 'ExpandArc' and 'CheckArc' properties

        /// <summary>
        /// Definition of the arc segment that is used for this menu item. Internal, not for customization.
        /// </summary>
        public ArcSegmentDef OuterArc
        {
            get { return (ArcSegmentDef)GetValue(OuterArcProperty); }
            set { SetValue(OuterArcProperty, value); }
        }


        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.OuterArc"/> property.
        /// </summary>
        public static readonly DependencyProperty OuterArcProperty =
            DependencyProperty.Register(
                "OuterArc",
                typeof(ArcSegmentDef),
                typeof(C1RadialMenuItem),
                null);

        /// <summary>
        /// Definition of the arc segment that is used to expand this menu item. Internal, not for customization.
        /// </summary>
        public ArcSegmentDef ExpandArc
        {
            get { return (ArcSegmentDef)GetValue(ExpandArcProperty); }
            set { SetValue(ExpandArcProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.ExpandArc"/> property.
        /// </summary>
        public static readonly DependencyProperty ExpandArcProperty =
            DependencyProperty.Register(
                "ExpandArc",
                typeof(ArcSegmentDef),
                typeof(C1RadialMenuItem),
                null);

        /// <summary>
        /// Definition of the arc segment that is used to display checkmark for this menu item. Internal, not for customization.
        /// </summary>
        public ArcSegmentDef CheckArc
        {
            get { return (ArcSegmentDef)GetValue(CheckArcProperty); }
            set { SetValue(CheckArcProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.CheckArc"/> property.
        /// </summary>
        public static readonly DependencyProperty CheckArcProperty =
            DependencyProperty.Register(
                "CheckArc",
                typeof(ArcSegmentDef),
                typeof(C1RadialMenuItem),
                null);


        #endregion end of ['OuterArc', 'ExpandArc' and 'CheckArc' properties]

        #region 'Command' property

        /// <summary>
        /// Command to associate with the button.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.Command"/> property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                "Command",
                typeof(ICommand),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = (ICommand)e.OldValue;

                        // Moves the CanExecuteChanged subscription from the old command to the new
                        // one and refreshes the enabled state.
                        target.OnCommandChanged(oldValue);
                    }));

        #endregion end of ['Command' property]

        #region 'CommandParameter' property

        /// <summary>
        /// Parameter of the command associated with the button.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.CommandParameter"/> property.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(
                "CommandParameter",
                typeof(object),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = e.OldValue;

                        // A new parameter can change CanExecute, so the state is re-evaluated.
                        target.OnCommandParameterChanged(oldValue);
                    }));

        #endregion end of ['CommandParameter' property]

        #region 'ForcePointerOver' property

        /// <summary>
        /// Enables or disables visual highlight of the menu item.
        /// Used by menu context if user is navigating through menu items with keyboard.
        /// </summary>
        internal bool ForcePointerOver
        {
            get { return (bool)GetValue(ForcePointerOverProperty); }
            set { SetValue(ForcePointerOverProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.ForcePointerOver"/> property.
        /// </summary>
        internal static readonly DependencyProperty ForcePointerOverProperty =
            DependencyProperty.Register(
                "ForcePointerOver",
                typeof(bool),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = (bool)e.OldValue;

                        // Keyboard navigation sets this to show the PointerOver state without a
                        // real pointer.
                        target.OnForcePointerOverChanged(oldValue);
                    }));

        #endregion end of ['ForcePointerOver' property]

        #region 'GroupName' property

        /// <summary>
        /// The name of the group for menu items what are radio-buttoned.
        /// </summary>
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.GroupName"/> property.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register(
                "GroupName",
                typeof(string),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = (string)e.OldValue;

                        // Regrouping happens only after a template has been applied. Earlier
                        // changes are not registered here.
                        target.OnGroupNameChanged(oldValue);
                    }));

        #endregion end of ['GroupName' property]

        #region 'Header' property

        /// <summary>
        /// Content of the menu item. May be any object or UI element.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.Header"/> property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(
                "Header",
                typeof(object),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = e.OldValue;

                        target.OnHeaderChanged(oldValue);
                    }));

        /// <summary>
        /// Obtains the Header.
        /// </summary>
        /// <param name="oldValue">Old Value.</param>
        protected virtual void OnHeaderChanged(object oldValue)
        {
            // Does nothing until the template supplies a header presenter. OnTemplatePartsSet
            // calls it again once the parts exist.
            if (_elementHeaderPresenter != null)
            {
                C1RadialMenuItem menuItem = this;

                //display SelectedItems Header
                if (SelectedItem != null && SelectedItem.Header != null && (SelectedItemOptions & SelectedItemOptions.Header) != 0)
                {
                    // The selected child's header is shown in this item's presenter. Its own
                    // presenter is emptied first because a UI element can have only one visual
                    // parent.
                    menuItem = SelectedItem;
                    SelectedItem.ClearPresenterContent();
                }

                // A parent ItemTemplate wins over HeaderTemplate and is given Header, or
                // DataContext when Header is null, so data-bound items render through the parent's
                // template.
                if (menuItem.ParentItem != null && menuItem.ParentItem.ItemTemplate != null)
                {
                    _elementHeaderPresenter.ContentTemplate = menuItem.ParentItem.ItemTemplate;
                    _elementHeaderPresenter.Content = menuItem.Header ?? menuItem.DataContext;
                }
                else
                {
                    // Falls back to this item's own HeaderTemplate when the selected child has
                    // none.
                    _elementHeaderPresenter.ContentTemplate = menuItem.HeaderTemplate ?? this.HeaderTemplate;
                    _elementHeaderPresenter.Content = menuItem.Header;
                }
            }
        }

        #endregion end of ['Header' property]

        #region 'HeaderTemplate' property

        /// <summary>
        /// Template that is used when displaying <see cref="C1RadialMenuItem.Header"/> property.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.HeaderTemplate"/> property.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register(
                "HeaderTemplate",
                typeof(DataTemplate),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = e.OldValue as DataTemplate;

                        target.OnHeaderTemplateChanged(oldValue);
                    }));

        /// <summary>
        /// Obtains the HeaderTemplate.
        /// </summary>
        /// <param name="oldValue">Old Value.</param>
        private void OnHeaderTemplateChanged(DataTemplate oldValue)
        {
            // The argument is ignored by OnHeaderChanged; null is passed only to satisfy the
            // signature.
            OnHeaderChanged(null);

            // The parent displays this item's header when this item is its selected child, so the
            // parent has to re-render too.
            if (ParentItem is C1RadialMenuItem && ((C1RadialMenuItem)ParentItem).SelectedItem == this)
            {
                ((C1RadialMenuItem)ParentItem).OnHeaderChanged(null);
            }
        }

        #endregion end of ['HeaderTemplate' property]

        #region 'AccentBrush' property

        /// <summary>
        /// Accent brush for the menu item.
        /// </summary>
        public Brush AccentBrush
        {
            get { return (Brush)GetValue(AccentBrushProperty); }
            set { SetValue(AccentBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.AccentBrush"/> property.
        /// </summary>
        public static readonly DependencyProperty AccentBrushProperty =
            DependencyProperty.Register(
                "AccentBrush",
                typeof(Brush),
                typeof(C1RadialMenuItem),
                null);

        #endregion AccentBrush Property

        #region 'Icon' property

        /// <summary>
        /// Content of the menu item. May be any object or UI element.
        /// </summary>
        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.Icon"/> property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(
                "Icon",
                typeof(object),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = e.OldValue;

                        target.OnIconChanged(oldValue);
                    }));

        /// <summary>
        /// Obtains the Icon.
        /// </summary>
        /// <param name="oldValue">Old Value.</param>
        private void OnIconChanged(object oldValue)
        {
            // Mirrors OnHeaderChanged: the selected child's icon moves into this presenter, with
            // the child's IconStyle, or this item's IconStyle when the child has none.
            if (_elementIconPresenter != null)
            {
                C1RadialMenuItem menuItem = this;

                //display SelectedItems Icon
                if (SelectedItem != null && SelectedItem.Icon != null && (SelectedItemOptions & SelectedItemOptions.Icon) != 0)
                {
                    menuItem = SelectedItem;
                    SelectedItem.ClearPresenterContent();
                }

                _elementIconPresenter.Style = menuItem.IconStyle ?? this.IconStyle;
                _elementIconPresenter.Content = menuItem.Icon;
            }
        }

        #endregion end of ['Icon' property]

        #region 'IconStyle' property

        /// <summary>
        /// Style that is used when displaying <see cref="C1RadialMenuItem.Icon"/> property.
        /// </summary>
        public Style IconStyle
        {
            get { return (Style)GetValue(IconStyleProperty); }
            set { SetValue(IconStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.IconStyle"/> property.
        /// </summary>
        public static readonly DependencyProperty IconStyleProperty =
            DependencyProperty.Register(
                "IconStyle",
                typeof(Style),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = e.OldValue as Style;

                        target.OnIconStyleChanged(oldValue);
                    }));

        /// <summary>
        /// Obtains the IconStyle.
        /// </summary>
        /// <param name="oldValue">Old Value.</param>
        private void OnIconStyleChanged(Style oldValue)
        {
            // Re-renders this icon and, if this item is the parent's selected child, the parent's
            // copy of it.
            OnIconChanged(null);

            if (ParentItem is C1RadialMenuItem && ((C1RadialMenuItem)ParentItem).SelectedItem == this)
            {
                ((C1RadialMenuItem)ParentItem).OnIconChanged(null);
            }
        }

        #endregion end of ['IconStyle' property]

        #region 'IsCheckable' property

        /// <summary>
        /// Defines whether the menu item is checkable. If it is so, small checkmark icon appears near the item
        /// when the item's <see cref="IsChecked"/> property is true.
        /// </summary>
        public bool IsCheckable
        {
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.IsCheckable"/> property.
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty =
            DependencyProperty.Register(
                "IsCheckable",
                typeof(bool),
                typeof(C1RadialMenuItem),
                null);

        #endregion end of ['IsCheckable' property]

        #region 'IsChecked' property

        /// <summary>
        /// Defines whether the menu item is checked or not. If <see cref="IsCheckable"/> property is set,
        /// checkmark icon appears near item when <see cref="IsChecked"/> property is set to true.
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.IsChecked"/> property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(
                "IsChecked",
                typeof(bool),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = (bool)e.OldValue;

                        target.OnIsCheckedChanged(oldValue);
                    }));

        #endregion end of ['IsChecked' property]

        #region 'IsHighlighted' property

        /// <summary>
        /// Defines whether the menu item is highlighted or not. This property signals that
        /// highlighted item is currently highlighted and is ready to expand or to be clicked.
        /// </summary>
        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.IsHighlighted"/> property.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register(
                "IsHighlighted",
                typeof(bool),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = (bool)e.OldValue;

                        target.OnIsHighlightedChanged(oldValue);
                        // The visual state is switched on every change. When the template is
                        // applied, ChangeVisualStateHighlighted is called separately.
                        target.ChangeVisualStateHighlighted(true);
                    }));

        #endregion end of ['IsHighlighted' property]

        #region 'IsPointerOver' property and IsPointerOverChanged event

        /// <summary>
        /// Gets a value that indicates whether the mouse pointer is over the render area.
        /// </summary>
        public bool IsPointerOver
        {
            get { return (bool)GetValue(IsPointerOverProperty); }
            internal set { SetValue(IsPointerOverProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.IsPointerOver"/> property.
        /// </summary>
        public static readonly DependencyProperty IsPointerOverProperty =
            DependencyProperty.Register(
                "IsPointerOver",
                typeof(bool),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = (bool)e.OldValue;

                        // Visual state is refreshed before listeners see the event.
                        target.OnIsPointerOverChanged(oldValue);
                        if (target.IsPointerOverChanged != null && target._raiseIsPointerOverChanged)
                        {
                            target.IsPointerOverChanged(target,
                                new PropertyChangedEventArgs<bool>
                                {
                                    OldValue = (bool)e.OldValue,
                                    NewValue = (bool)e.NewValue
                                });
                        }
                    }));

        /// <summary>
        /// Occurs when the value of the <see cref="C1RadialMenuItem.IsPointerOver"/> property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsPointerOverChanged;
        #endregion IsPointerOverChanged event

        #region 'TextAlignment' property

        /// <summary>
        /// Indicates the horizontal alignment of the text within the menu item.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.TextAlignment"/> property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register(
                "TextAlignment",
                typeof(TextAlignment),
                typeof(C1RadialMenuItem),
                null);

        #endregion

        #region 'TextDecorations' property

        /// <summary>
        /// Text decorations applied to the text within the item.
        /// </summary>
        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.TextDecorations"/> property.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register(
                "TextDecorations",
                typeof(TextDecorationCollection),
                typeof(C1RadialMenuItem),
                null);

        #endregion

        #region 'TextWrapping' property

        /// <summary>
        /// Setting the TextWrapping to Wrap or WrapWithOverflow causes the content, header or
        /// tooltip of the items in the menu to wrap (including TextBlock, ContentPresenter etc.) .
        /// </summary>
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.TextWrapping"/> property.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(
                "TextWrapping",
                typeof(TextWrapping),
                typeof(C1RadialMenuItem),
                null);

        #endregion

        #region 'ToolTip' property

        /// <summary>
        /// Content of the menu item's tooltip. May be any object or UI element.
        /// </summary>
        public object ToolTip
        {
            get { return GetValue(ToolTipProperty); }
            set { SetValue(ToolTipProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.ToolTip"/> property.
        /// </summary>
        public static readonly DependencyProperty ToolTipProperty =
            DependencyProperty.Register(
                "ToolTip",
                typeof(object),
                typeof(C1RadialMenuItem),
                null);

        #endregion end of ['ToolTip' property]

        #region 'ShowSelectedItem' property

        /// <summary>
        /// Defines whether RadialMenu shows inner menu item as selected item.
        /// <para>When <b>ShowSelectedItem</b> is set to <b>true</b> Popup settings are set alongside with
        /// <see cref="C1RadialMenu.SelectedItemOptions"/> and <see cref="C1RadialMenu.SelectedItemOptions"/></para>.
        /// <para>To clean the selection set the <b>SelectedIndex</b> to 0. SelectedIndex with <b>ShowSelectedItem</b>
        /// are set in <b>SelectItem</b> of <see cref="C1RadialMenu.SelectItem"/> or
        /// <see cref="C1RadialMenu.SelectItemScreenCoords"/></para>.
        /// </summary>
        public bool ShowSelectedItem
        {
            get { return (bool)GetValue(ShowSelectedItemProperty); }
            set { SetValue(ShowSelectedItemProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.ShowSelectedItem"/> property.
        /// </summary>
        public static readonly DependencyProperty ShowSelectedItemProperty =
            DependencyProperty.Register(
                "ShowSelectedItem",
                typeof(bool),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(false));

        #endregion end of ['ShowSelectedItem' property]

        #region 'SelectedItemOptions' property

        /// <summary>
        /// Defines which values of <b>SelectedItem</b> will shown by RadialMenu.
        /// <para>For example if <b>SelectedItemOptions</b> is set to <see cref="C1.WPF.SelectedItemOptions.Header"/>
        /// then <b>RadialMenu</b> will show <b>Header</b> of this item instead of item's header.</para>
        /// <para>By default <b>ShowSelectedItem</b> is set to <see cref="C1.WPF.SelectedItemOptions.All"/>.</para>
        /// </summary>
        public SelectedItemOptions SelectedItemOptions
        {
            get { return (SelectedItemOptions)GetValue(SelectedItemOptionsProperty); }
            set { SetValue(SelectedItemOptionsProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.SelectedItemOptions"/> property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemOptionsProperty =
            DependencyProperty.Register(
                "SelectedItemOptions",
                typeof(SelectedItemOptions),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(SelectedItemOptions.All,
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = (SelectedItemOptions)e.OldValue;

                        target.OnSelectedItemOptionsChanged(oldValue);
                    }));

        /// <summary>
        /// Obtains the SelectedItemOptions.
        /// </summary>
        /// <param name="oldValue">Old Value.</param>
        private void OnSelectedItemOptionsChanged(SelectedItemOptions oldValue)
        {
            // Re-renders both presenters so the new mask decides again whether this item's or the
            // selected child's icon and header are shown.
            OnIconChanged(Icon);
            OnHeaderChanged(Header);
        }

        #endregion 'SelectedItemOptions' property

        #region 'SelectedIndex' property

        /// <summary>
        /// Gets or sets the index of the selected item.
        /// <para>Selected index must be in the range between -1 and 
        /// <see cref="SectorCount" /> -1</para>
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.SelectedIndex"/> property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(
                "SelectedIndex",
                typeof(int),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(
                    0,
                    (s, e) =>
                    {
                        var target = s as C1RadialMenuItem;
                        var oldValue = (int)e.OldValue;

                        target.OnSelectedIndexChanged(oldValue);
                    }));

        /// <summary>
        /// Obtains the SelectedIndex.
        /// </summary>
        /// <param name="oldValue">Old Value.</param>
        protected virtual void OnSelectedIndexChanged(int oldValue)
        {
            //performs flush of _selectedItem
            _selectedItem = null;
        }

        #endregion end of ['SelectedIndex' property]

        #region 'AutoSelect' property

        /// <summary>
        /// Whenever specified item is clicked this property defines whether this value should
        /// be automatically set as SelectedIndex value.
        /// </summary>
        public bool AutoSelect
        {
            get { return (bool)GetValue(AutoSelectProperty); }
            set { SetValue(AutoSelectProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.AutoSelect"/> property.
        /// </summary>
        public static readonly DependencyProperty AutoSelectProperty =
            DependencyProperty.Register(
                "AutoSelect",
                typeof(bool),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(false));

        #endregion AutoSelect Property

        #region 'IsSelectable' property

        /// <summary>
        /// If <b>True</b> sets <b>AutoSelect</b> to this item and resets <b>SelectedIndex</b> of the parent item.
        /// By default <b>IsSelectable</b> is set to <b>True</b>.
        /// </summary>
        public bool IsSelectable
        {
            get { return (bool)GetValue(IsSelectableProperty); }
            set { SetValue(IsSelectableProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.IsSelectable"/> property.
        /// </summary>
        public static readonly DependencyProperty IsSelectableProperty =
            DependencyProperty.Register(
                "IsSelectable",
                typeof(bool),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(true));

        #endregion end of ['IsSelectable' property]

        #region 'SectorCount' property

        /// <summary>
        /// Gets the number of sectors to draw. Once when the sector count
        /// exceeds the value of <see cref="C1RadialMenu.MaxSectorCount" />.
        /// Menu Item starts paging items separated by special navigation item
        /// (like 'Next' / 'Previous' or 'Up' / 'Down' buttons).
        /// </summary>
        public int SectorCount
        {
            get { return (int)GetValue(SectorCountProperty); }
            set { SetValue(SectorCountProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.SectorCount"/> property.
        /// </summary>
        public static readonly DependencyProperty SectorCountProperty =
            DependencyProperty.Register(
                "SectorCount",
                typeof(int),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(-1));

        #endregion end of ['SectorCount' property]

        #region 'DisplayIndex' property

        /// <summary>
        /// Defines index of the item to display. Usually this value is set automatically.
        /// </summary>
        public int DisplayIndex
        {
            get { return (int)GetValue(DisplayIndexProperty); }
            set { SetValue(DisplayIndexProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.DisplayIndex"/> property.
        /// </summary>
        public static readonly DependencyProperty DisplayIndexProperty =
            DependencyProperty.Register(
                "DisplayIndex",
                typeof(int),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(-1));

        #endregion end of ['DisplayIndex' property]

        #region 'ItemContainerStyle' property

        /// <summary>
        /// Style of the <see cref="C1RadialColorItem"/>. Applies only when <see cref="ColorsVisibility"/> is set
        /// to <see cref="Visibility.Visible"/>.
        /// </summary>
        public Style ItemContainerStyle
        {
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.ItemContainerStyle"/> property.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register(
                "ItemContainerStyle",
                typeof(Style),
                typeof(C1RadialMenuItem),
                null);

        #endregion ItemContainerStyle Property

        #region 'CollapseOnClick' property

        /// <summary>
        /// Defines whether menu is collapsed after this item is clicked.
        /// </summary>
        public bool CollapseOnClick
        {
            get { return (bool)GetValue(CollapseOnClickProperty); }
            set { SetValue(CollapseOnClickProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.CollapseOnClick"/> property.
        /// </summary>
        public static readonly DependencyProperty CollapseOnClickProperty =
            DependencyProperty.Register(
                "CollapseOnClick",
                typeof(bool),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(false));

        #endregion CollapseOnClick Property


        #region 'FocusCuesVisibility' property

        /// <summary>
        /// Indicates whether the stroke is visible or hidden when the corresponding element gets focus.
        /// The default value is <see cref="Visibility.Visible"/> which means the stroke is visible.
        /// If you set this property to <see cref="Visibility.Collapsed"/> the stroke is hidden when
        /// the corresponding element gets focus.
        /// </summary>
        public Visibility FocusCuesVisibility
        {
            get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
            set { SetValue(FocusCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.FocusCuesVisibility"/> property.
        /// </summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty =
            DependencyProperty.Register(
                "FocusCuesVisibility",
                typeof(Visibility),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(Visibility.Visible));

        #endregion FocusCuesVisibility Property

        #region 'DisabledCuesVisibility' property

        /// <summary>
        /// Indicates whether the Ellipse is visible or hidden when the corresponding element gets focus.
        /// Default value is <see cref="System.Windows.Visibility.Visible"/>.
        /// </summary>
        public Visibility DisabledCuesVisibility
        {
            get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
            set { SetValue(DisabledCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.DisabledCuesVisibility"/> property.
        /// </summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty =
            DependencyProperty.Register(
                "DisabledCuesVisibility",
                typeof(Visibility),
                typeof(C1RadialMenuItem),
                new PropertyMetadata(Visibility.Visible));

        #endregion DisabledCuesVisibility Property

        #region 'HeaderBackground' property

        /// <summary>
        /// A brush that fills the expand area of the <see cref="C1RadialMenuItem"/> item.
        /// </summary>
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }


        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.HeaderBackground"/> property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register(
                "HeaderBackground",
                typeof(Brush),
                typeof(C1RadialMenuItem),
                null);

        #endregion 'HeaderBackground' Property


        #region 'HeaderForeground' property

        /// <summary>
        /// A brush that fills the foreground of the expand area <see cref="C1RadialMenuItem"/>.
        /// </summary>
        public Brush HeaderForeground
        {
            get { return (Brush)GetValue(HeaderForegroundProperty); }
            set { SetValue(HeaderForegroundProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1RadialMenuItem.HeaderForeground"/> property.
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty =
            DependencyProperty.Register(
                "HeaderForeground",
                typeof(Brush),
                typeof(C1RadialMenuItem),
                null);

        #endregion 'HeaderForeground' Property

        #endregion end of ['Dependency properties']

        #region Construction and initialization

        static C1RadialMenuItem()
        {
            // Makes the default style keyed on this type apply.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(C1RadialMenuItem),
                new FrameworkPropertyMetadata(typeof(C1RadialMenuItem)));
        }

        public C1RadialMenuItem()
        {
            // Loaded has two handlers: this one sets the highlight state, and OnLoaded (added in
            // InitializePublicProperties) sets the common state.
            this.Loaded += this.C1RadialMenuItem_Loaded;
            this.InitializePublicProperties();
        }

        /// <summary>
        /// Sets initial values to public properties.
        /// </summary>
        private void InitializePublicProperties()
        {
            this.IsEnabledChanged += this.OnIsEnabledChanged;
            this.Loaded += this.OnLoaded;

            // Items are not tab stops; HandlePointerClicked moves keyboard focus to the menu, and
            // keys reach items through HandleKey.
            this.IsTabStop = false;

            // Each item gets its own arc instances, since the dependency properties register no
            // default value.
            this.OuterArc = new ArcSegmentDef();
            this.ExpandArc = new ArcSegmentDef();
            this.CheckArc = new ArcSegmentDef();
        }

        #endregion end of ['Construction and initialization']

        #region Template Part

        #region 'IconPresenter' template part

        private void InitializeIconPresenterPart()
        {
        }

        /// <summary>
        /// Gets or sets the reference of the IconPresenterElementName template part.
        /// </summary>
        internal ContentControl _elementIconPresenter;

        /// <summary>
        /// Identifies the IconPresenterElementName template part name.
        /// </summary>
        internal const string IconPresenterElementName = "IconPresenter";

        #endregion 'IconPresenter' template part

        #region 'HeaderPresenterElementName' template part

        internal ContentControl _elementHeaderPresenter;

        /// <summary>
        /// Identifies the HeaderPresenterElementName template part name.
        /// </summary>
        internal const string HeaderPresenterElementName = "HeaderPresenter";

        private void InitializeHeaderPresenterPart()
        {
        }

        #endregion end of ['HeaderPresenterElementName' template part]

        #region 'HeaderPanel' template part

        /// <summary>
        /// Gets or sets the reference of the HeaderPanelElementName template part.
        /// </summary>
        internal Grid _elementHeaderPanel;

        /// <summary>
        /// Identifies the HeaderPanelElementName template part name.
        /// </summary>
        internal const string HeaderPanelElementName = "HeaderPanel";

        private void InitializeHeaderPanelPart()
        {
        }
        #endregion 'HeaderPanel' template part

        #region 'ExpandButton' template part

        /// <summary>
        /// Gets or sets the reference of the ExpandButtonElementName template part.
        /// </summary>
        internal Button _elementExpandButton;

        /// <summary>
        /// Identifies the ExpandButtonElementName template part name.
        /// </summary>
        internal const string ExpandButtonElementName = "ExpandButton";

        private void InitializeExpandButtonPart()
        {
            // The expand button opens the submenu on click, or on hover with the left button held
            // (see ExpandButton_MouseEnter).
            _elementExpandButton.Click += this.Button_Click;
            _elementExpandButton.MouseEnter += this.ExpandButton_MouseEnter;
            _elementExpandButton.MouseLeave += this.ExpandButton_MouseLeave;
        }

        #endregion end of ['ExpandButton' template part]

        #region 'CheckElement' template part

        /// <summary>
        /// Gets or sets the reference of the CheckElementElementName template part.
        /// </summary>
        internal FrameworkElement _elementCheckElement;

        /// <summary>
        /// Identifies the CheckElementElementName template part name.
        /// </summary>
        internal const string CheckElementElementName = "CheckElement";

        #endregion end of ['CheckElement' template part]

        #region 'EnterStoryboard' template part

        /// <summary>
        /// Gets the storyboard that adds some lightness and animation when menu is displayed instead of previous menu level.
        /// </summary>
        internal Storyboard _elementEnterStoryboard;

        /// <summary>
        /// Identifies the EnterStoryboardElementName template part name.
        /// </summary>
        internal const string EnterStoryboardElementName = "EnterStoryboard";

        #endregion end of ['EnterStoryboard' template part]

        #region Template part helper functions

        /// <summary>
        /// Missing parts are appended to notFoundErrors rather than thrown here, so OnApplyTemplate
        /// can report every missing part at once.
        /// </summary>
        private T GetTemplatePartField<T>(string name, bool isRequired, ref string notFoundErrors) where T : class
        {
            DependencyObject item = GetTemplateChild(name);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, item, isRequired, ref notFoundErrors);
            return item as T;
        }

        private static T GetResource<T>(FrameworkElement element, string name, bool isRequired, ref string notFoundErrors) where T : class
        {
            object item = element.Resources[name];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, item, isRequired, ref notFoundErrors);
            return item as T;
        }

        private static Storyboard GetResource(FrameworkElement element, string name, bool isRequired, ref string notFoundErrors)
        {
            return GetResource<Storyboard>(element, name, isRequired, ref notFoundErrors);
        }

        #endregion end of ['Template part helper functions']

        #region Template parts event handling functions

        /// <summary>
        /// A handler of the ExpandButton.Click event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //Open the next menu level
            Menu.OpenItemSubmenu(this);
            // Marked handled so the click does not bubble to the item and also fire
            // HandlePointerClicked.
            e.Handled = true;
        }

        /// <summary>
        /// A handler of the ExpandButton.MouseEnter event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void ExpandButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // A pointer entering the expand button while this item still counts as pointer-over
            // clears IsHighlighted; see UpdateIsHighlighted.
            UpdateIsHighlighted();
            // Dragging into the expand button with the left button down opens the submenu without
            // a click.
            if (!e.Handled && e.LeftButton == MouseButtonState.Pressed)
            {
                this.Menu.OpenItemSubmenu(this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// A handler of the ExpandButton.MouseLeave event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void ExpandButton_MouseLeave(object sender, MouseEventArgs e)
        {
            // Recomputes the highlight state: with the expand button no longer under the mouse, a
            // pointer-over item becomes highlighted again.
            UpdateIsHighlighted();
        }

        #endregion end of ['Template parts event handling functions']

        #endregion end of ['Template Part']

        #region Event handlers

        /// <summary>
        /// Handles the IsEnabledChanged event for this instance.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.
        /// </param>
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Handles the Loaded event for this instance.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="RoutedEventArgs"/> instance containing the event data.
        /// </param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // No transitions on load, so the first state appears immediately.
            this.ChangeVisualStateCommon(false);
        }

        private void Enter()
        {
            // A null event marks a keyboard activation, which skips the mouse-press check in
            // HandlePointerClicked.
            HandlePointerClicked(null);
        }

        #endregion end of ['Event handlers']

        #region Event raising functions

        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // For an item with children, the effective enabled state can come from its command or
            // selected child. Leaf items use IsEnabled and their command's state here as well as in
            // UpdateCanExecuteChanged.
            bool isEnabled = this.IsEnabled;
            if (this.HasItems)
            {
                if (isEnabled)
                {
                    if (this.Command != null)
                    {
                        // A command takes precedence over the selected child's enabled state.
                        isEnabled = this.Command.CanExecute(this.CommandParameter);
                    }
                    else if (ShowSelectedItem && SelectedItem != null)
                    {
                        isEnabled = SelectedItem.IsEnabled;
                    }
                }

                if (this._elementHeaderPanel != null)
                {
                    // Disabling hit testing on the header panel stops clicks on a disabled parent
                    // while its children stay untouched.
                    this._elementHeaderPanel.IsHitTestVisible = isEnabled;
                }
            }
            else if (isEnabled && this.Command != null)
            {
                isEnabled = this.Command.CanExecute(this.CommandParameter);
                if (this._elementHeaderPanel != null)
                {
                    this._elementHeaderPanel.IsHitTestVisible = isEnabled;
                }
            }

            if (isEnabled)
            {
                if (this.IsPointerOver || this.ForcePointerOver)
                {
                    VisualStateHelper.GoToState(this, "PointerOver", useTransitions);
                }
                else
                {
                    VisualStateHelper.GoToState(this, "Normal", useTransitions);
                }
            }
            else
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }
        }

        /// <summary>
        /// Called when the ForcePointerOver property is changed.
        /// </summary>
        /// <param name="oldValue">Old value of the property.</param>
        private void OnForcePointerOverChanged(bool oldValue)
        {
            this.ChangeVisualStateCommon(true);
        }

        private void OnIsPointerOverChanged(bool oldValue)
        {
            this.ChangeVisualStateCommon(true);
        }

        protected void ChangeVisualStateHighlighted(bool useTransitions)
        {
            if (IsHighlighted)
            {
                VisualStateHelper.GoToState(this, "Highlighted", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "NonHighlighted", useTransitions);
            }
        }

        #endregion end of ['Event raising functions']

        #region Control methods

        #region Template and apply template related

        /// <summary>
        /// Builds the visual tree for the <see cref="C1RadialMenuItem" /> control when a
        /// new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Empties the old presenters before the new template's parts replace them. Otherwise a
            // shared Header or Icon element could still be parented by the old template.
            this.ResetTemplateContent();

            string notFoundErrors = string.Empty;
            base.OnApplyTemplate();

            // Set before the parts are read and cleared again if any required part is missing.
            this._isLoaded = true;
            this._elementIconPresenter = this.GetTemplatePartField<ContentControl>(
                IconPresenterElementName, false, ref notFoundErrors);
            if (this._elementIconPresenter != null)
            {
                this.InitializeIconPresenterPart();
            }

            this._elementHeaderPresenter = this.GetTemplatePartField<ContentControl>(
                HeaderPresenterElementName, false, ref notFoundErrors);
            if (this._elementHeaderPresenter != null)
            {
                this.InitializeHeaderPresenterPart();
            }

            // HeaderPanel is the only required part; OnTemplatePartsSet uses it without a null
            // check.
            this._elementHeaderPanel = this.GetTemplatePartField<Grid>(
                HeaderPanelElementName, true, ref notFoundErrors);
            if (this._elementHeaderPanel != null)
            {
                this.InitializeHeaderPanelPart();
            }

            this._elementExpandButton = this.GetTemplatePartField<Button>(
                ExpandButtonElementName, false, ref notFoundErrors);
            if (this._elementExpandButton != null)
            {
                this.InitializeExpandButtonPart();
            }

            this._elementCheckElement = this.GetTemplatePartField<FrameworkElement>(
                CheckElementElementName, false, ref notFoundErrors);

            this._elementEnterStoryboard = this.GetTemplatePartField<Storyboard>(
                EnterStoryboardElementName, false, ref notFoundErrors);
            // Errors are thrown only when a template is set and not in design mode. At design time
            // the item simply stays unloaded.
            if (!string.IsNullOrEmpty(notFoundErrors))
            {
                this.isTemplateApplied = false;
                this._isLoaded = false;
                if (this.Template != null)
                {
                    if (!PlatformIndependent.IsInDesignMode(this))
                    {
                        throw new System.InvalidOperationException(string.Format(
                            CultureInfo.InvariantCulture,
                            "Template cannot be applied to C1RadialMenuItem.\nDetails: {0}",
                            notFoundErrors));
                    }
                }
            }
            else
            {
                this.isTemplateApplied = true;

                //Set initial visual state.
                this.ChangeVisualStateHighlighted(false);
                // Runs after isTemplateApplied is set, since it checks that flag.
                this.OnTemplatePartsSet();
            }
        }

        private void ResetTemplateContent()
        {
            this.ClearPresenterContent();
        }

        /// <summary>
        /// Initializes the item's state once all template parts are set.
        /// </summary>
        private void OnTemplatePartsSet()
        {
            if (this.isTemplateApplied)
            {
                // A storyboard in the HeaderPanel resources replaces any EnterStoryboard template
                // child.
                if (_elementHeaderPanel.Resources.Contains(EnterStoryboardElementName))
                {
                    _elementEnterStoryboard = _elementHeaderPanel.Resources[EnterStoryboardElementName] as Storyboard;
                }

                // Re-runs highlight registration now that _isLoaded is true, so an item
                // highlighted before its template was applied is reported to the menu.
                OnIsHighlightedChanged(false);
                // Presenters exist only now, so icon and header content set earlier is pushed into
                // them here.
                OnIconChanged(null);
                OnHeaderChanged(null);
                ChangeVisualStateCommon(false);
                UpdateCheckedVisualState();
            }
        }

        #endregion end of ['Template and apply template related']

        #region Action classes implementation

        internal void ClearPresenterContent()
        {
            if (_elementIconPresenter != null)
            {
                _elementIconPresenter.Content = null;
            }

            if (_elementHeaderPresenter != null)
            {
                _elementHeaderPresenter.Content = null;
            }
        }

        internal void PlayEnterStoryboard()
        {
            // Starting a storyboard on an element outside the visual tree is skipped.
            if (_elementEnterStoryboard != null && PlatformIndependent.IsInVisualTree(this))
            {
                _elementEnterStoryboard.Begin();
            }
        }

        private void OnGroupNameChanged(string oldValue)
        {
            if (_isLoaded)
            {
                RegisterInGroup(oldValue, GroupName);
            }
        }

        /// <summary>
        /// Changes grouping of the radio button.
        /// </summary>
        /// <param name="oldGroupName">Name of the old group.</param>
        /// <param name="newGroupName">Name of the new group.</param>
        internal void RegisterInGroup(string oldGroupName, string newGroupName)
        {
            // Moving the item between groups and then unchecking the other items keeps at most one
            // checked item in the new group, with this item taking precedence.
            Menu.MoveItemToGroup(oldGroupName, newGroupName, this);
            Menu.UncheckOtherGroupItems(this);
        }

        private void OnIsCheckedChanged(bool oldValue)
        {
            // The visual update and unchecking other group items happen before the Checked or
            // Unchecked events, so handlers see the group already updated.
            UpdateCheckedVisualState();
            if (Menu != null)
            {
                Menu.UncheckOtherGroupItems(this);
            }

            if (IsChecked)
            {
                OnChecked(new SourcedEventArgs { Source = this });
            }
            else
            {
                OnUnchecked(new SourcedEventArgs { Source = this });
            }
        }

        /// <summary>
        /// Updates visual state of IsChecked property.
        /// </summary>
        private void UpdateCheckedVisualState()
        {
            if (_elementCheckElement != null)
            {
                _elementCheckElement.Visibility = Visibility.Collapsed;

                // For a parent that shows a selected child, the checkmark reflects the child's
                // state rather than its own.
                var tempMenuItem = this;
                if (HasItems && SelectedItem != null)
                {
                    tempMenuItem = SelectedItem;
                }

                if (tempMenuItem.IsCheckable && tempMenuItem.IsChecked)
                {
                    _elementCheckElement.Visibility = Visibility.Visible;
                }
            }
        }

        private void OnIsHighlightedChanged(bool oldValue)
        {
            // Reports to the menu only once loaded. Clearing IsHighlighted does not unset
            // Menu.HighlightedItem here.
            if (_isLoaded && IsHighlighted)
            {
                Menu.HighlightedItem = this;
            }
        }

        /// <summary>
        /// Changes visual state of the <see cref="IsHighlighted"/> property.
        /// </summary>
        private void UpdateIsHighlighted()
        {
            // Hovering the expand button counts as pointer-over even if the item's own MouseEnter
            // did not fire.
            if (_elementExpandButton != null && _elementExpandButton.IsMouseOver)
            {
                IsPointerOver = true;
            }

            if (HasContent)
            {
                if (IsPointerOver)
                {
                    Menu.HighlightedItem = this;
                }

                // Highlighted means ready to click: pointer over the item but not over its expand
                // button. Example: pointer on the expand button gives IsPointerOver true and
                // IsHighlighted false.
                IsHighlighted = IsPointerOver && (_elementExpandButton == null || !_elementExpandButton.IsMouseOver);
            }
        }

        /// <summary>
        /// Raises the ItemsChanged event in case when an item in the panel is added, removed, replaced, moved,
        /// or the entire collection is cleared.
        /// </summary>
        /// <param name="e">Arguments of the event.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Links directly added C1RadialMenuItem objects to this item before the base class
            // generates containers. Data items get no ParentItem here.
            foreach (var item in Items)
            {
                if (item is C1RadialMenuItem)
                {
                    ((C1RadialMenuItem)item).ParentItem = this;
                }
            }

            base.OnItemsChanged(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // A child of this item is already highlighted, so entering this item must not take the
            // highlight back.
            if (Items.Contains(Menu.HighlightedItem))
            {
                return;
            }

            // workaround: if oPointerPressed goes lack
            // when user leaves control with opressed button
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse && e.LeftButton == MouseButtonState.Pressed)
            {
                // Entering with the left button already down counts as a press, so releasing over
                // this item clicks it. This uses the cached _menu field, so Menu must have been
                // resolved before.
                _menu.IsPressed = true;
            }

            this.IsPointerOver = true;
            base.OnMouseEnter(e);

            //Send event to parent - to tell about changing item focus
            if (InteractionHandler == null)
            {
                return;
            }
            // The navigator is notified before the highlight is recomputed.
            InteractionHandler.HandleMouseEnter(this, e);
            UpdateIsHighlighted();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            this.IsPointerOver = false;
            base.OnMouseLeave(e);

            //Send event to parent - to tell about changing item focus
            if (InteractionHandler == null)
            {
                return;
            }
            InteractionHandler.HandleMouseLeave(this, e);
            UpdateIsHighlighted();
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            // Right-button presses stop here so they do not bubble to the containing elements.
            e.Handled = true;
        }

        /// <summary>
        /// Raises the MouseLeftButtonUp event and performs pointer clicked.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The click is handled before base processing; HandlePointerClicked marks the event
            // handled.
            HandlePointerClicked(e);
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Raises the MouseLeftButtonDown event and remembers that the pointer was pressed.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse && e.LeftButton == MouseButtonState.Pressed)
            {
                _menu.IsPressed = true;
            }

            base.OnMouseLeftButtonDown(e);
            // Handled so the press does not bubble to parent items and the menu.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the pointer clicked.
        /// </summary>
        /// <param name="e">Data for the event.</param>
        private void HandlePointerClicked(MouseButtonEventArgs e)
        {
            // A mouse release without a press recorded by this menu is ignored, e.g. a press that
            // started outside the menu. Keyboard activations pass a null event and skip the check.
            if (!HasContent || (e != null && C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse && !_menu.IsPressed))
            {
                return;
            }
            // The press is consumed, so one press produces at most one click.
            _menu.IsPressed = false;

            var menuItem = this;
            // For a parent showing a selected child, the click acts on that child: its check state
            // toggles and its Click and command run.
            if (HasItems && SelectedItem != null)
            {
                if (SelectedItem.Menu == null)
                {
                    SelectedItem.Menu = menuItem.Menu;
                }
                menuItem = SelectedItem;
            }

            //If item is checkable - switch it's state
            if (menuItem.IsCheckable)
            {
                // Setting IsChecked triggers OnIsCheckedChanged, which already unchecks the other
                // group items; the calls below repeat that for the item acted on.
                menuItem.IsChecked = !menuItem.IsChecked;

                // After settings IsChecked property
                // we must update GroupNames
                Menu.UncheckOtherGroupItems(menuItem);
                UpdateCheckedVisualState();
            }

            // Sends click to Menu.
            InteractionHandler.HandleMouseClick(menuItem, e);

            //set keyboard focus to the menu
            Menu.Focus();

            if (e != null)
            {
                e.Handled = true;
            }
            var args = new SourcedEventArgs();
            args.Source = menuItem;
            // Uses this item, not the selected child, so the parent's SelectedIndex tracks the
            // segment actually clicked.
            RegisterAutoSelectItem();
            // Raised last, after focus and selection, so handlers and the command see the updated
            // SelectedIndex.
            menuItem.OnClick(args);
        }

        /// <summary>
        /// Registers current item as selected in parent container.
        /// This feature enables user to create selectable menus
        /// with <see cref="C1RadialMenu.SelectedIndex"/> 
        /// set automatically on click by user.
        /// </summary>
        private void RegisterAutoSelectItem()
        {
            var parentItem = this.ParentItem as C1RadialMenuItem;
            if (parentItem != null && IsSelectable && parentItem.AutoSelect)
            {
                // Index is measured in the menu's current-level presenter; outside it the value is
                // 0 or -1 (see Index).
                parentItem.SelectedIndex = Index;
            }
        }

        /// <summary>
        /// Performs key down processing for this menu item.
        /// If child menu items are expanded, this function
        /// redirects processing to them.
        /// </summary>
        /// <param name="key">Virtual key that was pressed.</param>
        /// <returns>Selected <see cref="C1RadialMenuItem"/>.</returns>
        internal C1RadialMenuItem HandleKey(Key key)
        {
            if (key == Key.Return)
            {
                if (_elementExpandButton != null && _elementExpandButton.IsMouseOver)
                {
                    this.Menu.OpenItemSubmenu(this);
                }
                else
                {
                    // Deferred to the dispatcher so the click runs after the current key
                    // processing finishes.
                    PlatformIndependent.C1BeginInvoke(this, Enter);
                }

                // Null means the key was consumed and there is no item to navigate to.
                return null;
            }

            //Performing navigation
            return InteractionHandler.GetItemForKey(key);
        }

        #endregion end of ['Control methods']

        #region Command Region

        private void OnCommandChanged(ICommand oldValue)
        {
            if (oldValue != null)
            {
                // Unsubscribing the old command keeps it from holding a reference to this item and
                // driving its state.
                oldValue.CanExecuteChanged -= new EventHandler(OnCommandCanExecuteChanged);
            }

            if (Command != null)
            {
                Command.CanExecuteChanged += new EventHandler(OnCommandCanExecuteChanged);
            }

            OnCommandCanExecuteChanged(this, EventArgs.Empty);

            // The command's text becomes the header only when no header is set; a header set later
            // replaces it.
            if (Header == null && Command is RoutedUICommand)
            {
                this.Header = ((RoutedUICommand)Command).Text;
            }
        }

        private void OnCommandParameterChanged(object oldValue)
        {
            OnCommandCanExecuteChanged(this, EventArgs.Empty);
        }

        private void OnCommandCanExecuteChanged(object sender, EventArgs e)
        {
            // A leaf applies its command state directly. A parent re-evaluates through
            // ChangeVisualStateCommon, which also considers its selected child.
            if (!HasItems)
            {
                UpdateCanExecuteChanged();
            }
            else
            {
                ChangeVisualStateCommon(false);
            }

            //extra check - parent states
            var parentItem = this.ParentItem as C1RadialMenuItem;

            // A parent showing this item as its selected child takes its enabled state from this
            // item, so it is refreshed too.
            if (parentItem != null && parentItem.ShowSelectedItem && parentItem.SelectedItem == this)
            {
                parentItem.ChangeVisualStateCommon(false);
            }
        }
        private void UpdateCanExecuteChanged()
        {
            // Nothing changes while the item is disabled; OnIsEnabledChanged updates the state
            // when IsEnabled changes. States are set without transitions.
            if (IsEnabled)
            {
                if (Command == null || Command.CanExecute(CommandParameter))
                {
                    if (_elementHeaderPanel != null)
                    {
                        _elementHeaderPanel.IsHitTestVisible = true;
                    }

                    VisualStateHelper.GoToState(this, "Normal", false);
                }
                else
                {
                    if (_elementHeaderPanel != null)
                    {
                        _elementHeaderPanel.IsHitTestVisible = false;
                    }
                    VisualStateHelper.GoToState(this, "Disabled", false);
                }
            }
        }

        #endregion end of ['Command Region']

        #region Event Handler

        private void C1RadialMenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            // The first highlight state is applied without transitions on load.
            ChangeVisualStateHighlighted(false);
        }

        #endregion

        #endregion
    }
}

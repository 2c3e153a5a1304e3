using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace C1.WPF
{
    /// <summary>
    /// Represents an individual item in a <see cref="C1.WPF.C1Menu"/>.
    /// </summary>
    [TemplatePart(Name = HeaderPanelElementName, Type = typeof(Grid))]
    [TemplatePart(Name = ExpandIconElementName, Type = typeof(Shape))]
    [TemplatePart(Name = MenuIconElementName, Type = typeof(ContentControl))]
    [TemplatePart(Name = CheckIconElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = SubItemsPopupElementName, Type = typeof(Popup))]
    [TemplatePart(Name = SubItemsPresenterElementName, Type = typeof(ItemsPresenter))]
    [TemplatePart(Name = HExpandIconElementName, Type = typeof(Shape))]
    [TemplatePart(Name = VExpandIconElementName, Type = typeof(Shape))]
    [TemplateVisualState(Name = "Opened", GroupName = "OpenedStates")]
    [TemplateVisualState(Name = "Closed", GroupName = "OpenedStates")]
    [TemplateVisualState(Name = "Highlighted", GroupName = "HighlightedStates")]
    [TemplateVisualState(Name = "NonHighlighted", GroupName = "HighlightedStates")]
    public partial class C1MenuItem : C1HierarchicalPresenter
    {
        #region Template parts

        /// <summary>
        /// Set in OnApplyTemplate and cleared again if a required part is missing. While it is
        /// false, the IsSubmenuOpen and IsHighlighted callbacks and GroupName updates do nothing.
        /// </summary>
        internal bool _isLoaded;
        /// <summary>
        /// True only after every required template part was found; UpdateVisual does nothing
        /// otherwise.
        /// </summary>
        internal bool isTemplateValid;

        /// <summary>
        /// HeaderPanel, SubItemsPopup and SubItemsPresenter are required parts; the others may be
        /// absent and then stay null.
        /// </summary>
        internal Grid _elementHeaderPanel;
        internal const string HeaderPanelElementName = "HeaderPanel";

        internal Shape _elementExpandIcon;
        internal const string ExpandIconElementName = "ExpandIcon";

        internal ContentControl _elementMenuIcon;
        internal const string MenuIconElementName = "MenuIcon";

        internal FrameworkElement _elementCheckIcon;
        internal const string CheckIconElementName = "CheckIcon";

        internal Popup _elementSubItemsPopup;
        internal const string SubItemsPopupElementName = "SubItemsPopup";

        internal ItemsPresenter _elementSubItemsPresenter;
        internal const string SubItemsPresenterElementName = "SubItemsPresenter";

        internal Shape _elementHExpandIcon;
        internal const string HExpandIconElementName = "HExpandIcon";

        internal Shape _elementVExpandIcon;
        internal const string VExpandIconElementName = "VExpandIcon";

        #endregion Template parts

        #region Visual States

        // The IsEnabled value to restore after the item has been temporarily disabled
        private bool _isIsEnabledPropertySpecifiedInXaml = true;

        /// <summary>
        /// Updates the IsOpened visual state for the control.
        /// </summary>
        /// <param name="useTransitions">If true, use visual state transitions.</param>
        protected void ChangeVisualStateOpened(bool useTransitions)
        {
            // IsSubmenuOpenVisual decides the state rather than IsSubmenuOpen, so an open item
            // without children still shows Closed.
            if (IsSubmenuOpenVisual)
            {
                VisualStateHelper.GoToState(this, "Opened", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Closed", useTransitions);
            }
        }

        /// <summary>
        /// Updates the IsHighlighted visual state for the control.
        /// </summary>
        /// <param name="useTransitions">If true, use visual state transitions.</param>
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

        #endregion Visual States

        /// <summary>
        /// Assigned by the parent item when it prepares this item as a container. Mouse enter and
        /// leave do nothing while it is null.
        /// </summary>
        private MenuItemNavigator _behavior;

        internal MenuItemNavigator Behavior
        {
            get { return _behavior; }
            set { _behavior = value; }
        }

        /// <summary>
        /// Identifies the IsFirstLevel read-only dependency property.
        /// </summary>
        internal static readonly DependencyProperty IsFirstLevelProperty =
            DependencyProperty.Register("IsFirstLevel", typeof(bool), typeof(C1MenuItem),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Gets a value indicating whether this C1MenuItem is on the first level of the menu.
        /// </summary>
        public bool IsFirstLevel
        {
            get { return (bool)GetValue(IsFirstLevelProperty); }
            internal set { SetValue(IsFirstLevelProperty, value); }
        }

        /// <summary>
        /// Gets the parent item of this C1MenuItem.
        /// </summary>
        public C1MenuItem ParentItem
        {
            get
            {
                // Returns null when the parent presenter is not a C1MenuItem, such as for an item
                // placed directly in the menu. It throws only while no parent presenter has been
                // set.
                if (ParentPresenter != null)
                    return ParentPresenter as C1MenuItem;
                else
                    throw new InvalidOperationException("C1MenuItem must be initialized in order to perform this action");
            }
        }

        /// <summary>
        /// Gets the parent item of this C1MenuItem.
        /// </summary>
        [Obsolete("The Parent property overload is obsolete, use the ParentItem property instead.")]
        public C1MenuItem Parent
        {
            get { return ParentItem; }
        }

        /// <summary>
        /// Gets the containing <see cref="C1Menu"/> parent of this C1MenuItem.
        /// </summary>
        public C1Menu Menu
        {
            get
            {
                // Every path that raises events or touches group registration goes through this
                // getter, so those paths throw for an item that is not yet inside a C1Menu.
                if (RootPresenter != null)
                {
                    if (RootPresenter is C1Menu)
                        return (C1Menu)RootPresenter;
                    else
                        throw new InvalidOperationException("C1MenuItem must be child of a C1Menu control");
                }
                else
                    throw new InvalidOperationException("C1MenuItem must be initialized in order to perform this action");
            }
        }

        internal IList<C1MenuItem> MenuItems
        {
            // Builds a new list on each read. Entries whose container is not a C1MenuItem, such as
            // separators, are left out.
            get
            {
                IList<C1MenuItem> menuItems = new List<C1MenuItem>();

                foreach (object menuItem in Items)
                {
                    C1MenuItem item = GetContainer(menuItem) as C1MenuItem;
                    if (item != null)
                    {
                        menuItems.Add(item);
                    }
                }

                return menuItems;
            }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="C1MenuItem"/> class.
        /// </summary>
        public C1MenuItem()
        {
            // The two Loaded handlers run in subscription order: visual states first, then the
            // command-based enabled state hooked up in Init.
            Loaded += new RoutedEventHandler(OnLoadedUpdateVisualStates);
            Init();
        }

        #endregion Constructors

        #region Static constructor & event handlers

        static C1MenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1MenuItem), new FrameworkPropertyMetadata(typeof(C1MenuItem)));

            // This class handler runs on every C1MenuItem the AccessKeyPressed event routes
            // through, before any instance handlers.
            EventManager.RegisterClassHandler(typeof(C1MenuItem), AccessKeyManager.AccessKeyPressedEvent,
                new AccessKeyPressedEventHandler(C1MenuItem.OnAccessKeyPressed));
        }

        private static void OnAccessKeyPressed(object sender, AccessKeyPressedEventArgs e)
        {
            C1MenuItem menu = sender as C1MenuItem;

            // Determine whether we'll be that UI element that raises an event or expands the 
            // submenu.  It can't be a UIElement in all cases so we'll handle that stuff
            // under the individual if statements
            bool raiseEvent = false;

            // If the access key pressed is NOT a multiple action, we can determine 
            // right away if it's for us.  If the key is a multiple action any one of
            // the items that share the access key could handle the event, so in those
            // cases we need to do some test later to determine if we should expand
            // the menu or not.  See the OnAccessKey method, below.
            if (e.Target == null)
            {
                // The first item reached claims the key. If the mouse is captured by something
                // other than a menu item, the key is swallowed instead, so it cannot trigger
                // anything behind the capture.
                if (Mouse.Captured == null || Mouse.Captured is C1MenuItem)
                {
                    e.Target = menu;
                    // The item becomes the scope only when it raised the event itself with its
                    // submenu open, so the access key resolves among its own children.
                    if (e.OriginalSource == menu && menu.IsSubmenuOpen)
                    {
                        raiseEvent = true;
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
            else if (e.Scope == null)
            {
                // Another item has already claimed the target, so this item takes the scope,
                // keeping key lookup inside this branch of the menu.
                if (e.Target != menu && e.Target is C1MenuItem)
                {
                    raiseEvent = true;
                }
                else
                {
                    // Walks up from the event source. If it passes through one of this item's own
                    // containers before reaching the item itself, the key came from inside this
                    // submenu.
                    for (DependencyObject dependencyObject = e.Source as DependencyObject; dependencyObject != null; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
                    {
                        if (dependencyObject == menu)
                        {
                            break;
                        }
                        UIElement uiElement = dependencyObject as UIElement;
                        if (uiElement != null && ItemsControl.ItemsControlFromItemContainer(uiElement) == menu)
                        {
                            raiseEvent = true;
                            break;
                        }
                    }
                }
            }

            if (raiseEvent)
            {
                // Setting the scope, marking the event handled and moving focus together keep
                // later access keys resolving within this item.
                e.Scope = menu;
                e.Handled = true;
                Keyboard.Focus(menu);
            }
        }

        /// <summary>
        /// Invoked when an unhandled 
        /// <see cref="E:System.Windows.Input.AccessKeyManager.AccessKeyPressed" /> 
        /// <see langword="attached" /> event
        /// is invoked on a parent of the peer UI element.
        /// </summary>
        /// <param name="e">The args of the event.</param>
        protected override void OnAccessKey(AccessKeyEventArgs e)
        {
            // A key that matches only one item acts like a click, toggling the check first so
            // Click handlers and the command see the new value. Unlike a mouse click, it does not
            // move focus to the menu.
            if (!e.IsMultiple)
            {
                if (IsCheckable)
                {
                    IsChecked = !IsChecked;
                }
                // Called with null arguments, so the navigator must accept a click with no sender
                // or event data.
                Behavior.HandleMouseClick(null, null);
                OnClick(new SourcedEventArgs { Source = this });
            }
            else
            {
                base.OnAccessKey(e);
            }
        }

        #endregion Static constructor & event handlers

        #region Template

        private void ClearMenuIcon()
        {
            if (_elementMenuIcon != null)
            {
                _elementMenuIcon.Content = null;
            }
        }

        /// <summary>
        /// Builds the visual tree for the template and hooks up the template parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Detaches the current Icon from the old template's presenter before the new template
            // is built, because a WPF element can be the content of only one parent at a time.
            ClearMenuIcon();
            string errors = string.Empty;
            base.OnApplyTemplate();
            // Set before the parts are read so that UpdateVisual below can replay the open and
            // highlighted states.
            _isLoaded = true;

            // All parts are read before errors are checked, so the exception lists every missing
            // required part at once.
            _elementHeaderPanel = GetTemplatePart<Grid>(HeaderPanelElementName, true, ref errors);
            if (_elementHeaderPanel != null)
            {
                AttachHeaderPanelEvents();
            }

            _elementExpandIcon = GetTemplatePart<Shape>(ExpandIconElementName, false, ref errors);

            _elementMenuIcon = GetTemplatePart<ContentControl>(MenuIconElementName, false, ref errors);
            if (_elementMenuIcon != null)
            {
                UpdateIcon();
            }

            _elementCheckIcon = GetTemplatePart<FrameworkElement>(CheckIconElementName, false, ref errors);

            _elementSubItemsPopup = GetTemplatePart<Popup>(SubItemsPopupElementName, true, ref errors);
            if (_elementSubItemsPopup != null)
            {
                AttachSubItemsPopupEvents();
            }

            _elementSubItemsPresenter = GetTemplatePart<ItemsPresenter>(SubItemsPresenterElementName, true, ref errors);
            _elementHExpandIcon = GetTemplatePart<Shape>(HExpandIconElementName, false, ref errors);
            _elementVExpandIcon = GetTemplatePart<Shape>(VExpandIconElementName, false, ref errors);

            if (!string.IsNullOrEmpty(errors))
            {
                isTemplateValid = false;
                _isLoaded = false;
                // In the designer, or with no template, a broken template leaves the item inactive
                // without throwing.
                if (Template != null && !PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1MenuItem.\nDetails: {0}", errors));
                }
            }
            else
            {
                isTemplateValid = true;
                // Applied without transitions so the initial look appears at once.
                ChangeVisualStateOpened(false);
                ChangeVisualStateHighlighted(false);
                UpdateVisual();
            }
        }

        private T GetTemplatePart<T>(string childName, bool required, ref string errors) where T : class
        {
            // Returns null when the child is missing or has another type. Only a missing required
            // part adds to errors.
            DependencyObject child = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        #endregion Template

        #region Events

        /// <summary>
        /// Occurs when the user clicks and releases the mouse button over a C1MenuItem.
        /// </summary>
        public event EventHandler<SourcedEventArgs> Click;
        /// <summary>
        /// Raised when the sub-layer of the item is expanded.
        /// </summary>
        public event EventHandler<SourcedEventArgs> SubmenuOpened;
        /// <summary>
        /// Raised when the sub-layer of the item is collapsed.
        /// </summary>
        public event EventHandler<SourcedEventArgs> SubmenuClosed;
        /// <summary>
        /// Raised before the item sub-layer is expanded.
        /// </summary>
        public event EventHandler<CancelSourceEventArgs> SubmenuOpening;
        /// <summary>
        /// Raised before the item sub-layer is collapsed.
        /// </summary>
        public event EventHandler<CancelSourceEventArgs> SubmenuClosing;
        /// <summary>
        /// Raised when this item's IsChecked property changes to <c>true</c>
        /// </summary>
        public event EventHandler<SourcedEventArgs> Checked;
        /// <summary>
        /// Raised when this item's IsChecked property changes to <c>false</c>
        /// </summary>
        public event EventHandler<SourcedEventArgs> Unchecked;

        /// <summary>
        /// Invoked when a menu item submenu has been completely opened. 
        /// Raises <see cref="E:SubmenuOpened" />.
        /// </summary>
        /// <param name="e">The SourcedEventArgs that contains the event data.</param>
        protected virtual void OnSubmenuOpened(SourcedEventArgs e)
        {
            if (SubmenuOpened != null)
                SubmenuOpened(this, e);
            Menu.OnItemOpened(e);
        }

        /// <summary>
        /// Invoked when a submenu has closed. 
        /// Raises <see cref="E:SubmenuClosed" />.
        /// </summary>
        /// <param name="e">A SourcedEventArgs that contains the event data.</param>
        protected virtual void OnSubmenuClosed(SourcedEventArgs e)
        {
            if (SubmenuClosed != null)
                SubmenuClosed(this, e);
            Menu.OnItemClosed(e);
        }

        /// <summary>
        /// Performs actions when click event occurs.
        /// </summary>
        /// <param name="e">The SourcedEventArgs instance containing the event data.</param>
        protected virtual void OnClick(SourcedEventArgs e)
        {
            // Order: instance Click handlers run first, then the menu-level click, then the
            // command.
            if (Click != null)
            {
                Click(this, e);
            }

            Menu.OnItemClick(e);

            // The command runs only if the item is enabled and CanExecute agrees for the current
            // CommandParameter.
            if (Command != null && IsEnabled && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// Invoked before a submenu is about to close. Raises 
        /// <see cref="E:SubmenuClosing" />.
        /// </summary>
        /// <param name="e">The CancelSourceEventArgs that contains the event data.</param>
        protected internal virtual void OnSubmenuClosing(CancelSourceEventArgs e)
        {
            // Closing is depth-first: each child submenu is asked first. A child that cancels
            // keeps this item open, while siblings that did not cancel are already closed.
            if (IsSubmenuOpen)
            {
                bool cancelParent = false;
                foreach (var item in MenuItems)
                {
                    CancelSourceEventArgs itemEventArgs = new CancelSourceEventArgs() { Source = item, Cancel = false };
                    item.OnSubmenuClosing(itemEventArgs);
                    cancelParent = cancelParent || itemEventArgs.Cancel;
                }

                // The children's result overwrites any Cancel the caller set; handlers below can
                // still change it.
                e.Cancel = cancelParent;

                if (SubmenuClosing != null)
                    SubmenuClosing(this, e);
                Menu.OnItemClosing(e);

                if (!e.Cancel)
                    IsSubmenuOpen = false;
            }
        }

        /// <summary>
        /// Invoked before a submenu is about to open. Raises <see cref="E:SubmenuOpening" />.
        /// </summary>
        /// <param name="e">The CancelSourceEventArgs that contains the event data.</param>
        protected internal virtual void OnSubmenuOpening(CancelSourceEventArgs e)
        {
            // Does nothing when the submenu is already open. A Cancel set by the caller or a
            // handler leaves it closed.
            if (!IsSubmenuOpen)
            {
                if (SubmenuOpening != null)
                    SubmenuOpening(this, e);
                Menu.OnItemOpening(e);
                if (!e.Cancel)
                {
                    IsSubmenuOpen = true;
                }
            }
        }

        /// <summary>
        /// Performs actions when checked event occurs. Raises <see cref="E:Checked" />.
        /// </summary>
        /// <param name="e">A SourcedEventArgs that contains the event data.</param>
        protected virtual void OnChecked(SourcedEventArgs e)
        {
            if (Checked != null)
            {
                Checked(this, e);
            }

            Menu.OnItemChecked(e);
        }

        /// <summary>
        /// Performs actions when unchecked event occurs. Raises <see cref="E:Unchecked" />.
        /// </summary>
        /// <param name="e">A SourcedEventArgs that contains the event data.</param>
        protected virtual void OnUnchecked(SourcedEventArgs e)
        {
            if (Unchecked != null)
            {
                Unchecked(this, e);
            }

            Menu.OnItemUnchecked(e);
        }

        #endregion

        #region Private methods

        private void UpdateIcon()
        {
            _elementMenuIcon.Content = Icon;
        }

        private void OnIconChanged(object oldValue)
        {
            if (_elementMenuIcon != null)
            {
                _elementMenuIcon.Content = Icon;
            }
        }

        private void UpdateVisual()
        {
            if (isTemplateValid)
            {
                if (_elementExpandIcon != null)
                {
                    _elementExpandIcon.Visibility = HasItems ? Visibility.Visible : Visibility.Collapsed;
                }

                if (_elementCheckIcon != null)
                {
                    _elementCheckIcon.Visibility = IsCheckable && IsChecked ? Visibility.Visible : Visibility.Collapsed;
                }
                // Property callbacks did nothing before the template was loaded, so a value set
                // earlier is replayed here with an assumed old value of false.
                if (IsSubmenuOpen)
                {
                    OnIsSubmenuOpenChanged(false);
                }
                if (IsHighlighted)
                {
                    OnIsHighlightedChanged(false);
                }
                // Records the current IsEnabled as the value SetTemporarilyEnabled restores.
                _isIsEnabledPropertySpecifiedInXaml = IsEnabled;
            }
        }

        /// <summary>
        /// Disabling saves the current IsEnabled first; restoring brings back the last saved value.
        /// A disable call and a restore call are meant to come in pairs.
        /// </summary>
        internal void SetTemporarilyEnabled(bool restore)
        {
            if (restore)
            {
                IsEnabled = _isIsEnabledPropertySpecifiedInXaml;
            }
            else
            {
                _isIsEnabledPropertySpecifiedInXaml = IsEnabled;
                IsEnabled = false;
            }
        }

        /// <summary>
        /// Handles the MouseEnter event of the C1MenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A MouseEventArgs instance containing the event data.</param>
        protected internal virtual void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (Behavior == null) return;

            Behavior.HandleMouseEnter(sender, e);
            // Highlighting follows the actual pointer state after the navigator has handled the
            // event, rather than assuming entry or exit.
            IsHighlighted = IsMouseOver;
        }

        /// <summary>
        /// Handles the MouseLeave event of the C1MenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A MouseEventArgs instance containing the event data.</param>
        protected internal virtual void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (Behavior == null) return;

            Behavior.HandleMouseLeave(sender, e);
            IsHighlighted = IsMouseOver;
        }

        /// <summary>
        /// Marks the right mouse button down event as handled.
        /// </summary>
        /// <param name="e">A MouseButtonEventArgs instance containing the event data.</param>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);                     
            // Marked handled so a right click does not bubble to parent items or the menu.
            e.Handled = true;
        }

        /// <summary>
        /// Handles the MouseClick event of the C1MenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A MouseEventArgs instance containing the event data.</param>
        protected internal virtual void OnMouseClick(object sender, MouseEventArgs e)
        {
            if (IsCheckable)
            {
                // Toggled before Click is raised so handlers and the command see the new check
                // state.
                IsChecked = !IsChecked;
            }
            Behavior.HandleMouseClick(sender, e);
            // Focus goes to the menu rather than to the item, which is not a tab stop, so keyboard
            // navigation continues from the menu.
            Keyboard.Focus(Menu);
            OnClick(new SourcedEventArgs { Source = this });
        }

        private void OnIsHighlightedChanged(bool oldValue)
        {
            // Only a false-to-true change after loading makes this the menu's highlighted item.
            // Removing the highlight leaves that reference unchanged.
            if (_isLoaded && !oldValue && IsHighlighted)
            {
                Menu.HighlightedItem = this;
            }
        }

        private void OnIsSubmenuOpenChanged(bool oldValue)
        {
            if (_isLoaded)
            {
                // ForceMouseOver keeps the header looking hovered while its submenu is open. Both
                // flags stay false for an item without children.
                IsSubmenuOpenVisual = ForceMouseOver = IsSubmenuOpen && HasItems;
                // The opened and closed events fire on every change after loading, including for
                // items that have no children.
                if (IsSubmenuOpen)
                {
                    Open();
                    OnSubmenuOpened(new SourcedEventArgs { Source = this });
                }
                else
                {
                    Close();
                    OnSubmenuClosed(new SourcedEventArgs { Source = this });
                }
            }
        }

        private void OnIsCheckedChanged(bool oldValue)
        {
            // Checked and Unchecked are raised only for checkable items whose template has a check
            // icon.
            if (IsCheckable && _elementCheckIcon != null)
            {
                if (IsChecked)
                {
                    _elementCheckIcon.Visibility = Visibility.Visible;
                    OnChecked(new SourcedEventArgs { Source = this });
                }
                else
                {
                    _elementCheckIcon.Visibility = Visibility.Collapsed;
                    OnUnchecked(new SourcedEventArgs { Source = this });
                }
            }

            // Runs on every change, checked or unchecked, whenever the root is a C1Menu, to keep
            // at most one item per group checked.
            if (RootPresenter is C1Menu)
                (RootPresenter as C1Menu).UncheckOtherGroupItems(this);
        }

        private void OnGroupNameChanged(string oldValue)
        {
            // Before loading, the group is picked up when the parent prepares this item as a
            // container.
            if (_isLoaded)
                UpdateGroup(oldValue, GroupName);
        }

        internal void UpdateGroup(string oldValue, string groupName)
        {
            // Moves the registration from the old group name to the new one, then re-applies
            // exclusivity for this item.
            Menu.UpdateGroupRegistration(oldValue, groupName, this);
            Menu.UncheckOtherGroupItems(this);
        }

        private void OnCommandChanged(ICommand oldValue)
        {
            // Unsubscribes from the old command so it no longer updates this item.
            if (oldValue != null)
                oldValue.CanExecuteChanged -= OnCanExecuteChanged;
            if (Command != null)
                Command.CanExecuteChanged += OnCanExecuteChanged;

            // Re-evaluated at once, since the new command may already refuse execution.
            OnCanExecuteChanged(this, EventArgs.Empty);

            // The RoutedUICommand text fills the header only when no header was set. A later
            // command change does not replace it.
            if (Header == null && Command is RoutedUICommand)
            {
                Header = ((RoutedUICommand)Command).Text;
            }
        }

        private void OnCommandParameterChanged(object oldValue)
        {
            // CanExecute depends on the parameter, so the enabled look is recomputed.
            OnCanExecuteChanged(this, EventArgs.Empty);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            UpdateVisualAccordingCommand();
        }

        private void UpdateVisualAccordingCommand()
        {
            // When the command refuses, the header panel stops hit testing, so the item ignores
            // hover and clicks while IsEnabled stays true.
            if (IsEnabled)
            {
                if (Command == null || Command.CanExecute(CommandParameter))
                {
                    if (_elementHeaderPanel != null)
                    {
                        _elementHeaderPanel.IsHitTestVisible = true;
                    }
                    VisualStateHelper.GoToState(this, "Normal", true);
                }
                else
                {
                    if (_elementHeaderPanel != null)
                    {
                        _elementHeaderPanel.IsHitTestVisible = false;
                    }
                    VisualStateHelper.GoToState(this, "Disabled", true);
                }
            }
            else
            {
                VisualStateHelper.GoToState(this, "Disabled", true);
            }
        }

        internal C1MenuItem FindAccessKeyTarget(Key key)
        {
            return Behavior.GetItemForKey(key);
        }

        private void Init()
        {
            // Items are not tab stops; keyboard movement between them goes through the menu's
            // navigator.
            IsTabStop = false;
            Loaded += new RoutedEventHandler(C1MenuItem_Loaded);
        }

        private void C1MenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateVisualAccordingCommand();
        }

        private void OnLoadedUpdateVisualStates(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateOpened(false);
            ChangeVisualStateHighlighted(false);
        }

        private void AttachHeaderPanelEvents()
        {
            // Hook up events for the header panel
            _elementHeaderPanel.MouseEnter += new MouseEventHandler(OnMouseEnter);
            _elementHeaderPanel.MouseLeave += new MouseEventHandler(OnMouseLeave);
            // Hover is tracked on the header panel only, so the pointer over the open submenu does
            // not count as being over this item.
            C1TapHelper th = new C1TapHelper(_elementHeaderPanel, false);
            th.Tapped += ElementHeaderPanel_Tapped;
        }

        private void ElementHeaderPanel_Tapped(object sender, C1TappedEventArgs e)
        {
            // OriginalEventArgs becomes null here when it is not mouse input, so OnMouseClick must
            // cope with a null event.
            OnMouseClick(sender, e.OriginalEventArgs as MouseEventArgs);
        }

        private void AttachSubItemsPopupEvents()
        {
            try
            {
                // Menu throws when the item is not yet inside a C1Menu. The catch then also skips
                // the LayoutUpdated subscription below.
                if (Menu.DetectBoundaries)
                {
                    Behavior.PlacePopup(_elementSubItemsPopup);
                }
                _elementSubItemsPopup.LayoutUpdated += new EventHandler(_elementSubItemsPopup_LayoutUpdated);
            }
            catch
            {
                // Noted: do nothing here, just don't break flow
            }
        }

        /// <summary>
        /// LayoutUpdated fires after any layout pass in the window, not only the popup's, so this
        /// runs repeatedly while the submenu is open.
        /// </summary>
        private void _elementSubItemsPopup_LayoutUpdated(object sender, EventArgs e)
        {
            if (IsSubmenuOpen && HasItems && !PlatformIndependent.IsInDesignMode(this))
            {
                Behavior.OpenSubmenu();
            }
        }

        internal Rect HeaderBounds
        {
            get
            {
                // Requires an applied template and a containing C1Menu. Example: a header panel at
                // (40, 0) in menu coordinates, 60 wide and 22 high, gives Rect(40, 0, 60, 22).
                FrameworkElement menu = this.Menu;
                Point headerLocation = this._elementHeaderPanel.C1TransformToVisual(menu).Transform(new Point(0, 0));
                Rect elementHeaderPanelBounds = new Rect(headerLocation.X, headerLocation.Y, this._elementHeaderPanel.ActualWidth, this._elementHeaderPanel.ActualHeight);
                return elementHeaderPanelBounds;
            }
        }

        private void Open()
        {
            // Closes the other items at this level first, so only one submenu per level stays
            // open.
            CloseSiblingSubmenus();

            if (HasItems)
            {
                // Opening a nested submenu also asks the parent to open, which repeats up the
                // chain of parent items.
                if (ParentItem != null)
                {
                    ParentItem.OnSubmenuOpening(new CancelSourceEventArgs { Source = ParentItem, Cancel = false });
                }

                Menu.HookRootVisual();

                if (_isLoaded)
                {
                    // Skips the navigator when the popup is already open.
                    if (_elementSubItemsPopup.IsOpen == false)
                    {
                        Behavior.OpenSubmenu();
                    }
                }
            }
        }

        private void Close()
        {
            // Clears highlights inside the submenu so it starts unhighlighted the next time it
            // opens.
            foreach (var item in MenuItems)
            {
                item.IsHighlighted = false;
            }

            if (HasItems && _isLoaded)
            {
                _elementSubItemsPopup.IsOpen = false;
            }

            // Called on every close, even for items without children.
            Menu.UnhookRootVisual();
        }

        internal void CloseSiblingSubmenus()
        {
            foreach (C1MenuItem item in this.GetParentContainers<C1MenuItem>())
            {
                // Goes through OnSubmenuClosing, so a sibling's handlers can cancel and keep it
                // open.
                if (item != this)
                    item.OnSubmenuClosing(new CancelSourceEventArgs { Source = item, Cancel = false });
            }
        }

        /// <summary>
        /// Determines whether the specified item is its own container.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Menu items and separators are used as they are; any other item gets a new C1MenuItem
            // from GetContainerForItemOverride.
            return item is C1MenuItem || item is C1Separator;
        }

        /// <summary>
        /// Prepares the specified element to display the specified item. 
        /// </summary>
        /// <param name="element">Element used to display the specified item. </param>
        /// <param name="item">Specified item. </param>
        protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            C1MenuItem menuItem = element as C1MenuItem;
            if (menuItem != null && !PlatformIndependent.IsInDesignMode(this))
            {
                menuItem.IsFirstLevel = false;
                // An item without a style takes the menu's NonFirstLevelStyle. An item whose style
                // is not set locally, such as an implicit one, is overridden only when
                // NonFirstLevelStyle is set locally on the menu. A locally set Style always wins.
                if (menuItem.Style == null && Menu.NonFirstLevelStyle != null)
                {
                    menuItem.Style = Menu.NonFirstLevelStyle;
                }
                else if (menuItem.ReadLocalValue(FrameworkElement.StyleProperty) == DependencyProperty.UnsetValue &&
                    Menu.ReadLocalValue(C1Menu.NonFirstLevelStyleProperty) != DependencyProperty.UnsetValue)
                {
                    menuItem.Style = Menu.NonFirstLevelStyle;
                }

                base.PrepareContainerForItemOverride(element, item);

                // Children get the same kind of navigator as this item: ListItemNavigator stays
                // ListItemNavigator, and anything else becomes DelayedMenuNavigator.
                if (Behavior is ListItemNavigator)
                {
                    menuItem.Behavior = new ListItemNavigator(menuItem);
                }
                else
                {
                    menuItem.Behavior = new DelayedMenuNavigator(menuItem);
                }

                // The child's appearance follows this item's values, so a whole submenu is styled
                // from its parent.
                this.SetBinding(menuItem, Control.FontFamilyProperty, this, m => m.FontFamily);
                this.SetBinding(menuItem, Control.FontSizeProperty, this, m => m.FontSize);
                this.SetBinding(menuItem, Control.FontStretchProperty, this, m => m.FontStretch);
                this.SetBinding(menuItem, Control.FontStyleProperty, this, m => m.FontStyle);
                this.SetBinding(menuItem, Control.FontWeightProperty, this, m => m.FontWeight);
                this.SetBinding(menuItem, Control.BackgroundProperty, this, m => m.Background);
                this.SetBinding(menuItem, Control.ForegroundProperty, this, m => m.Foreground);
                // HeaderBackground and HeaderForeground follow this item's Background and
                // Foreground, not its header brushes.
                this.SetBinding(menuItem, C1MenuItem.HeaderBackgroundProperty, this, m => m.Background);
                this.SetBinding(menuItem, C1MenuItem.HeaderForegroundProperty, this, m => m.Foreground);
                this.SetBinding(menuItem, Control.BorderBrushProperty, this, m => m.BorderBrush);
                this.SetBinding(menuItem, Control.OpacityProperty, this, m => m.Opacity);
                this.SetBinding(menuItem, C1MenuItem.HighlightedBackgroundProperty, this, m => m.HighlightedBackground);
                this.SetBinding(menuItem, C1MenuItem.OpenedBackgroundProperty, this, m => m.OpenedBackground);
                this.SetBinding(menuItem, C1MenuItem.SubMenuMaxHeightProperty, this, m => m.SubMenuMaxHeight);
                // Disabling this item disables its children as well.
                this.SetBinding(menuItem, Control.IsEnabledProperty, this, m => m.IsEnabled);

                // Registers the child under its group now that its Menu can be resolved.
                menuItem.UpdateGroup(string.Empty, menuItem.GroupName);
            }

            // Tested on the item, which for a separator is also its container.
            C1Separator separator = item as C1Separator;
            if (separator != null)
            {
                separator.Orientation = Orientation.Horizontal;
                // This branch is not skipped in design mode, so it needs a resolvable Menu.
                separator.Style = Menu.SeparatorStyle;

                this.SetBinding(separator, Control.BackgroundProperty, this, m => m.Background);
            }
        }

        /// <summary>
        /// Returns a Windows Presentation Foundation (WPF) framework-level container that is specific to this C1MenuItem.
        /// </summary>
        /// <returns>The WPF framework-level container that is specific to this C1MenuItem.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1MenuItem();
        }

        /// <summary>
        /// Undoes the effects of preparing a container for an item. 
        /// </summary>
        /// <param name="element">Container element.</param>
        /// <param name="item">The container item.</param>
        protected override void ClearContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            C1MenuItem menuItem = element as C1MenuItem;
            if (menuItem != null && !PlatformIndependent.IsInDesignMode(this))
            {
                // Removes the item from its group when its container is released.
                menuItem.UpdateGroup(menuItem.GroupName, string.Empty);
            }
        }

        /// <summary>
        /// Invoked when the Items collection changes.
        /// </summary>
        /// <param name="e">A NotifyCollectionChangedEventArgs instance containing the event data.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // NewItems is null for a Reset, so the whole Items collection is used instead. It is
            // captured before base processing.
            IList newItems = (e.Action != NotifyCollectionChangedAction.Reset) ? e.NewItems : Items;

            base.OnItemsChanged(e);

            if ((newItems != null) && !PlatformIndependent.IsInDesignMode(this))
            {
                C1Menu menuVisual = RootPresenter as C1Menu;

                foreach (object item in newItems)
                {
                    C1HierarchicalPresenter presenter = item as C1HierarchicalPresenter;
                    if (presenter != null)
                    {
                        // Items added as presenters get this item as their parent.
                        presenter.SetParentAndRoot(null, this);
                    }

                    C1MenuItem menuItem = item as C1MenuItem;
                    if (menuItem != null && menuVisual != null)
                    {
                        // Passing the same name as both old and new value registers the item under
                        // its current group.
                        menuVisual.UpdateGroupRegistration(menuItem.GroupName, menuItem.GroupName, menuItem);
                        menuVisual.UncheckOtherGroupItems(menuItem);

                        // The entries ToList returns for the added item are registered as well, so
                        // items added with children join their groups.
                        var items = menuItem.ToList<C1MenuItem>();
                        foreach (C1MenuItem innerMenuItem in items)
                        {
                            menuVisual.UpdateGroupRegistration(innerMenuItem.GroupName, innerMenuItem.GroupName, innerMenuItem);
                            menuVisual.UncheckOtherGroupItems(innerMenuItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the index of this C1MenuItem in the menu item collection.
        /// </summary>
        public int Index
        {
            // The position among the containers GetParentContainers returns.
            get { return this.GetParentContainers<C1MenuItem>().IndexOf(this); }
        }

        internal C1MenuItem FirstLevelItem
        {
            get { return FirstLevelMenuInternal(this); }
        }

        private C1MenuItem FirstLevelMenuInternal(C1MenuItem item)
        {
            // Walks up ParentItem until it reaches an item marked IsFirstLevel.
            if (item.IsFirstLevel)
            {
                return item;
            }
            else
            {
                return FirstLevelMenuInternal(item.ParentItem);
            }
        }

        #endregion Private methods
    }
}

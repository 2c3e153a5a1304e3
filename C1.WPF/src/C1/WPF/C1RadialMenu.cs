/*
 * Shows a hierarchical radial menu inside a popup that it positions over a placement target, and
 * keeps that menu's navigation state. OnApplyTemplate resolves the template parts and sets
 * _isLoaded, and InitializeOnLoad then hooks the root visual. Show opens and places the popup, and
 * Expand and Collapse animate the items in and out. OpenItemSubmenu goes through SetCurrentItem: a
 * plain submenu changes CurrentItem, whose change callback pushes the previous level onto
 * _parentsHistory, while color and numeric items instead raise an overlay flagged by
 * _isNavigatedToColorMenu or _isNavigatedToRadialSlider. GoBack closes the overlay first and only
 * then pops history, and the navigation button, the ring, keys and taps all route into these same
 * methods.
 */
using System;
using System.Collections.Generic;
using C1.Util.Licensing;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace C1.WPF
{
    /// <summary>
    /// Represents a C1RadialMenu.
    /// </summary>
    [LicenseProvider]
    [TemplatePart(Name = C1RadialMenu.ContextMenuPopupElementName, Type = typeof(Popup))]
    [TemplatePart(Name = C1RadialMenu.CurrentItemPresenterElementName, Type = typeof(C1RadialMenuItemsPresenter))]
    [TemplatePart(Name = C1RadialMenu.ColorPresenterElementName, Type = typeof(C1RadialColorItemsPresenter))]
    [TemplatePart(Name = C1RadialMenu.RadialSliderElementName, Type = typeof(C1RadialSlider))]
    [TemplatePart(Name = C1RadialMenu.CurrentItemRingElementName, Type = typeof(C1RadialBackgroundPresenter))]
    [TemplatePart(Name = C1RadialMenu.ItemsContainerElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = C1RadialMenu.MainPanelElementName, Type = typeof(Grid))]
    [TemplatePart(Name = C1RadialMenu.NavigationButtonElementName, Type = typeof(Button))]
    [TemplatePart(Name = C1RadialMenu.PositioningPanelElementName, Type = typeof(Canvas))]
    [TemplatePart(Name = C1RadialMenu.ToolTipElementName, Type = typeof(ToolTip))]
    [TemplatePart(Name = C1RadialMenu.ExpandElementName, Type = typeof(Storyboard))]
    [TemplatePart(Name = C1RadialMenu.CollapseElementName, Type = typeof(Storyboard))]
    [TemplatePart(Name = C1RadialMenu.SubmenuOpenElementName, Type = typeof(Storyboard))]
    [TemplatePart(Name = C1RadialMenu.SubmenuCloseElementName, Type = typeof(Storyboard))]
    [TemplatePart(Name = C1RadialMenu.ColorSubmenuOpenElementName, Type = typeof(Storyboard))]
    [TemplatePart(Name = C1RadialMenu.ColorSubmenuCloseElementName, Type = typeof(Storyboard))]
    [TemplatePart(Name = C1RadialMenu.RadialSliderOpenElementName, Type = typeof(Storyboard))]
    [TemplatePart(Name = C1RadialMenu.RadialSliderCloseElementName, Type = typeof(Storyboard))]
    [StyleTypedProperty(Property = "NavigationButtonStyle", StyleTargetType = typeof(Button))]
    public class C1RadialMenu : ItemsControl, IC1ContextMenu
    {
        #region Fields (68)

        #region Public Events (39)
        /// <summary>
        /// Occurs before the C1RadialMenu is closed.
        /// </summary>
        public event EventHandler<CancelEventArgs> Closing;
        /// <summary>
        /// Occurs before the C1RadialMenu opens.
        /// </summary>
        public event EventHandler<CancelEventArgs> Opening;
        /// <summary>
        /// Occurs after the C1RadialMenu is opened.
        /// </summary>
        public event EventHandler Opened;
        /// <summary>
        /// Occurs after the C1RadialMenu has closed.
        /// </summary>
        public event EventHandler Closed;
        /// <summary>
        /// Occurs before the C1RadialMenu is collapsed.
        /// </summary>
        public event EventHandler<CancelEventArgs> Collapsing;
        /// <summary>
        /// Occurs after the C1RadialMenu has ended collapsing.
        /// </summary>
        public event EventHandler<EventArgs> Collapsed;
        /// <summary>
        /// Occurs before the C1RadialMenu is expanded.
        /// </summary>
        public event EventHandler<CancelEventArgs> Expanding;
        /// <summary>
        /// Occurs after the C1RadialMenu has ended expanding.
        /// </summary>
        public event EventHandler<EventArgs> Expanded;
        /// <summary>
        /// Occurs when an item is clicked.
        /// </summary>
        public event EventHandler<SourcedEventArgs> ItemClick;
        /// <summary>
        /// Occurs before a CurrentItem is going to be opened.
        /// </summary>
        public event EventHandler<CancelSourceEventArgs> ItemOpening;
        /// <summary>
        /// Occurs after a CurrentItem has been opened.
        /// </summary>
        public event EventHandler<SourcedEventArgs> ItemOpened;
        /// <summary>
        /// Occurs before a CurrentItem is going to be closed.
        /// </summary>
        public event EventHandler<CancelSourceEventArgs> ItemClosing;
        /// <summary>
        /// Occurs after a CurrentItem has been closed.
        /// </summary>
        public event EventHandler<SourcedEventArgs> ItemClosed;
        /// <summary>
        /// Occurs when item is checked.
        /// </summary>
        public event EventHandler<SourcedEventArgs> ItemChecked;
        /// <summary>
        /// Occurs when item is unchecked.
        /// </summary>
        public event EventHandler<SourcedEventArgs> ItemUnchecked;
        #endregion Public Events

        #region Protected Events (6)
        /// <summary>
        /// Raises the Closing event.
        /// </summary>
        /// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
        protected virtual void OnClosing(CancelEventArgs e)
        {
            // The tooltip close is scheduled before any handler runs, so the tooltip goes away
            // even if a handler cancels the close.
            RestartToolTipTimer();
            if (Closing != null)
            {
                // Handlers run synchronously on the caller's args; Hide reads e.Cancel right after
                // this returns to decide whether to close the popup.
                Closing(this, e);
            }
        }

        /// <summary>
        /// Raises the Opening event.
        /// </summary>
        /// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
        protected virtual void OnOpening(CancelEventArgs e)
        {
            if (Opening != null)
            {
                // Show reads Cancel after this returns; a cancelled Opening skips attaching,
                // opening and positioning the popup, but Show's expand step can still run.
                Opening(this, e);
            }
        }

        /// <summary>
        /// Raises the Opened event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnOpened(EventArgs e)
        {
            if (Opened != null)
            {
                Opened(this, e);
            }
        }

        /// <summary>
        /// Raises the Closed event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnClosed(EventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, e);
            }
        }

        /// <summary>
        /// Raises the Collapsing event.
        /// </summary>
        /// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
        protected virtual void OnCollapsing(CancelEventArgs e)
        {
            // As in OnClosing, the pending tooltip close starts here even when a handler cancels
            // the collapse.
            RestartToolTipTimer();
            if (Collapsing != null)
            {
                Collapsing(this, e);
            }
        }

        /// <summary>
        /// Raises the Collapsed event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnCollapsed(EventArgs e)
        {
            if (Collapsed != null)
            {
                Collapsed(this, e);
            }
        }

        /// <summary>
        /// Raises the Expanding event.
        /// </summary>
        /// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
        protected virtual void OnExpanding(CancelEventArgs e)
        {
            if (Expanding != null)
            {
                // Expand checks the Cancel flag after this call; a cancel leaves IsCollapsed true
                // and plays no storyboard.
                Expanding(this, e);
            }
        }

        /// <summary>
        /// Raises the Expanded event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnExpanded(EventArgs e)
        {
            if (Expanded != null)
            {
                Expanded(this, e);
            }
        }
        #endregion Protected Events

        #region Internal Events (6)
        /// <summary>
        /// Raises the ItemClick event.
        /// </summary>
        /// <param name="e">A <see cref="SourcedEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnItemClick(SourcedEventArgs e)
        {
            // Radial items without content raise no ItemClick at all; a source that is not a
            // C1RadialMenuItem (for example a color or plain element, or null) is passed straight
            // to handlers.
            var radialItem = e.Source as C1RadialMenuItem; 
            if (radialItem != null && !radialItem.HasContent)
            {
                return;
            }
            
            if (ItemClick != null)
            {
                ItemClick(this, e);
            }
        }

        /// <summary>
        /// Raises the ItemOpening event.
        /// </summary>
        /// <param name="e">A <see cref="CancelSourceEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnItemOpening(CancelSourceEventArgs e)
        {
            if (ItemOpening != null)
            {
                // OpenItemSubmenu reads Cancel afterwards; a cancelled opening leaves CurrentItem
                // and the overlays unchanged.
                ItemOpening(this, e);
            }
        }

        /// <summary>
        /// Raises the ItemOpened event.
        /// </summary>
        /// <param name="e">A <see cref="SourcedEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnItemOpened(SourcedEventArgs e)
        {
            if (ItemOpened != null)
            {
                ItemOpened(this, e);
            }
        }

        /// <summary>
        /// Raises the ItemClosing event.
        /// </summary>
        /// <param name="e">A <see cref="CancelSourceEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnItemClosing(CancelSourceEventArgs e)
        {
            if (ItemClosing != null)
            {
                // GoBack checks Cancel afterwards; a cancelled closing keeps the overlay flag or
                // the history entry, so the same level is still open.
                ItemClosing(this, e);
            }
        }

        /// <summary>
        /// Raises the ItemClosed event.
        /// </summary>
        /// <param name="e">A <see cref="SourcedEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnItemClosed(SourcedEventArgs e)
        {
            if (ItemClosed != null)
            {
                ItemClosed(this, e);
            }
        }

        /// <summary>
        /// Raises the ItemChecked event.
        /// </summary>
        /// <param name="e">A <see cref="SourcedEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnItemChecked(SourcedEventArgs e)
        {
            if (ItemChecked != null)
            {
                ItemChecked(this, e);
            }
        }

        /// <summary>
        /// Raises the ItemUnchecked event.
        /// </summary>
        /// <param name="e">A <see cref="SourcedEventArgs"/> that contains the event data.</param>
        protected internal virtual void OnItemUnchecked(SourcedEventArgs e)
        {
            if (ItemUnchecked != null)
            {
                ItemUnchecked(this, e);
            }
        }
        #endregion Internal Events

        #region Dependency Properties Declaration
            /// <summary>
            /// Identifies the CurrentItem dependency property.
            /// </summary>
            public static readonly DependencyProperty CurrentItemProperty =
                DependencyProperty.Register("CurrentItem", typeof(ItemsControl), typeof(C1RadialMenu),
                    new PropertyMetadata(null, OnCurrentItemChanged));
            /// <summary>
            /// Identifies the AutoCollapse dependency property.
            /// </summary>
            public static readonly DependencyProperty AutoCollapseProperty =
                DependencyProperty.Register("AutoCollapse", typeof(bool), typeof(C1RadialMenu), new PropertyMetadata(false, OnAutoCollapseChanged));
            /// <summary>
            /// Identifies the ExpandAreaThickness dependency property.
            /// </summary>
            public static readonly DependencyProperty ExpandAreaThicknessProperty =
                DependencyProperty.Register("ExpandAreaThickness", typeof(double), typeof(C1RadialMenu), new PropertyMetadata(25.0));
            /// <summary>
            /// Identifies the AccentBrush dependency property.
            /// </summary>
            public static readonly DependencyProperty AccentBrushProperty =
                DependencyProperty.Register("AccentBrush", typeof(Brush), typeof(C1RadialMenu), null);
            /// <summary>
            /// Identifies the Icon dependency property.
            /// </summary>
            public static readonly DependencyProperty IconProperty =
                DependencyProperty.Register("Icon", typeof(object), typeof(C1RadialMenu), new PropertyMetadata(
                                                                                            "A",
                                                                                            OnIconChanged));
            /// <summary>
            /// Identifies the ItemIconStyle dependency property.
            /// </summary>
            public static readonly DependencyProperty ItemIconStyleProperty =
                DependencyProperty.Register("ItemIconStyle", typeof(Style), typeof(C1RadialMenu), null);
            /// <summary>
            /// Identifies the ColorItemStyle dependency property.
            /// </summary>
            public static readonly DependencyProperty ColorItemStyleProperty =
                DependencyProperty.Register("ColorItemStyle", typeof(Style), typeof(C1RadialMenu), null);
            /// <summary>
            /// Identifies the RadialSliderStyle dependency property.
            /// </summary>
            public static readonly DependencyProperty RadialSliderStyleProperty =
                DependencyProperty.Register("RadialSliderStyle", typeof(Style), typeof(C1RadialMenu), null);
            /// <summary>
            /// Identifies the NavigationButtonRelativeSize dependency property.
            /// </summary>
            public static readonly DependencyProperty NavigationButtonRelativeSizeProperty =
                DependencyProperty.Register("NavigationButtonRelativeSize", typeof(double), typeof(C1RadialMenu), new PropertyMetadata(0.15));
            /// <summary>
            /// Identifies the NavigationButtonStyle dependency property.
            /// </summary>
            public static readonly DependencyProperty NavigationButtonStyleProperty =
                DependencyProperty.Register("NavigationButtonStyle", typeof(Style), typeof(C1RadialMenu), null);
            /// <summary>
            /// Identifies the Offset dependency property.
            /// </summary>
            public static readonly DependencyProperty OffsetProperty =
                DependencyProperty.Register("Offset", typeof(Point), typeof(C1RadialMenu), new PropertyMetadata(OnOffsetChanged));
            /// <summary>
            /// Identifies the PlacementTarget dependency property.
            /// </summary>
            public static readonly DependencyProperty PlacementTargetProperty =
                DependencyProperty.Register("PlacementTarget", typeof(FrameworkElement), typeof(C1RadialMenu), new PropertyMetadata(OnPlacementTargetChanged));
            /// <summary>
            /// Identifies the ToolTipPlacement dependency property.
            /// </summary>
            public static readonly DependencyProperty ToolTipPlacementProperty =
                DependencyProperty.Register("ToolTipPlacement", typeof(PlacementMode), typeof(C1RadialMenu), new PropertyMetadata(PlacementMode.Top));
            /// <summary>
            /// Identifies the ToolTipTemplate dependency property.
            /// </summary>
            public static readonly DependencyProperty ToolTipTemplateProperty =
                DependencyProperty.Register("ToolTipTemplate", typeof(DataTemplate), typeof(C1RadialMenu), null);
            /// <summary>
            /// Identifies the ShowToolTip dependency property.
            /// </summary>
            public static readonly DependencyProperty ShowToolTipProperty =
                DependencyProperty.Register("ShowToolTip", typeof(bool), typeof(C1RadialMenu), new PropertyMetadata(true));
            /// <summary>
            /// Identifies the SectorCount dependency property.
            /// </summary>
            public static readonly DependencyProperty SectorCountProperty =
                DependencyProperty.Register("SectorCount", typeof(int), typeof(C1RadialMenu), new PropertyMetadata(-1));
            /// <summary>
            /// Identifies the BackIcon dependency property.
            /// </summary>
            public static readonly DependencyProperty BackIconProperty =
                DependencyProperty.Register("BackIcon", typeof(object), typeof(C1RadialMenu), null);
        #endregion

        #region Others
            // Wraps the positioning canvas so plain and right taps reach
            // _elementPositioningPanel_Tapped and _elementPositioningPanel_RightTapped; created
            // once the template part exists.
            private C1TapHelper _positioningPanelTapHelper;
            // Tap detection on the ring around the current level; a tap there navigates back one
            // level.
            private C1TapHelper _currentItemRingTapHelper;
            // Root visual found in InitializeOnLoad; its size bounds the menu position and its
            // coordinate space is the one every offset is converted into.
            private FrameworkElement Root;
            // Starts true so the first LayoutUpdated places the menu once; DoCalculatePosition
            // sets it again when the main panel has no measured size yet, deferring placement to
            // the next layout pass.
            private bool _hackRefreshLater = true;
            private bool _hackTakeSizeFromPopup;
            // Fallback content for the navigation button whenever BackIcon is null; a single
            // instance is created per menu and reused every time the back state is shown.
            private TextBlock _backUnicode = new TextBlock() { Text = ((char)223).ToString(), FontSize = 18, FontFamily = new FontFamily("Wingdings"), Margin = new Thickness(0.0,0.0,0.0,-4.0) };
            // Backing field of HighlightedItem, the item currently shown as highlighted and the
            // target of key handling.
            private C1RadialMenuItem _currentItem;
            // Levels the user came from, pushed by OnCurrentItemChanged and popped by GoBack; a
            // non-zero Count means a submenu is open, and it is cleared whenever CurrentItem
            // returns to the menu itself.
            private Stack<ItemsControl> _parentsHistory = new Stack<ItemsControl>();
            // GroupName to member items, kept by MoveItemToGroup and read by
            // UncheckOtherGroupItems so only one item per group stays checked.
            private Dictionary<string, List<C1RadialMenuItem>> _radialMenuItemsGroups = new Dictionary<string, List<C1RadialMenuItem>>();
            // Last point passed to DoCalculatePositionAndRenderTransform; resize, layout and
            // Offset changes reuse it to place the menu again without a new Show call.
            private Point _lastOffset;
            // True while the color presenter is shown over the current level; GoBack closes this
            // overlay before touching _parentsHistory.
            private bool _isNavigatedToColorMenu;
            // True while the radial slider is shown over the current level; handled by GoBack the
            // same way as the color overlay.
            private bool _isNavigatedToRadialSlider;
            // Set by Hide and cleared by Show; while true, a right tap on the positioning panel
            // neither moves nor collapses the menu, and the first such tap with the popup open
            // just clears it.
            private bool _isContextMenuOpen;
            internal bool IsPressed;
            // Starts true from Initialize; Expand clears it, and Collapse sets it only in its
            // completion handler, so it still reads false while the collapse storyboard plays.
            private bool _isCollapsed;
            // One-shot 10 ms timer that closes the tooltip; RestartToolTipTimer starts it and the
            // ShowXxxToolTip methods stop it so a new tooltip cancels a pending close.
            private DispatcherTimer _toolTipTimer;
            // Item last opened through OpenItemSubmenu; reset to null on every CurrentItem change,
            // so while a submenu-close animation is still running a repeated open of the same item
            // is ignored.
            private C1RadialMenuItem _itemsControlToOpenAfterClose;
        #endregion Others
        #endregion Fields

        #region Constructors (1)
        /// <summary>
        /// Initializes a new instance of the <see cref="C1RadialMenu"/> class.
        /// </summary>
        public C1RadialMenu()
        {
            // Setup that needs no template parts runs here; everything touching named parts waits
            // for OnApplyTemplate.
            Initialize();
        }
        #endregion Constructors

        #region Protected Methods (1)
        /// <summary>
        /// Occurs when the items collection for the
        /// <see cref="T:System.Windows.Controls.ItemsControl"/>
        /// has changed.
        /// </summary>
        /// <param name="e">Information about the change.</param>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Each change walks the whole Items collection and re-parents every direct
            // C1RadialMenuItem to this menu; entries that are data objects rather than item
            // controls are skipped, and OnCurrentItemChanged relies on ParentItem to decide when
            // to push history.
            foreach (var item in Items)
            {
                var containerItem = item as C1RadialMenuItem;
                if (containerItem != null)
                {
                    containerItem.ParentItem = this;
                }
            }

            base.OnItemsChanged(e);
        }

        #endregion Protected Methods
      
        #region Public Properties (20)
        /// <summary>
        /// Gets or sets the ItemsControl control that represents the currently generated radial items.
        /// </summary>
        public ItemsControl CurrentItem
        {
            get
            {
                return (ItemsControl)GetValue(CurrentItemProperty);
            }
            // Only code in this assembly can set it; every change runs OnCurrentItemChanged, which
            // maintains _parentsHistory and the navigation icon.
            internal set
            {
                SetValue(CurrentItemProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if the menu should be collapsed when the menu loses focus.
        /// </summary>
        public bool AutoCollapse
        {
            get
            {
                return (bool)GetValue(AutoCollapseProperty);
            }
            set
            {
                SetValue(AutoCollapseProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the expand/collapse button over the
        /// RadialMenu.
        /// </summary>
        public double ExpandAreaThickness
        {
            get
            {
                return (double)GetValue(ExpandAreaThicknessProperty);
            }
            set
            {
                SetValue(ExpandAreaThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the accent color of the radial.
        /// </summary>
        public Brush AccentBrush
        {
            get
            {
                return (Brush)GetValue(AccentBrushProperty);
            }
            set
            {
                SetValue(AccentBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the menu icon.
        /// </summary>
        public object Icon
        {
            get
            {
                return GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the icon associated to each item.
        /// </summary>
        public Style ItemIconStyle
        {
            get
            {
                return (Style)GetValue(ItemIconStyleProperty);
            }
            set
            {
                SetValue(ItemIconStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the color item that belongs to a radial 
        /// color picker.
        /// </summary>
        public Style ColorItemStyle
        {
            get
            {
                return (Style)GetValue(ColorItemStyleProperty);
            }
            set
            {
                SetValue(ColorItemStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the radial slider.
        /// </summary>
        public Style RadialSliderStyle
        {
            get
            {
                return (Style)GetValue(RadialSliderStyleProperty);
            }
            set
            {
                SetValue(RadialSliderStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the size of the navigation button relative to the 
        /// menu size.
        /// </summary>
        public double NavigationButtonRelativeSize
        {
            get
            {
                return (double)GetValue(NavigationButtonRelativeSizeProperty);
            }
            set
            {
                SetValue(NavigationButtonRelativeSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the navigation button.
        /// </summary>
        public Style NavigationButtonStyle
        {
            get
            {
                return (Style)GetValue(NavigationButtonStyleProperty);
            }
            set
            {
                SetValue(NavigationButtonStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the horizontal and vertical distance between the
        /// origin defined by the <see cref="C1RadialMenu.PlacementTarget"/> 
        /// property and the popup container of the <see cref="C1RadialMenu"/>.
        /// </summary>
        public Point Offset
        {
            get
            {
                return (Point)GetValue(OffsetProperty);
            }
            set
            {
                SetValue(OffsetProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a UIElement that defines the origin of coordinates for the <see cref="C1RadialMenu.Offset"/>.
        /// </summary>
        public FrameworkElement PlacementTarget
        {
            get
            {
                return (FrameworkElement)GetValue(PlacementTargetProperty);
            }
            set
            {
                SetValue(PlacementTargetProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets an enumeration value that describes how the ToolTip that is triggered from the menu's parent items will be positioned.
        /// </summary>
        public PlacementMode ToolTipPlacement
        {
            get
            {
                return (PlacementMode)GetValue(ToolTipPlacementProperty);
            }
            set
            {
                SetValue(ToolTipPlacementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the data template that represents the radial ItemsControls tooltip object.
        /// </summary>
        public DataTemplate ToolTipTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ToolTipTemplateProperty);
            }
            set
            {
                SetValue(ToolTipTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates if the menu's parent items show a tooltip.
        /// </summary>
        public bool ShowToolTip
        {
            get
            {
                return (bool)GetValue(ShowToolTipProperty);
            }
            set
            {
                SetValue(ShowToolTipProperty, value);
            }
        }
    
        /// <summary>
        /// Gets or sets the number of sectors in which the radial will define 
        /// the placement of the secondary <see cref="ItemsControl"/>'s.
        /// </summary>
        public int SectorCount
        {
            get
            {
                return (int)GetValue(SectorCountProperty);
            }
            set
            {
                SetValue(SectorCountProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the icon of the back button that is showed when at 
        /// least one submenu is opened.
        /// </summary>
        public object BackIcon
        {
            get
            {
                return GetValue(BackIconProperty);
            }
            set
            {
                SetValue(BackIconProperty, value);
            }
        }
        #endregion

        #region Public Members (1)
        /// <summary>
        /// Gets a value indicating whether the menu has items.
        /// </summary>
        public bool HasItems
        {
            // Counts Items, which includes entries produced from ItemsSource as well as items
            // added directly.
            get { return Items.Count > 0; }
        }

        /// <summary>
        /// Gets information that if the menu is collapsed.
        /// </summary>
        public bool IsCollapsed
        {
            get
            {
                return _isCollapsed;
            }
            private set
            {
                _isCollapsed = value;
            }
        }

        /// <summary>
        /// Gets the root element of the menu template.
        /// </summary>
        public FrameworkElement RootElement
        {
            get
            {
                // Null until OnApplyTemplate has resolved the MainPanel part.
                return _elementMainPanel;
            }
        }
        
        #endregion Public Members

        #region Internal Methods (3)

        internal C1RadialMenuItem HighlightedItem 
        {
            get
            {
                return _currentItem;
            }
            set
            {
                // The previous item is unhighlighted when it is replaced by a different item or by
                // null; the new item's IsHighlighted is not set here, so callers such as HandleKey
                // set it themselves.
                if (_currentItem != null && _currentItem!=value)
                {
                    _currentItem.IsHighlighted = false;
                }
                _currentItem = value;
            } 
        }

        internal IList<C1RadialMenuItem> MenuItems 
        { 
            get 
            {
                // A new list is built on every read, so callers may iterate it while items change;
                // entries whose container is not a C1RadialMenuItem (for example not yet
                // generated) are left out.
                IList<C1RadialMenuItem> list = new List<C1RadialMenuItem>();
                foreach(var item in Items)
                {
                    C1RadialMenuItem container = ItemsControlExtensions.GetContainer(this, item) as C1RadialMenuItem;
                    if (container != null)
                    {
                        list.Add(container);
                    }
                }
                return list;
            } 
        }
        #endregion Internal Methods

        #region Private Methods (49)

        private void Initialize()
        {
            C1.Util.Licensing.LicenseHelper.License(typeof(C1RadialMenu), this);
            // Setting CurrentItem to the menu runs OnCurrentItemChanged, which clears history;
            // template parts are still null here, and the timer and icon helpers guard against
            // that.
            IsCollapsed = true;
            CurrentItem = this;

            // The menu itself takes keyboard focus, and with TabNavigation Once the Tab key enters
            // and leaves it as a single stop.
            this.IsTabStop = true;
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Once);

            _hackTakeSizeFromPopup = true;
            // Key presses on the menu and on the navigation button both go through HandleKey
            // wrapped in C1KeyEventArgs.
            this.KeyDown += (s, e) =>
            {
                HandleKey(new C1KeyEventArgs(e));
            };
            // Runs a deferred placement only once per request: the flag is cleared before
            // repositioning, and DoCalculatePosition may set it again if the panel is still
            // unmeasured.
            LayoutUpdated += (s, e) =>
            {
                if (_hackRefreshLater)
                {
                    _hackRefreshLater = false;
                    DoCalculatePositionAndRenderTransform(PlacementTarget, _lastOffset);
                }
            };

            // A change of the menu's own size moves it again from the last point, so the clamping
            // to the root bounds uses the new size.
            SizeChanged += (s, e) =>
            {
                DoCalculatePositionAndRenderTransform(PlacementTarget, _lastOffset);
            };

            // Mouse moves with the left button down are marked handled so the bubbling MouseMove
            // does not reach ancestors during a press on the menu.
            MouseMove += (s, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    e.Handled = true;
                }
            };
        }

        private void InitializeContextMenuPopupPart()
        {
            // The template popup starts closed; only Show opens it, and positioning does nothing
            // while it is closed.
            _elementContextMenuPopup.IsOpen = false;
        }

        private void InitializePositioningPanelPart()
        {
            _positioningPanelTapHelper = new C1TapHelper(_elementPositioningPanel, false);
            _positioningPanelTapHelper.Tapped += _elementPositioningPanel_Tapped;
            _positioningPanelTapHelper.RightTapped += _elementPositioningPanel_RightTapped;
            // Applies the hit-test background for the current collapsed state now that the
            // positioning panel exists.
            OnAutoCollapseChanged(false);
        }

        private void InitializeCurrentItemPresenterPart()
        {
            // Presenters, ring and slider receive a back reference to the menu they belong to.
            _elementCurrentItemPresenter.Menu = this;
        }

        private void InitializeItemsContainerPart()
        {
        }
        
        private void InitializeCurrentItemRingPart()
        {
            _elementCurrentItemRing.Menu = this;
            _currentItemRingTapHelper = new C1TapHelper(_elementCurrentItemRing, false);
            _currentItemRingTapHelper.Tapped += (s, e) =>
            {
                GoBack();
                // Marking the tap handled keeps it from also reaching the positioning panel
                // handler, which would collapse the menu.
                e.Handled = true;
            };
        }

        private void InitializeColorPresenterPart()
        {
            _elementColorPresenter.Menu = this;
            // Color presenter and slider stay invisible to hit testing until SetCurrentItem shows
            // them, so taps pass to the current level underneath.
            _elementColorPresenter.IsHitTestVisible = false;
        }

        private void InitializeRadialSliderPart()
        {
            _elementRadialSlider.Menu = this;
            _elementRadialSlider.IsHitTestVisible = false;
        }

        private void InitializeNavigationButtonPart()
        {
            // Click is used, so both mouse and keyboard activation of the button go through the
            // same expand, back or collapse choice.
            _elementNavigationButton.Click += _elementNavigationButton_Tapped;
            // Sizes are re-applied when either the menu or the button changes size, since both
            // affect the computed square.
            SizeChanged += (s, e) =>
            {
                SetNavigationButtonSize();
            };
            _elementNavigationButton.KeyDown += (s, e) =>
            {
                HandleKey(new C1KeyEventArgs(e));
            };
            _elementNavigationButton.SizeChanged += (s, e) =>
            {
                SetNavigationButtonSize();
            };
            // The first icon comes from Icon because CurrentItem starts as the menu.
            RefreshNavigationButtonIcon(Icon);
        }

        private void SetNavigationButtonSize()
        {
            // The button is a square whose side is the smaller menu dimension times the relative
            // size, e.g. a 300 by 200 menu with 0.15 gives 200 * 0.15 = 30.
            double newSize = Math.Min(ActualHeight, ActualWidth) * NavigationButtonRelativeSize;
            // Without this check every assignment would raise the button's SizeChanged and call
            // this method again; with it, the second call finds equal sizes and stops.
            if (_elementNavigationButton.Width != newSize || _elementNavigationButton.Height != newSize)
            {
                _elementNavigationButton.Width = _elementNavigationButton.Height = newSize;
            }
        }

        private void InitializeToolTipPart()
        {
            // Any opening, including one WPF starts on its own, is undone immediately when
            // ShowToolTip is false.
            _elementToolTip.Opened += (s, e) =>
            {
                if (!ShowToolTip)
                {
                    _elementToolTip.IsOpen = false;
                }
            };
            _toolTipTimer = new DispatcherTimer();
            _toolTipTimer.Interval = TimeSpan.FromMilliseconds(10);
            // The timer stops itself on its first tick, so each start closes the tooltip exactly
            // once.
            _toolTipTimer.Tick += (s, e) =>
            {
                _toolTipTimer.Stop();
                _elementToolTip.IsOpen = false;
            };
        }


        internal void ShowItemToolTip(C1RadialMenuItem item)
        {
            // Nothing is shown when tooltips are off, the part is missing, or the item has no
            // DisplayValue.
            if (ShowToolTip &&  _elementToolTip != null && item.DisplayValue != null)
            {
                // A string DisplayValue of only whitespace, such as "  ", counts as empty after
                // Trim and shows no tooltip.
                if (item.DisplayValue is string && string.IsNullOrEmpty(((string)item.DisplayValue).Trim()))
                {
                    return;
                }

                // An explicit PlacementTarget from the template is kept; otherwise the tooltip is
                // anchored to the main panel.
                if (_elementToolTip.PlacementTarget == null)
                {
                    _elementToolTip.PlacementTarget = _elementMainPanel;
                }

                // Stopping the timer cancels a close scheduled by an earlier RestartToolTipTimer,
                // so switching items keeps the tooltip open.
                _toolTipTimer.Stop();
                _elementToolTip.Content = item.DisplayValue;

                // Color items show their own brush and foreground in the tooltip; other items
                // clear both so the style values apply again.
                if (item is C1RadialColorItem)
                {
                    _elementToolTip.Background = ((C1RadialColorItem)item).Brush;
                    _elementToolTip.Foreground = ((C1RadialColorItem)item).Foreground;
                }
                else
                {
                    _elementToolTip.ClearValue(Control.BackgroundProperty);
                    _elementToolTip.ClearValue(Control.ForegroundProperty);
                }
                _OpenToolTip();
            }
        }

        internal void ShowTextToolTip(string s)
        {
            // Unlike ShowItemToolTip, whitespace-only text still passes this check and shows
            // trimmed, that is empty, content.
            if (ShowToolTip && _elementToolTip != null && !string.IsNullOrEmpty(s))
            {
                _toolTipTimer.Stop();
                if (_elementToolTip.PlacementTarget == null)
                {
                    _elementToolTip.PlacementTarget = _elementMainPanel;
                }

                _elementToolTip.Content = s.Trim();
                _elementToolTip.ClearValue(Control.BackgroundProperty);
                _elementToolTip.ClearValue(Control.ForegroundProperty);

                _OpenToolTip();
            }
        }

        private void _OpenToolTip()
        {
            // Placement is computed before opening and again once the tooltip is open, so the
            // second pass uses the size measured with the opened content.
            SetToolTipPosition();
            _elementToolTip.IsOpen = true;
            SetToolTipPosition();
        }

        private void SetToolTipPosition()
        {
            double dx = 0, dy = 0;

            // Measuring with two different constraints forces the second Measure to run even if
            // the previous measurement is still considered valid, so DesiredSize reflects the
            // current content.
            _elementToolTip.Measure(new Size(0, 0));
            _elementToolTip.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            switch (_elementToolTip.Placement)
            {
                case PlacementMode.Bottom:
                case PlacementMode.Top:
                    // Top and Bottom placements center the tooltip along the menu's width, e.g. a
                    // 300 wide menu and 100 wide tooltip give dx = (300 - 100) / 2 = 100.
                    dx = (ActualWidth - _elementToolTip.DesiredSize.Width) / 2;
                    // With right-aligned menu drops the popup aligns from the other edge, so the
                    // horizontal offset changes sign.
                    if (SystemParameters.MenuDropAlignment)
                    {
                        dx = -dx;
                    }
                    break;
                case PlacementMode.Right:
                case PlacementMode.Left:
                    // Left and Right placements center vertically, e.g. a menu 300 high and a
                    // tooltip 40 high give dy = 130.
                    dy = (ActualHeight - _elementToolTip.DesiredSize.Height) / 2;
                    if (SystemParameters.MenuDropAlignment)
                    {
                        if (_elementToolTip.Placement == PlacementMode.Left)
                        {
                            // With right-aligned drops the tooltip is moved across the menu plus
                            // its own width, e.g. 300 + 100 = 400 pixels, to the opposite side the
                            // alignment would otherwise place it.
                            dx = -(ActualWidth + _elementToolTip.DesiredSize.Width);
                        }
                        else
                        {
                            dx = (ActualWidth + _elementToolTip.DesiredSize.Width);
                        }
                    }
                    break;
            }
            _elementToolTip.VerticalOffset = dy;
            _elementToolTip.HorizontalOffset = dx;
        }

        internal void RestartToolTipTimer()
        {
            // Only an open tooltip with no close pending starts the timer; repeated calls do not
            // push the 10 ms close further out.
            if (_elementToolTip != null && _elementToolTip.IsOpen && !_toolTipTimer.IsEnabled)
            {
                _toolTipTimer.Start();
            }
        }

        private void _elementNavigationButton_Tapped(object sender, RoutedEventArgs e)
        {
            // A collapsed menu expands; an open submenu or a visible slider goes back one step;
            // otherwise the menu collapses, and a color overlay at the root is then closed by
            // Collapse's completion handler.
            if (IsCollapsed)
            {
                Expand();
                e.Handled = true;
            }
            else if (_parentsHistory.Count > 0 || _elementRadialSlider.Opacity != 0)
            {
                GoBack();
                e.Handled = true;
            }
            else
            {
                Collapse();
                e.Handled = true;
            }
        }

        private void InitializeOnLoad()
        {

            // In the designer no root visual is hooked up, so positioning and window tracking stay
            // inactive there.
            if (!PlatformIndependent.IsInDesignMode(this))
            {
                Root = UIElementEx.C1GetRootVisual(this) as FrameworkElement;
                // The template popup is centered on the root, and the positioning canvas is sized
                // to the root so it can cover the whole area for tap detection.
                _elementContextMenuPopup.PlacementTarget = Root;
                _elementContextMenuPopup.Placement = PlacementMode.Center;
                _elementPositioningPanel.Width = Root.ActualWidth;
                _elementPositioningPanel.Height = Root.ActualHeight;
                
                if (Root != null)
                {
                    // Root resizes place the menu again from the last point, unless the root
                    // becomes smaller than the menu.
                    Root.SizeChanged += DoContainerSizeChanged;
                    // Window move and deactivation handlers are only attached for a standalone
                    // Window root, not for browser-hosted content.
                    if (!BrowserInteropHelper.IsBrowserHosted)
                    {
                        var window = Root as Window;
                        if (window != null)
                        {
                            window.LocationChanged += new EventHandler(window_LocationChanged);
                            // Deactivating the window hides the menu through Hide, which raises
                            // the cancellable Closing event.
                            window.Deactivated += new EventHandler(Window_Deactivated);
                        }
                    }
                }
            }
            // Re-runs the CurrentItem bookkeeping now that the template parts exist: history is
            // cleared and the navigation icon is set.
            OnCurrentItemChanged(null);

            // Storyboards stored in the main panel's resources replace those found as template
            // children; a key that is absent keeps the template child or null.
            if (_elementMainPanel.Resources.Contains(ExpandElementName))
            {
                _elementExpand = _elementMainPanel.Resources[ExpandElementName] as Storyboard;
            }
            if (_elementMainPanel.Resources.Contains(CollapseElementName))
            {
                _elementCollapse = _elementMainPanel.Resources[CollapseElementName] as Storyboard;
            }
            if (_elementMainPanel.Resources.Contains(SubmenuOpenElementName))
            {
                _elementSubmenuOpen = _elementMainPanel.Resources[SubmenuOpenElementName] as Storyboard;
            }
            if (_elementMainPanel.Resources.Contains(SubmenuCloseElementName))
            {
                _elementSubmenuClose = _elementMainPanel.Resources[SubmenuCloseElementName] as Storyboard;
            }
            if (_elementMainPanel.Resources.Contains(ColorSubmenuCloseElementName))
            {
               _elementColorSubmenuClose = _elementMainPanel.Resources[ColorSubmenuCloseElementName] as Storyboard;
            }
            if (_elementMainPanel.Resources.Contains(ColorSubmenuOpenElementName))
            {
                _elementColorSubmenuOpen = _elementMainPanel.Resources[ColorSubmenuOpenElementName] as Storyboard;
            }
            if (_elementMainPanel.Resources.Contains(RadialSliderCloseElementName))
            {
               _elementRadialSliderClose = _elementMainPanel.Resources[RadialSliderCloseElementName] as Storyboard;
            }
            if (_elementMainPanel.Resources.Contains(RadialSliderOpenElementName))
            {
                _elementRadialSliderOpen = _elementMainPanel.Resources[RadialSliderOpenElementName] as Storyboard;
            }
        }

        /// <summary>
        /// Called when <see cref="C1RadialMenu.AutoCollapse"/> has changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        protected virtual void OnAutoCollapseChanged(bool oldValue)
        {
            // Collapsed or without AutoCollapse the panel has no background, so taps pass through
            // its empty area; when expanded with AutoCollapse the almost transparent brush makes
            // the whole panel hit-testable, letting _elementPositioningPanel_Tapped collapse the
            // menu on outside taps.
            if (_isLoaded)
            {
                _elementPositioningPanel.Background = IsCollapsed || !AutoCollapse ? null : new SolidColorBrush(Color.FromArgb(0x01, 0x01, 0x01, 0x01));
            }
        }

        private void OnCurrentItemChanged(ItemsControl oldValue)
        {
            // Any change of level re-enables opening the item remembered by OpenItemSubmenu.
            _itemsControlToOpenAfterClose = null;
            RestartToolTipTimer();
            // Reaching the menu itself, by GoBack or by Show, discards all history, so the root
            // never keeps stale entries.
            if (CurrentItem == this)
            {
                _parentsHistory.Clear();
            }
            else
            {
                var currentRadialItem = CurrentItem as C1RadialMenuItem;
                // Only a move into a direct child records the old level, e.g. menu to A pushes the
                // menu and A to B pushes A; when GoBack sets CurrentItem from B back to A, A's
                // parent is the menu, not B, so nothing is pushed.
                if (currentRadialItem != null && currentRadialItem.ParentItem == oldValue)
                {
                    _parentsHistory.Push(oldValue);
                }
            }
            RefreshNavigationButtonIcon(null);
            // Focus is taken only when the menu is expanded so keys reach HandleKey; during
            // Initialize and collapsed navigation the focus stays where it is.
            if (!IsCollapsed)
            {
                Focus();
            }
        }

        private void DoRefreshMenuPosition(Point oldOffset)
        {
            // The menu is shifted by the change in Offset, e.g. last point (100, 50) with Offset
            // going from (0, 0) to (10, -5) gives (110, 45).
            if (oldOffset != Offset)
            {
                Point newMenuPosition = new Point(
                    _lastOffset.X - oldOffset.X + Offset.X,
                    _lastOffset.Y - oldOffset.Y + Offset.Y);
                DoCalculatePositionAndRenderTransform(PlacementTarget, newMenuPosition);
            }
        }

        private void DoOnPlacementTargetChanged(FrameworkElement oldValue)
        {
        }

        private void RefreshNavigationButtonIcon(object oldValue)
        {
            if (_elementNavigationButton != null)
            {
                // The menu's own icon is shown only at the root with the slider hidden; any
                // submenu or visible slider shows BackIcon, or the fallback element when BackIcon
                // is null.
                if (CurrentItem == this && _elementRadialSlider.Opacity == 0.0)
                {
                    DoRefreshNavigateIcon(Icon);
                }
                else
                {
                    DoRefreshNavigateIcon(BackIcon??_backUnicode);
                }
            }
        }

        private void DoRefreshNavigateIcon(object content)
        {
            // In the designer the content is set at once; at runtime it is queued on the
            // dispatcher, so a queued value lands after any direct assignment made in the same
            // call chain.
            if (PlatformIndependent.IsInDesignMode(this))
            {
                _elementNavigationButton.Content = content;
            }
            else
            {
                PlatformIndependent.C1BeginInvoke(this, new Action(() =>
                    {
                        _elementNavigationButton.Content = content;
                    }));
            }
        }

        /// <summary>
        /// Show radial menu.
        /// </summary>
        public void Show(FrameworkElement placementTarget, Point offset)
        {
            // Equivalent to Show with expand set to false; the menu is opened but left collapsed.
            Show(placementTarget, offset, false);
        }

        /// <summary>
        /// Show radial menu.
        /// </summary>
        public void Show(FrameworkElement placementTarget, Point offset, bool expand)
        {
            
            // PlacementTarget is assigned before Opening is raised, so handlers see the new
            // target.
            PlacementTarget = placementTarget;

            // A collapsed menu always reopens at its root level; an expanded one keeps the submenu
            // it is showing.
            if (IsCollapsed || CurrentItem == null)
            {
                CurrentItem = this;
            }

            var args = new CancelEventArgs { Cancel = false };
            OnOpening(args);

            if (!args.Cancel)
            {
                // A menu that is in no tree attaches itself: to the target if it is a Panel, else
                // to the first Panel below it, else to the nearest Panel above it.
                if (this.Parent == null && VisualTreeHelper.GetParent(this)==null)
                {
                    var newparent = (placementTarget??Root);
                    var panel = newparent as Panel ?? newparent.GetChildren<Panel>().FirstOrDefault();

                    if (panel == null)
                    {
                        panel = newparent.GetAllParents().FirstOrDefault(a => a is Panel) as Panel;
                    }
                    
                    if (panel != null)
                    {
                        try
                        {
                            // Adding can throw, for example when the panel is already another
                            // element's parent of this menu or its children are generated; the
                            // exception is swallowed and the code falls back to a new Popup.
                            panel.Children.Add(this); 
                        }
                        catch
                        {
                            panel = null;
                        }

                    }

                    if (panel == null)
                    {
                        Popup popup = new Popup();
                        popup.FlowDirection = FlowDirection;
                        popup.Child = this;
                        // The fallback popup only opens when the menu is Visible.
                        popup.IsOpen = Visibility == Visibility.Visible;
                    }
                    // Forces the template so _isLoaded and the parts are ready for the placement
                    // steps below within this same call.
                    ApplyTemplate();
                }
                
                // Without a valid template nothing is opened or placed and Opened is not raised.
                if (_isLoaded)
                {
                    OnAutoCollapseChanged(false);
                    if (_hackTakeSizeFromPopup)
                    {
                        _hackTakeSizeFromPopup = false;
                    }
     
                    _elementContextMenuPopup.IsOpen = Visibility == Visibility.Visible; 
                    // The main panel takes the menu's own hit-test setting each time the menu is
                    // shown.
                    _elementMainPanel.IsHitTestVisible = IsHitTestVisible;
                    // The point is shifted by Offset and lifted by half the menu height so the
                    // menu is vertically centered on it, e.g. offset (50, 200), Offset (10, 0) and
                    // Height 300 give (60, 50).
                    offset.X = offset.X + Offset.X;
                    offset.Y = offset.Y + (Offset.Y - Height / 2);
                    // When the root is smaller than the menu in either dimension, no placement is
                    // computed and the menu keeps its previous position.
                    if (Root.ActualHeight >= Height && Root.ActualWidth >= Width)
                    {
                        DoCalculatePositionAndRenderTransform(placementTarget, offset);
                    }
                    // Clearing the flag lets right taps on the positioning panel move or collapse
                    // the menu again.
                    _isContextMenuOpen = false;
                    OnOpened(new EventArgs());
                }
            }

            if (expand)
            {
                // Expand raises its own cancellable Expanding event and does nothing if the menu
                // is already expanded.
                Expand();
            }
        }

        private void DoContainerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Same guard as in Show: no placement while the root is smaller than the menu.
            if (Root.ActualHeight < Height || Root.ActualWidth < Width)
            {
                return;
            }
            DoCalculatePositionAndRenderTransform(PlacementTarget, _lastOffset);
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Hide();
        } 

        /// <summary>
        /// Hide radial menu.
        /// </summary>
        public void Hide()
        {
            // Hide does nothing unless the template is loaded and the popup is open, so repeated
            // calls raise Closing only once.
            if (_isLoaded && _elementContextMenuPopup.IsOpen)
            {
                var args = new CancelEventArgs { Cancel = false };
                OnClosing(args);

                if (!args.Cancel)
                {
                    // The menu collapses first, unwinding overlays and submenus, before the popup
                    // closes.
                    Collapse();
                    _isContextMenuOpen = true;
                    _elementContextMenuPopup.IsOpen = false;
                    OnClosed(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Expands the radial menu.
        /// </summary>
        public void Expand()
        {
            // Calling Expand on an expanded menu raises no events.
            if (!IsCollapsed) { return; }

            var args = new CancelEventArgs { Cancel = false };
            OnExpanding(args);

            if (!args.Cancel)
            {
                if (_elementExpand != null)
                {
                    _elementExpand.Begin();
                }
                else
                {
                    // Without an Expand storyboard the items container is simply shown.
                    _elementItemsContainer.Visibility = Visibility.Visible;
                }


                // Each realized item plays its own enter animation; items without generated
                // containers are skipped by MenuItems.
                foreach (C1RadialMenuItem item in MenuItems)
                {
                    item.PlayEnterStoryboard();
                }

                this.Focus();
                // IsCollapsed is cleared before OnAutoCollapseChanged so the positioning panel
                // gets the hit-test background for the expanded state.
                IsCollapsed = false;
                OnAutoCollapseChanged(false);
                OnExpanded(new EventArgs());
                // Binds the ring to the items of the current level, which may be a submenu kept
                // from before the collapse.
                DoNewItemAdded();
            }

        }

        /// <summary>
        ///  Collapses the radial menu.
        /// </summary>
        public void Collapse()
        {
            // Calling Collapse on a collapsed menu raises no events.
            if (IsCollapsed) { return; }
            
            var args = new CancelEventArgs { Cancel = false };
            OnCollapsing(args);
            
            if (!args.Cancel)
            {
                // The root icon is shown at once, before the storyboard and the navigation steps
                // finish.
                _elementNavigationButton.Content = Icon;
                EventHandler complete = null;
                // The handler removes itself on completion so a later Begin of the same storyboard
                // does not run it twice.
                complete = delegate
                {
                    if (_elementCollapse != null)
                    {
                        _elementCollapse.Completed -= complete;
                    }

                    // IsCollapsed is set before navigating back so GoBack skips overlay close
                    // animations; this unwinds the overlay first, then every submenu level,
                    // leaving the menu at its root unless a close is cancelled.
                    IsCollapsed = true;
                    if (_isNavigatedToRadialSlider||_isNavigatedToColorMenu)
                    {
                        GoBack();
                    }
                    while (_parentsHistory.Count > 0)
                    {
                        // The history count is compared before and after each GoBack; a null entry
                        // is dropped and lowers it, while a cancelled ItemClosing leaves it
                        // unchanged and ends the loop.
                        int historyCount = _parentsHistory.Count;
                        GoBack();
                        if (_parentsHistory.Count == historyCount)
                        {
                            break;
                        }
                    }
                    // IsCollapsed is now true, so this removes the positioning panel's background
                    // and outside taps pass through again.
                    OnAutoCollapseChanged(false);
                    HighlightedItem = null;
                    OnCollapsed(new EventArgs());
                };
                if (_elementCollapse != null)
                {
                    _elementCollapse.Completed += complete;
                    _elementCollapse.Begin();
                }
                else
                {
                    // Without a Collapse storyboard the container is hidden and the completion
                    // steps run synchronously.
                    _elementItemsContainer.Visibility = Visibility.Collapsed;
                    complete(this, null);
                }
            }
        }

        internal void OpenItemSubmenu(C1RadialMenuItem item)
        {
            // Items without children and the level already shown are ignored.
            if (item.HasItems && CurrentItem != item)
            {
                // A plain submenu item equal to the last opened one is skipped, which blocks a
                // second open while its close animation is running; color and numeric items do not
                // change CurrentItem, so they are exempt from this check.
                if (item != _itemsControlToOpenAfterClose || item is C1RadialColorItem || item is C1RadialNumericItem)
                {
                    var args = new CancelSourceEventArgs { Source = item };
                    OnItemOpening(args);
                    if (!args.Cancel)
                    {
                        // Remembered before SetCurrentItem so a repeat request arriving during the
                        // animation is ignored.
                        _itemsControlToOpenAfterClose = item;
                        SetCurrentItem(item);
                        OnItemOpened(new SourcedEventArgs { Source = args.Source });
                    }
                }
            }
        }

        /// <summary>
        /// Navigates to the parent ItemsControl or the menu.
        /// </summary>
        public void GoBack()
        {
            // Each call closes one layer: first the color overlay, then the slider, then one
            // history level.
            if (_isNavigatedToColorMenu)
            {
                // The event source is the color item whose overlay is closing, not CurrentItem.
                var args = new CancelSourceEventArgs { Source = _elementColorPresenter.CurrentItem };
                OnItemClosing(args);

                if (!args.Cancel)
                {
                    if (_elementColorSubmenuClose != null)
                    {
                        _elementColorSubmenuClose.Begin();
                        // When collapsed the storyboard is jumped to its end so the overlay
                        // disappears immediately.
                        if (IsCollapsed)
                        {
                            _elementColorSubmenuClose.SkipToFill();
                        }
                    }
                    else
                    {
                        _elementColorPresenter.Opacity = 0;
                        _elementCurrentItemPresenter.Visibility = Visibility.Visible;
                    }

                    _isNavigatedToColorMenu = false;
                    _elementColorPresenter.IsHitTestVisible = false;
                    OnItemClosed(new SourcedEventArgs { Source = args.Source });
                    // After an overlay closes, the back icon stays if a submenu is still current;
                    // at the root the menu icon returns.
                    DoRefreshNavigateIcon(CurrentItem != this ? (BackIcon ?? _backUnicode) : Icon);
                }
            }
            else if (_isNavigatedToRadialSlider)
            {
                var args = new CancelSourceEventArgs { Source = _elementRadialSlider.RadialNumericItem };
                OnItemClosing(args);

                if (!args.Cancel)
                {
                    if (_elementRadialSliderClose != null)
                    {
                        _elementRadialSliderClose.Begin();
                        if (IsCollapsed)
                        {
                            _elementRadialSliderClose.SkipToFill();
                        }
                    }
                    else
                    {
                        _elementCurrentItemPresenter.Visibility = Visibility.Visible;
                        _elementRadialSlider.Opacity = 0;
                    }
                    
                    _isNavigatedToRadialSlider = false;
                    _elementRadialSlider.IsHitTestVisible = false;
                    OnItemClosed(new SourcedEventArgs { Source = args.Source });
                    DoRefreshNavigateIcon(CurrentItem != this ? (BackIcon ?? _backUnicode) : Icon);
                }
            }
            else if (_parentsHistory.Count > 0)
            {
                // The history entry is read without removing it, so a cancelled ItemClosing leaves
                // it in place.
                ItemsControl parentItem = _parentsHistory.Peek();
                if (parentItem == null)
                {
                    // A null entry is dropped without raising ItemClosing or ItemClosed; the next
                    // call continues with the entry below it.
                    _parentsHistory.Pop();
                }
                else
                {
                    var args = new CancelSourceEventArgs { Source = CurrentItem };
                    OnItemClosing(args);

                    if (!args.Cancel)
                    {
                        _parentsHistory.Pop();
                        // Returning to the parent does not push history, because the parent is not
                        // a child of the level being left; returning to the menu clears history.
                        SetCurrentItem(parentItem);
                        OnItemClosed(new SourcedEventArgs { Source = args.Source });
                    }
                }
            }
        }
        
        private void DoNewItemAdded()
        {
            if (_elementCurrentItemRing != null)
            {
                // The ring shows the items of whatever level is current, so it is refreshed after
                // every level change.
                _elementCurrentItemRing.ItemsSource = CurrentItem.Items;
            }
        }

        private void SetCurrentItem(ItemsControl newCurrentItem)
        {
            // Color and numeric items open as overlays and leave CurrentItem unchanged, so neither
            // path touches _parentsHistory.
            if (newCurrentItem is C1RadialColorItem)
            {
                _elementColorPresenter.CurrentItem = newCurrentItem;
                _elementColorPresenter.ItemsSource = newCurrentItem.Items;
                _elementColorPresenter.IsHitTestVisible = true;
                // The open animation runs only when expanded; a collapsed menu hides the current
                // presenter and shows the colors directly.
                if (!IsCollapsed && _elementColorSubmenuOpen != null)
                {
                    _elementColorSubmenuOpen.Begin();
                }
                else
                {
                    _elementCurrentItemPresenter.Visibility = Visibility.Collapsed;
                    _elementColorPresenter.Opacity = 1;
                }
                _isNavigatedToColorMenu = true;
                DoRefreshNavigateIcon(BackIcon ?? _backUnicode);
            }
            else if (newCurrentItem is C1RadialNumericItem)
            {
                _elementRadialSlider.RadialNumericItem = (C1RadialNumericItem)newCurrentItem;
                RestartToolTipTimer();
                // Unlike the color path, the slider's open storyboard plays even when the menu is
                // collapsed.
                if (_elementRadialSliderOpen != null)
                {
                    _elementRadialSliderOpen.Begin();
                }
                else
                {
                    _elementCurrentItemPresenter.Visibility = Visibility.Collapsed;
                    _elementRadialSlider.Opacity = 1;
                }
                _isNavigatedToRadialSlider = true;
                _elementRadialSlider.IsHitTestVisible = true;
                DoRefreshNavigateIcon(BackIcon ?? _backUnicode);
            }
            else if (!IsCollapsed && _elementSubmenuClose != null)
            {
                // Animated path: when the close animation ends, old items are cleared and
                // CurrentItem switches, then the open animation plays and the ring is bound when
                // it completes; each handler removes itself after one run.
                EventHandler complete = null;
                complete = delegate
                {
                    _elementSubmenuClose.Completed -= complete;
                    CollapseAllRadialMenus();
                    CurrentItem = newCurrentItem;
                    if (_elementSubmenuOpen != null)
                    {
                        EventHandler onCompleted = null;
                        onCompleted = (pe2, pe4) =>
                            {
                                _elementSubmenuOpen.Completed -= onCompleted;
                                DoNewItemAdded();
                            };
                        _elementSubmenuOpen.Completed += onCompleted;
                        _elementSubmenuOpen.Begin();
                    }
                    else
                    {
                        DoNewItemAdded();
                    }
                };
                _elementSubmenuClose.Completed += complete;
                _elementSubmenuClose.Begin();
            }
            else
            {
                // Collapsed or with no SubmenuClose storyboard the switch is immediate, and the
                // ring is rebound later by Expand or by SubmenuOpen.
                CollapseAllRadialMenus();
                CurrentItem = newCurrentItem;
            }
        }

        private void CollapseAllRadialMenus()
        {
            // The highlight is cleared and the presenter content of the level being left is
            // released before CurrentItem moves on.
            HighlightedItem = null;
            if (CurrentItem is C1RadialMenuItem)
            {
                // A submenu clears its ChildItems; the root clears its realized containers; any
                // other kind of ItemsControl is left alone.
                foreach (var item in (CurrentItem as C1RadialMenuItem).ChildItems)
                {
                    item.ClearPresenterContent();
                }
            }
            else if (CurrentItem == this)
            {
                foreach (var item in MenuItems)
                {
                    item.ClearPresenterContent();
                }
            }
        }

        // Used to keep the popup positioned.
        void window_LocationChanged(object sender, EventArgs e)
        {
            // Changing VerticalOffset and restoring it makes the popup recompute its screen
            // position after the window moves, since the popup does not follow the window on its
            // own.
            var offset = _elementContextMenuPopup.VerticalOffset;
            _elementContextMenuPopup.VerticalOffset = offset + 1;
            _elementContextMenuPopup.VerticalOffset = offset;
        }

        private void _elementPositioningPanel_Tapped(object sender, C1TappedEventArgs e)
        {
            Ellipse ellipse = null;
            // The hit test stops at the first Ellipse under the tap point; a tap that hits no
            // Ellipse collapses the menu.
            VisualTreeHelper.HitTest(
                _elementPositioningPanel,
                null,
                (r) =>
                    {
                        ellipse = r.VisualHit as Ellipse;
                        if (ellipse != null)
                        {
                            return HitTestResultBehavior.Stop;
                        }

                        return HitTestResultBehavior.Continue;
                    },
                new PointHitTestParameters(e.GetPosition(sender as UIElement)));
            if (ellipse == null)
            {
                Collapse();
            }
        }

        private void _elementPositioningPanel_RightTapped(object sender, C1TappedEventArgs e)
        {
            if (!_isContextMenuOpen)
            {
                try
                {
                    // A right tap whose source lies inside the positioning panel is ignored.
                    if (e.OriginalSource != null
                        && e.OriginalSource is FrameworkElement
                        && (e.OriginalSource as FrameworkElement).GetParents(true).Contains(_elementPositioningPanel))
                    {
                        return;
                    }

                    // When the tap point on the root hits the placement target, the menu moves to
                    // that point in target coordinates; a right tap anywhere else collapses it.
                    if (Root.HitTestProjectionWorkaround(e.GetPosition(Root))
                        .Contains(PlacementTarget))
                    {
                        HighlightedItem = null;
                        DoCalculatePositionAndRenderTransform(PlacementTarget, e == null ? new Point() : e.GetPosition(PlacementTarget));
                    }
                    else
                    {
                        Collapse();
                    }
                }
                catch { } 
            }
            else if (_elementContextMenuPopup.IsOpen)
            {
                // While the popup is open, the first right tap after Hide only clears the flag, so
                // the next one acts normally.
                _isContextMenuOpen = false;
            }                     
        }

        internal virtual void HandleKey(C1KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape goes back one history level, else collapses an expanded menu, else hides
                // the popup; an open overlay at the root is closed through Collapse.
                if (_parentsHistory.Count > 0)
                {
                    GoBack();
                    e.Handled = true;
                }
                else if (!IsCollapsed)
                {
                    Collapse();
                    e.Handled = true;
                }
                else
                {
                    Hide();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Enter && _elementNavigationButton.IsMouseOver)
            {
                // Enter acts only while the mouse is over the navigation button: it goes back if
                // history exists, or expands a collapsed menu.
                if (_parentsHistory.Count > 0)
                {
                    GoBack();
                    e.Handled = true;
                }
                else if (IsCollapsed)
                {
                    Expand();
                    e.Handled = true;
                }
            }
            else if (HighlightedItem != null)
            {
                // The highlighted item decides which item a key moves to; a non-null result
                // becomes the new highlight and the key counts as handled.
                var item = HighlightedItem.HandleKey(e.Key);
                if (item != null)
                {
                    item.IsHighlighted = true;
                    e.Handled = true;
                }
            }

            // With AutoCollapse, any key nothing else handled collapses the menu and returns focus
            // to the placement target when that is a Control.
            if (!e.Handled && AutoCollapse)
            {
                Collapse();
                if (PlacementTarget != null && PlacementTarget is Control)
                {
                    (PlacementTarget as Control).Focus();
                }
            }
        }

        private void DoCalculatePosition(ref Point point)
        {
            // An unmeasured main panel with an open popup means the size is not known yet, so
            // placement is deferred to the next LayoutUpdated and the point is left unchanged.
            if (_elementMainPanel.DesiredSize.Height == 0 && _elementMainPanel.DesiredSize.Width == 0 && _elementContextMenuPopup.IsOpen)
            {
                _hackRefreshLater = true;
                return;
            }

            Point newPosition = point;
            if (newPosition.Y < 0)
            {
                newPosition.Y = 0;
            }
            // The point is clamped to the root, e.g. root 800 by 600 and panel 300 by 300 turn
            // (700, -20) into (500, 0).
            if (newPosition.Y + _elementMainPanel.DesiredSize.Height > Root.ActualHeight)
            {
                newPosition.Y = Root.ActualHeight - _elementMainPanel.DesiredSize.Height;
            }
            if (newPosition.X < 0)
            {
                newPosition.X = 0;
            }
            // if FlowDirection is RightToLeft
            if (IsRenderTransformed)
            {
                // When mirrored, X counts from the right edge and is clamped with the menu Width,
                // e.g. root 800, Width 300 and X 600 give 800 - 600 - 300 < 0, so X becomes 500.
                if (Root.ActualWidth - newPosition.X - Width < 0)
                {
                    newPosition.X = Root.ActualWidth - Width;
                }
            }
            else if (newPosition.X + _elementMainPanel.DesiredSize.Width > Root.ActualWidth)
            {
                newPosition.X = Root.ActualWidth - _elementMainPanel.DesiredSize.Width;
            }
            point.X = newPosition.X;
            point.Y = newPosition.Y;
        }

        private bool IsRenderTransformed
        {
            get 
            {
                // True when the menu is right-to-left but its FrameworkElement parent is not, or
                // when it is right-to-left with no such parent; in that case its X coordinates run
                // from the right.
                FrameworkElement parent = Parent as FrameworkElement;
                if (parent != null)
                {
                    return parent.FlowDirection != FlowDirection.RightToLeft && FlowDirection == FlowDirection.RightToLeft;
                }
                return FlowDirection == FlowDirection.RightToLeft;
            }
        }

        private void DoCalculatePositionAndRenderTransform(FrameworkElement placementTarget, Point point)
        {
            // Placement needs the template and an open popup, but the target and point are stored
            // afterwards in every case so a later resize or layout pass can reuse them.
            if (_isLoaded && _elementContextMenuPopup.IsOpen)
            {
                SetSizeAndPosition();
                // calculate position in the visual tree.
                Point visualRoot = Extensions.C1TransformToVisual(this, UIElementEx.C1GetRootVisual(this)).Transform(new Point());
                // The translation cancels the menu's own position in the root visual so the
                // popup's canvas starts at the root origin; right to left adds the menu Width.
                if (FlowDirection == FlowDirection.RightToLeft)
                {
                    _elementContextMenuPopup.RenderTransform = new TranslateTransform { X = -visualRoot.X + Width, Y = -visualRoot.Y };
                }
                else
                {
                    _elementContextMenuPopup.RenderTransform = new TranslateTransform { X = -visualRoot.X, Y = -visualRoot.Y };
                }

                FrameworkElement newPlacementTarget = placementTarget;
                // Without a target the point is taken as already in root coordinates.
                if (placementTarget == null)
                {
                    newPlacementTarget = Root;
                }

                // offsets in px
                _elementPositioningPanel.FlowDirection = FlowDirection;
                // The canvas is resized to the root each time so it still covers the whole area
                // after resizes.
                _elementPositioningPanel.Width = Root.ActualWidth;
                _elementPositioningPanel.Height = Root.ActualHeight;

                Point targetOffset = Extensions.C1TransformToVisual(newPlacementTarget, Root).Transform(new Point());
                Point newPoint = new Point(point.X + targetOffset.X, point.Y + targetOffset.Y);
                // The point is moved from target to root coordinates, e.g. target at (100, 40) and
                // point (20, 10) give (120, 50); when mirrored with a root 800 wide, X becomes
                // 680.
                if (IsRenderTransformed)
                {
                    newPoint.X = Root.ActualWidth - newPoint.X;
                }
                else if (FlowDirection == FlowDirection.RightToLeft)
                {
                    // Right to left without mirroring measures from the root width: root 800,
                    // point X 20 and target X 100 give 720.
                    newPoint.X = Root.ActualWidth + point.X - targetOffset.X; 
                }
                DoCalculatePosition(ref newPoint);
                // The clamped point becomes the main panel's Canvas position inside the
                // positioning panel.
                Canvas.SetTop(_elementMainPanel, newPoint.Y);
                Canvas.SetLeft(_elementMainPanel, newPoint.X);
            }
            PlacementTarget = placementTarget;
            _lastOffset = point;
        }

        // The PopupRoot will grow as the children inside grow (for example 
        // the color picker will get bigger). So we must forcefully reset the 
        // height of the PopupRoot based on the root's visuals height.
        private void SetSizeAndPosition()
        {
            DependencyObject popupContainer = _elementContextMenuPopup.Child;
            do
            {
                popupContainer = VisualTreeHelper.GetParent(popupContainer);
                // The name is compared as a string because WPF's PopupRoot type is internal; the
                // walk stops at the first match or at the top of the tree.
                if (popupContainer != null && popupContainer.ToString() == "System.Windows.Controls.Primitives.PopupRoot")
                {
                    (popupContainer as FrameworkElement).Height = Root.ActualHeight;
                    (popupContainer as FrameworkElement).Width = Root.ActualWidth;
                    break;
                }
            } while (popupContainer != null);
        }

        internal void UncheckOtherGroupItems(C1RadialMenuItem item)
        {
            // Only a checked item with a non-empty GroupName affects others, e.g. when B in group
            // g becomes checked, a previously checked A in g is unchecked.
            if (!string.IsNullOrEmpty(item.GroupName) && item.IsChecked)
            {
                List<C1RadialMenuItem> radialGroup = null;
                if (_radialMenuItemsGroups.TryGetValue(item.GroupName, out radialGroup))
                {
                    foreach (C1RadialMenuItem menuItem in radialGroup)
                    {
                        if (menuItem.IsChecked && menuItem != item)
                        {
                            menuItem.IsChecked = false;
                        }
                    }
                }
            }
        }

        internal void MoveItemToGroup(string oldGroupName, string newGroupName, C1RadialMenuItem item)
        {
            List<C1RadialMenuItem> radialGroup = null;
            // The item is removed from its old group, and a group left empty is dropped from the
            // dictionary.
            if (!string.IsNullOrEmpty(oldGroupName) && _radialMenuItemsGroups.TryGetValue(oldGroupName, out radialGroup))
            {
                radialGroup.Remove(item);
                if (radialGroup.Count == 0)
                {
                    _radialMenuItemsGroups.Remove(oldGroupName);
                }
            }
            // The new group's list is created on first use; an empty or null name leaves the item
            // in no group.
            if (!string.IsNullOrEmpty(newGroupName))
            {
                if (!_radialMenuItemsGroups.ContainsKey(newGroupName))
                {
                    _radialMenuItemsGroups.Add(newGroupName, new List<C1RadialMenuItem>());
                }
                _radialMenuItemsGroups[newGroupName].Add(item);
            }
        }
#endregion Private Methods
    #region Static Fields
        private static Storyboard FindResource(FrameworkElement root, string resourceName, bool isRequired, ref string errorMessage)
        {
            return FindResource<Storyboard>(root, resourceName, isRequired, ref errorMessage);
        }

        private static T FindResource<T>(FrameworkElement root, string resourceName, bool isRequired, ref string errorMessage) where T : class
        {
            object resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, isRequired, ref errorMessage);
            return resource as T;
        }
    #endregion

    #region StaticMethods

        private static void OnCurrentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static property callbacks forward the old value to instance handlers; this one
            // ignores objects that are not a C1RadialMenu.
            var menu = d as C1RadialMenu;
            if (menu != null)
            {
                menu.OnCurrentItemChanged((ItemsControl)e.OldValue);
            }
        }

        private static void OnAutoCollapseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menu = d as C1RadialMenu;
            // The old AutoCollapse value is forwarded; the handler derives the background from the
            // current state only.
            menu.OnAutoCollapseChanged((bool)e.OldValue);
        }

        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menu = d as C1RadialMenu;
            // Updates the button's content when Icon changes; at a submenu the back icon stays.
            menu.RefreshNavigationButtonIcon(e.OldValue);
        }

        private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menu = d as C1RadialMenu;
            // The old Offset lets DoRefreshMenuPosition move the menu by the difference only.
            menu.DoRefreshMenuPosition((Point)e.OldValue);
        }

        private static void OnPlacementTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menu = d as C1RadialMenu;
            menu.DoOnPlacementTargetChanged((FrameworkElement)e.OldValue);
        }

#endregion

    #region Ctor

        static C1RadialMenu()
        {
            // Tells WPF to look up the theme style keyed by this type, which supplies the template
            // with the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1RadialMenu), new FrameworkPropertyMetadata(typeof(C1RadialMenu)));
        }

        // True only after OnApplyTemplate found every required part; Show, Hide, positioning and
        // the background update do nothing while false.
        internal bool _isLoaded;

    #endregion

    #region TemplateParts

        // Required parts are the popup, both item presenters, the slider, the items container, the
        // main panel, the navigation button, the positioning panel and the tooltip; the ring and
        // every storyboard are optional.
        internal Popup _elementContextMenuPopup;
        internal const string ContextMenuPopupElementName = "ContextMenuPopup";

        internal C1RadialMenuItemsPresenter _elementCurrentItemPresenter;
        internal const string CurrentItemPresenterElementName = "CurrentItemPresenter";

        internal C1RadialColorItemsPresenter _elementColorPresenter;
        internal const string ColorPresenterElementName = "ColorPresenter";

        internal C1RadialSlider _elementRadialSlider;
        internal const string RadialSliderElementName = "RadialSlider";

        internal C1RadialBackgroundPresenter _elementCurrentItemRing;
        internal const string CurrentItemRingElementName = "CurrentItemRing";
        
        internal FrameworkElement _elementItemsContainer;
        internal const string ItemsContainerElementName = "ItemsContainer";

        internal Grid _elementMainPanel;
        internal const string MainPanelElementName = "MainPanel";

        internal Button _elementNavigationButton;
        internal const string NavigationButtonElementName = "NavigationButton";

        internal Canvas _elementPositioningPanel;
        internal const string PositioningPanelElementName = "PositioningPanel";

        internal ToolTip _elementToolTip;
        internal const string ToolTipElementName = "ToolTip";

        // Storyboards may come from template children or from the main panel's resources;
        // InitializeOnLoad lets the resource version replace the template child.
        internal Storyboard _elementExpand;
        internal const string ExpandElementName = "Expand";

        internal Storyboard _elementCollapse;
        internal const string CollapseElementName = "Collapse";

        internal Storyboard _elementSubmenuOpen;
        internal const string SubmenuOpenElementName = "SubmenuOpen";

        internal Storyboard _elementSubmenuClose;
        internal const string SubmenuCloseElementName = "SubmenuClose";

        internal Storyboard _elementColorSubmenuOpen;
        internal const string ColorSubmenuOpenElementName = "ColorSubmenuOpen";

        internal Storyboard _elementColorSubmenuClose;
        internal const string ColorSubmenuCloseElementName = "ColorSubmenuClose";

        internal Storyboard _elementRadialSliderOpen;
        internal const string RadialSliderOpenElementName = "RadialSliderOpen";

        internal Storyboard _elementRadialSliderClose;
        internal const string RadialSliderCloseElementName = "RadialSliderClose";

        private void OnBeforeApplyTemplate()
        {
        }

        /// <summary>
        /// Builds the visual tree for the control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            OnBeforeApplyTemplate();
            // Missing or mistyped parts are collected in one string so a single exception can
            // report them all.
            string errors = string.Empty;
            base.OnApplyTemplate();
            // Set before the parts are initialized so part setup that checks _isLoaded, such as
            // OnAutoCollapseChanged, applies its effect now.
            _isLoaded = true;

            _elementContextMenuPopup = GetTemplatePart<Popup>(ContextMenuPopupElementName, true, ref errors);
            if (_elementContextMenuPopup != null)
            {
                InitializeContextMenuPopupPart();
            }
            _elementCurrentItemPresenter = GetTemplatePart<C1RadialMenuItemsPresenter>(CurrentItemPresenterElementName, true, ref errors);
            if (_elementCurrentItemPresenter != null)
            {
                InitializeCurrentItemPresenterPart();
            }
            _elementColorPresenter = GetTemplatePart<C1RadialColorItemsPresenter>(ColorPresenterElementName, true, ref errors);
            if (_elementColorPresenter != null)
            {
                InitializeColorPresenterPart();
            }
            _elementRadialSlider = GetTemplatePart<C1RadialSlider>(RadialSliderElementName, true, ref errors);
            if (_elementRadialSlider != null)
            {
                InitializeRadialSliderPart();
            }
            // The ring is optional; without it GoBack is reachable only through the button and
            // keys, and DoNewItemAdded skips binding.
            _elementCurrentItemRing = GetTemplatePart<C1RadialBackgroundPresenter>(CurrentItemRingElementName, false, ref errors);
            if (_elementCurrentItemRing != null)
            {
                InitializeCurrentItemRingPart();
            }
            _elementItemsContainer = GetTemplatePart<FrameworkElement>(ItemsContainerElementName, true, ref errors);
            if (_elementItemsContainer != null)
            {
                InitializeItemsContainerPart();
            }
            // The main panel has no setup step but is used for the tooltip anchor, storyboard
            // lookup and positioning.
            _elementMainPanel = GetTemplatePart<Grid>(MainPanelElementName, true, ref errors);
            _elementNavigationButton = GetTemplatePart<Button>(NavigationButtonElementName, true, ref errors);
            if (_elementNavigationButton != null)
            {
                InitializeNavigationButtonPart();
            }
            _elementPositioningPanel = GetTemplatePart<Canvas>(PositioningPanelElementName, true, ref errors);
            if (_elementPositioningPanel != null)
            {
                InitializePositioningPanelPart();
            }
            _elementToolTip = GetTemplatePart<ToolTip>(ToolTipElementName, true, ref errors);
            if (_elementToolTip != null)
            {
                InitializeToolTipPart();
            }
            // Optional storyboards may be null; each caller then falls back to setting Visibility
            // or Opacity directly.
            _elementExpand = GetTemplatePart<Storyboard>(ExpandElementName, false, ref errors);
            _elementCollapse = GetTemplatePart<Storyboard>(CollapseElementName, false, ref errors);
            _elementSubmenuOpen = GetTemplatePart<Storyboard>(SubmenuOpenElementName, false, ref errors);
            _elementSubmenuClose = GetTemplatePart<Storyboard>(SubmenuCloseElementName, false, ref errors);
            _elementColorSubmenuOpen = GetTemplatePart<Storyboard>(ColorSubmenuOpenElementName, false, ref errors);
            _elementColorSubmenuClose = GetTemplatePart<Storyboard>(ColorSubmenuCloseElementName, false, ref errors);
            _elementRadialSliderOpen = GetTemplatePart<Storyboard>(RadialSliderOpenElementName, false, ref errors);
            _elementRadialSliderClose = GetTemplatePart<Storyboard>(RadialSliderCloseElementName, false, ref errors);

            // Any missing required part clears _isLoaded; without a template the method returns
            // quietly, in the designer the error is ignored, and at runtime an exception lists the
            // problems.
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (Template == null)
                {
                    return;
                }
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1RadialMenu.\nDetails: {0}", errors));
                }
            }
            else
            {
                // Root hookup and resource storyboards are loaded only when every required part
                // was found.
                InitializeOnLoad();
            }
        }

        private T GetTemplatePart<T>(string childName, bool isRequired, ref string errors) where T : class
        {
            // The part is looked up by name and checked by ApplyTemplateHelper.VerifyTemplateChild
            // against the type and the required flag; the as cast yields null for a part that is
            // missing or of another type.
            DependencyObject child = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, isRequired, ref errors);
            return child as T;
        }

    #endregion
    }
}

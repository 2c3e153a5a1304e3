/*
 * Implements the tab item used by C1TabControl: a header shown through a template presenter, plus
 * content that the parent tab control displays while the item is selected. Selection is pushed to
 * the parent's SelectedIndex. Keyboard navigation and the strip menu work in the parent's rank
 * order (tabRanking) rather than raw item indexes. Private "shadow" properties are bound to the
 * item's own Style, ContentTemplate, IsEnabled and Visibility, so changes to those are reported
 * back to the parent. Drag gestures reorder tabs through hit testing, and pinning moves the item
 * to the edge of the pinned block while fixing up the parent's selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace C1.WPF
{
    /// <summary>
    /// Represents an element of a <see cref="C1TabControl"/>, which consists of a header and a content. A tab item can be selected to display its content.
    /// </summary>
    [TemplatePart(Name = "CloseButton", Type = typeof(Button))]
    [TemplatePart(Name = "HeaderPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PinButton", Type = typeof(Button))]
    [TemplatePart(Name = "UnpinButton", Type = typeof(Button))]
    [TemplatePart(Name = "StackPanelPinButtons", Type = typeof(FrameworkElement))]
    [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "LeftTabStripPlacement", GroupName = "TabStripPlacementStates")]
    [TemplateVisualState(Name = "TopTabStripPlacement", GroupName = "TabStripPlacementStates")]
    [TemplateVisualState(Name = "RightTabStripPlacement", GroupName = "TabStripPlacementStates")]
    [TemplateVisualState(Name = "BottomTabStripPlacement", GroupName = "TabStripPlacementStates")]
    [TemplateVisualState(Name = "Pinned", GroupName = "PinModeStates")]
    [TemplateVisualState(Name = "Unpinned", GroupName = "PinModeStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    public class C1TabItem : ContentControl
    {
        /// <summary>
        /// Cached automation peer from AutomationPeerFactory. If the factory returns null, the base
        /// peer is used and the factory is asked again on the next call.
        /// </summary>
        private AutomationPeer _peer;
        /// <summary>
        /// Cleared in the StyleShadow callback each time the item's Style changes. Other code may
        /// read or set it.
        /// </summary>
        internal bool isRefreshPending;
        /// <summary>
        /// Creates the factory peer lazily, passing the parent tab control, and returns the same
        /// instance on later calls.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_peer == null)
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1TabItem), TabControlParent);
            if (_peer == null)
                return base.OnCreateAutomationPeer();
            return _peer;
        }

        /// <summary>
        /// True only while a drag gesture that began on this item (or one of its visual
        /// descendants) is in progress, and only when the parent allows reordering. OnDragDelta
        /// ignores moves while it is false.
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// Arrow-key navigation is Contained, so focus cycles inside the item. Tab navigation is
        /// Local. Both apply to every C1TabItem.
        /// </summary>
        static C1TabItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1TabItem), new FrameworkPropertyMetadata(typeof(C1TabItem)));
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(C1TabItem), new FrameworkPropertyMetadata(KeyboardNavigationMode.Contained));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(C1TabItem), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
        }

        /// <summary>
        /// Picks the PinModeStates state from ActualPinMode. Anything other than Pinned maps to
        /// "Unpinned".
        /// </summary>
        protected void ChangeVisualStatePinMode(bool useTransitions)
        {
            if (ActualPinMode == PinMode.Pinned)
            {
                VisualStateHelper.GoToState(this, "Pinned", useTransitions);
                return;
            }
            VisualStateHelper.GoToState(this, "Unpinned", useTransitions);
        }

        /// <summary>
        /// Disabled wins over hover. While enabled, ForceMouseOver shows the MouseOver state even
        /// when the pointer is not over the item.
        /// </summary>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (IsEnabled)
            {
                if (IsMouseOver || ForceMouseOver)
                {
                    VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
                    return;
                }
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
                return;
            }
            VisualStateHelper.GoToState(this, "Disabled", useTransitions);
        }

        /// <summary>
        /// The parent displays the selected item's content, so a content change asks it to refresh
        /// that display. An item with no parent only runs the base behavior.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (TabControlParent != null)
            {
                TabControlParent.UpdateSelectedContent();
            }
        }

        /// <summary>
        /// Despite the name, this reads and writes the visibility of the template's root visual
        /// (_headerGrid), not the content. The getter reports true until a template has been
        /// applied. The setter also stores the value so ResetHeaderGrid can reapply it after a
        /// template change.
        /// </summary>
        internal bool ContentVisible
        {
            get
            {
                bool result = true;

                if (_headerGrid != null)
                {
                    result = _headerGrid.Visibility == Visibility.Visible;
                }

                return result;
            }
            set
            {
                FieldTabHeaderVisibility = value;
                if (_headerGrid != null)
                {
                    _headerGrid.Visibility = FieldTabHeaderVisibility ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Requested visibility of the template root. It is kept so it survives re-templating, when
        /// _headerGrid is replaced.
        /// </summary>
        private bool FieldTabHeaderVisibility = true;

        /// <summary>
        /// The presenter is not bound to Header, so the new value is copied into it by hand. The
        /// old value is removed from this item's logical children and the new one added, so a
        /// UIElement header takes part in the logical tree. The virtual hook runs last.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(C1TabItem), new PropertyMetadata(new PropertyChangedCallback((d, e) =>
        {
            C1TabItem tabItem = (C1TabItem)d;
            if (tabItem._elementHeaderPresenter != null)
            {
                tabItem._elementHeaderPresenter.Content = tabItem.Header;
            }
            tabItem.RemoveLogicalChild(e.OldValue);
            tabItem.AddLogicalChild(e.NewValue);
            tabItem.OnHeaderPropertyChanged();
        })));

        public object Header
        {
            get
            {
                return GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// Called after the Header property has changed.
        /// </summary>
        /// <remarks>
        /// Override this method to implement some action when the Header property has changed.
        /// </remarks>
        internal virtual void OnHeaderPropertyChanged()
        {
        }

        /// <summary>
        /// Stored only. Nothing in this class reads it when building the header.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateSelectorProperty = DependencyProperty.Register("HeaderTemplateSelector", typeof(DataTemplateSelector), typeof(C1TabItem), new UIPropertyMetadata(null));

        /// <summary>
        /// Root visual of the applied template, found in ResetHeaderGrid. It is null before any
        /// template is applied.
        /// </summary>
        private FrameworkElement _headerGrid = null;
        public DataTemplateSelector HeaderTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(HeaderTemplateSelectorProperty);
            }
            set
            {
                SetValue(HeaderTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Called from OnApplyTemplate once the presenter is found. It seeds the presenter with the
        /// current Header, because later changes only arrive through the Header callback.
        /// </summary>
        private void InitializeHeaderPresenterPart()
        {
            _elementHeaderPresenter.Content = Header;
        }

        /// <summary>
        /// The callback only runs the virtual hook. The template is not pushed into the header
        /// presenter here.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(C1TabItem), new PropertyMetadata(new PropertyChangedCallback((d, e) =>
        {
            ((C1TabItem)d).OnHeaderTemplatePropertyChanged();
        })));

        public DataTemplate HeaderTemplate
        {
            get
            {
                return (DataTemplate)GetValue(HeaderTemplateProperty);
            }
            set
            {
                SetValue(HeaderTemplateProperty, value);
            }
        }

        /// <summary>
        /// Called after the HeaderTemplate property has changed.
        /// </summary>
        /// <remarks>
        /// Override this method to implement some action when the HeaderTemplate property has changed.
        /// </remarks>
        internal virtual void OnHeaderTemplatePropertyChanged()
        {
        }

        /// <summary>
        /// Goes straight to the VisualStateManager with no transitions. It sets the selection
        /// state, then a placement state built from the Dock name (Top gives
        /// "TopTabStripPlacement"), then a pin state built by appending "PinMode" to the pin mode
        /// name.
        /// </summary>
        internal virtual void UpdateVisualState()
        {
            if (IsSelected)
            {
                VisualStateManager.GoToState(this, "Selected", false);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unselected", false);
            }

            VisualStateManager.GoToState(this, ActualTabStripPlacement.ToString() + "TabStripPlacement", false);
            VisualStateManager.GoToState(this, ActualPinMode.ToString() + "PinMode", false);
        }
        /// <summary>
        /// Parent assigned through the TabControlParent setter. It is used only when the logical
        /// Parent is not a C1TabControl.
        /// </summary>
        private C1TabControl _tabControlParent = null;
        /// <summary>
        /// Gets or sets the <see cref="C1TabControl"/> of this tab item.
        /// </summary>
        internal C1TabControl TabControlParent
        {
            // A logical parent that is a C1TabControl always wins over the stored field.
            get
            {
                if (Parent is C1TabControl)
                {
                    return Parent as C1TabControl;
                }
                return _tabControlParent;
            }
            set
            {
                _tabControlParent = value;
            }
        }
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(C1TabItem), new PropertyMetadata(new PropertyChangedCallback(OnIsSelectedPropertyChanged)));

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        /// <summary>
        /// OnSelected can reset IsSelected to false. That re-enters this callback with false before
        /// the outer call goes on, and the outer call still uses its own captured isSelected.
        /// IsTabStop follows selection, so normally only the selected tab is a keyboard tab stop.
        /// </summary>
        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabItem tabItem = (C1TabItem)d;
            bool isSelected = (bool)e.NewValue;
            var eventArgs = new RoutedEventArgs();
            if (isSelected)
            {
                tabItem.OnSelected(eventArgs);
            }
            else
            {
                tabItem.OnUnselected(eventArgs);
            }

            tabItem.IsTabStop = isSelected;

            tabItem.UpdateVisualState();
        }

        /// <summary>
        /// Private property bound to this item's own Style in Init, used purely as a change
        /// notification. On each style change the parent reapplies its item container style and
        /// rebinds the tab style. With no parent, only isRefreshPending is cleared.
        /// </summary>
        private static readonly DependencyProperty StyleShadowProperty = DependencyProperty.Register("StyleShadow", typeof(Style), typeof(C1TabItem), new PropertyMetadata(new PropertyChangedCallback((d, e) =>
        {
            C1TabItem tabItem = (C1TabItem)d;
            tabItem.isRefreshPending = false;
            C1TabControl tabControl = tabItem.TabControlParent;
            if (tabControl == null)
            {
                return;
            }
            tabControl.ApplyItemContainerStyle(tabItem);
            tabControl.BindTabItemStyle(tabItem);
        })));

        /// <summary>
        /// Bound to ContentTemplate. The parent's selected-content display is refreshed so it uses
        /// the new template.
        /// </summary>
        private static readonly DependencyProperty ContentTemplateShadowProperty = DependencyProperty.Register("ContentTemplateShadow", typeof(DataTemplate), typeof(C1TabItem), new PropertyMetadata(new PropertyChangedCallback((d, e) =>
        {
            C1TabItem tabItem = (C1TabItem)d;
            if (tabItem.TabControlParent != null)
            {
                tabItem.TabControlParent.UpdateSelectedContent();
            }
        })));

        /// <summary>
        /// Bound to IsEnabled. Enabling or disabling the item can change both selectability and its
        /// strip menu entry.
        /// </summary>
        private static readonly DependencyProperty IsEnabledShadowProperty = DependencyProperty.Register("IsEnabledShadow", typeof(bool), typeof(C1TabItem), new PropertyMetadata(new PropertyChangedCallback((d, e) =>
        {
            ((C1TabItem)d).UpdateMenuItemVisibility();
        })));

        /// <summary>
        /// Bound to Visibility, for the same reason: CanBeSelected requires Visibility.Visible.
        /// </summary>
        private static readonly DependencyProperty VisibilityShadowProperty = DependencyProperty.Register("VisibilityShadow", typeof(Visibility), typeof(C1TabItem), new PropertyMetadata(new PropertyChangedCallback((d, e) =>
        {
            ((C1TabItem)d).UpdateMenuItemVisibility();
        })));

        /// <summary>
        /// Raises the <see cref="Selected"/> event.
        /// </summary>
        protected virtual void OnSelected(RoutedEventArgs e)
        {
            //make sure that an invisible, collapsed or disabled tab item can not be selected
            if (!CanBeSelected)
            {
                // Reverting the selection re-enters OnIsSelectedPropertyChanged with false, which
                // runs OnUnselected for this item.
                IsSelected = false;
                return;
            }

            if (TabControlParent != null)
            {
                // The parent's selection is driven by index, so the item is found in the parent's
                // Items through IndexFromTabItem.
                TabControlParent.SelectedIndex = TabControlParent.IndexFromTabItem(this);
            }
        }
        /// <summary>
        /// Determines whether this tab item can be selected.
        /// </summary>
        internal bool CanBeSelected
        {
            // Checks run in order: IsSelectable, then Visibility must be Visible, then enabled
            // state. An item with no parent passes once the first two hold.
            get
            {
                if (!this.IsSelectable)
                    return false;

                if (this.Visibility != Visibility.Visible)
                    return false;

                if (TabControlParent == null)
                    return true;

                // When the parent is enabled but this item reports disabled, a coerced IsEnabled
                // still counts as enabled. Only a non-coerced false blocks selection. When the
                // parent itself is disabled, the enabled check is skipped and the result is true.
                var isEnabled = this.IsEnabled;
                if (TabControlParent.IsEnabled && !isEnabled)
                    isEnabled = DependencyPropertyHelper.GetValueSource(this, UIElement.IsEnabledProperty).IsCoerced;
                if (TabControlParent.IsEnabled && !isEnabled)
                    return false;

                return true;
            }
        }
        /// <summary>
        /// Raises the <see cref="Unselected"/> event.
        /// </summary>
        protected virtual void OnUnselected(RoutedEventArgs e)
        {
            // The parent's selection is cleared only if it still points at this item. Deselecting
            // a stale item therefore does not wipe a newer selection.
            if (TabControlParent != null && TabControlParent.SelectedItem == this)
            {
                TabControlParent.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Raises the <see cref="FrameworkElement.KeyDown"/> routed event.
        /// </summary>
        /// <param name="e">Event data for the <b>KeyDown</b> event.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Navigation keys are handled only when the item itself has focus, not a child inside
            // it, and no earlier handler claimed the key.
            base.OnKeyDown(e);
            if (e.Handled || TabControlParent == null || !IsFocused)
            {
                return;
            }
            OnTabItemNavigateKeyDown(e);
        }

        /// <summary>
        /// Works in the parent's rank space. The current position is converted from index to rank,
        /// and FindNextEnabledTab searches from that rank in the delta direction. Home starts from
        /// rank -1 going forward and End from RankedCount going backward, so the search begins just
        /// outside the ranked range. Ctrl+Tab moves forward and Ctrl+Shift+Tab backward. Plain Tab
        /// and any other key return without marking the event handled.
        /// </summary>
        internal void OnTabItemNavigateKeyDown(KeyEventArgs e)
        {
            object next = null;
            int delta = 0;
            int rank = TabControlParent.tabRanking.RankFromIndex(TabControlParent.IndexFromTabItem(this));

            switch (e.Key)
            {
                case Key.Right:
                case Key.Down:
                    delta = 1;

                    break;
                case Key.Left:
                case Key.Up:
                    delta = -1;


                    break;
                case Key.Home:
                    delta = 1;
                    rank = -1;


                    break;
                case Key.End:
                    delta = -1;
                    rank = TabControlParent.tabRanking.RankedCount;


                    break;
                case Key.Tab:
                    if (KeyboardUtil.Ctrl)
                    {
                        if (KeyboardUtil.Shift)
                        {
                            delta = -1;
                        }
                        else
                        {
                            delta = 1;
                        }
                    }
                    else
                    {
                        return;
                    }
                    break;
                default:
                    return;
            }

            // In right-to-left layout the direction flips. There Key.Right gives delta 1 but
            // passes -1, moving to the previous rank.
            next = TabControlParent.FindNextEnabledTab(rank, this.FlowDirection == FlowDirection.LeftToRight ? delta : -delta);
            // The key is marked handled only when a different tab is found. Otherwise it bubbles
            // on unchanged.
            if (next != null &&
                next != TabControlParent.SelectedItem)
            {
                e.Handled = true;
                // The found tab is mapped back to an index and selection is set through
                // Items[index], which may be a data item. Focus then moves to that item's
                // container, looked up with GetTabItemFromItem.
                int index = TabControlParent.IndexFromTabItem(next as C1TabItem);
                if (index >= 0 && index < TabControlParent.Items.Count)
                {
                    TabControlParent.SelectedItem = TabControlParent.Items[index];
                    var item = TabControlParent.GetTabItemFromItem(next);

                    if (item != null)
                    {
                        item.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Runs whenever IsEnabled or Visibility changes. The parent first re-checks its selection.
        /// Then the strip menu entry at this tab's rank is shown or hidden to match CanBeSelected.
        /// A rank of -1, or a rank past the end of the menu, leaves the menu untouched.
        /// </summary>
        private void UpdateMenuItemVisibility()
        {
            C1TabControl tabControl = TabControlParent;
            if (tabControl != null)
            {
                tabControl.EnsureValidSelection();
                if (tabControl._elementMenu != null)
                {
                    int rank = tabControl.tabRanking.RankFromIndex(tabControl.IndexFromTabItem(this));
                    if (rank != -1 && rank < tabControl._elementMenu.Items.Count)
                    {
                        (tabControl._elementMenu.Items[rank] as C1MenuItem).Visibility = Extensions.ToVisibility(CanBeSelected);
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the four shadow bindings to this item's own properties, so their callbacks fire
        /// on each change. It also creates a drag helper that moves on both axes and wires its
        /// start, delta and completion events.
        /// </summary>
        private void Init()
        {
            SetBinding(StyleShadowProperty, Extensions.From<C1TabItem>(new Binding(), this, x => x.Style, null));
            SetBinding(ContentTemplateShadowProperty, Extensions.From<C1TabItem>(new Binding(), this, x => x.ContentTemplate, null));
            SetBinding(IsEnabledShadowProperty, Extensions.From<C1TabItem>(new Binding(), this, x => x.IsEnabled, null));
            SetBinding(VisibilityShadowProperty, Extensions.From<C1TabItem>(new Binding(), this, x => x.Visibility, null));
            var dragHelper = new C1DragHelper(this, C1DragHelperMode.TranslateXY, 1d, false, true, false, false);
            dragHelper.DragStarted += new EventHandler<C1DragStartedEventArgs>(OnDragStarted);
            dragHelper.DragDelta += new EventHandler<C1DragDeltaEventArgs>(OnDragDelta);
            dragHelper.DragCompleted += new EventHandler<C1DragCompletedEventArgs>(OnDragCompleted);
        }

        /// <summary>
        /// Part of the mouse-tracking handler set that DetachMouseTracking removes. Releasing
        /// capture raises LostMouseCapture, which then detaches the tracking handlers.
        /// </summary>
        internal void ReleaseCaptureOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
        }

        /// <summary>
        /// The position is taken relative to the window root (GetPosition(null)) and hit-tested
        /// over the parent. Every element under the pointer is offered to Reorder, which ignores
        /// anything that is not a sibling tab. Pinned items never start a reorder.
        /// </summary>
        internal void TrackMouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(null);
            C1TabControl tabControl = TabControlParent;
            if (tabControl == null || ActualPinMode == PinMode.Pinned)
            {
                return;
            }
            foreach (UIElement element in UIElementEx.HitTestProjectionWorkaround(tabControl, position))
            {
                Reorder(element, e);
            }
        }

        /// <summary>
        /// Unhooks all three tracking handlers together. Because this method is itself the
        /// LostMouseCapture handler, losing capture for any reason ends tracking.
        /// </summary>
        internal void DetachMouseTracking(object sender, MouseEventArgs e)
        {
            MouseMove -= new MouseEventHandler(TrackMouseMove);
            LostMouseCapture -= new MouseEventHandler(DetachMouseTracking);
            MouseLeftButtonUp -= new MouseButtonEventHandler(ReleaseCaptureOnMouseUp);
        }

        /// <summary>
        /// Dragging begins only if this item appears among the hit element and its visual
        /// ancestors, meaning the press landed on this tab or something inside it. TabControlParent
        /// is dereferenced here without a null check.
        /// </summary>
        private void OnDragStarted(object sender, C1DragStartedEventArgs e)
        {
            if (!TabControlParent.CanUserReorder)
            {
                return;
            }
            foreach (UIElement element in GetDragHitElements(e).ToList())
            {
                if (this == element)
                {
                    _isDragging = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Follows the same path as TrackMouseMove, but it is driven by the drag helper and gated
        /// by _isDragging. The helper's original event arguments are cast to MouseEventArgs for
        /// Reorder.
        /// </summary>
        private void OnDragDelta(object sender, C1DragDeltaEventArgs e)
        {
            if (!_isDragging)
            {
                return;
            }
            Point position = e.GetPosition((UIElement)null);
            C1TabControl tabControl = TabControlParent;
            if (tabControl == null || ActualPinMode == PinMode.Pinned)
            {
                return;
            }
            foreach (UIElement element in UIElementEx.HitTestProjectionWorkaround(tabControl, position))
            {
                Reorder(element, (MouseEventArgs)e.OriginalEventArgs);
            }
        }

        /// <summary>
        /// Only resets the flag. Any reordering has already happened step by step in OnDragDelta.
        /// </summary>
        private void OnDragCompleted(object sender, C1DragCompletedEventArgs e)
        {
            if (_isDragging)
            {
                _isDragging = false;
            }
        }

        /// <summary>
        /// Climbs from the tab control to its visual root so the drag position can be expressed in
        /// root coordinates. It takes only the first (topmost) hit element and lazily yields it and
        /// then each visual ancestor. OnDragStarted calls ToList on the result.
        /// </summary>
        private IEnumerable<UIElement> GetDragHitElements(C1DragEventArgs e)
        {
            C1TabControl tabControl = TabControlParent;
            DependencyObject root = tabControl;
            for (DependencyObject current = tabControl; current != null; current = VisualTreeHelper.GetParent(current))
            {
                root = current;
            }
            Point position = e.GetPosition(root as UIElement);
            UIElement element = UIElementEx.HitTestProjectionWorkaround(tabControl, position).FirstOrDefault();
            while (element != null)
            {
                yield return element;
                element = VisualTreeHelper.GetParent(element) as UIElement;
            }
        }

        /// <summary>
        /// Runs after a successful OnApplyTemplate. It subscribes Click on the newly found close
        /// button, so each template application wires the button it creates.
        /// </summary>
        private void OnTemplateApplied()
        {
            UpdateVisualState();
            UpdateCloseButton();
            if (_elementCloseButton != null)
            {
                _elementCloseButton.Click += new RoutedEventHandler(TabItemClose_Click);
            }
        }

        /// <summary>
        /// Moves this tab to the position of the sibling under the pointer. It returns early
        /// without a parent, for a non-tab or self target, for a tab of another control, for a
        /// pinned target, or when this item has zero size or no index.
        /// </summary>
        internal void Reorder(UIElement element, MouseEventArgs e)
        {
            C1TabItem targetTab = element as C1TabItem;
            C1TabControl tabControl = TabControlParent;
            if (tabControl == null)
            {
                return;
            }
            if (targetTab == null)
            {
                return;
            }
            if (targetTab == this)
            {
                return;
            }
            if (targetTab.TabControlParent != tabControl)
            {
                return;
            }
            if (targetTab.ActualPinMode == PinMode.Pinned)
            {
                return;
            }
            IList source = tabControl.GetUpdatableSourceCollection();
            // Lengths are measured along the axis opposite to DockExtensions.GetOrientation of the
            // strip placement. Horizontal uses widths and X, Vertical uses heights and Y.
            Orientation orientation = Extensions.Opposite(DockExtensions.GetOrientation(tabControl.ActualTabStripPlacement));
            Point position = e.GetPosition(targetTab);
            Size size = Extensions.ActualSize(this);
            Size targetSize = Extensions.ActualSize(targetTab);
            if (size.Width == 0d && size.Height == 0d)
            {
                return;
            }
            int index = tabControl.IndexFromTabItem(this);
            if (index < 0)
            {
                return;
            }
            object item = tabControl.Items[index];
            int targetTabIndex = tabControl.IndexFromTabItem(targetTab);
            double length = size.Width;
            double targetLength = targetSize.Width;
            double offset = position.X;
            if (orientation == Orientation.Vertical)
            {
                length = size.Height;
                targetLength = targetSize.Height;
                offset = position.Y;
            }
            // Moving forward, the target slot is taken only when the pointer is within the dragged
            // tab's length of the target's far edge. Example: dragged width 80, target width 120,
            // X 30: 80 < 90, so the new index is target-1. At X 50, 80 < 70 is false, so the new
            // index is the target. Moving backward, X 100 gives 80 <= 100, so the new index is
            // target+1.
            int newIndex = targetTabIndex;
            if (index < targetTabIndex)
            {
                if (length < targetLength - offset)
                {
                    newIndex = targetTabIndex - 1;
                }
            }
            else if (length <= offset)
            {
                newIndex = targetTabIndex + 1;
            }
            // With no updatable source collection, the parent moves the item virtually,
            // re-measures the tab panel and rebuilds the strip menu. Selection is left as it was.
            if (source == null)
            {
                tabControl.MoveVirtualItem(index, newIndex);
                tabControl._elementTabPanel.InvalidateMeasure();
                tabControl.RebuildTabStripMenu();
                return;
            }
            // When Items holds data rather than this container, removing the data item from the
            // source can remove this container. Mouse capture is therefore handed to the tab
            // control first, and captureTabIndex records the destination.
            if (item != this)
            {
                ReleaseMouseCapture();
                UIElementEx.TryCaptureMouse(tabControl);
            }
            // Selection-changed notifications are suppressed across the remove, insert and
            // reselect. The moved item ends up selected at newIndex.
            tabControl.suppressSelectionChanged = true;
            source.Remove(item);
            if (item != this)
            {
                tabControl.captureTabIndex = newIndex;
            }
            source.Insert(newIndex, item);
            tabControl.SelectedIndex = newIndex;
            tabControl.suppressSelectionChanged = false;
        }

        /// <summary>
        /// A click selects and focuses the tab unless a template child (for example a button)
        /// already handled it. The event counts as handled only if Focus succeeds.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!CanBeSelected)
            {
                return;
            }
            if (TabControlParent == null)
            {
                return;
            }
            if (e.Handled)
            {
                return;
            }
            IsSelected = true;
            IsTabStop = true;
            e.Handled = Focus();
        }

        /// <summary>
        /// Without a parent, placement defaults to Dock.Left for the visual state name.
        /// </summary>
        private Dock ActualTabStripPlacement
        {
            get
            {
                if (TabControlParent == null)
                {
                    return Dock.Left;
                }
                return TabControlParent.ActualTabStripPlacement;
            }
        }

        private void OnCanUserCloseChanged(bool oldValue)
        {
            UpdateCloseButton();
        }

        /// <summary>
        /// The close button shows only when the parent's TabItemClose is InEachTab and this item
        /// allows closing. Without a parent, or before the template supplies the button, nothing
        /// changes.
        /// </summary>
        internal void UpdateCloseButton()
        {
            if (TabControlParent == null)
            {
                return;
            }
            if (_elementCloseButton != null)
            {
                if (TabControlParent.TabItemClose == C1TabItemCloseOptions.InEachTab && CanUserClose)
                {
                    _elementCloseButton.Visibility = Visibility.Visible;
                    return;
                }
                _elementCloseButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Called from OnApplyTemplate. Pin and unpin clicks only set ActualPinMode, and
        /// OnActualPinModeChanged does the moving.
        /// </summary>
        private void InitializePinButtonElement()
        {
            _elementPinButton.Click += new RoutedEventHandler(TabItemPin_Click);
        }

        private void InitializeUnpinButtonElement()
        {
            _elementUnpinButton.Click += new RoutedEventHandler(TabItemUnpin_Click);
        }

        /// <summary>
        /// When isPinModeChanged is false, this change is a mirrored update made below; the flag is
        /// reset and nothing moves. Otherwise the tab moves to the pinned boundary. Pinning targets
        /// pinnedTabCount, the slot after the pinned block; unpinning targets pinnedTabCount-1, the
        /// block's last slot. Example: with three pinned tabs, pinning the tab at 5 moves it to 3,
        /// and unpinning the tab at 1 moves it to 2. The counts are refreshed afterwards by
        /// CountPinnedTabs.
        /// </summary>
        private void OnActualPinModeChanged(PinMode oldValue)
        {
            if (!isPinModeChanged)
            {
                isPinModeChanged = true;
                return;
            }
            UpdateVisualState();
            TabControlParent.isSyncingSelection = true;
            C1TabControl tabControl = TabControlParent;
            int index = tabControl.IndexFromTabItem(this);
            int selectedIndex = tabControl.SelectedIndex;
            int targetIndex = -1;
            if (ActualPinMode == PinMode.Pinned)
            {
                targetIndex = tabControl.pinnedTabCount;
            }
            else
            {
                targetIndex = tabControl.pinnedTabCount - 1;
            }
            bool isVirtual = false;
            object item = tabControl.Items[index];
            IList source = tabControl.GetUpdatableSourceCollection();
            ICollectionView view = CollectionViewSource.GetDefaultView(source);
            // Pinning is undone when the source's default view is sorted. Resetting to Unpinned
            // re-enters this handler, which exits again at this check.
            if (view != null && view.SortDescriptions != null && view.SortDescriptions.Count > 0)
            {
                ActualPinMode = PinMode.Unpinned;
                tabControl.isSyncingSelection = false;
                return;
            }
            // Virtual means there is no updatable source and Items holds data. In that case the
            // target is a rank, converted to an index through tabRanking.
            isVirtual = source == null && item != this;
            if (isVirtual)
            {
                targetIndex = tabControl.tabRanking.IndexFromRank(targetIndex);
            }
            if (index != targetIndex)
            {
                if (isVirtual)
                {
                    tabControl.MoveVirtualItem(index, targetIndex);
                    tabControl._elementTabPanel.InvalidateMeasure();
                    tabControl.RebuildTabStripMenu();
                }
                else if (item == this)
                {
                    tabControl.Items.Remove(this);
                    tabControl.Items.Insert(targetIndex, this);
                }
                else
                {
                    // Moving a data item regenerates its container. The container at the target
                    // may not carry the new pin mode, so it is set with isPinModeChanged false,
                    // and that change then returns immediately at the top of this handler.
                    object sourceItem = source[index];
                    source.RemoveAt(index);
                    source.Insert(targetIndex, sourceItem);
                    C1TabItem movedTab = tabControl.GetTabItemFromIndex(targetIndex);
                    if (movedTab.ActualPinMode != ActualPinMode)
                    {
                        movedTab.isPinModeChanged = false;
                        movedTab.ActualPinMode = ActualPinMode;
                    }
                }
            }
            tabControl.CountPinnedTabs();
            if (!isVirtual)
            {
                // Keeps the same item selected across the move. Example: move from 5 to 3 with 4
                // selected; items 3 and 4 shift right, so the selection becomes 5. Move from 1 to
                // 2 with 2 selected; the selection becomes 1. If the moved tab was selected, it
                // follows to targetIndex.
                int newSelectedIndex = selectedIndex;
                if (index == selectedIndex)
                {
                    newSelectedIndex = targetIndex;
                }
                else if (targetIndex > index)
                {
                    if (selectedIndex > index && selectedIndex <= targetIndex)
                    {
                        newSelectedIndex = selectedIndex - 1;
                    }
                }
                else if (index > targetIndex && selectedIndex >= targetIndex && selectedIndex <= index)
                {
                    newSelectedIndex = selectedIndex + 1;
                }
                tabControl.SelectedIndex = newSelectedIndex;
                if (tabControl.SelectedItem != null)
                {
                    C1TabItem selectedTab = null;
                    if (tabControl.SelectedItem is C1TabItem)
                    {
                        selectedTab = tabControl.SelectedItem as C1TabItem;
                    }
                    else
                    {
                        // SelectedItem may be a data item, so its container is looked up before
                        // focusing.
                        selectedTab = tabControl.GetTabItemFromItem(tabControl.SelectedItem);
                    }
                    selectedTab.Focus();
                }
                tabControl.isSyncingSelection = false;
                if (newSelectedIndex != selectedIndex)
                {
                    // Selection changed is raised only after isSyncingSelection is cleared, and
                    // only if the selected index actually changed.
                    tabControl.RaiseSelectionChanged(index);
                    return;
                }
            }
            else
            {
                tabControl.isSyncingSelection = false;
            }
        }

        private void InitializeStackPanelPinButtonsPart()
        {
            UpdateStackPanelPinButtonsVisibility();
        }

        /// <summary>
        /// The pin/unpin panel follows CanUserPin, which defaults to false, so by default it is
        /// collapsed once a parent exists.
        /// </summary>
        internal void UpdateStackPanelPinButtonsVisibility()
        {
            if (TabControlParent == null)
            {
                return;
            }
            if (_elementStackPanelPinButtons != null)
            {
                if (CanUserPin)
                {
                    _elementStackPanelPinButtons.Visibility = Visibility.Visible;
                    return;
                }
                _elementStackPanelPinButtons.Visibility = Visibility.Collapsed;
            }
        }

        private void OnCanUserPinChanged(bool oldValue)
        {
            UpdateStackPanelPinButtonsVisibility();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TabItem"/> class.
        /// </summary>
        public C1TabItem()
        {
            // Loaded and IsEnabledChanged drive the CommonStates updates. Init sets up the shadow
            // bindings and dragging before any template exists.
            Loaded += new RoutedEventHandler(OnTabItemLoaded);
            IsEnabledChanged += new DependencyPropertyChangedEventHandler(OnTabItemIsEnabledChanged);
            Init();
        }

        /// <summary>
        /// Closing is delegated to the parent by index. Focus then returns to the tab control,
        /// except at design time.
        /// </summary>
        private void TabItemClose_Click(object sender, RoutedEventArgs e)
        {
            var tabControl = this.TabControlParent;

            if (tabControl != null)
            {
                tabControl.OnTabItemClosing(tabControl.IndexFromTabItem(this));

                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    tabControl.Focus();
                }
            }
        }

        private void TabItemPin_Click(object sender, RoutedEventArgs e)
        {
            ActualPinMode = PinMode.Pinned;
        }

        private void TabItemUnpin_Click(object sender, RoutedEventArgs e)
        {
            ActualPinMode = PinMode.Unpinned;
        }

        /// <summary>
        /// Loading applies pin and common states without transitions, so there is no animation on
        /// first display.
        /// </summary>
        private void OnTabItemLoaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStatePinMode(false);
            ChangeVisualStateCommon(false);
        }

        private void OnTabItemIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// true means pin changes are processed normally. The code above sets it false for one
        /// change to suppress moving a regenerated container. _raiseIsMouseOverChanged gates the
        /// IsMouseOverChanged event in OnPropertyChanged.
        /// </summary>
        private bool isPinModeChanged = true;
        private bool _raiseIsMouseOverChanged = true;

        /// <summary>
        /// Set true by OnApplyTemplate and reset to false when any template part fails
        /// verification.
        /// </summary>
        internal bool _isLoaded = false;
        internal Button _elementCloseButton;
        internal const string CloseButtonElementName = "CloseButton";
        internal ContentPresenter _elementHeaderPresenter;
        internal const string HeaderPresenterElementName = "HeaderPresenter";
        internal Button _elementPinButton;
        internal const string PinButtonElementName = "PinButton";
        internal Button _elementUnpinButton;
        internal const string UnpinButtonElementName = "UnpinButton";
        internal FrameworkElement _elementStackPanelPinButtons;
        internal const string StackPanelPinButtonsElementName = "StackPanelPinButtons";

        /// <summary>
        /// Defaults: CanUserClose true, IsSelectable true, ActualPinMode Unpinned, CanUserPin
        /// false, UnselectedContentMode Default. TabShape has no metadata. TabShape and
        /// UnselectedContentMode have no change callback here.
        /// </summary>
        public static readonly DependencyProperty TabShapeProperty = DependencyProperty.Register("TabShape", typeof(C1TabItemShape), typeof(C1TabItem), null);
        public static readonly DependencyProperty CanUserCloseProperty = DependencyProperty.Register("CanUserClose", typeof(bool), typeof(C1TabItem), new PropertyMetadata(true, OnCanUserCloseChanged));
        public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register("IsSelectable", typeof(bool), typeof(C1TabItem), new PropertyMetadata(true));
        internal static readonly DependencyProperty ActualPinModeProperty = DependencyProperty.Register("ActualPinMode", typeof(PinMode), typeof(C1TabItem), new PropertyMetadata(PinMode.Unpinned, OnActualPinModeChanged));
        public static readonly DependencyProperty CanUserPinProperty = DependencyProperty.Register("CanUserPin", typeof(bool), typeof(C1TabItem), new PropertyMetadata(false, OnCanUserPinPropertyChanged));
        public static readonly DependencyProperty UnselectedContentModeProperty = DependencyProperty.Register("UnselectedContentMode", typeof(UnselectedContentMode), typeof(C1TabItem), new PropertyMetadata(UnselectedContentMode.Default));

        public C1TabItemShape TabShape
        {
            get { return (C1TabItemShape)GetValue(TabShapeProperty); }
            set { SetValue(TabShapeProperty, value); }
        }

        public bool CanUserClose
        {
            get { return (bool)GetValue(CanUserCloseProperty); }
            set { SetValue(CanUserCloseProperty, value); }
        }

        private static void OnCanUserCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabItem = d as C1TabItem;
            bool oldValue = (bool)e.OldValue;
            tabItem.OnCanUserCloseChanged(oldValue);
        }

        public bool IsSelectable
        {
            get { return (bool)GetValue(IsSelectableProperty); }
            set { SetValue(IsSelectableProperty, value); }
        }

        internal PinMode ActualPinMode
        {
            get { return (PinMode)GetValue(ActualPinModeProperty); }
            set { SetValue(ActualPinModeProperty, value); }
        }

        /// <summary>
        /// The item is moved first, then the pin visual state is updated with transitions.
        /// </summary>
        private static void OnActualPinModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabItem = d as C1TabItem;
            PinMode oldValue = (PinMode)e.OldValue;
            tabItem.OnActualPinModeChanged(oldValue);
            tabItem.ChangeVisualStatePinMode(true);
        }

        public bool CanUserPin
        {
            get { return (bool)GetValue(CanUserPinProperty); }
            set { SetValue(CanUserPinProperty, value); }
        }

        private static void OnCanUserPinPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabItem = d as C1TabItem;
            bool oldValue = (bool)e.OldValue;
            tabItem.OnCanUserPinChanged(oldValue);
        }

        public UnselectedContentMode UnselectedContentMode
        {
            get { return (UnselectedContentMode)GetValue(UnselectedContentModeProperty); }
            set { SetValue(UnselectedContentModeProperty, value); }
        }

        /// <summary>
        /// Backing delegate for IsMouseOverChanged. It is invoked from OnPropertyChanged.
        /// </summary>
        private EventHandler<PropertyChangedEventArgs<bool>> _isMouseOverChanged;

        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged
        {
            // Lock-free subscription. The delegate is combined and swapped in with
            // CompareExchange, retrying if another thread changed the field between the read and
            // the swap.
            add
            {
                EventHandler<PropertyChangedEventArgs<bool>> eventHandler = this._isMouseOverChanged;
                EventHandler<PropertyChangedEventArgs<bool>> comparand;
                do
                {
                    comparand = eventHandler;
                    eventHandler = Interlocked.CompareExchange<EventHandler<PropertyChangedEventArgs<bool>>>(ref _isMouseOverChanged, (EventHandler<PropertyChangedEventArgs<bool>>)Delegate.Combine((Delegate)comparand, (Delegate)value), comparand);
                }
                while (eventHandler != comparand);
            }

            // Removal uses the same retry loop, with Delegate.Remove in place of Combine.
            remove
            {
                EventHandler<PropertyChangedEventArgs<bool>> eventHandler = this._isMouseOverChanged;
                EventHandler<PropertyChangedEventArgs<bool>> comparand;
                do
                {
                    comparand = eventHandler;
                    eventHandler = Interlocked.CompareExchange<EventHandler<PropertyChangedEventArgs<bool>>>(ref _isMouseOverChanged, (EventHandler<PropertyChangedEventArgs<bool>>)Delegate.Remove((Delegate)comparand, (Delegate)value), comparand);
                }
                while (eventHandler != comparand);
            }
        }

        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }
        internal static readonly DependencyProperty ForceMouseOverProperty =
          DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1TabItem), new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverPropertyChanged)));

        /// <summary>
        /// Re-evaluates the CommonStates with transitions, so forcing hover on or off animates like
        /// a real hover.
        /// </summary>
        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabItem = d as C1TabItem;
            tabItem.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Gets or sets the brush used to paint the tab item's header's background when the mouse hovers over the tab item.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TabItem), null);

        /// <summary>
        /// Gets or sets the brush used to paint the tab item's header's background when the tab item's close or pin button is pressed by the mouse.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1TabItem), null);

        /// <summary>
        /// Gets or sets the brush used to paint the tab item's header's background when the tab item is selected.
        /// </summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }
        public static readonly DependencyProperty SelectedBackgroundProperty =
            DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1TabItem), null);

        /// <summary>
        /// Clears the old presenter's content first. An element used as Header can have only one
        /// visual parent, so it must leave the old template before the new presenter receives it.
        /// The template's first visual child becomes _headerGrid and gets the stored visibility.
        /// </summary>
        private void ResetHeaderGrid()
        {
            if (_elementHeaderPresenter != null)
            {
                _elementHeaderPresenter.Content = null;
            }
            _headerGrid = VisualTreeHelper.GetChild(this, 0) as FrameworkElement;
            if (_headerGrid != null)
            {
                _headerGrid.Visibility = FieldTabHeaderVisibility ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Called when the template's tree is generated.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Must run before base.OnApplyTemplate and before the parts are looked up, so the old
            // presenter lets go of Header before the new one is filled.
            ResetHeaderGrid();

            string failedTemplatePart = String.Empty;

            base.OnApplyTemplate();

            _isLoaded = true;
            _elementCloseButton = GetTemplatePart<Button>(CloseButtonElementName, false, ref failedTemplatePart);
            _elementHeaderPresenter = GetTemplatePart<ContentPresenter>(HeaderPresenterElementName, false, ref failedTemplatePart);
            if (_elementHeaderPresenter != null)
            {
                InitializeHeaderPresenterPart();
            }

            _elementPinButton = GetTemplatePart<Button>(PinButtonElementName, false, ref failedTemplatePart);
            if (_elementPinButton != null)
            {
                InitializePinButtonElement();
            }
            _elementUnpinButton = GetTemplatePart<Button>(UnpinButtonElementName, false, ref failedTemplatePart);
            if (_elementUnpinButton != null)
            {
                InitializeUnpinButtonElement();
            }
            _elementStackPanelPinButtons = GetTemplatePart<FrameworkElement>(StackPanelPinButtonsElementName, false, ref failedTemplatePart);
            if (_elementStackPanelPinButtons != null)
            {
                InitializeStackPanelPinButtonsPart();
            }

            // All parts are requested as optional, and a failure is reported only if
            // ApplyTemplateHelper records a name. On failure _isLoaded is reset. With no Template
            // the method returns quietly. Otherwise it throws the collected part names at run time
            // but not in the designer.
            if (!String.IsNullOrEmpty(failedTemplatePart))
            {

                _isLoaded = false;
                if (Template == null)
                    return;
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1TabItem.\nDetails: {0}", failedTemplatePart));
            }
            else
            {
                // Success path: the pin and common states are set without transitions, then
                // selection, placement and close-button wiring follow in OnTemplateApplied.
                ChangeVisualStatePinMode(false);
                ChangeVisualStateCommon(false);

                OnTemplateApplied();
            }
        }

        /// <summary>
        /// Gets the instance of the specified template part element.
        /// </summary>
        /// <typeparam name="T">The type of template part element.</typeparam>
        /// <param name="templatePartName">The name of template part element.</param>
        /// <param name="isTemplatePartRequired">Indicates whether template part element is mandatory.</param>
        /// <param name="failedPartName">An empty string to be assigned with the name of template part element failed to retrieve.</param>
        /// <returns>The template part element specified by <paramref name="templatePartName"/>.</returns>
        private T GetTemplatePart<T>(string templatePartName,
            bool isTemplatePartRequired, ref string failedPartName) where T : class
        {
            // An element of the wrong type comes back as null through the "as" cast. Verification
            // details are appended to failedPartName by ApplyTemplateHelper.
            DependencyObject templatePart = GetTemplateChild(templatePartName);

            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", templatePartName,
                templatePart, isTemplatePartRequired, ref failedPartName);

            return templatePart as T;
        }

        /// <summary>
        /// Called when the <see cref="UIElement.IsMouseOver"/> property changes.
        /// </summary>
        /// <param name="e">Information about the property change.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // For IsMouseOver, subscribers receive the old and new values unless
            // _raiseIsMouseOverChanged is false. The CommonStates are then updated with
            // transitions.
            base.OnPropertyChanged(e);

            if (e.Property == UIElement.IsMouseOverProperty)
            {
                C1TabItem c1TabItem = this;

                if (this._isMouseOverChanged != null && c1TabItem._raiseIsMouseOverChanged)
                    this._isMouseOverChanged((object)this, new PropertyChangedEventArgs<bool>()
                    {
                        OldValue = (bool)e.OldValue,
                        NewValue = (bool)e.NewValue
                    });
                ChangeVisualStateCommon(true);
            }
        }
    }
}

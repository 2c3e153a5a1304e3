/*
 * Implements an items control that shows the selected item's content beside a strip of tab
 * headers, with a display ranking, paging buttons, an optional menu of tabs and tab closing. The
 * SelectedItem and SelectedIndex callbacks set each other and route through GetTabItemFromItem,
 * UpdateSelectedContent and UpdateTabBindings; _mouseSelectionValue, isSyncingSelection and
 * _pendingNextSelectedIndex carry state between these re-entrant calls. tabRanking maps item
 * indexes to display ranks and is used by the menu, the paging buttons, EnsureValidSelection and
 * closing. OnItemsChanged updates the ranking, picks a selection and refreshes the strip. Many
 * helpers use the part fields that OnApplyTemplate sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Tab control layout for displaying pages of information with tabs along the top or along the bottom
    /// or along the left or along the right of the control.
    /// </summary>
    [LicenseProvider()]
    [TemplatePart(Name = "TabPanel", Type = typeof(C1TabPanel))]
    [TemplatePart(Name = "CloseButton", Type = typeof(Button))]
    [TemplatePart(Name = "SelectedItemContent", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PreviousButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "NextButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "Menu", Type = typeof(C1Menu))]
    [TemplatePart(Name = "TabStripDropDown", Type = typeof(C1DropDownButton))]
    [TemplateVisualState(Name = "LeftTabStripPlacement", GroupName = "TabStripPlacementStates")]
    [TemplateVisualState(Name = "TopTabStripPlacement", GroupName = "TabStripPlacementStates")]
    [TemplateVisualState(Name = "RightTabStripPlacement", GroupName = "TabStripPlacementStates")]
    [TemplateVisualState(Name = "BottomTabStripPlacement", GroupName = "TabStripPlacementStates")]
    [TemplateVisualState(Name = "Rectangle", GroupName = "ShapeStates")]
    [TemplateVisualState(Name = "Rounded", GroupName = "ShapeStates")]
    [TemplateVisualState(Name = "Sloped", GroupName = "ShapeStates")]
    [TemplateVisualState(Name = "Ribbon", GroupName = "ShapeStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(C1TabItem))]
    public partial class C1TabControl : ItemsControl
    {
        // Cached automation peer; while the factory returns null, it is asked again on each call
        // and the base peer is used.
        private AutomationPeer _peer;
        // Null, or a read-only wrapper over the last list given to SetVisibleItems.
        private ReadOnlyCollection<object> _visibleItems;
        // While true, changes of SelectedItem do not raise SelectionChanged.
        internal bool isSyncingSelection;
        // Number of ranked items whose tab is pinned, recomputed by CountPinnedTabs after item and
        // ranking changes.
        internal int pinnedTabCount;
        // One-shot handoff from the SelectedIndex callback to the SelectedItem callback, naming
        // the exact container to select when the same item appears more than once; it is read and
        // cleared on first use.
        private object _mouseSelectionValue;
        // While true, RaiseSelectionChanged does nothing, whatever isSyncingSelection says.
        internal bool suppressSelectionChanged;
        // Nesting depth of BeginUpdate and EndUpdate; while it is above zero, OnItemsChanged does
        // only the base work.
        private int _updateCounter;
        // Maps item indexes to display ranks and back; a rank of -1 means the index is not ranked,
        // as after a virtual removal.
        internal Ranking tabRanking = new Ranking();
        // Index of the tab whose regenerated container should take the mouse capture in
        // PrepareContainerForItemOverride; -1 means none. It is reset after every prepare, items
        // change and mouse-up.
        internal int captureTabIndex = -1;
        // A SelectedIndex requested while it was out of range, kept so OnItemsChanged can apply it
        // once enough items exist; -1 means none.
        private int _pendingNextSelectedIndex = -1;
        // Rank of the current selection, used by EnsureValidSelection as the place to start
        // searching when the selected tab is gone.
        private int NewRank = -1;

        /// <summary>
        /// Called before the <see cref="OnCreateAutomationPeer" /> method returns, and provides an opportunity for inheritors to create their own automation peer implementation..
        /// </summary>
        /// <returns>
        /// The automation peer representing the <see cref="C1TabControl" />. 
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The factory is consulted only while no peer has been cached.
            if (this._peer == null)
                this._peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1TabControl));
            if (this._peer == null)
                return base.OnCreateAutomationPeer();
            return _peer;
        }

        #region VisualState
        /// <summary>
        /// Changes the visual shape state.
        /// </summary>
        /// <param name="useTransitions">If set to <c>true</c>, use transitions.</param>
        protected void ChangeVisualStateShape(bool useTransitions)
        {
            // Each known shape has a visual state of the same name; any other value leaves the
            // shape state unchanged.
            switch (TabItemShape)
            {
                case C1TabItemShape.Rectangle:
                    VisualStateHelper.GoToState(this, "Rectangle", useTransitions);
                    break;
                case C1TabItemShape.Rounded:
                    VisualStateHelper.GoToState(this, "Rounded", useTransitions);
                    break;
                case C1TabItemShape.Sloped:
                    VisualStateHelper.GoToState(this, "Sloped", useTransitions);
                    break;
                case C1TabItemShape.Ribbon:
                    VisualStateHelper.GoToState(this, "Ribbon", useTransitions);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Changes the visual state common.
        /// </summary>
        /// <param name="useTransitions">If set to <c>true</c>, use transitions.</param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // Disabled takes priority over hover; ForceMouseOver shows the MouseOver state even
            // when the pointer is elsewhere.
            if (IsEnabled)
            {
                if (IsMouseOver || ForceMouseOver)
                    VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
                else
                    VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
            else
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
        }
        #endregion

        #region VisibleItems
        /// <summary>
        /// Occurs when the visible items collection has changed.
        /// </summary>
        public event EventHandler VisibleItemsChanged;

        /// <summary>
        /// Gets a collection of the <see cref="C1TabControl"/>'s explicitly visible items.
        /// </summary>
        public ReadOnlyCollection<object> VisibleItems
        {
            get { return _visibleItems; }
        }
        // Acts only when the list differs from the current one. AsReadOnly wraps the caller's list
        // rather than copying it, so later changes to that list show through VisibleItems.
        // Treating null and empty as equal means switching between them raises nothing.
        internal void SetVisibleItems(List<object> newvisibleItems)
        {
            if (!Equal(_visibleItems, newvisibleItems))
            {
                if (newvisibleItems == null)
                {
                    _visibleItems = null;
                }
                else
                {
                    _visibleItems = newvisibleItems.AsReadOnly();
                }

                _elementTabPanel.RaiseLayoutChanged();

                OnVisibleItemsChanged();
                UpdateCloseButtons();
            }
        }

        // Null and empty count as equal, so null against an empty list gives true. Otherwise
        // counts and then elements are compared with != on object, which is reference equality:
        // two separately boxed 5 values compare unequal.
        private bool Equal(IList<object> a, IList<object> b)
        {
            bool retval = true;
            if ((a == null || a.Count == 0) && (b == null || b.Count == 0))
            {
                retval = true;
            }
            else if (a == null || b == null)
            {
                retval = false;
            }
            else
            {
                if (a.Count != b.Count)
                {
                    retval = false;
                }
                else
                {
                    for (int i = 0; i < a.Count; i++)
                    {
                        if (a[i] != b[i])
                        {
                            retval = false;
                            break;
                        }
                    }
                }
            }

            return retval;
        }

        private void OnVisibleItemsChanged()
        {
            if (VisibleItemsChanged != null)
            {
                VisibleItemsChanged(this, new EventArgs());
            }
        }

        // An item that is itself a tab item is returned as is; for a data item its generated
        // container is returned, or null if none exists yet.
        internal C1TabItem GetTabItemFromItem(object item)
        {
            C1TabItem tabItem = item as C1TabItem;
            if (tabItem != null)
                return tabItem;
            else
                return ItemContainerGenerator.ContainerFromItem(item) as C1TabItem;
        }

        // An out-of-range index gives null from GetItemOrNull and then falls through to
        // ContainerFromIndex, which yields null for an index without a generated container.
        internal C1TabItem GetTabItemFromIndex(int index)
        {
            C1TabItem tabItem = GetItemOrNull(index) as C1TabItem;
            if (tabItem != null)
            {
                return tabItem;
            }
            else
            {
                DependencyObject container = ItemContainerGenerator.ContainerFromIndex(index);
                
                return container as C1TabItem;
            }
        }

        // Items.IndexOf returns the first match, so a tab item placed directly in Items is found
        // there. A generated container is not in Items, so the generator gives its index instead.
        internal int IndexFromTabItem(C1TabItem item)
        {
            if (item == null)
                return -1;

            int index = Items.IndexOf(item);
            if (index != -1)
                return index;
            return ItemContainerGenerator.IndexFromContainer(item);
        }
        #endregion

        #region TabItem Visual States
        private void OnTabItemShapeChanged(C1TabItemShape oldValue)
        {
        }

        #endregion

        #region Part initialisations
        private void InitializeSelectedItemContentPart()
        {
            UpdateSelectedContent();
        }

        private void InitializeCloseButtonPart()
        {
            this._elementCloseButton.Click += new RoutedEventHandler(OnCloseButtonClick);
        }

        private void InitializeNextButtonPart()
        {
            this._elementNextButton.Click += new RoutedEventHandler(OnNextButtonClick);
        }

        private void InitializePrevButtonPart()
        {
            this._elementPreviousButton.Click += new RoutedEventHandler(OnPreviousButtonClick);
        }

        private void InitializeTabPanelPart()
        {
            // Makes the panel the host for the generated containers, so tab items land in it.
            if (!_elementTabPanel.IsItemsHost)
                _elementTabPanel.IsItemsHost = true;
            _elementTabPanel.owner = this;
            // Any layout change of the panel refreshes the paging buttons through
            // Tabpanel_BringRankIntoView.
            _elementTabPanel.LayoutChanged += new EventHandler(Tabpanel_BringRankIntoView);
            // Keeps the panel's overlap direction and amount in step with the control's
            // TabStripOverlapDirection and TabStripOverlap.
            _elementTabPanel.SetBinding(C1TabPanel.OverlapDirectionProperty, Extensions.From<C1TabControl>(new Binding(), this, x => x.TabStripOverlapDirection, null));
            _elementTabPanel.SetBinding(C1TabPanel.OverlapProperty, Extensions.From<C1TabControl>(new Binding(), this, x => x.TabStripOverlap, null));
        }

        private void InitializeElementMenuMenu()
        {
            _elementMenu.ItemClick += new EventHandler<SourcedEventArgs>(OnMenuItemClick);
            // Fills the menu as soon as it is attached, so it reflects the current items before
            // any change arrives.
            RebuildTabStripMenu();
        }

        private void OnTabStripMenuVisibilityChanged(Visibility oldValue)
        {
            RebuildTabStripMenu();
        }

        // Adds one menu entry per rank, in rank order, so an entry's position equals its tab's
        // rank, which OnMenuItemClick relies on. The selected tab's entry is bold. Without a menu
        // part nothing happens; with the menu collapsed the entries are only cleared.
        internal void RebuildTabStripMenu()
        {
            if (_elementMenu == null)
            {
                return;
            }
            // Cleared before the visibility check, so collapsing the menu also empties it.
            _elementMenu.Items.Clear();

            if (TabStripMenuVisibility == Visibility.Collapsed)
            {
                return;
            }

            for (int i = 0; i < tabRanking.RankedCount; i++)
            {
                int index = tabRanking.IndexFromRank(i);
                C1MenuItem mi = new C1MenuItem();
                mi.FontWeight = index == SelectedIndex ? FontWeights.Bold : FontWeights.Normal;
                ContentPresenter cp = new ContentPresenter();
                mi.Header = cp;
                _elementMenu.Items.Add(mi);

                C1TabItem ti = GetTabItemFromIndex(index);
                if (ti == null)
                {
                    // A tab without a generated container shows the raw item through the control's
                    // ItemTemplate, the same template used for headers.
                    cp.Content = Items[index];
                    cp.SetBinding(ContentPresenter.ContentTemplateProperty, Extensions.From<C1TabControl>(new Binding(), this, x => x.ItemTemplate, null));
                    continue;
                }
                // Entries for tabs that cannot be selected are hidden, not removed, so positions
                // still match ranks.
                mi.Visibility = Extensions.ToVisibility(ti.CanBeSelected);

                // A TextBlock header is bound through its Text because the TextBlock itself
                // already has a parent in the tab and a visual can have only one parent; other
                // headers are bound with their template.
                if (ti.Header is TextBlock)
                {
                    TextBlock tb = ti.Header as TextBlock;
                    cp.SetBinding(ContentPresenter.ContentProperty, Extensions.From<TextBlock>(new Binding(), tb, x => x.Text, null));
                }
                else
                {
                    cp.SetBinding(ContentPresenter.ContentProperty, Extensions.From<C1TabItem>(new Binding(), ti, x => x.Header, null));
                    cp.SetBinding(ContentPresenter.ContentTemplateProperty, Extensions.From<C1TabItem>(new Binding(), ti, x => x.HeaderTemplate, null));
                }
            }
        }
        #endregion

        #region Private Methods

        private void OnIndexBecameCollapsed(int index)
        {
        }

        private void OnIndexBecameVisible(int index)
        {
        }

        private void ClearTabPanel()
        {       
        }

        #region ContainerMethods
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Tab items placed directly in Items are their own containers; any other item gets a
            // generated C1TabItem.
            return item is C1TabItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            C1TabItem ti = new C1TabItem();
            // The parent link is set at creation so the new tab can reach the control before it is
            // prepared.
            ti.TabControlParent = this;
            return ti;
        }

        // Later assignments win, so precedence from low to high is the container's HeaderTemplate,
        // the control's ItemTemplateSelector, the control's ItemTemplate, and, only for tabs
        // placed directly in Items, the tab's own HeaderTemplateSelector and HeaderTemplate. For a
        // data item with both ItemTemplateSelector and ItemTemplate set, ItemTemplate is used.
        private DataTemplate GetHeaderTemplate(C1TabItem container, object item)
        {
            // For a tab placed directly in Items, selectors receive its Header; for a data item
            // they receive the item itself.
            object specificHeader = container == item ? container.Header : item;
            DataTemplate retval = container.HeaderTemplate;
            if (ItemTemplateSelector != null)
            {
                retval = ItemTemplateSelector.SelectTemplate(specificHeader, container);
            }
            if (ItemTemplate != null)
            {
                retval = ItemTemplate;
            }
            if (container == item)
            {
                if (container.HeaderTemplateSelector != null)
                {
                    retval = container.HeaderTemplateSelector.SelectTemplate(specificHeader, container);
                }
                if (container.HeaderTemplate != null)
                {
                    retval = container.HeaderTemplate;
                }
            }
            return retval;
        }

        // Same precedence as GetHeaderTemplate, applied to content: container template, control
        // selector, control ContentTemplate, then the direct tab's own selector and template. A
        // direct tab's selectors receive its Content.
        private DataTemplate GetContentTemplate(C1TabItem container, object item)
        {
            object specificContent = container == item ? container.Content : item;
            DataTemplate retVal = container.ContentTemplate;
            if (ContentTemplateSelector != null)
            {
                retVal = ContentTemplateSelector.SelectTemplate(specificContent, container);
            }
            if (ContentTemplate != null)
            {
                retVal = ContentTemplate;
            }
            if (container == item)
            {
                if (container.ContentTemplateSelector != null)
                {
                    retVal = container.ContentTemplateSelector.SelectTemplate(specificContent, container);
                }
                if (container.ContentTemplate != null)
                {
                    retVal = container.ContentTemplate;
                }
            }
            return retVal;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The cast holds because GetContainerForItemOverride and IsItemItsOwnContainerOverride
            // only let C1TabItem containers through.
            C1TabItem container = (C1TabItem)element;

            // prevent loss of item bindings.
            ApplyItemContainerStyle(container);
            Binding contentBinding = null;
            // A binding on Content is captured before the base call, which sets Content to the
            // item and would replace it; it is put back right after.
            if (container.ReadLocalValue(ContentControl.ContentProperty) is BindingExpression)
            {
                contentBinding = ((BindingExpression)container.ReadLocalValue(ContentControl.ContentProperty)).ParentBinding;
            }

            base.PrepareContainerForItemOverride(element, item);

            if (contentBinding != null)
            {
                container.SetBinding(ContentControl.ContentProperty, contentBinding);
                contentBinding = null;
            }

            // The index is taken after base preparation, so it is ready for the selection, menu
            // and capture steps below.
            int containerIndex = IndexFromTabItem(container);
            container.TabControlParent = this;

            // Brushes, border and shape of every tab follow the control's settings through these
            // bindings.
            BindTabItemStyle(container);
            container.UpdateVisualState();
            container.UpdateCloseButton();

            // A data item becomes the header only when no header was set already, so an explicit
            // header is kept.
            if (item != container && container.Header == null)
            {
                container.Header = item;
            }

            // Templates are chosen after the header is known, because a direct tab's selector
            // receives its Header.
            container.HeaderTemplate = GetHeaderTemplate(container, item);
            container.ContentTemplate = GetContentTemplate(container, item);

            // The selected tab's container may only now have been generated, so the shown content
            // is refreshed.
            UpdateSelectedContent();
            // With a selection and an updatable source, the items view's current position decides
            // which container is selected; otherwise the container at SelectedIndex is selected.
            if (SelectedIndex != -1 && GetUpdatableSourceCollection() != null)
            {
                container.IsSelected = containerIndex == Items.CurrentPosition;
            }
            else
            {
                container.IsSelected = containerIndex == SelectedIndex;
            }

            // The menu entry at this tab's rank is made bold or normal; the rank check skips
            // unranked tabs and the count check skips a menu built with fewer entries.
            if (_elementMenu != null)
            {
                int rank = tabRanking.RankFromIndex(containerIndex);
                if (rank != -1)
                {
                    if (rank < _elementMenu.Items.Count)
                    {
                        (_elementMenu.Items[rank] as C1MenuItem).FontWeight = containerIndex == SelectedIndex ? FontWeights.Bold : FontWeights.Normal;
                    }
                }
            }

            // A tab that was waiting to capture the mouse takes capture from the control once its
            // container is prepared, and tracking handlers are attached to the new container.
            if (containerIndex == captureTabIndex)
            {
                ReleaseMouseCapture();
                if (UIElementEx.TryCaptureMouse(container))
                {
                    container.MouseMove += container.TrackMouseMove;
                    container.LostMouseCapture += container.DetachMouseTracking;
                    container.MouseLeftButtonUp += container.ReleaseCaptureOnMouseUp;
                }
            }
            // Reset whether or not a match happened, so only the next prepared container can pick
            // up the capture.
            captureTabIndex = -1;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // The parent link is dropped when the container is released, so it no longer reaches
            // this control.
            base.ClearContainerForItemOverride(element, item);

            ((C1TabItem)element).TabControlParent = null;
        }

        #endregion ContainerMethods

        #region SelectedItemProperty
        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(C1TabControl), new PropertyMetadata(new PropertyChangedCallback(OnSelectedItemPropertyChanged)));

        /// <summary>
        /// Gets or sets the selected item in a <see cref="C1TabControl"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedItem
        {
            get { return (object)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        // Moves the items view to the new item, resolves its tab and index, rejects items that are
        // not in the list or cannot be selected, then syncs SelectedIndex, the shown content,
        // every tab's IsSelected and the menu, and finally raises SelectionChanged.
        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabControl _this = (C1TabControl)d;
            // Moving the view's current item raises CurrentChanged, whose handler sets the
            // matching container's IsSelected.
            if (e.NewValue != null && _this.GetUpdatableSourceCollection() != null)
            {
                _this.Items.MoveCurrentTo(e.NewValue);
            }

            C1TabItem item;
            // A container handed over by the SelectedIndex callback wins over a lookup, which
            // would find the first copy of a duplicated item.
            if (_this._mouseSelectionValue != null)
            {
                item = _this._mouseSelectionValue as C1TabItem;
                _this._mouseSelectionValue = null;
            }
            else
            {
                item = _this.GetTabItemFromItem(e.NewValue);
            }

            // Null selects index -1; an item without a container is looked up in Items; otherwise
            // the container's index is used. For example, a string item whose container is not
            // generated yet gets Items.IndexOf of the string.
            int newIndex = e.NewValue == null ? -1 : (item == null ? _this.Items.IndexOf(e.NewValue) : _this.IndexFromTabItem(item));

            if (e.NewValue != null)
            {
                if (newIndex == -1 || (item != null && !item.CanBeSelected))
                {
                    // Restoring the old value re-enters this callback with it, so an unknown item
                    // or a tab that cannot be selected leaves the previous selection in place.
                    _this.SelectedItem = e.OldValue;
                    return;
                }
            }

            // The SelectedIndex callback sets SelectedItem to this same value again, which raises
            // no further change.
            _this.SelectedIndex = newIndex;

            _this.UpdateSelectedContent();
            _this.UpdateTabBindings();
            if (!_this.isSyncingSelection)
            {
                _this.RaiseSelectionChanged(e.OldValue);
            }

            if (_this._elementTabPanel != null)
            {
                // The panel re-arranges so the newly selected tab is laid out accordingly.
                _this._elementTabPanel.InvalidateArrange();
            }
        }
        #endregion SelectedItemProperty

        #region SelectedIndexProperty
        /// <summary>
        /// Identifies the <see cref="SelectedIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(C1TabControl), new PropertyMetadata(-1, new PropertyChangedCallback(OnSelectedIndexPropertyChanged)));

        /// <summary>
        /// Gets or sets the index of the selected item.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Occurs when the selected item changes.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        // Normalises the new index and keeps SelectedItem in step with it. Indexes below -1 are
        // coerced to -1. Out-of-range indexes are parked in _pendingNextSelectedIndex while the
        // selection becomes -1. A tab that cannot be selected reverts to the old index. The
        // selected tab is then scrolled into view.
        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabControl _this = (C1TabControl)d;
            int oldValue = (int)e.OldValue;
            // Focus is moved out of the old tab's content before that content is swapped.
            _this.UnselectOldSelectedContent(oldValue);
            _this.NewRank = _this.tabRanking.RankFromIndex(_this.SelectedIndex);
            if (_this.SelectedIndex == -1)
            {
                _this.SelectedItem = null;
                _this._pendingNextSelectedIndex = -1;
            }
            else if (_this.SelectedIndex < -1)
            {
                // Setting -1 re-enters this callback, which clears SelectedItem.
                _this.SelectedIndex = -1;
            }
            else if (_this.SelectedIndex >= _this.Items.Count || (_this.tabRanking.RankedCount == 0 && _this.SelectedIndex >= _this.tabRanking.RankedCount))
            {
                // Setting -1 first re-enters the callback and clears the pending index, so the
                // request is stored after that. For example, SelectedIndex 3 with two items leaves
                // the selection at -1 with 3 pending, and adding two more items lets
                // OnItemsChanged select index 3.
                int tempIndex = _this.SelectedIndex;
                _this.SelectedIndex = -1;
                _this._pendingNextSelectedIndex = tempIndex;
            }
            else
            {
                // When the lookup of the item at this index gives another index, the container at
                // this exact index is handed over. For example, with data items [A, B, A] and
                // SelectedIndex 2, the lookup of A returns 0, so the third container is passed on.
                if (_this.IndexFromTabItem(_this.GetTabItemFromItem(_this.Items[_this.SelectedIndex])) != _this.SelectedIndex)
                {
                    _this._mouseSelectionValue = _this.GetTabItemFromIndex(_this.SelectedIndex);
                }

                _this.SelectedItem = _this.Items[_this.SelectedIndex];
                _this._pendingNextSelectedIndex = -1;
            }
            C1TabItem tabItem = _this.GetTabItemFromItem(_this.SelectedItem);
            // A missing container is accepted; a tab that cannot be selected reverts the index to
            // its old value.
            if (tabItem == null || tabItem.CanBeSelected)
            {
                _this.ScrollIntoView(_this.SelectedItem);
            }
            else
            {
                _this.SelectedIndex = oldValue;
            }

            // Only tab items placed directly in Items are visited; each one not selected is
            // removed from the Tab order.
            foreach (object item in _this.Items)
            {
                C1TabItem tabItem2 = item as C1TabItem;
                if (tabItem2 != null && !tabItem2.IsSelected)
                {
                    tabItem2.IsTabStop = false;
                }
            }
        }

        // Walks from the focused element up through its visual or logical parents; when one of
        // them is the old tab's content, the old tab or the control, focus moves to the old tab.
        // Skipped in design mode and when the old index is out of range.
        private void UnselectOldSelectedContent(int oldSelectedIndex)
        {
            if (!PlatformIndependent.IsInDesignMode(this))
            {
                if (oldSelectedIndex > -1 && oldSelectedIndex < Items.Count)
                {
                    C1TabItem oldSelectedContainer = GetTabItemFromIndex(oldSelectedIndex);
                    DependencyObject focusedElement = FocusManager.GetFocusedElement(this) as DependencyObject;
                    while (focusedElement != null)
                    {
                        if (oldSelectedContainer != null)
                        {
                            if (focusedElement == oldSelectedContainer.Content ||
                                focusedElement == oldSelectedContainer ||
                                focusedElement == this)
                            {
                                oldSelectedContainer.Focus();
                            }
                        }
                        focusedElement = focusedElement.GetVisualOrLogicalParent();
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls the layout container if required so as to bring the requested element into view.
        /// </summary>
        /// <param name="item">The element to display.</param>
        public void ScrollIntoView(object item)
        {
            if (_elementTabPanel == null)
            {
                return;
            }

            int index = Items.IndexOf(item);
            if (index == -1)
            {
                return;
            }

            int rank = tabRanking.RankFromIndex(index);
            if (rank < _elementTabPanel.SelectedRank || _elementTabPanel.SelectedRank + _elementTabPanel.VisibleCount <= rank)
            {
                _elementTabPanel.SelectedRank = rank;
            }
        }

        // Lists at most one removed and one added item. The event is invoked as a plain delegate,
        // with Selector's routed event id only filling in the arguments.
        internal void RaiseSelectionChanged(object oldValue)
        {
            if (SelectionChanged != null && !suppressSelectionChanged)
            {
                object[] removedItems = oldValue == null ? new object[] { } : new object[] { oldValue };
                object[] addedItems = SelectedItem == null ? new object[] { } : new object[] { SelectedItem };
                SelectionChangedEventArgs args = new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removedItems, addedItems);
                SelectionChanged(this, args);
            }
        }

        // Sets IsSelected on every generated container by comparing its index with SelectedIndex,
        // and bolds only the selected tab's menu entry.
        private void UpdateTabBindings()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                C1TabItem ti = GetTabItemFromIndex(i);
                if (ti != null)
                {
                    ti.IsSelected = i == SelectedIndex;

                    if (_elementMenu != null)
                    {
                        int rank = tabRanking.RankFromIndex(i);
                        if (rank != -1)
                        {
                            if (rank < _elementMenu.Items.Count)
                            {
                                (_elementMenu.Items[rank] as C1MenuItem).FontWeight = i == SelectedIndex ? FontWeights.Bold : FontWeights.Normal;
                            }
                        }
                    }
                }
            }
        }
        #endregion SelectedIndexProperty

        #region SelectedContentProperty

        /// <summary>
        /// Identifies the <see cref="SelectedContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedContentProperty = DependencyProperty.Register("SelectedContent", typeof(object), typeof(C1TabControl), null);

        /// <summary>
        /// Gets the content of the selected item.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedContent
        {
            get { return (object)GetValue(SelectedContentProperty); }
            internal set { SetValue(SelectedContentProperty, value); }
        }

        #endregion SelectedContentProperty

        private object GetItemOrNull(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                return null;
            }
            else
            {
                return Items[index];
            }
        }

        // Pulls Content and ContentTemplate from the selected tab. With no selection, or no
        // container for the selected item, both are null. SelectedContent is set even when the
        // template has no content presenter part.
        internal void UpdateSelectedContent()
        {
            object content = null;
            DataTemplate template = null;
            if (SelectedIndex == -1)
            {
                content = null;
                template = null;
            }
            else
            {
                C1TabItem tabItem = SelectedItem as C1TabItem;
                if (tabItem == null)
                {
                    tabItem = GetTabItemFromItem(SelectedItem);
                }

                if (tabItem != null)
                {
                    content = tabItem.Content;
                    template = tabItem.ContentTemplate;
                }
            }
            SelectedContent = content;

            if (_elementSelectedItemContent != null)
            {
                UpdateContentInternal(content, template);
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void UpdateContentInternal(object content, DataTemplate template)
        {
            if (UnselectedContentMode != UnselectedContentMode.Collapsed && content != null && !(_elementSelectedItemContent.Content is UserControl) && template != null && ContentTemplateSelector == null)
            {
                // With no selected item in direct mode, the presenter keeps whatever it showed
                // before.
                if (SelectedItem != null)
                {
                    _elementSelectedItemContent.Content = content;
                    _elementSelectedItemContent.ContentTemplate = template;
                }
            }
            else
            {
                ContentGrid grid = _elementSelectedItemContent.Content as ContentGrid;
                if (grid == null)
                {
                    grid = new ContentGrid();
                    _elementSelectedItemContent.Content = grid;
                }

                bool alreadyVisible = false;

                TabContentPresenter presenterToRemove = null;
                int index = 0;
                while (index < grid.Children.Count)
                {
                    // The cast assumes the grid holds TabContentPresenter children, which is what
                    // this method adds to it.
                    TabContentPresenter presenter = (TabContentPresenter)grid.Children[index];
                    // The presenter of an item no longer in Items is cleared and removed; the
                    // index is not advanced because RemoveAt shifts the next child into this slot.
                    if (!Items.Contains(presenter.TabItemKey))
                    {
                        presenter.TabItemKey = null;
                        presenter.ContentTemplate = null;
                        presenter.Content = null;
                        grid.Children.RemoveAt(index);
                    }
                    else if (presenter.TabItemKey == SelectedItem)
                    {
                        presenter.Visibility = Visibility.Visible;
                        presenter.Content = content;
                        presenter.ContentTemplate = template;
                        alreadyVisible = true;
                        index++;
                    }
                    else
                    {
                        C1TabItem tabItem = presenter.TabItemKey as C1TabItem;
                        if (tabItem == null)
                        {
                            tabItem = GetTabItemFromItem(presenter.TabItemKey);
                        }
                        if (tabItem != null)
                        {
                            // A presenter is marked for removal when its tab asks for
                            // OutsideVisualTree, or when the tab says Default and the control says
                            // OutsideVisualTree or Default; under Collapsed it stays in the tree
                            // collapsed. Only the last presenter marked in this pass is removed.
                            if (tabItem.UnselectedContentMode == UnselectedContentMode.OutsideVisualTree ||
                                (tabItem.UnselectedContentMode == UnselectedContentMode.Default && (UnselectedContentMode == UnselectedContentMode.OutsideVisualTree || UnselectedContentMode == UnselectedContentMode.Default)))
                            {
                                presenterToRemove = presenter;
                            }
                        }
                        presenter.Visibility = Visibility.Collapsed;
                        index++;
                    }
                }

                if (presenterToRemove != null)
                {
                    grid.Children.Remove(presenterToRemove);
                }

                if (SelectedItem != null)
                {
                    // The selected item gets a new presenter only when the loop found none for it.
                    if (!alreadyVisible)
                    {
                        TabContentPresenter newContentPresenter = new TabContentPresenter();
                        newContentPresenter.TabItemKey = SelectedItem;
                        newContentPresenter.Content = content;
                        newContentPresenter.ContentTemplate = template;
                        grid.Children.Add(newContentPresenter);
                    }
                }
            }
        }

        #region ItemsChanged
        /// <summary>
        /// Called when the item collection has a change.
        /// </summary>
        public event EventHandler<System.Collections.Specialized.NotifyCollectionChangedEventArgs> ItemsChanged;

        /// <summary>
        /// Begins the update of the items.
        /// </summary>
        public void BeginUpdate()
        {
            // Calls nest: after Begin, Begin, End the counter is 1 and nothing is processed; the
            // second End brings it to 0 and triggers a Reset.
            _updateCounter++;
        }

        /// <summary>
        /// Completes the update of the items.
        /// </summary>
        public void EndUpdate()
        {
            // An extra EndUpdate is clamped back to 0 and still processes a Reset.
            _updateCounter--;
            if (_updateCounter <= 0)
            {
                _updateCounter = 0;
                // The Reset makes OnItemsChanged rebuild the ranking and re-pick the selection
                // from the whole list, covering every change skipped during the batch.
                OnItemsChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            }
        }

        // Updates the ranking for the change, picks a selection among the added items, falls back
        // to the old SelectedItem or index 0 when no tab is selected, then recounts pins,
        // validates the selection and refreshes the strip, menu and paging buttons. During a batch
        // only the base call runs.
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (_updateCounter > 0)
            {
                return;
            }
            if (ItemsChanged != null)
            {
                ItemsChanged(this, e);
            }
            UpdateCloseButtons();

            int tempNextSelectedIndex = -1;
            IList addedItems = null;
            switch (e.Action)
            {
                // A Reset rebuilds the ranking for the full count and treats every item as added,
                // so the selection is picked again from scratch.
                case NotifyCollectionChangedAction.Reset:
                    tabRanking.OnReset(Items.Count);
                    ClearTabPanel();
                    addedItems = Items;
                    break;
                case NotifyCollectionChangedAction.Add:
                    tabRanking.OnAdded(e.NewStartingIndex, e.NewItems.Count, Items.Count);
                    addedItems = e.NewItems;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (_elementTabPanel != null)
                    {
                        // The panel saves its rank before the ranking drops the removed indexes.
                        _elementTabPanel.SaveRank();
                    }

                    tabRanking.OnRemoved(e.OldStartingIndex, e.OldItems.Count);

                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        OnIndexBecameCollapsed(e.OldStartingIndex + i);
                    }

                    break;
                // Replace and Move leave the ranking as it is.
                default:
                    break;
            }

            if (addedItems != null)
            {
                bool selectedIndexFound = false;
                foreach (object item in addedItems)
                {
                    C1TabItem tabItem = GetTabItemFromItem(item);
                    int index = Items.IndexOf(item);
                    OnIndexBecameVisible(index);
                    if (!selectedIndexFound)
                    {
                        // The first added tab already marked IsSelected claims the selection, and
                        // later added items are ignored.
                        if (tabItem != null && tabItem.IsSelected)
                        {
                            tempNextSelectedIndex = index;
                            selectedIndexFound = true;
                        }
                        else if (SelectedItem != GetItemOrNull(SelectedIndex))
                        {
                            tempNextSelectedIndex = Items.IndexOf(SelectedItem);
                        }
                        else if (_pendingNextSelectedIndex < Items.Count && _pendingNextSelectedIndex >= 0)
                        {
                            tempNextSelectedIndex = _pendingNextSelectedIndex;
                            _pendingNextSelectedIndex = -1;
                        }
                    }
                }

                bool selectedTabExists = false;
                if (tempNextSelectedIndex == -1)
                {
                    foreach (object item in Items)
                    {
                        C1TabItem tabItem = GetTabItemFromItem(item);
                        if (tabItem != null && tabItem.IsSelected)
                        {
                            selectedTabExists = true;
                            break;
                        }
                    }
                }

                // A selection is forced only when no tab anywhere is marked selected: the old
                // SelectedItem's index, otherwise index 0. Adding three data items to an empty
                // control therefore selects the first.
                if (!selectedTabExists)
                {
                    if (tempNextSelectedIndex == -1)
                    {
                        tempNextSelectedIndex = Items.IndexOf(SelectedItem);
                    }
                    if (tempNextSelectedIndex == -1)
                    {
                        tempNextSelectedIndex = 0;
                    }
                    // The pending index is saved around the two setters because the SelectedIndex
                    // callback clears it.
                    int temp = _pendingNextSelectedIndex;
                    SelectedItem = GetItemOrNull(tempNextSelectedIndex);
                    SelectedIndex = tempNextSelectedIndex;
                    _pendingNextSelectedIndex = temp;
                }
            }

            CountPinnedTabs();
            // The selection is checked again after the ranking and pin count are current.
            EnsureValidSelection();
            // NewRank is refreshed so later repairs start from the rank of the current selection.
            NewRank = tabRanking.RankFromIndex(SelectedIndex);
            UpdateTabVisibilityAndButtonState();
            RebuildTabStripMenu();
            Tabpanel_BringRankIntoView(null, EventArgs.Empty);
            // The mouse capture handoff does not survive a change of the item list.
            captureTabIndex = -1;
        }
        #endregion ItemsChanged

        #region ItemContainerStyle

        // Touches a container only when it has no local style or when this method styled it
        // before, marked by isRefreshPending; a style set on a tab by its user is left alone. A
        // null ItemContainerStyle clears the style this method set.
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        internal void ApplyItemContainerStyle(C1TabItem container)
        {
            if (container.ReadLocalValue(FrameworkElement.StyleProperty) == DependencyProperty.UnsetValue || container.isRefreshPending)
            {
                if (container.Style != ItemContainerStyle)
                {
                    if (ItemContainerStyle == null)
                    {
                        container.ClearValue(FrameworkElement.StyleProperty);
                    }
                    else
                    {
                        container.Style = ItemContainerStyle;
                    }
                }
                container.isRefreshPending = true;
            }
        }

        // Binds each tab's background, foreground, border, shape and state brushes to the
        // control's matching properties, so changing them on the control restyles every prepared
        // tab.
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		internal void BindTabItemStyle(C1TabItem container)
        {
            Extensions.SetBinding<C1TabControl>(container, Control.BackgroundProperty, this, tc => tc.TabStripBackground);
            Extensions.SetBinding<C1TabControl>(container, Control.ForegroundProperty, this, tc => tc.TabStripForeground);
            Extensions.SetBinding<C1TabControl>(container, Control.BorderBrushProperty, this, tc => tc.BorderBrush);
            Extensions.SetBinding<C1TabControl>(container, Control.BorderThicknessProperty, this, tc => tc.BorderThickness);
            Extensions.SetBinding<C1TabControl>(container, C1TabItem.TabShapeProperty, this, tc => tc.TabItemShape);
            Extensions.SetBinding<C1TabControl>(container, C1TabItem.MouseOverBrushProperty, this, tc => tc.MouseOverBrush);
            Extensions.SetBinding<C1TabControl>(container, C1TabItem.PressedBrushProperty, this, tc => tc.PressedBrush);
            Extensions.SetBinding<C1TabControl>(container, C1TabItem.SelectedBackgroundProperty, this, tc => tc.SelectedBackground);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        internal void MoveVirtualItem(int fromIndex, int toIndex)
        {
            tabRanking.VirtualMove(fromIndex, toIndex);
            NewRank = tabRanking.RankFromIndex(SelectedIndex);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        internal void RemoveVirtualItem(int index)
        {
            tabRanking.VirtualRemove(index);
            int tempRank = tabRanking.RankFromIndex(SelectedIndex);
            if (tempRank != -1)
            {
                NewRank = tempRank;
            }
            EnsureValidSelection();
            CountPinnedTabs();
            if (_elementTabPanel != null)
            {
                _elementTabPanel.SaveRank();
            }
        }

        // Keeps the current selection when it is ranked and selectable. Otherwise it takes a
        // direct tab marked IsSelected, or searches ranks forward from NewRank and then backward,
        // and ends at -1. The pending index is restored in finally because the SelectedIndex
        // callbacks clear it.
        internal void EnsureValidSelection()
        {
            int postponeIndex = _pendingNextSelectedIndex;
            try
            {
                // A selected item still present, ranked and selectable is re-asserted; an unranked
                // or unselectable one falls through to the rank search.
                int tempIndex = IndexFromTabItem(GetTabItemFromItem(SelectedItem));
                if (tempIndex != -1)
                {
                    if (tabRanking.RankFromIndex(tempIndex) != -1)
                    {
                        C1TabItem tempItem = GetTabItemFromIndex(tempIndex);
                        if (tempItem == null || tempItem.CanBeSelected)
                        {
                            SelectedIndex = tempIndex;
                            return;
                        }
                    }
                }
                else
                {
                    // When the selected item is not found, the first tab placed directly in Items
                    // that is marked IsSelected becomes the selection.
                    for (int i = 0; i < Items.Count; i++)
                    {
                        C1TabItem tabItem = Items[i] as C1TabItem;
                        if (tabItem != null && tabItem.IsSelected)
                        {
                            SelectedIndex = i;
                            SelectedItem = tabItem;
                            return;
                        }
                    }
                }
                // NewRank is clamped to the ranked range: 7 with 3 ranks becomes 2, and -1 becomes
                // 0.
                NewRank = Math.Max(0, Math.Min(tabRanking.RankedCount - 1, NewRank));
                // With 5 ranks and NewRank 2, ranks 2, 3 and 4 are tried first, then 1 and 0; a
                // rank without a generated container counts as selectable.
                for (int i = NewRank; i < tabRanking.RankedCount; i++)
                {
                    tempIndex = tabRanking.IndexFromRank(i);
                    C1TabItem tempItem = GetTabItemFromIndex(tempIndex);
                    if (tempItem == null || tempItem.CanBeSelected)
                    {
                        if (tempIndex < Items.Count)
                        {
                            SelectedIndex = tempIndex;
                            SelectedItem = Items[tempIndex];
                            return;
                        }
                    }
                }
                for (int i = NewRank; i > 0; i--)
                {
                    tempIndex = tabRanking.IndexFromRank(i - 1);
                    C1TabItem tempItem = GetTabItemFromIndex(tempIndex);
                    if (tempItem == null || tempItem.CanBeSelected)
                    {
                        if (tempIndex < Items.Count)
                        {
                            SelectedIndex = tempIndex;
                            SelectedItem = Items[tempIndex];
                            return;
                        }
                    }
                }
                // No ranked tab can be selected, so the selection is cleared.
                SelectedIndex = -1;
            }
            finally
            {
                _pendingNextSelectedIndex = postponeIndex;
            }
        }
        #endregion ItemContainerStyle

        #region Part initialisation

        private void InitializeTabStripDropDownPart()
        {
            _elementTabStripDropDown.KeyDown += OnVerticalTabStripKeyDown;
        }
        #endregion Part initialisation

        // Runs after a successful template apply and brings the new parts up to date: panel
        // position, selection, content, menu, close buttons, visual states and paging buttons.
        private void OnChildMeasure()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                OnIndexBecameVisible(i);
            }
            if (SelectedIndex != -1)
            {
                // The panel's window starts at the selected tab's rank so that tab is visible at
                // once.
                _elementTabPanel.SelectedRank = tabRanking.RankFromIndex(SelectedIndex);
            }
            EnsureValidSelection();
            UpdateSelectedContent();
            RebuildTabStripMenu();
            UpdateCloseButtons();
            UpdateVisualState();
            Tabpanel_BringRankIntoView();
        }

        private void OnVerticalTabStripKeyDown(object sender, KeyEventArgs e)
        {
            if (SelectedItem != null)
            {
                GetTabItemFromItem(SelectedItem).HandleVerticalTabStrip(e);
            }
        }

        #region RectangleEvents
        // Clips the presenter's parent to its own size, so content larger than that area is not
        // drawn outside it.
        private void OnSelectedContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_elementSelectedItemContent != null)
            {
                FrameworkElement parent = _elementSelectedItemContent.Parent as FrameworkElement;
                if (parent != null)
                {
                    parent.Clip = new RectangleGeometry()
                    {
                        Rect = new Rect(){
                            Width = parent.ActualWidth,
                            Height = parent.ActualHeight,
                            X = 0,
                            Y = 0
                        }
                    };
                }
            }
        }
        #endregion RectangleEvents

        private void OnTabItemCloseChanged(C1TabItemCloseOptions oldValue)
        {
            UpdateCloseButtons();
        }

        // The shared close button is shown only for GlobalClose while the ranking has entries,
        // then each generated tab refreshes its own close button. Nothing happens unless the last
        // template apply found all required parts.
        private void UpdateCloseButtons()
        {
            if (_isLoaded)
            {
                _elementCloseButton.Visibility = Extensions.ToVisibility(TabItemClose == C1TabItemCloseOptions.GlobalClose && tabRanking.Count > 0);
                for (int i = 0; i < Items.Count; i++)
                {
                    C1TabItem tabItem = GetTabItemFromIndex(i);
                    if (tabItem != null)
                    {
                        tabItem.UpdateCloseButton();
                    }
                }
            }
        }

        // The shared close button always closes the selected tab, through the same path as closing
        // a single tab.
        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            if (SelectedIndex != -1)
            {
                OnTabItemClosing(SelectedIndex);
            }
        }

        // Entry position equals rank because RebuildTabStripMenu adds one entry per rank in order,
        // so the rank is mapped back to an item index for selection.
        private void OnMenuItemClick(object sender, SourcedEventArgs e)
        {
            C1MenuItem menuItem = (C1MenuItem)e.Source;
            SelectedIndex = tabRanking.IndexFromRank(menuItem.Index);
            Tabpanel_BringRankIntoView(null, EventArgs.Empty);
            ScrollIntoView(SelectedItem);
            _elementTabPanel.InvalidateMeasure();
        }

        // Moves the panel window one rank forward, skips collapsed children, then updates the
        // paging buttons and remeasures.
        private void OnNextButtonClick(object sender, RoutedEventArgs e)
        {
            _elementTabPanel.SelectedRank++;
            CheckVisibleItems(true);
            Tabpanel_BringRankIntoView(null, EventArgs.Empty);
            _elementTabPanel.InvalidateMeasure();
        }

        // Moves the panel window one rank back, skips collapsed children, then updates the paging
        // buttons and remeasures.
        private void OnPreviousButtonClick(object sender, RoutedEventArgs e)
        {
            _elementTabPanel.SelectedRank--;
            CheckVisibleItems(false);
            Tabpanel_BringRankIntoView(null, EventArgs.Empty);
            _elementTabPanel.InvalidateMeasure();
        }

        // Treats SelectedRank as a position among the panel's children. Going forward with
        // SelectedRank 3, child 3 collapsed and child 4 visible, the window moves to 4; going
        // back, the start is clamped to the last child. If no visible child is found, SelectedRank
        // stays as it is.
        private void CheckVisibleItems(bool increasing)
        {
            int rank = _elementTabPanel.SelectedRank;
            if (increasing)
            {
                for (int i = rank; i < _elementTabPanel.Children.Count; i++)
                {
                    if (_elementTabPanel.Children[i].Visibility == Visibility.Visible)
                    {
                        _elementTabPanel.SelectedRank = i;
                        return;
                    }
                }
            }
            else
            {
                for (int i = Math.Min(rank, _elementTabPanel.Children.Count - 1); i >= 0; i--)
                {
                    if (_elementTabPanel.Children[i].Visibility == Visibility.Visible)
                    {
                        _elementTabPanel.SelectedRank = i;
                        return;
                    }
                }
            }
        }

        // True when no generated container is visible; items without containers are ignored, so an
        // empty list also gives true.
        private bool IsNoChildren()
        {
            foreach (object item in Items)
            {
                UIElement tabItem = ItemContainerGenerator.ContainerFromItem(item) as UIElement;
                if (tabItem != null)
                {
                    if (tabItem.Visibility != Visibility.Collapsed)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void Tabpanel_BringRankIntoView(object sender, EventArgs e)
        {
            Tabpanel_BringRankIntoView();
        }

        // Paging buttons appear only when more tabs are ranked than the panel shows and some tab
        // is visible. With 6 ranks and VisibleCount 3: SelectedRank 0 shows only Next, because 0 +
        // 3 < 6; SelectedRank 3 shows only Previous, because 3 + 3 = 6.
        private void Tabpanel_BringRankIntoView()
        {
            if (_elementTabPanel == null)
            {
                return;
            }
            if (_elementTabPanel.VisibleCount < tabRanking.RankedCount && !IsNoChildren())
            {
                if (_elementTabPanel.SelectedRank > 0)
                {
                    _elementPreviousButton.Visibility = Visibility.Visible;
                    _elementPreviousButton.IsEnabled = true;
                }
                else
                {
                    _elementPreviousButton.Visibility = Visibility.Collapsed;
                    _elementPreviousButton.IsEnabled = false;
                }

                if (_elementTabPanel.SelectedRank + _elementTabPanel.VisibleCount < tabRanking.RankedCount)
                {
                    _elementNextButton.Visibility = Visibility.Visible;
                    _elementNextButton.IsEnabled = true;
                }
                else
                {
                    _elementNextButton.Visibility = Visibility.Collapsed;
                    _elementNextButton.IsEnabled = false;
                }
            }
            else
            {
                _elementPreviousButton.Visibility = Visibility.Collapsed;
                _elementNextButton.Visibility = Visibility.Collapsed;
                _elementPreviousButton.IsEnabled = false;
                _elementNextButton.IsEnabled = false;
            }
        }

        // Only ranked items count, and items without a generated container are skipped.
        internal void CountPinnedTabs()
        {
            pinnedTabCount = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if (tabRanking.RankFromIndex(i) != -1)
                {
                    C1TabItem c = null;
                    if (Items[i] is C1TabItem)
                    {
                        c = Items[i] as C1TabItem;
                    }
                    else
                    {
                        c = GetTabItemFromIndex(i);
                    }
                    if (c != null)
                    {
                        if (c.ActualPinMode == PinMode.Pinned)
                        {
                            pinnedTabCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when a <see cref="C1TabItem" /> is closed.
        /// </summary>
        public event EventHandler<SourcedEventArgs> TabItemClosed;

        /// <summary>
        /// Occurs when a <see cref="C1TabItem" /> is closing.
        /// </summary>
        public event EventHandler<CancelSourceEventArgs> TabItemClosing;

        // Returns the list that closing may modify. Items is used when there is no ItemsSource. An
        // ItemsSource qualifies only as an IList that raises collection changes and is neither
        // fixed-size nor read-only: an ObservableCollection qualifies, while an array (fixed size)
        // or a List (no change notification) gives null. UpdateSourceCollection false always gives
        // null.
        internal IList GetUpdatableSourceCollection()
        {
            if (!UpdateSourceCollection)
            {
                return null;
            }
            if (ItemsSource == null)
            {
                return Items;
            }
            IList currentCollection = ItemsSource as IList;
            if (currentCollection == null)
            {
                return null;
            }
            if (!(currentCollection is INotifyCollectionChanged))
            {
                return null;
            }
            if (currentCollection.IsFixedSize || currentCollection.IsReadOnly)
            {
                return null;
            }
            return currentCollection;
        }

        // Walks down a chain of nested ContentControls, clearing each level's content from the
        // innermost out, so the visuals of a removed tab are detached.
        internal void ReleaseContent(ContentControl current)
        {
            if (current.Content != null)
            {
                ContentControl innerContentControl = current.Content as ContentControl;
                if (innerContentControl != null)
                {
                    if (innerContentControl != null && innerContentControl.Content != null)
                    {
                        ReleaseContent(innerContentControl);
                        innerContentControl.Content = null;
                    }
                }
                current.Content = null;
            }
        }

        // Ignores unranked or non-closable tabs. Moves focus to the left neighbour when the
        // selected last tab closes, and raises TabItemClosing, which can cancel. The item is then
        // removed from an updatable source or, failing that, only unranked, and TabItemClosed
        // follows.
        internal virtual void OnTabItemClosing(int index)
        {
            if (tabRanking.RankFromIndex(index) == -1)
            {
                return;
            }
            C1TabItem tempItem = GetTabItemFromIndex(index);
            if (tempItem != null)
            {
                if (!tempItem.CanUserClose)
                {
                    return;
                }
            }

            // Closing the selected last tab first moves focus to the tab on its left, before the
            // tab disappears.
            if ((index == Items.Count - 1) && (index > 0))
            {
                if (tempItem != null && tempItem.IsSelected)
                {
                    C1TabItem neighbour = GetTabItemFromIndex(index - 1);
                    if (neighbour != null)
                    {
                        neighbour.Focus();
                    }
                }
            }

            UpdateCloseButtons();
            
            CancelSourceEventArgs tcea = new CancelSourceEventArgs()
            {
                Cancel = false,
                Source = tempItem
            };
            if (TabItemClosing != null)
            {
                TabItemClosing(this, tcea);
            }

            if (tcea.Cancel == false)
            {
                IList observable = GetUpdatableSourceCollection();
                if (observable != null)
                {
                    // The item is read before RemoveAt so that its content can be released after
                    // removal.
                    object removedItem = observable[index];
                    observable.RemoveAt(index);
                    ContentControl removedContentControl = removedItem as ContentControl;
                    if (removedContentControl != null)
                    {
                        ReleaseContent(removedContentControl);
                    }
                    if (TabItemClosed == null)
                    {
                        tempItem = null;
                    }
                }
                else
                {
                    // Without an updatable source the item stays in the collection and is only
                    // unranked, so the menu and panel are refreshed here.
                    RemoveVirtualItem(index);
                    RebuildTabStripMenu();
                    _elementTabPanel.InvalidateMeasure();
                }

                if (TabItemClosed != null)
                {
                    TabItemClosed(this, new SourcedEventArgs() { Source = tempItem });
                    _elementTabPanel.InvalidateMeasure();
                }
            }
        }
        #endregion Private Methods

        /// <summary>
        /// Identifies the <see cref="ContentTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateSelectorProperty = DependencyProperty.Register("ContentTemplateSelector", typeof(DataTemplateSelector), typeof(C1TabControl), new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets or sets the template selector that is used to determine to which template to apply to the <see cref="C1TabItem.Content"/> property value 
        /// of the current <see cref="C1TabControl"/> instance.
        /// </summary>
        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }
    }
}

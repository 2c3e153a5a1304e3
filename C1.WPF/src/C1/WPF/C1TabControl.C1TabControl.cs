/*
 * Sets up the tab control's default style and keyboard behaviour, wires its life-cycle events, and
 * holds the handlers that keep selection, tab-strip visibility and visual state in step. The
 * static constructor overrides metadata for the type, and the instance constructor subscribes to
 * Loaded, IsEnabledChanged, mouse-up, LayoutUpdated and the items view's CurrentChanged. A change
 * of current item in the view is pushed into the matching container's IsSelected. Once the
 * selected-content presenter is loaded, each layout pass queues UpdateContentControl on the
 * dispatcher. FindNextEnabledTab walks display ranks cyclically to find the next tab that can be
 * selected.
 */
using C1.Util.Licensing;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace C1.WPF
{
    public partial class C1TabControl
    {

        #region Ctors and Object overrides

        static C1TabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1TabControl), new FrameworkPropertyMetadata(typeof(C1TabControl)));
            // Contained keeps arrow-key focus movement inside the control instead of letting it
            // move out to neighbouring elements.
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(C1TabControl), new FrameworkPropertyMetadata(KeyboardNavigationMode.Contained));
            // The control itself never takes Tab focus, so keyboard focus lands on its tab items
            // and content instead.
            Control.IsTabStopProperty.OverrideMetadata(typeof(C1TabControl), new FrameworkPropertyMetadata(false));
        }

        public C1TabControl()
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(OnIsEnabledChanged);

            Initialize();
        }

        private void Initialize()
        {
            C1.Util.Licensing.LicenseHelper.License(typeof(C1TabControl), this);
            this.IsTabStop = false;
            this.MouseLeftButtonUp += C1TabControl_MouseLeftButtonUp;
            this.LayoutUpdated += C1TabControl_LayoutUpdated;
            // When the items view's current item moves, the selection follows it through
            // Items_CurrentChanged.
            Items.CurrentChanged += Items_CurrentChanged;
            Loaded += OnControlLoad;
        }

        private void Items_CurrentChanged(object sender, EventArgs e)
        {
            C1TabItem newContainer = GetTabItemFromItem(Items.CurrentItem);
            // A current item with no container, such as one not yet generated or a view positioned
            // before the first item, clears the selection rather than leaving a stale tab
            // selected.
            if (newContainer == null)
            {
                SelectedIndex = -1;
            }
            else
            {
                newContainer.IsSelected = true;
            }
        }

        private void OnControlLoad(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateTabVisibilityAndButtonState();
        }

        private void C1TabControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (IsLoaded)
            {
                if (_elementSelectedItemContent != null)
                {
                    if (_elementSelectedItemContent.IsLoaded)
                    {
                        // Queued on the dispatcher rather than run inline, so the content refresh
                        // happens after the current layout pass and does not change content in the
                        // middle of it.
                        Dispatcher.BeginInvoke(new Action(UpdateContentControl));
                    }
                }
            }
        }
        #endregion Ctors and Object overrides

        /// <summary>
        /// n is a rank, not an item index, and direction is +1 or -1; at most RankedCount steps are
        /// tried, wrapping at both ends. For example, with 4 ranks, n = 3 and direction +1, the
        /// first rank tried is 0. A null return means either that no rank holds a selectable tab or
        /// that the rank tried has no generated container.
        /// </summary>
        internal object FindNextEnabledTab(int n, int direction)
        {
            int tempIndex = n;
            for (int i = 0; i < tabRanking.RankedCount; i++)
            {
                tempIndex += direction;
                if (tempIndex >= tabRanking.RankedCount)
                {
                    tempIndex = 0;
                }
                else if (tempIndex < 0)
                {
                    tempIndex = tabRanking.RankedCount - 1;
                }
                int index = tabRanking.IndexFromRank(tempIndex);
                C1TabItem item = GetTabItemFromIndex(index);
                if (item is null || item.CanBeSelected)
                {
                    return item;
                }
            }

            return null;
        }

        #region Private Methods

        private void OnTabStripPlacementChanged(Dock oldValue)
        {
            UpdateVisualState();
        }

        internal virtual Dock ActualTabStripPlacement
        {
            get
            {
                return TabStripPlacement;
            }
        }

        internal virtual void UpdateVisualState()
        {
            VisualStateHelper.GoToState(this, ActualTabStripPlacement.ToString() + "TabStripPlacement", true);

            if (_elementTabPanel == null)
            {
                return;
            }

            foreach (object child in _elementTabPanel.Children)
            {
                C1TabItem ti = child as C1TabItem;
                if (ti != null)
                {
                    ti.UpdateVisualState();
                }
            }
        }
        #endregion Private Methods

        #region ShowSingleTabProperty
        private void OnShowSingleTabChanged(bool oldValue)
        {
            UpdateTabVisibilityAndButtonState();
        }

        private void UpdateTabVisibilityAndButtonState()
        {
            if (IsLoaded)
            {
                // Tabs are shown when ShowSingleTab is set or there is more than one item; with
                // one item and ShowSingleTab false the strip is hidden. Before Loaded nothing
                // changes, and OnControlLoad applies the rule once loading is done.
                ShowTabs = ShowSingleTab || Items.Count > 1;
            }
        }
        #endregion ShowSingleTabProperty

        #region ItemContainerStyleProperty
        private void OnItemContainerStyleChanged(Style oldValue)
        {
            if (_elementTabPanel == null)
            {
                return;
            }
            foreach (C1TabItem tabContainer in _elementTabPanel.Children)
            {
                // ApplyItemContainerStyle only replaces styles that were never set locally or that
                // it applied itself, so a style a user set on a tab is kept.
                ApplyItemContainerStyle(tabContainer);
            }
        }
        #endregion ItemContainerStyleProperty
    }
}

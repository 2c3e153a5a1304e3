/*
 * Binds the control to the parts of its template. Each part has a field and a constant template
 * name. OnApplyTemplate first detaches every handler and cleared state from the previous parts,
 * then looks up each part, initialises the ones that were found, and gathers the names of missing
 * required parts in failedElements. If anything is missing, _isLoaded is reset to false and,
 * outside design mode, an InvalidOperationException is thrown when a template is set. Otherwise
 * shape and common visual states are applied and OnChildMeasure brings selection, content, menu,
 * close buttons and paging buttons in line with the new parts. _isLoaded gates UpdateCloseButtons,
 * which uses the close-button part directly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
    public partial class C1TabControl
    {
        /// <summary>
        /// True only while the last template apply found every required part; set before the
        /// lookups and reset when any of them fail.
        /// </summary>
        internal bool _isLoaded;
        internal C1TabPanel _elementTabPanel;
        internal const string TabPanelElementName = "TabPanel";
        internal Button _elementCloseButton;
        internal const string CloseButtonElementName = "CloseButton";
        internal ContentPresenter _elementSelectedItemContent;
        internal const string SelectedItemContentElementName = "SelectedItemContent";
        internal ButtonBase _elementPreviousButton;
        internal const string PreviousButtonElementName = "PreviousButton";
        internal ButtonBase _elementNextButton;
        internal const string NextButtonElementName = "NextButton";
        internal C1Menu _elementMenu;
        internal const string MenuElementName = "Menu";
        internal C1DropDownButton _elementTabStripDropDown;
        internal const string TabStripDropDownElementName = "TabStripDropDown";

        /// <summary>
        /// Must run before the part fields are overwritten, or the old parts would keep their
        /// subscriptions and call back into this control after a template change. The same handler
        /// methods are removed that the Initialize methods added, and delegate equality by target
        /// and method makes each removal match its subscription.
        /// </summary>
        private void RemoveEventHandlersFromParts()
        {
            if (_elementTabStripDropDown != null)
            {
                _elementTabStripDropDown.KeyDown -= OnVerticalTabStripKeyDown;
            }
            if (_elementMenu != null)
            {
                _elementMenu.ItemClick -= new EventHandler<SourcedEventArgs>(OnMenuItemClick);
                _elementMenu.Items.Clear();
            }
            if (_elementCloseButton != null)
            {
                _elementCloseButton.Click -= new RoutedEventHandler(OnCloseButtonClick);
            }
            if (_elementNextButton != null)
            {
                _elementNextButton.Click -= new RoutedEventHandler(OnNextButtonClick);
            }
            if (_elementPreviousButton != null)
            {
                _elementPreviousButton.Click -= new RoutedEventHandler(OnPreviousButtonClick);
            }
            if (_elementTabPanel != null)
            {
                // The old panel stops hosting generated containers and gives up its children, so
                // the containers can be hosted by the new template's panel.
                _elementTabPanel.IsItemsHost = false;
                _elementTabPanel.Children.Clear();
                _elementTabPanel.LayoutChanged -= new EventHandler(Tabpanel_BringRankIntoView);
            }
            if (_elementSelectedItemContent != null)
            {
                // Clearing the old presenter releases the selected content, which in WPF can have
                // only one visual parent, so the new template can show it.
                _elementSelectedItemContent.Content = null;
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.FrameworkElement.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element
        /// displays in an application.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate")]
        public override void OnApplyTemplate()
        {
            RemoveEventHandlersFromParts();
            // Starts empty; each missing required part adds to it through the ref parameter of
            // GetTemplateChild.
            string failedElements = string.Empty;
            base.OnApplyTemplate();

            _isLoaded = true;
            // Each part is looked up and, when found, initialised; a null field afterwards means
            // the template lacks that part.
            _elementTabPanel = GetTemplateChild<C1TabPanel>(TabPanelElementName, true, ref failedElements);
            if (_elementTabPanel != null)
            {
                InitializeTabPanelPart();
            }

            _elementCloseButton = GetTemplateChild<Button>(CloseButtonElementName, true, ref failedElements);
            if (_elementCloseButton != null)
            {
                InitializeCloseButtonPart();
            }

            _elementSelectedItemContent = GetTemplateChild<ContentPresenter>(SelectedItemContentElementName, true, ref failedElements);
            if (_elementSelectedItemContent != null)
            {
                InitializeSelectedItemContentPart();
            }

            _elementPreviousButton = GetTemplateChild<ButtonBase>(PreviousButtonElementName, true, ref failedElements);
            if (_elementPreviousButton != null)
            {
                InitializePrevButtonPart();
            }

            _elementNextButton = GetTemplateChild<ButtonBase>(NextButtonElementName, true, ref failedElements);
            if (_elementNextButton != null)
            {
                InitializeNextButtonPart();
            }

            // Menu and drop-down are optional, so a template without them still applies and the
            // code that uses them checks the fields for null.
            _elementMenu = GetTemplateChild<C1Menu>(MenuElementName, false, ref failedElements);
            if (_elementMenu != null)
            {
                InitializeElementMenuMenu();
            }

            _elementTabStripDropDown = GetTemplateChild<C1DropDownButton>(TabStripDropDownElementName, false, ref failedElements);
            if (_elementTabStripDropDown != null)
            {
                InitializeTabStripDropDownPart();
            }

            if (!string.IsNullOrEmpty(failedElements))
            {
                _isLoaded = false;

                // With no template there is nothing to report, so the method returns quietly with
                // _isLoaded false.
                if (Template == null)
                {
                    return;
                }
                // In design mode a broken template does not throw, so a designer can still render
                // the control.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1TabControl.\nDetails: {0}", failedElements));
                }
            }
            else
            {
                // Transitions are off because this is the initial state for the new template, not
                // a user-visible change.
                ChangeVisualStateShape(false);
                ChangeVisualStateCommon(false);
                // Brings selection, content, menu, close buttons and paging buttons in line with
                // the freshly bound parts.
                OnChildMeasure();
            }
        }
    }
}

/*
 * Implements an items control that shows the current selection in an editable header and lists the
 * items in a drop-down, with single or multiple selection, prefix auto-completion and substring
 * filtering. SelectedItem is the hub: setting Text, SelectedIndex or SelectedValue, or clicking an
 * item, ends in SelectedItem. Its change handler then derives the index, text and value under the
 * _setting guard, so the sibling handlers do not loop back. Header keystrokes go through the
 * TextEdited handlers, which search items by their converter text via DoCircularSearch. In
 * Contains mode those handlers swap the item list for a filtered one and later restore it from the
 * _tempItems snapshot. The template parts must be wired in OnApplyTemplate before the header,
 * drop-down and scroll logic can act, and most paths return early while _elementComboHeader is
 * null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Provides a selectable combo box.
    /// </summary>
    /// <seealso cref="ItemsControl" />
    [TemplatePart(Name = C1ComboBox.ComboHeaderElementName, Type = typeof(C1TextEditableContentControl))]
    [TemplatePart(Name = C1ComboBox.ScrollViewerElementName, Type = typeof(ScrollViewer))]
    [TemplatePart(Name = C1ComboBox.DropDownElementName, Type = typeof(C1DropDown))]
    [TemplatePart(Name = C1ComboBox.HeaderClickInterceptorElementName, Type = typeof(FrameworkElement))]
    [TemplateVisualState(Name = "Open", GroupName = "DropDownOpenStates")]
    [TemplateVisualState(Name = "Closed", GroupName = "DropDownOpenStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(C1ComboBoxItem))]
    [StyleTypedProperty(Property = "ScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
    [StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
    [LicenseProvider()]
    public class C1ComboBox : ItemsControl
    {
        // Container of the selected item whose content UpdateSwappedOut hid while the drop-down
        // was closed. Each UpdateSwappedOut call first gives that content back and clears this
        // reference, then picks a new container.
        private C1ComboBoxItem SwappedOutItem;

        // Index of the item that shows keyboard focus visuals in multiple selection mode. Arrow
        // keys in C1ComboBox_PreviewKeyDown move it, Return or Space toggles that item, and it
        // goes back to -1 on every drop-down open or close.
        private int _currentFocusedIndex = -1;
        // Index requested through SelectedIndex before the list had that many items.
        // OnSelectedIndexChanged parks it here and OnItemsChanged applies it once Items.Count
        // exceeds it; -1 means nothing is pending.
        private int _desiredIndex = -1;
        // True while UpdateSwappedOut writes the header content, so header_Filter ignores the
        // resulting text edits instead of filtering the list.
        private bool _isHeaderUpdate;
        // Records that the selection changed while the drop-down was open, so SelectionCommitted
        // is raised once when the list closes rather than on each change in between.
        private bool _changed;
        // Re-entrancy guard: while true, the text, selected item and selected value handlers
        // return at once. This lets OnSelectedItemChanged and the other handlers set several
        // linked properties without each assignment cascading into the rest.
        private bool _setting;
        private static readonly DependencyProperty DisplayMemberPathShadowProperty;
        private static readonly DependencyProperty ItemTemplateShadowProperty;
        private static readonly DependencyProperty SelectedItemsProperty;
        // Set only while OnTextChanged resolves the selected item from the current text.
        internal bool _isSettingText;
        // Snapshot of the full item list, retaken by OnItemsChanged after each external change;
        // ReloadItems restores it after a Contains filter has shrunk the list.
        private List<object> _tempItems = new List<object>();
        // Reused list of the items that pass the Contains filter when the items come from
        // ItemsSource; it becomes the ItemsSource while the filter is active.
        private List<object> _filterItems = new List<object>();
        private static readonly DependencyProperty ScrollViewerViewportHeightShadowProperty;
        // True while DisplayDDL opens or closes the list for filtering, which tells
        // OnIsDropDownOpenChanged not to restore the full list or refocus the header.
        private bool _displayDDL;
        // While true, OnItemsChanged ignores collection changes, so filtering and restoring do not
        // overwrite the _tempItems snapshot or rerun selection recovery.
        private bool _changeItemsInternal;
        // template
        private const string DefaultDataTrmplateDisplayMemberPath = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""> <ContentPresenter Content=""{0}"" /> </DataTemplate>";
        // Counts edits since the last Delete or Backspace during StartWith auto-completion. A
        // deletion sets it to 0 and suppresses completion for that edit, and the next edit raises
        // it to 1 so completion resumes. The starting value 2 lets completion run from the first
        // keystroke.
        private int lastDelete = 2;
        // Container of the first item left by the Contains filter, drawn in the select-first
        // visual state; Return selects it when nothing else is selected.
        // ClearFilterItemVisualState removes the visual and clears this field.
        private C1ComboBoxItem _filterItem;
        // True during the SelectedItem assignment made by a single-mode item click, so
        // header_Filter does not treat the header text change it causes as typing.
        private bool _itemClick;
        // Bridge through which every item-to-text and text-to-item conversion in this class
        // passes; the public ItemConverter value is stored as its inner converter.
        private ItemConverterBridge _myConverterBridge;
        // Gates for raising the matching public change events. Each static property callback
        // checks its gate only after the internal handler has run, so the internal sync happens
        // either way.
        private bool _throwSelectedItemChanged = true;
        private bool _throwSelectedIndexChanged = true;
        private bool _throwSelectedValueChanged = true;
        private bool _throwIsDropDownOpenChanged = true;
        private bool _throwIsMouseOverChanged = true;
        // Result of the last StartWith auto-complete lookup; when false, Return in the header
        // moves the caret to the end of the typed text.
        private bool isFound;

        /// <summary>
        /// The index value meaning that no item is selected.
        /// </summary>
        internal const int NOTHING_SELECTED_INDEX = -1;

        // Set by OnApplyTemplate and reset there if a required part is missing. The focus, enable
        // and drop-down handlers do nothing while it is false, and a DisplayMemberPath change
        // clears Text only while it is true.
        internal bool _isLoaded;
        // Template parts looked up by name in OnApplyTemplate; the header, the scroll viewer and
        // the drop-down are required, the click interceptor is optional.
        internal C1TextEditableContentControl _elementComboHeader;
        internal const string ComboHeaderElementName = "ComboHeader";
        internal ScrollViewer _elementScrollViewer;
        internal const string ScrollViewerElementName = "ScrollViewer";
        internal C1DropDown _elementDropDown;
        internal const string DropDownElementName = "DropDown";
        internal FrameworkElement _elementHeaderClickInterceptor;
        internal const string HeaderClickInterceptorElementName = "HeaderClickInterceptor";

        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty;
        /// <summary>
        /// Identifies the <see cref="SelectedIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty;
        /// <summary>
        /// Identifies the <see cref="SelectedValuePath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValuePathProperty;
        /// <summary>
        /// Identifies the <see cref="SelectedValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty;
        /// <summary>
        /// Identifies the <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty;
        /// <summary>
        /// Identifies the <see cref="ItemConverter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemConverterProperty;
        /// <summary>
        /// Identifies the <see cref="AutoComplete"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoCompleteProperty;
        /// <summary>
        /// Identifies the <see cref="MaxDropDownItems"/> dependency property.
        /// </summary>
        [Obsolete("Use MaxDropDownHeight")]
        public static readonly DependencyProperty MaxDropDownItemsProperty;
        /// <summary>
        /// Identifies the <see cref="DefaultItemHeight"/> dependency property.
        /// </summary>
        [Obsolete("Use ItemContainerStyle")]
        public static readonly DependencyProperty DefaultItemHeightProperty;
        /// <summary>
        /// Identifies the <see cref="IsEditable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty;
        /// <summary>
        /// Identifies the <see cref="Watermark"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty;
        /// <summary>
        /// Identifies the <see cref="ItemContainerStyle"/> dependency property.
        /// </summary>
        public new static readonly DependencyProperty ItemContainerStyleProperty;
        /// <summary>
        /// Identifies the <see cref="TextAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty;
        /// <summary>
        /// Identifies the <see cref="IsDropDownOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty;
        /// <summary>
        /// Identifies the <see cref="DropDownHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownHeightProperty;
        /// <summary>
        /// Identifies the <see cref="DropDownWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty;
        /// <summary>
        /// Identifies the <see cref="MaxDropDownHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownHeightProperty;
        /// <summary>
        /// Identifies the <see cref="MaxDropDownWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownWidthProperty;
        /// <summary>
        /// Identifies the <see cref="DropDownDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownDirectionProperty;
        /// <summary>
        /// Identifies the <see cref="ScrollBarStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollBarStyleProperty;
        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty;
        /// <summary>
        /// Identifies the <see cref="CaretBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CaretBrushProperty;
        /// <summary>
        /// Identifies the <see cref="Condition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty;
        /// <summary>
        /// Identifies the <see cref="SelectionMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty;
        /// <summary>
        /// Identifies the <see cref="MultipleSelectionSeparator"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MultipleSelectionSeparatorProperty;
        /// <summary>
        /// Identifies the <see cref="FocusCuesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty;
        /// <summary>
        /// Identifies the <see cref="DisabledCuesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty;
        // Lets code force the MouseOver visual state; ChangeVisualStateCommon treats it like
        // IsMouseOver.
        internal static readonly DependencyProperty ForceMouseOverProperty;
        /// <summary>
        /// Identifies the <see cref="IsFocused"/> dependency property.
        /// </summary>
        public new static readonly DependencyProperty IsFocusedProperty;
        /// <summary>
        /// Identifies the <see cref="ValidationDecoratorStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationDecoratorStyleProperty;
        /// <summary>
        /// Identifies the <see cref="MouseOverBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty;
        /// <summary>
        /// Identifies the <see cref="SelectionBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionBackgroundProperty;
        /// <summary>
        /// Identifies the <see cref="SelectionForeground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionForegroundProperty;
        /// <summary>
        /// Identifies the <see cref="SelectedBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedBackgroundProperty;
        /// <summary>
        /// Identifies the <see cref="PressedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty;
        /// <summary>
        /// Identifies the <see cref="FocusBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty;
        /// <summary>
        /// Identifies the <see cref="ButtonBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonBackgroundProperty;
        /// <summary>
        /// Identifies the <see cref="ButtonForeground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonForegroundProperty;

        // Registers every dependency property with its defaults and change callback. The defaults
        // set here are SelectedIndex -1, AutoComplete true, IsEditable false, drop-down height and
        // width NaN, MaxDropDownHeight 226, MaxDropDownWidth infinite, Condition StartWith, single
        // selection and a comma separator.
        static C1ComboBox()
        {
            // Shadow property bound to the inherited DisplayMemberPath, so a change to that path
            // can be observed here. The header template is rebuilt, and once the template has
            // loaded Text is reset to empty.
            DisplayMemberPathShadowProperty = DependencyProperty.Register("DisplayMemberPathShadow", typeof(object), typeof(C1ComboBox), new PropertyMetadata((s, e) =>
            {
                var comboBox = (C1ComboBox)s;
                comboBox.UpdateHeaderTemplate();
                if (comboBox._isLoaded)
                {
                    comboBox.Text = string.Empty;
                }
            }));
            // Same shadow pattern for ItemTemplate, whose change only rebuilds the header
            // template.
            ItemTemplateShadowProperty = DependencyProperty.Register("ItemTemplateShadow", typeof(object), typeof(C1ComboBox), new PropertyMetadata((s, e) =>
            {
                ((C1ComboBox)s).UpdateHeaderTemplate();
            }));
            // Backing store for SelectedItems; its callback moves the CollectionChanged
            // subscription from the old collection to the new one.
            SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(ObservableCollection<object>), typeof(C1ComboBox), new PropertyMetadata(null, OnSelectedItemsChanged));
            // Tracks the scroll viewer's viewport height. If the selected item sat on the last
            // visible row of the old viewport, the scroll is redone on the dispatcher after a
            // resize. With item scrolling, selected index 10 and an old viewport of 5 rows, that
            // row is the last visible one when VerticalOffset is 10 - 5 + 1 = 6.
            ScrollViewerViewportHeightShadowProperty = DependencyProperty.Register("ScrollViewerViewportHeightShadow", typeof(double), typeof(C1ComboBox), new PropertyMetadata((s, e) =>
            {
                var comboBox = (C1ComboBox)s;
                if (comboBox._elementScrollViewer.VerticalOffset == comboBox.SelectedIndex - (double)e.OldValue + 1.0)
                {
                    comboBox.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        comboBox.ScrollSelectedIntoView(comboBox.SelectedIndex);
                    }));
                }
            }));
            SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(C1ComboBox), new PropertyMetadata(OnSelectedItemPropertyChanged));
            SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(C1ComboBox), new PropertyMetadata(-1, OnSelectedIndexPropertyChanged));
            SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(C1ComboBox));
            SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(object), typeof(C1ComboBox), new PropertyMetadata(OnSelectedValuePropertyChanged));
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(C1ComboBox), new PropertyMetadata(OnTextPropertyChanged));
            ItemConverterProperty = DependencyProperty.Register("ItemConverter", typeof(TypeConverter), typeof(C1ComboBox), new PropertyMetadata(OnItemConverterPropertyChanged));
            AutoCompleteProperty = DependencyProperty.Register("AutoComplete", typeof(bool), typeof(C1ComboBox), new PropertyMetadata(true, OnAutoCompletePropertyChanged));
            MaxDropDownItemsProperty = DependencyProperty.Register("MaxDropDownItems", typeof(int), typeof(C1ComboBox), new PropertyMetadata(-99));
            DefaultItemHeightProperty = DependencyProperty.Register("DefaultItemHeight", typeof(double), typeof(C1ComboBox));
            IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(C1ComboBox), new PropertyMetadata(false, OnIsEditablePropertyChanged));
            WatermarkProperty = DependencyProperty.Register("Watermark", typeof(object), typeof(C1ComboBox));
            ItemContainerStyleProperty = DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(C1ComboBox));
            TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(C1ComboBox));
            IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(C1ComboBox), new PropertyMetadata(false, OnIsDropDownOpenPropertyChanged));
            DropDownHeightProperty = DependencyProperty.Register("DropDownHeight", typeof(double), typeof(C1ComboBox), new PropertyMetadata(double.NaN));
            DropDownWidthProperty = DependencyProperty.Register("DropDownWidth", typeof(double), typeof(C1ComboBox), new PropertyMetadata(double.NaN));
            MaxDropDownHeightProperty = DependencyProperty.Register("MaxDropDownHeight", typeof(double), typeof(C1ComboBox), new PropertyMetadata(226.0));
            MaxDropDownWidthProperty = DependencyProperty.Register("MaxDropDownWidth", typeof(double), typeof(C1ComboBox), new PropertyMetadata(double.PositiveInfinity));
            DropDownDirectionProperty = DependencyProperty.Register("DropDownDirection", typeof(DropDownDirection), typeof(C1ComboBox), new PropertyMetadata(DropDownDirection.BelowOrAbove));
            ScrollBarStyleProperty = DependencyProperty.Register("ScrollBarStyle", typeof(Style), typeof(C1ComboBox));
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1ComboBox));
            CaretBrushProperty = DependencyProperty.Register("CaretBrush", typeof(Brush), typeof(C1ComboBox), new PropertyMetadata(OnCaretBrushPropertyChanged));
            ConditionProperty = DependencyProperty.Register("Condition", typeof(Condition), typeof(C1ComboBox), new PropertyMetadata(Condition.StartWith, OnConditionPropertyChanged));
            SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(C1ComboBoxSelectionMode), typeof(C1ComboBox), new PropertyMetadata(C1ComboBoxSelectionMode.Single, OnSelectionModePropertyChanged));
            MultipleSelectionSeparatorProperty = DependencyProperty.Register("MultipleSelectionSeparator", typeof(string), typeof(C1ComboBox), new PropertyMetadata(",", OnMultipleSelectionSeparatorPropertyChanged));
            FocusCuesVisibilityProperty = DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1ComboBox), new PropertyMetadata(Visibility.Visible));
            DisabledCuesVisibilityProperty = DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1ComboBox), new PropertyMetadata(Visibility.Visible));
            ForceMouseOverProperty = DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1ComboBox), new PropertyMetadata(OnForceMouseOverPropertyChanged));
            IsFocusedProperty = DependencyProperty.Register("IsFocused", typeof(bool), typeof(C1ComboBox), new PropertyMetadata(OnIsFocusedPropertyChanged));
            ValidationDecoratorStyleProperty = DependencyProperty.Register("ValidationDecoratorStyle", typeof(Style), typeof(C1ComboBox));
            MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1ComboBox));
            SelectionBackgroundProperty = DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(C1ComboBox));
            SelectionForegroundProperty = DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(C1ComboBox));
            SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1ComboBox));
            PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1ComboBox));
            FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1ComboBox));
            ButtonBackgroundProperty = DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(C1ComboBox));
            ButtonForegroundProperty = DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(C1ComboBox));
            // Points the default style lookup at this type, so the style and template defined for
            // C1ComboBox apply.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ComboBox), new FrameworkPropertyMetadata(typeof(C1ComboBox)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ComboBox"/> class.
        /// </summary>
        public C1ComboBox()
        {
            // Once loaded, the three visual state groups are set without transitions.
            Loaded += (a, b) =>
            {
                ChangeVisualStateDropDownOpen(false);
                ChangeVisualStateCommon(false);
                ChangeVisualStateFocus(false);
            };
            // Every enable change refreshes the Normal, MouseOver or Disabled state with
            // transitions.
            IsEnabledChanged += (s, a) =>
            {
                ChangeVisualStateCommon(true);
            };
            // These two handlers only keep the IsFocused property up to date, which drives the
            // focus visual state; SetCustomDefaultValues adds more focus handlers.
            GotFocus += C1Control_GotFocus;
            LostFocus += C1Control_LostFocus;
            SetCustomDefaultValues();
        }

        /// <summary>
        /// Builds the visual tree for the control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each part lookup appends to errors when a required part is missing or has the wrong
            // type. The parts that are found are initialized at once, before the errors are
            // checked.
            string errors = string.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;

            _elementComboHeader = GetTemplateChild<C1TextEditableContentControl>(ComboHeaderElementName, true, ref errors);
            if (_elementComboHeader != null)
            {
                InitializeComboHeaderPart();
            }
            _elementScrollViewer = GetTemplateChild<ScrollViewer>(ScrollViewerElementName, true, ref errors);
            if (_elementScrollViewer != null)
            {
                InitializeScrollViewerPart();
            }
            _elementDropDown = GetTemplateChild<C1DropDown>(DropDownElementName, true, ref errors);
            if (_elementDropDown != null)
            {
                InitializeDropDownPart();
            }
            _elementHeaderClickInterceptor = GetTemplateChild<FrameworkElement>(HeaderClickInterceptorElementName, false, ref errors);
            if (_elementHeaderClickInterceptor != null)
            {
                InitializeHeaderClickInterceptorPart();
            }

            // Any error marks the control as not loaded. Without a template it returns quietly, in
            // design mode the failure is tolerated, and at run time an exception carries the
            // collected details.
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (Template == null)
                {
                    return;
                }
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ComboBox.\nDetails: {0}", errors));
                }
            }
            else
            {
                // Only a complete template gets its initial visual states and the header wiring of
                // OnAfterApplyTemplate.
                ChangeVisualStateDropDownOpen(false);
                ChangeVisualStateCommon(false);
                ChangeVisualStateFocus(false);
                OnAfterApplyTemplate();
            }
        }

        // Hides the base lookup to add type checking: VerifyTemplateChild records problems in
        // errors, and the cast returns null when the element is missing or of another type.
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            var child = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        // IsMouseOver is a framework property with no callback registered here, so its changes are
        // routed by hand to the handler that raises IsMouseOverChanged and updates the visual
        // state.
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsMouseOverProperty)
            {
                OnIsMouseOverPropertyChanged(this, e);
            }
        }

        // Maps IsDropDownOpen to the Open or Closed state of the DropDownOpenStates group.
        protected void ChangeVisualStateDropDownOpen(bool useTransitions)
        {
            if (IsDropDownOpen)
            {
                VisualStateHelper.GoToState(this, "Open", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Closed", useTransitions);
            }
        }

        // Disabled wins over everything. Otherwise MouseOver shows when the pointer is over the
        // control or ForceMouseOver is set, and Normal in all other cases.
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (IsEnabled)
            {
                if (IsMouseOver || ForceMouseOver)
                {
                    VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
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

        // Reads this class's own IsFocused, which hides the framework property and is set by the
        // GotFocus and LostFocus handlers.
        protected void ChangeVisualStateFocus(bool useTransitions)
        {
            if (IsFocused)
            {
                VisualStateHelper.GoToState(this, "Focused", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
            }
        }

        // Chooses a validation state from the control's Validation errors and its focus; called on
        // load, on focus changes and after each SelectedIndex change.
        private void ChangeValidationErrorState()
        {
            if (Validation.GetErrors(this).Count > 0)
            {
                if (IsFocused)
                {
                    VisualStateHelper.GoToState(this, "C1ComboBoxInvalidFocused", false);
                }
                else
                {
                    VisualStateHelper.GoToState(this, "C1ComboBoxInvalidUnfocused", false);
                }
            }
            else
            {
                VisualStateHelper.GoToState(this, "Valid", false);
            }
        }

        private void C1Control_LostFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = false;
        }

        private void C1Control_GotFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = true;
        }

        // Wires everything the control needs apart from its template. Order matters:
        // _myConverterBridge must exist before ItemConverter is set, because the ItemConverter
        // callback stores the new value as that bridge's inner converter.
        private void SetCustomDefaultValues()
        {
            C1.Util.Licensing.LicenseHelper.License(typeof(C1ComboBox), this);
            
            // Bindings to the inherited DisplayMemberPath and ItemTemplate let the shadow
            // properties' callbacks react to their changes.
            SetBinding(DisplayMemberPathShadowProperty, new Binding().From(this, x => x.DisplayMemberPath, null));
            SetBinding(ItemTemplateShadowProperty, new Binding().From(this, x => x.ItemTemplate, null));
            _myConverterBridge = new ItemConverterBridge(this);
            ItemConverter = new ItemConverterBridge(this);

            GotFocus += OnGotFocus;
            LostFocus += OnLostFocus;
            IsEnabledChanged += OnIsEnabledChanged;
            // Keeps the drop-down at least as wide as the control whenever the control is resized.
            SizeChanged += (a, b) =>
            {
                UpdateMinDropDownWidth();
            };
            // Try to reload template after control element created.
            Loaded += (a, b) =>
            {
                // On load, the inner drop-down's open state, the header template and the
                // validation state are synced from the control's properties.
                if (_elementDropDown != null)
                {
                    _elementDropDown.IsDropDownOpen = IsDropDownOpen;
                }

                UpdateHeaderTemplate();
                ChangeValidationErrorState();
            };

            // Preview handlers run before the header's own key handling; they drive item focus and
            // toggling in multiple selection mode.
            PreviewKeyDown += C1ComboBox_PreviewKeyDown;
            PreviewKeyUp += C1ComboBox_PreviewKeyUp;
            DataContextChanged += OnDataContextChanged;
        }

        // When the data context becomes null and any selection property is bound, each of them is
        // reset to its default while keeping its binding. This runs under _setting so the resets
        // do not trigger one another, and the header is refreshed afterwards.
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Context is the last step of unresolved binding resolving. Fallback must be placed in handler.
            if (DataContext == null && IsNeedClearProperty(SelectedItemProperty, SelectedValueProperty, SelectedIndexProperty, TextProperty))
            {
                // The guard is saved and restored rather than forced to false, so a call nested
                // inside another guarded update leaves the outer one intact.
                var flag = _setting;
                _setting = true;
                ClearValueProperty(SelectedItemProperty);
                ClearValueProperty(SelectedValueProperty);
                ClearValueProperty(SelectedIndexProperty);
                ClearValueProperty(TextProperty);
                UpdateSwappedOut();
                _setting = flag;
            }
        }

        /// <summary>
        /// Determines if any of the properties are bound.
        /// </summary>
        private bool IsNeedClearProperty(params DependencyProperty[] properties)
        {
            // Returns true as soon as one property has a binding; with no properties it returns
            // false.
            var isBound = false;
            foreach (var prop in properties)
            {
                if (BindingOperations.GetBinding(this, prop) != null)
                {
                    isBound = true;
                    break;
                }
            }
            return isBound;
        }

        // Clears the local value only when it differs from the registered default. It then
        // re-attaches the binding that ClearValue removed, so the property stays bound.
        private void ClearValueProperty(DependencyProperty dp)
        {
            if (GetValue(dp) != dp.DefaultMetadata.DefaultValue)
            {
                var prop = BindingOperations.GetBinding(this, dp);
                ClearValue(dp);
                if (prop != null)
                {
                    BindingOperations.SetBinding(this, dp, prop);
                }
            }
        }

        // In multiple selection mode with the list open, releasing Return or Space toggles the
        // focused item. Escape closes the list, and so does F4 unless Alt is held.
        private void C1ComboBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (IsDropDownOpen)
            {
                if (SelectionMode == C1ComboBoxSelectionMode.Multiple)
                {
                    switch (e.Key)
                    {
                        case Key.Return:
                        case Key.Space:
                            ToggleFocusedItem();
                            break;
                        case Key.F4:
                            if (!KeyboardUtil.Alt)
                            {
                                IsDropDownOpen = false;
                                e.Handled = true;
                            }
                            break;
                        case Key.Escape:
                            IsDropDownOpen = false;
                            e.Handled = true;
                            break;
                    }
                }
            }
        }

        // In multiple selection mode with the list open, navigation keys move the focus highlight
        // from _currentFocusedIndex instead of changing SelectedIndex. The new item gets the focus
        // visual, the old one loses it, and the new index is scrolled into view. The key is marked
        // handled whenever MoveListBox accepted it.
        private void C1ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int i;
            if (IsDropDownOpen && SelectionMode == C1ComboBoxSelectionMode.Multiple && MoveListBox(e.Key, _currentFocusedIndex, out i))
            {
                // newIndex starts out as SelectedIndex inside MoveListBox, so -1 here means the
                // key produced no target and no highlight moves.
                if (i != -1)
                {
                    var item = ComboBoxItemFromItem(Items[i]);
                    if (item != null)
                    {
                        item.ApplyFocusVisualState(true, true);
                    }

                    if (_currentFocusedIndex != -1)
                    {
                        var oldItem = ComboBoxItemFromItem(Items[_currentFocusedIndex]);
                        if (oldItem != null)
                        {
                            oldItem.ApplyFocusVisualState(false, true);
                        }
                    }

                    _currentFocusedIndex = i;
                    ScrollSelectedIntoView(_currentFocusedIndex);
                }
                e.Handled = true;
            }
        }

        // Sets the inner drop-down's minimum width to the control's current ActualWidth.
        private void UpdateMinDropDownWidth()
        {
            if (_elementDropDown != null)
            {
                // will update min size of internal dropdown
                _elementDropDown.SetValue(C1DropDownButton.MinDropDownWidthProperty, ActualWidth);
            }
        }

        // When focus lands on the control itself, it is handed to the header. The header becomes
        // the tab stop and the control stops being one until the header loses focus to something
        // outside. The LostFocus handler is removed before it is added, so repeated focus does not
        // subscribe it twice, and focus caused by an item click clears the pending commit flag.
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (_isLoaded && e.OriginalSource == this)
            {
                if (_itemClick)
                {
                    _changed = false;
                }
                _elementComboHeader.LostFocus -= _elementComboHeader_LostFocus;
                _elementComboHeader.LostFocus += _elementComboHeader_LostFocus;
                _elementComboHeader.IsTabStop = true;
                _elementComboHeader.Focus();
                IsTabStop = false;
            }
            ChangeValidationErrorState();
        }

        // Closes the drop-down only when the element that now holds logical focus lies outside
        // this control, so focus moving into the list keeps it open.
        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                var logicalFocusedElement = _elementComboHeader.C1GetLogicalFocusedElement();
                if (!this.IsVisualOrLogicalParentOf(logicalFocusedElement))
                {
                    IsDropDownOpen = false;
                }
            }
            ChangeValidationErrorState();
        }

        // After focus has left for an element outside, the control becomes the tab stop again. The
        // swap is queued on the dispatcher instead of being done inside the focus event.
        private void _elementComboHeader_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_isLoaded && !this.IsVisualOrLogicalParentOf(_elementComboHeader.C1GetLogicalFocusedElement()))
            {
                this.C1BeginInvoke(new Action(() =>
                {
                    _elementComboHeader.IsTabStop = false;
                    IsTabStop = true;
                }));
            }
        }

        // Runs only after a complete template: it gives the header the converter bridge, syncs the
        // header content and template, and copies the caret brush. Without an ItemTemplate, the
        // DisplayMemberPath default replaces the template UpdateHeaderTemplate picked, and that
        // default may be null.
        private void OnAfterApplyTemplate()
        {
            _elementComboHeader.ContentConverter = _myConverterBridge;

            UpdateSwappedOut();
            UpdateHeaderTemplate();
            if (ItemTemplate == null)
            {
                _elementComboHeader.ContentTemplate = GetDefaultDataTemplate();
            }
            OnCaretBrushChanged(CaretBrush);
        }

        // Gives the header its own copy of CaretBrush rather than the same instance; the old value
        // passed in is not used.
        private void OnCaretBrushChanged(Brush oldValue)
        {
            if (_elementComboHeader != null)
            {
                _elementComboHeader.CaretBrush = CloneBrush(CaretBrush);
            }
        }

        // Copies solid and gradient brushes property by property, including each gradient stop's
        // offset and color; the transforms are shared, not copied. A null source returns null, and
        // a brush that is neither solid nor gradient also returns null.
        private static Brush CloneBrush(Brush source)
        {
            Brush result = null;
            if (source != null)
            {
                if (source is SolidColorBrush)
                {
                    result = new SolidColorBrush((source as SolidColorBrush).Color);
                }
                else if (source is GradientBrush)
                {
                    var current = source as GradientBrush;
                    if (source is LinearGradientBrush)
                    {
                        var linear = source as LinearGradientBrush;
                        result = new LinearGradientBrush()
                        {
                            StartPoint = linear.StartPoint,
                            EndPoint = linear.EndPoint
                        };
                    }
                    else
                    {
                        var radial = source as RadialGradientBrush;
                        result = new RadialGradientBrush()
                        {
                            Center = radial.Center,
                            GradientOrigin = radial.GradientOrigin,
                            RadiusX = radial.RadiusX,
                            RadiusY = radial.RadiusY
                        };
                    }

                    // Properties common to linear and radial gradients are copied after the
                    // type-specific ones.
                    var cloned = result as GradientBrush;
                    cloned.ColorInterpolationMode = current.ColorInterpolationMode;
                    cloned.MappingMode = current.MappingMode;
                    cloned.RelativeTransform = current.RelativeTransform;
                    cloned.SpreadMethod = current.SpreadMethod;
                    cloned.Transform = current.Transform;

                    foreach (var stop in current.GradientStops)
                    {
                        cloned.GradientStops.Add(new GradientStop()
                        {
                            Offset = stop.Offset,
                            Color = stop.Color
                        });
                    }
                }
            }

            return result;
        }

        // A click that no child handled takes focus for the control, which OnGotFocus passes on to
        // the header; the event is marked handled so it stops bubbling.
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            if (e.Handled)
            {
                return;
            }

            e.Handled = true;

            Focus();
        }
        
        // AutoClose lets the drop-down close itself, and its open-state changes are mirrored back
        // into IsDropDownOpen.
        private void InitializeDropDownPart()
        {
            _elementDropDown.AutoClose = true;
            _elementDropDown.IsDropDownOpenChanged += dropdown_IsDropDownOpenChanged;
            UpdateMinDropDownWidth();
        }

        // The header is not a tab stop until the control gets focus. Alt+Up and Alt+Down arrive as
        // system keys and toggle the drop-down, and repeats are ignored so a held key toggles only
        // once.
        private void InitializeComboHeaderPart()
        {
            _elementComboHeader.IsTabStop = false;
            _elementComboHeader.suppressContentSync = true;

            _elementComboHeader.TextBoxKeyDown += header_TextBoxKeyDown;
            _elementComboHeader.TextBoxKeyUp += header_TextBoxKeyUp;
            _elementComboHeader.PreviewKeyDown += (s, e) =>
            {
                if (e.IsRepeat)
                {
                    return;
                }

                var key = e.SystemKey;

                if (key == Key.Up || key == Key.Down)
                {
                    if (KeyboardUtil.Alt)
                    {
                        IsDropDownOpen = !IsDropDownOpen;
                        e.Handled = true;
                    }
                }
            };

            _elementComboHeader.BindInputMethodProperties(this);

            // The two TextEdited handlers run in subscription order: auto-completion first, then
            // Contains filtering.
            _elementComboHeader.TextEdited += header_AutoComplete;
            _elementComboHeader.TextEdited += header_Filter;
            _elementComboHeader.EditCompleted += header_EditCompleted;
            _elementComboHeader.EditCanceled += header_EditCanceled;

            _elementComboHeader.ValidateInput += header_IsValidInput;

            _elementComboHeader.SetBinding(C1TextEditableContentControl.WatermarkProperty, new Binding().From(this, x => x.Watermark, null));
            UpdateIsReadOnly();
        }

        // A click on the interceptor toggles the drop-down; UpdateHeaderClickInterceptor decides
        // whether it receives clicks at all.
        private void InitializeHeaderClickInterceptorPart()
        {
            UpdateHeaderClickInterceptor();
            _elementHeaderClickInterceptor.MouseLeftButtonDown += (a, b) =>
            {
                IsDropDownOpen = !IsDropDownOpen;
            };
        }

        // The interceptor takes hit tests only when the header can be neither typed into nor
        // auto-completed, so then a click anywhere on the header opens or closes the list.
        private void UpdateHeaderClickInterceptor()
        {
            if (_elementHeaderClickInterceptor == null)
            {
                return;
            }
            var useClickInerceptor = !AutoComplete && !IsEditable;
            _elementHeaderClickInterceptor.IsHitTestVisible = useClickInerceptor;
        }

        // The scroll helper routes wheel input to C1ComboBox_MouseWheel. The viewport height
        // binding feeds the shadow property that keeps the selected row visible after a resize.
        private void InitializeScrollViewerPart()
        {
            _elementScrollViewer.IsTabStop = false;
            new C1ScrollHelper(_elementScrollViewer, enableMouseWheel: true, enableDragScrolling: false, enableWheelOverride: false).ScrollDelta += C1ComboBox_MouseWheel;
            SetBinding(ScrollViewerViewportHeightShadowProperty, new Binding().From(_elementScrollViewer, x => x.ViewportHeight, null));
        }

        // Scrolls by one sixth of the wheel delta, clamped between 0 and ScrollableHeight. A delta
        // of 120 at offset 3 gives 3 - 20 = -17, clamped to 0; a negative delta scrolls down.
        private void C1ComboBox_MouseWheel(object sender, C1ScrollDeltaEventArgs e)
        {
            double num1 = e.DeltaScroll / 6.0;
            double num2 = _elementScrollViewer.VerticalOffset - num1;
            if (num2 > _elementScrollViewer.ScrollableHeight)
            {
                num2 = _elementScrollViewer.ScrollableHeight;
            }
            else if (num2 < 0.0)
            {
                num2 = 0.0;
            }
            _elementScrollViewer.ScrollToVerticalOffset(num2);
            e.Handled = true;
        }

        /// <summary>
        /// Handles text header validation (typing values).
        /// </summary>
        private void header_IsValidInput(object sender, ValidateInputEventArgs e)
        {
            // Multiple selection accepts any input, and so does an empty input during an internal
            // update.
            if (SelectionMode == C1ComboBoxSelectionMode.Multiple || (string.IsNullOrEmpty(e.Input) && _setting))
            {
                e.IsValidInput = true;
                return;
            }

            // A non-editable header, or any header in Contains mode, accepts only text that
            // exactly names an item. The search ignores case unless IsTextSearchCaseSensitive is
            // set, but the final comparison is ordinal, so typing apple against an item shown as
            // Apple is rejected. While the list is open, the search also moves SelectedIndex to
            // the match.
            if (!IsEditable || (Condition == Condition.Contains))
            {
                string text;
                var found = FindString(e.Input, true, false, out text);
                e.IsValidInput = e.Input == text && found;

                // When ItemStringFormat shapes the header of a non-editable, untemplated combo,
                // any input is accepted whatever the search found.
                if (ItemStringFormat != null && (!IsEditable && ItemTemplate == null))
                {
                    e.IsValidInput = true;
                    return;
                }
            }
            else
            {
                // Editable StartWith headers defer to the public ValidateInput event; with no
                // subscriber, the event args keep their incoming value.
                if (ValidateInput != null)
                {
                    ValidateInput(this, e);
                }
            }
        }

        // Writes the edit box text back into Text under _setting, so the selection is not resolved
        // again. This is skipped when the header shows a formatted string.
        private void header_EditCanceled(object sender, EventArgs e)
        {
            _setting = true;
            if (ItemStringFormat == null || IsEditable || ItemTemplate != null)
            {
                Text = _elementComboHeader.EditTextBox.Text;
            }
            _setting = false;
        }

        // Commits the typed text through SetTextInput without prefix matching, then raises
        // EditCompleted.
        private void header_EditCompleted(object sender, EventArgs e)
        {
            SetTextInput(Text, _elementComboHeader.EditTextBox.Text, false);
            OnEditCompleted();
        }

        // Mirrors the inner drop-down's open state into IsDropDownOpen. OnIsDropDownOpenChanged
        // writes it back, and setting an equal value raises no further change.
        private void dropdown_IsDropDownOpenChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            IsDropDownOpen = _elementDropDown.IsDropDownOpen;
        }

        // Click handler attached to every container. The data item comes from cachedContent when
        // the container was generated for it, otherwise it is the container itself. Single mode
        // selects the item, closes the list and raises EditCompleted; multiple mode toggles the
        // item in SelectedItems and keeps the list open.
        private void handle_ItemClick(object sender, MouseButtonEventArgs e)
        {
            ClearFilterItemVisualState();

            var senderItem = (C1ComboBoxItem)sender;
            var origin = senderItem.cachedContent ?? senderItem;
            if (SelectionMode == C1ComboBoxSelectionMode.Single)
            {
                // _itemClick brackets the assignment so header_Filter ignores the header text
                // change it causes.
                _itemClick = true;
                SelectedItem = origin;
                _itemClick = false;
                IsDropDownOpen = false;
                OnEditCompleted();
            }
            else
            {
                if (origin != null)
                {
                    if (SelectedItems.Contains(origin))
                    {
                        SelectedItems.Remove(origin);
                    }
                    else
                    {
                        SelectedItems.Add(origin);
                    }
                }
            }
        }

        // Restores the full list from the _tempItems snapshot with _changeItemsInternal set, so
        // OnItemsChanged does not retake the snapshot. With an ItemsSource the snapshot list
        // itself becomes the source; otherwise Items is cleared and refilled. Design mode leaves
        // the list untouched.
        private void ReloadItems()
        {
            if (PlatformIndependent.IsInDesignMode(this))
            {
                return;
            }
            _changeItemsInternal = true;
            if (ItemsSource != null)
            {
                ItemsSource = _tempItems;
            }
            else if (Items != null)
            {
                Items.Clear();
                foreach (var item in _tempItems)
                {
                    Items.Add(item);
                }
            }
            _changeItemsInternal = false;
        }

        // In multiple mode, joins the converter text of each selected item with
        // MultipleSelectionSeparator and stores the result in SelectedItem, which the header then
        // shows. Items A and B with the default separator give A,B, and no selection gives an
        // empty string.
        private void UpdateHeaderText()
        {
            if (SelectionMode == C1ComboBoxSelectionMode.Multiple)
            {
                var sb = new StringBuilder();
                foreach (var item in SelectedItems)
                {
                    var str = _myConverterBridge.ConvertToString(item);
                    sb.Append(sb.Length <= 0 ? str : MultipleSelectionSeparator + str);
                }
                SelectedItem = sb.ToString();
            }
        }

        /// <summary>
        /// Selects all items when the control is in multiple selection mode.
        /// </summary>
        public void SelectAll()
        {
            // Adds each item not yet in SelectedItems, so repeated calls add no duplicates, and
            // each add raises SelectionChanged. Does nothing in single mode.
            if (SelectionMode == C1ComboBoxSelectionMode.Multiple)
            {
                foreach (var item in Items)
                {
                    if (!SelectedItems.Contains(item))
                    {
                        SelectedItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the selection when the control is in multiple selection mode.
        /// </summary>
        public void UnselectAll()
        {
            // Clearing raises a reset, which reaches SelectionChanged with two empty lists,
            // because a reset reports no items.
            if (SelectionMode == C1ComboBoxSelectionMode.Multiple)
            {
                SelectedItems.Clear();
            }
        }

        // A condition change restores the full list and drops the filter highlight.
        private void OnConditionChanged(object oldvalue)
        {
            ReloadItems();
            ClearFilterItemVisualState();
        }

        // Removes the select-first visual from the filtered first item and forgets that item.
        private void ClearFilterItemVisualState()
        {
            if (_filterItem != null)
            {
                _filterItem.ChangeVisualStateSelectFirst(false, true);
                _filterItem = null;
            }
        }

        // Filters the item list as the user types in Contains mode. It is skipped while an item
        // click or a header refresh is changing the text.
        private void header_Filter(object sender, TextEditedEventArgs e)
        {
            if (Condition == Condition.Contains && !_itemClick && !_isHeaderUpdate)
            {
                // Deleting the text down to empty restores all items, clears the selection and
                // closes the list.
                if (e.LastKey == Key.Delete || e.LastKey == Key.Back)
                {
                    if (string.IsNullOrEmpty(e.CurrentText))
                    {
                        ReloadItems();
                        ClearFilterItemVisualState();
                        SelectedItem = null;
                        DisplayDDL(false);
                        return;
                    }
                }
                // Return is left to header_TextBoxKeyUp, which may select the highlighted first
                // item.
                if (e.LastKey == Key.Return)
                {
                    return;
                }

                // A non-editable header rejects an edit that no item's converter text contains.
                if (DoCircularSearch((item) => { return item.IndexOf(e.CurrentText, IsTextSearchCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0; }) < 0 && !IsEditable)
                {
                    e.Cancel = true;
                    return;
                }
                // The full list is restored before filtering, so each keystroke filters all items
                // rather than the previous result.
                ReloadItems();
                SelectedItem = null;
                // With an ItemsSource, matching items are copied into _filterItems, which becomes
                // the source. With direct Items, non-matching entries are removed in place and i
                // steps back so the item shifted into that slot is not skipped. Both run with
                // _changeItemsInternal set; typing an keeps banana and mango and drops cherry.
                if (ItemsSource != null)
                {
                    _filterItems.Clear();
                    foreach (var item in ItemsSource)
                    {
                        if (ItemConverter != null)
                        {
                            if (_myConverterBridge.ConvertToString(item).IndexOf(e.CurrentText, IsTextSearchCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                _filterItems.Add(item);
                            }
                        }
                    }
                    _changeItemsInternal = true;
                    ItemsSource = _filterItems;
                    _changeItemsInternal = false;
                }
                else
                {
                    for (int i = 0; i < Items.Count; i++)
                    {
                        var item = Items[i];
                        if (ItemConverter != null)
                        {
                            if (_myConverterBridge.ConvertToString(item).
                                IndexOf(e.CurrentText, IsTextSearchCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) < 0)
                            {
                                _changeItemsInternal = true;
                                Items.Remove(item);
                                _changeItemsInternal = false;
                                i--;
                            }
                        }
                    }

                }

                // UpdateLayout forces the containers to be generated, so the first remaining item
                // can be resolved to its container and highlighted. The highlight is skipped when
                // the current SelectedItem is still in the list.
                if (Items.Count > 0)
                {
                    this.UpdateLayout();
                    DisplayDDL(true);
                    ClearFilterItemVisualState();
                    _filterItem = ComboBoxItemFromItem(Items[0]);
                    if (_filterItem != null)
                    {
                        var existsCurrentItem = false;
                        foreach (var item in Items)
                        {
                            if (item == SelectedItem)
                            {
                                existsCurrentItem = true;
                                break;
                            }
                        }
                        if (!existsCurrentItem)
                        {
                            _filterItem.ChangeVisualStateSelectFirst(true, true);
                        }
                    }
                }
                else
                {
                    DisplayDDL(false);
                }

                // An empty filter text leaves nothing selected and the list closed.
                if (string.IsNullOrEmpty(e.CurrentText))
                {
                    SelectedItem = null;
                    DisplayDDL(false);
                }
            }
        }

        // Returns the item itself when it is its own container, otherwise the generated container,
        // which is null when none has been generated for the item.
        private C1ComboBoxItem ComboBoxItemFromItem(object item)
        {
            var cbi = item as C1ComboBoxItem;
            if (cbi != null)
            {
                return cbi;
            }

            return (C1ComboBoxItem)ItemContainerGenerator.ContainerFromItem(item);
        }

        // Ctrl+Down opens the drop-down from the header; derived classes can override the key.
        protected virtual bool IsOpenKey(Key key)
        {
            return key == Key.Down && KeyboardUtil.Ctrl;
        }

        // StartWith auto-completion, run on every header text edit before the Contains filter.
        private void header_AutoComplete(object sender, TextEditedEventArgs e)
        {
            if (!IsEnabled)
            {
                return;
            }

            // Shouldn't show auto complete when user try to delete text.
            if (AutoComplete)
            {
                if (Condition == Condition.StartWith)
                {
                    // A deletion resets the counter, so completion does not at once re-add the
                    // text the user just removed.
                    lastDelete = e.LastKey == Key.Delete || e.LastKey == Key.Back ? 0 : lastDelete + 1;

                    if (lastDelete < 1)
                    {
                        return;
                    }

                    // An exact match wins over a prefix match. The new text is the item's full
                    // converter text, and the selection starts after the typed characters: typing
                    // ap with an item Apple yields Apple with selection start 2.
                    string text;
                    if (FindString(e.CurrentText, true, true, out text))
                    {
                        isFound = true;
                        e.NewText = text;
                        e.NewSelectionStart = e.CurrentText.Length;
                        return;
                    }
                    else
                    {
                        isFound = false;
                    }
                }
            }

            // Without a completion, an editable header keeps what was typed. A non-editable one
            // cancels the edit, except in Contains mode, where header_Filter decides.
            if (IsEditable)
            {
                e.NewText = e.CurrentText;
                e.NewSelectionStart = e.CurrentSelectionStart;
            }
            else
            {
                if (Condition == Condition.Contains)
                {
                    return;
                }
                e.Cancel = true;
            }
        }

        // In single mode, Return commits: the highlighted filter item becomes the selection if
        // nothing is selected, the list closes, and edit mode is switched off and on again. When
        // no completion was found, the caret goes to the end of the text. Escape closes an open
        // list and keeps editing, and F4 without Alt toggles the list.
        private void header_TextBoxKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    if (SelectionMode == C1ComboBoxSelectionMode.Single)
                    {
                        if (_filterItem != null && SelectedItem == null && Condition == Condition.Contains && Items.Count > 0)
                        {
                            SelectedItem = Items[0];
                            ClearFilterItemVisualState();
                        }
                        if (IsDropDownOpen)
                        {
                            IsDropDownOpen = false;
                        }
                        _elementComboHeader.IsInEditMode = false;
                        _elementComboHeader.IsInEditMode = true;
                        if (!isFound)
                        {
                            _elementComboHeader._elementEditControl.Select(_elementComboHeader._elementEditControl.Text.Length, 0);
                        }
                    }
                    break;
                case Key.Escape:
                    if (IsDropDownOpen)
                    {
                        IsDropDownOpen = false;
                        _elementComboHeader.IsInEditMode = true;
                        e.Handled = true;
                    }
                    break;
                case Key.F4:
                    if (!KeyboardUtil.Alt)
                    {
                        IsDropDownOpen = !IsDropDownOpen;
                        e.Handled = true;
                    }
                    break;
            }
        }

        // Adds or removes the focused item in SelectedItems according to its container's
        // IsSelected; nothing happens when no container exists for it.
        private void ToggleFocusedItem()
        {
            if (_currentFocusedIndex != -1)
            {
                var item = ComboBoxItemFromItem(Items[_currentFocusedIndex]);
                if (item != null)
                {
                    if (item.IsSelected)
                    {
                        SelectedItems.Remove(Items[_currentFocusedIndex]);
                    }
                    else
                    {
                        SelectedItems.Add(Items[_currentFocusedIndex]);
                    }
                }
            }
        }

        // Ctrl+Down opens a closed list. Otherwise navigation keys change SelectedIndex directly
        // and clear the filter highlight when the index really moves. Return is swallowed while
        // the list is open.
        private void header_TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            int i;
            if (!IsDropDownOpen && IsOpenKey(e.Key))
            {
                IsDropDownOpen = true;
                _elementComboHeader.IsInEditMode = true;
                e.Handled = true;
            }
            else if (MoveListBox(e.Key, SelectedIndex, out i))
            {
                if (i != SelectedIndex)
                {
                    ClearFilterItemVisualState();
                    SelectedIndex = i;
                }
                _elementComboHeader.IsInEditMode = true;
                e.Handled = true;
            }

            if (e.Key == Key.Return && IsDropDownOpen)
            {
                // Only works in multiselection mode.
                e.Handled = true;
            }
        }

        // The header is a tab stop only while the control is enabled.
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (_isLoaded)
            {
                _elementComboHeader.IsTabStop = IsEnabled;
            }
        }

        /// <summary>
        /// Occurs after the user edited the combo header text (e.g. user pressed Enter key).
		/// When <see cref="AutoComplete"/> is <c>True</c> it will select first found item in the split second after enter pressed.
        /// To detect SelectedIndex changes in such case use attached method
        /// </summary>
        public event EventHandler EditCompleted;

        // Raises EditCompleted; called after a header edit commits and after a single-mode item
        // click.
        protected virtual void OnEditCompleted()
        {
            if (EditCompleted != null)
            {
                EditCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Validate header text when <c>IsEditable</c> is <c>true</c>. Skips this event when <c>IsEditable</c> is <c>false</c>.
        /// </summary>
        public event EventHandler<ValidateInputEventArgs> ValidateInput;

        /// <summary>
        /// Occurs when key pressed while drop down opened for key handling in cell editor.
        /// return value: new selected index of item,
        /// return -1: keep current index and pass down/up key to the control
        /// </summary>
        public event Func<Key, int, int> KeyDownInPopup;

        // A row is selectable when its container is enabled and visible; an index with no
        // generated container counts as selectable.
        private bool IsSelectable(int index)
        {
            var item = ItemContainerGenerator.ContainerFromIndex(index) as C1ComboBoxItem;
            return item == null || (item.IsEnabled && item.Visibility == Visibility.Visible);
        }

        // Computes the target index for a navigation key and reports whether the key was consumed.
        // newIndex starts at SelectedIndex, while index is the starting point: SelectedIndex, or
        // the focused index in multiple mode. A KeyDownInPopup subscriber replaces all built-in
        // navigation, and its result is used only when it is a valid index; otherwise the key is
        // not consumed.
        protected virtual bool MoveListBox(Key key, int index, out int newIndex)
        {
            var i = index;
            newIndex = SelectedIndex;
            if (KeyDownInPopup != null)
            {
                // callback to cell editor for ComboBoxCellEditor.
                var newSelectedIndex = KeyDownInPopup(key, i);
                if (newSelectedIndex < Items.Count && newSelectedIndex >= 0)
                {
                    newIndex = newSelectedIndex;
                    return true;
                }
            }
            else
            {
                // Page keys move by Items.Count divided by the number of viewports the content
                // spans. With 50 items, ViewportHeight 10 and ScrollableHeight 40 that is 50 / 5 =
                // 10 items per page.
                var maxPageSize = (int)((_elementScrollViewer.ScrollableHeight + _elementScrollViewer.ViewportHeight) / _elementScrollViewer.ViewportHeight);
                var deltaPageSize = Items.Count / maxPageSize;
                switch (key)
                {
                    // Down skips disabled or hidden rows; past the end, newIndex keeps its
                    // starting value. Both arrow keys are consumed even when nothing moves.
                    case Key.Down:
                        {
                            while (true)
                            {
                                i++;
                                if (i < Items.Count)
                                {
                                    if (!IsSelectable(i))
                                    {
                                        continue;
                                    }
                                    newIndex = i;
                                }
                                break;
                            }
                        }
                        return true;
                    // Up walks back to the nearest selectable row; from index 0, or when no such
                    // row exists, newIndex stays unchanged.
                    case Key.Up:
                        {
                            while (i > 0)
                            {
                                i--;
                                if (IsSelectable(i))
                                {
                                    newIndex = i;
                                    break;
                                }
                            }
                        }
                        return true;
                    // PageDown and PageUp clamp to the last and first item and act only while the
                    // list is open.
                    case Key.Next:
                        if (IsDropDownOpen)
                        {
                            if (i + deltaPageSize >= Items.Count)
                            {
                                newIndex = Items.Count - 1;
                            }
                            else
                            {
                                newIndex = i + deltaPageSize;
                            }
                            return true;
                        }
                        break;
                    case Key.Prior:
                        if (IsDropDownOpen)
                        {
                            if (i - deltaPageSize < 0)
                            {
                                newIndex = 0;
                            }
                            else
                            {
                                newIndex = i - deltaPageSize;
                            }
                            return true;
                        }
                        break;
                    // Home and End jump to the ends only for an open, non-editable combo;
                    // otherwise they are left to the text box.
                    case Key.Home:
                        if (IsDropDownOpen && !IsEditable)
                        {
                            newIndex = 0;
                            return true;
                        }
                        break;
                    case Key.End:
                        if (IsDropDownOpen && !IsEditable)
                        {
                            newIndex = Items.Count - 1;
                            return true;
                        }
                        break;
                }
            }

            return false;
        }

        #region ObjectModel

        // Generated containers are C1ComboBoxItem instances, and items that already are one serve
        // as their own container.
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1ComboBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1ComboBoxItem;
        }

        // Sets up each container: separators are disabled and stretched, and a generated container
        // stores its data item in cachedContent, which the click handler reads.
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (item is Separator)
            {
                (element as Control).IsEnabled = false;
                (element as Control).HorizontalContentAlignment = HorizontalAlignment.Stretch;
            }

            // init item flags
            var c1Item = (C1ComboBoxItem)element;
            if (!object.ReferenceEquals(element, item))
            {
                c1Item.cachedContent = item;
            }

            // Template order: the combo's ItemTemplate beats its ItemTemplateSelector. For an item
            // that is its own container, its ContentTemplate beats its ContentTemplateSelector,
            // and both beat the combo's. The result is applied only with an ItemsSource and a
            // template that has content.
            var spawn = object.ReferenceEquals(c1Item, item) ? c1Item.Content : item;

            // init templates
            DataTemplate dt = null;
            if (ItemTemplateSelector != null)
            {
                dt = ItemTemplateSelector.SelectTemplate(spawn, c1Item);
            }
            if (ItemTemplate != null)
            {
                dt = ItemTemplate;
            }

            if (object.ReferenceEquals(c1Item, item))
            {
                if (c1Item.ContentTemplateSelector != null)
                {
                    dt = c1Item.ContentTemplateSelector.SelectTemplate(spawn, c1Item);
                }
                if (c1Item.ContentTemplate != null)
                {
                    dt = c1Item.ContentTemplate;
                }
            }
            if (dt != null && dt.HasContent && ItemsSource != null)
            {
                c1Item.ContentTemplate = dt;
            }

            // init selection
            var index = ItemContainerGenerator.IndexFromContainer(element);
            // Selection state is set per container: in multiple mode by membership in
            // SelectedItems, in single mode by comparing the container's index with SelectedIndex.
            if (SelectionMode == C1ComboBoxSelectionMode.Multiple)
            {
                if (SelectedItems.Contains(item))
                {
                    c1Item.IsSelected = true;
                }
                else
                {
                    c1Item.IsSelected = false;
                }
            }
            else
            {
                if (index != -1)
                {
                    if (index == SelectedIndex)
                    {
                        c1Item.IsSelected = true;
                    }
                    else
                    {
                        c1Item.IsSelected = false;
                    }
                }
            }
            // An item's own style is rebuilt on top of ItemContainerStyle: its resources and every
            // setter except Template go into a new style based on ItemContainerStyle. The
            // container template therefore comes from ItemContainerStyle. Without its own style,
            // the item gets ItemContainerStyle as is.
            if (ItemContainerStyle != null)
            {
                if (c1Item.Style != null)
                {
                    var style = new Style(typeof(C1ComboBoxItem))
                    {
                        Resources = c1Item.Style.Resources,
                        BasedOn = ItemContainerStyle
                    };
                    for (int i = 0; i < c1Item.Style.Setters.Count; i++)
                    {
                        if ((c1Item.Style.Setters[i] as Setter).Property.Name != "Template")
                        {
                            style.Setters.Add(c1Item.Style.Setters[i]);
                        }
                    }
                    c1Item.Style = style;
                }
                else
                {
                    c1Item.Style = ItemContainerStyle;
                }
            }

            // Font and brush properties follow the combo through bindings.
            c1Item.SetBinding(Control.FontFamilyProperty, this, cmb => cmb.FontFamily);
            c1Item.SetBinding(Control.FontSizeProperty, this, cmb => cmb.FontSize);
            c1Item.SetBinding(Control.FontStretchProperty, this, cmb => cmb.FontStretch);
            c1Item.SetBinding(Control.FontStyleProperty, this, cmb => cmb.FontStyle);
            c1Item.SetBinding(Control.FontWeightProperty, this, cmb => cmb.FontWeight);
            c1Item.SetBinding(Control.ForegroundProperty, this, cmb => cmb.Foreground);
            c1Item.SetBinding(Control.BackgroundProperty, this, cmb => cmb.Background);
            c1Item.SetBinding(Control.BorderBrushProperty, this, cmb => cmb.BorderBrush);
            c1Item.SetBinding(C1ComboBoxItem.SelectedBackgroundProperty, this, cmb => cmb.SelectedBackground);
            c1Item.SetBinding(C1ComboBoxItem.MouseOverBrushProperty, this, cmb => cmb.MouseOverBrush);
            // Removing before adding keeps exactly one subscription when a container is prepared
            // again.
            c1Item.MouseLeftButtonUp -= handle_ItemClick;
            c1Item.MouseLeftButtonUp += handle_ItemClick;
        }
        #endregion

        // Returns null when DisplayMemberPath is null, empty or a dot. Otherwise it builds a
        // template whose ContentPresenter shows the current Text, escaped for XAML.
        private DataTemplate GetDefaultDataTemplate()
        {
            if (DisplayMemberPath == null)
            {
                return null;
            }
            else
            {
                if (DisplayMemberPath == ".")
                {
                    return null;
                }
                else
                {
                    if (DisplayMemberPath == "")
                    {
                        return null;
                    }
                }
            }
           return PlatformIndependent.C1LoadXaml<DataTemplate>(string.Format(DefaultDataTrmplateDisplayMemberPath, GetValidXMLText(Text)));
        }

        // Escapes ampersand, less-than and double quote for use in a XAML attribute. A leading
        // brace gets a {} prefix so it is not parsed as a markup extension, which turns {x} into
        // {}{x}; null passes through unchanged.
        private string GetValidXMLText(string text)
        {
            string str = text;
            if (str != null && str.Contains("&"))
            {
                str = str.Replace("&", "&amp;");
            }
            if (str != null && str.Contains("<"))
            {
                str = str.Replace("<", "&lt;");
            }
            if (str != null && str.Contains("\""))
            {
                str = str.Replace("\"", "&quot;");
            }
            if (str != null && str.StartsWith("{"))
            {
                str = "{}" + str;
            }
            return str;
        }

        // Finds an item's index. Null gives -1; a string is matched against the items' exact
        // converter text, and the empty string is searched for only when an ItemsSource is set.
        // Any other value is found by Equals, in list order.
        private int MyIndexOf(object value)
        {
            if (value == null)
                return -1;
            if (value.GetType() == typeof(string))
            {
                if (value.Equals(string.Empty) && ItemsSource != null)
                {
                    return DoCircularSearch((item) => { return string.Compare(item, (string)value, IsTextSearchCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0; });
                }
                return FindString((string)value, true, false);
            }
            else
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].Equals(value))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        // Wraps the index search and returns the matched item's converter text. While the list is
        // open, it also moves SelectedIndex to the match.
        private bool FindString(string inputText, bool executeExactMatching, bool executeStartsWith, out string outputText)
        {
            outputText = string.Empty;
            var index = FindString(inputText, executeExactMatching, executeStartsWith);
            if (index != -1)
            {
                outputText = _myConverterBridge.ConvertToString(Items[index]);
                if (IsDropDownOpen && SelectedIndex != index)
                {
                    SelectedIndex = index;
                }
                return true;
            }
            return false;
        }

        // Null or empty input matches nothing. The exact comparison runs first when requested, and
        // the prefix search runs only if it is requested and the exact one found nothing.
        private int FindString(string inputText, bool executeExactMatching, bool executeStartsWith)
        {
            if (string.IsNullOrEmpty(inputText))
            {
                return -1;
            }
            if (executeExactMatching)
            {
                int exactMatchingIndex = -1;
                exactMatchingIndex = DoCircularSearch((item) => { return string.Compare(item, inputText, IsTextSearchCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0; });
                if (exactMatchingIndex != -1)
                {
                    return exactMatchingIndex;
                }
            }
            if (executeStartsWith)
            {
                return DoCircularSearch((item) => { return item.StartsWith(inputText, IsTextSearchCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase); });
            }
            return -1;
        }

        // Visits each item once, starting at the selected one and wrapping around, so lookups
        // cycle from the current selection. With 5 items and SelectedIndex 3 the order is 3, 4, 0,
        // 1, 2. Items are compared only when ItemConverter is set; otherwise the result is -1.
        internal int DoCircularSearch(Func<string, bool> doComparission)
        {
            var startIndex = SelectedIndex == -1 ? 0 : SelectedIndex;
            for (int i = 0; i < Items.Count; i++)
            {
                var index = Math.Max(0, startIndex + i) % Items.Count;
                var item = Items[index];

                if (ItemConverter != null)
                {
                    var stringToCompare = _myConverterBridge.ConvertToString(item);
                    if (doComparission(stringToCompare))
                    {
                        return index;
                    }
                }
            }
            return -1;
        }

        // Opens or closes the list for filtering with _displayDDL set, so OnIsDropDownOpenChanged
        // skips restoring the list and refocusing the header.
        private void DisplayDDL(bool open)
        {
            _displayDDL = true;
            IsDropDownOpen = open;
            _displayDDL = false;
        }

        // Does nothing without a scroll viewer, for a negative index, or while the list is closed.
        private void ScrollSelectedIntoView(int index)
        {
            if (_elementScrollViewer == null)
            {
                return;
            }

            if (index < 0)
            {
                return;
            }

            if (!IsDropDownOpen)
            {
                return;
            }

            // With item scrolling, offsets count items. If index 12 lies below a 5-row viewport at
            // offset 3, the offset becomes 12 - 5 + 1 = 8, making it the last visible row; an
            // index above the offset is scrolled to the top.
            if (_elementScrollViewer.CanContentScroll)
            {
                if (_elementScrollViewer.VerticalOffset > index)
                {
                    _elementScrollViewer.ScrollToVerticalOffset(index);
                }
                else if (_elementScrollViewer.VerticalOffset < (index - _elementScrollViewer.ViewportHeight + 1))
                {
                    _elementScrollViewer.ScrollToVerticalOffset(index - _elementScrollViewer.ViewportHeight + 1);
                }
            }
            else
            {
                // With pixel scrolling, the item's container is brought into view, but the first
                // item of a grouped list scrolls the viewer to the top instead.
                var item = ItemContainerGenerator.ContainerFromIndex(index) as C1ComboBoxItem;
                if (item == null)
                {
                    return;
                }

                if (GroupStyle != null && index == 0)
                {
                    _elementScrollViewer.ScrollToTop();
                }
                else
                {
                    _elementScrollViewer.ScrollIntoView(item);
                }
            }
        }

        /// <summary>
        /// A SelectionChanged event is raised when the SelectedItem or the SelectedIndex value changes. When the ComboBox is in multiple
        /// selection mode, <seealso cref="SelectedItems"/> can be monitored to track the changes of the selection so that the correspondent
        /// items for added items and removed items can be obtained as well.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        // Raises SelectionChanged, using the framework's Selector.SelectionChangedEvent as the
        // event identity in the args.
        private void OnSelectionChanged(IList removedItems, IList addedItems)
        {
            var handler = SelectionChanged;
            if (handler != null)
            {
                var e = new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removedItems, addedItems);

                handler(this, e);
            }
        }
        #region Public Properties

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Occurs when the <see cref="SelectedItem"/> property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<object>> SelectedItemChanged;

        // Runs the internal update first, then raises SelectedItemChanged when there is a
        // subscriber and the gate allows it.
        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as C1ComboBox;

            var oldValue = e.OldValue;
            ctrl.OnSelectedItemChanged(oldValue);

            if (ctrl.SelectedItemChanged != null && ctrl._throwSelectedItemChanged)
            {
                ctrl.SelectedItemChanged(ctrl, new PropertyChangedEventArgs<object> { OldValue = e.OldValue, NewValue = e.NewValue });
            }
        }

        // Central sync point. Under _setting it derives the index, text and value from
        // SelectedItem, moves IsSelected from the old item to the new one, refreshes the header
        // and clears any pending desired index. Multiple mode only refreshes the header, because
        // SelectedItem then holds the joined text.
        private void OnSelectedItemChanged(object oldValue)
        {
            if (_setting)
            {
                return;
            }
            if (SelectionMode == C1ComboBoxSelectionMode.Multiple)
            {
                UpdateSwappedOut();
                return;
            }

            _setting = true;
            SetIsSelected(oldValue, false);

            SelectedIndex = MyIndexOf(SelectedItem);
            _desiredIndex = NOTHING_SELECTED_INDEX;
            Text = _myConverterBridge.ConvertToString(SelectedItem);
            UpdateSwappedOut();
            UpdateHeaderTemplate();

            // Without a path the item itself is the value; with a path, the value is read from
            // that property of the item.
            if (string.IsNullOrEmpty(SelectedValuePath))
            {
                SelectedValue = SelectedItem;
            }
            else
            {
                SelectedValue = ObjectEx.GetPropertyValue<object>(SelectedItem, SelectedValuePath);
            }

            SetIsSelected(SelectedItem, true);
            _setting = false;

            // When the change happens while the list is open, SelectionCommitted waits until it
            // closes.
            if (SelectionCommitted != null)
            {
                if (IsDropDownOpen)
                {
                    _changed = true;
                }
                else
                {
                    OnSelectionCommitted();
                }
            }
        }
        /// <summary>
        /// Occurs when user finish selection (like mouse up). Can be fired before SelectedIndex/SelectedItem changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<object>> SelectionCommitted;

        // Raises SelectionCommitted with only the new item set.
        protected virtual void OnSelectionCommitted()
        {
            if (SelectionCommitted != null)
            {
                SelectionCommitted(this, new PropertyChangedEventArgs<object> { NewValue = SelectedItem });
            }
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).OnSelectedItemsChanged(e);
        }

        // Moves the CollectionChanged handler from the old selection collection to the new one, so
        // only the current collection drives item state.
        private void OnSelectedItemsChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                (e.OldValue as ObservableCollection<object>).CollectionChanged -= _selectedItems_CollectionChanged;
            }
            if (e.NewValue != null)
            {
                (e.NewValue as ObservableCollection<object>).CollectionChanged += _selectedItems_CollectionChanged;
            }
        }

        // Add and Remove mark the first added or removed item on its container and refresh the
        // multiple-mode header. Every action then raises SelectionChanged, with empty lists in
        // place of null.
        private void _selectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    SetIsSelected(e.NewItems[0], true);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    SetIsSelected(e.OldItems[0], false);
                    break;
            }
            OnSelectionChanged(e.OldItems ?? new List<object>(), e.NewItems ?? new List<object>());
        }

        /// <summary>
        /// Gets or sets the selected items. When the <see cref="SelectionMode"/> property is set to <see cref="C1ComboBoxSelectionMode.Single"/>,
        /// the property is readonly and can only be used to retrieve the selected items. When <see cref="SelectionMode"/> is set to
        /// <see cref="C1ComboBoxSelectionMode.Multiple"/>, the SelectedItems property can be used to get, set and track selected items.
        /// </summary>
        public ObservableCollection<object> SelectedItems
        {
            // A FilteredComboItems instance is created on first read when no collection has been
            // set.
            get
            {
                if (GetValue(SelectedItemsProperty) == null)
                {
                    SetValue(SelectedItemsProperty, new FilteredComboItems(this));
                }
                return GetValue(SelectedItemsProperty) as ObservableCollection<object>;
            }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the index of the selected item.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Occurs when the <see cref="SelectedIndex"/> property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> SelectedIndexChanged;

        // Runs the internal index handler, then raises SelectedIndexChanged when there is a
        // subscriber and the gate allows it.
        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as C1ComboBox;

            var oldValue = (int)e.OldValue;
            ctrl.OnSelectedIndexChanged(oldValue);

            if (ctrl.SelectedIndexChanged != null && ctrl._throwSelectedIndexChanged)
            {
                ctrl.SelectedIndexChanged(ctrl, new PropertyChangedEventArgs<int> { OldValue = (int)e.OldValue, NewValue = (int)e.NewValue });
            }
        }

        /// <summary>
        /// Gets or sets the path of the property that supplies the <see cref="SelectedValue"/> of an item.
        /// </summary>
        public string SelectedValuePath
        {
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the selected item, obtained through <see cref="SelectedValuePath"/>.
        /// </summary>
        public object SelectedValue
        {
            get { return GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// Occurs when the <see cref="SelectedValue"/> property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<object>> SelectedValueChanged;

        // Runs the internal value handler, then raises SelectedValueChanged when there is a
        // subscriber and the gate allows it.
        private static void OnSelectedValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as C1ComboBox;

            var oldValue = e.OldValue;
            ctrl.OnSelectedValueChanged(oldValue);

            if (ctrl.SelectedValueChanged != null && ctrl._throwSelectedValueChanged)
            {
                ctrl.SelectedValueChanged(ctrl, new PropertyChangedEventArgs<object> { OldValue = e.OldValue, NewValue = e.NewValue });
            }
        }

        /// <summary>
        /// Gets or sets the text shown in the header.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        // Forwards text changes, which resolve the selected item unless an internal update is
        // running.
        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).OnTextChanged((string)e.OldValue);
        }

        /// <summary>
        /// Gets or sets the converter used to convert items to and from text.
        /// </summary>
        public TypeConverter ItemConverter
        {
            get { return (TypeConverter)GetValue(ItemConverterProperty); }
            set { SetValue(ItemConverterProperty, value); }
        }

        private static void OnItemConverterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).OnItemConverterChanged((TypeConverter)e.OldValue);
        }

        /// <summary>
        /// Gets or sets whether typed text is completed with the first matching item.
        /// </summary>
        public bool AutoComplete
        {
            get { return (bool)GetValue(AutoCompleteProperty); }
            set { SetValue(AutoCompleteProperty, value); }
        }

        private static void OnAutoCompletePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).OnAutoCompleteChanged((bool)e.OldValue);
        }

        /// <summary>
        /// Gets or sets the maximum number of items shown in the drop down.
        /// </summary>
        [Obsolete("Use MaxDropDownHeight")]
        public int MaxDropDownItems
        {
            get { return (int)GetValue(MaxDropDownItemsProperty); }
            set { SetValue(MaxDropDownItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default height of the items.
        /// </summary>
        [Obsolete("Use ItemContainerStyle")]
        public double DefaultItemHeight
        {
            get { return (double)GetValue(DefaultItemHeightProperty); }
            set { SetValue(DefaultItemHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the header text can be edited freely.
        /// </summary>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        private static void OnIsEditablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).OnIsEditableChanged((bool)e.OldValue);
        }

        /// <summary>
        /// Gets or sets the content shown in the header when it is empty.
        /// </summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style applied to the item containers.
        /// </summary>
        public new Style ItemContainerStyle
        {
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the alignment of the header text.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the drop-down portion is open.
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height of the drop down.
        /// </summary>
        public double DropDownHeight
        {
            get { return (double)GetValue(DropDownHeightProperty); }
            set { SetValue(DropDownHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the drop down.
        /// </summary>
        public double DropDownWidth
        {
            get { return (double)GetValue(DropDownWidthProperty); }
            set { SetValue(DropDownWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum height of the drop down.
        /// </summary>
        public double MaxDropDownHeight
        {
            get { return (double)GetValue(MaxDropDownHeightProperty); }
            set { SetValue(MaxDropDownHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum width of the drop down.
        /// </summary>
        public double MaxDropDownWidth
        {
            get { return (double)GetValue(MaxDropDownWidthProperty); }
            set { SetValue(MaxDropDownWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets where the drop down opens relative to the header.
        /// </summary>
        public DropDownDirection DropDownDirection
        {
            get { return (DropDownDirection)GetValue(DropDownDirectionProperty); }
            set { SetValue(DropDownDirectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the scroll bars in the drop down.
        /// </summary>
        public Style ScrollBarStyle
        {
            get { return (Style)GetValue(ScrollBarStyleProperty); }
            set { SetValue(ScrollBarStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the corner radius of the control.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush of the header caret.
        /// </summary>
        public Brush CaretBrush
        {
            get { return (Brush)GetValue(CaretBrushProperty); }
            set { SetValue(CaretBrushProperty, value); }
        }

        private static void OnCaretBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).OnCaretBrushChanged((Brush)e.OldValue);
        }

        /// <summary>
        /// Gets or sets the text search behavior to 'StartWith' or 'Contains'.
        /// </summary>
        /// <value>
        /// The behavior used while searching for the entered text in items collection.
        /// </value>
        public Condition Condition
        {
            get { return (Condition)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        private static void OnConditionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).OnConditionChanged((Condition)e.OldValue);
        }

        /// <summary>
        /// Gets or sets whether one or several items can be selected.
        /// </summary>
        public C1ComboBoxSelectionMode SelectionMode
        {
            get { return (C1ComboBoxSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        private static void OnSelectionModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).OnSelectionModeChanged((C1ComboBoxSelectionMode)e.OldValue);
        }

        /// <summary>
        /// Gets or sets the separator placed between the selected items in the header in multiple selection mode.
        /// </summary>
        public string MultipleSelectionSeparator
        {
            get { return (string)GetValue(MultipleSelectionSeparatorProperty); }
            set { SetValue(MultipleSelectionSeparatorProperty, value); }
        }

        private static void OnMultipleSelectionSeparatorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).OnMultipleSelectionSeparatorChanged((string)e.OldValue);
        }

        /// <summary>
        /// Gets or sets the visibility of the focus cues.
        /// </summary>
        public Visibility FocusCuesVisibility
        {
            get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
            set { SetValue(FocusCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the visibility of the disabled cues.
        /// </summary>
        public Visibility DisabledCuesVisibility
        {
            get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
            set { SetValue(DisabledCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Occurs when the mouse enters or leaves the control.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        // Raises IsMouseOverChanged and refreshes the common visual state.
        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as C1ComboBox;

            if (ctrl.IsMouseOverChanged != null && ctrl._throwIsMouseOverChanged)
            {
                ctrl.IsMouseOverChanged(ctrl, new PropertyChangedEventArgs<bool> { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
            }
            ctrl.ChangeVisualStateCommon(true);
        }

        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Gets whether the control has the focus.
        /// </summary>
        public new bool IsFocused
        {
            get { return (bool)GetValue(IsFocusedProperty); }
            // Only the control's own focus handlers set it.
            internal set { SetValue(IsFocusedProperty, value); }
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1ComboBox).ChangeVisualStateFocus(true);
        }

        /// <summary>
        /// Gets or sets the style of the validation decorator.
        /// </summary>
        public Style ValidationDecoratorStyle
        {
            get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
            set { SetValue(ValidationDecoratorStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used when the mouse is over an element.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Brush SelectionBackground
        {
            get { return (Brush)GetValue(SelectionBackgroundProperty); }
            set { SetValue(SelectionBackgroundProperty, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Brush SelectionForeground
        {
            get { return (Brush)GetValue(SelectionForegroundProperty); }
            set { SetValue(SelectionForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background brush of the selected item.
        /// </summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used when an element is pressed.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used to show the focus.
        /// </summary>
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background brush of the drop-down button.
        /// </summary>
        public Brush ButtonBackground
        {
            get { return (Brush)GetValue(ButtonBackgroundProperty); }
            set { SetValue(ButtonBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground brush of the drop-down button.
        /// </summary>
        public Brush ButtonForeground
        {
            get { return (Brush)GetValue(ButtonForegroundProperty); }
            set { SetValue(ButtonForegroundProperty, value); }
        }

        // Picks the header template. Multiple mode shows a TextBlock bound to the whole content,
        // which is the joined selection text. Single mode uses the selected container's own
        // template, else ItemTemplate when items come from ItemsSource without DisplayMemberPath,
        // else the DisplayMemberPath default, which may be null.
        private void UpdateHeaderTemplate()
        {
            if (_elementComboHeader == null)
            {
                return;
            }
            DataTemplate template = null;
            if (SelectionMode == C1ComboBoxSelectionMode.Multiple)
            {
                template = new DataTemplate();
                FrameworkElementFactory tbFactory = new FrameworkElementFactory(typeof(TextBlock));
                Binding textblockBinding = new Binding();
                tbFactory.SetBinding(TextBlock.TextProperty, textblockBinding);

                template.VisualTree = tbFactory;
            }
            else
            {
                var selectedCbi = SelectedItem as C1ComboBoxItem;
                if (selectedCbi != null)
                {
                    template = selectedCbi.ContentTemplate;
                }
                else if (string.IsNullOrEmpty(DisplayMemberPath) && ItemsSource != null)
                {
                    template = ItemTemplate;
                }
                else
                {
                    template = GetDefaultDataTemplate();
                }
            }
            _elementComboHeader.ContentTemplate = template;
        }

        // Resolves the item named by the text through the converter bridge and selects it. It is
        // ignored under _setting, so text written by OnSelectedItemChanged does not loop back.
        private void OnTextChanged(string oldValue)
        {
            if (_setting)
            {
                return;
            }
            _isSettingText = true;
            SelectedItem = _myConverterBridge.ResolveItemFromText(Text);
            _isSettingText = false;
        }

        /// <summary>
        /// Begin editing programmatically and replace entire text with new one. It would fire editCompleted for committing entered text.
        /// </summary>
        /// <param name="text"></param>
        public void BeginEdit(string text)
        {
            // A programmatic edit allows prefix matching, so a partial text selects the first item
            // that starts with it.
            SetTextInput(Text, text, true);
        }

        // When the header text changed, select corresponding item in the item collection.
        internal void SetTextInput(string oldValue, string newValue, bool executeStartWith)
        {
            // Empty text clears the selection. For a non-editable or Contains header, the text
            // must name an item, exactly or by prefix when allowed: a match is replaced by the
            // item's full text, and a miss restores the old text. Editable StartWith headers keep
            // the text as given, and the Text assignment then selects through OnTextChanged.
            if (string.IsNullOrEmpty(newValue))
            {
                SelectedItem = null;
                return;
            }

            var flag = true;
            if (!IsEditable || (Condition == Condition.Contains))
            {
                string text;
                if (FindString(newValue, true, executeStartWith, out text))
                {
                    newValue = text;
                }
                else
                {
                    flag = false;
                }
            }

            if (flag)
            {
                Text = newValue;
            }
            else
            {
                Text = oldValue;
            }
        }

        // AutoComplete decides whether the header is editable and whether the click interceptor
        // receives clicks.
        private void OnAutoCompleteChanged(bool old)
        {
            UpdateIsReadOnly();
            UpdateHeaderClickInterceptor();
        }       

        // Internal filter changes are ignored entirely, the base call included. Otherwise the
        // selection is re-anchored: a pending desired index wins, then the current item's new
        // position, then SelectedValue.
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_changeItemsInternal)
            {
                return;
            }

            base.OnItemsChanged(e);

            var oldIndex = SelectedIndex;

            // to make SelectedItem not changed when ItemsSource and Items changed
            if (0 <= _desiredIndex && _desiredIndex < Items.Count)
            {
                // Setting SelectedIndex to 5 before ten items exist parks 5, and it is applied
                // here once the items arrive.
                SelectedIndex = _desiredIndex;
            }
            else if (SelectedItem != null)
            {
                // The index is recomputed under _setting, so only the index moves and the item
                // stays the same.
                _setting = true;
                SelectedIndex = MyIndexOf(SelectedItem);
                _setting = false;
            }
            else if (SelectedValue != null)
            {
                UpdateFromSelectedValue();
            }
            // The snapshot used by ReloadItems is retaken after each external change.
            _tempItems.Clear();

            // When a remove or reset loses the selection, SelectedItem is cleared as well.
            if (SelectedIndex == -1 && oldIndex != -1)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
                {
                    SelectedItem = null;
                }
            }
            // A C1ComboBoxItem marked IsSelected in the list becomes the selection; when several
            // are marked, the last one wins.
            foreach (var item in Items)
            {
                _tempItems.Add(item);
                C1ComboBoxItem item1 = item as C1ComboBoxItem;
                if (item1 != null && item1.IsSelected)
                {
                    SelectedItem = item1;
                }
            }
        }

        // Outside internal updates, checks the new index. -1 clears the item, values below -1 are
        // reset to -1, and an index past the end is parked in _desiredIndex and reset to -1 (not
        // in design mode). A separator cannot be selected, and any other index selects
        // Items[index]. Scrolling and validation state are refreshed in every case.
        private void OnSelectedIndexChanged(int oldValue)
        {            
            if (!_setting)
            {
                // When selection mode is multiple, there's not need to handle selected index.
                if (SelectionMode == C1ComboBoxSelectionMode.Multiple)
                {
                    return;
                }

                if (SelectedIndex == NOTHING_SELECTED_INDEX)
                {
                    SelectedItem = null;
                    _desiredIndex = NOTHING_SELECTED_INDEX;
                }
                else if (SelectedIndex < NOTHING_SELECTED_INDEX)
                {
                    SelectedIndex = NOTHING_SELECTED_INDEX;
                }
                else if (SelectedIndex >= Items.Count)
                {
                    if (!DesignerProperties.GetIsInDesignMode(this))
                    {
                        var i = SelectedIndex;
                        SelectedIndex = NOTHING_SELECTED_INDEX;
                        _desiredIndex = i;
                    }
                }
                else
                {
                    if (Items[SelectedIndex] is Separator)
                    {
                        SelectedIndex = NOTHING_SELECTED_INDEX;
                    }
                    else
                    {
                        SelectedItem = Items[SelectedIndex];
                        _desiredIndex = NOTHING_SELECTED_INDEX;
                    }
                }
            }

            ScrollSelectedIntoView(SelectedIndex);
            ChangeValidationErrorState();			
        }

        private void OnSelectedValueChanged(object oldValue)
        {
            if (_setting)
            {
                return;
            }
            UpdateFromSelectedValue();
        }

        // Selects the first item whose value equals SelectedValue: the item itself without a path,
        // the path property with one, or that property converted to SelectedValue's type. A value
        // of 3 thus matches an item whose property holds the string 3. Items whose conversion
        // fails are skipped, and no match clears the selection.
        private void UpdateFromSelectedValue()
        {
            foreach (var item in Items)
            {
                if (string.IsNullOrEmpty(SelectedValuePath) && object.Equals(SelectedValue, item) ||
                    !string.IsNullOrEmpty(SelectedValuePath) && object.Equals(SelectedValue, ObjectEx.GetPropertyValue<object>(item, SelectedValuePath)))
                {
                    SelectedItem = item;
                    return;
                }

                try
                {
                    if (!string.IsNullOrEmpty(SelectedValuePath)
                        && SelectedValue != null
                        && object.Equals(SelectedValue, Convert.ChangeType(ObjectEx.GetPropertyValue<object>(item, SelectedValuePath), SelectedValue.GetType(), null)))
                    {
                        SelectedItem = item;
                        return;
                    }
                }
                catch
                {
                    // Conversion failed - just skip.
                }
            }

            SelectedItem = null;
            SelectedIndex = NOTHING_SELECTED_INDEX;
        }
        // Updates IsSelected on the container for an item or a container. In multiple mode the
        // focus highlight moves to this item. The header text is rebuilt on each call, which has
        // an effect only in multiple mode.
        private void SetIsSelected(object item, bool selected)
        {
            var cbi = item as C1ComboBoxItem;
            if (cbi == null)
            {
                cbi = ItemContainerGenerator.ContainerFromItem(item) as C1ComboBoxItem;
            }
            if (cbi != null)
            {
                cbi.IsSelected = selected;
                if (SelectionMode == C1ComboBoxSelectionMode.Multiple)
                {
                    if (_currentFocusedIndex != -1)
                    {
                        var c1item = ComboBoxItemFromItem(Items[_currentFocusedIndex]);
                        if (c1item != null)
                        {
                            c1item.ApplyFocusVisualState(false, true);
                        }
                    }
                    _currentFocusedIndex = MyIndexOf(item);
                }
            }
            UpdateHeaderText();
        }

        // IsEditable decides whether the header is editable and whether the click interceptor
        // receives clicks.
        private void OnIsEditableChanged(bool oldValue)
        {
            UpdateIsReadOnly();
            UpdateHeaderClickInterceptor();
        }        

        private void OnMultipleSelectionSeparatorChanged(string oldValue)
        {
            UpdateHeaderText();
        }

        // Switching to single mode keeps only the first selected item. Switching to multiple mode
        // seeds SelectedItems with the current item and drops the index.
        private void OnSelectionModeChanged(C1ComboBoxSelectionMode old)
        {
            UpdateIsReadOnly();
            if (SelectionMode == C1ComboBoxSelectionMode.Single)
            {
                if (SelectedItems.Count > 0)
                {
                    var item = SelectedItems[0];
                    SelectedItems.Clear();
                    SelectedItem = item;
                }
            }
            else
            {
                SelectedItems.Clear();
                if (SelectedItem != null)
                {
                    SelectedItems.Add(SelectedItem);
                    SelectedIndex = NOTHING_SELECTED_INDEX;
                }
            }
        }

        // The header is editable only in single mode with IsEditable or AutoComplete set; in
        // multiple mode it stays read-only.
        private void UpdateIsReadOnly()
        {
            if (_elementComboHeader == null)
            {
                return;
            }
            var isReadOnly = true;
            if (IsEditable || AutoComplete)
            {
                if (SelectionMode == C1ComboBoxSelectionMode.Single)
                {
                    isReadOnly = false;
                }
            }
            _elementComboHeader.IsEditable = !isReadOnly;
            _elementComboHeader.UpdateReadOnlyState();
        }

        /// <summary>
        /// Event raised when the drop-down portion of the combo box is opened or
        /// closed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsDropDownOpenChanged;

        // Runs the internal handler, raises IsDropDownOpenChanged when allowed and updates the
        // visual state.
        private static void OnIsDropDownOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as C1ComboBox;

            var oldValue = (bool)e.OldValue;
            ctrl.OnIsDropDownOpenChanged(oldValue);

            if (ctrl.IsDropDownOpenChanged != null && ctrl._throwIsDropDownOpenChanged)
            {
                ctrl.IsDropDownOpenChanged(ctrl, new PropertyChangedEventArgs<bool> { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
            }
            ctrl.ChangeVisualStateDropDownOpen(true);
        }
        // A disabled control is forced closed. Opens and closes not driven by filtering restore a
        // filtered list and refocus the header. The inner drop-down then follows, a deferred
        // commit fires on close, and scrolling to the selection is queued on the dispatcher.
        private void OnIsDropDownOpenChanged(bool oldValue)
        {
            if (!IsEnabled)
            {
                IsDropDownOpen = false;
            }

            if (_isLoaded)
            {
                if (!_displayDDL)
                {
                    // Fewer items than the snapshot means a Contains filter is active.
                    if (Condition == Condition.Contains && Items.Count < _tempItems.Count)
                    {
                        ReloadItems();
                        ClearFilterItemVisualState();
                        if (!IsDropDownOpen)
                        {
                            // Rerunning the item handler derives the index and text again against
                            // the restored list.
                            OnSelectedItemChanged(null);
                        }
                    }
                    // Switching edit mode off and on again around Focus refreshes the header's
                    // editor.
                    _elementComboHeader.IsInEditMode = false;
                    _elementComboHeader.Focus();
                    _elementComboHeader.IsInEditMode = true;
                    UpdateSwappedOut();
                }

                _elementDropDown.IsDropDownOpen = IsDropDownOpen;

                if (SelectionCommitted != null && !IsDropDownOpen && _changed)
                {
                    OnSelectionCommitted();
                }

                //HACK: when using optimization on layout IsOpen it`s doesn`t render item until user click on them.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    ScrollSelectedIntoView(SelectedIndex);
                }));

            }
            // Item focus in multiple mode starts fresh after each open or close.
            _currentFocusedIndex = NOTHING_SELECTED_INDEX;
        }

        // Refreshes the header from the selection: the header content is cleared first, and a
        // container hidden earlier gets its content back.
        private void UpdateSwappedOut()
        {
            if (_elementComboHeader == null)
            {
                return;
            }
            _elementComboHeader.IsDropDownOpen = IsDropDownOpen;

            C1ComboBoxItem toSwap = null;

            _isHeaderUpdate = true;
            _elementComboHeader.ContentValue = null;
            _isHeaderUpdate = false;
            _elementComboHeader.UpdateIsWatermarked();
            _elementComboHeader.UpdateVisualState();

            if (SwappedOutItem != null)
            {
                SwappedOutItem.IsContentHidden = false;
                SwappedOutItem = null;
            }

            if (SelectedItem == null)
            {
                return;
            }

            // In single mode with the list closed, the selected container's content is hidden
            // while the header shows it; the next refresh restores it.
            if (SelectedIndex != NOTHING_SELECTED_INDEX && SelectionMode == C1ComboBoxSelectionMode.Single)
            {
                toSwap = ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as C1ComboBoxItem;
                if (toSwap != null)
                {
                    if (!IsDropDownOpen)
                    {
                        SwappedOutItem = toSwap;
                        toSwap.IsContentHidden = true;
                    }
                }
            }

            // Items that are their own containers supply their Content directly.
            if (toSwap == null)
            {
                toSwap = SelectedItem as C1ComboBoxItem; // Shortcut if items are C1ComboBoxItems
            }

            // With ItemStringFormat on a non-editable, untemplated combo, the header shows the
            // formatted value, otherwise the raw content. _isHeaderUpdate keeps header_Filter from
            // reacting to this change.
            _isHeaderUpdate = true;
            if (toSwap == null)
            {
                if (ItemStringFormat != null && (!IsEditable && ItemTemplate == null))
                {
                    _elementComboHeader.ContentValue = FormattedString(ItemStringFormat, SelectedItem);
                }
                else
                {
                    _elementComboHeader.ContentValue = SelectedItem;
                }
            }
            else if (ItemStringFormat != null && (!IsEditable && ItemTemplate == null))
            {
                _elementComboHeader.ContentValue = FormattedString(ItemStringFormat, toSwap.Content);
            }
            else
            {
                _elementComboHeader.ContentValue = toSwap.Content;
            }
            _isHeaderUpdate = false;

            // Marks the header clean after this programmatic refresh.
            _elementComboHeader.IsDirty = false;
        }

        // Formats with the culture of the control's Language. A format that contains braces is
        // used as a composite format; otherwise it becomes a format specifier, so C2 turns into
        // {0:C2}.
        private string FormattedString(string format, object value)
        {
            if (format.Contains("{") && format.Contains("}"))
            {
                return string.Format(Language.GetSpecificCulture(), ItemStringFormat, value);
            }
            else
            {
                return string.Format(Language.GetSpecificCulture(), "{0:" + ItemStringFormat + "}", value);
            }
        }

        // Stores the new converter in the shared bridge and gives the bridge to the header again.
        private void OnItemConverterChanged(TypeConverter oldValue)
        {
            _myConverterBridge.InnerConverter = ItemConverter;

            if (_elementComboHeader != null)
                _elementComboHeader.ContentConverter = _myConverterBridge;
        }

        #endregion Public Properties
    }
}

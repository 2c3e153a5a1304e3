using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace C1.WPF
{
  /// <summary>
  /// Represents the item for <see cref="C1ComboBox"/>.
  /// </summary>
  [TemplatePart(Name = ContentPresenterElementName, Type = typeof (ContentPresenter))]
  [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
  [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
  [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
  [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
  [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
  [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
  [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
  public class C1ComboBoxItem : ContentControl
  {
    #region Fields
    internal object cachedContent;
    private bool _isContentHidden;
    internal bool _isLoaded;
    internal ContentPresenter _elementContentPresenter;
    internal const string ContentPresenterElementName = "ContentPresenter";
    #endregion

    #region IsSelected property

    /// <summary>
    /// Identifies the <see cref="IsSelected"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsSelectedProperty =
      DependencyProperty.Register("IsSelected", typeof (bool), typeof (C1ComboBoxItem), new PropertyMetadata(new PropertyChangedCallback(OnIsSelectedPropertyChanged)));

    /// <summary>
    /// Gets or sets a value that indicates whether the <see cref="C1ComboBoxItem"/> is selected.
    /// </summary>
    /// <value>True if the <see cref="C1ComboBoxItem"/> is selected; otherwise, False; default is False.</value>
    /// <remarks>
    /// The underlying dependency property identifier is  <see cref="IsSelectedProperty"/>.
    /// </remarks>
    public bool IsSelected
    {
      get { return (bool) GetValue(IsSelectedProperty); }
      set { SetValue(IsSelectedProperty, value); }
    }

    /// <summary>
    /// The item's state is pushed to the parent combo box, and then the Selected or Unselected
    /// visual state is applied with transitions.
    /// </summary>
    private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      C1ComboBoxItem item = d as C1ComboBoxItem;
      bool newValue = (bool) e.OldValue;
      item.UpdateItemSelectionFromItem(newValue);
      item.ChangeVisualStateSelection( /*useTransitions:*/ true);
    }

    #endregion

    #region IsMouseOver property

    /// <summary>
    /// Occurs when the mouse-over state of the item changes.
    /// </summary>
    public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

    /// <summary>
    /// WPF does not expose a callback for the inherited IsMouseOver property. OnPropertyChanged
    /// forwards its changes here instead.
    /// </summary>
    private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      C1ComboBoxItem item = d as C1ComboBoxItem;
      // The event is raised only while _updateIsMouseOver is true. The visual state below is
      // refreshed either way.
      if (item.IsMouseOverChanged != null && item._updateIsMouseOver)
      {
        item.IsMouseOverChanged(item, new PropertyChangedEventArgs<bool>
        {
          OldValue = (bool) e.OldValue,
          NewValue = (bool) e.NewValue,
        });
      }
      item.ChangeVisualStateCommon( /*useTransitions:*/ true);
    }

    #endregion

    #region ForceMouseOver property

    /// <summary>
    /// This lets code outside the item show the MouseOver visual state without the pointer being
    /// over it. ChangeVisualStateCommon treats it as equivalent to IsMouseOver.
    /// </summary>
    internal static readonly DependencyProperty ForceMouseOverProperty =
      DependencyProperty.Register("ForceMouseOver", typeof (bool), typeof (C1ComboBoxItem), new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverPropertyChanged)));

    internal bool ForceMouseOver
    {
      get { return (bool) GetValue(ForceMouseOverProperty); }
      set { SetValue(ForceMouseOverProperty, value); }
    }

    /// <summary>
    /// Occurs after <see cref="ForceMouseOver"/> property changed.
    /// </summary>
    private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var item = d as C1ComboBoxItem;
      item.ChangeVisualStateCommon( /*useTransitions:*/ true);
    }

    #endregion

    #region IsFocused property

    /// <summary>
    /// Identifies the <see cref="IsFocused"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsFocusedProperty =
      DependencyProperty.Register("IsFocused", typeof (bool), typeof (C1ComboBoxItem), new PropertyMetadata(new PropertyChangedCallback(OnIsFocusedChanged)));

    /// <summary>
    /// Gets a value that indicates whether the <see cref="C1ComboBoxItem"/> is focused.
    /// </summary>
    public bool IsFocused
    {
      get { return (bool) GetValue(IsFocusedProperty); }
      // The setter is internal, so outside code can read focus but only the item and its library
      // can change it.
      internal set { SetValue(IsFocusedProperty, value); }
    }

    private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var item = d as C1ComboBoxItem;
      item.ChangeVisualStateFocus( /*useTransitions:*/ true);
    }



    #endregion

    #region SelectedBackground property

    /// <summary>
    /// Identifies the <see cref="SelectedBackground"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedBackgroundProperty =
      DependencyProperty.Register("SelectedBackground", typeof (Brush), typeof (C1ComboBoxItem), null);

    /// <summary> 
    /// Gets or sets a brush that describes the background color of a selected <see cref="C1ComboBoxItem"/>.
    /// </summary>
    /// <value>The brush that describes the background color of a selected  <see cref="C1ComboBoxItem"/>. The default is null.</value>
    /// <remarks> 
    /// The underlying dependency property identifier is  <see cref="SelectedBackgroundProperty"/>.
    /// </remarks>
    public Brush SelectedBackground
    {
      get { return (Brush) GetValue(SelectedBackgroundProperty); }
      set { SetValue(SelectedBackgroundProperty, value); }
    }

    #endregion

    #region MouseOverBrush property

    /// <summary>
    /// Identifies the <see cref="MouseOverBrush"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MouseOverBrushProperty =
      DependencyProperty.Register("MouseOverBrush", typeof (Brush), typeof (C1ComboBoxItem), null);

    /// <summary>
    /// Gets or sets a brush that describes the background color of a mouse-overed <see cref="C1ComboBoxItem"/>.
    /// </summary>
    /// <value>The brush that describes the background color of a mouse-overed  <see cref="C1ComboBoxItem"/>. The default is null.</value>
    /// <remarks>
    /// The underlying dependency property identifier is  <see cref="MouseOverBrushProperty"/>.
    /// </remarks>
    public Brush MouseOverBrush
    {
      get { return (Brush) GetValue(MouseOverBrushProperty); }
      set { SetValue(MouseOverBrushProperty, value); }
    }

    #endregion

    #region Constructor

    static C1ComboBoxItem()
    {
      // This makes the item pick up the default style keyed to its own type instead of the
      // ContentControl style.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ComboBoxItem), new FrameworkPropertyMetadata(typeof(C1ComboBoxItem)));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="C1ComboBoxItem"/> class.
    /// </summary>
    public C1ComboBoxItem()
    {
      Loaded += OnLoaded;
      IsEnabledChanged += OnIsEnabledChanged;
      GotFocus += OnItemGotFocus;
      LostFocus += OnItemLostFocus;
      CommonInitialize();
    }

    #endregion

    #region Private methods

    private void CommonInitialize()
    {
      IsSelected = false;
      // Items are not tab stops, so the Tab key skips individual entries.
      IsTabStop = false;
    }

    /// <summary>
    /// Disabled takes precedence over MouseOver, so a disabled item never shows hover even while
    /// ForceMouseOver is set.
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

    protected void ChangeVisualStateSelection(bool useTransitions)
    {
      if (IsSelected)
      {
        VisualStateHelper.GoToState(this, "Selected", useTransitions);
        return;
      }

      VisualStateHelper.GoToState(this, "Unselected", useTransitions);
    }

    protected void ChangeVisualStateFocus(bool useTransitions)
    {
      if (IsFocused)
      {
        VisualStateHelper.GoToState(this, "Focused", useTransitions);
        return;
      }

      VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
    }

    /// <summary>
    /// This applies the Focused or Unfocused visual state directly from the argument. IsFocused is
    /// left unchanged.
    /// </summary>
    internal void ApplyFocusVisualState(bool control, bool useTransitions)
    {
      if (control)
      {
        VisualStateHelper.GoToState(this, "Focused", useTransitions);
        return;
      }

      VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
    }
    /// <summary>
    /// It switches to the SelectFirstOne or UnselectPrevious state names. These are not declared as
    /// TemplateVisualState attributes on this class.
    /// </summary>
    internal void ChangeVisualStateSelectFirst(bool control, bool useTransitions)
    {
      if (control)
      {
        VisualStateHelper.GoToState(this, "SelectFirstOne", useTransitions);
      }
      else
      {
        VisualStateHelper.GoToState(this, "UnselectPrevious", useTransitions);
      }
    }

    /// <summary>
    /// This runs only when the item's logical parent is a C1ComboBox. An item hosted elsewhere
    /// changes only its own visual state.
    /// </summary>
    private void UpdateItemSelectionFromItem(bool oldValue)
    {
      var parent = Parent as C1ComboBox;
      if (parent != null)
      {
        // In single selection, selecting this item makes it the parent's SelectedItem. Deselecting
        // it clears the parent's selection by setting SelectedIndex to -1, but only if this item
        // is still the selected one. That way, deselecting an item that another item has already
        // replaced leaves the new selection alone.
        if (parent.SelectionMode == SelectionMode.Single)
        {
          if (IsSelected)
            parent.SelectedItem = this;
          else if (parent.SelectedItem == this)
            parent.SelectedIndex = -1;
        }
        else
        {
          // In other selection modes, the Contains checks keep SelectedItems free of duplicates.
          // They also mean that repeated true or false changes are no-ops.
          if (IsSelected)
          {
            if (!parent.SelectedItems.Contains(this))
              parent.SelectedItems.Add(this);
          }
          else if (parent.SelectedItems.Contains(this))
          {
            parent.SelectedItems.Remove(this);
          }
        }
      }
    }

    /// <summary>
    /// While the content is hidden, the presenter gets null instead of Content. The item's own
    /// Content property keeps its value, so clearing IsContentHidden restores the display.
    /// </summary>
    private void UpdateContentPresenter()
    {
      if (_elementContentPresenter != null)
      {
        _elementContentPresenter.Content = _isContentHidden ? null : Content;
      }
    }

    private void InitializeContentPresenterPart()
    {
      UpdateContentPresenter();
      // The presenter's template selector is bound to this item's ContentTemplateSelector. Later
      // changes to the selector therefore reach the presenter without a new template being
      // applied.
      _elementContentPresenter
        .SetBinding(ContentPresenter.ContentTemplateSelectorProperty,
          new System.Windows.Data.Binding().From(this, x => x.ContentTemplateSelector));
    }
#endregion

    /// <summary>
    /// Sets a value indicating whether the item's content is hidden from its content presenter.
    /// </summary>
    internal bool IsContentHidden
    {
      // The property is write-only. Each assignment immediately refreshes the presenter if the
      // template part already exists.
      set
      {
        _isContentHidden = value;
        UpdateContentPresenter();
      }
    }

    #region Overrides
    /// <summary>
    /// This function is called when the <see cref="ContentControl.Content"/>
    /// property changes. This method updates the content of the content presenter.
    /// </summary>
    /// <param name="oldContent">Old value of Content property.</param>
    /// <param name="newContent">New value of Content property.</param>

    protected override void OnContentChanged(object oldContent, object newContent)
    {
      base.OnContentChanged(oldContent, newContent);
      // The presenter's content is assigned explicitly rather than bound, so it must be refreshed
      // on every Content change.
      UpdateContentPresenter();
    }

    /// <summary>
    /// Called when the template's tree is generated.
    /// </summary>
    public override void OnApplyTemplate()
    {
      // The presenter from a previous template is detached from the content before a new template
      // replaces it. This keeps the content from staying attached to the old tree.
      ClearContentPresenter();

      string errorMessage = string.Empty;
      base.OnApplyTemplate();
      _isLoaded = true;

      // The ContentPresenter part is optional. When it is missing, the item still works but shows
      // no content through the part.
      _elementContentPresenter = GetTemplateChild<ContentPresenter>(ContentPresenterElementName, /*isRequired:*/false, ref errorMessage);
      if (_elementContentPresenter != null)
      {
        InitializeContentPresenterPart();
      }

      // A non-empty errorMessage marks the item as not loaded. When no template is set, the method
      // returns quietly. In design mode the error is swallowed; at run time it throws.
      if (!string.IsNullOrEmpty(errorMessage))
      {
        _isLoaded = false;
        if (Template == null)
        {
          return;
        }

        if (!PlatformIndependent.IsInDesignMode(this))
        {
          throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1ComboBoxItem.\nDetails: {0}", errorMessage));
        }
      }
      else
      {
        // The states are applied without transitions, so a freshly templated item appears directly
        // in its current state rather than animating into it.
        ChangeVisualStateCommon( /*useTransitions:*/ false);
        ChangeVisualStateFocus( /*useTransitions:*/ false);
        ChangeVisualStateSelection( /*useTransitions:*/ false);
      }
    }

    private void ClearContentPresenter()
    {
      if (_elementContentPresenter != null)
      {
        _elementContentPresenter.Content = null;
      }
    }

    private T GetTemplateChild<T>(string name, bool isRequired, ref string errorMessage) where T : class
    {
      DependencyObject child = GetTemplateChild(name);
      ApplyTemplateHelper.VerifyTemplateChild(typeof (T), "template part", name, child, isRequired, ref errorMessage);
      return child as T;
    }

    /// <summary>
    /// This looks up a named resource on the given element and reports a mismatch through
    /// errorMessage, the same way template parts are reported.
    /// </summary>
    private static U GetTemplateResource<U>(FrameworkElement e, string name, bool isRequired, ref string errorMessage) where U : class
    {
      object res = e.Resources[name];
      ApplyTemplateHelper.VerifyTemplateChild(typeof (U), "resource", name, res, isRequired, ref errorMessage);
      return res as U;
    }

    private static Storyboard GetTemplateResource(FrameworkElement e, string name, bool isRequired, ref string errorMessage)
    {
      return GetTemplateResource<Storyboard>(e, name, isRequired, ref errorMessage);
    }

    #endregion

    #region UI events

    /// <summary>
    /// Handles the <see cref="E:System.Windows.Controls.Control.IsEnabledChanged"/> event.
    /// </summary>
    private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      ChangeVisualStateCommon( /*useTransitions:*/ true);
    }

    /// <summary>
    /// Handles the <see cref="FrameworkElement.Loaded"/> event.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // On Loaded the three state groups are reapplied without transitions. The states are set
      // again once the item is in the visual tree.
      ChangeVisualStateCommon( /*useTransitions:*/ false);
      ChangeVisualStateFocus( /*useTransitions:*/ false);
      ChangeVisualStateSelection( /*useTransitions:*/ false);
    }

    /// <summary>
    /// Invoked whenever an unhandled <see cref="E:System.Windows.DependencyPropertyChanged" /> event is raised from within this type. 
    /// Implement this method to add class handling for this event. 
    /// </summary>
    /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs" /> 
    /// that contains the event data.</param>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      // IsMouseOver changes are routed through this override to the item's own handler, which
      // raises IsMouseOverChanged and updates the visual state.
      if (e.Property == UIElement.IsMouseOverProperty)
      {
        OnIsMouseOverPropertyChanged(this, e);
      }
    }

    #endregion

    #region Lost/Get Focus

    private bool _updateIsMouseOver = true;

    private void OnItemLostFocus(object sender, RoutedEventArgs e)
    {
      IsFocused = false;
    }

    /// <summary>
    /// IsFocused mirrors the routed GotFocus and LostFocus events. Because those events bubble, a
    /// focused child element also sets it.
    /// </summary>
    private void OnItemGotFocus(object sender, RoutedEventArgs e)
    {
      IsFocused = true;
    }

    #endregion
  }

  /// <summary>
  /// C1DropDown provide drop down button as common button.
  /// </summary>
  [System.ComponentModel.LicenseProvider]
  public class C1DropDown : C1DropDownButton
  {
    internal bool _isLoaded;

    #region Constructors
    static C1DropDown()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(C1DropDown), new FrameworkPropertyMetadata(typeof(C1DropDown)));
    }

    /// <summary>
    /// This is called by the base class to register the C1DropDown license for this instance.
    /// </summary>
    internal override void VerifyLicense()
    {
      C1.Util.Licensing.LicenseHelper.License(typeof(C1DropDown), this);
    }

    #region dependency properties registrations
    /// <summary>
    /// DependencyProperty for <see cref="ShowButton"/> property.
    /// </summary>
    public static readonly DependencyProperty ShowButtonProperty = DependencyProperty.Register("ShowButton",
        typeof(bool), typeof(C1DropDown), new PropertyMetadata(true, new PropertyChangedCallback(OnShowButtonPropertyChanged)));

    /// <summary>
    /// DependencyProperty for <see cref="FocusCuesVisibility"/> property.
    /// </summary>
    public static readonly DependencyProperty FocusCuesVisibilityProperty = DependencyProperty.Register("FocusCuesVisibility",
        typeof(Visibility), typeof(C1DropDown), new PropertyMetadata(Visibility.Visible));

    /// <summary>
    /// DependencyProperty for <see cref="DisabledCuesVisibility"/> property.
    /// </summary>
    public static readonly DependencyProperty DisabledCuesVisibilityProperty = DependencyProperty.Register("DisabledCuesVisibility",
        typeof(Visibility), typeof(C1DropDown), new PropertyMetadata(Visibility.Visible));
    #endregion
    #endregion

    #region Private methods
    private void CommonInitialize()
    {
      SyncElementsWithShowButtonProp();

    }

    /// <summary>
    /// The arrow toggle is collapsed rather than hidden when ShowButton is false, so it takes up no
    /// layout space. This does nothing until the template part exists.
    /// </summary>
    private void SyncElementsWithShowButtonProp()
    {
      if (_elementArrowToggle != null)
      {
        _elementArrowToggle.Visibility = ShowButton ? Visibility.Visible : Visibility.Collapsed;
      }
    }

    #endregion

    #region properties
    /// <summary>
    /// Gets or sets a value indicating whether to show the button on the right side.
    /// </summary>
    public bool ShowButton
    {
      get
      {
        return (bool)GetValue(ShowButtonProperty);
      }
      set
      {
        SetValue(ShowButtonProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating focus cues visibility.
    /// </summary>
    public Visibility FocusCuesVisibility
    {
      get
      {
        return (Visibility)GetValue(FocusCuesVisibilityProperty);
      }
      set
      {
        SetValue(FocusCuesVisibilityProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating disabled cues visibility.
    /// </summary>
    public Visibility DisabledCuesVisibility
    {
      get
      {
        return (Visibility)GetValue(DisabledCuesVisibilityProperty);
      }
      set
      {
        SetValue(DisabledCuesVisibilityProperty, value);
      }
    }
    #endregion

    #region public methods
    /// <summary>
    /// <see cref="OnApplyTemplate"/>
    /// </summary>
    public override void OnApplyTemplate()
    {
      string errorMessage = string.Empty;
      base.OnApplyTemplate();
      _isLoaded = true;
      if (!string.IsNullOrEmpty(errorMessage))
      {
        _isLoaded = false;
        if (Template == null)
        {
          return;
        }

        if (!PlatformIndependent.IsInDesignMode(this))
        {
          throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1DropDown.\nDetails: {0}", errorMessage));
        }
      }
      else
      {
        // The ShowButton state is synced after the template is applied, because the arrow toggle
        // may not have existed when the property was set.
        CommonInitialize();
      }
    }
    #endregion

    #region dependency properties events
    /// <summary>
    /// Changes arriving before the template is applied find no toggle. OnApplyTemplate applies them
    /// later.
    /// </summary>
    private static void OnShowButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      C1DropDown dropDown = d as C1DropDown;
      bool oldShowButton = (bool)e.OldValue;

      dropDown.OnShowButtonPropertyChanged(oldShowButton);
    }

    private void OnShowButtonPropertyChanged(bool oldShowButton)
    {
      SyncElementsWithShowButtonProp();
    }
    #endregion
  }
}

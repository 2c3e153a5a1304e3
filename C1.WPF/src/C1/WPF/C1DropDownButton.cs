using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;
using System.Globalization;
using C1.Util.Licensing;

namespace C1.WPF
{
	/// <summary>
	/// Represents the drop-down custom control with color scheming support. 
	/// </summary>
    [LicenseProvider()]
    [TemplatePart(Name = ArrowToggleElementName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = DropDownPopupElementName, Type = typeof(Popup))]
    [TemplateVisualState(Name = "Opened", GroupName = "DropDownOpenStates")]
    [TemplateVisualState(Name = "Closed", GroupName = "DropDownOpenStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    [StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
    public class C1DropDownButton : C1HeaderedContentControl
    {
	    internal override void VerifyLicense()
	    {
			#region License
			LicenseHelper.License(typeof(C1DropDownButton), this);
		    #endregion
	    }

	    #region Fields

        private DropDownContentHost _dropDownContentHost;

        internal PopupPlacementHelper placementHelper;

        internal bool _dontConstrainPopup;

        // When we need to know that the system is opening/closing the dropdown from within
        // we set this. All other places should never set this property.
        private bool _settingIsDropDownOpenFromInside = false;

        private FrameworkElement _rootVisual;        

        internal bool _isLoaded;

        // Flag indicating whether the IsDropDownOpenChanged event is raised.
        private bool _isDropDownOpenProperty_Changed = true;

        // If true, raises IsMouseOverChanged event.
        private bool _isMouseOverProperty_Changed = true;

        #endregion

        #region Template Parts

        /// <summary>
        /// Gets or sets part ArrowToggle.
        /// </summary>
        internal ToggleButton _elementArrowToggle = null;

        /// <summary _value="ArrowToggle"/>
        internal const string ArrowToggleElementName = "ArrowToggle";

        /// <summary>
        /// Gets or sets part DropDownPopup.
        /// </summary>
        internal Popup _elementDropDownPopup = null;

        /// <summary _value="DropDownPopup"/>
        internal const string DropDownPopupElementName = "DropDownPopup";

        #endregion Template Parts

        #region Template

        /// <summary>
        /// Changes to the state of the control when popup is Opened or Closed.
        /// </summary>
        /// <param name="useTransitions">true to use transitions when updating the visual state; false
        /// to snap directly to the new visual state.</param>
        protected void ChangeVisualStateDropDownOpen(bool useTransitions)
        {
            if (IsDropDownOpen)
            {
                VisualStateHelper.GoToState(this, "Opened", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Closed", useTransitions);
            }
        }

        /// <summary>
        /// Changes to the visual state of the control based on the mouse position.
        /// </summary>
        /// <param name="useTransitions">true to use transitions when updating the visual state, false
        /// to snap directly to the new visual state.</param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (IsEnabled)
            {
                // ForceMouseOver lets other code show the hover look while the pointer is
                // elsewhere. The disabled state always takes precedence over it.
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

        /// <summary>
        /// Changes to the focus state of the control.
        /// </summary>
        /// <param name="useTransitions">true to use transitions when updating the visual state; false
        /// to snap directly to the new visual state.</param>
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
        #endregion Template

        #region Properties

        #region public bool IsDropDownOpen

        /// <summary>
        /// Gets or sets a value indicating whether the drop-down part is open.
        /// </summary>
        public bool IsDropDownOpen
        {
            get
            {
                return (bool)this.GetValue(IsDropDownOpenProperty);
            }
            set
            {
                this.SetValue(IsDropDownOpenProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="IsDropDownOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen",
                typeof(bool),
                typeof(C1DropDownButton),
                new PropertyMetadata((bool)false, new PropertyChangedCallback(OnIsDropDownOpenPropertyChanged)));

        /// <summary>
        /// Occurs when the <c> IsDropDownOpen </c> property has been changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsDropDownOpenChanged;

	    /// <summary>
	    /// The layout is brought in line before the event is raised, so handlers see the popup
	    /// already opened or closed. The visual state changes last.
	    /// </summary>
	    private static void OnIsDropDownOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ddlb = d as C1DropDownButton;
            bool oldValue = (bool)e.OldValue; 
            ddlb.EnsureProperLayout(oldValue);

            // fire event
            if (ddlb.IsDropDownOpenChanged != null && ddlb._isDropDownOpenProperty_Changed)
            {
				ddlb.IsDropDownOpenChanged(ddlb, new PropertyChangedEventArgs<bool> { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
            }

            ddlb.ChangeVisualStateDropDownOpen(true);
        }

        #endregion

        #region Drop-down size

        /// <summary>
        /// Gets or sets the height of the drop-down part of the <see cref="C1DropDownButton"/> control.
        /// </summary>
        public double DropDownHeight
        {
            get
            {
                return (double)GetValue(DropDownHeightProperty);
            }
            set
            {
                SetValue(DropDownHeightProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="DropDownHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownHeightProperty =
            DependencyProperty.Register("DropDownHeight", 
                typeof(double),
                typeof(C1DropDownButton),
                new PropertyMetadata(double.NaN));

        /// <summary>
        /// DropDown width.
        /// </summary>
        public double DropDownWidth
        {
            get
            {
                return (double)GetValue(DropDownWidthProperty);
            }
            set
            {
                SetValue(DropDownWidthProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="DropDownWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty =
            DependencyProperty.Register("DropDownWidth",
                typeof(double),
                typeof(C1DropDownButton),
                new PropertyMetadata(double.NaN));

        /// <summary>
        /// Gets or sets the maximum height of the drop-down part of the <see cref="C1DropDownButton"/> control.
        /// </summary>
        public double MaxDropDownHeight
        {
            get
            {
                return (double)GetValue(MaxDropDownHeightProperty);
            }
            set
            {
                SetValue(MaxDropDownHeightProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MaxDropDownHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownHeightProperty =
            DependencyProperty.Register("MaxDropDownHeight",
                typeof(double),
                typeof(C1DropDownButton),
                new PropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Gets or sets the maximum width of the drop-down part of the <see cref="C1DropDownButton"/> control.
        /// </summary>
        public double MaxDropDownWidth
        {
            get
            {
                return (double)GetValue(MaxDropDownWidthProperty);
            }
            set
            {
                SetValue(MaxDropDownWidthProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MaxDropDownWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownWidthProperty =
            DependencyProperty.Register("MaxDropDownWidth",
                typeof(double),
                typeof(C1DropDownButton),
                new PropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Gets or sets the minimum height of the drop-down part of the <see cref="C1DropDownButton"/> control.
        /// </summary>
        public double MinDropDownHeight
        {
            get
            {
                return (double)GetValue(MinDropDownHeightProperty);
            }
            set
            {
                SetValue(MinDropDownHeightProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MinDropDownHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinDropDownHeightProperty =
            DependencyProperty.Register("MinDropDownHeight",
                typeof(double),
                typeof(C1DropDownButton),
                new PropertyMetadata((double)0));

        /// <summary>
        /// Gets or sets the minimum width of the drop-down part of the <see cref="C1DropDownButton"/> control.
        /// </summary>
        public double MinDropDownWidth
        {
            get
            {
                return (double)GetValue(MinDropDownWidthProperty);
            }
            set
            {
                SetValue(MinDropDownWidthProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="MinDropDownWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinDropDownWidthProperty =
            DependencyProperty.Register("MinDropDownWidth",
                typeof(double),
                typeof(C1DropDownButton),
                new PropertyMetadata((double)0));

        #endregion

        #region public DropDownDirection DropDownDirection

        /// <summary>
        /// Gets or sets direction of the drop-down part of the <see cref="C1DropDownButton"/> control.
        /// </summary>
        public DropDownDirection DropDownDirection
        {
            get
            {
                return (DropDownDirection)GetValue(DropDownDirectionProperty);
            }
            set
            {
                SetValue(DropDownDirectionProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="DropDownDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownDirectionProperty =
            DependencyProperty.Register("DropDownDirection",
                typeof(DropDownDirection),
                typeof(C1DropDownButton),
                new PropertyMetadata(DropDownDirection.BelowOrAbove, new PropertyChangedCallback(OnDropDownDirectionPropertyChanged)));

        private static void OnDropDownDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1DropDownButton self = d as C1DropDownButton;
            DropDownDirection oldValue = (DropDownDirection)e.OldValue;
            self.OnDropDownDirectionChanged(oldValue);
        }

        #endregion

        #region public bool AutoClose

        /// <summary>
        /// Gets or sets a value indicating whether the control will be closed when an outside click is performed.
        /// </summary>
        public bool AutoClose
        {
            get
            {
                return (bool)GetValue(AutoCloseProperty);
            }
            set
            {
                SetValue(AutoCloseProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="AutoClose"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoCloseProperty =
            DependencyProperty.Register("AutoClose",
                typeof(bool),
                typeof(C1DropDownButton),
                new PropertyMetadata(false));

		/// <summary>
		/// Gets or sets the corner radius of the control.
		/// </summary>
		 public CornerRadius CornerRadius
		{
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="CornerRadius"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1DropDownButton), null);

		 /// <summary>
		 /// Gets or sets how the drop-down part is sized.
		 /// </summary>
		 public AutoSizeMode AutoSizeMode
		 {
			 get { return (AutoSizeMode)GetValue(AutoSizeModeProperty); }
			 set { SetValue(AutoSizeModeProperty, value); }
		 }

		 /// <summary>
		 /// Indentifies the <see cref="AutoSizeMode"/> dependency property.
		 /// </summary>
		 public static readonly DependencyProperty AutoSizeModeProperty =
			 DependencyProperty.Register("AutoSizeMode", typeof(AutoSizeMode), typeof(C1DropDownButton), new PropertyMetadata(AutoSizeMode.GrowAndShrink));

	    /// <summary>
	    /// Occurs when the <see cref="UIElement.IsMouseOver" /> property has been changed.
	    /// </summary>
	    public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        // Identifies the ForceMouseOver dependency property.
        internal static readonly DependencyProperty ForceMouseOverProperty = DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1DropDownButton), new PropertyMetadata(OnForceMouseOverChanged));
        
        // Forces the MouseOver visual state.
        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        // Fires IsMouseOverChanged event.
        private static void OnIsMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ddlb = d as C1DropDownButton; 

            if (ddlb.IsMouseOverChanged != null && ddlb._isMouseOverProperty_Changed)
            {
                ddlb.IsMouseOverChanged(ddlb, new PropertyChangedEventArgs<bool> { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
            }

            ddlb.ChangeVisualStateCommon(true);
        }

        // Updates the common visual state.
        private static void OnForceMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ddlb = d as C1DropDownButton;

            ddlb.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Gets a value indicating whether the C1DropDownButton control has input focus.
        /// </summary>
        public bool IsFocused
        {
            get { return (bool)GetValue(IsFocusedProperty); }
            internal set { SetValue(IsFocusedProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IsFocused"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.Register("IsFocused", typeof(bool), typeof(C1DropDownButton), new PropertyMetadata(OnIsFocusedPropertyChanged));

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ddlb = d as C1DropDownButton;
            ddlb.ChangeVisualStateFocus(true);
        }

        /// <summary>
        /// Gets or sets ValidationDecorator style.
        /// </summary>
        public Style ValidationDecoratorStyle
        {
            get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
            set { SetValue(ValidationDecoratorStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ValidationDecoratorStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationDecoratorStyleProperty =
                DependencyProperty.Register("ValidationDecoratorStyle", typeof(Style), typeof(C1DropDownButton), null);

        /// <summary>
        /// Gets or sets the brush used when the mouse is over the control.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

		/// <summary>
        /// Identifies the <see cref="MouseOverBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
                DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1DropDownButton), null);

        /// <summary>
        /// Gets or sets the brush used when the control is pressed.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

		/// <summary>
        /// Identifies the <see cref="PressedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty =
                DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1DropDownButton), null);

        /// <summary>
        /// Gets or sets the brush used when the control has focus.
        /// </summary>
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }

		/// <summary>
        /// Identifies the <see cref="FocusBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty =
                DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1DropDownButton), null);

        #endregion

        #endregion Properties

        #region Methods

        // Overrides the default style key and tab stop metadata.
        static C1DropDownButton()
        {
            // The button itself is not a tab stop, and neither is the toggle, so keyboard focus
            // goes to the header and drop-down content.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1DropDownButton),
                new FrameworkPropertyMetadata(typeof(C1DropDownButton)));
            IsTabStopProperty.OverrideMetadata(typeof(C1DropDownButton), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1DropDownButton"/> class.
        /// </summary>
        public C1DropDownButton()
        {
            Loaded += OnLoadedUpdateVisualStates;
            IsEnabledChanged += C1DropDownButton_IsEnabledChanged;
            GotFocus += C1DropDownButton_GotFocus;
            LostFocus += C1DropDownButton_LostFocus;
            SubscribeEvents();
        }

        // Subscribes to the control's own events.
        void SubscribeEvents()
        {
            IsEnabledChanged += OnIsEnabledChanged;
            IsVisibleChanged += OnIsVisibleChanged;
            Loaded += C1DropDownButton_Loaded;
            Unloaded += OnUnloaded;
        }

        void C1DropDownButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (_elementDropDownPopup != null)
            {
                _elementDropDownPopup.Child = _dropDownContentHost;
            }
        }

        /// <summary>
        /// Detaching the host on unload releases the content from the popup.
        /// C1DropDownButton_Loaded attaches it again when the control is loaded again.
        /// </summary>
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_elementDropDownPopup != null)
            {
                _elementDropDownPopup.Child = null;
            }            
        }

        /// <summary>
        /// The call is deferred through the dispatcher so that a value of IsDropDownOpen set before
        /// the template was applied opens the popup only once layout has finished.
        /// </summary>
        private void OnLoaded()
        {
            PlatformIndependent.C1BeginInvoke(this, new Action(ApplyIsDropDownOpen));
        }

        private void ApplyPropertiesToArrowToggle()
        {
            _elementArrowToggle.IsThreeState = false;
            _elementArrowToggle.IsChecked = false;
            _elementArrowToggle.ClickMode = ClickMode.Press;
            _elementArrowToggle.Focusable = false;
            _elementArrowToggle.IsTabStop = false;
            _elementArrowToggle.Checked += arrow_Checked;
            _elementArrowToggle.Unchecked += arrow_Unchecked;
        }

        /// <summary>
        /// Moves the template's popup content into a DropDownContentHost that follows AutoSizeMode.
        /// The host is kept in a field so Loaded and Unloaded can attach it to the popup and detach
        /// it again.
        /// </summary>
        private void InitPopup()
        {
            var uiElement = _elementDropDownPopup.Child;
            _elementDropDownPopup.Child = null;
            _dropDownContentHost = new DropDownContentHost { Content = uiElement };
            Extensions.SetBinding(_dropDownContentHost, DropDownContentHost.AutoSizeModeProperty, this, x => x.AutoSizeMode);
            _elementDropDownPopup.Child = _dropDownContentHost;
            _elementDropDownPopup.Closed += dropDownPopup_Closed;
            SetDepthForPopup();
            // The placement helper reads GetPreferedLocations each time it positions the popup, so
            // an override or a new DropDownDirection takes effect on the next opening.
            placementHelper = new PopupPlacementHelper(this, GetPreferedLocations, _elementDropDownPopup, false);
            placementHelper._dontConstrainPopup = _dontConstrainPopup;
            placementHelper.ConfigurePopup(false);
        }

        private void EnsureProperLayout(bool oldValue)
        {
            // Interpolation starts only on opening and only after InitPopup has built the host;
            // before a template is applied the host is null and this step is skipped.
            if (IsDropDownOpen && _dropDownContentHost != null)
            {
                _dropDownContentHost.BeginCollectionInterpolation();
            }

            // The toggle uses ClickMode.Press, so it still holds mouse capture while the value
            // changes. Opening moves focus to the control; closing releases the capture so the
            // next click reaches its target.
            if (Mouse.Captured == _elementArrowToggle)
            {
                if (IsDropDownOpen)
                {
                    Focus();
                }
                else
                {
	                Mouse.Capture(null);
                }
            }

            EnsureProperState();
        }

        /// <summary>
        /// Keeps the popup and the toggle in line with IsDropDownOpen. The flag set below stops the
        /// toggle's Checked/Unchecked handlers and the popup's Closed handler from writing
        /// IsDropDownOpen back while this method drives them.
        /// </summary>
        private void EnsureProperState()
        {
            // A disabled control is forced closed. This assignment re-enters the property
            // callback, and so this method, before the flag below is set.
            if (!IsEnabled)
            {
                IsDropDownOpen = false;
            }            
            
            _settingIsDropDownOpenFromInside = true;

            // Before a template is applied the parts do not exist, so only the property value
            // changes; OnLoaded later replays the state through ApplyIsDropDownOpen.
            if (_isLoaded)
            {
                if (IsDropDownOpen && !PlatformIndependent.IsInDesignMode(this))
                {
                    // Root-visual handlers are hooked only while the popup is open, and they are
                    // unhooked on every path that closes it, so outside clicks are watched only
                    // when needed.
                    EnsurePopupClosingDecorator();                    

                    if (placementHelper != null)
                    {
                        // Placement is set up again on each opening, because the button may have
                        // moved or DropDownDirection may have changed since the last time.
                        placementHelper.ConfigurePopup(true);
                    }

                    _elementDropDownPopup.IsOpen = true;
                    _elementArrowToggle.IsChecked = true;
                }
                else
                {
                    ReleasePopupClosingDecorator();                   

                    if (_elementDropDownPopup != null)
                    {
                        _elementDropDownPopup.IsOpen = false;
                    }

                    // Here _elementArrowToggle is used without a null check, and the _isLoaded
                    // guard is what ensures it exists, because OnApplyTemplate clears _isLoaded
                    // when a required part is missing.
                    _elementArrowToggle.IsChecked = false;
                }
            }

            _settingIsDropDownOpenFromInside = false;
        }

        private void OnDropDownDirectionChanged(DropDownDirection oldValue)
        {
        }

        private void arrow_Unchecked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == _elementArrowToggle)
            {
                SetIsDropDownOpenWhenTogglingByPopupControl(false);
            }
        }

        private void arrow_Checked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == _elementArrowToggle)
            {
                SetIsDropDownOpenWhenTogglingByPopupControl(true);
            }
        }

        /// <summary>
        /// Toggle clicks turn into IsDropDownOpen changes only when the change starts from the
        /// user. Changes made from inside EnsureProperState are ignored, which avoids a feedback
        /// loop.
        /// </summary>
        private void SetIsDropDownOpenWhenTogglingByPopupControl(bool newValue)
        {
            if (_settingIsDropDownOpenFromInside) 
            {
                return;
            }
                        
            IsDropDownOpen = newValue;
        }

        /// <summary>
        /// The popup can close by itself, for example when it loses capture. In that case the
        /// property is set to false so it matches, unless EnsureProperState is the code closing it.
        /// </summary>
        private void dropDownPopup_Closed(object sender, EventArgs e)
        {
            if (!_settingIsDropDownOpenFromInside)
                IsDropDownOpen = false;
        }

	    /// <summary>
	    /// Returns the preferred placements of the drop-down part relative to the control,
	    /// according to <see cref="DropDownDirection"/>.
	    /// </summary>
	    protected virtual List<AnchorMatching> GetPreferedLocations()
        {
            var result = new List<AnchorMatching>();

            switch (DropDownDirection)
            {
                case DropDownDirection.AboveOrBelow:
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.TopLeft, MoveableElementAnchor = Anchor.BottomLeft });
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.TopRight, MoveableElementAnchor = Anchor.BottomRight });
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.BottomLeft, MoveableElementAnchor = Anchor.TopLeft });
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.BottomRight, MoveableElementAnchor = Anchor.TopRight });

                    break;
                case DropDownDirection.ForceAbove:
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.TopLeft, MoveableElementAnchor = Anchor.BottomLeft });
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.TopRight, MoveableElementAnchor = Anchor.BottomRight });

                    break;
                case DropDownDirection.BelowOrAbove:
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.BottomLeft, MoveableElementAnchor = Anchor.TopLeft });
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.BottomRight, MoveableElementAnchor = Anchor.TopRight });
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.TopLeft, MoveableElementAnchor = Anchor.BottomLeft });
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.TopRight, MoveableElementAnchor = Anchor.BottomRight });

                    break;
                case DropDownDirection.ForceBelow:
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.BottomLeft, MoveableElementAnchor = Anchor.TopLeft });
                    result.Add(new AnchorMatching { FixedElementAnchor = Anchor.BottomRight, MoveableElementAnchor = Anchor.TopRight });

                    break;
            }

            // The first candidate is added again at the end, so that when no placement fits, the
            // last one tried is the preferred one. If the direction value is not one of the cases,
            // the list stays empty.
            if (result.Count > 0)
            {
                result.Add(result[0]);
            }

            return result;
        }

        private void ReleasePopupClosingDecorator()
        {
            if (_rootVisual == null)
                return;

            _rootVisual.PreviewMouseLeftButtonDown -= _rootVisual_PreviewMouseLeftButtonDown;
            _rootVisual.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(_rootVisual_LostKeyboardFocus);
            _rootVisual = null;
        }

        private void EnsurePopupClosingDecorator()
        {
            if (_rootVisual != null)
                return;

            _rootVisual = UIElementEx.C1GetRootVisual(this) as FrameworkElement;
            if (_rootVisual == null)
                return;
            _rootVisual.PreviewMouseLeftButtonDown += _rootVisual_PreviewMouseLeftButtonDown;
            _rootVisual.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(_rootVisual_LostKeyboardFocus);
        }

        /// <summary>
        /// Closes the drop-down when focus leaves the window content entirely, whatever the
        /// AutoClose setting.
        /// </summary>
        void _rootVisual_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Closing when there is no focused element
            if (Keyboard.FocusedElement == null)
            {
                IsDropDownOpen = false;
            }
        }

        private void SetDepthForPopup()
        {
        }

        /// <summary>
        /// This handler is hooked on the root visual, so it sees every left press in the window
        /// before its target does. A press on the toggle is left alone, because the toggle's own
        /// Checked/Unchecked handling closes the popup.
        /// </summary>
        void _rootVisual_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!AutoClose || _elementDropDownPopup == null)
            {
                return;
            }

            var popupChild = _elementDropDownPopup.Child;
            var originalSource = e.OriginalSource as UIElement;

            if (_elementArrowToggle != null &&
                new Rect(_elementArrowToggle.RenderSize).Contains(e.GetPosition(_elementArrowToggle)))
            {
                return;
            }

            // A press inside the popup, either in its visual tree (including nested popups) or
            // within its bounds, keeps the popup open.
            if (popupChild != null && ((originalSource != null && UIElementEx.IsAncestorOfPopupAware(popupChild, originalSource)) ||
                                       new Rect(popupChild.RenderSize).Contains(e.GetPosition(popupChild))))
            {
                return;
            }

            // If the press lands on this control but outside the toggle, it is marked handled, so
            // it closes the popup without also acting on the header content.
            if (new Rect(RenderSize).Contains(e.GetPosition(this)))
            {
                e.Handled = true;
            }

            IsDropDownOpen = false;
        }

        private void C1DropDownButton_LostFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = false;
        }

        private void C1DropDownButton_GotFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = true;
        }

		#region Template

        /// <summary>
        /// Builds the visual tree for the control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            // This is set before the parts are fetched, and cleared again if any required part is
            // missing.
            _isLoaded = true;

            _elementArrowToggle = GetTemplatePart<ToggleButton>(ArrowToggleElementName, true, ref errors);
            if (_elementArrowToggle != null)
            {
                ApplyPropertiesToArrowToggle();
            }

            _elementDropDownPopup = GetTemplatePart<Popup>(DropDownPopupElementName, true, ref errors);
            if (_elementDropDownPopup != null)
            {
                InitPopup();
            }

            // A missing required part throws outside design mode. If Template itself is null, the
            // method returns quietly and the control stays unloaded.
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (Template == null)
                {
                    return;
                }
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1DropDownButton.\nDetails: {0}", errors));
                }
            }
            else
            {
                ChangeVisualStateDropDownOpen(false);
                ChangeVisualStateCommon(false);
                ChangeVisualStateFocus(false);
                OnLoaded();
            }
        }

        private T GetTemplatePart<T>(string name, bool required, ref string errors) where T : class
        {
            DependencyObject child = GetTemplateChild(name);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, child, required, ref errors);
            return child as T;
        }

		#region System.Windows.Control

		/// <summary>
		/// Raises the IsMouseOverChanged event when the <see cref="UIElement.IsMouseOver"/> property changes.
		/// </summary>
		/// <param name="e">The data for the event.</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// fires IsMouseOverChanged event.
            if (e.Property == UIElement.IsMouseOverProperty)
			{
				OnIsMouseOverChanged(this, e);
			}
		}
		#endregion

        /// <summary>
        /// Any enabled change closes the drop-down, including a change to enabled.
        /// </summary>
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsDropDownOpen = false;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                IsDropDownOpen = false;
            }
        }

        private void ApplyIsDropDownOpen()
        {
            EnsureProperState();
        }

        private void OnLoadedUpdateVisualStates(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateDropDownOpen(false);
            ChangeVisualStateCommon(false);
            ChangeVisualStateFocus(false);
        }

        private void C1DropDownButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualStateCommon(true);
        }

		#endregion

        #endregion Methods
    }
}

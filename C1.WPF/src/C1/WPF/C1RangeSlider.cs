/*
 * Defines a two-thumb slider control whose LowerValue and UpperValue stay within Minimum and
 * Maximum, registers its dependency properties with their defaults, and wires template parts to
 * handlers. The static constructor registers each property, and the range, value and orientation
 * callbacks here forward to instance helpers that clamp values and redraw the track. The
 * constructor subscribes load, enabled and focus handlers. OnApplyTemplate later calls the
 * Initialize...Part methods to attach drag, key and click handlers to the parts it found.
 * Repeat-button clicks go through DecreaseValue and IncreaseValue according to ScrollBehavior, and
 * pointer, focus and enabled changes switch the visual states.
 */
using System;
using System.ComponentModel;
using C1.Util.Licensing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
    /// <summary>
    /// RangeSlider control.
    /// </summary>
    [LicenseProvider]
    [TemplatePart(Name = LowerThumbElementName, Type = typeof(Thumb))]
	[TemplatePart(Name = UpperThumbElementName, Type = typeof(Thumb))]
	[TemplatePart(Name = DecreaseRepeatButtonElementName, Type = typeof(RepeatButton))]
	[TemplatePart(Name = IncreaseRepeatButtonElementName, Type = typeof(RepeatButton))]
	[TemplatePart(Name = MiddleThumbElementName, Type = typeof(Thumb))]
	[TemplatePart(Name = VerticalLowerThumbElementName, Type = typeof(Thumb))]
	[TemplatePart(Name = VerticalUpperThumbElementName, Type = typeof(Thumb))]
	[TemplatePart(Name = VerticalMiddleThumbElementName, Type = typeof(Thumb))]
	[TemplatePart(Name = VerticalDecreaseRepeatButtonElementName, Type = typeof(RepeatButton))]
	[TemplatePart(Name = VerticalIncreaseRepeatButtonElementName, Type = typeof(RepeatButton))]
	[TemplatePart(Name = HorizontalTemplateElementName, Type = typeof(Grid))]
	[TemplatePart(Name = VerticalTemplateElementName, Type = typeof(Grid))]
	
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    
	[StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1.WPF.C1ValidationDecorator))]
	public partial class C1RangeSlider : System.Windows.Controls.Control
    {
        /// <summary>
        /// Occurs when the <see cref="UpperValue"/> of a <see cref="C1RangeSlider"/> changes.
        /// </summary>
        public event EventHandler UpperValueChanged;

        /// <summary>
        /// Raises the <see cref="E:UpperValueChanged"/> event.
        /// </summary>
        /// <param name="e">Provides data for the event.</param>
        protected virtual void OnUpperValueChanged(EventArgs e)
        {
            // Raised after the upper value settles on a new clamped value, and by PerformPan once
            // per pan step. It is not raised while _isValueChangeAllowed is false.
            if (this.UpperValueChanged != null)
            {
                this.UpperValueChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="LowerValue"/> of a <see cref="C1RangeSlider"/> changes.
        /// </summary>
        public event EventHandler LowerValueChanged;

        /// <summary>
        /// Raises the <see cref="E:LowerValueChanged"/> event.
        /// </summary>
        /// <param name="e">Provides data for the event.</param>
        protected virtual void OnLowerValueChanged(EventArgs e)
        {
            if (this.LowerValueChanged != null)
            {
                this.LowerValueChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when <see cref="LowerValue"/> or <see cref="UpperValue"/> changes.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Raises the <see cref="E:ValueChanged"/> event.
        /// </summary>
        /// <param name="e">Provides data for the event.</param>
        protected virtual void OnValueChanged(EventArgs e)
        {
            // Raised after the per-end events whenever either end changes through validation or a
            // pan.
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, e);
            }
        }

        // Running value of the thumb being dragged. It is set at drag start and advanced by each
        // delta without clamping.
        private double _start;

        // While false, UpdateTrackLayout does nothing. It is set false around changes to several
        // values so the track is redrawn once.
        private bool _isLayoutUpdateAllowed;

        // Raise ValueChanged events only if true. Set it to
        // false to be able to modify values silently.
        private bool _isValueChangeAllowed;

        // Unclamped running lower value during a middle-thumb pan. Lower-thumb drags also keep it
        // in step with the clamped LowerValue.
        private double _previousPosition;

        // True while OnPropertyValueChanged writes back a clamped value, so the value callbacks
        // ignore that nested change.
        private bool _isChangingValue;

        // Set when OnApplyTemplate runs and cleared when part verification reports errors. Until
        // it is set, the change helpers, orientation switching and layout updates do nothing.
        internal bool _isLoaded;

        // Each part field is filled by OnApplyTemplate from the template element with the paired
        // name. The lower, upper, decrease, increase and horizontal grid parts are looked up as
        // required; the vertical and middle ones are optional.
        internal Thumb _elementLowerThumb;
		internal const string LowerThumbElementName = "LowerThumb";
		internal Thumb _elementUpperThumb;
		internal const string UpperThumbElementName = "UpperThumb";
		internal RepeatButton _elementDecreaseRepeatButton;
		internal const string DecreaseRepeatButtonElementName = "DecreaseRepeatButton";
		internal RepeatButton _elementIncreaseRepeatButton;
		internal const string IncreaseRepeatButtonElementName = "IncreaseRepeatButton";
		internal Thumb _elementMiddleThumb;
		internal const string MiddleThumbElementName = "MiddleThumb";
		internal Thumb _elementVerticalLowerThumb;
		internal const string VerticalLowerThumbElementName = "VerticalLowerThumb";
		internal Thumb _elementVerticalUpperThumb;
		internal const string VerticalUpperThumbElementName = "VerticalUpperThumb";
		internal Thumb _elementVerticalMiddleThumb;
		internal const string VerticalMiddleThumbElementName = "VerticalMiddleThumb";
		internal RepeatButton _elementVerticalDecreaseRepeatButton;
		internal const string VerticalDecreaseRepeatButtonElementName = "VerticalDecreaseRepeatButton";
		internal RepeatButton _elementVerticalIncreaseRepeatButton;
		internal const string VerticalIncreaseRepeatButtonElementName = "VerticalIncreaseRepeatButton";
		// UpdateTrackLayout resizes these grids' columns and rows, and OnOrientationChanged shows
		// one grid and collapses the other.
		internal Grid _elementHorizontalTemplate;
		internal const string HorizontalTemplateElementName = "HorizontalTemplate";
		internal Grid _elementVerticalTemplate;
		internal const string VerticalTemplateElementName = "VerticalTemplate";
		
		/// <summary>
		/// Initializes the <see cref="C1RangeSlider"/> class.
		/// </summary>
		static C1RangeSlider()
		{
		    // Lower 0 and Upper 100 match Minimum 0 and Maximum 100, so a new slider selects the
		    // whole range. Changes to Minimum, Maximum, LowerValue and UpperValue go through
		    // callbacks that reach the clamping helpers.
		    MaximumProperty =
		        DependencyProperty.Register("Maximum", typeof (double), typeof (C1RangeSlider),
		                                    new PropertyMetadata(100.0, OnMaximumChanged));

		    MinimumProperty =
		        DependencyProperty.Register("Minimum", typeof (double), typeof (C1RangeSlider), new PropertyMetadata(0.0,
		                                                                                                             OnMinimumChanged));

		    LowerValueProperty =
		        DependencyProperty.Register("LowerValue", typeof (double), typeof (C1RangeSlider), new PropertyMetadata(0.0,
		                                                                                                                OnLowerValueChanged));

		    UpperValueProperty =
		        DependencyProperty.Register("UpperValue", typeof (double), typeof (C1RangeSlider),
		                                    new PropertyMetadata(100.0, OnUpperValueChanged));

		    // Step applied by the repeat buttons: ten units per click or repeat by default.
		    ValueChangeProperty = DependencyProperty.Register("ValueChange", typeof (double), typeof (C1RangeSlider),
		                                                      new PropertyMetadata(10.0));

		    // Delay and Interval have no change callback. They are copied to the repeat buttons
		    // when the parts are wired in OnApplyTemplate, so a later value reaches the buttons
		    // only when a template is applied again.
		    DelayProperty = DependencyProperty.Register("Delay", typeof (int), typeof (C1RangeSlider),
		                                                new PropertyMetadata(300));

		    IntervalProperty = DependencyProperty.Register("Interval", typeof (int), typeof (C1RangeSlider),
		                                                   new PropertyMetadata(50));

		    OrientationProperty =
		        DependencyProperty.Register("Orientation", typeof (Orientation), typeof (C1RangeSlider),
		                                    new PropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

		    // Step for each arrow-key press on a focused thumb.
		    SmallValueChangeProperty =
		        DependencyProperty.Register("SmallValueChange", typeof (double), typeof (C1RangeSlider),
		                                    new PropertyMetadata(0.1));

		    RangeSliderBarVisibilityProperty =
		        DependencyProperty.Register("RangeSliderBarVisibility", typeof (Visibility), typeof (C1RangeSlider),
		                                    new PropertyMetadata(Visibility.Visible));

		    // The default, Thumb, makes the repeat buttons move one end only.
		    ScrollBehaviorProperty =
		        DependencyProperty.Register("ScrollBehavior", typeof (RangeSliderScrollBehavior), typeof (C1RangeSlider),
		                                    new PropertyMetadata(RangeSliderScrollBehavior.Thumb));

			// No default is given, so ForceMouseOver and IsFocused start false; their callbacks
			// refresh the visual states.
			ForceMouseOverProperty = DependencyProperty.Register(
		        "ForceMouseOver", typeof(bool), typeof(C1RangeSlider), new PropertyMetadata(OnForceMouseOverChanged));

			IsFocusedProperty = DependencyProperty.Register(
		        "IsFocused", typeof(bool), typeof(C1RangeSlider), new PropertyMetadata(OnIsFocusedChanged));

			ValidationDecoratorStyleProperty = DependencyProperty.Register(
		        "ValidationDecoratorStyle", typeof(System.Windows.Style), typeof(C1RangeSlider), null);

			MouseOverBrushProperty = DependencyProperty.Register(
		        "MouseOverBrush", typeof(System.Windows.Media.Brush), typeof(C1RangeSlider), null);

			PressedBrushProperty = DependencyProperty.Register(
		        "PressedBrush", typeof(System.Windows.Media.Brush), typeof(C1RangeSlider), null);

			FocusBrushProperty = DependencyProperty.Register(
		        "FocusBrush", typeof(System.Windows.Media.Brush), typeof(C1RangeSlider), null);
			
			// Points the default style lookup at this type, so the template registered for
			// C1RangeSlider is used.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(C1RangeSlider), new FrameworkPropertyMetadata(typeof(C1RangeSlider)));
		}

        #region ** initializing
        /// <summary>
        /// Initializes a new instance of the <see cref="C1RangeSlider"/> class.
        /// </summary>
        public C1RangeSlider()
        {
            // GotFocus and LostFocus are bubbling routed events, so focus moving onto a thumb
            // inside the template also sets IsFocused.
            Loaded += OnLoaded;
            IsEnabledChanged += OnControlIsEnabledChanged;
            GotFocus += OnControlGotFocus;
            LostFocus += OnControlLostFocus;
            Initialize();
        }

        private void Initialize()
        {
            LicenseHelper.License(typeof(C1RangeSlider), this);

            // Raise events by default.
            _isValueChangeAllowed = true;

            // Update track layout by default.
            _isLayoutUpdateAllowed = true;

            // Subscribe to the Orientation changed event
            OrientationChanged += OnOrientationChanged;

            // Update the layout when size changes
            if (!PlatformIndependent.IsInDesignMode(this))
            {
                SizeChanged += OnSizeChanged;
            }
        }

        #endregion initializing

        #region ** template parts
        // Each repeat button gets the click handler for its direction plus the slider's current
        // Delay and Interval. The horizontal and vertical pairs behave alike.
        private void InitializeDecreaseRepeatButtonPart()
        {
            _elementDecreaseRepeatButton.Click += OnDecreaseRepeatButtonClickHelper;
            _elementDecreaseRepeatButton.Delay = Delay;
            _elementDecreaseRepeatButton.Interval = Interval;
        }

        private void InitializeVerticalDecreaseRepeatButtonPart()
        {
            _elementVerticalDecreaseRepeatButton.Click += OnVerticalDecreaseRepeatButtonClickHelper;
            _elementVerticalDecreaseRepeatButton.Delay = Delay;
            _elementVerticalDecreaseRepeatButton.Interval = Interval;
        }

        private void InitializeIncreaseRepeatButtonPart()
        {
            _elementIncreaseRepeatButton.Click += OnIncreaseRepeatButtonClickHelper;
            _elementIncreaseRepeatButton.Delay = Delay;
            _elementIncreaseRepeatButton.Interval = Interval;
        }

        private void InitializeVerticalIncreaseRepeatButtonPart()
        {
            _elementVerticalIncreaseRepeatButton.Click += OnVerticalIncreaseRepeatButtonClickHelper;
            _elementVerticalIncreaseRepeatButton.Delay = Delay;
            _elementVerticalIncreaseRepeatButton.Interval = Interval;
        }

        // Thumbs receive drag and key handlers. The key handler is shared by all four end thumbs
        // and tells them apart by sender.
        private void InitializeLowerThumbPart()
        {
            _elementLowerThumb.DragStarted += OnLowerThumbDragStarted;
            _elementLowerThumb.DragDelta += OnLowerThumbDragDelta;
            _elementLowerThumb.KeyDown += OnKeyDown;

            SetBindToFocusableElement(_elementLowerThumb);
        }

        private void InitializeVerticalLowerThumbPart()
        {
            _elementVerticalLowerThumb.DragStarted += OnVerticalLowerThumbDragStarted;
            _elementVerticalLowerThumb.DragDelta += OnVerticalLowerThumbDragDelta;
            _elementVerticalLowerThumb.KeyDown += OnKeyDown;

            SetBindToFocusableElement(_elementVerticalLowerThumb);
        }

        private void InitializeUpperThumbPart()
        {
            _elementUpperThumb.DragStarted += OnUpperThumbDragStarted;
            _elementUpperThumb.DragDelta += OnUpperThumbDragDelta;
            _elementUpperThumb.KeyDown += OnKeyDown;

            SetBindToFocusableElement(_elementUpperThumb);
        }

        private void InitializeVerticalUpperThumbPart()
        {
            _elementVerticalUpperThumb.DragStarted += OnVerticalUpperThumbDragStarted;
            _elementVerticalUpperThumb.DragDelta += OnVerticalUpperThumbDragDelta;
            _elementVerticalUpperThumb.KeyDown += OnKeyDown;

            SetBindToFocusableElement(_elementVerticalUpperThumb);
        }

        // The middle thumbs pan the whole range and get no key handler or tab-stop binding.
        private void InitializeMiddleThumbPart()
        {
            _elementMiddleThumb.DragStarted += OnMiddleThumbDragStarted;
            _elementMiddleThumb.DragDelta += OnMiddleThumbDragDelta;
        }


        private void InitializeVerticalMiddleThumbPart()
        {
            _elementVerticalMiddleThumb.DragStarted += OnVerticalMiddleThumbDragStarted;
            _elementVerticalMiddleThumb.DragDelta += OnVerticalMiddleThumbDragDelta;
        }

        // Binds the thumb's IsTabStop to the slider's, so setting IsTabStop on the slider also
        // puts the thumbs into or takes them out of tab navigation.
        private void SetBindToFocusableElement(Control control)
        {
            Binding b = new System.Windows.Data.Binding().From<C1RangeSlider>(this, x => x.IsTabStop);
            
            control.SetBinding(Control.IsTabStopProperty, b);
        }

        #endregion template parts

        #region ** implementation

        // Called with a negative change. None ignores the click, and Thumb moves only LowerValue.
        // Range moves LowerValue, then moves UpperValue by the distance LowerValue actually moved
        // after clamping, which keeps the width. Example: with Minimum 0, Lower 5, Upper 40 and
        // ValueChange 10, Lower goes to 0, a move of -5, so Upper goes to 35.
        private void DecreaseValue(double change)
        {
            if (ScrollBehavior == RangeSliderScrollBehavior.None)
            {
                return;
            }

            if (ScrollBehavior == RangeSliderScrollBehavior.Thumb)
            {
                LowerValue = LowerValue + change;
                return;
            }

            if (ScrollBehavior == RangeSliderScrollBehavior.Range)
            {
                double previous = LowerValue;
                LowerValue = LowerValue + change;
                UpperValue = UpperValue + (LowerValue - previous);
            }
        }

        // Mirror of DecreaseValue. Thumb moves only UpperValue. Range moves UpperValue first,
        // because its clamp against Maximum decides how far both ends go. Example: with Maximum
        // 100, Lower 60, Upper 95 and ValueChange 10, Upper is clamped to 100, a move of 5, so
        // Lower becomes 65.
        private void IncreaseValue(double change)
        {
            if (ScrollBehavior == RangeSliderScrollBehavior.None)
            {
                return;
            }

            if (ScrollBehavior == RangeSliderScrollBehavior.Thumb)
            {
                UpperValue = UpperValue + change;
                return;
            }

            if (ScrollBehavior == RangeSliderScrollBehavior.Range)
            {
                double previous = UpperValue;
                UpperValue = UpperValue + change;
                LowerValue = LowerValue + (UpperValue - previous);
            }
        }

        #endregion implementaion

        #region ** dependency properties

        #region public

        /// <summary>
        /// Determines the maximum value.
        /// </summary>
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }

            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        // The static callbacks recover the instance and pass only the old value; the instance
        // helper reads the new value from the property itself.
        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = d as C1RangeSlider;
            var oldValue = (double)e.OldValue;
            slider.OnMaximumChangedHelper(oldValue);
        }

        /// <summary>
        /// Determines the minimum value.
        /// </summary>
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }

            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = d as C1RangeSlider;
            var oldValue = (double)e.OldValue;
            slider.OnMinimumChangedHelper(oldValue);
        }

        /// <summary>
        /// Determines the lower end value.
        /// </summary>
        public double LowerValue
        {
            get
            {
                return (double)GetValue(LowerValueProperty);
            }

            set
            {
                SetValue(LowerValueProperty, value);
            }
        }

        private static void OnLowerValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = d as C1RangeSlider;
            var oldValue = (double)e.OldValue;
            slider.OnLowerValueChangedHelper(oldValue);
        }

        /// <summary>
        /// Determines the upper end value.
        /// </summary>
        public double UpperValue
        {
            get
            {
                return (double)GetValue(UpperValueProperty);
            }

            set
            {
                SetValue(UpperValueProperty, value);
            }
        }

        private static void OnUpperValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = d as C1RangeSlider;
            var oldValue = (double)e.OldValue;
            slider.OnUpperValueChangedHelper(oldValue);
        }

        /// <summary>
        /// Determines how much the repeat button will change by when clicked.
        /// </summary>
        public double ValueChange
        {
            get
            {
                return (double)GetValue(ValueChangeProperty);
            }

            set
            {
                SetValue(ValueChangeProperty, value);
            }
        }

        /// <summary>
        /// Determines how long the repeat button waits before synthesizing the next mouse event.
        /// </summary>
        public int Delay
        {
            get
            {
                return (int)GetValue(DelayProperty);
            }

            set
            {
                SetValue(DelayProperty, value);
            }
        }

        /// <summary>
        /// Determines how long the repeat button interval is.
        /// </summary>
        public int Interval
        {
            get
            {
                return (int)GetValue(IntervalProperty);
            }

            set
            {
                SetValue(IntervalProperty, value);
            }
        }

        /// <summary>
        /// Determines whether the <see cref="C1RangeSlider"/> is horizontal or vertical.
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }

            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// Occurs when the orientation changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<Orientation>> OrientationChanged;

        // Raises OrientationChanged when events are enabled. The control subscribes to this event
        // itself in Initialize, so its template switching runs as an ordinary listener.
        private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = d as C1RangeSlider;
            if (slider.OrientationChanged != null && slider._isEventsChangeEnabled)
            {
                slider.OrientationChanged(slider, new PropertyChangedEventArgs<Orientation>
                {
                    OldValue = (Orientation)e.OldValue,
                    NewValue = (Orientation)e.NewValue
                });

            }
        }

        /// <summary>
        /// Determines how small the values will change.
        /// </summary>
        public double SmallValueChange
        {
            get
            {
                return (double)GetValue(SmallValueChangeProperty);
            }

            set
            {
                SetValue(SmallValueChangeProperty, value);
            }
        }

        /// <summary>
        /// Determines visibility rangeslider's bar.
        /// </summary>
        public Visibility RangeSliderBarVisibility
        {
            get
            {
                return (Visibility)GetValue(RangeSliderBarVisibilityProperty);
            }

            set
            {
                SetValue(RangeSliderBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Determines behavior when scrolling.
        /// </summary>
        public RangeSliderScrollBehavior ScrollBehavior
        {
            get
            {
                return (RangeSliderScrollBehavior)GetValue(ScrollBehaviorProperty);
            }

            set
            {
                SetValue(ScrollBehaviorProperty, value);
            }
        }

        #endregion public

        #region internal
        /// <summary>
    /// Occurs when <see cref="IsMouseOver"/> property changes.
    /// </summary>
    public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

    // Called from the OnPropertyChanged override when IsMouseOver changes. It raises
    // IsMouseOverChanged when events are enabled and refreshes the common visual state in either
    // case.
    private static void OnIsMouseOverChangedHelper(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        var ctrl = obj as C1RangeSlider;
		
		if (ctrl.IsMouseOverChanged != null && ctrl._isEventsChangeEnabled)
        {
            ctrl.IsMouseOverChanged(ctrl, new PropertyChangedEventArgs<bool>
            {
                OldValue = (bool)e.OldValue,
                NewValue = (bool)e.NewValue
            });

        }
		
		ctrl.ChangeVisualStateCommon(true);
    }
	
	// When true, the common state shows MouseOver even when the pointer is not over the control.
	internal bool ForceMouseOver
    {
        get
        {
            return (bool)GetValue(ForceMouseOverProperty);
        }

        set
        {
            SetValue(ForceMouseOverProperty, value);
        }
    }

    private static void OnForceMouseOverChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        (obj as C1RangeSlider).ChangeVisualStateCommon(true);
    }
	
	// Set by the GotFocus and LostFocus handlers; its change callback moves between the Focused
	// and Unfocused states.
	public bool IsFocused
    {
        get
        {
            return (bool)GetValue(IsFocusedProperty);
        }

        internal set
        {
            SetValue(IsFocusedProperty, value);
        }
    }
	
	 private static void OnIsFocusedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        (obj as C1RangeSlider).ChangeVisualStateFocus(true);
    }
        #endregion internal
        #region validation

        /// <summary>
        /// The Style provided to the ValidationDecorator and ToolTip.
        /// </summary>
        public System.Windows.Style ValidationDecoratorStyle
        {
            get
            {
                return (System.Windows.Style)GetValue(ValidationDecoratorStyleProperty);
            }

            set
            {
                SetValue(ValidationDecoratorStyleProperty, value);
            }
        }

		/// <summary>
        /// Determines MouseOver's Brush.
        /// </summary>
        public System.Windows.Media.Brush MouseOverBrush
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(MouseOverBrushProperty);
            }

            set
            {
                SetValue(MouseOverBrushProperty, value);
            }
        }

		/// <summary>
        /// Determines Pressed's Brush.
        /// </summary>
        public System.Windows.Media.Brush PressedBrush
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(PressedBrushProperty);
            }

            set
            {
                SetValue(PressedBrushProperty, value);
            }
        }

		/// <summary>
        /// Determines Focus Brush.
        /// </summary>
        public System.Windows.Media.Brush FocusBrush
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(FocusBrushProperty);
            }

            set
            {
                SetValue(FocusBrushProperty, value);
            }
        }
        #endregion validation
        #endregion dependency properties

        #region event handlers
        /// <summary>
        /// Indicates when control loses focus.
        /// </summary>
        private void OnControlLostFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocused = false;
        }

		/// <summary>
        /// Indicates when control gets focus.
        /// </summary>
        private void OnControlGotFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocused = true;
        }
		
		#region common
		/// <summary>
        /// Changes the common visual state according to the current control state.
        /// </summary>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // Disabled takes precedence. When the control is enabled, a real pointer hover or
            // ForceMouseOver selects MouseOver, and otherwise Normal is chosen. useTransitions is
            // false when called at load and template time, and true for live changes.
            if (this.IsEnabled)
            {
                if (this.IsMouseOver || ForceMouseOver)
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
        /// Changes the focus visual state according to the current focus state.
        /// </summary>
        protected void ChangeVisualStateFocus(bool useTransitions)
        {
            // Follows the IsFocused property rather than the element's own keyboard focus, so
            // focus on a child thumb also counts.
            if (IsFocused)
            {
                VisualStateHelper.GoToState(this, "Focused", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
            }
        }
		#endregion common
        #endregion event handlers
    }
}

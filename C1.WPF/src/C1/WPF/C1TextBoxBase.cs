/*
 * A TextBox base that keeps an extra C1Text dependency property in step with Text, shows a
 * watermark state and its own focus state, and raises an internal TextCommitted event once an edit
 * has settled. The constructor wires load, focus and text-composition handlers. OnApplyTemplate
 * then fetches the template parts and binds the private InternalText property to Text; that
 * property's callback copies Text into C1Text and refreshes the watermark. Edits are tracked as
 * bits in _state: the Text property callback and the TextChanged event each set or consume a
 * pending flag, so the later of the two raises TextCommitted, while the IME composition flags hold
 * commits back. The IsFocused property, set from GotFocus and LostFocus, drives select-on-focus,
 * the watermark and the Focused/Unfocused visual states.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Globalization;
namespace C1.WPF
{
    /// <summary>
    /// Common base for WPF TextBox-derived controls.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [LicenseProvider]
    [TemplatePart(Name = C1TextBoxBase.WatermarkElementName, Type = typeof(ContentControl))]
    [TemplatePart(Name = C1TextBoxBase.FocusVisualElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = C1TextBoxBase.RootElementElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = C1TextBoxBase.PART_ContentHostElementName, Type = typeof(FrameworkElement))]
    [TemplateVisualState(Name = "Unwatermarked", GroupName = "WatermarkStates")]
    [TemplateVisualState(Name = "Watermarked", GroupName = "WatermarkStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [StyleTypedPropertyAttribute(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
    public class C1TextBoxBase : TextBox, INotifyPropertyChanged
    {
        internal Storyboard transitionStoryboard;


        /// <summary>
        /// Holds IsTabStop as it was when UpdateIsTabStop last saw the control disabled; it stays
        /// null until that first happens, and until then nothing is restored.
        /// </summary>
        private Boolean? isTabStopToRestore;

        /// <summary>
        /// Bits kept in _state through SetState and GetState. The input, composition and pending
        /// flags each have their own bit, so several can be set at once, and an OR-ed mask can test
        /// or clear them together.
        /// </summary>
        private enum TextChangeFlags
        {
            InputStarted = 4,
            CompositionUpdated = 8,
            CompositionStarted = 16,
            SpareFlag = 32,
            SpareFlagAlias = 32,
            ChangePending = 64,
            PropertyChangePending = 128
        }

        /// <summary>
        /// Identifies the <see cref="C1Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty C1TextProperty
              = DependencyProperty.Register("C1Text",
                             typeof(string), typeof(C1TextBoxBase),
                             new PropertyMetadata("", (d, e) =>
                             {
                                 var tb = d as C1TextBoxBase;
                                 string newText = e.NewValue as string;
                                 // Copies a new C1Text into Text only when the two differ, which
                                 // stops the Text-to-C1Text copies in the OnTextChanged methods
                                 // from echoing back. A null C1Text becomes an empty Text.
                                 if (tb.Text != newText)
                                 {
                                     tb.Text = newText ?? string.Empty;
                                 }
                             }
                             ));

        /// <summary>
        /// Private target for the binding to Text made in SetConstantBindings. Its change callback
        /// is how OnTextChanged(DependencyPropertyChangedEventArgs) learns of each Text change and
        /// updates C1Text and the watermark.
        /// </summary>
        private static readonly DependencyProperty InternalTextProperty
              = DependencyProperty.Register("InternalText",
                             typeof(string), typeof(C1TextBoxBase),
                             new PropertyMetadata("", (d, e) => (d as C1TextBoxBase).OnTextChanged(e)));

        /// <summary>
        /// Assigns the public dependency property fields declared below without initializers. The
        /// Watermark property is registered under WatermarkElementName, whose value matches the CLR
        /// property name.
        /// </summary>
        static C1TextBoxBase()
        {
            SelectionBackgroundProperty = DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(C1TextBoxBase));
            SelectionForegroundProperty = DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(C1TextBoxBase));
            WatermarkProperty = DependencyProperty.Register(WatermarkElementName, typeof(object), typeof(C1TextBoxBase), new PropertyMetadata(OnWatermarkPropertyChanged));
            IsFocusedProperty = DependencyProperty.Register("IsFocused", typeof(bool), typeof(C1TextBoxBase), new PropertyMetadata(OnIsFocusedPropertyChanged));
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1TextBoxBase), null);
            // The default OnDefaultSelection makes DoSelectOnFocus select all text on focus only
            // when the caret is at 0 with nothing selected.
            SelectOnFocusProperty = DependencyProperty.Register("SelectOnFocus", typeof(SelectOnFocusCondition), typeof(C1TextBoxBase), new PropertyMetadata(SelectOnFocusCondition.OnDefaultSelection));
            FocusCuesVisibilityProperty = DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1TextBoxBase), new PropertyMetadata(Visibility.Visible));
            DisabledCuesVisibilityProperty = DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1TextBoxBase), new PropertyMetadata(Visibility.Visible));
            ValidationDecoratorStyleProperty = DependencyProperty.Register("ValidationDecoratorStyle", typeof(Style), typeof(C1TextBoxBase), null);
            MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TextBoxBase), null);
            FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1TextBoxBase), null);

            // Points the default style lookup at this type, so the theme style and template keyed
            // on C1TextBoxBase apply instead of the plain TextBox ones.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1TextBoxBase), new FrameworkPropertyMetadata(typeof(C1TextBoxBase)));
            // Adds OnTextPropertyChanged to Text's metadata for this type, so each Text value
            // change also reaches OnTextValueChanged in the commit tracking.
            TextProperty.OverrideMetadata(typeof(C1TextBoxBase), new FrameworkPropertyMetadata(OnTextPropertyChanged));
            IsEnabledProperty.OverrideMetadata(typeof(C1TextBoxBase), new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// Shared construction step: calls the license helper, sets the initial watermark state,
        /// then subscribes the text-sync and IME handlers.
        /// </summary>
        private void Init()
        {
            C1.Util.Licensing.LicenseHelper.License(typeof(C1TextBoxBase), this);

            // call here to set default watermark property values.
            UpdateIsWatermarked();

            // The plain TextChanged subscription keeps C1Text current. The AddHandler call below
            // passes handledEventsToo true, so OnTextChanged_EnsureTextValue runs even when
            // another handler has marked the event handled, and commit tracking sees every change.
            this.TextChanged += OnTextChanged;
            // These composition handlers set the IME flags that OnTextChangedBackup and
            // OnTextValueChanged consult before committing.
            this.AddHandler(TextCompositionManager.TextInputStartEvent, new TextCompositionEventHandler(OnTextInputStart));
            this.AddHandler(TextCompositionManager.TextInputUpdateEvent, new TextCompositionEventHandler(OnTextInputUpdate));
            this.AddHandler(TextCompositionManager.PreviewTextInputEvent, new TextCompositionEventHandler(OnPreviewTextInput));
            this.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnTextChanged_EnsureTextValue), true);
        }

        #region Watermark
        //
        // Summary:
        //     Identifies the Watermark dependency property.
        public static readonly DependencyProperty WatermarkProperty;
        //
        // Summary:
        //     Identifies whether the object has the input focus.
        public static readonly DependencyProperty IsFocusedProperty;
        //
        // Summary:
        //     Identifies the T:System.Windows.Controls.ContentControl part.
        internal ContentControl _elementWatermark;
        internal const string WatermarkElementName = "Watermark";

        /// <summary>
        /// Chooses Watermarked or Unwatermarked from IsWatermarked. Passing false jumps straight to
        /// the state, as on load and on template apply.
        /// </summary>
        protected void ChangeVisualStateWatermark(bool useTransitions)
        {
            if (IsWatermarked)
            {
                VisualStateHelper.GoToState(this, "Watermarked", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Unwatermarked", useTransitions);
            }
        }
        #endregion Watermark

        #region Focus
        //
        // Summary:
        //     Identifies the CornerRadius dependency property.
        public static readonly DependencyProperty CornerRadiusProperty;
        public static readonly DependencyProperty SelectOnFocusProperty;
        public static readonly DependencyProperty FocusCuesVisibilityProperty;
        public static readonly DependencyProperty DisabledCuesVisibilityProperty;
        public static readonly DependencyProperty ValidationDecoratorStyleProperty;
        //
        // Summary:
        //     Identifies the T:System.Windows.FrameworkElement part.
        internal FrameworkElement _elementFocusVisual;
        internal const string FocusVisualElementName = "FocusVisual";
        //
        // Summary:
        //     Identifies the T:System.Windows.FrameworkElement part.
        internal FrameworkElement _elementRootElement;
        internal const string RootElementElementName = "RootElement";

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public static readonly DependencyProperty SelectionBackgroundProperty;
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public static readonly DependencyProperty SelectionForegroundProperty;

        public static readonly DependencyProperty MouseOverBrushProperty;
        public static readonly DependencyProperty FocusBrushProperty;

        //
        // Summary:
        //     Identifies the T:System.Windows.FrameworkElement part.
        internal FrameworkElement _elementPART_ContentHost;
        internal const string PART_ContentHostElementName = "PART_ContentHost";

        /// <summary>
        /// Reads this class's own IsFocused property, which hides UIElement.IsFocused and is set by
        /// the GotFocus and LostFocus handlers.
        /// </summary>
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
        #endregion Focus

        #region KeyDownEvent
        /// <summary>
        /// Hides UIElement.KeyDown. OnKeyDown raises it before the TextBox's own key processing,
        /// and a subscriber that sets Handled stops that processing.
        /// </summary>
        public event KeyEventHandler KeyDown;
        #endregion KeyDownEvent

        #region Text

        /// <summary>Gets or sets the text, kept in sync with <see cref="TextBox.Text"/>.</summary>
        public string C1Text
        {
            get { return (string)GetValue(C1TextProperty); }
            set { SetValue(C1TextProperty, value); }
        }
        #endregion Text

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used for IsWatermarked, which is computed on each read and has no dependency property to
        /// notify bindings.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }            
        }
        #endregion

        #region IsWatermarked
        public virtual bool IsWatermarked
        {
            get
            {
                // A read-only control is watermarked whenever it has no text;
                // otherwise it also has to be unfocused.
                if (IsReadOnly)
                {
                    return String.IsNullOrEmpty(Text);
                }
                else
                {
                    // For example, an empty editable box shows the watermark while unfocused and
                    // drops it on focus, whereas an empty read-only box keeps it even when
                    // focused; any text removes it in both cases.
                    return !IsFocused && String.IsNullOrEmpty(Text);
                }
            }
        }
        #endregion IsWatermarked

        #region SelectionBackground
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public Brush SelectionBackground
        {
            get { return (Brush)GetValue(SelectionBackgroundProperty); }
            set { SetValue(SelectionBackgroundProperty, value); }
        }
        #endregion SelectionBackground

        #region SelectionForeground
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public Brush SelectionForeground
        {
            get { return (Brush)GetValue(SelectionForegroundProperty); }
            set { SetValue(SelectionForegroundProperty, value); }
        }
        #endregion SelectionForeground

        #region OnIsFocusedChanged(), OnTextChanged(), and UpdateIsWatermarked()

        /// <summary>
        /// Raised when a text change settles: by OnTextChangedBackup or OnTextValueChanged when the
        /// second notification of an edit arrives or typed input completes, and by
        /// OnPreviewTextInput when a composition ends with empty text after a suggestion.
        /// </summary>
        internal event EventHandler TextCommitted;
        internal virtual void RaiseTextCommitted()
        {
            if (this.TextCommitted != null)
            {
                this.TextCommitted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Always selects all text. OnDefaultSelection does so only when the caret is at 0 with no
        /// selection, so an existing caret position or selection is kept. Any other condition
        /// leaves the selection alone.
        /// </summary>
        internal virtual void DoSelectOnFocus()
        {
            if (SelectOnFocus == SelectOnFocusCondition.Always ||
                (SelectOnFocus == SelectOnFocusCondition.OnDefaultSelection && SelectionStart == 0 && SelectionLength == 0))
            {
                // Any exception from Select is swallowed, so a failed selection does not interrupt
                // the focus change.
                try
                {
                    Select(0, Text.Length);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Runs from the IsFocused callback before the focus visual state changes. Text is selected
        /// only on gaining focus while enabled, but the watermark is refreshed on both gain and
        /// loss, since IsWatermarked depends on focus.
        /// </summary>
        protected virtual void OnIsFocusedChanged(bool oldValue)
        {
            if (IsFocused && IsEnabled)
            {
                DoSelectOnFocus();
            }
            UpdateIsWatermarked();
        }

        /// <summary>
        /// Callback of the private InternalText binding. It mirrors Text into C1Text when they
        /// differ; together with the check in the C1Text callback, this stops the two properties
        /// from updating each other in a loop.
        /// </summary>
        protected virtual void OnTextChanged(DependencyPropertyChangedEventArgs e)
        {
            if ((string)e.NewValue != (string)GetValue(C1TextProperty))
            {
                SetValue(C1TextProperty, e.NewValue);
            }
            UpdateIsWatermarked();
        }

        /// <summary>
        /// Moves to the matching watermark visual state with transitions, then tells
        /// PropertyChanged listeners that IsWatermarked may have changed.
        /// </summary>
        protected void UpdateIsWatermarked()
        {
            ChangeVisualStateWatermark(true);
            RaisePropertyChanged("IsWatermarked");
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        private void UpdateIsTabStop(bool useTransitions)
        {
            // Remembers IsTabStop while the control is disabled and restores it
            // once the control is enabled again.
            if (IsEnabled)
            {
                // For example, with IsTabStop true the control is disabled: true is saved and
                // IsTabStop becomes false; on re-enabling it is set back to true. The saved value
                // is kept, so each later enabled call writes it again.
                if (isTabStopToRestore.HasValue)
                {
                    IsTabStop = isTabStopToRestore.Value;
                }
            }
            else
            {
                isTabStopToRestore = IsTabStop;
                IsTabStop = false;
            }
        }

        #endregion OnIsFocusedChanged(), OnTextChanged(), and UpdateIsWatermarked()


        #region ** apply watermark
        /// <summary>
        /// Acts only when the template has a Watermark part and the Watermark value is a Control.
        /// It takes that control out of tab order and hit testing, so Tab and clicks go to the text
        /// box beneath it.
        /// </summary>
        internal virtual void UpdateWatermarkElement(object oldValue)
        {
            if (_elementWatermark != null)
            {
                Control watermark = this.Watermark as Control;
                if (watermark != null)
                {
                    watermark.IsTabStop = false;
                    watermark.IsHitTestVisible = false;
                }
            }
        }
        #endregion ** apply watermark

        /// <summary>
        /// Static callback added to Text's metadata; it forwards to the instance's commit tracking.
        /// </summary>
        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1TextBoxBase)d).OnTextValueChanged(e);
        }

        #region Text/C1Text
        private void OnTextChanged_EnsureTextValue(object sender, TextChangedEventArgs e)
        {
            OnTextChangedBackup(e);
        }

        /// <summary>
        /// Handles every TextChanged event. The composition flags are checked first:
        /// CompositionStarted and CompositionUpdated are each cleared when seen, and the method
        /// goes on only if both were set or neither was. An event where just one is set is ignored.
        /// </summary>
        private void OnTextChangedBackup(TextChangedEventArgs e)
        {
            bool compositionStarted = false;
            if (GetState(TextChangeFlags.CompositionStarted))
            {
                compositionStarted = true;
                SetState(TextChangeFlags.CompositionStarted, false);

                if (!GetState(TextChangeFlags.CompositionUpdated))
                {
                    return;
                }
            }
            if (GetState(TextChangeFlags.CompositionUpdated))
            {
                SetState(TextChangeFlags.CompositionUpdated, false);

                if (!compositionStarted)
                {
                    return;
                }
            }
            // Typed input commits at once: InputStarted and both pending flags are cleared, then
            // TextCommitted is raised.
            if (GetState(TextChangeFlags.InputStarted))
            {
                SetState(TextChangeFlags.InputStarted, false);
                SetState(TextChangeFlags.ChangePending | TextChangeFlags.PropertyChangePending, false);
                RaiseTextCommitted();
                return;
            }
            // The Text property callback already ran for this edit, so this event is the second
            // notification and commits.
            if (GetState(TextChangeFlags.PropertyChangePending))
            {
                RaiseTextCommitted();
                SetState(TextChangeFlags.PropertyChangePending, false);
                return;
            }
            // No property change has been seen yet, so the event is marked pending. For example,
            // if the event arrives before the Text callback, ChangePending is set here; the
            // callback then finds it, raises TextCommitted and clears it.
            SetState(TextChangeFlags.ChangePending, true);
        }

        /// <summary>
        /// Counterpart of OnTextChangedBackup for the Text property callback. While
        /// CompositionUpdated is set, nothing is recorded. Otherwise a pending event is consumed
        /// with a commit, or PropertyChangePending is set for the next TextChanged event to
        /// consume.
        /// </summary>
        private void OnTextValueChanged(DependencyPropertyChangedEventArgs e)
        {
            if (GetState(TextChangeFlags.CompositionUpdated))
            {
                return;
            }
            if (GetState(TextChangeFlags.ChangePending))
            {
                RaiseTextCommitted();
                SetState(TextChangeFlags.ChangePending, false);
                return;
            }
            SetState(TextChangeFlags.PropertyChangePending, true);
        }

        /// <summary>
        /// Handles IME text input start.
        /// </summary>
        private void OnTextInputStart(object sender, TextCompositionEventArgs e)
        {
            // Starts a new input: the remembered suggestion is reset and InputStarted is set.
            // CompositionStarted is set only if the composition already carries text.
            _previousSuggestion = null;

            SetState(TextChangeFlags.InputStarted, true);
            SetState(TextChangeFlags.CompositionStarted, !string.IsNullOrEmpty(e.TextComposition.CompositionText));
        }

        /// <summary>
        /// Handles IME text input update.
        /// </summary>
        private void OnTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // CompositionUpdated follows whether the composition currently has text, so an empty
            // update clears it.
            SetState(TextChangeFlags.CompositionUpdated, !string.IsNullOrEmpty(e.TextComposition.CompositionText));

            // Keep track of the suggestion to inspect when the input ends.
            _previousSuggestion = e.TextComposition.CompositionText;
        }

        /// <summary>
        /// Handles IME text input end.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Here is where we detect when the IME composition was cancelled
            if (string.IsNullOrEmpty(e.Text) && !string.IsNullOrEmpty(_previousSuggestion))
            {
                // _previousSuggestion is reset only in OnTextInputStart, so here it still holds
                // the text of the last update.
                RaiseTextCommitted();
            }

        }
        #endregion Text/C1Text

        #region GetState
        /// <summary>
        /// Gets if the provided state flag is set.
        /// </summary> 
        private bool GetState(TextChangeFlags state)
        {
            // True only if every bit of the mask is set; a mask of ChangePending |
            // PropertyChangePending needs both.
            return (_state & state) == state;
        }
        #endregion GetState

        #region SetState
        /// <summary>
        /// Sets or clears the provided state flag.
        /// </summary> 
        private void SetState(TextChangeFlags state, bool value)
        {
            // A combined mask sets or clears all its bits at once; the typed-input commit path
            // uses this to drop both pending flags in one call.
            if (value)
            {
                _state |= state;
            }
            else
            {
                _state &= ~state;
            }
        }
        #endregion SetState

        #region Watermark
        //
        // Summary:
        //     Gets or sets an optional element to accent the text box.
        //
        // Returns:
        //     The content of the watermark System.Windows.FrameworkElement. The default
        //     is null.
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Passes the old value to the virtual UpdateWatermarkElement; the base version acts only
        /// on the current Watermark value.
        /// </summary>
        private static void OnWatermarkPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as C1TextBoxBase;
            object oldValue = e.OldValue;
            target.UpdateWatermarkElement(oldValue);
        }
        #endregion Watermark

        #region Focus
        /// <summary>
        /// OnIsFocusedChanged refreshes the selection and watermark before the focus visual state
        /// is updated with transitions.
        /// </summary>
        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
          var target = d as C1TextBoxBase;
          bool oldValue = (bool)e.OldValue;
          target.OnIsFocusedChanged(oldValue);
          target.ChangeVisualStateFocus( true );
        }

        /// <summary>
        /// Hides UIElement.IsFocused with a dependency property that has a private setter; only
        /// This_OnGotFocus and This_OnLostFocus write it.
        /// </summary>
        public bool IsFocused
        {
            get { return (bool)GetValue(IsFocusedProperty); }
            private set { SetValue(IsFocusedProperty, value); }
        }
        //
        // Summary:
        //     Gets or sets the radius for the corners of the control's border.
        //
        // Returns:
        //     The System.Windows.CornerRadius of the control's border. The default is a
        //     System.Windows.CornerRadius with coordinates of (0,0,0,0).
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        //
        // Summary:
        //     Gets or sets the condition under which the text should be selected when focused.
        //
        // Returns:
        //     The condition under which the text should be selected when focused. The
        //     default is T:C1.WPF.SelectOnFocusCondition.OnDefaultSelection.
        public SelectOnFocusCondition SelectOnFocus
        {
            get { return (SelectOnFocusCondition)GetValue(SelectOnFocusProperty); }
            set { SetValue(SelectOnFocusProperty, value); }
        }
        //
        // Summary:
        //     Gets or sets whether the focus cues are visible.
        //
        // Returns:
        //     The visibility of the focus cues. The default is System.Windows.Visibility.Visible.
        public Visibility FocusCuesVisibility
        {
            get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
            set { SetValue(FocusCuesVisibilityProperty, value); }
        }
        //
        // Summary:
        //     Gets or sets whether the disabled cues are visible.
        //
        // Returns:
        //     The visibility of the disabled cues. The default is System.Windows.Visibility.Visible.
        public Visibility DisabledCuesVisibility
        {
            get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
            set { SetValue(DisabledCuesVisibilityProperty, value); }
        }
        //
        // Summary:
        //     Gets or sets the style for the validation decorator.
        //
        // Returns:
        //     The style for the validation decorator.
        public Style ValidationDecoratorStyle
        {
            get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
            set { SetValue(ValidationDecoratorStyleProperty, value); }
        }
        //
        // Summary:
        //     Gets or sets the brush used when the mouse is over the control.
        //
        // Returns:
        //     The Brush brush.
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }
        //
        // Summary:
        //     Gets or sets the brush used when the control has the focus.
        //
        // Returns:
        //     The Brush brush.
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }
        #endregion Focus

        private void This_OnLostFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocused = false;           
        }

        private void This_OnGotFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocused = true;           
        }

        /// <summary>
        /// Subscribes the load and focus handlers, then runs Init for licensing, the initial
        /// watermark state and the text handlers.
        /// </summary>
        public C1TextBoxBase()
            : base()
        {
            Loaded += OnLoaded;
            GotFocus += This_OnGotFocus;
            LostFocus += This_OnLostFocus;

            Init();
        }



        #region Template

        /// <summary>
        /// Watermark and FocusVisual are optional parts, while RootElement and PART_ContentHost are
        /// required. Any problem VerifyTemplateChild reports is gathered into errorText.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errorText = String.Empty;

            base.OnApplyTemplate();

            _elementWatermark = GetTemplateChild<ContentControl>(WatermarkElementName, false, ref errorText);
            _elementFocusVisual = GetTemplateChild<FrameworkElement>(FocusVisualElementName, false, ref errorText);
            _elementRootElement = GetTemplateChild<FrameworkElement>(RootElementElementName, true, ref errorText);
            _elementPART_ContentHost = GetTemplateChild<FrameworkElement>(PART_ContentHostElementName, true, ref errorText);

            // When errorText is set, a missing template returns quietly and design mode throws
            // nothing; otherwise an exception carries the details. Only a template without
            // problems gets the visual states and the InternalText binding.
            if (!String.IsNullOrEmpty(errorText))
            {
                if (Template == null)
                {
                    return;
                }
                else if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1TextBoxBase." +
                        "\nDetails: {0}",
                        errorText));
                }
            }
            else
            {
                // States are set without transitions, so a freshly applied template starts in the
                // right state instead of animating into it.
                ChangeVisualStateWatermark(false);
                ChangeVisualStateFocus(false);

                SetConstantBindings();
            }
        }

        /// <summary>
        /// Sets up the current watermark content, binds InternalText to this control's Text so its
        /// callback sees each Text change, and updates the watermark state for the current text.
        /// </summary>
        private void SetConstantBindings()
        {
            UpdateWatermarkElement(null);
            SetBinding(InternalTextProperty, new Binding().From(this, x => x.Text));
            UpdateIsWatermarked();
        }

        /// <summary>
        /// Returns null when the part is missing or is not a T, after VerifyTemplateChild has
        /// checked it against the required flag.
        /// </summary>
        private T GetTemplateChild<T>(string name, bool required, ref string errorText) where T : class
        {
            DependencyObject child = this.GetTemplateChild(name);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, child, required, ref errorText);
            return child as T;
        }

        /// <summary>
        /// Same check for a keyed entry in the given element's Resources; GetStoryboard applies it
        /// to Storyboard resources.
        /// </summary>
        private static T GetTemplateResource<T>(FrameworkElement templateParent, string name, bool required, ref string errorText) where T : class
        {
            var resource = templateParent.Resources[name];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, resource, required, ref errorText);
            return resource as T;
        }
        
        private static Storyboard GetStoryboard(FrameworkElement templateParent, string name, bool required, ref string errorText)
        {
            return GetTemplateResource<Storyboard>(templateParent, name, required, ref errorText);
        }

        #region Events

        /// <summary>
        /// Copies Text into C1Text on each TextChanged event, separately from the InternalText
        /// binding, so C1Text stays current even before a template has been applied.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if ((string)GetValue(C1TextProperty) != Text)
            {
                SetValue(C1TextProperty, Text);
            }
            
        }
        
        /// <summary>
        /// On load, the watermark and focus states are set without transitions.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateWatermark(false);
            ChangeVisualStateFocus(false);
        }
        #endregion Events

        #endregion

        // state bag of flags
        private TextChangeFlags _state;
        /// <summary>
        /// Last composition text recorded by OnTextInputUpdate; cleared at input start and read by
        /// OnPreviewTextInput.
        /// </summary>
        private string _previousSuggestion;
    }
}

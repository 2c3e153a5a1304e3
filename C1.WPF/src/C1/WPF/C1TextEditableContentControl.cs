/*
 * Hosts a value that is shown through a content presenter when idle and edited as text in a
 * C1TextBoxBase template part, converting between the two with ContentConverter or, without one,
 * ToString. A ContentValue change is turned into text, offered to ValidateInput handlers and, if
 * accepted, written into the text box with everything selected; on leaving edit mode the text is
 * converted back into ContentValue. The key recorded in PreviewKeyDown decides, in the following
 * TextChanged, whether TextEdited handlers may rewrite or cancel the change, and key up of Return
 * or Escape runs validation and cancellation. The text box is left alone until OnApplyTemplate has
 * resolved both parts and set _isLoaded, while the watermark state is recomputed on every value or
 * edit-mode change.
 */
using System;
using System.ComponentModel;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Globalization;
using System.Linq;

namespace C1.WPF
{
    #region Delegates for Events


    /// <summary>
    /// Carries one text to ValidateInput handlers; ValidateInputText creates it with IsValidInput
    /// already true, so a handler rejects the text by setting it false, and because every
    /// subscriber sees the same instance the last write wins.
    /// </summary>
    public class ValidateInputEventArgs : EventArgs
    {
        string _input;
        // gets the input text.
        public string Input
        {
            get
            {
                return _input;
            }
            internal set
            {
                _input = value;
            }
        }

        // validity of the input
        bool _isValidInput;
        public bool IsValidInput
        {
            get
            {
                return _isValidInput;
            }
            set
            {
                _isValidInput = value;
            }
        }
    }

    #endregion
    /// <summary>
    /// The template must supply a C1TextBoxBase named EditControl and a ContentPresenter named
    /// ContentControl; OnApplyTemplate throws outside design mode when either lookup reports a
    /// problem.
    /// </summary>
    [TemplatePart(Name = C1TextEditableContentControl.EditControlElementName, Type = typeof(C1TextBoxBase))]
    [TemplatePart(Name = C1TextEditableContentControl.ContentControlElementName, Type = typeof(ContentPresenter))]
    [TemplateVisualState(Name = "Unwatermarked", GroupName = "WatermarkStates")]
    [TemplateVisualState(Name = "Watermarked", GroupName = "WatermarkStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    [StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
    public class C1TextEditableContentControl : C1EditableContentControl
    {
        #region Fields and Definitions

        #region Delegates

        /// <summary>
        /// Raised when ContentValue changes and on key up of Return or Escape; clearing
        /// IsValidInput rejects the text.
        /// </summary>
        public event EventHandler<ValidateInputEventArgs> ValidateInput;
        /// <summary>
        /// Raised from the text box's PreviewKeyDown, after the key has been recorded for
        /// TextChanged processing.
        /// </summary>
        public event EventHandler<KeyEventArgs> TextBoxKeyDown;
        /// <summary>
        /// Raised on every key up of the text box, after the built-in Return and Escape handling;
        /// marking an Escape key up handled keeps the control in edit mode.
        /// </summary>
        public event EventHandler<KeyEventArgs> TextBoxKeyUp;
        /// <summary>
        /// Raised from TextChanged when the last key could have produced the change; handlers can
        /// replace the text and selection start, or cancel to restore the previous text.
        /// </summary>
        public event EventHandler<TextEditedEventArgs> TextEdited;

        #endregion
        /// <summary>
        /// Text and selection as of the end of the last TextChanged, used to restore them when a
        /// TextEdited handler cancels and to detect growth during IME input.
        /// </summary>
        private string _lastText = string.Empty;
        private int _lastSelectionStart, _lastSelectionLength;
        /// <summary>
        /// Key of the most recent PreviewKeyDown; it stays null until the first key press, so text
        /// changes made before any typing raise no TextEdited.
        /// </summary>
        internal C1KeyEventArgs lastKeyEventArgs;
        /// <summary>
        /// Text at the start of the current edit, captured by OnEditStarted; IsDirty compares
        /// against it and OnEditCanceled restores it.
        /// </summary>
        private string _initialText;
        /// <summary>
        /// True once OnApplyTemplate has resolved the parts without errors and reset to false on
        /// failure; value and edit-mode changes skip the text box while it is false.
        /// </summary>
        internal bool _isLoaded;

        #region Part Properties

        internal C1TextBoxBase _elementEditControl;
        internal const string EditControlElementName = "EditControl";
        internal ContentPresenter _elementContentControl;
        internal const string ContentControlElementName = "ContentControl";
        #endregion

        #region Props

        /// <summary>
        /// Null until the template has been applied.
        /// </summary>
        public C1TextBoxBase EditTextBox
        {
            get
            {
                return _elementEditControl;
            }
        }
        #endregion

        #endregion
        #region DepProps

        #region TextAligment
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment),
            typeof(C1TextEditableContentControl),
            null);

        public TextAlignment TextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(TextAlignmentProperty);
            }
            set
            {
                SetValue(TextAlignmentProperty, value);
            }
        }
        #region Watermark

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(object),
            typeof(C1TextEditableContentControl),
            null);

        public object Watermark
        {
            get
            {
                return GetValue(WatermarkProperty);
            }
            set
            {
                SetValue(WatermarkProperty, value);
            }
        }
        #endregion

        #region IsWatermarked

        /// <summary>
        /// True when the control is idle with no value; it is set by UpdateIsWatermarked, and each
        /// change moves the control to the Watermarked or Unwatermarked visual state with
        /// transitions.
        /// </summary>
        public static readonly DependencyProperty IsWatermarkedProperty =
            DependencyProperty.Register("IsWatermarked", typeof(bool),
            typeof(C1TextEditableContentControl),
            new PropertyMetadata(new PropertyChangedCallback(OnIsWatermarkedChanged)));

        public bool IsWatermarked
        {
            get
            {
                return (bool)GetValue(IsWatermarkedProperty);
            }
            internal set
            {
                SetValue(IsWatermarkedProperty, value);
            }
        }

        private static void OnIsWatermarkedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1TextEditableContentControl).ChangeVisualStateWatermark(true);
        }
        /// <summary>
        /// Called with transitions on property change and without them on Loaded and after a
        /// successful template apply, so the initial state appears without animation.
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
        #endregion

        public static readonly DependencyProperty FocusCuesVisibilityProperty =
            DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1TextEditableContentControl),
            new PropertyMetadata(Visibility.Visible ));
        public System.Windows.Visibility FocusCuesVisibility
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

        public static readonly DependencyProperty DisabledCuesVisibilityProperty =
            DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1TextEditableContentControl),
            new PropertyMetadata(Visibility.Visible));
        public System.Windows.Visibility DisabledCuesVisibility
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

        public static readonly DependencyProperty ValidationDecoratorStyleProperty =
            DependencyProperty.Register("ValidationDecoratorStyle", typeof(Style),
            typeof(C1TextEditableContentControl),
            null);
        public Style ValidationDecoratorStyle
        {
            get
            {
                return (Style)GetValue(ValidationDecoratorStyleProperty);
            }
            set
            {
                SetValue(ValidationDecoratorStyleProperty, value);
            }
        }

        public static readonly DependencyProperty SelectionBackgroundProperty =
            DependencyProperty.Register("SelectionBackground", typeof(Brush),
            typeof(C1TextEditableContentControl),
            null);
        /// <summary>
        /// Hidden from the designer property grid and from IntelliSense.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Brush SelectionBackground
        {
            get
            {
                return (Brush)GetValue(SelectionBackgroundProperty);
            }
            set
            {
                SetValue(SelectionBackgroundProperty, value);
            }
        }

        public static readonly DependencyProperty SelectionForegroundProperty =
            DependencyProperty.Register("SelectionForeground", typeof(Brush),
            typeof(C1TextEditableContentControl),
            null);
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Brush SelectionForeground
        {
            get
            {
                return (Brush)GetValue(SelectionForegroundProperty);
            }
            set
            {
                SetValue(SelectionForegroundProperty, value);
            }
        }

        public static readonly DependencyProperty CaretBrushProperty =
            DependencyProperty.Register("CaretBrush", typeof(Brush),
            typeof(C1TextEditableContentControl),
            null);

        public Brush CaretBrush
        {
            get
            {
                return (Brush)GetValue(CaretBrushProperty);
            }
            set
            {
                SetValue(CaretBrushProperty, value);
            }
        }

        #endregion

        #endregion
        #region Event Handlers

        /// <summary>
        /// Validation logic for the entered text.
        /// </summary>
        private bool ValidateInputText(string input)
        {
            // IsValidInput starts true, so text is accepted when no handler is attached or none
            // objects.
            var e = new ValidateInputEventArgs()
            {
                Input = input,
                IsValidInput = true
            };
            if (ValidateInput != null)
            {
                //fire event
                ValidateInput(this, e);
            }
            return e.IsValidInput;
        }

        private void SetEditElementToValue(object value)
        {
            if (_elementEditControl != null)
            {
                // A null from the converter becomes an empty string.
                var text = WriteEditText(value) ?? "";
                // _lastText is updated before Text is assigned so that, if the assignment's
                // TextChanged leads a TextEdited handler to cancel, the restore uses the new text
                // rather than the previous one.
                _lastText = text;
                _elementEditControl.Text = text;
                // Everything is selected so typing replaces the whole value; a
                // NullReferenceException from Select is swallowed, leaving the text set but
                // unselected.
                try
                {
                    _elementEditControl.Select(0, _elementEditControl.Text.Length);
                }
                catch (NullReferenceException) { }
            }
        }
        /// <summary>
        /// ContentConverter takes precedence over ToString; a null value without a converter yields
        /// an empty string.
        /// </summary>
        private string WriteEditText(object val)
        {
            if (ContentConverter != null)
            {
                return ContentConverter.ConvertToString(val);
            }
            else if (val != null)
            {
                return val.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Updates element content when control goes in/out of edit mode.
        /// </summary>
        protected override void OnIsInEditModeChanged(bool oldValue)
        {
            // Before the template is applied only the watermark is refreshed, and the base class
            // is not notified either.
            if (_isLoaded)
            {
                if (!IsInEditMode)
                {
                    // Leaving edit mode: the edited text is parsed back into ContentValue; without
                    // a converter the edited text is not written back.
                    if (ContentConverter != null)
                    {
                        ContentValue = ContentConverter.ConvertFromString(_elementEditControl.Text);
                    }
                }
                else
                {
                    // Entering edit mode: read-only is refreshed first, then the text box is
                    // loaded with the current value and fully selected.
                    UpdateReadOnlyState();
                    SetEditElementToValue(ContentValue);
                }
                base.OnIsInEditModeChanged(oldValue);
            }
            // Runs even before loading, since edit mode is part of the watermark rule.
            UpdateIsWatermarked();
        }

        internal override void OnContentValueChanged(object oldContentValue, object newContentValue)
        {
            if (_isLoaded)
            {
                // The new value's text is offered to ValidateInput first; when a handler rejects
                // it the text box keeps its previous text, although the visual state is still
                // refreshed.
                if (ValidateInputText(WriteEditText(newContentValue)) && _elementEditControl != null)
                {
                    SetEditElementToValue(newContentValue);
                }

                UpdateVisualState();
            }
            UpdateIsWatermarked();
        }
        #endregion

        #region Public methods

        #region Keys

        /// <summary>
        /// Checks whether a possible string can be shown on the screen from an entered key.
        /// </summary>
        protected override bool ShouldEnterEditModeOnKeyDown(Key key)
        {
            // Edit mode starts only for keys for which KeyboardUtil returns a string; keys it maps
            // to null leave the control as it is.
            return KeyboardUtil.GetKeyString(new C1KeyEventArgs() { Key = key }) != null;
        }
        #endregion
        #region edit
        /// <summary>
        /// Gets wheter the text has been changed.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                // Dirty means the text differs from the baseline taken when editing started;
                // without a text box it is never dirty.
                return _elementEditControl != null && _elementEditControl.Text != _initialText;
            }
            set
            {
                // Assigning false re-baselines on the current text; assigning true has no effect.
                if (!value && _elementEditControl != null)
                {
                    _initialText = _elementEditControl.Text;
                }
            }
        }

        protected override void OnEditCanceled()
        {
            // Restores the text captured by OnEditStarted before the base class handles the
            // cancel.
            _elementEditControl.Text = _initialText;
            base.OnEditCanceled();
        }
        #endregion

        #endregion


        static C1TextEditableContentControl()
        {
            // Points the default style key at this type so the theme style for
            // C1TextEditableContentControl supplies the template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1TextEditableContentControl), new FrameworkPropertyMetadata(typeof(C1TextEditableContentControl)));
        }

        public C1TextEditableContentControl()
        {
            // The watermark state is reapplied without transitions once the control is loaded.
            Loaded += new RoutedEventHandler(OnControlLoaded);
            InitializeObject();
        }

        private void InitializeObject()
        {
            // Hooking EditStarted lets the text at edit start be captured as the dirty and cancel
            // baseline.
            EditStarted += OnEditStarted;
            // A BooleanStringConverter is the default ContentConverter, so text conversion in both
            // directions goes through it unless replaced.
            ContentConverter = new BooleanStringConverter(true);
            UpdateVisualState();
        }
        public override void OnApplyTemplate()
        {
            string exceptionDetails = String.Empty;
            base.OnApplyTemplate();
            // _isLoaded is set before the parts are fetched and cleared again if any lookup
            // reports a problem.
            _isLoaded = true;
            // Try to get the edit-element
            _elementEditControl = GetTemplateChild<C1TextBoxBase>(EditControlElementName, true, ref exceptionDetails);
            if (_elementEditControl != null)
            {
                // The edit control's handlers are attached as soon as it is found, even if the
                // ContentPresenter lookup then fails.
                InitializeEditControl();
            }
            // Both parts are looked up as required; any problem text goes into exceptionDetails,
            // which is checked below.
            _elementContentControl = GetTemplateChild<ContentPresenter>(ContentControlElementName, true, ref exceptionDetails);

            // If we got any exception details it means and exception occurred trying to get parts from template, and it should be thrown.
            if (!string.IsNullOrEmpty(exceptionDetails))
            {
                _isLoaded = false;
                // With no template at all the failure is ignored without throwing.
                if (Template == null)
                {
                    return;
                }
                // Some exception occurred. If it happened in design-time, let's just ignore it, otherwise throw it.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1TextEditableContentControl.\nDetails: {0}", exceptionDetails));
                }
            }
            else
            {
                // On success the watermark state is set without animation and the parts are wired
                // up.
                ChangeVisualStateWatermark(false);
                //now binding the textbox properties
                ApplyTemplateCore();
            }
        }

        /// <summary>
        /// Returns the named part cast to T, or null when it is absent or of another type, after
        /// letting ApplyTemplateHelper record any problem in exceptionDetails.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string exceptionDetails) where T : class
        {
            DependencyObject child = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref exceptionDetails);
            return child as T;
        }

        /// <summary>
        /// Initializes some properties of the editcontrol.
        /// </summary>
        private void InitializeEditControl()
        {
            // Focus selects all text, key down is recorded for TextChanged, and key up handles
            // Return and Escape.
            _elementEditControl.GotFocus += new RoutedEventHandler(EditTextBox_GotFocus);
            _elementEditControl.PreviewKeyDown += new KeyEventHandler(EditTextBox_PreviewKeyDown);
            _elementEditControl.BindInputMethodProperties(this);
            _elementEditControl.TextChanged += new TextChangedEventHandler(ElementEdit_TextChanged);
            _elementEditControl.KeyUp += new KeyEventHandler(ElementEdit_KeyUp);
            UpdateReadOnlyState();
        }
        private void ApplyTemplateCore()
        {
            // Hands both parts to the base class, then pushes the current ContentValue into the
            // text box through the same path as a value change, validation included.
            EditControl = _elementEditControl;
            ContentControl = _elementContentControl;
            OnContentValueChanged(null, ContentValue);
            UpdateVisualState();

            // The text box caret brush follows this control's CaretBrush through a binding, so
            // later changes apply too.
            Binding bindingCaretBrush = new Binding("CaretBrush") { Source = this };
            _elementEditControl.SetBinding(TextBoxBase.CaretBrushProperty, bindingCaretBrush);
        }
        #region helpers

        /// <summary>
        /// Makes sure that the read-only state of the edit-element is correct.
        /// </summary>
        internal void UpdateReadOnlyState()
        {
            if (_elementEditControl == null)
            {
                return;
            }
            // Read-only whenever the control is disabled or not editable; refreshed when the edit
            // control is set up and on each entry into edit mode.
            _elementEditControl.IsReadOnly = !IsEnabled || !IsEditable;
        }

        internal void UpdateIsWatermarked()
        {
            // Example: ContentValue null, not editing and drop-down closed gives true; entering
            // edit mode or any non-null value gives false.
            IsWatermarked = !IsInEditMode && !IsDropDownOpen && ContentValue == null;
        }
        #endregion

        #region Keystuff

        private void ElementEdit_KeyUp(object sender, KeyEventArgs e)
        {
            // event handler for the TextBoxKeyUp event
            bool handled = false;
            // Return and Escape are handled here; other keys only go on to TextBoxKeyUp.
            switch (e.Key)
            {
                case Key.Return:
                case Key.Escape:
                    // ValidateInput is raised for both keys, since it is evaluated before the
                    // Escape test; Escape, or Return with rejected text, restores the start text
                    // unless the box is empty.
                    if (!ValidateInputText(_elementEditControl.Text) || e.Key == Key.Escape)
                    {
                        if (!string.IsNullOrEmpty(_elementEditControl.Text))
                        {
                            OnEditCanceled();
                        }
                    }

                    handled = true;
                    break;
            }

            if (TextBoxKeyUp != null)
            {
                TextBoxKeyUp(this, e);
            }
            // Only Escape leaves edit mode here, and only if no TextBoxKeyUp handler already
            // marked the event handled; Return is not acted on beyond the cancel above.
            if (handled && e.Key != Key.Return)
            {
                if (!e.Handled)
                {
                    IsInEditMode = false;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs the TextChanged logic directly; the handler reads neither its sender nor its
        /// arguments.
        /// </summary>
        internal void ForceTextChangedProcessing()
        {
            ElementEdit_TextChanged(null, null);
        }
        // event handler for TextChanged - handles the TextEdited events
        void ElementEdit_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // do nothing if key is not set
            if (lastKeyEventArgs != null)
            {
                // allowed key codes:
                // - chars
                // - digits
                // - input method events
                if ((KeyboardUtil.GetKeyString(lastKeyEventArgs) != null) || (lastKeyEventArgs.Key == Key.Back) || (lastKeyEventArgs.Key == Key.Delete)
                ||
                // ctrl + z (undo)
                (lastKeyEventArgs.Key == Key.Z && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                ||
                // ctrl + v (paste)
                (lastKeyEventArgs.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                ||
                // shift + ins (paste)
                (lastKeyEventArgs.Key == Key.Insert && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                ||
                // IME-input
                (lastKeyEventArgs.Key == Key.ImeProcessed && _lastText.Length > 0 && _elementEditControl.Text.Length > _lastText.Length)
                ||
                // Enter
                (lastKeyEventArgs.Key == Key.Return))
                {
                    // fire the event if the handler exists
                    if (TextEdited != null)
                    {
                        // For IME input the last character is left out of the text reported to
                        // handlers, e.g. a box grown to "abcd" reports "abc".
                        var imeProcessed = lastKeyEventArgs.Key == Key.ImeProcessed;
                        var currentText = imeProcessed ? _elementEditControl.Text.Substring(0, _elementEditControl.Text.Length - 1) : _elementEditControl.Text;
                        // CurrentText and NewText start equal, as do both selection starts; a
                        // handler asks for a rewrite by changing NewText or NewSelectionStart.
                        var args = new TextEditedEventArgs()
                            {
                                LastKey = lastKeyEventArgs.Key,
                                CurrentText = currentText,
                                CurrentSelectionStart = _elementEditControl.SelectionStart,
                                NewText = currentText,
                                NewSelectionStart = _elementEditControl.SelectionStart
                            };
                        TextEdited(this, args);
                        // Detaching stops the assignments below from re-entering this handler; it
                        // is reattached after them.
                        _elementEditControl.TextChanged -= ElementEdit_TextChanged;
                        if (!args.Cancel)
                        {
                            // For IME input the text is only rewritten when a handler changed
                            // NewText, otherwise the box keeps what it has.
                            if (!imeProcessed || !args.NewText.Equals(currentText))
                            {
                                _elementEditControl.Text = args.NewText;
                                // new selection start after change: args.NewSelectionStart
                                int selectionStart;
                                int selectionLength;
                                // When NewSelectionStart lies inside the text, the rest of the
                                // text from there is selected: "12345" with NewSelectionStart 2
                                // selects start 2, length 3. Otherwise the caret goes to the end
                                // with nothing selected, applied at once.
                                if (_elementEditControl.Text.Length > args.NewSelectionStart)
                                {
                                    selectionStart = args.NewSelectionStart;
                                    selectionLength = _elementEditControl.Text.Length - selectionStart;
                                }
                                else
                                {
                                    selectionStart = _elementEditControl.Text.Length;
                                    selectionLength = 0;
                                    _elementEditControl.Select(selectionStart, selectionLength);
                                }

                                // The inside-text selection is applied only when a handler
                                // actually changed the text.
                                if (!args.CurrentText.Equals(args.NewText))
                                    _elementEditControl.Select(selectionStart, selectionLength);
                            }
                        }
                        else
                        {
                            // cancel changes
                            if (!imeProcessed)
                            {
                                // IME processing is skipped (caretaking is not working for IME)
                                _elementEditControl.Text = _lastText;
                                // The restored text and selection come from the end of the
                                // previous TextChanged run.
                                _elementEditControl.Select(_lastSelectionStart, _lastSelectionLength);
                            }
                        }
                        _elementEditControl.TextChanged += ElementEdit_TextChanged;
                    }
                }
            }

            // save last state
            _lastText = _elementEditControl.Text;
            // The snapshot is taken after any rewrite or restore, and also when no TextEdited
            // handler is attached or the key was not one of those listed.
            _lastSelectionStart = _elementEditControl.SelectionStart;
            _lastSelectionLength = _elementEditControl.SelectionLength;
        }

        private void EditTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // event handler for KeyDown
            lastKeyEventArgs = new C1KeyEventArgs(e);
            if (TextBoxKeyDown != null)
            {
                TextBoxKeyDown(this, e);
            }
            // A fresh copy is taken after the TextBoxKeyDown handlers run, and this copy is what
            // TextChanged later inspects.
            lastKeyEventArgs = new C1KeyEventArgs(e);
            // clear event args so later on there will be no TextChanged event fired
            lastKeyEventArgs.Args = null;
        }
        #endregion
        #region MiscEvents
        void EditTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting everything on focus makes typing replace the whole value.
            _elementEditControl.Select(0, _elementEditControl.Text.Length);
        }

        private void OnEditStarted(object sender, EventArgs e)
        {
            // Requires the template to have been applied, since the edit control is read directly.
            _initialText = _elementEditControl.Text;
        }
        #endregion
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateWatermark(false);
        }
    }
}

/*
 * Edits a double Value through a templated text box, with up and down repeat buttons, and keeps
 * the two in step in both directions. ParseValueStencil turns Format into an editing pattern
 * (_exponent), a count of decimals and a power-of-ten scale (_valueToValueStencilRatio).
 * UpdateValueAndText renders Value with that pattern while the text box has focus and with Format
 * otherwise. Each TextCommitted event reaches OnTextPropertyChanged, which diffs the new text
 * against the last rendered elements (_valuePattern), handles sign, separator and exponent
 * keystrokes, parses with PartialParse and writes back through SetValue(double, bool).
 * OnValuePropertyChanged applies AllowNull and the Minimum/Maximum range according to
 * RangeValidationMode, then raises ValueChanged. A counter brackets the control's own text writes
 * so they are not parsed again.
 */
using System;
using System.Collections.Generic;
using C1.Util.Licensing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Text;
using System.Globalization;
using System.ComponentModel;

namespace C1.WPF
{
    /// <summary>
    /// Represents the numerical control with intended using for editing numerical, currency or percent data.
    /// It contains a <see cref="C1TextBoxBase"/> object to edit data and provides all features that
    /// can be expected from a numerical edit control.
    /// This control supports signed, integer, decimal and hexadecimal numbers. The <see cref="C1NumericBox"/> supports
    /// ranges and validation and supports formatting entered numbers and the control supports
    /// <see cref="Culture"/> property to specify a display culture.
    /// </summary>
    [TemplatePart(Name = TextElementName, Type = typeof(C1TextBoxBase))]
    [TemplatePart(Name = IncreaseElementName, Type = typeof(RepeatButton))]
    [TemplatePart(Name = DecreaseElementName, Type = typeof(RepeatButton))]
    [TemplateVisualState(Name = "ShowButtons", GroupName = "ButtonsVisibilityStates")]
    [TemplateVisualState(Name = "HideButtons", GroupName = "ButtonsVisibilityStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    [LicenseProvider]
    [StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
    public class C1NumericBox : Control
    {
        #region static
        /// <summary>
        /// Matches an exponent token at the start of a string: 'E' or 'e', an optional sign, then
        /// one or more zeros. In the custom format "0.00E+00" it captures "E+00" as one token.
        /// </summary>
        static readonly Regex s_exponentRegex = new Regex("^(e|E)(\\+|\\-)?0+");

        #region ** Culture
        /// <summary>
        /// Identifies the <see cref="Culture"/> dependency property.
        /// </summary>
        [Obsolete("The Culture property is obsolete, use the FrameworkElement.Language property instead.")]
        public static readonly DependencyProperty CultureProperty = DependencyProperty.Register(
            "Culture",
            typeof(CultureInfo), typeof(C1NumericBox),
            new PropertyMetadata(
                CultureInfo.CurrentCulture,
                OnCulturePropertyChanged));

        /// <summary>
        /// Passes the previous culture on so that a null assignment can be undone by the instance
        /// handler.
        /// </summary>
        private static void OnCulturePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1NumericBox control = d as C1NumericBox;
            CultureInfo oldValue = (CultureInfo)e.OldValue;
            control.OnCulturePropertyChanged(oldValue);
        }
        #endregion

        #region ** Format
        /// <summary>
        /// Identifies the <see cref="Format"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            "Format",
            typeof(string), typeof(C1NumericBox),
            new PropertyMetadata(
                "F0",
                OnFormatPropertyChanged));

        /// <summary>
        /// Passes the previous format on so that the instance handler can restore it if parsing
        /// fails.
        /// </summary>
        private static void OnFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1NumericBox control = d as C1NumericBox;
            string oldValue = (string)e.OldValue;
            control.OnFormatPropertyChanged(oldValue);
        }
        #endregion

        #region ** Maximum
        /// <summary>
        /// Identifies the <see cref="Maximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum",
            typeof(double), typeof(C1NumericBox),
            new PropertyMetadata(
                double.PositiveInfinity,
                OnMaximumPropertyChanged));

        /// <summary>
        /// The instance handler keeps Maximum from dropping below Minimum and may pull Value into
        /// the new range.
        /// </summary>
        private static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1NumericBox control = d as C1NumericBox;
            double oldValue = (double)e.OldValue;
            control.OnMaximumPropertyChanged(oldValue);
        }
        #endregion

        #region ** Minimum
        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum",
            typeof(double), typeof(C1NumericBox),
            new PropertyMetadata(
                double.NegativeInfinity,
                OnMinimumPropertyChanged));

        /// <summary>
        /// The instance handler keeps Minimum from rising above Maximum and may pull Value into the
        /// new range.
        /// </summary>
        private static void OnMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1NumericBox control = d as C1NumericBox;
            double oldValue = (double)e.OldValue;
            control.OnMinimumPropertyChanged(oldValue);
        }
        #endregion

        #region ** Increment
        /// <summary>
        /// Identifies the <see cref="Increment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment",
            typeof(double), typeof(C1NumericBox),
            new PropertyMetadata(
                1.0));
        #endregion

        #region ** Value
        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(double), typeof(C1NumericBox),
            new PropertyMetadata(
                0.0,
                OnValuePropertyChanged));

        /// <summary>
        /// Every write to Value ends here, whether it comes from a binding, a button, a key or
        /// typed text. Range and null correction and the ValueChanged event live in the instance
        /// handler.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1NumericBox control = d as C1NumericBox;
            double oldValue = (double)e.OldValue;
            control.OnValuePropertyChanged(oldValue);
        }
        #endregion

        #region ** ShowButtons
        /// <summary>
        /// Identifies the <see cref="ShowButtons"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowButtonsProperty = DependencyProperty.Register(
            "ShowButtons",
            typeof(bool), typeof(C1NumericBox),
            new PropertyMetadata(
                true,
                OnShowButtonsPropertyChanged));

        /// <summary>
        /// Switches between the ShowButtons and HideButtons visual states, with transitions.
        /// </summary>
        private static void OnShowButtonsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1NumericBox).ChangeVisualStateButtonsVisibility(true);
        }
        #endregion

        #region ** IsReadOnly
        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool), typeof(C1NumericBox),
            new PropertyMetadata(
                OnIsReadOnlyPropertyChanged));

        /// <summary>
        /// The instance handler enables or disables the repeat buttons and the text box to match.
        /// </summary>
        private static void OnIsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1NumericBox control = d as C1NumericBox;
            bool oldValue = (bool)e.OldValue;
            control.OnIsReadOnlyPropertyChanged(oldValue);
        }
        #endregion

        #region ** TextAlignment
        /// <summary>
        /// Identifies the <see cref="TextAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            "TextAlignment",
            typeof(TextAlignment), typeof(C1NumericBox),
            new PropertyMetadata(
                TextAlignment.Right));
        #endregion

        #region ** Text
        /// <summary>
        /// Identifies the <see cref="Text"/> dependency property.
        /// </summary>
        internal static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string), typeof(C1NumericBox),
            null);
        #endregion

        #region ** SelectionStart
        /// <summary>
        /// Identifies the <see cref="SelectionStart"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionStartProperty = DependencyProperty.Register(
            "SelectionStart",
            typeof(int), typeof(C1NumericBox),
            new PropertyMetadata(
                0));
        #endregion

        #region ** SelectionLength
        /// <summary>
        /// Identifies the <see cref="SelectionLength"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionLengthProperty = DependencyProperty.Register(
            "SelectionLength",
            typeof(int), typeof(C1NumericBox),
            new PropertyMetadata(
                0));
        #endregion

        #region ** AllowNull
        /// <summary>
        /// Identifies the <see cref="AllowNull"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowNullProperty = DependencyProperty.Register(
            "AllowNull",
            typeof(bool), typeof(C1NumericBox),
            new PropertyMetadata(
                false));
        #endregion

        #region ** Delay
        /// <summary>
        /// Identifies the <see cref="Delay"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DelayProperty = DependencyProperty.Register(
            "Delay",
            typeof(int), typeof(C1NumericBox),
            new PropertyMetadata(
                300));
        #endregion

        #region ** Interval
        /// <summary>
        /// Identifies the <see cref="Interval"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(
            "Interval",
            typeof(int), typeof(C1NumericBox),
            new PropertyMetadata(
                50,
                OnIntervalPropertyChanged));

        private static void OnIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1NumericBox control = d as C1NumericBox;
            int oldValue = (int)e.OldValue;
            control.OnIntervalPropertyChanged(oldValue);
        }
        #endregion

        #region ** Watermark
        /// <summary>
        /// Identifies the <see cref="Watermark"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            "Watermark",
            typeof(object), typeof(C1NumericBox),
            null);
        #endregion

        #region ** HandleUpDownKeys
        /// <summary>
        /// Identifies the <see cref="HandleUpDownKeys"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HandleUpDownKeysProperty = DependencyProperty.Register(
            "HandleUpDownKeys",
            typeof(bool), typeof(C1NumericBox),
            new PropertyMetadata(
                true));
        #endregion

        #region ** RangeValidationMode
        /// <summary>
        /// Identifies the <see cref="RangeValidationMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeValidationModeProperty = DependencyProperty.Register(
            "RangeValidationMode",
            typeof(RangeValidationMode), typeof(C1NumericBox),
            new PropertyMetadata(
                RangeValidationMode.OnLostFocus));
        #endregion

        #region ** CornerRadius
        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius",
            typeof(CornerRadius), typeof(C1NumericBox),
            null);
        #endregion

        #region ** SelectOnFocus
        /// <summary>
        /// Identifies the <see cref="SelectOnFocus"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectOnFocusProperty = DependencyProperty.Register(
            "SelectOnFocus",
            typeof(SelectOnFocusCondition), typeof(C1NumericBox),
            new PropertyMetadata(
                SelectOnFocusCondition.OnDefaultSelection));
        #endregion

        #region ** FocusCuesVisibility
        /// <summary>
        /// Identifies the <see cref="FocusCuesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty = DependencyProperty.Register(
            "FocusCuesVisibility",
            typeof(Visibility), typeof(C1NumericBox),
            new PropertyMetadata(
                Visibility.Visible));
        #endregion

        #region ** DisabledCuesVisibility
        /// <summary>
        /// Identifies the <see cref="DisabledCuesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty = DependencyProperty.Register(
            "DisabledCuesVisibility",
            typeof(Visibility), typeof(C1NumericBox),
            new PropertyMetadata(
                Visibility.Visible));
        #endregion
        #endregion

        /// <summary>
        /// Occurs when the value of the <see cref="Value"/> property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<double>> ValueChanged;

        /// <summary>
        /// Occurs when the IsMouseOver property changes value.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        /// <summary>
        /// IsMouseOver is not registered by this class, so OnPropertyChanged routes its changes
        /// here. The handler raises IsMouseOverChanged with the old and new flags, then refreshes
        /// the common visual state.
        /// </summary>
        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1NumericBox control = d as C1NumericBox;
            if (control.IsMouseOverChanged != null)
            {
                control.IsMouseOverChanged(control, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });
            }
            control.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Refreshes the common visual state. ChangeVisualStateCommon ORs ForceMouseOver with
        /// IsMouseOver, so MouseOver can be held without the pointer over the control.
        /// </summary>
        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1NumericBox).ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// When true, keeps the MouseOver visual state while the control is enabled, whatever the
        /// real pointer position.
        /// </summary>
        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ForceMouseOver"/> dependency property.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty = DependencyProperty.Register(
            "ForceMouseOver",
            typeof(bool), typeof(C1NumericBox),
            new PropertyMetadata(false, OnForceMouseOverPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsFocused"/> dependency property.
        /// </summary>
        public static readonly new DependencyProperty IsFocusedProperty = DependencyProperty.Register(
            "IsFocused", typeof(bool), typeof(C1NumericBox),
            new PropertyMetadata(OnIsFocusedPropertyChanged));

        /// <summary>
        /// Gets a value indicating whether the control has focus.
        /// </summary>
        public new bool IsFocused
        {
            // Hides the inherited IsFocused. OnControlGotFocus and OnControlLostFocus set it from
            // the bubbling GotFocus/LostFocus events, so focus inside the text box also counts.
            get { return (bool)GetValue(IsFocusedProperty); }
            internal set { SetValue(IsFocusedProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ValidationDecoratorStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationDecoratorStyleProperty = DependencyProperty.Register(
            "ValidationDecoratorStyle",
            typeof(Style), typeof(C1NumericBox),
            null);
            
        /// <summary>
        /// Moves between the Focused and Unfocused visual states whenever the focus flag flips.
        /// </summary>
        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1NumericBox).ChangeVisualStateFocus(true);
        }

        #region Begin block

        /// <summary>
        /// Identifies the MouseOverBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register(
            "MouseOverBrush", typeof(Brush), typeof(C1NumericBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the SelectionBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register(
            "SelectionBackground", typeof(Brush), typeof(C1NumericBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the SelectionForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register(
            "SelectionForeground", typeof(Brush), typeof(C1NumericBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the CaretBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty CaretBrushProperty = DependencyProperty.Register(
            "CaretBrush", typeof(Brush), typeof(C1NumericBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the PressedBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register(
            "PressedBrush", typeof(Brush), typeof(C1NumericBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the FocusBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register(
            "FocusBrush", typeof(Brush), typeof(C1NumericBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ButtonBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register(
            "ButtonBackground", typeof(Brush), typeof(C1NumericBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ButtonForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonForegroundProperty = DependencyProperty.Register(
            "ButtonForeground", typeof(Brush), typeof(C1NumericBox),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the brush used when the mouse is over the control.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used as background of the selected text.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Brush SelectionBackground
        {
            get { return (Brush)GetValue(SelectionBackgroundProperty); }
            set { SetValue(SelectionBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used as foreground of the selected text.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Brush SelectionForeground
        {
            get { return (Brush)GetValue(SelectionForegroundProperty); }
            set { SetValue(SelectionForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush of the caret.
        /// </summary>
        public Brush CaretBrush
        {
            get { return (Brush)GetValue(CaretBrushProperty); }
            set { SetValue(CaretBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used when a button is pressed.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush used when the control has focus.
        /// </summary>
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background brush of the buttons.
        /// </summary>
        public Brush ButtonBackground
        {
            get { return (Brush)GetValue(ButtonBackgroundProperty); }
            set { SetValue(ButtonBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground brush of the buttons.
        /// </summary>
        public Brush ButtonForeground
        {
            get { return (Brush)GetValue(ButtonForegroundProperty); }
            set { SetValue(ButtonForegroundProperty, value); }
        }
        #endregion

        #region Implementation

        /// <summary>
        /// The format string used to render Value while the text box has focus, built by
        /// ParseValueStencil. It is empty for an empty Format and for G/R, and then the default
        /// ToString output is used.
        /// </summary>
        private string _exponent = string.Empty;
        /// <summary>
        /// Scale between Value and the number shown. PartialParse divides parsed text by it and
        /// increments are divided by it. With "P" it is 100, so typed "25" stores 0.25.
        /// </summary>
        private double _valueToValueStencilRatio = 1;
        /// <summary>
        /// True only while OnTextPropertyChanged runs in free-form mode. It makes
        /// UpdateValueAndText keep a separator the user just typed and keep a leading zero.
        /// </summary>
        private bool _whenKeyUpFocus;

        /// <summary>
        /// The culture symbols are cached by OnCulturePropertyChanged and used by parsing, caret
        /// and text fix-up code; the five fields start out null until it runs.
        /// </summary>
        private string s_GroupSeparator;
        private string s_DecimalSeparator;
        private string s_PercentSymbol;
        private string s_PerMilleSymbol;
        private string s_Currency;

        /// <summary>
        /// Number of decimals the format shows; -1 means unlimited (empty, G or R), and then
        /// TrimToValidFormat leaves input alone.
        /// </summary>
        private int _countDecimalDigitsInFormat;
        /// <summary>
        /// Nesting count for the control's own text writes. While it is above zero,
        /// IsEditProhibited makes OnTextPropertyChanged ignore text changes.
        /// </summary>
        private int _countValidatePropertyChanged;
        /// <summary>
        /// Set for the X and D formats; rendering and parsing then go through long, so any fraction
        /// in Value is cut off by the cast.
        /// </summary>
        private bool _isHex;
        private bool _isDecimal;
        /// <summary>
        /// IsTabStop as saved on focus or Shift+Tab, put back when the text box loses focus.
        /// </summary>
        private bool _wasIsTabStop;
        /// <summary>
        /// Holds the notifier built with NotifyCultureChange as its callback, so language changes
        /// reach Culture.
        /// </summary>
        private LanguageChangeNotifier _languageChangeNotifier;
        private bool _wasValueModification;
        /// <summary>
        /// Saved by SaveExponentSelection when focus leaves an exponent display.
        /// RestoreExponentSelection uses it to undo the one-character shift caused by dropping a
        /// leading zero.
        /// </summary>
        private bool _hadLeadingZero;
        private int _savedSelectionStart;

        #region dependency properties

        #region Format

        /// <summary>
        /// Set the format of the C1NumericBox. The format should
        /// follow the same conventions as the WPF Format.NumberFormatInfo.
        /// Examples:
        /// F : fixed point ("#.00")
        /// N : numeric
        /// C : currency
        /// P : percent
        /// D : decimal
        /// E : scientific
        /// X : hexadecimal
        /// One extension is the R or G format used by JavaScript, which returns
        /// numbers in scientific notation only when necessary.
        /// </summary>
        public string Format
        {
            get
            {
                return (string)GetValue(FormatProperty);
            }
            set
            {
                SetValue(FormatProperty, value);
            }
        }

        /// <summary>
        /// ParseValueStencil also re-renders the text. If the format is rejected, the old format is
        /// put back before throwing, so the control never keeps a format it could not parse.
        /// </summary>
        private void OnFormatPropertyChanged(string oldValue)
        {
            if (!ParseValueStencil(Format))
            {
                string format = Format;
                Format = oldValue;
                throw new ArgumentException(string.Format("Invalid format {0}", format));
            }
        }
        #endregion

        #region Maximum

        /// <summary>
        /// Gets or sets a numeric value represents the maximum allowed value for C1NumericBox.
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

        // a helper property to prevent first changing
        private bool IsInternalValueModification
        {
            // While true, OnValuePropertyChanged skips NaN replacement and range clamping.
            // SetValue(double, bool) sets it around writes that need no correction.
            get { return _wasValueModification; }
            set { _wasValueModification = value; }
        }

        /// <summary>
        /// Fallback used when text is cleared without AllowNull, or a step starts from an empty
        /// Value. It is zero when the range contains zero, otherwise the bound nearest zero: Min 5,
        /// Max 10 gives 5, and Min -10, Max -2 gives -2.
        /// </summary>
        private double EmptyValue
        {
            get
            {
                if (Minimum <= 0)
                {
                    if (Maximum >= 0)
                    {
                        return 0;
                    }
                    return Maximum;
                }
                else
                {
                    return Minimum;
                }
            }
        }

        /// <summary>
        /// With checkRange set and an out-of-range value, this writes normally so
        /// OnValuePropertyChanged clamps or reverts it. Otherwise it writes with the internal flag
        /// set and stores the value as it is. That is how partial values typed in OnLostFocus mode
        /// survive until focus leaves.
        /// </summary>
        internal void SetValue(double value, bool checkRange)
        {
            if ((checkRange) && (!IsRangeGood(value)))
            {
                double oldValue = Value;
                Value = value;
                // A dependency property raises no change callback when the value is unchanged, so
                // the handler is called by hand. Example: Value 15 was kept while typing with
                // Maximum 10; on lost focus SetValue(15, true) changes nothing, so this call
                // clamps it to 10.
                if (Value == oldValue)
                {
                    OnValuePropertyChanged(oldValue);
                }
            }
            else
            {
                IsInternalValueModification = true;
                Value = value;
                IsInternalValueModification = false;
            }
        }

        /// <summary>
        /// Works out the corrected value. If it differs from what was stored, it writes again and
        /// lets the nested callback finish. Only the pass that needs no correction renders text and
        /// raises ValueChanged, so OldValue there can be the rejected intermediate value.
        /// </summary>
        private void OnValuePropertyChanged(double oldValue)
        {
            double newValue = Value;
            if (!IsInternalValueModification)
            {
                // NaN stands for an empty box and is kept only with AllowNull; otherwise it
                // becomes EmptyValue.
                if (double.IsNaN(newValue))
                {
                    if (!AllowNull)
                    {
                        newValue = EmptyValue;
                    }
                }
                else
                {
                    // Always mode rejects an out-of-range entry by going back to the previous
                    // value. The clamps below still apply, so with Min 0 and Max 10, setting 12
                    // gives the old value in Always mode and 10 in other modes.
                    if ((RangeValidationMode == RangeValidationMode.Always) && (!IsRangeGood(newValue)))
                    {
                        newValue = oldValue;
                    }

                    if (newValue < Minimum)
                    {
                        newValue = Minimum;
                    }
                    if (newValue > Maximum)
                    {
                        newValue = Maximum;
                    }
                }
            }

            // NaN never equals itself, so without the NaN test an allowed empty Value would be
            // rewritten on every pass. When both are NaN, the else branch runs instead.
            if ((!double.IsNaN(newValue) || !double.IsNaN(Value)) && (newValue != Value))
            {
                SetValue(ValueProperty, newValue);
            }
            else
            {
                UpdateValueAndText();

                OnValueChanged(new PropertyChangedEventArgs<double>
                {
                    OldValue = oldValue,
                    NewValue = Value
                });
            }

            // Runs after every pass, so the validation visual state follows binding errors
            // produced by the new value.
            UpdateVisualStateForValidationError(this);            
        }

        /// <summary>
        /// Set value changed with PropertyChangedEventArgs.
        /// This event is raised when a change is made to the Value property.
        /// </summary>
        /// <param name="e">the event data</param>
        protected virtual void OnValueChanged(PropertyChangedEventArgs<double> e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        /// <summary>
        /// Setting Maximum to Minimum re-enters this handler, which then passes the check. Outside
        /// OnLostFocus mode, a Value left outside the new range is replaced by Maximum at once; in
        /// OnLostFocus mode it waits for the text box to lose focus.
        /// </summary>
        private void OnMaximumPropertyChanged(double oldValue)
        {
            if (Maximum < Minimum)
            {
                Maximum = Minimum;
                return;
            }

            if (RangeValidationMode != RangeValidationMode.OnLostFocus)
            {
                if (!IsRangeGood(Value))
                {
                    Value = Maximum;
                }
            }
        }

        #endregion

        #region Minimum
        /// <summary>
        /// Gets or sets a numeric value represents the minimum allowed value for C1NumericBox.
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

        /// <summary>
        /// Mirror of the Maximum handler: Minimum is capped at Maximum, and outside OnLostFocus
        /// mode an out-of-range Value becomes Minimum.
        /// </summary>
        private void OnMinimumPropertyChanged(double oldValue)
        {
            if (Minimum > Maximum)
            {
                Minimum = Maximum;
                return;
            }

            if (RangeValidationMode != RangeValidationMode.OnLostFocus)
            {
                if (!IsRangeGood(Value))
                {
                    Value = Minimum;
                }
            }
        }

        /// <summary>
        /// NaN fails both comparisons, so it counts as in range only when AllowNull is set. With
        /// the infinite default bounds, every other value passes.
        /// </summary>
        private bool IsRangeGood(double newEditValue)
        {
            return ((AllowNull) && (double.IsNaN(newEditValue))) ||
                   ((newEditValue >= Minimum) && (newEditValue <= Maximum));
        }

        # endregion

        #region Culture

        /// <summary>
        /// Gets or sets the <see cref="C1NumericBox"/> culture for formatting entered numbers.
        /// </summary>
        [Obsolete("The Culture property is obsolete, use the FrameworkElement.Language property instead.")]
        public CultureInfo Culture
        {
            get
            {
                return (CultureInfo)GetValue(CultureProperty);
            }
            set
            {
                SetValue(CultureProperty, value);
            }
        }

        /// <summary>
        /// A null culture is undone by assigning the old one back, which re-enters this handler
        /// with a valid culture. InitializeComponent also calls this directly to fill the symbol
        /// caches. Format is parsed again because the C, P and N digit counts and the percent
        /// symbol depend on the culture.
        /// </summary>
        private void OnCulturePropertyChanged(CultureInfo oldValue)
        {
            if (Culture == null)
            {
                Culture = oldValue;
                return;
            }

            NumberFormatInfo nfi = Culture.NumberFormat;
            s_GroupSeparator = nfi.NumberGroupSeparator;
            s_DecimalSeparator = nfi.NumberDecimalSeparator;
            s_PercentSymbol = nfi.PercentSymbol;
            s_PerMilleSymbol = nfi.PerMilleSymbol;
            s_Currency = nfi.CurrencySymbol;

            if (Format != null)
            {
                ParseValueStencil(Format);
            }
        }
        #endregion

        #region Other properties

        /// <summary>
        /// Gets or sets the value added or subtracted by the buttons and the up/down keys.
        /// </summary>
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// Gets or sets the numeric value of the control.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the increase and decrease buttons are shown.
        /// </summary>
        public bool ShowButtons
        {
            get { return (bool)GetValue(ShowButtonsProperty); }
            set { SetValue(ShowButtonsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the alignment of the text.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the start of the text selection.
        /// </summary>
        public int SelectionStart
        {
            get { return (int)GetValue(SelectionStartProperty); }
            set { SetValue(SelectionStartProperty, value); }
        }

        /// <summary>
        /// Gets or sets the length of the text selection.
        /// </summary>
        public int SelectionLength
        {
            get { return (int)GetValue(SelectionLengthProperty); }
            set { SetValue(SelectionLengthProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an empty value is allowed.
        /// </summary>
        public bool AllowNull
        {
            get { return (bool)GetValue(AllowNullProperty); }
            set { SetValue(AllowNullProperty, value); }
        }

        /// <summary>
        /// Gets or sets the delay before the buttons start repeating.
        /// </summary>
        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        /// <summary>
        /// Gets or sets the interval between repeats of the buttons.
        /// </summary>
        public int Interval
        {
            get { return (int)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        /// <summary>
        /// Gets or sets the watermark content.
        /// </summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the up, down, page up and page down keys change the value.
        /// </summary>
        public bool HandleUpDownKeys
        {
            get { return (bool)GetValue(HandleUpDownKeysProperty); }
            set { SetValue(HandleUpDownKeysProperty, value); }
        }

        /// <summary>
        /// Gets or sets when the value is checked against the range.
        /// </summary>
        public RangeValidationMode RangeValidationMode
        {
            get { return (RangeValidationMode)GetValue(RangeValidationModeProperty); }
            set { SetValue(RangeValidationModeProperty, value); }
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
        /// Gets or sets when the text is selected on focus.
        /// </summary>
        public SelectOnFocusCondition SelectOnFocus
        {
            get { return (SelectOnFocusCondition)GetValue(SelectOnFocusProperty); }
            set { SetValue(SelectOnFocusProperty, value); }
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

        #endregion

        /// <summary>
        /// Called from OnApplyTemplate once the parts exist, so that the buttons and text box take
        /// on the current IsReadOnly.
        /// </summary>
        private void ApplyReadOnlyState()
        {
            UpdateVisualStateForReadOnly();
        }
        #endregion

        #region Input processing

        /// <summary>
        /// Text of the keystroke passed to BeginEdit, written into the text box when focus next
        /// arrives.
        /// </summary>
        private string _strEditKey = string.Empty;

        /// <summary>
        /// Stores the typed text and subscribes a one-shot GotFocus handler, so the character that
        /// started editing becomes the initial text once focus lands. It always returns true.
        /// </summary>
        internal bool BeginEdit(TextCompositionEventArgs inputEventArgs)
        {
            _strEditKey = inputEventArgs.Text;
            GotFocus += OnEditFocusChanged;
            return true;
        }

        void OnEditFocusChanged(object sender, RoutedEventArgs e)
        {
            // Avoid text initialization when focus comes from a repeat button (#12804)
            if (e.OriginalSource is RepeatButton)
            {
                GotFocus -= OnEditFocusChanged;
                return;
            }

            // The handler unsubscribes in both branches, so it runs at most once per BeginEdit. A
            // lone decimal separator keeps its caret, which is left to the text-change handling.
            GotFocus -= OnEditFocusChanged;
            _elementText.Text = _strEditKey;
            if (_strEditKey != s_DecimalSeparator)
            {
                Select(_strEditKey.Length, 0);
            }
        }

        /// <summary>
        /// Text elements of the text last rendered or accepted. OnTextPropertyChanged diffs new
        /// input against it and rebuilds the previous text from it when input cannot be parsed.
        /// </summary>
        private IList<string> _valuePattern = new List<string>();

        #endregion
       
        /// <summary>
        /// Gets or sets a value indicating whether the read-only attribute has been applied to the element, 
        /// which indicates that it is not modifiable.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return (bool)GetValue(IsReadOnlyProperty);
            }
            set
            {
                SetValue(IsReadOnlyProperty, value);
            }
        }

        #region KeyDown

        /// <summary>
        /// Last key seen by PreviewKeyDown. OnTextPropertyChanged consumes it once so it can tell
        /// Delete and Backspace apart from typing.
        /// </summary>
        private Key pressedKey;

        #endregion

        #region Input processing

        /// <summary>
        /// The getter reads the template text box directly, so the template must already be
        /// applied; the setter writes TextProperty.
        /// </summary>
        internal string Text
        {
            get
            {
                return GetText();
            }
            set
            {
                SetValue(TextProperty, value);
            }

        }
        #endregion

        /// <summary>
        /// Turns edit text into a Value candidate. It normalises the text, then uses hex or integer
        /// parsing for X and D, treats a lone separator as 0 and an empty string as NaN, and
        /// otherwise parses a double. At the end it divides by the format scale.
        /// </summary>
        private bool PartialParse(string s, out double result)
        {
            result = 0;
            s = FixInputString(s);

            bool res;
            // empty string with AllowNull
            if (string.IsNullOrEmpty(s))
            {
                res = true;
                result = double.NaN;
            }
            // hexadecimal format
            else if (_isHex)
            {
                long longResult;
                // NumberStyles.HexNumber accepts no sign and no "0x" prefix, so "1F" gives 31 and
                // "-1" fails.
                res = long.TryParse(s, NumberStyles.HexNumber, Culture.NumberFormat, out longResult);
                if (res)
                {
                    result = longResult;
                }
            }
            // decimal format
            else if (_isDecimal)
            {
                long longResult;
                res = long.TryParse(s, NumberStyles.Integer, Culture.NumberFormat, out longResult);
                if (res)
                {
                    result = longResult;
                }
            }
            else if (s == s_DecimalSeparator)
            {
                res = true;
                result = 0;
            }
            else
            {
                res = double.TryParse(s, NumberStyles.Any, Culture.NumberFormat, out result);
                if (res)
                {
                    // Extra decimals beyond the format's precision are dropped before the final
                    // value is taken, so typing past the precision does not change Value. With F2,
                    // "1.239" becomes "1.23", which gives 1.23.
                    string trimmedString = TrimToValidFormat(s);
                    if (trimmedString == "")
                    {
                        result = 0;
                    }
                    else
                    {
                        double trimmedDouble;
                        if (double.TryParse(trimmedString, NumberStyles.Any, Culture.NumberFormat, out trimmedDouble))
                        {
                            result = trimmedDouble;
                        }
                    }
                }
            }

            if (res)
            {
                // Undoes display scaling: with a P format, "12.5" becomes Value 0.125.
                result = result / _valueToValueStencilRatio;
            }
            return res;
        }

        /// <summary>
        /// Strips the percent, per-mille, currency and group symbols and maps '.' to the culture's
        /// separator, so '.' works as a decimal point in comma cultures. Group separators go first,
        /// so where the group separator is '.', typed dots are dropped rather than read as
        /// decimals.
        /// </summary>
        private string FixInputString(string s)
        {
            if (string.IsNullOrEmpty(s) || s == " ")
            {
                return s;
            }

            s = s.Replace(s_PercentSymbol, "").
                  Replace(s_PerMilleSymbol, "").
                  Replace(s_Currency, "").
                  Replace(s_GroupSeparator, "").
                  Replace(".", s_DecimalSeparator);

            // Stripping symbols can leave a lone space, as with " %"; that space becomes empty
            // text and so parses as an empty value.
            if (s.Equals(" "))
            {
                s = string.Empty;
            }

            // Non-ASCII decimal digits are turned into ASCII before parsing.
            s = FixUnicodeDigits(s);

            // "-" followed by the separator gets a zero inserted, so "-.5" becomes "-0.5".
            if (s.StartsWith("-" + s_DecimalSeparator))
            {
                s = s.Insert(1, "0");
            }

            return s;
        }

        /// <summary>
        /// Keeps at most _countDecimalDigitsInFormat digits after the separator. The separator is
        /// added back only with the first kept digit, so "3." becomes "3", and with F0 "1.5"
        /// becomes "1". Text after the first non-digit in the fraction, such as an exponent, is
        /// copied unchanged.
        /// </summary>
        private string TrimToValidFormat(string s)
        {
            if ((string.IsNullOrEmpty(s)) || (_countDecimalDigitsInFormat < 0))
            {
                return s;
            }
            s = s.Trim();
            int decini = s.IndexOf(s_DecimalSeparator);
            if (decini < 0)
            {
                return s;
            }

            StringBuilder sb = new StringBuilder(s.Length);
            sb.Append(s.Substring(0, decini));

            int maxdecdigits = _countDecimalDigitsInFormat;
            int decdigits = 0;
            for (int i = decini + s_DecimalSeparator.Length; i < s.Length; i++)
            {
                char c = s[i];
                if (char.IsDigit(c))
                {
                    decdigits++;

                    if (decdigits <= maxdecdigits)
                    {
                        if (decdigits == 1)
                        {
                            sb.Append(s_DecimalSeparator);
                        }
                        sb.Append(c);
                    }
                }
                else
                {
                    sb.Append(s.Substring(i));
                    break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Each decimal digit above '9', such as an Arabic-Indic digit, is replaced by the ASCII
        /// digit with the same numeric value; all other characters pass through.
        /// </summary>
        private string FixUnicodeDigits(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }

            StringBuilder sb = new StringBuilder(s.Length);
            string allDigits = s;
            for (int i = 0; i < allDigits.Length; i++)
            {
                char c = allDigits[i];
                sb.Append(char.IsDigit(c) && c > '9' ? (char)('0' + (int)char.GetNumericValue(c)) : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// True when s holds substring starting at index; a null substring compares zero
        /// characters.
        /// </summary>
        private static bool EqualsAtPosition(string substring, string s, int index)
        {
            return string.Compare(substring, 0, s, index, substring != null ? substring.Length : 0) == 0;
        }

        /// <summary>
        /// Finds the caret position in reformatted text by counting significant digits to the left
        /// of the old caret. Example: caret at the end of "1234" becomes 5 in "1,234". The caret
        /// stays unchanged for empty texts, a caret at 0, hex, a change in exponent presence, or an
        /// exponent before the caret.
        /// </summary>
        private int EstimateKeptSelectionPos(string oldText, string modifiedText, int oldSelectionStart)
        {
            if (string.IsNullOrEmpty(oldText) ||
                string.IsNullOrEmpty(modifiedText) ||
                oldSelectionStart == 0 ||
                _isHex)
            {
                return oldSelectionStart;
            }

            int newSelectionStart = oldSelectionStart;
            var indexOfE = modifiedText.ToUpper().IndexOf("E");
            if ((oldText.ToUpper().IndexOf("E") >= 0) != (indexOfE >= 0))
            {
                return oldSelectionStart;
            }

            oldText = oldText.Trim();
            modifiedText = modifiedText.Trim();
            bool reachEnd = oldSelectionStart == oldText.Length;
            // The old text is cut one character past the caret, so cursorOld is the character
            // right after the caret, or the last character when the caret is at the end.
            int end = Math.Min(oldSelectionStart + 1, oldText.Length);
            oldText = oldText.Substring(0, end);
            char cursorOld = oldText[end - 1];

            if (oldText.ToUpper().IndexOf("E") < 0)
            {
                // A caret on a sign goes just after the new text's sign, or to the start if the
                // new text has none.
                if (IsSign(cursorOld))
                {
                    return IsSign(modifiedText[0]) ? 1 : 0;
                }

                int countDigitsOld, posOld;
                GetCountAndLastIndexOfdigits(oldText, true, -1, out countDigitsOld, out posOld);

                if (countDigitsOld > 0)
                {
                    int posMod, countDigitsMod;
                    // Walks the new text to the same count of significant digits. Example: old
                    // "12345" with the caret at 4 is 5 digits up to and including '5'; in "12,345"
                    // the fifth digit is at index 5. Since cursorOld is a digit, the caret stays
                    // before it at 5.
                    GetCountAndLastIndexOfdigits(modifiedText, true, countDigitsOld, out countDigitsMod, out posMod);
                    if (posMod >= 0)
                    {
                        newSelectionStart = posMod;
                        // The caret goes past the matched digit when it was at the end, sat on a
                        // non-digit, or when the new text has fewer digits.
                        if (reachEnd || !char.IsDigit(cursorOld) || countDigitsMod < countDigitsOld)
                        {
                            ++newSelectionStart;
                        }
                    }
                }
            }
            return newSelectionStart;
        }

        private static bool IsSign(char c)
        {
            return c == '+' || c == '-';
        }

        /// <summary>
        /// Index of the first decimal separator (culture or '.') or first non-zero digit, whichever
        /// comes first; leading zeros and signs before it are skipped. "-007" gives 3; text with
        /// neither gives its length, and empty text gives 0.
        /// </summary>
        private int GetFirstDecimalDigitIndex(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            for (int i = 0; i < text.Length; i++)
            {
                if (EqualsAtPosition(s_DecimalSeparator, text, i) ||
                    EqualsAtPosition(".", text, i))
                {
                    return i;
                }

                char c = text[i];
                if (char.IsDigit(c) && char.GetNumericValue(c) != 0)
                {
                    return i;
                }
            }
            return text.Length;
        }

        /// <summary>
        /// Counts digits and notes the last digit's index. Going forward it starts at
        /// GetFirstDecimalDigitIndex, so leading zeros don't count. A positive stopCount stops the
        /// count on reaching it.
        /// </summary>
        private void GetCountAndLastIndexOfdigits(string text, bool forward, int stopCount, out int count, out int lastIndex)
        {
            count = 0;
            lastIndex = -1;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var i = 0;
            if (forward)
            {
                i = GetFirstDecimalDigitIndex(text);
            }

            while (i < text.Length)
            {
                if (char.IsDigit(text[i]))
                {
                    ++count;
                    lastIndex = i;
                    if (stopCount > 0 && count == stopCount)
                    {
                        return;
                    }
                }
                ++i;
            }
        }

        /// <summary>
        /// Collapses leading zeros: it keeps a leading '-', the first zero, and then everything
        /// from the first non-zero digit or decimal separator on. Other characters before that
        /// point are dropped. "-000.50" becomes "-0.50" and "0007" becomes "07".
        /// </summary>
        private string TruncateStringForZeroValue(string s)
        {
            if (string.IsNullOrEmpty(s)) { return s; }

            s = s.Trim();

            StringBuilder sb = new StringBuilder(s.Length);

            var wasDigitAppended = false;

            var goodTail = true;

            for (int i = 0; (i < s.Length) && goodTail; i++)
            {
                var c = s[i];
                if ((i == 0) && (c == '-'))
                {
                    goodTail = true;
                    sb.Append(c);
                }
                else if (char.IsDigit(c))
                {
                    goodTail = char.GetNumericValue(c) == 0;
                    if (goodTail && !wasDigitAppended)
                    {
                        sb.Append(c);
                        wasDigitAppended = true;
                    }
                }
                else
                {
                    goodTail = (c != s_DecimalSeparator[0]);
                }

                if (!goodTail)
                {
                    sb.Append(s.Substring(i));
                }
            }

            return sb.ToString();
        }

        #region text buildup

        /// <summary>
        /// Renders Value into the text box inside the write counter, so OnTextPropertyChanged
        /// ignores the change. It uses the editing pattern when the text box has logical focus and
        /// is not read-only, and Format otherwise; NaN shows as empty.
        /// </summary>
        private void UpdateValueAndText()
        {
            BeginValidatePropertyChanged();
            try
            {
                if (_elementText != null)
                {
                    bool isFocused = PlatformIndependent.C1GetLogicalFocusedElement(this) == _elementText && !IsReadOnly;
                    bool keepSeparator = _whenKeyUpFocus && isFocused;
                    string format = isFocused ? _exponent : Format;
                    string text;
                    if (double.IsNaN(Value))
                    {
                        text = "";
                    }
                    else
                    {
                        text = _isHex || _isDecimal
                            ? ((long)Value).ToString(format, Culture.NumberFormat)
                            : Value.ToString(format, Culture.NumberFormat);
                    }

                    if (isFocused)
                    {
                        // Exponent output is swapped for plain full-precision digits while
                        // editing, so 1E+20 is edited as "100000000000000000000".
                        if (IsExponentText(text))
                        {
                            text = GetFullPrecisionText();
                        }
                        // Drops a leading zero before the separator while editing, so "0.25" is
                        // edited as ".25". This is skipped while the user is typing in free-form
                        // mode.
                        if (!keepSeparator && text.Length > 1 && char.IsDigit(text[0]) &&
                            char.GetNumericValue(text[0]) == 0 && text[1] == s_DecimalSeparator[0])
                        {
                            text = text.Substring(1);
                        }
                        // Keeps a trailing separator the user just typed: Value 3 renders "3", but
                        // if the box holds "3.", the separator is appended so decimals can follow.
                        if (keepSeparator)
                        {
                            if (_elementText.Text.Contains(s_DecimalSeparator) || _elementText.Text.Contains("."))
                            {
                                if (!text.Contains(s_DecimalSeparator))
                                {
                                    text += s_DecimalSeparator;
                                }
                            }
                        }
                        // If the box already shows the same number with extra leading zeros or
                        // group separators, the user's text is kept. This does not apply to X or D
                        // formats.
                        if (!Format.StartsWith("X") && !Format.StartsWith("D") && IsSameValueText(text))
                        {
                            text = _elementText.Text;
                        }
                        // Becomes the baseline for the next diff in OnTextPropertyChanged.
                        _valuePattern = TextDiffHelper.SplitTextElements(text);
                    }

                    _elementText.Text = text;
                    UpdateText();
                }
            }
            finally
            {
                EndValidatePropertyChanged();
            }
        }

        /// <summary>
        /// Reports whether the current box text, with sign, currency and parentheses removed,
        /// becomes the new text once leading '0' and group characters are peeled off one at a time.
        /// Box "007" against "7" is true; identical texts are not checked and give false.
        /// </summary>
        private bool IsSameValueText(string text)
        {
            if (text.StartsWith(s_DecimalSeparator))
            {
                return false;
            }

            string current = StripSignAndCurrency(_elementText.Text);
            text = StripSignAndCurrency(text);
            // A leading group separator counts only when the text's first '0' is at index 1.
            if (current.StartsWith(s_GroupSeparator) && current.IndexOf("0") != 1)
            {
                return false;
            }

            while (current.StartsWith("0") || current.StartsWith(s_GroupSeparator))
            {
                current = current.Substring(1);
                if (current.Equals(text))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes one leading character at a time while the text starts with the currency symbol,
        /// '-' or '(', then one trailing ')'.
        /// </summary>
        private string StripSignAndCurrency(string text)
        {
            while (text.Length > 0 &&
                   (text.StartsWith(s_Currency, StringComparison.Ordinal) || text.StartsWith("-") || text.StartsWith("(")))
            {
                text = text.Substring(1);
            }
            if (text.EndsWith(")"))
            {
                text = text.Substring(0, text.Length - 1);
            }
            return text;
        }

        /// <summary>
        /// Prints 99 fixed decimals, trims trailing zeros and removes a trailing separator, so
        /// 1E+20 gives "100000000000000000000"; zero gives "0".
        /// </summary>
        private string GetFullPrecisionText()
        {
            string text = Value.ToString("F99", Culture.NumberFormat).TrimEnd('0');
            if (Value != 0)
            {
                if (text[text.Length - 1].ToString() == s_DecimalSeparator)
                {
                    return text.Replace(s_DecimalSeparator, string.Empty);
                }
                return text;
            }
            return "0";
        }

        /// <summary>
        /// True only when the text contains an exponent letter and Format is an E or G style that
        /// can produce one.
        /// </summary>
        private bool IsExponentText(string text)
        {
            return text.ToUpperInvariant().Contains("E") &&
                   (Format.ToUpperInvariant().Contains("E") || Format.ToUpperInvariant().Contains("G"));
        }

        private bool HadLeadingZero
        {
            get { return _hadLeadingZero; }
            set { _hadLeadingZero = value; }
        }

        private int SavedSelectionStart
        {
            get { return _savedSelectionStart; }
            set { _savedSelectionStart = value; }
        }

        /// <summary>
        /// Called before focus leaves. When the display form uses an exponent, it saves the caret
        /// and whether the edit text began with '0', because the editing form drops that zero.
        /// </summary>
        private void SaveExponentSelection()
        {
            if (IsExponentText(_isHex || _isDecimal
                ? ((long)Value).ToString(Format, Culture.NumberFormat)
                : Value.ToString(Format, Culture.NumberFormat)))
            {
                if (_elementText.Text != string.Empty)
                {
                    HadLeadingZero = _elementText.Text[0] == '0';
                }
                SavedSelectionStart = _elementText.SelectionStart;
            }
        }

        /// <summary>
        /// Runs on focus before re-rendering, and shifts the saved caret left by one when a leading
        /// zero had been present.
        /// </summary>
        private void RestoreExponentSelection()
        {
            string text = _isHex || _isDecimal
                ? ((long)Value).ToString(Format, Culture.NumberFormat)
                : Value.ToString(Format, Culture.NumberFormat);
            if (IsExponentText(text))
            {
                SelectionStart = HadLeadingZero ? SavedSelectionStart - 1 : SavedSelectionStart;
            }
        }

        /// <summary>
        /// Writes text as given, without formatting, inside the write counter, and makes it the
        /// diff baseline. It does nothing before the template is applied.
        /// </summary>
        private void ForceText(string text)
        {
            if (_elementText == null)
            {
                return;
            }

            BeginValidatePropertyChanged();
            try
            {
                _elementText.Text = text;
                _valuePattern = TextDiffHelper.SplitTextElements(text);
            }
            finally
            {
                EndValidatePropertyChanged();
            }
        }

        #endregion

        #region UI parsing

        /// <summary>
        /// Builds the editing pattern from Format. Standard formats (one of F N C P D E G R X, up
        /// to two digits, any case) are kept, except that E is rebuilt as a custom pattern and G/R
        /// become empty. Custom formats are scanned up to the first ';' and rebuilt from their
        /// grouping, scaling commas, decimals, exponent and percent signs. It sets the scale and
        /// re-renders.
        /// </summary>
        private bool ParseValueStencil(string s)
        {
            // All derived state is reset on each call, so nothing from the previous format
            // survives.
            _exponent = "0";
            _isHex = false;
            _isDecimal = false;

            int perc = 0;
            int promile = 0;
            int levelComma = 0;

            // An empty format means unlimited decimals and default ToString output.
            if (s.Length == 0)
            {
                _countDecimalDigitsInFormat = -1;
                _exponent = string.Empty;
            }
            else if (Regex.IsMatch(s, "^(F|N|C|P|D|E|G|R|X)\\d{0,2}$", RegexOptions.IgnoreCase))
            {
                char sf = char.ToUpper(s[0]);
                switch (sf)
                {
                    case 'C':
                        _countDecimalDigitsInFormat = Culture.NumberFormat.CurrencyDecimalDigits;
                        break;
                    case 'P':
                        _countDecimalDigitsInFormat = Culture.NumberFormat.PercentDecimalDigits;
                        perc = 1;
                        break;
                    case 'E':
                        // E's default precision of six digits; an explicit precision below
                        // overrides it.
                        _countDecimalDigitsInFormat = 6;
                        break;
                    case 'G':
                    case 'R':
                        _countDecimalDigitsInFormat = -1;
                        // G and R edit with default ToString output; clearing s also makes any
                        // precision digits after G or R be ignored.
                        s = string.Empty;
                        break;
                    default:
                        _countDecimalDigitsInFormat = Culture.NumberFormat.NumberDecimalDigits;
                        break;
                }

                // An explicit precision such as the 3 in "N3" replaces the culture's default
                // decimal count.
                if (s.Length > 1 && char.IsDigit(s[1]))
                {
                    try
                    {
                        _countDecimalDigitsInFormat = int.Parse(s.Substring(1));
                    }
                    catch
                    {
                    }
                }

                // E becomes a custom pattern that keeps its letter case: "E3" gives "#.000E0" and
                // "E0" gives "0E0".
                if (sf == 'E')
                {
                    s = (_countDecimalDigitsInFormat > 0
                             ? "#." + new string('0', _countDecimalDigitsInFormat)
                             : "0") + s[0] + "0";
                }

                _isHex = sf == 'X';
                _isDecimal = sf == 'D';
                // C, P, N, F, D and X keep the standard string itself as the editing pattern,
                // precision included.
                _exponent = s;
            }
            else
            {
                // Custom scan state: backCommaCount counts commas since the last digit
                // placeholder; a comma between placeholders means grouping; commas just before '.'
                // or the exponent become levelComma, each scaling by 1000.
                _countDecimalDigitsInFormat = 0;
                bool wasGroupMet = false;
                string exponent = null;
                bool isNextCharInQuote = false;
                bool wasCommaMet = false;
                bool wasExponentMet = false;
                bool wasDigitMet = false;
                int backCommaCount = 0;
                int incr = 1;

                for (int i = 0; i < s.Length; i += incr)
                {
                    incr = 1;

                    if (isNextCharInQuote)
                    {
                        isNextCharInQuote = false;
                        continue;
                    }

                    var c = s[i];
                    switch (c)
                    {
                        case ';':
                            // Only the first (positive) section is read.
                            i = s.Length;
                            break;
                        case '\\':
                            // A backslash escapes the next character, which the next iteration
                            // skips.
                            isNextCharInQuote = true;
                            break;
                        case '#':
                        case '0':
                            if (wasExponentMet)
                            {
                                break;
                            }
                            // Placeholders after the decimal point set the decimal count;
                            // placeholders after an exponent belong to it and are ignored.
                            if (wasCommaMet)
                            {
                                ++_countDecimalDigitsInFormat;
                                break;
                            }
                            if (wasDigitMet)
                            {
                                if (backCommaCount > 0)
                                {
                                    wasGroupMet = true;
                                    backCommaCount = 0;
                                }
                            }
                            else
                            {
                                wasDigitMet = true;
                            }
                            break;
                        case '.':
                            // Only the first decimal point counts; it fixes levelComma from the
                            // commas directly before it.
                            if (wasCommaMet || wasExponentMet)
                            {
                                break;
                            }
                            levelComma = backCommaCount;
                            wasCommaMet = true;
                            break;
                        case ',':
                            ++backCommaCount;
                            break;
                        case '%':
                            perc++;
                            break;
                        case '‰':
                            promile++;
                            break;
                        case 'E':
                        case 'e':
                            if (!wasExponentMet)
                            {
                                // An E followed by an optional sign and zeros is an exponent
                                // token. incr skips its full length so its zeros are not counted
                                // as placeholders.
                                Match m = s_exponentRegex.Match(s.Substring(i));
                                if (m.Success)
                                {
                                    if (!wasCommaMet)
                                    {
                                        levelComma = backCommaCount;
                                    }
                                    exponent = m.Value;
                                    incr = exponent.Length;
                                    wasExponentMet = true;
                                }
                            }
                            break;
                    }
                }

                // No decimals means an integer pattern: it starts with "0" unless grouped, which
                // gives "#,0".
                bool fixedPoint = _countDecimalDigitsInFormat == 0;
                // Grouping is dropped when there is an exponent.
                wasGroupMet = wasGroupMet && exponent == null;
                var sb = new StringBuilder(fixedPoint && !wasGroupMet ? "0" : "#");

                if (wasGroupMet)
                {
                    // The rebuilt pattern is minimal: "#,##0.00" becomes "#,#.00" and "0,,.0"
                    // becomes "#,,.0".
                    sb.Append(fixedPoint ? ",0" : ",#");
                }
                if (levelComma > 0)
                {
                    sb.Append(',', levelComma);
                }

                if (!fixedPoint)
                {
                    sb.Append('.');
                    sb.Append('0', _countDecimalDigitsInFormat);
                }

                if (exponent != null)
                {
                    sb.Append(exponent);
                }

                if (perc > 0)
                {
                    // Percent and per-mille symbols are added in the culture's form, once per
                    // occurrence in the source.
                    sb.Insert(sb.Length, s_PercentSymbol, perc);
                }

                if (promile > 0)
                {
                    sb.Insert(sb.Length, s_PerMilleSymbol, promile);
                }

                _exponent = sb.ToString();
            }

            // The scale mirrors .NET custom formatting: ×100 per percent, ×1000 per per-mille,
            // ÷1000 per scaling comma. "0,,.0" gives power -6, so text "5.0" stores 5,000,000.
            int power = perc * 2 + (promile - levelComma) * 3;
            _valueToValueStencilRatio = power == 0 ? 1 : Math.Pow(10, power);
            // The text is re-rendered here, and as written the method returns true.
            UpdateValueAndText();
            return true;
        }
        #endregion

        #region external API

        /// <summary>
        /// Needs the template text box; stores the selection in the properties, then pushes it.
        /// </summary>
        internal void SelectAllText()
        {
            SelectionStart = 0;
            SelectionLength = _elementText.Text.Length;
            UpdateText();
        }

        /// <summary>
        /// Select method
        /// </summary>
        /// <param name="start">the start</param>
        /// <param name="length">the length</param>
        public void Select(int start, int length)
        {
            // The selection properties are set first; UpdateText copies them to the text box only
            // when they differ.
            SelectionStart = start;
            SelectionLength = length;
            UpdateText();
        }

        #endregion

        #region Service methods

        /// <summary>
        /// Copies SelectionStart and SelectionLength to the text box only when they differ, and
        /// ignores a negative start.
        /// </summary>
        private void UpdateText()
        {
            if (_elementText != null && (_elementText.SelectionStart != SelectionStart || _elementText.SelectionLength != SelectionLength))
            {
                if (SelectionStart >= 0)
                {
                    // workaround to avoid js error when the target of selection was removed from visual tree (TFS #127537)
                    if (!System.Windows.Interop.BrowserInteropHelper.IsBrowserHosted)
                    {
                        // Outside browser hosting, a text box with no PresentationSource or root
                        // visual is left untouched.
                        var src = PresentationSource.FromVisual(_elementText);
                        if (src == null || src.RootVisual == null)
                        {
                            return;
                        }
                    }
                    _elementText.Select(SelectionStart, SelectionLength);
                }
            }
        }

        #endregion

        #region Events handlers

        void OnElementTextMouseEnter(object sender, MouseEventArgs e)
        {
        }

        void OnElementTextMouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// A click on the unfocused text box records the caret under the pointer, ignoring any
        /// exception, when nothing is selected. It then focuses the control and marks the click
        /// handled, so the text box's own click handling does not run. A non-zero caret also stops
        /// OnDefaultSelection from selecting everything.
        /// </summary>
        void OnElementTextMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_elementText.IsFocused)
            {
                if (SelectionLength == 0)
                {
                    try
                    {
                        Point p = e.GetPosition(_elementText);
                        SelectionStart = _elementText.GetCharacterIndexFromPoint(p, true);
                    }
                    catch
                    {
                    }
                }
                Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Saves IsTabStop and forwards focus into the text box unless read-only, so keyboard focus
        /// always ends up in the editor.
        /// </summary>
        void OnGotFocus(object sender, RoutedEventArgs e)
        {
            _wasIsTabStop = IsTabStop;
            if (_elementText != null && !IsReadOnly)
            {
                _elementText.Focus();
            }
            UpdateVisualStateForValidationError(this);            
        }

        void OnLostFocus(object sender, RoutedEventArgs e)
        {
            UpdateVisualStateForValidationError(this);            
        }

        /// <summary>
        /// Handles Validation.ErrorEvent raised under this control, so binding errors update the
        /// visual state as they appear and clear.
        /// </summary>
        void ValidationError(object sender, RoutedEventArgs args)
        {
            UpdateVisualStateForValidationError(sender as C1NumericBox);
        }

        /// <summary>
        /// Any validation error selects one of two invalid states, chosen by this control's focus
        /// flag; with no errors the Valid state is used.
        /// </summary>
        private void UpdateVisualStateForValidationError(C1NumericBox numBox)
        {
            if (Validation.GetErrors(numBox).Count > 0)
            {
                if (this.IsFocused)
                {
                    VisualStateHelper.GoToState(numBox, "NumericInvalidFocused", false);
                }
                else
                {
                    VisualStateHelper.GoToState(numBox, "NumericInvalidUnfocused", false);
                }
            }
            else
            {
                VisualStateHelper.GoToState(numBox, "Valid", false);
            }
        }

        private void OnElementPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In read-only mode every key is swallowed before the text box sees it.
            if (IsReadOnly)
            {
                e.Handled = true;
                return;
            }

            // Shift+Tab clears IsTabStop for a moment, so tabbing back out of the text box does
            // not stop on the control. OnGotFocus would otherwise send focus straight back into
            // the box. The lost-focus handler restores it.
            if (KeyboardUtil.Shift && e.Key == Key.Tab)
            {
                _wasIsTabStop = IsTabStop;
                IsTabStop = false;
            }
            pressedKey = e.Key;

            // Arrow and page keys become value steps and are marked handled, so the text box never
            // moves its caret for them.
            e.Handled = ProcessUpDownKeys(e.Key);
        }

        /// <summary>
        /// Runs on each committed text change from the text box, and turns user input into Value
        /// while keeping a usable caret. The control's own writes are ignored, as are changes made
        /// while the text box is not the logically focused element.
        /// </summary>
        private void OnTextPropertyChanged(object sender, EventArgs e)
        {
            // The key is consumed here, so it only applies to the text change that follows it.
            var key = pressedKey;
            pressedKey = Key.None;

            if (IsEditProhibited)
            {
                return;
            }

            if (PlatformIndependent.C1GetLogicalFocusedElement(this) != _elementText)
            {
                return;
            }

            double value;
            var text = _elementText.Text;

            // Forms like "-", "-0", "-0." or "-.00" would parse to 0 and lose the minus, so they
            // are kept unchanged. The caret goes to the end for the short forms, and the text
            // becomes the diff baseline while Value stays unchanged.
            if (Regex.IsMatch(text, "^-0*(\\.|\\" + s_DecimalSeparator + ")?0*$"))
            {
                if (text == "-" || text == "-0" || text == "-" + s_DecimalSeparator)
                {
                    Select(text.Length, 0);
                }
                _valuePattern = TextDiffHelper.SplitTextElements(text);
                return;
            }
            // A doubled separator after "-0", such as "-0..", is collapsed to one, and the caret
            // goes right after it.
            if (Regex.IsMatch(text, "^-0*(\\" + s_DecimalSeparator + "\\" + s_DecimalSeparator + ")?0*$"))
            {
                _elementText.Text = text.Replace(s_DecimalSeparator + s_DecimalSeparator, s_DecimalSeparator);
                var pos_preDecimal = (_elementText.Text.IndexOf(s_DecimalSeparator) + 1);
                Select(pos_preDecimal, 0);
                return;
            }

            // The previous text, rebuilt so that unparseable free-form input can be reverted.
            var valueStencil = TextDiffHelper.JoinTextElements(_valuePattern);
            // Free-form mode applies when the editing pattern is empty (G, R or empty Format) or
            // exponential. Fixed formats like F2 are re-rendered after each change instead.
            var isEdit = String.IsNullOrEmpty(_exponent) || IsExponentText(_exponent);
            var chars = TextDiffHelper.SplitTextElements(text);
            // Compares the old elements with the new ones around the caret; StartIndex,
            // LengthDelta and ChangedCount drive the cases below.
            var position = TextDiffHelper.ComputeDiff(_valuePattern, chars, _elementText.SelectionStart);

            _whenKeyUpFocus = isEdit;
            // Outside OnLostFocus mode, values are range-checked while typing rather than only
            // when focus leaves.
            var noPartialValueAfterEdit = RangeValidationMode != RangeValidationMode.OnLostFocus;
            var updateValidationState = false;

            try
            {
                string[] separators = null;
                // In a fixed format, when the only changed element is the separator and the length
                // is unchanged, Delete or Backspace is undone by re-rendering. The caret then goes
                // before the separator for Backspace and after it for Delete.
                if (!isEdit && position.LengthDelta == 0 && position.ChangedCount == 1
                    && _valuePattern[position.StartIndex] == s_DecimalSeparator)
                {
                    if ((key == Key.Delete) || (key == Key.Back))
                    {
                        UpdateValueAndText();

                        Select(Text.IndexOf(s_DecimalSeparator) + (key == Key.Back ? 0 : 1), 0);
                        return;
                    }
                }
                // Text that is only the separator means zero. With F2 it renders ".00" and the
                // caret goes to index 1; without a separator the caret goes before an exponent
                // letter or to the end.
                if (IsZeroEdit(text, key))
                {
                    if (Value == 0)
                    {
                        UpdateValueAndText();
                    }
                    else
                    {
                        SetValue(0, noPartialValueAfterEdit);
                    }
                    var p = _elementText.Text.IndexOf(s_DecimalSeparator);
                    if (p >= 0)
                    {
                        ++p;
                    }
                    else
                    {
                        p = _elementText.Text.IndexOfAny(new[] { 'E', 'e' });
                        if (p < 0)
                        {
                            p = _elementText.Text.Length;
                        }
                    }

                    Select(p, 0);
                    return;
                }
                // A single inserted character may be a separator or exponent letter typed to jump
                // over an existing one. Hex skips the letter test because E is a hex digit.
                if (position.LengthDelta == 1)
                {
                    var c = chars[position.StartIndex];
                    if (IsZeroEdit(c, key))
                    {
                        separators = new[] { s_DecimalSeparator };
                    }
                    else if (!_isHex)
                    {
                        if (c.ToLower() == "e" || key == Key.E)
                        {
                            separators = new[] { "E", "e" };
                        }
                    }
                    if (separators != null)
                    {
                        // In free-form mode with no separator yet, a '.' typed in a culture with a
                        // different separator is converted, so it parses.
                        if (isEdit && separators[0] == s_DecimalSeparator
                            && !_valuePattern.Contains(separators[0])
                            && c == ".")
                        {
                            text = text.Replace(".", s_DecimalSeparator);
                        }

                        UpdateValueAndText();

                        // The caret goes just after the existing separator or exponent letter. In
                        // a fixed format the keystroke only moves the caret, for example past the
                        // '.' in "12.00".
                        foreach (var separator in separators)
                        {
                            var p = _valuePattern.IndexOf(separator);
                            if (p >= 0)
                            {
                                Select(p + 1, 0);
                                break;
                            }
                        }
                        if (isEdit)
                        {
                            if (text == s_DecimalSeparator)
                            {
                                // A separator typed into empty free-form text is appended to the
                                // previous text.
                                text = valueStencil + s_DecimalSeparator;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                // Free-form text with an exponent letter is not parsed here; it goes to the revert
                // path below.
                if (!isEdit ||
                    text.IndexOfAny(new[] { 'e', 'E' }) < 0)
                {
                    if (PartialParse(text, out value))
                    {
                        if (double.IsNaN(value) && !AllowNull)
                        {
                            value = EmptyValue;
                        }

                        // Equals, unlike ==, treats NaN as equal to NaN, so clearing an already
                        // empty AllowNull box counts as no change.
                        if (!value.Equals(Value))
                        {
                            string oldText = text;
                            int selectionStart = _elementText.SelectionStart;
                            SetValue(value, noPartialValueAfterEdit);
                            // A range-checked value that was out of range has already been clamped
                            // or reverted and re-rendered, so the caret is left as that rendering
                            // put it.
                            if ((noPartialValueAfterEdit) && (!IsRangeGood(value)))
                            {
                                return;
                            }

                            int kept;
                            if (isEdit && separators != null && separators[0] == s_DecimalSeparator)
                            {
                                // After a separator typed in free-form mode, the caret lands right
                                // after the separator of the new text; otherwise
                                // EstimateKeptSelectionPos maps the old caret.
                                kept = _elementText.Text.IndexOf(s_DecimalSeparator) + 1;
                            }
                            else
                            {
                                kept = EstimateKeptSelectionPos(oldText, _elementText.Text, selectionStart);
                            }
                            Select(kept, 0);
                            updateValidationState = true;
                            return;
                        }

                        if (isEdit)
                        {
                            // Same value in free-form mode: only redundant leading zeros are
                            // collapsed, without reformatting. The caret is set only when the text
                            // is one character long.
                            ForceText(TruncateStringForZeroValue(text));
                            if (text.Length != 1)
                            {
                                return;
                            }
                            Select(1, 0);
                            updateValidationState = true;
                            return;
                        }

                        // Same value in a fixed format: the normal rendering and caret are
                        // restored through C1BeginInvoke. When the edit inserted a group
                        // separator, the caret is left where the re-render places it.
                        var caretIndex = _elementText.SelectionStart;
                        PlatformIndependent.C1BeginInvoke(this, new Action(() =>
                        {
                            UpdateValueAndText();
                            if (position.LengthDelta != 1
                                || position.StartIndex >= chars.Count
                                || chars[position.StartIndex] != s_GroupSeparator)
                            {
                                Select(caretIndex, 0);
                            }
                        }));
                        updateValidationState = true;
                        return;
                    }
                }

                if (isEdit)
                {
                    // Unparseable free-form text is reverted to the previous text.
                    ForceText(valueStencil);
                    UpdateText();
                    updateValidationState = true;
                    return;
                }

                // Unparseable fixed-format text is re-rendered from Value through C1BeginInvoke.
                PlatformIndependent.C1BeginInvoke(this, new Action(UpdateValueAndText));
            }
            finally
            {
                // The free-form flag lasts only for this handler; the validation state is
                // refreshed only on paths that took a new text or value.
                _whenKeyUpFocus = false;
                if (updateValidationState)
                {
                    UpdateVisualStateForValidationError(this);
                }
            }
        }

        /// <summary>
        /// Focuses first, so the result renders with the editing pattern. An empty Value starts
        /// from EmptyValue; otherwise one Increment, divided by the scale, is added with range
        /// checking. With P format and Increment 1, 0.25 becomes 0.26, shown as 26 %.
        /// </summary>
        internal void HandleIncreaseClick(object sender, RoutedEventArgs e)
        {
            Focus();
            if (double.IsNaN(Value))
            {
                SetValue(EmptyValue, true);
            }
            else
            {
                SetValue(Value + (Increment / _valueToValueStencilRatio), true);
            }
            SelectAllText();
        }

        /// <summary>
        /// Mirror of the increase handler, subtracting one scaled Increment.
        /// </summary>
        internal void HandleDecreaseClick(object sender, RoutedEventArgs e)
        {
            Focus();
            if (double.IsNaN(Value))
            {
                SetValue(EmptyValue, true);
            }
            else
            {
                SetValue(Value - (Increment / _valueToValueStencilRatio), true);
            }
            SelectAllText();
        }

        /// <summary>
        /// Keeps the selection properties in step with the user's selection in the text box.
        /// </summary>
        void OnElementTextSelectionChanged(object sender, RoutedEventArgs e)
        {
            SelectionStart = _elementText.SelectionStart;
            SelectionLength = _elementText.SelectionLength;
        }

        void OnElementTextGotFocus(object sender, RoutedEventArgs e)
        {
            // The exponent caret is restored before rendering the editing form. OnDefaultSelection
            // selects everything only when no caret has been set, such as by a click.
            RestoreExponentSelection();
            UpdateValueAndText();

            if (SelectOnFocus == SelectOnFocusCondition.Always ||
                (SelectOnFocus == SelectOnFocusCondition.OnDefaultSelection && SelectionStart == 0 && SelectionLength == 0))
            {
                SelectAllText();
            }
        }

        void OnElementTextLostFocus(object sender, RoutedEventArgs e)
        {
            // The exponent caret is saved while the edit text is still shown. SetValue(Value,
            // true) then applies the range and null checks deferred in OnLostFocus mode, and
            // IsTabStop is restored after the Shift+Tab change.
            SaveExponentSelection();
            SetValue(Value, true);
            UpdateValueAndText();

            IsTabStop = _wasIsTabStop;
        }

        /// <summary>
        /// Read-only disables both repeat buttons and makes the text box read-only; missing parts
        /// are skipped.
        /// </summary>
        private void UpdateVisualStateForReadOnly()
        {
            if (_elementDecrease != null)
            {
                _elementDecrease.IsEnabled = !IsReadOnly;
            }
            if (_elementIncrease != null)
            {
                _elementIncrease.IsEnabled = !IsReadOnly;
            }

            if (_elementText != null)
            {
                _elementText.IsReadOnly = IsReadOnly;
            }
        }

        /// <summary>
        /// Must be paired with EndValidatePropertyChanged in a finally block; otherwise
        /// IsEditProhibited stays true and typing is ignored for good.
        /// </summary>
        private void BeginValidatePropertyChanged()
        {
            ++_countValidatePropertyChanged;
        }

        private void EndValidatePropertyChanged()
        {
            ValidateEditPropertyChanged();
        }

        /// <summary>
        /// Decrements the count but never below zero.
        /// </summary>
        private void ValidateEditPropertyChanged()
        {
            if (_countValidatePropertyChanged > 0)
            {
                --_countValidatePropertyChanged;
            }
        }

        private bool IsEditProhibited
        {
            get { return _countValidatePropertyChanged > 0; }
        }
        
        /// <summary>
        /// Gets or sets the <see cref="Style"/> used for the validation decorator.
        /// </summary>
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

        #endregion

        #region Events

        /// <summary>
        /// True only when the given text is exactly the culture's decimal separator.
        /// </summary>
        private bool IsZeroEdit(string partial, Key key)
        {
            return partial == s_DecimalSeparator;
        }

        #endregion

        #region Complex methods

        /// <summary>
        /// Arrow keys step by Increment and page keys by ten times Increment, divided by the scale.
        /// An empty Value starts from EmptyValue. The key counts as handled whenever
        /// HandleUpDownKeys is set, even with a zero Increment. Example: Increment 0.5 and PageDown
        /// subtract 5.
        /// </summary>
        private bool ProcessUpDownKeys(Key key)
        {
            switch (key)
            {
                case Key.Up:
                case Key.Down:
                case Key.PageUp:
                case Key.PageDown:
                    {
                        if (!HandleUpDownKeys)
                        {
                            return false;
                        }

                        if (Increment != 0)
                        {
                            double inc = 0;
                            switch (key)
                            {
                                case Key.Up:
                                    inc = Increment;
                                    break;
                                case Key.PageUp:
                                    inc = Increment * 10.0;
                                    break;
                                case Key.Down:
                                    inc = -Increment;
                                    break;
                                case Key.PageDown:
                                    inc = -Increment * 10.0;
                                    break;
                            }

                            if (inc != 0)
                            {
                                inc = inc / _valueToValueStencilRatio;

                                if (double.IsNaN(Value))
                                {
                                    SetValue(EmptyValue, true);
                                }
                                else
                                {
                                    SetValue(Value + inc, true);
                                }
                                SelectAllText();
                            }
                        }
                        return true;
                    }
            }
            return false;
        }

        #endregion

        #region Interval

        private void OnIntervalPropertyChanged(int oldValue)
        {
        }

        #endregion

        #region UI construct

        protected void ChangeVisualStateButtonsVisibility(bool useTransitions)
        {
            if (ShowButtons)
            {
                VisualStateHelper.GoToState(this, "ShowButtons", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "HideButtons", useTransitions);
            }
        }

        /// <summary>
        /// Disabled takes priority; an enabled control shows MouseOver when the pointer is over it
        /// or ForceMouseOver is set.
        /// </summary>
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

        #endregion

        #region Cons

        static C1NumericBox()
        {
            // Makes the control look up its default template by its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1NumericBox), new FrameworkPropertyMetadata(typeof(C1NumericBox)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1NumericBox"/> class.
        /// </summary>
        public C1NumericBox()
        {
            // Visual states are set on Loaded, and IsFocused follows focus events from
            // construction on.
            Loaded += OnLoaded;
            IsEnabledChanged += OnIsEnabledChanged;
            GotFocus += OnControlGotFocus;
            LostFocus += OnControlLostFocus;

            InitializeComponent();
        }

        /// <summary>
        /// Checks the license and removes the default error template, so that errors appear only
        /// through the control's own visual states. It then parses the format, fills the culture
        /// symbol caches and subscribes to language changes. No text is rendered yet because the
        /// template has not been applied.
        /// </summary>
        private void InitializeComponent()
        {
            LicenseHelper.License(typeof(C1NumericBox), this);
            Validation.SetErrorTemplate(this, null);
            ParseValueStencil(Format);
            OnCulturePropertyChanged(Culture);
            _languageChangeNotifier = new LanguageChangeNotifier(this, NotifyCultureChange);
            Loaded += SI_Loaded;
        }
        #endregion

        #region text process methods

        /// <summary>
        /// Convert value to string.
        /// </summary>
        /// <returns></returns>
        private string GetText()
        {
            // Needs the template text box; it returns the text as currently shown, not a formatted
            // Value.
            return _elementText.Text;
        }

        #endregion

        #region Part infrastructure

        /// <summary>
        /// Template part names; the text part is required, and the two buttons are optional.
        /// </summary>
        internal const string TextElementName = "Text";
        internal C1TextBoxBase _elementText;

        internal const string IncreaseElementName = "Increase";
        internal RepeatButton _elementIncrease;

        internal const string DecreaseElementName = "Decrease";
        internal RepeatButton _elementDecrease;

        /// <summary>
        /// Called when this instance is templated. Gets the template child.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Collects errors for missing or wrongly typed parts. It throws outside design mode
            // when a template exists but a part is unusable; otherwise it sets the initial visual
            // and read-only states without transitions.
            string errorMessage = string.Empty;
            base.OnApplyTemplate();

            _elementText = GetTemplateChild<C1TextBoxBase>(TextElementName, true, ref errorMessage);
            if (_elementText != null)
            {
                ConnectText();
            }

            _elementIncrease = GetTemplateChild<RepeatButton>(IncreaseElementName, false, ref errorMessage);
            if (_elementIncrease != null)
            {
                ConnectIncrease();
            }

            _elementDecrease = GetTemplateChild<RepeatButton>(DecreaseElementName, false, ref errorMessage);
            if (_elementDecrease != null)
            {
                ConnectDecrease();
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                if (Template == null)
                {
                    return;
                }
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                                                                      "Template cannot be applied to C1NumericBox.\nDetails: {0}",
                                                                      errorMessage));
                }
            }
            else
            {
                ChangeVisualStateButtonsVisibility(false);
                ChangeVisualStateCommon(false);
                ChangeVisualStateFocus(false);
                ApplyReadOnlyState();
            }
        }

        #region GetTemplateChild

        /// <summary>
        /// Fetches a named template child, records a message through ApplyTemplateHelper when it is
        /// missing or of the wrong type, and returns it cast or null.
        /// </summary>
        private ElementType GetTemplateChild<ElementType>(string elementName, bool isRequired, ref string errorMessage) where ElementType : class
        {
            DependencyObject element = GetTemplateChild(elementName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(ElementType),
                                                    "template part",
                                                    elementName,
                                                    element,
                                                    isRequired,
                                                    ref errorMessage);
            return element as ElementType;
        }

        #endregion GetTemplateChild

        #region ConnectElements

        private void ConnectText()
        {
            // The text box is always laid out left to right, whatever the control's FlowDirection.
            _elementText.FlowDirection = FlowDirection.LeftToRight;

            GotFocus += OnGotFocus;
            LostFocus += OnLostFocus;

            MouseEnter += OnElementTextMouseEnter;
            MouseLeave += OnElementTextMouseLeave;
            _elementText.PreviewMouseLeftButtonDown += OnElementTextMouseDown;
            _elementText.GotFocus += OnElementTextGotFocus;
            _elementText.LostFocus += OnElementTextLostFocus;

            // Committed text changes drive all parsing in OnTextPropertyChanged; the text box's
            // own select-on-focus is turned off so that OnElementTextGotFocus decides.
            _elementText.TextCommitted += OnTextPropertyChanged;
            _elementText.SelectOnFocus = SelectOnFocusCondition.Never;

            _elementText.PreviewKeyDown += OnElementPreviewKeyDown;

            AddHandler(Validation.ErrorEvent, new RoutedEventHandler(ValidationError));

            Extensions.BindInputMethodProperties(_elementText, this);

            // Renders the current Value into the new text box before any handler can react to it.
            UpdateValueAndText();
            UpdateText();

            // Subscribed after the initial render, so that render's selection does not flow back
            // into SelectionStart and SelectionLength.
            _elementText.SelectionChanged += OnElementTextSelectionChanged;
        }

        private void ConnectIncrease()
        {
            _elementIncrease.Click += HandleIncreaseClick;
        }

        private void ConnectDecrease()
        {
            _elementDecrease.Click += HandleDecreaseClick;
        }

        #endregion

        #endregion

        #region property-changed handlers

        private void OnIsReadOnlyPropertyChanged(bool oldValue)
        {
            UpdateVisualStateForReadOnly();
        }

        #endregion

        /// <summary>
        /// Routes the framework's IsMouseOver changes to the handler that raises
        /// IsMouseOverChanged.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == UIElement.IsMouseOverProperty)
            {
                OnIsMouseOverPropertyChanged(this, e);
            }
        }

        #region partial, extendable part

        /// <summary>
        /// A language change becomes a Culture change, which refreshes the symbol caches and
        /// re-parses the format.
        /// </summary>
        private void NotifyCultureChange(CultureInfo info)
        {
            Culture = info;
        }

        /// <summary>
        /// Shows any validation error already present when the control first loads.
        /// </summary>
        private void SI_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateVisualStateForValidationError(this);
        }

        /// <summary>
        /// Applies the initial visual states without transitions once the control is loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateButtonsVisibility(false);
            ChangeVisualStateCommon(false);
            ChangeVisualStateFocus(false);
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Tracks focus through bubbling LostFocus, so moving between the text box and the buttons
        /// also passes through here.
        /// </summary>
        private void OnControlLostFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = false;
        }

        private void OnControlGotFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = true;
        }
        #endregion
        #endregion
    }
}

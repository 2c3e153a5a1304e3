/*
 * Implements a color editing panel whose template supplies a preview border, RGB, HSL and alpha
 * number boxes, a spectrum picker and an OK button. OnApplyTemplate looks up each part, wires its
 * change events and, once all were found, seeds every part from SelectedColor. An edit in the
 * number boxes or the spectrum builds a Color and goes through UpdateColors, which rewrites the
 * other inputs and the preview under the _isLooped guard. The preview's brush holds the working
 * color; only the OK button or the Return key copies it into SelectedColor and raises ColorPicked,
 * and setting SelectedColor pushes that value back into every part.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace C1.WPF.Extended
{
	/// <summary>
	/// The C1AdvancedColorPickerPart template part.
	/// </summary>
	[TemplatePart(Name = C1AdvancedColorPickerPart.PreviewElementName, Type = typeof(C1CheckeredBorder))]
	[TemplatePart(Name = C1AdvancedColorPickerPart.InputRedElementName, Type = typeof(C1NumericBox))]
	[TemplatePart(Name = C1AdvancedColorPickerPart.InputGreenElementName, Type = typeof(C1NumericBox))]
	[TemplatePart(Name = C1AdvancedColorPickerPart.InputBlueElementName, Type = typeof(C1NumericBox))]
	[TemplatePart(Name = C1AdvancedColorPickerPart.InputLuminanceElementName, Type = typeof(C1NumericBox))]
	[TemplatePart(Name = C1AdvancedColorPickerPart.InputHueElementName, Type = typeof(C1NumericBox))]
	[TemplatePart(Name = C1AdvancedColorPickerPart.InputSaturationElementName, Type = typeof(C1NumericBox))]
	[TemplatePart(Name = C1AdvancedColorPickerPart.InputAlphaElementName, Type = typeof(C1NumericBox))]
	[TemplatePart(Name = C1AdvancedColorPickerPart.InputWebElementName, Type = typeof(C1HexColorBox))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.SpectrumElementName, Type = typeof(C1SpectrumColorPicker))]
    [TemplatePart(Name = C1AdvancedColorPickerPart.OkButtonElementName, Type = typeof(Button))]

    public class C1AdvancedColorPickerPart : Control
	{
		#region __Parts

		/// <summary>
		/// Identifies the Preview element in the standard template of C1AdvancedColorPickerPart.
		/// </summary>
		internal const string PreviewElementName = "Preview";
		/// <summary>
		/// Identifies the InputRed element in the standard template of C1AdvancedColorPickerPart.
		/// </summary>
		internal const string InputRedElementName = "InputRed";
		/// <summary>
		/// Identifies the InputGreen element in the standard template of C1AdvancedColorPickerPart.
		/// </summary>
		internal const string InputGreenElementName = "InputGreen";
		/// <summary>
		/// Identifies the InputBlue element in the standard template of C1AdvancedColorPickerPart.
		/// </summary>
		internal const string InputBlueElementName = "InputBlue";
		/// <summary>
		/// Identifies the InputLuminance element in the standard template of C1AdvancedColorPickerPart.
		/// </summary>
		internal const string InputLuminanceElementName = "InputLuminance";
		/// <summary>
		/// Identifies the InputHue element in the standard template of C1AdvancedColorPickerPart.
		/// </summary>
		internal const string InputHueElementName = "InputHue";
		/// <summary>
		/// Identifies the InputSaturation element in the standard template of C1AdvancedColorPickerPart.
		/// </summary>
		internal const string InputSaturationElementName = "InputSaturation";
		/// <summary>
		/// Identifies the InputAlpha element in the standard template of C1AdvancedColorPickerPart.
		/// </summary>
		internal const string InputAlphaElementName = "InputAlpha";
		/// <summary>
		/// Identifies the InputWeb element in the standard template of C1AdvancedColorPickerPart.
		/// </summary>
		internal const string InputWebElementName = "InputWeb";
        /// <summary>
        /// Identifies the Spectrum element in the standard template of C1AdvancedColorPickerPart.
        /// </summary>
        internal const string SpectrumElementName = "Spectrum";
        /// <summary>
        /// Identifies the OkButton element in the standard template of C1AdvancedColorPickerPart.
        /// </summary>
        internal const string OkButtonElementName = "OkButton";
    #endregion

    #region __Fields

    /// <summary>
    /// Identifies the Preview part.
    /// </summary>
    internal C1CheckeredBorder _elementPreview;
		/// <summary>
		/// Identifies the InputRed part.
		/// </summary>
		internal C1NumericBox _elementInputRed;
		/// <summary>
		/// Identifies the InputGreen part.
		/// </summary>
		internal C1NumericBox _elementInputGreen;
		/// <summary>
		/// Identifies the InputBlue part.
		/// </summary>
		internal C1NumericBox _elementInputBlue;
		/// <summary>
		/// Identifies the InputLuminance part.
		/// </summary>
		internal C1NumericBox _elementInputLuminance;
		/// <summary>
		/// Identifies the InputHue part.
		/// </summary>
		internal C1NumericBox _elementInputHue;
		/// <summary>
		/// Identifies the InputSaturation part.
		/// </summary>
		internal C1NumericBox _elementInputSaturation;
		/// <summary>
		/// Identifies the InputAlpha part.
		/// </summary>
		internal C1NumericBox _elementInputAlpha;
		/// <summary>
		/// Identifies the InputWeb part.
		/// </summary>
		internal C1HexColorBox _elementInputWeb;
        /// <summary>
        /// Identifies the Spectrum part.
        /// </summary>
        internal C1SpectrumColorPicker _elementSpectrum;
        /// <summary>
        /// Identifies the OkButton part.
        /// </summary>
        internal Button _elementOkButton;

        /// <summary>
        /// Set at the start of OnApplyTemplate and cleared again if any required part is missing;
        /// UpdateColors does nothing while it is false, because it reads every part field.
        /// </summary>
        internal bool _isLoaded;
		/// <summary>
		/// Re-entrancy guard: true while UpdateColors writes into the boxes, so the ValueChanged
		/// handlers those writes fire return early instead of rebuilding the color from
		/// half-updated inputs.
		/// </summary>
		private bool _isLooped;
		private bool _isFirstApply = true;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Identifies the SelectedColor dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(C1AdvancedColorPickerPart),
				new PropertyMetadata(Color.FromArgb(255, 0, 0, 0), SelectedColor_PropertyChangedCallback));
        /// <summary>
        /// Identifies the ShowAlphaChannel dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowAlphaChannelProperty =
            DependencyProperty.Register("ShowAlphaChannel", typeof(bool), typeof(C1AdvancedColorPickerPart),
				new PropertyMetadata(true));
        /// <summary> 
        /// Identifies the MouseOverBrush dependency property. 
        /// </summary> 
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1AdvancedColorPickerPart), null);
        /// <summary> 
        /// Identifies the PressedBrush dependency property. 
        /// </summary> 
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1AdvancedColorPickerPart), null);
        /// <summary> 
        /// Identifies the FocusBrush dependency property. 
        /// </summary> 
        public static readonly DependencyProperty FocusBrushProperty =
            DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1AdvancedColorPickerPart), null);
        /// <summary> 
        /// Identifies the InputBackground dependency property. 
        /// </summary> 
        public static readonly DependencyProperty InputBackgroundProperty =
            DependencyProperty.Register("InputBackground", typeof(Brush), typeof(C1AdvancedColorPickerPart), null);
        /// <summary> 
        /// Identifies the InputForeground dependency property. 
        /// </summary> 
        public static readonly DependencyProperty InputForegroundProperty =
            DependencyProperty.Register("InputForeground", typeof(Brush), typeof(C1AdvancedColorPickerPart), null);
        #endregion

        #region Events

        /// <summary>
        /// Occurs when the user picked a color.
        /// </summary>
        public event EventHandler ColorPicked;

        /// <summary>
        /// Occurs when the selected color was changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<Color>> SelectedColorChanged;

        #endregion Events

        #region constructor

        /// <summary>
        /// Makes the control look up its default style by its own type, so the theme's template
        /// that supplies the named parts is used.
        /// </summary>
        static C1AdvancedColorPickerPart()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1AdvancedColorPickerPart),
			new FrameworkPropertyMetadata(typeof(C1AdvancedColorPickerPart)));
		}

		#endregion

        #region class members

        /// <summary>
        /// Runs only after every required part was found, since UpdateColors dereferences all of
        /// them.
        /// </summary>
        private void InitializeData()
        {
            // Seeds the boxes, spectrum and preview from the current SelectedColor, which may have
            // been set before the template existed.
            UpdateColors(SelectedColor, true, true, true, true);
            // Registered with handledEventsToo set to true, so Return still commits the color when
            // a child input box has already marked the key event handled.
            this.AddHandler(KeyDownEvent, new KeyEventHandler(ColorPicked_KeyDown), true);
        }

		private void InitializeSpectrumPart()
		{
            // A spectrum change pushes its color to the RGB, HSL and alpha boxes through
            // Spectrum_ColorChanged.
            this._elementSpectrum.ColorChanged += Spectrum_ColorChanged;

        }

		private void InitializeOkButtonPart()
		{
            // Clicking OK commits the preview color to SelectedColor and raises ColorPicked.
            this._elementOkButton.Click += OkButton_Click;

        }

		private void InitializeInputWebPart()
		{
		}

		private void InitializeInputSaturationPart()
		{
			// Hue, saturation and luminance share one handler, which rebuilds the color from all
			// three boxes whichever of them changed.
			this._elementInputSaturation.ValueChanged += InputSaturation_ValueChanged;
			this._elementInputSaturation.Minimum = 0;
			this._elementInputSaturation.Maximum = 100;
			// Typed values outside 0 to 100 are truncated into range, which keeps the division by
			// 100 in InputSaturation_ValueChanged within 0 to 1.
			this._elementInputSaturation.RangeValidationMode = RangeValidationMode.AlwaysTruncate;

        }

		private void InitializeInputHuePart()
		{
			this._elementInputHue.ValueChanged += InputSaturation_ValueChanged;
			this._elementInputHue.Minimum = 0;
			// Hue is kept in degrees, 0 to 360, and divided by 360 before conversion.
			this._elementInputHue.Maximum = 360;
			this._elementInputHue.RangeValidationMode = RangeValidationMode.AlwaysTruncate;

        }

		private void InitializeInputLuminancePart()
		{
			this._elementInputLuminance.ValueChanged += InputSaturation_ValueChanged;
			this._elementInputLuminance.Minimum = 0;
			this._elementInputLuminance.Maximum = 100;
			this._elementInputLuminance.RangeValidationMode = RangeValidationMode.AlwaysTruncate;

        }

		private void InitializeInputAlphaPart()
		{
			// Alpha shares the RGB handler because the ARGB color is built from all four byte
			// boxes together.
			this._elementInputAlpha.ValueChanged += InputColorValue_ValueChanged;
			this._elementInputAlpha.Minimum = 0;
			// The 0 to 255 range with truncation keeps Convert.ToByte in the RGB handler from
			// receiving a value outside the byte range.
			this._elementInputAlpha.Maximum = 255;
			this._elementInputAlpha.RangeValidationMode = RangeValidationMode.AlwaysTruncate;

        }

        private void InitializeInputBluePart()
        {
            this._elementInputBlue.ValueChanged += InputColorValue_ValueChanged;
			this._elementInputBlue.Minimum = 0;
			this._elementInputBlue.Maximum = 255;
			this._elementInputBlue.RangeValidationMode = RangeValidationMode.AlwaysTruncate;

        }

        private void InitializeInputGreenPart()
        {
            this._elementInputGreen.ValueChanged += InputColorValue_ValueChanged;
			this._elementInputGreen.Minimum = 0;
			this._elementInputGreen.Maximum = 255;
			this._elementInputGreen.RangeValidationMode = RangeValidationMode.AlwaysTruncate;

        }

        private void InitializeInputRedPart()
        {
            this._elementInputRed.ValueChanged += InputColorValue_ValueChanged;
			this._elementInputRed.Minimum = 0;
			this._elementInputRed.Maximum = 255;
			this._elementInputRed.RangeValidationMode = RangeValidationMode.AlwaysTruncate;

        }

        /// <summary>
        /// The parameter is not read; the method re-reads SelectedColor and refreshes every input
        /// and the preview from it.
        /// </summary>
        private void UpdateColorPreview(Color color)
        {
            UpdateColors(SelectedColor, true, true, true, true);
        }
        
        /// <summary>
        /// Handles edits in the red, green, blue and alpha boxes.
        /// </summary>
        private void InputColorValue_ValueChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            // Returns when the change came from UpdateColors writing the box, not from the user.
            if (_isLooped)
            {
                return;
            }

            // Convert.ToByte rounds a fractional box value to the nearest byte, for example 127.6
            // becomes 128.
            Color color = Color.FromArgb(Convert.ToByte(_elementInputAlpha.Value),
                                Convert.ToByte(_elementInputRed.Value),
                                Convert.ToByte(_elementInputGreen.Value),
                                Convert.ToByte(_elementInputBlue.Value));
            // The RGB boxes are left alone because they are the source; HSL, spectrum, alpha and
            // preview are refreshed.
            UpdateColors(color, false, true, true, true);
        }

        /// <summary>
        /// Handles edits in the hue, saturation and luminance boxes.
        /// </summary>
        private void InputSaturation_ValueChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            if (_isLooped)
            {
                return;
            }

            // Scales each box to the 0 to 1 range, for example hue 180, saturation 100 and
            // luminance 50 become 0.5, 1.0 and 0.5.
            Color color = C1HslColor.ToColor((float)(_elementInputHue.Value / 360d),
                                (float)(_elementInputSaturation.Value / 100d),
                                (float)(_elementInputLuminance.Value / 100d));
            // updateAlpha is false so UpdateColors copies the alpha box into the converted color,
            // keeping the alpha the user set; the HSL boxes are skipped since they are the source.
            UpdateColors(color, true, false, true, false);
        }

        /// <summary>
        /// Has no guard of its own; if it runs while UpdateColors is writing the spectrum, the
        /// _isLooped check inside UpdateColors returns at once.
        /// </summary>
        private void Spectrum_ColorChanged(object sender, EventArgs e)
        {
            // Spectrum is skipped as the source; RGB, HSL, alpha and preview follow its color.
            UpdateColors(this._elementSpectrum.Color, true, true, false, true);
        }

        /// <summary>
        /// Rebuilds the color from the RGB and alpha boxes and refreshes HSL, spectrum and preview
        /// while leaving the alpha box as it is.
        /// </summary>
        private void UpdateColorString()
        {
            Color color = Color.FromArgb(Convert.ToByte(_elementInputAlpha.Value),
                                Convert.ToByte(_elementInputRed.Value),
                                Convert.ToByte(_elementInputGreen.Value),
                                Convert.ToByte(_elementInputBlue.Value));
            UpdateColors(color, false, true, true, false);

        }

        /// <summary>
        /// SelectedColor is assigned before ColorPicked is raised, so listeners of ColorPicked read
        /// the committed color.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedColor = GetColor();
            OnColorPicked();
        }

        /// <summary>
        /// Only Return commits; other keys pass through untouched.
        /// </summary>
        private void ColorPicked_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.SelectedColor = GetColor();
                // Marks the key handled so Return is not also processed by elements further up the
                // route.
                e.Handled = true;
                OnColorPicked();
            }
        }

        private void OnColorPicked()
        {
            ColorPicked?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// UpdateColors stores the working color in the preview as a SolidColorBrush, so the
        /// preview, not SelectedColor, holds the color being edited.
        /// </summary>
        private Color GetColor()
        {
            SolidColorBrush ColorBrush = this._elementPreview.Background as SolidColorBrush;
            return ColorBrush.Color;
        }
        /// <summary>
        /// The four flags choose which input groups are rewritten; the caller passes false for the
        /// group that produced the color so that group is not overwritten while the user types in
        /// it.
        /// </summary>
        private void UpdateColors(Color color, bool updateRGB, bool updateHSL, bool updateSpectrum, bool updateAlpha)
		{
			// Before the template is applied, or after a failed apply, the call has no effect.
			if (_isLoaded)
			{
				if (_isLooped)
				{
					return;
				}

				// Set before any box is written, because each write can fire ValueChanged back
				// into the handlers, which then see the flag and return.
				_isLooped = true;

				// When alpha is not being updated, the alpha box stays authoritative and is copied
				// into the color, so every group and the preview show the same alpha.
				if (!updateAlpha)
				{
					// The cast truncates; the box range 0 to 255 keeps it within a byte.
					color.A = (byte)_elementInputAlpha.Value;
				}

                if (updateRGB)
                {
                    this._elementInputRed.Value = Convert.ToDouble(color.R);
                    this._elementInputGreen.Value = Convert.ToDouble(color.G);
                    this._elementInputBlue.Value = Convert.ToDouble(color.B);
                }

                // Hue, saturation and luminance come back in the 0 to 1 range and are scaled to
                // the boxes' units, for example hue 0.25 shows as 90 degrees.
                if (updateHSL)
                {
                    var hslColor = new C1HslColor(color);
                    this._elementInputHue.Value = hslColor.Hue * 360f;
                    this._elementInputSaturation.Value = hslColor.Saturation * 100f;
                    this._elementInputLuminance.Value = hslColor.Luminance * 100f;
                }

                if (updateSpectrum)
                {
                    _elementSpectrum.Color = color;
                }

                if (updateAlpha)
				{
					this._elementInputAlpha.Value = color.A;
				}

                // The preview is refreshed on every call whatever the flags are; GetColor later
                // reads the committed color from this brush.
                _elementPreview.Background = new SolidColorBrush(color);
                // Cleared only on this path; an exception from one of the box writes above would
                // leave it true and make later updates return early.
                _isLooped = false;
            }
		}

        #endregion class members

        #region DependencyProperty callbacks

        #region SelectedColor DependencyProperty

        /// <summary>
        /// Gets or sets the Color associated with this C1AdvancedColorPickerPart.
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)this.GetValue(SelectedColorProperty); }
            set { this.SetValue(SelectedColorProperty, value); }
        }

		/// <summary>
		/// Runs for every change of SelectedColor, both from the OK button or Return key and from
		/// outside callers.
		/// </summary>
		private static void SelectedColor_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1AdvancedColorPickerPart source = d as C1AdvancedColorPickerPart;
			Color oldValue = (Color)e.OldValue;
			// Rewrites all inputs and the preview from the new SelectedColor; _isLooped stops this
			// from feeding back into the handlers.
			source.UpdateColorPreview(oldValue);
			// SelectedColorChanged is raised after the inputs are refreshed and carries both the
			// old and the new color.
			if (source.SelectedColorChanged != null && source._isFirstApply == true)
			{
				source.SelectedColorChanged(source, new PropertyChangedEventArgs<Color>()
				{
					OldValue = (Color)e.OldValue,
					NewValue = (Color)e.NewValue
				});
			}
		}

		#endregion

		#region ShowAlphaChannel DependencyProperty

		/// <summary>
		/// Gets or sets a value indicating whether the alpha channel should be shown.
		/// </summary>
		public bool ShowAlphaChannel
        {
            get { return (bool)this.GetValue(ShowAlphaChannelProperty); }
            set { this.SetValue(ShowAlphaChannelProperty, value); }
        }
        #endregion

        #region MouseOverBrush DependencyProperty 

        /// <summary> 
        /// Gets or sets the MouseOverBrush value for this color picker. 
        /// </summary> 
        public Brush MouseOverBrush
        {
            get { return (Brush)this.GetValue(MouseOverBrushProperty); }
            set { this.SetValue(MouseOverBrushProperty, value); }
        }
        #endregion MouseOverBrush DependencyProperty 

        #region PressedBrush DependencyProperty 

        /// <summary> 
        /// Gets or sets the PressedBrush value for this color picker. 
        /// </summary> 
        public Brush PressedBrush
        {
            get { return (Brush)this.GetValue(PressedBrushProperty); }
            set { this.SetValue(PressedBrushProperty, value); }
        }
        #endregion PressedBrush DependencyProperty 

        #region FocusBrush DependencyProperty 

        /// <summary> 
        /// Gets or sets the FocusBrush value for this color picker. 
        /// </summary> 
        public Brush FocusBrush
        {
            get { return (Brush)this.GetValue(FocusBrushProperty); }
            set { this.SetValue(FocusBrushProperty, value); }
        }
        #endregion FocusBrush DependencyProperty 

        #region InputBackground DependencyProperty 

        /// <summary> 
        /// Gets or sets the InputBackground value for this color picker. 
        /// </summary> 
        public Brush InputBackground
        {
            get { return (Brush)this.GetValue(InputBackgroundProperty); }
            set { this.SetValue(InputBackgroundProperty, value); }
        }
        #endregion InputBackground DependencyProperty 

        #region InputForeground DependencyProperty 

        /// <summary> 
        /// Gets or sets the InputForeground value for this color picker. 
        /// </summary> 
        public Brush InputForeground
        {
            get { return (Brush)this.GetValue(InputForegroundProperty); }
            set { this.SetValue(InputForegroundProperty, value); }
        }
        #endregion InputForeground DependencyProperty 

        #endregion DependencyProperty callbacks

        #region Methods

        #region Overrides

        /// <summary>
        /// Builds the visual tree for the C1AdvancedColorPickerPart control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
		{
			// Collects the messages for missing or mistyped required parts, so every problem is
			// reported together instead of stopping at the first.
			string errorInfo = string.Empty;

			base.OnApplyTemplate();
			// Set before the parts are looked up; it is cleared again below if any part fails.
			this._isLoaded = true;

			// The preview has no initializer because it is only written by UpdateColors and read
			// by GetColor.
			this._elementPreview = GetTemplateChild<C1CheckeredBorder>(PreviewElementName, true, ref errorInfo);

			this._elementInputRed = GetTemplateChild<C1NumericBox>(InputRedElementName, true, ref errorInfo);
			if (this._elementInputRed != null)
				this.InitializeInputRedPart();

			this._elementInputGreen = GetTemplateChild<C1NumericBox>(InputGreenElementName, true, ref errorInfo);
			if (this._elementInputGreen != null)
				this.InitializeInputGreenPart();

			this._elementInputBlue = GetTemplateChild<C1NumericBox>(InputBlueElementName, true, ref errorInfo);
			if (this._elementInputBlue != null)
				this.InitializeInputBluePart();

			this._elementInputLuminance = GetTemplateChild<C1NumericBox>(InputLuminanceElementName, true, ref errorInfo);
			if (this._elementInputLuminance != null)
				this.InitializeInputLuminancePart();

			this._elementInputHue = GetTemplateChild<C1NumericBox>(InputHueElementName, true, ref errorInfo);
			if (this._elementInputHue != null)
				this.InitializeInputHuePart();

			this._elementInputSaturation = GetTemplateChild<C1NumericBox>(InputSaturationElementName, true, ref errorInfo);
			if (this._elementInputSaturation != null)
				this.InitializeInputSaturationPart();

			this._elementInputAlpha = GetTemplateChild<C1NumericBox>(InputAlphaElementName, true, ref errorInfo);
			if (this._elementInputAlpha != null)
				this.InitializeInputAlphaPart();

			this._elementInputWeb = GetTemplateChild<C1HexColorBox>(InputWebElementName, true, ref errorInfo);
			if (this._elementInputWeb != null)
				this.InitializeInputWebPart();

			this._elementSpectrum = GetTemplateChild<C1SpectrumColorPicker>(SpectrumElementName, true, ref errorInfo);
			if (this._elementSpectrum != null)
				this.InitializeSpectrumPart();

            this._elementOkButton = GetTemplateChild<Button>(OkButtonElementName, true, ref errorInfo);
            if (this._elementOkButton != null)
                this.InitializeOkButtonPart();

            // A non-empty message means at least one required part is missing, so InitializeData
            // is skipped and the control stays inactive.
            if (!string.IsNullOrEmpty(errorInfo))
			{
				this._isLoaded = false;
				// With no template at all there is nothing to report, so the method returns
				// without an exception.
				if (this.Template == null)
					return;

				// At design time a broken template is tolerated; at run time it throws, with the
				// collected details.
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1AdvancedColorPickerPart.\nDetails: {0}", errorInfo));
			}
			else
			{
				this.InitializeData();
			}
		}
        #endregion

        #region Protected

        /// <summary>
        /// Typed wrapper over the base lookup: a child that is missing or of another type yields
        /// null, and the check records a message in errorInfo.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool isRequired, ref string errorInfo) where T : class
		{
			var child = base.GetTemplateChild(childName);
			// isRequired and the part label are passed through so the message can tell a template
			// part from a resource.
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, isRequired, ref errorInfo);
			return child as T;
		}
		/// <summary>
		/// Same check as GetTemplateChild but looks the name up in an element's resource
		/// dictionary.
		/// </summary>
		private static T GetResourceChild<T>(FrameworkElement parentElement, string childName, bool isRequired, ref string errorInfo) where T : class
		{
			var child = parentElement.Resources[childName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", childName, child, isRequired, ref errorInfo);
			return child as T;
		}

		/// <summary>
		/// Resource lookup narrowed to Storyboard, for parts kept as animations in resources.
		/// </summary>
		private static Storyboard GetResourceChildAsStoryboard(FrameworkElement parentElement, string childName, bool isRequired, ref string errorInfo)
		{
			return GetResourceChild<Storyboard>(parentElement, childName, isRequired, ref errorInfo);
		}



		#endregion

		#endregion Methods
	}

}

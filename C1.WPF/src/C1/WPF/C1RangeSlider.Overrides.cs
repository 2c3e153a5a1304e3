using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace C1.WPF
{
    /// <summary>
    /// Represents a slider control with a lower and an upper thumb.
    /// </summary>
    public partial class C1RangeSlider
    {
        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. 
        /// In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// </summary>
		public override void OnApplyTemplate()
		{
			string s = string.Empty;

			base.OnApplyTemplate();

            // Set before the parts are wired. It is cleared again if any required part is missing,
            // so the value callbacks go back to ignoring changes.
            _isLoaded = true;
			// Extract part reference
			_elementLowerThumb = GetTemplateChild<Thumb>(LowerThumbElementName, true, ref s);
			if (_elementLowerThumb != null)
			{
                InitializeLowerThumbPart();
            }
			_elementUpperThumb = GetTemplateChild<Thumb>(UpperThumbElementName, true, ref s);
			if (_elementUpperThumb != null)
			{
                InitializeUpperThumbPart();
            }
			_elementDecreaseRepeatButton = GetTemplateChild<RepeatButton>(DecreaseRepeatButtonElementName, true, ref s);
			if (_elementDecreaseRepeatButton != null)
			{
                InitializeDecreaseRepeatButtonPart();
            }
			_elementIncreaseRepeatButton = GetTemplateChild<RepeatButton>(IncreaseRepeatButtonElementName, true, ref s);
			if (_elementIncreaseRepeatButton != null)
			{
                InitializeIncreaseRepeatButtonPart();
            }
			_elementMiddleThumb = GetTemplateChild<Thumb>(MiddleThumbElementName, false, ref s);
			if (_elementMiddleThumb != null)
			{
                InitializeMiddleThumbPart();
            }
			_elementVerticalLowerThumb = GetTemplateChild<Thumb>(VerticalLowerThumbElementName, false, ref s);
			if (_elementVerticalLowerThumb != null)
			{
                InitializeVerticalLowerThumbPart();
            }
			_elementVerticalUpperThumb = GetTemplateChild<Thumb>(VerticalUpperThumbElementName, false, ref s);
			if (_elementVerticalUpperThumb != null)
			{
                InitializeVerticalUpperThumbPart();
            }
			_elementVerticalMiddleThumb = GetTemplateChild<Thumb>(VerticalMiddleThumbElementName, false, ref s);
			if (_elementVerticalMiddleThumb != null)
			{
                InitializeVerticalMiddleThumbPart();
            }
			_elementVerticalDecreaseRepeatButton = GetTemplateChild<RepeatButton>(VerticalDecreaseRepeatButtonElementName, false, ref s);
			if (_elementVerticalDecreaseRepeatButton != null)
			{
                InitializeVerticalDecreaseRepeatButtonPart();
            }
			_elementVerticalIncreaseRepeatButton = GetTemplateChild<RepeatButton>(VerticalIncreaseRepeatButtonElementName, false, ref s);
			if (_elementVerticalIncreaseRepeatButton != null)
			{
                InitializeVerticalIncreaseRepeatButtonPart();
            }

            _elementHorizontalTemplate = GetTemplateChild<Grid>(HorizontalTemplateElementName, true, ref s);
            _elementVerticalTemplate = GetTemplateChild<Grid>(VerticalTemplateElementName, false, ref s);


            // A missing part throws at runtime but is tolerated in the designer.
            if (!string.IsNullOrEmpty(s))
			{
                _isLoaded = false;
				// If no template, we're done
				if (this.Template == null)
					return;

				// Raise exception if there's a problem with the template
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to {0}.\nDetails: {1}", "C1RangeSlider", s));
			
				return;
                
            }
            ChangeVisualStateCommon(false);
            ChangeVisualStateFocus(false);
            // Runs last, after every part is stored, because it drives layout and orientation
            // visibility from those parts.
            InitializeDefaultValues();
            
		}
       
		/// <summary>
		/// Gets the specified template part and verifies it.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="required">Required.</param>
		/// <param name="errorsFound">Errors found.</param>
		private T GetTemplateChild<T>(string name, bool required, ref string errorsFound)
			where T : class
		{
			DependencyObject _part = GetTemplateChild(name);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, _part, required, ref errorsFound);
			return _part as T;
		}

		/// <summary>
		/// Helper method for getting descentant resource.
		/// </summary>
		/// <typeparam name="T">Type of the resource.</typeparam>
		/// <param name="element">Element from which to get resource.</param>
		/// <param name="name">Name.</param>
		/// <param name="required">Boolean value.</param>
		/// <param name="errorsFound">String errors.</param>
		/// <returns>Template part.</returns>
		private static T GetTemplateResource<T>(FrameworkElement element, string name, bool required, ref string errorsFound) where T : class
		{
			object res = element.Resources[name];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, res, required, ref errorsFound);
			return res as T;
		}

		private static Storyboard GetTemplateResource(FrameworkElement element, string name, bool required, ref string errorsFound)
		{
			return GetTemplateResource<Storyboard>(element, name, required, ref errorsFound);
		}

		/// <summary>
        /// Property changed helper.
        /// </summary>
        /// <param name="e">DependencyPropertyChanged args.</param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// IsMouseOver has no callback of its own, so its changes are picked up here.
			if (e.Property == UIElement.IsMouseOverProperty)
			{
				OnIsMouseOverChangedHelper(this, e);
			}
		}
				
		#region event handlers
		/// <summary>
        /// Invoked when the horizontal decrease repeat button is clicked.
        /// </summary>
        private void OnDecreaseRepeatButtonClickHelper(object sender, RoutedEventArgs e)
        {
            // Passed as a negative number. DecreaseValue adds it.
            DecreaseValue(-ValueChange);
        }
        /// <summary>
        /// Invoked when the vertical decrease repeat button is clicked.
        /// </summary>
        private void OnVerticalDecreaseRepeatButtonClickHelper(object sender, RoutedEventArgs e)
        {
            DecreaseValue(-ValueChange);
        }
        /// <summary>
        /// Invoked when the horizontal increase repeat button is clicked.
        /// </summary>
        private void OnIncreaseRepeatButtonClickHelper(object sender, RoutedEventArgs e)
        {
            IncreaseValue(ValueChange);
        }

        /// <summary>
        /// Invoked when the vertical increase repeat button is clicked.
        /// </summary>
		private void OnVerticalIncreaseRepeatButtonClickHelper(object sender, RoutedEventArgs e)
		{
			IncreaseValue(ValueChange);
		}
        /// <summary>
        /// When control loaded - changes the common and focus visual states. 
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ChangeVisualStateCommon(false);
            ChangeVisualStateFocus(false);
        }
        /// <summary>
        /// When the enabled state changes - changes the common visual state. 
        /// </summary>
        private void OnControlIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualStateCommon(true);
        }
		#endregion
    }


}

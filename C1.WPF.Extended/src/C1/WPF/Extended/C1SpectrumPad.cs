using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace C1.WPF.Extended
{
	/// <summary>
	/// Represents control which can display a spectrum or pad of colors in HSV color model and allows to select color.
	/// </summary>
	[TemplatePart(Name = PadCanvasElementName, Type = typeof(Canvas))]
	[TemplatePart(Name = IndicatorElementName, Type = typeof(FrameworkElement))]
    public class C1SpectrumPad : Control
    {
		/// <summary>
		/// Registers the default style key so the control picks up its theme template instead of
		/// the base Control style.
		/// </summary>
		static C1SpectrumPad()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(C1SpectrumPad), new FrameworkPropertyMetadata(typeof(C1SpectrumPad)));
		}
        bool _suspendUpdate;

		/// <summary>
		/// Identifies the <see cref="Color"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorProperty =
			DependencyProperty.Register("Color", typeof(C1HslColor), typeof(C1SpectrumPad), new PropertyMetadata(new C1HslColor(), OnColorChanged));

		/// <summary>
		/// Gets or sets the color.<br/>
		/// Use the defaut value of <see cref="C1HslColor"/> constructor to set the device-independent color to a "no selection" value.<br/>
		/// Completely transparent value appears when the color is set to a "no selection" value.
		/// </summary>
		public C1HslColor Color
		{
			get { return (C1HslColor)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}
		/// <summary>
		/// Occurs when color is changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<C1HslColor>> ColorChanged;

		private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            C1SpectrumPad ctrl = d as C1SpectrumPad;

			// The old value is passed here under the name newColor; the instance handler ignores
			// its argument and reads Color directly, so the indicator always reflects the current
			// value.
			C1HslColor newColor = (C1HslColor)e.OldValue;
			ctrl.OnColorChanged(newColor);

            // ColorChanged is raised only while _notifying is true; the property value itself
            // changes either way.
            if (ctrl.ColorChanged != null && ctrl._notifying == true)
			{
				ctrl.ColorChanged(ctrl, new PropertyChangedEventArgs<C1HslColor>() 
				{ OldValue = (C1HslColor)e.OldValue, NewValue = (C1HslColor)e.NewValue });
			}
		}

        bool _notifying = true;
        /// <summary>
        /// Loaded state
        /// </summary>
        internal bool _isLoaded;

        internal Canvas _elementPadCanvas;
        internal const string PadCanvasElementName = "PadCanvas";

        internal FrameworkElement _elementIndicator;
        internal const string IndicatorElementName = "Indicator";
        /// <summary>
        /// Provides class handling for the System.Windows.FrameworkElement.ApplyTemplate()
		/// routed event that occurs when the System.Windows.FrameworkElement.OnApplyTemplate()
		/// override method is called.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string message = string.Empty;
            base.OnApplyTemplate();

            // Assumed loaded before the parts are fetched; reset below if any required part was
            // missing.
            _isLoaded = true;

            _elementPadCanvas = GetTemplateChild<Canvas>(PadCanvasElementName, true, ref message);
            if (_elementPadCanvas != null)
            {
                PreparePadCanvas();
            }
            _elementIndicator = GetTemplateChild<FrameworkElement>(IndicatorElementName, true, ref message);
            if (_elementIndicator != null)
            {
                PrepareIndicator();
            }

            // A non-empty message means a required part was missing or of the wrong type. Before a
            // template exists this returns quietly; at run time it throws, and in the designer it
            // is tolerated.
            if (string.IsNullOrEmpty(message) == false)
            {
                _isLoaded = false;

                // template is not valid
                if (Template == null)
                {
                    // template is not applied yet
                    return;
                }

                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    // throw only if it is runtime environment
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1SpectrumPad.\nDetails: {0}", message));
                }
            }
        }        
        private void PreparePadCanvas()
        {
            // A transparent brush makes the whole canvas area hit-testable, so taps and drags
            // register even where nothing is drawn.
            _elementPadCanvas.Background = new SolidColorBrush(Colors.Transparent);
            _elementPadCanvas.Cursor = Cursors.Hand;
            _elementPadCanvas.SizeChanged += new SizeChangedEventHandler(padCanvas_SizeChanged);

            C1TapHelper tap = new C1TapHelper(_elementPadCanvas, false);
            C1DragHelper dragger = new C1DragHelper(_elementPadCanvas, C1DragHelperMode.TranslateXY, 1, true, false, false, false);
            dragger.DragDelta += new EventHandler<C1DragDeltaEventArgs>(dragger_DragDelta);
            tap.Tapped += new EventHandler<C1TappedEventArgs>(tap_Tapped);
            KeyDown += new KeyEventHandler(C1SpectrumPad_KeyDown);

            UpdateIndicator();
        }

        private void PrepareIndicator()
        {
            // Keeps the indicator from swallowing mouse input meant for the canvas underneath it.
            _elementIndicator.IsHitTestVisible = false;

            UpdateIndicator();
        }
        #region Helper Methods

        void OnColorChanged(C1HslColor oldValue)
        {
            UpdateIndicator();
        }

        void UpdateIndicator()
        {
            // Skipped while SetPoint writes Color, so the clamped pointer position stays where it
            // is instead of being recomputed from the rounded float colour.
            if (_suspendUpdate == true || _elementPadCanvas == null || _elementIndicator == null) return;

            C1HslColor color = Color;
            // X maps saturation 0..1 across the width; Y maps HSV value 0..1 from bottom to top.
            // For example, S = 0.5 and L = 0.375 give V = 0.375 / 0.75 = 0.5, which sits at
            // mid-height.
            double x = color.Saturation * _elementPadCanvas.ActualWidth;
            float luminance = ConvertLuminanceToV(color.Saturation, color.Luminance);
            double y = _elementPadCanvas.ActualHeight - _elementPadCanvas.ActualHeight * luminance;
            Canvas.SetLeft(_elementIndicator, x);
            Canvas.SetTop(_elementIndicator, y);
        }

        void SetPoint(Point point)
        {
            // Clamps the point to the canvas, so a drag outside the pad pins the indicator to the
            // edge and S and V stay within 0..1.
            point.X = point.X < 0 ? 0 : point.X > _elementPadCanvas.ActualWidth ? _elementPadCanvas.ActualWidth : point.X;
            point.Y = point.Y < 0 ? 0 : point.Y > _elementPadCanvas.ActualHeight ? _elementPadCanvas.ActualHeight : point.Y;
            Canvas.SetLeft(_elementIndicator, point.X);
            Canvas.SetTop(_elementIndicator, point.Y);
            C1HslColor color = Color;
            float s = (float)(point.X / _elementPadCanvas.ActualWidth);
            float l = ConvertLuminanceFromV((float)((_elementPadCanvas.ActualHeight - point.Y) / _elementPadCanvas.ActualHeight), s);
            // The flag brackets the Color write so the change callback does not move the indicator
            // again; it is not reset if the setter throws.
            _suspendUpdate = true;
            Color = new C1HslColor(color.Hue, s, l);
            _suspendUpdate = false;
        }

        /// <summary>
        /// Convert from HSL L to HSV V
        /// </summary>
        /// <param name="s">Saturation</param>
        /// <param name="l">Luminance</param>
        float ConvertLuminanceToV(float s, float l)
        {
            // Uses the simplified relation L = V·(1 − S/2), which is the inverse of
            // ConvertLuminanceFromV. When S is 2 the divisor becomes zero.
            return l / (1 - s * 0.5f);
        }

        /// <summary>
        /// Convert from HSV V to HSL L
        /// </summary>
        /// <param name="v">Value</param>
        /// <param name="s">Saturation</param>
        float ConvertLuminanceFromV(float v, float s)
        {
            return v * (1 - s * 0.5f);
        }

        #endregion


        /// <summary>
        /// Gets the named template part and verifies it.
        /// </summary>
        /// <param name="childName"></param>
        /// <param name="isReqiredForLoad"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private E GetTemplateChild<E>(string childName, bool isReqiredForLoad, ref string message) where E : class
        {
            DependencyObject child = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(E), "template part", childName, child,
                isReqiredForLoad, ref message);
            return child as E;
        }
        
        private void padCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Clips to the new size so the indicator cannot draw outside the pad, then moves it to
            // match the new dimensions.
            _elementPadCanvas.Clip = new RectangleGeometry() { Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height) };
            UpdateIndicator();
        }

        void dragger_DragDelta(object sender, C1DragDeltaEventArgs e)
        {
            // Position is taken relative to the canvas, like tap_Tapped.
            SetPoint(e.GetPosition(_elementPadCanvas));
            Focus();
        }

        void tap_Tapped(object sender, C1TappedEventArgs e)
        {
            SetPoint(e.GetPosition(_elementPadCanvas));
            Focus();
        }

        void C1SpectrumPad_KeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys move one pixel from the indicator's current Canvas position; any other
            // key is left unhandled.
            double x = Canvas.GetLeft(_elementIndicator);
            double y = Canvas.GetTop(_elementIndicator);
            switch (e.Key)
            {
                case Key.Right:
                    x = Math.Min(x + 1, _elementPadCanvas.ActualWidth);
                    break;
                case Key.Left:
                    x = Math.Max(x - 1, 0);
                    break;
                case Key.Down:
                    y = Math.Min(y + 1, _elementPadCanvas.ActualHeight);
                    break;
                case Key.Up:
                    y = Math.Max(y - 1, 0);
                    break;
                default:
                    return;
            }
            SetPoint(new Point(x, y));

            e.Handled = true;
        }
    }
}

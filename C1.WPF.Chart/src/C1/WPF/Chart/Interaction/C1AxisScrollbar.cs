/*
 * A range slider tied to one chart axis, whose two thumbs choose the visible part of that axis. On
 * load it hooks the chart's SizeChanged and Rendered events and runs OnAxisChange, which registers
 * with the chart, takes its orientation from the axis type, fills Minimum, Maximum and both thumb
 * values from the axis range, and subscribes to ValueChanged. Thumb and button moves then flow
 * through OnAxisScrollbarSlideValueChanged into the axis Min and Max, mirrored when the axis is
 * reversed. While the axis range is still unresolved, ChartRendered waits for a rendered range and
 * then reloads it, and ArrangeToAxis places the control on the chart canvas beside the axis again
 * after each chart resize.
 */
using C1.Chart;
using C1.Util.Licensing;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace C1.WPF.Chart.Interaction
{
	/// <summary>
	/// Represents a scrollbar that defines an axis range visible portion in a zoomed <see cref="C1.WPF.Chart.C1FlexChart"/>.
	/// </summary>
	[TemplatePart(Name = DecreaseButtonElementName, Type = typeof(RepeatButton))]
	[TemplatePart(Name = IncreaseButtonElementName, Type = typeof(RepeatButton))]
	[TemplatePart(Name = VerticalDecreaseButtonElementName, Type = typeof(RepeatButton))]
	[TemplatePart(Name = VerticalIncreaseButtonElementName, Type = typeof(RepeatButton))]
    [System.ComponentModel.LicenseProvider]
    public class C1AxisScrollbar : C1RangeSlider
	{
		/// <summary>
		/// Registers this type as its own default style key so the theme style written for
		/// C1AxisScrollbar is applied instead of the base slider's style.
		/// </summary>
		static C1AxisScrollbar()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1AxisScrollbar),
				new FrameworkPropertyMetadata(typeof(C1AxisScrollbar)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1AxisScrollbar"/> class.
		/// </summary>
		public C1AxisScrollbar()
		{
			// Chart event subscriptions are made in OnLoad and removed in OnUnLoad, so they last
			// only while the control is in the visual tree.
			this.Loaded += OnLoad;
			this.Unloaded += OnUnLoad;

            LicenseHelper.License(typeof(C1AxisScrollbar), this);
        }

		private Axis _axis;
		/// <summary>
		/// Fraction of the full range moved per button click; with Minimum 0 and Maximum 200 each
		/// click shifts the selection by 10.
		/// </summary>
		private const double SmallMove = 0.05;
		/// <summary>
		/// Set from whether the axis Min/Max was NaN when OnAxisChange read the range;
		/// OnPropertyChanged clears each one once a valid Minimum or Maximum is assigned.
		/// </summary>
		internal bool minimumUnset;
		internal bool maximumUnset;
		internal RepeatButton _elementDecreaseButton;
		internal const string DecreaseButtonElementName = "DecreaseButton";
		internal RepeatButton _elementIncreaseButton;
		internal const string IncreaseButtonElementName = "IncreaseButton";
		internal RepeatButton _elementVerticalDecreaseButton;
		internal const string VerticalDecreaseButtonElementName = "VerticalDecreaseButton";
		internal RepeatButton _elementVerticalIncreaseButton;
		internal const string VerticalIncreaseButtonElementName = "VerticalIncreaseButton";
		/// <summary>
		/// True while both axis GetMin and GetMax are NaN; ChartRendered keeps checking on every
		/// render until either becomes a number.
		/// </summary>
		private bool _isUserDrapging;

		/// <summary>
		/// Null when there is no axis or the axis belongs to a chart that is not a C1FlexChart.
		/// </summary>
		private C1FlexChart Chart { get { return _axis == null? null : _axis.Chart as C1FlexChart; } }

		internal Axis ScrolledAxis
		{
			get { return _axis; }
			set
			{
				// Reassigning the same axis does nothing, so the scrollbar is not removed from and
				// added to the chart again.
				if (_axis != value)
				{
					// Remove before the _axis is changed to set the correct property type.
					if (Chart != null)
						Chart.RemoveScrollbar(this);

					// The new axis must be stored before OnAxisChange, which reaches the chart
					// through it and registers there.
					_axis = value;
					OnAxisChange();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicationg whether to show scroll buttons.
		/// </summary>
		public bool ScrollButtonsVisible
		{
			get { return (bool)GetValue(ScrollButtonsVisibleProperty); }
			set { SetValue(ScrollButtonsVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a brush that describes the background of the selected area.
		/// </summary>
		public System.Windows.Media.Brush SelectedAreaBrush
		{
			get { return (System.Windows.Media.Brush)GetValue(SelectedAreaBrushProperty); }
			set { SetValue(SelectedAreaBrushProperty, value); }
		}
		
		/// <summary>
		/// Identifies the <see cref="ScrollButtonsVisible"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ScrollButtonsVisibleProperty =
			DependencyProperty.Register("ScrollButtonsVisible", typeof(bool), typeof(C1AxisScrollbar), new PropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="SelectedAreaBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedAreaBrushProperty =
			DependencyProperty.Register("SelectedAreaBrush", typeof(Brush), typeof(C1AxisScrollbar), new PropertyMetadata(null));

		#region Private Methods
		/// <summary>
		/// Init some behaviors related when Axis was changed.
		/// </summary>
		private void OnAxisChange()
		{
			if (Chart == null)
				return;//Will init in axis registered.
			Chart.AddScrollbar(this);
			if (_axis != null)
			{
				// When the chart is not loaded yet, only the ValueChanged hookup below runs;
				// OnLoad calls this method again later to read the range.
				if(Chart.IsLoaded)
				{
					// Both flags are captured before Minimum and Maximum are assigned, because a
					// valid assignment makes OnPropertyChanged clear them; they are restored after
					// those assignments.
					bool isMinValueInit = double.IsNaN(_axis.Min);//It will be set to dynamic changing min value, record Min empty status.
					bool isMaxValueInit = double.IsNaN(_axis.Max);//It will be set to dynamic changing max value, record Max empty status.

					// An X axis gives a horizontal bar; every other axis type gives a vertical
					// one.
					Orientation = _axis.AxisType == AxisType.X ? Orientation.Horizontal : Orientation.Vertical;
					// Both thumbs start at the ends of the range, so the whole axis is selected at
					// first.
					UpperValue = Maximum = GetActualMax();
					LowerValue = Minimum = GetActualMin();

					minimumUnset = isMinValueInit;
					maximumUnset = isMaxValueInit;

					ValueChange = UpperValue - LowerValue;
					ArrangeToAxis();
					// If the axis range is not resolved yet, ChartRendered fills Minimum, Maximum
					// and the thumbs on a later render.
					_isUserDrapging = double.IsNaN(_axis.GetMin()) && double.IsNaN(_axis.GetMax());
				}
                //axis scrollbar sync on load
				ValueChanged -= OnAxisScrollbarSlideValueChanged;
				ValueChanged += OnAxisScrollbarSlideValueChanged;
			}
		}

		/// <summary>
		/// Does nothing once the flag is false, so only the first render with a resolved range
		/// resets the scrollbar to the full axis range.
		/// </summary>
		private void ChartRendered(object sender, RenderEventArgs e)
		{
			//Update Min/Max when chart is rendered by dynamic range.
			if (_isUserDrapging)
			{
				var tempMin = _axis.GetMin();
				var tempMax = _axis.GetMax();
				//Changed, not dynamic range again.
				_isUserDrapging = double.IsNaN(tempMin) && double.IsNaN(tempMax);

				//Range resolved. Update scrollbar Min/Max.
				if (!_isUserDrapging)
				{
					UpperValue = Maximum = tempMax;
					LowerValue = Minimum = tempMin;
					ValueChange = UpperValue - LowerValue;
					ArrangeToAxis();
				}
			}
		}

		/// <summary>
		/// Needs a set axis whose renderer already holds AxisRect and TitleSize, because the
		/// placement is computed from them.
		/// </summary>
		internal void ArrangeToAxis()
		{
			C1.Chart.Position AxisPos = _axis.Position;
			AxisRenderer Owner = _axis.Rend;

			if (Orientation == Orientation.Vertical)
			{
				// Auto counts as Left for a vertical bar; the horizontal branch counts it as
				// Bottom.
				if (AxisPos == C1.Chart.Position.Auto)
					AxisPos = C1.Chart.Position.Left;

				// Stays 0 when the position is neither left nor right.
				double Left = 0;
				if (AxisPositionHelper.IsLeft(AxisPos))
				{
					Left = Owner.AxisRect.Left + Owner.TitleSize.Height;
					Canvas.SetLeft(this, Left);
				}
				else if (AxisPositionHelper.IsRight(AxisPos))
				{
					// Right edge minus the title height and this control's own width, so the bar
					// sits inside the axis area on the right.
					Left = Owner.AxisRect.Right - Owner.TitleSize.Height - (this).DesiredSize.Width;
					Canvas.SetLeft(this, Left);
				}

				Arrange(new Rect(
					Left,
					Owner.AxisRect.Top,
					this.DesiredSize.Width,
					Owner.AxisRect.Height));

				// The bar's height follows the axis rectangle so the track spans the whole axis.
				this.Height = _axis.Rend.AxisRect.Height;
			}
			else
			{
				if (AxisPos == C1.Chart.Position.Auto)
					AxisPos = C1.Chart.Position.Bottom;

				// Skipped while the chart has no height, for example before its first layout pass.
				if (Chart.ActualHeight != 0)
				{
					// Width and left offset match the plot rectangle so the track lines up with
					// the plotted data.
					Width = Chart.PlotRect.Width;
					Canvas.SetLeft(this, Chart.PlotRect.X);

					if (AxisPositionHelper.IsBottom(AxisPos))
					{
						// Bottom edge minus the title height and the bar's own height places it
						// just inside the axis area.
						double Bottom = Owner.AxisRect.Bottom - Owner.TitleSize.Height - (this).DesiredSize.Height;

						Canvas.SetTop(this, Bottom);

						Arrange(new Rect(
							Chart.PlotRect.X,
							Bottom,
							Width,
							this.DesiredSize.Height));
					}
					else if (AxisPositionHelper.IsTop(AxisPos))
					{
						double Top = Owner.AxisRect.Top + Owner.TitleSize.Height;
						Canvas.SetTop(this, Top);

						Arrange(new Rect(
							Chart.PlotRect.X,
							Top,
							Width,
							this.DesiredSize.Height));
					}
				}
			}
		}

		/// <summary>
		/// Uses the axis value when Minimum has no local value or a NaN local value, else the local
		/// Minimum; an invalid result falls back to Minimum. With a local Minimum of 5, the result
		/// is 5 whatever the axis holds.
		/// </summary>
		private double GetActualMin()
		{
			double actualMin = WhetherUserNeedAxisValue(MinimumProperty) ? _axis.GetMin() : Minimum;
			return DataUtils.IsValid(actualMin) ? actualMin : Minimum;
		}

		private double GetActualMax()
		{
			double actualMax = WhetherUserNeedAxisValue(MaximumProperty) ? _axis.GetMax() : Maximum;
			return DataUtils.IsValid(actualMax) ? actualMax : Maximum;
		}

		/// <summary>
		/// True when the property was never set locally or was set to NaN, meaning the range should
		/// come from the axis.
		/// </summary>
		private bool WhetherUserNeedAxisValue(DependencyProperty property)
		{
			object local = ReadLocalValue(property);
			return local == DependencyProperty.UnsetValue || (local is double && double.IsNaN((double)local));
		}
		#endregion

		/// <summary>
		/// Builds the visual tree for the scrollbar when a new template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// The horizontal and vertical button pairs share the same two click handlers; only the
			// pair for the current orientation is used in PixelsToUnits.
			_elementDecreaseButton = GetTemplateChild(DecreaseButtonElementName) as RepeatButton;
			_elementDecreaseButton.Click += DecreaseButton_Click;
			_elementIncreaseButton = GetTemplateChild(IncreaseButtonElementName) as RepeatButton;
			_elementIncreaseButton.Click += IncreaseButton_Click;
			_elementVerticalDecreaseButton = GetTemplateChild(VerticalDecreaseButtonElementName) as RepeatButton;
			_elementVerticalDecreaseButton.Click += DecreaseButton_Click;
			_elementVerticalIncreaseButton = GetTemplateChild(VerticalIncreaseButtonElementName) as RepeatButton;
			_elementVerticalIncreaseButton.Click += IncreaseButton_Click;

			base.OnApplyTemplate();
		}

		/// <summary>
		/// Raises the ValueChanged event and update the value range change.
		/// </summary>
		/// <param name="e">Arguments of the event being raised.</param>
		protected override void OnValueChanged(System.EventArgs e)
		{
			// ValueChange is updated before the base raises the event, so handlers read the
			// current span width.
			ValueChange = UpperValue - LowerValue;
			base.OnValueChanged(e);
		}

		/// <summary>
		/// Converts a drag distance over the free track, the length minus both thumbs and both
		/// buttons. Width 300, thumbs 10 each and buttons 20 each leave 240; with range 0 to 480,
		/// one pixel is 2 units.
		/// </summary>
		protected override double PixelsToUnits(double pixels)
		{
			double result = 0.0;
			double totalTrackSize = Orientation == Orientation.Vertical ? ActualHeight : ActualWidth;
			totalTrackSize -= Orientation == Orientation.Vertical ? _elementVerticalLowerThumb.ActualHeight : _elementLowerThumb.ActualWidth;
			totalTrackSize -= Orientation == Orientation.Vertical ? _elementVerticalUpperThumb.ActualHeight : _elementUpperThumb.ActualWidth;
			totalTrackSize -= Orientation == Orientation.Vertical ? _elementVerticalDecreaseButton.ActualHeight : _elementDecreaseButton.ActualWidth;
			totalTrackSize -= Orientation == Orientation.Vertical ? _elementVerticalIncreaseButton.ActualHeight : _elementIncreaseButton.ActualWidth;
			result = pixels * (Maximum - Minimum) / totalTrackSize;
			return result;
		}

		/// <summary>
		/// Updates the relative positioning of the track components based on the slider value changes.
		/// </summary>
		protected override void UpdateTrackLayout()
		{
			// Layout runs only after load and only when the grid for the current orientation
			// exists in the template.
			if (_isLoaded)
			{
				if (Orientation == Orientation.Horizontal && _elementHorizontalTemplate != null)
				{
					UpdateHorizontalTrackLayout();
				}
				else if (Orientation == Orientation.Vertical && _elementVerticalTemplate != null)
				{
					UpdateVerticalTrackLayout();
				}
			}
		}

		private void UpdateHorizontalTrackLayout()
		{
			// Requires exactly seven columns; columns 1, 3 and 5 get star widths from the three
			// spans. Minimum 0, Lower 20, Upper 60 and Maximum 100 give 20*, 40* and 40*.
			if (_elementHorizontalTemplate.ColumnDefinitions != null && _elementHorizontalTemplate.ColumnDefinitions.Count == 7)
			{
				_elementHorizontalTemplate.ColumnDefinitions[1].Width = new GridLength(LowerValue - Minimum, GridUnitType.Star);
				_elementHorizontalTemplate.ColumnDefinitions[3].Width = new GridLength(UpperValue - LowerValue, GridUnitType.Star);
				_elementHorizontalTemplate.ColumnDefinitions[5].Width = new GridLength(Maximum - UpperValue, GridUnitType.Star);
			}
		}

		private void UpdateVerticalTrackLayout()
		{
			if (_elementVerticalTemplate.RowDefinitions != null && _elementVerticalTemplate.RowDefinitions.Count == 7)
			{
				// Rows are filled from the bottom up, so row 5 takes the lower span and row 1 the
				// upper one, and values grow upward.
				_elementVerticalTemplate.RowDefinitions[5].Height = new GridLength(LowerValue - Minimum, GridUnitType.Star);
				_elementVerticalTemplate.RowDefinitions[3].Height = new GridLength(UpperValue - LowerValue, GridUnitType.Star);
				_elementVerticalTemplate.RowDefinitions[1].Height = new GridLength(Maximum - UpperValue, GridUnitType.Star);
			}
		}

		/// <summary>
		/// A reversed axis mirrors the thumbs within Minimum and Maximum: Minimum 0, Maximum 100,
		/// Lower 20 and Upper 60 give axis Max 80 and Min 40.
		/// </summary>
		private void OnAxisScrollbarSlideValueChanged(object sender, EventArgs e)
		{
			//Update axis if axis is exist.
			if (_axis != null)
			{
				//Update axis range
				if (_axis.Reversed)
				{
					_axis.Max = Maximum - LowerValue + Minimum;
					_axis.Min = Maximum - UpperValue + Minimum;
				}
				else
				{
					_axis.Max = UpperValue;
					_axis.Min = LowerValue;
				}
			}
		}

		/// <summary>
		/// Chart events are hooked first, then OnAxisChange reads the range now that the chart may
		/// be loaded.
		/// </summary>
		private void OnLoad(object sender, RoutedEventArgs e)
		{
			if (Chart != null)
			{
				Chart.SizeChanged += OnChartSizeChanged;
				Chart.Rendered += ChartRendered;
			}
			OnAxisChange();
		}
		private void OnUnLoad(object sender, RoutedEventArgs e)
		{
			if (Chart != null)
			{
				Chart.SizeChanged -= OnChartSizeChanged;
				Chart.Rendered -= ChartRendered;
			}
		}
		private void OnChartSizeChanged(object sender, SizeChangedEventArgs e)
		{
			ArrangeToAxis();
		}

		/// <summary>
		/// Moves LowerValue down by 5% of the full range, then moves UpperValue by the change read
		/// back from LowerValue, so the span width is kept. Lower 20 and Upper 60 on 0 to 100
		/// become 15 and 55.
		/// </summary>
		private void DecreaseButton_Click(object sender, RoutedEventArgs e)
		{
			var temp = LowerValue;
			LowerValue -= SmallMove * (Maximum - Minimum);
			UpperValue -= temp - LowerValue;
		}

		/// <summary>
		/// Mirror of DecreaseButton_Click: UpperValue moves up first and LowerValue follows by the
		/// same read-back change.
		/// </summary>
		private void IncreaseButton_Click(object sender, RoutedEventArgs e)
		{
			var temp = UpperValue;
			UpperValue += SmallMove * (Maximum - Minimum);
			LowerValue += UpperValue - temp;
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			//A valid Minimum or Maximum clears the corresponding unset flag.
			if (e.Property == MinimumProperty && DataUtils.IsValid((double)e.NewValue))
			{
				minimumUnset = false;
			}
			else if (e.Property == MaximumProperty && DataUtils.IsValid((double)e.NewValue))
			{
				maximumUnset = false;
			}

			//Call base class method to update.
			base.OnPropertyChanged(e);
		}
	}
}

/*
 * Pans a C1FlexChart when the user drags. OnAttach builds a drag helper whose direction follows
 * TranslationMode and subscribes to its start and delta events. The start records the pointer
 * position; each delta is converted into data units and shifts both axes' Min and Max, within each
 * axis's itMin and itMax. A change of TranslationMode while attached detaches and attaches again,
 * since the helper's direction is fixed when it is created.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace C1.WPF.Chart.Interaction
{
	/// <summary>
	/// Handles chart translation.
	/// </summary>
	public class TranslateBehavior : DependencyObject, IBehavior
	{
		/// <summary>
		/// Set through IBehavior.Chart; must be assigned before OnAttach, which builds the drag
		/// helper on it.
		/// </summary>
		private C1FlexChart _chart;
		private C1DragHelper _helper;
		/// <summary>
		/// Pointer position in chart pixels at drag start; deltas are applied against this fixed
		/// point, not a running position.
		/// </summary>
		private Point _previous;

		/// <summary>
		/// Gets or sets a value determining the translation mode.
		/// </summary>
		public GestureMode TranslationMode
		{
			get { return (GestureMode)GetValue(TranslationModeProperty); }
			set { SetValue(TranslationModeProperty, value); }
		}

		/// <summary>
		/// Identifies <see cref="TranslationMode"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TranslationModeProperty =
			DependencyProperty.Register("TranslationMode", typeof(GestureMode), typeof(TranslateBehavior), new PropertyMetadata(GestureMode.XY, OnTranslationModeChanged));

		#region IBehavior

		private C1FlexChart Chart
		{
			get { return _chart; }
			set { _chart = value; }
		}

		C1.Chart.IChart IBehavior.Chart
		{
			get { return Chart; }
			// A chart that is not a C1FlexChart leaves Chart null.
			set { Chart = value as C1FlexChart; }
		}

		void IBehavior.OnAttach()
		{
			// The guard prevents a second helper and duplicate handlers when OnAttach is called
			// twice.
			if (_helper == null)
			{
				switch (TranslationMode)
				{
					case GestureMode.X:
						_helper = new C1DragHelper(Chart, C1DragHelperMode.Horizontal);
						break;
					case GestureMode.Y:
						_helper = new C1DragHelper(Chart, C1DragHelperMode.Vertical);
						break;
					// None still creates a two-way helper; OnTranslateDelta ignores the deltas in
					// that mode.
					case GestureMode.None:
					case GestureMode.XY:
						_helper = new C1DragHelper(Chart, C1DragHelperMode.HorizontalVertical);
						break;
				}
				_helper.DragStarted += OnTranslateStarted;
				_helper.DragDelta += OnTranslateDelta;
			}
		}

		void IBehavior.OnDetach()
		{
			if (_helper != null)
			{
				_helper.DragStarted -= OnTranslateStarted;
				_helper.DragDelta -= OnTranslateDelta;
				// The helper is finalized and cleared, so the next OnAttach builds a new one with
				// the current mode.
				_helper.FinalizeHelper();
				_helper = null;
			}
		}

		#endregion // IBehavior

		private void DoTranslate(Point deltaTranslation, Point previous)
		{
			// A drag that starts over the legend leaves the axes unchanged.
			if (Chart.HitTest(previous, false).ChartElement == C1.Chart.ChartElement.Legend)
				return;

			Axis axisX = Chart.AxisX;
			Axis axisY = Chart.AxisY;
			Point ptCurrentPoint = new Point(_previous.X + deltaTranslation.X, _previous.Y + deltaTranslation.Y);
			Point pt = Chart.PointToData(previous);
			Point ptCurrent = Chart.PointToData(ptCurrentPoint);
			// Data
			double xMin = Chart.AxisX.GetMin();
			double xMax = Chart.AxisX.GetMax();
			double yMin = Chart.AxisY.GetMin();
			double yMax = Chart.AxisY.GetMax();

			// Start point minus current point in data units: dragging right gives a negative dX,
			// so the range moves left and the content follows the pointer.
			double dX = pt.X - ptCurrent.X;
			double dY = pt.Y - ptCurrent.Y;

			// Range control
			double minRange = axisX.itMin;
			double maxRange = axisX.itMax;
			double yMinRange = axisY.itMin;
			double yMaxRange = axisY.itMax;

			// A shift is applied only when the moving edge stays within the limits; otherwise that
			// axis is left unchanged. With xMin 10, xMax 50 and minRange 0, a dX of -15 would
			// reach -5, so the X shift is skipped. A dX of 0 passes either test.
			if ((dX <= 0 && (xMin + dX >= minRange)) || (dX >= 0 && (xMax + dX <= maxRange)))
			{
				axisX.suppressAxisChanged = true;
				axisX.Min = Math.Max(xMin + dX, minRange);
				axisX.Max = Math.Min(xMax + dX, maxRange);
				axisX.suppressAxisChanged = false;
			}
			if ((dY <= 0 && (yMin + dY >= yMinRange)) || (dY >= 0 && (yMax + dY <= yMaxRange)))
			{
				axisY.suppressAxisChanged = true;
				axisY.Min = Math.Max(yMin + dY, yMinRange);
				axisY.Max = Math.Min(yMax + dY, yMaxRange);
				axisY.suppressAxisChanged = false;
			}
		}

		/// <summary>
		/// Runs only while a chart is set; detaching and attaching again rebuilds the helper with
		/// the new mode.
		/// </summary>
		private void ResetModeProperty(GestureMode oldValue)
		{
			if (Chart != null)
			{
				// Update mode.
				((IBehavior)this).OnDetach();
				((IBehavior)this).OnAttach();
			}
		}

		private void OnTranslateStarted(object sender, C1DragStartedEventArgs e)
		{
			_previous = e.GetPosition(Chart);
		}

		private void OnTranslateDelta(object sender, C1DragDeltaEventArgs e)
		{
			// None mode ignores every delta, though the helper still reports them.
			if (TranslationMode == GestureMode.None)
				return;

			var args = e.OriginalEventArgs as ManipulationDeltaEventArgs;

			// Mouse drags always pan; touch pans only when this delta has no scaling, so pinch
			// steps are left to zooming, and touch without manipulation data does not pan.
			if (e.PointerDeviceType == C1PointerDeviceType.Mouse || (args != null && args.DeltaManipulation.Scale.X == 1.0 && args.DeltaManipulation.Scale.Y == 1.0))
				DoTranslate(e.DeltaTranslation, _previous);
		}

		private static void OnTranslationModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var behavior = d as TranslateBehavior;
			var oldValue = (GestureMode)e.OldValue;
			if (behavior != null)
				behavior.ResetModeProperty(oldValue);
		}
	}
}

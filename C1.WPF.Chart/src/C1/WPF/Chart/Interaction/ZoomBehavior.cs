/*
 * Zooms a C1FlexChart around a point, from the zoom helper's deltas and from double taps. OnAttach
 * creates the zoom helper and a tap helper and subscribes to them; OnDetach unsubscribes,
 * finalizes and clears both. Each zoom goes through DoZoom, which scales the distance of each
 * axis's min and max from the anchor point and clamps the result to itMin and itMax. ZoomMode
 * decides which axes are scaled.
 */
using System;
using System.Linq;
using System.Windows;

namespace C1.WPF.Chart.Interaction
{
	/// <summary>
	/// Handles chart zoom.
	/// </summary>
	public class ZoomBehavior : DependencyObject, IBehavior
	{
		private C1FlexChart _chart;
		private C1ZoomHelper _helper;
		private C1TapHelper _tapHelper;
		/// <summary>
		/// Anchor point in chart pixels, set when a zoom starts or on a double tap.
		/// </summary>
		private Point _previous;
		/// <summary>
		/// Scale factor for a double tap; 2 halves the visible range on each zoomed axis.
		/// </summary>
		private const double ZoomDelta = 2.0;

		/// <summary>
		/// Gets or sets a value determining the zoom mode.
		/// </summary>
		public GestureMode ZoomMode
		{
			get { return (GestureMode)GetValue(ZoomModeProperty); }
			set { SetValue(ZoomModeProperty, value); }
		}

		/// <summary>
		/// Identifies <see cref="ZoomMode"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomModeProperty =
			DependencyProperty.Register("ZoomMode", typeof(GestureMode), typeof(ZoomBehavior), new PropertyMetadata(GestureMode.XY));

		#region IBehavior

		private C1FlexChart Chart
		{
			get { return _chart; }
			set { _chart = value; }
		}

		C1.Chart.IChart IBehavior.Chart
		{
			get { return Chart; }
			set { Chart = value as C1FlexChart; }
		}

		void IBehavior.OnAttach()
		{
			// Zoom
			if (_helper == null)
			{
				_helper = new C1ZoomHelper(Chart);
				_helper.ZoomStarted += OnTranslateStarted;
				_helper.ZoomDelta += OnZoomDelta;
			}

			// Double tap
			if (_tapHelper == null)
			{
				_tapHelper = new C1TapHelper(Chart);
				_tapHelper.DoubleTapped += OnDoubleTapped;
			}
		}

		void IBehavior.OnDetach()
		{
			if (_helper != null)
			{
				_helper.ZoomStarted -= OnTranslateStarted;
				_helper.ZoomDelta -= OnZoomDelta;
				_helper.FinalizeHelper();
				_helper = null;
			}

			if (_tapHelper != null)
			{
				_tapHelper.DoubleTapped -= OnDoubleTapped;
				_tapHelper.FinalizeHelper();
				_tapHelper = null;
			}
		}

		#endregion // IBehavior

		private void DoZoom(double deltaXScale, double deltaYScale, Point previous)
		{
			if (Chart.HitTest(previous, false).ChartElement == C1.Chart.ChartElement.Legend)
				return;

			// Inverted so that a scale above 1 shrinks the visible range, that is, it magnifies.
			deltaXScale = 1.0 / deltaXScale;
			deltaYScale = 1.0 / deltaYScale;
			Axis axisX = Chart.AxisX;
			Axis axisY = Chart.AxisY;
			Point pt = Chart.PointToData(previous);
			// Data
			double xMin = axisX.GetMin();
			double xMax = axisX.GetMax();
			double yMin = axisY.GetMin();
			double yMax = axisY.GetMax();

			// Set min/max
			double maxNew = pt.X + (xMax - pt.X) * deltaXScale;
			double minNew = pt.X - (pt.X - xMin) * deltaXScale;
			double maxNewY = pt.Y + (yMax - pt.Y) * deltaYScale;
			double minNewY = pt.Y - (pt.Y - yMin) * deltaYScale;

			axisX.suppressAxisChanged = true;
			// Each edge is clamped on its own, so near a limit the new range is narrower than the
			// scaled one rather than shifted.
			axisX.Min = Math.Max(minNew, axisX.itMin);
			axisX.Max = Math.Min(maxNew, axisX.itMax);
			axisX.suppressAxisChanged = false;

			axisY.suppressAxisChanged = true;
			axisY.Min = Math.Max(minNewY, axisY.itMin);
			axisY.Max = Math.Min(maxNewY, axisY.itMax);
			axisY.suppressAxisChanged = false;
		}

		private void OnTranslateStarted(object sender, C1ZoomStartedEventArgs e)
		{
			_previous = e.GetPosition(Chart);
		}

		private void OnZoomDelta(object sender, C1ZoomDeltaEventArgs e)
		{
			double xScale = e.DeltaScale.X;
			double yScale = e.DeltaScale.Y;

			// X keeps only the horizontal scale, Y only the vertical, None neither; XY keeps both.
			switch (ZoomMode)
			{
				case GestureMode.X:
					yScale = 1;
					break;
				case GestureMode.Y:
					xScale = 1;
					break;
				case GestureMode.None:
					xScale = yScale = 1;
					break;
			}

			DoZoom(xScale, yScale, _previous);
		}

		private void OnDoubleTapped(object sender, C1TappedEventArgs e)
		{
			_previous = e.GetPosition(Chart);

			// An axis is doubled only when the mode includes it; in None mode both factors are 1
			// and DoZoom leaves the range as it is.
			double xScale = (ZoomMode == GestureMode.X || ZoomMode == GestureMode.XY) ? ZoomDelta : 1.0;
			double yScale = (ZoomMode == GestureMode.Y || ZoomMode == GestureMode.XY) ? ZoomDelta : 1.0;

			DoZoom(xScale, yScale, _previous);
		}
	}
}

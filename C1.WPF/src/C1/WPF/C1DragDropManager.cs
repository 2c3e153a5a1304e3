/*
 * Runs mouse-driven drag and drop between registered source and target elements, drawing its own
 * markers rather than using the platform drag service. Each registered source gets a C1DragHelper,
 * and once its movement passes DragThreshold, DoDragDrop starts a drag. DoDragDrop places a large
 * overlay Canvas in the topmost adorner layer, captures the mouse on it and moves focus to a
 * hidden control to read keys. Canvas mouse moves then find the target under the pointer, raise
 * the enter, over and leave events, move the markers and auto-scroll. Mouse-up drops; losing
 * capture or pressing Escape ends the drag. Listeners can change the drag through the event args,
 * which ApplyEventArgs copies back after each event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace C1.WPF
{
	public class C1DragDropManager
	{
		/// <summary>
		/// Registration data for one source: the keys and effect given at registration, and the
		/// helper that detects its drag gesture.
		/// </summary>
		private class DragSourceInfo
		{
			public readonly ModifierKeys keys;

			public DragDropEffect dragEffect;

			internal C1DragHelper dragHelper;

			public DragSourceInfo(ModifierKeys keys, DragDropEffect effect)
			{
				this.keys = keys;
				dragEffect = effect;
			}
		}

		private class DragSourceMap : Dictionary<UIElement, DragSourceInfo>
		{
		}

		/// <summary>
		/// The element being dragged and the registered target under the pointer; EndDrag clears
		/// both and listeners can replace them through ApplyEventArgs.
		/// </summary>
		private UIElement dragSource;

		private UIElement dropTarget;

		/// <summary>
		/// Starts as the effect passed to DoDragDrop; listeners may change it, and None after
		/// DragStart cancels the drag.
		/// </summary>
		private DragDropEffect currentEffect;

		/// <summary>
		/// Pointer position inside the source at drag start, so the target marker keeps the grip
		/// point: grabbing at (10,4) with the mouse at canvas (200,100) puts the marker at
		/// (190,96).
		/// </summary>
		private Point dragOffset;

		/// <summary>
		/// Created once by EnsureCanvas; it holds the markers and keyboard sink and receives mouse
		/// capture during a drag.
		/// </summary>
		private Canvas canvas;

		private UIElementAdorner adorner;

		private AdornerLayer adornerLayer;

		/// <summary>
		/// Invisible control focused during a drag so Escape and Shift/Ctrl reach OnKey;
		/// previousFocus is given focus again in EndDrag.
		/// </summary>
		private Control keyboardSink;

		private Control previousFocus;

		private Border sourceMarker;

		private Border targetMarker;

		private Border sourceMarkerHost;

		private Border targetMarkerHost;

		/// <summary>
		/// Latest mouse args, replayed on modifier keys and by the auto-scroll timer; EndDrag
		/// clears it, which stops both replays.
		/// </summary>
		private MouseEventArgs lastMouseArgs;

		private DragSourceMap sources = new DragSourceMap();

		private List<UIElement> targets = new List<UIElement>();

		/// <summary>
		/// Compared with |dx| + |dy| of the helper's cumulative movement, not with the
		/// straight-line distance.
		/// </summary>
		private int dragThreshold = 8;

		private int autoScrollEdge = 5;

		private int autoScrollStep = 10;

		private int autoScrollDelay = 120;

		private bool autoScroll = true;

		/// <summary>
		/// When a listener sets this, auto-scroll uses only this viewer and skips hit testing.
		/// </summary>
		private ScrollViewer scrollViewer;

		/// <summary>
		/// A Storyboard with no children, used as a one-shot timer whose Completed event runs
		/// auto-scroll again.
		/// </summary>
		private Storyboard autoScrollTimer;

		[DefaultValue(8)]
		public int DragThreshold
		{
			get
			{
				return dragThreshold;
			}
			set
			{
				dragThreshold = value;
			}
		}

		[DefaultValue(true)]
		public bool AutoScroll
		{
			get
			{
				return autoScroll;
			}
			set
			{
				autoScroll = value;
			}
		}

		[DefaultValue(5)]
		public int AutoScrollEdge
		{
			get
			{
				return autoScrollEdge;
			}
			set
			{
				autoScrollEdge = value;
			}
		}

		[DefaultValue(10)]
		public int AutoScrollStep
		{
			get
			{
				return autoScrollStep;
			}
			set
			{
				autoScrollStep = value;
			}
		}

		[DefaultValue(120)]
		public int AutoScrollDelay
		{
			get
			{
				return autoScrollDelay;
			}
			set
			{
				autoScrollDelay = value;
				// A timer already created keeps its old duration unless updated here; negative
				// delays become zero.
				if (autoScrollTimer != null)
				{
					autoScrollTimer.Duration = new Duration(TimeSpan.FromMilliseconds(Math.Max(0, value)));
				}
			}
		}

		/// <summary>
		/// Reading Canvas or either marker builds the overlay, so callers can style it before the
		/// first drag.
		/// </summary>
		public Canvas Canvas
		{
			get
			{
				EnsureCanvas();
				return canvas;
			}
		}

		public Border SourceMarker
		{
			get
			{
				EnsureCanvas();
				return sourceMarker;
			}
		}

		public Border TargetMarker
		{
			get
			{
				EnsureCanvas();
				return targetMarker;
			}
		}

		public event DragDropEventHandler DragStart;

		public event DragDropEventHandler DragEnter;

		public event DragDropEventHandler DragOver;

		public event DragDropEventHandler DragLeave;

		public event DragDropEventHandler DragDrop;

		public event DragDropEventHandler DragAutoScroll;

		/// <summary>
		/// Iterates over a copy because RegisterDropTarget removes from targets during the loop.
		/// </summary>
		public void ClearTargets()
		{
			using (List<UIElement>.Enumerator enumerator = new List<UIElement>(targets).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UIElement current = enumerator.Current;
					RegisterDropTarget(current, false);
				}
			}
		}

		/// <summary>
		/// Iterates over a copy; passing None removes each source and finalizes its helper.
		/// </summary>
		public void ClearSources()
		{
			using (List<UIElement>.Enumerator enumerator = new List<UIElement>(sources.Keys).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UIElement current = enumerator.Current;
					RegisterDragSource(current, DragDropEffect.None, ModifierKeys.None, false);
				}
			}
		}

		/// <summary>
		/// Adding an element twice keeps one entry; removing one that isn't registered does
		/// nothing.
		/// </summary>
		public void RegisterDropTarget(UIElement target, bool register)
		{
			int index = targets.IndexOf(target);
			if (register)
			{
				if (index < 0)
				{
					targets.Add(target);
				}
			}
			else if (index > -1)
			{
				targets.RemoveAt(index);
			}
		}

		/// <summary>
		/// An existing registration is removed and its helper finalized first, so each element has
		/// at most one helper; effect None only unregisters.
		/// </summary>
		public void RegisterDragSource(UIElement source, DragDropEffect effect, ModifierKeys keys, bool handledEventsToo = false)
		{
			if (sources.ContainsKey(source))
			{
				DragSourceInfo oldInfo = sources[source];
				sources.Remove(source);
				oldInfo.dragHelper.FinalizeHelper();
			}
			if (effect != DragDropEffect.None)
			{
				DragSourceInfo info = new DragSourceInfo(keys, effect);
				sources[source] = info;
				info.dragHelper = new C1DragHelper(source, C1DragHelperMode.TranslateXY, 1.0, false, handledEventsToo, false, false);
				info.dragHelper.DragDelta += OnDragHelperDragDelta;
			}
		}

		public void UnregisterDragSource(UIElement source)
		{
			RegisterDragSource(source, DragDropEffect.None, ModifierKeys.None);
		}

		/// <summary>
		/// Returns false while no canvas exists.
		/// </summary>
		private bool CaptureMouse()
		{
			if (canvas == null)
			{
				return false;
			}
			return UIElementEx.TryCaptureMouse(canvas);
		}

		/// <summary>
		/// Sets the drag state and sizes the target marker before raising DragStart, because a
		/// listener may read or replace it there; a source of 100x20 with 3-pixel borders gives a
		/// 106x26 marker. If DragStart leaves effect None or source null, nothing else is set up.
		/// Without mouse args both markers stay hidden and the offset is zero. After the overlay is
		/// attached and the mouse captured, one mouse-move pass runs at once to find the first
		/// target.
		/// </summary>
		public void DoDragDrop(UIElement source, MouseEventArgs e, DragDropEffect effect)
		{
			if (source == null)
			{
				return;
			}
			currentEffect = effect;
			dragSource = source;
			EnsureCanvas();
			Thickness borderThickness = targetMarker.BorderThickness;
			Size size = GetElementSize(source);
			targetMarker.Width = size.Width + borderThickness.Left + borderThickness.Right;
			targetMarker.Height = size.Height + borderThickness.Top + borderThickness.Bottom;
			OnDragStart(e);
			if (currentEffect == DragDropEffect.None || dragSource == null)
			{
				return;
			}
			if (e != null)
			{
				UpdateSourceMarker();
				dragOffset = C1InputEventArgs.GetPosition(e, source);
				UpdateTargetMarker(e);
				sourceMarkerHost.Visibility = Visibility.Visible;
				targetMarkerHost.Visibility = Visibility.Visible;
			}
			else
			{
				sourceMarkerHost.Visibility = Visibility.Collapsed;
				targetMarkerHost.Visibility = Visibility.Collapsed;
				dragOffset = new Point(0.0, 0.0);
			}
			// The topmost layer lets the overlay cover the whole window, not only the source's
			// container.
			adornerLayer = GetTopAdornerLayer(dragSource);
			if (adornerLayer != null)
			{
				adorner = new UIElementAdorner(adornerLayer, canvas);
				adornerLayer.Add(adorner);
			}
			if (!CaptureMouse())
			{
				// Capture failed, so EndDrag takes the overlay off again.
				EndDrag();
				return;
			}
			previousFocus = PlatformIndependent.GetKeyboardFocusedElement() as Control;
			keyboardSink.KeyDown += OnKey;
			keyboardSink.KeyUp += OnKey;
			keyboardSink.Focus();
			OnCanvasMouseMove(canvas, e);
		}

		/// <summary>
		/// Climbs from the visual's adorner layer to the layer above that layer's parent,
		/// repeatedly, returning the outermost one found, or null when the visual has none.
		/// </summary>
		private static AdornerLayer GetTopAdornerLayer(Visual visual)
		{
			AdornerLayer layer = AdornerLayer.GetAdornerLayer(visual);
			while (true)
			{
				if (layer == null)
				{
					return null;
				}
				if (!(VisualTreeHelper.GetParent(layer) is Visual parent))
				{
					return layer;
				}
				AdornerLayer parentLayer = AdornerLayer.GetAdornerLayer(parent);
				if (parentLayer == null)
				{
					break;
				}
				layer = parentLayer;
			}
			return layer;
		}

		private void OnDragHelperDragDelta(object sender, C1DragDeltaEventArgs e)
		{
			// A movement of (5,4) sums to 9 and starts a drag at the default threshold of 8; (4,4)
			// sums to 8 and does not. Complete ends the helper's own drag so the manager takes
			// over.
			if (sources.TryGetValue(sender as UIElement, out var info) && Math.Abs(e.CumulativeTranslation.X) + Math.Abs(e.CumulativeTranslation.Y) > (double)DragThreshold)
			{
				e.Complete();
				DoDragDrop((UIElement)sender, e.OriginalEventArgs as MouseEventArgs, info.dragEffect);
			}
		}

		private void OnCanvasMouseMove(object sender, MouseEventArgs e)
		{
			lastMouseArgs = e;
			UIElement target = null;
			UIElement[] roots = GetRoots();
			foreach (UIElement root in roots)
			{
				// Hit tests each root at the pointer and takes the first registered element in the
				// hit element's parent chain, so with nested targets the inner one is found first.
				target = FrameworkElementEx.GetParents(root.InputHitTest(C1InputEventArgs.GetPosition(e, root)) as FrameworkElement, true).FirstOrDefault((FrameworkElement parent) => targets.Contains(parent));
				if (target != null)
				{
					break;
				}
			}
			// Leave is raised while dropTarget still holds the old element, and Enter after it
			// holds the new one.
			if (dropTarget != target)
			{
				if (dropTarget != null)
				{
					OnDragLeave(e);
				}
				dropTarget = target;
				if (dropTarget != null)
				{
					OnDragEnter(e);
				}
			}
			if (dropTarget != null)
			{
				OnDragOver(e);
			}
			DoAutoScroll(e, roots);
			// With no target the drag looks refused: a faint marker and default cursor. Effects
			// other than None, Move and Copy leave opacity and cursor as they were.
			DragDropEffect dragDropEffect = ((dropTarget != null) ? currentEffect : DragDropEffect.None);
			switch (dragDropEffect)
			{
			case DragDropEffect.None:
				targetMarker.Opacity = 0.25;
				canvas.Cursor = null;
				break;
			case DragDropEffect.Move:
			case DragDropEffect.Copy:
				targetMarker.Opacity = 1.0;
				canvas.Cursor = Cursors.Hand;
				break;
			}
			UpdateTargetMarker(e);
			targetMarkerHost.Visibility = Visibility.Visible;
		}

		private UIElement[] GetRoots()
		{
			// The single root is the last element in the canvas's parent chain, so hit tests cover
			// the whole tree holding the overlay.
			return new UIElement[1] { FrameworkElementEx.GetParents(canvas, true).Last() };
		}

		private void OnCanvasMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (dropTarget != null)
			{
				OnDragDrop(e);
			}
			// Releasing capture raises LostMouseCapture, so OnCanvasLostMouseCapture then raises
			// DragLeave if a target remains and ends the drag.
			canvas.ReleaseMouseCapture();
		}

		private void OnCanvasLostMouseCapture(object sender, MouseEventArgs e)
		{
			if (dropTarget != null)
			{
				OnDragLeave(e);
			}
			EndDrag();
		}

		private void OnCanvasLayoutUpdated(object sender, EventArgs e)
		{
			// Keeps the source marker on the source when layout moves it, for example after an
			// auto-scroll.
			if (PlatformIndependent.IsInVisualTree(canvas))
			{
				UpdateSourceMarker();
			}
		}

		private void OnKey(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
			// Escape cancels without a drop: the target gets DragLeave and the drag ends.
			case Key.Escape:
				if (dropTarget != null)
				{
					OnDragLeave(lastMouseArgs);
				}
				EndDrag();
				return;
			case Key.LeftShift:
			case Key.RightShift:
			case Key.LeftCtrl:
			case Key.RightCtrl:
				// Replays the last move so listeners see the new modifier state and can change the
				// effect without mouse movement.
				if (lastMouseArgs != null)
				{
					OnCanvasMouseMove(canvas, lastMouseArgs);
				}
				break;
			}
		}

		private void DoAutoScroll(MouseEventArgs e, UIElement[] roots)
		{
			if (!autoScroll)
			{
				return;
			}
			if (scrollViewer != null)
			{
				TryAutoScroll(e, scrollViewer);
				return;
			}
			// Without a chosen viewer, the first scrollable ScrollViewer under the pointer that
			// actually scrolls is used for each root.
			foreach (UIElement root in roots)
			{
				foreach (UIElement item in UIElementEx.HitTestProjectionWorkaround(root, C1InputEventArgs.GetPosition(e, null)))
				{
					if (item is ScrollViewer viewer && (viewer.ScrollableHeight > 0.0 || viewer.ScrollableWidth > 0.0) && TryAutoScroll(e, viewer))
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Within AutoScrollEdge pixels of a side, scrolls one step toward it. With edge 5, step 10
		/// and a 300-wide viewer, x=2 gives -10, x=297 gives +10 and x=150 gives 0. Only a real
		/// scroll starts the timer, so scrolling repeats every delay while the pointer stays at the
		/// edge and stops once the offset stops changing.
		/// </summary>
		private bool TryAutoScroll(MouseEventArgs e, ScrollViewer viewer)
		{
			Point position = C1InputEventArgs.GetPosition(e, viewer);
			int edge = AutoScrollEdge;
			int step = Math.Max(0, AutoScrollStep);
			Point delta = new Point(0.0, 0.0);
			delta.X = ((!(position.X < (double)edge)) ? ((!(position.X > viewer.ActualWidth - (double)edge)) ? 0 : step) : (-step));
			delta.Y = ((!(position.Y < (double)edge)) ? ((!(position.Y > viewer.ActualHeight - (double)edge)) ? 0 : step) : (-step));
			if (delta.X != 0.0 || delta.Y != 0.0)
			{
				if (ScrollBy(e, delta, viewer))
				{
					if (autoScrollTimer == null)
					{
						int delay = Math.Max(0, AutoScrollDelay);
						autoScrollTimer = new Storyboard();
						autoScrollTimer.Duration = new Duration(TimeSpan.FromMilliseconds(delay));
						autoScrollTimer.Completed += OnAutoScrollTimerCompleted;
					}
					autoScrollTimer.Begin();
					return true;
				}
			}
			return false;
		}

		private bool ScrollBy(MouseEventArgs e, Point delta, ScrollViewer viewer)
		{
			// Offsets are clamped to 0..Scrollable, so offset 5 minus 10 becomes 0; at 0 already
			// nothing changes, DragAutoScroll isn't raised and false is returned.
			Point point = new Point(viewer.HorizontalOffset, viewer.VerticalOffset);
			point.X += delta.X;
			point.Y += delta.Y;
			point.X = Math.Max(0.0, Math.Min(viewer.ScrollableWidth, point.X));
			point.Y = Math.Max(0.0, Math.Min(viewer.ScrollableHeight, point.Y));
			if (viewer.VerticalOffset != point.Y || viewer.HorizontalOffset != point.X)
			{
				viewer.ScrollToHorizontalOffset(point.X);
				viewer.ScrollToVerticalOffset(point.Y);
				DragDropEventArgs dragDropEventArgs = new DragDropEventArgs(e, dragSource, dropTarget, currentEffect, viewer);
				OnDragAutoScroll(dragDropEventArgs);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Runs the scroll again with the last mouse args; after EndDrag those are null and the
		/// repetition ends.
		/// </summary>
		private void OnAutoScrollTimerCompleted(object sender, EventArgs e)
		{
			if (lastMouseArgs != null)
			{
				DoAutoScroll(lastMouseArgs, GetRoots());
			}
		}

		/// <summary>
		/// RenderSize is 0x0 before the element is rendered, so ActualWidth and ActualHeight are
		/// used then.
		/// </summary>
		private Size GetElementSize(UIElement element)
		{
			Size renderSize = element.RenderSize;
			if (renderSize.Width == 0.0 && renderSize.Height == 0.0 && element is FrameworkElement frameworkElement)
			{
				renderSize = new Size(frameworkElement.ActualWidth, frameworkElement.ActualHeight);
			}
			return renderSize;
		}

		/// <summary>
		/// Builds the overlay once and wires its mouse handlers; the marker hosts ignore hit
		/// testing so the target under a marker can still be found.
		/// </summary>
		private void EnsureCanvas()
		{
			if (canvas != null)
			{
				return;
			}
			canvas = new Canvas();
			canvas.Width = canvas.Height = 30000.0;
			canvas.MouseMove += OnCanvasMouseMove;
			canvas.MouseLeftButtonUp += OnCanvasMouseLeftButtonUp;
			canvas.LostMouseCapture += OnCanvasLostMouseCapture;
			canvas.LayoutUpdated += OnCanvasLayoutUpdated;
			keyboardSink = new Control
			{
				Opacity = 0.0
			};
			canvas.Children.Add(keyboardSink);
			sourceMarker = new Border();
			System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(224, 110, 160, 215);
			sourceMarker.Background = CreateMarkerBrush(color);
			sourceMarker.BorderBrush = new SolidColorBrush(color);
			sourceMarker.BorderThickness = new Thickness(3.0);
			sourceMarker.CornerRadius = new CornerRadius(3.0);
			sourceMarkerHost = new Border
			{
				Child = sourceMarker
			};
			canvas.Children.Add(sourceMarkerHost);
			targetMarker = new Border();
			color = System.Windows.Media.Color.FromArgb(byte.MaxValue, 254, 180, 86);
			targetMarker.Background = CreateMarkerBrush(color);
			targetMarker.BorderBrush = new SolidColorBrush(color);
			targetMarker.BorderThickness = new Thickness(3.0);
			targetMarker.CornerRadius = new CornerRadius(3.0);
			targetMarkerHost = new Border
			{
				Child = targetMarker
			};
			canvas.Children.Add(targetMarkerHost);
			sourceMarkerHost.IsHitTestVisible = false;
			targetMarkerHost.IsHitTestVisible = false;
		}

		/// <summary>
		/// A vertical gradient with stops at offsets 0, 0.5 and 1 and alpha i*(2-i)*50+50, giving
		/// 50, 100 and 50, so it is densest in the middle; the input colour's own alpha is not
		/// used.
		/// </summary>
		private Brush CreateMarkerBrush(System.Windows.Media.Color color)
		{
			LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
			linearGradientBrush.StartPoint = new Point(0.0, 0.0);
			linearGradientBrush.EndPoint = new Point(0.0, 1.0);
			for (int i = 0; i < 3; i++)
			{
				GradientStop item = new GradientStop
				{
					Color = System.Windows.Media.Color.FromArgb((byte)(i * (2 - i) * 50 + 50), color.R, color.G, color.B),
					Offset = (double)i / 2.0
				};
				linearGradientBrush.GradientStops.Add(item);
			}
			return linearGradientBrush;
		}

		/// <summary>
		/// Places the marker at the source's origin in canvas coordinates, shifted by the border so
		/// the border surrounds the source, and clips it to the clip GetAccumulatedClip gives for
		/// ScrollViewer ancestors. The clip is shifted by the border too, and an empty clip hides
		/// the marker.
		/// </summary>
		private void UpdateSourceMarker()
		{
			if (dragSource == null)
			{
				return;
			}
			Point point = dragSource.C1TransformToVisual(canvas).Transform(default(Point));
			Thickness borderThickness = sourceMarker.BorderThickness;
			sourceMarkerHost.SetValue(Canvas.LeftProperty, point.X - borderThickness.Left);
			sourceMarkerHost.SetValue(Canvas.TopProperty, point.Y - borderThickness.Top);
			Size size = GetElementSize(dragSource);
			sourceMarker.Width = size.Width + borderThickness.Left + borderThickness.Right;
			sourceMarker.Height = size.Height + borderThickness.Top + borderThickness.Bottom;
			Rect accumulatedClip = ((FrameworkElement)dragSource).GetAccumulatedClip((FrameworkElement f) => f is ScrollViewer);
			accumulatedClip.X += borderThickness.Left;
			accumulatedClip.Y += borderThickness.Top;
			sourceMarker.Clip = new RectangleGeometry
			{
				Rect = accumulatedClip
			};
			sourceMarkerHost.Visibility = (((!(accumulatedClip.Width == 0.0)) && !(accumulatedClip.Height == 0.0)) ? Visibility.Visible : Visibility.Collapsed);
		}

		/// <summary>
		/// The marker follows the pointer minus dragOffset; null args leave it where it is.
		/// </summary>
		private void UpdateTargetMarker(MouseEventArgs e)
		{
			if (e != null)
			{
				Point position = C1InputEventArgs.GetPosition(e, canvas);
				targetMarkerHost.SetValue(Canvas.LeftProperty, position.X - dragOffset.X);
				targetMarkerHost.SetValue(Canvas.TopProperty, position.Y - dragOffset.Y);
			}
		}

		private void EndDrag()
		{
			// Disposes and removes the overlay adorner; mouse capture is not released here.
			if (adorner != null)
			{
				adorner.Dispose();
				if (adornerLayer != null)
				{
					adornerLayer.Remove(adorner);
				}
				adorner = null;
			}
			// The effect is left as it is; the next drag overwrites it. The scroll viewer is
			// cleared, so a listener can set it again through DragStart.
			dragSource = (dropTarget = null);
			scrollViewer = null;
			lastMouseArgs = null;
			canvas.Cursor = null;
			keyboardSink.KeyDown -= OnKey;
			keyboardSink.KeyUp -= OnKey;
			if (previousFocus != null)
			{
				previousFocus.Focus();
			}
		}

		/// <summary>
		/// Each raiser runs only when there are subscribers, builds args from the current state and
		/// writes back whatever listeners changed.
		/// </summary>
		protected virtual void OnDragStart(RoutedEventArgs e)
		{
			if (DragStart != null)
			{
				DragDropEventArgs dragDropEventArgs = new DragDropEventArgs(e, dragSource, dropTarget, currentEffect, scrollViewer);
				DragStart(this, dragDropEventArgs);
				ApplyEventArgs(dragDropEventArgs);
			}
		}

		protected virtual void OnDragEnter(RoutedEventArgs e)
		{
			if (DragEnter != null)
			{
				DragDropEventArgs dragDropEventArgs = new DragDropEventArgs(e, dragSource, dropTarget, currentEffect, scrollViewer);
				DragEnter(this, dragDropEventArgs);
				ApplyEventArgs(dragDropEventArgs);
			}
		}

		protected virtual void OnDragOver(RoutedEventArgs e)
		{
			if (DragOver != null)
			{
				DragDropEventArgs dragDropEventArgs = new DragDropEventArgs(e, dragSource, dropTarget, currentEffect, scrollViewer);
				DragOver(this, dragDropEventArgs);
				ApplyEventArgs(dragDropEventArgs);
			}
		}

		protected virtual void OnDragLeave(RoutedEventArgs e)
		{
			if (DragLeave != null)
			{
				DragDropEventArgs dragDropEventArgs = new DragDropEventArgs(e, dragSource, dropTarget, currentEffect, scrollViewer);
				DragLeave(this, dragDropEventArgs);
				ApplyEventArgs(dragDropEventArgs);
			}
		}

		protected virtual void OnDragDrop(RoutedEventArgs e)
		{
			if (DragDrop != null)
			{
				DragDropEventArgs dragDropEventArgs = new DragDropEventArgs(e, dragSource, dropTarget, currentEffect, scrollViewer);
				DragDrop(this, dragDropEventArgs);
				ApplyEventArgs(dragDropEventArgs);
			}
		}

		/// <summary>
		/// Args passed to DragAutoScroll are not written back, so changes made there have no effect
		/// on the drag.
		/// </summary>
		protected virtual void OnDragAutoScroll(DragDropEventArgs e)
		{
			if (DragAutoScroll != null)
			{
				DragAutoScroll(this, e);
			}
		}

		/// <summary>
		/// Source and target setters on the args are internal, so listeners outside this assembly
		/// can change only Effect and ScrollViewer.
		/// </summary>
		private void ApplyEventArgs(DragDropEventArgs args)
		{
			currentEffect = args.Effect;
			dragSource = args.DragSource;
			dropTarget = args.DropTarget;
			scrollViewer = args.ScrollViewer;
		}
	}
}

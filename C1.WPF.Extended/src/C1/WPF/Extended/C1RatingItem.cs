/*
 * Represents one item of a C1Rating. It finds its parent rating by walking up the visual tree, and
 * turns the pointer position inside its main grid into a fractional rating value (item index plus
 * the position fraction). It reports hover, leave, release and tap to that parent. RatedFraction
 * and HoverFraction clip the rated and hover icon presenters to that share of their size along the
 * rating's orientation. Clipping runs only after every template part was found, and is redone on
 * Loaded, once layout has given the presenters real sizes. ReflectionBackgroundConverter flattens
 * a linear gradient to one solid colour.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.Generic;
using Point = System.Windows.Point;
using System.Globalization;

namespace C1.WPF.Extended
{
	[TemplatePart(Name = RatedIconPresenterElementName, Type = typeof(ContentControl))]
	[TemplatePart(Name = IconPresenterElementName, Type = typeof(ContentControl))]
	[TemplatePart(Name = HoverIconPresenterElementName, Type = typeof(ContentControl))]
	[TemplatePart(Name = MainPresenterElementName, Type = typeof(Grid))]
	[TemplatePart(Name = ToolTipElementName, Type = typeof(ToolTip))]
	public class C1RatingItem : ContentControl
	{
		/// <summary>
		/// Holds a fraction of the item, not pixels; PrepareAndClipPresenter multiplies it by the
		/// presenter's actual size.
		/// </summary>
		double _ratedWidth;
		double _hoverWidth;

		/// <summary>
		/// Cached parent, filled lazily by the Rating getter or set directly from inside the
		/// assembly.
		/// </summary>
		C1Rating _rating;
		C1TapHelper tapHelper;
		private EventHandler<SourcedEventArgs> _Click;
		public event EventHandler<SourcedEventArgs> Click
		{
			// Adds the handler with a compare-and-swap loop, so concurrent subscribers cannot
			// overwrite each other's combined delegate.
			add
			{
				EventHandler<SourcedEventArgs> handler2;
				var _Click = this._Click;
				do
				{
					handler2 = _Click;
					EventHandler<SourcedEventArgs> handler3 = (EventHandler<SourcedEventArgs>)Delegate.Combine(handler2, value);
					_Click = System.Threading.Interlocked.CompareExchange(ref this._Click, handler3, handler2);
				} while (_Click != handler2);
			}
			// Same lock-free loop as add, but with Delegate.Remove.
			remove
			{
				EventHandler<SourcedEventArgs> handler2;
				var _Click = this._Click;
				do
				{
					handler2 = _Click;
					EventHandler<SourcedEventArgs> handler3 = (EventHandler<SourcedEventArgs>)Delegate.Remove(handler2, value);
					_Click = System.Threading.Interlocked.CompareExchange(ref this._Click, handler3, handler2);
				} while (_Click != handler2);
			}
		}

		/// <summary>
		/// One-shot timer: its tick stops it and closes the tooltip.
		/// </summary>
		internal DispatcherTimer HideTimer;

		/// <summary>
		/// True only when OnApplyTemplate found all template parts; the Update methods check it
		/// because PrepareAndClipPresenter dereferences the presenters.
		/// </summary>
		internal bool _isLoaded;

		internal ContentControl _elementRatedIconPresenter;
		internal const string RatedIconPresenterElementName = "RatedIconPresenter";

		internal ContentControl _elementIconPresenter;
		internal const string IconPresenterElementName = "IconPresenter";

		internal ContentControl _elementHoverIconPresenter;
		internal const string HoverIconPresenterElementName = "HoverIconPresenter";

		internal Grid _elementMainPresenter;
		internal const string MainPresenterElementName = "MainPresenter";

		internal ToolTip _elementToolTip;
		internal const string ToolTipElementName = "ToolTip";

		/// <summary>
		/// A separate dependency property registered on this type; TooltipText reads it before any
		/// fallback.
		/// </summary>
		public static readonly DependencyProperty ToolTipProperty
			= DependencyProperty.Register(ToolTipElementName, typeof(Object), typeof(C1RatingItem), null);

		/// <summary>
		/// Metadata defaults are a single brush instance shared by every item that doesn't set its
		/// own.
		/// </summary>
		public static readonly DependencyProperty RatedBrushProperty
			= DependencyProperty.Register("RatedBrush", typeof(Brush), typeof(C1RatingItem),
			  new PropertyMetadata(new SolidColorBrush(Colors.Red)));

		public static readonly DependencyProperty UnratedBrushProperty
			= DependencyProperty.Register("UnratedBrush", typeof(Brush), typeof(C1RatingItem),
			  new PropertyMetadata(new SolidColorBrush(Colors.Gray)));

		public static readonly DependencyProperty HoveredBrushProperty
			= DependencyProperty.Register("HoveredBrush", typeof(Brush), typeof(C1RatingItem),
			  new PropertyMetadata(new SolidColorBrush(Colors.Yellow)));

		static C1RatingItem()
		{
			// Makes the default style lookup use this type's key, so the theme style for
			// C1RatingItem is applied.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1RatingItem), new FrameworkPropertyMetadata(typeof(C1RatingItem)));
		}

		public C1RatingItem()
		{
			Initializing();
		}

		private void BuildAnimations()
		{
			// Create tool tip timer.
			HideTimer = new DispatcherTimer();
			HideTimer.Interval = TimeSpan.FromMilliseconds(10);
			HideTimer.Tick += _toolTipTimer_Tick;

			if (Rating != null)
			{
				// Placement and template are copied from the parent rating when the template is
				// applied.
				_elementToolTip.Placement = Rating.ToolTipPlacement;
				_elementToolTip.ContentTemplate = Rating.ToolTipTemplate;

				_elementToolTip.PlacementTarget = this._elementMainPresenter;
			}
		}

		private void BuildEventHandlers()
		{
			// A null background is not hit-tested in WPF; an alpha of 1 keeps the grid almost
			// invisible but lets empty areas receive mouse and touch input.
			_elementMainPresenter.Background = new SolidColorBrush(Color.FromArgb(1, 1, 1, 1));
			_elementMainPresenter.MouseMove += new MouseEventHandler(_grid_MouseMove);
			_elementMainPresenter.MouseLeftButtonUp += new MouseButtonEventHandler(_grid_MouseLeftButtonUp);
			_elementMainPresenter.MouseEnter += _grid_MouseEnter;
			_elementMainPresenter.MouseLeave += _grid_MouseLeave;

			tapHelper = new C1TapHelper(this._elementMainPresenter, false);
			tapHelper.Tapped += _grid_Tapped;
		}

		internal object TooltipText
		{
			get
			{
				object o = null;
				o = ToolTip;
				// Fallback order: ToolTip value, TextBlock text, non-element content, DataContext,
				// then the 1-based index.
				if (o == null && Content != null)
				{
					if (Content is TextBlock)
					{
						o = ((TextBlock)Content).Text;
					}
					else if (!(Content is FrameworkElement))
					{
						o = Content;
					}
				}

				// Example: no tooltip, element content and null DataContext on the item at index 2
				// yields 3.
				o = o ?? DataContext ?? (object)(Index + 1);

				return o;
			}
		}

		public C1Rating Rating
		{
			get
			{
				// When no parent is found the field stays null, so the next access searches again.
				if (_rating == null)
				{
					_rating = VTreeHelper.GetParentOfType(this, typeof(C1Rating)) as C1Rating;
				}

				return _rating;
			}
			internal set
			{
				_rating = value;
			}
		}

		public int Index
		{
			get
			{
				var itemsControl = Rating;
				if (itemsControl != null)
				{
					// IndexFromContainer returns -1 when this item is not a container of that
					// rating.
					return itemsControl.ItemContainerGenerator.IndexFromContainer(this);
				}

				return 0;
			}
		}

		/// <summary>
		/// Gets or sets the fraction of the item covered by the rated icon presenter.
		/// </summary>
		internal double RatedFraction
		{
			get
			{
				return _ratedWidth;
			}
			set
			{
				// Skips reclipping when the fraction is unchanged.
				if (_ratedWidth != value)
				{
					_ratedWidth = value;
					UpdateRatedIconPresenter();
				}
			}
		}

		internal double HoverFraction
		{
			get
			{
				return _hoverWidth;
			}
			set
			{
				if (_hoverWidth != value)
				{
					_hoverWidth = value;
					UpdateHoverIconPresenter();
				}
			}
		}

		public override void OnApplyTemplate()
		{
			// Collects problems from every template-part lookup; a non-empty value afterwards
			// means the template failed.
			string message = string.Empty;
			base.OnApplyTemplate();

			// Set before the lookups and cleared below if any part was missing.
			_isLoaded = true;

			_elementRatedIconPresenter = GetTemplateChild<ContentControl>(RatedIconPresenterElementName, true, ref message);
			_elementIconPresenter = GetTemplateChild<ContentControl>(IconPresenterElementName, true, ref message);
			_elementHoverIconPresenter = GetTemplateChild<ContentControl>(HoverIconPresenterElementName, true, ref message);
			_elementMainPresenter = GetTemplateChild<Grid>(MainPresenterElementName, true, ref message);
			if (_elementMainPresenter != null)
			{
				BuildEventHandlers();
			}

			_elementToolTip = GetTemplateChild<ToolTip>(ToolTipElementName, true, ref message);
			if (_elementToolTip != null)
			{
				BuildAnimations();
			}

			if (!string.IsNullOrEmpty(message))
			{
				// A failed template keeps clipping disabled.
				_isLoaded = false;
				if (Template == null)
				{
					return;
				}
				// In the designer a bad template is tolerated; at run time it throws with the
				// collected details.
				if (!PlatformIndependent.IsInDesignMode(this))
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1RatingItem.\nDetails: {0}", message));
				}
			}
			else
			{
				OnApplyTemplateComplete();
			}
		}

		private T GetTemplateChild<T>(string childName, bool required, ref string message) where T : class
		{
			DependencyObject child = GetTemplateChild(childName);
			// The message is passed by reference so the check can add to it.
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref message);
			return child as T;
		}

		private void Initializing()
		{
			this.Loaded += C1RatingItem_Loaded;
		}

		private void C1RatingItem_Loaded(object sender, RoutedEventArgs e)
		{
			// Before layout, ActualWidth and ActualHeight can be zero, so the clips are recomputed
			// once the item is loaded.
			UpdateRatedIconPresenter();
			UpdateHoverIconPresenter();
		}

		private void OnApplyTemplateComplete()
		{
			UpdateRatedIconPresenter();
			UpdateHoverIconPresenter();
		}

		private void _grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (Rating.IsReadOnly)
			{
				return;
			}

			// Touch input is handled by _grid_Tapped through the tap helper, so a touch release
			// does not also act here.
			if (C1InputEventArgs.GetPointerType(e) != C1PointerDeviceType.Touch)
			{
				// Clears the hover preview, then shows the rated state again.
				Rating.UpdateHoveredValue(0);
				Rating.UpdateRatedItemsSource(this);
			}
		}

		private void _grid_MouseMove(object sender, MouseEventArgs e)
		{
			if (Rating.IsReadOnly)
			{
				return;
			}

			Mouse.SetCursor(Cursors.Hand);
			// Example: index 2, pointer X 12 in a 24-wide grid gives 2.5.
			double value = GetValueFromPoint(sender, e.GetPosition(sender as Grid));

			Rating.UpdateHoveredValue(value);
		}

		private void _grid_Tapped(object sender, C1TappedEventArgs e)
		{
			if (Rating.IsReadOnly)
			{
				return;
			}

			double value = GetValueFromPoint(sender, e.GetPosition(sender as Grid));
			// Whole-item mode: tapping the item that equals the current value clears the rating.
			// Example: Value 3, tap on index 2 gives 0.
			if (Rating.RatingPrecision == RatingPrecision.WholeItem && Index + 1 == Rating.Value)
			{
				Rating.UpdateRatedValue(0);
			}
			else if (Rating.RatingPrecision == RatingPrecision.Half &&
					0 < Rating.Value - value &&
					Rating.Value - value < 0.5)
			{
				Rating.UpdateRatedValue(0);
			}
			else
			{
				Rating.UpdateRatedValue(value);
			}

			// Applies the value just stored by UpdateRatedValue, then raises Click.
			Rating.ApplyRatedValue();

			OnClick(new SourcedEventArgs() { Source = this });
		}

		private double GetValueFromPoint(object sender, Point point)
		{
			double value = 0;
			Grid grid = sender as Grid;
			if (Rating.Orientation == Orientation.Horizontal)
			{
				// Fraction along the grid's main axis added to the item index.
				value = Index + point.X / grid.ActualWidth;
			}
			else
			{
				value = Index + point.Y / grid.ActualHeight;
			}
			return value;
		}

		private void OnClick(SourcedEventArgs args)
		{
			if (_Click != null)
			{
				_Click(this, args);
			}

			// Local Click subscribers run first, then the parent rating raises its own
			// notification.
			Rating.RaiseRatingChangedClickCommand(args);
		}

		private void UpdateRatedIconPresenter()
		{
			if (_isLoaded)
				PrepareAndClipPresenter(_elementRatedIconPresenter, RatedFraction, 0);
		}

		private void UpdateHoverIconPresenter()
		{
			if (_isLoaded)
				PrepareAndClipPresenter(_elementHoverIconPresenter, HoverFraction, 0);
		}

		/// <summary>
		/// The width argument is a fraction; the vertical branch ignores offset and always clips
		/// from the top. Example: horizontal, width 0.5, 30x20 presenter gives Rect(0, 0, 15, 20).
		/// </summary>
		private void PrepareAndClipPresenter(FrameworkElement element, double width, double offset)
		{
			double clipWidth, clipHeight, rectY, rectX;
			double currentHeight = element.ActualHeight;
			double currentWidth = element.ActualWidth;

			var clipRect = new RectangleGeometry();

			if (Rating.Orientation == Orientation.Horizontal)
			{
				// Calculate dimensions
				clipWidth = currentWidth * width;
				clipHeight = currentHeight;
				rectY = 0;
				rectX = currentWidth * offset;

				clipRect.Rect = new Rect(rectX, rectY, clipWidth, clipHeight);
			}
			else
			{
				// Calculate dimensions
				clipWidth = currentWidth;
				clipHeight = currentHeight * width;
				rectY = 0;
				rectX = 0;

				clipRect.Rect = new Rect(rectX, rectY, clipWidth, clipHeight);
			}

			// Apply rectangle
			element.Clip = clipRect;
		}

		private void _grid_MouseEnter(object sender, MouseEventArgs e)
		{
			// Entering switches the parent to showing hover state from this item.
			Rating.UpdateHoveredItemsSource(this);
		}

		private void _grid_MouseLeave(object sender, MouseEventArgs e)
		{
			// Leaving returns the parent to the rated state.
			Rating.UpdateRatedItemsSource(this);
		}

		private void _toolTipTimer_Tick(object sender, EventArgs e)
		{
			// Stopping first makes the timer fire once per start.
			HideTimer.Stop();
			_elementToolTip.IsOpen = false;
		}

		public object ToolTip
		{
			get =>
GetValue(ToolTipProperty);
			set => SetValue(ToolTipProperty, value);
		}

		public Brush RatedBrush
		{
			get => (Brush)GetValue(RatedBrushProperty);
			set => SetValue(RatedBrushProperty, value);
		}

		public Brush UnratedBrush
		{
			get => (Brush)GetValue(UnratedBrushProperty);
			set => SetValue(UnratedBrushProperty, value);
		}

		public Brush HoveredBrush
		{
			get => (Brush)GetValue(HoveredBrushProperty);
			set => SetValue(HoveredBrushProperty, value);
		}
	}

	/// <summary>
	/// Converts a linear gradient brush to a solid brush of one of its stops; other brushes pass
	/// through unchanged and non-brushes become null.
	/// </summary>
	public class ReflectionBackgroundConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var brush = value as LinearGradientBrush;

			if (brush != null && brush.GradientStops.Count > 0)
			{
				// The stop offset is weighted by the vertical span. When EndPoint.Y exceeds
				// StartPoint.Y the highest offset wins; when reversed the lowest wins. With no
				// vertical span all keys are 0 and the first stop in collection order is used.
				return new SolidColorBrush(brush.GradientStops.OrderByDescending(
					g => g.Offset * (brush.EndPoint.Y - brush.StartPoint.Y)).First().Color);
			}

			return value as Brush;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Returns the value unchanged.
			return value;
		}
	}

}

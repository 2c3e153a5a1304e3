/*
 * Lays out the items of a C1ListViewer in one row or column, creating containers only for items
 * near the scroll viewer's viewport. MeasureOverride works out the zoom, converts the viewport to
 * unscaled (absolute) units and widens it into two bands. It recycles containers outside the wider
 * band, realizes and measures those inside, and writes each measured length into an
 * AggregatingTable that supplies item offsets and the total extent. ArrangeOverride places
 * children at those offsets scaled by the zoom, then may ask an incremental-loading source for
 * more items. Zoom is applied through one ScaleTransform shared by every prepared container, and
 * cached sizes and zooms are cleared by ResetLayout.
 */
#pragma warning disable 1591 // disable warning CS1591: Missing XML comment for publicly visible type or member

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.ComponentModel;

namespace C1.WPF
{
	/// <summary>
	/// Represents a virtualizing panel layout that is used to position items in <see cref="C1ListViewer"/> panel.
	/// </summary>
	public class C1ListViewerPanel : VirtualizingPanel, INotifyPropertyChanged
	{
		#region Fields

		/// <summary>
		/// Cached by GeneratorForPanel on first access.
		/// </summary>
		private ItemContainerGenerator _generator;

		/// <summary>
		/// Holds the viewport rectangle and the two index ranges computed in MeasureOverride;
		/// RecycleContainers reads FirstRow and FirstColumn as the bounds of the band to keep.
		/// </summary>
		private ListViewerViewport _padder;

		private C1ListViewer _owner;

		/// <summary>
		/// Desired size of item 0 measured without constraint, cached by SampleItemSize; null means
		/// not sampled yet, and ResetLayout sets it back to null.
		/// </summary>
		private Size? _minSize;

		/// <summary>
		/// One length per item along the stacking axis, built lazily by ItemLengths; set to null on
		/// item Add/Remove and in ResetLayout so the next read rebuilds it with the current item
		/// count.
		/// </summary>
		private AggregatingTable<double, DoubleSumAggregator> _table;

		/// <summary>
		/// Largest cross-axis size seen so far; AfterItemMeasure only ever raises it, and only
		/// ResetLayout brings it back to 0.
		/// </summary>
		private double _extent;

		/// <summary>
		/// Cached result of _GetMaxZoomToFill read by FitZoom; null means it is computed again on
		/// the next read.
		/// </summary>
		private double? _maxZoom;

		/// <summary>
		/// Cached result of _GetMaxZoomToFitOneItemPerEachRow read by OneItemZoom; null means it is
		/// computed again on the next read.
		/// </summary>
		private double? _minZoom;

		/// <summary>
		/// A single instance is set as RenderTransform on every prepared container, so changing its
		/// scale rescales all realized items at once.
		/// </summary>
		private ScaleTransform _scale = new ScaleTransform();

		/// <summary>
		/// Current zoom factor: absolute lengths are multiplied by it to get layout lengths and
		/// divided by it to get absolute ones.
		/// </summary>
		private double _zoom = 1;

		private PropertyChangedEventHandler _propertyChanged;

		/// <summary>
		/// Width constraint passed to each child's Measure; it starts unconstrained and is changed
		/// only by UpdateItemWidth, so its value carries over from one item to the next.
		/// </summary>
		private double _auto_item_length = double.PositiveInfinity;

		/// <summary>
		/// A change of zoom mode drops both cached zooms before recomputing, so the Fill and
		/// one-item modes use current sizes instead of values from the previous mode.
		/// </summary>
		public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(C1ZoomUnit), typeof(C1ListViewerPanel),
				new PropertyMetadata(C1ZoomUnit.Fill, (d, e) =>
				{
					var panel = d as C1ListViewerPanel;
					panel.ClearFitZoomCache();
					panel.ClearOneItemZoomCache();
					panel._UpdateZoom();
				}));

		/// <summary>
		/// Subtracted by GetViewport from the viewport's cross dimension.
		/// </summary>
		private const double SCROLLBAR_SIZE = 22;

		/// <summary>
		/// Set while an incremental load is in flight so LoadMoreItemsAsync starts no second
		/// request until the callback clears it.
		/// </summary>
		private bool _isLoading = false;
        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ListViewerPanel"/> class.
        /// </summary>
        public C1ListViewerPanel()
		{
			// The viewport state object is created once and kept for the panel's lifetime;
			// ResetLayout only resets its values.
			_padder = new ListViewerViewport(this);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the owner.
		/// </summary>
		public C1ListViewer Owner
		{
			get
			{
				if (_owner == null)
				{
                    // Looked up again on every read until found, so it stays null while the panel
                    // is not the items host of a C1ListViewer.
                    _owner = ItemsControl.GetItemsOwner(this) as C1ListViewer;
                }
				return _owner;
			}
		}

        /// <summary>
        /// Gets the item container generator for the specified <see cref="T:System.Windows.Controls.Panel"/> element.
        /// </summary>
        protected ItemContainerGenerator GeneratorForPanel
        {
            get
            {
                if (this._generator == null)
                {
                    // Reading Children first is the usual WPF step that makes an items-host panel
                    // attach to its owner's generator before the generator is requested.
                    UIElementCollection children = this.Children;
                    this._generator = ItemContainerGenerator.GetItemContainerGeneratorForPanel(this);
                }
                return this._generator;
            }
        }

        /// <summary>
        /// Gets or sets the zoom unit.
        /// </summary>
        public C1ZoomUnit Zoom
		{
			get { return (C1ZoomUnit)GetValue(ZoomProperty); }
			set { SetValue(ZoomProperty, value); }
		}

		#endregion

		#region Public Events

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler newHandler;
				PropertyChangedEventHandler oldHandler;
				// Lock-free subscription: takes the current delegate, builds the combined one, and
				// publishes it only if no other thread changed the field meanwhile; otherwise it
				// retries with the new value.
				do
				{
					oldHandler = _propertyChanged;
					newHandler = (PropertyChangedEventHandler)Delegate.Combine(oldHandler, value);
				} while (Interlocked.CompareExchange(ref _propertyChanged, newHandler, oldHandler) != oldHandler);
			}
			remove
			{
				PropertyChangedEventHandler newHandler;
				PropertyChangedEventHandler oldHandler;
				// Same compare-and-retry loop as add, with Delegate.Remove.
				do
				{
					oldHandler = _propertyChanged;
					newHandler = (PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);
				} while (Interlocked.CompareExchange(ref _propertyChanged, newHandler, oldHandler) != oldHandler);
			}
		}

		#endregion

		#region Public Getters

		/// <summary>
		/// Gets the width of the item.
		/// </summary>
		public double ItemWidth
		{
			// These getters read through Owner on every call, so they reflect changes on the owner
			// without any caching here.
			get { return Owner.ItemWidth; }
		}

		/// <summary>
		/// Gets the height of the item.
		/// </summary>
		public double ItemHeight
		{
			get { return Owner.ItemHeight; }
		}

		/// <summary>
		/// Gets the padding.
		/// </summary>
		public Thickness Padding
		{
			get { return Owner.Padding; }
		}

		/// <summary>
		/// Gets the orientation.
		/// </summary>
		public Orientation Orientation
		{
			get { return Owner.Orientation; }
		}

		/// <summary>
		/// Gets the viewport gap.
		/// </summary>
		public double ViewportGap
		{
			get { return Owner.ViewportGap; }
		}

		/// <summary>
		/// Gets the viewport preview gap.
		/// </summary>
		public double ViewportPreviewGap
		{
			get { return Owner.ViewportPreviewGap; }
		}

		/// <summary>
		/// Gets the scroll viewer.
		/// </summary>
		/// <value>
		/// The scroll viewer.
		/// </value>
		protected ScrollViewer ScrollViewer
		{
			// Null while the panel has no owner.
			get { return Owner != null ? Owner.ScrollViewer : null; }
		}

		#endregion

		#region Internal Fields

		internal ListViewerViewport PanelState
		{
			get { return _padder; }
		}

		#endregion

		#region Protected Getters

		/// <summary>
		/// Gets the measure size.
		/// </summary>
		protected virtual Size MeasureSize
		{
			get
			{
				// NaN (auto) item sizes become infinity so children are measured to their content;
				// later code tests IsInfinity to pick measured over fixed sizes. Example:
				// ItemWidth NaN and ItemHeight 40 give (∞, 40).
				return new Size(double.IsNaN(ItemWidth) ? double.PositiveInfinity : ItemWidth, double.IsNaN(ItemHeight) ? double.PositiveInfinity : ItemHeight);
			}
		}

		#endregion

		#region Internal Getters

		internal Size SampleItemSize
		{
			get
			{
				// After the first successful sample the cached size is returned without touching
				// the generator.
				if (_minSize.HasValue)
					return _minSize.Value;

				if (Owner.Items.Count > 0)
				{
					UIElementCollection children = this.Children;
					var generator = this.ItemContainerGenerator;
					var position = generator.GeneratorPositionFromIndex(0);
					bool newlyRealized;
					// allowStartAtRealizedItem lets the generator hand back item 0's existing
					// container instead of failing when it is already realized.
					using (generator.StartAt(position, GeneratorDirection.Forward, allowStartAtRealizedItem: true))
					{
						var child = generator.GenerateNext(out newlyRealized) as C1ListViewerItem;
						if (child != null)
						{
							// The sample is measured in the Full state, and the container stays in
							// Children, so sampling also realizes item 0.
							child.State = C1ListBoxItemState.Full;
							if (!this.Children.Contains(child))
							{
								this.AddInternalChild(child);
							}
							generator.PrepareItemContainer(child);
							AfterItemPrepared(child);
							child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
							_minSize = child.DesiredSize;
							return _minSize.Value;
						}
					}
				}
				// Reached when there are no items or the container is not a C1ListViewerItem;
				// callers treat a zero length as unknown.
				return default(Size);
			}
		}

		internal AggregatingTable<double, DoubleSumAggregator> ItemLengths
		{
			get
			{
				if (_table == null)
				{
					double itemLength;
					// Every entry starts with the same estimate: the fixed item length if one is
					// set, otherwise the sampled first item's length; AfterItemMeasure later
					// replaces entries with measured values. Example: ItemHeight NaN, sampled
					// height 30 and 100 items give 100 entries of 30, total 3000.
					if (Orientation == Orientation.Vertical)
						itemLength = double.IsInfinity(MeasureSize.Height) ? SampleItemSize.Height : MeasureSize.Height;
					else
						itemLength = double.IsInfinity(MeasureSize.Width) ? SampleItemSize.Width : MeasureSize.Width;

					var longitudinalSizes = new double[Owner.Items.Count];
					for (int i = 0; i < longitudinalSizes.Length; i++)
						longitudinalSizes[i] = itemLength;

					_table = new AggregatingTable<double, DoubleSumAggregator>(longitudinalSizes);
				}
				return _table;
			}
		}

		internal double CrossExtent
		{
			get { return _extent; }
			set
			{
				_extent = value;
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Gets the actual zoom value.
		/// </summary>
		public double ActualZoom
		{
			get { return _zoom; }
		}

		private double _MinZoom
		{
			get { return Owner.ActualMinZoom; }
		}

		private double _MaxZoom
		{
			get { return Owner.ActualMaxZoom; }
		}

		/// <summary>
		/// Refreshes this instance.
		/// </summary>
		public void Refresh()
		{
			// Clears caches first, then removes every container from the end backwards so removals
			// do not shift the indexes still to be visited, detaching the shared scale from each
			// before the generator drops all of them.
			ResetLayout();

			try
			{
				if (ItemContainerGenerator != null)
				{
					for (int index = Children.Count - 1; index >= 0; index--)
					{
						var listBoxItem = Children[index] as C1ListViewerItem;
						BeforeItemRecycled(listBoxItem);
						RemoveInternalChildRange(index, 1);
					}
					ItemContainerGenerator.RemoveAll();
				}
			}
			catch
			{
			}
		}

		internal void ResetLayout()
		{
			_table = null;
			// -1 marks the index ranges as not computed.
			_padder.LastRow = -1;
			_padder.LastColumn = -1;
			_padder.FirstRow = -1;
			_padder.FirstColumn = -1;
			_padder.Viewport = Rect.Empty;
			_minSize = null;
			_extent = 0d;
			ClearFitZoomCache();
			ClearOneItemZoomCache();
			// Schedules a new measure pass, which rebuilds the table and zoom caches on demand.
			this.InvalidateMeasure();
		}

		/// <summary>
		/// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.Controls.Panel"/> derived class.
		/// </summary>
		/// <param name="availableSize">The available size that parent elements can give to the child elements.</param>
		/// <returns>The size that this element determines it needs during layout, based on its calculations of child element sizes.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Without an owner there is nothing to lay out.
			if (Owner == null)
				return default(Size);

#pragma warning disable 219 // disable warning CS0219: variable is assigned but its value is never used
			var container = Owner.Panel;
			// While the owner reports zooming, nothing is realized or recycled; only unmapped
			// containers are pruned and the extent is returned.
			if (!Owner.IsZooming)
			{
				// Zoom is settled before the viewport conversion below, which divides by it.
				_UpdateZoom();

				_padder.Viewport = Rect.Empty;
				if (ScrollViewer != null)
					_padder.Viewport = ConvertToAbsoluteCoordinates(GetViewport());

				// An empty or zero-sized viewport skips realization entirely.
				if (!_padder.Viewport.IsEmpty && _padder.Viewport.Width > 0 && _padder.Viewport.Height > 0)
				{
					bool isScrolling = Owner.IsScrolling;
					bool refreshWhileScrolling = Owner.RefreshWhileScrolling;

					_RefreshOwner();

					int first, last, preview0, preview1;

					// Two bands around the viewport: the first uses ViewportGap, the second
					// ViewportPreviewGap, each a fraction of the viewport length added at both
					// ends (see _DoOverScan).
					GetVisibleIndexRange(_DoOverScan(_padder.Viewport, ViewportGap), out first, out last);
					GetVisibleIndexRange(_DoOverScan(_padder.Viewport, ViewportPreviewGap), out preview0, out preview1);

					// The ViewportGap range goes into LastRow/LastColumn and the
					// ViewportPreviewGap range into FirstRow/FirstColumn; the latter is the band
					// that RecycleContainers keeps and this loop realizes.
					_padder.LastRow = first;
					_padder.LastColumn = last;
					_padder.FirstRow = preview0;
					_padder.FirstColumn = preview1;

					// Recycling runs before generation so containers outside the band are returned
					// to the generator and can be reused below.
					RecycleContainers();

					GeneratorPosition start = this.ItemContainerGenerator.GeneratorPositionFromIndex(preview0);

					using (ItemContainerGenerator.StartAt(start, GeneratorDirection.Forward, true))
					{
						// The range is clamped to 0..Count-1, so an index of -1 from GetIndexAt is
						// skipped.
						for (int index = Math.Max(0, preview0); index <= Math.Min(Owner.Items.Count - 1, preview1); index++)
						{
							bool newlyRealized;

							var child = ItemContainerGenerator.GenerateNext(out newlyRealized) as FrameworkElement;
							if (child != null)
							{
								var containerItem = child as C1ListViewerItem;
                                // Must run before Measure below because it may change the width
                                // constraint passed there.
                                UpdateItemWidth(containerItem, index);

								// Containers with suppressed visual state are still measured and
								// sized, but are not added or prepared here.
								if (!containerItem.VisualStateSuppressed)
								{
									bool added = !this.Children.Contains(child);
									if (added)
									{
										AddInternalChild(child);
									}
									// Only new or newly added containers are prepared; a reused
									// container that was already hosted keeps its earlier
									// preparation.
									if (newlyRealized || added)
									{
										this.ItemContainerGenerator.PrepareItemContainer(child);
										AfterItemPrepared(containerItem);
									}
								}

								// True for items inside the ViewportGap band.
								bool caching = index >= first && index <= last;
								// While scrolling without RefreshWhileScrolling, items outside
								// that band are only demoted to Preview and none are promoted to
								// Full; otherwise items get Full inside the band and Preview
								// outside, assigned only when different.
								if (!(refreshWhileScrolling || !isScrolling))
								{
									if (!caching)
									{
										containerItem.State = C1ListBoxItemState.Preview;
									}
								}
								else
								{
									var state = caching ? C1ListBoxItemState.Full : C1ListBoxItemState.Preview;
									if (state != containerItem.State)
										containerItem.State = state;
								}
								// Width is limited by the value UpdateItemWidth last set, height
								// by MeasureSize.Height.
								child.Measure(new Size(_auto_item_length, MeasureSize.Height));
								// Records the measured length in the table and may widen
								// CrossExtent.
								AfterItemMeasure(index, child);
							}
						}
					}
				}
			}

			// Runs on every pass, including while zooming, so containers the generator no longer
			// maps never reach ArrangeOverride.
			RemoveContainersWithWrongIndex();
			// The extent is built in absolute units and scaled to layout units. Example: content
			// 400×3000 with padding 10 on every side at zoom 0.5 gives 210×1510.
			return ConvertToLayoutCoordinates(CalculateExtentSize());
        }

        internal virtual void UpdateItemWidth(C1ListViewerItem containerItem, int index)
        {
            C1ListViewer owner = Owner;
            ScrollViewer scrollViewer = owner != null ? owner.ScrollViewer : null;
            // When horizontal scrolling is possible on the owner or its scroll viewer (Visible or
            // Auto), the width constraint is left unchanged.
            if ((owner != null && (owner.HorizontalScrollBarVisibility == ScrollBarVisibility.Visible || owner.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto))
                || (scrollViewer != null && (scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Visible || scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto)))
            {
                return;
            }

            // A fixed ItemWidth is used as the constraint directly.
            if (!double.IsNaN(Owner.ItemWidth))
            {
                _auto_item_length = ItemWidth;
                return;
            }

            // GetItemPosition returns render coordinates; with zoom enabled they are divided back
            // to absolute units so they compare with the absolute viewport.
            var position = GetItemPosition(index);
            double top = position.Top;
            double bottom = position.Bottom;
            double height = position.Height;

            if (Owner.ZoomMode == ZoomMode.Enabled)
            {
                top = ConvertToAbsoluteCoordinates(top);
                bottom = ConvertToAbsoluteCoordinates(bottom);
                height = ConvertToAbsoluteCoordinates(height);
            }

            // Items more than one item length outside the viewport leave the constraint unchanged.
            if (top < PanelState.Viewport.Top - height || bottom > PanelState.Viewport.Bottom + height)
            {
                return;
            }

            var rect = GetViewport();
            // Otherwise the constraint is the viewport width minus panel padding and the item's
            // margins, floored at 0. Example: viewport 478, padding 10+10, margin 5+5 gives 448.
            _auto_item_length = Math.Max(0, rect.Width - this.Padding.Left - this.Padding.Right - containerItem.Margin.Left - containerItem.Margin.Right);
        }

        /// <summary>
        /// Gets the viewport.
        /// </summary>
        /// <returns></returns>
        protected internal Rect GetViewport()
		{
			// Requires ScrollViewer to be set; the rectangle is in the scroll viewer's own
			// (layout) units.
			double width = ScrollViewer.ActualWidth;
			double height = ScrollViewer.ActualHeight;
			double offsetX = ScrollViewer.HorizontalOffset;
			double offsetY = ScrollViewer.VerticalOffset;

			// The cross dimension loses SCROLLBAR_SIZE, never going below 0. Example: vertical
			// with ActualWidth 300 gives width 278.
			if (Orientation == Orientation.Vertical)
				width = Math.Max(0, width - SCROLLBAR_SIZE);
			else
				height = Math.Max(0, height - SCROLLBAR_SIZE);

			return new Rect(offsetX, offsetY, width, height);
		}

		private void _RefreshOwner()
		{
			// Only in design mode, the table is rebuilt when its entry count no longer matches the
			// item count.
			if (PlatformIndependent.IsInDesignMode(this))
			{
				if (ItemLengths.Count != Owner.Items.Count)
				{
					_table = null;
					// Reading the property after nulling the field forces the rebuild.
					var force = ItemLengths;
				}
			}
		}

		/// <summary>
		/// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.Controls.Panel"/> derived class.
		/// </summary>
		/// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
		/// <returns>The actual size that is used after the element is arranged in layout.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			var viewport = GetViewport();
			double longitudinal, transverse, itemLength;
			// itemLength is the cross-axis room inside the padding in absolute units; longitudinal
			// and transverse start at the padding origin in layout units.
			if (Orientation == Orientation.Vertical)
			{
				itemLength = CrossExtent - (Padding.Left + Padding.Right);
				longitudinal = ConvertToLayoutCoordinates(Padding.Top);
				transverse = ConvertToLayoutCoordinates(Padding.Left);

				double rightMargin = ConvertToLayoutCoordinates(Padding.Right);
				// Content narrower than the viewport is centered horizontally. Example: viewport
				// 500, CrossExtent 200 at zoom 1, padding 10 and 10: 10 + (500 - 200 - 10 - 10) /
				// 2 = 150.
				transverse += Math.Max(0, (viewport.Width - ConvertToLayoutCoordinates(CrossExtent) - transverse - rightMargin) / 2d);
			}
			else
			{
				itemLength = CrossExtent - (Padding.Top + Padding.Bottom);
				longitudinal = ConvertToLayoutCoordinates(Padding.Top);
				transverse = ConvertToLayoutCoordinates(Padding.Left);
				// Horizontal layout centers by adding half of the viewport height left over after
				// CrossExtent.
				longitudinal += Math.Max(0, (viewport.Height - ConvertToLayoutCoordinates(CrossExtent)) / 2d);
			}

			foreach (FrameworkElement child in this.Children)
			{
				// Each child's offset along the stacking axis comes from the table via its
				// generator index, scaled to layout units.
				int index = this.GeneratorForPanel.IndexFromContainer(child);
				double childLongitudinal = ConvertToLayoutCoordinates(ItemLengths.FindByIndex(index).Offset);

				Rect rect;
				if (Orientation == Orientation.Vertical)
				{
					var childAlignment = child.HorizontalAlignment;

					// Cross size is the fixed ItemWidth, or else the larger of the desired width
					// and CrossExtent when the child stretches.
					double childLength = double.IsInfinity(MeasureSize.Width) ?
						Math.Max(child.DesiredSize.Width, childAlignment == HorizontalAlignment.Stretch ? CrossExtent : 0) : MeasureSize.Width;
					double childTransverse = ItemLengths.GetLength(index);
					// Leftover cross space decides Center and Right alignment; Left and Stretch
					// get no offset.
					double extraLength = ConvertToLayoutCoordinates(Math.Max(0, itemLength - childLength));
					double childTransverseOffset = 0;
					switch (childAlignment)
					{
						case HorizontalAlignment.Center:
							childTransverseOffset = extraLength / 2;
							break;
						case HorizontalAlignment.Right:
							childTransverseOffset = extraLength;
							break;
					}
					// The position is in layout units but the size is in absolute units, because
					// the shared ScaleTransform, centered at 0,0, enlarges the child's rendering
					// from its arranged top-left by the zoom.
					rect = new Rect(transverse + childTransverseOffset, longitudinal + childLongitudinal, childLength + child.Margin.Left + child.Margin.Right, childTransverse);
					child.Arrange(rect);
				}
				else
				{
					var childAlignment = child.VerticalAlignment;
					double childLength = ItemLengths.GetLength(index);
					// Mirror of the vertical branch with axes swapped: fixed ItemHeight, or else
					// desired height widened to CrossExtent when stretching.
					double childTransverse = double.IsInfinity(MeasureSize.Height) ?
						Math.Max(child.DesiredSize.Height, childAlignment == VerticalAlignment.Stretch ? CrossExtent : 0) : MeasureSize.Height;
					double extraLength = ConvertToLayoutCoordinates(Math.Max(0, itemLength - childTransverse));
					double childTransverseOffset = 0;
					switch (childAlignment)
					{
						case VerticalAlignment.Center:
							childTransverseOffset = extraLength / 2;
							break;
						case VerticalAlignment.Bottom:
							childTransverseOffset = extraLength;
							break;
					}
					rect = new Rect(transverse + childLongitudinal, longitudinal + childTransverseOffset, childLength, childTransverse);
					child.Arrange(rect);
				}
			}

			// Arrange is where more items are requested, once the scroll position is known.
			LoadMoreItemsAsync();

			return finalSize;
		}

        /// <summary>
        /// Clears the children.
        /// </summary>
        protected override void OnClearChildren()
        {
            // Clearing the children discards every container and all cached layout.
            this.Refresh();
        }

		/// <summary>
		/// Called when [items changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="System.Windows.Controls.Primitives.ItemsChangedEventArgs"/> instance containing the event data.</param>
		protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
		{
			// Add and Remove discard the table so it is rebuilt with the new count from the
			// estimate, losing measured lengths; Replace and Move keep it; Reset does a full
			// Refresh.
			switch (args.Action)
			{
				case NotifyCollectionChangedAction.Add:
					_table = null;
					break;
				case NotifyCollectionChangedAction.Remove:
					_table = null;
					break;
				case NotifyCollectionChangedAction.Replace:
					var removedCount = args.ItemUICount;
					break;
				case NotifyCollectionChangedAction.Move:
					break;
				case NotifyCollectionChangedAction.Reset:
					this.Refresh();
					break;
			}
		}

		/// <summary>
		/// Called when [item prepared].
		/// </summary>
		/// <param name="listBoxItem">The list box item.</param>
		protected virtual void AfterItemPrepared(C1ListViewerItem listBoxItem)
		{
			// Attaches the shared zoom transform; BeforeItemRecycled detaches it again.
			listBoxItem.RenderTransform = _scale;
		}

		/// <summary>
		/// Called when [item recycled].
		/// </summary>
		/// <param name="listBoxItem">The list box item.</param>
		protected virtual void BeforeItemRecycled(C1ListViewerItem listBoxItem)
		{
			// Recycled containers leave without the zoom transform, and prepared ones get it back
			// in AfterItemPrepared.
			listBoxItem.RenderTransform = null;
		}

		/// <summary>
		/// Called when [item measure override].
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="child">The child.</param>
		protected virtual void AfterItemMeasure(int index, FrameworkElement child)
		{
			// Fixed item sizes take precedence over the measured size.
			var size = child.DesiredSize;
			double width = double.IsInfinity(MeasureSize.Width) ? size.Width : MeasureSize.Width;
			double height = double.IsInfinity(MeasureSize.Height) ? size.Height : MeasureSize.Height;

			double newExtent;
			if (Orientation == Orientation.Vertical)
			{
				ItemLengths.Update(index, height);
				if (double.IsInfinity(MeasureSize.Width) && child.HorizontalAlignment == HorizontalAlignment.Stretch)
				{
					// A stretching child counts as at least the viewport width inside the padding.
					width = Math.Max(width, GetViewport().Width - (Padding.Left + Padding.Right));
				}
				newExtent = Math.Max(CrossExtent, width);
			}
			else
			{
				ItemLengths.Update(index, width);
				if (double.IsInfinity(MeasureSize.Height) && child.VerticalAlignment == VerticalAlignment.Stretch)
				{
					height = Math.Max(height, GetViewport().Height - (Padding.Top + Padding.Bottom));
				}
				newExtent = Math.Max(CrossExtent, height);
			}
			// CrossExtent only grows; when it does, the fill zoom is dropped because it is derived
			// from this extent. Example: extent 200 and a child 250 wide set it to 250.
			if (newExtent != CrossExtent)
			{
				CrossExtent = newExtent;
				ClearFitZoomCache();
			}
		}

		/// <summary>
		/// Calculates the size of the extent.
		/// </summary>
		/// <returns></returns>
		protected virtual Size CalculateExtentSize()
		{
			// Computed in absolute units; MeasureOverride scales the result.
			Size contentSize;
			if (Orientation == Orientation.Vertical)
				contentSize = new Size(CrossExtent, ItemLengths.TotalLength());
			else
				contentSize = new Size(ItemLengths.TotalLength(), CrossExtent);

			Size result = new Size(contentSize.Width + Padding.Left + Padding.Right, contentSize.Height + Padding.Top + Padding.Bottom);

			return result;
        }

		/// <summary>
		/// Loads the more items async.
		/// </summary>
		protected void LoadMoreItemsAsync()
		{
			// Runs only when no load is pending and the items source implements
			// IC1SupportIncrementalLoading.
			if (this.Owner != null 
				&& !_isLoading
				&& this.Owner.ItemsSource is IC1SupportIncrementalLoading)
			{
				IC1SupportIncrementalLoading source = this.Owner.ItemsSource as IC1SupportIncrementalLoading;
				if (source.HasMoreItems && this.NeedsMoreItems())
				{
					try
					{
						_isLoading = true;
						// Asks for about one viewport of items; _isLoading is cleared in the
						// callback's finally, or at once if starting the request throws.
						source.BeginLoadMoreItems((uint)this.GetItemsCountInViewport(), delegate (IAsyncResult ary)
						{
							try
							{
								source.EndLoadMoreItems(ary, this.Dispatcher);

							}
							finally
							{
								_isLoading = false;
							}
						}, null);
					}
					catch
					{
						_isLoading = false;
					}
				}
			}
		}

		/// <summary>
		/// Determines whether [needs more items].
		/// </summary>
		/// <returns></returns>
		protected virtual bool NeedsMoreItems()
		{
			if (this.ScrollViewer != null)
			{
				if (this.Orientation == Orientation.Vertical)
				{
					// True when the offset is within one viewport of the end. Example: extent 3000
					// and viewport 500 need offset 2000 or more.
					return ScrollViewer.ExtentHeight - (ScrollViewer.ViewportHeight * 2) <= ScrollViewer.VerticalOffset;
				}
				else
				{
					return ScrollViewer.ExtentWidth - (ScrollViewer.ViewportWidth * 2) <= ScrollViewer.HorizontalOffset;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the items count in viewport.
		/// </summary>
		/// <returns></returns>
		protected virtual int GetItemsCountInViewport()
		{
			if (this.Orientation == Orientation.Vertical)
			{
				if (SampleItemSize.Height > 0)
				{
					// Rounded up. Example: 500 / 30 = 16.67 gives 17; a zero sampled length falls
					// through to 10.
					return (int)Math.Ceiling(this.ScrollViewer.ViewportHeight / (SampleItemSize.Height));
				}
			}
			else
			{
				if (SampleItemSize.Width > 0)
				{
					return (int)Math.Ceiling(this.ScrollViewer.ViewportWidth / (SampleItemSize.Width));
				}
			}

			return 10;
		}
		#endregion

		#region Coordinate Systems

		/// <summary>
		/// Converts to render coordinates.
		/// </summary>
		/// <param name="size">The size.</param>
		/// <returns></returns>
		protected internal Size ConvertToRenderCoordinates(Size size)
		{
			return new Size(ConvertToRenderCoordinates(size.Width), ConvertToRenderCoordinates(size.Height));
		}

		/// <summary>
		/// Converts to render coordinates.
		/// </summary>
		/// <param name="size">The size.</param>
		/// <returns></returns>
		protected internal Point ConvertToRenderCoordinates(Point size)
		{
			return new Point(ConvertToRenderCoordinates(size.X), ConvertToRenderCoordinates(size.Y));
		}

		/// <summary>
		/// Converts to render coordinates.
		/// </summary>
		/// <param name="rect">The rect.</param>
		/// <returns></returns>
		protected internal Rect ConvertToRenderCoordinates(Rect rect)
		{
			return new Rect(ConvertToRenderCoordinates(rect.X), ConvertToRenderCoordinates(rect.Y), ConvertToRenderCoordinates(rect.Width), ConvertToRenderCoordinates(rect.Height));
		}

		/// <summary>
		/// Converts to render coordinates.
		/// </summary>
		/// <param name="length">The length.</param>
		/// <returns></returns>
		protected internal virtual double ConvertToRenderCoordinates(double length)
		{
			// Render and layout units are absolute lengths times the zoom.
			return length * ActualZoom;
		}

		/// <summary>
		/// Converts to layout coordinates.
		/// </summary>
		/// <param name="size">The size.</param>
		/// <returns></returns>
		protected internal Size ConvertToLayoutCoordinates(Size size)
		{
			return new Size(ConvertToLayoutCoordinates(size.Width), ConvertToLayoutCoordinates(size.Height));
		}

		/// <summary>
		/// Converts to layout coordinates.
		/// </summary>
		/// <param name="size">The size.</param>
		/// <returns></returns>
		protected internal Point ConvertToLayoutCoordinates(Point size)
		{
			return new Point(ConvertToLayoutCoordinates(size.X), ConvertToLayoutCoordinates(size.Y));
		}

		/// <summary>
		/// Converts to layout coordinates.
		/// </summary>
		/// <param name="length">The length.</param>
		/// <returns></returns>
		protected internal double ConvertToLayoutCoordinates(double length)
		{
			// Layout coordinates are the same as render coordinates.
			return ConvertToRenderCoordinates(length);
		}

		/// <summary>
		/// Converts from layout coordinates.
		/// </summary>
		/// <param name="size">The size.</param>
		/// <returns></returns>
		protected internal Size ConvertFromLayoutCoordinates(Size size)
		{
			return new Size(ConvertFromLayoutCoordinates(size.Width), ConvertFromLayoutCoordinates(size.Height));
		}

		/// <summary>
		/// Converts from layout coordinates.
		/// </summary>
		/// <param name="length">The length.</param>
		/// <returns></returns>
		protected internal double ConvertFromLayoutCoordinates(double length)
		{
			// Layout to absolute is the inverse, a division by the zoom.
			return ConvertToAbsoluteCoordinates(length);
		}

		/// <summary>
		/// Converts to absolute coordinates.
		/// </summary>
		/// <param name="size">The size.</param>
		/// <returns></returns>
		protected internal Size ConvertToAbsoluteCoordinates(Size size)
		{
			return new Size(ConvertToAbsoluteCoordinates(size.Width), ConvertToAbsoluteCoordinates(size.Height));
		}

		/// <summary>
		/// Converts to absolute coordinates.
		/// </summary>
		/// <param name="area">The area.</param>
		/// <returns></returns>
		protected internal Rect ConvertToAbsoluteCoordinates(Rect area)
		{
			return new Rect(ConvertToAbsoluteCoordinates(area.X), ConvertToAbsoluteCoordinates(area.Y), ConvertToAbsoluteCoordinates(area.Width), ConvertToAbsoluteCoordinates(area.Height));
		}

		/// <summary>
		/// Converts to absolute coordinates.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <returns></returns>
		protected internal Point ConvertToAbsoluteCoordinates(Point point)
		{
			return new Point(ConvertToAbsoluteCoordinates(point.X), ConvertToAbsoluteCoordinates(point.Y));
		}

		/// <summary>
		/// Converts to absolute coordinates.
		/// </summary>
		/// <param name="length">The length.</param>
		/// <returns></returns>
		protected internal virtual double ConvertToAbsoluteCoordinates(double length)
		{
			// Example: at zoom 2 a layout length of 100 is 50 in absolute units.
			return length / ActualZoom;
		}


		#endregion

		#region Implementation

		private void _UpdateZoom()
		{
			double zoom = 1;
			// A fixed zoom is clamped to the owner's min and max; the other modes use cached
			// computed zooms that are clamped when read.
			if (Zoom.IsFixed)
			{
				zoom = Math.Max(_MinZoom, Math.Min(_MaxZoom, Zoom.Value));
			}
			else if (Zoom.IsOneItem)
			{
				zoom = OneItemZoom;
			}
			else
			{
				zoom = FitZoom;
			}
			// Only a real change updates the shared transform, requests a new measure and raises
			// ActualZoom.
			if (_zoom != zoom)
			{
				_zoom = zoom;
				_scale.ScaleX = _zoom;
				_scale.ScaleY = _zoom;
				_scale.CenterX = 0;
				_scale.CenterY = 0;
				this.InvalidateMeasure();
				RaisePropertyChanged("ActualZoom");
			}
		}

		internal double FitZoom
		{
			get
			{
				if (!_maxZoom.HasValue)
					_maxZoom = _GetMaxZoomToFill();

				// When no fill zoom can be computed, 1 is used and clamped; the null stays cached,
				// so the next read tries again.
				return Math.Max(_MinZoom, Math.Min(_MaxZoom, _maxZoom.GetValueOrDefault(1)));
			}
		}

		internal double OneItemZoom
		{
			get
			{
				if (!_minZoom.HasValue)
					_minZoom = _GetMaxZoomToFitOneItemPerEachRow();

				// Same fallback to 1 and retry on the next read as FitZoom.
				return Math.Max(_MinZoom, Math.Min(_MaxZoom, _minZoom.GetValueOrDefault(1)));
			}
		}

		internal void ClearFitZoomCache()
		{
			_maxZoom = null;
		}

		internal void ClearOneItemZoomCache()
		{
			_minZoom = null;
		}

		private double? _GetMaxZoomToFill()
		{
			double itemThickness = 0;

			// Thickness is the measured CrossExtent when known, else the fixed cross size, else
			// the sampled first item.
			if (_extent > 0)
			{
				itemThickness = _extent;
			}
			else if (Orientation == Orientation.Vertical)
			{
				if (double.IsNaN(ItemWidth) || double.IsInfinity(ItemWidth))
				{
					itemThickness = SampleItemSize.Width;
				}
				else
				{
					itemThickness = ItemWidth;
				}
			}
			else
			{
				if (double.IsNaN(ItemHeight) || double.IsInfinity(ItemHeight))
				{
					itemThickness = SampleItemSize.Height;
				}
				else
				{
					itemThickness = ItemHeight;
				}
			}

			if (itemThickness > 0 && this.ScrollViewer != null)
			{
				if (Orientation == Orientation.Vertical)
				{
					// Zoom that makes padding plus thickness fill the viewport's cross dimension.
					// Example: viewport width 478, extent 219, padding 10+10 gives 478 / 239 = 2.
					double result = GetViewport().Width;
					if (result > 0)
						return result / (itemThickness + Padding.Left + Padding.Right);
				}
				else
				{
					double result = GetViewport().Height;
					if (result > 0)
						return result / (itemThickness + Padding.Top + Padding.Bottom);
				}
			}

			// Null when no thickness, no scroll viewer or no viewport size.
			return null;
		}

		private double? _GetMaxZoomToFitOneItemPerEachRow()
		{
			// Uses the item length along the stacking axis: fixed if set, else the sampled first
			// item.
			double itemLength = 0;

			if (Orientation == Orientation.Vertical)
			{
				if (double.IsNaN(ItemHeight) || double.IsInfinity(ItemHeight))
				{
					itemLength = SampleItemSize.Height;
				}
				else
				{
					itemLength = ItemHeight;
				}
			}
			else
			{
				if (double.IsNaN(ItemWidth) || double.IsInfinity(ItemWidth))
				{
					itemLength = SampleItemSize.Width;
				}
				else
				{
					itemLength = ItemWidth;
				}
			}

			if (itemLength > 0 && this.ScrollViewer != null)
			{
				if (Orientation == Orientation.Vertical)
				{
					// Divides the scroll viewer's full actual length, with no scrollbar or padding
					// subtracted. Example: height 600 and item 150 give 4.
					double result = this.ScrollViewer.ActualHeight;
					if (result > 0)
						return result / itemLength;
				}
				else
				{
					double result = this.ScrollViewer.ActualWidth;
					if (result > 0)
						return result / itemLength;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the index at the point.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <returns></returns>
		public virtual int GetIndexAt(Point point)
		{
			// The point is in absolute units; -1 means there are no items.
			int itemCount = Owner.Items.Count;
			if (itemCount > 0)
			{
				if (Orientation == Orientation.Vertical)
				{
					// Leading padding is subtracted before the table lookup, and the result is
					// clamped so points before the first or past the last item map to the end
					// items.
					return Math.Max(0, Math.Min(itemCount - 1, ItemLengths.FindByLength(point.Y - Padding.Top).Index));
				}
				else
				{
					return Math.Max(0, Math.Min(itemCount - 1, ItemLengths.FindByLength(point.X - Padding.Left).Index));
				}
			}
			return -1;
		}

		/// <summary>
		/// Only the stacking-axis coordinate of each corner matters to GetIndexAt.
		/// </summary>
		internal void GetVisibleIndexRange(Rect a, out int first, out int last)
		{
			first = GetIndexAt(new Point(a.Left, a.Top));
			last = GetIndexAt(new Point(a.Right, a.Bottom));
		}

		private void RecycleContainers()
		{
			// Walks backwards so removals do not shift children still to be visited.
			for (int index = this.Children.Count - 1; index >= 0; index--)
			{
				var child = this.Children[index];
				int indexChildVM = this.GeneratorForPanel.IndexFromContainer(child);
				// Unmapped containers and those outside the FirstRow..FirstColumn band are
				// removed.
				if (indexChildVM == -1 || indexChildVM < _padder.FirstRow || indexChildVM > _padder.FirstColumn)
				{
					BeforeItemRecycled(child as C1ListViewerItem);
					GeneratorPosition pos = this.ItemContainerGenerator.GeneratorPositionFromIndex(indexChildVM);
					// A container goes back to the generator only when its position is realized;
					// it is removed from Children in either case.
					if (pos.Index >= 0)
					{
						((IRecyclingItemContainerGenerator)this.GeneratorForPanel).Recycle(pos, 1);
					}
					RemoveInternalChildRange(index, 1);
				}
			}
		}

		private void RemoveContainersWithWrongIndex()
		{
			// Drops children the generator no longer maps to an item, without recycling them.
			for (int index = this.Children.Count - 1; index >= 0; index--)
			{
				var child = this.Children[index];
				int indexChildVM = this.GeneratorForPanel.IndexFromContainer(child);
				if (indexChildVM == -1)
				{
					RemoveInternalChildRange(index, 1);
				}
			}
		}

		private Rect _DoOverScan(Rect a, double deviation)
		{
			double top;
			double bottom;
			if (Orientation == Orientation.Vertical)
			{
				// Extends only along the stacking axis, by deviation times the viewport length at
				// each end. Example: top 300, height 200, deviation 0.5 gives 200..600.
				top = (a.Top - a.Height * deviation);
				bottom = (a.Bottom + a.Height * deviation);
				return new Rect(new Point(a.Left, top), new Point(a.Right, bottom));
			}
			else
			{
				double left = (a.Left - a.Width * deviation);
				double right = (a.Right + a.Width * deviation);
				return new Rect(new Point(left, a.Top), new Point(right, a.Bottom));
			}
		}

		internal Size GetChildrenDesiredSize()
		{
			// Width and height maxima are taken independently over realized children, so they may
			// come from different children; with no children the result is 0×0.
			double maxHeght = 0;
			double maxWidth = 0;
			foreach (UIElement child in this.Children)
			{
				maxWidth = Math.Max(maxWidth, child.DesiredSize.Width);
				maxHeght = Math.Max(maxHeght, child.DesiredSize.Height);
			}
			return new Size(maxWidth, maxHeght);
		}

		/// <summary>
		/// Gets the item position at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns></returns>
		/// <exception cref="System.IndexOutOfRangeException"></exception>
		public virtual Rect GetItemPosition(int index)
		{
			// Out-of-range indexes throw instead of being clamped.
			if (index < 0 || index >= Owner.Items.Count)
				throw new IndexOutOfRangeException();

			// Offset and length come from the table in absolute units; the rectangle spans the
			// whole CrossExtent and is scaled to render units.
			double childL = ItemLengths.FindByIndex(index).Offset;
			double childT = ItemLengths.GetLength(index);

			if (Orientation == Orientation.Vertical)
			{
				return new Rect(ConvertToRenderCoordinates(Padding.Left), ConvertToRenderCoordinates(Padding.Top + childL), ConvertToRenderCoordinates(CrossExtent), ConvertToRenderCoordinates(childT));
			}
			else
			{
				return new Rect(ConvertToRenderCoordinates(Padding.Left + childL), ConvertToRenderCoordinates(Padding.Top), ConvertToRenderCoordinates(childT), ConvertToRenderCoordinates(CrossExtent));
			}
		}

		/// <summary>
		/// Raised when a property changes.
		/// </summary>
		/// <param name="propertyName"></param>
		protected void RaisePropertyChanged(string propertyName)
		{
			if (_propertyChanged != null)
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
    }
}

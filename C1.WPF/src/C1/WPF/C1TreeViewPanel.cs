using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
	/// <summary>
	/// Represents the panel which is used for arranging the items in the <see cref="C1TreeView"/> control. 
	/// </summary>
	public class C1TreeViewPanel : VirtualizingPanel
	{
		#region Feilds

		private ItemContainerGenerator _itemContainerGenerator;
		private ItemsControl _owner;
		private ViewportState _arrangeInfo;
		private Size? _maxMeasureSize;
		private AggregatingTable<double, DoubleSumAggregator> _aggregator;
		private const double ViewportFactor = 1d;
		private bool _updatable;
		private int _bringIndex;
		private int _realizionIndex;
		private int _realizionIndexFirst;
		private int _realizationIndexLast;
		private DisplayState _bringIntoViewType;

		private double _extentWidth;

		#endregion Feilds

		/// <summary>
		/// Initializes a new instance of the <see cref="C1TreeViewPanel"/> class.
		/// </summary>
		public C1TreeViewPanel()
		{
			_arrangeInfo = new ViewportState(this);
		}

		/// <summary>
		/// Gets the owner <see cref="ItemsControl"/> object of the panel.
		/// </summary>
		public ItemsControl Owner
		{
			get
			{
				if (_owner == null)
				{
					_owner = ItemsControl.GetItemsOwner(this);
				}
				return _owner;
			}
		}

		/// <summary>
		/// Gets the owner <see cref="C1TreeView"/> object of the panel.
		/// </summary>
		public C1TreeView TreeView
		{
			get
			{
				if (_owner == null)
					return null;

				var treeViewItem = _owner as C1TreeViewItem;
				return treeViewItem == null ? _owner as C1TreeView : treeViewItem.TreeView;

			}
		}

		/// <summary>
		/// Gets the padding of the panel.
		/// </summary>
		public Thickness Padding
		{
			get
			{
				return Owner.Padding;
			}
		}

		/// <summary>
		/// Gets or sets the width of the panel's extent.
		/// </summary>
		internal double ExtentWidth
		{
			get
			{
				return _extentWidth;
			}
			set
			{
				_extentWidth = value;

			}
		}
		/// <summary>
		/// Gets the heights of the items in the panel.
		/// </summary>
		internal double[] ItemHeights
		{
			get
			{
				return _heights;
			}
		}

		/// <summary>
		/// Gets or sets the type of the bring into view operation.
		/// </summary>
		internal DisplayState ScrollMode
		{
			get
			{
				return _bringIntoViewType;
			}
			set
			{
				_bringIntoViewType = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a bring into view operation is active.
		/// </summary>
		internal bool IsBringIntoViewActive
		{
			get
			{
				return _updatable;
			}
			set
			{
				_updatable = value;
			}
		}
		private double[] _heights;

		/// <summary>
		/// Builds the height list once, one default row height per item; it stays null while no
		/// default size can be measured, and MeasureOverride then returns an empty size.
		/// </summary>
		private void _InitializeHeights()
		{
			if (_heights == null)
			{
				double height;


				if (this.DefaultItemSize.HasValue)
				{
					height = this.DefaultItemSize.Value.Height;

					_heights = new double[Owner.Items.Count];
					for (var i = 0; i < _heights.Length; i++)
					{
						_heights[i] = height;
					}
				}

			}
		}
		/// <summary>
		/// Gets a stored and aggregated information about inner items heights.
		/// </summary>
		internal AggregatingTable<double, DoubleSumAggregator> ItemExtents
		{
			// Created lazily on first read, with every item at the default row height, and dropped
			// on add, remove or Refresh so it is rebuilt at the new item count. Returns null when
			// there are no items.
			get
			{
				if (this._aggregator == null && this.Owner.Items.Count > 0)
				{
					double[] heights = new double[Owner.Items.Count];
					for (var i = 0; i < heights.Length; i++)
					{
						// Relies on DefaultItemSize having a value; with items present but no
						// container measured, Value throws.
						heights[i] = this.DefaultItemSize.Value.Height;
					}
					this._aggregator = new AggregatingTable<double, DoubleSumAggregator>(heights);
				}
				return this._aggregator;
			}
		}

		#region Private Methods
		/// <summary>
		/// Gets the default item size which is shared by the tree view.
		/// </summary>
		internal Size? DefaultItemSize
		{
			// The first measured row size is cached on the tree view, so every nested panel shares
			// one default row height, taken from whichever panel measures first.
			get
			{
				if (this.TreeView.cachedViewportSize != null)
					return this.TreeView.cachedViewportSize.Value;
				if (this.Owner.Items.Count > 0)
				{
					var children = this.Children;
					var generator = this.ItemContainerGenerator;
					var startPos = generator.GeneratorPositionFromIndex(0);
					bool isNewlyRealized;

					// Realizes item 0 only to measure it; the container stays a child until a
					// later recycle pass removes it.
					using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
					{

						var firstChild = generator.GenerateNext(out isNewlyRealized) as C1TreeViewItem;
						if (firstChild != null)
						{
							if (!this.Children.Contains(firstChild))
							{
								AddInternalChild(firstChild);
							}

							generator.PrepareItemContainer(firstChild);
							AfterItemPrepared(firstChild);
							// Measured with infinite space so the cached size is the row's natural
							// size, not one clipped by the current layout.
							firstChild.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

							var childSize = firstChild.DesiredSize;
							if (this.TreeView.cachedViewportSize == null)
								this.TreeView.cachedViewportSize = childSize;
							return this.TreeView.cachedViewportSize;

						}

					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the measured size of the first <see cref="C1TreeViewItem"/>.
		/// </summary>
		internal Size FirstItemSize
		{
			get
			{
				// Cached per panel until Refresh clears it, so later changes to the first row are
				// not picked up.
				if (this._maxMeasureSize.HasValue)
				{
					return _maxMeasureSize.Value;
				}
				if (this.Owner.Items.Count > 0)
				{
					var children = this.Children;
					var generator = this.ItemContainerGenerator;
					var startPos = generator.GeneratorPositionFromIndex(0);
					bool isNewlyRealized;

					using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
					{
						var firstChild = generator.GenerateNext(out isNewlyRealized) as C1TreeViewItem;
						if (firstChild != null)
						{
							if (!this.Children.Contains(firstChild))
							{
								AddInternalChild(firstChild);
							}

							generator.PrepareItemContainer(firstChild);
							AfterItemPrepared(firstChild);
							firstChild.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
							_maxMeasureSize = firstChild.DesiredSize;
							return _maxMeasureSize.Value;

						}

					}
				}
				return default(Size);
			}
		}

		/// <summary>
		/// Gets the scrollviewer.
		/// </summary>
		protected ScrollViewer ScrollViewer
		{
			get
			{
				if (TreeView != null)
				{
					return TreeView.ScrollViewer;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the size which is used to measure the items.
		/// </summary>
		protected virtual Size MeasureSize
		{
			get
			{
				return new Size(double.PositiveInfinity, double.PositiveInfinity);
			}
		}


		/// <summary>
		/// Gets the item container generator of the panel.
		/// </summary>
		internal ItemContainerGenerator PanelContainerGenerator
		{
			get
			{
				if (_itemContainerGenerator == null)
				{
					var children = this.Children;
					_itemContainerGenerator = ItemContainerGenerator.GetItemContainerGeneratorForPanel(this);
				}
				return _itemContainerGenerator;
			}
		}

		/// <summary>
		/// Obtains the panel of the parent presenter of the given tree view item.
		/// </summary>
		/// <param name="item">The tree view item.</param>
		private C1TreeViewPanel GetPenelOfParentPresenter(C1TreeViewItem item)
		{
			if (item == null)
				return null;
			var parent = item.ParentPresenter;
			if (parent != null)
			{
				var tree = parent as C1TreeView;
				return tree != null ? tree.Panel : (parent as C1TreeViewItem).Panel;
			}
			return null;
		}

		/// <summary>
		/// Finds the availabe parent presenter.
		/// </summary>
		/// <param name="source">The source items control.</param>
		private ItemsControl FindParentPresenter(ItemsControl source)
		{
			var treeView = source as C1TreeView;
			if (treeView != null || source == null)
			{
				return null;
			}
			return (source as C1TreeViewItem).ParentPresenter;
		}

		/// <summary>
		/// Obtains the tree view item heights for the given item, and updates them for its parent presenters.
		/// </summary>
		/// <param name="item">The tree view item.</param>
		internal void InvalidateAncestors(C1TreeViewItem item)
		{
			if (item == null)
				return;

			var index = item.Index;
			if (!item.IsExpanded && index >= 0)
			{
				var panel = GetPenelOfParentPresenter(item);

				// Change is the collapsed row's stored height minus one default row, i.e. the
				// height its children used to take. Example: stored 120, default 20, change 100.
				double change = panel.ItemExtents.GetLength(index) - panel.DefaultItemSize.Value.Height;
				panel.ItemExtents.Update(index, panel.DefaultItemSize.Value.Height);


				var parentPresenter = FindParentPresenter(item);
				while (parentPresenter != null)
				{
					if (parentPresenter is C1TreeViewItem)
					{

						panel = GetPenelOfParentPresenter(parentPresenter as C1TreeViewItem);
						var parentItem = parentPresenter as C1TreeViewItem;
						index = parentItem.Index;
						if (parentItem.IsExpanded)
							panel.ItemExtents.Update(index, panel.ItemExtents.GetLength(index) - change);
						parentPresenter = FindParentPresenter(parentPresenter as C1TreeViewItem);
					}
					else
						break;
				}
			}
			else
			{
				//item is expanded or not in the panel
				TreeView.Panel.InvalidateMeasure();
			}
		}
		/// <summary>
		/// Removes the given tree view item container from the given panel. 
		/// </summary>
		/// <param name="item">The tree view item.</param>
		/// <param name="panel">The parent panel.</param>
		private void MakeNonUpdatable(C1TreeViewItem item, C1TreeViewPanel panel)
		{
			if (item == null || panel == null)
				return;

			//update item from panel
			if (panel.Children.Contains(item))
			{
				// Clears IsCleared before removal, so the next realization prepares the container
				// again.
				this.BeforeItemRecycled(item);
				var childIndex = panel.Children.IndexOf(item);
				panel.RemoveInternalChildRange(childIndex, 1);
			}
		}

		#endregion Private Methods

		#region Overrides

		/// <summary>
		/// Called from <see cref="VirtualizingPanel"/> when an <see cref="T:System.Windows.Controls.ItemsControl"/> collection 
		/// of descendants changes.
		/// </summary>
		/// <param name="sender">The object that raised the changed event.</param>
		/// <param name="args">The <see cref="T:System.Windows.Controls.Primitives.ItemsChangedEventArgs"/> object.</param>
		protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
		{
			base.OnItemsChanged(sender, args);

			switch (args.Action)
			{
				case NotifyCollectionChangedAction.Add:
					_aggregator = null;
					break;
				case NotifyCollectionChangedAction.Remove:
					_aggregator = null;
					// On remove, realized containers may map to shifted indexes, so all are
					// dropped and realized again on the next measure.
					ResetChildren();
					break;
			}
		}

		/// <summary>
		/// Called when a new item container has been generated and the UI can now use it to represent the item.
		/// </summary>
		/// <param name="treeViewItem">The newly generated tree view item container.</param>
		protected virtual void AfterItemPrepared(C1TreeViewItem treeViewItem)
		{
			// IsCleared marks a container as added and prepared; the realize paths skip
			// AddInternalChild and PrepareItemContainer when it is already set.
			treeViewItem.IsCleared = true;
		}

		/// <summary>
		/// Called when an item container is no longer in use and is available to be recycled.
		/// </summary>
		/// <param name="treeViewItem">The recycled tree view container.</param>
		protected virtual void BeforeItemRecycled(C1TreeViewItem treeViewItem)
		{
			treeViewItem.IsCleared = false;
		}

		/// <summary>
		/// Recycles the all tree view items.
		/// </summary>
		internal void ResetChildren()
		{
			for (int i = 0; i < this.Children.Count; i++)
			{
				(this.Children[i] as C1TreeViewItem).IsCleared = false;
			}
			// Flags are cleared first; otherwise a removed container would be treated as prepared
			// and never added back.
			RemoveInternalChildRange(0, this.Children.Count);
		}

		/// <summary>
		/// Gets the height which lies above the given panel within its parent panels.
		/// </summary>
		/// <param name="panel">The panel.</param>
		/// <param name="virtualizedHeight">The virtualized height.</param>
		private void GetMeanRealizedSize(C1TreeViewPanel panel, ref double virtualizedHeight)
		{
			// Walks up the panel chain, adding for each level one header row plus the stored
			// heights of all earlier siblings, to get how far this panel starts below the top of
			// the root scroll area.
			var byItem = panel.Owner as C1TreeViewItem;
			if (byItem != null && panel != null)
			{
				C1TreeViewPanel parentPanel = null;
				if (byItem.ParentPresenter != null)
				{
					//item's header could be of other type, not necessarily a C1TreeViewItem
					if (byItem.ParentPresenter is C1TreeView)
					{
						parentPanel = (byItem.ParentPresenter as C1TreeView).Panel;
					}
					else if (byItem.ParentPresenter is C1TreeViewItem)
					{
						parentPanel = (byItem.ParentPresenter as C1TreeViewItem).Panel;
					}
					var parentItems = byItem.ParentPresenter.Items;
					var index = parentItems.IndexOf(byItem.Header);
					// Items may be data objects or the containers themselves; when the header is
					// not found, the item is looked up directly.
					if (index == -1 && parentItems.Count > 0)//item is the direct child  of the panel
					{
						index = parentItems.IndexOf(byItem);
					}

					// One default row is counted for the owner's own header, which sits above its
					// child panel.
					virtualizedHeight = virtualizedHeight + parentPanel.DefaultItemSize.Value.Height;

					if (index > 0)
					{
						for (var i = 0; i < index; i++)
						{
							// Example: owner at index 2 with siblings of height 20 and 60 adds 20
							// + 60 on top of the header row.
							virtualizedHeight = parentPanel.ItemExtents.GetLength(i) + virtualizedHeight;
						}
					}
					GetMeanRealizedSize(parentPanel, ref virtualizedHeight);
				}
			}
		}

		internal void ScrollIndexIntoView(int index)
		{
			this.BringIndexIntoView(index);
		}

		/// <summary>
		/// Returns false when any ancestor panel is still running its own bring-into-view, so this
		/// panel does not skip its range update while the outer one scrolls.
		/// </summary>
		private bool IsBringIntoViewSafe()
		{
			var currentItem = this.Owner as C1TreeViewItem;
			bool returnValue = true;
			while (currentItem != null)
			{
				currentItem = currentItem.ParentItem;
				if (currentItem != null && currentItem.Panel != null && currentItem.Panel.ScrollMode != DisplayState.None)
				{
					returnValue = false;
					break;
				}
			}
			return returnValue;
		}
		/// <summary>
		///When overridden in a derived class, brings the specified item or sub-item into view.
		/// </summary>
		/// <param name="index">The index of item to bring into view.</param>
		protected override void BringIndexIntoView(int index)
		{

			// Sets the flag that makes the next measure use the range computed here instead of the
			// one derived from the viewport.
			_updatable = true;
			_bringIndex = _realizionIndex = index;
			// Only strictly inside the realized range counts as visible; the end indexes are
			// treated as possibly clipped.
			if (index > _realizionIndexFirst && index < _realizationIndexLast)
			{
				if (IsBringIntoViewSafe())
				{
					//do not need to bring into view
					this._bringIntoViewType = DisplayState.None;
					return;
				}
				else
				{
					_bringIndex = _realizionIndexFirst;
					_realizionIndex = _realizationIndexLast;
				}
			}
			// Count itself passes this check; GetItemContainer then returns null for it.
			if (index < 0 || index > Owner.Items.Count)
			{
				//not necessary to adjust
				this._bringIntoViewType = DisplayState.None;
				return;
			}
			else
			{
				double offset;
				Size extraHeight;

				//Scrolled up
				if (index <= this._realizionIndexFirst)
				{

					this._bringIntoViewType = DisplayState.First;

					GetItemContainer(_realizionIndex);

					//Now, keep measuring until I get enough height
					extraHeight = this.TreeView.ViewportSize;
					// Aims to realize about two viewport heights of rows around the target, less
					// one default row for the target itself. Example: viewport 400, row 20, gives
					// 780.
					offset = extraHeight.Height * 2;
					offset = offset - this.DefaultItemSize.Value.Height;
					if (offset < 0)
					{
						_bringIndex = index;
					}
					else
					{
						while (_bringIndex > 0)
						{
							_bringIndex--;
							var item = GetItemContainer(_bringIndex);
							bool isUpdating = false;
							// isUpdating set by the item stops the walk early, and the range ends
							// at the last index reached.
							var height = item.MeasureChildrenHeight(offset, this.DefaultItemSize.Value.Height, ref isUpdating);

							if (isUpdating)
							{
								break;
							}
							offset -= height;
						}

						extraHeight = this.TreeView.ViewportSize;
						offset = extraHeight.Height * 2;
						// The forward walk has its own two-viewport budget, separate from the
						// upward one.
						while (_realizionIndex < this.Owner.Items.Count)
						{
							var item = GetItemContainer(_realizionIndex);
							bool isUpdating = false;
							var height = item.MeasureChildrenHeight(offset, this.DefaultItemSize.Value.Height, ref isUpdating);

							if (isUpdating)
								break;

							offset -= height;
							if (offset < 0)
							{
								break;
							}
							_realizionIndex++;
						}
					}
				}
				if (index >= this._realizationIndexLast)
				{
					//scrolled down

					this._bringIntoViewType = DisplayState.Second;

					GetItemContainer(_bringIndex);

					//Now, keep measuring until I get enough height

					extraHeight = this.TreeView.ViewportSize;
					// Same budget as the upward case: two viewport heights minus one default row.
					offset = extraHeight.Height * 2;

					offset = offset - this.DefaultItemSize.Value.Height;
					if (offset < 0)
					{
						_bringIndex = index;
						return;
					}

					while (_bringIndex > 0)
					{
						_bringIndex--;
						var item = GetItemContainer(_bringIndex);
						bool isUpdating = false;
						var height = item.MeasureChildrenHeight(offset, this.DefaultItemSize.Value.Height, ref isUpdating);

						if (isUpdating)
							break;
						offset -= height;
					}

					// In this branch _realizionIndex is advanced item by item until the budget
					// runs out or isUpdating is set.
					while (_realizionIndex < this.Owner.Items.Count)
					{
						var item = GetItemContainer(_realizionIndex);
						bool isUpdating = false;
						var height = item.MeasureChildrenHeight(offset, this.DefaultItemSize.Value.Height, ref isUpdating);

						if (isUpdating)
							break;

						offset -= height;
						if (offset < 0)
						{
							break;
						}
						_realizionIndex++;
					}
				}
			}

		}

		/// <summary>
		/// Creates OR finds container. Creates only when necessary.
		/// </summary>
		/// <param name="itemIndex">Index of the item.</param>
		/// <returns></returns>
		private C1TreeViewItem RealizeItem(int itemIndex)
		{
			int itemsCount = Owner.Items.Count;
			if (itemIndex < 0 || itemIndex > itemsCount - 1)
				return null;
			GeneratorPosition position = ItemContainerGenerator.GeneratorPositionFromIndex(itemIndex);
			using (ItemContainerGenerator.StartAt(position, GeneratorDirection.Forward, true))
			{
				bool isNewlyRealized;
				var child = ItemContainerGenerator.GenerateNext(out isNewlyRealized) as UIElement;
				if (child == null)
					return null;
				var container = child as C1TreeViewItem;
				// IsCleared false means the container is new or was recycled, so it must be added
				// and prepared before use.
				if (!container.IsCleared)//container wasn't created or was recycled
				{
					AddInternalChild(child);
					ItemContainerGenerator.PrepareItemContainer(child);
					AfterItemPrepared(container);
				}
				// Measured every time, even when found already prepared, so its stored height is
				// current.
				container.Measure(this.MeasureSize);
				return container;
			}
		}
		/// <summary>
		/// Creates OR finds container.
		/// </summary>
		/// <param name="index">The item index.</param>
		/// <returns></returns>
		internal C1TreeViewItem GetItemContainer(int index)
		{
			int itemsCount = Owner.Items.Count;
			if (index < 0 || index > itemsCount - 1)
				return null;
			var item = Owner.Items[index];
			// An already generated container is reused as is, without measuring it again.
			var container = PanelContainerGenerator.ContainerFromItem(item);
			if (container != null)
				return (C1TreeViewItem)container;

			return RealizeItem(index);
		}



		/// <summary>
		/// Gets the height of an item.
		/// </summary>
		/// <param name="value">The item to find the height of.</param>
		/// <returns>Returns the height of the item.</returns>
		private double GetHeight(C1TreeViewItem value)
		{
			if (value != null)
			{
				if (value.IsExpanded)
				{
					// An expanded row reports 0 here, a collapsed row one default row.
					return 0;
				}
				else
				{
					return DefaultItemSize.Value.Height;
				}
			}
			return 0;
		}
		/// <summary>
		/// Measures the size.
		/// </summary>
		/// <param name="availableSize">Size of the available.</param>
		/// <returns></returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			if (Owner == null || TreeView == null)
				return default(Size);

			var ownerItem = Owner as C1TreeViewItem;
			// A collapsed owner shows no children, so its panel takes no space and realizes
			// nothing.
			if (ownerItem != null && !ownerItem.IsExpanded)
				return default(Size);

			var treeView = Owner as C1TreeView;
			if (treeView == null)
			{
				var panel = (Owner as C1TreeViewItem).Panel;
			}
			else
			{
				var panel = (Owner as C1TreeView).Panel;
			}

			_arrangeInfo.Viewport = Rect.Empty;
			if (TreeView.IsVirtualizing && ScrollViewer != null)
			{
				double viewportWidth = 0, viewportHeight = 0;
				double offsetX = 0, offsetY = 0;

				viewportHeight = ScrollViewer.ActualHeight;
				viewportWidth = ScrollViewer.ActualWidth;

				// Before the scroll viewer has been laid out there is no viewport to realize
				// against.
				if (viewportHeight == 0 || viewportWidth == 0)
					return default(Size);

				this._InitializeHeights();

				//Threr is no height to measure
				if (this.ItemHeights == null || this.ItemHeights.Length == 0)
					return default(Size);

				if (treeView != null)
				{
					offsetX = ScrollViewer.HorizontalOffset;
					offsetY = ScrollViewer.VerticalOffset;
				}
				else
				{


					offsetX = ScrollViewer.HorizontalOffset;

					double realizedHeight = 0;
					this.GetMeanRealizedSize(this, ref realizedHeight);
					// Nested panels convert the root vertical offset into their own coordinates by
					// subtracting the height above them.
					offsetY = ScrollViewer.VerticalOffset - realizedHeight;
				}
				_arrangeInfo.Viewport = new Rect(offsetX, offsetY, viewportWidth, viewportHeight);
			}


			//It is set when BringIntoView invoked, using this index to realize index.
			if (!this._updatable)
			{
				// The viewport is widened by one viewport height above and below (ViewportFactor
				// 1), so rows just outside view are realized early. Example: offset 400, height
				// 300 gives 100 to 1000.
				GetIndexRange(Adjust(_arrangeInfo.Viewport, ViewportFactor), out this._realizionIndexFirst, out this._realizationIndexLast);

				_arrangeInfo.FirstIndex = this._realizionIndexFirst;
				_arrangeInfo.LastIndex = this._realizationIndexLast;
			}
			else
			{
				// During bring-into-view the range set by BringIndexIntoView is used unchanged.
				this._realizionIndexFirst = this._bringIndex;
				this._realizationIndexLast = this._realizionIndex;

				_arrangeInfo.FirstIndex = this._realizionIndexFirst;
				_arrangeInfo.LastIndex = this._realizationIndexLast;
			}


			// All containers which are not in provided visible bounds will be recycled.
			RecycleContainers();

			#region Measure visible items
			var children = this.Children;

			var generator = this.ItemContainerGenerator;
			var startPos = generator.GeneratorPositionFromIndex(this._realizionIndexFirst);

			using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
			{
				for (int index = this._realizionIndexFirst; index <= Math.Min(Owner.Items.Count - 1, this._realizationIndexLast); index++)
				{
					bool isNewlyRealized;

					var child = generator.GenerateNext(out isNewlyRealized) as UIElement;
					if (child != null)
					{
						var treeViewItem = child as C1TreeViewItem;

						if (!treeViewItem.IsCleared)
						{
							AddInternalChild(child);

							generator.PrepareItemContainer(child);
							AfterItemPrepared(treeViewItem);
						}
						child.Measure(MeasureSize);

						//Any Nested calculate
						treeViewItem.InvalidatePanelMeasure();

						// IsExpanded is passed as isUpdate, so an expanded row always writes its
						// height, which includes its children.
						AfterItemMeasure(index, child.DesiredSize, treeViewItem.IsExpanded);

						if (!this._updatable && TreeView.IsVirtualizing)
						{
							// Stops realizing once a row's own length exceeds the bottom of the
							// viewport, then trims the range to that index.
							if (this.ItemExtents.GetLength(index) > _arrangeInfo.Viewport.Y + _arrangeInfo.Viewport.Height)
							{
								_arrangeInfo.LastIndex = index;
								this._realizationIndexLast = index;
								break;
							}
						}
					}
				}

			}

			#endregion
			// All containers which are not in provided visible bounds will be recycled.
			RecycleContainers();
			// Removes children the generator no longer maps to an index, without touching
			// IsCleared.
			RecycleUntrackedChildren();
			// Return measure size
			if (Owner.Items.Count > 0)
				return CalculateExtentSize();
			else
				return default(Size);
		}
		/// <summary>
		/// Arranges the item.
		/// </summary>
		/// <param name="finalSize">Size of the final.</param>
		/// <returns></returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// The vertical start is Padding.Top; each row sits at its cumulative offset from the
			// aggregator.
			double offsetX = Padding.Top;
			double adjustX = finalSize.Width - Padding.Left - Padding.Right;

			foreach (UIElement child in this.Children)
			{
				var index = PanelContainerGenerator.IndexFromContainer(child);
				if (index >= 0)
				{
					var point = ItemExtents.FindByIndex(index).Offset;

					// Rows stretch to the panel width less horizontal padding, or use their own
					// width when that width is infinite.
					var width = double.IsInfinity(adjustX) ? child.DesiredSize.Width : adjustX;

					var height = ItemExtents.GetLength(index);
					child.Arrange(new Rect(0, offsetX + point, width, height));
				}
			}
			return finalSize;
		}
		/// <summary>
		/// Calculates the size of the entire extent.
		/// </summary>
		protected virtual Size CalculateExtentSize()
		{
			// Height is the sum of all stored row heights, realized or not, so the scroll range
			// covers the whole list.
			var bounds = new Size(ExtentWidth, ItemExtents.TotalLength());
			return new Size(bounds.Width + Padding.Left + Padding.Right,
				bounds.Height + Padding.Top + Padding.Bottom);
		}

		/// <summary>
		/// Updates the element size when it is measured.
		/// </summary>
		/// <param name="index">The target index.</param>
		/// <param name="desiredSize">The measure size.</param>
		/// <param name="isUpdate">A value indicating whether the item size is always updated.</param>
		protected virtual void AfterItemMeasure(int index, Size desiredSize, bool isUpdate)
		{
			// With infinite MeasureSize the desired size is used; a derived class with a finite
			// MeasureSize gets that fixed size for every row.
			var notInfWidth = double.IsInfinity(MeasureSize.Width) ? desiredSize.Width : MeasureSize.Width;
			var notInfHeight = double.IsInfinity(MeasureSize.Height) ? desiredSize.Height : MeasureSize.Height;
			if (isUpdate || ItemExtents.GetLength(index) != notInfHeight)
			{
				ItemExtents.Update(index, notInfHeight);
			}

			// Extent width only grows, to the widest row measured so far, until Refresh resets it.
			double newExtendWidth = Math.Max(ExtentWidth, notInfWidth);
			if (newExtendWidth != ExtentWidth)
			{
				ExtentWidth = newExtendWidth;
			}
		}

		/// <summary>
		/// If the panel contains children that the panel itself did not generate, this method should remove them.
		/// </summary>
		protected override void OnClearChildren()
		{
			Refresh();
		}

		/// <summary>
		/// Recycles containers which are not in provided visible bounds.
		/// </summary>
		private void RecycleContainers()
		{
			for (int index = this.Children.Count - 1; index >= 0; index--)
			{
				UIElement child = this.Children[index];
				int currentItemIndex = PanelContainerGenerator.IndexFromContainer(child);
				// Walks backwards so removing a child does not shift the indexes still to be
				// visited.
				if (currentItemIndex == -1 || currentItemIndex < _arrangeInfo.FirstIndex || currentItemIndex > _arrangeInfo.LastIndex)
				{
					BeforeItemRecycled(child as C1TreeViewItem);
					RemoveInternalChildRange(index, 1);
				}
			}
		}

		private void RecycleUntrackedChildren()
		{
			for (int index = this.Children.Count - 1; index >= 0; index--)
			{
				UIElement child = this.Children[index];
				int currentItemIndex = PanelContainerGenerator.IndexFromContainer(child);
				if (currentItemIndex == -1)
				{
					RemoveInternalChildRange(index, 1);
				}
			}
		}

		/// <summary>
		/// Adjusts the specified rectangle.
		/// </summary>
		/// <param name="rect">The rectangle.</param>
		/// <param name="factor">The factor.</param>
		private Rect Adjust(Rect rect, double factor)
		{
			// Top and bottom each move out by height times factor, so the result is (1 + 2 *
			// factor) times as tall.
			var left = rect.Top - (rect.Height * factor);
			var right = rect.Bottom + (rect.Height * factor);
			return new Rect(new Point(rect.Left, left), new Point(rect.Right, right));
		}

		/// <summary>
		/// Finds the indexes of the seen children.
		/// </summary>
		/// <param name="viewport">The viewport.</param>
		/// <param name="first">The first.</param>
		/// <param name="last">The index of last see child.</param>
		internal void GetIndexRange(Rect viewport, out int first, out int last)
		{
			first = GetIndexAt(new Point(viewport.Left, viewport.Top));
			last = GetIndexAt(new Point(viewport.Right, viewport.Bottom));
		}

		/// <summary>
		/// Obtains the index of item at the specified point.
		/// </summary>
		/// <param name="point">The point.</param>
		public virtual int GetIndexAt(Point point)
		{
			int itemsCount = Owner.Items.Count;
			if (itemsCount <= 0)
			{
				return -1;
			}

			// Padding.Top is removed before the lookup, and the index is clamped to the item
			// range, so points above or below the list map to the first or last item.
			return Math.Max(0, Math.Min(itemsCount - 1, ItemExtents.FindByLength(point.Y - Padding.Top).Index));
		}
		/// <summary>
		/// Updates the whole layout.
		/// </summary>
		public void Refresh()
		{
			// Drops every cached height and size; the next measure rebuilds them from a fresh
			// first row.
			_aggregator = null;
			_arrangeInfo.FirstIndex = -1;
			_arrangeInfo.LastIndex = -1;
			_arrangeInfo.Viewport = Rect.Empty;
			_maxMeasureSize = null;
			_extentWidth = 0;
			InvalidateMeasure();

			if (Owner.ItemContainerGenerator != null)
			{
				// Children are removed before RemoveAll so none stays attached while the generator
				// forgets its containers.
				for (var index = this.Children.Count - 1; index >= 0; index--)
				{
					var child = this.Children[index] as C1TreeViewItem;
					BeforeItemRecycled(child);
					this.RemoveInternalChildRange(index, 1);
				}

				((IItemContainerGenerator)Owner.ItemContainerGenerator).RemoveAll();
			}
		}
		#endregion Overrides
	}
}

/// <summary>
/// Holds the viewport and the realized index range of a <see cref="C1.WPF.C1TreeViewPanel"/>.
/// </summary>
internal class ViewportState : INotifyPropertyChanged
{
	#region Feilds
	private C1.WPF.C1TreeViewPanel _owner;
	private Rect _viewportBounds;
	private int _indexFrom;
	private int _indexTo;

	#endregion Feilds

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="ViewportState"/> class.
	/// </summary>
	/// <param name="owner">The owner panel.</param>
	internal ViewportState(C1.WPF.C1TreeViewPanel owner)
	{
		_owner = owner;
	}
	#endregion Constructors

	#region Properties
	/// <summary>
	/// Gets or sets the viewport area.
	/// </summary>
	public Rect Viewport
	{
		get
		{
			return _viewportBounds;
		}
		internal set
		{
			_viewportBounds = value;
		}
	}

	/// <summary>
	/// Gets or sets the first realized index.
	/// </summary>
	public int FirstIndex
	{
		get
		{
			return _indexFrom;
		}
		internal set
		{
			_indexFrom = value;
		}
	}

	/// <summary>
	/// Gets or sets the last realized index.
	/// </summary>
	public int LastIndex
	{
		get
		{
			return _indexTo;
		}
		internal set
		{
			_indexTo = value;
		}
	}
	#endregion Properties

	#region Events

	/// <summary>
	/// Occurs when a property value changes.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged;

	#endregion Events

	#region Methods

	/// <summary>
	/// Raises the property changed.
	/// </summary>
	protected void RaisePropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
	#endregion Methods
}

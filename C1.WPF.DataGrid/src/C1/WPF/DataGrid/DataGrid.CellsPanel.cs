using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.DataGrid
{
	/// <summary>
	/// Represents a panel managing visual cells.
	/// </summary>
	public class DataGridCellsPanel : RecyclingPanel
	{
		/// <summary>
		/// Recycles the cell presenters of one row, keeping frozen cells above the scrolling cells
		/// and drawing a freezing separator between them.
		/// </summary>
		private DataGridRowPresenter _rowPresenter;
		private DataGridVerticalFreezingSeparatorPresenter _freezingSeparator;

		/// <summary>
		/// Gets a reference to an owner DataGridRowPresenter instance.
		/// </summary>
		public DataGridRowPresenter RowPresenter
		{
			get { return _rowPresenter; }
			internal set { _rowPresenter = value; }
		}

		internal GridContext GridContext
		{
			get { return this.RowPresenter.GridContext; }
		}

		internal KeyRangeIndex<DataGridRow> VisibleRows
		{
			get { return GridContext.ExtendedCollectionView.VisibleRows; }
		}

		internal KeyRangeIndex<DataGridColumn> VisibleColumns
		{
			get { return GridContext.ExtendedCollectionView.VisibleColumns; }
		}

		private GeneratorAnchor Anchor
		{
			get { return GridContext.Viewport.Anchor; }
		}

		internal DataGridRowManager RowContext
		{
			get { return RowPresenter.RowContainer; }
		}

        internal int TallestColumnIndex { get; set; }

		/// <summary>
		/// Forces invalidation of measure of cell presenter belonging to specific cell
		/// </summary>
		internal void InvalidateCellMeasures(ColumnView cell)
		{
			foreach (var item in Children)
			{
				var cellPresenter = item as DataGridCellPresenter;
				if (cellPresenter != null && cellPresenter.OwnerCell == cell)
				{
					cellPresenter.InvalidateMeasure();
				}
			}
		}

		/// <summary>
		/// Forces invalidation of arrange of cell presenter belonging to specific cell
		/// </summary>
		internal void InvalidateCellArranges(ColumnView cell)
		{
			foreach (var item in Children)
			{
				var cellPresenter = item as DataGridCellPresenter;
				if (cellPresenter != null && cellPresenter.OwnerCell == cell)
				{
					cellPresenter.InvalidateArrange();
				}
			}
		}

		/// <summary>
		/// Measures and returns desired size of the row.
		/// </summary>
		/// <param name="availableSize">The available size that the parent can give to the child. The child can't give an infinite size.
		/// Can be any value including Height or Width = 0.</param>
		/// <returns>
		/// The size that this object determines it needs during layout, based on its calculations of child object allocated sizes.
		/// </returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			double maxHeight = 0;
			double totalWidth = 0;

			if (RowPresenter != null && RowPresenter.RowContainer != null)
			{
				var anchor = Anchor;
				// Width starts at the anchor column offset, so the scrolled-out part counts toward
				// the width that MeasureOverride reports.
				totalWidth = anchor.ColumnOffset;
				
				var row = RowPresenter.RowContainer;
				var context = GridContext;
				var maxAvailableHeight = row.ResolvedHeight;
				var maxAvailableAndIntendedWidth = context.Viewport.MaxAvailableWidth;
				
				if (!double.IsInfinity(availableSize.Width))
				{
					int first, last;
					context.Viewport.GetCellsRangeHorizontally(availableSize.Width, out first, out last);
					// With a finite width, presenters outside the columns that fit on screen are
					// dropped before measuring, so fewer children are measured.
					RemoveCellsOutsideRange(first, last);
				}

				var visibleColumns = this.VisibleColumns;
				// VisibleColumns is rebuilt on every measure; MinKey and MaxKey then mark the
				// realized column range used by the removal, z-order and addressable checks.
				visibleColumns.Clear();

				if (_freezingSeparator != null)
				{
					// The separator is hidden first and shown again only while freezing is on and
					// this row asks for it.
					HideElement(_freezingSeparator);
				}

				if (context.Grid.HasFreezing)
				{
					if (row.Row.ShowVerticalFreezingSeparator)
					{
						var fs = row.GetVerticalFreezingSeparator();
						ShowElement(fs);
						fs.Measure(new Size(context.Model.VerticalFreezingSeparatorWidth, double.PositiveInfinity));
					}

					// The separator width counts even when this row does not draw the separator,
					// so cells stay aligned with rows that do.
					totalWidth = totalWidth + context.Model.VerticalFreezingSeparatorWidth;
				}

				var multiSpannedCellPresenters = new List<DataGridCellPresenter>();
				foreach (var cell in context.GetColumnsCells(anchor.ColumnIndex, anchor.ColumnDirection))
				{
					// Zero width means the row is collapsed, so no cell is realized.
					if (availableSize.Width == 0) // is Visibility collapsed
						break;

					visibleColumns.Add(cell.Column);

					var cellPresenter = row.GetCellPresenter2(cell, true);
					if (cellPresenter != null)
					{
						cellPresenter.MinWidth = cell.MinWidth;
						cellPresenter.Measure(new Size(cell.ComputedWidth, maxAvailableHeight));
						var measuredCellPresenterSize = cellPresenter.DesiredSize;
						
						// AutoWidth only grows; the widest content measured in any row is kept.
						cell.AutoWidth = Math.Max(cell.AutoWidth, measuredCellPresenterSize.Width);
						if (measuredCellPresenterSize.Height > maxHeight)
						{
							TallestColumnIndex = cellPresenter.Column.DisplayIndex;
							maxHeight = measuredCellPresenterSize.Height;
						}
						
						if (cellPresenter.MergedRange != null && cellPresenter.MergedRange.HasMultipleColumns())
						{
							multiSpannedCellPresenters.Add(cellPresenter);
						}
					}

					totalWidth = totalWidth + cell.EffectiveWidth;
					
					// Stops once the viewport width is filled, so cells further right are not
					// realized.
					if (totalWidth >= maxAvailableAndIntendedWidth)
						break;
				}

				// Second pass: removes presenters outside the columns actually reached, which may
				// be fewer than the first estimate.
				RemoveCellsOutsideRange(visibleColumns.MinKey, visibleColumns.MaxKey);

				foreach (var item in multiSpannedCellPresenters)
				{
					// Cells spanning several columns are measured again after the loop, when the
					// tallest cell height of the row is known.
					item.Measure(new Size(item.CellSize.Width, maxHeight));
				}
			}

			// Width is clamped to the range from zero to the available width, and height is the
			// tallest cell, for example cells 20, 24 and 18 high give 24.
			return new Size(Math.Max(0, Math.Min(availableSize.Width, totalWidth)), maxHeight);
		}

		private void RemoveCellsOutsideRange(int firstIndex, int lastIndex)
		{
			// The children are copied to a list because RemoveChild changes the collection during
			// the loop.
			foreach (var child in new List<UIElement>(TypedCollectionWrapperExtensions.GetTypedUIElementCollectionWrapper(Children)))
			{
				var cellPresenter = child as DataGridCellPresenter;
				if (cellPresenter != null && !cellPresenter.IsHidden)
				{
					if (cellPresenter.OwnerCell == null || cellPresenter.RowContext == null)
					{
						RemoveChild(cellPresenter);
					}
					else
					{
						var column = cellPresenter.OwnerCell.Column;
						// Frozen columns are kept even outside the range; a column that is not
						// Visible is removed either way.
						if (((column.EffectiveDisplayIndex < firstIndex || column.EffectiveDisplayIndex > lastIndex) && !column.IsFrozen)
							|| column.Visibility != Visibility.Visible)
						{
							RemoveChild(cellPresenter);
						}
					}
				}
			}
		}

		internal DataGridVerticalFreezingSeparatorPresenter GetOrCreateVerticalFreezingSeparator(Func<DataGridVerticalFreezingSeparatorPresenter> factory)
		{
			if (_freezingSeparator == null)
			{
				// Created once per panel and reused afterwards, so later factories are ignored.
				_freezingSeparator = factory();
				Children.Add(_freezingSeparator);
			}
			return _freezingSeparator;
		}

		/// <summary>
		/// Arranges the content of the panel.
		/// </summary>
		/// <param name="finalSize">The final area within the parent that the object should use to arrange itself and its children.</param>
		/// <returns>
		/// The actual size that is used after the element is arranged in layout.
		/// </returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			if (RowPresenter != null && RowPresenter.RowContainer != null)
			{
				var panelWidth = finalSize.Width;
				var viewport = GridContext.Viewport;
				var scrollingLeftBounds = viewport.ScrollingLeftBounds;
				var frozenWidth = scrollingLeftBounds + GridContext.Model.VerticalFreezingSeparatorWidth;
				var scrollingRightBounds = panelWidth - viewport.ScrollingRightBounds;

				foreach (var child in Children)
				{
					var cellPresenter = child as DataGridCellPresenter;
					if (cellPresenter != null)
					{
						if (!cellPresenter.IsHidden)
						{
							var cell = cellPresenter.OwnerCell;
							if (cell != null)
							{
								var cellSize = cellPresenter.CellSize;
								double width = cellSize.Width;
								double height = cellSize.Height;
								if (cell.Column.IsFrozen)
								{
									// Frozen cells get a high z-order and no clip so they stay
									// above the scrolling cells.
									Panel.SetZIndex(cellPresenter, 1000);
									cellPresenter.Clip = null;
								}
								else
								{
									// Columns to the left get a higher z-order, so a left cell
									// overlapping its right neighbour is drawn on top.
									Panel.SetZIndex(cellPresenter, VisibleColumns.MaxKey - cell.Column.DisplayIndex);
									// Scrolling cells are clipped to the space between the frozen
									// area and the right bound so they never draw under frozen
									// cells.
									ClipPresenterVertically(cellPresenter, width, height, frozenWidth, scrollingRightBounds, cell.ResizeWidth);
								}
								cellPresenter.Arrange(new Rect(cell.ResizeWidth, 0, width, height));
							}
							else
							{
								// A presenter with no owner cell is stretched over the full cells
								// width and panel height.
								cellPresenter.Arrange(new Rect(0, 0, GridContext.GetCellsWidth(), finalSize.Height));
							}
						}
					}
					else
					{
						var sep = child as DataGridVerticalFreezingSeparatorPresenter;
						if (sep != null)
						{
							// The separator sits right after the frozen columns, at the left bound
							// of the scrolling area.
							sep.Arrange(new Rect(scrollingLeftBounds, 0, GridContext.Model.VerticalFreezingSeparatorWidth, finalSize.Height));
						}
					}
				}
			}

			return finalSize;
		}

		/// <summary>
		/// Updates IsSelected of all CellsPanel data instances.
		/// </summary>
		public void UpdateSelection()
		{
			foreach (var item in Children)
			{
				var cell = item as DataGridCellPresenter;
				if (cell != null && !cell.IsHidden)
				{
					cell.UpdateSelection();
				}
			}
		}

		/// <summary>
		/// Updates IsMouseOver of all CellsPanel data instances.
		/// </summary>
		public void UpdateMouseOver()
		{
			foreach (var item in Children)
			{
				var cell = item as DataGridCellPresenter;
				if (cell != null && !cell.IsHidden)
				{
					cell.UpdateMouseOver();
				}
			}
		}

		/// <summary>
		/// Updates validation state of all CellsPanel data instances.
		/// </summary>
		public void UpdateValidationState()
		{
			foreach (var item in Children)
			{
				var cell = item as DataGridCellPresenter;
				if (cell != null && !cell.IsHidden)
				{
					cell.UpdateValidationState();
				}
			}
		}

		/// <summary>
		/// Updates current state of all CellsPanel data instances.
		/// </summary>
		public void UpdateCurrentCell()
		{
			foreach (var item in Children)
			{
				var cell = item as DataGridCellPresenter;
				if (cell != null && !cell.IsHidden)
				{
					cell.UpdateCurrentCell();
				}
			}
		}

		internal FrameworkElement RefreshEditingCellFor(ColumnView ownerCell)
		{
			if (IsAddressableColumn(ownerCell))
			{
				foreach (var item in Children)
				{
					var cell = item as DataGridCellPresenter;
					if (cell != null && cell.OwnerCell == ownerCell)
					{
						return cell.UpdateEditingCell();
					}
				}
			}
			return null;
		}

		internal void RefreshEditingCell(ColumnView ownerCell)
		{
			if (IsAddressableColumn(ownerCell))
			{
				foreach (var item in Children)
				{
					var cell = item as DataGridCellPresenter;
					if (cell != null && cell.OwnerCell == ownerCell)
					{
						cell.UpdateEditingCell();
						break;
					}
				}
			}
		}

		private bool IsAddressableColumn(ColumnView ownerCell)
		{
			int displayIndex = ownerCell.DisplayIndex;
			
			// Frozen columns count as addressable wherever the scroll is; other columns only when
			// they are in the realized range.
			return (displayIndex < this.GridContext.Model.FrozenColumnCount)
				|| (displayIndex >= VisibleColumns.MinKey && displayIndex <= VisibleColumns.MaxKey);
		}

		/// <summary>
		/// Updates borders of all CellsPanel data instances.
		/// </summary>
		public void UpdateLines()
		{
			foreach (var item in Children)
			{
				var cell = item as DataGridCellPresenter;
				if (cell != null && !cell.IsHidden)
				{
					cell.UpdateLines();
				}
			}
		}
    }
}

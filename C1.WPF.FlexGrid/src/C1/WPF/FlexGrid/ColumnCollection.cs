namespace C1.WPF.FlexGrid
{
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	/// <summary>
	/// Represents a collection of <see cref="Column" /> objects.
	/// </summary>
	public class ColumnCollection : RowColCollection<Column>
	{
		private double _initialWidth = 0;
		private double _viewportWidth = 0;
		internal ColumnCollection(GridPanel gridPanel, int dwOwner)
		: base(gridPanel, dwOwner)
		{
		}
		/// <summary>
		/// Gets or sets the column with the name specified.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
		public Column this[string colName]
		{
			get
			{
				// The indexer passes on whatever IndexOf returns, including -1 when no column
				// matches.
				return this[IndexOf(colName)];
			}
		}
		/// <summary>
		/// Gets a value that indicates whether the collection contains a column with the name specified. 
		/// </summary>
		/// <param name="colName">Column name, which is a value of the <see cref="Column.ColumnName"/> property,
		/// or <see cref="Column.BoundPropertyName"/> property, or the name of the data field if it is a databound column.</param>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
		public bool Contains(string colName)
		{
			return IndexOf(colName) > -1;
		}
		/// <summary>
		/// Returns the index of the column with the name specified.
		/// </summary>
		/// <param name="colName">Column name, which is a value of the <see cref="Column.ColumnName"/> property,
		/// or <see cref="Column.BoundPropertyName"/> property, or the name of the data field if it is a databound column.</param>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
		public int IndexOf(string colName)
		{
			// The comparison ignores case. A ColumnName match on any column wins over a
			// BoundPropertyName match on an earlier column, because the second loop runs only
			// after the first finds nothing.
			for (int i = 0; i < this.Count; i++)
			{
				if (System.String.Equals(colName, this[i].ColumnName,
					System.StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}

			for (int i = 0; i < this.Count; i++)
			{
				if (System.String.Equals(colName, this[i].BoundPropertyName, System.StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			
			return -1;
		}
		internal override void ResizeColumns()
		{
			if (InInvalidate)
			{
				// The star total is recounted on every pass, so added, removed or hidden columns
				// are reflected.
				_initialWidth = 0;
				double totalWidth = 0;
				Column stretchColumn = null;

				for (int i = 0; i < Count; i++)
				{
					Column column = this[i];
					if (column.IsVisible)
					{
						if (column.Width.IsStar)
						{
							_initialWidth += column.Width.Value;
							// After the loop this holds the last visible star column. It later
							// takes the leftover width.
							stretchColumn = column;
						}
						else if (column.Width.IsAuto)
						{
							double newSize = System.Math.Max(column.MinWidth, System.Math.Min(column.MaxWidth, DefaultSize));
							column.SetSize(newSize);
							totalWidth += GetCumulativeSize(i);
						}
						else
						{
							double newSize = System.Math.Max(column.MinWidth, System.Math.Min(column.MaxWidth, column.Width.Value));
							column.SetSize(newSize);
							totalWidth += GetCumulativeSize(i);
						}
					}
				}

				// Star widths are shared only when there are star columns, a grid and a known
				// viewport width. Otherwise star columns keep their earlier size.
				if (_initialWidth > 0 && GridPanel != null && _viewportWidth > 0)
				{
					double widthAvailable = _viewportWidth - totalWidth;
					if (_HIndex > -1)
					{
						if (this[_HIndex].Width.IsStar)
						{
							widthAvailable -= _HeaderWidth;
						}
					}
					// When no width is left, the ratio is 0, so the clamp shrinks non-last star
					// columns to MinWidth.
					double ratio = widthAvailable > 0 ? widthAvailable / _initialWidth : 0;

					double widthRemaining = widthAvailable;

					foreach (Column column in this)
					{
						if (column.IsVisible)
						{
							if (column.Width.IsStar)
							{
								if (column == stretchColumn)
								{
									// The last star column takes whatever remains, so rounding
									// leaves no gap. Example: viewport 500, fixed 200, stars 1 and
									// 2: ratio 100, first gets 100, last gets 200.
									column.SetSize(System.Math.Max(column.MinWidth, System.Math.Min(column.MaxWidth, widthRemaining)));
								}
								else
								{
									double newSize = column.Width.Value * ratio;

									newSize = System.Math.Max(column.MinWidth, System.Math.Min(column.MaxWidth, newSize));
									// Non-last star columns are rounded to whole units. Their
									// rounding error ends up in the last star column.
									newSize = System.Math.Round(newSize);
									column.SetSize(newSize);
									widthRemaining -= newSize;
								}
							}
						}
					}

				}

				base.ResizeColumns();
			}
		}
		internal void SetAvailableWidth(double viewportWidth)
		{
			// Calls are ignored until a resize has found star columns. Only a changed width raises
			// Reset.
			if (_initialWidth > 0)
			{
				if (viewportWidth != _viewportWidth)
				{
					_viewportWidth = viewportWidth;

					OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				}
			}
		}
		/// <summary>
		/// This method is called before executing '<see cref="INotifyCollectionChanged.CollectionChanged"/>'.
		/// </summary>
		/// <param name="e">Argument of event '<see cref="INotifyCollectionChanged.CollectionChanged"/>'.</param>
		protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			C1FlexGrid grid = Grid;
			if (grid != null)
			{
				if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
				{
					foreach (Column column in e.NewItems)
					{
						// Templates are bound only for declared columns that have a Binding and no
						// PropertyInfo.
						if (!column.AutoGenerated &&
							column.PropertyInfo == null &&
							column.Binding != null)
						{
							column.BindTemplate(grid.boundColumns, grid.columnValueConverter);
						}
					}
				}
				else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
				{
					foreach (Column column in this)
					{
						if (!column.AutoGenerated &&
							column.PropertyInfo == null &&
							column.Binding != null)
						{
							column.BindTemplate(grid.boundColumns, grid.columnValueConverter);
						}
					}
				}
				else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
				{
					// After a removal, FrozenColumns is kept at or below the column count. An
					// empty collection also clears the selection.
					int count = grid.Columns.Count;
					if (count == 0)
					{
						grid.Selection = CellRange.Empty;
						grid.FrozenColumns = 0;
					}
					else if(grid.FrozenColumns != 0 && grid.FrozenColumns > count)
					{
						grid.FrozenColumns = count;
					}
				}
			}


			// The base call comes last, so handlers see the rebinding and the adjusted frozen
			// count and selection.
			base.OnCollectionChanged(e);
		}
		/// <summary>
		/// Gets the selected columns.
		/// </summary>
		public List<Column> Selected
		{
			get
			{
				// A new list is built on each call, in column order. Changing it does not change
				// the selection.
				List<Column> items = new List<Column>();
				foreach (Column r in this)
				{
					if (r.Selected)
					{
						items.Add(r);
					}
				}

				return items;
			}
		}
	}
}

/*
 * Connects the grid to its bound data. A collection-view change either reloads the items source,
 * rebuilds every row, or patches rows in place, and group rows, the new-row position and column
 * aggregates are then refreshed. Selection is kept in step with the view's current item both ways,
 * and the isColumnsChanging flag stops that sync from re-entering itself. Columns are generated
 * from the item type's properties, which come from ITypedList, ICustomTypeDescriptor or
 * reflection. The file also raises the edit and group-collapse events, resolves merged cell
 * ranges, and builds tab-separated clipboard text.
 */
using C1.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;

namespace C1.WPF.FlexGrid
{
	/// <summary>
	/// Control to show and edit data organized in rows and columns.
	/// </summary>
	public partial class C1FlexGrid
	{
		#region Object Model

		/// <summary>
		/// Occurs when a row's IsCollapsed value was updated.
		/// </summary>
		public event EventHandler<CellRangeEventArgs> GroupCollapsedChanged
		{
			// Handlers are stored in the cellRangeValidatingHandler field, and
			// OnGroupCollapsedChanged invokes that same field.
			add { cellRangeValidatingHandler += value; }
			remove { cellRangeValidatingHandler -= value; }
		}

		/// <summary>
		/// Raises the <see cref="GroupCollapsedChanged"/> event.
		/// </summary>
		protected internal virtual void OnGroupCollapsedChanged(CellRangeEventArgs e)
		{
			// No event is raised while isRowsChanging is set. ApplyCollectionChange sets it while
			// it re-collapses groups after a rebuild, so restoring collapsed state does not notify
			// listeners.
			if (cellRangeValidatingHandler != null && !isRowsChanging)
				cellRangeValidatingHandler(this, e);
		}

        /// <summary>
		/// Occurs before a cell enters edit mode.
		/// </summary>
		public event EventHandler<CellEditEventArgs> BeginningEdit
		{
			add { beginningEditHandler += value; }
			remove { beginningEditHandler -= value; }
		}

		/// <summary>
		/// Raises the <see cref="BeginningEdit"/> event.
		/// </summary>
		protected internal virtual void OnBeginningEdit(CellEditEventArgs e)
		{
			if (beginningEditHandler != null)
				beginningEditHandler(this, e);
		}

		/// <summary>
		/// Occurs when the grid is about to enter edit mode on a cell.
		/// </summary>
		public event EventHandler<CellEditEventArgs> PrepareCellForEdit
		{
			// Handlers are stored in cellEditStartedHandler, which OnPrepareCellForEdit invokes.
			add { cellEditStartedHandler += value; }
			remove { cellEditStartedHandler -= value; }
		}

		/// <summary>
		/// Raises the <see cref="PrepareCellForEdit"/> event.
		/// </summary>
		protected internal virtual void OnPrepareCellForEdit(CellEditEventArgs e)
		{
			if (cellEditStartedHandler != null)
				cellEditStartedHandler(this, e);
		}

        /// <summary>
        /// Occurs before a cell edit is committed or canceled.
        /// </summary>
        public event EventHandler<CellEditEventArgs> CellEditEnding
        {
            add { cellEditEndingHandler += value; }
            remove { cellEditEndingHandler -= value; }
        }

        /// <summary>
        /// Raises the <see cref="CellEditEnding"/> event.
        /// </summary>
        protected internal virtual void OnCellEditEnding(CellEditEventArgs e)
        {
            if (cellEditEndingHandler != null)
                cellEditEndingHandler(this, e);
        }

        /// <summary>
        /// Occurs before a Row edit is committed or canceled.
        /// </summary>
        public event EventHandler<CellEditEventArgs> RowEditEnding
        {
            add { rowEditEndingHandler += value; }
            remove { rowEditEndingHandler -= value; }
        }

        /// <summary>
        /// Raises the <see cref="RowEditEnding"/> event.
        /// </summary>
        protected internal virtual void OnRowEditEnding(CellEditEventArgs e)
        {
            if (rowEditEndingHandler != null)
                rowEditEndingHandler(this, e);
        }

        /// <summary>
        /// Occurs after a cell edit is committed or canceled.
        /// </summary>
        public event EventHandler<CellEditEventArgs> CellEditEnded
        {
            add { cellEditEndedHandler += value; }
            remove { cellEditEndedHandler -= value; }
        }

        /// <summary>
        /// Raises the <see cref="CellEditEnded"/> event.
        /// </summary>
        protected internal virtual void OnCellEditEnded(CellEditEventArgs e)
        {
            if (cellEditEndedHandler != null)
                cellEditEndedHandler(this, e);
        }

        /// <summary>
        /// Occurs after a Row edit is committed or canceled.
        /// </summary>
        public event EventHandler<CellEditEventArgs> RowEditEnded
        {
            // Handlers are stored in cellEditValidatingHandler, the field that OnRowEditEnded
            // invokes.
            add { cellEditValidatingHandler += value; }
            remove { cellEditValidatingHandler -= value; }
        }

        /// <summary>
        /// Raises the <see cref="RowEditEnded"/> event.
        /// </summary>
        protected internal virtual void OnRowEditEnded(CellEditEventArgs e)
        {
            if (cellEditValidatingHandler != null)
                cellEditValidatingHandler(this, e);
        }

        #endregion

        #region Implementation

        internal bool IsCellInView(int row, int col)
		{
			// The result comes entirely from the edit controller's CanEditCell for the same row
			// and column.
			return editController.CanEditCell(row, col);
		}
		internal void SyncSelection(bool allowToChange)
		{
			// isColumnsChanging works as a re-entrancy guard. OnCurrentItemChanged also checks it,
			// so moving the view's current position inside ApplySelectionToCurrentItem cannot loop
			// back into another sync.
			if (!isColumnsChanging)
			{
				try
				{
					isColumnsChanging = true;
					ApplySelectionToCurrentItem(allowToChange);
				}
				finally
				{
					// The flag is cleared in finally so that an exception during sync cannot leave
					// later syncs blocked.
					isColumnsChanging = false;
				}
			}
		}
		/// <summary>
		/// There are three cases. With synchronization and allowToChange, the grid properties
		/// follow the view's current item. With synchronization and no allowToChange, the view is
		/// moved to the grid's selected row. Without synchronization, only SelectedIndex and
		/// SelectedItem are taken from the grid selection, and only when allowToChange is false.
		/// </summary>
		private void ApplySelectionToCurrentItem(bool allowToChange)
		{
			var cv = CollectionView;
			if (cv != null)
			{
				if (IsSynchronizedWithCurrentItem)
				{
					if (allowToChange)
					{
						// SelectedIndex here is the view position, a data index, and not a display
						// row index.
						SelectedIndex = cv.CurrentPosition;
						SelectedItem = cv.CurrentItem;
					}
					else
					{
						// The display row is turned into a data index because group, detail and
						// unbound rows make the two differ. Any row without binding data gives -1.
						int rowIndex = Selection.Row;
						var dataIndex = GetDataIndex(rowIndex);
						cv.MoveCurrentToPosition(dataIndex);
						SelectedIndex = dataIndex;
						// SelectedItem is null when the selection row is -1 or past the last row.
						SelectedItem = rowIndex > -1 && rowIndex < Rows.Count ? Rows[rowIndex].DataItem : null;
					}
					
				}else if (!allowToChange)
				{
					int rowIndex = Selection.Row;
					var dataIndex = GetDataIndex(rowIndex);
					SelectedIndex = dataIndex;
					SelectedItem = rowIndex > -1 && rowIndex < Rows.Count ? Rows[rowIndex].DataItem : null;
				}
				// SelectedItems is replaced with a new SelectedRowsList on each sync, including
				// when the selected index did not change.
				SetValue(SelectedItemsProperty, new SelectedRowsList(this));
			}
			else
			{
				// With no collection view, all three selection properties are cleared.
				SelectedIndex = -1;
				SelectedItem = null;
				SetValue(SelectedItemsProperty, null);
			}
		}
		internal bool IsRangeInBounds( CellRange cr)
		{
			// The range must be valid and its bottom-right corner must fall inside the current row
			// and column counts.
			return cr.IsValid && cr.BottomRow < Rows.Count && cr.RightColumn < Columns.Count;
		}

       
        //Get the datasource index of rows at provide rowindex.
        public int GetDataIndex(int rowIndex)
        {
            // Group rows are validated first so that BindingDataIndex reflects the current row
            // structure before it is read.
            Rows.ValidateGroupRows();
            if (rowIndex > -1 && rowIndex < Rows.Count)
                return Rows[rowIndex].BindingDataIndex;
            else
                return -1;
        }
        //Get the display rows at provide dataIndex.
        public int GetRowIndex(int dataIndex)
        {
            if (dataIndex > -1)
            {
                Rows.ValidateGroupRows();
                // The scan starts at dataIndex instead of 0, so a bound row is found only if its
                // display index is at or after its data index. For example, with one group row
                // above it, data item 2 is at display row 3 and is found on the second step.
                for (int i = dataIndex; i < Rows.Count; i++)
                {
                    if (Rows[i].BindingDataIndex == dataIndex)
                        return i;
                }
            }
            return -1;
        }
        //Get glyph.
        internal C1Icon GetGlyph(C1IconTemplate template, C1IconTemplate defaultTemplate = null)
        {
            var glyph = default(C1Icon);
            if (template != null)
                glyph = template.CreateIcon();

            // The default template is used only when the primary template is missing or produced
            // no icon. The result is null when both fail.
            if (glyph == null && defaultTemplate != null)
                glyph = defaultTemplate.CreateIcon();

            return glyph;
        }

        //To get merged range based on the type and range
        internal CellRange GetMergedCellRange(GridPanel panel, CellRange cr)
        {
            var ct = panel.CellType;
            var rng = cr;
            // Merging is skipped without a merge manager or when the row is outside the panel. In
            // those cases the input range is returned unchanged.
            if (mergeManager != null && panel.Rows.Count > 0 && rng.Row < panel.Rows.Count)
            {
                // get the data item behind the panel row
                var row = panel.Rows[rng.Row];

                // group rows in the cells panel and detail rows are always merged
                bool groupIt = (panel == cellPanel && row is GroupRow) || row is DetailRow;
                // A group row in the cells panel, or any detail row, is merged even when
                // AllowMerging is None.
                if (CachedAllowMerging != C1.WPF.FlexGrid.AllowMerging.None || groupIt)
                {
                    var mergeValue = cr;
                    switch (ct)
                    {
                        case CellType.Cell:
                            // In the cells panel, merging happens when the Cells flag is set or
                            // the row is a group or detail row. Otherwise the single-cell range is
                            // returned.
                            mergeValue = ((CachedAllowMerging & C1.WPF.FlexGrid.AllowMerging.Cells) != 0 || groupIt) ? mergeManager.GetMergedRange(this, ct, rng) : rng;
                            break;
                        case CellType.ColumnHeader:
                            mergeValue = (CachedAllowMerging & C1.WPF.FlexGrid.AllowMerging.ColumnHeaders) != 0 ? mergeManager.GetMergedRange(this, ct, rng) : rng;
                            break;
                        case CellType.ColumnFooter:
                            mergeValue = (CachedAllowMerging & C1.WPF.FlexGrid.AllowMerging.ColumnFooters) != 0 ? mergeManager.GetMergedRange(this, ct, rng) : rng;
                            break;
                        case CellType.RowHeader:
                            mergeValue = (CachedAllowMerging & C1.WPF.FlexGrid.AllowMerging.RowHeaders) != 0 ? mergeManager.GetMergedRange(this, ct, rng) : rng;
                            break;
                        case CellType.TopLeft:
                            // The top-left corner merges when AllowMerging shares any bit with
                            // AllHeaders. BottomLeft and any other cell type fall through the
                            // switch and keep the input range.
                            mergeValue = (CachedAllowMerging & C1.WPF.FlexGrid.AllowMerging.AllHeaders) != 0 ? mergeManager.GetMergedRange(this, ct, rng) : rng;
                            break;
                    }

                    return mergeValue;
                }
            }
            return cr;
        }
        //Get the sort direction of column
        internal System.ComponentModel.ListSortDirection? GetSortDirection(int columnIndex)
        {
            var cv = collectionView;
            if (cv != null)
            {
                // Sort descriptions are matched by property name, so brackets are stripped first
                // for DataView sources to match the name the view uses.
                var name = StripBracketsFromName(Columns[columnIndex].BoundPropertyName);
                foreach (var sd in cv.SortDescriptions)
                {
                    // The first matching sort description wins. If no view is set or the column is
                    // unsorted, the result is null.
                    if (sd.PropertyName == name)
                        return sd.Direction;
                }
            }
            return null;
        }
        //Get property name of column
        internal string StripBracketsFromName(string cName)
        {
            // Brackets are removed only for DataView sources. For example, "[Order Date]" becomes
            // "Order Date", while names from other sources are returned as given.
            if (collectionView.SourceCollection is DataView && cName != null)
            {
                cName = cName.Replace("]", string.Empty);
                cName = cName.Replace("[", string.Empty);
            }
            return cName;
        }

        internal SelectionManager RowStoreAccessor
        {
            get { return rowStore; }
        }

        internal GridPanel GetPanel(CellType pnl)
        {
            // BottomLeft maps to its own panel, and any unlisted cell type yields null.
            switch (pnl)
            {
                case CellType.Cell:
                    return cellPanel;
                case CellType.ColumnHeader:
                    return columnHeaderPanel;
                case CellType.RowHeader:
                    return rowHeaderPanel;
                case CellType.TopLeft:
                    return topLeftPanel;
                case CellType.ColumnFooter:
                    return columnFooterPanel;
                case CellType.BottomLeft:
                    return bottomLeftPanel;
                default:
                    return null;
            }
        }
        //Called when binding to collectionview firecollectionchanged event.
        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A full reload is considered when no columns are bound yet or the item type reported
            // by the view differs from the cached dataItemType. Otherwise the change is applied
            // incrementally.
            if (boundColumns == null || boundColumns.Count == 0 || dataItemType != GetItemType(collectionView))
            {
                // A known primitive item type never triggers a reload. A view whose item type
                // resolves to object, such as a collection of object, also falls through to the
                // incremental path.
                if (dataItemType == null || !C1.Util.Util.IsPrimitive(dataItemType))
                {
                    if (GetItemType(collectionView) != typeof(object))
                    {
                        ReloadItemsSource(false);
                        return;
                    }
                }
            }
            ApplyCollectionChange(e);
        }

        //Called when changes the rows
        internal void ApplyCollectionChange(NotifyCollectionChangedEventArgs e)
        {
            // hierarchical data: rebuild all rows, keeping collapsed groups collapsed
            if (GetChildItemsProperty() != null)
            {
                // Notifications are deferred so that the clear, rebuild and re-collapse produce a
                // single update instead of one per row.
                using (Rows.DeferNotifications())
                {
                    // Collapsed groups are remembered by their DataItem, because the GroupRow
                    // objects are replaced by RebuildRows and only the data items survive.
                    Dictionary<object, bool> collapsedGroups = new Dictionary<object, bool>();
                    for (int i = 0; i < Rows.Count; i++)
                    {
                        var gRow = Rows[i] as GroupRow;
                        if (gRow != null)
                        {
                            if (gRow.IsCollapsed && gRow.DataItem != null)
                                collapsedGroups[gRow.DataItem] = true;
                        }
                    }

                    RebuildRows(false);

                    // isRowsChanging suppresses GroupCollapsedChanged while collapsed state is
                    // reapplied to the new group rows.
                    isRowsChanging = true;
                    for (int i = 0; i < Rows.Count; i++)
                    {
                        if (Rows[i] is GroupRow gRow && collapsedGroups.ContainsKey(gRow.DataItem))
                            gRow.IsCollapsed = true;
                    }
                    isRowsChanging = false;
                }

                // The hierarchical path returns here, so the new-row position, aggregates and
                // arrange steps below do not run for it.
                return;
            }

            RowCollection rows = Rows;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    // it's easy to add new items, but we have to account for the inserted rows
                    if (CachedRowDetailsTemplate != null)
                    {
                        // add new items maintaining the row details visibility setting
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            RowWithDetails detailsRow = CreateBoundRowWithDetails(e.NewItems[i]);

                            // The row currently bound to the new data index is looked up, and the
                            // new row is inserted in front of it. With no such row, the new row is
                            // appended.
                            int rowIndex = GetRowIndex(e.NewStartingIndex + i);
                            if (rowIndex < 0)
                            {
                                // For example, with rows 0–2 bound and a new-row template at row
                                // 3, an item added at data index 3 finds no bound row. rowIndex
                                // starts at 4 and drops to 3, so the item lands just above the
                                // template.
                                rowIndex = rows.Count;

                                // if the new item comes on the empty space write it above new row template
                                if (rows.Count > 0 && rows[rows.Count - 1] is NewRowTemplate)
                                    rowIndex--;
                            }
                            rows.Insert(rowIndex, detailsRow);
                            // The detail row always goes directly below its owner row, and its
                            // visibility then follows the details visibility mode: it is collapsed
                            // unless the mode is Visible.
                            rows.Insert(rowIndex + 1, detailsRow.DetailRow);
                            detailsRow.IsCollapsed = !(CachedRowDetailsVisibilityMode == DataGridRowDetailsVisibilityMode.Visible);
                        }
                    }
                    else
                    {
                        // add new items
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            Row row = CreateBoundRow(e.NewItems[i]);

                            int rowIndex = GetRowIndex(e.NewStartingIndex + i);
                            if (rowIndex < 0)
                            {
                                rowIndex = rows.Count;

                                // if the new item comes on the empty space write it above new row template
                                if (rows.Count > 0 && rows[rows.Count - 1] is NewRowTemplate)
                                    rowIndex--;
                            }
                            rows.Insert(rowIndex, row);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:

                    // it's easy to remove items, we just have to remove the rows
                    for (int i = e.OldItems.Count - 1; i >= 0; i--)
                    {
                        int index = GetRowIndex(e.OldStartingIndex + i);
                        // If any removed item has no matching row, the whole source is reloaded
                        // and the rest of this method is skipped.
                        if (index < 0)
                        {
                            ReloadItemsSource(false);
                            return;
                        }

                        var row = rows[index];
                        rows.RemoveAt(index);

                        // Remove the dependent row for RowWithDetails rows
                        if (row is RowWithDetails)
                        {
                            // A row with details owns a separate detail row, which is removed by
                            // reference after its owner.
                            rows.Remove(((RowWithDetails)row).DetailRow);
                        }
                    }

                    // fix selected range in case rows are deleted
                    rowStore.SelectRowsInRange();

                    break;
                case NotifyCollectionChangedAction.Replace:

                    // replacing items is also easy, just rebind the rows
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        int index = GetRowIndex(e.NewStartingIndex + i);
                        if (index < 0)
                        {
                            ReloadItemsSource(false);
                            return;
                        }
                        // A replaced item is rebound in place, and only that row is invalidated
                        // across every column. A missing row triggers a full reload instead.
                        rows[index].DataItem = e.NewItems[i];
                        cellPanel.Invalidate(new CellRange(index, 0, index, Columns.Count - 1));
                    }
                    break;
                case NotifyCollectionChangedAction.Move:

                    // it's hard to move items, just refresh the entire grid
                    RebuildRows(false);
                    break;
                case NotifyCollectionChangedAction.Reset:

                    // it's hard to track added/removed items, refresh the grid
                    RebuildRows(true);
                    break;
            }

            // Add GroupRows if any
            if(e.Action != NotifyCollectionChangedAction.Reset)
            {
                CreateGroupRows(e.Action == NotifyCollectionChangedAction.Add);
            }

            cellHelper.UpdateNewRowPosition();
            ResetColumnAggregates(null, true);

            // The selection is synced to the view's current item only when editing is not enabled.
            if (!EditingEnabled)
            {
                OnCurrentItemChanged(this, e);
            }

            // done
            InvalidateArrange();
        }

        //Refresh the rows
        private void RebuildRows(bool invalidateMeta = false)
        {
            if (collectionView != null)
            {
                // OnLoadingRows and OnLoadedRows bracket the rebuild. Row changes in between are
                // deferred until the using block ends.
                OnLoadingRows(EventArgs.Empty);
                using (Rows.DeferNotifications())
                {
                    // remove bound and group rows, keeping unbound rows
                    RemoveUnboundRows();

                    // add bound rows
                    CreateBoundRows();

                    // restructure "hierarchical" group rows
                    isLayoutSuspended = true;

                    //Create GroupRow if any
                    CreateGroupRows(false);
                }

                OnLoadedRows(EventArgs.Empty);

                cellHelper.UpdateNewRowPosition();
                ResetColumnAggregates(null, true);

                //Update selected state of rows when multiple selection is support ListBox selection mode.
                if (SelectionMode == C1.WPF.FlexGrid.SelectionMode.ListBox)
                {
                    var cr = Selection;
                    for (int i = 0; i < Rows.Count; i++)
                    {
                        Rows[i].SetFlags(RowColFlags.Selected, cr.ContainsRow(i));
                    }
                }
                var evt = BitFlags.LowerSevenBits;
                if (invalidateMeta)
                {
                   // With invalidateMeta, Bit0 and Bit3 are toggled in the mask handed to
                   // InvalidateRegions, so a Reset invalidates a different set of regions than a
                   // Move.
                   evt = evt ^ BitFlags.Bit0 ^ BitFlags.Bit3;
                }
                InvalidateRegions(evt);
            }
        }

        //Remove bound and group rows, keeping unbound rows
        private void RemoveUnboundRows()
        {
            Rows.ValidateGroupRows();
            var dirtyRows = new List<Row>();

            foreach (var row in Rows)
            {
                // Only rows with no binding index that are not group rows are collected. After
                // Clear, these unbound rows are added back in their original order and everything
                // else is dropped.
                if(row.BindingDataIndex == -1 && !(row is GroupRow))
                {
                    dirtyRows.Add(row);
                }
            }

            Rows.Clear();

            foreach (var dr in dirtyRows)
            {
                Rows.Add(dr);
            }
        }

        //Because group's details are all the bottom-level rows,
        //we should arrange the group's row between the bottom-level rows 
        private int InsertGroupRows(CollectionViewGroup grp, int level, int rowIndex, Dictionary<object,GroupRow> groupRows)
        {
            // The handler is removed before it is added. Repeated rebuilds over the same group
            // therefore never attach it twice.
            var items = grp.Items as INotifyCollectionChanged;
            if (items != null)
            {
                items.CollectionChanged -= OnGroupItemsChanged;
                items.CollectionChanged += OnGroupItemsChanged;
            }
            
            GroupRow gRow;

            // An existing GroupRow for the same group is reused from the dictionary. Otherwise a
            // new one is created.
            if (!groupRows.TryGetValue(grp, out gRow))
                gRow = new GroupRow();

            gRow.Level = level;
            gRow.Group = grp;
            int firstIndex = rowIndex;
            // The return value is the row index just past this group, including its own group row.
            // A bottom-level group spans ItemCount rows, or twice that when each item also has a
            // detail row.
            if (grp.IsBottomLevel)
            {
                rowIndex += grp.ItemCount;
                if (CachedRowDetailsTemplate != null)
                {
                    rowIndex += grp.ItemCount;
                }
            }
            else
            {
                // Child groups are inserted recursively, and each call starts where the previous
                // sibling ended. For example, a parent with two child groups of 2 items each,
                // starting at 0 with groups above the data: the first child returns 3, the second
                // returns 6, and the parent inserts at 0 and returns 7 (4 items plus 3 group
                // rows).
                foreach (CollectionViewGroup cgrp in grp.Items)
                    rowIndex = InsertGroupRows(cgrp, (level + 1), rowIndex, groupRows);
            }

            // to hide a group, we hide all the *lowest-level* rows within the group
            bool parentCollapsed = false;
            if (GroupRowPosition == GroupRowPosition.AboveData)
            {
                // The new group row takes its collapsed state from the row it is about to
                // displace. Past the end of the rows it is not collapsed.
                parentCollapsed = firstIndex < Rows.Count ? Rows[firstIndex].GetFlags(RowColFlags.ParentCollapsed) : false;
                Rows.Insert(firstIndex, gRow);
            }
            else
            {
                parentCollapsed = rowIndex < Rows.Count ? Rows[rowIndex].GetFlags(RowColFlags.ParentCollapsed) : false;
                Rows.Insert(rowIndex, gRow);
            }
                
            gRow.SetFlags(RowColFlags.Collapsed, parentCollapsed);
            // Adding one accounts for the group row just inserted, whether it went above or below
            // the data.
            return rowIndex + 1;
        }

        //Called when a group's items collection changed
        private void OnGroupItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed items that are collections themselves are unsubscribed, so nested groups
            // that have left the view no longer report changes.
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    var source = item as INotifyCollectionChanged;
                    if (source != null)
                        source.CollectionChanged -= OnGroupItemsChanged;
                }
            }
            // mark group rows as dirty
            isLayoutSuspended = true;
        }

        //Called when the current item of the collection view changed
        private void OnCurrentItemChanged(object sender, EventArgs e)
        {
            // The grid follows the current item only when it is bound, not editing, not already
            // syncing, synchronized and non-empty.
            if (collectionView != null && !EditingEnabled && !isColumnsChanging && IsSynchronizedWithCurrentItem && Rows.Count != 0)
            {
                SyncSelection(true);
                var sel = Selection;
                int rowIndex = GetRowIndex(collectionView.CurrentPosition);
                // The selection moves only when the current item sits on a different display row.
                // It then collapses to that single row and scrolls into view if KeepCurrentVisible
                // is set.
                if (rowIndex != sel.Row)
                {
                    sel.Row = sel.Row2 = rowIndex;
                    Select(sel, false);
                    if (KeepCurrentVisible)
                    {
                        ScrollIntoView(rowIndex, -1);
                    }
                }
            }
        }

        //Sync the columns width with the root grid
        internal void SyncColumnsWidth()
        {
            // Widths are taken from the root grid only when a root exists and this grid owns its
            // column collection.
            if (_root != null && Columns != null && Columns.Grid == this)
            {
                double width = GridExtensions.GetColumn1Width(_root);
                Columns.SyncColumnsWidth(width);
            }
        }

        //Get the properties of the bound items used to generate columns
        private Dictionary<string, BoundPropertyInfo> GetBoundColumnInfos()
        {
            var bindingInfo = new Dictionary<string, BoundPropertyInfo>();
            if (collectionView != null)
            {
                // dataItemType is refreshed as a side effect. OnSourceCollectionChanged later
                // compares against it to decide on a reload.
                dataItemType = GetItemType(collectionView);
                object item = collectionView.CurrentItem;
                // Without a current item, the first item of the source is sampled instead. Both
                // are null for an empty source.
                if (item == null)
                {
                    foreach (var first in collectionView.SourceCollection)
                    {
                        item = first;
                        break;
                    }
                }

                // An ITypedList source takes priority over the item's own descriptors. Dictionary
                // keys keep the raw property name, while the stored name is escaped.
                var typedList = collectionView.SourceCollection as ITypedList;
                if (typedList != null)
                {
                    foreach (PropertyDescriptor pd in typedList.GetItemProperties(null))
                    {
                        var name = ObjectEx.EscapeName(pd.Name);
                        bindingInfo[pd.Name] = new BoundPropertyInfo(name, pd.DisplayName, pd.PropertyType, pd.IsReadOnly);
                    }
                    return bindingInfo;
                }

                // A sampled item that describes itself supplies the properties next.
                var typeDescriptor = item as ICustomTypeDescriptor;
                if (typeDescriptor != null)
                {
                    foreach (PropertyDescriptor pd in typeDescriptor.GetProperties())
                    {
                        var name = ObjectEx.EscapeName(pd.Name);
                        bindingInfo[pd.Name] = new BoundPropertyInfo(name, pd.DisplayName, pd.PropertyType, pd.IsReadOnly);
                    }
                    return bindingInfo;
                }

                // Otherwise public properties are read by reflection. Indexers are skipped, and a
                // primitive or unknown item type yields an empty dictionary.
                if (dataItemType != null && !C1.Util.Util.IsPrimitive(dataItemType))
                {
                    foreach (PropertyInfo pi in dataItemType.GetProperties())
                    {
                        var indexParameters = pi.GetIndexParameters();
                        if (indexParameters == null || indexParameters.Length == 0)
                        {
                            bindingInfo[pi.Name] = new BoundPropertyInfo(pi);
                        }
                    }
                }
            }
            return bindingInfo;
        }

        //Get the type of the items in the collection view
        private Type GetItemType(ICollectionView view)
        {
            if (view != null)
            {
                // The current item's runtime type comes first. Next is the T of a generic
                // IEnumerable<T> found on the source type. The last fallback is the first non-null
                // item. For example, a List<int> source with no current item yields int.
                if (view.CurrentItem != null)
                    return view.CurrentItem.GetType();

                if (view.SourceCollection != null)
                {
                    var enumerableType = view.SourceCollection.GetType().GetInterface(typeof(IEnumerable<>).Name, true);
                    if (enumerableType != null)
                        return enumerableType.GetGenericArguments()[0];
                }

                foreach (var item in view.SourceCollection)
                {
                    if (item != null)
                        return item.GetType();
                }
            }
            return null;
        }

        //Clear auto-generated columns
        private void RemoveAutoGeneratedColumns()
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].AutoGenerated)
                {
                    // After a removal the index is stepped back, so the column that shifted into
                    // slot i is also checked.
                    Columns.RemoveAt(i);
                    i--;
                }
            }
        }

        private void GenerateColumns(Dictionary<string, BoundPropertyInfo> bindingInfo)
        {
            // no binding info, but a list of primitives: generate one column per row
            if (bindingInfo.Count == 0 && collectionView != null)
            {
                var type = GetItemType(collectionView);
                if (C1.Util.Util.IsPrimitive(type))
                {
                    var col = new Column();
                    col.Initialize(type);
                    var e = new AutoGeneratingColumnEventArgs(null, col);
                    OnAutoGeneratingColumn(e);
                    // Each generated column can be vetoed through AutoGeneratingColumn before it
                    // is added.
                    if (!e.Cancel)
                    {
                        Columns.Add(col);
                    }
                }
                return;
            }

            // generate a column for each bound property
            foreach (BoundPropertyInfo pd in bindingInfo.Values)
            {
                var col = new Column();
                col.Initialize(pd, columnValueConverter, false);
                var e = new AutoGeneratingColumnEventArgs(pd.SourceProperty, col);
                OnAutoGeneratingColumn(e);
                if (!e.Cancel)
                {
                    Columns.Add(col);
                }
            }
            // Attributes are applied only on the property path. The primitive case has already
            // returned.
            GridFinalizer.ApplyAttributes(this);
        }

        //Validate the GridLength which entered by user
        private bool TryParseGridLength(string value, out GridLength width)
        {
            // On failure the method returns false and width keeps this Auto value. A null value
            // throws at the Equals call.
            width = new GridLength(1.0, GridUnitType.Auto);
            if (value.Equals("auto", StringComparison.OrdinalIgnoreCase))
                return true;

            double d = 1.0;
            GridUnitType gridUnitType = GridUnitType.Pixel;

            // A trailing star selects star sizing and is stripped before parsing. For example,
            // "2*" gives Star 2, "120" gives Pixel 120, and "abc" returns false.
            if (value.EndsWith("*"))
            {
                gridUnitType = GridUnitType.Star;
                value = value.Substring(0, value.Length - 1);
            }

            //Here we have to handle where the user provides value as a point value (double and pixel)
            //Or only in star (*) sign
            if (value.Length == 0 || double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
            {
                width = new GridLength(d, gridUnitType);
                return true;
            }

            return false;
        }

        // get copy of selected cells to place in clipboard
        private string BuildClipboardText(CellRange cr, ClipboardCopyMode mode, bool selectionOnly, bool unboundData = false)
        {
            // out of range
            if (!cr.IsValid)
                return string.Empty;

            // Nothing is copied while an editor is open or when the copy mode is None.
            if ((ActiveEditor != null) || (mode == C1.WPF.FlexGrid.ClipboardCopyMode.None))
                return string.Empty;

            // build string to send to clipboard
            var clipSb = new StringBuilder();

            // determine whether we're dealing with selected rows or columns rather than cells
            var isRows = false;
            var isCols = false;

            if (selectionOnly)
            {
                for (int r = 0; r < Rows.Count; r++)
                {
                    if (Rows[r].Selected)
                    {
                        isRows = true;
                        break;
                    }
                }

                for (int c = 0; c < Columns.Count; c++)
                {
                    if (Columns[c].Selected)
                    {
                        isCols = true;
                        break;
                    }
                }

                // if we've got any selected rows or columns, alter the selection range
                if (isRows || isCols)
                {
                    // If any row or column is flagged selected, the range grows to the whole grid
                    // and the flags filter what is copied. Selected rows take precedence, so
                    // isCols stays true only when no row is selected.
                    cr.SetRange(0, 0, Rows.Count - 1, Columns.Count - 1);
                    isCols = !isRows;
                }
                else if (SelectionMode == C1.WPF.FlexGrid.SelectionMode.Row || SelectionMode == C1.WPF.FlexGrid.SelectionMode.RowRange)
                {
                    // Row selection modes widen the range to every column, and column modes widen
                    // it to every row.
                    cr.Column = 0;
                    cr.Column2 = Columns.Count - 1;
                }
                else if (SelectionMode == C1.WPF.FlexGrid.SelectionMode.Column || SelectionMode == C1.WPF.FlexGrid.SelectionMode.ColumnRange)
                {
                    cr.Row = 0;
                    cr.Row2 = Rows.Count - 1;
                }
            }
            // header?
            if (mode == C1.WPF.FlexGrid.ClipboardCopyMode.IncludeColumnHeaders || mode == C1.WPF.FlexGrid.ClipboardCopyMode.IncludeAllHeaders)
            {
                for (int ih = 0; ih < ColumnHeaders.Rows.Count; ih++)
                {
                    bool first;

                    // Row Header
                    if (mode == C1.WPF.FlexGrid.ClipboardCopyMode.IncludeAllHeaders)
                    {
                        for (var ic = 0; ic < TopLeftCells.Columns.Count; ic++)
                        {
                            // In IncludeAllHeaders mode, each header line starts with one
                            // tab-terminated field per top-left column, so the header text lines
                            // up above the row-header fields.
                            var thldat = unboundData ? TopLeftCells.GetUnboundData(ih, ic) : TopLeftCells.GetDataFormatted(ih, ic);
                            var thlStr = thldat != null ? thldat.ToString() : string.Empty;
                            thlStr = thlStr.Replace('\t', ' ');
                            clipSb.AppendFormat("{0}\t", thlStr);
                        }
                    }

                    //Column Headers
                    first = true;
                    for (int c = cr.LeftColumn; c <= cr.RightColumn; c++)
                    {
                        if (Columns[c].Visible)
                        {
                            if (!isCols || Columns[c].Selected)
                            {
                                if (!first)
                                {
                                    clipSb.Append('\t');
                                }
                                first = false;
                                var cColName = ColumnHeaders.GetDataFormatted(ih, c) as string;
                                // An empty header cell falls back to the column's display name.
                                // Tabs are replaced with spaces so they cannot split a field.
                                var colHeader = cColName == null || cColName == string.Empty ? Columns[c].GetHeaderDisplayName() : cColName.ToString();

                                if (colHeader != null)
                                {
                                    clipSb.Append(colHeader.Replace('\t', ' '));
                                }
                            }
                        }
                    }
                    clipSb.AppendLine();
                }
            }

            for (int r = cr.TopRow; r <= cr.BottomRow; r++)
            {
                if (Rows[r].Visible)
                {
                    if (!isRows || Rows[r].Selected)
                    {
                        // row header
                        if (mode == C1.WPF.FlexGrid.ClipboardCopyMode.IncludeRowHeaders || mode == C1.WPF.FlexGrid.ClipboardCopyMode.IncludeAllHeaders)
                        {
                            // Visible row-header fields are each written with a trailing tab, so
                            // the cell values that follow start in the next field.
                            for (var rc = 0; rc < RowHeaders.Columns.Count; rc++)
                            {
                                if (RowHeaders.Columns[rc].Visible)
                                {
                                    if (!isCols || RowHeaders.Columns[rc].Selected)
                                    {
                                        var hdat = RowHeaders.GetDataFormatted(r, rc);
                                        var hStr = hdat != null ? hdat.ToString() : string.Empty;
                                        hStr = hStr.Replace('\t', ' ');
                                        clipSb.AppendFormat("{0}\t", hStr);
                                    }
                                }
                            }
                        }

                        // Cells
                        var fir = true;
                        // Cells within a row are tab-separated with no trailing tab. Each row ends
                        // with a line break, and hidden rows and columns are omitted.
                        for (int c = cr.LeftColumn; c <= cr.RightColumn; c++)
                        {
                            if (Columns[c].Visible)
                            {
                                if (!isCols || Columns[c].Selected)
                                {
                                    if (!fir)
                                    {
                                        clipSb.Append('\t');
                                    }
                                    fir = false;

                                    var cellVal = unboundData ? Cells.GetUnboundData(r, c)?.ToString() : Cells.GetDataFormatted(r, c) as string;

                                    if (string.IsNullOrEmpty(cellVal))
                                    {
                                        // for GroupRow we have to show the header value
                                        var gRow = Rows[r] as GroupRow;
                                        // An empty cell of a group row that sits in the leftmost
                                        // column position gets the group header text produced by
                                        // the group header converter.
                                        if (gRow != null && Columns[c].Left == 0)
                                            cellVal = (string)ResolveGroupHeaderConverter().Convert(null, typeof(string), gRow, GetCulture());
                                    }
                                    var cStr = cellVal != null ? cellVal.ToString() : string.Empty;
                                    cStr = cStr.Replace('\t', ' ');
                                    clipSb.Append(cStr);
                                }
                            }
                        }

                        clipSb.AppendLine();
                    }
                }
            }

            // done
            return clipSb.ToString();
        }

        //Get equivalent culture
        internal CultureInfo GetCulture()
        {
            // The culture is recomputed only when the Language property differs from the cached
            // value, so repeated calls reuse one CultureInfo.
            if (cachedCulture == null || cachedLanguage != Language)
            {
                cachedLanguage = Language;
                cachedCulture = C1.Util.Util.GetEquivalentCulture(cachedLanguage);
            }

            return cachedCulture;
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Timers;

namespace C1.WPF.DataGrid
{
	/// <summary>
	/// Provides default implementation of <see cref="IDataGridInputHandlingStrategy"/> 
	/// </summary>
	public class DataGridDefaultInputHandlingStrategy : IDataGridInputHandlingStrategy
	{
		#region Properties and Singletons

		/// <summary>
		/// Gets the <see cref="C1DataGrid"/> instance
		/// </summary>
		public C1DataGrid DataGrid { get; private set; }

		/// <summary>
		/// Gets the <see cref="DataGridSelectionManager"/> instance
		/// </summary>
		public DataGridSelectionManager SelectionManager 
		{
			get { return DataGrid.Model.SelectionManager; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DataGridDefaultInputHandlingStrategy"/> class.
		/// </summary>
		/// <param name="dataGrid">The <see cref="C1DataGrid"/> instance</param>
		public DataGridDefaultInputHandlingStrategy(C1DataGrid dataGrid)
		{
			DataGrid = dataGrid;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Handles the key down event.
		/// </summary>
		/// <param name="e">A <see cref="System.Windows.Input.KeyEventArgs"/> instance</param>
		public virtual void HandleKeyDown(System.Windows.Input.KeyEventArgs e)
		{
			var handled = e.Handled;
			// Pulls modifier state from the keyboard so the internal overload can also be driven
			// with synthetic keys.
			HandleKeyDown(e.Key, KeyboardUtil.Ctrl, KeyboardUtil.Shift, ref handled, e.OriginalSource, e);
			e.Handled = handled;
		}

		/// <summary>
		/// Handles the key down event.
		/// </summary>
		/// <param name="key">The key</param>
		/// <param name="ctrl">Indicates whether Ctrl button is pressed</param>
		/// <param name="shift">Indicates whether Shift button is pressed</param>
		/// <param name="handled">Indicates whether event is handled</param>
		/// <param name="originalSource">The original event source</param>
		/// <param name="originalEventArgs">The original arguments</param>
		internal void HandleKeyDown(Key key, bool ctrl, bool shift, ref bool handled, Object originalSource, KeyEventArgs originalEventArgs)
		{
			try
			{
				if (DataGrid.CurrentCell != null && DataGrid.CurrentCell.IsEditing)
				{
					var currentCell = DataGrid.CurrentCell;
					switch (key)
					{
						case Key.Return:

							{
								bool goToCell = false;
								var oldRow = currentCell.Row;
								var oldRowIndex = oldRow.Index;
								// The edit is committed first. Moving down only makes sense once
								// the row has been saved, which is why the old row and its index
								// are taken before the commit.
								if (DataGrid.EndEditRow(true))
								{
									var cell = DataGrid.CurrentCell;
									if (cell != null)
									{
										// If the committed item row kept its index, Enter moves
										// down one row. If committing moved the row, for example
										// by re-sorting, or it was a new row, the cell stays where
										// the grid put it.
										if (oldRow.Type == DataGridRowType.Item && oldRowIndex == cell.Row.Index)
										{
											GoToDownCell(cell);
										}
										else
										{
											SetCurrentCell(cell, false, false);
										}
									}
									else
									{
										// Committing can leave no current cell. In that case the
										// row that now holds the old index becomes current, if
										// that index is still in range.
										if (oldRowIndex >= 0 && oldRowIndex < DataGrid.Rows.Count)
										{
											DataGridRow row = DataGrid.Rows[oldRowIndex];
											if (row != null)
												DataGrid.CurrentRow = row;
										}
									}
									goToCell = true;
								}
								else
									goToCell = true;
								if (goToCell)
								{
									DataGrid.ScrollIntoView();
									handled = true;
								}
								break;
							}

						case Key.Escape:
							if (DataGrid.EndEdit(false, true))
							{
								handled = true;
							}
							break;


						case Key.Tab:
							{
								DataGridCell cell;
								if (shift)
									cell = GetPreviousEditableCell(currentCell);
								else
									cell = GetNextEditableCell(currentCell);
								// Leaving a new row by Tab commits it first. The target is then
								// recomputed as the first editable cell, or the last one with
								// Shift, of the row object that now holds the committed item.
								if (currentCell.Row is DataGridNewRow)
								{
									if (cell == null || cell.Row != currentCell.Row)
									{
										if (DataGrid.EndNewRow(true))
										{
											if (shift)
												cell = GetRightCell(currentCell.Row);
											else
												cell = GetLeftCell(currentCell.Row);
										}
									}
								}
								if (cell != null)
								{
									SetCurrentCell(cell, false, false);
									DataGrid.BeginEdit();
									handled = true;
								}
								else
								{
									// No editable cell is left in this direction. If only the
									// bottom row follows, focus leaves the grid; otherwise the
									// edit is just committed.
									var row = GetNextVisibleRow(currentCell.Row);
									if (row != null && row.Type == DataGridRowType.Bottom)
									{
										DataGrid.MoveFocus(new TraversalRequest(shift ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next));
										// This sets the event's own flag as well as the local one,
										// so the focus move is not undone by default Tab handling.
										originalEventArgs.Handled = true;
										handled = true;
									}
									else
										DataGrid.EndEdit(true, true);
								}
								break;
							}
						default:
							break;
					}
				}
				else if (originalSource == DataGrid || DataGrid.HasFocusWithin())
				{
					// original source can be DataGridDataPresenter in case of loose focus, grouping and etc.
					if (DataGrid.CurrentRow != null && DataGrid.CurrentRow.IsEditing && key == Key.Escape)
					{
						if (DataGrid.EndEditRow(false))
							handled = true;
					}
					else
					{
						switch (key)
						{
							case Key.Left:
								if (ctrl)
								{
									if (GoToLeftMostCell(DataGrid.CurrentCell, shift, false))
										handled = true;
								}
								else
								{
									if (GoToLeftCell(DataGrid.CurrentCell))
										handled = true;
								}
								break;

							case Key.Right:
								if (ctrl)
								{
									if (GoToRightMostCell(DataGrid.CurrentCell, shift, false))
										handled = true;
								}
								else
								{
									if (GoToRightCell(DataGrid.CurrentCell))
										handled = true;
								}
								break;

							case Key.Up:
								if (ctrl)
								{
									if (GoToTopCell(DataGrid.CurrentCell, shift, false))
										handled = true;
								}
								else
								{
									if (GoToUpCell(DataGrid.CurrentCell))
										handled = true;
								}
								break;

							case Key.Down:
								if (ctrl)
								{
									if (GoToBottomCell(DataGrid.CurrentCell, shift, false))
										handled = true;
								}
								else
								{
									if (GoToDownCell(DataGrid.CurrentCell))
										handled = true;
								}
								break;

							case Key.Home:
								if (ctrl)
								{
									if (GoToFirstCell(DataGrid, shift, false))
										handled = true;
								}
								else
								{
									if (GoToLeftMostCell(DataGrid.CurrentCell))
										handled = true;
								}
								break;

							case Key.End:
								if (ctrl)
								{
									if (GoToLastCell(DataGrid, shift, false))
										handled = true;
								}
								else
								{
									if (GoToRightMostCell(DataGrid.CurrentCell))
										handled = true;
								}
								break;
							case Key.Return:
								if (DataGrid.EndNewRow(true))
									handled = true;
								break;

							case Key.Delete:
								if (DataGrid.CanUserRemoveRows && DataGrid.IsRemovingRowsAllowed)
								{
									try
									{
										List<DataGridRow> rows = new List<DataGridRow>();
										// Selected group rows add their child rows. The Contains
										// checks keep a row selected both directly and through its
										// group from being removed twice.
										foreach (DataGridRow row in DataGrid.Selection.SelectedRows)
										{
											if (row.Type == DataGridRowType.Item)
											{
												if (!rows.Contains(row))
													rows.Add(row);
											}
											else if (row.Type == DataGridRowType.Group)
											{
												foreach (DataGridRow childRow in ((DataGridGroupRow)row).Rows)
												{
													if (!rows.Contains(childRow))
														rows.Add(childRow);
												}
											}
										}
										// Failures while removing are swallowed, but the key still
										// counts as handled so Delete does nothing further.
										DataGrid.RemoveRows(rows.ToArray());
										// Resyncs the current row after removal. The removed
										// current row could otherwise stay current.
										DataGrid.Model.UpdateCurrentRowFromDataSource();
									}
									catch { }
									handled = true;
								}
								break;
							case Key.F2:
								if (DataGrid.CanUserEditRows && DataGrid.BeginEdit())
									handled = true;
								break;

							case Key.Insert:
								if (DataGrid.BeginNewRow())
									handled = true;
								break;

							case Key.Next:
								if (DataGrid.PageDown(true))
									handled = true;
								break;

							case Key.Prior:
								if (DataGrid.PageUp(true))
									handled = true;
								break;
							case Key.Add:
								if (ctrl && DataGrid.CurrentCell != null && DataGrid.CurrentCell.Row.ActualCanUserToggleDetails)
								{
									DataGrid.CurrentCell.Row.DetailsVisibility = System.Windows.Visibility.Visible;
									handled = true;
								}
								break;
							case Key.Subtract:
								if (ctrl && DataGrid.CurrentCell != null)
								{
									DataGrid.CurrentCell.Row.DetailsVisibility = System.Windows.Visibility.Collapsed;
									handled = true;
								}
								break;
							case Key.C:
								if (ctrl)
								{
									try
									{
										if ((DataGrid.ClipboardCopyMode & DataGridClipboardCopyMode.Copy) == DataGridClipboardCopyMode.Copy)
										{
											var content = GetClipboardContent();
											if (content != null)
											{
												// Nothing reaches the clipboard when the copy mode
												// lacks the Copy flag. Clipboard errors are ignored
												// and leave the key unhandled.
												Clipboard.SetText(content);
												handled = true;
											}
										}
									}
									catch (System.Security.SecurityException) { }
									catch { }
								}
								break;
							case Key.V:
								if (ctrl && DataGrid.IsEditingRowsAllowed && DataGrid.CurrentCell != null)
								{
									try
									{
										if ((DataGrid.ClipboardPasteMode & DataGridClipboardPasteMode.Paste) == DataGridClipboardPasteMode.Paste)
										{
											var cont = Clipboard.GetText();
											SetClipboardContent(cont);
											handled = true;
										}
									}
									catch { }
								}
								break;
							case Key.A:
								if (ctrl && (DataGrid.Selection.SelectAll()))
									handled = true;
								break;

							case Key.X:
								if (ctrl && DataGrid.CanUserRemoveRows && DataGrid.IsRemovingRowsAllowed)
								{
									try
									{
										if ((DataGrid.ClipboardCopyMode & DataGridClipboardCopyMode.Copy) == DataGridClipboardCopyMode.Copy)
										{
											var cut = GetClipboardContent();
											if (cut != null)
											{
												// Cut writes the clipboard before removing anything.
												// If the clipboard write throws, no rows are
												// removed.
												Clipboard.SetText(cut);
												List<DataGridRow> rows = new List<DataGridRow>();
												foreach (DataGridRow row in DataGrid.Selection.SelectedRows)
												{
													if (row.Type == DataGridRowType.Item)
													{
														if (!rows.Contains(row))
															rows.Add(row);
													}
													else if (row.Type == DataGridRowType.Group)
													{
														foreach (DataGridRow childRow in ((DataGridGroupRow)row).Rows)
														{
															if (!rows.Contains(childRow))
																rows.Add(childRow);
														}
													}
												}
												DataGrid.RemoveRows(rows.ToArray());
												DataGrid.Model.UpdateCurrentRowFromDataSource();
											}
										}
									}
									catch (System.Security.SecurityException) { }
									catch { }
									// Cut counts as handled whenever removal is allowed, even when
									// nothing was copied.
									handled = true;
								}
								break;
							case Key.Tab:
								FocusNextElement(shift, ref handled, originalSource);
								break;
							default:
								break;
						}
					}
				}
				else if (originalEventArgs.Key == Key.Tab)
				{
					FocusNextElement(shift, ref handled, originalSource);
				}
			}
			catch (DataGridFinalizeEditingException)
			{
				// Ending an edit was refused. Focus goes back to the editor's first tab stop. It
				// is queued on the dispatcher so it runs after the current key processing.
				if (DataGrid.CurrentCell != null && DataGrid.CurrentCell.IsEditing && DataGrid.CurrentCell.Presenter != null
					&& DataGrid.CurrentCell.Presenter.Content is DependencyObject)
				{
					var c = DataGridHelpers.FindFirstTabStop(DataGrid.CurrentCell.Presenter.Content as DependencyObject);
					if (c != null)
						PlatformIndependent.BeginInvoke(DataGrid.Dispatcher, () => c.Focus());
				}
			}
		}

		private void FocusNextElement(bool shift, ref bool handled, Object originalSource)
		{
			var ct = originalSource as Control;
			if (ct != null)
			{
				// If Tab can move to another control inside the same cell, the framework is left
				// to do it and the key is not handled here.
				if (CheckFocusInCell(ct, shift))
					return;
			}
			FrameworkElement logFocusedElement = PlatformIndependent.C1GetLogicalFocusedElement(DataGrid);
			if (logFocusedElement != null)
			{
				DataGridCell cellByFocusedElem = DataGrid.GetCellFromFrameworkElement(logFocusedElement);
				// Focus is inside the grid but not in a cell, for example on a header. It is moved
				// into the current cell's editor, or out of the grid if there is no current cell.
				if (cellByFocusedElem == null && DataGrid.HasFocusWithin())
				{
					cellByFocusedElem = DataGrid.CurrentCell;
					if(cellByFocusedElem == null)
					{
						// This reads the physical Shift state instead of the shift parameter.
						DataGrid.MoveFocus(new TraversalRequest(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next));
						handled = true;
						return;
					}
					if(cellByFocusedElem.Presenter != null)
					{
						var elem = cellByFocusedElem.Presenter.Content as FrameworkElement;
						if(elem != null)
						{
							var g = DataGridHelpers.FindFirstTabStop(elem);
							if (g != null)
							{
								g.Focus();
							}
							else
							{
								cellByFocusedElem.Presenter.Focus();
							}
						}
					}
					handled = true;
					return;
				}
				if (cellByFocusedElem != null)
				{
					DataGridColumn column;
					int rowIndex = cellByFocusedElem.Row.Index;
					if (shift)
					{
						column = GetPreviousVisibleColumn(cellByFocusedElem.Column);
						if (column == null)
						{
							// Shift+Tab from the first column of row 0 leaves the grid when
							// TabNavigation is Continue. In other modes it wraps to the last row.
							if (rowIndex == 0 && KeyboardNavigation.GetTabNavigation(DataGrid) == KeyboardNavigationMode.Continue)
							{
								DataGrid.Focus();
								DataGrid.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
								handled = true;
								return;
							}
							column = GetRightMostVisibleColumn(DataGrid);
							if (rowIndex > 0)
								rowIndex--;
							else
							{
								// The wrap skips a trailing new row so Shift+Tab lands on the last
								// real row.
								rowIndex = DataGrid.Rows.Count - 1;
								if (DataGrid.Rows[rowIndex] is DataGridNewRow)
									rowIndex--;
							}
						}
					}
					else
					{
						column = GetNextVisibleColumn(cellByFocusedElem.Column);
						if (column == null)
						{
							DataGridRow nextR = GetNextVisibleRow(cellByFocusedElem.Row);
							if (nextR != null && nextR.Type == DataGridRowType.Bottom)
							{
								DataGrid.Focus();
								DataGrid.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
								handled = true;
								return;
							}
							int r = DataGrid.Rows.Count;
							// Tab from the last column of the last row leaves the grid only when
							// TabNavigation is Continue. Otherwise it wraps to row 0.
							if (rowIndex == r - 1 && KeyboardNavigation.GetTabNavigation(DataGrid) == KeyboardNavigationMode.Continue)
							{
								DataGrid.Focus();
								DataGrid.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
								handled = true;
								return;
							}
							column = GetLeftMostVisibleColumn(DataGrid);
							if (rowIndex < r - 1)
							{
								rowIndex++;
								// Tab never lands in the new row. Reaching it wraps to row 0.
								if (DataGrid.Rows[rowIndex] is DataGridNewRow)
									rowIndex = 0;
							}
							else
							{
								rowIndex = 0;
							}
						}
					}
					if (column != null)
					{
						DataGridCell focusedCell = DataGrid[rowIndex, column.Index];
						// The target is scrolled in and laid out first, so its presenter exists
						// before the code tries to focus its editor.
						DataGrid.ScrollIntoView(rowIndex, column.DisplayIndex);
						DataGrid.UpdateLayout();
						if (focusedCell.Presenter != null)
						{
							var elem = focusedCell.Presenter.Content as FrameworkElement;
							if (elem != null)
							{
								var uiElement = DataGridHelpers.FindFirstTabStop(elem);
								if (uiElement != null)
								{
									DataGrid.CurrentCell = focusedCell;
									uiElement.Focus();
								}
								else
								{
									DataGrid.CurrentCell = focusedCell;
									focusedCell.Presenter.Focus();
								}
							}
						}
						SetCurrentCell(focusedCell, false, false);
						handled = true;
					}
				}
			}
		}

		private bool CheckFocusInCell(Control ctr, bool shift)
		{
			// Checks whether the focused control has a neighbour in the same cell presenter. Left
			// and right are swapped for right-to-left layout so Tab still means "forward".
			DataGridCellPresenter parentCellPr = VTreeHelper.GetParentOfType(ctr, typeof(DataGridCellPresenter)) as DataGridCellPresenter;
			if (parentCellPr != null)
			{
				DependencyObject ui = null;
				if (shift)
				{
					// Shift moves backwards: left in left-to-right layout, right in right-to-left
					// layout.
					ui = ctr.PredictFocus(DataGrid.FlowDirection == System.Windows.FlowDirection.RightToLeft ? FocusNavigationDirection.Right: FocusNavigationDirection.Left);
				}
				else
				{
					ui = ctr.PredictFocus(DataGrid.FlowDirection != System.Windows.FlowDirection.RightToLeft ? FocusNavigationDirection.Right : FocusNavigationDirection.Left);
				}
					
				if(ui != null)
				{ 
					DataGridCellPresenter parentCellPrForUi = VTreeHelper.GetParentOfType(ui, typeof(DataGridCellPresenter)) as DataGridCellPresenter;
					if (parentCellPrForUi == parentCellPr)
						return true;
				}
				// Falls back to vertical prediction so stacked editors inside one cell are reached
				// too.
				ui = shift ? ctr.PredictFocus(FocusNavigationDirection.Up) : ctr.PredictFocus(FocusNavigationDirection.Down);
				if (ui != null)
				{
					DataGridCellPresenter parentCellPrForUi = VTreeHelper.GetParentOfType(ui, typeof(DataGridCellPresenter)) as DataGridCellPresenter;
					if (parentCellPrForUi == parentCellPr)
						return true;
				}
			}
			return false;
		}
		

		/// <summary>
		/// Selects the top left visible cell of the DataGrid.
		/// </summary>
		/// <param name="dataGrid">The DataGrid to update.</param>
		/// <param name="ctrl">True if Crtl key is pressed</param>
		/// <param name="shift">True if Shift key is pressed</param>
		public virtual bool GoToFirstCell(C1DataGrid dataGrid, bool shift, bool ctrl)
		{
			return SetCurrentCell(dataGrid[GetTopVisibleRow(dataGrid), GetLeftMostVisibleColumn(dataGrid)], shift, ctrl);
		}

		/// <summary>
		/// Selects the bottom right visible cell of the DataGrid.
		/// </summary>
		/// <param name="dataGrid">The DataGrid to update.</param>
		/// <param name="ctrl">True if Crtl key is pressed</param>
		/// <param name="shift">True if Shift key is pressed</param>
		public virtual bool GoToLastCell(C1DataGrid dataGrid, bool shift, bool ctrl)
		{
			return SetCurrentCell(dataGrid[GetBottomVisibleRow(dataGrid), GetRightMostVisibleColumn(dataGrid)], shift, ctrl);
		}

		/// <summary>
		/// Goes to the right most cell.
		/// </summary>
		/// <param name="currentCell">The current cell.</param>
		/// <returns></returns>
		public bool GoToRightMostCell(DataGridCell currentCell)
		{
			return GoToRightMostCell(currentCell, KeyboardUtil.Shift, KeyboardUtil.Ctrl);
		}

		/// <summary>
		/// Goes to the right most cell in same row of current cell.
		/// </summary>
		/// <param name="currentCell">Current cell</param>
		/// <param name="ctrl">True if Crtl key is pressed</param>
		/// <param name="shift">True if Shift key is pressed</param>
		/// <returns>
		/// True if the specified cell is now the current cell, false if the cell could not be made current.
		/// </returns>
		public virtual bool GoToRightMostCell(DataGridCell currentCell, bool shift, bool ctrl)
		{
			DataGridCell focusTarget = GetRightMostCell(currentCell);
			return SetCurrentCell(focusTarget, shift, ctrl);
		}

		/// <summary>
		/// Goes to the left most cell.
		/// </summary>
		/// <param name="currentCell">The current cell.</param>
		/// <returns></returns>
		public bool GoToLeftMostCell(DataGridCell currentCell)
		{
			return GoToLeftMostCell(currentCell, KeyboardUtil.Shift, KeyboardUtil.Ctrl);
		}

		/// <summary>
		/// Goes to the left most cell in same row of current cell.
		/// </summary>
		/// <param name="currentCell">Current cell</param>
		/// <param name="ctrl">True if Crtl key is pressed</param>
		/// <param name="shift">True if Shift key is pressed</param>
		/// <returns>
		/// True if the current cell has been changed to the specified cell; false if the cell could not be made current.
		/// </returns>
		public virtual bool GoToLeftMostCell(DataGridCell currentCell, bool shift, bool ctrl)
		{
			DataGridCell focusTarget = GetLeftMostCell(currentCell);
			return SetCurrentCell(focusTarget, shift, ctrl);
		}

		/// <summary>
		/// Goes to the right cell.
		/// </summary>
		/// <param name="currentCell">The current cell.</param>
		/// <returns></returns>
		public bool GoToRightCell(DataGridCell currentCell)
		{
			return GoToRightCell(currentCell, KeyboardUtil.Shift, KeyboardUtil.Ctrl);
		}

		/// <summary>
		/// Goes to the cell in next column of same row of current cell.
		/// </summary>
		/// <param name="currentCell">Current cell</param>
		/// <param name="ctrl">True if Crtl key is pressed</param>
		/// <param name="shift">True if Shift key is pressed</param>
		/// <returns>
		/// True if the specified cell is now the current cell, false if the cell could not be made current.
		/// </returns>
		public virtual bool GoToRightCell(DataGridCell currentCell, bool shift, bool ctrl)
		{
			if (currentCell != null)
			{
				C1DataGrid dataGrid = currentCell.DataGrid;
				DataGridRow row = currentCell.Row;
				switch (row.Type)
				{
					case DataGridRowType.Item:
					case DataGridRowType.New:
						{
							// Starts from the bottom-right cell of a span, so moving right steps
							// past the whole merged block.
							DataGridColumn column = GetNextVisibleColumn(dataGrid.Viewport.GetTopLeftAndBottomRightCellFromCell(currentCell).BottomRightCell.Column);
							if (column != null)
							{
								DataGridCell focusTarget = dataGrid[row, column];
								return SetCurrentCell(focusTarget, shift, ctrl);
							}
						}
						break;
					case DataGridRowType.Group:
						var gr = (DataGridGroupRow)row;
						// Right arrow on a group row expands it instead of moving.
						gr.GroupRowsVisibility = Visibility.Visible;
						dataGrid.ScrollIntoView();
						return true;
					default:
						break;
				}
			}
			return false;
		}
	
		/// <summary>
		/// Goes to the left cell.
		/// </summary>
		/// <param name="currentCell">The current cell.</param>
		/// <returns></returns>
		public bool GoToLeftCell(DataGridCell currentCell)
		{
			return GoToLeftCell(currentCell, KeyboardUtil.Shift, KeyboardUtil.Ctrl);
		}

		/// <summary>
		/// Goes to the cell in previous column of same row of current cell.
		/// </summary>
		/// <param name="currentCell">Current cell</param>
		/// <param name="ctrl">True if Crtl key is pressed</param>
		/// <param name="shift">True if Shift key is pressed</param>
		/// <returns>
		/// True if the specified cell is now the current cell, false if the cell could not be made current.
		/// </returns>
		public virtual bool GoToLeftCell(DataGridCell currentCell, bool shift, bool ctrl)
		{
			if (currentCell != null)
			{
				C1DataGrid dataGrid = currentCell.DataGrid;
				DataGridRow row = currentCell.Row;
				switch (row.Type)
				{
					case DataGridRowType.Item:
					case DataGridRowType.New:
						{
							// Starts from the top-left cell of a span, so moving left steps past
							// the whole merged block.
							DataGridColumn column = GetPreviousVisibleColumn(dataGrid.Viewport.GetTopLeftAndBottomRightCellFromCell(currentCell).TopLeftCell.Column);
							if (column != null)
							{
								DataGridCell focusTarget = dataGrid[row, column];
								return SetCurrentCell(focusTarget, shift, ctrl);
							}
						}
						break;
					case DataGridRowType.Group:
						var gr = (DataGridGroupRow)row;
						// Left arrow on a group row collapses it.
						gr.GroupRowsVisibility = Visibility.Collapsed;
						dataGrid.ScrollIntoView();
						return true;
					default:
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// Goes to the down cell.
		/// </summary>
		/// <param name="currentCell">The current cell.</param>
		/// <returns></returns>
		public bool GoToDownCell(DataGridCell currentCell)
		{
			return GoToDownCell(currentCell, KeyboardUtil.Shift, KeyboardUtil.Ctrl);
		}

		/// <summary>
		/// Goes to the cell in same column of next row of current cell.
		/// </summary>
		/// <param name="currentCell">Current cell</param>
		/// <param name="ctrl">True if Crtl key is pressed</param>
		/// <param name="shift">True if Shift key is pressed</param>
		/// <returns>
		/// True if the specified cell is now the current cell, false if the cell could not be made current.
		/// </returns>
		public virtual bool GoToDownCell(DataGridCell currentCell, bool shift, bool ctrl)
		{
			if (currentCell != null)
			{
				C1DataGrid dataGrid = currentCell.DataGrid;
				// The row after a merged block is the first candidate. Rows that are not
				// selectable are skipped.
				foreach (DataGridRow nextRow in dataGrid.Rows.GetVisibleRowsFromIndex(dataGrid.Viewport.GetTopLeftAndBottomRightCellFromCell(currentCell).BottomRightCell.Row.Index + 1, GeneratorDirection.Forward, false))
				{
					if (nextRow.IsSelectable)
					{
						return SetCurrentCell(currentCell.DataGrid[nextRow, currentCell.Column], shift, ctrl);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Goes to the up cell.
		/// </summary>
		/// <param name="currentCell">The current cell.</param>
		/// <returns></returns>
		public bool GoToUpCell(DataGridCell currentCell)
		{
			return GoToUpCell(currentCell, KeyboardUtil.Shift, KeyboardUtil.Ctrl);
		}

		/// <summary>
		/// Goes to the cell in same column of previous row of current cell.
		/// </summary>
		/// <param name="currentCell">Current cell</param>
		/// <param name="ctrl">True if Crtl key is pressed</param>
		/// <param name="shift">True if Shift key is pressed</param>
		/// <returns>
		/// True if the specified cell is now the current cell, false if the cell could not be made current.
		/// </returns>
		public virtual bool GoToUpCell(DataGridCell currentCell, bool shift, bool ctrl)
		{
			if (currentCell != null)
			{
				C1DataGrid dataGrid = currentCell.DataGrid;
				DataGridRow previousRow = GetPreviousVisibleRow(dataGrid.Viewport.GetTopLeftAndBottomRightCellFromCell(currentCell).TopLeftCell.Row);
				if (previousRow != null)
				{
					return SetCurrentCell(currentCell.DataGrid[previousRow, currentCell.Column], shift, ctrl);
				}
			}
			return false;
		}

		/// <summary>
		/// Selects the first cell of current column.
		/// </summary>
		/// <param name="currentCell">The current cell.</param>
		public virtual bool GoToTopCell(DataGridCell currentCell, bool shift, bool ctrl)
		{
			var firstCell = GetTopCell(currentCell);
			if (firstCell != null)
			{
				SetCurrentCell(firstCell, shift, ctrl);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Selects the last cell of current column.
		/// </summary>
		/// <param name="currentCell">The current cell</param>
		public virtual bool GoToBottomCell(DataGridCell currentCell, bool shift, bool ctrl)
		{
			var lastCell = GetBottomCell(currentCell);
			if (lastCell != null)
			{
				SetCurrentCell(lastCell, shift, ctrl);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the current cell
		/// </summary>
		/// <param name="cell">The cell.</param>
		/// <param name="shift">It cell selects as multiple cells or not</param>
		/// <param name="ctrl">It only adds the cell to selection or not</param>
		public virtual bool SetCurrentCell(DataGridCell cell, bool shift, bool ctrl)
		{
			if (cell != null)
			{
				C1DataGrid dataGrid = cell.DataGrid;
				dataGrid.CurrentCell = cell;
				// Layout runs before the current cell is read back, because setting it can be
				// refused or redirected. The selection then follows the cell that actually became
				// current.
				dataGrid.UpdateLayout();    // trigger SelectionChanged event sooner
				// Changing the current cell may be refused, for example by a failed edit commit.
				// In that case nothing is selected and false is returned.
				if (dataGrid.CurrentCell != null)
				{
					cell = (DataGridCell)dataGrid.CurrentCell;
					SelectionManager.Select(cell, shift, ctrl);
					dataGrid.ScrollIntoView();
					dataGrid.UpdateView(false);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the left most visible cell within the row of the specified cell
		/// </summary>
		/// <param name="currentCell">The current cell</param>
		/// <returns>The left most cell</returns>
		public virtual DataGridCell GetLeftMostCell(DataGridCell currentCell)
		{
			if (currentCell != null)
			{
				C1DataGrid dataGrid = currentCell.DataGrid;
				DataGridColumn column = GetLeftMostVisibleColumn(dataGrid);
				if (column != null)
				{
					return dataGrid[currentCell.Row, column];
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the left most visible column
		/// </summary>
		/// <param name="dataGrid">The DataGrid</param>
		/// <returns>The left most column</returns>
		public virtual DataGridColumn GetLeftMostVisibleColumn(C1DataGrid dataGrid)
		{
			foreach (DataGridColumn column in dataGrid.Columns.GetVisibleColumnsFromLeft())
			{
				if (column.IsSelectable)
					return column;
			}
			return null;
		}

		/// <summary>
		/// Gets the right most visible cell within the row of the specified cell
		/// </summary>
		/// <param name="currentCell">The current cell</param>
		/// <returns>The right most cell</returns>
		public virtual DataGridCell GetRightMostCell(DataGridCell currentCell)
		{
			if (currentCell != null)
			{
				C1DataGrid dataGrid = currentCell.DataGrid;
				DataGridColumn column = GetRightMostVisibleColumn(dataGrid);
				if (column != null)
				{
					return dataGrid[currentCell.Row, column];
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the right most visible column
		/// </summary>
		/// <param name="dataGrid">The DataGrid</param>
		/// <returns>The right most column</returns>
		public virtual DataGridColumn GetRightMostVisibleColumn(C1DataGrid dataGrid)
		{
			foreach (DataGridColumn column in dataGrid.Columns.GetVisibleColumnsFromRight())
			{
				if (column.IsSelectable)
					return column;
			}
			return null;
		}

		/// <summary>
		/// Gets the top visible row
		/// </summary>
		/// <param name="dataGrid">The DataGrid</param>
		/// <returns>The top row</returns>
		public virtual DataGridRow GetTopVisibleRow(C1DataGrid dataGrid)
		{
			foreach (DataGridRow row in dataGrid.Rows.GetVisibleRowsFromTop(false))
			{
				if (row.IsSelectable)
					return row;
			}
			return null;
		}

		/// <summary>
		/// Gets the bottom visible row
		/// </summary>
		/// <param name="dataGrid">The DataGrid</param>
		/// <returns>The bottom row</returns>
		public virtual DataGridRow GetBottomVisibleRow(C1DataGrid dataGrid)
		{
			foreach (DataGridRow row in dataGrid.Rows.GetVisibleRowsFromBottom(false))
			{
				if (row.IsSelectable)
					return row;
			}
			return null;
		}

		/// <summary>
		/// Gets the top visible cell within the column of the specified cell
		/// </summary>
		/// <param name="currentCell">The current cell</param>
		/// <returns>The top cell</returns>
		public virtual DataGridCell GetTopCell(DataGridCell currentCell)
		{
			if (currentCell != null)
			{
				C1DataGrid dataGrid = currentCell.DataGrid;
				foreach (DataGridRow row in dataGrid.Rows.GetVisibleRowsFromTop(false))
				{
					if (row.IsSelectable)
					{
						return dataGrid[row, currentCell.Column];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the bottom visible cell within the the column of the specified cell
		/// </summary>
		/// <param name="currentCell">The current cell</param>
		/// <returns>The bottom cell</returns>
		public virtual DataGridCell GetBottomCell(DataGridCell currentCell)
		{
			if (currentCell != null)
			{
				C1DataGrid dataGrid = currentCell.DataGrid;
				foreach (DataGridRow row in dataGrid.Rows.GetVisibleRowsFromBottom(false))
				{
					if (row.IsSelectable)
					{
						return dataGrid[row, currentCell.Column];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the next visible column
		/// </summary>
		/// <param name="currentColumn">The current column</param>
		/// <returns>The next column</returns>
		public virtual DataGridColumn GetNextVisibleColumn(DataGridColumn currentColumn)
		{
			if (currentColumn != null)
			{
				foreach (DataGridColumn column in currentColumn.DataGrid.Columns.GetVisibleColumnsFromIndex(currentColumn.DisplayIndex + 1, GeneratorDirection.Forward))
				{
					if (column.IsSelectable)
						return column;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the previous visible column
		/// </summary>
		/// <param name="currentColumn">The current column</param>
		/// <returns>The previous column</returns>
		public virtual DataGridColumn GetPreviousVisibleColumn(DataGridColumn currentColumn)
		{
			if (currentColumn != null)
			{
				foreach (DataGridColumn column in currentColumn.DataGrid.Columns.GetVisibleColumnsFromIndex(currentColumn.DisplayIndex - 1, GeneratorDirection.Backward))
				{
					if (column.IsSelectable)
						return column;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the next visible row
		/// </summary>
		/// <param name="currentRow">The current row</param>
		/// <returns>The next row</returns>
		public virtual DataGridRow GetNextVisibleRow(DataGridRow currentRow)
		{
			if (currentRow != null)
			{
				foreach (DataGridRow row in currentRow.DataGrid.Rows.GetVisibleRowsFromIndex(currentRow.Index + 1, GeneratorDirection.Forward, false))
				{
					if (row.IsSelectable)
						return row;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the previous visible row
		/// </summary>
		/// <param name="currentRow">The current row</param>
		/// <returns>The previous row</returns>
		public virtual DataGridRow GetPreviousVisibleRow(DataGridRow currentRow)
		{
			if (currentRow != null)
			{
				foreach (DataGridRow row in currentRow.DataGrid.Rows.GetVisibleRowsFromIndex(currentRow.Index - 1, GeneratorDirection.Backward, false))
				{
					if (row.IsSelectable)
						return row;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the left most editable cell within the row
		/// </summary>
		/// <param name="row">The current row</param>
		/// <returns>The left most editable cell</returns>
		private DataGridCell GetLeftCell(DataGridRow row)
		{
			if (row != null)
			{
				var dataGrid = row.DataGrid;
				// Order follows DisplayIndex, not collection order, so the result matches what the
				// user sees.
				var columns = from col in dataGrid.Columns
							  orderby col.DisplayIndex
							  select col;
				foreach (DataGridColumn column in columns.ToArray())
				{
					if (column.IsReadOnly == false && column.IsSelectable)
					{
						return dataGrid[row, column];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the right most editable cell within the row
		/// </summary>
		/// <param name="row">The current row</param>
		/// <returns>The right most editable cell</returns>
		private DataGridCell GetRightCell(DataGridRow row)
		{
			if (row != null)
			{
				var dataGrid = row.DataGrid;
				var columns = from col in dataGrid.Columns
							  orderby col.DisplayIndex descending
							  select col;
				foreach (DataGridColumn column in columns.ToArray())
				{
					if (column.IsReadOnly == false && column.IsSelectable)
					{
						return dataGrid[row, column];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the next selectable cell in the DataGrid
		/// </summary>
		/// <param name="currentCell">The current cell</param>
		/// <returns>The next cell if found; Otherwise NULL</returns>
		public virtual DataGridCell GetNextSelectableCell(DataGridCell currentCell, bool checkEditable)
		{
			if (currentCell != null)
			{
				var dataGrid = currentCell.DataGrid;
				var topLeftCell = dataGrid.Viewport.GetTopLeftAndBottomRightCellFromCell(currentCell);
				int colIndex = topLeftCell.TopLeftCell.Column.DisplayIndex;
				int rowIndex = topLeftCell.TopLeftCell.Row.Index;
				var columns = dataGrid.Columns.Cast<DataGridColumn>().OrderBy(c => c.DisplayIndex).ToArray();
				// Cells are walked as one flat index, row * columnCount + DisplayIndex. With 4
				// columns, the cell at row 2, display column 1 is index 9, and the search starts
				// at 10 (row 2, column 2).
				int index = rowIndex * columns.Length + colIndex + 1;
				// The loop ends past the last cell of the last row. A null result means Tab has
				// run off the end of the grid.
				while (index < dataGrid.Rows.Count * columns.Length)
				{
					// The column part of the flat index is a DisplayIndex, matching the order of
					// the columns array.
					int nextColIndex = index % columns.Length;
					int nextRowIndex = (int)Math.Floor((double)index / columns.Length);
					var nextRow = dataGrid.Rows[nextRowIndex];
					if (nextRow != null && nextRow.IsVisible(false) && nextRow.IsSelectable)
					{
						// Only item and new rows are scanned column by column. Any other row, or a
						// hidden or unselectable row, skips a whole row width at the same column
						// position.
						if (nextRow.Type == DataGridRowType.Item || nextRow.Type == DataGridRowType.New)
						{
							DataGridColumn nextColumn = columns[nextColIndex];
							if (!checkEditable || nextColumn.IsReadOnly == false)
							{
								if (nextColumn.IsSelectable && nextColumn.Visibility == System.Windows.Visibility.Visible)
								{
									DataGridCell cell = dataGrid[nextRow, nextColumn];
									// A spanned cell is returned only through its top-left cell,
									// so Tab stops once per merged block.
									if (dataGrid.Viewport.GetTopLeftAndBottomRightCellFromCell(cell).TopLeftCell == cell)
									{
										// it's not spanned cell
										return cell;
									}
								}
							}
							index++;// this is list column index
							continue;// this is list row index
						}
					}
					index += columns.Length;// this is same column of next row
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the previous selectable cell in the DataGrid
		/// </summary>
		/// <param name="currentCell">The current cell</param>
		/// <returns>The previous cell if found; Otherwise NULL</returns>
		public virtual DataGridCell GetPreviousSelectableCell(DataGridCell currentCell, bool checkEditable)
		{
			if (currentCell != null)
			{
				var dataGrid = currentCell.DataGrid;
				var topLeftCell = dataGrid.Viewport.GetTopLeftAndBottomRightCellFromCell(currentCell);
				int colIndex = topLeftCell.TopLeftCell.Column.DisplayIndex;
				int rowIndex = topLeftCell.TopLeftCell.Row.Index;
				var columns = dataGrid.Columns.Cast<DataGridColumn>().OrderBy(c => c.DisplayIndex).ToArray();
				// Going backwards from index 0 gives -1, so the loop does not run and the first
				// cell of the grid has no previous cell.
				int index = rowIndex * columns.Length + colIndex -1; // -1 -> previous cell
				while (index >=0)
				{
					int nextColIndex = index % columns.Length;
					int nextRowIndex = (int)Math.Floor((double)index / columns.Length);
					var preRow = dataGrid.Rows[nextRowIndex];
					if (preRow != null && preRow.IsVisible(false) && preRow.IsSelectable)
					{
						if (preRow.Type == DataGridRowType.Item || preRow.Type == DataGridRowType.New)
						{
							DataGridColumn nextColumn = columns[nextColIndex];
							if (!checkEditable || nextColumn.IsReadOnly == false)
							{
								if (nextColumn.IsSelectable && nextColumn.Visibility == System.Windows.Visibility.Visible)
								{
									DataGridCell cell = dataGrid[preRow, nextColumn];
									if (dataGrid.Viewport.GetTopLeftAndBottomRightCellFromCell(cell).TopLeftCell == cell)
									{
										// it's not spanned cell
										return cell;
									}
								}
							}
							index--;// this is list column index
							continue;// this is list row index
						}
					}
					// Skipping a whole row width can take the index below zero, and that ends the
					// search.
					index -= columns.Length;// this is same column of previous row
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the next editable cell in the DataGrid
		/// </summary>
		/// <param name="currentCell">The current cell</param>
		/// <returns>The next cell if found; Otherwise NULL</returns>
		[Obsolete("Please use GetNextSelectableCell(currentCell, true) instead")]
		public virtual DataGridCell GetNextEditableCell(DataGridCell currentCell)
		{
			return GetNextSelectableCell(currentCell, true);
		}

		/// <summary>
		/// Gets the previous editable cell in the DataGrid
		/// </summary>
		/// <param name="currentCell">The current cell</param>
		/// <returns>The previous cell if found; Otherwise NULL</returns>
		[Obsolete("Please use GetPreviousSelectableCell(currentCell, true) instead")]
		public virtual DataGridCell GetPreviousEditableCell(DataGridCell currentCell)
		{
			return GetPreviousSelectableCell(currentCell, true);
		}

		/// <summary>
		/// Gets the clipboard content, which is selected
		/// </summary>
		/// <returns>The content</returns>
		public virtual string GetClipboardContent()
		{
			var copyColumnHeaders = (DataGrid.ClipboardCopyMode & DataGridClipboardCopyMode.IncludeHeader) == DataGridClipboardCopyMode.IncludeHeader;
			var copyRowHeaders = (DataGrid.ClipboardCopyMode & DataGridClipboardCopyMode.IncludeRowHeader) == DataGridClipboardCopyMode.IncludeRowHeader;
			return GetFormattedSelection("\t", "\r\n", copyRowHeaders, copyColumnHeaders, true);
		}

		/// <summary>
		/// Gets the formatted selection.
		/// </summary>
		/// <param name="separator">The separator.</param>
		/// <param name="lineSeparator">The line separator.</param>
		/// <param name="copyRowHeaders">if set to <c>true</c> [copy row headers].</param>
		/// <param name="copyColumnHeaders">if set to <c>true</c> [copy column headers].</param>
		/// <param name="copyIndentGroupsColumns">if set to <c>true</c> [copy indent groups columns].</param>
		/// <returns>
		/// The formatted string.
		/// </returns>
		protected string GetFormattedSelection(string separator, string lineSeparator, bool copyRowHeaders, bool copyColumnHeaders, bool copyIndentGroupsColumns)
		{
			var builder = new StringBuilder();
			bool isRowFirst = true;
			bool isColumnFirst = true;

			// One leading cell per grouped column is written before the data so that nested group
			// text lands in the column for its level.
			var rightShiftColumnsCount = copyIndentGroupsColumns ? DataGrid.GroupedColumns.Count() : 0;
			// for -1 cells we have column headers
			// for other - selected rows
			for (int rowIndex = copyColumnHeaders ? -1 : 0; rowIndex < DataGrid.Selection.SelectedRows.Count; rowIndex++)
			{
				DataGridRow row = null;
				if (rowIndex >= 0)
				{
					row = DataGrid.Selection.SelectedRows[rowIndex];
				}
				if (!isRowFirst)
				{
					builder.Append(lineSeparator);
				}
				isColumnFirst = true;
				// for -1 cells we have row headers
				// for other - selected columns
				for (int columnIndex = (copyRowHeaders ? -1 : 0) - rightShiftColumnsCount;
					 columnIndex < DataGrid.Selection.SelectedColumns.Count;
					 columnIndex++)
				{
					DataGridColumn column = null;
					if (columnIndex >= 0)
					{
						column = DataGrid.Selection.SelectedColumns[columnIndex];
					}

					if (!isColumnFirst)
					{
						builder.Append(separator);
					}

					if (columnIndex < 0) // this is a row header
					{
						// make sure to copy Group Row Header when HeaderIndent feature is used.
						if (row != null && row.Type == DataGridRowType.Group) 
						{
							DataGridGroupRow groupRow = row as DataGridGroupRow;
							// The group text goes only into the placeholder for its level. With 2
							// grouped columns, a level-0 group lands at index -2, which is the
							// leftmost slot when there are no row headers.
							if(groupRow.Level == columnIndex + rightShiftColumnsCount)
								builder.Append(groupRow.GetGroupText());
						}
					}
					else if (rowIndex == -1)  // this is a column header
					{
						string colText = column.GetColumnText();
						builder.Append(colText);
					}
					else
					{
						DataGridCell cell = DataGrid[row, column];
						// check cell because of CoveredCell can be selected twice: single cell and also as part of spanned cell
						if (DataGrid.Selection.SelectedCells.Contains(cell))
							builder.Append((cell.Text ?? "").Replace("\r", " "));
					}
					isColumnFirst = false;
				}
				isRowFirst = false;
			}
			return builder.ToString();
		}

		/// <summary>
		/// Sets the clipboard content
		/// </summary>
		/// <param name="clipboardContent">The clipboard content</param>
		public virtual void SetClipboardContent(string clipboardContent)
		{
			var pasteRowHeaders = (DataGrid.ClipboardPasteMode & DataGridClipboardPasteMode.IncludeRowHeader) == DataGridClipboardPasteMode.IncludeRowHeader;
			var pasteColumnHeaders = (DataGrid.ClipboardPasteMode & DataGridClipboardPasteMode.IncludeHeader) == DataGridClipboardPasteMode.IncludeHeader;

			SetFormattedText("\t", "\r\n", clipboardContent, pasteRowHeaders, pasteColumnHeaders, true);
		}

		/// <summary>
		/// Sets the formatted text.
		/// </summary>
		/// <param name="separator">The separator.</param>
		/// <param name="lineSeparator">The line separator.</param>
		/// <param name="clipboardContent">Content of the clipboard.</param>
		/// <param name="pasteRowHeaders">if set to <c>true</c> [paste row headers].</param>
		/// <param name="pasteColumnHeaders">if set to <c>true</c> [paste column headers].</param>
		/// <param name="pasteIndentGroupsColumns">if set to <c>true</c> [paste indent groups columns].</param>
		protected void SetFormattedText(string separator, string lineSeparator, string clipboardContent, bool pasteRowHeaders, bool pasteColumnHeaders, bool pasteIndentGroupsColumns, bool updateSelection = true)
		{
			int position;
			// Pasting starts at the first selected row and column, or at the current cell when
			// nothing is selected. A null CurrentCell with an empty selection throws here.
			var currentRow = DataGrid.Selection.SelectedRows.FirstOrDefault() ?? DataGrid.CurrentCell.Row;
			var currentColumn = DataGrid.Selection.SelectedColumns.FirstOrDefault() ?? DataGrid.CurrentCell.Column;
			var selectedStartRow = currentRow;
			var selectedStartColumn = currentColumn;
			var selectedEndRow = currentRow;
			var selectedEndColumn = currentColumn;

			bool first = true;
			int brRowIndex = 0;

			var rightShiftColumnsCount = pasteIndentGroupsColumns ? DataGrid.GroupedColumns.Count() : 0;
			do
			{
				position = clipboardContent.IndexOf(lineSeparator);
				var lineContent = position >= 0 ? clipboardContent.Substring(0, position) : clipboardContent;
				clipboardContent = position >= 0 ? clipboardContent.Substring(position + lineSeparator.Length) : "";
				// always handle first line in case we have pasteColumnHeaders == true
				if (!first || !pasteColumnHeaders)
				{
					// A line with no tab goes into the current column of the current row, whatever
					// column the selection starts at.
					if (lineContent.IndexOf(separator) == -1) // only one coulmn to paste
					{
						try
						{
							DataGridCell dCell = DataGrid[currentRow, DataGrid.CurrentColumn];
							if (dCell.IsEditable)
								dCell.Value = lineContent;
						}
						catch { }
					}
					else
					{
						brRowIndex = 0;
						int valuePos;
						do
						{
							valuePos = lineContent.IndexOf(separator);
							var eachValue = valuePos >= 0 ? lineContent.Substring(0, valuePos) : lineContent;
							lineContent = valuePos >= 0 ? lineContent.Substring(valuePos + separator.Length) : "";
							// Leading values for grouped columns and, if enabled, the row header
							// are skipped, so the data starts at the start column.
							if (brRowIndex >= rightShiftColumnsCount + (pasteRowHeaders ? 1 : 0))
							{
								try
								{
									selectedEndRow = currentRow;
									selectedEndColumn = currentColumn;
									DataGridCell dCell = DataGrid[currentRow, currentColumn];
									if (dCell.IsEditable)
										dCell.Value = eachValue;
								}
								catch { }

								currentColumn = DataGrid.Columns
									.GetVisibleColumnsFromIndex(currentColumn.DisplayIndex, GeneratorDirection.Forward)
									.Skip(1).FirstOrDefault();
							}
							brRowIndex++;
						} while (valuePos >= 0 && currentColumn != null);
					}
					currentColumn = selectedStartColumn;
					// Each line goes to the next visible row. Pasting stops when the rows run out,
					// and an empty remainder also ends it.
					currentRow = DataGrid.Rows
						.GetVisibleRowsFromIndex(currentRow.Index, GeneratorDirection.Forward, false)
						.Skip(1).FirstOrDefault();
				}
				first = false;
			} while (position >= 0 && currentRow != null && !string.IsNullOrEmpty(clipboardContent));
			if (updateSelection)
			{
				DataGrid.Selection.BeginUpdate();
				DataGrid.Selection.Clear();
				// The new selection spans from the start cell to the last cell actually written.
				DataGrid.Selection.Add(DataGrid[selectedStartRow, selectedStartColumn], DataGrid[selectedEndRow, selectedEndColumn]);
				DataGrid.Selection.EndUpdate();
			}
		}

		#endregion
	}
}

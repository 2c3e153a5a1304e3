/*
 * Attaches to a C1FlexGrid as a WPF behavior and wires clipboard, cell-clearing, row
 * insert/paste/delete and cell-edit commands onto it in OnAttached. Copy puts the selection on the
 * system clipboard. When whole rows are selected and row commands are enabled, Copy also records
 * those rows as JSON in static fields of BrarerexCommand, and row paste later deserializes them
 * into new rows. Ctrl+V and Delete go to private commands that choose between the row command and
 * the cell command, based on the selection and on whether the clipboard text still equals the
 * recorded copy. Row insert, paste and delete keep the row count fixed by dropping or appending an
 * item at the end of both ItemsSource and Rows. The editing handlers set
 * WM.IsViewPageDataContextChanged to true after they change data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using AlriDex.Common;
using log4net;

namespace Belnedex.Brarerex.AcLoad.Presentation.Behavior
{
	/// <summary>
	/// <see cref="System.Windows.Interactivity.Behavior"/>からC1FlexGridの挙動を制御するクラス
	/// </summary>
	/// <example>
	/// XAML: <br />
	/// <c>
	/// （省略）
	///     xmlns:C1="http://schemas.componentone.com/winfx/2006/xaml" <br />
	///     xmlns:i="http://schemas.microsoft.com/expression/2010/interactivity" <br />
	/// （省略） <br />
	/// 
	///        <C1:C1FlexGrid x:Name="flexGrid" ItemsSource="{Binding PageData.PageList}"（省略、他のプロパティ） <br />
	///            <i:Interaction.Behaviors> <br />
	///                <local:C1FlexGridBehavior/> <br />
	///            </i:Interaction.Behaviors> <br />
	///        </C1:C1FlexGrid> <br />
	/// <br />
	/// （XAMLの先頭に開始タグ"<Window"があること）必須 <br />
	/// xmlns:local="clr-namespace:Belnedex.Brarerex.AcLoad.Presentation.Behavior" <br />
	/// </c><br />
	/// </example>
	public class C1FlexGridBehavior : Behavior<C1FlexGrid>
	{
		/// <summary>ロガー</summary>
		private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>アプリケーションウィンドウマネージャ</summary>
		private AppWindowManager WM { get; set; } = AppWindowManager.Get(string.Empty);
		/// <summary>
		/// Set in OnAttached when the context menu holds a RowPaste, RowInsert or RowDelete item.
		/// It decides whether the row commands are bound, whether Copy records rows, and whether
		/// IsRowSelect can ever return true.
		/// </summary>
		private bool IsAddNewRow = false;
		/// <summary>
		/// Bound to Ctrl+V in OnAttached, so that Ctrl+V on the grid runs PasteKeyCommandExecuted,
		/// which picks row paste or cell paste.
		/// </summary>
		private ICommand PasteKey = new RoutedCommand("PasteKey", typeof(C1FlexGridBehavior));
		/// <summary>
		/// Bound to the Delete key in OnAttached, so that Delete on the grid runs
		/// DeleteKeyCommandExecuted, which picks row delete or cell clearing.
		/// </summary>
		private ICommand DeleteKey = new RoutedCommand("DeleteKey", typeof(C1FlexGridBehavior));

		/// <summary>
		/// Registers every binding once, when the behavior is attached. If no grid is attached,
		/// nothing is bound.
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();

			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}

			// ExcludeHeader keeps header text out of copied data; GetClipString and SetClipString
			// below use the same mode, so copy and paste agree on the layout.
			element.ClipboardCopyMode = ClipboardCopyMode.ExcludeHeader;

			var copyCommandBinding = new CommandBinding(ApplicationCommands.Copy, CopyCommandExecuted, CopyCommandCanExecute);
			AssociatedObject.CommandBindings.Add(copyCommandBinding);

			var cutCommandBinding = new CommandBinding(ApplicationCommands.Cut, CutCommandExecuted, CutCommandCanExecute);
			AssociatedObject.CommandBindings.Add(cutCommandBinding);

			var cutInputBinding = new KeyBinding(ApplicationCommands.Cut, new KeyGesture(Key.X, ModifierKeys.Control));
			AssociatedObject.InputBindings.Add(cutInputBinding);

			var pasteCommandBinding = new CommandBinding(ApplicationCommands.Paste, PasteCommandExecuted, PasteCommandCanExecute);
			AssociatedObject.CommandBindings.Add(pasteCommandBinding);

			var deleteCommandBinding = new CommandBinding(ApplicationCommands.Delete, DeleteCommandExecuted, DeleteCommandCanExecute);
			AssociatedObject.CommandBindings.Add(deleteCommandBinding);

			// Reset before the scan, so the flag reflects only the menu items present at attach
			// time.
			this.IsAddNewRow = false;
			if (element.ContextMenu != null)
			{
				var items = element.ContextMenu.Items;
				// Only MenuItem entries whose command is a RoutedCommand are considered.
				// The first row command found stops the scan.
				foreach (var item in items.OfType<MenuItem>())
				{
					var command = item.Command as RoutedCommand;
					string commandName = command?.Name;
					if (commandName == "RowPaste" || commandName == "RowInsert" || commandName == "RowDelete")
					{
						this.IsAddNewRow = true;
					}
					if (this.IsAddNewRow) break;
				}
			}
			// Row commands get handlers here only, so on a grid without those menu items RowPaste,
			// RowInsert and RowDelete are not handled by this behavior.
			if (this.IsAddNewRow)
			{
				var rowPasteCommandBinding = new CommandBinding(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowPaste, RowPasteCommandExecuted, RowPasteCommandCanExecute);
				AssociatedObject.CommandBindings.Add(rowPasteCommandBinding);

				var rowInsertCommandBinding = new CommandBinding(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowInsert, InsertCommandExecuted, InsertCommandCanExecute);
				AssociatedObject.CommandBindings.Add(rowInsertCommandBinding);

				var rowInsertInputBinding = new KeyBinding(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowInsert, new KeyGesture(Key.Insert, ModifierKeys.Shift));
				AssociatedObject.InputBindings.Add(rowInsertInputBinding);

				var rowDeleteCommandBinding = new CommandBinding(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowDelete, RowDeleteCommandExecuted, RowDeleteCommandCanExecute);
				AssociatedObject.CommandBindings.Add(rowDeleteCommandBinding);
			}

			// Ctrl+V and Delete are bound whatever IsAddNewRow is; the handlers themselves fall
			// back to cell paste and cell clearing.
			var pasteKeyCommandBinding = new CommandBinding(this.PasteKey, PasteKeyCommandExecuted);
			AssociatedObject.CommandBindings.Add(pasteKeyCommandBinding);
			var pasteKeyInputBinding = new KeyBinding(this.PasteKey, new KeyGesture(Key.V, ModifierKeys.Control));
			AssociatedObject.InputBindings.Add(pasteKeyInputBinding);

			var deleteKeyCommandBinding = new CommandBinding(this.DeleteKey, DeleteKeyCommandExecuted);
			AssociatedObject.CommandBindings.Add(deleteKeyCommandBinding);
			var deleteKeyInputBinding = new KeyBinding(this.DeleteKey, new KeyGesture(Key.Delete));
			AssociatedObject.InputBindings.Add(deleteKeyInputBinding);

			var cellEditCommandBinding = new CommandBinding(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.CellEdit, CellEditCommandExecuted, CellEditCommandCanExecute);
			AssociatedObject.CommandBindings.Add(cellEditCommandBinding);
		}

		/// <summary>
		/// Clears the static row-copy record first, so a plain cell copy can never be mistaken for
		/// an earlier row copy. It then puts the tab-separated selection text on the clipboard.
		/// </summary>
		private void CopyCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType = "";
			Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyText = "";
			Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList = new List<string>();

			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}

			var target_ = element.GetClipString(ClipboardCopyMode.ExcludeHeader);
			// Removes every U+0003 character from the copied text; the same stripped text is later
			// compared with the clipboard to spot a row copy.
			target_ = target_.Replace("\u0003", "");
			System.Windows.Forms.Clipboard.Clear();
			// Copies the data into the clipboard and retries up to 20 times, 100 ms apart, if the
			// clipboard is busy.
			System.Windows.Forms.Clipboard.SetDataObject(target_, true, 20, 100);

			// For a row selection, records the item type name, the exact clipboard text and one
			// JSON string per selected row. Example: selecting rows 3 to 5 stores three strings.
			// Paste and row paste later compare RowCopyText with the clipboard to see whether this
			// record still applies.
			if (this.IsAddNewRow && IsRowSelect())
			{
				Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType = element.ItemType.Name;
				Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyText = target_;

				var serializer = new JavaScriptSerializer();
				for (int rowLoop = element.Selection.TopRow; rowLoop <= element.Selection.BottomRow; rowLoop++)
				{
					Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList.Add(serializer.Serialize(element.Rows[rowLoop].DataItem));
				}
			}

			e.Handled = true;
			logger.Debug(ReflectionUtility.GetCurrentMethodName());
		}

		/// <summary>
		/// Copy is enabled whenever a grid is attached, whatever the selection.
		/// </summary>
		private void CopyCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			e.CanExecute = true;
		}

		/// <summary>
		/// Copies through the grid's own Copy and then clears the cells through
		/// DeleteCommandExecuted, so cut follows the same skip rules for read-only cells. No row
		/// path exists, because CutCommandCanExecute rejects row selections.
		/// </summary>
		private void CutCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}

			element.Copy();
			this.DeleteCommandExecuted(target, e);

			WM.IsViewPageDataContextChanged = true;
			e.Handled = true;
			logger.Debug(ReflectionUtility.GetCurrentMethodName());
		}

		/// <summary>
		/// Enables Cut only for an editable grid, a valid selection whose top and bottom rows are
		/// not read-only, and a selection that is not a row selection. At least one cell in the
		/// range must count as writable. Cells count only when the cell factory is
		/// C1FlexGridCellFactry; otherwise isFlg stays false and Cut stays disabled.
		/// </summary>
		private void CutCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			bool isFlg = false;
			e.CanExecute = false;
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			if (element.IsReadOnly)
			{
				return;
			}
			if (element.Selection.Row < 0 || element.Selection.Column < 0)
			{
				return;
			}
			if (element.Selection.TopRow < 0 || element.Selection.BottomRow < 0)
			{
				return;
			}
			if (element.Rows[element.Selection.TopRow].IsReadOnly || element.Rows[element.Selection.BottomRow].IsReadOnly)
			{
				return;
			}
			if (IsRowSelect())
			{
				return;
			}
			for (int rowLoop = element.Selection.TopRow; rowLoop <= element.Selection.BottomRow; rowLoop++)
			{
				if (!element.Rows[rowLoop].IsReadOnly)
				{
					for (int colLoop = element.Selection.LeftColumn; colLoop <= element.Selection.RightColumn; colLoop++)
					{
						if (!element.Rows[rowLoop].IsReadOnly)
						{
							if (element.GetCellFactory() is C1FlexGridCellFactry)
							{
								var flexCellFactory = element.GetCellFactory() as C1FlexGridCellFactry;
								// A cell whose column index is a key of KeyCols counts even when
								// IsReadOnlyCell reports it read-only. Example: a 2x2 range where
								// all cells are read-only but one column is in KeyCols still
								// enables Cut.
								if (flexCellFactory.KeyCols.ContainsKey(element.Columns[colLoop].Index))
								{
									isFlg = true;
								}
								if (flexCellFactory != null && flexCellFactory.IsReadOnlyCell != null && flexCellFactory.IsReadOnlyCell(rowLoop, colLoop))
								{
									// 無効
								}
								else
								{
									isFlg = true;
								}
							}
						}
					}
				}
			}
			if (!isFlg)
			{
				return;
			}
			e.CanExecute = true;
		}

		/// <summary>
		/// Rewrites the clipboard text cell by cell before handing it to the grid. Rows are split
		/// on Environment.NewLine and cells on tabs. Each row starts again at the selection's
		/// column. Each cell is passed through ValidateString with 255. For columns with an
		/// exclusive value list, display text is turned into the stored value.
		/// </summary>
		private void PasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}

			var text = Clipboard.GetText();
			var rows = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
			for (int rowLoop = 0; rowLoop < rows.Length; rowLoop++)
			{
				// Skips the empty entry produced by a trailing newline. Example: "a\tb\r\n" splits
				// into "a\tb" and "", and the "" entry is left as it is.
				if (rowLoop == rows.Length - 1 && text.EndsWith(Environment.NewLine))
				{
					break;
				}

				int col = element.Selection.Column;
				var cells = rows[rowLoop].Split(new string[] { "\t" }, StringSplitOptions.None);
				for (int cellLoop = 0; cellLoop < cells.Length; cellLoop++)
				{
					// Cells past the last grid column are not validated or converted. Example:
					// with the selection at column 2 in a 4-column grid, "x\ty\tz" handles x at
					// column 2 and y at column 3, and stops before z.
					if (col > element.Columns.Count - 1)
					{
						break;
					}
					cells[cellLoop] = PresentationUtility.ValidateString(cells[cellLoop], 255);

					var column = element.Columns[col++];
					if (column.ValueConverter != null)
					{
						var editVal = column.ValueConverter as C1.WPF.FlexGrid.IEditValueConverter;
						// Converts only for columns whose converter has a value list and is
						// Exclusive; other columns keep the validated text.
						if (editVal.Values != null && editVal.Exclusive)
						{
							try
							{
								var val = column.ValueConverter.ConvertBack(cells[cellLoop], column.DataType, null, null).ToString();
								bool parseFlg;
								int retNum;
								// Round-trips the text: ConvertBack gives the stored value, and
								// Convert must turn it back into exactly the pasted text. An
								// integer result is passed to Convert as int. Example: with 1
								// mapped to "Red", pasting "Red" yields "1", while "Rd" yields a
								// single space.
								parseFlg = int.TryParse(val, out retNum);
								if (parseFlg)
								{
									if (cells[cellLoop] == column.ValueConverter.Convert(int.Parse(val), typeof(System.String), null, null).ToString())
									{
										cells[cellLoop] = val;
									}
									else
									{
										cells[cellLoop] = " ";
									}

								}
								else if (cells[cellLoop] == column.ValueConverter.Convert(val, typeof(System.String), null, null).ToString())
								{
									cells[cellLoop] = val;
								}
								else
								{
									cells[cellLoop] = " ";
								}
							}
							catch (Exception ex)
							{
								// A failing conversion blanks the cell to a single space and
								// reports the exception through ExceptionUtility.DebugException
								// instead of stopping the paste.
								cells[cellLoop] = " ";
								ExceptionUtility.DebugException(ex);
							}
						}
					}
				}
				rows[rowLoop] = string.Join("\t", cells);
			}

			// Writes the rebuilt text starting at the current selection, then repaints the grid.
			element.SetClipString(string.Join(Environment.NewLine, rows), element.Selection, ClipboardCopyMode.ExcludeHeader);
			element.Invalidate();

			WM.IsViewPageDataContextChanged = true;
			e.Handled = true;
			logger.Debug(ReflectionUtility.GetCurrentMethodName());
		}

		/// <summary>
		/// Uses the same editable-cell checks as CutCommandCanExecute. It also refuses row
		/// selections and an empty clipboard. It stays disabled while the clipboard still holds a
		/// row copy that matches this grid's item type, so that copy goes to row paste instead.
		/// </summary>
		private void PasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			bool isFlg = false;
			e.CanExecute = false;
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			if (element.IsReadOnly)
			{
				return;
			}
			if (element.Selection.Row < 0 || element.Selection.Column < 0)
			{
				return;
			}
			if (element.Selection.TopRow < 0 || element.Selection.BottomRow < 0)
			{
				return;
			}
			if (element.Rows[element.Selection.TopRow].IsReadOnly || element.Rows[element.Selection.BottomRow].IsReadOnly)
			{
				return;
			}
			for (int rowLoop = element.Selection.TopRow; rowLoop <= element.Selection.BottomRow; rowLoop++)
			{
				if (!element.Rows[rowLoop].IsReadOnly)
				{
					for (int colLoop = element.Selection.LeftColumn; colLoop <= element.Selection.RightColumn; colLoop++)
					{
						if (!element.Rows[rowLoop].IsReadOnly)
						{
							if (element.GetCellFactory() is C1FlexGridCellFactry)
							{
								var flexCellFactory = element.GetCellFactory() as C1FlexGridCellFactry;
								if (flexCellFactory.KeyCols.ContainsKey(element.Columns[colLoop].Index))
								{
									isFlg = true;
								}
								if (flexCellFactory != null && flexCellFactory.IsReadOnlyCell != null && flexCellFactory.IsReadOnlyCell(rowLoop, colLoop))
								{
									// 無効
								}
								else
								{
									isFlg = true;
								}
							}
						}
					}
				}
			}
			if (!isFlg)
			{
				return;
			}
			if (this.IsRowSelect())
			{
				return;
			}
			if (Clipboard.GetDataObject() == null)
			{
				return;
			}
			if (Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList != null &&
					Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList.Count > 0 &&
					!string.IsNullOrWhiteSpace(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType) &&
					 element.ItemType.Name == Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType &&
					 this.IsAddNewRow &&
					!string.IsNullOrWhiteSpace(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyText) &&
					Clipboard.GetText() == Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyText)
			{
				return;
			}
			e.CanExecute = true;
		}

		/// <summary>
		/// Shared by the Delete command and by Cut. While an editable C1FlexComboBox editor has
		/// focus, the Delete key is forwarded to it, so only its text is edited. Otherwise every
		/// cell in the selection is set to null, skipping read-only rows, read-only columns and
		/// cells that IsReadOnlyCell reports.
		/// </summary>
		private void DeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}

			bool combobox = false;
			var visual = element.ActiveEditor;
			while (visual != null)
			{
				if (visual.GetType() == typeof(C1.WPF.FlexGrid.C1FlexComboBox))
				{
					combobox = (visual as C1.WPF.FlexGrid.C1FlexComboBox).IsFocused && (visual as C1.WPF.FlexGrid.C1FlexComboBox).IsEditable;
					break;
				}
				// Walks down the Decorator chain around the active editor; the loop ends at the
				// first element that is not a Decorator.
				visual = (visual as System.Windows.Controls.Decorator)?.Child;
			}
			if (combobox)
			{
				PresentationUtility.SendKey(Key.Delete);
			}
			else
			{
				for (int rowLoop = element.Selection.TopRow; rowLoop <= element.Selection.BottomRow; rowLoop++)
				{
					if (!element.Rows[rowLoop].IsReadOnly)
					{
						for (int colLoop = element.Selection.LeftColumn; colLoop <= element.Selection.RightColumn; colLoop++)
						{
							if (!element.Columns[colLoop].IsReadOnly)
							{
								if (element.GetCellFactory() is C1FlexGridCellFactry)
								{
									var flexCellFactory = element.GetCellFactory() as C1FlexGridCellFactry;
									if (flexCellFactory != null && flexCellFactory.IsReadOnlyCell != null && flexCellFactory.IsReadOnlyCell(rowLoop, colLoop))
									{
										continue;
									}
								}
								element[rowLoop, colLoop] = null;
							}
						}
					}
				}
				element.Invalidate();
				WM.IsViewPageDataContextChanged = true;
			}
			e.Handled = true;
			logger.Debug(ReflectionUtility.GetCurrentMethodName());
		}

		/// <summary>
		/// Uses the same checks as CutCommandCanExecute, plus one more: a selection that is exactly
		/// one column wide and whose column holds bool data disables Delete.
		/// </summary>
		private void DeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			bool isFlg = false;
			e.CanExecute = false;
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			if (element.IsReadOnly)
			{
				return;
			}
			if (element.Selection.Row < 0 || element.Selection.Column < 0)
			{
				return;
			}
			if (element.Selection.TopRow < 0 || element.Selection.BottomRow < 0)
			{
				return;
			}
			if (element.Rows[element.Selection.TopRow].IsReadOnly || element.Rows[element.Selection.BottomRow].IsReadOnly)
			{
				return;
			}
			if (IsRowSelect())
			{
				return;
			}
			if (element.Selection.ColumnSpan == 1 && 
				element.Columns[element.Selection.Column].DataType == typeof(bool))
			{
				return;
			}
			for (int rowLoop = element.Selection.TopRow; rowLoop <= element.Selection.BottomRow; rowLoop++)
			{
				if (!element.Rows[rowLoop].IsReadOnly)
				{
					for (int colLoop = element.Selection.LeftColumn; colLoop <= element.Selection.RightColumn; colLoop++)
					{
						if (!element.Rows[rowLoop].IsReadOnly)
						{
							if (element.GetCellFactory() is C1FlexGridCellFactry)
							{
								var flexCellFactory = element.GetCellFactory() as C1FlexGridCellFactry;
								if (flexCellFactory.KeyCols.ContainsKey(element.Columns[colLoop].Index))
								{
									isFlg = true;
								}
								if (flexCellFactory != null && flexCellFactory.IsReadOnlyCell != null && flexCellFactory.IsReadOnlyCell(rowLoop, colLoop))
								{
									// 無効
								}
								else
								{
									isFlg = true;
								}
							}
						}
					}
				}
			}
			if (!isFlg)
			{
				return;
			}
			e.CanExecute = true;
		}

		/// <summary>
		/// Pastes recorded rows as new rows at the top of the selection. The count is the larger of
		/// the copied and selected row counts, capped at the rows left to the end of the grid.
		/// Example: 2 copied rows and 5 selected from row 3 of 10 gives 5 rows, copied rows
		/// A,B,A,B,A. 3 copied and 1 selected from row 8 gives 2.
		/// </summary>
		private void RowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			var element = this.AssociatedObject;
			var cellRange = element.Selection;
			var rowCnt = Math.Max(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList.Count, cellRange.RowSpan);
			rowCnt = Math.Min(rowCnt, element.Rows.Count - cellRange.TopRow);
			// Nothing changes unless CheckDataRowShift accepts shifting this many rows.
			if (!PresentationUtility.CheckDataRowShift(element, rowCnt))
			{
				return;
			}
			Mouse.OverrideCursor = Cursors.Wait;

			{
				var serializer = new JavaScriptSerializer();
				int loop = 0;
				for (int i = cellRange.TopRow; i < cellRange.TopRow + rowCnt; i++)
				{
					// Wraps back to the first copied row when the selection is taller than the
					// copy.
					if (Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList.Count - 1 < loop)
					{
						loop = 0;
					}
					var itemData = Activator.CreateInstance(element.ItemType);
					// Each inserted item is matched by dropping the last item and row, so the grid
					// keeps its size and rows pushed past the end are lost.
					itemData = serializer.Deserialize(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList[loop++], element.ItemType);
					(element.ItemsSource as System.Collections.IList).Insert(i, itemData);
					element.Rows.Insert(i, new BoundRow(itemData));
					(element.ItemsSource as System.Collections.IList).RemoveAt((element.ItemsSource as System.Collections.IList).Count - 1);
					element.Rows.RemoveAt(element.Rows.Count - 1);
				}
				// Selects the pasted rows across all columns.
				element.Selection = new C1.WPF.FlexGrid.CellRange(cellRange.TopRow, 0, cellRange.TopRow + rowCnt - 1, element.Columns.Count - 1);
			}
			WM.IsViewPageDataContextChanged = true;
			Mouse.OverrideCursor = null;
			e.Handled = true;
			logger.Debug(ReflectionUtility.GetCurrentMethodName());
		}

		/// <summary>
		/// Enables row paste for an editable grid with a selected row whose top and bottom rows are
		/// not read-only. A row copy must also be recorded. Its type name must equal ItemType.Name
		/// exactly, and the clipboard text must still equal RowCopyText. IsAddNewRow is not checked
		/// here because this handler is bound only when it is set.
		/// </summary>
		private void RowPasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			if (element.IsReadOnly)
			{
				return;
			}
			if (element.Selection.Row < 0)
			{
				return;
			}
			if (element.Rows[element.Selection.TopRow].IsReadOnly || element.Rows[element.Selection.BottomRow].IsReadOnly)
			{
				return;
			}
			if (Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList == null ||
					Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList.Count <= 0)
			{
				return;
			}
			if (string.IsNullOrWhiteSpace(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType) ||
					!element.ItemType.Name.Equals(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType))
			{
				return;
			}
			if (string.IsNullOrWhiteSpace(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyText) ||
					!Clipboard.GetText().Equals(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyText))
			{
				return;
			}
			e.CanExecute = true;
		}

		/// <summary>
		/// Inserts one blank item per selected row at the top of the selection, each made with
		/// Activator.CreateInstance of ItemType. The last item is dropped for each one. Example:
		/// with rows 4 to 6 selected, three blank rows appear at 4 to 6, the old rows move down by
		/// three, and the last three rows are lost.
		/// </summary>
		private void InsertCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}

			var cellRange = element.Selection;
			// A read-only top row blocks the insert with a warning box.
			if (cellRange.IsValid && element.Rows[cellRange.TopRow].IsReadOnly)
			{
				MessageBox.Show("初期供給データの間には、挿入できません。", Belnedex.Brarerex.AcLoad.Common.Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
			if (!PresentationUtility.CheckDataRowShift(element, cellRange.RowSpan))
			{
				return;
			}

			for (int i = cellRange.TopRow; i < cellRange.TopRow + cellRange.RowSpan; i++)
			{
				var itemData = Activator.CreateInstance(element.ItemType);
				(element.ItemsSource as System.Collections.IList).Insert(i, itemData);
				(element.ItemsSource as System.Collections.IList).RemoveAt((element.ItemsSource as System.Collections.IList).Count - 1);
				element.Rows.Insert(i, new BoundRow(itemData));
				element.Rows.RemoveAt(element.Rows.Count - 1);
			}
			element.Selection = new C1.WPF.FlexGrid.CellRange(cellRange.TopRow, 0, cellRange.TopRow + cellRange.RowSpan - 1, element.Columns.Count - 1);
			WM.IsViewPageDataContextChanged = true;
			e.Handled = true;
			logger.Debug(ReflectionUtility.GetCurrentMethodName());
		}

		/// <summary>
		/// Enables insert for any editable grid with a selected row; read-only rows are checked in
		/// InsertCommandExecuted.
		/// </summary>
		private void InsertCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			if (element.IsReadOnly)
			{
				return;
			}
			if (element.Selection.Row < 0)
			{
				return;
			}
			e.CanExecute = true;
		}

		/// <summary>
		/// Deletes the selected rows after a Yes/No confirmation. Only No cancels. For each deleted
		/// row, a blank item and row are appended at the end, so the row count stays the same.
		/// </summary>
		private void RowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			if (element.Rows.Count <= 0)
			{
				return;
			}

			var result = MessageBox.Show("選択した行を削除します。", Belnedex.Brarerex.AcLoad.Common.Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
			if (result == MessageBoxResult.No)
			{
				return;
			}

			// Runs from bottom to top, so removing row i does not shift the rows still to be
			// visited. Read-only rows and the new-row template are kept.
			for (int i = element.Selection.BottomRow; i >= element.Selection.TopRow; i--)
			{
				if (!element.Rows[i].IsReadOnly)
				{
					if (!(element.Rows[i] is NewRowTemplate))
					{
						(element.ItemsSource as System.Collections.IList).RemoveAt(i);
						element.Rows.RemoveAt(i);
						var itemData = Activator.CreateInstance(element.ItemType);
						(element.ItemsSource as System.Collections.IList).Add(itemData);
						element.Rows.Add(new BoundRow(itemData));
					}
				}
			}
			WM.IsViewPageDataContextChanged = true;
			e.Handled = true;
			logger.Debug(ReflectionUtility.GetCurrentMethodName());
		}

		/// <summary>
		/// Enables row delete only for a row selection on an editable grid whose top and bottom
		/// rows are not read-only. In RowRange mode the span must also equal the count of selected
		/// rows.
		/// </summary>
		private void RowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			if (element.IsReadOnly)
			{
				return;
			}
			if (element.Selection.Row < 0)
			{
				return;
			}
			if (element.Rows[element.Selection.TopRow].IsReadOnly || element.Rows[element.Selection.BottomRow].IsReadOnly)
			{
				return;
			}
			if (!IsRowSelect())
			{
				return;
			}
			if (element.SelectionMode == C1.WPF.FlexGrid.SelectionMode.RowRange)
			{
				if (element.Selection.RowSpan != element.Rows.Selected.Count)
				{
					return;
				}
			}
			e.CanExecute = true;
		}

		/// <summary>
		/// Handles Ctrl+V by choosing a row paste or a cell paste. A row paste needs a recorded
		/// copy and a matching item type. IsAddNewRow must be set, and the clipboard text must
		/// equal RowCopyText. Otherwise the cell Paste command runs on the grid, if it can execute.
		/// </summary>
		private void PasteKeyCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			if (element.IsReadOnly)
			{
				return;
			}
			if (element.Selection.Row < 0)
			{
				return;
			}
			if (element.Rows[element.Selection.TopRow].IsReadOnly || element.Rows[element.Selection.BottomRow].IsReadOnly)
			{
				return;
			}

			var isRowCopy = true;
			isRowCopy &= Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList != null && 
				Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyJsonList.Count > 0;
			if (string.IsNullOrWhiteSpace(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType))
			{
				isRowCopy = false;
			}
			else if (element.ItemType.Name == "WindowRoofSymbolNameDc" || element.ItemType.Name == "GlassSymbolNameDc" || element.ItemType.Name == "SymbolNameDc")
			{
				if (Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType == "WindowRoofSymbolNameDc" || Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType == "GlassSymbolNameDc" || Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType == "SymbolNameDc")
				{
					isRowCopy &= true;
				}
				else
				{
					isRowCopy &= false;
				}
			}
			else
			{
				isRowCopy &= element.ItemType.Name == Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyType;
			}
			isRowCopy &= this.IsAddNewRow;
			isRowCopy &= !string.IsNullOrWhiteSpace(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyText);
			isRowCopy &= Clipboard.GetText().Equals(Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowCopyText);
			if (isRowCopy)
			{
				Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowPaste.Execute(null);
			}
			else
			{
				if (element.Selection.Column < 0)
				{
					return;
				}
				if (Clipboard.GetDataObject() == null)
				{
					return;
				}
				// Asks the grid first, so PasteCommandCanExecute's checks apply before
				// PasteCommandExecuted runs.
				if (!ApplicationCommands.Paste.CanExecute(null, element))
				{
					return;
				}
				ApplicationCommands.Paste.Execute(null, element);
			}
			WM.IsViewPageDataContextChanged = true;
		}

		/// <summary>
		/// Handles the Delete key after the same editable-grid checks. For a row selection it
		/// raises RowDelete, which asks for confirmation. Otherwise it raises
		/// ApplicationCommands.Delete on the grid, which the Delete binding from OnAttached handles
		/// with DeleteCommandExecuted.
		/// </summary>
		private void DeleteKeyCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			if (element.IsReadOnly)
			{
				return;
			}
			if (element.Selection.Row < 0)
			{
				return;
			}
			if (element.Rows[element.Selection.TopRow].IsReadOnly || element.Rows[element.Selection.BottomRow].IsReadOnly)
			{
				return;
			}

			if (IsRowSelect())
			{
				Belnedex.Brarerex.AcLoad.Common.BrarerexCommand.RowDelete.Execute(null);
			}
			else
			{
				ApplicationCommands.Delete.Execute(null, element);
			}
			WM.IsViewPageDataContextChanged = true;
		}

		/// <summary>
		/// 行選択判定
		/// </summary>
		private bool IsRowSelect()
		{
			// When row commands are not enabled, no selection counts as a row selection, so copy,
			// cut, paste and delete all treat it as a range of cells.
			if (!this.IsAddNewRow)
			{
				return false;
			}
			var element = AssociatedObject;
			if (PresentationUtility.IsRowSelect(element))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Opens the current cell for editing by sending F2. All checks are left to
		/// CellEditCommandCanExecute.
		/// </summary>
		private void CellEditCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			PresentationUtility.SendKey(Key.F2);

			e.Handled = true;
			logger.Debug(ReflectionUtility.GetCurrentMethodName());
		}

		/// <summary>
		/// Checks only the current cell, not the whole range. Every early return leaves CanExecute
		/// at its default of false. The cell can be edited when its row is not read-only and the
		/// factory is C1FlexGridCellFactry, and either its column is in KeyCols or IsReadOnlyCell
		/// is unset or returns false.
		/// </summary>
		private void CellEditCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			var element = this.AssociatedObject;
			if (element == null)
			{
				return;
			}
			if (element.IsReadOnly)
			{
				return;
			}
			if (element.Selection.Row < 0 || element.Selection.Column < 0)
			{
				return;
			}

			bool isFlg = false;
			var row = element.Selection.Row;
			var col = element.Selection.Column;
			if (!element.Rows[row].IsReadOnly)
			{
				if (element.GetCellFactory() is C1FlexGridCellFactry)
				{
					var flexCellFactory = element.GetCellFactory() as C1FlexGridCellFactry;
					if (flexCellFactory.KeyCols.ContainsKey(element.Columns[col].Index))
					{
						isFlg = true;
					}
					if (flexCellFactory != null)
					{
						if (flexCellFactory.IsReadOnlyCell == null)
						{
							isFlg = true;
						}
						else if (!flexCellFactory.IsReadOnlyCell(row, col))
						{
							isFlg = true;
						}
					}
				}
			}


			if (!isFlg)
			{
				return;
			}

			e.CanExecute = true;
		}
	}
}

/*
 * Code-behind for a WPF view that edits a list of window roof entries in a C1FlexGrid name list,
 * with either a sheet-only layout or a page layout that adds a detail panel beside the grid. Init
 * wires grid, splitter and routed-command handlers, and each command is guarded by a CanExecute
 * handler that checks focus, the current ViewType held on the WindowRoofListDc DataContext, and
 * the grid selection. Row paste, delete and move edit ItemsSource and grid Rows side by side, then
 * set WM.IsViewPageDataContextChanged. In page layout, setCurrentWindowRoof pushes the selected
 * row's item into the detail panel and its two sub-grids whenever the selection, rows, data
 * context or load state change. GlassStructure.DoCheck is switched off during a paste and across a
 * history restore.
 */
using C1.WPF.FlexGrid;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// WindowRoof.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowRoof : ContentUserControl
    {
        /// <summary>
        /// The parameterless constructor chains to the main constructor with no window manager.
        /// </summary>
        public WindowRoof() :
            this(null)
        {
            // Only inside a designer are the XAML and Init run here, so the designer can render
            // the view; at run time this constructor does nothing more.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager">アプリケーションウィンドウマネージャ</param>
        public WindowRoof(AppWindowManager appWindowManager = null) :
            base(appWindowManager)
        {
        }

        /// <summary>
        /// Registers the handlers that keep the detail panel in step with the grid and binds the
        /// row and view commands; outside design mode it must run before any of those commands can
        /// reach this view.
        /// </summary>
        public override void Init()
        {
            this.logger.LogInformation(LogUtility.GetStartLog());

            base.Init();
            // The name list grid is the target of both the row commands and the selection tracking
            // below.
            C1FlexGrid c1grd = this.WindowRoofSheet.c1grdNameList;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Removing before adding keeps Loaded to a single subscription if Init is called
                // more than once.
                this.Loaded -= this.WindowRoof_Loaded;
                this.Loaded += this.WindowRoof_Loaded;

                // Selection and row changes both call setCurrentWindowRoof so the page panel
                // always shows the row that is now selected.
                c1grd.SelectionChanged += this.c1grdNameList_SelectionChanged;
                c1grd.Rows.CollectionChanged += this.c1grdNameList_Rows_CollectionChanged;
                this.splWindowRoof.DragCompleted += this.splWindowRoof_DragCompleted;

                // リストコマンド
                List<CommandBinding> commandBindingList = new List<CommandBinding>();
                // Row paste and row delete are bound on the grid itself, so they route only when
                // the grid or something inside it has focus.
                commandBindingList.Add(new CommandBinding(BrarerexCommand.RowPaste, this.rowPasteCommandExecuted, this.rowPasteCommandCanExecute));
                commandBindingList.Add(new CommandBinding(BrarerexCommand.RowDelete, this.rowDeleteCommandExecuted, this.rowDeleteCommandCanExecute));
                PresentationUtility.SetCommand(c1grd, commandBindingList);

                // コマンドバインド
                commandBindingList = new List<CommandBinding>();
                // View switching, Enter-key direction and row moving are bound on the whole view,
                // so they reach here from any focused child.
                commandBindingList.Add(new CommandBinding(BrarerexCommand.StructurePage, this.pageCommandExecuted, this.pageCommandCanExecute));
                commandBindingList.Add(new CommandBinding(BrarerexCommand.StructureSheet, this.sheetCommandExecuted, this.sheetCommandCanExecute));
                commandBindingList.Add(new CommandBinding(BrarerexCommand.StructureKeyMoveAcross, this.keyMoveAcrossCommandExecuted, this.keyMoveAcrossCommandCanExecute));
                commandBindingList.Add(new CommandBinding(BrarerexCommand.StructureKeyMoveDown, this.keyMoveDownCommandExecuted, this.keyMoveDownCommandCanExecute));
                commandBindingList.Add(new CommandBinding(BrarerexCommand.StructureMoveUp, this.moveUpCommandExecuted, this.moveUpCommandCanExecute));
                commandBindingList.Add(new CommandBinding(BrarerexCommand.StructureMoveDown, this.moveDownCommandExecuted, this.moveDownCommandCanExecute));
                PresentationUtility.SetCommand(this, commandBindingList);
            }

            this.logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// Rebinds the view, refreshes the page panel, and puts focus on the symbol box if the page
        /// panel had focus and the symbol is blank.
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            this.logger.LogInformation(LogUtility.GetStartLog());

            base.SetDataContext(binder);

            // Read before setCurrentWindowRoof swaps the page's DataContext, so the later test
            // reflects where focus was before the rebind.
            bool isKeyboardFocusWithin = this.WindowRoofPage.IsKeyboardFocusWithin;

            this.setCurrentWindowRoof();

            // A blank symbol suggests a new or empty entry, so focus goes to its text box for
            // typing.
            if (isKeyboardFocusWithin && string.IsNullOrWhiteSpace(this.WindowRoofPage.txtSymbol.Text))
            {
                this.WindowRoofPage.txtSymbol.Focus();
                // Row -1 clears the selection in both sub-grids so no cell there looks active
                // while the text box has focus.
                this.WindowRoofPage.WindowRoofSize.c1grdWindowRoofSize.Select(-1, 0);
                this.WindowRoofPage.WindowRoofSG.c1grdWindowRoofSG.Select(-1, 0);
            }

            this.logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 行貼り付けコマンドCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">CanExecuteRoutedEventArgs インスタンス</param>
        private void rowPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts disabled, and each check below returns early, so paste is enabled only when
            // every test passes.
            e.CanExecute = false;
            CellRange selection = this.WindowRoofSheet.c1grdNameList.Selection;

            // A negative row or column means nothing is selected in the grid.
            if (selection.Row < 0 || selection.Column < 0)
            {
                return;
            }

            if (BrarerexCommand.RowCopyJsonList == null || BrarerexCommand.RowCopyJsonList.Count <= 0)
            {
                return;
            }

            // Only a non-blank type from the shared copy buffer is accepted.
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType))
            {
                return;
            }

            // Three copy types pass here, but Executed pastes only WindowRoofSymbolNameDc and
            // shows a warning for the other two.
            if (BrarerexCommand.RowCopyType != "WindowRoofSymbolNameDc" && BrarerexCommand.RowCopyType != "GlassSymbolNameDc" && BrarerexCommand.RowCopyType != "SymbolNameDc")
            {
                return;
            }

            // The clipboard must still hold exactly the text from the row copy; if anything else
            // was copied since, the JSON row buffer is not used.
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText) || !System.Windows.Clipboard.GetText().Equals(BrarerexCommand.RowCopyText))
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 行貼り付けコマンドExecutedイベントハンドラ
        /// </summary>
        /// <param name="target">コマンドが呼ばれたオブジェクト</param>
        /// <param name="e">ExecutedRoutedEventArgs インスタンス</param>
        private void rowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // Pastes the copied rows over the selected rows, overwriting in place so the total row
            // count does not change.
            C1FlexGrid c1grd = this.WindowRoofSheet.c1grdNameList;
            CellRange selection = c1grd.Selection;

            if (BrarerexCommand.RowCopyType != "WindowRoofSymbolNameDc")
            {
                MessageBox.Show("種類が違います。貼り付けできません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The block is the larger of copied rows and selected rows, cut at the grid's end;
            // e.g. 3 copied, 1 selected, top row 8 in a 10-row grid gives max(3,1)=3 then
            // min(3,10-8)=2 rows.
            int pasteRowSpan = Math.Max(BrarerexCommand.RowCopyJsonList.Count, selection.RowSpan);
            pasteRowSpan = Math.Min(pasteRowSpan, c1grd.Rows.Count - selection.TopRow);
            // If this shared check returns false, nothing is pasted and nothing has been changed.
            if (!PresentationUtility.CheckDataRowShift(c1grd, pasteRowSpan, 0))
            {
                return;
            }

            // Checking is off and a wait cursor is shown for the whole loop; both are set back
            // after the loop.
            GlassStructure.DoCheck = false;
            Mouse.OverrideCursor = Cursors.Wait;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            int index = 0;

            for (int row = selection.TopRow; row < (selection.TopRow + pasteRowSpan); row++)
            {
                // When the block is larger than the copy buffer the index wraps, so 2 copied rows
                // over a 5-row selection paste as 0,1,0,1,0.
                if (BrarerexCommand.RowCopyJsonList.Count - 1 < index)
                {
                    index = 0;
                }
                // Each row is a fresh object deserialized from the JSON, so pasted rows share no
                // instance with the copy source or with each other.
                WindowRoofSymbolNameDc addItem = serializer.Deserialize<WindowRoofSymbolNameDc>(BrarerexCommand.RowCopyJsonList[index++]);
                // A named row gets a new ID and a name made unique among 遮へい体 components so it
                // does not clash with existing entries; a row with an empty name is inserted
                // unchanged.
                if (!string.IsNullOrEmpty(addItem.Name))
                {
                    addItem.ID = GlassStructure.GetNewWindowRoofID();
                    addItem.Name = GlassStructure.GetUniqueName(ComponentTypes.遮へい体, addItem.Name);
                }
                (c1grd.ItemsSource as IList).Insert(row, addItem);
                // ItemsSource and Rows are updated separately, so both must get the insert at the
                // same index and the same BoundRow item.
                c1grd.Rows.Insert(row, new BoundRow(addItem));
                (c1grd.ItemsSource as IList).RemoveAt((c1grd.ItemsSource as IList).Count - 1);
                // Dropping the last item and row after each insert keeps the grid's row count
                // fixed, so rows pushed past the end are discarded.
                c1grd.Rows.RemoveAt(c1grd.Rows.Count - 1);
            }

            // Selects the pasted block across every column, from the top row through pasteRowSpan
            // rows.
            c1grd.Selection = new CellRange(selection.TopRow, 0, selection.TopRow + pasteRowSpan - 1, c1grd.Columns.Count - 1);

            // Marks the page data as changed.
            WM.IsViewPageDataContextChanged = true;
            GlassStructure.DoCheck = true;
            Mouse.OverrideCursor = null;
            e.Handled = true;

            this.logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// 行削除コマンドCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="target">イベントの発生源</param>
        /// <param name="e">CanExecuteRoutedEventArgs インスタンス</param>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Delete is allowed only on a writable grid, with a selection whose top and bottom
            // rows are writable and which covers every visible column.
            e.CanExecute = false;
            C1FlexGrid c1grd = this.WindowRoofSheet.c1grdNameList;

            CellRange selection = c1grd.Selection;
            if (c1grd.IsReadOnly || selection.Row < 0)
            {
                return;
            }

            // Only the two ends of the selection are tested here; Executed skips any read-only row
            // inside the range on its own.
            if (c1grd.Rows[selection.TopRow].IsReadOnly || c1grd.Rows[selection.BottomRow].IsReadOnly)
            {
                return;
            }

            // Counts visible columns so a partial selection can be told apart from a full row
            // selection.
            int visibleColumnCount = 0;
            for (int column = 0; column < c1grd.Columns.Count; column++)
            {
                if (c1grd.Columns[column].IsVisible)
                {
                    visibleColumnCount++;
                }
            }
            // e.g. with 4 visible columns, a selection over columns 0 to 2 spans 3 and is
            // rejected, so a cell selection never deletes rows.
            if ((selection.RightColumn - selection.LeftColumn + 1) < visibleColumnCount)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 行削除コマンドExecutedイベントハンドラ
        /// </summary>
        /// <param name="target">コマンドが呼ばれたオブジェクト</param>
        /// <param name="e">ExecutedRoutedEventArgs インスタンス</param>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // Deletes the selected rows after a use check and a Yes/No prompt, appending a blank
            // row for each one removed.
            C1FlexGrid c1grd = this.WindowRoofSheet.c1grdNameList;
            CellRange selection = c1grd.Selection;

            if (c1grd.Rows.Count <= 0)
            {
                return;
            }

            // A saved row (non-default ID) that any room's structure items refer to by
            // WindowRoofID blocks the whole delete, so none of the selected rows are removed.
            for (int row = selection.TopRow; row <= selection.BottomRow; row++)
            {
                WindowRoofSymbolNameDc tempWindowRoofSymbolNameDc = c1grd.Rows[row].DataItem as WindowRoofSymbolNameDc;
                if (tempWindowRoofSymbolNameDc.ID != default(int))
                {
                    if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.StructureItemsSource.Exists(y => y.WindowRoofID == tempWindowRoofSymbolNameDc.ID)))
                    {
                        MessageBox.Show("室登録で使用しているひさしです。削除できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }
            }

            // The prompt is shown only after the use check has passed; answering No leaves the
            // grid untouched.
            if (MessageBox.Show("選択した行を削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            // Walking bottom to top keeps the indices of rows not yet visited valid while rows
            // above them are removed.
            for (int row = selection.BottomRow; row >= selection.TopRow; row--)
            {
                if (!c1grd.Rows[row].IsReadOnly)
                {
                    (c1grd.ItemsSource as IList).RemoveAt(row);
                    c1grd.Rows.RemoveAt(row);

                    // A new empty item of the grid's item type is appended for each removed row,
                    // keeping the row count the same as before the delete.
                    object dataItem = Activator.CreateInstance(c1grd.ItemType);
                    (c1grd.ItemsSource as IList).Add(dataItem);
                    c1grd.Rows.Add(new BoundRow(dataItem));
                }
            }

            // Marks the page data as changed.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            this.logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// 個票コマンドCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">CanExecuteRoutedEventArgs インスタンス</param>
        private void pageCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Switching to page layout is always allowed.
            e.CanExecute = true;
        }

        /// <summary>
        /// 個票コマンドExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">ExecutedRoutedEventArgs インスタンス</param>
        private void pageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Switches to page layout: the list narrows to its saved width and the detail panel
            // appears on the right.
            WindowRoofListDc dataContext = this.DataContext as WindowRoofListDc;
            if (dataContext == null)
            {
                return;
            }

            // Pushes pending text box edits to their sources before the layout changes.
            PresentationUtility.TextUpdateSource();

            dataContext.ViewType = ViewType.ページ表示;

            // The ViewType is stored even when the panel is already shown; only the layout work
            // below is skipped.
            if (this.WindowRoofPage.Visibility == Visibility.Visible)
            {
                return;
            }

            // The Tag holds the list width saved by the sheet command; with none saved, 150 is
            // used.
            if (this.grdWindowRoof.ColumnDefinitions[0].Tag is double)
            {
                this.grdWindowRoof.ColumnDefinitions[0].Width = new GridLength((double)this.grdWindowRoof.ColumnDefinitions[0].Tag);
            }
            else
            {
                this.grdWindowRoof.ColumnDefinitions[0].Width = new GridLength(150);
            }
            // The detail column takes all remaining width.
            this.grdWindowRoof.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
            this.WindowRoofSheet.Margin = new Thickness(5, 5, 0, 5);
            this.splWindowRoof.Visibility = Visibility.Visible;
            this.WindowRoofPage.Visibility = Visibility.Visible;

            // Enter does nothing in the grid in page layout, so the Enter direction commands are
            // off here.
            this.WindowRoofSheet.c1grdNameList.KeyActionEnter = KeyAction.None;
            this.WindowRoofSheet.ViewType = dataContext.ViewType;

            this.WindowRoofSheet.c1grdNameList.Focus();

            // The panel is refreshed now because setCurrentWindowRoof skips its work while the
            // view is in sheet layout.
            this.setCurrentWindowRoof();

            e.Handled = true;

            this.logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// シートコマンドCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">CanExecuteRoutedEventArgs インスタンス</param>
        private void sheetCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Switching to sheet layout is always allowed.
            e.CanExecute = true;
        }

        /// <summary>
        /// シートコマンドExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">ExecutedRoutedEventArgs インスタンス</param>
        private void sheetCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Switches to sheet layout: the list fills the view and the detail panel and splitter
            // are collapsed.
            WindowRoofListDc dataContext = this.DataContext as WindowRoofListDc;
            if (dataContext == null)
            {
                return;
            }

            // Pushes pending text box edits to their sources before the detail panel is hidden.
            PresentationUtility.TextUpdateSource();

            dataContext.ViewType = ViewType.シート表示;

            // A collapsed panel means sheet layout is already shown, so only the ViewType is
            // stored.
            if (this.WindowRoofPage.Visibility == Visibility.Collapsed)
            {
                return;
            }

            // Saves the list's current width so the page command can restore it.
            this.grdWindowRoof.ColumnDefinitions[0].Tag = this.grdWindowRoof.ColumnDefinitions[0].ActualWidth;
            this.grdWindowRoof.ColumnDefinitions[2].Width = new GridLength(0);
            this.grdWindowRoof.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            this.WindowRoofSheet.Margin = new Thickness(5, 5, 5, 5);
            this.splWindowRoof.Visibility = Visibility.Collapsed;
            this.WindowRoofPage.Visibility = Visibility.Collapsed;

            // Enter moves across by default unless the settings hold a KeyActionEnter value under
            // StructureMoveDirection.
            KeyAction keyMoveDirection = KeyAction.MoveAcross;

            string moveDirectionKey = "StructureMoveDirection";
            if (BM.Settings.AppearanceInfo.ContainsKey(moveDirectionKey))
            {
                string keyActionEnterKey = "KeyActionEnter";
                if (BM.Settings.AppearanceInfo[moveDirectionKey].OtherValues.ContainsKey(keyActionEnterKey))
                {
                    // The stored value is cast straight to KeyAction.
                    keyMoveDirection = (KeyAction)BM.Settings.AppearanceInfo[moveDirectionKey].OtherValues[keyActionEnterKey];
                }
            }

            this.WindowRoofSheet.c1grdNameList.KeyActionEnter = keyMoveDirection;
            this.WindowRoofSheet.ViewType = dataContext.ViewType;

            this.WindowRoofSheet.c1grdNameList.Focus();

            e.Handled = true;

            this.logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// キー移動（右）コマンドCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">CanExecuteRoutedEventArgs インスタンス</param>
        private void keyMoveAcrossCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The Enter-direction commands work only while the grid itself has focus and the view
            // is not in page layout.
            e.CanExecute = false;

            if (!(this.WindowRoofSheet.c1grdNameList).IsFocused)
            {
                return;
            }

            WindowRoofListDc dataContext = this.DataContext as WindowRoofListDc;
            if (dataContext == null)
            {
                return;
            }

            if (dataContext.ViewType == ViewType.ページ表示)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// キー移動（右）コマンドExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">ExecutedRoutedEventArgs インスタンス</param>
        private void keyMoveAcrossCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Enter now moves to the next cell in the same row.
            this.WindowRoofSheet.c1grdNameList.KeyActionEnter = KeyAction.MoveAcross;
            e.Handled = true;

            this.logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// キー移動（下）コマンドCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">CanExecuteRoutedEventArgs インスタンス</param>
        private void keyMoveDownCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same checks as the move-across command: grid focused and the view not in page
            // layout.
            e.CanExecute = false;

            if (!(this.WindowRoofSheet.c1grdNameList).IsFocused)
            {
                return;
            }

            WindowRoofListDc dataContext = this.DataContext as WindowRoofListDc;
            if (dataContext == null)
            {
                return;
            }

            if (dataContext.ViewType == ViewType.ページ表示)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// キー移動（下）コマンドExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">ExecutedRoutedEventArgs インスタンス</param>
        private void keyMoveDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Enter now moves to the cell below.
            this.WindowRoofSheet.c1grdNameList.KeyActionEnter = KeyAction.MoveDown;
            e.Handled = true;

            this.logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// 上に移動コマンドCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">CanExecuteRoutedEventArgs インスタンス</param>
        private void moveUpCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Moving rows is only for page layout, needs grid focus, and is off when the selection
            // starts at the top row.
            e.CanExecute = false;

            if (!(this.WindowRoofSheet.c1grdNameList).IsFocused)
            {
                return;
            }

            WindowRoofListDc dataContext = this.DataContext as WindowRoofListDc;
            if (dataContext == null)
            {
                return;
            }

            if (dataContext.ViewType == ViewType.シート表示)
            {
                return;
            }

            if (this.WindowRoofSheet.c1grdNameList.Selection.TopRow == 0)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 上に移動コマンドExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">ExecutedRoutedEventArgs インスタンス</param>
        private void moveUpCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Moves the selected row up one place in both ItemsSource and grid Rows, then selects
            // it at its new index.
            C1FlexGrid c1grd = this.WindowRoofSheet.c1grdNameList;
            WindowRoofSymbolNameDc selectedItem = c1grd.Rows[c1grd.Selection.Row].DataItem as WindowRoofSymbolNameDc;

            IList<WindowRoofSymbolNameDc> items = c1grd.ItemsSource as IList<WindowRoofSymbolNameDc>;

            // The index is looked up in ItemsSource by the selected item; at index 0 nothing
            // moves, but the changed flag is still set below.
            int index = items.IndexOf(selectedItem);
            if (index > 0)
            {
                items.RemoveAt(index);
                c1grd.Rows.RemoveAt(index);

                items.Insert(index - 1, selectedItem);
                c1grd.Rows.Insert(index - 1, new BoundRow(selectedItem));

                // Invalidate redraws the grid after the manual row edits; selecting the new index
                // then fires SelectionChanged, which refreshes the page panel.
                c1grd.Invalidate();
                c1grd.Select(index - 1, 0);
            }

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            this.logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// 下に移動コマンドCanExecuteイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">CanExecuteRoutedEventArgs インスタンス</param>
        private void moveDownCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same checks as move-up, except it is off when the selection ends on the last row.
            e.CanExecute = false;

            if (!(this.WindowRoofSheet.c1grdNameList).IsFocused)
            {
                return;
            }

            WindowRoofListDc dataContext = this.DataContext as WindowRoofListDc;
            if (dataContext == null)
            {
                return;
            }

            if (dataContext.ViewType == ViewType.シート表示)
            {
                return;
            }

            if (this.WindowRoofSheet.c1grdNameList.Selection.BottomRow == this.WindowRoofSheet.c1grdNameList.Rows.Count - 1)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 下に移動コマンドExecutedイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">ExecutedRoutedEventArgs インスタンス</param>
        private void moveDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Moves the selected row down one place, the mirror of moveUpCommandExecuted.
            C1FlexGrid c1grd = this.WindowRoofSheet.c1grdNameList;
            WindowRoofSymbolNameDc selectedItem = c1grd.Rows[c1grd.Selection.Row].DataItem as WindowRoofSymbolNameDc;

            IList<WindowRoofSymbolNameDc> items = c1grd.ItemsSource as IList<WindowRoofSymbolNameDc>;

            int index = items.IndexOf(selectedItem);
            // The last item stays where it is; e.g. with 5 items, index 4 is not moved.
            if (index < items.Count - 1)
            {
                items.RemoveAt(index);
                c1grd.Rows.RemoveAt(index);

                items.Insert(index + 1, selectedItem);
                c1grd.Rows.Insert(index + 1, new BoundRow(selectedItem));

                c1grd.Invalidate();
                c1grd.Select(index + 1, 0);
            }

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            this.logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// Stabroｗindowのイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントデータ</param>
        private void WindowRoof_Loaded(object sender, RoutedEventArgs e)
        {
            // On load the grid gets focus and the page panel is filled from the current selection.
            this.WindowRoofSheet.c1grdNameList.Focus();

            this.setCurrentWindowRoof();
        }

        /// <summary>
        /// シートのチェンジイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントデータ</param>
        private void c1grdNameList_SelectionChanged(object sender, CellRangeEventArgs e)
        {
            // Each selection change in the name list refreshes the page panel.
            this.setCurrentWindowRoof();
        }

        /// <summary>
        /// シートのチェンジイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントデータ</param>
        private void c1grdNameList_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset carries no indices, so it is ignored here.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                return;
            }

            // Refreshes only when the change starts at the selected index, e.g. when a paste or
            // move replaces the selected row.
            if (e.OldStartingIndex == this.WindowRoofSheet.c1grdNameList.SelectedIndex || e.NewStartingIndex == this.WindowRoofSheet.c1grdNameList.SelectedIndex)
            {
                this.setCurrentWindowRoof();
            }
        }

        /// <summary>
        /// Saves the list column's width to the settings under GlassStructureListWidth once a
        /// splitter drag ends.
        /// </summary>
        private void splWindowRoof_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A new AppearanceInfo replaces any stored one, so only ActualWidth is kept under that
            // key.
            AppearanceInfo prop = new AppearanceInfo();
            prop.OtherValues = new Dictionary<object, object>();
            prop.OtherValues["ActualWidth"] = this.grdWindowRoof.ColumnDefinitions[0].ActualWidth;
            BindManager.Get().Settings.AppearanceInfo[Constant.GlassStructureListWidth] = prop;
        }

        /// <summary>
        /// ウィンドウ履歴リストアイテムの状態が更新される直前
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">AppWindowManagerEventArgs インスタンス</param>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            // Ends any edit in progress in the name list and both detail sub-grids before history
            // state is restored.
            this.logger.LogInformation(LogUtility.GetStartLog());

            base.OnHistoryRestoring(sender, e);

            this.WindowRoofSheet.c1grdNameList.FinishEditing(true);
            this.WindowRoofPage.WindowRoofSize.c1grdWindowRoofSize.FinishEditing(true);
            this.WindowRoofPage.WindowRoofSG.c1grdWindowRoofSG.FinishEditing(true);

            // Checking stays off until OnHistoryResotored turns it back on, so these two calls are
            // meant to be made as a pair.
            GlassStructure.DoCheck = false;

            this.logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// Turns GlassStructure checking back on once the history restore has finished.
        /// </summary>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            this.logger.LogInformation(LogUtility.GetStartLog());

            base.OnHistoryResotored(sender, e);

            GlassStructure.DoCheck = true;

            this.logger.LogInformation(LogUtility.GetEndLog());
        }

        #region プライベート関数

        /// <summary>
        /// In page layout only, binds the selected row's item to the detail panel and to both
        /// sub-grids.
        /// </summary>
        private void setCurrentWindowRoof()
        {
            WindowRoofListDc dc = this.DataContext as WindowRoofListDc;
            // In sheet layout the panel is hidden, so nothing is bound; the page command calls
            // this again after switching.
            if (dc == null || dc.ViewType == ViewType.シート表示)
            {
                return;
            }

            C1FlexGrid c1grd = this.WindowRoofSheet.c1grdNameList;
            // A selected index outside the row range leaves the panel bound to what it showed
            // before.
            if (c1grd.SelectedIndex < 0 || c1grd.SelectedIndex > c1grd.Rows.Count - 1)
            {
                return;
            }


            // Blank rows appended by delete are still WindowRoofSymbolNameDc items, so they are
            // shown too.
            WindowRoofSymbolNameDc tempDc = c1grd.Rows[c1grd.SelectedIndex].DataItem as WindowRoofSymbolNameDc;
            if (tempDc == null)
            {
                return;
            }

            this.WindowRoofPage.DataContext = tempDc;

            // The sub-grids take a list as their source, so the single item is wrapped in a
            // one-item list shared by both.
            List<WindowRoofSymbolNameDc> list = new List<WindowRoofSymbolNameDc>();
            list.Add(tempDc);

            this.WindowRoofPage.WindowRoofSize.DataContext = list;
            this.WindowRoofPage.WindowRoofSG.DataContext = list;
        }

        #endregion
    }
}

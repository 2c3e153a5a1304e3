/*
 * A WPF content control that pairs a list grid of GlassSymbolNameDc rows (NameList.c1grdNameList)
 * with a detail panel (GlassInfo). SetCurrentGlass binds the detail panel and its two sub-grids to
 * the selected row. It runs on load, on SetDataContext, on throttled SelectionChanged events, and
 * when a row change touches the selected index. Command handlers paste, delete and reorder rows.
 * They keep the grid's ItemsSource list and grid.Rows in step by hand and set
 * WM.IsViewPageDataContextChanged. GlassStructure.DoCheck is switched off during a paste and
 * between OnHistoryRestoring and OnHistoryResotored, and switched back on afterwards.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    public partial class Glass : ContentUserControl
    {
        #region ILoger
        /// <summary>
        /// Logger named after the declaring type's name, so entries from this control carry
        /// "Glass".
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name);
        #endregion

        #region パブリック メソッド
        public Glass(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// Calls InitializeComponent and Init only inside the designer; at run time this
        /// constructor does nothing beyond the chained base constructor.
        /// </summary>
        public Glass() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }
        /// <summary>
        /// コンポーネント初期化処理
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Fetched before the design-mode check but used only inside it, for the row event and
            // the paste/delete command bindings.
            var grid = NameList.c1grdNameList;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Removing before adding keeps a single Loaded subscription even if Init runs more
                // than once.
                Loaded -= Glass_Loaded;
                Loaded += Glass_Loaded;

                // Refreshes the detail panel when an inserted or removed row sits at the selected
                // index.
                grid.Rows.CollectionChanged += c1grdNameList_Rows_CollectionChanged;

                // Saves the list column width each time the splitter drag ends.
                splStructure.DragCompleted += splStructure_DragCompleted;

                // SelectionChanged calls SetCurrentGlass with Constant.WaitMilliseconds as the
                // throttle delay, so the detail panel follows the selection without updating on
                // every step.
                var eef = new EventDefinition
                {
                    EventName = "SelectionChanged",
                    ExecuteAction = (_, __) => SetCurrentGlass(),
                    ThrottleDueMilliseconds = Constant.WaitMilliseconds,
                };

                EventUtility.AddEvent(NameList.c1grdNameList, eef);

                // Paste and delete are bound on the list grid itself; move up/down are bound on
                // the whole control, and their CanExecute also requires the grid to be focused.
                List<CommandBinding> bindings = new List<CommandBinding>();
                bindings.Add(new CommandBinding(BrarerexCommand.RowPaste, rowPasteCommandExecuted, rowPasteCommandCanExecute));
                bindings.Add(new CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
                PresentationUtility.SetCommand(grid, bindings);

                bindings = new List<CommandBinding>();
                bindings.Add(new CommandBinding(BrarerexCommand.StructureMoveUp, moveUpCommandExecuted, moveUpCommandCanExecute));
                bindings.Add(new CommandBinding(BrarerexCommand.StructureMoveDown, moveDownCommandExecuted, moveDownCommandCanExecute));
                PresentationUtility.SetCommand(this, bindings);

            }
        }
        /// <summary>
        /// DataContextをセットする
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
            // Focus is read before SetCurrentGlass swaps the detail DataContext, so the check
            // below reflects where focus was when the new data arrived.
            var keyboardFocus = GlassInfo.IsKeyboardFocusWithin;
            SetCurrentGlass();

            // 新規作成時はガラス記号にフォーカスを移す
            if (keyboardFocus && string.IsNullOrWhiteSpace(GlassInfo.txtSymbol.Text))
            {
                // An empty symbol means a new row: focus goes to the symbol box, and both detail
                // grids select row -1, so they show no current row.
                GlassInfo.txtSymbol.Focus();
                GlassInfo.GlassType.c1grdGlassType.Select(-1, 0);
                GlassInfo.GlassValue.c1grdGlassType.Select(-1, 0);
            }
        }

        #endregion

        #region プライベート メソッド
        /// <summary>
        /// 貼り付けコマンドCanExecute
        /// コピー時にCTRL+Cを押下しているとコピー種別が保存されないので
        /// クリップボードの文字列とコピーした文字列が一致している場合は、貼り付け可能とする？
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rowPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false so that each early return below leaves paste disabled.
            e.CanExecute = false;

            var selection = NameList.c1grdNameList.Selection;

            //行列未選択は貼り付け不可。
            if (selection.Row < 0 || selection.Column < 0)
            {
                return;
            }

            //コピー済みの行がなければ、貼り付け不可。
            if (BrarerexCommand.RowCopyJsonList == null || BrarerexCommand.RowCopyJsonList.Count <= 0)
            {
                return;
            }

            //コピー済みの種類が無ればならない。
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType))
            {
                return;
            }

            // Three copy types pass here, but rowPasteCommandExecuted accepts only
            // GlassSymbolNameDc and shows a message for the other two.
            if (BrarerexCommand.RowCopyType != nameof(WindowRoofSymbolNameDc) &&
                BrarerexCommand.RowCopyType != nameof(GlassSymbolNameDc) &&
                BrarerexCommand.RowCopyType != nameof(SymbolNameDc))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText))
            {
                return;
            }

            // Paste is offered only while the clipboard still holds exactly the text recorded at
            // copy time; anything copied since then disables it.
            try
            {
                //情報下部でコピー後に行を編集して、貼り付ける時にエラーにならないか？
                if (!Clipboard.GetText().Equals(BrarerexCommand.RowCopyText))
                {
                    return;
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COMException while reading the clipboard, such as when another process holds
                // it open, disables paste instead of failing.
                return;
            }

            e.CanExecute = true;
        }
        /// <summary>
        /// 貼り付けコマンドExecuted
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = NameList.c1grdNameList;
            var selection = grid.Selection;

            //選択行数分貼り付けられるか。
            if (BrarerexCommand.RowCopyType != nameof(GlassSymbolNameDc))
            {
                MessageBox.Show("種類が違います。貼り付けできません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Example: 2 copied rows onto a 5-row selection gives 5; 3 copied rows onto a 1-row
            // selection gives 3.
            Int32 rowCount = Math.Max(BrarerexCommand.RowCopyJsonList.Count, selection.RowSpan);//貼り付け件数：行コピー数と貼り付け選択数の大きい方
            // Clamps to the rows below the top of the selection: with 10 grid rows and TopRow 8,
            // at most 2 rows are pasted.
            rowCount = Math.Min(rowCount, grid.Rows.Count - selection.TopRow);//貼り付け件数が領域を超える場合

            // If CheckDataRowShift returns false, the paste is abandoned before anything changes.
            if (!PresentationUtility.CheckDataRowShift(grid, rowCount, 0))
            {
                return;
            }

            // Checking stays off during the loop and is switched back on, along with the cursor,
            // after the selection is reset.
            GlassStructure.DoCheck = false;
            Mouse.OverrideCursor = Cursors.Wait;

            var serializer = new JavaScriptSerializer();
            Int32 dataIndex = 0;
            //貼り付け先行で処理する
            for (Int32 r = selection.TopRow; r < selection.TopRow + rowCount; r++)
            {
                // The copied rows repeat when the target is larger: 2 copied rows into 5 target
                // rows use indices 0,1,0,1,0.
                if (BrarerexCommand.RowCopyJsonList.Count - 1 < dataIndex) { dataIndex = 0; }
                var pasteRow = serializer.Deserialize<GlassSymbolNameDc>(BrarerexCommand.RowCopyJsonList[dataIndex++]);

                //勝手にID振るのは及び腰なので、安全側に振る。
                if (!string.IsNullOrEmpty(pasteRow.Name))
                {
                    pasteRow.ID = GlassStructure.GetNewGlassStructureID();
                    pasteRow.Name = GlassStructure.GetUniqueName(ComponentTypes.窓ガラス, pasteRow.Name);
                }

                //貼り付け先の行挿入。
                (grid.ItemsSource as IList).Insert(r, pasteRow);
                grid.Rows.Insert(r, new BoundRow(pasteRow)); //Insertだけではカレントレコードの移動指示が無ければ指示行は表示されない。
                (grid.ItemsSource as IList).RemoveAt((grid.ItemsSource as IList).Count - 1);
                grid.Rows.RemoveAt(grid.Rows.Count - 1);
            }

            // Selects the pasted block across all columns, for example rows 3 to 5 when TopRow is
            // 3 and rowCount is 3.
            grid.Selection = new CellRange(selection.TopRow, 0, selection.TopRow + rowCount - 1, grid.Columns.Count - 1);

            // Marks the page data as changed after the rows are modified.
            WM.IsViewPageDataContextChanged = true;
            GlassStructure.DoCheck = true;
            Mouse.OverrideCursor = null;

            e.Handled = true;
            logger.LogDebug(AlriDex.Common.ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// 行削除コマンドCanExecute
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var grid = NameList.c1grdNameList;
            var selection = grid.Selection;

            // Disabled for a read-only grid or when no row is selected.
            if (grid.IsReadOnly || selection.Row < 0)
            {
                return;
            }

            // Only the top and bottom rows of the selection are checked here; read-only rows
            // inside the range are skipped later during deletion.
            if ((grid.Rows[grid.Selection.TopRow] as RowCol).IsReadOnly ||
               (grid.Rows[grid.Selection.BottomRow] as RowCol).IsReadOnly)
            {
                return;
            }

            //左右列は全範囲選択なのでこの処理は不要と思われるがやる。
            if (grid.Selection.LeftColumn != 0 || grid.Selection.RightColumn != 0)
            {
                return;
            }

            e.CanExecute = true;
        }
        /// <summary>
        /// 削除コマンドExecuted
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = NameList.c1grdNameList;
            var selection = grid.Selection;

            //リスト内に行がなければEmptyItemも無いはずで終了。
            if (grid.Rows.Count <= 0)
            {
                return;
            }

            //使用チェック
            for (Int32 r = selection.TopRow; r <= selection.BottomRow; r++)
            {
                GlassSymbolNameDc row = grid.Rows[r].DataItem as GlassSymbolNameDc;

                if (row.ID != 0)
                {
                    // 室登録で使われているかをチェック
                    if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x =>
                        x.StructureItemsSource.Exists(y => y.StructureID == row.ID)))
                    {
                        MessageBox.Show("室登録で使用している窓ガラスです。削除できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }
            }

            // Nothing is removed unless the user confirms with Yes.
            if (MessageBox.Show("選択した行を削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            // Walks bottom to top so removing row r does not shift the indices of rows still to be
            // visited.
            for (Int32 r = selection.BottomRow; r >= selection.TopRow; r--)
            {
                if (!(grid.Rows[r] as RowCol).IsReadOnly) //読み取り専用行は削除しない。
                {
                    (grid.ItemsSource as IList).RemoveAt(r); //Rows.RemoveがItemsにも反映される？
                    // Each removed row is replaced by a new blank instance of grid.ItemType
                    // appended at the end, so the grid keeps the same number of rows.
                    grid.Rows.RemoveAt(r); //Insertだけではカレントレコードの移動指示が無ければ指示行は表示されない。
                    //削除後の空行を追加
                    object newItem = Activator.CreateInstance(grid.ItemType);
                    (grid.ItemsSource as IList).Add(newItem);
                    grid.Rows.Add(new BoundRow(newItem));
                }
            }

            // Marks the page data as changed after the deletion.
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            logger.LogDebug(AlriDex.Common.ReflectionUtility.GetCurrentMethodName());
        }
        /// <summary>
        /// 窓ガラス符号 上へ移動コマンドCanExecuted
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void moveUpCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            // Requires the list grid to hold focus and the control's DataContext to be a
            // GlassListDc.
            if (!NameList.c1grdNameList.IsFocused)
            {
                return;
            }

            if (!(this.DataContext is GlassListDc))
            {
                return;
            }

            // The first row cannot move up.
            if (NameList.c1grdNameList.Selection.TopRow == 0)
            {
                return;
            }

            e.CanExecute = true;
        }
        /// <summary>
        /// 窓ガラス符号 上へ移動コマンドExecuted
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void moveUpCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var grid = NameList.c1grdNameList;
            // The position is looked up in the source list by object, not taken from the grid row
            // index, and that position is then used for both collections.
            var row = grid.Rows[grid.Selection.Row].DataItem as GlassSymbolNameDc;
            var items = grid.ItemsSource as IList<GlassSymbolNameDc>;
            var index = items.IndexOf(row);
            // Example: index 3 is removed and reinserted at 2 in both the list and grid.Rows;
            // Invalidate redraws and Select moves the cursor to row 2.
            if (index > 0)
            {
                items.RemoveAt(index);
                grid.Rows.RemoveAt(index);
                items.Insert(index - 1, row);
                grid.Rows.Insert(index - 1, new BoundRow(row));
                grid.Invalidate();
                grid.Select(index - 1, 0);
            }

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.LogDebug(AlriDex.Common.ReflectionUtility.GetCurrentMethodName());
        }
        /// <summary>
        /// 窓ガラス符号 下へ移動コマンドCanExecute
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moveDownCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (!NameList.c1grdNameList.IsFocused)
            {
                return;
            }

            if (!(this.DataContext is GlassListDc))
            {
                return;
            }

            // The selection cannot move down when its bottom row is already the last grid row.
            if (NameList.c1grdNameList.Selection.BottomRow == NameList.c1grdNameList.Rows.Count - 1)
            {
                return;
            }

            e.CanExecute = true;
        }
        /// <summary>
        /// 窓ガラス符号 下へ移動コマンドExecuted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moveDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var grid = NameList.c1grdNameList;
            var row = grid.Rows[grid.Selection.Row].DataItem as GlassSymbolNameDc;
            var items = grid.ItemsSource as IList<GlassSymbolNameDc>;
            var index = items.IndexOf(row);
            // Example: index 2 of 6 items moves to 3; the last item (index 5) stays put.
            if (index < items.Count - 1)
            {
                items.RemoveAt(index);
                grid.Rows.RemoveAt(index);
                items.Insert(index + 1, row);
                grid.Rows.Insert(index + 1, new BoundRow(row));
                grid.Invalidate();
                grid.Select(index + 1, 0);
            }

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.LogDebug(AlriDex.Common.ReflectionUtility.GetCurrentMethodName());
        }
        #endregion

        #region オーバーライド関数

        /// <summary>
        /// 画面遷移前イベント（Unnavigating）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            base.OnUnNavigating(sender, e);
            // The shielding reset runs only when WM.NavigatedPage is exactly a GlassStructurePage;
            // the GetType comparison rejects derived types.
            if (WM.NavigatedPage.GetType() != typeof(GlassStructurePage))
            {
                return;
            }

            //遮音量を既定値に戻す。
            GlassInfo.ResetDefaultShielding();
        }


        #endregion

        #region イベント
        /// <summary>
        /// ページ読込時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Glass_Loaded(object sender, RoutedEventArgs e)
        {
            //チェック記録変更を反映時にフォーカスを保ちたい。
            NameList.c1grdNameList.Focus();

            // Resets shielding and then binds the detail panel to the selected row once the
            // control is loaded.
            GlassInfo.ResetDefaultShielding();
            SetCurrentGlass();

        }

        /// <summary>
        /// Binds the detail panel to the selected list row; an out-of-range index or a DataItem
        /// that is not a GlassSymbolNameDc leaves the previous binding unchanged.
        /// </summary>
        public void SetCurrentGlass()
        {
            logger.LogInformation(AlriDex.Common.LogUtility.GetStartLog(string.Empty));

            var nameGrid = NameList.c1grdNameList;

            if (nameGrid.SelectedIndex < 0 || nameGrid.SelectedIndex > nameGrid.Rows.Count - 1)
            {
                return;
            }
            var selectedRow = nameGrid.Rows[nameGrid.SelectedIndex].DataItem as GlassSymbolNameDc;
            if (selectedRow == null)
            {
                return;
            }

            // The info panel and both detail grids share the same row object, and each grid gets a
            // one-item list because it expects a collection source.
            GlassInfo.DataContext = selectedRow;

            var detailContexts = new List<GlassSymbolNameDc>();
            detailContexts.Add(selectedRow);

            GlassInfo.GlassType.DataContext = detailContexts;
            GlassInfo.GlassValue.DataContext = detailContexts;

            logger.LogInformation(AlriDex.Common.LogUtility.GetEndLog(string.Empty));
        }

        private void c1grdNameList_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset notifications are ignored; only changes with concrete indices are compared
            // against the selection.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                return;
            }
            // Example: inserting at index 4 while SelectedIndex is 4 refreshes the detail panel,
            // because a different row now occupies the selected position.
            if (e.OldStartingIndex == NameList.c1grdNameList.SelectedIndex || e.NewStartingIndex == NameList.c1grdNameList.SelectedIndex)
            {
                SetCurrentGlass();
            }
        }

        private void splStructure_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Stores the current width of the first grid column under
            // Constant.GlassStructureListWidth, replacing any earlier entry in the settings'
            // AppearanceInfo.
            var info = new AppearanceInfo();
            info.OtherValues = new Dictionary<object, object>();
            info.OtherValues["ActualWidth"] = grdStructure.ColumnDefinitions[0].ActualWidth;
            BindManager.Get(string.Empty).Settings.AppearanceInfo[Constant.GlassStructureListWidth] = info;
        }

        #endregion

        #region 履歴用

        /// <summary>
        /// Runs before a history restore: pending edits in all three grids are committed, and
        /// checking is turned off until OnHistoryResotored turns it back on.
        /// </summary>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            logger.LogInformation(AlriDex.Common.LogUtility.GetStartLog(string.Empty));

            base.OnHistoryRestoring(sender, e);
            //復元コントロールを最新状態にして、編集状態だった場合に編集前の値を保留する変数に残っていることを防ぐ。
            NameList.c1grdNameList.FinishEditing(true);
            GlassInfo.GlassType.c1grdGlassType.FinishEditing(true);
            GlassInfo.GlassValue.c1grdGlassType.FinishEditing(true);

            GlassStructure.DoCheck = false;

            logger.LogInformation(AlriDex.Common.LogUtility.GetEndLog(string.Empty));
        }

        //履歴復元時にDataContextの再構築を行わないため
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            logger.LogInformation(AlriDex.Common.LogUtility.GetStartLog(string.Empty));

            // Re-enables the checking that OnHistoryRestoring disabled, after the base restore
            // completes.
            base.OnHistoryResotored(sender, e);

            GlassStructure.DoCheck = true;

            logger.LogInformation(AlriDex.Common.LogUtility.GetEndLog(string.Empty));
        }

        #endregion
    }
}

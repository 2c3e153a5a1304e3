/*
 * Drives the room registration screen: a room list grid (RoomSheet.c1grdRoomSheet) sits beside a
 * detail panel (RoomInfo), whose structure grid shows the structure rows of the selected room.
 * Init binds routed commands to each grid for row insert, paste and delete, and to the control for
 * view switching, Enter-key direction, sorting and moving rows. The editing handlers update
 * ItemsSource and grid.Rows separately, index for index, and insert, paste and move only run while
 * the relevant sort kind is 登録順. ChangeCurrentRoom feeds the selected room into RoomInfo in ページ表示,
 * and the doCollectionChange field silences it during bulk edits. Sort kinds are held in static
 * RoomListDc properties, applied through SortIndex and persisted by SaveSortTypeSetting.
 * SelectRoomStructure highlights rows found by ID, and it defers that selection to Room_Loaded
 * when the control is not loaded yet.
 */
using System.Web.Script.Serialization;
using C1.WPF.FlexGrid;
using AlriDex.WPF;
using AlriDex.WPF.C1;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Reflection;
using AlriDex.Common;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.Common.Logging;
using C1FlexGrid = C1.WPF.FlexGrid.C1FlexGrid;
using SelectionMode = C1.WPF.FlexGrid.SelectionMode;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>Room.xaml の相互作用ロジック</summary>
    public partial class Room : ContentUserControl
    {
        #region フィールド

        /// <summary>ロガー</summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>ソート種別</summary>
        private SortType sortType;

        /// <summary>構成部ソート種別</summary>
        private StructureSortType sortTypeStructure;

        /// <summary>データ表示種別</summary>
        private ViewType viewType;

        /// <summary>表示切り替え中か？</summary>
        private bool doCollectionChange = false;

        /// <summary>登録室数</summary>
        private int registRoomNum;

        /// <summary>室IDチェック中か</summary>
        private bool _isAddRoomChecking = false;

        /// <summary>アクティブな室構成</summary>
        private C1FlexGrid _activeRoomStructure;

        /// <summary>行インデックス配列</summary>
        private List<int> _selectRowIndexs;

        #endregion

        #region プロパティ

        /// <summary>データ表示種別</summary>
        public static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register("ViewType", typeof(ViewType), typeof(Room),
            new PropertyMetadata(ViewType.ページ表示,
                new PropertyChangedCallback((s, e) =>
                 {
                     // The callback is static and receives the DependencyObject, so it casts back
                     // to Room to reach the instance whose combo box must follow the new value.
                     Room page = s as Room;
                     if (page != null)
                     {
                         // Runs only when the value actually changes. The default ページ表示 never
                         // raises it, so Init calls onViewTypeChanged once itself.
                         page.onViewTypeChanged();
                     }
                 })));

        /// <summary>
        /// Keeps cmbViewItem in step with ViewType: the column-group combo can only be used in
        /// シート表示 and is disabled in ページ表示. Other enum values fall through and leave the combo as it
        /// was.
        /// </summary>
        private void onViewTypeChanged()
        {
            switch (ViewType)
            {
                case ViewType.ページ表示:
                    this.cmbViewItem.IsEnabled = false;
                    break;
                case ViewType.シート表示:
                    this.cmbViewItem.IsEnabled = true;
                    break;
            }
        }

        /// <summary>データ表示種別</summary>
        public ViewType ViewType
        {
            // The CLR wrapper only forwards to GetValue and SetValue. WPF bindings write the
            // dependency property directly and skip this wrapper, so logic placed here would not
            // run for them; it belongs in onViewTypeChanged.
            get { return (ViewType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }

        #endregion
        #region 列定数

        /// <summary>列定数</summary>
        enum ColItem
        {
            /// <summary>階</summary>
            階                 =  0,
            /// <summary>室番号</summary>
            室番号             =  1,
            /// <summary>室名</summary>
            室名               =  2,
            /// <summary>系統</summary>
            系統               = 94,

        }

        #endregion

        #region 行追加  Commands

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rowInsertCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so every early return below leaves the insert command disabled.
            e.CanExecute = false;

            var grid = this.RoomSheet.c1grdRoomSheet;

            // Selection.Row is negative when no cell is selected, so there is no row to insert
            // before.
            if (grid == null || grid.IsReadOnly || grid.Selection.Row < 0) return;

            // A ListBox-mode selection whose selected rows differ from the selection rectangle has
            // no single block of rows to insert at, so the command stays disabled.
            if (IsMultiRowSelected(grid)) return;

            e.CanExecute = true;
        }
        /// <summary>
        ///
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowInsertCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // ソートされていたら変更しない
            if (RoomListDc.SortKind != SortType.登録順)
            {
                // The handler inserts into ItemsSource and grid.Rows at the same index. That only
                // places the row where the user sees it when the view is unsorted, which is why
                // any other SortKind is refused here.
                MessageBox.Show("登録順に並び替えてから行挿入を行ってください。",
                        Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var grid = this.RoomSheet.c1grdRoomSheet;
            CellRange sel = grid.Selection;

            // The structure grid is used only for its ItemType, so that each new room can be given
            // blank structure entries of the right type.
            var f = this.RoomInfo.Structure.c1grdStructure;


            // Goes ahead when the grown row count still fits in MaxRoomCount, or when
            // CheckDataRoomRowShift accepts pushing rows past it. For example, if the limit were
            // 100, 98 rows plus a 2-row selection gives 100 and passes without the check, while 99
            // rows leaves the decision to the check.
            if (grid.Rows.Count + sel.RowSpan <= Brarerex.AcLoad7.Common.Constant.MaxRoomCount || PresentationUtility.CheckDataRoomRowShift(grid,Brarerex.AcLoad7.Common.Constant.MaxRoomCount, sel.RowSpan))
            {
                // Every Rows.Insert below raises Rows.CollectionChanged, which calls
                // ChangeCurrentRoom. Setting the flag turns those calls into no-ops until the
                // batch is done.
                doCollectionChange = true;

                // Adds one blank room for each selected row, at indices TopRow to
                // TopRow+RowSpan-1, so the selected rooms and everything below them move down by
                // RowSpan.
                for (int i = sel.TopRow; i < sel.TopRow + sel.RowSpan; i++)
                {
                    // Creates the item from the grid's ItemType rather than with new, so the blank
                    // row has exactly the type the grid is bound to.
                    var dc = (RoomDc)Activator.CreateInstance(grid.ItemType);

                    // Each new room gets MaxRoomStructureCount empty structure entries, so its
                    // structure grid shows the usual fixed number of rows.
                    for (int j = 0; j < Brarerex.AcLoad7.Common.Constant.MaxRoomStructureCount; j++)
                    {
                        var dc2 = Activator.CreateInstance(f.ItemType);
                        ((IList)dc.StructureItemsSource).Add(dc2);
                    }


                    ((IList)grid.ItemsSource).Insert(i, dc);
                    // The bound row is inserted by hand at the same index as the list item, which
                    // keeps grid.Rows aligned with ItemsSource one to one.
                    grid.Rows.Insert(i, new C1.WPF.FlexGrid.BoundRow(dc));

                    // Trims the overflow at index MaxRoomCount, which is the first position past
                    // the limit. With a limit of 100 and 100 rows, inserting at 5 gives 101 rows,
                    // and the row pushed to index 100 (formerly the last) is removed from both the
                    // list and the grid.
                    if (grid.Rows.Count > Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomCount)
                    {
                        ((IList)grid.ItemsSource).RemoveAt(Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomCount);
                        grid.Rows.RemoveAt(Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomCount);
                    }
                }

                // 複数行選択モードの場合に[挿入]で追加した行だけ選択状態になるように調整
                ClearMultiRowSelected(grid);
                // The selection is reset to span only the inserted rows, across all columns.
                grid.Selection = new CellRange(sel.TopRow, 0, sel.TopRow + sel.RowSpan - 1, grid.Columns.Count - 1);
                // In ListBox mode, marks the same rows as selected so that the row headers match
                // the new selection.
                SelectMultiRow(grid);

                // Sets WM.IsViewPageDataContextChanged after the list has been modified.
                // Room_Loaded and OnHistoryResotored set it back to false.
                WM.IsViewPageDataContextChanged = true;

                e.Handled = true;
                logger.LogInformation(ReflectionUtility.GetCurrentMethodName());

                // The flag has to be cleared before the call below, or ChangeCurrentRoom would
                // return at once.
                doCollectionChange = false;

                // A single refresh of the detail panel for the whole batch of inserts.
                ChangeCurrentRoom();
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rowPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so every failed precondition leaves paste disabled.
            e.CanExecute = false;

            var grid = this.RoomSheet.c1grdRoomSheet;

            CellRange sel = grid.Selection;

            // Paste needs a current cell to anchor the inserted rows.
            if (sel.Row < 0 || sel.Column < 0) return;

            // コピー行情報なし
            if (BrarerexCommand.RowCopyJsonList == null || BrarerexCommand.RowCopyJsonList.Count <= 0) return;
            // コピー行種別なし
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType)) return;
            // 種別一致しない
            if (!(grid.ItemType.Name.Equals(BrarerexCommand.RowCopyType))) return;

            // コピーテキスト情報なし
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText)) return;
            // Declared outside the try so that it can be compared after the clipboard access is
            // done.
            string text;
            // Opening the clipboard can fail with COMException, for example when another process
            // holds it open; such a failure disables the command instead of raising an error.
            try
            {
                // An empty or non-text clipboard means there is nothing of ours to paste.
                if (!Clipboard.ContainsText()) return;
                // コピーテキスト情報一致しない
                text = Clipboard.GetText();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // The clipboard could not be read, so the command stays disabled.
                return;
            }
            // The clipboard text must still equal the text stored at the last row copy. If the
            // user has copied anything else since then, the stored JSON rows are treated as stale
            // and paste is disabled.
            if (!text.Equals(BrarerexCommand.RowCopyText)) return;


            // Row paste is only offered when the room list data context is bound.
            if (this.DataContext is RoomListDc == false) return;

            e.CanExecute = true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // ソートされていたら変更しない
            if (RoomListDc.SortKind != SortType.登録順)
            {
                // Same rule as for row insert: pasted rows go into the list at view indices, so
                // the view has to be in 登録順.
                MessageBox.Show("登録順に並び替えてから行挿入貼り付けを行ってください。",
                        Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var grid = this.RoomSheet.c1grdRoomSheet;

            CellRange sel = grid.Selection;

            var g = this.RoomInfo.Structure.c1grdStructure;


            // Takes whichever is larger, the number of copied rows or the selected span, and the
            // next step caps it at the rows left before MaxRoomCount. With 3 copied rows and 5
            // selected the range is 5. With TopRow 98 and a limit of 100 it becomes min(5, 2) = 2.
            int range = Math.Max(BrarerexCommand.RowCopyJsonList.Count, sel.RowSpan);
            // インサート範囲が最大行数を超過しないか
            range = Math.Min(range, Brarerex.AcLoad7.Common.Constant.MaxRoomCount - sel.TopRow);


            // CheckDataRoomRowShift decides whether pushing rows down by range is allowed; if it
            // refuses, nothing changes.
            if (PresentationUtility.CheckDataRoomRowShift(grid, Brarerex.AcLoad7.Common.Constant.MaxRoomCount, range))
            {
                // Silences ChangeCurrentRoom while rows are added one at a time.
                doCollectionChange = true;
                // RoomRegist.DoCheck stays false for the whole paste and is set back to true after
                // the loop.
                RoomRegist.DoCheck = false;
                //ウエイトカーソル
                Mouse.OverrideCursor = Cursors.Wait;

                // Position in RowCopyJsonList, which wraps around so that a short copy fills a
                // longer selection.
                int index = 0;
                for (int i = sel.TopRow; i < sel.TopRow + range; i++)
                {
                    // Stops at the row limit even if range would run further.
                    if (i >= Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomCount)
                    {
                        break;
                    }
                    // Wraps back to the first copied row. With 2 copied rows and a range of 5, the
                    // rows pasted are 0,1,0,1,0.
                    if (BrarerexCommand.RowCopyJsonList.Count - 1 < index)
                    {
                        index = 0;
                    }
                    // Each row is deserialized fresh from its JSON, so every pasted row is a
                    // separate RoomDc even when the same copied row is used several times.
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // The post-increment moves to the next copied row for the following iteration.
                    var dc = serializer.Deserialize<RoomDc>(BrarerexCommand.RowCopyJsonList[index++]);
                    // The deserialized room carries the IDs of its source. Named rooms get a new
                    // RoomRegist.GetNewRoomID, and each of their structures with a non-zero
                    // StructureID gets a new GetNewRoomStructureID, so copies share no IDs with
                    // the originals.
                    if (!string.IsNullOrEmpty(dc.Name))
                    {
                        dc.ID = RoomRegist.GetNewRoomID();
                        foreach (var structure in dc.StructureItemsSource.FindAll(x => x.StructureID != 0))
                        {
                            structure.ID = RoomRegist.GetNewRoomStructureID();
                        }
                    }

                    ((IList)grid.ItemsSource).Insert(i, dc);
                    // The bound row is inserted at the same index to keep grid.Rows aligned with
                    // ItemsSource.
                    grid.Rows.Insert(i, new C1.WPF.FlexGrid.BoundRow(dc));

                    // When the paste pushes the count over MaxRoomCount, the last list item and
                    // the last grid row are dropped to bring it back to the limit.
                    if (grid.Rows.Count > Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomCount)
                    {
                        ((IList)grid.ItemsSource).RemoveAt(((IList)grid.ItemsSource).Count - 1);
                        grid.Rows.RemoveAt(grid.Rows.Count - 1);
                    }
                }

                // Selects the block of pasted rows across every column.
                grid.Selection = new CellRange(sel.TopRow, 0, sel.TopRow + range - 1, grid.Columns.Count - 1);

                // マウスドラッグで複数行選択されている場合、選択状態をクリアして選択し直す
                if (grid.SelectionMode == SelectionMode.ListBox)
                {
                    // A ListBox-mode selection may still mark rows from before the paste. Those
                    // are cleared, and only the pasted range is marked again.
                    grid.Rows.Selected.ForEach(x => x.Selected = false);
                    for (int i = sel.TopRow; i < sel.TopRow + range; i++)
                    {
                        grid.Rows[i].Selected = true;
                    }
                }

                // Sets WM.IsViewPageDataContextChanged now that the list content has changed.
                WM.IsViewPageDataContextChanged = true;
                // Turns RoomRegist.DoCheck back on, which was turned off for the duration of the
                // paste.
                RoomRegist.DoCheck = true;

                // 登録室数を保持
                registRoomNum = getRegistRoomNum();

                // Bulk edit finished, so ChangeCurrentRoom can run again.
                doCollectionChange = false;

                // Clears the override so the normal cursor returns.
                Mouse.OverrideCursor = null;

                e.Handled = true;
                logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so each failed test below leaves delete disabled.
            e.CanExecute = false;

            var grid = this.RoomSheet.c1grdRoomSheet;
            var sel = grid.Selection;

            if (grid.IsReadOnly || sel.Row < 0) return;

            // Caps the bottom of the selection at the last row index before it is used as an
            // index. For example, BottomRow 10 on an 8-row grid becomes 7.
            var seliniTopRow = Math.Min(sel.BottomRow, grid.Rows.Count - 1);

            // ReadOnly行選択時は無効
            if (grid.Rows[sel.TopRow].IsReadOnly || grid.Rows[seliniTopRow].IsReadOnly) return;

            // PresentationUtility.IsRowSelect must accept the current selection before rows can be
            // deleted.
            if (false == PresentationUtility.IsRowSelect(grid)) return;
            // A scattered ListBox selection does not form one block of rows to delete.
            if(IsMultiRowSelected(grid)) return;

            // Every condition passed, so delete is enabled.
            e.CanExecute = true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // Delete only runs with the room list data context bound.
            if (this.DataContext is RoomListDc == false) return;

            var grid = this.RoomSheet.c1grdRoomSheet;
            var sel = grid.Selection;
            var f = this.RoomInfo.Structure.c1grdStructure;

            // An empty grid has nothing to delete.
            if (grid.Rows.Count <= 0) return;

            // Clamps the last row to delete to the last ItemsSource index, so that a selection
            // reaching past the data cannot index out of range.
            int bottomRow = sel.BottomRow > ((IList)grid.ItemsSource).Count - 1
                ? ((IList)grid.ItemsSource).Count - 1
                : sel.BottomRow;

            // Asks for confirmation first, and No returns before anything is changed.
            if (MessageBox.Show("選択した行を削除します。",
                        Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No) return;

            // Silences ChangeCurrentRoom while rows are removed and refilled.
            doCollectionChange = true;

            // In a sorted view the row index is not the list index, so the affected RoomDc objects
            // are collected from the rows and later removed by reference rather than by position.
            if (RoomListDc.SortKind != SortType.登録順)
            {
                // 削除する行情報
                List<RoomDc> items = new List<RoomDc>();
                // 選択行から行削除
                for (int i = sel.TopRow; i <= bottomRow; i++)
                {
                    // DataItem links each visible row to its RoomDc, whatever the sort order.
                    RoomDc removeItem = grid.Rows[i].DataItem as RoomDc;
                    items.Add(removeItem);
                }
                // コレクションの並び替え状態の解除
                IEditableCollectionView iec = grid.CollectionView as IEditableCollectionView;
                // Without an editable collection view the sort cannot be suspended safely, so the
                // delete stops here.
                if (iec == null) return;
                // Changing SortDescriptions while an item is still being edited throws, so the
                // pending edit is committed first.
                if (iec.IsEditingItem) iec.CommitEdit();

                ICollectionView iev = grid.CollectionView;
                // Removing the sort lets the following removals and additions act on the unsorted
                // view until the sort is put back below.
                iev.SortDescriptions.Clear();
                // 削除して一番大きいSortIndex + 1を取得して、追加する
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    ((IList)grid.ItemsSource).Remove(items[i]);
                    // When the grid has more than DefaultRoomRowCount rows, one grid row is
                    // dropped for each deleted room. Otherwise a blank room takes its place, so
                    // the list never shrinks below that default size.
                    if (grid.Rows.Count > Belnedex.Brarerex.AcLoad7.Common.Constant.DefaultRoomRowCount)
                    {
                        grid.Rows.RemoveAt(grid.Rows.Count - 1);
                    }
                    else {
                        var dc2 = (RoomDc)Activator.CreateInstance(grid.ItemType);
                        // The blank room's SortIndex is one past the highest in the list, so it
                        // sorts after every existing room once the SortIndex sort is restored. For
                        // example, a highest index of 12 gives 13.
                        dc2.SortIndex = ((List<RoomDc>)grid.ItemsSource).Max(x => x.SortIndex) + 1;

                        // The replacement blank room gets MaxRoomStructureCount empty structures,
                        // like rooms created by insert.
                        for (int j = 0; j < Brarerex.AcLoad7.Common.Constant.MaxRoomStructureCount; j++)
                        {
                            var dc3 = Activator.CreateInstance(f.ItemType);
                            ((IList)dc2.StructureItemsSource).Add(dc3);
                        }

                        ((IList)grid.ItemsSource).Add(dc2);
                    }
                }
                // 室番号順のソートを再開する
                iev.SortDescriptions.Add(new SortDescription("SortIndex", ListSortDirection.Ascending));
            }
            else {
                // Goes from bottom to top so that removing index i does not shift the rows still
                // to be removed. For rows 3 to 5, it removes 5, then 4, then 3.
                for (int i = bottomRow; i >= sel.TopRow; i--)
                {
                    ((IList)grid.ItemsSource).RemoveAt(i);
                    // Each removal from ItemsSource is matched by a removal from grid.Rows at the
                    // same index.
                    grid.Rows.RemoveAt(i);
                    // Keeps at least DefaultRoomRowCount rows by appending a blank room, with its
                    // structures, whenever the count drops below it.
                    if (grid.Rows.Count < Belnedex.Brarerex.AcLoad7.Common.Constant.DefaultRoomRowCount)
                    {
                        var dc2 = (RoomDc)Activator.CreateInstance(grid.ItemType);

                        for (int j = 0; j < Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomStructureCount; j++)
                        {
                            var dc3 = Activator.CreateInstance(f.ItemType);
                            ((IList)dc2.StructureItemsSource).Add(dc3);
                        }

                        ((IList)grid.ItemsSource).Add(dc2);
                        grid.Rows.Add(new C1.WPF.FlexGrid.BoundRow(dc2));
                    }
                }
            }

            // 編集の範囲許可ラインだったら、行を追加する。
            if (grid.Rows.Count < Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomCount)
            {
                // After the delete, if the last row holds a named room and the limit has not been
                // reached, a blank room is appended, so there is a trailing empty row to type
                // into.
                var rowDc = grid.Rows[grid.Rows.Count - 1].DataItem as RoomDc;

                // A trailing row that is already blank needs no partner, which avoids adding a
                // second empty row.
                if (!string.IsNullOrWhiteSpace(rowDc.Name))
                {
                    var dc = (RoomDc)Activator.CreateInstance(grid.ItemType);

                    for (int i = 0; i < Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomStructureCount; i++)
                    {
                        var dc2 = Activator.CreateInstance(f.ItemType);
                        ((IList)dc.StructureItemsSource).Add(dc2);
                    }

                    ((IList)grid.ItemsSource).Add(dc);
                    grid.Rows.Add(new C1.WPF.FlexGrid.BoundRow(dc));
                }
            }

            // 登録室数を保持
            registRoomNum = getRegistRoomNum();

            // The detail grid may be showing a room whose row was removed, so it is redrawn.
            this.RoomInfo.c1grdRoomInfo.Invalidate();

            // 項目削除後、削除した行位置を選択状態にする（削除行が最終行の場合は、一つ上の行を選択）
            var selYTop = ((IList)grid.ItemsSource).Count <= sel.TopRow ? ((IList)grid.ItemsSource).Count - 1 : sel.TopRow;
            // Both selection ends are clamped to the last item. If 10 items remain and the deleted
            // block started at row 10, the new selection starts at row 9.
            var selYBottom = ((IList)grid.ItemsSource).Count <= sel.BottomRow ? ((IList)grid.ItemsSource).Count - 1 : sel.BottomRow;

            // Reselects the rows at the deleted position, across all columns.
            grid.Selection = new CellRange(selYTop, 0, selYBottom, grid.Columns.Count - 1);

            // 複数行選択だった場合はそのまま複数行選択できるようにする
            SelectMultiRow(grid);


            // Sets WM.IsViewPageDataContextChanged because the room list was modified.
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            // Bulk edit finished. The ChangeCurrentRoom call below can now refresh the detail
            // panel.
            doCollectionChange = false;

            // A single refresh after all rows have been removed and refilled.
            ChangeCurrentRoom();
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }

        #endregion
        #region タブ Commands

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pageCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //室明細が表示されているかどうか
            if (this.RoomInfo.Visibility == Visibility.Visible)
            {
                // A visible RoomInfo means page view is already shown, so switching to it is
                // disabled.
                e.CanExecute = false;
                // Page view is already active.
                return;
            }

            // The detail panel is hidden, so switching to page view is offered.
            e.CanExecute = true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // setPageView does the actual switch and keeps the column widths saved by the sheet
            // switch.
            setPageView();
            e.Handled = true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sheetCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //室明細が表示されているかどうか
            if (this.RoomInfo.Visibility == Visibility.Collapsed)
            {
                // A collapsed RoomInfo means sheet view is already shown, so switching to it is
                // disabled.
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sheetCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Switching needs the room list data context. Without it the command does nothing and
            // leaves the event unhandled.
            if (this.DataContext is RoomListDc == false) return;

            // Called before the layout changes, in the same way as in setPageView.
            PresentationUtility.TextUpdateSource();

            // Set before the visibility test, so the combo box is enabled even when the sheet
            // layout is already in place.
            ViewType = ViewType.シート表示;

            //既にシート表示であれば、なにもしない
            if (this.RoomInfo.Visibility == Visibility.Collapsed)
            {
                // The layout is already the sheet layout.
                return;
            }

            //メモは、非表示に
            this.grdRoom.ColumnDefinitions[0].Tag = this.grdRoom.ColumnDefinitions[0].ActualWidth;
            // Column 0's ActualWidth was stored in its Tag just above so that setPageView can
            // restore it. Here column 2 shrinks to zero and column 0 takes all the space as Star.
            this.grdRoom.ColumnDefinitions[2].Width = new GridLength(0);
            this.grdRoom.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            // Restores the right margin, which page view sets to 0 next to the splitter.
            this.RoomSheet.Margin = new Thickness(5, 5, 5, 5);

            // Hides the splitter together with the detail panel, since there is nothing left to
            // resize.
            this.splRoom.Visibility = Visibility.Collapsed;
            this.RoomInfo.Visibility = Visibility.Collapsed;
            // RoomSheet gets its own ViewType so that it can change its layout to match.
            this.RoomSheet.ViewType = ViewType.シート表示;
            // Gives focus back to the list grid so that key commands, which need its focus, work
            // at once.
            this.RoomSheet.c1grdRoomSheet.Focus();

            e.Handled = true;
        }


        #endregion
        #region グリッド キー操作 Commands

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void keyMoveAcrossCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false. The key-mode commands need both checks below.
            e.CanExecute = false;

            // Only offered while the room list grid itself has keyboard focus.
            if (this.RoomSheet.c1grdRoomSheet.IsFocused == false) return;

            //ビューページでのみ有効とする
            if (this.DataContext is RoomListDc == false) return;


            // Both checks passed.
            e.CanExecute = true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void keyMoveAcrossCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // After this, Enter in the room list grid moves to the next cell across the row
            // instead of down.
            this.RoomSheet.c1grdRoomSheet.KeyActionEnter = KeyAction.MoveAcross;

            e.Handled = true;
            // Logs the method name of the executed command.
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }


        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void keyMoveDownCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same preconditions as the MoveAcross command.
            e.CanExecute = false;

            // Only offered while the room list grid has focus.
            if (this.RoomSheet.c1grdRoomSheet.IsFocused == false) return;

            //ビューページでのみ有効とする
            if (this.DataContext is RoomListDc == false) return;

            // Both checks passed.
            e.CanExecute = true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void keyMoveDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Enter moves down the column again, the counterpart of the MoveAcross command.
            this.RoomSheet.c1grdRoomSheet.KeyActionEnter = KeyAction.MoveDown;

            e.Handled = true;
            // Logs the method name of the executed command.
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }


        #endregion
        #region ソート ResetCommands


        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sortRegistCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Re-sorting while a cell editor is open in either grid would change the rows under
            // the edit, so all three room sort commands are disabled while one is open.
            e.CanExecute = false;

            // 編集中の場合は無効とする
            if (this.RoomSheet.c1grdRoomSheet.ActiveEditor != null) return;
            // The detail grid's editor is checked as well, because the room list view sits
            // underneath it.
            if (this.RoomInfo.c1grdRoomInfo.ActiveEditor != null) return;

            // No editor is open, so sorting is allowed.
            e.CanExecute = true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sortRegistCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Restores registration order, which is the order the rooms are held in ItemsSource.
            var grid = this.RoomSheet.c1grdRoomSheet;

            // 室一覧の登録順リセット
            RoomListDc.SortKind = SortType.登録順;

            // The pending edit must be committed before the view's SortDescriptions change.
            // Without an editable view the handler stops here.
            IEditableCollectionView iec = grid.CollectionView as IEditableCollectionView;
            if (iec == null) return;
            // Commits an open edit so that the sort change below does not throw.
            if (iec.IsEditingItem) iec.CommitEdit();

            // Renumbers SortIndex through setSortIndex before the sort is removed.
            setSortIndex(grid);

            // With no sort descriptions the view shows ItemsSource in list order, which is
            // registration order.
            if (grid.CollectionView.SortDescriptions.Count > 0)
            {
                // Drops every sort description, including one from a header click.
                grid.CollectionView.SortDescriptions.Clear();
            }

            // Saves the chosen sort kind to the settings if it differs from the stored one.
            SaveSortTypeSetting();

            //フォーカス位置が１つしかないセルの場合は、非活性になるので
            //フォーカス位置を先頭行に変更後、フォーカスをセットする
            if (grid.Selection.Row > -1)
            {
                // Moves the cursor to the first cell and refocuses the grid, and only when some
                // cell was selected before.
                grid.Select(0, 0);
                grid.Focus();
            }
        }

        // 室一覧の室番号順リセット
        private void sortRoomNumCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Room number sort is disabled while either grid has an open editor.
            e.CanExecute = false;

            // 編集中の場合は無効とする
            if (this.RoomSheet.c1grdRoomSheet.ActiveEditor != null) return;
            if (this.RoomInfo.c1grdRoomInfo.ActiveEditor != null) return;

            // No editor is open.
            e.CanExecute = true;
        }
        /// <summary>
        /// Applies room-number order. It never reads sender or e, which is why OnHistoryResotored
        /// and c1grdRoomSheet_ItemsSourceChanged can call it with placeholder arguments.
        /// </summary>
        private void sortRoomNumCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Works on the room list grid and its collection view.
            var grid = this.RoomSheet.c1grdRoomSheet;

            // 室一覧の登録順リセット
            RoomListDc.SortKind = SortType.室番号順;

            IEditableCollectionView iec = grid.CollectionView as IEditableCollectionView;
            // Without an editable view the edit cannot be committed, so nothing is sorted.
            if (iec == null) return;

            // Commits a pending edit before the sort descriptions change.
            if (iec.IsEditingItem) iec.CommitEdit();

            // The order is not sorted on room number as a column. setSortIndex rewrites SortIndex,
            // and the view is sorted on SortIndex alone.
            setSortIndex(grid);

            ICollectionView iev = grid.CollectionView;
            // Removes any sort from a header click, so that SortIndex is the only key.
            iev.SortDescriptions.Clear();

            // 登録順に並び替え
            iev.SortDescriptions.Add(new SortDescription("SortIndex", ListSortDirection.Ascending));

            // すべてのヘッダにソート済み表示を削除
            grid.ShowSort = false;

            // Saves SortKind to the settings if it has changed.
            SaveSortTypeSetting();

            //フォーカス位置が１つしかないセルの場合は、非活性になるので
            //フォーカス位置を先頭行に変更後、フォーカスをセットする
            if (grid.Selection.Row > -1)
            {
                // Moves the cursor to the first cell and refocuses the grid.
                grid.Select(0, 0);
                grid.Focus();
            }
        }
        // 室一覧の階順リセット
        private void sortFloorCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Floor sort is disabled while either grid has an open editor.
            e.CanExecute = false;

            // 編集中の場合は無効とする
            if (this.RoomSheet.c1grdRoomSheet.ActiveEditor != null) return;
            if (this.RoomInfo.c1grdRoomInfo.ActiveEditor != null) return;

            // No editor is open.
            e.CanExecute = true;
        }
        /// <summary>
        /// Same steps as sortRoomNumCommandExecuted, with SortKind set to 階_室名順. It also ignores
        /// sender and e, so it can be called with placeholder arguments.
        /// </summary>
        private void sortFloorCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Works on the room list grid and its collection view.
            var grid = this.RoomSheet.c1grdRoomSheet;

            //室一覧の階順リセット
            RoomListDc.SortKind = SortType.階_室名順;

            IEditableCollectionView iec = grid.CollectionView as IEditableCollectionView;
            // Without an editable view nothing is sorted.
            if (iec == null) return;

            // Commits a pending edit before the sort descriptions change.
            if (iec.IsEditingItem) iec.CommitEdit();

            // Rewrites SortIndex for every room in the list.
            setSortIndex(grid);

            ICollectionView iev = grid.CollectionView;
            // Removes any earlier sort, so the single SortIndex key decides the order.
            iev.SortDescriptions.Clear();

            // The order is applied through SortIndex ascending, just as in room-number order.
            iev.SortDescriptions.Add(new SortDescription("SortIndex", ListSortDirection.Ascending));

            // すべてのヘッダにソート済み表示を削除
            grid.ShowSort = false;

            // Saves the sort kind if it has changed.
            SaveSortTypeSetting();

            //フォーカス位置が１つしかないセルの場合は、非活性になるので
            //フォーカス位置を先頭行に変更後、フォーカスをセットする
            if (grid.Selection.Row > -1)
            {
                // Moves the cursor to the first cell and refocuses the grid.
                grid.Select(0, 0);
                grid.Focus();
            }
        }



        // 室構成の入力順ソート
        private void sortInputCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Structure sorts are disabled only while the structure grid has an open editor.
            e.CanExecute = false;

            // 編集中の場合は無効とする
            if (this.RoomInfo.Structure.c1grdStructure.ActiveEditor != null) return;

            // No editor is open.
            e.CanExecute = true;
        }
        /// <summary>
        /// Returns the structure grid to input order. It changes RoomListDc.StructureSortKind,
        /// which is shared by every room's structures.
        /// </summary>
        private void sortInputCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Works on the structure grid in the detail panel.
            var grid = this.RoomInfo.Structure.c1grdStructure;

            // 室構成の登録順リセット
            RoomListDc.StructureSortKind = StructureSortType.登録順;

            IEditableCollectionView iec = grid.CollectionView as IEditableCollectionView;
            // Without an editable view nothing is changed.
            if (iec == null) return;
            // Commits a pending edit before the sort changes.
            if (iec.IsEditingItem) iec.CommitEdit();

            // ソートを外し個別ソートの情報も初期化する
            grid.CollectionView.SortDescriptions.Clear();

            // コレクション後にSortIndexを初期化する必要がある。
            setStructureSortIndex(grid);

            // Saves the structure sort kind if it has changed.
            SaveSortTypeSetting();

            // フォーカス位置が１つしかないセルの場合は、非活性になるので
            // フォーカス位置を先頭行に変更後、フォーカスをセットする
            if (grid.Selection.Row > -1)
            {
                // Moves the cursor to column 0 when BM.DocData.Information.IsCalcStructureEnabled
                // is true, and to column 1 otherwise.
                grid.Select(0, BM.DocData.Information.IsCalcStructureEnabled ? 0 : 1);
                // Gives focus back to the structure grid.
                grid.Focus();
            }
            // Redraws the structure grid after SortIndex was rewritten.
            grid.Invalidate();
        }

        //構成仕様順リセット
        private void sortDivisonCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled while the structure grid has an open editor.
            e.CanExecute = false;

            // 編集中の場合は無効とする
            if (this.RoomInfo.Structure.c1grdStructure.ActiveEditor != null) return;

            // No editor is open.
            e.CanExecute = true;
        }
        /// <summary>
        /// Applies 構造体区分_方位順 to the structure grid by renumbering SortIndex in
        /// setStructureSortIndex and sorting on it. ChangeCurrentRoom also calls it each time
        /// another room is shown.
        /// </summary>
        private void sortDivisonCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Works on the structure grid in the detail panel.
            var grid = this.RoomInfo.Structure.c1grdStructure;

            // 室構成の登録順リセット
            RoomListDc.StructureSortKind = StructureSortType.構造体区分_方位順;

            IEditableCollectionView iec = grid.CollectionView as IEditableCollectionView;
            // Without an editable view nothing is sorted.
            if (iec == null) return;

            // Commits a pending edit before the sort changes.
            if (iec.IsEditingItem) iec.CommitEdit();

            // Renumbers SortIndex for the current room's structures before the sort is applied.
            setStructureSortIndex(grid);

            ICollectionView iev = grid.CollectionView;
            // Clears any earlier sort, so SortIndex alone decides the order.
            iev.SortDescriptions.Clear();

            // Sorts the structure rows on the SortIndex values just assigned.
            iev.SortDescriptions.Add(new SortDescription("SortIndex", ListSortDirection.Ascending));

            // すべてのヘッダにソート済み表示を削除
            grid.ShowSort = false;

            // Saves the structure sort kind if it has changed.
            SaveSortTypeSetting();

            // フォーカス位置が１つしかないセルの場合は、非活性になるので
            // フォーカス位置を先頭行に変更後、フォーカスをセットする
            if (grid.Selection.Row > -1)
            {
                // Moves the cursor to column 0 or column 1, as in sortInputCommandExecuted.
                grid.Select(0, BM.DocData.Information.IsCalcStructureEnabled ? 0 : 1);
                // Gives focus back to the structure grid.
                grid.Focus();
            }
        }

        #endregion
        #region 室一覧移動 Commands

        /// <summary>
        /// 上に移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moveUpCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false. The room list and structure checks are evaluated separately, and
            // the command is enabled when either one allows the move.
            e.CanExecute = false;

            // Only one of the two grids can have focus, so at most one check passes.
            bool executableRoomSheet = moveUpCommandCanExecuteRoomSheet();
            bool executableRoomStructure = moveUpCommandCanExecuteRoomStructure();
            // Neither focused grid can move its selection up.
            if (!executableRoomSheet && !executableRoomStructure) return;

            // At least one grid can move its selection.
            e.CanExecute = true;
        }
        /// <summary>
        /// 上に移動(室一覧部)
        /// </summary>
        private bool moveUpCommandCanExecuteRoomSheet()
        {
            // Checks the room list grid.
            var grid = this.RoomSheet.c1grdRoomSheet;

            // Applies only while the room list grid has focus.
            if (grid.IsFocused == false) return false;

            //ビューページでのみ有効とする
            if (this.DataContext is RoomListDc == false) return false;


            // Moving swaps list positions, which only matches what the user sees while the view is
            // in 登録順.
            if (RoomListDc.SortKind != SortType.登録順) return false;

            // Only a single room row can be moved.
            if (grid.Selection.TopRow != grid.Selection.BottomRow) return false;
            // The first row cannot move up.
            if (grid.Selection.TopRow == 0) return false;

            // A scattered ListBox selection is not one row that can be moved.
            if (IsMultiRowSelected(grid)) return false;

            // The selected room can move up one row.
            return true;
        }
        /// <summary>
        /// 上に移動(室構成部)
        /// </summary>
        private bool moveUpCommandCanExecuteRoomStructure()
        {
            // Unlike the room list check, this allows a multi-row span, as long as neither end of
            // it is already at the top row.
            var grid = this.RoomInfo.Structure.c1grdStructure;
            // Applies only while the structure grid has focus.
            if (grid.IsFocused == false) return false;

            //ビューページでのみ有効とする
            if (this.DataContext is RoomListDc == false) return false;


            // Only in 登録順, for the same reason as the room list check.
            if (RoomListDc.StructureSortKind != StructureSortType.登録順) return false;

            // A span touching row 0 has no row above it to swap with.
            if (grid.Selection.TopRow == 0 || grid.Selection.BottomRow == 0) return false;

            // Scattered ListBox selections are excluded.
            if (IsMultiRowSelected(grid)) return false;

            // The selected structure rows can move up.
            return true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moveUpCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Sends the move to whichever grid has focus. When neither has it, the command is left
            // unhandled and nothing is logged.
            if (this.RoomSheet.c1grdRoomSheet.IsFocused)
            {
                // Moves the selected room one row up.
                moveUpCommandExecutedRoomSheet();
            }
            else if (this.RoomInfo.Structure.c1grdStructure.IsFocused)
            {
                // Moves the selected structure rows one row up.
                moveUpCommandExecutedRoomStructure();
            }
            else
            {
                // Neither grid has focus.
                return;
            }

            // Sets WM.IsViewPageDataContextChanged after either kind of move.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }
        /// <summary>
        /// Moves one room up by taking it out of both the list and the grid and putting it back one
        /// index higher up. A room at index 4 goes to 3, and the room that was at 3 moves to 4.
        /// </summary>
        private void moveUpCommandExecutedRoomSheet()
        {
            var grid = this.RoomSheet.c1grdRoomSheet;

            // Reads the room from the selected row's DataItem.
            var dc = grid.Rows[grid.Selection.Row].DataItem as RoomDc;
            var roomList = grid.ItemsSource as IList<RoomDc>;

            // The list index matches the row index here, because the can-execute check allows
            // moves only in 登録順.
            int index = roomList.IndexOf(dc);

            // The first room stays where it is.
            if (index > 0)
            {
                // Silences ChangeCurrentRoom while the row is removed and put back.
                doCollectionChange = true;

                // Removes the room from both the list and the grid at its old index.
                roomList.RemoveAt(index);
                grid.Rows.RemoveAt(index);

                // Puts the room back one position higher, in both the list and the grid.
                roomList.Insert(index - 1, dc);
                grid.Rows.Insert(index - 1, new C1.WPF.FlexGrid.BoundRow(dc));
                // Redraws the grid after the rows have moved.
                grid.Invalidate();

                // Bulk edit finished.
                doCollectionChange = false;

                //フォーカス位置を移動
                var cr = new CellRange(index - 1, grid.Selection.LeftColumn, index - 1, grid.Selection.RightColumn);
                // Moves the selection with the room, keeping the same column span.
                grid.Select(cr, true);

                // Shows the moved room's details once the flag has been cleared.
                ChangeCurrentRoom();
            }
        }

        /// <summary>
        /// Moves a block of structure rows up by one. The DataItems are collected from top to
        /// bottom first, because each move shifts row positions, and moving them in that order
        /// keeps their relative order. Rows 3 and 4 become 2 and 3: row 3 moves first, then row 4
        /// takes index 3.
        /// </summary>
        private void moveUpCommandExecutedRoomStructure()
        {
            var grid = this.RoomInfo.Structure.c1grdStructure;

            // Cast to the typed list so that IndexOf finds each structure by reference.
            var roomList = grid.ItemsSource as IList<StructureDc>;

            var list = new List<StructureDc>();

            // Collects every selected structure before any row moves.
            for (int i = grid.Selection.TopRow; i < grid.Selection.BottomRow + 1; i++)
            {
                var dc = grid.Rows[i].DataItem as StructureDc;
                list.Add(dc);
            }

            foreach (var dc in list)
            {
                // The index is looked up again for each item, since earlier moves in the loop have
                // shifted rows.
                int index = roomList.IndexOf(dc);

                // Removes the structure from both the list and the grid.
                roomList.RemoveAt(index);
                grid.Rows.RemoveAt(index);

                // Puts it back one position higher.
                roomList.Insert(index - 1, dc);
                grid.Rows.Insert(index - 1, new C1.WPF.FlexGrid.BoundRow(dc));
            }
            // Redraws once, after the whole block has moved.
            grid.Invalidate();

            //フォーカス位置を移動
            var cr = new CellRange(grid.Selection.TopRow - 1, grid.Selection.LeftColumn, grid.Selection.BottomRow - 1, grid.Selection.RightColumn);
            // Shifts the selection up by one so it still covers the moved block.
            grid.Select(cr, true);
        }

        /// <summary>
        /// 下に移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moveDownCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false. Enabled when either the room list check or the structure check
            // passes.
            e.CanExecute = false;

            // Only one of the two grids can have focus, so at most one check passes.
            bool executableRoomSheet = moveDownCommandCanExecuteRoomSheet();
            bool executableRoomStructure = moveDownCommandCanExecuteRoomStructure();
            // Neither focused grid can move its selection down.
            if (!executableRoomSheet && !executableRoomStructure) return;

            // At least one grid can move its selection.
            e.CanExecute = true;
        }
        /// <summary>
        /// 下に移動(室一覧部)
        /// </summary>
        private bool moveDownCommandCanExecuteRoomSheet()
        {
            // Checks the room list grid.
            var grid = this.RoomSheet.c1grdRoomSheet;

            // Applies only while the room list grid has focus.
            if (grid.IsFocused == false) return false;

            //ビューページでのみ有効とする
            if (this.DataContext is RoomListDc == false) return false;

            // Moves are limited to 登録順, as for moving up.
            if (RoomListDc.SortKind != SortType.登録順) return false;

            // Only a single room row can be moved.
            if (grid.Selection.TopRow != grid.Selection.BottomRow) return false;

            // When DataManagementSys.IsInputLock is set, the last row can never move down.
            // Otherwise the last row is blocked only when the grid is full at MaxRoomCount,
            // because below the limit moveDownCommandExecutedRoomSheet may append a new trailing
            // row.
            if (Common.DataManagementSys.IsInputLock)
            {
                //編集時にアンドゥボックスに切り替わっているか
                if(grid.Selection.BottomRow == grid.Rows.Count - 1)
                {
                    // The last row has nowhere to go while input is locked.
                    return false;
                }
            }
            else
            {
                // At the row limit no trailing row can be added, so the last row must stay.
                if (grid.Rows.Count == Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomCount)
                {
                    // The selected row is the last one.
                    if (grid.Selection.Row >= grid.Rows.Count - 1) return false;
                }
            }

            // Scattered ListBox selections are excluded.
            if(IsMultiRowSelected(grid)) return false;

            // The selected room can move down.
            return true;
        }
        /// <summary>
        /// 下に移動(室構成部)
        /// </summary>
        private bool moveDownCommandCanExecuteRoomStructure()
        {
            // Same rules as the room list check, with MaxRoomStructureCount as the full size and
            // the selection's bottom row as the row that must have space below it.
            var grid = this.RoomInfo.Structure.c1grdStructure;

            // 室構成部にフォーカスがあるか
            if (grid.IsFocused == false) return false;

            //ビューページでのみ有効とする
            if (this.DataContext is RoomListDc == false) return false;


            // Only in 登録順.
            if (RoomListDc.StructureSortKind != StructureSortType.登録順) return false;

            if (Common.DataManagementSys.IsInputLock)
            {
                //編集時にアンドゥボックスに切り替わっているか
                if (grid.Selection.BottomRow == grid.Rows.Count - 1)
                {
                    // The bottom row cannot move down while input is locked.
                    return false;
                }
            }
            else
            {
                // 編集可能行内か判定
                if (grid.Rows.Count == Brarerex.AcLoad7.Common.Constant.MaxRoomStructureCount)
                {
                    // The structure grid is full and the selection already reaches its last row.
                    if (grid.Selection.BottomRow >= grid.Rows.Count - 1) return false;
                }
            }

            // Scattered ListBox selections are excluded.
            if(IsMultiRowSelected(grid)) return false;

            // The selected structure rows can move down.
            return true;
        }


        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moveDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Sends the move to the focused grid. Without focus on either grid nothing is handled
            // or logged.
            if (this.RoomSheet.c1grdRoomSheet.IsFocused)
            {
                // Moves the selected room one row down.
                moveDownCommandExecutedRoomSheet();
            }
            else if (this.RoomInfo.Structure.c1grdStructure.IsFocused)
            {
                // Moves the selected structure rows one row down.
                moveDownCommandExecutedRoomStructure();
            }
            else
            {
                // Neither grid has focus.
                return;
            }

            // Sets WM.IsViewPageDataContextChanged after either kind of move.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }
        /// <summary>
        /// Moves one room down by one position in both the list and the grid, then keeps an empty
        /// trailing row available when the room has landed in last place.
        /// </summary>
        private void moveDownCommandExecutedRoomSheet()
        {
            var grid = this.RoomSheet.c1grdRoomSheet;

            // Reads the room from the selected row's DataItem.
            var dc = grid.Rows[grid.Selection.Row].DataItem as RoomDc;
            var roomList = grid.ItemsSource as IList<RoomDc>;

            // The list index equals the row index because only 登録順 is allowed here.
            int index = roomList.IndexOf(dc);

            // The last room cannot move further down.
            if (index < roomList.Count - 1)
            {
                // Silences ChangeCurrentRoom while the row is moved.
                doCollectionChange = true;

                // Removes the room from both the list and the grid at its old index.
                roomList.RemoveAt(index);
                grid.Rows.RemoveAt(index);

                // Puts the room back one position lower.
                roomList.Insert(index + 1, dc);
                grid.Rows.Insert(index + 1, new C1.WPF.FlexGrid.BoundRow(dc));
                // Redraws the grid after the move.
                grid.Invalidate();

                // Bulk edit finished.
                doCollectionChange = false;

                //フォーカス位置を移動
                var cr = new CellRange(index + 1, grid.Selection.LeftColumn, index + 1, grid.Selection.RightColumn);
                // The selection follows the room to its new row.
                grid.Select(cr, true);

                // Shows the moved room's details.
                ChangeCurrentRoom();
            }

            //編集の範囲許可ラインだったら、行を追加する。
            if (!Common.DataManagementSys.IsInputLock && index + 1 == grid.Rows.Count - 1 && grid.Rows.Count < Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomCount)
            {
                // Reached when input is not locked, the room now sits in the last row and the
                // limit has not been reached. A blank room with empty structures is appended so
                // that a trailing input row exists. With 10 rows, moving index 8 to 9 adds an 11th
                // row. Moving the last row does nothing, since index+1 then equals Rows.Count.
                var newDc = (RoomDc)Activator.CreateInstance(grid.ItemType);

                // The structure grid supplies only the ItemType for the blank structures.
                var grid2 = this.RoomInfo.Structure.c1grdStructure;

                // The new room gets MaxRoomStructureCount empty structures, like rooms created by
                // insert.
                for (int i = 0; i < Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomStructureCount; i++)
                {
                    var dc2 = Activator.CreateInstance(grid2.ItemType);
                    ((IList)newDc.StructureItemsSource).Add(dc2);
                }

                ((IList)grid.ItemsSource).Add(newDc);
                // Adds the bound row that matches the appended list item.
                grid.Rows.Add(new C1.WPF.FlexGrid.BoundRow(newDc));
            }
        }

        /// <summary>
        /// Moves a block of structure rows down by one. The rows are collected from bottom to top
        /// so that each one moves into space already freed by the row below it. Rows 3 and 4 become
        /// 4 and 5: row 4 moves first, then row 3.
        /// </summary>
        private void moveDownCommandExecutedRoomStructure()
        {
            var grid = this.RoomInfo.Structure.c1grdStructure;
            // Cast to the typed list so that IndexOf finds each structure by reference.
            var roomList = grid.ItemsSource as IList<StructureDc>;

            var list = new List<StructureDc>();

            // Collects the selected rows from the bottom row up to the top row.
            for (int i = grid.Selection.BottomRow; i > grid.Selection.TopRow - 1; i--)
            {
                var dc = grid.Rows[i].DataItem as StructureDc;
                list.Add(dc);
            }

            foreach (var dc in list)
            {
                // The index is looked up again after each earlier move.
                int index = roomList.IndexOf(dc);

                // Removes the structure from both the list and the grid.
                roomList.RemoveAt(index);
                grid.Rows.RemoveAt(index);

                // Puts it back one position lower.
                roomList.Insert(index + 1, dc);
                grid.Rows.Insert(index + 1, new C1.WPF.FlexGrid.BoundRow(dc));
            }

            // Redraws once, after the block has moved.
            grid.Invalidate();

            //フォーカス位置を移動
            var cr = new CellRange(grid.Selection.TopRow + 1, grid.Selection.LeftColumn, grid.Selection.BottomRow + 1, grid.Selection.RightColumn);
            // Shifts the selection down by one so it still covers the moved block.
            grid.Select(cr, true);
        }

        #endregion
        #region 室構成行貼り付け/行挿入/行削除

        /// <summary>
        ///
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void structureRowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // ソートされていたら変更しない
            if(RoomListDc.StructureSortKind != StructureSortType.登録順)
            {
                // Pasted rows are inserted at view indices, so the structure view must be in 登録順.
                MessageBox.Show("登録順に並び替えてから行挿入貼り付けを行ってください。",
                        Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Works on the structure grid in the detail panel.
            var fs = this.RoomInfo.Structure.c1grdStructure;

            CellRange sel = fs.Selection;

            // The structure grid has a fixed number of rows, so the range is capped at the rows
            // left below TopRow rather than at a global limit. With 10 rows, TopRow 8 and 5 copied
            // rows, min(5, 2) = 2.
            int range = Math.Max(BrarerexCommand.RowCopyJsonList.Count, sel.RowSpan);
            // インサート範囲が最大行数を超過しないか
            range = Math.Min(range, fs.Rows.Count - sel.TopRow);

            // CheckDataRowShift decides whether the shift may go ahead. When it returns false,
            // nothing has been changed yet.
            if (PresentationUtility.CheckDataRowShift(fs, range, 2) == false) return;

            //ウエイト開始
            Mouse.OverrideCursor = Cursors.Wait;

            // One serializer is reused for every pasted row.
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Position in RowCopyJsonList, which wraps when the range is longer than the copy.
            int index = 0;
            for (int i = sel.TopRow; i < sel.TopRow + range; i++)
            {
                // Starts again at the first copied row after the last one.
                if (BrarerexCommand.RowCopyJsonList.Count - 1 < index)
                {
                    index = 0;
                }
                var dc = Activator.CreateInstance(fs.ItemType);
                // The non-generic Deserialize overload builds an object of the grid's runtime
                // ItemType, whatever structure type the grid is bound to.
                dc = serializer.Deserialize(BrarerexCommand.RowCopyJsonList[index++], fs.ItemType);
                // Only entries with a non-zero StructureID get a new
                // RoomRegist.GetNewRoomStructureID. Blank entries keep the ID that came from the
                // JSON.
                if (dc is StructureDc && ((StructureDc)dc).StructureID != 0)
                {
                    ((StructureDc)dc).ID = RoomRegist.GetNewRoomStructureID();
                }

                ((IList)fs.ItemsSource).Insert(i, dc);
                // Each insert is paired with a removal at the end of both the list and the grid,
                // so the structure count stays constant and the bottom entries fall off. With 10
                // rows and a paste at 2, the entry at old index 9 is dropped.
                fs.Rows.Insert(i, new C1.WPF.FlexGrid.BoundRow(dc));

                ((IList)fs.ItemsSource).RemoveAt(((IList)fs.ItemsSource).Count - 1);
                // The grid row at the end is dropped to match the list removal.
                fs.Rows.RemoveAt(fs.Rows.Count - 1);
            }


            // 複数行選択モードの場合に[挿入]で追加した行だけ選択状態になるように調整
            ClearMultiRowSelected(fs);
            // The selection starts at the 対象 column when
            // BM.DocData.Information.IsCalcStructureEnabled is true, and at the 方位 column
            // otherwise.
            int col = BM.DocData.Information.IsCalcStructureEnabled ? (int)Structure.ColItem.対象 : (int)Structure.ColItem.方位;
            // Covers the pasted rows from that column to the last column.
            fs.Selection = new CellRange(sel.TopRow, col, sel.TopRow + range - 1, fs.Columns.Count - 1);
            SelectMultiRow(fs);

            // Sets WM.IsViewPageDataContextChanged after the paste.
            WM.IsViewPageDataContextChanged = true;

            // Restores the normal cursor.
            Mouse.OverrideCursor = null;

            // Redraws the structure grid with the pasted values.
            fs.Invalidate();

            e.Handled = true;
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void structureRowPasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so each failed test leaves structure paste disabled.
            e.CanExecute = false;

            var grid = this.RoomInfo.Structure.c1grdStructure;
            // Needs an editable grid with a selected cell.
            if (grid == null || grid.IsReadOnly || grid.Selection.Row < 0) return;

            // ReadOnly行選択時は無効
            if (grid.Rows[grid.Selection.TopRow].IsReadOnly || grid.Rows[grid.Selection.BottomRow].IsReadOnly) return;

            // コピー行情報なし
            if (BrarerexCommand.RowCopyJsonList == null || BrarerexCommand.RowCopyJsonList.Count <= 0) return;
            // コピー行種別なし
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType)) return;
            // 種別一致しない
            if (!(grid.ItemType.Name.Equals(BrarerexCommand.RowCopyType))) return;

            // コピーテキスト情報なし
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText)) return;
            // コピーテキスト情報一致しない
            // 内部で例外発生しているので、try-catchする
            string text;
            // Reading the clipboard may throw COMException, which disables the command instead of
            // raising an error.
            try
            {
                // A clipboard without text cannot match the copied rows.
                if (!Clipboard.ContainsText()) return;
                // The text is compared with the stored copy text below.
                text = Clipboard.GetText();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // The clipboard could not be read.
                return;
            }
            // Paste is offered only while the clipboard still holds exactly the text stored at the
            // last row copy.
            if (!text.Equals(BrarerexCommand.RowCopyText)) return;

            // Every check passed.
            e.CanExecute = true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void structureInsertCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // ソートされていたら変更しない
            if (RoomListDc.StructureSortKind != StructureSortType.登録順)
            {
                // Inserting at view indices requires the structure view to be in 登録順.
                MessageBox.Show("登録順に並び替えてから行挿入を行ってください。",
                        Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var g = this.RoomInfo.Structure.c1grdStructure;

            // Without the structure grid there is nothing to insert into.
            if (g == null) return;

            CellRange sel = g.Selection;

            // Inserts as many blank rows as the selection spans.
            int range = sel.RowSpan;

            //構成　インサートが入りきるか
            if (PresentationUtility.CheckDataRowShift(g, range, 2) == false) return;

            //挿入行をNewで生成し、元データは削除処理する
            //追加行の値が一時的に入るので先に挿入処理をして、値をクリアし表示へ反映する
            for (int rowIndex = sel.TopRow; rowIndex < sel.TopRow + range; rowIndex++)
            {
                // Adds a blank item at rowIndex and removes the last item, so the count stays
                // fixed. With 20 rows, inserting 2 at index 5 puts blanks at 5 and 6 and drops the
                // entries formerly at 18 and 19.
                var row = Activator.CreateInstance(g.ItemType);

                ((IList)g.ItemsSource).Insert(rowIndex, row);

                ((IList)g.ItemsSource).RemoveAt(((IList)g.ItemsSource).Count - 1);

                // The grid rows mirror the list change: a bound row is inserted at rowIndex and
                // the last row is removed.
                g.Rows.Insert(rowIndex, new C1.WPF.FlexGrid.BoundRow(row));

                // Keeps the number of grid rows equal to the number of list items.
                g.Rows.RemoveAt(g.Rows.Count - 1);
            }


            // 複数行選択モードの場合に[挿入]で追加した行だけ選択状態になるように調整
            ClearMultiRowSelected(g);
            // The first selected column depends on IsCalcStructureEnabled, as after a paste.
            int col = BM.DocData.Information.IsCalcStructureEnabled ? (int)Structure.ColItem.対象 : (int)Structure.ColItem.方位;
            // Selects the inserted blank rows.
            g.Selection = new CellRange(sel.TopRow, col, sel.TopRow + sel.RowSpan - 1, g.Columns.Count - 1);
            // In ListBox mode, marks the inserted rows as selected.
            SelectMultiRow(g);

            // Sets WM.IsViewPageDataContextChanged after the insert.
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void structureInsertCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so each failed test leaves structure insert disabled.
            e.CanExecute = false;

            var grid = this.RoomInfo.Structure.c1grdStructure;
            // Needs the grid, write access and a selected cell.
            if (grid == null || grid.IsReadOnly || grid.Selection.Row < 0) return;

            // A scattered ListBox selection has no single insert position.
            if (IsMultiRowSelected(grid)) return;

            // Every check passed.
            e.CanExecute = true;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void structureRowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // Structure delete only runs with the room list data context bound.
            if (this.DataContext is RoomListDc == false) return;

            var grid = this.RoomInfo.Structure.c1grdStructure;
            var sel = grid.Selection;

            // An empty grid has nothing to delete.
            if (grid.Rows.Count <= 0) return;

            // Asks for confirmation. No returns before anything changes.
            if (MessageBox.Show("選択した行を削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            // Silences ChangeCurrentRoom during the deletion.
            doCollectionChange = true;

            // In a sorted view, rows are matched to structures through DataItem, and the
            // structures are removed by reference.
            if (RoomListDc.StructureSortKind != StructureSortType.登録順)
            {
                // 削除する行情報
                List<StructureDc> items = new List<StructureDc>();
                // 選択行から行削除
                for (int i = sel.TopRow; i <= sel.BottomRow; i++)
                {
                    // Collects the StructureDc behind each selected row.
                    var removeItem = grid.Rows[i].DataItem as StructureDc;
                    items.Add(removeItem);
                }
                // コレクションの並び替え状態の解除
                IEditableCollectionView iec = grid.CollectionView as IEditableCollectionView;
                // Without an editable view the sort cannot be suspended, so the handler stops.
                if (iec == null) return;
                // Commits a pending edit so that clearing the sort does not throw.
                if (iec.IsEditingItem) iec.CommitEdit();

                ICollectionView iev = grid.CollectionView;
                // The sort is off while items are swapped and is added back after the loop.
                iev.SortDescriptions.Clear();
                // 削除して一番大きいSortIndex + 1を取得して、追加する
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    // StructureCollectionChanged is called with false for the item before it is
                    // removed, and with true for the new blank one after it is added.
                    this.RoomInfo.Structure.StructureCollectionChanged(items[i], false);
                    ((IList)grid.ItemsSource).Remove(items[i]);
                    var dc = (StructureDc)Activator.CreateInstance(grid.ItemType);
                    // The blank replacement takes a SortIndex one past the current highest, so it
                    // sorts last. For example, a highest value of 7 gives 8.
                    dc.SortIndex = ((List<StructureDc>)grid.ItemsSource).Max(x => x.SortIndex) + 1;
                    ((IList)grid.ItemsSource).Add(dc);
                    this.RoomInfo.Structure.StructureCollectionChanged(dc, true);
                }
                // 並び順のソートを再開する
                iev.SortDescriptions.Add(new SortDescription("SortIndex", ListSortDirection.Ascending));

                // RoomInfo.Structure.UpdateGlassAreaCell runs once the sort is back in place.
                this.RoomInfo.Structure.UpdateGlassAreaCell();
            }
            else {
                // In 登録順, rows are removed from bottom to top so that the indices still to be
                // removed stay valid. Each removal appends a blank structure, which keeps the row
                // count constant.
                for (int i = grid.Selection.BottomRow; i >= grid.Selection.TopRow; i--)
                {
                    ((IList)grid.ItemsSource).RemoveAt(i);
                    // Removes the matching grid row at the same index.
                    grid.Rows.RemoveAt(i);

                    var dc = Activator.CreateInstance(grid.ItemType);
                    ((IList)grid.ItemsSource).Add(dc);
                    // Adds the bound row for the appended blank structure.
                    grid.Rows.Add(new C1.WPF.FlexGrid.BoundRow(dc));

                }
            }

            // Caps the reselected height at the number of rows.
            int rangeSelH = sel.RowSpan > grid.Rows.Count ? grid.Rows.Count : sel.RowSpan;
            // 削除後に削除行の選択状態に
            // 複数行選択モードの場合に[挿入]で追加した行だけ選択状態になるように調整
            int col = BM.DocData.Information.IsCalcStructureEnabled ? (int)Structure.ColItem.対象 : (int)Structure.ColItem.方位;
            // Reselects the same position, starting at the 対象 or 方位 column.
            grid.Selection = new CellRange(sel.TopRow, col, sel.TopRow + rangeSelH - 1, grid.Columns.Count - 1);
            // In ListBox mode, marks those rows as selected.
            SelectMultiRow(grid);

            // Sets WM.IsViewPageDataContextChanged after the delete.
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            // Bulk edit finished.
            doCollectionChange = false;
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void structureRowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so each failed test leaves structure delete disabled.
            e.CanExecute = false;

            var grid = this.RoomInfo.Structure.c1grdStructure;
            var sel = grid.Selection;

            // Needs an editable grid with a selected cell.
            if (grid == null || grid.IsReadOnly || grid.Selection.Row < 0) return;

            // PresentationUtility.IsRowSelect must accept the selection.
            if (false == PresentationUtility.IsRowSelect(grid)) return;
            // Scattered ListBox selections are excluded.
            if(IsMultiRowSelected(grid)) return;

            // Every check passed.
            e.CanExecute = true;
        }

        #endregion
        #region メソッド

        /// <summary>
        ///
        /// </summary>
        public Room()
            : this(null)
        {
            // Outside the designer this constructor does no setup of its own. In design mode it
            // loads the XAML and runs Init so the designer can render the control.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Loads the XAML-defined elements.
                this.InitializeComponent();
                // Runs the same setup that Init does for the running control.
                this.Init();
            }

        }

        /// <summary>
        /// Passes the window manager to ContentUserControl; null is the default.
        /// </summary>
        public Room(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        /// <summary>
        ///
        /// </summary>
        public override void Init()
        {
            // Runs the base setup before the bindings below are added.
            base.Init();

            // The combo box is filled before anything reads cmbViewItem.SelectedIndex.
            makeViewItem();

            // 室行
            List<System.Windows.Input.CommandBinding> roomGridCommands = new List<System.Windows.Input.CommandBinding>();
            // RowInsert, RowPaste and RowDelete are bound both here, on the room list grid, and on
            // the structure grid with structure handlers. Which pair handles a command depends on
            // the grid the command is routed through.
            roomGridCommands.Add(new System.Windows.Input.CommandBinding(AcLoad7.Common.BrarerexCommand.RowInsert, rowInsertCommandExecuted, rowInsertCommandCanExecute));
            roomGridCommands.Add(new System.Windows.Input.CommandBinding(AcLoad7.Common.BrarerexCommand.RowPaste, rowPasteCommandExecuted, rowPasteCommandCanExecute));
            roomGridCommands.Add(new System.Windows.Input.CommandBinding(AcLoad7.Common.BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
            // Registers the three room row commands on the room list grid.
            this.RoomSheet.c1grdRoomSheet.SetCommand(roomGridCommands);

            // 室リスト
            List<System.Windows.Input.CommandBinding> roomCommands = new List<System.Windows.Input.CommandBinding>();
            // Commands handled at the control level: view switching, Enter-key direction, moving
            // rows, and the room and structure sorts.
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistPage, pageCommandExecuted, pageCommandCanExecute));//室登録ページ 新規生成用
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistSheet, sheetCommandExecuted, sheetCommandCanExecute));//室登録シート 新規生成用
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistKeyMoveAcross, keyMoveAcrossCommandExecuted, keyMoveAcrossCommandCanExecute));    //室登録キー操作列移動
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistKeyMoveDown, keyMoveDownCommandExecuted, keyMoveDownCommandCanExecute));    //室登録キー操作行移動
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistMoveUp, moveUpCommandExecuted, moveUpCommandCanExecute));                    //室登録の室一覧上に移動
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistMoveDown, moveDownCommandExecuted, moveDownCommandCanExecute));                //室登録の室一覧下に移動
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistSortRoomNum, sortRoomNumCommandExecuted, sortRoomNumCommandCanExecute));//室登録室番号順ソート
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistSortFloor, sortFloorCommandExecuted, sortFloorCommandCanExecute));//室登録階順ソート
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistSortRegist, sortRegistCommandExecuted, sortRegistCommandCanExecute));//室登録登録順ソート
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistSortInput, sortInputCommandExecuted, sortInputCommandCanExecute));//室登録入力順ソート
            roomCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RoomRegistSortDivision, sortDivisonCommandExecuted, sortDivisonCommandCanExecute));//室登録構成仕様順ソート
            // Registers the control-level commands.
            this.SetCommand(roomCommands);

            // 室構成行
            List<System.Windows.Input.CommandBinding> roomfabricCommands = new List<System.Windows.Input.CommandBinding>();
            // Structure handlers for the same routed commands, bound to the structure grid.
            roomfabricCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RowInsert, structureInsertCommandExecuted, structureInsertCommandCanExecute));
            roomfabricCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RowPaste, structureRowPasteCommandExecuted, structureRowPasteCommandCanExecute));
            roomfabricCommands.Add(new System.Windows.Input.CommandBinding(Brarerex.AcLoad7.Common.BrarerexCommand.RowDelete, structureRowDeleteCommandExecuted, structureRowDeleteCommandCanExecute));
            // Registers the structure row commands on the structure grid.
            this.RoomInfo.Structure.c1grdStructure.SetCommand(roomfabricCommands);

            //読込終了時
            this.Loaded -= Room_Loaded;
            // Each handler is removed before it is added, so calling Init again does not subscribe
            // it twice.
            this.Loaded += Room_Loaded;

            this.RoomSheet.c1grdRoomSheet.Rows.CollectionChanged -= c1grdRoomSheet_Rows_CollectionChanged;
            // Every non-Reset change to the room list rows refreshes the detail panel through
            // ChangeCurrentRoom.
            this.RoomSheet.c1grdRoomSheet.Rows.CollectionChanged += c1grdRoomSheet_Rows_CollectionChanged;

            this.RoomSheet.c1grdRoomSheet.CellEditEnded -= c1grdRoomSheet_CellEditEnded;
            // Room list edits may update the 系統 choices or register a new room.
            this.RoomSheet.c1grdRoomSheet.CellEditEnded += c1grdRoomSheet_CellEditEnded;

            this.RoomSheet.c1grdRoomSheet.ItemsSourceChanged -= c1grdRoomSheet_ItemsSourceChanged;
            // A new ItemsSource gets the current sort kind applied again.
            this.RoomSheet.c1grdRoomSheet.ItemsSourceChanged += c1grdRoomSheet_ItemsSourceChanged;

            // 室一覧の編集を室リストにも反映する
            this.RoomInfo.c1grdRoomInfo.CellEditEnded -= c1grdRoomInfo_CellEditEnded;
            // Room names edited in the detail grid are applied to the room list as well.
            this.RoomInfo.c1grdRoomInfo.CellEditEnded += c1grdRoomInfo_CellEditEnded;

            BM.OnFileLoaded -= FileLoaded;
            // Switches back to page view whenever BM.OnFileLoaded fires.
            BM.OnFileLoaded += FileLoaded;

            // Saves the column width whenever the splitter drag ends.
            this.splRoom.DragCompleted += new DragCompletedEventHandler(this.SplRoom_DragCompleted);

            // Restores the saved width under the same key that SplRoom_DragCompleted writes.
            PresentationUtility.RestoreFromAppearanceInfo(this.clmDefSheet, "RoomRegist" + this.clmDefSheet.Name);

            //シート部でチェックしたセル選択位置のデータを表示する
            var eve = new AlriDex.Common.EventDefinition();
            // Selection changes in the room list call ChangeCurrentRoom, with
            // ThrottleDueMilliseconds set to Constant.WaitMilliseconds.
            eve.EventName = "SelectedItemChanged";
            eve.ExecuteAction = (sender, e) => { this.ChangeCurrentRoom(); };
            eve.ThrottleDueMilliseconds = Belnedex.Brarerex.AcLoad7.Common.Constant.WaitMilliseconds;
            this.RoomSheet.c1grdRoomSheet.AddEvent(eve);

            // Applies the current ViewType to the combo box, because the default value never
            // raises the change callback.
            onViewTypeChanged();
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            // Lets the base class bind the data before the first room is shown.
            base.SetDataContext(binder);

            // Fills the detail panel from the current selection.
            ChangeCurrentRoom();
        }



        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Room_Loaded(object sender, RoutedEventArgs e)
        {
            // In design mode there is no data, so the handler returns.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }



            // Makes sure a column group is selected when nothing is.
            if (this.cmbViewItem.SelectedIndex == -1)
            {
                this.cmbViewItem.SelectedIndex = 0;
            }

            // When SelectRoomStructure ran before loading, its stored selection is applied now
            // instead of the default focus.
            if (_activeRoomStructure != null)
            {
                selectRoomStructureAtLoaded();
            }
            else
            {
                // With no pending selection, focus goes to the room list grid.
                this.RoomSheet.c1grdRoomSheet.Focus();

                // 確実にデータが出力されるように１つ目のセルをセットする
                var rooms = this.RoomSheet.c1grdRoomSheet.ItemsSource as List<RoomDc>;
                if (rooms != null)
                {
                    // Counts the rooms that have a non-empty Name.
                    var registeredRoom = rooms.FindAll(x => !string.IsNullOrEmpty(x.Name));
                    if (registeredRoom.Count == 0)
                    {
                        // Refreshes the detail panel only when no room has been registered yet.
                        this.ChangeCurrentRoom();
                    }
                    // 登録室数を保持
                    registRoomNum = registeredRoom.Count;
                }
            }

            // Resets WM.IsViewPageDataContextChanged after loading.
            WM.IsViewPageDataContextChanged = false;
        }

        private void SplRoom_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Writes the column width under the key used at startup in Init.
            PresentationUtility.SaveToAppearanceInfo(this.clmDefSheet, "RoomRegist" + this.clmDefSheet.Name);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileLoaded(object sender, EventArgs e)
        {
            // After a file is loaded, the screen returns to page view.
            setPageView();
        }

        #region ISimpleHistory

        /// <summary>
        /// 履歴復元実行前に、現在の情報を保持しておく処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            // Saves both sort kinds and the view type before a history restore, so that
            // OnHistoryResotored can put them back.
            sortType = RoomListDc.SortKind;
            sortTypeStructure = RoomListDc.StructureSortKind;
            var dc = this.DataContext as RoomListDc;
            if (dc != null)
            {
                // The view type is saved only when the room list data context is bound.
                viewType = dc.ViewType;
            }
        }

        /// <summary>
        /// 履歴復元実行後の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            // Runs the base restore first.
            base.OnHistoryResotored(sender, e);

            //室登録のページでなければ
            if (WM.NavigatedPage.GetType() != typeof(RoomRegistPage))
            {
                // Sorting and view are put back only when the room registration page is the one
                // being shown.
                return;
            }

            // Needs the restored room list data context.
            var dc = this.DataContext as RoomListDc;
            if (dc == null) return;

            //ソートを戻す
            RoomListDc.SortKind = sortType;
            // Runs the sort command again for the saved kind. 登録順 needs no sort descriptions, so
            // only room-number and floor orders are reapplied.
            if (RoomListDc.SortKind == SortType.室番号順) sortRoomNumCommandExecuted(dc, null);//室番号が優先
            // Reapplies floor order if that was the saved kind.
            if (RoomListDc.SortKind == SortType.階_室名順) sortFloorCommandExecuted(dc, null);//階が優先

            // Restores the structure sort kind saved in OnHistoryRestoring.
            RoomListDc.StructureSortKind = sortTypeStructure;
            // 構造体区分_方位順 is the only structure order that needs a sort reapplied.
            if (RoomListDc.StructureSortKind == StructureSortType.構造体区分_方位順) sortDivisonCommandExecuted(dc, null);//室構成が優先


            // Restores the saved view type on the data context.
            dc.ViewType = viewType;
            // Resets WM.IsViewPageDataContextChanged after the restore.
            WM.IsViewPageDataContextChanged = false;
        }
        #endregion

        #region イベント
        /// <summary>
        /// リスト表示が何かしら行われたときは、室詳細を更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void c1grdRoomSheet_Rows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Reset notifications are skipped, and every other row change refreshes the detail
            // panel.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                return;
            }

            // Does nothing while doCollectionChange is set.
            ChangeCurrentRoom();
        }

        /// <summary>
        /// 編集が完了したら、データを再表示させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void c1grdRoomSheet_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            // Ignores senders that are not grids.
            var grid = sender as C1FlexGrid;
            if (grid == null) return;

            // When the 系統 column's converter offers fewer values than GetValueConverterZone now
            // returns, it is replaced. For example, 3 values against a list of 4 installs a new
            // ColumnValueConverter with all 4.
            if (e.Column == (int)ColItem.系統)
            {
                var list = BM.PageData.RoomRegist.Room.GetValueConverterZone();
                if ((grid.Columns[e.Column].ValueConverter as IEditValueConverter).Values.Count < list.Count)
                {
                    this.RoomSheet.c1grdRoomSheet.Columns[(int)ColItem.系統].ValueConverter = new ColumnValueConverter(list, false);
                }
            }

            // A committed room name may register a new room.
            if (e.Column == (int)ColItem.室名)
            {
                //ページビューでのみ行う。シートは行未選
                if (WM.Status != WindowStatus.ViewPage) return;

                //挿入後の移動を考慮して、行数が一致しなかった場合は表示しない
                if (grid.Rows.Count < e.Row + 1) return;

                //未選択はADDしない
                if (grid[e.Row, e.Column] == null) return;

                // addRoom moves or adds rows around the edited room.
                addRoom(grid, e.Row);

                // Redraws the detail grid after the room list changed.
                this.RoomInfo.c1grdRoomInfo.Invalidate();
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c1grdRoomSheet_ItemsSourceChanged(object sender, EventArgs e)
        {
            // Needs a grid with a collection view.
            var grid = sender as C1.WPF.FlexGrid.C1FlexGrid;
            if (grid == null || grid.CollectionView == null) return;

            // ビューに並び替えの指定がなければリセット
            if (!grid.CollectionView.SortDescriptions.Any())
            {
                // Sort descriptions are gone after a source change, so the stored SortKind is
                // applied again. 登録順 needs none.
                switch (RoomListDc.SortKind)
                {
                    // Room-number order is reapplied through its sort command.
                    case SortType.室番号順:
                        this.sortRoomNumCommandExecuted(null, null);
                        break;
                    // Floor order is reapplied through its sort command.
                    case SortType.階_室名順:
                        this.sortFloorCommandExecuted(null, null);
                        break;
                }
            }
        }


        /// <summary>
        /// 室一覧編集完了イベントの場合は、対応した行から書き込み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void c1grdRoomInfo_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            // Ignores senders that are not grids.
            var grid = sender as C1FlexGrid;
            if (grid == null) return;

            // 室名称に変更があった場合
            if (e.Column == (int)ColItem.室名)
            {
                // A cleared name registers nothing.
                if (grid[e.Row, e.Column] == null) return;

                // The detail grid holds only one room, so the room's position is taken from the
                // room list's selected row.
                this.addRoom(grid, this.RoomSheet.c1grdRoomSheet.Selection.Row);
                // Redraws the detail grid after addRoom.
                grid.Invalidate();
            }

        }
        #endregion

        /// <summary>
        /// 室リスト
        /// </summary>
        /// <param name="editGrid"></param>
        /// <param name="roomListRow"></param>
        private void addRoom(C1.WPF.FlexGrid.C1FlexGrid editGrid, int roomListRow)
        {
            // Guard against re-entry. List changes made inside can trigger further edit events
            // that would call addRoom again.
            if (this._isAddRoomChecking)
            {
                return;
            }
            // Set before any list change and cleared at the end.
            this._isAddRoomChecking = true;
            var grid = this.RoomSheet.c1grdRoomSheet;

            ICollectionView iev = grid.CollectionView;

            // Compared with the stored registRoomNum; a larger count means a room has just been
            // named.
            var registRoomNumTemp = this.getRegistRoomNum();

            //登録室数に増加があった時に室番号に入力されたら、並び順を登録順に再設定。
            if (RoomListDc.SortKind != SortType.登録順 && this.registRoomNum < registRoomNumTemp)
            {
                //新規行追加選択時に、室番号で入力されたら、ソートをかける
                IEditableCollectionView iec = editGrid.CollectionView as IEditableCollectionView;
                // Commits the edit before the list is rearranged.
                if (iec.IsEditingItem) iec.CommitEdit();

                // The newly named room is taken out and put back right after the last named room.
                // With named rooms at 0 to 4 and blanks after them, it goes to index 5.
                var dcRow = grid.Rows[roomListRow].DataItem as RoomDc;
                var list = this.RoomSheet.c1grdRoomSheet.ItemsSource as List<RoomDc>;
                //一度削除し
                list.Remove(dcRow);
                //登録されているものの先頭に
                int registNumIndex = -1;
                int tempIndex = -1;
                // Finds the index of the last room that has a non-empty Name.
                foreach (var temp in list)
                {
                    tempIndex++;
                    if (!string.IsNullOrEmpty(temp.Name))
                    {
                        registNumIndex = tempIndex;
                    }
                }
                // Inserting at index 0 when no room is named.
                list.Insert(registNumIndex + 1, dcRow);

                // The sort stays off while rows may be added below, and is added back further
                // down.
                iev.SortDescriptions.Clear();
            }

            // ビュー上の室番号に入力されたら、空行に室一覧追加
            if (!Common.DataManagementSys.IsInputLock && roomListRow == grid.Rows.Count - 1 && grid.Rows.Count < Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomCount)
            {
                // When input is not locked and the edited row is the last one below MaxRoomCount,
                // a blank room is appended so that an empty row is available for the next entry.
                // Its SortIndex is one past the highest, so it sorts last.
                var dc = (RoomDc)Activator.CreateInstance(grid.ItemType);
                dc.SortIndex = ((List<RoomDc>)grid.ItemsSource).Max(x => x.SortIndex) + 1;

                // The structure grid provides the ItemType for the empty structures.
                var grid2 = this.RoomInfo.Structure.c1grdStructure;

                for (int i = 0; i < Belnedex.Brarerex.AcLoad7.Common.Constant.MaxRoomStructureCount; i++)
                {
                    var dc2 = Activator.CreateInstance(grid2.ItemType);
                    ((IList)dc.StructureItemsSource).Add(dc2);
                }

                ((IList)grid.ItemsSource).Add(dc);
                // Adds the bound row for the new blank room.
                grid.Rows.Add(new C1.WPF.FlexGrid.BoundRow(dc));
            }

            // 並び順のソートを再開する
            if (RoomListDc.SortKind != SortType.登録順 && this.registRoomNum < registRoomNumTemp)
            {
                // Restores the SortIndex sort removed above.
                iev.SortDescriptions.Add(new SortDescription("SortIndex", ListSortDirection.Ascending));
            }

            // 登録室数を保持
            this.registRoomNum = this.getRegistRoomNum();

            // Allows addRoom to run again.
            this._isAddRoomChecking = false;
        }

        void cmbViewItem_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Ignores senders that are not combo boxes.
            var cmb = sender as System.Windows.Controls.ComboBox;
            if (cmb == null)
            {
                return;
            }

            // Ignores changes made before the combo box is loaded, such as the first SelectedIndex
            // set in makeViewItem.
            if (!cmb.IsLoaded)
            {
                return;
            }

            //ページビューでのみ行う。シートは行未選
            if (WM.Status != WindowStatus.ViewPage)
            {
                // Applies only in WindowStatus.ViewPage.
                return;
            }

            var source = e.OriginalSource as System.Windows.Controls.ComboBox;
            if (source == null)
            {
                return;
            }
            // Skips changes while the combo box text is empty.
            if (string.IsNullOrEmpty(source.Text))
            {
                return;
            }
            // Tells RoomSheet which column group to show.
            this.RoomSheet.RoomRegistViewItemType = (Belnedex.Brarerex.AcLoad7.Model.RoomRegistViewItemType)source.SelectedValue;
            // Logs the selected value.
            logger.LogInformation(LogUtility.GetSelectionListLog(source.SelectedValue.ToString()));
        }

        private void makeViewItem()
        {
            // The combo box lists the items in this order, and index 0, すべて表示, is selected first.
            List<ViewItemDc> list = new List<ViewItemDc>();
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.すべて表示 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.寸法_室数 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.室内条件 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.室内条件_設計用屋内条件 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.室内条件_照明負荷 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.室内条件_人体負荷 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.室内条件_その他の内部発熱負荷 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.室内条件_すきま風負荷 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.室内条件_外気負荷 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_全般 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_空調負荷区分 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_顕熱負荷補正係数 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_ブラインド条件 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_熱負荷値負数条件 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_冬期 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_天井高暖房設計用屋内温度補正 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_24時間空調 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_方位係数 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_冬期の内部発熱負荷計算 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.計算条件_加湿量計算 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.系統_備考 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.系統_備考_系統 });
            list.Add(new ViewItemDc() { RoomRegistViewItemType = RoomRegistViewItemType.系統_備考_備考 });
            cmbViewItem.ItemsSource = list;
            // Selects the first item, すべて表示.
            cmbViewItem.SelectedIndex = 0;
        }

        /// <summary>
        /// Counts every room whose Name is not null, including an empty string. It returns 0 when
        /// ItemsSource is not a List&lt;RoomDc&gt;.
        /// </summary>
        private int getRegistRoomNum()
        {
            int temp = 0;
            var list = this.RoomSheet.c1grdRoomSheet.ItemsSource as List<RoomDc>;
            if (list != null)
            {
                temp = list.FindAll(x => x.Name != null).Count;
            }
            return temp;
        }

        #region 表示切り替え

        /// <summary>
        /// ソート順の表示不備が出るので
        /// 登録順にソートしても、単票入力画面内でのレイアウトに影響がある為、見た目上の起因のため
        /// </summary>
        /// <param name="grid"></param>
        private void setSortIndex(C1.WPF.FlexGrid.C1FlexGrid grid)
        {
            // Only works when ItemsSource is a List<RoomDc>.
            var list = grid.ItemsSource as List<RoomDc>;
            if (list == null) return;

            var listRegist = list.FindAll(x => x.Name != null);
            // Blank rooms are numbered after the named ones. With 3 named rooms the blanks get 4,
            // 5 and so on; with none they start at 1.
            int sortNum = listRegist.Count == 0 ? 1 : listRegist.Count + 1;
            //登録されているものの並び順初期化
            RoomListDc.SetViewOrder(listRegist, false);
            //登録されていないもの
            var listNotRegist = list.FindAll(x => string.IsNullOrEmpty(x.Name));

            // Gives each blank room the next number and clears its Number.
            foreach (var dc in listNotRegist)
            {
                dc.SortIndex = sortNum++;
                dc.Number = null;//背景の色付けが室番号にかかるのを防止
            }
        }

        /// <summary>
        /// ストラクチャーソート順の表示不備が出るので
        /// 登録順にソートしても、単票入力画面内でのレイアウトに影響がある為、見た目上の起因のため
        /// </summary>
        /// <param name="grid"></param>
        private void setStructureSortIndex(C1.WPF.FlexGrid.C1FlexGrid grid)
        {
            // Uses the room list's current item; when there is none, nothing is renumbered.
            RoomDc dcE = (RoomDc)this.RoomSheet.c1grdRoomSheet.CollectionView.CurrentItem;
            if (dcE == null) return;

            // RoomListDc.SetStructureViewOrder orders the current room's structures. Structures
            // without a name then all get Constant.MaxStructureCount as SortIndex, and their
            // DirectionName is cleared.
            RoomListDc.SetStructureViewOrder(dcE);
            var listNotRegist = ((List<StructureDc>)grid.ItemsSource).FindAll(x => string.IsNullOrEmpty(x.StructureName));

            foreach (var dc in listNotRegist)
            {
                dc.SortIndex = Belnedex.Brarerex.AcLoad7.Common.Constant.MaxStructureCount;
                dc.DirectionName = null;
            }
        }

        /// <summary>
        /// 室一覧下部の室選択切り替え
        /// </summary>
        private void ChangeCurrentRoom()
        {
            // Suppressed while a bulk edit is in progress.
            if (doCollectionChange) return;

            RoomListDc dc = this.DataContext as RoomListDc;
            // Needs the room list data context.
            if (dc == null) return;

            var grid = this.RoomSheet.c1grdRoomSheet;
            //コレクションのインデックスが正異常値であることを確認
            if (grid.SelectedIndex < 0 || grid.SelectedIndex > grid.Rows.Count - 1) return;

            //現在リストの選択しているDataItemを取得
            var room = grid.Rows[grid.SelectedIndex].DataItem as RoomDc;
            // Rows without a RoomDc DataItem are ignored.
            if (room == null) return;

            //単票表示モードの場合
            if (dc.ViewType == Belnedex.Brarerex.AcLoad7.Model.ViewType.ページ表示)
            {
                // Showing another room is not meant to count as an edit, so the flag is saved here
                // and restored after the DataContext swap and a possible re-sort.
                var flg = WM.IsViewPageDataContextChanged;	//現在のフラグを退避する
                // RoomDc.RoomID is set before RoomInfo receives the room.
                RoomDc.RoomID = room.ID;
                var list = new List<RoomDc> { room };
                // RoomInfo is bound to a list holding only the selected room.
                this.RoomInfo.DataContext = list;

                // Applies 構造体区分_方位順 again to the newly shown room's structures.
                if (RoomListDc.StructureSortKind == StructureSortType.構造体区分_方位順)sortDivisonCommandExecuted(dc,null);

                WM.IsViewPageDataContextChanged = flg;	//現在のフラグを復元して戻す
            }
        }


        /// <summary>
        /// 表示切り替え
        /// </summary>
        private void setPageView()
        {
            // Needs the room list data context.
            if (this.DataContext is RoomListDc == false) return;

            // Called before the layout changes, as in sheetCommandExecuted.
            PresentationUtility.TextUpdateSource();

            // Set before the visibility test, so the combo box is disabled even when page view is
            // already shown.
            ViewType = ViewType.ページ表示;

            //既に単表示であれば、なにもしない
            if (this.RoomInfo.Visibility == Visibility.Visible)
            {
                // Page view is already active.
                return;
            }

            //メモは、表示に

            if (this.grdRoom.ColumnDefinitions[0].Tag is double)
            {
                // Restores the width saved in the column Tag by sheetCommandExecuted.
                this.grdRoom.ColumnDefinitions[0].Width = new GridLength((double)this.grdRoom.ColumnDefinitions[0].Tag);
            }
            else
            {
                // With no saved width, because sheet view has not been shown yet, column 0 starts
                // at 150.
                this.grdRoom.ColumnDefinitions[0].Width = new GridLength(150);
            }
            // The detail panel's column takes the remaining space.
            this.grdRoom.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
            // A zero right margin next to the splitter.
            this.RoomSheet.Margin = new Thickness(5, 5, 0, 5);

            this.splRoom.Visibility = Visibility.Visible;
            // Shows the splitter together with the detail panel.
            this.RoomInfo.Visibility = Visibility.Visible;
            // RoomSheet gets ViewType ページ表示 to match.
            this.RoomSheet.ViewType = Belnedex.Brarerex.AcLoad7.Model.ViewType.ページ表示;

            // Gives focus to the room list grid.
            this.RoomSheet.c1grdRoomSheet.Focus();

            // Fills the now visible detail panel with the current room.
            this.ChangeCurrentRoom();

        }
        #endregion

        #region 範囲選択補助
        /// <summary>
        /// 複数行選択(行ヘッダー含む)の状態を判定する
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        private bool IsMultiRowSelected(C1FlexGrid grid)
        {
            // 複数行選択モードでない、選択中行数が選択範囲と一致はNG
            if(grid.SelectionMode != SelectionMode.ListBox) return false;
            // Returns true only in ListBox mode when the count of selected rows differs from the
            // selection rectangle. A 3-row span with 3 rows selected returns false; a 1-row span
            // with 3 rows selected by Ctrl-click returns true.
            if(grid.Selection.RowSpan == grid.Rows.Selected.Count) return false;
            // The selected rows do not form one block.
            return true;
        }

        /// <summary>
        /// 複数行選択状態をリセットする
        /// </summary>
        /// <param name="grid"></param>
        private void ClearMultiRowSelected(C1FlexGrid grid)
        {
            // 複数行選択モードでなければ行わない
            if(grid.SelectionMode != SelectionMode.ListBox) return;
            // 選択中の行を未選択状態にする
            foreach(Row row in grid.Rows.Selected)
            {
                // Clears the Selected flag on the row through a RowCol reference.
                RowCol selected = row;
                selected.Selected = false;
            }
        }

        /// <summary>
        /// 行範囲指定で複数行選択状態にする
        /// </summary>
        /// <param name="grid"></param>
        private void SelectMultiRow(C1FlexGrid grid)
        {
            // 複数行選択モードでなければ行わない
            if(grid.SelectionMode != SelectionMode.ListBox) return;
            // 対象行範囲を選択状態にする
            for(int i=grid.Selection.TopRow; i<=grid.Selection.BottomRow; i++)
            {
                // Marks each row in the current selection rectangle as selected.
                grid.Rows[i].Selected = true;
            }
        }
        #endregion

        #region ソート

        /// <summary>
        /// ソートしていない時はソートのタイプを保存
        /// </summary>
        private void SaveSortTypeSetting()
        {
            // Becomes true when either setting differs, so that settings are saved once at most.
            bool isSaveSetting = false;

            if (BM.Settings.SettingInfo.RoomSortType != RoomListDc.SortKind)
            {
                // Copies the room sort kind into the settings.
                BM.Settings.SettingInfo.RoomSortType = RoomListDc.SortKind;
                isSaveSetting = true;
            }

            if (BM.Settings.SettingInfo.RoomStructureSortType != RoomListDc.StructureSortKind)
            {
                // Copies the structure sort kind into the settings.
                BM.Settings.SettingInfo.RoomStructureSortType = RoomListDc.StructureSortKind;
                isSaveSetting = true;
            }

            if (isSaveSetting)
            {
                // Saves only when a value has changed.
                BM.SaveSettings();
            }
        }
        #endregion

        /// <summary>
        /// 壁構成欄選択
        /// </summary>
        /// <param name="rooms"></param>
        /// <param name="structures"></param>
        public void SelectRoomStructure(List<Belnedex.Brarerex.AcLoad7.Model.Entity.Room> rooms, List<Belnedex.Brarerex.AcLoad7.Model.Entity.RoomStructure> structures)
        {
            // Returns only when both lists are null or empty.
            if (rooms == null || rooms.Count <= 0)
            {
                if (structures == null || structures.Count <= 0)
                {
                    return;
                }
            }
            var gridRoom = this.RoomSheet.c1grdRoomSheet;
            var gridStructure = this.RoomInfo.Structure.c1grdStructure;
            var rowIndexRooms = new List<int>();
            var rowIndexStructures = new List<int>();
            if (rooms != null && rooms.Count > 0)
            {
                foreach (var room in rooms)
                {
                    // Maps each room ID to its row index and skips IDs already added. Rooms not
                    // found in the grid are ignored.
                    var target = gridRoom.Rows.FirstOrDefault(x => ((RoomDc)x.DataItem).ID == room.ID);
                    if (target != null && !rowIndexRooms.Contains(target.Index))
                    {
                        rowIndexRooms.Add(target.Index);
                    }
                }
            }
            if (structures != null && structures.Count > 0)
            {
                // The room that owns the first structure goes to the front of the list, unless it
                // is already first, because the code below treats index 0 as the room to show.
                var roomTarget = gridRoom.Rows.FirstOrDefault(x => ((RoomDc)x.DataItem).ID == structures.First().RoomID);
                if (roomTarget != null)
                {
                    if (!(rowIndexRooms.Count > 0 && rowIndexRooms.First() == roomTarget.Index))
                    {
                        rowIndexRooms.Insert(0, roomTarget.Index);
                    }
                }
            }

            // When no room row was found, there is nothing to select.
            if (rowIndexRooms.Count <= 0)
            {
                return;
            }

            // Structures are only looked up while the detail panel is visible. The owning room is
            // selected and shown first so that the structure grid holds that room's structures
            // when they are searched by ID.
            if (structures != null && structures.Count > 0 && this.RoomInfo.Visibility == Visibility.Visible)
            {
                gridRoom.Select(rowIndexRooms[0], 0, rowIndexRooms[0], gridRoom.Columns.Count - 1, true);
                this.ChangeCurrentRoom();

                foreach (var structure in structures)
                {
                    // Maps each structure ID to its row in the structure grid and skips
                    // duplicates.
                    var target = gridStructure.Rows.FirstOrDefault(x => ((StructureDc)x.DataItem).ID == structure.ID);
                    if (target != null && !rowIndexStructures.Contains(target.Index))
                    {
                        rowIndexStructures.Add(target.Index);
                    }
                }
            }

            // Binding to the grid's own RowHeaderSelectedBackground, used below for both
            // CursorBackground and SelectionBackground.
            var bindingWhiteBrush = new System.Windows.Data.Binding("RowHeaderSelectedBackground");
            bindingWhiteBrush.RelativeSource = new RelativeSource(RelativeSourceMode.Self);

            // Without structure matches, the room grid switches to ListBox mode to show every
            // matched room, and the structure grid is set back to CellRange with its selection
            // cleared.
            if (rowIndexStructures.Count <= 0)
            {
                // Clears any selected structure rows and the structure grid's selection.
                gridStructure.Rows.Selected.ForEach(x => x.Selected = false);
                gridStructure.Select(-1, 0);
                gridStructure.SelectionMode = SelectionMode.CellRange;

                // Clears the room grid's row selection before switching it to ListBox mode.
                gridRoom.Rows.Selected.ForEach(x => x.Selected = false);
                gridRoom.Select(-1, 0);
                gridRoom.SelectionMode = SelectionMode.ListBox;

                // 複数行選択中の状態だと選択できないので、一時的に行ヘッダーの背景色を白にする
                gridRoom.SetBinding(C1FlexGrid.CursorBackgroundProperty, bindingWhiteBrush);
                gridRoom.SetBinding(C1FlexGrid.SelectionBackgroundProperty, bindingWhiteBrush);

                // Once loaded, the rows are selected now. Before that, the grid and indices are
                // stored for Room_Loaded to apply.
                if (IsLoaded)
                {
                    // Selects the matched rooms now.
                    selectGridMultiRow(gridRoom, rowIndexRooms);
                }
                else
                {
                    // Stored for selectRoomStructureAtLoaded.
                    _activeRoomStructure = gridRoom;
                    _selectRowIndexs = rowIndexRooms;
                }
                
            }
            else
            {
                // With structure matches, the room grid shows only the owning room in RowRange
                // mode, and the structure grid switches to ListBox mode for the matched
                // structures.
                gridRoom.Rows.Selected.ForEach(x => x.Selected = false);
                gridRoom.SelectionMode = SelectionMode.RowRange;
                // Selects only the owning room's row.
                gridRoom.Select(rowIndexRooms[0], 0, rowIndexRooms[0], gridRoom.Columns.Count - 1, true);

                // Clears the structure grid before switching it to ListBox mode.
                gridStructure.Rows.Selected.ForEach(x => x.Selected = false);
                gridStructure.Select(-1, 0);
                gridStructure.SelectionMode = SelectionMode.ListBox;

                // 複数行選択中の状態だと選択できないので、一時的に行ヘッダーの背景色を白にする
                gridStructure.SetBinding(C1FlexGrid.CursorBackgroundProperty, bindingWhiteBrush);
                gridStructure.SetBinding(C1FlexGrid.SelectionBackgroundProperty, bindingWhiteBrush);

                // Selects now if loaded, otherwise stores the selection for Room_Loaded.
                if (IsLoaded)
                {
                    // Selects the matched structures now.
                    selectGridMultiRow(gridStructure, rowIndexStructures);
                }
                else
                {
                    // Stored for selectRoomStructureAtLoaded.
                    _activeRoomStructure = gridStructure;
                    _selectRowIndexs = rowIndexStructures;
                }

            }

        }

        /// <summary>
        /// Switches tabRoom to its first tab. The first index is selected with Select, which also
        /// moves the cursor, and each further index only gets Selected set so that earlier rows
        /// stay marked.
        /// </summary>
        private void selectGridMultiRow(C1FlexGrid grid, List<int> rowIndexs)
        {
            this.RoomInfo.tabRoom.SelectedIndex = 0;
            // Becomes true after the first index.
            bool isFirst = false;
            foreach (var index in rowIndexs)
            {
                if (!isFirst)
                {
                    // Selects the whole first row and moves the cursor there.
                    grid.Select(index, 0, index, grid.Columns.Count - 1, true);
                }
                else
                {
                    // Adds the row to the ListBox selection.
                    grid.Rows[index].Selected = true;
                }
                isFirst = true;
            }
        }

        /// <summary>
        /// Loaded後各グリッドにフォーカスを当てる前に選択状態を作ると行ヘッダーの色がおかしくなるのを回避
        /// </summary>
        private void selectRoomStructureAtLoaded()
        {
            // Nothing is pending.
            if (_activeRoomStructure == null || _selectRowIndexs == null)
            {
                return;
            }
            // Clears the grid's cursor before the stored rows are selected.
            _activeRoomStructure.Select(-1, 0);
            // Applies the selection stored by SelectRoomStructure.
            selectGridMultiRow(_activeRoomStructure, _selectRowIndexs);
            // Clears the stored grid and indices so the selection is applied once only.
            _activeRoomStructure = null;
            _selectRowIndexs = null;
        }
        #endregion
    }
}

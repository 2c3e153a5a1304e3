/*
 * Drives a glass-symbol editing screen with a name-list grid on one side and a GlassInfo detail
 * panel on the other that shows whichever grid row is selected. Init wires control load, grid row
 * changes and a throttled SelectionChanged handler to SetCurrentGlass, and a splitter drag to
 * saving the list width. It also binds paste and delete commands to the grid and move-up/move-down
 * commands to the control. The row commands edit the grid's ItemsSource and Rows together in the
 * same order so that the data and the displayed rows stay aligned. Paste and delete also keep the
 * row count fixed, and every command that changes data sets WM.IsViewPageDataContextChanged.
 * GlassStructure.DoCheck is turned off while pasting and between history restoring and restored.
 */
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.WPF.C1;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Command;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad.Presentation.Util;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    /// <summary>
    /// 性能・窓   C-3.2-1。2。1   Glass.xaml の相互作用ロジック
    /// </summary>
    public partial class Glass : ContentUserControl
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Glass(): this(null)
        {
            // デザイナモードの場合
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // コンポーネントを初期化
                InitializeComponent();
                // 画面表示を初期化
                Init();
            }
        }

        #endregion

        #region メンバ変数

        /// <summary>
        /// ロガー
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().ReflectedType);

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Glass(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            // 開始ログ
            logger.Info(LogUtility.GetStartLog());

            // 親メソッド呼び出し
            base.Init();

            // 名称一覧グリッド
            var grd = this.NameList.c1grdNameList;

            #region 各イベント ～ グリッド、ボタンなどが配置された後に記述

            // デザイナモードではない場合
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // ロード
                this.Loaded -= new RoutedEventHandler(Glass_Loaded);
                // Removing the handler before adding it keeps Glass_Loaded attached once even if
                // Init runs more than once.
                this.Loaded += new RoutedEventHandler(Glass_Loaded);

                ((ObservableCollection<Row>)grd.Rows).CollectionChanged += c1grdNameList_Rows_CollectionChanged;
                // When the user finishes dragging the splitter, the new list width is written to
                // settings.
                splStructure.DragCompleted += splStructure_DragCompleted;

                // Selection changes go to SetCurrentGlass through EventUtility with a throttle
                // delay of Constant.WaitMilliseconds, so the detail panel is not rebound on every
                // step of a fast selection move.
                EventDefinition eventDefinition = new EventDefinition();
                eventDefinition.EventName = "SelectionChanged";
                eventDefinition.ExecuteAction = (_,__) => SetCurrentGlass(); 
                eventDefinition.ThrottleDueMilliseconds = Constant.WaitMilliseconds;
                EventUtility.AddEvent(NameList.c1grdNameList, eventDefinition);

                // コマンドの紐づけ
                var commands = new List<CommandBinding>();
                // 行貼り付け
                commands.Add(new CommandBinding(BrarerexCommand.RowPaste, rowPasteCommandExecuted, rowPasteCommandCanExecute));
                // 行削除
                commands.Add(new CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
                // コマンドの設定
                PresentationUtility.SetCommand(grd, commands);

                // コマンドの紐づけ
                commands = new List<CommandBinding>();
                // 行の移動
                commands.Add(new CommandBinding(BrarerexCommand.StructureMoveUp, moveUpCommandExecuted, moveUpCommandCanExecute));
                // The move commands are bound on this control, not on the grid. Their CanExecute
                // handlers still require the grid itself to have focus.
                commands.Add(new CommandBinding(BrarerexCommand.StructureMoveDown, moveDownCommandExecuted, moveDownCommandCanExecute));
                PresentationUtility.SetCommand(this, commands);
            }
            #endregion

            // 終了ログ
            logger.Info(LogUtility.GetEndLog());
        }

        #endregion

        #region データのセット

        /// <summary>
        /// データのセット
        /// </summary>
        /// <param name="binder">データバインダ</param>
        public override void SetDataContext(BindManager binder)
        {
            // 開始ログ
            logger.Info(LogUtility.GetStartLog());

            // 親メソッド呼び出し
            base.SetDataContext(binder);

            // Focus is read before SetCurrentGlass replaces the detail panel's DataContext, so the
            // check reflects where the user was working before the rebind.
            var isKeyBoardFocusWithin = this.GlassInfo.IsKeyboardFocusWithin;
            SetCurrentGlass();
            if (isKeyBoardFocusWithin
                && string.IsNullOrWhiteSpace(this.GlassInfo.txtSymbol.Text))
            {
                // If the user was in the detail panel and the newly shown row has a blank symbol,
                // focus goes to the symbol box. Select(-1, 0) then clears the row selection in
                // both type grids.
                this.GlassInfo.txtSymbol.Focus();
                this.GlassInfo.GlassType.c1grdGlassType.Select(-1, 0);
                this.GlassInfo.GlassValue.c1grdGlassType.Select(-1, 0);
            }

            // 終了ログ
            logger.Info(LogUtility.GetEndLog());
        }
        #endregion

        #region 行貼り付け
        /// <summary>
        /// Paste is enabled only when a cell is selected and a copy buffer exists of one of three
        /// accepted types. The saved copy text must also still equal the clipboard text, so copying
        /// something else afterwards disables paste.
        /// </summary>
        private void rowPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var grd = NameList.c1grdNameList;
            var selection = grd.Selection;

            if (selection.Row < 0 || selection.Column < 0)
                return;

            if (BrarerexCommand.RowCopyJsonList == null || BrarerexCommand.RowCopyJsonList.Count <= 0)
                return;

            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType))
                return;

            if (BrarerexCommand.RowCopyType != "WindowRoofSymbolNameDc"
                && BrarerexCommand.RowCopyType != "GlassSymbolNameDc"
                && BrarerexCommand.RowCopyType != "SymbolNameDc")
                return;

            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText))
                return;

            if (!Clipboard.GetText().Equals(BrarerexCommand.RowCopyText))
                return;

            e.CanExecute = true;
        }

        /// <summary>
        /// Only GlassSymbolNameDc rows can land here. The other two accepted copy types pass
        /// CanExecute but are refused with a warning.
        /// </summary>
        private void rowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grd = this.NameList.c1grdNameList;
            var selection = grd.Selection;

            if (BrarerexCommand.RowCopyType != "GlassSymbolNameDc")
            {
                MessageBox.Show("種類が違います。貼り付けできません。"
                    , Constant.AppTitle
                    , MessageBoxButton.OK
                    , MessageBoxImage.Warning);
                return;
            }

            // Pasted rows cover the larger of the copied rows and the selected rows, capped at the
            // end of the grid. Example: 2 copied rows, a selection of 5 rows starting at row 8,
            // and 10 grid rows give max(2,5)=5, then min(5,10-8)=2.
            var pasteRowCount = Math.Max(BrarerexCommand.RowCopyJsonList.Count, selection.RowSpan);
            pasteRowCount = Math.Min(pasteRowCount, grd.Rows.Count - selection.TopRow);

            // Stops without changing anything when PresentationUtility.CheckDataRowShift rejects
            // shifting pasteRowCount rows down from the grid.
            if (!PresentationUtility.CheckDataRowShift(grd, pasteRowCount, 0))
                return;

            // Checking is paused and a wait cursor is shown for the loop. Both are restored after
            // the selection is reset.
            GlassStructure.DoCheck = false;
            Mouse.OverrideCursor = Cursors.Wait;

            var javaScriptSerializer = new JavaScriptSerializer();
            var index = 0;

            for (int i = selection.TopRow; i < selection.TopRow + pasteRowCount; i++)
            {
                // The copied rows repeat in a cycle. With 2 copied rows and 5 target rows, the
                // copies are used in the order 0,1,0,1,0.
                if (BrarerexCommand.RowCopyJsonList.Count - 1 < index)
                    index = 0;

                var copyData = javaScriptSerializer.Deserialize<GlassSymbolNameDc>(BrarerexCommand.RowCopyJsonList[index++]);
                // A named copy gets a new structure ID and a name made unique for glass, so it
                // does not clash with its source. A copy with an empty name is inserted as is.
                if (!string.IsNullOrEmpty(copyData.Name))
                {
                    copyData.ID = GlassStructure.GetNewGlassStructureID();
                    copyData.Name = GlassStructure.GetUniqueName(ComponentTypes.ガラス, copyData.Name);
                }

                ((IList)grd.ItemsSource).Insert(i, copyData);
                // Each paste inserts at row i and then removes the last item and the last row. The
                // total count stays the same, and rows pushed past the end are dropped.
                grd.Rows.Insert(i, new BoundRow(copyData));
                ((IList)grd.ItemsSource).RemoveAt(((IList)grd.ItemsSource).Count - 1);
                grd.Rows.RemoveAt(grd.Rows.Count - 1);
            }

            // The pasted rows are selected across every column.
            grd.Selection = new CellRange
                (
                    selection.TopRow,
                    0,
                    selection.TopRow + pasteRowCount - 1,
                    grd.Columns.Count - 1);

            WM.IsViewPageDataContextChanged = true;

            GlassStructure.DoCheck = true;
            Mouse.OverrideCursor = null;
            e.Handled = true;
            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }
        #endregion

        #region 行削除

        /// <summary>
        /// Delete requires an editable grid and editable top and bottom selected rows. The
        /// selection must also lie only in column 0.
        /// </summary>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var grd = this.NameList.c1grdNameList;
            var selection = grd.Selection;


            if (grd.IsReadOnly || selection.Row < 0)
                return;

            if (grd.Rows[grd.Selection.TopRow].IsReadOnly || grd.Rows[grd.Selection.BottomRow].IsReadOnly)
                return;

            if (selection.LeftColumn != 0 || selection.RightColumn != 0)
                return;

            e.CanExecute = true;
        }

        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grd = this.NameList.c1grdNameList;
            var selection = grd.Selection;

            // 割り当てた行が1個もなければ何もしない
            if (grd.Rows.Count <= 0)
                return;


            // Every selected row is checked before the confirmation prompt. A row with a non-zero
            // ID that is referenced by any room's structure list cancels the whole delete.
            for (var i = selection.TopRow; i <= selection.BottomRow; i++)
            {
                var data = grd.Rows[i].DataItem as GlassSymbolNameDc;
                if (data.ID != 0 && BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.StructureItemsSource.Exists(y => y.StructureID == data.ID)))
                {
                    MessageBox.Show("室登録で使用している窓ガラスです。削除できません。"
                        , Constant.AppTitle
                        , MessageBoxButton.OK
                        , MessageBoxImage.Warning);
                    return;
                }
            }
            if (MessageBox.Show("選択した行を削除します。"
                , Constant.AppTitle
                , MessageBoxButton.YesNo
                , MessageBoxImage.Warning) == MessageBoxResult.No)
                return;

            // 削除
            for (var i = selection.BottomRow; i >= selection.TopRow; i--)
            {
                // Deleting runs from the bottom up so that removing a row does not shift the
                // indexes still to be visited. Read-only rows inside the range are skipped.
                if (grd.Rows[i].IsReadOnly)
                    continue;

                ((IList)grd.ItemsSource).RemoveAt(i);
                grd.Rows.RemoveAt(i);
                // Each removed row is replaced by a new empty ItemType instance added at the end,
                // so the grid keeps its row count.
                var newData = Activator.CreateInstance(grd.ItemType);
                ((IList)grd.ItemsSource).Add(newData);
                grd.Rows.Add(new BoundRow(newData));
            }
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }
        #endregion

        #region 行移動
        /// <summary>
        /// Move up requires the grid to have focus, a GlassListDc DataContext and a selection that
        /// does not start at the first row.
        /// </summary>
        private void moveUpCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (!NameList.c1grdNameList.IsFocused)
                return;

            if (!(DataContext is GlassListDc))
                return;

            if (NameList.c1grdNameList.Selection.TopRow == 0)
                return;

            e.CanExecute = true;
        }

        private void moveUpCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var grd = this.NameList.c1grdNameList;
            // The row is found in the data by object rather than by grid position, and that index
            // is used for both lists.
            var data = grd.Rows[grd.Selection.Row].DataItem as GlassSymbolNameDc;
            var ds = grd.ItemsSource as IList<GlassSymbolNameDc>;
            var index = ds.IndexOf(data);

            // The item and its row are moved by removing them and inserting them one place higher,
            // for example from 3 to 2. The moved row is then reselected in column 0.
            if (index > 0)
            {
                ds.RemoveAt(index);
                grd.Rows.RemoveAt(index);
                ds.Insert(index - 1, data);
                grd.Rows.Insert(index - 1, new BoundRow(data));
                grd.Invalidate();
                grd.Select(index - 1, 0);
            }

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// Move down is blocked when the selection ends on the last grid row, which also covers the
        /// trailing empty rows.
        /// </summary>
        private void moveDownCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (!NameList.c1grdNameList.IsFocused)
                return;

            if (!(DataContext is GlassListDc))
                return;

            if (NameList.c1grdNameList.Selection.BottomRow == NameList.c1grdNameList.Rows.Count - 1)
                return;

            e.CanExecute = true;
        }

        private void moveDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var grd = this.NameList.c1grdNameList;
            var data = grd.Rows[grd.Selection.Row].DataItem as GlassSymbolNameDc;
            var ds = grd.ItemsSource as IList<GlassSymbolNameDc>;
            var index = ds.IndexOf(data);

            // This mirrors move up: index 3 moves to 4, and nothing moves when the item is already
            // last in the data.
            if (index < ds.Count - 1)
            {
                ds.RemoveAt(index);
                grd.Rows.RemoveAt(index);
                ds.Insert(index + 1, data);
                grd.Rows.Insert(index + 1, new BoundRow(data));
                grd.Invalidate();
                grd.Select(index + 1, 0);
            }

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }
        #endregion

        #region イベント

        /// <summary>
        /// 画面ロード時のイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">ルート イベント情報</param>
        void Glass_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid gets focus first, so its focus-dependent commands can work as soon as the
            // control loads, and the detail panel is then filled from the current row.
            this.NameList.c1grdNameList.Focus();

            SetCurrentGlass();
        }

        void c1grdNameList_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset notifications are ignored. Otherwise the panel is rebound only when the change
            // starts at the selected index, for example a paste or delete at the selected row.
            if (e.Action == NotifyCollectionChangedAction.Reset)
                return;

            if (e.OldStartingIndex == this.NameList.c1grdNameList.SelectedIndex
                || e.NewStartingIndex == this.NameList.c1grdNameList.SelectedIndex)
            {
                SetCurrentGlass();
            }
        }
        private void splStructure_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The first layout column's actual width is stored in the shared appearance settings
            // under Constant.GlassStructureListWidth.
            var info = new Belnedex.Brarerex.AcLoad6.Model.Entity.AppearanceInfo();
            info.OtherValues = new Dictionary<object, object>();
            info.OtherValues["ActualWidth"] = grdStructure.ColumnDefinitions[0].ActualWidth;

            BindManager.Get("").Settings.AppearanceInfo[Constant.GlassStructureListWidth] = info;
        }
        #endregion

        #region 画面履歴

        /// <summary>
        /// 画面履歴の戻る/進むボタンでの戻り直前に発生します
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">ルート イベント情報</param>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            // 開始ログ
            logger.Info(LogUtility.GetStartLog());

            // 親メソッド呼び出し
            base.OnHistoryRestoring(sender, e);

            // 編集終了
            this.NameList.c1grdNameList.FinishEditing(true);
            // Any cell edit still in progress is ended in all three grids before the history page
            // is swapped.
            this.GlassInfo.GlassType.c1grdGlassType.FinishEditing(true);
            this.GlassInfo.GlassValue.c1grdGlassType.FinishEditing(true);

            // Checking stays off until OnHistoryResotored turns it back on.
            GlassStructure.DoCheck = false;

            // 終了ログ
            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 画面履歴の戻る/進むボタンで戻された直後に発生しますし
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">ルート イベント情報</param>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            // 開始ログ
            logger.Info(LogUtility.GetStartLog());

            // 親メソッド呼び出し
            base.OnHistoryResotored(sender, e);

            // Turns checking back on after it was turned off in OnHistoryRestoring.
            GlassStructure.DoCheck = true;

            // 終了ログ
            logger.Info(LogUtility.GetEndLog());
        }
        #endregion

        #region メソッド
        /// <summary>
        /// Binds the detail panel to the selected row's item and returns early for an out-of-range
        /// index or an item that is not a GlassSymbolNameDc.
        /// </summary>
        public void SetCurrentGlass()
        {
            // 開始ログ
            logger.Info(LogUtility.GetStartLog());

            var grd = this.NameList.c1grdNameList;

            if (grd.SelectedIndex < 0 || grd.SelectedIndex > grd.Rows.Count - 1)
                return;

            var data = grd.Rows[grd.SelectedIndex].DataItem as GlassSymbolNameDc;
            if (data == null)
                return;

            this.GlassInfo.DataContext = data;
            // Both type grids get a one-element list holding the same item object, so edits in the
            // panel and in both grids all change that one row item.
            var glasss = new List<GlassSymbolNameDc>();
            glasss.Add(data);
            this.GlassInfo.GlassType.DataContext = glasss;
            this.GlassInfo.GlassValue.DataContext = glasss;

            // 終了ログ
            logger.Info(LogUtility.GetEndLog());
        }
        #endregion
    }
}

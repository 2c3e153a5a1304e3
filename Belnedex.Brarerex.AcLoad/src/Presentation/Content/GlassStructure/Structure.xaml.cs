/*
 * Pairs the NameList grid with a WallInfo detail panel. The selected grid row's SymbolNameDc
 * becomes the DataContext of the panel and of its material and value grids through
 * SetCurrentStructure. SetCurrentStructure runs on load, after each data-context binding, on
 * throttled SelectionChanged, and when rows change at the selected index. Paste and delete
 * commands are bound on the grid, and move-up and move-down commands on this control. Each command
 * edits ItemsSource and grid.Rows in step and sets WM.IsViewPageDataContextChanged. Paste and
 * delete keep the row count fixed. GlassStructure.DoCheck is off during a paste and from
 * OnHistoryRestoring until OnHistoryResotored. Dragging the splitter stores the list width in the
 * page settings.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Common.Classes;
using Belnedex.Brarerex.AcLoad6.Model.DC;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using AlriDex.WPF.BrarerexAL;
using log4net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Web.Script.Serialization;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    /// <summary>
    /// Structure.xaml の相互作用ロジック
    /// </summary>
    public partial class Structure : ContentUserControl
    {
        #region プロパティ

        /// <summary>構造種別の依存関係プロパティ</summary>
        public static readonly DependencyProperty StructureKindProperty = DependencyProperty.Register(nameof(StructureKind), typeof(ComponentTypes),
            typeof(Structure));

        /// <summary>構造種別の依存関係プロパティ</summary>
        public ComponentTypes StructureKind
        {
            get { return (ComponentTypes)GetValue(StructureKindProperty); }
            set { SetValue(StructureKindProperty, value); }
        }

        #endregion

        /// <summary>
        /// ログクラス
        /// </summary>
        private readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);
        /// <summary>コンストラクター</summary>
        public Structure() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// 構造
        /// </summary>
        /// <param name="appWindowManager">画面マネージャー</param>
        public Structure(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog());
            base.Init();

            // The grid belongs to the child NameList control, so every handler below reaches it
            // through NameList.
            var grd = this.NameList.c1grdNameList;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // 読み込み完了時に構造一覧へフォーカスを移して構造情報を表示する
                this.Loaded -= Structure_Loaded;
                // Removing the handler before adding it keeps a repeated Init from attaching
                // Structure_Loaded twice. The other handlers are added without this guard.
                this.Loaded += Structure_Loaded;

                // 行の追加、削除時に構造情報を追従させる
                grd.Rows.CollectionChanged += c1grdNameList_Rows_CollectionChanged;

                // スプリッターのドラッグ終了時に構造一覧の幅を保存する
                splStructure.DragCompleted += splStructure_DragCompleted;

                // 構造一覧の選択変更をスロットリングして構造情報を切り替える
                var colDef = new EventDefinition();
                colDef.EventName = "SelectionChanged";
                // SelectionChanged on the grid goes through EventUtility with a
                // ThrottleDueMilliseconds of Constant.WaitMilliseconds. It is not handled
                // directly, so the detail panel is switched at the pace EventUtility sets instead
                // of on every raw event.
                colDef.ExecuteAction = (_, __) =>
                {
                    SetCurrentStructure();
                };
                colDef.ThrottleDueMilliseconds = Constant.WaitMilliseconds;
                EventUtility.AddEvent(grd, colDef);

                // コマンドの割当
                var cbList = new System.Collections.Generic.List<CommandBinding>();
                // Row paste and row delete are bound on the grid. Moving structures up and down is
                // bound on this control. The move commands still check in their own CanExecute
                // that the grid has focus.
                cbList.Add(new CommandBinding(BrarerexCommand.RowPaste, rowPasteCommandExecuted, rowPasteCommandCanExecute));
                cbList.Add(new CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
                PresentationUtility.SetCommand(grd, cbList);

                cbList = new System.Collections.Generic.List<CommandBinding>();
                cbList.Add(new CommandBinding(BrarerexCommand.StructureMoveUp, moveUpCommandExecuted, moveUpCommandCanExecute));
                cbList.Add(new CommandBinding(BrarerexCommand.StructureMoveDown, moveDownCommandExecuted, moveDownCommandCanExecute));
                PresentationUtility.SetCommand(this, cbList);

            }
            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 画面のデータとバインドする
        /// </summary>
        /// <param name="binder">DataBinderManager</param>
        public override void SetDataContext(BindManager binder)
        {
            logger.Info(LogUtility.GetStartLog());

            base.SetDataContext(binder);

            // 構造情報にフォーカスがあるかを保持しておく
            var isNameListFocus = WallInfo.IsKeyboardFocusWithin;

            //現在の構造を設定
            SetCurrentStructure();

            // 構造情報の名称が空の場合は名称にフォーカスを設定する
            if (isNameListFocus && string.IsNullOrWhiteSpace(WallInfo.txtSymbol.Text))
            {
                // This runs only when focus was inside WallInfo before the binding and the newly
                // shown symbol is blank. For example, after switching to an empty row, the cursor
                // lands in the symbol box.
                WallInfo.txtSymbol.Focus();
                WallInfo.WallMaterial.c1grdWallMaterial.Select(-1, 0);  // 壁体材料にフォーカスが残らないように関係ないセルを選択
                WallInfo.WallValue.c1grdWallValue.Select(-1, 0);        // 壁体性能値にフォーカスが残らないように関係ないセルを選択

            }
            logger.Info(LogUtility.GetEndLog());
        }

        #region コンテキストメニュー処理

        /// <summary>行貼付コマンドの実行可能判定</summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">実行可能判定イベント引数</param>
        private void rowPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so every early return below leaves paste disabled.
            e.CanExecute = false;

            var sel = this.NameList.c1grdNameList.Selection;
            // 列は貼り付ける行列が変化する場合があるので選択範囲が左端じゃなくても貼付可にしておく
            if (sel.Row < 0 || sel.Column < 0) return;
            // コピーに入っているデータが空っぽならダメ
            if (BrarerexCommand.RowCopyJsonList == null || BrarerexCommand.RowCopyJsonList.Count <= 0) return;
            // コピーに入っているデータの種類が未設定ならダメ
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType)) return;
            // Only rows copied as one of these three DC types can be pasted here.
            if (BrarerexCommand.RowCopyType != "WindowRoofSymbolNameDc" && BrarerexCommand.RowCopyType != "GlassSymbolNameDc" && BrarerexCommand.RowCopyType != "SymbolNameDc") return;
            // クリップボードが空ならダメ
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText) || !Clipboard.GetText().Equals(BrarerexCommand.RowCopyText)) return;

            // Paste is enabled only when all of these hold: the selection is valid, the copy list
            // is not empty, the copy type is accepted, and the clipboard text still equals
            // RowCopyText exactly.
            e.CanExecute = true;
        }

        /// <summary>行貼付コマンドの実行</summary>
        /// <param name="target">イベント発生元オブジェクト</param>
        /// <param name="e">実行イベント引数</param>
        private void rowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grd = this.NameList.c1grdNameList;
            var sel = grd.Selection;

            // コピーしてきたものと構造種別が違うならメッセージだして抜ける
            string structureSymbol = "{" + string.Format("\"StructureKind\":{0}", ((int)StructureKind).ToString());
            // Only the first copied JSON is checked. It must start with the serialized kind. For
            // example, if (int)StructureKind is 3, it must begin with {"StructureKind":3.
            if (!BrarerexCommand.RowCopyJsonList[0].StartsWith(structureSymbol))
            {
                MessageBox.Show("種類が違います。貼り付けできません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Example: 2 copied rows and 5 selected rows from TopRow 8 in a 10-row grid. Max(2, 5)
            // = 5, then Min(5, 10 - 8) = 2, so 2 rows are pasted.
            var len = Math.Max(BrarerexCommand.RowCopyJsonList.Count, sel.RowSpan);  // 大きい方の行数
            len = Math.Min(len, grd.Rows.Count - sel.TopRow);  // 残りの行数を超えて追加する場合は最終行までに制限する
            // If CheckDataRowShift rejects shifting len rows, nothing has been changed yet and the
            // paste stops.
            if (!PresentationUtility.CheckDataRowShift(grd, len, 0)) return; // 位置関係NGならやめとく

            // DoCheck is off and the wait cursor is shown for the whole insert loop. Both are
            // restored after the selection is set.
            GlassStructure.DoCheck = false;
            Mouse.OverrideCursor = Cursors.Wait;

            var items = grd.ItemsSource as System.Collections.IList;
            var js = new JavaScriptSerializer();
            int j = 0;  // 貼り付けデータの読込ポイント
            for (int i = sel.TopRow; i < sel.TopRow + len; i++)
            {
                // The copied rows repeat when the paste range is longer. With 2 copied rows and
                // len 5, j reads 0, 1, 0, 1, 0.
                if (BrarerexCommand.RowCopyJsonList.Count - 1 < j)
                {
                    j = 0;  // 貼り付けデータ数を超えた場合は最初からにする
                }

                var dc = js.Deserialize<SymbolNameDc>(BrarerexCommand.RowCopyJsonList[j++]);
                // A named row gets a new glass-structure ID and a name made unique for this kind.
                // A row with an empty name keeps the ID that came from the JSON.
                if (!string.IsNullOrEmpty(dc.Name))
                {
                    dc.ID = GlassStructure.GetNewGlassStructureID();
                    dc.Name = GlassStructure.GetUniqueName(StructureKind, dc.Name);
                }

                // 挿入した分だけ末尾の行を削除して行数を保つ
                items.Insert(i, dc);
                // Items and grid rows are inserted and removed in step, so each BoundRow at index
                // i keeps wrapping items[i]. Rows pushed past the end fall off the bottom.
                grd.Rows.Insert(i, new BoundRow(dc));
                items.RemoveAt(items.Count - 1);
                grd.Rows.RemoveAt(grd.Rows.Count - 1);
            }

            // Selects the pasted rows across every column, from TopRow through TopRow + len - 1.
            grd.Selection = new CellRange(sel.TopRow, 0, sel.TopRow + len - 1, grd.Columns.Count - 1);
            WM.IsViewPageDataContextChanged = true;
            GlassStructure.DoCheck = true;
            Mouse.OverrideCursor = null;

            e.Handled = true;
            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>行削除の実行可能判定</summary>
        /// <param name="target">イベント発生元オブジェクト</param>
        /// <param name="e">実行可能判定イベント引数</param>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so any failed check leaves delete disabled.
            e.CanExecute = false;

            var grd = this.NameList.c1grdNameList;
            var sel = grd.Selection;

            if (grd.IsReadOnly) return;
            if (sel.Row < 0) return;
            // Only the top and bottom rows of the selection are checked here. Read-only rows in
            // between are skipped during the delete itself.
            if (grd.Rows[sel.TopRow].IsReadOnly || grd.Rows[sel.BottomRow].IsReadOnly) return;
            // The selection must lie entirely in column 0, the key column, for delete to be
            // enabled.
            if (sel.LeftColumn != 0 || sel.RightColumn != 0) return;

            e.CanExecute = true;
        }

        /// <summary>行削除の実行</summary>
        /// <param name="target">イベント発生元オブジェクト</param>
        /// <param name="e">実行イベント引数</param>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grd = this.NameList.c1grdNameList;
            var sel = grd.Selection;

            if (grd.Rows.Count <= 0) return;

            // 室登録で使用されているかチェック
            for (int i = sel.TopRow; i <= sel.BottomRow; i++)
            {
                var data = grd.Rows[i].DataItem as SymbolNameDc;
                // Rows with ID 0 skip the check. If any selected row's ID appears in any room's
                // StructureItemsSource, the whole delete stops before any row is removed.
                if (data.ID != 0 && BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.StructureItemsSource.Exists(y => y.StructureID == data.ID)))
                {
                    MessageBox.Show(string.Format("室登録で使用している{0}です。削除できません。", Constant.WallTypeName(StructureKind)), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            // Only a No answer cancels. Yes goes on to delete every editable selected row.
            if (MessageBox.Show("選択した行を削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            // 末尾から削除し、削除した分だけ空の行を末尾に追加する
            var items = grd.ItemsSource as System.Collections.IList;
            // Deleting from the bottom up keeps the indices of rows not yet processed valid. Each
            // removal appends a new instance of grd.ItemType, so the row count stays fixed. For
            // example, deleting rows 2–4 of 10 leaves 10 rows, the last three blank.
            for (int i = sel.BottomRow; i >= sel.TopRow; i--)
            {
                if (grd.Rows[i].IsReadOnly) continue;

                items.RemoveAt(i);
                grd.Rows.RemoveAt(i);
                var newItem = Activator.CreateInstance(grd.ItemType);
                items.Add(newItem);
                grd.Rows.Add(new BoundRow(newItem));
            }

            // Set only after at least the confirmation path ran. The flag marks the page data as
            // changed.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>選択した構造を一つ上に移動するメソッドの実行可能判定</summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">実行可能判定イベント引数</param>
        private void moveUpCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so moving up stays disabled unless every check below passes.
            e.CanExecute = false;

            // 構造一覧がフォーカスを持っていない時は処理なしにする
            if (!this.NameList.c1grdNameList.IsFocused) return;

            // 構造一覧のデータが存在しない場合は処理なしにする
            if (!(this.DataContext is StructureListDc)) return;

            // 選択されている構造が一番上の場合は処理なしにする
            if (this.NameList.c1grdNameList.Selection.TopRow == 0) return;

            // Moving up is enabled only when the grid has focus, the DataContext is a
            // StructureListDc, and the selection does not start at row 0.
            e.CanExecute = true;
        }

        /// <summary>選択した構造を一つ上に移動するメソッドの実行</summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">実行イベント引数</param>
        private void moveUpCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var grd = this.NameList.c1grdNameList;
            // The row is taken from Selection.Row, but the target index comes from the item's
            // position in ItemsSource found by IndexOf.
            var data = grd.Rows[grd.Selection.Row].DataItem as SymbolNameDc;
            var dataList = grd.ItemsSource as System.Collections.Generic.IList<SymbolNameDc>;
            var index = dataList.IndexOf(data);

            // 現在選択している行より前に移動
            if (index > 0)
            {
                // The item and its BoundRow are removed and reinserted one place higher in both
                // lists. Invalidate then redraws the grid and Select follows the row. For example,
                // index 3 moves to 2 and row 2 is selected.
                dataList.RemoveAt(index);
                grd.Rows.RemoveAt(index);
                dataList.Insert(index - 1, data);
                grd.Rows.Insert(index - 1, new BoundRow(data));
                grd.Invalidate();
                grd.Select(index - 1, 0);
            }

            // The changed flag is set even when index was 0 and nothing moved.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>選択した構造を一つ下に移動するメソッドの実行可能判定</summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">実行可能判定イベント引数</param>
        private void moveDownCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as false, so moving down stays disabled unless every check below passes.
            e.CanExecute = false;

            // 構造一覧がフォーカスを持っていない時は処理なしにする
            if (!this.NameList.c1grdNameList.IsFocused) return;

            // 構造一覧のデータが存在しない場合は処理なしにする
            if (!(this.DataContext is StructureListDc)) return;

            // 選択されている構造が一番下の場合は処理なしにする
            if (this.NameList.c1grdNameList.Selection.BottomRow ==
                this.NameList.c1grdNameList.Rows.Count - 1) return;

            // Moving down is enabled only when the grid has focus, the DataContext is a
            // StructureListDc, and the selection does not end on the last row.
            e.CanExecute = true;
        }

        /// <summary>選択した構造を一つ下に移動するメソッドの実行</summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">実行イベント引数</param>
        private void moveDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var grd = this.NameList.c1grdNameList;
            // The item is looked up in ItemsSource, as in the move-up handler, so the index
            // reflects its place in the data list.
            var data = grd.Rows[grd.Selection.Row].DataItem as SymbolNameDc;
            var dataList = grd.ItemsSource as System.Collections.Generic.IList<SymbolNameDc>;
            var index = dataList.IndexOf(data);

            // 現在選択している行より後ろに移動
            if (index < dataList.Count - 1)
            {
                // This mirrors the move-up handler with index + 1. For example, index 3 moves to 4
                // and row 4 is selected.
                dataList.RemoveAt(index);
                grd.Rows.RemoveAt(index);
                dataList.Insert(index + 1, data);
                grd.Rows.Insert(index + 1, new BoundRow(data));
                grd.Invalidate();
                grd.Select(index + 1, 0);
            }

            // The changed flag is set even when the item was already last and nothing moved.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        #endregion

        /// <summary>
        /// 読み込み完了時の処理
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">ルーティングイベント引数</param>
        private void Structure_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the grid first, and then the selected row is shown in the detail
            // panel.
            this.NameList.c1grdNameList.Focus();
            SetCurrentStructure();
        }

        /// <summary>
        /// コレクションの変更通知
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">コレクションの変更イベント引数</param>
        private void c1grdNameList_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset does not update the detail panel at all.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                return;
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first added row is examined. If its StructureKind is None, it takes
                // this screen's kind through OverrideDifferentValueProperty, using a SymbolNameDc
                // built with StructureKind as the source.
                var data = (e.NewItems[0] as BoundRow).DataItem as SymbolNameDc;
                if (data == null) return;

                // 構造種別が未設定のデータには画面の構造種別を設定する
                if (data.StructureKind == ComponentTypes.None) AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(new SymbolNameDc(StructureKind), data);

            }

            // 選択中の行が変更された場合は構造情報を更新する
            if (e.OldStartingIndex == NameList.c1grdNameList.SelectedIndex || e.NewStartingIndex == NameList.c1grdNameList.SelectedIndex)
            {
                // Both indices are compared with the selection, so inserting or removing at the
                // selected row refreshes the panel. For example, removing selected row 2 reports
                // OldStartingIndex 2.
                SetCurrentStructure();             
            }
        }
        #region スプリッター

        /// <summary>ドラッグ終了通知</summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">ドラッグ終了イベント引数</param>
        private void splStructure_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // The width of the grid's first column is stored under the key "ActualWidth". The
            // entry stored under Constant.GlassStructureListWidth is replaced on every drag.
            var ai = new AppearanceInfo();
            ai.OtherValues = new System.Collections.Generic.Dictionary<object, object>();
            ((System.Collections.Generic.Dictionary<object, object>)ai.OtherValues)["ActualWidth"] = this.grdStructure.ColumnDefinitions[0].ActualWidth;

            BindManager.Get(PageName.GlassStructure).Settings.AppearanceInfo[Constant.GlassStructureListWidth] = ai;
        }

        #endregion

        #region 初期化処理

        /// <summary>
        /// 履歴画面切り替え前イベント
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">履歴画面切り替えイベント引数</param>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());
            base.OnHistoryRestoring(sender, e);

            // 画面切り替え時に編集中判定が残る場合があるので、編集内容を破棄して判定も解除する
            NameList.c1grdNameList.FinishEditing(true);
            // The two detail grids discard their edits as well, not only the name list.
            WallInfo.WallMaterial.c1grdWallMaterial.FinishEditing(true);
            WallInfo.WallValue.c1grdWallValue.FinishEditing(true);

            // 一旦falseにして処理を止める
            GlassStructure.DoCheck = false;

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 履歴画面表示後イベント
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">履歴画面移動イベント引数</param>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());
            // DoCheck is turned back on here, after it was switched off in OnHistoryRestoring.
            base.OnHistoryResotored(sender, e);

            // 一旦falseにして処理を止めたのを戻す
            GlassStructure.DoCheck = true;

            logger.Info(LogUtility.GetEndLog());
        }

        #endregion

        #region PublicMethod

        /// <summary>
        /// 現在の構造を設定
        /// 構造一覧で選択されている行の構造を構造情報に表示する
        /// </summary>
        public void SetCurrentStructure()
        {
            logger.Info(LogUtility.GetStartLog());
            var grd = this.NameList.c1grdNameList;
            // If the index is out of range, for example -1 when nothing is selected, the method
            // returns and the panel keeps showing its previous data.
            if (grd.SelectedIndex < 0 || grd.SelectedIndex > grd.Rows.Count - 1)
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            var data = grd.Rows[grd.SelectedIndex].DataItem as SymbolNameDc;
            if (data == null)
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            // The same SymbolNameDc is assigned to the panel and to each of its two grids
            // separately.
            this.WallInfo.DataContext = data;
            this.WallInfo.WallMaterial.c1grdWallMaterial.DataContext = data;
            this.WallInfo.WallValue.c1grdWallValue.DataContext = data;

            logger.Info(LogUtility.GetEndLog());
        }

        #endregion
    }
}

/*
 * Shows a list of structure name rows in the NameList grid and a WallInfo detail pane for the
 * selected row. Init wires the page Loaded event, grid row changes, the splitter drag, a delayed
 * SelectionChanged action, the row paste and delete commands and the move up and down commands.
 * SetCurrentStructure points WallInfo and its two grids at the selected SymbolNameDc, and it runs
 * on load, on selection changes, on data context changes and on row changes that touch the
 * selected index. Paste, delete and move change the grid's ItemsSource and Rows at the same index
 * so the two stay aligned, and each sets WM.IsViewPageDataContextChanged.
 */
using static Belnedex.CommonEntity.Building;
using AlriDex.Common;
using AlriDex.WPF.C1;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using C1.WPF.FlexGrid;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    public partial class Structure : ContentUserControl
    {
        #region プロパティ

        #region 依存関係プロパティ

        /// <summary>
        /// Component kind this list holds, None by default. Paste compares it with the copied JSON,
        /// the unique-name call and the delete warning use it, and it fills in blank rows that are
        /// added to the grid.
        /// </summary>
        public ComponentTypes StructureKind
        {
            get { return (ComponentTypes)GetValue(StructureKindProperty); }
            set { SetValue(StructureKindProperty, value); }
        }
        public static readonly DependencyProperty StructureKindProperty =
            DependencyProperty.Register(
                "StructureKind",
                typeof(ComponentTypes), typeof(Structure),
                new PropertyMetadata(ComponentTypes.None)
        );

        #endregion

        #endregion

        #region 定数

        #endregion

        #region 変数

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Structure()
            : this(null)
        {
            //デザインモードの場合はここで終了
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // this(null) has already run the other constructor. Only in design mode does this
                // one build the XAML and call Init; at run time it does neither.
                InitializeComponent();
                Init();
                return;
            }
        }

        /// <summary>
        /// Logger named after the declaring type, used by the command handlers and the history
        /// hooks.
        /// </summary>
        ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Structure(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        #endregion

        #region イベント

        #region ページ

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            base.Init();
            var grid = NameList.c1grdNameList;

            // In design mode Init stops after base.Init, so no handlers or commands are attached.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // ページのLoadedイベントを登録
                this.Loaded -= Structure_Loaded;
                // Removing the handler before adding it means that calling Init again does not
                // attach Structure_Loaded twice.
                this.Loaded += Structure_Loaded;

                // コレクション変更のイベントハンドラを登録
                grid.Rows.CollectionChanged += c1grdNameList_Rows_CollectionChanged;

                // スプリッタドラッッグコンプリートのイベントハンドラを登録
                splStructure.DragCompleted += splStructure_DragCompleted;

                // 選択項目変更イベントハンドラを登録
                EventDefinition eventDefinition = new EventDefinition();
                eventDefinition.EventName = "SelectionChanged";
                // The action passes through EventUtility with ThrottleDueMilliseconds set to
                // Constant.WaitMilliseconds instead of being a direct handler, so selection
                // changes reach SetCurrentStructure under that delay.
                eventDefinition.ExecuteAction = ((object sender, object e) =>
                {
                    SetCurrentStructure();
                });
                eventDefinition.ThrottleDueMilliseconds = Constant.WaitMilliseconds;
                EventUtility.AddEvent(NameList.c1grdNameList, eventDefinition);

                // ユーザーコマンドを設定
                List<CommandBinding> commandBindings = new List<CommandBinding>();
                commandBindings.Add(new CommandBinding(BrarerexCommand.RowPaste, rowPasteCommandExecuted, rowPasteCommandCanExecute));
                commandBindings.Add(new CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
                // Paste and delete are bound on the grid itself. Move up and move down are bound
                // on this control below.
                grid.SetCommand(commandBindings);

                commandBindings = new List<CommandBinding>();
                commandBindings.Add(new CommandBinding(BrarerexCommand.StructureMoveUp, moveUpCommandExecuted, moveUpCommandCanExecute));
                commandBindings.Add(new CommandBinding(BrarerexCommand.StructureMoveDown, moveDownCommandExecuted, moveDownCommandCanExecute));
                this.SetCommand(commandBindings);
            }
        }

        /// <summary>
        /// ページDataContext変更イベントハンドラ
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);

            //構造体属性
            var isKeyboardFocusWithin = WallInfo.IsKeyboardFocusWithin;
            //構造体属性情報に初期表示
            SetCurrentStructure();
            //構造体属性名称が空ならフォーカスを置く
            if (isKeyboardFocusWithin && string.IsNullOrWhiteSpace(WallInfo.txtSymbol.Text))
            {
                // The symbol box gets focus, and Select(-1, 0) on both detail grids takes their
                // row selection away.
                WallInfo.txtSymbol.Focus();
                WallInfo.WallMaterial.c1grdWallMaterial.Select(-1, 0);
                WallInfo.WallValue.c1grdWallValue.Select(-1, 0);
            }
        }
        /// <summary>
        /// 行貼り付けコマンド CanExecute
        /// </summary>
        private void rowPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts disabled, and each failed check returns early. Paste is allowed only when a
            // cell is selected, copied rows exist, the copy type is one of the three symbol-name
            // types, the copy text is not blank and the clipboard still holds exactly that text.
            e.CanExecute = false;
            var sm = NameList.c1grdNameList.Selection;
            if (sm.Row < 0 || sm.Column < 0)
            {
                return;
            }
            if (BrarerexCommand.RowCopyJsonList == null || BrarerexCommand.RowCopyJsonList.Count <= 0)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType))
            {
                return;
            }
            if (BrarerexCommand.RowCopyType != "WindowRoofSymbolNameDc"
                && BrarerexCommand.RowCopyType != "GlassSymbolNameDc"
                && BrarerexCommand.RowCopyType != "SymbolNameDc")
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText))
            {
                return;
            }
            try
            {
                // Clipboard access can throw COMException when the clipboard cannot be opened.
                // That case leaves paste disabled.
                if (!Clipboard.GetText().Equals(BrarerexCommand.RowCopyText))
                {
                    return;
                }
            }
            catch (COMException)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 行貼り付けコマンド Executed
        /// </summary>
        private void rowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = NameList.c1grdNameList;
            var sm = grid.Selection;
            // For a StructureKind whose value is 3 this builds {"StructureKind":3. Only the first
            // copied row is checked, and its JSON must begin with that key.
            var searchText = "{" + string.Format("\"StructureKind\":{0}", ((int)StructureKind).ToString());
            if (!BrarerexCommand.RowCopyJsonList[0].StartsWith(searchText))
            {
                MessageBox.Show("種類が違います。貼り付けできません。", Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The row count is the larger of the copied rows and the selected span, capped at the
            // rows from TopRow to the end. Example: 2 copied rows, a 5-row selection at row 3 in a
            // 20-row grid gives max(2,5)=5, then min(5,17)=5, so rows 3 to 7 receive copies
            // 0,1,0,1,0.
            var copyRowCount = Math.Max(BrarerexCommand.RowCopyJsonList.Count, sm.RowSpan);
            copyRowCount = Math.Min(copyRowCount, grid.Rows.Count - sm.TopRow);

            // シフトチェック
            if (!PresentationUtility.CheckDataRowShift(grid, copyRowCount, 0))
            {
                return;
            }

            // ダブルクリック無視
            GlassStructure.DoCheck = false;
            Mouse.OverrideCursor = Cursors.Wait;
            var serializer = new JavaScriptSerializer();
            var rowCopyIndex = 0;
            for (int i = sm.TopRow; i < sm.TopRow + copyRowCount; i++)
            {
                // 貼り付け用データ最終行をデータ最終行以下へのコピーする場合はコピー開始行を貼り付け用データの先頭へ戻す
                if (BrarerexCommand.RowCopyJsonList.Count - 1 < rowCopyIndex)
                {
                    // After the last copied row is used, the index wraps to the first one, so a
                    // selection taller than the copy repeats it.
                    rowCopyIndex = 0;
                }
                var data = serializer.Deserialize<SymbolNameDc>(BrarerexCommand.RowCopyJsonList[rowCopyIndex++]);

                // データが存在する場合は連番処理
                if (!string.IsNullOrEmpty(data.Name))
                {
                    // Rows with a name get a new ID and a name made unique for this kind. Blank
                    // rows keep whatever was deserialized.
                    data.ID = GlassStructure.GetNewGlassStructureID();
                    data.Name = GlassStructure.GetUniqueName(this.StructureKind, data.Name);
                }

                // アイテムの挿入と最終行の削除
                ((IList)grid.ItemsSource).Insert(i, data);
                grid.Rows.Insert(i, new BoundRow(data));
                ((IList)grid.ItemsSource).RemoveAt(((IList)grid.ItemsSource).Count - 1);
                grid.Rows.RemoveAt(grid.Rows.Count - 1);

            }
            // Selects the pasted block across all columns.
            grid.Selection = new CellRange(sm.TopRow, 0, sm.TopRow + copyRowCount - 1, grid.Columns.Count - 1);
            WM.IsViewPageDataContextChanged = true;

            // ダブルクリック無視解除
            GlassStructure.DoCheck = true;
            Mouse.OverrideCursor = null;

            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// 行削除コマンド CanExecute
        /// </summary>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Delete is allowed only on an editable grid with a selected row, when neither end row
            // of the selection is read-only and the selection lies in column 0 only.
            e.CanExecute = false;
            var grid = NameList.c1grdNameList;
            var sm = grid.Selection;
            if (grid.IsReadOnly || sm.Row < 0)
            {
                return;
            }
            if (grid.Rows[sm.TopRow].IsReadOnly || grid.Rows[sm.BottomRow].IsReadOnly)
            {
                return;
            }
            if (sm.LeftColumn != 0 || sm.RightColumn != 0)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 行削除コマンド Executed
        /// </summary>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = NameList.c1grdNameList;
            var sm = grid.Selection;
            if (grid.Rows.Count <= 0)
            {
                return;
            }

            // This first pass stops the whole delete with a warning, before any confirmation, if
            // any selected row with a nonzero ID is used by a structure of any registered room.
            // Nothing is removed in that case.
            for (int i = sm.TopRow; i <= sm.BottomRow; i++)
            {
                var data = grid.Rows[i].DataItem as SymbolNameDc;
                if (data.ID != 0 && BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.StructureItemsSource.Exists(y => y.StructureID == data.ID)))
                {
                    MessageBox.Show(string.Format("室登録で使用している{0}です。削除できません。", Constant.WallTypeName(this.StructureKind)), Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            // Any answer other than No goes on to delete.
            if (MessageBox.Show("選択した行を削除します。", Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            // Rows are removed from the bottom up, so the indices of rows not yet visited do not
            // shift. Each removed row is replaced by a new ItemType instance added at the end,
            // which keeps the row count fixed. The added row raises the Add handler below, which
            // fills it in for this kind.
            for (int i = sm.BottomRow; i >= sm.TopRow; i--)
            {
                if (!grid.Rows[i].IsReadOnly)
                {
                    // 行の削除
                    ((IList)grid.ItemsSource).RemoveAt(i);
                    grid.Rows.RemoveAt(i);
                    // 最終行の追加
                    var data = Activator.CreateInstance(grid.ItemType);
                    ((IList)grid.ItemsSource).Add(data);
                    grid.Rows.Add(new BoundRow(data));
                }
            }
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// 項目上へコマンド CanExecute
        /// </summary>
        private void moveUpCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //初期化
            e.CanExecute = false;
            // The grid must hold focus itself, which Structure_Loaded gives it. The DataContext
            // must be a StructureListDc, and the top selected row must not be the first row.
            if (!this.NameList.c1grdNameList.IsFocused)
            {
                return;
            }
            if (!(this.DataContext is StructureListDc))
            {
                return;
            }
            if (this.NameList.c1grdNameList.Selection.TopRow == 0)
            {
                return;
            }

            e.CanExecute = true;
        }
        /// <summary>
        /// 項目上へコマンド Executed
        /// </summary>
        private void moveUpCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            C1FlexGrid grid = NameList.c1grdNameList;
            // Only the selection's current Row is moved, not the whole span. IndexOf finds its
            // position in the source by that item.
            SymbolNameDc dataS = grid.Rows[grid.Selection.Row].DataItem as SymbolNameDc;
            IList<SymbolNameDc> source = grid.ItemsSource as IList<SymbolNameDc>;

            int idxS = source.IndexOf(dataS);
            if (idxS > 0)
            {
                // Removing at idxS and inserting at idxS-1 swaps the row with the one above it in
                // both lists. Example: index 4 moves to 3, and the selection follows it there.
                source.RemoveAt(idxS);
                grid.Rows.RemoveAt(idxS);

                source.Insert(idxS - 1, dataS);
                grid.Rows.Insert(idxS - 1, new BoundRow(dataS));
                grid.Invalidate();
                grid.Select(idxS - 1, 0);
            }
            // The change flag is set even when nothing moved.
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// 項目下へコマンド CanExecute
        /// </summary>
        private void moveDownCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //初期化
            e.CanExecute = false;
            if (!this.NameList.c1grdNameList.IsFocused)
            {
                return;
            }
            if (!(this.DataContext is StructureListDc))
            {
                return;
            }
            // Disabled when the bottom of the selection is already the last row.
            if (this.NameList.c1grdNameList.Selection.BottomRow == this.NameList.c1grdNameList.Rows.Count - 1)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 項目下へコマンド Executed
        /// </summary>
        private void moveDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            C1FlexGrid grid = NameList.c1grdNameList;
            SymbolNameDc dataS = grid.Rows[grid.Selection.Row].DataItem as SymbolNameDc;
            IList<SymbolNameDc> source = grid.ItemsSource as IList<SymbolNameDc>;

            int idxS = source.IndexOf(dataS);
            if (idxS < source.Count - 1)
            {
                source.RemoveAt(idxS);
                grid.Rows.RemoveAt(idxS);

                // Same swap as moving up, with the row below: index 4 moves to 5 and stays
                // selected.
                source.Insert(idxS + 1, dataS);
                grid.Rows.Insert(idxS + 1, new BoundRow(dataS));
                grid.Invalidate();
                grid.Select(idxS + 1, 0);
            }
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }
        /// <summary>
        /// ページLoadedハンドラ
        /// </summary>
        private void Structure_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid gets focus on load, which the move commands' IsFocused checks require, and
            // the detail pane shows the selected row.
            NameList.c1grdNameList.Focus();
            SetCurrentStructure();
        }

        /// <summary>
        /// コレクション変更イベントハンドラ
        /// </summary>
        private void c1grdNameList_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset is ignored. For Add only the first new row is looked at.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                return;
            }
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                var data = ((BoundRow)e.NewItems[0]).DataItem as SymbolNameDc;
                if(data == null)
                {
                    return;
                }
                // 空行の初期化
                if (data.StructureKind == ComponentTypes.None)
                {
                    // A row whose kind is still None is filled from a new SymbolNameDc of this
                    // StructureKind through OverrideDifferentValueProperty.
                    ReflectionUtility.OverrideDifferentValueProperty(new SymbolNameDc(this.StructureKind), data);
                }
            }
            // Add sets NewStartingIndex and Remove sets OldStartingIndex, so any change at the
            // selected index refreshes the detail pane.
            if (e.OldStartingIndex == NameList.c1grdNameList.SelectedIndex ||
                e.NewStartingIndex == NameList.c1grdNameList.SelectedIndex)
            {
                SetCurrentStructure();
            }
        }

        /// <summary>
        /// スプリッタードラッグ完了イベントハンドラ
        /// </summary>
        private void splStructure_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The first column's width is stored under Constant.GlassStructureListWidth and
            // replaces any earlier entry.
            AppearanceInfo appearanceInfo = new AppearanceInfo();
            appearanceInfo.OtherValues = new Dictionary<object, object>();
            appearanceInfo.OtherValues["ActualWidth"] = grdStructure.ColumnDefinitions[0].ActualWidth;
            var settings = BindManager.Get("").Settings;
            settings.AppearanceInfo[Constant.GlassStructureListWidth] = appearanceInfo;
        }

        /// <summary>
        /// base runs first, then pending edits in all three grids are committed. DoCheck stays off
        /// until OnHistoryResotored turns it back on.
        /// </summary>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            logger.LogInformation(LogUtility.GetStartLog(""));

            base.OnHistoryRestoring(sender, e);

            // コントロール初期化
            NameList.c1grdNameList.FinishEditing(true);
            WallInfo.WallMaterial.c1grdWallMaterial.FinishEditing(true);
            WallInfo.WallValue.c1grdWallValue.FinishEditing(true);
            // ダブルクリック無視
            GlassStructure.DoCheck = false;

            logger.LogInformation(LogUtility.GetEndLog(""));
        }
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            logger.LogInformation(LogUtility.GetStartLog(""));

            base.OnHistoryResotored(sender, e);
            // ダブルクリック無視解除
            GlassStructure.DoCheck = true;

            logger.LogInformation(LogUtility.GetEndLog(""));
        }
        /// <summary>
        /// Returns without change when no valid row is selected or the row is not a SymbolNameDc.
        /// Otherwise the same row object becomes the DataContext of WallInfo and both of its grids,
        /// so the list and the detail pane share one instance.
        /// </summary>
        public void SetCurrentStructure()
        {
            var grid = NameList.c1grdNameList;
            if (grid.SelectedIndex < 0 || grid.SelectedIndex > grid.Rows.Count - 1)
            {
                return;
            }
            var gridRow = grid.Rows[grid.SelectedIndex].DataItem as SymbolNameDc;
            if (gridRow == null)
            {
                return;
            }

            this.WallInfo.DataContext = gridRow;
            this.WallInfo.WallMaterial.c1grdWallMaterial.DataContext = gridRow;
            this.WallInfo.WallValue.c1grdWallValue.DataContext = gridRow;

            if (!string.IsNullOrEmpty(gridRow.Name))
            {
                // Only rows with a name are logged.
                logger.LogInformation(LogUtility.GetEndLog("アクティブな構造体:{0}", gridRow.Name));
            }
        }
        #endregion

        #region 例外

        #endregion
        #endregion

        #region 関数

        #endregion
    }
}

/*
 * Page for registering indoor conditions: a C1FlexGrid lists rooms with summer and winter dry-bulb
 * temperature, relative humidity, absolute humidity and specific enthalpy, plus a remark. Init
 * builds the two-row header and the read-only rules, hooks the Loaded focus, row-added and
 * save-button handlers, and binds the row-delete command. Deleting refuses every selected row if
 * any of them has an ID that a registered room refers to, and replaces each deleted row with a
 * blank one. OnHistoryRestoring stores the grid selection, and the next SetDataContext puts it
 * back once. The save button copies editable rows with a nonzero ID into the user data and writes
 * it out.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.WPF.Behaviors;
using AlriDex.WPF.C1;
using AlriDex.WPF.Utility;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Model.Logic.Calc;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using MsgBox = System.Windows.MessageBox;
namespace Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData
{
    /// <summary>
    /// 室内条件登録ページ。
    /// </summary>
    public partial class IndoorCondition : ContentUserControl
    {
        //--------------------------------------------------------------------------------
        // 列項目列挙体
        //--------------------------------------------------------------------------------
        enum colItem
        {
            /// <summary>
            /// Column indices of the grid, 0 through 9; the casts below use them directly as column
            /// numbers, so the order must match the grid's columns. 室名 and 備考 are the first and
            /// last, which the delete command uses to detect a full-row selection.
            /// </summary>
            室名,
            夏期_乾球温度,
            夏期_相対湿度,
            夏期_絶対湿度,
            夏期_比エンタルピー,
            冬期_乾球温度,
            冬期_相対湿度,
            冬期_絶対湿度,
            冬期_比エンタルピー,
            備考
        }

        // 復元用選択状態
        private CellRange? lstSelection = null;

        //--------------------------------------------------------------------------------
        // ログ等の初期化
        //--------------------------------------------------------------------------------
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        //--------------------------------------------------------------------------------
        // 基本的なメソッドとイベントの補足
        //--------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="IndoorCondition" /> class.
        /// </summary>
        public IndoorCondition() : this(null)
        {
            // デザイナ表示時のみ初期化する
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Only in the designer does this constructor build the visual tree and run Init;
                // at run time it does neither.
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IndoorCondition" /> class.
        /// </summary>
        /// <param name="appWindowManager">The application window manager.</param>
        public IndoorCondition(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }



        /// <summary>
        /// 初期化処理を実行します。
        /// </summary>
        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            base.Init();

            initGrid();

            // 初期化時のみにフォーカスを当てる
            Loaded -= IndoorCondition_Loaded;
            // Removing before adding keeps a single Loaded subscription if Init runs more than
            // once, so focus is set once per load.
            Loaded += IndoorCondition_Loaded;

            // ①新規物件「室内条件」に追加した行に対して、仮IDを設定する（ID指定する行は「室名」を記入する毎）
            c1grdIndoorCondition.Rows.CollectionChanged += c1grdIndoorCondition_Rows_CollectionChanged;

            // ユーザーデータ保存ボタン押下
            btnSaveUserData.Click += btnSaveUserData_Click;

            // The row-delete command is attached through PresentationUtility.SetCommand to the
            // grid, and both handlers read the grid's current selection.
            List<CommandBinding> commandBindigs = new List<CommandBinding>();
            // 行削除
            commandBindigs.Add(new CommandBinding(BrarerexCommand.RowDelete
                , rowDeleteCommandExecuted
                , rowDeleteCommandCanExecute));

            PresentationUtility.SetCommand(this.c1grdIndoorCondition, commandBindigs);

            logger.Info(LogUtility.GetEndLog());
        }



        private void initGrid()
        {
            var grid = c1grdIndoorCondition;
            grid.Columns.Frozen = 1; // 先頭列（室名）を固定

            var columnHeaders = grid.ColumnHeaders;
            // The header rows are rebuilt from scratch: row 0 carries the season labels, so 夏期 and
            // 冬期 each repeat over four columns, and row 1 carries the quantity and unit.
            columnHeaders.Rows.Clear();
            columnHeaders.Rows.DefaultSize = grid.MaxRowHeight;

            // 列項目名設定
            columnHeaders.Rows.Add(new Row());
            columnHeaders.Rows[0].Height = columnHeaders.Rows[0].ActualHeight; // Fitが効かないため実値で設定する
            columnHeaders[0, (int)colItem.室名] = "室名";
            columnHeaders[0, (int)colItem.夏期_乾球温度] = "夏期";
            columnHeaders[0, (int)colItem.夏期_相対湿度] = "夏期";
            columnHeaders[0, (int)colItem.夏期_絶対湿度] = "夏期";
            columnHeaders[0, (int)colItem.夏期_比エンタルピー] = "夏期";
            columnHeaders[0, (int)colItem.冬期_乾球温度] = "冬期";
            columnHeaders[0, (int)colItem.冬期_相対湿度] = "冬期";
            columnHeaders[0, (int)colItem.冬期_絶対湿度] = "冬期";
            columnHeaders[0, (int)colItem.冬期_比エンタルピー] = "冬期";
            columnHeaders[0, (int)colItem.備考] = "備考";

            columnHeaders.Rows.Add(new Row());
            columnHeaders.Rows[1].Height = columnHeaders.Rows[1].ActualHeight * 2.3; // ３段組に収める
            columnHeaders[1, (int)colItem.室名] = "室名";
            columnHeaders[1, (int)colItem.夏期_乾球温度] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
            columnHeaders[1, (int)colItem.夏期_相対湿度] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
            columnHeaders[1, (int)colItem.夏期_絶対湿度] = "絶対湿度" + Environment.NewLine + "[kg/kg(DA)]";
            columnHeaders[1, (int)colItem.夏期_比エンタルピー] = "比エンタル" + Environment.NewLine + "ピー" + Environment.NewLine + "[kJ/kg(DA)]";
            columnHeaders[1, (int)colItem.冬期_乾球温度] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
            columnHeaders[1, (int)colItem.冬期_相対湿度] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
            columnHeaders[1, (int)colItem.冬期_絶対湿度] = "絶対湿度" + Environment.NewLine + "[kg/kg(DA)]";
            columnHeaders[1, (int)colItem.冬期_比エンタルピー] = "比エンタル" + Environment.NewLine + "ピー" + Environment.NewLine + "[kJ/kg(DA)]";
            columnHeaders[1, (int)colItem.備考] = "備考";

            // The helper shows row numbers, registers the 室名 column as the key column bound to
            // Name, and takes two callbacks that decide read-only state per row and per cell.
            new C1FlexGridEx(grid)
            {
                IsDispRowNumber = true
                , KeyCols = { { (int)colItem.室名, nameof(IndoorConditionDc.Name) } }
                ,
                IsReadOnlyRow = (int row, int col) =>
                {
                    // A row counts as read-only only when its item is an IndoorConditionDc with
                    // IsReadOnly set; any other item leaves it editable.
                    var r = grid.Rows[row].DataItem as IndoorConditionDc;
                    if (r != null && r.IsReadOnly)
                        return true;
                    return false;
                }
                ,
                IsReadOnlyCell = (int row, int col) =>
                {
                    // 空白行 → 読取り専用
                    if (((grid.Rows[row].DataItem as IndoorConditionDc).Name ?? "") == "")
                        return true;

                    // Otherwise every cell of a row whose Name is null or empty reports read-only.
                    return false;
                }
            }.Initialize();
        }

        /// <summary>
        /// データコンテキストを設定します。
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            logger.Info(LogUtility.GetStartLog());

            base.SetDataContext(binder);

            // Applies the selection captured by OnHistoryRestoring after the base has rebound the
            // data; for example, rows 3–5 selected before leaving the page are selected again on
            // return.
            if (lstSelection != null)
            {
                c1grdIndoorCondition.Selection = (CellRange)lstSelection;
            }

            // 選択状態の復元を一度だけさせる
            lstSelection = null;

            logger.Info(LogUtility.GetEndLog());
        }

        // 行削除
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Deletion is allowed only when the grid is editable, a cell is selected, neither the
            // first nor the last selected row is read-only, and the selection spans every column
            // from 室名 to 備考, meaning whole rows.
            e.CanExecute = false;

            // グリッド取得
            C1FlexGrid grid = c1grdIndoorCondition;

            // 選択セル取得
            CellRange cell = grid.Selection;

            // 読み取り専用時は終了
            if (grid.IsReadOnly || cell.Row < 0) return;

            // 行が読取り専用時は終了
            if (grid.Rows[cell.TopRow].IsReadOnly || grid.Rows[cell.BottomRow].IsReadOnly) return;

            // 全列を選択していない場合は終了
            if (cell.LeftColumn != (int)colItem.室名 || cell.RightColumn != (int)colItem.備考) return;

            e.CanExecute = true;
        }

        // 行削除
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // グリッド取得
            C1FlexGrid grid = c1grdIndoorCondition;

            // 選択セル取得
            CellRange cell = grid.Selection;

            if (grid.Rows.Count <= 0) return;

            // First pass: if any selected row's ID is used as IndoorConditionRoomID by a
            // registered room, a warning is shown and nothing at all is deleted, before any
            // confirmation is asked. Rows with ID 0 are not checked.
            for (int r = cell.TopRow; r <= cell.BottomRow; r++)
            {
                var data = grid.Rows[r].DataItem as IndoorConditionDc;
                if (data.ID != 0)
                {
                    // The lookup runs against the room registration page's item source held by BM.
                    if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.IndoorConditionRoomID == data.ID))
                    {
                        MsgBox.Show("室登録で使用していますので、削除できません。"
                                , Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }

            // 確認メッセージ
            if (MsgBox.Show("選択した行を削除します。", Constant.AppTitle
                            , MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) return;

            // 行削除
            for (int r = cell.BottomRow; r >= cell.TopRow; r--)
            {
                // Rows are walked bottom-up so removing row r does not shift the rows still to be
                // visited above it. Each removed row gets a new blank item appended at the end, so
                // the count stays constant: with 10 rows and rows 2–4 selected, rows 4, 3 and 2
                // are removed and blank rows appear as rows 7–9. Read-only rows in the range stay
                // in place.
                if (!grid.Rows[r].IsReadOnly)
                {
                    // 削除
                    grid.ItemsSource.RemoveAt(r);
                    grid.Rows.RemoveAt(r);

                    // 追加

                    object newObj = Activator.CreateInstance(grid.ItemType);
                    // The source list and the grid's Rows are updated separately, each getting the
                    // same new item; adding the BoundRow raises the Rows Add event handled below.
                    grid.ItemsSource.Add(newObj);
                    grid.Rows.Add(new BoundRow(newObj));
                }
            }


            // Tells the window manager that the page data changed.
            WM.IsViewPageDataContextChanged = true;

            // イベント処理の委譲の設定
            e.Handled = true;

            logger.Info(ReflectionUtility.GetCurrentMethodName());
        }

        private void IndoorCondition_Loaded(object sender, RoutedEventArgs e)
        {
            // 初期化時のみにフォーカスを当てる
            c1grdIndoorCondition.Focus();
        }

        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());

            base.OnHistoryRestoring(sender, e);

            // Any in-progress cell edit is ended before the selection is saved into lstSelection
            // for the next SetDataContext.
            c1grdIndoorCondition.FinishEditing(true);
            lstSelection = c1grdIndoorCondition.Selection;

            logger.Info(LogUtility.GetEndLog());
        }

        //①新規物件「室内条件」に追加した行に対して、仮IDを設定する（ID指定する行は「室名」を記入する毎）
        private void c1grdIndoorCondition_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled, and only the first new item is examined; rows whose
            // data item is not an IndoorConditionDc are ignored.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var entity = ((BoundRow)e.NewItems[0]).DataItem as IndoorConditionDc;
                if (entity == null) return;

                if (entity.ID != 0)
                {
                    entity.ID = IndoorConditionDc.NewID();
                    entity.IsReadOnly = false;
                }
            }
        }

        //② ユーザーデータ保存ボタン押下
        private void btnSaveUserData_Click(object sender, RoutedEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());

            // Without an IndoorData data context the click does nothing beyond logging.
            var dc = DataContext as IndoorData;
            if (dc == null)
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            // メッセージ表示
            var dispMsg = "追加した行をユーザーデータに登録します。" + Environment.NewLine
                        + "新規物件で使用可能になります。";
            // 行追加確認メッセージ
            if (MsgBox.Show(dispMsg, Constant.AppTitle
                            , MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            //DataContextのデータをユーザーデータに登録処理
            BM.UserData.IndoorConditions = new List<Belnedex.Brarerex.AcLoad6.Model.Entity.IndoorCondition>();

            // The user data list is replaced rather than appended to, so afterwards it holds only
            // the rows that are editable and have a nonzero ID.
            var ite = dc.IndoorConditionItemsSource.Where(x => x.IsReadOnly == false && x.ID != 0);
            foreach (var dcItem in ite)
            {
                var item = ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.IndoorCondition>(dcItem, true);
                BM.UserData.IndoorConditions.Add(item);
            }

            BM.SaveUserData();

            // 登録完了メッセージ
            MsgBox.Show("登録が完了しました。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            logger.Info(LogUtility.GetEndLog());
        }
    }


}

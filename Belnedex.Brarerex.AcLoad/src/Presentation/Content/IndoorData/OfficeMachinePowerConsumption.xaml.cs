/*
 * A grid tab for editing office-machine power-consumption rows (OfficeMachinePowerConsumptionDc),
 * with name, consumption and remarks columns under a single header row. Init builds the grid and
 * wires the focus, row-added, save-button and row-delete handlers. Deletion is blocked for any row
 * whose ID a registered room holds as OtherLoadRoomID, and each deleted row is replaced by a blank
 * one at the end. The selection taken in OnHistoryRestoring is reapplied once by the next
 * SetDataContext through lstSelection. Saving overwrites the user-data list with the editable rows
 * that have a nonzero ID.
 */
using log4net;
using log4net.Core;
using C1.WPF.FlexGrid;

using AlriDex.Common;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData
{
    /// <summary>
    /// OA機器容量タブ
    /// </summary>
    public partial class OfficeMachinePowerConsumption : ContentUserControl
    {

        //列項目
        private enum colItem
        {
            /// <summary>
            /// These names give the column indices 0 to 2, which the header captions, the frozen
            /// count and the delete range check depend on.
            /// </summary>
            室名, 消費電力, 備考
        }


        /// <summary>
        /// Filled by OnHistoryRestoring and cleared once SetDataContext has reapplied it; null
        /// means no pending restore.
        /// </summary>
        private CellRange? lstSelection = null;

        //ログ出力
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);
        #region コンストラクタ
        /// <summary>
        /// OA機器容量クラスの新しいインスタンスを初期化します
        /// </summary>
        public OfficeMachinePowerConsumption() : this(null)
        {
            // デザイナでエラーを回避する
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // InitializeComponent and Init run here only under the designer; at run time this
                // constructor only chains to the base with a null manager.
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// OA機器容量クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="appWindowManager">ウインドウ管理クラスのインスタンス</param>
        public OfficeMachinePowerConsumption(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }
        #endregion

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            base.Init();

            // C1FlexGrid初期化
            initGrid();

            // Unsubscribing first ensures the Loaded handler is attached only once if Init is
            // repeated.
            this.Loaded -= OfficeMachinePowerConsumption_Loaded;
            this.Loaded += OfficeMachinePowerConsumption_Loaded;

            this.c1grdOfficeMachinePowerConsumption.Rows.CollectionChanged += c1grdOfficeMachinePowerConsumption_Rows_CollectionChanged;
            btnSaveUserData.Click += btnSaveUserData_Click;

            // 行削除コマンドの設定
            List<CommandBinding> bindings = new List<CommandBinding>();
            bindings.Add(new CommandBinding(
                BrarerexCommand.RowDelete, this.rowDeleteCommandExecuted, this.rowDeleteCommandCanExecute));
            // The delete command works only while rowDeleteCommandCanExecute allows it.
            PresentationUtility.SetCommand(this.c1grdOfficeMachinePowerConsumption, bindings);
            logger.Info(LogUtility.GetEndLog());
        }

        #region 初期化処理

        /// <summary>
        /// グリッド用初期化
        /// </summary>
        private void initGrid()
        {
            C1FlexGrid grid = this.c1grdOfficeMachinePowerConsumption;

            // 固定列は室名
            grid.Columns.Frozen = (int)colItem.室名 + 1;

            GridPanel columnHeaders = grid.ColumnHeaders;

            #region ヘッダ行
            columnHeaders.Rows.Clear();

            columnHeaders.Rows.DefaultSize = grid.MaxRowHeight;
            columnHeaders.Rows.Add(new Row());
            // Twice the actual height leaves room for the two-line consumption caption.
            columnHeaders.Rows[0].Height = columnHeaders.Rows[0].ActualHeight * 2;

            columnHeaders[0, (int)colItem.室名] = "室名";
            columnHeaders[0, (int)colItem.消費電力] = "消費電力" + System.Environment.NewLine + "[W/m²]";
            columnHeaders[0, (int)colItem.備考] = "備考";
            #endregion

            C1FlexGridEx gridEx = new C1FlexGridEx(grid);

            gridEx.IsDispRowNumber = true;

            // Ties column 0 to the Name property of each row item.
            gridEx.KeyCols.Add((int)colItem.室名, "Name");

            // 読み取り専用行の判定
            gridEx.IsReadOnlyRow = (row, col) =>
            {
                // A row whose item is of another type is not treated as read-only, because the
                // null check returns false.
                OfficeMachinePowerConsumptionDc itemRow = grid.Rows[row].DataItem as OfficeMachinePowerConsumptionDc;
                return itemRow != null && itemRow.IsReadOnly;
            };

            // 室名が空の行は編集不可
            gridEx.IsReadOnlyCell = (row, col) =>
            {
                // Null and empty names are treated alike, making every cell of that row read-only,
                // the name cell included.
                string str = (grid.Rows[row].DataItem as OfficeMachinePowerConsumptionDc).Name ?? "";
                if (str == "")
                {
                    return true;
                }
                return false;
            };
            // Called after all options and delegates are in place.
            gridEx.Initialize();
        }
        #endregion

        #region データのデータ設定
        /// <summary>
        /// データの設定
        /// </summary>
        /// <param name="binder">画面クラスにバインドするデータを格納したデータクラスのインスタンス</param>
        public override void SetDataContext(BindManager binder)
        {
            logger.Info(LogUtility.GetStartLog());

            base.SetDataContext(binder);

            // Restored only once; clearing the field afterwards stops later data refreshes from
            // resetting the selection.
            if (this.lstSelection != null) this.c1grdOfficeMachinePowerConsumption.Selection = (CellRange)this.lstSelection;
            this.lstSelection = null;

            logger.Info(LogUtility.GetEndLog());
        }
        #endregion

        /// <summary>
        /// Rowを削除するコマンド
        /// </summary>
        #region rowDeleteCommand

        #region CanExecute
        /// <summary>
        /// Rowを削除するコマンドCanExecute
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // readonly
            e.CanExecute = false;

            C1FlexGrid grid = this.c1grdOfficeMachinePowerConsumption;
            CellRange cr = grid.Selection;
            // Row below 0 means there is no selection.
            if (grid.IsReadOnly || cr.Row < 0) return;
            // Only the top and bottom rows of the selection are tested; read-only rows in between
            // are skipped during deletion.
            if (grid.Rows[cr.TopRow].IsReadOnly || grid.Rows[cr.BottomRow].IsReadOnly) return;
            // Whole rows only: the selection must run from column 0 to column 2 (備考).
            if (cr.LeftColumn != (int)colItem.室名 ||
                cr.RightColumn != (int)colItem.備考) return;
            e.CanExecute = true;
        }
        #endregion

        #region Executed
        /// <summary>
        /// Rowを削除するコマンドExecuted
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            C1FlexGrid grid = this.c1grdOfficeMachinePowerConsumption;
            CellRange cr = grid.Selection;

            //最後にデータがあるか
            if (grid.Rows.Count <= 0) return;

            // 室データチェック
            for (int r = cr.TopRow; r <= cr.BottomRow; r++)
            {
                // Any selected row with a nonzero ID that a room uses as OtherLoadRoomID stops the
                // whole deletion before the user is asked to confirm.
                OfficeMachinePowerConsumptionDc data = grid.Rows[r].DataItem as OfficeMachinePowerConsumptionDc;
                if (data.ID != 0)
                {
                    if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(
                        x => x.OtherLoadRoomID == data.ID))
                    {
                        MessageBox.Show("室登録で使用していますので、削除できません。",
                            Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }

            MessageBoxResult result = MessageBox.Show("選択した行を削除します。",
                Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // Only No cancels; Yes proceeds.
            if (result == MessageBoxResult.No) return;

            // Deleting from the last selected row upward keeps earlier indices valid.
            for (int r = cr.BottomRow; r >= cr.TopRow; r--)
            {
                if (grid.Rows[r].IsReadOnly == false)
                {
                    ((IList)grid.ItemsSource).RemoveAt(r);
                    // The item and the grid row are removed at the same index r, and then a new
                    // ItemType instance is added to both. The row count therefore stays the same,
                    // for example two deletions add two blank rows at the bottom.
                    grid.Rows.RemoveAt(r);

                    // 新規行をAdd
                    object newRow1 = Activator.CreateInstance(grid.ItemType);
                    ((IList)grid.ItemsSource).Add(newRow1);
                    grid.Rows.Add(new BoundRow(newRow1));
                }
            }

            // Flags the page data as modified.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            logger.InfoFormat(AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1));
        }
        #endregion
        #endregion

        /// <summary>
        /// Loadedイベント
        /// </summary>
        /// <param name="sender">イベントを発した対象インスタンス</param>
        /// <param name="e">イベントオブジェクト</param>
        private void OfficeMachinePowerConsumption_Loaded(object sender, RoutedEventArgs e)
        {
            // グリッドにフォーカスをあてる
            this.c1grdOfficeMachinePowerConsumption.Focus();
        }

        /// <summary>
        /// 履歴より戻るまたは進むボタン押下時に発生するイベント
        /// </summary>
        /// <param name="sender">イベントを発した対象インスタンス</param>
        /// <param name="e">イベントオブジェクト</param>
        #region OnHistoryRestoring
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());

            base.OnHistoryRestoring(sender, e);

            // Closes any active cell edit before the selection is saved.
            this.c1grdOfficeMachinePowerConsumption.FinishEditing(true);
            this.lstSelection = this.c1grdOfficeMachinePowerConsumption.Selection;

            logger.Info(LogUtility.GetEndLog());
        }
        #endregion

        #region Rows_CollectionChanged

        /// <summary>
        /// 行が追加されたら★ユーザーデータを取らない★
        /// </summary>
        /// <param name="sender">イベントを発した対象インスタンス</param>
        /// <param name="e">イベントオブジェクト</param>
        private void c1grdOfficeMachinePowerConsumption_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // 行が追加
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first added row is inspected. A nonzero ID marks a row that came from
                // existing data; it gets a new ID from NewID and becomes editable, so it does not
                // duplicate its source's ID.
                OfficeMachinePowerConsumptionDc rowForAdded = ((BoundRow)e.NewItems[0]).DataItem as OfficeMachinePowerConsumptionDc;
                if (rowForAdded == null) return;

                if (rowForAdded.ID != 0) // 最後の行に追加し、コピーされてるのでID!=0
                {
                    rowForAdded.ID = OfficeMachinePowerConsumptionDc.NewID();
                    rowForAdded.IsReadOnly = false;
                }
            }
        }
        #endregion


        private void btnSaveUserData_Click(object sender, RoutedEventArgs e)
        {
            // Format template for the closing log on the success path; the early returns use
            // GetEndLog instead.
            string templateMName = AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1) + " {0}";
            logger.Info(LogUtility.GetStartLog());

            IndoorData indoorData = this.DataContext as IndoorData;
            // Without an IndoorData context the handler exits without saving.
            if (indoorData == null)
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            MessageBoxResult result = MessageBox.Show("追加した行をユーザーデータに登録します。" + Environment.NewLine + "新規物件で使用可能になります。",
                    Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.No)
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            // The stored list is replaced rather than extended, so rows saved earlier that fail
            // the filter below are lost, and an empty list is saved when no row qualifies.
            BM.UserData.OfficeMachinePowerConsumptions = new List<Belnedex.Brarerex.AcLoad6.Model.Entity.OfficeMachinePowerConsumption>();
            foreach (var val in indoorData.OfficeMachinePowerConsumptionItemsSource.Where(x => x.IsReadOnly == false && x.ID != 0))
            {
                // Each row that is editable and has a nonzero ID is converted to the entity type
                // through CopyInstance.
                BM.UserData.OfficeMachinePowerConsumptions.Add(AlriDex.Common.ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.OfficeMachinePowerConsumption>(val, true));
            }
            // Writes the user data only after the whole list is built, then confirms to the user.
            BM.SaveUserData();
            MessageBox.Show("登録が完了しました。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            logger.InfoFormat(templateMName, "終了");
        }
    }
}

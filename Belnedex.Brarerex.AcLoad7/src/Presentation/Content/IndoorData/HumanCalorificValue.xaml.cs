/*
 * Shows a grid of per-room human heat gain rows (room name, occupant density, occupants, latent
 * and sensible heat per person, remarks), and lets the user delete rows and save editable rows as
 * user data. Init builds the column header and wires the Loaded focus, row-addition handling, the
 * save button and the RowDelete command. OnHistoryRestoring ends any cell edit and stores the
 * selection in lstSelection, and SetDataContext applies that stored selection once and then clears
 * it, so the selection survives a history restore. A deletion first checks every selected row
 * against room registrations, then swaps each removed row for a blank one, so the row count does
 * not change.
 */
using System;
using System.Linq;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData
{
    /// <summary>
    /// 人体発熱量
    /// <item>
    /// 室名、人員密度、人員、潜熱LH、顕熱SH、備考
    /// </item>
    /// </summary>
    public partial class HumanCalorificValue : ContentUserControl
    {
        /// <summary>
        /// The enum values serve as column indexes for the header text and for the delete-range
        /// check, so their order must match the grid's column order.
        /// </summary>
        private enum colItem
        {
            室名,
            人員密度,
            人員,
            潜熱LH,
            顕熱SH,
            備考,
        }

        /// <summary>
        /// Outside design mode this constructor neither calls InitializeComponent nor Init.
        /// </summary>
        public HumanCalorificValue() : this(null)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// The logger is named after the declaring type, found by reflection on the running member.
        /// </summary>
        private AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        public HumanCalorificValue(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {

        }

        public override void Init()
        {
            base.Init();

            initGrid();
            // Removing each handler before adding it means a repeated Init call does not register
            // the handler twice.
            this.Loaded -= HumanCalorificValue_Loaded;
            this.Loaded += HumanCalorificValue_Loaded;
            // 行の追加検知処理
            c1grdHumanCalorificValue.Rows.CollectionChanged -= c1grdHumanCalorificValue_Rows_CollectionChanged;
            c1grdHumanCalorificValue.Rows.CollectionChanged += c1grdHumanCalorificValue_Rows_CollectionChanged;
            //ユーザーデータ登録
            btnSaveUserData.Click -= BtnSaveUserData_Click;
            btnSaveUserData.Click += BtnSaveUserData_Click;

            // 行削除ボタンをグリッドに設定
            System.Collections.Generic.List<System.Windows.Input.CommandBinding> cbindlst = new System.Collections.Generic.List<System.Windows.Input.CommandBinding>();
            // CanExecute decides whether RowDelete is enabled, and Executed performs the deletion.
            cbindlst.Add(new System.Windows.Input.CommandBinding(Belnedex.Brarerex.AcLoad7.Common.BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
            PresentationUtility.SetCommand(c1grdHumanCalorificValue, cbindlst);
        }

        /// <summary>
        /// グリッドの初期化
        /// </summary>
        private void initGrid()
        {
            var grid = c1grdHumanCalorificValue;
            // Keeps the room name column in view during horizontal scrolling.
            grid.Columns.Frozen = 1;

            // 列タイトルを作成する
            var hd = grid.ColumnHeaders;
            hd.Rows.Clear();
            // The header gets exactly one row, and its height is doubled so that a title and its
            // unit fit on two lines.
            hd.Rows.DefaultSize = grid.MaxRowHeight;
            /*** 列タイトルウインドの行 ***/
            hd.Rows.Add(new C1.WPF.FlexGrid.Row());
            hd.Rows[0].Height = hd.Rows[0].ActualHeight * 2;

            hd[0, (int)colItem.室名] = "室名";
            hd[0, (int)colItem.人員密度] = $"人員密度{Environment.NewLine}[人/m\xB2]";
            hd[0, (int)colItem.人員] = $"人員{Environment.NewLine}[人/室]";
            hd[0, (int)colItem.潜熱LH] = $"潜熱LH{Environment.NewLine}[W/人]";
            hd[0, (int)colItem.顕熱SH] = $"顕熱SH{Environment.NewLine}[W/人]";
            hd[0, (int)colItem.備考] = "備考";

            // A row is read-only when its item's IsReadOnly flag is set. Every cell of a row
            // reports read-only while that row's Name is null or empty.
            new C1FlexGridEx(grid)
            {
                IsDispRowNumber = true,     // 行番号を表示
                KeyCols = { { 0, "Name" }}, // キーとなる列を指定
                IsReadOnlyRow = (row, col) =>
                {
                    var rowitem = grid.Rows[row].DataItem as HumanCalorificValueDc;
                    return rowitem != null && rowitem.IsReadOnly;
                },
                IsReadOnlyCell = (row, col) => {
                    var rowitem = grid.Rows[row].DataItem as HumanCalorificValueDc;
                    if ((rowitem.Name??"") == "")
                    {
                        return true;
                    }
                    return false;
                },
            }.Initialize();
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);

            //　コンテキストが変わった直後に、グリッドの行が選択状態にする
            if (lstSelection != null)
            {
                // This reapplies the range saved in OnHistoryRestoring once the restored data is
                // bound.
                c1grdHumanCalorificValue.Selection = lstSelection.Value;
            }
            // Clearing the field stops a stale range from being reapplied on a later context
            // change.
            lstSelection = null;
        }
        #region 行削除ハンドラ
        /// <summary>
        /// 行削除ボタンのコマンドのCanExecuteRoutedEventハンドラです。
        /// </summary>
        /// <param name="target">イベント発生対象</param>
        /// <param name="e">イベントデータ</param>
        private void rowDeleteCommandCanExecute(object target, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The command starts disabled, so each early return leaves it disabled.
            e.CanExecute = false;
            var grid = this.c1grdHumanCalorificValue;
            var rng = grid.Selection;
            // 選択されていない場合
            // もしくは、オブジェクトが読み取り専用になっていて、編集不能な場合は処理しない
            if (grid.IsReadOnly || rng.Row < 0)
            {
                return;
            }
            // コントロールもしくは行の行単位で読み取り専用になていている場合は処理しない
            if (grid.Rows[rng.TopRow].IsReadOnly || grid.Rows[rng.BottomRow].IsReadOnly)
            {
                return;
            }
            // 選択範囲が適正か確認
            if (rng.LeftColumn != 0 || rng.RightColumn != (int)colItem.備考)
            {
                // 列選択されていない場合
                return;
            }
            // The command is enabled only when the selection spans column 0 through 備考 (index 5),
            // meaning whole rows. For example, rows 2–4 across columns 0–5 qualify, but rows 2–4
            // across columns 1–5 do not.
            e.CanExecute = true;
        }
        /// <summary>
        /// 行削除ボタンのコマンドのExecutedRoutedEventハンドラです。
        /// </summary>
        /// <param name="target">イベント発生対象</param>
        /// <param name="e">イベントデータ</param>
        private void rowDeleteCommandExecuted(object target, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var grid = this.c1grdHumanCalorificValue;
            var rng = grid.Selection;
            // An empty grid returns without a prompt.
            if (grid.Rows.Count <= 0) return;
            
            // This first pass checks every selected row before anything is removed. If any row
            // with a nonzero ID is referenced by a room's HumanLoadRoomID, the whole deletion
            // stops with a warning, so nothing is partly deleted.
            for(int row=rng.TopRow; row<=rng.BottomRow; row++)
            {
                var drd = grid.Rows[row].DataItem as HumanCalorificValueDc;
                if ((drd.ID != 0))
                {
                    //室IDの抽出し、使用中かの判定を行う
                    if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.HumanLoadRoomID == drd.ID) == true)
                    {
                        System.Windows.MessageBox.Show("室登録で使用していますので、削除できません。", Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle,
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);                            
                        return;
                    }
                }
            }

            // Answering No at the confirmation leaves all rows untouched.
            if (System.Windows.MessageBox.Show("選択した行を削除します。",
                Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle,
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.No)
            {
                return;
            }
                // The loop walks from the bottom up so that removing a row does not shift the
                // indexes of rows still to be visited. Read-only rows are skipped.
                for (int row = rng.BottomRow; row >= rng.TopRow; row--)
            {
                if (!grid.Rows[row].IsReadOnly)
                {
                    ((System.Collections.IList)grid.ItemsSource).RemoveAt(row);
                    // The same index is removed from both ItemsSource and Rows, which relies on
                    // the two staying aligned.
                    grid.Rows.RemoveAt(row);

                    // A blank item of the grid's ItemType is appended to both the source and the
                    // rows. For example, deleting 2 of 20 rows still leaves 20 rows, with two
                    // blank rows at the end. The appended BoundRow also raises the row-addition
                    // handler.
                    object data = Activator.CreateInstance(grid.ItemType);
                    ((System.Collections.IList)grid.ItemsSource).Add(data);
                    grid.Rows.Add(new C1.WPF.FlexGrid.BoundRow(data));
                }
            }
                             
            // Marks the page data as changed.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.LogInformation($"{AlriDex.Common.ReflectionUtility.GetCurrentMethodName()}");
        }
        #endregion

        /// <summary>
        /// ロードされたときイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HumanCalorificValue_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // ロードされた直後、フォーカスを指定したオブジェクトに移動
            // 「Loaded」イベントから呼ばないとうまく動作しないので注意。
            c1grdHumanCalorificValue.Focus();
        }

        // 編集履歴が戻ったタイミングの処理
        System.Nullable<C1.WPF.FlexGrid.CellRange> lstSelection;
        /// <summary>
        /// Any pending cell edit is ended before the history is restored, and the current selection
        /// is saved for SetDataContext.
        /// </summary>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryRestoring(sender, e);
            //　履歴が戻ったときに編集中のセルの編集を終了させる処理
            c1grdHumanCalorificValue.FinishEditing(true);
            lstSelection = c1grdHumanCalorificValue.Selection;
        }

        private void c1grdHumanCalorificValue_Rows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Only the first added item is inspected, and items that are not
                // HumanCalorificValueDc are ignored.
                var newItem = ((C1.WPF.FlexGrid.BoundRow)e.NewItems[0]).DataItem as HumanCalorificValueDc;
                if (newItem == null) return;

                // A row whose ID is nonzero gets a fresh ID from NewID and is made editable. A row
                // with ID 0 is left as it is.
                if (newItem.ID != 0)
                {
                    // Idに0が入らないようにする処理
                    newItem.ID = HumanCalorificValueDc.NewID();
                    newItem.IsReadOnly = false;
                }
            }
        }

        private void BtnSaveUserData_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The method does nothing unless the DataContext is an IndoorData.
            var envitem = this.DataContext as IndoorData;
            if (envitem == null)
            {
                return;
            }

            // Answering No at the confirmation cancels the save.
            if (System.Windows.MessageBox.Show($"追加した行をユーザーデータに登録します。{Environment.NewLine}新規物件で使用可能になります。",
                Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle,
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.No)
            {
                return;
            }
            // 対象の用途データに対し、登録を行う
            BM.UserData.HumanCalorificValues = new System.Collections.Generic.List<Belnedex.Brarerex.AcLoad7.Model.Entity.HumanCalorificValue>();
            // 今回の物件にて、「編集不可ではない」かつ「一時用途ではない」項目を登録する
            var lst = envitem.HumanCalorificValueItemsSource.Where(x => ((!x.IsReadOnly) && (x.ID != 0))).ToList();
            // The user-data list is replaced rather than merged. It receives only rows that are
            // not read-only and have a nonzero ID, each converted to the entity type, and then
            // SaveUserData persists the list.
            foreach (var item in lst)
            {
                //ディープコピーを実施
                BM.UserData.HumanCalorificValues.Add(AlriDex.Common.ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad7.Model.Entity.HumanCalorificValue>(item));
            }

            // ユーザーデータ登録
            BM.SaveUserData();

            System.Windows.MessageBox.Show("登録が完了しました。",
                            Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle,
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);

            logger.LogInformation(AlriDex.Common.LogUtility.GetEndLog($"[登録]ユーザーデータ"));
        }
    }
}

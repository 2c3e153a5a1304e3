/*
 * A grid tab for editing non-air-conditioned adjacent-room rows (NonAirconRoomDc), with a two-row
 * header and summer and winter column groups. Init builds the grid and wires the Loaded focus,
 * row-added, save-button and row-delete handlers. Deletion is refused when any room's structure
 * items point at a selected row's ID. Each deleted row is replaced by a blank row appended at the
 * end. The selection is captured in OnHistoryRestoring and put back once by the next
 * SetDataContext, through lstSelection. The save button replaces the user-data list with the
 * editable rows that have a nonzero ID.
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
    /// 非空調隣室温度タブ
    /// </summary>
    public partial class NonAirconNextRoomTemp : ContentUserControl
    {


        //列項目
        private enum colItem
        {
            /// <summary>
            /// The order of these names gives the column indices, 0 to 5, used by the headers, the
            /// frozen count and the delete range check, so reordering them moves all of those.
            /// </summary>
            非空調室名, 夏期_内外温度差式, 夏期_参考内外温度差, 冬期_内外温度差式, 冬期_参考内外温度差, 備考
        }


        /// <summary>
        /// Holds the selection taken in OnHistoryRestoring until SetDataContext reapplies it; null
        /// means there is nothing to restore.
        /// </summary>
        private CellRange? lstSelection = null;

        //ログ出力
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);
        #region コンストラクタ
        /// <summary>
        /// 非空調隣室温度クラスの新しいインスタンスを初期化します
        /// </summary>
        public NonAirconNextRoomTemp() : this(null)
        {
            // デザイナでエラーを回避する
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Only in design mode does this constructor build the XAML and run Init itself;
                // otherwise it only calls the base constructor with a null manager.
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// 非空調隣室温度クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="appWindowManager">ウインドウ管理クラスのインスタンス</param>
        public NonAirconNextRoomTemp(AppWindowManager appWindowManager = null) : base(appWindowManager)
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

            // Removing before adding keeps a single Loaded handler even if Init runs more than
            // once.
            this.Loaded -= NonAirconNextRoomTemp_Loaded;
            this.Loaded += NonAirconNextRoomTemp_Loaded;

            this.c1grdNonAirconNextRoomTemp.Rows.CollectionChanged += c1grdNonAirconNextRoomTemp_Rows_CollectionChanged;
            btnSaveUserData.Click += btnSaveUserData_Click;

            // 行削除コマンドの設定
            List<CommandBinding> bindings = new List<CommandBinding>();
            bindings.Add(new CommandBinding(
                BrarerexCommand.RowDelete, this.rowDeleteCommandExecuted, this.rowDeleteCommandCanExecute));
            // CanExecute is evaluated before Executed, so rowDeleteCommandExecuted runs only when
            // rowDeleteCommandCanExecute has allowed it.
            PresentationUtility.SetCommand(this.c1grdNonAirconNextRoomTemp, bindings);
            logger.Info(LogUtility.GetEndLog());
        }

        #region 初期化処理

        /// <summary>
        /// グリッド用初期化
        /// </summary>
        private void initGrid()
        {
            C1FlexGrid grid = this.c1grdNonAirconNextRoomTemp;

            // 固定列は室名
            grid.Columns.Frozen = (int)colItem.非空調室名 + 1;

            GridPanel columnHeaders = grid.ColumnHeaders;

            #region ヘッダ行
            columnHeaders.Rows.Clear();

            columnHeaders.Rows.DefaultSize = grid.MaxRowHeight;
            columnHeaders.Rows.Add(new Row());
            // The row height is fixed at the size the new row actually received from DefaultSize.
            columnHeaders.Rows[0].Height = columnHeaders.Rows[0].ActualHeight;

            columnHeaders[0, (int)colItem.非空調室名] = "非空調室名";
            // Both summer columns get the same top caption and both winter columns another,
            // forming the upper level of a two-level heading; name and remarks repeat the same
            // text in row 1.
            columnHeaders[0, (int)colItem.夏期_内外温度差式] = "夏期";
            columnHeaders[0, (int)colItem.夏期_参考内外温度差] = "夏期";
            columnHeaders[0, (int)colItem.冬期_内外温度差式] = "冬期";
            columnHeaders[0, (int)colItem.冬期_参考内外温度差] = "冬期";
            columnHeaders[0, (int)colItem.備考] = "備考";
            #endregion

            #region 伸縮行

            columnHeaders.Rows.Add(new Row());
            // The row is three times taller to fit the three-line caption that getTempTitle
            // produces.
            columnHeaders.Rows[1].Height = columnHeaders.Rows[1].ActualHeight * 3;

            columnHeaders[1, (int)colItem.非空調室名] = "非空調室名";
            columnHeaders[1, (int)colItem.夏期_内外温度差式] = "内外温度差式";
            // Summer uses to=35 and ti=26, and winter below uses to=2 and ti=22; these values
            // appear only in the caption text.
            columnHeaders[1, (int)colItem.夏期_参考内外温度差] = getTempTitle(35,26);
            columnHeaders[1, (int)colItem.冬期_内外温度差式] = "内外温度差式";
            columnHeaders[1, (int)colItem.冬期_参考内外温度差] = getTempTitle(2, 22);
            columnHeaders[1, (int)colItem.備考] = "備考";
            #endregion

            C1FlexGridEx gridEx = new C1FlexGridEx(grid);

            gridEx.IsDispRowNumber = true;

            // Maps column 0 to the Name property of the row item.
            gridEx.KeyCols.Add((int)colItem.非空調室名, "Name");

            // 読み取り専用行の判定
            gridEx.IsReadOnlyRow = (row, col) =>
            {
                // A row whose item is not a NonAirconRoomDc counts as editable, because null
                // yields false.
                NonAirconRoomDc itemRow = grid.Rows[row].DataItem as NonAirconRoomDc;
                return itemRow != null && itemRow.IsReadOnly;
            };

            // 室名が空の行は編集不可
            gridEx.IsReadOnlyCell = (row, col) =>
            {
                // A null Name is treated like an empty one, and the check applies to every column
                // of the row, the name column included.
                string str = (grid.Rows[row].DataItem as NonAirconRoomDc).Name ?? "";
                if (str == "")
                {
                    return true;
                }
                return false;
            };
            // Initialize is called last, after all settings and delegates above are assigned.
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

            // The saved selection is applied once and then cleared, so later calls keep whatever
            // is selected at that time.
            if (this.lstSelection != null) this.c1grdNonAirconNextRoomTemp.Selection = (CellRange)this.lstSelection;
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

            C1FlexGrid grid = this.c1grdNonAirconNextRoomTemp;
            CellRange cr = grid.Selection;
            // A negative row means nothing is selected.
            if (grid.IsReadOnly || cr.Row < 0) return;
            // Only the first and last selected rows are tested here; read-only rows between them
            // are skipped later by the delete loop.
            if (grid.Rows[cr.TopRow].IsReadOnly || grid.Rows[cr.BottomRow].IsReadOnly) return;
            // The selection must span exactly column 0 to column 5 (備考), meaning whole rows.
            if (cr.LeftColumn != (int)colItem.非空調室名 ||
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
            C1FlexGrid grid = this.c1grdNonAirconNextRoomTemp;
            CellRange cr = grid.Selection;

            //最後にデータがあるか
            if (grid.Rows.Count <= 0) return;

            // 室データチェック
            for (int r = cr.TopRow; r <= cr.BottomRow; r++)
            {
                // Rows with ID 0 are not checked. A single selected row referenced by any room's
                // structure item cancels the whole deletion before the confirmation dialog is
                // shown.
                NonAirconRoomDc data = grid.Rows[r].DataItem as NonAirconRoomDc;
                if (data.ID != 0)
                {
                    if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(
                        x => x.StructureItemsSource.Exists(y => y.NonAirconNextRoomID == data.ID)))
                    {
                        MessageBox.Show("室登録で使用していますので、削除できません。",
                            Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }

            MessageBoxResult result = MessageBox.Show("選択した行を削除します。",
                Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // The dialog offers only Yes and No, so anything other than No continues.
            if (result == MessageBoxResult.No) return;

            // Going from bottom to top keeps the indices of rows not yet visited valid; for rows 2
            // to 4 the order is 4, 3, 2.
            for (int r = cr.BottomRow; r >= cr.TopRow; r--)
            {
                // Read-only rows inside the selection are left in place.
                if (grid.Rows[r].IsReadOnly == false)
                {
                    ((IList)grid.ItemsSource).RemoveAt(r);
                    // The same index is removed from ItemsSource and from Rows, which relies on
                    // row r matching item r. A fresh ItemType instance is then appended to both,
                    // so deleting three rows leaves the count unchanged, with three blank rows at
                    // the end.
                    grid.Rows.RemoveAt(r);

                    // 新規行をAdd
                    object newRow1 = Activator.CreateInstance(grid.ItemType);
                    ((IList)grid.ItemsSource).Add(newRow1);
                    grid.Rows.Add(new BoundRow(newRow1));
                }
            }

            // Marks the page data as changed for the window manager.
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
        private void NonAirconNextRoomTemp_Loaded(object sender, RoutedEventArgs e)
        {
            // グリッドにフォーカスをあてる
            this.c1grdNonAirconNextRoomTemp.Focus();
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

            // Ends any cell edit in progress before the selection is read.
            this.c1grdNonAirconNextRoomTemp.FinishEditing(true);
            // Read back by the next SetDataContext.
            this.lstSelection = this.c1grdNonAirconNextRoomTemp.Selection;

            logger.Info(LogUtility.GetEndLog());
        }
        #endregion

        #region Rows_CollectionChanged

        /// <summary>
        /// 行が追加されたら★ユーザーデータを取らない★
        /// </summary>
        /// <param name="sender">イベントを発した対象インスタンス</param>
        /// <param name="e">イベントオブジェクト</param>
        private void c1grdNonAirconNextRoomTemp_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // 行が追加
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first item in NewItems is examined.
                NonAirconRoomDc rowForAdded = ((BoundRow)e.NewItems[0]).DataItem as NonAirconRoomDc;
                if (rowForAdded == null) return;

                // A row that arrives with a nonzero ID receives a new ID from NewID and is made
                // editable, so it does not share the ID or the read-only flag of the row it came
                // from. Rows arriving with ID 0 are left as they are.
                if (rowForAdded.ID != 0) // 最後の行に追加し、コピーされてるのでID!=0
                {
                    rowForAdded.ID = NonAirconRoomDc.NewID();
                    rowForAdded.IsReadOnly = false;
                }
            }
        }
        #endregion


        /// <summary>
        /// Asks for confirmation, then rebuilds the user-data list for this table from the current
        /// rows and saves it.
        /// </summary>
        private void btnSaveUserData_Click(object sender, RoutedEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());

            // When the DataContext is not IndoorData, nothing is saved and only the end log is
            // written.
            IndoorData indoorData = this.DataContext as IndoorData;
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

            // A new list replaces the stored one entirely. If no row passes the filter below, an
            // empty list is saved.
            BM.UserData.NonAirconNextRoomTemps = new List<Belnedex.Brarerex.AcLoad6.Model.Entity.NonAirconNextRoomTemperature>();
            // Only editable rows with a nonzero ID are kept, which excludes read-only rows.
            foreach(var val in indoorData.NonAirconRoomItemsSource.Where(x => x.IsReadOnly == false && x.ID != 0))
            {
                // Each kept row is converted to the entity type by CopyInstance.
                BM.UserData.NonAirconNextRoomTemps.Add(AlriDex.Common.ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.NonAirconNextRoomTemperature>(val, true));
            }
            // The save runs only after the whole list is built.
            BM.SaveUserData();
            MessageBox.Show("登録が完了しました。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);

            logger.Info(LogUtility.GetEndLog());
        }




        /// <summary>
        /// ヘッダーの参考内外温度差に表示するタイトル取得
        /// </summary>
        /// <param name="to"></param>
        /// <param name="ti"></param>
        /// <returns></returns>
        private string getTempTitle(int to,int ti)
        {
            // For example, (35, 26) yields three lines: 参考内外温度差, then Δt [℃], then
            // (to=35、ti=26の時).
            return string.Format("参考内外温度差" + Environment.NewLine + "Δt [℃]" + Environment.NewLine + "(to={0}、ti={1}の時)", to.ToString(), ti.ToString());
        }


    }
}

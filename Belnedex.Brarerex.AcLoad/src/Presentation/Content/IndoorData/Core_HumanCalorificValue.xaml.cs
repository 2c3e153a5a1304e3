/*
 * A WPF content page shows a per-room table in a FlexGrid: occupant density, plus latent and
 * sensible heat per person. The user can delete rows from it and save the rows they added as user
 * data. Init builds the grid header and read-only rules, then hooks up the Loaded focus, the
 * row-added handler, the save button and the row delete command. OnHistoryRestoring ends any
 * in-progress edit and stores the grid selection in lstSelection; the next SetDataContext puts
 * that selection back once and clears it. The save button copies editable rows with a nonzero ID
 * into user data and persists them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Brarerex.AcLoad.Common;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using log4net;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData
{
    /// <summary>
    /// HumanCalorificValue.xaml の相互作用ロジック
    /// </summary>
    public partial class HumanCalorificValue : ContentUserControl
    {
        #region Column Enum
        /// <summary>
        /// 列
        /// </summary>
        private enum colItem
        {
            /// <summary>
            /// 室名
            /// </summary>
            室名,
            /// <summary>
            /// 人員密度
            /// </summary>
            人員密度,
            /// <summary>
            /// 潜熱LH
            /// </summary>
            潜熱LH,
            /// <summary>
            /// 顕熱SH
            /// </summary>
            顕熱SH,
            /// <summary>
            /// 備考
            /// </summary>
            備考
        }
        #endregion

        #region Field
        /// <summary>
        /// Selection captured by OnHistoryRestoring for SetDataContext to restore; null means there
        /// is nothing to restore.
        /// </summary>
        private CellRange? lstSelection;
        #endregion

        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HumanCalorificValue() : this(null)
        {
            // デザイン時にコンストラクタでエラー対策
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Only in design mode does the parameterless constructor build the visual tree and
                // call Init; outside the designer it does neither.
                InitializeComponent();
                Init();
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Frame 0 here is this class's constructor, so the logger is named after
        /// HumanCalorificValue.
        /// </summary>
        private ILog logger = LogManager.GetLogger((new System.Diagnostics.StackTrace()).GetFrame(0).GetMethod().ReflectedType);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager"></param>
        public HumanCalorificValue(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// 画面初期化
        /// </summary>
        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog(""));

            base.Init();
            initGrid();
            // Each handler is removed before it is added, so calling Init more than once still
            // leaves one subscription per event.
            this.Loaded -= this.HumanCalorificValue_Loaded;
            this.Loaded += this.HumanCalorificValue_Loaded;
            this.c1grdHumanCalorificValue.Rows.CollectionChanged -= this.c1grdHumanCalorificValue_Rows_CollectionChanged;
            this.c1grdHumanCalorificValue.Rows.CollectionChanged += this.c1grdHumanCalorificValue_Rows_CollectionChanged;
            btnSaveUserData.Click -= this.btnSaveUserData_Click;
            btnSaveUserData.Click += this.btnSaveUserData_Click;

            // The row delete command is bound on the grid itself, with rowDeleteCommandCanExecute
            // deciding whether it is enabled.
            List<CommandBinding> lstCommandBinding = new List<CommandBinding>();
            lstCommandBinding.Add(new CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
            PresentationUtility.SetCommand(this.c1grdHumanCalorificValue, lstCommandBinding);
            logger.Info(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// グリッド初期設定
        /// </summary>
        private void initGrid()
        {
            #region 固定列の設定
            var grid = this.c1grdHumanCalorificValue;
            // One frozen column keeps the room-name column in view during horizontal scrolling.
            grid.Columns.Frozen = 1;
            #endregion
            #region ヘッダを作る
            var header = grid.ColumnHeaders;
            // 初期化
            header.Rows.Clear();
            // The header is rebuilt as a single row whose height is doubled, so the two-line
            // captions (name on one line, unit on the next) fit.
            header.Rows.DefaultSize = grid.MaxRowHeight;
            header.Rows.Add(new Row());
            header.Rows[0].Height = header.Rows[0].ActualHeight * 2;
            // 文字列
            header[0, (int)colItem.室名] = "室名";
            header[0, (int)colItem.人員密度] = "人員密度" + Environment.NewLine + "[人/m²]";
            header[0, (int)colItem.潜熱LH] = "潜熱LH" + Environment.NewLine + "[W/人]";
            header[0, (int)colItem.顕熱SH] = "顕熱SH" + Environment.NewLine + "[W/人]";
            header[0, (int)colItem.備考] = "備考";
            #endregion

            new C1FlexGridEx(grid)
            {
                IsDispRowNumber = true,
                KeyCols = {
                    { (int)colItem.室名, "Name" },
                },
                // 行の入力可否(終身行はすべて入力不可)
                IsReadOnlyRow = (row, col) =>
                {
                    // A row whose item is not a HumanCalorificValueDc is treated as editable; only
                    // items flagged IsReadOnly lock the whole row.
                    HumanCalorificValueDc data = grid.Rows[row].DataItem as HumanCalorificValueDc;
                    return (data != null && data.IsReadOnly);
                },
                // セルの入力可否
                IsReadOnlyCell = (row, col) =>
                {
                    HumanCalorificValueDc data = grid.Rows[row].DataItem as HumanCalorificValueDc;
                    // Every cell in the row, the room-name cell included, is read-only while Name
                    // is null or empty.
                    string strName = data.Name ?? "";

                    if (strName == "")
                    {
                        // 室名が未入力の場合は入力不可
                        return true;
                    }
                    return false;
                }
            }.Initialize();
        }

        /// <summary>
        /// コンテキストセット
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            logger.Info(LogUtility.GetStartLog(""));

            base.SetDataContext(binder);
            // The saved selection is applied once and then cleared, so later context changes do
            // not jump back to it.
            if (lstSelection != null)
            {
                this.c1grdHumanCalorificValue.Selection = (CellRange)lstSelection;
            }
            lstSelection = null;

            logger.Info(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// 行削除コマンドの実行可否
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Starts disabled and is enabled only if every check below passes.
            e.CanExecute = false;
            var grid = this.c1grdHumanCalorificValue;
            CellRange sel = grid.Selection;

            // A negative selection row means nothing is selected.
            if (grid.IsReadOnly || sel.Row < 0)
            {
                return;
            }

            // Only the first and last selected rows are tested here; read-only rows in between are
            // skipped when the delete runs.
            if (grid.Rows[sel.TopRow].IsReadOnly || grid.Rows[sel.BottomRow].IsReadOnly)
            {
                // 編集抑止行は削除できない
                return;
            }

            // The selection must span from the room-name column to the remarks column. A selection
            // covering only the density to remarks columns, for example, leaves delete disabled.
            if (sel.LeftColumn != (int)colItem.室名 || sel.RightColumn != (int)colItem.備考)
            {
                // フルセレクトしているときのみ
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 行削除コマンドの実行
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = this.c1grdHumanCalorificValue;
            CellRange sel = grid.Selection;

            if (grid.Rows.Count <= 0)
            {
                return;
            }

            #region 使用中チェック
            // Every selected row is checked before anything is removed, so one row referenced by a
            // registered room cancels the whole delete. Rows with ID 0 skip the lookup.
            for (int ri = sel.TopRow; ri <= sel.BottomRow; ri++)
            {
                var data = grid.Rows[ri].DataItem as HumanCalorificValueDc;
                if (data.ID != 0) // 行追加だったら使用は無いのでチェックスキップ
                {
                    if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.HumanLoadRoomID == data.ID))
                    {
                        MessageBox.Show("室登録で使用していますので、削除できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }
            }
            #endregion

            if (MessageBox.Show("選択した行を削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }
            // Rows are removed from the bottom up so that removing one does not shift the indices
            // still to be visited. For a selection of rows 3 to 5, the order is 5, 4, 3.
            for (int ri = sel.BottomRow; ri >= sel.TopRow; ri--)
            {
                if (grid.Rows[ri].IsReadOnly)
                {
                    // 編集を抑止している行は削除しない
                    continue;
                }

                // 元データソースは行削除
                ((System.Collections.IList)grid.ItemsSource).RemoveAt(ri);
                // グリッド側も行削除
                grid.Rows.RemoveAt(ri);

                // 最終行はデータソースの新規行と対になるように追加する
                object newItem = Activator.CreateInstance(grid.ItemType);
                ((System.Collections.IList)grid.ItemsSource).Add(newItem);
                // A blank item of the grid's item type is appended to both the source list and the
                // grid after each removal, so the row count stays unchanged. This Add also raises
                // the Rows CollectionChanged handler.
                grid.Rows.Add(new BoundRow(newItem));
            }
            // Flags the page data as changed after the removals.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            logger.InfoFormat(ReflectionUtility.GetCurrentMethodName(1));
        }
        /// <summary>
        /// ロード完了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HumanCalorificValue_Loaded(object sender, RoutedEventArgs e)
        {
            c1grdHumanCalorificValue.Focus();
        }

        /// <summary>
        /// コンテンツ削除前イベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog(""));

            base.OnHistoryRestoring(sender, e);
            // Any in-progress cell edit is ended before the selection is captured for later
            // restoration.
            c1grdHumanCalorificValue.FinishEditing(true);

            lstSelection = this.c1grdHumanCalorificValue.Selection;
            logger.Info(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// グリッド行追加イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c1grdHumanCalorificValue_Rows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled, and only the first new item of each notification is
            // looked at.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // 後行の追加の場合のみ処理
                    HumanCalorificValueDc data = ((BoundRow)e.NewItems[0]).DataItem as HumanCalorificValueDc;
                    if (data == null)
                    {
                        return;
                    }

                    // An added row whose item already has a nonzero ID gets a fresh ID from NewID
                    // and loses its read-only flag. Items with ID 0 are left untouched.
                    if (data.ID != 0)
                    {
                        // 全部追加データで初期化
                        data.ID = HumanCalorificValueDc.NewID();

                        data.IsReadOnly = false;
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ユーザーデータ保存処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveUserData_Click(object sender, RoutedEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog(""));
            // Nothing is saved unless the page's DataContext is an IndoorData.
            IndoorData ind = this.DataContext as IndoorData;
            if (ind == null)
            {
                logger.Info(LogUtility.GetEndLog(""));
                return;
            }
            if (MessageBox.Show("追加した行をユーザーデータに登録します。" + Environment.NewLine + "新規物件で使用可能になります。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                logger.Info(LogUtility.GetEndLog(""));
                return;
            }

            // The user-data list is replaced rather than appended to, so each save keeps only the
            // rows that currently qualify.
            BM.UserData.HumanCalorificValues = new List<Belnedex.Brarerex.AcLoad6.Model.Entity.HumanCalorificValue>();
            // Read-only rows and rows whose ID is 0 are excluded. A row from the original table
            // (read-only) or a blank row with ID 0 is not saved, while an editable row with a
            // nonzero ID is.
            foreach (HumanCalorificValueDc dc in ind.HumanCalorificValueItemsSource.Where(x => !x.IsReadOnly && x.ID != 0))
            {
                BM.UserData.HumanCalorificValues.Add(ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.HumanCalorificValue>(dc, true));
            }

            // Persisted only after the whole list has been rebuilt, and the completion message
            // follows the save.
            BM.SaveUserData();
            MessageBox.Show("登録が完了しました。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            logger.Info(LogUtility.GetEndLog(""));
        }
        #endregion
    }
}

/*
 * Code-behind for a content page that edits office machine power consumption rows (room name,
 * W/m², remarks) in a FlexGrid bound to OfficeMachinePowerConsumptionDc items. Init wires up the
 * grid layout, focus on load, the row-add handler, the save button and the RowDelete command.
 * Deleting removes the selected editable rows from the bottom up and appends one blank item per
 * removed row. It refuses the whole deletion when a room registration references any selected ID.
 * The grid selection is captured on history restore and reapplied once in SetDataContext. The save
 * button replaces the user data list with copies of the editable rows that have a nonzero ID, then
 * persists it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData
{
    /// <summary>
    /// OfficeMachinePowerConsumption.xaml の相互作用ロジック
    /// </summary>
    public partial class OfficeMachinePowerConsumption : ContentUserControl
    {
        // ページ遷移前の選択位置を退避
        private CellRange? lstSelection;

        /// <summary>
        /// Only in design mode does this constructor build the component and call Init; at run time
        /// it just passes a null manager to the other constructor.
        /// </summary>
        public OfficeMachinePowerConsumption()
            : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                this.Init();
            }
        }

        /// <summary>
        /// Column indexes in grid order (0, 1, 2); the frozen count, the header captions and the
        /// whole-row check for deletion depend on this order.
        /// </summary>
        private enum colItem
        {
            室名,
            消費電力,
            備考,
        }

        /// <summary>
        /// The logger is named after the declaring type.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        public OfficeMachinePowerConsumption(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {

        }

        public override void Init()
        {
            base.Init();
            this.initGrid();

            // Removing the handler before adding it stops repeated Init calls from attaching the
            // Loaded handler twice.
            this.Loaded -= this.OfficeMachinePowerConsumption_Loaded;
            this.Loaded += this.OfficeMachinePowerConsumption_Loaded;

            // グリッド
            c1grdOfficeMachinePowerConsumption.Rows.CollectionChanged += this.c1grdOfficeMachinePowerConsumption_Rows_CollectionChanged;
            // ボタン
            btnSaveUserData.Click += this.btnSaveUserData_Click;

            // キーバインド
            var lstCmd = new List<CommandBinding>();
            // Binds RowDelete to its execute handler and its can-execute query on the grid.
            lstCmd.Add(new CommandBinding(BrarerexCommand.RowDelete,
                                          this.rowDeleteCommandExecuted, this.rowDeleteCommandCanExecute));
            PresentationUtility.SetCommand(c1grdOfficeMachinePowerConsumption, lstCmd);
        }

        /// <summary>
        /// グリッド初期化
        /// </summary>
        private void initGrid()
        {
            var grd = c1grdOfficeMachinePowerConsumption;
            // Freezes the room name column (count 1) so it stays in view while scrolling.
            grd.Columns.Frozen = (int)colItem.室名 + 1;
            var rowHeader = grd.ColumnHeaders;
            rowHeader.Rows.Clear();
            rowHeader.Rows.DefaultSize = grd.MaxRowHeight;
            rowHeader.Rows.Add(new Row());
            // Double height fits the two-line power caption.
            rowHeader.Rows[0].Height = rowHeader.Rows[0].ActualHeight * 2;

            rowHeader[0, (int)colItem.室名] = "室名";
            rowHeader[0, (int)colItem.消費電力] = "消費電力\r\n[W/m²]";
            rowHeader[0, (int)colItem.備考] = "備考";
            // Adds row numbers, maps the room name column to the Name key, and applies the
            // read-only rules below.
            new C1FlexGridEx(grd)
            {
                IsDispRowNumber = true,
                KeyCols =
                {
                    { (int)colItem.室名, nameof(Belnedex.Brarerex.AcLoad7.Model.Entity.OfficeMachinePowerConsumption.Name) },
                },
                IsReadOnlyRow = (row, col) =>
                {
                    var data = grd.Rows[row].DataItem as OfficeMachinePowerConsumptionDc;
                    // A row is read-only only when its bound item is an
                    // OfficeMachinePowerConsumptionDc whose IsReadOnly is set.
                    return data == null ? false : data.IsReadOnly;
                },
                IsReadOnlyCell = (row, col) =>
                {
                    // Every cell of a row whose Name is null or empty is read-only.
                    if (((grd.Rows[row].DataItem as OfficeMachinePowerConsumptionDc).Name ?? "") == "") return true;
                    return false;
                },
            }.Initialize();
        }

        public override void SetDataContext(BindManager binder)
        {
            // The selection saved in OnHistoryRestoring is applied once, after the base sets the
            // context, and then cleared.
            base.SetDataContext(binder);
            // ページ遷移前の選択位置は戻す
            if (lstSelection.HasValue)
            {
                c1grdOfficeMachinePowerConsumption.Selection = lstSelection.Value;
            }
            lstSelection = null;
        }

        /// <summary>
        /// 行削除コマンド実行可否クエリ
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Allowed only when the grid is editable, a row is selected, the top and bottom
            // selected rows are editable, and the selection spans exactly columns 室名 through 備考,
            // that is, whole rows. Rows in between are not checked here; the delete loop skips
            // read-only ones.
            e.CanExecute = false;
            var grd = c1grdOfficeMachinePowerConsumption;
            var lst_selection = grd.Selection;
            if (grd.IsReadOnly || lst_selection.Row < 0)
            {
                return;
            }
            if (grd.Rows[lst_selection.TopRow].IsReadOnly || grd.Rows[lst_selection.BottomRow].IsReadOnly)
            {
                return;
            }

            if (lst_selection.LeftColumn != (int)colItem.室名 || lst_selection.RightColumn != (int)colItem.備考)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 行削除コマンド実行
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grd = c1grdOfficeMachinePowerConsumption;
            var lst_selection = grd.Selection;

            // An empty grid has nothing to delete.
            if (grd.Rows.Count == 0)
            {
                return;
            }
            // 室登録で使用している行は削除を許可しない
            for (var row = lst_selection.TopRow; row <= lst_selection.BottomRow; row++)
            {
                // Rows with ID 0 skip the reference check; one referenced row in the selection
                // stops the whole deletion before the confirmation prompt.
                var data = grd.Rows[row].DataItem as OfficeMachinePowerConsumptionDc;
                if (data.ID != 0 && BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.OtherLoadRoomID == data.ID))
                {
                    MessageBox.Show("室登録で使用していますので、削除できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }


            var rslt = MessageBox.Show("選択した行を削除します。", Constant.AppTitle, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // Answering No deletes nothing.
            if (rslt == MessageBoxResult.No)
            {
                return;
            }
            // 下の行から削除
            for (int row = lst_selection.BottomRow; row >= lst_selection.TopRow; row--)
            {
                // Going bottom-up keeps the higher indexes valid while rows are removed. Each
                // removed item is replaced by a new ItemType instance appended at the end, so
                // deleting rows 2–3 of 10 still leaves 10 rows, with two blanks at the bottom.
                if (!grd.Rows[row].IsReadOnly)
                {
                    ((IList)grd.ItemsSource).RemoveAt(row);
                    // The grid row is removed by hand, alongside the item, to keep rows and items
                    // in step.
                    grd.Rows.RemoveAt(row);

                    var newItem = Activator.CreateInstance(grd.ItemType);
                    ((IList)grd.ItemsSource).Add(newItem);
                    // Adding this row raises the Rows Add event, which the collection-changed
                    // handler below receives.
                    grd.Rows.Add(new BoundRow(newItem));
                }
            }
            // Marks the page data as changed.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
        }

        private void OfficeMachinePowerConsumption_Loaded(object sender, RoutedEventArgs e)
        {
            c1grdOfficeMachinePowerConsumption.Focus();
        }

        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            logger.LogInformation(LogUtility.GetStartLog());
            base.OnHistoryRestoring(sender, e);
            // Ends any active edit before the selection is captured for SetDataContext to restore.
            c1grdOfficeMachinePowerConsumption.FinishEditing(true);
            lstSelection = c1grdOfficeMachinePowerConsumption.Selection;

            logger.LogInformation(LogUtility.GetEndLog());
        }

        private void c1grdOfficeMachinePowerConsumption_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the first added row is inspected. An added item with a nonzero ID gets a fresh
            // ID from NewID and is made editable; items with ID 0 are left as they are.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var row = (BoundRow)e.NewItems[0];
                var data = row.DataItem as OfficeMachinePowerConsumptionDc;
                if (data == null)
                {
                    return;
                }
                if (data.ID != 0)
                {
                    ((OfficeMachinePowerConsumptionDc)data).ID = OfficeMachinePowerConsumptionDc.NewID();
                    ((OfficeMachinePowerConsumptionDc)data).IsReadOnly = false;
                }
            }
        }
        private void btnSaveUserData_Click(object sender, RoutedEventArgs e)
        {
            string message = $"{ReflectionUtility.GetCurrentMethodName()} {{0}}";
            logger.LogInformation(LogUtility.GetStartLog());

            // Without an IndoorData context there is nothing to save.
            var indoorData = this.DataContext as IndoorData;
            if (indoorData == null)
            {
                logger.LogInformation(LogUtility.GetEndLog());
                return;
            }

            var rslt = MessageBox.Show("追加した行をユーザーデータに登録します。\r\n新規物件で使用可能になります。", Constant.AppTitle, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (rslt == MessageBoxResult.No)
            {
                logger.LogInformation(LogUtility.GetEndLog());
                return;
            }

            // The user data list is rebuilt from scratch, so rows saved earlier that are no longer
            // in the grid are dropped.
            BM.UserData.OfficeMachinePowerConsumptions = new List<Belnedex.Brarerex.AcLoad7.Model.Entity.OfficeMachinePowerConsumption>();
            // Read-only rows and rows with ID 0 are excluded from user data.
            foreach (var rec in indoorData.OfficeMachinePowerConsumptionItemsSource.Where(x => x.IsReadOnly == false && x.ID != 0))
            {
                BM.UserData.OfficeMachinePowerConsumptions.Add(ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad7.Model.Entity.OfficeMachinePowerConsumption>(rec, true));
            }

            // Writes the rebuilt user data out.
            BM.SaveUserData();

            MessageBox.Show(@"登録が完了しました。", Constant.AppTitle, System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
            // The end log is written through the format string built at the start, with 終了 filled
            // in.
            logger.LogInformation(message, "終了");
        }
    }
}

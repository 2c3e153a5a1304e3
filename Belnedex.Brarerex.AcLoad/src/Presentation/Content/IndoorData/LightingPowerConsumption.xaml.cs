/*
 * Edits the grid of lighting power consumption per room type. Init lays out the grid headers and
 * read-only rules and wires up the load, row-add, save-button and row-delete handlers. Deleting
 * rows is refused while any selected row is used by a room. Each deleted row is replaced by a
 * blank item, so the number of rows stays the same. The selection is saved in OnHistoryRestoring
 * and applied again once in SetDataContext. The save button copies the editable, numbered rows
 * into user data and saves it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using log4net;
using System.Reflection;
using AlriDex.Common;

using Belnedex.Brarerex.AcLoad.Common;
using System.Collections.Specialized;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.WPF;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData
{
    /// <summary>
    /// LightingPowerConsumption.xaml の相互作用ロジック
    /// </summary>
    public partial class LightingPowerConsumption : ContentUserControl
    {
        /// <summary>
        /// DataGridの列名
        /// </summary>
        private enum colItem
        {
            /// <summary>
            /// The order of the members is the column index. It is used for the headers and for the
            /// full-row check in rowDeleteCommandCanExecute, where 備考 must be the right-most
            /// selected column.
            /// </summary>
            室名,
            設計照度,
            蛍光灯下面開放形消費電力,
            蛍光灯ルーバー有消費電力,
            蛍光灯アクリルカバー有消費電力,
            LED下面開放形消費電力,
            LEDルーバー有消費電力,
            備考
        }

        /// <summary>
        /// Set in OnHistoryRestoring and used, then cleared, in the next SetDataContext call.
        /// </summary>
        private CellRange? lstSelection;

        /// <summary>
        /// The parameterless constructor calls the other constructor with a null manager and runs
        /// the setup only in a designer.
        /// </summary>
        public LightingPowerConsumption() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                this.Init();
                return;
            }
        }

        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        public LightingPowerConsumption(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog());
            base.Init();

            this.initGrid();

            // Removing the handler before adding it keeps a repeated Init call from attaching
            // Loaded twice.
            this.Loaded -= LightingPowerConsumption_Loaded;
            this.Loaded += LightingPowerConsumption_Loaded;
            //行を増やす場合、IDを加算させる
            c1grdLightingPowerConsumption.Rows.CollectionChanged += this.c1grdLightingPowerConsumption_Rows_CollectionChanged;
            btnSaveUserData.Click += this.btnSaveUserData_Click;
            //Commandタイプの入力に対してコマンドを登録する
            List<CommandBinding> lcb = new List<CommandBinding>();
            // The RowDelete command on the grid is handled by the two methods below: one decides
            // whether it can run and the other performs it.
            lcb.Add(new CommandBinding(BrarerexCommand.RowDelete, this.rowDeleteCommandExecuted, this.rowDeleteCommandCanExecute));
            PresentationUtility.SetCommand(c1grdLightingPowerConsumption, lcb);

            logger.Info(LogUtility.GetEndLog(""));
        }

        private void initGrid()
        {
            var grd = c1grdLightingPowerConsumption;

            // Freezing one column keeps the room-name column in view while scrolling sideways.
            grd.Columns.Frozen = 1;
            //1段ヘッダ
            var colHeader = grd.ColumnHeaders;
            colHeader.Rows.Clear();
            colHeader.Rows.DefaultSize = grd.MaxRowHeight;
            // The header becomes a single row, which the next step makes three default rows tall
            // to fit the multi-line headings.
            colHeader.Rows.Add(new Row());

            //行のサイズ
            colHeader.Rows[0].Height = colHeader.Rows[0].ActualHeight * 3;

            colHeader[0, (int)colItem.室名] = "室名";
            colHeader[0, (int)colItem.設計照度] = "設計照度" + Environment.NewLine + "[lx]";
            colHeader[0, (int)colItem.蛍光灯下面開放形消費電力] = "蛍光灯" + Environment.NewLine + "下面開放形" + Environment.NewLine + "消費電力" + Environment.NewLine + "[W/m²]";
            colHeader[0, (int)colItem.蛍光灯ルーバー有消費電力] = "蛍光灯" + Environment.NewLine + "ルーバー有" + Environment.NewLine + "消費電力" + Environment.NewLine + "[W/m²]";
            colHeader[0, (int)colItem.蛍光灯アクリルカバー有消費電力] = "蛍光灯" + Environment.NewLine + "アクリルカバー有" + Environment.NewLine + "消費電力" + Environment.NewLine + "[W/m²]";
            colHeader[0, (int)colItem.LED下面開放形消費電力] = "LED" + Environment.NewLine + "下面開放形" + Environment.NewLine + "消費電力" + Environment.NewLine + "[W/m²]";
            colHeader[0, (int)colItem.LEDルーバー有消費電力] = "LED" + Environment.NewLine + "ルーバー有" + Environment.NewLine + "消費電力" + Environment.NewLine + "[W/m²]";
            colHeader[0, (int)colItem.備考] = "備考";

            // A row is read-only when its item's IsReadOnly is true. Any cell whose row has a null
            // or empty Name is also reported read-only. Column 0 is registered as the key column
            // and bound to Name.
            new C1FlexGridEx(grd)
            {
                IsDispRowNumber = true,
                KeyCols = { { 0, nameof(LightingPowerConsumptionDc.Name) } },
                IsReadOnlyRow = (row, col) => (grd.Rows[row].DataItem as LightingPowerConsumptionDc)?.IsReadOnly == true,
                IsReadOnlyCell = (row, col) =>
                {
                    var name = (grd.Rows[row].DataItem as LightingPowerConsumptionDc).Name ?? "";
                    return name == "";
                }
            }.Initialize();
        }

        public override void SetDataContext(BindManager binder)
        {
            logger.Info(LogUtility.GetStartLog());
            base.SetDataContext(binder);
            // The selection saved in OnHistoryRestoring is applied after the base rebinds. It is
            // then cleared so that it is applied only once.
            if (this.lstSelection != null)
            {
                c1grdLightingPowerConsumption.Selection = this.lstSelection.Value;
            }
            this.lstSelection = null;
            logger.Info(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// 行を削除するコマンドの実行可否を判定する
        /// </summary>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Stays false unless every check below passes.
            e.CanExecute = false;
            var tar = c1grdLightingPowerConsumption;
            var selection = tar.Selection;

            if (tar.IsReadOnly || selection.Row < 0) { return; }
            // Only the first and last selected rows are checked here. Read-only rows between them
            // are skipped one by one when the command runs.
            if (tar.Rows[selection.TopRow].IsReadOnly || tar.Rows[selection.BottomRow].IsReadOnly) { return; }

            //全列選択の時のみ、行削除可能
            if (selection.LeftColumn != 0 || selection.RightColumn != (int)colItem.備考)
            {
                return;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// 選択した行を削除する
        /// </summary>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var tar = c1grdLightingPowerConsumption;
            var selection = tar.Selection;
            if (tar.Rows.Count <= 0) { return; }

            // The first pass checks every selected row before asking the user. If any row with a
            // non-zero ID is used as LightingLoadRoomID by a registered room, nothing is deleted.
            // Rows with ID 0 are not checked.
            for (var i = selection.TopRow; i <= selection.BottomRow; i++)
            {
                //参照されているかチェック
                var targetData = tar.Rows[i].DataItem as LightingPowerConsumptionDc;
                if (targetData.ID != 0)
                {
                    if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.LightingLoadRoomID == targetData.ID))
                    {
                        MessageBox.Show("室登録で使用していますので、削除できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }


            // Choosing No leaves the data unchanged.
            if (MessageBox.Show("選択した行を削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }
            for (var i = selection.BottomRow; i >= selection.TopRow; i--) //下から処理しないと1行ずつずれるため下から（上から処理すると合わない）
            {
                // Read-only rows inside the selection are kept.
                if (!tar.Rows[i].IsReadOnly)
                {
                    //データを削除
                    (tar.ItemsSource as System.Collections.IList).RemoveAt(i);
                    //行を削除
                    tar.Rows.RemoveAt(i);

                    //新規行を追加：for文の途中でもかまわない
                    var newItem = Activator.CreateInstance(tar.ItemType);
                    (tar.ItemsSource as System.Collections.IList).Add(newItem);
                    // Each removed row is replaced by a new ItemType instance added at the end, so
                    // the row count stays fixed. For a selection of rows 2 to 4, row 4 is removed
                    // and a new row appended, then row 3, then row 2; the rows still to be handled
                    // keep their indices. Adding the BoundRow also raises Rows.CollectionChanged
                    // for the new item.
                    tar.Rows.Add(new BoundRow(newItem));
                }
            }
            // The page merges this flag into the document's changed flag when the user leaves it.
            this.WM.IsViewPageDataContextChanged = true;
            //行削除要求はここで処理
            e.Handled = true;
            logger.InfoFormat(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        /// Loadハンドラ
        /// </summary>
        private void LightingPowerConsumption_Loaded(object sender, RoutedEventArgs e)
        {
            this.c1grdLightingPowerConsumption.Focus();
        }

        /// <summary>
        /// 前回選択されていた行列を取得しておく
        /// </summary>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());
            base.OnHistoryRestoring(sender, e);
            // Any cell edit in progress is ended before the selection is saved.
            this.c1grdLightingPowerConsumption.FinishEditing(true);
            this.lstSelection = this.c1grdLightingPowerConsumption.Selection;
            logger.Info(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// Only Add actions are handled, and only the first new item. An item that already has a
        /// non-zero ID gets a fresh ID from LightingPowerConsumptionDc.NewID and is made editable.
        /// Items with ID 0 are left alone.
        /// </summary>
        private void c1grdLightingPowerConsumption_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var objData = ((BoundRow)e.NewItems[0]).DataItem as LightingPowerConsumptionDc;
                if (objData == null) { return; }
                if (objData.ID != 0)
                {
                    objData.ID = LightingPowerConsumptionDc.NewID();
                    objData.IsReadOnly = false;
                }
            }
        }

        /// <summary>
        /// Replaces the whole user lighting list rather than adding to it. Only rows that are not
        /// read-only and have a non-zero ID are kept, so blank rows and read-only rows are not
        /// saved.
        /// </summary>
        private void btnSaveUserData_Click(object sender, RoutedEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());
            var data = this.DataContext as IndoorData;
            if (data == null)
            {
                logger.Info(LogUtility.GetEndLog(""));
                return;
            }
            if (MessageBox.Show("追加した行をユーザーデータに登録します。" + Environment.NewLine + "新規物件で使用可能になります。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                logger.Info(LogUtility.GetEndLog(""));
                return;
            }

            BM.UserData.LightingPowerConsumptions = new List<Belnedex.Brarerex.AcLoad6.Model.Entity.LightingPowerConsumption>();
            foreach(var addData in data.LightingPowerConsumptionItemsSource.Where(x => x.IsReadOnly == false && x.ID != 0))
            {
                // Each grid row is copied into a new instance of the entity type before it is
                // stored.
                BM.UserData.LightingPowerConsumptions.Add(ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.LightingPowerConsumption>(addData, true));
            }
            BM.SaveUserData();
            MessageBox.Show("登録が完了しました。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            logger.Info(LogUtility.GetEndLog(""));
        }
    }
}

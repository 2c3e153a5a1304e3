/*
 * Builds and drives an outdoor-condition tab page with two C1 FlexGrids. Init formats both grids:
 * the first has four summer/winter columns whose wind-direction columns show DirectionTypes names,
 * and the second has six time columns by five rows (DB, X, RH, H, WB). Cells lock whenever
 * txtOutdoorCondition is read-only. The page keeps previewSelectedItem and previewViewMode as a
 * snapshot, refreshed after the main window loads, after a file loads and around navigation, and
 * OnHistoryResotored writes that snapshot back into BM.PageData. The edit, register and delete
 * handlers change BM.UserData, call BM.SaveUserData, then make the same change in the BM.PageData
 * lists so the combo box and grids match without a reload. setBtnEnable maps each ControlState to
 * an enable pattern for the three buttons, and setDesignDistrictPage unlocks district controls on
 * the DesignConditionPage.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData;
using static Belnedex.Brarerex.AcLoad7.Presentation.PresentationUtility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
	/// <summary>
	/// OutdoorConditionTabPage.xaml の相互作用ロジック
	/// </summary>
	public partial class OutdoorConditionTabPage : ContentUserControl
	{
        /// <summary>logger</summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// 外部環境条件のグリッドの列インデックス
        /// </summary>
        private enum c1grdColItem {  SummerDBMaxOfDay = 0, SummerMostWindDirection, WinterDBMaxOfDay, WinterMostWindDirection }

        /// <summary>
        /// 外部環境条件－時刻別のグリッドの列インデックス
        /// </summary>
        private enum c1grdByTymeColItem {  At09 = 0, At12, At14, At16, Winter, WinterNight }

        /// <summary>
        /// 外部環境条件－時刻別のグリッドの行インデックス
        /// </summary>
        private enum c1grdByTymeRowItem {  DB = 0, X, RH, H, WB }

        #region プロパティー
        /// <summary>
        /// プレビューモード
        /// </summary>
        private ControlState previewViewMode;
        /// <summary>
        /// プレビュー選択項目
        /// </summary>
        private OutdoorCondition previewSelectedItem;

        #endregion

        #region コンストコレクター

        /// <summary>
        /// コンストラクター
        /// </summary>
        public OutdoorConditionTabPage()
            : this(null)
        {
            //Design時のみ動作させたい記述
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                //コンポーネント初期化。
                this.InitializeComponent();

                // 画面初期化
                this.Init();
            }
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public OutdoorConditionTabPage(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }
        #endregion

        #region Override メソッド
        /// <summary>
        /// ページコンテンツ初期化
        /// </summary>
        public override void Init()
        {
            //Design時には動作させない。
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // The parameterless constructor calls Init in design mode right after
                // InitializeComponent; returning here means the grid headers and event hooks below
                // are only set up at run time.
                return;
            }

            base.Init();

            //外部環境条件のグリッドヘッダーを作成
            makeHeaderOutdoorCondition();

            //外部環境条件－時刻別のグリッドヘッダーを作成
            makeHeaderOutdoorConditionByTime();

            //イベント処理追加
            WM.MainWindow.Loaded -= mainWindow_Loaded;
            // Together with the removal just above, this leaves exactly one subscription, so
            // calling Init again does not make mainWindow_Loaded run twice per event.
            WM.MainWindow.Loaded += mainWindow_Loaded;
            // The same remove-then-add pattern, so FileLoaded is attached once even if Init runs
            // more than once.
            BM.OnFileLoaded -= this.FileLoaded;
            BM.OnFileLoaded += this.FileLoaded;
        }

        /// <summary>
        /// Intで事前に作成したBindDataを各コントロールにセットする
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            // Only forwards to the base class; this page adds no binding of its own here.
            base.SetDataContext(binder);
        }
        #endregion

        #region private メソッド

        /// <summary>
        /// 外部環境条件のグリッドヘッダーを作成
        /// </summary>
        private void makeHeaderOutdoorCondition()
        {
            //選択行の背景色非表示
            c1gridOutdoorCondition.RowHeaderSelectedBackground = null;

            //グリッドヘッダーの行を追加
            GridPanel gh = c1gridOutdoorCondition.ColumnHeaders;
            int row;
            int col;
            // Row index 2 is written below, so the header panel needs three rows: the one it
            // starts with plus the two added here.
            gh.Rows.Add(new Row());
            gh.Rows.Add(new Row());

            //列ヘッダー
            //1行目の列ヘッダー文字列を作成
            row = 0;
            col = 0;
            // Row 0 holds the season, laid out in c1grdColItem order: columns 0–1 summer, columns
            // 2–3 winter.
            gh[row, col++] = "夏期";
            gh[row, col++] = "夏期";
            gh[row, col++] = "冬期";
            gh[row, col++] = "冬期";
            //2行目の列ヘッダー文字列を作成
            row = 1;
            col = 0;
            // The line break puts the 日最高 qualifier under the temperature label in column 0.
            gh[row, col++] = "乾球温度[℃]" + Environment.NewLine + "日最高";
            gh[row, col++] = "最多風向";
            gh[row, col++] = "乾球温度[℃]";
            gh[row, col++] = "最多風向";
            //3行目の列ヘッダー文字列を作成
            row = 2;
            col = 0;
            // Row 2 repeats row 1 word for word, so each column shows the same text in its two
            // lower header rows.
            gh[row, col++] = "乾球温度[℃]" + Environment.NewLine + "日最高";
            gh[row, col++] = "最多風向";
            gh[row, col++] = "乾球温度[℃]";
            gh[row, col++] = "最多風向";

            //「最多風向」列の内容を文字列で表示
            var dict = new Dictionary<DirectionTypes, string>();
            // Maps every DirectionTypes member except なし and 表面積最大 to its own member name, so a
            // stored enum value is shown as that name and the two skipped values get no label.
            foreach (DirectionTypes value in Enum.GetValues(typeof(DirectionTypes)))
            {
                //「該当方位なし」と「表面積最大」の場合は、コンボボックスから外す
                if (value == DirectionTypes.なし || value == DirectionTypes.表面積最大) continue;
                dict[value] = Enum.GetName(typeof(DirectionTypes), value);
            }
            //符帳
            c1gridOutdoorCondition.Columns[(int)c1grdColItem.SummerMostWindDirection].ValueConverter = new ColumnValueConverter(dict);
            // The summer column on the line above and this winter column each get a converter over
            // the same map, so both seasons offer the same directions.
            c1gridOutdoorCondition.Columns[(int)c1grdColItem.WinterMostWindDirection].ValueConverter = new ColumnValueConverter(dict);

            //グリッドの行の編集設定
            var c1gitem = new C1FlexGridEx(c1gridOutdoorCondition);
            // Evaluated per cell, but the result depends only on txtOutdoorCondition.IsReadOnly,
            // so every cell of this grid locks and unlocks together with the name box, whatever
            // the row or column.
            c1gitem.IsReadOnlyCell = (rowIndex, colIndex) =>
            {
                var item = c1gridOutdoorCondition.Rows[rowIndex].DataItem;
                if (this.txtOutdoorCondition.IsReadOnly)
                {
                    return true;
                }
                return false;
            };
            c1gitem.Initialize();
        }

        /// <summary>
        /// 外部環境条件－時刻別のグリッドヘッダーを作成
        /// </summary>
        private void makeHeaderOutdoorConditionByTime()
        {
            //選択行の背景色非表示
            c1grdOutdoorConditionByTime.RowHeaderSelectedBackground = null;

            //列ヘッダーに表示する文字列を作成
            GridPanel gh = c1grdOutdoorConditionByTime.ColumnHeaders;
            int row;
            int col;

            //グリッドヘッダーの行を追加
            gh.Rows.Add(new Row());
            //列ヘッダー
            //1行目の列ヘッダー文字列を作成
            row = 0;
            // Six columns in c1grdByTymeColItem order: four summer times, then two winter columns.
            col = 0;
            gh[row, col++] = "夏期";
            gh[row, col++] = "夏期";
            gh[row, col++] = "夏期";
            gh[row, col++] = "夏期";
            gh[row, col++] = "冬期";
            gh[row, col++] = "冬期";
            //2行目の列ヘッダー文字列を作成
            row = 1;
            col = 0;
            gh[row, col++] = "9時";
            gh[row, col++] = "12時";
            gh[row, col++] = "14時";
            gh[row, col++] = "16時";
            gh[row, col++] = "9時";
            // The last column is labelled as night temperature rather than a clock time, matching
            // the WinterNight member.
            gh[row, col++] = "夜間温度";

            //行ヘッダーを修正
            GridPanel rgp = c1grdOutdoorConditionByTime.RowHeaders;
            // The row header panel is rebuilt as one centred column 165 wide, so it can hold the
            // Name text bound below.
            rgp.Columns.Clear();
            rgp.Columns.Add(new Column());
            rgp.Columns[0].Width = new GridLength(165);
            rgp.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

            //左上セルの内容を文字列で表示
            c1grdOutdoorConditionByTime.TopLeftCells[0, 0] = "項目";
            // Both top-left cells get the same text, one for each of the two column-header rows.
            c1grdOutdoorConditionByTime.TopLeftCells[1, 0] = "項目";

            //グリッドの行の編集設定
            var c1gitem = new C1FlexGridEx(c1grdOutdoorConditionByTime);
            // Each row header shows the Name property of that row's data item.
            c1gitem.RowHeaderBinding.Add("Name");
            // Formats are added in the same order as the c1grdByTymeRowItem rows DB, X, RH, H, WB,
            // so this first entry goes with DB and the order of the two lists must stay the same.
            c1gitem.RowFormat.Add("Int=2, Dec=1");
            // X row: one integer and four decimal digits, bounded 0 to 0.0300.
            c1gitem.RowFormat.Add("Int=1, Dec=4, Min=0, Max=0.0300");
            // RH row: up to three integer digits and one decimal, bounded 0 to 100; 100.0 is
            // accepted and 100.1 is not.
            c1gitem.RowFormat.Add("Int=3, Dec=1, Min=0, Max=100");
            // H row: the only format here that allows negative values, from -99.9 to 999.9.
            c1gitem.RowFormat.Add("Int=3, Dec=1, Min=-99.9, Max=999.9");
            c1gitem.RowFormat.Add("Int=2, Dec=1");

            // Unlike the first grid, only rows with an index from DB (0) to WB (4) lock together
            // with the name box; any row index above 4 returns false and stays editable.
            c1gitem.IsReadOnlyCell = (rowIndex, colIndex) =>
            {
                var item = c1grdOutdoorConditionByTime.Rows[rowIndex].DataItem;
                if ((int)c1grdByTymeRowItem.DB <= rowIndex && rowIndex <= (int)c1grdByTymeRowItem.WB && this.txtOutdoorCondition.IsReadOnly)
                {
                    return true;
                }
                return false;
            };
            c1gitem.Initialize();
        }

        /// <summary>
        /// ページが読み込まれた後、外部供給地域データ情報を最新化する
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Defers the snapshot until the dispatcher thread goes idle after Loaded, instead of
            // taking it inside the Loaded handler.
            ComponentDispatcher.ThreadIdle += new EventHandler(OnLoadedIdle);
        }

        /// <summary>
        /// ウィンドウのアイドル時に空既定値保持用のクラスを複製する
        /// </summary>
        private void OnLoadedIdle(object sender, EventArgs e)
        {
            //1回きりの動作とする
            ComponentDispatcher.ThreadIdle -= new EventHandler(OnLoadedIdle);
            // The handler has just removed itself, so it runs once per Loaded event. A new
            // delegate works for the removal because delegates compare equal by target and method.
            // The stored copy is what OnHistoryResotored later puts back.
            previewSelectedItem = BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.CopyInstance<OutdoorCondition>();
        }

        /// <summary>
        /// ファイル読み込み後、外部供給地域データ情報を最新化する
        /// </summary>
        private void FileLoaded(object sender, EventArgs e)
        {
            // After a file load the snapshot is refreshed and the controls are reset from it,
            // unlike the navigation handlers, which only record the mode.
            previewSelectedItem = BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.CopyInstance<OutdoorCondition>();
            // Example: if the loaded selection carries ModelUtility.NewId, the name and note boxes
            // become editable, the mode is edit and only the register button is enabled.
            if (previewSelectedItem.ID == ModelUtility.NewId)
            {
                this.setTxtEnable(false);
                this.previewViewMode = ControlState.edit;
                this.setBtnEnable(ControlState.edit);
            }
            else
            {
                this.setTxtEnable(true);
                // User-data membership is decided by exact name, not by ID: a match gives
                // selectUser (delete and edit enabled), and no match gives selectMaster (only edit
                // enabled).
                var existOutdoorCondition = checkUserData(previewSelectedItem.Name);
                this.previewViewMode = existOutdoorCondition ? ControlState.selectUser : ControlState.selectMaster;
                this.setBtnEnable(existOutdoorCondition ? ControlState.selectUser : ControlState.selectMaster);
            }
        }
        
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// ページ遷移時に移動元のページの状態を保持
        /// </summary>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            //外部環境条件タブを経由していない場合は終了
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage)) return;

            // Records the snapshot and mode for OnHistoryResotored without touching any control.
            previewSelectedItem = BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.CopyInstance<OutdoorCondition>();
            if (previewSelectedItem.ID == ModelUtility.NewId)
            {
                this.previewViewMode = ControlState.edit;
            }
            else
            {
                // Here the name comes from the text box rather than from the snapshot.
                var existOutdoorCondition = checkUserData(txtOutdoorCondition.Text);
                this.previewViewMode = existOutdoorCondition ? ControlState.selectUser : ControlState.selectMaster;
            }
        }

        /// <summary>
        /// ページ遷移後に新しく開かれたページに移動元ページの状態を反映
        /// </summary>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            //外部環境条件タブを経由していない場合は終了
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage)) return;
            // An editable name box means the page is in edit mode; the mode is only re-recorded if
            // the DesignConditionPage combination text box is also editable.
            if (!txtOutdoorCondition.IsReadOnly)
            {
                //編集モードの場合は、コンボボックスを編集不可にするだけ。
                var designConditionPage = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();
                var txtCombinationDistrict = designConditionPage.FindChild<TextBox>(Constant.txtCombinationDistrict);
                // When the text box is not found, the method returns before the snapshot at the
                // end, so previewSelectedItem keeps its earlier value.
                if (txtCombinationDistrict == null) return;
                if (!txtCombinationDistrict.IsReadOnly)
                {
                    // Passing false keeps the name and note boxes editable and puts focus in the
                    // name box.
                    setTxtEnable(false);
                    this.previewViewMode = ControlState.edit;
                }
            }
            else
            {
                // In the read-only state the mode is recomputed from the name currently shown.
                var existOutdoorCondition = checkUserData(txtOutdoorCondition.Text);
                //遷移先にて選択したプロジェクトが外部供給地域に存在する場合は、地域名を編集できる状態にする
                this.previewViewMode = existOutdoorCondition ? ControlState.selectUser : ControlState.selectMaster;
            }
            // The snapshot is taken after the mode has been decided, on every path that gets past
            // the early returns.
            previewSelectedItem = BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.CopyInstance<OutdoorCondition>();
        }

        /// <summary>
        /// 履歴遷移後に表示されたページに移動元ページの状態を反映
        /// </summary>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryResotored(sender, e);
            //外部供給地域タブ、外部環境条件タブを経由していない場合は終了
            if (WM.NavigatedPage.GetType() != typeof(DesignConditionPage) && WM.NavigatedPage.GetType() != typeof(DistrictDataPage)) return;

            // Rebuilds the combo source with master entries first and all user entries after them,
            // then restores the snapshot as the selection.
            var newItemsSource = BM.MasterData.OutdoorConditions.CopyInstance<List<OutdoorCondition>>();
            //ユーザ線に確保しているデータを追加
            newItemsSource.AddRange(BM.UserData.OutdoorConditions);
            // 参照データ用クラス内のコレクションを作成
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource = new ObservableCollection<OutdoorCondition>(newItemsSource);
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = previewSelectedItem;

            //移動前に選択していたデータが存在しない場合は編集モードとして扱い、新規に地名を入力可能にする
            if (BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource.Where(x => x.ID == previewSelectedItem.ID).Count() == 0)
            {
                // If no entry in the rebuilt list has the snapshot's ID (for example, the
                // selection was in new mode or its user entry has been deleted), the selection is
                // set to NewId and the page returns to edit mode.
                BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.ID = ModelUtility.NewId;
                this.previewViewMode = ControlState.edit;
            }
            setBtnEnable(this.previewViewMode);
            // setTxtEnable takes a read-only flag, so the boxes are editable only in edit mode and
            // read-only for selectUser and selectMaster.
            setTxtEnable(!(this.previewViewMode == ControlState.edit));
            // Cleared here; btnEdit_Click sets it to true.
            WM.IsViewPageDataContextChanged = false;
        }

        //選択肢が変更された場合に発生するイベント
        private void cmbOutdoorCondition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //モード設定中は動作させない
            if (WM.Status.HasFlag(WindowStatus.RestoreHistory)) return;

            var cmb = sender as ComboBox;
            if (cmb is null) return;
            var item = cmb.SelectedItem as OutdoorCondition;
            if (item is null) return;
            // Selections carrying NewId are ignored, so the new-mode copies assigned by the edit
            // and delete buttons do not trigger a reload.
            if (item.ID == ModelUtility.NewId) return;

            // An exact status comparison, unlike the flag test on RestoreHistory above.
            if (WM.Status == WindowStatus.SelectData)
            {
                logger.LogInformation(LogUtility.GetSelectionListLog(item.Name));

                //ユーザーデータ存在チェック
                var existOutdoorCondition = checkUserData(item.Name);

                // i pairs each OutdoorConditionList entry that has the chosen ID with the
                // OutdoorConditionItemsSource element at the same position: the first match with
                // index 0, the second with index 1, and so on.
                var i = 0;
                BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList
                    .FindAll(x => x.ID == item.ID)
                    .ForEach(delegate (OutdoorCondition target)
                    {
                        target.OverrideDifferentValueProperty(BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource[i++]);
                    });

                // The by-time rows for the chosen ID are collected into a new list, and
                // GetOutdoorConditionByTimeDc turns them into the second grid's source.
                var tmp = new List<OutdoorConditionByTime>(BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList.FindAll(x => x.ID == item.ID));

                BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource = BM.PageData.DistrictData.OutdoorConditionDc.GetOutdoorConditionByTimeDc(tmp);

                // Choosing a saved entry locks the name and note boxes; the buttons then depend on
                // whether a user entry has that name.
                setTxtEnable(true);
                setBtnEnable(existOutdoorCondition ? ControlState.selectUser : ControlState.selectMaster);

                //設計用地域ページのコンボのリストを更新する
                setDesignDistrictPage();

                // Both grids are invalidated so they redraw with the values just written.
                c1gridOutdoorCondition.Invalidate();
                c1grdOutdoorConditionByTime.Invalidate();
            }
        }

        /// <summary>
        /// 地名をユーザデータから削除
        /// </summary>
        #region btnDelete_Click
        private void btnDelete_Click(Object sender, RoutedEventArgs e)
        {
            // 確認のダイアログを表示
            if (MessageBox.Show("'" + txtOutdoorCondition.Text.ToString() + "' をユーザーデータから削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) return;
            
            // The dialog has only Yes and No, so any answer other than No reaches this point.
            logger.LogInformation(LogUtility.GetStartLog());

            //新規モードの地点をViewのIDと紐づける
            var newSelectedItem = new OutdoorCondition();
            // Before anything is removed, the selection is replaced by a copy of the combo item
            // with ID NewId, so its values stay on screen while it no longer points to a saved
            // entry.
            newSelectedItem = getNewSelectedItem();
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = null;
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = newSelectedItem;

            // 削除対象地域データ取得
            var deletetarget = BM.UserData.OutdoorConditions.Where(oc => oc.Name == txtOutdoorCondition.Text).FirstOrDefault();

            // 削除
            BM.UserData.OutdoorConditions.Remove(deletetarget);
            //並び替えのIDを振る
            int id = 0;
            // Renumbers ViewOrder from 1 in list order after the removal; remaining orders 1, 3, 4
            // become 1, 2, 3.
            foreach (var outdoorCondition in BM.UserData.OutdoorConditions)
            {
                outdoorCondition.ViewOrder = ++id;
            }

            //取得した地域IDから外部環境条件データを取得する
            var deletetargetOutdoorConditionsByTime = BM.UserData.OutdoorConditionsByTime.Where(oc => oc.ID == deletetarget.ID).ToList();
            //外部環境条件－時刻別データから地域データを削除する
            foreach (var item in deletetargetOutdoorConditionsByTime)
            {
                // ToList above collects the matches first, so this loop does not enumerate the
                // list it is removing from.
                BM.UserData.OutdoorConditionsByTime.Remove(item);
            }

            //ユーザーデータ保存
            BM.SaveUserData();

            //コンボボックスのリストを作成
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource.Remove(deletetarget);
            // The page-data lists are updated only after the save, with the same entry and by-time
            // rows that were removed from user data.
            BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList.Remove(deletetarget);
            foreach (var item in deletetargetOutdoorConditionsByTime)
            {
                BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList.Remove(item);
            }

            //地名を編集不可にする
            setTxtEnable(false);
            //ボタンを編集できる状態にする
            setBtnEnable(ControlState.edit);

            // Repaints both grids after their backing lists have changed.
            c1gridOutdoorCondition.Invalidate();
            c1grdOutdoorConditionByTime.Invalidate();

            logger.LogInformation(LogUtility.GetEndLog());

        }
        #endregion

        /// <summary>
        /// 選択した地名を編集可能にする
        /// </summary>
        #region btnEdit_Click
        private void btnEdit_Click(Object sender, RoutedEventArgs e)
        {
            // 確認のダイアログを表示
            if (MessageBox.Show("'" + txtOutdoorCondition.Text.ToString() + "' を編集可能にします。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) return;

            //新規モードの地点をViewのIDと紐づける
            var newSelectedItem = new OutdoorCondition();
            // Same new-mode copy as in delete; here no stored data changes, and only the page
            // state moves to edit.
            newSelectedItem = getNewSelectedItem();
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = null;
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = newSelectedItem;

            //地名を編集可能にする
            setTxtEnable(false);
            // Edit mode leaves only the register button enabled.
            setBtnEnable(ControlState.edit);

            //設計用地域ページのコンボのリストを更新する
            setDesignDistrictPage();

            c1gridOutdoorCondition.Invalidate();
            c1grdOutdoorConditionByTime.Invalidate();

            // Set here and cleared again by OnHistoryResotored.
            WM.IsViewPageDataContextChanged = true;
        }
        #endregion

        /// <summary>
        /// 地域データをユーザーデータに登録
        /// </summary>
        #region btnRegist_Click
        private void btnRegist_Click(Object sender, RoutedEventArgs e)
        {
            // The sender must be a Button because its MoveFocus is used at the end.
            var btn = sender as Button;
            if (btn is null) return;
            
            //登録可能かのチェック
            if (!canRegist()) return;

            var registDistrict = BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.CopyInstance<OutdoorCondition>();
            // Only the first element of the grid source is registered; its values, not those of
            // the selection copy, become the stored entry.
            var registItem = BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource.FirstOrDefault().CopyInstance<OutdoorCondition>();
            registItem.Note = txtNote.Text;
            // Rounds WinterRH to a whole number, with halves going away from zero: 42.5 becomes 43
            // and -42.5 becomes -43.
            registItem.WinterRH = Math.Round(registItem.WinterRH.Value, MidpointRounding.AwayFromZero);
            // DoCheck is static, so it is off for every OutdoorConditionByTimeDc while the by-time
            // rows are copied, and it is switched back on right after.
            OutdoorConditionByTimeDc.DoCheck = false;
            var registItemByTime = BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource.CopyInstance<List<OutdoorConditionByTimeDc>>();
            OutdoorConditionByTimeDc.DoCheck = true;

            //外部環境条件名をキーにユーザー登録情報があるか検索を行う
            var userItemsSource = BM.UserData.OutdoorConditions.FindAll(x => x.Name == txtOutdoorCondition.Text).FirstOrDefault();
            // Names that belong to master data have already been rejected by canRegist. A user
            // entry with the same name takes the overwrite path, and any other name takes the add
            // path.
            if (BM.UserData.OutdoorConditions.Count > 0 && userItemsSource != null)
            {
                //ユーザーデータに登録情報がある場合
                if (!tryUpdateUserData(userItemsSource, registDistrict, registItem, registItemByTime))
                {
                    //ユーザーの登録キャンセルの場合は、終了する
                    return;
                }
            }
            else
            {
                //ユーザーデータに登録情報がない場合
                if (!tryAddUserData(registDistrict, registItem, registItemByTime))
                {
                    //ユーザーの登録キャンセルの場合は、終了する
                    return;
                }
            }

            //フォーカス移動後、地名を編集不可にする
            setTxtEnable(true);
            //ボタンを地点選択状態のユーザーデータが存在する状態にする
            setBtnEnable(ControlState.selectUser);
            //登録完了後に画面遷移済みだと空のTextBoxにフォーカスが当たり正しくフォーカス移動が行われないため、専用の処理で対応する
            btn.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            // Runs after focus has left the button. The combo is pointed at registItem.ID, which
            // is the existing user ID after an update or the new ID after an add.
            cmbOutdoorCondition.SelectedValue = registItem.ID;
        }
        #endregion
        #endregion

        #region ユーティリティーメソッド

        /// <summary>
        /// ユーザーデータ更新処理を行います
        /// </summary>
        private bool tryUpdateUserData(OutdoorCondition userItemsSource, OutdoorCondition registDistrict, OutdoorCondition registItem, List<OutdoorConditionByTimeDc> registItemByTime)
        {
            // 確認のダイアログを表示
            if (MessageBox.Show("'" + txtOutdoorCondition.Text.ToString() + "' は既に存在します。上書きしますか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // Returning false tells btnRegist_Click to stop without changing the buttons or
                // text boxes.
                return false;
            }

            logger.LogInformation(LogUtility.GetStartLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.ID:{2} - registItemByTime.Count:{3}", userItemsSource.ID, registDistrict.ID, registItem.ID, registItemByTime.Count));

            // Every stored user entry with the existing ID gets the note text from the text box.
            BM.UserData.OutdoorConditions.Where(oc => oc.ID == userItemsSource.ID).ToList().ForEach(replacetargetDistrict =>
            {
                replacetargetDistrict.Note = txtNote.Text;
            });

            //新規モードのIDを紐づける
            registDistrict.ID = userItemsSource.ID;
            // registDistrict takes over the stored entry's ID and ViewOrder, so the overwrite
            // keeps the entry's place in the list.
            registDistrict.ViewOrder = userItemsSource.ViewOrder;

            int listIndex = 0;
            foreach (var replacetargetitem in BM.UserData.OutdoorConditions.Where(oc => oc.ID == userItemsSource.ID).ToList())
            {
                // ID and Name are taken from the stored entry before
                // OverrideDifferentValueProperty is called with that entry as argument.
                registItem.ID = userItemsSource.ID;
                registItem.Name = userItemsSource.Name;
                registItem.OverrideDifferentValueProperty(replacetargetitem);
            }

            //外部環境条件－時刻別を更新
            List<OutdoorConditionByTime> replaceByTime = new List<OutdoorConditionByTime>();
            // setOutdoorConditionByTime builds by-time entities under the existing ID. listIndex
            // then pairs them by position with the stored by-time rows of that ID: the i-th stored
            // row goes with replaceByTime[i].
            replaceByTime = BM.PageData.DistrictData.OutdoorConditionDc.setOutdoorConditionByTime(registItemByTime, userItemsSource.ID);
            listIndex = 0;
            foreach (var replacetargetitem in BM.UserData.OutdoorConditionsByTime.Where(oc => oc.ID == userItemsSource.ID).ToList())
            {
                replaceByTime[listIndex].ID = userItemsSource.ID;
                replaceByTime[listIndex++].OverrideDifferentValueProperty(replacetargetitem);
            }

            //ユーザーデータに登録
            BM.SaveUserData();

            //選択した外部環境条件情報を新規モードに設定し、コンボボックスの情報を更新する
            userItemsSource.OverrideDifferentValueProperty(registDistrict);
            // After saving, the page-data entries with the same ID are paired with registItem in
            // the same way as the stored entries were.
            BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList.Where(oc => oc.ID == userItemsSource.ID).ToList().ForEach(delegate (OutdoorCondition item)
            {
                registItem.OverrideDifferentValueProperty(item);
            });
            //外部環境条件ー時刻別情報を更新
            listIndex = 0;
            // listIndex was reset to 0, so the page-data by-time rows are paired by position
            // exactly as the stored ones were.
            BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList.Where(oc => oc.ID == userItemsSource.ID).ToList().ForEach(delegate (OutdoorConditionByTime item)
            {
                replaceByTime[listIndex++].OverrideDifferentValueProperty(item);
            });
            // The selection becomes registDistrict, which now has the stored ID, so it is no
            // longer treated as new.
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = registDistrict;

            logger.LogInformation(LogUtility.GetEndLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.ID:{2} - registItemByTime.Count:{3}", userItemsSource.ID, registDistrict.ID, registItem.ID, registItemByTime.Count));
            return true;
        }

        /// <summary>
        /// ユーザーデータ追加処理を行います
        /// </summary>
        private bool tryAddUserData(OutdoorCondition registDistrict, OutdoorCondition registItem, List<OutdoorConditionByTimeDc> registItemByTime)
        {
            // 確認のダイアログを表示
            if (MessageBox.Show("'" + txtOutdoorCondition.Text.ToString() + "' をユーザーデータとして登録します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return false;
            }

            logger.LogInformation(LogUtility.GetStartLog("registDistrict.ID:{0} - registItem.ID:{1} - registItemByTime.Count:{2}", registDistrict.ID, registItem.ID, registItemByTime.Count));

            //設計用地域ユーザーデータ登録
            var newId = OutdoorConditionBindData.NewID();
            // The new ViewOrder is one past the current maximum, or 1 when there are no user
            // entries; orders 1, 2, 5 give 6.
            var newViewOrder = BM.UserData.OutdoorConditions.Count > 0 ? BM.UserData.OutdoorConditions.Max(s => s.ViewOrder) + 1 : 1;
            registItem.ID = newId;
            registItem.ViewOrder = newViewOrder;
            // The stored name is whatever the name box holds; canRegist has already rejected an
            // empty name or a master name.
            registItem.Name = txtOutdoorCondition.Text;

            //外部環境条件－時刻別を更新
            List<OutdoorConditionByTime> registTmp = new List<OutdoorConditionByTime>();
            // The by-time rows are built under the same new ID, so they can later be found by that
            // ID, as btnDelete_Click does.
            registTmp = BM.PageData.DistrictData.OutdoorConditionDc.setOutdoorConditionByTime(registItemByTime, newId);

            // The same objects are added to user data, saved, then added to the combo source and
            // the page-data lists, and finally selected.
            BM.UserData.OutdoorConditions.Add(registItem);
            BM.UserData.OutdoorConditionsByTime.AddRange(registTmp);
            BM.SaveUserData();

            //コンボボックスのリストを追加
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource.Add(registItem);
            BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList.Add(registItem);
            BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList.AddRange(registTmp);

            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = registItem;

            logger.LogInformation(LogUtility.GetEndLog("registDistrict.ID:{0} - registItem.ID:{1} - registItemByTime.Count:{2}", registDistrict.ID, registItem.ID, registItemByTime.Count));
            return true;
        }

        /// <summary>
        /// 地域名のテキストボックスの編集可・不可と、フォーカスが当たった場合のセレクトオールを合わせて行う
        /// </summary>
        private void setTxtEnable(bool isReadOnly)
        {
            //地域名
            txtOutdoorCondition.IsReadOnly = isReadOnly;
            // The parameter is a read-only flag. false makes the name box editable, focuses it and
            // selects its text so that typing replaces it. The note box follows the same flag
            // without getting focus.
            if (!isReadOnly)
            {
                txtOutdoorCondition.Focus();
                txtOutdoorCondition.SelectAll();
            }
            //説明
            txtNote.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// ユーザーデータの存在チェック
        /// </summary>
        private bool checkUserData(string name = "")
        {
            // チェック対象の地域名を取得
            if (name != "")
            {
                // An empty name returns false without searching; otherwise it returns true if any
                // user entry has exactly this name.
                var userItemsSource = BM.UserData.OutdoorConditions.FindAll(x => x.Name == name).FirstOrDefault();
                if (userItemsSource != null)
                {
                    //ユーザーデータに存在した場合
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// モードに応じたボタンの有効状態を設定
        /// </summary>
        private void setBtnEnable(ControlState mode)
        {
            // Any ControlState other than the three below leaves all buttons as they are.
            switch (mode)
            {
                //初期状態はすべてfalse
                default:
                    break;
                //既存データ取得（マスタデータ）
                case ControlState.selectMaster:
                    // Master data can only be copied for editing: edit enabled, delete and
                    // register disabled.
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = true;
                    btnRegist.IsEnabled = false;
                    break;
                //新規作成 or 編集状態
                case ControlState.edit:
                    // In edit mode only register is enabled.
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = false;
                    btnRegist.IsEnabled = true;
                    break;
                //既存データ取得（ユーザーデータ）
                case ControlState.selectUser:
                    // User data can be deleted or edited, but not registered again until it is
                    // edited.
                    btnDelete.IsEnabled = true;
                    btnEdit.IsEnabled = true;
                    btnRegist.IsEnabled = false;
                    break;
            }
        }

        /// <summary>外部供給地域名のテキストボックスの編集可・不可と、フォーカスが当たった場合のセレクトオールを合わせて行う</summary>
        /// <param name="isReadOnly">テキストボックス編集不可（true-不可 ,false  - 可）</param>
        private void setTxtOutdoorConditionEnable(bool isReadOnly)
        {
            //外部供給地域名
            txtOutdoorCondition.IsReadOnly = isReadOnly;
            // Same as setTxtEnable, but txtNote is left unchanged.
            if (!isReadOnly)
            {
                txtOutdoorCondition.Focus();
                txtOutdoorCondition.SelectAll();
            }
        }

        /// <summary>
        /// 新規選択項目クラスを作成
        /// </summary>
        private OutdoorCondition getNewSelectedItem()
        {
            var newSelectedItem = new OutdoorCondition();
            // The combo's current item is given the fresh instance as argument, and then the ID is
            // forced to NewId, which the ID checks in FileLoaded, OnUnNavigating and the selection
            // handler treat as new.
            cmbOutdoorCondition.SelectedItem.OverrideDifferentValueProperty(newSelectedItem);
            newSelectedItem.ID = ModelUtility.NewId;

            return newSelectedItem;
        }

        /// <summary>
        /// 設計用地域の新規選択項目クラスを作成
        /// </summary>
        private Model.Entity.DesignDistrict getNewDesignDistrictSelectedItem()
        {
            var newSelectedItem = new Model.Entity.DesignDistrict();
            // Same pattern as getNewSelectedItem, applied to the design-district selection.
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.OverrideDifferentValueProperty(newSelectedItem);
            newSelectedItem.ID = ModelUtility.NewId;

            return newSelectedItem;
        }

        /// <summary>
        /// 外部環境条件データ登録可能かをチェック
        /// </summary>
        private bool canRegist()
        {
            // Checks run in order, and the first one that fails shows a warning and returns false;
            // a name found in master data is rejected even if a user entry has the same name.
            string msg = "";

            // 地域名が初期供給データに存在しないかチェック
            var imoseDistrict = BM.MasterData.OutdoorConditions.FindAll(x => x.Name == txtOutdoorCondition.Text).ToList();
            if (imoseDistrict.Count > 0)
            {
                msg = "'" + txtOutdoorCondition.Text.ToString() + "' は初期供給データです。上書きできません。" + Environment.NewLine + "地名を変更してください。";
                //メッセージボックス
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                // Only the master-name clash is also written to the debug log.
                logger.LogDebug(MethodBase.GetCurrentMethod().Name + Environment.NewLine + msg);
                return false;
            }

            if (txtOutdoorCondition.Text == "")
            {
                msg = "地名を入力してください。";
                //メッセージボックス
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>設計条件(地域データタブ)のページのコンポーネントを編集する。</summary>
        /// <returns>なし</returns>
        private void setDesignDistrictPage()
        {
            // Does nothing until the page is loaded and the window status is exactly SelectData.
            if (!this.IsLoaded) return;
            if (WM.Status != WindowStatus.SelectData) return;

            //外部環境条件のモードに応じて設計用地域の地域データタブを設定する
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem == null) return;
            // A design-district selection that is not already new is replaced by a NewId copy, and
            // DesignDistrict.ID is also set to NewId, so the design page shows an unsaved
            // combination.
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID != ModelUtility.NewId)
            {
                var newSelectedItem = new Model.Entity.DesignDistrict();
                newSelectedItem = getNewDesignDistrictSelectedItem();
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = newSelectedItem;
                BM.PageData.DistrictData.DesignDistrict.ID = ModelUtility.NewId;
            }
            // Links the design district to the current outdoor selection ID; after btnEdit_Click
            // this ID is NewId.
            BM.PageData.DistrictData.DesignDistrict.OutdoorConditionID = BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.ID;

            //設計条件ページから各コンポーネントを取得
            var designConditionPage = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();

            //「地域データタブ」のテキストボックスを取得
            TextBox txtCombinationDistrict = designConditionPage.FindChild<TextBox>(Constant.txtCombinationDistrict);
            // Each control is looked up on the DesignConditionPage by name, and any control that
            // is not found is skipped.
            if (txtCombinationDistrict != null)
            {
                txtCombinationDistrict.IsReadOnly = false;
            }

            //「地域データタブ」の「削除ボタン」を無効にする
            var btnOutdoorConditionDelete = designConditionPage.FindChild<Button>(Constant.btnDelete);
            if (btnOutdoorConditionDelete != null)
            {
                // Disables the design page's delete button and enables its register button below,
                // matching this page's edit state.
                btnOutdoorConditionDelete.IsEnabled = false;
            }
            //「地域データタブ」の「登録ボタン」のDisableを解消する
            var btnOutdoorConditionRegist = designConditionPage.FindChild<Button>(Constant.btnRegist);
            if (btnOutdoorConditionRegist != null)
            {
                btnOutdoorConditionRegist.IsEnabled = true;
            }
        }
        #endregion
    }
}

/*
 * Shows a district's outdoor design conditions in two grids, daily values and summer hourly plus
 * winter values, and lets the user pick an entry from master plus user data, then save, overwrite
 * or delete user entries through BM. An entry with ID -1 is unsaved and puts the page in edit
 * mode: the name and note boxes are writable and only register is enabled. Saved entries show
 * read-only, with delete enabled only for user data. Loading and navigation hooks store the
 * CopyInstance result of the bound selected item in previewSelectedItem and set previewViewMode,
 * and OnHistoryResotored rebuilds the combo list and restores both. The name box's read-only state
 * also locks grid cells.
 */
using C1.WPF.FlexGrid;
using AlriDex;
using AlriDex.Common;
using AlriDex.WPF;
using AlriDex.WPF.BrarerexAL;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Presentation.Content.DesignCondition;
using Belnedex.Brarerex.AcLoad6.Model.Dao.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;
using Belnedex.Brarerex.AcLoad.Common;



namespace Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData
{
    /// <summary>
    /// OutdoorConditionPage.xaml の相互作用ロジック
    /// </summary>
    public partial class OutdoorConditionTabPage : ContentUserControl
    {
        /// <summary>
        /// カレントのViewModeを保持
        /// </summary>
        private Presentation.PresentationUtility.ControlState previewViewMode;

        /// <summary>
        /// 選択中のアイテムを保持
        /// </summary>
        private OutdoorCondition previewSelectedItem;

        /// <summary>
        /// Column positions of c1gridOutdoorCondition, in the order the headers are written; the
        /// two wind-direction values pick the columns that get the direction converter.
        /// </summary>
        private enum c1grdColItem
        {
            SummerDBMaxOfDay = 0,
            SummerMostWindDirection = 1,
            WinterDBMaxOfDay = 2,
            WinterMostWindDirection = 3,
        }
        /// <summary>
        /// Column order of c1grdOutdoorConditionByTime, matching the header labels for 9, 12, 14
        /// and 16 o'clock in summer followed by the winter column.
        /// </summary>
        private enum c1grdByTymeColItem
        {
            At09 = 0,
            At12 = 1,
            At14 = 2,
            At16 = 3,
            Winter = 4,        
        }

        /// <summary>
        /// Row order of c1grdOutdoorConditionByTime; IsReadOnlyCell uses DB and WB as the bounds of
        /// the rows it can lock, and the five RowFormat strings are written in this same order.
        /// </summary>
        private enum c1grdByTymeRowItem
        {
            DB = 0,
            X = 1,
            RH = 2,
            H = 3,
            WB = 4,
        }

        /// <summary>
        /// デフォルトコンストラクタ(デザイナ用)
        /// </summary>
        public OutdoorConditionTabPage()
            : this(null)
        {
            // The chained constructor only passes null to the base; in the designer this body
            // builds the XAML, and the Init call that follows returns at once through Init's own
            // design-mode check.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                //コンポーネントの初期化
                this.InitializeComponent();

                //初期化処理
                this.Init();
            }
        }
        /// <summary>
        /// ↓ Loggerの定義
        /// </summary>
        log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);
        /// <summary>
        /// 業務制御用 コンストラクタ
        /// </summary>
        /// <param name="appWindowManager"></param>
        public OutdoorConditionTabPage(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        #region Init

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Init()
        {
            // Returning here keeps designer previews away from WM and BM, which the rest of Init
            // uses.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                //デザイナで初期化した場合はメソッド実行しない
                return;
            }
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            //基底クラスの初期化処理
            base.Init();

            //コントロールのヘッダー作成
            makeHeaderOutdoorCondition();
            makeHeaderOutdoorConditionByTime();

            //最初にメインウィンドウからイベントを呼んでもらう
            WM.MainWindow.Loaded -= new RoutedEventHandler(mainWindow_Loaded);
            // Removing before adding keeps a single subscription if Init runs again, so the idle
            // snapshot is not scheduled twice.
            WM.MainWindow.Loaded += new RoutedEventHandler(mainWindow_Loaded);

            //BMから読み込みが終わったことを伝えてもらう
            BM.OnFileLoaded -= FileLoaded;
            // Same remove-then-add pattern, so FileLoaded runs once per loaded file even after
            // repeated Init calls.
            BM.OnFileLoaded += FileLoaded;

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        //<summary>
        //コントロールのバインド設定
        //</summary>
        //<param name="binder">生成済のバインダー</param>
        public override void SetDataContext(BindManager binder)
        {
            // Only forwards to the base class; this page adds no bindings of its own.
            base.SetDataContext(binder);
        }
        #endregion

        #region ヘッダー作り
        
        /// <summary>
        /// Builds the daily grid's column headers, shows wind directions as names and locks every
        /// cell while the name box is read-only.
        /// </summary>
        private void makeHeaderOutdoorCondition()
        {
            c1gridOutdoorCondition.RowHeaderSelectedBackground = null;

            //列のヘッダーを2行作る
            var headers = c1gridOutdoorCondition.ColumnHeaders;
            headers.Rows.Add(new Row());
            headers.Rows.Add(new Row());

            // Row 0 gets the season labels, summer over the first two columns and winter over the
            // last two; rows 1 and 2 get the same value labels.
            int rowIdx = 0;
            int colIdx = 0;
            headers[rowIdx, colIdx++] = "夏期";
            headers[rowIdx, colIdx++] = "夏期";
            headers[rowIdx, colIdx++] = "冬期";
            headers[rowIdx, colIdx++] = "冬期";

            rowIdx = 1;
            colIdx = 0;
            // Environment.NewLine splits the daily-maximum label over two lines inside the header
            // cell.
            headers[rowIdx, colIdx++] = string.Format("乾球温度[℃]{0}日最高", Environment.NewLine);
            headers[rowIdx, colIdx++] = "最多風向";
            headers[rowIdx, colIdx++] = "乾球温度[℃]";
            headers[rowIdx, colIdx++] = "最多風向";

            rowIdx = 2;
            colIdx = 0;
            headers[rowIdx, colIdx++] = string.Format("乾球温度[℃]{0}日最高", Environment.NewLine);
            headers[rowIdx, colIdx++] = "最多風向";
            headers[rowIdx, colIdx++] = "乾球温度[℃]";
            headers[rowIdx, colIdx++] = "最多風向";

            //風向の部分を数字から文字列に置換できるDictionaryを作成
            var directionIndex = new Dictionary<DirectionTypes, String>();
            // Every DirectionTypes member except Invalid and None maps to its declared name, so
            // the grid shows the name instead of the stored number.
            foreach (DirectionTypes value in Enum.GetValues(typeof(DirectionTypes)))
            {
                if (value == DirectionTypes.Invalid || value == DirectionTypes.None)
                {
                    continue; //定義に覚えていない以下の項目を廃止
                }

                directionIndex[value] = Enum.GetName(typeof(DirectionTypes), value);
            }
            // Only the two wind-direction columns get the converter; the temperature columns show
            // their raw values.
            c1gridOutdoorCondition.Columns[(int)c1grdColItem.SummerMostWindDirection].ValueConverter = new ColumnValueConverter(directionIndex);
            c1gridOutdoorCondition.Columns[(int)c1grdColItem.WinterMostWindDirection].ValueConverter = new ColumnValueConverter(directionIndex);
            
            
            //フィルター
            _ = new C1FlexGridEx(c1gridOutdoorCondition)
            {
                IsReadOnlyCell = (row, col) =>
                {
                    var item = c1gridOutdoorCondition.Rows[row].DataItem;
                    // Every cell of this grid follows the name box: read-only while the name box
                    // is read-only (a saved entry is shown) and writable in edit mode.
                    if (txtOutdoorCondition.IsReadOnly == true)
                    {
                        return true;
                    }
                    return false;
                }
            }.Initialize();
            
        }

        /// <summary>
        /// Builds the hourly grid's two header rows and its single row-header column, and locks the
        /// value rows while the name box is read-only.
        /// </summary>
        private void makeHeaderOutdoorConditionByTime()
        {
            c1grdOutdoorConditionByTime.RowHeaderSelectedBackground = null;

            //列のヘッダーを2行作る
            var headers = c1grdOutdoorConditionByTime.ColumnHeaders;
            headers.Rows.Add(new Row());

            // Rows 0 and 1 are both written: the season over each column, then the hour, or winter
            // again for the last column.
            int rowIdx = 0;
            int colIdx = 0;
            headers[rowIdx, colIdx++] = "夏期";
            headers[rowIdx, colIdx++] = "夏期";
            headers[rowIdx, colIdx++] = "夏期";
            headers[rowIdx, colIdx++] = "夏期";
            headers[rowIdx, colIdx++] = "冬期";
     

            rowIdx = 1;
            colIdx = 0;
            headers[rowIdx, colIdx++] = "9時";
            headers[rowIdx, colIdx++] = "12時";
            headers[rowIdx, colIdx++] = "14時";
            headers[rowIdx, colIdx++] = "16時";
            headers[rowIdx, colIdx++] = "冬期";

            // The row headers are rebuilt as one 165-wide centered column, which holds each row's
            // label.
            var headers2 = c1grdOutdoorConditionByTime.RowHeaders;
            headers2.Columns.Clear();                       //列の初期化
            headers2.Columns.Add(new Column());            //新しい列を追加
            headers2.Columns[0].Width = new GridLength(165);           //列の幅を変更
            headers2.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;    //セルの配置を変更

            // Both top-left cells get the same label so the corner lines up with the two header
            // rows.
            c1grdOutdoorConditionByTime.TopLeftCells[0, 0] = "項目";
            c1grdOutdoorConditionByTime.TopLeftCells[1, 0] = "項目";

            //フィルター
            _ = new C1FlexGridEx(c1grdOutdoorConditionByTime)
            {
                RowHeaderBinding = { "Name" },
                RowFormat = {
                    "Int=2, Dec=1",
                    "Int=1, Dec=4, Min=0, Max=0.0300",
                    "Int=3, Dec=1, Min=0, Max=100",
                    "Int=3, Dec=1, Min=-99.9, Max=999.9",
                    "Int=2, Dec=1",
                },                
                IsReadOnlyCell = (row, col) =>
                {
                    var item = c1grdOutdoorConditionByTime.Rows[row].DataItem;
                    // Rows DB (0) through WB (4) lock while the name box is read-only, and any row
                    // index above 4 stays editable; for example row 2 (RH) returns true for a
                    // saved entry and false in edit mode.
                    if (row >= (int)c1grdByTymeRowItem.DB && row <= (int)c1grdByTymeRowItem.WB && txtOutdoorCondition.IsReadOnly == true)
                    {
                        return true;
                    }
                    return false;
                }
            }.Initialize();


            
        }

        /// <summary>
        /// The snapshot is put off to the first dispatcher idle after the main window has loaded,
        /// so it runs once the Loaded handlers have finished.
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ComponentDispatcher.ThreadIdle += new EventHandler(this.OnLoadedIdle);
        }
        private void OnLoadedIdle(object sender, EventArgs e)
        {
            // Unsubscribing first makes this a one-shot handler; a delegate built from the same
            // instance method compares equal, so this removes the one added in mainWindow_Loaded.
            ComponentDispatcher.ThreadIdle -= new EventHandler(this.OnLoadedIdle);
            // previewSelectedItem takes the CopyInstance result of the bound selected item, the
            // value OnHistoryResotored later puts back.
            previewSelectedItem = ReflectionUtility.CopyInstance<OutdoorCondition>(BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem, true);
        }
        private void FileLoaded(object sender, EventArgs e)
        {
            // After a file load the snapshot, the mode and the buttons are all recomputed from the
            // bound selected item.
            previewSelectedItem = ReflectionUtility.CopyInstance<OutdoorCondition>(BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem, true);
            
            // ID -1 marks an unsaved entry: setTxtEnable(false) makes the boxes writable and edit
            // mode leaves only register enabled.
            if (previewSelectedItem.ID == -1)
            {
                setTxtEnable(false);
                previewViewMode = Presentation.PresentationUtility.ControlState.edit;
                setBtnEnable(Presentation.PresentationUtility.ControlState.edit);
            }
            else
            {
                setTxtEnable(true);
                // A saved entry whose Name exists in BM.UserData is a user entry, with delete and
                // edit enabled; any other saved entry is master data, with edit only.
                if(checkUserData(previewSelectedItem.Name) == true)
                {
                    previewViewMode = Presentation.PresentationUtility.ControlState.selectUser;
                    setBtnEnable(Presentation.PresentationUtility.ControlState.selectUser);
                }
                else
                {
                    previewViewMode = Presentation.PresentationUtility.ControlState.selectMaster;
                    setBtnEnable(Presentation.PresentationUtility.ControlState.selectMaster);
                }
            }
            
        }
        #endregion

        #region 画面遷移

        /// <summary>
        /// 画面から離れるときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            //地区データ画面以外は対象外
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
                // Navigation involving any other page leaves the snapshot and mode unchanged.
                return;
            }

            //選択中のアイテムと画面の状態を保持
            previewSelectedItem = ReflectionUtility.CopyInstance<OutdoorCondition>(BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem, true);
            // Unlike FileLoaded, user versus master is decided here from the name box text rather
            // than from the item's Name.
            if (previewSelectedItem.ID == -1)
            {
                previewViewMode = Presentation.PresentationUtility.ControlState.edit;
            }
            else
            {
                var isUserData = checkUserData(txtOutdoorCondition.Text);
                previewViewMode = (isUserData == true) ? Presentation.PresentationUtility.ControlState.selectUser : Presentation.PresentationUtility.ControlState.selectMaster;
            }

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// 画面に遷移するときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            //地区データ画面以外は対象外
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
                return;
            }

            // When the name box is writable, the mode follows the district name box on
            // DesignConditionPage: only if that box is also writable does this page switch to edit
            // mode, otherwise previewViewMode keeps its earlier value.
            if (txtOutdoorCondition.IsReadOnly == false)
            {
                //設計条件画面の地区名テキストボックスの状態に合わせる
                var designConditionPage = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();
                var txtCombinationDistrict = WPFUtility.FindChild<TextBox>(designConditionPage, Constant.txtCombinationDistrict);
                if (txtCombinationDistrict == null)
                {
                    // Without that text box the method returns before the snapshot at the end, so
                    // previewSelectedItem keeps its earlier value.
                    logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
                    return;
                }
                if (txtCombinationDistrict.IsReadOnly == false)
                {
                    setTxtEnable(false);
                    previewViewMode = Presentation.PresentationUtility.ControlState.edit;
                }
            }
            else
            {
                // A read-only name box means a saved entry, and its name decides user or master
                // mode.
                var isUserData = checkUserData(txtOutdoorCondition.Text);
                previewViewMode = (isUserData == true) ? Presentation.PresentationUtility.ControlState.selectUser : Presentation.PresentationUtility.ControlState.selectMaster;
            }

            //選択中のアイテムを保持
            previewSelectedItem = ReflectionUtility.CopyInstance<OutdoorCondition>(BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem, true);

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// 履歴から画面が復元されたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            // The base restore runs first; the rest applies only when the page navigated to is
            // DesignConditionPage or DistrictDataPage.
            base.OnHistoryResotored(sender, e);

            //設計条件画面と地区データ画面以外は対象外
            if (WM.NavigatedPage.GetType() != typeof(DesignConditionPage) && WM.NavigatedPage.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
                return;
            }

            //マスタデータとユーザーデータからコンボボックスのItemsSourceを作り直す
            var outdoorConditions = ReflectionUtility.CopyInstance<List<OutdoorCondition>>(BM.MasterData.OutdoorConditions, true);
            outdoorConditions.AddRange(BM.UserData.OutdoorConditions);
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource = new ObservableCollection<OutdoorCondition>(outdoorConditions);
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = previewSelectedItem;

            //保持していたアイテムが一覧にない場合は新規登録状態に
            if (BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource.Where(x => x.ID == previewSelectedItem.ID).Count() == 0)
            {
                // If no entry in the rebuilt list has the snapshot's ID, for example snapshot ID 7
                // with no ID 7 among master or user data, the selected item gets ID -1 and the
                // page goes to edit mode.
                BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.ID = -1;
                previewViewMode = Presentation.PresentationUtility.ControlState.edit;
            }

            //ボタンとテキストボックスの制御
            setBtnEnable(previewViewMode);
            // Edit mode passes false, so the boxes become writable; selectMaster and selectUser
            // pass true.
            setTxtEnable(!(previewViewMode == Presentation.PresentationUtility.ControlState.edit));

            // Clears the flag that btnEdit_Click sets to true.
            WM.IsViewPageDataContextChanged = false;

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        #endregion

        #region 検索一覧画面制御


        #endregion

        #region 新規登録画面制御

        #region イベント

        /// <summary>
        /// 画面上のCmbが変更されたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbOutdoorCondition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Combo changes during initialization are ignored, as are non-ComboBox senders, empty
            // selections and the ID -1 placeholder.
            if (WM.Status.HasFlag(WindowStatus.Initializing))
            {
                return;
            }

            var cmb = sender as ComboBox;
            if (cmb == null)
            {
                return;
            }

            var outdoorCondition = cmb.SelectedItem as OutdoorCondition;
            if (outdoorCondition == null || outdoorCondition.ID == -1)
            {
                return;
            }

            //地域区分の一覧から検索のパターン
            if (WM.Status == WindowStatus.Searching)
            {
                //ユーザーデータかどうかを判定
                var isUserData = checkUserData(outdoorCondition.Name);

                //クラスに紐づけある
                int index = 0;
                // Only in searching status: the nth record of OutdoorConditionList with this ID is
                // written into the nth row of OutdoorConditionItemsSource by
                // OverrideDifferentValueProperty, filling the daily grid.
                BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList.FindAll(x => x.ID == outdoorCondition.ID).ForEach(item => ReflectionUtility.OverrideDifferentValueProperty(item, BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource[index++]));
                // The hourly grid source is rebuilt from this ID's by-time records through
                // GetOutdoorConditionByTimeDc.
                var outdoorConditionByTimeList = new List<OutdoorConditionByTime>(BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList.FindAll(x => x.ID == outdoorCondition.ID));
                BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource = BM.PageData.DistrictData.OutdoorConditionDc.GetOutdoorConditionByTimeDc(outdoorConditionByTimeList);
               
                //テキストボックスは編集可能に
                setTxtEnable(true);

                //ボタンの制御
                setBtnEnable((isUserData == true) ? Presentation.PresentationUtility.ControlState.selectUser : Presentation.PresentationUtility.ControlState.selectMaster);

                //PageDataからDesignDistrict.IDの-1とDesignDistrictBindData.DesignDistrictSelectedItemを取得し、IDの-1にして、既存のDesignDistrictBindData.DesignDistrictSelectedItemを書き換えます
                setDesignDistrictPage();

                //再描画処理
                c1gridOutdoorCondition.Invalidate();
                // Both grids are redrawn so the copied values appear.
                c1grdOutdoorConditionByTime.Invalidate();

            }
        }

        
        #endregion

        #region ボタンらのイベント

        /// <summary>
        /// 削除ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Answering No cancels before any data changes.
            if (MessageBox.Show("'" + txtOutdoorCondition.Text.ToString() + "' をユーザーデータから削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // "いいえ"が選択された時
                return;
            }

            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            //変更前のデータを初期状態にする
            OutdoorCondition newSelectedItem = new OutdoorCondition();
            // The bound selected item becomes a copy of the combo selection with ID -1, so the
            // page keeps showing its values as an unsaved entry.
            newSelectedItem = getNewSelectedItem();

            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = null;
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = newSelectedItem;

            //削除対象を検索
            var deletetarget = BM.UserData.OutdoorConditions.Where(oc => oc.Name == txtOutdoorCondition.Text).FirstOrDefault();

            //削除
            BM.UserData.OutdoorConditions.Remove(deletetarget);
            // The entry removed above is the first user entry whose Name equals the name box text;
            // the remaining user entries are then renumbered from 1, so ViewOrders 1, 3, 4 become
            // 1, 2, 3.
            int index = 0;
            foreach (OutdoorCondition outDoorCondition in BM.UserData.OutdoorConditions)
            {
                outDoorCondition.ViewOrder = ++index;
            }
            //IDに該当する夏期期間条件を抽出

            var outDoorConditionByTimeList = BM.UserData.OutdoorConditionsByTime.Where(oc => oc.ID == deletetarget.ID).ToList();
            // The hourly records with the removed ID are gathered into a separate list first, so
            // removing them from BM.UserData does not change the collection being enumerated.
            foreach (OutdoorConditionByTime outDoorConditionByTime in outDoorConditionByTimeList)
            {
                BM.UserData.OutdoorConditionsByTime.Remove(outDoorConditionByTime);
            }

            // User data is saved before the page collections are updated.
            BM.SaveUserData();

            //画面のアイテムを削除
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource.Remove(deletetarget);
            // The same entry and its hourly records also leave the combo source and both grid
            // source lists.
            BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList.Remove(deletetarget);
            foreach (OutdoorConditionByTime outDoorCondition in outDoorConditionByTimeList)
            {
                BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList.Remove(outDoorCondition);
            }

            //画面の文字を初期状態に
            setTxtEnable(false);

            //画面のボタンを初期状態に
            setBtnEnable(Presentation.PresentationUtility.ControlState.edit);

            //再描画処理
            c1gridOutdoorCondition.Invalidate();
            c1grdOutdoorConditionByTime.Invalidate();
            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// 編集ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("'" + txtOutdoorCondition.Text.ToString() + "' を編集可能にします。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // "いいえ"が選択された時
                return;
            }
            //PageDataのひとつ下の階層も初期状態にすることでJUDGEMENTをNORMALに戻す
            OutdoorCondition newSelectedItem = new OutdoorCondition();
            // As in delete, the selection is replaced by an ID -1 copy that keeps its values, so
            // the user can rename them and register them as a new user entry.
            newSelectedItem = getNewSelectedItem();

            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = null;
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = newSelectedItem;

            //テキストボックスは編集可能に
            setTxtEnable(false);

            //ボタンの制御
            setBtnEnable(Presentation.PresentationUtility.ControlState.edit);

            //PageDataからDesignDistrict.IDの-1とDesignDistrictBindData.DesignDistrictSelectedItemを取得し、IDの-1にして、既存のDesignDistrictBindData.DesignDistrictSelectedItemを書き換えます
            setDesignDistrictPage();

            //再描画処理
            c1gridOutdoorCondition.Invalidate();
            c1grdOutdoorConditionByTime.Invalidate();

            //画面上のTXTからPageDataを呼び出すときに、初期化されるようにBool扱いに
            WM.IsViewPageDataContextChanged = true;
        }

        /// <summary>
        /// 登録ボタンを押した時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // Only a Button sender continues; its MoveFocus is used after registering.
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }

            //地名のチェックをして、可能なら登録
            if (canRegist() == false)
            {
                // canRegist refuses master data names and an empty name, showing its own message.
                return;
            }

            //画面のPageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItemから登録データを取得
            OutdoorCondition registDistrict = ReflectionUtility.CopyInstance<OutdoorCondition>(BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem, true);
             
            //グリッドのItemをもってくる
            OutdoorCondition registItem = ReflectionUtility.CopyInstance<OutdoorCondition>(BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource.FirstOrDefault(), true);
            // registItem is the CopyInstance result of the first daily-grid row, given the note
            // box text.
            registItem.Note = txtNote.Text;
            // Winter RH is rounded to a whole number with midpoints away from zero: 45.5 becomes
            // 46 and 45.4 becomes 45.
            registItem.WinterRH = Decimal.Round((Decimal)registItem.WinterRH, MidpointRounding.AwayFromZero);
            //夏期外気条件(月別条件)
            OutdoorConditionByTimeDc.DoCheck = false;
            var registItemByTime = ReflectionUtility.CopyInstance<List<OutdoorConditionByTimeDc>>(BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource, true);
            OutdoorConditionByTimeDc.DoCheck = true;

            //入力表示に、選択保持している値がない場合は新規
            var userItemsSource = BM.UserData.OutdoorConditions.FindAll(x => x.Name == txtOutdoorCondition.Text).FirstOrDefault();
            // A user entry with the same name as the name box goes to the overwrite path; any
            // other name is added as a new entry.
            if (BM.UserData.OutdoorConditions.Count > 0 && userItemsSource != null)
            {
                if(tryUpdateUserData(userItemsSource, registDistrict, registItem, registItemByTime) == false)
                {
                    //上書きを拒否しているので何もしない
                    return;
                }
            }
            else
            {
                if(tryAddUserData(registDistrict, registItem, registItemByTime) == false)
                {
                    //登録を拒否しているので何もしない
                    return;
                }
            }
            //テキストボックスの制御
            setTxtEnable(true);

            //ボタンの制御
            setBtnEnable(Presentation.PresentationUtility.ControlState.selectUser);

            //テキストボックスにいるフォーカスを外す
            btn.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            
            //SelectedValueを設定
            cmbOutdoorCondition.SelectedValue = registItem.ID;
        }
        #endregion

        #region 更新、新規登録押下時のDBの更新処理に使うもの

        /// <summary>
        /// Asks before overwriting, then writes the note, daily values and hourly values onto the
        /// user entry with the existing ID, saves, and updates the page lists and selected item;
        /// returns false only when the user declines.
        /// </summary>
        private Boolean tryUpdateUserData(OutdoorCondition userItemsSource, OutdoorCondition registDistrict, OutdoorCondition registItem, List<OutdoorConditionByTimeDc> registItemByTime)
        {
            if (MessageBox.Show("'" + txtOutdoorCondition.Text.ToString() + "' は既に存在します。上書きしますか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // "いいえ"が選択された時
                return false;
            }
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(String.Format("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.ID:{2} - registItemByTime.Count:{3}", userItemsSource.ID, registDistrict.ID, registItem.ID, registItemByTime.Count)));
            // Every user record with the existing ID gets the note box text.
            BM.UserData.OutdoorConditions.Where(oc => oc.ID == userItemsSource.ID).ToList().ForEach(
                 replacetargetDistrict =>
                 {
                     replacetargetDistrict.Note = txtNote.Text;
                 });

            // registDistrict takes the existing ID and ViewOrder so it matches the saved entry
            // when it becomes the selected item.
            registDistrict.ID = userItemsSource.ID;
            registDistrict.ViewOrder = userItemsSource.ViewOrder;
            int listIndex = 0;
            foreach(OutdoorCondition replacetarget in BM.UserData.OutdoorConditions.Where(oc => oc.ID == userItemsSource.ID).ToList())
            {
                // registItem keeps the existing ID and name, then its values are written onto the
                // user record.
                registItem.ID = userItemsSource.ID;
                registItem.Name = userItemsSource.Name;
                ReflectionUtility.OverrideDifferentValueProperty(registItem, replacetarget);
            }
            List<OutdoorConditionByTime> replaceByTime = new List<OutdoorConditionByTime>();

            // setOutdoorConditionByTime turns the grid rows into hourly records carrying the
            // existing ID.
            replaceByTime = BM.PageData.DistrictData.OutdoorConditionDc.setOutdoorConditionByTime(registItemByTime, userItemsSource.ID);

            listIndex = 0;
            // Hourly records are paired by position: the nth existing user record with this ID
            // receives the nth converted record.
            foreach(OutdoorConditionByTime replacetargetByTime in BM.UserData.OutdoorConditionsByTime.Where(oc => oc.ID == userItemsSource.ID).ToList())
            {
                replaceByTime[listIndex].ID = userItemsSource.ID;
                ReflectionUtility.OverrideDifferentValueProperty(replaceByTime[listIndex++], replacetargetByTime);
            }
            // Saved after the user data has been rewritten and before the page lists are touched.
            BM.SaveUserData();

            // The now updated values of userItemsSource are written into registDistrict, which
            // becomes the selected item below.
            AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(userItemsSource, registDistrict);

            //datacontextのOutdoorConditionItemsSourceもBM.UserData.OutdoorConditionsに合わせて上書きする
            BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList.Where(oc => oc.ID == userItemsSource.ID).ToList().ForEach(
                item =>
                {
                    // Page copies of the daily entry with this ID receive registItem's values.
                    ReflectionUtility.OverrideDifferentValueProperty(registItem, item);
                });

            // Page hourly records with this ID are matched to the converted records by position
            // again, with listIndex starting over at 0.
            listIndex = 0;
            BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList.Where(oc => oc.ID == userItemsSource.ID).ToList().ForEach(
                item =>
                {
                    ReflectionUtility.OverrideDifferentValueProperty(replaceByTime[listIndex++], item);
                });

            // PageDataの比較元の値を書き換える
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = registDistrict;
            logger.Info(AlriDex.Common.LogUtility.GetEndLog(String.Format("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.ID:{2} - registItemByTime.Count:{3}", userItemsSource.ID, registDistrict.ID, registItem.ID, registItemByTime.Count)));
            return true;
        }

        /// <summary>
        /// Asks before registering, then gives the grid values a new ID, the next ViewOrder and the
        /// name box text, saves them with their hourly records and adds them to the page lists;
        /// returns false only when the user declines.
        /// </summary>
        private Boolean tryAddUserData(OutdoorCondition registDistrict, OutdoorCondition registItem, List<OutdoorConditionByTimeDc> registItemByTime)
        {
            if (MessageBox.Show("'" + txtOutdoorCondition.Text.ToString() + "' をユーザーデータとして登録します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // "いいえ"が選択された時
                return false;
            }

            logger.Info(AlriDex.Common.LogUtility.GetStartLog(String.Format("registDistrict.ID:{0} - registItem.ID:{1} - registItemByTime.Count:{2}", registDistrict.ID, registItem.ID, registItemByTime.Count)));
                ////入力新規作成の値を新規作成します。
            int newId = OutdoorConditionBindData.NewID();    //払い出しを追加しました
            // The next ViewOrder is one above the largest in user data, or 1 when there is none;
            // ViewOrders 1, 2, 5 give 6.
            var viewOrder = BM.UserData.OutdoorConditions.Count > 0 ? BM.UserData.OutdoorConditions.Max(s => s.ViewOrder) + 1 : 1;
            registItem.ID = newId;
            registItem.ViewOrder = viewOrder;
            registItem.Name = txtOutdoorCondition.Text;
              
            List<OutdoorConditionByTime> outdoorConditionByTimes = new List<OutdoorConditionByTime>();
            // The hourly grid rows become records carrying the new ID.
            outdoorConditionByTimes = BM.PageData.DistrictData.OutdoorConditionDc.setOutdoorConditionByTime(registItemByTime, registItem.ID);

            //レコードを追加して保存
            BM.UserData.OutdoorConditions.Add(registItem);
            // The entry and its hourly records are added to user data and then saved.
            BM.UserData.OutdoorConditionsByTime.AddRange(outdoorConditionByTimes);
            BM.SaveUserData();

            //画面のItemsSourceに値を追加
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource.Add(registItem);
            // The same registItem instance goes into BM.UserData and both page collections, since
            // OutdoorCondition is a class and Add stores the reference.
            BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList.Add(registItem);
            BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList.AddRange(outdoorConditionByTimes);

            // PageDataの比較元の値を書き換える
            BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = registItem;

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(String.Format("registDistrict.ID:{0} - registItem.ID:{1} - registItemByTime.Count:{2}", registDistrict.ID, registItem.ID, registItemByTime.Count)));

            return true;
        }

        #endregion

        #region 押下時の画面の状態処理に使うもの

        /// <summary>
        /// Txtのreadonly制御
        /// </summary>
        /// <param name="isReadOnly"></param>
        private void setTxtEnable(Boolean isReadOnly)
        {
            // True locks the name box; false unlocks it and moves focus to it with its text
            // selected for typing.
            txtOutdoorCondition.IsReadOnly = isReadOnly;
            if (isReadOnly == false)
            {
                txtOutdoorCondition.Focus();
                txtOutdoorCondition.SelectAll();
            }

            // The note box always takes the same read-only state as the name box.
            txtNote.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// ユーザーデータに存在するか検索
        /// </summary>
        /// <param name="name"></param>
        private Boolean checkUserData(string name = "")
        {
            // An empty name is never treated as user data; otherwise a user entry must have
            // exactly this Name, compared with string equality.
            if(name != "")
            {
                var replaceUserData = BM.UserData.OutdoorConditions.FindAll(x => x.Name == name).FirstOrDefault();
                if (replaceUserData != null)
                {
                    return true;
                }
            }
            return false;
        }

         /// <summary>
        /// 各3つのボタンの制御
        /// </summary>
        /// <param name="mode">viewモード</param>
        private void setBtnEnable(Presentation.PresentationUtility.ControlState mode)
        {
            // Each listed mode sets all three buttons; any other ControlState value leaves them as
            // they are.
            switch (mode)
            {
                case Presentation.PresentationUtility.ControlState.selectMaster:
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = true;
                    btnRegist.IsEnabled = false;
                    break;
                case Presentation.PresentationUtility.ControlState.edit:
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = false;
                    btnRegist.IsEnabled = true;
                    break;
                case Presentation.PresentationUtility.ControlState.selectUser:
                    btnDelete.IsEnabled = true;
                    btnEdit.IsEnabled = true;
                    btnRegist.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Txtのreadonly制御
        /// </summary>
        /// <param name="isReadOnly"></param>
        private void setTxtOutdoorConditionEnable(Boolean isReadOnly)
        {
            // Same as setTxtEnable, except that the note box is left unchanged.
            txtOutdoorCondition.IsReadOnly = isReadOnly;
            if(isReadOnly == false)
            {
                txtOutdoorCondition.Focus();
                txtOutdoorCondition.SelectAll();
            }
        }

        /// <summary>
        /// 変更前のPageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItemを書き換え用に作る
        /// </summary>
        /// <returns></returns>
        private OutdoorCondition getNewSelectedItem()
        {
            OutdoorCondition newSelectedItem = new OutdoorCondition();
            // The combo selection's values are written onto a fresh object whose ID is then forced
            // to -1, so the result reads as unsaved.
            AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(cmbOutdoorCondition.SelectedItem, newSelectedItem);
            newSelectedItem.ID = -1;
            return newSelectedItem;
        }

        #endregion

        #region 押下時の地区条件画面の状態処理に使うもの

        /// <summary>
        /// DesignDistrictのかぶっているデータをなくす
        /// </summary>
        private DesignDistrict getNewDesignDistrictSelectedItem()
        {
            DesignDistrict newSelectedItem = new DesignDistrict();
            // Same pattern for the selected design district: its values on a new DesignDistrict
            // with ID -1.
            AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem, newSelectedItem);
            newSelectedItem.ID = -1;
            return newSelectedItem;
        }
        #endregion

        #region 登録の可否

        /// <summary>
        /// 都市間の登録可否
        /// </summary>
        /// <returns></returns>
        private Boolean canRegist()
        {
            string ErrMsg = "";

            //マスタデータの検索

            var replaceMasterData = BM.MasterData.OutdoorConditions.FindAll(x => x.Name == txtOutdoorCondition.Text).ToList();
            // Master names are checked first, on an exact Name match, so a name shared with master
            // data is refused before the empty check runs.
            if (replaceMasterData.Count > 0)
            {
                ErrMsg = "'" + txtOutdoorCondition.Text.ToString() + "' は初期供給データです。上書きできません。\r\n地名を変更してください。";
                MessageBox.Show(ErrMsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name + System.Environment.NewLine + ErrMsg);
                return false;
            }
            // An empty name is refused with its own message and no log entry.
            if (txtOutdoorCondition.Text == "")
            {
                ErrMsg = "地名を入力してください。";
                MessageBox.Show(ErrMsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
        /// <summary>
        /// 新規登録画面の地区条件のコンボボックスに反映
        /// </summary>
        private void setDesignDistrictPage()
        {

            // Does nothing while this control is not loaded, outside searching status, or when no
            // design district is selected.
            if (!this.IsLoaded)
            {
                return;
            }

            ////地域区分の一覧から検索のパターンだけ反映
            if (WM.Status != WindowStatus.Searching)
            {
                return;
            }
            if(BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem == null)
            {
                return;
            }

            // A saved design district selection is replaced by an ID -1 copy, and
            // DesignDistrict.ID is also set to -1, so the district shows as unsaved.
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID != -1)
            {
                //新規登録状態としてDesignDistrictBindDataを初期化
                DesignDistrict newSelectedItem = new DesignDistrict();
                newSelectedItem = getNewDesignDistrictSelectedItem();
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = newSelectedItem;
                //初期化したDesignDistrictBindData.DesignDistrictSelectedItemのIDを変更
                BM.PageData.DistrictData.DesignDistrict.ID = -1;
            }

            // The design district then points at the current outdoor condition's ID; after the
            // edit button this is -1.
            BM.PageData.DistrictData.DesignDistrict.OutdoorConditionID = BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.ID;

            // On DesignConditionPage the district name box becomes writable, delete is disabled
            // and register enabled; each control is changed only if it is found.
            var designConditionPage = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();
            var designDistrictPage = designConditionPage as DesignConditionPage;
            var txtOutdoorCond = WPFUtility.FindChild<TextBox>(designDistrictPage, Constant.txtCombinationDistrict);
            if (txtOutdoorCond != null)
            {
                txtOutdoorCond.IsReadOnly = false;
            }
            var btnDel = WPFUtility.FindChild<Button>(designDistrictPage, Constant.btnDelete);
            if (btnDel != null)
            {
                btnDel.IsEnabled = false;
            }
            var btnReg = WPFUtility.FindChild<Button>(designDistrictPage, Constant.btnRegist);
            if (btnReg != null)
            {
                 btnReg.IsEnabled = true;
            }
        }
        
        #endregion

        #endregion


    }
}

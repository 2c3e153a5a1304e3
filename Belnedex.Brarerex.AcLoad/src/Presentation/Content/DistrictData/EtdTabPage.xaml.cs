using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.WPF;
using log4net;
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

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData
{
    /// <summary>
    /// 地区別データ:ETDタブ画面
    /// </summary>
    public partial class EtdTabPage : ContentUserControl
    {
        /// <summary>
        /// The logger is named after the declaring type, so every start and end log in this page
        /// carries the page's class name.
        /// </summary>
        ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        #region "地区別データ:ETDタブ変数"
        /// <summary>設定モードを保存するクラス変数</summary>
        private PresentationUtility.ControlState previewViewMode;
        /// <summary>選択中のETD地区を保存するクラス変数</summary>
        private Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict previewSelectedItem;
        #endregion

        #region "地区別データ:ETDタブ初期化処理"
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EtdTabPage() : this(null)
        {
            //現在表示しているページがデザインモードかどうかを知る場合
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Only the designer builds the XAML here. Init then returns at once because it
                // runs its own design-mode check, so the header setup and event wiring are
                // skipped. Outside the designer this constructor does nothing beyond the base
                // constructor with a null window manager.
                InitializeComponent();
                this.Init();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager">アプリケーションウインドウマネージャー</param>
        public EtdTabPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Init()
        {
            //現在表示しているページがデザインモードかどうかを知る場合
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // The return comes before base.Init, so in the designer neither the base setup nor
                // WM and BM are touched.
                return;
            }
            logger.Info(LogUtility.GetStartLog());
            base.Init();

            //ヘッダー作成
            makeHeader();

            //mainWindow.Loadedイベント
            WM.MainWindow.Loaded -= new RoutedEventHandler(mainWindow_Loaded);
            // Removing before adding keeps exactly one Loaded handler when Init runs more than
            // once. Removing a new delegate instance works because delegate equality compares the
            // target and the method.
            WM.MainWindow.Loaded += new RoutedEventHandler(mainWindow_Loaded);

            // ファイルロードイベントハンドラ差し替え
            BM.OnFileLoaded -= FileLoaded;
            // This handler is swapped the same way, so each file load calls FileLoaded once even
            // after repeated Init calls.
            BM.OnFileLoaded += FileLoaded;
            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// データバインド
        /// </summary>
        /// <param name="binder">対象のページが持つバインドマネージャ</param>
        public override void SetDataContext(BindManager binder)
        {
            // Only forwards to the base class; the bind manager comes from the base.
            base.SetDataContext(binder);
        }

        /// <summary>
        /// ETDヘッダー作成
        /// </summary>
        private void makeHeader()
        {
            //選択行スタイルを削除
            c1gridEtd.RowHeaderSelectedBackground = null;

            //データ列ヘッダー
            c1gridEtd.ColumnHeaders[0, 0] = "9時";
            // The four data columns are the hours held in each row's At09, At12, At14 and At16
            // properties, which cmbEtdDistrict_SelectionChanged clears for rows that have no data.
            c1gridEtd.ColumnHeaders[0, 1] = "12時";
            c1gridEtd.ColumnHeaders[0, 2] = "14時";
            c1gridEtd.ColumnHeaders[0, 3] = "16時";

            //行ヘッダー
            c1gridEtd.RowHeaders.Columns.Clear();
            // Three fixed 60-wide row header columns are built here. Their order matches the three
            // TopLeftCells captions and the three RowHeaderBinding names below.
            c1gridEtd.RowHeaders.Columns.Add(new Column());
            c1gridEtd.RowHeaders.Columns[0].Width = new GridLength(60);
            c1gridEtd.RowHeaders.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

            // Second row header column, filled from HeddType.
            c1gridEtd.RowHeaders.Columns.Add(new Column());
            c1gridEtd.RowHeaders.Columns[1].Width = new GridLength(60);
            c1gridEtd.RowHeaders.Columns[1].HorizontalAlignment = HorizontalAlignment.Center;

            // Third row header column, filled from HeddDirection.
            c1gridEtd.RowHeaders.Columns.Add(new Column());
            c1gridEtd.RowHeaders.Columns[2].Width = new GridLength(60);
            c1gridEtd.RowHeaders.Columns[2].HorizontalAlignment = HorizontalAlignment.Center;

            //行左ヘッダー
            c1gridEtd.TopLeftCells[0, 0] = "時期";
            // The captions sit over the row header columns at index 0 to 2, in the same order as
            // the bindings.
            c1gridEtd.TopLeftCells[0, 1] = "壁タイプ";
            c1gridEtd.TopLeftCells[0, 2] = "方位";

            // RowHeaderBinding lists the row properties for header columns 0, 1 and 2. These same
            // strings are later parsed into SeasonType, ETDWallType and DirectionTypes in
            // tryAddUserData.
            C1FlexGridEx flexGrid = new C1FlexGridEx(c1gridEtd)
            {
                RowHeaderBinding = { "HeddSeason", "HeddType", "HeddDirection" },
                IsReadOnlyRow = (int row, int col) =>
                {
                    // Every cell follows the district name box: whenever setTxtEnable makes it
                    // read-only, the whole grid is read-only too, whatever the row and column.
                    if (txtEtdDistrict.IsReadOnly) { return true; }
                    return false;
                },
            };
            // Called once the wrapper's binding list and read-only rule are set.
            flexGrid.Initialize();
        }
        #endregion

        #region "地区別データ:ETDタブ画面イベント"

        /// <summary>
        /// mainWidow.Loadedイベントハンドラ
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Defers the work to the first idle moment after the window has loaded, when the bound
            // selection is expected to be in place.
            ComponentDispatcher.ThreadIdle += OnLoadedIdle;
        }

        /// <summary>
        /// 初回表示時、ETD編集エリアにデータバインドされていない(Grid表示画面の一行目が強調表示されていない)状態のため、回避策として再設定を実施
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        private void OnLoadedIdle(object sender, EventArgs e)
        {
            // Unsubscribes first, so the snapshot is taken only once per Loaded event and not on
            // every later idle.
            ComponentDispatcher.ThreadIdle -= OnLoadedIdle;
            // Records the bound selection through ReflectionUtility.CopyInstance as the baseline
            // that OnHistoryResotored later restores.
            previewSelectedItem = ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict>(BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem);
        }

        /// <summary>
        /// ファイルロード完了時の処理
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        private void FileLoaded(object sender, EventArgs e)
        {
            // A file load replaces the bound data, so the snapshot and mode are taken again from
            // the newly bound selection.
            previewSelectedItem = ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict>(BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem);
            // An ID of -1 means an unregistered district, so the name box and grid become editable
            // (setTxtEnable(false)) and only the register button is enabled.
            if (previewSelectedItem.ID == -1) 
            { 
                setTxtEnable(false);
                this.previewViewMode = PresentationUtility.ControlState.edit;
                setBtnEnable(PresentationUtility.ControlState.edit);
            }
            else
            {
                // A registered district is shown read-only. Its mode depends on whether its name
                // is in the user store: for example, a name found only in master data gives
                // selectMaster, which enables only the edit button and the room temperature box.
                setTxtEnable(true);
                bool isUserData = checkUserData(previewSelectedItem.Name);
                this.previewViewMode = isUserData ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
                setBtnEnable(isUserData ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);
            }
        }

        #endregion

        #region "地区別データ:ETDタブ処理メソッド"
        /// <summary>
        /// Viewから別タブに画面遷移する前処理
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        /// <remarks>AppWindowManager.UnNavigatedPageで呼び出される</remarks>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Only navigation whose source is DistrictDataPage updates the snapshot. Any other
            // source returns right after logging.
            logger.Info(LogUtility.GetStartLog());
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }
            // The snapshot and mode stored here are what OnHistoryResotored reapplies when the
            // user comes back.
            previewSelectedItem = ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict>(BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem);
            // An unregistered selection is remembered as edit mode; otherwise user or master mode
            // is decided from the name currently in the text box.
            if (previewSelectedItem.ID == -1)
            {
                this.previewViewMode = PresentationUtility.ControlState.edit;
            }
            else
            {
                // This check uses the text box, not the snapshot's Name, so a name typed but not
                // registered counts as master mode here.
                bool isUserData = checkUserData(txtEtdDistrict.Text);
                this.previewViewMode = isUserData ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }
            logger.Info(LogUtility.GetEndLog());
        }
        /// <summary>
        /// Viewから別タブに画面遷移する後処理
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        /// <remarks>AppWindowManager.NavigatingPageで呼び出される</remarks>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Runs only for navigation whose source is DistrictDataPage, and then decides the mode
            // from this page's name box.
            logger.Info(LogUtility.GetStartLog());
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }
            // When this page is editable, edit mode is kept only if the combination district box
            // on DesignConditionPage is editable as well.
            if (!txtEtdDistrict.IsReadOnly)
            {
                TextBox txtCombinationDistrict = WPFUtility.FindChild<TextBox>(WM.Pages.OfType<Content.DesignCondition.DesignConditionPage>()
                    .FirstOrDefault(), Common.Constant.txtCombinationDistrict);
                // If that box cannot be found, the method returns at once, so neither the mode nor
                // the snapshot is updated on this path.
                if (txtCombinationDistrict == null) { return; }
                if (txtCombinationDistrict.IsReadOnly == false)
                {
                    // Leaves the name box and grid editable and stores edit mode for the restore
                    // step.
                    setTxtEnable(false);
                    this.previewViewMode = PresentationUtility.ControlState.edit; 
                }
            }
            else
            {
                // In read-only state the mode comes from whether the shown name exists in the user
                // store.
                bool isUserData = checkUserData(txtEtdDistrict.Text);
                this.previewViewMode = isUserData ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }
            // The snapshot is taken after the mode is decided, on both the edit path and the
            // read-only path.
            previewSelectedItem = ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict>(BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem);
            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// ビュー画面復元時の処理
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        /// <remarks> AppWindowManager.Restored()で呼び出される</remarks>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            // Restores only when the page being returned to is the design condition page or the
            // district data page. For other pages the saved state is left for a later restore.
            logger.Info(LogUtility.GetStartLog());
            base.OnHistoryResotored(sender, e);

            // Types are compared exactly, so subclasses of those pages do not count.
            if (WM.NavigatedPage.GetType() != typeof(Content.DesignCondition.DesignConditionPage)
                && WM.NavigatedPage.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            // 地区一覧更新
            List<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict> itemsSourceList = ReflectionUtility.CopyInstance<List<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict>>(BM.MasterData.EtdDistricts);
            itemsSourceList.AddRange(BM.UserData.EtdDistricts);
            // A new ObservableCollection replaces the bound list, so the combo box sees districts
            // added or removed while the user was away.
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource = new ObservableCollection<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict>(itemsSourceList);

            // 選択中の地区名を残す
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = previewSelectedItem;

            // 前処理の時と異なるとき必要が必要（他裁判を作成後地区データを作成時、新規エリアにしないといけない）
            if (BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource.Where(x => x.ID == previewSelectedItem.ID).Count() == 0)
            {
                BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.ID = -1;
                this.previewViewMode = PresentationUtility.ControlState.edit;
            }
            // 各ボタンの設定
            setBtnEnable(previewViewMode);
            setTxtEnable(previewViewMode != PresentationUtility.ControlState.edit);

            // Viewページのデータコンテキスト変更（復元）を伝える
            WM.IsViewPageDataContextChanged = false;
            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 地区名の選択
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        private void cmbEtdDistrict_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised while the window is loading are ignored. HasFlag is used
            // because Loading may be combined with other status bits.
            if (WM.Status.HasFlag(WindowStatus.Loading)) { return; }
            var cmb = sender as ComboBox;
            if (cmb == null) { return; }
            // Outside View status only the grid redraw at the end runs.
            if (WM.Status == WindowStatus.View)
            {
                // 選択したアイテム
                var cmbSelectedItem = cmb.SelectedItem as Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict;
                // Nothing is done for an empty selection or the unregistered entry (ID -1).
                if (cmbSelectedItem == null || cmbSelectedItem.ID == -1)    // 地区名がNULLの場合は終了
                { return; }
                // 前回の温度を取得
                var temp = BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value;
                bool isUserData = checkUserData(cmbSelectedItem.Name);
                if (isUserData)
                {
                    // ユーザーデータの場合、セッターからユーザーの温度を取得
                    temp = BM.PageData.DistrictData.ETDDc.EtdItemsSource
                        .First(x => x.DistrictID == cmbSelectedItem.ID).RoomTemp;
                }

                // IndexをDC側に追加する。
                var itemsSourceIndex = 0;
                // Copies the matching ETD rows for this district and temperature onto the display
                // rows by position. Row k of the filtered list overwrites EtdDcItemsSource[k], and
                // itemsSourceIndex ends at the number of rows copied.
                BM.PageData.DistrictData.ETDDc.EtdItemsSource
                    .FindAll(x => x.DistrictID == cmbSelectedItem.ID && x.RoomTemp == temp)
                    .ForEach(item =>
                    {
                        ReflectionUtility.OverrideDifferentValueProperty(item, BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[itemsSourceIndex++]);
                    });

                // 地区未選択時対応、Etdの数だけ末端挿入を行う
                for (int i = itemsSourceIndex; i < Enum.GetNames(typeof(Belnedex.CommonEntity.Building.DirectionTypes)).Length * (Enum.GetNames(typeof(Belnedex.Brarerex.AcLoad6.Model.ETDWallType)).Length - 1); i++)
                {
                    //データの時間ごとを空想
                    BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At09 = null;
                    // The 12, 14 and 16 o'clock columns are cleared the same way as 9 o'clock.
                    BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At12 = null;
                    BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At14 = null;
                    BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At16 = null;
                }
                //設定モードを変更
                setTxtEnable(true);
                // Only user districts overwrite the bound room temperature, with a new
                // EnumValueNameDc holding the value read from their ETD rows.
                if (isUserData)
                {
                    // 地区未選択時はセットしない
                    var cmbSelectedRoomTemp = new EnumValueNameDc<Belnedex.Brarerex.AcLoad6.Model.ETDRoomTempType>()
                    { Value = temp };
                    BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp = cmbSelectedRoomTemp;
                }
                //ボタン(DistrictDataWindowと連動)
                setBtnEnable(isUserData ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);

                // 計算条件:地区タブの表示を切り替える
                setDesignDistrictPage();
            }
            // 強調表示(再描画)
            c1gridEtd.Invalidate();
        }

        /// <summary>
        /// 削除ボタ(非活性化)
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // ユーザーデータから削除するか確認する
            if (MessageBox.Show("'" + txtEtdDistrict.Text.ToString() + "' をユーザーデータから削除します。"
                , Common.Constant.AppTitle, MessageBoxButton.YesNo
                , MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }
            logger.Info(LogUtility.GetStartLog());

            // 初期設定を選択状態にするため、データ切替前にSelectedItemをnull化する
            Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict tempSelectedItem = new Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict();
            tempSelectedItem = getNewSelectedItem();
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = null;
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = tempSelectedItem;

            //地区情報削除(ユーザーデータ)
            Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict deleteEtdd = BM.UserData.EtdDistricts.Where(etd => etd.Name == txtEtdDistrict.Text).FirstOrDefault();
            BM.UserData.EtdDistricts.Remove(deleteEtdd);

            //表示順序を更新
            int viewOrderNum = 0;
            // Renumbers the remaining user districts 1..n in list order. For example, orders 1, 2,
            // 3 with the second deleted become 1, 2.
            foreach (var one in BM.UserData.EtdDistricts)
            {
                one.ViewOrder = ++viewOrderNum;
            }
            //ETD情報削除(ユーザーデータ)
            var deleteEtds = BM.UserData.Etds.Where(etd => etd.DistrictID == deleteEtdd.ID).ToList();
            foreach(var deleteEtd in deleteEtds)
            {
                BM.UserData.Etds.Remove(deleteEtd);
            }
            //変更を保存
            BM.SaveUserData();

            // ページに反映
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource.Remove(deleteEtdd);
            foreach (var deleteEtd in deleteEtds)
            {
                BM.PageData.DistrictData.ETDDc.EtdItemsSource.Remove(deleteEtd);
            }
            // 各ボタンの設定
            setTxtEnable(false);
            setBtnEnable(PresentationUtility.ControlState.edit);

            // 強調表示(再描画)
            c1gridEtd.Invalidate();

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 編集ボタン(非活性化)
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Answering No leaves the district unchanged and read-only.
            if (MessageBox.Show("'" + txtEtdDistrict.Text.ToString() + "' を編集可能にします。"
                , Common.Constant.AppTitle, MessageBoxButton.YesNo
                , MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }
            // 初期設定を選択状態にするため、データ切替前にSelectedItemをnull化する
            Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict tempSelectedItem = new Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict();
            tempSelectedItem = getNewSelectedItem();
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = null;
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = tempSelectedItem;
            // 各ボタンの設定
            setTxtEnable(false);
            setBtnEnable(PresentationUtility.ControlState.edit);

            // 計算条件:地区タブの表示を切り替える
            setDesignDistrictPage();

            // 強調表示(再描画)
            c1gridEtd.Invalidate();

            // 読取専用行を解除
            foreach (Row map in c1gridEtd.Rows)
            {
                map.IsReadOnly = false;
            }

            // Viewページのデータコンテキスト変更を伝える
            WM.IsViewPageDataContextChanged = true;
        }

        /// <summary>
        /// 登録ボタン(非活性化)
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // Focus is moved from this button afterwards, so the handler needs the Button sender.
            // Any other sender makes it do nothing.
            var btn = sender as Button;
            if (btn == null) { return; }
            //編集不可の場合は終了する
            if (canRegist() == false) { return; }

            //登録する値を保管
            Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict registDistrict = ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict>(BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem);
            List<EtdDc> registItems = ReflectionUtility.CopyInstance<List<EtdDc>>(BM.PageData.DistrictData.ETDDc.EtdDcItemsSource);
            // An existing user district with the same name means overwrite; otherwise a new user
            // district is added.
            Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict userItemsSource = BM.UserData.EtdDistricts
                .FindAll(x => x.Name == txtEtdDistrict.Text).FirstOrDefault();

            if (BM.UserData.EtdDistricts.Count > 0 && userItemsSource != null)
            {
                bool isSuccesed = tryUpdateUserData(userItemsSource, registDistrict, registItems);
                // A false result means the user declined the confirmation, so the page stays in
                // edit mode.
                if (isSuccesed == false) { return; }
            }
            else
            {
                bool isSuccesed = tryAddUserData(registDistrict, registItems);
                if (isSuccesed == false) { return; }
            }
            // 反映後のため編集状態を解除
            setTxtEnable(true);
            setBtnEnable(PresentationUtility.ControlState.selectUser);

            //テキストボックスのフォーカスを次に移動
            btn.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            //コンボボックスを選択した状態にする
            cmbEtdDistrict.SelectedValue = registDistrict.ID;
        }

        /// <summary>
        /// 室温の選択変更イベント
        /// </summary>
        /// <param name="sender">以下の様なコントロール
        ///                      ・ GridViewColumn、ou GridViewColumnHeader
        ///                      ・ Page
        ///                      ・ Window</param>
        /// <param name="e">イベント</param>
        private void cmbRoomTemp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Room temperature changes are handled only in View status.
            if (this.WM.Status != WindowStatus.View)
            {
                return;
            }
            var selectedTemp = BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value;
            bool isUserData = checkUserData(txtEtdDistrict.Text);
            //ユーザーデータかどうか判別
            if (isUserData)
            {
                // For a user district the temperature is stamped onto every display row, and only
                // while the district is being edited. A read-only user district keeps its rows as
                // they are.
                if (txtEtdDistrict.IsReadOnly == false)
                {
                    BM.PageData.DistrictData.ETDDc.EtdDcItemsSource.ForEach(x => x.RoomTemp = selectedTemp);
                }
            }
            else
            {
                //IndexをDC側に追加する。
                var itemsSourceIndex = 0;
                // For a master district the display rows are reloaded from the ETD rows of the
                // same district (taken from the first display row's DistrictID) at the newly
                // selected temperature, copied by position as in cmbEtdDistrict_SelectionChanged.
                // Rows past the matches are not cleared here.
                BM.PageData.DistrictData.ETDDc.EtdItemsSource
                    .FindAll(x => x.DistrictID == BM.PageData.DistrictData.ETDDc.EtdDcItemsSource.First().DistrictID && x.RoomTemp == selectedTemp)
                    .ForEach(item =>
                    {
                        ReflectionUtility.OverrideDifferentValueProperty(item, BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[itemsSourceIndex++]);
                    });
            }
            // 強調表示(再描画)
            c1gridEtd.Invalidate();
        }

        /// <summary>
        /// ユーザーDBの地区、ETDを上書き
        /// </summary>
        /// <param name="userItemsSource">ユーザーDBから抽出した地区情報</param>
        /// <param name="registDistrict">編集画面から取得した地区情報</param>
        /// <param name="registItem">編集画面から取得したETD情報</param>
        /// <returns>設定処理を完了したかの成否</returns>
        private bool tryUpdateUserData(Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict userItemsSource
            , Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict registDistrict
            , List<EtdDc> registItem)
        {
            // Answering No returns false, so btnRegist_Click leaves the page in edit mode and
            // saves nothing.
            if (MessageBox.Show("'" + txtEtdDistrict.Text.ToString() + "' は既に存在します。上書きしますか？"
                , Common.Constant.AppTitle, MessageBoxButton.YesNo
                , MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return false;
            }
            logger.Info(LogUtility.GetStartLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}", userItemsSource.ID, registDistrict.ID, registItem.Count));
            // ユーザーDBを最新設定で上書き
            BM.UserData.EtdDistricts.Where(etd => etd.ID == userItemsSource.ID)
                .ToList().ForEach(replacetargetDistrict => 
                {
                    replacetargetDistrict.Note = this.txtNote.Text;
                });
            // 地区IDと順序を分割前から取得
            registDistrict.ID = userItemsSource.ID;
            registDistrict.ViewOrder = userItemsSource.ViewOrder;
            //取得したIDからETDのデータを更新
            var listIndex = 0;
            // Pairs the stored ETD rows of this district with the edited rows by position: stored
            // row k receives registItem[k]. registItem must therefore hold at least as many
            // entries as there are stored rows, in the same order.
            foreach (var etd in BM.UserData.Etds.Where(etd => etd.DistrictID == userItemsSource.ID).ToList())
            {
                registItem[listIndex].DistrictID = userItemsSource.ID;
                ReflectionUtility.OverrideDifferentValueProperty(registItem[listIndex++], etd);
            }
            // Saves after the district note and ETD rows are updated but before the bound district
            // object gets the edited values.
            BM.SaveUserData();
            // 新タブ作成対策で、データバインドしているlistをクリアせず、プロパティを上書きすることにで疑似更新
            ReflectionUtility.OverrideDifferentValueProperty(userItemsSource, registDistrict);

            listIndex = 0;
            // The page's ETD list is refreshed by position too, but only for rows at the currently
            // selected room temperature, while the user store update above took every row of the
            // district.
            BM.PageData.DistrictData.ETDDc.EtdItemsSource.Where(
                etd => etd.DistrictID == userItemsSource.ID && etd.RoomTemp == BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value)
                .ToList().ForEach(item =>
                {
                    ReflectionUtility.OverrideDifferentValueProperty(registItem[listIndex++], item);
                });
            // データバインド先の更新
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = registDistrict;
            logger.Info(LogUtility.GetEndLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}", userItemsSource.ID, registDistrict.ID, registItem.Count));
            return true;
        }

        /// <summary>
        /// ユーザーデータを追加する。
        /// </summary>
        /// <param name="registDistrict">編集画面から取得した地区情報</param>
        /// <param name="registItem">編集画面から取得したETD情報</param>
        /// <returns>設定処理を完了したかの成否</returns>
        private bool tryAddUserData(Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict registDistrict, List<EtdDc> registItem)
        {
            //追加するかなどの確認メッセージ
            if (MessageBox.Show("'" + txtEtdDistrict.Text.ToString() + "' をユーザーデータとして登録します。"
                , Common.Constant.AppTitle, MessageBoxButton.YesNo
                , MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return false;
            }
            logger.Info(LogUtility.GetStartLog("registDistrict.ID:{0} - registItem.Count:{1}", registDistrict.ID, registItem.Count));
            //Rev更新
            int districtMaxID = EtdDistrictBindData.NewID();

            //地区情報追加(ユーザーデータ)
            int viewOrderNum = BM.UserData.EtdDistricts.Count > 0 ? BM.UserData.EtdDistricts.Max(s => s.ViewOrder) + 1 : 1;
            registDistrict.ID = districtMaxID;
            registDistrict.ViewOrder = viewOrderNum;
            registDistrict.Name = txtEtdDistrict.Text;
            //ETD情報追加(ユーザーデータ)
            int addCount = 0;
            List<Belnedex.Brarerex.AcLoad6.Model.Entity.Etd> addUserEtds = new List<Belnedex.Brarerex.AcLoad6.Model.Entity.Etd>();
            // Builds one new ETD row per display row. Season, wall type and direction are parsed,
            // ignoring case, from the row header strings, and Enum.Parse throws if a header does
            // not name a value of its enum.
            foreach (var item in registItem)
            {
                item.DistrictID = districtMaxID;

                addUserEtds.Add(new Belnedex.Brarerex.AcLoad6.Model.Entity.Etd());
                // Every new row gets the room temperature currently selected on the page.
                addUserEtds[addCount].RoomTemp = BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value;
                addUserEtds[addCount].Season = (Belnedex.Brarerex.AcLoad6.Model.SeasonType)Enum.Parse(typeof(Belnedex.Brarerex.AcLoad6.Model.SeasonType)
                    , item.HeddSeason, true);
                addUserEtds[addCount].WallType = (Belnedex.Brarerex.AcLoad6.Model.ETDWallType)Enum.Parse(typeof(Belnedex.Brarerex.AcLoad6.Model.ETDWallType)
                    , item.HeddType, true);
                addUserEtds[addCount].Direction = (Belnedex.CommonEntity.Building.DirectionTypes)Enum.Parse(typeof(Belnedex.CommonEntity.Building.DirectionTypes)
                    , item.HeddDirection, true);
                // The display row's remaining values are then copied onto the new ETD row.
                ReflectionUtility.OverrideDifferentValueProperty(item, addUserEtds[addCount++]);
            }
            // The district and its rows are added to the user store and saved before the page
            // lists are updated.
            BM.UserData.EtdDistricts.Add(registDistrict);
            BM.UserData.Etds.AddRange(addUserEtds);
            BM.SaveUserData();

            // ページに反映を行う。
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource.Add(registDistrict);
            // The same row objects are added to the page's ETD list, so later overwrites of the
            // user store also reach the page.
            BM.PageData.DistrictData.ETDDc.EtdItemsSource.AddRange(addUserEtds);
            // IDが固定になる直前まで地区編集データ側のみだったので、地区計算条件タブと連結する部分だけ切り出し
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = registDistrict;
            logger.Info(LogUtility.GetEndLog("registDistrict.ID:{0} - registItem.Count:{1}", registDistrict.ID, registItem.Count));
            return true;
        }

        /// <summary>
        /// xaml上のtextboxの書き込み、編集不可の制御
        /// </summary>
        /// <param name="isReadOnly">true 読取専用 / false 編集可能</param>
        private void setTxtEnable(bool isReadOnly)
        {
            // A single flag drives the name box, the note box and, through IsReadOnlyRow in
            // makeHeader, the whole grid.
            txtEtdDistrict.IsReadOnly = isReadOnly;
            // 設定モードの場合は、文字列を選択する
            if (!isReadOnly) { txtEtdDistrict.Focus(); txtEtdDistrict.SelectAll(); }
            txtNote.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// ユーザーデータのチェック
        /// </summary>
        /// <param name="name">各々のタブの地区名</param>
        /// <returns>true:ユーザーデータ  false:初期データ</returns>
        private bool checkUserData(string name = "")
        {
            // Returns true only for a non-empty name that exactly matches (case-sensitively) a
            // district in the user store. Master data is not checked, so a name found only in
            // master data returns false.
            if (name != "" && BM.UserData.EtdDistricts.FindAll(x => x.Name == name)
                        .FirstOrDefault() != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// ボタンの制御
        /// </summary>
        /// <param name="mode">設定モード</param>
        private void setBtnEnable(PresentationUtility.ControlState mode)
        {
            // Sets the three buttons and the room temperature box for each mode. Any other mode
            // leaves all four controls as they are.
            switch (mode)
            {
                // Master district: only edit is allowed, and the room temperature box stays
                // enabled so other temperatures can be viewed.
                case PresentationUtility.ControlState.selectMaster:
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = true;
                    btnRegist.IsEnabled = false;
                    cmbRoomTemp.IsEnabled = true;
                    break;
                // Edit: only register is allowed, and the temperature box stays enabled for
                // choosing the temperature to save.
                case PresentationUtility.ControlState.edit:
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = false;
                    btnRegist.IsEnabled = true;
                    cmbRoomTemp.IsEnabled = true;
                    break;
                // User district: delete and edit are allowed, and the temperature box is disabled.
                case PresentationUtility.ControlState.selectUser:
                    btnDelete.IsEnabled = true;
                    btnEdit.IsEnabled = true;
                    btnRegist.IsEnabled = false;
                    cmbRoomTemp.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 選択中の地区データを初期化する。
        /// </summary>
        /// <returns>初期化したBM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem</returns>
        private Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict getNewSelectedItem()
        {
            // Copies the current selection's values onto a fresh object, then sets ID to -1, so
            // the name and other values are kept but the district counts as unregistered.
            var tempSelectedItem = new Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict();
            ReflectionUtility.OverrideDifferentValueProperty(BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem
                , tempSelectedItem);
            tempSelectedItem.ID = -1;
            return tempSelectedItem;
        }

        /// <summary>
        /// 選択中の地区計算条件データを初期化する。
        /// </summary>
        /// <returns>初期化したBM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem</returns>
        /// <remarks>計算条件:地区タブを表示するものであるためEtdのデータは維持する</remarks>
        private Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict getNewDesignDistrictSelectedItem()
        {
            // Same pattern for the design district: values are kept, and ID -1 marks it as
            // unregistered.
            var tempSelectedItem = new Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict();
            ReflectionUtility.OverrideDifferentValueProperty(BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem
                , tempSelectedItem);
            tempSelectedItem.ID = -1;
            return tempSelectedItem;
        }

        /// <summary>
        /// 登録可能か検査
        /// </summary>
        private bool canRegist()
        {
            // Both checks run, so one click can show two messages.
            String errorMsg = "";
            bool isSuccess = true;
            // マスタにデータがある場合は上書きできない
            // nullかどうか調べる　見つからない場合は地区名を入力してくださいと表示する
            List<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict> masterDistrics = new List<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict>(
                BM.MasterData.EtdDistricts.FindAll(x => x.Name == txtEtdDistrict.Text));
            // Any exact name match in master data blocks registering. A name that matches only a
            // user district is allowed and is handled as an overwrite.
            if (masterDistrics.Count > 0)
            {
                errorMsg = "'" + txtEtdDistrict.Text.ToString() + "' は初期供給データです。上書きできません。"
                    + "\r\n地区名を変更してください。";
                MessageBox.Show(errorMsg, Common.Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Only the master-data rejection is written to the debug log.
                logger.Debug(MethodBase.GetCurrentMethod().Name + Environment.NewLine + errorMsg);
                isSuccess = false;
            }

            // An empty name is rejected. A name made only of spaces passes this check.
            if (txtEtdDistrict.Text == "")
            {
                errorMsg = "地区名を入力してください。";
                MessageBox.Show(errorMsg, Common.Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                isSuccess = false;
            }
            // Returns true only when neither check failed.
            return isSuccess;
        }

        /// <summary>
        /// 計算条件:地区タブを選択状態、または、過度地区IDなどを更新する。
        /// </summary>
        private void setDesignDistrictPage()
        {
            // Does nothing before the page is loaded, outside View status, or when no design
            // district is selected.
            if (this.IsLoaded == false) { return; }
            if (WM.Status != WindowStatus.View) { return; }
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem == null) { return; }
            

            // A registered design district is replaced by an ID -1 copy (null first, so bindings
            // see the change), and the design district entity's ID is reset to -1 as well.
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID != -1)
            {
                // 表示条件DCを初期化
                Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict tempSelectedItem = new Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict();
                tempSelectedItem = getNewDesignDistrictSelectedItem();
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = tempSelectedItem;

                // 地区区分の計算条件:地区IDは初期化時-1となるので、再読み込み前に初期化する
                BM.PageData.DistrictData.DesignDistrict.ID = -1;
            }
            
            // 現在の地区区分IDを計算条件:地区に設定
            BM.PageData.DistrictData.DesignDistrict.EtdDistrictID = BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.ID;

            // 計算条件:地区タブを再選択状態にした際に、
            // 判定^を変更できる状態でないと想定外の動きをしたため、専用処理で再現させる。
            var parentForm = WM.Pages.OfType<Content.DesignCondition.DesignConditionPage>()
                .FirstOrDefault();
            // 読み取り専用解除
            TextBox txtCombinationDistrict = WPFUtility.FindChild<TextBox>(parentForm
                , Common.Constant.txtCombinationDistrict);
            // Makes the combination district box editable, which OnNavigating later checks to keep
            // this page in edit mode.
            if (txtCombinationDistrict != null)
            {
                txtCombinationDistrict.IsReadOnly = false;
            }
            // 削除禁止(ここで地区の計算条件を削除してしまうと通常の設定で不都合が生じるため)
            Button btnDelete = WPFUtility.FindChild<Button>(parentForm
    , Common.Constant.btnDelete);
            // Disables the delete button on the design condition page.
            if (btnDelete != null)
            {
                btnDelete.IsEnabled = false;
            }
            // 反映可能に
            Button btnRegist = WPFUtility.FindChild<Button>(parentForm
    , Common.Constant.btnRegist);
            // Enables the register button on the design condition page so the new link can be
            // saved there.
            if (btnRegist != null)
            {
                btnRegist.IsEnabled = true;
            }
        }
        #endregion
    }
}

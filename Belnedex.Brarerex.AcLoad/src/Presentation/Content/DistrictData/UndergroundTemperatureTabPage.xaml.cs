/*
 * Code-behind for a tab page that shows underground temperatures per depth in a grid and lets the
 * user pick a master or user record, make it editable, register or overwrite it as user data, or
 * delete it. The combo box, the three buttons and the text boxes all work on the selected item and
 * row lists held in BM.PageData.DistrictData. Two fields keep a snapshot of the selected item and
 * the page mode. They are set on file load, on navigation and after the main window loads, and
 * they are replayed when window history is restored. Any change that puts this page into edit mode
 * also puts the design-district selection on DesignConditionPage into its new-entry state and
 * unlocks that page's input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using Belnedex.Brarerex.AcLoad.Presentation.Content.DesignCondition;


namespace Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData
{
    /// <summary>
    /// UndergroundTemperatureTabPage.xaml の相互作用ロジック
    /// </summary>
    public partial class UndergroundTemperatureTabPage : ContentUserControl
    {
        /// <summary>
        /// Page mode to restore later. It is written by FileLoaded, OnUnNavigating and
        /// OnNavigating, and read by OnHistoryResotored to reset the buttons and text boxes.
        /// </summary>
        private PresentationUtility.ControlState previewViewMode;
        /// <summary>
        /// Result of CopyInstance on the bound selected item, taken at the same moments as
        /// previewViewMode. OnHistoryResotored puts it back as the selected item.
        /// </summary>
        private Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature previewSelectedItem;

        /// <summary>
        /// Chains to the manager constructor with null; the grid and handlers are set up here only
        /// when running inside the designer.
        /// </summary>
        public UndergroundTemperatureTabPage() : this((AppWindowManager)null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// 地温画面を表示
        /// </summary>
        /// <param name="appWindowManager">ウィンドウ管理</param>
        public UndergroundTemperatureTabPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }


        //通知クラス
        private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Returns at once in the designer, so the WM and BM members are touched only at run time.
        /// </summary>
        public override void Init()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            base.Init();

            // Headers are built before any handler is attached, so the grid layout exists before
            // data arrives.
            makeHeader();

            // Each handler is removed before it is added, so calling Init more than once still
            // leaves exactly one subscription to each event.
            WM.MainWindow.Loaded -= new RoutedEventHandler(mainWindow_Loaded);
            WM.MainWindow.Loaded += new RoutedEventHandler(mainWindow_Loaded);

            BM.OnFileLoaded -= new EventHandler(FileLoaded);
            BM.OnFileLoaded += new EventHandler(FileLoaded);

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        /// <summary>
        /// C1グリッドヘッダ設定
        /// </summary>
        private void makeHeader()
        {
            // Clears the highlight brush for a selected row header.
            c1gridUndergroundTemp.RowHeaderSelectedBackground = null;

            var cc = c1gridUndergroundTemp.ColumnHeaders;
            // Writes one header per UndergroundDepthType value into row 0, moving one column right
            // each time, in the order Enum.GetValues returns the values.
            int r = 0, c = 0;
            foreach (var key in Enum.GetValues(typeof(UndergroundDepthType)))
            {
                cc[r, c++] = Constant.GroundDepthName((UndergroundDepthType)key);
            }

            var rh = c1gridUndergroundTemp.RowHeaders;
            // Replaces the row-header columns with a single centred column 110 wide; the top-left
            // cell above it holds the depth caption.
            rh.Columns.Clear();
            rh.Columns.Add(new C1.WPF.FlexGrid.Column());
            rh.Columns[0].Width = new GridLength(110);
            rh.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            c1gridUndergroundTemp.TopLeftCells[0, 0] = "地表面よりの深さ";

            // The wrapper binds row headers to "HeddTemp". Its read-only rule follows the district
            // name box: cells are read-only whenever that box is read-only, so the grid can be
            // edited only after setTxtEnable(false).
            var fgWrapper = new C1FlexGridEx(c1gridUndergroundTemp)
            {
                RowHeaderBinding = {
                    "HeddTemp"
                },
                IsReadOnlyRow = ((row, col) =>
                {
                    if (txtUndergroundTempDistrict.IsReadOnly)
                    {
                        return true;
                    }
                    return false;
                }),
            };

            // Initialize is called after every property on the wrapper has been set.
            fgWrapper.Initialize();
        }

        /// <summary>
        /// 画面初期化
        /// </summary>
        void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Takes the snapshot on the next dispatcher idle instead of inside the Loaded event
            // itself.
            System.Windows.Interop.ComponentDispatcher.ThreadIdle += new EventHandler(OnLoadedIdle);
        }

        private void OnLoadedIdle(object sender, EventArgs e)
        {
            // Detaches itself first, so the snapshot is taken once for each Loaded event.
            System.Windows.Interop.ComponentDispatcher.ThreadIdle -= new EventHandler(OnLoadedIdle);

            previewSelectedItem = AlriDex.Common.ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature>(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem, true);
        }

        /// <summary>
        /// ファイル読み込み時
        /// </summary>
        private void FileLoaded(object sender, EventArgs e)
        {
            // A selected ID of -1 marks a new, unregistered entry. Such an entry opens in edit
            // mode with only the register button enabled. Any other ID locks the text boxes and
            // picks the user or master button set by looking up the item's name in user data.
            previewSelectedItem = AlriDex.Common.ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature>(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem, true);
            if (previewSelectedItem.ID == -1)
            {
                setTxtEnable(false);
                previewViewMode = PresentationUtility.ControlState.edit;
                setBtnEnable(PresentationUtility.ControlState.edit);
                return;
            }
            else
            {
                setTxtEnable(true);
                var isUser = checkUserData(previewSelectedItem.Name);
                previewViewMode = isUser ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
                setBtnEnable(isUser ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);
                return;
            }
        }

        /// <summary>
        /// 地図タブページから移動時
        /// </summary>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            // Does nothing unless the navigation comes from DistrictDataPage.
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
                return;
            }

            // The mode is derived from the text box, not from the item name as in FileLoaded, so a
            // name typed but not yet registered counts as master.
            previewSelectedItem = AlriDex.Common.ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature>(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem, true);
            if (previewSelectedItem.ID == -1)
            {
                previewViewMode = PresentationUtility.ControlState.edit;
            }
            else
            {
                var isUser = checkUserData(txtUndergroundTempDistrict.Text);
                previewViewMode = isUser ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// 他のタブページからの移入時
        /// </summary>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            // Does nothing unless the navigation comes from DistrictDataPage.
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
                return;
            }

            //設計用地点台帳入力時は強制的に編集モードにする
            if (!txtUndergroundTempDistrict.IsReadOnly)
            {
                // The district name box is editable here, so this page is in edit mode. The mode
                // is forced to edit only when DesignConditionPage's combination-district box is
                // also editable. If that box cannot be found, the method returns before the
                // snapshot below is refreshed.
                var t = WPFUtility.FindChild<TextBox>(WM.Pages.OfType<DesignConditionPage>().FirstOrDefault(), Constant.txtCombinationDistrict);
                if (t == null)
                {
                    return;
                }
                else
                {
                    if (!t.IsReadOnly)
                    {
                        setTxtEnable(false);
                        previewViewMode = PresentationUtility.ControlState.edit;
                    }
                }
            }

            //表示モード別でボタンエリア設定
            else
            {
                // The name box is read-only, so the mode is user or master, depending on whether
                // the shown name exists in user data.
                var isUser = checkUserData(txtUndergroundTempDistrict.Text);
                previewViewMode = isUser ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }

            // The snapshot is refreshed last, after the mode has been decided.
            previewSelectedItem = AlriDex.Common.ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature>(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem, true);

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// WindowStateが履歴復元時処理
        /// </summary>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));
            base.OnHistoryResotored(sender, e);

            // Runs only when the page being restored is DesignConditionPage or DistrictDataPage.
            if (WM.NavigatedPage.GetType() != typeof(DesignConditionPage) && WM.NavigatedPage.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
                return;
            }

            // Rebuilds the combo source with master records first and user records after them,
            // then puts back the snapshot as the selected item.
            var list = AlriDex.Common.ReflectionUtility.CopyInstance<List<Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature>>(BM.MasterData.UndergroundTemps, true);
            list.AddRange(BM.UserData.UndergroundTemps);
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource = new System.Collections.ObjectModel.ObservableCollection<Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature>(list);
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = previewSelectedItem;

            //保存せずに戻ると、新規入力後に戻る先が存在しない場合がある。
            if (BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource.Where(x => x.ID == previewSelectedItem.ID).Count() == 0)
            {
                BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.ID = -1;
                previewViewMode = PresentationUtility.ControlState.edit;
            }

            // Buttons follow the restored mode, and the text boxes are editable only in edit mode.
            setBtnEnable(previewViewMode);
            setTxtEnable(!(previewViewMode == PresentationUtility.ControlState.edit));
            // Clears the flag that btnEdit_Click sets.
            WM.IsViewPageDataContextChanged = false;

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// コンボボックス切り替え
        /// </summary>
        private void cmbUndergroundTempDistrict_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised while the window status has the Load flag are ignored
            // entirely, including the grid refresh.
            if (WM.Status.HasFlag(WindowStatus.Load)) return;

            var cmb = sender as ComboBox;
            if (cmb == null) return;

            // Data and buttons are synced only when the status is exactly None. Other statuses
            // just repaint the grid.
            if (WM.Status == WindowStatus.None)
            {
                var cmbSelectedItem = cmb.SelectedItem as Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature;
                //連動：空選択時に他を変更しない。追加ボタンでのみ動作する
                if (cmbSelectedItem == null || cmbSelectedItem.ID == -1) return;

                // Locks the text boxes. Each item whose ID matches the selection has its differing
                // values written into the grid rows in order: the first match goes to row 0, the
                // second to row 1, and so on.
                setTxtEnable(true);
                int cnt = 0;
                BM.PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource
                    .FindAll(x => x.ID == cmbSelectedItem.ID)//ユーザー選択idが一緒
                    .ForEach(item => AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(item, BM.PageData.DistrictData.UndergroundTempDc.UndergroundTempDcItemsSource[cnt++]));

                //コンボボックス選択変更時はボタンの設定も行う
                bool isUser = checkUserData(cmbSelectedItem.Name);
                // Picks the button set by name, then puts the design-district page into its
                // new-entry state linked to this selection.
                setBtnEnable(isUser ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);
                setDesignDistrictPage();
            }
            //グリッド張替え
            c1gridUndergroundTemp.Invalidate();
        }

        /// <summary>
        /// 削除ボタン
        /// </summary>
        void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only a No answer cancels; the rest of the method runs for Yes.
            if (MessageBox.Show("'" + txtUndergroundTempDistrict.Text.ToString() + "' をユーザーデータから削除します。",
                                Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            // The selection is replaced by a new-entry copy with ID -1, passing through null,
            // before the record is removed from any list.
            Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature setSL = new Brarerex.AcLoad6.Model.Entity.UndergroundTemperature();
            setSL = getNewSelectedItem();
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = null;
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = setSL;

            //ユーザーデータからの削除
            var registDistrict = BM.UserData.UndergroundTemps.Where(ugt => ugt.Name == txtUndergroundTempDistrict.Text).FirstOrDefault();
            BM.UserData.UndergroundTemps.Remove(registDistrict);

            // Renumbers the remaining user records 1, 2, 3… in list order, so ViewOrder has no
            // gaps before the data is saved.
            int counter = 0;
            foreach (var ugt in BM.UserData.UndergroundTemps)
            {
                ugt.ViewOrder = ++counter;
            }

            BM.SaveUserData();

            // After saving, the same record object is removed from both combo sources.
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource.Remove(registDistrict);
            BM.PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource.Remove(registDistrict);

            // The page is left in edit mode with the copied values still showing.
            setTxtEnable(false);
            setBtnEnable(PresentationUtility.ControlState.edit);

            //グリッド張替え
            c1gridUndergroundTemp.Invalidate();

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// 編集可能にするボタン
        /// </summary>
        void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("'" + txtUndergroundTempDistrict.Text.ToString() + "' を編集可能にします。",
                                Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            // Same selection swap as delete: a copy with ID -1 becomes the selected item, so the
            // shown values become a new entry.
            Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature setSL = new Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature();
            setSL = getNewSelectedItem();
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = null;
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = setSL;

            setTxtEnable(false);
            setBtnEnable(PresentationUtility.ControlState.edit);

            //設計用地点台帳入力時は強制的に編集状態にする
            setDesignDistrictPage();

            //グリッド張替え
            c1gridUndergroundTemp.Invalidate();

            // Marks the view data as changed; OnHistoryResotored sets this flag back to false.
            WM.IsViewPageDataContextChanged = true;
        }

        /// <summary>
        /// 登録・上書きボタン
        /// </summary>
        void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null) return;
            // canRegist rejects master names and empty names before anything is copied.
            if (!canRegist())
            {
                return;
            }


            // Copies the selected item and the grid rows. The update and add helpers change
            // registDistrict's ID in place, and the final line relies on that.
            var registDistrict = AlriDex.Common.ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature>(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem, true);
            var registItem = AlriDex.Common.ReflectionUtility.CopyInstance<List<UndergroundTemperatureDc>>(BM.PageData.DistrictData.UndergroundTempDc.UndergroundTempDcItemsSource, true);
            // The name box decides between overwrite and add: an exact name match in user data is
            // overwritten, otherwise a new record is added.
            var userItemsSource = BM.UserData.UndergroundTemps.FindAll(x => x.Name == txtUndergroundTempDistrict.Text).FirstOrDefault();

            if (BM.UserData.UndergroundTemps.Count > 0 && userItemsSource != null)
            {
                // Declining the confirmation leaves the page in its current mode.
                if (!tryUpdateUserData(userItemsSource, registDistrict, registItem))
                {
                    return;
                }
            }
            else
            {
                if (!tryAddUserData(registDistrict, registItem))
                {
                    return;
                }
            }
            // Once saved, the record shows as user data: text boxes read-only, delete and edit
            // buttons enabled.
            setTxtEnable(true);
            setBtnEnable(PresentationUtility.ControlState.selectUser);

            button.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            // Selects the saved record by the ID the helper assigned. For example, an overwrite of
            // user ID 12 selects 12, and an add selects the new ID.
            cmbUndergroundTempDistrict.SelectedValue = registDistrict.ID;
        }

        /// <summary>
        /// ユーザーデータ更新
        /// </summary>
        private bool tryUpdateUserData(Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature userItemsSource,
                                       Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature registDistrict,
                                       List<UndergroundTemperatureDc> registItem)
        {
            //同名DatContainerが見つかった場合
            if (MessageBox.Show("'" + txtUndergroundTempDistrict.Text.ToString() + "' は既に存在します。上書きしますか？",
                                Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return false;
            }

            logger.Info(AlriDex.Common.LogUtility.GetStartLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}", userItemsSource.ID, registDistrict.ID, registItem.Count));

            // The overwrite keeps the existing record's ID and ViewOrder. For example, a user
            // record with ID 12 at ViewOrder 3 stays 12 at position 3.
            registDistrict.ID = userItemsSource.ID;
            registDistrict.ViewOrder = userItemsSource.ViewOrder;

            // Only the first grid row is used. Its ID and Name are set to the existing record's,
            // and then its differing values are written into every user record with that ID,
            // together with the note text.
            foreach (var ugt in BM.UserData.UndergroundTemps.Where(ugt => ugt.ID == userItemsSource.ID).ToList())
            {
                registItem.First().ID = userItemsSource.ID;
                registItem.First().Name = userItemsSource.Name;
                AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(registItem.First(), ugt);
                ugt.Note = txtNote.Text;
            }
            // User data is saved before userItemsSource, which is itself an entry of
            // BM.UserData.UndergroundTemps, receives registDistrict's values.
            BM.SaveUserData();
            AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(userItemsSource, registDistrict);
            // Pushes the first row into each matching item of the grid-side source, so the combo
            // and the grid show the overwritten values.
            BM.PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource.Where(ugt => ugt.ID == userItemsSource.ID).ToList()
                .ForEach(item => AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(registItem.First(), item));

            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = registDistrict;

            logger.Info(AlriDex.Common.LogUtility.GetEndLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}", userItemsSource.ID, registDistrict.ID, registItem.Count));
            return true;
        }

        /// <summary>
        /// ユーザーデータ追加
        /// </summary>
        private bool tryAddUserData(Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature registDistrict,
                                    List<UndergroundTemperatureDc> registItem)
        {
            if (MessageBox.Show("'" + txtUndergroundTempDistrict.Text.ToString() + "' をユーザーデータとして登録します。",
                                Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return false;
            }

            logger.Info(AlriDex.Common.LogUtility.GetStartLog("registDistrict.ID:{0} - registItem.Count:{1}", registDistrict.ID, registItem.Count));
            // The new ViewOrder is one past the current maximum, or 1 when there is no user data.
            // For example, orders 1, 2 and 5 give 6.
            int newID = UndergroundTemperatureBindData.NewID();
            int counter = BM.UserData.UndergroundTemps.Count > 0 ? BM.UserData.UndergroundTemps.Max(s => s.ViewOrder) + 1 : 1;

            // The first grid row's values are written into the record. ID, ViewOrder, Name and
            // Note are set again afterwards so that the row copy cannot leave its own values in
            // them.
            AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(registItem.First(), registDistrict);
            //新規登録で入力したので値を戻す
            registDistrict.ID = newID;
            registDistrict.ViewOrder = counter;
            registDistrict.Name = txtUndergroundTempDistrict.Text;
            registDistrict.Note = txtNote.Text;

            // The record is added to user data and saved before the same object is added to both
            // combo sources and selected.
            BM.UserData.UndergroundTemps.Add(registDistrict);

            BM.SaveUserData();

            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource.Add(registDistrict);
            BM.PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource.Add(registDistrict);

            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = registDistrict;
            logger.Info(AlriDex.Common.LogUtility.GetEndLog("registDistrict.ID:{0} - registItem.Count:{1}", registDistrict.ID, registItem.Count));

            return true;
        }

        /// <summary>
        /// テキストボックスの読み取り設定
        /// </summary>
        /// <param name="isReadOnly">読み取り専用か</param>
        private void setTxtEnable(bool isReadOnly)
        {

            // Passing false unlocks the name and note boxes and moves focus to the name with its
            // text selected. The grid's read-only rule reads this box too, so the grid unlocks
            // with it.
            txtUndergroundTempDistrict.IsReadOnly = isReadOnly;
            if (!isReadOnly)
            {
                txtUndergroundTempDistrict.Focus();
                txtUndergroundTempDistrict.SelectAll();
            }

            txtNote.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// ユーザーデータ内にデータあるか判定
        /// </summary>
        /// <param name="name">画面上テキストボックスの地名</param>
        /// <returns>true(あり) or false(なし)</returns>
        private bool checkUserData(string name = "")
        {
            // An empty name returns false without a lookup. Otherwise the match is exact string
            // equality against user records only.
            if (name != "")
            {
                if (BM.UserData.UndergroundTemps.FindAll(x => x.Name == name).FirstOrDefault() != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ボタンを押下可能状態にするメソッド
        /// </summary>
        /// <param name="mode">編集モード</param>
        private void setBtnEnable(PresentationUtility.ControlState mode)
        {

            // ControlState values other than these three leave every button as it is.
            switch (mode)
            {
                default:
                    break;
                case PresentationUtility.ControlState.selectMaster:
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = true;
                    btnRegist.IsEnabled = false;
                    break;
                case PresentationUtility.ControlState.edit:
                    btnDelete.IsEnabled = false;
                    btnEdit.IsEnabled = false;
                    btnRegist.IsEnabled = true;
                    break;
                case PresentationUtility.ControlState.selectUser:
                    btnDelete.IsEnabled = true;
                    btnEdit.IsEnabled = true;
                    btnRegist.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// 新規追加ボタン用の新Selectedアイテム生成
        /// </summary>
        /// <returns></returns>
        private Brarerex.AcLoad6.Model.Entity.UndergroundTemperature getNewSelectedItem()
        {
            // Copies the differing values of the current selection into a fresh entity and marks
            // it as new with ID -1. The shown values stay, but the item no longer points at a
            // stored record.
            Brarerex.AcLoad6.Model.Entity.UndergroundTemperature setSL = new Brarerex.AcLoad6.Model.Entity.UndergroundTemperature();
            AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem, setSL);
            setSL.ID = -1;
            return setSL;
        }

        /// <summary>
        /// 設計用地点台帳入力用の新Selectedアイテム生成
        /// </summary>
        /// <returns></returns>
        private Brarerex.AcLoad6.Model.Entity.DesignDistrict getNewDesignDistrictSelectedItem()
        {
            // Same new-entry copy as getNewSelectedItem, but for the design-district selection.
            Brarerex.AcLoad6.Model.Entity.DesignDistrict setSL = new Brarerex.AcLoad6.Model.Entity.DesignDistrict();
            AlriDex.Common.ReflectionUtility.OverrideDifferentValueProperty(BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem, setSL);
            setSL.ID = -1;
            return setSL;
        }

        /// <summary>
        /// 登録可能かチェック
        /// </summary>
        /// <returns></returns>
        private bool canRegist()
        {
            string alert = "";
            // The master-name check runs first. A name found among master records is refused with
            // a request to rename, even before the empty-name check.
            var masterCount = new List<Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature>(BM.MasterData.UndergroundTemps.FindAll(x => x.Name == txtUndergroundTempDistrict.Text));
            if (masterCount.Count > 0)
            {
                alert = "'" + txtUndergroundTempDistrict.Text.ToString() + "' は初期供給データです。上書きできません。\r\n地名を変更してください。";
                MessageBox.Show(alert,
                            Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                logger.Debug(MethodInfo.GetCurrentMethod().Name + Environment.NewLine + alert);
                return false;
            }
            if (txtUndergroundTempDistrict.Text == "")
            {
                alert = "地名を入力してください。";
                MessageBox.Show(alert,
                            Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }



        /// <summary>
        /// 設計用地点台帳入力ページのテキストボックスを変更可能にする。ボタンは押下不可に。
        /// 設計用地点台帳入力ページのSelectedItemを新規追加状態にする。
        /// </summary>
        private void setDesignDistrictPage()
        {
            // Skips when this control is not loaded, when the window status is not None, or when
            // no design district is selected.
            if (!IsLoaded)
            {
                return;
            }
            // 設計用地点台帳入力ページ表示中のみ動作
            if (WM.Status != WindowStatus.None)
            {
                return;
            }

            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem == null)
            {
                return;
            }

            // 設計用地点台帳入力ページのSelectedItemは新規追加状態(ID = -1)
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID != -1)
            {
                Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict setSL = new Brarerex.AcLoad6.Model.Entity.DesignDistrict();
                setSL = getNewDesignDistrictSelectedItem();
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = setSL;

                BM.PageData.DistrictData.DesignDistrict.ID = -1;
            }

            // 新規追加時は地温ID=-1。
            BM.PageData.DistrictData.DesignDistrict.UndergroundTempID = BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.ID;

            // Controls on DesignConditionPage are looked up by name, and each one is changed only
            // if it is found.
            DesignConditionPage page = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();

            // 設計用地点台帳入力ページのテキストボックスを変更可能にする
            var txt = WPFUtility.FindChild<TextBox>(page, Constant.txtCombinationDistrict);
            if (txt != null)
            {
                txt.IsReadOnly = false;
            }

            // 設計用地点台帳入力ページの削除ボタンを押下不可、登録ボタンを押下可能にする
            var btn1 = WPFUtility.FindChild<Button>(page, Constant.btnDelete);
            if (btn1 != null)
            {
                btn1.IsEnabled = false;
            }
            var btn2 = WPFUtility.FindChild<Button>(page, Constant.btnRegist);
            if (btn2 != null)
            {
                btn2.IsEnabled = true;
            }
        }
    }
}

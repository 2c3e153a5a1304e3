/*
 * Code-behind for a tab page where the user picks, edits, registers or deletes a named set of
 * underground temperatures. A combo box selects a master or user entry, and a FlexGrid shows one
 * column per depth. Shared state lives under BM.PageData.DistrictData, and an ID of -1 marks an
 * unsaved, editable entry. The page holds a snapshot of the selection and a view mode
 * (previewSelectedItem, previewViewMode). File-load and navigation handlers capture them, and
 * OnHistoryResotored re-applies them to the item list, buttons and text boxes. Registering writes
 * to BM.UserData and saves it; selecting or editing also moves the design condition page into its
 * edit state.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    public partial class UndergroundTemperatureTabPage : ContentUserControl
    {
        //表示モード
        PresentationUtility.ControlState previewViewMode;
        //押下選択時
        UndergroundTemperature previewSelectedItem;

        /// <summary>
        /// GetCurrentMethod in a field initializer runs inside a constructor, so DeclaringType is
        /// this class and the logger is named after it.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UndergroundTemperatureTabPage() : this(null)
        {
            // Outside the designer this constructor only chains to the base with a null manager.
            // In the designer it builds the XAML and calls Init.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                // In design mode Init returns at once, so the designer gets the XAML only, with no
                // headers or event wiring.
                Init();
            }
        }

        //--------------------------------------------------------------------------
        // [機　能] コンストラクタ
        // [引　数] なし
        // [戻り値] なし
        //--------------------------------------------------------------------------
        public UndergroundTemperatureTabPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        // ==========================================================================
        // [機　能] 初期化
        // [引　数] なし
        // [戻り値] なし
        // ==========================================================================
        public override void Init()
        {
            // The rest of Init touches WM and BM, which are not used at design time, so it is
            // skipped there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // Base initialisation runs before the grid headers are built and the handlers are
            // attached.
            base.Init();
            //テーブルヘッダー作成
            makeHeader();

            //MainWindow ロード完了直後に表示
            WM.MainWindow.Loaded -= mainWindow_Loaded;
            // The handler is removed before it is added, so repeated Init calls leave exactly one
            // subscription and the Loaded work runs once.
            WM.MainWindow.Loaded += mainWindow_Loaded;

            //ファイルを読込完了イベント
            BM.OnFileLoaded -= FileLoaded;
            // Same remove-then-add pattern, so each file load calls FileLoaded only once.
            BM.OnFileLoaded += FileLoaded;

        }
        //==========================================================================
        // [機　能] DataContext をセットする
        // [引　数] binder        BindManager
        // [戻り値] なし
        //==========================================================================
        public override void SetDataContext(BindManager binder)
        {
            // Only forwards to the base; the page adds nothing to the data context.
            base.SetDataContext(binder);
        }

        // ==========================================================================
        // [機　能] テーブルヘッダー作成します。
        // [引　数] なし
        // [戻り値] なし
        // ==========================================================================
        private void makeHeader()
        {
            // A null brush turns off the highlight on the row header of the selected row.
            c1gridUndergroundTemp.RowHeaderSelectedBackground = null;

            // The column header has a single row, and each depth becomes one column.
            GridPanel ColumnPanel = c1gridUndergroundTemp.ColumnHeaders;
            {
                // colIdx starts at 0 and rises once per enum value. Column i gets the display name
                // of the i-th UndergroundDepthType value in declaration order.
                int colIdx = 0;

                //row0 深さ
                int rowIdx = 0;
                // Enum.GetValues returns the values in order of their numeric value, which sets
                // the left-to-right order of the depth columns.
                foreach (UndergroundDepthType udType in Enum.GetValues(typeof(UndergroundDepthType)))
                {
                    // Constant.GroundDepthName turns each enum value into its header text.
                    ColumnPanel[rowIdx, colIdx++] = Constant.GroundDepthName(udType);
                }
            }

            // The row header is rebuilt as exactly one column, so any columns from the XAML are
            // discarded first.
            GridPanel RowPanel = c1gridUndergroundTemp.RowHeaders;
            RowPanel.Columns.Clear();
            RowPanel.Columns.Add(new Column());
            // A fixed width of 110 and centred text for the row labels.
            RowPanel.Columns[0].Width = new GridLength(110);
            RowPanel.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

            //左上地表
            c1gridUndergroundTemp.TopLeftCells[0, 0] = "地表面よりの深さ";

            // RowHeaderBinding takes each row's label from the "HeddTemp" property. IsReadOnlyRow
            // reads txtUndergroundTempDistrict.IsReadOnly on each call, so every cell is locked or
            // unlocked by setTxtEnable without rebuilding the grid.
            C1FlexGridEx c1FlexGridEx = new C1FlexGridEx(c1gridUndergroundTemp)
            {
                RowHeaderBinding = { "HeddTemp" }
                ,
                IsReadOnlyRow = (row, col) =>
                {
                    // The row and column arguments are ignored, so the whole grid is either
                    // editable or not.
                    if (txtUndergroundTempDistrict.IsReadOnly)
                    {
                        return true;
                    }
                    return false;
                }
            };
            // Initialize is called only after the binding and the read-only rule are set on the
            // wrapper.
            c1FlexGridEx.Initialize();
        }
        #region Events

        //==========================================================================
        // [機　能] mainWindow_Loaded
        // [引　数] 
        //          sender      Object
        //          e           RoutedEventArgs
        // [戻り値] なし
        //==========================================================================
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //アプリケーションのメイン ウィンドウが完成すると大部分の初期化が終了
            ComponentDispatcher.ThreadIdle += OnLoadedIdle;
        }

        //==========================================================================
        // [機　能] OnLoadedIdle
        // [引　数] 
        //          sender      Object
        //          e           EventArgs
        // [戻り値] なし
        //==========================================================================
        private void OnLoadedIdle(object sender, EventArgs e)
        {
            //イベント開放
            ComponentDispatcher.ThreadIdle -= OnLoadedIdle;

            //押下時の選択アイテムを保存
            previewSelectedItem = ReflectionUtility.CopyInstance<UndergroundTemperature>(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem);
        }

        //==========================================================================
        // [機　能] UserDataのファイルをfile読込完了時イベント
        // [引　数] sender      Object
        //          e           EventArgs
        // [戻り値] なし
        //==========================================================================
        private void FileLoaded(object sender, EventArgs e)
        {
            //押下時の選択アイテムを保存
            previewSelectedItem = ReflectionUtility.CopyInstance<UndergroundTemperature>(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem);

            // An ID of -1 in the loaded selection means an unsaved entry. The text boxes are
            // unlocked, because setTxtEnable takes an isReadOnly flag and false means editable,
            // and only Register is enabled.
            if (previewSelectedItem.ID == -1)
            {
                // false means not read-only, so the name and note become editable and the name box
                // gets focus.
                setTxtEnable(false);
                // The mode is stored so OnHistoryResotored can restore the same button and text
                // state later.
                previewViewMode = PresentationUtility.ControlState.edit;
                setBtnEnable(PresentationUtility.ControlState.edit);
            }
            else
            {
                // For a saved entry the text is locked. If its name is in user data the mode is
                // selectUser (Delete and Edit); otherwise it is selectMaster (Edit only).
                setTxtEnable(true);
                // checkUserData matches by name, not by ID. Example: a selected entry with ID 5
                // whose name is in BM.UserData.UndergroundTemps gives true, so the mode is
                // selectUser.
                bool isStandard = checkUserData(previewSelectedItem.Name);
                previewViewMode = (isStandard) ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
                // The buttons are set from the same condition that was just stored in
                // previewViewMode.
                setBtnEnable((isStandard) ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);
            }
        }

        /// <summary>
        /// 遷移イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // This is an exact type comparison, so only navigation whose source is exactly
            // DistrictDataPage is handled here.
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                return;
            }

            //押下時の選択アイテムを保存
            previewSelectedItem = ReflectionUtility.CopyInstance<UndergroundTemperature>(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem);

            //編集モードは保存しない
            if (previewSelectedItem.ID == -1)
            {
                // The snapshot above is already taken. Only the mode is set here, because the name
                // of an unsaved entry is not used for the user-data lookup.
                previewViewMode = PresentationUtility.ControlState.edit;
                // Returns before checkUserData, so an unsaved entry always comes back in edit
                // mode.
                return;
            }

            //IDが-1でない場合は編集モードではない
            bool isStandard = checkUserData(txtUndergroundTempDistrict.Text);
            // The name is read from the text box rather than from the snapshot, so it reflects
            // what is shown on screen.
            previewViewMode = (isStandard) ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
        }

        /// <summary>
        /// 遷移イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Same exact-type guard as OnUnNavigating.
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                return;
            }
            //編集モードは保存しない
            if (!txtUndergroundTempDistrict.IsReadOnly)
            {
                // The first DesignConditionPage among WM.Pages is searched for the
                // combination-name text box by its name constant.
                DesignConditionPage designPage = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();
                TextBox txtComDistrict = WPFUtility.FindChild<TextBox>(designPage, Constant.txtCombinationDistrict);
                //組合せ名　編集モード
                if (txtComDistrict == null)
                {
                    // If the text box is not found, the method returns before the snapshot at the
                    // end is taken, so previewSelectedItem keeps its earlier value.
                    return;
                }

                // Edit mode is recorded only when this page's name box and the design page's
                // combination box are both editable. If only this page is editable,
                // previewViewMode stays as it was.
                if (!txtComDistrict.IsReadOnly)
                {
                    // The text boxes stay editable and the name box gets focus again, with its
                    // text selected.
                    setTxtEnable(false);
                    previewViewMode = PresentationUtility.ControlState.edit;
                }
            }
            else
            {
                //読取専用の場合は編集モードではない
                bool isStandard = checkUserData(txtUndergroundTempDistrict.Text);
                // Same mapping as in FileLoaded: a name in user data gives selectUser, any other
                // name gives selectMaster.
                previewViewMode = (isStandard) ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }

            //押下時の選択アイテムを保存
            previewSelectedItem = ReflectionUtility.CopyInstance<UndergroundTemperature>(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem);
        }

        /// <summary>
        /// OnHistoryResotored
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">AppWindowManagerEventArgs</param>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            // Base restoration runs first, and this page then rebuilds its own list and state on
            // top of it.
            base.OnHistoryResotored(sender, e);

            //設計条件ページ or 地名データページ
            if (WM.NavigatedPage.GetType() != typeof(DesignConditionPage) &&
                WM.NavigatedPage.GetType() != typeof(DistrictDataPage))
            {
                // Only a return to the design condition page or the district data page rebuilds
                // this tab.
                return;
            }

            //地中温度
            List<UndergroundTemperature> ugts = ReflectionUtility.CopyInstance<List<UndergroundTemperature>>(BM.MasterData.UndergroundTemps);
            // The combo list is the master entries followed by the user entries, so user entries
            // always come after master ones. AddRange adds the user entries as the same object
            // references.
            ugts.AddRange(BM.UserData.UndergroundTemps);//ユーザデータUndergroundTempsを格納
            // A new ObservableCollection replaces the items source, so the combo is bound to the
            // rebuilt list.
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource = new ObservableCollection<UndergroundTemperature>(ugts);

            // The snapshot object itself becomes the selection, so the ID change at 281 also
            // changes previewSelectedItem.
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = previewSelectedItem;

            //地名データページで「名前を付けて保存」か「開く」で保存したファイルを選択後にここに来たとき
            if (BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource.Where(x => x.ID == previewSelectedItem.ID).Count() == 0)
            {
                // No entry in the rebuilt list has the snapshot's ID, for example after saving or
                // opening a file on the district page. The selection is then marked unsaved with
                // ID -1 and the page switches to edit mode.
                BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.ID = -1;
                previewViewMode = PresentationUtility.ControlState.edit;
            }

            //ボタン制御
            setBtnEnable(previewViewMode);
            // The text boxes are read-only in every mode except edit. The grid follows through the
            // IsReadOnlyRow rule set in makeHeader.
            setTxtEnable(!(previewViewMode == PresentationUtility.ControlState.edit));

            //WindowManagerのパラメータ初期化
            WM.IsViewPageDataContextChanged = false;
        }

        //==========================================================================
        // [機　能] 地中温度の地名 SelectionChanged
        // [引　数] sender          object                     イベント発生元
        //           e               SelectionChangedEventArgs  SelectionChangedEventArgs
        // [戻り値] なし
        //==========================================================================
        private void cmbUndergroundTempDistrict_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // HasFlag matches any status that includes Loading, so combined statuses are ignored
            // as well.
            if (WM.Status.HasFlag(WindowStatus.Loading))
            {
                return;
            }
            ComboBox cmbSelf = sender as ComboBox;
            if (cmbSelf == null)
            {
                // Only a ComboBox sender is handled.
                return;
            }

            //通常画面用
            if (WM.Status == WindowStatus.Default)
            {
                // The rest of the default-status branch needs a saved entry.
                UndergroundTemperature cmbSelectedItem = cmbSelf.SelectedItem as UndergroundTemperature;
                if (cmbSelectedItem == null ||
                    cmbSelectedItem.ID == -1)
                {
                    // A null selection or an unsaved (-1) entry returns before the grid is
                    // invalidated at the end.
                    return;
                }
                // The chosen name is logged when the user picks an entry.
                logger.LogInformation(LogUtility.GetSelectionListLog(cmbSelectedItem.Name));
                // A saved entry is shown read-only until Edit is pressed.
                setTxtEnable(true);

                //コンボボックスをポチポチした時にWindowStatusがDefaultなので他と違い判断しない
                int i = 0;
                // Every entry with the selected ID has its differing properties copied into the
                // grid row at the same position, with i counting from 0. Example: two matching
                // entries fill rows 0 and 1.
                BM.PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource.FindAll(x => x.ID == cmbSelectedItem.ID).ForEach(item =>
                {
                    ReflectionUtility.OverrideDifferentValueProperty(item, BM.PageData.DistrictData.UndergroundTempDc.UndergroundTempDcItemsSource[i++]);
                });

                //ボタン制御
                bool isStandard = checkUserData(cmbSelectedItem.Name);

                // Picking a user entry enables Delete and Edit, while picking a master entry
                // enables Edit only. Register is disabled in both cases.
                setBtnEnable((isStandard) ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);
                //地中温度の地名を変更したら設計条件ページも同期して変更
                setDesignDistrictPage();
            }

            // The grid is redrawn after a handled change in any non-Loading status, not only the
            // default one.
            c1gridUndergroundTemp.Invalidate();
        }
        #endregion

        #region ＜ボタン制御＞
        /// <summary>
        /// btnDelete_Click
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            //ユーザーデータから削除する「地名」の地中温度情報
            if (MessageBox.Show("'" + txtUndergroundTempDistrict.Text + "' をユーザーデータから削除します。",
                                Constant.AppTitle,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // Choosing No leaves the data and the UI unchanged.
                return;
            }

            // From here on, the deletion is logged between start and end entries.
            logger.LogInformation(LogUtility.GetStartLog(""));

            //事前にリフレッシュ
            var newSelectedItem = new UndergroundTemperature();
            // getNewSelectedItem copies the current values and sets ID -1, so the values stay on
            // screen but the selection becomes an unsaved entry.
            newSelectedItem = getNewSelectedItem();
            // The selection is set to null and then to the copy, so bound controls see two
            // assignments in that order.
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = null;
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = newSelectedItem;

            //ユーザーデータからも削除
            UndergroundTemperature userItemsSource = BM.UserData.UndergroundTemps.Where(ugt => ugt.Name == txtUndergroundTempDistrict.Text).FirstOrDefault();
            // The entry is found by the name in the text box. If no user entry has that name,
            // FirstOrDefault gives null and Remove(null) returns false without throwing.
            BM.UserData.UndergroundTemps.Remove(userItemsSource);

            //表示順をシフト
            int i = 0;
            // ViewOrder is renumbered 1..n in list order. Example: orders 1, 2, 3 with the second
            // deleted become 1, 2.
            BM.UserData.UndergroundTemps.ForEach(ugt => ugt.ViewOrder = ++i);

            // User data is saved after the renumbering, so the saved order has no gaps.
            BM.SaveUserData();

            //削除した地中温度の地名
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource.Remove(userItemsSource);

            //地中温度DC
            BM.PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource.Remove(userItemsSource);

            //テキストボックスを有効化
            setTxtEnable(false);

            //ボタン制御
            setBtnEnable(PresentationUtility.ControlState.edit);

            // Redraws the grid so the cell lock from the now-editable text box takes effect.
            c1gridUndergroundTemp.Invalidate();

            // Ends the log entry started before the deletion.
            logger.LogInformation(LogUtility.GetEndLog(""));
        }
        /// <summary>
        /// btnEdit_Click
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            //編集可能にする地名
            if (MessageBox.Show("'" + txtUndergroundTempDistrict.Text + "' を編集可能にします。",
                                  Constant.AppTitle,
                                  MessageBoxButton.YesNo,
                                  MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // Choosing No keeps the current read-only state.
                return;
            }

            //事前にリフレッシュ
            var newSelectedItem = new UndergroundTemperature();
            // Same switch to an unsaved copy as in btnDelete_Click, but user data is not changed
            // here.
            newSelectedItem = getNewSelectedItem();
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = null;
            // The unsaved (-1) selection is what setDesignDistrictPage later copies into
            // DesignDistrict.UndergroundTempID.
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = newSelectedItem;

            //テキストボックスを有効化
            setTxtEnable(false);
            //ボタン制御
            setBtnEnable(PresentationUtility.ControlState.edit);
            //地中温度の地名を変更したら設計条件ページも同期して変更
            setDesignDistrictPage();

            // Redraws the grid so its cells become editable along with the text box.
            c1gridUndergroundTemp.Invalidate();
            WM.IsViewPageDataContextChanged = true; //編集状態のときのみ名前を付けて保存を有効化
        }

        /// <summary>
        /// btnRegist_Click
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // Focus is moved from this button after registration, so a Button sender is required.
            Button btnPushed = sender as Button;
            if (btnPushed == null)
            {
                // A non-Button sender returns before anything is checked or saved.
                return;
            }
            //登録できるかチェック
            if (canRegist() == false)
            {
                // canRegist has already shown its own message, so the method simply returns.
                return;
            }

            // registDistrict and registItem come from ReflectionUtility.CopyInstance of the
            // current selection and of the grid rows. These are what get written to user data.
            UndergroundTemperature registDistrict = ReflectionUtility.CopyInstance<UndergroundTemperature>(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem);
            List<UndergroundTemperatureDc> registItem = ReflectionUtility.CopyInstance<List<UndergroundTemperatureDc>>(BM.PageData.DistrictData.UndergroundTempDc.UndergroundTempDcItemsSource);

            // The user entry is found by exact name, and only the first of any duplicates is used.
            UndergroundTemperature userItemsSource = BM.UserData.UndergroundTemps.FindAll(x => x.Name == txtUndergroundTempDistrict.Text).FirstOrDefault();
            // An existing name goes through the overwrite path with confirmation; a new name goes
            // through the add path.
            if (BM.UserData.UndergroundTemps.Count > 0 && userItemsSource != null)
            {
                //地名が重複した場合は上書き
                if (tryUpdateUserData(userItemsSource, registDistrict, registItem) == false)
                {
                    // Cancelling the overwrite leaves the page in edit mode with Register still
                    // enabled.
                    return;
                }
            }
            else
            {
                if (tryAddUserData(registDistrict, registItem) == false)
                {
                    // Cancelling the add also leaves the edit state unchanged.
                    return;
                }
            }
            //編集後にIseditを変更
            setTxtEnable(true);

            //ボタン制御　編集でも登録ボタンを押したらユーザーデータと同じ制御なのでコントロールおーびー制御を使って無効化をすべてのページで統一させる
            setBtnEnable(PresentationUtility.ControlState.selectUser);

            //フォーカスを移して編集状態を終了
            btnPushed.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            //canRegistしたあと登録後の一覧を表示するために行う
            cmbUndergroundTempDistrict.SelectedValue = registDistrict.ID;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="userItemsSource"></param>
        /// <param name="registDistrict"></param>
        /// <param name="registItem"></param>
        /// <returns></returns>
        private bool tryUpdateUserData(
                        UndergroundTemperature userItemsSource,
                        UndergroundTemperature registDistrict,
                        List<UndergroundTemperatureDc> registItem)
        {
            //現在名称で「地名」が設定してあれば上書き登録
            if (MessageBox.Show("'" + txtUndergroundTempDistrict.Text + "'" + " は既に存在します。上書きしますか？",
                Constant.AppTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // No write has happened yet, so cancelling changes nothing.
                return false;
            }

            // The log records the existing ID, the new entry's ID and the number of grid rows.
            logger.LogInformation(LogUtility.GetStartLog(
                                    "userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}",
                                    userItemsSource.ID,
                                    registDistrict.ID,
                                    registItem.Count));

            //登録データのIDと表示順を更新
            registDistrict.ID = userItemsSource.ID;
            // The overwritten entry keeps the existing ID and ViewOrder, so its position in the
            // list does not change.
            registDistrict.ViewOrder = userItemsSource.ViewOrder;

            //ユーザーデータのdistのIDと名前を更新
            foreach (var ugt in BM.UserData.UndergroundTemps.Where(ugt => ugt.ID == userItemsSource.ID).ToList())
            {
                // Only registItem.First() is used, so at least one grid row is needed, because
                // First() throws on an empty list. That row takes the existing ID and name before
                // its values are copied.
                registItem.First().ID = userItemsSource.ID;
                registItem.First().Name = userItemsSource.Name;

                // The row's differing properties are copied onto each user entry with that ID. The
                // note comes from txtNote, not from the row.
                ReflectionUtility.OverrideDifferentValueProperty(registItem.First(), ugt);
                //注釈
                ugt.Note = txtNote.Text;
            }

            // The user data is saved here, before the page lists and the selection are updated
            // below.
            BM.SaveUserData();         //ユーザーデータ保存

            //リストを更新
            ReflectionUtility.OverrideDifferentValueProperty(userItemsSource, registDistrict);
            BM.PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource.Where(ugt => ugt.ID == userItemsSource.ID).ToList()
                .ForEach(item =>
                {
                    // Every page item with this ID receives values from the first copied row.
                    ReflectionUtility.OverrideDifferentValueProperty(registItem.First(), item);
                });
            //リストを更新
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = registDistrict;
            // The end log repeats the same three values as the start log.
            logger.LogInformation(LogUtility.GetEndLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}",
                                    userItemsSource.ID,
                                    registDistrict.ID,
                                    registItem.Count));
            // true tells btnRegist_Click to lock the text and switch the buttons to selectUser.
            return true;
        }
        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="registDistrict"></param>
        /// <param name="registItem"></param>
        /// <returns></returns>
        private bool tryAddUserData(
                        UndergroundTemperature registDistrict,
                        List<UndergroundTemperatureDc> registItem)
        {
            //地名が登録されていない場合は新規に登録するか確認のみ
            if (MessageBox.Show("'" + txtUndergroundTempDistrict.Text + "' をユーザーデータとして登録します。",
                Constant.AppTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // No ID is allocated and nothing is saved when the user cancels.
                return false;
            }

            // The log records the copied ID before a new one is assigned.
            logger.LogInformation(LogUtility.GetStartLog("registDistrict.ID:{0} - registItem.Count:{1}",
                registDistrict.ID,
                registItem.Count));

            // The new ID comes from UndergroundTemperatureBindData.NewID, not from the copied
            // selection, which is -1 in edit mode.
            int p_ID = UndergroundTemperatureBindData.NewID();
            // The new entry goes to the end of the list. Example: existing orders 1, 2, 4 give 5,
            // and an empty list gives 1.
            int p_viewOrder = (BM.UserData.UndergroundTemps.Count > 0) ? BM.UserData.UndergroundTemps.Max(s => s.ViewOrder) + 1 : 1;

            // The first grid row's values are copied in first, so the ID, order, name and note set
            // next override them.
            ReflectionUtility.OverrideDifferentValueProperty(registItem.First(), registDistrict);
            registDistrict.ID = p_ID;
            registDistrict.ViewOrder = p_viewOrder;
            registDistrict.Name = txtUndergroundTempDistrict.Text;
            registDistrict.Note = txtNote.Text;
            //ユーザーデータに追加
            BM.UserData.UndergroundTemps.Add(registDistrict);
            // The saved data includes the new entry before the combo lists are updated.
            BM.SaveUserData();         //ユーザーデータ保存
            //地名コンボボックスに反映
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource.Add(registDistrict);
            // Both page lists get the same object as user data, so later changes to it show in all
            // three places.
            BM.PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource.Add(registDistrict);
            // Selecting the new entry lets the SelectedValue assignment in btnRegist_Click find it
            // by ID.
            BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = registDistrict;

            // The end log shows the ID assigned by NewID.
            logger.LogInformation(LogUtility.GetEndLog("registDistrict.ID:{0} - registItem.Count:{1}",
                registDistrict.ID,
                registItem.Count));

            // true tells btnRegist_Click to lock the text and switch the buttons to selectUser.
            return true;
        }

        /// <summary>
        /// テキストボックスの制御
        /// </summary>
        /// <param name="isReadOnly"></param>
        private void setTxtEnable(bool isReadOnly)
        {
            //地名
            txtUndergroundTempDistrict.IsReadOnly = isReadOnly;
            // Only when unlocking does the name box get focus and have its text selected, so
            // typing replaces the old name.
            if (isReadOnly == false)
            {
                txtUndergroundTempDistrict.Focus();
                txtUndergroundTempDistrict.SelectAll();
            }
            //注釈
            txtNote.IsReadOnly = isReadOnly;

        }

        //==========================================================================
        // [機　能] 「地名」が存在するかチェック
        // [引　数] なし
        // [戻り値] bool   true:ユーザーデータの地名と一致
        //==========================================================================
        private bool checkUserData(string name = "")
        {
            //選択リストの地名
            if (name != "")
            {
                //ユーザーデータ一覧は地名をKeyとしている
                if (BM.UserData.UndergroundTemps.FindAll(x => x.Name == name).FirstOrDefault() != null)
                {
                    // The match is exact and case-sensitive against BM.UserData.UndergroundTemps.
                    return true;
                }
            }

            // Reached for an empty name or a name not found in user data.
            return false;
        }
        //==========================================================================
        // [機　能] ボタンを有効無効制御
        // [引　数] mode    PresentationUtility.ControlState   画面制御モード(default,selectMaster,edit,selectUser)
        // [戻り値] なし
        //==========================================================================
        private void setBtnEnable(PresentationUtility.ControlState mode)
        {
            // selectMaster enables Edit only, edit enables Register only, and selectUser enables
            // Delete and Edit.
            switch (mode)
            {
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

                // Any other mode leaves all three buttons as they were.
                default:
                    break;

            }
        }

        /// <summary>
        /// 新規作成を意図して、編集可能なdistを作成する
        /// </summary>
        /// <returns></returns>
        private UndergroundTemperature getNewSelectedItem()
        {
            // The current selection's differing properties are copied into a new object, and ID -1
            // then marks it unsaved. That -1 is what the other handlers test for edit mode.
            UndergroundTemperature newSelectedItem = new UndergroundTemperature();
            ReflectionUtility.OverrideDifferentValueProperty(BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem, newSelectedItem);
            newSelectedItem.ID = -1;
            return newSelectedItem;
        }

        /// <summary>
        /// The same pattern as getNewSelectedItem, applied to the design district selection.
        /// </summary>
        private Model.Entity.DesignDistrict getNewDesignDistrictSelectedItem()
        {
            Model.Entity.DesignDistrict newSelectedItem = new Model.Entity.DesignDistrict();
            ReflectionUtility.OverrideDifferentValueProperty(BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem, newSelectedItem);
            newSelectedItem.ID = -1;
            return newSelectedItem;
        }

        /// <summary>
        /// The master-name check runs before the empty-name check, and each failure shows its own
        /// message.
        /// </summary>
        private bool canRegist()
        {
            string sMsg = "";

            // An exact-name match against master data blocks registration, because master names
            // cannot be overwritten.
            List<UndergroundTemperature> masterItemSource = new List<UndergroundTemperature>(BM.MasterData.UndergroundTemps.FindAll(x => x.Name == txtUndergroundTempDistrict.Text));

            if (masterItemSource.Count > 0)
            {
                sMsg = "'" + txtUndergroundTempDistrict.Text + "' は初期供給データです。上書きできません。\r\n地名を変更してください。";
                MessageBox.Show(sMsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                // Only the master clash is also written to the debug log.
                logger.LogDebug(System.Reflection.MethodBase.GetCurrentMethod().Name + Environment.NewLine + sMsg);
                return false;
            }
            //地中温度にエラーが無ければ地名欄に入力されているかチェック
            if (txtUndergroundTempDistrict.Text == "")
            {
                sMsg = "地名を入力してください。";
                MessageBox.Show(sMsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                // An empty name is rejected after the master check.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 地中温度→地名を変更したら、設計条件ページも同期して変更する
        /// 地中温度の新規保存はできるが、「名前を付けて保存」「上書き保存」できない可能性がある為Undergroundの地名を変えた時は各ページで処理
        /// </summary>
        private void setDesignDistrictPage()
        {
            // Does nothing until this control is loaded.
            if (!IsLoaded)
            {
                return;
            }
            // Runs only in the default window status, matching the guard in the SelectionChanged
            // handler.
            if (WM.Status != WindowStatus.Default)
            {
                return;
            }
            // There is no design district selection to update.
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem == null)
            {
                return;
            }

            //設計条件を意図して編集可能なdistを作成する
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID != -1)
            {
                // A saved design district (ID not -1) is replaced by an unsaved copy with ID -1.
                // The selection passes through null first, the same way as on this page.
                var newSelectedItem = new Model.Entity.DesignDistrict();
                newSelectedItem = getNewDesignDistrictSelectedItem();
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = newSelectedItem;

                //地名データページの地名は設計条件ページの組合せ名に同期して変更
                BM.PageData.DistrictData.DesignDistrict.ID = -1;
            }
            // The design district takes the current underground temperature ID. After Edit this is
            // -1; after picking a saved entry it is that entry's ID.
            BM.PageData.DistrictData.DesignDistrict.UndergroundTempID = BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.ID;

            //組合せ地名を編集可能にする
            DesignConditionPage designPage = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();
            // The combination-name box on the design page is found by its name constant, and each
            // control below is changed only if it is found.
            TextBox txtComDistrict = WPFUtility.FindChild<TextBox>(designPage, Constant.txtCombinationDistrict);
            if (txtComDistrict != null)
            {
                // Unlocks the combination name so the changed design district can be saved under a
                // new name.
                txtComDistrict.IsReadOnly = false;
            }

            Button btnDeleteDesignPage = WPFUtility.FindChild<Button>(designPage, Constant.btnDelete);
            if (btnDeleteDesignPage != null)
            {
                // The design page gets the same button state as edit mode here: Delete disabled,
                // Register enabled.
                btnDeleteDesignPage.IsEnabled = false;
            }
            Button btnRegistDesignPage = WPFUtility.FindChild<Button>(designPage, Constant.btnRegist);
            if (btnRegistDesignPage != null)
            {
                // Register on the design page is enabled so the changed combination can be
                // registered.
                btnRegistDesignPage.IsEnabled = true;
            }
        }
        #endregion
    }
}

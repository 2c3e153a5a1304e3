/*
 * Drives a tab page for sun-angle district data. A combo box picks a district from the master list
 * followed by the user list, and a FlexGrid shows that district's sun-angle rows, with season and
 * type in the row headers and 9, 12, 14 and 16 o'clock as columns. The Edit, Register and Delete
 * buttons move the page between three modes: selectMaster, selectUser and edit. Edit mode is
 * marked by a selected item whose ID is -1, with editable text boxes and a writable grid. Register
 * and Delete write to BM.UserData, save it, and then update the bound lists. On file load, on idle
 * after the main window loads, and on navigation, the page stores a snapshot of the selected
 * district and the current mode. OnHistoryResotored puts that snapshot back as the selection and
 * re-applies the buttons and text boxes.
 */
using C1.WPF.FlexGrid;

using AlriDex.Common;
using AlriDex.WPF;

using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content.DesignCondition;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;

using log4net;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData
{
    /// <summary>
    /// SunAngleTabPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SunAngleTabPage : ContentUserControl
    {
        /// <summary>
        /// Mode stored together with previewSelectedItem and re-applied to the buttons and text
        /// boxes by OnHistoryResotored; a district missing from the combo list forces it to edit
        /// there.
        /// </summary>
        private PresentationUtility.ControlState previewViewMode;
        /// <summary>
        /// Snapshot of the combo's selected district, taken through CopyInstance;
        /// OnHistoryResotored assigns it back as the selected item.
        /// </summary>
        private SunAngleDistrict previewSelectedItem;

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SunAngleTabPage()
            : this(null)
        {
            // Only under the designer does this constructor build the XAML tree; at run time it
            // just chains to the other constructor with a null manager.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }
        #endregion

        #region メンバ変数

        /// <summary>
        /// ログ出力オブジェクト
        /// </summary>
        private readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().ReflectedType);

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager">ウインドウマネージャ</param>
        public SunAngleTabPage(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        #endregion

        #region 抽象メソッド実装

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Init()
        {
            // Design時にエラーが発生するので、DesignModeだったら返す
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            logger.Info(LogUtility.GetStartLog());

            // The base initialisation runs before the grid headers and the event hooks below are
            // set up.
            base.Init();

            // グリッドの初期化
            makeHeader();

            // mainWindowを一度初期化
            WM.MainWindow.Loaded -= mainWindow_Loaded;
            // メインウインドウ初期化時
            WM.MainWindow.Loaded += mainWindow_Loaded;

            //Mode作成直後
            BM.OnFileLoaded -= FileLoaded;
            // Each handler is removed before it is added, so repeated Init calls leave exactly one
            // subscription and FileLoaded or mainWindow_Loaded never run twice for one event.
            BM.OnFileLoaded += FileLoaded;

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// Bindをセットします
        /// </summary>
        /// <param name="binder">BindManager</param>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        #endregion

        #region メソッド

        /// <summary>
        /// FlexGridのヘッダー初期化
        /// </summary>
        private void makeHeader()
        {
            // 選択色なし
            this.c1gridSunAngle.RowHeaderSelectedBackground = null;

            // colIdx goes from 0 to 3 on the single header row, giving the four time-of-day
            // columns in order.
            GridPanel columnHeader = this.c1gridSunAngle.ColumnHeaders;
            int rowIdx = 0;
            int colIdx = 0;
            columnHeader[rowIdx, colIdx++] = "9時";
            columnHeader[rowIdx, colIdx++] = "12時";
            columnHeader[rowIdx, colIdx++] = "14時";
            columnHeader[rowIdx, colIdx++] = "16時";

            // The row header is rebuilt as two fixed 60-pixel centred columns, one each for season
            // and type; their titles are set in TopLeftCells and their values come from
            // RowHeaderBinding below.
            GridPanel rowHeader = this.c1gridSunAngle.RowHeaders;
            rowHeader.Columns.Clear();
            rowHeader.Columns.Add(new Column());
            rowHeader.Columns[0].Width = new GridLength(60);
            rowHeader.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            rowHeader.Columns.Add(new Column());
            rowHeader.Columns[1].Width = new GridLength(60);
            rowHeader.Columns[1].HorizontalAlignment = HorizontalAlignment.Center;

            this.c1gridSunAngle.TopLeftCells[0, 0] = "時期";
            this.c1gridSunAngle.TopLeftCells[0, 1] = "種類";

            // Configures the grid through C1FlexGridEx: the row-header columns bind to HeddSeason
            // and HeddType of each row item, and read-only state is decided per cell by the
            // lambda, then Initialize applies the settings.
            new C1FlexGridEx(this.c1gridSunAngle)
            {
                RowHeaderBinding = { "HeddSeason", "HeddType"},
                IsReadOnlyRow = (row, col) =>
                {
                    // The grid is writable only while the district-name box is editable, so cell
                    // editing follows setTxtEnable: it is open in edit mode and closed in either
                    // select mode.
                    if (this.txtSunAngleDistrict.IsReadOnly)
                    {
                        return true;
                    }
                    return false;
                }
            }
            .Initialize();
        }

        /// <summary>
        /// MainWindow初期化時の遅延処理開始
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Defers the snapshot until the dispatcher thread next goes idle after the main window
            // has loaded.
            ComponentDispatcher.ThreadIdle += OnLoadedIdle;
        }

        /// <summary>
        /// MainWindow初期化時の遅延処理
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnLoadedIdle(object sender, EventArgs e)
        {
            // Unhooks itself first, so the snapshot is taken once per Loaded event and not on
            // every later idle.
            ComponentDispatcher.ThreadIdle -= OnLoadedIdle;

            this.previewSelectedItem = ReflectionUtility.CopyInstance<SunAngleDistrict>(this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem);
        }

        /// <summary>
        /// ファイル取得時
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void FileLoaded(object sender, EventArgs e)
        {
            // After a file load the selected district decides the mode: ID -1 means an unsaved
            // entry, so the page enters edit mode; any other ID makes the boxes read-only.
            this.previewSelectedItem = ReflectionUtility.CopyInstance<SunAngleDistrict>(this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem);
            if (this.previewSelectedItem.ID == -1)
            {
                // setTxtEnable takes isReadOnly, so false makes the name and note boxes editable.
                this.setTxtEnable(false);
                this.previewViewMode = PresentationUtility.ControlState.edit;
                this.setBtnEnable(this.previewViewMode);
            }
            else
            {
                this.setTxtEnable(true);
                bool status = checkUserData(this.previewSelectedItem.Name);
                // A name found in user data gives selectUser (Delete and Edit enabled); otherwise
                // selectMaster (only Edit enabled).
                this.previewViewMode = status ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
                this.setBtnEnable(status ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);
            }
        }

        /// <summary>
        /// ナビゲーション離脱前
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());

            // Only acts when the event's OriginalSource is a DistrictDataPage; for any other
            // source it just logs and returns.
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            // Stores the selection and mode before the page is left, so OnHistoryResotored can
            // restore them.
            this.previewSelectedItem = ReflectionUtility.CopyInstance<SunAngleDistrict>(this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem);
            if (this.previewSelectedItem.ID == -1)
            {
                this.previewViewMode = PresentationUtility.ControlState.edit;
            }
            else
            {
                // The user-data check here uses the text box content, not the snapshot's name.
                bool state = checkUserData(this.txtSunAngleDistrict.Text);
                this.previewViewMode = state ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// ナビゲーション開始時
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());

            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            // An editable name box means edit mode. It stays in edit mode only if the
            // combination-district box on DesignConditionPage is editable as well. If that box is
            // missing, the method returns before the snapshot at the end is taken.
            if (txtSunAngleDistrict.IsReadOnly == false)
            {
                // 住戸プランが編集不可だったら処理を行わない
                TextBox tb = WPFUtility.FindChild<TextBox>(WM.Pages.OfType<DesignConditionPage>().FirstOrDefault(), Constant.txtCombinationDistrict);
                if (tb == null)
                {
                    return;
                }

                if (tb.IsReadOnly == false)
                {
                    // Marks this page as editing too, matching the editable state found on
                    // DesignConditionPage.
                    this.setTxtEnable(false);
                    this.previewViewMode = PresentationUtility.ControlState.edit;
                }
            }
            else
            {
                // For a read-only box, the mode comes from whether the shown name is a user
                // district.
                bool state = checkUserData(this.txtSunAngleDistrict.Text);
                this.previewViewMode = state ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }

            // The snapshot is refreshed last, after any mode change above.
            this.previewSelectedItem = ReflectionUtility.CopyInstance<SunAngleDistrict>(this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem);
            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// DataContext変更時
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());

            // The base class runs first; the rest is done only when navigation came from
            // DesignConditionPage or DistrictDataPage.
            base.OnHistoryResotored(sender, e);

            // 住戸プランもしくは、地区データから遷移してきていなかったら処理を行わない
            if ((WM.NavigatedPage.GetType() != typeof(DesignConditionPage)) && (WM.NavigatedPage.GetType() != typeof(DistrictDataPage)))
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            // マスタとユーザのソリューションデータとをBindData(コンボボックスのItemsSource)に反映
            List<SunAngleDistrict> sunAngleDistricts = ReflectionUtility.CopyInstance<List<SunAngleDistrict>>(this.BM.MasterData.SunAngleDistricts);
            // The combo list is rebuilt as master districts followed by user districts, so master
            // entries always come first and user ones follow in their list order.
            sunAngleDistricts.AddRange(this.BM.UserData.SunAngleDistricts);
            this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource = new ObservableCollection<SunAngleDistrict>(sunAngleDistricts);
            // BindDataの選択中のデータをすごく古い情報だと思うので、初期化時や前のコンボボックスで選択したものにセット
            this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = this.previewSelectedItem;

            // コンボボックスの表示されるItemsSourceのデータと前回選択したデータを比較
            // ItemsSourceに選択中のデータが無ければ、IDを-1にして、編集可能にする
            if (this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource.Where(x => x.ID == this.previewSelectedItem.ID).Count() == 0)
            {
                // Example: if the snapshot has ID 12 and no district in the rebuilt list has ID
                // 12, the selected item's ID becomes -1 and the page switches to edit mode.
                this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem.ID = -1;
                this.previewViewMode = PresentationUtility.ControlState.edit;
            }

            // ボタンの状態をセット
            this.setBtnEnable(this.previewViewMode);

            // TextBoxの編集状態をセット
            this.setTxtEnable(this.previewViewMode == PresentationUtility.ControlState.edit ? false : true);

            // Resets the flag that btnEdit_Click sets to true.
            WM.IsViewPageDataContextChanged = false;
            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// SelectionChenged 
        /// </summary>
        /// <param name="sender">コンボボックス</param>
        /// <param name="e">SelectionChenged</param>
        private void cmbSunAngleDistrict_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 初期表示時以外、初期化中は処理しない
            if (WM.Status.HasFlag(WindowStatus._Initializing))
                return;

            // Anything other than a ComboBox sender is ignored.
            ComboBox cmb = sender as ComboBox;
            if (cmb == null)
            {
                return;
            }

            // This is an equality test, not a flag test: if any other status flag is set along
            // with _Ready, only the grid redraw below runs.
            if (WM.Status == WindowStatus._Ready)
            {
                // 選択した地区データを取得して、太陽高度データを反映
                SunAngleDistrict cmbSelectedItem = cmb.SelectedItem as SunAngleDistrict;
                // A null selection or the unsaved entry (ID -1) has no stored sun-angle rows to
                // load.
                if ((cmbSelectedItem == null) || (cmbSelectedItem.ID == -1))
                    return;

                int index = 0;
                // Copies the district's sun-angle rows, in list order, onto the grid rows by
                // position. index starts at 0 and increases per row. Example: a district with four
                // rows fills grid rows 0 to 3, so the number and order of rows must match the
                // grid.
                this.BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource.FindAll(x => x.DistrictID == cmbSelectedItem.ID).ForEach(item => ReflectionUtility.OverrideDifferentValueProperty(item, this.BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleDcItemsSource[index++]));

                // A picked district is shown read-only until Edit is pressed.
                this.setTxtEnable(true);

                bool status = checkUserData(cmbSelectedItem.Name);
                this.setBtnEnable(status ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);

                // Changing the sun-angle district also detaches the design district on
                // DesignConditionPage.
                this.setDesignDistrictPage();
            }
            // The grid is redrawn in every case so cell values and the read-only state reflect the
            // change.
            this.c1gridSunAngle.Invalidate();
        }

        /// <summary>
        /// 削除ボタン
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // ユーザデータにあるものだけ削除ボタンが機能する
            if (MessageBox.Show("'" + this.txtSunAngleDistrict.Text.ToString() + "' をユーザーデータから削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                // Choosing No cancels the deletion before anything is logged or changed.
                return;
            }

            logger.Info(LogUtility.GetStartLog());

            // 該当地区データを削除する前に、未入力データを選択した扱いにする
            SunAngleDistrict selectedItem = new SunAngleDistrict();
            // The selection becomes an unsaved copy with ID -1 before the district is removed. It
            // is set to null first, then to the copy.
            selectedItem = this.getNewSelectedItem();
            this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = null;
            this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = selectedItem;

            // The district to delete is the first user district whose name equals the text box
            // content.
            SunAngleDistrict deleteSad = this.BM.UserData.SunAngleDistricts.Where(gss => gss.Name == this.txtSunAngleDistrict.Text).FirstOrDefault();
            // Removes the district from the user list; the sun-angle rows that point to it are
            // removed below.
            this.BM.UserData.SunAngleDistricts.Remove(deleteSad);

            // Renumbers ViewOrder from 1 in list order. Example: orders 1, 2, 3 with the second
            // deleted become 1, 2.
            int num = 0;
            foreach (SunAngleDistrict sad in this.BM.UserData.SunAngleDistricts)
            {
                sad.ViewOrder = ++num;
            }

            // Takes the matching rows into a separate list first, so the user list is not changed
            // while it is being enumerated.
            List<SunAngle> deleteSa = this.BM.UserData.SunAngles.Where(gss => gss.DistrictID == deleteSad.ID).ToList();
            foreach (SunAngle sa in deleteSa)
            {
                this.BM.UserData.SunAngles.Remove(sa);
            }

            // User data is saved before the bound lists are updated.
            this.BM.SaveUserData();

            // The same objects are then removed from the combo source and from the grid's
            // sun-angle source.
            this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource.Remove(deleteSad);
            foreach (SunAngle item in deleteSa)
            {
                this.BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource.Remove(item);
            }

            // Leaves the page editable with only Register enabled, ready for a new name.
            this.setTxtEnable(false);
            this.setBtnEnable(PresentationUtility.ControlState.edit);

            this.c1gridSunAngle.Invalidate();
            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 編集ボタン
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Choosing No leaves the selection and mode unchanged.
            if (MessageBox.Show("'" + this.txtSunAngleDistrict.Text.ToString() + "' を編集可能にします。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            SunAngleDistrict selectedItem = new SunAngleDistrict();
            // Replaces the selection with a copy whose ID is -1, so Register later decides between
            // adding and updating by name.
            selectedItem = this.getNewSelectedItem();
            this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = null;
            this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = selectedItem;

            this.setTxtEnable(false);
            this.setBtnEnable(PresentationUtility.ControlState.edit);

            // Editing this district also detaches the design district on DesignConditionPage.
            this.setDesignDistrictPage();

            this.c1gridSunAngle.Invalidate();

            // Marks the data context as changed; OnHistoryResotored clears this flag again.
            WM.IsViewPageDataContextChanged = true;
        }

        /// <summary>
        /// 登録ボタン
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button is kept so focus can be moved on from it after a successful
            // registration.
            Button focusedButton = sender as Button;
            if (focusedButton == null)
            {
                return;
            }

            // Rejects a name that matches a master district, and rejects an empty name.
            if (!this.canRegist())
            {
                return;
            }

            // Works on copies of the selected district and the grid rows, so a declined dialog
            // leaves the bound data as it was.
            SunAngleDistrict registDistrict = ReflectionUtility.CopyInstance<SunAngleDistrict>(this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem);

            List<SunAngleDc> registItem = ReflectionUtility.CopyInstance<List<SunAngleDc>>(this.BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleDcItemsSource);
            // An existing user district with the same name means an overwrite; otherwise a new
            // district is added.
            var target = this.BM.UserData.SunAngleDistricts.FindAll(x => x.Name == this.txtSunAngleDistrict.Text).FirstOrDefault();

            // ユーザーデータの保存
            if (this.BM.UserData.SunAngleDistricts.Count > 0 && target != null)
            {
                // Returns when the user declines the overwrite prompt.
                if (!this.tryUpdateUserData(target, registDistrict, registItem))
                    return;
            }
            else
            {
                // Returns when the user declines the registration prompt.
                if (!this.tryAddUserData(registDistrict, registItem))
                    return;
            }

            // ボタンとテキストボックスの状態をユーザ上書き用に変更
            this.setTxtEnable(true);
            // After a successful save the page is in selectUser mode with read-only boxes.
            this.setBtnEnable(PresentationUtility.ControlState.selectUser);

            // 登録でフォーカス移動を実行
            focusedButton.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            // Selects the saved district by the ID that the update or add step assigned to
            // registDistrict.
            this.cmbSunAngleDistrict.SelectedValue = registDistrict.ID;
        }

        /// <summary>
        /// 既存のユーザデータの上書きを登録する
        /// </summary>
        /// <param name="userItemsSource">上書き前のユーザデータ</param>
        /// <param name="registDistrict">登録しようとしている地区データ</param>
        /// <param name="registItem">登録しようとしている太陽高度データ</param>
        private bool tryUpdateUserData(SunAngleDistrict userItemsSource, SunAngleDistrict registDistrict, List<SunAngleDc> registItem)
        {
            // Returns false on No, and the caller then stops without changing the mode.
            if (MessageBox.Show("'" + this.txtSunAngleDistrict.Text.ToString() + "' は既に存在します。上書きしますか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return false;
            }

            // Logs both IDs and the row count on entry and again on exit (further below).
            this.logger.Info(LogUtility.GetStartLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}", userItemsSource.ID, registDistrict.ID, registItem.Count));

            // 住戸プランに入力したメモの入力を全て上書く
            this.BM.UserData.SunAngleDistricts.Where(sad => sad.ID == userItemsSource.ID).ToList().ForEach(replacetargetDistrict => replacetargetDistrict.Note = this.txtNote.Text);

            // 地区データの設定
            registDistrict.ID = userItemsSource.ID;
            // Keeps the stored district's ID and ViewOrder, so the overwrite does not move it in
            // the list.
            registDistrict.ViewOrder = userItemsSource.ViewOrder;

            // 保存しようとした太陽高度データの書き換え
            int listIndex = 0;
            // Pairs each stored sun-angle row of this district, in list order, with the grid row
            // at the same index. It also points the grid row at the stored ID. Example: four
            // stored rows take grid rows 0 to 3.
            foreach (SunAngle item in this.BM.UserData.SunAngles.Where(sa => sa.DistrictID == userItemsSource.ID).ToList())
            {
                registItem[listIndex].DistrictID = userItemsSource.ID;
                ReflectionUtility.OverrideDifferentValueProperty(registItem[listIndex++], item);
            }

            // The updated rows and note are saved here.
            this.BM.SaveUserData();

            // もともとあった地区データに保存しようとしているデータを反映
            ReflectionUtility.OverrideDifferentValueProperty(userItemsSource, registDistrict);

            // 太陽高度のデータ書き換え
            listIndex = 0;
            // The grid's bound sun-angle rows for this district get the same values, again by
            // position.
            this.BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource.Where(sa => sa.DistrictID == userItemsSource.ID).ToList().ForEach(item => ReflectionUtility.OverrideDifferentValueProperty(registItem[listIndex++], item));

            // コンボボックスでの選択状態にする
            this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = registDistrict;
            this.logger.Info(LogUtility.GetEndLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}", userItemsSource.ID, registDistrict.ID, registItem.Count));

            // True tells btnRegist_Click to switch to selectUser and select the district.
            return true;
        }

        /// <summary>
        /// ユーザデータの登録を行う
        /// </summary>
        /// <param name="registDistrict">登録しようとしている地区データ</param>
        /// <param name="registItem">登録しようとしている太陽高度データ</param>
        private bool tryAddUserData(SunAngleDistrict registDistrict, List<SunAngleDc> registItem)
        {
            // Returns false on No, and nothing is written.
            if (MessageBox.Show("'" + this.txtSunAngleDistrict.Text.ToString() + "' をユーザーデータとして登録します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return false;
            }

            this.logger.Info(LogUtility.GetStartLog("registDistrict.ID:{0} - registItem.Count:{1}", registDistrict.ID, registItem.Count));

            // 新しくIDを設定
            int id = SunAngleDistrictBindData.NewID();
            // The new ViewOrder is the highest user ViewOrder plus 1, or 1 when the list is empty.
            // Example: orders 1, 2, 5 give 6.
            int viewOrder = this.BM.UserData.SunAngleDistricts.Count > 0 ? this.BM.UserData.SunAngleDistricts.Max(s => s.ViewOrder) + 1 : 1;

            // Sets the ID and order before the rows are built, so each row can take the same
            // district ID.
            registDistrict.ID = id;
            registDistrict.ViewOrder = viewOrder;

            // 保存する地区データ、太陽高度データのリストの作成
            registDistrict.Name = this.txtSunAngleDistrict.Text;
            // Builds one SunAngle per grid row, in grid order.
            SunAngle[] saArray = new SunAngle[registItem.Count];
            for (int i = 0; i < registItem.Count; i++)
            {
                // IDもここで設定する
                registItem[i].DistrictID = id;
                saArray[i] = new SunAngle();
                // Season and angle type are parsed case-insensitively from the row-header text;
                // Enum.Parse throws if that text is not a member name.
                saArray[i].Season = (SeasonType)System.Enum.Parse(typeof(SeasonType), registItem[i].HeddSeason, true);
                saArray[i].AngleType = (SunAngleType)System.Enum.Parse(typeof(SunAngleType), registItem[i].HeddType, true);
                // The remaining row values are copied onto the new SunAngle.
                ReflectionUtility.OverrideDifferentValueProperty(registItem[i], saArray[i]);
            }

            // ユーザーデータの太陽高度に登録
            this.BM.UserData.SunAngleDistricts.Add(registDistrict);
            // The district and its rows are added to user data, then saved.
            this.BM.UserData.SunAngles.AddRange(saArray);
            this.BM.SaveUserData();

            // BindDataに追加
            this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource.Add(registDistrict);
            // The same objects are added to the combo source and the grid's sun-angle source, so
            // the new district can be selected at once.
            this.BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource.AddRange(saArray);

            // コンボボックスで選択状態にする
            this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = registDistrict;
            this.logger.Info(LogUtility.GetEndLog("registDistrict.ID:{0} - registItem.Count:{1}", registDistrict.ID, registItem.Count));

            return true;
        }

        /// <summary>
        /// テキストボックスのEnableを設定する
        /// </summary>
        /// <param name="isReadOnly">有効になっているかどうか</param>
        private void setTxtEnable(bool isReadOnly)
        {
            // The parameter means read-only. When it is false the name box also takes focus with
            // its text selected, so a new name can be typed over it; the note box always follows
            // the same state.
            this.txtSunAngleDistrict.IsReadOnly = isReadOnly;
            if (isReadOnly == false)
            {
                this.txtSunAngleDistrict.Focus();
                this.txtSunAngleDistrict.SelectAll();
            }
            this.txtNote.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// ユーザデータに入っている住戸プランと新規入力データのIDのあるなし
        /// </summary>
        /// <param name="name">地区名</param>
        /// <returns>true:ユーザーデータ false:マスターデータ</returns>
        private bool checkUserData(string name = "")
        {
            // An empty name, which is also the default, is never treated as user data. Otherwise
            // names are compared exactly with ==.
            if (name != "")
            {
                if (this.BM.UserData.SunAngleDistricts.FindAll(x => x.Name == name).FirstOrDefault() != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ボタンのEnableを設定する
        /// </summary>
        /// <param name="mode">ボタンのEnable設定</param>
        private void setBtnEnable(PresentationUtility.ControlState mode)
        {
            // Sets one enable state per mode: selectMaster allows only Edit, edit allows only
            // Register, and selectUser allows Delete and Edit. Any other value leaves the buttons
            // as they are.
            switch (mode)
            {
                case PresentationUtility.ControlState.selectMaster:
                    this.btnDelete.IsEnabled = false;
                    this.btnEdit.IsEnabled = true;
                    this.btnRegist.IsEnabled = false;
                    break;
                case PresentationUtility.ControlState.edit:
                    this.btnDelete.IsEnabled = false;
                    this.btnEdit.IsEnabled = false;
                    this.btnRegist.IsEnabled = true;
                    break;
                case PresentationUtility.ControlState.selectUser:
                    this.btnDelete.IsEnabled = true;
                    this.btnEdit.IsEnabled = true;
                    this.btnRegist.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// コンボボックスの前回の状態の上書き
        /// </summary>
        /// <returns>コンボボックスの前回の状態</returns>
        private SunAngleDistrict getNewSelectedItem()
        {
            // Starts from a new district, copies the current selection's values onto it, and sets
            // ID to -1, which the page treats as unsaved.
            SunAngleDistrict item = new SunAngleDistrict();
            ReflectionUtility.OverrideDifferentValueProperty(this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem, item);
            item.ID = -1;
            return item;
        }

        /// <summary>
        /// コンボボックスの前回の状態の上書き
        /// </summary>
        /// <returns>コンボボックスの前回の状態</returns>
        private DesignDistrict getNewDesignDistrictSelectedItem()
        {
            // Same pattern for the design district: a copy of the current selection with ID -1.
            DesignDistrict item = new DesignDistrict();
            ReflectionUtility.OverrideDifferentValueProperty(this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem, item);
            item.ID = -1;
            return item;
        }

        /// <summary>
        /// 登録できるかチェックを行う
        /// </summary>
        /// <returns>登録できる場合はtrue</returns>
        private bool canRegist()
        {
            string msg = "";
            // Master district names are reserved; this check runs before the empty-name check.
            List<SunAngleDistrict> targetMaster = new List<SunAngleDistrict>(this.BM.MasterData.SunAngleDistricts.FindAll(x => x.Name == this.txtSunAngleDistrict.Text));

            if (targetMaster.Count > 0)
            {
                msg = "'" + this.txtSunAngleDistrict.Text.ToString() + "' は初期供給データです。上書きできません。\r\n地区名を変更してください。";
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                this.logger.Debug(MethodInfo.GetCurrentMethod().Name + Environment.NewLine + msg);
                return false;
            }

            // An empty name is rejected with a message but, unlike the master check, is not
            // logged.
            if (this.txtSunAngleDistrict.Text == "")
            {
                msg = "地区名を入力してください。";
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// DistrictDataPageのDesignDistrict系コントロールの値を上書く
        /// </summary>
        private void setDesignDistrictPage()
        {
            // 初期化中は処理しない
            if (this.IsLoaded == false) return;

            // Does nothing until the page is loaded and the window status is exactly _Ready.
            if (WM.Status != WindowStatus._Ready)
                return;

            // Without a selected design district there is nothing to detach.
            if (this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem == null)
                return;

            // A saved design district (ID not -1) is replaced by an unsaved copy, and the page's
            // DesignDistrict ID is also set to -1.
            if (this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID != -1)
            {
                DesignDistrict selectedItem = new DesignDistrict();
                selectedItem = this.getNewDesignDistrictSelectedItem();
                this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;
                this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = selectedItem;
                this.BM.PageData.DistrictData.DesignDistrict.ID = -1;
            }

            // Links the design district to the current sun-angle district's ID, which can be -1
            // during editing.
            this.BM.PageData.DistrictData.DesignDistrict.SunAngleDistrictID = this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem.ID;


            // Puts DesignConditionPage's combination-district controls into an editable state,
            // with Delete off and Register on. Each control is found by name, and any that is not
            // found is skipped.
            DesignConditionPage page = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();

            TextBox tb = WPFUtility.FindChild<TextBox>(page, Constant.txtCombinationDistrict);
            if (tb != null)
            {
                tb.IsReadOnly = false;
            }

            Button btnDelete = WPFUtility.FindChild<Button>(page, Constant.btnDelete);
            if (btnDelete != null)
            {
                btnDelete.IsEnabled = false;
            }
            Button btnRegist = WPFUtility.FindChild<Button>(page, Constant.btnRegist);
            if (btnRegist != null)
            {
                btnRegist.IsEnabled = true;
            }

        }

        #endregion
    }
}

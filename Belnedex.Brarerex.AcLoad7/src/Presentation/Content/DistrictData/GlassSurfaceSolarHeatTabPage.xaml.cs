/*
 * Drives a page that shows glass-surface solar heat values for one district in a grid. The grid
 * has four hour columns, and its rows are headed by season and direction. The user picks a
 * district in a combo box and can turn it into an editable unsaved copy, register it as user data,
 * or delete a user district. Selection, the district list and grid rows live in BM.PageData, and
 * saved entries live in BM.UserData and BM.MasterData. The page itself keeps only a snapshot of
 * the selected district and a control mode, which the navigation and file-load handlers record and
 * OnHistoryResotored reapplies. An ID of -1 marks an unsaved entry in edit mode, where the name
 * and note boxes are writable and, of the three buttons, only register is enabled.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;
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
    /// Interaction logic for GlassSurfaceSolarHeatTabPage.xaml
    /// </summary>
    public partial class GlassSurfaceSolarHeatTabPage : ContentUserControl
    {
        /// <summary>
        /// Logger named after this class through reflection; it writes the start, end and selection
        /// log lines below.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        /// <summary>
        /// Control mode remembered between navigations; OnHistoryResotored passes it to
        /// setBtnEnable and derives the text boxes' read-only state from it.
        /// </summary>
        private PresentationUtility.ControlState previewViewMode;
        /// <summary>
        /// Snapshot of the selected district, taken through ReflectionUtility.CopyInstance on idle
        /// after the main window loads, on file load and on navigation; OnHistoryResotored sets it
        /// back as the selected item.
        /// </summary>
        private GlassSurfaceSolarHeatDistrict previewSelectedItem;

        public GlassSurfaceSolarHeatTabPage() : this(null)
        {
            // Only in the designer does this constructor load the XAML and call Init; otherwise it
            // does nothing beyond the chained call with a null manager.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                // 通常イベントを通過しないため別途イベントコンストラクタを呼ぶ
                Init();
            }
        }

        /// <summary>
        /// 指定したウィンドウマネージャーを使用して、<see cref="GlassSurfaceSolarHeatTabPage"/>
        /// クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="appWindowManager">ウィンドウマネージャー</param>
        public GlassSurfaceSolarHeatTabPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// ページデータ以外の初期処理を定義します。
        /// 通常はイベント駆動等を定義します。
        /// </summary>
        public override void Init()
        {
            // In the designer the method stops here, so no grid header or event handlers are set
            // up.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            base.Init();
            makeHeader();
            // Each handler is removed before it is added, so calling Init more than once still
            // leaves a single subscription per event.
            WM.MainWindow.Loaded -= mainWindow_Loaded;
            WM.MainWindow.Loaded += mainWindow_Loaded;
            BM.OnFileLoaded -= FileLoaded;
            BM.OnFileLoaded += FileLoaded;
        }

        /// <summary>
        /// このページに関連付けらているデータをWindowManagerのPageData
        /// DataSet等から指定して設定を行う。複数のデータセットも設定可能
        /// </summary>
        /// <param name="binder">ページの生成タイミング</param>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        /// <summary>
        /// グリッドヘッダーを作成
        /// </summary>
        private void makeHeader()
        {
            #region グリッドヘッダー
            c1gridGlassSurfaceSolarHeat.RowHeaderSelectedBackground = null;
            var cHeader = c1gridGlassSurfaceSolarHeat.ColumnHeaders;
            var r = 0;
            // The column index uses post-increment, so the four hour labels land in columns 0 to 3
            // in the order written.
            var c = 0;
            cHeader[r, c++] = "9時";
            cHeader[r, c++] = "12時";
            cHeader[r, c++] = "14時";
            cHeader[r, c++] = "16時";

            // The row headers are rebuilt as two centred 60-wide columns, the first for season and
            // the second for direction, matching the two top-left captions.
            var rHeader = c1gridGlassSurfaceSolarHeat.RowHeaders;
            rHeader.Columns.Clear();
            rHeader.Columns.Add(new C1.WPF.FlexGrid.Column());
            rHeader.Columns[0].Width = new GridLength(60);
            rHeader.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            rHeader.Columns.Add(new C1.WPF.FlexGrid.Column());
            rHeader.Columns[1].Width = new GridLength(60);
            rHeader.Columns[1].HorizontalAlignment = HorizontalAlignment.Center;
            c1gridGlassSurfaceSolarHeat.TopLeftCells[0, 0] = "時期";
            c1gridGlassSurfaceSolarHeat.TopLeftCells[0, 1] = "方位";
            #endregion グリッドヘッダー

            // Binds the two row-header columns to HeddSeason and HeddDirection of each grid row;
            // IsReadOnlyRow returns the name box's read-only state for every cell, so grid editing
            // follows the page's edit mode.
            new C1FlexGridEx(c1gridGlassSurfaceSolarHeat)
            {
                RowHeaderBinding = { nameof(GlassSurfaceSolarHeatDc.HeddSeason), nameof(GlassSurfaceSolarHeatDc.HeddDirection) },
                IsReadOnlyRow = (row, col) => { return txtGlassSurfaceSolarHeatDistrict.IsReadOnly ? true : false; },
            }.Initialize();

        }

        /// <summary>
        /// メインウィンドウ表示後のイベント
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Defers the snapshot to the first idle moment of the dispatcher after the main window
            // has loaded.
            ComponentDispatcher.ThreadIdle += OnLoadedIdle;
        }
        private void OnLoadedIdle(object sender, EventArgs e)
        {
            // Unsubscribes at once so the snapshot is taken on that first idle only, not on every
            // later idle.
            ComponentDispatcher.ThreadIdle -= OnLoadedIdle;
            previewSelectedItem = ReflectionUtility.CopyInstance<GlassSurfaceSolarHeatDistrict>(BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem, true);
        }

        private void FileLoaded(object sender, EventArgs e)
        {
            // After a file loads, the snapshot decides the mode: ID -1 gives edit mode with
            // writable boxes; otherwise the boxes become read-only and the mode depends on whether
            // the name is a user district.
            previewSelectedItem = ReflectionUtility.CopyInstance<GlassSurfaceSolarHeatDistrict>(BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem, true);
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
            }
            // Here the user-data check uses the snapshot's name, while the navigation handlers use
            // the name box text.
            var isUser = checkUserData(previewSelectedItem.Name);
            previewViewMode = isUser ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            setBtnEnable(isUser ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);

        }

        /// <summary>
        /// Windowがページ間を遷移するときのイベント
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータ</param>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Acts only when the event's original source is a DistrictDataPage.
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage)) return;

            previewSelectedItem = ReflectionUtility.CopyInstance<GlassSurfaceSolarHeatDistrict>(BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem, true);
            // An unsaved entry is recorded as edit mode; a saved one as user or master, according
            // to the name box.
            if (previewSelectedItem.ID == -1)
            {
                previewViewMode = PresentationUtility.ControlState.edit;
                return;
            }
            var isUser = checkUserData(txtGlassSurfaceSolarHeatDistrict.Text);
            previewViewMode = isUser ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
        }

        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage)) return;
            // A writable name box means edit mode; this page is kept editable only if the design
            // condition page's combination-district box is also writable.
            if (!txtGlassSurfaceSolarHeatDistrict.IsReadOnly)
            {
                var ddPageDesignDistrict = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault()
                                                   .FindChild<TextBox>(Constant.txtCombinationDistrict);
                // Without that box the handler returns before taking the snapshot; if the box is
                // read-only, the mode stays as it was.
                if (ddPageDesignDistrict == null) return;
                if (!ddPageDesignDistrict.IsReadOnly)
                {
                    setTxtEnable(false);
                    previewViewMode = PresentationUtility.ControlState.edit;
                }
            }
            else
            {
                var isUser = checkUserData(txtGlassSurfaceSolarHeatDistrict.Text);
                previewViewMode = isUser ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }
            // The snapshot is taken after the mode is settled, so both describe the same
            // selection.
            previewSelectedItem = ReflectionUtility.CopyInstance<GlassSurfaceSolarHeatDistrict>(BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem, true);
        }

        /// <summary>
        /// ページ履歴から戻った場合のイベント
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータ</param>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryResotored(sender, e);
            // Continues only when the navigated page is a DesignConditionPage or a
            // DistrictDataPage.
            if (WM.NavigatedPage.GetType() != typeof(DesignConditionPage) && WM.NavigatedPage.GetType() != typeof(DistrictDataPage)) return;

            // Rebuilds the district list as master districts followed by user districts, so master
            // entries come first in the combo box.
            var list_gssd = ReflectionUtility.CopyInstance<List<GlassSurfaceSolarHeatDistrict>>(BM.MasterData.GlassSurfaceSolarHeatDistricts, true);
            list_gssd.AddRange(BM.UserData.GlassSurfaceSolarHeatDistricts);
            BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictItemsSource = new ObservableCollection<GlassSurfaceSolarHeatDistrict>(list_gssd);
            // Restores the snapshot as the selection after the items source has been replaced.
            BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = previewSelectedItem;

            // If no listed district has the snapshot's ID, for example a user district with ID 5
            // that has since been deleted, the selection is marked unsaved with ID -1 and edit
            // mode is forced.
            if (BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictItemsSource
                  .Where(x => x.ID == previewSelectedItem.ID).Count() == 0)
            {
                BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem.ID = -1;
                previewViewMode = PresentationUtility.ControlState.edit;
            }
            setBtnEnable(previewViewMode);
            // Edit mode passes false, leaving the name and note boxes writable; the select modes
            // make them read-only.
            setTxtEnable(previewViewMode == PresentationUtility.ControlState.edit ? false : true);
            // Clears the flag that btnEdit_Click sets when it switches to edit mode.
            WM.IsViewPageDataContextChanged = false;
        }

        /// <summary>
        /// 建築ガラスが変更された場合の処理
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void cmbGlassSurfaceSolarHeatDistrict_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes while the window status carries the pause flag.
            if (WM.Status.HasFlag(WindowStatus.pause)) return;
            var cmb = sender as ComboBox;
            if (cmb == null) return;


            // Grid values are loaded only in design status; in any other status the grid is just
            // redrawn.
            if (WM.Status == WindowStatus.design)
            {
                var gssd = cmb.SelectedItem as GlassSurfaceSolarHeatDistrict;
                // Unsaved entries with ID -1 are not loaded, so edit-mode values stay in the grid.
                if (gssd == null || gssd.ID == -1) return;
                logger.LogInformation(LogUtility.GetSelectionListLog(gssd.Name));
                int index = 0;
                // Takes the selected district's heat items in list order and carries each onto the
                // grid row at the same position, 0, 1, 2 and so on; the grid row list needs at
                // least as many entries as the district has items.
                BM.PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatItemsSource.FindAll(x => x.DistrictID == gssd.ID).ForEach(item =>
                {
                    ReflectionUtility.OverrideDifferentValueProperty(item, BM.PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource[index++]);
                });
                // A selected saved district is shown read-only, with buttons for a user or a
                // master entry.
                setTxtEnable(true);
                var isUser = checkUserData(gssd.Name);
                setBtnEnable(isUser ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);
                setDesignDistrictPage();
            }
            // Redraws the grid so that read-only state and changed values are shown.
            c1gridGlassSurfaceSolarHeat.Invalidate();
        }

        /// <summary>
        /// データの削除
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("'" + txtGlassSurfaceSolarHeatDistrict.Text.ToString() + "' をユーザーデータから削除します。"
                                , Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No) return;
            // The user confirmed, so the deletion runs from here on.
            logger.LogInformation(LogUtility.GetStartLog(""));
            var districtNewItem = new GlassSurfaceSolarHeatDistrict();
            // Swaps the selection for an unsaved copy with ID -1 before the saved district is
            // removed.
            districtNewItem = getNewSelectedItem();
            BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = null;  //新しいオブジェクトを入力しているようにみえる
            BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = districtNewItem;
            // The user district to delete is found by exact match on the name box text.
            GlassSurfaceSolarHeatDistrict deleteGssd = BM.UserData.GlassSurfaceSolarHeatDistricts.Where(gss => gss.Name == txtGlassSurfaceSolarHeatDistrict.Text).FirstOrDefault();
            BM.UserData.GlassSurfaceSolarHeatDistricts.Remove(deleteGssd);
            // Renumbers the remaining user districts 1, 2, 3…; deleting the second of three leaves
            // view orders 1 and 2.
            var viewOrder = 0;
            foreach (var item in BM.UserData.GlassSurfaceSolarHeatDistricts)
            {
                item.ViewOrder = ++viewOrder;
            }

            // Collects the deleted district's heat items by DistrictID into a list first, so they
            // can be removed from the source list and later from the page list.
            var list_gss = BM.UserData.GlassSurfaceSolarHeats.Where(gss => gss.DistrictID == deleteGssd.ID).ToList();
            foreach (var item in list_gss)
            {
                BM.UserData.GlassSurfaceSolarHeats.Remove(item);
            }
            // User data is saved before the page lists are updated.
            BM.SaveUserData();

            BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictItemsSource.Remove(deleteGssd);
            foreach (var item in list_gss)
            {
                BM.PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatItemsSource.Remove(item);
            }
            setTxtEnable(false);
            // After deletion the page is left in edit mode on the unsaved copy, ready to register
            // again.
            setBtnEnable(PresentationUtility.ControlState.edit);
            c1gridGlassSurfaceSolarHeat.Invalidate();
            logger.LogInformation(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// 編集モードに切り替える
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("'" + txtGlassSurfaceSolarHeatDistrict.Text.ToString() + "' を編集可能にします。"
                                , Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No) return;
            var userItemEdit = new GlassSurfaceSolarHeatDistrict();
            // Replaces the selection with an unsaved ID -1 copy, so edits do not change the saved
            // district until it is registered.
            userItemEdit = getNewSelectedItem();
            BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = null;  //新しいオブジェクトを入力しているようにみえる
            BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = userItemEdit;  //新しいオブジェクトを入力しているようにみえる
            setTxtEnable(false);
            setBtnEnable(PresentationUtility.ControlState.edit);
            // The design condition page is also switched to an unsaved design district that points
            // at this glass district.
            setDesignDistrictPage();

            // グリッドView更新
            c1gridGlassSurfaceSolarHeat.Invalidate();
            // Makes every grid row editable right away, without waiting for the read-only
            // callback.
            foreach (C1.WPF.FlexGrid.Row r in c1gridGlassSurfaceSolarHeat.Rows)
            {
                r.IsReadOnly = false;
            }
            // Marks the page data as changed; OnHistoryResotored resets this flag.
            WM.IsViewPageDataContextChanged = true;

        }

        /// <summary>
        /// 新規地区を登録する
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントデータ</param>
        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // The button is used at the end to move keyboard focus onward.
            var buttonNext = sender as Button;
            if (buttonNext == null) return;
            if (!canRegist()) return;

            // Registration works on copies of the selected district and of the grid rows, not on
            // the bound objects.
            var registDistrict = ReflectionUtility.CopyInstance<GlassSurfaceSolarHeatDistrict>(BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem, true);
            var registItem = ReflectionUtility.CopyInstance<List<GlassSurfaceSolarHeatDc>>(BM.PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource, true);
            // A user district with exactly the name in the box leads to an overwrite; otherwise a
            // new user district is added.
            var userItemsSource = BM.UserData.GlassSurfaceSolarHeatDistricts
                                .FindAll(x => x.Name == txtGlassSurfaceSolarHeatDistrict.Text).FirstOrDefault();
            if (BM.UserData.GlassSurfaceSolarHeatDistricts.Count > 0 && userItemsSource != null)
            {
                // Either path returns false when the user declines the confirmation, and the page
                // is then left unchanged.
                if (!tryUpdateUserData(userItemsSource, registDistrict, registItem)) return;

            }
            else
            {
                if (!tryAddUserData(registDistrict, registItem)) return;
            }

            setTxtEnable(true);
            setBtnEnable(PresentationUtility.ControlState.selectUser);
            // Moves focus to the next control, since the button is disabled by the selectUser
            // mode.
            buttonNext.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            // Selecting the registered ID in the combo box can raise SelectionChanged, which
            // reloads the grid from the saved items.
            cmbGlassSurfaceSolarHeatDistrict.SelectedValue = registDistrict.ID;


        }

        /// <summary>
        /// Overwrites an existing user district, its heat items and the matching page entries with
        /// the registered values.
        /// </summary>
        private bool tryUpdateUserData(GlassSurfaceSolarHeatDistrict userItemsSource,
                                       GlassSurfaceSolarHeatDistrict registDistrict,
                                       List<GlassSurfaceSolarHeatDc> registItem)
        {
            if (MessageBox.Show("'" + txtGlassSurfaceSolarHeatDistrict.Text.ToString() + "' は既に存在します。上書きしますか？"
                               , Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No) return false;
            logger.LogInformation(LogUtility.GetStartLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}",
                                                     userItemsSource.ID, registDistrict.ID, registItem.Count));
            // The note is written to every user district with the existing ID.
            BM.UserData.GlassSurfaceSolarHeatDistricts.Where(gs => gs.ID == userItemsSource.ID).ToList()
              .ForEach(replacetargetDistrict => replacetargetDistrict.Note = txtNote.Text);

            // The registered copy keeps the existing ID and view order, so the overwrite does not
            // move the entry in the list.
            registDistrict.ID = userItemsSource.ID;
            registDistrict.ViewOrder = userItemsSource.ViewOrder;
            var listIndex = 0;
            // Matches user heat items to grid rows by position within the district; registItem
            // needs at least as many rows as the district has items.
            foreach (var item in BM.UserData.GlassSurfaceSolarHeats.Where(gss => gss.DistrictID == userItemsSource.ID).ToList())
            {
                registItem[listIndex].DistrictID = userItemsSource.ID;
                ReflectionUtility.OverrideDifferentValueProperty(registItem[listIndex++], item);
            }

            // User data is saved before the page copies are updated, as on the add and delete
            // paths.
            BM.SaveUserData();

            ReflectionUtility.OverrideDifferentValueProperty(userItemsSource, registDistrict);
            listIndex = 0;
            // The page's heat items for the district are updated with the same positional
            // matching.
            BM.PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatItemsSource.Where(gss => gss.DistrictID == userItemsSource.ID).ToList()
              .ForEach(item => ReflectionUtility.OverrideDifferentValueProperty(registItem[listIndex++], item));
            BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = registDistrict;
            logger.LogInformation(LogUtility.GetEndLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}",
                                                     userItemsSource.ID, registDistrict.ID, registItem.Count));
            return true;
        }

        /// <summary>
        /// Adds the registered district and one heat item per grid row to user data, then to the
        /// page lists.
        /// </summary>
        private bool tryAddUserData(GlassSurfaceSolarHeatDistrict registDistrict,
                                    List<GlassSurfaceSolarHeatDc> registItem)
        {
            if (MessageBox.Show("'" + txtGlassSurfaceSolarHeatDistrict.Text.ToString() + "' をユーザーデータとして登録します。"
                               , Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No) return false;

            logger.LogInformation(LogUtility.GetStartLog("registDistrict.ID:{0} - registItem.Count:{1}",
                                      registDistrict.ID, registItem.Count));
            // New ID from GlassSurfaceSolarHeatDistrictBindData.NewID; the view order is one past
            // the largest, so orders 1, 2 and 4 give 5, and an empty list gives 1.
            int districtId = GlassSurfaceSolarHeatDistrictBindData.NewID();
            int viewOrder = BM.UserData.GlassSurfaceSolarHeatDistricts.Count > 0
                          ? BM.UserData.GlassSurfaceSolarHeatDistricts.Max(s => s.ViewOrder) + 1 : 1;
            registDistrict.ID = districtId;
            registDistrict.ViewOrder = viewOrder;
            registDistrict.Name = txtGlassSurfaceSolarHeatDistrict.Text;

            int index = 0;
            var newSGHItem = new List<GlassSurfaceSolarHeat>();
            registItem.ForEach(item =>
            {
                item.DistrictID = districtId;
                newSGHItem.Add(new GlassSurfaceSolarHeat());
                // Season and direction are parsed from the row header text with case ignored;
                // header text that matches no enum name makes Enum.Parse throw.
                newSGHItem[index].Season = (SeasonType)System.Enum.Parse(typeof(SeasonType), item.HeddSeason, true);
                newSGHItem[index].Direction = (Belnedex.CommonEntity.Building.DirectionTypes)System.Enum.Parse(typeof(Belnedex.CommonEntity.Building.DirectionTypes), item.HeddDirection, true);
                // The index advances after each copy, keeping newSGHItem and registItem aligned
                // one to one.
                ReflectionUtility.OverrideDifferentValueProperty(item, newSGHItem[index++]);
            });
            // The new items are added to user data and saved before they are added to the page
            // lists.
            BM.UserData.GlassSurfaceSolarHeatDistricts.Add(registDistrict);
            BM.UserData.GlassSurfaceSolarHeats.AddRange(newSGHItem);

            BM.SaveUserData();

            BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictItemsSource.Add(registDistrict);
            BM.PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatItemsSource.AddRange(newSGHItem);
            BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = registDistrict;
            logger.LogInformation(LogUtility.GetEndLog("registDistrict.ID:{0} - registItem.Count:{1}",
                                                 registDistrict.ID, registItem.Count));
            return true;

        }


        /// <summary>
        /// The argument is the read-only state: false makes the name and note writable and focuses
        /// the name box with its text selected, ready for typing.
        /// </summary>
        private void setTxtEnable(bool isReadOnly)
        {
            txtGlassSurfaceSolarHeatDistrict.IsReadOnly = isReadOnly;
            if (!isReadOnly)
            {
                txtGlassSurfaceSolarHeatDistrict.Focus();
                txtGlassSurfaceSolarHeatDistrict.SelectAll();
            }
            txtNote.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// True only for a non-empty name that matches a user district exactly; the default empty
        /// name always gives false.
        /// </summary>
        private bool checkUserData(string name = "")
        {
            if (name != "" && BM.UserData.GlassSurfaceSolarHeatDistricts.FindAll(x => x.Name == name).FirstOrDefault() != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the three buttons for the mode: master allows edit only; edit allows register only;
        /// user allows delete and edit. Any other mode leaves the buttons unchanged.
        /// </summary>
        private void setBtnEnable(PresentationUtility.ControlState mode)
        {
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
            }
        }

        /// <summary>
        /// Returns a new instance carrying the selected district's values, with ID -1 to mark it as
        /// unsaved.
        /// </summary>
        private GlassSurfaceSolarHeatDistrict getNewSelectedItem()
        {
            var newItem = new GlassSurfaceSolarHeatDistrict();
            ReflectionUtility.OverrideDifferentValueProperty(BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem,
                                                             newItem);
            newItem.ID = -1;
            return newItem;
        }

        /// <summary>
        /// 選択中の設計地区を複製した未登録の地区を取得する
        /// </summary>
        /// <returns>未登録の設計地区</returns>
        private Model.Entity.DesignDistrict getNewDesignDistrictSelectedItem()
        {
            // Same pattern as getNewSelectedItem, applied to the selected design district.
            var newItem = new Model.Entity.DesignDistrict();
            ReflectionUtility.OverrideDifferentValueProperty(BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem, newItem);
            newItem.ID = -1;
            return newItem;
        }

        /// <summary>
        /// 地区を登録できるかどうか
        /// </summary>
        /// <returns>可能かどうか</returns>
        private bool canRegist()
        {
            // The master-name check runs before the empty-name check; both compare the box text
            // exactly.
            var eMessage = "";
            var list_gss = new List<GlassSurfaceSolarHeatDistrict>(
                            BM.MasterData.GlassSurfaceSolarHeatDistricts.FindAll(x => x.Name == txtGlassSurfaceSolarHeatDistrict.Text));
            // A name used by any master district cannot be registered, because registration would
            // overwrite supplied data.
            if (list_gss.Count > 0)
            {
                eMessage = "'" + txtGlassSurfaceSolarHeatDistrict.Text.ToString() + "' は初期供給データです。上書きできません。\r\n地区名を変更してください。";
                MessageBox.Show(eMessage, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                logger.LogDebug(MethodBase.GetCurrentMethod().Name + Environment.NewLine + eMessage);
                return false;
            }
            if (txtGlassSurfaceSolarHeatDistrict.Text == "")
            {
                eMessage = "地区名を入力してください。";
                MessageBox.Show(eMessage, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 地区の情報を使用して、空調・照明ページの地区情報を変更する
        /// </summary>
        private void setDesignDistrictPage()
        {
            if (!this.IsLoaded) return; //windowロード前に入ると初期値の地区が建築ガラスの値により上書きされてしまうので防止
            if (WM.Status != WindowStatus.design) return; //被空調費計算終了後に時期を変更して上書きされないように防止
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem == null) return;    // 設計地区が選択されていないと処理しない
            // A saved design district is first replaced by an unsaved ID -1 copy, so pointing it
            // at another glass district does not change the saved entry.
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID != -1)
            {
                var newItem = new Model.Entity.DesignDistrict();
                newItem = getNewDesignDistrictSelectedItem();
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;  //新しいオブジェクトを入力しているようにみえる
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = newItem;  //新しいオブジェクトを入力しているようにみえる
                BM.PageData.DistrictData.DesignDistrict.ID = -1;
            }
            // Links the page's design district to the selected glass district's ID, which is -1
            // while this page is in edit mode.
            BM.PageData.DistrictData.DesignDistrict.GlassSurfaceSolarHeatDistrictID = BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem.ID;
            // Puts the design condition page into edit state: its district name box becomes
            // writable, delete is disabled and register is enabled, each step only when the
            // control is found.
            var ddPage = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();
            TextBox ddPageDesignDistrict = ddPage.FindChild<TextBox>(Constant.txtCombinationDistrict);
            if (ddPageDesignDistrict != null)
            {
                ddPageDesignDistrict.IsReadOnly = false;
            }
            Button buttonDelete = ddPage.FindChild<Button>(Constant.btnDelete);
            if (buttonDelete != null)
            {
                buttonDelete.IsEnabled = false;
            }
            Button buttonRegist = ddPage.FindChild<Button>(Constant.btnRegist);
            if (buttonRegist != null)
            {
                buttonRegist.IsEnabled = true;
            }
        }
    }
}

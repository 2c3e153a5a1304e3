/*
 * Code-behind for a tab that shows and edits district ETD values in a FlexGrid. The grid has four
 * time-of-day columns and rows keyed by season, wall type and direction, alongside a district
 * combo, name and note text boxes, a room-temperature combo and edit, register and delete buttons.
 * Districts come from master data and from user data, and only user data is registered,
 * overwritten, deleted and saved through BM.SaveUserData. A selected district whose ID is -1 is
 * the unsaved placeholder for edit mode, and setTxtEnable and setBtnEnable map the edit,
 * selectMaster and selectUser states onto the controls. The two fields snapshot the selection and
 * state on file load, on idle after the main window loads, and around navigation, and
 * OnHistoryResotored puts them back.
 */
using C1.WPF.FlexGrid;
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
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    public partial class EtdTabPage : ContentUserControl
    {
        /// <summary>
        /// Control state to restore when the page comes back from history; edit, selectMaster or
        /// selectUser.
        /// </summary>
        private PresentationUtility.ControlState previewViewMode;
        /// <summary>
        /// Snapshot of the selected district taken with CopyInstance; OnHistoryResotored makes it
        /// the selection again, and an ID of -1 in it means edit mode.
        /// </summary>
        private EtdDistrict previewSelectedItem;

        /// <summary>
        /// デザイナー用コンストラクタ
        /// </summary>
        public EtdTabPage() : this(null)
        {
            // The chained constructor does nothing, so this block is the only setup in the
            // designer; Init itself returns at once in design mode, so only InitializeComponent
            // has an effect there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>ロガー</summary>
        readonly ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EtdTabPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            // Runtime-only setup: in the designer there is no window manager or bind manager to
            // hook into.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            base.Init();

            // Builds the grid headers and the row binding before any data event can refresh the
            // grid.
            makeHeader();

            // Removing each handler before adding it keeps a repeated Init call from subscribing
            // the same handler twice.
            WM.MainWindow.Loaded -= mainWindow_Loaded;
            WM.MainWindow.Loaded += mainWindow_Loaded;

            BM.OnFileLoaded -= FileLoaded;
            BM.OnFileLoaded += FileLoaded;
        }

        /// <summary>
        /// バインド
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        /// <summary>
        /// グリッドヘッダー作成
        /// </summary>
        private void makeHeader()
        {
            // Clearing the selected-row header background leaves header cells unhighlighted when a
            // row is selected.
            this.c1gridEtd.RowHeaderSelectedBackground = null;

            // Column headers are the four times of day, filled left to right by incrementing
            // colCount.
            GridPanel top = this.c1gridEtd.ColumnHeaders;
            int rowCount = 0, colCount = 0;
            top[rowCount, colCount++] = "9時";
            top[rowCount, colCount++] = "12時";
            top[rowCount, colCount++] = "14時";
            top[rowCount, colCount++] = "16時";

            // Three fixed 60-wide row-header columns hold season, wall type and direction, in the
            // same order as the TopLeftCells captions and the RowHeaderBinding names below.
            GridPanel left = this.c1gridEtd.RowHeaders;
            left.Columns.Clear();
            left.Columns.Add(new Column());
            left.Columns[0].Width = new GridLength(60);
            left.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            left.Columns.Add(new Column());
            left.Columns[1].Width = new GridLength(60);
            left.Columns[1].HorizontalAlignment = HorizontalAlignment.Center;
            left.Columns.Add(new Column());
            left.Columns[2].Width = new GridLength(60);
            left.Columns[2].HorizontalAlignment = HorizontalAlignment.Center;

            c1gridEtd.TopLeftCells[0, 0] = "時期";
            c1gridEtd.TopLeftCells[0, 1] = "壁タイプ";
            c1gridEtd.TopLeftCells[0, 2] = "方位";

            // RowHeaderBinding pulls each row's three header texts from the HeddSeason, HeddType
            // and HeddDirection properties of the bound rows.
            var binder = new C1FlexGridEx(this.c1gridEtd)
            {
                RowHeaderBinding = { "HeddSeason", "HeddType", "HeddDirection" },
                IsReadOnlyRow = (row, col) =>
                {
                    // Every grid cell is read-only exactly when the district name box is
                    // read-only, so grid values can be typed only in edit mode.
                    if (this.txtEtdDistrict.IsReadOnly)
                    {
                        return true;
                    }
                    return false;
                }
            };

            binder.Initialize();
        }

        #region EventHandler

        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Takes the snapshot only once the dispatcher goes idle after the main window has
            // loaded, so the bound selection is in place first.
            ComponentDispatcher.ThreadIdle += OnLoadedIdle;
        }

        private void OnLoadedIdle(Object sender, EventArgs e)
        {
            // Unsubscribes first so the snapshot runs once per Loaded event and not on every later
            // idle.
            ComponentDispatcher.ThreadIdle -= OnLoadedIdle;

            // 保存前状態の退避
            previewSelectedItem = BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.CopyInstance<EtdDistrict>(true);
        }

        private void FileLoaded(object sender, EventArgs e)
        {
            // 保存前状態の退避
            previewSelectedItem = BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.CopyInstance<EtdDistrict>(true);

            // ID -1 is the unsaved placeholder: name and note become writable and only the
            // register button is enabled.
            if (previewSelectedItem.ID == -1)
            {
                setTxtEnable(false);
                previewViewMode = PresentationUtility.ControlState.edit;
                setBtnEnable(PresentationUtility.ControlState.edit);
            }
            else
            {
                // A stored district opens read-only; whether its name is in user data decides
                // between selectUser (delete and edit) and selectMaster (edit only).
                setTxtEnable(true);
                var bl = checkUserData(previewSelectedItem.Name);
                previewViewMode = bl ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
                setBtnEnable(bl ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);
            }
        }

        /// <summary>
        /// ナビゲート中イベント
        /// </summary>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Only leaving toward the district data page takes a snapshot; any other navigation
            // keeps the previous one.
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                return;
            }

            // 保存前状態の退避
            previewSelectedItem = BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.CopyInstance<EtdDistrict>(true);

            // Same mode choice as on file load, but a stored district is classed by the text in
            // the name box rather than by the snapshot's Name.
            if (previewSelectedItem.ID == -1)
            {
                previewViewMode = PresentationUtility.ControlState.edit;
            }
            else
            {
                var bl = checkUserData(this.txtEtdDistrict.Text);
                previewViewMode = bl ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }
        }

        /// <summary>
        /// ナビゲート後イベント
        /// </summary>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                return;
            }
            // An editable name box stays in edit mode only if the design-condition page's
            // combination-district box is editable too.
            if (!this.txtEtdDistrict.IsReadOnly)
            {
                // The design-condition page is looked up among the window manager's pages by type.
                var designCondition = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();
                var txt = designCondition.FindChild<TextBox>(Constant.txtCombinationDistrict);
                if (txt == null)
                {
                    return;
                }
                // Calling setTxtEnable(false) also focuses the name box and selects its text.
                if (!txt.IsReadOnly)
                {
                    setTxtEnable(false);
                    previewViewMode = PresentationUtility.ControlState.edit;
                }
            }
            else
            {
                // A read-only name box means a stored district is shown, so the mode follows
                // whether that name is in user data.
                var bl = checkUserData(this.txtEtdDistrict.Text);
                previewViewMode = bl ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }

            // 保存前状態の退避
            previewSelectedItem = BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.CopyInstance<EtdDistrict>(true);
        }

        /// <summary>
        /// 履歴から表示時
        /// </summary>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryResotored(sender, e);

            // Restoring runs only when the page navigated to is the design-condition page or the
            // district data page.
            if (WM.NavigatedPage.GetType() != typeof(DesignConditionPage) &&
                WM.NavigatedPage.GetType() != typeof(DistrictDataPage))
            {
                return;
            }

            // The combo list is rebuilt as the master districts, via CopyInstance, followed by the
            // current user districts, so registrations or deletions made elsewhere show up.
            var mdl = BM.MasterData.EtdDistricts.CopyInstance<List<EtdDistrict>>(true);
            mdl.AddRange(BM.UserData.EtdDistricts);
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource = new ObservableCollection<EtdDistrict>(mdl);

            // The snapshot becomes the selection again before its ID is checked against the
            // rebuilt list.
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = previewSelectedItem;
            // A snapshot ID no longer in the list (for example a user district deleted in the
            // meantime) becomes the -1 placeholder and the page falls back to edit mode.
            if (BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource.Where(x => x.ID == previewSelectedItem.ID).Count() == 0)
            {
                BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.ID = -1;
                previewViewMode = PresentationUtility.ControlState.edit;
            }
            setBtnEnable(previewViewMode);
            // Text boxes are writable only in edit mode: selectUser and selectMaster both pass
            // true (read-only).
            setTxtEnable(previewViewMode != PresentationUtility.ControlState.edit);

            // 戻ってきたとき、表示ﾃﾞｰﾀのBindを切る
            WM.IsViewPageDataContextChanged = false;
        }

        /// <summary>
        /// 地区データコンボボックス選択変更
        /// </summary>
        private void cmbEtdDistrict_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised while the window has the SupportLoading flag are ignored,
            // and so is the grid refresh at the end.
            if (WM.Status.HasFlag(WindowStatus.SupportLoading))
            {
                return;
            }
            if (!(sender is ComboBox cmb))
            {
                return;
            }

            // Values are loaded into the grid only when the window is Idle; in other states only
            // the grid is redrawn.
            if (WM.Status == WindowStatus.Idle)
            {
                if (!(cmb.SelectedItem is EtdDistrict cmbSelectedItem))
                {
                    return;
                }
                // Choosing the -1 placeholder loads nothing, so values being edited stay in the
                // grid.
                if (cmbSelectedItem.ID == -1)
                {
                    return;
                }

                logger.LogInformation(LogUtility.GetSelectionListLog(cmbSelectedItem.Name));

                // Master districts are shown at the room temperature already chosen in the combo.
                var temp = BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value;
                var bl = checkUserData(cmbSelectedItem.Name);
                if (bl)
                {
                    // User districts are read at the room temperature of their first stored row;
                    // tryAddUserData gives every row of a new user district the same room
                    // temperature.
                    temp = BM.PageData.DistrictData.ETDDc.EtdItemsSource.Where(x => x.DistrictID == cmbSelectedItem.ID).First().RoomTemp;
                }

                int itemsSourceIndex = 0;
                // Stored rows for this district and temperature are copied onto the grid's display
                // rows by position: the first match fills display row 0, the next row 1, and so
                // on, so both lists must share the same order.
                BM.PageData.DistrictData.ETDDc.EtdItemsSource.FindAll(x => x.DistrictID == cmbSelectedItem.ID && x.RoomTemp == temp).
                    ForEach(item => item.OverrideDifferentValueProperty(BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[itemsSourceIndex++]));

                setTxtEnable(true);

                // For a user district the room-temperature combo is set to the temperature its
                // rows were loaded with.
                if (bl)
                {
                    var selectedtemp = new GlassStructure.EnumValueNameDc<ETDRoomTempType>() { Value = temp };
                    BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp = selectedtemp;
                }
                setBtnEnable(bl ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);

                // Picking another district also moves the design-condition selection to an unsaved
                // placeholder that points at this district.
                setDesignDistrictPage();
            }
            // Forces the grid to redraw the display rows changed in place above.
            this.c1gridEtd.Invalidate();
        }

        /// <summary>
        /// 削除ボタン
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("'" + this.txtEtdDistrict.Text.ToString() + "' をユーザーデータから削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            logger.LogInformation(LogUtility.GetStartLog(""));

            // 編集が選択された状態にする
            EtdDistrict newSelectedItem = new EtdDistrict();
            // Selection becomes a placeholder copy of the current district with ID -1, so the name
            // box keeps the name that is deleted below.
            newSelectedItem = getNewSelectedItem();
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = null;
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = newSelectedItem;

            // ユーザーデータから削除
            var deleteEtdd = BM.UserData.EtdDistricts.Where(etd => etd.Name == this.txtEtdDistrict.Text).FirstOrDefault();
            // The district is found by the name-box text, which still holds the deleted district's
            // name.
            BM.UserData.EtdDistricts.Remove(deleteEtdd);
            // Remaining user districts are renumbered 1..n in list order; orders 1, 2, 3 with 2
            // removed become 1, 2.
            int count = 0;
            foreach (EtdDistrict etdDistrict in BM.UserData.EtdDistricts)
            {
                etdDistrict.ViewOrder = ++count;
            }
            // All stored ETD rows of the deleted district are removed with it before the user data
            // is saved.
            List<Model.Entity.Etd> remove = BM.UserData.Etds.Where(etd => etd.DistrictID == deleteEtdd.ID).ToList();
            foreach (Model.Entity.Etd item in remove)
            {
                BM.UserData.Etds.Remove(item);
            }
            BM.SaveUserData();

            // 画面表示の更新
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource.Remove(deleteEtdd);
            foreach (var item in remove)
            {
                BM.PageData.DistrictData.ETDDc.EtdItemsSource.Remove(item);
            }
            // After deletion the page is in edit mode, so the same values can be registered again
            // under a new name.
            setTxtEnable(false);
            setBtnEnable(PresentationUtility.ControlState.edit);

            this.c1gridEtd.Invalidate();

            logger.LogInformation(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// 編集ボタン
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("'" + this.txtEtdDistrict.Text.ToString() + "' を編集可能にします。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            //編集が選択された状態にする
            EtdDistrict newSelectedItem = new EtdDistrict();
            // Editing works on a placeholder copy with ID -1; the stored district is changed only
            // when the register button is pressed.
            newSelectedItem = getNewSelectedItem();
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = null;
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = newSelectedItem;

            setTxtEnable(false);
            setBtnEnable(PresentationUtility.ControlState.edit);
            // setDesignDistrictPage runs after the selection is replaced, so the design district's
            // EtdDistrictID is set to -1.
            setDesignDistrictPage();

            this.c1gridEtd.Invalidate();
            // Rows are made writable directly as well as through IsReadOnlyRow, which now returns
            // false because the name box was made writable.
            foreach (var item in this.c1gridEtd.Rows)
            {
                item.IsReadOnly = false;
            }

            // 表示ﾃﾞｰﾀのBindを切る
            WM.IsViewPageDataContextChanged = true;
        }

        /// <summary>
        /// 登録ボタン
        /// </summary>
        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // The sender is needed as a Button so focus can be moved off it after registering.
            if (!(sender is Button btn))
            {
                return;
            }

            #region Validation

            if (!canRegist())
            {
                return;
            }

            #endregion

            // Both the district and the grid rows go through CopyInstance before registering, and
            // the copies are what get stored and selected.
            var registDistrict = BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.CopyInstance<EtdDistrict>(true);
            var registItem = BM.PageData.DistrictData.ETDDc.EtdDcItemsSource.CopyInstance<List<EtdDc>>(true);

            // A user district with the typed name is overwritten; any other name is added as a new
            // user district (canRegist has already refused master names).
            var userItemsSource = BM.UserData.EtdDistricts.FindAll(x => x.Name == this.txtEtdDistrict.Text).FirstOrDefault();

            if (BM.UserData.EtdDistricts.Count > 0 && userItemsSource != null)
            {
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
            setTxtEnable(true);
            setBtnEnable(PresentationUtility.ControlState.selectUser);
            btn.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));

            // Selects the registered district in the combo by the ID tryUpdateUserData or
            // tryAddUserData gave it.
            cmbEtdDistrict.SelectedValue = registDistrict.ID;
        }

        /// <summary>
        /// 室温条件コンボボックス選択変更
        /// </summary>
        private void cmbRoomTemp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored unless the window is Idle, so programmatic changes during loading do not
            // reload the grid.
            if (WM.Status != WindowStatus.Idle)
            {
                return;
            }
            logger.LogInformation(LogUtility.GetSelectionListLog(this.txtEtdDistrict.Text));

            var temp = BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value;

            // For a user district in edit mode only the RoomTemp of every display row changes and
            // the typed values stay; a read-only user district is left alone (selectUser also
            // disables this combo).
            if (checkUserData(this.txtEtdDistrict.Text))
            {
                if (!this.txtEtdDistrict.IsReadOnly)
                {
                    // ユーザーデータの場合は処理継続
                    BM.PageData.DistrictData.ETDDc.EtdDcItemsSource.ForEach(x => x.RoomTemp = temp);
                }
            }
            else
            {
                // Any name not in user data, including a new name typed in edit mode, reloads the
                // grid from the stored rows of the first display row's district at the new
                // temperature, paired by position.
                int itemsSourceIndex = 0;
                BM.PageData.DistrictData.ETDDc.EtdItemsSource.FindAll(x => x.DistrictID == BM.PageData.DistrictData.ETDDc.EtdDcItemsSource.First().DistrictID && x.RoomTemp == temp).
                    ForEach(item => item.OverrideDifferentValueProperty(BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[itemsSourceIndex++]));
            }
            this.c1gridEtd.Invalidate();
        }

        #endregion

        #region Method - Button

        /// <summary>
        /// ユーザーデータ上書き処理
        /// </summary>
        /// <param name="userItemsSource">表示ユーザーデータ.</param>
        /// <param name="registDistrict">登録ユーザーデータ</param>
        /// <param name="registItem">登録ユーザーデータ(地区)</param>
        /// <returns></returns>
        private bool tryUpdateUserData(EtdDistrict userItemsSource, EtdDistrict registDistrict, List<EtdDc> registItem)
        {
            // Returns false without changing anything when the user declines the overwrite.
            if (MessageBox.Show("'" + this.txtEtdDistrict.Text.ToString() + "' は既に存在します。上書きしますか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return false;
            }
            logger.LogInformation(LogUtility.GetStartLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}", userItemsSource.ID, registDistrict.ID, registItem.Count));

            // ユーザーデータに登録
            BM.UserData.EtdDistricts.Where(etd => etd.ID == userItemsSource.ID).ToList().ForEach(replacetargetDistrict =>
            {
                // Only the note of the stored district is written here; its ID and view order are
                // copied onto registDistrict below.
                replacetargetDistrict.Note = this.txtNote.Text;
            });

            // Keeping the existing ID and view order means the overwrite leaves the district in
            // the same combo position.
            registDistrict.ID = userItemsSource.ID;
            registDistrict.ViewOrder = userItemsSource.ViewOrder;

            // Stored rows of the district are overwritten in their list order with display rows 0,
            // 1, 2…, each first given the district ID.
            int listIndex = 0;
            foreach (var targetItem in BM.UserData.Etds.Where(etd => etd.DistrictID == userItemsSource.ID).ToList()) 
            {
                registItem[listIndex].DistrictID = userItemsSource.ID;
                registItem[listIndex++].OverrideDifferentValueProperty(targetItem);
            }
            // Saved before the display lists are touched.
            BM.SaveUserData();

            // 画面表示の更新
            userItemsSource.OverrideDifferentValueProperty(registDistrict);
            // Display rows for the district at the currently selected room temperature get the
            // same values, again paired by position.
            listIndex = 0;
            foreach(var item in BM.PageData.DistrictData.ETDDc.EtdItemsSource.Where(etd => etd.DistrictID == userItemsSource.ID && etd.RoomTemp == BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value).ToList())
            {
                registItem[listIndex++].OverrideDifferentValueProperty(item);
            }
            // Selecting the registered copy makes the combo and bindings point at the updated
            // district.
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = registDistrict;

            logger.LogInformation(LogUtility.GetEndLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}", userItemsSource.ID, registDistrict.ID, registItem.Count));
            return true;
        }

        /// <summary>
        /// 新規登録処理
        /// </summary>
        /// <param name="registDistrict">登録ユーザーデータ</param>
        /// <param name="registItem">登録ユーザーデータ(地区)</param>
        /// <returns></returns>
        private bool tryAddUserData(EtdDistrict registDistrict, List<EtdDc> registItem)
        {
            if (MessageBox.Show("'" + this.txtEtdDistrict.Text.ToString() + "' をユーザーデータとして登録します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return false;
            }
            logger.LogInformation(LogUtility.GetStartLog("registDistrict.ID:{0} - registItem.Count:{1}", registDistrict.ID, registItem.Count));

            // 新規登録のＩＤをセット
            var newId = EtdDistrictBindData.NewID();

            // 新規登録の表示順をセット
            var newOrder = (BM.UserData.EtdDistricts.Count > 0) ? BM.UserData.EtdDistricts.Max(s => s.ViewOrder) + 1 : 1;

            // New districts get an ID from EtdDistrictBindData.NewID and a view order one above
            // the highest user order, or 1 when there are none; orders 1, 2, 5 give 6.
            registDistrict.ID = newId;
            registDistrict.ViewOrder = newOrder;
            registDistrict.Name = this.txtEtdDistrict.Text;

            // ユーザーデータに登録
            int i = 0;
            // One new stored row is built per display row, all at the selected room temperature;
            // every display row gets the new district ID.
            List<Model.Entity.Etd> registModelEtd = new List<Model.Entity.Etd>();
            foreach (EtdDc item in registItem)
            {
                item.DistrictID = newId;
                registModelEtd.Add(new Model.Entity.Etd());
                registModelEtd[i].RoomTemp = BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value;
                // Season, wall type and direction are parsed case-insensitively from the display
                // row's header strings; Enum.Parse throws ArgumentException when a string matches
                // no member.
                registModelEtd[i].Season = (SeasonType)Enum.Parse(typeof(SeasonType), item.HeddSeason, true);
                registModelEtd[i].WallType = (ETDWallType)Enum.Parse(typeof(ETDWallType), item.HeddType, true);
                registModelEtd[i].Direction = (Belnedex.CommonEntity.Building.DirectionTypes)Enum.Parse(typeof(Belnedex.CommonEntity.Building.DirectionTypes), item.HeddDirection, true);
                item.OverrideDifferentValueProperty(registModelEtd[i++]);
            }
            // User data is changed and saved before the display lists, which receive the same
            // district and row objects.
            BM.UserData.EtdDistricts.Add(registDistrict);
            BM.UserData.Etds.AddRange(registModelEtd);
            BM.SaveUserData();

            // 画面表示の更新
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource.Add(registDistrict);
            // Adding the rows to EtdItemsSource lets later combo selections load this district
            // without reloading user data.
            BM.PageData.DistrictData.ETDDc.EtdItemsSource.AddRange(registModelEtd);
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = registDistrict;

            logger.LogInformation(LogUtility.GetEndLog("registDistrict.ID:{0} - registItem.Count:{1}", registDistrict.ID, registItem.Count));
            return true;
        }
        #endregion

        #region Method

        /// <summary>
        /// 入力エリアの入出力制限を行います
        /// </summary>
        /// <param name="isReadOnly">true：入力不可</param>
        private void setTxtEnable(bool isReadOnly)
        {
            // false makes name and note writable; the name box also gets focus with its text
            // selected so a new name can be typed at once.
            this.txtEtdDistrict.IsReadOnly = isReadOnly;
            if (!isReadOnly)
            {
                this.txtEtdDistrict.Focus();
                this.txtEtdDistrict.SelectAll();
            }
            this.txtNote.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// ユーザーデータを検索します
        /// </summary>
        private bool checkUserData(string name = "")
        {
            // True only for a non-empty name that exactly equals the name of some user district;
            // an empty string is always false.
            if (name != "" && BM.UserData.EtdDistricts.FindAll(x => x.Name == name).FirstOrDefault() != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 各ボタンの入力可制御
        /// </summary>
        /// <param name="mode"></param>
        private void setBtnEnable(PresentationUtility.ControlState mode)
        {
            // edit: only register enabled; selectMaster: only edit; selectUser: edit and delete,
            // with the room-temperature combo disabled because a user district keeps its own
            // temperature.
            switch (mode)
            {
                case PresentationUtility.ControlState.edit:
                    this.btnDelete.IsEnabled = false;
                    this.btnEdit.IsEnabled = false;
                    this.btnRegist.IsEnabled = true;
                    this.cmbRoomTemp.IsEnabled = true;
                    break;
                case PresentationUtility.ControlState.selectMaster:
                    this.btnDelete.IsEnabled = false;
                    this.btnEdit.IsEnabled = true;
                    this.btnRegist.IsEnabled = false;
                    this.cmbRoomTemp.IsEnabled = true;
                    break;
                case PresentationUtility.ControlState.selectUser:
                    this.btnDelete.IsEnabled = true;
                    this.btnEdit.IsEnabled = true;
                    this.btnRegist.IsEnabled = false;
                    this.cmbRoomTemp.IsEnabled = false;
                    break;
                // Any other state leaves every control as it was.
                default:
                    break;
            }
        }

        /// <summary>
        /// 編集状態の選択アイテムを取得
        /// </summary>
        /// <returns>編集状態の選択アイテム</returns>
        private EtdDistrict getNewSelectedItem()
        {
            // The new entity receives the current selection's values through
            // OverrideDifferentValueProperty, so a selection must exist; ID -1 then marks it
            // unsaved.
            EtdDistrict newSelectedItem = new EtdDistrict();
            BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.OverrideDifferentValueProperty(newSelectedItem);
            newSelectedItem.ID = -1;
            return newSelectedItem;
        }

        /// <summary>
        /// 編集状態の選択アイテムを取得
        /// </summary>
        /// <returns>編集状態の選択アイテム</returns>
        private Model.Entity.DesignDistrict getNewDesignDistrictSelectedItem()
        {
            // Same placeholder pattern for the design-district selection, used by
            // setDesignDistrictPage.
            Model.Entity.DesignDistrict newSelectedItem = new Model.Entity.DesignDistrict();
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.OverrideDifferentValueProperty(newSelectedItem);
            newSelectedItem.ID = -1;
            return newSelectedItem;
        }

        #region Validation

        /// <summary>
        /// 入力チェック
        /// </summary>
        /// <returns>true:OK, false:NG</returns>
        private bool canRegist()
        {
            string msg = "";
            bool isRet = true;
            // A name used by master data cannot be registered, since master districts are never
            // overwritten.
            var cdt = new List<EtdDistrict>(BM.MasterData.EtdDistricts.FindAll(x => x.Name == this.txtEtdDistrict.Text));

            // Both checks always run, so a bad name can show two messages in a row before false is
            // returned.
            if (cdt.Count > 0)
            {
                msg = "'" + this.txtEtdDistrict.Text.ToString() + "' は初期供給データです。上書きできません。\r\n地区名を変更してください。";
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                logger.LogDebug(System.Reflection.MethodBase.GetCurrentMethod().Name + System.Environment.NewLine + msg);
                isRet = false;
            }
            // An empty name is refused.
            if (this.txtEtdDistrict.Text == "")
            {
                msg = "地区名を入力してください。";
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                isRet = false;
            }

            return isRet;
        }
        #endregion

        /// <summary>
        /// Points the design-condition district at the current ETD selection and puts the
        /// design-condition page into its own edit state.
        /// </summary>
        private void setDesignDistrictPage() 
        {
            if (!this.IsLoaded)
            {
                return;
            }
            if (WM.Status != WindowStatus.Idle)
            {
                return;
            }
            // Does nothing before the page is loaded, outside Idle, or when no design district is
            // selected.
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem == null)
            {
                return;
            }

            // A stored design district is replaced by a -1 placeholder copy, and DesignDistrict.ID
            // is set to -1 as well, so the changed combination must be registered again.
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID != -1)
            {
                Model.Entity.DesignDistrict newDesignDistrictSelectedItem = new Model.Entity.DesignDistrict();
                newDesignDistrictSelectedItem = getNewDesignDistrictSelectedItem();
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = newDesignDistrictSelectedItem;
                BM.PageData.DistrictData.DesignDistrict.ID = -1;
            }
            // Takes the ETD selection's current ID, which is -1 when called from the edit button.
            BM.PageData.DistrictData.DesignDistrict.EtdDistrictID = BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.ID;

            // On the design-condition page the combination-district box becomes writable, delete
            // is disabled and register is enabled; controls that FindChild does not find are
            // skipped.
            var designCondition = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();
            var txt = designCondition.FindChild<TextBox>(Constant.txtCombinationDistrict);
            if (txt != null)
            {
                txt.IsReadOnly = false;
            }
            var btnDelete = designCondition.FindChild<Button>(Constant.btnDelete);
            if (btnDelete != null)
            {
                btnDelete.IsEnabled = false;
            }
            var btnRegist = designCondition.FindChild<Button>(Constant.btnRegist);
            if (btnRegist != null)
            {
                btnRegist.IsEnabled = true;
            }
        }
        #endregion
    }
}

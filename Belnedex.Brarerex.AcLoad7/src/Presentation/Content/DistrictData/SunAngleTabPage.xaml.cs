/*
 * Backs a WPF tab that shows sun-angle values for the selected district in a FlexGrid, with a
 * district combo box, a name and note text box, and Delete, Edit and Register buttons. The tab
 * moves between three modes from PresentationUtility.ControlState: selectMaster, selectUser and
 * edit. An ID of -1 on the selected district marks a selection that is not tied to a stored
 * district, and edit mode goes with it. FileLoaded and the navigation hooks record the mode and a
 * copy of the selected district in two fields, and OnHistoryResotored uses them to rebuild the
 * district list and restore the mode. Register and Delete change BM.UserData, call
 * BM.SaveUserData, and then apply the same change to the bound page collections. Init must run
 * before use, because it builds the grid headers and attaches the load handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition;
using AlriDex.Common;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using static AlriDex.Common.LogUtility;
using AlriDex.WPF;
using AlriDex.WPF.C1;
using static AlriDex.WPF.WPFUtility;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    /// <summary>
    /// SunAngleTabPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SunAngleTabPage : ContentUserControl
    {
        /// <summary>
        /// Mode remembered across navigation. FileLoaded, OnUnNavigating and OnNavigating write it,
        /// and OnHistoryResotored reads it to set the buttons and the read-only state.
        /// </summary>
        private PresentationUtility.ControlState previewViewMode;
        /// <summary>
        /// Copy of the selected district, taken after idle, on file load and on navigation.
        /// OnHistoryResotored makes it the selected item again.
        /// </summary>
        private SunAngleDistrict previewSelectedItem;


        /// <summary>
        /// <see cref="SunAngleTabPage"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public SunAngleTabPage() : this(null)
        {
            // Outside design mode this constructor does nothing beyond the chained one.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }

        }

        /// <summary>
        /// The logger is named after the declaring type, found by reflection, so its name is
        /// "SunAngleTabPage".
        /// </summary>
        private AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name); //logger定義

        /// <summary>
        /// <see cref="SunAngleTabPage"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="appWindowManager">描画WindowManager</param>
        public SunAngleTabPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// イベント処理メソッドと画面コントロールを紐付けます。
        /// </summary>
        public override void Init()
        {
            // In the designer none of the runtime wiring below runs.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            base.Init();
            makeHeader();
            // Each handler is removed before it is added, so calling Init more than once still
            // leaves one subscription per event.
            WM.MainWindow.Loaded -= this.mainWindow_Loaded;
            WM.MainWindow.Loaded += this.mainWindow_Loaded;
            BM.OnFileLoaded -= this.FileLoaded;
            BM.OnFileLoaded += this.FileLoaded;
        }

        /// <summary>
        /// 描画アイテム情報を更新します。
        /// </summary>
        /// <param name="binder">描画アイテム情報binder</param>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        #region "イベント"

        /// <summary>
        /// ヘッダーを作成します。
        /// </summary>
        private void makeHeader()
        {
            // Column headers get four time-of-day captions. The row header gets two centred
            // columns, 60 wide, for season and type, with their titles in the top-left cells.
            this.c1gridSunAngle.RowHeaderSelectedBackground = null;

            GridPanel columnHeaders = this.c1gridSunAngle.ColumnHeaders;
            int row = 0;
            int col = 0;
            columnHeaders[row, col++] = "9時";
            columnHeaders[row, col++] = "12時";
            columnHeaders[row, col++] = "14時";
            columnHeaders[row, col++] = "16時";

            GridPanel rowHeaders = this.c1gridSunAngle.RowHeaders;
            rowHeaders.Columns.Clear();
            rowHeaders.Columns.Add(new Column());
            rowHeaders.Columns[0].Width = new GridLength(60);
            rowHeaders.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            rowHeaders.Columns.Add(new Column());
            rowHeaders.Columns[1].Width = new GridLength(60);
            rowHeaders.Columns[1].HorizontalAlignment = HorizontalAlignment.Center;

            this.c1gridSunAngle.TopLeftCells[0, 0] = "時期";
            this.c1gridSunAngle.TopLeftCells[0, 1] = "種類";

            // The read-only callback ignores its indices. The whole grid is read-only exactly when
            // the name text box is, so grid editing follows setTxtEnable.
            new C1FlexGridEx(this.c1gridSunAngle)
            {
                RowHeaderBinding =
                {
                    "HeddSeason",
                    "HeddType"
                },
                IsReadOnlyRow = (rowIndex, colIndex) =>
                {
                    if (this.txtSunAngleDistrict.IsReadOnly)
                    {
                        return true;
                    }
                    return false;
                }
            }.Initialize();
        }

        /// <summary>
        /// 画面の描画が終わったときの処理です。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントの引数。</param>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The snapshot is not taken during Loaded but on the next idle moment of the
            // dispatcher.
            ComponentDispatcher.ThreadIdle += this.OnLoadedIdle;
        }

        /// <summary>
        /// メインスレッドがIdleになったときの処理です。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントの引数。</param>
        private void OnLoadedIdle(object sender, EventArgs e)
        {
            // The handler detaches itself first, so each Loaded event leads to a single snapshot.
            ComponentDispatcher.ThreadIdle -= this.OnLoadedIdle;
            this.previewSelectedItem = ReflectionUtility.CopyInstance<SunAngleDistrict>(BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem, true);
        }

        /// <summary>
        /// データ読込時の処理です。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントの引数</param>
        private void FileLoaded(object sender, EventArgs e)
        {
            this.previewSelectedItem = ReflectionUtility.CopyInstance<SunAngleDistrict>(BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem, true);
            // An ID of -1 means the selection is detached. The name and note become editable, and
            // only Register is enabled.
            if (this.previewSelectedItem.ID == -1)
            {
                setTxtEnable(false);
                this.previewViewMode = PresentationUtility.ControlState.edit;
                setBtnEnable(PresentationUtility.ControlState.edit);
                return;
            }

            // Otherwise the text boxes are read-only. A user district with the same name gives
            // selectUser (Delete and Edit enabled), and any other name gives selectMaster (only
            // Edit enabled).
            setTxtEnable(true);
            var check = this.checkUserData(this.previewSelectedItem.Name);
            this.previewViewMode = check ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            setBtnEnable(check ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);
        }

        /// <summary>
        /// ウィンドウのナビゲート先を決める前の処理です。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントの引数。</param>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Only navigation that starts from a DistrictDataPage updates the remembered state;
            // other sources leave it unchanged.
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                return;
            }

            this.previewSelectedItem = ReflectionUtility.CopyInstance<SunAngleDistrict>(BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem, true);
            if (this.previewSelectedItem.ID == -1)
            {
                this.previewViewMode = PresentationUtility.ControlState.edit;
                return;
            }
            // Unlike FileLoaded, the user/master check here uses the name text box rather than the
            // snapshot's Name.
            var check = this.checkUserData(this.txtSunAngleDistrict.Text);
            this.previewViewMode = check ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
        }

        /// <summary>
        /// ウィンドウのナビゲート先を決めた後の処理です。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントの引数。</param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            if (e.OriginalSource.GetType() != typeof(DistrictDataPage))
            {
                return;
            }

            // When the name is editable, edit mode is re-applied only if the combination-district
            // text box on the first DesignConditionPage is editable too. If that text box is not
            // found, the method returns before refreshing the snapshot at the end.
            if (!this.txtSunAngleDistrict.IsReadOnly)
            {
                var txtTarget = this.WM.Pages.OfType<DesignConditionPage>().FirstOrDefault().FindChild<TextBox>(Constant.txtCombinationDistrict);
                if (txtTarget == null)
                {
                    return;
                }
                if (!txtTarget.IsReadOnly)
                {
                    setTxtEnable(false);
                    this.previewViewMode = PresentationUtility.ControlState.edit;
                }
            }
            else
            {
                // With a read-only name, the mode comes only from whether a user district has that
                // name.
                var check = this.checkUserData(this.txtSunAngleDistrict.Text);
                this.previewViewMode = check ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            }
            // The snapshot is taken after the mode has been decided.
            this.previewSelectedItem = ReflectionUtility.CopyInstance<SunAngleDistrict>(BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem, true);
        }

        /// <summary>
        /// 画面の履歴がリストアされた直後の処理です。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントの引数。</param>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            // The list is rebuilt only when the page navigated to is a DesignConditionPage or a
            // DistrictDataPage.
            base.OnHistoryResotored(sender, e);
            if (this.WM.NavigatedPage.GetType() != typeof(DesignConditionPage) &&
                this.WM.NavigatedPage.GetType() != typeof(DistrictDataPage))
            {
                return;
            }

            // The new list holds the copied master districts followed by the user districts, so
            // master entries always come first. It replaces the bound collection rather than
            // changing it in place.
            var hoge = ReflectionUtility.CopyInstance<List<SunAngleDistrict>>(BM.MasterData.SunAngleDistricts, true);
            hoge.AddRange(BM.UserData.SunAngleDistricts);
            var concatDistricts = new ObservableCollection<SunAngleDistrict>(hoge);

            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource = concatDistricts;
            // The snapshot object itself becomes the selected item. So setting ID to -1 below also
            // changes previewSelectedItem.
            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = this.previewSelectedItem;

            // If no district in the rebuilt list has the snapshot's ID, for example after its user
            // district was deleted, the selection is marked detached and edit mode is forced.
            if (BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource.Where(x => x.ID == this.previewSelectedItem.ID).Count() == 0)
            {
                BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem.ID = -1;
                this.previewViewMode = PresentationUtility.ControlState.edit;
            }

            // Buttons follow the mode, and only edit mode makes the text boxes editable. The
            // changed flag set by btnEdit_Click is cleared here.
            setBtnEnable(this.previewViewMode);
            setTxtEnable(this.previewViewMode != PresentationUtility.ControlState.edit);
            WM.IsViewPageDataContextChanged = false;
        }

        /// <summary>
        /// 選択リストの値が変更されたときのイベントです。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントの引数。</param>
        private void cmbSunAngleDistrict_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes are ignored while the window status has the Opening flag.
            if (this.WM.Status.HasFlag(WindowStatus.Opening))
            {
                return;
            }

            var box = (sender as ComboBox);
            if (box == null)
            {
                return;
            }

            // Values are only copied when the status is exactly Idle; in other states the grid is
            // only repainted.
            if (this.WM.Status == WindowStatus.Idle)
            {
                var cmbSelectedItem = box.SelectedItem as SunAngleDistrict;
                // A null selection or the detached placeholder (ID -1) leaves the grid and the
                // buttons as they are.
                if (cmbSelectedItem == null || cmbSelectedItem.ID == -1)
                {
                    return;
                }

                this.logger.LogInformation(GetSelectionListLog(cmbSelectedItem.Name));

                // Pairs by position: the n-th SunAngle whose DistrictID matches calls
                // OverrideDifferentValueProperty with the n-th grid row. For example, with three
                // matches, grid rows 0, 1 and 2 are used. Both lists must be in the same order.
                int index = 0;
                BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource.FindAll(x => x.DistrictID == cmbSelectedItem.ID).ForEach(item =>
                {
                    item.OverrideDifferentValueProperty(BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleDcItemsSource[index++]);
                });

                // A stored district has been chosen, so the name is locked, the buttons follow
                // user or master, and the design district is reset.
                this.setTxtEnable(true);
                var check = this.checkUserData(cmbSelectedItem.Name);
                this.setBtnEnable(check ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster);

                this.setDesignDistrictPage();
            }
            // Repainting runs on every change that passes the Opening check, so the read-only
            // callback and the cell values show the current state.
            this.c1gridSunAngle.Invalidate();
        }
        #endregion

        #region btn
        /// <summary>
        /// ボタン処理のコンテキストメニューが実行された際のイベントです。（削除）
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントの引数</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deletion needs the user to confirm it with the current name; No leaves everything as
            // it was.
            if (MessageBox.Show("'" + this.txtSunAngleDistrict.Text.ToString() + "' をユーザーデータから削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            this.logger.LogInformation(GetStartLog(""));

            // The selection is replaced by a detached copy (ID -1), passing through null first.
            var selectedDistrict = new SunAngleDistrict();
            selectedDistrict = this.getNewSelectedItem();
            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = null;
            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = selectedDistrict;

            // The user district is found by the name in the text box. The districts that remain
            // get ViewOrder values 1 to n in list order. For example, orders 1, 2, 3 with 2
            // deleted become 1, 2.
            var deleteSad = BM.UserData.SunAngleDistricts.Where(gss => gss.Name == this.txtSunAngleDistrict.Text).FirstOrDefault();
            BM.UserData.SunAngleDistricts.Remove(deleteSad);
            int index = 0;
            foreach (var item in BM.UserData.SunAngleDistricts)
            {
                item.ViewOrder = ++index;
            }
            // The sun-angle rows of the deleted district are collected into a list first, so
            // BM.UserData.SunAngles is not changed while it is being enumerated. The same objects
            // are then removed from the bound page list.
            var deleteSaLists = BM.UserData.SunAngles.Where(gss => gss.DistrictID == deleteSad.ID).ToList();
            foreach (var item in deleteSaLists)
            {
                BM.UserData.SunAngles.Remove(item);
            }
            // Saving happens after the user data has changed and before the bound lists are
            // updated.
            BM.SaveUserData();

            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource.Remove(deleteSad);
            foreach (var item in deleteSaLists)
            {
                BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource.Remove(item);
            }

            // After a delete the tab is in edit mode with the name editable, ready for a new
            // entry.
            setTxtEnable(false);
            this.setBtnEnable(PresentationUtility.ControlState.edit);
            this.c1gridSunAngle.Invalidate();

            this.logger.LogInformation(GetEndLog(""));
        }


        /// <summary>
        /// ボタン処理のコンテキストメニューが実行された際のイベントです。（編集）
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントの引数</param>
        private void btnEdit_Click(object sender, RoutedEventArgs e) {
            // Edit asks for confirmation, detaches the selection (ID -1), unlocks the name and
            // note, switches to edit mode and resets the design district.
            if (MessageBox.Show("'" + this.txtSunAngleDistrict.Text.ToString() + "' を編集可能にします。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            var selectedDistrict = new SunAngleDistrict();
            selectedDistrict = this.getNewSelectedItem();
            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = null;
            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = selectedDistrict;

            setTxtEnable(false);
            setBtnEnable(PresentationUtility.ControlState.edit);
            setDesignDistrictPage();

            this.c1gridSunAngle.Invalidate();
            // Marks the view data as changed; OnHistoryResotored clears this flag again.
            WM.IsViewPageDataContextChanged = true;
        }
        
        /// <summary>
        /// ボタン処理のコンテキストメニューが実行された際のイベントです。（登録）
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントの引数</param>
        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a Button because focus is moved from it after a successful
            // register.
            if ((sender as Button) == null)
            {
                return;
            }

            // canRegist rejects a name used by master data and an empty name.
            if (!this.canRegist())
            {
                return;
            }

            // Copies are taken of the selected district and the grid rows. A user district with
            // the same name means overwrite; otherwise a new user district is added.
            var regDistrict = ReflectionUtility.CopyInstance<SunAngleDistrict>(BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem, true);
            var regItems = ReflectionUtility.CopyInstance<List<SunAngleDc>>(BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleDcItemsSource, true);
            var userDistrict = BM.UserData.SunAngleDistricts.FindAll(x=> x.Name == this.txtSunAngleDistrict.Text).FirstOrDefault();

            bool isCompleted;
            if (BM.UserData.SunAngleDistricts.Count > 0 && userDistrict != null)
            {
                isCompleted = this.tryUpdateUserData(userDistrict, regDistrict, regItems);
            }
            else
            {
                isCompleted = this.tryAddUserData(regDistrict, regItems);
            }
            // If the user cancels in either dialog, the mode and the controls stay as they are.
            if (!isCompleted)
            {
                return;
            }
            // After success the tab is in selectUser mode, focus moves off the button, and the
            // combo box is set to the registered district's ID.
            this.setTxtEnable(true);
            this.setBtnEnable(PresentationUtility.ControlState.selectUser);
            Button btnTarget = sender as Button;
            btnTarget.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            cmbSunAngleDistrict.SelectedValue = regDistrict.ID;
        }

        /// <summary>
        /// ユーザーデータを更新します。
        /// </summary>
        /// <param name="userItemsSource"></param>
        /// <param name="registDistrict"></param>
        /// <param name="registItem"></param>
        private bool tryUpdateUserData(SunAngleDistrict userItemsSource, SunAngleDistrict registDistrict, List<SunAngleDc> registItem)
        {
            // Overwriting needs confirmation. The note from the text box is written onto every
            // user district with the matching ID.
            if (MessageBox.Show("'" + this.txtSunAngleDistrict.Text.ToString() + "' は既に存在します。上書きしますか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return false;
            }

            this.logger.LogInformation(AlriDex.Common.LogUtility.GetStartLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}", userItemsSource.ID, registDistrict.ID, registItem.Count));

            BM.UserData.SunAngleDistricts.Where(sad => sad.ID == userItemsSource.ID).ToList().ForEach(replacetargetDistrict =>
            {
                replacetargetDistrict.Note = this.txtNote.Text;
            });
            // The registered copy takes the existing ID and ViewOrder, so it replaces the entry
            // rather than getting a new place in the list.
            registDistrict.ID = userItemsSource.ID;
            registDistrict.ViewOrder = userItemsSource.ViewOrder;

            int listIndex = 0;
            // The n-th grid row is paired with the n-th stored SunAngle of that district and
            // stamped with its DistrictID. The grid needs at least as many rows as there are
            // stored entries.
            foreach (var item in BM.UserData.SunAngles.Where(sa => sa.DistrictID == userItemsSource.ID).ToList())
            {
                registItem[listIndex].DistrictID = userItemsSource.ID;
                registItem[listIndex++].OverrideDifferentValueProperty(item);
            }
            // User data is saved before the page's bound lists are updated.
            BM.SaveUserData();

            userItemsSource.OverrideDifferentValueProperty(registDistrict);
            // The same positional pairing is repeated for the page's SunAngleItemsSource, with the
            // index reset to 0.
            listIndex = 0;
            BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource.Where(sa => sa.DistrictID == userItemsSource.ID).ToList().ForEach(item =>
            {
                registItem[listIndex++].OverrideDifferentValueProperty(item);
            });

            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = registDistrict;
            this.logger.LogInformation(AlriDex.Common.LogUtility.GetEndLog("userItemsSource.ID:{0} - registDistrict.ID:{1} - registItem.Count:{2}", userItemsSource.ID, registDistrict.ID, registItem.Count));
            return true;
        }

        /// <summary>
        /// ユーザーデータを追加します。
        /// </summary>
        /// <param name="registDistrict"></param>
        /// <param name="registItem"></param>
        private bool tryAddUserData(SunAngleDistrict registDistrict, List<SunAngleDc> registItem)
        {
            // Adding needs confirmation; No returns false and nothing changes.
            if (MessageBox.Show("'" + this.txtSunAngleDistrict.Text.ToString() + "' をユーザーデータとして登録します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return false;
            }

            this.logger.LogInformation(AlriDex.Common.LogUtility.GetStartLog("registDistrict.ID:{0} - registItem.Count:{1}", registDistrict.ID, registItem.Count));
            var newId = SunAngleDistrictBindData.NewID();
            // The new ViewOrder is one more than the largest user ViewOrder, or 1 if there are no
            // user districts. For example, orders 1, 2, 4 give 5.
            var viewOrder = BM.UserData.SunAngleDistricts.Count > 0 ? BM.UserData.SunAngleDistricts.Max(s => s.ViewOrder) + 1 : 1;
            registDistrict.ID = newId;
            registDistrict.ViewOrder = viewOrder;
            registDistrict.Name = this.txtSunAngleDistrict.Text;

            int listIndex = 0;
            var addSaItems = new List<SunAngle>();
            // Each grid row gets the new district ID and a new SunAngle. The new SunAngle's Season
            // and AngleType are parsed without regard to case from the row's HeddSeason and
            // HeddType text, and the row is then applied to it.
            foreach (var item in registItem)
            {
                item.DistrictID = newId;
                addSaItems.Add(new SunAngle());
                addSaItems[listIndex].Season = (SeasonType)Enum.Parse(typeof(SeasonType), item.HeddSeason, true);
                addSaItems[listIndex].AngleType = (SunAngleType)Enum.Parse(typeof(SunAngleType), item.HeddType, true);
                item.OverrideDifferentValueProperty(addSaItems[listIndex++]);
            }

            // The district and its angles are added to user data and saved, then added to the
            // bound lists so the combo box and the grid can see them.
            BM.UserData.SunAngleDistricts.Add(registDistrict);
            BM.UserData.SunAngles.AddRange(addSaItems);
            BM.SaveUserData();

            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource.Add(registDistrict);
            BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource.AddRange(addSaItems);

            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = registDistrict;
            this.logger.LogInformation(AlriDex.Common.LogUtility.GetEndLog("registDistrict.ID:{0} - registItem.Count:{1}", registDistrict.ID, registItem.Count));
            return true;
        }
        #endregion

        /// <summary>
        /// テキストボックスのReadOnly情報を更新します。
        /// </summary>
        /// <param name="isReadOnly">ReadOnlyのフラグ</param>
        private void setTxtEnable(bool isReadOnly)
        {
            // The parameter is a read-only flag. Passing false makes the name and note editable,
            // and also focuses the name and selects all of its text.
            txtSunAngleDistrict.IsReadOnly = isReadOnly;
            if (!isReadOnly)
            {
                txtSunAngleDistrict.Focus();
                txtSunAngleDistrict.SelectAll();
            }

            this.txtNote.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// 選択リストの情報をユーザーデータの所持状態の確認を行います。
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>所持状態:true(ユーザーデータ），false(マスターデータ）</returns>
        private bool checkUserData(string name = "")
        {
            // Returns true only for a non-empty name that exactly matches a user district name
            // (case-sensitive ==). The default empty name always gives false.
            if (name != "" && BM.UserData.SunAngleDistricts.FindAll(x => x.Name == name).FirstOrDefault() != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ボタンのEnable情報を更新します。
        /// </summary>
        /// <param name="mode">画面モード</param>
        private void setBtnEnable(PresentationUtility.ControlState mode)
        {
            // Button table per mode: selectMaster allows Edit, edit allows Register, selectUser
            // allows Delete and Edit. Any other value leaves the buttons as they are.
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
            }
        }

        /// <summary>
        /// 選択リストを初期状態にします。
        /// </summary>
        /// <returns>選択リストの初期状態(地区名,太陽高度方位）</returns>
        private SunAngleDistrict getNewSelectedItem()
        {
            // The current selection, which must not be null, is applied onto a fresh district,
            // whose ID is then set to -1. This is the detached sentinel that the rest of the tab
            // tests for.
            var selectedDistrict = new SunAngleDistrict();
            BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem.OverrideDifferentValueProperty(selectedDistrict);
            selectedDistrict.ID = -1;
            return selectedDistrict;
        }

        /// <summary>
        /// 設計地区画面の選択リストを初期状態にします。
        /// </summary>
        /// <returns>選択リストの初期状態(地区名,太陽高度方位）</returns>
        private Model.Entity.DesignDistrict getNewDesignDistrictSelectedItem()
        {
            // Same pattern for the design-district selection, giving a detached copy with ID -1.
            var newItem = new Model.Entity.DesignDistrict();
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.OverrideDifferentValueProperty(newItem);
            newItem.ID = -1;
            return newItem;
        }
        /// <summary>
        /// データ登録できるかチェックします。
        /// </summary>
        /// <returns>
        /// true:データ登録可能
        /// false:データ登録不可
        /// </returns>
        private bool canRegist()
        {
            // The master-name check runs before the empty-name check, and only the master-name
            // failure is logged.
            string errorMessage = "";

            var testDesign = new List<SunAngleDistrict>(BM.MasterData.SunAngleDistricts.FindAll(x => x.Name == this.txtSunAngleDistrict.Text));
            if (testDesign.Count > 0)
            {
                errorMessage = "'" + this.txtSunAngleDistrict.Text.ToString() + "' は初期供給データです。上書きできません。\r\n地区名を変更してください。";
                MessageBox.Show(errorMessage, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.logger.LogDebug(System.Reflection.MethodBase.GetCurrentMethod().Name + System.Environment.NewLine + errorMessage);
                return false;
            }

            if (this.txtSunAngleDistrict.Text == "")
            {
                errorMessage = "地区名を入力してください。";
                MessageBox.Show(errorMessage, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 設計地区画面の設定を行います。
        /// </summary>
        private void setDesignDistrictPage()
        {
            // Does nothing unless the tab is loaded, the window is Idle, and a design district is
            // selected.
            if (!this.IsLoaded || this.WM.Status != WindowStatus.Idle || BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem == null)
            {
                return;
            }

            // A design selection bound to a stored design district is replaced by a detached copy,
            // and the working DesignDistrict's ID is set to -1.
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID != -1)
            {
                var nullDistrict = new Model.Entity.DesignDistrict();
                nullDistrict = getNewDesignDistrictSelectedItem();
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = nullDistrict;
                BM.PageData.DistrictData.DesignDistrict.ID = -1;
            }
            // The design district takes the current sun-angle district ID; after Edit this is -1.
            BM.PageData.DistrictData.DesignDistrict.SunAngleDistrictID = BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem.ID;

            var DesignConditionPage = this.WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();

            // On the first DesignConditionPage the combination-district name becomes editable,
            // Delete is disabled and Register is enabled. Controls that are not found are skipped.
            var txtDesignCombinationDistrict = DesignConditionPage.FindChild<TextBox>(Constant.txtCombinationDistrict);
            if (txtDesignCombinationDistrict != null)
            {
                txtDesignCombinationDistrict.IsReadOnly = false;
            }

            var btnDesignDelete = DesignConditionPage.FindChild<Button>(Constant.btnDelete);
            if (btnDesignDelete != null)
            {
                btnDesignDelete.IsEnabled = false;
            }

            var btnDesignRegist = DesignConditionPage.FindChild<Button>(Constant.btnRegist);
            if (btnDesignRegist != null)
            {
                btnDesignRegist.IsEnabled = true;
            }
        }
    }
}

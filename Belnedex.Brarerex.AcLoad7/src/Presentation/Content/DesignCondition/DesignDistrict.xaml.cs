/*
 * Code-behind for a WPF panel where the user picks a combination district. A combination district
 * is a named set of IDs that selects one district each for outdoor conditions, glass-surface solar
 * heat, sun angle, apparent sun angle, ETD and underground temperature. When a district is chosen,
 * the matching data is copied into the page's bound collections. The user can also register or
 * delete their own combinations in user data, which is saved through BM. Two fields carry state
 * between the navigation handlers: viewMode and a snapshot in selectedItem. OnUnNavigating and
 * OnNavigating record them, and OnHistoryResotored rebuilds the list and restores them.
 * setBtnEnable maps a ControlState to the enabled state of the delete and register buttons, and
 * setTxtEnable sets whether the name box is read-only. A district ID of -1 marks an entry that is
 * not saved in any list, and it always leads to edit mode.
 */
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Common;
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
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition
{
    /// <summary>
    /// DesignDistrict.xaml の相互作用ロジック
    /// </summary>
    public partial class DesignDistrict : ContentUserControl
    {
        #region メンバー変数

        /// <summary>
        /// ロガー
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// 表示モード 新規検索・読取り専用・編集
        /// </summary>
        private PresentationUtility.ControlState viewMode;

        /// <summary>
        /// 選択データ クリア用に一時的に使用
        /// </summary>
        private Model.Entity.DesignDistrict selectedItem;

        #endregion

        #region プロパティ
        #endregion

        #region メソッド

        /// <summary>
        /// デザイナー初期化用コンストラクタ
        /// </summary>
        public DesignDistrict()
            : this(null)
        {
            // The designer builds the XAML here, but Init returns at once in design mode, so only
            // InitializeComponent has an effect in the designer.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager">AppWindowManager</param>
        public DesignDistrict(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        /// <summary>
        /// 初期設定
        /// </summary>
        public override void Init()
        {
            // Keeps the designer from reaching BM data, which is not available at design time.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            base.Init();

            // 検索コンボボックス非表示
            this.searchCmb.Visibility = Visibility.Hidden;

            // Looks up the document's district ID among the user-data districts. A match means the
            // loaded combination is user-defined, so delete is enabled (selectUser). Otherwise
            // selectMaster disables both buttons.
            var userSource = new List<Model.Entity.DesignDistrict>(BM.UserData.DesignDistricts.FindAll(x => x.ID == BM.DocData.DesignDistrict.ID));
            var state = userSource.Count > 0 ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            setBtnEnable(state);

            // Removing the handler before adding it means repeated Init calls leave exactly one
            // subscription, so FileLoaded runs once per file load rather than once per Init.
            BM.OnFileLoaded -= FileLoaded;
            BM.OnFileLoaded += FileLoaded;

            // 組合せ地区データ数値更新
            this.txtCombinationDistrict.SourceUpdated -= TxtCombinationDistrict_SourceUpdated;
            // Same remove-then-add pattern, so the name-sync handler is attached only once.
            this.txtCombinationDistrict.SourceUpdated += TxtCombinationDistrict_SourceUpdated;
        }

        /// <summary>
        /// DataContextをセットする
        /// </summary>
        /// <param name="binder">BindManager</param>
        public override void SetDataContext(BindManager binder)
        {
            // Only forwards to the base class; this panel adds no binding setup of its own.
            base.SetDataContext(binder);
        }
        #endregion

        #region イベントハンドラ

        /// <summary>
        /// txtCombinationDistrictのSourceUpdatedイベントハンドラ
        /// 組合せ地区名定義
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">DataTransferEventArgs</param>
        private void TxtCombinationDistrict_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // The text box edits the name on the bound selected item, but the page's working
            // DesignDistrict is a separate copy (see the CopyInstance in the combo handler). This
            // line copies the edited name across so the working copy carries it too.
            this.BM.PageData.DistrictData.DesignDistrict.CombinationDistrictName = this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.CombinationDistrictName;
        }

        /// <summary>
        /// 平面図ファイル読込後処理関数
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">EventArgs 未使用</param>
        private void FileLoaded(object sender, EventArgs e)
        {
            // After a file loads, the working district's ID decides the mode. ID -1 means the
            // combination is not in the master or user lists, so the name box becomes editable and
            // only register is enabled.
            var dd = this.BM.PageData.DistrictData.DesignDistrict;

            if (dd.ID == -1)
            {
                // Passing false means the box is not read-only, so setTxtEnable also focuses it
                // and selects its text.
                setTxtEnable(false);
                this.viewMode = PresentationUtility.ControlState.edit;
                setBtnEnable(PresentationUtility.ControlState.edit);
            }
            else
            {
                this.setTxtEnable(true);
                // A saved district makes the box read-only. Its mode is selectUser if the name
                // exists in user data and selectMaster otherwise, and it is stored in viewMode for
                // later restoration.
                var userDistricts = checkUserData(dd.CombinationDistrictName);
                var state = userDistricts ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
                this.viewMode = state;
                setBtnEnable(state);
            }

            // 新規検索クリア用に保持
            selectedItem = ReflectionUtility.CopyInstance(this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem);
        }

        /// <summary>
        /// タブページから離れる時の処理
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">AppWindowManagerEventArgs 参照数は離れる前のページ数、遷移先は未来キャッシュの数</param>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Navigation raised by any page other than DesignConditionPage is ignored, so the
            // snapshot only reflects this page's state.
            if (e.OriginalSource.GetType() != typeof(DesignConditionPage))
            {
                return;
            }

            // 戻るとき状態を保持
            selectedItem = ReflectionUtility.CopyInstance(this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem);
            // An unsaved selection (ID -1) is recorded as edit, and the name lookup is skipped.
            // The buttons are not touched here; OnHistoryResotored applies viewMode later.
            if (selectedItem.ID == -1)
            {
                this.viewMode = PresentationUtility.ControlState.edit;
                return;
            }

            // The lookup uses the text box contents, not the snapshot's name, so a name typed but
            // not yet registered counts as not in user data.
            var userDistricts = checkUserData(txtCombinationDistrict.Text);
            var state = userDistricts ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
            this.viewMode = state;
        }

        /// <summary>
        /// タブページに遷移する時の処理
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">AppWindowManagerEventArgs 参照数は離れる前のページ数、遷移先は未来キャッシュの数</param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            if (e.OriginalSource.GetType() != typeof(DesignConditionPage))
            {
                return;
            }

            // The box's read-only flag serves as the record of the current mode: an editable box
            // means the user is composing a new combination.
            if (!this.txtCombinationDistrict.IsReadOnly)
            {
                this.viewMode = PresentationUtility.ControlState.edit;
                setBtnEnable(PresentationUtility.ControlState.edit);
            }
            else
            {
                var userDistricts = this.checkUserData(this.txtCombinationDistrict.Text);
                var state = userDistricts ? PresentationUtility.ControlState.selectUser : PresentationUtility.ControlState.selectMaster;
                this.viewMode = state;
                this.setBtnEnable(state);
            }

            // 新規検索クリア用に保持
            selectedItem = ReflectionUtility.CopyInstance(this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem);
        }

        /// <summary>
        /// 新規検索、戻る、進むの3つを行っていた場合の復元処理
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">AppWindowManagerEventArgs 参照数は離れる前のページ数、遷移先は未来キャッシュの数</param>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            // The base restoration runs first, so the district list rebuilt below replaces
            // whatever the base left in place.
            base.OnHistoryResotored(sender, e);

            // 前回参照し編集中のページでなければ処理しない
            if (this.WM.NavigatedPage.GetType() != typeof(DesignConditionPage)
                && this.WM.NavigatedPage.GetType() != typeof(DistrictData.DistrictDataPage))
            {
                // Restoration applies only when the page navigated to is one of the two pages that
                // show district data.
                return;
            }

            // クリアされていたら戻す
            var cloneSource = ReflectionUtility.CopyInstance(this.BM.MasterData.DesignDistricts);
            // Rebuilds the combo source from the CopyInstance of the master list with the user
            // districts appended. This undoes any clearing or deletion done to the bound list. The
            // appended user entries are the same objects held in user data, which btnDelete_Click
            // relies on when it removes by reference.
            cloneSource.AddRange(this.BM.UserData.DesignDistricts);
            this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictItemsSource = new ObservableCollection<Model.Entity.DesignDistrict>(cloneSource);
            // Puts back the snapshot taken during the last navigation or file load.
            this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = selectedItem;
            // If no entry in the rebuilt list has the snapshot's ID (for example a user district
            // deleted meanwhile, or -1), the selection is marked unsaved and the panel is forced
            // into edit mode.
            if (this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictItemsSource.Where(x => x.ID == selectedItem.ID).Count() == 0)
            {
                this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID = -1;
                viewMode = PresentationUtility.ControlState.edit;
            }

            this.setBtnEnable(viewMode);
            // Edit mode gives an editable box; any other mode makes it read-only.
            this.setTxtEnable(viewMode == PresentationUtility.ControlState.edit ? false : true);
            // Clears the window manager's flag once the panel has rebuilt its own data context.
            this.WM.IsViewPageDataContextChanged = false;
        }

        /// <summary>
        /// 選択可能な場合組合せ地区を変更しバインディングしたデータを参照しデータにセットする
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">SelectionChangedEventArgs 未使用</param>
        private void cmbCombinationDistrict_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler may be attached to controls other than a ComboBox; in that case it does
            // nothing.
            ComboBox cmbCombinationDistrict = sender as ComboBox;

            if (cmbCombinationDistrict == null)
            {
                return;
            }

            // Selection only feeds data into the page while the window is in AddDocFile status; in
            // any other status, changing the combo has no effect.
            if (this.WM.Status == WindowStatus.AddDocFile)
            {
                // 選択したDesignDistrictを取得する
                var itemsSourceIndex = 0;
                // The -1 placeholder produced after a clear or delete is skipped, so choosing it
                // leaves the current data unchanged.
                if ((cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict) == null ||
                    (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).ID == -1)
                {
                    return;
                }

                this.logger.LogInformation(LogUtility.GetSelectionListLog((cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).CombinationDistrictName));
                // A saved district was chosen, so the name box becomes read-only.
                setTxtEnable(true);

                // Passing the name lets setBtnEnable switch to selectUser when the name exists in
                // user data. A master entry leaves both buttons disabled.
                setBtnEnable(PresentationUtility.ControlState.selectMaster, (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).CombinationDistrictName);

                // 組合せ地区データ
                this.BM.PageData.DistrictData.DesignDistrict = ReflectionUtility.CopyInstance(cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict);

                // 屋外条件
                this.BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource
                       .Where(oc => oc.ID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).OutdoorConditionID).ToList().ForEach(item =>
                       {
                           // Each of the six sections below follows the same pattern. First, the
                           // section's district entry with the referenced ID becomes its selected
                           // item; if several match, the last one wins, and if none match, the
                           // selection is unchanged. Then the section's display rows are
                           // overwritten with the rows for that ID.
                           this.BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = ReflectionUtility.CopyInstance(item);
                       });

                // The index restarts at zero for every section because rows are copied by
                // position: three matching rows overwrite display rows 0, 1 and 2. The display
                // collection must hold at least as many rows as there are matches.
                itemsSourceIndex = 0;
                this.BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList
                    .FindAll(x => x.ID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).OutdoorConditionID).ForEach(item =>
                    {
                        // Copies property values from the matched source row onto the existing
                        // display row in place, so any bindings to those rows stay attached.
                        ReflectionUtility.OverrideDifferentValueProperty(item, this.BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource[itemsSourceIndex++]);
                    });

                itemsSourceIndex = 0;
                // Hourly rows are copied into fresh objects instead of existing display rows.
                // GetOutdoorConditionByTimeDc then builds a new display collection, so its size
                // follows the number of matches.
                var SelectOutdoorConditionByTime = new List<OutdoorConditionByTime>();
                this.BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList
                    .FindAll(x => x.ID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).OutdoorConditionID).ForEach(item =>
                    {
                        SelectOutdoorConditionByTime.Add(new OutdoorConditionByTime());
                        ReflectionUtility.OverrideDifferentValueProperty(item, SelectOutdoorConditionByTime[itemsSourceIndex++]);
                    });
                // Replaces the hourly display collection as a whole, unlike the other sections,
                // which update their rows in place.
                this.BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource = this.BM.PageData.DistrictData.OutdoorConditionDc.GetOutdoorConditionByTimeDc(SelectOutdoorConditionByTime);

                // ガラス面標準日射熱取得 IG
                this.BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictItemsSource
                    .Where(gs => gs.ID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).GlassSurfaceSolarHeatDistrictID).ToList().ForEach(item =>
                    {
                        // Glass-surface solar heat: selects the district entry by ID.
                        this.BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = ReflectionUtility.CopyInstance(item);
                    });
                itemsSourceIndex = 0;
                this.BM.PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatItemsSource
                    .FindAll(x => x.DistrictID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).GlassSurfaceSolarHeatDistrictID).ForEach(item =>
                    {
                        // Rows are matched on DistrictID, not ID, and are copied by position into
                        // the glass display rows.
                        ReflectionUtility.OverrideDifferentValueProperty(item, this.BM.PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource[itemsSourceIndex++]);
                    });

                // 太陽高度、太陽方位
                this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource
                    .Where(sa => sa.ID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).SunAngleDistrictID).ToList().ForEach(item =>
                    {
                        // Sun angle district selection, same pattern as the glass section.
                        this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = ReflectionUtility.CopyInstance(item);
                    });
                itemsSourceIndex = 0;
                this.BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource
                    .FindAll(x => x.DistrictID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).SunAngleDistrictID).ForEach(item =>
                    {
                        // Sun altitude and azimuth rows are matched on DistrictID and copied by
                        // position.
                        ReflectionUtility.OverrideDifferentValueProperty(item, this.BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleDcItemsSource[itemsSourceIndex++]);
                    });

                // 見掛けの太陽高度と方位角
                this.BM.PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictItemsSource
                    .Where(sa => sa.ID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).ApparentSunAngleDistrictID).ToList().ForEach(item =>
                    {
                        // Apparent sun angle district selection.
                        this.BM.PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictSelectedItem = ReflectionUtility.CopyInstance(item);
                    });
                itemsSourceIndex = 0;
                this.BM.PageData.DistrictData.ApparentSunAngleDirectionDc.ApparentSunAngleItemsSource
                    .FindAll(x => x.DistrictID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).ApparentSunAngleDistrictID).ForEach(item =>
                    {
                        // Apparent sun angle rows are matched on DistrictID and copied by
                        // position.
                        ReflectionUtility.OverrideDifferentValueProperty(item, this.BM.PageData.DistrictData.ApparentSunAngleDirectionDc.ApparentSunAngleDcItemsSource[itemsSourceIndex++]);
                    });

                // 実効温度差
                this.BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource
                    .Where(sa => sa.ID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).EtdDistrictID).ToList().ForEach(item =>
                    {
                        // ETD district selection.
                        this.BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = ReflectionUtility.CopyInstance(item);
                    });
                itemsSourceIndex = 0;
                this.BM.PageData.DistrictData.ETDDc.EtdItemsSource
                    .FindAll(x => x.DistrictID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).EtdDistrictID
                    && x.RoomTemp == this.BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value).ForEach(item =>
                    {
                        // ETD rows are also filtered by the selected room temperature (see the
                        // condition above), so only that temperature's rows fill the display.
                        ReflectionUtility.OverrideDifferentValueProperty(item, this.BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[itemsSourceIndex++]);
                    });

                // 暖房設計用地中温度
                this.BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource
                    .Where(sa => sa.ID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).UndergroundTempID).ToList().ForEach(item =>
                    {
                        // Underground temperature selection by ID.
                        this.BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = ReflectionUtility.CopyInstance(item);
                    });
                itemsSourceIndex = 0;
                this.BM.PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource
                    .FindAll(x => x.ID == (cmbCombinationDistrict.SelectedItem as Model.Entity.DesignDistrict).UndergroundTempID).ForEach(item =>
                    {
                        // Underground temperature rows are matched on ID, not DistrictID, and
                        // copied by position.
                        ReflectionUtility.OverrideDifferentValueProperty(item, this.BM.PageData.DistrictData.UndergroundTempDc.UndergroundTempDcItemsSource[itemsSourceIndex++]);
                    });
            }
        }

        /// <summary>
        /// ユーザーデータから組合せ地区データを削除する
        /// </summary>
        /// <param name="sender"> object型</param>
        /// <param name="e">RoutedEventArgs 未使用</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Nothing changes unless the user confirms with Yes.
            if (MessageBox.Show($"'{this.txtCombinationDistrict.Text}' をユーザーデータから削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                this.logger.LogInformation(LogUtility.GetStartLog(""));
                Model.Entity.DesignDistrict selectedItem = new Model.Entity.DesignDistrict();
                // The replacement selection keeps the current values but has ID -1, so every mode
                // check treats it as unsaved.
                selectedItem = getNewSelectedItem();

                // 恐らくバインディング先が変わらないから値更新が効かないので空で更新して再度セットしている
                this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;
                this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = selectedItem;

                // 組合せ地区テーブル更新
                var district = BM.UserData.DesignDistricts.Where(dd => dd.CombinationDistrictName == txtCombinationDistrict.Text).FirstOrDefault();
                // Removes the first user district whose name equals the box text, saves user data,
                // then removes the same object from the combo list.
                BM.UserData.DesignDistricts.Remove(district);
                BM.SaveUserData();
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictItemsSource.Remove(district);
                // After a delete the name box becomes editable and only register is enabled, so
                // the combination can be registered again under a new name.
                setTxtEnable(false);
                setBtnEnable(PresentationUtility.ControlState.edit);
                this.logger.LogInformation(LogUtility.GetEndLog(""));
            }
        }

        /// <summary>
        /// ユーザーデータに組合せ地区データを登録する 
        /// </summary>
        /// <param name="sender">object型</param>
        /// <param name="e">RoutedEventArgs 未使用</param>
        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // Only a Button click proceeds.
            if (!(sender is Button))
            {
                return;
            }

            // Any failed check has already shown its message, so this returns silently.
            if (!canRegist())
            {
                return;
            }

            // 一時変数に参照先のDesignDistrictをコピー
            Model.Entity.DesignDistrict registDistrict = ReflectionUtility.CopyInstance(this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem);

            // Builds the entry from a copy of the current selection. The name comes from the box,
            // and each section ID comes from that section's current selection.
            registDistrict.CombinationDistrictName = txtCombinationDistrict.Text;
            registDistrict.OutdoorConditionID = this.BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.ID;
            registDistrict.GlassSurfaceSolarHeatDistrictID = this.BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem.ID;
            registDistrict.SunAngleDistrictID = this.BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem.ID;
            registDistrict.ApparentSunAngleDistrictID = this.BM.PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictSelectedItem.ID;
            registDistrict.EtdDistrictID = this.BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.ID;
            registDistrict.UndergroundTempID = this.BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.ID;

            // The name decides the path: a user district with the same name is overwritten after
            // confirmation; otherwise a new entry is added with a fresh ID.
            var district = this.BM.UserData.DesignDistricts.FindAll(x => x.CombinationDistrictName == txtCombinationDistrict.Text).FirstOrDefault();
            if (this.BM.UserData.DesignDistricts.Count > 0 && district != null)
            {
                // A false result means the user cancelled, and nothing has been saved.
                if (!tryUpdateUserData(district, registDistrict))
                {
                    return;
                }
            }
            else
            {
                if (!tryAddUserData(registDistrict))
                {
                    return;
                }
            }

            // After saving, the entry is a user district, so the box becomes read-only and only
            // delete is enabled.
            setTxtEnable(true);
            setBtnEnable(PresentationUtility.ControlState.selectUser);
            // Moves focus to the building-angle box on DesignConditionPage if that page and box
            // are found.
            var textbox = WPFUtility.FindChild<TextBox>(WM.Pages.OfType<DesignConditionPage>().FirstOrDefault(), Constant.txtBuildingAngle);
            if (textbox != null)
            {
                textbox.Focus();
                textbox.SelectAll();
            }

            // Selects the saved entry in the combo by its ID. This is the fresh ID after an add,
            // or the stored ID after an update (see tryUpdateUserData).
            cmbCombinationDistrict.SelectedValue = registDistrict.ID;
        }

        /// <summary>
        /// ユーザーデータの組合せ地区を更新する
        /// </summary>
        /// <param name="userItemsSource">userItemsSource</param>
        /// <param name="registDistrict">registDistrict</param>
        /// <returns>bool型</returns>
        private bool tryUpdateUserData(Model.Entity.DesignDistrict userItemsSource, Model.Entity.DesignDistrict registDistrict)
        {
            // Answering No returns false, so the caller stops without saving.
            if (MessageBox.Show($"'{txtCombinationDistrict.Text}' は既に存在します。上書きしますか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return false;
            }

            this.logger.LogInformation(LogUtility.GetStartLog(""));

            // ユーザーデータ更新
            this.BM.UserData.DesignDistricts.Where(dd => dd.ID == userItemsSource.ID).ToList().ForEach(replacetargetDistrict =>
            {
                // IDは変更不可
                replacetargetDistrict.OutdoorConditionID = registDistrict.OutdoorConditionID;
                // Only the six section IDs are replaced. The name already matches, and ID and
                // ViewOrder stay as stored.
                replacetargetDistrict.GlassSurfaceSolarHeatDistrictID = registDistrict.GlassSurfaceSolarHeatDistrictID;
                replacetargetDistrict.SunAngleDistrictID = registDistrict.SunAngleDistrictID;
                replacetargetDistrict.ApparentSunAngleDistrictID = registDistrict.ApparentSunAngleDistrictID;
                replacetargetDistrict.EtdDistrictID = registDistrict.EtdDistrictID;
                replacetargetDistrict.UndergroundTempID = registDistrict.UndergroundTempID;
            });

            // Saves user data after the in-place update, before any display state changes.
            BM.SaveUserData();
            // userItemsSource is the object from the user list and was updated just above. Copying
            // its differing values onto registDistrict gives registDistrict the stored ID and
            // ViewOrder, which btnRegist_Click then uses to select the combo entry.
            ReflectionUtility.OverrideDifferentValueProperty(userItemsSource, registDistrict);

            // Binds the panel to the updated entry so the display matches what was saved.
            this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = registDistrict;

            this.logger.LogInformation(LogUtility.GetEndLog(""));
            return true;
        }

        /// <summary>
        /// ユーザーデータに組合せ地区を登録する
        /// </summary>
        /// <param name="registDistrict">registDistrict</param>
        /// <returns>bool型</returns>
        private bool tryAddUserData(Model.Entity.DesignDistrict registDistrict)
        {
            // Answering No returns false, so nothing is added.
            if (MessageBox.Show($"'{txtCombinationDistrict.Text}' をユーザーデータとして登録します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return false;
            }
            this.logger.LogInformation(LogUtility.GetStartLog(""));

            // 各組合せ地区名称、各データIDを取得して組合せ地区データに格納しDBに登録する
            var newid = Presentation.Content.DistrictData.DesignDistrictBindData.NewID();
            // The new entry is placed after all existing user districts: view orders 1, 2 and 5
            // give 6, and an empty user list gives 1.
            var viewOrder = this.BM.UserData.DesignDistricts.Count > 0 ? this.BM.UserData.DesignDistricts.Max(s => s.ViewOrder) + 1 : 1;
            registDistrict.ID = newid;
            registDistrict.ViewOrder = viewOrder;
            registDistrict.CombinationDistrictName = txtCombinationDistrict.Text;
            // The entry is added to user data first, saved, and only then shown in the combo list
            // and selected.
            BM.UserData.DesignDistricts.Add(registDistrict);

            BM.SaveUserData();
            this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictItemsSource.Add(registDistrict);
            this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = registDistrict;

            this.logger.LogInformation(LogUtility.GetEndLog(""));
            return true;
        }

        /// <summary>
        /// ユーザーデータで検索後編集でき、編集後検索した場合にテキストを消すメソッド
        /// </summary>
        /// <param name="isReadOnly"> テキストボックスReadOnly(設計地区新規)状態かを設定する</param>
        private void setTxtEnable(bool isReadOnly)
        {
            // A box that is not read-only is focused with its text selected, so the user can type
            // a new name immediately.
            this.txtCombinationDistrict.IsReadOnly = isReadOnly;
            if (!isReadOnly)
            {
                this.txtCombinationDistrict.Focus();
                this.txtCombinationDistrict.SelectAll();
            }
        }

        /// <summary>
        /// ボタンの状態を変更するメソッド
        /// ユーザーデータに同じ組合せ地区が登録されているか
        /// 同じ地区がなければ組合せ地区名が同じかを条件にボタンの活性状態を変更する
        /// </summary>
        /// <param name="enableMode"> 編集状態を設定する</param>
        /// <param name="name"> 組合せ地区名を設定する</param>
        private void setBtnEnable(PresentationUtility.ControlState enableMode, string name = "")
        {
            // A non-empty name that exists in user data overrides the requested mode with
            // selectUser. An empty name skips the lookup.
            var tmpEnableMode = enableMode;
            if (name != "" && this.BM.UserData.DesignDistricts.FindAll(x => x.CombinationDistrictName == name).FirstOrDefault() != null)
            {
                tmpEnableMode = PresentationUtility.ControlState.selectUser;
            }

            switch (tmpEnableMode)
            {
                // selectMaster disables both buttons, edit enables only register, and selectUser
                // enables only delete. Any other state leaves the buttons as they are.
                case PresentationUtility.ControlState.selectMaster:
                    this.btnDelete.IsEnabled = false;
                    this.btnRegist.IsEnabled = false;
                    break;
                case PresentationUtility.ControlState.edit:
                    this.btnDelete.IsEnabled = false;
                    this.btnRegist.IsEnabled = true;
                    break;
                case PresentationUtility.ControlState.selectUser:
                    this.btnDelete.IsEnabled = true;
                    this.btnRegist.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ユーザーデータに選択したIDをもつデータがあるかを調べる
        /// </summary>
        /// <param name="name"> 組合せ地区名</param>
        private bool checkUserData(string name = "")
        {
            // Same lookup as in setBtnEnable. An empty name always returns false without
            // searching.
            if (name != "" && this.BM.UserData.DesignDistricts.FindAll(x => x.CombinationDistrictName == name).FirstOrDefault() != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// クリア後に使用する地区データを生成する
        /// </summary>
        /// <returns>Model DesignDistrict 選択されている地区コードの地区データ</returns>
        private Model.Entity.DesignDistrict getNewSelectedItem()
        {
            Model.Entity.DesignDistrict dd = new Model.Entity.DesignDistrict();
            // Copies the current selection's differing values onto a new entity, leaving the bound
            // selection itself untouched.
            ReflectionUtility.OverrideDifferentValueProperty(this.BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem, dd);
            // The -1 ID marks the result as unsaved, which the navigation and restore handlers
            // treat as edit mode.
            dd.ID = -1;
            return dd;
        }

        /// <summary>
        /// 組合せ地区データを登録可能か判定する
        /// </summary>
        private bool canRegist()
        {
            // The checks run in order, and the first failure shows its message and returns false.
            var msg = string.Empty;

            // 1.テキストボックスが入力されていること
            if (this.txtCombinationDistrict.Text == string.Empty)
            {
                // An empty name is rejected before the other checks run.
                msg = "地名を入力してください。";
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            // 2.各地区データがユーザーデータ登録済みであること
            List<string> notUserData = new List<string>();
            // Looks on DistrictDataPage for each section's name box. An editable box means that
            // section's data has not been registered as user data; a read-only box marks a saved
            // selection. If the page or a box is not found, that section passes.
            var tabPage = WM.Pages.OfType<DistrictData.DistrictDataPage>().FirstOrDefault();

            var txtOutdoorCondition = WPFUtility.FindChild<TextBox>(tabPage, Constant.txtOutdoorCondition);
            if (txtOutdoorCondition != null && !txtOutdoorCondition.IsReadOnly)
            {
                // Each entry starts with CRLF, so the message lists one section per line after the
                // heading.
                notUserData.Add($"\r\n【設計用屋外条件】: '{txtOutdoorCondition.Text}'");
            }

            var txtGlassSurfaceSolarHeatDistrict = WPFUtility.FindChild<TextBox>(tabPage, Constant.txtGlassSurfaceSolarHeatDistrict);
            if (txtGlassSurfaceSolarHeatDistrict != null && !txtGlassSurfaceSolarHeatDistrict.IsReadOnly)
            {
                notUserData.Add($"\r\n【ガラス面標準日射熱取得 IG】: '{txtGlassSurfaceSolarHeatDistrict.Text}'");
            }

            var txtSunAngleDistrict = WPFUtility.FindChild<TextBox>(tabPage, Constant.txtSunAngleDistrict);
            if (txtSunAngleDistrict != null && !txtSunAngleDistrict.IsReadOnly)
            {
                notUserData.Add($"\r\n【太陽高度、太陽方位】: '{txtSunAngleDistrict.Text}'");
            }

            var txtApparentSunAngleDistrict = WPFUtility.FindChild<TextBox>(tabPage, Constant.txtApparentSunAngleDistrict);
            if (txtApparentSunAngleDistrict != null && !txtApparentSunAngleDistrict.IsReadOnly)
            {
                notUserData.Add($"\r\n【見掛けの太陽高度と方位角】: '{txtApparentSunAngleDistrict.Text}'");
            }

            var txtEtdDistrict = WPFUtility.FindChild<TextBox>(tabPage, Constant.txtEtdDistrict);
            if (txtEtdDistrict != null && !txtEtdDistrict.IsReadOnly)
            {
                notUserData.Add($"\r\n【実効温度差ETD】: '{txtEtdDistrict.Text}'");
            }

            var txtUndergroundTempDistrict = WPFUtility.FindChild<TextBox>(tabPage, Constant.txtUndergroundTempDistrict);
            if (txtUndergroundTempDistrict != null && !txtUndergroundTempDistrict.IsReadOnly)
            {
                notUserData.Add($"\r\n【暖房設計用地中温度】: '{txtUndergroundTempDistrict.Text}'");
            }

            // Every unregistered section is reported together in one message, not just the first.
            if (notUserData.Count > 0)
            {
                msg = "次の地区データを先にユーザーデータ登録してください。\r\n";
                foreach (var item in notUserData)
                {
                    msg += item;
                }

                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.logger.LogDebug(System.Reflection.MethodBase.GetCurrentMethod().Name + Environment.NewLine + msg);
                return false;
            }

            // 3.初期供給地区名への同名登録は禁止
            if (this.BM.MasterData.DesignDistricts.Where(d => d.CombinationDistrictName == txtCombinationDistrict.Text).FirstOrDefault() != null)
            {
                // A name matching a master district is rejected so that master data can never be
                // overwritten.
                msg = $"'{txtCombinationDistrict.Text}' は初期供給データです。上書きできません。\r\n組合せ地区名を変更してください。";
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.logger.LogDebug(System.Reflection.MethodBase.GetCurrentMethod().Name + Environment.NewLine + msg);
                return false;
            }

            // Reached only after all three checks pass.
            return true;
        }

        #endregion
    }
}

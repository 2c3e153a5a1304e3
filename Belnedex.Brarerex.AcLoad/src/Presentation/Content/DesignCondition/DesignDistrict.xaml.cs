/*
 * Lets the user pick a combination district from a combo box and load that district's linked
 * outdoor condition, glass solar heat, sun angle, apparent sun angle, ETD and underground
 * temperature data into BM.PageData. It also lets the user register an edited district into
 * BM.UserData.DesignDistricts or delete one from it. Two fields carry state across navigation:
 * viewMode (edit, selectUser or selectMaster) and selectedItem, a CopyInstance snapshot of the
 * combo's selected district. FileLoaded, OnUnNavigating and OnNavigating record both fields, and
 * OnHistoryResotored rebuilds the combo source and uses them to restore the selection, buttons and
 * text box. Init must run before any of this, because it hooks the file-load and text-box
 * source-update handlers.
 */
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.AcLoadExtentions;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData;
using Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using AlriDex.WPF;
using PresentationUtility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.DesignCondition
{
    /// <summary>
    /// DesignDistrict.xaml の相互作用ロジック
    /// </summary>
    public partial class DesignDistrict : ContentUserControl
    {
        /// <summary>
        /// Mode remembered across navigation and reapplied by OnHistoryResotored through
        /// setBtnEnable and setTxtEnable. In edit only registration is enabled, in selectUser only
        /// deletion is enabled, and in selectMaster neither is enabled.
        /// </summary>
        private ControlState viewMode;
        /// <summary>
        /// Snapshot of the combo's selected district, taken on file load and around navigation,
        /// that OnHistoryResotored puts back as the selected item after it replaces the combo's
        /// items source.
        /// </summary>
        private Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict selectedItem;

        /// <summary>
        /// One logger per declaring type; most handlers write a start and end line around their
        /// work.
        /// </summary>
        private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);
        /// <summary>
        /// Parameterless constructor for the designer: it passes a null window manager to the other
        /// constructor and builds the visual tree only when design mode is detected.
        /// </summary>
        public DesignDistrict() : this(null)
        {
            //ダミーコンストラクタ
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager">ウィンドウマネージャ</param>
        public DesignDistrict(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// 初期処理
        /// </summary>
        public override void Init()
        {
            // Design-mode guard, so no logging, base initialisation or BM access runs inside the
            // designer.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // 開始ログの出力
            logger.Info(LogUtility.GetStartLog(""));

            base.Init();

            //検索コンボ非表示
            searchCmb.Visibility = Visibility.Hidden;

            
            // ボタンの設定
            List<Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict> _fileDistricts = new List<Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict>(BM.UserData.DesignDistricts
                                                                                                        .FindAll(x => x.ID == BM.DocData.DesignDistrict.ID));
            // If the document's district ID is among the user districts the buttons start in
            // selectUser, otherwise in selectMaster; for example a document ID found once in the
            // user list gives Count 1 and selectUser. This local state is not stored in viewMode.
            ControlState state = _fileDistricts.Count > 0 ? ControlState.selectUser : ControlState.selectMaster;
            
            setBtnEnable(state);

            // Removing before adding keeps exactly one subscription of each handler for this
            // instance, even when Init runs more than once.
            BM.OnFileLoaded -= FileLoaded;
            BM.OnFileLoaded += FileLoaded;
            //CombinatinDistrict.NameテキストボックスにUpdateSourceTriggerを設定できなかったので、
            //値の同期はHandler処理にて対応する。
            //（Canvasから戻ったときに構造設定タブのコンボの選択が安定しないため、同期タイミングは手動処理）
            txtCombinationDistrict.SourceUpdated -= TxtCombinationDistrict_SourceUpdated;
            txtCombinationDistrict.SourceUpdated += TxtCombinationDistrict_SourceUpdated;

            // 終了ログの出力
            logger.Info(LogUtility.GetEndLog(""));

        }

        /// <summary>
        /// 画面の表示開始に合わせて、BindingManagerの書き換えを行います
        /// </summary>
        /// <param name="binder">BindingManager</param>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }
        /// <summary>
        /// WPF raises SourceUpdated only for bindings with NotifyOnSourceUpdated set, so this
        /// handler runs when the name binding writes the text into the selected item. The handler
        /// then copies that name into BM.PageData.DistrictData.DesignDistrict.
        /// </summary>
        private void TxtCombinationDistrict_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            //BMに値を渡す
            BM.PageData.DistrictData.DesignDistrict.CombinationDistrictName = BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.CombinationDistrictName;
        }

        /// <summary>
        /// After a file loads, sets the text box, buttons and viewMode from the loaded district,
        /// then refreshes the selectedItem snapshot.
        /// </summary>
        private void FileLoaded(object sender, EventArgs e)
        {
            var viewDistrict = BM.PageData.DistrictData.DesignDistrict;
            // ID -1 marks a district that is not registered in any list (getNewSelectedItem and
            // OnHistoryResotored assign it), so the name box is made editable and edit mode is
            // entered.
            if (viewDistrict.ID == -1)
            {
                setTxtEnable(false);
                viewMode = ControlState.edit;
                setBtnEnable(ControlState.edit);
            }
            else
            {
                setTxtEnable(true);
                // The user-data check matches on CombinationDistrictName, not on ID.
                var ret = checkUserData(viewDistrict.CombinationDistrictName);
                viewMode = ret ? ControlState.selectUser : ControlState.selectMaster;
                setBtnEnable(ret ? ControlState.selectUser : ControlState.selectMaster);
            }
            
            // The snapshot is taken after the mode is decided so OnHistoryResotored can restore
            // both together.
            this.selectedItem = BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict>();

        }

        /// <summary>
        ///設計条件タブから離脱すると同時に呼ばれます。
        /// </summary>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // 開始ログの出力
            logger.Info(LogUtility.GetStartLog(""));
            //元のページが設計条件でなければ以降の処理を行わない
            if (e.OriginalSource.GetType() != typeof(DesignConditionPage))
            {
                // 終了ログの出力
                logger.Info(LogUtility.GetEndLog(""));
                return;
            }
            //検索で選択中の内容を取得する
            // ReSharper disable once PossibleNullReferenceException
            this.selectedItem = BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict>();
            // The mode is computed here but the buttons are not touched; OnHistoryResotored later
            // applies viewMode through setBtnEnable.
            if (selectedItem.ID == -1)
            {
                viewMode = ControlState.edit;
            }
            else
            {
                // Uses the text box content, which can differ from the selected item's name once
                // the user has typed into the box.
                var ret = checkUserData(txtCombinationDistrict.Text);
                viewMode = ret ? ControlState.selectUser : ControlState.selectMaster;
            }
            // 終了ログの出力
            logger.Info(LogUtility.GetEndLog(""));
        }
        
        /// <summary>
        /// 設計条件タブに戻ってくると同時に呼ばれます。
        /// </summary>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // 開始ログの出力
            logger.Info(LogUtility.GetStartLog(""));
            //元のページが設計条件でなければ以降の処理を行わない
            if (e.OriginalSource.GetType() != typeof(DesignConditionPage))
            {
                // 終了ログの出力
                logger.Info(LogUtility.GetEndLog(""));
                return;
            }
            // An editable name box means the user was in edit mode (setTxtEnable(false) is what
            // makes it editable), so that mode is kept on return.
            if (!txtCombinationDistrict.IsReadOnly)
            {
                //編集状態だったら
                viewMode = ControlState.edit;
                setBtnEnable(ControlState.edit);
            }
            else
            {
                var ret = checkUserData(txtCombinationDistrict.Text);
                viewMode = ret ? ControlState.selectUser : ControlState.selectMaster;
                setBtnEnable(ret ? ControlState.selectUser : ControlState.selectMaster);
            }
            // Refreshes the snapshot on every return to the design condition page so a later
            // history restore uses current data.
            this.selectedItem = BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict>();
            // 終了ログの出力
            logger.Info(LogUtility.GetEndLog(""));
        }
        
        /// <summary>
        /// 履歴から設計条件または地区データの画面へ戻ってくると同時に呼ばれます。
        /// </summary>
        /// <remarks>BM.PageData.ViewのModelを直接書きかえるとバインドしたStackPanel以下、
        /// レイアウト全体が再度描画されレンダリングの時間がかかっていると推測されます。
        /// その為、ObservableCollectionを初期化してからModelを書きかえる処理をここで行っています。</remarks>
        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            // 開始ログの出力
            logger.Info(LogUtility.GetStartLog(""));

            // Base processing runs first; the rest only applies when the restored page is the
            // design condition page or the district data page.
            base.OnHistoryResotored(sender, e);

            if (WM.NavigatedPage.GetType() != typeof(DesignConditionPage)
                && WM.NavigatedPage.GetType() != typeof(DistrictDataPage))
            {
                // 終了ログの出力
                logger.Info(LogUtility.GetEndLog(""));
                return;
            }

            //検索コンボは選択肢を変更せず、選択アイテムのみ再描画する
            //重くなるので、書き換え方式を変えた
            List<Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict> ItemsSource = BM.MasterData.DesignDistricts.CopyInstance<List<Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict>>();
            // The combo source is the master list copy followed by all user districts, so master
            // entries always come first. The list is wrapped in a new ObservableCollection instead
            // of editing the bound model item by item, as the remarks explain.
            ItemsSource.AddRange(BM.UserData.DesignDistricts);
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictItemsSource = new ObservableCollection<Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict>(ItemsSource);
            // Puts the snapshot back as the selected item after the source has been replaced.
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = this.selectedItem;

            //選択中のアイテムがユーザーデータで無くなっているなら、新規追加状態にする
            if (BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictItemsSource.Where(x => x.ID == selectedItem.ID).Count() == 0)
            {
                // If no item in the rebuilt source has the snapshot's ID (for example a user
                // district deleted while on another page), the selection is marked unregistered
                // with ID -1 and the control switches to edit mode.
                BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.ID = -1;
                viewMode = ControlState.edit;
            }

            setBtnEnable(viewMode);

            // Every mode except edit leaves the name box read-only.
            bool isReadOnly = !(viewMode == ControlState.edit);
            setTxtEnable(isReadOnly);
            // Clears the WM flag once the restore has finished.
            WM.IsViewPageDataContextChanged = false;
            // 終了ログの出力
            logger.Info(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// When the user picks a district, copies it into the page data, then works through each
        /// linked data kind in the same way. First the matching entry becomes that kind's selected
        /// item, then the detail rows from the kind's full list are applied onto the display rows.
        /// The handler also clears leftover ETD rows, adjusts glass-structure ETD wall types and
        /// warns when it changed any.
        /// </summary>
        private void cmbCombinationDistrict_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 開始ログの出力
            logger.Info(LogUtility.GetStartLog(""));

            var viewItem = sender as ComboBox;
            if (viewItem == null)
            {
                // 終了ログの出力
                logger.Info(LogUtility.GetEndLog(""));
                return;
            }
            // Any WM.Status other than normal skips all updates and only writes the end log.
            if (WM.Status == WindowStatus.normal)
            {
                // This counter is shared by every lambda below and reset to 0 before each block,
                // so each block fills its display rows from index 0. For example, three matching
                // rows are written into display rows 0, 1 and 2.
                int itemsSourceIndex = 0;
                var district = viewItem.SelectedItem as Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict;
                // Nothing is loaded for an empty selection or for the unregistered ID -1 entry, so
                // an edit in progress is not overwritten.
                if (district == null || district.ID == -1)
                {
                    // 終了ログの出力
                    logger.Info(LogUtility.GetEndLog(""));
                    return;
                }
                // Passing the name lets setBtnEnable switch to selectUser when that name exists in
                // user data; a master-only name keeps both buttons disabled.
                setTxtEnable(true);
                setBtnEnable(ControlState.selectMaster, district.CombinationDistrictName);
                // Replaces the page's district with a CopyInstance of the chosen one before the
                // linked data is loaded.
                BM.PageData.DistrictData.DesignDistrict = district.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict>();
                //BMには歪な処理をしているので、各値を取得して代入する

                BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionItemsSource.Where(oc => oc.ID == district.OutdoorConditionID)
                    .ToList().ForEach(item =>
                    {
                        // If several items share the ID the last one assigned wins; if none match,
                        // the previous selected item stays as it was.
                        BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem = item.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.OutdoorCondition>();
                    });
                itemsSourceIndex = 0;
                BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionList
                    .FindAll(x => x.ID == district.OutdoorConditionID)
                    .ForEach(item =>
                    {
                        // Each matching list entry is applied with OverrideDifferentValueProperty
                        // onto the display row at the next index, so the display source must hold
                        // at least as many rows as there are matches.
                        item.OverrideDifferentValueProperty(BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource[itemsSourceIndex++]);
                    });
                itemsSourceIndex = 0;
                List<OutdoorConditionByTime> SelectOutdoorConditionByTime = new List<OutdoorConditionByTime>();
                BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeList
                    .FindAll(x => x.ID == district.OutdoorConditionID)
                    .ForEach(item =>
                    {
                        // Unlike the other blocks, by-time rows are not written into existing
                        // display rows: a fresh row is created for each match, filled, and then
                        // used to build a new display source.
                        SelectOutdoorConditionByTime.Add(new OutdoorConditionByTime());
                        item.OverrideDifferentValueProperty(SelectOutdoorConditionByTime[itemsSourceIndex++]);
                    });
                // Replaces the by-time display source with one built from the rows filled above.
                BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionByTimeDcItemsSource = BM.PageData.DistrictData.OutdoorConditionDc.GetOutdoorConditionByTimeDc(SelectOutdoorConditionByTime);

                BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictItemsSource
                    .Where(gs => gs.ID == district.GlassSurfaceSolarHeatDistrictID)
                    .ToList().ForEach(item =>
                    {
                        // Same selection pattern as the outdoor condition, keyed on
                        // GlassSurfaceSolarHeatDistrictID.
                        BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem = item.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.GlassSurfaceSolarHeatDistrict>();
                    });
                itemsSourceIndex = 0;
                BM.PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatItemsSource
                    .FindAll(x => x.DistrictID == district.GlassSurfaceSolarHeatDistrictID)
                    .ForEach(item =>
                    {
                        // Detail rows are matched on DistrictID, not on ID as in the outdoor
                        // condition blocks.
                        item.OverrideDifferentValueProperty(BM.PageData.DistrictData.GlassSurfaceSolarHeatIGDc.GlassSurfaceSolarHeatDcItemsSource[itemsSourceIndex++]);
                    });

                BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictItemsSource
                    .Where(sa => sa.ID == district.SunAngleDistrictID)
                    .ToList().ForEach(item =>
                    {
                        // Sun angle district selection, with the same last-match-wins rule.
                        BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem = item.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.SunAngleDistrict>();
                    });
                itemsSourceIndex = 0;
                BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleItemsSource
                    .FindAll(x => x.DistrictID == district.SunAngleDistrictID)
                    .ForEach(item =>
                    {
                        // Fills sun angle display rows in order from index 0.
                        item.OverrideDifferentValueProperty(BM.PageData.DistrictData.SunAngleDirectionDc.SunAngleDcItemsSource[itemsSourceIndex++]);
                    });

                BM.PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictItemsSource
                    .Where(sa => sa.ID == district.ApparentSunAngleDistrictID)
                    .ToList().ForEach(item =>
                    {
                        // Apparent sun angle district selection, with the same last-match-wins
                        // rule.
                        BM.PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictSelectedItem = item.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.ApparentSunAngleDistrict>();
                    });
                itemsSourceIndex = 0;
                BM.PageData.DistrictData.ApparentSunAngleDirectionDc.ApparentSunAngleItemsSource
                    .FindAll(x => x.DistrictID == district.ApparentSunAngleDistrictID)
                    .ForEach(item =>
                    {
                        // Fills apparent sun angle display rows in order from index 0.
                        item.OverrideDifferentValueProperty(BM.PageData.DistrictData.ApparentSunAngleDirectionDc.ApparentSunAngleDcItemsSource[itemsSourceIndex++]);
                    });

                BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictItemsSource
                    .Where(sa => sa.ID == district.EtdDistrictID)
                    .ToList().ForEach(item =>
                    {
                        // ETD district selection, with the same last-match-wins rule.
                        BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem = item.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.EtdDistrict>();
                    });
                itemsSourceIndex = 0;
                // ETD rows must match both the district and the room temperature selected on the
                // ETD binding, so changing that room temperature changes which rows are loaded.
                BM.PageData.DistrictData.ETDDc.EtdItemsSource
                    .FindAll(x => x.DistrictID == district.EtdDistrictID
                    && x.RoomTemp == BM.PageData.DistrictData.EtdDistrictBindData.SelectedRoomTemp.Value)
                    .ForEach(item =>
                    {
                        item.OverrideDifferentValueProperty(BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[itemsSourceIndex++]);
                    });

                // Clears the time values of every display row after the last one filled, up to N
                // times (W minus 1), where N is the number of DirectionTypes names and W the
                // number of ETDWallType names. For example, if 10 rows were filled, rows 10
                // through N*(W-1)-1 are set to null so values from the previously chosen district
                // do not remain.
                for (int i = itemsSourceIndex; i < Enum.GetNames(typeof(DirectionTypes)).Length * (Enum.GetNames(typeof(ETDWallType)).Length - 1); i++)
                {
                    BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At09 = null;
                    BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At12 = null;
                    BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At14 = null;
                    BM.PageData.DistrictData.ETDDc.EtdDcItemsSource[i].At16 = null;
                }

                bool isChangeETD = false;
                // Runs after the clearing loop, so cleared rows count as empty. If no row of
                // either β-over-water wall type has any time value, structures in the Outer, Roof
                // and Piloti lists that use those types are switched to WallOrRoof and the change
                // is flagged.
                if (!BM.PageData.DistrictData.ETDDc.EtdDcItemsSource.Exists(x =>
                   (((x.WallType == ETDWallType.BETAHalfOverWater) || (x.WallType == ETDWallType.BETAOverWater))
                    && (x.At09 != null || x.At12 != null || x.At14 != null || x.At16 != null))))
                {
                    BM.PageData.GlassStructure.Outer.NameListItemSource.FindAll(x => x.ETDWallType == ETDWallType.BETAHalfOverWater || x.ETDWallType == ETDWallType.BETAOverWater).ForEach
                        (item =>
                        {
                            item.ETDWallType = ETDWallType.WallOrRoof;
                            isChangeETD = true;
                        });
                    BM.PageData.GlassStructure.Roof.NameListItemSource.FindAll(x => x.ETDWallType == ETDWallType.BETAHalfOverWater || x.ETDWallType == ETDWallType.BETAOverWater).ForEach
                        (item =>
                        {
                            item.ETDWallType = ETDWallType.WallOrRoof;
                            isChangeETD = true;
                        });
                    BM.PageData.GlassStructure.Piloti.NameListItemSource.FindAll(x => x.ETDWallType == ETDWallType.BETAHalfOverWater || x.ETDWallType == ETDWallType.BETAOverWater).ForEach
                        (item =>
                        {
                            item.ETDWallType = ETDWallType.WallOrRoof;
                            isChangeETD = true;
                        });
                }

                BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureItemsSource
                    .Where(sa => sa.ID == district.UndergroundTempID)
                    .ToList().ForEach(item =>
                    {
                        // Underground temperature selection, with the same last-match-wins rule.
                        BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem = item.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.UndergroundTemperature>();
                    });
                itemsSourceIndex = 0;
                BM.PageData.DistrictData.UndergroundTempDc.UndergroundTemperatureItemsSource
                    .FindAll(x => x.ID == district.UndergroundTempID)
                    .ForEach(item =>
                    {
                        // Underground detail rows are matched on ID and filled from display index
                        // 0.
                        item.OverrideDifferentValueProperty(BM.PageData.DistrictData.UndergroundTempDc.UndergroundTempDcItemsSource[itemsSourceIndex++]);
                    });

                // The warning appears once, after all data has loaded, and only if at least one
                // structure's wall type was changed.
                if (isChangeETD)
                {
                    MessageBox.Show("入力済みの構造体のETD壁タイプを Ⅴ(5) またはⅥ(6) から Ⅳ(4) に変更しました。"
                        , Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            // 終了ログの出力
            logger.Info(LogUtility.GetEndLog(""));
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation is shown before the start log, so a declined deletion returns
            // without logging.
            var result = MessageBox.Show("'" + this.txtCombinationDistrict.Text + "' をユーザーデータから削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            // 開始ログの出力
            logger.Info(LogUtility.GetStartLog(""));

            var newItem = new Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict();
            // The replacement selection carries the current values but ID -1, so after deletion
            // the same content can be registered again.
            newItem = getNewSelectedItem();
            //検索ボックスの再描画クリティカル1を要求してくるので対策
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = null;
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = newItem;
            // 削除対象のアイテムは消す
            var targetItem = (from userItem in BM.UserData.DesignDistricts
                              where userItem.CombinationDistrictName == this.txtCombinationDistrict.Text
                              select userItem).FirstOrDefault();
            // The user entry is found by the text box name, taking the first match. It is removed
            // and the user data is saved before the entry is also removed from the combo source.
            BM.UserData.DesignDistricts.Remove(targetItem);
            BM.SaveUserData();
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictItemsSource.Remove(targetItem);
            // After deletion the name box becomes editable and only registration is enabled.
            setTxtEnable(false);
            setBtnEnable(ControlState.edit);
            // 終了ログの出力
            logger.Info(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// Registers the current selection under the typed name, updating the user district with
        /// that name if it exists and adding one otherwise, then moves focus to the building angle
        /// box and reselects the saved district.
        /// </summary>
        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null)
            {
                return;
            }
            if (!canRegist())
            {
                return;
            }
            // Works on a CopyInstance of the selection; the name comes from the text box and the
            // six linked IDs come from the current selected items of each district-data kind.
            var viewItem = BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.CopyInstance<Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict>();
            viewItem.CombinationDistrictName = this.txtCombinationDistrict.Text;
            viewItem.OutdoorConditionID = BM.PageData.DistrictData.OutdoorConditionBindData.OutdoorConditionSelectedItem.ID;
            viewItem.GlassSurfaceSolarHeatDistrictID = BM.PageData.DistrictData.GlassSurfaceSolarHeatDistrictBindData.GlassSurfaceSolarHeatDistrictSelectedItem.ID;
            viewItem.SunAngleDistrictID = BM.PageData.DistrictData.SunAngleDistrictBindData.SunAngleDistrictSelectedItem.ID;
            viewItem.ApparentSunAngleDistrictID = BM.PageData.DistrictData.ApparentSunAngleDistrictBindData.ApparentSunAngleDistrictSelectedItem.ID;
            viewItem.EtdDistrictID = BM.PageData.DistrictData.EtdDistrictBindData.EtdDistrictSelectedItem.ID;
            viewItem.UndergroundTempID = BM.PageData.DistrictData.UndergroundTemperatureBindData.UndergroundTemperatureSelectedItem.ID;

            // Name equality decides update versus add. Each path asks for confirmation, and a
            // refusal ends the click without changing the buttons.
            var targetItem = BM.UserData.DesignDistricts.FindAll(dd => dd.CombinationDistrictName == this.txtCombinationDistrict.Text).FirstOrDefault();

            if (BM.UserData.DesignDistricts.Count > 0 && targetItem != null)
            {
                if (!tryUpdateUserData(targetItem, viewItem))
                {
                    return;
                }
            }
            else
            {
                if (!tryAddUserData(viewItem))
                {
                    return;
                }
            }
            // On success the name box locks and only deletion is enabled.
            setTxtEnable(true);
            setBtnEnable(ControlState.selectUser);
            // Focus moves to the building angle text box on the first DesignConditionPage, when
            // that box is found.
            var refPage = WM.Pages.OfType<Belnedex.Brarerex.AcLoad.Presentation.Content.DesignCondition.DesignConditionPage>().FirstOrDefault();

            var refText = refPage.FindChild<TextBox>(Constant.txtBuildingAngle);
            if (refText != null)
            {
                refText.Focus();
                refText.SelectAll();
            }
            // In the add path viewItem has just received its new ID inside tryAddUserData, so the
            // combo selects the newly registered entry.
            cmbCombinationDistrict.SelectedValue = viewItem.ID;
            
        }

        private bool tryUpdateUserData(Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict userItemsSource, Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict registDistrict)
        {
            var result = MessageBox.Show
                ("'" + this.txtCombinationDistrict.Text + "' は既に存在します。上書きしますか？"
                    , Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // A No answer returns false before anything is changed or saved.
            if (result == MessageBoxResult.No)
            {
                return false;
            }
            // 開始ログの出力
            logger.Info(LogUtility.GetStartLog(""));

            // Every user entry sharing the found item's ID receives the six linked IDs; its name
            // and ViewOrder are left as they are.
            BM.UserData.DesignDistricts.Where(dd => dd.ID == userItemsSource.ID).ToList().ForEach(replacetargetDistrict =>
            {
                replacetargetDistrict.OutdoorConditionID = registDistrict.OutdoorConditionID;
                replacetargetDistrict.GlassSurfaceSolarHeatDistrictID = registDistrict.GlassSurfaceSolarHeatDistrictID;
                replacetargetDistrict.SunAngleDistrictID = registDistrict.SunAngleDistrictID;
                replacetargetDistrict.ApparentSunAngleDistrictID = registDistrict.ApparentSunAngleDistrictID;
                replacetargetDistrict.EtdDistrictID = registDistrict.EtdDistrictID;
                replacetargetDistrict.UndergroundTempID = registDistrict.UndergroundTempID;
            });

            BM.SaveUserData();
            // The remaining properties of the registered district are then applied onto the found
            // user entry.
            userItemsSource.OverrideDifferentValueProperty(registDistrict);
            //再描画も兼ねる
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = registDistrict;
            // 終了ログの出力
            logger.Info(LogUtility.GetEndLog(""));
            return true;
        }

        private bool tryAddUserData(Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict registDistrict)
        {
            var result = MessageBox.Show("'" + this.txtCombinationDistrict.Text + "' をユーザーデータとして登録します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.No)
            {
                return false;
            }
            // 開始ログの出力
            logger.Info(LogUtility.GetStartLog(""));

            //登録処理
            int registId = Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData.DesignDistrictBindData.NewID();
            // The new entry takes the ID from DesignDistrictBindData.NewID() and the ViewOrder
            // after the current maximum, or 1 when the user list is empty; for example, orders 1,
            // 3 and 7 give 8.
            int registViewOrder = BM.UserData.DesignDistricts.Count > 0 ? BM.UserData.DesignDistricts.Max(s => s.ViewOrder) + 1 : 1;
            registDistrict.ID = registId;
            registDistrict.ViewOrder = registViewOrder;
            registDistrict.CombinationDistrictName = this.txtCombinationDistrict.Text;
            // The entry is added to the user list and saved, then appended to the combo source so
            // it appears without a rebuild.
            BM.UserData.DesignDistricts.Add(registDistrict);
            BM.SaveUserData();
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictItemsSource.Add(registDistrict);
            //検索ボックスの再描画
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem = registDistrict;
            // 終了ログの出力
            logger.Info(LogUtility.GetEndLog(""));
            return true;
        }

        /// <summary>
        /// テキストボックスの設定
        /// </summary>
        private void setTxtEnable(bool isReadOnly)
        {
            // The parameter is a read-only flag, so setTxtEnable(false) makes the box editable.
            txtCombinationDistrict.IsReadOnly = isReadOnly;
            // When editable, the box takes focus with its text selected so the user can type over
            // the name at once.
            if (isReadOnly == false)
            {
                txtCombinationDistrict.Focus();
                txtCombinationDistrict.SelectAll();
            }
        }

        /// <summary>
        /// ボタンの設定
        /// </summary>
        private void setBtnEnable(ControlState enableMode, string name = "")
        {
            // A non-empty name found in user data overrides the requested mode with selectUser;
            // for example, selectMaster with a user-registered name enables deletion.
            var state = enableMode;
            if (name != "")
            {
                var exist = BM.UserData.DesignDistricts.FindAll(x => x.CombinationDistrictName == name)
                                                         .FirstOrDefault();
                if (exist != null)
                {
                    state = ControlState.selectUser;
                }
            }
            // Each case sets both buttons, so the previous state never carries over.
            switch (state)
            {
                case ControlState.selectMaster:
                    this.btnDelete.IsEnabled = false;
                    this.btnRegist.IsEnabled = false;
                    break;
                case ControlState.edit:
                    this.btnDelete.IsEnabled = false;
                    this.btnRegist.IsEnabled = true;
                    break;
                case ControlState.selectUser:
                    this.btnDelete.IsEnabled = true;
                    this.btnRegist.IsEnabled = false;
                    break;
            }
        }

        private bool checkUserData(string name = "")
        {
            // An empty name always yields false; otherwise the result is true only when some user
            // district has exactly that name.
            if (name != "")
            {
                var exist = BM.UserData.DesignDistricts.FindAll(x => x.CombinationDistrictName == name)
                                                         .FirstOrDefault();
                if (exist != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 新規追加時の選択行を作成する
        /// </summary>
        /// <returns>addItem</returns>
        private Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict getNewSelectedItem()
        {
            // Builds a new entity carrying the selected district's values, then marks it
            // unregistered with ID -1; a selected item must exist.
            var addItem = new Belnedex.Brarerex.AcLoad6.Model.Entity.DesignDistrict();
            BM.PageData.DistrictData.DesignDistrictBindData.DesignDistrictSelectedItem.OverrideDifferentValueProperty(addItem);
            addItem.ID = -1;
            return addItem;
        }

        /// <summary>
        /// データ登録ができるかどうか
        /// </summary>
        /// <returns></returns>
        private bool canRegist()
        {
            // Checks run in order and stop at the first failure: an empty name, then any
            // unregistered district data, then a clash with a master name. Each failure shows its
            // own warning.
            string msg = "";

            List<string> messages = new List<string>();
            //入力がない組合せ地区名のボックスは、エラーで登録できない
            if(this.txtCombinationDistrict.Text == "")
            {
                msg = "地名を入力してください。";
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }


            // Looks for the district-data text boxes on the first DistrictDataPage; boxes that are
            // not found are skipped, and an editable box means that data has not been registered.
            var page = WM.Pages.OfType<Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData.DistrictDataPage>().FirstOrDefault();
            var txtOutdoorCondition = page.FindChild<TextBox>(Constant.txtOutdoorCondition);
            //メインコンボの入力欄はnullになっているのでnullを除く
            if (txtOutdoorCondition != null
                && txtOutdoorCondition.IsReadOnly == false)
            {
                messages.Add("\r\n【設計用屋外条件】: '" + txtOutdoorCondition.Text + "'");
            }
            var txtGlassSurfaceSolarHeatDistrict = page.FindChild<TextBox>(Constant.txtGlassSurfaceSolarHeatDistrict);
            if (txtGlassSurfaceSolarHeatDistrict != null
                && txtGlassSurfaceSolarHeatDistrict.IsReadOnly == false)
            {
                messages.Add("\r\n【ガラス面標準日射熱取得 IG】: '" + txtGlassSurfaceSolarHeatDistrict.Text + "'");
            }
            var txtSunAngleDistrict = page.FindChild<TextBox>(Constant.txtSunAngleDistrict);
            if (txtSunAngleDistrict != null
                && txtSunAngleDistrict.IsReadOnly == false)
            {
                messages.Add("\r\n【太陽高度、太陽方位】: '" + txtSunAngleDistrict.Text + "'");
            }
            var txtApparentSunAngleDistrict = page.FindChild<TextBox>(Constant.txtApparentSunAngleDistrict);
            if (txtApparentSunAngleDistrict != null
                && txtApparentSunAngleDistrict.IsReadOnly == false)
            {
                messages.Add("\r\n【見掛けの太陽高度と方位角】: '" + txtApparentSunAngleDistrict.Text + "'");
            }
            var txtEtdDistrict = page.FindChild<TextBox>(Constant.txtEtdDistrict);
            if (txtEtdDistrict != null
                && txtEtdDistrict.IsReadOnly == false)
            {
                messages.Add("\r\n【実効温度差ETD】: '" + txtEtdDistrict.Text + "'");
            }
            var txtUndergroundTempDistrict = page.FindChild<TextBox>(Constant.txtUndergroundTempDistrict);
            if (txtUndergroundTempDistrict != null
                && txtUndergroundTempDistrict.IsReadOnly == false)
            {
                messages.Add("\r\n【暖房設計用地中温度】: '" + txtUndergroundTempDistrict.Text + "'");
            }
            // All unregistered kinds are gathered into one message, each on its own line after the
            // header.
            if (messages.Count > 0)
            {
                msg = "次の地区データを先にユーザーデータ登録してください。\r\n";
                foreach (var item in messages)
                {
                    msg += item;
                }
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name + Environment.NewLine + msg);
                return false;
            }

            // A name that exists in master data is refused, while an existing user name is allowed
            // and later leads to the overwrite path.
            if (BM.MasterData.DesignDistricts.Where(d => d.CombinationDistrictName == txtCombinationDistrict.Text)
                .FirstOrDefault() != null)
            {
                msg = "'" + this.txtCombinationDistrict.Text + "' は初期供給データです。上書きできません。\r\n組合せ地区名を変更してください。";
                MessageBox.Show(msg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                logger.Debug(System.Reflection.MethodBase.GetCurrentMethod().Name + Environment.NewLine + msg);
                return false;
            }

            return true;
        }
    }
}

/*
 * Code for the district data page, whose tabs show outdoor conditions, glass solar heat gain, sun
 * angles, apparent sun angles, equivalent outdoor temperature and underground temperature. The
 * window manager WM drives it. SetDataContext binds each tab page and its grids to parts of the
 * loaded district data. The navigation and history callbacks each first check that this page is
 * the one involved. Leaving the page flushes pending edits and copies district data to the room
 * list, and a history restore keeps DistrictData.DoCheck off until the visible grid has been
 * redrawn.
 */
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;
using AlriDex.WPF.C1;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Reflection;
namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    /// <summary>
    /// Interaction logic for DistrictDataPage.xaml
    /// </summary>
    public partial class DistrictDataPage : ContentPage
    {
        /// <summary>
        /// The logger is named after the declaring type, which is found by reflection.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        public DistrictDataPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
            logger.LogInformation(LogUtility.GetStartLog(""));

            // Only in designer mode does this constructor call InitializeComponent and Init
            // itself.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
            this.outdoorConditionTabPage.cmbOutdoorCondition.Focus();
            // Adds two entries to the history container, keyed by HistoryDataSettings for these
            // paths, each with a null value.
            this.HistoryDataContextContainer[new HistoryDataSettings("DesignCondition.Property", true)] = null;
            this.HistoryDataContextContainer[new HistoryDataSettings("DistrictData", true)] = null;

            logger.LogInformation(LogUtility.GetEndLog(""));
        }

        public override void Init()
        {
            logger.LogInformation(LogUtility.GetStartLog(""));
            base.Init();
            logger.LogInformation(LogUtility.GetEndLog(""));
        }

        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Only the page that is currently shown logs the transition.
            if (!object.ReferenceEquals(WM.NavigatedPage, this))
            {
                return;
            }

            // The target page's name comes from the type name of e.OriginalSource.
            logger.LogInformation(LogUtility.GetTransitionToLog(Belnedex.Brarerex.AcLoad7.Common.Constant.PageName(e.OriginalSource.GetType().Name)));
        }

        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Here the check is on the page being left, not on WM.NavigatedPage.
            if (e.OriginalSource != this)
            {
                return;
            }

            // 前のページで編集された編集データを即時に更新する。
            PresentationUtility.TextUpdateSource();

            // This runs after the flush so the room list copy sees the latest district values.
            Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.RoomListDc.CopyDistrictData();

            // The OR can only set the document-changed flag; it never clears a flag that is
            // already set.
            WM.IsDocumentDataChanged = WM.IsViewPageDataContextChanged | WM.IsDocumentDataChanged;

            logger.LogInformation(LogUtility.GetTransitionFromLog(Belnedex.Brarerex.AcLoad7.Common.Constant.PageName(e.OriginalSource.GetType().Name)));
        }


        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            // The base handler runs before the page check, so it runs for every page.
            base.OnHistoryRestoring(sender, e);

            if (!object.ReferenceEquals(WM.NavigatedPage, this))
            {
                return;
            }

            // Checking stays off while the restore runs and is turned back on once the restored
            // page has been redrawn.
            DistrictData.DoCheck = false;
        }

        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryResotored(sender, e);

            if (!object.ReferenceEquals(WM.NavigatedPage, this))
            {
                return;
            }

            var nav = WM.NavigatedPage as DistrictDataPage;

            // Only the first visible tab in this order has its grid redrawn; the outdoor tab has
            // two grids, and both are invalidated.
            if (nav.outdoorConditionTabPage.IsVisible)
            {
                nav.outdoorConditionTabPage.c1gridOutdoorCondition.Invalidate();
                nav.outdoorConditionTabPage.c1grdOutdoorConditionByTime.Invalidate();
            }
            else if (nav.glassSurfaceSolarHeatTabPage.IsVisible)
            {
                nav.glassSurfaceSolarHeatTabPage.c1gridGlassSurfaceSolarHeat.Invalidate();
            }
            else if (nav.sunAngleTabPage.IsVisible)
            {
                nav.sunAngleTabPage.c1gridSunAngle.Invalidate();
            }
            else if (nav.apparentSunAngleTabPage.IsVisible)
            {
                nav.apparentSunAngleTabPage.c1gridApparentSunAngle.Invalidate();
            }
            else if (nav.etdTabPage.IsVisible)
            {
                nav.etdTabPage.c1gridEtd.Invalidate();
            }
            else if (nav.undergroundTemperatureTabPage.IsVisible)
            {
                nav.undergroundTemperatureTabPage.c1gridUndergroundTemp.Invalidate();
            }

            // DoCheck is set back on only after the redraw, and only when this page is the
            // navigated one.
            DistrictData.DoCheck = true;

            logger.LogInformation(LogUtility.GetEndLog("[履歴復元]完了"));
        }

        #region イベント
        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections made while the window is in any status other than Inputable are not
            // logged.
            if (this.WM.Status != WindowStatus.Inputable)
            {
                return;
            }

            // ログ出力。タブ選択時
            foreach (var newElement in e.AddedItems)
            {
                // SelectionChanged is a routed event, so selections in nested selectors such as
                // combo boxes can reach this handler; items that are not a TabItem are skipped.
                var selectedTab = newElement as TabItem;

                if (selectedTab != null)
                {
                    var selectedTabStr = selectedTab.Header.ToString();
                    logger.LogInformation(LogUtility.GetSelectionTabLog(selectedTabStr));
                }
            }
        }
        #endregion

        #region bindメソッド
        /// <summary>
        /// 画面にDataContextをセットします。
        /// </summary>
        /// <param name="binder">BindManagerオブジェクトを指定します。</param>
        public override void SetDataContext(BindManager binder)
        {
            logger.LogInformation(LogUtility.GetStartLog(""));
            // In the add-on status the first tab is selected again before binding.
            if (this.WM.Status.HasFlag(WindowStatus.Addon))
            {
                this.tabControl.SelectedIndex = 0;
            }

            var roomdata = binder.PageData.DistrictData; 

            // 気象データ
            outdoorConditionTabPage.DataContext = roomdata.OutdoorConditionBindData;
            // Both outdoor grids share the same data object.
            outdoorConditionTabPage.c1gridOutdoorCondition.DataContext = roomdata.OutdoorConditionDc;
            outdoorConditionTabPage.c1grdOutdoorConditionByTime.DataContext = roomdata.OutdoorConditionDc;

            // ガラス面の日射熱取得率のデータ
            glassSurfaceSolarHeatTabPage.DataContext = roomdata.GlassSurfaceSolarHeatDistrictBindData;
            glassSurfaceSolarHeatTabPage.c1gridGlassSurfaceSolarHeat.DataContext = roomdata.GlassSurfaceSolarHeatIGDc;

            // 太陽位置、方位角
            sunAngleTabPage.DataContext = roomdata.SunAngleDistrictBindData;
            sunAngleTabPage.c1gridSunAngle.DataContext = roomdata.SunAngleDirectionDc;

            // 外皮面の見掛けの太陽位置
            apparentSunAngleTabPage.DataContext = roomdata.ApparentSunAngleDistrictBindData;
            apparentSunAngleTabPage.c1gridApparentSunAngle.DataContext = roomdata.ApparentSunAngleDirectionDc;

            // 相当外気温度
            etdTabPage.DataContext = roomdata.EtdDistrictBindData;
            etdTabPage.c1gridEtd.DataContext = roomdata.ETDDc;

            // 外皮情報の表示・非表示
            var bindingInfo26Visible = new Binding("IsTemp26") { Converter = new System.Windows.Controls.BooleanToVisibilityConverter(), NotifyOnSourceUpdated = true };
            etdTabPage.lblInfo26.SetBinding(UIElement.VisibilityProperty, bindingInfo26Visible);

            var bindingInfo28Visible = new Binding("IsTemp28") { Converter = new System.Windows.Controls.BooleanToVisibilityConverter(), NotifyOnSourceUpdated = true };
            etdTabPage.lblInfo28.SetBinding(UIElement.VisibilityProperty, bindingInfo28Visible);

            // 地中温度
            undergroundTemperatureTabPage.DataContext = roomdata.UndergroundTemperatureBindData;
            undergroundTemperatureTabPage.c1gridUndergroundTemp.DataContext = roomdata.UndergroundTempDc;

            logger.LogInformation(LogUtility.GetEndLog(""));
        }

        #endregion
    }
}

/*
 * The code-behind for the design-condition page. It binds the overview, the design-district
 * selectors, orientation and design outdoor air to the project's page data. Init sets the first
 * focus according to the input lock and subscribes to file loads so that focus is set again after
 * a load. Leaving the page writes back any pending text edits, then updates the room list from the
 * district data. It also marks the document as changed when the view data changed. While history
 * is being restored, district checking is turned off and then back on.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition
{
	/// <summary>
	/// DesignConditionPage.xaml の相互作用ロジック
	/// </summary>
	public partial class DesignConditionPage : ContentPage
	{
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        public DesignConditionPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
            logger.LogInformation(LogUtility.GetStartLog());

            // InitializeComponent and Init run here only in the designer.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }

            //履歴管理を行うデータ一覧に登録
            HistoryDataContextContainer[new HistoryDataSettings("DesignCondition.Property", true)] = null;
            HistoryDataContextContainer[new HistoryDataSettings("DistrictData", true)] = null;

            logger.LogInformation(LogUtility.GetEndLog());
            
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Init()
        {
            logger.LogInformation(LogUtility.GetStartLog());

            base.Init();

            // When input is locked, focus goes to the location box instead of the subject box.
            if(DataManagementSys.IsInputLock)
            { 
                overView.txtLocation.Focus();
            }
            else
            {
                overView.txtSubject.Focus();
            }

            // Removing the handler before adding it means that calling Init more than once still
            // leaves a single FileLoaded subscription.
            BM.OnFileLoaded -= FileLoaded;
            BM.OnFileLoaded += FileLoaded;

            logger.LogInformation(LogUtility.GetEndLog());
        }


        public override void SetDataContext(BindManager binder)
        {
            logger.LogInformation(LogUtility.GetStartLog());

            // A null binder leaves every binding unchanged, and the end log is still written.
            if (binder == null)
            {
                logger.LogInformation(LogUtility.GetEndLog());
                return;
            }

            // Setting the value to null first means the assignment still counts as a change when
            // the same object is bound again, so bindings are refreshed.
            overView.DataContext = null;
            overView.DataContext = binder.PageData.DesignCondition.Property;

            var districtData = binder.PageData.DistrictData;

            designDistrict.DataContext = null;
            designDistrict.DataContext = districtData.DesignDistrictBindData;
            // Each combo box and its label are bound to their own district bind data rather than
            // to the shared district context.
            designDistrict.cmbOutdoorCondition.DataContext = districtData.OutdoorConditionBindData;
            designDistrict.cmbGlassSurfaceSolarHeatDistrict.DataContext = districtData.GlassSurfaceSolarHeatDistrictBindData;
            designDistrict.cmbSunAngleDistrict.DataContext = districtData.SunAngleDistrictBindData;
            designDistrict.cmbApparentSunAngleDistrict.DataContext = districtData.ApparentSunAngleDistrictBindData;
            designDistrict.cmbEtdDistrict.DataContext = districtData.EtdDistrictBindData;
            designDistrict.cmbUndergroundTemperature.DataContext = districtData.UndergroundTemperatureBindData;
            designDistrict.lblOutdoorCondition.DataContext = districtData.OutdoorConditionBindData;
            designDistrict.lblGlass.DataContext = districtData.GlassSurfaceSolarHeatDistrictBindData;
            designDistrict.lblSunAngle.DataContext = districtData.SunAngleDistrictBindData;
            designDistrict.lblApparentSunAngle.DataContext = districtData.ApparentSunAngleDistrictBindData;
            designDistrict.lblEtd.DataContext = districtData.EtdDistrictBindData;
            designDistrict.lblUnderground.DataContext = districtData.UndergroundTemperatureBindData;

            orientation.DataContext = binder.PageData.DesignCondition.Property;
            designOutdoorAir.DataContext = binder.PageData.DesignCondition.Property;

            logger.LogInformation(LogUtility.GetEndLog());
        }

        private void FileLoaded(object sender, EventArgs e)
        {
            if(DataManagementSys.IsInputLock)
            {
                overView.txtLocation.Focus();
            }
            else
            {
                overView.txtSubject.Focus();
            }
        }

        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Acts only when this page is the one being navigated to.
            if (WM.NavigatedPage != this) { return; }

            logger.LogInformation(LogUtility.GetTransitionToLog(Constant.PageName(e.OriginalSource.GetType().Name)));
        }

        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Acts only when the page being left is this one.
            if (e.OriginalSource != this) { return; }


            //テキストボックスのコントロールソースが未更新の場合更新する
            PresentationUtility.TextUpdateSource();

            //備考欄にコピー
            RoomListDc.CopyDistrictData();
            //外気量再計算
            RoomListDc.RecalcOutdoorAir();


            // The OR keeps the document marked as changed once it is set, even if the view data is
            // unchanged this time.
            WM.IsDocumentDataChanged |= WM.IsViewPageDataContextChanged;

            logger.LogInformation(LogUtility.GetTransitionFromLog(Constant.PageName(e.OriginalSource.GetType().Name)));
        }

        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            // The base handler always runs, and only the DoCheck toggle depends on this page being
            // the current one.
            base.OnHistoryRestoring(sender, e);
            if (WM.NavigatedPage != this) { return; }

            //処理中はチェック動作をしない。
            DistrictData.DistrictData.DoCheck = false;
        }

        public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {
            // Re-enables the district checks that OnHistoryRestoring turned off for this page.
            base.OnHistoryResotored(sender, e);
            if (WM.NavigatedPage != this) { return; }
            //チェック動作を再開する。
            DistrictData.DistrictData.DoCheck = true;
        }

    }
}

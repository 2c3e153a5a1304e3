/*
 * Page that shows a district's data on tabs for outdoor conditions, glass solar heat gain, sun
 * angle, apparent sun angle, ETD and underground temperature, and that responds to
 * AppWindowManager's navigation and history events. SetDataContext connects each tab and its grids
 * to parts of the DistrictData held by the BindManager. Leaving the page pushes pending text edits
 * into the data, copies the district data to the room list and marks the document as changed.
 * Going back through history clears DistrictData.DoCheck before the restore and sets it again
 * after the grids of the visible tab are redrawn.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AlriDex.Common;
using AlriDex.WPF;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.DistrictData
{
    /// <summary>
    /// DistrictDataPage.xaml の相互作用ロジック
    /// </summary>
    public partial class DistrictDataPage : ContentPage
    {
        /// <summary>
        /// Logger named after this page's type; each method writes a start and an end log line
        /// around its work.
        /// </summary>
        private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);


        #region "コンストラクタ"

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public DistrictDataPage(AppWindowManager appWindowManager = null)
                : base(appWindowManager)
            {

                logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));


                // InitializeComponent and Init are called here only when a designer hosts the
                // page; at run time this constructor does not call them.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    InitializeComponent();
                    Init();
                }

                // Gives the outdoor condition combo box the initial focus.
                this.outdoorConditionTabPage.cmbOutdoorCondition.Focus();

                this.HistoryDataContextContainer[new HistoryDataSettings("DesignCondition.Property", true)] = null;     // ヒストリーから元に戻す時にはデータの初期化はしない
                this.HistoryDataContextContainer[new HistoryDataSettings("DistrictData", true)] = null;                 // ダブルクリックで画面を戻るとき、連動させるコントロールはFocusedCellChangedイベントが発生する為保存しない。

                logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
            }

        #endregion "コンストラクタ"

        #region "ファイル毎書き換えが必要な関数 Init/OnUnNavigating/OnHistoryRestoring"

            /// <summary>
            /// Adds only start and end log lines around the base initialization.
            /// </summary>
            public override void Init()
            {

                logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

                base.Init();

                logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
            }

            /// <summary>
            /// 画面アンロード前処理
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
            {

                logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));


                // Logs and returns unless this page raised the event, so the save steps run only
                // when leaving this page. Their order matters: pending text edits go into the data
                // first so the copy to the room list sees them, and the |= keeps a changed flag
                // that is already true.
                if (e.OriginalSource != this)
                {
                    logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
                    return;
                }

                // ビューソースの強制更新
                PresentationUtility.TextUpdateSource();

                // 室リストの地域データを変更
                Presentation.Content.RoomRegist.RoomListDc.CopyDistrictData();

                // ドキュメントに変更有
                WM.IsDocumentDataChanged |= WM.IsViewPageDataContextChanged;

                logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
            }

            /// <summary>
            /// 画面の戻り前処理
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
            {
                // The base handling runs for every page. DoCheck is cleared only when this page is
                // being restored, and OnHistoryResotored sets it back to true, so it is false only
                // while the restore runs.
                base.OnHistoryRestoring(sender, e);

                if (WM.NavigatedPage != this)
                {
                    return;
                }

                // バインド解除プロパティの初期化
                DistrictData.DoCheck = false;
            }

            /// <summary>
            /// 画面の戻り後
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            public override void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
            {

                logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));


                base.OnHistoryResotored(sender, e);

                // Past this check, page is this same instance reached through the manager. The
                // else-if chain redraws only the grids of the first visible tab in this order, and
                // leaves the hidden tabs as they are.
                if (WM.NavigatedPage != this)
                {
                    logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
                    return;
                }
                // ヒストリ対象だと正常に動作しないコントロールのために、データを更新する
                DistrictDataPage page = (WM.NavigatedPage as DistrictDataPage);

                // 外気条件再計算・表示
                if (page.outdoorConditionTabPage.IsVisible)
                {
                    // The outdoor tab has two grids that share OutdoorConditionDc, so both are
                    // redrawn.
                    page.outdoorConditionTabPage.c1gridOutdoorCondition.Invalidate();
                    page.outdoorConditionTabPage.c1grdOutdoorConditionByTime.Invalidate();
                }
                // ガラス面日射熱取得計算
                else if (page.glassSurfaceSolarHeatTabPage.IsVisible)
                {
                    page.glassSurfaceSolarHeatTabPage.c1gridGlassSurfaceSolarHeat.Invalidate();
                }
                // 太陽高度
                else if (page.sunAngleTabPage.IsVisible)
                {
                    page.sunAngleTabPage.c1gridSunAngle.Invalidate();
                }
                // 見かけ太陽高度
                else if (page.apparentSunAngleTabPage.IsVisible)
                {
                    page.apparentSunAngleTabPage.c1gridApparentSunAngle.Invalidate();
                }
                // ETD算出結果
                else if (page.etdTabPage.IsVisible)
                {
                    page.etdTabPage.c1gridEtd.Invalidate();
                }
                // 地中温度
                else if (page.undergroundTemperatureTabPage.IsVisible)
                {
                    // If no tab is visible, no grid is invalidated, but DoCheck still becomes true
                    // below.
                    page.undergroundTemperatureTabPage.c1gridUndergroundTemp.Invalidate();
                }

                // バインド解除プロパティの初期化
                DistrictData.DoCheck = true;

                logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
            }

        #endregion "ファイル毎書き換えが必要な関数 Init/OnUnNavigating/OnHistoryRestoring"

        #region "ページ仕様は下記の関数のどちらか一方で行う"
        /// <summary>
        /// DataContext設定
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {

            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));


            // 割りつけ計算の設計条件変更の場合地域データタブを初期表示する
            if (WM.Status.HasFlag(WindowStatus.Subji))
            {
                // Under the Subji status the first tab is selected before the contexts are set;
                // under any other status the tab that was already selected stays selected.
                this.tabControl.SelectedIndex = 0;
            }


            // Each tab page gets a bind-data object for its own controls, and its grid gets a
            // separate object. The two outdoor grids share one object, OutdoorConditionDc.
            DistrictData dc = binder.PageData.DistrictData;

            // 外気条件
            this.outdoorConditionTabPage.DataContext = dc.OutdoorConditionBindData;
            this.outdoorConditionTabPage.c1gridOutdoorCondition.DataContext = dc.OutdoorConditionDc;
            this.outdoorConditionTabPage.c1grdOutdoorConditionByTime.DataContext = dc.OutdoorConditionDc;
            // ガラス面日射熱取得
            this.glassSurfaceSolarHeatTabPage.DataContext = dc.GlassSurfaceSolarHeatDistrictBindData;
            this.glassSurfaceSolarHeatTabPage.c1gridGlassSurfaceSolarHeat.DataContext = dc.GlassSurfaceSolarHeatIGDc;

            // 太陽高度
            this.sunAngleTabPage.DataContext = dc.SunAngleDistrictBindData;
            this.sunAngleTabPage.c1gridSunAngle.DataContext = dc.SunAngleDirectionDc;

            // 見かけ太陽高度
            this.apparentSunAngleTabPage.DataContext = dc.ApparentSunAngleDistrictBindData;
            this.apparentSunAngleTabPage.c1gridApparentSunAngle.DataContext = dc.ApparentSunAngleDirectionDc;
            
            // ETD算出結果
            this.etdTabPage.DataContext = dc.EtdDistrictBindData;
            this.etdTabPage.c1gridEtd.DataContext = dc.ETDDc;
            
            // 26℃目安ラベルのバインディングを作成
            var bindInfo26 = new Binding("IsTemp26")
            {
                Converter = new BooleanToVisibilityConverter(),
                NotifyOnSourceUpdated = true,
            };
            // The path IsTemp26 is resolved against the label's DataContext, which it inherits
            // from the ETD tab (EtdDistrictBindData) unless it sets its own. True shows the label
            // and false collapses it. Each call replaces the previous binding on
            // VisibilityProperty.
            this.etdTabPage.lblInfo26.SetBinding(UIElement.VisibilityProperty, bindInfo26);

            // 28℃目安ラベルのバインディングを作成
            var bindInfo28 = new Binding("IsTemp28")
            {
                Converter = new BooleanToVisibilityConverter(),
                NotifyOnSourceUpdated = true,
            };
            // Works the same way as the 26℃ label, reading IsTemp28.
            this.etdTabPage.lblInfo28.SetBinding(UIElement.VisibilityProperty, bindInfo28);

            // 地中温度
            this.undergroundTemperatureTabPage.DataContext = dc.UndergroundTemperatureBindData;
            this.undergroundTemperatureTabPage.c1gridUndergroundTemp.DataContext = dc.UndergroundTempDc;


            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }
        #endregion "ページ仕様は下記の関数のどちらか一方で行う"

    }
}

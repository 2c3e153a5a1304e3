/*
 * Hosts the indoor-data content, binding it to the IndoorData part of the page data and keeping
 * the document's changed flag up to date when the user leaves this page.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using log4net;
using System.Reflection;
using AlriDex.Common;

using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using AlriDex.WPF;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.IndoorData
{
    public partial class IndoorDataPage : ContentPage
    {
        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        public IndoorDataPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
            logger.Info(LogUtility.GetStartLog());

            // InitializeComponent and Init are called here only inside a designer; at runtime the
            // constructor does not call them.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                this.Init();
            }
            // Adds an "IndoorData" key with a null value to HistoryDataContextContainer.
            this.HistoryDataContextContainer[new HistoryDataSettings("IndoorData", true)] = null;
            logger.Info(LogUtility.GetEndLog(""));
        }

        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog());
            base.Init();
            logger.Info(LogUtility.GetEndLog(""));
        }

        public override void SetDataContext(BindManager binder)
        {
            logger.Info(LogUtility.GetStartLog());
            // For a new window the first tab is selected.
            if (this.WM.Status.HasFlag(WindowStatus.New))
            {
                tabIndoor.SelectedIndex = 0;
            }
            // Clearing DataContext first makes WPF rebind even when the same IndoorData object is
            // set again.
            this.DataContext = null;
            this.DataContext = binder.PageData.IndoorData;
            logger.Info(LogUtility.GetEndLog(""));
        }

        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());
            // The base handler runs on every navigation. The steps after the guard run only when
            // this page is the one being left: room names and pending text edits are committed
            // first, and then the view's change flag is ORed into IsDocumentDataChanged, so a flag
            // that is already true is never cleared.
            base.OnUnNavigating(sender, e);
            //自身のページ以外は処理不要
            if (this.WM.NavigatedPage != this)
            { 
                logger.Info(LogUtility.GetEndLog(""));
                return; 
            }
            //表示を破棄する前に室名を反映させる
            RoomListDc.CopyIndoorData();
            //名称更新値をソースに反映する
            PresentationUtility.TextUpdateSource();

            //自分がnullの時 WM.IsViewPageDataContextChangedは反映しない、
            this.WM.IsDocumentDataChanged = this.WM.IsViewPageDataContextChanged | this.WM.IsDocumentDataChanged;
            logger.Info(LogUtility.GetEndLog(""));
        }
    }
}

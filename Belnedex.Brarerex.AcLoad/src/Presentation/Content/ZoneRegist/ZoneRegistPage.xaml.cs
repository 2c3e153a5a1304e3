/*
 * Binds the zone tree to the page's zone registration data and finalises edits when the user
 * leaves the page. The constructor registers a "ZoneRegist" history entry. SetDataContext hands
 * binder.PageData.ZoneRegist to the embedded ZoneTreeView. OnUnNavigating passes null to
 * SetRoomRegistZone, then flushes text bindings, then merges the tree's view-changed flag into the
 * window manager's document-changed flag.
 */
using System.Windows;
using System.Windows.Controls;
using Belnedex.Brarerex.AcLoad.Presentation.Xaml;
using Belnedex.Brarerex.AcLoad.Presentation;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist
{
    public partial class ZoneRegistPage : ContentPage
    {
        #region ログ
        //ログオブジェクト
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Outside design mode, this constructor never calls InitializeComponent or Init.
        /// </summary>
        public ZoneRegistPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
            logger.Info(LogUtility.GetStartLog(""));

            //デザイン画面表示用
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }

            //履歴設定
            this.HistoryDataContextContainer[new HistoryDataSettings("ZoneRegist", true)] = null;

            logger.Info(LogUtility.GetEndLog(""));
        }
        #endregion

        #region コンテンツページ個別処理
        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog(""));

            base.Init();

            logger.Info(LogUtility.GetEndLog(""));
        }
        public override void SetDataContext(BindManager binder)
        {
            logger.Info(LogUtility.GetStartLog(""));

            //ゾーン一覧部分Bind
            this.ZoneRegistInfo.ZoneTreeView.DataContext = null;
            // Clearing the DataContext to null first makes WPF raise a change even when the same
            // ZoneRegist object is assigned again, so the tree rebinds.
            this.ZoneRegistInfo.ZoneTreeView.DataContext = binder.PageData.ZoneRegist;

            logger.Info(LogUtility.GetEndLog(""));
        }
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog(""));

            base.OnUnNavigating(sender, e);

            //レイアウトと一致しないなら抜ける
            if (this.WM.NavigatedPage != this)
            {
                logger.Info(LogUtility.GetEndLog(""));
                return;
            }

            //部屋登録へゾーン選択情報連携
            ZoneRegist.SetRoomRegistZone(null);

            //テキスト処理
            PresentationUtility.TextUpdateSource();

            // The OR only ever sets the document flag to true, never clears it. A rename committed
            // in ZoneTreeView (which sets IsViewPageDataContextChanged) therefore marks the
            // document changed, while a false view flag leaves an earlier true value in place.
            this.WM.IsDocumentDataChanged |= this.WM.IsViewPageDataContextChanged;

            logger.Info(LogUtility.GetEndLog(""));
        }
        #endregion
    }
}

/*
 * Zone setup page that binds the zone tree to the page data and hands the zones back to per-room
 * registration when the user leaves. The constructor registers a "ZoneRegist" history entry with a
 * null value. It calls InitializeComponent and Init itself only in the designer. SetDataContext
 * rebinds the tree view to binder.PageData.ZoneRegist. OnUnNavigating runs base handling first,
 * then stops unless this page is the navigated page. If it is, it pushes the zones to room
 * registration, flushes pending text input, and folds the view-level change flag into the document
 * change flag.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

using Belnedex.Brarerex.AcLoad7.Common;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist
{
    /// <summary>
    /// ゾーン設定画面
    /// </summary>
    /// <remarks>
    /// </remarks>
    public partial class ZoneRegistPage : ContentPage
    {
        #region フィールド

        /// <summary>
        /// ロガー
        /// </summary>
        private static readonly ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager"></param>
        public ZoneRegistPage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
            // ログ
            logger.LogInformation(LogUtility.GetStartLog());

            // OnNavigating の前に呼ぶ
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // This call happens only in design mode, so at runtime the constructor does not
                // build the components here.
                InitializeComponent(); // FOR Visual Studio
                // Init only logs around base.Init, so its effect in the designer is whatever the
                // base class initialization does.
                Init();                // Constructor相当のイベント
            }

            // ゾーン設定は履歴無し
            HistoryDataContextContainer[new HistoryDataSettings("ZoneRegist", true)] = null;

            // ログ
            logger.LogInformation(LogUtility.GetEndLog());
        }
        #endregion コンストラクタ

        #region メソッド
        /// <summary>
        /// 初期化イベント
        /// </summary>
        /// <remarks>
        /// オーバーライド時は base.Init() を実行する必要あり
        /// その他のページのイベントを処理する必要がある場合は必要に応じてオーバーライドする
        /// WindowManagerでのページ遷移直後（マウス操作不可）に処理される
        /// ページ切替が発生してマウス操作可能になった時にページ毎の初期化を行う場合は、WindowManager.ExecuteInitialNavigatedPageを利用する。
        /// </remarks>
        public override void Init()
        {
            // ログ
            logger.LogInformation(LogUtility.GetStartLog());

            // 初期化処理
            base.Init();

            // ログ
            logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// コンテントへのデータのバインドを設定
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            // ログ
            logger.LogInformation(LogUtility.GetStartLog());

            // The DataContext is cleared to null first so that assigning the same object again
            // still counts as a change, and the tree's bindings are evaluated afresh.
            ZoneRegistInfo.ZoneTreeView.DataContext = null;
            // The tree view is bound to the zone data held in the binder's page data, not to the
            // page's own DataContext.
            ZoneRegistInfo.ZoneTreeView.DataContext = binder.PageData.ZoneRegist;

            // ログ
            logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 画面遷移時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>
        /// オーバーライド時はオーバーライド元の先頭行で同名のBaseメソッドを呼ぶ
        /// その他のページのイベントを処理する必要がある場合は必要に応じてオーバーライドする
        /// </remarks>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // 遷移中以外は処理しない
            if (WM.NavigatedPage != this) return;

            // ログ
            logger.LogInformation(LogUtility.GetTransitionToLog(Constant.PageName(e.OriginalSource.GetType().Name)));
        }

        /// <summary>
        /// 画面離脱時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>
        /// オーバーライド時はオーバーライド元の先頭行で同名のBaseメソッドを呼ぶ
        /// その他のページのイベントを処理する必要がある場合は必要に応じてオーバーライドする
        /// </remarks>
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // The base handler runs before the navigated-page check, so base leave handling
            // happens even when this page is not the active one.
            base.OnUnNavigating(sender, e);

            // 遷移中以外は処理しない
            if (WM.NavigatedPage != this) return;

            // 室別登録に登録部位を戻す
            ZoneRegist.SetRoomRegistZone();

            // テキスト入力中のものを反映しておく
            PresentationUtility.TextUpdateSource();

            // データ変更
            WM.IsDocumentDataChanged = WM.IsViewPageDataContextChanged || WM.IsDocumentDataChanged;

            // ログ
            logger.LogInformation(LogUtility.GetTransitionFromLog(Constant.PageName(e.OriginalSource.GetType().Name)));
        }
        #endregion
    }
}

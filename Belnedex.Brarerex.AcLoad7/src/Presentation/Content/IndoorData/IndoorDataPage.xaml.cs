/*
 * The code-behind for the indoor data page. Init shows the condition group tab only while input is
 * locked. SetDataContext binds the page to binder.PageData.IndoorData and returns to the first tab
 * for a new copy. On leaving the page it copies the indoor data through RoomListDc, pushes pending
 * text box edits and folds view changes into the document's changed flag. Navigation and tab
 * selection are logged.
 */
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using AlriDex;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData
{
	public partial class IndoorDataPage : ContentPage
	{
		private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

		public IndoorDataPage(AppWindowManager appWindowManager = null)
			: base(appWindowManager)
        {
            logger.LogInformation(LogUtility.GetStartLog());
            // InitializeComponent and Init run here only when the designer hosts the page.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }

			// Registers a history entry keyed by the string "IndoorData" with a null value.
			this.HistoryDataContextContainer[new HistoryDataSettings("IndoorData")] = null;  //ページ用
            logger.LogInformation(LogUtility.GetEndLog());
        }

		public override void Init()
		{
            logger.LogInformation(LogUtility.GetStartLog());
			base.Init();

            // Collapsed first, so the tab ends up visible only when IsInputLock is true and hidden
            // in every other case.
            this.IndoorConditionGroupTabPage.Visibility = Visibility.Collapsed;

            if(DataManagementSys.IsInputLock) this.IndoorConditionGroupTabPage.Visibility = Visibility.Visible;

            logger.LogInformation(LogUtility.GetEndLog());
		}

        public override void SetDataContext(BindManager binder)
        {
            logger.LogInformation(LogUtility.GetStartLog());

            // HasFlag matches any status that contains NewCopy, and that status resets the view to
            // the first tab.
            if (WM.Status.HasFlag(WindowStatus.NewCopy)) this.tabIndoor.SelectedIndex = 0;

            // WPF does not refresh bindings when DataContext is set to the object it already
            // holds, so clearing it first makes every binding re-evaluate even if IndoorData is
            // the same instance.
            this.DataContext = null;

            this.DataContext = binder.PageData.IndoorData; 
            logger.LogInformation(LogUtility.GetEndLog());
        }

        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // Navigation events reach every page, so only the page being navigated to writes the
            // log entry.
            if (this.WM.NavigatedPage != this) return;    //ナビゲート先だけ

            logger.LogInformation(LogUtility.GetTransitionToLog(Constant.PageName(e.OriginalSource.GetType().Name)));
        }
        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            base.OnUnNavigating(sender, e);
            // base.OnUnNavigating always runs, but the copy and the flag update below happen only
            // for the page being left.
            if (this.WM.NavigatedPage != this) return;    //ナビゲート先だけ

			RoomListDc.CopyIndoorData();

            PresentationUtility.TextUpdateSource();		//TextBoxのテキスト変更が、LostFocus時に入力中のテキストがそのまま適用されるため、ここで入力中のテキストを反映
            // The flag only ever gains true: once the document is marked changed, this line never
            // clears it.
            this.WM.IsDocumentDataChanged = this.WM.IsViewPageDataContextChanged || this.WM.IsDocumentDataChanged;

			logger.LogInformation(LogUtility.GetTransitionFromLog(Constant.PageName(e.OriginalSource.GetType().Name)));
        }

        private void tabIndoor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The exact equality means a status that combines Documenting with other flags logs
            // nothing.
            if (this.WM.Status != WindowStatus.Documenting) return;

            foreach(var item in e.AddedItems)
            {
                // SelectionChanged is a routed event, so selectors nested inside the tabs also
                // raise it. Added items that are not TabItems are skipped.
                TabItem ti = item as TabItem;
                if(ti != null)
                {
                    string s = ti.Header.ToString();
                    logger.LogInformation(LogUtility.GetSelectionTabLog(s));
                }
            }
        }
    }
}

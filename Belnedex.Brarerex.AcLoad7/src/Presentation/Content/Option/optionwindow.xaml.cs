/*
 * Hosts the option dialog. The constructor applies the shared C1FlexGrid style to the window
 * resources, and on Loaded the embedded publicOption control hides its current-folder panel and
 * file-history group when DataManagementSys.IsStartFrom is set. OK closes the dialog with a true
 * result, and tab switches are logged only while the window manager reports menu item selection.
 */
using System.Windows;
using System.Windows.Controls;
using Shapes = System.Windows.Shapes;
using AlriDex.WPF;
using AlriDex.WPF.C1;
using AlriDex.Common; 
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Common;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Option
{
    /// <summary>
    /// OptionWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class OptionWindow : Window, IContent
    {
        /// <summary>
        /// Named after the declaring type, which is found at run time through reflection.
        /// </summary>
        private AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger =
            AlriDex.Common.Logging.CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        public AppWindowManager WM { get; set; } = AppWindowManager.Get("");
        public BindManager BM { get; set; } = BindManager.Get("");

        public OptionWindow()
        {
            InitializeComponent();
            Init();
            Loaded += OptionWindow_Loaded;
            // Logs the end of startup once setup and the Loaded subscription are done.
            logger.LogInformation(LogUtility.GetEndLog("[起動]オプション"));
        }
        public void Init()
        {
            PresentationUtility.SetC1FlexGridStyle(this.Resources);
        }
        public void SetDataContext(BindManager binder)
        {
        }
        private void OptionWindow_Loaded(object sender,RoutedEventArgs e)
        {
            if (DataManagementSys.IsStartFrom)
            {
                publicOption.pnlCurrentFoler.Visibility = Visibility.Collapsed;
                publicOption.grpFileHistory.Visibility = Visibility.Collapsed;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true to its
            // caller.
            DialogResult = true;
            return;
        }

        private void TabControl_SelectionChanged(object sender
            , System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only tab changes made while WM.Status equals メニュー項目選択時 are logged, one entry for
            // each added tab's header.
            if (WM.Status == AlriDex.WPF.WindowStatus.メニュー項目選択時)
            {
                foreach (var item in e.AddedItems)
                {
                    TabItem tabItem = item as TabItem;
                    if (tabItem != null)
                    {
                        string childName = tabItem.Header.ToString();
                        logger.LogInformation(LogUtility.GetSelectionTabLog(childName));
                    }
                }
            }
        }
 
    }
}

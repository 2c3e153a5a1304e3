/*
 * Options dialog window that hosts the general tab as publicOption. The constructor loads the
 * XAML, replaces the FlexGrid styles in the window resources through Init, and attaches the Loaded
 * handler. That handler hides the current-folder panel and the file-history group when
 * DataManagementSys.IsStartFrom is set. The OK button sets DialogResult to true.
 */
using System.Windows;
using System.Windows.Controls;
using Belnedex.Brarerex.AcLoad.Model;
using Belnedex.Brarerex.AcLoad.Common;
using Microsoft.Win32;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using log4net;
using AlriDex.WPF;
using AlriDex.DataUtility;
using AlriDex.WPF.C1;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using AlriDex.WPF.Bind;
using AlriDex.WPF.Control.C1;
using AlriDex.Common;
using System.Windows.Markup;
using System.Web.UI.WebControls;
using C1.WPF;
using C1.C1Preview;
using C1.WPF.FlexGrid;
using C1.WPF.FlexSheet;
using System.Web.Script.Services;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Option
{
    /// <summary>
    /// オプション画面
    /// </summary>
    public partial class OptionWindow : Window, IContent
    {
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The window and bind managers are taken from AppWindowManager.Get and BindManager.Get
        /// when the window is created.
        /// </summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();

        public BindManager BM { get; set; } = BindManager.Get();

        /// <summary>コンストラクタ</summary>
        public OptionWindow()
        {
            logger.Info(LogUtility.GetStartLog());

            InitializeComponent();

            Init();

            this.Loaded += this.OptionWindow_Loaded;

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>初期化</summary>
        public void Init()
        {
            PresentationUtility.SetC1FlexGridStyle(this.Resources); // スタイルの置き換え
        }

        /// <summary>Window用</summary>
        public void SetDataContext(BindManager binder)
        {
            // 何もしない
        }
        #region event

        private void OptionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataManagementSys.IsStartFrom)
            {
                publicOption.pnlCurrentFoler.Visibility = Visibility.Collapsed;
                publicOption.grpFileHistory.Visibility = Visibility.Collapsed;
            }
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }
        #endregion

    }
}

/*
 * General options tab whose two buttons edit the Option object in its DataContext. The search
 * button lets the user pick a folder and writes it to CurrentDocumentFolder. The clear button
 * empties the recent-file list after a Yes answer. Both handlers do nothing when the DataContext
 * is not an Option.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Belnedex.Brarerex.AcLoad.Model;
using Microsoft.Win32;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using log4net;
using AlriDex.WPF;
using AlriDex.DataUtility;
using AlriDex.WPF.C1;
using System.ComponentModel;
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
    /// 一般タブ
    /// </summary>
    public partial class PublicOption : UserControl
    {
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public PublicOption()
        {
            logger.Info(LogUtility.GetStartLog());

            InitializeComponent();

            init();

            logger.Info(LogUtility.GetEndLog());
        }

        private void init()
        {
            btnSearch.Click += btnSearch_Click;
            btnFileHistoryClear.Click += btnFileHistoryClear_Click;
        }

        #region event

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            Option dc = this.DataContext as Option;
            if (dc == null)
            {
                return;
            }

            var browser = new FolderBrowserDialog();
            browser.Description = "設定するフォルダを選んでください。";
            // The dialog opens at the current folder and does not allow new folders. The chosen
            // path is written back only when ShowDialog returns true, so cancelling keeps the old
            // value.
            browser.SelectedPath = dc.CurrentDocumentFolder;
            browser.ShowNewFolderButton = false;

            if (browser.ShowDialog(Window.GetWindow(this)) == true)
                dc.CurrentDocumentFolder = browser.SelectedPath;
        }

        private void btnFileHistoryClear_Click(object sender, RoutedEventArgs e)
        {
            // DataContext取得
            if (!(this.DataContext is Option))
                return;

            // Only a No answer cancels. On Yes, the history is replaced by a new empty list, which
            // runs the FileHistrys setter instead of emptying the old list in place.
            if (MessageBox.Show("最近使ったファイルの一覧をクリアします。", "", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            (this.DataContext as Option).FileHistrys = new List<string>();
        }

        #endregion
    }
}

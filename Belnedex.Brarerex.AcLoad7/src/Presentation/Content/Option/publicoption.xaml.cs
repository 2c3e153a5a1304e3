/*
 * Handles the two buttons of the public option page, both acting on the Option bound as
 * DataContext and doing nothing when no Option is bound. Search lets the user pick an existing
 * folder, starting at the current one, and writes it to CurrentDocumentFolder; the clear button
 * asks for confirmation and then replaces FileHistrys with an empty list.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using AlriDex.Common;
using AlriDex.WPF;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Shapes = System.Windows.Shapes;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Option
{
    /// <summary>
    /// PublicOption.xaml の相互作用ロジック
    /// </summary>
    public partial class PublicOption : UserControl
    {
        public PublicOption()
        {
            InitializeComponent();
            init();
        }

        private void init()
        {
            btnSearch.Click += btnSearch_Click;
            btnFileHistoryClear.Click += btnFileHistoryClear_Click;
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            Option objOption = this.DataContext as Option;
            if (objOption == null)
            {
                return;
            }
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = "設定するフォルダを選んでください。";
            dlg.SelectedPath = objOption.CurrentDocumentFolder;
            dlg.ShowNewFolderButton = false;
            // The path is written back only when the dialog returns true, so cancelling leaves the
            // folder unchanged.
            if (dlg.ShowDialog(Window.GetWindow(this)) == true)
            {
                objOption.CurrentDocumentFolder = dlg.SelectedPath;
            }
        }

        private void btnFileHistoryClear_Click(object sender, RoutedEventArgs e)
        {
            Option objOption = this.DataContext as Option;
            if (objOption == null)
            {
                return;
            }
            // 最近使ったファイルの一覧をクリアしますか？
            if (MessageBox.Show("最近使ったファイルの一覧をクリアします。", "", MessageBoxButton.YesNo , MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }
            // A new list is assigned rather than clearing the old one, so the property setter
            // runs.
            objOption.FileHistrys = new List<string>();
        }
    }
}

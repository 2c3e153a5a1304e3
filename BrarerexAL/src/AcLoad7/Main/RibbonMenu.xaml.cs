using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;

namespace Belnedex.Brarerex.AcLoad7.Main
{
  /// <summary>
  /// RibbonMenu.xaml の相互作用ロジック
  /// The buttons raise the commands that MainWindow and the pages bind; MainWindow shows and hides
  /// the page groups (grp*) and trims the menu in service mode.
  /// </summary>
  public partial class RibbonMenu : UserControl
  {
    public RibbonMenu()
    {
      InitializeComponent();
    }

    /// <summary>
    /// 一括変更チェックを設定に合わせる
    /// </summary>
    private void RibbonMenu_Loaded(object sender, RoutedEventArgs e)
    {
      // The settings are loaded when the MainWindow creates its BindManager, before the window loads.
      var bm = BindManager.Get("");
      if (bm != null && bm.Settings != null)
      {
        this.chkBulkChange.IsChecked = bm.Settings.SettingInfo.IsBulkChangeStructure;
        this.chkCheckVersion.IsChecked = bm.Settings.SettingInfo.IsStartingUpdateCheck;
      }
    }

    /// <summary>
    /// 最近使ったファイルの一覧を更新
    /// </summary>
    private void rbnApplicationMenu_DropDownOpened(object sender, System.EventArgs e)
    {
      var bm = BindManager.Get("");
      this.rbnGalleyCategory.ItemsSource = bm != null && bm.Settings != null
        ? new List<string>(bm.Settings.SettingInfo.FileHistrys)
        : null;
    }

    /// <summary>
    /// 最近使ったファイルを開く (ApplicationCommands.Open と同じ手順で、選んだファイルを読み込む)
    /// </summary>
    private void rbnGalley_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      var filePath = e.NewValue as string;
      if (filePath == null)
      {
        return;
      }
      // Cleared so that the same file can be picked again.
      this.rbnGalley.SelectedItem = null;
      this.rbnApplicationMenu.IsDropDownOpen = false;

      var mainWindow = Window.GetWindow(this) as MainWindow;
      if (mainWindow == null || !mainWindow.TryFileSave())
      {
        return;
      }
      bool isFileLoad = mainWindow.FileLoad(filePath);
      mainWindow.SetPage(isFileLoad, filePath);
    }
  }
}

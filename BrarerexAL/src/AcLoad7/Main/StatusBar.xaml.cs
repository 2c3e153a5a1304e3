using System.Windows;
using System.Windows.Controls;
using AlriDex.Common;
using AlriDex.Common.Notify.Controls;

namespace Belnedex.Brarerex.AcLoad7.Main
{
  /// <summary>
  /// StatusBar.xaml の相互作用ロジック
  /// MainWindow sets this control as WM.Notificator. A notification changes only the parts it
  /// carries: Message, C1Sum and Progress left null keep what is shown.
  /// </summary>
  public partial class StatusBar : UserControl, INotificator
  {
    public StatusBar()
    {
      InitializeComponent();
    }

    /// <summary>
    /// 通知を表示する
    /// </summary>
    /// <param name="notification">通知内容</param>
    public void Notify(Notification notification)
    {
      if (notification == null)
      {
        return;
      }

      if (notification.Message != null)
      {
        this.tbkMessage.Text = notification.Message;
      }

      if (notification.C1Sum != null)
      {
        this.tbkC1Sum.Text = notification.C1Sum;
      }

      var progress = notification.Progress;
      if (progress != null)
      {
        // IsHidden counts only for NotificationType.None; Rate and Text are not read while indeterminate.
        if (progress.IsHidden && notification.Type == NotificationType.None)
        {
          this.prgProgress.IsIndeterminate = false;
          this.prgProgress.Visibility = Visibility.Collapsed;
          this.tbkProgress.Text = "";
        }
        else if (progress.IsIndeterminate)
        {
          this.prgProgress.IsIndeterminate = true;
          this.prgProgress.Visibility = Visibility.Visible;
          this.tbkProgress.Text = "";
        }
        else
        {
          this.prgProgress.IsIndeterminate = false;
          this.prgProgress.Value = progress.Rate;
          this.prgProgress.Visibility = Visibility.Visible;
          this.tbkProgress.Text = progress.Text ?? "";
        }
      }
    }
  }
}

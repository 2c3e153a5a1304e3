/*
 * Shows a progress window with a text line, a progress bar that is either determinate or
 * indeterminate, and an optional Cancel button. The constructor stores the initial text and flags
 * and wires events through Init, and the stored text and value reach the controls once the window
 * has loaded. While work runs, callers update TextProgress and ProgressValue and subscribe to
 * Cancel to learn that the user asked to stop.
 */
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad6.Model.Services;
using Belnedex.Brarerex.AcLoad6.Model.Session;
using Belnedex.Brarerex.AcLoad6.Model.Utility;
using Belnedex.Brarerex.AcLoad6.Model.WebServices;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Progress
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window
    {
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Initial text and last requested value, kept so Window_Loaded and the TextProgress setter
        /// can apply them after the controls exist.
        /// </summary>
        private string textProgress;
        private double progressValue;
        private bool isCancelSupport = true;


        public ProgressWindow(string title, string textProgress, bool isIndeterminate, bool isCancelSupport)
        {
            logger.Info(LogUtility.GetStartLog());

            InitializeComponent();

            if (title != null)
            {
                this.Title = title;
            }
            this.textProgress = textProgress;
            this.ProgressBar.IsIndeterminate = isIndeterminate;
            this.isCancelSupport = isCancelSupport;
            this.Init();

            logger.Info(LogUtility.GetEndLog());
        }

        public void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            // Removing before adding keeps Window_Loaded from being attached twice if Init is
            // called again; the other handlers are added without that guard.
            this.Loaded -= new RoutedEventHandler(Window_Loaded);
            this.Loaded += new RoutedEventHandler(Window_Loaded);
            this.ContentRendered += new EventHandler(Window_ContentRendered);
            this.Closed += new EventHandler(Window_Closed);
            this.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

            if (this.isCancelSupport)
            {
                btnCancel.Visibility = Visibility.Visible;
            }
            else
            {
                btnCancel.Visibility = Visibility.Hidden;
            }

            // AppStarting still lets the user click Cancel, while Wait shows that nothing can be
            // done until the work ends.
            this.Cursor = (isCancelSupport)
                ? Cursors.AppStarting
                : Cursors.Wait;

            logger.Info(LogUtility.GetEndLog());
        }

        public string TextProgress
        {
            get { return tbkProgress.Text; }
            set
            {
                // 引数がnull、emptyの場合はスペース
                if ((value == null) || (value.Length == 0))
                {
                    value = " ";
                }

                // 同じならば更新しない
                if (value != tbkProgress.Text)
                {
                    tbkProgress.Text = value;

                    // A text change also re-applies the last value given to ProgressValue, but
                    // only to a determinate bar; an indeterminate bar keeps its value untouched.
                    if (!ProgressBar.IsIndeterminate)
                    {
                        ProgressBar.Value = progressValue;
                    }

                    // ProgressBarを更新する
                    ProgressBar.UpdateLayout();
                }
            }
        }

        public double ProgressValue
        {
            get { return ProgressBar.Value; }
            set
            {
                // The value is remembered even when unchanged or when the bar is indeterminate, so
                // Window_Loaded and later text changes can still apply it.
                this.progressValue = value;

                // 同じならば更新しない
                if (value != ProgressBar.Value)
                {
                    if (!ProgressBar.IsIndeterminate)
                    {
                        ProgressBar.Value = value;
                    }
                    ProgressBar.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Runs both setters with the constructor's values: a null or empty text becomes a single
        /// space, and the value is whatever ProgressValue last received, 0 if it was never set.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // タイトル設定
            this.TextProgress = this.textProgress;

            // プログレスパラメータ設定
            this.ProgressValue = this.progressValue;

        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.UpdateLayout();
        }

        /// <summary>
        /// 閉じた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // カーソルを元に戻す
            this.Cursor = Cursors.AppStarting;
        }

        public event EventHandler Cancel;


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Disabling first means a second click cannot raise Cancel again while the caller
            // reacts.
            this.btnCancel.IsEnabled = false;
            Cancel(this, EventArgs.Empty);
        }

    }
}

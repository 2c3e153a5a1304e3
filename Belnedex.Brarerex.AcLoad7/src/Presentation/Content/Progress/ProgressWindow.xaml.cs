/*
 * Shows a progress dialog whose text, bar value and optional cancel button are driven from
 * outside. The constructor stores the initial text and flags and calls Init, which wires the
 * window events and picks the cancel button's visibility and the cursor. The text only reaches the
 * screen when Loaded fires. TextProgress and ProgressValue write straight to the named controls
 * and share the progressValue field, so a text change reapplies the last reported value. Clicking
 * cancel disables the button and raises Cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

// 名前空間
namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress
{
    /// <summary>
    /// プログレスウインドウクラス
    /// </summary>
    public partial class ProgressWindow : System.Windows.Window
    {
        /// <summary>
        /// キャンセルイベント
        /// </summary>
        public event EventHandler Cancel;
        /// <summary>
        /// キャンセルサポートフラグ
        /// </summary>
        private bool isCancelSupport = true;

        /// <summary>
        /// 進捗文字列
        /// </summary>
        public string TextProgress
        {
            get { return this.tbkProgress.Text; }
            set
            {
                // Null or empty text becomes a single space, so the text block never goes empty
                // and repeated null sets compare equal and do nothing.
                if (value == null || value.Length == 0) { value = " "; }
                if (value != this.tbkProgress.Text)
                {
                    this.tbkProgress.Text = value;
                    // A text change also pushes the last stored progressValue onto a determinate
                    // bar; an indeterminate bar's Value is left alone.
                    if (!this.ProgressBar.IsIndeterminate)
                    {
                        this.ProgressBar.Value = this.progressValue;
                    }
                    this.ProgressBar.UpdateLayout();
                }
            }
        }
        /// <summary>
        /// 進捗値文字列
        /// </summary>
        private string textProgress;
        /// <summary>
        /// 進捗値
        /// </summary>
        public double ProgressValue
        {
            get { return this.ProgressBar.Value; }
            set
            {
                // The value is stored even when it matches the bar or the bar is indeterminate, so
                // the getter, which reads the bar, can differ from it: on an indeterminate bar,
                // setting 40 leaves ProgressValue returning the bar's earlier value while
                // progressValue holds 40.
                this.progressValue = value;

                if (value != this.ProgressBar.Value)
                {
                    if (!this.ProgressBar.IsIndeterminate)
                    {
                        this.ProgressBar.Value = value;
                    }
                    this.ProgressBar.UpdateLayout();
                }
            }
        }
        /// <summary>
        /// 進捗値
        /// </summary>
        private double progressValue;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="textProgress">進捗文字列</param>
        /// <param name="isIndeterminate">不確定フラグ</param>
        /// <param name="isCancelSupport">キャンセルサポートフラグ</param>
        public ProgressWindow(string title, string textProgress, bool isIndeterminate, bool isCancelSupport)
        {
            InitializeComponent();
            if (title != null) { this.Title = title; }
            // Held until Window_Loaded, the first place this text is written to tbkProgress.
            this.textProgress = textProgress;
            ProgressBar.IsIndeterminate = isIndeterminate;
            this.isCancelSupport = isCancelSupport;
            Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // 各ボタンにイベントハンドラ登録
            this.Loaded -= new RoutedEventHandler(Window_Loaded);
            // Loaded is removed before being added, so calling Init again still leaves one Loaded
            // handler.
            this.Loaded += new RoutedEventHandler(Window_Loaded);
            this.ContentRendered += new EventHandler(Window_ContentRendered);
            this.Closed += Window_Closed;
            this.btnCancel.Click += btnCancel_Click;

            // キャンセルボタンの表示
            if (this.isCancelSupport)
            {
                this.btnCancel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the button's layout slot, so the layout is the
                // same with or without cancel support.
                this.btnCancel.Visibility = System.Windows.Visibility.Hidden;
            }
            // AppStarting (arrow with busy indicator) is used while cancel is offered, Wait (busy
            // only) when it is not.
            this.Cursor = this.isCancelSupport ? System.Windows.Input.Cursors.AppStarting : System.Windows.Input.Cursors.Wait;
        }


        /// <summary>
        /// Window_Loadedイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the text given to the constructor; no value has been reported before the
            // window loads, so the bar starts at 0 here.
            this.TextProgress = this.textProgress;
            // Reassigning the stored value brings the bar in line with any ProgressValue set
            // before the window loaded; the setter skips the write when the bar already shows it.
            this.ProgressValue = this.progressValue;
        }

        /// <summary>
        /// Window_ContentRenderedイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        void Window_ContentRendered(object sender, EventArgs e)
        {
            this.UpdateLayout();
        }

        /// <summary>
        /// Window_Closedイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Once closed, the window cursor goes back to AppStarting whether it was Wait or
            // AppStarting.
            this.Cursor = System.Windows.Input.Cursors.AppStarting;
        }

        /// <summary>
        /// キャンセルボタンクリックイベントハンドラ
        /// </summary>
        /// <param name="sender">センダ</param>
        /// <param name="e">イベント引数</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled before Cancel is raised, so further clicks cannot raise it
            // again.
            this.btnCancel.IsEnabled = false;
            this.Cancel(this, EventArgs.Empty);
        }
    }
}

/*
 * Runs a piece of work on a BackgroundWorker while a modal progress window is shown, and passes
 * the work's progress reports on to that window and to subscribers. RunWorkerAsync builds the
 * worker and the window, then blocks in ShowDialog. The window's ContentRendered starts the
 * worker, and the DoWork event runs on the worker thread. ReportProgress calls come back as
 * ProgressChanged, and completion closes the window so ShowDialog returns and the worker is
 * disposed. A cancel from the window is recorded in CancellationPending for the DoWork handler to
 * poll, and Result holds e.Result once the work ends.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress
{
    public class AnotherThreadProgress
    {
        // Held as object so the class loads where the window type cannot (the work and its reports
        // need no window).
        private ProgressWindow progressWindow { get => (ProgressWindow)progressWindowObject; set => progressWindowObject = value; }
        private object progressWindowObject;
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// Kept until the window has rendered, and then passed to the worker.
        /// </summary>
        private object runWorkerAsyncArgment;

        /// <summary>
        /// Set by the window's cancel and cleared at each run; once set, text and value reports no
        /// longer change the window.
        /// </summary>
        private bool cancellationPending = false;
        /// <summary>
        /// キャンセルが指示されているかを取得します。
        /// </summary>
        public bool CancellationPending => this.cancellationPending;

        /// <summary>
        /// Cleared at each run and filled from DoWorkEventArgs.Result when the DoWork handler
        /// returns.
        /// </summary>
        private object result = null;
        /// <summary>
        /// 処理結果を取得します。
        /// </summary>
        public object Result => this.result;

        /// <summary>
        /// バックグラウンドタスクを開始し、プログレスバーを表示します。
        /// </summary>
        /// <param name="owner">プログレスバーのオーナーウインドウを指定します。</param>
        /// <param name="progressWindowTitle">プログレスバーの表題を指定します。</param>
        /// <param name="firstTextProgress">プログレス情報の最初のテキストを指定します。</param>
        /// <param name="isIndeterminate">プログレスバーを不定状態で表示するかどうかを指定します。</param>
        /// <param name="isCancellable">キャンセル可能としにうるかどうかを指定します。</param>
        /// <param name="argment">DoWorkイベントに引き渡す引数を指定します。</param>
        public void RunWorkerAsync(Window ownerWindow, string progressWindowTitle, string firstTextProgress, bool isIndeterminate, bool isCancelSupport, object argment)
        {
            // Reset for each run so that a cancel or result from an earlier run does not carry
            // over.
            this.runWorkerAsyncArgment = argment;
            this.cancellationPending = false;
            this.result = null;

            this.backgroundWorker = new BackgroundWorker();
            this.backgroundWorker.WorkerReportsProgress = true;
            // CancelAsync on the worker throws InvalidOperationException when this is false.
            this.backgroundWorker.WorkerSupportsCancellation = isCancelSupport;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);

            this.progressWindow = new ProgressWindow(progressWindowTitle, firstTextProgress, isIndeterminate, isCancelSupport);
            // The worker starts only after the window's first render, so the dialog is on screen
            // before any report arrives.
            this.progressWindow.ContentRendered += new EventHandler(progressWindow_ContentRendered);

            this.progressWindow.Cancel += new EventHandler(progressWindow_Cancel);

            if (ownerWindow != null)
            {
                this.progressWindow.Owner = ownerWindow;
            }
            // ShowDialog blocks here until the completion handler closes the window; after that
            // the worker is disposed and the references are cleared.
            this.progressWindow.ShowDialog();

            this.progressWindow = null;
            this.backgroundWorker.Dispose();
            this.backgroundWorker = null;
        }

        /// <summary>
        /// 別スレッドの処理で報告された値を最上位スレッドに報告します。
        /// </summary>
        public void ReportProgress(bool hide)
        {
            // Sends no text or value, with cancel off; with hide true the window is hidden, and
            // with false only the cancel button is disabled.
            ReportProgress(null, null, false, hide);
        }

        /// <summary>
        /// 別スレッドの処理で報告された値を最上位スレッドに報告します。
        /// </summary>
        /// <param name="progressText">プログレス情報のテキストを指定します。</param>
        /// <param name="canCancel">キャンセル可能かどうかを指定します。</param>
        public void ReportProgress(string progressText, bool canCancel = true)
        {
            // The null argument selects the overload without a bar value, so the bar keeps its
            // value.
            ReportProgress(progressText, null, canCancel, false);
        }

        /// <summary>
        /// 別スレッドの処理で報告された値を最上位スレッドに報告します。
        /// </summary>
        /// <param name="progressText">プログレス情報のテキストを指定します。</param>
        /// <param name="progressValue">プログレスバーの値を指定します。</param>
        /// <param name="canCancel">キャンセル可能かどうかを指定します。</param>
        public void ReportProgress(string progressText, double progressValue, bool canCancel = true)
        {
            ReportProgress(progressText, progressValue, null, canCancel, false);
        }

        /// <summary>
        /// 別スレッドの処理で報告された値を最上位スレッドに報告します。
        /// </summary>
        /// <param name="progressText">プログレス情報のテキストを指定します。</param>
        /// <param name="argment">ProgressChangedイベントに渡す引数を指定します。</param>
        /// <param name="canCancel">キャンセル可能かどうかを指定します。</param>
        /// <param name="hide">プログレスバーを非表示にするかどうかを指定します。</param>
        public void ReportProgress(string progressText, object argment, bool canCancel = true, bool hide = false)
        {
            // After RunWorkerAsync returns the worker is null, so later reports are dropped
            // silently.
            if (this.backgroundWorker != null)
            {
                // The percentage is always 0; the text, the value and the flags travel in
                // UserState instead.
                this.backgroundWorker.ReportProgress(0, new ReportProgressArgment(progressText, argment, canCancel, hide));
            }
        }

        /// <summary>
        /// プログレスバーに表示する値を含めて、別スレッドの処理で報告された値を最上位スレッドに報告します。
        /// </summary>
        /// <param name="progressText">プログレス情報のテキストを指定します。</param>
        /// <param name="progressValue">プログレスバーの値を指定します。</param>
        /// <param name="argment">ProgressChangedイベントに渡す引数を指定します。</param>
        /// <param name="canCancel">キャンセル可能かどうかを指定します。</param>
        /// <param name="hide">プログレスバーを非表示にするかどうかを指定します。</param>
        public void ReportProgress(string progressText, double progressValue, object argment, bool canCancel = true, bool hide = false)
        {
            if (this.backgroundWorker != null)
            {
                this.backgroundWorker.ReportProgress(0, new ReportProgressArgment(progressText, progressValue, argment, canCancel, hide));
            }
        }


        /// <summary>
        /// 別スレッドの処理を行うメソッドを設定します。
        /// </summary>
        public event DoWorkEventHandler DoWork;

        /// <summary>
        /// 進捗状況を報告を行うメソッドを設定します。
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        #region イベント

        private void progressWindow_ContentRendered(object sender, EventArgs e)
        {
            // The argument stored by RunWorkerAsync is handed on as DoWorkEventArgs.Argument.
            this.backgroundWorker.RunWorkerAsync(this.runWorkerAsyncArgment);
        }

        private void progressWindow_Cancel(object sender, EventArgs e)
        {
            // Only the first cancel shows the cancelling text and requests cancellation; later
            // ones just keep the flag set.
            if (this.backgroundWorker.CancellationPending == false)
            {
                this.progressWindow.TextProgress = "キャンセル中...";
                this.backgroundWorker.CancelAsync();
            }
            this.cancellationPending = true;
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on the worker thread. If the handler throws, the assignment below is
            // skipped and Result stays null, and the window still closes.
            DoWork(this, e);
            this.result = e.Result;
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Any other UserState is forwarded to subscribers unchanged.
            var reportProgressArgment = e.UserState as ReportProgressArgment;
            if (reportProgressArgment != null)
            {
                // Window updates need a live window; subscribers are notified either way.
                if (this.progressWindow != null)
                {
                    if (reportProgressArgment.Hide)
                    {
                        this.progressWindow.Hide();
                    }
                    else
                    {
                        // The cancel button state follows every report that does not hide the
                        // window, even after a cancel.
                        this.progressWindow.btnCancel.IsEnabled = reportProgressArgment.CanCancel;

                        // After a cancel, text and value stay frozen so the cancelling message
                        // remains visible.
                        if (this.cancellationPending == false)
                        {
                            if (reportProgressArgment.ProgressText != null)
                            {
                                this.progressWindow.TextProgress = reportProgressArgment.ProgressText;
                            }
                            if (reportProgressArgment.ProgressValue != null)
                            {
                                this.progressWindow.ProgressValue = reportProgressArgment.ProgressValue.Value;
                            }
                        }
                    }
                }

                // Subscribers receive the inner argument, not the wrapper.
                this.ProgressChanged(this, new ProgressChangedEventArgs(e.ProgressPercentage, reportProgressArgment.Argment));
            }
            else
            {
                this.ProgressChanged(this, e);
            }
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.progressWindow != null)
            {
                this.progressWindow.Close();
            }
        }

        #endregion イベント

        #region ネスト

        /// <summary>
        /// 別スレッドの処理で報告された値
        /// </summary>
        protected class ReportProgressArgment
        {
            public readonly string ProgressText;
            public readonly double? ProgressValue;
            public readonly object Argment;
            public readonly bool Hide;
            /// <summary>
            /// Both constructors overwrite this initializer.
            /// </summary>
            public readonly bool CanCancel = true;

            public ReportProgressArgment(string progressText, object argment, bool canCancel, bool hide)
            {
                this.ProgressText = progressText;
                // A null value tells the progress handler to leave the bar unchanged.
                this.ProgressValue = null;
                this.Argment = argment;
                this.CanCancel = canCancel;
                this.Hide = hide;
            }
            public ReportProgressArgment(string progressText, double progressValue, object argment, bool canCancel, bool hide)
            {
                this.ProgressText = progressText;
                this.ProgressValue = progressValue;
                this.Argment = argment;
                this.CanCancel = canCancel;
                this.Hide = hide;
            }
        }

        #endregion ネスト
    }
}

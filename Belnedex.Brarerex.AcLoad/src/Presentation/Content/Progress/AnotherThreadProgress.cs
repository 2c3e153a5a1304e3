/*
 * Runs caller-supplied work on a BackgroundWorker while a modal progress window is shown, and
 * passes progress and cancellation between the two. RunWorkerAsync builds a new worker and window,
 * then blocks in ShowDialog. The worker starts only once the window has rendered, and its
 * completion closes the window, which lets RunWorkerAsync dispose the worker and return. The work
 * calls the ReportProgress overloads, which pack text, value, cancel state and a caller object
 * into ReportProgressArgment; the ProgressChanged handler applies these to the window and raises
 * ProgressChanged again. Result and CancellationPending can still be read after the run.
 */
using C1.WPF.FlexGrid;
using System;
using System.ComponentModel;
using System.Windows;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Progress
{
    /// <summary>
    /// 別スレッドで処理を行う場合の進捗状況表示クラス
    /// </summary>
    public class AnotherThreadProgress
    {
        private ProgressWindow progressWindow;
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Held from RunWorkerAsync until the window first renders, when it is handed to the
        /// worker.
        /// </summary>
        private object runWorkerAsyncArgment;
        /// <summary>
        /// Set on the UI thread when the user clicks cancel, read by the work through
        /// CancellationPending, and reset at the start of each run.
        /// </summary>
        private bool cancellationPending;
        /// <summary>
        /// Copied from DoWorkEventArgs.Result after the DoWork handlers return; it stays null if
        /// they throw.
        /// </summary>
        private object result;

        public bool CancellationPending
        {
            get
            {
                return this.cancellationPending;
            }
        }

        public object Result
        {
            get
            {
                return this.result;
            }
        }

        /// <summary>
        /// バックグラウンドの処理を開始し、進捗ウィンドウを表示する。
        /// </summary>
        /// <param name="ownerWindow">進捗ウィンドウのオーナーウィンドウ</param>
        /// <param name="progressWindowTitle">進捗ウィンドウのタイトル</param>
        /// <param name="firstTextProgress">最初に進捗ウィンドウに表示する処理文字列</param>
        /// <param name="isIndeterminate">進捗バーをIndeterminateモードにするかどうか</param>
        /// <param name="isCancelSupport">中止をサポートするかどうか</param>
        /// <param name="argment">バックグラウンド処理の引数となるオブジェクト</param>
        public void RunWorkerAsync(Window ownerWindow, string progressWindowTitle, string firstTextProgress, bool isIndeterminate, bool isCancelSupport, object argment)
        {
            // Resetting here keeps a reused instance from carrying over the last run's cancel flag
            // or result.
            this.runWorkerAsyncArgment = argment;
            this.cancellationPending = false;
            this.result = null;

            // バックグラウンド処理の準備
            this.backgroundWorker = new BackgroundWorker();
            // BackgroundWorker.ReportProgress throws unless this is true. Cancel support follows
            // isCancelSupport, and CancelAsync throws InvalidOperationException when it is false.
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = isCancelSupport;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);

            // 進捗ウィンドウの表示
            progressWindow = new ProgressWindow(progressWindowTitle, firstTextProgress, isIndeterminate, isCancelSupport);
            progressWindow.ContentRendered += new EventHandler(progressWindow_ContentRendered);
            progressWindow.Cancel += new EventHandler(progressWindow_Cancel);

            if (ownerWindow != null)
            {
                progressWindow.Owner = ownerWindow;
            }

            // Blocks until the window closes, normally from backgroundWorker_RunWorkerCompleted.
            // After that the worker is set to null, so later ReportProgress calls do nothing.
            progressWindow.ShowDialog();

            // 進捗ウィンドウ、バックグラウンド処理の後始末
            this.progressWindow = null;
            this.backgroundWorker.Dispose();
            this.backgroundWorker = null;
        }

        /// <summary>
        /// 進捗バーの内容を変更せずに進捗ウィンドウを非表示または再表示する
        /// </summary>
        /// <param name="hide">trueなら非表示、falseなら表示</param>
        public void ReportProgress(bool hide)
        {
            // Passes canCancel as false. With hide true the handler only hides the window. With
            // hide false it disables the cancel button, and because text and value are null it
            // changes nothing else.
            this.ReportProgress(null, null, false, hide);
        }

        /// <summary>
        /// 進捗バー文字列を表示する。
        /// </summary>
        /// <param name="progressText">進捗バー文字列</param>
        /// <param name="canCancel">ユーザによる中止処理を受け付けるかどうか</param>
        public void ReportProgress(string progressText, bool canCancel = true)
        {
            // The null is taken as the object argument, so this call goes to the four-parameter
            // overload and leaves the progress value unchanged.
            this.ReportProgress(progressText, null, canCancel, false);
        }

        /// <summary>
        /// 進捗バー文字列を表示し、進捗値を更新する。
        /// </summary>
        /// <param name="progressText">進捗バー文字列</param>
        /// <param name="progressValue">進捗値(0-100)</param>
        /// <param name="canCancel">ユーザによる中止処理を受け付けるかどうか</param>
        public void ReportProgress(string progressText, double progressValue, bool canCancel = true)
        {
            // Passes no caller object. The value is used as given; the documented 0-100 range is
            // not checked.
            this.ReportProgress(progressText, progressValue, null, canCancel, false);
        }

        /// <summary>
        /// 進捗バー文字列を表示し、進捗値を更新する。
        /// </summary>
        /// <param name="progressText">進捗バー文字列</param>
        /// <param name="argment">ProgressChangedイベントのパラメータにセットするオブジェクト</param>
        /// <param name="canCancel">ユーザによる中止処理を受け付けるかどうか</param>
        public void ReportProgress(string progressText, object argment, bool canCancel = true, bool hide = false)
        {
            // Ignored when no run is active. The percentage is always 0, because the real value
            // travels in ReportProgressArgment.ProgressValue.
            if (this.backgroundWorker != null)
            {
                this.backgroundWorker.ReportProgress(0, new ReportProgressArgment(progressText, argment, canCancel, hide));
            }
        }

        /// <summary>
        /// 進捗バー文字列を表示し、進捗値を更新する。
        /// </summary>
        /// <param name="progressText">進捗バー文字列</param>
        /// <param name="progressValue">進捗値(0-100)</param>
        /// <param name="argment">ProgressChangedイベントのパラメータにセットするオブジェクト</param>
        /// <param name="canCancel">ユーザによる中止処理を受け付けるかどうか</param>
        public void ReportProgress(string progressText, double progressValue, object argment, bool canCancel = true, bool hide = false)
        {
            if (this.backgroundWorker != null)
            {
                this.backgroundWorker.ReportProgress(0, new ReportProgressArgment(progressText, progressValue, argment, canCancel, hide));
            }
        }

        /// <summary>
        /// 別スレッドで処理を行うイベント
        /// </summary>
        public event DoWorkEventHandler DoWork;

        /// <summary>
        /// 進捗変化イベント
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// 進捗状況ウィンドウがレンダリングされたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void progressWindow_ContentRendered(object sender, EventArgs e)
        {
            // Starting the work here, not in RunWorkerAsync, means the window has been drawn
            // before the first progress report arrives.
            this.backgroundWorker.RunWorkerAsync(this.runWorkerAsyncArgment);
        }

        /// <summary>
        /// 進捗状況ウィンドウの処理中止クリック時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void progressWindow_Cancel(object sender, EventArgs e)
        {
            // Repeated clicks change the text and call CancelAsync only once, but the local flag
            // is set on every click. The work stops only if it checks CancellationPending itself.
            if (!this.backgroundWorker.CancellationPending)
            {
                this.progressWindow.TextProgress = "キャンセル中...";
                this.backgroundWorker.CancelAsync();
            }
            this.cancellationPending = true;
        }

        /// <summary>
        /// 別スレッド処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. BackgroundWorker catches an exception thrown by a handler
            // and passes it to RunWorkerCompleted as Error, which is not read here; the window
            // still closes and Result stays null.
            this.DoWork.Invoke(this, e);
            this.result = e.Result;
        }

        /// <summary>
        /// 別スレッド進捗表示変更イベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // This event comes on the thread that started the worker, which is the window's UI
            // thread, so the window is changed directly.
            ReportProgressArgment arg = e.UserState as ReportProgressArgment;
            if (arg != null)
            {
                if (this.progressWindow != null)
                {
                    if (arg.Hide)
                    {
                        this.progressWindow.Hide();
                    }
                    else
                    {
                        // Every report that does not hide the window sets the cancel button's
                        // state.
                        this.progressWindow.btnCancel.IsEnabled = arg.CanCancel; // 進捗表示機能が中断要求を受けたらUIを再描画してもキャンセルボタンをクリックできない様にする。

                        // After a cancel request, text and value are no longer updated, so
                        // "キャンセル中..." stays on screen.
                        if (!cancellationPending)
                        {
                            if (arg.ProgressText != null)
                            {
                                this.progressWindow.TextProgress = arg.ProgressText;
                            }
                            if (arg.ProgressValue != null)
                            {
                                this.progressWindow.ProgressValue = (double)arg.ProgressValue;
                            }
                        }
                    }
                }
                // Subscribers get the caller's object as UserState, not the wrapper; the
                // percentage is 0.
                this.ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(e.ProgressPercentage, arg.Argment));
            }
            else
            {
                // Any other user state is passed on unchanged.
                this.ProgressChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// 別スレッド処理終了時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.progressWindow != null)
            {
                // Closing the window ends ShowDialog in RunWorkerAsync, whether the work finished,
                // was cancelled or threw.
                this.progressWindow.Close();
            }
        }

        /// <summary>
        /// ProgressChangedイベントの引数に指定している構造体
        /// </summary>
        protected class ReportProgressArgment
        {
            public readonly string ProgressText;
            public readonly double? ProgressValue;
            public readonly object Argment;
            public readonly bool Hide;
            /// <summary>
            /// Both constructors overwrite this initial value.
            /// </summary>
            public readonly bool CanCancel = true; // 進捗表示機能でキャンセルボタンが操作できるかどうか

            /// <summary>
            /// Used when no progress value is given; ProgressValue stays null, so the window keeps
            /// its current value.
            /// </summary>
            public ReportProgressArgment(string progressText, object argment, bool canCancel, bool hide)
            {
                this.ProgressText = progressText;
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
    }
}

/*
 * Writes an aggregated TSV for a list of zone IDs to a file on a background worker that shows a
 * progress window. TryOutputTSVFileItems packs its parameters into an
 * OutputFileRunWorkerAsyncArgument, attaches the handlers and starts AnotherThreadProgress. The
 * DoWork handler runs the load calculation first when it has not been done, then, unless
 * cancelled, builds the TSV text and writes it in Shift_JIS. Success or failure comes back through
 * the Status property of that same argument object, and the caller returns it.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.IO;
using System.ComponentModel;

using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress;

using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Microsoft.VisualBasic.FileIO;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.TSV
{
    /// <summary>
    /// TSVファイル入出力に関する管理クラス
    /// </summary>
    public static class TSVManager
    {
        static AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger = CustomLogManager.GetLogger(
             System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// 引数クラス
        /// </summary>
        public class RunWorkerAsyncArgument
        {
            /// <summary>
            /// False until it is assigned, so an argument that no work touched reports failure.
            /// </summary>
            private bool status;

            /// <summary>
            /// 処理結果
            /// </summary>
            public bool Status
            {
                get
                {
                    return this.status;
                }
                set
                {
                    this.status = value;
                }
            }
        }

        /// <summary>
        /// ファイル入出力クラス
        /// </summary>
        public class OutputFileRunWorkerAsyncArgument : RunWorkerAsyncArgument
        {
            // ZONE ID リスト
            private List<int> zoneIDList;

            // 計算したかどうか
            private bool isCalculated;

            // 処理するファイルのパス
            private string outputFilePath;

            /// <summary>
            /// ZONE ID リスト
            /// </summary>
            public List<int> ZoneIDList
            {
                get
                {
                    return this.zoneIDList;
                }
            }

            /// <summary>
            /// 計算したかどうか
            /// </summary>
            public bool IsCalculated
            {
                get
                {
                    return this.isCalculated;
                }
                set
                {
                    this.isCalculated = value;
                }
            }

            /// <summary>
            /// 処理するファイルのパス
            /// </summary>
            public string OutputFilePath
            {
                get
                {
                    return this.outputFilePath;
                }
            }

            /// <summary>
            /// 外気負荷を印字するか
            /// </summary>
            public bool IsPrintOutdoorAirLoad
            {
                get
                {
                    return this.isPrintOutdoorAirLoad;
                }
            }

            /// <summary>
            /// 外気負荷を印字するか
            /// </summary>
            private bool isPrintOutdoorAirLoad = true;

            /// <summary>
            /// 初期化
            /// </summary>
            /// <param name="zoneIDList"></param>
            /// <param name="isCalculated"></param>
            /// <param name="outputFilePath"></param>
            public OutputFileRunWorkerAsyncArgument(List<int> zoneIDList, bool isCalculated, string outputFilePath, bool isPrintOutdoorAirLoad)
            {
                // The list is stored as the same reference. ZoneIDList and OutputFilePath have no
                // setters, so they are fixed after construction, while IsCalculated and Status
                // stay writable.
                this.zoneIDList = zoneIDList;
                this.isCalculated = isCalculated;
                this.outputFilePath = outputFilePath;
                this.isPrintOutdoorAirLoad = isPrintOutdoorAirLoad;
            }
        }

        #region TSVファイル出力
        /// <summary>
        /// TSVファイル出力(リスト指定)
        /// </summary>
        /// <param name="ownerForm"></param>
        /// <param name="zoneIDList"></param>
        /// <param name="isCalculated"></param>
        /// <param name="outputFilePath"></param>
        /// <param name="isPrintOutdoorAirLoad"></param>
        public static bool TryOutputTSVFileItems(Window ownerForm, List<int> zoneIDList, bool isCalculated, string outputFilePath, bool isPrintOutdoorAirLoad)
        {
            // A new worker is created on each call, so handlers never pile up on a shared
            // instance.
            AnotherThreadProgress anotherThreadProgress = new AnotherThreadProgress();
            anotherThreadProgress.DoWork += new DoWorkEventHandler(outputTSVFile_AnotherThreadProgress_DoWork);
            anotherThreadProgress.ProgressChanged += new ProgressChangedEventHandler(outputTSVFile_AnotherThreadProgress_ProgressChanged);

            OutputFileRunWorkerAsyncArgument argument = new OutputFileRunWorkerAsyncArgument(zoneIDList, isCalculated, outputFilePath, isPrintOutdoorAirLoad);
            // The argument object is the worker payload; DoWork gets the same instance back
            // through e.Argument and writes its result into it.
            anotherThreadProgress.RunWorkerAsync(ownerForm, "TSVファイル出力", "処理中...",
                true, true, argument);

            // Returns whatever DoWork has stored in Status by the time RunWorkerAsync returns.
            return argument.Status;
        }
        #endregion

        #region 別スレッドでTSVファイル出力
        /// <summary>
        /// 別スレッドでTSVファイル出力
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void outputTSVFile_AnotherThreadProgress_DoWork(object sender, DoWorkEventArgs e)
        {
            // Both casts depend on this handler being attached only by TryOutputTSVFileItems,
            // which supplies these types.
            AnotherThreadProgress backgroundWorker = (AnotherThreadProgress)sender;
            OutputFileRunWorkerAsyncArgument argument = (OutputFileRunWorkerAsyncArgument)e.Argument;

            // Set false first, so a run that throws before the end still reports failure.
            argument.Status = false;

            logger.LogInformation(LogUtility.GetStartLog("[出力]TSV OutputFilePath:{0}", argument.OutputFilePath));

            // 負荷計算を実行しているかどうか
            if (!argument.IsCalculated)
            {
                // 負荷計算をして帳票データを生成する
                backgroundWorker.ReportProgress("負荷計算中...", true);
                // Export mode regenerates the report data that TSVAggregateList reads later. This
                // runs before the cancellation check, so a cancel during the calculation still
                // skips writing the file.
                BindManager.Get("").SetDocData(ProsessMode.Export, null);
            }

            // 処理を中断したかどうか
            if (backgroundWorker.CancellationPending)
            {
                // A cancel reports failure even when the calculation has finished.
                argument.Status = false;
            }
            else
            {
                argument.Status = tryOutputTSVFile(argument, backgroundWorker);
            }
            logger.LogInformation(LogUtility.GetEndLog("[出力]TSV OutputFilePath:{0}", argument.OutputFilePath));
        }
        #endregion

        #region 別スレッド上にある処理の進捗状況が更新されたときに発生する
        private static void outputTSVFile_AnotherThreadProgress_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        #endregion

        #region TSVファイル出力実行
        /// <summary>
        /// TSVファイル出力実行
        /// </summary>
        /// <param name="argument"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        private static bool tryOutputTSVFile(OutputFileRunWorkerAsyncArgument argument, AnotherThreadProgress progress)
        {
            bool result = false;

            // The second argument is passed as true here, the same as for the calculation message.
            progress.ReportProgress("TSVファイル 出力中...", true);

            // TSVファイル設定
            TSVAggregateList tsvAggregateList = new TSVAggregateList(argument.ZoneIDList);
            // The text is built before the try, so an exception while aggregating is not handled
            // by the IOException catch below.
            string tsvStr = tsvAggregateList.GetTSV();

            try
            {
                // 出力
                using (System.IO.StreamWriter sw = new StreamWriter(
                    argument.OutputFilePath, false, Encoding.GetEncoding("shift_jis")))
                {
                    // WriteLine adds one line break after the whole TSV text.
                    sw.WriteLine(tsvStr);
                }
                result = true;
            }
            catch (System.IO.IOException ex)
            {
                // Every IOException is reported with this one message about the file already being
                // open, whatever the actual cause was.
                string errmsg = string.Format("'{0}' は既に開かれていますので出力できません。", argument.OutputFilePath);
                System.Windows.MessageBox.Show(errmsg,
                    Constant.AppTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

                // The user sees the message box first, then the exception is passed to the debug
                // helper before failure is returned.
                AlriDex.Common.ExceptionUtility.DebugException(ex);
                return false;
            }

            // Reached only after a successful write, so this returns true.
            return result;
        }
        #endregion
    }
}

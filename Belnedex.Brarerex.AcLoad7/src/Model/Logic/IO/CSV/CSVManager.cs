/*
 * Exports the current document data as a Shift_JIS CSV file on a background worker that shows a
 * progress dialog. TryOutputCSVFile wires up the worker's handlers and hands it an argument
 * object. The DoWork handler runs the load calculation first if needed, checks for cancellation,
 * then writes the file. The caller learns whether it succeeded only through the Status flag on
 * that shared argument object.
 */
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;

using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress;

using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;

using Belnedex.Brarerex.AcLoad7.Common;

using C1.WPF.FlexGrid;


using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.CSV
{
    public static class CSVManager
    {
        /// <summary>
        /// The logger category is the declaring class name, taken by reflection.
        /// </summary>
        private static ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        #region まとめて

        public static bool TryOutputCSVFile(Window ownerForm, bool isCalculated, string outputFilePath)
        {
            AnotherThreadProgress anotherThreadProgress = new AnotherThreadProgress();
            anotherThreadProgress.DoWork += new DoWorkEventHandler(outputCSVFile_AnotherThreadProgress_DoWork);
            anotherThreadProgress.ProgressChanged += new ProgressChangedEventHandler(outputCSVFile_AnotherThreadProgress_ProgressChanged);

            OutputFileRunWorkerAsyncArgument argument = new OutputFileRunWorkerAsyncArgument(isCalculated, outputFilePath);

            // This argument instance reaches the worker as e.Argument, so the Status returned
            // below is whatever DoWork has stored on it by the time RunWorkerAsync returns.
            anotherThreadProgress.RunWorkerAsync(ownerForm, "CSVファイル出力", "処理中...", true, true, argument);

            return argument.Status;
        }

        private static void outputCSVFile_AnotherThreadProgress_DoWork(object sender, DoWorkEventArgs e)
        {
            AnotherThreadProgress backgroundWorker = (AnotherThreadProgress)sender;
            OutputFileRunWorkerAsyncArgument argument = (OutputFileRunWorkerAsyncArgument)e.Argument;
            // Status is reset to false first, so a cancellation or an exception before the write
            // leaves the result as failure.
            argument.Status = false;

            // ログ
            logger.LogInformation(AlriDex.Common.LogUtility.GetStartLog("[出力]CSV OutputFilePath:{0}", argument.OutputFilePath));

            // When the data has not been calculated yet, the calculation runs before export so the
            // CSV holds computed values.
            if (!argument.IsCalculated)
            {
                backgroundWorker.ReportProgress("負荷計算中...", true);
                BindManager.Get("").SetDocData(ProsessMode.Calc, null);
            }

            // 中断反映
            if (backgroundWorker.CancellationPending)
            {
                // A cancel requested during the calculation skips the write entirely.
                argument.Status = false;
            }
            else
            {
                argument.Status = tryOutputCSVFile(argument, backgroundWorker);
            }

            // ログ
            logger.LogInformation(AlriDex.Common.LogUtility.GetEndLog("[出力]CSV OutputFilePath:{0}", argument.OutputFilePath));
        }
        /// <summary>
        /// This handler is left empty, so progress changes get no extra handling here.
        /// </summary>
        private static void outputCSVFile_AnotherThreadProgress_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        #endregion

        #region CSVファイル出力
        private static bool tryOutputCSVFile(OutputFileRunWorkerAsyncArgument argument, AnotherThreadProgress progress)
        {
            bool result = false;

            progress.ReportProgress("CSVファイル 出力中...", true);


            // GetCSV runs outside the try block, so its exceptions propagate instead of becoming a
            // false result.
            AcLoadCSV csvClass = new AcLoadCSV(BindManager.Get("").DocData);
            var csvdata = csvClass.GetCSV();
            try
            {
                // Passing append as false overwrites any existing file, and the text is encoded as
                // Shift_JIS.
                using (StreamWriter sw = new StreamWriter(argument.OutputFilePath, false, Encoding.GetEncoding("shift_jis")))
                {
                    // WriteLine adds one line terminator after the whole CSV text.
                    sw.WriteLine(csvdata);
                }
                result = true;
            }
            catch (IOException exc)
            {
                // Only IOException is caught, for example when another program holds the target
                // file open; the user gets a warning naming the path and the method returns false.
                MessageBox.Show(string.Format("'{0}' は既に開かれていますので出力できません。", argument.OutputFilePath), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                AlriDex.Common.ExceptionUtility.DebugException(exc);
                return false;
            }

            return result;

        }
        #endregion

        #region コラートイベントユーティリティ

        /// <summary>
        /// Base carrier for a worker's boolean outcome, which the caller reads back after the run.
        /// </summary>
        public class RunWorkerAsyncArgument
        {
            private bool status;
            public bool Status { get { return status; } set { status = value; } }

        }

        /// <summary>
        /// Adds the CSV export inputs; the output path is fixed at construction and has no setter.
        /// </summary>
        public class OutputFileRunWorkerAsyncArgument : RunWorkerAsyncArgument
        {
            private bool isCalculated;
            private string outputFilePath;

            public bool IsCalculated { get { return isCalculated; } set { isCalculated = value; } }

            public string OutputFilePath { get { return outputFilePath; } }

            public OutputFileRunWorkerAsyncArgument(bool isCalculated, string outputFilePath)
            {
                this.isCalculated = isCalculated;
                this.outputFilePath = outputFilePath;
            }
        }

        #endregion

    }
}

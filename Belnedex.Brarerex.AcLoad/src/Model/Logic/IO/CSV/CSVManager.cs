/*
 * Writes the current document's load data to a Shift_JIS CSV file while a progress dialog runs the
 * work through AnotherThreadProgress. TryOutputCSVFile wires the DoWork handler and passes an
 * OutputFileRunWorkerAsyncArgument. The handler recalculates when asked, then calls
 * tryOutputCSVFile. The result travels back through Status on that same argument object, which the
 * caller reads after RunWorkerAsync returns.
 */
using System.IO;
using System.Text;
using System.Windows;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Progress;
using Belnedex.Brarerex.AcLoad6.Model;
using AlriDex.Common;
using log4net;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.CSV
{
	public static class CSVManager
	{
		private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

		/// <summary>
		/// Status carries the worker's result back to the caller.
		/// </summary>
		public class RunWorkerAsyncArgument
		{
			private bool status;
			public bool Status { get { return this.status; } set { this.status = value; } }
		}

		#region AnotherThreadProgressから呼ばれる関数

		public static bool TryOutputCSVFile(Window ownerForm, bool isCalculated, string outputFilePath)
		{
			AnotherThreadProgress progress = new AnotherThreadProgress();
			progress.DoWork += outputCSVFile_AnotherThreadProgress_DoWork;
			progress.ProgressChanged += outputCSVFile_AnotherThreadProgress_ProgressChanged;
			OutputFileRunWorkerAsyncArgument arg = new OutputFileRunWorkerAsyncArgument(isCalculated, outputFilePath);
			progress.RunWorkerAsync(ownerForm, "CSVファイル出力", "処理中...", true, true, arg);
			return arg.Status;
		}

		private static void outputCSVFile_AnotherThreadProgress_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			AnotherThreadProgress progress = (AnotherThreadProgress)sender;
			OutputFileRunWorkerAsyncArgument arg = (OutputFileRunWorkerAsyncArgument)e.Argument;
			// Starts at false, so an exception or cancellation leaves the export reported as
			// failed.
			arg.Status = false;

			logger.Info(LogUtility.GetStartLog("OutputFilePath:{0}", arg.OutputFilePath));
			// When the caller says results are not yet calculated, the whole document is
			// recalculated before export.
			if (!arg.IsCalculated)
			{
				progress.ReportProgress("負荷計算中...", true);
				BindManager.Get("").SetDocData(ProsessMode.ALL);
			}

			// Cancellation is checked once, after recalculation and before writing.
			if (progress.CancellationPending)
				arg.Status = false;
			else
				arg.Status = tryOutputCSVFile(arg, progress);
			logger.Info(LogUtility.GetEndLog("OutputFilePath:{0}", arg.OutputFilePath));
		}

		private static void outputCSVFile_AnotherThreadProgress_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
		}
		#endregion

		public class OutputFileRunWorkerAsyncArgument : RunWorkerAsyncArgument
		{
			private bool isCalculated;
			private string outputFilePath;

			public bool IsCalculated { get { return this.isCalculated; } set { this.isCalculated = value; } }
			/// <summary>
			/// The path is fixed at construction, while IsCalculated can still be changed.
			/// </summary>
			public string OutputFilePath { get { return this.outputFilePath; } }

			public OutputFileRunWorkerAsyncArgument(bool isCalculated, string outputFilePath)
			{
				this.isCalculated = isCalculated;
				this.outputFilePath = outputFilePath;
			}
		}

		private static bool tryOutputCSVFile(OutputFileRunWorkerAsyncArgument argument, AnotherThreadProgress progress)
		{
			bool status = false;
			progress.ReportProgress("CSVファイル 出力中...", true);

			// The whole CSV text is built in memory before the file is opened. Exceptions from
			// this step are not caught here.
			AcLoadCSV csv = new AcLoadCSV(BindManager.Get("").DocData);
			string csvData = csv.GetCSV();

			// ファイル出力
			try
			{
				// false makes the writer overwrite an existing file rather than append to it.
				using (StreamWriter writer = new StreamWriter(argument.OutputFilePath, false, Encoding.GetEncoding("shift_jis")))
				{
					writer.WriteLine(csvData);
				}
				status = true;
			}
			catch (IOException ex)
			{
				// Only IOException is handled. It shows a warning saying the file is already open
				// and returns false. Other exception types pass to the caller.
				MessageBox.Show(string.Format("'{0}' は既に開かれていますので出力できません。", argument.OutputFilePath), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
				ExceptionUtility.DebugException(ex);
				return false;
			}
			return status;
		}

	}
}

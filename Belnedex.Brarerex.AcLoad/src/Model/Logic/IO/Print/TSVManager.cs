/*
 * Writes an aggregate TSV for a list of zones to a Shift_JIS file, running the work through
 * AnotherThreadProgress with a progress dialog. TryOutputTSVFileItems packs its inputs into an
 * OutputFileRunWorkerAsyncArgument, which the DoWork handler reads. That handler runs the load
 * calculation first if needed, then calls tryOutputTSVFile to build and write the text. The
 * outcome travels back only through Status on that shared argument object.
 */
using AlriDex.Common;
using log4net;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Model.Logic.IO.TSV;
using Belnedex.Brarerex.AcLoad.Model.Logic.IO.TSV.TSVFile;
using Belnedex.Brarerex.AcLoad.Model.Logic.IO.TSV.TSVLineData;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Main;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Main.MKSet.SetAfterTaskPane;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Main.MKSet.SetAfterTaskPane.MKSetPropertyPane.Zone;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Main.MKSet.SetAfterTaskPane.MKSetPropertyPane.Zone.ZonePropertyPane;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Main.MKSet.SetAfterTaskPane.ZonesPropertyPane.AHUTabItem;
using Belnedex.Brarerex.AcLoad.Presentation.Content.Progress;
using Belnedex.Brarerex.AcLoad6.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Reflection;
using System.IO;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
  public static class TSVManager
  {
    private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().ReflectedType);

    public static bool TryOutputTSVFileItems(Window ownerForm, List<int> zoneIDList, bool isCalculated, string outputFilePath)
    {
      TSVManager.OutputFileRunWorkerAsyncArgument workerAsyncArgument = new TSVManager.OutputFileRunWorkerAsyncArgument(zoneIDList, isCalculated, outputFilePath);
      AnotherThreadProgress progress = new AnotherThreadProgress();
      progress.DoWork += new DoWorkEventHandler(TSVManager.outputTSVFile_AnotherThreadProgress_DoWork);
      progress.ProgressChanged += new ProgressChangedEventHandler(TSVManager.outputTSVFile_AnotherThreadProgress_ProgressChanged);
      progress.RunWorkerAsync((object) ownerForm, "TSVファイル出力", "処理中...", true, true, (object) workerAsyncArgument);
      // Status starts false, so the caller sees true only if DoWork has completed a successful
      // write by the time RunWorkerAsync returns.
      return workerAsyncArgument.Status;
    }

    private static void outputTSVFile_AnotherThreadProgress_DoWork(object sender, DoWorkEventArgs e)
    {
      AnotherThreadProgress anotherThreadProgress = (AnotherThreadProgress) sender;
      TSVManager.OutputFileRunWorkerAsyncArgument argument = (TSVManager.OutputFileRunWorkerAsyncArgument) e.Argument;
      // Resetting to false first means a cancel or any early exit reports failure.
      argument.Status = false;
      TSVManager.logger.Info((object) LogUtility.GetStartLog("OutputFilePath:{0}", (object) argument.OutputFilePath));
      // When the zones have not been calculated yet, SetDocData with ProsessMode.Calculate runs
      // the calculation so the TSV reflects current results.
      if (!argument.IsCalculated)
      {
        anotherThreadProgress.ReportProgress("負荷計算中...", true);
        BindManager.Get("").SetDocData(ProsessMode.Calculate);
      }
      // Cancellation is checked only here, after the calculation step. A cancel requested during
      // the write itself is not observed.
      if (anotherThreadProgress.CancellationPending)
      {
        argument.Status = false;
      }
      else
      {
        argument.Status = TSVManager.tryOutputTSVFile(argument, anotherThreadProgress);
      }
      TSVManager.logger.Info((object) LogUtility.GetEndLog("OutputFilePath:{0}", (object) argument.OutputFilePath));
    }

    private static void outputTSVFile_AnotherThreadProgress_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
    }

    private static bool tryOutputTSVFile(TSVManager.OutputFileRunWorkerAsyncArgument argument, AnotherThreadProgress progress)
    {
      bool flag = false;
      progress.ReportProgress("TSVファイル 出力中...", true);
      // The TSV text is built before the try, so exceptions from building it are not handled by
      // the catch below.
      string tsv = new TSVAggregateList(argument.ZoneIDList).GetTSV();
      try
      {
        // Passing false overwrites any existing file instead of appending. WriteLine adds one line
        // break after the whole TSV text.
        using (StreamWriter streamWriter = new StreamWriter(argument.OutputFilePath, false, Encoding.GetEncoding("shift_jis")))
          streamWriter.WriteLine(tsv);
        flag = true;
      }
      catch (IOException ex)
      {
        MessageBox.Show(string.Format("'{0}' は既に開かれていますので出力できません。", (object) argument.OutputFilePath), Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        ExceptionUtility.DebugException((Exception) ex, "■■■Exception Infomation■■■\r\n");
        return false;
      }
      return flag;
    }

    /// <summary>
    /// Carries a success flag from the worker back to the code that started it.
    /// </summary>
    public class RunWorkerAsyncArgument
    {
      private bool status;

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
    /// The zone list and path are fixed at construction, while IsCalculated can still be changed
    /// afterwards.
    /// </summary>
    public class OutputFileRunWorkerAsyncArgument : TSVManager.RunWorkerAsyncArgument
    {
      private List<int> zoneIDList;
      private bool isCalculated;
      private string outputFilePath;

      public List<int> ZoneIDList
      {
        get
        {
          return this.zoneIDList;
        }
      }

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

      public string OutputFilePath
      {
        get
        {
          return this.outputFilePath;
        }
      }

      /// <summary>
      /// The caller's list is stored by reference, so edits made to it before the worker runs are
      /// seen by TSVAggregateList.
      /// </summary>
      public OutputFileRunWorkerAsyncArgument(List<int> zoneIDList, bool isCalculated, string outputFilePath)
      {
        this.zoneIDList = zoneIDList;
        this.isCalculated = isCalculated;
        this.outputFilePath = outputFilePath;
      }
    }
  }
}

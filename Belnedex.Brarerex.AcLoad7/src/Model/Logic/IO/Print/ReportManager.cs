/*
 * Turns a list of report books into one Excel workbook and then saves, prints or previews it,
 * doing the work inside a background progress dialog. TryOutputExcelFileItems copies the header
 * text and page margins from the current document into static fields. It then starts a worker
 * whose DoWork handler builds and saves each book into a folder and merges the sheets of later
 * books into the first one. The merged file then goes to Excel through COM. Page counts gathered
 * while sheets are built are kept in the static PageCounts dictionary, and they later drive a loop
 * that shrinks the zoom until Excel's page count fits. The result travels back through the Status
 * property of the shared argument object, and the stages stop on failure or when cancellation is
 * pending.
 */
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Import;
using Belnedex.Brarerex.AcLoad7.Model;
using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// Its state lives in static fields (LeftHeader, Margin, PageCounts) that each run overwrites,
    /// so a run must set them up through TryOutputExcelFileItems before the worker reads them.
    /// </summary>
    public static class ReportManager
    {
        #region API

        /// <summary>
        /// Win32 call used in preview mode to bring the Excel window to the front once Excel has
        /// been made visible.
        /// </summary>
        [DllImport("USER32.DLL")]
        private static extern bool SetForegroundWindow(IntPtr hwnd);

        #endregion

        #region フィールド

        /// <summary>
        /// ログオブジェクトを取得します。
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        #endregion

        #region プロパティ

        // 印刷時左ヘッダーテキスト
        private static string LeftHeader = "";
        // 印刷時ページ余白
        private static PrintPageMargin Margin = new PrintPageMargin();
        // ブック内ページ数
        private static Dictionary<string, int> PageCounts = new Dictionary<string, int>();

        #endregion

        #region メソッド
        /// <summary>
        /// Excelファイルを保存する処理の共有メソッド
        /// </summary>
        /// <param name="ownerForm">処理中ダイアログを表示する親フォーム</param>
        /// <param name="reportBookList">レポートブックリスト</param>
        /// <param name="isCalculated">計算済みフラグ</param>
        /// <param name="outputFolderPath">ファイルの出力を行うときのフォルダパス</param>
        /// <param name="printerName">印刷を行うときのプリンタ名称</param>
        /// <param name="preview">プレビュー表示を行うかどうか</param>
        /// <returns>
        /// true"印刷・ファイル出力(成功）・キャンセル"
        /// false"印刷・ファイル出力(失敗）"
        /// </returns>
        public static bool TryOutputExcelFileItems(Window ownerForm, List<ReportBook> reportBookList, bool isCalculated, string outputFolderPath, string printerName = null, bool preview = false)
        {
            // Print settings come from the document currently bound in BindManager, not from the
            // parameters, so they must be set there before this call.
            AlmDocument doc = BindManager.Get().DocData;

            // Reset on every call so that a subject header from an earlier run is not reused when
            // the print-subject flag is now off.
            LeftHeader = "";    // 左ヘッダー初期化
            if (doc.DocumentProperty.PrintSubjectPrintFlg == true)
            {
                String header = doc.BuildingInfo.Subject ?? "";
                // Subjects longer than 80 characters are cut; a 100-character subject keeps its
                // first 80.
                if (header.Length > 80)
                {
                    header = header.Substring(0, 80);
                }
                // In Excel header codes &9 sets a 9-point font, so the subject prints small;
                // setSheetHeaderAndMargin later applies this text to every sheet except the cover.
                LeftHeader = "&9 " + header;
            }
            // ページ余白を取得
            Margin = new PrintPageMargin();
            // Margin values that are not set fall back to 0.
            Margin.Left = doc.DocumentProperty.PrintMarginLeft.GetValueOrDefault(0);
            Margin.Top = doc.DocumentProperty.PrintMarginTop.GetValueOrDefault(0);
            Margin.Right = doc.DocumentProperty.PrintMarginRight.GetValueOrDefault(0);
            Margin.Bottom = doc.DocumentProperty.PrintMarginBottom.GetValueOrDefault(0);
            Margin.Header = doc.DocumentProperty.PrintMarginHeader.GetValueOrDefault(0);
            Margin.Footer = doc.DocumentProperty.PrintMarginFooter.GetValueOrDefault(0);

            // The DoWork handler does all of the output work; the ProgressChanged handler does
            // nothing, and progress text is sent through ReportProgress calls instead.
            AnotherThreadProgress asyncProgress = new AnotherThreadProgress();
            asyncProgress.DoWork += outputExcelFile_AnotherThreadProgress_DoWork;
            asyncProgress.ProgressChanged += outputExcelFile_AnotherThreadProgress_ProgressChanged;

            // The constructor turns the folder, printer and preview inputs into OutputTypes flags;
            // the worker receives this object as e.Argument and writes its result into Status.
            OutputFileRunWorkerAsyncArgument argument = new OutputFileRunWorkerAsyncArgument(reportBookList, isCalculated, outputFolderPath, printerName, preview);
            asyncProgress.RunWorkerAsync(ownerForm, "Excelファイル出力", "処理中...", true, true, argument);

            // Returns whatever Status the worker left: false on failure, cancellation or an
            // exception, and true only when every stage succeeded.
            return argument.Status;
        }

        #endregion

        #region 処理中ダイアログイベント

        /// <summary>
        /// Excelファイルを保存する処理の本体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void outputExcelFile_AnotherThreadProgress_DoWork(object sender, DoWorkEventArgs e)
        {
            logger.LogInformation(LogUtility.GetStartLog());

            // The sender is the AnotherThreadProgress started in TryOutputExcelFileItems; it
            // carries the progress text and the CancellationPending flag.
            AnotherThreadProgress anotherThreadProgress = (AnotherThreadProgress)sender;
            OutputFileRunWorkerAsyncArgument argument = (OutputFileRunWorkerAsyncArgument)e.Argument;

            // 初期化
            argument.Status = false;

            // 計算済みでない場合は再計算する
            if (argument.IsCalculated == false)
            {
                // The recalculation runs before the try below, so an exception from it is not
                // handled by this method's catch.
                anotherThreadProgress.ReportProgress("計算中...", true);

                BindManager.Get().SetDocData(ProsessMode.Calc);
            }

            // Cleared for each run; createFile adds each book's sheet page counts here, and
            // printExcelFile reads them to fit the pages.
            PageCounts = new Dictionary<string, int>();

            // An exception from any stage lands in the catch below, which sets Status to false and
            // shows a message chosen by output type.
            try
            {
                // 変数初期化
                ReportSheetLoadCalcList.OutputBookCount = 0;

                // ファイルを保存する場合
                TempResource.FolderContext((path) =>
                {
                    // 各種レポートブックをファイル保存
                    for (int i = 0; i < argument.ReportBookList.Count; i++)
                    {
                        ReportBook reportBook = argument.ReportBookList[i];
                        // キャンセルボタンが押されたら処理をスキップする
                        if (anotherThreadProgress.CancellationPending == true)
                        {
                            // Cancellation counts as failure, so no merge, print or save follows.
                            argument.Status = false;
                            break;
                        }
                        // outputExcelFile builds each book, saves it into the folder under its own
                        // output file name and then closes it.
                        argument.Status = outputExcelFile(reportBook, argument, anotherThreadProgress, path);
                        // 失敗した場合は処理をスキップする
                        if (argument.Status == false)
                        {
                            // The first failing book stops the loop, and the books after it are
                            // not built.
                            break;
                        }
                    }
                    // コピーした Excel シートを1つにまとめる
                    if (argument.Status == true)
                    {
                        // The merge runs only if every book was saved; afterwards the list holds
                        // only the first book.
                        argument.Status = tryExcelSheetCopy(argument, anotherThreadProgress, path);
                    }

                    // 出力ファイルのフルパスを設定する
                    string outputFilePath = Path.Combine(path, argument.ReportBookList.First().GetOutputFileName());

                    // 印刷またはプレビューを行う場合
                    if (argument.Status == true)
                    {
                        // The merged workbook is the first book's file in the folder, and
                        // printExcelFile prints, previews or copies it according to OutputType.
                        // With an empty list, First() above throws and the catch below handles it.
                        argument.Status = printExcelFile(outputFilePath, argument, anotherThreadProgress);
                    }
                });
            }
            catch (Exception exp)
            {
                argument.Status = false;

                // Save is checked before Print and Preview, so when a run both saves and prints,
                // the save message is shown.
                string message = "";    // メッセージを初期化する
                // ファイル出力を行うときのエラーメッセージ
                if (argument.OutputType.HasFlag(OutputTypes.Save))
                {
                    message = "正しく保存できませんでした。";
                }
                // Excel印刷を行うときのエラーメッセージ
                else if (argument.OutputType.HasFlag(OutputTypes.Print))
                {
                    message = "正しく印刷できませんでした。";
                }
                else if (argument.OutputType.HasFlag(OutputTypes.Preview))
                {
                    message = "正しくプレビューできませんでした。";
                }

                // The exception text follows the message after a blank line.
                message += Environment.NewLine + Environment.NewLine + exp.Message;
                MessageBox.Show(
                    message
                    , Constant.AppTitle
                    , MessageBoxButton.OK
                    , MessageBoxImage.Warning
                );

                ExceptionUtility.DebugException(exp);
            }

            // The end log is written on success, failure and cancellation alike, because the catch
            // does not rethrow.
            logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// Excelファイルを保存する処理の進捗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void outputExcelFile_AnotherThreadProgress_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        #endregion

        #region 00:Excelファイル出力処理

        /// <summary>
        /// ひとつのレポートブックからExcelファイルを保存する
        /// </summary>
        /// <param name="reportBook">レポートブック</param>
        /// <param name="argument">引数</param>
        /// <param name="progress">進捗</param>
        /// <returns></returns>
        private static bool outputExcelFile(ReportBook reportBook, OutputFileRunWorkerAsyncArgument argument, AnotherThreadProgress progress, String path)
        {
            // Stays false when createFile yields no sheets, when cancellation is pending or when
            // saving throws; the caller treats false as a reason to stop.
            bool retStatus = false;

            // createFile returns how many sheet names received a page count, so zero means there
            // is nothing to output.
            int excelSheetCount = createFile(reportBook, progress);

            if (excelSheetCount != 0 && progress.CancellationPending == false)
            {
                try
                {
                    progress.ReportProgress("改ページ処理中...", true);

                    // 出力ファイルのフルパスを設定する
                    string outputFilePath = Path.Combine(path, reportBook.GetOutputFileName());
                    // ファイルが存在する場合は削除
                    if (File.Exists(outputFilePath))
                    {
                        // An older file of the same name in the folder is removed before SaveAs
                        // writes the book there.
                        File.Delete(outputFilePath);
                    }
                    // Writes the in-memory ExBook, which createFile has already trimmed and given
                    // headers and margins, to the folder path.
                    reportBook.ExBook.SaveAs(outputFilePath);
                    retStatus = true;
                }
                catch (Exception exp)
                {
                    // Only the save message names the book file; the print and preview messages
                    // are generic.
                    string message = "";    // メッセージを初期化する
                    // ファイル出力を行うときのエラーメッセージ
                    if (argument.OutputType.HasFlag(OutputTypes.Save))
                    {
                        message = "'" + reportBook.GetOutputFileName() + "' を正しく保存できませんでした。";
                    }
                    // Excel印刷を行うときのエラーメッセージ
                    else if (argument.OutputType.HasFlag(OutputTypes.Print))
                    {
                        message = "正しく印刷できませんでした。";
                    }
                    else if (argument.OutputType.HasFlag(OutputTypes.Preview))
                    {
                        message = "正しくプレビューできませんでした。";
                    }

                    message += Environment.NewLine + Environment.NewLine + exp.Message;
                    MessageBox.Show(
                        message
                        , Constant.AppTitle
                        , MessageBoxButton.OK
                        , MessageBoxImage.Warning
                    );

                    ExceptionUtility.DebugException(exp);
                }
            }

            // The book is closed in every outcome, so its ExBook is not used after this method;
            // the later stages work with the saved file instead.
            reportBook.Close();

            return retStatus;
        }

        /// <summary>
        /// 2つ目以降のブックのシートを先頭のブックにコピーして1つにまとめる
        /// </summary>
        /// <param name="argument">引数</param>
        /// <param name="progress">進捗</param>
        /// <param name="path">一時フォルダパス</param>
        /// <returns></returns>
        private static bool tryExcelSheetCopy(OutputFileRunWorkerAsyncArgument argument, AnotherThreadProgress progress, String path)
        {
            // With fewer than two books there is nothing to merge, and the list is left as it is.
            if (argument.ReportBookList.Count < 2)
            {
                return true;
            }

            bool retStatus = false;

            string filePath = "";
            // Declared outside the try so that finally can release the COM objects and quit Excel,
            // even after an error or a cancellation return.
            dynamic obj = null;

            logger.LogInformation(LogUtility.GetStartLog());

            try
            {
                // The progress text counts the first book as step 1 of the total.
                progress.ReportProgress("ブック調整中...  " + 1 + " / " + argument.ReportBookList.Count, true);

                // 先に0番目のブックの処理を行う
                obj = new ExcelInteropManager();
                // With DisplayAlerts off, Excel does not stop to ask questions during the open,
                // copy and save steps.
                obj.ExcelApplication().DisplayAlerts = false;

                filePath = Path.Combine(path, argument.ReportBookList.First().GetOutputFileName());

                dynamic srcBook_ = obj.WorkBooks();
                // The first book's saved file is opened in Excel, and its sheets receive copies of
                // the later books' sheets.
                dynamic srcBook = obj.OpenWorkBook(srcBook_, filePath);
                dynamic Sheet = obj.Sheets(srcBook);
                // The default insert position is the last sheet, used when no matching sheet is
                // found.
                int SrcIdx = Sheet.Count;

                // 2つ目以降のブックのコピー先として、
                // 後ろから目次シートまたは表紙シートの位置を探す
                int Count = Sheet.Count;
                // The scan runs from the last sheet toward the first, so the match nearest the end
                // wins; Excel sheet indexes start at 1.
                for (; Count > 0; Count += -1)
                {
                    if (progress.CancellationPending == true)
                    {
                        // Returning here still runs finally, which trims the list and quits Excel,
                        // and the caller receives false.
                        return false;
                    }

                    dynamic Sheet1 = obj.Sheet(Sheet, Count);
                    string aSheetName = Sheet1.Name;
                    // 目次シートまたは表紙シートを見つけたらその位置をコピー先とする
                    if (aSheetName.Contains(Constant.ExcelSheetName(ExcelSheet.表紙))
                        || aSheetName.Contains(Constant.ExcelSheetName(ExcelSheet.表紙)))
                    {
                        // A sheet whose name contains the cover sheet name becomes the insert
                        // position.
                        SrcIdx = Count;
                        break;
                    }
                }

                // SheetCopyの処理を行う
                for (int i = 1; i < argument.ReportBookList.Count; i++)
                {
                    progress.ReportProgress("ブック調整中...  " + (i + 1).ToString() + " / " + argument.ReportBookList.Count, true);

                    string bookFilePath = Path.Combine(path, argument.ReportBookList[i].GetOutputFileName());
                    // Each later book is opened in the same Excel instance, through the same
                    // Workbooks collection.
                    dynamic SheetCopyInBook = obj.OpenWorkBook(srcBook_, bookFilePath);
                    dynamic SheetCopyInBooks = obj.Sheets(SheetCopyInBook);
                    obj.SheetsCopy(srcBook, SrcIdx, SheetCopyInBooks);
                    // SrcIdx advances by the copied sheet count so the books keep list order.
                    // Example: the first book has 4 sheets and no match, so SrcIdx starts at 4; a
                    // second book of 3 sheets goes in at 4 and SrcIdx becomes 7; a third book of 2
                    // sheets goes in at 7 and SrcIdx becomes 9.
                    SrcIdx += SheetCopyInBooks.Count;

                    // Each later book is closed as soon as its sheets have been copied.
                    SheetCopyInBook.Close();
                }

                // 先頭ページをアクティブにする
                dynamic firstSheet = obj.Sheet(Sheet, 1);
                // Sheet 1 is selected before Save so that it is the active sheet the next time the
                // file opens.
                firstSheet.Select();

                // 保存
                srcBook.Save();

                // 解放する
                srcBook.Close();
                retStatus = true;
            }
            catch (Exception exp)
            {
                string message = "";    // メッセージを初期化する
                // ファイル出力を行うときのエラーメッセージ
                if (argument.OutputType.HasFlag(OutputTypes.Save))
                {
                    message = "正しく保存できませんでした。";
                }
                // Excel印刷を行うときのエラーメッセージ
                else if (argument.OutputType.HasFlag(OutputTypes.Print))
                {
                    message = "正しく印刷できませんでした。";
                }
                else if (argument.OutputType.HasFlag(OutputTypes.Preview))
                {
                    message = "正しくプレビューできませんでした。";
                }

                message += Environment.NewLine + Environment.NewLine + exp.Message;
                MessageBox.Show(
                    message
                    , Constant.AppTitle
                    , MessageBoxButton.OK
                    , MessageBoxImage.Warning
                );

                ExceptionUtility.DebugException(exp);
            }
            finally
            {
                // Runs on success, failure and cancellation: only the first book stays in the
                // list, so later calls to First() get the merged file's name.
                argument.ReportBookList.RemoveRange(1, argument.ReportBookList.Count - 1);
                if (obj != null)
                {
                    // COM references are released first, and then Excel is told to quit.
                    obj.ReleaseComObjects();
                    obj.Quit();
                }
            }
            logger.LogInformation(LogUtility.GetEndLog());
            return retStatus;
        }

        /// <summary>
        /// レジストリからポート名付きのプリンタ名を取得する
        /// </summary>
        /// <param name="printerName">プリンタ名</param>
        /// <returns></returns>
        private static string getFullPrinterName(string printerName)
        {
            // Returns an empty string when the Devices key, or a value for this printer, is
            // missing; printExcelFile then leaves Excel's active printer unchanged.
            string fullPrinterName = "";
            // Under HKCU this key maps each printer name to a string such as "winspool,Ne01:".
            RegistryKey registry = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\Devices");
            if (registry == null)
            {
                return fullPrinterName; 
            }

            try
            {
                string portName = (string)registry.GetValue(printerName);
                if (portName == null)
                {
                    return fullPrinterName;
                }

                // Example: the value "winspool,Ne01:" for printer "Office Printer" gives "Office
                // Printer on Ne01:", the name-on-port form that Excel's ActivePrinter uses.
                fullPrinterName = printerName + " on " + portName.Replace("winspool,", "");
            }
            finally
            {
                // The key is closed even when the cast or the string work throws.
                registry.Close();
            }
            return fullPrinterName;
        }

        /// <summary>
        /// Excelファイルを印刷する
        /// </summary>
        /// <param name="filePath">処理対象Excelファイルパス</param>
        /// <param name="argument">引数</param>
        /// <param name="progress">進捗</param>
        /// <returns></returns>
        private static bool printExcelFile(string filePath, OutputFileRunWorkerAsyncArgument argument, AnotherThreadProgress progress)
        {
            // 初期化
            bool retStatus = false;

            // Declared outside the try so that finally can shut Excel down whenever it was
            // started, including after a cancellation return.
            dynamic obj = null;

            try
            {
                // A cancellation seen before Excel starts returns false with nothing opened.
                if (progress.CancellationPending == true)
                {
                    return false;
                }

                progress.ReportProgress("改ページ処理中...", true);

                obj = new ExcelInteropManager();
                obj.ExcelApplication().DisplayAlerts = false;

                dynamic srcBook_ = obj.WorkBooks();
                // Opens the merged file from the folder; when saving is requested, this same file
                // is saved and copied at the end.
                dynamic srcBook = obj.OpenWorkBook(srcBook_, filePath);
                dynamic sheets = obj.Sheets(srcBook);
                // The active window is captured once and used to switch views while pages are
                // counted.
                dynamic winActive = obj.ActiveWindow();
                string fullName = getFullPrinterName(argument.PrinterName);
                if (!string.IsNullOrWhiteSpace(fullName))
                {
                    // Set only when the registry lookup found the printer.
                    obj.ExcelApplication().ActivePrinter = fullName;
                }

                // Excel 2010 以降は PrintCommunication を切り替えてページ設定を反映する
                bool isExcel14OrLater = decimal.Parse(obj.ExcelApplication().Version) >= 14;

                // 各シートの縮小率を調整し、Excel上のページ数を帳票のページ数に合わせる
                for (int i = 1; i <= sheets.Count; i++)
                {
                    if (progress.CancellationPending == true)
                    {
                        return false;
                    }

                    // Excel sheets are numbered from 1, so the loop runs from 1 to Count.
                    dynamic sheet = obj.Sheet(sheets, i);

                    // ページ数が取得できたシートのみ処理する
                    if (PageCounts.ContainsKey(sheet.Name))
                    {
                        progress.ReportProgress("改ページ処理中...  " + sheet.Name);

                        // Selecting the sheet makes it the one shown in winActive, so the
                        // page-break view and the page-count macro apply to it.
                        sheet.Select();

                        dynamic page = obj.PageSetup(sheet);
                        // Zoom is read as a dynamic value; Excel reports False instead of a
                        // percentage when a sheet is set to fit to pages, and such sheets skip the
                        // loop.
                        dynamic zoom = page.Zoom;

                        if (zoom is int)
                        {
                            // Example: with zoom 100, a report count of 2 and 3 pages in Excel,
                            // the loop tries 100, 98, 96 and so on. It stops at the first zoom
                            // that gives 2 or fewer pages, or after trying 50.
                            do
                            {
                                if (isExcel14OrLater)
                                {
                                    // PrintCommunication is turned off around the Zoom change and
                                    // back on after it, so the page setup is batched and then
                                    // applied before the next page count is read.
                                    obj.ExcelApplication().PrintCommunication = false;
                                }

                                page.Zoom = zoom;

                                if (isExcel14OrLater)
                                {
                                    obj.ExcelApplication().PrintCommunication = true;
                                }

                                // 改ページプレビューに切り替えてExcel上のページ数を取得する
                                obj.ExcelApplication().ScreenUpdating = false;
                                dynamic view = winActive.View;
                                winActive.View = 2;    // xlPageBreakPreview
                                // GET.DOCUMENT(50) returns the number of pages the active sheet
                                // would print. Screen updating stays off while the view is
                                // switched and restored, so the temporary switch is not drawn.
                                dynamic excelPageCount = obj.ExcelApplication().ExecuteExcel4Macro("GET.DOCUMENT(50)");
                                winActive.View = view;
                                obj.ExcelApplication().ScreenUpdating = true;

                                // 帳票のページ数以下になったら終了する
                                if (excelPageCount <= PageCounts[sheet.Name])
                                {
                                    break;
                                }

                                // ページ縮小率を下げる（50%を下限とします）
                                zoom -= 2;
                            }
                            while (zoom >= 50);
                        }
                    }
                }

                // 先頭ページを選択する
                dynamic firstSheet = obj.Sheet(sheets, 1);
                firstSheet.Select();

                // 印刷を行う
                if (argument.OutputType.HasFlag(OutputTypes.Print))
                {
                    // Print sends all sheets to the printer name the caller gave, not to the
                    // name-on-port form built above.
                    sheets.PrintOut(ActivePrinter: argument.PrinterName);
                }
                else if (argument.OutputType.HasFlag(OutputTypes.Preview)) // プレビュー表示モードの場合はExcelを表示する
                {
                    // Excel is made visible for the preview and hidden again once PrintPreview
                    // returns.
                    obj.ExcelApplication().Visible = true;

                    progress.ReportProgress("プレビュー表示中...", false);

                    // Excelのウィンドウを前面に表示する
                    if (decimal.Parse(obj.ExcelApplication().Version) >= 12)
                    {
                        SetForegroundWindow((IntPtr)obj.ExcelApplication().hwnd);
                    }

                    // 印刷プレビューを表示する
                    sheets.PrintPreview(false);
                    obj.ExcelApplication().Visible = false;
                }

                // ファイル出力を行うときのみ保存
                if (argument.OutputType.HasFlag(OutputTypes.Save))
                {
                    // Save writes the zoom changes back to the folder file before it is copied.
                    srcBook.Save();
                }

                srcBook.Close();

                // ファイルを保存するときは、一時フォルダに保存したExcelファイルをコピーする
                if (argument.OutputType.HasFlag(OutputTypes.Save))
                {
                    // Copies the merged file into the output folder under the first book's name,
                    // overwriting any file of that name.
                    File.Copy(filePath, Path.Combine(argument.OutputFolderPath, argument.ReportBookList.First().GetOutputFileName()), true);
                }

                retStatus = true;
            }
            catch (Exception exp)
            {
                string message = "";    // メッセージを初期化する
                // ファイル出力を行うときのエラーメッセージ
                if (argument.OutputType.HasFlag(OutputTypes.Save))
                {
                    message = "正しく保存できませんでした。";
                }
                // Excel印刷を行うときのエラーメッセージ
                else if (argument.OutputType.HasFlag(OutputTypes.Print))
                {
                    message = "正しく印刷できませんでした。";
                }
                else if (argument.OutputType.HasFlag(OutputTypes.Preview))
                {
                    message = "正しくプレビューできませんでした。";
                }

                message += Environment.NewLine + Environment.NewLine + exp.Message;
                MessageBox.Show(
                    message
                    , Constant.AppTitle
                    , MessageBoxButton.OK
                    , MessageBoxImage.Warning
                );

                ExceptionUtility.DebugException(exp);
            }
            finally
            {
                // Also runs after the cancellation returns inside the try, so Excel is quit
                // whenever it was started.
                if (obj != null)
                {
                    // リソースの解放を行う
                    obj.ReleaseComObjects();
                    // Excelアプリケーションを終了する
                    obj.Quit();
                }
            }

            return retStatus;
        }

        /// <summary>
        /// 帳票Excelファイルを作成
        /// </summary>
        /// <param name="reportBook">レポートブック</param>
        /// <param name="progress">進捗</param>
        /// <returns></returns>
        private static int createFile(ReportBook reportBook, AnotherThreadProgress progress)
        {
            // 戻り値を初期化
            int retExcelSheetCount = 0;

            // An exception from Open is only passed to DebugException; the book is closed and 0 is
            // returned, which outputExcelFile treats as failure without showing a message.
            try
            {
                reportBook.Open();
            }
            catch (Exception exp)
            {
                ExceptionUtility.DebugException(exp);
                reportBook.Close();
                return retExcelSheetCount;
            }

            // ExcelBook オブジェクトが存在しない場合は、処理を終了
            if (reportBook.ExBook == null)
            {
                // If ExBook is missing after Open, this book stops with a message and a count of
                // 0.
                MessageBox.Show(
                    "'ExcelBook' オブジェクトが作成できませんでした。"
                    , Constant.AppTitle
                    , MessageBoxButton.OK
                    , MessageBoxImage.Stop
                );
                reportBook.Close();
                return retExcelSheetCount;
            }

            // 帳票用のExcelブックを作成
            try
            {
                logger.LogInformation(LogUtility.GetStartLog("OutputFileName:{0}", reportBook.GetOutputFileName()));

                // Sheets are gathered into a separate list because updateSheets may remove sheets
                // from the report book while this loop runs.
                List<ReportSheetBase> reportSheetList = new List<ReportSheetBase>();

                // レポートシートをリストに追加する
                for (int i = 0; i < reportBook.SheetsCount; i++)
                {
                    reportSheetList.Add(reportBook.Sheets(i));
                }

                // ブック内のページ数を取得
                Dictionary<string, int> pageCounts = new Dictionary<string, int>();
                // Each element is cast to ReportSheet; any other ReportSheetBase throws here, and
                // the catch below turns that into 0.
                foreach (ReportSheet sheet in reportSheetList)
                {
                    // 帳票データ作成
                    progress.ReportProgress("ページ作成中...  " + sheet.SheetName, true);

                    if (progress.CancellationPending == true)
                    {
                        // A cancellation here returns the count so far without merging it into
                        // PageCounts; outputExcelFile also sees the cancellation and skips saving.
                        return pageCounts.Count();
                    }

                    Dictionary<string, int> updatedPageCounts = new Dictionary<string, int>();
                    // シートの更新
                    updatedPageCounts = updateSheets(sheet);

                    // ToDictionary throws on a duplicate key, so a sheet name produced twice ends
                    // this book with 0 through the catch below.
                    pageCounts = pageCounts.Concat(updatedPageCounts).ToDictionary(x => x.Key, x => x.Value);
                }

                // Merges this book's counts into the run-wide PageCounts; a name already added by
                // an earlier book also throws here and yields 0.
                PageCounts = PageCounts.Concat(pageCounts).ToDictionary(x => x.Key, x => x.Value);

                // リストからカウント数取得
                retExcelSheetCount = pageCounts.Count();

                //途中でキャンセルされた場合は、ここで終了
                if (progress.CancellationPending == true)
                {
                    return retExcelSheetCount;
                }

                // ページが作成されたシートのみ残し、それ以外のシートはブックから削除する
                if (retExcelSheetCount != 0)
                {
                    // Runs backward so RemoveAt does not shift the sheets not yet visited; any
                    // sheet whose name got no page count is removed, and the rest get the header
                    // and margins.
                    for (int i = reportBook.ExBook.Sheets.Count - 1; i >= 0; i--)
                    {
                        if (!pageCounts.ContainsKey(reportBook.ExBook.Sheets[i].Text))
                        {
                            reportBook.ExBook.Sheets.RemoveAt(i);
                            continue;
                        }
                        // シートに対しマージン等を設定
                        setSheetHeaderAndMargin(reportBook.ExBook.Sheets[i]);
                    }

                    // Makes the first remaining sheet the active one in the saved book.
                    reportBook.SetActiveSheetNo(0);

                    //途中でキャンセルされた場合は、ここで終了
                    if (progress.CancellationPending == true)
                    {
                        return retExcelSheetCount;
                    }
                }

                logger.LogInformation(LogUtility.GetEndLog("OutputFileName:{0}", reportBook.GetOutputFileName()));
            }
            catch (Exception exp)
            {
                // Any error drops the whole book: it is closed and the count becomes 0.
                ExceptionUtility.DebugException(exp);
                reportBook.Close();
                retExcelSheetCount = 0;
            }

            return retExcelSheetCount;
        }

        /// <summary>
        /// シートの作成処理
        /// シートを更新しながら、ページ数を取得する
        /// </summary>
        private static Dictionary<string, int> updateSheets(ReportSheetBase sheet)
        {
            // Maps each generated sheet name to its page count, since one report sheet may produce
            // several Excel sheets.
            Dictionary<string, int> pageCounts = new Dictionary<string, int>();
            List<String> sheetNames = new List<string>();

            // シート名より遅延評価用ExSheet取得
            if (sheet.SheetName != null && sheet.SheetName != "" && sheet.ReportBook.ExBook.Sheets.Contains(sheet.SheetName))
            {
                ExSheet prototypeSheet = sheet.ReportBook.ExBook.Sheets[sheet.SheetName];
                if (prototypeSheet != null)
                {
                    // シートの更新
                    try
                    {
                        // UpdateSheet fills the book from the prototype sheet; afterwards
                        // sheetNames lists the Excel sheets it produced.
                        sheet.UpdateSheet(prototypeSheet);  // ブック内にExSheetを作成する

                        // ページ数を取得する
                        sheetNames = ((ReportSheet)sheet).sheetNames; // 複数の名前がセットされている場合もあるので、リストを取得する
                        foreach (String sheetName in sheetNames)
                        {
                            // A name with no matching sheet in the book is left out of the result.
                            ExSheet targetSheet = prototypeSheet.Book.Sheets.Where(x => x.Text == sheetName).FirstOrDefault();
                            if (targetSheet != null)
                            {
                                // printExcelFile later compares this PageCount with Excel's own
                                // page count for the same sheet.
                                pageCounts[sheetName] = targetSheet.PageCount;
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // An error here is shown for this sheet only, and the other sheets go on;
                        // if it came before sheetNames was read, the sheet is removed below.
                        MessageBox.Show(
                            "'" + sheet.SheetName + "' を正しく出力できませんでした。" + Environment.NewLine + Environment.NewLine +
                            exp.Message
                            , Constant.AppTitle
                            , MessageBoxButton.OK
                            , MessageBoxImage.Warning
                        );

                        ExceptionUtility.DebugException(exp);
                    }
                }
            }

            // シート名が取得できなかった場合
            if (sheetNames.Count == 0)
            {
                // シートをレポートブックから削除
                sheet.ReportBook.Remove(sheet);
            }

            return pageCounts;
        }

        #region 各種シートのヘッダ・ページ余白等の設定

        /// <summary>
        /// シート毎のヘッダ・ページ余白等の実行
        /// </summary>
        private static void setSheetHeaderAndMargin(ExSheet sheet)
        {
            // タイトル部を表紙以外はシートに設定（印刷時に表示）
            if (sheet.Text != "表紙" && LeftHeader != "")
            {
                // A sheet named exactly 表紙 gets no header, and an empty LeftHeader (print-subject
                // flag off) leaves the headers untouched.
                sheet.SetHeader("", "", LeftHeader);
            }

            // シートにページ余白等を設定
            sheet.SetMargin(Margin);
        }

        #endregion

        #endregion

        #region 引数クラス

        /// <summary>
        /// 処理中ダイアログの引数
        /// </summary>
        public class RunWorkerAsyncArgument
        {
            /// <summary>
            /// Written by the worker and read by TryOutputExcelFileItems after the run.
            /// </summary>
            private bool status;

            /// <summary>
            /// 処理結果
            /// </summary>
            public bool Status
            {
                get { return status; }
                set { status = value; }
            }

            public RunWorkerAsyncArgument()
            {
            }
        }

        /// <summary>
        /// ファイル出力処理の引数
        /// </summary>
        public class OutputFileRunWorkerAsyncArgument : RunWorkerAsyncArgument
        {
            /// <summary>
            /// The list is shared with the caller, and tryExcelSheetCopy trims it to its first
            /// book.
            /// </summary>
            private List<ReportBook> reportBookList;
            private bool isCalculated;
            private OutputTypes outputType;
            private string outputFolderPath;
            private string printerName;

            /// <summary>
            /// レポートブックリスト
            /// </summary>
            public List<ReportBook> ReportBookList
            {
                get { return reportBookList; }
            }

            /// <summary>
            /// 計算済みフラグ
            /// </summary>
            public bool IsCalculated
            {
                get { return isCalculated; }
            }

            /// <summary>
            /// 出力種別
            /// </summary>
            public OutputTypes OutputType
            {
                get { return outputType; }
            }

            /// <summary>
            /// 出力フォルダパス
            /// </summary>
            public string OutputFolderPath
            {
                get { return outputFolderPath; }
            }

            /// <summary>
            /// プリンタ名称
            /// </summary>
            public string PrinterName
            {
                get { return printerName; }
            }

            public OutputFileRunWorkerAsyncArgument(List<ReportBook> reportBookList, bool isCalculated, string outputFolderPath, string printerName, bool preview)
            {
                this.reportBookList = reportBookList;
                // Starts with no flags; with output type 0 the books are still built and opened in
                // Excel, but nothing is printed, previewed or copied.
                outputType = 0;
                this.isCalculated = isCalculated;
                // Blank inputs are stored as empty strings, never as null.
                this.outputFolderPath = "";
                this.printerName = "";

                // フォルダパスが指定されている場合はファイル保存を行う
                if (!string.IsNullOrWhiteSpace(outputFolderPath))
                {
                    outputType |= OutputTypes.Save;
                    this.outputFolderPath = outputFolderPath;
                }

                // プリンタ名称が指定されている場合は印刷またはプレビューを行う
                if (!string.IsNullOrWhiteSpace(printerName))
                {
                    // preview matters only when a printer name is given, and Print and Preview are
                    // never both set. Example: a folder plus a printer with preview true gives
                    // Save | Preview, value 5.
                    if (preview)
                    {
                        outputType |= OutputTypes.Preview;
                    }
                    else
                    {
                        outputType |= OutputTypes.Print;
                    }
                    this.printerName = printerName;
                }
            }
        }

        /// <summary>
        /// 出力種別
        /// </summary>
        [Flags]
        public enum OutputTypes : int
        {
            /// <summary>
            /// The values are powers of two, so they combine with | and are tested with HasFlag.
            /// </summary>
            Save = 1,
            Print = 2,
            Preview = 4,
        }

        #endregion
    }
}

/*
 * Runs the print and export dialog: the user ticks report items and sets date, margin and printer
 * values on a Print object bound as DataContext, and the button handlers turn those choices into a
 * TSV file, Excel workbooks, a preview or a printout. Each Excel path first calls setPropery to
 * copy the dialog values into the shared document data. Then tryOutputExcel collects ReportSheet
 * objects into one ReportBook, moves load calculation rooms beyond maxLoadCalcOutputCount into
 * extra books, and hands all books to tryOutputExcelFileItems. The isCalculated flag is shared by
 * the TSV and Excel paths, and closing the window only hides it.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;
using AlriDex.WPF.C1;
using Microsoft.Win32;
using Belnedex.CommonEntity;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.TSV;
using Belnedex.Brarerex.AcLoad7.Common;
using System.IO;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress
{
    /// <summary>
    /// PrintWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintWindow : Window, IContent
    {
        /// <summary>
        /// Shared window and binding managers, fetched by their constant keys. BM holds the page
        /// and document data that every report reads and that setPropery writes back.
        /// </summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get(Belnedex.Brarerex.AcLoad7.Common.Constant.AppWindowManager);
        public BindManager BM { get; set; } = BindManager.Get(Belnedex.Brarerex.AcLoad7.Common.Constant.BindManager);

        private Print printDTO;

        /// <summary>
        /// The logger is named after the declaring class, which is resolved by reflection when the
        /// field is initialised.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Passed to both the TSV and the Excel output managers. It switches to true after any
        /// successful output, so every later output from the same window instance receives true.
        /// </summary>
        private bool isCalculated = false;

        private List<string> printers = new List<string>();

        /// <summary>
        /// Every ReportBook is created from AppPath combined with this name, including the extra
        /// load-list books.
        /// </summary>
        readonly string templateFileName = Belnedex.Brarerex.AcLoad7.Common.Constant.PrintExcelBookFileTitle;

        /// <summary>
        /// 負荷計算リスト出力の上限値
        /// </summary>
        private int maxLoadCalcOutputCount = 50;

        /// <summary>
        /// Init runs right after InitializeComponent because it reads and wires the named controls.
        /// The start log is written only once construction has completed.
        /// </summary>
        public PrintWindow()
        {
            InitializeComponent();
            Init();
            logger.LogInformation(LogUtility.GetEndLog("[起動]帳票出力"));
        }

        public void Init()
        {
            // BuildingInfo is pointed at the design condition property so that getDefaultName can
            // take the subject from it while input is locked.
            BM.DocData.BuildingInfo = this.BM.PageData.DesignCondition.Property;

            printers = System.Drawing.Printing.PrinterSettings.InstalledPrinters.Cast<string>().ToList();
            // ArrayList.Adapter wraps the same list, so Sort orders the printer names in place
            // before they are bound to the combo box.
            System.Collections.ArrayList.Adapter(printers).Sort();
            this.cmbPrinter.ItemsSource = printers;

            // A fresh Print becomes the DataContext. The up-down handler and the room and zone
            // buttons read it back from DataContext, so it must be set before any of them can run.
            this.printDTO = new Print();
            this.DataContext = this.printDTO;

            this.grpIndoorRoomNull.Visibility = Visibility.Hidden;
            // Only one of the two indoor room combo boxes is shown, chosen by whether the Print
            // object reports zero rooms.
            this.cmbIndoorRoomNull.Visibility = printDTO.RoomCount == 0 ? Visibility.Visible : Visibility.Collapsed;
            this.cmbIndoorRoom.Visibility = printDTO.RoomCount == 0 ? Visibility.Collapsed : Visibility.Visible;

            // Button states are computed once from the initial check boxes, before any handler is
            // attached.
            setButtonIsEnabled();
            this.chkPrintDesignInfoAll.Click += new RoutedEventHandler(chkPrintDesignInfoAll_Click);
            this.chkPrintCheckListAll.Click += new RoutedEventHandler(chkPrintCheckListAll_Click);
            this.btnAllSelect.Click += new RoutedEventHandler(btnAllSelectOrUnSelect_Click);
            this.btnAllUnSelect.Click += new RoutedEventHandler(btnAllSelectOrUnSelect_Click);
            this.btnSelOutputRoom.Click += new RoutedEventHandler(btnSelOutputRoom_Click);
            this.btnSelOutputZone.Click += new RoutedEventHandler(btnSelOutputZone_Click);
            this.btnOutputTSV.Click += new RoutedEventHandler(btnOutputTSV_Click);
            this.btnPreview.Click += new RoutedEventHandler(btnPreview_Click);
            this.btnOutputExcelPrint.Click += new RoutedEventHandler(btnOutputExcelPrint_Click);
            this.btnOutputExcel.Click += new RoutedEventHandler(btnOutputExcel_Click);
            this.btnPrint.Click += new RoutedEventHandler(btnPrint_Click);
            this.btnClose.Click += new RoutedEventHandler(btnClose_Click);
        }

        public void SetDataContext(BindManager binder)
        {
        }

        /// <summary>
        /// Sets every enabled check box in the design-info panel to the state of the master box,
        /// and disabled boxes keep their value. A null IsChecked counts as unchecked.
        /// </summary>
        private void chkPrintDesignInfoAll_Click(object sender, RoutedEventArgs e)
        {
            Boolean isCheck = this.chkPrintDesignInfoAll.IsChecked.GetValueOrDefault(false);
            this.pnlPrintDesignInfo.OperateLogicalChildren(t =>
            {
                // 全指定する場合はCheckBoxのみ（有効状態で判定）
                CheckBox cb = t as CheckBox;
                if (cb != null && cb.IsEnabled)
                {
                    cb.IsChecked = isCheck;
                }
            });
        }
        /// <summary>
        /// Works the same way as the design-info handler, applied to the check-list panel.
        /// </summary>
        private void chkPrintCheckListAll_Click(object sender, RoutedEventArgs e)
        {
            Boolean isCheck = this.chkPrintCheckListAll.IsChecked.GetValueOrDefault(false);
            this.pnlPrintCheckList.OperateLogicalChildren(t =>
            {
                // 全指定する場合はCheckBoxのみ（有効状態で判定）
                CheckBox cb = t as CheckBox;
                if (cb != null && cb.IsEnabled)
                {
                    cb.IsChecked = isCheck;
                }
            });
        }
        /// <summary>
        /// Shared by the select-all and unselect-all buttons. The clicked button is identified only
        /// by comparing sender with btnAllSelect, and only enabled check boxes in pnlPrintItem
        /// change.
        /// </summary>
        private void btnAllSelectOrUnSelect_Click(object sender, RoutedEventArgs e)
        {
            (sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            Boolean isCheck = sender.Equals(this.btnAllSelect) ? true : false;
            this.pnlPrintItem.OperateLogicalChildren(t =>
            {
                // 全指定する場合はCheckBoxのみ（有効状態で判定）
                CheckBox cb = t as CheckBox;
                if (cb != null && cb.IsEnabled)
                {
                    cb.IsChecked = isCheck;
                }
            });
        }
        /// <summary>
        /// Recomputes which buttons can be used whenever a print item check box changes.
        /// </summary>
        private void print_Checked(object sender, RoutedEventArgs e)
        {
            setButtonIsEnabled();
        }

        /// <summary>
        /// Opens the room picker with the current selection. The picked rooms are written back only
        /// when the dialog returns true, and the Print object comes from the button's DataContext
        /// rather than from printDTO.
        /// </summary>
        private void btnSelOutputRoom_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null) { return; }
            Print print = btn.DataContext as Print;
            if (print == null) { return; }
            SelectOutputRoomWindow window = new SelectOutputRoomWindow(print.OutputRooms);
            window.Owner = this;
            if (window.ShowDialog().Value)
            {
                print.OutputRooms = window.OutputRooms;
            }
        }
        /// <summary>
        /// Zone counterpart of btnSelOutputRoom_Click, with the same rule that the selection is
        /// applied only on a true result.
        /// </summary>
        private void btnSelOutputZone_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null) { return; }
            Print print = btn.DataContext as Print;
            if (print == null) { return; }
            SelectOutputZoneWindow window = new SelectOutputZoneWindow(print.OutputZones);
            window.Owner = this;
            if (window.ShowDialog().Value)
            {
                print.OutputZones = window.OutputZones;
            }
        }

        /// <summary>
        /// Asks for the TSV path before any work, so nothing is computed when the dialog is
        /// cancelled. The wait cursor covers only the output call, and the window stays open
        /// whatever the outcome.
        /// </summary>
        private void btnOutputTSV_Click(object sender, RoutedEventArgs e)
        {
            /* ボタン動作前に出力先ファイルを選択させる */
            var outputFilePath = this.getTsvFilePath();

            /* 保存しないまま閉じた時は何もしない */
            if (string.IsNullOrWhiteSpace(outputFilePath))
            {
                return;
            }

            this.Cursor = Cursors.Wait;

            this.tryOutputTSV(outputFilePath);

            this.Cursor = null;
        }
        /// <summary>
        /// Preview passes an empty file name, so tryOutputExcel builds the default name and leaves
        /// the folder empty. The result is not used, and the window stays open.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            setPropery();

            this.tryOutputExcel("", printDTO.PrinterName, true);

            this.Cursor = null;
        }
        /// <summary>
        /// Saves and prints in one step: both the chosen path and the printer go to tryOutputExcel,
        /// and the window closes whatever the result.
        /// </summary>
        private void btnOutputExcelPrint_Click(object sender, RoutedEventArgs e)
        {
            var saveFileName = getExcelFilePath();
            if (string.IsNullOrWhiteSpace(saveFileName)) { return; }
            this.Cursor = Cursors.Wait;
            setPropery();
            this.tryOutputExcel(saveFileName, printDTO.PrinterName);
            this.Cursor = null;
            /* ウィンドウを閉じて終了 */
            this.Close();
        }
        /// <summary>
        /// Save-only variant. Unlike the print paths, it closes the window only when output
        /// succeeded, so a failure leaves the dialog open for another try.
        /// </summary>
        private void btnOutputExcel_Click(object sender, RoutedEventArgs e)
        {
            var saveFileName = getExcelFilePath();
            if (string.IsNullOrWhiteSpace(saveFileName)) { return; }
            this.Cursor = Cursors.Wait;
            setPropery();
            var result = this.tryOutputExcel(saveFileName);
            this.Cursor = null;
            if (result)
            {
                /* ウィンドウを閉じて終了 */
                this.Close();
            }
        }
        /// <summary>
        /// Prints without saving. The empty file name leaves the output folder empty, so no
        /// open-file prompt follows, and the window closes afterwards.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            setPropery();

            this.tryOutputExcel("", printDTO.PrinterName);

            this.Cursor = null;
            /* ウィンドウを閉じて終了 */
            this.Close();
        }
        /// <summary>
        /// Close raises Window_Closing, which saves the settings and hides the window instead of
        /// destroying it.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Cancelling the close keeps this instance alive, so its bound Print values survive until
        /// the window is shown again. setPropery runs first, so the document keeps the latest date,
        /// margin and unit settings even when nothing was output.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            setPropery();
            // 閉じてもOK(陽には[閉じる]はクリックされていない)が非表示にする
            this.Hide();
            e.Cancel = true;
        }


        /// <summary>
        /// Scans the enabled item check boxes other than the two master boxes. Despite their names,
        /// isUnCheck becomes true when any box is checked and isCheck becomes true when any box is
        /// unchecked. For example, with three boxes of which one is ticked, both flags are true and
        /// every button is enabled. With none ticked, only Select All stays enabled, because there
        /// is nothing to output.
        /// </summary>
        private void setButtonIsEnabled()
        {
            bool isUnCheck = false;
            bool isCheck = false;
            this.pnlPrintItem.OperateLogicalChildren(t =>
            {
                // 全指定する場合はCheckBoxのみ（有効状態で判定）
                CheckBox cb = t as CheckBox;
                if (cb != null && cb.IsEnabled == true && cb.Name != this.chkPrintDesignInfoAll.Name && cb.Name != this.chkPrintCheckListAll.Name)
                {
                    Boolean isRowCheck = cb.IsChecked.GetValueOrDefault(false);
                    isUnCheck |= isRowCheck;
                    isCheck |= !isRowCheck;
                }
            });

            this.btnAllSelect.IsEnabled = isCheck;
            this.btnAllUnSelect.IsEnabled = isUnCheck;
            this.btnPreview.IsEnabled = isUnCheck;
            this.btnOutputExcelPrint.IsEnabled = isUnCheck;
            this.btnOutputExcel.IsEnabled = isUnCheck;
            this.btnPrint.IsEnabled = isUnCheck;
        }

        /// <summary>
        /// Copies the dialog's print settings from printDTO into the document's DocumentProperty.
        /// Every Excel output path and the closing handler call it, so the reports and the saved
        /// document see the current values.
        /// </summary>
        private void setPropery()
        {
            BM.DocData.DocumentProperty.PrintSubjectPrintFlg = printDTO.PrintSubject;         //現場名帳票出力
            BM.DocData.DocumentProperty.PrintDateKind = printDTO.PrintDateType;               //日付種別
            BM.DocData.DocumentProperty.PrintYear = printDTO.PrintYear;                       //年
            BM.DocData.DocumentProperty.PrintMonth = printDTO.PrintMonth;                     //月
            BM.DocData.DocumentProperty.PrintDay = printDTO.PrintDay;                         //日
            BM.DocData.DocumentProperty.PrintMarginTop = printDTO.TopMargin;                  //天
            BM.DocData.DocumentProperty.PrintMarginLeft = printDTO.LeftMargin;                //左
            BM.DocData.DocumentProperty.PrintMarginRight = printDTO.RightMargin;              //右
            BM.DocData.DocumentProperty.PrintMarginBottom = printDTO.BottomMargin;            //下
            BM.DocData.DocumentProperty.PrintMarginHeader = printDTO.HeaderMargin;            //上
            BM.DocData.DocumentProperty.PrintMarginFooter = printDTO.FooterMargin;            //下
            BM.DocData.DocumentProperty.PrintStructureListUnit = printDTO.PrintStructureListUnit; //構造概略算定表単位
        }
        /// <summary>
        /// Runs the TSV export through TSVManager with the selected zone IDs and the outdoor-air
        /// flag. Only on success is isCalculated set and the user offered to open the file. When
        /// the manager reports failure, the method returns false without showing a message.
        /// </summary>
        private bool tryOutputTSV(string outputFilePath)
        {

            /* ExcelBook出力準備   */
            this.UpdateLayout();

            /* TSV出力実行 */
            if (TSVManager.TryOutputTSVFileItems(this, printDTO.OutputZoneIDs, isCalculated, outputFilePath, printDTO.IsPrintOutdoorAir))
            {
                /*集計済みをマーク */
                isCalculated = true;

                /* 出力結果を表示 */
                if (MessageBox.Show("TSVファイルを出力しました。" + Environment.NewLine + Environment.NewLine + "出力したTSVファイルを表示しますか？", Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    Process.Start("notepad.exe", outputFilePath);
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Builds every workbook for the selected items and outputs them in one call. With a file
        /// name, the folder and name are taken from it. Without one, as for preview and print, the
        /// name is the document subject plus the configured suffix and the folder stays empty,
        /// which later suppresses the open-file prompt. Returns false when no book was built or
        /// when output fails.
        /// </summary>
        private bool tryOutputExcel(string saveFileName, string printerName = null, bool preview = false)
        {


            bool result = false;
            string templatePath = Path.Combine(Belnedex.Brarerex.AcLoad7.Common.Constant.AppPath, this.templateFileName);

            string outputFolderPath = "";
            string outputFileName = "";

            if (!string.IsNullOrEmpty(saveFileName))
            {
                outputFolderPath = Path.GetDirectoryName(saveFileName);
                outputFileName = Path.GetFileName(saveFileName);
            }else
            {
                // The fallback name is Subject followed by OutputExcelFileNameAddString and .xlsx,
                // both read from the shared binding manager.
                outputFileName = BindManager.Get(Belnedex.Brarerex.AcLoad7.Common.Constant.BindManager).DocData.Information.Subject + BindManager.Get(Belnedex.Brarerex.AcLoad7.Common.Constant.BindManager).Settings.SettingInfo.OutputExcelFileNameAddString + ".xlsx";

            }


            // Collects the main book and any extra load-list books. outpuItemRestIDList holds the
            // room IDs that did not fit into the first load calculation sheet.
            var reportBookCollection = new List<ReportBook>();
            List<int> outpuItemRestIDList = new List<int>();

            /* ワークブックを作成 */
            var book = new ReportBook(templatePath, outputFileName);

            // The same PageNumber instance is given to every sheet of the main book, and each
            // extra load-list book below gets a new one.
            var pageNumber = new PageNumber();
            /* シートを作成 */
            var sheetCollection = new List<ReportSheet>();
            // Sheets are collected in the order of these checks.
            if (this.printDTO.PrintCover)
            {
                sheetCollection.Add(new ReportSheetCover(pageNumber));
            }
            if (this.printDTO.PrintLoadCalcList)
            {

                // With more than 50 rooms, the first 50 IDs go into the main book's load sheet and
                // are removed from the rest list, leaving the others for the split loop below. For
                // 120 rooms, IDs 1 to 50 stay here and 70 remain. Exactly 50 rooms take the else
                // branch and fit in one sheet.
                if (printDTO.OutputAirConditionRoomIDs.Count > maxLoadCalcOutputCount)
                {
                    // 上限値超過時は残りリストに移動する
                    outpuItemRestIDList = printDTO.OutputAirConditionRoomIDs;
                    int[] outputRoomArray = new int[maxLoadCalcOutputCount];
                    outpuItemRestIDList.CopyTo(0, outputRoomArray, 0, maxLoadCalcOutputCount);
                    outpuItemRestIDList.RemoveRange(0, maxLoadCalcOutputCount);
                    sheetCollection.Add(new ReportSheetLoadCalcList(pageNumber, printDTO.IsPrintOutdoorAir, outputRoomArray.ToList()));
                }
                else
                {
                    sheetCollection.Add(new ReportSheetLoadCalcList(pageNumber, printDTO.IsPrintOutdoorAir, printDTO.OutputAirConditionRoomIDs));
                }
            }
            if (this.printDTO.PrintAggregateList)
            {
                sheetCollection.Add(new ReportSheetAggregateList(pageNumber, this.printDTO.IsPrintOutdoorAir, this.printDTO.OutputZoneIDs));
            }
            if (this.printDTO.PrintAngleList)
            {
                sheetCollection.Add(new ReportSheetAngleList(pageNumber));
            }
            if (this.printDTO.PrintTempList)
            {
                sheetCollection.Add(new ReportSheetTempList(pageNumber));
            }
            // Scans the structures of the selected rooms to decide which SG sheets to add. A
            // WindowRoofID that matches a name-list entry with IsWindowRoof marks a window, and a
            // LouverID that matches an entry without it marks a louver. The scan stops early once
            // both have been found.
            if (this.printDTO.PrintSGList)
            {
                bool isWindow = false;
                bool isLouver = false;
                foreach (var id in printDTO.OutputAirConditionRoomIDs)
                {
                    if (isWindow && isLouver)
                    {
                        break;
                    }
                    var room = this.BM.PageData.RoomRegist.Room.RoomItemSource.Find(x => x.ID == id);
                    if (room != null)
                    {
                        foreach (var structure in room.StructureItemsSource.FindAll(x => x.WindowRoofID > 0))
                        {
                            if (!isWindow && this.BM.PageData.GlassStructure.WindowRoof.NameListItemSource.Exists(x => x.ID == structure.WindowRoofID && x.IsWindowRoof))
                            {
                                isWindow = true;
                            }
                        }
                        foreach (var structure in room.StructureItemsSource.FindAll(x => x.LouverID > 0))
                        {
                            if (!isLouver && this.BM.PageData.GlassStructure.WindowRoof.NameListItemSource.Exists(x => x.ID == structure.LouverID && !x.IsWindowRoof))
                            {
                                isLouver = true;
                            }
                        }
                    }
                }

                // When neither kind is found, the plain SG list is still added, so it appears once
                // in that case and in the window-only case. When both kinds are found, both the SG
                // list and the louver list are added.
                if (!isWindow &&!isLouver)
                {
                    sheetCollection.Add(new ReportSheetSGList(pageNumber, this.printDTO.OutputAirConditionRoomIDs));
                }
                if (isWindow)
                {
                    sheetCollection.Add(new ReportSheetSGList(pageNumber, this.printDTO.OutputAirConditionRoomIDs));
                }
                if (isLouver)
                {
                    sheetCollection.Add(new ReportSheetSGLouverList(pageNumber, this.printDTO.OutputAirConditionRoomIDs));
                }
            }
            if (this.printDTO.PrintOuterStructureLoadList)
            {
                sheetCollection.Add(new ReportSheetStructureLoadList(pageNumber, PrintRoomStructureType.外壁_屋根, this.printDTO.OutputAirConditionRoomIDs));
            }
            if (this.printDTO.PrintInnerStructureLoadList)
            {
                sheetCollection.Add(new ReportSheetStructureLoadList(pageNumber, PrintRoomStructureType.窓ガラス_内壁, this.printDTO.OutputAirConditionRoomIDs));
            }
            if (this.printDTO.PrintGlassLoadList)
            {
                sheetCollection.Add(new ReportSheetGlassLoadList(pageNumber, this.printDTO.OutputAirConditionRoomIDs));
            }
            if (this.printDTO.PrintRoomConditionList)
            {
                sheetCollection.Add(new ReportSheetRoomConditionList(pageNumber, this.printDTO.OutputAirConditionRoomIDs));
            }
            if (this.printDTO.PrintRoomDraftList)
            {
                sheetCollection.Add(new ReportSheetRoomDraftList(pageNumber, this.printDTO.OutputAirConditionRoomIDs));
            }
            if (this.printDTO.PrintStructureList)
            {
                sheetCollection.Add(new ReportSheetStructureList(pageNumber));
            }
            if (this.printDTO.PrintSizeList)  //寸法
            {
                // The four room registration lists share one sheet class and differ only by form
                // type. Like the room structure list, they use OutputRoomIDs, while the load and
                // structure lists above use OutputAirConditionRoomIDs.
                sheetCollection.Add(new ReportSheetRoomRegistList(pageNumber, RoomPrintFormType.寸法_設計用屋内条件, this.printDTO.OutputRoomIDs));
            }
            if (this.printDTO.PrintLightingPowerList)  //照明機器
            {
                sheetCollection.Add(new ReportSheetRoomRegistList(pageNumber, RoomPrintFormType.照明_人体, this.printDTO.OutputRoomIDs));
            }
            if (this.printDTO.PrintOtherHeatList)  //その他内部発熱
            {
                sheetCollection.Add(new ReportSheetRoomRegistList(pageNumber, RoomPrintFormType.その他内部発熱_すきま風_外気, this.printDTO.OutputRoomIDs));
            }
            if (this.printDTO.PrintCalcConditionList)  //計算条件
            {
                sheetCollection.Add(new ReportSheetRoomRegistList(pageNumber, RoomPrintFormType.計算条件, this.printDTO.OutputRoomIDs));
            }
            if (this.printDTO.PrintStructureAtRoomList)
            {
                sheetCollection.Add(new ReportSheetRoomStructureList(pageNumber, this.printDTO.OutputRoomIDs));
            }
            if (this.printDTO.PrintMaterialList)
            {
                sheetCollection.Add(new ReportSheetMaterialList(pageNumber));
            }

            book.AddRange(sheetCollection);
            // シートが1つでも作成されていたらブックに追加
            if (book.SheetsCount > 0)
            {
                // 出力対象ブックファイルリストに追加
                reportBookCollection.Add(book);
            }

            /* 負荷計算リストの上限分岐出力 */
            if (this.printDTO.PrintLoadCalcList)
            {
                // Each pass writes up to 50 of the remaining rooms into a separate book named
                // after the range it covers. j counts the rooms already placed, and arrayNo is the
                // last position in the current chunk. Tracing 120 rooms: the first pass has j 50
                // and arrayNo 100, giving "name 51-100.xlsx" and leaving 20. The second pass has j
                // 100 and arrayNo 120, because only 20 remain, giving "name 101-120.xlsx". The
                // list is then cleared and the loop ends.
                List<ReportSheet> load = null;
                int j = maxLoadCalcOutputCount;
                while (outpuItemRestIDList.Count > 0)
                {
                    int arrayNo = j + maxLoadCalcOutputCount;
                    if (maxLoadCalcOutputCount > outpuItemRestIDList.Count)
                    {
                        arrayNo = j + outpuItemRestIDList.Count;
                    }
                    if (!string.IsNullOrEmpty(saveFileName))
                    {
                        // With a chosen path, the range suffix is appended to the name without its
                        // extension. The folder is still the one taken from saveFileName earlier,
                        // so all books are written to the same place.
                        outputFileName = Path.GetFileNameWithoutExtension(saveFileName) + " " + (j+1).ToString() + "-" + arrayNo.ToString() + ".xlsx";

                    }
                    else
                    {
                        outputFileName = BindManager.Get(Belnedex.Brarerex.AcLoad7.Common.Constant.BindManager).DocData.Information.Subject + BindManager.Get(Belnedex.Brarerex.AcLoad7.Common.Constant.BindManager).Settings.SettingInfo.OutputExcelFileNameAddString + " " + (j + 1).ToString() + "-" + arrayNo.ToString() + ".xlsx";

                    }

                    j += maxLoadCalcOutputCount;
                    // Each extra book is built from the same template, with its own PageNumber and
                    // a single load calculation sheet.
                    var book1 = new ReportBook(Path.Combine(Belnedex.Brarerex.AcLoad7.Common.Constant.AppPath, this.templateFileName), outputFileName);
                    var pageNumber1 = new PageNumber();
                    load = new List<ReportSheet>();
                    if (outpuItemRestIDList.Count > maxLoadCalcOutputCount)
                    {
                        int[] outputRoomArray = new int[maxLoadCalcOutputCount];
                        outpuItemRestIDList.CopyTo(0, outputRoomArray, 0, maxLoadCalcOutputCount);
                        outpuItemRestIDList.RemoveRange(0, maxLoadCalcOutputCount);
                        load.Add(new ReportSheetLoadCalcList(pageNumber1, printDTO.IsPrintOutdoorAir, outputRoomArray.ToList()));
                    }
                    else
                    {
                        // The last chunk takes a copy of whatever remains and then clears the
                        // list, which ends the loop.
                        load.Add(new ReportSheetLoadCalcList(pageNumber1, printDTO.IsPrintOutdoorAir, outpuItemRestIDList.ToList()));
                        outpuItemRestIDList.Clear();
                    }
                    book1.AddRange(load);
                    // シートが1つでも作成されていたらブックに追加
                    if (book1.SheetsCount > 0)
                    {
                        // 出力対象ブックファイルリストに追加
                        reportBookCollection.Add(book1);
                    }
                }
            }

            /* 出力実行 */
            if (reportBookCollection.Count > 0)
            {
                // Nothing is output when no book was built, and the method then returns false.
                result = this.tryOutputExcelFileItems(reportBookCollection, outputFolderPath, printerName, preview);
            }
            return result;
        }

        /// <summary>
        /// Excelファイル出力
        /// </summary>
        protected bool tryOutputExcelFileItems(List<ReportBook> outputItemList, string outputFolderPath, string printerName, bool preview)
        {
            /* ExcelBook出力準備   */
            this.UpdateLayout();

            /* ExcelBookファイル出力実行 */
            if (ReportManager.TryOutputExcelFileItems(this, outputItemList, isCalculated, outputFolderPath, printerName, preview))
            {
                /* ExcelBook使用後のガベージ処理 */
                GC.Collect();
                // The second Collect reclaims objects whose finalizers have just run during
                // WaitForPendingFinalizers.
                GC.WaitForPendingFinalizers();
                GC.Collect();

                /*集計済みをマーク */
                isCalculated = true;

                /* 保存した時は出力結果を表示する */
                if (!string.IsNullOrEmpty(outputFolderPath))
                {
                    // Only saved output has a folder. The window is hidden first and the question
                    // is owned by the main window. If the user agrees, each book is opened by its
                    // output file name in that folder.
                    this.Hide();

                    string message = "出力したExcelファイルを表示しますか?";

                    if (MessageBox.Show(WM.MainWindow, message, Belnedex.Brarerex.AcLoad7.Common.Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        foreach (var outputItem in outputItemList)
                        {
                            Process.Start(Path.Combine(outputFolderPath, outputItem.GetOutputFileName()));
                        }
                    }
                }
                // Returns true after any successful output, whether or not the files are opened.
                // When ReportManager reports failure it returns false and leaves isCalculated
                // unchanged.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows a save dialog with the default name set to Subject, or DefaultFileName when
        /// Subject is null, plus the configured suffix. Unlike getExcelFilePath, it ignores the
        /// input-lock state. Returns null on cancel.
        /// </summary>
        private string showSaveDialog()
        {
            /* 保存ダイアログからファイル名を取得する */
            var d = new SaveFileDialog();

            d.Title = "Excelファイルの保存";
            d.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();
            d.Filter = "Microsoft Excel ファイル | *.xlsx";
            var outputFileName = BindManager.Get(Belnedex.Brarerex.AcLoad7.Common.Constant.BindManager).DocData.Information.Subject ?? Belnedex.Brarerex.AcLoad7.Common.Constant.DefaultFileName;
            d.FileName = outputFileName + BindManager.Get(Belnedex.Brarerex.AcLoad7.Common.Constant.BindManager).Settings.SettingInfo.OutputExcelFileNameAddString + ".xlsx";

            return d.ShowDialog().GetValueOrDefault() ? d.FileName : null;
        }

        /// <summary>
        /// The default name is getDefaultName plus the configured suffix. Returns the chosen full
        /// path, or null when the dialog is cancelled, which every caller treats as a signal to do
        /// nothing.
        /// </summary>
        private string getExcelFilePath()
        {
            var outputFileName = this.getDefaultName() + this.BM.Settings.SettingInfo.OutputExcelFileNameAddString + ".xlsx";
            SaveFileDialog d = new SaveFileDialog();
            d.Title = "Excelファイルの保存";
            d.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();
            d.Filter = "Microsoft Excel ファイル | *.xlsx";
            d.FileName = outputFileName;



            return d.ShowDialog().GetValueOrDefault() ? d.FileName : null;
        }
        /// <summary>
        /// Follows the same pattern as getExcelFilePath, with a fixed aggregate-table suffix and a
        /// .tsv filter. A null result means the dialog was cancelled.
        /// </summary>
        private string getTsvFilePath()
        {
            var outputFileName = this.getDefaultName() + "_熱負荷集計表.tsv";
            SaveFileDialog d = new SaveFileDialog();
            d.Title = "熱負荷集計表TSVファイルの保存";
            d.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();
            d.Filter = "タブ区切りテキストファイル | *.tsv";
            d.FileName = outputFileName;

            return d.ShowDialog().GetValueOrDefault() ? d.FileName : null;

        }
        /// <summary>
        /// While input is locked, the subject comes from BuildingInfo, which Init pointed at the
        /// design condition property. Otherwise it comes from the document information. A null
        /// subject falls back to DefaultFileName.
        /// </summary>
        private string getDefaultName()
        {
            string outputFileName = "";
            if (DataManagementSys.IsInputLock)
            {
                outputFileName = this.BM.DocData.BuildingInfo.Subject;
            }
            else
            {
                outputFileName = this.BM.DocData.Information.Subject;
            }
            outputFileName = outputFileName ?? Belnedex.Brarerex.AcLoad7.Common.Constant.DefaultFileName;
            return outputFileName;
        }

        /// <summary>
        /// The button Tag encodes both the direction and the target: its first character is a sign
        /// and the rest names an int property of Print. A Tag of "-PrintYear" parses "-1" to -1 and
        /// lowers PrintYear by one, while "+PrintDay" adds one. An unknown property name or a
        /// missing Print DataContext leaves everything unchanged, and a null value is treated as 0
        /// before stepping.
        /// </summary>
        private void UpDown_Click(object sender, RoutedEventArgs e)
        {
            RepeatButton btn = sender as RepeatButton;

            // UpDown：加算減算値
            int updown = int.Parse(btn.Tag.ToString().Substring(0, 1) + "1");
            // カラム名取得
            string col = btn.Tag.ToString().Substring(1);

            // プロパティ情報取得
            PropertyInfo pi = typeof(Print).GetProperty(col);
            if (pi == null)
            {
                return;
            }

            Print dto = this.DataContext as Print;
            if (dto == null)
            {
                return;
            }

            int? intVal = pi.GetValue(dto) as int?;
            pi.SetValue(dto, intVal.GetValueOrDefault(0) + updown);
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so selections from controls inside the tabs
        /// also arrive here. The TabItem check keeps only tab switches for the log.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (WM.Status != WindowStatus.HasLoaded)
            {
                // 編集可能なときのみタブ選択のログをだす。
                return;
            }
            foreach (var item in e.AddedItems)
            {
                TabItem tabItem = item as TabItem;
                if (tabItem != null)
                {
                    string tabName = tabItem.Header.ToString();
                    logger.LogInformation(LogUtility.GetSelectionTabLog(tabName));
                }
            }
        }
    }

}

/*
 * Drives a print dialog for the load calculation data. It collects the user's choices in a
 * Model.Entity.Print object bound as the DataContext, keeps the output buttons enabled only while
 * some printable item is checked, and turns each request into TSV or Excel output. The Excel
 * buttons first copy the dialog settings into BM.DocData through setPropery. tryOutputExcel then
 * builds one ReportBook of the selected sheets, plus extra books that split the load calculation
 * rooms into batches of maxLoadCalcOutputCount, and tryOutputExcelFileItems hands them all to
 * ReportManager. The isCalculated flag is shared by the TSV and Excel paths, and closing is turned
 * into hiding, so the same instance and its state live on between showings.
 */
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad.Model.Gateway;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.Progress
{
    /// <summary>
    /// PrintWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintWindow : Window, IContent

    {
        #region プロパティ

        /// <summary>
        /// ウィンドウマネージャ取得
        /// </summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();

        /// <summary>
        /// バインドマネージャ取得
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get();
        #endregion

        #region フィールド

        /// <summary>
        /// Logger named after the declaring type; the constructor and Init write start and end
        /// entries through it, and the Excel path writes managed memory figures at debug level.
        /// </summary>
        private readonly log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The bound settings object. Init creates it and sets it as DataContext, and every output
        /// method reads its flags and ID lists. The room, zone and up/down handlers reach the same
        /// object through DataContext instead of this field.
        /// </summary>
        private Model.Entity.Print printDTO;
        /// <summary>
        /// Names of the installed printers, sorted in Init and used as the printer combo box
        /// source.
        /// </summary>
        private List<string> printers = new List<string>();
        /// <summary>
        /// Starts false and is passed to TSVManager and ReportManager on each output. It is set
        /// true only after a successful TSV or Excel output and nothing in this class sets it back,
        /// so later outputs from the same window instance pass true.
        /// </summary>
        private bool isCalculated = false;
        /// <summary>
        /// Template workbook name, combined with Common.Constant.AppPath to open every ReportBook:
        /// the main book and each extra load calculation book.
        /// </summary>
        private string templateFileName = Common.Constant.PrintExcelBookFileTitle;

        /// <summary>
        /// 負荷計算書出力最大時件数
        /// </summary>
        private int maxLoadCalcOutputCount = 50;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// 印刷ウィンドウクラスのコンストラクタ
        /// </summary>
        public PrintWindow()
        {
            // Prefixes both log entries with the current method name, so the start and end entries
            // of one call can be matched.
            string messageFormat_ = AlriDex.Common.ReflectionUtility.GetCurrentMethodName() + " {0}";
            logger.InfoFormat(messageFormat_, "開始");

            //画面部品の初期化
            InitializeComponent();

            //ウィンドウの初期化
            this.Init();

            logger.InfoFormat(messageFormat_, "終了");
        }
        #endregion

        #region IContentメンバ

        /// <summary>
        /// ウィンドウの初期化
        /// </summary>
        public void Init()
        {
            string messageFormat = AlriDex.Common.ReflectionUtility.GetCurrentMethodName() + " {0}";
            logger.InfoFormat(messageFormat, "開始");

            // Copies the design condition property into DocData.BuildingInfo. getDefaultName reads
            // its Subject while input is locked, so this must run before any save dialog is shown.
            this.BM.DocData.BuildingInfo = this.BM.PageData.DesignCondition.Property;
            //プリンターの設定
            this.printers = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
            // List.Sort with the default string comparer, so the combo box lists the printer names
            // alphabetically rather than in the order PrinterSettings returns them.
            this.printers.Sort();
            this.cmbPrinter.ItemsSource = printers;

            //DTOの初期化
            this.printDTO = new Model.Entity.Print();
            // The new object becomes the binding source for the controls and, through DataContext
            // inheritance, the object the output room and zone buttons read in their handlers.
            this.DataContext = this.printDTO;

            //室名で出力対象を指定する場合、室名コンボボックスの制御
            this.grpIndoorRoomNull.Visibility = Visibility.Collapsed;
            // Both visibilities are chosen from RoomCount on the freshly created object. With 0
            // rooms the placeholder combo box shows and the room combo box is collapsed; otherwise
            // it is the reverse. This is decided only here.
            this.cmbIndoorRoomNull.Visibility = printDTO.RoomCount == 0 ?
                Visibility.Visible : Visibility.Collapsed;
            this.cmbIndoorRoom.Visibility = printDTO.RoomCount == 0 ?
                Visibility.Collapsed : Visibility.Visible;

            //ボタンの状態を初期化
            setButtonIsEnabled();

            // 条件印刷全チェック/解除クリックイベントセット
            chkPrintDesignInfoAll.Click += chkPrintDesignInfoAll_Click;
            // 印刷項目全チェック/解除クリックイベントセット
            chkPrintCheckListAll.Click += chkPrintCheckListAll_Click;

            //イベントセット
            btnAllSelect.Click += btnAllSelectOrUnSelect_Click;
            // One handler serves both buttons and tells them apart by comparing the sender with
            // btnAllSelect.
            btnAllUnSelect.Click += btnAllSelectOrUnSelect_Click;
            // Subscriptions use +=, so a second call to Init would attach every handler again and
            // each click would run it twice. Init also replaces printDTO, which drops the earlier
            // choices.
            btnSelOutputRoom.Click += btnSelOutputRoom_Click;
            btnSelOutputZone.Click += btnSelOutputZone_Click;
            btnOutputTSV.Click += btnOutputTSV_Click;
            btnPreview.Click += btnPreview_Click;
            btnOutputExcelPrint.Click += btnOutputExcelPrint_Click;
            btnOutputExcel.Click += btnOutputExcel_Click;
            btnPrint.Click += btnPrint_Click;
            btnClose.Click += btnClose_Click;
            logger.InfoFormat(messageFormat, "終了");
        }
        /// <summary>
        /// データコンテキストのセット
        /// </summary>
        /// <param name="binder">バインドマネージャー</param>
        public void SetDataContext(BindManager binder)
        {
        }
        #endregion

        /// <summary>
        /// 設計条件印刷項目、全チェック／解除クリックイベント
        /// </summary>
        private void chkPrintDesignInfoAll_Click(object sender, RoutedEventArgs e)
        {
            // チェックボックスのチェック状態を取得
            bool isCheck
                = this.chkPrintDesignInfoAll.IsChecked.GetValueOrDefault(false);

            // 設計条件印刷項目のチェック／解除
            AlriDex.WPF.WPFUtility.OperateLogicalChildren(this.pnlPrintDesignInfo,
                (DependencyObject t) =>
                {
                    // Only enabled check boxes are changed, so disabled items keep their state.
                    // Logical children that are not check boxes fail the as cast and are skipped.
                    CheckBox vCheckBox = t as CheckBox;
                    if (vCheckBox != null && vCheckBox.IsEnabled)
                    {
                        vCheckBox.IsChecked = isCheck;
                    }
                });
        }

        /// <summary>
        /// 印刷項目、全チェック／解除クリックイベント
        /// </summary>
        private void chkPrintCheckListAll_Click(object sender, RoutedEventArgs e)
        {
            // チェックボックスのチェック状態を取得
            bool isCheck
                = this.chkPrintCheckListAll.IsChecked.GetValueOrDefault(false);

            // 印刷項目のチェック／解除
            AlriDex.WPF.WPFUtility.OperateLogicalChildren(this.pnlPrintCheckList,
                (DependencyObject t) =>
                {
                    // Same pattern as the design condition panel, limited to the children of
                    // pnlPrintCheckList.
                    CheckBox vCheckBox = t as CheckBox;
                    if (vCheckBox != null && vCheckBox.IsEnabled)
                    {
                        vCheckBox.IsChecked = isCheck;
                    }
                });
        }

        /// <summary>
        /// Sets every enabled check box under pnlPrintItem to checked when the sender is
        /// btnAllSelect, and to unchecked for any other sender, after moving focus off the clicked
        /// button.
        /// </summary>
        private void btnAllSelectOrUnSelect_Click(object sender, RoutedEventArgs e)
        {
            //イベントが発生したコントロールのフォーカスを移動させ、データバインドを強制的に評価させる
            (sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            //処理分岐フラグ
            bool isCheck = sender.Equals(btnAllSelect);

            //印刷チェックボックスを一括でチェック／解除する
            AlriDex.WPF.WPFUtility.OperateLogicalChildren(this.pnlPrintItem,
                (DependencyObject t) =>
                {
                    CheckBox vCheckBox = t as CheckBox;
                    if (vCheckBox != null && vCheckBox.IsEnabled)
                    {
                        vCheckBox.IsChecked = isCheck;
                    }
                });
        }

        /// <summary>
        /// Recomputes which buttons are enabled whenever a check box changes. setButtonIsEnabled
        /// walks the whole panel instead of looking only at the sender.
        /// </summary>
        private void print_Checked(object sender, RoutedEventArgs e)
        {
            setButtonIsEnabled();
        }

        /// <summary>
        /// Opens SelectOutputRoomWindow with the current room list. Its OutputRooms are stored on
        /// the DTO only if the dialog returns true, so cancelling keeps the earlier selection.
        /// </summary>
        private void btnSelOutputRoom_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
            {
                return;
            }

            // Uses the button's DataContext, which is the window's printDTO unless the button sets
            // its own. A failed cast ends the handler without a message.
            Model.Entity.Print printDTO = button.DataContext as Model.Entity.Print;
            if (printDTO == null)
            {
                return;
            }

            SelectOutputRoomWindow window = new SelectOutputRoomWindow(printDTO.OutputRooms);
            window.Owner = this;
            // ShowDialog blocks until the dialog closes and returns a nullable bool. Setting Owner
            // above keeps the dialog tied to this window.
            if (window.ShowDialog().Value == true)
            {
                printDTO.OutputRooms = window.OutputRooms;
            }
        }

        /// <summary>
        /// Same flow as btnSelOutputRoom_Click, for the zone list through SelectOutputZoneWindow.
        /// </summary>
        private void btnSelOutputZone_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
            {
                return;
            }

            Model.Entity.Print printDTO = button.DataContext as Model.Entity.Print;
            if (printDTO == null)
            {
                return;
            }

            SelectOutputZoneWindow window = new SelectOutputZoneWindow(printDTO.OutputZones);
            window.Owner = this;
            if (window.ShowDialog().Value == true)
            {
                printDTO.OutputZones = window.OutputZones;
            }
        }

        /// <summary>
        /// Exports the heat load aggregate table as TSV. Unlike the Excel buttons, it does not call
        /// setPropery and leaves the window open.
        /// </summary>
        private void btnOutputTSV_Click(object sender, RoutedEventArgs e)
        {
            //出力先のファイル名を取得
            string saveFileName = getTsvFilePath();
            // A cancelled save dialog returns null, and IsNullOrWhiteSpace catches it before the
            // cursor is changed.
            if (string.IsNullOrWhiteSpace(saveFileName))
            {
                return;
            }

            //出力中の為ポインタを砂時計に変更
            this.Cursor = Cursors.Wait;

            //ファイル出力
            this.tryOutputTSV(saveFileName);

            //ポインタを標準の状態に戻す
            this.Cursor = null;
        }

        /// <summary>
        /// Passes an empty file name and preview true. tryOutputExcel therefore builds a temporary
        /// name from the subject and leaves the folder empty. The window stays open afterwards.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            //出力中の為ポインタを砂時計に変更
            this.Cursor = Cursors.Wait;

            //照査項目のコントロールから設定ファイルのクラスにプロパティを移管する
            setPropery();

            //印刷プレビューを実行
            this.tryOutputExcel(string.Empty, printDTO.PrinterName, true);

            //ポインタを標準の状態に戻す
            this.Cursor = null;
        }

        /// <summary>
        /// Asks for a save path, then saves and prints to the selected printer. The window is
        /// closed whether or not the output succeeded.
        /// </summary>
        private void btnOutputExcelPrint_Click(object sender, RoutedEventArgs e)
        {
            //出力先のファイル名を取得
            string saveFileName = getExcelFilePath();
            if (string.IsNullOrWhiteSpace(saveFileName))
            {
                return;
            }

            //出力中の為ポインタを砂時計に変更
            this.Cursor = Cursors.Wait;

            //照査項目のコントロールから設定ファイルのクラスにプロパティを移管する
            setPropery();

            //Excelファイルを印刷して保存
            this.tryOutputExcel(saveFileName, printDTO.PrinterName);

            //ポインタを標準の状態に戻す
            this.Cursor = null;

            //印刷用ウィンドウを非表示
            this.Close();
        }

        /// <summary>
        /// Saves the workbooks with no printer name, so the null default applies, and with preview
        /// false. The window closes only when tryOutputExcel reports success, so after a failure
        /// the settings stay on screen.
        /// </summary>
        private void btnOutputExcel_Click(object sender, RoutedEventArgs e)
        {
            //出力先のファイル名を取得
            string saveFileName = getExcelFilePath();
            if (string.IsNullOrWhiteSpace(saveFileName))
            {
                return;
            }

            //出力中の為ポインタを砂時計に変更
            this.Cursor = Cursors.Wait;

            //照査項目のコントロールから設定ファイルのクラスにプロパティを移管する
            setPropery();

            //印刷をしないExcelファイルを保存
            bool isSuccess = this.tryOutputExcel(saveFileName);

            //ポインタを標準の状態に戻す
            this.Cursor = null;

            //出力に成功したら印刷用ウィンドウを非表示
            if (isSuccess)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Prints without asking for a path. The empty file name makes tryOutputExcel use the
        /// subject-based temporary name and an empty folder, which also skips the question about
        /// opening the files.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            //出力中の為ポインタを砂時計に変更
            this.Cursor = Cursors.Wait;

            //照査項目のコントロールから設定ファイルのクラスにプロパティを移管する
            setPropery();

            //印刷を実行
            this.tryOutputExcel(string.Empty, printDTO.PrinterName);

            //ポインタを標準の状態に戻す
            this.Cursor = null;

            //印刷用ウィンドウを非表示
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            //印刷用ウィンドウを非表示
            this.Close();
        }

        /// <summary>
        /// When it handles Closing, this copies the current settings into DocData, hides the window
        /// and cancels the close. Each Close call in this class then leaves the instance alive with
        /// its printDTO, printers and isCalculated for the next showing.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //照査項目のコントロールから設定ファイルのクラスにプロパティを移管する
            setPropery();

            //印刷用ウィンドウを非表示
            this.Hide();

            // Without this cancel the window would be closed for good; the Hide above is what the
            // user sees instead.
            e.Cancel = true;
        }

        /// <summary>
        /// ボタン状態の設定
        /// </summary>
        private void setButtonIsEnabled()
        {
            // 印刷にチェックが入った項目があるか判定する。入っていれば TRUE
            bool isUnCheck = false;

            // 印刷にチェックが入っていない項目があるか判定する。入っていれば TRUE
            bool isCheck = false;

            //印刷チェックボックスの内容を見て、ボタンの有効無効をチェックする
            AlriDex.WPF.WPFUtility.OperateLogicalChildren(this.pnlPrintItem,
                (DependencyObject t) =>
                {
                    CheckBox vCheckBox = t as CheckBox;

                    // Disabled boxes are ignored so they cannot keep the output buttons enabled.
                    // The two select-all boxes are excluded by name so they do not count as
                    // printable items.
                    if (vCheckBox != null && vCheckBox.IsEnabled)
                    {
                        // 条件印刷全チェック／解除を除外する
                        if (vCheckBox.Name != this.chkPrintDesignInfoAll.Name
                            && vCheckBox.Name != this.chkPrintCheckListAll.Name)
                        {
                            bool isChecked
                                = vCheckBox.IsChecked.GetValueOrDefault(false);
                            // isUnCheck becomes true once any counted box is checked, and isCheck
                            // once any is unchecked. With three boxes and one checked, both end
                            // true; with all three checked, only isUnCheck is true.
                            isUnCheck |= isChecked;
                            isCheck |= !isChecked;
                        }
                    }
                });

            // All-select is offered only while something is unchecked, and all-unselect only while
            // something is checked. Preview, print and both Excel buttons need at least one
            // checked item. The TSV, room, zone and close buttons are not touched here.
            btnAllSelect.IsEnabled = isCheck;
            btnAllUnSelect.IsEnabled = isUnCheck;
            btnPreview.IsEnabled = isUnCheck;
            btnOutputExcelPrint.IsEnabled = isUnCheck;
            btnOutputExcel.IsEnabled = isUnCheck;
            btnPrint.IsEnabled = isUnCheck;
        }

        /// <summary>
        /// 印刷ウィンドウ側の照査項目設定項目をDocDataのクラスにプロパティ移管
        /// </summary>
        private void setPropery()
        {
            //照査項目設定ダイアログで使用した項目を設定ファイルクラスにも反映する
            BM.DocData.DocumentProperty.PrintSubjectPrintFlg = printDTO.PrintSubject;

            //印刷ウィンドウで設定した項目をDocDataのクラスに格納
            this.BM.DocData.DocumentProperty.PrintRoomID = printDTO.IndoorRoom?.ID;
            // The print date kind and its parts follow, then the six page margins. setPropery runs
            // before each Excel output and on closing, so DocData holds what the dialog showed at
            // that moment.
            this.BM.DocData.DocumentProperty.PrintDateKind = printDTO.PrintDateType;
            this.BM.DocData.DocumentProperty.PrintYear = printDTO.PrintYear;
            this.BM.DocData.DocumentProperty.PrintMonth = printDTO.PrintMonth;
            this.BM.DocData.DocumentProperty.PrintDay = printDTO.PrintDay;
            this.BM.DocData.DocumentProperty.PrintMarginTop = printDTO.TopMargin;
            this.BM.DocData.DocumentProperty.PrintMarginLeft = printDTO.LeftMargin;
            this.BM.DocData.DocumentProperty.PrintMarginRight = printDTO.RightMargin;
            this.BM.DocData.DocumentProperty.PrintMarginBottom = printDTO.BottomMargin;
            this.BM.DocData.DocumentProperty.PrintMarginHeader = printDTO.HeaderMargin;
            this.BM.DocData.DocumentProperty.PrintMarginFooter = printDTO.FooterMargin;
        }

        /// <summary>
        /// TSVファイルの作成
        /// </summary>
        private bool tryOutputTSV(string outputFilePath)
        {
            //出力前に画面を更新する
            this.UpdateLayout();

            //熱負荷集計書のTSVファイルを作成する
            if (Model.Logic.IO.Print.TSVManager.TryOutputTSVFileItems(this, printDTO.OutputZoneIDs, this.isCalculated, outputFilePath))
            {
                // Set only when TryOutputTSVFileItems reports success, so later TSV or Excel
                // outputs pass true to the managers.
                this.isCalculated = true;
                // 出力ファイル表示確認
                if (MessageBox.Show("TSVファイルを出力しました。" +
                    Environment.NewLine +
                    Environment.NewLine + "出力したTSVファイルを表示しますか？",
                    Common.Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    // Opens the written file in Notepad by passing the path as its argument. The
                    // return value is true whether or not the user chooses to open it.
                    Process.Start("notepad.exe", outputFilePath);
                }
                return true;
            }

            // A failure from TSVManager returns false with no message from this method.
            return false;
        }

        /// <summary>
        /// Excelファイルのブック作成
        /// </summary>
        /// <param name="saveFileName">Excelファイルの保存先名</param>
        /// <param name="printerName">Excel印刷するプリンター名（デフォルトプリンターはnull）</param>
        /// <param name="preview">印刷プレビューフラグ</param>
        private bool tryOutputExcel(string saveFileName, string printerName = null, bool preview = false)
        {
            // Stays false when no book has any sheet, in which case nothing is handed to the
            // output manager.
            bool returnIsSuccess = false;

            //印刷、保存共通処理
            //テンプレートExcelファイルの指定
            string templateFilePath = Path.Combine(Common.Constant.AppPath, this.templateFileName);

            //印刷物保存ディレクトリの指定
            string outputFolderPath = "";

            //印刷物保存ファイル名の指定
            string outputFileName = "";

            // A non-empty saveFileName is split into folder and bare file name. Later, a non-empty
            // folder makes tryOutputExcelFileItems offer to open the files; print and preview
            // leave the folder empty.
            if (!string.IsNullOrEmpty(saveFileName))
            {
                //保存する場合はファイル名のみ外す
                outputFolderPath = Path.GetDirectoryName(saveFileName);
                outputFileName = Path.GetFileName(saveFileName);
            }
            else
            {
                //印刷のみの時、仕様書（照査書）名で仮保存名を作る
                outputFileName = BindManager.Get().DocData.Information.Subject +
                    BindManager.Get().Settings.SettingInfo.OutputExcelFileNameAddString + ".xlsx";
            }

            //出力したExcelファイルリスト作成
            List<Belnedex.ExBook.AS.ReportBook> outputItemList = new List<Belnedex.ExBook.AS.ReportBook>();

            //負荷計算書の出力対象リストを作成
            List<int> loadCalcOutputRoomIDList = new List<int>();

            //負荷計算書以外のExcelブック作成
            Belnedex.ExBook.AS.ReportBook reportBook = new Belnedex.ExBook.AS.ReportBook(templateFilePath, outputFileName);

            //ページ番号カウンター作成
            Belnedex.ExBook.AS.PageNumber pageNumber = new Belnedex.ExBook.AS.PageNumber();

            //印刷帳票内容作成
            List<Model.Logic.IO.Print.ReportSheet> reportSheets = new List<Model.Logic.IO.Print.ReportSheet>();

            //表紙出力
            if (printDTO.PrintCover)
            {
                // All sheets of this first book receive the same PageNumber instance. Each extra
                // load calculation book below gets a new one.
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetCover(pageNumber));
            }

            //負荷計算書出力
            if (printDTO.PrintLoadCalcList)
            {
                // 負荷計算書の出力対象空調室リストが制限件数を超えている場合
                if (printDTO.OutputAirConditionRoomIDs.Count > this.maxLoadCalcOutputCount)
                {
                    // When more rooms are selected than maxLoadCalcOutputCount (50), the first 50
                    // IDs go into this book and the rest stay in loadCalcOutputRoomIDList for the
                    // loop below. With 120 rooms, this book gets the first 50 and 70 remain.
                    loadCalcOutputRoomIDList = printDTO.OutputAirConditionRoomIDs;

                    // Excelブック作成
                    int[] outputRoomIDs = new int[this.maxLoadCalcOutputCount];
                    // CopyTo fills the 50-element array from index 0, and RemoveRange then drops
                    // those same 50 entries, so each ID goes into exactly one book.
                    loadCalcOutputRoomIDList.CopyTo(0, outputRoomIDs, 0, this.maxLoadCalcOutputCount);
                    loadCalcOutputRoomIDList.RemoveRange(0, this.maxLoadCalcOutputCount);

                    reportSheets.Add(new Model.Logic.IO.Print.ReportSheetLoadCalcList(
                        pageNumber, outputRoomIDs.ToList()));
                }
                else
                {
                    // Up to 50 rooms fit in one book, so the whole list is passed.
                    // loadCalcOutputRoomIDList then stays empty, which skips the later loop.
                    reportSheets.Add(new Model.Logic.IO.Print.ReportSheetLoadCalcList(
                        pageNumber, printDTO.OutputAirConditionRoomIDs));
                }
            }

            // 集計表出力
            if (printDTO.PrintAggregateList)
            {
                // Filters differ by sheet. The aggregate list uses zone IDs; the draft, structure
                // load, glass, room condition and airflow lists use air-conditioned room IDs; the
                // room registration and room structure sheets use OutputRoomIDs; and the angle,
                // temperature, structure and material lists take no filter.
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetAggregateList(
                    pageNumber, printDTO.OutputZoneIDs));
            }

            // 方位一覧表出力
            if (printDTO.PrintAngleList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetAngleList(pageNumber));
            }

            // 温度差一覧表出力
            if (printDTO.PrintTempList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetTempList(pageNumber));
            }

            // すきま風一覧表出力
            if (printDTO.PrintSGList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetSGList(
                    pageNumber, printDTO.OutputAirConditionRoomIDs));
            }

            // 外壁屋根熱負荷一覧表出力
            if (printDTO.PrintOuterStructureLoadList)
            {
                // The same sheet class serves outer walls and roofs here, and windows and inner
                // walls below, chosen by the PrintRoomStructureType value.
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetStructureLoadList(
                    pageNumber, Model.Logic.IO.Print.PrintRoomStructureType.外壁_屋根,
                    printDTO.OutputAirConditionRoomIDs));
            }

            // 内壁熱負荷一覧表出力
            if (printDTO.PrintInnerStructureLoadList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetStructureLoadList(
                    pageNumber, Model.Logic.IO.Print.PrintRoomStructureType.窓ガラス_内壁,
                    printDTO.OutputAirConditionRoomIDs));
            }

            // 窓熱負荷一覧表出力
            if (printDTO.PrintGlassLoadList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetGlassLoadList(
                    pageNumber, printDTO.OutputAirConditionRoomIDs));
            }

            // 室条件一覧表出力
            if (printDTO.PrintRoomConditionList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetRoomConditionList(
                    pageNumber, printDTO.OutputAirConditionRoomIDs));
            }

            // 風量一覧表出力
            if (printDTO.PrintRoomDraftList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetRoomDraftList(
                    pageNumber, printDTO.OutputAirConditionRoomIDs));
            }

            // 建物構造一覧表出力
            if (printDTO.PrintStructureList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetStructureList(pageNumber));
            }

            // 寸法、人数用屋内設計条件出力
            if (printDTO.PrintSizeList)
            {
                // Four room registration forms share ReportSheetRoomRegistList; the
                // RoomPrintFormType value picks which form is produced.
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetRoomRegistList(pageNumber,
                    Model.Logic.IO.Print.RoomPrintFormType.寸法_設計用屋内条件, printDTO.OutputRoomIDs));
            }

            // 照明、パソコン、機器用屋内設計条件出力
            if (printDTO.PrintLightingPowerList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetRoomRegistList(pageNumber,
                    Model.Logic.IO.Print.RoomPrintFormType.照明_人体, printDTO.OutputRoomIDs));
            }

            // その他内部発熱、すきま風、外気用屋内設計条件出力
            if (printDTO.PrintOtherHeatList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetRoomRegistList(pageNumber,
                    Model.Logic.IO.Print.RoomPrintFormType.その他内部発熱_すきま風_外気, printDTO.OutputRoomIDs));
            }

            // 計算条件用屋内設計条件出力
            if (printDTO.PrintCalcConditionList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetRoomRegistList(pageNumber,
                    Model.Logic.IO.Print.RoomPrintFormType.計算条件, printDTO.OutputRoomIDs));
            }

            // 外壁、屋根表出力
            if (printDTO.PrintStructureAtRoomList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetRoomStructureList(
                    pageNumber, printDTO.OutputRoomIDs));
            }

            // 材料表出力
            if (printDTO.PrintMaterialList)
            {
                reportSheets.Add(new Model.Logic.IO.Print.ReportSheetMaterialList(pageNumber));
            }

            reportBook.AddRange(reportSheets);
            //不正に出力した空のExcelファイル等を出力しない
            if (reportBook.SheetsCount > 0)
            {
                // A book with no sheets is left out of outputItemList. When every book is left
                // out, the method returns false without calling the output manager.
                outputItemList.Add(reportBook);
            }

            //負荷計算書件数が指定件数を超える場合
            if (printDTO.PrintLoadCalcList)
            {
                List<Model.Logic.IO.Print.ReportSheet> SheetList = null;
                // Numbering continues from 50 because the first book already holds entries 1 to
                // 50.
                int loadCalcStartCount = this.maxLoadCalcOutputCount;
                while (loadCalcOutputRoomIDList.Count > 0)
                {
                    //指定件数までの負荷計算書出力
                    int outputEndNumber = loadCalcStartCount + this.maxLoadCalcOutputCount;
                    // The last batch may hold fewer than 50 rooms, so its end number uses the
                    // remaining count instead.
                    if (this.maxLoadCalcOutputCount > loadCalcOutputRoomIDList.Count)
                    {
                        outputEndNumber = loadCalcStartCount + loadCalcOutputRoomIDList.Count;
                    }

                    //2ファイル目以降の出力ファイル名取得
                    if (!string.IsNullOrEmpty(saveFileName))
                    {
                        //保存する場合はファイル名のみ外す
                        outputFileName = Path.GetFileNameWithoutExtension(saveFileName) + " " +
                            (loadCalcStartCount + 1).ToString() + "-" + outputEndNumber.ToString() + ".xlsx";
                    }
                    else
                    {
                        // Without a save path, the batch name is built from the subject and the
                        // configured suffix, the same as the first book's temporary name, with the
                        // range appended.
                        outputFileName = BindManager.Get().DocData.Information.Subject +
                            BindManager.Get().Settings.SettingInfo.OutputExcelFileNameAddString + " " +
                            (loadCalcStartCount + 1).ToString() + "-" + outputEndNumber.ToString() + ".xlsx";
                    }

                    // Trace for 120 rooms. The first pass names the book with "51-100", takes 50
                    // IDs and leaves 20. The second pass sees 50 > 20, names it "101-120", outputs
                    // all 20 and clears the list, which ends the loop.
                    loadCalcStartCount = loadCalcStartCount + this.maxLoadCalcOutputCount;

                    //負荷計算書用のExcelブック作成
                    Belnedex.ExBook.AS.ReportBook reportBook2 =
                        new Belnedex.ExBook.AS.ReportBook(
                            Path.Combine(Common.Constant.AppPath, templateFileName), outputFileName);

                    //ページ番号カウンター作成
                    pageNumber = new Belnedex.ExBook.AS.PageNumber();

                    // Each batch gets its own template-based book, a fresh PageNumber counter and
                    // a new sheet list.
                    SheetList = new List<Model.Logic.IO.Print.ReportSheet>();

                    //負荷計算書の出力対象が50件を超える場合
                    if (loadCalcOutputRoomIDList.Count > this.maxLoadCalcOutputCount)
                    {
                        // Excelブック作成
                        var outputRoomIDs = new int[this.maxLoadCalcOutputCount];
                        loadCalcOutputRoomIDList.CopyTo(0, outputRoomIDs, 0, this.maxLoadCalcOutputCount);
                        loadCalcOutputRoomIDList.RemoveRange(0, this.maxLoadCalcOutputCount);
                        SheetList.Add(new Model.Logic.IO.Print.ReportSheetLoadCalcList(
                            pageNumber, outputRoomIDs.ToList()));
                    }
                    else
                    {
                        // Excelブック作成
                        SheetList.Add(new Model.Logic.IO.Print.ReportSheetLoadCalcList(
                            pageNumber, loadCalcOutputRoomIDList.ToList()));
                        // With exactly 50 left, the count is not greater than 50, so the else
                        // branch takes them all and Clear ends the loop.
                        loadCalcOutputRoomIDList.Clear();
                    }

                    reportBook2.AddRange(SheetList);
                    //不正に出力した空のExcelファイル等を出力しない
                    if (reportBook2.SheetsCount > 0)
                    {
                        outputItemList.Add(reportBook2);
                    }
                }
            }

            // Only books with sheets reach the manager; outputFolderPath is empty for print and
            // preview.
            if (outputItemList.Count > 0)
            {
                returnIsSuccess = this.tryOutputExcelFileItems(outputItemList, outputFolderPath, printerName, preview);
            }

            return returnIsSuccess; 
        }

        /// <summary>
        /// Excelファイルの作成
        /// </summary>
        protected bool tryOutputExcelFileItems(
                List<Belnedex.ExBook.AS.ReportBook> outputItemList,
                string outputFolderPath, string printerName, bool preview)
        {
            //出力前に画面を更新する
            this.UpdateLayout();

            // Logs total managed memory before output, for comparison with the value logged after
            // the collection below.
            logger.DebugFormat("★★Excel出力前　メモリ：{0}", GC.GetTotalMemory(false));

            //各印刷帳票Excelファイルを作成する
            if (Model.Logic.IO.Print.ReportManager.TryOutputExcelFileItems(this, outputItemList,
                    this.isCalculated, outputFolderPath, printerName, preview))
            {
                // Collecting, waiting for pending finalizers and collecting again also frees
                // objects whose finalizers have just run. This happens only after a successful
                // output.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                logger.DebugFormat("★★Excel出力後　GC.Collect実施　メモリ：{0}", GC.GetTotalMemory(false));

                this.isCalculated = true;
                //保存先が指定されている場合のみ表示確認を行う
                if (!string.IsNullOrEmpty(outputFolderPath))
                {
                    // Hides the print window first; the question below is owned by WM.MainWindow
                    // instead.
                    this.Hide();

                    // 出力ファイル表示確認
                    string message = "出力したExcelファイルを表示しますか?";
                    if (MessageBox.Show(WM.MainWindow, message,
                        Common.Constant.AppTitle, MessageBoxButton.YesNo,
                        MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        // Each book is started from the chosen folder under the name returned by
                        // GetOutputFileName, so the main book and every load calculation batch
                        // open.
                        foreach (var book in outputItemList)
                        {
                            System.Diagnostics.Process.Start(
                                Path.Combine(outputFolderPath, book.GetOutputFileName()));
                        }
                    }
                }

                return true;
            }

            // A false result from ReportManager skips the collection, leaves isCalculated
            // unchanged and returns false to the caller.
            return false;
        }

        /// <summary>
        /// 印刷するExcelファイルの保存先とファイル名設定ダイアログの表示
        /// </summary>
        /// <returns></returns>
        private string showSaveDialog()
        {
            //ファイルを保存するためダイアログを初期化
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();

            // ダイアログボックスのタイトルを設定する
            dialog.Title = "Excelファイルの保存";

            //最後に開いたファイルのフォルダの場所を開く
            dialog.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();

            //表示する名前の拡張子を指定する
            dialog.Filter = "Microsoft Excel ファイル | *.xlsx";

            //保存するファイル名リストを作成する
            string defaultName = BindManager.Get().DocData.Information.Subject;

            // ファイル情報が空の場合は、既定のファイル名とする
            defaultName = defaultName ?? Common.Constant.DefaultFileName;

            // 最初に開いたときのダイアログ上で編集できるファイル名を取得する
            dialog.FileName = defaultName +
                BindManager.Get().Settings.SettingInfo.OutputExcelFileNameAddString + ".xlsx";

            // ダイアログを表示する
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                // 保存ボタンが押された時
                return dialog.FileName;
            }

            //キャンセルボタンが押されたときはnull
            return null;
        }

        /// <summary>
        /// 印刷するExcelファイルの保存先とファイル名設定ダイアログの表示
        /// </summary>
        /// <returns></returns>
        private string getExcelFilePath()
        {
            //ファイルを保存するためダイアログを初期化
            string defaultName = this.getDefaultName() + BM.Settings.SettingInfo.OutputExcelFileNameAddString + ".xlsx";
            // The dialog starts in the current document folder and proposes the default name plus
            // the configured suffix and .xlsx. A confirmed dialog returns the full path;
            // cancelling returns null, which the Excel buttons check.
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Title = "Excelファイルの保存";
            dialog.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();
            dialog.Filter = "Microsoft Excel ファイル | *.xlsx";
            dialog.FileName = defaultName;
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                return dialog.FileName;
            }
            return null;
        }

        /// <summary>
        /// TSVファイルのパスを取得
        /// </summary>
        private string getTsvFilePath()
        {
            // Proposes the default name followed by a fixed suffix and the .tsv extension.
            // Cancelling returns null, which btnOutputTSV_Click checks.
            string defaultName = this.getDefaultName() + "_熱負荷集計表.tsv";
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Title = "熱負荷集計表TSVファイルの保存";
            dialog.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();
            dialog.Filter = "タブ区切りテキストファイル | *.tsv";
            dialog.FileName = defaultName;
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                return dialog.FileName;
            }
            return null;
        }

        /// <summary>
        /// 現在の仕様書名を取得
        /// </summary>
        private string getDefaultName()
        {
            // While input is locked, the building info subject copied in Init is used; otherwise
            // the document subject is used. ?? replaces only null, so an empty subject stays
            // empty.
            string defaultName = "";
            // 入力ロック中の場合
            if (Common.DataManagementSys.IsInputLock)
            {
                // 物件情報の件名
                defaultName = BM.DocData.BuildingInfo.Subject;
            }
            else
            {
                // 仕様書名
                defaultName = BM.DocData.Information.Subject;
            }

            // ファイル情報が空の場合は、既定のファイル名とする
            defaultName = defaultName ?? Common.Constant.DefaultFileName;

            // The result feeds both getExcelFilePath and getTsvFilePath.
            return defaultName;
        }

        /// <summary>
        /// 上下ボタンの処理
        /// </summary>
        /// <param name="sender">送信オブジェクト</param>
        /// <param name="e">引数</param>
        private void UpDown_Click(object sender, RoutedEventArgs e)
        {
            // Handles the RepeatButton steppers. The button's Tag holds a sign character followed
            // by a property name of Model.Entity.Print. For a Tag of "-TopMargin", the step is
            // int.Parse("-1") = -1 and the property looked up is TopMargin. A first character that
            // does not form a number with "1" makes int.Parse throw.
            System.Windows.Controls.Primitives.RepeatButton button =
                sender as System.Windows.Controls.Primitives.RepeatButton;

            //ボタンの内容から操作を判別する
            int updown = int.Parse(button.Tag.ToString().Substring(0, 1) + "1");

            PropertyInfo prop = typeof(Model.Entity.Print).GetProperty(button.Tag.ToString().Substring(1));

            // An unknown property name ends the handler without any change.
            if (prop == null)
            {
                return;
            }

            // Reads the window's DataContext, which Init set to printDTO.
            Model.Entity.Print printDTO = this.DataContext as Model.Entity.Print;
            if (printDTO == null)
            {
                return;
            }

            // A null or non-int value counts as 0, so the first step from an empty value gives +1
            // or -1. No range check is made here, so any limits must come from the property or its
            // binding.
            int? propValue = prop.GetValue(printDTO) as int?;
            prop.SetValue(printDTO, (propValue ?? 0) + updown);
        }
    }
}

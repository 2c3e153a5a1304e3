/*
 * Drives a room data grid whose columns are addressed by the ColItem indices. Init builds a
 * four-row column header and a row-number column, attaches value converters to choice columns, and
 * binds Cut, Paste and Delete to handlers. It also hands per-cell read-only rules, a key column
 * and an air-volume search action to C1FlexGridEx. Reference-room and zone converters are rebuilt
 * in OnNavigating when the room registration page navigates, and a file-load event toggles the
 * air-conditioned-room column. Cut, Paste and Delete never write the draft air-volume column,
 * which only SearchAirVolume fills after its dialog is confirmed.
 */
using Aspose.Cells;
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Drawing = System.Drawing;
using WF = System.Windows.Forms;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist
{
    /// <summary>
    /// 室シートの操作があるファイルです。
    /// </summary>
    public partial class RoomSheet : ContentUserControl
    {
        /// <summary>
        /// 列情報です。
        /// </summary>
        public enum ColItem : int
        {
            /// <summary>階</summary>
            階 = 0,
            /// <summary>室番号</summary>
            室番号,
            /// <summary>室名</summary>
            室名,
            /// <summary>空調室</summary>
            空調室,
            /// <summary>床面積式</summary>
            床面積式,
            /// <summary>床面積</summary>
            床面積,
            /// <summary>階高</summary>
            階高,
            /// <summary>天井高</summary>
            天井高,
            /// <summary>室容積</summary>
            室容積,
            /// <summary>室数</summary>
            室数,
            /// <summary>設計用屋内条件_参照室名</summary>
            設計用屋内条件_参照室名,
            /// <summary>照明負荷_参照室名</summary>
            照明負荷_参照室名 = 19,
            /// <summary>消費電力より算出_消費電力</summary>
            消費電力より算出_消費電力,
            /// <summary>消費電力より算出_台数</summary>
            消費電力より算出_台数,
            /// <summary>設計照度より算出_形式</summary>
            設計照度より算出_形式,
            /// <summary>設計照度より算出_設計照度</summary>
            設計照度より算出_設計照度,
            /// <summary>設計照度より算出_消費電力</summary>
            設計照度より算出_消費電力,
            /// <summary>設計照度より算出_補正照度</summary>
            設計照度より算出_補正照度,
            /// <summary>設計照度より算出_補正</summary>
            設計照度より算出_補正,
            /// <summary>照明負荷_m3</summary>
            照明負荷_m3,
            /// <summary>照明負荷_室</summary>
            照明負荷_室,
            /// <summary>人体負荷_参照室名</summary>
            人体負荷_参照室名 = 29,
            /// <summary>内部発熱負荷_参照室名</summary>
            内部発熱負荷_参照室名 = 34,
            /// <summary>内部発熱負荷_負荷率_OA</summary>
            内部発熱負荷_負荷率_OA = 36,
            /// <summary>内部発熱負荷_負荷率_大形</summary>
            内部発熱負荷_負荷率_大形 = 38,
            /// <summary>すきま風負荷_計算</summary>
            すきま風負荷_計算 = 41,
            /// <summary>すきま風負荷_風量</summary>
            すきま風負荷_風量,
            /// <summary>外気負荷_外気量_一人当たり</summary>
            外気負荷_外気量_一人当たり,
            /// <summary>外気負荷_外気量_室当たり</summary>
            外気負荷_外気量_室当たり,
            /// <summary>外気負荷_換気回数</summary>
            外気負荷_換気回数,
            /// <summary>外気負荷_換気外気量_室</summary>
            外気負荷_換気外気量_室,
            /// <summary>外気負荷_必要外気量</summary>
            外気負荷_必要外気量,
            /// <summary>外気負荷_設計外気量_直接</summary>
            外気負荷_設計外気量_直接,
            /// <summary>外気負荷_設計外気量</summary>
            外気負荷_設計外気量,
            /// <summary>外気負荷_計算</summary>
            外気負荷_計算,
            /// <summary>外気負荷_夏期</summary>
            外気負荷_夏期,
            /// <summary>外気負荷_冬期</summary>
            外気負荷_冬期,
            /// <summary>外気負荷_通過率</summary>
            外気負荷_通過率,
            /// <summary>空調負荷区分</summary>
            空調負荷区分,
            /// <summary>暖房設計用屋内温度補正_条件</summary>
            暖房設計用屋内温度補正_条件,
            /// <summary>暖房設計用屋内温度補正_係数</summary>
            暖房設計用屋内温度補正_係数,
            /// <summary>ブラインド条件_9時</summary>
            ブラインド条件_9時 = 80,
            /// <summary>ブラインド条件_9時以外</summary>
            ブラインド条件_9時以外,
            /// <summary>ブラインド条件_日射熱取得量</summary>
            ブラインド条件_日射熱取得量,
            /// <summary>暖房計算_計算</summary>
            暖房計算_計算,
            /// <summary>暖房計算_照明負荷率</summary>
            暖房計算_照明負荷率,
            /// <summary>暖房計算_人体負荷率</summary>
            暖房計算_人体負荷率,
            /// <summary>暖房計算_機器</summary>
            暖房計算_機器,
            /// <summary>暖房計算_その他</summary>
            暖房計算_その他,
            /// <summary>負数条件_冷房</summary>
            負数条件_冷房,
            /// <summary>負数条件_暖房</summary>
            負数条件_暖房,
            /// <summary>系統</summary>
            系統,
        }

        /// <summary>表示種別の依存関係プロパティです。</summary>
        public static readonly DependencyProperty ViewTypeProperty = DependencyProperty.Register("ViewType", typeof(ViewType), typeof(RoomSheet), new PropertyMetadata());

        /// <summary>
        /// 表示種別です。
        /// </summary>
        public ViewType ViewType
        {
            // Reads the dependency property rather than a field, so a binding or style can drive
            // the value; the IsKeepRowSelection callback set up in Init reads it on every call, so
            // a change takes effect without running Init again.
            get { return (ViewType)this.GetValue(ViewTypeProperty); }
            set { this.SetValue(ViewTypeProperty, value); }
        }

        /// <summary>ロガーです。</summary>
        private log4net.ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public RoomSheet() : this(null)
        {
            // Outside design mode this constructor adds nothing to the chained one; in design mode
            // it calls InitializeComponent and Init, and Init returns at its own design-mode
            // check, so only the XAML content is built there.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="appWindowManager">ウィンドウマネージャー</param>
        public RoomSheet(AppWindowManager appWindowManager = null) : base(appWindowManager) { }

        /// <summary>
        /// 初期化処理です。
        /// </summary>
        public override void Init()
        {
            // Skipped in the designer because the rest of the body reads BM page and document data
            // and subscribes to BM events.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) { return; }
            logger.Info(LogUtility.GetStartLog());

            // The base initialisation runs first, then the header rows are written; the converters
            // below are attached by ColItem index, so those indices must match the column layout
            // that makeHeaderRow1 counts out.
            base.Init();
            makeHeader();

            // ＳＰ値を取得してコンバーターに設定
            var lightingLoadType = BM.PageData.RoomRegist.Room.GetValueConverterLightingLoadType();
            // Each choice column gets a ColumnValueConverter built from a list taken from the room
            // page data; PasteCmdExecuted later uses these same converters to turn pasted display
            // text back into stored values.
            this.c1grdRoomSheet.Columns[(int)ColItem.設計照度より算出_形式].ValueConverter = new ColumnValueConverter(lightingLoadType);
            var sashDraftCalcType = BM.PageData.RoomRegist.Room.GetValueConverterSashDraftCalcType();
            this.c1grdRoomSheet.Columns[(int)ColItem.すきま風負荷_計算].ValueConverter = new ColumnValueConverter(sashDraftCalcType);
            var airconCalcType = BM.PageData.RoomRegist.Room.GetValueConverterCalcType();
            this.c1grdRoomSheet.Columns[(int)ColItem.外気負荷_設計外気量_直接].ValueConverter = new ColumnValueConverter(airconCalcType);
            // One calculation-type list backs three columns, the direct-entry flag, the
            // outdoor-air calculation flag and the winter calculation flag, each with its own
            // converter instance.
            this.c1grdRoomSheet.Columns[(int)ColItem.外気負荷_計算].ValueConverter = new ColumnValueConverter(airconCalcType);
            this.c1grdRoomSheet.Columns[(int)ColItem.暖房計算_計算].ValueConverter = new ColumnValueConverter(airconCalcType);
            var airconAirconCalcType = BM.PageData.RoomRegist.Room.GetValueConverterAirconCalcType();
            this.c1grdRoomSheet.Columns[(int)ColItem.空調負荷区分].ValueConverter = new ColumnValueConverter(airconAirconCalcType);
            var correctionConditionType = BM.PageData.RoomRegist.Room.GetValueConverterCorrectionConditionType();
            this.c1grdRoomSheet.Columns[(int)ColItem.暖房設計用屋内温度補正_条件].ValueConverter = new ColumnValueConverter(correctionConditionType);

            var blindOpenType = BM.PageData.RoomRegist.Room.GetValueConverterBlindOpenType();
            // Both blind open/close columns share one list; whether either holds 終日閉 decides in
            // IsReadOnlyCell whether the solar-gain column is editable.
            this.c1grdRoomSheet.Columns[(int)ColItem.ブラインド条件_9時].ValueConverter = new ColumnValueConverter(blindOpenType);
            this.c1grdRoomSheet.Columns[(int)ColItem.ブラインド条件_9時以外].ValueConverter = new ColumnValueConverter(blindOpenType);

            var loadValueMinusType = BM.PageData.RoomRegist.Room.GetValueConverterLoadValueMinusType();
            // The cooling and heating negative-value condition columns share one list.
            this.c1grdRoomSheet.Columns[(int)ColItem.負数条件_冷房].ValueConverter = new ColumnValueConverter(loadValueMinusType);
            this.c1grdRoomSheet.Columns[(int)ColItem.負数条件_暖房].ValueConverter = new ColumnValueConverter(loadValueMinusType);

            // These bindings route Cut, Paste and Delete on the grid to the handlers below; Copy
            // is not among them and is left to whatever the grid already does.
            var cbindmgs = new List<CommandBinding>();
            cbindmgs.Add(new CommandBinding(ApplicationCommands.Cut, CutCmdExecuted, CutCmdCanExecute));
            cbindmgs.Add(new CommandBinding(ApplicationCommands.Paste, PasteCmdExecuted, PasteCmdCanExecute));
            cbindmgs.Add(new CommandBinding(ApplicationCommands.Delete, DeleteCmdExecuted, DeleteCmdCanExecute));
            PresentationUtility.SetCommand(this.c1grdRoomSheet, cbindmgs);

            // Captured so the read-only callback can reach row data items, since the C1FlexGridEx
            // instance is not kept in a field once Initialize returns.
            var grid = this.c1grdRoomSheet;
            new C1FlexGridEx(this.c1grdRoomSheet)
            {
                // Turns on row numbers and multi-row selection, pairs column 2 with the Name
                // property, keeps row selection only while ViewType is 入力, and maps the air-volume
                // column to SearchAirVolume.
                IsDispRowNumber = true,
                IsMultiRowSelect = true,
                KeyCols = { { 2, "Name" }, },
                IsKeepRowSelection = () => ViewType == ViewType.入力,
                IsReadOnlyCell = (row, col) =>
                {
                    // Called per cell with grid row and column indices; every rule below reads the
                    // row's RoomDc, so changing one cell can flip whether other cells in the same
                    // row are editable.
                    var rd = grid.Rows[row].DataItem as RoomDc;
                    // 室名が無い時はアイコン列以外入力不可
                    if (string.IsNullOrWhiteSpace(rd.Name))
                    {
                        // For a row whose Name is empty or whitespace, the input lock makes every
                        // cell read-only; otherwise only columns 0 and 1 (floor and room number)
                        // accept input, whatever the other rules say.
                        if (DataManagementSys.IsInputLock) { return true; }
                        switch (col)
                        {
                            case 0:
                            case 1:
                                return false;
                            default:
                                return true;
                        }
                    }

                    // Rows with a name fall through to per-column rules; an index with no named
                    // ColItem member, such as the summer and winter condition columns 11 to 18,
                    // lands in default and is editable.
                    switch ((ColItem)col)
                    {
                        // 床面積、設計照度より算出 - 設計照度・消費電力
                        case ColItem.床面積:
                        // Floor area and the two design-illuminance results are always read-only
                        // in named rows.
                        case ColItem.設計照度より算出_設計照度:
                        case ColItem.設計照度より算出_消費電力:
                            return true;

                        // 照明負荷 - 消費電力より算出
                        case ColItem.消費電力より算出_消費電力:
                        case ColItem.消費電力より算出_台数:
                            // The power-based lighting inputs open only when the row's lighting
                            // reference equals Constant.RoomLightShohi.
                            if (rd.LightingLoadRoomID == Constant.RoomLightShohi) { return false; }
                            return true;
                        // 照明負荷 - 設計照度より算出
                        case ColItem.設計照度より算出_形式:
                        case ColItem.設計照度より算出_補正照度:
                        case ColItem.設計照度より算出_補正:
                            // The illuminance-based inputs open only when the lighting reference
                            // is neither 0 nor Constant.RoomLightShohi, so a reference of 0 closes
                            // this group and a reference equal to RoomLightShohi opens only the
                            // power-based pair.
                            if (rd.LightingLoadRoomID != 0 && rd.LightingLoadRoomID != Constant.RoomLightShohi) { return false; }
                            return true;
                        // すきま風負荷 - 風量
                        case ColItem.すきま風負荷_風量:
                            // The air-volume cell is read-only while the sash calculation category
                            // is なし; even when editable, paste, cut and delete skip it, and its
                            // value is written by SearchAirVolume.
                            return rd.DraftLoadSashCalcCategory == SashDraftCalcType.なし;

                        // 外気負荷 - 室当たり外気量、必要外気量
                        case ColItem.外気負荷_外気量_室当たり:
                        case ColItem.外気負荷_換気外気量_室:
                        case ColItem.外気負荷_必要外気量:
                            // Per-room outdoor air, ventilation volume and required outdoor air
                            // are always read-only in named rows.
                            return true;

                        // 外気負荷 - 設計外気量
                        case ColItem.外気負荷_設計外気量:
                            // The design outdoor-air volume opens only when the row is set to
                            // direct entry.
                            if (!rd.OutdoorAirDesignIsDirect) { return true; }
                            return false;
                        // 外気負荷 - 全熱交換器
                        case ColItem.外気負荷_夏期:
                        case ColItem.外気負荷_冬期:
                        case ColItem.外気負荷_通過率:
                            // The heat-exchanger summer, winter and pass-rate columns open only
                            // when the outdoor-air calculation flag is on.
                            if (!rd.OutdoorAirIsCalc) { return true; }
                            return false;
                        // 暖房設計用屋内温度補正_係数
                        case ColItem.暖房設計用屋内温度補正_係数:
                            // The correction coefficient opens only when the correction condition
                            // is 入力.
                            if (rd.CeilingTempCorrectionCondition == CeilingTempCorrectionConditionType.入力) { return false; }
                            return true;

                        // ブラインド条件_日射熱取得量
                        case ColItem.ブラインド条件_日射熱取得量:
                            // The solar-gain limit opens when either the 9 o'clock or the
                            // other-hours blind condition is 終日閉; when neither is, it stays
                            // read-only.
                            if (rd.BlindAt9OpenCloseType == BlindOpenType.終日閉 || rd.BlindOtherAt9OpenCloseType == BlindOpenType.終日閉) { return false; }
                            return true;
                        // 冬期の内部発熱負荷計算
                        case ColItem.暖房計算_照明負荷率:
                        case ColItem.暖房計算_人体負荷率:
                        case ColItem.暖房計算_機器:
                        case ColItem.暖房計算_その他:
                            // The winter internal-gain rates follow the winter calculation flag
                            // and are read-only while it is off.
                            return !rd.WinterInnerIsCalc;
                        // 入力ロック時は入力不可
                        case ColItem.階高:
                        case ColItem.天井高:
                        case ColItem.系統:
                            // In named rows the input lock is checked only for floor height,
                            // ceiling height and zone; every other column is decided by the cases
                            // above or by default.
                            if (DataManagementSys.IsInputLock) { return true; }
                            return false;
                        default:
                            // Any column not listed, including the unnamed index gaps, is
                            // editable.
                            return false;
                    }
                },
                SearchCols = { { (int)ColItem.すきま風負荷_風量, SearchAirVolume } },
            }.Initialize();

            #region スペースキーでチェックボックスの切り替え　2016/08/23
            // Detaching before attaching keeps exactly one subscription even when Init runs more
            // than once on the same instance; the LostFocus and BM.OnFileLoaded handlers below use
            // the same pairing.
            c1grdRoomSheet.PreviewKeyDown -= new KeyEventHandler(c1grdRoomSheet_PreviewKeyDown);
            c1grdRoomSheet.PreviewKeyDown += new KeyEventHandler(c1grdRoomSheet_PreviewKeyDown);
            #endregion スペースキーでチェックボックスの切り替え　2016/08/23

            #region 2017/08/17 特殊セルを入力せずフォーカスを当てたセルが拡大表示する不具合の対応
            c1grdRoomSheet.LostFocus -= new RoutedEventHandler(c1grdRoomSheet_LostFocus);
            c1grdRoomSheet.LostFocus += new RoutedEventHandler(c1grdRoomSheet_LostFocus);
            #endregion 2017/08/17 特殊セルを入力せずフォーカスを当てたセルが拡大表示する不具合の対応

            BM.OnFileLoaded -= new EventHandler(FileLoaded);
            // BM.OnFileLoaded drives the visibility of the air-conditioned-room column through
            // FileLoaded.
            BM.OnFileLoaded += new EventHandler(FileLoaded);

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 切り取りが実行できるか判定します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CutCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute starts out false in routed command arguments, so each early return leaves
            // Cut disabled: a non-grid sender, a row selection, or a selection that covers only
            // the air-volume column.
            var sheet = sender as C1FlexGrid;
            if (sheet == null) { return; }
            if (PresentationUtility.IsRowSelect(sheet)) { return; }
            // 風量列だけが選択されている時は実行不可
            if (sheet.Selection.LeftColumn == (int)ColItem.すきま風負荷_風量 && sheet.Selection.RightColumn == (int)ColItem.すきま風負荷_風量) { return; }
            e.CanExecute = true;
        }

        /// <summary>
        /// 切り取りを実行します。
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void CutCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var sheet = target as C1FlexGrid;
            if (sheet == null) { return; }
            // The whole selection goes to the clipboard first, then only editable cells are
            // cleared, so read-only cells inside a cut range are copied but keep their values.
            sheet.Copy();
            ClearSelectedCells(sheet);
            sheet.Invalidate();
            // Sets WM.IsViewPageDataContextChanged after the direct cell writes; marking the event
            // handled stops the command from routing further.
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.InfoFormat(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        /// 貼り付けが実行できるか判定します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Set false explicitly so that every early return below leaves Paste disabled.
            e.CanExecute = false;
            var sheet = sender as C1FlexGrid;
            if (sheet == null) { return; }
            if (PresentationUtility.IsRowSelect(sheet)) { return; }

            // 行コピーしたデータはセルへ貼り付けない
            if (BrarerexCommand.RowCopyJsonList != null && BrarerexCommand.RowCopyJsonList.Count > 0
                && !string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType)
                && sheet.ItemType.Name == BrarerexCommand.RowCopyType)
            {
                // This block runs only when the last row copy came from a grid of the same item
                // type; if the clipboard still holds exactly that row-copy text, cell paste is
                // refused, so whole-row data is not spread over cells.
                string text;
                try
                {
                    // A failure to read the clipboard surfaces as COMException and only disables
                    // Paste for this query.
                    if (!Clipboard.ContainsText()) { return; }
                    text = Clipboard.GetText();
                }
                catch (COMException)
                {
                    return;
                }
                // Text that differs from RowCopyText, for example after cells were copied
                // elsewhere, falls through and stays pasteable.
                if (!string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText) && text == BrarerexCommand.RowCopyText) { return; }
            }

            // 風量列だけが選択されている時は実行不可
            if (sheet.Selection.LeftColumn == (int)ColItem.すきま風負荷_風量 && sheet.Selection.RightColumn == (int)ColItem.すきま風負荷_風量) { return; }
            e.CanExecute = true;
        }

        /// <summary>
        /// 貼り付けを実行します。
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void PasteCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var sheet = target as C1FlexGrid;
            if (sheet == null) { return; }

            // The original text is kept for restoring after the paste; it is split on
            // Environment.NewLine, so only lines separated by that exact sequence are recognised.
            string originalText = Clipboard.GetText();
            string[] lines = originalText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            // Example: "a\tb\r\nc\r\n" splits into "a\tb", "c" and an empty last element; the
            // check below stops before that element, so a trailing newline adds no empty row.
            for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                // 末尾の改行の後ろは対象外
                if (lineIndex == lines.Length - 1 && originalText.EndsWith(Environment.NewLine)) { break; }

                // Empty values between tabs are kept, so each value stays in its column position.
                string[] cells = lines[lineIndex].Split(new string[] { "\t" }, StringSplitOptions.None);
                // Target columns are the visible columns from the selection's anchor column
                // rightward, so hidden columns are skipped; with the anchor on column 3 and column
                // 3 hidden, the first value goes to column 4.
                List<int> targetCols = sheet.Columns.ToList()
                    .FindAll(x => x.Index >= sheet.Selection.Column && x.IsVisible)
                    .Select(x => x.Index)
                    .ToList();
                // colPos walks targetCols apart from cellIndex and advances once for each value
                // that gets a column.
                int colPos = 0;
                for (int cellIndex = 0; cellIndex < cells.Length; cellIndex++)
                {
                    // Once the visible columns run out, the loop stops, and the remaining values
                    // stay in the line unconverted.
                    if (targetCols.Count <= colPos || targetCols[colPos] > sheet.Columns.Count - 1) { break; }
                    // Each value passes through PresentationUtility.ValidateString with 255 before
                    // any column-specific handling.
                    cells[cellIndex] = PresentationUtility.ValidateString(cells[cellIndex], 255);
                    var column = sheet.Columns[targetCols[colPos++]];
                    // A value aimed at the air-volume column becomes an empty string.
                    if (column.Index == (int)ColItem.すきま風負荷_風量)
                    {
                        // 風量列は貼り付けない
                        cells[cellIndex] = "";
                    }
                    else if (column.ValueConverter != null)
                    {
                        // 選択肢の列は表示名を値に変換し、一致しないものは空にする
                        var converter = column.ValueConverter as IEditValueConverter;
                        // Only exclusive converters with a value list convert; others leave the
                        // text as is. The text is converted back to a value and forward again, and
                        // kept as that value only if the round trip reproduces the pasted text; if
                        // text T maps to 2 and 2 maps back to T, the cell becomes "2".
                        if (converter.Values != null && converter.Exclusive)
                        {
                            try
                            {
                                string value = column.ValueConverter.ConvertBack(cells[cellIndex], column.DataType, null, null).ToString();
                                // int.Parse needs the converted-back value to be integer text;
                                // anything else throws and is handled below.
                                if (cells[cellIndex] == column.ValueConverter.Convert(int.Parse(value), typeof(string), null, null).ToString())
                                {
                                    cells[cellIndex] = value;
                                }
                                else
                                {
                                    // Text that does not round-trip becomes a single space rather
                                    // than an empty string.
                                    cells[cellIndex] = " ";
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception in the conversion, such as a non-integer value or
                                // a null from ConvertBack, also yields a space and is passed to
                                // ExceptionUtility.DebugException.
                                cells[cellIndex] = " ";
                                ExceptionUtility.DebugException(ex, "■■■Exception Infomation■■■\r\n", false, null);
                            }
                        }
                    }
                }
                // The converted cells are joined with tabs back into the same line slot.
                lines[lineIndex] = string.Join("\t", cells);
            }

            // 変換後の内容で貼り付け、クリップボードを元に戻す
            WF.Clipboard.Clear();
            // The converted text goes onto the clipboard through the Windows Forms clipboard, the
            // grid pastes it at its current selection, and the original text is put back; only
            // text is restored, so other formats the clipboard held are not.
            WF.Clipboard.SetDataObject(string.Join(Environment.NewLine, lines));
            sheet.Paste();
            WF.Clipboard.Clear();
            WF.Clipboard.SetDataObject(originalText);

            sheet.Invalidate();
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.InfoFormat(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        /// 削除が実行できるか判定します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same gating as Cut: disabled for row selections and for a selection lying wholly
            // within the air-volume column.
            var sheet = sender as C1FlexGrid;
            if (sheet == null) { return; }
            if (PresentationUtility.IsRowSelect(sheet)) { return; }
            // 風量列だけが選択されている時は実行不可
            if (sheet.Selection.LeftColumn == (int)ColItem.すきま風負荷_風量 && sheet.Selection.RightColumn == (int)ColItem.すきま風負荷_風量) { return; }
            e.CanExecute = true;
        }

        /// <summary>
        /// 削除を実行します。
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void DeleteCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var sheet = target as C1FlexGrid;
            if (sheet == null) { return; }
            // Clears only editable cells, then redraws and sets WM.IsViewPageDataContextChanged,
            // as Cut does.
            ClearSelectedCells(sheet);
            sheet.Invalidate();
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            logger.InfoFormat(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        /// 選択範囲のうち入力可能なセルの値を消去します。
        /// </summary>
        /// <param name="sheet">対象のグリッド</param>
        private void ClearSelectedCells(C1FlexGrid sheet)
        {
            // Walks the selection rectangle row by row; a cell is cleared only if neither its row
            // nor its column is read-only, it is not the air-volume column, and the per-cell rule
            // does not mark it read-only.
            for (int row = sheet.Selection.TopRow; row <= sheet.Selection.BottomRow; row++)
            {
                if (sheet.Rows[row].IsReadOnly) { continue; }
                for (int col = sheet.Selection.LeftColumn; col <= sheet.Selection.RightColumn; col++)
                {
                    var column = sheet.Columns[col];
                    if (column.IsReadOnly || column.Index == (int)ColItem.すきま風負荷_風量) { continue; }
                    // The factory is looked up for each cell; when it is not a
                    // C1FlexGridCellFactry or has no IsReadOnlyCell callback, only the row and
                    // column flags count.
                    var factory = sheet.GetCellFactory() as C1FlexGridCellFactry;
                    if (factory != null && factory.IsReadOnlyCell != null && factory.IsReadOnlyCell(row, col)) { continue; }
                    // Assigning null through the grid indexer clears the cell value.
                    sheet[row, col] = null;
                }
            }
        }

        /// <summary>
        /// データコンテキストを設定します。
        /// </summary>
        /// <param name="binder">データを保持しているバインダー</param>
        public override void SetDataContext(BindManager binder)
        {
            // Adds nothing to the base implementation.
            base.SetDataContext(binder);
        }

        /// <summary>
        /// FileLoadedプロパティを設定します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileLoaded(object sender, EventArgs e)
        {
            // [空調室]列を非表示にする
            c1grdRoomSheet.Columns[(int)ColItem.空調室].Visible
                = BM.DocData.Information.IsRoomAirConditionEnabled;
        }

        /// <summary>
        /// ページ遷移時、プロパティをコントロールに設定します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            logger.Info(LogUtility.GetStartLog());

            // Only a navigation whose OriginalSource is exactly RoomRegistPage rebuilds the
            // converters; the comparison is on the exact type, so a derived page type also returns
            // here after logging the end.
            if (e.OriginalSource.GetType() != typeof(RoomRegist.RoomRegistPage))
            {
                logger.Info(LogUtility.GetEndLog());
                return;
            }

            // The reference-room converters for indoor conditions, lighting, occupancy and
            // internal gains, plus the zone converter, are rebuilt on each such navigation, so
            // their lists reflect the room page data at that moment, unlike the fixed-type
            // converters that Init sets once.
            var indoorValue = BM.PageData.RoomRegist.Room.GetValueConverterIndoorCondition();
            this.c1grdRoomSheet.Columns[(int)ColItem.設計用屋内条件_参照室名].ValueConverter = new ColumnValueConverter(indoorValue);

            var lightingLoadValue = BM.PageData.RoomRegist.Room.GetValueConverterLightingLoad();
            this.c1grdRoomSheet.Columns[(int)ColItem.照明負荷_参照室名].ValueConverter = new ColumnValueConverter(lightingLoadValue);

            var humanValue = BM.PageData.RoomRegist.Room.GetValueConverterHumanLoad();
            this.c1grdRoomSheet.Columns[(int)ColItem.人体負荷_参照室名].ValueConverter = new ColumnValueConverter(humanValue);

            var otherValue = BM.PageData.RoomRegist.Room.GetValueConverterOtherLoad();
            this.c1grdRoomSheet.Columns[(int)ColItem.内部発熱負荷_参照室名].ValueConverter = new ColumnValueConverter(otherValue);

            var zoneValue = BM.PageData.RoomRegist.Room.GetValueConverterZone();
            // The zone converter is the only one here created with a second argument of false.
            this.c1grdRoomSheet.Columns[(int)ColItem.系統].ValueConverter = new ColumnValueConverter(zoneValue, false);

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// チェックボックスの切り替えができないページで、
        /// チェックボックスを変更できてしまう不具合を修正するためのイベント。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void C1grdRoomSheet_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Cancels a focus move away from the room grid while a boolean column is selected;
            // setting Handled in PreviewLostKeyboardFocus keeps keyboard focus where it is.
            var sheet = c1grdRoomSheet;
            if (sheet == null) { return; }
            // Continues only when the grid's collection view supports editing.
            if (!(sheet.CollectionView is IEditableCollectionView view)) { return; }
            C1FlexGrid oldSender = e.OldFocus as C1FlexGrid;                // フォーカスが当たっていたページ
            if (oldSender == null) { return; }
            // Proceeds only when focus is leaving a grid named c1grdRoomSheet; a new focus target
            // that is a grid must carry the same name, while a target that is not a grid passes.
            if (oldSender.Name != "c1grdRoomSheet") { return; }             // 室のページ以外が来たら処理終了

            C1FlexGrid newSender = e.NewFocus as C1FlexGrid;
            if (newSender != null)
            {
                if (newSender.Name != "c1grdRoomSheet") { return; }         // 室以外のページが表示されたら処理終了
            }
            // Only the data type of the selected column decides, and only bool columns block the
            // focus change.
            if (sheet.Columns[sheet.Selection.Column].DataType == typeof(bool))
            {
                e.Handled = true;
            }
        }

        #region スペースキーでチェックボックスの切り替え　2016/08/23
        /// <summary>
        /// PreviewKeyDownイベントです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c1grdRoomSheet_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            C1FlexGrid sheet = sender as C1FlexGrid;
            if (sheet == null) { return; }
            // Keys are filtered only while the selection is on the air-volume column; in every
            // other column they pass unchanged.
            if (sheet.Selection.Column != (int)ColItem.すきま風負荷_風量)
            {
                return;
            }

            // Ctrl+Cはコピー実行。
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.C)
            {
                // Ctrl+C is let through so the displayed text can be copied.
                e.Handled = false;
                return;
            }

            if (e.Key == Key.Space)
            {
                // Space is swallowed and an Enter key press is sent in its place.
                PresentationUtility.SendKey(Key.Enter);
                e.Handled = true;
                return;
            }

            // 数値でなかったら入力を受け付けない。
            if (!PresentationUtility.IsAllowKey(e))
            {
                // Any other key passes only if PresentationUtility.IsAllowKey accepts it; rejected
                // keys are marked handled and never reach the cell.
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }
        #endregion スペースキーでチェックボックスの切り替え　2016/08/23

        /// <summary>
        /// c1grdRoomSheetのフォーカスが外れるイベントです。
        /// フォーカスが外れてもセル編集状態のままにする処理です。
        /// from：http://helpcentral.grapecity.com/forums/23797/ShowPost.aspx
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c1grdRoomSheet_LostFocus(object sender, RoutedEventArgs e)
        {
            var grid = c1grdRoomSheet;
            if (grid == null) { return; }
            var view = grid.CollectionView as IEditableCollectionView;
            if (view == null) { return; }
            // When no item is in edit, the current cell is selected again at the same row and
            // column; while an edit is open nothing is done, so the edit is left as it is.
            if (!view.IsEditingItem)
            {
                grid.Select(grid.Selection.Row, grid.Selection.Column);
            }
        }

        /// <summary>
        /// ヘッダー部分を作ります。
        /// </summary>
        private void makeHeader()
        {
            var columnHeaders = this.c1grdRoomSheet.ColumnHeaders;
            // The first header row already exists and is filled in place, while rows 2 to 4 are
            // each added by their builder, so these calls must keep this order for the row indices
            // 1 to 3 they write to.
            makeHeaderRow1();
            makeHeaderRow2();
            makeHeaderRow3();
            makeHeaderRow4();
            // 行ヘッダー分の列を追加
            var rowHeaders = this.c1grdRoomSheet.RowHeaders;
            // The row header is reduced to one column 30 units wide and centred, which holds the
            // row numbers turned on in Init.
            rowHeaders.Columns.Clear();
            rowHeaders.Columns.Add(new C1.WPF.FlexGrid.Column());
            rowHeaders.Columns[0].Width = new GridLength(30);
            rowHeaders.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
        }

        /// <summary>
        /// ヘッダーのメイン行を作ります。
        /// </summary>
        private void makeHeaderRow1()
        {
            // Writes the group captions across the top header row by counting columns. The running
            // index must land on the ColItem values: dimensions take 4 to 8, room count 9, indoor
            // conditions 10 to 18, lighting 19 to 28, occupancy 29 to 33, other internal gains 34
            // to 40, draft 41 and 42, and outdoor air 43 to 53.
            var columnHeaders = this.c1grdRoomSheet.ColumnHeaders;
            int row = 0;
            int col = 0;
            int end = 0;
            columnHeaders[row, col++] = "階";
            columnHeaders[row, col++] = "室番号";
            columnHeaders[row, col++] = "室名";
            columnHeaders[row, col++] = "空" + Environment.NewLine + "調" + Environment.NewLine + "室";
            // end marks where each group starts, and the loop runs to end + n, so n is the number
            // of columns the group spans.
            end = col;
            for (; col < end + 5; col++) { columnHeaders[row, col] = "寸法"; }
            columnHeaders[row, col++] = "室数";
            end = col;
            for (; col < end + 9; col++) { columnHeaders[row, col] = "設計用屋内条件"; }
            end = col;
            for (; col < end + 10; col++) { columnHeaders[row, col] = "照明負荷"; }
            end = col;
            for (; col < end + 5; col++) { columnHeaders[row, col] = "人体負荷"; }
            end = col;
            for (; col < end + 7; col++) { columnHeaders[row, col] = "その他の内部発熱負荷"; }
            end = col;
            for (; col < end + 2; col++) { columnHeaders[row, col] = "すきま風負荷"; }
            end = col;
            for (; col < end + 11; col++) { columnHeaders[row, col] = "外気負荷"; }
            // The air-conditioning load category lands on 54, matching ColItem.空調負荷区分, and the
            // correction pair then takes 55 and 56.
            columnHeaders[row, col++] = "空調負荷区分";
            end = col;
            for (; col < end + 2; col++) { columnHeaders[row, col] = "天井高 暖房設計用屋内温度補正"; }
            end = col;
            for (; col < end + 5; col++) { columnHeaders[row, col] = "顕熱負荷 補正係数"; }
            end = col;
            // Eighteen direction-coefficient columns (62 to 79) put the blind conditions at 80,
            // the value fixed in ColItem; rows 2 to 4 fill the same span from DirectionTypes, so
            // the lower rows line up with this one only when that enum has eighteen values.
            for (; col < end + 18; col++) { columnHeaders[row, col] = "方位係数"; }

            end = col;
            for (; col < end + 3; col++) { columnHeaders[row, col] = "ブラインド条件"; }
            end = col;
            // The winter calculation group takes 83 to 87, the negative-value conditions 88 and
            // 89, and the zone column ends on 90, matching ColItem.系統; the remarks column at 91
            // has no ColItem member.
            for (; col < end + 5; col++) { columnHeaders[row, col] = "冬期の内部発熱負荷計算"; }

            end = col;
            for (; col < end + 2; col++) { columnHeaders[row, col] = "熱負荷値 負数条件"; }

            columnHeaders[row, col++] = "系統";
            columnHeaders[row, col++] = "備考";
        }

        /// <summary>
        /// ヘッダーの2行目を作ります。
        /// </summary>
        private void makeHeaderRow2()
        {
            var columnHeaders = this.c1grdRoomSheet.ColumnHeaders;
            // Adds header row index 1; it relies on makeHeaderRow1 having filled the existing row
            // 0.
            columnHeaders.Rows.Add(new C1.WPF.FlexGrid.Row());
            int row = 1;
            int col = 0;
            int end = 0;
            columnHeaders[row, col++] = "階";
            columnHeaders[row, col++] = "室番号";
            columnHeaders[row, col++] = "室名";
            columnHeaders[row, col++] = "空" + Environment.NewLine + "調" + Environment.NewLine + "室";
            columnHeaders[row, col++] = "床面積式" + Environment.NewLine + "[m²]";
            columnHeaders[row, col++] = "床面積" + Environment.NewLine + "[m²]";
            columnHeaders[row, col++] = "階高" + Environment.NewLine + "[m]";
            columnHeaders[row, col++] = "天井高" + Environment.NewLine + "[m]";
            columnHeaders[row, col++] = "室容積" + Environment.NewLine + "[m³]";
            columnHeaders[row, col++] = "室数";
            columnHeaders[row, col++] = "参照室名";
            // These ends are computed from ColItem: 10 + 1 + 4 = 15 gives summer columns 11 to 14,
            // and 10 + 1 + 4 + 4 = 19 gives winter columns 15 to 18, which leaves col at 19 for
            // the lighting reference column.
            end = (int)ColItem.設計用屋内条件_参照室名 + 1 + 4;
            for (; col < end; col++) { columnHeaders[row, col] = "夏期"; }
            end = (int)ColItem.設計用屋内条件_参照室名 + 1 + 4 + 4;
            for (; col < end; col++) { columnHeaders[row, col] = "冬期"; }
            columnHeaders[row, col++] = "参照室名";
            // From here each end is counted from col: two power-based columns (20, 21), five
            // illuminance-based ones (22 to 26), then the lighting results at 27 and 28.
            end = col + 2;
            for (; col < end; col++) { columnHeaders[row, col] = "消費電力より算出"; }
            end = col + 5;
            for (; col < end; col++) { columnHeaders[row, col] = "設計照度より算出"; }
            columnHeaders[row, col++] = "照明負荷" + Environment.NewLine + "[W/m²]";
            columnHeaders[row, col++] = "照明負荷" + Environment.NewLine + "[W/室]";
            columnHeaders[row, col++] = "参照室名";
            columnHeaders[row, col++] = "人員密度" + Environment.NewLine + "[人/m²]";
            columnHeaders[row, col++] = "人員" + Environment.NewLine + "[人/室]";
            columnHeaders[row, col++] = "潜熱LH" + Environment.NewLine + "[W/人]";
            columnHeaders[row, col++] = "顕熱SH" + Environment.NewLine + "[W/人]";
            // Three office-equipment columns (34 to 36), two large-equipment columns (37, 38), two
            // other columns (39, 40) and two window-sash columns (41, 42) follow; the
            // office-equipment span includes the reference-room column that row 3 names
            // separately.
            end = col + 3;
            for (; col < end; col++) { columnHeaders[row, col] = "事務機器、OA機器"; }
            end = col + 2;
            for (; col < end; col++) { columnHeaders[row, col] = "複写機、大形事務機器"; }
            end = col + 2;
            for (; col < end; col++) { columnHeaders[row, col] = "その他"; }
            end = col + 2;
            for (; col < end; col++) { columnHeaders[row, col] = "窓サッシ"; }
            end = col + 2;
            // The outdoor-air captions cover 43 to 53: a per-person pair, a ventilation pair, the
            // required volume at 47, the design pair at 48 and 49, and the heat exchanger at 50 to
            // 53.
            for (; col < end; col++) { columnHeaders[row, col] = "人員による外気量"; }
            end = col + 2;
            for (; col < end; col++) { columnHeaders[row, col] = "換気回数による外気量"; }
            columnHeaders[row, col++] = "必要外気量" + Environment.NewLine + "[m³/h]";
            end = col + 2;
            for (; col < end; col++) { columnHeaders[row, col] = "設計外気量"; }
            end = col + 4;
            for (; col < end; col++) { columnHeaders[row, col] = "全熱交換器"; }
            columnHeaders[row, col++] = "空調負荷区分";
            columnHeaders[row, col++] = "補正条件";
            columnHeaders[row, col++] = "補正係数" + Environment.NewLine + "Kc";

            // Cooling correction spans 57 to 59 and heating 60 and 61, matching the five-column
            // group in row 1.
            end = col + 3;
            for (; col < end; col++) { columnHeaders[row, col] = "冷房負荷"; }
            end = col + 2;
            for (; col < end; col++) { columnHeaders[row, col] = "暖房負荷"; }
            // One caption for each DirectionTypes value, named by Constant.DirectionTypeName; the
            // same loop in rows 3 and 4 keeps all three rows in step.
            foreach (DirectionTypes item in Enum.GetValues(typeof(DirectionTypes)))
            {
                columnHeaders[row, col++] = Constant.DirectionTypeName(item);
            }
            columnHeaders[row, col++] = "9時の" + Environment.NewLine + "開閉条件";
            columnHeaders[row, col++] = "12時、14時、16時の" + Environment.NewLine + "開閉条件";
            columnHeaders[row, col++] = "開いている上限の" + Environment.NewLine + "日射熱取得量" + Environment.NewLine + "[W/m²]";
            columnHeaders[row, col++] = "計算";
            columnHeaders[row, col++] = "照明負荷率" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "人体負荷率" + Environment.NewLine + "[％]";
            end = col + 2;
            for (; col < end; col++) { columnHeaders[row, col] = "その他の内部発熱負荷率"; }

            // The negative-value pair, zone and remarks close the row at the same indices as row
            // 1.
            columnHeaders[row, col++] = "冷房負荷";
            columnHeaders[row, col++] = "暖房負荷";
            columnHeaders[row, col++] = "系統";
            columnHeaders[row, col++] = "備考";
        }

        /// <summary>
        /// ヘッダーの3行目を作ります。
        /// </summary>
        private void makeHeaderRow3()
        {
            var columnHeaders = this.c1grdRoomSheet.ColumnHeaders;
            // Adds header row index 2 and names every column one by one, repeating the upper
            // captions for columns that have no sub-group.
            columnHeaders.Rows.Add(new C1.WPF.FlexGrid.Row());
            int row = 2;
            int col = 0;
            columnHeaders[row, col++] = "階";
            columnHeaders[row, col++] = "室番号";
            columnHeaders[row, col++] = "室名";
            columnHeaders[row, col++] = "空" + Environment.NewLine + "調" + Environment.NewLine + "室";
            columnHeaders[row, col++] = "床面積式" + Environment.NewLine + "[m²]";
            columnHeaders[row, col++] = "床面積" + Environment.NewLine + "[m²]";
            columnHeaders[row, col++] = "階高" + Environment.NewLine + "[m]";
            columnHeaders[row, col++] = "天井高" + Environment.NewLine + "[m]";
            columnHeaders[row, col++] = "室容積" + Environment.NewLine + "[m³]";
            columnHeaders[row, col++] = "室数";
            columnHeaders[row, col++] = "参照室名";
            // Each season's indoor condition splits into dry-bulb temperature, relative humidity,
            // absolute humidity and specific enthalpy: summer at 11 to 14, then winter at 15 to
            // 18.
            columnHeaders[row, col++] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
            columnHeaders[row, col++] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "絶対湿度" + Environment.NewLine + "[kg/kg(DA)]";
            columnHeaders[row, col++] = "比エンタルピー" + Environment.NewLine + "[kJ/kg(DA)]";
            columnHeaders[row, col++] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
            columnHeaders[row, col++] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "絶対湿度" + Environment.NewLine + "[kg/kg(DA)]";
            columnHeaders[row, col++] = "比エンタルピー" + Environment.NewLine + "[kJ/kg(DA)]";
            columnHeaders[row, col++] = "参照室名";
            columnHeaders[row, col++] = "一台当たりの" + Environment.NewLine + "消費電力" + Environment.NewLine + "[w]";
            columnHeaders[row, col++] = "台数" + Environment.NewLine + "[台]";
            columnHeaders[row, col++] = "形式";
            columnHeaders[row, col++] = "設計照度" + Environment.NewLine + "[lx]";
            columnHeaders[row, col++] = "消費電力" + Environment.NewLine + "[W/m²]";
            columnHeaders[row, col++] = "補正照度" + Environment.NewLine + "[lx]";
            columnHeaders[row, col++] = "補正";
            columnHeaders[row, col++] = "照明負荷" + Environment.NewLine + "[W/m²]";
            columnHeaders[row, col++] = "照明負荷" + Environment.NewLine + "[W/室]";
            columnHeaders[row, col++] = "参照室名";
            columnHeaders[row, col++] = "人員密度" + Environment.NewLine + "[人/m²]";
            columnHeaders[row, col++] = "人員" + Environment.NewLine + "[人/室]";
            columnHeaders[row, col++] = "潜熱LH" + Environment.NewLine + "[W/人]";
            columnHeaders[row, col++] = "顕熱SH" + Environment.NewLine + "[W/人]";
            columnHeaders[row, col++] = "参照室名";
            columnHeaders[row, col++] = "消費電力" + Environment.NewLine + "[W/m²]";
            columnHeaders[row, col++] = "負荷率";
            columnHeaders[row, col++] = "消費電力" + Environment.NewLine + "[W/室]";
            columnHeaders[row, col++] = "負荷率";
            columnHeaders[row, col++] = "潜熱" + Environment.NewLine + "[W/室]";
            columnHeaders[row, col++] = "顕熱" + Environment.NewLine + "[W/室]";
            // The draft pair is the calculation flag at 41 and the air volume at 42, the column
            // that PreviewKeyDown filters and SearchAirVolume fills.
            columnHeaders[row, col++] = "計算";
            columnHeaders[row, col++] = "風量" + Environment.NewLine + "[m³/h]";
            columnHeaders[row, col++] = "一人当たり" + Environment.NewLine + "[m³/(h・人)]";
            columnHeaders[row, col++] = "室当たり" + Environment.NewLine + "[m³/h]";
            columnHeaders[row, col++] = "換気回数" + Environment.NewLine + "[回/h]";
            columnHeaders[row, col++] = "室当たり" + Environment.NewLine + "[m³/h]";
            columnHeaders[row, col++] = "必要外気量" + Environment.NewLine + "[m³/h]";
            // Direct-entry flag at 48 and design volume at 49; IsReadOnlyCell opens 49 only while
            // 48 is on.
            columnHeaders[row, col++] = "直接" + Environment.NewLine + "入力";
            columnHeaders[row, col++] = "[m³/h]";
            columnHeaders[row, col++] = "計算";
            // Row 3 labels the two exchanger columns by efficiency, while row 4 names them by
            // season.
            columnHeaders[row, col++] = "熱交換効率[％]";
            columnHeaders[row, col++] = "熱交換効率[％]";
            columnHeaders[row, col++] = "通過率" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "空調負荷区分";
            columnHeaders[row, col++] = "補正条件";
            columnHeaders[row, col++] = "補正係数" + Environment.NewLine + "Kc";
            // Five correction factors: margin, intermittent operation and fan load for cooling (57
            // to 59), then margin and intermittent operation for heating (60, 61).
            columnHeaders[row, col++] = "余裕係数";
            columnHeaders[row, col++] = "間欠運転" + Environment.NewLine + "係数";
            columnHeaders[row, col++] = "送風機負荷" + Environment.NewLine + "係数";
            columnHeaders[row, col++] = "余裕係数";
            columnHeaders[row, col++] = "間欠運転" + Environment.NewLine + "係数";
            foreach (DirectionTypes item in Enum.GetValues(typeof(DirectionTypes)))
            {
                columnHeaders[row, col++] = Constant.DirectionTypeName(item);
            }
            columnHeaders[row, col++] = "9時の" + Environment.NewLine + "開閉条件";
            columnHeaders[row, col++] = "12時、14時、16時の" + Environment.NewLine + "開閉条件";
            columnHeaders[row, col++] = "開いている上限の" + Environment.NewLine + "日射熱取得量" + Environment.NewLine + "[W/m²]";
            columnHeaders[row, col++] = "計算";
            columnHeaders[row, col++] = "照明負荷率" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "人体負荷率" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "機器[％]";
            columnHeaders[row, col++] = "その他[％]";

            columnHeaders[row, col++] = "冷房負荷";
            columnHeaders[row, col++] = "暖房負荷";
            columnHeaders[row, col++] = "系統";
            columnHeaders[row, col++] = "備考";
        }

        /// <summary>
        /// ヘッダーの4行目を作ります。
        /// </summary>
        private void makeHeaderRow4()
        {
            var columnHeaders = this.c1grdRoomSheet.ColumnHeaders;
            // Adds header row index 3, the lowest header row.
            columnHeaders.Rows.Add(new C1.WPF.FlexGrid.Row());
            int row = 3;
            int col = 0;
            // Sets the row height to 1.7 times its current actual height before filling it; an
            // actual height of 20 becomes 34.
            columnHeaders.Rows[row].Height = columnHeaders.Rows[row].ActualHeight * 1.7;
            columnHeaders[row, col++] = "階";
            columnHeaders[row, col++] = "室番号";
            columnHeaders[row, col++] = "室名";
            columnHeaders[row, col++] = "空" + Environment.NewLine + "調" + Environment.NewLine + "室";
            columnHeaders[row, col++] = "床面積式" + Environment.NewLine + "[m²]";
            columnHeaders[row, col++] = "床面積" + Environment.NewLine + "[m²]";
            columnHeaders[row, col++] = "階高" + Environment.NewLine + "[m]";
            columnHeaders[row, col++] = "天井高" + Environment.NewLine + "[m]";
            columnHeaders[row, col++] = "室容積" + Environment.NewLine + "[m³]";
            columnHeaders[row, col++] = "室数";
            columnHeaders[row, col++] = "参照室名";
            columnHeaders[row, col++] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
            columnHeaders[row, col++] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "絶対湿度" + Environment.NewLine + "[kg/kg(DA)]";
            columnHeaders[row, col++] = "比エンタルピー" + Environment.NewLine + "[kJ/kg(DA)]";
            columnHeaders[row, col++] = "乾球" + Environment.NewLine + "温度" + Environment.NewLine + "[℃]";
            columnHeaders[row, col++] = "相対" + Environment.NewLine + "湿度" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "絶対湿度" + Environment.NewLine + "[kg/kg(DA)]";
            columnHeaders[row, col++] = "比エンタルピー" + Environment.NewLine + "[kJ/kg(DA)]";
            columnHeaders[row, col++] = "参照室名";
            columnHeaders[row, col++] = "一台当たりの" + Environment.NewLine + "消費電力" + Environment.NewLine + "[w]";
            columnHeaders[row, col++] = "台数" + Environment.NewLine + "[台]";
            columnHeaders[row, col++] = "形式";
            columnHeaders[row, col++] = "設計照度" + Environment.NewLine + "[lx]";
            columnHeaders[row, col++] = "消費電力" + Environment.NewLine + "[W/m²]";
            columnHeaders[row, col++] = "補正照度" + Environment.NewLine + "[lx]";
            columnHeaders[row, col++] = "補正";
            columnHeaders[row, col++] = "照明負荷" + Environment.NewLine + "[W/m²]";
            columnHeaders[row, col++] = "照明負荷" + Environment.NewLine + "[W/室]";
            columnHeaders[row, col++] = "参照室名";
            columnHeaders[row, col++] = "人員密度" + Environment.NewLine + "[人/m²]";
            columnHeaders[row, col++] = "人員" + Environment.NewLine + "[人/室]";
            columnHeaders[row, col++] = "潜熱LH" + Environment.NewLine + "[W/人]";
            columnHeaders[row, col++] = "顕熱SH" + Environment.NewLine + "[W/人]";
            columnHeaders[row, col++] = "参照室名";
            columnHeaders[row, col++] = "消費電力" + Environment.NewLine + "[W/m²]";
            columnHeaders[row, col++] = "負荷率";
            columnHeaders[row, col++] = "消費電力" + Environment.NewLine + "[W/室]";
            columnHeaders[row, col++] = "負荷率";
            columnHeaders[row, col++] = "潜熱" + Environment.NewLine + "[W/室]";
            columnHeaders[row, col++] = "顕熱" + Environment.NewLine + "[W/室]";
            columnHeaders[row, col++] = "計算";
            columnHeaders[row, col++] = "風量" + Environment.NewLine + "[m³/h]";
            columnHeaders[row, col++] = "一人当たり" + Environment.NewLine + "[m³/(h・人)]";
            columnHeaders[row, col++] = "室当たり" + Environment.NewLine + "[m³/h]";
            columnHeaders[row, col++] = "換気回数" + Environment.NewLine + "[回/h]";
            columnHeaders[row, col++] = "室当たり" + Environment.NewLine + "[m³/h]";
            columnHeaders[row, col++] = "必要外気量" + Environment.NewLine + "[m³/h]";
            columnHeaders[row, col++] = "直接" + Environment.NewLine + "入力";
            columnHeaders[row, col++] = "[m³/h]";
            columnHeaders[row, col++] = "計算";
            // Here the exchanger columns 51 and 52 are named by season, matching ColItem.外気負荷_夏期
            // and 外気負荷_冬期.
            columnHeaders[row, col++] = "夏期";
            columnHeaders[row, col++] = "冬期";
            columnHeaders[row, col++] = "通過率" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "空調負荷区分";
            columnHeaders[row, col++] = "補正条件";
            columnHeaders[row, col++] = "補正係数" + Environment.NewLine + "Kc";
            columnHeaders[row, col++] = "余裕係数";
            columnHeaders[row, col++] = "間欠運転" + Environment.NewLine + "係数";
            columnHeaders[row, col++] = "送風機負荷" + Environment.NewLine + "係数";
            columnHeaders[row, col++] = "余裕係数";
            columnHeaders[row, col++] = "間欠運転" + Environment.NewLine + "係数";
            foreach (DirectionTypes item in Enum.GetValues(typeof(DirectionTypes)))
            {
                columnHeaders[row, col++] = Constant.DirectionTypeName(item);
            }
            columnHeaders[row, col++] = "9時の" + Environment.NewLine + "開閉条件";
            columnHeaders[row, col++] = "12時、14時、16時の" + Environment.NewLine + "開閉条件";
            columnHeaders[row, col++] = "開いている上限の" + Environment.NewLine + "日射熱取得量" + Environment.NewLine + "[W/m²]";
            columnHeaders[row, col++] = "計算";
            columnHeaders[row, col++] = "照明負荷率" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "人体負荷率" + Environment.NewLine + "[％]";
            columnHeaders[row, col++] = "機器[％]";
            columnHeaders[row, col++] = "その他[％]";

            // Closes with the same four columns as the other rows, so every header row has 92
            // captions when DirectionTypes has eighteen values.
            columnHeaders[row, col++] = "冷房負荷";
            columnHeaders[row, col++] = "暖房負荷";
            columnHeaders[row, col++] = "系統";
            columnHeaders[row, col++] = "備考";
        }

        /// <summary>
        /// 風量を検索するウィンドウを開きます。
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        /// <param name="viewPoint">表示位置</param>
        private void SearchAirVolume(int row, int col, Point viewPoint)
        {
            var grid = c1grdRoomSheet;
            // Runs only when ItemsSource is a List<RoomDc>; with any other source type it returns
            // without opening the dialog.
            var roomDcList = grid.ItemsSource as List<RoomDc>;
            if (roomDcList == null) { return; }
            // The selected row index is used as a list index, which matches the list order only
            // while no sort is applied; when RoomListDc.SortKind is set, the row's DataItem is
            // used instead.
            RoomDc rd = roomDcList[grid.Selection.Row];

            //ソートが入った場合、roomDcListでは現在の行のデータが取れないので、DataItemから取得。
            if (RoomListDc.SortKind != SortType.未設定)
            {
                rd = (RoomDc)(grid.Rows[grid.Selection.Row].DataItem);
            }
            // The dialog is modal, centred on the main window and given the RoomDc; only a true
            // result updates the grid, so cancelling leaves the cell and the selection as they
            // were.
            SearchAirVolumeWindow window = new SearchAirVolumeWindow(rd) { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = WM.MainWindow, };
            if ((bool)window.ShowDialog())
            {
                // The stored summer and winter volumes are read back by room ID after the dialog,
                // and the cell in the row passed in shows them as text such as 夏期=120 冬期=90.
                var summerVal = RoomDc.GetSashDraftVolume(rd.ID, SeasonType.夏);
                var winterVal = RoomDc.GetSashDraftVolume(rd.ID, SeasonType.冬);

                grid[row, (int)ColItem.すきま風負荷_風量] =
                    $"夏期={summerVal} 冬期={winterVal}";

                // Focus then moves on. If per-person outdoor air (column 43) is at or before the
                // last visible column, it is selected in the same row; otherwise column 41 of the
                // next row is selected, if that row exists. With 42 as the last visible column, 43
                // > 42, so row + 1 is used, and on the last row nothing moves.
                int lastIndex = c1grdRoomSheet.Columns.ToList().FindLast(x => x.IsVisible).Index;
                if ((int)ColItem.外気負荷_外気量_一人当たり <= lastIndex)
                {
                    grid.Select(row, (int)ColItem.外気負荷_外気量_一人当たり);
                }
                else
                {
                    if (grid.Rows.Count > (row + 1))
                    {
                        grid.Select(row + 1, (int)ColItem.すきま風負荷_計算);
                    }
                }
                #region 2016/08/08 編集完了をし忘れる不具合対応
                // Redraws and sets WM.IsViewPageDataContextChanged, so the direct cell write
                // counts as an edit of the page data.
                grid.Invalidate();
                WM.IsViewPageDataContextChanged = true;
                #endregion 2016/08/08 編集完了をし忘れる不具合対応
            }
        }

    }
}

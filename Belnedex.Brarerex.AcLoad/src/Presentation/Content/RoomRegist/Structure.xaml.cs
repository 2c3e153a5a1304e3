/*
 * A WPF content control that edits a room's structure parts (walls, windows, floors, ceilings,
 * underground parts) in a C1FlexGrid whose columns follow the ColItem order. Init builds the
 * multi-line headers and the per-cell editing rules in makeHeader, attaches value converters and
 * event handlers, and replaces the grid's paste command. Pasted clipboard text is checked against
 * each column's value converter, put on the clipboard in cleaned form for the grid's own Paste,
 * and then the original text is restored. Search popups for direction, symbol and eaves symbol
 * write their choice back into the row when they close and move the selection forward. When the
 * sort kind is not 記号順, a row that gets a symbol is moved up to sit just after the last other
 * named row.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.Info;
using Belnedex.Interface.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Model.Entity;
using Belnedex.Brarerex.AcLoad.Presentation;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist
{
    /// <summary>
    /// Structure.xaml の相互作用ロジック
    /// </summary>
    public partial class Structure : ContentUserControl
    {
        /// <summary>
        /// 日誌用のロガー
        /// </summary>
        private log4net.ILog
            logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// 列項目
        /// </summary>
        public enum ColItem
        {
            /// <summary>
            /// Each member's integer value is used as a grid column index throughout, e.g.
            /// (int)ColItem.地中深さ is 10. makeHeader writes the twelve captions in this same order,
            /// so members and grid columns must be reordered together.
            /// </summary>
            対象, 方位, 記号, 幅, 高さ, 面積, 差し引く窓面積, 合計, 
            ひさし記号, 非空調隣室, 地中深さ, 備考
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Structure()
            : this(null)
        {
            // XAMLのプレビュー表示で
            // エラーが出ていたら、このif文をコメントアウトに切り替えて見る
            // (エラーの原因解析のみに使用して下さい)
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // The parameterless path only builds the visual tree for the designer. Init
                // returns at once in design mode, so the call below has no further effect there.
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager"></param>
        public Structure(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        { }

        /// <summary>
        /// 初期表示処理
        /// </summary>
        public override void Init()
        {
            // XAMLのプレビュ表示時は以下の処理を行なわない(XAMLのプレビュー表示崩れ防止)
            if (DesignerProperties.GetIsInDesignMode(this))
            { return; }

            // Start and end of initialization are logged around the setup steps.
            logger.Info(LogUtility.GetStartLog());
            base.Init();
            // Header captions and the cell editing, key and search rules are set before any
            // handler is attached.
            makeHeader();

            // 値コンバーターの設定
            // 地中深さ
            Dictionary<int, string> dicCulm =
                BM.PageData.RoomRegist.Room.GetValueConverterUndergroundDepth();
            // The column shows a display string for a stored integer key, taken from a dictionary
            // built by the page data. The paste handler relies on this converter to turn pasted
            // display text back into the key.
            c1grdStructure.Columns[(int)ColItem.地中深さ].ValueConverter = new ColumnValueConverter(dicCulm);
            // イベントハンドラの設定
            c1grdStructure.Rows.CollectionChanged -= Rows_CollectionChanged;
            c1grdStructure.Rows.CollectionChanged += Rows_CollectionChanged;
            c1grdStructure.CellEditEnded -= C1grdStructure_CellEditEnded;
            c1grdStructure.CellEditEnded += C1grdStructure_CellEditEnded;
            BM.OnFileLoaded -= FileLoaded;
            BM.OnFileLoaded += FileLoaded;
            // コマンドキーの設定
            List<CommandBinding> bindings = new List<CommandBinding>();
            // Paste on the grid is routed to pasteCommandExecuted and pasteCommandCanExecute
            // instead of the grid's default handling.
            bindings.Add(new CommandBinding(ApplicationCommands.Paste, pasteCommandExecuted, pasteCommandCanExecute));
            PresentationUtility.SetCommand(c1grdStructure, bindings);

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// バインドするデータソースを設定
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            // No extra binding is done here; the base class handles the data context.
            base.SetDataContext(binder);
        }

        /// <summary>
        /// ペーストコマンド実行
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void pasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // 再利用
            C1FlexGrid flexGrid = c1grdStructure;
            // The field can be null, for example before the visual tree exists, so paste does
            // nothing then.
            if (flexGrid == null)
            { return; }

            // クリップボードからのテキスト取得
            string clipboardText = Clipboard.GetText();
            // Splitting with StringSplitOptions.None keeps a trailing empty element, so
            // "a\tb\r\nc\td\r\n" gives three entries, the last one empty. The loop below skips
            // that last entry.
            string[] rows = clipboardText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            // 行単位ループ
            for (int i = 0; i < rows.Length; i++)
            {
                // 最終行に改行が含まれていたらパースしない
                if (i == rows.Length - 1
                    && clipboardText.EndsWith(Environment.NewLine))
                { break; }

                // Every clipboard row starts again at the selected column. columnIndex advances by
                // one per pasted cell, and cells beyond the last grid column are dropped.
                int columnIndex = flexGrid.Selection.Column;
                // Cells within a row are tab separated, the format spreadsheets put on the
                // clipboard.
                string[] columns = rows[i].Split(new string[] { "\t" }, StringSplitOptions.None);

                // 列単位ループ
                for (int j = 0; j < columns.Length; j++)
                {
                    // ペースト範囲外の場合は処理終了
                    if (columnIndex > flexGrid.Columns.Count - 1) { break; }

                    // 貼り付ける前に項目に文字列長チェックする
                    // 参照項目以外は、制御不要。ターゲットのクリップボードの文字列が使われるため。
                    columns[j] = PresentationUtility.ValidateString(columns[j], 255);

                    // 貼り付ける前に項目の値チェック
                    Column currColumn = flexGrid.Columns[columnIndex++];
                    // Only columns with a value converter, such as 地中深さ and 非空調隣室, need their text
                    // turned into a stored key. Other text is pasted after the length limit alone.
                    if (currColumn.ValueConverter != null)
                    {
                        // 値変換インターフェースが有効かチェック
                        IEditValueConverter evc = currColumn.ValueConverter as IEditValueConverter;
                        // The check only runs when the converter has a value list and accepts
                        // nothing outside it.
                        if (evc.Values != null && evc.Exclusive)
                        {
                            // A round trip decides validity: ConvertBack turns the pasted text
                            // into a key, Convert turns that key back into text, and the key is
                            // kept only when the result equals the pasted text. If display text
                            // maps to key 3 and Convert(3) gives the same text, the cell receives
                            // "3". Text outside the list does not round trip and is blanked.
                            try
                            {
                                // 使用者が入力を参照する項目は、値表示したら値に変換しpasteする必要がある
                                string value = currColumn.ValueConverter.ConvertBack(
                                    columns[j], currColumn.DataType, null, null).ToString();

                                // convertBackで処理できるかチェック
                                //(不正値でも関数がエラーにならず処理されてしまう仕様)
                                if (columns[j] == currColumn.ValueConverter
                                    .Convert(int.Parse(value), typeof(String), null, null).ToString())
                                {
                                    // The cell text is replaced by the key, so the grid stores the
                                    // key and shows the matching display string.
                                    columns[j] = value; // convertback成功
                                }
                                else
                                {
                                    // A single space is pasted instead of a rejected value, so the
                                    // target cell ends up blank rather than holding an invalid
                                    // value.
                                    columns[j] = " "; // 空白ペースト
                                }
                            }
                            catch (Exception ex)
                            {

                                // 全角で入力した場合のint.Parse(value)で例外発生するので空白に変換する
                                columns[j] = " "; // 空白ペースト
                                // If ConvertBack returns text that int.Parse cannot read, such as
                                // full-width digits, the cell is blanked in the same way and the
                                // exception goes to the debug log.
                                ExceptionUtility.DebugException(ex);
                            }
                        }
                    }

                }
                // The checked cells are joined back with tabs so the row keeps its clipboard
                // format.
                rows[i] = string.Join("\t", columns);
            }

            // 以下のupdateでconvertBackが処理しきれない不正値を排除した行文字列を
            // updateする (正しいクリップボードにしておく)
            System.Windows.Forms.Clipboard.Clear();
            // flexGrid.Paste reads from the clipboard, so the cleaned text has to be placed there
            // before the call.
            System.Windows.Forms.Clipboard.SetDataObject(
                string.Join(Environment.NewLine, rows));
            // ペースト
            flexGrid.Paste();

            // 空白パスト後、クリップボードをコピーされたままの文字列に上書き。
            System.Windows.Forms.Clipboard.Clear();
            // After pasting, the text the user copied is put back, so a later paste elsewhere gets
            // the original values and not the blanks or keys.
            System.Windows.Forms.Clipboard.SetDataObject(clipboardText);

            // 再描画
            flexGrid.Invalidate();
            // # テーブル内においてPasteで表示更新枚洗いセルが変更されない対応 #
            WM.IsViewPageDataContextChanged = true;

            // Marking the command handled stops the Paste command from routing further after this
            // handler.
            e.Handled = true;
            // The method name is logged after each paste.
            logger.InfoFormat(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        /// ペーストコマンド実行可否
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void pasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // セルに更新できる項目が含まれているか
            bool isCanCelEdit = false;
            // Paste stays disabled unless every check below passes, so each early return leaves it
            // off.
            e.CanExecute = false;

            C1FlexGrid flexGrid = c1grdStructure;
            // A read-only grid or a negative selection index (no current cell) disables paste.
            if (flexGrid == null
                || flexGrid.IsReadOnly
                || flexGrid.Selection.Row < 0
                || flexGrid.Selection.Column < 0)
            { return; }
            // Both ends of the selected row range must be valid before rows are indexed below.
            if (flexGrid.Selection.TopRow < 0
                || flexGrid.Selection.BottomRow < 0)
            { return; }

            // 読取専用の行を含む場合は不可
            if (flexGrid.Rows[flexGrid.Selection.TopRow].IsReadOnly
                || flexGrid.Rows[flexGrid.Selection.BottomRow].IsReadOnly)
            { return; }

            // Each cell in the selection is checked through the custom cell factory. A single key
            // column or a single cell that IsReadOnlyCell does not report as read-only is enough
            // to allow paste.
            for (int row = flexGrid.Selection.TopRow; row <= flexGrid.Selection.BottomRow; row++)
            {
                if (!flexGrid.Rows[row].IsReadOnly)
                {
                    for (int col = flexGrid.Selection.LeftColumn;
                            col <= flexGrid.Selection.RightColumn; col++)
                    {
                        if (!flexGrid.Rows[row].IsReadOnly
                            && (flexGrid.GetCellFactory() is C1FlexGridCellFactry))
                        {
                            // 選択範囲に更新できるセルが含まれているとき
                            C1FlexGridCellFactry customCellFactry = flexGrid.GetCellFactory() as C1FlexGridCellFactry;
                            // Key columns count as pasteable even when IsReadOnlyCell says
                            // otherwise; for example 記号 on a row with an empty symbol is read-only
                            // by the rule in makeHeader but still allows paste here.
                            if (customCellFactry.KeyCols.ContainsKey(flexGrid.Columns[col].Index))
                            {
                                // キー項目の場合
                                isCanCelEdit = true;
                            }

                            // With no IsReadOnlyCell delegate, every cell of a non-read-only row
                            // counts as editable.
                            if ((customCellFactry == null
                                || customCellFactry.IsReadOnlyCell == null
                                || !customCellFactry.IsReadOnlyCell(row, col)))
                            {
                                // 更新可能な場合
                                isCanCelEdit = true;
                            }
                        }
                    }
                }
            }

            // Nothing in the selection can take a value, so paste stays disabled.
            if (!isCanCelEdit) { return; }
            // 行選択の場合ペースト出来ない
            if (PresentationUtility.IsRowSelect(flexGrid))
            {
                // Paste is refused when the selection counts as a whole-row selection.
                return;
            }

            // クリップボードが空でないこと
            if (Clipboard.GetDataObject() == null) { return; }
            // ViewModelからのコピー情報と違ったらだめ
            if (BrarerexCommand.RowCopyJsonList != null && BrarerexCommand.RowCopyJsonList.Count > 0)
            {
                // If the clipboard still holds exactly the text recorded by a row copy of this
                // grid's item type, cell paste is refused. Any other clipboard text is pasted
                // normally.
                if (!string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType)
                    && flexGrid.ItemType.Name == BrarerexCommand.RowCopyType)
                {
                    // コピーのときにつくったjson文字列とクリップボードの中身が
                    // 同じか(同じならビューモデルクラスからのコピー)
                    if (!string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText)
                        && Clipboard.GetText() == BrarerexCommand.RowCopyText)
                    {
                        return;
                    }
                }
            }

            // All checks passed, so paste is enabled.
            e.CanExecute = true;
        }

        /// <summary>
        /// ファイルロード後処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileLoaded(object sender, EventArgs e)
        {
            // ファイル読込時にロードファイルの計算対象を参照して列の表示を制御する
            c1grdStructure.Columns[0].Visible =
                BM.DocData.Information.IsCalcStructureEnabled;
        }

        /// <summary>
        /// OnNavigatingメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            // 室登録画面の読込以外では処理しない
            if (e.OriginalSource.GetType() != typeof(RoomRegistPage)) { return; }

            // 非空調隣室の値コンバーターの設定
            Dictionary<int, string> dic =
                BM.PageData.RoomRegist.Room.GetValueConverterNonAirconRoom();
            // The non-air-conditioned room list comes from the current room data and is rebuilt on
            // each navigation from RoomRegistPage. The 地中深さ converter, by contrast, is set once in
            // Init.
            c1grdStructure.Columns[(int)ColItem.非空調隣室].ValueConverter = new ColumnValueConverter(dic);
        }

        /// <summary>
        /// キーボードフォーカス喪失前処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void C1grdStructure_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Only this grid's own focus loss is of interest here.
            if (c1grdStructure == null)
            { return; }

            // 編集可能なコレクションビューの場合のみ処理する
            if (!(c1grdStructure.CollectionView is IEditableCollectionView))
            { return; }

            // 旧フォーカスと新フォーカスが変わっていないか
            C1FlexGrid oldFocus = e.OldFocus as C1FlexGrid;
            // The handler returns unless focus is leaving a FlexGrid.
            if (oldFocus == null)
            { return; }
            // Compared by element name, so only a grid named c1grdStructure counts as this one.
            const string reg = "c1grdStructure";
            // The grid losing focus must be this one.
            if (oldFocus.Name != reg)
            { return; }
            // Moving to a different named FlexGrid lets focus go. Moving to any other element, or
            // to nothing, goes on to the bool check below.
            C1FlexGrid newFocus = e.NewFocus as C1FlexGrid;
            if (newFocus != null)
            {
                // 別のグリッドにタブ移動ならnullにならない
                if (newFocus.Name != reg)
                { return; }
            }

            // 選択している列がbool型の場合
            if (c1grdStructure.Columns[c1grdStructure.Selection.Column].DataType == typeof(bool))
            {
                // Marking the event handled keeps keyboard focus in the grid while a bool column
                // is selected.
                e.Handled = true;
            }
        }
        /// <summary>
        /// 行の数変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only added or removed rows change the structure set; Replace, Move and Reset are
            // ignored.
            if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add &&
                e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                return;
            }

            // The room is looked up by the current room ID; when several match, the first one is
            // used.
            var roomDc = BM.PageData.RoomRegist.Room.RoomItemSource.FindAll(r => r.ID == RoomDc.RoomID).FirstOrDefault();
            // The draft air volume is only recomputed for rooms calculated per floor (階ごとに計算).
            if (roomDc == null || roomDc.DraftLoadSashCalcCategory != SashDraftCalcType.階ごとに計算)
            {
                return;
            }

            // 必要風量値を取得する
            int summerVol = RoomDc.GetSashDraftVolume(RoomDc.RoomID, SeasonType.Summer);
            // Both seasons are recomputed and formatted into one display string. For volumes of
            // 120 and 80 the result is "夏期=120 冬期=80".
            int winterVol = RoomDc.GetSashDraftVolume(RoomDc.RoomID, SeasonType.Winter);
            // 必要風量文字列
            roomDc.DraftLoadSashAirVolume = string.Format("夏期={0} 冬期={1}", summerVol, winterVol);
        }

        /// <summary>
        /// セル編集終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void C1grdStructure_CellEditEnded(object sender, CellEditEventArgs e)
        {
            // Only edits raised by a FlexGrid are handled.
            C1FlexGrid flexGrid = sender as C1FlexGrid;
            if (flexGrid == null) { return; }
            // 記号列以外は処理しない
            if (flexGrid.Selection.Column != (int)ColItem.記号){ return; }
            // ソート
            if (RoomListDc.StructureSortKind == StructureSortType.記号順){ return; }
            // 選択位置
            int row = flexGrid.Selection.Row;
            // 対象となる項目
            StructureDc product = flexGrid.Rows[row].DataItem as StructureDc;

            // データ更新 記号変更時
            setItemsSource(flexGrid, product, row);
        }
        #region グリッド
        /// <summary>
        /// ヘッダ作成
        /// </summary>
        private void makeHeader()
        {
            // Header captions are written by position, so their order must match ColItem.
            C1FlexGrid grid = c1grdStructure;
            {
                // All captions go into the single column header row.
                GridPanel gridHeader = grid.ColumnHeaders;
                // 行位置
                int rowIndex = 0;
                // 列位置
                int colIndex = 0;

                // 列名
                // 見た目の高さを3行分にする
                gridHeader.Rows[rowIndex].Height = gridHeader.Rows[rowIndex].ActualHeight * 3;
                // Each character of the first caption is on its own line, giving a narrow vertical
                // header for the checkbox column.
                gridHeader[rowIndex, colIndex++] = "計" + Environment.NewLine + "算" + Environment.NewLine + "対" + Environment.NewLine + "象";
                gridHeader[rowIndex, colIndex++] = "方位";
                gridHeader[rowIndex, colIndex++] = "記号";
                gridHeader[rowIndex, colIndex++] = "幅" + Environment.NewLine + "[m]";
                gridHeader[rowIndex, colIndex++] = "高さ" + Environment.NewLine + "(奥行)" + Environment.NewLine + "[m]";
                gridHeader[rowIndex, colIndex++] = "面積" + Environment.NewLine + "[m²]";
                gridHeader[rowIndex, colIndex++] = "差し引く" + Environment.NewLine + "窓面積" + Environment.NewLine + "[m²]";
                gridHeader[rowIndex, colIndex++] = "合計" + Environment.NewLine + "[m²]";
                gridHeader[rowIndex, colIndex++] = "ひさし記号";
                gridHeader[rowIndex, colIndex++] = "非空調隣室";
                gridHeader[rowIndex, colIndex++] = "地中深さ";
                gridHeader[rowIndex, colIndex++] = "備考";

                // 行見出しの列の幅
                GridPanel rowHeader = grid.RowHeaders;
                // The row header is reset to a single 30-pixel centered column, used for the row
                // numbers enabled below.
                rowHeader.Columns.Clear();
                rowHeader.Columns.Add(new Column());
                rowHeader.Columns[0].Width = new GridLength(30);
                rowHeader.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }

            // The settings are gathered by an object initializer and take effect when Initialize
            // runs on the grid.
            new C1FlexGridEx(grid)
            {
                IsDispRowNumber = true,
                IsMultiRowSelect = true,  // 複数行選択フラグ
                // 区分の制御
                KeyCols =
                {
                    {(int)ColItem.方位, "Direction"},
                    {(int)ColItem.記号, "StructureType" },
                },
                // 各セルの編集可否(trueで編集不可)
                IsReadOnlyCell = (int row, int col) =>
                {
                    // The rule reads the row's bound item, so it depends on every grid row being
                    // bound to a StructureDc.
                    StructureDc dataItem = (grid.Rows[row]).DataItem as StructureDc;

                    // 記号が空欄の場合は方位列以外編集不可
                    if ((dataItem.StructureName ?? "") == "")
                    {
                        // A row without a symbol only allows its direction to be edited.
                        if (col == (int)ColItem.方位)
                        {
                            return false;
                        }
                        return true;
                    }
                    
                    // The remaining rules depend on the part type. For example, a window facing
                    // North has 差し引く窓面積 and ひさし記号 read-only, while a Floor has only 非空調隣室 editable
                    // among these five columns.
                    switch ((ColItem)col)
                    {
                        // 窓面積入力
                        case ColItem.差し引く窓面積:
                            // 窓の場合は編集不可
                            if (dataItem.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.Window) { return true; }
                            // Every other part type can enter a window area to subtract.
                            return false;
                        // 合計
                        case ColItem.合計:
                            // The total is never edited directly.
                            return true;
                        // ひさし記号  窓の場合のみ
                        case ColItem.ひさし記号:
                            // An eaves symbol applies only to windows, and only to windows not
                            // facing North or Horizontal.
                            if (dataItem.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.Window)
                            {
                                // 北・水平の窓は編集不可
                                if (dataItem.Direction == Belnedex.CommonEntity.Building.DirectionTypes.North
                                    || dataItem.Direction == Belnedex.CommonEntity.Building.DirectionTypes.Horizontal)
                                {
                                    return true;
                                }
                                return false;
                            }
                            else
                            {
                                // 窓以外は編集不可
                                return true;
                            }
                        // 非空調隣室 床と天井のみ編集可
                        case ColItem.非空調隣室:
                            // Only floors and ceilings can name a non-air-conditioned neighbouring
                            // room.
                            if (dataItem.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.Floor
                                || dataItem.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.Ceiling)
                            {
                                return false;
                            }
                            return true;

                        // 地中深さ 地中壁と地中床のみ編集可
                        case ColItem.地中深さ:
                            // Only underground walls and underground floors take a depth.
                            if (dataItem.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.UndergroundWall
                                || dataItem.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.UndergroundFloor)
                            {
                                return false;
                            }
                            return true;

                        // 上記以外は編集可
                        default:
                            // 対象, 方位, 記号, 幅, 高さ, 面積 and 備考 fall through to here and stay editable
                            // whenever the symbol is set.
                            return false;
                    }
                },
                // 検索セル
                SearchCols =
                {
                    {(int)ColItem.方位, SearchDirection},
                    {(int)ColItem.記号, SearchStructure},
                    {(int)ColItem.差し引く窓面積, InputGlassArea},
                    {(int)ColItem.ひさし記号, SearchWindowRoof },
                },
                // エンターキーで検索しない列
                EnterNoSearchCols = { (int)ColItem.差し引く窓面積 },
            }.Initialize();
        }

        /// <summary>
        /// 方位検索
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="viewPoint"></param>
        private void SearchDirection(int row, int col, Point viewPoint)
        {
            // 再利用
            C1FlexGrid grid = c1grdStructure;

            // 方位
            object direction = grid[row, (int)ColItem.方位];
            // With an empty cell the window opens with the enum value 0. Otherwise the cell text
            // is parsed into the enum, ignoring case.
            Belnedex.CommonEntity.Building.DirectionTypes id = 0;
            if (direction != null && direction.ToString().Length > 0)
            {
                id = (Belnedex.CommonEntity.Building.DirectionTypes)
                    Enum.Parse(typeof(Belnedex.CommonEntity.Building.DirectionTypes), direction.ToString(), true);
            }

            // 方位検索ウィンドウ
            SearchDirectionWindow w = new SearchDirectionWindow(id);
            // Manual placement lets the computed point below decide where the window appears.
            w.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            // 位置を調整
            viewPoint = PresentationUtility.GetWindowPoint(grid.Rows[row].ActualHeight, w, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), w, viewPoint);
            // Show does not wait for the window to close, so the result is handled in the Closing
            // handler attached next.
            w.Show();

            // 検索ウィンドウ終了時の処理
            w.Closing += (object o, CancelEventArgs e) =>
            {
                // 方位検索ウィンドウ
                var searchWin = o as SearchDirectionWindow;
                // Nothing is written unless the user made a selection. Choosing UnKnown clears the
                // cell to null, and the selection then moves on to 記号.
                if (searchWin != null && searchWin.IsSelected)
                {
                    // 方位
                    grid[row, (int)ColItem.方位] =
                        w.SelectedID == Belnedex.CommonEntity.Building.DirectionTypes.UnKnown ? null : w.SelectedID;
                    WM.IsViewPageDataContextChanged = true;
                    // 記号へ
                    grid.Select(row, (int)ColItem.記号);
                    grid.Invalidate();
                }
            };
        }

        /// <summary>
        /// 構造体の記号検索
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="viewPoint"></param>
        private void SearchStructure(int row, int col, Point viewPoint)
        {
            // 再利用
            C1FlexGrid grid = c1grdStructure;

            // 構造体
            object structureName = grid[row, (int)ColItem.記号];
            // An empty cell is searched as an empty string.
            if (structureName == null) { structureName = ""; }

            // 構造体検索ウィンドウ
            SearchStructureWindow w = new SearchStructureWindow(structureName.ToString());
            w.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            // 位置を調整
            viewPoint = PresentationUtility.GetWindowPoint(grid.Rows[row].ActualHeight, w, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), w, viewPoint);
            w.Show();

            // 検索ウィンドウ終了時の処理
            w.Closing += (object o, CancelEventArgs e) =>
            {
                // 構造体検索ウィンドウ
                var searchWin = o as SearchStructureWindow;
                // Without a selection, closing the window leaves the row unchanged.
                if (searchWin != null && searchWin.IsSelected)
                {
                    // ソート
                    if (RoomListDc.StructureSortKind != StructureSortType.記号順)
                    {
                        // When sorting is not by symbol, the name is set on the data item itself
                        // so that setItemsSource can move the row. Under 記号順 the value goes
                        // through the grid cell instead.
                        StructureDc item = grid.Rows[row].DataItem as StructureDc;
                        item.StructureName = w.SelectedName;
                        // データ更新 記号検索時
                        setItemsSource(grid, item, row);
                    }
                    else
                    {
                        grid[row, (int)ColItem.記号] = w.SelectedName;
                    }
                    WM.IsViewPageDataContextChanged = true;

                    // 幅へ
                    grid.Select(row, (int)ColItem.幅);
                    // The selection moves on to 幅 and the grid is redrawn so the new symbol shows.
                    grid.Invalidate();
                }
            };
        }

        /// <summary>
        /// ソート変更
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="product"></param>
        /// <param name="row"></param>
        private void setItemsSource(C1FlexGrid grid, StructureDc product, int row)
        {
            // 空は無視する
            if (string.IsNullOrEmpty(product.StructureName))
            { return; }

            // ソート番号が行位置と異なるとき
            if (product.SortIndex != row)
            { setSortIndex(row); }

            // The move happens in the grid's source list. Before it, a SortIndex that differs from
            // the row is rewritten by setSortIndex.
            IList<StructureDc> items = grid.ItemsSource as IList<StructureDc>;

            // 対象の位置
            int index = items.IndexOf(product);
            int targetIndex = -1;
            // The target is the last other row with a symbol; when there is none, targetIndex
            // stays -1.
            var targetProduct = items.LastOrDefault(x => x != product
                && !string.IsNullOrEmpty(x.StructureName));
            if (targetProduct != null)
            {
                targetIndex = items.IndexOf(targetProduct);
            }

            // The row is moved only when it sits below the target. For rows [A, B, empty, P] with
            // P just named, the target B is at 1 and P at 3, so P is removed and inserted at 2,
            // giving [A, B, P, empty]. If P is above the target it stays where it is, and with no
            // target it moves to index 0.
            if (index > targetIndex)
            {
                items.RemoveAt(index);
                items.Insert(targetIndex + 1, product);
            }
        }

        /// <summary>
        /// ソートサイン指定
        /// </summary>
        /// <param name="row"></param>
        private void setSortIndex(int row)
        {
            // The row gets its own index as SortIndex, then the walk goes back through the blank
            // rows directly above it, giving each its own index. It stops at the first row with a
            // symbol.
            C1FlexGrid grid = c1grdStructure;

            StructureDc item = grid.Rows[row].DataItem as StructureDc;
            item.SortIndex = (row); // 要素番号入力

            for (int i = row - 1; i > -1; i--)
            {
                item = grid.Rows[i].DataItem as StructureDc;

                if (!string.IsNullOrEmpty(item.StructureName)) { break; } // 空っぽじゃないなら終了

                // For row 5 with rows 3 and 4 blank and row 2 named, rows 5, 4 and 3 get SortIndex
                // 5, 4 and 3.
                item.SortIndex = (i);
            }
        }

        /// <summary>
        /// 窓面積入力
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="viewPoint"></param>
        private void InputGlassArea(int row, int col, Point viewPoint)
        {
            C1FlexGrid grid = c1grdStructure;
            // The items must be a List<StructureDc>; otherwise nothing happens.
            List<StructureDc> items = (grid.ItemsSource as List<StructureDc>);
            if (items == null) { return; }

            // 構造体
            var itemStructureType = (grid.Rows[row].DataItem as StructureDc).StructureType;
            // The action depends on the row's part type: walls, roofs and exposed floors get a
            // computed window area; the other types only move the selection.
            switch (itemStructureType)
            {
                // 窓面積を差し引く部材
                case Belnedex.CommonEntity.Building.ComponentTypes.OuterWall:
                case Belnedex.CommonEntity.Building.ComponentTypes.Roof:
                case Belnedex.CommonEntity.Building.ComponentTypes.ExposedFloor:
                    // 方位
                    object direction = grid[row, (int)ColItem.方位];
                    // Without a direction there is nothing to match windows against, so no area is
                    // written.
                    if (direction == null || direction.ToString().Length == 0) { break; }
                    // The sum covers every window row with the same direction and an area value.
                    // Two south windows of 1.5 and 2.0 give 3.5, and windows without an area add
                    // nothing.
                    decimal area = 0;
                    // 同じ方位の窓面積を合計する
                    items.FindAll(item => item.Direction == (Belnedex.CommonEntity.Building.DirectionTypes)
                        Enum.Parse(typeof(Belnedex.CommonEntity.Building.DirectionTypes), direction.ToString(), true) && item.StructureType == Belnedex.CommonEntity.Building.ComponentTypes.Window && item.Area.HasValue).ForEach(gls => area += gls.Area.Value);
                    // The sum is written through the grid cell, overwriting any earlier value.
                    grid[row, (int)ColItem.差し引く窓面積] = area;
                    WM.IsViewPageDataContextChanged = true;
                    // 次の行へ
                    if (row + 1 < Constant.MaxRoomStructureCount)
                    {
                        // The selection moves to the next row's direction only while that row is
                        // below Constant.MaxRoomStructureCount.
                        grid.Select(row + 1, (int)ColItem.方位);
                    }
                    break;

                // 床
                // 天井
                case Belnedex.CommonEntity.Building.ComponentTypes.Floor:
                case Belnedex.CommonEntity.Building.ComponentTypes.Ceiling:
                    // Floors and ceilings go straight to 非空調隣室, the field they use next.
                    grid.Select(row, (int)ColItem.非空調隣室);
                    break;

                // 地中壁
                // 地中床
                case Belnedex.CommonEntity.Building.ComponentTypes.UndergroundWall:
                case Belnedex.CommonEntity.Building.ComponentTypes.UndergroundFloor:
                    // Underground parts go straight to 地中深さ, the field they use next.
                    grid.Select(row, (int)ColItem.地中深さ);
                    break;
                default: break;
            }
            // The grid is redrawn so the new area or selection shows.
            grid.Invalidate();
        }

        /// <summary>
        /// 窓上ひさし設定検索
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="viewPoint"></param>
        private void SearchWindowRoof(int row, int col, Point viewPoint)
        {
            // 再利用
            C1FlexGrid grid = c1grdStructure;

            // ひさし記号
            object structureName = grid[row, (int)ColItem.ひさし記号];
            // An empty cell is searched as an empty string.
            if (structureName == null) { structureName = ""; }

            // ひさし検索ウィンドウ
            SearchWindowRoofWindow w = new SearchWindowRoofWindow(structureName.ToString());
            w.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            // 位置を調整
            viewPoint = PresentationUtility.GetWindowPoint(grid.Rows[row].ActualHeight, w, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), w, viewPoint);
            w.Show();

            // 検索ウィンドウ終了時の処理
            w.Closing += (object o, CancelEventArgs e) =>
            {
                // ひさし検索ウィンドウ
                var searchWin = o as SearchWindowRoofWindow;
                if (searchWin != null && searchWin.IsSelected)
                {
                    // Choosing "(なし)" clears the eaves symbol to null; any other choice is stored
                    // as its name.
                    grid[row, (int)ColItem.ひさし記号] = w.SelectedName == "(なし)" ? null : w.SelectedName;
                    WM.IsViewPageDataContextChanged = true;

                    // 次の行へ
                    if (row + 1 < Constant.MaxRoomStructureCount)
                    {
                        // As in InputGlassArea, the selection moves to the next row's direction
                        // only while that row is within Constant.MaxRoomStructureCount.
                        grid.Select(row + 1, (int)ColItem.方位);
                    }
                    grid.Invalidate();
                }
            };
        }

        #endregion グリッド
    }
}

/*
 * Edits the document's glass configurations in a C1FlexGrid with a two-row header and writes them
 * back. SetDataContext copies the document glasses whose IDs are integers below 1000 into
 * AddGlassDc rows, pads the list with blank rows and binds it as the grid's ItemsSource. The
 * paste, row-paste and row-delete commands then change that list and the grid's Rows in step, so
 * the row count stays the same. setRowNumber reassigns IDs when a name is edited or a row is
 * removed. OK replaces the editable document glasses and fills ChangeGlassID, the save button
 * copies the same rows into user data, and Closing asks before changes are discarded.
 */
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Model.Entity;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    /// <summary>
    /// AddGlassWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AddGlassWindow : Window, IContent
    {
        #region Properietes
        /// <summary>
        /// BM supplies the DocData, MasterData, UserData and PageData that this window reads and
        /// writes, and WM gets the page-changed flag after a paste.
        /// </summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();
        /// <summary>
        /// Set when a deleted row had a LastID, meaning it came from the document. It is cleared by
        /// SetDataContext and OK, and Closing reads it together with each row's IsChanged flag.
        /// </summary>
        private bool isChanged = false;

        /// <summary>
        /// 列項目
        /// </summary>
        private enum colItem
        {
            /// <summary>
            /// Each value is a grid column index, so the order must match the header texts in
            /// initGrid. The delete check also relies on ガラス種類 being the first column and 備考 the
            /// last.
            /// </summary>
            ガラス種類 = 0,
            ガラス区分,
            SCブラインドなし,
            SC明色ブラインド,
            SC中間色ブラインド,
            Kガラス,
            Kガラスブラインド,
            備考,
        }

        /// <summary>
        /// ロガー
        /// </summary>
        private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ガラス構成追加画面データ
        /// </summary>
        private List<AddGlassDc> addGlassItemSource { get; set; } = new List<AddGlassDc>();

        /// <summary>
        /// 変更したガラス構成ID
        /// </summary>
        public Dictionary<string, string> ChangeGlassID { get; set; } = new Dictionary<string, string>();

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public AddGlassWindow()
        {
            logger.Info(LogUtility.GetStartLog());

            // InitializeComponent must run first, because Init and SetDataContext use
            // c1grdAddGlass, which it creates.
            InitializeComponent();

            Init();
            SetDataContext(BM);

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            PresentationUtility.SetC1FlexGridStyle(Resources);
            // Builds the headers and the read-only rules before SetDataContext binds any data.
            initGrid();

            #region Eventハンドラ設定

            // Removing the handler before adding it keeps Loaded from being attached twice if the
            // public Init runs again.
            Loaded -= AddGlassWindow_Loaded;
            Loaded += AddGlassWindow_Loaded;

            // SourceUpdated renumbers after a name edit. Rows.CollectionChanged clears the IDs of
            // inserted rows and renumbers after removals.
            c1grdAddGlass.SourceUpdated += c1grdAddGlass_SourceUpdated;
            c1grdAddGlass.Rows.CollectionChanged += c1grdAddGlass_Rows_CollectionChanged;

            btnSaveUserData.Click += btnSaveUserData_Click;
            btnOK.Click += btnOK_Click;
            Closing += AddGlassWindow_Closing;

            #endregion

            #region コマンド登録処理

            // コマンドをBindingを設定
            List<CommandBinding> commandBindingList = new List<CommandBinding>();

            // 貼り付けに対応
            commandBindingList.Add(new CommandBinding(ApplicationCommands.Paste, pasteCommandExecuted, pasteCommandCanExecute));

            // 行の貼り付けに対応
            commandBindingList.Add(new CommandBinding(BrarerexCommand.RowPaste, rowPasteCommandExecuted, rowPasteCommandCanExecute));

            // 行削除に対応
            commandBindingList.Add(new CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));

            // コマンドBindingを設定
            PresentationUtility.SetCommand(c1grdAddGlass, commandBindingList);

            #endregion

            #region 外観復元処理

            // The same keys are used by SaveToAppearanceInfo in AddGlassWindow_Closing, so the two
            // places must stay matched.
            PresentationUtility.RestoreFromAppearanceInfo(this, "");                            // フォーム・ウインドウ
            PresentationUtility.RestoreFromAppearanceInfo(c1grdAddGlass, "AddGlass" + c1grdAddGlass.Name);     // FlexGrid

            #endregion


            logger.Info(LogUtility.GetEndLog());
        }

        private void initGrid()
        {
            // 先頭列を固定
            c1grdAddGlass.Columns.Frozen = 1;

            // Both header panels are cleared first so the rows and columns added below are the
            // only ones present.
            GridPanel columnPnl = c1grdAddGlass.ColumnHeaders;

            columnPnl.Rows.Clear();
            columnPnl.Rows.DefaultSize = c1grdAddGlass.MaxRowHeight;

            GridPanel rowPnl = c1grdAddGlass.RowHeaders;
            rowPnl.Columns.Clear();

            // 1行目のヘッダ 
            columnPnl.Rows.Add(new Row());
            // Doubles the default height so the two-line texts built with NewLine fit.
            columnPnl.Rows[0].Height = columnPnl.Rows[0].ActualHeight * 2; //ヘッダーの高さ調整(2行)

            // The shared SC and K texts in this row, and the repeated texts for ガラス種類, ガラス区分 and
            // 備考 in the next row, let equal neighbouring header cells merge into one.
            columnPnl[0, (int)colItem.ガラス種類] = "ガラス種類";
            columnPnl[0, (int)colItem.ガラス区分] = "ガラス区分";
            columnPnl[0, (int)colItem.SCブラインドなし] = "遮へい係数SC";
            columnPnl[0, (int)colItem.SC明色ブラインド] = "遮へい係数SC";
            columnPnl[0, (int)colItem.SC中間色ブラインド] = "遮へい係数SC";
            columnPnl[0, (int)colItem.Kガラス] = "熱通過率K" + System.Environment.NewLine + "[W/(m²・K)]";
            columnPnl[0, (int)colItem.Kガラスブラインド] = "熱通過率K" + System.Environment.NewLine + "[W/(m²・K)]";
            columnPnl[0, (int)colItem.備考] = "備考";

            // 2行目のヘッダ 
            columnPnl.Rows.Add(new Row());
            columnPnl.Rows[1].Height = columnPnl.Rows[1].ActualHeight * 2; //ヘッダーの高さ調整(2行)

            columnPnl[1, (int)colItem.ガラス種類] = "ガラス種類";
            columnPnl[1, (int)colItem.ガラス区分] = "ガラス区分";
            columnPnl[1, (int)colItem.SCブラインドなし] = "ブラインド" + System.Environment.NewLine + "なし";
            columnPnl[1, (int)colItem.SC明色ブラインド] = "明色" + System.Environment.NewLine + "ブラインド";
            columnPnl[1, (int)colItem.SC中間色ブラインド] = "中間色" + System.Environment.NewLine + "ブラインド";
            columnPnl[1, (int)colItem.Kガラス] = "ガラス";
            columnPnl[1, (int)colItem.Kガラスブラインド] = "ガラス＋" + System.Environment.NewLine + "ブラインド";
            columnPnl[1, (int)colItem.備考] = "備考";

            // 列
            rowPnl.Columns.Add(new Column());
            // The row header column shows DispID, bound through RowHeaderBinding below and
            // rewritten by setRowNumber.
            rowPnl.Columns[0].AllowMerging = false;             // 行ヘッダーの列は結合しない
            rowPnl.Columns[0].Width = new GridLength(28);       // カラムの行ヘッダーの幅を調整
            rowPnl.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            // ヘッダー２行のセルを結合
            c1grdAddGlass.TopLeftCells.Rows[0].AllowMerging = true; // １行目ヘッダセル結合
            // The same text in both rows of the corner cell merges it into one two-row cell.
            c1grdAddGlass.TopLeftCells.Rows[1].AllowMerging = true; // ２行目ヘッダセル結合

            // ヘッダに同じ値を入れるとセルを結合する
            c1grdAddGlass.TopLeftCells[0, 0] = "番" + System.Environment.NewLine + "号";
            c1grdAddGlass.TopLeftCells[1, 0] = "番" + System.Environment.NewLine + "号";

            // Column 0 is registered as the key column bound to Name. The paste check counts key
            // columns as pasteable even when IsReadOnlyCell reports them read-only.
            new C1FlexGridEx(c1grdAddGlass)
            {
                RowHeaderBinding = { "DispID" },
                KeyCols = { { (int)colItem.ガラス種類, "Name" } },
                IsReadOnlyRow = (row, col) =>
                {
                    // Rows whose data item is marked IsReadOnly are locked, and
                    // rowDeleteCommandExecuted skips them.
                    if (c1grdAddGlass.Rows[row].DataItem is AddGlassDc rowData)
                    {
                        if (rowData.IsReadOnly)
                        {
                            return true;
                        }
                    }
                    return false;
                },
                IsReadOnlyCell = (row, col) =>
                {
                    // Every cell of a row with an empty Name is reported read-only.
                    if (string.IsNullOrEmpty((c1grdAddGlass.Rows[row].DataItem as AddGlassDc).Name))
                    {
                        return true;
                    }
                    return false;
                },
            }.Initialize();

        }

        #region Method

        /// <summary>
        /// Rebuilds the row list from binder and rebinds it, discarding any edits in the grid.
        /// </summary>
        public void SetDataContext(BindManager binder)
        {
            logger.Info(LogUtility.GetStartLog());

            addGlassItemSource = new List<AddGlassDc>();

            // マスタデータからの複製のみ
            Func<Glass, bool> pred = x => int.TryParse(x.ID, out int result) && result < 1000;
            List<Glass> list = new List<Glass>();
            binder.DocData.Glasses.ForEach(x =>
            {
                if (pred(x))
                {
                    list.Add(x);
                }
            });
            // Copies the matching glasses into AddGlassDc rows, so edits in the grid do not touch
            // DocData until OK is pressed.
            addGlassItemSource = ReflectionUtility.CopyInstance<List<AddGlassDc>>(list, true);
            for (int index=0; index < addGlassItemSource.Count; ++index)
            {
                addGlassItemSource[index].IsChanged = false;
                // LastID remembers the ID a row had in the document. Delete uses it to check
                // whether a window uses the glass, and OK uses it as the key in ChangeGlassID.
                addGlassItemSource[index].LastID = addGlassItemSource[index].ID;
            }

            // 初回表示用として、番号なしの行をマスタデータの数+100行まで追加する
            int endRow = binder.MasterData.Glasses.Count + 100;
            // Pads up to MasterData.Glasses.Count + 100 rows. For example, with 15 master glasses
            // and 20 copied rows, 95 blank rows are added for 115 in total. If the copies already
            // reach that count, nothing is added.
            for (int row = addGlassItemSource.Count; row < endRow; ++row)
            {
                addGlassItemSource.Add(new AddGlassDc());
            }

            isChanged = false;
            c1grdAddGlass.ItemsSource = addGlassItemSource;

            logger.Info(LogUtility.GetEndLog());
        }
        #endregion

        #region 貼り付けのイベント

        /// <summary>
        /// 貼り付け可否チェック
        /// </summary>
        /// <param name="target">対象</param>
        /// <param name="e">イベント引数</param>
        private void pasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // canExec becomes true once any cell in the selection can take pasted text.
            bool canExec = false;
            e.CanExecute = false;

            C1FlexGrid c1grd = c1grdAddGlass;

            // セルが選択されていない
            CellRange cellRange = c1grd.Selection;
            if (cellRange.Row < 0 || cellRange.Column < 0)
            {
                return;
            }

            // セルが選択されていない
            if (cellRange.TopRow < 0 || cellRange.BottomRow < 0)
            {
                return;
            }

            // 選択セル範囲の行スパンが参照専用
            if (c1grd.Rows[cellRange.TopRow].IsReadOnly || c1grd.Rows[cellRange.BottomRow].IsReadOnly)
            {
                return;
            }

            /* 貼り付け先セルが入力可能なセルか */
            for (int row = cellRange.TopRow; row <= cellRange.BottomRow; row++)
            {
                if (c1grd.Rows[row].IsReadOnly)
                {
                    continue;
                }
                for (int column = cellRange.LeftColumn; column <= cellRange.RightColumn; column++)
                {
                    // 行が参照専用セル
                    if (c1grd.Rows[row].IsReadOnly)
                    {
                        continue;
                    }

                    // 編集カラムを判定
                    var cellBinding = c1grd.GetCellFactory();
                    if (cellBinding is C1FlexGridCellFactry bindCellFactory)
                    {
                        // A key column counts as pasteable. Any other cell counts only if
                        // IsReadOnlyCell is absent or returns false.
                        if (bindCellFactory.KeyCols.ContainsKey(c1grd.Columns[column].Index))
                        {
                            canExec = true;
                        }
                        if (bindCellFactory.IsReadOnlyCell == null || !bindCellFactory.IsReadOnlyCell.Invoke(row, column))
                        {
                            canExec = true;
                        }
                        continue;
                    }
                }
            }
            // 貼り付け可能セルが存在しないので処理を抜ける
            if (!canExec)
            {
                return;
            }

            // 行選択されている
            if (PresentationUtility.IsRowSelect(c1grd))
            {
                return;
            }

            if (Clipboard.GetDataObject() == null)
            {
                return;
            }
            // While the clipboard still holds the text of a row copy of this item type, plain
            // paste is disabled so the row paste command handles it.
            if (BrarerexCommand.RowCopyJsonList != null && BrarerexCommand.RowCopyJsonList.Count > 0
                && !string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType) && c1grd.ItemType.Name == BrarerexCommand.RowCopyType)
            {
                // 流用設定行のコピー時
                if (!string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText) && Clipboard.GetText() == BrarerexCommand.RowCopyText)
                {
                    return;
                }
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 貼り付け処理
        /// </summary>
        /// <param name="target">対象</param>
        /// <param name="e">イベント引数</param>
        private void pasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // 編集オブジェクトが設定されていない
            C1FlexGrid c1grd = c1grdAddGlass;

            if (c1grd == null)
            {
                return;
            }

            // バガー等への対応として、貼り付けできる文字の長さを制限する。
            string cbStr = Clipboard.GetText();
            // Splits the clipboard text into lines. A trailing newline leaves an empty last
            // element, e.g. "a\tb\r\nc\r\n" gives three elements and the third is skipped below.
            string[] aryStr = cbStr.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            for (int index = 0; index < aryStr.Length; index++)
            {
                if (index == (aryStr.Length - 1) && cbStr.EndsWith(System.Environment.NewLine))
                {
                    // 最終行の存在チェックに引っかかった場合
                    break;
                }

                int col = c1grd.Selection.Column;
                // Each tab-separated field goes through ValidateString with a 255-character limit
                // before it is rejoined.
                string[] strTsvData = aryStr[index].Split(new string[]{"\t"}, StringSplitOptions.None);
                for (int nest = 0; nest < strTsvData.Length; ++nest)
                {
                    if (col > c1grd.Columns.Count - 1)
                    {
                        break;
                    }

                    strTsvData[nest] = PresentationUtility.ValidateString(strTsvData[nest], 255);
                }
                aryStr[index] = string.Join("\t", strTsvData);
            }

            // 貼り付け
            System.Windows.Forms.Clipboard.Clear();
            // Places the limited text on the clipboard, with 20 retries 100 ms apart, so the
            // grid's own Paste reads it. The original text is put back afterwards.
            System.Windows.Forms.Clipboard.SetDataObject(string.Join(System.Environment.NewLine, aryStr), true, 20, 100);
            c1grd.Paste();
            System.Windows.Forms.Clipboard.Clear();
            System.Windows.Forms.Clipboard.SetDataObject(cbStr);

            c1grd.Invalidate();
            // Marks the view page data as changed for the window manager.
            WM.IsViewPageDataContextChanged = true;

            e.Handled = true;
            // Renumbers IDs, since the paste may have filled names into blank rows.
            setRowNumber();

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }
        #endregion

        #region 行の貼り付けのイベント

        /// <summary>
        /// 貼り付け可否チェック
        /// </summary>
        /// <param name="sender">イベント元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void rowPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Row paste is allowed only when a row copy exists for this grid's item type and the
            // clipboard still holds the text recorded with that copy.
            e.CanExecute = false;

            C1FlexGrid c1grd = c1grdAddGlass;
            CellRange cellRange = c1grd.Selection;
            if (cellRange.Row < 0 || cellRange.Column < 0)
            {
                return;
            }

            // 行複写対象の行が存在しない
            if (BrarerexCommand.RowCopyJsonList == null || BrarerexCommand.RowCopyJsonList.Count <= 0)
            {
                return;
            }

            // 貼り付け先のデータが行複写対象のデータ種類と異なる
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType) || !c1grd.ItemType.Name.Equals(BrarerexCommand.RowCopyType))
            {
                return;
            }

            // クリップボードが変わっている
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText) || !Clipboard.GetText().Equals(BrarerexCommand.RowCopyText))
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 貼り付け処理
        /// </summary>
        /// <param name="target">対象</param>
        /// <param name="e">イベント引数</param>
        private void rowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            C1FlexGrid c1grd = c1grdAddGlass;
            CellRange cellRange = c1grd.Selection;
            // Inserting at a locked row is refused, so new rows cannot be inserted among the
            // supplied data.
            if (cellRange.IsValid && c1grd.Rows[cellRange.TopRow].IsReadOnly)
            {
                MessageBox.Show("初期供給データの間には、挿入できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Pastes at least as many rows as were copied or selected, capped at the rows left
            // below the top row. For example, 3 copied and 5 selected from row 113 of 115 gives
            // min(5, 2) = 2.
            int rowCount = Math.Max(BrarerexCommand.RowCopyJsonList.Count, cellRange.RowSpan);
            rowCount = Math.Min(rowCount, c1grd.Rows.Count - cellRange.TopRow);

            // 挿入行分のチェックを実施する
            if (!PresentationUtility.CheckDataRowShift(c1grd, rowCount, 0))
            {
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;

            JavaScriptSerializer serizer = new JavaScriptSerializer();
            int indexOfJsonRowData = 0;
            // Copied rows are reused in a cycle. With 3 copies and 5 target rows, the JSON indexes
            // used are 0, 1, 2, 0, 1.
            for (int index = cellRange.TopRow; index < cellRange.TopRow + rowCount; ++index)
            {
                // 複写行を使い切った場合は先頭の値から貼付けを再開
                if (BrarerexCommand.RowCopyJsonList.Count - 1 < indexOfJsonRowData)
                {
                    indexOfJsonRowData = 0;
                }

                AddGlassDc glassData = serizer.Deserialize<AddGlassDc>(BrarerexCommand.RowCopyJsonList[indexOfJsonRowData++]);
                // 貼り付けたものが値ありの場合
                if (!string.IsNullOrEmpty(glassData.Name))
                {
                    // A named pasted row counts as a new, editable, changed row with no document
                    // origin, so OK will not map it in ChangeGlassID.
                    glassData.IsChanged = true;
                    glassData.LastID = null;
                    glassData.IsReadOnly = false;
                }

                // 行挿入
                ((IList)c1grd.ItemsSource).Insert(index, glassData);
                // This insert raises the Add notification, whose handler clears the row's ID.
                c1grd.Rows.Insert(index, new BoundRow(glassData));

                // 最終行削除
                ((IList)c1grd.ItemsSource).RemoveAt(((IList)c1grd.ItemsSource).Count - 1);
                // Dropping the last row keeps the row count fixed. The removal raises the Remove
                // notification, whose handler renumbers the IDs.
                c1grd.Rows.RemoveAt(c1grd.Rows.Count - 1);
            }
            // Selects the pasted rows across all columns.
            c1grd.Selection = new CellRange(cellRange.TopRow, 0, cellRange.TopRow + rowCount - 1, c1grd.Columns.Count - 1);
            Mouse.OverrideCursor = null;
            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }
        #endregion

        #region 削除処理
        /// <summary>
        /// 削除可否チェック
        /// </summary>
        /// <param name="target">対象</param>
        /// <param name="e">イベント引数</param>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {

            e.CanExecute = false;
            C1FlexGrid c1grd = c1grdAddGlass;
            CellRange cellRange = c1grd.Selection;

            // Deleting needs a writable grid, a selection with non-locked first and last rows, and
            // columns from ガラス種類 through 備考, i.e. whole rows.
            if (c1grd.IsReadOnly || cellRange.Row < 0)
            {
                return;
            }

            if (c1grd.Rows[cellRange.TopRow].IsReadOnly || c1grd.Rows[cellRange.BottomRow].IsReadOnly)
            {
                return;
            }

            if (cellRange.LeftColumn != (int)colItem.ガラス種類 || cellRange.RightColumn != (int)colItem.備考)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        /// <param name="target">対象</param>
        /// <param name="e">イベント引数</param>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            C1FlexGrid c1grd = c1grdAddGlass;
            CellRange cellRange = c1grd.Selection;

            if (c1grd.Rows.Count <= 0)
            {
                return;
            }

            // A first pass checks all rows before any are deleted. If one original glass is used
            // by a window glass entry, nothing is deleted.
            for (int row = cellRange.TopRow; row <= cellRange.BottomRow; row++)
            {
                AddGlassDc data = (c1grd.Rows[row].DataItem as AddGlassDc);

                // ガラスが使われている窓があったら、アラートとして処理を終了
                if (!string.IsNullOrWhiteSpace(data.LastID) && BM.PageData.GlassStructure.Glass.NameListItemSource.Exists(x => x.GlassID == data.LastID.ToString()))
                {
                    MessageBox.Show("窓ガラスで使用していますので、削除できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }

            if (MessageBox.Show($"選択した行を削除します。" , Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            // Deletes from the bottom up, so removals do not shift the indexes of rows not yet
            // visited.
            for (int row = cellRange.BottomRow; row >= cellRange.TopRow ; row--)
            {
                if (c1grd.Rows[row].IsReadOnly)
                {
                    continue;
                }

                // 削除フラグ確認
                if (!string.IsNullOrWhiteSpace((c1grd.Rows[row].DataItem as AddGlassDc).LastID))
                {
                    isChanged = true;
                }

                // 行の削除
                ((IList)c1grd.ItemsSource).RemoveAt(row);
                // The Rows removal raises the Remove notification, which renumbers the IDs.
                c1grd.Rows.RemoveAt(row);

                // 最終行の追加
                var newItem = Activator.CreateInstance(c1grd.ItemType);
                ((IList)c1grd.ItemsSource).Add(newItem);
                // A blank item of the grid's item type is appended for each deleted row, so the
                // row count stays the same.
                c1grd.Rows.Add(new BoundRow(newItem));
            }
            e.Handled = true;

            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }
        #endregion

        #region イベントハンドラ

        private void AddGlassWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // With the padding from SetDataContext, Rows.Count - 100 equals
            // MasterData.Glasses.Count. For example, 115 rows select row 15.
            c1grdAddGlass.Select(c1grdAddGlass.Rows.Count - 100, 0, true);
            c1grdAddGlass.Focus();
        }

        /// <summary>
        /// ユーザーデータ保存
        /// </summary>
        /// <param name="sender">イベント元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void btnSaveUserData_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("追加した行をユーザーデータに登録します。" + System.Environment.NewLine + "新規物件で使用可能になります。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }

            logger.Info(LogUtility.GetStartLog());
            // Replaces the user glass list with copies of the editable rows that have an ID.
            // Locked rows and unnumbered blank rows are left out.
            BM.UserData.Glasses = new List<Glass>();
            foreach (AddGlassDc row in addGlassItemSource.Where(x => !x.IsReadOnly && !string.IsNullOrWhiteSpace(x.ID)))
            {
                BM.UserData.Glasses.Add(ReflectionUtility.CopyInstance<Glass>(row));
            }

            BM.SaveUserData();
            logger.Info(LogUtility.GetEndLog());

            MessageBox.Show("登録が完了しました。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// OKボタン押下時イベント
        /// </summary>
        /// <param name="sender">イベント元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // ChangeGlassID is rebuilt on each OK, so it holds only the mappings from this
            // confirmation.
            ChangeGlassID = new Dictionary<string, string>();
            // Removes every editable glass from the document and keeps the locked ones. The
            // editable rows with an ID are then added back.
            BM.DocData.Glasses.RemoveAll(x => !x.IsReadOnly);
            foreach (var row in addGlassItemSource.Where(x => !x.IsReadOnly && ! string.IsNullOrWhiteSpace(x.ID)))
            {
                BM.DocData.Glasses.Add(ReflectionUtility.CopyInstance<Glass>(row));
                if(!string.IsNullOrWhiteSpace(row.LastID))
                {
                    // Maps the old ID to the current one when the row changed or was renumbered.
                    // For example, a row with LastID "101" that now has ID "102" gives
                    // ChangeGlassID["101"] = "102".
                    if (row.IsChanged || row.LastID != row.ID)
                    {
                        ChangeGlassID[row.LastID] = row.ID;
                    }
                }
                row.IsChanged = false;
            }

            // The flags are cleared before DialogResult closes the window, so Closing does not ask
            // again.
            isChanged = false;
            DialogResult = true;
        }

        /// <summary>
        /// クローズ
        /// </summary>
        /// <param name="sender">イベント元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void AddGlassWindow_Closing(object sender, CancelEventArgs e)
        {
            // 保存確認
            if (isChanged || addGlassItemSource.Exists(x => x.IsChanged))
            {
                // Answering No cancels the close and skips saving the window and grid appearance.
                if (MessageBox.Show("データを変更していますが、破棄してよろしいですか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            PresentationUtility.SaveToAppearanceInfo(this, "");                            // フォーム・ウインドウ
            PresentationUtility.SaveToAppearanceInfo(c1grdAddGlass, "AddGlass" + c1grdAddGlass.Name);     // FlexGrid
        }

        private void c1grdAddGlass_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first added row is examined. A row that arrives with an ID loses it and
                // becomes editable, and setRowNumber gives it a new one once it has a name.
                AddGlassDc dgItem = ((BoundRow)e.NewItems[0]).DataItem as AddGlassDc;
                if (dgItem == null)
                {
                    return;
                }

                // 挿入行は着工番号を入れない
                if (!string.IsNullOrWhiteSpace(dgItem.ID))
                {
                    dgItem.ID = null;
                    dgItem.IsReadOnly = false;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                setRowNumber();
            }
        }

        /// <summary>
        /// 着工番号の数値制約
        /// </summary>
        /// <param name="sender">イベント元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void c1grdAddGlass_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            C1FlexGrid c1grd = sender as C1FlexGrid;
            if (c1grd == null)
            {
                return;
            }
            // Renumbering runs only after an edit in the ガラス種類 column, which is bound to Name.
            if (c1grd.EditorRange.Column != (int)colItem.ガラス種類)
            {
                return;
            }
            setRowNumber();
        }

        #endregion

        /// <summary>
        /// 行番号の再振り
        /// </summary>
        private void setRowNumber()
        {
            C1FlexGrid c1grd = c1grdAddGlass;

            // Row IDs of 100 or less are kept as they are, and the renumbering starts here.
            int newID = 100;
            // FindAll runs to completion before ForEach, so the threshold stays 100 while it
            // selects rows. Named rows whose ID is blank or above 100 are renumbered from 101 in
            // list order, and IDs of 100 or less are kept. For example, named rows with IDs "3",
            // "150" and "" end up as 3, 101 and 102. Unnamed rows with an ID above 100 lose it,
            // and unnamed rows are never given an ID.
            addGlassItemSource.FindAll(x => !string.IsNullOrWhiteSpace(x.ID) && int.Parse(x.ID) > newID && string.IsNullOrWhiteSpace(x.Name)).ForEach(x => x.ID = null);
            addGlassItemSource.FindAll(x => (string.IsNullOrWhiteSpace(x.ID) || int.Parse(x.ID) > newID) && !string.IsNullOrWhiteSpace(x.Name)).ForEach(x => x.ID = (++newID).ToString());
            // Copies each row's DispID into its row header cell, so the new IDs show at once.
            for (int row = 0; row < c1grd.Rows.Count; row++)
            {
                c1grd.RowHeaders[row, 0] = (c1grd.Rows[row].DataItem as AddGlassDc).DispID;
            }
        }
    }
}

/*
 * Provides a dialog for editing the document's user-defined glass types in a FlexGrid.
 * SetDataContext copies the document glasses whose numeric ID is below 1000 into AddGlassDc rows
 * and pads them with blank rows. Cell paste, row paste and row delete are bound to the grid as
 * commands, and setRowNumber renumbers named rows from 101 upward after edits. The OK button
 * writes the rows back into DocData and records each old-to-new ID pair in ChangeGlassID. The save
 * button copies the same rows into UserData. Closing asks for confirmation while the isChanged
 * flag or any row's IsChanged is set.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// AddGlassWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AddGlassWindow : Window, IContent
    {
        #region Properties/Variables

        /// <summary>
        /// Set only when a deleted row had a LastID, meaning it already existed in the document.
        /// SetDataContext and the OK button clear it, and Closing reads it together with each row's
        /// IsChanged.
        /// </summary>
        private bool isChanged = false;
        
        //画面遷移、データバインド管理クラス。
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        /// <summary>
        /// Shared binder; this window reads and writes its DocData, MasterData, UserData and
        /// PageData.
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get();
        //使用及ユーザーディフォルト内容.
        private List<AddGlassDc> addGlassItemSource { get; set; } = new List<AddGlassDc>();
        /// <summary>
        /// Rebuilt on each OK press and maps a row's LastID (the ID it was loaded with) to its
        /// current ID, only for loaded rows that were flagged changed or renumbered.
        /// </summary>
        public Dictionary<string, string> ChangeGlassID { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The logger category is the declaring type's name, taken through reflection.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        #endregion

        #region Constructors
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public AddGlassWindow()
        {
            // Must run first, because Init and SetDataContext use c1grdAddGlass and the buttons
            // that the XAML creates.
            InitializeComponent();

            Init();

            // Runs after Init so the grid's columns, headers and handlers are in place before
            // ItemsSource is assigned.
            SetDataContext(BM);
            logger.LogInformation(LogUtility.GetEndLog("[起動]ガラスの登録"));
        }

        #endregion

        #region Methods
        /// <summary>
        /// 現コンテンツの初期化を行います。
        /// </summary>
        public void Init()
        {
            // Grid styles go into the window resources before initGrid builds the headers.
            PresentationUtility.SetC1FlexGridStyle(Resources);
            initGrid();

            var grid = c1grdAddGlass;
            //初期化を行います。
            this.Loaded -= new RoutedEventHandler(AddGlassWindow_Loaded);
            // The removal just before this keeps a repeated Init from attaching the Loaded handler
            // twice.
            this.Loaded += new RoutedEventHandler(AddGlassWindow_Loaded);
#pragma warning disable S2259 // nullをデリファレンスしているのでは？
            // Fires when an edited cell value is written back to its AddGlassDc; the handler
            // renumbers only for the glass type column.
            grid.SourceUpdated += new EventHandler<DataTransferEventArgs>(c1grdAddGlass_SourceUpdated);
#pragma warning restore S2259
            // Rows that are added lose their ID so they get renumbered, and row removals trigger
            // renumbering through setRowNumber.
            grid.Rows.CollectionChanged += new NotifyCollectionChangedEventHandler(c1grdAddGlass_Rows_CollectionChanged);

            btnSaveUserData.Click += new RoutedEventHandler(btnSaveUserData_Click);
            btnOK.Click += new RoutedEventHandler(btnOK_Click);
            Closing += new CancelEventHandler(AddGlassWindow_Closing);

            // Cell paste, row paste and row delete are attached to the grid itself, so they apply
            // only while the grid has focus.
            var cmdList = new List<System.Windows.Input.CommandBinding>();
            cmdList.Add(new System.Windows.Input.CommandBinding(ApplicationCommands.Paste, pasteCommandExecuted, pasteCommandCanExecute));
            cmdList.Add(new System.Windows.Input.CommandBinding(BrarerexCommand.RowPaste, rowPasteCommandExecuted, rowPasteCommandCanExecute));
            cmdList.Add(new System.Windows.Input.CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
            PresentationUtility.SetCommand(grid, cmdList);

            // Window and grid layout are restored under the key "AddGlass" plus the grid name, the
            // same key Closing uses to save them.
            PresentationUtility.RestoreFromAppearanceInfo(this);
            PresentationUtility.RestoreFromAppearanceInfo(c1grdAddGlass, "AddGlass" + c1grdAddGlass.Name);
        }

        /// <summary>
        /// コントロールを初期化します。
        /// </summary>
        private void initGrid()
        {
            var grid = c1grdAddGlass;

            // Keeps the glass type column in view during horizontal scrolling.
            grid.Columns.Frozen = 1;

            var clGridHeaders = grid.ColumnHeaders;
            // Existing header rows and row-header columns are cleared so the two-row header below
            // is built from scratch.
            clGridHeaders.Rows.Clear();
            clGridHeaders.Rows.DefaultSize = grid.MaxRowHeight;
            var rhGridHeaders = grid.RowHeaders;
            rhGridHeaders.Columns.Clear();

            clGridHeaders.Rows.Add(new Row());
            // The height is doubled to fit the two-line captions built with Environment.NewLine.
            clGridHeaders.Rows[0].Height = clGridHeaders.Rows[0].ActualHeight * 2;
            // Row 0 holds group captions. Columns without a group repeat the same text in both
            // rows, and the three SC columns share one caption, so equal neighbouring cells can
            // show as a single spanning header where merging is enabled.
            clGridHeaders[0, (int)colItem.ガラス種類] = "ガラス種類";
            clGridHeaders[0, (int)colItem.ガラス区分] = "ガラス区分";
            clGridHeaders[0, (int)colItem.SCブラインドなし] = "遮へい係数SC";
            clGridHeaders[0, (int)colItem.SC明色ブラインド] = "遮へい係数SC";
            clGridHeaders[0, (int)colItem.SC中間色ブラインド] = "遮へい係数SC";
            clGridHeaders[0, (int)colItem.Kガラス] = $"熱通過率K{Environment.NewLine}[W/(m²・K)]";
            clGridHeaders[0, (int)colItem.Kガラスブラインド] = $"熱通過率K{Environment.NewLine}[W/(m²・K)]";
            clGridHeaders[0, (int)colItem.備考] = "備考";

            clGridHeaders.Rows.Add(new Row());
            clGridHeaders.Rows[1].Height = clGridHeaders.Rows[1].ActualHeight * 2;
            clGridHeaders[1, (int)colItem.ガラス種類] = "ガラス種類";
            clGridHeaders[1, (int)colItem.ガラス区分] = "ガラス区分";
            clGridHeaders[1, (int)colItem.SCブラインドなし] = $"ブラインド{Environment.NewLine}なし";
            clGridHeaders[1, (int)colItem.SC明色ブラインド] = $"明色{Environment.NewLine}ブラインド";
            clGridHeaders[1, (int)colItem.SC中間色ブラインド] = $"中間色{Environment.NewLine}ブラインド";
            clGridHeaders[1, (int)colItem.Kガラス] = "ガラス";
            clGridHeaders[1, (int)colItem.Kガラスブラインド] = $"ガラス＋{Environment.NewLine}ブラインド";
            clGridHeaders[1, (int)colItem.備考] = "備考";

            // One 28-pixel centred row-header column that shows the row number (DispID).
            rhGridHeaders.Columns.Add(new Column() { AllowMerging = false, Width = new GridLength(28), HorizontalAlignment = HorizontalAlignment.Center });

            // Both top-left cells get the same text with merging allowed, so the row-number
            // caption can span both header rows.
            grid.TopLeftCells.Rows[0].AllowMerging = true;
            grid.TopLeftCells.Rows[1].AllowMerging = true;
            grid.TopLeftCells[0, 0] = $"番{Environment.NewLine}号";
            grid.TopLeftCells[1, 0] = $"番{Environment.NewLine}号";

            new C1FlexGridEx(grid)
            {
                // Row headers bind to DispID, and the glass type column is registered as the key
                // column, bound to Name.
                RowHeaderBinding = { "DispID" },
                KeyCols = { { (int)colItem.ガラス種類, "Name" } },
                IsReadOnlyRow = (row, col) =>
                {
                    // A row counts as read-only only when its item is an AddGlassDc flagged
                    // IsReadOnly; rows without such an item stay editable.
                    var row0 = (grid.Rows[row].DataItem as AddGlassDc);
                    return row0 != null && row0.IsReadOnly;
                },
                IsReadOnlyCell = (row, col) =>
                {
                    // Every cell of a row whose Name is empty is read-only, so a row has to be
                    // named first. The paste check treats key columns as pasteable anyway.
                    if (string.IsNullOrEmpty(((GlassEntity)(grid.Rows[row].DataItem as AddGlassDc)).Name))
                    {
                        return true;
                    }

                    return false;
                }
            }.Initialize();
        }

        /// <summary>
        /// データバインドを設定します。
        /// </summary>
        /// <param name="binder">BindManager</param>
        public void SetDataContext(BindManager binder)
        {
            // The list is rebuilt from scratch, so edits left from an earlier binding are dropped.
            addGlassItemSource = new List<AddGlassDc>();

            var userGlass = new List<Model.Entity.Glass>();
            foreach (var g in binder.DocData.Glasses)
            {
                // Only IDs that parse as integers below 1000 are loaded. For example, "101" is
                // kept, while "1001" and non-numeric IDs are skipped.
                if (int.TryParse(g.ID, out int gu) && gu < 1000)
                {
                    userGlass.Add(g);
                }
            }
            // The rows are copies, so edits do not reach DocData until the OK button writes them
            // back.
            addGlassItemSource = ReflectionUtility.CopyInstance<List<AddGlassDc>>(userGlass);
            for (int i = 0; i < addGlassItemSource.Count; i++)
            {
                // This sets a clean baseline. LastID keeps the loaded ID so that OK can detect
                // renumbering and delete can check window glass usage.
                addGlassItemSource[i].IsChanged = false;
                addGlassItemSource[i].LastID = addGlassItemSource[i].ID;
            }

            // Blank rows are added until the list holds the master glass count plus 100. For
            // example, 30 master and 5 user glasses give 125 rows, 120 of them blank; if the user
            // rows already reach the total, nothing is added.
            var defaultTotalCnt = binder.MasterData.Glasses.Count + 100;
            for (int i = addGlassItemSource.Count; i < defaultTotalCnt; i++)
            {
                addGlassItemSource.Add(new AddGlassDc());
            }

            isChanged = false;
            c1grdAddGlass.ItemsSource = addGlassItemSource;
        }

        /// <summary>
        /// 貼り付け「CanExecuteRoutedEvent」イベントハンドラ。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void pasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Starts false and is set only when some cell in the selection could take a value.
            var isPasteEnabled = false;
            e.CanExecute = false;
            var grid = c1grdAddGlass;
            var selection = grid.Selection;
            // An empty selection or a read-only first or last selected row disables paste
            // outright.
            if (selection.Row < 0 || selection.Column < 0)
            {
                return;
            }
            if (selection.TopRow < 0 || selection.BottomRow < 0)
            {
                return;
            }
            if (grid.Rows[selection.TopRow].IsReadOnly || grid.Rows[selection.BottomRow].IsReadOnly)
            {
                return;
            }
            // Paste is enabled if any selected cell in an editable row is in a key column or is
            // not reported read-only by the cell factory.
            for (var r = selection.TopRow; r <= selection.BottomRow; r++)
            {
                if (grid.Rows[r].IsReadOnly)
                {
                    continue;
                }
                for (var c = selection.LeftColumn; c <= selection.RightColumn; c++)
                {
                    if (grid.Rows[r].IsReadOnly)
                    {
                        continue;
                    }
                    if (!(grid.GetCellFactory() is C1FlexGridCellFactry))
                    {
                        continue;
                    }
                    var cellFct = grid.GetCellFactory() as C1FlexGridCellFactry;
                    if (cellFct.KeyCols.ContainsKey(grid.Columns[c].Index))
                    {
                        isPasteEnabled = true;
                    }
                    if (cellFct == null || cellFct.IsReadOnlyCell == null || !cellFct.IsReadOnlyCell(r, c))
                    {
                        isPasteEnabled = true;
                    }
                }
            }

            if (!isPasteEnabled)
            {
                return;
            }

            // A whole-row selection disables cell paste.
            if (PresentationUtility.IsRowSelect(grid))
            {
                return;
            }

            try
            {
                // An empty clipboard, or a COMException while the clipboard is locked by another
                // process, disables paste.
                if (global::System.Windows.Clipboard.GetDataObject() == null)
                {
                    return;
                }
            }
            catch (COMException)
            {
                return;
            }

            // If a row copy of this grid's item type is pending and the clipboard still holds
            // exactly its text, cell paste stands aside so the RowPaste command, which requires
            // that same match, handles it.
            if (BrarerexCommand.RowCopyJsonList != null && BrarerexCommand.RowCopyJsonList.Count > 0
                && !string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType) && grid.ItemType.Name == BrarerexCommand.RowCopyType)
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText)
                        && global::System.Windows.Clipboard.GetText() == BrarerexCommand.RowCopyText)
                    {
                        return;
                    }
                }
                catch (COMException)
                {
                    return;
                }
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 貼り付け「ExecutedRoutedEvent」イベントハンドラ。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void pasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = c1grdAddGlass;
            if (grid == null)
            {
                return;
            }
            // The clipboard text is split into lines and each line into tab-separated fields for
            // sanitising before the grid pastes it.
            var sourceText = global::System.Windows.Clipboard.GetText();
            var ss = sourceText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            for (int s = 0; s < ss.Length; s++)
            {
                // A trailing newline leaves an empty last element. Stopping here leaves it as is,
                // so the rejoined text still ends with a newline.
                if (s == ss.Length - 1 && sourceText.EndsWith(Environment.NewLine)) // 行末に改行が入っている場合
                {
                    break;
                }
                var c = grid.Selection.Column;
                var s1 = ss[s].Split(new string[] { "\t" }, StringSplitOptions.None);
                for (int i = 0; i < s1.Length; i++)
                {
                    if (c > grid.Columns.Count - 1)
                    {
                        break;
                    }
                    // Each field goes through PresentationUtility.ValidateString with a limit of
                    // 255.
                    s1[i] = PresentationUtility.ValidateString(s1[i], 255);
                }
                ss[s] = string.Join("\t", s1);
            }

            try
            {
                // The sanitised text replaces the clipboard only for grid.Paste. The finally block
                // puts the original text back, with the WinForms retry arguments 20 attempts at
                // 100 ms intervals.
                System.Windows.Forms.Clipboard.SetDataObject(string.Join(Environment.NewLine, ss), true, 20, 100);
                grid.Paste();
            }
            finally
            {
                try
                {
                    // A failure to restore the original clipboard text is swallowed so that it
                    // does not mask the paste result.
                    System.Windows.Forms.Clipboard.SetDataObject(sourceText, true, 20, 100);
                }
                catch (ExternalException)
                {
                }
            }

            // Redraws the grid and flags the page data as changed. Renumbering follows because
            // pasted names in the key column change which rows get IDs.
            grid.Invalidate();
            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;
            setRowNumber();
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        /// 行貼り付け「CanExecuteRoutedEvent」イベントハンドラ。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void rowPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var grid = c1grdAddGlass;
            var selection = grid.Selection;
            if (selection.Row < 0 || selection.Column < 0)
            {
                return;
            }

            // Row paste needs a pending row copy of the same item type, and the clipboard must
            // still hold exactly the text from that copy. Any later copy elsewhere disables it.
            if (BrarerexCommand.RowCopyJsonList == null || BrarerexCommand.RowCopyJsonList.Count <= 0)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType) || !grid.ItemType.Name.Equals(BrarerexCommand.RowCopyType))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText))
            {
                return;
            }
            try
            {
                if (!global::System.Windows.Clipboard.GetText().Equals(BrarerexCommand.RowCopyText))
                {
                    return;
                }
            }
            catch (COMException)
            {

                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 行貼り付け「ExecutedRoutedEvent」イベントハンドラ。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void rowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = c1grdAddGlass;
            var selection = grid.Selection;
            // Rows cannot be inserted at a read-only row, which holds supplied initial data.
            if (selection.IsValid && grid.Rows[selection.TopRow].IsReadOnly)
            {
                MessageBox.Show("初期供給データの間には、挿入できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The count is the larger of the copied and selected row counts, capped at the rows
            // left below the top row. For example, 3 copied and 5 selected at top row 120 of 125
            // rows gives min(5, 5) = 5, using copies 0, 1, 2, 0, 1.
            var rowCnt = Math.Max(BrarerexCommand.RowCopyJsonList.Count, selection.RowSpan);
            rowCnt = Math.Min(rowCnt, grid.Rows.Count - selection.TopRow);
            // Returning false aborts the paste before anything changes.
            if (!PresentationUtility.CheckDataRowShift(grid, rowCnt, 0))
            {
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            var ser = new JavaScriptSerializer();
            var j = 0;
            for (int r = selection.TopRow; r < selection.TopRow + rowCnt; r++)
            {
                // The index j wraps to zero, so the copied rows repeat when more rows are filled
                // than were copied.
                if (BrarerexCommand.RowCopyJsonList.Count - 1 < j)
                {
                    j = 0;
                }

                var dc = ser.Deserialize<AddGlassDc>(BrarerexCommand.RowCopyJsonList[j++]);
                // Named copies are treated as new rows: they are flagged changed, have no LastID
                // (so they never enter ChangeGlassID) and are editable.
                if (!string.IsNullOrEmpty(dc.Name))
                {
                    dc.IsChanged = true;
                    dc.LastID = null;
                    dc.IsReadOnly = false;
                }
                ((IList)grid.ItemsSource).Insert(r, dc);
                grid.Rows.Insert(r, new BoundRow(dc));
                ((IList)grid.ItemsSource).RemoveAt(((IList)grid.ItemsSource).Count - 1);
                grid.Rows.RemoveAt(grid.Rows.Count - 1);
            }

            // Selects the pasted rows across all columns.
            grid.Selection = new CellRange(selection.TopRow, 0, selection.TopRow + rowCnt - 1, (grid.Columns.Count - 1));
            Mouse.OverrideCursor = null;
            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        /// 行削除「CanExecuteRoutedEvent」イベントハンドラ。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var grid = c1grdAddGlass;
            var selection = grid.Selection;

            // Row delete needs an editable grid, a selection, and editable first and last selected
            // rows.
            if (grid.IsReadOnly || selection.Row < 0)
            {
                return;
            }

            if (grid.Rows[selection.TopRow].IsReadOnly || grid.Rows[selection.BottomRow].IsReadOnly)
            {
                return;
            }
            // The selection must run from column 0 to the 備考 column, which is a full-row
            // selection.
            if (selection.LeftColumn != 0 || selection.RightColumn != (int)colItem.備考)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// 行削除「ExecutedRoutedEvent」イベントハンドラ。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = c1grdAddGlass;
            var selection = grid.Selection;
            if (grid.Rows.Count <= 0)
            {
                return;
            }

            // If any selected row was loaded with an ID that a window glass entry in PageData
            // still references, the whole delete is refused before anything is removed.
            for (var r = selection.TopRow; r <= selection.BottomRow; r++)
            {
                var dc = grid.Rows[r].DataItem as AddGlassDc;

                if (!string.IsNullOrWhiteSpace(dc.LastID)
                    && BM.PageData.GlassStructure.Glass.NameListItemSource.Exists(x => x.GlassID == dc.LastID.ToString()))
                {
                    MessageBox.Show("窓ガラスで使用していますので、削除できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            if (MessageBox.Show("選択した行を削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning)
                == MessageBoxResult.No)
            {
                return;
            }
            // The loop runs from the bottom up so removing a row does not shift the indexes of
            // rows not yet visited. Read-only rows inside the range are kept.
            for (var r = selection.BottomRow; r >= selection.TopRow; r--)
            {
                if (!grid.Rows[r].IsReadOnly)
                {
                    // Deleting a row that came from the document marks the window dirty for the
                    // Closing prompt.
                    if (!string.IsNullOrWhiteSpace((grid.Rows[r].DataItem as AddGlassDc).LastID))
                    {
                        isChanged = true;
                    }
                    ((IList)grid.ItemsSource).RemoveAt(r);
                    grid.Rows.RemoveAt(r);
                    var cls = Activator.CreateInstance(grid.ItemType);
                    ((IList)grid.ItemsSource).Add(cls);
                    grid.Rows.Add(new BoundRow(cls));
                }
            }

            e.Handled = true;
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName(1));
        }

        #endregion

        #region Events
        /// <summary>
        /// ウィンドウ「Load」イベントハンドラ。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void AddGlassWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Selects row Count − 100 in column 0. With 125 rows that is row 25.
            c1grdAddGlass.Select(c1grdAddGlass.Rows.Count - 100, 0, true); // 新規に追加した先頭行を選択
            c1grdAddGlass.Focus();
        }

        /// <summary>
        /// ユーザーデータに保存するボタン「Click」イベントハンドラ。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void btnSaveUserData_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show($"追加した行をユーザーデータに登録します。{Environment.NewLine}新規物件で使用可能になります。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning)
                == MessageBoxResult.No)
            {
                return;
            }

            logger.LogInformation(LogUtility.GetStartLog());

            // UserData.Glasses is replaced wholesale by copies of the editable rows that have an
            // ID, which after renumbering are the named ones. DocData and the dirty flags are left
            // unchanged.
            BM.UserData.Glasses = new List<Model.Entity.Glass>();
            foreach (var g in addGlassItemSource.Where(x => !x.IsReadOnly && !string.IsNullOrWhiteSpace(x.ID)))
            {
                BM.UserData.Glasses.Add(ReflectionUtility.CopyInstance<Model.Entity.Glass>(g));
            }
            BM.SaveUserData();

            logger.LogInformation(LogUtility.GetEndLog());
            MessageBox.Show("登録が完了しました。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 保存して閉じるボタン「Click」イベントハンドラ。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ChangeGlassID = new Dictionary<string, string>();
            // All editable glasses are dropped from DocData and rebuilt from the rows, while
            // read-only glasses stay.
            BM.DocData.Glasses.RemoveAll(x => !x.IsReadOnly);
            foreach (var g in addGlassItemSource.Where(x => !x.IsReadOnly && !string.IsNullOrWhiteSpace(x.ID)))
            {
                BM.DocData.Glasses.Add(ReflectionUtility.CopyInstance<Model.Entity.Glass>(g));
                if (!string.IsNullOrWhiteSpace(g.LastID))
                {
                    // For example, a row loaded as "103" that became "102" after a row above it
                    // was deleted adds the entry "103" → "102".
                    if (g.IsChanged || g.LastID != g.ID)
                    {
                        ChangeGlassID[g.LastID] = g.ID;
                    }
                }
                g.IsChanged = false;
            }
            // Clearing both flags stops Closing from asking to discard. Setting DialogResult then
            // closes the window.
            isChanged = false;
            this.DialogResult = true;
        }

        /// <summary>
        /// ウィンドウ「Closing」イベントハンドラ。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント</param>
        private void AddGlassWindow_Closing(object sender, CancelEventArgs e)
        {
            // On No, the close is cancelled. Otherwise the layout is saved under the same keys
            // Init restores from.
            if (isChanged || addGlassItemSource.Exists(x => x.IsChanged))
            {
                if (MessageBox.Show("データを変更していますが、破棄してよろしいですか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning)
                    == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            PresentationUtility.SaveToAppearanceInfo(this);
            PresentationUtility.SaveToAppearanceInfo(c1grdAddGlass, "AddGlass" + c1grdAddGlass.Name);
        }

        private void c1grdAddGlass_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the first added row is examined. A row that arrives with an ID loses it and
            // becomes editable, so setRowNumber numbers it afresh.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var dc = ((BoundRow)e.NewItems[0]).DataItem as AddGlassDc;
                if (dc == null)
                {
                    return;
                }
                if (!string.IsNullOrWhiteSpace(dc.ID))
                {
                    dc.ID = null;
                    dc.IsReadOnly = false;
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                setRowNumber();
            }
        }

        private void c1grdAddGlass_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            var grid = sender as C1FlexGrid;
            if (grid == null)
            {
                return;
            }
            // Only edits to the glass type column renumber, because naming or clearing a row
            // decides whether it has an ID.
            if (grid.EditorRange.Column != (int)colItem.ガラス種類)
            {
                return;
            }
            setRowNumber();
        }

        private void setRowNumber()
        {
            var grid = c1grdAddGlass;
            // IDs up to 100 are never changed. Named rows with no ID or an ID above 100 get 101,
            // 102 and so on in list order.
            var newID = 100;
            // Unnamed rows with an ID above 100 lose it.
            addGlassItemSource.FindAll(x => !string.IsNullOrWhiteSpace(x.ID) && int.Parse(x.ID) > newID
                && string.IsNullOrWhiteSpace(x.Name)).ForEach(x => x.ID = null);
            // For example, rows (A, no ID), (unnamed, 105), (B, 104) become (A, 101), (unnamed, no
            // ID), (B, 102).
            addGlassItemSource.FindAll(x => (string.IsNullOrWhiteSpace(x.ID) || int.Parse(x.ID) > newID)
                && !string.IsNullOrWhiteSpace(x.Name)).ForEach(x => x.ID = (++newID).ToString());

            // Row headers are set directly because the IDs changed in the data without a refresh
            // of the headers.
            for (var i = 0; i < grid.Rows.Count; i++)
            {
                grid.RowHeaders[i, 0] = ((AddGlassDc)grid.Rows[i].DataItem).DispID;
            }
        }

        #endregion

        // listcol display column define
        private enum colItem
        {
            /// <summary>
            /// Values are grid column indexes, and 備考 (7) is the last column, used by the row
            /// delete check for a full-row selection.
            /// </summary>
            ガラス種類 = 0,
            ガラス区分 = 1,
            SCブラインドなし = 2,
            SC明色ブラインド = 3,
            SC中間色ブラインド = 4,
            Kガラス = 5,
            Kガラスブラインド = 6,
            備考 = 7,
        }

    }
}

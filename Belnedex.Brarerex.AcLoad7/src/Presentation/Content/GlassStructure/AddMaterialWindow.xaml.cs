/*
 * Runs a dialog for editing the document's user-added structure materials in a C1 FlexGrid. The
 * constructor first wires grid styling, events and commands through Init, then SetDataContext
 * builds a working list from document materials with ID below 1000, pads it with blank rows and
 * binds it as the grid's ItemsSource. Cell paste, row paste and row delete all edit that list in
 * place, and setRowNumber reassigns IDs as rows gain or lose names. OK writes the editable rows
 * back to BM.DocData.Materials and records old-to-new IDs in ChangeMaterialID. Save writes the
 * same rows to user data, and Closing asks before discarding unsaved edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;

using C1.WPF.FlexGrid;

using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// AddMaterialWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AddMaterialWindow : Window, IContent
    {
        #region ## fields

        /// <summary>
        /// Set only when a deleted row came from the loaded data (LastID not 0), and cleared by
        /// SetDataContext and OK. Closing combines it with each item's IsChanged to decide whether
        /// to ask before discarding.
        /// </summary>
        bool isChanged = false;

        #endregion

        #region ## properties

        /// <summary>
        /// BM supplies every data area this dialog touches: DocData and MasterData when loading,
        /// PageData for the in-use check on delete, and UserData when saving.
        /// </summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager      BM { get; set; } = BindManager.Get();

        AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// This list is the grid's ItemsSource, so the IList inserts and removals in the row
        /// commands change it directly. BM.DocData stays untouched until OK.
        /// </summary>
        List<AddMaterialDc> addMaterialItemSource { get; set; } = new List<AddMaterialDc>();
        /// <summary>
        /// Maps a material's ID at load time (LastID) to its ID when OK was pressed. btnOK_Click
        /// rebuilds it, and it only holds materials that were edited or renumbered.
        /// </summary>
        public Dictionary<int, int> ChangeMaterialID { get; set; } = new Dictionary<int, int>();
        /// <summary>
        /// Members are cast to int and used as grid column indices, so their order has to match the
        /// grid's column order.
        /// </summary>
        enum colItem
        {
            材料名,
            熱伝導率λ,
            熱抵抗γ,
            材料図,
            備考
        }
        #endregion

        #region ## constractor

        public AddMaterialWindow()
        {
            // Init reads c1grdAddMaterial and the buttons, so the XAML must be loaded first.
            InitializeComponent();

            Init();

            SetDataContext(BM);
            logger.LogInformation(LogUtility.GetEndLog("[起動]構造体材料の登録"));
        }

        #endregion

        #region ◆開く:Init
        public void Init()
        {
            PresentationUtility.SetC1FlexGridStyle(this.Resources);

            initGrid();

            // Removing the handler before adding it keeps Loaded handled once, even if Init runs
            // again.
            this.Loaded            -= AddMaterialWindow_Loaded;
            this.Loaded            += AddMaterialWindow_Loaded;
            c1grdAddMaterial.SourceUpdated     += c1grdAddMaterial_SourceUpdated;
            c1grdAddMaterial.Rows.CollectionChanged += c1grdAddMaterial_Rows_CollectionChanged;

            btnSaveUserData.Click += btnSaveUserData_Click;
            btnOK.Click           += btnOK_Click;
            this.Closing          += AddMaterialWindow_Closing;

            // Routing Paste through pasteCommandExecuted lets clipboard text be checked cell by
            // cell before the grid receives it, as the summary on that method explains.
            var cbList = new List<CommandBinding>();
            cbList.Add(new CommandBinding(ApplicationCommands.Paste, pasteCommandExecuted, pasteCommandCanExecute));
            cbList.Add(new CommandBinding(BrarerexCommand.RowPaste, rowPasteCommandExecuted, rowPasteCommandCanExecute));
            cbList.Add(new CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
            PresentationUtility.SetCommand(c1grdAddMaterial, cbList);

            // The grid's key, "AddMaterial" plus its name, matches the key that
            // AddMaterialWindow_Closing saves under.
            PresentationUtility.RestoreFromAppearanceInfo(this);
            PresentationUtility.RestoreFromAppearanceInfo(c1grdAddMaterial, "AddMaterial" + c1grdAddMaterial.Name);
        }
        #endregion

        #region 入力明細行Grid初期化
        private void initGrid()
        {
            var grid = c1grdAddMaterial;

            // Freezing one column keeps the material name visible while the other columns scroll
            // sideways.
            grid.Columns.Frozen = 1;

            // Row/ColumnHeader作成(作成するheaderの数を減らすため、以下は自動作成しない)
            grid.ColumnHeaders.Rows.Clear();
            grid.ColumnHeaders.Rows.DefaultSize = grid.MaxRowHeight;
            grid.RowHeaders.Columns.Clear();

            // ColumnHeaderの作成
            var ch = grid.ColumnHeaders;
            ch.Rows.Add(new C1.WPF.FlexGrid.Row());
            // The header row is doubled in height because the λ and γ headers carry their unit on
            // a second line.
            ch.Rows[0].Height = ch.Rows[0].ActualHeight * 2;

            ch[0, (int)colItem.材料名]     = "材料名";
            ch[0, (int)colItem.熱伝導率λ] = "熱伝導率λ" + Environment.NewLine + "[W/(m・K)]";
            ch[0, (int)colItem.熱抵抗γ] = "熱抵抗γ" + Environment.NewLine + "[m²・K/W]";
            ch[0, (int)colItem.材料図]      = "材料図";
            ch[0, (int)colItem.備考]       = "備考";

            // RowHeaderの作成
            var rh = grid.RowHeaders;
            // This single row header column shows DispID. setRowNumber rewrites it after every
            // renumbering.
            rh.Columns.Add(new C1.WPF.FlexGrid.Column());
            rh.Columns[0].AllowMerging = false;
            rh.Columns[0].Width = new GridLength(28);
            rh.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

            // TopLeftCellの作成
            grid.TopLeftCells.Rows[0].AllowMerging = true;
            // The top-left cell splits its label over two lines to fit the narrow row header,
            // which is 28 wide.
            grid.TopLeftCells[0, 0] = "番" + Environment.NewLine + "号";

            // GridEx追加拡張の初期化
            new C1FlexGridEx(grid)
            {
                // Row headers are bound to DispID, and the name column is registered as a key
                // column tied to Name. Read-only state comes from the two lambdas below, and the
                // 材料図 column opens searchImageFile.
                RowHeaderBinding = {
                    "DispID",
                },
                KeyCols = {
                    { (int)colItem.材料名, "Name" },
                },
                IsReadOnlyRow = (row, col) =>
                {
                    // A row is locked only when its item is flagged IsReadOnly. A row whose
                    // DataItem is not an AddMaterialDc stays editable.
                    var item = grid.Rows[row].DataItem as AddMaterialDc;
                    return item != null && item.IsReadOnly;
                },
                IsReadOnlyCell = (row, col) =>
                {
                    var item = grid.Rows[row].DataItem as AddMaterialDc;
                    // Only the name can be typed into an unnamed row. Once named, λ and γ exclude
                    // each other: with Gamma 0.1 set, the λ cell is locked until Gamma is cleared,
                    // and likewise the other way round.
                    if ((item.Name ?? "") == "")
                    {
                        return true;
                    }
                    switch (col)
                    {
                        case (int)colItem.材料名:
                            return false;
                        case (int)colItem.熱伝導率λ:
                            return item.Gamma != null;
                        case (int)colItem.熱抵抗γ:
                            return item.Lambda != null;
                        default:
                            return false;
                    }
                },
                SearchCols = {
                    { (int)colItem.材料図, searchImageFile }
                }
            }.Initialize();
        }
        #endregion

        #region ◆'SetDataContext':BindManagerを更新
        /// <summary>
        /// Rebuilds the working list from the binder and resets isChanged, so anything edited
        /// before is dropped.
        /// </summary>
        public void SetDataContext( BindManager binder )
        {
            addMaterialItemSource = new List<AddMaterialDc>();
            // Rows with ID 1000 or higher stay out of the dialog. btnOK_Click later removes only
            // non-read-only materials from DocData before adding the edited rows back.
            addMaterialItemSource = ReflectionUtility.CopyInstance<List<AddMaterialDc>>(binder.DocData.Materials.FindAll(x => x.ID < 1000));
            // LastID keeps the ID each material had at load time. Later, LastID not 0 marks a
            // loaded row: delete checks it against structures in use, and OK uses it as the
            // ChangeMaterialID key.
            for (int i = 0; i < addMaterialItemSource.Count; i++)
            {
                addMaterialItemSource[i].IsChanged = false;
                addMaterialItemSource[i].LastID = addMaterialItemSource[i].ID;
            }

            // ダミー行を追加
            var maxCount = binder.MasterData.Materials.Count + 100;
            for (int i = addMaterialItemSource.Count; i < maxCount; i++)
            {
                addMaterialItemSource.Add(new AddMaterialDc());
            }

            isChanged = false;

            c1grdAddMaterial.ItemsSource = addMaterialItemSource;
        }
        #endregion

        #region CommandBinding(pasteCommand)

        #region pasteCommandCanExecute
        /// <summary>
        /// Paste is enabled only when the selection touches an editable cell, the grid is not in
        /// row-select mode, the clipboard is readable, and the clipboard is not the pending row
        /// copy.
        /// </summary>
        private void pasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            var canPaste = false;

            e.CanExecute = false;

            var grid = c1grdAddMaterial;
            var sel = grid.Selection;

            // A negative index means nothing is selected.
            if (sel.Row < 0 || sel.Column < 0) return;
            if (sel.TopRow < 0 || sel.BottomRow < 0) return;
            // A selection that starts or ends on a read-only row is refused outright, even if rows
            // between them are editable.
            if (grid.Rows[sel.TopRow].IsReadOnly || grid.Rows[sel.BottomRow].IsReadOnly) return;

            // canPaste turns true as soon as any cell in a non-read-only row of the selection is
            // in a key column or is not locked by IsReadOnlyCell.
            for (int r = sel.TopRow; r <= sel.BottomRow; r++)
            {
                if (!grid.Rows[r].IsReadOnly)
                {
                    for (int c = sel.LeftColumn; c <= sel.RightColumn; c++)
                    {
                        if (!grid.Rows[r].IsReadOnly && grid.GetCellFactory() is C1FlexGridCellFactry fac)
                        {
                            if (fac.KeyCols.ContainsKey(grid.Columns[c].Index))
                            {
                                canPaste = true;
                            }
                            if (fac == null || fac.IsReadOnlyCell == null || !fac.IsReadOnlyCell(r, c))
                            {
                                canPaste = true;
                            }
                        }
                    }
                }
            }
            if (!canPaste) return;

            // Whole-row selections are left to the row commands rather than cell paste.
            if (PresentationUtility.IsRowSelect(grid)) return;

            // クリップボードのチェックでCOMExceptionが発生することがあるので ※ただし,コピーなどのクリップボードが初めて設定される場合に毎回発生する(「見つかりません」COMException)
            try
            {
                // Reading the clipboard can throw COMException, and that case is treated as
                // nothing to paste.
                if (Clipboard.GetDataObject() is null) { return; }
            }
            catch (COMException)
            {
                return;
            }

            // If the clipboard still holds the text of the last row copy of this item type, cell
            // paste is disabled. rowPasteCommandCanExecute enables row paste under exactly that
            // condition, so only one of the two is offered for the same clipboard.
            if (BrarerexCommand.RowCopyJsonList != null && BrarerexCommand.RowCopyJsonList.Count > 0 && !string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType)
                && BrarerexCommand.RowCopyType == grid.ItemType.Name)
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText)
                        && Clipboard.GetText() == BrarerexCommand.RowCopyText)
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
        #endregion

        #region pasteCommandExecuted

        /// <summary>
        /// CommandBindingによるクリップボードからのペーストを行います.
        ///
        /// WPF標準のペーストコマンドによるペーストは許可された文字か否かの文字単位チェックがバイパスされ,
        /// ２バイト文字などをペーストすると,CheckStructureHelper(AcLoad)で落ちます。
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void pasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = c1grdAddMaterial;

            if (grid == null) return;

            // The clipboard text is split into lines by NewLine and into cells by tab, then
            // reassembled after each cell is cleaned.
            var text = Clipboard.GetText();
            var lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            for (var l = 0; l < lines.Length; l++)
            {
                // 最後が改行で終わっている場合は、最終行の後に空文字("")ができるのでスキップ
                if (l == lines.Length - 1 && text.EndsWith(Environment.NewLine))
                    break;

                var colIndex = grid.Selection.Column;

                var cells = lines[l].Split(new string[] { "\t" }, StringSplitOptions.None);
                for (var c = 0; c < cells.Length; c++)
                {
                    // 選択列より右がすべて存在している場合は、ペースト出来ないのでスキップ
                    if (colIndex > grid.Columns.Count - 1)
                        break;

                    // Each cell goes through ValidateString with a limit of 255 before the grid
                    // sees it.
                    cells[c] = PresentationUtility.ValidateString(cells[c], 255);
                }
                lines[l] = string.Join("\t", cells);
            }

            // グリッドが参照しているクリップボードを書き換えると、スレッドが無限ループ状態になるので、
            // 一旦、フレームワーク側のクリップボードを書き換えてペーストし、すぐに元の文字列に戻す
            try
            {
                // The cleaned text is placed on the WinForms clipboard with copy set to true, 20
                // retries and a 100 ms delay, and then grid.Paste reads it. The finally block puts
                // the original text back, and a failure to restore it is ignored.
                System.Windows.Forms.Clipboard.SetDataObject(string.Join(Environment.NewLine, lines), true, 20, 100);
                grid.Paste();
            }
            finally
            {
                try
                {
                    System.Windows.Forms.Clipboard.SetDataObject(text, true, 20, 100);
                }
                catch (System.Runtime.InteropServices.ExternalException)
                {
                }
            }

            // Pasted names can create or clear rows, so the grid is redrawn, the view page is
            // flagged as changed, and setRowNumber reassigns IDs.
            grid.Invalidate();

            WM.IsViewPageDataContextChanged = true;
            e.Handled = true;

            setRowNumber();
            logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }
        #endregion

        #endregion

        #region CommandBinding(insertCommand)

        #region insertCommandCanExecute
        /// <summary>
        /// Row paste needs a non-empty JSON row copy of this grid's item type, and the clipboard
        /// text must still equal RowCopyText, so copying anything else afterwards disables it.
        /// </summary>
        private void rowPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var grid = c1grdAddMaterial;
            var sel = grid.Selection;

            if (sel.Row < 0 || sel.Column < 0) return;

            if (BrarerexCommand.RowCopyJsonList is null || BrarerexCommand.RowCopyJsonList.Count <= 0) return;
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType) || !grid.ItemType.Name.Equals(BrarerexCommand.RowCopyType)) return;
            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText)) return;

            try
            {
                if (!Clipboard.GetText().Equals(BrarerexCommand.RowCopyText)) return;
            }
            catch (COMException)
            {
                return;
            }

            e.CanExecute = true;
        }
        #endregion

        #region insertCommandExecuted
        private void rowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = c1grdAddMaterial;
            var sel = grid.Selection;

            // Rows cannot be inserted at a read-only row.
            if (sel.IsValid && grid.Rows[sel.TopRow].IsReadOnly)
            {
                MessageBox.Show("初期供給データの間には、挿入できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The count is the larger of the copied rows and the selected span, capped at the rows
            // left below TopRow. For example, 2 copied rows with a 5-row selection at TopRow 8 of
            // 140 paste 5 rows, cycling copies 0,1,0,1,0. At TopRow 138 the cap cuts this to 2.
            var pasteRows = Math.Max(BrarerexCommand.RowCopyJsonList.Count, sel.RowSpan);
            pasteRows = Math.Min(pasteRows, grid.Rows.Count - sel.TopRow);

            // PresentationUtility.CheckDataRowShift decides whether the shift may go ahead, and a
            // false result cancels the paste.
            if (!PresentationUtility.CheckDataRowShift(grid, pasteRows, 0)) return;

            Mouse.OverrideCursor = Cursors.Wait;

            var sz = new JavaScriptSerializer();
            int n = 0;
            for (int r = sel.TopRow; r < sel.TopRow + pasteRows; r++)
            {
                // When the copied rows run out, n wraps back to the first copy so the whole span
                // is filled.
                if (BrarerexCommand.RowCopyJsonList.Count - 1 < n) n = 0;
                var addItem = sz.Deserialize<AddMaterialDc>(BrarerexCommand.RowCopyJsonList[n++]);
                // A pasted named row counts as a new, editable, changed material. With LastID 0 it
                // never appears in ChangeMaterialID and skips the in-use check on delete.
                if (!string.IsNullOrEmpty(addItem.Name))
                {
                    addItem.IsChanged = true;
                    addItem.LastID = 0;
                    addItem.IsReadOnly = false;
                }
                ((IList)grid.ItemsSource).Insert(r, addItem);
                grid.Rows.Insert(r, new C1.WPF.FlexGrid.BoundRow(addItem));

                ((IList)grid.ItemsSource).RemoveAt(((IList)grid.ItemsSource).Count - 1);
                grid.Rows.RemoveAt(grid.Rows.Count - 1);
            }

            // The pasted rows are then selected across every column.
            grid.Selection = new C1.WPF.FlexGrid.CellRange(sel.TopRow, 0, sel.TopRow + pasteRows - 1, grid.Columns.Count - 1);

            Mouse.OverrideCursor = null;
            e.Handled = true;

            logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }
        #endregion

        #endregion

        #region CommandBinding(DeleteCommand)

        #region DeleteCommandCanExecute
        /// <summary>
        /// Row delete requires full rows, selected from the 材料名 column through 備考, with neither end
        /// of the selection read-only.
        /// </summary>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var grid = c1grdAddMaterial;
            var sel = grid.Selection;

            if (grid.IsReadOnly || sel.Row < 0) { return; }

            if (grid.Rows[grid.Selection.TopRow].IsReadOnly
                || grid.Rows[grid.Selection.BottomRow].IsReadOnly)
            {
                return;
            }
            if (grid.Selection.LeftColumn != (int)colItem.材料名
            || grid.Selection.RightColumn != (int)colItem.備考)
            {
                return;
            }
            e.CanExecute = true;
        }

        #endregion

        #region DeleteCommandExecuted
        /// <summary>
        /// Deletes in two passes. First the whole selection is checked against structures in use,
        /// so one blocked row cancels the delete before any confirmation. Then the rows are
        /// removed.
        /// </summary>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = c1grdAddMaterial;
            var sel = grid.Selection;
            if (grid.Rows.Count <= 0) return;

            for (int r = sel.TopRow; r <= sel.BottomRow; r++)
            {
                AddMaterialDc rmItem = grid.Rows[r].DataItem as AddMaterialDc;
                // Only rows loaded from the document can be referenced. Each one's LastID is
                // looked up as a MaterialID in the wall material lists of all seven glass
                // structure categories.
                if (rmItem.LastID != 0)
                {
                    if (BM.PageData.GlassStructure.Outer.NameListItemSource.Exists(
                        res => res.WallMaterialItemsSource.Exists(x => x.MaterialID == rmItem.LastID)) ||
                        BM.PageData.GlassStructure.Roof.NameListItemSource.Exists(
                        res => res.WallMaterialItemsSource.Exists(x => x.MaterialID == rmItem.LastID)) ||
                        BM.PageData.GlassStructure.Piloti.NameListItemSource.Exists(
                        res => res.WallMaterialItemsSource.Exists(x => x.MaterialID == rmItem.LastID)) ||
                        BM.PageData.GlassStructure.Inner.NameListItemSource.Exists(
                        res => res.WallMaterialItemsSource.Exists(x => x.MaterialID == rmItem.LastID)) ||
                        BM.PageData.GlassStructure.CeilingOrFloor.NameListItemSource.Exists(
                        res => res.WallMaterialItemsSource.Exists(x => x.MaterialID == rmItem.LastID)) ||
                        BM.PageData.GlassStructure.GroundWall.NameListItemSource.Exists(
                        res => res.WallMaterialItemsSource.Exists(x => x.MaterialID == rmItem.LastID)) ||
                        BM.PageData.GlassStructure.GroundFloor.NameListItemSource.Exists(
                        res => res.WallMaterialItemsSource.Exists(x => x.MaterialID == rmItem.LastID))
                        )
                    {
                        MessageBox.Show("構造体で使用していますので、削除できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }
            }
            if (MessageBox.Show("選択した行を削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }
            // Going from bottom to top keeps the indexes of rows not yet handled valid. Read-only
            // rows inside the selection are skipped and kept.
            for (var r = sel.BottomRow; r >= sel.TopRow; r--)
            {
                if (!grid.Rows[r].IsReadOnly)
                {
                    if ((grid.Rows[r].DataItem as AddMaterialDc).LastID != 0)
                    {
                        isChanged = true;
                    }
                    ((IList)grid.ItemsSource).RemoveAt(r);
                    grid.Rows.RemoveAt(r);

                    // Each removed row is replaced by a blank item of the grid's ItemType appended
                    // at the end, so the total row count does not change.
                    var item = Activator.CreateInstance(grid.ItemType);
                    ((IList)grid.ItemsSource).Add(item);    // ItemsSourceが固定長などのタイプの場合は処理を分ける
                    grid.Rows.Add(new C1.WPF.FlexGrid.BoundRow(item));
                }
            }

            e.Handled = true;

            logger.LogDebug(ReflectionUtility.GetCurrentMethodName());
        }

        #endregion

        #endregion

        #region ◆          Event controls

        #region ◆Load:予め1行を選択しておく
        /// <summary>
        /// Selects the row at Rows.Count - 100 in column 0. With 140 rows that is row 40.
        /// </summary>
        private void AddMaterialWindow_Loaded( object sender, RoutedEventArgs e )
        {
            c1grdAddMaterial.Select(c1grdAddMaterial.Rows.Count - 100, 0, true);
            c1grdAddMaterial.Focus();
        }
        #endregion

        #region ◆「ユーザーデータに保存」:btnSaveUserData_Click
        /// <summary>
        /// Replaces BM.UserData.Materials completely with the editable rows that have an ID, then
        /// calls SaveUserData. Blank padding rows keep ID 0 and are skipped. Saving does not clear
        /// the change flags, so Closing may still ask.
        /// </summary>
        private void btnSaveUserData_Click( object sender, RoutedEventArgs e )
        {
            if (MessageBox.Show("追加した行をユーザーデータに登録します。" + Environment.NewLine + "新規物件で使用可能になります。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                return;
            }
            logger.LogInformation(LogUtility.GetStartLog(""));
            BM.UserData.Materials = new List<Model.Entity.Material>();
            foreach (var addMaterialDc in addMaterialItemSource.Where(x => !x.IsReadOnly && x.ID != 0))
            {
                BM.UserData.Materials.Add(ReflectionUtility.CopyInstance<Material>(addMaterialDc));
            }
            BM.SaveUserData();

            logger.LogInformation(LogUtility.GetEndLog(""));
            MessageBox.Show("登録が完了しました。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        #endregion

        #region ◆「OK」:btnOK_Click
        /// <summary>
        /// Drops every non-read-only material from DocData and adds the current rows back, so
        /// deletions and renumbering take effect. Read-only materials stay as they were.
        /// </summary>
        private void btnOK_Click( object sender, RoutedEventArgs e )
        {
            ChangeMaterialID = new Dictionary<int, int>();
            BM.DocData.Materials.RemoveAll(x => !x.IsReadOnly);
            foreach (var addMaterialDc in addMaterialItemSource.Where(x => !x.IsReadOnly && x.ID != 0))
            {
                BM.DocData.Materials.Add(ReflectionUtility.CopyInstance<Material>(addMaterialDc));

                // A loaded row is recorded when it was edited or its ID changed. For example, a
                // material loaded as 105 and renumbered to 102 gives ChangeMaterialID[105] = 102.
                if (addMaterialDc.LastID != 0)
                {
                    if (addMaterialDc.IsChanged || addMaterialDc.LastID != addMaterialDc.ID)
                    {
                        ChangeMaterialID[addMaterialDc.LastID] = addMaterialDc.ID;
                    }
                }
                addMaterialDc.IsChanged = false;
            }
            // Flags are cleared before DialogResult is set, because setting it closes the window
            // and AddMaterialWindow_Closing would otherwise ask again.
            isChanged = false;
            DialogResult = true;
        }
        #endregion

        #region ◆ウィンドウの終了時
        /// <summary>
        /// Answering No cancels the close. Window and grid appearance is saved only when the close
        /// goes ahead.
        /// </summary>
        private void AddMaterialWindow_Closing( object sender, System.ComponentModel.CancelEventArgs e )
        {
            if (isChanged || addMaterialItemSource.Exists(x => x.IsChanged))
            {
                if (MessageBox.Show("データを変更していますが、破棄してよろしいですか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            PresentationUtility.SaveToAppearanceInfo(this);
            PresentationUtility.SaveToAppearanceInfo(c1grdAddMaterial, "AddMaterial" + c1grdAddMaterial.Name);
        }
        #endregion

        #region ◆行変更時
        /// <summary>
        /// Only the first new item of an Add notification is examined. A row added with an ID gets
        /// ID 0 and becomes editable, and setRowNumber later gives it a fresh ID.
        /// </summary>
        private void c1grdAddMaterial_Rows_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                var item = (e.NewItems[0] as BoundRow).DataItem as AddMaterialDc;
                if (item == null) { return; }
                if (item.ID != 0)
                {
                    item.ID = 0;
                    item.IsReadOnly = false;
                }
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                setRowNumber();
            }
        }
        #endregion

        #region ◆セル更新時
        private void c1grdAddMaterial_SourceUpdated( object sender, DataTransferEventArgs e )
        {
            C1FlexGrid grid = sender as C1FlexGrid;
            if (grid == null) { return; }
            // Only edits in the name column matter here, because naming or clearing a row decides
            // whether setRowNumber gives it an ID.
            if (grid.EditorRange.Column != (int)colItem.材料名)
            {
                return;
            }
            setRowNumber();
        }
        #endregion

        #region ◆「ID」再設定
        private void setRowNumber()
        {
            C1FlexGrid grid = c1grdAddMaterial;
            var newID = 100;
            // IDs are renumbered from 101 upward in list order for every named row that has no ID
            // or an ID above 101; for example, two new rows after an existing row with ID 101 get
            // 102 and 103, and an existing ID of 105 can become 102. Rows with an empty or blank
            // name never get an ID, and lose any ID they had.
            foreach (var item in addMaterialItemSource.FindAll(x => x.ID > newID && string.IsNullOrWhiteSpace(x.Name)))
            {
                item.ID = 0;
            }
            foreach (var item in addMaterialItemSource.FindAll(x => (x.ID == 0 || x.ID > newID) && !string.IsNullOrWhiteSpace(x.Name)))
            {
                item.ID = ++newID;
            }
            // Row header text is written by hand for every row, so it shows the IDs just assigned.
            for (int r = 0; r < grid.Rows.Count; r++)
            {
                grid.RowHeaders[r, 0] = ((AddMaterialDc)grid.Rows[r].DataItem).DispID;
            }
        }
        #endregion

        #region ◆画像図表示
        /// <summary>
        /// Opens SearchMaterialImageWindow without blocking, passing column 3 (材料図) of the row and
        /// placing it next to that row. AddAutoCloseEvent links it to this window.
        /// </summary>
        private void searchImageFile( int row, int col, Point viewPoint )
        {
            C1FlexGrid grid = c1grdAddMaterial;
            var searchMatImgWin = new SearchMaterialImageWindow(grid[row, 3]?.ToString(), "AddMaterial");
            searchMatImgWin.WindowStartupLocation = WindowStartupLocation.Manual;
            viewPoint = PresentationUtility.GetWindowPoint(grid.Rows[row].ActualHeight, searchMatImgWin, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), searchMatImgWin, viewPoint);
            searchMatImgWin.Show();
            // If the image window closes with a positive Result, its SelectedImage goes into
            // column 3, the row is redrawn, and the cursor moves to 備考.
            searchMatImgWin.Closing += ( object o, CancelEventArgs ee ) =>
            {
                var searchWin = (o as SearchMaterialImageWindow);
                if (!searchWin.Result) { return; }
                grid[row, 3] = searchWin.SelectedImage;
                grid.Invalidate(new CellRange(row, 0));
                grid.Select(row, (int)colItem.備考);
                return;
            };
        }
        #endregion

        #endregion
    }
}

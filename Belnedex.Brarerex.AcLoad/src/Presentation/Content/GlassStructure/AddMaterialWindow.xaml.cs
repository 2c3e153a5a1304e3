/*
 * Edits the document's material list in a grid dialog and writes the result back through the
 * shared bind manager. On construction the grid is styled and wired to commands and events. It is
 * then loaded with copies of the document's materials whose ID is below 1000, plus blank rows for
 * new entries. Typing a name, pasting, inserting rows and deleting rows all end in setRowNumber,
 * which gives named user rows consecutive IDs from 101 and refreshes the row headers. OK replaces
 * the document's editable materials with the named editable rows and fills ChangeMaterialID for
 * loaded materials whose ID or data changed; the save button writes the same rows to the user data
 * instead. Closing asks before discarding changes and stores the window and grid layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using log4net;
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model.Entity;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    /// <summary>
    /// 材料追加
    /// </summary>
    public partial class AddMaterialWindow : Window, IContent
    {
        //----------------------------------------------------
        // フィールド
        //----------------------------------------------------
        #region
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();
        public BindManager BM { get; set; } = BindManager.Get();
        ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set only when a row that came from the document (LastID not 0) is deleted; cleared on
        /// load and on OK, and read by the Closing handler together with each row's IsChanged flag.
        /// </summary>
        private bool isChanged ;
        /// <summary>
        /// Backing list given to the grid as ItemsSource. A List raises no change notices, so row
        /// paste and row delete edit this list and grid.Rows side by side at the same index,
        /// keeping both the same length.
        /// </summary>
        List<AddMaterialDc> addMaterialItemSource { get; set; } = new List<AddMaterialDc>();
        /// <summary>
        /// 材料変更の情報
        /// 　key→変更前のなるID
        /// 　value→変更後のID
        /// </summary>
        public Dictionary<int ,int > ChangeMaterialID { get; set; } = new Dictionary<int,int >();
        #endregion

        #region 列位置の情報(初期化で使用)
        /// <summary>
        /// 列位置の情報
        /// セルでアクセスするときはこちら
        /// </summary>
        private enum colItem : int
        {
            /// <summary>
            /// Values are used directly as grid column indexes, by the header texts, by the
            /// IsReadOnlyCell switch and by the row delete check, which uses 4 for the last column,
            /// so reordering means changing all of these.
            /// </summary>
            材料名 = 0,
            熱伝導率λ = 1,
            熱抵抗γ = 2,
            材料図 = 3,
            備考 = 4
        }
        #endregion

        //----------------------------------------------------
        // コンストラクタ
        //----------------------------------------------------
        #region コンストラクタ
        /// <summary>
        /// 始動メニュー Window クラスのコンストラクタ。
        /// </summary>
        public AddMaterialWindow()
        {
            // 関数開始ログ
            logger.Info(LogUtility.GetStartLog());

            // 初期化
            this.InitializeComponent();
            // Grid layout, handlers and commands are set up before any rows exist; data is loaded
            // only afterwards.
            Init();

            SetDataContext(this.BM);
            // 関数終了ログ
            logger.Info(LogUtility.GetEndLog());
        }
        #endregion コンストラクタ

        //----------------------------------------------------
        // メソッド
        //----------------------------------------------------
        #region 関数

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // 関数開始ログ
            logger.Info(LogUtility.GetStartLog());
            // スタイルの設定
            PresentationUtility.SetC1FlexGridStyle(this.Resources);

            // グリッド初期化
            initGrid();

            #region イベントハンドラを設定
            C1FlexGrid grid = c1grdAddMaterial;
            // Removing before adding keeps the Loaded handler attached once if Init is called
            // again.
            Loaded -= AddMaterialWindow_Loaded;
            Loaded += AddMaterialWindow_Loaded;
            grid.SourceUpdated += c1grdAddMaterial_SourceUpdated;
            grid.Rows.CollectionChanged += c1grdAddMaterial_Rows_CollectionChanged;
            btnSaveUserData.Click += btnSaveUserData_Click;
            btnOK.Click += btnOK_Click;
            Closing += AddMaterialWindow_Closing;

            // Plain paste, row paste and row delete are bound on the grid itself; each CanExecute
            // handler below decides when the command is enabled.
            List<CommandBinding> cmdBindAll = new List<CommandBinding>();
            cmdBindAll.Add(new CommandBinding(ApplicationCommands.Paste, pasteCommandExecuted,
                pasteCommandCanExecute));
            cmdBindAll.Add(new CommandBinding(BrarerexCommand.RowPaste, rowPasteCommandExecuted,
                rowPasteCommandCanExecute));
            cmdBindAll.Add(new CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted,
                rowDeleteCommandCanExecute));

            PresentationUtility.SetCommand(grid, cmdBindAll);
            #endregion

            // UI設定
            PresentationUtility.RestoreFromAppearanceInfo(this);
            // The layout is keyed by "AddMaterial" plus the grid name, the same key the Closing
            // handler saves under.
            PresentationUtility.RestoreFromAppearanceInfo(c1grdAddMaterial,
                                                          "AddMaterial" + c1grdAddMaterial.Name);
            // 関数終了ログ
            logger.Info(LogUtility.GetEndLog());
        }
        /// <summary>
        /// グリッド初期化
        /// </summary>
        private void initGrid()
        {
            C1FlexGrid flexGrid = c1grdAddMaterial;

            #region グリッド初期値の設定

            // Keeps the material name column in view while scrolling sideways.
            flexGrid.Columns.Frozen = 1;

            //　列ヘッダーを2行に変更
            GridPanel gp = flexGrid.ColumnHeaders;
            // The default header rows are dropped and one row is added, whose height is then
            // doubled so the two-line titles with units fit.
            gp.Rows.Clear();
            //  2行にしている分、縦幅を拡大
            gp.Rows.DefaultSize = flexGrid.MaxRowHeight;

            //RowHeaderColumnを作成
            GridPanel rowHeader = flexGrid.RowHeaders;
            rowHeader.Columns.Clear();
            gp.Rows.Add(new Row());
            gp.Rows[0].Height = gp.Rows[0].ActualHeight * 2;

            #region ヘッダー 並び替えを変えたらここ変更

            gp[0, (int)colItem.材料名] = "材料名";
            gp[0, (int)colItem.熱伝導率λ] = "熱伝導率λ" + Environment.NewLine + "[W/(m・K)]";
            gp[0, (int)colItem.熱抵抗γ] = "熱抵抗γ" + Environment.NewLine + "[m²・K/W]";
            gp[0, (int)colItem.材料図] = "材料図";
            gp[0, (int)colItem.備考] = "備考";

            #endregion

            // One narrow row header column, 28 wide, which shows the number written by
            // setRowNumber.
            rowHeader.Columns.Add(new Column());
            rowHeader.Columns[0].AllowMerging = false;
            rowHeader.Columns[0].Width = new GridLength(28.0);
            rowHeader.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

            //TopLeftCellを設定
            flexGrid.TopLeftCells.Rows[0].AllowMerging = true;
            // Split over two lines so the label fits the 28-wide row header column.
            flexGrid.TopLeftCells[0, 0] = "番" + Environment.NewLine + "号";

            #endregion

            #region グリッドカスタム設定
            //グリッドのカスタムの設定
            new C1FlexGridEx(flexGrid)
            {
                // Row headers bind DispID, the name column is the key column, row read-only state
                // comes from the item's IsReadOnly, and the material image column opens
                // searchImageFile.
                RowHeaderBinding = { "DispID" },
                KeyCols = { { (int)colItem.材料名, "Name" } },
                IsReadOnlyRow = (row, col) => (flexGrid.Rows[row].DataItem as AddMaterialDc)?.IsReadOnly ?? false,
                IsReadOnlyCell = (row, col) =>
                {
                    // Until a row has a name, this callback reports every cell of it as read-only.
                    AddMaterialDc g = flexGrid.Rows[row].DataItem as AddMaterialDc;
                    if ((g.Name ?? "") == "")
                        return true;
                    switch ((colItem)col)
                    {
                        // λ and γ exclude each other: for example, a row with Gamma 0.5 locks the
                        // λ cell, and setting Gamma back to null unlocks it.
                        case colItem.熱伝導率λ:
                            return g.Gamma != null;

                        case colItem.熱抵抗γ:
                            return g.Lambda != null;

                        default:
                            return false;
                    }
                },
                SearchCols =
                {
                    {(int)colItem.材料図 , searchImageFile }
                }
            }.Initialize();

            #endregion
        }
        /// <summary>
        /// バインドマネージャからデータを持ってくる。
        /// </summary>
        /// <param name="binder"></param>
        public void SetDataContext(BindManager binder)
        {
            // 関数開始ログ
            logger.Info(LogUtility.GetStartLog());
            //全ての初期データを削除する。（ユーザーデータは残しておく。）
            addMaterialItemSource = new List<AddMaterialDc>();
            // LastID keeps the ID the material had on load, so btnOK_Click can map renumbered IDs
            // back, and IsChanged is reset so the close prompt starts quiet.
            addMaterialItemSource = ReflectionUtility.CopyInstance<List<AddMaterialDc>>(binder.DocData.Materials.FindAll(x => x.ID < 1000), true);
            for (int i = 0; i < addMaterialItemSource.Count; i++)
            {
                addMaterialItemSource[i].IsChanged = false;
                addMaterialItemSource[i].LastID = addMaterialItemSource[i].ID;
            }

            //新規で使用する行分空白行を追加する。
            int endRow = binder.MasterData.Materials.Count + 100;
            // Pads the list up to MasterData.Materials.Count + 100 rows: with 40 master materials
            // and 45 loaded rows, 95 blank rows are added for 140 in total; if the loaded rows
            // already reach that count, none are added.
            for (int i = addMaterialItemSource.Count; i < endRow; i++)
            {
                addMaterialItemSource.Add(new AddMaterialDc());
            }
            isChanged = false;
            c1grdAddMaterial.ItemsSource = addMaterialItemSource;
            // 関数終了ログ
            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// 貼付（ペースト）可能かチェック。適用先は、Windows_Loaded
        /// </summary>
        private void pasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            //　貼付可能フラグ  DropしてOKに書き換える。
            bool pasteOk = false;
            // Starts disabled, so every early return below leaves paste off.
            e.CanExecute = false;
            var grid = c1grdAddMaterial;
            CellRange sel = grid.Selection;
            if (sel.Row < 0 || sel.Column < 0)
            {
                return;
            }
            if (sel.TopRow < 0 || sel.BottomRow < 0) return;

            // Only the first and last selected rows are checked here; the loop below looks at each
            // row.
            if (grid.Rows[sel.TopRow].IsReadOnly || grid.Rows[sel.BottomRow].IsReadOnly)
            {
                return;
            }

            for (int r = sel.TopRow; r <= sel.BottomRow; r++)
            {
                if (grid.Rows[r].IsReadOnly) continue;
                for (int c = sel.LeftColumn; c <= sel.RightColumn; c++)
                {
                    if (grid.Rows[r].IsReadOnly) continue;
                    // Without the custom cell factory, no cell counts as pasteable and paste stays
                    // disabled.
                    if (!(grid.GetCellFactory() is C1FlexGridCellFactry)) continue;
                    var cellFactory = grid.GetCellFactory() as C1FlexGridCellFactry;
                    // The key column counts as pasteable before IsReadOnlyCell is asked, so the
                    // name cell of a blank row, which that callback reports read-only, can still
                    // take a paste.
                    if (cellFactory.KeyCols.ContainsKey(grid.Columns[c].Index))
                    {
                        pasteOk = true;
                    }
                    else if (!(cellFactory?.IsReadOnlyCell?.Invoke(r, c) ?? false))
                    {
                        pasteOk = true;
                    }
                }
            }

            if (!pasteOk)
            {
                return;
            }

            // Whole-row selections are left to row paste.
            if (PresentationUtility.IsRowSelect(grid)) return;
            if (Clipboard.GetDataObject() == null) return;
            // When the clipboard still holds exactly the text recorded by a row copy from a grid
            // of this item type, plain paste is disabled so that row paste handles it instead.
            if (BrarerexCommand.RowCopyJsonList != null &&
                BrarerexCommand.RowCopyJsonList.Count > 0 &&
                !string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType) &&
                grid.ItemType.Name == BrarerexCommand.RowCopyType &&
                !string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText) &&
                Clipboard.GetText() == BrarerexCommand.RowCopyText
               )
            {
                return;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// 貼付け（ペースト）するときに値の範囲外チェック ,適用先はwindow_loaded
        /// </summary>
        private void pasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var grid = c1grdAddMaterial;
            if (grid == null) return;

            // クリップボードから取得
            string value = Clipboard.GetText();
            string[] lines = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            // Text copied from Excel ends with a newline, so Split yields a trailing empty line,
            // which the check below skips instead of pasting an empty row.
            for (int i = 0; i < lines.Length; i++)
            {
                // 最終行が、改行なら出て行く。 Excelのクリップボードはここから、
                if (((i == lines.Length - 1)) && (value.EndsWith(Environment.NewLine)))
                    break;

                int col = grid.Selection.Column;
                string[] sp = lines[i].Split(new string[] { "\t" }, StringSplitOptions.None);

                for (int j = 0; j < sp.Length; j++)
                {
                    if (col > grid.Columns.Count - 1) break;

                    // Each tab-separated field is passed through ValidateString with a limit of
                    // 255 before the grid sees it.
                    sp[j] = PresentationUtility.ValidateString(sp[j], 255);
                }
                lines[i] = String.Join("\t", sp);
            }
            // The clipboard is swapped for the cleaned text only for grid.Paste and then set back
            // to the original text. The copy flag keeps the data on the clipboard after exit, and
            // 20 retries 100 ms apart cover a busy clipboard.
            System.Windows.Forms.Clipboard.Clear();
            System.Windows.Forms.Clipboard.SetDataObject(String.Join(Environment.NewLine, lines), true, 20, 100);
            grid.Paste();
            System.Windows.Forms.Clipboard.Clear();
            System.Windows.Forms.Clipboard.SetDataObject(value);
            grid.Invalidate();
            // Tells the window manager that page data changed.
            WM.IsViewPageDataContextChanged = true;
            if (e != null) e.Handled = true;
            // ペースト前後でOldValue、NewValueが一緒になってしまう。
            // そのため、C1.WPF.FlexGrid.C1FlexGridCellValidatingEventArgsでチェックできないため、こちらでチェック。
            setRowNumber();
            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }
        /// <summary>
        /// 指定行貼付（Ctrl + Insert）可能かチェック
        /// </summary>
        private void rowPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var grid = c1grdAddMaterial;
            CellRange sel = grid.Selection;
            if (sel.Row < 0 || sel.Column < 0)
            {
                return;
            }

            // All three recorded row-copy values must match: a non-empty list, the same item type
            // name as this grid, and clipboard text equal to the recorded text. Any later copy
            // elsewhere therefore disables row paste.
            if (BrarerexCommand.RowCopyJsonList == null ||
                BrarerexCommand.RowCopyJsonList.Count < 1)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType) ||
                !grid.ItemType.Name.Equals(BrarerexCommand.RowCopyType))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText) ||
                !Clipboard.GetText().Equals(BrarerexCommand.RowCopyText))
            {
                return;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// 指定行貼付（Ctrl + Insert）時、
        /// </summary>
        private void rowPasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            C1FlexGrid flexGrid = c1grdAddMaterial;
            CellRange sel = flexGrid.Selection;
            // Rows cannot be inserted at a read-only (supplied) row.
            if (sel.IsValid && flexGrid.Rows[sel.TopRow].IsReadOnly)
            {
                MessageBox.Show("初期供給データの間には、挿入できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Copied rows repeat to fill a larger selection, and the count is cut at the grid end.
            // For example, 2 copied rows with 5 selected gives 5 rows; starting at row 128 of 130,
            // it gives min(5, 2) = 2.
            int rowCount = Math.Max(BrarerexCommand.RowCopyJsonList.Count, sel.RowSpan);

            rowCount = Math.Min(rowCount, flexGrid.Rows.Count - sel.TopRow);

            // A false result aborts before anything is changed.
            if (!PresentationUtility.CheckDataRowShift(flexGrid, rowCount))
            {
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;

            JavaScriptSerializer jss = new JavaScriptSerializer();

            int cnt = 0;
            for (int i = sel.TopRow; i < sel.TopRow + rowCount; i++)
            {
                // Wraps back to the first copied row, so 2 copied rows A and B fill 5 rows as A,
                // B, A, B, A.
                if (BrarerexCommand.RowCopyJsonList.Count - 1 < cnt) cnt = 0;

                AddMaterialDc materialDc = jss.Deserialize<AddMaterialDc>(BrarerexCommand.RowCopyJsonList[cnt++]);
                if (!string.IsNullOrEmpty(materialDc.Name))
                {
                    // Named rows count as new user data: LastID 0 keeps them out of
                    // ChangeMaterialID and out of the usage check in row delete.
                    materialDc.IsChanged = true;
                    materialDc.LastID = 0;
                    materialDc.IsReadOnly = false;
                }
                ((System.Collections.IList)flexGrid.ItemsSource).Insert(i, materialDc);
                // Rows.Insert raises Rows.CollectionChanged, whose Add branch clears any nonzero
                // ID and the read-only flag of the inserted item.
                flexGrid.Rows.Insert(i, new BoundRow(materialDc));

                ((System.Collections.IList)flexGrid.ItemsSource).RemoveAt(((System.Collections.IList)flexGrid.ItemsSource).Count - 1);
                // Dropping the last row from both collections keeps the row count fixed; the
                // removal raises the Remove branch, which renumbers the rows.
                flexGrid.Rows.RemoveAt(flexGrid.Rows.Count - 1);

            }
            // Selects the whole inserted block across all columns.
            flexGrid.Selection = new CellRange(sel.TopRow, 0, sel.TopRow + rowCount - 1, flexGrid.Columns.Count - 1);
            Mouse.OverrideCursor = null;
            e.Handled = true;
            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// 行削除（Ctrl + Delete）可能かチェック
        /// </summary>
        private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var grid = c1grdAddMaterial;
            var sel = grid.Selection;
            if (grid.IsReadOnly || sel.Row < 0) return;
            if (grid.Rows[grid.Selection.TopRow].IsReadOnly ||
                grid.Rows[grid.Selection.BottomRow].IsReadOnly)
            {
                return;
            }
            // Enabled only when the selection spans every column, from the name column (0) to the
            // remarks column (4).
            if (grid.Selection.LeftColumn != 0 || grid.Selection.RightColumn != 4)
            {
                return;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// 行削除（Ctrl + Delete）時
        /// </summary>
        private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            C1FlexGrid grid = c1grdAddMaterial;
            CellRange sel = grid.Selection;
            if (grid.Rows.Count <= 0) return;
            // First pass over every selected row before anything is removed: a row loaded from the
            // document whose LastID is still used as a MaterialID in any of the seven structure
            // lists blocks the whole delete.
            for (int i = sel.TopRow; i <= sel.BottomRow; i++)
            {
                AddMaterialDc dc = grid.Rows[i].DataItem as AddMaterialDc;

                if (dc.LastID != 0)
                {
                    if (BM.PageData.GlassStructure.Outer.NameListItemSource.Exists(x => x.WallMaterialItemsSource.Exists(y => y.MaterialID == dc.LastID)) ||
                        BM.PageData.GlassStructure.Roof.NameListItemSource.Exists(x => x.WallMaterialItemsSource.Exists(y => y.MaterialID == dc.LastID)) ||
                        BM.PageData.GlassStructure.Piloti.NameListItemSource.Exists(x => x.WallMaterialItemsSource.Exists(y => y.MaterialID == dc.LastID)) ||
                        BM.PageData.GlassStructure.Inner.NameListItemSource.Exists(x => x.WallMaterialItemsSource.Exists(y => y.MaterialID == dc.LastID)) ||
                        BM.PageData.GlassStructure.CeilingOrFloor.NameListItemSource.Exists(x => x.WallMaterialItemsSource.Exists(y => y.MaterialID == dc.LastID)) ||
                        BM.PageData.GlassStructure.GroundWall.NameListItemSource.Exists(x => x.WallMaterialItemsSource.Exists(y => y.MaterialID == dc.LastID)) ||
                        BM.PageData.GlassStructure.GroundFloor.NameListItemSource.Exists(x => x.WallMaterialItemsSource.Exists(y => y.MaterialID == dc.LastID)))
                    {
                        MessageBox.Show("構造体で使用していますので、削除できません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }

            if (MessageBox.Show("選択した行を削除します。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                return;

            // Runs bottom-up so the indexes of rows not yet visited do not shift. Read-only rows
            // inside the selection are kept.
            for (int i = sel.BottomRow; i >= sel.TopRow; i--)
            {
                if (!grid.Rows[i].IsReadOnly)
                {
                    // Deleting a row that came from the document marks the window as changed, so
                    // closing without OK asks first.
                    if ((grid.Rows[i].DataItem as AddMaterialDc).LastID != 0)
                    {
                        isChanged = true;
                    }

                    ((System.Collections.IList)grid.ItemsSource).RemoveAt(i);
                    grid.Rows.RemoveAt(i);
                    // A new blank row is appended for each removed one, so the row count and the
                    // pool of blank rows stay the same; the removal itself triggers renumbering.
                    var newValue = Activator.CreateInstance(grid.ItemType);
                    ((System.Collections.IList)grid.ItemsSource).Add(newValue);
                    grid.Rows.Add(new BoundRow(newValue));
                }
            }
            e.Handled = true;
            logger.Debug(ReflectionUtility.GetCurrentMethodName());
        }

        /// <summary>
        /// 追加用の空白行の先頭を選択する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddMaterialWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Row 100 from the end is the first padding row when the loaded rows equal the master
            // count. For example, 40 master and 40 loaded rows give 140 rows, and row 40 is
            // selected.
            c1grdAddMaterial.Select(c1grdAddMaterial.Rows.Count - 100, (int)colItem.材料名, true);
            c1grdAddMaterial.Focus();
        }

        /// <summary>
        /// ユーザーデータに保存する。
        /// </summary>
        private void btnSaveUserData_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("追加した行をユーザーデータに登録します。" + Environment.NewLine + "新規物件で使用可能になります。", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                return;
            //ﾛｸﾞ   - ユーザーデータ保存処理開始
            logger.Info(LogUtility.GetStartLog());
            // Replaces the whole user material list; blank rows (ID 0) and read-only rows are not
            // written. Row flags are not cleared here, so closing still prompts.
            BM.UserData.Materials = new List<Material>();
            foreach (AddMaterialDc dc in addMaterialItemSource.Where(x => x.IsReadOnly == false && x.ID != 0))
            {
                BM.UserData.Materials.Add(ReflectionUtility.CopyInstance<Material>(dc, true));
            }
            BM.SaveUserData();
            //ﾛｸﾞ   - ユーザーデータ保存処理終了
            logger.Info(LogUtility.GetEndLog());
            MessageBox.Show("登録が完了しました。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// OKボタンを押下した時
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ChangeMaterialID = new Dictionary<int, int>();
            // Every editable material is removed from the document and rebuilt from the grid;
            // read-only materials stay as they are.
            BM.DocData.Materials.RemoveAll(x => x.IsReadOnly == false);
            foreach (AddMaterialDc dc in addMaterialItemSource.Where(x => x.IsReadOnly == false && x.ID != 0))
            {
                BM.DocData.Materials.Add(ReflectionUtility.CopyInstance<Material>(dc, true));
                if (dc.LastID != 0)
                {
                    // For example, a loaded row with ID 103 that became 102 after row 102 was
                    // deleted gives ChangeMaterialID[103] = 102; an unchanged row keeping its ID
                    // gets no entry.
                    if (dc.IsChanged || dc.LastID != dc.ID)
                        ChangeMaterialID[dc.LastID] = dc.ID;
                }
                dc.IsChanged = false;
            }
            isChanged = false;
            // Closes the dialog; the Closing handler then runs with the flags cleared above.
            DialogResult = true;
        }
        /// <summary>
        /// 画面を閉じる時
        /// </summary>
        private void AddMaterialWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Prompts when a document row was deleted or any row is flagged IsChanged; answering
            // No cancels the close, and the layout is not saved.
            if (isChanged || addMaterialItemSource.Exists(x => x.IsChanged))
            {
                if (MessageBox.Show("データを変更していますが、破棄してよろしいですか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            PresentationUtility.SaveToAppearanceInfo(this);
            PresentationUtility.SaveToAppearanceInfo(c1grdAddMaterial, "AddMaterial" + c1grdAddMaterial.Name);
        }

        /// <summary>
        /// On Add, only the first new row is examined.
        /// </summary>
        private void c1grdAddMaterial_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                //行挿入時、IDがあればクリアしてReadOnlyフラグを外す。
                AddMaterialDc dc = ((BoundRow)e.NewItems[0]).DataItem as AddMaterialDc;
                if (dc == null) return;
                // A row inserted with a nonzero ID becomes an editable user row: for example,
                // read-only ID 5 becomes ID 0, and the next renumbering gives it an ID above 100.
                if (dc.ID != 0)
                {
                    dc.ID = 0;
                    dc.IsReadOnly = false;
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                setRowNumber();
            }
        }

        private void c1grdAddMaterial_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            C1FlexGrid grid = sender as C1FlexGrid;
            if (grid == null) return;

            #region 材料名の列以外は対象外
            // Only edits in the name column renumber, because the name alone decides whether a row
            // gets an ID.
            if (grid.EditorRange.Column != 0) return;
            #endregion
            setRowNumber();
        }

        /// <summary>
        /// 番号を振る。空白は飛びる。
        /// </summary>
        private void setRowNumber()
        {
            var grid = c1grdAddMaterial;
            #region 番号をリナンバー
            // Renumbering starts after 100, so the first named row gets 101. A row is renumbered
            // when it has no ID yet or its ID is above the running counter. Rows with a blank name
            // are skipped and lose an ID above 100. For example, named rows holding 0, 105 and 0
            // become 101, 102 and 103.
            int newID = 100;
            foreach (AddMaterialDc dc in addMaterialItemSource
                .FindAll(x => x.ID > newID && String.IsNullOrWhiteSpace(x.Name)))
            {
                dc.ID = 0;
            }
            // FindAll builds its whole list before the loop body runs, so this filter compares
            // with 100 even while newID grows. Named rows with IDs from 1 to 100 keep their IDs.
            foreach (AddMaterialDc dc in addMaterialItemSource
                .FindAll(x => (x.ID == 0 || x.ID > newID) && !String.IsNullOrWhiteSpace(x.Name)))
            {
                dc.ID = ++newID;
            }
            #endregion
            // Every grid row's header is rewritten from its item's DispID after the IDs change.
            for (int i = 0; i < grid.Rows.Count; i++)
            {
                grid.RowHeaders[i, 0] = (grid.Rows[i].DataItem as AddMaterialDc).DispID;
            }
        }

        /// <summary>
        /// 材料図を選択する画面を表示する。
        /// </summary>
        private void searchImageFile(int row, int col, Point viewPoint)
        {
            var grid = c1grdAddMaterial;
            // Opens the image picker with the row's current material image value.
            SearchMaterialImageWindow childWindow = new SearchMaterialImageWindow(grid[row, (int)colItem.材料図]?.ToString(), "AddMaterial");
            childWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            // Places the picker from the clicked point and the row height.
            viewPoint = PresentationUtility.GetWindowPoint(grid.Rows[row].ActualHeight, childWindow, viewPoint);

            #region 呼出し画面を自動的に閉じるイベントを登録
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), childWindow, viewPoint);
            #endregion

            #region 子の画面終了時のイベント
            // The picker is modeless. When it closes with Result set, the chosen image is written
            // to the cell, the row is redrawn and the selection moves on to the remarks column.
            childWindow.Show();
            childWindow.Closing += (o, ee) =>
            {
                SearchMaterialImageWindow wn = o as SearchMaterialImageWindow;
                if (!wn.Result) return;
                grid[row, (int)colItem.材料図] = wn.SelectedImage;
                grid.Invalidate(new CellRange(row, 0));
                grid.Select(row, (int)colItem.備考);
            };

            #endregion
        }
        #endregion 関数
    }
}

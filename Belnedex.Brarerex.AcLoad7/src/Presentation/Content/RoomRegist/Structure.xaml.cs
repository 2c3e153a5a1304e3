/*
 * Runs the structure grid of the room-registration page, where each row is a StructureDc (wall,
 * roof, floor or window glass) with a direction and areas, and its columns are indexed by ColItem.
 * Init builds the headers, the per-cell read-only rules and the lookup dialogs, attaches value
 * converters and event handlers, and installs a paste command that rewrites clipboard text before
 * the grid pastes it. Row add/remove and data-context changes attach or detach a PropertyChanged
 * listener on each StructureDc, and a change to "Total" re-marks the deductible walls.
 * Window-glass areas are summed per direction and matched against the chosen deductible wall of
 * that direction, both for the marking pass and for the button that writes the deduction. Under a
 * sort kind other than 登録順, setting a 記号 moves the row within the item list.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Windows.Data;

using AlriDex.WPF;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.CommonEntity;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using static Belnedex.CommonEntity.Building;
using BrarerexCommand = Belnedex.Brarerex.AcLoad7.Common.BrarerexCommand;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// Structure.xaml の相互作用ロジック
    /// </summary>
    public partial class Structure : ContentUserControl
    {
        #region ColItem列挙型
        /// <summary>
        /// Each value is a column index into c1grdStructure.Columns and into the row/column
        /// arguments of the cell-factory callbacks. makeHeader writes the header texts in this same
        /// order starting at column 0, so the member order has to match both the header order and
        /// the grid's column order.
        /// </summary>
        public enum ColItem
        {
            対象            = 0,
            方位            = 1,
            記号            = 2,
            幅              = 3,
            高さ            = 4,
            面積            = 5,
            差し引く窓面積  = 6,
            合計            = 7,
            ひさし記号      = 8,
            ルーバー記号    = 9,
            非空調隣室      = 10,
            地中深さ        = 11,
            備考            = 12
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Outside design mode this constructor does nothing beyond the chained constructor with a
        /// null manager.
        /// </summary>
        public Structure() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// ロガーを取得します。
        /// </summary>
        readonly AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger _logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
        
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="appWindowManager"></param>
        public Structure(AppWindowManager appWindowManager=null) : base(appWindowManager)
        {
        }
        #endregion

        #region オーバーライドメソッド
        /// <summary>
        /// ユーザーコントロールの初期化を行います。
        /// </summary>
        public override void Init()
        {
            // Design-time guard, so the designer never reaches the page data or the event sources
            // below.
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }
            base.Init();

            // Sets up the headers and the C1FlexGridEx wrapper that supplies the read-only rules
            // and dialog columns; the paste check below reads that wrapper's cell factory.
            makeHeader();

            // The underground-depth converter is built once per Init, while the 非空調隣室 converter is
            // rebuilt on each navigation (see OnNavigating).
            Dictionary <int, string> dictUndergroundDepth = BM.PageData.RoomRegist.Room.GetValueConverterUndergroundDepth();

            c1grdStructure.Columns[(int)ColItem.地中深さ].ValueConverter =
                        new ColumnValueConverter(dictUndergroundDepth);
            
            // イベント登録
            c1grdStructure.Rows.CollectionChanged -= Rows_CollectionChanged;
            // Each subscription is removed before it is added, so calling Init more than once
            // still leaves exactly one handler per event.
            c1grdStructure.Rows.CollectionChanged += Rows_CollectionChanged;

            c1grdStructure.CellEditEnded -= C1grdStructure_CellEditEnded;
            c1grdStructure.CellEditEnded += C1grdStructure_CellEditEnded;

            BM.OnFileLoaded             -= FileLoaded;
            BM.OnFileLoaded             += FileLoaded;
            c1grdStructure.                 DataContextChanged -= C1grdStructure_DataContextChanged;
            c1grdStructure.                 DataContextChanged += C1grdStructure_DataContextChanged;

            // Binding Paste on the grid routes Ctrl+V and the Paste command to the two handlers
            // below.
            List<CommandBinding> pasteCommands = new List<CommandBinding>();
            pasteCommands.Add(new CommandBinding(ApplicationCommands.Paste
                                                , pasteCommandExecuted
                                                , pasteCommandCanExecute));
            PresentationUtility.SetCommand(c1grdStructure, pasteCommands);
        }

        /// <summary>
        /// バインド情報をセットします。
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        /// <summary>
        /// Rewrites the tab/CRLF clipboard text cell by cell, starting at the selected column,
        /// before handing it to the grid's own Paste. For a column with an exclusive list
        /// converter, the text is converted back to its key and kept only if converting that key
        /// forward gives the same text again; otherwise the cell becomes a single space. Example:
        /// with a converter mapping 1 to "A", pasted "A" becomes "1" and pasted "Z" becomes " ".
        /// </summary>
        private void pasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var gridEx = c1grdStructure;
            if (gridEx == null) { return; }

            // The original text is kept so the finally block can put it back once the paste is
            // done.
            string oldClipboardText = Clipboard.GetText();
            string[] lines   = oldClipboardText.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            int      lineMax = lines.Length;
            for (int line = 0; line < lines.Length; line++)
            {
                // Text ending in CRLF splits into a trailing empty element (for example "a\tb\r\n"
                // gives ["a\tb", ""]), and that element is skipped rather than treated as a blank
                // row.
                if (line == lineMax - 1 && oldClipboardText.EndsWith("\r\n")) { break; }
                // Every pasted line starts again at the selected column.
                int col = gridEx.Selection.Column;

                string[] cols   = lines[line].Split(new string[] { "\t" }, StringSplitOptions.None);
                int      colMax = cols.Length;
                for (int i = 0; i < cols.Length; i++)
                {
                    // Cells beyond the last grid column are left unconverted but stay in the line
                    // when it is joined again.
                    if (col > gridEx.Columns.Count - 1) { break; }
                    // Validation runs before the converter lookup, so the round-trip comparison
                    // uses the validated text.
                    cols[i] = PresentationUtility.ValidateString(cols[i], 255);

                    // クリップボードの文字列とValueConverterの交差項目がなかったら空白
                    Column column = gridEx.Columns[col++];
                    if (column.ValueConverter != null)
                    {
                        var valueConv = column.ValueConverter as IEditValueConverter;
                        // Only exclusive converters with a Values list are filtered; free-entry
                        // converter columns pass the text through unchanged.
                        if (valueConv.Values != null && valueConv.Exclusive)
                        {
                            try
                            {
                                // The key from ConvertBack must parse as an int on the next line;
                                // a non-numeric key or a converter exception drops into the catch
                                // and blanks the cell.
                                var value = column.ValueConverter.ConvertBack(cols[i], column.DataType, null, null).ToString();
                                if (cols[i] == column.ValueConverter.Convert(int.Parse(value), typeof(string), null, null).ToString())
                                {
                                    cols[i] = value;
                                }
                                else
                                {
                                    cols[i] = " ";
                                }
                            }
                            catch (Exception ex)
                            {
                                cols[i] = " ";
                                // Failures are swallowed per cell so that one bad cell does not
                                // stop the rest of the paste.
                                AlriDex.Common.ExceptionUtility.DebugException(ex);
                            }
                        }
                    }
                }
                lines[line] = string.Join("\t", cols);
            }
            try
            {
                // The rewritten text is put on the clipboard only for the duration of
                // gridEx.Paste, which reads from the clipboard.
                System.Windows.Forms.Clipboard.SetDataObject(string.Join(Environment.NewLine, lines));
                gridEx.Paste();
            }
            finally
            {
                // Runs in finally so the user's original clipboard text comes back even if the
                // paste throws; an ExternalException from a busy clipboard is ignored at this
                // point.
                try
                {
                    System.Windows.Forms.Clipboard.SetDataObject(oldClipboardText);
                }
                catch (System.Runtime.InteropServices.ExternalException) { }
            }
            WM.IsViewPageDataContextChanged = true;

            // Marking the command handled stops the Paste command from routing any further.
            e.Handled = true;

            _logger.LogInformation(AlriDex.Common.ReflectionUtility.GetCurrentMethodName(1));
        }

        /// <summary>
        /// Enables paste only when the grid is editable, the selection has valid rows and columns,
        /// the top and bottom rows are writable, at least one selected cell is editable or sits in
        /// a key column, the selection is not a row selection, and the clipboard is readable. Every
        /// early return leaves CanExecute false.
        /// </summary>
        private void pasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            bool isEnable = false;
            e.CanExecute = false;

            var gridEx = c1grdStructure;
            if (gridEx == null || gridEx.IsReadOnly || gridEx.Selection.Row < 0 || gridEx.Selection.Column < 0)
            { return; }
            if (gridEx.Selection.TopRow < 0 || gridEx.Selection.BottomRow < 0)
            { return; }
            // Only the boundary rows are checked here; rows in between are checked one by one in
            // the loop below.
            if (gridEx.Rows[gridEx.Selection.TopRow].IsReadOnly || gridEx.Rows[gridEx.Selection.BottomRow].IsReadOnly)
            { return; }

            for (int row = gridEx.Selection.TopRow; row <= gridEx.Selection.BottomRow; row++)
            {
                if (!gridEx.Rows[row].IsReadOnly)
                {
                    for (int col = gridEx.Selection.LeftColumn; col <= gridEx.Selection.RightColumn; col++)
                    {
                        if (!gridEx.Rows[row].IsReadOnly
                            && gridEx.GetCellFactory() is C1FlexGridCellFactry)
                        {
                            C1FlexGridCellFactry cellFactrory = gridEx.GetCellFactory() as C1FlexGridCellFactry;
                            // Key columns (方位 and 記号, per makeHeader) count as pasteable even when
                            // IsReadOnlyCell would report them read-only, for example 記号 on a row
                            // whose StructureName is still empty.
                            if (cellFactrory.KeyCols.ContainsKey(gridEx.Columns[col].Index))
                            {
                                isEnable = true;
                            }
                            // A missing IsReadOnlyCell callback is treated as every cell being
                            // editable.
                            if (cellFactrory == null || cellFactrory.IsReadOnlyCell == null || !cellFactrory.IsReadOnlyCell(row, col))
                            {
                                isEnable = true;
                            }
                        }
                    }
                }
            }
            if (!isEnable) { return; }
            // Full-row selections disable this cell-level paste.
            if (PresentationUtility.IsRowSelect(gridEx)) { return; }

            // クリップボードのデータを貼り付け可能なデータにできない場合
            try
            {
                // Reading the clipboard can throw COMException while another process holds it;
                // that case also disables paste.
                if (Clipboard.GetDataObject() == null) { return; }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return;
            }

            // 行貼り付け時
            if (BrarerexCommand.RowCopyJsonList != null
                    && BrarerexCommand.RowCopyJsonList.Count > 0
                    && !string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyType)
                    && gridEx.ItemType.Name == BrarerexCommand.RowCopyType)
            {
                // When a row copy of this grid's item type is pending and the clipboard still
                // holds exactly the RowCopyText, cell paste stays disabled.
                try
                {
                    // 1行目が（行選択時と同様）完全一致だったら制御を抜ける
                    if (!string.IsNullOrWhiteSpace(BrarerexCommand.RowCopyText)
                            && Clipboard.GetText() == BrarerexCommand.RowCopyText)
                    {
                        return;
                    }
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    return;
                }
            }
            e.CanExecute = true;
        }
        #endregion

        #region メソッド

        /// <summary>
        /// ファイル読込み後に発生します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileLoaded(Object sender, EventArgs e)
        {
            // ModelのIsCalcStructureEnabledに基づいて計算対象列を表示
            c1grdStructure.Columns[0].Visible = BM.DocData.Information.IsCalcStructureEnabled;
        }

        /// <summary>
        /// 画面遷移時に発生します。
        /// </summary>
        public override void OnNavigating(System.Object sender, AppWindowManagerEventArgs e)
        {
            // Only navigation whose source is exactly a RoomRegistPage rebuilds the converter; a
            // derived page type would not match this type comparison.
            if (e.OriginalSource.GetType() != typeof(RoomRegistPage)) { return; }

            // Rebuilt on every such navigation, so the 非空調隣室 choices reflect the room data as it
            // stands at that moment.
            Dictionary<int, string> dict = BM.PageData.RoomRegist.Room.GetValueConverterNonAirconRoom();
            c1grdStructure.Columns[(int)ColItem.非空調隣室].ValueConverter = new ColumnValueConverter(dict);
            
        }

        /// <summary>
        /// キーボードフォーカスを失う前に発生します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void C1grdStructure_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Setting Handled on this preview event keeps keyboard focus on the grid. This happens
            // only when focus leaves c1grdStructure for something that is not another C1FlexGrid
            // (or returns to a grid with the same name) while the selected column holds a Boolean.
            var gridEx = c1grdStructure;
            if (gridEx == null) { return; }
            if (!(gridEx.CollectionView is System.ComponentModel.IEditableCollectionView)) { return; }
            C1FlexGrid oldGrid = e.OldFocus as C1FlexGrid;
            if (oldGrid == null) { return; }
            if (oldGrid.Name != "c1grdStructure") { return; }
            C1FlexGrid newGrid = e.NewFocus as C1FlexGrid;
            // Moving focus to a different named grid is allowed through.
            if (newGrid != null && newGrid.Name != "c1grdStructure") { return; }
            Column column = gridEx.Columns[gridEx.Selection.Column];
            if (column.DataType == typeof(Boolean))
            { e.Handled = true; }
        }
        /// <summary>
        /// データコンテキストが変更されると、発生します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void C1grdStructure_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The data context is expected to be a List<RoomDc>; any other type, an empty list, or
            // null counts as no room, and only the first element is used.
            var oldRoomDcs = e.OldValue as List<RoomDc>;
            var newRoomDcs = e.NewValue as List<RoomDc>;
            RoomDc oldRoomDc = (oldRoomDcs == null || oldRoomDcs.Count == 0 ? null : oldRoomDcs[0]);
            RoomDc newRoomDc = (newRoomDcs == null || newRoomDcs.Count == 0 ? null : newRoomDcs[0]);

            // Reference comparison, so rebinding to the same room object changes no listeners.
            if (oldRoomDc == newRoomDc) { return; }  // 処理不要な場合は制御を戻す
            // While input is locked the listeners are not moved at all.
            if (DataManagementSys.IsInputLock) { return; }  // ロック中

            // バインド先が変更された
            if (oldRoomDc != null)
            {
                // Detaches from every structure of the old room, so edits there no longer trigger
                // a re-mark on this page.
                oldRoomDc.StructureItemsSource.ForEach(s =>
                {
                    StructureCollectionChanged(s);
                });
            }
            if (newRoomDc != null)
            {
                newRoomDc.StructureItemsSource.ForEach(s =>
                {
                    StructureCollectionChanged(s, isAdd: true);
                });
                // Re-marks the new room's walls once its structures are being listened to.
                UpdateGlassAreaCell();
            }
        }

        /// <summary>
        /// 外壁、窓を追加・削除した際のイベントリスナ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // All of this work runs only under the 登録順 sort kind; under any other sort kind row
            // changes are not handled here.
            if (RoomListDc.StructureSortKind == StructureSortType.登録順)
            {
                // 追加・削除のイベント以外は不要
                if (e.Action != NotifyCollectionChangedAction.Add && e.Action != NotifyCollectionChangedAction.Remove)
                {
                    return;
                }
                
                // The room is looked up by RoomDc.RoomID; if several rooms match, the first one is
                // used.
                var roomDc = BM.PageData.RoomRegist.Room.RoomItemSource.FindAll(item => item.ID == RoomDc.RoomID).FirstOrDefault();
                if (roomDc != null &&
                    roomDc.DraftLoadSashCalcCategory == SashDraftCalcType.計算する)
                {
                    // Runs before the input-lock check, so the draft volume text is refreshed even
                    // while input is locked.
                    int sashDraftVolumeSummer = RoomDc.GetSashDraftVolume(roomDc.ID, SeasonType.夏期);
                    int sashDraftVolumeWinter = RoomDc.GetSashDraftVolume(roomDc.ID, SeasonType.冬期);
                    // For example, summer 120 and winter 80 produce "夏期=120 冬期=80".
                    roomDc.DraftLoadSashAirVolume = string.Format("夏期={0} 冬期={1}", sashDraftVolumeSummer, sashDraftVolumeWinter);
                }
                
                // 入力ロック時は何もしない
                if (DataManagementSys.IsInputLock) { return; }

                // 処理対象の行を取得
                var items = e.NewItems ?? e.OldItems;
                // Add and Remove are the only actions that reach here; the null check covers an
                // event raised without an item list.
                if (items == null) { return; }

                // 処理対象の行のStructureDcに対して削除・追加の処理を行う
                bool isAdd = e.Action == NotifyCollectionChangedAction.Add;
                // The items are grid Row objects, and the StructureDc sits in each Row's DataItem.
                foreach (Row row in items)
                {
                    StructureDc structure = row.DataItem as StructureDc;
                    if (structure != null)
                    {
                        StructureCollectionChanged(structure, isAdd);
                    }
                }
                // Re-marks after rows are added or removed, because the per-direction glass sums
                // and candidate walls may have changed.
                UpdateGlassAreaCell();
            }
        }


        /// <summary>
        /// セルの入力が確定したときに発生します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void C1grdStructure_CellEditEnded(object sender, CellEditEventArgs e)
        {
            C1FlexGrid grid = sender as C1FlexGrid;
            if (grid == null)
            { return; }

            var itemSource = grid.ItemsSource;
            // Both the row and the column are taken from the current selection, not from the event
            // arguments.
            var lastRowIndex = grid.Selection.Row;
            StructureDc structureDc = grid.Rows[lastRowIndex].DataItem as StructureDc;

            // ソートタイプが設定されていなければソートしない
            if (grid.Selection.Column == (int)ColItem.記号
                && RoomListDc.StructureSortKind != StructureSortType.登録順)
            {
                // After the 記号 cell of a row is edited under a non-registration sort kind, the row
                // is relocated by setItemsSource.
                setItemsSource(grid, structureDc, lastRowIndex);
            }
        }
        #endregion

        #region イベント
        /// <summary>
        /// ボタンクリックイベントです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Writes the per-direction glass sums into the GlassArea of the deductible walls. In
            // each direction that has glass, the chosen wall gets the sum and every other
            // deductible wall gets zero; deductible walls facing a direction with no glass get
            // zero. Example: N walls with IDs 5 and 7 and N glass areas 2.0 and 1.5 give
            // DeductStructureID 5, so wall 5 gets 3.5 and wall 7 gets 0.
            var firstRoomDc = BM.PageData.RoomRegist.Room.RoomItemSource.FirstOrDefault(x => x.ID == RoomDc.RoomID);
            var structureListDc = firstRoomDc?.StructureItemsSource?.Where(x => this.isDeductTarget(x))?.ToList();
            // No matching room (or no structure list) means there is nothing to update.
            if (structureListDc == null) {
                return;
            }

            var windowAreaUpdateInfos = this.GetWindowAreaUpdateInfos();

            // Exits without asking when no direction has a target wall and no deductible wall
            // already holds a nonzero GlassArea, because the update would change nothing.
            if (!windowAreaUpdateInfos.Any(x => x.DeductStructureID > 0)
                    && !structureListDc.Any(x => x.GlassArea > decimal.Zero)) {
                return;
            }

            // Only OK proceeds; Cancel or closing the box leaves every value as it was.
            if (MessageBox.Show("差し引く窓面積を更新します。よろしいですか？\r\n\r\n入力済みの差し引く窓面積は上書きされます。\r\n同じ方位に複数の外壁、屋根、ピロティ床がある場合は、\r\n必要に応じて手動で修正してください。", "確認", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK) {
                return;
            }

            var structureListDcGroupByDirection = structureListDc.GroupBy(x => x.Direction).ToDictionary(g => g.Key, g => g.ToList());

            foreach (var windowAreaUpdateInfo in windowAreaUpdateInfos) {
                // Directions that have glass but no deductible structure in this list are skipped.
                if (structureListDcGroupByDirection.TryGetValue(windowAreaUpdateInfo.Direction, out var directionStructures)) {
                    foreach (var row in directionStructures) {
                        if (row.ID == windowAreaUpdateInfo.DeductStructureID) {
                            row.GlassArea = windowAreaUpdateInfo.WindowArea;
                        }
                        else {
                            row.GlassArea = decimal.Zero;
                        }
                    }
                }
            }

            var windowAreaUpdateDirections = windowAreaUpdateInfos.Select(x => x.Direction).ToHashSet();
            foreach (var structureDc in structureListDc) {
                if (!windowAreaUpdateDirections.Contains(structureDc.Direction)) {
                    structureDc.GlassArea = decimal.Zero;
                }
            }

            // Re-evaluates the marks against the values just written, so the chosen walls now
            // match their direction's sum.
            this.SetMatchedState(windowAreaUpdateInfos, true);

            WM.IsViewPageDataContextChanged = true;
        }

        /// <summary>
        /// データ変更イベントメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to "Total" re-marks the walls; all other property changes are ignored.
            if(e.PropertyName == "Total")
            {
                UpdateGlassAreaCell();
                WM.IsViewPageDataContextChanged = true;
            }
        }


        /// <summary>
        /// 保存後に発生するイベントです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSaved(object sender, EventArgs e)
        {
        }
        #endregion

        #region パブリック関数

        /// <summary>
        /// 構造のプロパティ変更リスナを登録・解除します。
        /// </summary>
        /// <param name="structure"></param>
        /// <param name="isAdd"></param>
        public void StructureCollectionChanged(StructureDc structure, bool isAdd = false)
        {
            // A null structure is ignored for both attach and detach.
            if (structure == null) return;
            if (isAdd)
            {
                // 追加時
                // リスナを削除してからリスナを追加（多重登録防止）
                structure.PropertyChanged -= Vm_PropertyChanged;
                // Removing the handler first makes repeated attach calls leave a single
                // subscription, because removing a handler that is not attached has no effect.
                structure.PropertyChanged += Vm_PropertyChanged;
            }
            else
            {
                // リスナを削除
                structure.PropertyChanged -= Vm_PropertyChanged;
            }
        }
        
        /// <summary>
        /// Recomputes the per-direction glass sums and re-marks the walls without writing any
        /// GlassArea values.
        /// </summary>
        public void UpdateGlassAreaCell()
        {
            var updateInfos = this.GetWindowAreaUpdateInfos();

            this.SetMatchedState(updateInfos);            
        }

        private void makeHeader()
        {
            var grid = c1grdStructure;

            GridPanel header = grid.ColumnHeaders;  //ヘッダ
            int row = 0, col = 0;

            // The header row is made three times its height so the multi-line labels below fit.
            header.Rows[row].Height = header.Rows[row].ActualHeight * 3;

            // One character per line keeps this label narrow enough for the check column.
            header[row, col++] = "計" + "\r\n" + "算" + "\r\n" + "対" + "\r\n" + "象";
            header[row, col++] = "方位";
            header[row, col++] = "記号";
            header[row, col++] = "幅" + "\r\n" + "[m]";
            header[row, col++] = "高さ" + "\r\n" + "(奥行)" + "\r\n" + "[m]";
            header[row, col++] = "面積" + "\r\n" + "[m²]";
            header[row, col++] = "差し引く" + "\r\n" + "窓面積" + "\r\n" + "[m²]";
            header[row, col++] = "合計" + "\r\n" + "[m²]";
            header[row, col++] = "ひさし" + "\r\n" + "記号";
            header[row, col++] = "ルーバー" + "\r\n" + "記号";

            header[row, col++] = "非空調隣室";
            header[row, col++] = "地中深さ";
            header[row, col++] = "備考";


            // The row header is reset to one 30-wide centred column, where the wrapper shows row
            // numbers (IsDispRowNumber).
            GridPanel rheader = grid.RowHeaders;
            rheader.Columns.Clear();
            rheader.Columns.Add(new Column());
            rheader.Columns[0].Width = new GridLength(30);
            rheader.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

            // The wrapper is configured with an object initializer and applied to the grid by
            // Initialize; KeyCols maps column indexes to StructureDc property names.
            new C1FlexGridEx(grid)
            {
                IsDispRowNumber = true
            ,   IsMultiRowSelect = true

            ,   KeyCols = { { (int)ColItem.方位, nameof(StructureDc.Direction) }
                            ,   { (int)ColItem.記号, nameof(StructureDc.StructureType) }}
            ,   IsReadOnlyCell = (int rowR, int colR) =>
                {
                    var sd = (grid.Rows[rowR].DataItem as StructureDc);
                    // A row without a StructureName allows input only in 方位; every other column is
                    // read-only until a 記号 is set.
                    if (string.IsNullOrEmpty(sd.StructureName))
                    {
                        if (colR == (int)ColItem.方位)
                        {
                            return false;
                        }
                        return true;
                    }

                    // Examples: glass facing E can take ひさし and ルーバー, glass facing N or S cannot,
                    // and walls never can; 合計 is always read-only; 差し引く窓面積 is read-only only for
                    // glass.
                    switch ((ColItem)colR)
                    {
                        case ColItem.差し引く窓面積: // 差し引く窓面積
                            if (sd.StructureType == ComponentTypes.窓ガラス)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        case ColItem.合計: // 合計
                            return true;
                        case ColItem.ひさし記号: // ひさし
                        case ColItem.ルーバー記号: // ﾙｰﾊﾞｰ
                            if (sd.StructureType == ComponentTypes.窓ガラス)
                            {
                                if (sd.Direction == DirectionTypes.N
                                    || sd.Direction == DirectionTypes.S)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            return true;
                        // 非空調隣室 is editable only for 屋根 and ピロティ床, and 地中深さ only for 地中壁 and 土間床.
                        case ColItem.非空調隣室: // 非空調隣室
                            if (sd.StructureType == ComponentTypes.屋根
                                || sd.StructureType == ComponentTypes.ピロティ床)
                            {
                                return false;
                            }
                            return true;
                        case ColItem.地中深さ: // 地中深さ
                            if (sd.StructureType == ComponentTypes.地中壁
                                || sd.StructureType == ComponentTypes.土間床)
                            {
                                return false;
                            }
                            return true;
                    }
                    // Columns not listed in the switch (対象, 幅, 高さ, 面積, 備考, and 方位 and 記号 on named
                    // rows) stay editable.
                    return false;
                }

            ,   SearchCols = { { (int)ColItem.方位, SearchDirection }
                                ,   { (int)ColItem.記号, SearchStructure }
                                ,   { (int)ColItem.差し引く窓面積, InputGlassArea }
                                ,   { (int)ColItem.ひさし記号, SearchWindowRoof }
                                ,   { (int)ColItem.ルーバー記号, SearchLouver } }

            ,   EnterNoSearchCols = { (int)ColItem.差し引く窓面積 }

            }.Initialize();
        }

        /// <summary>
        /// Opens the direction picker next to the cell, starting from the cell's current direction.
        /// </summary>
        private void SearchDirection(int row, int col, Point viewPoint)
        {
            C1FlexGrid grid = c1grdStructure;
            object rtnValue = grid[row, (int)ColItem.方位];
            DirectionTypes baseDirection = DirectionTypes.なし;

            if (rtnValue != null && rtnValue.ToString().Length > 0)
            {
                // Case-insensitive parse of the cell text; an empty or null cell starts the picker
                // at なし.
                baseDirection = (DirectionTypes)Enum.Parse(typeof(DirectionTypes), rtnValue.ToString(), true);
            }
            SearchDirectionWindow w = new SearchDirectionWindow(baseDirection);
            w.WindowStartupLocation = WindowStartupLocation.Manual;
            viewPoint = PresentationUtility.GetWindowPoint(this.c1grdStructure.Rows[row].ActualHeight, w, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), w, viewPoint);
            w.Show();
            // The Closing handler is attached after Show; because Show does not block, it is still
            // in place when the window closes.
            w.Closing += (object o, CancelEventArgs e) =>
            {
                SearchDirectionWindow window = o as SearchDirectionWindow;
                if (window != null && window.IsSelected)
                {
                    // Choosing なし stores null in the cell instead of the enum value.
                    grid[row, (int)ColItem.方位] = (w.SelectedID == DirectionTypes.なし ? null : w.SelectedID);
                    WM.IsViewPageDataContextChanged = true;
                    // The selection moves to the next column, 記号.
                    grid.Select(row, (int)ColItem.方位 + 1);
                }
            };
        }


        /// <summary>
        /// Opens the structure picker with the cell's current 記号, using an empty string when the
        /// cell is null.
        /// </summary>
        private void SearchStructure(int row, int col, Point viewPoint)
        {
            var grid = c1grdStructure;
            object rtnValue = grid[row, (int)ColItem.記号];
            if(rtnValue == null)
            {
                rtnValue = "";
            }
            SearchStructureWindow w = new SearchStructureWindow(rtnValue.ToString());
            w.WindowStartupLocation = WindowStartupLocation.Manual;
            viewPoint = PresentationUtility.GetWindowPoint(this.c1grdStructure.Rows[row].ActualHeight, w, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), w, viewPoint);
            w.Show();
            w.Closing += (object o, CancelEventArgs e) =>
            {
                SearchStructureWindow window = o as SearchStructureWindow;
                if (window != null && window.IsSelected)
                {
                    // Under a non-registration sort kind the name is set on the item itself and
                    // the row is relocated; under 登録順 it is written through the grid cell.
                    if (RoomListDc.StructureSortKind != StructureSortType.登録順)
                    {
                        StructureDc structure = grid.Rows[row].DataItem as StructureDc;
                        structure.StructureName = w.SelectedName;
                        setItemsSource(grid, structure, row);
                    }
                    else
                    {
                        grid[row, (int)ColItem.記号] = w.SelectedName;
                    }
                    WM.IsViewPageDataContextChanged = true;

                    // The selection is placed on the 幅 column at the original row index.
                    grid.Select(row, (int)ColItem.記号 + 1);
                }
            };
        }

        /// <summary>
        /// 列の値を変更したときに設定したソート順に沿うように参照リストを並び替える。
        /// </summary>
        private void setItemsSource(C1FlexGrid grid, StructureDc product, int row)
        {
            // 記号が未入力の場合はソートしない
            if (string.IsNullOrEmpty(product.StructureName))
            {
                // Rows without a 記号 are never moved.
                return;
            }

            // 現在の行番号と、更新を行った行のソート番号が異なる場合
            if (product.SortIndex != row)
            {
                // ソート番号を更新
                setSortIndex(row);
            }

            // The items source must be an IList<StructureDc> so that an item can be removed and
            // inserted in place.
            var itemSource = grid.ItemsSource as IList<StructureDc>;
            int orgIndex = itemSource.IndexOf(product);
            // -1 means no other named row exists, so a row that has to move goes to index 0.
            int newIndex = -1;

            StructureDc lastStructure = itemSource.LastOrDefault(x => x != product && !string.IsNullOrEmpty(x.StructureName));
            if (lastStructure != null)
            {
                newIndex = itemSource.IndexOf(lastStructure);
            }

            // Moves the item up to just after the last other named item, and only when it
            // currently sits below it. Example: [A, B, empty, P] with P at 3 and B at 1 becomes
            // [A, B, P, empty].
            if (orgIndex > newIndex)
            {
                itemSource.RemoveAt(orgIndex);
                itemSource.Insert(newIndex + 1, product);
            }
        }

        /// <summary>
        /// ソート順を更新。
        /// 記号で値が変更されている場合は連動してソート番号を更新するため
        /// 選択している行以外のソート番号も更新しておく。
        /// </summary>
        /// <param name="row">現在値を変更している行</param>
        private void setSortIndex(int row)
        {
            // 現在値を変更している行
            var grid = c1grdStructure;
            // The edited row gets its own index as SortIndex, and unnamed rows directly above it
            // get theirs. Example: editing row 4, where rows 3 and 2 are blank and row 1 is named,
            // sets SortIndex 4, 3 and 2 and leaves row 1 unchanged.
            StructureDc structure = grid.Rows[row].DataItem as StructureDc;
            structure.SortIndex = row;

            // 現在値を変更している行より前の行
            for (int sortRow = row - 1; sortRow > -1; sortRow--)
            {
                structure = grid.Rows[sortRow].DataItem as StructureDc;
                if (!string.IsNullOrEmpty(structure.StructureName))
                {
                    break;
                }

                structure.SortIndex = sortRow;
            }
        }

        /// <summary>
        /// 差し引く窓面積セルのダイアログを表示し、
        /// ガラス面積の値をセルに入力します。
        /// </summary>
        private void InputGlassArea(int row, int col, Point viewPoint)
        {
            C1FlexGrid grid = c1grdStructure;
            // This needs a concrete List<StructureDc> for FindAll; any other source type makes the
            // method do nothing.
            var itemSource = grid.ItemsSource as List<StructureDc>;
            if(itemSource == null) { return; }
            // For walls this fills the glass sum; 屋根, ピロティ床 and 土間床 only move the selection, and
            // every other type does nothing.
            ComponentTypes structureType = (grid.Rows[row].DataItem as StructureDc).StructureType;
            switch (structureType)
            {
                case ComponentTypes.外壁:
                case ComponentTypes.地中壁:
                case ComponentTypes.内壁:
                    object direction = grid[row, (int)ColItem.方位];
                    decimal area = 0;
                    // Sums Area over the glass rows that face the same direction as this row and
                    // have an Area value. Example: two N glass rows of 1.2 and 0.8 give 2.0.
                    itemSource.FindAll(item => item.Direction == (DirectionTypes)Enum.Parse(typeof(DirectionTypes), direction.ToString(), true)
                                            && item.StructureType == ComponentTypes.窓ガラス
                                            && item.Area.HasValue
                                            ).ForEach(gls=> { area += gls.Area.Value; });
                    // The cell is written, and the change flag raised, only when the boxed value
                    // actually differs from the new sum.
                    if (!object.Equals(grid[row, (int)ColItem.差し引く窓面積], area)) 
                    {
                        grid[row, (int)ColItem.差し引く窓面積] = area;
                        WM.IsViewPageDataContextChanged = true;
                    }
                    // The selection moves down only while the next row stays under
                    // Constant.MaxRoomStructureCount.
                    if(row + 1 < Constant.MaxRoomStructureCount)
                    {
                        grid.Select(row + 1, (int)ColItem.方位);
                    }
                    break;
                case ComponentTypes.屋根:
                case ComponentTypes.ピロティ床:
                    grid.Select(row     //現在行
                                , (int)ColItem.非空調隣室);
                    break;
                case ComponentTypes.土間床:
                    grid.Select(row//現在行
                            , (int)ColItem.地中深さ);
                    break;
            }
        }

        /// <summary>
        /// ひさし記号セルのダイアログを表示し、ひさしの名称をセルに入力します。
        /// </summary>
        private void SearchWindowRoof(int row, int col, Point viewPoint)
        {
            C1FlexGrid grid = c1grdStructure;
            object rtnValue = grid[row, (int)ColItem.ひさし記号];
            if (rtnValue == null)
            {
                rtnValue = "";
            }
            // The same dialog is used for louvers; the second argument is true here and false in
            // SearchLouver.
            SearchWindowRoofWindow searchWindowRoofWindow = new SearchWindowRoofWindow(rtnValue.ToString(), true);
            searchWindowRoofWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            viewPoint = PresentationUtility.GetWindowPoint(this.c1grdStructure.Rows[row].ActualHeight, searchWindowRoofWindow, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), searchWindowRoofWindow, viewPoint);
            searchWindowRoofWindow.Show();
            searchWindowRoofWindow.Closing += (object o, CancelEventArgs e) =>
            {
                SearchWindowRoofWindow window = o as SearchWindowRoofWindow;
                if (window != null && window.IsSelected)
                {
                    // Choosing "(なし)" clears the cell to null.
                    grid[row, (int)ColItem.ひさし記号] = (searchWindowRoofWindow.SelectedName == "(なし)" ? null : searchWindowRoofWindow.SelectedName);
                    WM.IsViewPageDataContextChanged = true;
                    if (row + 1 < Constant.MaxRoomStructureCount)
                    {
                        grid.Select(row + 1, (int)ColItem.方位);
                    }
                    // Invalidate redraws the grid so the cells whose editability depends on this
                    // value are redrawn.
                    grid.Invalidate();
                }
            };
        }

        /// <summary>
        /// ルーバー記号セルのダイアログを表示し、ルーバーの名称をセルに入力します。
        /// </summary>
        private void SearchLouver(int row, int col, Point viewPoint)
        {
            C1FlexGrid grid = c1grdStructure;
            object rtnValue = grid[row, (int)ColItem.ルーバー記号];
            if (rtnValue == null)
            {
                rtnValue = "";
            }
            // Same flow as SearchWindowRoof, but with the dialog's second argument set to false
            // and writing into the ルーバー記号 column.
            SearchWindowRoofWindow searchWindowRoofWindow = new SearchWindowRoofWindow(rtnValue.ToString(), false);
            searchWindowRoofWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            viewPoint = PresentationUtility.GetWindowPoint(this.c1grdStructure.Rows[row].ActualHeight, searchWindowRoofWindow, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), searchWindowRoofWindow, viewPoint);
            searchWindowRoofWindow.Show();
            searchWindowRoofWindow.Closing += (object o, CancelEventArgs e) =>
            {
                SearchWindowRoofWindow window = o as SearchWindowRoofWindow;
                if (window != null && window.IsSelected)
                {
                    // Choosing "(なし)" clears the cell to null.
                    grid[row, (int)ColItem.ルーバー記号] = (searchWindowRoofWindow.SelectedName == "(なし)" ? null : searchWindowRoofWindow.SelectedName);
                    WM.IsViewPageDataContextChanged = true;
                    if (row + 1 < Constant.MaxRoomStructureCount)
                    {
                        grid.Select(row + 1, (int)ColItem.方位);
                    }
                    grid.Invalidate();
                }
            };
        }

        /// <summary>
        ///　方位ごとの窓面積と、窓面積を差し引く構造を取得します。
        /// </summary>
        private List<WindowAreaUpdateInfo> GetWindowAreaUpdateInfos()
        {
            // Returns one entry per direction that has at least one glass row, holding that
            // direction's summed glass Area and the ID of the wall to deduct it from, or 0 when no
            // deductible wall faces that direction. Example: E glass of 1.2 and 0.8, with E walls
            // ID 9 (SortIndex 3) and ID 4 (SortIndex 1), gives 2.0 and ID 9 under 登録順, or ID 4
            // otherwise.
            var updateInfos = new List<WindowAreaUpdateInfo>();

            var structureListDc = BM.PageData.RoomRegist.Room.RoomItemSource.FirstOrDefault(x => x.ID == RoomDc.RoomID)?.StructureItemsSource;
            if (structureListDc == null) {
                return updateInfos;
            }

            // nullを除外
            var nullcheck = structureListDc.Where(x => x != null).ToList();

            // Grouping only the glass rows by direction means a direction with walls but no glass
            // gets no entry.
            using (var directionGroups = nullcheck.Where(x => x.StructureType == ComponentTypes.窓ガラス).ToList().GroupBy(x => x.Direction).GetEnumerator()) {
                while (directionGroups.MoveNext()) {
                    var directionGroup = directionGroups.Current;

                    var updateInfo = new WindowAreaUpdateInfo() {
                        Direction = directionGroup.Key,
                        WindowArea = directionGroup.Sum(x => AlriDex.Common.ConvertUtility.ToDecimal(x.Area))
                    };

                    // Candidate walls here are not filtered by StructureName; the marking pass
                    // uses named structures only.
                    var targetWallStructures = nullcheck.Where(x => x.Direction == directionGroup.Key && this.isDeductTarget(x));
                    var targetWallStructure = RoomListDc.StructureSortKind == StructureSortType.登録順 ? targetWallStructures.FirstOrDefault() : targetWallStructures.OrderBy(x => x.SortIndex).FirstOrDefault();

                    updateInfo.DeductStructureID = targetWallStructure?.ID ?? 0;

                    updateInfos.Add(updateInfo);
                }
            }

            return updateInfos;
        }

        /// <summary>
        /// Sets IsMarked on every named structure: non-deductible rows are never marked; a wall
        /// whose GlassArea exactly equals its direction's glass sum is unmarked; the other walls in
        /// a direction that already has a match, and walls in directions without glass, are marked
        /// only if their GlassArea is nonzero; and every wall in a direction with glass but no
        /// match is marked.
        /// </summary>
        private void SetMatchedState(List<WindowAreaUpdateInfo> updateInfos, bool isButtonClick = false)
        {
            var grid = c1grdStructure;

            var structureList = BM.PageData.RoomRegist.Room.RoomItemSource.FirstOrDefault(x => x.ID == RoomDc.RoomID)?.StructureItemsSource;
            if (structureList == null) { return; }

            var enableSructureList = structureList.Where(x => x != null).ToList().Where(x => !string.IsNullOrWhiteSpace(x.StructureName)).ToList();
            var sortedStructureList = (RoomListDc.StructureSortKind == StructureSortType.登録順) ? enableSructureList.ToList() : enableSructureList.OrderBy(x => x.SortIndex).ToList();
            var deductableStructures = sortedStructureList.Where(this.isDeductTarget).ToHashSet();

            // Directions are unique keys here because the entries come from a GroupBy on
            // direction.
            var updateInfoDictionary = updateInfos.ToDictionary(x => x.Direction);
            var deductStructureDictionary = deductableStructures.GroupBy(x => x.Direction).ToDictionary(g => g.Key, g => g.ToList());
            var deductedStructures = new List<StructureDc>();
            foreach (var updateInfo in updateInfos) {
                if (deductStructureDictionary.TryGetValue(updateInfo.Direction, out var deductedDirectionStructures)) {
                    // The match is an exact equality between GlassArea and the sum. Example: N
                    // glass sum 3.5 with N walls at 3.5 and 0 leaves both unmarked; if the first
                    // held 3.0 instead, neither matches and both are marked.
                    var deductedStructure = deductedDirectionStructures.FirstOrDefault(x => x.GlassArea == updateInfo.WindowArea);
                    if (deductedStructure != null) {
                        deductedStructures.Add(deductedStructure);
                    }
                }
            }

            foreach (var structure in sortedStructureList) {
                if (!deductableStructures.Contains(structure)) {
                    structure.IsMarked = false;
                }
                else if (!updateInfoDictionary.TryGetValue(structure.Direction, out _)) {
                    // There is no glass in this direction, so any nonzero deduction is marked.
                    structure.IsMarked = !(structure.GlassArea == decimal.Zero);
                }
                else if (deductedStructures.Contains(structure)) {
                    structure.IsMarked = false;
                }
                else if (deductedStructures.Any(x => x.Direction == structure.Direction)) {
                    structure.IsMarked = !(structure.GlassArea == decimal.Zero);
                }
                else {
                    structure.IsMarked = true;
                }
            }

            // Invalidate redraws the grid so the new IsMarked values show.
            grid.Invalidate();
        }

        /// <summary>
        /// 外壁, 地中壁 and 内壁 are the only structure types that glass area is deducted from; everything
        /// else returns false.
        /// </summary>
        private bool isDeductTarget(StructureDc structure)
        {
            switch (structure.StructureType)
            {
                case ComponentTypes.外壁:
                case ComponentTypes.地中壁:
                case ComponentTypes.内壁:
                    return true;
                default:
                    return false;
            }
        }

        #endregion
        /// <summary>
        /// One entry per glass direction: the summed window area, and the ID of the wall to deduct
        /// it from, where 0 means none.
        /// </summary>
        class WindowAreaUpdateInfo
        {
            public DirectionTypes Direction { get; set; }

            public decimal? WindowArea { get; set; }

            public int DeductStructureID { get; set; }
        }
    }
}

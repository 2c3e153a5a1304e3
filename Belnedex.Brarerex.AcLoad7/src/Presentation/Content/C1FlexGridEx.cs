/*
 * Wraps one C1FlexGrid passed to the constructor and adds editing, selection, search and display
 * behaviour to it. Initialize configures the header panels and the marquee, installs a
 * C1FlexGridCellFactry that receives this object's public settings, and subscribes the grid event
 * handlers, so those settings must be assigned before Initialize runs. The edit handlers pass
 * state through shared fields: Editor_GotFocus records the starting text in editValue,
 * PrepareCellForEdit saves the window's IsViewPageDataContextChanged flag, CellEditEnding clears
 * the saved flag when the text changed, and CellEditEnded writes back any flag still saved. The
 * focus and items-source handlers save and restore the selection in lastSelection and switch
 * selection brushes, while SelectionChanged posts a sum notification.
 */
using C1.WPF.FlexGrid;
using AlriDex;
using AlriDex.Common;
using AlriDex.WPF;
using AlriDex.WPF.C1;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Microsoft.VisualBasic;
using Border = System.Windows.Controls.Border;
using WPF = AlriDex.WPF;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content
{
    public partial class C1FlexGridEx
    {
        /// <summary>
        /// The logger name is the simple name of the type that declares this constructor-time call,
        /// so it is this class's name.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name);
        private C1FlexGrid grid;
        /// <summary>
        /// Both callbacks take (row, column). IsReadOnlyCell is checked here in Grid_BeginningEdit,
        /// and both are handed to the cell factory as they stand when Initialize runs, so assigning
        /// them later does not reach the factory.
        /// </summary>
        public Func<int, int, bool> IsReadOnlyRow { get; set; }
        public Func<int, int, bool> IsReadOnlyCell { get; set; }
        /// <summary>
        /// Read only by setSelectBackground; while it is null that method leaves SelectionMode as
        /// it is.
        /// </summary>
        public Func<bool> IsKeepRowSelection { get; set; }
        /// <summary>
        /// Keys are column indexes. Cells in these columns skip the IsReadOnlyCell check in
        /// Grid_BeginningEdit; the string values are not read in this class. The same dictionary
        /// instance is shared with the cell factory.
        /// </summary>
        public Dictionary<int, string> KeyCols = new Dictionary<int, string>();
        /// <summary>
        /// Maps a column index to the action that opens a search, called with row, column and the
        /// screen point under the cell editor. It runs from Enter, Space or Alt+Down in
        /// Grid_PreviewKeyDown and from a double-click.
        /// </summary>
        public Dictionary<int, Action<int, int, Point>> SearchCols = new Dictionary<int, Action<int, int, Point>>();
        /// <summary>
        /// Search columns listed here are skipped by the key-triggered search only;
        /// Grid_DoubleClick checks SearchCols alone, so a double-click still opens the search.
        /// </summary>
        public List<int> EnterNoSearchCols = new List<int>();
        public bool IsDispRowNumber = false;
        /// <summary>
        /// When false, Grid_MouseLeftButtonDown returns at once, so row-header clicks never switch
        /// the grid to RowRange selection.
        /// </summary>
        public bool IsMultiRowSelect = false;
        /// <summary>
        /// Entry i is a property path read from each row's data item into row-header column i when
        /// the items source changes; header columns beyond the list length keep their content.
        /// </summary>
        public List<string> RowHeaderBinding { get; set; } = new List<string>();
        public List<string> RowFormat { get; set; } = new List<string>();

        /// <summary>
        /// Holds the selection saved when focus leaves, or when the items source changes while
        /// unfocused, before the grid's selection is cleared; Grid_GotFocus selects it again.
        /// </summary>
        private CellRange lastSelection;

        /// <summary>
        /// The grid's original brushes are stored here so that setSelectBackground and the mouse
        /// handler can put them back after binding them to the row-header brush.
        /// </summary>
        public C1FlexGridEx(C1FlexGrid TargetGrid)
        {
            this.grid = TargetGrid;
            this.defaultCursorBackground = grid.CursorBackground;
            this.defaultSelectionBackground = grid.SelectionBackground;
        }

        /// <summary>
        /// グリッドの初期化を行います。
        /// </summary>
        public void Initialize()
        {
            logger.LogInformation(LogUtility.GetStartLog());

            #region このメソッドの内容は、C1FlexGridでなくWPFのUIElementCollectionに対するものであるべきである。

            // マージを可能とし、かつ、並べ替えを禁止します。
            System.Windows.FrameworkElement element = (System.Windows.FrameworkElement)grid.ColumnHeaders;
            // Every column-header column allows merging, cannot be dragged to reorder, and has
            // centred header text.
            for (int i = 0; i < ((System.Collections.ObjectModel.Collection<C1.WPF.FlexGrid.Column>)((GridPanel)element).Columns).Count; i++)
            {
                C1.WPF.FlexGrid.RowCol col = ((System.Collections.ObjectModel.Collection<C1.WPF.FlexGrid.Column>)((GridPanel)element).Columns)[i];
                col.AllowMerging = true;
                col.AllowDragging = false;
                col.HeaderHorizontalAlignment = HorizontalAlignment.Center;
            }

            // Row-header columns get the same three settings as the column-header columns above.
            for (int i = 0; i < ((System.Collections.ObjectModel.Collection<C1.WPF.FlexGrid.Column>)grid.RowHeaders.Columns).Count; i++)
            {
                C1.WPF.FlexGrid.RowCol col = ((System.Collections.ObjectModel.Collection<C1.WPF.FlexGrid.Column>)grid.RowHeaders.Columns)[i];
                col.AllowMerging = true;
                col.AllowDragging = false;
                col.HeaderHorizontalAlignment = HorizontalAlignment.Center;
            }

            var topLeftCells = grid.TopLeftCells;

            // j stays 0, so only the first column of the top-left panel is checked for blanks and
            // made mergeable.
            int j = 0;
            // For each top-left row index, the column-header row with the same index is made
            // mergeable.
            for (int i = 0; i < ((System.Collections.ObjectModel.Collection<C1.WPF.FlexGrid.Row>)topLeftCells.Rows).Count; i++)
            {
                ((System.Collections.ObjectModel.Collection<C1.WPF.FlexGrid.Row>)((GridPanel)element).Rows)[i].AllowMerging = true;

                // 空白の場合は表示されなくなるので、追加する。
                if ((topLeftCells[i, j] ?? "").ToString() == "")
                {
                    topLeftCells[i, j] = " ";
                }
            }
            ((System.Collections.ObjectModel.Collection<C1.WPF.FlexGrid.Column>)topLeftCells.Columns)[j].AllowMerging = true;

            // 行数を最初から見えるようにします。
            grid.Rows.DefaultSize = 30;
            // The marquee is the rectangle drawn around the current cell; LostFocus sets its
            // thickness to 0 and GotFocus sets it back to 1, and GotFocus reads that value as a
            // focus-lost marker.
            System.Windows.Shapes.Rectangle marquee = grid.Marquee;
            marquee.StrokeThickness = 1.0d;
            // マーキー矩形がグリッド枠の外側にはみ出さないように調整します。
            {
                // The margin pulls the rectangle in by the offset on each side. The two bindings
                // below route each size written to the marquee through MarqueeSize, whose setter
                // subtracts twice that offset. For example, with an offset of 2 a width of 100 is
                // stored as 96, and anything under 4 is stored as 0.
                marquee.Margin = new System.Windows.Thickness(Constant.GridMarqueeOffset);

                Binding heightBinding = new Binding("Height");
                heightBinding.Mode = BindingMode.TwoWay;
                // Height and width each bind to their own MarqueeSize instance; only one property
                // of each instance is used.
                heightBinding.Source = new MarqueeSize();
                marquee.SetBinding(Rectangle.HeightProperty, heightBinding);

                Binding widthBinding = new Binding("Width");
                widthBinding.Mode = BindingMode.TwoWay;
                widthBinding.Source = new MarqueeSize();
                marquee.SetBinding(Rectangle.WidthProperty, widthBinding);
            }

            // The factory receives the column maps by reference and the callbacks and flags as
            // values, then is installed as the grid's CellFactory; Grid_PreviewKeyDown and
            // Grid_DoubleClick later read it back from grid.CellFactory.
            var factry = new C1FlexGridCellFactry();
            factry.TargetGrid = grid;
            factry.KeyCols = KeyCols;
            factry.SearchCols = SearchCols;
            factry.EnterNoSearchCols = EnterNoSearchCols;
            factry.IsReadOnlyRow = this.IsReadOnlyRow;
            factry.IsReadOnlyCell = this.IsReadOnlyCell;
            factry.IsDispRowNumber = IsDispRowNumber;
            factry.RowHeaderBinding = RowHeaderBinding;
            factry.RowFormat = RowFormat;
            // The read-only background is set only when the full settings chain exists; otherwise
            // the factory keeps its own default.
            if (BindManager.Get() != null && BindManager.Get().Settings != null && BindManager.Get().Settings.SettingInfo != null)
            {
                factry.ReadOnlyBackground = PresentationUtility.GetBrush(BindManager.Get().Settings.SettingInfo.GridReadOnlyBackground);
            }
            grid.CellFactory = factry;
            // Saved column widths are restored only when column resizing is allowed, matching the
            // condition under which Grid_ResizedColumn saves them.
            if (grid.AllowResizing == AllowResizing.Columns || grid.AllowResizing == AllowResizing.Both)
            {
                if (BindManager.Get() != null && BindManager.Get().Settings != null && BindManager.Get().Settings.AppearanceInfo != null)
                {
                    PresentationUtility.RestoreFromAppearanceInfo(grid, grid.Name);
                }
            }

            // イベント重複防止
            {
                // Each handler is removed before it is added, so calling Initialize more than once
                // leaves a single subscription; removing a handler that is not subscribed does
                // nothing.
                grid.ResizedColumn -= new System.EventHandler<CellRangeEventArgs>(Grid_ResizedColumn);
                grid.BeginningEdit -= new System.EventHandler<CellEditEventArgs>(this.Grid_BeginningEdit);
                grid.CellEditEnded -= new System.EventHandler<CellEditEventArgs>(this.Grid_CellEditEnded);
                grid.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(Grid_PreviewKeyDown);
                grid.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(Grid_MouseLeftButtonDown);
                grid.PreviewMouseRightButtonDown -= new System.Windows.Input.MouseButtonEventHandler(Grid_PreviewMouseRightButtonDown);
                grid.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(Grid_PreviewKeyUp);
                grid.DoubleClick -= new System.Windows.Input.MouseButtonEventHandler(this.Grid_DoubleClick);
                grid.GotFocus -= new System.Windows.RoutedEventHandler(this.Grid_GotFocus);
                grid.ItemsSourceChanged -= new System.EventHandler(this.Grid_ItemsSourceChanged);
                grid.LostFocus -= new System.Windows.RoutedEventHandler(this.Grid_LostFocus);
                grid.PrepareCellForEdit -= new System.EventHandler<CellEditEventArgs>(this.Grid_PrepareCellForEdit);
                grid.CellEditEnding -= new System.EventHandler<CellEditEventArgs>(this.Grid_CellEditEnding);
                grid.SelectionChanged -= new System.EventHandler<CellRangeEventArgs>(Grid_SelectionChanged);
            }

            grid.ResizedColumn += new System.EventHandler<CellRangeEventArgs>(Grid_ResizedColumn);
            grid.BeginningEdit += new System.EventHandler<CellEditEventArgs>(this.Grid_BeginningEdit);
            grid.CellEditEnded += new System.EventHandler<CellEditEventArgs>(this.Grid_CellEditEnded);
            grid.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(Grid_PreviewKeyDown);
            grid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Grid_MouseLeftButtonDown);
            grid.PreviewMouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(Grid_PreviewMouseRightButtonDown);
            grid.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(Grid_PreviewKeyUp);
            grid.DoubleClick += new System.Windows.Input.MouseButtonEventHandler(Grid_DoubleClick);
            grid.GotFocus += new System.Windows.RoutedEventHandler(Grid_GotFocus);
            grid.ItemsSourceChanged += new System.EventHandler(Grid_ItemsSourceChanged);
            grid.LostFocus += new System.Windows.RoutedEventHandler(Grid_LostFocus);
            grid.PrepareCellForEdit += new System.EventHandler<CellEditEventArgs>(Grid_PrepareCellForEdit);
            grid.CellEditEnding += new System.EventHandler<CellEditEventArgs>(Grid_CellEditEnding);
            grid.SelectionChanged += new EventHandler<CellRangeEventArgs>(Grid_SelectionChanged);

            #endregion
            logger.LogInformation(LogUtility.GetEndLog());

        }
        /// <summary>
        /// Saves the layout keyed by grid.Name after each column resize, under the same conditions
        /// used to restore it in Initialize.
        /// </summary>
        private void Grid_ResizedColumn(object sender, CellRangeEventArgs e)
        {
            if (grid.AllowResizing == AllowResizing.Columns || grid.AllowResizing == AllowResizing.Both)
            {
                if (BindManager.Get() != null && BindManager.Get().Settings != null && BindManager.Get().Settings.AppearanceInfo != null)
                {
                    PresentationUtility.SaveToAppearanceInfo(grid, grid.Name);
                }

            }
        }

        #region 行選択
        /// <summary>
        /// Static, so it relies only on the sender and its cell factory. It acts only when the grid
        /// itself has focus, and on Alt+Down (delivered as Key.System with SystemKey Down), Enter
        /// or Space. It returns early when nothing is selected, when the factory is not a
        /// C1FlexGridCellFactry, or when the cell is read-only.
        /// </summary>
        public static void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            C1FlexGrid f = sender as C1FlexGrid;
            if (!f.IsFocused) { return; }

            if ((e.Key == Key.System && e.SystemKey == Key.Down && e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
                || e.Key == Key.Return
                || e.Key == Key.Space)
            {
                CellRange range = f.Selection;
                if (range.Row < 0 || range.Column < 0) { return; }
                C1FlexGridCellFactry factry = f.CellFactory as C1FlexGridCellFactry;
                if (factry == null) { return; }
                if (factry.IsReadOnly(f, new C1.WPF.FlexGrid.CellRange(range.Row, range.Column))) { return; }
                // A search column not excluded for keys opens its search. Anything else opens a
                // drop-down only when the column has a ColumnValueConverter with a Values list.
                if (factry.SearchCols.ContainsKey(range.Column) && factry.EnterNoSearchCols.IndexOf(range.Column) == -1)
                {
                    // Starting and finishing an edit just to place the editor can change this
                    // window flag, so its value is saved and written back before the search action
                    // runs.
                    bool isViewPageDataContextChanged = AppWindowManager.Get().IsViewPageDataContextChanged;

                    f.StartEditing(false);
                    // The editor exists only between StartEditing and FinishEditing, so the popup
                    // position is taken in between.
                    Point pt = WPFUtility.GetLeftUnderPoint(f.ActiveEditor);
                    if (((IEditableCollectionView)f.CollectionView).IsEditingItem) { f.FinishEditing(); }
                    AppWindowManager.Get().IsViewPageDataContextChanged = isViewPageDataContextChanged;

                    factry.SearchCols[range.Column](range.Row, range.Column, pt);
                    e.Handled = true;
                }
                else
                {
                    var cvc = f.Columns[range.Column].ValueConverter as C1.WPF.FlexGrid.ColumnValueConverter;
                    if (cvc != null && cvc.Values != null)
                    {
                        var cfcb = ((f.ActiveEditor as Border)?.Child as C1.WPF.FlexGrid.C1FlexComboBox);
                        // If the list is already open the key is not handled, so the open combo
                        // box receives it.
                        if (cfcb != null && cfcb.IsDroppedDown) { return; }

                        f.StartEditing(true);
                        // The editor is looked up again because StartEditing creates a new one;
                        // the drop-down is then opened and the key is consumed.
                        cfcb = ((f.ActiveEditor as Border)?.Child as C1.WPF.FlexGrid.C1FlexComboBox);
                        cfcb.IsDroppedDown = true;
                        e.Handled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Consumes the release of Enter while a combo box list is open, so the grid does not act
        /// on it and the list stays in charge.
        /// </summary>
        private void Grid_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (grid.Selection.Column < 0) { return; }
                var column = grid.Columns[grid.Selection.Column];
                var cvc = column.ValueConverter as C1.WPF.FlexGrid.ColumnValueConverter;
                if (cvc != null && cvc.Values != null)
                {
                    var cfcb = ((grid.ActiveEditor as Border)?.Child as C1.WPF.FlexGrid.C1FlexComboBox);
                    if (cfcb != null && cfcb.IsDroppedDown) { e.Handled = true; }
                }
            }
        }
        /// <summary>
        /// Clicking a row header switches to RowRange mode and paints the selection with the grid's
        /// RowHeaderSelectedBackground. Clicking anywhere else returns to Cell mode with the
        /// original brushes.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(!IsMultiRowSelect) { return; }

            HitTestInfo ht = grid.HitTest(e);
            if (ht == null) { return; }
            if (ht.CellType == CellType.RowHeader)
            {
                //グリッドの選択モードをセルから行に変更する
                grid.SelectionMode = SelectionMode.RowRange;
                // If more than one row is already selected, that selection is kept; otherwise the
                // clicked row is selected across all columns.
                if (grid.Rows.Selected.Count <= 1)
                {
                    grid.Rows[ht.Row].Selected = true;
                    grid.Select(ht.Row, 0, ht.Row, grid.Columns.Count - 1, false);
                }
                Binding bd = new Binding("RowHeaderSelectedBackground");
                bd.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                grid.SetBinding(C1FlexGrid.CursorBackgroundProperty, bd);
                grid.SetBinding(C1FlexGrid.SelectionBackgroundProperty, bd);
            }
            else
            {
                // When leaving RowRange mode the clicked cell is selected explicitly; in Cell mode
                // the grid's own click handling sets the selection.
                bool isListBox = grid.SelectionMode == SelectionMode.RowRange;
                grid.SelectionMode = SelectionMode.Cell;
                if (isListBox)
                {
                    grid.Select(ht.Row, ht.Column, false);
                }
                grid.CursorBackground = defaultCursorBackground;
                grid.SelectionBackground = defaultSelectionBackground;
            }
        }
        /// <summary>
        /// A right click on a row header selects that whole row and focuses the grid. If the row
        /// already lies inside a selection covering every column, the selection is kept, so a
        /// multi-row selection survives the right click.
        /// </summary>
        private void Grid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            HitTestInfo ht = grid.HitTest(e);
            if (ht == null) { return; }

            //行を選択する
            if (ht.CellType == CellType.RowHeader)
            {
                if (grid.Selection.ColumnSpan >= grid.Columns.Count
                    && grid.Selection.TopRow <= ht.Row && ht.Row <= grid.Selection.BottomRow)
                {
                    return;
                }
                grid.Select(ht.Row, 0, ht.Row, grid.Columns.Count - 1, true);
                grid.Focus();
            }
        }
        #endregion

        /// <summary>
        /// Moves the selection to the cell being edited first. Key columns are always editable, and
        /// with no IsReadOnlyCell callback nothing is cancelled.
        /// </summary>
        private void Grid_BeginningEdit(object sender, CellEditEventArgs e)
        {
            grid.Select(e.Row, e.Column);

            if (KeyCols.ContainsKey(e.Column)) { return; }
            if (IsReadOnlyCell == null) { return; }
            if (IsReadOnlyCell(e.Row, e.Column))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Null means there is nothing to restore. PrepareCellForEdit sets it when a text editor is
        /// found, and CellEditEnding clears it when the text changed. An edit that leaves the text
        /// unchanged therefore restores the window flag to its value from before the edit.
        /// </summary>
        private bool? isViewPageDataContextChanged;
        private void Grid_CellEditEnded(object sender, CellEditEventArgs e)
        {
            if (isViewPageDataContextChanged.HasValue)
            {
                AppWindowManager.Get().IsViewPageDataContextChanged = isViewPageDataContextChanged.Value;
            }
            isViewPageDataContextChanged = null;

            // Invalidates every cell of the edited row, not only the edited cell, so the whole row
            // is drawn again.
            grid.Invalidate(new C1.WPF.FlexGrid.CellRange(e.Row, 0, e.Row, grid.Columns.Count - 1));
        }

        /// <summary>
        /// Like the key path in Grid_PreviewKeyDown, but triggered by a double-click on a data cell
        /// in any SearchCols column, including those in EnterNoSearchCols.
        /// </summary>
        private void Grid_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // 検索するマークがあるセルをダブルクリックされた場合
            C1.WPF.FlexGrid.HitTestInfo ht = grid.HitTest(e);
            if (ht.CellType == C1.WPF.FlexGrid.CellType.Cell && SearchCols.ContainsKey(ht.Column))
            {
                C1FlexGridCellFactry factry = grid.CellFactory as C1FlexGridCellFactry;
                if (factry != null && !factry.IsReadOnly(grid, new C1.WPF.FlexGrid.CellRange(ht.Row, ht.Column)))
                {
                    bool isViewPageDataContextChanged = AppWindowManager.Get().IsViewPageDataContextChanged;

                    // An editor is started only when none is active; the window flag is saved
                    // before and written back after the temporary edit.
                    if (grid.ActiveEditor == null) { grid.StartEditing(true, ht.CellRange.Row, ht.CellRange.Column); }
                    Point pt = WPFUtility.GetLeftUnderPoint(grid.ActiveEditor);
                    if (((IEditableCollectionView)grid.CollectionView).IsEditingItem) { grid.FinishEditing(); }
                    AppWindowManager.Get().IsViewPageDataContextChanged = isViewPageDataContextChanged;

                    SearchCols[ht.Column](ht.Row, ht.Column, pt);
                }
            }
        }

        /// <summary>
        /// Set by Editor_PreviewKeyDown for Home and Left; the next Grid_GotFocus ends any active
        /// edit and resets it.
        /// </summary>
        private bool needFinishEditing = false;
        private void Grid_GotFocus(object sender, RoutedEventArgs e)
        {
            if (grid == null) { return; }

            if (needFinishEditing)
            {
                if (grid.ActiveEditor != null)
                {
                    grid.FinishEditing(false);
                }
                needFinishEditing = false;
            }

            // When the grid is focused with nothing selected, it selects lastSelection, or cell
            // (0,0) if the saved row is -1. It then moves to the first visible column of that row
            // if the selected column is hidden.
            if (grid.IsFocused && grid.Selection.Row == -1)
            {

                if (lastSelection.Row == -1)
                {
                    grid.Select(0, 0);
                }
                else
                {
                    grid.Select(lastSelection.Row, lastSelection.Column);
                }

                if (!grid.Columns[grid.Selection.Column].IsVisible)
                {
                    var column = grid.Columns.First(x => x.IsVisible);
                    if (column != null)
                    {
                        grid.Select(grid.Selection.Row, column.Index);
                    }
                }
            }

            // 以下２行の作業の依存関係が複雑だが、連続の入力の時に、半角で入力時、最初の入力が漏れることを防止する。
            if(grid.Marquee.StrokeThickness == 0 && System.Windows.Input.InputMethod.Current.ImeState == System.Windows.Input.InputMethodState.On)
            {
                System.Windows.Input.InputMethod.Current.ImeState = System.Windows.Input.InputMethodState.Off;
            }
            // In RowRange mode the row-header brush set by the mouse handler is kept.
            if (grid.SelectionMode != SelectionMode.RowRange)
            {
                setSelectBackground(true);
            }
            grid.Marquee.StrokeThickness = 1;
        }
        /// <summary>
        /// Ignores a null source. When the grid is unfocused and not in Row mode, it saves the
        /// selection and clears it, so Grid_GotFocus can restore it; it then fills the row headers
        /// from RowHeaderBinding.
        /// </summary>
        private void Grid_ItemsSourceChanged(object sender, EventArgs e)
        {
            if (grid == null || grid.ItemsSource == null) { return; }
            setSelectBackground(grid.IsFocused);
            if (grid.SelectionMode != SelectionMode.Row && !grid.IsFocused)
            {
                lastSelection = grid.Selection;
                grid.Select(-1, 0);
            }
            if (RowHeaderBinding?.Count > 0)
            {
                for (int i = 0; i < grid.RowHeaders.Columns.Count; i++)
                {
                    if (RowHeaderBinding.Count < i + 1) { break; }
                    for (var j = 0; j < grid.RowHeaders.Rows.Count; j++)
                    {
                        // A value that is not a string becomes null through the as cast.
                        grid.RowHeaders[j, i] = ReflectionUtility.GetHierarchicalPropertyValue(grid.Rows[j].DataItem, RowHeaderBinding[i]) as string;
                    }
                    grid.RowHeaders.Columns[i].AllowMerging = true;
                }
            }
        }
        /// <summary>
        /// Skipped while the collection view is editing an item. Otherwise it switches to unfocused
        /// brushes, saves and clears the selection unless in Row mode, hides the marquee, and
        /// clears the sum notification with an empty string.
        /// </summary>
        private void Grid_LostFocus(object sender, RoutedEventArgs e)
        {
            if (grid == null) { return; }
            var editableView = grid.CollectionView as IEditableCollectionView;
            if (editableView == null) { return; }
            if (!editableView.IsEditingItem)
            {
                setSelectBackground(false);

                if (grid.SelectionMode != SelectionMode.Row)
                {
                    lastSelection = grid.Selection;
                    grid.Select(-1, 0);
                }
                grid.Marquee.StrokeThickness = 0;
                AppWindowManager.Get().Notify(new Notification() { C1Sum = "" });
            }
        }

        /// <summary>
        /// 手動のグリッドのアンド記入のための動作
        /// </summary>
        /// <remarks>
        /// このメソッドの内容は、C1FlexGridでなくWPFのUIElementCollectionに対するものであるべきである。
        /// </remarks>
        private void Grid_PrepareCellForEdit(object sender, CellEditEventArgs e)
        {
            // Reset at the start of every edit, so a flag from an earlier edit is never restored.
            isViewPageDataContextChanged = null;

            if (e.Editor == null) { return; }
            // With KeyActionEnter None every editor gets the Enter handler; otherwise only editors
            // in the last cell (last row and last column) or in column 0 get it.
            if (grid.KeyActionEnter == C1.WPF.FlexGrid.KeyAction.None)
            {
                e.Editor.PreviewKeyDown += new KeyEventHandler(Editor_PreviewKeyDown);
            }
            else
            {
                if (e.Column == grid.Columns.Count - 1 && e.Row == grid.Rows.Count - 1)
                {
                    e.Editor.PreviewKeyDown += new KeyEventHandler(Editor_PreviewKeyDown);
                }
                else if (e.Column == 0)
                {
                    e.Editor.PreviewKeyDown += new KeyEventHandler(Editor_PreviewKeyDown);
                }
            }
            // Editor_GotFocus records the starting text and then unsubscribes itself, so editValue
            // is captured once per editor.
            e.Editor.GotFocus += new RoutedEventHandler(Editor_GotFocus);
            UIElement tmpControl = e.Editor;
            // Walks down through Decorator children, such as the Border around the editor, to the
            // first control whose exact type is TextBox or C1FlexComboBox; subclasses do not
            // match. The walk stops at the first control that is not a Decorator.
            while (tmpControl != null)
            {
                if (tmpControl.GetType() == typeof(System.Windows.Controls.TextBox) || tmpControl.GetType() == typeof(C1.WPF.FlexGrid.C1FlexComboBox))
                {
                    ((System.Windows.Controls.TextBox)tmpControl).Loaded += new RoutedEventHandler(Editor_Loaded);

                    // The window flag is saved only when a text editor is found; other editors
                    // leave it null, so CellEditEnded restores nothing.
                    isViewPageDataContextChanged = AppWindowManager.Get().IsViewPageDataContextChanged;

                    return;
                }
                if (!(tmpControl is System.Windows.Controls.Decorator)) { break; }
                tmpControl = (tmpControl as System.Windows.Controls.Decorator).Child;
            }

        }

        /// <summary>
        /// エディタ表示時に全角英数記号を半角にする
        /// </summary>
        private void Editor_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so the conversion runs once for each editor that loads.
            var textBox = (System.Windows.Controls.TextBox)sender;
            textBox.Loaded -= new RoutedEventHandler(Editor_Loaded);
            if (!string.IsNullOrEmpty(textBox.Text))
            {
                // Each run of characters from fullwidth ！ through ～ is converted to its narrow
                // form; for example "ＡＢ１" becomes "AB1". Other characters are unchanged.
                textBox.Text = Regex.Replace(textBox.Text, "[！-～]+", new MatchEvaluator(myReplacer));
            }
        }

        private static string myReplacer(Match m)
        {
            // VbStrConv.Narrow converts wide characters to narrow ones; the 0 passes no specific
            // locale ID.
            return Strings.StrConv(m.Value, VbStrConv.Narrow, 0);
        }

        /// <summary>
        /// Removes the Enter handler added in PrepareCellForEdit. If the editor's text, or for a
        /// non-text editor the selected item's string, differs from editValue, the saved window
        /// flag is dropped so the change is not undone.
        /// </summary>
        private void Grid_CellEditEnding(object sender, CellEditEventArgs e)
        {
            if (e.Editor == null) { return; }

            e.Editor.PreviewKeyDown -= new KeyEventHandler(Editor_PreviewKeyDown);
            bool hasTextBox = false;
            UIElement tmpControl = e.Editor;
            while (tmpControl != null)
            {
                if (tmpControl.GetType() == typeof(System.Windows.Controls.TextBox)
                    || tmpControl.GetType() == typeof(C1.WPF.FlexGrid.C1FlexComboBox))
                {
                    hasTextBox = true;
                    if (editValue != ((System.Windows.Controls.TextBox)tmpControl).Text)
                    {
                        isViewPageDataContextChanged = null;
                    }
                    break;
                }
                if (!(tmpControl is System.Windows.Controls.Decorator)) { break; }
                tmpControl = (tmpControl as System.Windows.Controls.Decorator).Child;
            }
            if (!hasTextBox && editValue != grid.SelectedItem.ToString())
            {
                isViewPageDataContextChanged = null;
            }
        }
        /// <summary>
        /// Runs only while the grid is focused and the window is not in Edit status. It counts
        /// selected visible cells whose text parses as a decimal, stopping at two. With at least
        /// two it posts "合計=" plus the selection summary; otherwise it posts an empty message,
        /// which clears the sum. For example, cells 10, "x" and 5 give a count of 2 and show the
        /// sum.
        /// </summary>
        private void Grid_SelectionChanged(object sender, CellRangeEventArgs e)
        {
            if (grid == null) { return; }
            if (!grid.IsFocused) { return; }

            AppWindowManager waFrameClinic = AppWindowManager.Get();
            if (waFrameClinic.Status.HasFlag(WindowStatus.Edit))
            {
                return;
            }

            int cnt = 0;
            if (grid.SelectionMode == SelectionMode.RowRange)
            {
                // In RowRange mode a selection narrower than the visible column count is widened
                // to all columns of the same rows.
                if (grid.Selection.ColumnSpan < grid.Columns.ToList().FindAll(x => x.Visible).Count)
                {
                    //メモ：ここで再度選択範囲を作成しているので、if の中にSelectionChanged処理が入り、結果的に処理が２度呼ばれる事になる
                    grid.Select(grid.Selection.Row, 0, grid.Selection.Row2, grid.Columns.Count - 1, false);
                }
                foreach (Row r in grid.Rows.Selected)
                {
                    foreach (C1.WPF.FlexGrid.Column c in grid.Columns)
                    {
                        if (grid[r.Index, c.Index] != null
                            && grid.Columns[c.Index].Visible
                            && grid.Rows[r.Index].Visible)
                        {
                            // Parsing uses the current culture, so text such as "1,000" may also
                            // count as a number.
                            if (decimal.TryParse(grid[r.Index, c.Index].ToString(), out decimal num))
                            {
                                cnt++;
                            }
                            if (2 <= cnt) { break; }
                        }
                    }
                    if (2 <= cnt) { break; }
                }
            }
            else
            {
                foreach (var c in grid.Selection.Cells.ToList())
                {
                    if (grid[c.Row, c.Column] != null
                        && grid.Columns[c.Column].Visible
                        && grid.Rows[c.Row].Visible)
                    {
                        if (decimal.TryParse(grid[c.Row, c.Column].ToString(), out decimal num))
                        {
                            cnt++;
                        }
                        if (2 <= cnt) { break; }
                    }
                }
            }

            string msg = "";
            if (2 <= cnt)
            {
                msg = "合計=" + C1FlexGridUtility.TryGetSelectionSummary(grid).ToString();
            }
            else
            {
                msg = "";
            }
            waFrameClinic.Notify(new Notification() { C1Sum = msg });
        }

        #region グリッドの編集制御
        /// <summary>
        /// 修正時の入力値を捉えます。
        /// </summary>
        private string editValue = "";
        private void Editor_GotFocus(object sender, RoutedEventArgs e)
        {
            UIElement tmpControl = sender as UIElement;
            while (tmpControl != null)
            {
                if (tmpControl.GetType() == typeof(System.Windows.Controls.TextBox) || tmpControl.GetType() == typeof(C1.WPF.FlexGrid.C1FlexComboBox))
                {
                    editValue = ((System.Windows.Controls.TextBox)tmpControl).Text;
                    break;
                }
                if (!(tmpControl is System.Windows.Controls.Decorator)) { break; }
                tmpControl = (tmpControl as System.Windows.Controls.Decorator).Child;
            }
            ((UIElement)(sender)).GotFocus -= new System.Windows.RoutedEventHandler(Editor_GotFocus);
        }

        /// <remarks>
        /// このメソッドの内容は、C1FlexGridでなくWPFのUIElementCollectionに対するものであるべきである。
        /// </remarks>
        private void Editor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //セルの値を決定する
            if (e.Key == Key.Return)
            {
                //セルの値を決定する
                grid.FinishEditing(false);
            }

            // Enter commits the edit through FinishEditing(false). Any key other than Home or Left
            // resets needFinishEditing to false, so only the last key pressed before focus returns
            // to the grid counts.
            needFinishEditing = e.Key == Key.Home || e.Key == Key.Left;
        }
        #endregion
        #region 表示に関すること
        /// <summary>
        /// Binding source for the marquee size. Each size written to it is reduced by twice
        /// GridMarqueeOffset and clamped at zero, which together with the marquee margin keeps the
        /// rectangle inside the cell.
        /// </summary>
        public class MarqueeSize
        {
            double width;
            double height;
            public double Width
            {
                get
                {
                    return width;
                }
                set
                {
                    value -= Constant.GridMarqueeOffset * 2;
                    if (value < 0) { value = 0; }
                    width = value;
                }
            }
            public double Height
            {
                get
                {
                    return height;
                }
                set
                {
                    value -= Constant.GridMarqueeOffset * 2;
                    if (value < 0) { value = 0; }
                    height = value;
                }
            }

            public MarqueeSize()
            {
            }
        }

        /// <summary>
        /// グリッドコントロールにフォーカスがある状態の色は、
        /// 選択する色で表示して、グリッドから出ると暗い色で表示します。
        /// データが更新する時、選択位置は最初に戻長で、改めて、選択位置
        /// にフォーカスがある色の色に戻ります。
        /// </summary>
        private void setSelectBackground(bool isFocused)
        {
            // With IsKeepRowSelection set, an unfocused grid whose callback returns true switches
            // to Row mode; every other case switches to Cell mode, which also replaces RowRange.
            // An unfocused grid in Row mode binds both brushes to RowHeaderSelectedBackground;
            // every other case restores the original brushes.
            if (grid == null) { return; }

            if (IsKeepRowSelection != null)
            {
                if (isFocused == false && IsKeepRowSelection())
                {
                    grid.SelectionMode = SelectionMode.Row;
                }
                else
                {
                    grid.SelectionMode = SelectionMode.Cell;
                }
            }
            if (isFocused == false && grid.SelectionMode == SelectionMode.Row)
            {
                Binding bd = new Binding("RowHeaderSelectedBackground");
                bd.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
                grid.SetBinding(C1FlexGrid.CursorBackgroundProperty, bd);
                grid.SetBinding(C1FlexGrid.SelectionBackgroundProperty, bd);
            }
            else
            {
                grid.CursorBackground = defaultCursorBackground;
                grid.SelectionBackground = defaultSelectionBackground;
            }
        }

        /// <summary>
        /// Filled in the constructor from the grid's own values before any binding replaces them.
        /// </summary>
        private Brush defaultCursorBackground;
        private Brush defaultSelectionBackground;
        #endregion
    }
}

/*
 * Builds and drives a load-value check grid. Init calls initGrid to lay out a three-row merged
 * column header, then hooks the grid's focus and selection events. initGrid writes the same text
 * into stacked or adjacent header cells so header merging joins them, giving one column per season
 * and heat type, and for summer one per calculation time. The focus handlers share lastSelection:
 * losing focus saves and clears the selection and hides the marquee, and gaining focus restores
 * both. Selection changes send a sum to the window through WM.Notify, and losing focus sends an
 * empty one.
 */
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using AlriDex.Common;
using AlriDex.WPF;
using AlriDex.WPF.C1;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Shapes = System.Windows.Shapes;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck
{
    /// <summary>
    /// CheckLoadValue.xaml の相互作用ロジック
    /// </summary>
    public partial class CheckLoadValue : ContentUserControl
    {
        /// <summary>
        /// Passes null as the window manager and builds the visual tree and grid only in design
        /// mode; outside it, neither InitializeComponent nor Init runs here.
        /// </summary>
        public CheckLoadValue()
            : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }
        /// <summary>
        /// Hands the window manager, which may be null, to ContentUserControl; no grid setup
        /// happens in this constructor.
        /// </summary>
        public CheckLoadValue(AppWindowManager appWindowManager = null)
        : base(appWindowManager)
        {
        }

        public override void Init()
        {
            base.Init();
            // The header layout is built before the focus and selection handlers are attached.
            initGrid();
            var g = c1grdCheckLoadValue; // C1FlexGrid
            // グリッド上でフォーカスあったとき
            g.GotFocus += new RoutedEventHandler(c1grdCheckLoadValue_GotFocus);
            // グリッドからフォーカスが外れたとき
            g.LostFocus += new RoutedEventHandler(c1grdCheckLoadValue_LostFocus);
            // セル選択が変更されたとき
            g.SelectionChanged += new EventHandler<CellRangeEventArgs>(c1grdCheckLoadValue_SelectionChanged);
        }

        private void initGrid()
        {
            var grdBody = c1grdCheckLoadValue; //C1FlexGrid
            // Freezes the three descriptive columns written below so they stay in view while the
            // load columns scroll.
            grdBody.Columns.Frozen = 3; // 固定列
                                        // 列ヘッダ
            var top = grdBody.ColumnHeaders;
            // Clearing first means the header always ends with exactly three rows, even if
            // initGrid runs again; DefaultSize is set before the rows are added so each new row
            // takes MaxRowHeight.
            top.Rows.Clear();
            top.Rows.DefaultSize = grdBody.MaxRowHeight; // 行表示の高さ
            // Row 0 holds the season, row 1 the heat type and row 2 the time or unit; row 0 is
            // flagged mergeable on every pass, which has no further effect after the first.
            for (int i = 0; i < 3; i++)//（行インデックス）
            {
                // 行表示の作成
                top.Rows.Add(new Row());
                // 結合指定
                top.Rows[0].AllowMerging = true;
                // Row 2 gets twice the height because its labels contain a line break, such as a
                // time name above [W].
                if (i == 2)
                {
                    // 行表示の作成
                    top.Rows[2].Height = top.Rows[2].ActualHeight * 2;
                }
            }

            int colIndex = 0;
            // Writing the same name into all three header rows lets the vertical merge join them
            // into one tall cell for each descriptive column.
            top[0, colIndex] = ColItem.負荷項目.ToString();
            top[1, colIndex] = ColItem.負荷項目.ToString();
            top[2, colIndex] = ColItem.負荷項目.ToString();
            colIndex++;
            top[0, colIndex] = ColItem.方位.ToString();
            top[1, colIndex] = ColItem.方位.ToString();
            top[2, colIndex] = ColItem.方位.ToString();
            colIndex++;
            top[0, colIndex] = ColItem.記号.ToString();
            top[1, colIndex] = ColItem.記号.ToString();
            top[2, colIndex] = ColItem.記号.ToString();
            colIndex++;

            // Columns follow the SeasonType order, and within each season the heat order 潜熱, 顕熱,
            // 全熱, the same sequence ColItem lists.
            foreach (SeasonType sea in Enum.GetValues(typeof(SeasonType)))
            {
                List<HeatType> heats = new List<HeatType>();
                heats.Add(HeatType.潜熱);
                heats.Add(HeatType.顕熱);
                heats.Add(HeatType.全熱);
                foreach (HeatType heat in heats)
                {
                    string htName = "";
                    string ht = "";
                    // Maps each heat type to its label and short code; for example 顕熱 gives "顕熱負荷"
                    // and "SH", so row 1 reads "顕熱負荷 SH".
                    switch (heat)
                    {
                        case HeatType.顕熱:
                            htName = "顕熱負荷";
                            ht = "SH";
                            break;
                        case HeatType.潜熱:
                            htName = "潜熱負荷";
                            ht = "LH";
                            break;
                        case HeatType.全熱:
                            htName = "全熱負荷";
                            ht = "TH";
                            break;
                    }
                    // Summer gets one column per CalcTimeType, skipping Null and 冬期. If four
                    // summer times remain, as ColItem suggests, this adds 4 × 3 = 12 columns.
                    if (sea == SeasonType.夏期)
                    {
                        foreach (CalcTimeType time in Enum.GetValues(typeof(CalcTimeType)))
                        {
                            if (time == CalcTimeType.Null ||
                                time == CalcTimeType.冬期)
                            {
                                continue;
                            }
                            // The season name repeats across adjacent columns in row 0 so it
                            // merges horizontally into one span above its columns.
                            top[0, colIndex] = Constant.SeasonTypeName(sea);
                            top[1, colIndex] = htName + " " + ht;
                            top[2, colIndex] = Constant.TimeName(time) + Environment.NewLine + "[W]";
                            colIndex++;
                        }
                        // Skips the single-column layout below, which every season other than
                        // summer uses.
                        continue;
                    }
                    // Other seasons get one column per heat type; rows 1 and 2 receive the same
                    // three-line text (name, code, [W]) so they merge vertically under the season
                    // name.
                    htName = htName + Environment.NewLine + ht + Environment.NewLine + "[W]";
                    top[0, colIndex] = Constant.SeasonTypeName(sea);
                    top[1, colIndex] = htName;
                    top[2, colIndex] = htName;
                    colIndex++;
                }
            }
            ////結合指定
            foreach (Column col in top.Columns)
            {
                // Each header column can merge, cannot be dragged to reorder, and has its header
                // centered; the grid-level AllowMerging set below limits merging to the header
                // panels.
                var rcol = (RowCol)col;
                rcol.AllowMerging = true;
                rcol.AllowDragging = false;
                rcol.HeaderHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }

            //行ヘッダ
            foreach (Column col in grdBody.RowHeaders.Columns)
            {
                var rcol = (RowCol)col;
                rcol.AllowMerging = true;
                rcol.AllowDragging = false;
                rcol.HeaderHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
            //行ヘッダ1列目（結合してタイトルとする）
            var headerTopLeft = grdBody.TopLeftCells;
            int headerLeftTopColumn = 0;
            // Blank top-left cells get a single space so every cell in column 0 carries the same
            // content and can merge into one title block.
            for (int i = 0; i < headerTopLeft.Rows.Count; i++)
            {
                // Flags the column-header row with the same index as the top-left row, which
                // assumes both panels have the same row count.
                top.Rows[i].AllowMerging = true;

                if ((headerTopLeft[i, headerLeftTopColumn] ?? "").ToString() == "")
                {
                    headerTopLeft[i, headerLeftTopColumn] = " ";
                }              
            }
            headerTopLeft.Columns[headerLeftTopColumn].AllowMerging = true;

            //左ヘッダの定義域にハイライト背景を設定
            var rowHeaderSelectedBackgroundBinding = new System.Windows.Data.Binding("RowHeaderSelectedBackground");
            // RelativeSource Self binds the grid's CursorBackground to its own
            // RowHeaderSelectedBackground, so changing that property changes the cursor background
            // too.
            rowHeaderSelectedBackgroundBinding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
            grdBody.SetBinding(C1.WPF.FlexGrid.C1FlexGrid.CursorBackgroundProperty
                , rowHeaderSelectedBackgroundBinding);
            // The focus handlers later switch this marquee's StrokeThickness between 1 and 0 to
            // show or hide it.
            Shapes.Rectangle rect = grdBody.Marquee;
            rect.StrokeThickness = 1.0;
            rect.Margin = new Thickness(Constant.GridMarqueeOffset);
            var bindingMarqueeHeight = new Binding("Height");
            bindingMarqueeHeight.Mode = BindingMode.TwoWay;
            bindingMarqueeHeight.Source = new MarqueeSize();
            rect.SetBinding(Shapes.Rectangle.HeightProperty, bindingMarqueeHeight);
            var bindingMarqueeWidth = new Binding("Width");
            bindingMarqueeWidth.Mode = BindingMode.TwoWay;
            bindingMarqueeWidth.Source = new MarqueeSize();
            rect.SetBinding(Shapes.Rectangle.WidthProperty, bindingMarqueeWidth);
            // 結合指定
            grdBody.AllowMerging = C1.WPF.FlexGrid.AllowMerging.ColumnHeaders |
                 C1.WPF.FlexGrid.AllowMerging.RowHeaders;
            // セルEditor定義
            grdBody.CellFactory = new LoadValueCellFactory()
            {
                MaxTime = CalcTimeType.冬期,
            };

        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }
        /// <summary>
        /// Selection saved by LostFocus and restored by GotFocus when the grid regains focus with
        /// nothing selected.
        /// </summary>
        private CellRange lastSelection;
        private void c1grdCheckLoadValue_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var grdBody = sender as C1FlexGrid; // ボディ（コード・名称）が格納される。
            if (grdBody == null)
            {
                return;
            }
            //グリッドなのでフォーカスがあっていたらボディのはすだが。。。
            if (grdBody.IsFocused)
            {
                // Row -1 means nothing is selected, the state LostFocus leaves behind; with no
                // saved row the selection falls back to the top-left cell (0, 0).
                if (grdBody.Selection.Row == -1)
                {
                    if (lastSelection.Row == -1)
                    {
                        grdBody.Select(0, 0);
                    }
                    else
                    {
                        grdBody.Select(lastSelection.Row, lastSelection.Column);
                    }
                }
            }
            // Shows the marquee again after LostFocus set it to zero thickness.
            grdBody.Marquee.StrokeThickness = 1.0;
        }
        /// <summary>
        /// グリッドからフォーカスが外れたとき
        /// </summary>
        private void c1grdCheckLoadValue_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var grdBody = sender as C1FlexGrid; // ボディ（コード・名称）が格納される。
            if (grdBody == null)
            {
                return;
            }
            // コードのみのセルを非選択にるする
            if (grdBody.SelectionMode != C1.WPF.FlexGrid.SelectionMode.Row)
            {
                lastSelection = grdBody.Selection;
                grdBody.Select(-1, 0);
            }
            grdBody.Marquee.StrokeThickness = 0.0;
            // 合計の表示を空にする
            WM.Notify(new Notification { C1Sum = "" });
        }

        /// <summary>
        /// セル選択が変更されたとき（カレントセル以外のセルの選択）
        /// </summary>
        private void c1grdCheckLoadValue_SelectionChanged(object sender, CellRangeEventArgs e)
        {
            // 包含するC1FlexGridを取得。
            var grdDetail = sender as C1FlexGrid;
            if (grdDetail == null)
            {
                return;
            }
            // Selection changes made while the grid lacks focus, or while the window status
            // includes 処理開始中, do not update the sum.
            if (!grdDetail.IsFocused)
            {
                return;
            }
            if (WM.Status.HasFlag(AlriDex.WPF.WindowStatus.処理開始中))
            {
                return;
            }
            // Counts non-null cells whose text parses as a decimal and stops at two, since only
            // reaching two matters. For example, a name cell plus one value gives a count of 1 and
            // an empty sum, while two values give 合計= followed by the summary.
            int targetCellCount = 0;
                // 選択されているRangeのコレクション（画面上複数ある可能性有り）
                // 登録処理中の場合はタイミングがずれて取得できないため一旦ToListで取る
                foreach (var c1cell in (grdDetail.Selection.Cells).ToList())
                {
                    if (grdDetail[c1cell.Row, c1cell.Column] != null)
                   {
                        decimal dicimalValue;
                        if (decimal.TryParse(grdDetail[c1cell.Row, c1cell.Column].ToString(), out dicimalValue))
                        {
                            targetCellCount++;
                            if (targetCellCount >= 2)
                            {
                                break;
                            }
                        }
                    }
                }
            string sum = "";
            if (targetCellCount >= 2)
            {
                // The total comes from C1FlexGridUtility.TryGetSelectionSummary over the grid's
                // selection, not from the cells counted above.
                sum = "合計=" + C1FlexGridUtility.TryGetSelectionSummary(grdDetail).ToString();
            }
            else
            {
                sum = "";
            }
            // Windowに通知
            WM.Notify(new Notification { C1Sum = sum });

        }
        /// <summary>
        /// Names the grid columns in display order, matching the layout initGrid writes; only the
        /// first three names are used here, as header text.
        /// </summary>
        public enum ColItem
        {
            負荷項目,
            方位,
            記号,
            夏期_潜熱負荷LH_9時,
            夏期_潜熱負荷LH_12時,
            夏期_潜熱負荷LH_14時,
            夏期_潜熱負荷LH_16時,
            夏期_顕熱負荷SH_9時,
            夏期_顕熱負荷SH_12時,
            夏期_顕熱負荷SH_14時,
            夏期_顕熱負荷SH_16時,
            夏期_全熱負荷TH_9時,
            夏期_全熱負荷TH_12時,
            夏期_全熱負荷TH_14時,
            夏期_全熱負荷TH_16時,
            冬期_潜熱負荷LH,
            冬期_顕熱負荷SH,
            冬期_全熱負荷TH,
        }
    }
}

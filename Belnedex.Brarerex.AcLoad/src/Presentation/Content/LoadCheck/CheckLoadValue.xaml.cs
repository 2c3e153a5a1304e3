/*
 * Shows load values in a FlexGrid whose column headers are built in code, and shows the sum of
 * selected numbers in the status bar. Init runs the base setup, builds the three-row header,
 * frozen columns, merging, marquee and cell factory through initGrid, then attaches the focus and
 * selection handlers. The two focus handlers share lastSelection: losing focus saves the selection
 * and clears it, and gaining focus restores it. The selection handler sends the sum through WM as
 * a Notification, and the lost-focus handler sends an empty one to clear it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using log4net;
using AlriDex.Common;
using AlriDex.WPF;
using AlriDex.WPF.C1;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using C1.WPF.FlexGrid;
using C1.WPF;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.LoadCheck
{
    /// <summary>
    /// LoadValueTypeDataを表示するダイアログ
    /// </summary>
    public partial class CheckLoadValue : ContentUserControl
    {
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>フォーカスを失った時の選択範囲</summary>
        private CellRange lastSelection;

        /// <summary>グリッドの列名</summary>
        public enum ColItem
        {
            /// <summary>
            /// The member names double as header text. Only the first three are used here, for the
            /// fixed left columns, and 記号 + 1 gives the frozen column count of 3.
            /// </summary>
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

        #region XAMLデザイナー用コンストラクタ

        /// <summary>
        /// Constructor for the XAML designer. It chains to the main constructor with no window
        /// manager and calls InitializeComponent and Init itself only in design mode.
        /// </summary>
        public CheckLoadValue()
            : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }
        }

        #endregion

        public CheckLoadValue(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        /// <summary>
        /// Runs the base setup first, then builds the grid header, then attaches the focus and
        /// selection handlers. The handlers are attached again on every call.
        /// </summary>
        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            base.Init();

            this.initGrid();

            this.c1grdCheckLoadValue.GotFocus += this.c1grdCheckLoadValue_GotFocus;
            this.c1grdCheckLoadValue.LostFocus += this.c1grdCheckLoadValue_LostFocus;
            this.c1grdCheckLoadValue.SelectionChanged += this.c1grdCheckLoadValue_SelectionChanged;

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>グリッドの見出し作成</summary>
        private void initGrid()
        {
            // The frozen column count is 記号 + 1, which is 3, so the load item, direction and
            // symbol columns stay in view while the value columns scroll.
            var c1Grid = this.c1grdCheckLoadValue;

            //凍結
            c1Grid.Columns.Frozen = (int)ColItem.記号 + 1;

            // 見出しの設定（大項目）
            var columnHeader = c1Grid.ColumnHeaders;
            // The header is rebuilt from scratch. Three rows are added: row 0 for the season, row
            // 1 for the heat type and row 2 for the time and unit.
            columnHeader.Rows.Clear();
            columnHeader.Rows.DefaultSize = c1Grid.MaxRowHeight;
            for (var rowIndex = 0; rowIndex < 3; rowIndex++)
            {
                columnHeader.Rows.Add(new Row());
                columnHeader.Rows[0].AllowMerging = true;

                // The third row gets twice its height so that two-line texts, such as a time name
                // over [W], fit.
                if (rowIndex == 2)
                    columnHeader.Rows[2].Height = columnHeader.Rows[2].ActualHeight * 2;
            }

            int colIndex = 0;     //見出し（大項目）番号をカウントするのに使用
            // The same text is written into all three header rows so that these cells merge into
            // one tall cell for each fixed column.
            columnHeader[0, colIndex] = columnHeader[1, colIndex] = columnHeader[2, colIndex] = ColItem.負荷項目.ToString();
            colIndex++;
            columnHeader[0, colIndex] = columnHeader[1, colIndex] = columnHeader[2, colIndex] = ColItem.方位.ToString();
            colIndex++;
            columnHeader[0, colIndex] = columnHeader[1, colIndex] = columnHeader[2, colIndex] = ColItem.記号.ToString();
            colIndex++;

            // For each season the heat types go in the order latent, sensible, total. In summer
            // this puts all the latent time columns first, then the sensible ones, then the total
            // ones.
            foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
            {
                var tempValueTypeList = new List<HeatType>();
                tempValueTypeList.Add(HeatType.Latent);
                tempValueTypeList.Add(HeatType.Sensible);
                tempValueTypeList.Add(HeatType.All);
                foreach (HeatType heatType in tempValueTypeList)
                {
                    var htColHeader = "";
                    var htAbbreviation = "";
                    switch (heatType)
                    {
                        case HeatType.Sensible:
                            htColHeader = "顕熱負荷";
                            htAbbreviation = "SH";
                            break;
                        case HeatType.Latent:
                            htColHeader = "潜熱負荷";
                            htAbbreviation = "LH";
                            break;
                        case HeatType.All:
                            htColHeader = "全熱負荷";
                            htAbbreviation = "TH";
                            break;
                        default:
                            break;
                    }

                    //夏期は時刻ごとに2行見出しを表示。冬期は時刻が無いので1行見出し
                    if (season == SeasonType.Summer)
                    {
                        foreach (CalcTimeType ct in Enum.GetValues(typeof(CalcTimeType)))
                        {
                            // None and AutoMax get no column, and each other time gets one summer
                            // column. For example, summer latent at time ct shows the season name,
                            // then 潜熱負荷 LH, then the time name over [W].
                            if (ct == CalcTimeType.None || ct == CalcTimeType.AutoMax)
                            {
                                continue;
                            }

                            columnHeader[0, colIndex] = Constant.SeasonTypeName(season);

                            columnHeader[1, colIndex] = htColHeader + " " + htAbbreviation;
                            columnHeader[2, colIndex] = Constant.TimeName(ct) + global::System.Environment.NewLine + "[W]";
                            colIndex++;
                        }

                    }
                    else
                    {
                        // Winter has no time split, so rows 1 and 2 get the same three-line text,
                        // such as 潜熱負荷, LH and [W]. Because the text is equal, the two cells merge
                        // into one cell under the season name.
                        htColHeader = htColHeader + global::System.Environment.NewLine + htAbbreviation + global::System.Environment.NewLine + "[W]";
                        columnHeader[0, colIndex] = Constant.SeasonTypeName(season);
                        columnHeader[1, colIndex] = columnHeader[2, colIndex] = htColHeader;
                        colIndex++;
                    }
                }
            }

            //マージ/ドラッグ/ソート
            columnHeader = c1Grid.ColumnHeaders;
            // Every column allows merging so that equal neighbouring header texts combine.
            // Dragging is turned off, which keeps the columns in the order the headers were
            // written.
            foreach (Column col in columnHeader.Columns)
            {
                var gridCol = col as RowCol;
                gridCol.AllowMerging = true;
                gridCol.AllowDragging = false;
                gridCol.HeaderHorizontalAlignment = HorizontalAlignment.Center;
            }
            foreach (Column col in c1Grid.RowHeaders.Columns)
            {
                var gridCol = col as RowCol;
                gridCol.AllowMerging = true;
                gridCol.AllowDragging = false;
                gridCol.HeaderHorizontalAlignment = HorizontalAlignment.Center;
            }

            colIndex = 0;
            // 左上の結合
            var topLeftCells = c1Grid.TopLeftCells;
            // For each top-left row, merging is switched on for the column-header row with the
            // same index. Empty top-left cells get a single space.
            for (var rowIndex = 0; rowIndex < topLeftCells.Rows.Count; rowIndex++)
            {
                var gridRow = columnHeader.Rows[rowIndex] as RowCol;
                gridRow.AllowMerging = true;

                //空表示防止
                if ((topLeftCells[rowIndex, colIndex] ?? "").ToString() == "")
                {
                    topLeftCells[rowIndex, colIndex] = " ";
                }
            }
            var topLeftCol = topLeftCells.Columns[colIndex] as RowCol;
            topLeftCol.AllowMerging = true;

            // バインディング
            Binding binding;
            // The cursor background follows the grid's own RowHeaderSelectedBackground, bound
            // through RelativeSource Self.
            binding = new Binding("RowHeaderSelectedBackground");
            binding.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
            c1Grid.SetBinding(C1FlexGrid.CursorBackgroundProperty, binding);

            var rect = c1Grid.Marquee;
            rect.StrokeThickness = 1;
            rect.Margin = new Thickness(Constant.GridMarqueeOffset);
            // The marquee's height and width are each bound two-way to a separate MarqueeSize
            // instance.
            var sizeHeight = new Binding("Height");
            {
                sizeHeight.Mode = BindingMode.TwoWay;
                sizeHeight.Source = new MarqueeSize();
            }
            rect.SetBinding(FrameworkElement.HeightProperty, sizeHeight);

            var sizeWidth = new Binding("Width");
            {
                sizeWidth.Mode = BindingMode.TwoWay;
                sizeWidth.Source = new MarqueeSize();
            }
            rect.SetBinding(FrameworkElement.WidthProperty, sizeWidth);

            //有効なのはこれだけ
            c1Grid.AllowMerging = AllowMerging.ColumnHeaders | AllowMerging.RowHeaders;

            //ルールに定義した背景色を適用する
            c1Grid.CellFactory = new LoadValueCellFactory() { MaxTime = CalcTimeType.Three };
        }

        /// <summary>Window用</summary>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        #region event

        /// <summary>グリッドがフォーカスを得た時</summary>
        private void c1grdCheckLoadValue_GotFocus(object sender, RoutedEventArgs e)
        {
            var dg = sender as C1FlexGrid;
            if (dg == null)
                return;

            // A saved selection is restored only when the grid itself has focus and nothing is
            // selected. A saved row of -1 means nothing was selected before, so the first cell is
            // selected instead.
            if (dg.IsFocused)
            {
                if (dg.Selection.Row == -1
                    && this.lastSelection != null)
                {
                    if (lastSelection.Row == -1)
                    {
                        dg.Select(0, 0);
                    }
                    else
                    {
                        dg.Select(lastSelection.Row, lastSelection.Column);
                    }
                }
            }

            // Shows the marquee again after the lost-focus handler hid it by setting its thickness
            // to 0.
            dg.Marquee.StrokeThickness = 1;
        }

        /// <summary>グリッドがフォーカスを失った時</summary>
        private void c1grdCheckLoadValue_LostFocus(object sender, RoutedEventArgs e)
        {
            var dg = sender as C1FlexGrid;
            if (dg == null)
                return;

            // In row selection mode the selection is left in place. Otherwise it is saved and then
            // cleared by selecting row -1.
            if (dg.SelectionMode != C1.WPF.FlexGrid.SelectionMode.Row)
            {
                lastSelection = dg.Selection;
                dg.Select(-1, 0);
            }

            dg.Marquee.StrokeThickness = 0;

            // Sends an empty C1Sum to clear the sum shown by the selection handler.
            base.WM.Notify(new Notification() { C1Sum = "" });
        }

        /// <summary>セルの選択範囲が変わった時（オートフィルによる影響緩和手段）</summary>
        private void c1grdCheckLoadValue_SelectionChanged(object sender, CellRangeEventArgs e)
        {
            var grid = sender as C1FlexGrid;
            if (grid == null)
            {
                return;
            }

            // フォーカスが無ければ抜ける
            if (!grid.IsFocused)
            {
                return;
            }

            // Skips the update while the window status has the Deactivate flag.
            if ((base.WM.Status & WindowStatus.Deactivate) == WindowStatus.Deactivate) return;

            // Counts the selected cells whose text parses as a decimal, skipping null cells, and
            // stops at two because only two or more matter.
            var cellCount = 0;
            foreach (var r in grid.Selection.Cells.ToList())
            {
                if (grid[r.Row, r.Column] != null)
                {
                    decimal newDecimal;
                    if (decimal.TryParse(grid[r.Row, r.Column].ToString(), out newDecimal))
                    {
                        cellCount++;
                        if (cellCount >= 2)
                        {
                            break;
                        }
                    }
                }
            }

            var c1sum = "";
            // For example, one number plus one text cell gives a count of 1 and an empty sum. Two
            // numeric cells give 合計= followed by the grid's selection summary.
            if (cellCount >= 2)
            {
                c1sum = "合計=" + grid.TryGetSelectionSummary();
            }
            else
            {
                c1sum = "";
            }

            // ステータスバーへ表示
            base.WM.Notify(new Notification() { C1Sum = c1sum });
        }

        #endregion
    }
}

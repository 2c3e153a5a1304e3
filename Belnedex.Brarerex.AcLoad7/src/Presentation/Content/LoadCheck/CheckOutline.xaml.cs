/*
 * Builds the three-row merged column header of a C1FlexGrid, wires the grid's focus and selection
 * events, and reports a total for the current selection. Init calls base.Init, then initGrid lays
 * out captions, merging, the marquee bindings and the cell factory, and only then attaches the
 * handlers. GotFocus and LostFocus toggle the marquee stroke. LostFocus and SelectionChanged each
 * pass WM.Notify a Notification whose C1Sum holds either a summary text or an empty string.
 */
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using C1.WPF.FlexGrid;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using Belnedex.Brarerex.AcLoad7;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;


using AlriDex.WPF;
using AlriDex.WPF.C1;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck
{
    /// <summary>
    /// CheckOutline.xaml の相互作用ロジック
    /// </summary>
    public partial class CheckOutline : ContentUserControl
    {
        /// <summary>
        /// Of these members, initGrid reads only 名称, 階 and 室数, using their ToString text as header
        /// captions.
        /// </summary>
        public enum ColItem
        {
            名称,
            階,
            外皮_内部_外気,
            外皮N,
            外皮NNE,
            外皮NE,
            外皮ENE,
            外皮E,
            外皮ESE,
            外皮SE,
            外皮SSE,
            外皮S,
            外皮SSW,
            外皮SW,
            外皮WSW,
            外皮W,
            外皮WNW,
            外皮NW,
            外皮NNW,
            内部_外気,
            外皮_内部,
            内部,
            外気,
            室数,
        }
        public CheckOutline()
            : this(null)
        {
            // Only the designer path loads XAML and calls Init here; at run time this constructor
            // does neither.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }
        /// <summary>
        /// The logger is named after the declaring type, because in a field initializer the current
        /// method is the constructor of CheckOutline.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType.Name);
        public CheckOutline(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            logger.LogInformation(LogUtility.GetStartLog());

            base.Init();

            // グリッド初期化
            initGrid();
            //グリッド変更イベント紐付け
            this.c1grdCheckOutline.GotFocus += new RoutedEventHandler(c1grdCheckOutline_GotFocus);
            this.c1grdCheckOutline.LostFocus += new RoutedEventHandler(c1grdCheckOutline_LostFocus);
            this.c1grdCheckOutline.SelectionChanged += new EventHandler<CellRangeEventArgs>(c1grdCheckOutline_SelectionChanged);

            logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// Gridカラム設定
        /// </summary>
        /// <returns></returns>
        private void initGrid()
        {
            // ColumnHeaderColumnと重複しますが、別々に設定
            if (true)
            {
                C1FlexGrid g = this.c1grdCheckOutline;
                GridPanel p = g.ColumnHeaders;
                p.Rows.Clear();
                p.Rows.DefaultSize = g.MaxRowHeight;
                object v;
                // One header row per merge level, giving three header rows in all.
                for (int i = 0; i < 3; i++) // ColumnMergeLevel登録分だけ
                {
                    p.Rows.Add(new Row());
                    p.Rows[i].AllowMerging = true;
                }
                // Although named row, this value is passed as the second index, so it selects the
                // column; the first index (0 to 2) selects the header row.
                int row = 0;
                // The same caption goes into all three header rows so they merge into one tall
                // cell.
                p[0, row] = p[1, row] = p[2, row] = v = ColItem.名称.ToString();
                row++;
                p[0, row] = p[1, row] = p[2, row] = v = ColItem.階.ToString();
                row++;
                foreach (var loadTotal in Constant.LoadTotals)
                {
                    // 季節
                    p[0, row] = Constant.SeasonTypeName((SeasonType)(-1));  // no season: blank caption
                    // 負荷Total
                    string totalName = loadTotal.Key == LoadTotalType.合計 ? "外皮＋内部" + Environment.NewLine + "＋外気"
                        : loadTotal.Key == LoadTotalType.内部_外気 ? "内部＋外気"
                        : loadTotal.Key == LoadTotalType.外皮_内部 ? "外皮＋内部"
                        : loadTotal.Key == LoadTotalType.内部 ? "内部"
                        : loadTotal.Key == LoadTotalType.外気 ? "外気"
                        :  /* Outline */  "外皮";
                    // Row 1 holds the total name. When Direction is null, row 2 repeats that name
                    // so rows 1 and 2 merge vertically. A total that has a direction shows its
                    // name above the direction name instead.
                    p[1, row] = totalName;
                    // 方位
                    if (loadTotal.Value.Direction != null)
                        p[2, row] = Constant.DirectionTypeName(loadTotal.Value.Direction.Value);
                    else
                        p[2, row] = totalName;

                    row++;
                }
                // After the loop, row points to the last column, which holds the 室数 caption.
                p[0, row] = p[1, row] = p[2, row] = v = ColItem.室数.ToString();
                // 全セルColumnMerge:ON
                foreach (Column c in p.Columns)
                {
                    // Each column is assigned to its RowCol base type before the shared merge,
                    // drag and alignment settings are set.
                    RowCol cell = c;
                    cell.AllowMerging = true;
                    cell.AllowDragging = false;
                    cell.HeaderHorizontalAlignment = HorizontalAlignment.Center;
                }

                foreach (Column c in g.RowHeaders.Columns)
                {
                    RowCol cell = c;
                    cell.AllowMerging = true;
                    cell.AllowDragging = false;
                    cell.HeaderHorizontalAlignment = HorizontalAlignment.Center;
                }
            }
            // Grid名称領域の列マージ(先頭列）
            GridPanel panel = this.c1grdCheckOutline.TopLeftCells;
            int column = 0;
            for (int i = 0; i < panel.Rows.Count; i++)
            {
                this.c1grdCheckOutline.ColumnHeaders.Rows[i].AllowMerging = true;
                // A null or empty top-left cell becomes a single space, so that every cell in this
                // column holds text before merging is enabled.
                if ((panel[i, column] ?? "").ToString() == "")
                    panel[i, column] = " ";
            }
            panel.Columns[column].AllowMerging = true;

            //--------------------------------------
            //Gridマーキー関連
            //--------------------------------------
            // 選択された行の背景色
            Binding bindH = new Binding("RowHeaderSelectedBackground");
            // RelativeSource Self binds the grid's CursorBackground to the grid's own
            // RowHeaderSelectedBackground value.
            bindH.RelativeSource = new RelativeSource(RelativeSourceMode.Self);
            this.c1grdCheckOutline.SetBinding(C1FlexGrid.CursorBackgroundProperty, bindH);
            //Gridマーキー
            Rectangle mw = c1grdCheckOutline.Marquee;
            mw.StrokeThickness = 1;
            mw.Margin = new Thickness(Constant.GridMarqueeOffset);
            // Gridマーキーサイズ初期化用
            var bindHeight = new Binding("Height");
            bindHeight.Mode = BindingMode.TwoWay;
            // Height and width are each bound TwoWay to their own new MarqueeSize instance.
            bindHeight.Source = new MarqueeSize();
            mw.SetBinding(Rectangle.HeightProperty, bindHeight);
            var bindWidth = new Binding("Width");
            bindWidth.Mode = BindingMode.TwoWay;
            bindWidth.Source = new MarqueeSize();
            mw.SetBinding(Rectangle.WidthProperty, bindWidth);

            //Grid側のview設定
            c1grdCheckOutline.AllowMerging = AllowMerging.AllHeaders;
            // All cell rendering for this grid goes through OutlineCellFactory from here on.
            c1grdCheckOutline.CellFactory = new OutlineCellFactory();
        }


        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder); // まずはbinderと紐付けを行い、その後追加で登録するようにすること※他の画面共通的な使い方を想定
        }

        private void c1grdCheckOutline_GotFocus(object sender, RoutedEventArgs e)
        {
            C1FlexGrid g = sender as C1FlexGrid;
            if (g == null)
                return;
            // The marquee border shows only while the grid has focus; LostFocus sets it back to 0.
            g.Marquee.StrokeThickness = 1;
        }

        private void c1grdCheckOutline_LostFocus(object sender, RoutedEventArgs e)
        {
            C1FlexGrid g = sender as C1FlexGrid;
            if (g == null) return;
            g.Marquee.StrokeThickness = 0;
            // 合計表示エリアに空設定
            var e1 = new AlriDex.Common.Notification()
            {
                C1Sum = ""
            };
            // Leaving the grid clears the sum display, so a total from an earlier selection does
            // not remain on screen.
            WM.Notify(e1);
        }


        //Gridのセルが変更されたらカウンター更新
        private void c1grdCheckOutline_SelectionChanged(object sender, CellRangeEventArgs e)
        {
            C1FlexGrid g = sender as C1FlexGrid;
            if (g == null)
                return;
            // A selection change is ignored while the grid itself is not focused.
            if (!g.IsFocused) // 他セルにフォーカスがあったら表示しない
                return;
            // No total is computed while WM.Status has the Init flag set.
            if (WM.Status.HasFlag(WindowStatus.Init))
                return;

            var count = default(int);
            // Cells are read through the grid indexer, and each value is turned into a string with
            // + "" before decimal.TryParse is applied. Null cells are skipped.
            foreach (var cell in g.Selection.Cells.ToList())
            {
                if (g[cell.Row, cell.Column] != null)
                {
                    if (decimal.TryParse(g[cell.Row, cell.Column] + "", out var d))
                        count++;
                    // Two numeric cells are enough to decide, so the scan stops there instead of
                    // visiting the whole selection.
                    if (count >= 2)
                        break;
                }
            }

            // A total is shown only when at least two numeric cells are selected. For example, one
            // number plus a text cell gives count 1, so the display is cleared. Two numbers give
            // count 2, so "合計=" is followed by TryGetSelectionSummary.
            if (count >= 2)
            {
                // 合計表示エリアへの値設定
                // 選択範囲全体の総計値を取得
                var e1 = new AlriDex.Common.Notification()
                {
                    C1Sum = "合計=" + g.TryGetSelectionSummary()
                };
                WM.Notify(e1);
            }
            else
            {
                // 合計表示エリアに空設定
                var e1 = new AlriDex.Common.Notification()
                {
                    C1Sum = ""
                };
                WM.Notify(e1);
            }
        }

    }
}

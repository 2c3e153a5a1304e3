/*
 * Shows a fixed table of ETD wall types as a modal picker and hands back the type the user
 * chooses. A constructor stores an optional preselected type, then Init builds the grid through
 * initGrid, attaches the handlers, selects the matching column and restores the saved window
 * appearance. The grid has one column per type, Ⅱ to Ⅵ, and sixteen rows: the first row names the
 * type and the other fifteen give thickness ranges, with row headers for insulation, material,
 * image and thickness L. Selection is forced to whole columns. OK or a double-click turns the
 * selected column index back into a type and sets DialogResult, and closing the window saves its
 * appearance.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.Common.Logging;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Presentation;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using static Belnedex.Brarerex.AcLoad7.Common.Constant;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// SearchETDTypeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SearchETDTypeWindow : Window, IContent
    {
        /// <summary>
        /// The logger is named from the declaring type found by reflection, so the name here is the
        /// class name SearchETDTypeWindow.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Holds the preselected type from the constructor until OK overwrites it. If the window
        /// closes without OK it still holds that initial value, so callers should check the dialog
        /// result before using it.
        /// </summary>
        public ETDWallType? SelectedETDType { get; private set; }

        /// <summary>
        /// Binding source for the grid marquee's size. Each setter subtracts the margin applied in
        /// initGrid and clamps at zero, so the outline stays inside the cell range it marks. A new
        /// instance starts with both sizes at 0.
        /// </summary>
        private class marqueeSize
        {
            private double width;
            private double height;
            public double Width
            {
                get { return width; }
                set
                {
                    // Both sides lose one margin, so the offset is taken twice. If the offset were
                    // 2, a width of 80 would be stored as 76, and a width of 3 would give -1 and
                    // clamp to 0.
                    value -= Constant.GridMarqueeOffset * 2;
                    if (value < 0) value = 0;
                    width = value;
                }
            }
            public double Height
            {
                get { return height; }
                set
                {
                    // By operator precedence this subtracts (offset * 2 - 1), one less than the
                    // width setter does. If the offset were 2, a height of 45 would be stored as
                    // 42, not 41.
                    value -= Constant.GridMarqueeOffset * 2 - 1;
                    if (value < 0) value = 0;
                    height = value;
                }
            }
            public marqueeSize()
            {
            }
        }

        public AppWindowManager WM { get; set; } = AppWindowManager.Get("");
        public BindManager BM { get; set; } = BindManager.Get("");

        /// <summary>
        /// Starts with no preselection. Init then treats null like Ⅱ and highlights the first
        /// column.
        /// </summary>
        public SearchETDTypeWindow()
        {
            InitializeComponent();
            SelectedETDType = null;
            Init();

            logger.LogInformation(LogUtility.GetEndLog("[起動]ETD壁タイプ選定表"));
        }

        /// <summary>
        /// The default must be stored before Init runs, because Init reads SelectedETDType to
        /// choose the column it highlights.
        /// </summary>
        public SearchETDTypeWindow(ETDWallType? defaultETDType = null)
        {
            InitializeComponent();

            SelectedETDType = defaultETDType;
            Init();

            logger.LogInformation(LogUtility.GetEndLog("defaultETDType:{0}", defaultETDType));
        }

        #region Window base系

        /// <summary>
        /// Order matters here. initGrid must create the rows and columns before the handlers and
        /// the initial selection use them, and the appearance is restored last, once the content
        /// exists.
        /// </summary>
        public void Init()
        {
            PresentationUtility.SetC1FlexGridStyle(this.Resources);

            initGrid();

            C1FlexGrid grid = this.c1grdNameList;

            // This handler is attached before the initial selection is assigned. That assignment
            // is already a full column, so the handler does not cancel it.
            grid.SelectionChanging += new System.EventHandler<CellRangeEventArgs>(this.c1grdNameList_SelectionChanging);
            grid.DoubleClick += new MouseButtonEventHandler(this.c1grdNameList_DoubleClick);
            btnOK.Click += new RoutedEventHandler(this.btnOK_Click);

            Closing += new System.ComponentModel.CancelEventHandler(this.SearchETDTypeWindow_Closing);

            int selectedIndex = 0;
            // Maps the type to its column index and must stay in step with the column order in
            // initGrid and the reverse mapping in btnOK_Click. Null, or any type not listed,
            // leaves the index at 0, so the Ⅱ column is selected.
            switch (SelectedETDType)
            {
                case ETDWallType.Ⅱ:
                    selectedIndex = 0;
                    break;
                case ETDWallType.Ⅲ:
                    selectedIndex = 1;
                    break;
                case ETDWallType.Ⅳ:
                    selectedIndex = 2;
                    break;
                case ETDWallType.Ⅴ:
                    selectedIndex = 3;
                    break;
                case ETDWallType.Ⅵ:
                    selectedIndex = 4;
                    break;
            }
            // Selects every row of the chosen column. With 16 rows and type Ⅳ this is the range
            // (0, 2) to (15, 2).
            grid.Selection = new CellRange(0, selectedIndex, grid.Rows.Count - 1, selectedIndex);

            grid.Focus();

            // Pairs with SaveToAppearanceInfo in the Closing handler, which uses the same key
            // argument.
            PresentationUtility.RestoreFromAppearanceInfo(this, "");
        }

        /// <summary>
        /// グリッドの初期設定
        /// </summary>
        private void initGrid()
        {
            // Builds the whole fixed table in code: the marquee, 5 data columns and 16 rows, the
            // cell text, then the row, column and top-left headers, and finally the cell factory.
            C1FlexGrid grid = this.c1grdNameList;

            // マーキー
            Rectangle marquee = grid.Marquee;
            // The marquee gets a margin of GridMarqueeOffset on every side, and marqueeSize
            // removes that margin from the bound sizes.
            marquee.StrokeThickness = 1;
            marquee.Margin = new Thickness(Constant.GridMarqueeOffset);
            Binding heightBinding = new Binding("Height");
            heightBinding.Mode = BindingMode.TwoWay;
            // Height and width each bind to their own marqueeSize instance, so the two setters
            // never share state. Values written back through the two-way bindings pass through
            // those setters.
            heightBinding.Source = new marqueeSize { };
            marquee.SetBinding(HeightProperty, heightBinding);
            Binding widthBinding = new Binding("Width");
            widthBinding.Mode = BindingMode.TwoWay;
            widthBinding.Source = new marqueeSize { };
            marquee.SetBinding(WidthProperty, widthBinding);

            // キーアクションの種別の設定
            grid.KeyActionEnter = KeyAction.MoveDown;

            // 列ヘッダ数を固定（１）にする
            grid.Rows.Frozen = 1;

            // 行高さ固定
            double rowHeight = grid.MaxRowHeight;
            // The old maximum is saved in rowHeight first and reused for the header rows. The cap
            // is then removed so the fixed heights below, up to 110, are not limited by it.
            grid.MaxRowHeight = double.NaN;

            grid.RowHeaderSelectedBackground = null;
            grid.CursorBackground = SystemColors.HighlightBrush;
            grid.CursorForeground = SystemColors.HighlightTextBrush;
            grid.SelectionBackground = SystemColors.HighlightBrush;
            grid.SelectionForeground = SystemColors.HighlightTextBrush;

            int rowIndex = 0;
            int colIndex = 0;

            grid.Columns.Clear();
            // Exactly five columns, one per type Ⅱ to Ⅵ. The index switches in Init and
            // btnOK_Click rely on this count and order.
            for (int i = 0; i < 5; i++)
            {
                grid.Columns.Add(new Column()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                });
            }

            colIndex = 0;
            grid.Columns[(colIndex++)].Width = new GridLength(80);
            grid.Columns[(colIndex++)].Width = new GridLength(80);
            grid.Columns[(colIndex++)].Width = new GridLength(80);
            grid.Columns[(colIndex++)].Width = new GridLength(80);
            grid.Columns[(colIndex++)].Width = new GridLength(80);

            grid.Rows.Clear();
            // Row 0 holds the type names and rows 1 to 15 hold one wall construction each. Each
            // row-header column below fills exactly these 16 entries.
            for (int i = 0; i < 16; i++)
            {
                grid.Rows.Add(new Row()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                });
            }

            rowIndex = 0;
            // Row 0 matches the column-header height saved from MaxRowHeight. The taller rows hold
            // the multi-line material descriptions in the row headers.
            grid.Rows[(rowIndex++)].Height = rowHeight;
            grid.Rows[(rowIndex++)].Height = 70;
            grid.Rows[(rowIndex++)].Height = 70;
            grid.Rows[(rowIndex++)].Height = 45;
            grid.Rows[(rowIndex++)].Height = 45;
            grid.Rows[(rowIndex++)].Height = 45;

            grid.Rows[(rowIndex++)].Height = 45;
            grid.Rows[(rowIndex++)].Height = 45;
            grid.Rows[(rowIndex++)].Height = 45;
            grid.Rows[(rowIndex++)].Height = 90;
            grid.Rows[(rowIndex++)].Height = 110;
            grid.Rows[(rowIndex++)].Height = 70;
            grid.Rows[(rowIndex++)].Height = 50;
            grid.Rows[(rowIndex++)].Height = 50;
            grid.Rows[(rowIndex++)].Height = 70;
            grid.Rows[(rowIndex++)].Height = 70;

            // Each column lists, per construction row, the thickness d band that falls under that
            // type. For row 1, Ⅱ covers 30～140, Ⅲ covers 140～230 and Ⅳ covers 230～, so the bands
            // meet end to end.
            rowIndex = 0;
            colIndex = 0;
            grid[rowIndex++, colIndex] = Constant.ETDWallTypeName(ETDWallType.Ⅱ);
            grid[rowIndex++, colIndex] = "30～140";
            grid[rowIndex++, colIndex] = "30～130";
            grid[rowIndex++, colIndex] = "ｄ = 0～100";
            grid[rowIndex++, colIndex] = "ｄ = 0～90";
            grid[rowIndex++, colIndex] = "ｄ = 0～80";
            grid[rowIndex++, colIndex] = "ｄ = 0～100";
            grid[rowIndex++, colIndex] = "ｄ = 0～90";
            grid[rowIndex++, colIndex] = "ｄ = 0～80";
            grid[rowIndex++, colIndex] = "30～60";
            grid[rowIndex++, colIndex] = "20～50";
            // Rows 11 to 15 are the external-insulation constructions. Types Ⅱ to Ⅳ do not apply
            // there and show a dash.
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";

            rowIndex = 0;
            colIndex++;
            grid[rowIndex++, colIndex] = Constant.ETDWallTypeName(ETDWallType.Ⅲ);
            grid[rowIndex++, colIndex] = "140～230";
            grid[rowIndex++, colIndex] = "130～210";
            grid[rowIndex++, colIndex] = "100～190";
            grid[rowIndex++, colIndex] = "90～180";
            grid[rowIndex++, colIndex] = "80～170";
            grid[rowIndex++, colIndex] = "100～200";
            grid[rowIndex++, colIndex] = "90～190";
            grid[rowIndex++, colIndex] = "80～180";
            grid[rowIndex++, colIndex] = "60～90";
            grid[rowIndex++, colIndex] = "50～80";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";

            rowIndex = 0;
            colIndex++;
            grid[rowIndex++, colIndex] = Constant.ETDWallTypeName(ETDWallType.Ⅳ);
            grid[rowIndex++, colIndex] = "230～";
            grid[rowIndex++, colIndex] = "210～";
            grid[rowIndex++, colIndex] = "190～";
            grid[rowIndex++, colIndex] = "180～";
            grid[rowIndex++, colIndex] = "170～";
            grid[rowIndex++, colIndex] = "200～";
            grid[rowIndex++, colIndex] = "190～";
            grid[rowIndex++, colIndex] = "180～";
            grid[rowIndex++, colIndex] = "90～";
            grid[rowIndex++, colIndex] = "80～";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";

            rowIndex = 0;
            colIndex++;
            grid[rowIndex++, colIndex] = Constant.ETDWallTypeName(ETDWallType.Ⅴ);
            // Ⅴ and Ⅵ apply only to rows 11 to 15, the reverse of columns 0 to 2, so rows 1 to 10
            // show a dash here.
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "ｄ = 0～140";
            grid[rowIndex++, colIndex] = "ｄ = 0～160";
            grid[rowIndex++, colIndex] = "ｄ = 0～140";
            grid[rowIndex++, colIndex] = "ｄ = 0～80";
            grid[rowIndex++, colIndex] = "ｄ = 0～60";

            rowIndex = 0;
            colIndex++;
            grid[rowIndex++, colIndex] = Constant.ETDWallTypeName(ETDWallType.Ⅵ);
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "－";
            grid[rowIndex++, colIndex] = "140～";
            grid[rowIndex++, colIndex] = "160～";
            grid[rowIndex++, colIndex] = "140～";
            grid[rowIndex++, colIndex] = "80～";
            grid[rowIndex++, colIndex] = "60～";

            GridPanel columnHeaders = grid.ColumnHeaders;
            // Replaces the column header with a single merging row of the same height as data row
            // 0.
            columnHeaders.Rows.Clear();
            rowIndex = 0;
            colIndex = 0;
            columnHeaders.Rows.Add(new Row());
            columnHeaders.Rows[rowIndex].Height = rowHeight;
            columnHeaders.Rows[rowIndex].AllowMerging = true;
            columnHeaders.Rows[rowIndex].HorizontalAlignment = HorizontalAlignment.Center;
            columnHeaders[rowIndex, colIndex++] = "壁タイプ";
            // The index on the left is read before colIndex++ takes effect, so the right side,
            // colIndex - 2, reads the column just written. For example, with colIndex 1 this
            // writes column 1 and copies column 0. All five cells end up holding 壁タイプ, which
            // AllowMerging can join into one header.
            columnHeaders[rowIndex, colIndex++] = columnHeaders[rowIndex, colIndex - 2];
            columnHeaders[rowIndex, colIndex++] = columnHeaders[rowIndex, colIndex - 2];
            columnHeaders[rowIndex, colIndex++] = columnHeaders[rowIndex, colIndex - 2];
            columnHeaders[rowIndex, colIndex++] = columnHeaders[rowIndex, colIndex - 2];

            GridPanel rowHeaders = grid.RowHeaders;
            // Replaces the row headers with four columns: insulation kind, material, image and
            // thickness L. The first three set AllowMerging, so equal adjacent texts can join.
            rowHeaders.Columns.Clear();
            rowIndex = 0;
            colIndex = 0;
            rowHeaders.Columns.Add(new Column());
            rowHeaders.Columns[colIndex].AllowMerging = true;
            rowHeaders.Columns[colIndex].Width = new GridLength(70);
            rowHeaders[rowIndex++, colIndex] = "断熱種類";
            rowHeaders[rowIndex++, colIndex] = "断熱なし";
            // The same read-after-increment trick as the column headers, run down the rows:
            // rowIndex - 2 is the row above the one being written. Rows 1 and 2 both get 断熱なし, and
            // rows 3 to 8 all get 内断熱.
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = "内断熱";

            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];

            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];

            rowHeaders[rowIndex++, colIndex] = "断熱あり";
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];

            rowHeaders[rowIndex++, colIndex] = "外断熱" + Environment.NewLine + "通気層工法";
            rowHeaders[rowIndex++, colIndex] = "外断熱" + Environment.NewLine + "密着工法";
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];

            rowIndex = 0;
            colIndex++;

            rowHeaders.Columns.Add(new Column());
            rowHeaders.Columns[colIndex].AllowMerging = true;
            rowHeaders.Columns[colIndex].Width = new GridLength(180);

            rowHeaders[rowIndex++, colIndex] = "材料";
            // Material descriptions are multi-line strings, aligned with tabs and full-width
            // spaces. Repeated texts, such as rows 3 to 5 and 6 to 8, are copied from the row
            // above so they can merge.
            rowHeaders[rowIndex++, colIndex] = "普通コンクリート\t　　ｄmm" + Environment.NewLine + "単層壁";
            rowHeaders[rowIndex++, colIndex] = "気泡コンクリート\t　　ｄmm" + Environment.NewLine + "単層壁";
            rowHeaders[rowIndex++, colIndex] = "普通コンクリート" + Environment.NewLine + "複層壁" + Environment.NewLine +
                                               Environment.NewLine +
                                               "普通コンクリート\t　　ｄmm" + Environment.NewLine +
                                               "スチレン発泡板\t　　Ｌmm" + Environment.NewLine +
                                               "石こう板又は同等品　　12 mm";
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = "普通コンクリート" + Environment.NewLine + "複層壁" + Environment.NewLine +
                                               Environment.NewLine +
                                               "普通コンクリート\t　　ｄmm" + Environment.NewLine +
                                               "スチレン発泡板\t　　Ｌmm" + Environment.NewLine +
                                               "空気層 半密閉" + Environment.NewLine +
                                               "石こう板\t\t　　9 mm" + Environment.NewLine +
                                               "石綿吸音板\t　　12 mm";
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = "金属板" + Environment.NewLine + "複層壁" + Environment.NewLine +
                                               Environment.NewLine +
                                               "鋼板\t\t　　1.5 mm" + Environment.NewLine +
                                               "ロックウール吹付け\t　　Ｌmm";
            rowHeaders[rowIndex++, colIndex] = "金属板" + Environment.NewLine + "複層壁" + Environment.NewLine +
                                               Environment.NewLine +
                                               "アルミ板\t\t　　3.0 mm" + Environment.NewLine +
                                               "空気層 半密閉" + Environment.NewLine +
                                               "ロックウール吹付け\t　　Ｌmm" + Environment.NewLine +
                                               "石こう板\t\t　　12 mm";
            rowHeaders[rowIndex++, colIndex] = "金属板" + Environment.NewLine + "通気層 (空気層  半密閉)" + Environment.NewLine +
                                               "グラスウール\t　　75 mm" + Environment.NewLine +
                                               "普通コンクリート\t　　ｄmm";
            rowHeaders[rowIndex++, colIndex] = "普通コンクリート" + Environment.NewLine + "複層壁" + Environment.NewLine +
                                               Environment.NewLine +
                                               "金属板" + Environment.NewLine +
                                               "スチレン発泡板\t　　Ｌmm" + Environment.NewLine +
                                               "普通コンクリート\t　　ｄmm";
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = "普通コンクリート" + Environment.NewLine + "複層壁" + Environment.NewLine +
                                               Environment.NewLine +
                                               "金属板" + Environment.NewLine +
                                               "スチレン発泡板\t　　Ｌmm" + Environment.NewLine +
                                               "普通コンクリート\t　　ｄmm" + Environment.NewLine +
                                               "空気層 半密閉" + Environment.NewLine +
                                               "こう板\t\t　　9 mm" + Environment.NewLine +
                                               "岩綿吸音板\t　　12 mm";
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];

            rowIndex = 0;
            colIndex++;

            rowHeaders.Columns.Add(new Column());
            rowHeaders.Columns[colIndex].AllowMerging = true;
            rowHeaders.Columns[colIndex].Width = new GridLength(70);

            // The image column holds file-name strings, repeated where several rows share one
            // picture. Rows 3 to 5, 6 to 8, 12 and 13, and 14 and 15 each share one.
            rowHeaders[rowIndex++, colIndex] = "イメージ図";
            rowHeaders[rowIndex++, colIndex] = "断熱なし1.png";
            rowHeaders[rowIndex++, colIndex] = "断熱なし2.png";
            rowHeaders[rowIndex++, colIndex] = "内断熱1.png";
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = "内断熱2.png";
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = "断熱あり1.png";
            rowHeaders[rowIndex++, colIndex] = "断熱あり2.png";
            rowHeaders[rowIndex++, colIndex] = "外断熱1.png";
            rowHeaders[rowIndex++, colIndex] = "外断熱2.png";
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];
            rowHeaders[rowIndex++, colIndex] = "外断熱3.png";
            rowHeaders[rowIndex++, colIndex] = rowHeaders[rowIndex - 2, colIndex];

            rowIndex = 0;
            colIndex++;

            rowHeaders.Columns.Add(new Column());
            // This column does not set AllowMerging, so each row keeps its own L value. Rows 3 to
            // 5 read 25, 50 and 100, and rows 6 to 8 read 0, 25 and 50.
            rowHeaders.Columns[colIndex].Width = new GridLength(60);

            rowHeaders[rowIndex++, colIndex] = "厚さＬ";
            rowHeaders[rowIndex++, colIndex] = "－";
            rowHeaders[rowIndex++, colIndex] = "－";
            rowHeaders[rowIndex++, colIndex] = "Ｌ= 25";
            rowHeaders[rowIndex++, colIndex] = "Ｌ= 50";
            rowHeaders[rowIndex++, colIndex] = "Ｌ= 100";
            rowHeaders[rowIndex++, colIndex] = "Ｌ= 0";
            rowHeaders[rowIndex++, colIndex] = "Ｌ= 25";
            rowHeaders[rowIndex++, colIndex] = "Ｌ= 50";
            rowHeaders[rowIndex++, colIndex] = "－";
            rowHeaders[rowIndex++, colIndex] = "－";
            rowHeaders[rowIndex++, colIndex] = "－";
            rowHeaders[rowIndex++, colIndex] = "Ｌ= 25";
            rowHeaders[rowIndex++, colIndex] = "Ｌ= 50";
            rowHeaders[rowIndex++, colIndex] = "Ｌ= 25";
            rowHeaders[rowIndex++, colIndex] = "Ｌ= 50";

            colIndex = 0;
            // The top-left area spans the four row-header columns. The same copy pattern below
            // puts 壁体構成 in all four of its cells.
            grid.TopLeftCells.Columns[(colIndex++)].HeaderHorizontalAlignment = HorizontalAlignment.Center;
            grid.TopLeftCells.Columns[(colIndex++)].HeaderHorizontalAlignment = HorizontalAlignment.Center;
            grid.TopLeftCells.Columns[(colIndex++)].HeaderHorizontalAlignment = HorizontalAlignment.Center;
            grid.TopLeftCells.Columns[(colIndex++)].HeaderHorizontalAlignment = HorizontalAlignment.Center;

            rowIndex = 0;
            colIndex = 0;
            grid.TopLeftCells[rowIndex, colIndex++] = "壁体構成";
            grid.TopLeftCells[rowIndex, colIndex++] = grid.TopLeftCells[rowIndex, colIndex - 2];
            grid.TopLeftCells[rowIndex, colIndex++] = grid.TopLeftCells[rowIndex, colIndex - 2];
            grid.TopLeftCells[rowIndex, colIndex++] = grid.TopLeftCells[rowIndex, colIndex - 2];

            // The cell factory is assigned last, after all cell contents are in place.
            grid.CellFactory = new SearchETDTypeCellFactory();
        }
        #endregion



        #region IContent メンバ

        public void SetDataContext(BindManager binder)
        {
        }

        #endregion

        /// <summary>
        /// 選択制限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c1grdNameList_SelectionChanging(object sender, CellRangeEventArgs e)
        {
            C1FlexGrid grid = this.c1grdNameList;
            // The allowed selection is the whole column named by the event, from row 0 to the last
            // row.
            var cr = new CellRange(0, e.Column, grid.Rows.Count - 1, e.Column);
            // Any other range, such as a single clicked cell (5, 2) compared with (0, 2) to (15,
            // 2), is cancelled and replaced by the full column. That replacement passes this
            // check, so it is not cancelled again.
            if (!e.CellRange.Equals(cr))
            {
                e.Cancel = true;
                grid.Selection = cr;
            }
        }

        /// <summary>
        /// ダブルクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c1grdNameList_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click gives the same result as pressing OK, so both paths share one
            // mapping.
            btnOK_Click(sender, new RoutedEventArgs());
        }

        /// <summary>
        /// OKボタン[OK]
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // 選択値取得
            switch (c1grdNameList.Selection.Column)
            {
                // The reverse of the switch in Init: column 0 to 4 maps to type Ⅱ to Ⅵ.
                case 0:
                    SelectedETDType = ETDWallType.Ⅱ;
                    break;

                case 1:
                    SelectedETDType = ETDWallType.Ⅲ;
                    break;

                case 2:
                    SelectedETDType = ETDWallType.Ⅳ;
                    break;

                case 3:
                    SelectedETDType = ETDWallType.Ⅴ;
                    break;

                case 4:
                    SelectedETDType = ETDWallType.Ⅵ;
                    break;

                // Any other column yields ETDWallType.Null, the enum member, not a C# null.
                default:
                    SelectedETDType = ETDWallType.Null;
                    break;
            }

            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true.
            DialogResult = true;
        }

        /// <summary>
        /// 保存処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchETDTypeWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, whether by OK or otherwise, and saves under the same key that
            // Init restores from.
            PresentationUtility.SaveToAppearanceInfo(this, "");
        }
    }
}

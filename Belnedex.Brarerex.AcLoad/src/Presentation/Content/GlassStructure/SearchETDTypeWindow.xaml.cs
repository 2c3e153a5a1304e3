/*
 * Shows a modal dialog where the user picks one wall type from a fixed comparison table, then the
 * caller reads the choice from SelectedETDType. A constructor records allType and the default
 * type, then Init builds the grid through _initGrid, wires the grid, button and closing events,
 * selects the starting column and restores the saved window appearance. The grid has six wall-type
 * columns over sixteen rows, with merged header bands on top and four merged row-header columns on
 * the left; when allType is false the last two columns are hidden. SelectionChanging keeps each
 * selection to one whole column, and OK or a double-click maps that column's index to an
 * ETDWallType and ends the dialog with DialogResult true.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

using System.Reflection;
using log4net;
using System.Windows.Markup;
using AlriDex.Common;
using AlriDex.WPF;
using AlriDex.WPF.Control;
using AlriDex.WPF.C1;
using Belnedex.Brarerex.AcLoad.Common;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad6.Model;
using AlriDex.WPF.BrarerexAL.Control;


namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    /// <summary>
    /// SearchETDTypeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SearchETDTypeWindow : Window, IContent
    {
        public AppWindowManager WM { get; set; } = AppWindowManager.Get("");

        public BindManager BM { get; set; } = BindManager.Get("");

        /// <summary>
        /// One logger per declaring type, used only for the start and end entries of the
        /// constructors and Init.
        /// </summary>
        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read by _initGrid to hide columns 4 and 5, and by Init to avoid starting on a hidden
        /// column, so it has to be set before Init runs.
        /// </summary>
        private bool allType = true;

        #region Constructor

        public SearchETDTypeWindow()
        {
            logger.Info(LogUtility.GetStartLog());

            this.InitializeComponent();

            // すべての種類を表示する
            allType = true;

            // With no default, Init's switch works on the enum's zero value instead; the selection
            // starts at column 0 unless that value has its own case.
            SelectedETDType = null;

            this.Init();

            logger.Info(LogUtility.GetEndLog());
        }


        /// <param name="allType"></param>
        /// <param name="defaultETDType"></param>
        public SearchETDTypeWindow(bool allType, ETDWallType? defaultETDType = null)
        {
            // The second constructor takes the filter and the starting type; defaultETDType also
            // stays as the result if the dialog is closed without OK.
            logger.Info(LogUtility.GetStartLog("allType:{0} - defaultETDType:{1}", allType, defaultETDType));

            this.InitializeComponent();

            // Assigned before Init, because _initGrid reads allType while it builds the columns.
            this.allType = allType;

            // Seeds the result property so that Init can choose the column to select first.
            this.SelectedETDType = defaultETDType;

            this.Init();

            logger.Info(LogUtility.GetEndLog("allType:{0} - defaultETDType:{1}", allType, defaultETDType));
        }

        #endregion

        public void Init()
        {
            logger.Info(LogUtility.GetStartLog());

            // スタイル情報を設定する
            PresentationUtility.SetC1FlexGridStyle(this.Resources);

            // Flex初期化
            _initGrid();

            // The grid must already be built by _initGrid here, because the selection below
            // depends on its column visibility and row count.
            C1FlexGrid c1gridStructureName = this.c1grdNameList;

            // C1FlexGridイベント
            c1gridStructureName.SelectionChanging += new EventHandler<C1.WPF.FlexGrid.CellRangeEventArgs>(c1grdNameList_SelectionChanging);
            // Double-click goes through the same path as the OK button, so a double-click accepts
            // the column that is selected at that moment.
            c1gridStructureName.DoubleClick += new MouseButtonEventHandler(c1grdNameList_DoubleClick);

            this.btnOK.Click += new RoutedEventHandler(btnOK_Click);
            // Saves the window appearance on close, so that the RestoreFromAppearanceInfo call at
            // the end of Init can reapply it next time.
            this.Closing += new CancelEventHandler(SearchETDTypeWindow_Closing);

            // 初期セル
            int targetCol = 0;

            // Maps the starting type to its column index, the reverse of btnOK_Click. A null
            // default becomes the enum's zero value, and a value with no case leaves targetCol at
            // 0.
            switch (this.SelectedETDType ?? 0)
            {
                case ETDWallType.ノンブリッヂ:
                    targetCol = 0;
                    break;
                case ETDWallType.ブリッヂ1:
                    targetCol = 1;
                    break;
                case ETDWallType.ブリッヂ2:
                    targetCol = 2;
                    break;
                case ETDWallType.ブリッヂ3:
                    targetCol = 3;
                    break;
                case ETDWallType.ブリッヂ:
                    targetCol = 4;
                    break;
                case ETDWallType.ブリッヂ外断熱:
                    targetCol = 5;
                    break;
            }

            // Columns are hidden only when allType is false (see _initGrid), so the visibility
            // check is needed only then.
            if (!allType && !c1gridStructureName.Columns[targetCol].Visible)
            {
                targetCol = 0;
            }

            // This selects the whole starting column, from row 0 to the last row, in the same
            // shape SelectionChanging enforces. If allType is false and SelectedETDType is ブリッヂ or
            // ブリッヂ外断熱, the first column is selected instead of the hidden one.
            c1gridStructureName.Selection = new CellRange(0, targetCol, c1gridStructureName.Rows.Count - 1, targetCol);
            // Gives the grid keyboard focus so arrow keys and Enter act on the table as soon as
            // the dialog opens.
            c1gridStructureName.Focus();

            // 画面イメージ補正
            PresentationUtility.RestoreFromAppearanceInfo(this);

            logger.Info(LogUtility.GetEndLog());
        }

        private void _initGrid()
        {
            // 定数スキン適用
            C1FlexGrid myGrid = this.c1grdNameList;

            // Setting up the marquee, the outline drawn around the selection: its margin insets it
            // by the offset, and its size is bound to marqueeSize, which shrinks it to match.
            System.Windows.Shapes.Rectangle marquee = myGrid.Marquee;
            marquee.StrokeThickness = 1;
            marquee.Margin = new System.Windows.Thickness(Constant.GridMarqueeOffset);

            // TwoWay makes sizes written to the marquee flow into marqueeSize, whose setters trim
            // and clamp them. Height and Width each get a separate instance.
            Binding markueeBinding1 = new Binding("Height");
            markueeBinding1.Mode = BindingMode.TwoWay;
            markueeBinding1.Source = new marqueeSize();
            marquee.SetBinding(FrameworkElement.HeightProperty, markueeBinding1);

            Binding markueeBinding = new Binding("Width");
            markueeBinding.Mode = BindingMode.TwoWay;
            markueeBinding.Source = new marqueeSize();
            marquee.SetBinding(FrameworkElement.WidthProperty, markueeBinding);

            // Enter moves to the next cell. SelectionChanging then widens the new selection to
            // that cell's whole column.
            myGrid.KeyActionEnter = KeyAction.MoveNext;

            // Keeps the first data row, which holds each wall-type name, in view while the taller
            // rows below scroll.
            myGrid.Rows.Frozen = 1;

            // The XAML value of MaxRowHeight is captured first and reused as the header row
            // height; the limit is then cleared with NaN so that rows taller than it (up to 110)
            // are not capped.
            double headerRowHeight = myGrid.MaxRowHeight;
            myGrid.MaxRowHeight = double.NaN;

            // Cursor and selection share the system highlight colours, so the whole selected
            // column looks uniform with the current cell inside it.
            myGrid.RowHeaderSelectedBackground = null;
            myGrid.CursorBackground = SystemColors.HighlightBrush;
            myGrid.CursorForeground = SystemColors.HighlightTextBrush;
            myGrid.SelectionBackground = SystemColors.HighlightBrush;
            myGrid.SelectionForeground = SystemColors.HighlightTextBrush;

            int rows = 0;
            int cols = 0;

            // 列定義
            myGrid.Columns.Clear();
            // Exactly six data columns; the switch statements in Init and btnOK_Click rely on this
            // order, from index 0 for ノンブリッヂ to index 5 for ブリッヂ外断熱.
            for (int index = 0; index < 6; index++)
            {
                myGrid.Columns.Add(new C1.WPF.FlexGrid.Column()
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                });
            }

            cols = 0;
            myGrid.Columns[cols++].Width = new System.Windows.GridLength(80);    // 壁タイプ - ノンブリッヂ
            myGrid.Columns[cols++].Width = new System.Windows.GridLength(80);    // 壁タイプ - 複合ブリッヂ-1
            myGrid.Columns[cols++].Width = new System.Windows.GridLength(80);    // 壁タイプ - 複合ブリッヂ-2
            myGrid.Columns[cols++].Width = new System.Windows.GridLength(80);    // 壁タイプ - 複合ブリッヂ-3
            myGrid.Columns[cols++].Width = new System.Windows.GridLength(80);    // 壁タイプ - ブリッヂ
            myGrid.Columns[cols++].Width = new System.Windows.GridLength(80);    // 壁タイプ - ブリッヂ 外断熱

            // Only the last two columns can be hidden. Init checks Visible so it never starts on
            // them, and btnOK_Click can still map 4 and 5 if they are shown.
            if (!allType)
            {
                myGrid.Columns[4].Visible = false;    // ブリッヂ
                myGrid.Columns[5].Visible = false;    // ブリッヂ 外断熱
            }

            // 行定義
            myGrid.Rows.Clear();
            // Sixteen rows; each column block below assigns exactly sixteen values, row 0 being
            // the type name and rows 1 to 15 the ranges.
            for (int index = 0; index < 16; index++)
            {
                myGrid.Rows.Add(new C1.WPF.FlexGrid.Row()
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                });
            }

            rows = 0;
            // Row 0 uses the captured header height so the wall-type name row matches the column
            // header band above it.
            myGrid.Rows[rows++].Height = headerRowHeight;   // 壁タイプ
            myGrid.Rows[rows++].Height = 70;   // イメージ図
            myGrid.Rows[rows++].Height = 70;   // イメージ図
            myGrid.Rows[rows++].Height = 45;   // 断熱種類
            myGrid.Rows[rows++].Height = 45;   // 断熱種類
            myGrid.Rows[rows++].Height = 45;   // 断熱種類
            myGrid.Rows[rows++].Height = 45;   // 断熱種類
            myGrid.Rows[rows++].Height = 45;   // 断熱種類
            myGrid.Rows[rows++].Height = 45;   // 断熱種類
            myGrid.Rows[rows++].Height = 90;   // 材料
            myGrid.Rows[rows++].Height = 110;  // 材料
            myGrid.Rows[rows++].Height = 70;   // 材料
            myGrid.Rows[rows++].Height = 50;   // 厚さＬ
            myGrid.Rows[rows++].Height = 50;   // 厚さＬ
            myGrid.Rows[rows++].Height = 70;   // 厚さＬ
            myGrid.Rows[rows++].Height = 70;   // 厚さＬ

            // Each column is filled top to bottom through the rows++ post-increment; the counter
            // is reset to 0 and cols is advanced before each new column.
            rows = 0; cols = 0;

            // データ
            //（壁タイプ - ノンブリッヂ）
            myGrid[rows++, cols] = Constant.ETDWallTypeName(ETDWallType.ノンブリッヂ);
            myGrid[rows++, cols] = "ｄ = 0～30";
            myGrid[rows++, cols] = "ｄ = 0～30";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "Ｌ = 0～30";
            myGrid[rows++, cols] = "Ｌ = 0～20";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";

            // The three ブリッヂ1 to ブリッヂ3 columns split the same rows into consecutive ranges; for
            // example row 1 goes 30～140, 140～230, then 230～.
            rows = 0; cols++;
            //（壁タイプ - 複合ブリッヂ-1）
            myGrid[rows++, cols] = Constant.ETDWallTypeName(ETDWallType.ブリッヂ1);
            myGrid[rows++, cols] = "30～140";
            myGrid[rows++, cols] = "30～130";
            myGrid[rows++, cols] = "ｄ = 0～100";
            myGrid[rows++, cols] = "ｄ = 0～90";
            myGrid[rows++, cols] = "ｄ = 0～80";
            myGrid[rows++, cols] = "ｄ = 0～100";
            myGrid[rows++, cols] = "ｄ = 0～90";
            myGrid[rows++, cols] = "ｄ = 0～80";
            myGrid[rows++, cols] = "30～60";
            myGrid[rows++, cols] = "20～50";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";

            rows = 0; cols++;
            //（壁タイプ - 複合ブリッヂ-2）
            myGrid[rows++, cols] = Constant.ETDWallTypeName(ETDWallType.ブリッヂ2);
            myGrid[rows++, cols] = "140～230";
            myGrid[rows++, cols] = "130～210";
            myGrid[rows++, cols] = "100～190";
            myGrid[rows++, cols] = "90～180";
            myGrid[rows++, cols] = "80～170";
            myGrid[rows++, cols] = "100～200";
            myGrid[rows++, cols] = "90～190";
            myGrid[rows++, cols] = "80～180";
            myGrid[rows++, cols] = "60～90";
            myGrid[rows++, cols] = "50～80";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";

            rows = 0; cols++;
            //（壁タイプ - 複合ブリッヂ-3）
            myGrid[rows++, cols] = Constant.ETDWallTypeName(ETDWallType.ブリッヂ3);
            myGrid[rows++, cols] = "230～";
            myGrid[rows++, cols] = "210～";
            myGrid[rows++, cols] = "190～";
            myGrid[rows++, cols] = "180～";
            myGrid[rows++, cols] = "170～";
            myGrid[rows++, cols] = "200～";
            myGrid[rows++, cols] = "190～";
            myGrid[rows++, cols] = "180～";
            myGrid[rows++, cols] = "90～";
            myGrid[rows++, cols] = "80～";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";

            // The last two columns use only rows 11 to 15, the outer-insulation rows. The rows
            // above show "－", the reverse of the first four columns.
            rows = 0; cols++;
            //（壁タイプ - ブリッヂ）
            myGrid[rows++, cols] = Constant.ETDWallTypeName(ETDWallType.ブリッヂ);
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "ｄ = 0～140";
            myGrid[rows++, cols] = "ｄ = 0～160";
            myGrid[rows++, cols] = "ｄ = 0～140";
            myGrid[rows++, cols] = "ｄ = 0～80";
            myGrid[rows++, cols] = "ｄ = 0～60";

            rows = 0; cols++;
            //（壁タイプ - ブリッヂ 外断熱）
            myGrid[rows++, cols] = Constant.ETDWallTypeName(ETDWallType.ブリッヂ外断熱);
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "－";
            myGrid[rows++, cols] = "140～";
            myGrid[rows++, cols] = "160～";
            myGrid[rows++, cols] = "140～";
            myGrid[rows++, cols] = "80～";
            myGrid[rows++, cols] = "60～";

            // ヘッダー
            GridPanel headerTable = myGrid.ColumnHeaders;

            // The column header is rebuilt as a single row; AllowMerging lets adjacent cells with
            // equal text merge into one band.
            headerTable.Rows.Clear();
            rows = 0; cols = 0;
            headerTable.Rows.Add(new Row());
            headerTable.Rows[rows].Height = headerRowHeight;
            headerTable.Rows[rows].AllowMerging = true;
            headerTable.Rows[rows].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            headerTable[rows, cols++] = "壁タイプ";
            // The left-hand cols++ runs before the right side: cols yields 1 and becomes 2, so
            // cols - 2 reads cell 0. Each line copies "壁タイプ" one cell right, so all six header
            // cells match and merge.
            headerTable[rows, cols++] = headerTable[rows, cols - 2];
            headerTable[rows, cols++] = headerTable[rows, cols - 2];
            headerTable[rows, cols++] = headerTable[rows, cols - 2];
            headerTable[rows, cols++] = headerTable[rows, cols - 2];
            headerTable[rows, cols++] = headerTable[rows, cols - 2];

            // Four row-header columns are built: insulation kind, material build-up, image file
            // name and thickness L. Each has sixteen entries, one per data row.
            GridPanel rowHeaderTable = myGrid.RowHeaders;
            rowHeaderTable.Columns.Clear();
            rows = 0; cols = 0;
            // This column is 70 wide and merges equal vertical neighbours, so repeated kinds show
            // as one tall cell.
            rowHeaderTable.Columns.Add(new Column());
            rowHeaderTable.Columns[cols].Width = new System.Windows.GridLength(70);
            rowHeaderTable.Columns[cols].AllowMerging = true;
            rowHeaderTable[rows++, cols] = "断熱種類";
            rowHeaderTable[rows++, cols] = "断熱なし";
            // rows++ yields 2 and becomes 3, so rows - 2 reads row 1. The copied "断熱なし" makes rows
            // 1 and 2 equal, and they merge.
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = "内断熱";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = "断熱あり";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = "外断熱" + Environment.NewLine + "通気層工法";
            rowHeaderTable[rows++, cols] = "外断熱" + Environment.NewLine + "密着工法";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];

            // The material column is 180 wide. Its tabs and U+3000 ideographic spaces line up the
            // thickness text inside the multi-line descriptions.
            rows = 0; cols++;
            rowHeaderTable.Columns.Add(new Column());
            rowHeaderTable.Columns[cols].AllowMerging = true;
            rowHeaderTable.Columns[cols].Width = new System.Windows.GridLength(180);
            rowHeaderTable[rows++, cols] = "材料";
            // Row 1 and row 2 hold different materials, so they stay separate even though both are
            // 断熱なし in the first column.
            rowHeaderTable[rows++, cols] = "普通コンクリート\t\u3000\u3000ｄmm" + Environment.NewLine + "単層壁";
            rowHeaderTable[rows++, cols] = "気泡コンクリート\t\u3000\u3000ｄmm" + Environment.NewLine + "単層壁";
            rowHeaderTable[rows++, cols] = "普通コンクリート" + Environment.NewLine + "複層壁" + Environment.NewLine + Environment.NewLine
                                         + "普通コンクリート\t\u3000\u3000ｄmm" + Environment.NewLine + "スチレン発泡板\t\u3000\u3000Ｌmm" + Environment.NewLine + "石こう板又は同等品\u3000\u300012 mm";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = "普通コンクリート" + Environment.NewLine + "複層壁" + Environment.NewLine + Environment.NewLine
                                         + "普通コンクリート\t\u3000\u3000ｄmm" + Environment.NewLine + "スチレン発泡板\t\u3000\u3000Ｌmm" + Environment.NewLine
                                         + "空気層 半密閉" + Environment.NewLine + "石こう板\t\t\u3000\u30009 mm" + Environment.NewLine + "石綿吸音板\t\u3000\u300012 mm";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = "金属板" + Environment.NewLine + "複層壁" + Environment.NewLine + Environment.NewLine
                                         + "鋼板\t\t\u3000\u30001.5 mm" + Environment.NewLine + "ロックウール吹付け\t\u3000\u3000Ｌmm";
            rowHeaderTable[rows++, cols] = "金属板" + Environment.NewLine + "複層壁" + Environment.NewLine + Environment.NewLine
                                         + "アルミ板\t\t\u3000\u30003.0 mm" + Environment.NewLine + "空気層 半密閉" + Environment.NewLine
                                         + "ロックウール吹付け\t\u3000\u3000Ｌmm" + Environment.NewLine + "石こう板\t\t\u3000\u300012 mm";
            rowHeaderTable[rows++, cols] = "金属板" + Environment.NewLine + "通気層 (空気層  半密閉)" + Environment.NewLine
                                         + "グラスウール\t\u3000\u300075 mm" + Environment.NewLine + "普通コンクリート\t\u3000\u3000ｄmm";
            rowHeaderTable[rows++, cols] = "普通コンクリート" + Environment.NewLine + "複層壁" + Environment.NewLine + Environment.NewLine
                                         + "金属板" + Environment.NewLine + "スチレン発泡板\t\u3000\u3000Ｌmm" + Environment.NewLine
                                         + "普通コンクリート\t\u3000\u3000ｄmm";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = "普通コンクリート" + Environment.NewLine + "複層壁" + Environment.NewLine + Environment.NewLine
                                         + "金属板" + Environment.NewLine + "スチレン発泡板\t\u3000\u3000Ｌmm" + Environment.NewLine
                                         + "普通コンクリート\t\u3000\u3000ｄmm" + Environment.NewLine + "空気層 半密閉" + Environment.NewLine
                                         + "こう板\t\t\u3000\u30009 mm" + Environment.NewLine + "岩綿吸音板\t\u3000\u300012 mm";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];

            // The third column holds image file names as plain text; equal names in adjacent rows
            // merge just like the other text.
            rows = 0; cols++;
            rowHeaderTable.Columns.Add(new Column());
            rowHeaderTable.Columns[cols].AllowMerging = true;
            rowHeaderTable.Columns[cols].Width = new System.Windows.GridLength(70);
            rowHeaderTable[rows++, cols] = "イメージ図";
            // Rows 3 to 5 and rows 6 to 8 each repeat one file name through the copy-from-above
            // pattern, so each group shows as a single merged cell.
            rowHeaderTable[rows++, cols] = "断熱なし1.png";
            rowHeaderTable[rows++, cols] = "断熱なし2.png";
            rowHeaderTable[rows++, cols] = "内断熱1.png";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = "内断熱2.png";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = "断熱あり1.png";
            rowHeaderTable[rows++, cols] = "断熱あり2.png";
            rowHeaderTable[rows++, cols] = "外断熱1.png";
            rowHeaderTable[rows++, cols] = "外断熱2.png";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];
            rowHeaderTable[rows++, cols] = "外断熱3.png";
            rowHeaderTable[rows++, cols] = rowHeaderTable[rows - 2, cols];

            rows = 0; cols++;
            rowHeaderTable.Columns.Add(new Column());
            // This column does not turn AllowMerging on, unlike the three before it, so equal
            // neighbours such as the "Ｌ= 25" entries keep their own cells.
            rowHeaderTable.Columns[cols].Width = new System.Windows.GridLength(60);
            rowHeaderTable[rows++, cols] = "厚さＬ";
            rowHeaderTable[rows++, cols] = "－";
            rowHeaderTable[rows++, cols] = "－";
            // Rows 3 to 8 pair each insulation build-up with its L value; for example row 4 is the
            // first 内断熱 material with Ｌ= 50.
            rowHeaderTable[rows++, cols] = "Ｌ= 25";
            rowHeaderTable[rows++, cols] = "Ｌ= 50";
            rowHeaderTable[rows++, cols] = "Ｌ= 100";
            rowHeaderTable[rows++, cols] = "Ｌ= 0";
            rowHeaderTable[rows++, cols] = "Ｌ= 25";
            rowHeaderTable[rows++, cols] = "Ｌ= 50";
            rowHeaderTable[rows++, cols] = "－";
            rowHeaderTable[rows++, cols] = "－";
            rowHeaderTable[rows++, cols] = "－";
            rowHeaderTable[rows++, cols] = "Ｌ= 25";
            rowHeaderTable[rows++, cols] = "Ｌ= 50";
            rowHeaderTable[rows++, cols] = "Ｌ= 25";
            rowHeaderTable[rows++, cols] = "Ｌ= 50";

            ////コーナー部分
            cols = 0;
            // There is one top-left column for each of the four row-header columns, all centred so
            // that the merged caption sits in the middle.
            myGrid.TopLeftCells.Columns[cols++].HeaderHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            myGrid.TopLeftCells.Columns[cols++].HeaderHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            myGrid.TopLeftCells.Columns[cols++].HeaderHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            myGrid.TopLeftCells.Columns[cols++].HeaderHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            rows = 0;
            cols = 0;
            myGrid.TopLeftCells[rows, cols++] = "壁体構成";
            // Same post-increment trace as the column header: this fills cells 1 to 3 with cell
            // 0's "壁体構成", so the corner merges into one caption.
            myGrid.TopLeftCells[rows, cols++] = myGrid.TopLeftCells[rows, cols - 2];
            myGrid.TopLeftCells[rows, cols++] = myGrid.TopLeftCells[rows, cols - 2];
            myGrid.TopLeftCells[rows, cols++] = myGrid.TopLeftCells[rows, cols - 2];

            // Assigned last, after every cell and header value is in place.
            myGrid.CellFactory = new SearchETDTypeCellFactory();
        }

        public void SetDataContext(BindManager binder)
        {
            
        }

        private void c1grdNameList_SelectionChanging(object sender, C1.WPF.FlexGrid.CellRangeEventArgs e)
        {
            C1FlexGrid myGrid = this.c1grdNameList;

            // The allowed shape is every row of the column under the proposed selection, from row
            // 0 to Rows.Count - 1.
            var SelectionRange = new CellRange(0, e.Column, myGrid.Rows.Count - 1, e.Column);

            // Any other range, such as one cell or a multi-column drag, is cancelled and replaced.
            // The replacement already equals SelectionRange, so passing through this handler again
            // does not cancel it.
            if (!e.CellRange.Equals(SelectionRange))
            {
                e.Cancel = true;
                myGrid.Selection = SelectionRange;
            }
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        void c1grdNameList_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A fresh RoutedEventArgs is passed because btnOK_Click uses only the grid's current
            // selection.
            this.btnOK_Click(sender, new RoutedEventArgs());
        }



        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Selection.Column is the column of the selected range, which the SelectionChanging
            // handler keeps to a single column; its index maps back through the same order as
            // Init's switch.
            switch (this.c1grdNameList.Selection.Column)
            {
                case 0:
                    this.SelectedETDType = ETDWallType.ノンブリッヂ;
                    break;
                case 1:
                    this.SelectedETDType = ETDWallType.ブリッヂ1;
                    break;
                case 2:
                    this.SelectedETDType = ETDWallType.ブリッヂ2;
                    break;
                case 3:
                    this.SelectedETDType = ETDWallType.ブリッヂ3;
                    break;
                case 4:
                    this.SelectedETDType = ETDWallType.ブリッヂ;
                    break;
                case 5:
                    this.SelectedETDType = ETDWallType.ブリッヂ外断熱;
                    break;
                default:
                    // Any index outside 0 to 5 produces 未設定 instead of leaving the previous value.
                    this.SelectedETDType = ETDWallType.未設定;
                    break;
            }

            // Setting DialogResult on a window opened with ShowDialog closes it and returns true
            // to the caller, which then reads SelectedETDType.
            this.DialogResult = true;
        }

        void SearchETDTypeWindow_Closing(object sender, CancelEventArgs e)
        {
            // Runs for every close, whether by OK or otherwise, so the appearance is saved even
            // when no type is chosen.
            PresentationUtility.SaveToAppearanceInfo(this);
        }

        /// <summary>
        /// Holds the starting type from the constructor, and after OK the type of the selected
        /// column. Only this class can set it.
        /// </summary>
        public ETDWallType? SelectedETDType { get; private set; }

        /// <summary>
        /// The binding source for the marquee's size: each setter trims the incoming value by the
        /// margin offset and stores it, never below zero.
        /// </summary>
        private class marqueeSize
        {
            private double width;

            public double Width
            {
                get { return width; }
                set
                {
                    // The offset is removed from both sides. With an offset of 2, a width of 80
                    // becomes 76, and a width of 3 gives -1, which is clamped to 0.
                    value = value - Constant.GridMarqueeOffset * 2;
                    if (value < 0)
                        value = 0;
                    width = value;
                }
            }

            private double height;

            public double Height
            {
                get { return height; }
                set
                {
                    // Height is trimmed by one pixel less than Width. With an offset of 2, a
                    // height of 45 becomes 45 - 3 = 42.
                    value = value - (Constant.GridMarqueeOffset * 2 - 1);
                    if (value < 0)
                        value = 0;
                    height = value;
                }
            }
        }
    }
}

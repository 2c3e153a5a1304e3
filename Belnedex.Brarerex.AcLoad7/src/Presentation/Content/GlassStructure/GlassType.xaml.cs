/*
 * A user control with a three-column FlexGrid that lists number, glass type and blind type, plus a
 * search popup on the glass type column. Init calls initGrid, which rebuilds the single header
 * row, shows blind types by enum name and registers searchGlass with C1FlexGridEx. Choosing a
 * glass in the popup writes its ID into the number column of that row.
 */
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AlriDex.WPF;
using AlriDex.Common.Logging;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// GlassType.xaml の相互作用ロジック
    /// </summary>
    public partial class GlassType : ContentUserControl
    {
        /// <summary>
        /// GlassType クラスのインスタンスを初期化します。
        /// </summary>
        public GlassType() : this(null)
        {
            // Only in design mode does the parameterless constructor build the XAML and initialise
            // the grid itself.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }
        }

        public GlassType(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        public override void Init()
        {
            base.Init();
            initGrid();
        }

        /// <summary>
        /// The enum order gives the column indexes: 番号 is 0, ガラス種類 is 1 and ブラインド種類 is 2.
        /// </summary>
        private enum colItem { 番号, ガラス種類, ブラインド種類 }

        /// <summary>
        /// グリッドの初期化を行います。
        /// </summary>
        private void initGrid()
        {
            C1FlexGrid grid = this.c1grdGlassType;
            GridPanel gridHeader = grid.ColumnHeaders;
            gridHeader.Rows.Clear();
            gridHeader.Rows.DefaultSize = grid.MaxRowHeight;
            gridHeader.Rows.Add(new Row());
            gridHeader.Rows[0].Height = gridHeader.Rows[0].ActualHeight;
            gridHeader[0, (int)colItem.番号] = "番号";
            gridHeader[0, (int)colItem.ガラス種類] = "ガラス種類";
            gridHeader[0, (int)colItem.ブラインド種類] = "ブラインド種類";
            Dictionary<int, string> blindTypeDictionary = new Dictionary<int, string>();
            // Maps each BlindType integer value to its member name, so the blind column shows
            // names instead of numbers.
            foreach (BlindType item in Enum.GetValues(typeof(BlindType)))
            {
                blindTypeDictionary[(int)item] = Enum.GetName(typeof(BlindType), item);
            }
            grid.Columns[(int)colItem.ブラインド種類].ValueConverter = new ColumnValueConverter(blindTypeDictionary);

            // グリッド機能追加
            Action<int, int, Point> search = new Action<int, int, Point>(searchGlass);
            // Search is attached only to the glass type column; C1FlexGridEx calls searchGlass
            // with the row, the column and a point.
            C1FlexGridEx gridEx = new C1FlexGridEx(grid)
            {
                SearchCols = { { (int)colItem.ガラス種類, search } }
            };
            gridEx.Initialize();
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        /// <summary>
        /// ガラスの名称探索画面を開く処理
        /// </summary>
        private void searchGlass(int row, int col, Point viewPoint)
        {
            C1FlexGrid grid = this.c1grdGlassType;
            // The popup starts from the row's current number and is placed using the row's height
            // and the given point.
            SearchGlassWindow dialog = new SearchGlassWindow(grid[row, (int)colItem.番号] as string);
            dialog.WindowStartupLocation = WindowStartupLocation.Manual;
            viewPoint = PresentationUtility.GetWindowPoint(grid.Rows[row].ActualHeight, dialog, viewPoint);

            // ウィンドウ表示
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), dialog, viewPoint);
            // Show does not block, so the Closing handler below is attached before the popup can
            // be closed by the user. If Result is false the grid is left as it was. Otherwise the
            // selected ID goes into 番号, columns 0 to 2 of that row are redrawn, and the selection
            // moves to the blind column.
            dialog.Show();
            dialog.Closing += (o, ee) =>
            {
                SearchGlassWindow d = o as SearchGlassWindow;
                if (d.Result == false)
                {
                    return;
                }
                grid[row, (int)colItem.番号] = d.SelectedID;
                grid.Invalidate(new CellRange(row, (int)colItem.番号, row, (int)colItem.ブラインド種類));
                WM.IsViewPageDataContextChanged = true;
                grid.Select(row, (int)colItem.ブラインド種類);
            };
        }
    }
}

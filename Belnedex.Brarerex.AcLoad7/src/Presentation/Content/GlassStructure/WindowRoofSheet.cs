/*
 * Shows a list of window eaves and louvers. Each row holds a symbol and, in sheet view, the type,
 * eave and louver dimensions, SG values for four summer times, and remarks. ViewType sets the
 * layout: page view shows only the symbol column, stretched to fill, while sheet view shows every
 * column at a resizable width. initGrid builds a two-row header, shows the type column through a
 * converter, and gives the grid helper a rule that locks cells according to each row's data. The
 * selection is saved in OnHistoryRestoring and restored by the next SetDataContext. After an edit,
 * the cells whose state depends on the edited column are redrawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// ガラス構成 窓ひさし・ルーバーの名前一覧表のビュー。
    /// </summary>
    public partial class WindowRoofSheet : ContentUserControl
    {
        /// <summary>
        /// 窓ひさしの情報を表示する列
        /// </summary>
        private enum colItem
        {
            /// <summary>
            /// Each member is cast to int and used as a column index, and the redraw ranges in
            /// c1grdNameList_SourceUpdated span runs of members. The order here must therefore
            /// match the grid's column order.
            /// </summary>
            記号,
            直接入力,
            ひさしタイプ,
            bd2,
            b,
            bd1,
            H,
            h2,
            hd,
            w,
            v2,
            v1,
            wL,
            dL,
            lL,
            /// <summary>
            /// The four SG columns are labelled in initGrid with the names of the summer times at
            /// 9, 12, 14 and 16.
            /// </summary>
            SGAt09,
            SGAt12,
            SGAt14,
            SGAt16,
            備考,
        }

        /// <summary>表示対象</summary>
        public static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register("ViewType", typeof(ViewType), typeof(WindowRoofSheet), new PropertyMetadata(ViewType.ページ表示,
                (s, e) =>
                {
                    // The static callback casts the sender back to this control before calling the
                    // instance handler.
                    if (s is WindowRoofSheet sender)
                        sender.onViewTypeChanged();
                }));
        private void onViewTypeChanged()
        {
            var grid = this.c1grdNameList;
            // The width is read before anything changes. Sheet view then fixes the symbol column
            // at the pixel width it had just before the switch.
            double defNameWidth = grid.Columns[(int)colItem.記号].ActualWidth;
            // Every column except the symbol column is visible only in sheet view.
            foreach (colItem type in Enum.GetValues(typeof(colItem)))
            {
                if (type == colItem.記号) continue;
                grid.Columns[(int)type].Visible = (this.ViewType == ViewType.シート表示);
            }

            if (this.ViewType == ViewType.ページ表示)
            {
                // 選択列を調整
                if (grid.Selection.Column != (int)colItem.記号 || grid.Selection.Column2 != (int)colItem.記号)
                    grid.Selection = new CellRange(grid.Selection.Row, (int)colItem.記号, grid.Selection.Row2, (int)colItem.記号);

                // 記号の幅調整を中止
                grid.Columns[(int)colItem.記号].Width = new GridLength(1, GridUnitType.Star);
                // Column resizing is turned off while the symbol column fills the width.
                grid.AllowResizing = AllowResizing.None;
            }
            else
            {
                // 幅調整を復活
                grid.Columns[(int)colItem.記号].Width = new GridLength(defNameWidth);
                // Only column resizing is allowed again in sheet view.
                grid.AllowResizing = AllowResizing.Columns;
            }
        }

        /// <summary>現在の表示対象</summary>
        public ViewType ViewType { get { return (ViewType)GetValue(ViewTypeProperty); } set { SetValue(ViewTypeProperty, value); } }

        /// <summary>選択行列</summary>
        private CellRange? lstSelection;

        /// <summary>
        /// A null window manager is passed on. XAML is loaded and Init runs only in the designer.
        /// </summary>
        public WindowRoofSheet() : this(null)
        {
            // for design
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                Init();
            }
        }

        public WindowRoofSheet(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Init()
        {
            base.Init();

            initGrid();

            this.c1grdNameList.SourceUpdated += c1grdNameList_SourceUpdated;
            this.c1grdNameList.LostFocus += c1grdNameList_LostFocus;
        }

        /// <summary>
        /// グリッドの初期化
        /// </summary>
        private void initGrid()
        {
            C1FlexGrid grid = this.c1grdNameList;

            // Enterキーで下に移動
            grid.KeyActionEnter = KeyAction.None;

            // 名称を固定列にする
            grid.Columns.Frozen = 1;

            // 縦スクロールバーを表示する
            grid.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

            // 列の表示状況に初期化
            onViewTypeChanged();

            // ヘッダ
            var header = grid.ColumnHeaders;
            // The header is rebuilt from scratch as two rows.
            header.Rows.Clear();
            header.Rows.DefaultSize = grid.MaxRowHeight;

            header.Rows.Add(new Row());
            // Row 0 holds group captions. All nine eave dimension columns share one caption, the
            // three louver columns share another, and the four SG columns share a third. The
            // symbol, direct input, type and remarks columns repeat their caption in both rows.
            header.Rows[0].Height = header.Rows[0].ActualHeight;
            header[0, (int)colItem.記号] = "ひさし・ルーバー" + Environment.NewLine + "記号";
            header[0, (int)colItem.直接入力] = "直接" + Environment.NewLine + "入力";
            header[0, (int)colItem.ひさしタイプ] = "タイプ";
            header[0, (int)colItem.bd1] = "ひさし寸法[mm]";
            header[0, (int)colItem.b] = "ひさし寸法[mm]";
            header[0, (int)colItem.bd2] = "ひさし寸法[mm]";
            header[0, (int)colItem.H] = "ひさし寸法[mm]";
            header[0, (int)colItem.h2] = "ひさし寸法[mm]";
            header[0, (int)colItem.hd] = "ひさし寸法[mm]";
            header[0, (int)colItem.v1] = "ひさし寸法[mm]";
            header[0, (int)colItem.v2] = "ひさし寸法[mm]";
            header[0, (int)colItem.w] = "ひさし寸法[mm]";
            header[0, (int)colItem.wL] = "ルーバー寸法[mm]";
            header[0, (int)colItem.dL] = "ルーバー寸法[mm]";
            header[0, (int)colItem.lL] = "ルーバー寸法[mm]";
            header[0, (int)colItem.SGAt09] = "ＳＧ";
            header[0, (int)colItem.SGAt12] = "ＳＧ";
            header[0, (int)colItem.SGAt14] = "ＳＧ";
            header[0, (int)colItem.SGAt16] = "ＳＧ";
            header[0, (int)colItem.備考] = "備考";

            header.Rows.Add(new Row());
            // Row 1 gives each column its own label. The louver columns reuse the letters w, d and
            // l, and the SG columns take the time names.
            header.Rows[1].Height = header.Rows[1].ActualHeight;
            header[1, (int)colItem.記号] = "ひさし・ルーバー" + Environment.NewLine + "記号";
            header[1, (int)colItem.直接入力] = "直接" + Environment.NewLine + "入力";
            header[1, (int)colItem.ひさしタイプ] = "タイプ";
            header[1, (int)colItem.bd1] = "b\'1";
            header[1, (int)colItem.b] = "b";
            header[1, (int)colItem.bd2] = "b\'2";
            header[1, (int)colItem.H] = "H";
            header[1, (int)colItem.hd] = "h\'";
            header[1, (int)colItem.h2] = "h";
            header[1, (int)colItem.v1] = "v1";
            header[1, (int)colItem.v2] = "v2";
            header[1, (int)colItem.w] = "w";
            header[1, (int)colItem.wL] = "w";
            header[1, (int)colItem.dL] = "d";
            header[1, (int)colItem.lL] = "l";
            // Each SG label comes from Constant.TimeName for the matching summer time.
            header[1, (int)colItem.SGAt09] = Constant.TimeName(CalcTimeType.夏期_9);
            header[1, (int)colItem.SGAt12] = Constant.TimeName(CalcTimeType.夏期_12);
            header[1, (int)colItem.SGAt14] = Constant.TimeName(CalcTimeType.夏期_14);
            header[1, (int)colItem.SGAt16] = Constant.TimeName(CalcTimeType.夏期_16);
            header[1, (int)colItem.備考] = "備考";

            // 列の変更
            Dictionary<int, string> dicWindowRoofType = new Dictionary<int, string>();
            // Builds a map from each WindowRoofType's int value to its display name, which the
            // converter uses for the type column.
            foreach (WindowRoofType type in Enum.GetValues(typeof(WindowRoofType)))
                dicWindowRoofType[(int)type] = Constant.WindowRoofTypeName(type);
            grid.Columns[(int)colItem.ひさしタイプ].ValueConverter = new ColumnValueConverter(dicWindowRoofType);

            new C1FlexGridEx(grid)
            {
                // Row selection is kept only in page view, where just the symbol column is shown.
                IsDispRowNumber = true,
                KeyCols = { { (int)colItem.記号, "Name" } },
                IsKeepRowSelection = () => this.ViewType == ViewType.ページ表示,
                IsReadOnlyCell = (row, col) =>
            {
                // The row's item is treated as a WindowRoofSymbolNameDc. A row whose Name is blank
                // or whitespace is read-only in every column.
                var data = grid.Rows[row].DataItem as WindowRoofSymbolNameDc;
                if (string.IsNullOrWhiteSpace(data.Name))
                    return true;

                // The first pass uses DirectInputSG. When it is on, the type and dimension columns
                // lock; when it is off, the four SG columns lock.
                switch (col)
                {
                    case (int)colItem.ひさしタイプ:
                    case (int)colItem.bd2:
                    case (int)colItem.b:
                    case (int)colItem.bd1:
                    case (int)colItem.H:
                    case (int)colItem.h2:
                    case (int)colItem.hd:
                    case (int)colItem.w:
                    case (int)colItem.v2:
                    case (int)colItem.v1:
                    case (int)colItem.wL:
                    case (int)colItem.dL:
                    case (int)colItem.lL:
                        if (data.DirectInputSG) return true;
                        break;
                    case (int)colItem.SGAt09:
                    case (int)colItem.SGAt12:
                    case (int)colItem.SGAt14:
                    case (int)colItem.SGAt16:
                        if (!data.DirectInputSG)
                            return true;
                        break;
                }

                // The second pass is reached for dimension columns only when DirectInputSG is off.
                // Such a column is editable only if the row's IsSize reports the matching size;
                // for example, the louver w column checks wLouver.
                switch (col)
                {
                    case (int)colItem.bd1:
                        return !data.IsSize(WindowRoofSizeType.bd1);
                    case (int)colItem.b:
                        return !data.IsSize(WindowRoofSizeType.b);
                    case (int)colItem.bd2:
                        return !data.IsSize(WindowRoofSizeType.bd2);
                    case (int)colItem.H:
                        return !data.IsSize(WindowRoofSizeType.H);
                    case (int)colItem.hd:
                        return !data.IsSize(WindowRoofSizeType.hd);
                    case (int)colItem.h2:
                        return !data.IsSize(WindowRoofSizeType.h2);
                    case (int)colItem.v1:
                        return !data.IsSize(WindowRoofSizeType.v1);
                    case (int)colItem.v2:
                        return !data.IsSize(WindowRoofSizeType.v2);
                    case (int)colItem.w:
                        return !data.IsSize(WindowRoofSizeType.w);
                    case (int)colItem.wL:
                        return !data.IsSize(WindowRoofSizeType.wLouver);
                    case (int)colItem.dL:
                        return !data.IsSize(WindowRoofSizeType.dLouver);
                    case (int)colItem.lL:
                        return !data.IsSize(WindowRoofSizeType.lLouver);
                }

                // For a named row this leaves the symbol, direct input and remarks columns
                // editable. The SG columns are editable only with direct input on, and the type
                // column only with it off.
                return false;

            }
            }.Initialize();
        }

        /// <summary>
        /// データソースの設定
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
            // Reapplies any selection saved by OnHistoryRestoring, then clears it so that a later
            // rebind keeps the grid's own selection.
            if (this.lstSelection != null)
                this.c1grdNameList.Selection = this.lstSelection.Value;
            this.lstSelection = null;
        }

        /// <summary>
        /// 待避
        /// </summary>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryRestoring(sender, e);

            // Ends any open cell edit before the selection is captured.
            this.c1grdNameList.FinishEditing(true);
            this.lstSelection = this.c1grdNameList.Selection;
        }

        private void c1grdNameList_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            var grid = this.c1grdNameList;
            // The edited column decides what is redrawn. A symbol edit redraws only the edited
            // cells, which matters because a blank name locks the whole row. Edits in columns not
            // checked here redraw nothing.
            if (grid.EditorRange.ContainsColumn((int)colItem.記号))
                grid.Invalidate(grid.EditorRange);
            else
            if (grid.EditorRange.ContainsColumn((int)colItem.直接入力))
                grid.Invalidate(new CellRange(grid.EditorRange.Row, (int)colItem.ひさしタイプ, grid.EditorRange.Row2, (int)colItem.SGAt16));
            else
            if (grid.EditorRange.ContainsColumn((int)colItem.ひさしタイプ))
                grid.Invalidate(new CellRange(grid.EditorRange.Row, (int)colItem.bd2, grid.EditorRange.Row2, (int)colItem.lL));
        }

        /// <summary>
        /// フォーカス喪失
        /// </summary>
        private void c1grdNameList_LostFocus(object sender, RoutedEventArgs e)
        {
            var grid = this.c1grdNameList;
            if (grid == null) return;

            var editable = grid.CollectionView as IEditableCollectionView;
            if (editable == null) return;

            // With no item in edit, selecting the anchor row and column collapses a multi-cell
            // selection to that single cell.
            if (editable.IsEditingItem == false) grid.Select(grid.Selection.Row, grid.Selection.Column);
        }
    }
}

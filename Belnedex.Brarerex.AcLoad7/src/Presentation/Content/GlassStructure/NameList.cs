/*
 * Shows one grid of names for a single structure kind, and relabels its header cell whenever the
 * StructureKind dependency property changes. Init builds the grid and hooks its events.
 * OnHistoryRestoring ends any open edit and stores the current selection in lstSelection. The next
 * SetDataContext puts that selection back and clears it, so these two calls are expected in that
 * order. When focus leaves and no item is being edited, the selection shrinks to its anchor cell.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// ガラス構成 名前一覧表のビュー。
    /// </summary>
    public partial class NameList : ContentUserControl
    {
        /// <summary>表示対象</summary>
        public static readonly DependencyProperty StructureKindProperty =
            DependencyProperty.Register("StructureKind", typeof(ComponentTypes), typeof(NameList), new PropertyMetadata(ComponentTypes.None,
                (s, e) =>
                {
                    // The registered callback is static, so it casts the sender back to this
                    // control before calling the instance handler. Changes on any other object are
                    // ignored.
                    if (s is NameList sender)
                        sender.onStructureKindChanged();
                }));
        private void onStructureKindChanged()
        {
            // The single header cell gets the wall type name for the current kind, a line break
            // and the label. This two-line text is why initGrid doubles the header row height.
            this.c1grdNameList.ColumnHeaders[0, 0] = Constant.WallTypeName(StructureKind) + Environment.NewLine + "記号";
        }

        /// <summary>現在の表示対象</summary>
        public ComponentTypes StructureKind { get { return (ComponentTypes)GetValue(StructureKindProperty); } set { SetValue(StructureKindProperty, value); } }

        /// <summary>選択行列</summary>
        private CellRange? lstSelection;

        /// <summary>
        /// A null window manager is passed on. XAML is loaded and Init runs only in the designer,
        /// so at run time this constructor does neither.
        /// </summary>
        public NameList() : this(null)
        {
            // for design
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                Init();
            }
        }

        public NameList(AppWindowManager appWindowManager = null) : base(appWindowManager)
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

            // ヘッダ
            var header = grid.ColumnHeaders;
            header.Rows.Clear();
            header.Rows.DefaultSize = grid.MaxRowHeight;
            header.Rows.Add(new Row());
            // Doubles the row's measured height so the two-line label fits.
            header.Rows[0].Height = header.Rows[0].ActualHeight * 2;
            // Writes the label once now, because the property callback fires only when the value
            // changes and a kind left at its default would never label the header.
            onStructureKindChanged();

            // The helper gets row numbering, column 0 as key column bound to Name, and a
            // row-selection rule that is always on. Its Initialize then applies these settings to
            // the grid.
            new C1FlexGridEx(grid)
            {
                IsDispRowNumber = true,
                KeyCols = { { 0, "Name" } },
                IsKeepRowSelection = () => true,
            }.Initialize();
        }

        /// <summary>
        /// データソースの設定
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
            // After the data source is replaced, reapplies any selection saved by
            // OnHistoryRestoring. The saved value is then cleared, so a later rebind without a
            // restore leaves the grid's own selection alone.
            if (lstSelection != null)
                c1grdNameList.Selection = lstSelection.Value;
            lstSelection = null;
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
            // After a binding writes back to its source, only the cells under the editor are
            // redrawn.
            this.c1grdNameList.Invalidate(this.c1grdNameList.EditorRange);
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

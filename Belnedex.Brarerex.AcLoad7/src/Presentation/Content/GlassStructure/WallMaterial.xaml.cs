/*
 * A WPF user control whose FlexGrid lists the construction materials of the current wall symbol,
 * one WallMaterialDc per row. initGrid builds a single double-height header row and freezes the
 * first two columns. Through C1FlexGridEx it also sets the key columns, the per-cell read-only
 * rules, and search buttons that open popup windows and write their choice back into the row.
 * DirectInputK hides or shows the thickness, conductivity and resistance columns. Added rows take
 * the owning symbol's ID and kind, and removed rows trigger a rebuild of its image list and a
 * recalculation of wall values. The selection taken in OnHistoryRestoring is reapplied by the next
 * SetDataContext.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using C1.WPF;
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Presentation;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
	/// <summary>
	/// WallMaterial.xaml の相互作用ロジック
	/// </summary>
	public partial class WallMaterial : ContentUserControl {
		#region Model

		/// <summary>グリッドの列</summary>
		enum colItem : int {
			/// <summary>番号</summary>
			番号 = 0,
			/// <summary>材料名</summary>
			材料名,
			/// <summary>厚さ</summary>
			厚さ,
			/// <summary>熱伝導率λ</summary>
			熱伝導率λ,
			/// <summary>熱抵抗γ</summary>
			熱抵抗γ,
			/// <summary>材料図</summary>
			材料図,
			/// <summary>備考</summary>
			備考,
		}

        #endregion

        #region 依存プロパティ

        /// <summary>直接熱抵抗入力を使用するか</summary>
        public bool? DirectInputK {
            get { return (bool?)GetValue(DirectInputKProperty); }
            set { SetValue(DirectInputKProperty, value); }
        }
        /// <summary>
        /// The default is false, and the callback only fires on a real change, so the three columns
        /// keep their XAML visibility until the value changes.
        /// </summary>
        public static readonly DependencyProperty DirectInputKProperty =
            DependencyProperty.Register("DirectInputK", typeof(bool?), typeof(WallMaterial),
            new PropertyMetadata(false, (s, e) => { var c = s as WallMaterial; if (c != null) c.onDirectInputKChanged(); }));

        #endregion


        /// <summary>
        /// As with the other content controls, InitializeComponent and Init run here only in the
        /// WPF designer.
        /// </summary>
        public WallMaterial()
            : this(null) {
            // WPFデザイナーからのエントリポイント
            if (DesignerProperties.GetIsInDesignMode(this)) {
                InitializeComponent();
                Init();
            }
        }

        public WallMaterial(AppWindowManager appWindowManager = null)
            : base(appWindowManager) {
        }
        
        public override void Init() {
            base.Init();

            // gridの初期設定
            initGrid();

            // Row adds and removes in the grid keep the owning symbol in step through
            // c1grdWallMaterial_Rows_CollectionChanged.
            c1grdWallMaterial.Rows.CollectionChanged += c1grdWallMaterial_Rows_CollectionChanged;
        }

        /// <summary>履歴復元前の選択範囲</summary>
        C1.WPF.FlexGrid.CellRange? lstSelection = null;

        /// <summary>
        /// 熱伝導率のチェックのOFF/ONに伴うグリッドの列表示の切り替え
        /// </summary>
        private void onDirectInputKChanged() {
            var grid = this.c1grdWallMaterial;
            // A null value counts as false, so the three columns hide only when DirectInputK is
            // exactly true.
            grid.Columns[(int)colItem.厚さ].Visible = !this.DirectInputK.GetValueOrDefault(false);
            grid.Columns[(int)colItem.熱伝導率λ].Visible = !this.DirectInputK.GetValueOrDefault(false);
            grid.Columns[(int)colItem.熱抵抗γ].Visible = !this.DirectInputK.GetValueOrDefault(false);
        }
        
        /// <summary>
        /// gridの初期設定
        /// </summary>
        private void initGrid() {
            var grid = this.c1grdWallMaterial;
            // Freezing two columns keeps 番号 and 材料名 (indices 0 and 1 in colItem) in view while the
            // grid scrolls sideways.
            grid.Columns.Frozen = 2;

            // 列ヘッダー
            var hd = grid.ColumnHeaders;
            // The header is rebuilt as one row whose height is doubled, so each caption fits its
            // unit on a second line.
            hd.Rows.Clear();
            hd.Rows.DefaultSize = grid.MaxRowHeight;
            hd.Rows.Add(new C1.WPF.FlexGrid.Row());
            hd.Rows[0].Height = hd.Rows[0].ActualHeight * 2;
            // The colItem values are used as column indexes, so the enum order must match the
            // order of the grid columns.
            hd[0, (int)colItem.番号] = "番号";
            hd[0, (int)colItem.材料名] = "材料名";
            hd[0, (int)colItem.厚さ] = "厚さ" + Environment.NewLine + "[mm]";
            hd[0, (int)colItem.熱伝導率λ] = "熱伝導率λ" + Environment.NewLine + "[W/(m・K)]";
            hd[0, (int)colItem.熱抵抗γ] = "熱抵抗γ" + Environment.NewLine + "[m²・K/W]";
            hd[0, (int)colItem.材料図] = "材料図";
            hd[0, (int)colItem.備考] = "備考";

            // The helper pairs the number and name columns with the WallMaterialDc properties ID
            // and Name.
            new C1FlexGridEx(grid) {
                IsDispRowNumber = true,
                // キー列指定
                KeyCols = { 
                    { (int)colItem.番号, nameof(WallMaterialDc.ID) },
                    { (int)colItem.材料名, nameof(WallMaterialDc.Name) },
                },
                IsReadOnlyCell = (row, col) => {
                    var dc = grid.Rows[row].DataItem as WallMaterialDc;
                    // A row with neither an ID nor a name is fully read-only until one of them is
                    // entered.
                    if (dc.ID == null && (dc.Name ?? "") == "") return true;

                    switch (col) {
                        case (int)colItem.厚さ:
                            // The lifted comparison dc.ID != 0 is also true for a null ID. For
                            // example, ID 5 with no λ locks thickness, while ID 0 stays editable
                            // unless γ is set and both thickness and λ are empty.
                            if (dc.ID != 0 && dc.Lambda == null) return true;
                            if (dc.Gamma != null) { if ((dc.Thickness == null) && (dc.Lambda == null)) return true; }
                            break;
                        case (int)colItem.熱伝導率λ:
                            // λ can be typed only on rows whose ID is exactly 0.
                            if (dc.ID != 0) return true;
                            if (dc.Gamma != null) { if ((dc.Thickness == null) && (dc.Lambda == null)) return true; }
                            break;
                        case (int)colItem.熱抵抗γ:
                            if (dc.ID != 0) return true;
                            // γ is editable only on ID-0 rows with no thickness and no λ. For
                            // example, ID 0 with a 12 mm thickness locks it, so the two ways of
                            // entering resistance exclude each other.
                            return (dc.Thickness != null) || (dc.Lambda != null);
                        case (int)colItem.材料図:
                            if (dc.ID != 0) return true;
                            break;
                        default:
                            break;

                    }
                    // 番号, 材料名 and 備考 become editable as soon as the row has an ID or a name.
                    return false;
                },
                SearchCols = {
                    {(int)colItem.材料名, searchMaterial },          // 名称検索ボタン
                    {(int)colItem.材料図, searchImageFile },          // 画像ファイル検索ボタン
                },
            }.Initialize();


        }

        public override void SetDataContext(BindManager binder) {
            base.SetDataContext(binder);

            // The selection saved before a history restore is applied once and then cleared, so a
            // later rebinding does not reapply it.
            if (lstSelection.HasValue) {
                this.c1grdWallMaterial.Selection = lstSelection.Value;
            }
            lstSelection = null;
        }

		public override void OnHistoryRestoring( object sender, AppWindowManagerEventArgs e ) {
			base.OnHistoryRestoring( sender, e );
			// Saved here for the following SetDataContext to reapply.
			lstSelection = this.c1grdWallMaterial.Selection;
		}

        void c1grdWallMaterial_Rows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            // Reset events, such as a full rebind, are ignored.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset) return;

            var symbol = this.DataContext as SymbolNameDc;
            if (symbol == null) return;

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add) {
                // 追加行の記号IDと構造種別が初期化されていないので補正
                var item = (e.NewItems[0] as C1.WPF.FlexGrid.BoundRow).DataItem as WallMaterialDc;
                item.WallID = symbol.ID;
                item.StructureKind = symbol.StructureKind;
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove) {
                // A removed row may drop an image or change totals, so the image list is rebuilt
                // and wall values are recalculated for the symbol's kind.
                symbol.SetImageList();
                RecalcGlassStructure.RecalcWallValue(symbol.StructureKind);
            }
        }

        #region グリッドセル内の各種検索ウインドウ

        /// <summary>
        /// 構成材料検索ウインドウを開く
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        void searchMaterial(int row, int col, Point viewPoint) {
            var grid = this.c1grdWallMaterial;

            // 検索ウインドウ構築
            var dlg = new SearchWallMaterialWindow(grid[row, (int)colItem.番号] as int?);
            dlg.WindowStartupLocation = WindowStartupLocation.Manual;
            viewPoint = PresentationUtility.GetWindowPoint(grid.Rows[row].ActualHeight, dlg, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), dlg, viewPoint);
            dlg.Show();


            // 検索ウインドウが閉じた時
            dlg.Closing += (object o, CancelEventArgs ee) => {
                var search = o as SearchWallMaterialWindow;
                // A false Result leaves the row unchanged.
                if (!search.Result) return;
                
                grid[row, (int)colItem.番号] = search.SelectedID;
                // Writing the ID can change the other cells, so columns 0 to 6 (the whole
                // seven-column row) are redrawn.
                grid.Invalidate(new C1.WPF.FlexGrid.CellRange(row, 0, row, 6));
                // 遷移前に編集内容確認させる
                WM.IsViewPageDataContextChanged = true;

                // The cursor moves on to thickness when that column shows, and to the image column
                // when DirectInputK hides it.
                if (grid.Columns[(int)colItem.厚さ].IsVisible) {
                    grid.Select(row, (int)colItem.厚さ);
                } else {
                    grid.Select(row, (int)colItem.材料図);
                }
            };
        }

        /// <summary>
        /// 材料図検索ウインドウを開く
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        void searchImageFile(int row, int col, Point viewPoint) {
            var grid = this.c1grdWallMaterial;

            // 検索ウインドウ構築
            var dlg = new SearchMaterialImageWindow(grid[row, (int)colItem.材料図]?.ToString(), null);
            dlg.WindowStartupLocation = WindowStartupLocation.Manual;
            viewPoint = PresentationUtility.GetWindowPoint(grid.Rows[row].ActualHeight, dlg, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), dlg, viewPoint);
            dlg.Show();

            // 検索ウインドウが閉じた時
            dlg.Closing += (object o, CancelEventArgs ee) => {
                var search = o as SearchMaterialImageWindow;
                if (!search.Result) return;

                grid[row, (int)colItem.材料図] = search.SelectedImage;
                // Only the 材料名 cell of this row is invalidated.
                grid.Invalidate(new C1.WPF.FlexGrid.CellRange(row, (int)colItem.材料名));
                // 遷移前に編集内容確認させる
                WM.IsViewPageDataContextChanged = true;

                // After an image is chosen, selection moves on to the remarks column.
                grid.Select(row, (int)colItem.備考);
            };
        }

        #endregion
    }
}

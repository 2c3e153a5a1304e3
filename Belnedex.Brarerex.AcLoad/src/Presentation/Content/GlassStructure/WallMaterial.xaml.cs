/*
 * Shows a FlexGrid of wall material rows, each bound to a WallMaterialDc with an ID, name,
 * thickness, lambda, gamma and image. Init builds the two-line header and freezes the first two
 * columns. Through C1FlexGridEx it also registers a per-cell read-only rule and popup searches on
 * the material-name and image columns. DirectInputK hides or shows the thickness, lambda and gamma
 * columns, which also decides where the cursor lands after a material is picked. Added rows get
 * the owning SymbolNameDc's ID and structure kind, and removed rows trigger an image-list refresh
 * and wall recalculation. OnHistoryRestoring saves the selection so the next SetDataContext can
 * restore it.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.WPF;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    /// <summary>
    /// WallMaterial.xaml の相互作用ロジック
    /// </summary>
    public partial class WallMaterial : ContentUserControl
    {
        /// <summary>列</summary>
        private enum colItem
        {
            /// <summary>番号</summary>
            番号,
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
            備考
        }

        /// <summary>選択範囲</summary>
        private CellRange? lstSelection = null;

        #region プロパティの定義

        /// <summary>DirectInputK</summary>
        public static readonly DependencyProperty DirectInputKProperty =
            DependencyProperty.Register(
                "DirectInputK", typeof(bool?), typeof(WallMaterial), new PropertyMetadata((s, e) =>
                {
                    // The change callback is static, so it casts the sender back to this control;
                    // a sender of any other type is ignored.
                    WallMaterial control = s as WallMaterial;
                    if (control != null) control.onDirectInputKChanged();
                })
                {
                    // The callback does not run for the default value, so the columns keep the
                    // grid's own visibility until DirectInputK is first changed.
                    DefaultValue = false
                });
        /// <summary>DirectInputK算出変更時の処理</summary>
        private void onDirectInputKChanged()
        {
            var grid = this.c1grdWallMaterial;
            // A null DirectInputK counts as false, so all three calculation columns stay visible
            // unless it is exactly true.
            grid.Columns[(int)colItem.厚さ].Visible = !(this.DirectInputK ?? false);
            grid.Columns[(int)colItem.熱伝導率λ].Visible = !(this.DirectInputK ?? false);
            grid.Columns[(int)colItem.熱抵抗γ].Visible = !(this.DirectInputK ?? false);
        }

        /// <summary>DirectInputK</summary>
        public bool? DirectInputK
        {
            get { return (bool?)GetValue(DirectInputKProperty); }
            set { SetValue(DirectInputKProperty, value); }
        }

        #endregion


        /// <summary>ロガー</summary>
        private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>(DeepCopy用)コンストラクタ</summary>
        public WallMaterial() : this(null)
        {
            // Outside the designer this constructor sets up nothing itself; only in design mode
            // does it load the XAML and run Init.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>コンストラクタ</summary>
        /// <param name="appWindowManager"></param>
        public WallMaterial(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>初期化</summary>
        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog(""));

            base.Init();
            this.initGrid();
            // The handler is attached after initGrid, so it fires for later bound-row changes, not
            // for the header rows built during setup.
            this.c1grdWallMaterial.Rows.CollectionChanged += c1grdWallMaterial_Rows_CollectionChanged;
            logger.Info(LogUtility.GetEndLog(""));
        }

        /// <summary>グリッドの初期化</summary>
        private void initGrid()
        {
            var grid = c1grdWallMaterial;

            // グリッドの共通設定処理が終わった後に、設定したい場合がある
            grid.Columns.Frozen = (int)colItem.材料名 + 1;    //列固定
            var lstColumnHeaders = grid.ColumnHeaders;
            // Any existing header rows are cleared first, so exactly one header row exists and
            // index 0 below refers to it.
            lstColumnHeaders.Rows.Clear();
            lstColumnHeaders.Rows.DefaultSize = grid.MaxRowHeight;    //行の指定がない場合のデフォルトの高さ
            lstColumnHeaders.Rows.Add(new Row());
            // 行数を増やすには、以下の様にRow１行の行数２行文の高さにして、行内で改行する
            lstColumnHeaders.Rows[0].Height = lstColumnHeaders.Rows[0].ActualHeight * 2;

            lstColumnHeaders[0, (int)colItem.番号] = "番号";
            lstColumnHeaders[0, (int)colItem.材料名] = "材料名";
            lstColumnHeaders[0, (int)colItem.厚さ] = "厚さ" + Environment.NewLine + "[mm]";
            lstColumnHeaders[0, (int)colItem.熱伝導率λ] = "熱伝導率λ" + Environment.NewLine + "[W/(m・K)]";
            lstColumnHeaders[0, (int)colItem.熱抵抗γ] = "熱抵抗γ" + Environment.NewLine + "[m²・K/W]";
            lstColumnHeaders[0, (int)colItem.材料図] = "材料図";
            lstColumnHeaders[0, (int)colItem.備考] = "備考";

            var c1 = new C1FlexGridEx(grid)
            {
                IsDispRowNumber = true, // ヘッダのカラムに行番号出力
                KeyCols = { 
                            {(int)colItem.番号, nameof(WallMaterialDc.ID)},
                            {(int)colItem.材料名, nameof(WallMaterialDc.Name)},
                          },    // キー列KeyCols[col番号] = DataItemキー名
                IsReadOnlyCell = (row, col) =>
                {
                    var item = grid.Rows[row].DataItem as WallMaterialDc;

                    // A row with no ID and an empty or null name is the blank entry row, so every
                    // cell in it is locked until a material is chosen through the name search.
                    if (item.ID == null && (item.Name ?? "") == "")
                    {   // 新規、材料名空白は必ず空白行　入力不可
                        return (true);  // 変更不可
                    }

                    if (col == (int)colItem.厚さ)
                    {
                        // ID is nullable, so a null ID also counts as not 0 here. Thickness is
                        // locked when the ID is not 0 and lambda is empty.
                        if (item.ID != 0 && item.Lambda == null)
                        {
                            return (true);  // 変更不可
                        }
                        // Thickness is also locked when only gamma is filled. Example: ID 0,
                        // thickness null, lambda null, gamma 0.5 locks thickness and lambda but
                        // leaves gamma editable.
                        if (item.Gamma != null)
                        {
                            if (item.Thickness == null && item.Lambda == null)
                            {   // 熱伝導率＝空白 、厚さ＝空白
                                return (true);  // 変更不可
                            }
                        }
                    }

                    if (col == (int)colItem.熱伝導率λ)
                    {
                        // Lambda can be edited only when the ID is exactly 0, and then only if
                        // gamma is not the sole value entered.
                        if (item.ID != 0)
                        {
                            return (true);  // 変更不可
                        }
                        if (item.Gamma != null)
                        {
                            if (item.Thickness == null && item.Lambda == null)
                            {   // 熱伝導率＝空白 、厚さ＝空白
                                return (true);  // 変更不可
                            }
                        }
                    }

                    if (col == (int)colItem.熱抵抗γ)
                    {
                        if (item.ID != 0)
                        {
                            return (true);  // 変更不可
                        }
                        // With ID 0, gamma is locked as soon as thickness or lambda holds a value.
                        // Example: thickness 10, lambda null returns true, so gamma is locked.
                        return item.Thickness != null || item.Lambda != null;  // Γは自動採番である為、編集条件は、厚さ、熱伝導率が未入力時。
                    }

                    if (col == (int)colItem.材料図)
                    {
                        if (item.ID != 0)
                        {
                            return (true);  // 変更不可
                        }
                    }

                    return (false); // 変更可能

                },

                SearchCols = { { (int)colItem.材料名, searchMaterial }, {(int)colItem.材料図, searchImageFile } }
            };
            c1.Initialize();    // ヘッダーを成形
        }

        #region オーバーライド

        /// <summary>
        /// DataContext設定
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            logger.Info(LogUtility.GetStartLog(""));

            base.SetDataContext(binder);
            // Restores the selection captured in OnHistoryRestoring after the rebind, then clears
            // it so it is applied only once.
            if (this.lstSelection != null) this.c1grdWallMaterial.Selection = this.lstSelection.Value;
            this.lstSelection = null;

            logger.Info(LogUtility.GetEndLog(""));
        }

        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {

            logger.Info(LogUtility.GetStartLog(""));

            base.OnHistoryRestoring(sender, e);
            // The selection is saved after the base restore runs, so that SetDataContext can
            // re-apply it once the data context is replaced.
            this.lstSelection = this.c1grdWallMaterial.Selection;

            logger.Info(LogUtility.GetEndLog(""));
        }
        #endregion

        #region イベント
        /// <summary>行追加</summary>
        private void c1grdWallMaterial_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no item lists, so it is skipped, and without a SymbolNameDc context
            // there is nothing to copy or recalculate.
            if (e.Action == NotifyCollectionChangedAction.Reset) return;
            var dc = DataContext as SymbolNameDc;
            if (dc == null) return;

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first new item is handled; its DataItem gets the parent's ID and
                // structure kind so the row belongs to the current wall.
                var newRow = (Row)((BoundRow)e.NewItems[0]);
                var wm = newRow.DataItem as WallMaterialDc;
                wm.WallID = dc.ID;
                wm.StructureKind = dc.StructureKind;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // After a removal the image list is rebuilt and the wall values are recalculated
                // for this structure kind, so the totals exclude the deleted layer.
                dc.SetImageList();
                RecalcGlassStructure.RecalcWallValue(dc.StructureKind);
            }
        }
        #endregion

        #region ポップアップ処理

        /// <summary>材料検索処理</summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="viewPoint"></param>
        private void searchMaterial(int row, int col, Point viewPoint)
        {
            var grid = c1grdWallMaterial;
            // The current 番号 value, which may be null on the blank row, is passed so the popup can
            // start from the existing material.
            var subWindow = new SearchWallMaterialWindow(grid[row, (int)colItem.番号] as int?);
            subWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            viewPoint = PresentationUtility.GetWindowPoint(grid.Rows[row].ActualHeight, subWindow, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), subWindow, viewPoint);
            // Show is non-blocking, so the result is handled in the Closing handler attached
            // below, not after this call returns.
            subWindow.Show();

            subWindow.Closing += (o, ee) =>
            {
                var owner = o as SearchWallMaterialWindow;
                if (!owner.Result) return;

                // Writing the chosen ID into 番号 and repainting 番号 through 備考 refreshes the whole
                // row from the newly chosen material.
                grid[row, (int)colItem.番号] = owner.SelectedID;
                grid.Invalidate(new CellRange(row, (int)colItem.番号, row, (int)colItem.備考));

                // Marks the page data as changed so the edit made through the popup is treated
                // like a direct cell edit.
                this.WM.IsViewPageDataContextChanged = true;

                // 厚さが活性化していたら、厚さ、そうでなければ、材料図
                if (grid.Columns[(int)colItem.厚さ].IsVisible)
                {
                    grid.Select(row, (int)colItem.厚さ);
                }
                else
                {
                    grid.Select(row, (int)colItem.材料図);
                }

            };
        }

        /// <summary>材料図検索処理</summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="viewPoint"></param>
        private void searchImageFile(int row, int col, Point viewPoint)
        {
            var grid = c1grdWallMaterial;
            // The current image value, or null if the cell is empty, is passed so the popup can
            // show the existing choice.
            var subWindow = new SearchMaterialImageWindow(grid[row, (int)colItem.材料図]?.ToString());
            subWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            viewPoint = PresentationUtility.GetWindowPoint(grid.Rows[row].ActualHeight, subWindow, viewPoint);
            WPFUtility.AddAutoCloseEvent(Window.GetWindow(this), subWindow, viewPoint);
            subWindow.Show();

            subWindow.Closing += (o, ee) =>
            {
                var owner = o as SearchMaterialImageWindow;
                // A cancelled popup leaves the row unchanged; after a confirmed pick the cursor
                // moves on to the 備考 column.
                if (!owner.Result) return;

                grid[row, (int)colItem.材料図] = owner.SelectedImage; // 変更
                grid.Invalidate(new CellRange(row, (int)colItem.材料名));

                this.WM.IsViewPageDataContextChanged = true;

                grid.Select(row, (int)colItem.備考);

            };
        }

        #endregion ポップアップ処理
    }
}

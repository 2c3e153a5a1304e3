/*
 * A WPF control shows a two-column (夏期/冬期) grid of wall values and decides which cells can be
 * edited. The decision combines the DirectInputK dependency property with the structure kind read
 * from the grid's DataContext. Changing DirectInputK invalidates the grid so it redraws.
 * OnHistoryRestoring saves the grid selection, and the next SetDataContext call restores it once,
 * so the selection must be saved before it is restored.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System.ComponentModel;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// WallValue.xaml の相互作用ロジック
    /// </summary>
    public partial class WallValue : ContentUserControl
    {
        /// <summary>
        /// The logger is named after the declaring class, found by reflection at field
        /// initialisation.
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType.Name);

        // 直接入力カラム
        enum colItem
        {
            /// <summary>
            /// The enum values are used as column indices, so the order must match the header
            /// columns: 夏期 is column 0 and 冬期 is column 1.
            /// </summary>
            夏期 = 0,
            冬期
        };

        /// <summary>
        /// Ｋの直接入力から値変更されたイベント処理
        /// </summary>
        private void onDirectInputKChanged()
        {
            // Triggered from the property-changed callback, so every new DirectInputK value, null
            // included, causes a redraw.
            c1grdWallValue.Invalidate();
        }

        #region 依存プロパティ(DependencyProperty)の設定処理

        /// <summary>
        /// Ｋの直接入力可否
        /// </summary>
        public bool? DirectInputK
        {
            get { return (bool?)GetValue(DirectInputKProperty); }
            set { SetValue(DirectInputKProperty, value); }
        }
        public static readonly DependencyProperty DirectInputKProperty =
            DependencyProperty.Register("DirectInputK", typeof(bool?), typeof(WallValue),
                new PropertyMetadata(false, (s, e) => {
                    WallValue us = s as WallValue;
                    if (us != null)
                    {
                        us.onDirectInputKChanged();
                    }
                }));
        #endregion

        public WallValue() : this(null)
        {
            // Outside design mode this constructor does nothing beyond the base call with a null
            // manager.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // デザイナー機能で表示するときだけ使うコンストラクタ
                InitializeComponent();
                Init();
                return;
            }
        }
        public WallValue(AppWindowManager appWindowManager = null) : base(appWindowManager) { }

        #region ユーザーコントロール初期化処理

        /// <summary>
        /// ユーザーコントロール初期化
        /// </summary>
        public override void Init()
        {
            logger.LogInformation(LogUtility.GetStartLog());

            // 初期化処理
            base.Init();
            initGrid();

            logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// グリッドの初期化
        /// </summary>
        private void initGrid()
        {
            C1FlexGrid cGrid = c1grdWallValue;
            cGrid.RowHeaderSelectedBackground = null;

            // 列ヘッダー初期化
            GridPanel colHeaders = cGrid.ColumnHeaders;
            colHeaders.Rows.Clear();                                // グリッドの列ヘッダーの行レイアウト初期化
            // Header rows take the grid's MaxRowHeight as their default height.
            colHeaders.Rows.DefaultSize = cGrid.MaxRowHeight;       // 列ヘッダーの行の縦幅

            // 行ヘッダー初期化
            GridPanel rowHeaders = cGrid.RowHeaders;
            rowHeaders.Columns.Clear();                             // グリッドの行ヘッダーの列レイアウト初期化

            // 列1行
            colHeaders.Rows.Add(new Row());
            // Pins the new header row to its current rendered height.
            colHeaders.Rows[0].Height = colHeaders.Rows[0].ActualHeight;
            colHeaders[0, (int)colItem.夏期] = "夏期";
            colHeaders[0, (int)colItem.冬期] = "冬期";

            rowHeaders.Columns.Add(new Column());
            rowHeaders.Columns[0].Width = new GridLength(280);
            rowHeaders.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            // 左上ヘッダー
            cGrid.TopLeftCells[0, 0] = "項目";

            // グリッドの共通処理
            C1FlexGridEx cGridEx = new C1FlexGridEx(cGrid);
            cGridEx.RowHeaderBinding.Add("Name");
            // Four format strings are given in list order.
            cGridEx.RowFormat.AddRange(new List<string>() { "Int=3, Min=0", "Int=3, Min=0", "Int=4, Dec=3, Min=0", "Int=3, Dec=1, Min=0" });
            // Returning true makes a cell read-only, and a missing SymbolNameDc locks every cell.
            cGridEx.IsReadOnlyCell = ((int row, int col) =>
            {
                SymbolNameDc symDc = cGrid.DataContext as SymbolNameDc;
                if (symDc == null)
                {
                    return true;
                }
                ComponentTypes komontsu = symDc.StructureKind;
                // For 地中壁 and 土間床, the whole 夏期 column and all of row 1 are locked before the row
                // rules run.
                if (komontsu == ComponentTypes.地中壁 || komontsu == ComponentTypes.土間床)
                {
                    if (col == (int)colItem.夏期)
                    {
                        return true;
                    }
                    if (row == 1)
                    {
                        return true;
                    }
                }
                // A null DirectInputK counts as false. With false, rows 0 and 1 are editable and
                // row 3 is locked. With true, it is the reverse. Row 2 is always locked, and rows
                // above 3 fall through as editable.
                switch (row)
                {
                    case 0:
                    case 1:
                        return DirectInputK ?? false;
                    case 2:
                        return true;
                    case 3:
                        return !(DirectInputK ?? false);
                }
                return false;
            });
            // Initialize runs last, after the bindings, formats and read-only rule are set.
            cGridEx.Initialize();
        }
        #endregion

        #region データソース(SetDataContext)指定
        /// <summary>
        /// データソース(SetDataContext)指定
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            logger.LogInformation(LogUtility.GetStartLog());

            base.SetDataContext(binder);

            // 基準階表示パターンクリック時の選択セルを再設定する。
            if (lstSelection.HasValue)
            {
                c1grdWallValue.Selection = lstSelection.Value;
            }
            // The selection is cleared so later data-context changes do not reapply a stale
            // selection.
            lstSelection = null;

            logger.LogInformation(LogUtility.GetEndLog());
        }
        #endregion

        #region ウィンドウ / Window
        /// <summary>
        /// 履歴を戻る / 進むで再構築したときのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            logger.LogInformation(LogUtility.GetStartLog());

            base.OnHistoryRestoring(sender, e);

            // 基準階表示パターンクリック時の選択セルを記憶する。
            lstSelection = c1grdWallValue.Selection;

            logger.LogInformation(LogUtility.GetEndLog());
        }
        #endregion

        #region フィールド
        /// <summary>
        /// A null value means no selection is waiting to be restored.
        /// </summary>
        private CellRange? lstSelection;    // 基準階表示パターンクリック時の選択セル記憶用
        #endregion
    }
}

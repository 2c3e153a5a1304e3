/*
 * Shows a grid of indoor condition groups per room: design summer and winter dry-bulb temperature
 * and relative humidity, lighting load, occupancy with per-person latent and sensible heat, office
 * equipment power and load factor, and outdoor air per person and air changes. Init builds a
 * three-row column header and wires the Loaded focus. OnHistoryRestoring ends any cell edit and
 * saves the selection, which SetDataContext reapplies once and then clears. A row is locked
 * through its item's IsReadOnly flag, and its cells are locked while the row's Name is empty.
 */
using System;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData
{
    /// <summary>
    /// 室内条件
    /// <item>
    /// 室名
    /// 設計用屋内条件 夏期・乾球温度
    ///          夏期・相対湿度
    ///          冬期・乾球温度
    ///          冬期・相対湿度
    /// 照明負荷 値
    /// 人体負荷 人員密度
    ///          人員
    ///          潜熱LH
    ///          顕熱SH
    /// その他の内部発熱負荷 消費電力
    ///                     負荷率
    /// 外気負荷 一人当たり
    ///          換気回数
    /// </item>
    /// </summary>
    public partial class IndoorConditionGroup : ContentUserControl
    {
        /// <summary>
        /// The enum defines 14 columns, whose values are used as header column indexes, so their
        /// order must match the grid's columns.
        /// </summary>
        private enum colItem
        {
            室名,
            夏期_乾球温度,
            夏期_相対湿度,
            冬期_乾球温度,
            冬期_相対湿度,
            照明負荷_m2,
            人員密度,
            人員,
            人体負荷_潜熱LH,
            人体負荷_顕熱SH,
            事務機器_消費電力_m2,
            事務機器_負荷率,
            外気負荷_一人当たり,
            外気負荷_換気回数,
        }

        /// <summary>
        /// Outside design mode this constructor neither calls InitializeComponent nor Init.
        /// </summary>
        public IndoorConditionGroup() : this(null)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        private AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        public IndoorConditionGroup(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {

        }

        public override void Init()
        {
            base.Init();

            initGrid();
            // Removing the handler before adding it means a repeated Init call does not register
            // it twice.
            this.Loaded -= IndoorConditionGroup_Loaded;
            this.Loaded += IndoorConditionGroup_Loaded;
        }

        /// <summary>
        /// グリッドの初期化
        /// </summary>
        private void initGrid()
        {
            var grid = c1grdIndoorConditionGroup;
            // Keeps the room name column in view during horizontal scrolling.
            grid.Columns.Frozen = 1;

            // 列タイトルを作成する
            var hd = grid.ColumnHeaders;
            // Clears the header before three header rows are rebuilt: a group caption, a subgroup,
            // and the item name with its unit.
            hd.Rows.Clear();
            hd.Rows.DefaultSize = grid.MaxRowHeight;
            /*** 列タイトルウインドの行　1行 ***/
            hd.Rows.Add(new C1.WPF.FlexGrid.Row());
            hd.Rows[0].Height = hd.Rows[0].ActualHeight;
            // Column 0 shows "室名" in all three header rows. Adjacent columns in the same group
            // repeat one caption, so all four indoor condition columns carry "設計用屋内条件".
            hd[0, 0] = "室名";
            hd[0, (int)colItem.夏期_乾球温度] = "設計用屋内条件";
            hd[0, (int)colItem.夏期_相対湿度] = "設計用屋内条件";
            hd[0, (int)colItem.冬期_乾球温度] = "設計用屋内条件";
            hd[0, (int)colItem.冬期_相対湿度] = "設計用屋内条件";
            hd[0, (int)colItem.照明負荷_m2] = "照明負荷";
            hd[0, (int)colItem.人員密度] = "人体負荷";
            hd[0, (int)colItem.人員] = "人体負荷";
            hd[0, (int)colItem.人体負荷_潜熱LH] = "人体負荷";
            hd[0, (int)colItem.人体負荷_顕熱SH] = "人体負荷";
            hd[0, (int)colItem.事務機器_消費電力_m2] = "その他の内部発熱負荷";
            hd[0, (int)colItem.事務機器_負荷率] = "その他の内部発熱負荷";
            hd[0, (int)colItem.外気負荷_一人当たり] = "外気負荷";
            hd[0, (int)colItem.外気負荷_換気回数] = "外気負荷";

            /*** 列タイトルウインドの行　2行 ***/
            hd.Rows.Add(new C1.WPF.FlexGrid.Row());
            // The second header row splits the temperature and humidity columns by season.
            // Occupancy and outdoor air columns already show their item name and unit at this
            // level.
            hd.Rows[1].Height = hd.Rows[1].ActualHeight;
            hd[1, 0] = "室名";
            hd[1, (int)colItem.夏期_乾球温度] = "夏期";
            hd[1, (int)colItem.夏期_相対湿度] = "夏期";
            hd[1, (int)colItem.冬期_乾球温度] = "冬期";
            hd[1, (int)colItem.冬期_相対湿度] = "冬期";
            hd[1, (int)colItem.照明負荷_m2] = "[W/m\xB2]";
            hd[1, (int)colItem.人員密度] = "人員密度" + Environment.NewLine + "[人/m\xB2]";
            hd[1, (int)colItem.人員] = "人員" + Environment.NewLine + "[人/室]";
            hd[1, (int)colItem.人体負荷_潜熱LH] = "潜熱LH" + Environment.NewLine + "[W/人]";
            hd[1, (int)colItem.人体負荷_顕熱SH] = "顕熱SH" + Environment.NewLine + "[W/人]";
            hd[1, (int)colItem.事務機器_消費電力_m2] = "事務機器";
            hd[1, (int)colItem.事務機器_負荷率] = "事務機器";
            hd[1, (int)colItem.外気負荷_一人当たり] = "一人当たり" + Environment.NewLine + "[m\xB3/(h\x30FB人)]";
            hd[1, (int)colItem.外気負荷_換気回数] = "換気回数" + Environment.NewLine + "[回/h]";

            /*** 列タイトルウインドの行　3行 ***/
            hd.Rows.Add(new C1.WPF.FlexGrid.Row());
            // The third header row is 1.5 times as tall, so that each item name and its unit fit
            // on two lines.
            hd.Rows[2].Height = hd.Rows[2].ActualHeight * 1.5;
            hd[2, 0] = "室名";
            hd[2, (int)colItem.夏期_乾球温度] = "乾球温度" + Environment.NewLine + "[\x2103]";
            hd[2, (int)colItem.夏期_相対湿度] = "相対湿度" + Environment.NewLine + "[\xFF05]";
            hd[2, (int)colItem.冬期_乾球温度] = "乾球温度" + Environment.NewLine + "[\x2103]";
            hd[2, (int)colItem.冬期_相対湿度] = "相対湿度" + Environment.NewLine + "[\xFF05]";
            hd[2, (int)colItem.照明負荷_m2] = "[W/m\xB2]";
            hd[2, (int)colItem.人員密度] = "人員密度" + Environment.NewLine + "[人/m\xB2]";
            hd[2, (int)colItem.人員] = "人員" + Environment.NewLine + "[人/室]";
            hd[2, (int)colItem.人体負荷_潜熱LH] = "潜熱LH" + Environment.NewLine + "[W/人]";
            hd[2, (int)colItem.人体負荷_顕熱SH] = "顕熱SH" + Environment.NewLine + "[W/人]";
            hd[2, (int)colItem.事務機器_消費電力_m2] = "消費電力" + Environment.NewLine + "[W/m\xB2]";
            hd[2, (int)colItem.事務機器_負荷率] = "負荷率";
            hd[2, (int)colItem.外気負荷_一人当たり] = "一人当たり" + Environment.NewLine + "[m\xB3/(h\x30FB人)]";
            hd[2, (int)colItem.外気負荷_換気回数] = "換気回数" + Environment.NewLine + "[回/h]";

            // A row is read-only when its item's IsReadOnly flag is set. Every cell of a row
            // reports read-only while that row's Name is null or empty.
            new C1FlexGridEx(grid)
            {
                IsDispRowNumber = true,     // 行番号を表示
                KeyCols = { { 0, "Name" }}, // キーとなる列を指定
                IsReadOnlyRow = (row, col) =>
                {
                    var rowitem = grid.Rows[row].DataItem as IndoorConditionGroupDc;
                    return rowitem != null && rowitem.IsReadOnly;
                },
                IsReadOnlyCell = (row, col) => {
                    var rowitem = grid.Rows[row].DataItem as IndoorConditionGroupDc;
                    if ((rowitem.Name??"") == "")
                    {
                        return true;
                    }
                    return false;
                },
            }.Initialize();
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);

            //　コンテキストが変わった直後に、グリッドの行が選択状態にする
            if (lstSelection != null)
            {
                // This reapplies the range saved in OnHistoryRestoring once the restored data is
                // bound.
                c1grdIndoorConditionGroup.Selection = lstSelection.Value;
            }
            // Clearing the field stops a stale range from being reapplied on a later context
            // change.
            lstSelection = null;
        }
        /// <summary>
        /// ロードされたときイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IndoorConditionGroup_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // ロードされた直後、フォーカスを指定したオブジェクトに移動
            // 「Loaded」イベントから呼ばないとうまく動作しないので注意。
            c1grdIndoorConditionGroup.Focus();
        }

        // 編集履歴が戻ったタイミングの処理
        System.Nullable<C1.WPF.FlexGrid.CellRange> lstSelection;
        /// <summary>
        /// Any pending cell edit is ended before the history is restored, and the current selection
        /// is saved for SetDataContext.
        /// </summary>
        public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {
            base.OnHistoryRestoring(sender, e);
            //　履歴が戻ったときに編集中のセルの編集を終了させる処理
            c1grdIndoorConditionGroup.FinishEditing(true);
            lstSelection = c1grdIndoorConditionGroup.Selection;
        }
    }
}

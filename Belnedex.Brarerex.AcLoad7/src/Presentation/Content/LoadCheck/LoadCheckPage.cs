/*
 * Shows calculated air-conditioning loads in two grids: an outline grid with one row per zone
 * (group row) or room, and a detail grid for whichever outline cell is selected. Entering the page
 * disables the window, recalculates the document on a background task when needed, and then
 * rebuilds both grids on the UI thread. The value-item and season combo boxes refresh the outline
 * values in place and either rebuild the detail grid or pass new settings to LoadValueCellFactory
 * and redraw it. The outline grid row index doubles as the index into outlineData, which the
 * detail lookup relies on. Leaving the page records whether a recalculation is needed.
 */
namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Belnedex.Brarerex.AcLoad7.Common;
    using Belnedex.Brarerex.AcLoad7.Model;
    using Belnedex.Brarerex.AcLoad7.Model.Entity;
    using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
    using AlriDex.Common.Logging;
    using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
    using Belnedex.CommonEntity;
    using static Belnedex.CommonEntity.Building;
    using AlriDex.Common;
    using AlriDex.WPF;
    using C1.WPF.FlexGrid;
    using System.Linq;
    using System.Windows;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;

    /// <summary>
    /// LoadCheckPage.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadCheckPage : ContentPage
    {
        /// <summary>
        /// ロガー。
        /// </summary>
        private readonly ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Room-list sort kinds captured when the page was last left; isChangeRoomSort compares
        /// them with the current RoomListDc values to decide whether to recalculate.
        /// </summary>
        private SortType sortType;
        private StructureSortType structureSortType;
        /// <summary>
        /// Outline rows in grid order, so grid row n shows outlineData[n]. An empty list makes
        /// setCheckOutlineData fetch the data again and rebuild the rows; a non-empty list only has
        /// its values rewritten.
        /// </summary>
        private List<OutlineDC> outlineData = new List<OutlineDC>();
        /// <summary>
        /// Starts true so the first visit always recalculates; it is set again when the view's data
        /// context changes and cleared after each rebuild.
        /// </summary>
        private bool recalc = true;

        public LoadCheckPage(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
            // The base constructor builds the XAML content and calls Init. In design mode both
            // run here once more.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                this.Init();
            }
        }

        /// <summary>
        /// Fills the combo boxes and selects their defaults before subscribing the handlers, so
        /// these initial selections do not trigger a grid refresh while no outline data exists yet.
        /// </summary>
        public override void Init()
        {
            this.logger.LogInformation(LogUtility.GetStartLog());

            base.Init();

            var collValueItem = new ObservableCollection<ValueItemDc>();
            {
                collValueItem.Add(new ValueItemDc { Value = ValueItemType.負荷合計 });
                collValueItem.Add(new ValueItemDc { Value = ValueItemType.単位負荷_室内 });
                collValueItem.Add(new ValueItemDc { Value = ValueItemType.単位負荷_合計 });
            }
            this.cmbValueItem.ItemsSource = collValueItem;
            this.cmbValueItem.SelectedValue = ValueItemType.負荷合計;

            var collSeason = new ObservableCollection<SeasonDc>();
            {
                collSeason.Add(new SeasonDc { Value = SeasonType.夏期 });
                collSeason.Add(new SeasonDc { Value = SeasonType.冬期 });
            }
            this.cmbSeason.ItemsSource = collSeason;
            this.cmbSeason.SelectedValue = SeasonType.夏期;

            this.cmbValueItem.SelectionChanged += this.cmbValueItem_SelectionChanged;
            this.cmbSeason.SelectionChanged += this.cmbSeason_SelectionChanged;
            // Any cell selection in the outline grid rebuilds the detail grid through
            // changeCurrentLoad.
            this.CheckOutline.c1grdCheckOutline.SelectionChanged += this.checkOutline_SelectionChanged;
            this.logger.LogInformation(LogUtility.GetEndLog());
        }

        /// <summary>
        /// Only resets the combo boxes once the window has loaded. A change of selection raises the
        /// handlers subscribed in Init, which refresh the grids from the current outlineData; an
        /// index that is already 0 raises nothing.
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            this.logger.LogInformation(LogUtility.GetStartLog());
            if (this.WM.Status.HasFlag(WindowStatus.Loaded))
            {
                this.cmbValueItem.SelectedIndex = 0;
                this.cmbSeason.SelectedIndex = 0;
            }
            this.logger.LogInformation(LogUtility.GetEndLog());
        }

        public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            base.OnNavigating(sender, e);
            // Navigation events can be raised for other pages as well, so the work below runs only
            // when this page is the one being shown.
            if (e.OriginalSource != this)
            {
                return;
            }

            // Disables the enclosing window, or this page if it has none, so the user cannot
            // interact with it while the calculation runs. Both exit paths of the task enable it
            // again.
            FrameworkElement mainView = PresentationUtility.GetVisualParentControl<Window>(this);
            if (mainView == null)
            {
                mainView = this;
            }
            mainView.IsEnabled = false;
            this.WM.Notificator.Notify(new Notification { Message = "負荷計算中...", Progress = new ProgressSettings { IsIndeterminate = true } });

            // The task is started and not awaited, so this method returns and writes its
            // transition log before the calculation finishes. All grid work is passed to the
            // Dispatcher because the task runs off the UI thread.
            Task thw = new Task(() =>
            {
                // 別スレッド負荷計算処理
                try
                {
                    string logMgs = "別スレッド負荷計算処理 {0}";
                    this.logger.LogDebug(logMgs, "計算開始");

                    // SetDocData with ProsessMode.Calc recalculates the document only when data
                    // changed while the page was away, or when the room sort order changed since
                    // it was last left.
                    if (this.recalc || this.isChangeRoomSort())
                    {
                        this.BM.SetDocData(ProsessMode.Calc, this.BM.FilePath);
                    }
                    
                    this.Dispatcher.Invoke(() =>
                    {
                        this.recalc = false;
                        // Emptying the list makes setCheckOutlineData fetch the outline again and
                        // rebuild every row from the fresh results.
                        this.outlineData = new List<OutlineDC>();
                        this.setCheckOutlineData();
                        // Selects row 0, column 2, the load-total column of the first outline row,
                        // so the detail pane starts on that cell.
                        this.CheckOutline.c1grdCheckOutline.Select(0, 2);
                        this.changeCurrentLoad();
                        mainView.IsEnabled = true;
                        this.CheckOutline.c1grdCheckOutline.Focus();
                    });
                    this.logger.LogDebug(logMgs, "計算終了");

                    // Hides the progress notification shown before the task started. This is
                    // reached only when the calculation and rebuild succeed.
                    this.WM.Notificator.Notify(new Notification { Message = " ", Progress = new ProgressSettings { IsHidden = true } });
                }
                catch (Exception ex)
                {
                    // The page is enabled again on the UI thread, and the error is then reported
                    // with a message.
                    this.Dispatcher.Invoke(() =>
                    {
                        mainView.IsEnabled = true;
                    });
                    AppWindowManager.ShowErrorMessage(ex, "負荷計算に失敗しました。");
                }
            });
            thw.Start();

            this.logger.LogInformation(LogUtility.GetTransitionToLog(Constant.PageName(e.OriginalSource.GetType().Name)));
        }

        public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {
            base.OnUnNavigating(sender, e);
            // Flags a recalculation whenever the view's data context changed, even when another
            // page is the one being left, so the next visit to this page recalculates.
            if (this.WM.IsViewPageDataContextChanged)
            {
                this.recalc = true;
            }
            if (e.OriginalSource == this)
            {
                // Captures the room-list sort kinds at the moment of leaving; sort changes made on
                // other pages then count as a change on the next visit.
                this.sortType = RoomListDc.SortKind;
                this.structureSortType = RoomListDc.StructureSortKind;
                this.logger.LogInformation(LogUtility.GetTransitionFromLog(Constant.PageName(e.OriginalSource.GetType().Name)));
            }
        }

        #region PrivateMethods

        /// <summary>
        /// Walks up the visual tree recursively and returns current itself if it is already a
        /// TResult. The walk ends with null when it reaches the root without a match, or when an
        /// element is not a Visual.
        /// </summary>
        private static TResult GetVisualParentControl<TResult>(DependencyObject current)
            where TResult : DependencyObject
        {
            var result = current as TResult;
            if ((result == null) && (current != null))
            {
                var basecurrent = current as System.Windows.Media.Visual;
                if (basecurrent != null)
                {
                    result = GetVisualParentControl<TResult>(System.Windows.Media.VisualTreeHelper.GetParent(basecurrent));
                }
            }
            return result;
        }

        /// <summary>
        /// Outline values are rewritten for the new value item. Columns 0, 1 and 23 (name, floor,
        /// room count) make the detail grid show the value-item view, which depends on the value
        /// item, so that grid is rebuilt. For a load-category column only the factory's ValueItem
        /// changes, which affects the emphasis in the cells, so a redraw is enough.
        /// </summary>
        private void cmbValueItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.setCheckOutlineData();
            var col = this.CheckOutline.c1grdCheckOutline.Selection.Column;
            if (((col >= 0) && (col <= 1)) || (col == 23))
            {
                this.changeCurrentLoad();
            }
            else 
            {
                ((this.CheckLoadValue.c1grdCheckLoadValue.CellFactory as LoadValueCellFactory).ValueItem) = ((ValueItemDc)this.cmbValueItem.SelectedItem).Value;
                this.CheckLoadValue.c1grdCheckLoadValue.Invalidate();
            }
        }

        /// <summary>
        /// Writes the season name into header row 0 of the outline grid, one column per
        /// Constant.LoadTotals entry starting at column 2. For example, three entries would set
        /// columns 2, 3 and 4. The outline values and the detail grid's cell emphasis are then
        /// refreshed for the season.
        /// </summary>
        private void cmbSeason_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var season = ((SeasonDc)this.cmbSeason.SelectedItem).Value;
            var idx = 2;
            foreach (var ld in Constant.LoadTotals)
            {
                this.CheckOutline.c1grdCheckOutline.ColumnHeaders[0, idx++] = Constant.SeasonTypeName(season);
            }

            this.setCheckOutlineData();
            ((this.CheckLoadValue.c1grdCheckLoadValue.CellFactory as LoadValueCellFactory).Season) = season;
            this.CheckLoadValue.c1grdCheckLoadValue.Invalidate();
        }

        private void checkOutline_SelectionChanged(object sender, CellRangeEventArgs e)
        {
            this.changeCurrentLoad();
        }

        /// <summary>
        /// Works in two modes. While outlineData is empty it fetches the outline, clears the grid
        /// and adds one row per entry, then fills in names, column visibility and values. Otherwise
        /// it only rewrites the load values of the existing rows. Each load category with enum
        /// value k is shown in column k + 2.
        /// </summary>
        private void setCheckOutlineData()
        {
            var valueItem = ((ValueItemDc)this.cmbValueItem.SelectedItem).Value;
            var season = ((SeasonDc)this.cmbSeason.SelectedItem).Value;
            var grid = this.CheckOutline.c1grdCheckOutline;

            // データ件数未設定時(データ取得用セット時)は負荷の箇所別データセット
            var isSetData = false;
            if (this.outlineData.Count <= 0)
            {
                this.outlineData = this.BM.PageData.LoadCheck.GetMaxLoad(0,0);
                isSetData = true;
            }

            if (isSetData) { grid.Rows.Clear(); }	// 行クリア
            var idx = 0;
            foreach (var ol in this.outlineData)
            {
                if (isSetData)
                {
                    // A non-null Level marks a zone. The zone becomes a GroupRow at that level
                    // with a blank floor cell, while a room row shows "[number] name" and its
                    // floor.
                    if (ol.Level != null)
                    {
                        // Group 行
                        if (isSetData)
                        {
                            grid.Rows.Add(new GroupRow { Level = ol.Level.Value });
                        }
                        grid[idx, 0] = ol.Name;
                        grid[idx, 1] = "";
                    }
                    else
                    {
                        // 箇所行
                        if (isSetData)
                        {
                            grid.Rows.Add(new Row());
                        }
                        grid[idx, 0] = "[" + ol.Number + "] " + ol.Name;
                        grid[idx, 1] = ol.FloorName;
                    }
                    // 室数
                    grid[idx, 23] = ol.RoomCount;
                }

                // Every category cell is cleared first, so categories missing from an entry's
                // LoadCategory stay blank instead of keeping values from an earlier value item or
                // season.
                foreach (LoadTotalType item in Enum.GetValues(typeof(LoadTotalType)))
                {
                    // 負荷なし項目はセルクリア
                    grid[idx, (int)item + 2] = "";

                    // 方位別項目は空調室の該当構造がある場合のみ列表示
                    if (isSetData && (idx == 0))
                    {
                        switch (item)
                        {
                            case LoadTotalType.合計:
                            case LoadTotalType.外皮_内部:
                            case LoadTotalType.内部:
                            case LoadTotalType.内部_外気:
                            case LoadTotalType.外気:
                                break;
                            default:
                                // A direction column is shown only if some enabled exterior-wall
                                // or window-glass structure in an air-conditioned room has a
                                // Direction equal to the column index (int)item + 2. This is
                                // decided once per rebuild, while row 0 is filled.
                                grid.Columns[(int)item + 2].Visible =
                                    BM.DocData.RoomStructures.Exists(x =>
                                        (((int)x.Direction == (int)item + 2) && x.IsEnabled)
                                        && (BM.DocData.ReadRoom(x.RoomID) as RoomEntity)?.C_IsAirCondition == true
                                        && (x.StructureType == ComponentTypes.外壁 || x.StructureType == ComponentTypes.窓ガラス));
                                break;
                        }
                    }
                }

                // 負荷
                decimal? value = null;
                // Zone rows take the load-total column from ZoneLoad.LoadTotal and skip the 合計
                // category. Room rows write every category from RoomLoad into its own column. The
                // time slot for each value comes from getCalcTime for the current season.
                if (ol.Level != null)
                {
                    switch (valueItem)
                    {
                        case ValueItemType.負荷合計:
                            value = ol.ZoneLoad.LoadTotal.Total.Value(HeatType.全熱, this.getCalcTime(season, ol.ZoneLoad.LoadTotal.Total));
                            break;
                        case ValueItemType.単位負荷_室内:
                            value = ol.ZoneLoad.LoadTotal.IndoorUnit(HeatType.全熱, this.getCalcTime(season, ol.ZoneLoad.LoadTotal.IndoorLoad));
                            break;
                        case ValueItemType.単位負荷_合計:
                            value = ol.ZoneLoad.LoadTotal.TotalUnit(HeatType.全熱, this.getCalcTime(season, ol.ZoneLoad.LoadTotal.Total));
                            break;
                    }
                    // A missing total is written as 0, not as a blank cell: GetValueOrDefault
                    // turns null into 0, which is formatted as "0".
                    grid[idx, 2] = this.getValueConvert(value.GetValueOrDefault()); // 負荷合計項目セット

                    // 負荷計算結果分セット
                    foreach (var ld in ol.ZoneLoad.LoadCategory)
                    {
                        // The 合計 category is skipped because its column (2) has already been
                        // filled from the zone's LoadTotal above.
                        if (ld.LoadTotalCategory != LoadTotalType.合計)
                        {
                            switch (valueItem)
                            {
                                case ValueItemType.負荷合計:
                                    value = ld.LoadValue.Total.Value(HeatType.全熱, this.getCalcTime(season, ld.LoadValue.Total)) ?? 0;
                                    break;
                                case ValueItemType.単位負荷_室内:
                                    value = ld.LoadValue.IndoorUnit(HeatType.全熱, this.getCalcTime(season, ld.LoadValue.IndoorLoad)) ?? 0;
                                    break;
                                case ValueItemType.単位負荷_合計:
                                    value = ld.LoadValue.TotalUnit(HeatType.全熱, this.getCalcTime(season, ld.LoadValue.Total)) ?? 0;
                                    break;
                                default:
                                    value = null;
                                    break;
                            }
                            grid[idx, (int)ld.LoadTotalCategory + 2] = this.getValueConvert(value);
                        }
                    }
                }
                else
                {
                    // Room values that are null become 0. Only the default branch leaves the cell
                    // blank.
                    foreach (var ld in ol.RoomLoad.LoadCategory)
                    {
                        switch (valueItem)
                        {
                            case ValueItemType.負荷合計:
                                value = ld.LoadValue.LoadTotal.Value(HeatType.全熱, this.getCalcTime(season, ld.LoadValue.LoadTotal)) ?? 0;
                                break;
                            case ValueItemType.単位負荷_室内:
                                value = ld.LoadValue.IndoorUnit(HeatType.全熱, this.getCalcTime(season, ld.LoadValue.IndoorLoadTotal)) ?? 0;
                                break;
                            case ValueItemType.単位負荷_合計:
                                value = ld.LoadValue.TotalUnit(HeatType.全熱, this.getCalcTime(season, ld.LoadValue.LoadTotal)) ?? 0;
                                break;
                            default:
                                value = null;
                                break;
                        }
                        grid[idx, (int)ld.LoadTotalCategory + 2] = this.getValueConvert(value);
                    }
                }
                idx++;
            }
        }

        /// <summary>
        /// Formats with group separators and no decimal places, rounding the fraction; for example,
        /// 12345.6 becomes "12,346" under a culture that uses commas. Null gives an empty cell.
        /// </summary>
        private string getValueConvert(decimal? value)
        {
            if (value != null)
            {
                return string.Format("{0:#,0}", value.Value);
            }
            return "";
        }


        /// <summary>
        /// In summer the load is read at the time of its own summer maximum, as reported by the
        /// LoadValue. For any other season a fixed slot is used and loadValue is not read.
        /// </summary>
        private CalcTimeType getCalcTime(SeasonType season, LoadValue loadValue)
        {
            // 冷房の場合
            if (season == SeasonType.夏期)
            {
                return loadValue.SummerTHMaxTime();
            }

            // 寒冷地外気時刻 暖房時のみ使用
            return CalcTimeType.冬期;
        }

        /// <summary>
        /// Rebuilds the detail grid for the selected outline cell. It needs a selected row, because
        /// grid.Selection.Row is used directly as an index into outlineData.
        /// </summary>
        private void changeCurrentLoad()
        {
            var grid = this.CheckOutline.c1grdCheckOutline;

            var loadValues = new List<LoadValueDc>();
            var valueItem = ((ValueItemDc)this.cmbValueItem.SelectedItem);
            var season = ((SeasonDc)this.cmbSeason.SelectedItem);
            LoadTotalType? loadUnit = null;
            var maxTime = CalcTimeType.Null;

            // Columns 0, 1 and 23 give the value-item view (loadUnit null). Any other column maps
            // back to its category as column − 2; for example, column 5 gives the LoadTotalType
            // with value 3.
            if (((grid.Selection.Column < 0) || (grid.Selection.Column > 1)) && (grid.Selection.Column != 23))
            {
                loadUnit = (LoadTotalType)(grid.Selection.Column - 2);
            }

            // Headerを除いた位置
            var outline = this.outlineData[grid.Selection.Row];

            // Chooses one of four LoadCheck queries by zone or room and by view. Only the category
            // queries can set maxTime through ref; the value-item view keeps CalcTimeType.Null.
            if (outline.Level != null)
            {
                // Zoneの場合
                if (loadUnit == null)
                {
                    loadValues = LoadCheck.GetZoneLoad(outline, valueItem.Value);
                }
                else
                {
                    loadValues = LoadCheck.GetZoneTypeLoad(outline, loadUnit.Value, ref maxTime);
                }
            }
            else
            {
                // Roomの場合
                if (loadUnit == null)
                {
                    loadValues = LoadCheck.GetRoomLoad(outline, valueItem.Value);
                }
                else
                {
                    loadValues = LoadCheck.GetRoomTypeLoad(outline, loadUnit.Value, ref maxTime);
                }
            }

            // 空調/外気最大時刻判定
            var ldFactory = this.CheckLoadValue.c1grdCheckLoadValue.CellFactory as LoadValueCellFactory;
            // These factory settings must be in place before DataContext is replaced, because the
            // factory reads them while the new rows are drawn.
            ldFactory.MaxTime = maxTime;
            ldFactory.ValueItem = valueItem.Value;
            ldFactory.Season = season.Value;
            this.CheckLoadValue.DataContext = loadValues;
            // Clears the selection so that no detail cell appears selected after the rebuild.
            this.CheckLoadValue.c1grdCheckLoadValue.Select(-1, -1);

            var curTitle = ""; 
            if (outline.Level != null)
            {
                curTitle = outline.Name;
            }
            else
            {
                curTitle = "[" + outline.Number + "] " + outline.Name;
            }

            if (loadUnit == null)
            {
                curTitle = curTitle + " 【" + valueItem.Name + "】";
            }
            else
            {
                curTitle = curTitle + " 【" + Constant.LoadTotals[loadUnit.Value].Name + "】";
            }

            this.tbkCurTitle.Text = curTitle;

            // The marquee thickness is set to 0, which hides the selection marquee. The no-data
            // text is shown when the query returned no rows.
            this.CheckLoadValue.c1grdCheckLoadValue.Marquee.StrokeThickness = 0;
            this.CheckLoadValue.tbkNoData.Visibility = (loadValues.Count > 0) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Returns true when either sort kind differs from the snapshot taken when the page was
        /// last left.
        /// </summary>
        private bool isChangeRoomSort()
        {
            if (this.sortType == RoomListDc.SortKind &&
                this.structureSortType == RoomListDc.StructureSortKind)
            {
                return false;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// 負荷Valueセルファクトリクラス
    /// </summary>
    public class LoadValueCellFactory : CellFactory
    {
        /// <summary>
        /// Maximum time of the selected category, set by changeCurrentLoad. It stays Null in the
        /// value-item view, which turns off both the header highlight and the row-type filter in
        /// CreateCellContent.
        /// </summary>
        public CalcTimeType MaxTime { get; set; } = CalcTimeType.Null;
        public ValueItemType ValueItem { get; set; }
        public SeasonType Season { get; set; }

        #region Override Method
        /// <summary>
        /// セルが作成されるときに発生します。
        /// </summary>
        /// <param name="grid">グリッドです。</param>
        /// <param name="bdr">セルの背景体を実装しています。 </param>
        /// <param name="rng">セルの内容のデータ型を取得またはセットする範囲です。</param>
        public override void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            // Header row 0 is coloured by matching its text against the summer and winter season
            // names. In header row 2 one of columns 11 to 14 is highlighted for the summer maximum
            // time: 9, 12, 14 and 16 map to 11, 12, 13 and 14. The background is set before the
            // base call fills in the header content.
            if (rng.Row == 0)
            {
                var cont = grid.ColumnHeaders;
                if (cont[rng.Row, rng.Column].ToString() == Constant.SeasonTypeName(SeasonType.夏期))
                {
                    bdr.Background = Constant.SummerTitleBrush;
                }
                if (cont[rng.Row, rng.Column].ToString() == Constant.SeasonTypeName(SeasonType.冬期))
                {
                    bdr.Background = Constant.WinterTitleBrush;
                }
            }
            else if (rng.Row == 2)
            {
                switch (this.MaxTime)
                {
                    case CalcTimeType.夏期_9:
                        if (rng.Column == 11)
                        {
                            bdr.Background = Constant.SummerTitleBrush;
                        }
                        break;
                    case CalcTimeType.夏期_12:
                        if (rng.Column == 12)
                        {
                            bdr.Background = Constant.SummerTitleBrush;
                        }
                        break;
                    case CalcTimeType.夏期_14:
                        if (rng.Column == 13)
                        {
                            bdr.Background = Constant.SummerTitleBrush;
                        }
                        break;
                    case CalcTimeType.夏期_16:
                        if (rng.Column == 14)
                        {
                            bdr.Background = Constant.SummerTitleBrush;
                        }
                        break;
                }
            }
            base.CreateColumnHeaderContent(grid, bdr, rng);
        }

        /// <summary>
        /// The cell content is placed in an inner Border with 4-unit horizontal padding and a
        /// right-hand line. The outer Border keeps only a bottom line, which becomes black on rows
        /// marked IsGroupEnd.
        /// </summary>
        public override void CreateCellContent(C1FlexGrid grid, Border bdr, CellRange rng)
        {
            // CellにPaddingを設定するためBorderを作成し上から配置
            var brdPadding = new Border();
            brdPadding.Padding = new Thickness(4,0,4,0);
            brdPadding.BorderBrush = bdr.BorderBrush.Clone();
            brdPadding.BorderThickness = new Thickness(0, 0, 1, 0);
            bdr.Child = brdPadding;

            bdr.Padding = new Thickness(0);
            bdr.BorderThickness = new Thickness(0, 0, 0, 1);

            // 継承元のセル成形処理
            base.CreateCellContent(grid, brdPadding, rng);

            // Only text cells get the emphasis below; any other content is left as the base
            // factory made it.
            var tbk = brdPadding.Child as TextBlock;
            if (tbk == null)
            {
                return;
            }

            var dat = grid.Rows[rng.Row].DataItem as LoadValueDc;

            if (dat.IsGroupEnd)
            {
                bdr.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }

            // 空調外気最大時刻
            var maxTime = dat.SummerTHMaxTime;

            // A row with a maximum time gets one bold, underlined cell. In the category view
            // (MaxTime not Null), a row with a Type must match the selected value item, otherwise
            // nothing is emphasised. In summer, for example, a row whose SummerTHMaxTime is 夏期_14
            // emphasises column 13; in other seasons only column 17 is emphasised.
            if (maxTime != CalcTimeType.Null)
            {
                // + 最大時刻一致判定 
                if (this.MaxTime != CalcTimeType.Null)
                {
                    if (dat.Type != null)
                    {
                        switch (this.ValueItem)
                        {
                            case ValueItemType.負荷合計:
                                if (dat.Type.Value != LoadValueDc.RowType.負荷合計) { return; }
                                break;
                            case ValueItemType.単位負荷_室内:
                                if (dat.Type.Value != LoadValueDc.RowType.単位負荷_室内) { return; }
                                break;
                            case ValueItemType.単位負荷_合計:
                                if (dat.Type.Value != LoadValueDc.RowType.単位負荷_合計) { return; }
                                break;
                        }
                    }
                }

                // + 冷暖房判定
                if (this.Season == SeasonType.夏期)
                {
                    // Time slots other than the four listed leave isRenderCell false, so no cell
                    // in the row is emphasised.
                    var isRenderCell = false;
                    switch (maxTime)
                    {
                        case CalcTimeType.夏期_9:
                            isRenderCell = (rng.Column == 11);
                            break;
                        case CalcTimeType.夏期_12:
                            isRenderCell = (rng.Column == 12);
                            break;
                        case CalcTimeType.夏期_14:
                            isRenderCell = (rng.Column == 13);
                            break;
                        case CalcTimeType.夏期_16:
                            isRenderCell = (rng.Column == 14);
                            break;
                    }

                    if (isRenderCell == false)
                    {
                        return;
                    }
                }
                else
                {
                    if (rng.Column != 17)
                    {
                        return;
                    }
                }

                tbk.FontWeight = FontWeights.UltraBold;

                tbk.TextDecorations = TextDecorations.Underline;
            }
        }
        #endregion
    }

}

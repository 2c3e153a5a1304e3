/*
 * Shows and edits the sash infiltration (draft) air volume for one room's window glass in three
 * FlexGrid panels. The constructor stores the room in the static SelectedRoom, and Init then
 * builds the grids in a fixed order. The wind direction grid is read-only and lists the most
 * frequent wind direction and its affected directions for each season. The wind speed grid has one
 * editable row. The air volume grid has one row per window-glass structure. Static properties hold
 * the rows and the direction mode, so the static RoomWallRefreshValue can recompute volumes
 * without a window instance. Changing a wind speed recomputes every row, and OK writes the speeds,
 * the direction mode and each row back into the room.
 */
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Reflection;
using System.Collections.ObjectModel;
using System.ComponentModel;
using C1.WPF;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// SearchAirVolumeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SearchAirVolumeWindow : Window, IContent
    {
        /// <summary>
        /// 風速列インデックス
        /// </summary>
        private enum WindSpeedColItem
        {
            /// <summary>
            /// 夏期
            /// </summary>
            夏期,
            /// <summary>
            /// 冬期
            /// </summary>
            冬期,
        }

        /// <summary>
        /// 風量列インデックス
        /// </summary>
        private enum AirVolumeColItem
        {
            /// <summary>
            /// 方位
            /// </summary>
            方位,
            /// <summary>
            /// 記号
            /// </summary>
            記号,
            /// <summary>
            /// サッシ面積
            /// </summary>
            サッシ面積,
            /// <summary>
            /// サッシ種類
            /// </summary>
            サッシ種類,
            /// <summary>
            /// 気密性
            /// </summary>
            気密性,
            /// <summary>
            /// 夏期計算列
            /// </summary>
            夏期_計算,
            /// <summary>
            /// 夏期面積当り風量列
            /// </summary>
            夏期_面積当り風量,
            /// <summary>
            /// 夏期風量
            /// </summary>
            夏期_風量,
            /// <summary>
            /// 冬期計算列
            /// </summary>
            冬期_計算,
            /// <summary>
            /// 冬期面積当り風量列
            /// </summary>
            冬期_面積当り風量,
            /// <summary>
            /// 冬期風量列
            /// </summary>
            冬期_風量,
        }

        /// <summary>ロガー</summary>
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        #region プロパティ

        /// <summary>
        /// 風速(リストとして扱う)
        /// </summary>
        public static List<DraftWindSpeedDc> WindSpeedItemSource
        {
            // Set by initWindSpeed to a one-element list. airVolumeRefresh and btnOK_Click read
            // only its first element.
            get;
            set;
        }

        /// <summary>
        /// Replaced by NewAirVolumeItemSource each time rows are loaded. Any grid bound to the old
        /// collection must be rebound, which getDraftAirVolumeData does.
        /// </summary>
        public static ObservableCollection<DraftAirVolumeDc> AirVolumeItemSource
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the sash direction mode bound to the SashDirection control. RoomWallRefreshValue
        /// reads it, so initWindSpeed must create it before the static method runs.
        /// </summary>
        public static CalcDirectionDc calcDirectionDataContext
        {
            get;
            set;
        }

        /// <summary>
        /// Static, so the last window constructed replaces the room seen by every instance and by
        /// the static methods.
        /// </summary>
        public static RoomDc SelectedRoom
        {
            get;
            set;
        }

        /// <summary>ウィンドウマネージャ</summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get("");

        /// <summary>相互バインドマネージャ</summary>
        public BindManager BM { get; set; } = BindManager.Get("");

        #endregion

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="room">部屋情報</param>
        public SearchAirVolumeWindow(RoomDc room)
        {
            // コンストラクタ開始ログ
            logger.LogInformation(LogUtility.GetStartLog("", new object[] { }));

            // UI初期化
            InitializeComponent();

            // Must be assigned before Init, because Init, the title and all three grid
            // initialisers read SelectedRoom.
            SelectedRoom = room;

            // 初期化
            Init();

            // コンストラクタ終了ログ
            logger.LogInformation(LogUtility.GetEndLog("", new object[] { }));
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // Initメソッド開始ログ
            logger.LogInformation(LogUtility.GetStartLog("", new object[] { }));

            // Gridのデフォルトの高さを変更
            PresentationUtility.SetC1FlexGridStyle(Resources);

            // タイトル設定
            this.Title = "窓サッシのすきま風量"
                + " - [" + string.Format("{0:D3}", SelectedRoom.Number) + "]"
                + SelectedRoom.Name;

            // 放風向表示グリッドの初期化
            this.initWindDirection();

            // 放風速表示グリッドの初期化
            this.initWindSpeed();

            // 窓サッシすき間風量表示グリッドの初期化
            this.initAirVolume();

            // 窓サッシすき間風量表示グリッドに行が表示されているかどうか
            if (AirVolumeItemSource.Count == 0)
            {
                // 窓サッシすき間風量テキストを変更する
                this.tbkNoData.Text = "窓ガラスが存在しません";
                // テキストを有効化
                this.tbkNoData.Visibility = Visibility.Visible;
            }
            else
            {
                // セルをフォーカスする
                this.c1grdAirVolume.Select(0, (int)AirVolumeColItem.サッシ種類);
            }

            //ウィンドウサイズと位置の復元
            PresentationUtility.RestoreFromAppearanceInfo(this, "");

            // Each saved column width is restored only if its key exists, so a column without a
            // saved entry keeps its XAML width. These keys must match the ones written in
            // Window_Closing character for character, including "Summmer".
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnDirection"))
            {
                grdColDirection.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnDirection"].Width);
            }
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnSymbol"))
            {
                grdColSymbol.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnSymbol"].Width);
            }
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnArea"))
            {
                grdColArea.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnArea"].Width);
            }
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnSash"))
            {
                grdColSash.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnSash"].Width);
            }
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnAirTightness"))
            {
                grdColAirTightness.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnAirTightness"].Width);
            }
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnSummmerCalc"))
            {
                grdColSummmerCalc.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnSummmerCalc"].Width);
            }
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnSummmerPerDisp"))
            {
                grdColSummerPerDisp.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnSummmerPerDisp"].Width);
            }
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnSummerAirVolume"))
            {
                grdColSummerAirVolume.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnSummerAirVolume"].Width);
            }
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnWinterCalc"))
            {
                grdColWinterCalc.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnWinterCalc"].Width);
            }
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnWinterPerDisp"))
            {
                grdColWinterPerDisp.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnWinterPerDisp"].Width);
            }
            if (BM.Settings.AppearanceInfo.ContainsKey("SearchAirVolumeGridColumnWinterAirVolume"))
            {
                grdColWinterAirVolume.Width = new GridLength(BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnWinterAirVolume"].Width);
            }

            // 放風向表示グリッドのフォーカス喪失時のイベントを設定
            c1grdWindDirection.LostFocus += new RoutedEventHandler(c1grdWindDirection_LostFocus);

            // 放風速用データグリッドビューの値変更時イベントを設定
            c1grdWindSpeed.SelectionChanged += new EventHandler<CellRangeEventArgs>(c1grdWindSpeed_SelectionChanged);

            // 窓サッシすき間風量面積計算条件チェックボックス変更時イベントを設定
            SashDirection.rdbImpactDirection.Checked += new RoutedEventHandler(SashDirection_Checked);
            // Both radio buttons share one handler, so either choice triggers a redraw of the air
            // volume grid.
            SashDirection.rdbAllDirection.Checked += new RoutedEventHandler(SashDirection_Checked);

            // OKボタンのクリック時イベントを設定
            btnOK.Click += new RoutedEventHandler(btnOK_Click);
            // Column widths are persisted on every close, whether the dialog ended with OK or not.
            this.Closing += new CancelEventHandler(Window_Closing);

            // Initメソッド終了ログ
            logger.LogInformation(LogUtility.GetEndLog("", new object[] { }));
        }

        /// <summary>
        /// Required by IContent. Its body is empty, so the binder passed in is not used.
        /// </summary>
        public void SetDataContext(BindManager binder)
        {
        }

        /// <summary>
        /// 放風向表示グリッドのフォーカス喪失時のイベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void c1grdWindDirection_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs only when the sender is a C1FlexGrid; any other sender returns without change.
            C1FlexGrid grid = sender as C1FlexGrid;

            if (grid == null)
                return;

            // Selecting row -1 clears the selection, and a zero stroke hides the marquee, so no
            // cell looks selected once focus leaves the grid.
            grid.Select(-1, 0);
            grid.Marquee.StrokeThickness = 0;
        }

        /// <summary>
        /// 放風速データグリッドの値変更時イベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void c1grdWindSpeed_SelectionChanged(object sender, EventArgs e)
        {
            // 風量再計算
            airVolumeRefresh(SeasonType.夏期);
            // Both seasons are recomputed, because either season's wind speed may have changed.
            // Invalidate then redraws the new volumes and the read-only state.
            airVolumeRefresh(SeasonType.冬期);

            // グリッド表示を最新化する
            c1grdAirVolume.Invalidate();
        }

        /// <summary>
        /// 窓サッシすき間風量面積計算条件チェック時のイベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void SashDirection_Checked(object sender, RoutedEventArgs e)
        {            
            // グリッド表示を最新化する
            c1grdAirVolume.Invalidate();
        }

        /// <summary>
        /// OKボタンのクリック時イベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Each cast yields null if the grid or control holds a different type, and that part
            // of the write-back is then skipped.
            List<DraftWindSpeedDc> cache_ws = c1grdWindSpeed.ItemsSource as List<DraftWindSpeedDc>;
            CalcDirectionDc cache_wd = SashDirection.DataContext as CalcDirectionDc;
            ObservableCollection<DraftAirVolumeDc> cache_si = c1grdAirVolume.ItemsSource as ObservableCollection<DraftAirVolumeDc>;

            // The grid is bound to the same list as WindSpeedItemSource, so element 0 carries the
            // speeds the user picked in the single row.
            if (cache_ws != null)
            {
                // ルームに値格納
                SelectedRoom.DraftLoadSashSummerWindSpeed = cache_ws[0].DraftLoadSashSummerWindSpeed;
                SelectedRoom.DraftLoadSashWinterWindSpeed = cache_ws[0].DraftLoadSashWinterWindSpeed;
            }
            if (cache_wd != null)
            {
                // ルームに値格納
                SelectedRoom.DraftLoadSashDirection = cache_wd.DraftLoadSashDirection;
            }
            // Rows are matched back to structures by position. The window-glass structures are
            // re-sorted by ViewOrder and counted exactly as getDraftAirVolumeData counted them
            // when it assigned RowIndex.
            if (cache_si != null) {
                int index = -1;
                // The index advances even for structures whose name is empty. For example, with
                // three windows where the second is unnamed, the indices are 0, 1 and 2: row 1 is
                // not written back, and row 2 still goes to the third window.
                foreach (StructureDc structureItem in SelectedRoom.StructureItemsSource.FindAll(si => si.StructureType == ComponentTypes.窓ガラス).OrderBy(si => si.ViewOrder)) {
                    index++;
                    if (string.IsNullOrEmpty(structureItem.StructureName)) {
                        continue;
                    }
                    // The row is passed first and the structure second, the reverse of the load in
                    // getDraftAirVolumeData. Values therefore flow from the grid row onto the
                    // room's structure.
                    cache_si.ToList().FindAll(si => si.RowIndex == index).ForEach(item => {
                        ReflectionUtility.OverrideDifferentValueProperty(item, structureItem);
                    });
                }
            }
            // OK時は、ダイアログ結果をTrueに設定する
            this.DialogResult = true;
        }

        /// <summary>
        /// ウィンドウが閉じられる時のイベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //ウィンドウサイズと位置の保存
            PresentationUtility.SaveToAppearanceInfo(this, "");
            // グリッドカラム幅保存
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnDirection"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColDirection.Width.Value };
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnSymbol"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColSymbol.Width.Value };
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnArea"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColArea.Width.Value };
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnSash"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColSash.Width.Value };
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnAirTightness"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColAirTightness.Width.Value };
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnSummmerCalc"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColSummmerCalc.Width.Value };
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnSummmerPerDisp"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColSummerPerDisp.Width.Value };
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnSummerAirVolume"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColSummerAirVolume.Width.Value };
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnWinterCalc"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColWinterCalc.Width.Value };
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnWinterPerDisp"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColWinterPerDisp.Width.Value };
            BM.Settings.AppearanceInfo["SearchAirVolumeGridColumnWinterAirVolume"] = new Belnedex.Brarerex.AcLoad7.Model.Entity.AppearanceInfo { Width = grdColWinterAirVolume.Width.Value };
        }

        /// <summary>
        /// 風量コレクションリスト初期化
        /// </summary>
        public static void NewAirVolumeItemSource()
        {
            // Creates a new instance instead of clearing the old one. Anything still holding the
            // previous collection keeps the old rows.
            AirVolumeItemSource = new ObservableCollection<DraftAirVolumeDc>();
        }

        /// <summary>
        /// 再計算
        /// </summary>
        private void airVolumeRefresh(SeasonType season)
        {
            // airVolumeRefresh does nothing until both initWindSpeed and getDraftAirVolumeData
            // have created their sources.
            if (WindSpeedItemSource == null)
                return;
            if (AirVolumeItemSource == null)
                return;

            decimal? airVolumeSpeed = null;
            // This initial value is replaced immediately by the season's wind speed from the first
            // wind speed row.
            WindSpeedType wind = WindSpeedType.風速2;

            // 風速を画面情報から取得する
            if (season == SeasonType.夏期)
            {
                // The wind speed grid has exactly one row, so First() picks the values the user
                // edited.
                wind = WindSpeedItemSource.First().DraftLoadSashSummerWindSpeed;
            }
            else
            {
                wind = WindSpeedItemSource.First().DraftLoadSashWinterWindSpeed;
            }

            // 窓サッシすき間風量の風速で単位面積当たり風量を再算出
            foreach (DraftAirVolumeDc roomStructure in AirVolumeItemSource)
            {
                // サッシ種類がない場合は再算出しない
                if (roomStructure.DraftSash == SashDefaultType.直接入力)
                {
                    // Rows set to 直接入力 have no master lookup, so their per-area and total volumes
                    // stay as entered.
                    continue;
                }

                // サッシすき間風量より、風速と、サッシ、気密性で紐づく面積当りの風量を算出
                AluminumSashDraftVolume aluminumSashDraftVolume = BM.MasterData.AluminumSashDrafts.FindAll(item => item.AluminumSashID == (int)roomStructure.DraftSash && item.AirTightness == roomStructure.AirTightness).FirstOrDefault();

                // Each wind speed enum value selects the matching WindSpeedNN column of the master
                // record as the volume per unit area.
                switch (wind)
                {
                    case WindSpeedType.風速2:
                        airVolumeSpeed = aluminumSashDraftVolume.WindSpeed02;
                        break;
                    case WindSpeedType.風速4:
                        airVolumeSpeed = aluminumSashDraftVolume.WindSpeed04;
                        break;
                    case WindSpeedType.風速6:
                        airVolumeSpeed = aluminumSashDraftVolume.WindSpeed06;
                        break;
                    case WindSpeedType.風速8:
                        airVolumeSpeed = aluminumSashDraftVolume.WindSpeed08;
                        break;
                    case WindSpeedType.風速10:
                        airVolumeSpeed = aluminumSashDraftVolume.WindSpeed10;
                        break;
                }
                // The looked-up per-area value is stored on the season's own field before the
                // total is computed.
                if (season == SeasonType.夏期)
                {
                    roomStructure.SummerAirVolumePerArea = airVolumeSpeed;
                }
                else
                {
                    roomStructure.WinterAirVolumePerArea = airVolumeSpeed;
                }

                // すきま風量を計算(使用するのはすきま計算欄の「計算」のみ)
                decimal draftVolume = Math.Round((roomStructure.Total.HasValue ? roomStructure.Total.Value : 0) * roomStructure.AirVolumePerArea(season).Value, MidpointRounding.AwayFromZero);

                // The stored volume is Total times AirVolumePerArea(season), rounded half away
                // from zero, with a missing Total counted as 0. For example, 2.5 m² × 3 gives 7.5,
                // which rounds to 8, while a Total of null gives 0.
                if (season == SeasonType.夏期)
                {
                    roomStructure.SummerAirVolume = draftVolume;
                }
                else
                {
                    roomStructure.WinterAirVolume = draftVolume;
                }
            }
        }

        /// <summary>
        /// 窓面積の風量計算方法の値変更
        /// </summary>
        public static void RoomWallRefreshValue()
        {
            // A no-op until rows have been loaded. It also runs from getDraftAirVolumeData, so
            // callers elsewhere depend on rows already existing.
            if (AirVolumeItemSource == null)
                return;

            // The method is static, so it cannot use the instance logger and builds its own.
            ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType.Name);

            // pageDataのメソッド開始ログ
            logger.LogInformation(LogUtility.GetStartLog("", new object[] { }));

            // The foreach casts each DraftAirVolumeDc to RoomStructure to use its direction and
            // calculation members.
            foreach (RoomStructure structure in AirVolumeItemSource)
            {
                // Iterates over every SeasonType value. Any season other than 夏期 writes the winter
                // fields.
                foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                {
                    #region 窓面積の風量計算方法(計算表示)

                    // Only the 最多風向の影響方位 mode recomputes the calculation flags. In any other mode,
                    // each row keeps the flags it already has.
                    if (calcDirectionDataContext.DraftLoadSashDirection == SashDraftDirectionType.最多風向の影響方位)
                    {
                        // 最多風向
                        DirectionTypes seasonMostWind = BindManager.Get("").PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource.FirstOrDefault().MostWindDirection(season);

                        // 最多風向と方位が一致するか
                        bool isMatchMostWindDirection = structure.IsDraftWindSashDirectionRange(seasonMostWind, structure.Direction);

                        // A row whose direction falls within the range around the season's most
                        // frequent wind direction gets its flag set to true. Otherwise the flag is
                        // set to false.
                        if (season == SeasonType.夏期)
                        {
                            structure.SummerCalcCategory = isMatchMostWindDirection;
                        }
                        else
                        {
                            structure.WinterCalcCategory = isMatchMostWindDirection;
                        }
                    }

                    // A row without a per-area value keeps its existing volume. Otherwise the
                    // volume is recomputed with the same rounding rule as in airVolumeRefresh.
                    if (structure.AirVolumePerArea(season).HasValue)
                    {
                        // すきま風量を計算
                        decimal draftVolume = Math.Round((structure.Total.HasValue ? structure.Total.Value : 0) * structure.AirVolumePerArea(season).Value, MidpointRounding.AwayFromZero);

                        if (season == SeasonType.夏期)
                        {
                            structure.SummerAirVolume = draftVolume;
                        }
                        else
                        {
                            structure.WinterAirVolume = draftVolume;
                        }
                    }

                    #endregion
                }
            }

            // pageDataのメソッド終了ログ
            logger.LogInformation(LogUtility.GetEndLog("", new object[] { }));
        }

        /// <summary>
        /// 窓面積の風量計算方法(表示)の初期化
        /// </summary>
        private void initWindDirection()
        {
            // Builds a fixed two-by-two grid that is not bound to data. Columns hold summer and
            // winter, and rows hold the most frequent wind direction and the directions it
            // affects.
            C1FlexGrid grid = this.c1grdWindDirection;

            // 行の高さの上限を解除する
            grid.MaxRowHeight = double.NaN;

            // 最上部行設定
            GridPanel columnHeader = grid.ColumnHeaders;
            int rowIndex = 0;
            int colIndex = 0;
            // The header row's height is fixed to its current rendered height before the header
            // text is written.
            columnHeader.Rows[rowIndex].Height = columnHeader.Rows[rowIndex].ActualHeight;
            columnHeader[rowIndex, colIndex++] = "夏期";
            columnHeader[rowIndex, colIndex++] = "冬期";

            // Exactly two rows are created, matching the two row header labels added below.
            grid.Rows.Clear();
            for (int i = 0; i < 2; i++)
            {
                grid.Rows.Add(new Row());
            }
            grid.Rows[0].Height = grid.Rows[0].ActualHeight;
            // The second row is twice as tall because it holds a comma-joined list of direction
            // names rather than a single name.
            grid.Rows[1].Height = grid.Rows[1].ActualHeight * 2;

            // 部分グリッド初期設定
            Belnedex.CommonEntity.Building.DirectionTypes summerMostWind = BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource[0].MostWindDirection(SeasonType.夏期);
            // Both seasons read the first outdoor condition item of the district data.
            Belnedex.CommonEntity.Building.DirectionTypes winterMostWind = BM.PageData.DistrictData.OutdoorConditionDc.OutdoorConditionItemsSource[0].MostWindDirection(SeasonType.冬期);
            // 夏期の有効対象方位
            var summerArea = new RoomStructure().DraftWindSashRangeDirections(summerMostWind);
            // A throwaway RoomStructure is created only to call DraftWindSashRangeDirections. Each
            // returned direction is turned into its display name.
            List<string> areaString1 = new List<string>();
            foreach (var item in summerArea)
            {
                areaString1.Add(Constant.DirectionTypeName(item));
            }
            string[] areaStringArray1 = areaString1.ToArray();
            // For example, a range of three directions becomes their three names separated by ",
            // ".
            string joinMessage1 = string.Join(", ", areaStringArray1);
            // 冬期の有効対象方位
            var winterArea = new RoomStructure().DraftWindSashRangeDirections(winterMostWind);
            List<string> areaString2 = new List<string>();
            foreach (var item in winterArea)
            {
                areaString2.Add(Constant.DirectionTypeName(item));
            }
            string[] areaStringArray2 = areaString2.ToArray();
            string joinMessage2 = string.Join(", ", areaStringArray2);
            

            // セルに値を格納
            rowIndex = 0;

            colIndex = 0;
            // Row 0 shows the single most frequent wind direction for each season.
            grid[rowIndex, colIndex++] = Constant.DirectionTypeName(summerMostWind);
            grid[rowIndex, colIndex++] = Constant.DirectionTypeName(winterMostWind);

            rowIndex = 1;
            colIndex = 0;
            // Row 1 shows the joined list of affected directions, in the same summer-then-winter
            // column order.
            grid[rowIndex, colIndex++] = joinMessage1;
            grid[rowIndex, colIndex++] = joinMessage2;

            // 行ヘッダ設定
            GridPanel rowHeader = grid.RowHeaders;
            // The row header is rebuilt with one 140-pixel column holding the two row labels.
            rowHeader.Columns.Clear();
            rowIndex = 0;
            colIndex = 0;
            rowHeader.Columns.Add(new C1.WPF.FlexGrid.Column());
            rowHeader.Columns[colIndex].Width = new GridLength(140);
            rowHeader[rowIndex++, colIndex] = "最多風向";
            rowHeader[rowIndex++, colIndex] = "最多風向の影響方位";
            grid.TopLeftCells[0, 0] = "項目" ;
            // The C1FlexGridEx wrapper applies the header binding and the read-only rule once
            // Initialize runs. Every cell here is read-only.
            C1FlexGridEx flex = new C1FlexGridEx(grid);
            flex.RowHeaderBinding.Add("HeaderName");
            flex.IsReadOnlyCell = (row, col) => true;
            flex.Initialize();
        }

        /// <summary>
        /// 風速(風圧力係数(温度差換気)の設定)の初期化
        /// </summary>
        private void initWindSpeed()
        {
            // Sets up the single editable wind speed row and creates the shared direction mode
            // context.
            C1FlexGrid grid = this.c1grdWindSpeed;
            // This column is cleared and re-added at the row header setup below, which sets the
            // width actually used.
            grid.RowHeaders.Columns[0].Width = new GridLength(140);

            grid.Rows.Clear();
                // One row only. airVolumeRefresh and btnOK_Click both rely on index 0 being this
                // row.
                grid.Rows.Add(new Row()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                });
            grid.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            grid.Columns[1].HorizontalAlignment = HorizontalAlignment.Center;

            // 風速の表示名称の設定
            Dictionary<int, string> windSpeeds = new Dictionary<int, string>();
            // Maps each WindSpeedType integer value to its display name. The grid can then show
            // names while storing enum values.
            foreach (WindSpeedType speed in Enum.GetValues(typeof(WindSpeedType)))
            {
                windSpeeds[(int)speed] = Constant.WindSpeedTypeName(speed);
            }
            // The WindSpeedColItem values give the column positions: summer in 0, winter in 1.
            grid.Columns[(int)WindSpeedColItem.夏期].ValueConverter = new ColumnValueConverter(windSpeeds);
            grid.Columns[(int)WindSpeedColItem.冬期].ValueConverter = new ColumnValueConverter(windSpeeds);

            GridPanel rowHeader = grid.RowHeaders;
            rowHeader.Columns.Clear();
            rowHeader.Columns.Add(new Column());
            rowHeader.Columns[0].Width = new GridLength(140);

            C1FlexGridEx flex = new C1FlexGridEx(grid);
            flex.RowHeaderBinding.Add("HeaderName");
            // All cells in this grid are editable. Changes raise SelectionChanged, which triggers
            // the recalculation.
            flex.IsReadOnlyCell = (row, col) => false;
            flex.Initialize();

            // A fresh list is seeded from the room's stored speeds, so edits do not reach the room
            // until OK.
            WindSpeedItemSource = new List<DraftWindSpeedDc>();

            WindSpeedItemSource.Add(new DraftWindSpeedDc()
            {
                HeaderName = "風速[m/s]",
                DraftLoadSashSummerWindSpeed = SelectedRoom.DraftLoadSashSummerWindSpeed,
                DraftLoadSashWinterWindSpeed = SelectedRoom.DraftLoadSashWinterWindSpeed
            });

            // The grid and the static property share the same list, so grid edits are visible to
            // airVolumeRefresh.
            c1grdWindSpeed.ItemsSource = WindSpeedItemSource;

            // 右部分グリッドの設定
            calcDirectionDataContext = new CalcDirectionDc()
            {
                DraftLoadSashDirection = SelectedRoom.DraftLoadSashDirection
            };
            // Must be created before initAirVolume, whose call to RoomWallRefreshValue reads
            // calcDirectionDataContext.
            SashDirection.DataContext = calcDirectionDataContext;
        }

        /// <summary>
        /// 窓サッシすき間風量のC1FlexGridの初期化
        /// </summary>
        private void initAirVolume()
        {
            // Builds a two-row column header, sets up the display converters and the per-cell
            // read-only rules, and then loads the rows.
            C1FlexGrid grid = this.c1grdAirVolume;

            GridPanel columnHeader = grid.ColumnHeaders;
            // A second header row is added, so row 0 carries season group labels and row 1 the
            // sub-labels.
            columnHeader.Rows.Add(new Row());


            int rowIndex = 0;
            int colIndex = 0;
            columnHeader.Rows[rowIndex].Height = columnHeader.Rows[rowIndex].ActualHeight;
            // The first five columns repeat the same text in both header rows. The three season
            // columns show 夏期 or 冬期 in row 0.
            columnHeader[rowIndex, colIndex++] = "方位";
            columnHeader[rowIndex, colIndex++] = "記号";
            columnHeader[rowIndex, colIndex++] = "サッシ" + Environment.NewLine + "面積" + Environment.NewLine + "[m²]";
            columnHeader[rowIndex, colIndex++] = "サッシ種類";
            columnHeader[rowIndex, colIndex++] = "気密性";
            columnHeader[rowIndex, colIndex++] = "夏期";
            columnHeader[rowIndex, colIndex++] = "夏期";
            columnHeader[rowIndex, colIndex++] = "夏期";
            columnHeader[rowIndex, colIndex++] = "冬期";
            columnHeader[rowIndex, colIndex++] = "冬期";
            columnHeader[rowIndex, colIndex++] = "冬期";
            rowIndex = 1;
            colIndex = 0;
            // Row 1 is twice as tall because its labels span up to three lines.
            columnHeader.Rows[rowIndex].Height = columnHeader.Rows[rowIndex].ActualHeight * 2;
            columnHeader[rowIndex, colIndex++] = "方位";
            columnHeader[rowIndex, colIndex++] = "記号";
            columnHeader[rowIndex, colIndex++] = "サッシ" + Environment.NewLine + "面積" + Environment.NewLine + "[m²]";
            columnHeader[rowIndex, colIndex++] = "サッシ種類";
            columnHeader[rowIndex, colIndex++] = "気密性";
            columnHeader[rowIndex, colIndex++] = "計算";
            columnHeader[rowIndex, colIndex++] = "面積当り" + Environment.NewLine + "の風量" + Environment.NewLine + "[m³/(m²・h)]";
            columnHeader[rowIndex, colIndex++] = "風量" + Environment.NewLine + "[m³/h]";
            columnHeader[rowIndex, colIndex++] = "計算";
            columnHeader[rowIndex, colIndex++] = "面積当り" + Environment.NewLine + "の風量" + Environment.NewLine + "[m³/(m²・h)]";
            columnHeader[rowIndex, colIndex++] = "風量" + Environment.NewLine + "[m³/h]";

            // Columns 3, 4, 5 and 8 match サッシ種類, 気密性, 夏期_計算 and 冬期_計算 in AirVolumeColItem. Each
            // gets a converter from the enum's integer value to its display name.
            Dictionary<int, string> sashDefault = new Dictionary<int, string>();
            foreach (SashDefaultType desk in Enum.GetValues(typeof(SashDefaultType)))
            {
                sashDefault[(int)desk] = Constant.SashDefaultTypeName(desk);
            }
            grid.Columns[3].ValueConverter = new ColumnValueConverter(sashDefault);
            Dictionary<int, string> gearType = new Dictionary<int, string>();
            foreach (AirTightnessType item in Enum.GetValues(typeof(AirTightnessType)))
            {
                gearType[(int)item] = Constant.AirTightnessTypeName(item);
            }
            grid.Columns[4].ValueConverter = new ColumnValueConverter(gearType);
            Dictionary<int, string> window = new Dictionary<int, string>();
            foreach (SashDraftCalcType directive in Enum.GetValues(typeof(SashDraftCalcType)))
            {
                window[(int)directive] = Constant.SashDraftCalcTypeName(directive);
            }
            grid.Columns[5].ValueConverter = new ColumnValueConverter(window);
            grid.Columns[8].ValueConverter = new ColumnValueConverter(window);


            C1FlexGridEx flex = new C1FlexGridEx(grid);
            // The column index is cast straight to AirVolumeColItem, so the grid's column order
            // must match the enum's order.
            flex.IsReadOnlyCell = (row, col) =>
            {
                // Reads the row's bound item to decide editability per row.
                DraftAirVolumeDc roomStructure = grid.Rows[row].DataItem as DraftAirVolumeDc;

                switch ((AirVolumeColItem)col)
                {
                    case AirVolumeColItem.方位:
                    case AirVolumeColItem.記号:
                    case AirVolumeColItem.サッシ面積:
                        return true;
                    case AirVolumeColItem.サッシ種類:
                        return false;
                    case AirVolumeColItem.気密性:
                        // Air tightness is locked when the sash is 直接入力, since no master lookup
                        // uses it then.
                        if (roomStructure.DraftSash == SashDefaultType.直接入力) {
                            return true;
                        } else {
                            return false;
                        }
                    case AirVolumeColItem.夏期_計算:
                    case AirVolumeColItem.冬期_計算:
                        // The calculation flag columns are editable only while the all-directions
                        // radio button is checked. SashDirection_Checked redraws the grid so this
                        // rule takes effect.
                        if (SashDirection.rdbAllDirection.IsChecked.Value) {
                            return false;
                        } else {
                            return true;
                        }
                    case AirVolumeColItem.夏期_面積当り風量:
                    case AirVolumeColItem.夏期_風量:
                        // The summer per-area and volume cells are editable only when the row's
                        // summer calculation flag is true.
                        if (roomStructure.SummerCalcCategory) {
                            return false;
                        } else {
                            return true;
                        }
                    case AirVolumeColItem.冬期_面積当り風量:
                    case AirVolumeColItem.冬期_風量:
                        // The winter cells follow the winter calculation flag in the same way.
                        if (roomStructure.WinterCalcCategory) {
                            return false;
                        } else {
                            return true;
                        }
                    // Any column index outside the enum is editable.
                    default:
                        return false;
                }
            };
            flex.Initialize();

            // 窓サッシすき間風量を取得する
            getDraftAirVolumeData();
        }

        /// <summary>
        /// 窓サッシすき間風量を取得する
        /// </summary>
        private void getDraftAirVolumeData()
        {
            // 新規化
            SearchAirVolumeWindow.NewAirVolumeItemSource();
            // 窓ガラス取得
            List<StructureDc> windowItems = SelectedRoom.StructureItemsSource.FindAll(si => si.StructureType == ComponentTypes.窓ガラス);
            // With no window glass, the method returns before binding and before recalculating.
            // Init then sees Count 0 and shows the no-data text.
            if (windowItems.Count == 0) {
                return;
            }

            int rowIndex = -1;
            // Sorting by ViewOrder fixes each row's position. btnOK_Click repeats this sort to map
            // rows back to structures.
            foreach (StructureDc item in windowItems.OrderBy(x => x.ViewOrder)) {
                rowIndex++;

                DraftAirVolumeDc draftAirVolume = new DraftAirVolumeDc();
                // Copies the structure's properties onto the new row, then sets air tightness and
                // both calculation flags explicitly.
                ReflectionUtility.OverrideDifferentValueProperty(item, draftAirVolume);
                // Records the zero-based position in ViewOrder order, which is the key btnOK_Click
                // matches on.
                draftAirVolume.RowIndex = rowIndex;
                draftAirVolume.AirTightness = item.AirTightness;
                draftAirVolume.SummerCalcCategory = item.SummerCalcCategory;
                draftAirVolume.WinterCalcCategory = item.WinterCalcCategory;

                AirVolumeItemSource.Add(draftAirVolume);
            }
            // Rebinds the grid to the new collection created by NewAirVolumeItemSource.
            c1grdAirVolume.ItemsSource = AirVolumeItemSource;

            // Recomputes the flags and volumes for the loaded rows using the direction mode set up
            // in initWindSpeed.
            RoomWallRefreshValue();
        }
    }
}

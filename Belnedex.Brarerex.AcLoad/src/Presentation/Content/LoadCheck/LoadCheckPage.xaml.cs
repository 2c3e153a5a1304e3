/*
 * Shows a two-level load check view: an outline grid of zone and room load totals, and a detail
 * grid for the selected cell. On navigation, a background task recalculates the document data when
 * needed. It then rebuilds the outline rows on the UI thread and selects a cell, which fills the
 * detail grid. The value-item and season combo boxes change which figures are shown: they rewrite
 * the outline values in place and pass their choices to LoadValueCellFactory. That factory draws
 * the detail grid's headers and emphasises each row's peak-time cell.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.WPF;
using AlriDex.WPF.BrarerexAL;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.LoadCheck
{
	/// <summary>
	/// LoadCheckPage.xaml の相互作用ロジック
	/// </summary>
	public partial class LoadCheckPage : ContentPage
	{
		#region フィールド
		/// <summary>ログ出力のクラス</summary>
		private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

		/// <summary>画面表示データ</summary>
		private List<OutlineDC> outlineData = new List<OutlineDC>();

		/// <summary>再計算フラグ</summary>
		private Boolean recalc = true;

		/// <summary>部屋並び順 - 単位</summary>
		private SortType sortType;

		/// <summary>部屋並び順 - 室構成</summary>
		private StructureSortType structureSortType;
		#endregion

		#region コンストラクト
		/// <summary>
		/// Builds the page on top of the given window manager; the manager is optional and defaults
		/// to null.
		/// </summary>
		public LoadCheckPage(AppWindowManager appWindowManager = null)
			: base(appWindowManager)
		{

			// The XAML components are loaded and Init run here only in design mode; at run time
			// this constructor does neither.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				InitializeComponent();
				this.Init();
			}
		}
		#endregion

		#region オーバーライド
		/// <summary>
		/// 画面初期化
		/// </summary>
		public override void Init()
		{
			logger.Info(LogUtility.GetStartLog());
			base.Init();

			// The combo boxes are filled and given default selections before any handler is
			// attached. The defaults therefore do not run setCheckOutlineData before outline data
			// exists.
			ObservableCollection<ValueItemDc> items = new ObservableCollection<ValueItemDc>();
			items.Add(new ValueItemDc() { Value = ValueItemType.ルームエアコン });
			items.Add(new ValueItemDc() { Value = ValueItemType.空調機 });
			items.Add(new ValueItemDc() { Value = ValueItemType.ビル熱源});

			this.cmbValueItem.ItemsSource = items;
			this.cmbValueItem.SelectedValue = ValueItemType.ルームエアコン;

			ObservableCollection<SeasonDc> items2 = new ObservableCollection<SeasonDc>();
			items2.Add(new SeasonDc() { Value = SeasonType.夏季 });
			items2.Add(new SeasonDc() { Value = SeasonType.冬季 });

			this.cmbSeason.ItemsSource = items2;
			this.cmbSeason.SelectedValue = SeasonType.夏季;

			// Both combo handlers and the outline grid handler rebuild grid content, so they are
			// attached only once the defaults are in place.
			this.cmbValueItem.SelectionChanged += new SelectionChangedEventHandler(cmbValueItem_SelectionChanged);
			this.cmbSeason.SelectionChanged += new SelectionChangedEventHandler(cmbSeason_SelectionChanged);
			this.CheckOutline.c1grdCheckOutline.SelectionChanged += new EventHandler<CellRangeEventArgs>(checkOutline_SelectionChanged);

			logger.Info(LogUtility.GetEndLog());
		}

		/// <summary>
		/// ウィンドウにデータソースを設定します。
		/// </summary>
		public override void SetDataContext(BindManager binder)
		{
			logger.Info(LogUtility.GetStartLog());

			// Once the window has loaded, both combo boxes go back to their first entry. Any index
			// change fires the handlers attached in Init.
			if (WM.Status.HasFlag(WindowStatus.Loaded))
			{
				cmbValueItem.SelectedIndex = 0;
				cmbSeason.SelectedIndex = 0;

			}

			logger.Info(LogUtility.GetEndLog());
		}

		/// <summary>
		/// ナビゲート離脱時にコンテンツ情報をバックアップする為のイベント
		/// </summary>
		public override void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
		{
			logger.Info(LogUtility.GetStartLog());

			base.OnUnNavigating(sender, e);

			// A data context change while leaving marks the data as stale, so the next navigation
			// calls SetDocData again.
			if (WM.IsViewPageDataContextChanged == true)
			{
				recalc = true;
			}

			// The room list sort settings are saved when leaving this page. IsChangeRoomSort
			// compares them on return to decide whether to recalculate.
			if (e.OriginalSource == this)
			{
				sortType = RoomListDc.SortKind;
				structureSortType = RoomListDc.StructureSortKind;
			}

			logger.Info(LogUtility.GetEndLog());
		}
		#endregion

		#region メソッド
		/// <summary>
		/// ナビゲート時に負荷計算を行い画面に表示する為のイベント
		/// </summary>
		public override void OnNavigating(object sender, AppWindowManagerEventArgs e)
		{
			logger.Info(LogUtility.GetStartLog());

			base.OnNavigating(sender, e);

			if (e.OriginalSource == this)
			{
				// Input is blocked on the nearest Window ancestor, or on the page itself when
				// there is none, until the calculation finishes or fails.
				FrameworkElement mainView = PresentationUtility.GetVisualParentControl<Window>(this);
				if (mainView == null)
				{
					mainView = this;
				}
				mainView.IsEnabled = false;

				WM.Notificator.Notify(new Notification()
				{
					Message = "負荷計算中...",
					Progress = new ProgressSettings() { IsIndeterminate = true },
				});

				// The task runs off the UI thread, so every grid and control access inside it goes
				// through Dispatcher.Invoke.
				Task task = new Task(() =>
				{
					try
					{
						string baseMessage = "別スレッド負荷計算処理 {0}";
						logger.DebugFormat(baseMessage, "開始");

						// The expensive SetDocData call runs only on the first visit, after a data
						// context change, or after the room sort order changed.
						if (recalc || IsChangeRoomSort())
						{
							BM.SetDocData(ProsessMode.三次元更新);
						}

						// Invoke blocks the worker until the grids are filled, so the progress
						// notification below is hidden only after the display is ready.
						this.Dispatcher.Invoke(new Action(delegate()
						{

							// recalc is cleared only on success. If SetDocData throws, it stays
							// true and the next navigation recalculates again.
							recalc = false;
							// An empty list makes setCheckOutlineData fetch fresh maximum-load
							// data and rebuild every outline row.
							outlineData = new List<OutlineDC>();
							this.setCheckOutlineData();

							// The first row and column 2 are selected, and the detail grid is
							// filled for that cell by the explicit changeCurrentLoad call.
							this.CheckOutline.c1grdCheckOutline.Select(0, 2);
							this.changeCurrentLoad();

							mainView.IsEnabled = true;
							this.CheckOutline.c1grdCheckOutline.Focus();
						}));

						logger.DebugFormat(baseMessage, "終了");

						WM.Notificator.Notify(new Notification()
						{
							Message = " ",
							Progress = new ProgressSettings() { IsHidden = true },
						});
					}
					catch (Exception ex)
					{
						// On failure the window is re-enabled on the UI thread before the error
						// message is shown. The progress notification is not hidden on this path.
						this.Dispatcher.Invoke(new Action(delegate()
						{
							mainView.IsEnabled = true;
						}));
						AppWindowManager.ShowErrorMessage(ex, "負荷計算に失敗しました。");
					}
				});
				task.Start();
			}

			logger.Info(LogUtility.GetEndLog());
		}

		/// <summary>
		/// Returns current if it is already a TResult; otherwise it climbs the visual tree one
		/// parent at a time. It returns null when it reaches the root or a node that is not a
		/// Visual.
		/// </summary>
		private static TResult GetVisualParentControl<TResult>(DependencyObject current)
		   where TResult : DependencyObject
		{
			TResult result = current as TResult;
			if (result == null && current != null)
			{
				var visual = current as System.Windows.Media.Visual;
				if (visual != null)
				{
					result = GetVisualParentControl<TResult>(VisualTreeHelper.GetParent(visual));
				}
			}
			return result;
		}

		private void cmbValueItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.setCheckOutlineData();
			int cIndex = this.CheckOutline.c1grdCheckOutline.Selection.Column;
			// Columns 0, 1 and 23 hold name, floor and room count, whose detail depends on the
			// value item, so the detail list is rebuilt. For a load column, only the factory's
			// value item changes and the grid is redrawn.
			if (cIndex == 0 || cIndex == 1 || cIndex == 23)
			{
				this.changeCurrentLoad();
			}
			else
			{
				LoadValueCellFactory factory = this.CheckLoadValue.c1grdCheckLoadValue.CellFactory as LoadValueCellFactory;
				factory.ValueItem = ((ValueItemDc)this.cmbValueItem.SelectedItem).Value;
				this.CheckLoadValue.c1grdCheckLoadValue.Invalidate();
			}
		}

		private void cmbSeason_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SeasonType season = ((SeasonDc)this.cmbSeason.SelectedItem).Value;
			int cIndex = 2;
			// Writes the season name into header row 0 of each load column, starting at column 2,
			// with one column per Constant.LoadTotals entry.
			foreach (KeyValuePair<LoadTotalType, LoadTotalInfo> entry in Constant.LoadTotals)
			{
				this.CheckOutline.c1grdCheckOutline.ColumnHeaders[0, cIndex++] = Constant.SeasonTypeName(season);
			}

			// The outline values are recomputed for the new season. The detail grid is only
			// redrawn, because its emphasis depends on the factory's Season.
			this.setCheckOutlineData();

			LoadValueCellFactory factory = this.CheckLoadValue.c1grdCheckLoadValue.CellFactory as LoadValueCellFactory;
			factory.Season = season;
			this.CheckLoadValue.c1grdCheckLoadValue.Invalidate();
		}

		private void checkOutline_SelectionChanged(object sender, CellRangeEventArgs e)
		{
			this.changeCurrentLoad();
		}

		/// <summary>
		/// Writes each outline entry into its own grid row, so row N of the grid always matches
		/// outlineData[N]. Rows, names and column visibility are rebuilt only when outlineData is
		/// empty; otherwise only the load value columns are rewritten.
		/// </summary>
		private void setCheckOutlineData()
		{
			ValueItemType valueItem = ((ValueItemDc)cmbValueItem.SelectedItem).Value;
			SeasonType season = ((SeasonDc)cmbSeason.SelectedItem).Value;

			C1FlexGrid g = this.CheckOutline.c1grdCheckOutline;
			Boolean reAddRows = false;


			// After OnNavigating resets outlineData, this reloads it; combo changes find it filled
			// and keep the rows.
			if (outlineData.Count <= 0)
			{
				outlineData = BM.PageData.LoadCheck.GetMaxLoad();
				reAddRows = true;

			}

			if (reAddRows == true)
			{
				g.Rows.Clear();
			}

			int rowNo = 0;
			foreach (OutlineDC outline in outlineData)
			{
				if (reAddRows == true)
				{
					// A non-null Level marks a zone, added as a GroupRow at that level with no
					// floor name. A room row shows "[number] name" and its floor.
					if (outline.Level != null)
					{
						if (reAddRows == true)
						{
							g.Rows.Add(new GroupRow() { Level = outline.Level.Value });
						}

						g[rowNo, 0] = outline.Name;
						g[rowNo, 1] = "";
					}
					else
					{
						if (reAddRows == true)
						{
							g.Rows.Add(new Row());
						}

						g[rowNo, 0] = "[" + outline.Number + "] " + outline.Name;
						g[rowNo, 1] = outline.FloorName;
					}

					// Column 23 holds the room count, which is why column 23 counts as a non-load
					// column in the selection handlers.
					g[rowNo, 23] = outline.RoomCount;

				}


				// Each load column is first blanked, so a category with no value for this entry
				// stays empty rather than keeping an old figure.
				foreach (LoadTotalType type in Enum.GetValues(typeof(LoadTotalType)))
				{
					g[rowNo, 2 + (int)type] = "";

					switch (type)
					{
						case LoadTotalType.None:
						case LoadTotalType.空調負荷:
						case LoadTotalType.冷却:
						case LoadTotalType.加熱:
						case LoadTotalType.内部発熱:
							break;
						// Directional columns are shown only if an enabled glass or window-frame
						// structure exists in an air-conditioned room whose Direction value equals
						// the type value plus 2. Visibility is decided once, on the first row of a
						// rebuild.
						default:
							if (reAddRows == true)
							{
								if (rowNo == 0)
								{
									((Column)g.Columns[2 + (int)type]).Visible = BM.DocData.RoomStructures.Exists(x
										 => (int)x.Direction == (int)type + 2
												&& x.IsEnabled
												&& (BM.DocData.ReadRoom(x.RoomID) as RoomEntity)?.C_IsAirCondition == true
												&& (x.StructureType == ComponentTypes.ガラス || x.StructureType == ComponentTypes.窓枠));
								}
							}
							break;
					}
				}

				// Zone rows get a total in column 2 from the zone load, picked by value item. Air
				// conditioner and building heat source use the total load's peak time; indoor unit
				// uses the indoor load's peak time.
				decimal? total = null;
				if (outline.Level != null)
				{
					switch (valueItem)
					{
						case ValueItemType.ルームエアコン:
							total = outline.ZoneLoad.LoadTotal.Total.Value(HeatType.Pure, this.getCalcTime(season, outline.ZoneLoad.LoadTotal.Total));
							break;
						case ValueItemType.空調機:
							total = outline.ZoneLoad.LoadTotal.IndoorUnit(HeatType.Pure, this.getCalcTime(season, outline.ZoneLoad.LoadTotal.IndoorLoad));
							break;
						case ValueItemType.ビル熱源:
							total = outline.ZoneLoad.LoadTotal.TotalUnit(HeatType.Pure, this.getCalcTime(season, outline.ZoneLoad.LoadTotal.Total));
							break;
					}

					g[rowNo, 2] = this.getValueConvert(total ?? 0);

					// Categories of type None are skipped for zones. A missing category value
					// becomes 0 and shows as "0", not as a blank.
					foreach (ZoneLoadValueByCategory cat in outline.ZoneLoad.LoadCategory)
					{
						if (cat.LoadTotalCategory != LoadTotalType.None)
						{
							switch (valueItem)
							{

								case ValueItemType.ルームエアコン:
									total = cat.LoadValue.Total.Value(HeatType.Pure, this.getCalcTime(season, cat.LoadValue.Total)) ?? 0;
									break;
								case ValueItemType.空調機:
									total = cat.LoadValue.IndoorUnit(HeatType.Pure, this.getCalcTime(season, cat.LoadValue.IndoorLoad)) ?? 0;
									break;
								case ValueItemType.ビル熱源:
									total = cat.LoadValue.TotalUnit(HeatType.Pure, this.getCalcTime(season, cat.LoadValue.Total)) ?? 0;
									break;

							}
							g[rowNo, 2 + (int)cat.LoadTotalCategory] = getValueConvert(total);
						}
					}
				}
				else
				{
					// Room rows have no separate total line; every category, with no None check,
					// is written to column 2 plus its category value.
					foreach (RoomLoadByCategory cat in outline.RoomLoad.LoadCategory)
					{
						switch (valueItem)
						{

							case ValueItemType.ルームエアコン:
								total = cat.LoadValue.LoadTotal.Value(HeatType.Pure, this.getCalcTime(season, cat.LoadValue.LoadTotal)) ?? 0;
								break;
							case ValueItemType.空調機:
								total = cat.LoadValue.IndoorUnit(HeatType.Pure, this.getCalcTime(season, cat.LoadValue.IndoorLoadTotal)) ?? 0;
								break;
							case ValueItemType.ビル熱源:
								total = cat.LoadValue.TotalUnit(HeatType.Pure, this.getCalcTime(season, cat.LoadValue.LoadTotal)) ?? 0;
								break;

						}

						g[rowNo, 2 + (int)cat.LoadTotalCategory] = getValueConvert(total);
					}
				}
				rowNo++;
			}


		}

		/// <summary>
		/// Formats with thousands separators and no decimals, so 12345.6 becomes "12,346". Null
		/// becomes an empty string.
		/// </summary>
		private string getValueConvert(decimal? value)
		{
			if (value != null)
			{
				return string.Format("{0:#,0}", (decimal)value);
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// In summer, the calculation time is the load value's own summer peak time. In winter, it
		/// is always the winter outside-air load time, whatever the load value holds.
		/// </summary>
		private CalcTimeType getCalcTime(SeasonType season, LoadValue loadValue)
		{
			if (season == SeasonType.夏季)
			{
				return loadValue.SummerTHMaxTime();
			}
			else
			{
				return CalcTimeType.冬期外気負荷;
			}
		}

		/// <summary>
		/// Fills the detail grid for the selected outline cell, choosing zone or room loads and
		/// either the whole value-item breakdown or one load category. The category view also
		/// returns the peak time that the factory highlights.
		/// </summary>
		private void changeCurrentLoad()
		{
			C1FlexGrid g = this.CheckOutline.c1grdCheckOutline;
			List<LoadValueDc> loadItems = new List<LoadValueDc>();
			ValueItemDc vi = (ValueItemDc)this.cmbValueItem.SelectedItem;
			SeasonDc season = (SeasonDc)this.cmbSeason.SelectedItem;
			LoadTotalType? type = null;
			// A load column maps back to its category by subtracting 2. Selecting column 5, for
			// example, gives the type with value 3, the reverse of the 2 + type mapping used when
			// filling.
			if (g.Selection.Column != 0 && g.Selection.Column != 1 && g.Selection.Column != 23)
			{
				type = (LoadTotalType?)g.Selection.Column - 2;
			}

			CalcTimeType maxTime = CalcTimeType.None;

			// The grid row indexes outlineData directly, which depends on rows and list entries
			// staying in the same order.
			OutlineDC outline = this.outlineData[g.Selection.Row];
			if (outline.Level != null)
			{
				if (type == null)
				{
					loadItems = LoadCheck.GetZoneLoad(outline, vi.Value);
				}
				else
				{
					loadItems = LoadCheck.GetZoneTypeLoad(outline, type.Value, ref maxTime);
				}
			}
			else
			{
				if (type == null)
				{
					loadItems = LoadCheck.GetRoomLoad(outline, vi.Value);
				}
				else
				{
					loadItems = LoadCheck.GetRoomTypeLoad(outline, type.Value, ref maxTime);
				}
			}

			// The factory's settings are updated before the new DataContext is set, so the cells
			// rebuilt from it use the current peak time, value item and season.
			LoadValueCellFactory factory = (this.CheckLoadValue.c1grdCheckLoadValue.CellFactory as LoadValueCellFactory);
			factory.MaxTime = maxTime;
			factory.ValueItem = vi.Value;
			factory.Season = season.Value;

			this.CheckLoadValue.DataContext = loadItems;
			// Clearing the selection and hiding the marquee stops the detail grid from showing a
			// selected cell.
			this.CheckLoadValue.c1grdCheckLoadValue.Select(-1, -1);

			// The title is the entry name, followed by the value item name for a whole-load view
			// or by the category name for a category view.
			String curTitle = "";
			if (outline.Level != null)
			{
				curTitle = outline.Name;
			}
			else
			{
				curTitle = "[" + outline.Number + "] " + outline.Name;
			}

			if (type == null)
			{
				curTitle += " 【" + vi.Name + "】";
			}
			else
			{
				curTitle += " 【" + Constant.LoadTotals[type.Value].Name + "】";
			}


			this.tbkCurTitle.Text = curTitle;

			this.CheckLoadValue.c1grdCheckLoadValue.Marquee.StrokeThickness = 0;
			this.CheckLoadValue.tbkNoData.Visibility = (loadItems.Count > 0) ? Visibility.Collapsed : Visibility.Visible;
		}

		/// <summary>
		/// True when either room list sort setting differs from the one saved when leaving this
		/// page. On the first visit the compared fields hold default values, but recalc is true
		/// then anyway.
		/// </summary>
		private Boolean IsChangeRoomSort()
		{
			if (sortType == RoomListDc.SortKind &&
					structureSortType == RoomListDc.StructureSortKind)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		#endregion
	}

	/// <summary>
	/// Draws the detail grid. Season header cells are coloured, and the header for the peak time in
	/// MaxTime is highlighted. In each data row, the cell for that row's peak-time column is set in
	/// bold and underlined.
	/// </summary>
	public class LoadValueCellFactory : CellFactory
	{
		public ValueItemType ValueItem { get; set; }
		public SeasonType Season { get; set; }
		public CalcTimeType MaxTime { get; set; } = CalcTimeType.None;

		/// <summary>
		/// Header row 0 is coloured by comparing its text with each season name, so header text and
		/// season names must match exactly.
		/// </summary>
		public override void CreateColumnHeaderContent(C1FlexGrid grid, System.Windows.Controls.Border bdr, CellRange rng)
		{
			if (rng.Row == 0)
			{
				var g = grid.ColumnHeaders;
				if (g[rng.Row, rng.Column].ToString() == Constant.SeasonTypeName(SeasonType.夏季))
				{
					bdr.Background = Constant.SummerTitleBrush;
				}

				if (g[rng.Row, rng.Column].ToString() == Constant.SeasonTypeName(SeasonType.冬季))
				{
					bdr.Background = Constant.WinterTitleBrush;
				}
			}


			// In header row 2, columns 11 to 14 stand for the four summer peak times. Only the
			// column matching MaxTime gets the summer colour, and with MaxTime None nothing is
			// highlighted.
			if (rng.Row == 2)
			{
				switch (this.MaxTime)
				{
					case CalcTimeType.夏期外気負荷:
						if (rng.Column == 11)
						{
							bdr.Background = Constant.SummerTitleBrush;
						}
						break;
					case CalcTimeType.夏期室負荷1時:
						if (rng.Column == 12)
						{
							bdr.Background = Constant.SummerTitleBrush;
						}
						break;
					case CalcTimeType.夏期室負荷2時:
						if (rng.Column == 13)
						{
							bdr.Background = Constant.SummerTitleBrush;
						}
						break;
					case CalcTimeType.夏期空調負荷3時:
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
		/// Each cell is drawn inside an inner border carrying the right-hand line, while the outer
		/// border keeps only the bottom line. Group-end rows can then get a black bottom line
		/// without changing the column lines.
		/// </summary>
		public override void CreateCellContent(C1FlexGrid grid, System.Windows.Controls.Border bdr, CellRange rng)
		{
			Border child = new Border();
			child.Padding = new Thickness(4, 0, 4, 0);

			child.BorderBrush = (Brush)bdr.BorderBrush.Clone();
			child.BorderThickness = new Thickness(0, 0, 1, 0);
			
			bdr.Child = child;
			bdr.Padding = new Thickness(0);
			bdr.BorderThickness = new Thickness(0, 0, 0, 1);

			// The base factory draws into the inner border; only plain text cells, which it fills
			// with a TextBlock, can be emphasised.
			base.CreateCellContent(grid, child, rng);

			TextBlock data = child.Child as TextBlock;
			if (data == null)
			{
				return;
			}

			LoadValueDc loadValue = (grid.Rows[rng.Row].DataItem as LoadValueDc);
			if (loadValue.IsGroupEnd == true)
			{
				bdr.BorderBrush = new SolidColorBrush(Colors.Black);
			}

			// Rows without a summer peak time are never emphasised, even in winter.
			if (loadValue.SummerTHMaxTime == CalcTimeType.None)
			{
				return;
			}

			// In a category view, only the row type matching the value item is emphasised: total
			// load for air conditioners, indoor unit load for units, total unit load for heat
			// sources. Rows without a type pass through.
			if (this.MaxTime != CalcTimeType.None)
			{
				if (loadValue.Type != null)
				{
					switch (this.ValueItem)
					{
						case ValueItemType.ルームエアコン:
							if (loadValue.Type != LoadValueDc.RowType.負荷合計)
							{
								return;
							}
							break;
						case ValueItemType.空調機:
							if (loadValue.Type != LoadValueDc.RowType.単位負荷_室内)
							{
								return;
							}
							break;
						case ValueItemType.ビル熱源:
							if (loadValue.Type != LoadValueDc.RowType.単位負荷_合計)
							{
								return;
							}
							break;
					}
				}
			}

			// In summer, only the column for the row's own peak time, 11 to 14, is emphasised; any
			// other peak time means no emphasis.
			if (this.Season == SeasonType.夏季)
			{
				switch (loadValue.SummerTHMaxTime)
				{
					case CalcTimeType.夏期外気負荷:
						if (rng.Column != 11)
						{
							return;
						}
						break;
					case CalcTimeType.夏期室負荷1時:
						if (rng.Column != 12)
						{
							return;
						}
						break;
					case CalcTimeType.夏期室負荷2時:
						if (rng.Column != 13)
						{
							return;
						}
						break;
					case CalcTimeType.夏期空調負荷3時:
						if (rng.Column != 14)
						{
							return;
						}
						break;
					default:
						return;
				}
			}
			else
			{
				// In winter, column 17 alone is emphasised, regardless of the row's peak time.
				if (rng.Column != 17)
				{
					return;
				}
			}

			data.FontWeight = FontWeights.UltraBold;
			data.TextDecorations = TextDecorations.Underline;

		}
	}
}

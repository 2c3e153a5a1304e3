/*
 * Prepares five FlexGrid tables for a room's winter calculation conditions, following the same
 * pattern as the other condition page. Init writes the headers, a one-column row header and a
 * per-cell read-only rule for each grid. It then attaches converters: one for the ceiling
 * correction condition, and a single calc-type dictionary shared by the 計算 column of three grids.
 * The read-only rules read RoomDc flags. Kc is editable only for 補正値直接入力, the internal-heat rate
 * columns follow WinterInnerIsCalc, and the exchange-efficiency column needs both
 * HumidificationIsCalc and OutdoorAirIsCalc. A visibility handler redraws the humidification grid
 * whenever the page is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

using C1.WPF.FlexGrid;

using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;


using Belnedex.Brarerex.AcLoad7.Model;

using BM = Belnedex.Brarerex.AcLoad7.Presentation.Content.BindManager;
using Constant = Belnedex.Brarerex.AcLoad7.Common.Constant;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
	/// <summary>
	/// CalcConditionWinter.xaml の相互作用ロジック
	/// </summary>
	public partial class CalcConditionWinter : ContentUserControl
	{
		#region 定数
		///<summary>天井温度補正条件ヘッダー列</summary>
		private enum CeilingTempColItem { 条件, 係数 }
		///<summary>空調計算ヘッダー列</summary>
		private enum AirconCalcTypeColItem { 計算 }
		///<summary>冬季内部発熱負荷ヘッダー列</summary>
		private enum WinterInnerHeatColItem { 計算, 照明負荷率, 人体負荷率, 機器負荷率, その他負荷率 }
		///<summary>加湿・外気カウントヘッダー列</summary>
		private enum MoistCalcTypeColItem { 計算, 顕熱交換効率 }
		#endregion

		#region Constructors
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CalcConditionWinter() : this(null)
		{
			// In the designer Init is reached but returns at its design-mode check, so only the
			// XAML loads.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				InitializeComponent();
				Init();
			}
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="appWindowManager"></param>
		public CalcConditionWinter(AppWindowManager appWindowManager = null)
			: base(appWindowManager) { }
		#endregion

		#region 初期化処理
		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void Init()
		{
			// At run time this skips nothing; in the designer it stops before base.Init and the
			// page data.
			if (DesignerProperties.GetIsInDesignMode(this)) { return; }

			// 初期化
			base.Init();

			makeHeaderCeilingTemp();
			makeHeaderAllTimeAircon();
			makeHeaderDirectionCoef();
			makeHeaderWinterInnerHeat();
			makeHeaderMoist();

			Dictionary<int, string> dic = null;

			dic = BM.PageData.RoomRegist.Room.GetValueConverterCorrectionConditionType();
			c1grdCeilingTemp.Columns[(int)CeilingTempColItem.条件].ValueConverter = new ColumnValueConverter(dic);

			// This one calc-type dictionary backs the 計算 columns of c1grdAllTimeAircon,
			// c1grdWinterInnerHeat and c1grdMoist, each through a separate converter.
			// c1grdDirectionCoef gets no converter.
			dic = BM.PageData.RoomRegist.Room.GetValueConverterCalcType();
			c1grdAllTimeAircon.Columns[(int)AirconCalcTypeColItem.計算].ValueConverter = new ColumnValueConverter(dic);

			c1grdWinterInnerHeat.Columns[(int)WinterInnerHeatColItem.計算].ValueConverter = new ColumnValueConverter(dic);
			c1grdMoist.Columns[(int)MoistCalcTypeColItem.計算].ValueConverter = new ColumnValueConverter(dic);

			// Removing the handler before adding it keeps exactly one subscription even if Init
			// runs more than once.
			this.IsVisibleChanged -= new System.Windows.DependencyPropertyChangedEventHandler(this.CalcConditionWinter_IsVisibleChanged);
			this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.CalcConditionWinter_IsVisibleChanged);
		}

		#region データーセット
		/// <summary>
		/// データーセットする場合
		/// </summary>
		/// <param name="binder"></param>
		public override void SetDataContext(BindManager binder)
		{
			base.SetDataContext(binder);
		}
		#endregion

		#region ヘッダー作成処理
		/// <summary>
		/// グリッドの見出し作成
		/// </summary>
		private void makeHeaderCeilingTemp()
		{
			var grid = c1grdCeilingTemp;

			GridPanel gp = grid.ColumnHeaders;
			int row = 0;
			int col = 0;

			// 見出し付け
			gp.Rows[row].Height = (gp.Rows[row].ActualHeight * 1.5);
			// Column 0 is the correction condition and column 1 is the Kc coefficient, matching
			// CeilingTempColItem.
			gp[row, col++] = "補正条件";
			gp[row, col++] = ("補正係数" + Environment.NewLine + "Kc");

			// 行見出しの作成
			GridPanel gpr = grid.RowHeaders;
			gpr.Columns.Clear();
			gpr.Columns.Add(new C1.WPF.FlexGrid.Column());
			gpr.Columns[0].Width = new System.Windows.GridLength(91d);
			gpr.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;


			// 編集可能チェック
			new C1FlexGridEx(grid)
			{
				IsReadOnlyCell = (rowIndex, colIndex) =>
				{
					var roomdc = grid.Rows[rowIndex].DataItem as RoomDc;
					if (string.IsNullOrEmpty(roomdc.Name)) { return true; }

					// Example: with CeilingTempCorrectionCondition set to 補正値直接入力, the Kc cell is
					// editable. With any other condition it is read-only. The condition column
					// stays editable for a named room.
					if (colIndex == (int)CeilingTempColItem.係数)
					{
						if (roomdc.CeilingTempCorrectionCondition == CeilingTempCorrectionConditionType.補正値直接入力)
						{
							return false;
						}
						else
						{
							return true;
						}
					}

					return false;
				},

			}.Initialize();


		}
		/// <summary>
		/// グリッドの見出し作成
		/// </summary>
		private void makeHeaderAllTimeAircon()
		{
			var grid = c1grdAllTimeAircon;

			GridPanel gp = grid.ColumnHeaders;
			int row = 0;
			int col = 0;

			// 見出し高さ
			gp.Rows[row].Height = gp.Rows[row].ActualHeight;
			// 見出し付け
			gp[row, col++] = "計算";


			// 行見出しの作成
			GridPanel gpr = grid.RowHeaders;
			gpr.Columns.Clear();
			gpr.Columns.Add(new C1.WPF.FlexGrid.Column());
			gpr.Columns[0].Width = new System.Windows.GridLength(91d);
			gpr.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;


			// 編集可能チェック
			new C1FlexGridEx(grid)
			{
				IsReadOnlyCell = (rowIndex, colIndex) =>
				{
					var roomdc = (grid.Rows[rowIndex].DataItem as RoomDc);
					if (string.IsNullOrEmpty(roomdc.Name)) { return true; }

					return false;
				},

			}.Initialize();


		}
		/// <summary>
		/// グリッドの見出し作成
		/// </summary>
		private void makeHeaderDirectionCoef()
		{
			var grid = c1grdDirectionCoef;
			GridPanel gp = grid.ColumnHeaders;
			int row = 0;
			int col = 0;

			// Writes one heading per DirectionTypes member, in ascending order of the underlying
			// values. The grid must have at least as many columns as the enum has members, or the
			// indexer fails.
			foreach (DirectionTypes x in Enum.GetValues(typeof(DirectionTypes)))
			{
				gp[row, col++] = Constant.DirectionTypeName(x);
			}

			// The height is set after the captions are filled. It is the only header row here.
			gp.Rows[row].Height = gp.Rows[row].ActualHeight;

			// 行見出しの作成
			GridPanel gpr = grid.RowHeaders;
			gpr.Columns.Clear();
			gpr.Columns.Add(new C1.WPF.FlexGrid.Column());
			gpr.Columns[0].Width = new System.Windows.GridLength(91d);
			gpr.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;


			// 編集可能チェック
			new C1FlexGridEx(grid)
			{

				IsReadOnlyCell = (rowIndex, colIndex) =>
				{
					var roomdc = (grid.Rows[rowIndex].DataItem as RoomDc);
					if (string.IsNullOrEmpty(roomdc.Name)) { return true; }

					return false;
				},

			}.Initialize();


		}

		/// <summary>
		/// Runs only when the control becomes visible (NewValue true); hiding it does nothing. It
		/// redraws c1grdMoist, whose read-only rule depends on HumidificationIsCalc and
		/// OutdoorAirIsCalc.
		/// </summary>
		private void CalcConditionWinter_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				c1grdMoist.Invalidate();
			}

		}

		/// <summary>
		/// グリッドの見出し作成
		/// </summary>
		private void makeHeaderWinterInnerHeat()
		{
			var grid = c1grdWinterInnerHeat;

			GridPanel gp = grid.ColumnHeaders;
			// Two heading rows. Row 0 puts one group caption over the 機器 and その他 columns, and row
			// 1 splits that group. The first three captions repeat in both rows.
			gp.Rows.Add(new Row());
			int row = 0;
			int col = 0;

			// 見出し高さ
			gp.Rows[row].Height = gp.Rows[row].ActualHeight;
			// 見出し付け
			gp[row, col++] = "計算";
			gp[row, col++] = ("照明負荷率" + Environment.NewLine + "[％]");
			gp[row, col++] = ("人体負荷率" + Environment.NewLine + "[％]");
			gp[row, col++] = "その他の内部発熱負荷率";
			gp[row, col++] = "その他の内部発熱負荷率";

			row = 1; col = 0;
			gp.Rows[row].Height = gp.Rows[row].ActualHeight;
			gp[row, col++] = "計算";
			gp[row, col++] = ("照明負荷率" + Environment.NewLine + "[％]");
			gp[row, col++] = ("人体負荷率" + Environment.NewLine + "[％]");
			gp[row, col++] = "機器[％]";
			gp[row, col++] = "その他[％]";


			// 行見出しの作成
			GridPanel gpr = grid.RowHeaders;
			gpr.Columns.Clear();
			gpr.Columns.Add(new C1.WPF.FlexGrid.Column());
			gpr.Columns[0].Width = new System.Windows.GridLength(91d);
			gpr.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;


			// 編集可能チェック
			new C1FlexGridEx(grid)
			{
				IsReadOnlyCell = (rowIndex, colIndex) =>
				{
					// Column indices follow WinterInnerHeatColItem: 0 is 計算, and 1 to 4 are the
					// lighting, occupant, equipment and other rates. For a named room, columns 1–4
					// are read-only while WinterInnerIsCalc is false, and column 0 stays editable.
					// Example: WinterInnerIsCalc false and colIndex 3 gives read-only;
					// WinterInnerIsCalc true and colIndex 3 gives editable.
					var roomdc = grid.Rows[rowIndex].DataItem as RoomDc;
					if (string.IsNullOrEmpty(roomdc.Name)) { return true; }

					//--> 設定基づく読み取り専用を変更（Room）
					if (1 <= colIndex && 4 >= colIndex && false == roomdc.WinterInnerIsCalc)
						return true;
					//<-- 設定基づく読み取り専用を変更（Room）

					return false;
				},

			}.Initialize();


		}
		/// <summary>
		/// グリッドの見出し作成
		/// </summary>
		private void makeHeaderMoist()
		{
			var grid = c1grdMoist;

			GridPanel gp = grid.ColumnHeaders;
			// Both heading rows carry identical captions for the 計算 and exchange-efficiency
			// columns.
			gp.Rows.Add(new Row());
			int row = 0;
			int col = 0;

			// 見出し高さ
			gp.Rows[row].Height = gp.Rows[row].ActualHeight;
			// 見出し付け
			gp[row, col++] = "計算";
			gp[row, col++] = ("顕熱交換効率" + Environment.NewLine + "[％]");

			row = 1; col = 0;
			gp.Rows[row].Height = gp.Rows[row].ActualHeight;
			// 見出し付け
			gp[row, col++] = "計算";
			gp[row, col++] = ("顕熱交換効率" + Environment.NewLine + "[％]");


			// 行見出しの作成
			GridPanel gpr = grid.RowHeaders;
			gpr.Columns.Clear();
			gpr.Columns.Add(new C1.WPF.FlexGrid.Column());
			gpr.Columns[0].Width = new System.Windows.GridLength(91d);
			gpr.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

			// 編集可能チェック
			new C1FlexGridEx(grid)
			{
				IsReadOnlyCell = (rowIndex, colIndex) =>
				{
					// Column 1 is the sensible-heat exchange efficiency, and it needs both flags
					// set. Example: HumidificationIsCalc true and OutdoorAirIsCalc false gives
					// read-only; both true gives editable. Column 0 is editable for any named
					// room.
					var roomdc = grid.Rows[rowIndex].DataItem as RoomDc;
					if (string.IsNullOrEmpty(roomdc.Name)) { return true; }

					//--> 設定基づく読み取り専用を変更（Room）
					if (1 == colIndex && (false == roomdc.HumidificationIsCalc || false == roomdc.OutdoorAirIsCalc))
						return true;
					//<-- 設定基づく読み取り専用を変更（Room）

					return false;
				},

			}.Initialize();


		}
		#endregion
		#endregion
	}

}

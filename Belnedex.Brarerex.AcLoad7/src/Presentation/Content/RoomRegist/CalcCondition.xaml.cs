/*
 * Sets up four FlexGrid tables for a room's calculation conditions. For each table it writes the
 * column heading text, replaces the row-header area with one fixed column and attaches a per-cell
 * read-only rule through C1FlexGridEx. Init builds all of those first, then fits dictionary-backed
 * value converters so that coded values show as text. The private enums' values serve as column
 * indices, so their order has to follow each grid's column order. In every grid, a row whose
 * RoomDc has an empty Name is locked. The blind grid also locks its solar-gain column unless one
 * of the two open/close conditions depends on solar heat gain.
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
	/// CalcCondition.xaml の相互作用ロジック
	/// </summary>
	public partial class CalcCondition : ContentUserControl
	{
		#region 定数
		///<summary>空調負荷計算クラスヘッダー列</summary>
		private enum AirconCalcTypeColItem { 空調負荷区分 }
		///<summary>ブラインド定数ヘッダー列</summary>
		private enum BlindColItem { At9, At9以外, 日射熱取得量 }

		///<summary>冷房負荷定数ヘッダー列</summary>
		private enum MinusTypeColItem { 冷房負荷, 暖房負荷 }
		#endregion

		#region Constructors
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CalcCondition() : this(null)
		{
			// In the designer this loads the XAML and calls Init. Init then returns at its own
			// design-mode check, so only the markup is shown. At run time this constructor does
			// nothing beyond passing a null manager to the base.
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
		public CalcCondition(AppWindowManager appWindowManager = null)
			: base(appWindowManager) { }
		#endregion

		#region 初期化処理
		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void Init()
		{
			// This guard keeps the designer from reaching base.Init and BM.PageData.
			if (DesignerProperties.GetIsInDesignMode(this)) { return; }

			// 初期化
			base.Init();

			makeHeaderAirconCalcType();
			makeHeaderSHLoad();
			makeHeaderBlind();
			makeHeaderLoadValueMinus();

			Dictionary<int, string> dic = null;

			// Each dictionary maps an integer code to display text. dic is reassigned for each
			// group of columns.
			dic = BM.PageData.RoomRegist.Room.GetValueConverterAirconCalcType();
			c1grdAirconCalcType.Columns[(int)AirconCalcTypeColItem.空調負荷区分].ValueConverter = new ColumnValueConverter(dic);

			dic = BM.PageData.RoomRegist.Room.GetValueConverterBlindOpenType();
			// Both blind open/close columns use the same dictionary, and each column gets its own
			// ColumnValueConverter instance.
			c1grdBlind.Columns[(int)BlindColItem.At9].ValueConverter = new ColumnValueConverter(dic);
			c1grdBlind.Columns[(int)BlindColItem.At9以外].ValueConverter = new ColumnValueConverter(dic);

			dic = BM.PageData.RoomRegist.Room.GetValueConverterLoadValueMinusType();
			// The cooling and heating columns share one LoadValueMinus dictionary, the same way
			// the blind columns do.
			c1grdLoadValueMinus.Columns[(int)MinusTypeColItem.冷房負荷].ValueConverter = new ColumnValueConverter(dic);
			c1grdLoadValueMinus.Columns[(int)MinusTypeColItem.暖房負荷].ValueConverter = new ColumnValueConverter(dic);
		}

		#region データーセット
		/// <summary>
		/// データーセットする場合
		/// </summary>
		/// <param name="binder"></param>
		public override void SetDataContext(BindManager binder)
		{
			// Adds nothing to the base binding; it is kept as an override point.
			base.SetDataContext(binder);
		}
		#endregion

		#region ヘッダー作成処理
		/// <summary>
		/// グリッドの見出し作成
		/// </summary>
		private void makeHeaderAirconCalcType()
		{
			var grid = c1grdAirconCalcType;

			// Row 0 already exists in the column-header panel, so this grid keeps a single heading
			// row.
			GridPanel gp = grid.ColumnHeaders;
			int row = 0;
			int col = 0;

			// 見出し高さ
			gp.Rows[row].Height = gp.Rows[row].ActualHeight;
			// 見出し付け
			gp[row, col++] = "空調負荷区分";

			// 行見出しの作成
			GridPanel gpr = grid.RowHeaders;
			// The row-header area is reset to one centred column 91 units wide. All four grids use
			// the same setup.
			gpr.Columns.Clear();
			gpr.Columns.Add(new C1.WPF.FlexGrid.Column());
			gpr.Columns[0].Width = new System.Windows.GridLength(91d);
			gpr.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;


			// 編集可能チェック
			new C1FlexGridEx(grid)
			{
				// The rule is evaluated per cell from the row's RoomDc. An empty or null Name
				// locks the whole row; otherwise every column is editable.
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
		private void makeHeaderSHLoad()
		{
			var grid = c1grdSHLoad;

			GridPanel gp = grid.ColumnHeaders;
			// Adds a second header row. Row 0 repeats the group caption over the three cooling
			// columns and the two heating columns, and row 1 names each coefficient.
			gp.Rows.Add(new Row());
			int row = 0;
			int col = 0;

			// 見出し高さ
			gp.Rows[row].Height = gp.Rows[row].ActualHeight;
			// 見出し付け
			gp[row, col++] = "冷房負荷";
			gp[row, col++] = "冷房負荷";
			gp[row, col++] = "冷房負荷";
			gp[row, col++] = "暖房負荷";
			gp[row, col++] = "暖房負荷";

			row = 1; col = 0;
			// Row 1 gets 1.5 times its height because each of its captions spans two lines.
			gp.Rows[row].Height = (gp.Rows[row].ActualHeight) * 1.5;
			gp[row, col++] = ("ダクト損失" + Environment.NewLine + "係数");
			gp[row, col++] = ("間欠運転" + Environment.NewLine + "係数");
			gp[row, col++] = ("送風機負荷" + Environment.NewLine + "係数");
			gp[row, col++] = ("ダクト損失" + Environment.NewLine + "係数");
			gp[row, col++] = ("間欠運転" + Environment.NewLine + "係数");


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
		private void makeHeaderBlind()
		{
			var grid = c1grdBlind;
			GridPanel gp = grid.ColumnHeaders;
			int row = 0;
			int col = 0;
			// This row is doubled in height because the third caption runs to three lines.
			gp.Rows[row].Height = (gp.Rows[row].ActualHeight) * 2;
			gp[row, col++] = ("9時の" + Environment.NewLine + "開閉条件");
			gp[row, col++] = ("12時、14時、16時の" + Environment.NewLine + "開閉条件");
			gp[row, col++] = ("開いている上限" + Environment.NewLine + "の日射熱取得量" + Environment.NewLine + "[W/m²] (注)");


			// 行見出しの作成
			GridPanel gpr = grid.RowHeaders;
			gpr.Columns.Clear();
			gpr.Columns.Add(new C1.WPF.FlexGrid.Column());
			gpr.Columns[0].Width = new System.Windows.GridLength(91d);
			gpr.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

			// 編集可能チェック
			new C1FlexGridEx(grid)
			{
				// Row header text comes from the item's "Hedder" property, taken as spelled.
				RowHeaderBinding = { "Hedder" },
				IsReadOnlyCell = (rowIndex, colIndex) =>
				{
					var roomdc = grid.Rows[rowIndex].DataItem as RoomDc;
					if (string.IsNullOrEmpty(roomdc.Name)) { return true; }

					// 日射熱取得量は、いずれかの開閉条件が上限開放のみの場合、変更可
					if (colIndex == (int)BlindColItem.日射熱取得量)
					{
						// Example: if BlindAt9OpenCloseType is 日射熱取得量により開閉 and the other condition
						// is anything else, column 2 is editable. If neither condition is that
						// value, it is read-only. Columns 0 and 1 are always editable for a named
						// room.
						if (roomdc.BlindAt9OpenCloseType == BlindOpenType.日射熱取得量により開閉
							|| roomdc.BlindOtherAt9OpenCloseType == BlindOpenType.日射熱取得量により開閉)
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
		private void makeHeaderLoadValueMinus()
		{
			var grid = c1grdLoadValueMinus;

			GridPanel gp = grid.ColumnHeaders;
			int row = 0;
			int col = 0;

			// 見出し高さ
			gp.Rows[row].Height = gp.Rows[row].ActualHeight;
			// 見出し付け
			gp[row, col++] = "冷房負荷";
			gp[row, col++] = "暖房負荷";

			// 行見出しの作成
			GridPanel gpr = grid.RowHeaders;
			gpr.Columns.Clear();
			gpr.Columns.Add(new C1.WPF.FlexGrid.Column());
			gpr.Columns[0].Width = new System.Windows.GridLength(91d);
			gpr.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;


			// 編集可能チェック
			new C1FlexGridEx(grid)
			{
				// Same rule as the air-conditioning grid: only an unnamed room locks the cooling
				// and heating columns.
				IsReadOnlyCell = (rowIndex, colIndex) =>
				{
					var roomdc = (grid.Rows[rowIndex].DataItem as RoomDc);
					if (string.IsNullOrEmpty(roomdc.Name)) { return true; }

					return false;
				},

			}.Initialize();


		}
		#endregion
		#endregion


	}

}

/*
 * Backs an editable grid of lighting power consumption per room, with design illuminance,
 * fluorescent and LED wattage per m² and a remarks column. Init builds the header and read-only
 * rules, then hooks row-add, load, the user-data save button and a RowDelete command that checks
 * room registrations before removing rows. OnHistoryRestoring stores the grid selection in
 * lstSelection, and SetDataContext puts it back once and clears it. The save button copies
 * user-added rows into the user data and persists them.
 */
using C1.WPF.FlexGrid;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData
{
	/// <summary>
	/// LightingPowerConsumption.xaml の相互作用ロジック
	/// </summary>
	public partial class LightingPowerConsumption : ContentUserControl
	{
		#region フィールド
		/// <summary>
		/// The logger is named after the declaring type, found by reflection.
		/// </summary>
		private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
		/// <summary>選択範囲</summary>
		private CellRange? lstSelection;
		/// <summary>
		/// These values serve as column indexes for the header captions and the row delete check,
		/// which treats 備考 as the rightmost column.
		/// </summary>
		private enum colItem
		{
			室名,
			設計照度,
			蛍光灯下面開放形消費電力,
			蛍光灯ルーバー有消費電力,
			蛍光灯アクリルカバー有消費電力,
			LED下面開放形消費電力,
			LEDルーバー有消費電力,
			備考
		}
		#endregion
		#region プロパティ
		#endregion
		#region コンストラクタ
		/// <summary>デザイン時のデフォルトコンストラクタ</summary>
		public LightingPowerConsumption() : this(null)
		{
			// Outside design mode this constructor does nothing beyond the base constructor.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				InitializeComponent();
				Init();
			}
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="LightingPowerConsumption"/> class.
		/// </summary>
		/// <param name="appWindowManager">The application window manager.</param>
		public LightingPowerConsumption(AppWindowManager appWindowManager = null) : base(appWindowManager)
		{
		}
		#endregion
		#region メソッド

		#region イベントハンドラ

		/// <summary>
		/// 初期化処理 UI 操作のイベントバインドも行う
		/// </summary>
		public override void Init()
		{
			// 基本クラスの Init() をコールする
			base.Init();

			// The grid is configured before any event handlers are attached.
			initGrid();

			// Removing the handler before adding it keeps a repeated Init from attaching
			// LightingPowerConsumption_Loaded twice.
			this.Loaded -= LightingPowerConsumption_Loaded;
			this.Loaded += LightingPowerConsumption_Loaded;

			// 行追加イベント
			c1grdLightingPowerConsumption.Rows.CollectionChanged += c1grdLightingPowerConsumption_Rows_CollectionChanged;

			// ユーザーデータ登録イベント
			this.btnSaveUserData.Click += btnSaveUserData_Click;
			
			// グリッド固有コマンド定義
			var cmd = new List<CommandBinding>();
			// The CanExecute handler enables RowDelete only for suitable selections, and the
			// Executed handler runs the deletion.
			cmd.Add(new CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
			PresentationUtility.SetCommand(c1grdLightingPowerConsumption, cmd);
		}


		/// <summary>グリッド初期化</summary>
		private void initGrid()
		{
			var grid = c1grdLightingPowerConsumption;
			// 選択グリッドの列を固定します。
			 grid.Columns.Frozen = 1;

			// 1行目ヘッダー
			var rows = grid.ColumnHeaders;
			// Existing header rows are cleared so exactly one header row remains, sized from
			// grid.MaxRowHeight.
			rows.Rows.Clear();
			rows.Rows.DefaultSize = grid.MaxRowHeight;
			rows.Rows.Add(new C1.WPF.FlexGrid.Row());

			// The header row is made three times its height so the captions, split with
			// Environment.NewLine, have room.
			rows.Rows[0].Height = rows.Rows[0].ActualHeight * 3;

			rows[0, (int)colItem.室名] = "室名";
			rows[0, (int)colItem.設計照度] = "設計照度" + Environment.NewLine + "[lx]";
			rows[0, (int)colItem.蛍光灯下面開放形消費電力] = "蛍光灯" + Environment.NewLine + "下面開放形" + Environment.NewLine +
				"消費電力" + Environment.NewLine + "[W/m²]";
			rows[0, (int)colItem.蛍光灯ルーバー有消費電力] = "蛍光灯" + Environment.NewLine + "ルーバー有" + Environment.NewLine +
				"消費電力" + Environment.NewLine + "[W/m²]";
			rows[0, (int)colItem.蛍光灯アクリルカバー有消費電力] = "蛍光灯" + Environment.NewLine + "アクリルカバー有" + Environment.NewLine +
				"消費電力" + Environment.NewLine + "[W/m²]";
			rows[0, (int)colItem.LED下面開放形消費電力] = "LED" + Environment.NewLine + "下面開放形" + Environment.NewLine +
				"消費電力" + Environment.NewLine + "[W/m²]";
			rows[0, (int)colItem.LEDルーバー有消費電力] = "LED" + Environment.NewLine + "ルーバー有" + Environment.NewLine +
				"消費電力" + Environment.NewLine + "[W/m²]";
			rows[0, (int)colItem.備考] = "備考";
			
			// 行番号
			new C1FlexGridEx(grid)
			{
				// Row numbers are shown, and key column 0 is tied to the Name property.
				IsDispRowNumber = true,
				KeyCols = { { 0, "Name" } },

				// 読み取り専用行
				IsReadOnlyRow = (row, col) =>
				{
					// A row is read-only only when its item is a LightingPowerConsumptionDc
					// flagged IsReadOnly; any other item type gives false.
					var data = grid.Rows[row].DataItem as LightingPowerConsumptionDc;
					return (data != null && data.IsReadOnly) ? true : false;
				},

				// 読み取り専用セル
				IsReadOnlyCell = (row, col) =>
				{
					var data = grid.Rows[row].DataItem as LightingPowerConsumptionDc;
					// A row whose Name is null or empty has all its cells read-only; the ?? ""
					// makes null and empty count the same.
					if ((data.Name ?? "") == "")
					{
						return true;
					}
					return false;
				},
			}.Initialize();
		}


		/// <summary>初期化終了時の処理</summary>
		/// <param name="binder">バインドマネージャ</param>
		public override void SetDataContext(BindManager binder)
		{
			base.SetDataContext(binder);

			// Reapplies the selection saved by OnHistoryRestoring after the base class has rebound
			// the data.
			if (this.lstSelection.HasValue)
			{
				c1grdLightingPowerConsumption.Selection = this.lstSelection.Value;
				this.lstSelection = null;
			}
		}


		/// <summary>行削除コマンドの実行可否</summary>
		private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;

			var grid = c1grdLightingPowerConsumption;
			var sel = grid.Selection;
			// With no selection, shown by a negative Row, or a read-only grid, the command stays
			// disabled.
			if (grid.IsReadOnly || sel.Row < 0)
			{
				return;
			}

			// Only the first and last selected rows are checked here; read-only rows between them
			// are skipped later during deletion.
			if (grid.Rows[sel.TopRow].IsReadOnly || grid.Rows[sel.BottomRow].IsReadOnly)
			{
				return;
			}
			// 選択範囲を列ヘッダーから選択しないと、削除できないようにする。
			if (sel.LeftColumn != 0 || sel.RightColumn != (int)colItem.備考)
			{
				return;
			}

			e.CanExecute = true;
		}


		/// <summary>行削除コマンド</summary>
		private void rowDeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
			var grid = c1grdLightingPowerConsumption;
			var sel = grid.Selection;
			// An empty grid leaves nothing to delete.
			if (grid.Rows.Count <= 0)
			{
				return;
			}

			// 室で使用しているなら削除できない
			for (int row = sel.TopRow; row <= sel.BottomRow; row++)
			{
				// One row whose nonzero ID matches any room's LightingLoadRoomID blocks the whole
				// deletion before the user is asked; rows with ID 0 skip this check.
				var data = grid.Rows[row].DataItem as LightingPowerConsumptionDc;
				if (data.ID != 0)
				{
					if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.LightingLoadRoomID == data.ID))
					{
						MessageBox.Show("室登録で使用していますので、削除できません。",
							Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
						return;
					}
				}
			}

			// ユーザーへの問い合わせ
			if (MessageBox.Show("選択した行を削除します。",
				Constant.AppTitle, MessageBoxButton.YesNo,
				MessageBoxImage.Warning) == MessageBoxResult.No)
			{
				return;
			}

			// 読み取り専用行は削除しない
			for (int row = sel.BottomRow; row >= sel.TopRow; row--)
			{
				// The same index is removed from ItemsSource and from Rows, so the two must be in
				// the same order.
				if (!grid.Rows[row].IsReadOnly)
				{
					((System.Collections.IList)grid.ItemsSource).RemoveAt(row);
					grid.Rows.RemoveAt(row);

					// Each removed row is replaced by a new ItemType instance appended at the end,
					// so the row count stays the same.
					var newLine = Activator.CreateInstance(grid.ItemType);
					((System.Collections.IList)grid.ItemsSource).Add(newLine);
					grid.Rows.Add(new BoundRow(newLine));
				}
			}
			// Marks the page data as changed after deletion.
			WM.IsViewPageDataContextChanged = true;
			e.Handled = true;
			logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
		}

		private void LightingPowerConsumption_Loaded(object sender, RoutedEventArgs e)
		{
			// Gives the grid keyboard focus once the control has loaded.
			c1grdLightingPowerConsumption.Focus();
		}

		/// <summary>
		/// 歴史が戻る処理(リストア)（復元時のイベント）
		/// </summary>
		/// <param name="sender">イベント元</param>
		/// <param name="e">ウィンドウマネージャイベント</param>
		public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
		{
			logger.LogInformation(LogUtility.GetStartLog(""));
			// After the base call, any open cell edit is committed and the current selection is
			// kept in lstSelection for SetDataContext.
			base.OnHistoryRestoring(sender, e);

			// グリッドの編集を終了する
			this.c1grdLightingPowerConsumption.FinishEditing(true);

			// 選択範囲を保存
			this.lstSelection = this.c1grdLightingPowerConsumption.Selection;

			logger.LogInformation(LogUtility.GetEndLog(""));
		}

		/// <summary>
		/// 行追加イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void c1grdLightingPowerConsumption_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only Add actions are handled, and only the first new item is examined.
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				// 追加された行のデータを取得する
				var data = ((C1.WPF.FlexGrid.BoundRow)e.NewItems[0]).DataItem as LightingPowerConsumptionDc;
				if (data == null) { return; }
				// A row added with a nonzero ID gets a fresh ID from NewID and becomes editable; a
				// row with ID 0 keeps that ID.
				if (data.ID != 0)
				{
					// 新規IDの払い出し
					data.ID = LightingPowerConsumptionDc.NewID();
					data.IsReadOnly = false;
				}
			}
		}

		private void btnSaveUserData_Click(object sender, RoutedEventArgs e)
		{
			logger.LogInformation(LogUtility.GetStartLog(""));
			// Without an IndoorData data context nothing is saved.
			var indoor = this.DataContext as Content.IndoorData.IndoorData;
			if (indoor == null)
			{
				logger.LogInformation(LogUtility.GetEndLog(""));
				return;
			}

			// ユーザーへの問い合わせ
			if (MessageBox.Show("追加した行をユーザーデータに登録します。" + Environment.NewLine + "新規物件で使用可能になります。",
				Constant.AppTitle, MessageBoxButton.YesNo,
				MessageBoxImage.Warning) == MessageBoxResult.No)
			{
				logger.LogInformation(LogUtility.GetEndLog(""));
				return;
			}

			// The whole user-data list is replaced, so it ends up holding only rows that are not
			// read-only and have a nonzero ID, each copied into the entity type by CopyInstance.
			BM.UserData.LightingPowerConsumptions = new List<Model.Entity.LightingPowerConsumption>();
			foreach (var c in indoor.LightingPowerConsumptionItemsSource.Where(x => x.IsReadOnly != true && x.ID != 0))
			{
				BM.UserData.LightingPowerConsumptions.Add(ReflectionUtility.CopyInstance<Model.Entity.LightingPowerConsumption>(c));
			}

			// Persists the rebuilt user data before the completion message is shown.
			BM.SaveUserData();
			MessageBox.Show("登録が完了しました。",
					Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
			logger.LogInformation(LogUtility.GetEndLog(""));
		}

		#endregion

		#endregion
	}
}

/*
 * Backs an editable grid of unconditioned adjacent rooms, with summer and winter inside–outside
 * temperature-difference formulas, reference differences and remarks. Init builds a two-row header
 * and read-only rules, then hooks row-add, load, the user-data save button and a RowDelete command
 * that checks room structure entries before removing rows. OnHistoryRestoring commits edits and
 * stores the selection in lstSelection, which SetDataContext restores once and clears. The save
 * button copies user-added rows into the user data and persists them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.Common.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData
{
	/// <summary>
	/// NonAirconNextRoomTemp.xaml の相互作用ロジック
	/// </summary>
	public partial class NonAirconNextRoomTemp : ContentUserControl
	{
		#region フィールド
		/// <summary>
		/// The logger is named after the declaring type, found by reflection.
		/// </summary>
		private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
		/// <summary>選択範囲</summary>
		private CellRange? lstSelection;
		/// <summary>
		/// These values serve as column indexes for both header rows, and 備考 is the rightmost
		/// column required by the row delete check.
		/// </summary>
		private enum colItem
		{
			非空調室名,
			夏期_内外温度差式,
			夏期_参考内外温度差,
			冬期_内外温度差式,
			冬期_参考内外温度差,
			備考,
		}
		#endregion
		#region プロパティ
		#endregion
		#region コンストラクタ
		/// <summary>デザイン時のデフォルトコンストラクタ</summary>
		public NonAirconNextRoomTemp() : this(null)
		{
			// Outside design mode this constructor does nothing beyond the base constructor.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				InitializeComponent();
				Init();
			}
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="NonAirconNextRoomTemp"/> class.
		/// </summary>
		/// <param name="appWindowManager">The application window manager.</param>
		public NonAirconNextRoomTemp(AppWindowManager appWindowManager = null) : base(appWindowManager)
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

			// The grid is configured before event handlers and commands are attached.
			initGrid();

			// Removing before adding keeps a repeated Init from attaching the Loaded handler
			// twice.
			this.Loaded -= NonAirconNextRoomTemp_Loaded;
			this.Loaded += NonAirconNextRoomTemp_Loaded;

			// 行追加イベント
			c1grdNonAirconNextRoomTemp.Rows.CollectionChanged += c1grdNonAirconNextRoomTemp_Rows_CollectionChanged;

			// ユーザーデータ登録イベント
			this.btnSaveUserData.Click += btnSaveUserData_Click;
			
			// グリッド固有コマンド定義
			var cmd = new List<CommandBinding>();
			// The CanExecute handler enables RowDelete only for full-width selections of editable
			// rows.
			cmd.Add(new CommandBinding(BrarerexCommand.RowDelete, rowDeleteCommandExecuted, rowDeleteCommandCanExecute));
			PresentationUtility.SetCommand(c1grdNonAirconNextRoomTemp, cmd);
		}

		/// <summary>グリッド初期化</summary>
		private void initGrid()
		{
			var grid = c1grdNonAirconNextRoomTemp;
			// 選択グリッドの列を固定します。
			 grid.Columns.Frozen = 1;

			// 1,2行目ヘッダー
			var rows = grid.ColumnHeaders;
			// Existing header rows are cleared so exactly two header rows are built, sized from
			// grid.MaxRowHeight.
			rows.Rows.Clear();
			rows.Rows.DefaultSize = grid.MaxRowHeight;

			// 非空調室名
			rows.Rows.Add(new C1.WPF.FlexGrid.Row());
			rows.Rows[0].Height = rows.Rows[0].ActualHeight;
			// The top header row holds season group captions, with 夏期 and 冬期 each repeated over
			// two adjacent columns; the room name and remarks captions repeat in both rows.
			rows[0, (int)colItem.非空調室名] = "非空調室名";
			rows[0, (int)colItem.夏期_内外温度差式] = "夏期";
			rows[0, (int)colItem.夏期_参考内外温度差] = "夏期";
			rows[0, (int)colItem.冬期_内外温度差式] = "冬期";
			rows[0, (int)colItem.冬期_参考内外温度差] = "冬期";
			rows[0, (int)colItem.備考] = "備考";
						
			rows.Rows.Add(new C1.WPF.FlexGrid.Row());
			// The second header row is three times taller to fit the line-broken reference
			// captions.
			rows.Rows[1].Height = rows.Rows[1].ActualHeight * 3;
			rows[1, (int)colItem.非空調室名] = "非空調室名";
			rows[1, (int)colItem.夏期_内外温度差式] = "内外温度差式";
			// The caption is built for to=35 and ti=26; the winter column below uses to=2 and
			// ti=22.
			rows[1, (int)colItem.夏期_参考内外温度差] = getTempTitle(35, 26); ;
			rows[1, (int)colItem.冬期_内外温度差式] = "内外温度差式";
			rows[1, (int)colItem.冬期_参考内外温度差] = getTempTitle(2, 22); ;
			rows[1, (int)colItem.備考] = "備考";
			
			// 行番号
			new C1FlexGridEx(grid)
			{
				// Row numbers are shown, and key column 0 is tied to the Name property.
				IsDispRowNumber = true,
				KeyCols = { { 0, "Name" } },

				// 読み取り専用行
				IsReadOnlyRow = (row, col) =>
				{
					// A row is read-only only when its item is a NonAirconRoomDc flagged
					// IsReadOnly.
					var data = grid.Rows[row].DataItem as NonAirconRoomDc;
					return (data != null && data.IsReadOnly) ? true : false;
				},

				// 読み取り専用セル
				IsReadOnlyCell = (row, col) =>
				{
					var data = grid.Rows[row].DataItem as NonAirconRoomDc;
					// A row whose Name is null or empty has all its cells read-only.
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

			// Reapplies the selection saved by OnHistoryRestoring, then clears it.
			if (this.lstSelection.HasValue)
			{
				this.c1grdNonAirconNextRoomTemp.Selection = this.lstSelection.Value;
				this.lstSelection = null;
			}
		}


		/// <summary>行削除コマンドの実行可否</summary>
		private void rowDeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;

			var grid = c1grdNonAirconNextRoomTemp;
			var sel = grid.Selection;
			// No selection or a read-only grid keeps the command disabled.
			if (grid.IsReadOnly || sel.Row < 0)
			{
				return;
			}

			// Only the first and last selected rows are tested; read-only rows between them are
			// skipped during deletion.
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
			var grid = c1grdNonAirconNextRoomTemp;
			var sel = grid.Selection;
			if (grid.Rows.Count <= 0)
			{
				return;
			}

			// 室で使用しているなら削除できない
			for (int row = sel.TopRow; row <= sel.BottomRow; row++)
			{
				// Deletion is refused if any room has a structure entry whose NonAirconNextRoomID
				// equals a selected row's nonzero ID.
				var data = grid.Rows[row].DataItem as NonAirconRoomDc;
				if (data.ID != 0)
				{
					if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => 
					{
                        return x.StructureItemsSource.Exists(y => y.NonAirconNextRoomID == data.ID);
                    }))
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
				if (!grid.Rows[row].IsReadOnly)
				{
					((System.Collections.IList)grid.ItemsSource).RemoveAt(row);
					grid.Rows.RemoveAt(row);

					var newLine = Activator.CreateInstance(grid.ItemType);
					((System.Collections.IList)grid.ItemsSource).Add(newLine);
					grid.Rows.Add(new BoundRow(newLine));
				}
			}
			// Marks the page data as changed.
			WM.IsViewPageDataContextChanged = true;
			e.Handled = true;
			logger.LogInformation(ReflectionUtility.GetCurrentMethodName());
		}

		private void NonAirconNextRoomTemp_Loaded(object sender, RoutedEventArgs e)
		{
			// Focuses the grid once loaded.
			c1grdNonAirconNextRoomTemp.Focus();
		}

		/// <summary>
		/// 歴史が戻る処理(リストア)（復元時のイベント）
		/// </summary>
		/// <param name="sender">イベント元</param>
		/// <param name="e">ウィンドウマネージャイベント</param>
		public override void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
		{
			logger.LogInformation(LogUtility.GetStartLog(""));
			// After the base call, any open edit is committed before the selection is saved for
			// SetDataContext.
			base.OnHistoryRestoring(sender, e);

			// グリッドの編集を終了する
			this.c1grdNonAirconNextRoomTemp.FinishEditing(true);

			// 選択範囲を保存
			this.lstSelection = this.c1grdNonAirconNextRoomTemp.Selection;
			logger.LogInformation(LogUtility.GetEndLog(""));
		}

		/// <summary>
		/// 行追加イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void c1grdNonAirconNextRoomTemp_Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only Add actions are handled, and only the first new item is examined.
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				// 追加された行のデータを取得する
				var data = ((C1.WPF.FlexGrid.BoundRow)e.NewItems[0]).DataItem as NonAirconRoomDc;
				if (data == null) { return; }
				// A row added with a nonzero ID gets a new ID from NewID and becomes editable; a
				// row with ID 0 is left as is.
				if (data.ID != 0)
				{
					// 新規IDの払い出し
					data.ID = NonAirconRoomDc.NewID();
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

			// The whole user-data list is replaced with copies of rows that are not read-only and
			// have a nonzero ID.
			BM.UserData.NonAirconNextRoomTemps = new List<NonAirconNextRoomTemperature>();
			foreach (var c in indoor.NonAirconRoomItemsSource.Where(x => x.IsReadOnly != true && x.ID != 0))
			{
				BM.UserData.NonAirconNextRoomTemps.Add(ReflectionUtility.CopyInstance<NonAirconNextRoomTemperature>(c));
			}

			// Persists the rebuilt user data.
			BM.SaveUserData();
			MessageBox.Show("登録が完了しました。",
					Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
			logger.LogInformation(LogUtility.GetEndLog(""));
		}

		/// <summary>
		/// 参考内外温度差の見出しを作成する
		/// </summary>
		private string getTempTitle(int to, int ti)
		{
			// Builds a three-line caption; for example getTempTitle(2, 22) ends with the line
			// "(to=2、ti=22の時)".
			return string.Format("参考内外温度差" + Environment.NewLine + "Δt [℃]" + Environment.NewLine +
					"(to={0}、ti={1}の時)", to.ToString(), ti.ToString());
		}

		#endregion

		#endregion
	}
}

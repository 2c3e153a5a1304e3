/*
 * Sets up the room grid's two-line column headers, its per-cell read-only rules, and its edit and
 * key handlers. The bulk height change only runs in EDIT status. When an edit begins on the floor
 * height or ceiling height column, the cell value is saved. When the edit ends with a different,
 * non-blank value, the bulk height change for that room's walls may be offered. Pressing Enter on
 * the last column is turned into simulated navigation keys. Tab changes in EDIT status are logged.
 */
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using AlriDex.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
	/// <summary>
	/// RoomInfo.xaml の相互作用ロジック
	/// </summary>
	public partial class RoomInfo : ContentUserControl
	{
		/// <summary>
		/// These values are grid column indexes. Their order must match the header order in
		/// makeHeader, because the handlers and the read-only rule compare column numbers against
		/// them.
		/// </summary>
		public enum ColItem { 階 = 0, 室番号 = 1 , 室名 = 2, 床面積式 = 3, 床面積 = 4, 階高 = 5, 天井高 = 6, 室容積 = 7, 室数 = 8 };

		/// <summary>
		/// Holds the cell value captured when a floor height or ceiling height edit begins, so that
		/// CellEditEnded can skip unchanged values. It is never cleared, so it keeps the last value
		/// captured.
		/// </summary>
		object _oldValue;

		#region Constructors
		private ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
		/// <summary>
		/// Outside design mode nothing is initialized here, so Init must run before the grid
		/// headers and handlers are in place.
		/// </summary>
		public RoomInfo():this(null)
		{
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
			{
				InitializeComponent();
				this.Init();
			}
		}

		public RoomInfo(AppWindowManager appWindowManager = null) : base(appWindowManager)
		{

		}
		#endregion
		#region Methods
		public override void Init()
		{
			base.Init();
			makeHeader();

			// アイテム登録時の処理
			c1grdRoomInfo.PreviewKeyDown -= C1grdRoomInfo_PreviewKeyDown;
			c1grdRoomInfo.PreviewKeyDown += C1grdRoomInfo_PreviewKeyDown;
			// Each handler is removed before it is added, so calling Init again still leaves a
			// single subscription per event.
			c1grdRoomInfo.BeginningEdit -= C1grdRoomInfo_BeginningEdit;
			c1grdRoomInfo.BeginningEdit += C1grdRoomInfo_BeginningEdit;
			c1grdRoomInfo.CellEditEnded -= c1grdRoomInfo_CellEditEnded;
			c1grdRoomInfo.CellEditEnded += c1grdRoomInfo_CellEditEnded;
		}



		private void C1grdRoomInfo_BeginningEdit(object sender, CellEditEventArgs e)
		{
			var grid = (sender as C1FlexGrid);
			if (grid is null)
			{
				return;
			}

			// 室でないならスルー
			if (!(grid.Rows[e.Row].DataItem is RoomDc row))
			{
				return;
			}

			if (WM.Status != AlriDex.WPF.WindowStatus.EDIT)
			{
				return;
			}

			// Only these two columns can trigger a bulk change, so only their starting values are
			// saved.
			if (e.Column == (int)ColItem.階高 || e.Column == (int)ColItem.天井高)
			{

				_oldValue = grid[e.Row, e.Column];
			}
		}

		private void c1grdRoomInfo_CellEditEnded(object sender, CellEditEventArgs e)
		{
			var grid = (sender as C1FlexGrid);
			if (grid is null)
			{
				return;
			}

			// 室でないならスルー
			if (!(grid.Rows[e.Row].DataItem is RoomDc row))
			{
				return;
			}

			if (WM.Status != AlriDex.WPF.WindowStatus.EDIT)
			{
				return;
			}

			// プルダウンから参照するときCellにtypeがnullが入ることがあるので
			if (grid[e.Row, e.Column] == null)
			{
				return;
			}

			// テキストボックスに何も入力されていないならスルー
			if (grid[e.Row, e.Column] is string s && String.IsNullOrWhiteSpace(s))
			{
				return;
			}

			// 変化が無いならスルー
			if (Object.Equals(_oldValue, grid[e.Row, e.Column]))
			{
				return;
			}

			// Each column passes a one-room list. What actually changes is decided by the dialog
			// that the check method shows.
			if (e.Column == (int)ColItem.階高)
			{
				var rooms = new List<RoomDc>() { row };
				CheckAndChangeFloorHeights(rooms);
			}

			if (e.Column == (int)ColItem.天井高)
			{
				var rooms = new List<RoomDc>() { row };
				CheckAndChangeCeilingHeights(rooms);
			}

		}

		private void C1grdRoomInfo_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			var grid = (sender as C1FlexGrid);
			if (grid is null)
			{
				return;
			}

			// 現在いるカラムが最終列ではないならスルー 
			if (grid.Selection.Column != grid.Columns.Count - 1)
			{
				return;
			}

			// エンターキーのみ
			if (Keyboard.Modifiers == ModifierKeys.None && e.Key == Key.Return)
			{
				// On the last column, this replaces the grid's own Enter handling with the keys
				// Tab, Tab and Home. Setting Handled keeps the grid from also acting on the Enter.
				PresentationUtility.SendKey(Key.Tab);
				PresentationUtility.SendKey(Key.Tab);
				PresentationUtility.SendKey(Key.Home);
				e.Handled = true;
				return;
			}
		}



		public override void SetDataContext(BindManager binder)
		{
			base.SetDataContext(binder);
		}

		private void makeHeader()
		{
			var columnHeadersPanel = c1grdRoomInfo.ColumnHeaders;

			var cy = 0;
			var cx = 0;
			// The row is doubled in height to fit the two-line headers, which put the unit below
			// the name.
			columnHeadersPanel.Rows[cy].Height = columnHeadersPanel.Rows[cy].ActualHeight * 2;
			// cx moves one column per assignment, so this order must match ColItem.
			columnHeadersPanel[cy, cx++] = $"階";
			columnHeadersPanel[cy, cx++] = $"室番号";
			columnHeadersPanel[cy, cx++] = $"室名";
			columnHeadersPanel[cy, cx++] = $"床面積式{Environment.NewLine}[m²]";
			columnHeadersPanel[cy, cx++] = $"床面積{Environment.NewLine}[m²]";
			columnHeadersPanel[cy, cx++] = $"階高{Environment.NewLine}[m]";
			columnHeadersPanel[cy, cx++] = $"天井高{Environment.NewLine}[m]";
			columnHeadersPanel[cy, cx++] = $"室容積{Environment.NewLine}[m³]";
			columnHeadersPanel[cy, cx++] = $"室数";

			var c1flex = new C1FlexGridEx(c1grdRoomInfo);
			var grid = c1grdRoomInfo;
			// Rows not bound to a RoomDc are read-only. A room with a blank name allows only the
			// floor, room number and room name columns; for example, column 5 returns true until a
			// name is entered. For named rooms, the floor area column is always read-only and the
			// two height columns follow the input lock.
			c1flex.IsReadOnlyCell = (row, col) =>
			{
				var room = grid.Rows[row].DataItem as RoomDc;
				if (room is null)
				{
					return true;
				}

				if (string.IsNullOrWhiteSpace(room.Name))
				{
					if (col >= (int)ColItem.階 && col <= (int)ColItem.室名)
					{
						return false;
					}
					return true;
				}

				if (col == (int)ColItem.床面積)
				{
					return true;
				}

				if (col == (int)ColItem.階高 || col == (int)ColItem.天井高)
				{
					return Belnedex.Brarerex.AcLoad7.Common.DataManagementSys.IsInputLock;
				}

				return false;
			};


			c1flex.Initialize();

		}

		/// <summary>
		/// Only rooms with at least one 外壁 structure qualify. The modal dialog then decides, and
		/// heights change only when it is confirmed, using the rooms and the skip-empty choice
		/// returned by the dialog.
		/// </summary>
		private void CheckAndChangeFloorHeights(List<RoomDc> rooms)
		{
			// 一括変更機能がOFFならスルー
			if (!BM.Settings.SettingInfo.IsBulkChangeStructure)
			{
				return;
			}

			var ids = new List<int>();
			foreach (var room in rooms)
			{
				if (room.StructureItemsSource.Any(x => x.StructureType == ComponentTypes.外壁))
				{
					ids.Add(room.ID);
				}
			}

			// 対象が無いならスルー
			if (ids.Any() == false)
			{
				return;
			}

			var win = new CheckBulkChangeWindow(
				Belnedex.Brarerex.AcLoad7.Model.HeightChangeType.階高,
				ids) {
				Owner = WM.MainWindow
			};

			win.ShowDialog();

			if (win.IsConfirmed)
			{
				BM.PageData.RoomRegist.Room.ChangeFloorHeights
					(win.SkipIfHeightIsEmpty
					, win.Rooms);
			}
		}

		/// <summary>
		/// This follows the same flow as the floor height check, but a room qualifies through a 内壁
		/// or 地中壁 structure.
		/// </summary>
		private void CheckAndChangeCeilingHeights(List<RoomDc> rooms)
		{
			// 一括変更機能がOFFならスルー
			if (!BM.Settings.SettingInfo.IsBulkChangeStructure)
			{
				return;
			}

			var ids = new List<int>();
			foreach (var room in rooms)
			{
				if (room.StructureItemsSource.Any(x => x.StructureType == ComponentTypes.内壁 || x.StructureType == ComponentTypes.地中壁))
				{
					ids.Add(room.ID);
				}
			}

			// 対象が無いならスルー
			if (ids.Any() == false)
			{
				return;
			}

			var win = new CheckBulkChangeWindow(
				Belnedex.Brarerex.AcLoad7.Model.HeightChangeType.天井高,
				ids) {
				Owner = WM.MainWindow
			};

			win.ShowDialog();

			if (win.IsConfirmed)
			{
				BM.PageData.RoomRegist.Room.ChangeCeilingHeights
					(win.SkipIfHeightIsEmpty
					, win.Rooms);
			}
		}

		private void tabRoom_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// 登録モードでログをとった記憶（主目的はタスクスタートで出るタブ指定のチェックエラーを除くためログからは省く）
			if (WM.Status != AlriDex.WPF.WindowStatus.EDIT)
			{
				return;
			}
			foreach (var addItem in e.AddedItems)
			{
				// SelectionChanged is a routed event, so selections bubbling up from nested
				// controls also arrive here. Only added TabItem entries are logged.
				if (addItem is TabItem item)
				{
					var tabName = item.Header.ToString();
					logger.LogInformation(LogUtility.GetSelectionTabLog(tabName));
				}
			}
		}

		#endregion


	}
}

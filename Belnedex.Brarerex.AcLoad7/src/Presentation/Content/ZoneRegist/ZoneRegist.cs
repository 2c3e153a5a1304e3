/*
 * Keeps the zone tree of the zone registration page and moves it to and from room-page records and
 * stored zone entities. The static helpers in ZoneRegist reach the tree through
 * BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource, treat element 0 as the top zone,
 * and walk Children recursively. ZoneTreeItemDc nodes draw IDs from the shared static MaxID, and
 * their Name setter reads the static DoCheck flag. CopyRoomRegist and CopyDocData turn DoCheck off
 * while they build and turn it back on at their end. DispatchObservableCollection raises its
 * change events on a handler's own dispatcher when that is not the current thread.
 */
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist
{
	/// <summary>
	/// 系統名DC
	/// </summary>
	public class ZoneRegist
	{
		[DataMember]
		public ZoneTreeDc ZoneTree { get; set; } = new ZoneTreeDc();

		/// <summary>
		/// Resets the shared ID counter, so NewID starts again from 1 unless IDs assigned later
		/// raise MaxID.
		/// </summary>
		public ZoneRegist() {
			ZoneTreeItemDc.ClearID();
		}

		/// <summary>
		/// 一意の名前と取得
		/// </summary>
		public static string GetUniqueName() {
			// Starts from the first numbered name and replaces it with name.TextCountUp() until no
			// zone anywhere in the tree has it. IsNameExists gets message false, so no warning box
			// appears while names are being tried.
			var name = "系統 1";
			while (IsNameExists(name, false)) {
				//重複していたらリネーム
				name = name.TextCountUp();
			}
			return name;
		}

		/// <summary>
		/// 名前が存在するかチェック
		/// </summary>
		public static bool IsNameExists(string name, bool message = true) {
			var isExists = false;
			// A blank or null name counts as not existing, and so does a missing tree. The warning
			// box appears only when the name is found and message is true.
			if (string.IsNullOrWhiteSpace(name) == false) {
				var binder = BindManager.Get("");
				var zones = binder.PageData.ZoneRegist?.ZoneTree?.ZtItemSource;
				if (zones == null) {
					return isExists;
				}
				isExists = isExistName(zones, name);
				if (message && isExists) {
					MessageBox.Show(
						string.Format("系統名 '{0}' は既に存在します。", name),
						Constant.AppTitle,
						MessageBoxButton.OK,
						MessageBoxImage.Warning
					);
				}
			}
			return isExists;
		}
		/// <summary>
		/// 名前存在チェック本体
		/// </summary>
		private static bool isExistName(DispatchObservableCollection<ZoneTreeItemDc> parent, string name) {
			// Checks the given level first and then descends child by child, depth-first. A null
			// Children collection ends that branch with false.
			if (parent == null) {
				return false;
			}
			//存在するか直下をチェック
			if (parent.Where(x => x.Name == name).Count() > 0) {
				return true;
			}
			//下層を再帰的にチェック
			foreach (var q in parent) {
				var existName = isExistName(q.Children, name);
				if (existName) {
					return existName;
				}
			}
			return false;
		}

		/// <summary>
		/// 選択したZoneを持っているZoneを取得
		/// </summary>
		/// <param name="parent">親Zone</param>
		/// <param name="child">子孫Zone</param>
		/// <returns>親Zone</returns>
		public static ZoneTreeItemDc GetParentZone(ZoneTreeItemDc parent, ZoneTreeItemDc child) {
			// Depth-first search below parent for the node whose Children directly holds child,
			// matched by Equals. For top→A→B, GetParentZone(top, B) returns A. The result is null
			// when child is parent itself or is not below it.
			if (parent == null || child == null) {
				return null;
			}

			foreach (var p in parent.Children) {
				//子が見つかっていたら親を返す
				if (p.Equals(child)) {
					return parent;
				}
				//なかったら再帰的に調査
				if (p.Children != null && p.Children.Count > 0) {
					var pResult = GetParentZone(p, child);
					//結果が見つかっていたら返してやめる
					if (pResult != null) {
						return pResult;
					}
				}
			}
			//返すものがないときはnullを返す
			return null;
		}

		/// <summary>
		/// 階層を取得
		/// </summary>
		public static int GetZoneLevel(ZoneTreeItemDc zone) {
			// Counts the zone plus each ancestor found by calling GetParentZone from the top zone
			// again and again. For top→A→B, B gives 3 and top gives 1. A zone outside the top
			// zone's subtree gives 1.
			var level = 0;
			var topZone = BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource[0];
			if (zone == null || topZone == null) {
				return level;
			}

			while (zone != null) {
				level++;
				zone = GetParentZone(topZone, zone);
			}
			return level;
		}


		/// <summary>
		/// 指定したゾーンの次のゾーンを取得
		/// </summary>
		public static ZoneTreeItemDc GetMoveZone(ZoneTreeItemDc curZone, ZoneTreeItemDc parentZone) {
			//リストを取得
			List<ZoneTreeItemDc> zoneList = GetZoneList(parentZone, curZone);
			// zoneList is parentZone's subtree in preorder with curZone's own descendants left
			// out. The result is the node after curZone, or the node before it when curZone is
			// last. With [P, A, B], curZone B returns A and curZone A returns B. A missing curZone
			// or a list of one gives null.
			int curZoneIndex = zoneList.FindIndex(x => x.ID == curZone.ID);
			//存在確認
			if (curZoneIndex == -1 || zoneList.Count <= 1) {
				return null;
			}
			//次の要素を取得
			if (curZoneIndex < zoneList.Count - 1) {
				return zoneList[curZoneIndex + 1];
			} else {
				return zoneList[curZoneIndex - 1];
			}
		}

		/// <summary>
		/// 子ノードをリストにして取得
		/// </summary>
		/// <param name="exclusionZone">除外項目</param>
		public static List<ZoneTreeItemDc> GetZoneList(ZoneTreeItemDc parentZone, ZoneTreeItemDc exclusionZone = null) {
			// Preorder walk in which each node comes before its children's lists. A node that
			// matches exclusionZone by ID is added, but its children are skipped.
			var list = new List<ZoneTreeItemDc>();
			//親項目を追加
			list.Add(parentZone);
			//除外条件と一致したら返却
			if (exclusionZone != null && parentZone.ID == exclusionZone.ID) {
				return list;
			}
			//子がなかったら返却
			if (parentZone.Children == null) {
				return list;
			}

			//子を探索・結果を追加
			foreach (var child in parentZone.Children) {
				//結果に子と子供を追加
				list.AddRange(GetZoneList(child, exclusionZone));
			}
			return list;
		}

		/// <summary>
		/// IDからゾーンを取得
		/// </summary>
		/// <param name="id">id</param>
		/// <param name="zones">探索するゾーンlist</param>
		public static ZoneTreeItemDc GetZone(int id, DispatchObservableCollection<ZoneTreeItemDc> zones = null) {
			//探索リストを初期化
			if (zones == null) {
				// With no list given, the search covers the whole tree.
				zones = BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource;
			}

			//リスト内にないようであれば、子孫を探索
			var result = zones.Where(q => q.ID == id).FirstOrDefault();
			if (result != null) {
				return result;
			}
			// The current level is searched in full before each child collection is searched
			// recursively, so the first match in that order wins. The result is null when no ID
			// matches.
			foreach (var zone in zones) {
				if (zone.Children != null && zone.Children.Count > 0) {
					result = GetZone(id, zone.Children);
					if (result != null) {
						return result;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// ゾーン名前からゾーンを取得
		/// </summary>
		/// <param name="name">名前</param>
		/// <param name="zones">探索するゾーンlist</param>
		public static ZoneTreeItemDc GetZone(string name, DispatchObservableCollection<ZoneTreeItemDc> zones = null) {
			//探索リストを初期化
			if (zones == null) {
				zones = BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource;
			}

			//リスト内にないようであれば、子孫を探索
			var result = zones.Where(q => q.Name == name).FirstOrDefault();
			if (result != null) {
				return result;
			}
			// Uses the same order as the ID search, so with duplicate names the first node in that
			// order is returned.
			foreach (var zone in zones) {
				if (zone.Children != null && zone.Children.Count > 0) {
					result = GetZone(name, zone.Children);
					if (result != null) {
						return result;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 最下層のゾーンを取得
		/// </summary>
		public static ZoneTreeItemDc GetDefaultZone() {
			// Follows first children down from the top zone to a leaf. A null ZtItemSource gives
			// null.
			var zone = BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource?[0];
			if (zone == null) {
				return null;
			}
			while (zone.Children != null && zone.Children.Count > 0) {
				zone = zone.Children[0];
			}
			return zone;
		}

		/// <summary>
		/// 変換コンバーター用のリストを取得
		/// </summary>
		public static List<string> GetValueConverterZone(DispatchObservableCollection<ZoneTreeItemDc> zones = null) {
			// Collects leaf names only, in preorder, because a node with children contributes its
			// descendants' names instead of its own.
			List<string> products = new List<string>();
			if (zones == null) {
				zones = BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource;
			}
			foreach (ZoneTreeItemDc Item in zones) {
				if (Item.Children == null || Item.Children.Count <= 0) {
					products.Add(Item.Name);
				} else {
					products.AddRange(GetValueConverterZone(Item.Children));
				}
			}
			return products;
		}

		/// <summary>
		/// ゾーン内の居室を削除
		/// </summary>
		public static void RemoveRooms(DispatchObservableCollection<ZoneTreeItemDc> zones) {
			// Gives each zone a new empty Rooms collection instead of clearing the old one, then
			// refreshes the icon so bound views stop showing the data-folder icon.
			foreach (var zone in zones) {
				zone.Rooms = new DispatchObservableCollection<Model.Entity.Room>();
				zone.RedrowIconSource();
				if (zone.Children != null && zone.Children.Count > 0) {
					RemoveRooms(zone.Children);
				}
			}
		}

		/// <summary>
		/// 居室情報のコピー
		/// </summary>
		public static void CopyRoomRegist() {
			//書き込み先
			var zones = BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource;
			//コピーもと
			var srcRooms = BindManager.Get("").PageData.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);
			//ソートして読み込み
			RoomListDc.SetViewOrder(srcRooms, false);
			//一度ゾーン内の部屋を削除する
			DoCheck = false;
			// Every zone's room list is emptied first, so the copy rebuilds them from the room
			// page's named records alone.
			RemoveRooms(zones);

			logger.LogInformation(LogUtility.GetStartLog());
			// DoCheck is off for the whole copy, so names given by AddZone skip the duplicate
			// check and the message box. Rooms whose zone ID is missing go to the zone of their
			// zone name, which the first of them adds when there is none.
			foreach (var roomData in srcRooms.OrderBy(x => x.ViewOrder)) {
				//コピー先のゾーンを決める
				//IDからゾーンを取得
				var zone = GetZone(roomData.ZoneID, zones);
				//名前からゾーンを取得
				if (zone == null && !string.IsNullOrWhiteSpace(roomData.Zone)) {
					zone = GetZone(roomData.Zone, zones);
				}
				// AddZone returns null for a blank name, and null > 1 is false, so those rooms
				// fall back to the top zone. For a returned ID above 1, the new zone is the last
				// child of the top zone, where AddZone appended it.
				if (zone == null) {
					//名前からゾーンを追加
					if (AddZone(roomData.Zone) > 1) {
						//追加したゾーンを取得
						zone = zones[0].Children[zones[0].Children.Count - 1];
					} else {
						//デフォルトを取得
						zone = zones[0];
					}
				}
				//最下層を取得
				while (zone.Children != null && zone.Children.Count > 0) {
					// Rooms are placed on a leaf reached through first children, so a match on a
					// parent zone sends its rooms to that zone's first descendant leaf.
					zone = zone.Children[0];
				}
				//ゾーンがあったとしても、IDの値によっては使ってもらえないことがあるから、IDは書き変える
				if (roomData.ZoneID != zone.ID) {
					roomData.ZoneID = zone.ID;
				}

				if (zone.Rooms == null) {
					zone.Rooms = new DispatchObservableCollection<Model.Entity.Room>();
				}

				//ゾーンに居室情報を追加
				var room = new Model.Entity.Room();
				// A new Room filled from roomData through OverrideDifferentValueProperty is added
				// to the zone, not roomData itself.
				roomData.OverrideDifferentValueProperty(room);

				zone.Rooms.Add(room);
				//アイコンを更新
				zone.RedrowIconSource();
			}
			logger.LogInformation(LogUtility.GetEndLog());
			// Restores the blank and duplicate name checks for later edits.
			DoCheck = true;
		}
		/// <summary>
		/// ドキュメントからコピー
		/// </summary>
		public static void CopyDocData(List<Belnedex.Brarerex.AcLoad7.Model.Entity.Zone> zones, bool addNew = true) {
			// With DoCheck off, names from stored entities go in without the duplicate check or
			// the warning box.
			DoCheck = false;
			//すでに読み込まれていたらクリア
			if (addNew) {
				// With addNew true the tree starts empty, and with false the entities are appended
				// to the current tree.
				BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource = new DispatchObservableCollection<ZoneTreeItemDc>();
			}
			var zoneTrees = BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource;
			logger.LogInformation(LogUtility.GetStartLog());
			var notAddeds = new List<int>();
			foreach (var zone in zones) {
				notAddeds.Add(zone.ID);
			}

			// The entities arrive flat and are linked by ParentID. A child can be attached only
			// after its parent is in the tree, so passes repeat until everything is placed.
			while (notAddeds.Count > 0) {
				var cnt = notAddeds.Count;
				// Ordering by ParentID and then ViewOrder puts top entries (ParentID 0) first and
				// keeps siblings in view order. Take entities 1 (parent 0), 9 (parent 1), 2
				// (parent 5) and 5 (parent 9). Pass one adds 1, 9 and 5 and skips 2. Pass two adds
				// 2 under 5.
				foreach (var doc in zones.OrderBy(x => x.ParentID).ThenBy(a => a.ViewOrder)) {
					if (notAddeds.Contains(doc.ID)) {
						if (doc.ParentID == 0) {
							//トップ要素
							zoneTrees.Add(new ZoneTreeItemDc(doc));
						} else {
							//親を探す
							var zoneResult = GetZone(doc.ParentID, zoneTrees);
							if (zoneResult == null) {
								//親が未追加なら後回し
								continue;
							}
							zoneResult.Children.Add(new ZoneTreeItemDc(doc));
						}
						notAddeds.Remove(doc.ID);
					}
				}
				// A pass that places nothing means the remaining parents never appear, so those
				// entities stay out of the tree and the loop ends.
				if (cnt == notAddeds.Count) {
					break;
				}
			}
			//トップの一番最初を表示
			if (zoneTrees[0].Children != null && zoneTrees[0].Children.Count > 0) {
				zoneTrees[0].Children[0].IsSelected = true;
			} else {
				zoneTrees[0].IsSelected = true;
			}
			logger.LogInformation(LogUtility.GetEndLog());
			DoCheck = true;
		}

		/// <summary>
		/// ゾーンを追加
		/// </summary>
		public static int? AddZone(string name) {
			// Returns null for a blank name or an empty tree. Otherwise it appends a new zone as
			// the last child of the top zone and returns its ID from NewID. The initializer runs
			// the Name setter, so while DoCheck is on, a name already in the tree is refused with
			// a warning and the new zone keeps a null name.
			if (string.IsNullOrWhiteSpace(name)) {
				return null;
			}

			var zoneTree = BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource;
			if (zoneTree == null || zoneTree.Count <= 0) {
				return null;
			}

			var parent = zoneTree[0];
			parent.Children = parent.Children ?? new DispatchObservableCollection<ZoneTreeItemDc>();

			//ゾーンを追加し、ゾーンIDを取得
			var id = ZoneTreeItemDc.NewID();
			parent.Children.Add(new ZoneTreeItemDc() {
				ID = id,
				Name = name,
				Children = new DispatchObservableCollection<ZoneTreeItemDc>(),
			});
			return id;
		}

		/// <summary>
		/// DBへ保存用データに変換
		/// </summary>
		public static List<Belnedex.Brarerex.AcLoad7.Model.Entity.Zone> GetDocData(DispatchObservableCollection<ZoneTreeItemDc> zones, int parentID = 0) {
			// Flattens the tree in preorder and gives each entity the ID of the node it sits under
			// as ParentID, with 0 at the given top level. CopyDocData rebuilds the tree from these
			// links, and IsOwner is derived again from ParentID 0. Rooms, IsSelected, IsEdit and
			// IsExpanded are not carried.
			var docs = new List<Belnedex.Brarerex.AcLoad7.Model.Entity.Zone>();
			foreach (var zone in zones) {
				var doc = new Belnedex.Brarerex.AcLoad7.Model.Entity.Zone();
				doc.Uid = zone.Uid;
				doc.ID = zone.ID;
				doc.ParentID = parentID;
				doc.Name = zone.Name;
				doc.Note = zone.Note;
				doc.RoomLoadTotalCategory = zone.RoomLoadTotalCategory;
				doc.OtherTotalDirections = zone.OtherTotalDirections;
				docs.Add(doc);

				if (zone.Children != null && zone.Children.Count > 0) {
					docs.AddRange(GetDocData(zone.Children, zone.ID));
				}
			}
			return docs;
		}

		/// <summary>
		/// 居室登録ページのコンボボックスを更新する
		/// </summary>
		public static void SetRoomRegistZone(DispatchObservableCollection<ZoneTreeItemDc> zones = null) {
			//系統登録ページでない場合は何もしない
			var nowPage = AppWindowManager.Get("")?.NavigatedPage;
			if (nowPage == null || !(nowPage is ZoneRegistPage)) {
				return;
			}

			if (zones == null) {
				zones = BindManager.Get("").PageData.ZoneRegist.ZoneTree.ZtItemSource;
			}

			foreach (var zone in zones) {
				//居室情報の要素を更新
				foreach (var item in zone.Rooms) {
					// Writes each zone's ID and Name back onto the room-page record with the same
					// room ID, which is the reverse of CopyRoomRegist. Rooms with no matching
					// record are left alone.
					var room = BindManager.Get("").PageData.RoomRegist.Room.RoomItemSource.Find(x => x.ID == item.ID);
					if (room != null) {
						room.ZoneID = zone.ID;
						room.Zone = zone.Name;
					}
				}
				//下層がある場合はさらに対応
				if (zone.Children != null && zone.Children.Count > 0) {
					SetRoomRegistZone(zone.Children);
				}
			}
		}

		// ロガー
		private static ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(
			System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name
		);
		/// <summary>
		/// Read by ZoneTreeItemDc.Name. While false, names are set without the blank-over-existing
		/// check and the duplicate check.
		/// </summary>
		public static bool DoCheck = true;
	}

	/// <summary>
	/// カンバセーション用
	/// </summary>
	public class ZoneTreeDc
	{
		[DataMember]
		public DispatchObservableCollection<ZoneTreeItemDc> ZtItemSource { get; set; }


		public ZoneTreeDc() {
		}
	}

	/// <summary>
	/// ゾーン要素項目
	/// </summary>
	public class ZoneTreeItemDc : EntityUidBase, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Highest ID seen by any node. The ID setter raises it and NewID increments it, so new IDs
		/// stay above every ID assigned so far until ClearID sets it to 0.
		/// </summary>
		public static int MaxID = 0;

		#region プロパティ
		private int id;
		[DataMember]
		public int ID {
			get {
				return id;
			}
			set {
				if (id == value) {
					return;
				}
				id = value;
				// Loading an entity with a large ID lifts MaxID so that later NewID calls skip
				// past it. After IDs 3 and 7 are set, NewID returns 8.
				if (MaxID < id) {
					MaxID = id;
				}
			}
		}
		private bool isSelected;
		[DataMember]
		public bool IsSelected {
			get {
				return isSelected;
			}
			set {
				if (isSelected != value) {
					isSelected = value;
					notifyPropertyChanged();
				}
			}
		}

		[DataMember]
		public bool IsOwner { get; set; }

		[DataMember]
		public string IconSource {
			get {
				// A top-level node (IsOwner) gets the building icon, a node with rooms gets the
				// data-folder icon, and any other node gets a plain folder. The value is computed
				// on each read, so changes must be announced through the Rooms setter or
				// RedrowIconSource.
				if (IsOwner) {
					return "../../Image/BmpIcon 16x16/Building_16.png";
				}
				if (Rooms != null && Rooms.Count > 0) {
					return "../../Image/BmpIcon 16x16/DataFolder_16.png";
				}
				return "../../Image/BmpIcon 16x16/Folder_16.png";
			}
		}
		private string name;
		[DataMember]
		public string Name {
			get {
				return name;
			}
			set {
				if (name == value) {
					return;
				}
				// While DoCheck is on, a set name cannot be replaced by a blank one, and a name
				// already in the tree is refused after the warning box. In both cases the setter
				// returns and the old name stays.
				if (ZoneRegist.DoCheck) {
					//設定済みの名前を空にはしない
					if (!string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(value)) {
						return;
					}
					if (ZoneRegist.IsNameExists(value)) {
						return;
					}
				}
				name = value;
				// A node that gets a non-blank name while its ID is still 0 draws a new ID.
				// Writing the field directly skips the setter, and NewID has already raised MaxID.
				if (!string.IsNullOrWhiteSpace(name) && id == 0) {
					id = NewID();
				}
				notifyPropertyChanged();
			}
		}
		private bool isEdit;
		/// <summary>
		/// ヘッダーのダブルクリック編集が有効になっているかどうか
		/// </summary>
		[DataMember]
		public bool IsEdit {
			get {
				return isEdit;
			}
			set {
				// Unlike the other setters, this one notifies even when the value does not change.
				isEdit = value;
				notifyPropertyChanged();
			}
		}
		[DataMember]
		public string Note { get; set; }
		[System.Web.Script.Serialization.ScriptIgnore]
		[IgnoreDataMember]
		public AppWindowManager WM => AppWindowManager.Get("");
		/// <summary>
		/// ゾーンによって、使わないものがある
		/// </summary>
		private RoomLoadTotalType roomLoadTotalCategory;
		[DataMember]
		public RoomLoadTotalType RoomLoadTotalCategory {
			get {
				return roomLoadTotalCategory;
			}
			set {
				if (roomLoadTotalCategory != value) {
					roomLoadTotalCategory = value;
					notifyPropertyChanged();
					// Also flags the page data context as changed through the window manager,
					// which is looked up again on each access.
					WM.IsViewPageDataContextChanged = true;
				}
			}
		}
		private DispatchObservableCollection<Model.Entity.Room> rooms = new DispatchObservableCollection<Model.Entity.Room>();
		[DataMember]
		public DispatchObservableCollection<Model.Entity.Room> Rooms {
			get {
				return rooms;
			}
			set {
				// Adding to the existing collection does not notify IconSource, so callers call
				// RedrowIconSource after Rooms.Add.
				if (rooms != value) {
					rooms = value;
					notifyPropertyChanged();
					notifyPropertyChanged("IconSource");
				}
			}
		}
		/// <summary>
		/// ゾーンによって、使わないものがある
		/// </summary>
		[DataMember]
		public bool IsExpanded { get; set; } = true;
		/// <summary>
		/// ゾーンによって、使わないものがある
		/// </summary>
		[DataMember]
		public string OtherTotalDirections { get; set; } = AlmDocument.InitializeOtherDirections();

		private DispatchObservableCollection<ZoneTreeItemDc> children;
		[DataMember]
		public DispatchObservableCollection<ZoneTreeItemDc> Children {
			get {
				return children;
			}
			set {
				if (children != value) {
					children = value;
					notifyPropertyChanged();
				}
			}
		}
		#endregion

		#region コンストラクタ
		public ZoneTreeItemDc() {
		}

		/// <summary>
		/// IsOwner comes from ParentID 0. Setting ID through the property raises MaxID, and setting
		/// Name through the property runs the DoCheck rules, which CopyDocData turns off while it
		/// uses this constructor.
		/// </summary>
		public ZoneTreeItemDc(Belnedex.Brarerex.AcLoad7.Model.Entity.Zone zone) {
			this.Uid = zone.Uid;
			this.ID = zone.ID;
			this.IsOwner = zone.ParentID == 0;
			this.Name = zone.Name;
			this.Note = zone.Note;
			this.RoomLoadTotalCategory = zone.RoomLoadTotalCategory;
			this.OtherTotalDirections = zone.OtherTotalDirections;
			this.Children = new DispatchObservableCollection<ZoneTreeItemDc>();
		}
		#endregion

		#region プロパティ変更通知コードスニペット
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		private void notifyPropertyChanged([CallerMemberName] string propertyName = "") {
			if (PropertyChanged != null) {
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		/// <summary>
		/// 登録シーケンス
		/// </summary>
		public static int NewID() {
			// Increments and stores MaxID and returns the new value, so with MaxID 7 it returns 8.
			return ZoneTreeItemDc.MaxID = ++MaxID;
		}

		/// <summary>
		/// リセット
		/// </summary>
		public static void ClearID() {
			ZoneTreeItemDc.MaxID = 0;
		}

		/// <summary>
		/// アイコンをゾーンなのか、居室管理なのか再設定
		/// </summary>
		public void RedrowIconSource() {
			this.notifyPropertyChanged("IconSource");
		}
	}

	public class RoomTotalDc
	{
		[DataMember]
		public decimal? Area { get; set; }	//床面積
		[DataMember]
		public decimal? Volume { get; set; }	//容積
		[DataMember]
		public decimal? HumanLoadPeopleCount { get; set; }	//在室人員【人】
		[DataMember]
		public decimal? OutdoorAirDesign { get; set; }  //設計外気量【L/S・人】
		[DataMember]
		public int? RoomRowCount { get; set; }
		[DataMember]
		public int? RoomCount { get; set; }
		public RoomTotalDc() {
		}
	}

	/// <summary>
	/// 別スレッドからでも変更通知を利用できる Collection を定義
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class DispatchObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
	{
		public DispatchObservableCollection() : base() { }

		// 追加のコンストラクタは System.Collections.ObjectModel.ObservableCollection 参照のこと

		public DispatchObservableCollection(IEnumerable<T> collection) : base(collection) { }

		public DispatchObservableCollection(List<T> list) : base(list) { }

		/// <summary>
		/// This event declaration gives the class its own handler list, which OnCollectionChanged
		/// walks one handler at a time.
		/// </summary>
		public override event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

		protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
			using (this.BlockReentrancy()) {
				if (this.CollectionChanged == null) {
					// With no handlers there is nothing to raise.
					return;
				}
				// UI スレッドからのイベントとった処理用に書き換え
				foreach (System.Collections.Specialized.NotifyCollectionChangedEventHandler item in this.CollectionChanged.GetInvocationList()) {
					var dispatcherObject = item.Target as System.Windows.Threading.DispatcherObject;
					if (dispatcherObject != null && dispatcherObject.CheckAccess() == false) {
						dispatcherObject.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.DataBind, item, this, e);
					} else {
						item(this, e);
					}
				}
			}
		}
	}
}

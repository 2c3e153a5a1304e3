/*
 * Keeps the zone tree for the registration page and offers static helpers over the tree held in
 * BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource. Element [0] of that collection is
 * treated as the owner node, and new zones are added beneath it. The helpers search the tree by ID
 * or name, compute levels, rebuild the tree from flat Zone entities (CopyDocData), flatten it back
 * (GetDocData), and attach copies of rooms to leaf zones (CopyRoomRegist). The bulk loaders clear
 * the static DoCheck flag so that ZoneTreeItemDc.Name skips its validation. ZoneTreeItemDc.MaxID
 * is a static counter shared by every node; it is reset when a ZoneRegist is constructed.
 */
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad.Model;
using Belnedex.Brarerex.AcLoad.Model.Logic;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using System.Windows;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.ZoneRegist
{
    public class ZoneRegist
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// While true, the ZoneTreeItemDc.Name setter refuses to blank a name and refuses
        /// duplicates. CopyRoomRegist and CopyDocData set it to false during bulk changes and back
        /// to true at the end.
        /// </summary>
        public static bool DoCheck = true;

        ///<summary>
        ///データの保存・復元の際に、使用する
        ///</summary>
        [DataMember]
        public ZoneTreeDc ZoneTree { get; set; } = new ZoneTreeDc();

        /// <summary>
        /// Resets the static ID counter, so numbering restarts. IDs assigned after this raise MaxID
        /// again through the ID setter.
        /// </summary>
        public ZoneRegist()
        {
            ZoneTreeItemDc.ClearID();
        }

        /// <summary>
        /// Starts from "系統 1" and keeps passing the name through NameUtility.TextCountUp until no
        /// node in the tree carries it. IsNameExists is called with message false, so no dialog
        /// appears.
        /// </summary>
        public static string GetUniqueName()
        {
            string name = "系統 1";
            while (IsNameExists(name, false)) { name = NameUtility.TextCountUp(name); }
            return name;
        }

        /// <summary>
        /// A blank name or a missing tree gives false. A warning box is shown only when the name is
        /// found and message is true.
        /// </summary>
        public static bool IsNameExists(string name, bool message = true)
        {
            bool retValue = false;

            if (!string.IsNullOrWhiteSpace(name))
            {
                var zones = BindManager.Get().PageData.ZoneRegist?.ZoneTree?.ZtItemSource;
                if (zones == null) return retValue;

                retValue = isExistName(zones, name);

                if (message & retValue)
                {
                    string errMessage = string.Format("系統名 '{0}' は既に存在します。", name);
                    MessageBox.Show(errMessage, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Checks every node at this level first, then recurses into each child's Children. A null
        /// collection counts as having no match.
        /// </summary>
        private static bool isExistName(DispatchObservableCollection<ZoneTreeItemDc> parent, string name)
        {
            if (parent == null) return false;

            var existChild = parent.Where(x => x.Name == name).Count();
            if (existChild > 0)
            {
                return true;
            }

            foreach (var child in parent)
            {
                bool result = isExistName(child.Children, name);
                if (result)
                {
                    return result;
                }
            }
         
            return false;
        }

        /// <summary>
        /// 任意の系統の親系統を取得
        /// </summary>
        /// <param name="parent">系統ツリー</param>
        /// <param name="child">親取得対象系統</param>
        /// <returns></returns>
        public static ZoneTreeItemDc GetParentZone(ZoneTreeItemDc parent, ZoneTreeItemDc child)
        {
            if (parent == null || child == null) return null;

            foreach (ZoneTreeItemDc zone in parent.Children)
            {
                if (zone.Equals(child))
                {
                    return parent;
                }

                if (zone.Children != null && zone.Children.Count > 0)
                {
                    ZoneTreeItemDc ret = GetParentZone(zone, child);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 系統の階層レベルを取得
        /// </summary>
        /// <param name="zone"></param>
        /// <returns></returns>
        public static int GetZoneLevel(ZoneTreeItemDc zone)
        {
            int level = 0;
            var owner = BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource[0];

            if (zone == null || owner == null) return level;

            while (zone != null)
            {
                level++;
                zone = GetParentZone(owner, zone);
            }

            return level;
        }


        /// <summary>
        /// 任意の系統の次系統を取得
        /// </summary>
        /// <param name="curZone">系統</param>
        /// <returns></returns>
        public static ZoneTreeItemDc GetMoveZone(ZoneTreeItemDc curZone, ZoneTreeItemDc parentZone)
        {
            var list = GetZoneList(parentZone, curZone);
            int index = list.FindIndex(x => x.ID == curZone.ID);

            if (index == -1 || list.Count <= 1)
            {
                return null;
            }

            if(index < list.Count - 1)
            {
                return list[index + 1];
            }

            return list[index - 1];

        }

        /// <summary>
        /// Pre-order list that starts with parentZone. A node whose ID matches exclusionZone is
        /// still listed, but its descendants are skipped.
        /// </summary>
        public static List<ZoneTreeItemDc> GetZoneList(ZoneTreeItemDc parentZone, ZoneTreeItemDc exclusionZone = null)
        {
            var list = new List<ZoneTreeItemDc>();
            list.Add(parentZone);
            if (exclusionZone != null)
            {
                if (parentZone.ID == exclusionZone.ID)
                {
                    return list;
                }
            }

            if (parentZone.Children == null)
            {
                return list;
            }

            foreach (var child in parentZone.Children)
            {
                list.AddRange(GetZoneList(child, exclusionZone));
            }

            return list;
        }

        /// <summary>
        /// Compares every node of the given collection before descending, then searches each
        /// child's subtree in order. A match at the current level therefore wins over a deeper one.
        /// When no collection is passed, the page's top-level tree is used.
        /// </summary>
        public static ZoneTreeItemDc GetZone(int id, DispatchObservableCollection<ZoneTreeItemDc> zones = null)
        {
            if (zones == null)
            {
                zones = BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource;
            }

            var zone = zones.Where(q => q.ID == id).FirstOrDefault();

            if (zone != null)
            {
                return zone;
            }

            foreach (var child in zones)
            {
                if (child.Children != null && child.Children.Count > 0)
                {
                    zone = GetZone(id, child.Children);
                    if (zone != null)
                    {
                        return zone;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search order as the ID overload, matching on Name instead.
        /// </summary>
        public static ZoneTreeItemDc GetZone(string name, DispatchObservableCollection<ZoneTreeItemDc> zones = null)
        {
            if (zones == null)
            {
                zones = BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource;
            }

            var zone = zones.Where(q => q.Name == name).FirstOrDefault();

            if (zone != null)
            {
                return zone;
            }

            foreach (var child in zones)
            {
                if (child.Children != null && child.Children.Count > 0)
                {
                    zone = GetZone(name, child.Children);

                    if (zone != null)
                    {
                        return zone;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// デフォルトの系統を取得
        /// </summary>
        /// <returns></returns>
        public static ZoneTreeItemDc GetDefaultZone()
        {
            var zoneOwner = BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource?[0];
            if (zoneOwner == null)
            {
                return null;
            }

            var zone = zoneOwner;

            while (zone.Children != null && zone.Children.Count > 0)
            {
                zone = zone.Children[0];
            }

            return zone;
        }

        /// <summary>
        /// 系統名のテキスト値のみを取得
        /// </summary>
        /// <param name="zones"></param>
        /// <returns></returns>
        public static List<string> GetValueConverterZone(DispatchObservableCollection<ZoneTreeItemDc> zones = null)
        {
            var retValue = new List<string>();

            if (zones == null)
            {
                zones = BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource;
            }

            foreach (var zone in zones)
            {
                if (zone.Children == null || zone.Children.Count <= 0)
                {
                    retValue.Add(zone.Name);
                }
                else
                {
                    retValue.AddRange(GetValueConverterZone(zone.Children));
                }
            }

            return retValue;
        }

        /// <summary>
        /// 室所属を除外
        /// </summary>
        /// <param name="zones"></param>
        public static void RemoveRooms(DispatchObservableCollection<ZoneTreeItemDc> zones)
        {
            foreach (var zone in zones)
            {
                zone.Rooms = new DispatchObservableCollection<Belnedex.Brarerex.AcLoad6.Model.Entity.Room>();
                zone.RedrowIconSource();

                if (zone.Children != null && zone.Children.Count > 0)
                {
                    RemoveRooms(zone.Children);
                }
            }
        }

        /// <summary>
        /// 計算書　⇒　系統登録
        /// </summary>
        public static void CopyRoomRegist()
        {

            var zones = BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource;
            // Rooms without a name are not assigned. SetViewOrder runs before the loop orders the
            // rooms by ViewOrder.
            var rooms = BindManager.Get().PageData.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);
            RoomListDc.SetViewOrder(rooms);
            // DoCheck is cleared before AddZone runs, so the Name assignments it makes skip the
            // duplicate check and its warning box. Existing assignments are then cleared, so every
            // room is attached from scratch.
            DoCheck = false;
            RemoveRooms(zones);
            logger.Info(LogUtility.GetStartLog());

            // Rooms whose zone ID is missing go to the zone of their zone name, which the first of
            // them adds when there is none.
            foreach (var room in rooms.OrderBy(x => x.ViewOrder))
            {
                var zone = GetZone(room.ZoneID, zones);
                if (zone == null && !string.IsNullOrWhiteSpace(room.Zone))
                {
                    zone = GetZone(room.Zone, zones);
                }
                if (zone == null)
                {
                    // AddZone returns null for a blank name or an empty tree. A null result
                    // compares false with 1, so the room falls back to the owner zones[0]. A new
                    // ID above 1 means the zone just appended as the owner's last child.
                    int? newID = AddZone(room.Zone);
                    if (newID > 1)
                    {
                        zone = zones[0].Children[zones[0].Children.Count - 1];
                    }
                    else
                    {
                        zone = zones[0];
                    }
                }

                // Rooms are attached only to leaves. A room whose zone has children goes to that
                // zone's first leaf, and its ZoneID in the room list is updated to that leaf.
                while (zone.Children != null && zone.Children.Count > 0)
                {
                    zone = zone.Children[0];
                }

                if (room.ZoneID != zone.ID)
                {
                    room.ZoneID = zone.ID;
                }

                if (zone.Rooms == null)
                {
                    zone.Rooms = new DispatchObservableCollection<Belnedex.Brarerex.AcLoad6.Model.Entity.Room>();
                }

                //系統に紐づける
                var newRoom = new Belnedex.Brarerex.AcLoad6.Model.Entity.Room();
                // The zone gets a new Room object filled from room through
                // ReflectionUtility.OverrideDifferentValueProperty, not the room-list entry
                // itself. Adding to Rooms does not raise IconSource, so the icon is redrawn by
                // hand.
                ReflectionUtility.OverrideDifferentValueProperty(room, newRoom);
                zone.Rooms.Add(newRoom);
                zone.RedrowIconSource();
            }

            logger.Info(LogUtility.GetEndLog());
            DoCheck = true;
        }

        /// <summary>
        /// MdlDocument　⇒　系統登録
        /// </summary>
        public static void CopyDocData(List<Belnedex.Brarerex.AcLoad6.Model.Entity.Zone> zones, bool addNew = true)
        {
            // Builds the tree from a flat list that is linked by ParentID. With addNew the
            // top-level collection is replaced; otherwise zones are added to the existing one.
            DoCheck = false;

            if (addNew)
            {
                BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource = new DispatchObservableCollection<ZoneTreeItemDc>();
            }

            var zoneOwner = BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource; ;

            logger.Info(LogUtility.GetStartLog());
            List<int> ids = new List<int>();
            foreach(var item in zones)
            {
                ids.Add(item.ID);
            }

            // Each pass walks the zones ordered by ParentID, then ViewOrder. Zones with ParentID 0
            // go to the top level, and a child is added once its parent is in the tree; otherwise
            // continue skips it and it stays in ids. For ID 6 (parent 0), ID 3 (parent 5) and ID 5
            // (parent 6), pass one places 6 and 5 and pass two places 3. A pass that places
            // nothing ends the loop, leaving those zones out.
            while (ids.Count > 0)
            {
                int count = ids.Count;
                foreach (var zone in zones.OrderBy(o => o.ParentID).ThenBy(a => a.ViewOrder))
                {
                    if (ids.Contains(zone.ID))
                    {
                        if (zone.ParentID == 0)
                        {
                            zoneOwner.Add(new ZoneTreeItemDc(zone)); ;
                        }
                        else
                        {
                            if (GetZone(zone.ParentID, zoneOwner) != null)
                            {
                                GetZone(zone.ParentID, zoneOwner).Children.Add(new ZoneTreeItemDc(zone));
                            }
                            else
                            {
                                continue;
                            }
                        }
                        ids.Remove(zone.ID);
                    }
                }

                if (count == ids.Count)
                {
                    break;
                }
            }

            
            // Selects the first child of the first top-level node, or that node itself when it has
            // no children.
            if (zoneOwner[0].Children != null && zoneOwner[0].Children.Count > 0)
            {
                zoneOwner[0].Children[0].IsSelected = true;
            }
            else
            {
                zoneOwner[0].IsSelected = true;
            }

            logger.Info(LogUtility.GetEndLog());
            DoCheck = true;
        }

        /// <summary>
        /// Appends a zone with a fresh NewID below the owner zones[0] and creates the owner's
        /// Children if needed. Name is set through the property setter, so the DoCheck rules apply.
        /// The result is null for a blank name or an empty tree.
        /// </summary>
        public static int? AddZone(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            var zones = BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource;
            if (zones == null || zones.Count <= 0)
            {
                return null;
            }

            var zoneOwner = zones[0];

            zoneOwner.Children = zoneOwner.Children ?? new DispatchObservableCollection<ZoneTreeItemDc>();

            int id = ZoneTreeItemDc.NewID();
            zoneOwner.Children.Add(new ZoneTreeItemDc { ID = id, Name = name, Children = new DispatchObservableCollection<ZoneTreeItemDc>() });
            return id;


        }

        /// <summary>
        /// 工業元データ取得
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="parentMdlDocumentID"></param>
        /// <returns></returns>
        public static List<Zone> GetDocData(DispatchObservableCollection<ZoneTreeItemDc> zones, int parentID = 0)
        {
            var list = new List<Zone>();
            
            foreach (ZoneTreeItemDc zone in zones)
            {
                var temp = new Zone();
                temp.ID = zone.ID;
                temp.ParentID = parentID;
                temp.Name = zone.Name;
                temp.Note = zone.Note;
                temp.RoomLoadTotalCategory = zone.RoomLoadTotalCategory;
                temp.OtherTotalDirections = zone.OtherTotalDirections;
         
                list.Add(temp);

                if (zone.Children != null && zone.Children.Count > 0)
                {
                    list.AddRange(GetDocData(zone.Children, zone.ID));
                }
            }

            return list;
        }

        /// <summary>
        /// 系統名を室データへ整合保持が必要なページに対して反映
        /// </summary>
        /// <param name="zones"></param>
        public static void SetRoomRegistZone(DispatchObservableCollection<ZoneTreeItemDc> zones = null)
        {

            // Does nothing unless the page currently navigated to is a ZoneRegistPage.
            var page = AppWindowManager.Get()?.NavigatedPage;
            if (page == null || !(page is ZoneRegistPage))
            {
                return;
            }

            if (zones == null)
            {
                zones = BindManager.Get().PageData.ZoneRegist.ZoneTree.ZtItemSource;
            }

            // Pre-order walk. Each room that a zone holds is matched by ID in the room list, which
            // gets that zone's ID and name. A room held by more than one zone ends with the last
            // one visited.
            foreach (var zone in zones)
            {
                foreach (var room in zone.Rooms)
                {
                    var rooom = BindManager.Get().PageData.RoomRegist.Room.RoomItemSource.Find(x => x.ID == room.ID);
                    if (rooom != null)
                    {
                        rooom.ZoneID = zone.ID;
                        rooom.Zone = zone.Name;
                    }
                }

                if (zone.Children != null && zone.Children.Count > 0)
                {
                    SetRoomRegistZone(zone.Children);
                }
            }
        }

    }

    /// <summary>
    /// Holds the top-level nodes of the zone tree. ZtItemSource stays null until it is assigned.
    /// </summary>
    public class ZoneTreeDc
    {
        ///<summary>
        ///系統ツリーの親ノードのコレクション
        ///</summary>
        [DataMember]
        public DispatchObservableCollection<ZoneTreeItemDc> ZtItemSource { get; set; }
    }

    /// <summary>
    /// A zone-tree node that raises property-change notifications. New IDs come from the static
    /// MaxID, and the ID setter raises MaxID to any larger value it is given. After nodes with IDs
    /// 4 and 9 are set, NewID returns 10. The ID setter itself raises no notification.
    /// </summary>
    public class ZoneTreeItemDc : INotifyPropertyChanged
    {
        public static int MaxID = 0;
        public event PropertyChangedEventHandler PropertyChanged;
        private void notifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public static int NewID() { return MaxID = MaxID + 1; }

        public static void ClearID() { MaxID = 0; }

        [DataMember]
        public int ID
        {
            get { return id; }
            set
            {
                if(!(id == value))
                {
                    id = value;
                    if(MaxID < id)
                    {
                        MaxID = id;
                    }
                }
            }
        }
        private int id;

        [DataMember]
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (!(isSelected == value))
                {
                    isSelected = value;
                    notifyPropertyChanged();
                }
            }
        }
        private bool isSelected = false;

        [DataMember]
        public bool IsOwner { get; set; }

        /// <summary>
        /// Computed on each read: the owner gets the building icon, a node holding any rooms gets
        /// the data-folder icon, and any other node gets the plain folder icon. Changes to the
        /// Rooms contents are not observed, so callers raise the change through RedrowIconSource.
        /// </summary>
        [DataMember]
        public string IconSource
        {
            get {
                if (this.IsOwner)
                {
                    return "../../Image/BmpIcon 16x16/Building_16.png";

                }else if(Rooms != null && Rooms.Count > 0)
                {
                    return "../../Image/BmpIcon 16x16/DataFolder_16.png";
                }
                return "../../Image/BmpIcon 16x16/Folder_16.png";
            }
        }

        [DataMember]
        public string Name
        {
            get { return name; }
            set
            {
                if (!(name == value))
                {
                    // While DoCheck is on, a non-blank name cannot be blanked, and a name already
                    // in the tree is refused with a warning. Either way the old value stays.
                    if (ZoneRegist.DoCheck)
                    {
                        //名前が入っていたら消せない
                        if (!string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(value))
                        {
                            return;
                        }

                        if (ZoneRegist.IsNameExists(value))
                        {
                            return;
                        }
                    }
                    name = value;
                    // The first non-blank name on a node whose ID is still 0 takes a fresh ID. It
                    // is written to the field, so no notification is raised for it.
                    if (!string.IsNullOrWhiteSpace(name) && this.id == 0)
                    {
                        this.id = NewID();
                    }
                    notifyPropertyChanged();
                }
            }
        }
        private string name;

        /// <summary>
        /// Raises a change on every set, even when the value is the same.
        /// </summary>
        [DataMember]
        public bool IsEdit
        {
            get { return isEdit; }
            set
            {
                isEdit = value;
                notifyPropertyChanged();
            }
        }
        private bool isEdit = false;

        /// <summary>
        /// Taken from AppWindowManager.Get() when the node is constructed and left out of
        /// serialization. A changed RoomLoadTotalCategory flags IsViewPageDataContextChanged on it.
        /// </summary>
        [IgnoreDataMember, ScriptIgnore]
        public AppWindowManager WM { get; set; } = AppWindowManager.Get();

        [DataMember]
        public bool IsExpanded { get; set; } = true;

        [DataMember]
        public string Note { get; set; }

        [DataMember]
        public RoomLoadTotalType RoomLoadTotalCategory
        {
            get
            {
                return roomLoadTotalCategory;
            }
            set
            {
                if (roomLoadTotalCategory != value)
                {
                    roomLoadTotalCategory = value;
                    notifyPropertyChanged();
                    WM.IsViewPageDataContextChanged = true;
                }
            }
        }
        private RoomLoadTotalType roomLoadTotalCategory;

        /// <summary>
        /// その他総合の風量表
        /// </summary>
        [DataMember]
        public string OtherTotalDirections { get; set; } = AlmDocument.InitializeOtherDirections();

        /// <summary>
        /// A new collection reference raises both Rooms and IconSource. Starts as an empty
        /// collection.
        /// </summary>
        [DataMember]
        public DispatchObservableCollection<Belnedex.Brarerex.AcLoad6.Model.Entity.Room> Rooms
        {
            get { return rooms; }
            set
            {
                if(!(rooms == value))
                {
                    rooms = value;
                    notifyPropertyChanged();
                    notifyPropertyChanged("IconSource");
                }
            }
        }
        private DispatchObservableCollection<Belnedex.Brarerex.AcLoad6.Model.Entity.Room> rooms = new DispatchObservableCollection<Belnedex.Brarerex.AcLoad6.Model.Entity.Room>();

        [DataMember]
        public DispatchObservableCollection<ZoneTreeItemDc> Children
        {
            get { return children; }
            set
            {
                if (!(children == value))
                {
                    children = value;
                    notifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Null for nodes built with the parameterless constructor, which is why the helpers
        /// null-check Children.
        /// </summary>
        private DispatchObservableCollection<ZoneTreeItemDc> children;

        public ZoneTreeItemDc()
        {
        }

        /// <summary>
        /// ID and Name go through their setters, so MaxID is raised and the DoCheck rules apply to
        /// the name. A zone whose ParentID is 0 becomes an owner. Children starts empty.
        /// </summary>
        public ZoneTreeItemDc(Belnedex.Brarerex.AcLoad6.Model.Entity.Zone zone)
        {
            this.ID = zone.ID;
            this.IsOwner = zone.ParentID == 0;
            this.Name = zone.Name;
            this.Note = zone.Note;
            this.RoomLoadTotalCategory = zone.RoomLoadTotalCategory;
            this.OtherTotalDirections = zone.OtherTotalDirections;
            this.Children = new DispatchObservableCollection<ZoneTreeItemDc>();
        }

        /// <summary>
        /// Lets callers signal IconSource after they change the contents of Rooms.
        /// </summary>
        public void RedrowIconSource()
        {
            notifyPropertyChanged("IconSource");
        }
    }


    /// <summary>
    /// Holds nullable totals and has no logic of its own.
    /// </summary>
    public class RoomTotalDc
    {
        [DataMember]
        public decimal? Area
        {
            get;set;
        }

        [DataMember]
        public decimal? Volume
        {
            get;set;
        }

        [DataMember]
        public decimal? HumanLoadPeopleCount
        {
            get; set;
        }

        [DataMember]
        public decimal? OutdoorAirDesign
        {
            get;set;
        }

        [DataMember]
        public int? RoomRowCount
        {
            get;set;
        }

        [DataMember]
        public int? RoomCount
        {
            get;set;
        }

    }
}

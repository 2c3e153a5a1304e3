using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using RoomDc = Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.RoomDc;
using RoomListDc = Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.RoomListDc;
using RoomRegist = Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.RoomRegist;
using AlriDex.Common;
using Xunit;
using static Belnedex.CommonEntity.Building;
using ZoneRegist = Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist.ZoneRegist;

namespace Brarerex.Tests.Calc
{
    /// <summary>
    /// A new document (File > New): BindManager.TryLoad("") on the shipped master file, which copies
    /// the master into the document (CopyAlmData.CopyConstToDoc) before it builds the page data.
    /// DocumentManager keeps the file paths in static state; tests that set them must not run
    /// alongside each other.
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class NewDocumentTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "newdoc-" + Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        private BindManager newDocument()
        {
            // a copy of the shipped master file: DocumentManagerTests writes and deletes whatever
            // DocumentManager.MasterFilePath points at
            Directory.CreateDirectory(dir);
            string master = Path.Combine(dir, "AlmConstantData.json");
            File.Copy(LoadCalcTests.MasterPath(), master);
            DocumentManager.SetFilePaths(master, Path.Combine(dir, "AlmVariableData.json"), Path.Combine(dir, "AlmSettings.json"));
            // as App() sets it at start (the page data's icons are found under it)
            Belnedex.Brarerex.AcLoad7.Common.Constant.AppUri = new Uri(AppDomain.CurrentDomain.BaseDirectory);
            var dm = new BindManager("");
            Assert.True(dm.TryLoad(""));
            return dm;
        }

        [Fact]
        public void NewDocumentHoldsTheFirstMasterDistrictAndTheMasterLists()
        {
            var dm = newDocument();
            Assert.Null(dm.FilePath);
            AlmMaster m = dm.MasterData;
            AlmDocument doc = dm.DocData;
            Assert.Equal(2, m.DesignDistricts.Count);
            Assert.True(doc.IsExistProgramVersion());
            Assert.Equal(1, doc.DesignDistrict.ID);
            Assert.Equal("建物集計", doc.Zones[0].Name);

            // district tables: those of the first master district (東京, ID 1)
            Assert.Equal("東京", doc.OutdoorCondition.Name);
            Assert.Equal(34.4m, doc.OutdoorCondition.SummerDBAt14);
            Assert.Equal(6, doc.OutdoorConditionsByTime.Count);
            Assert.All(doc.OutdoorConditionsByTime, x => Assert.Equal(1, x.ID));
            Assert.Equal(-0.6m, doc.ReadOutdoorConditionByTime(SeasonType.冬期, 0, true).DB);
            Assert.Equal(1, doc.GlassSurfaceSolarHeatDistrict.ID);
            Assert.Equal(18, doc.GlassSurfaceSolarHeats.Count);
            Assert.Equal(231m, doc.GetGlassIG(SeasonType.夏期, Belnedex.CommonEntity.Building.DirectionTypes.S, 1));
            Assert.Equal(2, doc.SunAngles.Count);
            Assert.Equal(36, doc.ApparentSunAngles.Count);
            // only the 26℃ rows of the ETD table
            Assert.Equal(108, doc.Etds.Count);
            Assert.All(doc.Etds, x => Assert.Equal(ETDRoomTempType.室温26, x.RoomTemp));
            Assert.Equal(12.9m, doc.GetETDValue(SeasonType.夏期, ETDWallType.Ⅲ, Belnedex.CommonEntity.Building.DirectionTypes.S, 2));
            // the ground temperature is master row 1 (東京), not row 0
            Assert.Equal("東京", doc.UndergroundTemp.Name);

            // master lists lead the document lists, read-only; save strips them again
            Assert.Equal(m.IndoorConditions.Select(x => x.Name), doc.IndoorConditions.Select(x => x.Name));
            Assert.All(doc.IndoorConditions, x => Assert.True(x.IsReadOnly));
            Assert.Equal(m.HumanCalorificValues.Count, doc.HumanCalorificValues.Count);
            Assert.Equal(m.Glasses.Count + m.GlassesArepo.Count, doc.Glasses.Count);
            Assert.Equal(m.GlassesArepo.Last().ID, doc.Glasses.Last().ID);
            Assert.Equal(m.Materials.Count + m.MaterialsArepo.Count, doc.Materials.Count);
        }

        /// <summary>
        /// A room typed into a blank row of the room grid gets the master's direction coefficients
        /// with its ID, so its outer wall and glass calculate (winter Δt 22 − 1.4 = 20.6).
        /// </summary>
        [Fact]
        public void RoomTypedIntoTheGridTakesTheMastersDirectionCoefficients()
        {
            var dm = newDocument();
            var room = dm.PageData.RoomRegist.Room.RoomItemSource.First(x => x.ID == 0);
            room.Name = "事務室";
            room.ZoneID = dm.DocData.Zones.Last().ID;
            room.Area = 50;
            room.RoomCount = 1;
            room.CopyIndoorCondition(dm.PageData.IndoorData.IndoorConditionItemsSource.Single(x => x.ID == 1));
            // master structures 11 = RC150 wall (K 2.6), 4 = glass 3mm (K 6.0): S wall 20 m², N glass 4 m²
            dm.DocData.Structures.AddRange(dm.MasterData.Structures.Where(x => x.ID == 11 || x.ID == 4));
            var parts = room.StructureItemsSource;
            parts[0].StructureType = ComponentTypes.外壁; parts[0].StructureID = 11; parts[0].Direction = DirectionTypes.S; parts[0].Total = 20;
            parts[1].StructureType = ComponentTypes.窓ガラス; parts[1].StructureID = 4; parts[1].Direction = DirectionTypes.N; parts[1].Total = 4;

            // the room and its parts as BindManager.SetDocData hands them to the calculation and the save
            var saved = new Room();
            room.OverrideProperty(saved);
            dm.DocData.Rooms.Add(saved);
            foreach (var part in parts.Take(2))
            {
                part.IsEnabled = true;
                var savedPart = new RoomStructure();
                part.OverrideDifferentValueProperty(savedPart);
                savedPart.Structure = dm.DocData.Structures.Single(x => x.ID == part.StructureID);
                dm.DocData.RoomStructures.Add(savedPart);
                saved.RoomStructures.Add(savedPart);
            }
            LoadCalcTests.calc(dm.DocData, dm.MasterData);

            // S wall 52 × 20.6 × 1.0 (南向外壁), N glass 24 × 20.6 × 1.1 (北・北東・北西・東・西向外壁)
            var loads = dm.DocData.RoomLoads.Single().LoadTotal.StructureLoad;
            Assert.Equal(new decimal?[] { 1.0m, 1.1m }, loads.Select(x => x.WinterDirectionCoef));
            Assert.Equal(new decimal?[] { 1071, 544 }, loads.Select(x => x.LoadValue.WinterSH));
            Assert.Equal(1.2m, saved.DirectionCoef(DirectionTypes.水平));
            Assert.Equal(1.05m, saved.DirectionCoef(DirectionTypes.SSE));
            Assert.Null(saved.DirectionCoef(DirectionTypes.日影));
            dm.DocData.SaveFileForApp(Path.Combine(dir, "room.issal7"));
        }

        /// <summary>
        /// A room typed into the next blank row of the room grid: its name, then the 系統 column
        /// (one of the zone names the column offers, a new name, or left blank). A zone given a name
        /// checks it against the tree's names (ZoneRegist.DoCheck) with a message box, which is WPF;
        /// the tests add only names not in the tree, with the check off.
        /// </summary>
        private static RoomDc typeRoom(BindManager dm, string name, string zone)
        {
            var room = dm.PageData.RoomRegist.Room.RoomItemSource.First(x => x.ID == 0);
            room.Name = name;
            room.Zone = zone;
            room.Area = 50;
            room.RoomCount = 1;
            room.CopyIndoorCondition(dm.PageData.IndoorData.IndoorConditionItemsSource.Single(x => x.ID == 1));
            return room;
        }

        /// <summary>the zone tree's zones in tree order, each with the names of the rooms in it</summary>
        private static IEnumerable<string> zoneTree(BindManager dm)
        {
            return ZoneRegist.GetDocData(dm.PageData.ZoneRegist.ZoneTree.ZtItemSource)
                .Select(z => z.Name + ":" + string.Join(",", ZoneRegist.GetZone(z.ID).Rooms.Select(r => r.Name)));
        }

        /// <summary>
        /// The 系統 column offers the zones' names; choosing one puts the typed room in that zone,
        /// so leaving the page (RoomRegistPage.OnUnNavigating → ZoneRegist.CopyRoomRegist) adds no
        /// zone of the same name. A new name still makes a zone (one, for every room that names it),
        /// and a room left without one is in the first zone's lowest first child.
        /// </summary>
        [Fact]
        public void RoomTypedWithAZoneChosenIsInThatZoneAfterLeavingThePage()
        {
            var dm = newDocument();
            int zone2;
            RoomDc office, meeting, store, guest, board;
            ZoneRegist.DoCheck = false;
            try
            {
                // a second zone under the building, as the zone page adds one
                zone2 = ZoneRegist.AddZone("系統 2").Value;
                Assert.Equal(new[] { "系統 1", "系統 2" }, dm.PageData.RoomRegist.Room.GetValueConverterZone());

                office = typeRoom(dm, "事務室", "系統 2");
                meeting = typeRoom(dm, "会議室", "系統 1");
                store = typeRoom(dm, "倉庫", null);
                guest = typeRoom(dm, "応接室", "系統 3");
                board = typeRoom(dm, "役員室", "系統 3");
            }
            finally
            {
                ZoneRegist.DoCheck = true;
            }
            var typed = new[] { office, meeting, store, guest, board };
            var zoneIDs = typed.Select(x => x.ZoneID).ToArray();

            ZoneRegist.CopyRoomRegist();
            Assert.Equal(new[] { "建物集計:", "系統 1:会議室,倉庫", "系統 2:事務室", "系統 3:応接室,役員室" }, zoneTree(dm));
            // in their zones from the start (系統 1 is ID 2), and so still after leaving the page
            Assert.Equal(new[] { zone2, 2, 2, zone2 + 1, zone2 + 1 }, zoneIDs);
            Assert.Equal(zoneIDs, typed.Select(x => x.ZoneID));
        }

        /// <summary>
        /// Rooms copied from a zone that is then deleted on the zone page, and pasted into the room
        /// grid (RoomRegist.DoCheck off, as the paste runs), keep that zone's ID and name. Leaving the
        /// page makes one zone of that name for all of them.
        /// </summary>
        [Fact]
        public void RoomsPastedFromADeletedZoneShareOneNewZoneAfterLeavingThePage()
        {
            var dm = newDocument();
            int zone3;
            RoomDc guest, board;
            ZoneRegist.DoCheck = false;
            try
            {
                zone3 = ZoneRegist.AddZone("系統 3").Value;
            }
            finally
            {
                ZoneRegist.DoCheck = true;
            }
            dm.PageData.ZoneRegist.ZoneTree.ZtItemSource[0].Children.Remove(ZoneRegist.GetZone(zone3));
            RoomRegist.DoCheck = false;
            try
            {
                guest = typeRoom(dm, "応接室", "系統 3");
                guest.ZoneID = zone3;
                board = typeRoom(dm, "役員室", "系統 3");
                board.ZoneID = zone3;
            }
            finally
            {
                RoomRegist.DoCheck = true;
            }

            ZoneRegist.CopyRoomRegist();
            Assert.Equal(new[] { "建物集計:", "系統 1:", "系統 3:応接室,役員室" }, zoneTree(dm));
            Assert.Equal(guest.ZoneID, board.ZoneID);
        }

        /// <summary>
        /// Save (or Save As, or Print) while the room page is shown, before it is left: BindManager.TrySave
        /// runs SetDocData(Save), which writes the zones and the named rooms into the document and
        /// calculates them (LoadValuesAtRoomClass.IsLoadZone reads each room's zone), then
        /// DocumentManager writes the file. SetDocData's first step (ZoneRegist.SetRoomRegistZone)
        /// asks the window manager which page is shown, which is WPF (it does nothing off the zone
        /// page), so its other steps are taken here as it takes them. The file opens with each room
        /// in its zone; a room given a parent zone's name is in that zone's lowest first child.
        /// </summary>
        [Fact]
        public void DocumentSavedFromTheRoomPageOpensWithEachRoomInItsZone()
        {
            var dm = newDocument();
            int zone2;
            ZoneRegist.DoCheck = false;
            try
            {
                zone2 = ZoneRegist.AddZone("系統 2").Value;
                typeRoom(dm, "事務室", "系統 2");
                typeRoom(dm, "倉庫", null);
                typeRoom(dm, "応接室", "系統 3");
                // the building zone's name: rooms are in the lowest zones, here its first child 系統 1
                typeRoom(dm, "役員室", "建物集計");
            }
            finally
            {
                ZoneRegist.DoCheck = true;
            }

            // BindManager.SetDocData(ProsessMode.Save) past SetRoomRegistZone
            AlmDocument setDocData(BindManager bm)
            {
                var data = bm.DocData;
                data.Zones = ZoneRegist.GetDocData(bm.PageData.ZoneRegist.ZoneTree.ZtItemSource, 0);
                data.Rooms = new List<Room>();
                data.RoomStructures = new List<RoomStructure>();
                var rooms = bm.PageData.RoomRegist.Room.RoomItemSource.FindAll(x => x.Name != null);
                RoomListDc.SetViewOrder(rooms, false);
                foreach (var roomDc in rooms)
                {
                    var room = new Room();
                    roomDc.OverrideProperty(room);
                    room.ZoneInfo = data.ReadZone(roomDc.ZoneID);
                    room.RoomStructures = new List<RoomStructure>();
                    data.Rooms.Add(room);
                }
                LoadCalcTests.calc(data, bm.MasterData);
                int viewOrder = 0;
                foreach (var zone in data.Zones) zone.ViewOrder = ++viewOrder;
                return data;
            }
            var doc = setDocData(dm);
            // each room is counted in its zone, and the building zone counts the four
            Assert.Equal(4, doc.RoomLoads.Count);
            Assert.Equal(new[] { 4, 2, 1, 1 }, doc.Zones.Select(z => Convert.ToInt32(doc.ReadZoneLoad(z.ID).LoadTotal.RoomCount)));

            // DocumentManager.TrySave, as BindManager.TrySave goes on after SetDocData
            string path = Path.Combine(dir, "rooms.issal7");
            var writer = new DocumentManager("save") { DocData = doc };
            Assert.True(writer.TrySave(path));
            writer.UnlockFile();

            var opened = new BindManager("");
            Assert.True(opened.TryLoad(path));
            var openedRooms = opened.PageData.RoomRegist.Room.RoomItemSource.Where(x => x.ID > 0);
            Assert.Equal(new[] { "事務室:系統 2", "倉庫:系統 1", "応接室:系統 3", "役員室:系統 1" }, openedRooms.Select(x => x.Name + ":" + x.Zone));
            Assert.Equal(new[] { zone2, 2, zone2 + 1, 2 }, openedRooms.Select(x => x.ZoneID));
            Assert.Equal(new[] { "建物集計:", "系統 1:倉庫,役員室", "系統 2:事務室", "系統 3:応接室" }, zoneTree(opened));
            // loads are not saved: calculated again from the opened pages, the building counts the four
            var reopened = setDocData(opened);
            Assert.Equal(4, Convert.ToInt32(reopened.ReadZoneLoad(reopened.Zones[0].ID).LoadTotal.RoomCount));
            opened.UnlockFile();
        }

        /// <summary>
        /// A room pasted with a zone ID the document lacks (copied in another document) and the name
        /// of a zone it has goes into that zone when the page is left; no second zone of the name is made.
        /// </summary>
        [Fact]
        public void RoomPastedWithAnUnknownZoneIDJoinsTheZoneOfItsName()
        {
            var dm = newDocument();
            RoomRegist.DoCheck = false;
            try
            {
                typeRoom(dm, "会議室", "系統 1").ZoneID = 99;
            }
            finally
            {
                RoomRegist.DoCheck = true;
            }

            ZoneRegist.CopyRoomRegist();
            Assert.Equal(new[] { "建物集計:", "系統 1:会議室" }, zoneTree(dm));
        }
    }
}

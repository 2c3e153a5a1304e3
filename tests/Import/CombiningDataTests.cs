using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Import;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist;
using Xunit;
using static Belnedex.CommonEntity.Building;

namespace Brarerex.Tests.Import
{
    /// <summary>
    /// Import of input-shared data (ImportWindow → ImportManager.CombiningData): another .issal7 is
    /// merged into the open document. The progress dialog is WPF, so its work
    /// (importCombiningData) is called with a progress object that has no dialog.
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class CombiningDataTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "combine-" + Path.GetRandomFileName());
        private readonly BindManager bm;

        public CombiningDataTests()
        {
            bm = ImportDocument.Open(dir, doc =>
                doc.Rooms.Add(new Room { ID = 1, ViewOrder = 1, FloorName = "1F", Number = "101", Name = "事務室", ZoneID = 2, Area = 50 }));
            typeof(ImportManager).GetProperty("BM", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, bm);
        }

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>
        /// Runs the import. Its last step, BindManager.SetDocData (the page data written back to
        /// the document), first asks the window manager which page is shown, which needs WPF; the
        /// merge into the page data has been done by then.
        /// </summary>
        private static bool combine(string path)
        {
            try
            {
                return (bool)typeof(ImportManager).GetMethod("importCombiningData", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { path, new AnotherThreadProgress() });
            }
            // (after the first time in a run, the runtime reports the missing assembly as a type load failure)
            catch (TargetInvocationException ex) when (ex.InnerException is FileNotFoundException f && f.FileName.StartsWith("PresentationFramework")
                || ex.InnerException is TypeLoadException t && t.Message.Contains("'PresentationFramework,"))
            {
                Assert.Contains("SetDocData", ex.InnerException.StackTrace);
                return true;
            }
        }

        [Fact]
        public void RoomsZonesStructuresAndIndoorConditionsOfTheOtherFileAreAddedUnderNewIDs()
        {
            var other = ImportDocument.New();
            other.Zones.Add(new Zone { ID = 3, ViewOrder = 3, ParentID = 1, Name = "系統 2", RoomLoadTotalCategory = RoomLoadTotalType.All });
            other.IndoorConditions.Add(new IndoorCondition { ID = 1001, Name = "ユーザー室", SummerDB = 25, SummerRH = 45, WinterDB = 21, WinterRH = 40 });
            other.Structures.Add(new StructureInfo { ID = 501, Name = "外壁A", StructureKind = ComponentTypes.外壁, ETDWallType = ETDWallType.Ⅲ });
            // the same room as the open one (floor, number, name) is not added again
            other.Rooms.Add(new Room { ID = 1, ViewOrder = 1, FloorName = "1F", Number = "101", Name = "事務室", ZoneID = 2, Area = 99 });
            other.Rooms.Add(new Room { ID = 2, ViewOrder = 2, FloorName = "2F", Number = "201", Name = "会議室", ZoneID = 3, Area = 30, IndoorConditionRoomID = 1001 });
            other.RoomStructures.Add(new RoomStructure { ID = 1, RoomID = 2, ViewOrder = 1, StructureID = 501, StructureType = ComponentTypes.外壁, Direction = DirectionTypes.S, Width = 5, Height = 3, Total = 15, IsEnabled = true });
            string path = Path.Combine(dir, "other.issal7");
            other.SaveFileForApp(path);

            Assert.True(combine(path));

            // the page data the import merged into
            var rooms = bm.PageData.RoomRegist.Room.RoomItemSource.Where(x => x.ID > 0).ToList();
            Assert.Equal(new[] { "事務室", "会議室" }, rooms.Select(x => x.Name));
            Assert.Equal(50m, rooms[0].Area);
            var room = rooms[1];
            Assert.NotEqual(1, room.ID);
            Assert.Equal("系統 2", room.Zone);
            Assert.Equal("系統 2", ZoneRegist.GetZone(room.ZoneID).Name);
            // 系統 1 under the top zone is in both files: it is matched, not added as 系統 1(2)
            Assert.Equal(2, ZoneRegist.GetZone("系統 1").ID);
            Assert.Null(ZoneRegist.GetZone("系統 1(2)"));

            var indoor = bm.PageData.IndoorData.IndoorConditionItemsSource.Single(x => x.Name == "ユーザー室");
            Assert.Equal(25m, indoor.SummerDB);
            Assert.Equal(indoor.ID, room.IndoorConditionRoomID);

            var wall = bm.PageData.GlassStructure.Outer.NameListItemSource.Single(x => x.Name == "外壁A");
            var part = room.StructureItemsSource.Single(x => x.StructureID > 0);
            Assert.Equal(wall.ID, part.StructureID);
            Assert.Equal(room.ID, part.RoomID);
            Assert.Equal(15m, part.Total);
        }

        [Fact]
        public void ARoomInTheTopZoneOfTheOtherFileIsAdded()
        {
            var other = ImportDocument.New();
            other.Rooms.Add(new Room { ID = 1, ViewOrder = 1, FloorName = "2F", Number = "201", Name = "会議室", ZoneID = 1, Area = 30 });
            string path = Path.Combine(dir, "other.issal7");
            other.SaveFileForApp(path);

            Assert.True(combine(path));

            // the top zone's room is added; the room page keeps rooms in the first zone under the top
            var room = bm.PageData.RoomRegist.Room.RoomItemSource.Single(x => x.Name == "会議室");
            Assert.Equal("系統 1", ZoneRegist.GetZone(room.ZoneID).Name);
        }
    }
}

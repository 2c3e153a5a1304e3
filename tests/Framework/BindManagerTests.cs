using System;
using System.IO;
using System.Linq;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Brarerex.Tests.Import;
using Xunit;
using static Belnedex.CommonEntity.Building;

namespace Brarerex.Tests.Framework
{
    /// <summary>
    /// A saved document opened as File > Open does it (BindManager.TryLoad, which builds the page
    /// data). The main window's manager is an AppWindowManager (WPF); its base WindowManager stands
    /// for it here.
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class BindManagerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "open-" + Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>
        /// An eave keeps its type and directly entered SG (entering a new eave symbol resets them, but
        /// not while the document is copied into the page data), and the room grid's 系統 column
        /// shows the room's zone.
        /// </summary>
        [Fact]
        public void OpenedDocumentKeepsItsEavesAndShowsTheRoomsZones()
        {
            var windowManager = new WindowManager("");
            var bm = ImportDocument.Open(dir, doc =>
            {
                doc.WindowRoofs.Add(new WindowRoof { ID = 1, Name = "庇1", RoofType = WindowRoofType.ひさし_左袖壁_右袖壁, DirectInputSG = true, SGAt09 = 0.5m, SGAt12 = 0.6m, SGAt14 = 0.7m, SGAt16 = 0.8m });
                doc.Rooms.Add(new Room { ID = 1, ViewOrder = 1, FloorName = "1F", Number = "101", Name = "事務室", ZoneID = 2, Area = 50 });
            });

            var eave = bm.PageData.GlassStructure.WindowRoof.NameListItemSource.Single(x => x.ID == 1);
            Assert.Equal("庇1", eave.Name);
            Assert.Equal(WindowRoofType.ひさし_左袖壁_右袖壁, eave.RoofType);
            Assert.True(eave.DirectInputSG);
            Assert.Equal(new decimal?[] { 0.5m, 0.6m, 0.7m, 0.8m }, new[] { eave.SGAt09, eave.SGAt12, eave.SGAt14, eave.SGAt16 });
            Assert.False(windowManager.Status.HasFlag(WindowStatus.DataLoadingCore));

            Assert.Equal("系統 1", bm.PageData.RoomRegist.Room.RoomItemSource[0].Zone);
        }

        /// <summary>
        /// A structure row's typed area and its total are kept as saved (width × height and area
        /// less glass area are recomputed on the user's edits, not while the document is copied into
        /// the page data); an edit after opening recomputes them.
        /// </summary>
        [Fact]
        public void OpenedDocumentKeepsTypedStructureAreas()
        {
            var windowManager = new WindowManager("");
            var bm = ImportDocument.Open(dir, doc =>
            {
                var room = new Room { ID = 1, ViewOrder = 1, FloorName = "1F", Number = "101", Name = "事務室", ZoneID = 2, Area = 50 };
                doc.Rooms.Add(room);
                var wall = new RoomStructure { ID = 1, ViewOrder = 1, RoomID = 1, IsEnabled = true, StructureType = ComponentTypes.外壁, Direction = DirectionTypes.S, Width = 4, Height = 7, Area = 30, GlassArea = 2, Total = 28 };
                doc.RoomStructures.Add(wall);
                room.RoomStructures.Add(wall);
            });

            var row = bm.PageData.RoomRegist.Room.RoomItemSource[0].StructureItemsSource[0];
            Assert.Equal(new decimal?[] { 4, 7, 30, 2, 28 }, new[] { row.Width, row.Height, row.Area, row.GlassArea, row.Total });
            Assert.False(windowManager.Status.HasFlag(WindowStatus.DataLoadingCore));

            row.Width = 5;
            Assert.Equal(new decimal?[] { 35, 33 }, new[] { row.Area, row.Total });
        }
    }
}

/*
 * Saves an AlmDocument to a zip file and loads it back. The first test then checks the zip's
 * entries. It checks the saved room loads and the in-memory document after the save. Last, it
 * checks that rooms and all 2001 room structures come back in order with their values. The second
 * test makes the save fail and checks that the document's room structures are left as they were.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Xunit;
using ComponentTypes = Belnedex.CommonEntity.Building.ComponentTypes;
using DirectionTypes = Belnedex.CommonEntity.Building.DirectionTypes;

// Mono's configuration reading (DataContract serializers, settings) is not safe when test classes start at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brarerex.Tests.Model
{
    public class AlmDocumentFileTests
    {
        [Fact]
        public void SavedDocumentWithSplitRoomStructuresLoadsBackEqual()
        {
            // InitializeDocument runs before rooms and structures are added, so the test data sits
            // on an initialized document.
            var doc = new AlmDocument();
            doc.InitializeDocument();
            doc.Rooms.Add(new Room { ID = 1, ViewOrder = 1, Number = "101", FloorName = "1F", FloorHeight = 3.5m, RoomCount = 2 });
            doc.Rooms.Add(new Room { ID = 2, ViewOrder = 2, Number = "201", FloorName = "2F", FloorHeight = 3.2m, RoomCount = 1 });
            // RoomID = 1 + i % 2 puts odd IDs in room 2 and even IDs in room 1. For example, i =
            // 2001 gives RoomID 2, which the asserts at the end check.
            for (int i = 1; i <= 2001; i++)
            {
                doc.RoomStructures.Add(new RoomStructure
                {
                    ID = i, RoomID = 1 + i % 2, ViewOrder = i, IsEnabled = true,
                    Direction = DirectionTypes.S, StructureType = ComponentTypes.外壁, Width = i, Height = 2.5m,
                });
            }
            var roomLoad = new RoomLoad(1, 20m);
            // The RoomStructureID 7 set here is the value read back from the saved
            // RoomLoad001.json entry.
            roomLoad.LoadTotal.DraftLoadRoomStructure.Add(new DraftLoadRoomStructure { RoomStructureID = 7, StructureID = 3 });
            doc.RoomLoads.Add(roomLoad);

            // A random file name in the temp folder keeps runs apart, and the finally block
            // deletes the file.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".issal7");
            try
            {
                doc.SaveFileForApp(path);
                using (var zip = ZipFile.OpenRead(path))
                {
                    // Backslashes are turned into slashes, so the name checks match whichever
                    // separator the entries were written with.
                    var names = zip.Entries.Select(e => e.FullName.Replace('\\', '/')).ToList();
                    Assert.Contains("EntityData.json", names);
                    // The 2001 structures must be stored as exactly two entries under
                    // RoomStructures/, not inside EntityData.json alone.
                    Assert.Equal(2, names.Count(n => n.StartsWith("RoomStructures/")));
                    // the results are written too, each room's draft loads by structure with them
                    using (var reader = new StreamReader(zip.Entries.Single(e => e.FullName.Replace('\\', '/') == "RoomLoads/RoomLoad001.json").Open()))
                    {
                        var saved = Belnedex.CommonEntity.EntityBase.DeserializeJsonString<System.Collections.Generic.List<RoomLoad>>(reader.ReadToEnd());
                        // The nested Single calls require exactly one room load in the entry,
                        // holding exactly one draft load.
                        Assert.Equal(7, Assert.Single(Assert.Single(saved).LoadTotal.DraftLoadRoomStructure).RoomStructureID);
                    }
                }
                // The document in memory is put back as it was after the save.
                Assert.Equal(2001, doc.RoomStructures.Count);

                // The load reads the same file, so the checks below cover the round trip through
                // the split entries.
                var loaded = AlmDocument.LoadFileForApp(path);
                Assert.Equal(new[] { "101", "201" }, loaded.Rooms.Select(r => r.Number));
                Assert.Equal(3.2m, loaded.Rooms[1].FloorHeight);
                Assert.Equal(2001, loaded.RoomStructures.Count);
                // The IDs must come back as 1 to 2001 in order, so the split entries are joined
                // back in their original order.
                Assert.Equal(Enumerable.Range(1, 2001), loaded.RoomStructures.Select(s => s.ID));
                var last = loaded.RoomStructures.Last();
                Assert.Equal(2001m, last.Width);
                Assert.Equal(2, last.RoomID);
                Assert.Equal(ComponentTypes.外壁, last.StructureType);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FailedSaveLeavesTheDocumentInMemoryAsItWas()
        {
            var doc = new AlmDocument();
            doc.InitializeDocument();
            doc.RoomStructures.Add(new RoomStructure { ID = 1, RoomID = 1, ViewOrder = 1, StructureType = ComponentTypes.外壁 });

            // The folder does not exist, so writing the file fails.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "x.issal7");
            // ThrowsAny also accepts subclasses of IOException, such as the one raised for a
            // missing directory.
            Assert.ThrowsAny<IOException>(() => doc.SaveFileForApp(path));
            // The single structure added before the failed save must still be the only one.
            Assert.Single(doc.RoomStructures);
        }
    }
}

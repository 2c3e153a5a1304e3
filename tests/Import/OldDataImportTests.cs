/*
 * Builds an older-format document, zips it into the layout the old-data import reads and runs the
 * import's background work directly. The constructor opens a fresh document and puts its
 * BindManager into ImportManager's private static BM property; the import writes into that
 * document, so this must be done before import is called. Each test writes its file with
 * writeOldFile, optionally altered by a callback, then calls import and checks what the open
 * document holds. Dispose removes the temporary folder.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Import;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress;
using Belnedex.CommonEntity;
using Xunit;
using static Belnedex.CommonEntity.Building;

namespace Brarerex.Tests.Import
{
    /// <summary>
    /// Import of an older document (ImportWindow → ImportManager.ImportOldData). The progress dialog
    /// is WPF, so the work it runs (importOldData_DoWork) is called with a progress object that has
    /// no dialog; reports then go nowhere. The file is an .issal6 zip holding EntityData.json and
    /// the split RoomStructures, as the import reads it.
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class OldDataImportTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so with the random name each test gets a
        /// folder of its own, which Dispose removes.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "oldimp-" + Path.GetRandomFileName());
        private readonly BindManager bm;

        public OldDataImportTests()
        {
            bm = ImportDocument.Open(dir);
            // Differs from the old file's subject, so the first test can show that the open
            // document's subject survives the import.
            bm.DocData.Information.Subject = "開いている物件";
            // The import reads its target document from this private static property. If the
            // property is renamed, GetProperty returns null and the constructor fails with a
            // NullReferenceException.
            typeof(ImportManager).GetProperty("BM", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, bm);
        }

        public void Dispose()
        {
            // Deletes the folder and all its contents; the Exists check keeps Dispose from
            // throwing if the folder was never created.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>An Osaka document of program 6.0.5 with district IDs of its own time.</summary>
        private string writeOldFile(Action<AlmDocument> change = null)
        {
            var doc = ImportDocument.New();
            // A version before 6.0.11, which the first test relies on for the outdoor-air
            // conversion; the second test raises it through the callback.
            doc.Information.ProgramVersion = new Version(6, 0, 5, 0);
            doc.Information.Subject = "旧物件";
            // Every district gets ID 7 but the tests expect other IDs afterwards, which shows the
            // import matches districts against the master by name, not by ID.
            doc.OutdoorCondition.ID = 7; doc.OutdoorCondition.Name = "大阪";
            doc.GlassSurfaceSolarHeatDistrict.ID = 7; doc.GlassSurfaceSolarHeatDistrict.Name = "大阪";
            doc.SunAngleDistrict.ID = 7; doc.SunAngleDistrict.Name = "大阪";
            doc.ApparentSunAngleDistrict.ID = 7; doc.ApparentSunAngleDistrict.Name = "大阪";
            doc.EtdDistrict.ID = 7; doc.EtdDistrict.Name = "大阪";
            doc.UndergroundTemp.ID = 7; doc.UndergroundTemp.Name = "大阪";
            // Free-text construction; the first test expects it to move to BuildingStructureOther
            // with the structure type その他.
            doc.BuildingInfo.Construction = "SRC造";
            // The first test expects the glass IDs to change (12_PL to 12_WP, 1 to 16) and the
            // name of G1 to change.
            doc.Structures.Add(new StructureInfo { ID = 101, Name = "G1", StructureKind = ComponentTypes.窓ガラス, GlassID = "12_PL", GlassName = "Lowε複層" });
            doc.Structures.Add(new StructureInfo { ID = 102, Name = "G2", StructureKind = ComponentTypes.窓ガラス, GlassID = "1", GlassName = "透明" });
            // The first test expects wall type Ⅰ to come back as Ⅱ.
            doc.Structures.Add(new StructureInfo { ID = 103, Name = "W1", StructureKind = ComponentTypes.外壁, ETDWallType = ETDWallType.Ⅰ });
            // Per-room outdoor air of 300 and a fixed humidification rate of 30 are what the
            // import converts or resets, depending on the file's version.
            doc.Rooms.Add(new Room
            {
                ID = 1, ViewOrder = 1, FloorName = "1F", Number = "101", Name = "事務室", Area = 50,
                OutdoorAirIsCalc = true, OutdoorAirPerRoom = 300, HumidificationIsCalc = false, HumidificationShRate = 30,
            });
            // Runs after the defaults are set and before serialisation, so a test's changes end up
            // in the file.
            change?.Invoke(doc);

            // The name is fixed, and ZipFile.Open in Create mode throws if the file exists, so
            // this method can run only once per test.
            string path = Path.Combine(dir, "old.issal6");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Disposing the writer flushes the JSON into the entry before the archive is
                // closed.
                using (var w = new StreamWriter(zip.CreateEntry("EntityData.json").Open()))
                {
                    w.Write(doc.SerializeJson());
                }
                // Room structures are stored as a separate entry under RoomStructures/. This holds
                // one south wall with a total of 20 that points at room 1 and structure 103.
                using (var w = new StreamWriter(zip.CreateEntry("RoomStructures/0.json").Open()))
                {
                    w.Write(EntityBase.SerializeJson(new[] { new RoomStructure { ID = 1, RoomID = 1, ViewOrder = 1, StructureID = 103, StructureType = ComponentTypes.外壁, Direction = DirectionTypes.S, Total = 20, IsEnabled = true } }.ToList(), null));
                }
            }
            return path;
        }

        private static bool import(string path)
        {
            var arg = new ImportManager.ImportRunWorkerAsyncArgument(path);
            // Invokes the private DoWork handler with a progress object that has no dialog. An
            // exception inside it surfaces as a TargetInvocationException.
            typeof(ImportManager).GetMethod("importOldData_DoWork", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new AnotherThreadProgress(), new DoWorkEventArgs(arg) });
            // The handler records its result in the argument object, so Status is read from that
            // object afterwards.
            return arg.Status;
        }

        [Fact]
        public void OldDocumentBecomesTheOpenDocumentWithMasterDistrictsAndNewGlassIDs()
        {
            Assert.True(import(writeOldFile()));
            var doc = bm.DocData;
            var master = bm.MasterData;

            // the districts are found in the master by name: 大阪 is design district 2
            Assert.Equal(2, doc.DesignDistrict.ID);
            Assert.Equal("大阪", doc.DesignDistrict.CombinationDistrictName);
            Assert.Equal(2, doc.DesignDistrict.OutdoorConditionID);
            Assert.Equal(3, doc.DesignDistrict.UndergroundTempID);
            // The by-time outdoor rows are copied from the master: as many rows as the master has
            // for district 2, all with ID 2.
            Assert.Equal(master.OutdoorConditionsByTime.Count(x => x.ID == 2), doc.OutdoorConditionsByTime.Count);
            Assert.All(doc.OutdoorConditionsByTime, x => Assert.Equal(2, x.ID));
            Assert.Equal(master.OutdoorConditions.Single(x => x.ID == 2).SummerDBAt14, doc.OutdoorCondition.SummerDBAt14);

            // construction text, glass IDs and names, wall ETD type
            Assert.Equal(BuildingStructureTypes.その他, doc.BuildingInfo.BuildingStructureType);
            Assert.Equal("SRC造", doc.BuildingInfo.BuildingStructureOther);
            var g1 = doc.Structures.Single(x => x.ID == 101);
            Assert.Equal("12_WP", g1.GlassID);
            Assert.Equal("Low-E　複層", g1.GlassName);
            Assert.Equal("16", doc.Structures.Single(x => x.ID == 102).GlassID);
            Assert.Equal(ETDWallType.Ⅱ, doc.Structures.Single(x => x.ID == 103).ETDWallType);

            // rooms: humidification reset; before 6.0.11 the air per room becomes the direct design air
            var room = Assert.Single(doc.Rooms);
            Assert.True(room.HumidificationIsCalc);
            Assert.Equal(0m, room.HumidificationShRate);
            // The per-room air of 300 becomes a direct design air of 300, the per-room value is
            // cleared, and the passing rate and the building's design outdoor air are both 100.
            Assert.True(room.OutdoorAirDesignIsDirect);
            Assert.Equal(300m, room.OutdoorAirDesign);
            Assert.Null(room.OutdoorAirPerRoom);
            Assert.Equal(100m, room.OutdoorAirPassingRate);
            Assert.Equal(100m, doc.BuildingInfo.DesignOutdoorAir);
            Assert.Equal(20m, Assert.Single(doc.RoomStructures).Total);

            // stamped as current data; the open document's subject stays
            Assert.Equal(AlmDocument.DataID, doc.Information.DataID);
            Assert.Equal(AlmDocument.CurrentFormatVersion, doc.Information.FormatVersion);
            Assert.Equal("開いている物件", doc.Information.Subject);
            // The room grid's item source is rebuilt from the imported rooms.
            Assert.Contains(bm.PageData.RoomRegist.Room.RoomItemSource, r => r.ID == 1 && r.Number == "101");
        }
    
        [Fact]
        public void DistrictsNotInTheMasterBecomeDirectInputAndLaterFilesKeepTheirOutdoorAir()
        {
            // Version 6.0.11 with outdoor air 80, and four districts renamed to a name the test
            // expects the master not to have; the sun-angle districts keep the old name.
            string path = writeOldFile(doc =>
            {
                doc.Information.ProgramVersion = new Version(6, 0, 11, 0);
                doc.BuildingInfo.DesignOutdoorAir = 80;
                doc.OutdoorCondition.Name = "札幌";
                doc.GlassSurfaceSolarHeatDistrict.Name = "札幌";
                doc.EtdDistrict.Name = "札幌";
                doc.UndergroundTemp.Name = "札幌";
            });
            Assert.True(import(path));
            var doc2 = bm.DocData;

            // -1 marks a district kept as direct input.
            Assert.Equal(-1, doc2.DesignDistrict.ID);
            Assert.Equal(-1, doc2.OutdoorCondition.ID);
            // heating rows, the cooling row at 0 and an empty cooling row at 1, all of direct input
            Assert.Equal(new[] { (SeasonType.夏期, 0), (SeasonType.夏期, 1) }, doc2.OutdoorConditionsByTime.Where(x => x.Season == SeasonType.夏期).Select(x => (x.Season, x.TimeIndex)));
            Assert.Equal(2, doc2.OutdoorConditionsByTime.Count(x => x.Season == SeasonType.冬期));
            Assert.All(doc2.OutdoorConditionsByTime, x => Assert.Equal(-1, x.ID));
            Assert.Null(doc2.OutdoorConditionsByTime.Last().DB);
            Assert.Equal(-1, doc2.GlassSurfaceSolarHeatDistrict.ID);
            Assert.All(doc2.GlassSurfaceSolarHeats, x => Assert.Equal(-1, x.DistrictID));
            // direct ETD keeps every wall type but Ⅰ
            Assert.Equal(-1, doc2.EtdDistrict.ID);
            // 90 ETD rows remain, none of them for wall type Ⅰ.
            Assert.Equal(90, doc2.Etds.Count);
            Assert.DoesNotContain(doc2.Etds, x => x.WallType == ETDWallType.Ⅰ);
            Assert.Equal(-1, doc2.UndergroundTemp.ID);
            // the sun angle districts are still found (大阪)
            Assert.Equal(2, doc2.DesignDistrict.SunAngleDistrictID);

            // from 6.0.11 on the outdoor air is taken as it is
            var room = Assert.Single(doc2.Rooms);
            // The per-room air stays 300, no design air or passing rate is filled in, and the
            // file's 80 is kept.
            Assert.Equal(300m, room.OutdoorAirPerRoom);
            Assert.Null(room.OutdoorAirDesign);
            Assert.Null(room.OutdoorAirPassingRate);
            Assert.Equal(80m, doc2.BuildingInfo.DesignOutdoorAir);
        }
    }
}

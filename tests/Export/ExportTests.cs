using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.CSV;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.TSV;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using RoomDc = Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.RoomDc;
using Xunit;
using static Belnedex.CommonEntity.Building;

namespace Brarerex.Tests.Export
{
    /// <summary>
    /// The CSV export (MainWindow's OutputCsv: CSVManager writes AcLoadCSV.GetCSV() with one WriteLine)
    /// and the TSV aggregate export (PrintWindow: TSVManager writes TSVAggregateList.GetTSV() the same
    /// way), on a calculated document. Both managers run their work behind a WPF progress window and
    /// hold a WPF MessageBox on their write path, so Mono cannot compile them; the tests read the text
    /// they write. TSVAggregateList reads BindManager.Get("") and DocumentManager keeps its file paths in
    /// static state, hence the shared collection.
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class ExportTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "texport-" + Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        private static string masterPath([CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "BrarerexAL", "AlmConstantData.json");
        }

        /// <summary>
        /// A new document from a copy of the shipped master data. Rooms are added by the tests; each
        /// takes the master's standard indoor condition, lighting 20 W/m² (50 m² → 1000 W), 0.2 people/m²
        /// (10 people of 60 W SH / 50 W LH), design outdoor air 300 m³/h and a summer/winter
        /// correction of 1.1 × 1.0.
        /// </summary>
        private AlmDocument newDocument(out AlmMaster master)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "AlmConstantData.json");
            File.Copy(masterPath(), path);
            DocumentManager.SetFilePaths(path, Path.Combine(dir, "AlmVariableData.json"), Path.Combine(dir, "AlmSettings.json"));
            var dm = new DocumentManager("texport");
            Assert.True(dm.TryLoad(""));
            master = dm.MasterData;
            // the master data a room typed into the room grid takes its direction coefficients from
            new BindManager("") { MasterData = master };
            CopyAlmData.CopyConstToDoc(master, dm.DocData);
            dm.DocData.Zones.Clear();
            dm.DocData.BuildingInfo.Name = "新庁舎";
            dm.DocData.BuildingInfo.Location = "東京都";
            dm.DocData.BuildingInfo.Model = "事務所";
            dm.DocData.BuildingInfo.Construction = "RC造";
            return dm.DocData;
        }

        private static Room addRoom(AlmDocument doc, AlmMaster master, int id, string number, string name, int zoneID, int? roomCount)
        {
            var indoor = master.IndoorConditions.First();
            var room = new Room
            {
                ID = id, ViewOrder = id, Number = number, FloorName = "1F", Name = name, ZoneID = zoneID, RoomCount = roomCount,
                Area = 50, CeilingHeight = 2.7m, Volume = 135, C_IsAirCondition = true, AirconCalcType = AirconCalcType.冷暖房負荷,
                IndoorConditionSummerDB = indoor.SummerDB, IndoorConditionSummerRH = indoor.SummerRH, IndoorConditionSummerH = indoor.SummerH, IndoorConditionSummerX = indoor.SummerX,
                IndoorConditionWinterDB = indoor.WinterDB, IndoorConditionWinterRH = indoor.WinterRH, IndoorConditionWinterH = indoor.WinterH, IndoorConditionWinterX = indoor.WinterX,
                LightingLoadPowerConsumptionPerSquareMeter = 20, HumanLoadPeopleDensity = 0.2m, HumanLoadSH = 60, HumanLoadLH = 50,
                OutdoorAirDesignIsDirect = true, OutdoorAirDesign = 300,
                SHLoadCorrectionCoefSummarMargin = 1.1m, SHLoadCorrectionCoefSummerFun = 1.0m, SHLoadCorrectionCoefSummarIntermittent = 1.0m,
                SHLoadCorrectionCoefWinterMargin = 1.1m, SHLoadCorrectionCoefWinterIntermittent = 1.0m,
                // as the room grid gives a room whose name is entered: the master's direction coefficients
                DirectionCoefCsv = new RoomDc { Name = name }.DirectionCoefCsv,
                ZoneInfo = doc.ReadZone(zoneID),
            };
            doc.Rooms.Add(room);
            return room;
        }

        /// <summary>A south RC wall of 20 m² (master structure 11) in the room.</summary>
        private static void addSouthWall(AlmDocument doc, AlmMaster master, Room room)
        {
            if (!doc.Structures.Exists(x => x.ID == 11)) doc.Structures.Add(master.Structures.Single(x => x.ID == 11));
            var wall = new RoomStructure
            {
                ID = room.ID * 10, RoomID = room.ID, ViewOrder = 1, IsEnabled = true, StructureID = 11, StructureType = ComponentTypes.外壁,
                Direction = DirectionTypes.S, Area = 20, Total = 20,
            };
            wall.Structure = doc.Structures.Single(x => x.ID == 11);
            doc.RoomStructures.Add(wall);
            room.RoomStructures.Add(wall);
        }

        /// <summary>The calculation as BindManager.SetDocData runs it before an export.</summary>
        private static void calc(AlmDocument doc, AlmMaster master)
        {
            new RefreshValueClass(doc, master).RoomRefreshValue();
            new WindowRoofSGClass(doc).Calc();
            new LoadValuesAtRoomClass(doc, ETDRoomTempType.室温26).Calc();
            new LoadValuesAtZoneClass(doc).Calc();
        }

        /// <summary>The CSV text CSVManager writes; the version record reads the constants App sets at start.</summary>
        private static string[] csv(AlmDocument doc)
        {
            Constant.AppName = "BrarerexAL";
            Constant.AppVersion = FileVersionInfo.GetVersionInfo(typeof(CSVManager).Assembly.Location);
            return new AcLoadCSV(doc).GetCSV().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        /// <summary>The TSV text TSVManager writes for the chosen zones (null: all), from the BindManager's document.</summary>
        private static string[] tsv(AlmDocument doc, List<int> zones = null)
        {
            new BindManager("") { DocData = doc };
            return new TSVAggregateList(zones).GetTSV().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        [Fact]
        public void CsvWritesEveryRoomCopyWithItsDataAndLoads()
        {
            var doc = newDocument(out var master);
            doc.Zones.Add(new Zone { ID = 1, ViewOrder = 1, Name = "1F 系統", RoomLoadTotalCategory = RoomLoadTotalType.All });
            addRoom(doc, master, 1, "101", "事務室", 1, 2);
            var room2 = addRoom(doc, master, 2, "102", "会議室", 1, 1);
            addSouthWall(doc, master, room2);
            calc(doc, master);

            var lines = csv(doc);

            // the program's file version, four parts (7.0.x.y)
            Assert.Equal("BrarerexAL," + Constant.AppVersion.FileVersion, lines[0]);
            Assert.StartsWith("BrarerexAL,7.0.", lines[0]);
            Assert.Equal("新庁舎,東京都,事務所,RC造", lines[1]);
            // system record: zone name and the number of rooms (copies counted)
            Assert.Equal("1F 系統,3", lines[2]);
            string[] header = lines[3].Split(',');
            string[] units = lines[4].Split(',');
            // 23 room columns, 10 internal loads, 4 envelope blocks of 11
            Assert.Equal(77, header.Length);
            Assert.Equal(new[] { "階", "室記号", "室名", "面積", "天井高", "室容積" }, header.Take(6));
            Assert.Equal("外皮方位1", header[33]);
            Assert.Equal("外皮方位4", header[66]);
            Assert.Equal(new[] { "㎡", "m", "m3", "℃" }, units.Skip(3).Take(4));
            Assert.Equal(77, units.Length);

            // one row per room copy; the second copy of 101 is numbered 101-2
            var rows = lines.Skip(5).Select(x => x.Split(',')).ToList();
            Assert.Equal(new[] { "101", "101-2", "102" }, rows.Select(x => x[1]));
            Assert.All(rows, r => Assert.Equal(77, r.Length));
            var indoor = master.IndoorConditions.First();
            Assert.Equal(new[] { "1F", "101", "事務室", "50", "2.7", "135", indoor.SummerDB.ToString(), indoor.SummerX.ToString(), indoor.WinterDB.ToString(), indoor.WinterX.ToString(), "1", "0.2", "10" }, rows[0].Take(13));

            // all loads of a zone totalled as a whole are internal: SH × 1.1 rounded to whole watts,
            // LH as calculated. 101: lighting 1000 + people 10 × 60 → 1760 SH, 10 × 50 = 500 LH.
            Assert.Equal(new[] { "1760", "1760", "1760", "1760", "500", "500", "500", "500", "0", "0" }, rows[0].Skip(23).Take(10));
            Assert.Equal(rows[0].Skip(3), rows[1].Skip(3));
            // 102 adds its south wall to the internal load: K·A 2.6 × 20 = 52, 14時 ETD Ⅲ S 12.9 → 671,
            // winter 52 × (22 − 1.4) → 1071; (1600 + 671) × 1.1 = 2498.1, 1071 × 1.1 = 1178.1
            Assert.Equal(671m, doc.ReadRoomLoad(2).LoadTotal.StructureLoad.Single().LoadValue.SummerSH.At14);
            Assert.Equal("2498", rows[2][25]);
            Assert.Equal("1178", rows[2][31]);
            Assert.All(rows, r => Assert.Equal("", r[33]));
        }

        [Fact]
        public void CsvWritesTheChosenDirectionAsAnEnvelopeBlock()
        {
            var doc = newDocument(out var master);
            doc.Zones.Add(new Zone { ID = 1, ViewOrder = 1, Name = "南系統", RoomLoadTotalCategory = RoomLoadTotalType.外皮_内部外気, OtherTotalDirections = ((int)DirectionTypes.S).ToString() });
            var room = addRoom(doc, master, 1, "101", "事務室", 1, 1);
            addSouthWall(doc, master, room);
            calc(doc, master);

            string[] row = csv(doc)[5].Split(',');

            // the south wall (9時 52 × 4.4 → 229, 14時 671, winter 1071, each × 1.1) leaves the internal load for the S block
            Assert.Equal("1760", row[25]);
            Assert.Equal("0", row[31]);
            Assert.Equal(new[] { "S", "252", "447", "738", "887" }, row.Skip(33).Take(5));
            Assert.Equal("1178", row[42]);
            Assert.Equal("", row[44]);
        }

        [Fact]
        public void CsvOfAnEmptyDocumentHoldsOnlyVersionAndProperty()
        {
            var doc = newDocument(out var master);
            var lines = csv(doc);
            Assert.Equal(2, lines.Length);

            // a zone whose only room has no room count gets its system record, the headings and no rows
            doc.Zones.Add(new Zone { ID = 1, ViewOrder = 1, Name = "1F 系統" });
            addRoom(doc, master, 1, "101", "倉庫", 1, null);
            calc(doc, master);
            lines = csv(doc);
            Assert.Equal(5, lines.Length);
            Assert.Equal("1F 系統,0", lines[2]);
        }

        [Fact]
        public void TsvListsTheRoomsOfEachZoneWithTheZoneTotal()
        {
            var doc = newDocument(out var master);
            doc.Zones.Add(new Zone { ID = 1, ViewOrder = 1, Name = "1F 系統", RoomLoadTotalCategory = RoomLoadTotalType.All });
            addRoom(doc, master, 1, "101", "事務室", 1, 2);
            var room2 = addRoom(doc, master, 2, "102", "会議室", 1, 1);
            addSouthWall(doc, master, room2);
            calc(doc, master);

            var lines = tsv(doc);

            string[] header = lines[0].Split('\t');
            Assert.Equal(31, header.Length);
            Assert.Equal(new[] { "系統", "集計区分", "階", "区分／室番号", "名称", "室数", "面積[m²]" }, header.Take(7));
            Assert.Equal("暖房単位負荷[W/m²]", header[30]);

            var rows = lines.Skip(1).Select(x => x.Split('\t')).ToList();
            Assert.Equal(4, rows.Count);
            Assert.Equal(new[] { "101", "101", "102", "" }, rows.Select(x => x[3]));
            // a room copy is one room: its own area, volume, people and design outdoor air
            Assert.Equal(new[] { "1F 系統", "外皮＋内部＋外気負荷", "1F", "101", "事務室", "1", "50", "135", "10", "300" }, rows[0].Take(10));
            // 102: indoor SH (1600 + wall 229/406/671/806) × 1.1, LH 500, outdoor air 300 m³/h 2690/3010/3060/2980 (winter 3310)
            Assert.Equal(2498.1m, decimal.Parse(rows[2][12]));
            Assert.Equal(3060m, decimal.Parse(rows[2][20]));
            Assert.Equal(new[] { 5201.9m, 5716.6m, 6058.1m, 6126.6m }, rows[2].Skip(22).Take(4).Select(decimal.Parse));
            // cooling unit load: the total at its peak hour (16時) per m², 6126.6 / 50
            Assert.Equal("123", rows[2][26]);
            // heating: indoor 1071 × 1.1 + outdoor air 3310
            Assert.Equal(new[] { 1178.1m, 3310m, 4488.1m }, rows[2].Skip(27).Take(3).Select(decimal.Parse));

            // the zone total row sums the three rooms: 2 × (1760 + 500 + 3060) + 6058.1 at 14時
            Assert.Equal(new[] { "1F 系統", "外皮＋内部＋外気負荷", "", "", "（合計）", "3", "150", "405", "30", "900" }, rows[3].Take(10));
            Assert.Equal(16698.1m, decimal.Parse(rows[3][24]));
        }

        [Fact]
        public void TsvWritesOnlyTheChosenZonesAndAParentByItsChildren()
        {
            var doc = newDocument(out var master);
            doc.Zones.Add(new Zone { ID = 1, ViewOrder = 1, Name = "全体", RoomLoadTotalCategory = RoomLoadTotalType.All });
            doc.Zones.Add(new Zone { ID = 2, ViewOrder = 2, ParentID = 1, Name = "1F 系統", RoomLoadTotalCategory = RoomLoadTotalType.All });
            doc.Zones.Add(new Zone { ID = 3, ViewOrder = 3, ParentID = 1, Name = "2F 系統", RoomLoadTotalCategory = RoomLoadTotalType.All });
            addRoom(doc, master, 1, "101", "事務室", 2, 1);
            addRoom(doc, master, 2, "201", "事務室", 3, 1);
            calc(doc, master);

            // the parent: one row a child zone, then its total
            var rows = tsv(doc, new List<int> { 1 }).Skip(1).Select(x => x.Split('\t')).ToList();
            Assert.Equal(new[] { "系統", "系統", "" }, rows.Select(x => x[3]));
            Assert.Equal(new[] { "1F 系統", "2F 系統", "（合計）" }, rows.Select(x => x[4]));
            Assert.Equal(new[] { "1", "1", "2" }, rows.Select(x => x[5]));

            // a child zone alone: its room and its total
            rows = tsv(doc, new List<int> { 3 }).Skip(1).Select(x => x.Split('\t')).ToList();
            Assert.Equal(new[] { "201", "" }, rows.Select(x => x[3]));
            Assert.All(rows, r => Assert.Equal("2F 系統", r[0]));
        }

        [Fact]
        public void TsvOfADocumentWithoutRoomsIsEmpty()
        {
            var doc = newDocument(out var master);
            doc.Zones.Add(new Zone { ID = 1, ViewOrder = 1, Name = "1F 系統" });
            calc(doc, master);
            Assert.Equal(new[] { "" }, tsv(doc));
        }

        [Fact]
        public void TsvBreaksAZoneTotalledByDirectionIntoItsCategories()
        {
            var doc = newDocument(out var master);
            doc.Zones.Add(new Zone { ID = 1, ViewOrder = 1, Name = "南系統", RoomLoadTotalCategory = RoomLoadTotalType.外皮_内部外気, OtherTotalDirections = ((int)DirectionTypes.S).ToString() });
            var room = addRoom(doc, master, 1, "101", "事務室", 1, 1);
            addSouthWall(doc, master, room);
            calc(doc, master);

            var rows = tsv(doc).Skip(1).Select(x => x.Split('\t')).ToList();

            // the zone's categories and total, then each category's rooms and total
            Assert.Equal(new[] { "外皮負荷 (S)", "内部＋外気負荷", "外皮＋内部＋外気負荷", "外皮負荷 (S)", "外皮負荷 (S)", "内部＋外気負荷", "内部＋外気負荷" }, rows.Select(x => x[1]));
            Assert.Equal(new[] { "ゾーン", "ゾーン", "", "101", "", "101", "" }, rows.Select(x => x[3]));
            // the S room row holds the wall's load × 1.1 (671 × 1.1); the internal row lighting and people
            Assert.Equal(738.1m, decimal.Parse(rows[3][12]));
            Assert.Equal(1760m, decimal.Parse(rows[5][12]));
            Assert.Equal(decimal.Parse(rows[3][24]) + decimal.Parse(rows[5][24]), decimal.Parse(rows[2][24]));
        }
    }
}

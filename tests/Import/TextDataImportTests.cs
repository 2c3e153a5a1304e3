using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Import;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using Room = Belnedex.Brarerex.AcLoad7.Model.Entity.Room;
using Xunit;
using ImportTeams = Belnedex.Brarerex.AcLoad7.Model.Entity.TextDataImportPreset.ImportTeams;

namespace Brarerex.Tests.Import
{
    /// <summary>
    /// Text data import of rooms (諸元CSV・TSVファイルのインポート). TextDataImport is the dialog's view
    /// model; its file read and its OK step set the WPF wait cursor and show message boxes, so they
    /// do not run here. The file is read with the reader ReadFile uses (CsvRawReader, with the
    /// preset's encoding, delimiter and line break) into the grid rows ReadFile builds (the mapping
    /// row first, every row as wide as the widest); the rooms are then made and written by the
    /// steps OK runs: CreateImportRoomInfoList, GetMatchRooms and, per matched room,
    /// UpdateRoomInfo / UpdateIndoorCondition / UpdateCalcCondition (UpdateRoom adds new rooms
    /// through the room grid, which needs WPF).
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class TextDataImportTests : IDisposable
    {
        private static readonly ImportRoomCols[] columns =
        {
            ImportRoomCols.階, ImportRoomCols.室番号, ImportRoomCols.室名, ImportRoomCols.面積, ImportRoomCols.階高,
            ImportRoomCols.夏期乾球温度, ImportRoomCols.夏期相対湿度, ImportRoomCols.冬期乾球温度, ImportRoomCols.冬期相対湿度,
            ImportRoomCols.人員, ImportRoomCols.設計外気量,
        };

        private readonly string dir = Path.Combine(Path.GetTempPath(), "textimp-" + Path.GetRandomFileName());
        private readonly BindManager bm;

        public TextDataImportTests()
        {
            bm = ImportDocument.Open(dir, doc =>
            {
                doc.Rooms.Add(new Room { ID = 1, ViewOrder = 1, FloorName = "1F", Number = "101", Name = "旧事務室", ZoneID = 2, FloorHeight = 4.0m, Area = 10 });
                doc.Rooms.Add(new Room { ID = 2, ViewOrder = 2, FloorName = "2F", Number = "201", Name = "会議室", ZoneID = 2, FloorHeight = 4.0m });
            });
        }

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        private string write(string text, Encoding encoding)
        {
            string path = Path.Combine(dir, Path.GetRandomFileName() + ".csv");
            File.WriteAllText(path, text, encoding);
            return path;
        }

        /// <summary>the view model after ReadFile on <paramref name="path"/> with the given preset</summary>
        private TextDataImport read(string path, int headerRows, ImportTeams target, Encoding encoding, string delimiter = ",", string newLine = "\r\n")
        {
            var vm = (TextDataImport)FormatterServices.GetUninitializedObject(typeof(TextDataImport));
            vm.BM = bm;
            int maxCols = 0;
            var records = CsvRawReader.ReadRecordsAsFields(path, encoding, delimiter, newLine, false, (cols, row) => maxCols = cols);
            vm.ReadItemList = new ObservableCollection<TextDataImport.Room>();
            vm.ReadItemList.Add(new TextDataImport.Room { Values = Enumerable.Range(0, maxCols).Select(i => i < columns.Length ? columns[i].DisplayName() : ImportRoomCols.なし.DisplayName()).ToList() });
            foreach (var r in records)
            {
                vm.ReadItemList.Add(new TextDataImport.Room { Values = Enumerable.Range(0, maxCols).Select(i => i < r.Length ? r[i] : "").ToList() });
            }
            set(vm, "selectedRoomColList", columns.Take(maxCols).ToList());
            set(vm, "selectedHeaderRowCount", headerRows);
            vm.SelectedImportTeams = target;
            call(vm, "CreateImportRoomInfoList");
            return vm;
        }

        private static void set(object o, string field, object value) => o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

        private static void call(object o, string method, params object[] args) => o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        /// <summary>
        /// The overwrite part of UpdateRoom; returns the rows that would be added. The room name
        /// check (RoomRegist.DoCheck) is off: it only asks, by message box, when a registered name
        /// is cleared, which no row here does.
        /// </summary>
        private List<ImportRoomInfo> overwrite(TextDataImport vm)
        {
            var rooms = bm.PageData.RoomRegist.Room.RoomItemSource;
            var (existRooms, noneRooms) = TextDataImport.GetMatchRooms(vm.ImportRoomInfoList, rooms, vm.SelectedImportTeams);
            RoomRegist.DoCheck = false;
            try
            {
                foreach (var info in existRooms)
                {
                    var room = rooms.First(x => x.ID == info.Room.ID);
                    call(vm, "UpdateRoomInfo", info, room);
                    call(vm, "UpdateIndoorCondition", info, room);
                    call(vm, "UpdateCalcCondition", info, room);
                }
            }
            finally
            {
                RoomRegist.DoCheck = true;
            }
            return noneRooms;
        }

        private const string csv =
            "階,番号,室名,面積,階高,夏DB,夏RH,冬DB,冬RH,人員,外気量\r\n" +
            "1F,101,\"事務室,北\",50.123,3.5,26,50,22,40,8,300\r\n" +
            "2F,201,会議室,abc,3.2,27.46,55,20,35,x,\r\n" +
            "\r\n" +
            "3F,301\r\n";

        [Fact]
        public void ShiftJisFileOverwritesMatchingRoomsAndLeavesTheRestToBeAdded()
        {
            var vm = read(write(csv, Encoding.GetEncoding("shift_jis")), 1, ImportTeams.階_番号_上書き, Encoding.GetEncoding("shift_jis"));

            // the blank line is no room; the short row is one
            Assert.Equal(new[] { "101", "201", "301" }, vm.ImportRoomInfoList.Select(x => x.Room.Number));
            var added = overwrite(vm);
            Assert.Equal("301", Assert.Single(added).Room.Number);

            var rooms = bm.PageData.RoomRegist.Room.RoomItemSource;
            var r101 = rooms.Single(x => x.ID == 1);
            Assert.Equal("事務室,北", r101.Name);
            // area rounded up to 2 places, kept as the area expression
            Assert.Equal("50.13", r101.AreaExpression);
            Assert.Equal(3.5m, r101.FloorHeight);
            // 26℃ 50% / 22℃ 40% is master indoor condition 1 (標準)
            Assert.Equal(1, r101.IndoorConditionRoomID);
            Assert.Equal(8m, r101.HumanLoadPeopleCount);
            Assert.True(r101.OutdoorAirDesignIsDirect);
            Assert.Equal(300m, r101.OutdoorAirDesign);

            // the bad row: cells that are no numbers are taken as blank
            var r201 = rooms.Single(x => x.ID == 2);
            Assert.Equal("会議室", r201.Name);
            Assert.Null(r201.AreaExpression);
            Assert.Null(r201.HumanLoadPeopleCount);
            Assert.Equal(3.2m, r201.FloorHeight);
            // 27.46 is rounded to 27.5; no master row has these four values
            Assert.Equal(27.5m, r201.IndoorConditionSummerDB);
            Assert.Equal(0, r201.IndoorConditionRoomID);
        }
    
        [Fact]
        public void ReaderKeepsQuotedDelimitersLineBreaksAndQuotesInOneCell()
        {
            string path = write("階\t室名\r\n1F\t\"A\t\"\"B\"\"\nC\"\t余り\n2F", new UTF8Encoding(false));
            int maxCols = 0;
            long rows = 0;
            var records = CsvRawReader.ReadRecordsAsFields(path, Encoding.UTF8, "\t", "\n", false, (c, r) => { maxCols = c; rows = r; });

            // with LF as the line break the CR stays in the cell; the last line needs no break
            Assert.Equal(new[] { "階", "室名\r" }, records[0]);
            Assert.Equal(new[] { "1F", "A\t\"B\"\nC", "余り" }, records[1]);
            Assert.Equal(new[] { "2F" }, records[2]);
            Assert.Equal(3, maxCols);
            Assert.Equal(3L, rows);
        }

        [Fact]
        public void AQuoteLeftOpenTakesTheRestOfTheFileIntoOneCell()
        {
            string path = write("1F,\"事務室\r\n2F,会議室\r\n", Encoding.UTF8);
            var records = CsvRawReader.ReadRecordsAsFields(path, Encoding.UTF8, ",", "\r\n", false);
            Assert.Equal(new[] { "1F", "事務室\r\n2F,会議室\r\n" }, Assert.Single(records));
        }

        [Fact]
        public void FloorAndNameMatchEveryRoomOfThatNameAndAddAllAddsEverything()
        {
            var rooms = new List<RoomDc>
            {
                new RoomDc { ID = 12, FloorName = "1F", Number = "101", Name = "会議室" },
                new RoomDc { ID = 15, FloorName = "1F", Number = "102", Name = "会議室" },
                new RoomDc { ID = 16, FloorName = "2F", Number = "201", Name = "会議室" },
                new RoomDc(),
            };
            var rows = new List<ImportRoomInfo>
            {
                new ImportRoomInfo(new Room { FloorName = "1F", Number = "109", Name = "会議室" }),
                new ImportRoomInfo(new Room { FloorName = "3F", Number = "101", Name = "会議室" }),
            };

            var (exist, none) = TextDataImport.GetMatchRooms(rows, rooms, ImportTeams.階_室名_上書き);
            Assert.Equal(new[] { 12, 15 }, exist.Select(x => x.Room.ID));
            Assert.All(exist, x => Assert.Equal("109", x.Room.Number));
            Assert.Equal("3F", Assert.Single(none).Room.FloorName);

            (exist, none) = TextDataImport.GetMatchRooms(rows, rooms, ImportTeams.階_番号_室名_上書き);
            Assert.Empty(exist);
            Assert.Equal(2, none.Count);

            (exist, none) = TextDataImport.GetMatchRooms(rows, rooms, ImportTeams.すべて追加);
            Assert.Empty(exist);
            Assert.Equal(2, none.Count);
        }

        [Fact]
        public void OverwriteKeepsTheNumberAndVentilationCountWhenTheirColumnsAreNotMapped()
        {
            var vm = read(write("1F,999,旧事務室\r\n", Encoding.UTF8), 0, ImportTeams.階_室名_上書き, Encoding.UTF8);
            set(vm, "selectedRoomColList", new List<ImportRoomCols> { ImportRoomCols.階, ImportRoomCols.なし, ImportRoomCols.室名 });
            call(vm, "CreateImportRoomInfoList");
            var room = bm.PageData.RoomRegist.Room.RoomItemSource.Single(x => x.ID == 1);
            room.OutdoorAirTimes = 2m;

            Assert.Empty(overwrite(vm));
            Assert.Equal("101", room.Number);
            Assert.Equal(2m, room.OutdoorAirTimes);
        }
    }
}

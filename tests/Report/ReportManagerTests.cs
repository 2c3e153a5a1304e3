using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc.CalcLoadValue;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.ExBook.AS;
using ClosedXML.Excel;
using Xunit;
using static Belnedex.CommonEntity.Building;
using RoomRegistData = Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.RoomRegist;
using RoomDc = Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.RoomDc;

namespace Brarerex.Tests.Report
{
    /// <summary>
    /// The Excel report of a calculated document, written by the program's report sheet classes
    /// (Belnedex.Brarerex.AcLoad7 Model/Logic/IO/Print) on the shipped template through Belnedex.ExBook.AS and the Aspose.Cells
    /// stand-in, and read back with ClosedXML.
    /// ReportManager.TryOutputExcelFileItems runs its work behind a WPF progress window, and each of
    /// its file-writing methods (outputExcelFile, createFile, updateSheets) holds a WPF MessageBox
    /// call on its error path, so Mono cannot compile them. write() takes createFile's steps in
    /// its order and calls ReportManager's own header and margin step.
    /// </summary>
    [Collection("DocumentManager file paths")]
    public class ReportManagerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "treport-" + Path.GetRandomFileName());
        private readonly string _template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Alm PrintBook.xlsx");
        // each written sheet's template sheet and the page orientation its sheet class laid it out in
        private readonly Dictionary<string, string> _templateSheet = new Dictionary<string, string>();
        private readonly Dictionary<string, ExSheet.PageOrientations> _orientation = new Dictionary<string, ExSheet.PageOrientations>();

        public ReportManagerTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private static string masterPath([CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "BrarerexAL", "AlmConstantData.json");
        }

        /// <summary>
        /// A new document from the master data (district 東京, building of reinforced concrete) with
        /// office rooms of 100 m² (101, 102, …) in zone "1F 系統", each with a south RC wall of 10 × 3.5 m
        /// holding an 8 × 1.5 m glass, lighting 20 W/m², 0.15 people/m², office machines 10 W/m² at
        /// 0.5, a large machine of 1000 W at 0.8, other loads of 300 W SH and 100 W LH and 25 m³/h of
        /// outdoor air a person; then the load calculation as BindManager.SetDocData runs it. The
        /// BindManager the sheets read holds this document.
        /// Shaded, room 101 has that wall and glass facing N, NE, E, SE and S, each glass under eaves
        /// "庇1" and behind louver "ルーバー1" (the room page opens the eaves cell on window rows only).
        /// </summary>
        private AlmDocument calculatedDocument(int roomCount = 1, bool shaded = false)
        {
            DocumentManager.SetFilePaths(masterPath(), Path.Combine(_dir, "AlmVariableData.json"), Path.Combine(_dir, "AlmSettings.json"));
            var dm = new DocumentManager("treport");
            Assert.True(dm.TryLoad(""));
            AlmDocument doc = dm.DocData;
            CopyAlmData.CopyConstToDoc(dm.MasterData, doc);
            doc.Zones.Clear();
            doc.BuildingInfo.Subject = "新庁舎";
            doc.BuildingInfo.Location = "東京都";
            doc.BuildingInfo.Writer = "設計 太郎";
            doc.BuildingInfo.BuildingStructureType = BuildingStructureTypes.鉄筋コンクリート造;
            doc.Structures.AddRange(dm.MasterData.Structures.Where(x => x.ID == 1 || x.ID == 11));
            doc.Zones.Add(new Zone { ID = 1, ViewOrder = 1, Name = "1F 系統" });
            if (shaded)
            {
                doc.WindowRoofs.Add(new WindowRoof { ID = 1, ViewOrder = 1, Name = "庇1", RoofType = WindowRoofType.ひさし_左袖壁_右袖壁, Bd1 = 300, BOfSmall = 2000, Bd2 = 300, HofLarge = 1500, Hd = 200, HofSmall = 300, V1 = 500, V2 = 500, W = 600 });
                doc.WindowRoofs.Add(new WindowRoof { ID = 2, ViewOrder = 2, Name = "ルーバー1", RoofType = WindowRoofType.ルーバー, WLouver = 100, DLouver = 300, LLouver = 200 });
            }
            var bm = new BindManager("") { DocData = doc, MasterData = dm.MasterData, UserData = dm.UserData, Settings = dm.Settings };
            for (int id = 1; id <= roomCount; id++)
            {
                var room = new Room
                {
                    ID = id, ViewOrder = id, Number = (100 + id).ToString(), FloorName = "1F", Name = "事務室", ZoneID = 1, RoomCount = 1,
                    Area = 100, Volume = 270, CeilingHeight = 2.7m, FloorHeight = 3.5m, C_IsAirCondition = true,
                    IndoorConditionRoomID = 1, IndoorConditionSummerDB = 26, IndoorConditionSummerRH = 50, IndoorConditionSummerH = 52.7m, IndoorConditionSummerX = 0.0104m,
                    IndoorConditionWinterDB = 22, IndoorConditionWinterRH = 40, IndoorConditionWinterH = 38.7m, IndoorConditionWinterX = 0.0065m,
                    LightingLoadPowerConsumptionPerSquareMeter = 20, HumanLoadPeopleDensity = 0.15m, HumanLoadSH = 62, HumanLoadLH = 57, OutdoorAirPerPpeople = 25,
                    OtherLoadOAPowerConsumption = 10, OtherLoadOALoadRate = 0.5m, OtherLoadLargePowerConsumption = 1000, OtherLoadLargeLoadRate = 0.8m, OtherLoadSH = 300, OtherLoadLH = 100,
                    SHLoadCorrectionCoefSummarMargin = 1.1m, SHLoadCorrectionCoefSummerFun = 1.0m, SHLoadCorrectionCoefSummarIntermittent = 1.0m,
                    SHLoadCorrectionCoefWinterMargin = 1.1m, SHLoadCorrectionCoefWinterIntermittent = 1.0m,
                    // as the room grid gives a room whose name is entered: the master's direction coefficients
                    DirectionCoefCsv = new RoomDc { Name = "事務室" }.DirectionCoefCsv,
                };
                doc.Rooms.Add(room);
                DirectionTypes[] directions = shaded && id == 1 ? new[] { DirectionTypes.N, DirectionTypes.NE, DirectionTypes.E, DirectionTypes.SE, DirectionTypes.S } : new[] { DirectionTypes.S };
                var parts = directions.SelectMany((direction, i) => new[]
                {
                    new RoomStructure { ID = 2 * i + 1, ViewOrder = 2 * i + 1, StructureID = 11, StructureType = ComponentTypes.外壁, Width = 10, Height = 3.5m, Area = 35, GlassArea = 12, Total = 23, Direction = direction },
                    new RoomStructure { ID = 2 * i + 2, ViewOrder = 2 * i + 2, StructureID = 1, StructureType = ComponentTypes.窓ガラス, Width = 8, Height = 1.5m, Area = 12, Total = 12, Direction = direction, WindowRoofID = shaded ? 1 : 0, LouverID = shaded ? 2 : 0 },
                });
                foreach (RoomStructure part in parts)
                {
                    part.RoomID = id;
                    part.IsEnabled = true;
                    part.Structure = doc.Structures.Single(x => x.ID == part.StructureID);
                    doc.RoomStructures.Add(part);
                    room.RoomStructures.Add(part);
                }
            }

            new RefreshValueClass(doc, dm.MasterData).RoomRefreshValue();
            new WindowRoofSGClass(doc).Calc();
            new LoadValuesAtRoomClass(doc, ETDRoomTempType.室温26).Calc();
            new LoadValuesAtZoneClass(doc).Calc();

            bm.PageData.RoomRegist = new RoomRegistData();
            return doc;
        }

        /// <summary>
        /// createFile's steps: every report sheet fills its template sheet, the sheets it names
        /// count with their pages, a report sheet that names none leaves the book, template sheets
        /// without pages are removed and the rest get the header and margins; then the book is saved.
        /// </summary>
        private string write(ReportBook book)
        {
            ReportSheetLoadCalcList.OutputBookCount = 0;
            book.Open();
            var pageCounts = new Dictionary<string, int>();
            foreach (ReportSheet sheet in book.Sheets().ToList())
            {
                sheet.UpdateSheet(book.ExBook.Sheets[sheet.SheetName]);
                foreach (string name in sheet.sheetNames)
                {
                    pageCounts[name] = book.ExBook.Sheets.First(x => x.Text == name).PageCount;
                    _templateSheet[name] = sheet.SheetName;
                }
                if (sheet.sheetNames.Count == 0)
                {
                    book.Remove(sheet);
                }
            }
            MethodInfo headerAndMargin = typeof(ReportManager).GetMethod("setSheetHeaderAndMargin", BindingFlags.NonPublic | BindingFlags.Static);
            for (int i = book.ExBook.Sheets.Count - 1; i >= 0; i--)
            {
                if (!pageCounts.ContainsKey(book.ExBook.Sheets[i].Text))
                {
                    book.ExBook.Sheets.RemoveAt(i);
                    continue;
                }
                headerAndMargin.Invoke(null, new object[] { book.ExBook.Sheets[i] });
                _orientation[book.ExBook.Sheets[i].Text] = book.ExBook.Sheets[i].PageOrientation;
            }
            book.SetActiveSheetNo(0);
            string path = Path.Combine(_dir, book.GetOutputFileName());
            book.ExBook.SaveAs(path);
            Assert.Empty(book.ExBook.Errors);
            book.Close();
            return path;
        }

        /// <summary>
        /// A book on a copy of the template: the shading and orientation sheets read their diagrams
        /// beside the template and SetRangeImage saves them again, which Mono's System.Drawing cannot
        /// do for a metafile, so bitmaps stand in.
        /// </summary>
        private ReportBook bookWithDiagrams(string outputName)
        {
            string bookTemplate = Path.Combine(_dir, Path.GetFileName(_template));
            File.Copy(_template, bookTemplate);
            foreach (string diagram in Directory.GetFiles(Path.GetDirectoryName(_template), "*.emf"))
            {
                using (var bitmap = new System.Drawing.Bitmap(8, 8))
                {
                    bitmap.Save(Path.Combine(_dir, Path.GetFileName(diagram)), System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            return new ReportBook(bookTemplate, outputName);
        }

        /// <summary>
        /// The cell of a "#key" in a template sheet.
        /// </summary>
        private IXLCell cell(IXLWorksheet sheet, string templateSheet, int key)
        {
            using (var template = new XLWorkbook(_template))
            {
                IXLAddress address = template.Worksheet(templateSheet).CellsUsed().First(c => c.GetString() == "#" + key).Address;
                return sheet.Cell(address.RowNumber, address.ColumnNumber);
            }
        }

        [Fact]
        public void ACalculatedDocumentIsWrittenWithItsSheetsAndValues()
        {
            AlmDocument doc = calculatedDocument();
            var pageNumber = new PageNumber();
            var rooms = new List<int> { 1 };
            var book = new ReportBook(_template, "新庁舎 負荷計算書.xlsx");
            book.AddRange(new List<ReportSheet>
            {
                new ReportSheetCover(pageNumber),
                new ReportSheetLoadCalcList(pageNumber, false, rooms),
                new ReportSheetAggregateList(pageNumber, false, new List<int> { 1 }),
                new ReportSheetRoomRegistList(pageNumber, RoomPrintFormType.寸法_設計用屋内条件, rooms),
            });

            string saved = write(book);

            LoadValue indoor = doc.RoomLoads.Single().LoadCategory.Single().LoadValue.IndoorLoadTotal;
            using (var report = new XLWorkbook(saved))
            {
                Assert.Equal(new[] { "表紙", "熱負荷計算書 1", "熱負荷集計", "室登録一覧 寸法・設計用屋内条件" }, report.Worksheets.Select(s => s.Name));
                Assert.Equal("新庁舎", cell(report.Worksheet("表紙"), "表紙", 1).GetString());
                Assert.Equal("所在地: 東京都", cell(report.Worksheet("表紙"), "表紙", 2).GetString());

                // the room's load sheet: room, zone, area, the wall's net area (35 − 12 m²),
                // lighting 100 m² × 20 W = 2000 W and people ceil(100 × 0.15) = 15 × 62 W = 930 W
                IXLWorksheet load = report.Worksheet("熱負荷計算書 1");
                Assert.Equal("事務室", cell(load, "熱負荷計算書", 3).GetString());
                Assert.Equal("1F 系統", cell(load, "熱負荷計算書", 4).GetString());
                Assert.Equal(100, cell(load, "熱負荷計算書", 6).GetDouble());
                Assert.Equal(23, cell(load, "熱負荷計算書", 104).GetDouble());
                Assert.Equal(2000, cell(load, "熱負荷計算書", 171).GetDouble());
                Assert.Equal(930, cell(load, "熱負荷計算書", 182).GetDouble());

                // the zone aggregate: the zone, the room's row with 15 people, design outdoor air
                // 15 × 25 = 375 → 400 m³/h (steps of 100) and the room's indoor load at 14時
                IXLWorksheet aggregate = report.Worksheet("熱負荷集計");
                Assert.Equal("1F 系統", cell(aggregate, "熱負荷集計", 1).GetString());
                Assert.Equal("事務室", cell(aggregate, "熱負荷集計", 13).GetString());
                Assert.Equal(15, cell(aggregate, "熱負荷集計", 17).GetDouble());
                Assert.Equal(400, cell(aggregate, "熱負荷集計", 18).GetDouble());
                Assert.True(indoor.SummerSH.At14 > 0);
                Assert.Equal((double)indoor.SummerSH.At14, cell(aggregate, "熱負荷集計", 23).GetDouble());

                IXLWorksheet regist = report.Worksheet("室登録一覧 寸法・設計用屋内条件");
                Assert.Equal("101", cell(regist, "室登録一覧 寸法・設計用屋内条件(空調室有り)", 2).GetString());
                Assert.Equal(26, cell(regist, "室登録一覧 寸法・設計用屋内条件(空調室有り)", 22).GetDouble());
            }
        }

        [Fact]
        public void ASheetWithNoPagesIsRemoved()
        {
            calculatedDocument();
            var pageNumber = new PageNumber();
            var book = new ReportBook(_template, "負荷計算書.xlsx");
            // no room chosen for the load sheets
            var loadSheet = new ReportSheetLoadCalcList(pageNumber, false, new List<int>());
            book.AddRange(new List<ReportSheet> { new ReportSheetCover(pageNumber), loadSheet });

            string saved = write(book);

            Assert.DoesNotContain(loadSheet, book.Sheets());
            using (var report = new XLWorkbook(saved))
            {
                Assert.Equal(new[] { "表紙" }, report.Worksheets.Select(s => s.Name));
            }
        }

        [Fact]
        public void TenRoomsGoOnALoadSheetOnePageEach()
        {
            calculatedDocument(11);
            var book = new ReportBook(_template, "負荷計算書.xlsx");
            book.AddRange(new List<ReportSheet> { new ReportSheetLoadCalcList(new PageNumber(), false, Enumerable.Range(1, 11).ToList()) });

            string saved = write(book);

            using (var report = new XLWorkbook(saved))
            {
                // (each copy goes in right after the template sheet, so the later sheet comes first)
                Assert.Equal(new[] { "熱負荷計算書 1-10", "熱負荷計算書 11" }, report.Worksheets.Select(s => s.Name).OrderBy(x => x, StringComparer.Ordinal));
                IXLWorksheet first = report.Worksheet("熱負荷計算書 1-10");
                Assert.Equal(9, first.PageSetup.RowBreaks.Count);
                int pageRows = first.PageSetup.RowBreaks[0];
                Assert.Equal("101", cell(first, "熱負荷計算書", 2).GetString());
                Assert.Equal("110", first.Cell(cell(first, "熱負荷計算書", 2).Address.RowNumber + 9 * pageRows, cell(first, "熱負荷計算書", 2).Address.ColumnNumber).GetString());
                Assert.Equal("111", cell(report.Worksheet("熱負荷計算書 11"), "熱負荷計算書", 2).GetString());
            }
        }

        [Fact]
        public void TheDesignConditionsShowTheLoadSheetsLoadsTheEavesOfTheWindowsHaveTheirBlocksAndTheStructureIsNamed()
        {
            AlmDocument doc = calculatedDocument(1, true);
            var pageNumber = new PageNumber();
            var rooms = new List<int> { 1 };
            var book = bookWithDiagrams("負荷計算書.xlsx");
            book.AddRange(new List<ReportSheet>
            {
                new ReportSheetAngleList(pageNumber),
                new ReportSheetSGList(pageNumber, rooms),
                new ReportSheetLoadCalcList(pageNumber, false, rooms),
                new ReportSheetRoomConditionList(pageNumber, rooms),
            });

            string saved = write(book);

            using (var report = new XLWorkbook(saved))
            {
                // 各室設計条件: room 101's loads at their maximum are those its 熱負荷計算書 shows:
                // lighting 2000 W, people 15 × 57 = 855 W LH and 15 × 62 = 930 W SH, other loads
                // 100 W LH and 300 W SH, machines 500 + 800 + 300 = 1600 W SH
                IXLWorksheet load = report.Worksheet("熱負荷計算書 1");
                IXLWorksheet condition = report.Worksheet("各室設計条件");
                Assert.Equal("101", cell(condition, "各室設計条件", 12).GetString());
                foreach (var (shown, onLoadSheet, value) in new[] { (38, 171, 2000), (25, 181, 855), (26, 182, 930), (57, 212, 100), (58, 213, 300) })
                {
                    Assert.Equal(value, cell(load, "熱負荷計算書", onLoadSheet).GetDouble());
                    Assert.True(cell(condition, "各室設計条件", shown).GetDouble() == value, "各室設計条件 #" + shown + ": " + cell(condition, "各室設計条件", shown).GetString());
                }
                Assert.Equal(cell(load, "熱負荷計算書", 202).GetDouble() + cell(load, "熱負荷計算書", 207).GetDouble() + cell(load, "熱負荷計算書", 213).GetDouble(), cell(condition, "各室設計条件", 59).GetDouble());
                Assert.Equal(1600, cell(condition, "各室設計条件", 59).GetDouble());

                // SG(ひさし): the eaves of the windows get a block for each direction, with the SG the
                // glass calculation reads
                const string eaves = "ガラス面日射面積率(SG)の算定(ひさし)";
                IXLWorksheet sg = report.Worksheet(eaves);
                Assert.Equal("庇1", cell(sg, eaves, 1).GetString());
                Assert.Equal("N", cell(sg, eaves, 2).GetString());
                Assert.Equal((double)doc.GetSG(1, DirectionTypes.N, 0).Value, cell(sg, eaves, 131).GetDouble());
                Assert.Equal("S", cell(sg, eaves, 2).CellBelow(13).GetString());

                // 構造: the building's structure alone
                Assert.Equal("鉄筋コンクリート造", cell(report.Worksheet("建物方位・太陽位置図"), "建物方位・太陽位置図", 5).GetString());
            }
        }

        [Fact]
        public void EachSheetIsOnThePaperItsClassLaysOutAndNoValueCoversACaption()
        {
            calculatedDocument(2, true);
            var pageNumber = new PageNumber();
            var rooms = new List<int> { 1, 2 };
            var book = bookWithDiagrams("負荷計算書.xlsx");
            book.AddRange(new List<ReportSheet>
            {
                new ReportSheetSGList(pageNumber, rooms),
                new ReportSheetSGLouverList(pageNumber, rooms),
                new ReportSheetLoadCalcList(pageNumber, false, rooms),
                new ReportSheetAggregateList(pageNumber, false, new List<int> { 1 }),
                new ReportSheetAngleList(pageNumber),
                new ReportSheetTempList(pageNumber),
                new ReportSheetRoomConditionList(pageNumber, rooms),
                new ReportSheetRoomDraftList(pageNumber, rooms),
                new ReportSheetRoomRegistList(pageNumber, RoomPrintFormType.計算条件, rooms),
                new ReportSheetRoomStructureList(pageNumber, rooms),
            });

            string saved = write(book);

            Assert.Contains(ExSheet.PageOrientations.Landscape, _orientation.Values);
            Assert.Contains(ExSheet.PageOrientations.Portrait, _orientation.Values);
            using (var template = new XLWorkbook(_template))
            using (var report = new XLWorkbook(saved))
            {
                // the fifth direction's shading block opens the second row of blocks, one block height lower
                foreach (var sg in new[] { ("ガラス面日射面積率(SG)の算定(ひさし)", 13), ("ガラス面日射面積率(SG)の算定(ルーバー)", 5) })
                {
                    Assert.Equal("S", cell(report.Worksheet(sg.Item1), sg.Item1, 2).CellBelow(sg.Item2).GetString());
                }
                foreach (IXLWorksheet sheet in report.Worksheets)
                {
                    // landscape paper exactly where the sheet class rotates the margins for landscape
                    Assert.True((sheet.PageSetup.PageOrientation == XLPageOrientation.Landscape) == (_orientation[sheet.Name] == ExSheet.PageOrientations.Landscape), sheet.Name);
                    // the captions and labels under the title are still there on the first page
                    foreach (IXLCell caption in template.Worksheet(_templateSheet[sheet.Name]).CellsUsed().Where(c => c.Address.RowNumber > 1 && !c.GetString().StartsWith("#")))
                    {
                        IXLCell written = sheet.Cell(caption.Address.RowNumber, caption.Address.ColumnNumber);
                        Assert.True(written.GetString() == caption.GetString(), sheet.Name + "!" + caption.Address + " " + caption.GetString() + ": " + written.GetString());
                    }
                }
            }
        }
    }
}

/*
 * Writes one of two Excel report variants listing a building's enabled structural elements with
 * their heat-load inputs: outer walls, roofs, floors, parapets and partitions, or window glass,
 * inner walls and underground walls. The constructor fixes the variant and the sheet name.
 * UpdateSheet then sends the sheet to the matching writer. Each writer first calls
 * getStructureETDInfos to collect, filter, de-duplicate and sort rows from BM.DocData, then writes
 * one sheet row per entry, reading the room and its load result again for each row. Row positions
 * are offsets from the first data row, and AddPage runs whenever the next offset would pass the
 * last usable row.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.CommonEntity.Building;
using Belnedex.ExBook.AS;
using System.Windows.Forms;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Belnedex.Brarerex.AcLoad.Common;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;
using MessageBox = System.Windows.MessageBox;
using Belnedex.Brarerex.AcLoad6.Model.Logic;
using AlriDex.WPF.Common.Utility;
using AlriDex.WPF.BrarerexAL;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    public class ReportSheetStructureLoadList : ReportSheet
    {
        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Holds one output row, gathered from a room, its structure and its load result. Because
        /// it is a struct holding arrays, copies share the K, SC and RoomTempDB arrays.
        /// default(RoomStructureInfoType) would leave those arrays null, so instances are built
        /// through the constructor.
        /// </summary>
        private struct RoomStructureInfoType
        {
            public string FloorName;
            public DirectionTypes Direction;
            public ComponentTypes Structure;
            public Belnedex.Brarerex.AcLoad6.Model.ETDWallType ETDWallType;
            public string StructureName;
            public string GlassName;
            /// <summary>
            /// Indexed by (int)SeasonType.SUMMER and (int)SeasonType.WINTER, and filled from the
            /// structure's seasonal K, with a missing value stored as 0.
            /// </summary>
            public decimal[] K;
            /// <summary>
            /// The summer entry comes from BlindSC(false) and the winter entry from BlindSC(true);
            /// these values feed the de-duplication key and are not written to the sheet.
            /// </summary>
            public decimal[] SC;
            /// <summary>
            /// Holds the indoor dry-bulb temperature per season for the de-duplication key; the
            /// writers read the temperature from the room again.
            /// </summary>
            public decimal[] RoomTempDB;
            public int NonAirconNextRoomID;
            public Belnedex.Brarerex.AcLoad6.Model.UndergroundDepthType UndergroundDepthID;
            /// <summary>
            /// Copied from the load result's WINTER_T24 Dt for the de-duplication key; the writers
            /// look the load entry up again instead of using this value.
            /// </summary>
            public decimal? WinterDt;
            public decimal? DirectionCoef;
            /// <summary>
            /// Holds the room structure's ViewOrder; the writers pair it with Direction to find the
            /// matching StructureLoad entry.
            /// </summary>
            public int RoomStructureID;
            public int RoomID;
            /// <summary>
            /// Used as the last tie-breaker when sorting rows.
            /// </summary>
            public int RoomViewOrder;

            /// <summary>
            /// Allocates the three two-element seasonal arrays and sets every other field to an
            /// empty, zero or Undefined value, which the caller then overwrites.
            /// </summary>
            public RoomStructureInfoType(string floorName = "")
            {
                FloorName = floorName;
                Direction = DirectionTypes.北;
                Structure = ComponentTypes.Undefined;
                ETDWallType = Belnedex.Brarerex.AcLoad6.Model.ETDWallType.Undefined;
                StructureName = "";
                GlassName = "";
                K = new decimal[2];
                SC = new decimal[2];
                RoomTempDB = new decimal[2];
                NonAirconNextRoomID = 0;
                UndergroundDepthID = Belnedex.Brarerex.AcLoad6.Model.UndergroundDepthType.Undefined;
                WinterDt = 0;
                DirectionCoef = 0;
                RoomStructureID = 0;
                RoomID = 0;
                RoomViewOrder = 0;
            }
        }

        /// <summary>
        /// Cell identifiers passed to ExSheet.GetRow and SetValue for the outer-structure sheet; 階
        /// also marks the first data row and 最終行 the last usable row in the paging check.
        /// </summary>
        private enum outerXlCell
        {
            階 = 11,
            方位 = 12,
            種類 = 13,
            記号 = 14,
            壁タイプ = 15,
            夏_K = 16,
            夏_室内温度 = 17,
            夏_ETD_9 = 18,
            夏_ETD_12 = 19,
            夏_ETD_14 = 20,
            夏_ETD_16 = 21,
            冬_K = 22,
            冬_室内温度 = 23,
            冬_Δt = 24,
            冬_方位係数 = 25,

            // Format
            最終行 = 100, // 安全のため
        }

        /// <summary>
        /// Uses the same numbering as outerXlCell, but id 15 holds condition text (glass name,
        /// neighbouring room or underground depth) instead of the ETD wall type.
        /// </summary>
        private enum glassInnerXlCell
        {
            階 = 11,
            方位 = 12,
            種類 = 13,
            記号 = 14,
            条件 = 15,
            夏_K = 16,
            夏_室内温度 = 17,
            夏_Δt_9 = 18,
            夏_Δt_12 = 19,
            夏_Δt_14 = 20,
            夏_Δt_16 = 21,
            冬_K = 22,
            冬_室内温度 = 23,
            冬_Δt = 24,
            冬_方位係数 = 25,

            // Format
            最終行 = 100, // 安全のため
        }

        /// <summary>
        /// Chooses which structure kinds are listed and which writer runs; the constructor
        /// overwrites this default.
        /// </summary>
        protected PrintRoomStructureType type = Model.PrintRoomStructureType.外壁_屋根_床_パラペット_間仕切壁;
        /// <summary>
        /// Room IDs whose structures are listed; null means every room.
        /// </summary>
        private List<int> outputRooms;

        public ReportSheetStructureLoadList(PageNumber pageNumber, PrintRoomStructureType type, List<int> outputRooms = null)
        : base(pageNumber)
        {
            this.type = type;
            // Any value other than the outer-structure variant selects the glass and inner-wall
            // sheet name, matching the else branch in UpdateSheet.
            if (type == PrintRoomStructureType.外壁_屋根_床_パラペット_間仕切壁)
            {
                _sheetName = Constant.ExcelSheetName(Belnedex.Brarerex.AcLoad6.Model.ExcelSheet.構造体);
            }
            else    // (type == Model.PrintRoomStructureType.窓ガラス_内壁)
            {
                _sheetName = Constant.ExcelSheetName(Belnedex.Brarerex.AcLoad6.Model.ExcelSheet.ガラス内壁);
            }
            this.outputRooms = outputRooms;
        }

        /// <summary>
        /// シートを更新(Excel出力時)
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns >シートが１枚以上の時はtrue</returns>
        public override bool UpdateSheet(ExSheet sheet)
        {
            // Both writers add _sheetName to sheetNames before returning it, so the count tested
            // here is at least one once they finish.
            if (this.type == PrintRoomStructureType.外壁_屋根_床_パラペット_間仕切壁)
            {
                List<string> newSheetNames = this.updateOuterSheet(sheet);
                return 0 < newSheetNames.Count;
            }
            else
            {
                List<string> newSheetNames = this.updateGlassInnerSheet(sheet);
                return 0 < newSheetNames.Count;
            }
        }

        /// <summary>
        /// シートを更新
        /// </summary>
        /// <param name="sheet">更新対象</param>
        /// <returns></returns>
        private List<string> updateOuterSheet(ExSheet sheet)
        {
            logger.Info(LogUtility.GetStartLog(""));

            // Records this sheet's name before any rows are written, so the name is registered
            // even when no structures qualify.
            sheetNames.Add(_sheetName);

            // This is the offset from the first data row on the current page; SetValue takes this
            // offset rather than an absolute row.
            int rowCount = 0;

            // Excel帳票記載順にソート
            List<RoomStructureInfoType> roomStructureInfos = this.getStructureETDInfos();

            if (0 < roomStructureInfos.Count)
            {
                // GetRow turns the cell identifiers into sheet rows; these bounds are needed only
                // when there is something to write.
                int startRow = sheet.GetRow((int)outerXlCell.階);
                int endRow = sheet.GetRow((int)outerXlCell.最終行);

                foreach (RoomStructureInfoType roomStructureInfo in roomStructureInfos)
                {
                    // If startRow were 20 and endRow 49, offsets 0 to 29 would fit; at offset 30,
                    // 20 + 30 = 50 exceeds 49, so a page is added and writing restarts at offset
                    // 0.
                    if (startRow + rowCount > endRow)
                    {
                        // ページ追加
                        rowCount = 0;
                        this.AddPage(sheet);
                    }

                    // The room is read again to print its indoor dry-bulb temperatures, with 0
                    // written for a season that has no value.
                    var room = BM.DocData.ReadRoom(roomStructureInfo.RoomID);

                    // 階名
                    sheet.SetValue((int)outerXlCell.階, rowCount, 0, roomStructureInfo.FloorName);

                    // 方位
                    sheet.SetValue((int)outerXlCell.方位, rowCount, 0, Constant.DirectionTypeName(roomStructureInfo.Direction));

                    // 種類
                    sheet.SetValue((int)outerXlCell.種類, rowCount, 0, Constant.WallTypeName(roomStructureInfo.Structure));

                    // 記号
                    sheet.SetValue((int)outerXlCell.記号, rowCount, 0, roomStructureInfo.StructureName);

                    // ETD壁タイプ
                    if (roomStructureInfo.ETDWallType != Belnedex.Brarerex.AcLoad6.Model.ETDWallType.Undefined)
                    {
                        // An Undefined wall type is printed as an empty string rather than a name,
                        // so the cell is still overwritten.
                        sheet.SetValue((int)outerXlCell.壁タイプ, rowCount, 0, Constant.ETDWallTypeName(roomStructureInfo.ETDWallType));
                    }
                    else
                    {
                        sheet.SetValue((int)outerXlCell.壁タイプ, rowCount, 0, "");
                    }

                    // 熱貫流率
                    sheet.SetValue((int)outerXlCell.夏_K, rowCount, 0, roomStructureInfo.K[(int)SeasonType.SUMMER]);
                    sheet.SetValue((int)outerXlCell.冬_K, rowCount, 0, roomStructureInfo.K[(int)SeasonType.WINTER]);

                    // The load entry is found by the stored ViewOrder and Direction, the same pair
                    // used when the row was built; every Dt read from it falls back to 0 when it
                    // has no value.
                    var roomOutputLoad = BM.DocData.ReadRoomLoad(roomStructureInfo.RoomID);
                    var structure_Load = roomOutputLoad.LoadTotal.StructureLoad.Find(
                        x => x.RoomStructureID == roomStructureInfo.RoomStructureID
                        && x.Direction == roomStructureInfo.Direction);

                    // 室内温度
                    sheet.SetValue((int)outerXlCell.夏_室内温度, rowCount, 0, room.IndoorConditionDB(SeasonType.SUMMER).GetValueOrDefault());
                    sheet.SetValue((int)outerXlCell.冬_室内温度, rowCount, 0, room.IndoorConditionDB(SeasonType.WINTER).GetValueOrDefault());

                    // Δt
                    sheet.SetValue((int)outerXlCell.夏_ETD_9, rowCount, 0, structure_Load.Dt(CalcTimeType.SUMMER_T09).GetValueOrDefault());
                    sheet.SetValue((int)outerXlCell.夏_ETD_12, rowCount, 0, structure_Load.Dt(CalcTimeType.SUMMER_T12).GetValueOrDefault());
                    sheet.SetValue((int)outerXlCell.夏_ETD_14, rowCount, 0, structure_Load.Dt(CalcTimeType.SUMMER_T14).GetValueOrDefault());
                    sheet.SetValue((int)outerXlCell.夏_ETD_16, rowCount, 0, structure_Load.Dt(CalcTimeType.SUMMER_T16).GetValueOrDefault());
                    // The winter temperature difference comes from the WINTER_T24 calculation
                    // time, in contrast to the four summer times above.
                    sheet.SetValue((int)outerXlCell.冬_Δt, rowCount, 0, structure_Load.Dt(CalcTimeType.WINTER_T24).GetValueOrDefault());

                    // 冬方位係数
                    sheet.SetValue((int)outerXlCell.冬_方位係数, rowCount, 0, structure_Load.WinterDirectionCoef.GetValueOrDefault());

                    rowCount++;
                }
            }

            logger.Info(LogUtility.GetEndLog(""));
            return sheetNames;
        }

        /// <summary>
        /// シートを更新
        /// </summary>
        /// <param name="sheet">更新対象</param>
        /// <returns></returns>
        private List<string> updateGlassInnerSheet(ExSheet sheet)
        {
            logger.Info(LogUtility.GetStartLog(""));

            // Same registration as the outer writer, done before the rows so an empty listing
            // still records the sheet name.
            sheetNames.Add(_sheetName);

            int rowCount = 0;

            // Excel帳票記載順にソート
            List<RoomStructureInfoType> roomStructureInfos = this.getStructureETDInfos();
            if (0 < roomStructureInfos.Count)
            {
                int startRow = sheet.GetRow((int)glassInnerXlCell.階);
                int endRow = sheet.GetRow((int)glassInnerXlCell.最終行);

                foreach (RoomStructureInfoType roomStructureInfo in roomStructureInfos)
                {
                    // The load entry is looked up before the paging check. It does not depend on
                    // the page, and it is reused for both the summer and winter values below.
                    var room_Structure_Load = BM.DocData.ReadRoomLoad(roomStructureInfo.RoomID).LoadTotal.StructureLoad.Find(
                        x => x.RoomStructureID == roomStructureInfo.RoomStructureID
                        && x.Direction == roomStructureInfo.Direction);

                    if (startRow + rowCount > endRow)
                    {
                        // ページ追加
                        rowCount = 0;
                        this.AddPage(sheet);
                    }

                    var room = BM.DocData.ReadRoom(roomStructureInfo.RoomID);

                    // 階名
                    sheet.SetValue((int)glassInnerXlCell.階, rowCount, 0, roomStructureInfo.FloorName);

                    // 方位
                    if (roomStructureInfo.Direction > 0)
                    {
                        sheet.SetValue((int)glassInnerXlCell.方位, rowCount, 0, Constant.DirectionTypeName(roomStructureInfo.Direction));
                    }

                    // 種類
                    sheet.SetValue((int)glassInnerXlCell.種類, rowCount, 0, Constant.WallTypeName(roomStructureInfo.Structure));

                    // 記号
                    sheet.SetValue((int)glassInnerXlCell.記号, rowCount, 0, roomStructureInfo.StructureName);

                    // 条件 or 建具名
                    bool isSummerOutput = false;
                    // Picks the condition text and decides whether summer K, indoor temperature
                    // and Δt columns are filled. Winter columns are written for every kind.
                    switch (roomStructureInfo.Structure)
                    {
                        case ComponentTypes.窓ガラス:
                            // Window glass shows its glass name and gets summer values.
                            sheet.SetValue((int)glassInnerXlCell.条件, rowCount, 0, roomStructureInfo.GlassName);
                            isSummerOutput = true;
                            break;
                        case ComponentTypes.内壁_他室暖房室:
                        case ComponentTypes.内壁_他室非空調室:
                            // Inner walls show the neighbouring non-air-conditioned room's name;
                            // the ?. writes null when ReadNonAirconNextRoomTemp returns null.
                            sheet.SetValue((int)glassInnerXlCell.条件, rowCount, 0, BM.DocData.ReadNonAirconNextRoomTemp(roomStructureInfo.NonAirconNextRoomID)?.Name);
                            // 数値セット
                            isSummerOutput = true;
                            break;
                        case ComponentTypes.地中壁_上:
                        case ComponentTypes.地中壁_下:
                            // Underground walls show the depth label and leave the summer columns
                            // untouched.
                            sheet.SetValue((int)glassInnerXlCell.条件, rowCount, 0, "地中深さ " + Constant.GroundDepthName(roomStructureInfo.UndergroundDepthID));
                            // 数値セットしない
                            isSummerOutput = false;
                            break;
                        // Filtering used the room structure's StructureType, while this switch
                        // reads the structure's StructureKind; a kind outside these cases gets no
                        // condition text and no summer values.
                        default:
                            break;
                    }

                    // Summer values are written only for glass and inner walls, as decided by the
                    // switch above.
                    if (isSummerOutput)
                    {
                        sheet.SetValue((int)glassInnerXlCell.夏_K, rowCount, 0, roomStructureInfo.K[(int)SeasonType.SUMMER]);
                        sheet.SetValue((int)glassInnerXlCell.夏_室内温度, rowCount, 0, room.IndoorConditionDB(SeasonType.SUMMER).GetValueOrDefault());
                        sheet.SetValue((int)glassInnerXlCell.夏_Δt_9, rowCount, 0, room_Structure_Load.Dt(CalcTimeType.SUMMER_T09).GetValueOrDefault());
                        sheet.SetValue((int)glassInnerXlCell.夏_Δt_12, rowCount, 0, room_Structure_Load.Dt(CalcTimeType.SUMMER_T12).GetValueOrDefault());
                        sheet.SetValue((int)glassInnerXlCell.夏_Δt_14, rowCount, 0, room_Structure_Load.Dt(CalcTimeType.SUMMER_T14).GetValueOrDefault());
                        sheet.SetValue((int)glassInnerXlCell.夏_Δt_16, rowCount, 0, room_Structure_Load.Dt(CalcTimeType.SUMMER_T16).GetValueOrDefault());
                    }

                    // Winter K, indoor temperature and Δt are written for every row regardless of
                    // kind.
                    sheet.SetValue((int)glassInnerXlCell.冬_K, rowCount, 0, roomStructureInfo.K[(int)SeasonType.WINTER]);

                    // 室内温度
                    sheet.SetValue((int)glassInnerXlCell.冬_室内温度, rowCount, 0, room.IndoorConditionDB(SeasonType.WINTER).GetValueOrDefault());

                    sheet.SetValue((int)glassInnerXlCell.冬_Δt, rowCount, 0, room_Structure_Load.Dt(CalcTimeType.WINTER_T24).GetValueOrDefault());

                    // 冬方位係数
                    if (room_Structure_Load.WinterDirectionCoef.HasValue == true)
                    {
                        sheet.SetValue((int)glassInnerXlCell.冬_方位係数, rowCount, 0, room_Structure_Load.WinterDirectionCoef.Value);
                    }

                    rowCount++;
                }
            }

            logger.Info(LogUtility.GetEndLog(""));
            return sheetNames;
        }

        /// <summary>
        /// 構造体一覧に表示する情報（階、方位、ETD壁タイプ）を取得する。
        /// 表示条件などの判断も行う。
        /// 
        /// [階] - [方位] - [種類] - [名前]
        /// 空調室＜室内に開放階段 - 非空調階段＜室内に開放階段 - 非空調空間＜室内に開放階段 - 非空調室＜空調室
        /// </summary>
        /// <returns></returns>
        private List<RoomStructureInfoType> getStructureETDInfos()
        {
            // Rows are collected in RoomStructures order, de-duplicated by key, then sorted in
            // place.
            List<RoomStructureInfoType> roomStructureInfoTypes = new List<RoomStructureInfoType>();

            // Counts the unique rows added, so it matches roomStructureInfoTypes.Count and bounds
            // both sort loops.
            int RoomStructureID = 0;
            // Maps each distinct row key to its insertion index; only membership decides whether a
            // row is added.
            var tempDic = new Dictionary<string, int>();

            foreach (var roomStructure in BM.DocData.RoomStructures)
            {
                bool _rs = false;
                // A null outputRooms lets every room through; otherwise only the listed room IDs
                // are kept, and disabled structures are skipped as well.
                if (this.outputRooms == null || this.outputRooms.Contains(roomStructure.RoomID))
                {
                    // 選択室の時
                    if (roomStructure.IsEnabled == true)
                    {
                        // Five kinds belong to the outer variant and five to the glass and
                        // inner-wall variant; any other StructureType leaves _rs false and is
                        // never listed.
                        switch (roomStructure.StructureType)
                        {
                            case ComponentTypes.外壁:
                            case ComponentTypes.屋根:
                            case ComponentTypes.床:
                            case ComponentTypes.パラペット:
                            case ComponentTypes.間仕切壁:
                                if (this.type == PrintRoomStructureType.外壁_屋根_床_パラペット_間仕切壁) _rs = true;
                                break;
                            case ComponentTypes.窓ガラス:
                            case ComponentTypes.内壁_他室暖房室:
                            case ComponentTypes.内壁_他室非空調室:
                            case ComponentTypes.地中壁_上:
                            case ComponentTypes.地中壁_下:
                                // 窓ガラス、内壁
                                if (this.type == Model.PrintRoomStructureType.窓ガラス_内壁) _rs = true;
                                break;
                        }
                    }
                }


                if (_rs == true)
                {
                    var room = BM.DocData.ReadRoom(roomStructure.RoomID);
                    var structureInfo = BM.DocData.ReadStructure(roomStructure.StructureID);
                    // Load
                    var room_Structure_Load = BM.DocData.ReadRoomLoad(room.ID).LoadTotal.StructureLoad.Find(
                        x => x.RoomStructureID == roomStructure.ViewOrder
                        && x.Direction == roomStructure.Direction);

                    var rsit = new RoomStructureInfoType("");
                    rsit.FloorName = room.FloorName;
                    rsit.Direction = roomStructure.Direction;
                    rsit.Structure = structureInfo.StructureKind;
                    rsit.ETDWallType = structureInfo.ETDWallType;
                    // The structure must be a WallEntity to supply Name; any other runtime type
                    // makes this cast throw InvalidCastException.
                    rsit.StructureName = ((Belnedex.CommonEntity.WallEntity)structureInfo).Name;
                    rsit.GlassName = structureInfo.GlassName;
                    rsit.K[(int)SeasonType.SUMMER] = structureInfo.K(SeasonType.SUMMER).GetValueOrDefault();
                    rsit.K[(int)SeasonType.WINTER] = structureInfo.K(SeasonType.WINTER).GetValueOrDefault();
                    // Summer shading coefficient uses BlindSC(false) and winter uses
                    // BlindSC(true); a missing value becomes 0.
                    rsit.SC[(int)SeasonType.SUMMER] = structureInfo.BlindSC(false).GetValueOrDefault();
                    rsit.SC[(int)SeasonType.WINTER] = structureInfo.BlindSC(true).GetValueOrDefault();
                    rsit.NonAirconNextRoomID = roomStructure.NonAirconNextRoomID;
                    rsit.UndergroundDepthID = roomStructure.UndergroundDepth;

                    rsit.RoomTempDB[(int)SeasonType.SUMMER] = room.IndoorConditionDB(SeasonType.SUMMER).GetValueOrDefault();
                    rsit.RoomTempDB[(int)SeasonType.WINTER] = room.IndoorConditionDB(SeasonType.WINTER).GetValueOrDefault();

                    rsit.WinterDt = room_Structure_Load.Dt(CalcTimeType.WINTER_T24).GetValueOrDefault();
                    rsit.DirectionCoef = room_Structure_Load.WinterDirectionCoef.GetValueOrDefault();
                    // Stores ViewOrder, the value the writers use to find this load entry again.
                    rsit.RoomStructureID = roomStructure.ViewOrder;
                    rsit.RoomID = room.ID;
                    rsit.RoomViewOrder = room.ViewOrder;

                    // Rows whose values all match collapse to the first one seen. The key includes
                    // structureInfo.ID but not the room ID, structure name, glass name or view
                    // orders. For example, the same structure on the same floor and direction in
                    // two rooms with equal temperatures and loads prints once, with the first
                    // room's RoomID and RoomViewOrder.
                    string key = string.Concat(
                        "["
                        , rsit.FloorName,
                        ",",
                        rsit.Direction.ToString(),
                        ",",
                        rsit.Structure.ToString(),
                        ",",
                        rsit.ETDWallType.ToString(),
                        ",",
                        structureInfo.ID.ToString(),
                        ",",
                        rsit.K[(int)SeasonType.SUMMER].ToString(),
                        ",",
                        rsit.K[(int)SeasonType.WINTER].ToString(),
                        ",",
                        rsit.SC[(int)SeasonType.SUMMER].ToString(),
                        ",",
                        rsit.SC[(int)SeasonType.WINTER].ToString(),
                        ",",
                        rsit.NonAirconNextRoomID.ToString(),
                        ",",
                        rsit.UndergroundDepthID.ToString(),
                        ",",
                        rsit.RoomTempDB[(int)SeasonType.SUMMER].ToString(),
                        ",",
                        rsit.RoomTempDB[(int)SeasonType.WINTER].ToString(),
                        ",",
                        rsit.WinterDt.ToString(),
                        ",",
                        rsit.DirectionCoef.ToString(),
                        "]"
                    );
                    // Only the first row with a given key is kept; later duplicates are dropped
                    // and do not advance the counter.
                    if (tempDic.ContainsKey(key) == false)
                    {
                        roomStructureInfoTypes.Add(rsit);
                        tempDic.Add(key, RoomStructureID);
                        RoomStructureID++;
                    }
                }
            }

            // Sort order is floor by CalcUtility.CmpFloorName, then Direction, Structure and
            // ETDWallType by enum value, then StructureName by string CompareTo, then
            // RoomViewOrder.
            int i = 0;
            int j;
            int min;

            // selection sort
            for (i = 0; i < RoomStructureID - 1; i++)
            {
                min = i;
                for (j = i + 1; j < RoomStructureID; j++)
                {
                    int cmp = CalcUtility.CmpFloorName(roomStructureInfoTypes[j].FloorName, roomStructureInfoTypes[min].FloorName);
                    // Only on equal floors do the later keys matter. cmp starts at 1, so j
                    // replaces min only when strictly smaller, and on a full tie the earlier
                    // candidate stays.
                    if (cmp == 0)
                    {
                        cmp = 1;

                        if (roomStructureInfoTypes[j].Direction < roomStructureInfoTypes[min].Direction) cmp = -1;
                        else if (roomStructureInfoTypes[j].Direction == roomStructureInfoTypes[min].Direction)
                        {
                            if (roomStructureInfoTypes[j].Structure < roomStructureInfoTypes[min].Structure) cmp = -1;
                            else if (roomStructureInfoTypes[j].Structure == roomStructureInfoTypes[min].Structure)
                            {
                                if (roomStructureInfoTypes[j].ETDWallType < roomStructureInfoTypes[min].ETDWallType) cmp = -1;
                                else if (roomStructureInfoTypes[j].ETDWallType == roomStructureInfoTypes[min].ETDWallType)
                                {
                                    // String.CompareTo compares by the current culture, so, for
                                    // example, "W1" sorts before "W2" when every earlier key is
                                    // equal.
                                    int StructureNameCmp = roomStructureInfoTypes[j].StructureName.CompareTo(roomStructureInfoTypes[min].StructureName);
                                    if (StructureNameCmp < 0) cmp = -1;
                                    else if (StructureNameCmp == 0)
                                    {
                                        if (roomStructureInfoTypes[j].RoomViewOrder < roomStructureInfoTypes[min].RoomViewOrder) cmp = -1;
                                    }

                                }
                            }
                        }
                    }

                    // A non-zero floor comparison is used as returned, so any negative
                    // CmpFloorName result makes j the new minimum.
                    if (cmp < 0) min = j;
                }
                // Swapping moves whole structs along with their array references. Selection sort's
                // long-range swaps can change the relative order of rows that compare fully equal.
                if (min != i)
                {
                    //swap
                    var temp = roomStructureInfoTypes[i];
                    roomStructureInfoTypes[i] = roomStructureInfoTypes[min];
                    roomStructureInfoTypes[min] = temp;
                }
            }

            // Returns an empty list when nothing qualifies; the writers then write no rows and add
            // no pages.
            return roomStructureInfoTypes;
        }
    }
}

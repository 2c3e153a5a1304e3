/*
 * Fills the window glass heat load list sheet with one two-row block per window entry.
 * getGlassIGInfos collects enabled window room structures, optionally limited to outputRooms. It
 * merges entries whose floor, direction, room, structure, blind settings and window roof coincide,
 * then orders them by floor, direction, structure name, window roof name and room view order.
 * Before writing anything, UpdateSheet copies the template sheet as a base. It then writes each
 * entry's labels and the SC, SG, IG and qG2n values for four time slots, read from the room load.
 * When a page fills, it adds a page or, once the page limit is reached, starts a new sheet copied
 * from the base.
 */
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    /// <summary>
    /// 報告書用Excelシート クラス
    /// </summary>
    public class ReportSheetGlassLoadList : ReportSheet
    {
        /// <summary>
        /// Keys of the template cells. SetValue with a row offset writes each key's cell on the
        /// current block, while the IGs keys are written without an offset.
        /// </summary>
        private enum xlCell
        {
            //ヘッダ情報
            階 = 1, 方位 = 2, 室番号 = 3, 室名 = 4, 記号 = 5,
            ブラインド = 6, ひさし = 7,
            //SC
            SC_9 = 11, SC_12 = 12, SC_14 = 13, SC_16 = 14,
            //IG
            IG_9 = 21, IG_12 = 22, IG_14 = 23, IG_16 = 24,
            //SG
            SG_9 = 31, SG_12 = 32, SG_14 = 33, SG_16 = 34,
            //qG''n
            qG2n_9 = 41, qG2n_12 = 42, qG2n_14 = 43, qG2n_16 = 44,
            //最終行
            最終行 = 50,
            //IGs
            IGs_9 = 101, IGs_12 = 102, IGs_14 = 103, IGs_16 = 104,
            //ブラインド条件
            ブラインド条件 = 201,
        }

        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Room IDs to print; null means every room is printed, because the filter in
        /// getGlassIGInfos is skipped.
        /// </summary>
        private List<int> outputRooms;

        /// <summary>
        /// ガラスの行数
        /// </summary>
        private readonly int rowBlockCount = 2;
        /// <summary>
        /// 印刷したシートの数
        /// </summary>
        private int printSheetCount = 1;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pageNumber">ページ番号</param>
        public ReportSheetGlassLoadList(PageNumber pageNumber, List<int> outputRooms = null)
            : base(pageNumber)
        {
            _sheetName = Constant.ExcelSheetName(ExcelSheet.窓ガラス熱負荷一覧表);
            this.outputRooms = outputRooms;
        }

        /// <summary>
        /// 部材シートの更新
        /// </summary>
        /// <param name="sheet">Excelシート</param>
        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.Info(LogUtility.GetStartLog());

            // The copy is taken before any value is written, so later sheets made from it start
            // with no rows filled in.
            ExSheet baseSheet = CopySheetAfter(sheet, SheetName + "_Base");
            sheetNames.Add(SheetName);

            int rowIndex = 0;
            List<glassIGInfoType> glassIGInfos = getGlassIGInfos();
            // With no window entries nothing is written, but the base copy and the first sheet
            // name are still registered.
            if (glassIGInfos.Count > 0)
            {
                int startRowIndex = sheet.GetRow((int)xlCell.階);
                int endRowIndex = sheet.GetRow((int)xlCell.最終行);
                foreach (var item in glassIGInfos)
                {
                    //最下行を超えて出力するときは、ページを切替える
                    if (startRowIndex + rowIndex > endRowIndex)
                    {
                        rowIndex = 0;
                        // Becomes true once PageCount reaches MaxHPageBreaksParSheet. From then
                        // on, a fresh sheet replaces adding pages, and its name goes into
                        // sheetNames for the caller.
                        if (sheet.PageCount > Constant.MaxHPageBreaksParSheet - 1)
                        {
                            //指定回数以上印刷する場合、印刷シートの切替
                            printSheetCount++;
                            string newSheetName = SheetName + printSheetCount.ToString();
                            sheetNames.Add(newSheetName);
                            // The new sheet is copied from baseSheet and positioned relative to
                            // it. From here on all writes go to the new sheet, which starts at its
                            // first page.
                            sheet = baseSheet.OwnerCollection.Copy(baseSheet, newSheetName, baseSheet);
                        }
                        else
                        {
                            //通常のページ切替
                            AddPage(sheet);
                        }
                    }
                    //各値の出力
                    var room = BM.DocData.ReadRoom(item.RoomID);
                    // The return value of ReadStructure is not stored here; only the room is used
                    // for the number and name cells.
                    BM.DocData.ReadStructure(item.RoomStructureID);
                    var roomEntity = (RoomEntity)room;
                    sheet.SetValue((int)xlCell.階, rowIndex, 0, item.FloorName);
                    sheet.SetValue((int)xlCell.方位, rowIndex, 0, Constant.DirectionTypeName(item.Direction));
                    sheet.SetValue((int)xlCell.室番号, rowIndex, 0, room.Number);
                    sheet.SetValue((int)xlCell.室名, rowIndex, 0, roomEntity.Name);
                    // The symbol cell holds two lines: the structure name above the glass name.
                    string addsString = item.StructureName + System.Environment.NewLine + item.GlassName;
                    sheet.SetValue((int)xlCell.記号, rowIndex, 0, addsString);
                    addsString = item.BlindTypeName;
                    // The blind cell starts with the blind type name and gets one extra line per
                    // defined open/close state. E.g. type "X" with 閉じる at 9 and 開く otherwise gives
                    // "X", "9時: 閉じる", "12,14,16時: 開く"; any other state adds no line.
                    switch (item.BlindAt9OpenCloseType)
                    {
                        case BlindOpenType.閉じる: addsString += System.Environment.NewLine + "9時: 閉じる"; break;
                        case BlindOpenType.開く: addsString += System.Environment.NewLine + "9時: 開く"; break;
                        case BlindOpenType.開閉: addsString += System.Environment.NewLine + "9時: 開閉"; break;
                        default: break;
                    }
                    switch (item.BlindOtherAt9OpenCloseType)
                    {
                        case BlindOpenType.閉じる: addsString += System.Environment.NewLine + "12,14,16時: 閉じる"; break;
                        case BlindOpenType.開く: addsString += System.Environment.NewLine + "12,14,16時: 開く"; break;
                        case BlindOpenType.開閉: addsString += System.Environment.NewLine + "12,14,16時: 開閉"; break;
                        default: break;
                    }
                    sheet.SetValue((int)xlCell.ブラインド, rowIndex, 0, addsString);
                    sheet.SetValue((int)xlCell.ひさし, rowIndex, 0, item.WindowRoofName);
                    // Picks the glass surface load of this room whose RoomStructureID and
                    // direction match the entry. The entry's RoomStructureID holds the room
                    // structure's ViewOrder (see getGlassIGInfos).
                    var glassSurface = BM.DocData.ReadRoomLoad(item.RoomID).LoadTotal.GlassSurfaceLoad.Find((x) =>
                    {
                        return ((x.RoomStructureID == item.RoomStructureID) && (x.Direction == item.Direction));
                    });

                    //sCのセット
                    sheet.SetValue((int)xlCell.SC_9, rowIndex, 0, glassSurface.SC(CalcTimeType.AM8_10) ?? 0);
                    sheet.SetValue((int)xlCell.SC_12, rowIndex, 0, glassSurface.SC(CalcTimeType.PM12_14) ?? 0);
                    sheet.SetValue((int)xlCell.SC_14, rowIndex, 0, glassSurface.SC(CalcTimeType.PM16_18) ?? 0);
                    sheet.SetValue((int)xlCell.SC_16, rowIndex, 0, glassSurface.SC(CalcTimeType.PM20_22) ?? 0);
                    //SGのセット
                    sheet.SetValue((int)xlCell.SG_9, rowIndex, 0, glassSurface.SG(CalcTimeType.AM8_10) ?? 0);
                    sheet.SetValue((int)xlCell.SG_12, rowIndex, 0, glassSurface.SG(CalcTimeType.PM12_14) ?? 0);
                    sheet.SetValue((int)xlCell.SG_14, rowIndex, 0, glassSurface.SG(CalcTimeType.PM16_18) ?? 0);
                    sheet.SetValue((int)xlCell.SG_16, rowIndex, 0, glassSurface.SG(CalcTimeType.PM20_22) ?? 0);
                    //IGのセット
                    sheet.SetValue((int)xlCell.IG_9, rowIndex, 0, glassSurface.GlassSurfaceSolarHeat(CalcTimeType.AM8_10) ?? 0);
                    sheet.SetValue((int)xlCell.IG_12, rowIndex, 0, glassSurface.GlassSurfaceSolarHeat(CalcTimeType.PM12_14) ?? 0);
                    sheet.SetValue((int)xlCell.IG_14, rowIndex, 0, glassSurface.GlassSurfaceSolarHeat(CalcTimeType.PM16_18) ?? 0);
                    sheet.SetValue((int)xlCell.IG_16, rowIndex, 0, glassSurface.GlassSurfaceSolarHeat(CalcTimeType.PM20_22) ?? 0);
                    //qg2nのセット
                    sheet.SetValue((int)xlCell.qG2n_9, rowIndex, 0, glassSurface.QG2n(CalcTimeType.AM8_10) ?? 0);
                    sheet.SetValue((int)xlCell.qG2n_12, rowIndex, 0, glassSurface.QG2n(CalcTimeType.PM12_14) ?? 0);
                    sheet.SetValue((int)xlCell.qG2n_14, rowIndex, 0, glassSurface.QG2n(CalcTimeType.PM16_18) ?? 0);
                    sheet.SetValue((int)xlCell.qG2n_16, rowIndex, 0, glassSurface.QG2n(CalcTimeType.PM20_22) ?? 0);
                    //IGsのセット
                    if (rowIndex == 0)
                    {
                        // The IGs row holds fixed values for summer and this glass type with
                        // direction NON; indexes 0 to 3 fill the 9, 12, 14 and 16 columns in turn,
                        // with null written as 0.
                        var dbl = BM.DocData.GetGlassIG(SeasonType.summer, GlassType.ガラス2枚網入りガラス, DirectionTypes.NON, 0);
                        sheet.SetValue((int)xlCell.IGs_9, dbl ?? 0);
                        dbl = BM.DocData.GetGlassIG(SeasonType.summer, GlassType.ガラス2枚網入りガラス, DirectionTypes.NON, 1);
                        sheet.SetValue((int)xlCell.IGs_12, dbl ?? 0);
                        dbl = BM.DocData.GetGlassIG(SeasonType.summer, GlassType.ガラス2枚網入りガラス, DirectionTypes.NON, 2);
                        sheet.SetValue((int)xlCell.IGs_14, dbl ?? 0);
                        dbl = BM.DocData.GetGlassIG(SeasonType.summer, GlassType.ガラス2枚網入りガラス, DirectionTypes.NON, 3);
                        sheet.SetValue((int)xlCell.IGs_16, dbl ?? 0);
                    }
                    rowIndex += rowBlockCount;
                }
            }
            logger.Info(LogUtility.GetEndLog());
            return true;
        }

        /// <summary>
        /// 出力予定の窓（場合によっては、複数RoomStructure）を取得
        /// </summary>
        /// <returns></returns>
        private List<glassIGInfoType> getGlassIGInfos()
        {
            // glassIGInfoCount always equals the number of entries in the list, because both grow
            // together.
            List<glassIGInfoType> glassIGInfoList = new List<glassIGInfoType>();
            int glassIGInfoCount = 0;
            Dictionary<string, int> glassIGInfoIndex = new Dictionary<string, int>();
            //RoomStructureリストを走査
            foreach (RoomStructure roomStructure in BM.DocData.RoomStructures)
            {
                // A null outputRooms turns the room filter off.
                if(outputRooms != null)
                {
                    if(!outputRooms.Contains(roomStructure.RoomID))
                    {
                        continue;
                    }
                }
                // Only enabled window-type room structures become entries.
                if (roomStructure.IsEnabled && roomStructure.StructureType == ComponentTypes.窓)
                {
                    //室の取得
                    var room = BM.DocData.ReadRoom(roomStructure.RoomID);
                    //部材の取得
                    var structure = BM.DocData.ReadStructure(roomStructure.StructureID);

                    glassIGInfoType glassIGInfo = new glassIGInfoType();
                    glassIGInfo.FloorName = room.FloorName;
                    glassIGInfo.Direction = roomStructure.Direction;
                    glassIGInfo.RoomStructureID = roomStructure.ViewOrder;
                    glassIGInfo.StructureID = roomStructure.StructureID;
                    glassIGInfo.StructureName = ((WallEntity)structure).Name;
                    glassIGInfo.GlassName = structure.GlassName;
                    glassIGInfo.BlindTypeName = Constant.BlindTypeName(structure.BlindType);
                    glassIGInfo.BlindAt9OpenCloseType = room.BlindAt9OpenCloseType;
                    glassIGInfo.BlindOtherAt9OpenCloseType = room.BlindOtherAt9OpenCloseType;
                    // A null blind solar heat value is stored as 0, so it enters the merge key as
                    // 0.
                    glassIGInfo.BlindSolarHeatValue = room.BlindSolarHeatValue ?? 0;
                    glassIGInfo.WindowRoofID = roomStructure.WindowRoofID;
                    // Both a zero roof ID and a roof that cannot be read give an empty name. This
                    // keeps WindowRoofName non-null for the CompareTo call in the sort below.
                    if (roomStructure.WindowRoofID == 0)
                    {
                        glassIGInfo.WindowRoofName = "";
                    }
                    else
                    {
                        var windowRoof = BM.DocData.ReadWindowRoof(roomStructure.WindowRoofID);
                        if (windowRoof != null)
                        {
                            glassIGInfo.WindowRoofName = windowRoof.Name;
                        }
                        else
                        {
                            glassIGInfo.WindowRoofName = "";
                        }
                    }
                    glassIGInfo.RoomID = room.ID;
                    glassIGInfo.RoomViewOrder = room.ViewOrder;
                    // Merge key: room structures with the same floor, direction, room, structure,
                    // blind states, blind solar heat value and window roof ID yield one entry. The
                    // first one met is kept and later ones are dropped.
                    string selectStr =
                        "[" + glassIGInfo.FloorName
                        + "," + glassIGInfo.Direction.ToString()
                        + "," + glassIGInfo.RoomID.ToString()
                        + "," + glassIGInfo.StructureID.ToString()
                        + "," + glassIGInfo.BlindAt9OpenCloseType.ToString()
                        + "," + glassIGInfo.BlindOtherAt9OpenCloseType.ToString()
                        + "," + glassIGInfo.BlindSolarHeatValue.ToString()
                        + "," + glassIGInfo.WindowRoofID.ToString()
                        + "]";
                    if (!glassIGInfoIndex.ContainsKey(selectStr))
                    {
                        glassIGInfoList.Add(glassIGInfo);
                        glassIGInfoIndex.Add(selectStr, glassIGInfoCount);
                        glassIGInfoCount++;
                    }
                }
            }
            // Selection sort. For each position i, the smallest remaining entry is found and
            // swapped in. The sort is not stable, so entries that compare equal may change their
            // relative order.
            for (int i = 0; i < glassIGInfoCount - 1; i++)
            {
                int firstHIndex = i;
                for (int j = i + 1; j < glassIGInfoCount; j++)
                {
                    // A negative CmpFloorName result makes j the new candidate. Ties fall through
                    // to direction, then structure name, window roof name and room view order.
                    int select = CalcUtility.CmpFloorName(glassIGInfoList[j].FloorName, glassIGInfoList[firstHIndex].FloorName);
                    if (select == 0)
                    {
                        // Defaults to 1 on a floor tie, so j replaces the candidate only when some
                        // later key is strictly smaller.
                        select = 1;
                        if (glassIGInfoList[j].Direction < glassIGInfoList[firstHIndex].Direction)
                        {
                            select = -1;
                        }
                        else if (glassIGInfoList[j].Direction == glassIGInfoList[firstHIndex].Direction)
                        {
                            int cmpResult = glassIGInfoList[j].StructureName.CompareTo(glassIGInfoList[firstHIndex].StructureName);
                            if (cmpResult < 0)
                            {
                                select = -1;
                            }
                            else if (cmpResult == 0)
                            {
                                cmpResult = glassIGInfoList[j].WindowRoofName.CompareTo(glassIGInfoList[firstHIndex].WindowRoofName);
                                if (cmpResult < 0)
                                {
                                    select = -1;
                                }
                                else if (cmpResult == 0)
                                {
                                    if (glassIGInfoList[j].RoomViewOrder < glassIGInfoList[firstHIndex].RoomViewOrder)
                                    {
                                        select = -1;
                                    }
                                }
                            }
                        }
                    }
                    if (select < 0)
                    {
                        firstHIndex = j;
                    }
                }
                // Swaps only when a smaller entry was found, moving it to position i.
                if (firstHIndex != i)
                {
                    var reverseStr = glassIGInfoList[i];
                    glassIGInfoList[i] = glassIGInfoList[firstHIndex];
                    glassIGInfoList[firstHIndex] = reverseStr;
                }
            }
            return glassIGInfoList;
        }
        /// <summary>
        /// ガラス情報構造体
        /// </summary>
        private struct glassIGInfoType
        {
            public string FloorName;
            public DirectionTypes Direction;
            /// <summary>
            /// Holds the room structure's ViewOrder, not its ID; UpdateSheet matches glass surface
            /// loads on this value.
            /// </summary>
            public int RoomStructureID;
            public int StructureID;
            public string StructureName;
            public string GlassName;
            public string BlindTypeName;
            public BlindOpenType BlindAt9OpenCloseType;
            public BlindOpenType BlindOtherAt9OpenCloseType;
            public decimal BlindSolarHeatValue;
            public int WindowRoofID;
            public string WindowRoofName;
            public int RoomID;
            public int RoomViewOrder;
        }
    }
}

/*
 * Fills a copy of a spreadsheet template with one row per room component (wall, roof, door, and so
 * on), grouped by room, and splits the list into pages and extra sheets when it runs past the
 * template's last row. UpdateSheet first pre-counts the pages with the same overflow rule used for
 * writing, so each title can show "[page/total]". It then walks the selected rooms, calling
 * chkNewPage, setTitle and setDataDetail. These methods share startRow, endRow and the page
 * counters, and pass the current row offset and the current sheet by ref so that a page break can
 * reset the offset or swap in a new sheet copy. Room columns are written only on a room's first
 * row and again on the first row after a page break.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    public class ReportSheetRoomStructureList : ReportSheet
    {
        /// <summary>
        /// Keys passed to GetRow and SetValue to find template cells; 階 also marks the first data
        /// row and 最終行 the last usable row.
        /// </summary>
        enum xlCell
        {
            /// <summary>階</summary>
            階 = 1,
            /// <summary>室番号</summary>
            室番号 = 2,
            /// <summary>室名</summary>
            室名 = 3,
            /// <summary>床面積</summary>
            床面積 = 4,

            /// <summary>空調室</summary>
            空調室 = 93,
            /// <summary>計算対象</summary>
            計算対象 = 94,

            /// <summary>方位</summary>
            方位 = 21,
            /// <summary>記号</summary>
            記号 = 22,
            /// <summary>種類</summary>
            種類 = 23,
            /// <summary>幅</summary>
            幅 = 24,
            /// <summary>高さ</summary>
            高さ = 25,
            /// <summary>面積</summary>
            面積 = 26,
            /// <summary>差し引く窓面積</summary>
            差し引く窓面積 = 27,
            /// <summary>合計面積</summary>
            合計面積 = 28,
            /// <summary>ひさし記号</summary>
            ひさし記号 = 29,
            /// <summary>非空調室</summary>
            非空調室 = 30,
            /// <summary>地中深さ</summary>
            地中深さ = 31,
            /// <summary>備考</summary>
            備考 = 32,
            /// <summary>ルーバー記号</summary>
            ルーバー記号 = 33,

            /// <summary>最終行</summary>
            最終行 = 100,
            /// <summary>タイトル</summary>
            タイトル = 201
        }

        private static AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Template row of 階; rows are written at startRow + offset.
        /// </summary>
        private int startRow;
        /// <summary>
        /// Last row a page may use; an offset is valid while startRow + offset &lt;= endRow.
        /// </summary>
        private int endRow;
        /// <summary>
        /// Total pages predicted by UpdateSheet's pre-count; shown in titles only when above one.
        /// </summary>
        private int printMaxPageCount;

        /// <summary>
        /// Number of sheet copies made so far; used to name extra sheets and to number pages across
        /// sheets.
        /// </summary>
        private int printSheetCount = 1;
        /// <summary>
        /// Room IDs to print; null prints every room.
        /// </summary>
        private List<int> outputRooms;
        /// <summary>
        /// True when either room air conditioning or structure calculation is enabled.
        /// </summary>
        private bool roomAirConditionCalcFlag;
        private string outputSheetName;

        /// <param name="pageNumber"></param>
        /// <param name="outputRooms"></param>
        public ReportSheetRoomStructureList(ExBook.AS.PageNumber pageNumber, List<int> outputRooms = null)
            : base(pageNumber)
        {
            // This flag selects the template variant with an air-conditioned-room column and later
            // gates writing that column.
            roomAirConditionCalcFlag = BM.DocData.Information.IsRoomAirConditionEnabled || BM.DocData.Information.IsCalcStructureEnabled;

            if (roomAirConditionCalcFlag)
            {
                this._sheetName = Common.Constant.ExcelSheetName(ExcelSheet.室登録一覧_構造体_空調室有り);
            }
            else
            {
                this._sheetName = Common.Constant.ExcelSheetName(ExcelSheet.室登録一覧_構造体_空調室無し);
            }
            // Used both as the title text and as the base name for extra sheets.
            outputSheetName = Common.Constant.OutputExcelSheetName(this._sheetName);

            this.outputRooms = outputRooms;
        }

        /// <param name="sourceSheet"></param>
        /// <returns></returns>
        public override bool UpdateSheet(ExBook.AS.ExSheet sourceSheet)
        {
            logger.LogInformation(AlriDex.Common.LogUtility.GetStartLog());

            Belnedex.ExBook.AS.ExSheet sheet = sourceSheet;
            // The template stays unwritten so chkNewPage can copy it again for later sheets.
            sheetNames.Add(outputSheetName);
            sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, outputSheetName, sourceSheet);
            // Data rows lie between these two template rows.
            this.startRow = sheet.GetRow((int)xlCell.階);
            this.endRow = sheet.GetRow((int)xlCell.最終行);

            decimal cnt = 0;
            // 印刷予想枚数を求める
            this.printMaxPageCount = 1;
            // Pre-count mirrors the write pass: each component takes a row, a room with components
            // adds one blank separator row, and an empty room takes one row. For example, with
            // startRow 10 and endRow 12 (three rows per page), a room with 2 components uses
            // offsets 0, 1 and 2. A next room then finds 10+3 > 12 and starts page 2.
            foreach (var room in BM.DocData.Rooms)
            {
                if (outputRooms == null || outputRooms.Contains(room.ID))
                {
                    bool dataRow = false;
                    foreach (var roomStructure in BM.DocData.RoomStructures.FindAll(x => x.RoomID == room.ID))
                    {
                        if ((startRow + cnt) > endRow)
                        {
                            this.printMaxPageCount++;
                            cnt = 0;
                        }
                        cnt++;
                        dataRow = true;
                    }
                    // Separator row, matching the cellOffsetRow++ after setDataDetail; no overflow
                    // check here, the next room's check handles it.
                    if (dataRow)
                    {
                        cnt++;
                    }
                    else
                    {
                        // A room without components still uses one row for its own columns.
                        if ((startRow + cnt) > endRow)
                        {
                            this.printMaxPageCount++;
                            cnt = 0;
                        }
                        cnt++;
                    }
                }
            }

            int cellOffsetRow = 0;
            foreach (var room in BM.DocData.Rooms.OrderBy(x => x.ViewOrder))
            {
                if (outputRooms == null || outputRooms.Contains(room.ID))
                {
                    // Breaks before a room whose first row would fall past endRow, so setTitle
                    // sees offset 0 on the new page.
                    chkNewPage(sourceSheet, ref sheet, ref cellOffsetRow);

                    setTitle(sheet, cellOffsetRow);
                    setDataDetail(sourceSheet, ref sheet, room, ref cellOffsetRow);

                    // Leaves one row after each room; for an empty room this is the row
                    // setDataDetail filled.
                    cellOffsetRow++;
                }
            }
            logger.LogInformation(AlriDex.Common.LogUtility.GetEndLog());
            return true;
        }

        /// <summary>
        /// Writes one row per component of the room in ViewOrder, advancing cellOffsetRow per row;
        /// an empty room gets one row with only room columns and no advance.
        /// </summary>
        private void setDataDetail(ExBook.AS.ExSheet sourceSheet, ref ExBook.AS.ExSheet sheet, Entity.Room room, ref int cellOffsetRow)
        {
            bool dispRoom = false;
            bool dataRow = false;

            var roomStructures = BM.DocData.RoomStructures.FindAll(x => x.RoomID == room.ID).OrderBy(x => x.ViewOrder);
            foreach (var roomStructure in roomStructures)
            {
                // After a break, clearing dispRoom repeats the room columns at the top of the new
                // page.
                if (chkNewPage(sourceSheet, ref sheet, ref cellOffsetRow))
                    dispRoom = false;
                // Writes the title only when this row is the first on a page.
                setTitle(sheet, cellOffsetRow);

                if (!dispRoom)
                {
                    setDataRoomName(sheet, room, cellOffsetRow);
                    dispRoom = true;
                }

                // 計算対象
                if (roomStructure.IsEnabled)
                {
                    sheet.SetValue((int)xlCell.計算対象, cellOffsetRow, 0, "◯");
                }
                else
                {
                    sheet.SetValue((int)xlCell.計算対象, cellOffsetRow, 0, "");
                }

                {
                    // 方位
                    sheet.SetValue((int)xlCell.方位, cellOffsetRow, 0
                        , Common.Constant.DirectionTypeName(roomStructure.Direction));

                    // 名称
                    sheet.SetValue((int)xlCell.記号, cellOffsetRow, 0
                        , BM.DocData.ReadStructure(roomStructure.StructureID).Name);

                    // 種類
                    sheet.SetValue((int)xlCell.種類, cellOffsetRow, 0
                        , Common.Constant.WallTypeName(roomStructure.StructureType));

                    // 幅
                    sheet.SetValue((int)xlCell.幅, cellOffsetRow, 0
                        , roomStructure.Width);

                    // 高さ
                    sheet.SetValue((int)xlCell.高さ, cellOffsetRow, 0
                        , roomStructure.Height);

                    // 面積
                    sheet.SetValue((int)xlCell.面積, cellOffsetRow, 0
                        , roomStructure.Area);

                    // 差し引く窓面積
                    if (roomStructure.StructureType != Belnedex.CommonEntity.Building.ComponentTypes.屋根)
                    {
                        // Roof rows leave the window-area-to-subtract cell empty.
                        sheet.SetValue((int)xlCell.差し引く窓面積, cellOffsetRow, 0
                            , roomStructure.GlassArea);
                    }

                    // 合計面積
                    sheet.SetValue((int)xlCell.合計面積, cellOffsetRow, 0
                        , roomStructure.Total);
                }
                {
                    // Horizontal and shadow directions leave the eave and louver cells empty;
                    // other directions fill each one only when its lookup returns an object.
                    switch (roomStructure.Direction)
                    {
                        case Belnedex.CommonEntity.Building.DirectionTypes.水平:
                        case Belnedex.CommonEntity.Building.DirectionTypes.日影:
                            break;
                        default:
                            {
                                var windowRoof = BM.DocData.ReadWindowRoof(roomStructure.WindowRoofID);
                                if (windowRoof != null)
                                {
                                    // ひさし記号
                                    sheet.SetValue((int)xlCell.ひさし記号, cellOffsetRow, 0
                                        , windowRoof.Name);
                                }
                                // The louver name is looked up through ReadWindowRoof, like the
                                // eave.
                                var louver = BM.DocData.ReadWindowRoof(roomStructure.LouverID);
                                if (louver != null)
                                {
                                    // ルーバー記号
                                    sheet.SetValue((int)xlCell.ルーバー記号, cellOffsetRow, 0
                                        , louver.Name);

                                }
                            }
                            break;
                    }
                    // Only interior walls and doors get the non-air-conditioned next room, and
                    // only slab floors and underground walls get a ground depth; other types leave
                    // both cells empty.
                    switch (roomStructure.StructureType)
                    {
                        case Belnedex.CommonEntity.Building.ComponentTypes.内壁:
                        case Belnedex.CommonEntity.Building.ComponentTypes.ドア:
                            {
                                var nonAirCon = BM.DocData.ReadNonAirconNextRoomTemp(roomStructure.NonAirconNextRoomID);
                                if (nonAirCon != null)
                                {
                                    // 非空調室
                                    sheet.SetValue((int)xlCell.非空調室, cellOffsetRow, 0
                                        , nonAirCon.Name);
                                }
                            }
                            break;
                        case Belnedex.CommonEntity.Building.ComponentTypes.土間床:
                        case Belnedex.CommonEntity.Building.ComponentTypes.地中壁:
                            {
                                // 地中深さ
                                sheet.SetValue((int)xlCell.地中深さ, cellOffsetRow, 0
                                    , Common.Constant.GroundDepthName(roomStructure.UndergroundDepth));

                            }
                            break;
                    }

                }
                // 備考
                sheet.SetValue((int)xlCell.備考, cellOffsetRow, 0
                    , roomStructure.Note);

                cellOffsetRow++;

                dataRow = true;
            }
            // Empty room: one row holding only room columns, checked for a page break like a
            // component row.
            if (!dataRow)
            {
                if (chkNewPage(sourceSheet, ref sheet, ref cellOffsetRow))
                    dispRoom = false;

                setTitle(sheet, cellOffsetRow);

                if (!dispRoom)
                {
                    setDataRoomName(sheet, room, cellOffsetRow);
                    dispRoom = true;
                }
            }
        }

        /// <summary>
        /// When the offset passes endRow, resets it to 0 and starts a new page. If the sheet
        /// already has MaxHPageBreaksParSheet - 1 or more pages, it copies the template as a new
        /// sheet named outputSheetName plus printSheetCount (the second sheet gets suffix 2);
        /// otherwise it adds a page to the current sheet. Returns true only when a break happened.
        /// </summary>
        private bool chkNewPage(ExBook.AS.ExSheet sourceSheet, ref ExBook.AS.ExSheet sheet, ref int cellOffsetRow)
        {
            if ((this.startRow + cellOffsetRow) > this.endRow)
            {
                cellOffsetRow = 0;
                if (sheet.PageCount > Common.Constant.MaxHPageBreaksParSheet - 1)
                {
                    printSheetCount++;
                    var sheetName = outputSheetName + printSheetCount.ToString();
                    sheetNames.Add(sheetName);
                    sheet = sourceSheet.OwnerCollection.Copy(sourceSheet
                        , sheetName
                        , sourceSheet);
                }
                else
                {
                    AddPage(sheet);
                }
                return true;
            }
            return false;
        }
        private void setTitle(ExBook.AS.ExSheet sheet, int cellOffsetRow)
        {
            // Only the first row of each page writes the title.
            if (cellOffsetRow == 0)
            {
                if (printMaxPageCount > 1)
                {
                    // Page numbers continue across sheets: if MaxHPageBreaksParSheet were 10, page
                    // 3 of the second sheet would show 3 + 10*1 = 13.
                    var page = sheet.PageCount + (Common.Constant.MaxHPageBreaksParSheet * (printSheetCount - 1));
                    sheet.SetValue(
                        (int)xlCell.タイトル, outputSheetName
                         + string.Format(" [{0}/{1}]", page, this.printMaxPageCount));
                }
                else
                {
                    sheet.SetValue(
                        (int)xlCell.タイトル, outputSheetName);
                }
            }
        }

        /// <summary>
        /// Fills the floor, room number, name and area cells on the given row.
        /// </summary>
        private void setDataRoomName(ExBook.AS.ExSheet sheet, Entity.Room room, int cellOffsetRow)
        {

            // 階
            sheet.SetValue((int)xlCell.階, cellOffsetRow, 0, room.FloorName);

            // 室番号
            sheet.SetValue((int)xlCell.室番号, cellOffsetRow, 0, room.Number);

            // 室名称
            sheet.SetValue((int)xlCell.室名, cellOffsetRow, 0, room.Name);

            // 床面積
            sheet.SetValue((int)xlCell.床面積, cellOffsetRow, 0, room.Area);

            // 空調室
            if (roomAirConditionCalcFlag)
            {
                // A null air-conditioning value is printed as not air-conditioned.
                if (room.C_IsAirCondition ?? false)
                {
                    sheet.SetValue((int)xlCell.空調室, cellOffsetRow, 0, "○");
                }
                else
                {
                    sheet.SetValue((int)xlCell.空調室, cellOffsetRow, 0, "");
                }
            }
        }
    }
}

/*
 * Fills an Excel indoor-load list sheet from the document's zones, rooms and their computed loads,
 * spreading rows over as many pages and sheets as the data needs. UpdateSheet walks each zone,
 * optionally limited to outputZones, and picks one of three layouts: one row per child zone, a
 * load-category summary followed by one room table per category, or a plain room table. Before
 * each row it calls queryAddPage, which starts a new page, or a new sheet copied from an untouched
 * base copy, when the current page is full, and writes the page header on every fresh page. The
 * row writers then place values at the shared cellOffsetRow, and the totals writers fill fixed
 * totals cells. startRow and endRow, read once from the template, fix how many detail rows one
 * page holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    /// <summary>帳票：室内負荷表</summary>
    public class ReportSheetAggregateList : ReportSheet
    {
        /// <summary>
        /// Logger named after this class; UpdateSheet uses it only for its start and end entries.
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Each value is a key that the sheet resolves to a template cell. Values from 1 to 64 are
        /// detail-row cells, written with a row offset. Values from 101 to 164 are totals cells,
        /// written without an offset. 100 only marks the last detail row, and 200 is the note cell.
        /// </summary>
        private enum xlCell // Excelのセル番地
        {
            系統名 = 1,
            ゾーン名 = 2,

            /// <summary>
            /// startRow is read from this cell, so the 階 row is the first detail row of every page
            /// and the base that cellOffsetRow counts from.
            /// </summary>
            階 = 11,
            室番号 = 12,
            名称 = 13,
            室数 = 14,
            面積 = 15,
            容積 = 16,
            人員 = 17,
            設計外気量 = 18,

            /// <summary>
            /// Detail cells for cooling values at 9:00, 12:00, 14:00 and 16:00. The row writers
            /// fill them from the load's Value(HeatType, CalcTimeType) lookups.
            /// </summary>
            冷_室内SH_9 = 21,
            冷_室内SH_12 = 22,
            冷_室内SH_14 = 23,
            冷_室内SH_16 = 24,

            冷_外気TH_9 = 26,
            冷_外気TH_12 = 27,
            冷_外気TH_14 = 28,
            冷_外気TH_16 = 29,

            /// <summary>
            /// These four cells must stay consecutive and start at 30. The peak-time mark in the
            /// row writers is addressed as 30 plus the integer value of the peak CalcTimeType, so
            /// renumbering them moves that mark to another column.
            /// </summary>
            冷_合計TH_9 = 30,
            冷_合計TH_12 = 31,
            冷_合計TH_14 = 32,
            冷_合計TH_16 = 33,
            冷_単位負荷 = 34,

            冷_室内LH_9 = 35,
            冷_室内LH_12 = 36,
            冷_室内LH_14 = 37,
            冷_室内LH_16 = 38,

            冷_外気LH_9 = 41,
            冷_外気LH_12 = 42,
            冷_外気LH_14 = 43,
            冷_外気LH_16 = 44,

            冷_外気SH_9 = 45,
            冷_外気SH_12 = 46,
            冷_外気SH_14 = 47,
            冷_外気SH_16 = 48,

            /// <summary>
            /// Filled from SHRatio, computed at the cooling peak time rather than at a fixed hour.
            /// </summary>
            冷_顕熱比 = 49,

            /// <summary>
            /// Heating detail cells. All of them are filled from the 7:00 values only.
            /// </summary>
            暖_室内TH = 51,
            暖_外気TH = 52,
            暖_合計TH = 53,
            暖_単位負荷 = 54,

            冷_室内TH_9 = 61,
            冷_室内TH_12 = 62,
            冷_室内TH_14 = 63,
            冷_室内TH_16 = 64,

            /// <summary>
            /// endRow is read from this cell. One page holds the rows from 階 through this row,
            /// which is endRow - startRow + 1 detail rows.
            /// </summary>
            最大行 = 100,

            /// <summary>
            /// Totals cells. Only updateSheetSubZoneLoadTotal and updateSheetSubRoomLoadTotal write
            /// them, using SetValue without a row offset.
            /// </summary>
            計_室数 = 101,
            計_面積 = 102,
            計_容積 = 103,
            計_人員 = 104,
            計_設計外気量 = 105,

            計_冷_室内SH_9 = 121,
            計_冷_室内SH_12 = 122,
            計_冷_室内SH_14 = 123,
            計_冷_室内SH_16 = 124,

            計_冷_外気TH_9 = 126,
            計_冷_外気TH_12 = 127,
            計_冷_外気TH_14 = 128,
            計_冷_外気TH_16 = 129,

            /// <summary>
            /// As with the detail row, 130 to 133 must stay consecutive, because the totals writers
            /// address the peak-time mark as 130 plus the integer value of the peak time.
            /// </summary>
            計_冷_合計TH_9 = 130,
            計_冷_合計TH_12 = 131,
            計_冷_合計TH_14 = 132,
            計_冷_合計TH_16 = 133,
            計_冷_単位負荷 = 134,

            計_冷_室内LH_9 = 135,
            計_冷_室内LH_12 = 136,
            計_冷_室内LH_14 = 137,
            計_冷_室内LH_16 = 138,

            計_冷_外気LH_9 = 139,
            計_冷_外気LH_12 = 140,
            計_冷_外気LH_14 = 141,
            計_冷_外気LH_16 = 142,

            計_冷_外気SH_9 = 143,
            計_冷_外気SH_12 = 144,
            計_冷_外気SH_14 = 145,
            計_冷_外気SH_16 = 146,

            計_冷_顕熱比 = 147,

            計_暖_室内TH = 151,
            計_暖_外気TH = 152,
            計_暖_合計TH = 153,
            計_暖房_単位負荷 = 154,

            計_冷_室内TH_9 = 161,
            計_冷_室内TH_12 = 162,
            計_冷_室内TH_14 = 163,
            計_冷_室内TH_16 = 164,

            /// <summary>
            /// Written only in the load-category layout, after the category summary table.
            /// </summary>
            注意事項 = 200,
        }

        /// <summary>出力対象</summary>
        private List<int> outputZones;

        /// <summary>開始行</summary>
        private int startRow;
        /// <summary>終了行</summary>
        private int endRow;

        /// <summary>印刷枚数</summary>
        private int printSheetCount = 1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pageNumber"></param>
        public ReportSheetAggregateList(PageNumber pageNumber, List<int> outputZones = null)
            :
            base(pageNumber)
        {
            // The sheet name comes from the constant for 出力_室内負荷. It is also the stem for the
            // extra sheets queryAddPage creates, which are named with printSheetCount appended.
            _sheetName = Constant.ExcelSheetName(ExcelSheet.出力_室内負荷);
            // Null, the default, keeps every zone. A list limits UpdateSheet's outer loop to zones
            // whose ID it contains.
            this.outputZones = outputZones;
        }

        /// <summary>シートの更新</summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public override Boolean UpdateSheet(Belnedex.ExBook.AS.ExSheet sheet)
        {
            // Paired with the end log just before the return; nothing in between catches
            // exceptions.
            logger.Info(LogUtility.GetStartLog());

            // シートをコピーする
            Belnedex.ExBook.AS.ExSheet copy = CopySheetAfter(sheet, $"{SheetName}_Base");

            // cellOffsetRow is the row offset inside the current page, shared by queryAddPage and
            // all row writers. Starting at 0 lets the first queryAddPage write its header on the
            // template's own first page without adding a page. The _Base copy above is taken
            // before anything is written, so every later sheet copied from it starts blank.
            int cellOffsetRow = 0;
            // pageCount is recomputed before every table. queryAddPage uses it only to decide
            // whether the header shows a page suffix.
            int pageCount = 0;

            // 複数のシートを同時に印刷するときに、
            // シートが重なることのないようにするために、
            // 存在することないシート名から始まる名前のシートにする
            sheetNames.Add(SheetName);

            // シートのオリエンテーションを横にする
            sheet.PageOrientation = ExSheet.PageOrientations.Landscape;

            // サイクル行数の取得
            this.startRow = sheet.GetRow((int)ReportSheetAggregateList.xlCell.階);
            // Example: if 階 resolves to row 10 and 最大行 to row 29, a page holds 20 rows, and a row
            // offset of 20 is the first one that overflows into a new page.
            this.endRow = sheet.GetRow((int)ReportSheetAggregateList.xlCell.最大行);

            // Zones are visited in document order. Child zones are also in this collection, so
            // with no filter a child zone appears both as a row under its parent and with its own
            // pages.
            foreach (Belnedex.Brarerex.AcLoad6.Model.Entity.Zone zone in BM.DocData.Zones)
            {
                // 系統計の場合対象系統のデータのみ
                if (outputZones != null && outputZones.Contains(zone.ID) == false)
                {
                    // 対象となっていないゾーンはスキップ
                    continue;
                }

                // Records whether any row was written for the current table, so totals are written
                // only after at least one row.
                Boolean isExistSubZone = false;
                // 1-based page number shown in the header as [page/pageCount]. queryAddPage
                // advances it by reference each time it writes a header.
                int outputCount = 1;
                // The zone's own load supplies the totals for the child-zone and plain layouts,
                // and the category list that selects the category layout.
                Belnedex.Brarerex.AcLoad6.Model.Entity.ZoneLoad zoneLoad = BM.DocData.ReadZoneLoad(zone.ID);

                // 子ゾーン有りか？
                if (BM.DocData.Zones.Where(x => x.ParentID == zone.ID).Count() > 0)
                {
                    // 負荷集計ゾーン計
                    //   システム毎の設定行数
                    // ゾーンの出力枚数を算出
                    pageCount = (BM.DocData.Zones.Where(x => x.ParentID == zone.ID).Count() + (this.endRow - this.startRow)) / (this.endRow - this.startRow + 1);

                    // The pageCount above is a ceiling division by rows per page. With 20 rows per
                    // page (endRow - startRow = 19), 45 child zones give (45 + 19) / 20 = 3 pages,
                    // 20 give 39 / 20 = 1, and 21 give 40 / 20 = 2.
                    outputCount = 1;

                    // Children are those whose ParentID equals this zone's ID, written in list
                    // order. Each page header uses the 冷房負荷 total-type name, whatever the child's
                    // loads are.
                    foreach (Belnedex.Brarerex.AcLoad6.Model.Entity.Zone childZone in BM.DocData.Zones.FindAll(x => x.ParentID == zone.ID))
                    {
                        // シートにページを追加 
                        queryAddPage(copy, ref sheet, zone, LoadTotalType.冷房負荷, ref cellOffsetRow, pageCount, ref outputCount);
                        // Each child row shows the child zone's own LoadTotal, read separately for
                        // every child.
                        Belnedex.Brarerex.AcLoad6.Model.Entity.ZoneLoadTotalValue value = BM.DocData.ReadZoneLoad(childZone.ID).LoadTotal;
                        // Passing the child's name, not null, makes the row writer label the row
                        // as 系統 with that name.
                        updateSheetSubZoneLoad(sheet, childZone.Name, value, LoadTotalType.冷房負荷, cellOffsetRow);
                        // The offset moves on after each row. When startRow + cellOffsetRow passes
                        // endRow, the next queryAddPage starts a new page.
                        cellOffsetRow++;

                        isExistSubZone = true;
                    }

                    // Always true here, since this branch runs only when at least one child
                    // exists.
                    if (isExistSubZone == true)
                    {
                        // The totals row shows the parent zone's LoadTotal as computed in the
                        // document, not a sum of the rows written above.
                        updateSheetSubZoneLoadTotal(sheet, zoneLoad);
                    }

                    // 次は強制的に次のページに出力
                    cellOffsetRow = this.endRow;
                }
                else
                {
                    // The category layout is used only when the zone has at least one load
                    // category other than 冷房負荷. A zone whose categories are all 冷房負荷, or that has
                    // none, falls through to the plain room table.
                    if (zoneLoad.LoadCategory.Count >= 1 && zoneLoad.LoadCategory.Exists((x) => x.LoadTotalCategory != LoadTotalType.冷房負荷))
                    {
                        // ゾーンの出力枚数 室数 / (最大行数 - 開始フォーム行数) + 1
                        pageCount = (zoneLoad.LoadCategory.Count + (this.endRow - this.startRow)) / (this.endRow - this.startRow + 1);

                        // ゾーン負荷あり
                        outputCount = 1;

                        // First table: one row per load category, labelled ゾーン with the category's
                        // name. Its page header uses the 冷房負荷 name.
                        foreach (Belnedex.Brarerex.AcLoad6.Model.Entity.ZoneLoadValueByCategory category in zoneLoad.LoadCategory)
                        {
                            // シートにページを追加 
                            queryAddPage(copy, ref sheet, zone, LoadTotalType.冷房負荷, ref cellOffsetRow, pageCount, ref outputCount);
                            // Null as the zone name selects the ゾーン labelling, and the category
                            // type picks the name shown in 名称.
                            updateSheetSubZoneLoad(sheet, null, category.LoadValue, category.LoadTotalCategory, cellOffsetRow);
                            cellOffsetRow++;

                            isExistSubZone = true;
                        }

                        if (isExistSubZone == true)
                        {
                            // The summary table's totals are the whole zone's LoadTotal.
                            updateSheetSubZoneLoadTotal(sheet, zoneLoad);
                        }

                        // Written to the note cell of whichever sheet is current, which is the
                        // sheet holding the end of the category summary table.
                        sheet.SetValue((int)xlCell.注意事項, "注) 合計欄の室数、面積、容積、人員、外気量は、系統の合計値 (各行の縦計ではない)");

                        // An offset of endRow makes startRow + endRow exceed endRow at the next
                        // queryAddPage, as long as startRow is positive. So each category's room
                        // table opens on a new page with its own header.
                        cellOffsetRow = this.endRow;

                        // Reset before the per-category room tables so the summary's flag does not
                        // carry over into them.
                        isExistSubZone = false;

                        // The page counter restarts for the room tables, and again for each
                        // category below.
                        outputCount = 1;

                        // 負荷集計区分ごとの室負荷
                        foreach (Belnedex.Brarerex.AcLoad6.Model.Entity.ZoneLoadValueByCategory category in zoneLoad.LoadCategory)
                        {
                            // 室負荷の室数の取得
                            int count = 0;
                            // Reset for each category, so that category's totals are written only
                            // if one of its rooms was written.
                            isExistSubZone = false;

                            // Counting pass: sums RoomCount, with null taken as 0, over
                            // air-conditioned rooms of this zone whose RoomLoad has this category.
                            // It uses the same filter as the writing loop below, so pageCount
                            // matches the number of rows that loop writes.
                            foreach (Belnedex.Brarerex.AcLoad6.Model.Entity.Room room in BM.DocData.Rooms.FindAll(x => x.ZoneID == zone.ID))
                            {
                                if (room.C_IsAirCondition == true)
                                {
                                    // Each room's load is read here to test the category, and read
                                    // again in the writing loop.
                                    Belnedex.Brarerex.AcLoad6.Model.Entity.RoomLoad load = BM.DocData.ReadRoomLoad(room.ID);

                                    if (load.LoadCategory.Exists((x) => x.LoadTotalCategory == category.LoadTotalCategory))
                                    {
                                        // 室負荷 室数の加算
                                        count += room.RoomCount ?? 0;
                                    }
                                }
                            }

                            // ゾーンの出力枚数 室数 / (最大行数 - 開始フォーム行数) + 1
                            pageCount = (count + (this.endRow - this.startRow)) / (this.endRow - this.startRow + 1);

                            // Each category's room table numbers its pages from 1. The header
                            // shows this category's name, not 冷房負荷.
                            outputCount = 1;

                            // Writing pass in ViewOrder order. Order does not matter for the count
                            // above, but it sets the row order on the page.
                            foreach (Belnedex.Brarerex.AcLoad6.Model.Entity.Room room in BM.DocData.Rooms.FindAll(x => x.ZoneID == zone.ID).OrderBy(x => x.ViewOrder))
                            {
                                if (room.C_IsAirCondition == true)
                                {
                                    Belnedex.Brarerex.AcLoad6.Model.Entity.RoomLoad load = BM.DocData.ReadRoomLoad(room.ID);

                                    if (load.LoadCategory.Exists((x) => x.LoadTotalCategory == category.LoadTotalCategory))
                                    {
                                        // A room with RoomCount n gets n rows with identical
                                        // values, one per room, each showing 室数 1. For example,
                                        // RoomCount 3 writes three rows. A null or zero count
                                        // writes none.
                                        int hh = 1;
                                        while (hh <= (room.RoomCount ?? 0))
                                        {
                                            // シートにページを追加 
                                            queryAddPage(copy, ref sheet, zone, category.LoadTotalCategory, ref cellOffsetRow, pageCount, ref outputCount);
                                            // The value is the room's load for this category,
                                            // found in a fresh ReadRoomLoad. The Exists test just
                                            // above is what guards this Find.
                                            Belnedex.Brarerex.AcLoad6.Model.Entity.RoomLoadTotalValue value = BM.DocData.ReadRoomLoad(room.ID).LoadCategory.Find(x => x.LoadTotalCategory == category.LoadTotalCategory).LoadValue;
                                            // Room rows take their floor, number, name, area,
                                            // volume, people and outdoor air from the Room entity
                                            // itself, and only the loads from this category value.
                                            updateSheetSubRoomLoad(sheet, room, value, cellOffsetRow);
                                            cellOffsetRow++;

                                            hh++;
                                        }

                                        // Set once per room that has the category, after its rows
                                        // are written.
                                        isExistSubZone = true;
                                    }
                                }
                            }

                            // isExistSubZone is reset for each category, so totals are written
                            // only for a category that has written rooms.
                            if (isExistSubZone == true)
                            {
                                // The category totals come from the zone's value for that
                                // category, category.LoadValue, not from adding up the room rows.
                                updateSheetSubRoomLoadTotal(sheet, category.LoadValue);
                            }

                            // 次は強制的に次のページに出力
                            cellOffsetRow = this.endRow;
                        }
                    }
                    else
                    {
                        // ゾーン負荷なし
                        int roomCount = 0;
                        // Plain layout for zones without children or qualifying categories. The
                        // counting rule matches the writing loop: air-conditioned rooms only, with
                        // null RoomCount taken as 0.
                        foreach (Belnedex.Brarerex.AcLoad6.Model.Entity.Room room in BM.DocData.Rooms.FindAll(x => x.ZoneID == zone.ID))
                        {
                            if (room.C_IsAirCondition == true)
                            {
                                roomCount += room.RoomCount ?? 0;
                            }
                        }

                        // ゾーンの出力枚数 室数 / (最大行数 - 開始フォーム行数) + 1
                        pageCount = (roomCount + (this.endRow - this.startRow)) / (this.endRow - this.startRow + 1);

                        outputCount = 1;

                        // Rows use each room's overall LoadTotal, and every page header shows the
                        // 冷房負荷 name.
                        foreach (Belnedex.Brarerex.AcLoad6.Model.Entity.Room room in BM.DocData.Rooms.FindAll(x => x.ZoneID == zone.ID).OrderBy(x => x.ViewOrder))
                        {
                            if (room.C_IsAirCondition == true)
                            {
                                int hh = 1;
                                while (hh <= (room.RoomCount ?? 0))
                                {
                                    // シートにページを追加 
                                    queryAddPage(copy, ref sheet, zone, LoadTotalType.冷房負荷, ref cellOffsetRow, pageCount, ref outputCount);
                                    // Read again for each repeated row of the same room, so all n
                                    // rows of a room carry the same values.
                                    Belnedex.Brarerex.AcLoad6.Model.Entity.RoomLoadTotalValue value = BM.DocData.ReadRoomLoad(room.ID).LoadTotal;
                                    updateSheetSubRoomLoad(sheet, room, value, cellOffsetRow);
                                    cellOffsetRow++;

                                    hh++;
                                }

                                // Set for every air-conditioned room, even one whose RoomCount is
                                // null or 0 and therefore wrote no rows, so such a zone still gets
                                // its totals written.
                                isExistSubZone = true;
                            }
                        }

                        if (isExistSubZone == true)
                        {
                            // Zone totals come from the zone's LoadTotal, as in the child-zone
                            // layout.
                            updateSheetSubZoneLoadTotal(sheet, zoneLoad);
                        }

                        // 次は強制的に次のページに出力
                        cellOffsetRow = this.endRow;
                    }
                }
            }
            // Paired with the start log. The method returns true on every path that gets here.
            logger.Info(LogUtility.GetEndLog());
            return true;
        }

        /// <summary>
        /// ページの追加
        /// </summary>
        /// <param name="sourceSheet"></param>
        /// <param name="sheet"></param>
        /// <param name="zone"></param>
        /// <param name="loadtotal"></param>
        /// <param name="cellOffsetRow"></param>
        /// <param name="pageCount"></param>
        /// <param name="page"></param>
        private void queryAddPage(Belnedex.ExBook.AS.ExSheet sourceSheet, ref Belnedex.ExBook.AS.ExSheet sheet, Belnedex.Brarerex.AcLoad6.Model.Entity.Zone zone, LoadTotalType loadtotal, ref int cellOffsetRow, int pageCount, ref int page)
        {
            // ページを超えているかのチェック
            if (this.startRow + cellOffsetRow > this.endRow)
            {
                // オフセット行をリセット
                cellOffsetRow = 0;

                // Once the current sheet already holds MaxHPageBreaksParSheet pages, later pages
                // go onto a new sheet instead of being added. Example: with a limit of 10, an
                // overflow seen when PageCount is 10 creates a sheet, and one seen at 9 adds a
                // tenth page.
                if (sheet.PageCount > Constant.MaxHPageBreaksParSheet - 1)
                {
                    // 印刷対象のシート数を加算
                    this.printSheetCount++;

                    // 新規シートを作成する
                    var newSheetName = $"{SheetName}{printSheetCount}";
                    // Registering the name in sheetNames keeps the new sheet in the set that is
                    // printed together.
                    sheetNames.Add(newSheetName);
                    // The new sheet is copied from the blank _Base copy and returned through the
                    // ref parameter. From this call on, the caller's row and totals writes go to
                    // this sheet.
                    sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, newSheetName, sourceSheet);
                }
                else
                {
                    // The page is added to the same sheet, and the offset reset above makes the
                    // next row the first row of that page.
                    AddPage(sheet);
                }

            }

            // The header is written only for the first row of a page. That happens after an
            // overflow reset, and on the very first call of the report when the offset still
            // starts at 0.
            if (cellOffsetRow == 0)
            {
                // The 系統名 header cell always shows the outer zone's name, even on pages that list
                // its child zones.
                sheet.SetValue((int)xlCell.系統名, zone.Name);

                // Constant.LoadTotals maps the total type to its display name. For room tables in
                // the category layout this is the category, otherwise 冷房負荷.
                string name = Constant.LoadTotals[loadtotal].Name;

                // 複数ページにわたる場合、ページ番号を付加
                if (pageCount > 1)
                {
                    // With pageCount 3, the second page reads " [2/3]" after the name. A table
                    // that fits on one page gets no suffix.
                    name += " [" + page.ToString() + "/" + pageCount.ToString() + "]";
                }

                sheet.SetValue((int)xlCell.ゾーン名, name);

                // The counter advances only when a header is written, so it counts pages rather
                // than rows.
                page++;
            }
        }

        /// <summary>
        /// ゾーン負荷集計表を更新
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="zoneName"></param>
        /// <param name="laod"></param>
        /// <param name="loadtotalType"></param>
        /// <param name="cellOffsetRow"></param>
        private void updateSheetSubZoneLoad(Belnedex.ExBook.AS.ExSheet sheet, String zoneName, Belnedex.Brarerex.AcLoad6.Model.Entity.ZoneLoadTotalValue laod, LoadTotalType loadtotalType, int cellOffsetRow)
        {
            // =============================== 系統の場合
            if (zoneName != null)
            {
                // A non-null name marks a child-zone row: 室番号 shows 系統 and 名称 shows the child's
                // name.
                sheet.SetValue((int)xlCell.室番号, cellOffsetRow, 0, "系統");
                sheet.SetValue((int)xlCell.名称, cellOffsetRow, 0, zoneName);
            }
            else
            {
                // A null name marks a category row: 室番号 shows ゾーン and 名称 shows the category's
                // display name.
                sheet.SetValue((int)xlCell.室番号, cellOffsetRow, 0, "ゾーン");
                sheet.SetValue((int)xlCell.名称, cellOffsetRow, 0, Constant.LoadTotals[loadtotalType].Name);
            }
           
            // The quantity columns use the aggregated values on the zone total (room count, floor
            // area, volume, people and design outdoor air), each converted to decimal.
            sheet.SetValue((int)xlCell.室数, cellOffsetRow, 0, ConvertUtility.ToDecimal(laod.RoomCount));
            sheet.SetValue((int)xlCell.面積, cellOffsetRow, 0, ConvertUtility.ToDecimal(laod.FloorArea));
            sheet.SetValue((int)xlCell.容積, cellOffsetRow, 0, ConvertUtility.ToDecimal(laod.Volume));
            sheet.SetValue((int)xlCell.人員, cellOffsetRow, 0, ConvertUtility.ToDecimal(laod.PeopleCount));
            sheet.SetValue((int)xlCell.設計外気量, cellOffsetRow, 0, ConvertUtility.ToDecimal(laod.OutdoorAirVolume));

            // 室内負荷
            LoadValue indoor = laod.IndoorLoad;

            // =============室内負荷  冷房SH

            // 「ゾーン集計」1行目の 「室内顕熱冷」<== 「ゾーン室内負荷」の 「冷房SH」の 「室内」 「9:00,12:00,14:00,16:00」
            sheet.SetValue((int)xlCell.冷_室内SH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_09_00)));

            // The other three times follow the 9:00 pattern, differing only in the CalcTimeType
            // argument.
            sheet.SetValue((int)xlCell.冷_室内SH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_12_00)));

            sheet.SetValue((int)xlCell.冷_室内SH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_14_00)));

            sheet.SetValue((int)xlCell.冷_室内SH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_16_00)));

            // =============室内負荷  冷房LH

            // 「ゾーン集計」4行目の「室内潜熱冷」<== 「ゾーン室内負荷」の 「冷房LH」の 「室内」 「9:00,12:00,14:00,16:00」

            sheet.SetValue((int)xlCell.冷_室内LH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_09_00)));

            // Latent heat uses the same indoor load as the sensible rows, with HeatType.LH.
            sheet.SetValue((int)xlCell.冷_室内LH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_12_00)));

            sheet.SetValue((int)xlCell.冷_室内LH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_14_00)));

            sheet.SetValue((int)xlCell.冷_室内LH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_16_00)));

            // =============外気 冷房LH
            // 「ゾーン集計」12行目の 冷房 「外気LH」  <== 「ゾーン外気負荷」の 「冷房LH」の 「外気」 「9:00,12:00,14:00,16:00」

            // 「ゾーン集計」 外気潜熱冷
            LoadValue outdoor = laod.OutdoorAirLoad;

            // Latent outdoor-air values come from OutdoorAirLoad at the four cooling times.
            sheet.SetValue((int)xlCell.冷_外気LH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_09_00)));

            sheet.SetValue((int)xlCell.冷_外気LH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_12_00)));

            sheet.SetValue((int)xlCell.冷_外気LH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_14_00)));

            sheet.SetValue((int)xlCell.冷_外気LH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_16_00)));

            // 「ゾーン集計」13行目の 冷房 「外気SH」  <== 「ゾーン外気負荷」の 「冷房SH」の 「外気」 「9:00,12:00,14:00,16:00」

            sheet.SetValue((int)xlCell.冷_外気SH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_09_00)));

            // Sensible outdoor-air values, from the same OutdoorAirLoad object.
            sheet.SetValue((int)xlCell.冷_外気SH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_12_00)));

            sheet.SetValue((int)xlCell.冷_外気SH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_14_00)));

            sheet.SetValue((int)xlCell.冷_外気SH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_16_00)));

            // =============冷房TH室内
            // 「ゾーン集計」7行目の 冷房 「室内TH」 <==「ゾーン室内負荷」の 「冷房TH」の 「室内」 「9:00,12:00,14:00,16:00」
            sheet.SetValue((int)xlCell.冷_室内TH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_09_00)));

            // Indoor total heat at the other cooling times, filling cells 61 to 64.
            sheet.SetValue((int)xlCell.冷_室内TH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_12_00)));

            sheet.SetValue((int)xlCell.冷_室内TH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_14_00)));

            sheet.SetValue((int)xlCell.冷_室内TH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // =============冷房外気 ********


            // 「ゾーン集計」10行目の 冷房 「外気TH」  <== 「ゾーン外気負荷」の 「冷房TH」の 「外気」 「9:00,12:00,14:00,16:00」

            LoadValue outside = laod.OutdoorAirLoad;
            // outside reads the same OutdoorAirLoad property as outdoor above, so both names give
            // the same values.
            sheet.SetValue((int)xlCell.冷_外気TH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(outside.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.冷_外気TH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(outside.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.冷_外気TH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(outside.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.冷_外気TH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(outside.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // =============冷房合計TH

            // 「ゾーン集計」 ゾーン 集計 小項目「冷」1行目の 冷房 「合計TH」  <== 「冷房TH」の 「合計」

            LoadValue total = laod.Total;
            // The combined total, laod.Total, is written at the four cooling times. These are the
            // cells that the peak mark below points into.
            sheet.SetValue((int)xlCell.冷_合計TH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.冷_合計TH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.冷_合計TH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.冷_合計TH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // ゾーン集計 「冷」単位負荷
            // 1行目の 冷房 「ピーク」 <== 「合計TH」冷房の最大値
            CalcTimeType sum = total.SummerTHMaxTime();
            // The peak time is the one returned by SummerTHMaxTime on the combined total. Adding
            // its integer value to 30 picks one of the four 合計TH cells in this row for SetULine.
            SetULine(sheet, 30 + (int)sum, cellOffsetRow);
            // The unit load is taken only at the peak time, through TotalUnit on the zone total,
            // not on the LoadValue.
            sheet.SetValue((int)xlCell.冷_単位負荷, cellOffsetRow, 0, ConvertUtility.ToDecimal(laod.TotalUnit(HeatType.TH, sum)));

            // =============冷房顕熱比(SHF)
            // 「ゾーン集計」 「 4 冷」 「顕熱比」 　<== 最大値の顕熱比
            decimal shr = ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, sum)) + ConvertUtility.ToDecimal(outside.Value(HeatType.SH, sum));
            // The ratio is computed at the peak time. shr is indoor SH plus outdoor SH at that
            // time, and it is passed to SHRatio together with the combined TH at the same time.
            sheet.SetValue((int)xlCell.冷_顕熱比, cellOffsetRow, 0, total.SHRatio(shr, total.Value(HeatType.TH, sum)));

            // = =============暖房室内TH  ********
            // 「ゾーン集計」7行目の 暖房 「室内TH」 <== 「ゾーン室内負荷」の 「暖房TH」の 「室内」 「7:00」
            sheet.SetValue((int)xlCell.暖_室内TH, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            //　=============暖房外気TH  ********
            // 10行目の 暖房 「外気TH」 <== 「ゾーン外気負荷」の 「暖房TH」の 「外気」 「7:00」
            sheet.SetValue((int)xlCell.暖_外気TH, cellOffsetRow, 0, ConvertUtility.ToDecimal(outside.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            // =============暖房合計TH
            // 「ゾーン集計」 ゾーン集計 小項目「暖房」1行目の 暖房 「合計ＴＨ」  <== 「暖房TH」の 「合計」 「7:00」
            sheet.SetValue((int)xlCell.暖_合計TH, cellOffsetRow, 0, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_07_00)));

            // 暖房 単位負荷 「7:00」
            sheet.SetValue((int)xlCell.暖_単位負荷, cellOffsetRow, 0, ConvertUtility.ToDecimal(laod.TotalUnit(HeatType.TH, CalcTimeType.時刻_07_00)));
        }

        /// <summary>
        /// ゾーン負荷集計表の合計欄を更新
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="laod"></param>
        private void updateSheetSubZoneLoadTotal(Belnedex.ExBook.AS.ExSheet sheet, Belnedex.Brarerex.AcLoad6.Model.Entity.ZoneLoad laod)
        {
            // The totals row shows the zone's LoadTotal. It takes the whole ZoneLoad, whereas
            // updateSheetSubRoomLoadTotal takes one ZoneLoadTotalValue directly.
            Belnedex.Brarerex.AcLoad6.Model.Entity.ZoneLoadTotalValue loadTotal = laod.LoadTotal;

            // Totals cells are written without a row offset. After queryAddPage has switched
            // sheets, they go to the sheet held by the caller at that moment.
            sheet.SetValue((int)xlCell.計_室数, ConvertUtility.ToDecimal(loadTotal.RoomCount));
            sheet.SetValue((int)xlCell.計_面積, ConvertUtility.ToDecimal(loadTotal.FloorArea));
            sheet.SetValue((int)xlCell.計_容積, ConvertUtility.ToDecimal(loadTotal.Volume));
            sheet.SetValue((int)xlCell.計_人員, ConvertUtility.ToDecimal(loadTotal.PeopleCount));
            sheet.SetValue((int)xlCell.計_設計外気量, ConvertUtility.ToDecimal(loadTotal.OutdoorAirVolume));

            // 室内負荷
            LoadValue indoor = loadTotal.IndoorLoad;
            // Indoor sensible, latent and total heat at the four cooling times, in the same order
            // as the detail rows.
            sheet.SetValue((int)xlCell.計_冷_室内SH_9, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_室内SH_12, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_室内SH_14, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_室内SH_16, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.計_冷_室内LH_9, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_室内LH_12, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_室内LH_14, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_室内LH_16, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.計_冷_室内TH_9, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_室内TH_12, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_室内TH_14, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_室内TH_16, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // 外気負荷
            LoadValue outdoor = loadTotal.OutdoorAirLoad;
            // Outdoor-air latent, sensible and total heat follow the same four-time pattern.
            sheet.SetValue((int)xlCell.計_冷_外気LH_9, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_外気LH_12, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_外気LH_14, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_外気LH_16, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.計_冷_外気SH_9, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_外気SH_12, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_外気SH_14, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_外気SH_16, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.計_冷_外気TH_9, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_外気TH_12, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_外気TH_14, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_外気TH_16, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // 合計
            LoadValue total = loadTotal.Total;
            // Combined totals at the cooling times. The peak mark below points into these cells.
            sheet.SetValue((int)xlCell.計_冷_合計TH_9, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_合計TH_12, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_合計TH_14, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_合計TH_16, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // 冷房 ピーク時刻の単位負荷
            CalcTimeType peak = total.SummerTHMaxTime();
            // The offset 130 is the first 計_冷_合計TH cell, so the peak time's integer value picks
            // the totals cell to mark, just as 30 does in the detail rows.
            SetULine(sheet, 130 + (int)peak);
            // Unit load at the zone's own peak time, which can differ from the peaks of the rows
            // above.
            sheet.SetValue((int)xlCell.計_冷_単位負荷, ConvertUtility.ToDecimal(loadTotal.TotalUnit(HeatType.TH, peak)));

            // 冷房顕熱比(SHF)
            decimal shr = ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, peak)) + ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, peak));
            // Same ratio rule as the detail rows: indoor SH plus outdoor SH at the peak, against
            // the total TH at the peak.
            sheet.SetValue((int)xlCell.計_冷_顕熱比, total.SHRatio(shr, total.Value(HeatType.TH, peak)));

            // 暖房 「7:00」
            sheet.SetValue((int)xlCell.計_暖_室内TH, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            // Heating totals use the 7:00 values of the same indoor, outdoor and combined loads.
            sheet.SetValue((int)xlCell.計_暖_外気TH, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            sheet.SetValue((int)xlCell.計_暖_合計TH, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            sheet.SetValue((int)xlCell.計_暖房_単位負荷, ConvertUtility.ToDecimal(loadTotal.TotalUnit(HeatType.TH, CalcTimeType.時刻_07_00)));
        }

        /// <summary>
        /// 室負荷の行を更新
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="laod"></param>
        /// <param name="cellOffsetRow"></param>
        private void updateSheetSubRoomLoad(Belnedex.ExBook.AS.ExSheet sheet, Belnedex.Brarerex.AcLoad6.Model.Entity.Room room, Belnedex.Brarerex.AcLoad6.Model.Entity.RoomLoadTotalValue laod, int cellOffsetRow)
        {
            // Room rows show the room's own floor name, number and name. The 系統/ゾーン labels are
            // used only by zone rows.
            sheet.SetValue((int)xlCell.階, cellOffsetRow, 0, room.FloorName);
            sheet.SetValue((int)xlCell.室番号, cellOffsetRow, 0, room.Number);
            sheet.SetValue((int)xlCell.名称, cellOffsetRow, 0, room.Name);
            // Fixed at 1 because a room with RoomCount n is written as n separate rows by the
            // caller.
            sheet.SetValue((int)xlCell.室数, cellOffsetRow, 0, 1m);
            // Area, volume, people and design outdoor air are per-room values from the Room
            // entity, not from the load object passed in.
            sheet.SetValue((int)xlCell.面積, cellOffsetRow, 0, ConvertUtility.ToDecimal(room.Area));
            sheet.SetValue((int)xlCell.容積, cellOffsetRow, 0, ConvertUtility.ToDecimal(room.Volume));
            sheet.SetValue((int)xlCell.人員, cellOffsetRow, 0, ConvertUtility.ToDecimal(room.HumanLoadPeopleCount));
            sheet.SetValue((int)xlCell.設計外気量, cellOffsetRow, 0, ConvertUtility.ToDecimal(room.OutdoorAirDesign));

            // 室内負荷
            LoadValue indoor = laod.IndoorLoadTotal;
            // Room loads expose the indoor side as IndoorLoadTotal and the combined side as
            // LoadTotal, whereas zone totals use IndoorLoad and Total.
            sheet.SetValue((int)xlCell.冷_室内SH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.冷_室内SH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.冷_室内SH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.冷_室内SH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.冷_室内LH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.冷_室内LH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.冷_室内LH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.冷_室内LH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.冷_室内TH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.冷_室内TH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.冷_室内TH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.冷_室内TH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // 外気負荷
            LoadValue outdoor = laod.OutdoorAirLoad;
            // Outdoor-air latent, sensible and total heat at the four cooling times.
            sheet.SetValue((int)xlCell.冷_外気LH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.冷_外気LH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.冷_外気LH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.冷_外気LH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.冷_外気SH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.冷_外気SH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.冷_外気SH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.冷_外気SH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.冷_外気TH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.冷_外気TH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.冷_外気TH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.冷_外気TH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // 合計
            LoadValue total = laod.LoadTotal;
            // The combined total at the cooling times, which SummerTHMaxTime then searches for the
            // peak.
            sheet.SetValue((int)xlCell.冷_合計TH_9, cellOffsetRow, 0, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.冷_合計TH_12, cellOffsetRow, 0, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.冷_合計TH_14, cellOffsetRow, 0, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.冷_合計TH_16, cellOffsetRow, 0, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // 冷房 ピーク時刻の単位負荷
            CalcTimeType peak = total.SummerTHMaxTime();
            // Same 30-plus-peak addressing as the zone row, here passing the row offset and a zero
            // column offset to SetULine.
            SetULine(sheet, 30 + (int)peak, cellOffsetRow, 0);
            sheet.SetValue((int)xlCell.冷_単位負荷, cellOffsetRow, 0, ConvertUtility.ToDecimal(laod.TotalUnit(HeatType.TH, peak)));

            // 冷房顕熱比(SHF)
            decimal shr = ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, peak)) + ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, peak));
            // The ratio uses SH at this room's own peak time, from both its indoor and outdoor
            // loads.
            sheet.SetValue((int)xlCell.冷_顕熱比, cellOffsetRow, 0, total.SHRatio(shr, total.Value(HeatType.TH, peak)));

            // 暖房 「7:00」
            sheet.SetValue((int)xlCell.暖_室内TH, cellOffsetRow, 0, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            // Heating outdoor air, combined total and unit load are all read at 7:00, like the
            // indoor heating value.
            sheet.SetValue((int)xlCell.暖_外気TH, cellOffsetRow, 0, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            sheet.SetValue((int)xlCell.暖_合計TH, cellOffsetRow, 0, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            sheet.SetValue((int)xlCell.暖_単位負荷, cellOffsetRow, 0, ConvertUtility.ToDecimal(laod.TotalUnit(HeatType.TH, CalcTimeType.時刻_07_00)));
        }

        /// <summary>
        /// 室負荷の合計欄を更新
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="laod"></param>
        private void updateSheetSubRoomLoadTotal(Belnedex.ExBook.AS.ExSheet sheet, Belnedex.Brarerex.AcLoad6.Model.Entity.ZoneLoadTotalValue laod)
        {
            // Fills the totals cells from one ZoneLoadTotalValue. The category layout passes the
            // zone's value for one category here, so each category table's totals show that
            // category only.
            sheet.SetValue((int)xlCell.計_室数, ConvertUtility.ToDecimal(laod.RoomCount));
            sheet.SetValue((int)xlCell.計_面積, ConvertUtility.ToDecimal(laod.FloorArea));
            sheet.SetValue((int)xlCell.計_容積, ConvertUtility.ToDecimal(laod.Volume));
            sheet.SetValue((int)xlCell.計_人員, ConvertUtility.ToDecimal(laod.PeopleCount));
            sheet.SetValue((int)xlCell.計_設計外気量, ConvertUtility.ToDecimal(laod.OutdoorAirVolume));

            // 室内負荷
            LoadValue indoor = laod.IndoorLoad;
            // Indoor sensible, latent and total heat at the cooling times, in the same cell layout
            // as updateSheetSubZoneLoadTotal.
            sheet.SetValue((int)xlCell.計_冷_室内SH_9, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_室内SH_12, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_室内SH_14, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_室内SH_16, ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.計_冷_室内LH_9, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_室内LH_12, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_室内LH_14, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_室内LH_16, ConvertUtility.ToDecimal(indoor.Value(HeatType.LH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.計_冷_室内TH_9, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_室内TH_12, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_室内TH_14, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_室内TH_16, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // 外気負荷
            LoadValue outdoor = laod.OutdoorAirLoad;
            sheet.SetValue((int)xlCell.計_冷_外気LH_9, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_外気LH_12, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_外気LH_14, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_外気LH_16, ConvertUtility.ToDecimal(outdoor.Value(HeatType.LH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.計_冷_外気SH_9, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_外気SH_12, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_外気SH_14, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_外気SH_16, ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, CalcTimeType.時刻_16_00)));

            sheet.SetValue((int)xlCell.計_冷_外気TH_9, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_外気TH_12, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_外気TH_14, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_外気TH_16, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // 合計
            LoadValue total = laod.Total;
            // Combined totals for the category at the four cooling times.
            sheet.SetValue((int)xlCell.計_冷_合計TH_9, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_09_00)));
            sheet.SetValue((int)xlCell.計_冷_合計TH_12, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_12_00)));
            sheet.SetValue((int)xlCell.計_冷_合計TH_14, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_14_00)));
            sheet.SetValue((int)xlCell.計_冷_合計TH_16, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_16_00)));

            // 冷房 ピーク時刻の単位負荷
            CalcTimeType peak = total.SummerTHMaxTime();
            // Peak found on this category's combined total, marked at 130 plus its integer value.
            SetULine(sheet, 130 + (int)peak);
            sheet.SetValue((int)xlCell.計_冷_単位負荷, ConvertUtility.ToDecimal(laod.TotalUnit(HeatType.TH, peak)));

            // 冷房顕熱比(SHF)
            decimal shr = ConvertUtility.ToDecimal(indoor.Value(HeatType.SH, peak)) + ConvertUtility.ToDecimal(outdoor.Value(HeatType.SH, peak));
            // Ratio at the category's peak time: summed indoor and outdoor SH against the total
            // TH.
            sheet.SetValue((int)xlCell.計_冷_顕熱比, total.SHRatio(shr, total.Value(HeatType.TH, peak)));

            // 暖房 「7:00」
            sheet.SetValue((int)xlCell.計_暖_室内TH, ConvertUtility.ToDecimal(indoor.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            sheet.SetValue((int)xlCell.計_暖_外気TH, ConvertUtility.ToDecimal(outdoor.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            sheet.SetValue((int)xlCell.計_暖_合計TH, ConvertUtility.ToDecimal(total.Value(HeatType.TH, CalcTimeType.時刻_07_00)));
            // Heating unit load at 7:00 from TotalUnit on the category value, completing the
            // totals row.
            sheet.SetValue((int)xlCell.計_暖房_単位負荷, ConvertUtility.ToDecimal(laod.TotalUnit(HeatType.TH, CalcTimeType.時刻_07_00)));
        }
    }
}

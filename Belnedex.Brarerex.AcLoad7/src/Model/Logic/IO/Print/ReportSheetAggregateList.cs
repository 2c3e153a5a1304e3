/*
 * Writes an air-conditioning load report into a landscape sheet, zone by zone, filling rows
 * between the 階 row and the 最大行 row. UpdateSheet walks BM.DocData.Zones and skips zones not in
 * outputZones when that list is given. For each zone it picks one of three layouts: child-zone
 * rows, category rows followed by per-category room rows, or plain room rows. Each row is preceded
 * by a call to queryAddPage and written by a row writer, and each block ends with a summary
 * writer. queryAddPage may replace the caller's sheet with a fresh clone, so every later write
 * must use the sheet reference it returns. startRow, endRow, isPrintOutdoorAirLoad and
 * printSheetCount are shared state read across these methods.
 */
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// 空調負荷集計表
    /// </summary>
    public class ReportSheetAggregateList : ReportSheet
    {
       /// <summary>ILoggerインスタンス</summary>
        private static AlriDex.Common.Logging.Microsoft.Extensions.Logging.ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

       
        #region プライベート変数

        /// <summary>
        /// Excel出力対象ゾーン
        /// </summary>
        private List<int> outputZones = null;
       
        /// <summary>
        /// 室の空調負荷の開始行
        /// </summary>
        private int startRow;

        /// <summary>
        /// 室の空調負荷の終了行
        /// </summary>
        private int endRow;

        /// <summary>
        /// 外気処理の出力の有無 true:出力有 false:出力無
        /// </summary>
        private bool isPrintOutdoorAirLoad = true;

        /// <summary>
        /// 出力シート数
        /// </summary>
        /// <remarks>初期値は1</remarks>
        private int printSheetCount = 1;

       

        #endregion

        #region コンストラクタ

        /// <summary>
        /// ReportSheetAggregateList
        /// </summary>
        public ReportSheetAggregateList(PageNumber pageNumber, bool isPrintOutdoorAirLoad, List<int> outputZones = null) : base(pageNumber)
        {
            // The sheet name comes from the 熱負荷集計 entry. A null outputZones means UpdateSheet
            // prints every zone, while an empty list makes it skip them all.
            _sheetName = Constant.ExcelSheetName(ExcelSheet.熱負荷集計);
            this.outputZones = outputZones;
            // This flag is set once per object and read by queryAddPage and by all four writers.
            // It decides whether the outdoor-air columns and the combined totals are written, or
            // whether the total columns repeat the indoor figures.
            this.isPrintOutdoorAirLoad = isPrintOutdoorAirLoad;
        }

        #endregion

        #region パブリックメソッド


        #endregion

        #region プロテクテッドメソッド

        /// <summary>
        /// シート書き換え
        /// </summary>
        /// <param name="sheet">対象業務</param>
        /// <remarks>通常シートの書き換えをサブクラスで実装する</remarks>
        public override bool UpdateSheet(ExSheet sheet)
        {
            // Runs the whole report in one pass over the zones. Every path returns true, so
            // callers cannot learn of an empty result from the return value.
            logger.LogInformation(LogUtility.GetStartLog());
            // The sheet returned here, named SheetName plus "_Base", is only passed on as
            // sourceSheet. queryAddPage clones it when the working sheet already holds too many
            // pages, so it must exist before the first row is written.
            var copySheet = CopySheetAfter(sheet, $"{SheetName}_Base");

            // cellOffsetRow counts rows below startRow on the current page. Starting at 0 lets the
            // first zone use the original sheet's first page without a break. Each block later
            // sets it to endRow so that the next row forces a break.
            int cellOffsetRow = 0;//オフセット行
            // pageCnt is recomputed for every block as a ceiling division, (n + rows - 1) / rows,
            // where rows = endRow - startRow + 1. With 30 rows per page, 31 entries give (31 + 29)
            // / 30 = 2 pages, while 30 entries give 59 / 30 = 1.
            int pageCnt = 0;//ページ数
            // The first sheet's name is recorded first; queryAddPage appends the name of each
            // cloned sheet to the same list.
            sheetNames.Add(SheetName);

            sheet.PageOrientation = ExSheet.PageOrientations.Landscape;

            // startRow and endRow bound the row band that one page can hold. They come from the
            // rows of the 階 and 最大行 keys and stay fixed for the whole run.
            startRow = sheet.GetRow((int)xlCell.階);
            endRow = sheet.GetRow((int)xlCell.最大行);

            foreach (var zone in BM.DocData.Zones)
            {
                //出力対象ゾーンに含まれないIDはスキップ
                if (this.outputZones != null && !this.outputZones.Contains(zone.ID))
                {
                    // A skipped zone uses no rows and leaves cellOffsetRow, pageCnt and the
                    // current sheet as they were.
                    continue;
                }
                // isExists records whether the current block wrote a detail row, and the summary
                // cells are filled only when it did. pageNum is the 1-based page counter that
                // queryAddPage shows in the header and advances.
                bool isExists = false;
                int pageNum = 1;
                // The zone's own aggregate supplies the summary for a parent zone and the category
                // list for a zone without children.
                var zoneResult = BM.DocData.ReadZoneLoad(zone.ID);
                //子ゾーンを含んでいるか
                int subCount = BM.DocData.Zones.Where(x => x.ParentID == zone.ID).Count();
                // A zone that has child zones prints one row per child, labelled with the child's
                // name and taken from the child's LoadTotal, then the parent's summary. Its own
                // categories and rooms are not printed in this case.
                if (subCount > 0)
                {
                    // Example: with 30 rows per page and 45 child zones, (45 + 29) / 30 = 2, so
                    // the headers read "[1/2]" and then "[2/2]".
                    pageCnt = (subCount + (endRow - startRow)) / (endRow - startRow + 1);
                    pageNum = 1;
                    foreach (var subZone in BM.DocData.Zones.FindAll(x => x.ParentID == zone.ID))//子ゾーンを取出す
                    {
                        //ページが変わった場合は次のシートに出力する
                        queryAddPage(copySheet, ref sheet, zone, LoadTotalType.合計, ref cellOffsetRow, pageCnt, ref pageNum);
                        var subZoneLoad = BM.DocData.ReadZoneLoad(subZone.ID).LoadTotal;
                        // The queryAddPage call just above may have swapped sheet for a clone, so
                        // this row goes to whatever sheet it now refers to. The offset is advanced
                        // afterwards so that the next call can detect the end of the page.
                        updateSheetSubZoneLoad(sheet, subZone.Name, subZoneLoad, LoadTotalType.合計, cellOffsetRow); //Excelのシートに出力する
                        cellOffsetRow++;
                        isExists = true;
                    }
                    if (isExists)
                    {
                        // The summary cells take the parent zone's stored LoadTotal, not a sum of
                        // the child rows written above.
                        updateSheetSubZoneLoadTotal(sheet, zoneResult);//各ゾーンの合計出力する
                    }
                    // Setting the offset to endRow makes startRow + cellOffsetRow exceed endRow
                    // whenever startRow is above zero. The next zone therefore opens a new page
                    // even when this one left rows free.
                    cellOffsetRow = endRow;
                }
                else
                {
                    //ゾーンに空調負荷集計表の入っている場合
                    if (zoneResult.LoadCategory.Count >= 1)
                    {
                        // The category layout applies only when at least one category differs from
                        // 合計. A zone whose categories are all 合計 falls through to the plain room
                        // list below, as does a zone with no categories.
                        if (zoneResult.LoadCategory.Exists(x => x.LoadTotalCategory != LoadTotalType.合計))
                        {
                            //外気処理するしないでページ数の計算を行う
                            if (isPrintOutdoorAirLoad)
                            {
                                // Outdoor-air categories count toward the page total only when
                                // they will be printed, which matches the filter in the loop
                                // below. With four categories, one of them 外気, the count is 4 when
                                // outdoor air is printed and 3 when it is not.
                                pageCnt = (zoneResult.LoadCategory.Count + (endRow - startRow)) / (endRow - startRow + 1);
                            }
                            else
                            {
                                pageCnt = (zoneResult.LoadCategory.Where(x => x.LoadTotalCategory != LoadTotalType.外気).ToList().Count + (endRow - startRow)) / (endRow - startRow + 1);
                            }
                            
                            // The category rows form their own block, so the page counter restarts
                            // at 1 for them.
                            pageNum = 1;
                            //カテゴリ毎のループ
                            foreach (var category in zoneResult.LoadCategory)
                            {
                                if (isPrintOutdoorAirLoad || category.LoadTotalCategory != LoadTotalType.外気)
                                {
                                    // Every category row passes 合計 as the header type, so the page
                                    // header names the combined load while each row's name cell
                                    // shows its own category.
                                    queryAddPage(copySheet, ref sheet, zone, LoadTotalType.合計, ref cellOffsetRow, pageCnt, ref pageNum);
                                    // A null zone name makes updateSheetSubZoneLoad label the row
                                    // "ゾーン" and name it after the category instead of after a
                                    // child zone.
                                    updateSheetSubZoneLoad(sheet, null, category.LoadValue, category.LoadTotalCategory, cellOffsetRow);
                                    cellOffsetRow++;
                                    isExists = true;
                                }
                            }

                            if (isExists)
                            {
                                updateSheetSubZoneLoadTotal(sheet, zoneResult);
                            }
                            // Key 200 matches 注意事項. The note goes to whichever sheet is current
                            // after the category rows and their summary, and it is written only in
                            // this layout.
                            sheet.SetValue(200, "注) 合計欄の室数、面積、容積、人員、外気量は、系統の合計値 (各行の縦計ではない)");
                            // Forcing the offset to endRow and clearing the counters means each
                            // category's room list that follows starts on a new page, with its own
                            // page count.
                            cellOffsetRow = endRow;
                            isExists = false;
                            pageNum = 1;

                            foreach (var category in zoneResult.LoadCategory)
                            {
                                if (isPrintOutdoorAirLoad || category.LoadTotalCategory != LoadTotalType.外気)
                                {
                                    // isExists is reset for every category so that each category's
                                    // summary depends only on its own rooms.
                                    isExists = false;
                                    // roomCnt counts rows to be printed, not distinct rooms. An
                                    // air-conditioned room in this zone whose load has this
                                    // category adds its RoomCount, because it will be printed that
                                    // many times. A null C_IsAirCondition counts as false and a
                                    // null RoomCount as 0, so two rooms with counts 3 and null
                                    // give 3.
                                    var roomCnt = 0;
                                    foreach (var room in BM.DocData.Rooms.FindAll(x => x.ZoneID == zone.ID))
                                    {
                                        if (room.C_IsAirCondition ?? false)
                                        {
                                            if (BM.DocData.ReadRoomLoad(room.ID).LoadCategory.Exists(x => x.LoadTotalCategory == category.LoadTotalCategory))
                                            {
                                                roomCnt += (room.RoomCount ?? 0);
                                            }
                                        }
                                        
                                    }

                                    // Each category's room section gets its own page count, for
                                    // example 31 rows at 30 rows per page give 2 pages.
                                    pageCnt = ((roomCnt) + (endRow - startRow)) / (endRow - startRow + 1);
                                    pageNum = 1;
                                    // Rooms print in ViewOrder. The air-conditioning and category
                                    // tests here must match the counting loop above, or the
                                    // "[page/total]" header would disagree with the rows actually
                                    // written.
                                    foreach (var addRoom in BM.DocData.Rooms.FindAll(x => x.ZoneID == zone.ID).OrderBy(x => x.ViewOrder))
                                    {
                                        if (addRoom.C_IsAirCondition ?? false)
                                        {
                                            if (BM.DocData.ReadRoomLoad(addRoom.ID).LoadCategory.Exists(x => x.LoadTotalCategory == category.LoadTotalCategory))
                                            {
                                                // A room with RoomCount n yields n identical rows,
                                                // each showing a room count of 1. With RoomCount 0
                                                // or null no row is written, but isExists is still
                                                // set after the loop.
                                                for (var repeat = 1; repeat <= (addRoom.RoomCount ?? 0); repeat++)
                                                {
                                                    // Here the header type is the category itself, so
                                                    // each room page is titled with that category's name
                                                    // rather than 合計.
                                                    queryAddPage(copySheet, ref sheet, zone, category.LoadTotalCategory, ref cellOffsetRow, pageCnt, ref pageNum);
                                                    // Find returns the entry whose existence was checked
                                                    // above, so this reads the room's load for this
                                                    // category only.
                                                    var roomLoad = BM.DocData.ReadRoomLoad(addRoom.ID).LoadCategory.Find(x => x.LoadTotalCategory == category.LoadTotalCategory).LoadValue;
                                                    updateSheetSubRoomLoad(sheet, addRoom, roomLoad, cellOffsetRow, category.LoadTotalCategory); //Excelのシートに出力する
                                                    cellOffsetRow++;
                                                }
                                                isExists = true;
                                            }
                                        }
                                    }

                                    if (isExists)
                                    {
                                        // The category summary takes that category's zone-level
                                        // value from zoneResult, not a sum of the room rows.
                                        updateSheetSubRoomLoadTotal(sheet, category);
                                    }
                                    cellOffsetRow = endRow;
                                }
                            }
                            // Leaving the zone here skips the fallback block below, which would
                            // otherwise print the same rooms again under 合計.
                            continue;//ゾーンの中に空調負荷集計表があるなら、空調負荷の合計の処理をスルーする
                        }
                    }
                    //ゾーンの空調負荷集計表がないなら、ゾーンの合計を出力する
                    {
                        // Fallback for zones with no categories or only 合計 categories. roomCnt
                        // sums RoomCount over the air-conditioned rooms, with null as 0, to size
                        // the pages.
                        int roomCnt = 0;
                        foreach (var room in BM.DocData.Rooms.FindAll(x => x.ZoneID == zone.ID))
                        {
                            if (room.C_IsAirCondition ?? false)
                            {
                                roomCnt += room.RoomCount ?? 0;
                            }
                        }
                        pageCnt = ((roomCnt) + (endRow - startRow)) / (endRow - startRow + 1);
                        pageNum = 1;
                        // Each air-conditioned room is printed RoomCount times in ViewOrder, using
                        // its overall LoadTotal under the 合計 type.
                        foreach (var room in BM.DocData.Rooms.FindAll(x => x.ZoneID == zone.ID).OrderBy(x => x.ViewOrder))
                        {
                            if (room.C_IsAirCondition ?? false)
                            {
                                for (var repeat = 1; repeat <= (room.RoomCount ?? 0); repeat++)
                                {
                                    queryAddPage(copySheet, ref sheet, zone, LoadTotalType.合計, ref cellOffsetRow, pageCnt, ref pageNum);
                                    var roomLoad = BM.DocData.ReadRoomLoad(room.ID).LoadTotal;
                                    updateSheetSubRoomLoad(sheet, room, roomLoad, cellOffsetRow, LoadTotalType.合計);//各室Excelのシートに出力する
                                    cellOffsetRow++;
                                }
                                isExists = true;
                            }

                        }
                        if (isExists)
                        {
                            // The zone's stored total fills the summary cells once at least one
                            // air-conditioned room was met.
                            updateSheetSubZoneLoadTotal(sheet, zoneResult);//各ゾーンの合計出力する
                        }
                        // As in the other layouts, the offset is pushed to endRow so that the next
                        // zone starts on a new page.
                        cellOffsetRow = endRow;
                    }
                }
            }
            logger.LogInformation(LogUtility.GetEndLog());
            // All zones have been written by this point; the sheets that were used are listed in
            // sheetNames.
            return true;
        }

        /// <summary>
        /// 改ページの判定とページ見出しの出力
        /// </summary>
        /// <param name="sourceSheet">コピー元シート</param>
        /// <param name="sheet">出力するExcelシート</param>
        /// <param name="zone">ゾーン</param>
        /// <param name="loadtotal">負荷計算の種類</param>
        /// <param name="cellOffsetRow">オフセット行</param>
        /// <param name="pageCount">ページ数</param>
        /// <param name="page">現在のページ</param>
        private void queryAddPage(ExSheet sourceSheet, ref ExSheet sheet, Zone zone, LoadTotalType loadtotal,     ref int cellOffsetRow, int pageCount, ref int page)
        {
            // ページが変わるタイミングで、次のシートに出力する
            if (startRow + cellOffsetRow > endRow)
            {
                // A break happens when the next row would fall past endRow. With startRow 10 and
                // endRow 39, an offset of 30 points at row 40 and triggers one. The offset then
                // returns to 0, so the row goes to the top of the new page and the header below is
                // written.
                cellOffsetRow = 0;

                // PageBreaksの10個制限を超えないようにするための分岐
                if (sheet.PageCount > Constant.MaxHPageBreaksParSheet - 1)
                {
                    // Once the sheet's page count reaches MaxHPageBreaksParSheet, a new sheet is
                    // cloned from sourceSheet instead of adding a page. Because sheet is passed by
                    // ref, the caller now writes to the clone. printSheetCount starts at 1, so
                    // clones are named SheetName plus "2", then "3", and so on.
                    printSheetCount += 1;
                    string newSheetName = this.SheetName + printSheetCount;
                    sheetNames.Add(newSheetName);
                    sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, newSheetName, sourceSheet);
                }
                else
                {
                    // Below the limit, the current sheet gets one more page through the base
                    // class, and sheet keeps referring to it.
                    AddPage(sheet);
                }
                
            }
            

            //最初の行出力の場合
            if (cellOffsetRow == 0)
            {
                //ゾーン名
                sheet.SetValue((int)xlCell.系統名, zone.Name);
                //負荷計算の種類
                string loadName = Constant.LoadTotals[loadtotal].Name;
                // The header is written only at offset 0, which is either a block's first call on
                // the first sheet or the call right after a break. Without outdoor air, the type's
                // NameNoOutdoorAir label replaces its Name.
                if (!isPrintOutdoorAirLoad)
                {
                    loadName = Constant.LoadTotals[loadtotal].NameNoOutdoorAir;
                }
                if (pageCount > 1)
                {
                    // The page suffix is added only when the block spans more than one page. For
                    // example, page 2 of 3 gives the header "name [2/3]".
                    loadName += $" [{page}/{pageCount}]";
                }
                
                sheet.SetValue((int)xlCell.ゾーン名, loadName);
                // page advances only when a header is written, so it counts pages within the
                // current block. Each block resets it to 1.
                page++;
            }
        }

        /// <summary>
        /// ゾーン集計結果をExcelのシートに出力する
        /// </summary>
        /// <param name="sheet">出力するExcelシート</param>
        /// <param name="zoneName">ゾーン名</param>
        /// <param name="load">ゾーン集計結果</param>
        /// <param name="loadtotalType">空調負荷される時間</param>
        /// <param name="cellOffsetRow">オフセット行(最初の行を0にする)</param>
        /// <remarks>出力する業務</remarks>
        private void updateSheetSubZoneLoad(ExSheet sheet, string zoneName, ZoneLoadTotalValue load, LoadTotalType loadtotalType, int cellOffsetRow) 
        {

            // Writes one row at cellOffsetRow below startRow. A non-null zoneName marks a
            // child-zone row labelled "系統" with that name. A null zoneName marks a category row of
            // the zone itself, labelled "ゾーン" and named after loadtotalType.
            if (zoneName != null)
            {
                sheet.SetValue((int)xlCell.室番号, cellOffsetRow, 0, "系統");
                sheet.SetValue((int)xlCell.名称, cellOffsetRow, 0, zoneName);
            }
            else
            {
                sheet.SetValue((int)xlCell.室番号, cellOffsetRow, 0, "ゾーン");
                if (isPrintOutdoorAirLoad)
                {
                    sheet.SetValue((int)xlCell.名称, cellOffsetRow, 0, Constant.LoadTotals[loadtotalType].Name);
                }
                else
                {
                    sheet.SetValue((int)xlCell.名称, cellOffsetRow, 0, Constant.LoadTotals[loadtotalType].NameNoOutdoorAir);
                }
            }

            // The attribute columns come from the aggregate and always pass through ToDecimal.
            sheet.SetValue((int)xlCell.室数, cellOffsetRow, 0, load.RoomCount.ToDecimal());
            sheet.SetValue((int)xlCell.面積, cellOffsetRow, 0, load.FloorArea.ToDecimal());
            sheet.SetValue((int)xlCell.容積, cellOffsetRow, 0, load.Volume.ToDecimal());
            sheet.SetValue((int)xlCell.人員, cellOffsetRow, 0, load.PeopleCount.ToDecimal());
            sheet.SetValue((int)xlCell.設計外気量, cellOffsetRow, 0, load.OutdoorAirVolume.ToDecimal());

            //室内負荷 冷房
            LoadValue loadIndoor = load.IndoorLoad;
            // isNotRate is true only for a category row of type 外気. In that case the indoor cells
            // receive Value's result as returned, instead of through ToDecimal.
            bool isNotRate = (zoneName == null && loadtotalType == LoadTotalType.外気);//出力値の判定
            // Each heat type maps to four cells, and index i pairs with xlCalcTime[i]. Both arrays
            // must keep the same order of summer times (9, 12, 14, 16), or values land in the
            // wrong hour's column.
            var xlCellSH = new Dictionary<HeatType, xlCell[]>()
            {
                { HeatType.顕熱, new xlCell[]{ xlCell.冷_室内SH_9, xlCell.冷_室内SH_12, xlCell.冷_室内SH_14, xlCell.冷_室内SH_16 } },
                { HeatType.潜熱, new xlCell[]{ xlCell.冷_室内LH_9, xlCell.冷_室内LH_12, xlCell.冷_室内LH_14, xlCell.冷_室内LH_16 } },
                { HeatType.全熱, new xlCell[]{ xlCell.冷_室内TH_9, xlCell.冷_室内TH_12, xlCell.冷_室内TH_14, xlCell.冷_室内TH_16 } },
            };
            var xlCalcTime = new CalcTimeType[] { CalcTimeType.夏期_9, CalcTimeType.夏期_12, CalcTimeType.夏期_14, CalcTimeType.夏期_16 };
            foreach (var kvpair in xlCellSH)
            {
                HeatType heatType = kvpair.Key;
                xlCell[] cells = kvpair.Value;
                for (int i = 0; i < cells.Length; i += 1)
                {
                    var value = loadIndoor.Value(heatType, xlCalcTime[i]);
                    if (!isNotRate)
                    {
                        value = value.ToDecimal();
                    }
                    sheet.SetValue((int)cells[i], cellOffsetRow, 0, value);
                }
            }
            {
                var value = loadIndoor.Value(HeatType.全熱, CalcTimeType.冬期);
                if (!isNotRate)
                {
                    value = value.ToDecimal();
                }
                sheet.SetValue((int)xlCell.暖_室内TH, cellOffsetRow, 0, value);

                // With outdoor air printed, the row gets the outdoor-air columns and the combined
                // total. Without it, the total columns repeat the indoor totals and the outdoor
                // columns are not written.
                if (isPrintOutdoorAirLoad)
                {
                    //外気負荷
                    LoadValue loadOutdoorAir = load.OutdoorAirLoad;
                    //合計負荷
                    LoadValue loadTotal = load.Total;
                    //出力値の判定
                    isNotRate = (zoneName == null && !(loadtotalType == LoadTotalType.合計 || loadtotalType == LoadTotalType.合計 || loadtotalType == LoadTotalType.外気));
                    // isNotRate is recomputed with a different rule: outdoor cells skip ToDecimal
                    // only for category rows whose type is neither 合計 nor 外気, and child-zone rows
                    // are always converted. A 外気 category row therefore has raw indoor values but
                    // converted outdoor values.
                    xlCellSH = new Dictionary<HeatType, xlCell[]>()
                    {
                        { HeatType.潜熱, new xlCell[]{ xlCell.冷_外気LH_9, xlCell.冷_外気LH_12, xlCell.冷_外気LH_14, xlCell.冷_外気LH_16 } },
                        { HeatType.顕熱, new xlCell[]{ xlCell.冷_外気SH_9, xlCell.冷_外気SH_12, xlCell.冷_外気SH_14, xlCell.冷_外気SH_16 } },
                        { HeatType.全熱, new xlCell[]{ xlCell.冷_外気TH_9, xlCell.冷_外気TH_12, xlCell.冷_外気TH_14, xlCell.冷_外気TH_16 } },
                    };
                    xlCalcTime = new CalcTimeType[] { CalcTimeType.夏期_9, CalcTimeType.夏期_12, CalcTimeType.夏期_14, CalcTimeType.夏期_16 };
                    foreach (var kvpair in xlCellSH)
                    {
                        HeatType heatType = kvpair.Key;
                        xlCell[] cells = kvpair.Value;
                        for (int i = 0; i < cells.Length; i += 1)
                        {
                            var oaValue = loadOutdoorAir.Value(heatType, xlCalcTime[i]);
                            if (!isNotRate)
                            {
                                oaValue = oaValue.ToDecimal();
                            }
                            sheet.SetValue((int)cells[i], cellOffsetRow, 0, oaValue);
                        }
                    }
                    // The four summer total cells take Value directly, without ToDecimal, unlike
                    // the summary writers.
                    sheet.SetValue((int)xlCell.冷_合計TH_9, cellOffsetRow, 0, loadTotal.Value(HeatType.全熱, CalcTimeType.夏期_9));
                    sheet.SetValue((int)xlCell.冷_合計TH_12, cellOffsetRow, 0, loadTotal.Value(HeatType.全熱, CalcTimeType.夏期_12));
                    sheet.SetValue((int)xlCell.冷_合計TH_14, cellOffsetRow, 0, loadTotal.Value(HeatType.全熱, CalcTimeType.夏期_14));
                    sheet.SetValue((int)xlCell.冷_合計TH_16, cellOffsetRow, 0, loadTotal.Value(HeatType.全熱, CalcTimeType.夏期_16));
                    {
                        var oaValue = loadOutdoorAir.Value(HeatType.全熱, CalcTimeType.冬期);
                        if (!isNotRate)
                        {
                            oaValue = oaValue.ToDecimal();
                        }
                        sheet.SetValue((int)xlCell.暖_外気TH, cellOffsetRow, 0, oaValue);
                    }
                    {
                        // timeType is the summer time at which the combined total peaks. The
                        // marked cell is 冷_合計TH_9 (30) plus that time's integer value, so it lands
                        // on one of cells 30 to 33 only when (int)timeType is 0 to 3.
                        var timeType = loadTotal.SummerTHMaxTime();

                        // 全体SH比率用の短絡行
                        var ulineOffset = (int)xlCell.冷_合計TH_9 + (int)timeType;
                        SetULine(sheet, ulineOffset, cellOffsetRow);

                        // The unit load and the SH ratio both use the peak time, so they describe
                        // the same moment as the marked total cell.
                        sheet.SetValue((int)xlCell.冷_単位負荷, cellOffsetRow, 0, load.TotalUnit(HeatType.全熱, timeType).ToDecimal());
                        {
                            //室内顕熱とOA顕熱の合算
                            var SensibleHeat = loadIndoor.Value(HeatType.顕熱, timeType).ToDecimal() + loadOutdoorAir.Value(HeatType.顕熱, timeType).ToDecimal();
                            // The sensible part is indoor SH plus outdoor SH at the peak time.
                            // With indoor SH 30, outdoor SH 10 and a total of 50, SHRatio is
                            // passed 40 and 50.
                            sheet.SetValue((int)xlCell.冷_顕熱比, cellOffsetRow, 0, loadTotal.SHRatio(SensibleHeat, loadTotal.Value(HeatType.全熱, timeType)));
                            sheet.SetValue((int)xlCell.暖_合計TH, cellOffsetRow, 0, loadTotal.Value(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                            sheet.SetValue((int)xlCell.暖_単位負荷, cellOffsetRow, 0, load.TotalUnit(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                        }
                    }
                }
                else
                {
                    // In indoor-only mode, the peak, the IndoorUnit unit load and the ratio are
                    // all computed from the indoor load alone.
                    sheet.SetValue((int)xlCell.冷_合計TH_9, cellOffsetRow, 0, loadIndoor.Value(HeatType.全熱, CalcTimeType.夏期_9).ToDecimal());
                    sheet.SetValue((int)xlCell.冷_合計TH_12, cellOffsetRow, 0, loadIndoor.Value(HeatType.全熱, CalcTimeType.夏期_12).ToDecimal());
                    sheet.SetValue((int)xlCell.冷_合計TH_14, cellOffsetRow, 0, loadIndoor.Value(HeatType.全熱, CalcTimeType.夏期_14).ToDecimal());
                    sheet.SetValue((int)xlCell.冷_合計TH_16, cellOffsetRow, 0, loadIndoor.Value(HeatType.全熱, CalcTimeType.夏期_16).ToDecimal());
                    {
                        var timeType = loadIndoor.SummerTHMaxTime();

                        // 全体SH比率用の短絡行
                        var ulineOffset = (int)xlCell.冷_合計TH_9 + (int)timeType;
                        SetULine(sheet, ulineOffset, cellOffsetRow);

                        sheet.SetValue((int)xlCell.冷_単位負荷, cellOffsetRow, 0, load.IndoorUnit(HeatType.全熱, timeType).ToDecimal());
                        {
                            decimal SensibleHeat= loadIndoor.Value(HeatType.顕熱, timeType).ToDecimal();
                            sheet.SetValue((int)xlCell.冷_顕熱比, cellOffsetRow, 0, loadIndoor.SHRatio(SensibleHeat, loadIndoor.Value(HeatType.全熱, timeType)));
                            sheet.SetValue((int)xlCell.暖_合計TH, cellOffsetRow, 0, loadIndoor.Value(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                            sheet.SetValue((int)xlCell.暖_単位負荷, cellOffsetRow, 0, load.IndoorUnit(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                        }
                    }
                }
            }
        }
                
        /// <summary>
        /// ゾーン集計結果のサマリ部分をExcelのシートに出力する
        /// </summary>
        /// <param name="sheet">出力するExcelシート</param>
        /// <param name="load">ゾーン集計結果</param> 
        /// <remarks>出力する業務</remarks>
        private void updateSheetSubZoneLoadTotal(ExSheet sheet, ZoneLoad load)
        {
            // Fills a block's summary cells, which are the 計_ keys set without a row offset, from
            // the zone's LoadTotal. Every value goes through ToDecimal, whatever the category, and
            // the layout mirrors the row writer.
            var total = load.LoadTotal;
            sheet.SetValue((int)xlCell.計_室数, total.RoomCount.ToDecimal());
            sheet.SetValue((int)xlCell.計_面積, total.FloorArea.ToDecimal());
            sheet.SetValue((int)xlCell.計_容積, total.Volume.ToDecimal());
            sheet.SetValue((int)xlCell.計_人員, total.PeopleCount.ToDecimal());
            sheet.SetValue((int)xlCell.計_設計外気量, total.OutdoorAirVolume.ToDecimal());

            LoadValue loadIndoorTotal = total.IndoorLoad;
            sheet.SetValue((int)xlCell.計_冷_室内SH_9, loadIndoorTotal.Value(HeatType.顕熱, CalcTimeType.夏期_9).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内SH_12, loadIndoorTotal.Value(HeatType.顕熱, CalcTimeType.夏期_12).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内SH_14, loadIndoorTotal.Value(HeatType.顕熱, CalcTimeType.夏期_14).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内SH_16, loadIndoorTotal.Value(HeatType.顕熱, CalcTimeType.夏期_16).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内LH_9, loadIndoorTotal.Value(HeatType.潜熱, CalcTimeType.夏期_9).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内LH_12, loadIndoorTotal.Value(HeatType.潜熱, CalcTimeType.夏期_12).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内LH_14, loadIndoorTotal.Value(HeatType.潜熱, CalcTimeType.夏期_14).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内LH_16, loadIndoorTotal.Value(HeatType.潜熱, CalcTimeType.夏期_16).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内TH_9, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_9).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内TH_12, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_12).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内TH_14, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_14).ToDecimal());
            sheet.SetValue((int)xlCell.計_冷_室内TH_16, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_16).ToDecimal());
            sheet.SetValue((int)xlCell.計_暖_室内TH, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.冬期).ToDecimal());

            // The outdoor-air branch must match the one chosen by the row writers, so the summary
            // and the rows above it show the same set of columns.
            if (isPrintOutdoorAirLoad)
            {
                LoadValue loadOutdoorAirTotal = total.OutdoorAirLoad;
                sheet.SetValue((int)xlCell.計_冷_外気LH_9, loadOutdoorAirTotal.Value(HeatType.潜熱, CalcTimeType.夏期_9).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気LH_12, loadOutdoorAirTotal.Value(HeatType.潜熱, CalcTimeType.夏期_12).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気LH_14, loadOutdoorAirTotal.Value(HeatType.潜熱, CalcTimeType.夏期_14).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気LH_16, loadOutdoorAirTotal.Value(HeatType.潜熱, CalcTimeType.夏期_16).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気SH_9, loadOutdoorAirTotal.Value(HeatType.顕熱, CalcTimeType.夏期_9).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気SH_12, loadOutdoorAirTotal.Value(HeatType.顕熱, CalcTimeType.夏期_12).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気SH_14, loadOutdoorAirTotal.Value(HeatType.顕熱, CalcTimeType.夏期_14).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気SH_16, loadOutdoorAirTotal.Value(HeatType.顕熱, CalcTimeType.夏期_16).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気TH_9, loadOutdoorAirTotal.Value(HeatType.全熱, CalcTimeType.夏期_9).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気TH_12, loadOutdoorAirTotal.Value(HeatType.全熱, CalcTimeType.夏期_12).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気TH_14, loadOutdoorAirTotal.Value(HeatType.全熱, CalcTimeType.夏期_14).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_外気TH_16, loadOutdoorAirTotal.Value(HeatType.全熱, CalcTimeType.夏期_16).ToDecimal());
                LoadValue loadTotalTotal = total.Total;
                sheet.SetValue((int)xlCell.計_冷_合計TH_9, loadTotalTotal.Value(HeatType.全熱, CalcTimeType.夏期_9).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_12, loadTotalTotal.Value(HeatType.全熱, CalcTimeType.夏期_12).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_14, loadTotalTotal.Value(HeatType.全熱, CalcTimeType.夏期_14).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_16, loadTotalTotal.Value(HeatType.全熱, CalcTimeType.夏期_16).ToDecimal());
                {
                    var timeType = loadTotalTotal.SummerTHMaxTime();

                    // 全体SH比率用の短絡行
                    var ulineOffset = (int)xlCell.計_冷_合計TH_9 + (int)timeType;
                    // The peak marker here starts from 計_冷_合計TH_9 (130) and so lands on a summary
                    // cell, not a row cell.
                    SetULine(sheet, ulineOffset);

                    sheet.SetValue((int)xlCell.計_冷_単位負荷, total.TotalUnit(HeatType.全熱, timeType).ToDecimal());
                    {
                        // The summary SH ratio is built as in the rows: indoor plus outdoor
                        // sensible heat at the peak time, set against the combined total.
                        var SensibleHeat = loadIndoorTotal.Value(HeatType.顕熱, timeType).ToDecimal() + loadOutdoorAirTotal.Value(HeatType.顕熱, timeType).ToDecimal();
                        sheet.SetValue((int)xlCell.計_冷_顕熱比, loadTotalTotal.SHRatio(SensibleHeat, loadTotalTotal.Value(HeatType.全熱, timeType)));
                        sheet.SetValue((int)xlCell.計_暖_外気TH, loadOutdoorAirTotal.Value(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                        sheet.SetValue((int)xlCell.計_暖_合計TH, loadTotalTotal.Value(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                        sheet.SetValue((int)xlCell.計_暖房_単位負荷, total.TotalUnit(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                    }
                }
            }
            else
            {
                // Without outdoor air, the total summary cells repeat the indoor totals, and the
                // peak, the unit loads and the ratio come from indoor values only.
                sheet.SetValue((int)xlCell.計_冷_合計TH_9, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_9).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_12, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_12).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_14, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_14).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_16, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_16).ToDecimal());
                {
                    var timeType = loadIndoorTotal.SummerTHMaxTime();

                    // 全体SH比率用の短絡行
                    var ulineOffset = (int)xlCell.計_冷_合計TH_9 + (int)timeType;
                    SetULine(sheet, ulineOffset);

                    sheet.SetValue((int)xlCell.計_冷_単位負荷, total.IndoorUnit(HeatType.全熱, timeType).ToDecimal());
                    {
                        decimal SensibleHeat= loadIndoorTotal.Value(HeatType.顕熱, timeType).ToDecimal();
                        sheet.SetValue((int)xlCell.計_冷_顕熱比, loadIndoorTotal.SHRatio(SensibleHeat, loadIndoorTotal.Value(HeatType.全熱, timeType)));
                        sheet.SetValue((int)xlCell.計_暖_合計TH, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                        sheet.SetValue((int)xlCell.計_暖房_単位負荷, total.IndoorUnit(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                    }
                }
            }
        }

        /// <summary>
        /// 室集計結果Excelのシートに出力する
        /// </summary>
        /// <param name="sheet">出力するExcelシート</param>
        /// <param name="room">室</param>
        /// <param name="load">ゾーン集計結果</param>
        /// <param name="cellOffsetRow">オフセット行</param>
        /// <param name="loadtotalType">出力する業務</param>
        private void updateSheetSubRoomLoad(ExSheet sheet, Room room, RoomLoadTotalValue load, int cellOffsetRow, LoadTotalType loadtotalType)
        {
            // Writes one row for one copy of a room, using the room's own attributes rather than
            // aggregates. 室数 is fixed at 1, so a room printed n times appears as n rows of one
            // room each.
            sheet.SetValue((int)xlCell.階, cellOffsetRow, 0, room.FloorName);
            sheet.SetValue((int)xlCell.室番号, cellOffsetRow, 0, room.Number);
            sheet.SetValue((int)xlCell.名称, cellOffsetRow, 0, room.Name);
            sheet.SetValue((int)xlCell.室数, cellOffsetRow, 0, Decimal.One);
            sheet.SetValue((int)xlCell.面積, cellOffsetRow, 0, room.Area.ToDecimal());
            sheet.SetValue((int)xlCell.容積, cellOffsetRow, 0, room.Volume.ToDecimal());
            sheet.SetValue((int)xlCell.人員, cellOffsetRow, 0, room.HumanLoadPeopleCount.ToDecimal());
            sheet.SetValue((int)xlCell.設計外気量, cellOffsetRow, 0, room.OutdoorAirDesign.ToDecimal());

            //室内負荷 冷房
            LoadValue loadIndoor = load.IndoorLoadTotal;
            // Unlike the zone-row writer, this test ignores names: any 外気 row writes its indoor
            // values raw.
            bool isNotRate = (loadtotalType == LoadTotalType.外気);//出力値の判定
            var xlCellSH = new Dictionary<HeatType, xlCell[]>()
            {
                { HeatType.顕熱, new xlCell[]{ xlCell.冷_室内SH_9, xlCell.冷_室内SH_12, xlCell.冷_室内SH_14, xlCell.冷_室内SH_16 } },
                { HeatType.潜熱, new xlCell[]{ xlCell.冷_室内LH_9, xlCell.冷_室内LH_12, xlCell.冷_室内LH_14, xlCell.冷_室内LH_16 } },
                { HeatType.全熱, new xlCell[]{ xlCell.冷_室内TH_9, xlCell.冷_室内TH_12, xlCell.冷_室内TH_14, xlCell.冷_室内TH_16 } },
            };
            var xlCalcTime = new CalcTimeType[] { CalcTimeType.夏期_9, CalcTimeType.夏期_12, CalcTimeType.夏期_14, CalcTimeType.夏期_16 };
            foreach (var kvpair in xlCellSH)
            {
                HeatType heatType = kvpair.Key;
                xlCell[] cells = kvpair.Value;
                for (int i = 0; i < cells.Length; i += 1)
                {
                    var value = loadIndoor.Value(heatType, xlCalcTime[i]);
                    if (!isNotRate)
                    {
                        value = value.ToDecimal();
                    }
                    sheet.SetValue((int)cells[i], cellOffsetRow, 0, value);
                }
            }
            {
                var value = loadIndoor.Value(HeatType.全熱, CalcTimeType.冬期);
                if (!isNotRate)
                {
                    value = value.ToDecimal();
                }
                sheet.SetValue((int)xlCell.暖_室内TH, cellOffsetRow, 0, value);

                if (isPrintOutdoorAirLoad)
                {
                    //外気負荷
                    LoadValue loadOutdoorAir = load.OutdoorAirLoad;
                    //合計負荷
                    LoadValue loadTotal = load.LoadTotal;
                    //出力値の判定
                    isNotRate = !(loadtotalType == LoadTotalType.合計 || loadtotalType == LoadTotalType.合計 || loadtotalType == LoadTotalType.外気);
                    // The outdoor columns use the same rule as the zone rows, skipping ToDecimal
                    // for types other than 合計 and 外気. The fallback layout passes 合計, so both the
                    // indoor and outdoor cells of its rows are converted.
                    xlCellSH = new Dictionary<HeatType, xlCell[]>()
                    {
                        { HeatType.潜熱, new xlCell[]{ xlCell.冷_外気LH_9, xlCell.冷_外気LH_12, xlCell.冷_外気LH_14, xlCell.冷_外気LH_16 } },
                        { HeatType.顕熱, new xlCell[]{ xlCell.冷_外気SH_9, xlCell.冷_外気SH_12, xlCell.冷_外気SH_14, xlCell.冷_外気SH_16 } },
                        { HeatType.全熱, new xlCell[]{ xlCell.冷_外気TH_9, xlCell.冷_外気TH_12, xlCell.冷_外気TH_14, xlCell.冷_外気TH_16 } },
                    };
                    xlCalcTime = new CalcTimeType[] { CalcTimeType.夏期_9, CalcTimeType.夏期_12, CalcTimeType.夏期_14, CalcTimeType.夏期_16 };
                    foreach (var kvpair in xlCellSH)
                    {
                        HeatType heatType = kvpair.Key;
                        xlCell[] cells = kvpair.Value;
                        for (int i = 0; i < cells.Length; i += 1)
                        {
                            var oaValue = loadOutdoorAir.Value(heatType, xlCalcTime[i]);
                            if (!isNotRate)
                            {
                                oaValue = oaValue.ToDecimal();
                            }
                            sheet.SetValue((int)cells[i], cellOffsetRow, 0, oaValue);
                        }
                    }
                    sheet.SetValue((int)xlCell.冷_合計TH_9, cellOffsetRow, 0, loadTotal.Value(HeatType.全熱, CalcTimeType.夏期_9));
                    sheet.SetValue((int)xlCell.冷_合計TH_12, cellOffsetRow, 0, loadTotal.Value(HeatType.全熱, CalcTimeType.夏期_12));
                    sheet.SetValue((int)xlCell.冷_合計TH_14, cellOffsetRow, 0, loadTotal.Value(HeatType.全熱, CalcTimeType.夏期_14));
                    sheet.SetValue((int)xlCell.冷_合計TH_16, cellOffsetRow, 0, loadTotal.Value(HeatType.全熱, CalcTimeType.夏期_16));
                    {
                        var oaValue = loadOutdoorAir.Value(HeatType.全熱, CalcTimeType.冬期);
                        if (!isNotRate)
                        {
                            oaValue = oaValue.ToDecimal();
                        }
                        sheet.SetValue((int)xlCell.暖_外気TH, cellOffsetRow, 0, oaValue);
                    }
                    {
                        // The peak time comes from the room's combined total, and the marked cell
                        // is found the same way as in the zone rows.
                        var timeType = loadTotal.SummerTHMaxTime();

                        // 全体SH比率用の短絡行
                        var ulineOffset = (int)xlCell.冷_合計TH_9 + (int)timeType;
                        SetULine(sheet, ulineOffset, cellOffsetRow);

                        sheet.SetValue((int)xlCell.冷_単位負荷, cellOffsetRow, 0, load.TotalUnit(HeatType.全熱, timeType).ToDecimal());
                        {
                            //室内顕熱とOA顕熱の合算
                            var SensibleHeat = loadIndoor.Value(HeatType.顕熱, timeType).ToDecimal() + loadOutdoorAir.Value(HeatType.顕熱, timeType).ToDecimal();
                            sheet.SetValue((int)xlCell.冷_顕熱比, cellOffsetRow, 0, loadTotal.SHRatio(SensibleHeat, loadTotal.Value(HeatType.全熱, timeType)));
                            sheet.SetValue((int)xlCell.暖_合計TH, cellOffsetRow, 0, loadTotal.Value(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                            sheet.SetValue((int)xlCell.暖_単位負荷, cellOffsetRow, 0, load.TotalUnit(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                        }
                    }
                }
                else
                {
                    // In indoor-only mode, the total columns repeat the room's indoor totals, and
                    // the ratio and unit loads come from indoor values only.
                    sheet.SetValue((int)xlCell.冷_合計TH_9, cellOffsetRow, 0, loadIndoor.Value(HeatType.全熱, CalcTimeType.夏期_9).ToDecimal());
                    sheet.SetValue((int)xlCell.冷_合計TH_12, cellOffsetRow, 0, loadIndoor.Value(HeatType.全熱, CalcTimeType.夏期_12).ToDecimal());
                    sheet.SetValue((int)xlCell.冷_合計TH_14, cellOffsetRow, 0, loadIndoor.Value(HeatType.全熱, CalcTimeType.夏期_14).ToDecimal());
                    sheet.SetValue((int)xlCell.冷_合計TH_16, cellOffsetRow, 0, loadIndoor.Value(HeatType.全熱, CalcTimeType.夏期_16).ToDecimal());
                    {
                        var timeType = loadIndoor.SummerTHMaxTime();

                        // 全体SH比率用の短絡行
                        var ulineOffset = (int)xlCell.冷_合計TH_9 + (int)timeType;
                        SetULine(sheet, ulineOffset, cellOffsetRow);

                        sheet.SetValue((int)xlCell.冷_単位負荷, cellOffsetRow, 0, load.IndoorUnit(HeatType.全熱, timeType).ToDecimal());
                        {
                            decimal SensibleHeat= loadIndoor.Value(HeatType.顕熱, timeType).ToDecimal();
                            sheet.SetValue((int)xlCell.冷_顕熱比, cellOffsetRow, 0, loadIndoor.SHRatio(SensibleHeat, loadIndoor.Value(HeatType.全熱, timeType)));
                            sheet.SetValue((int)xlCell.暖_合計TH, cellOffsetRow, 0, loadIndoor.Value(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                            sheet.SetValue((int)xlCell.暖_単位負荷, cellOffsetRow, 0, load.IndoorUnit(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ゾーン集計結果のサマリ部分をExcelのシートに出力する(室数1のもの＝室のサマリ含む)
        /// </summary>
        /// <param name="sheet">出力するExcelシート</param>
        /// <param name="category">ゾーン 負荷計算結果</param> 
        /// <remarks>出力する業務</remarks>
        private void updateSheetSubRoomLoadTotal(ExSheet sheet, ZoneLoadValueByCategory category)
        {
            // Writes the summary for one category's room section from that category's zone-level
            // value. Unlike updateSheetSubZoneLoadTotal, the indoor and outdoor cells here follow
            // the same type-based ToDecimal rules as the room rows.
            var total = category.LoadValue;
            LoadTotalType loadtotalType = category.LoadTotalCategory;

            sheet.SetValue((int)xlCell.計_室数, total.RoomCount.ToDecimal());
            sheet.SetValue((int)xlCell.計_面積, total.FloorArea.ToDecimal());
            sheet.SetValue((int)xlCell.計_容積, total.Volume.ToDecimal());
            sheet.SetValue((int)xlCell.計_人員, total.PeopleCount.ToDecimal());
            sheet.SetValue((int)xlCell.計_設計外気量, total.OutdoorAirVolume.ToDecimal());

            LoadValue loadIndoorTotal = total.IndoorLoad;
            //出力値の判定
            bool isNotRate = (loadtotalType == LoadTotalType.外気);
            // 外気 sections write raw indoor summary values, matching the rows written by
            // updateSheetSubRoomLoad.
            var xlCellSH = new Dictionary<HeatType, xlCell[]>()
            {
                { HeatType.顕熱, new xlCell[]{ xlCell.計_冷_室内SH_9, xlCell.計_冷_室内SH_12, xlCell.計_冷_室内SH_14, xlCell.計_冷_室内SH_16 } },
                { HeatType.潜熱, new xlCell[]{ xlCell.計_冷_室内LH_9, xlCell.計_冷_室内LH_12, xlCell.計_冷_室内LH_14, xlCell.計_冷_室内LH_16 } },
                { HeatType.全熱, new xlCell[]{ xlCell.計_冷_室内TH_9, xlCell.計_冷_室内TH_12, xlCell.計_冷_室内TH_14, xlCell.計_冷_室内TH_16 } },
            };
            var xlCalcTime = new CalcTimeType[] { CalcTimeType.夏期_9, CalcTimeType.夏期_12, CalcTimeType.夏期_14, CalcTimeType.夏期_16 };
            foreach (var kvpair in xlCellSH)
            {
                HeatType heatType = kvpair.Key;
                xlCell[] cells = kvpair.Value;
                for (int i = 0; i < cells.Length; i += 1)
                {
                    var value = loadIndoorTotal.Value(heatType, xlCalcTime[i]);
                    if (!isNotRate)
                    {
                        value = value.ToDecimal();
                    }
                    sheet.SetValue((int)cells[i], value);
                }
            }
            {
                var value = loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.冬期);
                if (!isNotRate)
                {
                    value = value.ToDecimal();
                }
                sheet.SetValue((int)xlCell.計_暖_室内TH, value);
            }

            if (isPrintOutdoorAirLoad)
            {
                LoadValue loadOutdoorAirTotal = total.OutdoorAirLoad;
                //出力値の判定
                isNotRate = !(loadtotalType == LoadTotalType.合計 || loadtotalType == LoadTotalType.合計 || loadtotalType == LoadTotalType.外気);
                // Outdoor summary cells are raw for categories other than 合計 and 外気, the same rule
                // that the room rows use.
                xlCellSH = new Dictionary<HeatType, xlCell[]>()
                {
                    { HeatType.潜熱, new xlCell[]{ xlCell.計_冷_外気LH_9, xlCell.計_冷_外気LH_12, xlCell.計_冷_外気LH_14, xlCell.計_冷_外気LH_16 } },
                    { HeatType.顕熱, new xlCell[]{ xlCell.計_冷_外気SH_9, xlCell.計_冷_外気SH_12, xlCell.計_冷_外気SH_14, xlCell.計_冷_外気SH_16 } },
                    { HeatType.全熱, new xlCell[]{ xlCell.計_冷_外気TH_9, xlCell.計_冷_外気TH_12, xlCell.計_冷_外気TH_14, xlCell.計_冷_外気TH_16 } },
                };
                xlCalcTime = new CalcTimeType[] { CalcTimeType.夏期_9, CalcTimeType.夏期_12, CalcTimeType.夏期_14, CalcTimeType.夏期_16 };
                foreach (var kvpair in xlCellSH)
                {
                    HeatType heatType = kvpair.Key;
                    xlCell[] cells = kvpair.Value;
                    for (int i = 0; i < cells.Length; i += 1)
                    {
                        var value = loadOutdoorAirTotal.Value(heatType, xlCalcTime[i]);
                        if (!isNotRate)
                        {
                            value = value.ToDecimal();
                        }
                        sheet.SetValue((int)cells[i], value);
                    }
                }

                LoadValue loadTotalTotal = total.Total;
                // The summer total summary cells are always converted, unlike the matching row
                // cells, which receive Value directly.
                sheet.SetValue((int)xlCell.計_冷_合計TH_9, loadTotalTotal.Value(HeatType.全熱, CalcTimeType.夏期_9).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_12, loadTotalTotal.Value(HeatType.全熱, CalcTimeType.夏期_12).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_14, loadTotalTotal.Value(HeatType.全熱, CalcTimeType.夏期_14).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_16, loadTotalTotal.Value(HeatType.全熱, CalcTimeType.夏期_16).ToDecimal());
                {
                    var value = loadOutdoorAirTotal.Value(HeatType.全熱, CalcTimeType.冬期);
                    if (!isNotRate)
                    {
                        value = value.ToDecimal();
                    }
                    sheet.SetValue((int)xlCell.計_暖_外気TH, value);    
                }
                {
                    // The peak marker here is offset from 130, the first 計_冷_合計TH key, for the
                    // same reason as in the zone summary.
                    var timeType = loadTotalTotal.SummerTHMaxTime();

                    // 全体SH比率用の短絡行
                    var ulineOffset = (int)xlCell.計_冷_合計TH_9 + (int)timeType;
                    SetULine(sheet, ulineOffset);

                    sheet.SetValue((int)xlCell.計_冷_単位負荷, total.TotalUnit(HeatType.全熱, timeType).ToDecimal());
                    {
                        var SensibleHeat = loadIndoorTotal.Value(HeatType.顕熱, timeType).ToDecimal() + loadOutdoorAirTotal.Value(HeatType.顕熱, timeType).ToDecimal();
                        sheet.SetValue((int)xlCell.計_冷_顕熱比, loadTotalTotal.SHRatio(SensibleHeat, loadTotalTotal.Value(HeatType.全熱, timeType)));
                        sheet.SetValue((int)xlCell.計_暖_合計TH, loadTotalTotal.Value(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                        sheet.SetValue((int)xlCell.計_暖房_単位負荷, total.TotalUnit(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                    }
                }
            }
            else
            {
                LoadValue loadTotalTotal = total.Total;
                // In indoor-only mode, the total summary cells repeat the category's indoor
                // totals, and the ratio and unit loads come from indoor values only.
                sheet.SetValue((int)xlCell.計_冷_合計TH_9, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_9).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_12, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_12).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_14, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_14).ToDecimal());
                sheet.SetValue((int)xlCell.計_冷_合計TH_16, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.夏期_16).ToDecimal());
                {
                    var timeType = loadIndoorTotal.SummerTHMaxTime();

                    // 全体SH比率用の短絡行
                    var ulineOffset = (int)xlCell.計_冷_合計TH_9 + (int)timeType;
                    SetULine(sheet, ulineOffset);

                    sheet.SetValue((int)xlCell.計_冷_単位負荷, total.IndoorUnit(HeatType.全熱, timeType).ToDecimal());
                    {
                        decimal SensibleHeat = loadIndoorTotal.Value(HeatType.顕熱, timeType).ToDecimal();
                        sheet.SetValue((int)xlCell.計_冷_顕熱比, loadIndoorTotal.SHRatio(SensibleHeat, loadIndoorTotal.Value(HeatType.全熱, timeType)));
                        sheet.SetValue((int)xlCell.計_暖_合計TH, loadIndoorTotal.Value(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                        sheet.SetValue((int)xlCell.計_暖房_単位負荷, total.IndoorUnit(HeatType.全熱, CalcTimeType.冬期).ToDecimal());
                    }
                }
            }
        }
        #endregion

        #region プライベートメソッド
        #endregion

        /// <summary>
        /// 出力セル
        /// </summary>
        private enum xlCell : int
        {
            /// <summary>
            /// These are integer keys passed to SetValue and GetRow, cast to int in every call, so
            /// each number matters. Keys 1 and 2 are header cells, 11 to 64 are per-row columns
            /// written with a row offset, 100 gives the last row, 101 to 164 are summary cells, and
            /// 200 holds the note.
            /// </summary>
            系統名 = 1,
            ゾーン名 = 2,
            階 = 11,
            室番号 = 12,
            名称 = 13,
            室数 = 14,
            面積 = 15,
            容積 = 16,
            人員 = 17,
            設計外気量 = 18,
            冷_室内SH_9 = 21,
            冷_室内SH_12 = 22,
            冷_室内SH_14 = 23,
            冷_室内SH_16 = 24,
            冷_外気TH_9 = 26,
            冷_外気TH_12 = 27,
            冷_外気TH_14 = 28,
            冷_外気TH_16 = 29,
            /// <summary>
            /// Keys 30 to 33 must stay consecutive, because the peak marker is found by adding a
            /// time's integer value to 30.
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
            /// <summary>
            /// Most summary keys are the row key plus 100, but the outdoor LH and SH summary keys
            /// are 139 to 146 while their row keys are 41 to 48, so they cannot be derived by
            /// adding 100.
            /// </summary>
            冷_外気LH_9 = 41,
            冷_外気LH_12 = 42,
            冷_外気LH_14 = 43,
            冷_外気LH_16 = 44,
            冷_外気SH_9 = 45,
            冷_外気SH_12 = 46,
            冷_外気SH_14 = 47,
            冷_外気SH_16 = 48,
            冷_顕熱比 = 49,
            暖_室内TH = 51,
            暖_外気TH = 52,
            暖_合計TH = 53,
            暖_単位負荷 = 54,
            冷_室内TH_9 = 61,
            冷_室内TH_12 = 62,
            冷_室内TH_14 = 63,
            冷_室内TH_16 = 64,
            /// <summary>
            /// 最大行 is read only through GetRow to set endRow; no value is written to it.
            /// </summary>
            最大行 = 100,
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
            /// Keys 130 to 133 must likewise stay consecutive for the summary peak marker.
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
            /// UpdateSheet writes the note with the literal 200 rather than this member, so the two
            /// must keep the same value.
            /// </summary>
            注意事項 = 200,
        }
    }

   
}

/*
 * Fills a landscape report sheet with one block per room, one row per enabled window and season,
 * giving the window's draft airflow and the sensible and latent loads worked out from it. The
 * outdoor design conditions and a formula note go into fixed cells. UpdateSheet runs the same room
 * and window walk twice: a counting pass that only advances the row offset and tallies pages, then
 * an output pass that writes values, so each title can show "[page/total]". setDataDetail picks
 * the windows and seasons to print. setDataRoomInfo handles page and sheet breaks and writes
 * indoor conditions, and setDataDraftSash writes the window columns. The fields startRow, endRow,
 * process, printSheetCount and printMaxPageCount carry the layout state between these calls.
 */
using Aspose.Cells;
using AlriDex.Common;
using Belnedex.CommonEntity;
using Belnedex.CommonEntity.Building;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Model.Logic.Calc;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using EN = Belnedex.Brarerex.AcLoad6.Model.Entity;
using Belnedex.ExBook.AS;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    /// <summary>
    /// 様式3　隙間風
    /// </summary>
    public class ReportSheetRoomDraftList : ReportSheet
    {

        /// <summary>
        /// Drives the two passes in UpdateSheet. Enum.GetValues returns members in ascending value
        /// order, so ページ数取得 (0) always runs before 出力 (1). Reordering or renumbering them would
        /// write titles before the page total is known.
        /// </summary>
        private enum ProcessType
        {
            /// <summary>
            /// Dry run: offsets advance and page breaks are detected exactly as in output, but
            /// nothing is written; each break only increments printMaxPageCount.
            /// </summary>
            ページ数取得,
            /// <summary>
            /// Real run: writes cell values, adds pages, and copies the template to new sheets when
            /// a sheet is full.
            /// </summary>
            出力
        }

        /// <summary>
        /// Cell keys passed to ExSheet.GetRow and SetValue. The two-argument SetValue writes at the
        /// key's fixed cell. The four-argument form adds a row offset, which lets one key address
        /// any detail row.
        /// </summary>
        private enum xlCell
        {
            // 共通
            タイトル = 200,            //Cells(【行】, 【列】)
            
            // 室情報
            階 = 11,                // Cells(xlCell.階, 【階数後】)
            室番号 = 12,            // Cells(xlCell.室番号, 【階数後】)
            室名 = 13,              // Cells(xlCell.室名, 【階数後】)

            //室内条件
            期間 = 21,              // Cells(xlCell.期間, 【階数後】)
            乾球温度 = 23,          // Cells(xlCell.乾球温度, 【階数後】)
            絶対湿度 = 24,          // Cells(xlCell.絶対湿度, 【階数後】)

            // 窓テーブル
            窓_外壁方位 = 31,       // Cells(xlCell.窓_外壁方位, 【階数後】)
            窓_サッシ種類 = 32,     // Cells(xlCell.窓_サッシ種類, 【階数後】)
            窓_気密性 = 33,         // Cells(xlCell.窓_気密性, 【階数後】)
            窓_サッシ面積 = 34,     // Cells(xlCell.窓_サッシ面積, 【階数後】)
            窓_風速 = 35,           // Cells(xlCell.窓_風速, 【階数後】)
            窓_単位風量 = 36,       // Cells(xlCell.窓_単位風量, 【階数後】)
            窓_すきま風量 = 37,     // Cells(xlCell.窓_すきま風量, 【階数後】)
            窓_集計方位 = 38,       // Cells(xlCell.窓_集計方位, 【階数後】)

            /// <summary>
            /// Summer uses all four hourly temperature and humidity difference pairs. Winter has a
            /// single value and reuses the 9時 pair.
            /// </summary>
            温度差_9時 = 57,           // Cells(xlCell.温度差_9時, 【階数後】)
            温度差_12時 = 58,           // Cells(xlCell.温度差_12時, 【階数後】)
            温度差_14時 = 59,           // Cells(xlCell.温度差_14時, 【階数後】)
            温度差_16時 = 60,           // Cells(xlCell.温度差_16時, 【階数後】)
            湿度差_9時 = 61,           // Cells(xlCell.湿度差_9時, 【階数後】)
            湿度差_12時 = 62,           // Cells(xlCell.湿度差_12時, 【階数後】)
            湿度差_14時 = 63,           // Cells(xlCell.湿度差_14時, 【階数後】)
            湿度差_16時 = 64,           // Cells(xlCell.湿度差_16時, 【階数後】)

            /// <summary>
            /// Summer fills all eight hourly load columns. Winter writes its one sensible and
            /// latent pair into the 9時 columns, split over two rows when other-direction totals
            /// apply.
            /// </summary>
            窓_顕熱負荷_9時 = 65,       // Cells(xlCell.窓_顕熱負荷_9時, 【階数後】)
            窓_顕熱負荷_12時 = 66,       // Cells(xlCell.窓_顕熱負荷_12時, 【階数後】)
            窓_顕熱負荷_14時 = 67,       // Cells(xlCell.窓_顕熱負荷_14時, 【階数後】)
            窓_顕熱負荷_16時 = 68,       // Cells(xlCell.窓_顕熱負荷_16時, 【階数後】)
            窓_潜熱負荷_9時 = 69,       // Cells(xlCell.窓_潜熱負荷_9時, 【階数後】)
            窓_潜熱負荷_12時 = 70,       // Cells(xlCell.窓_潜熱負荷_12時, 【階数後】)
            窓_潜熱負荷_14時 = 71,       // Cells(xlCell.窓_潜熱負荷_14時, 【階数後】)
            窓_潜熱負荷_16時 = 72,       // Cells(xlCell.窓_潜熱負荷_16時, 【階数後】)

            /// <summary>
            /// GetRow on this key gives endRow. A block whose last row would pass it forces a page
            /// or sheet break.
            /// </summary>
            最終行 = 90,

            // 設計用屋外条件
            設計用屋外条件_夏_風向 = 101,              // Cells(xlCell.設計用屋外条件_風向, 【階数後】)
            設計用屋外条件_夏_影響方位 = 102,          // Cells(xlCell.設計用屋外条件_影響方位, 【階数後】)
            設計用屋外条件_夏_風速 = 103,              // Cells(xlCell.設計用屋外条件_風速, 【階数後】)
            設計用屋外条件_夏_DB_9 = 104,              // Cells(xlCell.設計用屋外条件_DB_9, 【階数後】)
            設計用屋外条件_夏_X_9 = 105,               // Cells(xlCell.設計用屋外条件_x_9, 【階数後】)
            設計用屋外条件_夏_DB_12 = 106,             // Cells(xlCell.設計用屋外条件_DB_12, 【階数後】)
            設計用屋外条件_夏_X_12 = 107,              // Cells(xlCell.設計用屋外条件_x_12, 【階数後】)
            設計用屋外条件_夏_DB_14 = 108,             // Cells(xlCell.設計用屋外条件_DB_14, 【階数後】)
            設計用屋外条件_夏_X_14 = 109,              // Cells(xlCell.設計用屋外条件_x_14, 【階数後】)
            設計用屋外条件_夏_DB_16 = 110,             // Cells(xlCell.設計用屋外条件_DB_16, 【階数後】)
            設計用屋外条件_夏_X_16 = 111,              // Cells(xlCell.設計用屋外条件_x_16, 【階数後】)
            
            /// <summary>
            /// Winter outdoor conditions have a single dry-bulb and humidity value, read at time
            /// index 0.
            /// </summary>
            設計用屋外条件_冬_風向 = 121,              // Cells(xlCell.設計用屋外条件_冬_風向, 【階数後】)
            設計用屋外条件_冬_影響方位 = 122,          // Cells(xlCell.設計用屋外条件_冬_影響方位, 【階数後】)
            設計用屋外条件_冬_風速 = 123,              // Cells(xlCell.設計用屋外条件_冬_風速, 【階数後】)
            設計用屋外条件_冬_DB = 124,                // Cells(xlCell.設計用屋外条件_冬_DB, 【階数後】)
            設計用屋外条件_冬_x = 125,                 // Cells(xlCell.設計用屋外条件_冬_x, 【階数後】)

            /// <summary>
            /// Receives the multi-line text of formula parameters written at the end of
            /// setDataOutdoorCondition.
            /// </summary>
            備考 = 140,
        }

        /// <summary>
        /// Used only for the start and end log lines of UpdateSheet.
        /// </summary>
        private static ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Room IDs to print. Null prints every room, while an empty list prints none, because
        /// Contains is then always false.
        /// </summary>
        List<int> outputRooms;

        //印刷範囲を分割
        int printSheetCount = 1;

        /// <summary>
        /// First and last detail rows of a page, resolved from the 階 and 最終行 keys. All row offsets
        /// are counted from startRow.
        /// </summary>
        int startRow;
        int endRow;
        /// <summary>
        /// Total page count across all sheets. It is reset to 1 and raised during the counting
        /// pass, then read by every title written in the output pass.
        /// </summary>
        int printMaxPageCount;


        /// <summary>
        /// Pass currently running. setDataRoomInfo and setDataDraftSash test it to decide whether
        /// to write or only count.
        /// </summary>
        ProcessType process;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pageNumber"></param>
        public ReportSheetRoomDraftList(PageNumber pageNumber, List<int> outputRooms = null) : base(pageNumber)
        {
            // The sheet name doubles as the title text and as the base name for overflow sheets.
            this._sheetName = Constant.ExcelSheetName(ExcelSheet.室一覧_すきま風);
            this.outputRooms = outputRooms;
        }

        /// <summary>
        /// Combinable flags: a room or window can need summer, winter, both (3) or neither (0).
        /// </summary>
        [Flags]
        private enum targetSeason
        {
            夏期 = 1,
            冬期 = 2
        }

        /// <summary>
        /// レポートを更新する
        /// </summary>
        /// <returns></returns>
        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.Info(LogUtility.GetStartLog());

            // Copy of the still-empty sheet, made before anything is written. setDataRoomInfo
            // clones it whenever the current sheet has reached its page limit.
            var tmplSheet = this.CopySheetAfter(sheet, this._sheetName + "_Base");

            // Every produced sheet is registered in sheetNames; overflow sheets are added in
            // setDataRoomInfo.
            sheetNames.Add(this._sheetName);

            sheet.PageOrientation = ExSheet.PageOrientations.Landscape;

            // Resolved once per call; both passes depend on these bounds being identical.
            startRow = sheet.GetRow((int)xlCell.階);
            endRow = sheet.GetRow((int)xlCell.最終行);

            // Starts at one page; the counting pass adds one for every break it meets.
            printMaxPageCount = 1;

            foreach (ProcessType process in Enum.GetValues(typeof(ProcessType)))
            {
                this.process = process;
                // The offset restarts at 0 in each pass, so the output pass breaks on exactly the
                // rooms and windows the counting pass did.
                int cellOffsetRow = 0;

                
                if (process == ProcessType.出力)
                {
                    // ページ数を印刷列に入力
                    var pageNumberText = this._sheetName;

                    // A single-page report gets a bare title; only multi-page output gets the
                    // "[n/total]" suffix.
                    if (printMaxPageCount > 1)
                    {
                        // The page number adds the pages of earlier full sheets: with a limit of
                        // 10 pages per sheet, page 3 of the second sheet shows 3 + 10 × 1 = 13.
                        pageNumberText += string.Format(" [{0}/{1}]", sheet.PageCount + Constant.MaxHPageBreaksParSheet * (printSheetCount - 1), printMaxPageCount);
                    }

                    sheet.SetValue((int)xlCell.タイトル, pageNumberText);

                    // Outdoor conditions sit at fixed cells on each page, so they are written here
                    // for the first page and again after every break.
                    this.setDataOutdoorCondition(sheet);
                }

                //対象室
                foreach (var room in BM.DocData.Rooms.OrderBy(x => x.ViewOrder))
                {
                    // Rooms are visited in ViewOrder, and the filter is applied identically in
                    // both passes.
                    if (this.outputRooms == null || this.outputRooms.Contains(room.ID))
                    {
                        // The local shares the enum's name. Because its type is that enum, C#
                        // resolves targetSeason.夏期 to the enum constant, not to a member of the
                        // variable.
                        var targetSeason = (targetSeason)0;

                        //すきま負荷計算方法が「1：外気・ルーム負荷反映」
                        if (room.DraftLoadSashCalcCategory == SashDraftCalcType.外気_ルーム負荷反映)
                        {
                            // Only this calculation category is scanned. For any other category
                            // the flags stay 0 and the room is skipped.
                            foreach (var item in BM.DocData.ReadRoomLoad(room.ID).LoadCategory)
                            {
                                foreach (var draftItem in item.LoadValue.DraftLoadSash)
                                {
                                    //夏期の冷房のすきま風負荷が0より大きいか
                                    if ((draftItem.LoadValue.Value(HeatType.顕熱, CalcTimeType.時刻_0900).GetValueOrDefault() > 0) ||
                                        (draftItem.LoadValue.Value(HeatType.顕熱, CalcTimeType.時刻_1200).GetValueOrDefault() > 0) ||
                                        (draftItem.LoadValue.Value(HeatType.顕熱, CalcTimeType.時刻_1400).GetValueOrDefault() > 0) ||
                                        (draftItem.LoadValue.Value(HeatType.顕熱, CalcTimeType.時刻_1600).GetValueOrDefault() > 0) ||
                                        (draftItem.LoadValue.Value(HeatType.潜熱, CalcTimeType.時刻_0900).GetValueOrDefault() > 0) ||
                                        (draftItem.LoadValue.Value(HeatType.潜熱, CalcTimeType.時刻_1200).GetValueOrDefault() > 0) ||
                                        (draftItem.LoadValue.Value(HeatType.潜熱, CalcTimeType.時刻_1400).GetValueOrDefault() > 0) ||
                                        (draftItem.LoadValue.Value(HeatType.潜熱, CalcTimeType.時刻_1600).GetValueOrDefault() > 0))
                                    {
                                        // Any positive sensible or latent value at 9, 12, 14 or 16
                                        // o'clock marks summer. Null values count as 0 through
                                        // GetValueOrDefault.
                                        targetSeason |= targetSeason.夏期;
                                    }

                                    //冬期のすきま風負荷が0より大きいか
                                    if (draftItem.LoadValue.Value(HeatType.顕熱, CalcTimeType.時刻不明).GetValueOrDefault() > 0 ||
                                        draftItem.LoadValue.Value(HeatType.潜熱, CalcTimeType.時刻不明).GetValueOrDefault() > 0)
                                    {
                                        // Winter loads are stored under 時刻不明, the undated time
                                        // slot, not at a clock hour.
                                        targetSeason |= targetSeason.冬期;
                                    }

                                    //両方出ていたら抜ける
                                    if (targetSeason.HasFlag(targetSeason.夏期) &&
                                        targetSeason.HasFlag(targetSeason.冬期))
                                    {
                                        // Once both flags are set, no further item can change the
                                        // result, so the inner scan stops.
                                        break;
                                    }
                                }
                                //両方出ていたら抜ける
                                if (targetSeason.HasFlag(targetSeason.夏期) &&
                                    targetSeason.HasFlag(targetSeason.冬期))
                                {
                                    // Also leaves the outer category loop, ending the scan for
                                    // this room.
                                    break;
                                }
                            }
                        }

                        // A room with no positive draft load in either season gets no rows and no
                        // separator row.
                        if (targetSeason != 0)
                        {
                            // sheet and cellOffsetRow are passed by ref because a page break
                            // inside may swap in a new sheet and reset the offset.
                            this.setDataDetail(tmplSheet, ref sheet, room, ref cellOffsetRow, ref targetSeason);
                        }
                    }
                }
            }

            logger.Info(LogUtility.GetEndLog());
            return true;
        }

        /// <summary>
        /// 室毎の印刷データ取得
        /// </summary>
        /// <param name="sourceSheet"></param>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        /// <param name="isPrintSash"></param>
        private void setDataDetail(ExSheet sourceSheet, ref ExSheet sheet, Room room, ref int cellOffsetRow, ref targetSeason isPrintSash)
        {
            // Set so the floor, number and name go on the room's first printed row;
            // setDataRoomInfo sets it again after a break.
            bool printRoomInfo = true;

            // The zone's total category decides other-direction aggregation and whether
            // zero-airflow seasons are still listed.
            var zone = BM.DocData.ReadZone(room.ZoneID);

            //すきま負荷計算方法が「1：外気・ルーム負荷反映」で「各室ごと」のとき、または出力対象の季節があるとき
            if ((room.DraftLoadSashCalcCategory == SashDraftCalcType.外気_ルーム負荷反映 && zone.RoomLoadTotalCategory == RoomLoadTotalType.各室合計) ||
                isPrintSash.HasFlag(targetSeason.夏期) || isPrintSash.HasFlag(targetSeason.冬期))
            {
                //窓データ
                foreach (var roomStructure in BM.DocData.RoomStructures
                                                        .FindAll(x => x.RoomID == room.ID &&
                                                                      x.StructureType == ComponentTypes.窓 &&
                                                                      x.IsEnabled == true)
                                                        .OrderBy(x => x.ViewOrder))
                {
                    //他方位集計を適用するか
                    bool otherDirection = false;
                    //すきま負荷計算方法が「1：外気・ルーム負荷反映」で、「各室ごと」で「2：ゾーン負荷反映」を選択したとき
                    if (zone.RoomLoadTotalCategory == RoomLoadTotalType.各室合計_ゾーン負荷反映 ||
                        zone.RoomLoadTotalCategory == RoomLoadTotalType.ゾーン合計)
                    {

                        // Only these two zone categories consult the zone's per-direction setting;
                        // otherwise the window is always totalled as 内部.
                        otherDirection = zone.OtherTotalDirection(roomStructure.Direction);
                    }


                    // Per-window season flags, separate from the room-level flags in isPrintSash.
                    var targetSeason = (targetSeason)0;

                    // A season is printed when the window is calculated for it and its airflow is
                    // non-zero; null airflow counts as 0.
                    if (roomStructure.CalcCategory(SeasonType.夏期))
                    {
                        if (roomStructure.AirVolume(SeasonType.夏期).GetValueOrDefault(0) != 0)
                        {
                            targetSeason |= targetSeason.夏期;
                        }
                    }

                    if (roomStructure.CalcCategory(SeasonType.冬期))
                    {
                        if (roomStructure.AirVolume(SeasonType.冬期).GetValueOrDefault(0) != 0)
                        {
                            targetSeason |= targetSeason.冬期;
                        }
                    }

                    //夏期冬期も表示する
                    if(zone.RoomLoadTotalCategory == RoomLoadTotalType.各室合計)
                    {
                        //夏期計算のとき
                        if (roomStructure.CalcCategory(SeasonType.夏期))
                        {
                            // For 各室合計 zones, each calculated season is listed even when its
                            // airflow is zero.
                            targetSeason |= targetSeason.夏期;
                        }
                        //冬期計算のとき
                        if (roomStructure.CalcCategory(SeasonType.冬期))
                        {
                            targetSeason |= targetSeason.冬期;
                        }
                    }

                    // A window with no season flag gets no rows at all.
                    if (targetSeason != 0)
                    {
                        // Seasons follow the SeasonType enum order. Every season other than 夏期 is
                        // tested against the 冬期 flag.
                        foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                        {
                            targetSeason printType = season == SeasonType.夏期 ? targetSeason.夏期 : targetSeason.冬期;
                            int rowCount = 0;

                            if (targetSeason.HasFlag(printType))
                            {

                                // One row per season. Winter with other-direction totals needs two
                                // rows: sensible load on the first, latent load on the second.
                                rowCount = 1;

                                //冬期の「各室ごと」の「外気・ルーム負荷反映」で「2：ゾーン負荷反映」を選択したときのみ冬期と中間期を分けて表示
                                if (season == SeasonType.冬期)
                                    rowCount = otherDirection ? 2 : 1;

                                // Runs first because a break can replace sheet and reset
                                // cellOffsetRow; the window data must then land on the new page.
                                this.setDataRoomInfo(sourceSheet, ref sheet, room, season, ref printRoomInfo, ref cellOffsetRow, rowCount);

                                // Writes at the offset returned above, so the window row sits next
                                // to the indoor conditions just written.
                                this.setDataDraftSash(sheet, room, season, roomStructure, otherDirection, cellOffsetRow);

                                // Moves past the rows used, so the next season or window starts
                                // below them.
                                cellOffsetRow += rowCount;
                            }
                        }
                    }
                }
            }
            // One blank row after each printed room, counted in both passes so page breaks match.
            cellOffsetRow++;            //見出しの下の罫線出力用行
        }

        /// <summary>
        /// 室毎情報
        /// </summary>
        /// <param name="sourceSheet"></param>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="season"></param>
        /// <param name="printRoomInfo"></param>
        /// <param name="cellOffsetRow"></param>
        /// <param name="rowCount"></param>
        private void setDataRoomInfo(ExSheet sourceSheet, ref ExSheet sheet, Room room, SeasonType season, ref bool printRoomInfo, ref int cellOffsetRow, int rowCount)
        {
            //行数が1ページに印刷できる行数を超えた場合はシートを切替
            if (startRow + cellOffsetRow + rowCount - 1 > endRow)
            {

                // Reached when the block's last row, startRow + cellOffsetRow + rowCount - 1,
                // passes endRow; with rows 20 to 60, offset 40 and two rows give 61, so the block
                // moves.
                if (process == ProcessType.出力)
                {
                    // A sheet holds at most MaxHPageBreaksParSheet pages; once PageCount reaches
                    // that limit, a new sheet is started instead of another page.
                    if (sheet.PageCount > Constant.MaxHPageBreaksParSheet - 1)
                    {
                        // The counter only grows in the output pass, and it feeds the page-number
                        // offset in every later title.
                        printSheetCount++;

                        // Overflow sheets take the base name plus the sheet number, so the first
                        // overflow sheet ends in 2.
                        var sheetName = this.SheetName + printSheetCount;
                        sheetNames.Add(sheetName);
                        // The copy is made from the clean template, not from the current sheet, so
                        // the new sheet starts empty.
                        sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, sheetName, sourceSheet);
                    }
                    else
                    {
                        // The current sheet still has room, so another page is appended to it.
                        this.AddPage(sheet);
                    }

                    // Always uses the bracketed form, since reaching a break means the total is
                    // above one page.
                    sheet.SetValue((int)xlCell.タイトル, this._sheetName + string.Format(" [{0}/{1}]", sheet.PageCount + Constant.MaxHPageBreaksParSheet * (printSheetCount - 1), printMaxPageCount));

                    // The new page or sheet needs its own copy of the fixed outdoor-condition
                    // cells.
                    this.setDataOutdoorCondition(sheet);
                   
                }
                else
                {
                    // The counting pass only tallies the page; the total is read later by every
                    // output title.
                    printMaxPageCount++;
                }

                // The block restarts at the top row of the new page in both passes.
                cellOffsetRow = 0;
                // The room's identity is repeated on the first row of the new page.
                printRoomInfo = true;
            }

            // Indoor conditions go on every printed row, while room identity goes only where
            // printRoomInfo allows.
            if (process == ProcessType.出力)
            {  
                this.setDataIndoorConditions(sheet, room, season, ref printRoomInfo, cellOffsetRow);
            }
        }

        /// <summary>
        /// 隙間風の窓のデータ
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="season"></param>
        /// <param name="roomStructure"></param>
        /// <param name="otherDirection"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataDraftSash(ExSheet sheet, Room room, SeasonType season, RoomStructure roomStructure, bool otherDirection, int cellOffsetRow)
        {
            // In the counting pass only the offsets matter, so nothing is written.
            if (process != ProcessType.出力)
                return;

            // All window columns are written on the block's first row; a second winter row gets
            // only the direction label and latent load.
            sheet.SetValue((int)xlCell.窓_外壁方位, cellOffsetRow, 0, Constant.DirectionTypeName(roomStructure.Direction));
            sheet.SetValue((int)xlCell.窓_サッシ種類, cellOffsetRow, 0, Constant.SashDefaultTypeName(roomStructure.DraftSash));

            // A 直接入力 sash has no airtightness class, so "-" is shown in its place.
            if (roomStructure.DraftSash != SashDefaultType.直接入力)
            {
                sheet.SetValue((int)xlCell.窓_気密性, cellOffsetRow, 0, Constant.AirTightnessTypeName(roomStructure.AirTightness));
            }
            else
            {
                sheet.SetValue((int)xlCell.窓_気密性, cellOffsetRow, 0, "-");
            }

            sheet.SetValue((int)xlCell.窓_サッシ面積, cellOffsetRow, 0, roomStructure.Area);
            // The wind-speed type's display name is converted to a number with ToDecimal before it
            // is written.
            sheet.SetValue((int)xlCell.窓_風速, cellOffsetRow, 0, Constant.WindSpeedTypeName(room.DraftLoadSashWindSpeed(season)).ToDecimal());
            sheet.SetValue((int)xlCell.窓_単位風量, cellOffsetRow, 0, roomStructure.AirVolumePerArea(season));
            sheet.SetValue((int)xlCell.窓_すきま風量, cellOffsetRow, 0, roomStructure.AirVolume(season));

            // The label shows whether the load is totalled under the envelope direction or as
            // interior.
            var outWallDirectionName = "外皮(" + Constant.DirectionTypeName(roomStructure.Direction) + ")";
            var innerWallDirectionName = "内部";

            if (otherDirection)
            {
                sheet.SetValue((int)xlCell.窓_集計方位, cellOffsetRow, 0, outWallDirectionName);
            }
            else
            {
                sheet.SetValue((int)xlCell.窓_集計方位, cellOffsetRow, 0, innerWallDirectionName);
            }

            // The same seasonal airflow drives both the sensible and latent calculations below.
            var airVolume = roomStructure.AirVolume(season);

            decimal SH = 0, LH = 0;

            //夏期
            if (season == SeasonType.夏期)
            {
                //すきま風負荷 SH
                for (var indoorType = CalcTimeType.時刻_0900; indoorType <= CalcTimeType.時刻_1600; indoorType++)
                {
                    // The loop relies on 時刻_0900 through 時刻_1600 being consecutive enum values;
                    // each one's integer is passed as the time index for the room differences.
                    var dt = BM.DocData.GetRoomDt(room.ID, season, (int)indoorType);
                    var dx = BM.DocData.GetRoomDx(room.ID, season, (int)indoorType);

                    // Sensible load comes from airflow and temperature difference, latent load
                    // from airflow and humidity difference, both via HeatCalcClass for this
                    // season.
                    SH = HeatCalcClass.GetDraftLoadSH(airVolume, dt, season);
                    LH = HeatCalcClass.GetDraftLoadLH(airVolume, dx, season);

                    var xlCellSH = 0;
                    var xlCellLH = 0;

                    // Maps each hour to its pair of load columns on the same row.
                    switch (indoorType)
                    {
                        case CalcTimeType.時刻_0900:
                            xlCellSH = (int)xlCell.窓_顕熱負荷_9時;
                            xlCellLH = (int)xlCell.窓_潜熱負荷_9時;
                            break;
                        case CalcTimeType.時刻_1200:
                            xlCellSH = (int)xlCell.窓_顕熱負荷_12時;
                            xlCellLH = (int)xlCell.窓_潜熱負荷_12時;
                            break;
                        case CalcTimeType.時刻_1400:
                            xlCellSH = (int)xlCell.窓_顕熱負荷_14時;
                            xlCellLH = (int)xlCell.窓_潜熱負荷_14時;
                            break;
                        case CalcTimeType.時刻_1600:
                            xlCellSH = (int)xlCell.窓_顕熱負荷_16時;
                            xlCellLH = (int)xlCell.窓_潜熱負荷_16時;
                            break;
                    }
                    // Summer values go through MinusFilter with the cooling type before being
                    // written.
                    sheet.SetValue(xlCellSH, cellOffsetRow, 0, room.MinusFilter(AirconType.冷房, SH));
                    sheet.SetValue(xlCellLH, cellOffsetRow, 0, room.MinusFilter(AirconType.冷房, LH));
                }

            }
            //冬期
            else
            {
                // Winter has one time slot, read at index 0.
                var dt = BM.DocData.GetRoomDt(room.ID, season, 0);
                var dx = BM.DocData.GetRoomDx(room.ID, season, 0);

                // Computed once for winter; placed by the branch below.
                SH = HeatCalcClass.GetDraftLoadSH(airVolume, dt, season);
                LH = HeatCalcClass.GetDraftLoadLH(airVolume, dx, season);

                //他方位集計を適用するかどうか
                if (otherDirection)
                {
                    // The first row holds the envelope label and the sensible load.
                    sheet.SetValue((int)xlCell.窓_集計方位, cellOffsetRow, 0, outWallDirectionName);
                    sheet.SetValue((int)xlCell.窓_顕熱負荷_9時, cellOffsetRow, 0, room.MinusFilter(AirconType.暖房, SH));

                    // The second row, reserved by rowCount 2, holds the interior label and the
                    // latent load.
                    sheet.SetValue((int)xlCell.窓_集計方位, cellOffsetRow + 1, 0, innerWallDirectionName);
                    sheet.SetValue((int)xlCell.窓_潜熱負荷_9時, cellOffsetRow + 1, 0, room.MinusFilter(AirconType.暖房, LH));
                }
                else
                {
                    // Without other-direction totals, both winter loads share one row under the
                    // interior label.
                    sheet.SetValue((int)xlCell.窓_集計方位, cellOffsetRow, 0, innerWallDirectionName);
                    sheet.SetValue((int)xlCell.窓_顕熱負荷_9時, cellOffsetRow, 0, room.MinusFilter(AirconType.暖房, SH));
                    sheet.SetValue((int)xlCell.窓_潜熱負荷_9時, cellOffsetRow, 0, room.MinusFilter(AirconType.暖房, LH));
                }
            }
        }

        /// <summary>
        /// 室ごとのデータ取得
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="season"></param>
        /// <param name="printRoomInfo"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataIndoorConditions(ExSheet sheet, Room room, SeasonType season, ref bool printRoomInfo, int cellOffsetRow)
        {
            var row = cellOffsetRow;

            //室基本情報取得
            if (printRoomInfo)
            {
                // Floor, room number and name appear only when printRoomInfo is set: the room's
                // first row and the first row after a break.
                sheet.SetValue((int)xlCell.階, row, 0, room.FloorName);
                sheet.SetValue((int)xlCell.室番号, row, 0, room.Number);
                sheet.SetValue((int)xlCell.室名, row, 0, ((RoomEntity)room).Name);

                // Cleared so later rows of the same room on this page leave these cells blank.
                printRoomInfo = false;
            }

            // Season name and corrected indoor dry-bulb and humidity are written on every row,
            // including each window's row.
            sheet.SetValue((int)xlCell.期間, row, 0, Constant.SeasonTypeName(season));
            sheet.SetValue((int)xlCell.乾球温度, row, 0, room.IndoorConditionCorrectedDB(season));
            sheet.SetValue((int)xlCell.絶対湿度, row, 0, room.IndoorConditionCorrectedX(season));


            // Summer covers 9 to 16 o'clock, while winter's start and end are both 時刻不明, so its
            // loop runs exactly once.
            var startTime = season == SeasonType.夏期 ? CalcTimeType.時刻_0900 : CalcTimeType.時刻不明;
            var endTime = season == SeasonType.夏期 ? CalcTimeType.時刻_1600 : CalcTimeType.時刻不明;

            // Increments through CalcTimeType, so summer depends on the four hour values being
            // adjacent.
            for (CalcTimeType timeType = startTime; timeType <= endTime; timeType++)
            {
                if (season == SeasonType.夏期)
                {
                    var xlCellDT = 0;
                    var xlCellDx = 0;

                    switch (timeType)
                    {
                        case CalcTimeType.時刻_0900:
                            xlCellDT = (int)xlCell.温度差_9時;
                            xlCellDx = (int)xlCell.湿度差_9時;
                            break;
                        case CalcTimeType.時刻_1200:
                            xlCellDT = (int)xlCell.温度差_12時;
                            xlCellDx = (int)xlCell.湿度差_12時;
                            break;
                        case CalcTimeType.時刻_1400:
                            xlCellDT = (int)xlCell.温度差_14時;
                            xlCellDx = (int)xlCell.湿度差_14時;
                            break;
                        case CalcTimeType.時刻_1600:
                            xlCellDT = (int)xlCell.温度差_16時;
                            xlCellDx = (int)xlCell.湿度差_16時;
                            break;
                    }
                    // Summer writes the difference for each hour into its own column pair.
                    sheet.SetValue(xlCellDT, row, 0, BM.DocData.GetRoomDt(room.ID, season, (int)timeType));
                    sheet.SetValue(xlCellDx, row, 0, BM.DocData.GetRoomDx(room.ID, season, (int)timeType));
                }
                else
                {
                    // Winter reuses the 9時 difference columns, with time index 0.
                    sheet.SetValue((int)xlCell.温度差_9時, row, 0, BM.DocData.GetRoomDt(room.ID, season, 0));
                    sheet.SetValue((int)xlCell.湿度差_9時, row, 0, BM.DocData.GetRoomDx(room.ID, season, 0));
                }

            }
            row++;
        }

        /// <summary>
        /// 室外条件
        /// </summary>
        /// <param name="sheet"></param>
        private void setDataOutdoorCondition(ExSheet sheet)
        {
            // Used only to reach DraftWindSashRangeDirections; none of its own values are read.
            var roomStructure = new RoomStructure();

            //夏期の最多風向取得
            var direction = BM.DocData.OutdoorCondition.MostWindDirection(SeasonType.夏期);
            // Writes at fixed cells with no row offset, so the same cells are refreshed on every
            // page.
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_風向, Constant.DirectionTypeName(direction));

            List<string> directions = new List<string>();
            // Lists the directions tied to the prevailing wind, joined with a full-width comma for
            // the sheet.
            foreach (var d in roomStructure.DraftWindSashRangeDirections(direction))
            {
                directions.Add(Constant.DirectionTypeName(d));
            }
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_影響方位, String.Join("，", directions.ToArray()));

            // Time indices 0 to 3 fill the 9, 12, 14 and 16 o'clock dry-bulb and humidity cells in
            // that order.
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_DB_9, BM.DocData.ReadOutdoorConditionByTime(SeasonType.夏期, 0).DB);
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_X_9, BM.DocData.OutdoorCondition.X(SeasonType.夏期, 0));
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_DB_12, BM.DocData.ReadOutdoorConditionByTime(SeasonType.夏期, 1).DB);
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_X_12, BM.DocData.OutdoorCondition.X(SeasonType.夏期, 1));
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_DB_14, BM.DocData.ReadOutdoorConditionByTime(SeasonType.夏期, 2).DB);
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_X_14, BM.DocData.OutdoorCondition.X(SeasonType.夏期, 2));
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_DB_16, BM.DocData.ReadOutdoorConditionByTime(SeasonType.夏期, 3).DB);
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_X_16, BM.DocData.OutdoorCondition.X(SeasonType.夏期, 3));

            //冬期の最多風向取得
            DirectionTypes direction2;

            // Winter repeats the summer steps with its own prevailing wind direction.
            direction2 = BM.DocData.OutdoorCondition.MostWindDirection(SeasonType.冬期);
            sheet.SetValue((int)xlCell.設計用屋外条件_冬_風向, Constant.DirectionTypeName(direction2));

            List<string> directions2 = new List<string>();
            foreach (var d in roomStructure.DraftWindSashRangeDirections(direction2))
            {
                directions2.Add(Constant.DirectionTypeName(d));
            }
            sheet.SetValue((int)xlCell.設計用屋外条件_冬_影響方位, String.Join("，", directions2.ToArray()));

            // Winter has a single outdoor dry-bulb and humidity value, read at index 0.
            sheet.SetValue((int)xlCell.設計用屋外条件_冬_DB, BM.DocData.ReadOutdoorConditionByTime(SeasonType.冬期, 0).DB);
            sheet.SetValue((int)xlCell.設計用屋外条件_冬_x, BM.DocData.OutdoorCondition.X(SeasonType.冬期, 0));

            //計算式代入
            var lParam = "\u3000ｒ：水の蒸発潜熱[kJ/kg]（＝2,500）\r\n" +
                         "\u3000ρ：空気の密度[kg / m³](≒1.2)\r\n" +
                         "\u3000Cp：空気の低圧比熱[kJ / (kg・K)](＝1.0)";
            // The remarks cell lists the constants used in the load formulas: latent heat of
            // vaporization 2,500, air density about 1.2 and specific heat 1.0, each line indented
            // with an ideographic space.
            sheet.SetValue((int)xlCell.備考, lParam);
        }
    }
}

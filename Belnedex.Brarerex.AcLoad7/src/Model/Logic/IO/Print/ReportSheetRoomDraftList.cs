/*
 * Writes the report of each room's window draft (air leakage) loads into a workbook sheet, one
 * block of rows per room, with the design outdoor conditions in the page header. UpdateSheet makes
 * two passes over the rooms with the same row layout. The first pass only counts the pages that
 * overflow, and the second writes values, so page titles can show "[n/total]". setDataDetail lays
 * out rows for each window and season. setDataRoomInfo handles page and sheet breaks and the
 * room's indoor conditions, and setDataDraftSash writes the window data and the hourly loads. The
 * pass mode, the row bounds, the page total and the sheet count are kept in fields that these
 * methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlriDex.Common;
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using Belnedex.ExBook.AS;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic.Calc;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// Report sheet for the rooms' window draft conditions. Every method reads and writes the pass
    /// state held in its fields, so a call is only meaningful inside UpdateSheet.
    /// </summary>
    public class ReportSheetRoomDraftList : ReportSheet
    {
        /// <summary>
        /// The two passes of UpdateSheet. Enum.GetValues returns them in ascending value order, so
        /// the page-count pass always runs before the output pass; reordering the members would
        /// print titles before the page total is known.
        /// </summary>
        private enum ProcessType
        {
            ページ数取得,
            出力
        }
        /// <summary>
        /// Bit flags so that one value can record summer, winter or both; zero means neither season
        /// is printed.
        /// </summary>
        [Flags]
        private enum targetSeason
        {
            夏期 = 0x1,
            冬期 = 0x2
        }

        /// <summary>
        /// Item IDs given to ExSheet.GetRow and SetValue. The detail items (floor through the
        /// hourly loads) are written with a row offset from the first data row, and the title,
        /// outdoor-condition and remarks items are written without one.
        /// </summary>
        private enum xlCell
        {
            タイトル = 200,
            階 = 11,
            室番号 = 12,
            室名 = 13,
            期間 = 21,
            乾球温度 = 23,
            絶対湿度 = 24,
            窓_外壁方位 = 31,
            窓_サッシ種類 = 32,
            窓_気密性 = 33,
            窓_サッシ面積 = 34,
            窓_風速 = 35,
            窓_単位風量 = 36,
            窓_すきま風量 = 37,
            窓_集計方位 = 38,
            温度差_9時 = 57,
            温度差_12時 = 58,
            温度差_14時 = 59,
            温度差_16時 = 60,
            湿度差_9時 = 61,
            湿度差_12時 = 62,
            湿度差_14時 = 63,
            湿度差_16時 = 64,
            窓_顕熱負荷_9時 = 65,
            窓_顕熱負荷_12時 = 66,
            窓_顕熱負荷_14時 = 67,
            窓_顕熱負荷_16時 = 68,
            窓_潜熱負荷_9時 = 69,
            窓_潜熱負荷_12時 = 70,
            窓_潜熱負荷_14時 = 71,
            窓_潜熱負荷_16時 = 72,
            最終行 = 90,
            設計用屋外条件_夏_風向 = 101,
            設計用屋外条件_夏_影響方位 = 102,
            設計用屋外条件_夏_風速 = 103,
            設計用屋外条件_夏_DB_9 = 104,
            設計用屋外条件_夏_X_9 = 105,
            設計用屋外条件_夏_DB_12 = 106,
            設計用屋外条件_夏_X_12 = 107,
            設計用屋外条件_夏_DB_14 = 108,
            設計用屋外条件_夏_X_14 = 109,
            設計用屋外条件_夏_DB_16 = 110,
            設計用屋外条件_夏_X_16 = 111,
            設計用屋外条件_冬_風向 = 121,
            設計用屋外条件_冬_影響方位 = 122,
            設計用屋外条件_冬_風速 = 123,
            設計用屋外条件_冬_DB = 124,
            設計用屋外条件_冬_x = 125,
            設計用屋外条件_冬_DB_夜間 = 126,
            設計用屋外条件_冬_x_夜間 = 127,
            備考 = 140,
        }

        /// <summary>
        /// IDs of the rooms to print; null prints every room.
        /// </summary>
        private List<int> outputRooms;

        /// <summary>
        /// First and last sheet rows of the data area, taken from the 階 and 最終行 items; a block
        /// whose last row would pass endRow starts a new page.
        /// </summary>
        private int startRow;
        private int endRow;
        /// <summary>
        /// Total page count, built up during the count pass and shown as the denominator in page
        /// titles.
        /// </summary>
        private int printMaxPageCount;

        /// <summary>
        /// Number of workbook sheets in use; it rises when a sheet already holds the maximum number
        /// of pages, and it offsets the page number shown in the title.
        /// </summary>
        private int printSheetCount = 1;

        /// <summary>
        /// The pass now running. The write methods return or skip writing unless it is 出力.
        /// </summary>
        private ProcessType process;

        /// <summary>
        /// Static logger that hides the base class logger and is named after this type.
        /// </summary>
        private static new ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Sets the sheet name from the 各室設計条件_すきま風 constant and keeps the optional room filter.
        /// </summary>
        public ReportSheetRoomDraftList(PageNumber pageNumber, List<int> outputRooms = null) : base(pageNumber)
        {
            _sheetName = Constant.ExcelSheetName(ExcelSheet.各室設計条件_すきま風);
            this.outputRooms = outputRooms;
        }

        /// <summary>
        /// Runs the count pass and then the output pass over the rooms in ViewOrder, writing into
        /// sheet, and returns true once both passes finish.
        /// </summary>
        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.LogInformation(LogUtility.GetStartLog(""));

            // The copy is made before any value is written, so it stays a blank template;
            // setDataRoomInfo copies it whenever a new sheet is needed.
            ExSheet baseSheet = CopySheetAfter(sheet, _sheetName + "_Base");
            sheetNames.Add(_sheetName);

            sheet.PageOrientation = ExSheet.PageOrientations.Landscape;

            // データ範囲を取得
            this.startRow = sheet.GetRow((int)xlCell.階);
            // endRow is the row of 最終行. With startRow 10 and endRow 40, a block may use rows 10 to
            // 40 before a page break.
            this.endRow = sheet.GetRow((int)xlCell.最終行);
            printMaxPageCount = 1;
            int defaultOffset;
            // Both passes must walk exactly the same rooms, windows and row counts; otherwise the
            // page total from the first pass won't match the pages written in the second.
            foreach (ProcessType type in Enum.GetValues(typeof(ProcessType)))
            {
                this.process = type;
                // Row offset reset for each pass; setDataDetail and setDataRoomInfo advance it and
                // reset it on a break.
                defaultOffset = 0;
                
                if (this.process == ProcessType.出力)
                {
                    string sheetName = _sheetName;
                    // A one-page report gets a title with no page suffix. On the first sheet
                    // printSheetCount is 1, so the number shown is just sheet.PageCount.
                    if (printMaxPageCount > 1)
                    {
                        sheetName += string.Format(" [{0}/{1}]", sheet.PageCount + Constant.MaxHPageBreaksParSheet * (printSheetCount - 1), printMaxPageCount);
                    }
                    sheet.SetValue((int)xlCell.タイトル, sheetName);
                    setDataOutdoorCondition(sheet);
                }

                // Rooms are visited in ViewOrder so that both passes produce the same row
                // sequence.
                foreach (Room room in from x in BM.DocData.Rooms
                                      orderby x.ViewOrder
                                      select x)
                {
                    // A null filter lets every room through, and duplicate IDs in the filter
                    // change nothing.
                    if (outputRooms == null || outputRooms.Contains(room.ID))
                    {
                        // Seasons for which this room has any draft load; a room is printed only
                        // when this ends up nonzero.
                        targetSeason isPrintSash = 0;
                        // A room whose sash draft calculation is not 計算する keeps isPrintSash at 0
                        // and is skipped entirely.
                        if (room.DraftLoadSashCalcCategory == SashDraftCalcType.計算する)
                        {
                            targetSeason draftSashManualCalcSeason = 0;
                            // Scans every load category and draft load entry of the room. A
                            // missing (null) value counts as 0, and only a strictly positive
                            // sensible or latent load at any summer hour, or in winter, sets that
                            // season's bit.
                            foreach (RoomLoadByCategory category in BM.DocData.ReadRoomLoad(room.ID).LoadCategory)
                            {
                                foreach (DraftLoadSash draftLoadSash in category.LoadValue.DraftLoadSash)
                                {
                                    if (draftLoadSash.LoadValue.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0) > 0
                                        || draftLoadSash.LoadValue.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0) > 0
                                        || draftLoadSash.LoadValue.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0) > 0
                                        || draftLoadSash.LoadValue.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0) > 0
                                        || draftLoadSash.LoadValue.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(0) > 0
                                        || draftLoadSash.LoadValue.Value(HeatType.潜熱, CalcTimeType.夏期_12).GetValueOrDefault(0) > 0
                                        || draftLoadSash.LoadValue.Value(HeatType.潜熱, CalcTimeType.夏期_14).GetValueOrDefault(0) > 0
                                        || draftLoadSash.LoadValue.Value(HeatType.潜熱, CalcTimeType.夏期_16).GetValueOrDefault(0) > 0)
                                    {
                                        draftSashManualCalcSeason |= targetSeason.夏期;
                                    }
                                    if (draftLoadSash.LoadValue.Value(HeatType.顕熱, CalcTimeType.冬期).GetValueOrDefault(0) > 0
                                        || draftLoadSash.LoadValue.Value(HeatType.潜熱, CalcTimeType.冬期).GetValueOrDefault(0) > 0)
                                    {
                                        draftSashManualCalcSeason |= targetSeason.冬期;
                                    }
                                    // Both bits are set, so further entries cannot change the
                                    // result; this leaves the inner loop early.
                                    if (draftSashManualCalcSeason.HasFlag(targetSeason.夏期) && draftSashManualCalcSeason.HasFlag(targetSeason.冬期))
                                    {
                                        break;
                                    }
                                }
                                // The same check leaves the loop over load categories too.
                                if (draftSashManualCalcSeason.HasFlag(targetSeason.夏期) && draftSashManualCalcSeason.HasFlag(targetSeason.冬期))
                                {
                                    break;
                                }
                            }
                            if (draftSashManualCalcSeason != 0)
                            {
                                isPrintSash = draftSashManualCalcSeason;
                            }
                        }
                        // isPrintSash is passed by ref along with sheet and the row offset, so a
                        // sheet copied during a page break replaces this method's sheet variable
                        // for the rooms that follow.
                        if (isPrintSash != 0)
                        {
                            setDataDetail(baseSheet, ref sheet, room, ref defaultOffset, ref isPrintSash);
                        }
                    }
                }
            }

            logger.LogInformation(LogUtility.GetEndLog(""));

            return true;
        }

        /// <summary>
        /// 項目IDから表に値をセット
        /// 詳細
        /// </summary>
        /// <param name="sourceSheet">ソースシート</param>
        /// <param name="sheet">出力先シート</param>
        /// <param name="room">室項目</param>
        /// <param name="cellOffsetRow">出力先セルの行オフセット</param>
        /// <param name="isPrintSash">サッシ出力対象の期間</param>
        private void setDataDetail
            (
            ExSheet sourceSheet,
            ref ExSheet sheet,
            Room room,
            ref int cellOffsetRow,
            ref targetSeason isPrintSash
            )
        {
            bool isPrintRoomInfo = true;

            // The zone's total category decides both which windows are printed and whether a
            // window's winter entry takes two rows.
            Zone zone = BM.DocData.ReadZone(room.ZoneID);
            // When called from UpdateSheet, isPrintSash is nonzero and holds only the two season
            // bits, so this block runs. Its first clause also admits sash-calculated rooms in
            // 外皮内部_外気 zones.
            if ((room.DraftLoadSashCalcCategory == SashDraftCalcType.計算する && zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮内部_外気)
                || isPrintSash.HasFlag(targetSeason.夏期) || isPrintSash.HasFlag(targetSeason.冬期))
            {
                // 室の窓
                foreach (RoomStructure structure in (from x in BM.DocData.RoomStructures
                                                where (x.RoomID == room.ID && x.StructureType == ComponentTypes.窓ガラス && x.IsEnabled)
                                                orderby x.ViewOrder
                                                select x).ToList())
                {
                    // その他方位
                    bool otherDirection = false;
                    // Only in the 外皮_内部外気 and 外皮_内部_外気 zone categories can a window belong to the
                    // "other direction" total; in every other category it is reported as interior.
                    if (zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮_内部外気
                        || zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮_内部_外気)
                    {
                        otherDirection = zone.OtherTotalDirection(structure.Direction);
                    }
                    // 出力対象の空調期間
                    targetSeason isPrintSashFlg = 0;
                    // 空調期間取得
                    if (structure.CalcCategory(SeasonType.夏期))
                    {
                        // A season is printed for a window only if that season is calculated and
                        // its air volume is nonzero; a null volume counts as zero.
                        if (structure.AirVolume(SeasonType.夏期).GetValueOrDefault(decimal.Zero) != decimal.Zero)
                        {
                            isPrintSashFlg |= targetSeason.夏期;
                        }
                    }
                    // 空調期間取得
                    if (structure.CalcCategory(SeasonType.冬期))
                    {
                        if (structure.AirVolume(SeasonType.冬期).GetValueOrDefault(decimal.Zero) != decimal.Zero)
                        {
                            isPrintSashFlg |= targetSeason.冬期;
                        }
                    }
                    // 通過風量の方位別合計には空調期間全てに記載する
                    if (zone.RoomLoadTotalCategory == RoomLoadTotalType.外皮内部_外気)
                    {
                        // In 外皮内部_外気 zones the volume test is dropped, so every calculated season
                        // gets a row even when its volume is zero or null.
                        if (structure.CalcCategory(SeasonType.夏期))
                        {
                            isPrintSashFlg |= targetSeason.夏期;
                        }
                        if (structure.CalcCategory(SeasonType.冬期))
                        {
                            isPrintSashFlg |= targetSeason.冬期;
                        }
                    }
                    // A window with no season to print adds no rows and writes nothing.
                    if (isPrintSashFlg == 0)
                    {
                        continue;
                    }
                    // Any season other than 夏期 is treated as winter. Summer always takes one row;
                    // winter takes two when otherDirection is true, because the sensible and
                    // latent loads are then split across two rows.
                    foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                    {
                        targetSeason isPrint = season == SeasonType.夏期 ? targetSeason.夏期 : targetSeason.冬期;
                        int rowCount = 0;
                        if (isPrintSashFlg.HasFlag(isPrint)) {
                            rowCount = 1;
                            // その他方位の存在する場合は行数が増える
                            if (season == SeasonType.冬期)
                            {
                                // Example: a winter window in an "other direction" zone gives
                                // rowCount 2, so setDataRoomInfo checks that startRow + offset + 1
                                // still fits within endRow.
                                rowCount = (otherDirection) ? 2 : 1;
                            }
                            // Breaks the page if needed before writing. cellOffsetRow may come
                            // back as 0, so setDataDraftSash has to be called after this.
                            setDataRoomInfo(sourceSheet, ref sheet, room, season, ref isPrintRoomInfo, ref cellOffsetRow, rowCount);
                            setDataDraftSash(sheet, room, season, structure, otherDirection, cellOffsetRow);
                            // Moves past the rows just used so the next season or window starts
                            // below them.
                            cellOffsetRow += rowCount;
                        }
                    }
                }
            }

            // One blank row separates rooms. It is added even when no window produced rows, in
            // both passes alike.
            cellOffsetRow += 1;
        }

        /// <summary>
        /// 室情報を出力
        /// </summary>
        /// <param name="sourceSheet">ソースシート</param>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="season"></param>
        /// <param name="printRoomInfo"></param>
        /// <param name="cellOffsetRow"></param>
        /// <param name="rowCount"></param>
        private void setDataRoomInfo(ExSheet sourceSheet, ref ExSheet sheet, Room room, SeasonType season, ref bool printRoomInfo, ref int cellOffsetRow, int rowCount)
        {
            // データ範囲を超えて出力のときは改ページを行う。
            if (this.startRow + cellOffsetRow + rowCount - 1 > this.endRow)
            {
                // An overflowing block starts a new page in the output pass and only adds one to
                // the page total in the count pass.
                if (process == ProcessType.出力)
                {
                    // Once a sheet holds MaxHPageBreaksParSheet pages, the next page goes onto a
                    // new sheet copied from the blank template instead of being added to this one.
                    if (sheet.PageCount > Constant.MaxHPageBreaksParSheet - 1)
                    {
                        printSheetCount++;
                        // The new sheet's name is the base SheetName followed by the new sheet
                        // count, and it is recorded in sheetNames alongside the first sheet.
                        string sheetName = base.SheetName + printSheetCount.ToString();
                        sheetNames.Add(sheetName);
                        // Replaces the caller's sheet through ref, so all later writes go to the
                        // new copy.
                        sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, sheetName, sourceSheet);
                    } else
                    {
                        AddPage(sheet);
                    }
                    // Page number = pages on this sheet plus the full sheets before it. For
                    // example, if the limit were 10 and this were the second sheet, PageCount 3
                    // would show as page 13.
                    sheet.SetValue((int)xlCell.タイトル, _sheetName + string.Format(" [{0}/{1}]", sheet.PageCount + Constant.MaxHPageBreaksParSheet * (printSheetCount - 1), printMaxPageCount));
                    setDataOutdoorCondition(sheet);
                } else
                {
                    // The count pass adds exactly one page per break, so the total is 1 plus the
                    // number of breaks.
                    printMaxPageCount++;
                }
                // The block starts at the first data row of the new page, and the room's floor,
                // number and name are written again there.
                cellOffsetRow = 0;
                printRoomInfo = true;
            }
            // In the count pass nothing is written; only the break bookkeeping above runs.
            if (this.process == ProcessType.出力)
            {
                setDataIndoorConditions(sheet, room, season, ref printRoomInfo, cellOffsetRow);
            }
        }

        /// <summary>
        /// サッシ情報を出力
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="season"></param>
        /// <param name="roomStructure"></param>
        /// <param name="otherDirection"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataDraftSash(ExSheet sheet, Room room, SeasonType season, RoomStructure roomStructure, bool otherDirection, int cellOffsetRow)
        {
            // In the count pass, only the row layout matters.
            if (this.process != ProcessType.出力)
            {
                return;
            }
            sheet.SetValue((int)xlCell.窓_外壁方位, cellOffsetRow, 0, Constant.DirectionTypeName(roomStructure.Direction));
            sheet.SetValue((int)xlCell.窓_サッシ種類, cellOffsetRow, 0, Constant.SashDefaultTypeName(roomStructure.DraftSash));
            // A directly entered sash type has no airtightness class, so "-" is written instead.
            if (roomStructure.DraftSash != SashDefaultType.直接入力)
            {
                sheet.SetValue((int)xlCell.窓_気密性, cellOffsetRow, 0, Constant.AirTightnessTypeName(roomStructure.AirTightness));
            }
            else
            {
                sheet.SetValue((int)xlCell.窓_気密性, cellOffsetRow, 0, "-");
            }
            sheet.SetValue((int)xlCell.窓_サッシ面積, cellOffsetRow, 0, roomStructure.Area);
            sheet.SetValue((int)xlCell.窓_風速, cellOffsetRow, 0, Constant.WindSpeedTypeName(room.DraftLoadSashWindSpeed(season)).ToDecimal());
            sheet.SetValue((int)xlCell.窓_単位風量, cellOffsetRow, 0, roomStructure.AirVolumePerArea(season));
            sheet.SetValue((int)xlCell.窓_すきま風量, cellOffsetRow, 0, roomStructure.AirVolume(season));
            // The aggregation column shows the exterior direction for windows counted in the
            // "other direction" total and 内部 otherwise.
            string angleType1 = "外皮(" + Constant.DirectionTypeName(roomStructure.Direction) + ")";
            string angleType2 = "内部";
            if (otherDirection)
            {
                sheet.SetValue((int)xlCell.窓_集計方位, cellOffsetRow, 0, angleType1);
            } else
            {
                sheet.SetValue((int)xlCell.窓_集計方位, cellOffsetRow, 0, angleType2);
            }
            // Air volume for this season, which may be null; the heat calculation receives it
            // unchanged.
            decimal? airVolume = roomStructure.AirVolume(season);
            decimal SH, LH;
            SH = 0;
            LH = 0;
            if (season == SeasonType.夏期)
            {
                decimal dt, dx;
                // Walks the summer times from 9 to 16 o'clock by incrementing the enum, which
                // assumes their values are consecutive. Each time's temperature and humidity
                // differences give one sensible and one latent load.
                for (CalcTimeType time = CalcTimeType.夏期_9; time <= CalcTimeType.夏期_16; time++)
                {
                    dt = BM.DocData.GetRoomDt(room, season, (int)time);
                    dx = BM.DocData.GetRoomDx(room, season, (int)time);
                    // Each load is passed through the room's MinusFilter for cooling before it is
                    // written to the column for that hour.
                    SH = HeatCalcClass.GetDraftLoadSH(airVolume, dt, season);
                    LH = HeatCalcClass.GetDraftLoadLH(airVolume, dx, season);
                    int intXlCellSH = 0;
                    int intXlCellLH = 0;
                    switch (time)
                    {
                        case CalcTimeType.夏期_9:
                            intXlCellSH = (int)xlCell.窓_顕熱負荷_9時;
                            intXlCellLH = (int)xlCell.窓_潜熱負荷_9時;
                            break;
                        case CalcTimeType.夏期_12:
                            intXlCellSH = (int)xlCell.窓_顕熱負荷_12時;
                            intXlCellLH = (int)xlCell.窓_潜熱負荷_12時;
                            break;
                        case CalcTimeType.夏期_14:
                            intXlCellSH = (int)xlCell.窓_顕熱負荷_14時;
                            intXlCellLH = (int)xlCell.窓_潜熱負荷_14時;
                            break;
                        case CalcTimeType.夏期_16:
                            intXlCellSH = (int)xlCell.窓_顕熱負荷_16時;
                            intXlCellLH = (int)xlCell.窓_潜熱負荷_16時;
                            break;
                        default:
                            break;
                    }
                    // A time outside the four listed cases would leave both column IDs at 0.
                    sheet.SetValue(intXlCellSH, cellOffsetRow, 0, room.MinusFilter(AirconType.冷房, SH));
                    sheet.SetValue(intXlCellLH, cellOffsetRow, 0, room.MinusFilter(AirconType.冷房, LH));
                }
            } else if (season == SeasonType.冬期)
            {
                // Winter uses a single condition at time index 0, and its loads go in the 9
                // o'clock columns.
                decimal dt = BM.DocData.GetRoomDt(room, season, 0);
                decimal dx = BM.DocData.GetRoomDx(room, season, 0);
                SH = HeatCalcClass.GetDraftLoadSH(airVolume, dt, season);
                LH = HeatCalcClass.GetDraftLoadLH(airVolume, dx, season);
                // With two rows, the first row gets the exterior label and the sensible load, and
                // the row below gets 内部 and the latent load; setDataDetail reserved both rows with
                // rowCount 2.
                if (otherDirection)
                {
                    sheet.SetValue((int)xlCell.窓_集計方位, cellOffsetRow, 0, angleType1);
                    sheet.SetValue((int)xlCell.窓_顕熱負荷_9時, cellOffsetRow, 0, room.MinusFilter(AirconType.暖房, SH));
                    sheet.SetValue((int)xlCell.窓_集計方位, cellOffsetRow + 1, 0, angleType2);
                    sheet.SetValue((int)xlCell.窓_潜熱負荷_9時, cellOffsetRow + 1, 0, room.MinusFilter(AirconType.暖房, LH));
                    return;
                }
                // The single-row case puts the interior label and both winter loads on the same
                // row.
                sheet.SetValue((int)xlCell.窓_集計方位, cellOffsetRow, 0, angleType2);
                int intXlCellSH = (int)xlCell.窓_顕熱負荷_9時;
                sheet.SetValue(intXlCellSH, cellOffsetRow, 0, room.MinusFilter(AirconType.暖房, SH));
                intXlCellSH = (int)xlCell.窓_潜熱負荷_9時;
                sheet.SetValue(intXlCellSH, cellOffsetRow, 0, room.MinusFilter(AirconType.暖房, LH));
                return;
            }
        }

        /// <summary>
        /// 室内条件を出力
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="season"></param>
        /// <param name="printRoomInfo"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataIndoorConditions(ExSheet sheet, Room room, SeasonType season, ref bool printRoomInfo, int cellOffsetRow)
        {
            int intOffsetRow = cellOffsetRow;
            // The room's identity is written only on its first row on a page; clearing the ref
            // flag stops it repeating for later windows until a page break sets it again.
            if (printRoomInfo)
            {
                sheet.SetValue((int)xlCell.階, intOffsetRow, 0, room.FloorName);
                sheet.SetValue((int)xlCell.室番号, intOffsetRow, 0, room.Number);
                sheet.SetValue((int)xlCell.室名, intOffsetRow, 0, room.Name);
                printRoomInfo = false;
            }
            sheet.SetValue((int)xlCell.期間, intOffsetRow, 0, Constant.SeasonTypeName(season));
            sheet.SetValue((int)xlCell.乾球温度, intOffsetRow, 0, room.IndoorConditionCorrectedDB(season));
            sheet.SetValue((int)xlCell.絶対湿度, intOffsetRow, 0, room.IndoorConditionCorrectedX(season));
            // Summer covers indices 0 to 3 and winter only index 4, so the winter loop runs once.
            int startTime = ((season == SeasonType.夏期) ? 0 : 4);
            int endTime = ((season == SeasonType.夏期) ? 3 : 4);
            for (int i = startTime; i <= endTime; i++)
            {
                if (season == SeasonType.夏期)
                {
                    int intXlCellDt = 0;
                    int intXlCellDx = 0;
                    // Casting i to CalcTimeType picks the hour's columns; an index that matches no
                    // case leaves both column IDs at 0.
                    switch ((CalcTimeType)i)
                    {
                        case CalcTimeType.夏期_9:
                            intXlCellDt = (int)xlCell.温度差_9時;
                            intXlCellDx = (int)xlCell.湿度差_9時;
                            break;
                        case CalcTimeType.夏期_12:
                            intXlCellDt = (int)xlCell.温度差_12時;
                            intXlCellDx = (int)xlCell.湿度差_12時;
                            break;
                        case CalcTimeType.夏期_14:
                            intXlCellDt = (int)xlCell.温度差_14時;
                            intXlCellDx = (int)xlCell.湿度差_14時;
                            break;
                        case CalcTimeType.夏期_16:
                            intXlCellDt = (int)xlCell.温度差_16時;
                            intXlCellDx = (int)xlCell.湿度差_16時;
                            break;
                        default:
                            break;
                    }
                    sheet.SetValue(intXlCellDt, intOffsetRow, 0, BM.DocData.GetRoomDt(room, season, i));
                    sheet.SetValue(intXlCellDx, intOffsetRow, 0, BM.DocData.GetRoomDx(room, season, i));
                } else
                {
                    // Winter differences are read at index 0, the same index setDataDraftSash uses
                    // for the winter loads.
                    sheet.SetValue((int)xlCell.温度差_9時, intOffsetRow, 0, BM.DocData.GetRoomDt(room, season, 0));
                    sheet.SetValue((int)xlCell.湿度差_9時, intOffsetRow, 0, BM.DocData.GetRoomDx(room, season, 0));
                }
            }
        }

        /// <summary>
        /// 空調期間ごとの設計用屋外条件を記入。
        /// </summary>
        /// <param name="sheet">値を入力するシート</param>
        private void setDataOutdoorCondition(ExSheet sheet)
        {
            // A fresh RoomStructure is created only to call DraftWindSashRangeDirections for each
            // season's prevailing wind direction.
            RoomStructure roomStructure = new RoomStructure();
            DirectionTypes mostWindDirection = BM.DocData.OutdoorCondition.MostWindDirection(SeasonType.夏期);
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_風向, Constant.DirectionTypeName(mostWindDirection));

            List<string> directionNames = new List<string>();
            foreach (DirectionTypes draftDirection in roomStructure.DraftWindSashRangeDirections(mostWindDirection))
            {
                directionNames.Add(Constant.DirectionTypeName(draftDirection));
            }
            // The affected directions are joined with a full-width comma; an empty range writes an
            // empty string.
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_影響方位, string.Join("，", directionNames.ToArray()));
            // Summer dry-bulb temperatures at time indices 0 to 3 fill the 9, 12, 14 and 16
            // o'clock items, read with the night flag false.
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_DB_9, BM.DocData.ReadOutdoorConditionByTime(SeasonType.夏期, 0, false).DB);
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_DB_12, BM.DocData.ReadOutdoorConditionByTime(SeasonType.夏期, 1, false).DB);
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_DB_14, BM.DocData.ReadOutdoorConditionByTime(SeasonType.夏期, 2, false).DB);
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_DB_16, BM.DocData.ReadOutdoorConditionByTime(SeasonType.夏期, 3, false).DB);
            // Summer absolute humidity uses the same indices 0 to 3.
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_X_9, BM.DocData.OutdoorCondition.X(SeasonType.夏期, 0));
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_X_12, BM.DocData.OutdoorCondition.X(SeasonType.夏期, 1));
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_X_14, BM.DocData.OutdoorCondition.X(SeasonType.夏期, 2));
            sheet.SetValue((int)xlCell.設計用屋外条件_夏_X_16, BM.DocData.OutdoorCondition.X(SeasonType.夏期, 3));

            DirectionTypes directionTypes = BM.DocData.OutdoorCondition.MostWindDirection(SeasonType.冬期);
            sheet.SetValue((int)xlCell.設計用屋外条件_冬_風向, Constant.DirectionTypeName(directionTypes));

            List<string> winterDirectionNames = new List<string>();
            foreach (DirectionTypes durectionType in roomStructure.DraftWindSashRangeDirections(directionTypes))
            {
                winterDirectionNames.Add(Constant.DirectionTypeName(durectionType));
            }
            sheet.SetValue((int)xlCell.設計用屋外条件_冬_影響方位, string.Join("，", winterDirectionNames.ToArray()));
            // Winter dry-bulb uses index 0, for the day with the night flag false and for night
            // with it true.
            sheet.SetValue((int)xlCell.設計用屋外条件_冬_DB, BM.DocData.ReadOutdoorConditionByTime(SeasonType.冬期, 0, false).DB);
            sheet.SetValue((int)xlCell.設計用屋外条件_冬_DB_夜間, BM.DocData.ReadOutdoorConditionByTime(SeasonType.冬期, 0, true).DB);
            sheet.SetValue((int)xlCell.設計用屋外条件_冬_x, BM.DocData.OutdoorCondition.X(SeasonType.冬期, 0));
            // Winter night humidity is read at index 1, while the daytime value uses index 0.
            sheet.SetValue((int)xlCell.設計用屋外条件_冬_x_夜間, BM.DocData.OutdoorCondition.X(SeasonType.冬期, 1));
            // Fixed three-line legend giving the latent heat of water evaporation, the air density
            // and the air specific heat. It is written again on every page and sheet.
            string remarks = "\u3000ｒ：水の蒸発潜熱[kJ/kg]（＝2,500）\r\n"
                + "\u3000ρ：空気の密度[kg / m³](≒1.2)\r\n"
                + "\u3000Cp：空気の低圧比熱[kJ / (kg・K)](＝1.0)";
            sheet.SetValue((int)xlCell.備考, remarks);
        }
    }
}

/*
 * Builds one landscape sheet of a room registration list. The sheet is copied from a template and
 * filled with one row per room for one of four forms: dimensions and indoor conditions, lighting
 * and occupants, other internal heat with drafts and outdoor air, or calculation conditions. The
 * constructor fixes the form and the template variant, depending on whether the document enables
 * air-conditioned rooms. UpdateSheet counts the rooms to print, then walks them in ViewOrder. It
 * starts a new page when the row range fills and rewrites the title at the top of each page. It
 * dispatches to the setData helpers that belong to the chosen form. The same air-conditioning flag
 * read at construction decides both the template and whether the air-conditioned-room column is
 * written.
 */
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Common;
using AlriDex.Common;
using AlriDex.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belnedex.ExBook.AS;
using static Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    public class ReportSheetRoomRegistList : ReportSheet
    {
        #region [Methods]
        /// <summary>
        /// Selects both the template sheet in the constructor and the group of setData helpers that
        /// UpdateSheet calls for each room.
        /// </summary>
        protected RoomPrintFormType type;
        /// <summary>
        /// Room IDs to print; when null, the filters in UpdateSheet let every room through.
        /// Membership uses List.Contains, a linear scan per room.
        /// </summary>
        List<int> outputRooms;
        /// <summary>
        /// Read once in the constructor, so later changes to the document setting do not affect
        /// this instance; it picks the "with air-conditioned room" template and gates the 空調室
        /// column.
        /// </summary>
        private bool roomAirConditionFlag;

        /// <summary>
        /// Chooses the template sheet name from the form type and the air-conditioning flag, so
        /// each form has two template variants. The flag must be read first because every case of
        /// the switch depends on it.
        /// </summary>
        public ReportSheetRoomRegistList(PageNumber pageNumber, RoomPrintFormType type, List<int> outputRooms = null)
            : base(pageNumber)
        {
            roomAirConditionFlag = BM.DocData.Information.IsRoomAirConditionEnabled;
            this.type = type;
            // Each recognised form maps to exactly two sheets, and the flag chooses between them;
            // for example 照明_人体 with the flag on selects 室登録一覧_照明_人体_空調室有り.
            switch (this.type)
            {
                case RoomPrintFormType.寸法_設計用屋内条件:
                    if (roomAirConditionFlag)
                    {
                        this._sheetName = Constant.ExcelSheetName(ExcelSheet.室登録一覧_寸法_設計用屋内条件_空調室有り);
                    }
                    else
                    {
                        this._sheetName = Constant.ExcelSheetName(ExcelSheet.室登録一覧_寸法_設計用屋内条件_空調室無し);

                    }
                    break;
                case RoomPrintFormType.照明_人体:
                    if (roomAirConditionFlag)
                    {
                        this._sheetName = Constant.ExcelSheetName(ExcelSheet.室登録一覧_照明_人体_空調室有り);
                    }
                    else
                    {
                        this._sheetName = Constant.ExcelSheetName(ExcelSheet.室登録一覧_照明_人体_空調室無し);

                    }
                    break;
                case RoomPrintFormType.その他内部発熱_すきま風_外気:
                    if (roomAirConditionFlag)
                    {
                        this._sheetName = Constant.ExcelSheetName(ExcelSheet.室登録一覧_その他内部発熱_すきま風_外気_空調室有り);
                    }
                    else
                    {
                        this._sheetName = Constant.ExcelSheetName(ExcelSheet.室登録一覧_その他内部発熱_すきま風_外気_空調室無し);

                    }
                    break;
                case RoomPrintFormType.計算条件:
                    if (roomAirConditionFlag)
                    {
                        this._sheetName = Constant.ExcelSheetName(ExcelSheet.室登録一覧_計算条件_空調室有り);
                    }
                    else
                    {
                        this._sheetName = Constant.ExcelSheetName(ExcelSheet.室登録一覧_計算条件_空調室無し);

                    }
                    break;
                default:
                    // An unrecognised type leaves the constructor here without assigning
                    // _sheetName in this class and without storing outputRooms.
                    return;
            }
            // Stored only after a recognised type; a null argument means no room filter.
            this.outputRooms = outputRooms;
        }
        public override bool UpdateSheet(ExSheet sourceSheet)
        {
            // Start and end log entries bracket the whole fill; the end entry is reached only if
            // no step throws.
            logger.LogInformation(LogUtility.GetStartLog(""));
            ExSheet wkSheet = sourceSheet;
            // The output name is derived from the template name and is recorded in sheetNames
            // before the copy is made.
            var sheetName = Constant.OutputExcelSheetName(this._sheetName);
            this.sheetNames.Add(sheetName);
            // 新規シートを作成する
            wkSheet = sourceSheet.OwnerCollection.Copy(sourceSheet, sheetName, sourceSheet);
            wkSheet.PageOrientation = ExSheet.PageOrientations.Landscape; // 用紙は横向きにセット

            // The arguments 1 and 100 equal xlCell.階 and xlCell.最終行, so the page's row range runs
            // from the first data row to the template's last row; rows per page is endRow -
            // startRow + 1.
            var startRow = wkSheet.GetRow(1);
            var endRow = wkSheet.GetRow(100);

            // Kept as decimal so the page-count division below is not integer division. For
            // example, 120 printable rooms on a 50-row page gives Math.Ceiling(2.4) = 3 pages,
            // while 100 rooms gives exactly 2.
            decimal roomNumber = 0;

            // Only the count matters here, so no ordering is applied; the filter must match the
            // printing loop's filter or the page total in the title would be wrong.
            foreach (Room room in BM.DocData.Rooms)
            {
                if (outputRooms != null && !outputRooms.Contains(room.ID))
                {
                    continue;
                }

                roomNumber++;
            }

            // 貼り付け回数
            var retsuNumber = (int)Math.Ceiling(roomNumber / (decimal)((endRow - startRow) + 1));

            // Row index within the current page; 0 marks the first row, where the title is
            // (re)written.
            int cellOffsetRow = 0;
            // Rooms print in ascending ViewOrder, independent of their order in the document's
            // room list.
            foreach (Room room in from x in BM.DocData.Rooms orderby x.ViewOrder select x)
            {
                // 出力対象かどうか
                if (outputRooms != null && !outputRooms.Contains(room.ID))
                {
                    continue;
                }

                // When the offset passes the last row, the offset resets and AddPage is called
                // before writing. For example, with a 50-row range, the 51st room is written at
                // offset 0 after the page is added.
                if (startRow + cellOffsetRow > endRow)
                {
                    cellOffsetRow = 0;
                    AddPage(wkSheet);
                }
                // The title is written once per page, before that page's first room, so a page
                // with no rooms never gets a title; with no printable rooms at all, no title is
                // written.
                if (cellOffsetRow == 0)
                {
                    if (retsuNumber > 1)
                    {
                        // Multi-page output shows the sheet's current PageCount against the total,
                        // for example "name [2/3]"; a single page shows the plain sheet name.
                        wkSheet.SetValue((int)xlCell.タイトル, sheetName + string.Format(" [{0}/{1}]", wkSheet.PageCount, retsuNumber));
                    }
                    else
                    {
                        wkSheet.SetValue((int)xlCell.タイトル, sheetName);
                    }
                }
                // Floor, number and name columns are common to all four forms, so they are written
                // before the form-specific switch.
                this.setDataRoomName(wkSheet, room, cellOffsetRow); // 室名称
            
                // Only one form's helpers run per sheet. That is why xlCell values from different
                // forms can share numbers without overwriting each other.
                switch (this.type)
                {
                    case RoomPrintFormType.寸法_設計用屋内条件:
                        this.setDataRoomSize(wkSheet, room, cellOffsetRow); // 室寸法
                        this.setDataIndoorCondition(wkSheet, room, cellOffsetRow); // 設計用屋内条件
                        this.setDataZone(wkSheet, room, cellOffsetRow); // 系統
                        this.setDataNote(wkSheet, room, cellOffsetRow); // 備考
                        break;

                    case RoomPrintFormType.照明_人体:
                        this.setDataLightingLoad(wkSheet, room, cellOffsetRow); // 照明負荷
                        this.setDataHumanLoad(wkSheet, room, cellOffsetRow); // 人体負荷
                        break;

                    case RoomPrintFormType.その他内部発熱_すきま風_外気:
                        this.setDataOtherLoad(wkSheet, room, cellOffsetRow); // その他の内部発熱負荷
                        this.setDataDraftLoad(wkSheet, room, cellOffsetRow); // すきま風負荷
                        this.setDataOutdoorAir(wkSheet, room, cellOffsetRow); // 外気負荷
                        break;

                    case RoomPrintFormType.計算条件:
                        this.setDataCalcCondition(wkSheet, room, cellOffsetRow); // 計算条件
                        break;

                    default:
                        break;
                }
                // Advances after every printed room; skipped rooms do not consume a row.
                cellOffsetRow++;
            }

            logger.LogInformation(LogUtility.GetEndLog(""));
            // The shown code returns true whenever it completes without throwing.
            return true;
        }
        /// <summary>
        /// 室名称
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataRoomName(ExSheet sheet, Room room, int cellOffsetRow)
        {
            // Every helper passes the room's row offset and a column offset of 0; the xlCell value
            // names the cell within the row.
            sheet.SetValue((int)xlCell.階, cellOffsetRow, 0, room.FloorName);
            sheet.SetValue((int)xlCell.室番号, cellOffsetRow, 0, room.Number);
            sheet.SetValue((int)xlCell.室名, cellOffsetRow, 0, room.Name);
            // The column exists only in the "with air-conditioned room" templates, so it is
            // written only when the flag chose one of them.
            if (roomAirConditionFlag)
            {
                // A null flag counts as not air-conditioned and writes an empty string rather than
                // leaving the cell untouched.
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
        /// <summary>
        /// 室寸法
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataRoomSize(ExSheet sheet, Room room, int cellOffsetRow)
        {
            // Both the floor-area expression and its value are printed side by side.
            sheet.SetValue((int)xlCell.床面積式, cellOffsetRow, 0, room.AreaExpression);
            sheet.SetValue((int)xlCell.床面積, cellOffsetRow, 0, room.Area);
            sheet.SetValue((int)xlCell.階高, cellOffsetRow, 0, room.FloorHeight);
            sheet.SetValue((int)xlCell.天井高, cellOffsetRow, 0, room.CeilingHeight);
            sheet.SetValue((int)xlCell.室容積, cellOffsetRow, 0, room.Volume);
            sheet.SetValue((int)xlCell.室数, cellOffsetRow, 0, room.RoomCount);
        }
        /// <summary>
        /// 設計用屋内条件
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataIndoorCondition(ExSheet sheet, Room room, int cellOffsetRow)
        {
            // A room's indoor condition refers to a named reference entry by ID; when no entry
            // matches, the label falls back to Constant.DirectInput.
            var reffernceData = BM.DocData.IndoorConditions.Find(x => x.ID == room.IndoorConditionRoomID);
            if (reffernceData != null)
            {
                sheet.SetValue((int)xlCell.温湿度_参照室名, cellOffsetRow, 0, reffernceData.Name);
            }
            else
            {
                sheet.SetValue((int)xlCell.温湿度_参照室名, cellOffsetRow, 0, Constant.DirectInput);
            }
            // Summer and winter values are always written from the room itself, whether or not a
            // reference entry was found.
            sheet.SetValue((int)xlCell.温湿度_夏_DB, cellOffsetRow, 0, room.IndoorConditionDB(SeasonType.夏期));
            sheet.SetValue((int)xlCell.温湿度_夏_RH, cellOffsetRow, 0, room.IndoorConditionTempRH(SeasonType.夏期));
            sheet.SetValue((int)xlCell.温湿度_夏_h, cellOffsetRow, 0, room.IndoorConditionTempH(SeasonType.夏期));
            sheet.SetValue((int)xlCell.温湿度_夏_x, cellOffsetRow, 0, room.IndoorConditionTempX(SeasonType.夏期));
            sheet.SetValue((int)xlCell.温湿度_冬_DB, cellOffsetRow, 0, room.IndoorConditionDB(SeasonType.冬期));
            sheet.SetValue((int)xlCell.温湿度_冬_RH, cellOffsetRow, 0, room.IndoorConditionTempRH(SeasonType.冬期));
            sheet.SetValue((int)xlCell.温湿度_冬_h, cellOffsetRow, 0, room.IndoorConditionTempH(SeasonType.冬期));
            sheet.SetValue((int)xlCell.温湿度_冬_x, cellOffsetRow, 0, room.IndoorConditionTempX(SeasonType.冬期));
        }
        /// <summary>
        /// 系統
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataZone(ExSheet sheet, Room room, int cellOffsetRow)
        {
            // A zone that cannot be read prints as an empty cell.
            var zone = BM.DocData.ReadZone(room.ZoneID);
            if (zone != null)
            {
                sheet.SetValue((int)xlCell.系統, cellOffsetRow, 0, zone.Name);
            }
            else
            {
                sheet.SetValue((int)xlCell.系統, cellOffsetRow, 0, "");
            }
        }
        /// <summary>
        /// 備考
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataNote(ExSheet sheet, Room room, int cellOffsetRow)
        {
            sheet.SetValue((int)xlCell.備考, cellOffsetRow, 0, room.Note);
        }
        /// <summary>
        /// 照明負荷
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataLightingLoad(ExSheet sheet, Room room, int cellOffsetRow)
        {
            // Rooms entered by per-unit power consumption use their own layout: the label, the
            // per-unit consumption and possibly the unit count, but no per-square-metre figure.
            if (room.LightingLoadRoomID == Constant.RoomLightShohi)
            {
                sheet.SetValue((int)xlCell.照明_参照室名, cellOffsetRow, 0, Constant.PowerConsumptionInput);
                sheet.SetValue((int)xlCell.照明_照明器具_台消費電力, cellOffsetRow, 0, room.LightingLoadPowerConsumptionPerUnit);
                // A null unit count is treated as 0. For example, per-unit null with count 0
                // leaves the count cell unwritten, while per-unit null with count 3 writes 3.
                if (room.LightingLoadPowerConsumptionPerUnit != null || (room.LightingLoadUnitCount ?? 0) != 0)
                {
                    sheet.SetValue((int)xlCell.照明_照明器具_台数, cellOffsetRow, 0, room.LightingLoadUnitCount);
                }
            }
            else
            {
                // Otherwise the room refers to a lighting reference entry. The fixture details are
                // printed only when that entry exists; a missing entry prints just
                // Constant.DirectInput as the label.
                var reffernceData = BM.DocData.LightingPowerConsumptions.Find(x => x.ID == room.LightingLoadRoomID);
                if (reffernceData != null)
                {
                    sheet.SetValue((int)xlCell.照明_参照室名, cellOffsetRow, 0, reffernceData.Name);
                    // The fixture type is nullable and is converted to a display name only when
                    // set, leaving the cell blank otherwise.
                    if (room.LightingLoadType != null)
                    {
                        sheet.SetValue((int)xlCell.照明_照明器具_形式, cellOffsetRow, 0, Constant.LightFormTypeName((LightingLoadType)room.LightingLoadType));
                    }
                    sheet.SetValue((int)xlCell.照明_照明器具_設計照度, cellOffsetRow, 0, room.LightingLoadStandardIllumination);

                    sheet.SetValue((int)xlCell.照明_照明器具_消費電力, cellOffsetRow, 0, room.LightingLoadPowerConsumption);
                    sheet.SetValue((int)xlCell.照明_照明器具_補正照度, cellOffsetRow, 0, room.LightingLoadCorrectedIllumination);
                    sheet.SetValue((int)xlCell.照明_照明器具_蛍光灯器具による補正, cellOffsetRow, 0, room.LightingLoadcorrectionCoef);
                }
                else
                {
                    sheet.SetValue((int)xlCell.照明_参照室名, cellOffsetRow, 0, Constant.DirectInput);
                }
            }
            // Uses the same test as the branch above, so the per-square-metre figure appears for
            // reference and direct-input rooms but not for per-unit rooms.
            if (room.LightingLoadRoomID != Constant.RoomLightShohi)
            {
                sheet.SetValue((int)xlCell.照明_電力消費量, cellOffsetRow, 0, room.LightingLoadPowerConsumptionPerSquareMeter);
            }
            // The per-room total is written in every case.
            sheet.SetValue((int)xlCell.照明_電力消費量合計, cellOffsetRow, 0, room.LightingLoadPowerConsumptionPerRoom);
        }

        /// <summary>
        /// 人体負荷
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataHumanLoad(ExSheet sheet, Room room, int cellOffsetRow)
        {
            // The reference label follows the same lookup-or-DirectInput rule as the other
            // reference fields.
            var reffernceData = BM.DocData.HumanCalorificValues.Find(x => x.ID == room.HumanLoadRoomID);
            if (reffernceData != null)
            {
                sheet.SetValue((int)xlCell.人体_参照室名, cellOffsetRow, 0, reffernceData.Name);
            }
            else
            {
                sheet.SetValue((int)xlCell.人体_参照室名, cellOffsetRow, 0, Constant.DirectInput);
            }
            sheet.SetValue((int)xlCell.人体_密度, cellOffsetRow, 0, room.HumanLoadPeopleDensity);
            sheet.SetValue((int)xlCell.人体_人数, cellOffsetRow, 0, room.HumanLoadPeopleCount);
            // Sensible and latent occupant heat come from the same room method, chosen by
            // HeatType.
            sheet.SetValue((int)xlCell.人体_発熱量_SH, cellOffsetRow, 0, room.HumanLoad(HeatType.顕熱));
            sheet.SetValue((int)xlCell.人体_発熱量_LH, cellOffsetRow, 0, room.HumanLoad(HeatType.潜熱));
        }
        /// <summary>
        /// その他の内部発熱負荷
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataOtherLoad(ExSheet sheet, Room room, int cellOffsetRow)
        {
            // The other-internal-heat label is resolved against the office machine consumption
            // table by OtherLoadRoomID.
            var reffernceData = BM.DocData.OfficeMachinePowerConsumptions.Find(x => x.ID == room.OtherLoadRoomID);
            if (reffernceData != null)
            {
                sheet.SetValue((int)xlCell.機器_事務機器_参照室名, cellOffsetRow, 0, reffernceData.Name);
            }
            else
            {
                sheet.SetValue((int)xlCell.機器_事務機器_参照室名, cellOffsetRow, 0, Constant.DirectInput);
            }
            // Office equipment and large-machine values are printed, each as a consumption and
            // load-rate pair, followed by the resulting sensible and latent loads.
            sheet.SetValue((int)xlCell.機器_事務機器_消費電力, cellOffsetRow, 0, room.OtherLoadOAPowerConsumption);
            sheet.SetValue((int)xlCell.機器_事務機器_負荷率, cellOffsetRow, 0, room.OtherLoadOALoadRate);
            sheet.SetValue((int)xlCell.機器_複写機_消費電力, cellOffsetRow, 0, room.OtherLoadLargePowerConsumption);
            sheet.SetValue((int)xlCell.機器_複写機_負荷率, cellOffsetRow, 0, room.OtherLoadLargeLoadRate);
            sheet.SetValue((int)xlCell.その他_SH, cellOffsetRow, 0, room.OtherLoad(HeatType.顕熱));
            sheet.SetValue((int)xlCell.その他_LH, cellOffsetRow, 0, room.OtherLoad(HeatType.潜熱));
        }
        /// <summary>
        /// すきま風負荷
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataDraftLoad(ExSheet sheet, Room room, int cellOffsetRow)
        {
            // The calculation category name is always printed.
            sheet.SetValue((int)xlCell.すきま_窓サッシ_計算条件, cellOffsetRow, 0, Constant.SashDraftCalcTypeName(room.DraftLoadSashCalcCategory));
            // Summer and winter sash air volumes are computed from the document by room ID only
            // when the category is 計算する; otherwise those cells are left unwritten.
            if (room.DraftLoadSashCalcCategory == SashDraftCalcType.計算する)
            {
                sheet.SetValue((int)xlCell.すきま_窓サッシ_風量_夏, cellOffsetRow, 0, BM.DocData.GetDraftSashWindVolume(room.ID, SeasonType.夏期, null, false));
                sheet.SetValue((int)xlCell.すきま_窓サッシ_風量_冬, cellOffsetRow, 0, BM.DocData.GetDraftSashWindVolume(room.ID, SeasonType.冬期, null, false));
            }
        }

        /// <summary>
        /// 外気負荷
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataOutdoorAir(ExSheet sheet, Room room, int cellOffsetRow)
        {
            // The six outdoor-air quantities are written unconditionally, before the
            // heat-exchanger section.
            sheet.SetValue((int)xlCell.外気_外気量_1人当り, cellOffsetRow, 0, room.OutdoorAirPerPpeople);
            sheet.SetValue((int)xlCell.外気_外気量_室当り, cellOffsetRow, 0, room.OutdoorAirPerRoom);
            sheet.SetValue((int)xlCell.外気_換気外気量_換気回数, cellOffsetRow, 0, room.OutdoorAirTimes);
            sheet.SetValue((int)xlCell.外気_換気外気量_室当り, cellOffsetRow, 0, room.OutdoorAirPerRoomVentilation);
            sheet.SetValue((int)xlCell.外気_必要外気量, cellOffsetRow, 0, room.OutdoorAirRequired);
            sheet.SetValue((int)xlCell.外気_設計外気量, cellOffsetRow, 0, room.OutdoorAirDesign);

            // Efficiencies and passing rate appear only when the total heat exchanger is
            // calculated; otherwise only "しない" is written.
            if (room.OutdoorAirIsCalc)
            {
                sheet.SetValue((int)xlCell.外気_全熱交換器_計算, cellOffsetRow, 0, "する");
                sheet.SetValue((int)xlCell.外気_全熱交換効率_夏, cellOffsetRow, 0, room.OutdoorAirRate(SeasonType.夏期));
                sheet.SetValue((int)xlCell.外気_全熱交換効率_冬, cellOffsetRow, 0, room.OutdoorAirRate(SeasonType.冬期));
                sheet.SetValue((int)xlCell.外気_全熱交換器_通過率, cellOffsetRow, 0, room.OutdoorAirPassingRate);
            }
            else
            {
                sheet.SetValue((int)xlCell.外気_全熱交換器_計算, cellOffsetRow, 0, "しない");
            }
        }
        /// <summary>
        /// 計算条件
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="cellOffsetRow"></param>
        private void setDataCalcCondition(ExSheet sheet, Room room, int cellOffsetRow)
        {
            // The values are converted to display names through Constant helpers before writing.
            sheet.SetValue((int)xlCell.計算条件_空調区分, cellOffsetRow, 0, Constant.AirconCalcTypeName(room.AirconCalcType));
            sheet.SetValue((int)xlCell.計算条件_天井高暖房設計用屋内温度補正_条件, cellOffsetRow, 0, Constant.CeilingTempCorrectionConditionTypeName(room.CeilingTempCorrectionCondition));
            // The coefficient has three outcomes: the directly entered value, the looked-up value
            // for any other correcting condition, or nothing when 補正しない.
            if (room.CeilingTempCorrectionCondition == CeilingTempCorrectionConditionType.補正値直接入力)
            {
                sheet.SetValue((int)xlCell.計算条件_天井高暖房設計用屋内温度補正_係数, cellOffsetRow, 0, room.CeilingTempCorrectionCoefDirectInput);
            }
            else if (room.CeilingTempCorrectionCondition != CeilingTempCorrectionConditionType.補正しない)
            {
                sheet.SetValue((int)xlCell.計算条件_天井高暖房設計用屋内温度補正_係数, cellOffsetRow, 0, room.CeilingTempCorrectionCoefSearch);
            }
            // Cooling has margin, intermittent-operation and fan coefficients; heating has only
            // margin and intermittent-operation.
            sheet.SetValue((int)xlCell.計算条件_顕熱負荷補正係数_冷房_余裕, cellOffsetRow, 0, room.SHLoadCorrectionCoefMargin(AirconType.冷房));
            sheet.SetValue((int)xlCell.計算条件_顕熱負荷補正係数_冷房_間欠運転, cellOffsetRow, 0, room.SHLoadCorrectionCoefIntermittent(AirconType.冷房));
            sheet.SetValue((int)xlCell.計算条件_顕熱負荷補正係数_冷房_送風機負荷, cellOffsetRow, 0, room.SHLoadCorrectionCoefSummerFun);
            sheet.SetValue((int)xlCell.計算条件_顕熱負荷補正係数_暖房_余裕, cellOffsetRow, 0, room.SHLoadCorrectionCoefMargin(AirconType.暖房));
            sheet.SetValue((int)xlCell.計算条件_顕熱負荷補正係数_暖房_間欠運転, cellOffsetRow, 0, room.SHLoadCorrectionCoefIntermittent(AirconType.暖房));
            // Incremented only for directions inside the range, so members outside it leave no gap
            // in the columns.
            int columnOffset = 0;
            foreach (DirectionTypes position in Enum.GetValues(typeof(DirectionTypes)))
            {
                // The column offset advances by one per direction, so coefficients fill 方位係数1
                // onward in the order Enum.GetValues returns, which is ascending underlying value.
                // The template reserves 18 consecutive slots for them: 日影 to NNW, as the room grid.
                if (position < DirectionTypes.日影 || position > DirectionTypes.NNW) continue;
                sheet.SetValue((int)xlCell.計算条件_方位係数1, cellOffsetRow, columnOffset++, room.DirectionCoef(position));
            }
            // Both blind open and close types are turned into text with
            // Constant.AirconCalcTypeName.
            sheet.SetValue((int)xlCell.計算条件_ブラインド条件_9時の開閉条件, cellOffsetRow, 0, Constant.AirconCalcTypeName(room.BlindAt9OpenCloseType));
            sheet.SetValue((int)xlCell.計算条件_ブラインド条件_12_14_16時の開閉条件, cellOffsetRow, 0, Constant.AirconCalcTypeName(room.BlindOtherAt9OpenCloseType));
            sheet.SetValue((int)xlCell.計算条件_ブラインド条件_開いている上限の日射熱取得量, cellOffsetRow, 0, room.BlindSolarHeatValue);
            // The four winter internal-load rates are printed only when the calculation is on;
            // otherwise the flag cell reads "しない".
            if (room.WinterInnerIsCalc)
            {
                sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_計算, cellOffsetRow, 0, "する");
                sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_照明負荷率, cellOffsetRow, 0, room.WinterInnerLoad(InnerLoadType.照明負荷));
                sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_人体負荷率, cellOffsetRow, 0, room.WinterInnerLoad(InnerLoadType.人体負荷));
                sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_機器負荷率, cellOffsetRow, 0, room.WinterInnerLoad(InnerLoadType.機器負荷));
                sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_その他負荷率, cellOffsetRow, 0, room.WinterInnerLoad(InnerLoadType.その他負荷));
            }
            else
            {
                sheet.SetValue((int)xlCell.計算条件_冬期の内部発熱負荷計算_計算, cellOffsetRow, 0, "しない");
            }
            // Cooling and heating each get their own negative-load handling name.
            sheet.SetValue((int)xlCell.計算条件_熱負荷値負数条件_冷房, cellOffsetRow, 0, Constant.LoadValueMinusTypeName(room.MinusType(AirconType.冷房)));
            sheet.SetValue((int)xlCell.計算条件_熱負荷値負数条件_暖房, cellOffsetRow, 0, Constant.LoadValueMinusTypeName(room.MinusType(AirconType.暖房)));
            // Printed as "する" or "しない" from a boolean; there is no companion value.
            if (room.AllTimeAirconIsCalc)
            {
                sheet.SetValue((int)xlCell.計算条件_24時間空調, cellOffsetRow, 0, "する");
            }
            else
            {
                sheet.SetValue((int)xlCell.計算条件_24時間空調, cellOffsetRow, 0, "しない");
            }
            // The sensible heat exchange efficiency accompanies "する" only; "しない" leaves its cell
            // unwritten.
            if (room.HumidificationIsCalc)
            {
                sheet.SetValue((int)xlCell.計算条件_加湿量_計算, cellOffsetRow, 0, "する");
                sheet.SetValue((int)xlCell.計算条件_加湿量_顕熱交換効率, cellOffsetRow, 0, room.HumidificationShRate);
            }
            else
            {
                sheet.SetValue((int)xlCell.計算条件_加湿量_計算, cellOffsetRow, 0, "しない");
            }
        }
        #endregion

        /// <summary>
        /// Static, so all instances share one logger, named after the declaring class found through
        /// reflection.
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// セル位置
        /// </summary>
        private enum xlCell : int
        {
            /// <summary>
            /// Values are cell identifiers passed to ExSheet.SetValue together with row and column
            /// offsets. Numbers repeat across forms, for example 21 under four prefixes, because
            /// each sheet runs only one form's helpers.
            /// </summary>
            階 = 1,
            室番号 = 2,
            室名 = 3,
            床面積式 = 4,
            床面積 = 5,
            階高 = 6,
            天井高 = 7,
            室容積 = 8,
            室数 = 9,
            /// <summary>
            /// 系統, 備考 and 空調室 sit outside the range the forms' sections use, so they do not clash
            /// with form-specific numbers.
            /// </summary>
            系統 = 91,
            備考 = 92,
            空調室 = 93,
            構造体計算 = 94,
            温湿度_参照室名 = 21,
            温湿度_夏_DB = 22,
            温湿度_夏_RH = 23,
            温湿度_夏_h = 24,
            温湿度_夏_x = 25,
            温湿度_冬_DB = 26,
            温湿度_冬_RH = 27,
            温湿度_冬_h = 28,
            温湿度_冬_x = 29,
            照明_参照室名 = 21,
            照明_照明器具_台消費電力 = 22,
            照明_照明器具_台数 = 23,
            照明_照明器具_形式 = 24,
            照明_照明器具_設計照度 = 25,
            照明_照明器具_消費電力 = 26,
            照明_照明器具_補正照度 = 27,
            照明_照明器具_蛍光灯器具による補正 = 28,
            照明_電力消費量 = 29,
            照明_電力消費量合計 = 30,
            人体_参照室名 = 51,
            人体_密度 = 52,
            人体_人数 = 53,
            人体_発熱量_SH = 54,
            人体_発熱量_LH = 55,
            機器_事務機器_参照室名 = 21,
            機器_事務機器_消費電力 = 22,
            機器_事務機器_負荷率 = 23,
            機器_複写機_消費電力 = 24,
            機器_複写機_負荷率 = 25,
            その他_SH = 26,
            その他_LH = 27,
            すきま_窓サッシ_計算条件 = 51,
            すきま_窓サッシ_風量_夏 = 52,
            すきま_窓サッシ_風量_冬 = 53,
            外気_外気量_1人当り = 81,
            外気_外気量_室当り = 82,
            外気_全熱交換器_計算 = 83,
            外気_全熱交換効率_夏 = 84,
            外気_全熱交換効率_冬 = 85,
            外気_換気外気量_換気回数 = 86,
            外気_換気外気量_室当り = 87,
            外気_必要外気量 = 88,
            外気_設計外気量 = 89,
            外気_全熱交換器_通過率 = 90,
            計算条件_空調区分 = 21,
            計算条件_天井高暖房設計用屋内温度補正_条件 = 22,
            計算条件_天井高暖房設計用屋内温度補正_係数 = 23,
            計算条件_顕熱負荷補正係数_冷房_余裕 = 24,
            計算条件_顕熱負荷補正係数_冷房_間欠運転 = 25,
            計算条件_顕熱負荷補正係数_冷房_送風機負荷 = 26,
            計算条件_顕熱負荷補正係数_暖房_余裕 = 27,
            計算条件_顕熱負荷補正係数_暖房_間欠運転 = 28,
            /// <summary>
            /// Only this member is written by name; the direction loop reaches the following 17
            /// slots by column offset 0 to 17 from here.
            /// </summary>
            計算条件_方位係数1 = 29,
            計算条件_方位係数2 = 30,
            計算条件_方位係数3 = 31,
            計算条件_方位係数4 = 32,
            計算条件_方位係数5 = 33,
            計算条件_方位係数6 = 34,
            計算条件_方位係数7 = 35,
            計算条件_方位係数8 = 36,
            計算条件_方位係数9 = 37,
            計算条件_方位係数10 = 38,
            計算条件_方位係数11 = 39,
            計算条件_方位係数12 = 40,
            計算条件_方位係数13 = 41,
            計算条件_方位係数14 = 42,
            計算条件_方位係数15 = 43,
            計算条件_方位係数16 = 44,
            計算条件_方位係数17 = 45,
            計算条件_方位係数18 = 46,
            計算条件_ブラインド条件_9時の開閉条件 = 47,
            計算条件_ブラインド条件_12_14_16時の開閉条件 = 48,
            計算条件_ブラインド条件_開いている上限の日射熱取得量 = 49,
            計算条件_冬期の内部発熱負荷計算_計算 = 50,
            計算条件_冬期の内部発熱負荷計算_照明負荷率 = 51,
            計算条件_冬期の内部発熱負荷計算_人体負荷率 = 52,
            計算条件_冬期の内部発熱負荷計算_機器負荷率 = 53,
            計算条件_冬期の内部発熱負荷計算_その他負荷率 = 54,
            計算条件_熱負荷値負数条件_冷房 = 55,
            計算条件_熱負荷値負数条件_暖房 = 56,
            計算条件_24時間空調 = 57,
            計算条件_加湿量_計算 = 58,
            計算条件_加湿量_顕熱交換効率 = 59,
            /// <summary>
            /// Equals the 100 passed to GetRow for the end of the page range.
            /// </summary>
            最終行 = 100,
            /// <summary>
            /// Written with the two-argument SetValue, without a row offset, so it stays fixed
            /// while rows advance.
            /// </summary>
            タイトル = 201,
        }
    }
}

/*
 * Fills two report sheets from BM.DocData: one lays out the SG calculation of sun-shading devices
 * in blocks per device and window direction, the other lists design conditions with one row per
 * room and load category. Both take an optional list of room IDs, and null prints every room.
 * ReportSheetSGList first builds a set of device and direction keys from the window glass of the
 * chosen rooms. It then walks each printable device and places up to eight direction blocks per
 * page in a 2 by 4 grid, with a header, diagram images and dimensions at the top of each page.
 * ReportSheetRoomConditionList makes two passes over the room loads: the first counts pages with
 * the same row rule as the second so that page labels read n/m, and the second writes the rows and
 * adds pages as rows run out.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.IO;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    public class ReportSheetSGList : ReportSheet
    {
        #region Log
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        #endregion

        /// <summary>
        /// Cell identifiers passed to ExSheet.SetValue. The per-time groups from tanγ_9 to SG are
        /// spaced ten apart because setDataValues adds the time index 0 to 3 to each base. So
        /// tanγ_9 covers 31 to 34 and SG covers 131 to 134, and any new group needs a base that
        /// does not overlap these ranges.
        /// </summary>
        private enum xlCell
        {
            寸法図_左上 = 301,
            寸法図_右下 = 302,
            太陽図_左上 = 303,
            太陽図_右下 = 304,

            記号 = 1,
            方位 = 2,

            寸法_LB = 11,
            寸法_bd1 = 12,
            寸法_bd2 = 13,
            寸法_LB_bd1 = 14,
            寸法_LB_bd2 = 15,
            寸法_H = 16,
            寸法_hd = 17,
            寸法_H_hd = 18,
            寸法_b = 19,
            寸法_h2 = 20,
            寸法_v1 = 21,
            寸法_v2 = 22,
            寸法_w = 23,

            tanγ_9 = 31,
            v1_tanγ_9 = 41,
            v2_tanγ_9 = 51,
            X1 = 61,
            X2 = 71,
            X_b = 81,
            tanφ = 91,
            w_tanφ = 101,
            Y = 111,
            Y_h = 121,
            SG = 131,
        }

        #region 定数
        /// <summary>
        /// Must equal rowBlockCount times colBlockCount (2 × 4 = 8). The [n/m] page total is
        /// computed from this value, while the actual page break comes from the row and column
        /// counters, so the two must agree for the label to match the pages produced.
        /// </summary>
        private readonly int blockCountPerPage = 8; //ブロック数/ページ
        private readonly int rowBlockCount = 2; //縦ブロック数
        private readonly int colBlockCount = 4; //横ブロック数
        /// <summary>
        /// Block offsets are multiples of these sizes: the block at grid row 1, column 2 is written
        /// 13 rows and 16 columns away from the base cells.
        /// </summary>
        private readonly int rowsPerBlock = 13; //ブロックの行数
        private readonly int colsPerBlock = 8; //ブロックの列数
        #endregion

        /// <summary>
        /// Room IDs whose windows decide which device and direction blocks exist; null means every
        /// room.
        /// </summary>
        private List<int> outputRooms;

        /// <summary>
        /// The sheet name comes from the ExcelSheet entry for this report, and outputRooms is
        /// stored as given, so null keeps all rooms.
        /// </summary>
        public ReportSheetSGList(PageNumber pageNumber, List<int> outputRooms = null)
            : base(pageNumber)
        {
            _sheetName = Constant.ExcelSheetName(ExcelSheet.ガラス面日射面積率_SG_の算定_ひさし);
            this.outputRooms = outputRooms;
        }

        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.LogInformation(LogUtility.GetStartLog());

            var windowRoofKeys = new Dictionary<string, string>();
            // The sheet name is registered even when no device ends up printed.
            sheetNames.Add(_sheetName);
            // The keys are the device and direction pairs that actually occur on an output room's
            // window. Only those directions get a block.
            windowRoofKeys = getWindowRoofKeys();

            // Grid position of the next block on the current page. A blockRow of -1 means the next
            // block must start a fresh page; starting at 0 lets the first device use the sheet's
            // existing page without AddPage.
            var blockRow = 0;
            var blockCol = 0;
            // Only entries with IsWindowRoof are printed. Devices with no matching window produce no
            // block and no page.
            var windowRoofs = BM.DocData.WindowRoofs.Where(x => x.IsWindowRoof);
            foreach (var windowRoof in windowRoofs)
            {
                // 方位別に作ったブロック数
                int totalblockCount = 0;
                // Walks directions in enum order and counts only those with a key, so
                // totalblockCount is the number of blocks this device will take.
                foreach (DirectionTypes direction in Enum.GetValues(typeof(DirectionTypes)))
                {
                    if (windowRoofKeys.ContainsKey(getWindowRoofKey(windowRoof.ID, direction)))
                    {
                        totalblockCount++;
                    }
                }

                // Devices with no block leave the page state untouched. The page total is a
                // ceiling division: 8 blocks give (8-1)/8+1 = 1 page, and 9 blocks give (9-1)/8+1
                // = 2 pages.
                if (totalblockCount > 0)
                {
                    //	塔屋登録数(ページ)を求める
                    var totalPages = (totalblockCount - 1) / this.blockCountPerPage + 1;
                    // Page of this device shown in the [n/m] label; it goes up whenever a full
                    // grid forces a page break.
                    var curPage = 1;

                    //	プリント用の方位を取得
                    foreach (DirectionTypes direction in Enum.GetValues(typeof(DirectionTypes)))
                    {
                        if (windowRoofKeys.ContainsKey(getWindowRoofKey(windowRoof.ID, direction)))
                        {
                            // Set after a full grid or after the previous device finished. AddPage
                            // runs only when a block is actually about to be written, so no empty
                            // trailing page is added, and each device after the first starts on
                            // its own page.
                            if (blockRow < 0)
                            {
                                blockRow = 0;
                                blockCol = 0;
                                AddPage(sheet);
                            }

                            // Reached once per page, so the header, images and dimensions repeat
                            // on every page of a device while only the [n/m] suffix changes.
                            if (blockRow == 0 && blockCol == 0)
                            {
                                // 行列ともに0の時だけヘッダを挿入
                                if (totalPages == 1)
                                {
                                    sheet.SetValue((int)xlCell.記号, windowRoof.Name);
                                }
                                else
                                {
                                    // A device named K1 on the second of two pages shows "K1
                                    // [2/2]".
                                    sheet.SetValue((int)xlCell.記号, windowRoof.Name + " [" + curPage.ToString() + "/" + totalPages.ToString() + "]");
                                }

                                //寸法図
                                string templatePath = Path.GetDirectoryName(ReportBook.TemplateFileName);
                                // Images are read from the folder of ReportBook.TemplateFileName.
                                // The default and the first case both use the first diagram, so a
                                // RoofType not listed below still gets an image.
                                string templateFileName = Constant.PrintWindowRoof1FileTitle;
                                switch (windowRoof.RoofType)
                                {
                                    case WindowRoofType.ひさし_左袖壁_右袖壁:
                                        templateFileName = Constant.PrintWindowRoof1FileTitle;
                                        break;
                                    case WindowRoofType.ひさし_左袖壁:
                                        templateFileName = Constant.PrintWindowRoof2FileTitle;
                                        break;
                                    case WindowRoofType.ひさし_右袖壁:
                                        templateFileName = Constant.PrintWindowRoof3FileTitle;
                                        break;
                                    case WindowRoofType.ひさし:
                                        templateFileName = Constant.PrintWindowRoof4FileTitle;
                                        break;
                                    case WindowRoofType.左袖壁_右袖壁:
                                        templateFileName = Constant.PrintWindowRoof5FileTitle;
                                        break;
                                    case WindowRoofType.左袖壁:
                                        templateFileName = Constant.PrintWindowRoof6FileTitle;
                                        break;
                                    case WindowRoofType.右袖壁:
                                        templateFileName = Constant.PrintWindowRoof7FileTitle;
                                        break;
                                    default:
                                        break;
                                }
                                // Image.FromFile throws if the file is missing from that folder.
                                System.Drawing.Image windowRoofImage = System.Drawing.Image.FromFile(Path.Combine(templatePath, templateFileName));
                                sheet.SetRangeImage((int)xlCell.寸法図_左上, (int)xlCell.寸法図_右下, windowRoofImage);

                                //太陽図
                                System.Drawing.Image sunImage = System.Drawing.Image.FromFile(Path.Combine(templatePath, Constant.PrintWindowRoofSunFileTitle));
                                // The sun diagram is the same file for every device, whatever its
                                // RoofType.
                                sheet.SetRangeImage((int)xlCell.太陽図_左上, (int)xlCell.太陽図_右下, sunImage);

                                // Dimensions belong to the device, not to a direction, so they are
                                // written once per page with the header and not once per block.
                                setDataSizes(sheet, windowRoof);
                            }

                            // Directions within a device follow the DirectionTypes enum order, and
                            // directions without a key are skipped.
                            setDataValues(sheet, windowRoof, direction, blockRow * rowsPerBlock, blockCol * colsPerBlock);

                            // Blocks fill left to right, then down. After the fourth block,
                            // blockCol wraps to 0 and blockRow becomes 1. After the eighth,
                            // blockRow reaches 2 and is set to -1, so the ninth block triggers
                            // AddPage.
                            blockCol++;
                            if (blockCol >= colBlockCount)
                            {
                                blockCol = 0;
                                blockRow++;
                                if (blockRow >= rowBlockCount)
                                {
                                    blockRow = -1; //改ページ
                                    curPage++;
                                }
                            }
                        }
                    }
                    // Forces the next device onto a new page even when this one left free blocks
                    // on its last page.
                    blockRow = -1;
                }
            }
            logger.LogInformation(LogUtility.GetEndLog());

            // Always returns true.
            return true;
        }

        /// <summary>
        /// 日射遮へい物の寸法を出力する。
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="windowRoof"></param>
        internal void setDataSizes(ExSheet sheet, WindowRoof windowRoof)
        {
            // Every dimension cell gets either a value or "-". Derived cells follow the check of
            // the dimension they come from: LB uses SizeOfB under the b check, LB_bd1 and LB_bd2
            // appear only when bd1 or bd2 is set, and H_hd appears only when hd is set.
            if (windowRoof.IsSize(WindowRoofSizeType.b))
                sheet.SetValue((int)xlCell.寸法_LB, windowRoof.SizeOfB);
            else
                sheet.SetValue((int)xlCell.寸法_LB, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.bd1))
                sheet.SetValue((int)xlCell.寸法_bd1, windowRoof.Size(WindowRoofSizeType.bd1));
            else
                sheet.SetValue((int)xlCell.寸法_bd1, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.bd2))
                sheet.SetValue((int)xlCell.寸法_bd2, windowRoof.Size(WindowRoofSizeType.bd2));
            else
                sheet.SetValue((int)xlCell.寸法_bd2, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.bd1))
                sheet.SetValue((int)xlCell.寸法_LB_bd1, windowRoof.SizeOfB_bd1);
            else
                sheet.SetValue((int)xlCell.寸法_LB_bd1, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.bd2))
                sheet.SetValue((int)xlCell.寸法_LB_bd2, windowRoof.SizeOfB_bd2);
            else
                sheet.SetValue((int)xlCell.寸法_LB_bd2, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.H))
                sheet.SetValue((int)xlCell.寸法_H, windowRoof.Size(WindowRoofSizeType.H));
            else
                sheet.SetValue((int)xlCell.寸法_H, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.hd))
                sheet.SetValue((int)xlCell.寸法_hd, windowRoof.Size(WindowRoofSizeType.hd));
            else
                sheet.SetValue((int)xlCell.寸法_hd, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.hd))
                sheet.SetValue((int)xlCell.寸法_H_hd, windowRoof.SizeOfH_hd);
            else
                sheet.SetValue((int)xlCell.寸法_H_hd, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.b))
                sheet.SetValue((int)xlCell.寸法_b, windowRoof.Size(WindowRoofSizeType.b));
            else
                sheet.SetValue((int)xlCell.寸法_b, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.h2))
                sheet.SetValue((int)xlCell.寸法_h2, windowRoof.Size(WindowRoofSizeType.h2));
            else
                sheet.SetValue((int)xlCell.寸法_h2, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.v1))
                sheet.SetValue((int)xlCell.寸法_v1, windowRoof.Size(WindowRoofSizeType.v1));
            else
                sheet.SetValue((int)xlCell.寸法_v1, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.v2))
                sheet.SetValue((int)xlCell.寸法_v2, windowRoof.Size(WindowRoofSizeType.v2));
            else
                sheet.SetValue((int)xlCell.寸法_v2, "-");

            if (windowRoof.IsSize(WindowRoofSizeType.w))
                sheet.SetValue((int)xlCell.寸法_w, windowRoof.Size(WindowRoofSizeType.w));
            else
                sheet.SetValue((int)xlCell.寸法_w, "-");
        }

        /// <summary>
        /// 日射遮へい物・方位の日陰・日なたの適用文、SGを出力する。
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="windowRoof"></param>
        /// <param name="direction"></param>
        /// <param name="cellOffsetRow"></param>
        /// <param name="cellOffsetCol"></param>
        internal void setDataValues(ExSheet sheet, WindowRoof windowRoof, DirectionTypes direction, int cellOffsetRow, int cellOffsetCol)
        {
            // The direction name goes into the block's own label cell, shifted by the block
            // offsets like every value below.
            sheet.SetValue((int)xlCell.方位, cellOffsetRow, cellOffsetCol, Constant.DirectionTypeName(direction));

            // Four time slots, indexes 0 to 3. Each slot adds its index to the group's base
            // identifier, so time index 2 of X1 writes identifier 63.
            for (var timeIndex = 0; timeIndex < 4; timeIndex++)
            {
                // One RoofSG entry is looked up per direction and time index. Its fields are read
                // directly, so an entry is expected for every printed direction and for all four
                // slots.
                var roofData = windowRoof.RoofSG.Find(x => x.Direction == direction && x.TimeIndex == timeIndex);

                // A null component prints as "-" so that the slot shows the value does not apply.
                if (roofData.TanGamma != null)
                    sheet.SetValue((int)xlCell.tanγ_9 + timeIndex, cellOffsetRow, cellOffsetCol, roofData.TanGamma.Value);
                else
                    sheet.SetValue((int)xlCell.tanγ_9 + timeIndex, cellOffsetRow, cellOffsetCol, "-");

                if (roofData.V1_TanGamma != null)
                    sheet.SetValue((int)xlCell.v1_tanγ_9 + timeIndex, cellOffsetRow, cellOffsetCol, roofData.V1_TanGamma.Value);
                else
                    sheet.SetValue((int)xlCell.v1_tanγ_9 + timeIndex, cellOffsetRow, cellOffsetCol, "-");

                if (roofData.V2_TanGamma != null)
                    sheet.SetValue((int)xlCell.v2_tanγ_9 + timeIndex, cellOffsetRow, cellOffsetCol, roofData.V2_TanGamma.Value);
                else
                    sheet.SetValue((int)xlCell.v2_tanγ_9 + timeIndex, cellOffsetRow, cellOffsetCol, "-");

                if (roofData.X1 != null)
                    sheet.SetValue((int)xlCell.X1 + timeIndex, cellOffsetRow, cellOffsetCol, roofData.X1.Value);
                else
                    sheet.SetValue((int)xlCell.X1 + timeIndex, cellOffsetRow, cellOffsetCol, "-");

                if (roofData.X2 != null)
                    sheet.SetValue((int)xlCell.X2 + timeIndex, cellOffsetRow, cellOffsetCol, roofData.X2.Value);
                else
                    sheet.SetValue((int)xlCell.X2 + timeIndex, cellOffsetRow, cellOffsetCol, "-");

                if (roofData.X_DivideB != null)
                    sheet.SetValue((int)xlCell.X_b + timeIndex, cellOffsetRow, cellOffsetCol, roofData.X_DivideB.Value);
                else
                    sheet.SetValue((int)xlCell.X_b + timeIndex, cellOffsetRow, cellOffsetCol, "-");

                if (roofData.TanTheta != null)
                    sheet.SetValue((int)xlCell.tanφ + timeIndex, cellOffsetRow, cellOffsetCol, roofData.TanTheta.Value);
                else
                    sheet.SetValue((int)xlCell.tanφ + timeIndex, cellOffsetRow, cellOffsetCol, "-");

                if (roofData.W_TanTheta != null)
                    sheet.SetValue((int)xlCell.w_tanφ + timeIndex, cellOffsetRow, cellOffsetCol, roofData.W_TanTheta.Value);
                else
                    sheet.SetValue((int)xlCell.w_tanφ + timeIndex, cellOffsetRow, cellOffsetCol, "-");

                if (roofData.Y != null)
                    sheet.SetValue((int)xlCell.Y + timeIndex, cellOffsetRow, cellOffsetCol, roofData.Y.Value);
                else
                    sheet.SetValue((int)xlCell.Y + timeIndex, cellOffsetRow, cellOffsetCol, "-");

                if (roofData.Y_DivideH != null)
                    sheet.SetValue((int)xlCell.Y_h + timeIndex, cellOffsetRow, cellOffsetCol, roofData.Y_DivideH.Value);
                else
                    sheet.SetValue((int)xlCell.Y_h + timeIndex, cellOffsetRow, cellOffsetCol, "-");

                // SG is written without a null check, unlike the components above.
                sheet.SetValue((int)xlCell.SG + timeIndex, cellOffsetRow, cellOffsetCol, roofData.SG);
            }
        }

        /// <summary>
        /// 塔屋種類・窓面方位単位でのKeyListを生成
        /// </summary>
        /// <returns></returns>
        private string getWindowRoofKey(int windowRoofID, DirectionTypes direction)
        {
            // Device ID 5 gives "[5," followed by the direction's enum member name and "]".
            // Building and lookup must use this same format, because only string equality links
            // them.
            return @"[" + windowRoofID.ToString() + @"," + direction.ToString() + @"]";
        }

        /// <summary>
        /// 窓面方位単位での塔屋×SGリストを生成
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> getWindowRoofKeys()
        {
            // Used as a set: only the keys matter, and every value is an empty string.
            var _rslt = new Dictionary<string, string>();
            foreach (var room in BM.DocData.Rooms)
            {
                // Structures are matched to rooms listed in DocData.Rooms, so a structure whose
                // room is not listed there never contributes a key.
                foreach (var roomStructure in BM.DocData.RoomStructures.FindAll(x => x.RoomID == room.ID))
                {
                    // The filter uses the structure's RoomID, which equals room.ID here.
                    if (outputRooms == null || outputRooms.Contains(roomStructure.RoomID))
                    {
                        // Skips structures whose direction is なし or 水平, so only windows with a
                        // facing direction can produce a block.
                        if (!(roomStructure.Direction != DirectionTypes.なし && roomStructure.Direction != DirectionTypes.水平))
                        {
                            continue;
                        }

                        // Only windows that point to an existing shading device are kept. A dangling
                        // WindowRoofID is ignored instead of producing a block.
                        if (roomStructure.StructureType == ComponentTypes.窓ガラス && BM.DocData.WindowRoofs.Exists(x => x.ID == roomStructure.WindowRoofID))
                        {
                            var _key = getWindowRoofKey(roomStructure.WindowRoofID, roomStructure.Direction);
                            // Several windows can share a device and direction. The check keeps a
                            // single key so each pair gets only one block.
                            if (!_rslt.ContainsKey(_key))
                            {
                                _rslt.Add(_key, "");
                            }
                        }
                    }
                }
            }
            return _rslt;
        }
    }

    public class ReportSheetRoomConditionList : ReportSheet
    {
        #region Log
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        #endregion

        /// <summary>
        /// タイトル is written at its fixed cell, while the cells from 階 to 機器_負荷_計 are shifted down by
        /// curRow. The rows of 階 and 最終行 also bound the usable rows of each page.
        /// </summary>
        private enum xlCell
        {
            タイトル = 200,
            階 = 11,
            室番号 = 12,
            室名 = 13,
            設計用屋内条件_番号 = 14,
            床面積式 = 15,
            面積 = 16,
            天井高 = 17,
            容積 = 18,
            階高 = 19,
            人員_密度 = 21,
            人員 = 22,
            人員_発熱量_LH = 23,
            人員_発熱量_SH = 24,
            人員_負荷_LH = 25,
            人員_負荷_SH = 26,
            外気量_単位 = 27,
            外気量_外気 = 28,
            照明_台消費電力 = 31,
            照明_台数 = 32,
            照明_形式 = 33,
            照明_照度 = 34,
            照明_照度による電力消費量 = 35,
            照明_補正値 = 36,
            照明_消費電力_WL = 37,
            照明_照明負荷 = 38,
            機器_事務機器_消費電力 = 51,
            機器_事務機器_負荷率 = 52,
            機器_事務機器_負荷 = 53,
            機器_大形_消費電力 = 54,
            機器_大形_負荷率 = 55,
            機器_大形_負荷 = 56,
            その他_LH = 57,
            その他_SH = 58,
            機器_負荷_計 = 59,
            最終行 = 90,
            備考 = 160
        }

        /// <summary>
        /// Distinct non-zero indoor condition IDs of the printed rooms, in first-seen order;
        /// rebuilt on each UpdateSheet call.
        /// </summary>
        private List<int> indoorConditionInfos;
        private List<int> outputRooms;

        public ReportSheetRoomConditionList(PageNumber pageNumber, List<int> outputRooms = null) : base(pageNumber)
        {
            _sheetName = Constant.ExcelSheetName(ExcelSheet.各室設計条件);
            this.outputRooms = outputRooms;
        }

        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.LogInformation(LogUtility.GetStartLog());
            sheetNames.Add(_sheetName);

            sheet.PageOrientation = ExSheet.PageOrientations.Landscape;

            //ページ数を数える
            var minRow = sheet.GetRow((int)xlCell.階);
            // Rows per page are maxRow - minRow + 1. For example, with minRow 10 and maxRow 12,
            // curRow 0 to 2 fit; curRow 3 gives 13 > 12, so a new page starts.
            var maxRow = sheet.GetRow((int)xlCell.最終行);
            var curRow = 0;
            var pageCount = 1;
            // This counting pass must use the same room filter, the same five categories and the
            // same break test as the writing pass below; otherwise the [n/m] total would not match
            // the pages produced.
            foreach (var rml in BM.DocData.RoomLoads)
            {
                if (outputRooms == null || outputRooms.Contains(rml.RoomID))
                {
                    foreach (var rlc in rml.LoadCategory)
                    {
                        switch (rlc.LoadTotalCategory)
                        {
                            case LoadTotalType.合計:
                            case LoadTotalType.内部_外気:
                            case LoadTotalType.外皮_内部:
                            case LoadTotalType.内部:
                            case LoadTotalType.外気:
                                // The break is tested before the row is counted, so a page is
                                // counted only when another row follows, and pageCount never
                                // includes an empty page.
                                if (minRow + curRow > maxRow)
                                {
                                    curRow = 0;
                                    pageCount++;
                                }
                                curRow++;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            indoorConditionInfos = new List<int>();

            // Reset so the writing pass starts at the first row of the first page.
            curRow = 0;

            var title = _sheetName;
            // A single page keeps the plain sheet name. Otherwise sheet.PageCount is shown as the
            // current page against the total from the counting pass.
            if (pageCount > 1)
            {
                title += " [" + sheet.PageCount.ToString() + "/" + pageCount.ToString() + "]";
            }
            sheet.SetValue((int)xlCell.タイトル, title);

            foreach (var roomLoad in BM.DocData.RoomLoads)
            {
                if (outputRooms == null || outputRooms.Contains(roomLoad.RoomID))
                {
                    // The room is read once per room load, and its fields fill every row of that
                    // room. A room with three printed categories therefore repeats its floor,
                    // number, name and sizes on three rows.
                    var room = BM.DocData.ReadRoom(roomLoad.RoomID);

                    foreach (var cateLoad in roomLoad.LoadCategory)
                    {
                        // Categories other than these five produce no row and do not advance
                        // curRow.
                        switch (cateLoad.LoadTotalCategory)
                        {
                            case LoadTotalType.合計:
                            case LoadTotalType.内部_外気:
                            case LoadTotalType.外皮_内部:
                            case LoadTotalType.内部:
                            case LoadTotalType.外気:
                                //改ページの判定
                                if (minRow + curRow > maxRow)
                                {
                                    curRow = 0;
                                    // After AddPage the title cell is set again so that each page
                                    // carries its own page number.
                                    AddPage(sheet);

                                    title = _sheetName;
                                    if (pageCount > 1)
                                    {
                                        title += " [" + sheet.PageCount.ToString() + "/" + pageCount.ToString() + "]";
                                    }
                                    sheet.SetValue((int)xlCell.タイトル, title);
                                }

                                //階
                                sheet.SetValue((int)xlCell.階, curRow, 0, room.FloorName);
                                //室番号
                                sheet.SetValue((int)xlCell.室番号, curRow, 0, room.Number);
                                //室名
                                sheet.SetValue((int)xlCell.室名, curRow, 0, room.Name);
                                //設計用屋内条件_番号
                                var ici = BM.DocData.IndoorConditions.FindIndex(x => x.ID == room.IndoorConditionRoomID);
                                // FindIndex gives a zero-based position, so the printed number is
                                // one-based: the third indoor condition prints as 3. A room whose
                                // ID matches no indoor condition prints "-".
                                if (ici > -1)
                                    sheet.SetValue((int)xlCell.設計用屋内条件_番号, curRow, 0, ici + 1m);
                                else
                                    sheet.SetValue((int)xlCell.設計用屋内条件_番号, curRow, 0, "-");

                                // ID 0 is excluded and duplicates are skipped, so each indoor
                                // condition used is recorded once.
                                if (room.IndoorConditionRoomID != 0 && !indoorConditionInfos.Contains(room.IndoorConditionRoomID))
                                {
                                    indoorConditionInfos.Add(room.IndoorConditionRoomID);
                                }

                                //床面積（式）：合計
                                sheet.SetValue((int)xlCell.床面積式, curRow, 0, room.AreaExpression);
                                //面積：m２
                                sheet.SetValue((int)xlCell.面積, curRow, 0, room.Area);
                                //天井高
                                sheet.SetValue((int)xlCell.天井高, curRow, 0, room.CeilingHeight);
                                //容積：Vroom
                                sheet.SetValue((int)xlCell.容積, curRow, 0, room.Volume);
                                //階高
                                sheet.SetValue((int)xlCell.階高, curRow, 0, room.FloorHeight);

                                // Rows of the 外気 category leave the people, lighting and equipment
                                // cells unwritten.
                                if (cateLoad.LoadTotalCategory != LoadTotalType.外気)
                                {
                                    // People figures are written only when the category has a
                                    // HumanLoad.
                                    var loadValue = cateLoad.LoadValue.HumanLoad;
                                    if (loadValue != null)
                                    {
                                        //人員：密度
                                        sheet.SetValue((int)xlCell.人員_密度, curRow, 0, room.HumanLoadPeopleDensity);
                                        //人員：人員
                                        sheet.SetValue((int)xlCell.人員, curRow, 0, room.HumanLoadPeopleCount);
                                        //人員：発熱量LH計
                                        sheet.SetValue((int)xlCell.人員_発熱量_LH, curRow, 0, room.HumanLoad(HeatType.潜熱));
                                        //人員：発熱量SH計
                                        sheet.SetValue((int)xlCell.人員_発熱量_SH, curRow, 0, room.HumanLoad(HeatType.顕熱));
                                        //人員：負荷計LH
                                        var lh_load = loadValue.Value(HeatType.潜熱, loadValue.SummerTHMaxTime()).GetValueOrDefault(0.0m);
                                        // Each load is taken at the time returned by
                                        // SummerTHMaxTime. A missing value becomes 0, and a zero
                                        // load leaves its cell unwritten.
                                        if (lh_load != 0.0m)
                                        {
                                            sheet.SetValue((int)xlCell.人員_負荷_LH, curRow, 0, lh_load);
                                        }
                                        //人員：負荷計SH
                                        var sh_load = loadValue.Value(HeatType.顕熱, loadValue.SummerTHMaxTime()).GetValueOrDefault(0.0m);
                                        if (sh_load != 0.0m)
                                        {
                                            sheet.SetValue((int)xlCell.人員_負荷_SH, curRow, 0, sh_load);
                                        }
                                    }
                                }

                                //取得しているLoadTotalInfoから外気量に関する情報を出力する。
                                var info = Constant.LoadTotals[cateLoad.LoadTotalCategory];
                                // Outdoor air amounts are written only for categories whose
                                // LoadTotals entry has no Direction.
                                if (info.Direction == null)//除去or注入
                                {
                                    //外気量：単位
                                    sheet.SetValue((int)xlCell.外気量_単位, curRow, 0, room.OutdoorAirPerPpeople);
                                    //外気量：外気
                                    sheet.SetValue((int)xlCell.外気量_外気, curRow, 0, room.OutdoorAirPerRoom);
                                }

                                if (cateLoad.LoadTotalCategory != LoadTotalType.外気)
                                {
                                    var loadValue = cateLoad.LoadValue.LightingLoad;
                                    // Unlike the people and equipment loads, the lighting load
                                    // below is written even when it is 0.
                                    if (loadValue != null)
                                    {
                                        // For RoomLightShohi, lighting is given per fixture. The
                                        // unit count is written only when a per-unit consumption
                                        // exists or the count is non-zero.
                                        if (room.LightingLoadRoomID == Constant.RoomLightShohi)//室名「照明」
                                        {
                                            //照明：台消費電力 
                                            sheet.SetValue((int)xlCell.照明_台消費電力, curRow, 0, room.LightingLoadPowerConsumptionPerUnit);
                                            //照明：台数
                                            if (room.LightingLoadPowerConsumptionPerUnit.HasValue || room.LightingLoadUnitCount.GetValueOrDefault(0) != 0)
                                            {
                                                sheet.SetValue((int)xlCell.照明_台数, curRow, 0, room.LightingLoadUnitCount);
                                            }
                                        }
                                        // Form, illumination, consumption and correction are
                                        // written only when the lighting ID names an entry in
                                        // LightingPowerConsumptions, and the form also needs a
                                        // LightingLoadType.
                                        if (BM.DocData.LightingPowerConsumptions.Exists(x => x.ID == room.LightingLoadRoomID))
                                        {
                                            //照明：形式
                                            if (room.LightingLoadType != null)
                                            {
                                                sheet.SetValue((int)xlCell.照明_形式, curRow, 0, Constant.LightFormTypeName(room.LightingLoadType.Value));
                                            }

                                            //照明：照度
                                            sheet.SetValue((int)xlCell.照明_照度, curRow, 0, room.LightingLoadCorrectedIllumination);

                                            //照明：消費電力
                                            sheet.SetValue((int)xlCell.照明_照度による電力消費量, curRow, 0, room.LightingLoadPowerConsumption);

                                            //照明：補正値
                                            sheet.SetValue((int)xlCell.照明_補正値, curRow, 0, room.LightingLoadcorrectionCoef);
                                        }

                                        //照明：消費電力
                                        if (room.LightingLoadRoomID != Constant.RoomLightShohi)//室名「照明」以外
                                        {
                                            // Every lighting ID other than RoomLightShohi prints
                                            // consumption per square metre instead of per fixture.
                                            sheet.SetValue((int)xlCell.照明_消費電力_WL, curRow, 0, room.LightingLoadPowerConsumptionPerSquareMeter);
                                        }

                                        //照明：照明負荷
                                        sheet.SetValue((int)xlCell.照明_照明負荷, curRow, 0, loadValue.Value(HeatType.顕熱, loadValue.SummerTHMaxTime()).GetValueOrDefault(0.0m));
                                    }
                                }

                                if (cateLoad.LoadTotalCategory != LoadTotalType.外気)
                                {
                                    var loadValue = cateLoad.LoadValue.OtherLoad;
                                    if (loadValue != null)
                                    {
                                        //機器：事務機器
                                        //機器：大形
                                        if (room.OtherLoadOAPowerConsumption.GetValueOrDefault(0.0m) != 0.0m)
                                        {
                                            //機器：事務機器：消費電力 
                                            sheet.SetValue((int)xlCell.機器_事務機器_消費電力, curRow, 0, room.OtherLoadOAPowerConsumption);

                                            //機器：事務機器：負荷率
                                            sheet.SetValue((int)xlCell.機器_事務機器_負荷率, curRow, 0, room.OtherLoadOALoadRate);

                                            //機器：事務機器：負荷計SH
                                            sheet.SetValue((int)xlCell.機器_事務機器_負荷, curRow, 0, loadValue.OfficeMachineSH(SeasonType.夏期).GetValueOrDefault(0.0m));
                                        }
                                        // Office machines above and large equipment here are each
                                        // written only when their power consumption is non-zero.
                                        // Their sensible loads use the summer season and default
                                        // to 0.
                                        if (room.OtherLoadLargePowerConsumption.GetValueOrDefault(0.0m) != 0.0m)
                                        {
                                            //機器：大型：消費電力 
                                            sheet.SetValue((int)xlCell.機器_大形_消費電力, curRow, 0, room.OtherLoadLargePowerConsumption);

                                            //機器：大型：負荷率
                                            sheet.SetValue((int)xlCell.機器_大形_負荷率, curRow, 0, room.OtherLoadLargeLoadRate);

                                            //機器：大型：負荷計SH
                                            sheet.SetValue((int)xlCell.機器_大形_負荷, curRow, 0, loadValue.LargeEquipmentSH(SeasonType.夏期).GetValueOrDefault(0.0m));
                                        }

                                        //その他：LH計
                                        var lo_lh_load = loadValue.OtherLoadValue.Value(HeatType.潜熱, loadValue.OtherLoadValue.SummerTHMaxTime()).GetValueOrDefault(0.0m);
                                        // The other latent load, the other sensible load and the
                                        // equipment total each come from their own load value at
                                        // its SummerTHMaxTime, and each is left blank when zero.
                                        if (lo_lh_load != 0.0m)
                                        {
                                            sheet.SetValue((int)xlCell.その他_LH, curRow, 0, lo_lh_load);
                                        }
                                        //その他：SH計
                                        var lo_sh_load = loadValue.OtherLoadValue.Value(HeatType.顕熱, loadValue.OtherLoadValue.SummerTHMaxTime()).GetValueOrDefault(0.0m);
                                        if (lo_sh_load != 0.0m)
                                        {
                                            sheet.SetValue((int)xlCell.その他_SH, curRow, 0, lo_sh_load);
                                        }

                                        //機器：負荷計
                                        var ot_total_load = loadValue.LoadValue.Value(HeatType.顕熱, loadValue.LoadValue.SummerTHMaxTime()).GetValueOrDefault(0.0m);
                                        if (ot_total_load != 0.0m)
                                        {
                                            sheet.SetValue((int)xlCell.機器_負荷_計, curRow, 0, ot_total_load);
                                        }
                                    }
                                }

                                // Only the five printed categories advance to the next row, which
                                // matches the counting pass.
                                curRow++;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            logger.LogInformation(LogUtility.GetEndLog());
            return true;
        }
    }
}

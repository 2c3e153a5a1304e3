/*
 * Fills an Excel heat-load calculation report with the room load results in BM.DocData, putting up
 * to ten rooms on each sheet copied from a template. UpdateSheet walks the selected rooms and
 * their load categories. It copies the source sheet when a new group of rooms starts and otherwise
 * appends a page with AddPage, then passes each category to updateSheetSub. updateSheetSub splits
 * the structure and glass rows into page-sized blocks and writes room conditions, wall rows and
 * glass rows on every block. The indoor, infiltration, correction, outdoor-air and total sections
 * are written only on the last block. Cells are addressed by xlCell IDs through SetValue, with a
 * row offset for repeating table rows, and the template sheet is removed from its collection at
 * the end.
 */
using AlriDex.Common;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// Report sheet whose template is chosen in the constructor and whose content UpdateSheet
    /// writes. The outdoor-air switch and room selection given at construction apply to every sheet
    /// it produces.
    /// </summary>
    public class ReportSheetLoadCalcList : ReportSheet
    {
        /// <summary>
        /// 負荷入力計算するかどうか
        /// </summary>
        private bool loadFactorInputFlag;
        /// <summary>
        /// Logger named after this class; the shown code uses it only to log the start and end of
        /// UpdateSheet.
        /// </summary>
        private readonly ILogger logger = AlriDex.Common.Logging.CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        #region Constants

        /// <summary>
        /// １ページに出力する室数
        /// </summary>
        private readonly int maxRoomParSheet = 10;

        /// <summary>
        /// １ブックに出力する室数
        /// </summary>
        private readonly int maxRoomParBook = 50;

        /// <summary>
        /// 構造体テーブルの１ページ当たりの行数
        /// </summary>
        private readonly int structureRowBlockCount = 14;

        /// <summary>
        /// ガラス面テーブルの１ページ当たりの行数
        /// </summary>
        private readonly int glassSurfaceRowBlockCount = 11;

        #endregion Constants

        #region EnumDef

        /// <summary>
        /// Cell IDs passed as the first argument of SetValue. The numeric values, not the
        /// declaration order, decide which cell is written. Structure and glass rows add a row
        /// offset to these IDs, and the peak marker adds a time offset to the 9 o'clock member.
        /// </summary>
        private enum xlCell
        {
            //室内条件
            階 = 1,
            /// <summary>
            /// Room-condition IDs 1–16 are written once per page by updateSheetSubRoomInfo, without
            /// a row offset.
            /// </summary>
            室番号 = 2,
            室名 = 3,
            系統 = 4,
            ゾーン名 = 5,
            室面積_計 = 6,
            階高 = 7,
            天井高 = 8,
            室容積 = 9,
            温湿度条件_夏_DB = 10,
            温湿度条件_夏_RH = 11,
            温湿度条件_冬_DB = 12,
            温湿度条件_冬_RH = 13,
            室数 = 14,
            冬期条件_天井高による補正値 = 15,
            冬期条件_24時間空調 = 16,
            //構造体
            構造体_方位 = 101,
            構造体_種類 = 102,
            構造体_寸法 = 103,
            構造体_面積 = 104,
            構造体_夏_K = 105,
            構造体_夏_KA = 106,
            構造体_夏_温度差_9 = 107,
            構造体_夏_温度差_12 = 108,
            構造体_夏_温度差_14 = 109,
            構造体_夏_温度差_16 = 110,
            構造体_夏_間欠運転係数 = 111,
            構造体_夏_負荷_9 = 112,
            構造体_夏_負荷_12 = 113,
            構造体_夏_負荷_14 = 114,
            構造体_夏_負荷_16 = 115,
            構造体_冬_K = 116,
            構造体_冬_KA = 117,
            構造体_冬_温度差 = 118,
            構造体_冬_方位係数 = 119,
            構造体_冬_負荷 = 120,
            構造体_小計_夏_9 = 121,
            構造体_小計_夏_12 = 122,
            構造体_小計_夏_14 = 123,
            構造体_小計_夏_16 = 124,
            構造体_小計_冬 = 125,
            //ガラス面
            ガラス面_方位 = 151,
            ガラス面_種類 = 152,
            ガラス面_寸法 = 153,
            ガラス面_面積 = 154,
            /// <summary>
            /// Per-area glass load for each summer time, filled from QG2n; the 負荷 members below
            /// hold the resulting load.
            /// </summary>
            ガラス面_単位_9 = 155,
            ガラス面_単位_12 = 156,
            ガラス面_単位_14 = 157,
            ガラス面_単位_16 = 158,
            ガラス面_負荷_9 = 159,
            ガラス面_負荷_12 = 160,
            ガラス面_負荷_14 = 161,
            ガラス面_負荷_16 = 162,
            ガラス面_小計_9 = 163,
            ガラス面_小計_12 = 164,
            ガラス面_小計_14 = 165,
            ガラス面_小計_16 = 166,
            //室内
            照明_夏_SH = 171,
            照明_負荷_9 = 172,
            照明_負荷_12 = 173,
            照明_負荷_14 = 174,
            照明_負荷_16 = 175,
            照明_冬_負荷率 = 176,
            照明_冬_SH = 177,
            人体_夏_LH = 181,
            人体_夏_SH = 182,
            人体_LH = 183,
            人体_SH_9 = 184,
            人体_SH_12 = 185,
            人体_SH_14 = 186,
            人体_SH_16 = 187,
            人体_冬_負荷率 = 188,
            人体_冬_LH = 189,
            人体_冬_SH = 190,
            事務機器_計算式 = 201,
            事務機器_SH_9 = 202,
            事務機器_SH_12 = 203,
            事務機器_SH_14 = 204,
            事務機器_SH_16 = 205,
            複写機_計算式 = 206,
            複写機_SH_9 = 207,
            複写機_SH_12 = 208,
            複写機_SH_14 = 209,
            複写機_SH_16 = 210,
            その他_計算式 = 211,
            その他_LH = 212,
            その他_SH_9 = 213,
            その他_SH_12 = 214,
            その他_SH_14 = 215,
            その他_SH_16 = 216,
            機器_冬_負荷率 = 217,
            その他_冬_負荷率 = 218,
            その他_冬_LH = 219,
            事務機器_冬_SH = 220,
            複写機_冬_SH = 221,
            その他_冬_SH = 222,
            内部小計_夏_LH = 231,
            内部小計_夏_SH_9 = 232,
            内部小計_夏_SH_12 = 233,
            内部小計_夏_SH_14 = 234,
            内部小計_夏_SH_16 = 235,
            内部小計_冬_LH = 236,
            内部小計_冬_SH = 237,
            /// <summary>
            /// The latent 12, 14 and 16 o'clock IDs are 248–250, after the winter IDs 246–247, so
            /// the numbers in this group do not follow declaration order.
            /// </summary>
            すきま_窓_夏_LH_9 = 241,
            すきま_窓_夏_LH_12 = 248,
            すきま_窓_夏_LH_14 = 249,
            すきま_窓_夏_LH_16 = 250,
            すきま_窓_夏_SH_9 = 242,
            すきま_窓_夏_SH_12 = 243,
            すきま_窓_夏_SH_14 = 244,
            すきま_窓_夏_SH_16 = 245,
            すきま_窓_冬_LH = 246,
            すきま_窓_冬_SH = 247,
            /// <summary>
            /// Same layout as the sash group, shifted to 351–360; these cells receive the copy
            /// built in updateSheetSubDraftValue.
            /// </summary>
            すきま_夏_LH_9 = 351,
            すきま_夏_LH_12 = 358,
            すきま_夏_LH_14 = 359,
            すきま_夏_LH_16 = 360,
            すきま_夏_SH_9 = 352,
            すきま_夏_SH_12 = 353,
            すきま_夏_SH_14 = 354,
            すきま_夏_SH_16 = 355,
            すきま_冬_LH = 356,
            すきま_冬_SH = 357,
            補正係数_余裕_夏_9 = 261,
            補正係数_余裕_夏_12 = 262,
            補正係数_余裕_夏_14 = 263,
            補正係数_余裕_夏_16 = 264,
            補正係数_余裕_冬 = 265,
            補正係数_送風_夏_9 = 266,
            補正係数_送風_夏_12 = 267,
            補正係数_送風_夏_14 = 268,
            補正係数_送風_夏_16 = 269,
            補正係数_間欠_冬 = 270,
            補正係数_結果_夏_9 = 271,
            補正係数_結果_夏_12 = 272,
            補正係数_結果_夏_14 = 273,
            補正係数_結果_夏_16 = 274,
            補正係数_結果_冬 = 275,
            /// <summary>
            /// Latent 12–16 o'clock IDs are 288–290, placed after the winter IDs, as in the
            /// infiltration groups.
            /// </summary>
            補正前_夏_LH_9 = 281,
            補正前_夏_LH_12 = 288,
            補正前_夏_LH_14 = 289,
            補正前_夏_LH_16 = 290,
            補正前_夏_SH_9 = 282,
            補正前_夏_SH_12 = 283,
            補正前_夏_SH_14 = 284,
            補正前_夏_SH_16 = 285,
            補正前_冬_LH = 286,
            補正前_冬_SH = 287,
            補正後_夏_SH_9 = 292,
            補正後_夏_SH_12 = 293,
            補正後_夏_SH_14 = 294,
            補正後_夏_SH_16 = 295,
            補正後_冬_LH = 296,
            補正後_冬_SH = 297,
            室内全熱_夏_9 = 301,
            室内全熱_夏_12 = 302,
            室内全熱_夏_14 = 303,
            室内全熱_夏_16 = 304,
            室内全熱_冬 = 305,
            単位負荷_夏_9 = 311,
            単位負荷_夏_12 = 312,
            単位負荷_夏_14 = 313,
            単位負荷_夏_16 = 314,
            単位負荷_冬 = 315,
            //外気負荷
            顕熱交換効率 = 320,
            外気_設計外気量 = 321,
            外気_全熱交効率_夏 = 322,
            外気_全熱交効率_冬 = 323,
            外気_夏_SH_9 = 324,
            外気_夏_SH_12 = 325,
            外気_夏_SH_14 = 326,
            外気_夏_SH_16 = 327,
            外気_冬_SH = 328,
            加湿量 = 329,
            外気_全熱交効率_通過率 = 330,
            //負荷合計
            合計_夏_9 = 331,
            合計_夏_12 = 332,
            合計_夏_14 = 333,
            合計_夏_16 = 334,
            合計_冬 = 335,
            /// <summary>
            /// Consecutive 336–339 for the same offset arithmetic as the totals above.
            /// </summary>
            単位負荷合計_夏_9 = 336,
            単位負荷合計_夏_12 = 337,
            単位負荷合計_夏_14 = 338,
            単位負荷合計_夏_16 = 339,
            単位負荷合計_冬 = 340,
            /// <summary>
            /// Consecutive 341–344; "★Max" is written to 最大印_夏_SH_9 plus the peak-time offset, so
            /// exactly one of these four cells is filled.
            /// </summary>
            最大印_夏_SH_9 = 341,
            最大印_夏_SH_12 = 342,
            最大印_夏_SH_14 = 343,
            最大印_夏_SH_16 = 344,
            説明1 = 345,
            説明2 = 346,
        }; 
        #endregion EnumDef

        #region Privates
        /// <summary>
        /// When false, UpdateSheet skips outdoor-air categories and zone labels use
        /// NameNoOutdoorAir. Outdoor-air load cells also stay empty, and totals use the corrected
        /// indoor load instead of LoadTotal. The constructor argument always overwrites the initial
        /// true.
        /// </summary>
        private bool isPrintOutdoorAirLoad = true;
        /// <summary>
        /// Room IDs to print; null means every room in BM.DocData.RoomLoads. When it is set, its
        /// Count (not the number of matching rooms) sets the last number used in sheet names.
        /// </summary>
        private List<int> outputRooms;
        /// <summary>
        /// Static, so every instance shares it. UpdateSheet adds one per call, and the count times
        /// maxRoomParBook offsets sheet-name numbering when a room list is given; after two calls
        /// the first requested room is numbered 101.
        /// </summary>
        public static int OutputBookCount;
        #endregion Privates

        #region Constructor
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="pageNumber">ページ番号</param>
        /// <param name="outputRooms"></param>
        public ReportSheetLoadCalcList(Belnedex.ExBook.AS.PageNumber pageNumber, bool isPrintOutdoorAirLoad, List<int> outputRooms = null)
            : base(pageNumber)
        {
            //負荷入力計算するかどうか
            this.loadFactorInputFlag = false;
            // One room with winter internal-load calculation switches the whole report to the
            // template with winter load-rate columns, including rooms without that setting.
            if (BM.PageData.RoomRegist.Room.RoomItemSource.Exists(x => x.WinterInnerIsCalc))
            {
                this.loadFactorInputFlag = true;
            }
            if (this.loadFactorInputFlag)
            {
                // Template holding the extra winter load-rate cells that updateSheetSubIndoorValue
                // fills when a room has WinterInnerIsCalc.
                this._sheetName = Common.Constant.ExcelSheetName(ExcelSheet.熱負荷計算書_暖房負荷率有り);
            }
            else
            {
                // Template without the winter load-rate columns, used when no registered room
                // calculates winter internal loads.
                this._sheetName = Common.Constant.ExcelSheetName(ExcelSheet.熱負荷計算書);
            }
            // Kept for UpdateSheet, which filters BM.DocData.RoomLoads by these IDs.
            this.outputRooms = outputRooms;
            this.isPrintOutdoorAirLoad = isPrintOutdoorAirLoad;
        }
        #endregion Constructor
        /// <summary>
        /// Creates every report sheet as a copy of sourceSheet and finally removes sourceSheet from
        /// its collection, so the template no longer exists afterwards. Returns true on every path
        /// shown.
        /// </summary>
        public override bool UpdateSheet(ExSheet sourceSheet)
        {
            this.logger.LogInformation(LogUtility.GetStartLog());
            // Number of rooms already placed on the current sheet; reset to 0 whenever a new sheet
            // is copied.
            var roomCount = 0;
            // Despite its name, this is the index of the current room among targetRooms,
            // incremented once per room and not per page.
            var page = 0;
            var isCanceled = false;
            ExSheet sheet = sourceSheet;
            // Full list of room loads; its Count caps sheet-name ranges when no room list is
            // given.
            List<RoomLoad> rooms = BM.DocData.RoomLoads;
            //出力対象の室リストを取得
            var rangeStartIndex = 0;
            var rangeEndIndex = 0;
            // A null outputRooms keeps every room; otherwise only rooms whose RoomID is in the
            // list, in RoomLoads order.
            var targetRooms = rooms.FindAll(x => outputRooms == null || outputRooms.Contains(x.RoomID));
            // When no room matches, both indexes stay 0, the loop below does nothing and no sheet
            // is copied.
            if (targetRooms.Count > 0)
            {
                // Example: with OutputBookCount 1 and 12 requested rooms, numbering starts at 51
                // and rangeEndIndex becomes 62.
                rangeStartIndex = ReportSheetLoadCalcList.OutputBookCount * this.maxRoomParBook + 1;
                if (outputRooms != null)
                {
                    rangeEndIndex = rangeStartIndex + outputRooms.Count - 1;
                }
                else
                {
                    rangeEndIndex = rangeStartIndex + targetRooms.Count - 1;
                }
            }
            // Each room contributes one or more pages per printed load category, all on the sheet
            // current at that time.
            foreach (RoomLoad roomLoad in targetRooms)
            {
                var categoryCount = 0;
                var room = BM.DocData.ReadRoom(roomLoad.RoomID);
                // Each category gets its own set of pages filled by updateSheetSub.
                foreach (var roomLoadbyCat in roomLoad.LoadCategory)
                {
                    // Outdoor-air categories are dropped entirely when the outdoor-air load is not
                    // printed, and they do not count toward categoryCount.
                    if (!isPrintOutdoorAirLoad && roomLoadbyCat.LoadTotalCategory == LoadTotalType.外気)
                    {
                        continue;
                    }

                    // && binds tighter than ||, so a new sheet starts at the first category of the
                    // first room or when ten rooms already sit on the current sheet. Because
                    // roomCount is then reset, later categories of the same room only add pages.
                    if (page == 0 && categoryCount == 0 || roomCount > maxRoomParSheet - 1)
                    {
                        //新たにシートをコピーする
                        if (roomCount != 0)
                        {
                            // Starts the count for the new sheet; roomCount is incremented for
                            // this room after all its categories are written.
                            roomCount = 0;
                        }
                        var end = 0;
                        //室指定の時は10個区切り
                        if (outputRooms != null)
                        {
                            // With a room list, the name window moves ten numbers forward on every
                            // new sheet after the first, since new sheets start only every ten
                            // rooms.
                            if (page > 0)
                            {
                                rangeStartIndex = rangeStartIndex + this.maxRoomParSheet;
                            }
                            // Example continued: the first sheet is named 51-60, the second 61-62
                            // because end is capped at rangeEndIndex.
                            end = rangeStartIndex + this.maxRoomParSheet - 1;
                            if (end > rangeEndIndex)
                            {
                                end = rangeEndIndex;
                            }
                        }
                        else
                        {
                            // Without a room list, numbering comes from the room index and ignores
                            // OutputBookCount. For 25 rooms, new sheets start at indexes 0, 10 and
                            // 20, giving 1-10, 11-20 and 21-25.
                            rangeStartIndex = page + 1;
                            end = rangeStartIndex + this.maxRoomParSheet - 1;
                            // The cap uses all room loads, which equals the target count here
                            // because no filter was applied.
                            if (end > rooms.Count)
                            {
                                end = rooms.Count;
                            }
                        }

                        var name = "";
                        // A sheet holding a single room is named with one number, e.g. "熱負荷計算書 21"
                        // instead of "21-21".
                        if (rangeStartIndex == end)
                        {
                            name = "熱負荷計算書 " + rangeStartIndex.ToString();
                        }
                        else
                        {
                            name = "熱負荷計算書 " + rangeStartIndex.ToString() + "-" + end.ToString();
                        }
                        // Generated names are recorded in creation order alongside the copies.
                        this.sheetNames.Add(name);
                        // Each copy is taken from the untouched template, so every sheet starts
                        // empty; later pages of the same group are appended to this copy.
                        sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, name, sourceSheet);
                    }
                    else
                    {
                        //ページを追加する
                        this.AddPage(sheet);
                    }

                    // May append further pages to the sheet when the category's structure or glass
                    // rows exceed one block.
                    this.updateSheetSub(sheet, room, roomLoad, roomLoadbyCat);
                    categoryCount++;
                }
                if (isCanceled) break;
                // Counted once per room, after all its categories, so a room is never split across
                // two sheets.
                roomCount++;
                page++;
            }
            // Incremented even when no room matched, so a later call with a room list still
            // numbers from the next block of fifty.
            ReportSheetLoadCalcList.OutputBookCount++;
            // roomCount here is the number of rooms on the last sheet, so a collection runs when
            // that count is a multiple of five, including zero.
            if (roomCount % 5 == 0)
            {
                GC.Collect();
            }

            // The template is removed only after all copies are made, because every new sheet is
            // copied from it.
            sourceSheet.OwnerCollection.Remove(sourceSheet);
            this.logger.LogInformation(LogUtility.GetEndLog());
            return true;
        }
        /// <summary>
        /// 各行に出力するシート
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="load"></param>
        /// <param name="category"></param>
        private void updateSheetSub(ExSheet sheet, Room room, RoomLoad load, RoomLoadByCategory category)
        {
            // Integer ceiling of structure rows over 14: 30 rows give 1 + 29 / 14 = 3 blocks. Zero
            // rows give 1 + (-1) / 14 = 1, because C# division truncates toward zero.
            var structureBlockCount = 1 + (category.LoadValue.StructureLoad.Count - 1) / structureRowBlockCount;
            // Glass blocks are counted from StructureLoad entries of type 窓ガラス, in blocks of 11:
            // 12 such entries give 1 + 11 / 11 = 2.
            var glassSurfaceBlockCount = 1 + (category.LoadValue.StructureLoad.Where(x => x.StructureTypeID == ComponentTypes.窓ガラス).Count() - 1) / glassSurfaceRowBlockCount;
            // Both tables share the same pages, so the larger block count decides how many pages
            // this category takes.
            if (glassSurfaceBlockCount > structureBlockCount)
            {
                structureBlockCount = glassSurfaceBlockCount;
            }
            for (int i = 1; i <= structureBlockCount; i++)
            {
                // The first block uses the page UpdateSheet just copied or added; every further
                // block needs its own page.
                if (i > 1)
                {
                    this.AddPage(sheet);
                }
                // Room conditions are repeated on every page, with a "[i/n]" suffix on the room
                // name when there is more than one block.
                updateSheetSubRoomInfo(sheet, room, category, structureBlockCount, i);
                updateSheetSubWallValue(sheet, room, category, structureBlockCount, i);
                updateSheetSubGlassValue(sheet, room, category, structureBlockCount, i);

                // The sections below appear once per category, on the final page after the last
                // structure and glass rows.
                if (i == structureBlockCount) //このブロックが最後の場合
                {
                    updateSheetSubIndoorValue(sheet, room, category);
                    updateSheetSubDraftValue(sheet, room, category);
                    updateSheetSubTotalAndFreshAir(sheet, room, category);
                }
            }
        }

        /// <summary>
        /// 室内条件
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="category"></param>
        private void updateSheetSubRoomInfo(ExSheet sheet, Room room, RoomLoadByCategory category, int pageCount, int page)
        {
            //階
            sheet.SetValue((int)xlCell.階, room.FloorName);
            //室番号
            sheet.SetValue((int)xlCell.室番号, room.Number);
            //室名
            var pageText = room.Name;
            // Only multi-page categories get the suffix; e.g. page 2 of 3 shows the room name
            // followed by " [2/3]".
            if (pageCount > 1)
            {
                pageText = pageText + " [" + page.ToString() + "/" + pageCount.ToString() + "]";
            }
            sheet.SetValue((int)xlCell.室名, pageText);

            //系統
            sheet.SetValue((int)xlCell.系統, BM.DocData.ReadZone(room.ZoneID).Name);
            //ゾーン名
            if (!isPrintOutdoorAirLoad)
            {
                // The label without the outdoor-air wording is used when the report omits
                // outdoor-air loads.
                sheet.SetValue((int)xlCell.ゾーン名, Common.Constant.LoadTotals[category.LoadTotalCategory].NameNoOutdoorAir);
            }
            else
            {
                sheet.SetValue((int)xlCell.ゾーン名, Common.Constant.LoadTotals[category.LoadTotalCategory].Name);
            }

            //室面積
            sheet.SetValue((int)xlCell.室面積_計, room.Area);
            //階高
            sheet.SetValue((int)xlCell.階高, room.FloorHeight);
            //天井高
            sheet.SetValue((int)xlCell.天井高, room.CeilingHeight);
            //室容積
            sheet.SetValue((int)xlCell.室容積, room.Volume);
            //室数
            sheet.SetValue((int)xlCell.室数, room.RoomCount);
            //温湿度条件夏 DB
            sheet.SetValue((int)xlCell.温湿度条件_夏_DB, room.IndoorConditionCorrectedDB(SeasonType.夏期));
            //温湿度条件夏 RH
            sheet.SetValue((int)xlCell.温湿度条件_夏_RH, room.IndoorConditionCorrectedRH(SeasonType.夏期));
            //温湿度条件冬 DB
            sheet.SetValue((int)xlCell.温湿度条件_冬_DB, room.IndoorConditionCorrectedDB(SeasonType.冬期));
            //温湿度条件冬 RH
            sheet.SetValue((int)xlCell.温湿度条件_冬_RH, room.IndoorConditionCorrectedRH(SeasonType.冬期));
            //冬期条件 天井高による補正値
            if (room.CeilingTempCorrectionCondition == CeilingTempCorrectionConditionType.補正値直接入力)
            {
                // A directly entered correction is printed as given; "補正しない" prints "-", and any
                // other condition prints the looked-up coefficient.
                sheet.SetValue((int)xlCell.冬期条件_天井高による補正値, room.CeilingTempCorrectionCoefDirectInput);
            }
            else if (room.CeilingTempCorrectionCondition == CeilingTempCorrectionConditionType.補正しない)
            {
                sheet.SetValue((int)xlCell.冬期条件_天井高による補正値, "-");
            }
            else
            {
                sheet.SetValue((int)xlCell.冬期条件_天井高による補正値, room.CeilingTempCorrectionCoefSearch);
            }
            //24時間空調
            if (room.AllTimeAirconIsCalc)
            {
                // Prints "する" for 24-hour air conditioning and "-" otherwise.
                sheet.SetValue((int)xlCell.冬期条件_24時間空調, "する");
            }
            else
            {
                sheet.SetValue((int)xlCell.冬期条件_24時間空調, "-");
            }
        }

        /// <summary>
        /// 壁体
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="category"></param>
        private void updateSheetSubWallValue(ExSheet sheet, Room room, RoomLoadByCategory category, int pageCount, int page)
        {
            // row is the offset within this page's table and restarts at 0 on every page, while i
            // indexes the full structure list.
            var row = 0;
            var count = 0;

            // The block for page n starts at (n - 1) * 14; page 2 of a 30-row list writes indexes
            // 14 to 27.
            for (var i = (page - 1) * this.structureRowBlockCount; i < category.LoadValue.StructureLoad.Count; i++)
            {
                // Stops after 14 rows so the next block is left for the following page.
                if (count > this.structureRowBlockCount - 1)
                {
                    break;
                }

                var load = category.LoadValue.StructureLoad[i];
                // Dimensions and area come from the room's own structure entry, and the name and K
                // values come from the shared structure definition.
                var roomStructure = BM.DocData.ReadRoomStructure(room.ID, load.RoomStructureID);
                var structure = BM.DocData.ReadStructure(load.StructureID);

                //方位
                sheet.SetValue((int)xlCell.構造体_方位, row, 0, Belnedex.Brarerex.AcLoad7.Common.Constant.DirectionTypeName(load.Direction));
                //種類
                sheet.SetValue((int)xlCell.構造体_種類, row, 0, structure.Name);
                //幅and高さ
                if (roomStructure.Width.HasValue || roomStructure.Height.HasValue)
                {
                    // Shown when either side is known, with the missing side as 0; a width of 3.6
                    // and no height print "3.600×0.000".
                    var str = roomStructure.Width.GetValueOrDefault(0).ToString("#,##0.000") + "×"
                        + roomStructure.Height.GetValueOrDefault(0).ToString("#,##0.000");

                    sheet.SetValue((int)xlCell.構造体_寸法, row, 0, str);
                }
                //面積
                sheet.SetValue((int)xlCell.構造体_面積, row, 0, roomStructure.Total.Value);

                var lv = load.LoadValue;
                #region 壁
                // Underground walls and slab-on-ground floors have only winter values; their
                // summer cells are left blank.
                if (load.StructureTypeID != ComponentTypes.地中壁 && load.StructureTypeID != ComponentTypes.土間床)
                {
                    //夏 係数
                    sheet.SetValue((int)xlCell.構造体_夏_K, row, 0, structure.K(SeasonType.夏期).GetValueOrDefault(0));

                    //夏 K*A
                    sheet.SetValue((int)xlCell.構造体_夏_KA, row, 0, load.KA(SeasonType.夏期));

                    //夏 温度差
                    sheet.SetValue((int)xlCell.構造体_夏_温度差_9, row, 0, load.Dt(CalcTimeType.夏期_9).GetValueOrDefault(0));
                    //夏 間欠
                    sheet.SetValue((int)xlCell.構造体_夏_間欠運転係数, row, 0, load.SummerAt09Intermittent);
                    //夏 負荷
                    sheet.SetValue((int)xlCell.構造体_夏_負荷_9, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                    //夏 温度差
                    sheet.SetValue((int)xlCell.構造体_夏_温度差_12, row, 0, load.Dt(CalcTimeType.夏期_12).GetValueOrDefault(0));
                    //夏 負荷
                    sheet.SetValue((int)xlCell.構造体_夏_負荷_12, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
                    //夏 温度差
                    sheet.SetValue((int)xlCell.構造体_夏_温度差_14, row, 0, load.Dt(CalcTimeType.夏期_14).GetValueOrDefault(0));
                    //夏 負荷
                    sheet.SetValue((int)xlCell.構造体_夏_負荷_14, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
                    //夏 温度差
                    sheet.SetValue((int)xlCell.構造体_夏_温度差_16, row, 0, load.Dt(CalcTimeType.夏期_16).GetValueOrDefault(0));
                    //夏 負荷
                    sheet.SetValue((int)xlCell.構造体_夏_負荷_16, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
                }
                //冬 係数
                sheet.SetValue((int)xlCell.構造体_冬_K, row, 0, structure.K(SeasonType.冬期).GetValueOrDefault(0));
                //冬 KA
                sheet.SetValue((int)xlCell.構造体_冬_KA, row, 0, load.KA(SeasonType.冬期));
                //冬 温度差
                sheet.SetValue((int)xlCell.構造体_冬_温度差, row, 0, load.Dt(CalcTimeType.冬期).GetValueOrDefault(0));
                //冬 方位係数
                sheet.SetValue((int)xlCell.構造体_冬_方位係数, row, 0, (load.WinterDirectionCoef));
                //冬 負荷
                sheet.SetValue((int)xlCell.構造体_冬_負荷, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.冬期).GetValueOrDefault(0));
                #endregion 壁
                // count and row advance together, so row always equals the number of rows written
                // on this page.
                count = count + 1;
                row = row + 1;
            }

            // The subtotal cells are a single line, written at row offset 0.
            row = 0;
            // The break above keeps count at 14 or less, so the subtotal is written only on the
            // last page.
            if ((count <= structureRowBlockCount) && (page == pageCount))
            {
                // Structure subtotals carry four summer times and winter, all sensible heat.
                var lv = category.LoadValue.StructureLoadTotal;
                sheet.SetValue((int)xlCell.構造体_小計_夏_9, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_9).ToDecimal());
                sheet.SetValue((int)xlCell.構造体_小計_夏_12, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_12).ToDecimal());
                sheet.SetValue((int)xlCell.構造体_小計_夏_14, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_14).ToDecimal());
                sheet.SetValue((int)xlCell.構造体_小計_夏_16, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_16).ToDecimal());
                sheet.SetValue((int)xlCell.構造体_小計_冬, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.冬期).ToDecimal());
            }
        }

        /// <summary>
        /// ガラス
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="category"></param>
        private void updateSheetSubGlassValue(ExSheet sheet, Room room, RoomLoadByCategory category, int pageCount, int page)
        {
            var row = 0;
            var count = 0;

            // Glass blocks hold 11 rows, so page 2 starts at index 11 of GlassSurfaceLoad.
            for (var i = (page - 1) * this.glassSurfaceRowBlockCount; i < category.LoadValue.GlassSurfaceLoad.Count; i++)
            {
                // Caps the glass table at 11 rows per page, as the wall table caps at 14.
                if (count > this.glassSurfaceRowBlockCount - 1)
                {
                    break;
                }
                var load = category.LoadValue.GlassSurfaceLoad[i];
                var roomStructure = BM.DocData.ReadRoomStructure(room.ID, load.RoomStructureID);
                var structure = BM.DocData.ReadStructure(load.StructureID);
                var lv = load.LoadValue;

                //方位
                sheet.SetValue((int)xlCell.ガラス面_方位, row, 0, Belnedex.Brarerex.AcLoad7.Common.Constant.DirectionTypeName(load.Direction));
                //種類
                sheet.SetValue((int)xlCell.ガラス面_種類, row, 0, structure.Name);
                //幅and高さ
                if (roomStructure.Width.HasValue || roomStructure.Height.HasValue)
                {
                    // Same dimension text as the wall table: shown if either side is present, with
                    // a missing side printed as 0.000.
                    var str = roomStructure.Width.GetValueOrDefault(0).ToString("#,##0.000") + "×"
                        + roomStructure.Height.GetValueOrDefault(0).ToString("#,##0.000");

                    sheet.SetValue((int)xlCell.ガラス面_寸法, row, 0, str);
                }
                //面積
                sheet.SetValue((int)xlCell.ガラス面_面積, row, 0, roomStructure.Total.Value.ToDecimal());
                //ガラス面負荷(単位)
                sheet.SetValue((int)xlCell.ガラス面_単位_9, row, 0, load.QG2n(CalcTimeType.夏期_9).GetValueOrDefault(0));
                // QG2n gives the per-area glass value for each summer time; glass rows have no
                // winter columns.
                sheet.SetValue((int)xlCell.ガラス面_単位_12, row, 0, load.QG2n(CalcTimeType.夏期_12).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.ガラス面_単位_14, row, 0, load.QG2n(CalcTimeType.夏期_14).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.ガラス面_単位_16, row, 0, load.QG2n(CalcTimeType.夏期_16).GetValueOrDefault(0));
                //ガラス面負荷(負荷)
                sheet.SetValue((int)xlCell.ガラス面_負荷_9, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.ガラス面_負荷_12, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.ガラス面_負荷_14, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.ガラス面_負荷_16, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0));

                // row restarts at 0 on every page, so each page's glass table fills from its top
                // line.
                count = count + 1;
                row = row + 1;
            }

            row = 0;
            // As with walls, this holds only on the last page; glass subtotals are summer only.
            if (count <= glassSurfaceRowBlockCount && (page == pageCount))
            {
                var lv = category.LoadValue.GlassSurfaceLoadTotal;
                //小計
                sheet.SetValue((int)xlCell.ガラス面_小計_9, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_9).ToDecimal());
                sheet.SetValue((int)xlCell.ガラス面_小計_12, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_12).ToDecimal());
                sheet.SetValue((int)xlCell.ガラス面_小計_14, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_14).ToDecimal());
                sheet.SetValue((int)xlCell.ガラス面_小計_16, row, 0, lv.Value(HeatType.顕熱, CalcTimeType.夏期_16).ToDecimal());
            }
        }

        /// <summary>
        /// 室内負荷
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="category"></param>
        private void updateSheetSubIndoorValue(ExSheet sheet, Room room, RoomLoadByCategory category)
        {
            //照明
            var lighting = this.getLightingLoad(category);
            // Null for categories other than the four handled in getLightingLoad, leaving these
            // cells as in the template.
            if (lighting != null)
            {
                // The summer SH column repeats the 9 o'clock sensible value, the same number
                // written to 照明_負荷_9.
                sheet.SetValue((int)xlCell.照明_夏_SH, lighting.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.照明_負荷_9, lighting.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.照明_負荷_12, lighting.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.照明_負荷_14, lighting.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.照明_負荷_16, lighting.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
                // Winter load rate and winter value are printed only for rooms that calculate
                // winter internal loads; other rooms leave them blank even on the winter template.
                if (room.WinterInnerIsCalc)
                {
                    sheet.SetValue((int)xlCell.照明_冬_負荷率, room.WinterInnerLoad(InnerLoadType.照明負荷));
                    sheet.SetValue((int)xlCell.照明_冬_SH, lighting.Value(HeatType.顕熱, CalcTimeType.冬期).GetValueOrDefault(0));
                }
            }
            //人体
            var human = this.getHumanLoad(category);
            if (human != null)
            {
                // Latent heat is printed only for 9 o'clock, in both the summer LH cell and 人体_LH.
                sheet.SetValue((int)xlCell.人体_夏_LH, human.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.人体_夏_SH, human.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.人体_LH, human.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.人体_SH_9, human.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.人体_SH_12, human.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.人体_SH_14, human.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.人体_SH_16, human.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
                if (room.WinterInnerIsCalc)
                {
                    sheet.SetValue((int)xlCell.人体_冬_負荷率, room.WinterInnerLoad(InnerLoadType.人体負荷));
                    sheet.SetValue((int)xlCell.人体_冬_LH, human.Value(HeatType.潜熱, CalcTimeType.冬期).GetValueOrDefault(0));
                    sheet.SetValue((int)xlCell.人体_冬_SH, human.Value(HeatType.顕熱, CalcTimeType.冬期).GetValueOrDefault(0));
                }
            }
            //機器
            Model.Entity.OtherLoad otherLoad = this.getOtherLoad(category);
            // Equipment rows follow the same category rule as lighting and people, via
            // getOtherLoad.
            if (otherLoad != null)
            {
                //事務機器
                if (room.OtherLoadOAPowerConsumption.GetValueOrDefault() != 0)
                {
                    // Formula text, e.g. 12, 0.5 and 100 give "12.0W/m² × 0.50 × 100.00m²" under a
                    // culture that groups digits with commas; a zero or missing consumption leaves
                    // the cell empty.
                    string s = room.OtherLoadOAPowerConsumption.GetValueOrDefault().ToString("###,##0.0") + "W/m² × "
                                + room.OtherLoadOALoadRate.GetValueOrDefault().ToString("##0.00") + " × "
                                + room.Area.GetValueOrDefault().ToString("##,###,##0.00") + "m²";
                    sheet.SetValue((int)xlCell.事務機器_計算式, s);
                }
                // OfficeMachineSH depends only on the season, so the four summer time cells
                // receive the same value.
                sheet.SetValue((int)xlCell.事務機器_SH_9, otherLoad.OfficeMachineSH(SeasonType.夏期).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.事務機器_SH_12, otherLoad.OfficeMachineSH(SeasonType.夏期).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.事務機器_SH_14, otherLoad.OfficeMachineSH(SeasonType.夏期).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.事務機器_SH_16, otherLoad.OfficeMachineSH(SeasonType.夏期).GetValueOrDefault(0));
                //複写機
                if (room.OtherLoadLargePowerConsumption.GetValueOrDefault() != 0)
                {
                    // Large-equipment formula, e.g. 1500 and 0.8 give "1,500W × 0.80"; skipped
                    // when consumption is zero or missing.
                    string s = room.OtherLoadLargePowerConsumption.GetValueOrDefault().ToString("###,###,##0") + "W × "
                        + room.OtherLoadLargeLoadRate.GetValueOrDefault().ToString("##0.00");
                    sheet.SetValue((int)xlCell.複写機_計算式, s);
                }
                // As with office machines, one seasonal value fills all four summer columns.
                sheet.SetValue((int)xlCell.複写機_SH_9, otherLoad.LargeEquipmentSH(SeasonType.夏期).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.複写機_SH_12, otherLoad.LargeEquipmentSH(SeasonType.夏期).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.複写機_SH_14, otherLoad.LargeEquipmentSH(SeasonType.夏期).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.複写機_SH_16, otherLoad.LargeEquipmentSH(SeasonType.夏期).GetValueOrDefault(0));
                //その他
                sheet.SetValue((int)xlCell.その他_LH, otherLoad.OtherLoadValue.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                // Other loads do vary by time; their latent heat is shown for 9 o'clock only.
                sheet.SetValue((int)xlCell.その他_SH_9, otherLoad.OtherLoadValue.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.その他_SH_12, otherLoad.OtherLoadValue.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.その他_SH_14, otherLoad.OtherLoadValue.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.その他_SH_16, otherLoad.OtherLoadValue.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
                // Winter rates for equipment and other loads, and their winter heat, are filled
                // under the same room flag as lighting.
                if (room.WinterInnerIsCalc)
                {
                    sheet.SetValue((int)xlCell.機器_冬_負荷率, room.WinterInnerLoad(InnerLoadType.機器負荷));
                    sheet.SetValue((int)xlCell.その他_冬_負荷率, room.WinterInnerLoad(InnerLoadType.その他負荷));
                    sheet.SetValue((int)xlCell.その他_冬_LH, otherLoad.OtherLoadValue.Value(HeatType.潜熱, CalcTimeType.冬期).GetValueOrDefault(0));
                    sheet.SetValue((int)xlCell.事務機器_冬_SH, otherLoad.OfficeMachineSH(SeasonType.冬期).GetValueOrDefault(0));
                    sheet.SetValue((int)xlCell.複写機_冬_SH, otherLoad.LargeEquipmentSH(SeasonType.冬期).GetValueOrDefault(0));
                    sheet.SetValue((int)xlCell.その他_冬_SH, otherLoad.OtherLoadValue.Value(HeatType.顕熱, CalcTimeType.冬期).GetValueOrDefault(0));
                }
            }
            //室内負荷計
            var load = category.LoadValue.InnerLoadTotal;
            // Internal subtotals are written for every category, including those where the item
            // rows above were skipped.
            sheet.SetValue((int)xlCell.内部小計_夏_LH, load.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.内部小計_夏_SH_9, load.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.内部小計_夏_SH_12, load.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.内部小計_夏_SH_14, load.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.内部小計_夏_SH_16, load.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
            if (room.WinterInnerIsCalc)
            {
                sheet.SetValue((int)xlCell.内部小計_冬_LH, load.Value(HeatType.潜熱, CalcTimeType.冬期).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.内部小計_冬_SH, load.Value(HeatType.顕熱, CalcTimeType.冬期).GetValueOrDefault(0));
            }
        }

        /// <summary>
        /// 室用途カテゴリ１に対応する照明負荷
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private LoadValue getLightingLoad(RoomLoadByCategory category)
        {
            // Lighting belongs to the total, internal-plus-outdoor-air, envelope-plus-internal and
            // internal categories; any other category returns null.
            switch (category.LoadTotalCategory)
            {
                case LoadTotalType.合計:
                case LoadTotalType.内部_外気:
                case LoadTotalType.外皮_内部:
                case LoadTotalType.内部:
                    return category.LoadValue.LightingLoad;
            }
            return null;
        }

        /// <summary>
        /// 室用途カテゴリ１に対応する人体負荷
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private LoadValue getHumanLoad(RoomLoadByCategory category)
        {
            // Same four categories as lighting; others return null so no occupant rows are
            // printed.
            switch (category.LoadTotalCategory)
            {
                case LoadTotalType.合計:
                case LoadTotalType.内部_外気:
                case LoadTotalType.外皮_内部:
                case LoadTotalType.内部:
                    return category.LoadValue.HumanLoad;
            }
            return null;
        }

        /// <summary>
        /// 室用途カテゴリ１に対応する機器負荷
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private OtherLoad getOtherLoad(RoomLoadByCategory category)
        {
            // Same four categories; a null result makes updateSheetSubIndoorValue skip every
            // equipment cell.
            switch (category.LoadTotalCategory)
            {
                case LoadTotalType.合計:
                case LoadTotalType.内部_外気:
                case LoadTotalType.外皮_内部:
                case LoadTotalType.内部:
                    return category.LoadValue.OtherLoad;
            }
            return null;
        }

        /// <summary>
        /// 透過負荷（窓）、送風機熱 
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="category"></param>
        private void updateSheetSubDraftValue(ExSheet sheet, Room room, RoomLoadByCategory category)
        {
            // Stays null when no sash entry matches, which leaves both the sash rows and the
            // infiltration total rows blank.
            LoadValue lba = null;
            // Picks the sash infiltration entry for the same load category as the page being
            // written.
            var ldef = category.LoadValue.DraftLoadSash.Find(x => x.LoadTotalCategory == category.LoadTotalCategory);
            if (ldef != null)
            {
                var lva = ldef.LoadValue;
                sheet.SetValue((int)xlCell.すきま_窓_夏_LH_9, lva.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_窓_夏_LH_12, lva.Value(HeatType.潜熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_窓_夏_LH_14, lva.Value(HeatType.潜熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_窓_夏_LH_16, lva.Value(HeatType.潜熱, CalcTimeType.夏期_16).GetValueOrDefault(0));

                sheet.SetValue((int)xlCell.すきま_窓_夏_SH_9, lva.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_窓_夏_SH_12, lva.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_窓_夏_SH_14, lva.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_窓_夏_SH_16, lva.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_窓_冬_LH, lva.Value(HeatType.潜熱, CalcTimeType.冬期).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_窓_冬_SH, lva.Value(HeatType.顕熱, CalcTimeType.冬期).GetValueOrDefault(0));

                // The copy carries the sash values unchanged, so the infiltration total rows show
                // the same numbers as the sash rows.
                lba = new LoadValue();
                lba.SummerLH.At09 = lva.SummerLH.At09;
                lba.SummerLH.At12 = lva.SummerLH.At12;
                lba.SummerLH.At14 = lva.SummerLH.At14;
                lba.SummerLH.At16 = lva.SummerLH.At16;

                lba.SummerSH.At09 = lva.SummerSH.At09;
                lba.SummerSH.At12 = lva.SummerSH.At12;
                lba.SummerSH.At14 = lva.SummerSH.At14;
                lba.SummerSH.At16 = lva.SummerSH.At16;

                lba.WinterLH = lva.WinterLH;
                lba.WinterSH = lva.WinterSH;
            }
            // Non-null only if a sash entry was found above.
            if (lba != null)
            {
                sheet.SetValue((int)xlCell.すきま_夏_LH_9, lba.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_夏_LH_12, lba.Value(HeatType.潜熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_夏_LH_14, lba.Value(HeatType.潜熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_夏_LH_16, lba.Value(HeatType.潜熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_夏_SH_9, lba.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_夏_SH_12, lba.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_夏_SH_14, lba.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_夏_SH_16, lba.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_冬_LH, lba.Value(HeatType.潜熱, CalcTimeType.冬期).GetValueOrDefault(0));
                sheet.SetValue((int)xlCell.すきま_冬_SH, lba.Value(HeatType.顕熱, CalcTimeType.冬期).GetValueOrDefault(0));
            }
        }
        /// <summary>
        /// 外気・小計・補正係数を掛けたもの・室内全熱
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="room"></param>
        /// <param name="category"></param>
        private void updateSheetSubTotalAndFreshAir(ExSheet sheet, Room room, RoomLoadByCategory category)
        {
            // Final correction coefficients per time, printed after the margin, blower and
            // intermittent factors they come from.
            var co = category.LoadValue.Coefficient;
            //補正係数：余裕
            sheet.SetValue((int)xlCell.補正係数_余裕_夏_9, room.SHLoadCorrectionCoefMargin(AirconType.冷房));
            sheet.SetValue((int)xlCell.補正係数_余裕_夏_12, room.SHLoadCorrectionCoefMargin(AirconType.冷房));
            sheet.SetValue((int)xlCell.補正係数_余裕_夏_14, room.SHLoadCorrectionCoefMargin(AirconType.冷房));
            sheet.SetValue((int)xlCell.補正係数_余裕_夏_16, room.SHLoadCorrectionCoefMargin(AirconType.冷房));
            sheet.SetValue((int)xlCell.補正係数_余裕_冬, room.SHLoadCorrectionCoefMargin(AirconType.暖房));

            //補正係数：送風
            sheet.SetValue((int)xlCell.補正係数_送風_夏_9, room.SHLoadCorrectionCoefSummerFun);
            sheet.SetValue((int)xlCell.補正係数_送風_夏_12, room.SHLoadCorrectionCoefSummerFun);
            sheet.SetValue((int)xlCell.補正係数_送風_夏_14, room.SHLoadCorrectionCoefSummerFun);
            sheet.SetValue((int)xlCell.補正係数_送風_夏_16, room.SHLoadCorrectionCoefSummerFun);
            sheet.SetValue((int)xlCell.補正係数_間欠_冬, room.SHLoadCorrectionCoefIntermittent(AirconType.暖房));
            //補正係数：結果
            sheet.SetValue((int)xlCell.補正係数_結果_夏_9, co.Value(HeatType.顕熱, CalcTimeType.夏期_9));
            sheet.SetValue((int)xlCell.補正係数_結果_夏_12, co.Value(HeatType.顕熱, CalcTimeType.夏期_12));
            sheet.SetValue((int)xlCell.補正係数_結果_夏_14, co.Value(HeatType.顕熱, CalcTimeType.夏期_14));
            sheet.SetValue((int)xlCell.補正係数_結果_夏_16, co.Value(HeatType.顕熱, CalcTimeType.夏期_16));
            sheet.SetValue((int)xlCell.補正係数_結果_冬, co.Value(HeatType.顕熱, CalcTimeType.冬期));
            //小計 補正前
            var sub = category.LoadValue.IndoorLoadSubtotal;
            sheet.SetValue((int)xlCell.補正前_夏_LH_9, sub.Value(HeatType.潜熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正前_夏_LH_12, sub.Value(HeatType.潜熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正前_夏_LH_14, sub.Value(HeatType.潜熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正前_夏_LH_16, sub.Value(HeatType.潜熱, CalcTimeType.夏期_16).GetValueOrDefault(0));

            sheet.SetValue((int)xlCell.補正前_夏_SH_9, sub.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正前_夏_SH_12, sub.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正前_夏_SH_14, sub.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正前_夏_SH_16, sub.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正前_冬_LH, sub.Value(HeatType.潜熱, CalcTimeType.冬期).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正前_冬_SH, sub.Value(HeatType.顕熱, CalcTimeType.冬期).GetValueOrDefault(0));
            //室内負荷計 補正後
            var lv = category.LoadValue.IndoorLoadTotal;
            sheet.SetValue((int)xlCell.補正後_夏_SH_9, lv.Value(HeatType.顕熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正後_夏_SH_12, lv.Value(HeatType.顕熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正後_夏_SH_14, lv.Value(HeatType.顕熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正後_夏_SH_16, lv.Value(HeatType.顕熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正後_冬_LH, lv.Value(HeatType.潜熱, CalcTimeType.冬期).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.補正後_冬_SH, lv.Value(HeatType.顕熱, CalcTimeType.冬期).GetValueOrDefault(0));

            //室内全熱
            sheet.SetValue((int)xlCell.室内全熱_夏_9, lv.Value(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.室内全熱_夏_12, lv.Value(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.室内全熱_夏_14, lv.Value(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.室内全熱_夏_16, lv.Value(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.室内全熱_冬, lv.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(0));
            //単位負荷
            sheet.SetValue((int)xlCell.単位負荷_夏_9, category.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.単位負荷_夏_12, category.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.単位負荷_夏_14, category.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.単位負荷_夏_16, category.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
            sheet.SetValue((int)xlCell.単位負荷_冬, category.LoadValue.IndoorUnit(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(0));
            //外気負荷
            var cat = Constant.LoadTotals[category.LoadTotalCategory];
            if (cat.Direction == null)
            {
                // Internal and envelope-plus-internal categories, or a report without outdoor air,
                // keep the design air volume but leave the outdoor-air loads empty.
                var skipOutdoorAirLoad = category.LoadTotalCategory == LoadTotalType.内部 || category.LoadTotalCategory == LoadTotalType.外皮_内部 || !isPrintOutdoorAirLoad;

                // The design outdoor air volume is printed whenever this branch runs, even when
                // the loads are skipped.
                sheet.SetValue((int)xlCell.外気_設計外気量, room.OutdoorAirDesign);
                // Heat-exchange efficiencies and passing rate are printed only for rooms that
                // calculate outdoor air.
                if (room.OutdoorAirIsCalc)
                {
                    sheet.SetValue((int)xlCell.外気_全熱交効率_夏, room.OutdoorAirRate(SeasonType.夏期));
                    sheet.SetValue((int)xlCell.外気_全熱交効率_冬, room.OutdoorAirRate(SeasonType.冬期));
                    sheet.SetValue((int)xlCell.外気_全熱交効率_通過率, room.OutdoorAirPassingRate);
                }
                // All outdoor-air load cells, summer and winter, hold total heat.
                if (!skipOutdoorAirLoad)
                {
                    var lv5 = category.LoadValue.OutdoorAirLoad;
                    sheet.SetValue((int)xlCell.外気_夏_SH_9, lv5.Value(HeatType.全熱, CalcTimeType.夏期_9).GetValueOrDefault(0));
                    sheet.SetValue((int)xlCell.外気_夏_SH_12, lv5.Value(HeatType.全熱, CalcTimeType.夏期_12).GetValueOrDefault(0));
                    sheet.SetValue((int)xlCell.外気_夏_SH_14, lv5.Value(HeatType.全熱, CalcTimeType.夏期_14).GetValueOrDefault(0));
                    sheet.SetValue((int)xlCell.外気_夏_SH_16, lv5.Value(HeatType.全熱, CalcTimeType.夏期_16).GetValueOrDefault(0));
                    sheet.SetValue((int)xlCell.外気_冬_SH, lv5.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(0));
                }
                // Written for every category in this branch, independent of the skip flag.
                sheet.SetValue((int)xlCell.顕熱交換効率, room.HumidificationShRate);
                sheet.SetValue((int)xlCell.加湿量, room.Humidification);
            }
            // With outdoor air the grand total includes it; without, the corrected indoor load
            // stands in as the total.
            var total = isPrintOutdoorAirLoad ? category.LoadValue.LoadTotal : lv;
            //合計
            var funcs = new CalcTimeType[] { CalcTimeType.夏期_9, CalcTimeType.夏期_12, CalcTimeType.夏期_14, CalcTimeType.夏期_16 };
            var ids = new[]
            {
                (int)xlCell.合計_夏_9,
                (int)xlCell.合計_夏_12,
                (int)xlCell.合計_夏_14,
                (int)xlCell.合計_夏_16,
            };
            var ids2 = new[]
            {
                (int)xlCell.単位負荷合計_夏_9,
                (int)xlCell.単位負荷合計_夏_12,
                (int)xlCell.単位負荷合計_夏_14,
                (int)xlCell.単位負荷合計_夏_16,
            };
            // For each summer time, writes total heat and its per-area value from UnitValue with
            // room.Area.
            for (int i = 0; i < funcs.Length; i++)
            {
                var value1 = total.Value(HeatType.全熱, funcs[i]).GetValueOrDefault(0);
                var value2 = total.UnitValue(value1, room.Area).GetValueOrDefault(0);
                sheet.SetValue(ids[i], value1);
                sheet.SetValue(ids2[i], value2);
            }

            // Winter is written separately because the arrays cover only the four summer times.
            var xVal = total.Value(HeatType.全熱, CalcTimeType.冬期).GetValueOrDefault(0);
            var sVal = total.UnitValue(xVal, room.Area).GetValueOrDefault(0);
            sheet.SetValue((int)xlCell.合計_冬, xVal);
            sheet.SetValue((int)xlCell.単位負荷合計_冬, sVal);

            //最大
            var x = (int)total.SummerTHMaxTime();
            // Underlines the peak total and the peak unit total, then marks the same column with
            // "★Max".
            this.SetULine(sheet, (int)xlCell.合計_夏_9 + x);
            this.SetULine(sheet, (int)xlCell.単位負荷合計_夏_9 + x);
            sheet.SetValue((int)xlCell.最大印_夏_SH_9 + x, "★Max");
        }
    }
}

/*
 * Writes one of two structure-load summary sheets to Excel: outer wall/roof rows or
 * glass/inner-wall rows, depending on the type passed to the constructor. UpdateSheet sends the
 * sheet to one of two writers. Each writer first calls getStructureETDInfos, which gathers enabled
 * room structures from BM.DocData, keeps only the selected rooms and the kinds that belong to this
 * report, drops repeats by a composite key, and sorts the rest. The writer then fills one row per
 * entry, calling AddPage whenever the next row would pass the template's last row. For each row it
 * re-reads the room and its StructureLoad to get indoor temperatures and per-hour Δt/ETD values.
 * Both writers add _sheetName to the inherited sheetNames list and return that list.
 */
using System;
using System.Collections.Generic;
using static Belnedex.CommonEntity.Building;

using Belnedex.ExBook.AS;

using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    /// <summary>
    /// 窓・外壁負荷計算書出力
    /// </summary>
    public class ReportSheetStructureLoadList : ReportSheet
    {
        /// <summary>
        /// ロガー
        /// </summary>
        private static ILogger logger = (ILogger)CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// 出力帳票対象区分
        /// PrintRoomStructureType.外壁_屋根＝室負荷計算書「外壁・屋根」集計
        /// PrintRoomStructureType.窓ガラス_内壁＝室負荷計算書「窓ガラス・内壁」集計
        /// </summary>
        protected PrintRoomStructureType type;

        /// <summary>
        /// Excelに反映（計算済室を含む）
        /// </summary>
        private List<int> outputRooms;

        #region "【構造体】"

        /// <summary>
        /// 室構造体情報
        /// </summary>
        private struct RoomStructureInfoType
        {
            /// <summary>
            /// 階
            /// </summary>
            public string FloorName;

            /// <summary>
            /// 方位
            /// </summary>
            public DirectionTypes Direction;

            /// <summary>
            /// 種類
            /// </summary>
            public ComponentTypes Structure;

            // 種別
            public ETDWallType ETDWallType;

            /// <summary>
            /// 記号
            /// </summary>
            public string StructureName;

            /// <summary>
            /// 条件
            /// </summary>
            public string GlassName;

            /// <summary>
            /// K値（夏冬）
            /// </summary>
            public decimal[] K;

            /// <summary>
            /// SC値（ブラインドなし・あり）
            /// </summary>
            public decimal[] SC;

            /// <summary>
            /// 夏冬室内温度
            /// </summary>
            public decimal[] RoomTempDB;

            /// <summary>
            /// 冬期室外側温度差
            /// </summary>
            public decimal? WinterDt;

            /// <summary>
            /// 冬期方位係数
            /// </summary>
            public decimal? DirectionCoef;

            /// <summary>
            /// 非空調を考慮した場合の隣室ID
            /// </summary>
            public int NonAirconNextRoomID;

            /// <summary>
            /// 地中深さ
            /// </summary>
            public UndergroundDepthType UndergroundDepthID;

            /// <summary>
            /// RoomStructureのID
            /// </summary>
            public int RoomStructureID;

            /// <summary>
            /// 室のID
            /// </summary>
            public int RoomID;

            /// <summary>
            /// 室の表示順
            /// </summary>
            public int RoomViewOrder;

            /// <summary>
            /// RoomStructureInfoTypeの明示的な状態が作成される
            /// 【引数】　
            /// 　階名　-　室階
            /// 【戻値】　　
            /// 　なし
            /// </summary>
            public RoomStructureInfoType(string floorName = "")
            {
                // C# requires a struct constructor to assign every field, so each one gets a
                // neutral start value. The three arrays are created fresh here, so every entry
                // gets its own K, SC and RoomTempDB storage. K and RoomTempDB are indexed by
                // (int)SeasonType.夏期/冬期, and SC by 0 (blind not used) and 1 (blind used), as
                // getStructureETDInfos fills them. Copying the struct copies only the array
                // references.
                FloorName = floorName;
                Direction = DirectionTypes.N;
                Structure = default(ComponentTypes);
                ETDWallType = ETDWallType.Null;
                StructureName = "";
                GlassName = "";
                K = new decimal[2];
                SC = new decimal[2];
                RoomTempDB = new decimal[2];
                NonAirconNextRoomID = 0;
                UndergroundDepthID = default(UndergroundDepthType);
                WinterDt = new decimal?(0);
                DirectionCoef = new decimal?(0);
                RoomStructureID = 0;
                RoomID = 0;
                RoomViewOrder = 0;
            }
        }

        #endregion

        #region "【ExcelXL列タイプ】"
        /// <summary>
        /// 外壁・屋根Excel列タイプ
        /// </summary>
        private enum outerXlCell
        {
            /// <summary>
            /// Each enum value equals the alphabet position of its column letter (K is the 11th
            /// letter, so 階 = 11, up to Y = 25). The writers pass this integer to sheet.SetValue
            /// and sheet.GetRow, not the attribute.
            /// </summary>
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'K')]
            階 = 11,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'L')]
            方位 = 12,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'M')]
            種類 = 13,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'N')]
            記号 = 14,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'O')]
            壁タイプ = 15,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'P')]
            夏_K = 16,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'Q')]
            夏_室内温度 = 17,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'R')]
            夏_ETD_9 = 18,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'S')]
            夏_ETD_12 = 19,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'T')]
            夏_ETD_14 = 20,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'U')]
            夏_ETD_16 = 21,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'V')]
            冬_K = 22,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'W')]
            冬_室内温度 = 23,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'X')]
            冬_Δt = 24,
            [XlCell(SheetName = "外壁・屋根_集計", Column = 'Y')]
            冬_方位係数 = 25,
            /// <summary>
            /// Only this entry also sets a Row. updateOuterSheet passes its value, 100, to GetRow
            /// to get the last usable row before a page break.
            /// </summary>
            [XlCell(SheetName = "外壁・屋根_集計", Row=100,Column = 'A')]
            最終行 = 100
        };

        /// <summary>
        /// 窓ガラス、内壁Excel列タイプ
        /// </summary>
        private enum glassInnerXlCell
        {
            /// <summary>
            /// Has the same column layout as outerXlCell, except column O holds 条件 (glass name,
            /// adjacent room or ground depth) instead of 壁タイプ. It points at the glass/inner-wall
            /// summary sheet.
            /// </summary>
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'K')]
            階 = 11,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'L')]
            方位 = 12,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'M')]
            種類 = 13,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'N')]
            記号 = 14,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'O')]
            条件 = 15,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'P')]
            夏_K = 16,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'Q')]
            夏_室内温度 = 17,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'R')]
            夏_Δt_9 = 18,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'S')]
            夏_Δt_12 = 19,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'T')]
            夏_Δt_14 = 20,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'U')]
            夏_Δt_16 = 21,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'V')]
            冬_K = 22,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'W')]
            冬_室内温度 = 23,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'X')]
            冬_Δt = 24,
            [XlCell(SheetName = "窓ガラス・内壁_集計", Column = 'Y')]
            冬_方位係数 = 25,
            /// <summary>
            /// updateGlassInnerSheet passes this value to GetRow to get the row limit that triggers
            /// AddPage.
            /// </summary>
            [XlCell(SheetName = "窓ガラス・内壁_集計", Row = 100, Column = 'A')]
            最終行 = 100
        };
        #endregion

        /// <summary>
        /// 窓・外壁負荷計算書コンストラクタ
        /// 【引数】　
        /// 　pageNumber　－　ページ・ナンバー
        /// 　type　－　PrintRoomStructureType出力帳票対象区分
        /// 　outputRooms　－　出力対象室IDリスト
        /// 【戻値】　　
        /// 　なし
        /// </summary>
        public ReportSheetStructureLoadList(PageNumber pageNumber, PrintRoomStructureType type, List<int> outputRooms = null)
          : base(pageNumber)
        {
            // type picks the sheet name here. It also picks the writer UpdateSheet calls and the
            // component kinds getStructureETDInfos keeps. Any value other than 外壁_屋根 takes the
            // glass/inner-wall path.
            this.type = type;
            if (this.type == PrintRoomStructureType.外壁_屋根)
            {
                //外壁・屋根_集計
                _sheetName = Belnedex.Brarerex.AcLoad7.Common.Constant.ExcelSheetName( ExcelSheet.構造体負荷_外壁_屋根 );
            }
            else
            {
                //窓ガラス・内壁_集計
                _sheetName = Belnedex.Brarerex.AcLoad7.Common.Constant.ExcelSheetName( ExcelSheet.構造体負荷_ガラス_内壁 );
            }
            // The list is stored by reference. Null means every room is reported; otherwise a room
            // structure is included only when its RoomID is in the list.
            this.outputRooms = outputRooms;
        }

        /// <summary>
        /// 指定のsheetを更新する
        /// 【引数】
        /// 　sheet　－　ExSheet
        /// 【戻値】
        /// 　True　－　正常終了
        /// 　False　－　異常終了
        /// </summary>
        public override bool UpdateSheet(ExSheet sheet)
        {
            // Each writer adds _sheetName to sheetNames before returning the list. So Count > 0
            // holds whenever the writer returns normally, even when there were no rows to write.
            if (this.type == PrintRoomStructureType.外壁_屋根)
            {
                // Outer wall, roof and piloti floor rows.
                return this.updateOuterSheet(sheet).Count > 0;
            }
            else 
            {
                // Glass, inner wall, ceiling/floor, underground wall and earth floor rows.
                return this.updateGlassInnerSheet(sheet).Count > 0;
            }
        }

        /// <summary>
        /// 外壁・屋根Excelを更新処理
        /// 【引数】
        /// 　sheet　－　ExcelのSheet
        /// 【戻値】　　
        /// 　シート名リスト
        /// </summary>
        private List<string> updateOuterSheet(ExSheet sheet)
        {

            // The start and end log entries bracket the whole sheet fill.
            logger.LogInformation(LogUtility.GetStartLog(""));

            //シート名リスト
            this.sheetNames.Add(this._sheetName);

            // The entries arrive already filtered to this report's kinds and rooms, with
            // duplicates removed, in floor/direction/kind/wall-type/symbol/room order.
            List<RoomStructureInfoType> structureInfos = this.getStructureETDInfos();

            //addrow
            int sheetRoomKindOuterRow = 0;
            // With no entries, no cells are written, but the sheet name has already been added to
            // sheetNames.
            if (structureInfos.Count > 0)
            {
                // baseRow is the template row of the 階 cell, and lastRow is the row GetRow returns
                // for 最終行. The page-break test compares baseRow plus the running offset with
                // lastRow. For example, if baseRow were 11 and lastRow 100, offsets 0 to 89 fit,
                // and offset 90 (11 + 90 = 101) resets the offset and calls AddPage before that
                // row is written.
                int baseRow = sheet.GetRow((int)outerXlCell.階) + sheetRoomKindOuterRow;
                int lastRow = sheet.GetRow((int)outerXlCell.最終行);
                // The page check runs before any cell of the entry is written, so an entry is
                // never split across pages. Each SetValue call takes the column code and the
                // current offset from the template row.
                foreach (RoomStructureInfoType roomStructureInfo in structureInfos)
                {
                    //改ページ
                    if (baseRow + sheetRoomKindOuterRow > lastRow)
                    {
                        //Row開始リセット
                        sheetRoomKindOuterRow = 0;

                        //改ページ
                        this.AddPage( sheet);
                    }

                    //室
                    Belnedex.Brarerex.AcLoad7.Model.Entity.Room room = this.BM.DocData.ReadRoom(roomStructureInfo.RoomID);

                    //外壁・屋根
                    //'雛形：外壁・屋根_集計-KLMNOPQRSUVWXY
                    //階
                    sheet.SetValue((int)outerXlCell.階, sheetRoomKindOuterRow, 0, roomStructureInfo.FloorName);

                    //方位
                    sheet.SetValue((int)outerXlCell.方位, sheetRoomKindOuterRow, 0, Belnedex.Brarerex.AcLoad7.Common.Constant.DirectionTypeName(roomStructureInfo.Direction));

                    //種類
                    sheet.SetValue((int)outerXlCell.種類, sheetRoomKindOuterRow, 0, Belnedex.Brarerex.AcLoad7.Common.Constant.WallTypeName(roomStructureInfo.Structure));

                    //記号
                    sheet.SetValue((int)outerXlCell.記号, sheetRoomKindOuterRow, 0, roomStructureInfo.StructureName);

                    //壁タイプ
                    if (roomStructureInfo.ETDWallType != ETDWallType.Null)
                    {
                        // ETDWallTypeName is called only for a real wall type. A Null type is
                        // written as an empty string so the column still receives a value.
                        sheet.SetValue((int)outerXlCell.壁タイプ, sheetRoomKindOuterRow, 0, Belnedex.Brarerex.AcLoad7.Common.Constant.ETDWallTypeName(roomStructureInfo.ETDWallType));
                    }
                    else
                    {
                        // Writing an empty string fills the cell in the same way as the branch
                        // above.
                        sheet.SetValue((int)outerXlCell.壁タイプ, sheetRoomKindOuterRow, 0, "");
                    }

                    //夏ＫValue_0
                    sheet.SetValue((int)outerXlCell.夏_K, sheetRoomKindOuterRow, 0, roomStructureInfo.K[(int)SeasonType.夏期]);

                    //冬ＫValue_1
                    sheet.SetValue((int)outerXlCell.冬_K, sheetRoomKindOuterRow, 0, roomStructureInfo.K[(int)SeasonType.冬期]);

                    //StructureLoad
                    Belnedex.Brarerex.AcLoad7.Model.Entity.StructureLoad structureLoad = this.BM.DocData.ReadRoomLoad(roomStructureInfo.RoomID).LoadTotal.StructureLoad.Find(x => x.RoomStructureID == roomStructureInfo.RoomStructureID && x.Direction == roomStructureInfo.Direction);

                    //夏室内温度valueStrings_0
                    sheet.SetValue((int)outerXlCell.夏_室内温度, sheetRoomKindOuterRow, 0, room.IndoorConditionDB( SeasonType.夏期 ).GetValueOrDefault(decimal.Zero) );

                    //夏ＥＴＤ９valueStrings_1
                    sheet.SetValue((int)outerXlCell.夏_ETD_9, sheetRoomKindOuterRow, 0, structureLoad.Dt( CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero) );

                    //夏ＥＴＤ１２valueStrings_2
                    sheet.SetValue((int)outerXlCell.夏_ETD_12, sheetRoomKindOuterRow, 0, structureLoad.Dt(CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero) );

                    //夏ＥＴＤ１４valueStrings_3
                    sheet.SetValue((int)outerXlCell.夏_ETD_14, sheetRoomKindOuterRow, 0, structureLoad.Dt(CalcTimeType.夏期_14).GetValueOrDefault(decimal.Zero) );

                    //夏ＥＴＤ１６valueStrings_4
                    sheet.SetValue((int)outerXlCell.夏_ETD_16, sheetRoomKindOuterRow, 0, structureLoad.Dt(CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero) );
                    //冬室内温度 valueStrings_5
                    sheet.SetValue((int)outerXlCell.冬_室内温度, sheetRoomKindOuterRow, 0, room.IndoorConditionDB( SeasonType.冬期 ).GetValueOrDefault(decimal.Zero) );

                    //冬方位係数
                    if (structureLoad.WinterDirectionCoef != null)
                    {
                        // The winter direction coefficient is written only when the StructureLoad
                        // has one. Otherwise the cell keeps whatever the template or page holds.
                        sheet.SetValue((int)outerXlCell.冬_方位係数, sheetRoomKindOuterRow, 0, structureLoad.WinterDirectionCoef.Value);
                    }

                    //冬ＥＴＤ  valueStrings_7
                    sheet.SetValue((int)outerXlCell.冬_Δt, sheetRoomKindOuterRow, 0, structureLoad.Dt( CalcTimeType.冬期).GetValueOrDefault(decimal.Zero) );

                    // Row offset within the current page. It goes back to 0 after each AddPage.
                    sheetRoomKindOuterRow += 1;
                }
            }

            logger.LogInformation(LogUtility.GetEndLog(""));

            //シート名リスト
            return this.sheetNames;
        }

        /// <summary>
        /// 窓ガラスと内壁Excelを更新処理
        /// 【引数】
        /// 　sheet　－　ExcelのSheet
        /// 【戻値】　　
        /// 　シート名リスト
        /// </summary>
        private List<string> updateGlassInnerSheet(ExSheet sheet)
        {

            // Same flow as updateOuterSheet, but the columns it fills depend on the component
            // kind.
            logger.LogInformation(LogUtility.GetStartLog(""));

            //シート名リスト
            this.sheetNames.Add(this._sheetName);
            // getStructureETDInfos filters by this.type, so here it returns only the five
            // glass/inner-wall-side kinds, by the RoomStructure's StructureType.
            List<RoomStructureInfoType> structureInfos = this.getStructureETDInfos();

            // Offset from the 階 template row. It restarts at 0 whenever a page is added.
            int sheetRow = 0;
            //addrow
            if (structureInfos.Count > 0)
            {
                // Adding sheetRow (0 at this point) leaves baseRow equal to the template's first
                // data row, and the page-break test measures later offsets from it.
                int baseRow = sheet.GetRow((int)glassInnerXlCell.階) + sheetRow;
                int lastRow = sheet.GetRow((int)glassInnerXlCell.最終行);

                // Each entry fills one row. The page-break check comes first so the whole row goes
                // on the new page.
                foreach (RoomStructureInfoType roomStructureInfo in structureInfos)
                {
                    //改ページ
                    if (baseRow + sheetRow > lastRow)
                    {
                        //Row開始リセット
                        sheetRow = 0;

                        //改ページ
                        this.AddPage(sheet);
                    }

                    //室
                    Belnedex.Brarerex.AcLoad7.Model.Entity.Room room = this.BM.DocData.ReadRoom(roomStructureInfo.RoomID);

                    //窓ガラス・内壁
                    //'雛形：窓ガラス・内壁_集計-KLMNOPQRSUVWXY
                    //階
                    sheet.SetValue((int)glassInnerXlCell.階, sheetRow, 0, roomStructureInfo.FloorName);

                    //方位
                    if (roomStructureInfo.Direction > DirectionTypes.なし)
                    {
                        // The direction is written only when it sorts after DirectionTypes.なし in
                        // the enum. Entries with なし leave the direction cell empty.
                        sheet.SetValue((int)glassInnerXlCell.方位, sheetRow, 0, Belnedex.Brarerex.AcLoad7.Common.Constant.DirectionTypeName(roomStructureInfo.Direction));
                    }

                    //種類
                    sheet.SetValue((int)glassInnerXlCell.種類, sheetRow, 0, Belnedex.Brarerex.AcLoad7.Common.Constant.WallTypeName(roomStructureInfo.Structure));

                    //記号
                    sheet.SetValue((int)glassInnerXlCell.記号, sheetRow, 0, roomStructureInfo.StructureName);

                    //条件
                    bool bFlg = false;
                    // The component kind decides what goes in the 条件 column and whether the summer
                    // columns are filled. A kind not listed here writes no 条件 and, with bFlg still
                    // false, no summer values.
                    switch (roomStructureInfo.Structure)
                    {
                        // For glass, 条件 shows the glass name copied from the structure master.
                        case ComponentTypes.窓ガラス:
                            sheet.SetValue((int)glassInnerXlCell.条件, sheetRow, 0, roomStructureInfo.GlassName);
                            bFlg = true;    //夏期出力あり
                            break;
                        case ComponentTypes.内壁:
                        case ComponentTypes.天井_床:
                            // For inner walls and ceilings/floors, 条件 shows the name of the
                            // non-air-conditioned adjacent-room temperature entry. If
                            // ReadNonAirconNextRoomTemp returns null, the ?. operator passes null
                            // to SetValue.
                            sheet.SetValue((int)glassInnerXlCell.条件, sheetRow, 0, this.BM.DocData.ReadNonAirconNextRoomTemp(roomStructureInfo.NonAirconNextRoomID)?.Name );
                            bFlg = true;    //夏期出力あり
                            break;
                        case ComponentTypes.地中壁:
                        case ComponentTypes.土間床:
                            // Underground walls and earth floors show the ground depth with a
                            // "地中深さ " prefix. They have no summer K, indoor temperature or Δt
                            // columns, so bFlg is false.
                            sheet.SetValue((int)glassInnerXlCell.条件, sheetRow, 0, ("地中深さ " + Belnedex.Brarerex.AcLoad7.Common.Constant.GroundDepthName(roomStructureInfo.UndergroundDepthID)));
                            bFlg = false;    //夏期出力なし
                            break;
                    }

                    //StructureLoad
                    Belnedex.Brarerex.AcLoad7.Model.Entity.StructureLoad structureLoad = this.BM.DocData.ReadRoomLoad(roomStructureInfo.RoomID).LoadTotal.StructureLoad.Find(x => x.RoomStructureID == roomStructureInfo.RoomStructureID && x.Direction == roomStructureInfo.Direction);

                    // Summer K, indoor temperature and the four hourly Δt values (9, 12, 14, 16)
                    // are written only for kinds that have summer output. The winter columns below
                    // are written for every kind.
                    if (bFlg)
                    {
                        //夏K
                        sheet.SetValue((int)glassInnerXlCell.夏_K, sheetRow, 0, roomStructureInfo.K[(int)SeasonType.夏期]);

                        //夏室内温度
                        sheet.SetValue((int)glassInnerXlCell.夏_室内温度, sheetRow, 0, room.IndoorConditionDB( SeasonType.夏期 ).GetValueOrDefault(decimal.Zero) );

                        //夏Δt_9
                        sheet.SetValue((int)glassInnerXlCell.夏_Δt_9, sheetRow, 0, structureLoad.Dt( CalcTimeType.夏期_9).GetValueOrDefault(decimal.Zero) );


                        //夏Δt_12
                        sheet.SetValue((int)glassInnerXlCell.夏_Δt_12, sheetRow, 0, structureLoad.Dt( CalcTimeType.夏期_12).GetValueOrDefault(decimal.Zero) );
                        
                        //夏Δt_14
                        sheet.SetValue((int)glassInnerXlCell.夏_Δt_14, sheetRow, 0, structureLoad.Dt(CalcTimeType.夏期_14 ).GetValueOrDefault(decimal.Zero) );

                        //夏Δt_16
                        sheet.SetValue((int)glassInnerXlCell.夏_Δt_16, sheetRow, 0, structureLoad.Dt( CalcTimeType.夏期_16).GetValueOrDefault(decimal.Zero) );
                    }

                    //冬K
                    sheet.SetValue((int)glassInnerXlCell.冬_K, sheetRow, 0, roomStructureInfo.K[(int)SeasonType.冬期]);

                    //冬室内温度
                    sheet.SetValue((int)glassInnerXlCell.冬_室内温度, sheetRow, 0, room.IndoorConditionDB( SeasonType.冬期 ).GetValueOrDefault(decimal.Zero) );

                    //冬Δt
                    sheet.SetValue((int)glassInnerXlCell.冬_Δt, sheetRow, 0, structureLoad.Dt(CalcTimeType.冬期 ).GetValueOrDefault(decimal.Zero) );

                    //冬方位係数
                    if (structureLoad.WinterDirectionCoef != null)
                    {
                        // As in the outer sheet, the winter coefficient is written only when the
                        // StructureLoad has one.
                        sheet.SetValue((int)glassInnerXlCell.冬_方位係数, sheetRow, 0, structureLoad.WinterDirectionCoef.Value );
                    }

                    // Move to the next row on the current page.
                    sheetRow += 1;
                }
            }
            logger.LogInformation(LogUtility.GetEndLog("") );

            //シート名リスト
            return this.sheetNames;
        }

        /// <summary>
        /// 室構造体ETDリストを作成する
        /// 【引数】　
        /// 　なし
        /// 【戻値】　　
        /// 　室構造体ETDリスト
        /// </summary>
        private List<RoomStructureInfoType> getStructureETDInfos()
        {
            // Entries are added in the order DocData.RoomStructures lists them, then sorted in
            // place below.
            List<RoomStructureInfoType> structureInfos = new List<RoomStructureInfoType>();
            // Counts the entries kept. Each key's value in stringIndexPairs is the list position
            // its entry had when added.
            int index = 0;

            //コードチェック用
            Dictionary<string, int> stringIndexPairs = new Dictionary<string, int>();

            // Every room structure in the document is checked, and the filters below decide which
            // ones become rows.
            foreach (Belnedex.Brarerex.AcLoad7.Model.Entity.RoomStructure roomStructure in this.BM.DocData.RoomStructures)
            {
                //出力帳票対象確認
                if (this.outputRooms == null || this.outputRooms.Contains(roomStructure.RoomID))
                {
                    // Disabled room structures are never reported.
                    if (roomStructure.IsEnabled)
                    {
                        bool bPrintTarget = false;    //出力帳票対象区分による集計抽出判定用
                        // Sorts each structure into one of the two reports by its StructureType.
                        // Kinds not listed in either group leave bPrintTarget false and are left
                        // out of both reports.
                        switch (roomStructure.StructureType)
                        {
                            case ComponentTypes.窓ガラス:
                            case ComponentTypes.内壁:
                            case ComponentTypes.天井_床:
                            case ComponentTypes.地中壁:
                            case ComponentTypes.土間床:
                                // These five kinds are reported only on the glass/inner-wall
                                // sheet.
                                if (this.type == PrintRoomStructureType.窓ガラス_内壁)
                                {
                                    bPrintTarget = true;
                                }
                                break;
                            case ComponentTypes.外壁:
                            case ComponentTypes.屋根:
                            case ComponentTypes.ピロティ床:
                                // Outer walls, roofs and piloti floors are reported only on the
                                // outer wall/roof sheet.
                                if (this.type == PrintRoomStructureType.外壁_屋根)
                                {
                                    bPrintTarget = true;
                                }
                                break;
                        }

                        //出力帳票対象判定
                        if (bPrintTarget)
                        {
                            //室
                            Belnedex.Brarerex.AcLoad7.Model.Entity.Room room = this.BM.DocData.ReadRoom(roomStructure.RoomID);

                            //構造体
                            Belnedex.Brarerex.AcLoad7.Model.Entity.StructureInfo structureInfo = this.BM.DocData.ReadStructure(roomStructure.StructureID);


                            //StructureLoad
                            Belnedex.Brarerex.AcLoad7.Model.Entity.StructureLoad structureLoad = this.BM.DocData.ReadRoomLoad(room.ID ).LoadTotal.StructureLoad.Find(x => x.RoomStructureID == roomStructure.ViewOrder && x.Direction == roomStructure.Direction);

                            //室構造体情報
                            RoomStructureInfoType structureInfo1 = new RoomStructureInfoType("");
                            // FloorName is both part of the duplicate key and the first sort key.
                            structureInfo1.FloorName = room.FloorName;
                            structureInfo1.Direction = roomStructure.Direction;
                            structureInfo1.Structure = structureInfo.StructureKind;
                            structureInfo1.ETDWallType = structureInfo.ETDWallType;
                            structureInfo1.StructureName = structureInfo.Name;
                            structureInfo1.GlassName = structureInfo.GlassName;
                            // A missing K value becomes 0, so "no value" and 0 give the same row
                            // and the same key.
                            structureInfo1.K[(int)SeasonType.夏期] = structureInfo.K( SeasonType.夏期 ).GetValueOrDefault(decimal.Zero);
                            structureInfo1.K[(int)SeasonType.冬期] = structureInfo.K(SeasonType.冬期 ).GetValueOrDefault(decimal.Zero);
                            // Index 0 holds the shading coefficient without a blind, and index 1
                            // the one with a blind. Both take part only in the duplicate key.
                            structureInfo1.SC[0] = structureInfo.BlindSC(false ).GetValueOrDefault(decimal.Zero);
                            structureInfo1.SC[1] = structureInfo.BlindSC(true).GetValueOrDefault(decimal.Zero);
                            structureInfo1.NonAirconNextRoomID = roomStructure.NonAirconNextRoomID;
                            structureInfo1.UndergroundDepthID = roomStructure.UndergroundDepth;
                            // The indoor temperatures stored here are used only in the key. The
                            // writers read the same room values again for the cells.
                            structureInfo1.RoomTempDB[(int)SeasonType.夏期] = room.IndoorConditionDB( SeasonType.夏期 ).GetValueOrDefault(decimal.Zero);
                            structureInfo1.RoomTempDB[(int)SeasonType.冬期] = room.IndoorConditionDB( SeasonType.冬期 ).GetValueOrDefault(decimal.Zero);
                            // These values are always set to a non-null value here, so in the key
                            // they print as numbers. A missing winter Δt or coefficient shows as
                            // 0.
                            structureInfo1.WinterDt = new decimal?(structureLoad.Dt(CalcTimeType.冬期).GetValueOrDefault(decimal.Zero) );
                            structureInfo1.DirectionCoef = new decimal?(structureLoad.WinterDirectionCoef.GetValueOrDefault(decimal.Zero));
                            // Holds the room structure's ViewOrder, not its ID. The writers' Find
                            // calls match StructureLoad.RoomStructureID against it.
                            structureInfo1.RoomStructureID = roomStructure.ViewOrder;
                            structureInfo1.RoomID = room.ID;
                            // RoomViewOrder is used only as the last sort tiebreak.
                            structureInfo1.RoomViewOrder = room.ViewOrder;

                            //コードチェック用
                            // 階名,方位,種類,外壁種別,構造体ID,K値,SC値,隣室,地中深さ,室内温度,冬期Δt,方位係数
                            string key = "[" 
                                + structureInfo1.FloorName + ","
                                + structureInfo1.Direction.ToString() + "," 
                                + structureInfo1.Structure.ToString() + "," 
                                + structureInfo1.ETDWallType.ToString() + "," 
                                + structureInfo.ID.ToString() + "," 
                                + structureInfo1.K[(int)SeasonType.夏期].ToString () + "," 
                                + structureInfo1.K[(int)SeasonType.冬期].ToString () + "," 
                                + structureInfo1.SC[0].ToString () + "," 
                                + structureInfo1.SC[1].ToString () + "," 
                                + structureInfo1.NonAirconNextRoomID.ToString () + "," 
                                + structureInfo1.UndergroundDepthID.ToString () + "," 
                                + structureInfo1.RoomTempDB[(int)SeasonType.夏期].ToString () + "," 
                                + structureInfo1.RoomTempDB[(int)SeasonType.冬期].ToString () + "," 
                                + structureInfo1.WinterDt.ToString () + "," 
                                + structureInfo1.DirectionCoef.ToString () + "]" 
                                ;

                            //集計用Dictionaryに項目がない場合のみ集計構造体に登録　同一項目が登録された場合はマージがExcelで行われるので集計対象外
                            if (!stringIndexPairs.ContainsKey(key))
                            {
                                // The key joins the floor, direction, kind, wall type, the
                                // structure master's ID, K, SC, adjacent room, depth,
                                // temperatures, winter Δt and coefficient. It holds no room ID. So
                                // the same wall in two rooms on one floor, with equal values,
                                // makes one row; the first in RoomStructures order is kept.
                                // Decimal ToString keeps the number's scale, so 1.0 and 1.00 give
                                // different keys.
                                structureInfos.Add(structureInfo1);

                                // Marks the key as seen so later identical entries are skipped.
                                stringIndexPairs.Add(key, index);
                                // index equals structureInfos.Count after each add.
                                index += 1;
                            }
                        }
                    }
                }
            }

            // 並び替え
            // Excel雛形の表示順に基づき集計を行う。

            // 入替回数
            int changeCount = structureInfos.Count;
            // Selection sort: each pass finds the entry that should come first among positions
            // twoIndex and beyond, then swaps it into twoIndex. A list of n entries takes n − 1
            // passes, and an empty or one-entry list skips the loop.
            for (int twoIndex = 0; twoIndex < changeCount - 1; twoIndex++)
            {
                // topIndex is the current best candidate for position twoIndex.
                int topIndex = twoIndex;
                for (int nowIndex = twoIndex + 1; nowIndex < changeCount; nowIndex++)
                {
                    // A negative result means the entry at nowIndex comes first. A nonzero floor
                    // comparison decides the order by itself.
                    int cmp_flg = CalcUtility.CmpFloorName(structureInfos[nowIndex].FloorName, structureInfos[topIndex].FloorName); 
                    // On the same floor, the default is 1 ("not earlier"), and it changes to -1
                    // only when a later key puts nowIndex first. Keys are checked in order:
                    // direction enum, component kind enum, ETD wall type enum, StructureName
                    // (CompareTo), then RoomViewOrder. An entry tied on every key keeps the
                    // earlier candidate.
                    if (cmp_flg == 0)
                    {
                        // 階一致
                        cmp_flg = 1;

                        // 方位上位
                        if (structureInfos[nowIndex].Direction < structureInfos[topIndex].Direction)
                        {
                            // A lower Direction enum value sorts first, whatever the later keys
                            // are.
                            cmp_flg = -1;

                            // 方位等しい
                        }
                        else if (structureInfos[nowIndex].Direction == structureInfos[topIndex].Direction)
                        {
                            // 種類上位
                            if (structureInfos[nowIndex].Structure < structureInfos[topIndex].Structure)
                            {
                                // For the same direction, the component kind enum order decides.
                                cmp_flg = -1;

                                // 種類等しい
                            }
                            else if (structureInfos[nowIndex].Structure == structureInfos[topIndex].Structure)
                            {
                                // 判定Typeの種別が上位
                                if (structureInfos[nowIndex].ETDWallType < structureInfos[topIndex].ETDWallType)
                                {
                                    // For the same kind, the ETD wall type enum order decides.
                                    // This includes ETDWallType.Null at its enum position.
                                    cmp_flg = -1;

                                    // 判定Typeの種別が等しい
                                }
                                else if (structureInfos[nowIndex].ETDWallType == structureInfos[topIndex].ETDWallType)
                                {
                                    // 記号上位
                                    int cmp = structureInfos[nowIndex].StructureName.CompareTo(structureInfos[topIndex].StructureName);
                                    // string.CompareTo uses the current culture's ordering to
                                    // compare structure symbols.
                                    if (cmp < 0)
                                    {
                                        cmp_flg = -1;

                                        // 記号等しい
                                    }
                                    else if (cmp == 0)
                                    {
                                        // 室の表示順で判定
                                        if (structureInfos[nowIndex].RoomViewOrder < structureInfos[topIndex].RoomViewOrder)
                                        {
                                            // Rooms that tie on every earlier key come out in room
                                            // view order.
                                            cmp_flg = -1;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Only a strictly earlier entry replaces the candidate. Ties do not, so the
                    // first of equal entries stays in front within this pass.
                    if (cmp_flg < 0)
                    {
                        topIndex = nowIndex;
                    }

                }

                // 順番の入替え
                if (topIndex != twoIndex)
                {
                    // Swapping can move the entry that was at twoIndex behind equal entries, so
                    // the order of full ties is not guaranteed. For example, entries A, B, C with
                    // C sorting first give C, B, A after the first pass.
                    RoomStructureInfoType workStructInfo = structureInfos[twoIndex];
                    structureInfos[twoIndex] = structureInfos[topIndex];
                    structureInfos[topIndex] = workStructInfo;
                }
            }

            // The caller writes rows in this order, one per entry.
            return structureInfos;
        }
    }
}

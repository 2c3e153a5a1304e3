/*
 * Writes the room-list sheet of indoor conditions and cooling loads in landscape, one row for each
 * qualifying load category of each selected room. UpdateSheet walks BM.DocData.RoomLoads twice,
 * using the same filter and the same row-overflow test both times. The first pass only counts
 * pages, so that each title can show "[page/total]". The second pass writes floor, room number,
 * name, design-condition number, area and heights, then people, outdoor-air, lighting and
 * equipment values. Row offsets are counted from the row of the 階 cell, and a page is added when
 * the offset would pass the row of the 最終行 cell.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Belnedex.ExBook.AS;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Project;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model.Entity;

using log4net;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    /// <summary>
    /// 室内条件・冷房負荷の室一覧
    /// </summary>
    public class ReportSheetRoomConditionList : ReportSheet
    {
        /// <summary>
        /// コンソールログ
        /// </summary>
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Holds the distinct, non-zero IndoorConditionRoomID values of the rooms written by the
        /// latest UpdateSheet call, in first-seen order; a new list replaces it at the start of the
        /// writing pass.
        /// </summary>
        private List<int> indoorConditionInfos; 

        /// <summary>
        /// 空調負荷計算書(単位計算書)シートに出力する室
        /// </summary>
        private List<int> outputRooms;

        /// <summary>
        /// セル項目
        /// </summary>
        private enum xlCell
        {
            /// <summary>
            /// タイトル
            /// </summary>
            タイトル = 200,
            /// <summary>
            /// 階
            /// </summary>
            階 = 11, 
            /// <summary>
            /// 室番号
            /// </summary>
            室番号 = 12, 
            /// <summary>
            /// 室名
            /// </summary>
            室名 = 13, 
            /// <summary>
            /// 設計用屋内条件_番号
            /// </summary>
            設計用屋内条件_番号 = 14, 
            /// <summary>
            /// 床面積(式)
            /// </summary>
            床面積式 = 15, 
            /// <summary>
            /// 面積
            /// </summary>
            面積 = 16, 
            /// <summary>
            /// 天井高
            /// </summary>
            天井高 = 17, 
            /// <summary>
            /// 容積
            /// </summary>
            容積 = 18, 
            /// <summary>
            /// 階高
            /// </summary>
            階高 = 19,
            //-----------------
            /// <summary>
            /// 人員_密度
            /// </summary>
            人員_密度 = 21, 
            /// <summary>
            /// 人員
            /// </summary>
            人員 = 22, 
            /// <summary>
            /// 人員_発熱量_LH
            /// </summary>
            人員_発熱量_LH = 23, 
            /// <summary>
            /// 人員_発熱量_SH
            /// </summary>
            人員_発熱量_SH = 24, 
            /// <summary>
            /// 人員_負荷_LH
            /// </summary>
            人員_負荷_LH = 25, 
            /// <summary>
            /// 人員_負荷_SH
            /// </summary>
            人員_負荷_SH = 26, 
            /// <summary>
            /// 外気量_単位
            /// </summary>
            外気量_単位 = 27, 
            /// <summary>
            /// 外気量_外気
            /// </summary>
            外気量_外気 = 28,
            //-----------------
            /// <summary>
            /// 照明_台消費電力
            /// </summary>
            照明_台消費電力 = 31, 
            /// <summary>
            /// 照明_台数
            /// </summary>
            照明_台数 = 32, 
            /// <summary>
            /// 照明_形式
            /// </summary>
            照明_形式 = 33, 
            /// <summary>
            /// 照明_照度
            /// </summary>
            照明_照度 = 34, 
            /// <summary>
            /// 照明_照度による電力消費量
            /// </summary>
            照明_照度による電力消費量 = 35, 
            /// <summary>
            /// 照明_補正値
            /// </summary>
            照明_補正値 = 36, 
            /// <summary>
            /// 照明_消費電力_WL
            /// </summary>
            照明_消費電力_WL = 37, 
            /// <summary>
            /// 照明_照明負荷
            /// </summary>
            照明_照明負荷 = 38,
            //-----------------
            /// <summary>
            /// 機器_事務機器_消費電力
            /// </summary>
            機器_事務機器_消費電力 = 51, 
            /// <summary>
            /// 機器_事務機器_負荷率
            /// </summary>
            機器_事務機器_負荷率 = 52, 
            /// <summary>
            /// 機器_事務機器_負荷
            /// </summary>
            機器_事務機器_負荷 = 53, 
            /// <summary>
            /// 機器_大形_消費電力
            /// </summary>
            機器_大形_消費電力 = 54, 
            /// <summary>
            /// 機器_大形_負荷率
            /// </summary>
            機器_大形_負荷率 = 55, 
            /// <summary>
            /// 機器_大形_負荷
            /// </summary>
            機器_大形_負荷 = 56, 
            /// <summary>
            /// その他_LH
            /// </summary>
            その他_LH = 57, 
            /// <summary>
            /// その他_SH
            /// </summary>
            その他_SH = 58, 
            /// <summary>
            /// 機器_負荷_計
            /// </summary>
            機器_負荷_計 = 59, 
            //-----------------
            /// <summary>
            /// 最終行
            /// </summary>
            最終行 = 90, 
            //-----------------
            /// <summary>
            /// 備考
            /// </summary>
            備考 = 160
        }
        /// <summary>
        /// 室内条件・冷房負荷の室一覧シートコンストラクタ
        /// </summary>
        /// <param name="pageNumber">ページ番号</param>
        /// <param name="outputRooms">室リスト</param>
        public ReportSheetRoomConditionList(PageNumber pageNumber, List<int> outputRooms = null)
            : base(pageNumber)
        {
            // The sheet name comes from the ExcelSheet.室一覧 entry and is also the base text of
            // every page title.
            this._sheetName = Constant.ExcelSheetName(ExcelSheet.室一覧);
            // A null list selects every room in RoomLoads; otherwise only rooms whose RoomID the
            // list contains are printed.
            this.outputRooms = outputRooms;
        }

        /// <summary>
        /// シート更新
        /// </summary>
        /// <see cref="Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print.ReportSheet.UpdateSheet"/>
        /// <returns>true:処理終了、false:シートなし</returns>
        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.Info(LogUtility.GetStartLog());
            // Registers this sheet's name in the inherited sheetNames list before anything is
            // written.
            this.sheetNames.Add(this._sheetName);

            // 用紙を横にする
            sheet.PageOrientation = ExSheet.PageOrientations.Landscape;

            // 各室ごとのループ
            int beginRow = sheet.GetRow((int)xlCell.階);
            // Rows from beginRow to endRow inclusive are usable on each page. With beginRow 10 and
            // endRow 39, offsets 0 to 29 fit (30 rows), and offset 30 triggers a new page.
            int endRow = sheet.GetRow((int)xlCell.最終行);

            // 室数 
            int roomCountPerPage = 0;

            // ページ数
            int totalPageCount = 1;

            // Counting pass: it must keep exactly the same room filter, category test and overflow
            // check as the writing pass below, or the "/total" in the titles will not match the
            // pages actually added.
            foreach (RoomLoad roomLoad in BM.DocData.RoomLoads)
            {
                // A null outputRooms lets every room through; otherwise Contains is tested once
                // per room.
                if ((this.outputRooms == null) || (this.outputRooms.Contains(roomLoad.RoomID)))
                {
                    // 負荷が一つもない場合は出力しない
                    foreach (RoomLoadByCategory item in roomLoad.LoadCategory)
                    {
                        // A room yields one row per category matching the five types below. A room
                        // with both a window-cooling and a window-heating category fills two rows,
                        // and a room with none of them is not listed.
                        LoadTotalType loadTotal = item.LoadTotalCategory;

                        if ((loadTotal == LoadTotalType.印刷範囲用) ||
                            (loadTotal == LoadTotalType.窓_冷房) ||
                            (loadTotal == LoadTotalType.窓_暖房) ||
                            (loadTotal == LoadTotalType.ガラスルーフ_冷房) ||
                            (loadTotal == LoadTotalType.ガラスルーフ_暖房))
                        {
                            // Overflow is tested before the row is counted, so after the reset to
                            // 0 and the increment the new page already holds one row, exactly as
                            // in the writing pass.
                            if (beginRow + roomCountPerPage > endRow)
                            {
                                roomCountPerPage = 0;
                                totalPageCount++;
                            }

                            roomCountPerPage++;
                        }
                    }
                }
            }

            // 室内条件テーブルを作成するために、参照のあったものを登録する配列を用意する
            this.indoorConditionInfos = new List<int>();

            // Reset so that the writing pass starts again at offset 0 on the first page.
            roomCountPerPage = 0;

            // ヘッダ文字列書き込み処理
            string strTitle = this._sheetName;

            // The suffix is added only when the counting pass found more than one page; its first
            // number is whatever sheet.PageCount holds at this point and its second is the counted
            // total.
            if (totalPageCount > 1)
            {
                strTitle = strTitle + " [" + (sheet.PageCount) + "/" + totalPageCount + "]";
            }

            // The title goes to the タイトル cell (200), which is written without a row offset.
            sheet.SetValue((int)xlCell.タイトル, strTitle);

            // Writing pass: ReadRoom supplies the room's attributes and settings, while roomLoad
            // supplies the computed load values for each category.
            foreach (RoomLoad roomLoad in BM.DocData.RoomLoads)
            {
                if ((this.outputRooms == null) || (this.outputRooms.Contains(roomLoad.RoomID)))
                {
                    // 負荷が一つもない場合は出力しない
                    Room entRoom = BM.DocData.ReadRoom(roomLoad.RoomID);

                    foreach (RoomLoadByCategory item in roomLoad.LoadCategory)
                    {
                        LoadTotalType loadTotal = item.LoadTotalCategory;

                        // Same five categories as the counting pass. 印刷範囲用 rows get the room
                        // attributes, plus outdoor air when the category's LoadTotals entry has no
                        // Direction; the people, lighting and equipment blocks below skip that
                        // category.
                        if ((loadTotal == LoadTotalType.印刷範囲用) ||
                            (loadTotal == LoadTotalType.窓_冷房) ||
                            (loadTotal == LoadTotalType.窓_暖房) ||
                            (loadTotal == LoadTotalType.ガラスルーフ_冷房) ||
                            (loadTotal == LoadTotalType.ガラスルーフ_暖房))
                        {
                            if (beginRow + roomCountPerPage > endRow)
                            {
                                roomCountPerPage = 0;

                                // The new page's title is rebuilt after AddPage, so
                                // sheet.PageCount is read once that page has been added.
                                this.AddPage(sheet);

                                // ヘッダ書き込み処理
                                strTitle = this._sheetName;

                                if (totalPageCount > 1)
                                {
                                    strTitle = strTitle + " [" + (sheet.PageCount) + "/" + totalPageCount + "]";
                                }

                                sheet.SetValue((int)xlCell.タイトル, strTitle);
                            }

                            // Every field in the row uses roomCountPerPage as the row offset and 0
                            // as the column offset from its xlCell position.
                            sheet.SetValue((int)xlCell.階, roomCountPerPage, 0, entRoom.FloorName);
                            sheet.SetValue((int)xlCell.室番号, roomCountPerPage, 0, entRoom.Number);
                            sheet.SetValue((int)xlCell.室名, roomCountPerPage, 0, entRoom.Name);

                            // 設計用条件番号
                            int index = BM.DocData.IndoorConditions.FindIndex(item1 => (item1.ID == entRoom.IndoorConditionRoomID));

                            // The printed design-condition number is the 1-based position in
                            // IndoorConditions: a match at index 2 prints 3, and no match prints
                            // "-".
                            if (index > -1)
                            {
                                sheet.SetValue((int)xlCell.設計用屋内条件_番号, roomCountPerPage, 0, (decimal)(index + 1));
                            }
                            else
                            {
                                sheet.SetValue((int)xlCell.設計用屋内条件_番号, roomCountPerPage, 0, "-");
                            }

                            // 室内条件テーブルの作成
                            if ((entRoom.IndoorConditionRoomID != 0) && !this.indoorConditionInfos.Contains(entRoom.IndoorConditionRoomID))
                            {
                                // Each ID is recorded once, and ID 0 is never recorded.
                                this.indoorConditionInfos.Add(entRoom.IndoorConditionRoomID);
                            }

                            // Room attributes are written on every row whatever the category, so a
                            // room with two qualifying categories repeats them on both rows.
                            sheet.SetValue((int)xlCell.床面積式, roomCountPerPage, 0, entRoom.AreaExpression);

                            sheet.SetValue((int)xlCell.面積, roomCountPerPage, 0, entRoom.Area);
                            sheet.SetValue((int)xlCell.天井高, roomCountPerPage, 0, entRoom.CeilingHeight);
                            sheet.SetValue((int)xlCell.容積, roomCountPerPage, 0, entRoom.Volume);

                            sheet.SetValue((int)xlCell.階高, roomCountPerPage, 0, entRoom.FloorHeight);

                            // The people block is skipped for 印刷範囲用 rows and when the category has
                            // no HumanLoad.
                            if (item.LoadTotalCategory != LoadTotalType.印刷範囲用)
                            {
                                LoadValue load = item.LoadValue.HumanLoad;

                                if (load != null)
                                {
                                    sheet.SetValue((int)xlCell.人員_密度, roomCountPerPage, 0, entRoom.HumanLoadPeopleDensity);
                                    sheet.SetValue((int)xlCell.人員, roomCountPerPage, 0, entRoom.HumanLoadPeopleCount);

                                    sheet.SetValue((int)xlCell.人員_発熱量_LH, roomCountPerPage, 0, entRoom.HumanLoad(HeatType.潜熱));
                                    sheet.SetValue((int)xlCell.人員_発熱量_SH, roomCountPerPage, 0, entRoom.HumanLoad(HeatType.顕熱));

                                    // Steady-state latent people load. A null value is treated as
                                    // 0, and 0 leaves the cell empty; the sensible value below
                                    // follows the same rule.
                                    decimal dLoadLH = load.Value(HeatType.潜熱, CalcTimeType.定常計算時) ?? 0;
                                    if (dLoadLH != 0)
                                    {
                                        sheet.SetValue((int)xlCell.人員_負荷_LH, roomCountPerPage, 0, dLoadLH);
                                    }

                                    decimal dLoadSH = load.Value(HeatType.顕熱, CalcTimeType.定常計算時) ?? 0;
                                    if (dLoadSH != 0)
                                    {
                                        sheet.SetValue((int)xlCell.人員_負荷_SH, roomCountPerPage, 0, dLoadSH);
                                    }
                                }
                            }

                            // Outdoor air per person and per room are written only for categories
                            // whose Constant.LoadTotals entry has a null Direction.
                            LoadTotalInfo loadTotalInfo = Constant.LoadTotals[item.LoadTotalCategory];

                            if (loadTotalInfo.Direction == null)
                            {
                                sheet.SetValue((int)xlCell.外気量_単位, roomCountPerPage, 0, entRoom.OutdoorAirPerPpeople);
                                sheet.SetValue((int)xlCell.外気量_外気, roomCountPerPage, 0, entRoom.OutdoorAirPerRoom);
                            }

                            if (item.LoadTotalCategory != LoadTotalType.印刷範囲用)
                            {
                                LoadValue load = item.LoadValue.LightingLoad;

                                if (load != null)
                                {
                                    // When the lighting setting equals Constant.RoomLightShohi,
                                    // the per-fixture wattage is printed. The fixture count is
                                    // printed only if that wattage has a value or the count is
                                    // non-null and non-zero.
                                    if (entRoom.LightingLoadRoomID == Constant.RoomLightShohi)
                                    {
                                        sheet.SetValue((int)xlCell.照明_台消費電力, roomCountPerPage, 0, entRoom.LightingLoadPowerConsumptionPerUnit);

                                        if (entRoom.LightingLoadPowerConsumptionPerUnit.HasValue || (entRoom.LightingLoadUnitCount ?? 0) != 0)
                                        {
                                            sheet.SetValue((int)xlCell.照明_台数, roomCountPerPage, 0, entRoom.LightingLoadUnitCount);
                                        }
                                    }

                                    // Type, corrected illuminance, consumption and correction
                                    // coefficient are printed only when LightingLoadRoomID matches
                                    // an entry in LightingPowerConsumptions. The type cell stays
                                    // empty when LightingLoadType is null.
                                    if (BM.DocData.LightingPowerConsumptions.Exists(x => (x.ID == entRoom.LightingLoadRoomID)))
                                    {
                                        if (entRoom.LightingLoadType != null)
                                        {
                                            sheet.SetValue((int)xlCell.照明_形式, roomCountPerPage, 0, Constant.LightFormTypeName((LightFormType)entRoom.LightingLoadType));
                                        }

                                        sheet.SetValue((int)xlCell.照明_照度, roomCountPerPage, 0, entRoom.LightingLoadCorrectedIllumination);
                                        sheet.SetValue((int)xlCell.照明_照度による電力消費量, roomCountPerPage, 0, entRoom.LightingLoadPowerConsumption);
                                        sheet.SetValue((int)xlCell.照明_補正値, roomCountPerPage, 0, entRoom.LightingLoadcorrectionCoef);
                                    }

                                    // Consumption per square metre is printed for every lighting
                                    // setting other than RoomLightShohi.
                                    if (entRoom.LightingLoadRoomID != Constant.RoomLightShohi)
                                    {
                                        sheet.SetValue((int)xlCell.照明_消費電力_WL, roomCountPerPage, 0, entRoom.LightingLoadPowerConsumptionPerSquareMeter);
                                    }

                                    // Whenever a lighting load exists, its steady-state sensible
                                    // value is written, with 0 written when the value is null.
                                    sheet.SetValue((int)xlCell.照明_照明負荷, roomCountPerPage, 0, (load.Value(HeatType.顕熱, CalcTimeType.定常計算時) ?? 0));
                                }
                            }

                            // The equipment block, like the people and lighting blocks, is skipped
                            // for 印刷範囲用 rows and when the category has no OtherLoad.
                            if (item.LoadTotalCategory != LoadTotalType.印刷範囲用)
                            {
                                OtherLoad load = item.LoadValue.OtherLoad;

                                if (load != null)
                                {
                                    // The office-machine and large-equipment groups are each
                                    // written only when their power consumption is non-null and
                                    // non-zero; the load shown is the summer sensible value, or 0
                                    // if null.
                                    if ((entRoom.OtherLoadOAPowerConsumption ?? 0) != 0)
                                    {
                                        sheet.SetValue((int)xlCell.機器_事務機器_消費電力, roomCountPerPage, 0, entRoom.OtherLoadOAPowerConsumption);
                                        sheet.SetValue((int)xlCell.機器_事務機器_負荷率, roomCountPerPage, 0, entRoom.OtherLoadOALoadRate);
                                        sheet.SetValue((int)xlCell.機器_事務機器_負荷, roomCountPerPage, 0, load.OfficeMachineSH(SeasonType.夏季) ?? 0);
                                    }

                                    if ((entRoom.OtherLoadLargePowerConsumption ?? 0) != 0)
                                    {
                                        sheet.SetValue((int)xlCell.機器_大形_消費電力, roomCountPerPage, 0, entRoom.OtherLoadLargePowerConsumption);
                                        sheet.SetValue((int)xlCell.機器_大形_負荷率, roomCountPerPage, 0, entRoom.OtherLoadLargeLoadRate);
                                        sheet.SetValue((int)xlCell.機器_大形_負荷, roomCountPerPage, 0, load.LargeEquipmentSH(SeasonType.夏季) ?? 0);
                                    }

                                    // Other latent load, other sensible load and the equipment
                                    // total are steady-state values; null counts as 0, and each is
                                    // written only when non-zero.
                                    decimal otherLoadLH = load.OtherLoadValue.Value(HeatType.潜熱, CalcTimeType.定常計算時) ?? 0;
                                    if (otherLoadLH != 0)
                                    {
                                        sheet.SetValue((int)xlCell.その他_LH, roomCountPerPage, 0, otherLoadLH);
                                    }

                                    decimal otherLoadSH = load.OtherLoadValue.Value(HeatType.顕熱, CalcTimeType.定常計算時) ?? 0;
                                    if (otherLoadSH != 0)
                                    {
                                        sheet.SetValue((int)xlCell.その他_SH, roomCountPerPage, 0, otherLoadSH);
                                    }

                                    decimal totalLoadSH = load.LoadValue.Value(HeatType.顕熱, CalcTimeType.定常計算時) ?? 0;
                                    if (totalLoadSH != 0)
                                    {
                                        sheet.SetValue((int)xlCell.機器_負荷_計, roomCountPerPage, 0, totalLoadSH);
                                    }
                                }
                            }

                            // Moves to the next row. Only the overflow check above resets it,
                            // never a change of room.
                            roomCountPerPage++;
                        }
                    }
                }
            }

            logger.Info(LogUtility.GetEndLog());

            // Returns true on every path that completes.
            return true;
        }

    }
}

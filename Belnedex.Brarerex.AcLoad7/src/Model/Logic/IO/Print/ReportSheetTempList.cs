/*
 * Fills the sheet that lists temperature and humidity conditions, ETD values and underground
 * temperatures, reading everything from BM.DocData. UpdateSheet writes the header cells first,
 * then calls setDataIndoorCondition for the indoor-condition table, then writes summer and winter
 * outdoor values, prevailing wind directions, the ETD grid and the underground temperature row.
 * Every write goes through ExSheet.SetValue keyed by an xlCell value. Where a cell repeats, the
 * two extra arguments give a row offset and then a column offset from that cell. Nullable readings
 * are written as 0 when absent.
 */
using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
    public class ReportSheetTempList : ReportSheet
    {
        private static ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Each value is cast to int and passed to ExSheet as a cell key. Only the first cell of a
        /// repeated block has a member; the rest are reached through offsets.
        /// </summary>
        private enum xlCell
        {
            建物名称 = 1,
            所在地 = 2,
            屋外条件選定地名 = 3,

            室内_夏_DB = 11,
            室内_夏_RH = 12,
            室内_夏_h = 13,
            室内_夏_x = 14,

            室内_冬_DB = 15,
            室内_冬_RH = 16,
            室内_冬_h = 17,
            室内_冬_x = 18,

            夏_DB_最高 = 21,
            夏_DB_9 = 22,
            夏_DB_12 = 23,
            夏_DB_14 = 24,
            夏_DB_16 = 25,

            夏_RH_9 = 32,
            夏_RH_12 = 33,
            夏_RH_14 = 34,
            夏_RH_16 = 35,

            夏_h_9 = 42,
            夏_h_12 = 43,
            夏_h_14 = 44,
            夏_h_16 = 45,

            夏_x_9 = 52,
            夏_x_12 = 53,
            夏_x_14 = 54,
            夏_x_16 = 55,

            冬_DB_9 = 61,

            冬_RH_9 = 62,

            冬_h_9 = 63,

            冬_x_9 = 64,

            冬_DB_夜間 = 65,
            冬_RH_夜間 = 66,
            冬_x_夜間 = 67,
            冬_h_夜間 = 68,
            冬_DB_最高 = 69,

            室内_NO = 71,
            室内_参照室名 = 72,
            室内_最終行 = 73,

            夏_最多風向 = 81,
            冬_最多風向 = 82,

            ETD_地区 = 100,
            ETD = 105,
            ETD_室温 = 125,

            地中温度_地名 = 200,
            地中温度_1m = 201,
            地中温度_2m = 202,
            地中温度_3m = 203,
            地中温度_4m = 204,
            地中温度_5m = 205,
            地中温度_6m = 206,
            地中温度_8m = 207,
            地中温度_10m = 208,
        }

        /// <summary>
        /// Picks the workbook sheet name for this report from the shared constant table.
        /// </summary>
        public ReportSheetTempList(PageNumber pageNumber) : base(pageNumber)
        {
            _sheetName = Constant.ExcelSheetName(ExcelSheet.温湿度条件_ETD_地中温度);
        }

        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.LogInformation(LogUtility.GetStartLog());

            // Records the sheet name in sheetNames so it is listed with the other sheets this page
            // fills.
            sheetNames.Add(_sheetName);

            // 1行目「物件名称」
            sheet.SetValue((int)xlCell.建物名称, BM.DocData.BuildingInfo.Name);
            // 2行目「所在地」
            sheet.SetValue((int)xlCell.所在地, BM.DocData.BuildingInfo.Location);
            // 3行目「屋外条件選定地名」
            sheet.SetValue((int)xlCell.屋外条件選定地名, BM.DocData.OutdoorCondition.Name);

            // 室内条件
            setDataIndoorCondition(sheet);

            // The DB, RH, H and X readings used below are nullable, so each falls back to 0 before
            // it is written.
            OutdoorCondition outdoorCondition = BM.DocData.OutdoorCondition;

            // 「⑮気象(夏) ･･･DBmax」
            sheet.SetValue((int)xlCell.夏_DB_最高, outdoorCondition.DBMaxOfDay(SeasonType.夏期) ?? 0);

            // 「⑮気象(夏) ･･･9、12、14、16時DB/RH/h/x」
            for (int i = 0; i < 4; i++)
            {
                // Indexes 0 to 3 map to the four time cells named 9, 12, 14 and 16. The index is
                // used as a row offset, so the four readings go down the column under each header
                // cell.
                OutdoorConditionByTime row = BM.DocData.ReadOutdoorConditionByTime(SeasonType.夏期, i);
                sheet.SetValue((int)xlCell.夏_DB_9, i, 0, row.DB);
                sheet.SetValue((int)xlCell.夏_RH_9, i, 0, row.RH);
                sheet.SetValue((int)xlCell.夏_h_9, i, 0, row.H);
                sheet.SetValue((int)xlCell.夏_x_9, i, 0, row.X);
            }

            // 「⑮気象(冬) ･･･DB/RH/x/h、DB(夜間)/RH(夜間)/x(夜間)/h(夜間)、DBmax)」
            sheet.SetValue((int)xlCell.冬_DB_9, outdoorCondition.DB(SeasonType.冬期, 0) ?? 0);
            // Winter index 0 fills the cells named 9, and index 1 fills the cells named 夜間.
            sheet.SetValue((int)xlCell.冬_RH_9, outdoorCondition.RH(SeasonType.冬期, 0) ?? 0);
            sheet.SetValue((int)xlCell.冬_h_9, outdoorCondition.H(SeasonType.冬期, 0) ?? 0);
            sheet.SetValue((int)xlCell.冬_x_9, outdoorCondition.X(SeasonType.冬期, 0) ?? 0);
            sheet.SetValue((int)xlCell.冬_DB_夜間, outdoorCondition.DB(SeasonType.冬期, 1) ?? 0);
            sheet.SetValue((int)xlCell.冬_RH_夜間, outdoorCondition.RH(SeasonType.冬期, 1) ?? 0);
            sheet.SetValue((int)xlCell.冬_x_夜間, outdoorCondition.X(SeasonType.冬期, 1) ?? 0);
            sheet.SetValue((int)xlCell.冬_h_夜間, outdoorCondition.H(SeasonType.冬期, 1) ?? 0);
            sheet.SetValue((int)xlCell.冬_DB_最高, outdoorCondition.DBMaxOfDay(SeasonType.冬期) ?? 0);

            // 「⑮気象(夏/冬) ･･･最多風向」
            outdoorCondition = BM.DocData.OutdoorCondition;
            sheet.SetValue((int)xlCell.夏_最多風向, outdoorCondition.SummerMostWindDirection);
            sheet.SetValue((int)xlCell.冬_最多風向, outdoorCondition.WinterMostWindDirection);

            // 「ETDデータリスト」
            sheet.SetValue((int)xlCell.ETD_地区, BM.DocData.EtdDistrict.Name);

            // etdCount is the column offset of the current wall type's four-column block. It only
            // grows for wall types that are not skipped. For example, the first written type fills
            // columns 0–3 and the second fills columns 4–7.
            int etdCount = 0;
            foreach (ETDWallType wallType in Enum.GetValues(typeof(ETDWallType)))
            {
                // Null and Ⅰ get no block, so they use up no columns.
                if (wallType == ETDWallType.Null || wallType == ETDWallType.Ⅰ) continue;

                int directionIdx = 0;
                foreach (DirectionTypes direction in Enum.GetValues(typeof(DirectionTypes)))
                {
                    Etd etdData = BM.DocData.ReadEtd(SeasonType.夏期, wallType, direction);
                    // directionIdx still advances when no ETD record exists. This keeps each
                    // direction on its fixed row in enum order, and cells with missing data are
                    // left untouched.
                    if (etdData != null)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            sheet.SetValue((int)xlCell.ETD, directionIdx, etdCount + i, etdData.Value(i));
                        }
                    }
                    directionIdx++;
                }
                etdCount += 4;
            }

            // 「ETDデータリスト 筆頭行下 室温基準」
            string roomTempDescription = BM.DocData.ReadETDRoomTempType() == ETDRoomTempType.室温28 ? "(室温28℃)" : "(室温26℃)";
            // Any room-temperature type other than 室温28 is labelled as 26℃.
            sheet.SetValue((int)xlCell.ETD_室温, roomTempDescription);

            // 「地中温度データ」
            UndergroundTemperature undergroundTemperature = BM.DocData.UndergroundTemp;
            sheet.SetValue((int)xlCell.地中温度_地名, undergroundTemperature.Name);

            // Depths are written in enum order into every second column from the 1m cell, giving
            // column offsets 0, 2, 4 and so on.
            int depthIdx = 0;
            foreach (UndergroundDepthType undergroundDepth in Enum.GetValues(typeof(UndergroundDepthType)))
            {
                sheet.SetValue((int)xlCell.地中温度_1m, 0, depthIdx, undergroundTemperature.Value(undergroundDepth));
                depthIdx += 2;
            }

            logger.LogInformation(LogUtility.GetEndLog());
            return true;
        }

        /// <summary>
        /// Lists only the indoor conditions that at least one room refers to. Each is numbered by
        /// its 1-based position in BM.DocData.IndoorConditions. Rooms with IndoorConditionRoomID 0
        /// are ignored. Grouping by that ID means each referenced condition is looked up once. IDs
        /// with no matching condition are dropped. For example, an ID that matches the third list
        /// entry is shown with No 3.
        /// </summary>
        private void setDataIndoorCondition(ExSheet sheet)
        {
            List<Room> rooms = BM.DocData.Rooms.FindAll(x => x.IndoorConditionRoomID != 0);
            IOrderedEnumerable<IGrouping<int, Room>> references = rooms.GroupBy(x => x.IndoorConditionRoomID).OrderBy(o => o.Key);
            int count = 0;
            // no is the sheet row of the first table row, and lastRow is the last row the table
            // may use.
            int no = sheet.GetRow((int)xlCell.室内_NO);
            int lastRow = sheet.GetRow((int)xlCell.室内_最終行);
            Dictionary<int, IndoorCondition> indoorConditionDictionary = new Dictionary<int, IndoorCondition>();

            foreach (var reference in references)
            {
                Room refer = reference.First();
                int indoorConditionIndex = BM.DocData.IndoorConditions
                    .FindIndex(x => x.ID == refer.IndoorConditionRoomID);
                if (indoorConditionIndex > -1)
                {
                    indoorConditionDictionary.Add(indoorConditionIndex + 1, BM.DocData.IndoorConditions[indoorConditionIndex]);
                }
            }

            // Sorting by key lists the rows in IndoorConditions order rather than by ID.
            foreach (KeyValuePair<int, IndoorCondition> indoorCondition in indoorConditionDictionary.OrderBy(o => o.Key))
            {
                // Stops once the next row would pass lastRow. For example, with no = 10 and
                // lastRow = 12, three conditions are written (count 0 to 2) and the rest are
                // dropped.
                if (no + count > lastRow)
                {
                    // これ以上表示しないように制御
                    return;
                }
                // The number is written as a decimal, the same type as the other numeric cells.
                sheet.SetValue((int)xlCell.室内_NO, count, 0, (decimal)indoorCondition.Key);
                sheet.SetValue((int)xlCell.室内_参照室名, count, 0, indoorCondition.Value.Name);

                sheet.SetValue((int)xlCell.室内_夏_DB, count, 0, indoorCondition.Value.DB(SeasonType.夏期) ?? 0);
                sheet.SetValue((int)xlCell.室内_夏_RH, count, 0, indoorCondition.Value.RH(SeasonType.夏期) ?? 0);
                sheet.SetValue((int)xlCell.室内_夏_h, count, 0, indoorCondition.Value.H(SeasonType.夏期) ?? 0);
                sheet.SetValue((int)xlCell.室内_夏_x, count, 0, indoorCondition.Value.X(SeasonType.夏期) ?? 0);

                sheet.SetValue((int)xlCell.室内_冬_DB, count, 0, indoorCondition.Value.DB(SeasonType.冬期) ?? 0);
                sheet.SetValue((int)xlCell.室内_冬_RH, count, 0, indoorCondition.Value.RH(SeasonType.冬期) ?? 0);
                sheet.SetValue((int)xlCell.室内_冬_h, count, 0, indoorCondition.Value.H(SeasonType.冬期) ?? 0);
                sheet.SetValue((int)xlCell.室内_冬_x, count, 0, indoorCondition.Value.X(SeasonType.冬期) ?? 0);
                count++;
            }
        }

    }
}

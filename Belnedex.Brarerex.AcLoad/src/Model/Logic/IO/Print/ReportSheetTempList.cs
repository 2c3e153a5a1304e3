/*
 * Writes a report sheet of design conditions read from DocData: building name and location, indoor
 * condition rows, summer and winter outdoor values, wind directions, ETD tables and underground
 * temperatures. UpdateSheet first records the sheet name, then writes each block through
 * ExSheet.SetValue, using an xlCell id to locate a cell plus row and column offsets for tables.
 * setDataIndoorCondition fills the indoor rows before any outdoor value is written. Missing
 * nullable values are written as 0 rather than left blank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.CommonEntity;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    public class ReportSheetTempList : ReportSheet
    {
        /// <summary>
        /// The logger is bound to this class through reflection, so start and end log lines carry
        /// its type name.
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Each value is an id given to ExSheet.SetValue or GetRow to locate a cell; the overloads
        /// with two extra integers add a row and a column offset to that cell.
        /// </summary>
        private enum xlCell : int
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
            冬_DB_最高 = 61,
            冬_RH_最高 = 62,
            冬_h_最高 = 63,
            冬_x_最高 = 64,
            室内_NO = 71,
            室内_参照室名 = 72,
            室内_最終行 = 73,
            夏_最多風向 = 81,
            冬_最多風向 = 82,
            ETD_地区 = 100,
            ETD = 101,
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

        public ReportSheetTempList(PageNumber pageNumber) : base(pageNumber)
        {
            _sheetName = Constant.ExcelSheetName(ExcelSheet.条件表_帳票);
        }

        public override bool UpdateSheet(ExSheet sheet)
        {
            logger.Info(LogUtility.GetStartLog(""));

            // The name goes into the inherited sheetNames collection before any cell is written.
            sheetNames.Add(_sheetName);

            sheet.SetValue(  (int)xlCell.建物名称, BM.DocData.BuildingInfo.Name);
            sheet.SetValue(  (int)xlCell.所在地, BM.DocData.BuildingInfo.Location);

            sheet.SetValue((int)xlCell.屋外条件選定地名, BM.DocData.OutdoorCondition.Name);
            setDataIndoorCondition(sheet);

            OutdoorCondition outdoorCondition = BM.DocData.OutdoorCondition;

            // A null daily maximum is written as 0.
            sheet.SetValue((int)xlCell.夏_DB_最高, outdoorCondition.DBMaxOfDay(SeasonType.Summer) ?? 0); 

            // Four time slots, indexes 0 to 3, go in the same column, one row apart; for example,
            // slot 2 lands two rows below 夏_DB_9, 夏_RH_9, 夏_h_9 and 夏_x_9.
            for (int i = 0; i < 4; i++)
            {
                OutdoorConditionByTime time = BM.DocData.ReadOutdoorConditionByTime(SeasonType.Summer, i);
                sheet.SetValue((int)xlCell.夏_DB_9, i, 0, time.DB);
                sheet.SetValue((int)xlCell.夏_RH_9, i, 0, time.RH);
                sheet.SetValue((int)xlCell.夏_h_9, i, 0, time.H);
                sheet.SetValue((int)xlCell.夏_x_9, i, 0, time.X);
            }

            sheet.SetValue((int)xlCell.冬_DB_最高, outdoorCondition.DBMaxOfDay(SeasonType.Winter) ?? 0);
            // For winter, RH, h and x are read at index 0, while DB uses the daily maximum.
            sheet.SetValue((int)xlCell.冬_RH_最高, outdoorCondition.RH(SeasonType.Winter, 0) ?? 0);
            sheet.SetValue((int)xlCell.冬_h_最高, outdoorCondition.H(SeasonType.Winter, 0) ?? 0);
            sheet.SetValue((int)xlCell.冬_x_最高, outdoorCondition.X(SeasonType.Winter, 0) ?? 0);

            // oc is the same object as outdoorCondition, read again from DocData.
            OutdoorCondition oc = BM.DocData.OutdoorCondition;
            sheet.SetValue((int)xlCell.夏_最多風向, oc.SummerMostWindDirection);
            sheet.SetValue((int)xlCell.冬_最多風向, oc.WinterMostWindDirection);

            sheet.SetValue((int)xlCell.ETD_地区, BM.DocData.EtdDistrict.Name);

            // ETD grid: each wall type except Unknown gets a block of four columns, and each
            // direction gets one row. The row still advances when no Etd exists, so later
            // directions keep their rows; for example, the second included wall type and the third
            // direction fill row 2, columns 4 to 7.
            int startCol = 0;
            foreach (ETDWallType type in Enum.GetValues(typeof(ETDWallType)))
            {
                if (type == ETDWallType.Unknown)
                {
                    continue;
                }
                int startRow = 0;
                foreach (DirectionTypes directions in Enum.GetValues(typeof(DirectionTypes)))
                {
                    Etd etd = BM.DocData.ReadEtd(SeasonType.Summer, type, directions);
                    if (etd != null)
                    {
                        for (int dTime = 0; dTime < 4; dTime++)
                        {
                            sheet.SetValue((int)xlCell.ETD, startRow, startCol + dTime, etd.Value(dTime));
                        }
                    }
                    startRow++;
                }
                startCol += 4;
            }

            string roomTemp;
            // T28 selects the first label, and every other value selects the second.
            if (BM.DocData.ReadETDRoomTempType() == ETDRoomTempType.T28)
            {
                roomTemp = "(室温28℃)";
            }
            else
            {
                roomTemp = "(室温26℃)";
            }
            sheet.SetValue( (int)xlCell.ETD_室温, roomTemp);

            UndergroundTemperature utmp = BM.DocData.UndergroundTemp;
            sheet.SetValue(  (int)xlCell.地中温度_地名, utmp.Name);
            startCol = 0;
            // Depth values sit in row 0, two columns apart, in enum order; the third depth value
            // goes to column 4.
            foreach (UndergroundDepthType dType in Enum.GetValues(typeof(UndergroundDepthType)))
            {
                sheet.SetValue(  (int)xlCell.地中温度_1m, 0, startCol, utmp.Value(dType));
                startCol += 2;
            }

            logger.Info(LogUtility.GetEndLog(""));
            return true;
        }

        private void setDataIndoorCondition(ExSheet sheet)
        {
            // Rooms with IndoorConditionRoomID 0 are dropped, and grouping leaves one entry per
            // remaining id.
            var query = from x in BM.DocData.Rooms.FindAll(x => x.IndoorConditionRoomID != 0)
                        group x by x.IndoorConditionRoomID into g
                        orderby g.Key
                        select g;

            int currentRow = 0;
            // These rows bound the indoor table; entries past the last row are not written.
            int startRow = sheet.GetRow((int)xlCell.室内_NO);
            int lastRow = sheet.GetRow((int)xlCell.室内_最終行);
            Dictionary<int, IndoorCondition> lst = new Dictionary<int, IndoorCondition>();

            foreach (var g in query)
            {
                // Only the group key matters here, so the first room is enough.
                Room room = g.First(); ;

                // The number shown is the position in IndoorConditions plus one, and ids without a
                // match are skipped. Distinct ids find distinct positions, so Add gets no
                // duplicate key.
                int refNo = BM.DocData.IndoorConditions.FindIndex(x => x.ID == room.IndoorConditionRoomID);
                if (refNo > -1)
                {
                    lst.Add(refNo + 1, BM.DocData.IndoorConditions[refNo]);
                }
            }

            // Rows follow list position, not id order; with start row 10 and last row 12, at most
            // three entries are written before the loop breaks.
            foreach (var kvp in lst.OrderBy(o => o.Key))
            {
                if (startRow + currentRow > lastRow)
                {
                    break;
                }
                sheet.SetValue((int)xlCell.室内_NO, currentRow, 0, (decimal)kvp.Key);

                sheet.SetValue((int)xlCell.室内_参照室名, currentRow, 0, kvp.Value.Name);
                sheet.SetValue((int)xlCell.室内_夏_DB, currentRow, 0, kvp.Value.DB(SeasonType.Summer) ?? 0); 
                sheet.SetValue((int)xlCell.室内_夏_RH, currentRow, 0, kvp.Value.RH(SeasonType.Summer) ?? 0); 
                sheet.SetValue((int)xlCell.室内_夏_h, currentRow, 0, kvp.Value.H(SeasonType.Summer) ?? 0); 
                sheet.SetValue((int)xlCell.室内_夏_x, currentRow, 0, kvp.Value.X(SeasonType.Summer) ?? 0); 
                sheet.SetValue((int)xlCell.室内_冬_DB, currentRow, 0, kvp.Value.DB(SeasonType.Winter) ?? 0);
                sheet.SetValue((int)xlCell.室内_冬_RH, currentRow, 0, kvp.Value.RH(SeasonType.Winter) ?? 0);
                sheet.SetValue((int)xlCell.室内_冬_h, currentRow, 0, kvp.Value.H(SeasonType.Winter) ?? 0);
                sheet.SetValue((int)xlCell.室内_冬_x, currentRow, 0, kvp.Value.X(SeasonType.Winter) ?? 0);
                currentRow++;
            }
        }
    }
}
